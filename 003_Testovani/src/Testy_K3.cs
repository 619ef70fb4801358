/*
 * Runs the parameter measurements for two fixtures, K3 on tester PPZ246 and K1_d_zdroje on tester
 * PPZ271, driven by the rows of the form's grid. Each Parametry picks the rows to test, opens the
 * tester, waits until a board is detected in the needle bed, opens the two USB serial ports and
 * then dispatches each parameter name that has no value yet to a handler; both close the tester in
 * a finally block. A handler programs the tester state (binary outputs through BINNastav,
 * multiplexers through MUXNastav and DMUXNastav, meter mode through MNastav, sources through
 * ZNastav), waits, reads a value and writes it with frm.Uloz_do_table, usually under both the _MIN
 * and the _MAX name. That state and the port baud rates carry over from one handler to the next,
 * so a handler that leaves something unset inherits it from whichever handler ran before it.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Tester;


namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class K3
        {
            /// <summary>
            /// Number of attempts allowed in the retry loops of UZ10, UZ15, UZ10C and UZ15C.
            /// </summary>
            private const int maxPokusu = 20;
            /// <summary>
            /// Number of 300 ms polls CekejDeska makes after its first failed check, so the
            /// operator gets at least 40 × 300 ms = 12 s to insert the board.
            /// </summary>
            private const int maxPokusuCekej = 40;

            /// <summary>
            /// Measures every selected K3 parameter in grid order. Returns without measuring when
            /// no rows are selected, and throws once the tester has been closed in finally if no
            /// board is detected.
            /// </summary>
            public static void Parametry()
            {
                // The grid's DataSource is cast to DataTable here, before the try block, so the
                // binding must be a DataTable.
                DataTable tab = (DataTable)frm.grid.DataSource;
                try
                {
                    // With the TESTUJ column visible, only rows flagged TESTUJ = 1 are taken. When
                    // it is hidden, the empty filter makes DataTable.Select return every row.
                    DataRow[] dataRows = tab.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dataRows == null)
                        return;
                    if (dataRows.Length.Equals(0))
                        return;

                    // The tester has to be open before CekejDeska, because that method already
                    // drives its multiplexers and meter.
                    Tester_Open("PPZ246", 10);

                    // If no board arrives, the exception leaves through the finally block, so the
                    // tester is still closed and the caller sees the failure.
                    if (!CekejDeska())
                    {
                        MonitorPrint("\r\nDPS nezaložena do jehlového pole");
                        throw new Exception("DPS nezaložena do jehlového pole");
                    }

                    //nastaveni komunikaci
                    usbC0.Open_Desc("PPZ148C0", 57600);
                    // C0 runs at 57600 Bd and C1 at 300 Bd, and these rates stay in force for
                    // every K3 handler that does not change them.
                    usbC1.Open_Desc("PPZ148C1", 300);

                    foreach (DataRow row in dataRows)
                    {
                        string parametr = row["PARAMETR"].ToString();
                        // Rows without a name are ignored, and so is any row for which Namereno
                        // already returns a value. One handler stores several names (IKL writes
                        // IKL_MIN and IKL_MAX), so this check keeps the sibling row from repeating
                        // the measurement, provided Namereno reports what Uloz_do_table stored.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr)))
                        {
                            continue;
                        }
                        // Highlights the row being measured so the operator can follow progress.
                        frm.Blikej_gridem(parametr);
                        // Several labels share one handler, which measures all of them at once. A
                        // name that matches no case is passed over silently and stays without a
                        // value.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                Testy.VER_DPS();
                                break;
                            case "IKL_MIN":
                            case "IKL_MAX":
                                IKL();
                                break;
                            case "U10_MIN":
                            case "U10_MAX":
                            case "U15_MIN":
                            case "U15_MAX":
                                Testy.K3.U10_15();
                                break;
                            case "UZ10_MIN":
                            case "UZ10_MAX":
                                Testy.K3.UZ10();
                                break;
                            case "UZ15_MIN":
                            case "UZ15_MAX":
                                Testy.K3.UZ15();
                                break;
                            case "UZ10C_MIN":
                            case "UZ10C_MAX":
                                Testy.K3.UZ10C();
                                break;
                            case "UZ15C_MIN":
                            case "UZ15C_MAX":
                                Testy.K3.UZ15C();
                                break;
                            case "U7out_MIN":
                            case "U7out_MAX":
                                Testy.K3.U7out();
                                break;
                            case "UCC_MIN":
                            case "UCC_MAX":
                                Testy.K3.UCC();
                                break;
                            case "U_X3-2_14":
                            case "U_X3-2_14_Z":
                            case "U_X3-2_10_Z":
                                Testy.K3.U_X3_2();
                                break;
                            case "IZKR_14_MIN":
                            case "IZKR_14_MAX":
                            case "IZKR_10_MIN":
                            case "IZKR_10_MAX":
                                IZKR();
                                break;
                            case "VCC_MIN":
                            case "VCC_MAX":
                                Testy.K3.VCC();
                                break;
                            case "U_V+_MIN":
                            case "U_V+_MAX":
                            case "U_V-_MIN":
                            case "U_V-_MAX":
                                Testy.K3.U_V_plus_minus();
                                break;
                            case "U_LED_MIN":
                            case "U_LED_MAX":
                                Testy.K3.U_LED();
                                break;
                            case "U_CTS_1":
                            case "U_CTS_0":
                                Testy.K3.U_CTS_1_0();
                                break;
                            case "U_CTS2_1":
                            case "U_CTS2_0":
                                Testy.K3.U_CTS2_1_0();
                                break;
                            case "U_DO1_OFF":
                            case "U_DO2_OFF":
                            case "U_DO3_OFF":
                            case "U_DO4_OFF":
                            case "U_DO1_ON":
                            case "U_DO2_ON":
                            case "U_DO3_ON":
                            case "U_DO4_ON":
                                Testy.K3.DO1234_OFF_ON();
                                break;
                            case "COM_DIO1":
                            case "COM_DIO2":
                            case "COM_DIO3":
                            case "COM_DIO4":
                                Testy.K3.COM_DIO1234();
                                break;
                            case "COM_232_485":
                            case "COM_485_232":
                                Testy.K3.COM_232_485();
                                break;
                            case "COM_485_P2":
                            case "COM_485_P0":
                                Testy.K3.COM_485_P2_P0();
                                break;
                        }
                    }
                }
                finally
                {
                    // Also runs on the early returns above, which happen before Tester_Open, and
                    // on any exception from a handler or from the board check.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Plays the ZalozteDPS prompt. CekejDeska calls it when its first check finds no
            /// board.
            /// </summary>
            private static void Zahrej()
            {
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.ZalozteDPS);
            }

            /// <summary>
            /// Detects a board by routing a reading through the multiplexers and counting any value
            /// below 20 as a board. After a failed first reading it prompts the operator and polls
            /// up to maxPokusuCekej times. Returns true as soon as a reading is below 20, and false
            /// when every poll fails.
            /// </summary>
            private static bool CekejDeska()
            {
                double d = 0;
                bool I = true;

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)3, (MUX5)7, (MUX6)2, (MUX7)5);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6);
                MNastav((MERVST)MERVST.CTI_UP, 0);
                // Gives the relays and the meter 300 ms to settle before the first reading.
                wait.ms(300);
                MCti(out d);
                // Example: a reading of 5 gives true and the method returns at once; a reading of
                // 20 or more gives false and starts the wait loop.
                I = d < 20;
                if (!I)
                {
                    Zahrej();
                    frm.textBoxResult.Text = "Založte DPS do jehlového pole";
                    frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.ZalozteDPS);
                    MonitorPrint("\r\nČekám na založení DPS do jehlového pole");
                    // Counts down from 40 to 1 and prints the remaining count to the monitor after
                    // each failed poll.
                    for (int j = maxPokusuCekej; j > 0; j--)
                    {
                        // Called on every pass so the operator can stop the test while the program
                        // waits.
                        frm.DotazStopTest();
                        wait.ms(300);
                        MCti(out d);
                        I = d < 20;
                        if (I)
                        {
                            GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Spoluprace);
                            break;
                        }
                        MonitorPrint(j.ToString("0") + " ");
                        // Lets the form repaint and handle clicks during this busy-wait loop.
                        Application.DoEvents();
                    }
                    // The prompt is cleared whether the board arrived or the loop ran out.
                    frm.textBoxResult.Text = string.Empty;
                }
                return I;
            }

            /// <summary>
            /// Reads in meter mode IEXT_10 with ZNastav(12, 0), all multiplexer selectors at 7 and
            /// binary outputs off. The single value is stored under both IKL_MIN and IKL_MAX.
            /// </summary>
            private static void IKL()
            {
                string nazev_par = "IKL_MIN"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota
                BINNastav((ushort)0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)7, (MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav((MERVST)MERVST.IEXT_10, 0);
                ZNastav(12, 0);
                // Waits 2 s after the source comes on, longer than the 500 ms the other K3
                // handlers use before reading.
                wait.ms(2 * 1000);
                CekejNaIntervalPrumerMin(nazev_par, out v, 3, 100, 2 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// Takes two readings through the same routing and meter mode, first at ZNastav(10, 0)
            /// and then at ZNastav(15, 0). Each is stored under its own _MIN and _MAX names.
            /// </summary>
            private static void U10_15()
            {
                string nazev_par = "U10_MIN"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota
                DMUXNastav(0, 0, 0, 2, 0, 0, 5, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                MNastav((MERVST)MERVST.CTI_D, 0);
                ZNastav(10, 0);
                wait.ms(500);
                CekejNaIntervalPrumerMin(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                frm.Uloz_do_table("U10_MAX", v.ToString(), 3);
                // Routing and meter mode stay as set above. Only the source level changes for the
                // second reading, after another 500 ms settle.
                nazev_par = "U15_MIN"; //nazev parametru se kterym se pracuje

                ZNastav(15, 0);
                wait.ms(500);
                CekejNaIntervalPrumerMin(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                frm.Uloz_do_table("U15_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// Repeats a power-up sequence at 10 V until CekejNaIntervalPrumerMin returns false or
            /// maxPokusu (20) attempts are used. The last reading is then stored under UZ10_MIN and
            /// UZ10_MAX.
            /// </summary>
            private static void UZ10()
            {
                string nazev_par = "UZ10_MIN"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                DMUXNastav(0, 0, 0, 2, 0, 0, 5, 0);
                MNastav((MERVST)MERVST.CTI_D, 0);

                for (int pokus = 0; pokus < maxPokusu; pokus++)
                {
                    // Clearing the outputs before setting 256 (bit 8) makes each attempt start
                    // from the off state, even on the first pass after another handler.
                    BINNastav((ushort)0);
                    BINNastav((ushort)256);
                    ZNastav(10, 0);
                    // A false result ends the loop. A true result falls through to the switch-off
                    // below and another try; if all 20 attempts return true, v holds the 20th
                    // reading.
                    if (!CekejNaIntervalPrumerMin(nazev_par, out v, 3, 100, 2 * 1000, 200))
                        break;
                    // Between attempts the outputs and both sources are off for 300 ms, so the
                    // next attempt starts from a powered-down board.
                    BINNastav((ushort)0);
                    ZNastav(0, 0);
                    wait.ms(300);
                }
                // Stored the same way whether the loop ended by break or by reaching maxPokusu;
                // nothing records which of the two happened.
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                frm.Uloz_do_table("UZ10_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// Same sequence as UZ10 with the source at 15 V, stored under UZ15_MIN and UZ15_MAX.
            /// </summary>
            private static void UZ15()
            {
                string nazev_par = "UZ15_MIN"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                DMUXNastav(0, 0, 0, 2, 0, 0, 5, 0);
                MNastav((MERVST)MERVST.CTI_D, 0);

                for (int pokus = 0; pokus < maxPokusu; pokus++)
                {
                    BINNastav((ushort)0);
                    BINNastav((ushort)256);

                    ZNastav(15, 0);
                    // Same exit rule as UZ10: false stops the loop, true retries after the reset
                    // below.
                    if (!CekejNaIntervalPrumerMin(nazev_par, out v, 3, 100, 2 * 1000, 200))
                        break;
                    BINNastav((ushort)0);
                    ZNastav(0, 0);
                    wait.ms(300);
                }
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                frm.Uloz_do_table("UZ15_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// Variant of UZ10 that first pulses bit 6 (64) for 300 ms, then sets the 10 V source,
            /// and only then raises bit 8 (256) before reading. Stored under UZ10C_MIN and
            /// UZ10C_MAX.
            /// </summary>
            private static void UZ10C()
            {
                string nazev_par = "UZ10C_MIN"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                DMUXNastav(0, 0, 0, 2, 0, 0, 5, 0);
                MNastav((MERVST)MERVST.CTI_D, 0);

                for (int pokus = 0; pokus < maxPokusu; pokus++)
                {
                    // 64 = 1 << 6. The BINNastav(0) below clears it again before the source comes
                    // on.
                    BINNastav(64);
                    wait.ms(300);

                    BINNastav((ushort)0);
                    ZNastav(10, 0);
                    // Here bit 8 comes on after the source is already set, the reverse of the
                    // order in UZ10.
                    BINNastav((ushort)256);
                    // As in UZ10, false ends the loop and true switches off for 300 ms and
                    // retries, up to maxPokusu times.
                    if (!CekejNaIntervalPrumerMin(nazev_par, out v, 3, 100, 2 * 1000, 200))
                        break;
                    BINNastav((ushort)0);
                    ZNastav(0, 0);
                    wait.ms(300);
                }
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                frm.Uloz_do_table("UZ10C_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// Same as UZ10C with the source at 15 V, stored under UZ15C_MIN and UZ15C_MAX.
            /// </summary>
            private static void UZ15C()
            {
                string nazev_par = "UZ15C_MIN"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                DMUXNastav(0, 0, 0, 2, 0, 0, 5, 0);
                MNastav((MERVST)MERVST.CTI_D, 0);

                for (int pokus = 0; pokus < maxPokusu; pokus++)
                {
                    BINNastav(64);
                    wait.ms(300);

                    BINNastav((ushort)0);
                    ZNastav(15, 0);
                    BINNastav((ushort)256);
                    if (!CekejNaIntervalPrumerMin(nazev_par, out v, 3, 100, 2 * 1000, 200))
                        break;
                    BINNastav((ushort)0);
                    ZNastav(0, 0);
                    wait.ms(300);
                }
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                frm.Uloz_do_table("UZ15C_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// Reads at 14 V with binary outputs off and stores one value under U7out_MIN and
            /// U7out_MAX. The fourth DMUXNastav argument (3) is the only setting that differs from
            /// UCC.
            /// </summary>
            private static void U7out()
            {
                string nazev_par = "U7out_MIN"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota

                BINNastav(0);
                DMUXNastav(0, 0, 0, 3, 0, 0, 1, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                MNastav((MERVST)MERVST.CTI_D, 0);
                ZNastav(14, 0);
                wait.ms(500);
                CekejNaIntervalPrumerMin(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                frm.Uloz_do_table("U7out_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// Same setup as U7out except for the fourth DMUXNastav argument, which is 5 here
            /// instead of 3. Stored under UCC_MIN and UCC_MAX.
            /// </summary>
            private static void UCC()
            {
                string nazev_par = "UCC_MIN"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota

                BINNastav(0);
                DMUXNastav(0, 0, 0, 5, 0, 0, 1, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                MNastav((MERVST)MERVST.CTI_D, 0);
                ZNastav(14, 0);
                wait.ms(500);
                CekejNaIntervalPrumerMin(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                frm.Uloz_do_table("UCC_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// Takes three CekejNaHodnotu readings at the same routing: at 14 V, then at 14 V with
            /// binary output 1 set, then after ZNastav(10.5) with output 1 still on. Each value is
            /// stored under a single name.
            /// </summary>
            private static void U_X3_2()
            {
                string nazev_par = "U_X3-2_14"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota

                // No BINNastav call comes before the first reading, so the binary outputs keep
                // whatever an earlier handler set.
                DMUXNastav(0, 0, 0, 4, 0, 0, 1, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                MNastav((MERVST)MERVST.CTI_D, 0);
                ZNastav(14, 0);
                wait.ms(500);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);

                nazev_par = "U_X3-2_14_Z";
                // Bit 0 stays set through the third reading; nothing in this handler clears it.
                BINNastav((ushort)1);
                wait.ms(500);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);

                nazev_par = "U_X3-2_10_Z";
                // Uses the one-argument ZNastav overload, where the other calls pass two values.
                ZNastav(10.5);
                wait.ms(500);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
            }

            /// <summary>
            /// Reads with binary output 2 (bit 1) set and the meter in CTI_U mode, at 14 V and then
            /// after ZNastav(10.5). Each reading is stored under its _MIN and _MAX names.
            /// </summary>
            private static void IZKR()
            {
                string nazev_par = "IZKR_14_MIN"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota

                BINNastav((ushort)2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 6, 2);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)5);
                MNastav((MERVST)MERVST.CTI_U, 0);
                ZNastav(14, 0);
                wait.ms(500);
                // CtiPrumer is given no parameter name, unlike CekejNaIntervalPrumerMin in the
                // other handlers.
                CtiPrumer(out v, 100, 300);
                // v / 1 equals v, so both IZKR_14 entries receive the same number.
                frm.Uloz_do_table(nazev_par, (v / 1).ToString(), 3);
                frm.Uloz_do_table("IZKR_14_MAX", v.ToString(), 3);
                nazev_par = "IZKR_10_MIN";
                // Routing and outputs stay as set above. Only the source changes for the IZKR_10
                // pair.
                ZNastav(10.5);
                wait.ms(500);
                CtiPrumer(out v, 100, 300);
                frm.Uloz_do_table(nazev_par, (v / 1).ToString(), 3);
                frm.Uloz_do_table("IZKR_10_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// Reads at 14 V with outputs off and the fourth DMUXNastav argument at 6, storing the
            /// value under VCC_MIN and VCC_MAX.
            /// </summary>
            private static void VCC()
            {
                string nazev_par = "VCC_MIN"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota

                BINNastav((ushort)0);
                DMUXNastav(0, 0, 0, 6, 0, 0, 0, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                MNastav((MERVST)MERVST.CTI_D, 0);
                ZNastav(14, 0);
                wait.ms(500);
                CekejNaIntervalPrumerMin(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                frm.Uloz_do_table("VCC_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// Takes two readings at 14 V with bit 7 (128) set: U_V+ with the last DMUXNastav
            /// argument at 3, then U_V- with it at 4. Each value is stored under its _MIN and _MAX
            /// names.
            /// </summary>
            private static void U_V_plus_minus()
            {
                string nazev_par = "U_V+_MIN"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota

                BINNastav((ushort)128);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                MNastav((MERVST)MERVST.CTI_D, 0);
                ZNastav(14, 0);
                wait.ms(500);
                CekejNaIntervalPrumerMin(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                frm.Uloz_do_table("U_V+_MAX", v.ToString(), 3);
                nazev_par = "U_V-_MIN";
                // Only the last DMUX selector changes between the two readings; the rest of the
                // setup is kept.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                wait.ms(500);
                CekejNaIntervalPrumerMin(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                frm.Uloz_do_table("U_V-_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// 20 = 16 + 4, so bits 4 and 2 are set while the reading is taken at 14 V. The value
            /// is stored under U_LED_MIN and U_LED_MAX.
            /// </summary>
            private static void U_LED()
            {
                string nazev_par = "U_LED_MIN"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota

                BINNastav(20);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                MNastav((MERVST)MERVST.CTI_D, 0);
                ZNastav(14, 0);
                wait.ms(500);
                CekejNaIntervalPrumerMin(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                frm.Uloz_do_table("U_LED_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// 144 = 128 + 16 sets bits 7 and 4. The two CekejNaHodnotu readings differ only in the
            /// MUX2 selector: 0 for U_CTS_1 and 1 for U_CTS_0.
            /// </summary>
            private static void U_CTS_1_0()
            {
                string nazev_par = "U_CTS_1"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota

                BINNastav(128 + 16);
                DMUXNastav(0, 0, 4, 7, 0, 0, 0, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)0, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                MNastav((MERVST)MERVST.CTI_D, 0);
                ZNastav(14, 0);
                wait.ms(500);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                nazev_par = "U_CTS_0";
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)1, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                wait.ms(500);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
            }

            /// <summary>
            /// Uses the same outputs (144) as U_CTS_1_0 with a different routing. Between the two
            /// readings MUX2 changes from 3 to 1 and MUX7 from 0 to 3.
            /// </summary>
            private static void U_CTS2_1_0()
            {
                string nazev_par = "U_CTS2_1"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota

                BINNastav(128 + 16);
                DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)3, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)0);
                MNastav((MERVST)MERVST.CTI_D, 0);
                ZNastav(14, 0);
                wait.ms(500);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                nazev_par = "U_CTS2_0";
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)1, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                wait.ms(500);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                // The second value is stored as its magnitude, so a reading of -4.9 is recorded as
                // 4.9. U_CTS2_1 above is stored with its sign.
                v = Math.Abs(v);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
            }

            /// <summary>
            /// Takes eight readings in two groups: the four _OFF names with MUX2 at 1, then the
            /// four _ON names with MUX2 at 0. Within each group the third and sixth DMUXNastav
            /// arguments step together, 0/4, 1/5, 2/6 and 3/7, to select DO1 to DO4.
            /// </summary>
            private static void DO1234_OFF_ON()
            {
                string nazev_par = "U_DO1_OFF"; //nazev parametru se kterym se pracuje
                double v = 0; //namerena hodnota

                // 128 - 128 + 16 evaluates to 16, so only bit 4 is set.
                BINNastav(128 - 128 + 16);
                DMUXNastav(0, 0, 0, 0, 0, 4, 2, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)1, (MUX3)7, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);
                MNastav((MERVST)MERVST.CTI_D, 0);
                // Both sources are set here, 14 and 12, and all eight readings use them.
                ZNastav(14, 12);
                wait.ms(500);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                nazev_par = "U_DO2_OFF";
                // From here on no wait.ms comes before a reading, so any settling time is only
                // what CekejNaHodnotu itself allows.
                DMUXNastav(0, 0, 1, 0, 0, 5, 2, 0);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                nazev_par = "U_DO3_OFF";
                DMUXNastav(0, 0, 2, 0, 0, 6, 2, 0);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                nazev_par = "U_DO4_OFF";
                DMUXNastav(0, 0, 3, 0, 0, 7, 2, 0);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                nazev_par = "U_DO1_ON";
                DMUXNastav(0, 0, 0, 0, 0, 4, 2, 0);
                // Moving MUX2 from 1 to 0 switches from the OFF set to the ON set, and the DMUX
                // line above returns to the DO1 selection.
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)0, (MUX3)7, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                nazev_par = "U_DO2_ON";
                DMUXNastav(0, 0, 1, 0, 0, 5, 2, 0);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                nazev_par = "U_DO3_ON";
                DMUXNastav(0, 0, 2, 0, 0, 6, 2, 0);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
                nazev_par = "U_DO4_ON";
                DMUXNastav(0, 0, 3, 0, 0, 7, 2, 0);
                CekejNaHodnotu(nazev_par, out v, 3, 100, 3 * 1000, 300);
                frm.Uloz_do_table(nazev_par, v.ToString(), 3);
            }
        }

        #region K1_d_zdroje
        public static partial class K1_d_zdroje
        {
            /// <summary>
            /// Binární výstupy přípravku PPZ271 (BINNastav): bit 9 jde se zdrojem ZNastav(0, 10),
            /// bit 8 se zdrojem ZNastav(12, 0), jako v ostatních krocích třídy (K1_d_procesoru.cs).
            /// </summary>
            internal static class BIN
            {
                /// <summary>
                /// 1 &lt;&lt; 8 = 256 and 1 &lt;&lt; 9 = 512. Most methods below write the shift
                /// expressions directly, and UP1_2V5 has the same value as the 256 used in K3.
                /// </summary>
                public const int UP1_2V5 = 1 << 8, UP1_5V = 1 << 9;
            }


            /// <summary>
            /// Checks the link in both directions at 115200 Bd, with UP1_5V and ZNastav(0, 10). The
            /// first TestKomunikace call has usbC0 as its first argument and the second swaps the
            /// ports. Each result is stored as OK or ERR.
            /// </summary>
            private static void COM_RS232_TRXD2()
            {
                string par = "COM_RS232P2-RXD2";
                BINNastav((ushort)(BIN.UP1_5V));
                DMUXNastav(1, 2, 0, 0, 2, 2, 0, 0);
                MUXNastav((MUX0)5, (MUX1)6, (MUX2)7, (MUX3)7, (MUX4)6, (MUX5)5, (MUX6)2, (MUX7)7);
                ZNastav(0, 10);
                // The new rate stays in effect after this handler, so later handlers that do not
                // call SetBaud inherit 115200 Bd.
                usbC0.SetBaud(115200); //pro komunikaci COM PPZ148 C0
                usbC1.SetBaud(115200); //pro komunikaci COM PPZ148 C1
                // Allows 2 s after switching and powering before the first exchange.
                wait.s(2);
                frm.Uloz_do_table(par, TestKomunikace(usbC0, usbC1) ? "OK" : "ERR");

                par = "COM_TXD2-RS232P2";
                // The setup is unchanged; only the port order is swapped for the opposite
                // direction.
                frm.Uloz_do_table(par, TestKomunikace(usbC1, usbC0) ? "OK" : "ERR");
            }

            /// <summary>
            /// Times a single byte 0x01 written to usbC0 at 3800 Bd. The tester timer is started,
            /// the byte is written, the timer is read 100 ms later, and the time is stored under
            /// both _MIN and _MAX.
            /// </summary>
            private static void T_485_ACTIV3()
            {
                string par = "T_485_ACTIV3_MIN"; //nazev parametru se kterym se pracuje
                byte[] ramec = new byte[] { 0x01 };
                double t = 0;

                BINNastav((ushort)(BIN.UP1_5V));
                DMUXNastav(2, 1, 0, 4, 0, 0, 0, 0);
                MUXNastav((MUX0)4, (MUX1)6, (MUX2)0, (MUX3)6, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                ZNastav(0, 10);
                usbC0.SetBaud(3800);  //pro komunikaci COM PPZ148 C0
                usbC1.SetBaud(3800);  //pro komunikaci COM PPZ148 C1
                // TStart is issued before WriteBuf, and ChybaTester follows each tester call.
                tester.TStart(true);
                ChybaTester();
                usbC0.WriteBuf(ramec, ramec.Length);
                // A fixed 100 ms passes between sending the byte and reading the timer.
                wait.ms(100);
                t = tester.TCti();
                ChybaTester();
                frm.Uloz_do_table(par, t.ToString(), 1);
                frm.Uloz_do_table("T_485_ACTIV3_MAX", t.ToString(), 1);
            }

            /// <summary>
            /// Same timing sequence as T_485_ACTIV3, but with UP1_2V5, ZNastav(12, 0) and different
            /// DMUX and MUX selections, matching the pairing in the BIN summary.
            /// </summary>
            private static void T_485_ACTIV0()
            {
                string par = "T_485_ACTIV0_MIN"; //nazev parametru se kterym se pracuje
                byte[] ramec = new byte[] { 0x01 };
                double t = 0;

                BINNastav((ushort)(BIN.UP1_2V5));
                DMUXNastav(3, 3, 0, 4, 0, 0, 0, 0);
                MUXNastav((MUX0)4, (MUX1)6, (MUX2)7, (MUX3)6, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                ZNastav(12, 0);
                usbC0.SetBaud(3800);  //pro komunikaci COM PPZ148 C0
                usbC1.SetBaud(3800);  //pro komunikaci COM PPZ148 C1
                tester.TStart(true);
                ChybaTester();
                usbC0.WriteBuf(ramec, ramec.Length);
                wait.ms(100);
                t = tester.TCti();
                ChybaTester();
                frm.Uloz_do_table(par, t.ToString(), 1);
                frm.Uloz_do_table("T_485_ACTIV0_MAX", t.ToString(), 1);
            }
        }

        public static partial class K1_d_zdroje
        {
            /// <summary>
            /// Public here, unlike the private constant in K3. It gives CekejDeska 40 polls of 300
            /// ms each.
            /// </summary>
            public const int maxPokusuCekej = 40;

            /// <summary>
            /// Follows the same flow as K3.Parametry, but for tester PPZ271, with both ports opened
            /// at 57600 Bd and a different set of parameter names.
            /// </summary>
            public static void Parametry()
            {
                DataTable data = (DataTable)Testy.frm.grid.DataSource;

                try
                {
                    //vsechny radky do dataRows
                    System.Data.DataRow[] dataRows;

                    //seleknuti radku z GridView
                    if (!Testy.frm.grid.Columns["TESTUJ"].Visible)
                        dataRows = data.Select("");
                    else
                        dataRows = data.Select("TESTUJ = 1");

                    // Leaves before the tester is opened when nothing is selected, but the finally
                    // block still calls Tester_Close.
                    if (dataRows == null || dataRows.Length.Equals(0)) return;

                    // Must come before CekejDeska, which routes a reading through the tester.
                    Testy.Tester_Open("PPZ271", 10);

                    if (!CekejDeska())
                    {
                        Testy.MonitorPrint("\r\nDPS nezaložena do jehlového pole");
                        throw new Exception("DPS nezaložena do jehlového pole");
                    }

                    //2x comport
                    Testy.usbC0.Open_Desc("PPZ148C0", 57600, true);
                    // usbC0 is opened with an extra true argument that usbC1 does not get. The COM
                    // and timing handlers later change both rates with SetBaud and never set them
                    // back.
                    Testy.usbC1.Open_Desc("PPZ148C1", 57600);

                    //projdi vsechny neprazdne parametry
                    foreach (System.Data.DataRow item in dataRows)
                    {
                        string parametr = item["PARAMETR"].ToString();
                        // As in K3, a row is skipped when its name is empty or Namereno already
                        // returns a value, so handlers that store several names do not run again
                        // for the siblings.
                        if (string.IsNullOrEmpty(parametr) ||
                            !string.IsNullOrEmpty(Testy.Namereno(parametr))) continue;

                        Testy.frm.Blikej_gridem(parametr);

                        // A name that matches no case stays unmeasured, and no message is shown.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Testy.Tester_identif();
                                break;

                            case "VER_DPS": Testy.VER_DPS(); break;

                            case "IKL_MIN":
                            case "IKL_MAX": IKL(); break;

                            case "UZAL_230V_MIN":
                            case "UZAL_230V_MAX":
                            case "UZAL_10V": UZAL_230_10(); break;

                            case "U_Z1_MIN":
                            case "U_Z1_MAX":
                            case "U_Z2_MIN":
                            case "U_Z2_MAX":
                            case "U_Z3_MIN":
                            case "U_Z3_MAX": U_Z1_Z2_Z3(); break;

                            case "UZ_Z1_MIN":
                            case "UZ_Z1_MAX":
                            case "UZ_Z2_MIN":
                            case "UZ_Z2_MAX":
                            case "UZ_Z3_MIN":
                            case "UZ_Z3_MAX": UZ_Z1_Z2_Z3(); break;

                            case "U+_MIN":
                            case "U+_MAX": U_plus(); break;

                            case "U+Z_MIN":
                            case "U+Z_MAX": U_plus_Z(); break;

                            case "VCC_MIN":
                            case "VCC_MAX": VCC(); break;

                            case "U_J2-8_0":
                            case "U_J2-8_1":
                            case "U_J10-1_0":
                            case "U_J10-1_1": U_J2_8(); break;

                            case "U_J4-2_0":
                            case "U_J4-2_1":
                            case "U_J10-11_0":
                            case "U_J10-11_1": U_J4_2(); break;

                            case "COM_RS485P0-RXD0":
                            case "COM_TXD0-RS485P0": COM_RS485_TRXD0(); break;

                            case "COM_RS232P3-RXD3":
                            case "COM_TXD3-RS232P3": COM_RS232_TRXD3(); break;

                            case "COM_RS485P3-RXD3":
                            case "COM_TXD3-RS485P3": COM_RS485_TRXD3(); break;

                            case "COM_RS232P2-RXD2":
                            case "COM_TXD2-RS232P2": COM_RS232_TRXD2(); break;

                            case "T_485_ACTIV3_MIN":
                            case "T_485_ACTIV3_MAX": T_485_ACTIV3(); break;

                            case "T_485_ACTIV0_MIN":
                            case "T_485_ACTIV0_MAX": T_485_ACTIV0(); break;

                        }
                    }

                }
                finally
                {
                    // Also runs after the early return taken before Tester_Open.
                    Testy.Tester_Close();
                }
            }

            /// <summary>
            /// Plays the Výstraha message. CekejDeska calls it when the first check finds no board.
            /// </summary>
            private static void Zahrej()
            {
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Výstraha);
            }



            /// <summary>
            /// Detects the board the same way as K3.CekejDeska, using the named selectors
            /// MUX6.MCU_VCC and MUX7.MERE_1 and meter mode Prazdne. A reading below 20.0 counts as
            /// a board; the method returns false after maxPokusuCekej failed polls.
            /// </summary>
            private static bool CekejDeska()
            {
                double result = 0;
                bool stav = true;

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne, MUX3.Prazdne,
                                        MUX4.Prazdne, MUX5.Prazdne, MUX6.MCU_VCC, MUX7.MERE_1);

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 1, 7);

                Testy.MNastav(MERVST.Prazdne);

                wait.ms(300);

                Testy.MCti(out result);

                // Example: 12.3 gives true at once, while exactly 20.0 is not below the limit and
                // starts the wait loop.
                stav = (result < 20.0);

                if (!stav)
                {
                    Zahrej();

                    Testy.frm.textBoxResult.Text = "Založte DPS do jehlového pole";
                    Testy.frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.Výstraha);
                    Testy.MonitorPrint("\r\nČekám na založení DPS do jehlového pole");

                    for (int retryCnt = maxPokusuCekej; retryCnt > 0; retryCnt--)
                    {
                        Testy.frm.DotazStopTest();
                        wait.ms(300);

                        Testy.MCti(out result);

                        stav = (result < 20.0);

                        if (stav)
                        {
                            // Plays PonechatStisknuto only when the board is found during polling;
                            // a board found at the first check gets no sound.
                            GenDB.DB.Zahraj(GenDB.DB.TypHlasky.PonechatStisknuto);
                            break;
                        }

                        Testy.MonitorPrint(retryCnt.ToString("0") + " ");
                        System.Windows.Forms.Application.DoEvents();
                    }

                    Testy.frm.textBoxResult.Text = string.Empty;
                }

                return stav;
            }


            /// <summary>
            /// Sets only the meter mode, bit 9 and the 10 V second source, so MUX and DMUX keep
            /// whatever CekejDeska or an earlier handler left. The value is stored under IKL_MIN
            /// and IKL_MAX.
            /// </summary>
            private static void IKL()
            {
                string parametr;
                double result;

                parametr = "IKL_MIN";

                Testy.MNastav(MERVST.KL);

                Testy.BINNastav((1 << 9));

                Testy.ZNastav(0, 10);

                wait.ms(500); // ceka se na ustaleni voltmetru a zmeni

                Testy.CekejNaIntervalPrumerMin(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("IKL_MAX", result.ToString(), 3);
            }

            /// <summary>
            /// Reads at ZNastav(12, 10) with bit 8 alone for UZAL_230V, stored under _MIN and _MAX.
            /// Then it adds bit 9 (256 + 512 = 768) and reads UZAL_10V with CekejNaHodnotu. No
            /// wait.ms comes before either reading.
            /// </summary>
            private static void UZAL_230_10()
            {
                string parametr;
                double result;

                parametr = "UZAL_230V_MIN";

                Testy.BINNastav((1 << 8));

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5);

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne, MUX3.Prazdne,
                        MUX4.Prazdne, MUX5.Prazdne, MUX6.MCU_VCC, MUX7.TLAK);

                Testy.MNastav(MERVST.TLAK);

                Testy.ZNastav(12, 10);

                Testy.CekejNaIntervalPrumerMin(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("UZAL_230V_MAX", result.ToString(), 3);

                parametr = "UZAL_10V";

                // Only the binary outputs change here; routing and sources stay as set for the
                // first reading.
                Testy.BINNastav((1 << 8) + (1 << 9));

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
            }

            /// <summary>
            /// Reads three points at 12 V with bit 8 set. The third and seventh DMUXNastav
            /// arguments select the point together: 2/2 for Z1, 3/3 for Z2, 4/4 for Z3. Only Z1
            /// uses CekejNaIntervalPrumerMin; Z2 and Z3 use CekejNaHodnotu, and each value goes
            /// under its _MIN and _MAX names.
            /// </summary>
            private static void U_Z1_Z2_Z3()
            {
                string paramerametr = "U_Z1_MIN";

                double result;
                Testy.BINNastav((1 << 8));
                Testy.DMUXNastav(0, 0, 2, 0, 0, 0, 2, 0);

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne,
                         MUX2.MERE_3, MUX3.Prazdne, MUX4.Prazdne, 
                         MUX5.Prazdne, MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.MNastav(MERVST.TLAK);

                Testy.ZNastav(12, 0);
                Testy.CekejNaIntervalPrumerMin(paramerametr, out result, 3,
                     100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U_Z1_MAX", result.ToString(), 3);

                paramerametr = "U_Z2_MIN";

                Testy.DMUXNastav(0, 0, 3, 0, 0, 0, 3, 0);
                Testy.CekejNaHodnotu(paramerametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U_Z2_MAX", result.ToString(), 3);

                paramerametr = "U_Z3_MIN";

                Testy.DMUXNastav(0, 0, 4, 0, 0, 0, 4, 0);
                Testy.CekejNaHodnotu(paramerametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U_Z3_MAX", result.ToString(), 3);
            }

            /// <summary>
            /// Uses the same routing as U_Z1_Z2_Z3, but each point is read with one extra output
            /// bit added to bit 8: bit 5 for Z1 (288), bit 6 for Z2 (320) and bit 7 for Z3 (384).
            /// The outputs are cleared at the end.
            /// </summary>
            private static void UZ_Z1_Z2_Z3()
            {
                string paramerametr = "UZ_Z1_MIN";
                double result;

                // UZ_Z1  (zaloha Z1)
                Testy.BINNastav((1 << 8));
                Testy.DMUXNastav(0, 0, 2, 0, 0, 0, 2, 0);

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, 
                        MUX2.MERE_3, MUX3.Prazdne, MUX4.Prazdne,
                        MUX5.Prazdne, MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.MNastav(MERVST.TLAK);

                Testy.ZNastav(12, 0);

                // The extra bit comes on only after the source is set; 256 + 32 = 288.
                Testy.BINNastav((1 << 8) + (1 << 5));
                Testy.CekejNaIntervalPrumerMin(paramerametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("UZ_Z1_MAX", result.ToString(), 3);

                // UZ_Z2 (zaloha Z2)
                paramerametr = "UZ_Z2_MIN";

                Testy.DMUXNastav(0, 0, 3, 0, 0, 0, 3, 0);

                // Bit 6 replaces bit 5 (256 + 64 = 320), so bit 5 is off for this reading.
                Testy.BINNastav((1 << 8) + (1 << 6));
                Testy.CekejNaHodnotu(paramerametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("UZ_Z2_MAX", result.ToString(), 3);

                // UZ_Z3 (zaloha Z3)
                paramerametr = "UZ_Z3_MIN";

                Testy.DMUXNastav(0, 0, 4, 0, 0, 0, 4, 0);

                Testy.BINNastav((1 << 8) + (1 << 7));
                Testy.CekejNaHodnotu(paramerametr, out result, 3, 100, 3000, 300);

                // Cleared before storing, so the next handler starts with all binary outputs off.
                Testy.BINNastav(0);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("UZ_Z3_MAX", result.ToString(), 3);
            }

            /// <summary>
            /// Reads at 12 V with bit 8 only and selection 1 in the third and seventh DMUX
            /// arguments. The value is stored under U+_MIN and U+_MAX.
            /// </summary>
            private static void U_plus()
            {
                string paramerametr = "U+_MIN";
                double result;

                Testy.BINNastav((1 << 8));
                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne,
                        MUX2.MERE_3, MUX3.Prazdne, MUX4.Prazdne,
                        MUX5.Prazdne, MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0);

                Testy.MNastav(MERVST.TLAK);
                Testy.ZNastav(12, 0);

                Testy.CekejNaIntervalPrumerMin(paramerametr, out result, 3,
                    100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U+_MAX", result.ToString(), 3);
            }

            /// <summary>
            /// Same as U_plus with bit 4 added (256 + 16 = 272). The outputs are cleared after the
            /// reading.
            /// </summary>
            private static void U_plus_Z()
            {
                string paramerametr = "U+Z_MIN";
                double result;

                Testy.BINNastav((1 << 8) + (1 << 4));

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, 
                        MUX2.MERE_3, MUX3.Prazdne, MUX4.Prazdne,
                        MUX5.Prazdne, MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0);

                Testy.MNastav(MERVST.TLAK);
                Testy.ZNastav(12, 0);

                Testy.CekejNaIntervalPrumerMin(paramerametr, out result, 3,
                    100, 3000, 300);

                Testy.BINNastav(0);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U+Z_MAX", result.ToString(), 3);
            }

            /// <summary>
            /// Reads with bit 9 (512), ZNastav(0.00, 10) and the last DMUX argument at 4. The value
            /// is stored under VCC_MIN and VCC_MAX.
            /// </summary>
            private static void VCC()
            {
                string paramerametr = "VCC_MIN";
                double result;

                Testy.BINNastav((1 << 9));

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne, 
                    MUX3.Prazdne, MUX4.Prazdne, MUX5.Prazdne,
                    MUX6.MCU_VCC, MUX7.TLAK);

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);

                Testy.MNastav(MERVST.TLAK);
                Testy.ZNastav(0.00, 10);

                Testy.CekejNaIntervalPrumerMin(paramerametr, out result, 3,
                    100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("VCC_MAX", result.ToString(), 3);
            }

            /// <summary>
            /// Takes four readings with bit 9 and the 10 V second source, each stored under one
            /// name. DMUX (3, 3) in the fourth and eighth arguments selects the J2-8 pair and (2,
            /// 2) the J10-1 pair. Within each pair, MUX3 switches between J2_8_0 for the _0 name
            /// and J2_8_1 for the _1 name.
            /// </summary>
            private static void U_J2_8()
            {
                string parametr = "U_J2-8_0";
                double result;

                Testy.BINNastav((1 << 9));

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                    MUX3.J2_8_0, MUX4.Prazdne, MUX5.Prazdne,
                    MUX6.MCU_VCC, MUX7.TLAK);

                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 0, 3);

                Testy.MNastav(MERVST.TLAK);
                Testy.ZNastav(0.00, 10);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_J2-8_1";

                // Only MUX3 changes from the previous reading; DMUX stays at (3, 3).
                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne, MUX3.J2_8_1,
                    MUX4.Prazdne, MUX5.Prazdne, MUX6.MCU_VCC, MUX7.TLAK);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_J10-1_0";

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                    MUX3.J2_8_0, MUX4.Prazdne, MUX5.Prazdne,
                    MUX6.MCU_VCC, MUX7.TLAK);

                // Both DMUX arguments move to 2 for the J10-1 readings.
                Testy.DMUXNastav(0, 0, 0, 2, 0, 0, 0, 2);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_J10-1_1";

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                            MUX3.J2_8_1, MUX4.Prazdne, MUX5.Prazdne,
                            MUX6.MCU_VCC, MUX7.TLAK);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
            }

            /// <summary>
            /// Follows the same pattern as U_J2_8, with DMUX pairs (1, 1) for J4-2 and (0, 0) for
            /// J10-11, and the same J2_8_0 and J2_8_1 selectors on MUX3.
            /// </summary>
            private static void U_J4_2()
            {
                string parametr = "U_J4-2_0";
                double result;

                Testy.BINNastav((1 << 9));

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                            MUX3.J2_8_0, MUX4.Prazdne, MUX5.Prazdne,
                            MUX6.MCU_VCC, MUX7.TLAK);

                Testy.DMUXNastav(0, 0, 0, 1, 0, 0, 0, 1);

                Testy.MNastav(MERVST.TLAK);
                Testy.ZNastav(0.00, 10);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_J4-2_1";

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                                MUX3.J2_8_1, MUX4.Prazdne, MUX5.Prazdne,
                                MUX6.MCU_VCC, MUX7.TLAK);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_J10-11_0";

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                                MUX3.J2_8_0, MUX4.Prazdne, MUX5.Prazdne,
                                MUX6.MCU_VCC, MUX7.TLAK);

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_J10-11_1";

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                                MUX3.J2_8_1, MUX4.Prazdne, MUX5.Prazdne,
                                MUX6.MCU_VCC, MUX7.TLAK);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
            }

            /// <summary>
            /// Tests both directions over the RS485 routing at 12 V with bit 8. There is no SetBaud
            /// call here, so the ports run at the rate from Open_Desc or whatever an earlier COM or
            /// timing handler set.
            /// </summary>
            private static void COM_RS485_TRXD0()
            {
                string parametr = "COM_RS485P0-RXD0";

                Testy.BINNastav((1 << 8));

                Testy.DMUXNastav(3, 3, 0, 0, 1, 1, 0, 0);

                Testy.MUXNastav(MUX0.TXD0_RS485, MUX1.MERE_2, MUX2.Prazdne, 
                    MUX3.Prazdne, MUX4.RXD0, MUX5.TXD0, MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.ZNastav(12, 0);
                // Allows 2 s for the board and relays to settle before the first exchange.
                wait.s(2);

                // Example: if COM_RS232_TRXD2 ran earlier, both ports are still at 115200 Bd; if
                // T_485_ACTIV3 ran last, they are at 3800 Bd.
                Testy.frm.Uloz_do_table(parametr, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 300) ? "OK" : "ERR");

                parametr = "COM_TXD0-RS485P0";

                Testy.frm.Uloz_do_table(parametr, Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 300) ? "OK" : "ERR");
            }

            /// <summary>
            /// Sets both ports to 115200 Bd, turns on bit 9 and the 10 V second source, sets every
            /// DMUX selector to 0, waits 2 s and tests both directions, storing OK or ERR.
            /// </summary>
            private static void COM_RS232_TRXD3()
            {
                string parametr = "COM_RS232P3-RXD3";

                Testy.BINNastav((1 << 9));

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                Testy.MUXNastav(MUX0.TXD3, MUX1.MERE_2, MUX2.RXD3_232, 
                    MUX3.Prazdne, MUX4.TXD3_232, MUX5.TXD3,
                    MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.ZNastav(0, 10);

                Testy.usbC0.SetBaud(115200);
                Testy.usbC1.SetBaud(115200);

                wait.s(2);

                Testy.frm.Uloz_do_table(parametr, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 300) ? "OK" : "ERR");

                parametr = "COM_TXD3-RS232P3";

                Testy.frm.Uloz_do_table(parametr, Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 300) ? "OK" : "ERR");
            }

            /// <summary>
            /// Works like COM_RS232_TRXD3, but with DMUX (2, 1, ...) and MUX2 on RXD3_485 for the
            /// first direction. Before the reverse test, MUX2 moves to RXD3_232.
            /// </summary>
            private static void COM_RS485_TRXD3()
            {
                string parametry = "COM_RS485P3-RXD3";

                Testy.BINNastav((1 << 9));

                Testy.DMUXNastav(2, 1, 0, 0, 0, 0, 0, 0);

                Testy.MUXNastav(MUX0.TXD0_RS485, MUX1.MERE_2, MUX2.RXD3_485,
                    MUX3.Prazdne, MUX4.TXD3_232, MUX5.TXD3, 
                    MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.ZNastav(0, 10);

                Testy.usbC0.SetBaud(115200);
                Testy.usbC1.SetBaud(115200);

                wait.s(2);

                Testy.frm.Uloz_do_table(parametry, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 300) ? "OK" : "ERR");

                parametry = "COM_TXD3-RS485P3";

                // Only MUX2 differs from the first routing; the other selectors are repeated
                // unchanged.
                Testy.MUXNastav(MUX0.TXD0_RS485, MUX1.MERE_2, MUX2.RXD3_232,
                   MUX3.Prazdne, MUX4.TXD3_232, MUX5.TXD3, MUX6.MCU_VCC,
                   MUX7.Prazdne);

                Testy.frm.Uloz_do_table(parametry, Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 300) ? "OK" : "ERR");
            }
        }
        #endregion
    }
}
