/*
 * Runs the board test row by row from the grid. Parametry opens the tester and both PPZ148 USB
 * channels, reads once whether the board hardware version is at least 6 into ver_hw_6, and calls
 * one routine per parameter name; its finally block closes the tester. Each routine first sets the
 * two sources with ZNastav, the routing with MUXNastav and DMUXNastav and, for measurements, the
 * range with MNastav. It then either measures through the tester or talks Modbus to the MSP module
 * at address AdrModul on usbC1, and stores its result with frm.Uloz_do_table. Several routines
 * fill more than one grid row, so Parametry skips rows for which Namereno already returns a value.
 */
using System;

namespace Testovani
{
    using Usb;
    using GenDB;
    using MUX0 = Tester.MUX0;
    using MUX1 = Tester.MUX1;
    using MUX2 = Tester.MUX2;
    using MUX3 = Tester.MUX3;
    using MUX4 = Tester.MUX4;
    using MUX5 = Tester.MUX5;
    using MUX6 = Tester.MUX6;
    using MUX7 = Tester.MUX7;

    static partial class Testy
    {
        public static partial class AMR1_d_zakladni_MOLEX
        {

            private const Byte repeatWakeup = 10;    // pocet opakování wakeupu
            private const Byte repeatRead = 5;       // pocet opakování čteni modbusu 
            /// <summary>
            /// Bounds the probe loops: up to 5 reads 300 ms apart, so about 1.2 s of waiting passes
            /// before the fifth failure throws.
            /// </summary>
            private const Int32 repeatCom = 5;       // pocet opakování komunikace s MSP
            private const Int32 MspListIndex = 94;   // index, od ktereho se ma programovat
            /// <summary>
            /// Modbus slave address used for every MSP read, write and coil command, and for the
            /// DCO step in LOAD_MSP.
            /// </summary>
            private const Int32 AdrModul = 250;      // Adresa modbus jednotky
            private const UInt16 BIN2 = 0x04, BIN3 = 0x08; // výstupy BIN2, BIN3 (dvojče AMR1_d_zakladni_BGA: BINNastav(4), BINNastav(8))
            private const String rn = "\r\n";      // nový řádek výpisu monitoru

