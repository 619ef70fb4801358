/*
 * Runs the selected rows of the test grid for one picoElcor unit and writes each result back into
 * the grid through frm.Uloz_do_table. Parametry opens the tester and the USB link on Testy.usbC1,
 * then sends each unmeasured parameter name to a step routine. Most steps first call Komunikace to
 * power the unit and route its serial lines, then PrilozHlavici and PrepON, which wait for the
 * operator before any reading is taken. Several steps fill a whole group of rows, often both the
 * _MIN and the _MAX row, from one measurement. Parametry's finally block resets and powers down
 * the unit when rows were selected, and closes the tester whether a step passed or threw.
 */
using GenDB;
using PELMELIO;
using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Drivers.PelmelioII;
using Myarray;
using Telves.Comms.Core.Enums;
using System;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using System.Threading;
using ThreadState = System.Threading.ThreadState;
using Usb;
using EEPROM;
using Tester;
namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// Holds the steps for this device. They share state only through the Testy statics (frm,
        /// usbC1, okam, param, paramKonst) and the provedenZahrej flag.
        /// </summary>
        public static class picoElcor_OTK_plna
        {
            /// <summary>
            /// Used as the retry count when the tester is opened and as the number of EEPROM
            /// samples averaged in Ub, so changing it affects both.
            /// </summary>
            private const int repeatCom = 10;
            /// <summary>
            /// Passed as the second argument to every MNastav call in this class.
            /// </summary>
            private const ushort CPomPridavny = 0; // zesileni meridla (jako picoElcorLite_OTK_plna)
            /// <summary>
            /// Set by Zahrej and cleared in Parametry's finally block, so Zahrej plays the Test
            /// sound at most once per run.
            /// </summary>
            private static  bool provedenZahrej;

            public static void Parametry()
            {
                // The grid's DataSource must be a DataTable, otherwise this cast throws.
                DataTable prt = (DataTable)Testy.frm.grid.DataSource;
                DataRow[] selrow = null;
                try
                {
                    // When the TESTUJ column is hidden, the empty filter selects every row, so all
                    // parameters become candidates.
                    selrow = prt.Select(Testy.frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");

                    // Returning here skips opening the tester and the ports. The finally block
                    // still calls Tester_Close, but it skips the reset and power-down because
                    // nothing was selected.
                    if (selrow == null || selrow.Length.Equals(0))
                        return;
                    Testy.Tester_Open("PPZ236", repeatCom);
                    Testy.usbC1.Open_Desc("PPZ148C1", 38400);
                    foreach (DataRow test in selrow)
                    {
                        string parametr = test["PARAMETR"].ToString();
                        // Skips rows that have no name or already hold a measured value. A rerun
                        // therefore continues with the missing rows, and rows of a group already
                        // filled by an earlier step are not run again.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr))) continue;

                        Testy.frm.Blikej_gridem(parametr);
                        // Names not listed here fall through without any action and stay
                        // unmeasured. Every key row and VER_SW lead to TestKlaves, which stores
                        // all six keys and the software version in one pass.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "Objem":
                                Objem();
                                break;
                            case "DO1":
                            case "DO2":
                                DO1_2();
                                break;
                            case "Iactiv_B01_MIN":
                            case "Iactiv_B01_MAX":
                            case "IKL_B01_MIN":
                            case "IKL_B01_MAX":
                                Iactiv_IKL_B01();
                                break;
                            case "Iactiv_HB01_MIN":
                            case "Iactiv_HB01_MAX":
                            case "IKL_HB01_MIN":
                            case "IKL_HB01_MAX":
                                Iactiv_IKL_HB01();
                                break;
                            case "Ub_MIN":
                            case "Ub_MAX":
                                Ub();
                                break;

                            case "VYR_C_CIDLO":
                                Vyr_c_cidlo();
                                break;
                            case "INIC":
                                INIC();
                                break;
                            case "TYP_SYSTKONST":
                                Typ_SystKonst();
                                break;
                            case "OEM":
                                Oem();
                                break;

                            case "TL1":
                            case "VER_SW":
                                TestKlaves();
                                break;
                            case "TL2":
                                TestKlaves();
                                break;
                            case "TL3":
                                TestKlaves();
                                break;
                            case "TL4":
                                TestKlaves();
                                break;
                            case "TL5":
                                TestKlaves();
                                break;
                            case "TL6":
                                TestKlaves();
                                break;
                        }
                    }
                }
                finally
                {
                    // Uses the same condition as the early return. A step that throws also lands
                    // here, so the unit is reset and powered down before the tester is closed.
                    if (selrow != null && !selrow.Length.Equals(0))
                    {
                        provedenZahrej = false;

                        Pelmelio.ResetToshiba(usbC1);
                        Vyp_nap();
                    }
                    Testy.Tester_Close();
                }
            }

            /// <summary>
            /// Powers down in stages: the 3.3 V USB supply stays on while BIN goes to 17 and then
            /// 1, with 300 ms between steps, and both supplies go to zero only at the end.
            /// </summary>
            private static void Vyp_nap()
            {
              
                ZNastav(3.3, 0.0); //napajeni USB
                BINNastav(17); //Napajeni na výstupy 8VDC ano
                wait.ms(300);
                BINNastav(1); // CONFIG
                wait.ms(300);
                ZNastav(0.0, 0.0);
            }

            /// <summary>
            /// Sets up communication with the unit. It grounds through BIN 1 first, routes TxD1,
            /// RxD1 and RxD0 on MUX4 to MUX6, disconnects every DMUX channel and turns the meter
            /// off. Only then does it apply 3.3 V, clear the global date/time and switch the
            /// outputs on. Every step except the two current steps starts here, so a change affects
            /// almost every step.
            /// </summary>
            private static void Komunikace()
            {
              
                BINNastav(1); // CONFIG //GND
                MUXNastav(Tester.MUX0.XX, Tester.MUX1.XX, Tester.MUX2.XX, Tester.MUX3.XX,
                          Tester.MUX4.TxD1, Tester.MUX5.RxD1, Tester.MUX6.RxD0, Tester.MUX7.XX);

                DMUXNastav(TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX);
                MNastav(MERVST.OFF, CPomPridavny);

                ZNastav(3.3, 0.0); //napajeni USB
                Pelmelio.ClearDatCasGlobal();
                BINNastav(17); // Napajeni vystupy 8V 19 dela CHYBU
            }

            private static void Zahrej()
            {
                if (provedenZahrej) return;
                DB.Zahraj(DB.TypHlasky.Test);
                provedenZahrej = true;
            }

            /// <summary>
            /// Reads a status byte from the unit and treats bits 0 and 1 as the switch inputs. If
            /// both are clear, it prompts the operator and polls until they are no longer both
            /// clear. If that state does not arrive, it throws.
            /// </summary>
            private static void PrepOFF(Usb.USB usb)
            {

                Boolean SW1_OFF1 = true;
                Boolean SW2_OFF1 = true;
                ID8_6 chyba;
                chyba.rd9 = (byte)Pelmelio.Protokol5Toshiba1(usb, 10);
                if ((chyba.rd9 & 0x03) == 0)
                {
                    DB.Zahraj(DB.TypHlasky.Test);
                    Testy.frm.textBoxResult.Text = "Přepni všechny přepínače do OFF";
                    Testy.frm.pictureBoxVysledek.Visible = true;
                    Testy.frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Test);

                    // Allows up to 70 polls with at least 200 ms each, so about 14 s plus read
                    // time. DotazStopTest lets the operator stop the test between polls.
                    for (int cnt = 70; cnt > 0; cnt--)
                    {
                        Testy.frm.DotazStopTest();
                        Testy.frm.CyklujImage("Dip_OFF_90.bmp", "Dip_free_90.bmp");
                        Testy.wait.ms(200);
                        chyba.rd9 = (byte)Pelmelio.Protokol5Toshiba1(usb, 10);
                        if ((chyba.rd9 & 0x03) != 0)
                        {
                            // A second read 700 ms later confirms the new switch state, so a
                            // switch caught mid-movement does not pass.
                            Testy.wait.ms(700);
                            chyba.rd9 = (byte)Pelmelio.Protokol5Toshiba1(usb, 10);
                            SW1_OFF1 = (chyba.rd9 & 0x02) == 0x02;
                            SW2_OFF1 = (chyba.rd9 & 0x01) == 0x01;
                            if ((chyba.rd9 & 0x03) != 0)
                            {
                                DB.Zahraj(DB.TypHlasky.Test_ok);
                                frm.textBoxResult.Text = string.Empty;
                                break;
                            }
                        }
                    }
                }
                Testy.frm.pictureBoxVysledek.Visible = false;
                // After a timeout, the last read decides the result. If the first read already
                // showed a bit set, the prompt is skipped and this check passes at once.
                if ((chyba.rd9 & 0x03) == 0)
                    throw new Exception("Všechny přepínače nejsou přepnuty do OFF");

            }
            /// <summary>
            /// Works like PrepOFF in reverse: it waits until bits 0 and 1 of the status byte are
            /// both clear, confirms with a second read after 700 ms, and throws if either bit is
            /// still set after 70 polls.
            /// </summary>
            private static void PrepON(Usb.USB usb)
            {
                ID8_6 chyba;
                chyba.rd9 = (byte)Pelmelio.Protokol5Toshiba1(usb, 10);

                if ((chyba.rd9 & 0x03) != 0)
                {
                    DB.Zahraj(DB.TypHlasky.Test);
                    Testy.frm.textBoxResult.Text = "Přepni všechny přepínače do ON";
                    Testy.frm.pictureBoxVysledek.Visible = true;
                    Testy.frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Test);
                    for (int cnt = 70; cnt > 0; cnt--)
                    {
                        Testy.frm.DotazStopTest();
                        Testy.frm.CyklujImage("Dip_ON_90.bmp", "Dip_free_90.bmp");
                        Testy.wait.ms(200);
                        chyba.rd9 = (byte)Pelmelio.Protokol5Toshiba1(usb, 10);
                        if ((chyba.rd9 & 0x03) == 0)
                        {
                            Testy.wait.ms(700);
                            chyba.rd9 = (byte)Pelmelio.Protokol5Toshiba1(usb, 10);
                            if ((chyba.rd9 & 0x03) == 0)
                            {
                                DB.Zahraj(DB.TypHlasky.Test_ok);
                                frm.textBoxResult.Text = string.Empty;
                                break;
                            }
                        }
                    }
                }
                Testy.frm.pictureBoxVysledek.Visible = false;
                if ((chyba.rd9 & 0x03) != 0)
                    throw new Exception("Všechny přepínače nejsou přepnuty do ON");
            }

            /// <summary>
            /// Detects the head by polling the unit for its version; any exception counts as no
            /// reply and leads to another attempt. The prompt appears only after three failed
            /// attempts, so a head already attached passes at once with no prompt or sound.
            /// </summary>
            private static void PrilozHlavici()
            {
                int cnt = 0;
                for (cnt = 1; cnt <= 70; cnt++)
                {
                    Testy.frm.DotazStopTest();
                    try
                    {
                        // The reply data is not used; only whether the call throws matters.
                        byte[] dataver = Pelmelio.ProtPelmelio(Testy.usbC1, PacketGroup.ReadVer_CisloPohoni,HESLO_ELG.Prazdne,null, 400, 2);
                        break;
                    }
                    catch (Exception Ero)
                    {
                    }
                    if (cnt == 3)
                    {
                        GenDB.DB.Zahraj(DB.TypHlasky.Test);
                        Testy.frm.textBoxResult.Text = "Přilož hlavici";
                        Testy.frm.pictureBoxVysledek.Visible = true;
                        Testy.frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Test);
                    }
                    Testy.frm.CyklujImage("BezHie.jpg", "SHie.jpg");
                    Testy.MonitorPrint("\r\nPřilož hlavici " + cnt.ToString() + " sec");
                    Testy.wait.ms(500);
                }
                // cnt reaches 71 only when every attempt failed, because a successful read breaks
                // out with cnt between 1 and 70.
                if (cnt == 71)
                    throw new Exception("hlavice nepřiložena (timeOut=" + 70.ToString() + "sec)");
                // The picture is visible only if the prompt above was shown, so the OK sound and
                // clearing follow only an operator wait.
                if (Testy.frm.pictureBoxVysledek.Visible)
                {
                    GenDB.DB.Zahraj(DB.TypHlasky.Test_ok);
                    Testy.frm.textBoxResult.Text = string.Empty;
                    Testy.frm.pictureBoxVysledek.Visible = false;
                }

            }

            /// <summary>
            /// Reads the instantaneous value "Vm" twice, 4 s apart, and stores the difference. For
            /// example, readings of 120.50 and 120.53 store 0.03. Testy.okam is overwritten by the
            /// second read.
            /// </summary>
            private static void Objem()
            {
                String parametr = "Objem";
                Komunikace();
                PrilozHlavici();
                PrepON(Testy.usbC1);
                double Objem, Objem1;
                Testy.okam = PELMELIO.Pelmelio.ReadOkamHodnoty(Testy.usbC1, Testy.param, 1);
                Objem = PELMELIO.Pelmelio.ActualValueByOznaceni(Testy.okam, "Vm");
                wait.s(4);
                Testy.okam = PELMELIO.Pelmelio.ReadOkamHodnoty(Testy.usbC1, Testy.param, 3);
                Objem1 = PELMELIO.Pelmelio.ActualValueByOznaceni(Testy.okam, "Vm");
                frm.Uloz_do_table(parametr, Convert.ToString(Objem1 - Objem), 4);
            }

            /// <summary>
            /// Checks two outputs by reading the meter with DMUX channel 7 on and off under
            /// production command 0x55 with arguments 0 and 0x2800. DO1 requires the channel-on
            /// reading to be above 4.9 with argument 0 and below 0.1 with 0x2800. DO2 requires the
            /// same of the channel-off reading.
            /// </summary>
            private static void DO1_2()
            {
                String parametr = "DO1";
                Double volt = 0.0;
                // Both flags start true and are ANDed with each check, so one failed reading gives
                // ERR.
                Boolean v = true, v1 = true;
                Komunikace();
                PrilozHlavici();
                PrepON(Testy.usbC1);

                MUXNastav(Tester.MUX0.XX, Tester.MUX1.XX, Tester.MUX2.XX, Tester.MUX3.XX,
                          Tester.MUX4.TxD1, Tester.MUX5.RxD1, Tester.MUX6.RxD0, Tester.MUX7.TxD0);
                DMUXNastav(TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.ON);
                wait.ms(300);
                Pelmelio.Protokol5Toshiba(Testy.usbC1, (VYROBNI_PRIKAZ)0x55, 0);
                MCti(out volt);
                // The 300 ms waits before each MCti let the switched DMUX channel settle before
                // the meter is read.
                v &= volt > 4.9;
                DMUXNastav(TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.OFF);
                wait.ms(300);
                MCti(out volt);
                v1 &= volt > 4.9;

                Pelmelio.Protokol5Toshiba(Testy.usbC1, (VYROBNI_PRIKAZ)0x55, 0x2800);
                wait.ms(300);
                MCti(out volt);
                v1 &= volt < 0.1;

                DMUXNastav(TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.ON);
                wait.ms(300);
                MCti(out volt);
                v &= volt < 0.1;

                frm.Uloz_do_table(parametr, v == true ? "OK" : "ERR");
                frm.Uloz_do_table("DO2", v1 == true ? "OK" : "ERR");

            }

            /// <summary>
            /// Measures the current in two states. The first is after the unit is powered and
            /// PrepON passes. The second is after a 10 s wait and up to three 0x10 commands. Each
            /// averaged value fills both the MIN and MAX rows of its pair.
            /// </summary>
            private static void Iactiv_IKL_B01()
            {
                String parametr = "Iactiv_B01_MIN";
                double ikl = 0;
                ZNastav(0.0, 0.0);

                Pelmelio.ClearDatCasGlobal();

                MUXNastav(Tester.MUX0.XX, Tester.MUX1.XX, Tester.MUX2.XX, Tester.MUX3.XX,
                          Tester.MUX4.TxD1, Tester.MUX5.RxD1, Tester.MUX6.RxD0, Tester.MUX7.TxD0);
                DMUXNastav(TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX);
                MNastav(MERVST.OFF, CPomPridavny);
                ZNastav(3.3, 0.0); //napajeni USB
                BINNastav(17); // Napajeni na výstupy 8V  Pozor:zapneme i U50 =16 
                wait.ms(1000);
                MCti(out ikl);
                // Raises the supply by the measured shortfall below 3.3 V. For example, a reading
                // of 3.1 sets the supply to 3.3 + 0.2 = 3.5 V.
                ikl = 3.3 + (3.3 - ikl);
                ZNastav(ikl, 0.0); //napajeni USB  Nesmi byt predevsim OFF jinak se tester pri restarte kopne
               
                // The meter is switched to the DF reading only after the supply has been
                // corrected, so the reading above is taken with the meter in the OFF state.
                MNastav(MERVST.CTIonlyDF, CPomPridavny);

                PrilozHlavici();
                PrepON(Testy.usbC1);


                CekejNaIntervalPrumerMin(parametr, out ikl, 3, 200, 5000, 1000);
                frm.Uloz_do_table(parametr, Convert.ToString(ikl), 3);
                frm.Uloz_do_table("Iactiv_B01_MAX", Convert.ToString(ikl), 3);


                parametr = "IKL_B01_MIN";
                Testy.frm.Blikej_gridem(parametr);

                wait.s(10);
                // An exception from the command ends the loop early instead of failing the step.
                // Otherwise three commands are sent 1 s apart.
                for (Int32 i = 0; i < 3; i++)
                {
                    Testy.frm.DotazStopTest();
                    try
                    {
                        Pelmelio.Protokol5Toshiba(Testy.usbC1, (VYROBNI_PRIKAZ)0x10);
                    }
                    catch (Exception Ero)
                    {
                        break;
                    }
                    wait.ms(1000);
                }

                CtiMinPocetOkIntervalPrumer(parametr, out ikl, 3, 200, 60000, 5); // Par.15nenulla
                // Drops the supply, waits 2 s and clears the global date/time after the last
                // reading, so the next step starts with the unit unpowered.
                ZNastav(0.0, 0.0);
                wait.ms(2000);
                Pelmelio.ClearDatCasGlobal();

                frm.Uloz_do_table(parametr, Convert.ToString(ikl), 3);
                frm.Uloz_do_table("IKL_B01_MAX", Convert.ToString(ikl), 3);
            }

            /// <summary>
            /// Unlike the other steps, it does not call Komunikace. It sets BIN 19 and both
            /// supplies to 3.3 V itself, with the meter in ChromB mode. It measures once after
            /// command 0x55 with 0x6800 and a 6 s wait, and again after 0x55 with 0 and 300 ms.
            /// </summary>
            private static void Iactiv_IKL_HB01()
            {
                String parametr = "Iactiv_HB01_MIN";
                double ikl = 0;
                BINNastav(19); //Napajeni na výstupy 6VDC PicoElcor
                MUXNastav(Tester.MUX0.XX, Tester.MUX1.XX, Tester.MUX2.XX, Tester.MUX3.XX,
                          Tester.MUX4.TxD1, Tester.MUX5.RxD1, Tester.MUX6.RxD0, Tester.MUX7.XX);
                DMUXNastav(TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX, TLE.XX);
                MNastav(MERVST.CTIonlyChromB, CPomPridavny);
                ZNastav(3.3, 3.3); //napajeni USB 
                wait.ms(1000);
                PrilozHlavici();
                PrepON(Testy.usbC1);

                Pelmelio.Protokol5Toshiba(Testy.usbC1, (VYROBNI_PRIKAZ)0x55, 0x6800); // Nyni ve výrobním modu - skoc na 8.6 Stav totiz pri B01
                wait.ms(6000);

                CtiMinPocetOkIntervalPrumer(parametr, out ikl, 3, 200, 30000, 10L);
                frm.Uloz_do_table(parametr, Convert.ToString(ikl), 3);
                frm.Uloz_do_table("Iactiv_HB01_MAX", Convert.ToString(ikl), 3);
                parametr = "IKL_HB01_MIN";//IBAT_RES_28_SEC
                Testy.frm.Blikej_gridem(parametr);
                Pelmelio.Protokol5Toshiba(Testy.usbC1, (VYROBNI_PRIKAZ)0x55, 0); // Nyni ve vyrobnim modu vypni baterii 3.6V!!!! (ovsem nevypina se zdroj bat - rozebrat jumperem) 
                wait.ms(300);

                CtiMinPocetOkIntervalPrumer(parametr, out ikl, 3, 200, 5000, 5L);
                frm.Uloz_do_table(parametr, Convert.ToString(ikl), 3);
                frm.Uloz_do_table("IKL_HB01_MAX", Convert.ToString(ikl), 3);
            }
            /// <summary>
            /// Averages repeatCom battery-voltage samples read from the unit's EEPROM. The 16-bit
            /// value at offset 7 of each read is scaled by 0.00488 per count. A raw 740 gives
            /// 3.611, and ten such samples sum to 36.11, which stores as 3.611.
            /// </summary>
            private static void Ub()
            {
                string parametr = "Ub_MIN";
                Komunikace();
                PrilozHlavici();
                PrepON(Testy.usbC1);
                

                Testy.ZNastav(0, 0);
                Testy.VlozBatPico(parametr, 3);

                Double Ub = 0;
                Byte[] ab;
                for (int cnt = 0; cnt < repeatCom; cnt++)
                {
                    Pelmelio.ReadEEPROM(Testy.usbC1, out ab, EEPROM.Address.EK_Vbat_rego, 0x0, 3, 11);
                    Ub += (MyArray.BuffToUInt16(ab, 7) * 0.00488);

                    // Shows the running average after each sample, dividing by the number of
                    // samples taken so far.
                    frm.UlozNamereno(parametr, Convert.ToString(Ub / (cnt + 1)), 3);
                    wait.ms(200);
                    Testy.frm.DotazStopTest();
                }
                frm.Uloz_do_table(parametr, Convert.ToString(Ub / repeatCom), 3);
                frm.Uloz_do_table("Ub_MAX", Convert.ToString(Ub / repeatCom), 3);
            }
            /// <summary>
            /// Reads 8 bytes over the 1-Wire path and takes 4 bytes at offset 4 as the sensor
            /// serial number. A reply of another length leaves the value at 0, which leads to the
            /// zero error below.
            /// </summary>
            private static void Vyr_c_cidlo()
            {
                const string parametr = "VYR_C_CIDLO";
                long vyr_cCidla = 0;
                byte[] Me_data = new byte[] { };
                Komunikace();
                PrilozHlavici();
                PrepON(Testy.usbC1);
               
                try
                {
                    Pelmelio.ReadEEPROM_1W_DATA(Testy.usbC1, out Me_data, 11, 0, 8, 10);
                    if (Me_data.Length.Equals(8))
                        vyr_cCidla = MyArray.BuffToLong(Me_data, 4, 4);
                }
                catch (Exception ex)
                {
                    // Any read failure is replaced by this message, and the original exception is
                    // dropped.
                    throw new Exception("Nelze vyčíst VYR_C čidla z přístroje");
                }
                if (vyr_cCidla.Equals(0L))
                    throw new Exception("Vyčtené VYR_C čidla z přístroje je 0");

                // Pads to ten digits, so 12345 becomes "0000012345". The value is also kept in
                // frm.vyr_c_cidlo.
                frm.vyr_c_cidlo = vyr_cCidla.ToString("0000000000");
                frm.Uloz_do_table(parametr, frm.vyr_c_cidlo);
            }
            /// <summary>
            /// Initialises the unit. It writes the current date/time and the password data, clears
            /// several archives and the counters, then reads back the instantaneous statuses and
            /// the system constants. A non-empty status text is stored instead of OK.
            /// </summary>
            private static void INIC()
            {
                string parametr = "INIC";

                Komunikace();
                PrilozHlavici();
                PrepON(Testy.usbC1);
                Pelmelio.WriteDatCas(Testy.usbC1, DATETIMEFabric.Now, 0);
                byte[] comnone = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
                Pelmelio.WriteHeslo(Testy.usbC1, false, comnone);
                Pelmelio.WriteHeslo(Testy.usbC1, true, comnone);
                byte[] hesla = new byte[80];
                Pelmelio.WritePassword(Testy.usbC1, 801, hesla);
                Pelmelio.NulovaniArchivu(Testy.usbC1, 0x8715);
                // Receives the paramKonst read before the reset. It is refreshed only after all
                // the archives are cleared.
                Pelmelio.NulujCitace(Testy.usbC1, Testy.paramKonst, Testy.param);
                Pelmelio.NulovaniArchivu(Testy.usbC1, 0x2000);
                Pelmelio.NulovaniArchivu(Testy.usbC1, 0x4000);
                Pelmelio.NulovaniArchivu(Testy.usbC1, 0x1000);
                Pelmelio.NulovaniArchivu(Testy.usbC1, 0x0800);
                Pelmelio.NulovaniArchivu(Testy.usbC1, 0x0002);
                
                //чек окам данных после иницализации
                Param_NV.STATUSOKAMZITY status1 = Param_NV.STATUSOKAMZITY.W7_TAMPER1;
                Param_NV.STATUSOKAMZITY2 status2 = Param_NV.STATUSOKAMZITY2.ZAPIS_DUDALOSTI;
                var res = Pelmelio.ReadStatusyOkamzity(Testy.usbC1, status1, status2);
                Testy.paramKonst = Pelmelio.ReadSYSTEMDATAKONST(Testy.usbC1);
                // The battery-capacity row is filled and checked only when that parameter exists
                // in the grid. A failed check aborts the step.
                if (Testy.IsExist("BAT_CAP_EVC"))
                {
                    frm.Uloz_do_table("BAT_CAP_EVC", Testy.paramKonst.ZbyvaKapacitaBaterie.ToString(), 1);
                    if(!Stav("BAT_CAP_EVC")) 
                        throw new Exception("Chyba bapacity baterie");
                }
                // Convert.ToUInt32 throws if txtVyrC is not a plain unsigned number, so a
                // malformed entry stops the step before the comparison.
                if (Testy.paramKonst.VyrobniCisloPristroje != Convert.ToUInt32(frm.txtVyrC.Text))
                    throw new Exception("VYR_C vyčtené z přístroje je (" + Testy.paramKonst.VyrobniCisloPristroje.ToString() + ")");
                Testy.TestPodsestavBoth(Vyr_c_zarizeni(usbC1), null, new int[] { 350, 351, 352 }, frm.txtVyrC.Text);
                frm.Uloz_do_table(parametr, String.IsNullOrEmpty(res)?"OK":res);

            }
            /// <summary>
            /// Reads the system constants afresh and stores the device type through the
            /// PARAM.OBJEKTDATA view of paramKonst.
            /// </summary>
            private static void Typ_SystKonst()
            {
                string parametr = "TYP_SYSTKONST";

                Komunikace();
                PrilozHlavici();
                PrepON(Testy.usbC1);
                Testy.paramKonst = Pelmelio.ReadSYSTEMDATAKONST(Testy.usbC1);

                frm.Uloz_do_table(parametr, ((PARAM.OBJEKTDATA)Testy.paramKonst).Typ.ToString());
            }
            /// <summary>
            /// Reads the system constants afresh, storing them in Testy.paramKonst for later steps,
            /// and records the oem field.
            /// </summary>
            private static void Oem()
            {
                string parametr = "OEM";

                Komunikace();
                PrilozHlavici();
                PrepON(Testy.usbC1);
                Testy.paramKonst = Pelmelio.ReadSYSTEMDATAKONST(Testy.usbC1);

                frm.Uloz_do_table(parametr, Testy.paramKonst.oem.ToString());
            }
            /// <summary>
            /// Prompts for TL1 to TL6 in order and expects exactly that key's bit in the buttons
            /// mask, so TL1 is 0x01 and TL6 is 0x20. A match must repeat 300 ms later to count as
            /// OK. Each key gets at most 20 polls of about 100 ms, and a key never matched is
            /// stored as ERR.
            /// </summary>
            private static void TestKlaves()
            {
                string[] parametr = new string[] { "TL1", "TL2", "TL3", "TL4", "TL5", "TL6" };
                string result = parametr[0];
                KAPAC_KLAVESNICE_AWOS klavesnice = null;
                string res = string.Empty;

                Komunikace();
                PrilozHlavici();
                PrepON(Testy.usbC1);
                DB.Zahraj(DB.TypHlasky.Test);
                for (int i = 0; i < parametr.Length; i++)
                {
                    frm.Blikej_gridem(parametr[i]);
                    Testy.frm.textBoxResult.Text = "Podrž jen klávesu: " + parametr[i];
                    Testy.frm.pictureBoxVysledek.Visible = true;
                    Testy.frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Test);
                    Testy.MonitorPrint("\r\nČekám na klávesu " + parametr[i] + ", MaxPokusu = (" + 20 + ")");
                    byte key = (byte)(1 << i);
                    for (Int32 j = 0; j < 20; j++)
                    {
                        Testy.frm.DotazStopTest();
                        Testy.frm.CyklujImage("KL1_6.jpg", "KL" + (i + 1) + ".jpg");
                        wait.ms(100);
                        res = "ERR";
                        klavesnice = StruktKlav(Testy.usbC1);
                        // The comparison is for equality with the mask, so pressing extra keys at
                        // the same time does not count as a match.
                        if (klavesnice != null && klavesnice.buttons == key)
                        {
                            wait.ms(300);
                            klavesnice = StruktKlav(Testy.usbC1);
                            if (klavesnice != null && klavesnice.buttons == key)
                            {
                                res = "OK";
                                DB.Zahraj(DB.TypHlasky.Test_ok);
                                break;
                            }
                        }
                        Testy.MonitorPrint((j + 1).ToString("0") + " ");
                    }
                    if (res.Equals("ERR"))
                        DB.Zahraj(DB.TypHlasky.Test_nok);
                    
                    // klavesnice holds the result of the last poll, so a null on that poll aborts
                    // the whole step with the wake-up hint.
                    if (klavesnice == null)
                        throw new Exception("Klávesnici se nepodařilo probudit(2sec přidrž TL1(ENTER))");
                    Testy.frm.Uloz_do_table(parametr[i], res);
                    // The software version is taken from the keyboard reply of the first key.
                    if (i.Equals(0))
                        Testy.frm.Uloz_do_table("VER_SW", klavesnice.SW_ver.ToString());
                }
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;

            }
        }
    }
}
