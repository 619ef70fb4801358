/*
 * Runs the B_RS parameter measurements. It takes the grid's DataTable and picks the rows to test,
 * then opens a tester chosen by the current operation and two USB channels. It walks the selected
 * rows and sends each parameter name to the routine that measures its group. Many names share one
 * routine, so a later row of a group is skipped once that routine has stored its value. The
 * finally block calls Tester_Close on every exit from the try, including an early return or an
 * exception from a routine. OdpojSignal puts every output back to its idle state.
 */
using System;
using System.CodeDom;
using System.Data;
using System.Drawing.Imaging;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using FTD2XX_NET;
using Tester;

namespace Testovani
{
    // Mraz/Spala
    internal static partial class Testy
    {

        public static partial class B_RS_d_oddelovace                 //UTT Mraz_projekty
        {
            public static void Parametry()
            {
                // The grid's data source must be a DataTable. The cast sits outside the try, so if
                // it fails no tester has been opened and Tester_Close is not reached.
                DataTable t = (DataTable)Testy.frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken. When
                    // it is hidden, the empty filter makes Select return every row of the table.
                    DataRow[] dt = t.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // An empty selection returns at once. Because the return is inside the try,
                    // the finally still calls Tester_Close even though Tester_Open was never
                    // reached.
                    if (dt == null || dt.Length.Equals(0)) return;
                    // The operation id decides which tester is opened: OPERACE_TEST_PRISTROJE
                    // selects PPZ404, and any other operation selects PPZ327.
                    if (Testy.frm.id_operace_input == OPERACE_TEST_PRISTROJE)
                        Testy.Tester_Open("PPZ404", 10);//Mrazovy
                    else
                        Testy.Tester_Open("PPZ327", 10);//Spalovací
                    // Both USB channels are opened once at 38400 baud, before any row is
                    // processed.
                    Testy.usbC0.Open_Desc("PPZ148C0", 38400);
                    Testy.usbC1.Open_Desc("PPZ148C1", 38400);
                    foreach (DataRow row in dt)
                    {
                        string polozka = row["PARAMETR"].ToString();
                        // A row with an empty name is skipped, and so is any parameter for which
                        // Namereno already returns a value. This stops a group from being measured
                        // twice. For example, if KALIBZ0P_10V() has already stored U_TP3_10V_MAX,
                        // the later U_TP3_10V_MAX row is passed over instead of calling
                        // KALIBZ0P_10V() again.
                        if (string.IsNullOrEmpty(polozka) || !string.IsNullOrEmpty(Namereno(polozka))) { continue; }
                        // The grid is signalled with the parameter name before its routine runs,
                        // so the row being worked on is the one flashed.
                        Testy.frm.Blikej_gridem(polozka);
                        // Each case group maps a set of MIN/MAX and related names to one measuring
                        // routine. A name that matches no case gets no value, and the loop moves
                        // on to the next row.
                        switch (polozka)
                        {
                            // The three identification names all go to Tester_identif, so one call
                            // serves all of them.
                            case "POLE": case "POLE_D_VYR_C": case "TESTER_VYR_C": Tester_identif(); break;//UTT
                            case "VER_DPS": VER_DPS(); break;//UTT
                            #region Kalibrace
                            case "KALIBZ0P_10V": case "Iklid_NJB_MIN": case "Iklid_NJB_MAX": case "U_TP3_10V_MIN":
                            case "U_TP3_10V_MAX": case "U_TP11_10V_MIN": case "U_TP11_10V_MAX":
                            case "U_TP12_10V_MIN": case "U_TP12_10V_MAX": case "U_TP28_10V_MIN":
                            case "U_TP28_10V_MAX": case "U_TP25_10V_MIN": case "U_TP25_10V_MAX":
                            case "U_TP24_10V_MIN": case "U_TP24_10V_MAX": case "U_TP27_10V_MIN":
                            case "U_TP27_10V_MAX": case "U_TP26_10V_MIN": case "U_TP26_10V_MAX":
                            case "U_TP23_10V_MIN": case "U_TP23_10V_MAX": case "U_TP39_10V_MIN": case "U_TP39_10V_MAX":
                                KALIBZ0P_10V(); break;
                            case "U_TP38_10V_MIN": case "U_TP38_10V_MAX": case "U_TP8_10V_MIN":
                            case "U_TP8_10V_MAX": case "U_TP9_10V_MIN": case "U_TP9_10V_MAX":
                            case "U_TP10_10V_MIN": case "U_TP10_10V_MAX": case "U_TP29_10V_MIN":
                            case "U_TP29_10V_MAX": case "U_TP40_10V_MIN": case "U_TP40_10V_MAX":
                            case "U_TP41_10V_MIN": case "U_TP41_10V_MAX": case "U_TP42_10V_MIN":
                            case "U_TP42_10V_MAX": case "U_TP30_10V_MIN": case "U_TP30_10V_MAX":
                            case "U_TP31_10V_MIN": case "U_TP31_10V_MAX":
                            case "KALIBZ0P_15V": case "Iklid_NJB_15V_MIN": case "Iklid_NJB_15V_MAX": case "U_TP11_15V_MIN":
                            case "U_TP11_15V_MAX": case "U_TP12_15V_MIN": case "U_TP12_15V_MAX":
                                // This group mixes 10V names, 15V names and KALIBZ0P_15V, and all
                                // of them are handled by U_TP38_10V_MIN. Moving a name out of the
                                // group changes which routine measures it.
                                U_TP38_10V_MIN(); break;
                            case "U_Z1_+24V_MIN": case "U_Z1_+24V_MAX":
                                U_Z1_p24V_MIN(); break;
                            case "U_Z1_-15V_MIN": case "U_Z1_-15V_MAX":
                                U_Z1_m15V_MIN(); break;
                            case "U_Z2_+24V_MIN": case "U_Z2_+24V_MAX":
                                U_Z2_p24V_MIN(); break;
                            case "KALIBZ1P_5V": case "Iklid_JB_MIN": case "Iklid_JB_MAX": case "U_JB_TP1_MIN":
                            case "U_JB_TP1_MAX": case "U_JB_TP21_MIN": case "U_JB_TP21_MAX":
                            case "U_JB_TP20_MIN": case "U_JB_TP20_MAX": case "U_JB_TP22_MIN":
                            case "U_JB_TP22_MAX": case "U_JB_TP19_MIN": case "U_JB_TP19_MAX":
                            case "U_JB_TP37_MIN": case "U_JB_TP37_MAX": case "U_JB_TP36_MIN":
                            case "U_JB_TP36_MAX": case "U_JB_TP18_MIN": case "U_JB_TP18_MAX":
                            case "U_JB_TP33_MIN": case "U_JB_TP33_MAX": case "U_JB_TP32_MIN":
                            case "U_JB_TP32_MAX": case "U_JB_TP35_MIN": case "U_JB_TP35_MAX":
                            case "U_JB_TP16_MIN": case "U_JB_TP16_MAX": case "U_JB_TP15_MIN":
                            case "U_JB_TP15_MAX": case "U_JB_TP14_MIN": case "U_JB_TP14_MAX":
                                KALIBZ1P_5V(); break;
                            case "Iklid_RTS_ON_MIN": case "Iklid_RTS_ON_MAX": case "U_RTS_ON_TP8_MIN":
                            case "U_RTS_ON_TP8_MAX": case "U_RTS_ON_TP39_MIN": case "U_RTS_ON_TP39_MAX":
                            case "U_RTS_ON_TP38_MIN": case "U_RTS_ON_TP38_MAX": case "U_RTS_ON_TP37_MIN": case "U_RTS_ON_TP37_MAX":
                            case "U_RTS_ON_TP36_MIN": case "U_RTS_ON_TP36_MAX":
                            case "U_RTS_ON_TP33_MIN": case "U_RTS_ON_TP33_MAX":
                            case "U_RTS_ON_TP35_MIN": case "U_RTS_ON_TP35_MAX":
                            case "U_RTS_OFF_TP39_MIN": case "U_RTS_OFF_TP39_MAX": case "U_RTS_OFF_TP35_MIN": case "U_RTS_OFF_TP35_MAX":
                                U_RTS_ON_TP8_MIN(); break;
                            case "U13_A_TIME_MIN": case "U13_A_TIME_MAX": case "U13_B_TIME_MIN":
                            case "U13_B_TIME_MAX": case "U3_TIME_MIN":
                            case "U3_TIME_MAX": U13_A_TIME_MIN(); break;
                            case "KOM_JB_NJB_2400_RS232": case "KOM_JB_NJB_115200_RS232":
                            case "KOM_NJB_JB_2400_RS232": case "KOM_NJB_JB_115200_RS232":
                                // The RS232 group covers both directions and both baud rates in
                                // one routine. The RS485 group below does the same.
                                KOM_JB_NJB_2400_RS232(); break;
                            case "KOM_JB_NJB_2400_RS485": case "KOM_JB_NJB_115200_RS485":
                            case "KOM_NJB_JB_2400_RS485": case "KOM_NJB_JB_115200_RS485":
                                KOM_JB_NJB_2400_RS485(); break;
                            #endregion
                            #region Funkce prevodniku B_RS
                            case "I_ZAT_NJB_MIN": case "I_ZAT_NJB_MAX": case "U_D1+L1+R2_MIN":
                            case "U_D1+L1+R2_MAX": case "ODPOR_R1_MIN": case "ODPOR_R1_MAX": I_ZAT_NJB_MIN(); break;
                            case "B_RS_IKLID_MIN": case "B_RS_IKLID_MAX": case "B_RS_U_Uplus_MIN":
                            case "B_RS_U_Uplus_MAX": case "B_RS_I_ZAT_MIN": case "B_RS_I_ZAT_MAX":
                            case "B_RS_ZAT_U_Uplus_MIN": case "B_RS_ZAT_U_Uplus_MAX": case "B_RS_KOM1_2400":
                            case "B_RS_KOM2_2400": case "B_RS_KOM3_115200": case "B_RS_KOM4_115200":
                            case "B_RS_KOM5_2400": case "B_RS_KOM6_2400": case "B_RS_KOM7_115200":
                            case "B_RS_KOM8_115200": B_RS_IKLID_MIN(); break;
                            case "B_RS_KONTROLA_LED": B_RS_KONTROLA_LED(); break;
                            case "B_RS_U_CTS_MIN": case "B_RS_U_CTS_ZAT_MIN": case "B_RS_KOM9_2400":
                            case "B_RS_KOM10_2400": case "B_RS_KOM11_115200": case "B_RS_KOM12_115200":
                            case "B_RS_KOM13_2400": case "B_RS_KOM14_2400": case "B_RS_KOM15_115200":
                            case "B_RS_KOM16_115200":
                                B_RS_U_CTS_MIN(); break;
                            #endregion
                        }
                    }
                }
                finally { Testy.Tester_Close(); }
            }
            /// <summary>
            /// Returns the fixture to idle. It clears all BIN outputs, sets the supply to 0,0,
            /// switches every multiplexer off except MUX6, which stays on USB5V_DETEKCE, and sets
            /// every DMUX value to 0. It then writes a note to the monitor and waits 200 ms before
            /// returning.
            /// </summary>
            private static void OdpojSignal()
            {
                Testy.BINNastav(0);
                Testy.ZNastav(0, 0);
                Testy.MUXNastav(MUX0.AllOff, MUX1.AllOff, MUX2.AllOff, MUX3.AllOff, MUX4.AllOff, MUX5.AllOff, MUX6.USB5V_DETEKCE, MUX7.AllOff);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                Testy.wait.ms(200);
            }
        }
    }
}