            // parametry
            public static void Parametry()
            {
                // Sits outside the try, so a grid whose DataSource is not a DataTable fails here,
                // before the tester is opened.
                System.Data.DataTable dataTable = (System.Data.DataTable) frm.grid.DataSource;

                try
                {
                    // The TESTUJ column's visibility decides the filter: visible means only rows
                    // with TESTUJ = 1; hidden means an empty filter, which selects every row.
                    // LOAD_MSP reuses the same visibility flag to decide whether to blow the fuse.
                    System.Data.DataRow[] radky = dataTable.Select((frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""));

                    // With nothing selected the run ends before any hardware is opened.
                    if (radky == null || radky.Length.Equals(0)) return;

                    Tester_Open("PPZ178", 10);

                    // priprava interface PPZ148 pro modem
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    // Both channels start at 38400 Bd; the MSP routines set usbC1 back to 38400
                    // themselves because PrepModemBd changes a channel's baud rate.
                    usbC1.Open_Desc("PPZ148C1", 38400);

                    // Read once per run and used to pick test variants: below version 6 only
                    // IKL_OFF runs, while version 6 and later run IKLB_OFF, IKLE_OFF, the J17
                    // tests and the compensation test instead.
                    ver_hw_6 = HeliosVER_DPS() >= 6;

                    foreach (System.Data.DataRow radek in radky)
                    {
                        String parametr = radek["PARAMETR"].ToString();

                        // Skipping rows that already hold a result is what keeps multi-row
                        // routines from running twice; for example, U7_38 fills U7_38_MAX along
                        // with U7_38_MIN, so the MAX row is passed over.
                        if (String.IsNullOrEmpty(parametr) || !String.IsNullOrEmpty(Namereno(parametr))) continue;

                        frm.Blikej_gridem(parametr);

                        switch (parametr)
                        {
                            // All three identification rows go to one routine.
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            case "VER_DPS":
                                VER_DPS();
                                break;

                            case "LOAD_MSP":
                                LOAD_MSP();
                                break;

                            case "INIC_MSP":
                                INIC_MSP();
                                break;

                            case "KAP_BAT":
                                KAP_BAT();
                                break;

                            case "VER_SW_MSP":
                                VER_SW_MSP();
                                break;

                            case "TL_SW1":
                                TlacitkoSW1();
                                break;

                            case "IKL_OFF":
                                // On version 6 and later this row stays without a result, because
                                // the routine is not called.
                                if (!ver_hw_6) IKL_OFF();
                                break;

                            case "IKLB_OFF_E_OFF":
                            case "IKLB_OFF_E_ON":
                                // IKLB_OFF fills both rows in one call.
                                if (ver_hw_6) IKLB_OFF();
                                break;

                            case "IKLE_OFF_EZ_OFF":
                            case "IKLE_OFF_EZ_ON":
                                if (ver_hw_6) IKLE_OFF();
                                break;
                            
                            // U_J17_B stores one reading in both the MIN and the MAX row.
                            case "U_J17_B_MIN":
                            case "U_J17_B_MAX":
                                if(ver_hw_6) U_J17_B();
                                break;

                            case "dU_J17_BZ":
                                if (ver_hw_6) dU_J17_BZ();
                                break;

                            case "U_J17_E_MIN":
                            case "U_J17_E_MAX":
                                if(ver_hw_6) U_J17_E();
                                break;

                            case "dU_J17_EZ":
                                if (ver_hw_6) dU_J17_EZ();
                                break;

                            case "Udp_komp":
                            case "Uhp_komp":
                                // Udp_Uhp_komp stores both compensation rows itself.
                                if(ver_hw_6) Udp_Uhp_komp();
                                break;

                            case "U7_38_MIN":
                            case "U7_38_MAX":
                                U7_38();
                                break;

                            case "U7_38Z_MIN":
                            case "U7_38Z_MAX":
                                U7_38Z();
                                break;

                            case "IIN7Z_MIN":
                            case "IIN7Z_MAX":
                                IIN7Z();
                                break;

                            case "dU7_MIN":
                            case "dU7_MAX":
                                dU7();
                                break;

                            case "U4_38_MIN":
                            case "U4_38_MAX":
                                U4_38();
                                break;

                            case "U4_38Z_MIN":
                            case "U4_38Z_MAX":
                                U4_38Z();
                                break;

                            case "IIN4Z_MIN":
                            case "IIN4Z_MAX":
                                IIN4Z();
                                break;

                            case "dU4_MIN":
                            case "dU4_MAX":
                                dU4();
                                break;

                            case "VCC_MIN":
                            case "VCC_MAX":
                                VCC();
                                break;

                            case "U+_MIN":
                            case "U+_MAX":
                                U_plus();
                                break;

                            case "U1+OFF":
                            case "U1+ON_MIN":
                            case "U1+ON_MAX":
                                U1_plus();
                                break;

                            case "UNAP28_MIN":
                            case "UNAP28_MAX":
                                UNAP28();
                                break;
                            
                            case "PWR_CTL_0":
                            case "PWR_CTL_1":
                                PWR_CTL();
                                break;

                            case "U16_MIN":
                            case "U16_MAX":
                                U16();
                                break;

                            case "DO2_1":
                            case "DO2_0":
                                DO2();
                                break;

                            case "DO1_1":
                            case "DO1_0":
                                DO1();
                                break;

                            case "BAT_ERR_0_1":
                            // The BAT_ERR_0_1 and T rows share one routine.
                            case "T":
                                BAT_ERR();
                                break;

                            case "ULED_PWR_MIN":
                            case "ULED_PWR_MAX":
                                ULED_PWR();
                                break;

                            case "ULED_COM_1":
                            case "ULED_COM_0":
                                ULED_COM();
                                break;

                            case "RXD_ALL":
                                RXD_ALL();
                                break;

                            case "U12_TXD":
                                U12_TXD();
                                break;

                            case "U12_RXD":
                                U12_RXD();
                                break;

                            case "VER_SW_MODEM":
                                VER_SW_MODEM();
                                break;

                            case "IKL_ON_MIN":
                            case "IKL_ON_MAX":
                                IKL_ON();
                                break;

                            case "TXD_MODEM":
                                TXD_MODEM();
                                break;

                            case "RS485":
                                RS485();
                                break;

                            // All seven one-wire rows are handled by a single routine.
                            case "I_1W":
                            case "I_ETAL_Z":
                            case "I_1W_Z":
                            case "T_ETAL":
                            case "T_1W":
                            case "U_ETAL":
                            case "U_1W":
                                _1WIRE();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return and on any exception;
                    // exceptions still propagate, since there is no catch.
                    Tester_Close();
                }
            }


            /// <summary>
            /// Tries each rate in rychlostiBd in order. At each rate it sends ATBAUD followed by
            /// pozadovaneBd. On OK it returns true at once if that rate already was the wanted one;
            /// otherwise it moves the port to pozadovaneBd and sends ATW to save the setting. A
            /// failed ATW moves on to the next candidate. It returns false when no candidate
            /// succeeds, and at once for an empty list. Example: candidates {9600, 38400}, wanted
            /// 38400, modem at 9600: the first try gets OK, the port switches to 38400 and ATW
            /// saves.
            /// </summary>
            internal static Boolean PrepModemBd(Usb.USB usb, UInt32 pozadovaneBd, params UInt32[] rychlostiBd)
            {
                ZNastav(7, 0);
                MUXNastav(MUX0.MUX0i, MUX1.MUX1i, MUX2.MUX2u, MUX3.MUX3H, MUX4.MUX4i, MUX5.MUX5h, MUX6.MUX6h, MUX7.MUX7i);
                DMUXNastav(0, 0, 0, 0, 0, 4, 7, 0);
                usb.SetDtr(false);

                for (Int32 i = 0; i < rychlostiBd.Length; i++)
                {
                    usb.SetBaud(rychlostiBd[i]);
                    MonitorPrint("\r\n==========\r\npřepínám na " + pozadovaneBd.ToString());

                    if (ModemAnswer(usb, usb, ATBAUD + pozadovaneBd.ToString(), OK, 10))
                    {
                        // No save is needed when the modem already ran at the wanted rate.
                        if (rychlostiBd[i].Equals(pozadovaneBd)) return true;

                        usb.SetBaud(pozadovaneBd);
                        MonitorPrint("\r\n==========\r\nuložení konfigurace");

                        if (ModemAnswer(usb, usb, ATW, OK, 5)) return true;
                    }
                }

                return false;
            }


            // prenos software do MSP pomoci programatoru USBFlashPro430
            private static void LOAD_MSP()
            {
                // Any exception in the try, including the user refusing the fuse, is turned into
                // an ERR result instead of being propagated, so the run goes on.
                string metoda = "LOAD_MSP";
                Boolean test = true;
                // Starts as No, so reaching the check below without asking leaves it untouched;
                // that check only runs when the fuse is to be blown.
                System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.No;

                try
                {
                    usbC1.SetBaud(38400);
                    usbC1.SetDtr(false);
                    ZNastav(7, 0);

                    MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2u, MUX3.MUX3u, MUX4.MUX4i, MUX5.MUX5h, MUX6.MUX6h, MUX7.MUX7i);
                    DMUXNastav(0, 0, 0, 0, 0, 5, 7, 0);

                    // The PATH cell of the current grid row is appended to the startup path with
                    // no separator added, so the cell must carry its own leading separator, as the
                    // password path's literal does.
                    String firmware = System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                    String pws = System.Windows.Forms.Application.StartupPath + "\\BSLPassword.txt";

                    Boolean vypalPojistku = frm.grid.Columns["TESTUJ"].Visible;

                    if (vypalPojistku)
                    {
                        String dotaz = "Je odstartována procedúra 'Spálení ochranné pojistky' (pojistku již nelze obnovit)!!!\r\n";
                        dotaz += "Po vypálení pojistky, nelze do mikroprocesoru rady MSP430\r\n";
                        dotaz += "přistupovat přes rozhraní (JTAG).\r\n\r\n";
                        dotaz += "Chcete opravdu pokračovat ?\r\n\r\n";
                        result = System.Windows.Forms.MessageBox.Show(dotaz, "Upozornění", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);

                        if (result == System.Windows.Forms.DialogResult.Yes)
                            result = System.Windows.Forms.MessageBox.Show("Jste si opravdu jisti ? ", "Upozornění", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);

                        // Both prompts must be answered Yes; a No at either one throws before
                        // anything is programmed, and the step is stored as ERR.
                        if (result == System.Windows.Forms.DialogResult.No)
                            throw new Exception("fce USBFlashPro430.AutoProgMSP(Volba užívatele pojistku nepálit)");
                    }

                    // The path returned here replaces the configured one, so the programmer
                    // receives whatever file this call hands back.
                    firmware = Sehraj_DCO_MSP_souborFW_GUI(usbC1, AdrModul, firmware);
                    // Arguments go positionally: command name, firmware file, password file, list
                    // index and fuse flag.
                    USBFLASHPRO430.USBFlashPro430.Run(new object[] { "ProgMSP_JTAG_BSL", firmware, pws, MspListIndex, vypalPojistku });
                }
                catch (Exception)
                {
                    test = false;
                }

                // Sources are switched off and 500 ms are waited on both success and failure,
                // before the programmer report is printed.
                ZNastav(0.0, 0.0);
                wait.ms(500);

                MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);
                frm.Uloz_do_table(metoda, (test ? "OK" : "ERR"));
            }


