using Myarray;
using System;
using System.IO;
using System.Windows.Forms;
using Telves.Comms.Core.Enums;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_modemu_2G_SIM800C
        {
            //==========
            //povely

            // ZAPIS_SN
            private static void EEPROM_KP100_049_WR()
            {
                string nazevRadkuPoznamky = "EEPROM_KP100_049_WR";

                // The writer is built for the KP100_049 record type, which sets the layout and
                // size used below.
                EEPROM.WRITE_M24C01 wr = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.KP100_049);
                byte[] buff = new byte[wr.moduleInfo.GetStructSize()];
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2._6, MUX3._6, MUX4._1, MUX5.x, MUX6._6, MUX7.x);
                //DMUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                DMUXNastav(0, 0, 6, 4, 2, 0, 6, 0);
                ZNastav(0, 3.0);
                BINNastav(BINPIN.OPERACE_TEST_PRISTROJE, true);
                wait.ms(500);
                //EDT - Zápis_INITU
                wr.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                // The PCB version is checked and stored in the same record as the serial number.
                wr.moduleInfo.PCBver = HeliosVER_DPS();                      //kontrola a uložení VERZE_DPS
                buff = wr.moduleInfo.Serialize();

                // Writes the whole serialized module record at the module-info address of the
                // EEPROM.
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buff, 4);

                frm.Uloz_do_table(nazevRadkuPoznamky, "OK");
                OdpojSignal();
            }

            /*=================================================================================*/
            private static void KALIBZ0P_3V0()
            {
                string nazevRadkuPoznamky = "KALIBZ0P_3V0";

                MUXNastav(MUX0._3, MUX1.x, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6._2, MUX7.x);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.V, 0);
                ZNastav(4, 0);
                wait.ms(200);
                // The zero point of the supply is calibrated against the 0.2 tolerance with the
                // output at 4 V.
                double hodnota = KalibZ0(4, 0.2);
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 3);

                // The supply is set back before all paths are opened, so the board does not see a
                // change while the multiplexers switch.
                ZNastav(4, 0);
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.x, MUX7.x);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(1000);

                BINNastav(BINPIN.KOMUNIKACE, true);

                nazevRadkuPoznamky = "I_KLID_MIN";
                MNastav(MERVST.I, 0);
                wait.ms(100);

                // Waits up to 5000 ms, polling every 100 ms, for the rest current to settle inside
                // the limits of this row.
                CekejNaInterval(nazevRadkuPoznamky, out hodnota, 2, 100, 5000, 500);

                //Zapíše hodnotu do i aj MIN i MAX 
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                // MIN and MAX rows receive the same reading, so the table checks it against both
                // limits.
                frm.Uloz_do_table("I_KLID_MAX", hodnota.ToString(), 2);

                OdpojSignal();
            }

            /*=================================================================================*/
            private static void KALIBZ1P_4V5()
            {
                string nazevRadkuPoznamky = "KALIBZ1P_4V5";

                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0._3, MUX1.x, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6._2, MUX7.x);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.V, 0);
                ZNastav(0, 4.5);
                wait.ms(200);
                // Calibration of the second supply at 4.5 V, following the zero-point calibration.
                double hodnota = KalibZ1q(4.5, 0.2);
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);

                OdpojSignal();
            }

            /*=================================================================================*/

            private static void TIME_PULZ_ON_MIN()
            {
                string nazevRadkuPoznamky = "TIME_PULZ_ON_MIN";
                usbC1.Open_Desc("PPZ148C1", 115200);
                ZNastav(5.5, 0);
                BINNastav(BINPIN.CTI_SN_ZPET, true);

                MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3._6, MUX4._6, MUX5._5, MUX6.x, MUX7.x);
                DMUXNastav(0   , 0   , 0   , 0     , 6     , 5     , 0   , 4   );
                wait.ms(200);
                //MODEM – OFF 
                MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3._6, MUX4._6, MUX5._5, MUX6.x, MUX7._1);
                DMUXNastav(0   , 0   , 0   , 0     , 6     , 5     , 0   , 4   );
                wait.ms(200);

                // Starts the pulse timer in the tester; the fixed five second wait lets the ON
                // pulse finish before the time is read back.
                tester.TStart(true);
                ChybaTester();

                //TIME_PULZ ON čeká na pulz ON + 2 sek
                wait.s(5);

                // Read after the wait, so the stored time is whatever the tester captured within
                // that period.
                double hodnota = tester.TCti();
                //Timeout u PULZu ON je 2s
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("TIME_PULZ_ON_MAX", hodnota.ToString(), 2);

                // počkáme na Vzbuzení modemu po pulzu
                wait.s(3);
                // The modem is given three seconds to wake after the pulse before echo is switched
                // off; the answer is not checked.
                ModemAnswer(usbC1, usbC1, ATE0, OK, 25);

                nazevRadkuPoznamky = "VDD_EXT_28V_MIN";
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1._3, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6._2, MUX7._1);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 4);
                MNastav(MERVST.V, 0);
                wait.ms(100);
                MCti(out hodnota);                                  //vrací miliVolty
                //Zapíše 28V_MIN i 28V_MAX
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("VDD_EXT_28V_MAX", hodnota.ToString(), 2);

                nazevRadkuPoznamky = "U_TP8_LOGOUT_ON_MIN";
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3.x, MUX4._3, MUX5.x, MUX6._2, MUX7._1);
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 4);
                MNastav(MERVST.V, 0);
                wait.ms(100);
                MCti(out hodnota);                                 //vrací miliVolty
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_TP8_LOGOUT_ON_MAX", hodnota.ToString(), 2);

                // USB -  3V3
                nazevRadkuPoznamky = "TEST_MODEM";
                // Stays false when the script has no command at all, so an empty file is recorded
                // as ERR.
                bool vysl = false;
                string expect;
                string sendCommand;

                //MODEM v ON, zkusíme zda s ním projde komunikace 
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3.x, MUX4._6, MUX5._5, MUX6.x, MUX7._1);
                DMUXNastav(0   , 0   , 0   , 0     , 6     , 5     , 0   , 4   );

                // The script path is taken from the PATH cell of the current grid row and appended
                // to the application folder, so the cell must start with a path separator.
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                // A missing script stops the whole routine with an exception before any result is
                // stored.
                if (!File.Exists(path)) throw new Exception("(!File.Exists(" + path + "))");

                MonitorPrint("\r\n==========" + "\r\n" + "kontrola podle souboru");

                // The reader is closed only on the normal path; an exception inside the loop
                // leaves the file open.
                StreamReader stream_rd = new StreamReader(path, System.Text.Encoding.Default, false);
                // The script file holds pairs of lines, a command followed by its expected answer;
                // reading stops at the first empty line or the end of the file.
                while (!string.IsNullOrEmpty(sendCommand = stream_rd.ReadLine()))
                {
                    // If the file ends after a command, the expected answer read here is null.
                    expect = stream_rd.ReadLine();
                    if (ModemAnswer(usbC1, usbC1, sendCommand, expect, repeatRead) == false)
                    {
                        // The first unanswered command ends the script and marks the whole test as
                        // failed.
                        vysl = false;
                        break;
                    }
                    else
                    {
                        vysl = true;
                    }
                }
                stream_rd.Close();
                frm.Uloz_do_table(nazevRadkuPoznamky, vysl ? "OK" : "ERR");

                nazevRadkuPoznamky = "IKL_VBAT_SLEEP_MIN";
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3.x, MUX4._1, MUX5._1, MUX6._2, MUX7._1);
                DMUXNastav(0, 0, 0, 0, 6, 2, 0, 4);
                MNastav(MERVST.I, 0);
                wait.ms(100);

                CekejNaInterval(nazevRadkuPoznamky, out hodnota, 1, 100, 5000, 0);
                //Zapíše hodnotu do i aj MIN i MAX 
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("IKL_VBAT_SLEEP_MAX", hodnota.ToString(), 2);

                //MODEM v ON
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3.x, MUX4._6, MUX5._0, MUX6.x, MUX7._1);
                DMUXNastav(0, 0, 0, 0, 6, 2, 0, 4);
                wait.ms(1000);

                MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3.x, MUX4._6, MUX5._5, MUX6.x, MUX7._1);
                DMUXNastav(0   , 0   , 0   , 0     , 6     , 5     , 0   , 4   );
                //SLEEP COMMAND // čeká na AT DOWN - zahazuje odpověď TRUE/FALSE
                ModemAnswer(usbC1, usbC1, POWER_DOWN, POWER_DOWN_OK, 1);

                // Gives the modem time to shut down before the OFF voltage is measured.
                wait.s(waitAfterSleep);

                nazevRadkuPoznamky = "U_TP8_LOGOUT_OFF_MIN";
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3.x, MUX4._3, MUX5.x, MUX6._2, MUX7._1);
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 4);
                MNastav(MERVST.V, 0);
                // Measured right after the meter is set, with no settling wait as the other
                // readings have.
                MCti(out hodnota);                                  //vrací miliVolty
                //Zapíše MIN i MAX  to samé
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_TP8_LOGOUT_OFF_MAX", hodnota.ToString(), 2);

                nazevRadkuPoznamky = "I_MODEM_OFF_MIN";
                MNastav(MERVST.I, 0);                              //proud z 5V_Proud -  MEASURING[V];I
                wait.ms(100);
                MCti(out hodnota);                                  //vrací miliVolty
                //Zapíše MIN i MAX  to samé
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("I_MODEM_OFF_MAX", hodnota.ToString(), 2);

                // All outputs are released and both supplies switched off before the power key and
                // modem supply are enabled for the next step.
                BINNastav(0);
                ZNastav(0, 0);                                      // vypne oba zdroje
                BINNastav(BINPIN.PWR_ON_KEY, true);
                BINNastav(BINPIN.PWR_MODEM_ON, true);               // MODEM zapojí (parametry z nastaveni.xml)
                wait.s(3);
                OdpojSignal();
            }
            //==========

            /*=================================================================================*/
            private static void KALIBZ0P_5V0()
            {
                string nazevRadkuPoznamky = "KALIBZ0P_5V0";

                MUXNastav(MUX0._3, MUX1.x, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6._2, MUX7.x);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.V, 0);
                ZNastav(5.0, 0);
                wait.ms(200);
                // Zero-point calibration at 5 V; the supply is then raised to 5.5 V for the loaded
                // measurements.
                double hodnota = KalibZ0(5, 0.2);
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 3);

                ZNastav(5.5, 0);
                wait.ms(1000);

                BINNastav(BINPIN.BIN5, true);             //Operacni REZIM na DPS spotřebičem je test přístroje

                nazevRadkuPoznamky = "U_NAP38_5V5_MIN";
                BINNastav(BINPIN.BIN6, true);         //EDT_INIT na DPS spotřebičem je test přístroje
                wait.ms(500);
                BINNastav(BINPIN.OPERACE_PROVEDENA_OK, true);
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1._3, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6._2, MUX7.x);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.V, 0);
                wait.ms(500);
                MCti(out hodnota);                                  //vrací miliVolty
                                                                 //Zapíše 
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_NAP38_5V5_MAX", hodnota.ToString(), 2);

                nazevRadkuPoznamky = "IVST_55_ZAT_MIN";
                MNastav(MERVST.I, 0);                              //proud z 5V_Proud -  MEASURING[V];I
                wait.ms(100);
                MCti(out hodnota);                                  //vrací miliVolty
                                                                 //Zapíše 
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 1);
                frm.Uloz_do_table("IVST_55_ZAT_MAX", hodnota.ToString(), 1);

                nazevRadkuPoznamky = "U_NAP_38_3V0_MIN";
                // The same path is remeasured at 3.0 V; the one second wait lets the output
                // settle.
                ZNastav(3.0, 0);
                MNastav(MERVST.V, 0);
                wait.ms(1000);
                MCti(out hodnota);                                  //vrací miliVolty
                                                                 //Zapíše 
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_NAP_38_3V0_MAX", hodnota.ToString(), 2);

                nazevRadkuPoznamky = "IVST_30_ZAT_MIN";
                MNastav(MERVST.I, 0);                              //proud z 5V_Proud -  MEASURING[V];I
                wait.ms(100);
                MCti(out hodnota);                                  //vrací miliVolty
                                                                 //Zapíše 
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 1);
                frm.Uloz_do_table("IVST_30_ZAT_MAX", hodnota.ToString(), 1);

                nazevRadkuPoznamky = "I_OMEZ_MIN";
                // Switches the board operation back before the supply drops, so the limit current
                // is measured in the prepared state.
                BINNastav(BINPIN.OPERACE_PROVEDENA_OK, false);      //Povel na SETCION zpět do ST_PREP
                // Per the existing note, 4.0 V is 5.5 V less 1.2 V on the PTC and a 0.3 V reserve.
                ZNastav(4.0, 0);                                  //legislativně 5.5V - 1.5V (rozdíl 1.2V na PTC a 0.3V rezerva)
                wait.ms(500);
                // The load is set to its maximum so the reading shows the current limit.
                BINNastav(BINPIN.NASTAV_TESTER_I, true);    //Povel na nastavení zátěže na max
                MNastav(MERVST.I, 0);                              //proud z 5V_Proud -  MEASURING[V];I
                wait.ms(500);
                MCti(out hodnota);                                  //vrací miliVolty
                                                                 //Zapíše 
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 1);
                frm.Uloz_do_table("I_OMEZ_MAX", hodnota.ToString(), 1);

                OdpojSignal();
            }

            /*=================================================================================*/
            private static void I_INA230_MIN()
            {
                string nazevRadkuPoznamky = "I_INA230_MIN";

                double hodnota = 0;
                byte[] buff = new byte[2];
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2._6, MUX3._6, MUX4._1, MUX5.x, MUX6._6, MUX7.x);
                //DMUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                DMUXNastav(0, 0, 6, 4, 2, 0, 6, 0);
                ZNastav(3, 3.0);
                BINNastav(BINPIN.CTI_SN_ZPET, true);
                BINNastav(BINPIN.OPERACE_TEST_PRISTROJE, true);
                wait.ms(500);
                BINNastav(BINPIN.OPERACE_PODSVIT_DISPLEJE, true);   //SETTCION na DPS spotřebičem se dá do stavu podsvit LCD
                wait.ms(1000);
                // Counts down the in-range readings still needed before the loop may stop.
                int cnt = 3;
                // At most five reads, with a one second pause after each failed one, so this step
                // can take about five seconds.
                for (int i = 0; i < 5 * 1; i++)
                {
                    CteniI2C(0x80, 0x01, ref buff, buff.Length, 4);
                    // The register word is read byte-swapped and scaled by 2.5 / 68 / 1000; for
                    // example a raw 6800 gives 6800 * 2.5 / 68 / 1000 = 0.25.
                    hodnota = (buff.BuffToUInt16Otoc(0) * 2.5 / 68 / 1000);

                    // Limits come from the test table in the same units as the stored result, so
                    // both are divided by 1000 before comparing with the scaled reading.
                    if (Convert.ToDouble(Hodnota(nazevRadkuPoznamky)) / 1000 < hodnota && Convert.ToDouble(Hodnota("I_INA230_MAX")) / 1000 > hodnota)
                    {
                        // The loop ends early only after three readings fall inside the limits;
                        // with at most five passes, two out-of-range readings can still be
                        // followed by three good ones.
                        if (--cnt <= 0) break;
                    }
                    else
                    {
                        // An out-of-range reading is reset to zero, so if the last pass fails the
                        // stored value is 0 and falls outside any positive lower limit.
                        hodnota = 0;
                        wait.ms(1000);
                    }
                }
                //Zapíše 
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("I_INA230_MAX", hodnota.ToString(), 2);
                // All outputs and both supplies are switched off before the modem supply is
                // reapplied for the next test.
                BINNastav(0);
                ZNastav(0, 0);                                      // vypne oba zdroje
                BINNastav(BINPIN.PWR_MODEM_ON, true);               // MODEM zapojí (parametry z nastaveni.xml)
                wait.s(waitAfterSleep);
                OdpojSignal();
            }

            /*=================================================================================*/
            private static void U_Q2_OFF_MIN()
            {
                string nazevRadkuPoznamky = "U_Q2_OFF_MIN";

                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0._2, MUX1.x, MUX2._3, MUX3.x, MUX4.x, MUX5.x, MUX6.x, MUX7._0);
                //DMUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                DMUXNastav(6, 0, 7, 0, 0, 0, 0, 3);
                ZNastav(3.3, 0);
                BINNastav(BINPIN.CTI_SN_ZPET, true);
                wait.ms(500);
                BINNastav(BINPIN.OPERACE_PODSVIT_DISPLEJE, true);
                wait.ms(500);
                //MODEM v OFF
                MNastav(MERVST.V, 0);                              //napětí z 5V_Proud -  MEASURING[V];I
                wait.ms(100);
                double napeti;
                MCti(out napeti);                                  //vrací miliVolty
                //Zapíše MIN i MAX  to samé, zavedeno kvůli možnosti případných chybných hlášek při zapisování.
                frm.Uloz_do_table(nazevRadkuPoznamky, napeti.ToString(), 1);
                frm.Uloz_do_table("U_Q2_OFF_MAX", napeti.ToString(), 1);

                nazevRadkuPoznamky = "U_Q2_ON_MIN";
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0._2, MUX1.x, MUX2._3, MUX3.x, MUX4.x, MUX5.x, MUX6.x, MUX7.x);
                //DMUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                DMUXNastav(6, 0, 7, 0, 0, 0, 0, 0);
                MNastav(MERVST.V, 0);                              //napětí z 5V_Proud -  MEASURING[V];I
                wait.ms(100);
                MCti(out napeti);                                  //vrací miliVolty
                                                                 //Zapíše MIN i MAX  to samé, zavedeno kvůli možnosti případných chybných hlášek při zapisování.
                frm.Uloz_do_table(nazevRadkuPoznamky, napeti.ToString(), 1);
                frm.Uloz_do_table("U_Q2_ON_MAX", napeti.ToString(), 1);
                OdpojSignal();
            }

            /*=================================================================================*/
            private static void U_Q8_MIN()
            {
                string nazevRadkuPoznamky = "U_Q8_MIN";

                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3._3, MUX4._2, MUX5.x, MUX6.x, MUX7.x);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
                ZNastav(3.3, 0);
                BINNastav(BINPIN.CTI_SN_ZPET, true);
                wait.ms(500);
                BINNastav(BINPIN.BIN6, true);
                wait.ms(100);
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3._3, MUX4._2, MUX5.x, MUX6.x, MUX7._1);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 4);
                wait.ms(1000);
                BINNastav(BINPIN.OPERACE_PROVEDENA_OK, true);
                wait.ms(200);
                MNastav(MERVST.V, 0);                              //napětí z 5V_Proud -  MEASURING[V];I
                wait.ms(100);
                double hodnota;
                MCti(out hodnota);                                  //vrací miliVolty
                                                                 //Zapíše MIN i MAX  to samé, zavedeno kvůli možnosti případných chybných hlášek při zapisování.
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 1);
                frm.Uloz_do_table("U_Q8_MAX", hodnota.ToString(), 1);

                nazevRadkuPoznamky = "U_Q1_Q4_MIN";
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1._2, MUX2.x, MUX3.x, MUX4._3, MUX5.x, MUX6.x, MUX7._1);
                //DMUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                MNastav(MERVST.V, 0);                              //napětí z 5V_Proud -  MEASURING[V];I
                wait.ms(100);
                MCti(out hodnota);                                  //vrací miliVolty
                                                                 //Zapíše MIN i MAX  to samé, zavedeno kvůli možnosti případných chybných hlášek při zapisování.
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 1);
                frm.Uloz_do_table("U_Q1_Q4_MAX", hodnota.ToString(), 1);

                BINNastav(0);
                ZNastav(0, 0);                                      // vypne oba zdroje  
                BINNastav(BINPIN.VST_55_DPL, true);                 // VST_55_DPL
                BINNastav(BINPIN.PWR_MODEM_ON, true);               // MODEM zapojí (parametry z nastaveni.xml)
                wait.s(waitAfterSleep);
                BINNastav(0);
                OdpojSignal();
            }

            /*=================================================================================*/
            private static void U_TP15_VCC_ZAP_MIN()
            {
                string nazevRadkuPoznamky = "U_TP15_VCC_ZAP_MIN";
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2._3, MUX3.x, MUX4.x, MUX5.x, MUX6._2, MUX7.x);
                //DMUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                ZNastav(3.3, 3.3);
                BINNastav(BINPIN.PWR_ON_KEY, true);
                wait.ms(500);
                MNastav(MERVST.V, 0);
                wait.ms(100);
                double hodnota;
                MCti(out hodnota);                                   //vrací miliVolty
                                                                  //Zapíše MIN i MAX  to samé, zavedeno kvůli možnosti případných chybných hlášek při zapisování.
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_TP15_VCC_ZAP_MAX", hodnota.ToString(), 2);

                nazevRadkuPoznamky = "U_TP15_MOD_ON_MIN";
                BINNastav(BINPIN.KOMUNIKACE, true);                 //KOMUNIKCE  (RESET) na DPS spotřebiči
                wait.ms(500);
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2._3, MUX3.x, MUX4.x, MUX5.x, MUX6._2, MUX7._1);
                //DMUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 4);
                wait.ms(500);
                MNastav(MERVST.V, 0);                            //napětí z 5V_Proud -  MEASURING[V];I
                wait.ms(100);
                MCti(out hodnota);                                  //vrací miliVolty
                                                                 //Zapíše MIN i MAX  to samé, zavedeno kvůli možnosti případných chybných hlášek při zapisování.
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_TP15_MOD_ON_MAX", hodnota.ToString(), 2);
                BINNastav(0);
                ZNastav(0, 0);                                      // vypne oba zdroje  
                BINNastav(BINPIN.VST_55_DPL, true);                 // VST_55_DPL
                BINNastav(BINPIN.PWR_MODEM_ON, true);               // MODEM zapojí (parametry z nastaveni.xml)
                wait.s(waitAfterSleep);
                BINNastav(0);
                OdpojSignal();
            }

            //==========

            /*=================================================================================*/
            private static void U1_ON_NAP_MIN()
            {
                string nazevRadkuPoznamky = "U1_ON_NAP_MIN";
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3._0, MUX4.x, MUX5._3, MUX6._2, MUX7.x);
                //DMUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                DMUXNastav(0, 0, 0, 3, 0, 1, 0, 0);
                ZNastav(3.3, 4.5);
                BINNastav(BINPIN.BIN5, true);
                wait.ms(500);
                BINNastav(BINPIN.PWR_ON_KEY, true);
                // The power key is held for 10 ms only, giving a short pulse to the board.
                wait.ms(10);
                BINNastav(BINPIN.PWR_ON_KEY, false);
                MNastav(MERVST.V, 0);
                wait.ms(500);
                double hodnota;
                MCti(out hodnota);                                  //vrací miliVolty
                                                                 //Zapíše 
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("U1_ON_NAP_MAX", hodnota.ToString(), 2);

                nazevRadkuPoznamky = "I_U1_ON_MIN";
                MNastav(MERVST.I, 0);                              //proud z 5V_Proud -  MEASURING[V];I
                wait.ms(100);
                MCti(out hodnota);                                  //vrací miliVolty
                                                                 //Zapíše 
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("I_U1_ON_MAX", hodnota.ToString(), 2);
                BINNastav(0);
                ZNastav(0, 0);                                      // vypne oba zdroje  
                BINNastav(BINPIN.VST_55_DPL, true);                 // VST_55_DPL
                BINNastav(BINPIN.PWR_MODEM_ON, true);               // MODEM zapojí (parametry z nastaveni.xml)
                wait.s(waitAfterSleep);
                BINNastav(0);
                OdpojSignal();
            }

            /*=================================================================================*/
            private static void U2_ON_NAP_MIN()
            {
                string nazevRadkuPoznamky = "U2_ON_NAP_MIN";
                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3._0, MUX4.x, MUX5._3, MUX6._2, MUX7.x);
                //DMUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                DMUXNastav(0, 0, 0, 1, 0, 4, 0, 0);
                ZNastav(3.3, 4.5);
                BINNastav(BINPIN.BIN5, true);
                wait.ms(500);
                // Same 10 ms power key pulse as the U1 test.
                BINNastav(BINPIN.PWR_ON_KEY, true);
                wait.ms(10);
                BINNastav(BINPIN.PWR_ON_KEY, false);
                MNastav(MERVST.V, 0);
                wait.ms(500);
                double hodnota;
                MCti(out hodnota);                                  //vrací miliVolty
                                                                 //Zapíše 
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("U2_ON_NAP_MAX", hodnota.ToString(), 2);

                nazevRadkuPoznamky = "I_U2_ON_MIN";
                MNastav(MERVST.I, 0);                              //proud z 5V_Proud -  MEASURING[V];I
                wait.ms(100);
                MCti(out hodnota);                                  //vrací miliVolty
                                                                 //Zapíše 
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 2);
                frm.Uloz_do_table("I_U2_ON_MAX", hodnota.ToString(), 2);
                BINNastav(0);
                ZNastav(0, 0);                                      // vypne oba zdroje  
                BINNastav(BINPIN.VST_55_DPL, true);                 // VST_55_DPL
                BINNastav(BINPIN.PWR_MODEM_ON, true);               // MODEM zapojí (parametry z nastaveni.xml)
                wait.s(waitAfterSleep);
                BINNastav(0);
                OdpojSignal();
            }

            //==========

            private static void KOM_KONT_VYR_CISLA()
            {
                string nazevRadkuPoznamky = "KOM_KONT_VYR_CISLA";

                EEPROM.WRITE_M24C01 wr = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ELCOR3_D_MODEMU_2G_SIM800C);
                byte[] buff = new byte[wr.moduleInfo.GetStructSize()];
                MUXNastav(MUX0._1, MUX1.x, MUX2._6, MUX3._6, MUX4.x, MUX5.x, MUX6._6, MUX7.x);
                DMUXNastav(6, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(0, 3.6);
                BINNastav(BINPIN.OPERACE_TEST_PRISTROJE, true);
                wait.ms(2000);

                //EDT Čte_EEPROM
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buff, buff.Length, 4);
                wr.moduleInfo.Deserialize(buff);
                
                // The serial number read back from the EEPROM is kept for the later modem tests
                // and the modem name lookup.
                vyr_c_modemu = wr.moduleInfo.serialNo.ToString();

                // Passes only when the number in the EEPROM equals the text typed on the form,
                // compared as strings.
                frm.Uloz_do_table(nazevRadkuPoznamky, vyr_c_modemu == frm.txtVyrC.Text ? "OK" : "ERR");

                nazevRadkuPoznamky = "KOM_TYP_MODEMU";

                frm.Uloz_do_table(nazevRadkuPoznamky, NazevModemu(vyr_c_modemu));

                // The modem configuration file is chosen from the module record just read.
                path_ini = PathINI(wr.moduleInfo);

                // The configuration is loaded here, so KOMUNIKACE_MODEM must run after this step.
                ini = new IniReaderModem(path_ini);
                OdpojSignal();
            }

            private static void KOM_I_KLID_MIN()
            {
                string nazevRadkuPoznamky = "KOM_I_KLID_MIN";

                double hodnota = 0;
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.CTI_SN_ZPET, true);
                BINNastav(BINPIN.OPERACE_TEST_PRISTROJE, true);
                wait.ms(2000);
                //MODEM v OFF
                MNastav(MERVST.I, 0);                               //proud z 3V3_Proud -  MEASURING[V];I
                // Waits up to 5000 ms, polling every 100 ms, for the current to settle within the
                // limits of this row.
                CekejNaInterval(nazevRadkuPoznamky, out hodnota, 3, 100, 5000, 200);
                frm.Uloz_do_table(nazevRadkuPoznamky, hodnota.ToString(), 1);
                frm.Uloz_do_table("KOM_I_KLID_MAX", hodnota.ToString(), 1);
                OdpojSignal();
            }

            private static void KOMUNIKACE_MODEM()
            {
                // Stops when the configuration was not loaded by KOM_KONT_VYR_CISLA.
                if (ini == null) throw new Exception("Soubor neexistuje! " + path_ini);

                //MUXNastav(NapPrip, Nap38V_Prip, TP8, TP9, TP10, TP11, TP12, NapUlozeni)
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.CTI_SN_ZPET, true);
                BINNastav(BINPIN.OPERACE_TEST_PRISTROJE, true);
                MUXNastav(MUX0._0, MUX1.x, MUX2.x, MUX3.x, MUX4._6, MUX5._5, MUX6.x, MUX7._1);
                DMUXNastav(7, 0, 0, 0, 6, 5, 0, 4);
                // The port speed comes from the configuration, with 57600 used when the key is
                // missing.
                usbC1.Open_Desc("PPZ148C1", ini.GetUInt("CONFIG", "RYCHLOST_PORT",57600));

                // The switch-on wait in seconds comes from the configuration, with one second used
                // when the key is missing.
                wait.s(ini.GetUInt("CONFIG", "CAS_ZAP",1));
                
                // The routine ends here without OdpojSignal, leaving the supplies and paths as
                // set.
                TEST_KOMUNIKACE_MODEM(ini, vyr_c_modemu);
            }
        }
    }
}
