/*
 * Runs the RS232-variant test pass for the nanoElcor_d board. Parametry takes the grid's rows,
 * opens the tester and two USB ports, and then hands each unmeasured row to a private measurement
 * method chosen by the row's PARAMETR name. Each measurement method routes signals with MUXNastav
 * and DMUXNastav, sets the meter with MNastav, applies ZNastav values, takes a reading and writes
 * it back through frm.Uloz_do_table, usually into both the _MIN and the _MAX row of one parameter.
 * The two communication methods instead pass the two ports to TestKomunikace and store OK or ERR.
 * Tester_Close runs in a finally block on every exit from the try block.
 */
namespace Testovani
{
    using System;
    using System.Linq;
    using Ciselniky;
    internal static partial class Testy
    {
        /// <summary>
        /// Parametry is the only public entry point here, and the measurement methods are private,
        /// so they are reached only through its switch.
        /// </summary>
        public static class nanoElcor_d_RS232
        {
            public static void Parametry()
            {
                // grid.DataSource must be a DataTable. A failed cast throws before the try block,
                // so in that case Tester_Close is not reached.
                System.Data.DataTable dataTable = (System.Data.DataTable)Testy.frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken. When
                    // the column is hidden, the empty filter makes Select return every row.
                    System.Data.DataRow[] selection = dataTable.Select((Testy.frm.grid.Columns["TESTUJ"].Visible) ? "TESTUJ = 1" : "");
                    // With nothing to test the method returns here, and the finally block below
                    // still runs Tester_Close.
                    if ((selection == null) || (selection.Length.Equals(0)))
                        return;

                    // The tester and both USB ports are opened once, before the loop, so every
                    // measurement method can use Testy.usbC0 and Testy.usbC1 at 57600 baud.
                    Testy.Tester_Open("PPZ259", 10);
                    Testy.usbC0.Open_Desc("PPZ148C0", 57600);
                    Testy.usbC1.Open_Desc("PPZ148C1", 57600);

                    foreach (System.Data.DataRow drow in selection)
                    {
                        string parametr = drow["PARAMETR"].ToString();
                        // Rows with an empty name, or whose Namereno value is already non-empty,
                        // are skipped. The methods below fill several rows per call (IKL_J6_J12
                        // writes four), so this check keeps a filled row from being measured
                        // again.
                        if (string.IsNullOrEmpty(parametr) || (!string.IsNullOrEmpty(Testy.Namereno(parametr))))
                            continue;//datum do řádku už bylo naměřeno

                        // Blikej_gridem is called with the parameter name before that parameter's
                        // measurement starts.
                        Testy.frm.Blikej_gridem(parametr);
                        // A name that matches no case is passed over, with nothing measured and
                        // nothing stored. Several names share one method because that method
                        // stores all of them, so whichever of them comes first in the selection
                        // triggers it.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Testy.Tester_identif(); break;
                            case "VER_DPS":
                                Testy.VER_DPS(); break;
                            case "IKL_J6_MIN":
                            case "IKL_J6_MAX":
                            case "IKL_J12_MIN":
                            case "IKL_J12_MAX":
                                Testy.nanoElcor_d_RS232.IKL_J6_J12(); break;

                            case "U_J17_MIN":
                            case "U_J17_MAX":
                                Testy.nanoElcor_d_RS232.U_J17(); break;

                            case "U_J5_MIN":
                            case "U_J5_MAX":
                                Testy.nanoElcor_d_RS232.U_J5(); break;

                            case "R2_MIN":
                            case "R2_MAX":
                                Testy.nanoElcor_d_RS232.R2(); break;

                            case "R1_MIN":
                            case "R1_MAX":
                                Testy.nanoElcor_d_RS232.R1(); break;

                            case "U_J2_MIN":
                            case "U_J2_MAX":
                                Testy.nanoElcor_d_RS232.U_J2(); break;

                            case "U_J9_MIN":
                            case "U_J9_MAX":
                                Testy.nanoElcor_d_RS232.U_J9(); break;

                            case "U_J10_MIN":
                            case "U_J10_MAX":
                                Testy.nanoElcor_d_RS232.U_J10(); break;

                            case "U_J15_MIN":
                            case "U_J15_MAX":
                                Testy.nanoElcor_d_RS232.U_J15(); break;

                            // KOM_J8_J16 and KOM_J8_J15 are both produced by one call, as are the
                            // two KOM_J14 rows below.
                            case "KOM_J8_J16":
                            case "KOM_J8_J15":
                                Testy.nanoElcor_d_RS232.KOM_J8_J16_J15(); break;

                            case "KOM_J14_J11":
                            case "KOM_J14_J7":
                                Testy.nanoElcor_d_RS232.KOM_J14_J11_J7(); break;
                        }
                    }
                }
                finally
                {
                    // Runs on the early return above as well as on an exception thrown by any
                    // measurement method.
                    Testy.Tester_Close();
                }
            }

