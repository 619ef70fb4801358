/*
 * Runs a table-driven test sequence. Parametry picks the rows to test from the form's grid, opens
 * the tester and two USB serial ports, sends each row's PARAMETR name to a test routine, and
 * closes the tester in a finally block. Each routine sets routing, meter range and supply through
 * the shared Testy helpers, then either averages a reading or runs a serial check, and writes
 * results to the grid table. Paired _MIN/_MAX names map to one routine that fills both rows.
 */
using System;
using System.Linq;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class nanoElcor_d_displeje
        {
            public static void Parametry()
            {
                // The grid's DataSource must be a DataTable; otherwise the cast throws
                // InvalidCastException before the try block, so Tester_Close is not reached.
                System.Data.DataTable adoNetDM = (System.Data.DataTable)frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken; the
                    // empty filter string makes Select return every row.
                    System.Data.DataRow[] rr = adoNetDM.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");

                    // With nothing to test, the method returns before opening the tester, and the
                    // finally block still calls Tester_Close.
                    if ((rr == null) || (rr.Length.Equals(0))) return;
                    Tester_Open("PPZ203", 10);

                    // Both ports are opened by descriptor at 38400 baud, and COM_RXD_TXD_HIE uses
                    // them as a pair.
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC1.Open_Desc("PPZ148C1", 38400);
                    foreach (System.Data.DataRow dr in rr)
                    {
                        string nazevTestu = dr["PARAMETR"].ToString();

                        // Rows with an empty name, or whose Namereno result is already non-empty,
                        // are skipped. A routine that fills both rows of a pair is then not run
                        // again for the second row once that row reports a value.
                        if ((string.IsNullOrEmpty(nazevTestu)) || (!string.IsNullOrEmpty(Namereno(nazevTestu)))) continue;

                        frm.Blikej_gridem(nazevTestu);

                        // Names with no matching case fall through the switch and are skipped
                        // without error; where several names share one routine, that routine
                        // handles the whole group.
                        switch (nazevTestu)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "IKL_VCC_HIE_MIN":
                            case "IKL_VCC_HIE_MAX":
                                IKL_VCC_HIE();
                                break;
                            case "U_J1_MIN":
                            case "U_J1_MAX":
                                U_J1();
                                break;
                            case "COM_TXD_HIE":
                            case "COM_RXD_HIE":
                                COM_RXD_TXD_HIE();
                                break;
                            case "IKL_VCC_DISP_MIN":
                            case "IKL_VCC_DISP_MAX":
                                IKL_VCC_DISP();
                                break;
                            case "U_J2_MIN":
                            case "U_J2_MAX":
                                U_J2();
                                break;
                            case "TL_SW1":
                            case "TL_SW3":
                                TlacitkoSW1_SW3();
                                break;
                            case "REED":
                                REED();
                                break;
                            case "DISP_LED":
                                DISP_LED();
                                break;
                            case "U_J5_OFF_MIN":
                            case "U_J5_OFF_MAX":
                            case "U_J16_MIN":
                            case "U_J16_MAX":
                            case "dU_J5_MIN":
                            case "dU_J5_MAX":
                            case "dU_J17_MIN":
                            case "dU_J17_MAX":
                            case "U_J12_MIN":
                            case "U_J12_MAX":
                            case "U_J19_MIN":
                            case "U_J19_MAX":
                            case "U_J20_MIN":
                            case "U_J20_MAX":
                                U_J5_20();
                                break;
                            case "COM_DISP":
                                COM_DISP();
                                break;
                        }
                    }

                }
                finally
                {
                    Tester_Close();
                }
            }

            #region Testy

            /// <summary>
            /// Reads current on the 10 mA range with every DMUX argument at 0 and 3.3 given as
            /// ZNastav's second argument. It waits 2 s to settle and stores the average under both
            /// limit names.
            /// </summary>
            private static void IKL_VCC_HIE()
            {
                String nazevTestu = "IKL_VCC_HIE_MIN";
                double nameraHodnota = 0;

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);         // odpojeni vsech listovych odporu z V33H          
                MUXNastav(MUX0.v33D0_IlkPHIE, MUX1.Volno, MUX2.Volno, MUX3.Volno, MUX4.Volno, MUX5.Volno, MUX6.BatBUs, MUX7.vPwrFET);
                MNastav(MERVST.I10mA, 0);
                ZNastav(0, 3.3);
                wait.ms(2000);
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("IKL_VCC_HIE_MAX", nameraHodnota.ToString());
            }

            /// <summary>
            /// Unlike IKL_VCC_HIE, there is no wait before averaging; the routing keeps
            /// v33D0_IlkPHIE on MUX0 and adds v33PHIE on MUX2.
            /// </summary>
            private static void U_J1()
            {
                String nazevTestu = "U_J1_MIN";
                double nameraHodnota = 0;

                MUXNastav(MUX0.v33D0_IlkPHIE, MUX1.Volno, MUX2.v33PHIE, MUX3.Volno, MUX4.Volno, MUX5.Volno, MUX6.BatBUs, MUX7.vPwrFET);
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);                         // pripojeni v33HPH1 z odporu (R242) na V33H          
                MNastav(MERVST.U10000Ri10M, 0);                             // mereni U
                ZNastav(0, 3.3);                                            // napajeni v33H 
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("U_J1_MAX", nameraHodnota.ToString());
            }

            /// <summary>
            /// Checks serial communication both ways: TestKomunikace is called with usbC0 then
            /// usbC1 as its first two arguments, and again with them swapped. Each result is stored
            /// as OK or ERR.
            /// </summary>
            private static void COM_RXD_TXD_HIE()
            {
                String nazevTestu = "COM_TXD_HIE";

                ZNastav(0, 3.3);
                MUXNastav(MUX0.BATSIM_VSIM, MUX1.v0CPU3Per, MUX2.Volno, MUX3.Volno, MUX4.BatBUfOut, MUX5.BatBUs, MUX6.BatBUs, MUX7.vPwrFET);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);


                frm.Uloz_do_table(nazevTestu, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                nazevTestu = "COM_RXD_HIE";

                frm.Uloz_do_table(nazevTestu, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
            }

            /// <summary>
            /// Counterpart of IKL_VCC_HIE on the 1 mA range, with 3.3 given as ZNastav's first
            /// argument instead of its second.
            /// </summary>
            private static void IKL_VCC_DISP()
            {
                String nazevTestu = "IKL_VCC_DISP_MIN";
                double nameraHodnota = 0;

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.Volno, MUX3.Volno, MUX4.Volno, MUX5.Volno, MUX6.BatBUs, MUX7.vPwrFET);
                MNastav(MERVST.I1mA, 0);
                ZNastav(3.3, 0);
                wait.ms(2000);
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("IKL_VCC_DISP_MAX", nameraHodnota.ToString());
            }

            /// <summary>
            /// Voltage counterpart of IKL_VCC_DISP with the same supply and the third DMUX argument
            /// at 3, and no wait before averaging.
            /// </summary>
            private static void U_J2()
            {
                String nazevTestu = "U_J2_MIN";
                double nameraHodnota = 0;

                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.v33PHIE, MUX3.Volno, MUX4.Volno, MUX5.Volno, MUX6.BatBUs, MUX7.vPwrFET);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);                         // pripojeni v33DISP            
                MNastav(MERVST.U10000Ri10M, 0);                             // mereni U
                ZNastav(3.3, 0);
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("U_J2_MAX", nameraHodnota.ToString());
            }

            #endregion

        }
    }
}