            // inicializace a  ulozeni  heslo
            private static void INIC_MSP()
            {
                // Unlike LOAD_MSP, failures here propagate out of the method, and no result row is
                // written for this parameter. The order is: probe the module, set up passwords,
                // write the factory and service registers, commit to EEPROM, reset, then read the
                // serial number back.
                string metoda = "INIC_MSP";
                string s = String.Empty;

                usbC1.SetBaud(38400);
                usbC1.SetDtr(false);
                ZNastav(7, 0);

                MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2u, MUX3.MUX3u, MUX4.MUX4i, MUX5.MUX5h, MUX6.MUX6h, MUX7.MUX7i);
                DMUXNastav(0, 0, 0, 0, 0, 5, 7, 0);
                Int64 read;

                // A stop request only ends the probing; the writes below still follow.
                for (Int32 kol = 0; kol < repeatCom; kol++)
                {
                    if (frm.StopTest) break;
                    try
                    {
                        MODBUS.Modbus.CtiRegModbus(usbC1, out read, AdrModul, regMSP.ident_modulu, 1, 1);
                    }
                    catch (Exception)
                    {
                        // Only the last failed attempt throws; earlier ones wait 300 ms and retry.
                        if (kol == repeatCom - 1) throw new Exception("MSP na usbC1 nekomunikuje");
                        wait.ms(300);
                        continue;
                    }
                    break;
                }