            /// <summary>
            /// Measures J6 with meter setting 5 and then J12 with meter setting 6. The mux, demux
            /// and ZNastav values are not changed in between. Only the J6 step has the fixed 1000
            /// ms wait after ZNastav; the J12 step relies on CekejNaIntervalPrumerMin alone. Each
            /// result goes to both its MIN and its MAX row, with 3 as the third Uloz_do_table
            /// argument.
            /// </summary>
            private static void IKL_J6_J12()
            {
                string v = "IKL_J6_MIN";
                double namereno = 0;
                Testy.MUXNastav((Tester.MUX0)0x01, (Tester.MUX1)0x07, (Tester.MUX2)0x07, (Tester.MUX3)0x07, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x07, (Tester.MUX7)0x07);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.MNastav((Tester.MERVST)5, 0);
                Testy.ZNastav(3.8, 5.0);
                Testy.wait.ms(1000);
                Testy.CekejNaIntervalPrumerMin(v, out namereno, 3, 100, 3000, 300);
                // One reading fills both the MIN and the MAX row of the same parameter.
                Testy.frm.Uloz_do_table(v, namereno.ToString(), 3);//IKL_J6_MIN
                Testy.frm.Uloz_do_table("IKL_J6_MAX", namereno.ToString(), 3);//IKL_J6_MAX

                v = "IKL_J12_MIN";
                Testy.MNastav((Tester.MERVST)6, 0);
                Testy.CekejNaIntervalPrumerMin(v, out namereno, 3, 100, 3000, 300);
                Testy.frm.Uloz_do_table(v, namereno.ToString(), 3);//IKL_J12_MIN
                Testy.frm.Uloz_do_table("IKL_J12_MAX", namereno.ToString(), 3);//IKL_J12_MAX
            }

