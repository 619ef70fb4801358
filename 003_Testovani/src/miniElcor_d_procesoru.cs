/*
 * Drives the miniElcor_d processor-board run. Parametry opens the tester and two USB channels,
 * then walks the selected grid rows, skipping empty or already measured parameters and dispatching
 * each label to a test procedure. In a finally block it stops the usbC1 read thread and closes the
 * tester. Most procedures here begin with Odpovidac(true), which rewrites the shared mux/dmux
 * routing, sets both ports to 38400 and waits for the Toshiba request on usbC1. They then adjust a
 * few routing fields or the baud rate, exchange data over usbC0 with up to repeatCom attempts, and
 * store OK/ERR or read values via frm.Uloz_do_table. VyrInfoToshiba writes production data and
 * verifies it by reading back into paramKonst, which VerSwLoadToshiba also fills.
 */
using System;
using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;
using System.Windows.Forms;
using PELMELIO;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        /// <summary>
        /// Seznam testů PCBA desky miniElcor_d
        /// </summary>
        public static partial class miniElcor_d_procesoru
        {
            /// <summary>
            /// Class-wide routing state. Odpovidac assigns every field of both, and later
            /// procedures change only some fields before resending, so calling Odpovidac at the
            /// start of each procedure undoes earlier changes such as KOM_HIE's mux0 = HIER3.
            /// </summary>
            static MUX mux; static DMUX dmux;
            /// <summary>
            /// Number of attempts for each Toshiba exchange; it is also passed to Tester_Open.
            /// </summary>
            const int repeatCom = 10;
            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)Testy.frm.grid.DataSource;
                try
                {
                    //vyberu jen vybrané řádky
                    System.Data.DataRow[] drs = dt.Select(Testy.frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (drs == null || drs.Length.Equals(0)) return;

                    // The tester and both channels are opened once, before the loop, so every
                    // dispatched procedure uses the same open connections. The MSP read thread on
                    // usbC1 is what Odpovidac's dotazToshiba wait relies on.
                    Testy.Tester_Open("PPZ164", repeatCom);
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC1.Open_Desc("PPZ148C1", 38400);
                    usbC1.RunReadThread_MSP(true);
                    foreach (System.Data.DataRow dr in drs)
                    {
                        string parametr = dr["PARAMETR"].ToString();
                        //zamerene preskoc
                        if (string.IsNullOrEmpty(parametr)) continue; if (!string.IsNullOrEmpty(Testy.Namereno(parametr))) continue;
                        Testy.frm.Blikej_gridem(parametr);
                        // Any label with no case falls to default and does nothing. An exception
                        // from a procedure ends the whole loop and goes straight to the finally
                        // block.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Testy.Tester_identif(); break;
                            case "KOM1":
                                KOM1(); break;
                            case "KOM_SER0": KOM_SER0(); break;
                            case "VCC_HIE_MIN":
                            case "VCC_HIE_MAX": VCC_HIE(); break;
                            case "KOM_HIE": KOM_HIE(); break;
                            case "KOM_HIE2": KOM_HIE2(); break;
                            case "PREP_U":  //první řádek spustí test
                            case "PREP_V": PREP(); break;
                            case "FLASH": FLASH(); break;
                            case "VER_DPS": VyrInfoToshiba(); break;
                            case "VER_SW_TOSH":
                            case "VER_LOAD_TOSH": VerSwLoadToshiba(); break;
                            case "VDD_MIN":
                            case "VDD_MAX": VDD(); break;
                            case "VCC_2V_MIN":
                            case "VCC_2V_MAX": VCC_2V(); break;
                            case "1W_DATA0":
                            case "1W_DATA1": WIRE(); break;
                            case "IKL_VCC": IKL_VCC(); break;
                            case "IKL_HIE": IKL_HIE(); break;
                            case "IKL_VZAL": IKL_VZAL(); break;
                            case "KL_RIGHT":
                            case "KL_DOWN":
                            case "KL_LEFT":
                            case "KL_UP":
                            case "KL_ENTER":
                            case "KL_ESCAPE": KLAVESNICE_ZNAK(); break;
                            case "/CS1":
                            case "/RES":
                            case "A0":
                            case "SCLK":
                            case "SDATA": Displej(); break;
                            case "/PWR_IB":
                            case "/ZAP_RS":
                            case "/DREN_IB":
                            case "UART":
                            case "PROG1":
                            case "/PROG_RST":
                            case "/PROG_TCK":
                            case "PROG2":
                            case "/RESET":
                            case "EXT_PWR": Signaly(); break;
                            case "WDT_MIN":
                            case "WDT_MAX": WDT(); break;
                            default: break;
                        }
                    }
                }
                finally//uzavru usb prostredky
                {
                    // Runs after a normal end, an early return or a thrown exception. The read
                    // thread is stopped before Tester_Close.
                    usbC1.RunReadThread_MSP(false);
                    Testy.Tester_Close();
                }
            }
            #region Podpurne metody
            /// <summary>
            /// Both wrappers send all eight fields of the shared struct and call ChybaTester
            /// immediately after the tester command.
            /// </summary>
            private static void MUXNastav(MUX M)
            {
                tester.MUXNastav(M.mux0, M.mux1, M.mux2, M.mux3, M.mux4, M.mux5, M.mux6, M.mux7);
                ChybaTester();
            }
            private static void DMUXNastav(DMUX DM)
            {
                tester.DMUXNastav(DM.M0, DM.M1, DM.M2, DM.M3, DM.M4, DM.M5, DM.M6, DM.M7);
                ChybaTester();
            }

            /// <summary>
            /// Základní konfigurace odpovídače
            /// </summary>
            /// <param name="start">čekat na povel z Toshiby na usbC1</param>
            private static void Odpovidac(bool start)
            {
                // start selects the mux2/M2 pair: true gives OFF and 7, false gives TxTOSH1 and 6.
                mux.mux2 = MUX2.TxTOSH1; dmux.M2 = 6;
                if (start) { mux.mux2 = MUX2.OFF; dmux.M2 = 7; }
                BINNastav(0x0001);
                mux.mux0 = MUX0.R5; mux.mux1 = MUX1.R7; mux.mux3 = MUX3.OFF; mux.mux4 = MUX4.R1; mux.mux5 = MUX5.R2; mux.mux6 = MUX6.R4; mux.mux7 = MUX7.OFF;
                MUXNastav(mux);

                // Resetting both ports to 38400 undoes the 9600 set by KOM_HIE and KOM_HIE2.
                usbC0.SetBaud(38400); usbC1.SetBaud(38400);
                dmux.M0 = 1; dmux.M1 = 1; dmux.M3 = 4; dmux.M4 = 0; dmux.M5 = 0; dmux.M6 = 0; dmux.M7 = 7;
                DMUXNastav(dmux);

                ZNastav(3.3, 3.0);
                // Waits only when start is true and the request flag is not yet set. It polls 20
                // times at 500 ms, about 10 s, and adds 2 s after the flag appears. A stop request
                // breaks with i below 20, so no exception; only 20 polls without the flag throw.
                if (start && !usbC1.dotazToshiba)//dokud neobdržíme od Toshiby povel
                {
                    int i = 0;
                    for (i = 0; i < 20; i++)//max. 10s
                    {
                        if (Testy.frm.StopTest) break;
                        if (usbC1.dotazToshiba)
                        {
                            wait.s(2);
                            break;
                        }
                        wait.ms(500);
                    }
                    if (i == 20) throw new Exception("Toshiba nekomunikuje(odpovídač na usbC1)");
                }
            }
            #endregion

            #region  Kontrola ÚSO a komunikaci s externími přístroji na Bus0,2 a lokální I2C
            private static void KOM1()
            {
                string measured_param = "KOM1"; string zprava = "ERR"; Exception exp = null;

                try
                {
                    // zprava starts as ERR, becomes OK once Odpovidac returns, and is emptied on a
                    // stop request. The finally block stores it in every case, then rethrows the
                    // caught exception so Parametry's loop ends.
                    Odpovidac(true);
                    zprava = "OK";
                    if (Testy.frm.StopTest) zprava = "";
                }
                catch (Exception ex) { exp = ex; }
                finally
                {
                    Testy.frm.Uloz_do_table(measured_param, zprava);
                    if (exp != null) throw exp;
                }
            }
            private static void KOM_SER0()
            {
                string measured_param = "KOM_SER0", zprava = "ERR";
                int i = 0;
                Odpovidac(true);
                // On a failed exchange it waits 1 s and retries; success breaks with i below
                // repeatCom. Example: two failures then success leave i = 2 and store OK. If all
                // 10 attempts fail, ERR is stored and then an exception is thrown; a stop request
                // stores ERR without throwing.
                for (i = 0; i < repeatCom; i++)
                {
                    if (Testy.frm.StopTest) break;
                    try
                    {
                        TEST_PROT5 odpoved = Pelmelio.Protokol5Toshiba(usbC0, 1);   //toshiba vyčítám
                        zprava = "OK";
                    }
                    catch (Exception)
                    {
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }
                Testy.frm.Uloz_do_table(measured_param, zprava);
                if (i == repeatCom) throw new Exception("Toshiba na usbC0 nekomunikuje");
            }
            private static void VCC_HIE()
            {
                string measured_param = "VCC_HIE_MIN";
                Odpovidac(true);

                // Only mux3, mux6, dmux.M3 and dmux.M6 differ from the Odpovidac defaults for this
                // reading.
                mux.mux3 = MUX3.TBUV;
                mux.mux6 = MUX6.R4;
                MUXNastav(mux);
                dmux.M3 = 0;
                dmux.M6 = 0;
                DMUXNastav(dmux);
                BINNastav(0x05);    //P0,P2

                MNastav(MERVST.U_A, 0);
                wait.ms(300);
                double ret;
                // Outputs are returned to 0x0001 before the result is stored. The same value is
                // then written under the MAX name too.
                CekejNaInterval(measured_param, out ret, 3, 500, 5000, 2000);
                BINNastav(0x0001);    //P0
                frm.Uloz_do_table(measured_param, ret.ToString(), 3);

                measured_param = "VCC_HIE_MAX";
                frm.Uloz_do_table(measured_param, ret.ToString(), 3);
            }
            private static void KOM_HIE()
            {
                string measured_param = "KOM_HIE"; string zprava = "ERR";
                Odpovidac(true);
                // usbC0 runs at 9600 for this exchange only and is set back to 38400 after the
                // loop.
                usbC0.SetBaud(9600);
                mux.mux0 = MUX0.HIER3;
                mux.mux1 = MUX1.R5;
                MUXNastav(mux);
                BINNastav(0x05);    //P0,P2
                dmux.M0 = 3; dmux.M1 = 2; dmux.M6 = 0;
                DMUXNastav(dmux);
                for (int i = 0; i < repeatCom; i++)
                {
                    if (Testy.frm.StopTest) break;
                    try
                    {
                        TEST_PROT5 odpoved = Pelmelio.Protokol5Toshiba(usbC0, 1);   //toshiba vyčítám
                        zprava = "OK";
                    }
                    catch (Exception)
                    {
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }
                // Runs whether or not any attempt succeeded. A failed exchange stores ERR without
                // throwing, unlike KOM_SER0.
                BINNastav(0x0001);
                usbC0.SetBaud(38400);
                Testy.frm.Uloz_do_table(measured_param, zprava);
            }
            private static void KOM_HIE2()
            {
                string measured_param = "KOM_HIE2"; string zprava = "ERR";
                Odpovidac(true);
                usbC0.SetBaud(9600);
                mux.mux0 = MUX0.R5; mux.mux1 = MUX1.R7;
                MUXNastav(mux);
                BINNastav(0x05);    //P0,P2
                dmux.M0 = 2; dmux.M1 = 0; dmux.M6 = 0;
                DMUXNastav(dmux);
                // Retries immediately, with no pause after a failure. usbC0 stays at 9600 after
                // return until the next Odpovidac call resets it.
                for (int i = 0; i < repeatCom; i++)
                {
                    if (Testy.frm.StopTest) break;
                    try
                    {
                        TEST_PROT5 odpoved = Pelmelio.Protokol5Toshiba(usbC0, 1);   //toshiba vyčítám
                        zprava = "OK";
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    break;
                }
                BINNastav(0x0001);
                Testy.frm.Uloz_do_table(measured_param, zprava);
            }
            #endregion

            #region PREP,VER_DPS,VER_SW_TOSH, VER_LOAD_TOSH
            private static void PREP()
            {
                string measured_param = "PREP_U";
                Odpovidac(true);
                bool Upr, Vpr;
                // Both results come from one TestPrep_mElcor call, so whichever of PREP_U or
                // PREP_V comes first stores both.
                Testy.TestPrep_mElcor(usbC0, out Upr, out Vpr);

                Testy.frm.Uloz_do_table(measured_param, Upr ? "OK" : "ERR");
                Testy.frm.Uloz_do_table("PREP_V", Vpr ? "OK" : "ERR");
            }
            private static void VyrInfoToshiba()
            {
                TEST_PROT5 odpoved; string measured_param = "VER_DPS";
                VyrobniInformaceFabric VyrobInfMem = new VyrobniInformaceFabric(TYP.HELIOS_DTT);
                VyrobniInformaceFabric VyrobInfSav = new VyrobniInformaceFabric(TYP.HELIOS_DTT);
                Odpovidac(true);
                odpoved.flags = 0; odpoved.keyboard = 0;
                bool n1 = true, n2 = true;
                // Initial probe: the tenth failure throws, while a stop request simply leaves the
                // loop and continues to the switch read.
                for (int i = 0; i < repeatCom; i++)
                {
                    if (Testy.frm.StopTest) break;
                    try
                    {
                        odpoved = Pelmelio.Protokol5Toshiba(usbC0, 1);   //toshiba vyčítám
                    }
                    catch (Exception)
                    {
                        if (i == repeatCom - 1) throw new Exception("Toshiba na usbC0 nekomunikuje");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }
                odpoved = Pelmelio.Protokol5Toshiba(usbC0, 10); //stav přepínačů
                // Any bit from bit 6 upward triggers the operator prompt. The loop then polls up
                // to 70 times at 200 ms and checks only bits 6 and 7. Example: keyboard = 0x80
                // gives 0x80 >> 6 = 2, so n1 is true and n2 false, and polling continues. If the
                // first check passes, n1 and n2 keep their initial true.
                if (odpoved.keyboard >> 6 != 0)
                {
                    GenDB.DB.Zahraj(GenDB.DB.TypHlasky.pozor);
                    Testy.frm.textBoxResult.Text = "Přepni všechny přepínače do ON";
                    Testy.frm.pictureBoxVysledek.Visible = true; Testy.frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.pozor);
                    for (int i = 70; i > 0; i--)
                    {
                        Testy.frm.DotazStopTest();
                        Testy.frm.CyklujImage("Dip_ON.bmp", "Dip_free.bmp");
                        wait.ms(200);
                        odpoved = Pelmelio.Protokol5Toshiba(usbC0, 10); //stav přepínačů
                        n1 = (odpoved.keyboard >> 6 & 1) == 0;
                        n2 = (odpoved.keyboard >> 6 & 2) == 0;
                        if (n1 && n2)
                        {
                            GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Superduper);
                            break;
                        }
                    }
                }
                Testy.frm.pictureBoxVysledek.Visible = false; Testy.frm.textBoxResult.Text = string.Empty;
                // Throws if the last poll still had bit 6 or bit 7 set.
                if (!(n1 && n2)) throw new Exception("Všechny přepínače nejsou přepnuty do ON");


                VyrobInfMem.VyrobniCisloPristroje = 0;
                VyrobInfMem.Display = 0; VyrobInfMem.oem = OEM_Version.Default;
                // Convert.ToUInt32 throws a FormatException for non-numeric text and an
                // OverflowException for values outside the uint range.
                VyrobInfMem.VyrobniCisloDesky = Convert.ToUInt32(Testy.frm.txtVyrC.Text);
                VyrobInfMem.VerzeHW = Testy.HeliosVER_DPS();
                // The write and the reset are retried together, so a failed reset repeats the
                // write as well. The tenth failure throws with the underlying message.
                for (int i = 0; i < repeatCom; i++)
                {
                    Testy.frm.DotazStopTest();
                    try //protokol5 zapis
                    {
                        Pelmelio.WriteVyrInfo(usbC0, VyrobInfMem, PacketGroup.SYSTEMDATACONST);
                        Pelmelio.ResetToshiba(usbC0);
                    }
                    catch (Exception ex)
                    {
                        if (i == repeatCom - 1) throw new Exception("Toshiba na usbC0 (" + ex.Message + ")"); else wait.ms(1000);
                        continue;
                    }
                    break;
                }
                //přečtu parametry
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                // Each read-back field is compared with what was written. A mismatch throws with
                // the field name and the value that was read back; only after all four checks pass
                // is the HW version stored as the VER_DPS result.
                if (!paramKonst.VyrobniCisloPristroje.Equals(VyrobInfMem.VyrobniCisloPristroje)) throw new Exception("VYR_C přístroje(" + paramKonst.VyrobniCisloPristroje.ToString() + ")");
                if (!paramKonst.VyrobniCisloDesky.Equals(VyrobInfMem.VyrobniCisloDesky)) throw new Exception("VYR_C DPS(" + paramKonst.VyrobniCisloDesky.ToString() + ")");
                if (!paramKonst.display.Equals(VyrobInfMem.Display)) throw new Exception("Display(" + paramKonst.display.ToString() + ")");
                if (!paramKonst.oem.Equals(VyrobInfMem.oem)) throw new Exception("OEM(" + paramKonst.oem.ToString() + ")");
                Testy.frm.Uloz_do_table(measured_param, VyrobInfMem.VerzeHW.ToString());
            }
            private static void VerSwLoadToshiba()
            {
                string measured_param = "VER_SW_TOSH";
                Odpovidac(true);
                // Same retry pattern as the initial probe in VyrInfoToshiba. One successful read
                // fills paramKonst, and both the software and loader versions are stored from it.
                for (int i = 0; i < repeatCom; i++)
                {
                    Testy.frm.DotazStopTest();
                    try
                    {
                        paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);   //toshiba vyčítám
                    }
                    catch (Exception)
                    {
                        if (i == repeatCom - 1) throw new Exception("Toshiba na usbC0 nekomunikuje");
                        else wait.ms(1000);
                        continue;
                    }
                    break;
                }
                Testy.frm.Uloz_do_table(measured_param, paramKonst.VerzeSW);
                Testy.frm.Uloz_do_table("VER_LOAD_TOSH", paramKonst.VerzeLoader);
            }
            #endregion
        }
    }
}