                MODBUS.Modbus.InicHeselMsp(usbC1, regMSP.heslo, AdrModul, 2);

                frm.DotazStopTest();

                // Example: a board version of 6 gives 0x3F00 + 6 = 0x3F06.
                UInt16 ver_DPS = (UInt16)(0x3F00 + HeliosVER_DPS());                            //ulozeni verze DPS

                MODBUS.Modbus.ZapisRegModbus(usbC1, ver_DPS, regMSP.heslo, AdrModul, regMSP.ident_modulu, 1, MODBUS.SECTION.Tovarni, 2);
                // The serial number comes from the form text and takes two registers;
                // Convert.ToInt64 throws on text that is not a number.
                MODBUS.Modbus.ZapisRegModbus(usbC1, Convert.ToInt64(frm.txtVyrC.Text), regMSP.heslo, AdrModul, regMSP.vyr_c, 2, MODBUS.SECTION.Tovarni, 2);

                //typ baterie
                MODBUS.Modbus.ZapisRegModbus(usbC1, 1, regMSP.heslo, AdrModul, regMSP.typ_bat, 1, MODBUS.SECTION.Servisni, 2);
                //max kapacita baterie typ 1
                MODBUS.Modbus.ZapisRegModbus(usbC1, 216200, regMSP.heslo, AdrModul, regMSP.max_kapac_typ1, 2, MODBUS.SECTION.Servisni, 2);
                //max kapacita baterie typ 2
                MODBUS.Modbus.ZapisRegModbus(usbC1, 319600, regMSP.heslo, AdrModul, regMSP.max_kapac_typ2, 2, MODBUS.SECTION.Servisni, 2);
                //min kapacita baterie
                MODBUS.Modbus.ZapisRegModbus(usbC1, 18800, regMSP.heslo, AdrModul, regMSP.min_kapac, 2, MODBUS.SECTION.Servisni, 2);
                //samovybijeni typ 1
                MODBUS.Modbus.ZapisRegModbus(usbC1, 0x2D, regMSP.heslo, AdrModul, regMSP.samovybijeni_typ1, 1, MODBUS.SECTION.Servisni, 2);
                //samovybijeni typ 2
                MODBUS.Modbus.ZapisRegModbus(usbC1, 0x19, regMSP.heslo, AdrModul, regMSP.samovybijeni_typ2, 1, MODBUS.SECTION.Servisni, 2);