            /// <summary>
            /// U_J17, U_J2, U_J9 and U_J10 use the same mux values and the same meter, ZNastav and
            /// timing arguments. They differ only in the fourth DMUXNastav argument: 4 here, and 0,
            /// 2 and 1 in the other three.
            /// </summary>
            private static void U_J17()
            {
                string v = "U_J17_MIN";
                double namereno = 0;
                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x07, (Tester.MUX3)0x03, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x07);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)4, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.MNastav((Tester.MERVST)1, 0);
                Testy.ZNastav(3.8, 5.0);
                // There is no fixed wait after ZNastav here, unlike IKL_J6_J12. The timing
                // arguments 2100, 5000 and 300 are the same in every U_ method of this class.
                Testy.CekejNaIntervalPrumerMin(v, out namereno, 3, 2100, 5000, 300);
                Testy.frm.Uloz_do_table(v, namereno.ToString(), 3);//U_J17_MIN
                Testy.frm.Uloz_do_table("U_J17_MAX", namereno.ToString(), 3);//U_J17_MAX
            }

            /// <summary>
            /// Same sequence as U_J17 with other routing: MUX2 is 0x03 instead of MUX3, and the
            /// third demux value is 1 instead of the fourth being 4.
            /// </summary>
            private static void U_J5()
            {
                string v = "U_J5_MIN";
                double namereno = 0;
                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x03, (Tester.MUX3)0x07, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x07);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)1, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.MNastav((Tester.MERVST)1, 0);
                Testy.ZNastav(3.8, 5.0);
                Testy.CekejNaIntervalPrumerMin(v, out namereno, 3, 2100, 5000, 300);
                Testy.frm.Uloz_do_table(v, namereno.ToString(), 3);//U_J5_MIN
                Testy.frm.Uloz_do_table("U_J5_MAX", namereno.ToString(), 3);//U_J5_MAX
            }

            /// <summary>
            /// Both ZNastav values are set to 0.0 before routing. After that a single MCti reading
            /// is taken with meter setting 3, with no wait and no repeated sampling.
            /// </summary>
            private static void R2()
            {
                string v = "R2_MIN";
                double namereno = 0;
                double odpor = 0;
                Testy.ZNastav(0.0, 0.0);
                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x05, (Tester.MUX3)0x07, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x07);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.MNastav((Tester.MERVST)3, 0);
                Testy.MCti(out namereno);
                // The stored value is the reading minus a fixed 4.0; for example, a reading of
                // 104.0 is stored as 100.0. It is written with 0 as the third Uloz_do_table
                // argument, where the voltage methods pass 3.
                odpor = namereno - 4.0;
                Testy.frm.Uloz_do_table(v, odpor.ToString(), 0);//R2_MIN
                Testy.frm.Uloz_do_table("R2_MAX", odpor.ToString(), 0);//R2_MAX
            }

            /// <summary>
            /// Takes two readings under one routing: a reference with meter setting 2, then a
            /// reading with meter setting 1. A 300 ms wait follows the routing change, the ZNastav
            /// change and the meter change, so each reading comes after its change has had time to
            /// take effect.
            /// </summary>
            private static void R1()
            {
                string v = "R1_MIN";
                double namereno = 0;
                double namerenoRef = 0;
                double odpor = 0;
                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x02, (Tester.MUX3)0x03, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x04, (Tester.MUX7)0x07);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)1, (ushort)4, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.wait.ms(300);
                Testy.MNastav((Tester.MERVST)2, 0);
                Testy.ZNastav(3.8, 0.0);
                Testy.wait.ms(300);
                Testy.MCti(out namerenoRef);
                Testy.MNastav((Tester.MERVST)1, 0);
                Testy.wait.ms(300);
                Testy.MCti(out namereno);
                // The result is the negated ratio of the two readings. For example, a reading of
                // -1.5 against a reference of 3.0 gives 0.5. A reference of exactly 0 gives an
                // infinite or NaN double rather than an exception, and that text is what gets
                // stored.
                odpor = -1.0 * namereno / namerenoRef;
                Testy.frm.Uloz_do_table(v, odpor.ToString(), 0);//R1_MIN
                Testy.frm.Uloz_do_table("R1_MAX", odpor.ToString(), 0);//R1_MAX
            }

            /// <summary>
            /// The fourth demux value is 0, so no demux output is selected, unlike U_J9 (2), U_J10
            /// (1) and U_J17 (4).
            /// </summary>
            private static void U_J2()
            {
                string v = "U_J2_MIN";
                double namereno = 0;
                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x07, (Tester.MUX3)0x03, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x07);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.MNastav((Tester.MERVST)1, 0);
                Testy.ZNastav(3.8, 5.0);
                Testy.CekejNaIntervalPrumerMin(v, out namereno, 3, 2100, 5000, 300);
                Testy.frm.Uloz_do_table(v, namereno.ToString(), 3);//U_J2_MIN
                Testy.frm.Uloz_do_table("U_J2_MAX", namereno.ToString(), 3);//U_J2_MAX
            }

            private static void U_J9()
            {
                string v = "U_J9_MIN";
                double namereno = 0;
                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x07, (Tester.MUX3)0x03, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x07);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)2, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.MNastav((Tester.MERVST)1, 0);
                Testy.ZNastav(3.8, 5.0);
                Testy.CekejNaIntervalPrumerMin(v, out namereno, 3, 2100, 5000, 300);
                Testy.frm.Uloz_do_table(v, namereno.ToString(), 3);//U_J9_MIN
                Testy.frm.Uloz_do_table("U_J9_MAX", namereno.ToString(), 3);//U_J9_MAX
            }

            private static void U_J10()
            {
                string v = "U_J10_MIN";
                double namereno = 0;
                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x07, (Tester.MUX3)0x03, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x07);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)1, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.MNastav((Tester.MERVST)1, 0);
                Testy.ZNastav(3.8, 5.0);
                Testy.CekejNaIntervalPrumerMin(v, out namereno, 3, 2100, 5000, 300);
                Testy.frm.Uloz_do_table(v, namereno.ToString(), 3);//U_J10_MIN
                Testy.frm.Uloz_do_table("U_J10_MAX", namereno.ToString(), 3);//U_J10_MAX
            }

            /// <summary>
            /// Uses its own mux combination, with MUX0, MUX1, MUX4 and MUX5 changed and all demux
            /// values set to 0.
            /// </summary>
            private static void U_J15()
            {
                string v = "U_J15_MIN";
                double namereno = 0;
                Testy.MUXNastav((Tester.MUX0)0x01, (Tester.MUX1)0x06, (Tester.MUX2)0x07, (Tester.MUX3)0x07, (Tester.MUX4)0x06, (Tester.MUX5)0x03, (Tester.MUX6)0x02, (Tester.MUX7)0x07);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.MNastav((Tester.MERVST)1, 0);
                Testy.ZNastav(3.8, 5.0);
                Testy.CekejNaIntervalPrumerMin(v, out namereno, 3, 2100, 5000, 300);
                Testy.frm.Uloz_do_table(v, namereno.ToString(), 3);//U_J15_MIN
                Testy.frm.Uloz_do_table("U_J15_MAX", namereno.ToString(), 3);//U_J15_MAX
            }

            /// <summary>
            /// Both checks pass usbC0 as the first and usbC1 as the second port to TestKomunikace,
            /// with 50 as the third argument; KOM_J14_J11_J7 passes the ports the other way round.
            /// The second check changes only MUX5 (0x06 to 0x05) and clears the demux, so the meter
            /// and ZNastav values from the first check stay in effect. Each result is stored as OK
            /// or ERR, without a third Uloz_do_table argument.
            /// </summary>
            private static void KOM_J8_J16_J15()
            {
                string v = "KOM_J8_J16";
                Testy.MUXNastav((Tester.MUX0)0x05, (Tester.MUX1)0x05, (Tester.MUX2)0x07, (Tester.MUX3)0x07, (Tester.MUX4)0x05, (Tester.MUX5)0x06, (Tester.MUX6)0x02, (Tester.MUX7)0x07);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)1, (ushort)0, (ushort)0);
                Testy.MNastav((Tester.MERVST)1, 0);
                Testy.ZNastav(3.8, 3.5);
                Testy.wait.ms(300);
                Testy.frm.Uloz_do_table(v, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 50) ? "OK" : "ERR");//KOM_J8_J16

                v = "KOM_J8_J15";
                Testy.MUXNastav((Tester.MUX0)0x05, (Tester.MUX1)0x05, (Tester.MUX2)0x07, (Tester.MUX3)0x07, (Tester.MUX4)0x05, (Tester.MUX5)0x05, (Tester.MUX6)0x02, (Tester.MUX7)0x07);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.wait.ms(300);
                Testy.frm.Uloz_do_table(v, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 50) ? "OK" : "ERR");//KOM_J8_J15
            }

            /// <summary>
            /// Uses the same mux as the first KOM_J8 check, with the second demux value set to 1.
            /// The second check keeps every mux, meter and ZNastav setting and only clears the
            /// demux to all zeros before the ports are tested again.
            /// </summary>
            private static void KOM_J14_J11_J7()
            {
                string v = "KOM_J14_J11";
                Testy.MUXNastav((Tester.MUX0)0x05, (Tester.MUX1)0x05, (Tester.MUX2)0x07, (Tester.MUX3)0x07, (Tester.MUX4)0x05, (Tester.MUX5)0x06, (Tester.MUX6)0x02, (Tester.MUX7)0x07);
                Testy.DMUXNastav((ushort)0, (ushort)1, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.MNastav((Tester.MERVST)1, 0);
                Testy.ZNastav(3.8, 3.5);
                Testy.wait.ms(300);
                Testy.frm.Uloz_do_table(v, Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 50) ? "OK" : "ERR");//KOM_J14_J11

                v = "KOM_J14_J7";
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.wait.ms(300);
                Testy.frm.Uloz_do_table(v, Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 50) ? "OK" : "ERR");//KOM_J14_J7
            }
        }
    }
}
