/*
 * Runs parameter tests on a board in a test fixture, with one routine per named parameter or group
 * of parameters. Each Parametry method reads the rows of the grid's DataTable, calls Tester_Open,
 * and for each row that has a name and for which Namereno returns an empty string, flashes the row
 * and sends the name through a switch to a routine; Tester_Close runs in finally. A routine sets
 * the fixture with ZNastav, BINNastav, MUXNastav, DMUXNastav and MNastav, waits, reads a value
 * with MCti, CekejNaHodnotu, MCtiZ0Nastav or a tester.Kalib call, and stores the result as text
 * with frm.Uloz_do_table. Every PSE_DIM routine defined here ends with OdpojSignal, so the next
 * routine starts with the sources at zero and the multiplexers unrouted. miniElcor_RS485_A first
 * waits until a reading below 20 shows a board is present, and then opens usbC0 and usbC1 for the
 * two communication tests.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;

using GenDB;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class miniElcor_RS485
        {
            /// <summary>
            /// Routes RR on MUX0 and MUX7 to the meter on range RO4 and treats a reading below 20
            /// as a board in place. If the first reading is 20 or more, it shows a prompt and polls
            /// again up to maxPokusuCekej times. It returns true as soon as a reading drops below
            /// 20, and false if every poll stays at 20 or above.
            /// </summary>
            static bool CekejDeska()
            {
                double mereni = 0;
                bool result = true;
                MUXNastav(MUX0.RR, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.RR);    //měří čidlo teploty
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.RO4, 0);
                wait.ms(300);
                MCti(out mereni);

                result = (mereni < 20);

                if (!result)
                {
                    Zahrej();
                    frm.textBoxResult.Text = "Založte DPS do jehlového pole";
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.zaloz_dps);
                    MonitorPrint("\r\nČekám na založení DPS do jehlového pole");

                    // The counter runs down from maxPokusuCekej and prints each remaining count.
                    // With a limit of 40, the monitor shows 40 39 … 1, and the method gives up
                    // after about 12 s of 300 ms waits with result still false.
                    for (int i = maxPokusuCekej; i > 0; i--)
                    {
                        frm.DotazStopTest();

                        wait.ms(300);
                        MCti(out mereni);

                        // A reading of exactly 20 counts as no board, because only values strictly
                        // below 20 pass.
                        result = (mereni < 20);
                        if (result)
                        {
                            DB.Zahraj(DB.TypHlasky.nechybel);
                            break;
                        }

                        MonitorPrint(i.ToString("0") + " ");
                        // This loop blocks the calling thread, so Application.DoEvents at the end
                        // of each pass processes pending window messages between polls.
                        Application.DoEvents();
                    }

                    // The prompt text is cleared whether the board appeared or the attempts ran
                    // out. The back colour set above is not reset here.
                    frm.textBoxResult.Text = string.Empty;
                }

                return result;
            }
            #region
            /// <summary>
            /// CekejNaHodnotu fills result through its out parameter and gets 3, 200, 5000 and 600
            /// unchanged. The absolute value is stored, so a reading of -3.29 is saved as "3.29".
            /// </summary>
            static void U_plus_0()
            {
                string Parametr = "U+_0";
                double result = 0;

                ZNastav(3.3, 3.3);
                MUXNastav(MUX0.DD, MUX1.E, MUX2.Q, MUX3.Q, MUX4.Z, MUX5.D, MUX6.E, MUX7.R);
                DMUXNastav(1, 1, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.DC1, 0);
                CekejNaHodnotu(Parametr, out result, 3, 200, 5000, 600);

                frm.Uloz_do_table(Parametr, Math.Abs(result).ToString(), 3);
            }

            /// <summary>
            /// Uses the same source, meter and DMUX values as U_plus_0, but puts D on MUX2, MUX3
            /// and MUX6, and stores the signed result.
            /// </summary>
            static void U_plus_3()
            {
                string Parametr = "U+_3";
                double result = 0;

                ZNastav(3.3, 3.3);
                MUXNastav(MUX0.DD, MUX1.E, MUX2.D, MUX3.D, MUX4.Z, MUX5.D, MUX6.D, MUX7.R);
                DMUXNastav(1, 1, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.DC1, 0);

                CekejNaHodnotu(Parametr, out result, 3, 200, 5000, 600);

                frm.Uloz_do_table(Parametr, result.ToString(), 3);
            }

            /// <summary>
            /// IKL1 and IKL2 both read on DC2. In this class they differ in MUX6 (D against E) and
            /// in the first DMUX value (0 against 1).
            /// </summary>
            static void IKL1()
            {
                string Parametr = "IKL1";
                double result = 0;

                ZNastav(3.3, 3.3);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.D, MUX3.D, MUX4.NC, MUX5.NC, MUX6.D, MUX7.R);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.DC2, 0);
                CekejNaHodnotu(Parametr, out result, 3, 200, 5000, 600);

                frm.Uloz_do_table(Parametr, result.ToString(), 3);
            }

            static void IKL2()
            {
                string Parametr = "IKL2";
                double result = 0;

                ZNastav(3.3, 3.3);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.D, MUX3.D, MUX4.NC, MUX5.NC, MUX6.E, MUX7.R);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.DC2, 0);

                CekejNaHodnotu(Parametr, out result, 3, 200, 5000, 600);

                frm.Uloz_do_table(Parametr, result.ToString(), 3);
            }


            /// <summary>
            /// MNastav is not called, so only the 300 ms wait comes before the exchange. The row
            /// gets "OK" when TestKomunikace returns true and "ERR" otherwise.
            /// </summary>
            static void TTL_485()
            {
                string Parametr = "TTL_485";

                ZNastav(3.3, 3.3);
                MUXNastav(MUX0.DA, MUX1.DA, MUX2.D, MUX3.D, MUX4.Z, MUX5.D, MUX6.D, MUX7.R);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(300);

                frm.Uloz_do_table(Parametr, TestKomunikace(usbC1, usbC0, 50)
                                            ? "OK"
                                            : "ERR"
                                            );
            }


            /// <summary>
            /// Uses the same setup as TTL_485 except that MUX6 is E, and it passes usbC0 and usbC1
            /// to TestKomunikace in the opposite order.
            /// </summary>
            static void _485_TTL()
            {
                string Parametr = "485_TTL";

                ZNastav(3.3, 3.3);
                MUXNastav(MUX0.DA, MUX1.DA, MUX2.D, MUX3.D, MUX4.Z, MUX5.D, MUX6.E, MUX7.R);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(300);

                frm.Uloz_do_table(Parametr, TestKomunikace(usbC0, usbC1, 50)
                                            ? "OK"
                                            : "ERR"
                                            );
            }
            #endregion
        }//class miniElcor_RS485

        public static class miniElcor_RS485_A
        {
            /// <summary>
            /// This is the polling limit for this class's CekejDeska. At 300 ms a pass, 40 passes
            /// give a wait of about 12 s.
            /// </summary>
            const int maxPokusuCekej = 40;

            #region parametry
            /// <summary>
            /// Routines run in the order of the selected DataTable rows, not in the order of the
            /// cases below. A name with no matching case is flashed in the grid and then passed
            /// over.
            /// </summary>
            public static void Parametry()
            {
                DataTable tabulkaTestu = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 run. Otherwise
                    // the empty filter selects every row.
                    DataRow[] parametry = tabulkaTestu.Select((frm.grid.Columns["TESTUJ"].Visible) ? "TESTUJ = 1" : "");
                    // This return happens inside the try, so Tester_Close in the finally block
                    // runs even though Tester_Open has not been called yet.
                    if ((parametry == null) || (parametry.Length.Equals(0))) return;

                    Tester_Open("PPZ166", 10);

                    // The board check comes before usbC0 and usbC1 are opened. If no board
                    // appears, the exception leaves both unopened and reaches the caller after
                    // Tester_Close has run.
                    if (!CekejDeska())
                    {
                        MonitorPrint("\r\nDPS nezaložena do jehlového pole");
                        throw new System.Exception("DPS nezaložena do jehlového pole");
                    }

                    // Both ports are opened at 57600 before the loop, because TTL_C1_C0 and
                    // TTL_C0_C1 pass them to TestKomunikace.
                    usbC0.Open_Desc("PPZ148C0", 57600, true);
                    usbC1.Open_Desc("PPZ148C1", 57600, true);

                    foreach (DataRow drow in parametry)
                    {
                        string Parametr = drow["PARAMETR"].ToString();

                        // A row is skipped when its name is empty or when Namereno already returns
                        // a non-empty string for it, so a rerun skips every row that Namereno
                        // reports as filled.
                        if ((string.IsNullOrEmpty(Parametr)) || (!string.IsNullOrEmpty(Namereno(Parametr))))
                        {
                            continue;
                        }

                        frm.Blikej_gridem(Parametr);
                        switch (Parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            #region
                            case "U+_0":
                                U_plus_0();
                                break;
                            case "U+_3":
                                U_plus_3();
                                break;
                            case "IKL1":
                                IKL1();
                                break;
                            case "IKL2":
                                IKL2();
                                break;
                            case "TTL_C1_C0":
                                TTL_C1_C0();
                                break;
                            case "TTL_C0_C1":
                                TTL_C0_C1();
                                break;
                            #endregion
                        }//switch (Parametr)
                    }//foreach (DataRow drow in parametry
                }
                finally
                {
                    Tester_Close();
                }
            }
            #endregion

            /// <summary>
            /// Passes DB.TypHlasky.zaloz_dps to DB.Zahraj. CekejDeska calls it before showing its
            /// prompt.
            /// </summary>
            static void Zahrej()
            {
                DB.Zahraj(DB.TypHlasky.zaloz_dps);
            }

            /// <summary>
            /// Works the same way as the CekejDeska in miniElcor_RS485. Here the limit is this
            /// class's constant of 40, and the routing, range RO4 and threshold of 20 are the same.
            /// </summary>
            static bool CekejDeska()
            {
                double mereni = 0;
                bool result = true;
                MUXNastav(MUX0.RR, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.RR);    //měří čidlo teploty
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.RO4, 0);
                wait.ms(300);
                MCti(out mereni);

                result = (mereni < 20);

                if (!result)
                {
                    Zahrej();
                    frm.textBoxResult.Text = "Založte DPS do jehlového pole";
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.zaloz_dps);
                    MonitorPrint("\r\nČekám na založení DPS do jehlového pole");


                    for (int i = maxPokusuCekej; i > 0; i--)
                    {
                        frm.DotazStopTest();

                        wait.ms(300);
                        MCti(out mereni);

                        // The same strict test applies: a reading of 19.9 ends the wait with true,
                        // while 20.0 keeps polling.
                        result = (mereni < 20);
                        if (result)
                        {
                            DB.Zahraj(DB.TypHlasky.nechybel);
                            break;
                        }

                        MonitorPrint(i.ToString("0") + " ");
                        Application.DoEvents();
                    }

                    frm.textBoxResult.Text = string.Empty;
                }

                return result;
            }

            #region
            /// <summary>
            /// Matches the U_plus_0 in miniElcor_RS485. The stored value is the absolute value of
            /// what CekejNaHodnotu returns.
            /// </summary>
            static void U_plus_0()
            {
                string Parametr = "U+_0";
                double result = 0;

                ZNastav(3.3, 3.3);
                MUXNastav(MUX0.DD, MUX1.E, MUX2.Q, MUX3.Q, MUX4.Z, MUX5.D, MUX6.E, MUX7.R);
                DMUXNastav(1, 1, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.DC1, 0);
                CekejNaHodnotu(Parametr, out result, 3, 200, 5000, 600);

                frm.Uloz_do_table(Parametr, Math.Abs(result).ToString(), 3);
            }

            static void U_plus_3()
            {
                string Parametr = "U+_3";
                double result = 0;

                ZNastav(3.3, 3.3);
                MUXNastav(MUX0.DD, MUX1.E, MUX2.D, MUX3.D, MUX4.Z, MUX5.D, MUX6.E, MUX7.R);
                DMUXNastav(1, 1, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.DC1, 0);

                CekejNaHodnotu(Parametr, out result, 3, 200, 5000, 600);

                frm.Uloz_do_table(Parametr, result.ToString(), 3);
            }

            /// <summary>
            /// In this class, IKL1 and IKL2 route MUX0 to C1 and MUX1 to DA1 with all DMUX values
            /// at 0. They differ only in MUX6: D for IKL1 and E for IKL2.
            /// </summary>
            static void IKL1()
            {
                string Parametr = "IKL1";
                double result = 0;

                ZNastav(3.3, 3.3);
                MUXNastav(MUX0.C1, MUX1.DA1, MUX2.D, MUX3.D, MUX4.Z, MUX5.D, MUX6.D, MUX7.R);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.DC2, 0);
                CekejNaHodnotu(Parametr, out result, 3, 200, 5000, 600);

                frm.Uloz_do_table(Parametr, result.ToString(), 3);
            }

            static void IKL2()
            {
                string Parametr = "IKL2";
                double result = 0;

                ZNastav(3.3, 3.3);
                MUXNastav(MUX0.C1, MUX1.DA1, MUX2.D, MUX3.D, MUX4.Z, MUX5.D, MUX6.E, MUX7.R);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.DC2, 0);

                CekejNaHodnotu(Parametr, out result, 3, 200, 5000, 600);

                frm.Uloz_do_table(Parametr, result.ToString(), 3);
            }


            /// <summary>
            /// Uses the same routing as IKL1 but does not set the meter. It waits 300 ms and passes
            /// usbC1, then usbC0, with 50 as the third argument.
            /// </summary>
            static void TTL_C1_C0()
            {
                string Parametr = "TTL_C1_C0";

                ZNastav(3.3, 3.3);
                MUXNastav(MUX0.C1, MUX1.DA1, MUX2.D, MUX3.D, MUX4.Z, MUX5.D, MUX6.D, MUX7.R);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(300);

                frm.Uloz_do_table(Parametr, TestKomunikace(usbC1, usbC0, 50)
                                            ? "OK"
                                            : "ERR"
                                            );
            }


            /// <summary>
            /// Uses the same routing as IKL2, with MUX6 on E. The order of usbC0 and usbC1 is
            /// reversed from TTL_C1_C0.
            /// </summary>
            static void TTL_C0_C1()
            {
                string Parametr = "TTL_C0_C1";


                ZNastav(3.3, 3.3);
                MUXNastav(MUX0.C1, MUX1.DA1, MUX2.D, MUX3.D, MUX4.Z, MUX5.D, MUX6.E, MUX7.R);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(300);

                frm.Uloz_do_table(Parametr, TestKomunikace(usbC0, usbC1, 50)
                                            ? "OK"
                                            : "ERR"
                                            );
            }
            #endregion
        }//class miniElcor_RS485_A
        
        public static partial class PSE_DIM
        {
            #region parametry
            public static FormTestObrazek formTestObrazek;
            #region parametry
            /// <summary>
            /// Unlike miniElcor_RS485_A, this method has no board wait and opens no ports. It opens
            /// the tester and goes straight to the rows.
            /// </summary>
            public static void Parametry()
            {
                DataTable tabulkaTestu = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] parametry = tabulkaTestu.Select((frm.grid.Columns["TESTUJ"].Visible) ? "TESTUJ = 1" : "");
                    if ((parametry == null) || (parametry.Length.Equals(0))) return;

                    // Passes GetPPZ the rows whose PARAMETR is PPZ, together with "PPZ405" when
                    // id_operace_input equals OPERACE_TEST_PRISTROJE and "PPZ321" otherwise. The
                    // result goes to Tester_Open with 10.
                    if (frm.id_operace_input == OPERACE_TEST_PRISTROJE)
                        Tester_Open(GetPPZ(tabulkaTestu.Select("PARAMETR = 'PPZ'"), "PPZ405"), 10);
                    else
                        Tester_Open(GetPPZ(tabulkaTestu.Select("PARAMETR = 'PPZ'"), "PPZ321"), 10);

                    // Several names lead to one routine. The grouped routines defined here, such
                    // as I_TP1_2_TP7Z_MIN, store every name of their group in one call. Later rows
                    // of the same group therefore reach the Namereno check after those names have
                    // been written.
                    foreach (DataRow drow in parametry)
                    {
                        string Parametr = drow["PARAMETR"].ToString();

                        if ((string.IsNullOrEmpty(Parametr)) || (!string.IsNullOrEmpty(Namereno(Parametr))))
                        {
                            continue;
                        }

                        frm.Blikej_gridem(Parametr);
                        switch (Parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            #region
                            case "KALIBZ0_6V": //miniELCOR: UPREF=6V
                                KALIBZ0_6V();
                                break;
                            // All six TP7Z names go to I_TP1_2_TP7Z_MIN. It takes three readings
                            // and writes each one under both its MIN and its MAX name.
                            case "I_TP1_2_TP7Z_MIN":
                            case "I_TP1_2_TP7Z_MAX":
                            case "U_TP1_4_TP7Z_MIN":
                            case "U_TP1_4_TP7Z_MAX":
                            case "U_TP4_5_TP7Z_MIN":
                            case "U_TP4_5_TP7Z_MAX":
                                I_TP1_2_TP7Z_MIN();
                                break;
                            // U_TP7_3_TP6Z_MIN can throw. The exception ends this loop, so no
                            // later row runs, and the finally block still closes the tester.
                            case "U_TP7_3_TP6Z_MIN":
                            case "U_TP7_3_TP6Z_MAX":
                                U_TP7_3_TP6Z_MIN();
                                break;
                            case "U_TP7_3_ON_MIN":
                            case "U_TP7_3_ON_MAX":
                            case "U_TP7_3_OFF_MIN":
                            case "U_TP7_3_OFF_MAX":
                                U_TP7_3_ON_MIN();
                                break;
                            #endregion

                            case "KALIBZ0_14V":  //miniELCOR: UVst=14V
                                KALIBZ0_14V();
                                break;
                            case "U_TP9_3_0_MIN":  //miniELCOR: UVst=14V
                            case "U_TP9_3_0_MAX":  //miniELCOR: UVst=14V
                                U_TP9_3_0_MIN();
                                break;

                            case "KALIBZ1_9V09":
                                KALIBZ1_9V09();
                                break;
                            case "U_TP10_15_OFF_LO_MIN":
                            case "U_TP10_15_OFF_LO_MAX":
                                U_TP10_15_OFF_LO_MIN();
                                break;

                            case "KALIBZ1_9V54":
                                KALIBZ1_9V54();
                                break;
                            case "U_TP10_15_ON_LO_MIN":
                            case "U_TP10_15_ON_LO_MAX":
                                U_TP10_15_ON_LO_MIN();
                                break;

                            case "KALIBZ1_16V7":
                                KALIBZ1_16V7();
                                break;
                            case "U_TP10_15_OFF_HI_MIN":
                            case "U_TP10_15_OFF_HI_MAX":
                                U_TP10_15_OFF_HI_MIN();
                                break;

                            case "KALIBZ1_15V54":
                                KALIBZ1_15V54();
                                break;
                            case "U_TP10_15_ON_HI_MIN":
                            case "U_TP10_15_ON_HI_MAX":
                                U_TP10_15_ON_HI_MIN();
                                break;

                            #region U_TP8_15_0, U_TP10_15_0, U_TP12_15_0 a U_TP14_15_0
                            case "U_TP8_15_0_MIN":
                            case "U_TP8_15_0_MAX":
                            case "U_TP10_15_0_MIN":
                            case "U_TP10_15_0_MAX":
                            case "U_TP12_15_0_MIN":
                            case "U_TP12_15_0_MAX":
                            case "U_TP14_15_0_MIN":
                            case "U_TP14_15_0_MAX":
                            case "IVST_14V_0_MIN":
                            case "IVST_14V_0_MAX":
                                U_TP8_15_0_MIN();
                                break;
                            #endregion

                            case "KALIBZ0_11V":
                                KALIBZ0_11V();
                                break;

                            #region U_TP8_15_L, U_TP10_15_L, U_TP12_15_L a U_TP14_15_L
                            case "U_TP8_15_L_MIN":
                            case "U_TP8_15_L_MAX":
                            case "U_TP10_15_L_MIN":
                            case "U_TP10_15_L_MAX":
                            case "U_TP10_14_L_MIN":
                            case "U_TP10_14_L_MAX":
                            case "U_TP14_15_L_MIN":
                            case "U_TP14_15_L_MAX":
                            case "IVST_11V_L_MIN":
                            case "IVST_11V_L_MAX":
                                U_TP8_15_L_MIN();
                                break;
                            #endregion

                            #region
                            case "PS_E_Iklid_MIN":
                            case "PS_E_Iklid_MAX":
                            case "PS_E_U_OUT_MIN":
                            case "PS_E_U_OUT_MAX":
                            case "PS_E_I_ZAT_MIN":
                            case "PS_E_I_ZAT_MAX":
                            case "PS_E_ZAT_U_OUT_MIN":
                            case "PS_E_ZAT_U_OUT_MAX":
                            case "PS_E_I_ZKRAT_MIN":
                            case "PS_E_I_ZKRAT_MÄX":
                            case "PS_E_TEST_LED":
                                PS_E_Iklid_MIN();
                                break;
                            #endregion

                        }//switch (Parametr)
                    }//foreach (DataRow drow in parametry
                }
                finally
                {
                    Tester_Close();
                }
            }
            #endregion

            #endregion
            /// <summary>
            /// Sets both ZNastav values and BINNastav to zero, sets every multiplexer to NC and
            /// every DMUX value to 0, then waits 100 ms. Each routine defined here calls it last,
            /// so the next routine starts from this state.
            /// </summary>
            static void OdpojSignal()
            {
                ZNastav(0, 0);
                BINNastav(0x0);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(100);

                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
            }

            /// <summary>
            /// Routes Tvn on MUX4 and Tv on MUX6 with DMUX values 2 and 5, meter DC1 and BIN 0x10.
            /// It applies 6/0 and waits 500 ms, then stores the value that tester.KalibZ0q(6, 6,
            /// 0.2) returns.
            /// </summary>
            static void KALIBZ0_6V()
            {
                string Parametr = "KALIBZ0_6V";

                BINNastav(0x10);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.Tvn, MUX5.NC, MUX6.Tv, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 2, 0, 5, 0);
                MNastav(MERVST.DC1, 0);
                ZNastav(6, 0);
                wait.ms(500);

                double mereni = tester.KalibZ0q(6, 6, 0.2);
                frm.Uloz_do_table(Parametr, mereni.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// I_TP1_2_TP7Z_MIN (a I_TP1_2_TP7Z_MAX)
            /// U_TP1_4_TP7Z_MIN (a U_TP1_4_TP7Z_MAX)
            /// U_TP4_5_TP7Z_MIN (a U_TP4_5_TP7Z_MAX)
            /// </summary>
            static void I_TP1_2_TP7Z_MIN()
            {
                // One call makes three readings and writes six rows, with each MIN and MAX pair
                // getting the same value.
                string Parametr = "I_TP1_2_TP7Z_MIN";

                // BIN 0x10 gets 100 ms before the 6/0 source is applied. With every multiplexer at
                // NC, the first reading is taken on DC2.
                BINNastav(0x10);
                wait.ms(100);
                ZNastav(6, 0);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.DC2, 0);
                wait.ms(200);

                double mereni;
                MCti(out mereni);              //IVyst

                frm.Uloz_do_table(Parametr, mereni.ToString(), 3);
                frm.Uloz_do_table("I_TP1_2_TP7Z_MAX", mereni.ToString(), 3);





                // Second reading: RR on MUX2 and Tv on MUX6, both with DMUX 2, on RO1. The source
                // stays at 6/0 from the first step.
                Parametr = "U_TP1_4_TP7Z_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.RR, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.Tv, MUX7.NC);
                DMUXNastav(0, 0, 2, 0, 0, 0, 2, 0);
                MNastav(MERVST.RO1, 0);
                wait.ms(200);

                MCti(out mereni);                //TP1-TP4

                frm.Uloz_do_table(Parametr, mereni.ToString(), 3);
                frm.Uloz_do_table("U_TP1_4_TP7Z_MAX", mereni.ToString(), 3);





                // Third reading: the two channels swap, with Tv on MUX2 and RR on MUX6, and DMUX
                // values 5 and 2.
                Parametr = "U_TP4_5_TP7Z_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.Tv, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.RR, MUX7.NC);
                DMUXNastav(0, 0, 5, 0, 0, 0, 2, 0);
                MNastav(MERVST.RO1, 0);
                wait.ms(200);

                MCti(out mereni);                  //TP4-TP5

                frm.Uloz_do_table(Parametr, mereni.ToString(), 3);
                frm.Uloz_do_table("U_TP4_5_TP7Z_MAX", mereni.ToString(), 3);
                OdpojSignal();
            }



            /// <summary>
            /// U_TP7_3_TP6Z_MIN (a U_TP7_3_TP6Z_MAX)
            /// </summary>
            static void U_TP7_3_TP6Z_MIN()
            {
                const int gain = 16;            //typová hodnota; pro přesnější hodnotu dosadit změřenou napětí na komparátoru

                string Parametr = "U_TP7_3_TP6Z_MIN";

                // Uses BIN 0x60 and a 12.5/0 source, with RR on MUX2 and Tv on MUX6 at DMUX 1. It
                // waits 200 ms before the single read.
                BINNastav(0x60);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.RR, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.Tv, MUX7.NC);
                DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0);
                MNastav(MERVST.RO1, 0);
                ZNastav(12.5, 0);
                wait.ms(200);

                double mereni;
                MCti(out mereni);          //TP7-TP3

                // For example, a raw reading of 0.75 becomes 0.75 × 16 = 12, and 12 is stored
                // under both the MIN and MAX names.
                mereni = mereni * gain;
                frm.Uloz_do_table(Parametr, mereni.ToString(), 3);
                frm.Uloz_do_table("U_TP7_3_TP6Z_MAX", mereni.ToString(), 3);
                OdpojSignal();

                // The check runs after OdpojSignal, so the fixture is already disconnected when
                // the exception ends Parametry. It throws if Stav returns false for either of the
                // two names.
                if (!Stav(Parametr) || !Stav("U_TP7_3_TP6Z_MAX")) throw new System.Exception("Nelze pokračovat v měření");
            }

                 
            /// <summary>
            /// U_TP7_3_ON_MIN (a U_TP7_3_ON_MAX)
            /// U_TP7_3_OFF_MIN (a U_TP7_3_OFF_MAX)
            /// </summary>
            static void U_TP7_3_ON_MIN()
            {
                const double K = 16;       //typová hodnota; pro přesnější hodnotu dosadit změřenou napětí na komparátoru

                string Parametr = "U_TP7_3_ON_MIN";
                // UvstOn, UvstOff and tolerance go to MCtiZ0Nastav together with 3 repetitions and
                // 200 ms waits. Its reading times K becomes both ON values.
                double UvstOn = 8,
                       UvstOff = 10,
                       tolerance = 0.25;
                const int opakovani = 3;
                const int cekani_ms = 200;

                BINNastav(0xA0);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.RR, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.Tv, MUX7.NC);
                DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0);
                MNastav(MERVST.RO1, 0);
                wait.ms(100);
                // BIN 0xA0 and the routing get 100 ms before the source starts at 8, which equals
                // UvstOn. Another 200 ms then passes before MCtiZ0Nastav.
                ZNastav(8, 0);        //miniELCOR: tady se zapne
                wait.ms(200);

                double mereni;
                MCtiZ0Nastav(Parametr, out mereni, UvstOn, UvstOff, tolerance, opakovani, cekani_ms);

                mereni = mereni * K;
                frm.Uloz_do_table(Parametr, mereni.ToString(), 3);
                frm.Uloz_do_table("U_TP7_3_ON_MAX", mereni.ToString(), 3);

                // The OFF value is read right after MCtiZ0Nastav with no change to the setup, so
                // it depends on the state that call leaves. A reading of 0.6 stores 9.6 under both
                // OFF names.
                MCti(out mereni);
                mereni = mereni * K;

                frm.Uloz_do_table("U_TP7_3_OFF_MIN", mereni.ToString(), 3);
                frm.Uloz_do_table("U_TP7_3_OFF_MAX", mereni.ToString(), 3);

                ZNastav(0, 0);        //miniELCOR: tady se vypne VNDC
                OdpojSignal();
            }
            #region
            /// <summary>
            /// Matches KALIBZ0_6V but uses BIN 0x00 and a 14/0 source. Plus is passed as both of
            /// the first two KalibZ0q arguments, just as 6 is in the 6 V routine.
            /// </summary>
            static void KALIBZ0_14V()
            {
                const double Plus = 14, Minus = 0;
                string Parametr = "KALIBZ0_14V";

                BINNastav(0x00);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.Tvn, MUX5.NC, MUX6.Tv, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 2, 0, 5, 0);
                MNastav(MERVST.DC1, 0);
                ZNastav(Plus, Minus);
                wait.ms(500);

                double mereni = tester.KalibZ0q(Plus, Plus, 0.2);
                frm.Uloz_do_table(Parametr, mereni.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Uses BIN 0x00, DC on MUX2 with DMUX 3, Tv on MUX6 with DMUX 1, meter DC1 and a 14/0
            /// source. After 500 ms, one read is stored under both the MIN and MAX names.
            /// </summary>
            static void U_TP9_3_0_MIN()
            {
                string Parametr = "U_TP9_3_0_MIN";

                BINNastav(0x00);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.DC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.Tv, MUX7.NC);
                DMUXNastav(0, 0, 3, 0, 0, 0, 1, 0);
                MNastav(MERVST.DC1, 0);
                ZNastav(14, 0);
                wait.ms(500);

                double mereni;
                MCti(out mereni);        //U9-U3

                frm.Uloz_do_table(Parametr, mereni.ToString(), 3);
                frm.Uloz_do_table("U_TP9_3_0_MAX", mereni.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Sets ZNastav(0, 0.09) with DC on MUX2 and Tv on MUX6, both at DMUX 7, on DC1. After
            /// 200 ms it stores the value that tester.KalibZ1q(9.09, 0.09, 0.09) returns.
            /// </summary>
            static void KALIBZ1_9V09()
            {
                string Parametr = "KALIBZ1_9V09";

                BINNastav(0x00);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.DC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.Tv, MUX7.NC);
                DMUXNastav(0, 0, 7, 0, 0, 0, 7, 0);
                MNastav(MERVST.DC1, 0);
                ZNastav(0, 0.09);
                wait.ms(200);

                double mereni = tester.KalibZ1q(9.09, 0.09, 0.09);
                frm.Uloz_do_table(Parametr, mereni.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Uses the same 0.09 second source value as KALIBZ1_9V09, with BIN 0x100, Tvn on MUX3
            /// and R on MUX7 at DMUX 1. After a 500 ms wait, one read is stored under both names.
            /// </summary>
            static void U_TP10_15_OFF_LO_MIN()
            {
                string Parametr = "U_TP10_15_OFF_LO_MIN";

                BINNastav(0x100);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.Tvn, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.R);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 1);
                MNastav(MERVST.DC1, 0);
                ZNastav(0, 0.09);
                wait.ms(500);

                double mereni;
                MCti(out mereni);

                frm.Uloz_do_table(Parametr, mereni.ToString(), 3);
                frm.Uloz_do_table("U_TP10_15_OFF_LO_MAX", mereni.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Matches KALIBZ1_9V09 except that the source is 0.54 and the call is KalibZ1q(9.54,
            /// 0.54, 0.1).
            /// </summary>
            static void KALIBZ1_9V54()
            {
                string Parametr = "KALIBZ1_9V54";

                BINNastav(0x00);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.DC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.Tv, MUX7.NC);
                DMUXNastav(0, 0, 7, 0, 0, 0, 7, 0);
                MNastav(MERVST.DC1, 0);
                ZNastav(0, 0.54);
                wait.ms(200);

                double mereni = tester.KalibZ1q(9.54, 0.54, 0.1);
                frm.Uloz_do_table(Parametr, mereni.ToString(), 3);

                OdpojSignal();
            }
            #endregion
        }//class PSE_DIM
    }//class Testy
}//namespace Testovani
