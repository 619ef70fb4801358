/*
 * Tests USB programming heads on a tester. The code finds each head's FTDI chip by its USB
 * description, programs its EEPROM according to the description found, power-cycles it until it
 * enumerates again, and then runs serial and current tests, storing results through
 * frm.Uloz_do_table. HIE04B.Parametry drives a run: it reads an optional READ_WRITE value from the
 * grid, opens the tester and usbC1, dispatches each pending grid row to a test method, and closes
 * the tester in a finally block. The programming step sets a static mode flag (modA or modB) that
 * the later current tests read, so in a run it has to come before them. Retry loops wait 1000 * i
 * ms after failed try i, so the delays grow with each try.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;
using System.Media;
using System.Data;
using Ciselniky;
using GenDB;
using System.Management;
using Microsoft.VisualBasic.Devices;
using FTD2XX_NET;




namespace Testovani
{
    static partial class Testy
    {
        #region HIE04
        public static partial class HIE04
        {
            /// <summary>
            /// Set by NaprogramujHie4: false after the EEPROM-write path, true after the FT_Prog
            /// paths. IKL_plus_4_A measures only when it is true, and IKL_plus_4 only when it is
            /// false.
            /// </summary>
            private static bool modA = true;
            /// <summary>
            /// Gates programming and the head check in COM428_4 and COM928_4. Whichever runs first
            /// clears it, so programming happens once for each time it is set.
            /// </summary>
            private static bool provedenNaprogramujHie4 = false;
            /// <summary>
            /// Tries per search loop. With 1000 * i ms waits, a loop that fails every try waits
            /// 1+2+...+15 = 120 s in total.
            /// </summary>
            private static int maxPokusu = 15;

            #region programovani HIE04

            /// <summary>
            /// Requires exactly one attached head, programs it, finds it again under its new
            /// description, and leaves usbC0 open on it at 38400 baud. It throws when no head or
            /// more than one head is found, either before or after programming.
            /// </summary>
            private static void NaprogramujHie4()
            {
                // Ends holding the last key whose count was above zero. The two count checks below
                // ensure it is the only matching key when the switch runs.
                string desc = string.Empty;
     
                // Hledej VB HIE 
                Dictionary<string, int> devCount = new Dictionary<string, int>() { { "FT232R USB UART", 0 }, { "FT230X Basic UART", 0 }, { "USB HIE-04", 0 }, { "HIE04", 0 }, { "HIE04A", 0 } };
                MonitorPrint("\r\nHledám USB (HIE04, HIE04A, HIE04B). \r\nPokus: ");
                // Each try recounts every key from a fresh description list. A found device breaks
                // out before the power cycle. An empty result or a swallowed exception leads to
                // ReastartHIE and a wait of 1000 * i ms, e.g. 3 s after the third try.
                for (int i = 1; i <= maxPokusu; ++i)
                {
                    try
                    {
                        MonitorPrint(i.ToString() + ", ");
                        List<string> devsDesc = usbC0.GetDevsDescToStrings();
                        string[] keys = devCount.Keys.ToArray<string>();
                        for (int j = 0; j < keys.Length; ++j)
                        {
                            string strHIE = keys[j];
                            // Whole-string, case-sensitive match; e.g. a list ["HIE04A"] gives
                            // HIE04A = 1 and every other key 0.
                            devCount[strHIE] = devsDesc.Count(t => t == strHIE);
                            if (devCount[strHIE] > 0)
                            {
                                desc = strHIE;
                                MonitorPrint("\r\nNalezen " + devCount[strHIE] + " Ks (" + strHIE + ")\r\n");
                            }
                        }
                        // The sum covers all keys, so two different head types attached at once
                        // total 2 and fail the more-than-one check below.
                        if (devCount.Values.Sum() > 0) break;
                    }
                    catch { }
                    ReastartHIE();
                    wait.ms(1000 * i);
                }
                if (devCount.Values.Sum() == 0) throw new Exception("USB s Description = (FT232R USB UART, FT230X Basic UART, USB HIE-04, HIE04, HIE04A, HIE04B) nenalezeno");

                if (devCount.Values.Sum() > 1) throw new Exception("Pro naprogramování připojte jen jednu USB hlavičku! Nalezeno " + devCount.Values.Sum() + " Ks USB zařízení");


                // Each branch programs the chip and sets the description used for the second
                // search. The generic FTDI descriptions share branches with the already named
                // heads.
                switch (desc)
                {
                    case "USB HIE-04":
                    case "FT232R USB UART":
                        MonitorPrint("\r\nZapisuji do EEPROM");
                        usbC0.Open_Desc(desc);
                        FTDI.FT232R_EEPROM_STRUCTURE x;
                        usbC0.ReadFT232REEPROM(out x);
                        // Read-modify-write: the current FT232R EEPROM image is read, passed
                        // through Usb.USB.ParamHIE04 and written back. The port is closed again
                        // before the power cycle.
                        usbC0.WriteFT232REEPROM(Usb.USB.ParamHIE04(x));
                        usbC0.Close();
                        MonitorPrint("\r\nProveden zápis do EEPROM");
                        desc = "USB HIE-04";
                        // With modA false, IKL_plus_4 measures and IKL_plus_4_A returns at once.
                        modA = false;
                        break;

                    case "HIE04":
                        // FT_Prog receives the chip family, the current description, a template
                        // file and the serial text from frm.txtVyrC.
                        FT_PROG.FT_Prog.Prog("FT232R", desc, "FT_HIE04.xml", Testy.frm.txtVyrC.Text);
                        desc = "HIE04";
                        modA = true;
                        break;

                    case "FT230X Basic UART":
                    case "HIE04A":
                        FT_PROG.FT_Prog.Prog("FT X Series", desc, "FT_HIE04A.xml", Testy.frm.txtVyrC.Text);
                        desc = "HIE04A";
                        modA = true;
                        break;
                }

                // Power cycle so the head re-enumerates from the new EEPROM contents before the
                // second search.
                ReastartHIE();
                MonitorPrint("\r\nHledám v systému USB s Description = (" + desc + "). \r\nPokus: ");
                // This loop looks only for the new description, and unlike the first loop it waits
                // between tries without power-cycling.
                for (int i = 1; i <= maxPokusu; ++i)
                {
                    try
                    {
                        MonitorPrint(i.ToString() + ", ");
                        // desc is always a key of devCount here, since every switch branch sets it
                        // to one of the keys.
                        devCount[desc] = usbC0.GetDevsDescToStrings().Count(t => t == desc);
                        if (devCount[desc] > 0)
                        {
                            MonitorPrint("\r\nNalezen " + devCount[desc] + " Ks (" + desc + ")\r\n");
                            break;
                        }
                    }
                    catch { }
                    wait.ms(1000 * i);
                }
                if (devCount[desc] == 0) throw new Exception("USB s Description = (" + desc + ") nenalezeno");
                if (devCount[desc] > 1) throw new Exception("Připojte jen jednu USB hlavičku ! Nalezeno " + devCount[desc] + " Ks USB zařízení");

                // COM428_4 and COM928_4 use usbC0 without opening it, relying on this open port.
                usbC0.Open_Desc(desc, 38400);
            
            } // NaprogramujHie4() *************

            /// <summary>
            /// Checks that a head is attached by reading the internal IKL+ value and prompting the
            /// operator while it stays above 0.1. It throws if the value is still above 0.1 after
            /// the last prompt.
            /// </summary>
            private static void PrilozHlavici()
            {
                // test dotazu chodu IKL
                double u;
                // With n = 2 there are up to three readings, and the prompts show 2, 1 and 0 tries
                // left. The post-decrement test 0 > 0 ends the loop after the third reading.
                int n = 2;
                MUXNastav(Tester.MUX0.pevA8, Tester.MUX1.nap, Tester.MUX2.RP413___, Tester.MUX3.nap, Tester.MUX4.nap, Tester.MUX5.nap, Tester.MUX6.nap, Tester.MUX7.nap);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.M_vnitrni_IKL_plus, 0);


                do
                {
                    MCti(out u);
                    if (u > 0.1) MessageBox.Show("Přiložte hlavici pro otestováná (zůstava pokusu: " + n + ")", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    
                } while ((u > 0.1) && (n-- > 0));

                // The loop also ends when tries run out, so the last reading is checked once more
                // here.
                if (u > 0.1) throw new Exception("Hlavička nebyla přiložena, test predčasne ukončen.");
            }

            // *** Testy ***
            private static void COM428_4()
            {
                string testNazev = "COM428 TxD";

                // Only when the flag is set; clearing it keeps COM928_4 from programming again
                // after COM428_4.
                if (provedenNaprogramujHie4)
                {
                    NaprogramujHie4();
                    PrilozHlavici();
                    provedenNaprogramujHie4 = false;
                }

                // BINNastav(0) here, where COM928_4 uses BINNastav(1) and otherwise repeats these
                // steps.
                BINNastav(0);
                ZNastav(5.0, 2.8);

                // Swapping the port arguments turns the TxD check into the RxD check, and each
                // direction is stored separately as OK or ERR.
                frm.Uloz_do_table(testNazev, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                testNazev = "COM428 RxD";
                frm.Uloz_do_table(testNazev, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
            }

            private static void COM928_4()
            {
                string testNazev = "COM928 TxD";

                if (provedenNaprogramujHie4)
                {
                    NaprogramujHie4();
                    PrilozHlavici();
                    provedenNaprogramujHie4 = false;
                }

                BINNastav(1);
                ZNastav(5.0, 2.8);

                frm.Uloz_do_table(testNazev, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                testNazev = "COM928 RxD";
                frm.Uloz_do_table(testNazev, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
            }

            private static void IKL_plus_4_A()
            {
                string testNazev = "IKL+_A";
                // Measures only after an FT_Prog path; after the EEPROM-write path IKL_plus_4
                // measures instead.
                if (!modA) return;
                double V = 0;

                ZNastav(5.0, 2.8);
                MNastav(Tester.MERVST.M_vnejsi_I_plus, 0);
                // A 1 s wait after switching to the external I+ measurement comes before
                // CekejNaHodnotu reads.
                wait.ms(1000);
                CekejNaHodnotu(testNazev, out V, 3, 200, 5000, 500);
                frm.Uloz_do_table(testNazev, V.ToString(), 3);

            }

            private static void IKL_plus_4()
            {
                string testNazev = "IKL+";
                // Opposite modA test from IKL_plus_4_A, so at most one of the two measures in a
                // run.
                if (modA) return;
                double V = 0;

                ZNastav(5.0, 2.8);
                MNastav(Tester.MERVST.M_vnejsi_I_plus, 0);
                wait.ms(1000);
                CekejNaHodnotu(testNazev, out V, 3, 200, 5000, 500);
                frm.Uloz_do_table(testNazev, V.ToString(), 3);
            }


            #endregion
        } // HIE04
        #endregion
        #region *** HIE04B ***
        /// <summary>
        /// HIE04B variant: the same head search and programming with an HIE04B template added, plus
        /// chip ID reading, an optional user-area write and 230400-baud port tests.
        /// </summary>
        public static class HIE04B
        {
            /// <summary>
            /// Processes rows in grid order and skips rows for which Namereno returns a non-empty
            /// string, so a repeated call runs only the rest.
            /// </summary>
            public static void Parametry()
            {
                DataTable dtResult = (DataTable)frm.grid.DataSource;
                DataRow[] dtDataRowsClear = dtResult.Select("PARAMETR = 'READ_WRITE'");
                // The row is optional. Without it, readWrite keeps its current static value: 255
                // unless an earlier call in the process assigned it.
                if (!dtDataRowsClear.Length.Equals(0)){
                    readWrite = Convert.ToByte(dtDataRowsClear[0]["HODNOTA"]); 

                    // Convert.ToByte above throws for values that don't convert to a byte, and
                    // this check narrows the range further; e.g. 2 throws here.
                    if (!(readWrite == 0 | readWrite == 1)) throw new Exception("READ_WRITE hodnota mimo rozsah! (čtení = 0, zápis = 1)");

                    frm.Uloz_do_table("READ_WRITE", readWrite.ToString());
                }

                try
                {
                    // With the TESTUJ column hidden the filter is empty, and Select returns every
                    // row.
                    DataRow[] dtDataRows = dtResult.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // An early return still passes through the finally block below.
                    if (dtDataRows == null || dtDataRows.Length.Equals(0)) return;
                    // Priproji registry k programu
                    RWREG.RWReg.WriteRegUsb();
                   
                    // The tester and the tester-side port usbC1 are opened once for all rows. The
                    // head port usbC0 is opened and closed by each test that needs it.
                    Tester_Open("PPZ293", 10);
                    usbC1.Open_Desc("PPZ293-HIE", 230400);
                    ZNastav(5.0, 5.0);
                    wait.s(1);
                    foreach (DataRow row in dtDataRows)
                    {
                        string parametr = row["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr))) continue;
                        frm.Blikej_gridem(parametr);
                        
                        // Several row names lead to one method. COM1_230KB and COM10_230KB each
                        // store both their TxD and RxD results, and names not listed fall through
                        // with no action.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            case "VER_DPS":
                                VER_DPS();
                                break;

                            case "CHIP_ID":
                            // WRITE_EEPROM stores CHIP_ID through IsReadWrite, so both rows run
                            // programming followed by the head check.
                            case "WRITE_EEPROM":
                                WRITE_EEPROM();
                                PrilozHlavici();
                                break;


                            case "COM1_230KB_TxD":
                            case "COM1_230KB_RxD":
                                COM1_230KB();
                                break;



                            case "COM10_230KB_TxD":
                            case "COM10_230KB_RxD":
                                COM10_230KB();
                                break;

                            case "IKL+_B":
                                IKL_plus_4_B();
                                break;

                            case "USB_PC":
                                USB_PC();
                                break;




                        }
                    }
                }
                finally
                {
                    // Powers down only when a tester object exists, while Tester_Close is called
                    // in every case, including after a test throws.
                    if (null != tester) ZNastav(0.0, 0.0);
                    Tester_Close();
                }


            }

            /// <summary>
            /// Cleared by the EEPROM-write path of WRITE_EEPROM. IKL_plus_4_B and USB_PC return
            /// without measuring while it is false.
            /// </summary>
            private static bool modB = true;
            /// <summary>
            /// 255 means no READ_WRITE value was given. IsReadWrite writes the user area only when
            /// the value differs, i.e. is 0 or 1.
            /// </summary>
            private static byte readWrite = 255;

            /// <summary>
            /// Ten tries per loop here, so a fully failed loop waits 1+2+...+10 = 55 s.
            /// </summary>
            private static int maxPokusu = 10;

            /// <summary>
            /// Both supplies go off for 1 s and then back to 5.0, so the head enumerates again.
            /// </summary>
            private static void ReastartHIE()
            {
                ZNastav(0.0, 0.0);
                Testy.wait.ms(1000);
                ZNastav(5.0, 5.0);
            }

            /// <summary>
            /// The same search-program-search sequence as HIE04.NaprogramujHie4, with HIE04B added
            /// and FT230X Basic UART now programmed from the HIE04B template. It stores
            /// WRITE_EEPROM as OK and does not open usbC0 at the end.
            /// </summary>
            private static void WRITE_EEPROM()
            {
                string testNazev = "WRITE_EEPROM";
                string desc = string.Empty;


                // Rozpoznani HIE
                Dictionary<string, int> devCount = new Dictionary<string, int>() { { "FT232R USB UART", 0 }, { "FT230X Basic UART", 0 }, { "USB HIE-04", 0 }, { "HIE04", 0 }, { "HIE04A", 0 }, { "HIE04B", 0 } };
                // A found device breaks out before ReastartHIE; a failed try power-cycles and
                // waits 1 s longer than the previous one.
                MonitorPrint("\r\nHledám USB (HIE04, HIE04A, HIE04B). \r\nPokus: ");
                for (int i = 1; i <= maxPokusu; ++i)
                {
                    try
                    {
                        MonitorPrint(i.ToString() + ", ");
                        List<string> devsDesc = usbC0.GetDevsDescToStrings();
                        string[] keys = devCount.Keys.ToArray<string>();
                        for (int j = 0; j < keys.Length; ++j)
                        {
                            string strHIE = keys[j];
                            devCount[strHIE] = devsDesc.Count(t => t == strHIE);
                            if (devCount[strHIE] > 0)
                            {
                                desc = strHIE;
                                MonitorPrint("\r\nNalezen " + devCount[strHIE] + " Ks (" + strHIE + ")\r\n");
                            }
                        }
                        if (devCount.Values.Sum() > 0) break;
                    }
                    catch { }
                    ReastartHIE();
                    wait.ms(1000 * i);
                }
                if (devCount.Values.Sum() == 0) throw new Exception("USB s Description = (FT232R USB UART, FT230X Basic UART, USB HIE-04, HIE04, HIE04A, HIE04B) nenalezeno");

                if (devCount.Values.Sum() > 1) throw new Exception("Pro naprogramování připojte jen jednu USB hlavičku! Nalezeno " + devCount.Values.Sum() + " Ks USB zařízení");


                switch (desc)
                {
                    case "USB HIE-04":
                    case "FT232R USB UART":
                        MonitorPrint("\r\nZapisuji do EEPROM");
                        usbC0.Open_Desc(desc);
                        FTDI.FT232R_EEPROM_STRUCTURE x;
                        usbC0.ReadFT232REEPROM(out x);
                        usbC0.WriteFT232REEPROM(Usb.USB.ParamHIE04(x));
                        usbC0.Close();
                        MonitorPrint("\r\nProveden zápis do EEPROM");
                        desc = "USB HIE-04";
                        modB = false;
                        break;

                    case "HIE04":
                        FT_PROG.FT_Prog.Prog("FT232R", desc, "FT_HIE04.xml", Testy.frm.txtVyrC.Text);
                        // Reads the chip ID under the unchanged description and writes the user
                        // area when READ_WRITE was given; desc comes back unchanged.
                        desc = IsReadWrite(desc);
                        modB = true;
                        break;

                    case "HIE04A":
                        FT_PROG.FT_Prog.Prog("FT X Series", desc, "FT_HIE04A.xml", Testy.frm.txtVyrC.Text);
                        desc = IsReadWrite(desc);
                        modB = true;
                        break;

                    case "FT230X Basic UART":
                    case "HIE04B":
                        FT_PROG.FT_Prog.Prog("FT X Series", desc, "FT_HIE04B.xml", Testy.frm.txtVyrC.Text);
                        // The chip ID is read under HIE04B, the description the second search
                        // expects, even when the head was found as FT230X Basic UART. Power cycles
                        // between failed tries in IsReadWrite let the head re-enumerate.
                        desc = IsReadWrite("HIE04B");
                        modB = true;
                        break;
                }

                // Power cycle before the search so the new EEPROM contents take effect.
                ReastartHIE();
                MonitorPrint("\r\nHledám v systému USB s Description = (" + desc + "). \r\nPokus: ");
                for (int i = 1; i <= maxPokusu; ++i)
                {
                    try
                    {
                        MonitorPrint(i.ToString() + ", ");
                        devCount[desc] = usbC0.GetDevsDescToStrings().Count(t => t == desc);
                        if (devCount[desc] > 0)
                        {
                            MonitorPrint("\r\nNalezen " + devCount[desc] + " Ks (" + desc + ")\r\n");
                            break;
                        }
                    }
                    catch { }
                    wait.ms(1000 * i);
                }
                if (devCount[desc] == 0) throw new Exception("USB s Description = (" + desc + ") nenalezeno");
                if (devCount[desc] > 1) throw new Exception("Připojte jen jednu USB hlavičku ! Nalezeno " + devCount[desc] + " Ks USB zařízení");


                // Reached only after the head is found exactly once under its final description;
                // any throw above skips it.
                frm.Uloz_do_table(testNazev, "OK");
            }

            /// <summary>
            /// Same attach check as in HIE04: up to three readings of the internal IKL+ value, a
            /// prompt for each reading above 0.1, then a throw. Parametry calls it right after
            /// WRITE_EEPROM.
            /// </summary>
            private static void PrilozHlavici()
            {
                // test dotazu chodu IKL
                double u;
                int n = 2;
                MUXNastav(Tester.MUX0.pevA8, Tester.MUX1.nap, Tester.MUX2.RP413___, Tester.MUX3.nap, Tester.MUX4.nap, Tester.MUX5.nap, Tester.MUX6.nap, Tester.MUX7.nap);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.M_vnitrni_IKL_plus, 0);


                do
                {
                    MCti(out u);
                    if (u > 0.1) MessageBox.Show("Přiložte hlavici pro otestováná (zůstava pokusu: " + n + ")", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                } while ((u > 0.1) && (n-- > 0));

                if (u > 0.1) throw new Exception("Hlavička nebyla přiložena, test predčasne ukončen.");
            }

            // Rozpozna typ HIE04 (vypise Description +  cislo vyroby chipu)
            private static string IsReadWrite(string desc)
            {

                // A zero from ReadChipID counts as a failed try, the same as an exception.
                uint chipID = 0;
                MonitorPrint("\r\nHledám ChipID. \r\nPokus: ");
                for (int i = 1; i <= maxPokusu; ++i)
                {
                    // Exceptions are swallowed until the last try, which rethrows. A zero on the
                    // last try falls through to the throw below instead.
                    try
                    {
                        MonitorPrint(i.ToString() + ", ");
                        chipID = FT_PROG.FT_Prog.ReadChipID(desc);
                        if (chipID != 0) break;
                    }
                    catch (Exception e) { if (i >= maxPokusu) throw e; }
                    ReastartHIE();
                    wait.ms(1000 * i);
                }
                // Stored as 0x plus eight upper-case hex digits, e.g. 305419896 becomes
                // 0x12345678, before the zero check runs.
                frm.Uloz_do_table("CHIP_ID", "0x" + chipID.ToString("X8"));
                if (chipID == 0) throw new Exception("Neni rozpoznana zadna HIE");

                if (!readWrite.Equals((byte)255))
                {
                    MonitorPrint("\r\nZápis UserData.");
                    // Passes the serial text, the chip ID and the READ_WRITE value; the power
                    // cycle after it makes the head enumerate again.
                    FT_PROG.FT_Prog.WriteUserArea(desc, Testy.frm.txtVyrC.Text, chipID, readWrite);

                    ReastartHIE();
                }
                MonitorPrint("\r\nProveden zápis do EEPROM");
                return desc;
            }



            // *** Testy COM_RS ***
            private static void COM1_230KB()
            {
                string testNazev = "COM1_230KB_TxD";

                // BINNastav(0) and a 3 s settle; COM10_230KB uses BINNastav(1) and 1 s.
                BINNastav(0);
                ZNastav(5.0, 5.0);
                wait.s(3);

                // Opening the head port is retried with a power cycle and growing waits, and only
                // the exception from the last try is rethrown.
                for (int i = 1; i <= maxPokusu; ++i)
                {
                    try
                    {
                        usbC0.Open_Desc("HIE04B", 230400);
                        break;
                    }
                    catch (Exception e) { if (i >= maxPokusu) throw e;}
                    ReastartHIE();
                    wait.ms(1000 * i);
                }

                // TxD first, then after 2 s RxD with the ports swapped, each stored as OK or ERR.
                frm.Uloz_do_table(testNazev, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
                wait.s(2);
                testNazev = "COM1_230KB_RxD";
                frm.Uloz_do_table(testNazev, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                // Closing lets later tests open usbC0 by description again.
                usbC0.Close();
            }


            // *** Testy COM_RS ***
            private static void COM10_230KB()
            {
                string testNazev = "COM10_230KB_TxD";

                BINNastav(1);
                ZNastav(5.0, 5.0);
                wait.s(1);

                for (int i = 1; i <= maxPokusu; ++i)
                {
                    try
                    {
                        usbC0.Open_Desc("HIE04B", 230400);
                        break;
                    }
                    catch (Exception e) { if (i >= maxPokusu) throw e; }
                    ReastartHIE();
                    wait.ms(1000 * i);
                }

                frm.Uloz_do_table(testNazev, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
                wait.s(2);
                testNazev = "COM10_230KB_RxD";
                frm.Uloz_do_table(testNazev, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                usbC0.Close();
            }


            /// <summary>
            /// Reads the internal IKL+ value to correct the second supply value, then measures on
            /// the external I+ path through CekejNaHodnotu.
            /// </summary>
            private static void IKL_plus_4_B()
            {
                string testNazev = "IKL+_B";
                if (!modB) return;
                double V = 0;

                MUXNastav(Tester.MUX0.pevA8, Tester.MUX1.nap, Tester.MUX2.RP413___, Tester.MUX3.nap, Tester.MUX4.nap, Tester.MUX5.nap, Tester.MUX6.nap, Tester.MUX7.nap);
                // The first DMUX value is 1 here, where PrilozHlavici sets all eight to 0.
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.M_vnitrni_IKL_plus, 0);

                ZNastav(5.0, 5.0);
                BINNastav(0);
                wait.ms(500);
                MCti(out V);
                // The reading goes to KalibraceU with 5.0 and 0.07, and the result replaces the
                // second ZNastav value for the measurement that follows.
                V = KalibraceU(5.0, V, 0.07);
                ZNastav(5.0, V);

                MNastav(Tester.MERVST.M_vnejsi_I_plus, 0); 
                wait.ms(1000);
                CekejNaHodnotu(testNazev, out V, 3, 200, 5000, 500);
                
                frm.Uloz_do_table(testNazev, V.ToString(), 3);

            }

            /// <summary>
            /// Asks the operator to move the head to the PC port. Each try waits for a valid
            /// current reading and then confirms that the head opens as HIE04B. The value recorded
            /// is the last reading; a valid reading with a head that never opened throws instead.
            /// </summary>
            private static void USB_PC()
            {
                string testNazev = "USB_PC";
                // The supply setup below repeats IKL_plus_4_B step for step before the operator
                // prompt.
                if (!modB) return;
                double V = 0;

                MUXNastav(Tester.MUX0.pevA8, Tester.MUX1.nap, Tester.MUX2.RP413___, Tester.MUX3.nap, Tester.MUX4.nap, Tester.MUX5.nap, Tester.MUX6.nap, Tester.MUX7.nap);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.M_vnitrni_IKL_plus, 0);

                ZNastav(5.0, 5.0);
                BINNastav(0);
                wait.ms(500);
                MCti(out V);
                V = KalibraceU(5.0, V, 0.07);
                ZNastav(5.0, V);

                MNastav(Tester.MERVST.M_vnejsi_I_plus, 0);
                // Sound, text, picture and colour prompt the operator; the text and picture are
                // cleared once the loop ends.
                DB.Zahraj(DB.TypHlasky.NactiHlavicku);
                frm.textBoxResult.Text = "Přesuňte hlavičku do PC portu";
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.NactiHlavicku);
                MonitorPrint("\r\nPřesuňte hlavičku do PC portu");
                bool otevreno = false;
                // Counts down only to bound the tries; i is not used inside.
                for (int i = maxPokusu; i > 0; --i)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("HIE04_PPZ.jpg", "HIE04_PC.jpg");
                    // Passes 1000 where IKL_plus_4_B passes 5000.
                    CekejNaHodnotu(testNazev, out V, 3, 200, 1000, 500);
                    if (Namereno(testNazev, V, 3))
                    {
                        try
                        {
                            // A 1 s wait precedes the open. A failed open uses up the try through
                            // continue, and a successful open is closed again at once.
                            wait.s(1);
                            usbC0.Open_Desc("HIE04B", 230400);
                            usbC0.Close();
                        }
                        catch (Exception) { continue; }
                        otevreno = true;
                        break;
                    }
                } // for
                frm.textBoxResult.Text = string.Empty;
                frm.pictureBoxVysledek.Visible = false;

                if (!otevreno && Namereno(testNazev, V, 3)) throw new Exception("USB s Description = (HIE04B) nelze otevřít");

                frm.Uloz_do_table(testNazev, V.ToString(), 3);

            }
        }
        #endregion
    }
}