                //zapis EEPROM parametru
                MODBUS.Modbus.FSCoilModbus(usbC1, AdrModul, MODBUS.CA.WriteEEPROM, true, 2);
                // The reset is sent 300 ms after the EEPROM write.
                wait.ms(300);

                MODBUS.Modbus.FSCoilModbus(usbC1, AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true, 2);
                wait.ms(300);

                // Read after the reset, so the comparison below shows that the serial number
                // survived the EEPROM commit and the reset.
                MODBUS.Modbus.CtiRegModbus(usbC1, out read, AdrModul, regMSP.vyr_c, 2, 2);

                UInt32 vyr_c = Convert.ToUInt32(read);

                if (vyr_c != Convert.ToUInt32(frm.txtVyrC.Text))
                    throw new Exception("VYR_C DPS(" + vyr_c.ToString("0000000000") + ")");

                frm.Uloz_do_table(metoda, "OK");
            }


            // kapacita baterie
            private static void KAP_BAT()
            {
                // If a stop request ends the loop before any read, value stays 0 and "0" is
                // stored.
                string metoda = "KAP_BAT";
                Double value = 0;

                usbC1.SetBaud(38400);
                usbC1.SetDtr(false);
                ZNastav(7, 0);

                MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2u, MUX3.MUX3u, MUX4.MUX4i, MUX5.MUX5h, MUX6.MUX6h, MUX7.MUX7i);
                DMUXNastav(0, 0, 0, 0, 0, 5, 7, 0);

                for (Int32 kol = 0; kol < repeatCom; kol++)
                {
                    if (frm.StopTest) break;
                    try
                    {
                        // Reads the percentage register; the value is stored exactly as returned.
                        MODBUS.Modbus.CtiRegModbusVilda(usbC1, out value, AdrModul, regMSP.kapac_bat_procenta_cteni, 1);
                    }
                    catch (Exception)
                    {
                        if (kol == repeatCom - 1) throw new Exception("MSP na usbC1 nekomunikuje");
                        wait.ms(300);
                        continue;
                    }
                    break;
                }

                frm.Uloz_do_table(metoda, value.ToString());
            }


            // SW-verze MSP
            private static void VER_SW_MSP()
            {
                string metoda = "VER_SW_MSP";
                // Stays zeroed if a stop request ends the loop before a read, in which case "0.00"
                // is stored.
                byte[] b = new byte[2];

                usbC1.SetBaud(38400);
                usbC1.SetDtr(false);
                ZNastav(7, 0);

                MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2u, MUX3.MUX3u, MUX4.MUX4i, MUX5.MUX5h, MUX6.MUX6h, MUX7.MUX7i);
                DMUXNastav(0, 0, 0, 0, 0, 5, 7, 0);

                for (Int32 kol = 0; kol < repeatCom; kol++)
                {
                    if (frm.StopTest) break;
                    try
                    {
                        MODBUS.Modbus.CtiRegModbus(usbC1, out b, AdrModul, regMSP.c_revize, 1, false, 1);
                    }
                    catch (Exception)
                    {
                        if (kol == repeatCom - 1) throw new Exception("MSP na usbC1 nekomunikuje");
                        wait.ms(300);
                        continue;
                    }
                    break;
                }

                // The first byte is the major part and the second is padded to two digits: bytes 1
                // and 5 give "1.05".
                frm.Uloz_do_table(metoda, string.Format("{0}.{1:00}", b[0], b[1]));
            }


            // stisknuti tlacitka
            private static void TlacitkoSW1()
            {
                string metoda = "TL_SW1";
                // Stays ERR unless a confirmed press is seen.
                string s = "ERR";
                Int64 read = 0;

                usbC1.SetBaud(38400);
                usbC1.SetDtr(false);
                ZNastav(7, 0);

                MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2u, MUX3.MUX3u, MUX4.MUX4i, MUX5.MUX5h, MUX6.MUX6h, MUX7.MUX7i);
                // This routing differs from the other MSP routines only in the seventh value (1
                // instead of 7).
                DMUXNastav(0, 0, 0, 0, 0, 5, 1, 0);

                for (Int32 kol = 0; kol < repeatCom; kol++)
                {
                    if (frm.StopTest) break;
                    try
                    {
                        MODBUS.Modbus.CtiRegModbus(usbC1, out read, AdrModul, regMSP.ident_modulu, 1, 1);
                    }
                    catch (Exception)
                    {
                        if (kol == repeatCom - 1) throw new Exception("MSP na usbC1 nekomunikuje");
                        wait.ms(300);
                        continue;
                    }
                    break;
                }

                // The operator is prompted with a sound, text, colour and a picture before polling
                // starts.
                DB.Zahraj(DB.TypHlasky.Stop);

                frm.textBoxResult.Text = "Podrž stisknuté tlačítko SW1";
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Stop);

                MonitorPrint("\r\nČekám na stisknutí tlačítka SW1, MaxPokusu = (" + 100.ToString() + ")");

                // Up to 100 polls of about 300 ms each, so roughly 30 s plus read time, before the
                // test gives up with ERR.
                for (Int32 kol = 0; kol < 100; kol++)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("TLSW1black.JPG", "TLSW1red.JPG");

                    wait.ms(300);
                    MODBUS.Modbus.CtiRegModbus(usbC1, out read, AdrModul, regMSP.status_okam, 1, 1);

                    // Tests bit 0 of the high byte: a read of 0x0100 shifts to 0x01 and counts as
                    // pressed.
                    if (!(read >> 8 & BYT.BIT0).Equals(0))
                    {
                        wait.ms(100);
                        // A second read 100 ms later must also show the bit; a single set reading
                        // is not enough.
                        MODBUS.Modbus.CtiRegModbus(usbC1, out read, AdrModul, regMSP.status_okam, 1, 1);

                        if (!(read >> 8 & BYT.BIT0).Equals(0))
                        {
                            s = "OK";
                            DB.Zahraj(DB.TypHlasky.OK);
                            break;
                        }
                    }
                    // Printed only for polls that did not end in a confirmed press.
                    MonitorPrint(String.Format("\r\n\r\nPokus {0}/{1}\r\n============================", kol + 1, 100));
                }
                if (s == "ERR") DB.Zahraj(DB.TypHlasky.ERR);
                // The prompt is cleared whatever the result, before it is stored.
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = String.Empty;
                frm.Uloz_do_table(metoda, s);
            }


            // kontrola klidoveho proudu
            private static void IKL_OFF()
            {
                String metoda = "IKL_OFF";
                Double value;

                // Both sources are zeroed while routing and range change, and the supply is
                // applied only afterwards.
                ZNastav(0, 0);
                MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2u, MUX3.MUX3u, MUX4.MUX4u, MUX5.MUX5u, MUX6.MUX6h, MUX7.MUX7i);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MNastav(Tester.MERVST.ReziomProudu7, 0);

                ZNastav(7, 0);

                CekejNaIntervalPrumer(metoda, out value, 10, 3, 200, 25000, 2000);

                frm.Uloz_do_table(metoda, value.ToString(), 3);
            }


            // kontrola klidoveho proudu
            private static void IKLB_OFF()
            {
                String metoda = "IKLB_OFF_E_OFF";
                Double value;

                ZNastav(0, 0);
                MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2u, MUX3.MUX3u, MUX4.MUX4u, MUX5.MUX5u, MUX6.MUX6u, MUX7.MUX7i);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.ReziomProudu7, 0);

                // Output 0x10 stays on through both measurements and is cleared after the second.
                BINNastav(0x10);
                ZNastav(7, 6);

                CekejNaIntervalPrumer(metoda, out value, 15, 3, 200, 25000, 2000);
                frm.Uloz_do_table(metoda, value.ToString(), 3);

                // The second row is flashed here because Parametry flashed only the first.
                metoda = "IKLB_OFF_E_ON";
                frm.Blikej_gridem(metoda);
                // Only the second source changes, from 6 to 6.7, between the two readings.
                ZNastav(7, 6.7);

                CekejNaIntervalPrumer(metoda, out value, 20, 3, 200, 25000, 2000);
                BINNastav(0x00);
                frm.Uloz_do_table(metoda, value.ToString(), 3);
            }


            // kontrola klidoveho proudu
            private static void IKLE_OFF()
            {
                String metoda = "IKLE_OFF_EZ_OFF";
                Double value;

                ZNastav(0, 0);
                MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2u, MUX3.MUX3u, MUX4.MUX4u, MUX5.MUX5u, MUX6.MUX6u, MUX7.MUX7i);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // Uses the ReziomProudu7_AFT range, unlike IKLB_OFF; otherwise the sequence is the
                // same.
                MNastav(Tester.MERVST.ReziomProudu7_AFT, 0);

                BINNastav(0x10);
                ZNastav(7, 6);

                CekejNaIntervalPrumer(metoda, out value, 300, 3, 200, 25000, 2000);
                frm.Uloz_do_table(metoda, value.ToString(), 3);

                metoda = "IKLE_OFF_EZ_ON";
                frm.Blikej_gridem(metoda);
                ZNastav(7, 6.7);

                // The second reading uses different first-argument values than the first (300
                // versus 3).
                CekejNaIntervalPrumer(metoda, out value, 3, 3, 200, 25000, 2000);
                BINNastav(0x00);
                frm.Uloz_do_table(metoda, value.ToString(), 3);
            }


            // test J17 bat
            private static void U_J17_B()
            {
                String metoda = "U_J17_B_MIN";
                Double value = Double.NaN;

                ZNastav(7, 6);
                MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2u, MUX3.MUX3u, MUX4.MUX4b, MUX5.MUX5u, MUX6.MUX6h, MUX7.MUX7i);
                DMUXNastav(0, 0, 0, 0, 2, 0, 1, 0);
                MNastav(Tester.MERVST.ReziomNap14, 0);

                BINNastav(0x10);

                CekejNaIntervalPrumerMin(metoda, out value, 3, 200, 5000, 1000);
                BINNastav(0x00);
                frm.Uloz_do_table(metoda, value.ToString(), 3);

                // The same reading goes into both rows, so the two grid limits bound a single
                // value.
                frm.Uloz_do_table("U_J17_B_MAX", value.ToString(), 3);
            }


            // test J17 bat
            private static void dU_J17_BZ()
            {
                String metoda = "dU_J17_BZ";
                Double value1 = Double.NaN;
                Double value2 = Double.NaN;

               // Sources are zeroed while the routing changes, then set and left 4000 ms before
               // the first reading.
               ZNastav(0, 0);
               MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2a, MUX3.MUX3H, MUX4.MUX4b, MUX5.MUX5a, MUX6.MUX6h, MUX7.MUX7i);
                DMUXNastav(0, 0, 1, 0, 3, 1, 1, 0);
                MNastav(Tester.MERVST.ReziomNap14, 0);

                ZNastav(7, 6);
                wait.ms(4000);

                CtiPrumer(out value1, 100, 2000);                    // ulozeni J17_B

                // The first source is set to 14 minus the first reading; for example, a reading of
                // 6.9 gives 7.1 with the second source at 0.
                Double ZNap = 14 - value1;
                ZNastav(ZNap, 0);
                wait.ms(1000);

                CtiPrumer(out value1, 100, 2000);

                // Only the fifth routing value changes (3 to 2), and the stored result is the
                // reading before minus the reading after.
                DMUXNastav(0, 0, 1, 0, 2, 1, 1, 0);
                wait.ms(1000);

                CtiPrumer(out value2, 100, 2000);
                Double value = value1 - value2;

                frm.Uloz_do_table(metoda, value.ToString(), 3);
            }


            // test J17 ext
            private static void U_J17_E()
            {
                String metoda = "U_J17_E_MIN";
                Double value = Double.NaN;

                ZNastav(7, 6.7);
                MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2u, MUX3.MUX3u, MUX4.MUX4b, MUX5.MUX5u, MUX6.MUX6h, MUX7.MUX7i);
                DMUXNastav(0, 0, 0, 0, 2, 0, 1, 0);
                MNastav(Tester.MERVST.ReziomNap14, 0);

                BINNastav(0x10);

                CekejNaIntervalPrumerMin(metoda, out value, 3, 200, 5000, 1000);
                BINNastav(0x00);
                frm.Uloz_do_table(metoda, value.ToString(), 3);

                frm.Uloz_do_table("U_J17_E_MAX", value.ToString(), 3);
            }


            // test J17 ext
            private static void dU_J17_EZ()
            {
                String metoda = "dU_J17_EZ";
                Double value1 = Double.NaN;
                Double value2 = Double.NaN;

                ZNastav(0, 0);
                MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2a, MUX3.MUX3H, MUX4.MUX4b, MUX5.MUX5a, MUX6.MUX6h, MUX7.MUX7i);
                DMUXNastav(0, 0, 1, 0, 1, 1, 1, 0);
                MNastav(Tester.MERVST.ReziomNap14, 0);

                // Output 0x10 stays on through all three readings and is cleared before the result
                // is stored.
                BINNastav(0x10);
                ZNastav(7, 6.7);
                wait.ms(4000);

                CtiPrumer(out value1, 100, 2000);                   // ulozeni Ref napeti

                // The offset goes to the second source with the first at 0; for example, a reading
                // of 6.6 gives 6.8.
                Double ZNap = 13.4 - value1;
                ZNastav(0, ZNap);
                wait.ms(1000);

                CtiPrumer(out value1, 100, 2000);

                // Only the fifth routing value changes (1 to 2), and the result is the difference
                // of the two readings.
                DMUXNastav(0, 0, 1, 0, 2, 1, 1, 0);
                wait.ms(1000);

                CtiPrumer(out value2, 100, 2000);
                Double value = value1 - value2;
                BINNastav(0x00);

                frm.Uloz_do_table(metoda, value.ToString(), 3);
            }


            //kompenzace  Vref_hp
            private static void Udp_Uhp_komp()
            {
                String metoda = "Udp_komp";

                Double value;
                Double dV;

                // Counts readings outside their window; any count above zero stores ERR for that
                // row.
                Int32 chyba = 0;

                // Kompenzace napeti ExtBat
                ZNastav(7, 6.7);
                MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2u, MUX3.MUX3u, MUX4.MUX4b, MUX5.MUX5u, MUX6.MUX6h, MUX7.MUX7i);
                DMUXNastav(0, 0, 0, 0, 1, 0, 1, 0);
                MNastav(Tester.MERVST.ReziomNap14, 0);

                BINNastav(0x10);
                wait.ms(300);

                ZNastav(7, 4.8);
                wait.ms(300);

                // Calibrates the source: dV = 4.8 minus the reading, so a reading of 4.75 gives dV
                // = 0.05, and every later setpoint is shifted by it.
                CtiPrumer(out value, 200, 400);

                dV = 4.8 - value;

                ZNastav(7, 4.8 + dV);

                // From here the readings come through the fifth routing value 2 instead of 1.
                DMUXNastav(0, 0, 0, 0, 2, 0, 1, 0);

                ZNastav(7, 4.7 + dV);
                wait.ms(300);

                CtiPrumer(out value, 200, 400);

                // At 4.7 + dV the reading must lie between 4.60 and 4.75.
                if (value > 4.75 || value < 4.60)
                    chyba++;

                ZNastav(7, 4.35 + dV);
                wait.ms(300);

                CtiPrumer(out value, 200, 400);

                // At 4.35 + dV the reading must lie between 6.95 and 7.05.
                if (value > 7.05 || value < 6.95)
                    chyba++;

                frm.Uloz_do_table(metoda, (chyba.Equals(0) ? "OK" : "ERR"));


                // Kompenzace napeti Li+
                metoda = "Uhp_komp";
                frm.Blikej_gridem(metoda);

                // The count restarts for the second row, but dV is reused rather than measured
                // again.
                chyba = 0;
                ZNastav(7, 6.15 + dV);
                wait.ms(300);

                CtiPrumer(out value, 200, 400);

                // At 6.15 + dV the reading must lie between 6.95 and 7.05.
                if (value > 7.05 || value < 6.95)
                    chyba++;

                ZNastav(7, 6.50 + dV);
                wait.ms(300);

                CtiPrumer(out value, 200, 400);

                // At 6.50 + dV the reading must lie between 6.45 and 6.55; output 0x10 is cleared
                // afterwards.
                if (value > 6.55 || value < 6.45)
                    chyba++;

                BINNastav(0x00);
                frm.Uloz_do_table(metoda, (chyba.Equals(0) ? "OK" : "ERR"));
            }


            // test U7_BV
            private static void U7_38()
            {
                String metoda = "U7_38_MIN";
                Double value = Double.NaN;

                ZNastav(7, 0);
                MUXNastav(MUX0.MUX0u, MUX1.MUX1u, MUX2.MUX2u, MUX3.MUX3H, MUX4.MUX4u, MUX5.MUX5a, MUX6.MUX6h, MUX7.MUX7d);
                DMUXNastav(0, 0, 0, 0, 0, 6, 1, 6);
                MNastav(Tester.MERVST.ReziomNap14, 0);

                // One reading feeds both rows, in the same way as U_J17_B.
                CekejNaIntervalPrumerMin(metoda, out value, 3, 200, 5000, 1000);

                frm.Uloz_do_table(metoda, value.ToString(), 3);
                frm.Uloz_do_table("U7_38_MAX", value.ToString(), 3);
            }
        }
    }
}
