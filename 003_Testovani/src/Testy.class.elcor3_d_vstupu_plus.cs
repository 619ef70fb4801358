/*
 * Runs the selected parameters of the grid's test table on the tester hardware and writes each
 * measured value back into that table. Parametry picks the rows, opens the tester and two USB
 * channels, and stores two source settings from KalibraceU0 and KalibraceU1 in shared static
 * fields. It then sends each parameter that has no value yet to a routine, and it closes the
 * tester in a finally block. Most routines follow the same order: source (ZNastav), routing
 * (MUXNastav, DMUXNastav), BINNastav, meter mode (MNastav), a delay and a read, then both MIN and
 * MAX are stored and OdpojSignal resets the rig. The calibration must run before the loop, because
 * the routines pass kalibU0 and kalibU1 to ZNastav.
 */
using System;
using System.Data;
using System.Linq;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_vstupu_plus
        {
            /// <summary>
            /// Result of KalibraceU0, which most routines pass as the first ZNastav argument.
            /// Because the field is static, it keeps the previous run's value until Parametry
            /// recalculates it, and it is 0 before the first calibration.
            /// </summary>
            static double kalibU0;
            /// <summary>
            /// Result of KalibraceU1, passed as the second ZNastav argument; IKL_U0_MIN and
            /// U_TP50_MIN use it.
            /// </summary>
            static double kalibU1;

            public static void Parametry()
            {
                // The cast is outside the try, so a DataSource that is not a DataTable throws
                // InvalidCastException without reaching Tester_Close.
                DataTable data = (DataTable)frm.grid.DataSource;
                try
                {
                    // vyber pouze testovanych parametru
                    DataRow[] radky = data.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""); 
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken; when
                    // it is hidden, the empty filter makes Select return every row. An empty
                    // selection returns before any hardware is opened, although the finally block
                    // still calls Tester_Close.
                    if (radky == null || radky.Length.Equals(0))
                        return;
                    // The tester and both USB channels are opened once per call, before
                    // calibration and before any parameter is measured.
                    Tester_Open("PPZ298", 10);

                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC1.Open_Desc("PPZ148C1", 38400);

                    // Calibration runs once per call, before any row is dispatched. KalibraceU1
                    // runs last and calls no OdpojSignal, so its routing, source (0, 5) and BIN 2
                    // stay active until the first routine changes them.
                    kalibU0 = KalibraceU0();
                    kalibU1 = KalibraceU1();

                    foreach (DataRow radek in radky)
                    {
                        string p = radek["PARAMETR"].ToString();
                        // A row is skipped when PARAMETR is empty or when Namereno already returns
                        // a value for it. A routine stores every name in its group at once; for
                        // example, UTP3_1_MIN also writes UTP3_1_MAX, UTP3_0_MIN and UTP3_0_MAX.
                        // When Namereno reports those stored values, this check keeps the group's
                        // later rows from repeating the measurement.
                        if (!String.IsNullOrEmpty(p) && String.IsNullOrEmpty(Namereno(p)))
                        {
                            frm.Blikej_gridem(p);
                            // Many labels share one routine, so the first row of a group in the
                            // selection triggers the measurement for the whole group. A new
                            // parameter needs a case here and must be written by its routine;
                            // otherwise its row never receives a value.
                            switch (p)
                            {
                                case "POLE":
                                case "POLE_D_VYR_C":
                                case "TESTER_VYR_C":
                                    Tester_identif();
                                    break;
                                case "VER_DPS":
                                    VER_DPS();
                                    break;
                                case "IKL_VCC_MIN":
                                case "IKL_VCC_MAX":
                                    IKL_VCC_MIN();
                                    break;
                                case "IKL_VCC_PWDN_ON_MIN":
                                case "IKL_VCC_PWDN_ON_MAX":
                                    IKL_VCC_PWDN_ON_MIN();
                                    break;
                                case "IKL_U0_MIN":
                                case "IKL_U0_MAX":
                                    IKL_U0_MIN();
                                    break;
                                case "U_TP20_MIN":
                                case "U_TP20_MAX":
                                    U_TP20_MIN();
                                    break;
                                case "U_TP9_MIN":
                                case "U_TP9_MAX":
                                    U_TP9_MIN();
                                    break;
                                case "U_TP6_OFF_MIN":
                                case "U_TP6_OFF_MAX":
                                case "U_TP38_OFF_MIN":
                                case "U_TP38_OFF_MAX":
                                case "U_TP6_ON_MIN":
                                case "U_TP6_ON_MAX":
                                case "U_TP38_ON_MIN":
                                case "U_TP38_ON_MAX":
                                case "U_TP14_OFF_MIN":
                                case "U_TP14_OFF_MAX":
                                case "U_TP68_OFF_MIN":
                                case "U_TP68_OFF_MAX":
                                case "U_TP14_ON_MIN":
                                case "U_TP14_ON_MAX":
                                case "U_TP68_ON_MIN":
                                case "U_TP68_ON_MAX":
                                    U_TP6_OFF_MIN();
                                    break;
                                case "U_TP50_MIN":
                                case "U_TP50_MAX":
                                case "U_TP47_MIN":
                                case "U_TP47_MAX":
                                case "U_TP48_MIN":
                                case "U_TP48_MAX":
                                case "U_TP32_MIN":
                                case "U_TP32_MAX":
                                    U_TP50_MIN();
                                    break;
                                case "RN6_A_MIN":
                                case "RN6_A_MAX":
                                    // RN6_A_MIN, UTP31_1_MIN and TP22_TP55 run only when
                                    // UserVER_DPS() returns an empty string. In any other case
                                    // their rows are left without a value, and UserVER_DPS is
                                    // called again for each remaining row of the group.
                                    if (UserVER_DPS() == "") RN6_A_MIN();
                                    break;
                                case "UTP3_1_MIN":
                                case "UTP3_1_MAX":
                                case "UTP3_0_MIN":
                                case "UTP3_0_MAX":
                                    UTP3_1_MIN();
                                    break;
                                case "UTP31_1_MIN":
                                case "UTP31_1_MAX":
                                case "UTP31_0_MIN":
                                case "UTP31_0_MAX":
                                    if (UserVER_DPS() == "") UTP31_1_MIN();
                                    break;
                                case "RX_VIKO_0_MIN":
                                case "RX_VIKO_0_MAX":
                                case "RX_VIKO_1_MIN":
                                case "RX_VIKO_1_MAX":
                                case "RX_VIKO2_0_MIN":
                                case "RX_VIKO2_0_MAX":
                                    RX_VIKO();
                                    break;

                                // The UTP56, UTP28, UTP5 and UTP8 groups all dispatch to the same
                                // routine, UTP56_ON_MIN.
                                case "UTP56_ON_MIN":
                                case "UTP56_ON_MAX":
                                case "UTP56_OFF_MIN":
                                case "UTP56_OFF_MAX":
                                case "UTP56_2_ON_MIN":
                                case "UTP56_2_ON_MAX":
                                    UTP56_ON_MIN();
                                    break;
                                case "UTP28_ON_MIN":
                                case "UTP28_ON_MAX":
                                case "UTP28_OFF_MIN":
                                case "UTP28_OFF_MAX":
                                case "UTP28_2_ON_MIN":
                                case "UTP28_2_ON_MAX":
                                    UTP56_ON_MIN();
                                    break;
                                case "UTP5_ON_MIN":
                                case "UTP5_ON_MAX":
                                case "UTP5_OFF_MIN":
                                case "UTP5_OFF_MAX":
                                case "UTP5_2_ON_MIN":
                                case "UTP5_2_ON_MAX":
                                    UTP56_ON_MIN();
                                    break;
                                case "UTP8_ON_MIN":
                                case "UTP8_ON_MAX":
                                case "UTP8_OFF_MIN":
                                case "UTP8_OFF_MAX":
                                case "UTP8_2_ON_MIN":
                                case "UTP8_2_ON_MAX":
                                    UTP56_ON_MIN();
                                    break;

                                case "UTP73_OFF_MIN":
                                case "UTP73_OFF_MAX":
                                case "UTP73_ON_MIN":
                                case "UTP73_ON_MAX":
                                case "UTP72_OFF_MIN":
                                case "UTP72_OFF_MAX":
                                case "UTP72_ON_MIN":
                                case "UTP72_ON_MAX":
                                case "UTP70_OFF_MIN":
                                case "UTP70_OFF_MAX":
                                case "UTP70_ON_MIN":
                                case "UTP70_ON_MAX":
                                case "UTP71_OFF_MIN":
                                case "UTP71_OFF_MAX":
                                case "UTP71_ON_MIN":
                                case "UTP71_ON_MAX":
                                    UTP73_OFF_MIN();
                                    break;
                                case "UTP45_OFF_MIN":
                                case "UTP45_OFF_MAX":
                                case "UTP45_ON_MIN":
                                case "UTP45_ON_MAX":
                                case "UTP44_OFF_MIN":
                                case "UTP44_OFF_MAX":
                                case "UTP44_ON_MIN":
                                case "UTP44_ON_MAX":
                                case "UTP43_OFF_MIN":
                                case "UTP43_OFF_MAX":
                                case "UTP43_ON_MIN":
                                case "UTP43_ON_MAX":
                                case "UTP29_OFF_MIN":
                                case "UTP29_OFF_MAX":
                                case "UTP29_ON_MIN":
                                case "UTP29_ON_MAX":
                                    UTP45_OFF_MIN();
                                    break;
                                case "T_U8_MIN":
                                case "T_U8_MAX":
                                case "T_U9_MIN":
                                case "T_U9_MAX":
                                    T_U8_MIN();
                                    break;
                                case "UTP27_1_MIN":
                                case "UTP27_1_MAX":
                                case "UTP27_0_MIN":
                                case "UTP27_0_MAX":
                                    UTP27_1_MIN();
                                    break;
                                case "UTP1_0_MIN":
                                case "UTP1_0_MAX":
                                case "UTP1_1_MIN":
                                case "UTP1_1_MAX":
                                    UTP1_0_MIN();
                                    break;
                                case "UTP35_0_MIN":
                                case "UTP35_0_MAX":
                                case "UTP35_1_MIN":
                                case "UTP35_1_MAX":
                                    UTP35_0_MIN();
                                    break;

                                case "RS485_TP2":
                                case "RS485_TP63":
                                case "TP36_TP63":
                                case "TP64_RS485":
                                    RS485_TP2();
                                    break;

                                case "TP57_RS485":
                                case "RS485_TP33":
                                case "RS485_TP55":
                                case "TP4_TP55":
                                    TP57_RS485();
                                    break;

                                case "TP22_TP55":
                                    if (UserVER_DPS() == "") TP22_TP55();
                                    break;

                                case "UTP74_D2_ON_MIN":
                                case "UTP74_D2_ON_MAX":
                                case "UTP74_D2_OFF_MIN":
                                case "UTP74_D2_OFF_MAX":
                                case "UTP74_D3_ON_MIN":
                                case "UTP74_D3_ON_MAX":
                                case "UTP74_D3_OFF_MIN":
                                case "UTP74_D3_OFF_MAX":
                                    UTP74_D2_ON_MIN();
                                    break;

                                case "DI12_NF_MIN":
                                case "DI12_NF_MAX":
                                case "DI22_NF_MIN":
                                case "DI22_NF_MAX":
                                case "DI32_NF_MIN":
                                case "DI32_NF_MAX":
                                case "DI42_NF_MIN":
                                case "DI42_NF_MAX":
                                    DI12_NF();
                                    break;
                                case "UTP16_1_MIN":
                                case "UTP16_1_MAX":
                                case "UTP16_0_MIN":
                                case "UTP16_0_MAX":
                                    UTP16_1();
                                    break;
                                case "UTP34_1_MIN":
                                case "UTP34_1_MAX":
                                case "UTP34_0_MIN":
                                case "UTP34_0_MAX":
                                    UTP34_1();
                                    break;
                                // Unrecognised names move straight to the next row; continue acts
                                // exactly like break here, because nothing follows the switch in
                                // the loop body.
                                default: continue;
                            }
                        }
                    }

                }
                finally
                {
                    // The finally block runs on every exit, including an exception thrown by a
                    // test routine in the middle of the loop, so Tester_Close is always reached
                    // once the try has been entered.
                    Tester_Close();
                }
            }

            #region PŘÍPOJENÍ SIGNÁLŮ
            /// <summary>
            /// Sets BINNastav to 0, every MUX to OTEVRENO, every DMUX channel to 0, the meter to
            /// MERIC_I_NAPETI and both ZNastav outputs to 0. Every test routine in this file ends
            /// with this call, so the next routine starts from this state. RN6_A_MIN depends on
            /// that, because it sets neither the source nor BIN.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                MUXNastav(MUX0.OTEVRENO, MUX1.OTEVRENO, MUX2.OTEVRENO, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.OTEVRENO, MUX7.OTEVRENO);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                ZNastav(0, 0);
            }
            #endregion

            #region KALIBRACE
            /// <summary>
            /// Sets the first ZNastav output to 3.3 on the route MUX3C0 with DMUX channel 3 = 7 and
            /// BIN 1, which is the same route and BIN that U_TP9_MIN later reads. After waiting 500
            /// ms it takes one MCti reading and passes 3.3, the reading and 0.1 to KalibraceU. That
            /// result becomes kalibU0 and replaces the fixed 3.3 in the tests.
            /// </summary>
            static double KalibraceU0()
            {
                double u = 0;
                MUXNastav(MUX0.OTEVRENO, MUX1.OTEVRENO, MUX2.OTEVRENO, MUX3.MUX3C0, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                ZNastav(3.3, 0);
                BINNastav(1);
                wait.ms(500);
                MCti(out u);
                u = KalibraceU(3.3, u, 0.1);
                return u;
            }

            /// <summary>
            /// Same procedure for the second ZNastav output at 5, routed through MUX0C0 with DMUX
            /// channel 0 = 6 and BIN 2. KalibraceU receives 5, the reading and 0.1, and its result
            /// becomes kalibU1.
            /// </summary>
            static double KalibraceU1()
            {
                double u = 0;
                MUXNastav(MUX0.MUX0C0, MUX1.OTEVRENO, MUX2.OTEVRENO, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                ZNastav(0, 5);
                BINNastav(2);
                wait.ms(500);
                MCti(out u);
                u = KalibraceU(5, u, 0.1);
                return u;
            }
            #endregion

            #region JEDNOTLIVÉ TESTY
            #region IKL_VCC START

            /// <summary>
            /// Measures current with only the first output powered at kalibU0 and with BIN 53,
            /// routed through MUX0C2/MUX4C2 and DMUX channels 0 = 2 and 4 = 3. After a fixed 3000
            /// ms delay, CekejNaInterval provides i, which is written under both IKL_VCC names. The
            /// other two IKL routines use the same routing.
            /// </summary>
            static void IKL_VCC_MIN()
            {
                string par = "IKL_VCC_MIN";
                double i = 0;

                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.MUX0C2, MUX1.OTEVRENO, MUX2.OTEVRENO, MUX3.OTEVRENO, MUX4.MUX4C2, MUX5.OTEVRENO, MUX6.OTEVRENO, MUX7.OTEVRENO);
                DMUXNastav(2, 0, 0, 0, 3, 0, 0, 0);
                BINNastav(53);        // BINáč do funkčního módu
                MNastav(MERVST.MERIC_I_PROUD, 0);
                wait.ms(3000);
                CekejNaInterval(par, out i, 3, 100, 3000, 500);      // poslední je timeout v ms
                frm.Uloz_do_table(par, i.ToString(), 2);             // jeden setin! jinak neprojde kvůli zakolísání proudu
                frm.Uloz_do_table("IKL_VCC_MAX", i.ToString(), 2);
                
                OdpojSignal();

            }

            /// <summary>
            /// Differs from IKL_VCC_MIN only in BIN 17 instead of 53, a 6000 ms delay, and 4000 in
            /// place of the 3000 passed to CekejNaInterval.
            /// </summary>
            static void IKL_VCC_PWDN_ON_MIN()
            {
                string par = "IKL_VCC_PWDN_ON_MIN";
                double i = 0;

                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.MUX0C2, MUX1.OTEVRENO, MUX2.OTEVRENO, MUX3.OTEVRENO, MUX4.MUX4C2, MUX5.OTEVRENO, MUX6.OTEVRENO, MUX7.OTEVRENO);
                DMUXNastav(2, 0, 0, 0, 3, 0, 0, 0);
                BINNastav(17);        // BINáč do funkčního módu
                MNastav(MERVST.MERIC_I_PROUD, 0);
                wait.ms(6000);
                CekejNaInterval(par, out i, 3, 100, 4000, 500);      // poslední je timeout v ms
                frm.Uloz_do_table(par, i.ToString(), 2);             // jeden setin! jinak neprojde kvůli zakolísání proudu
                frm.Uloz_do_table("IKL_VCC_PWDN_ON_MAX", i.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Powers both outputs (kalibU0, kalibU1), uses BIN 3, and uses meter mode
            /// MERIC_I_PROUD_U0 instead of MERIC_I_PROUD. The delay is 4000 ms, and CekejNaInterval
            /// receives 2500 where IKL_VCC_MIN passes 3000.
            /// </summary>
            static void IKL_U0_MIN()
            {
                string par = "IKL_U0_MIN";
                double i = 0;

                ZNastav(kalibU0, kalibU1);
                MUXNastav(MUX0.MUX0C2, MUX1.OTEVRENO, MUX2.OTEVRENO, MUX3.OTEVRENO, MUX4.MUX4C2, MUX5.OTEVRENO, MUX6.OTEVRENO, MUX7.OTEVRENO);
                DMUXNastav(2, 0, 0, 0, 3, 0, 0, 0);
                BINNastav(3);        // BINáč do funkčního módu
                MNastav(MERVST.MERIC_I_PROUD_U0, 0);
                wait.ms(4000);
                CekejNaInterval(par, out i, 3, 100, 2500, 500);         // poslední je timeout v ms
                frm.Uloz_do_table(par, i.ToString(), 2);             // jeden setin! jinak neprojde kvůli zakolísání proudu
                frm.Uloz_do_table("IKL_U0_MAX", i.ToString(), 2);

                OdpojSignal();

            }

            #endregion

            #region U_TP20 START

            /// <summary>
            /// Takes two voltage readings on the same MUX2C0 route with DMUX channel 2 = 4, first
            /// with BIN 33 and then with BIN 1. The second stage reissues identical MUX and DMUX
            /// settings, keeps the source, and also fills the U_TP20_OFF_MIN/MAX pair.
            /// </summary>
            static void U_TP20_MIN()
            {
                string par = "U_TP20_MIN";
                double u = 0;

                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.OTEVRENO, MUX1.OTEVRENO, MUX2.MUX2C0, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0);
                BINNastav(33);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                wait.ms(100);
                MCti(out u);
                // Each pair gets the same single MCti reading, taken after a 100 ms wait.
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP20_MAX", u.ToString(), 3);

                par = "U_TP20_OFF_MIN";
                MUXNastav(MUX0.OTEVRENO, MUX1.OTEVRENO, MUX2.MUX2C0, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0);
                BINNastav(1);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                wait.ms(100);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP20_OFF_MAX", u.ToString(), 3);
                
                OdpojSignal();
            }
            #endregion
            #region U_TP9 START

            /// <summary>
            /// Uses the route and BIN 1 that KalibraceU0 uses, now with kalibU0 as the first
            /// ZNastav output, and takes one voltage reading.
            /// </summary>
            static void U_TP9_MIN()
            {
                string par = "U_TP9_MIN";
                double u = 0;

                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.OTEVRENO, MUX1.OTEVRENO, MUX2.OTEVRENO, MUX3.MUX3C0, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
                BINNastav(1);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                wait.ms(100);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP9_MAX", u.ToString(), 3);
                
                OdpojSignal();
            }
            #endregion
            #region U_TP6 START

            /// <summary>
            /// Fills sixteen names with eight readings in four phases. With BIN 49 and a 1000 ms
            /// delay, TP6 and TP38 are selected by DMUX channels 2/6 set to 1/1 and then 2/5; BIN
            /// 33 repeats that pair. Next, MUX0C2 with DMUX channel 0 = 7 reads TP14 and TP68
            /// (channel 2 at 6 or 7) under BIN 49. Finally, MUX0C1 with BIN 33 reads both again.
            /// </summary>
            static void U_TP6_OFF_MIN()
            {
                string par = "U_TP6_OFF_MIN";
                double u = 0;

                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.OTEVRENO, MUX1.OTEVRENO, MUX2.MUX2C0, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0);
                BINNastav(49);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                wait.ms(1000);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP6_OFF_MAX", u.ToString(), 3);


                par = "U_TP38_OFF_MIN";
                // Only DMUX changes, and MCti reads straight after the switch with no delay.
                DMUXNastav(0, 0, 2, 0, 0, 0, 5, 0);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP38_OFF_MAX", u.ToString(), 3);


                par = "U_TP6_ON_MIN";
                DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0);
                // The BIN change from 49 to 33 switches to the ON readings, which are taken 100 ms
                // later.
                BINNastav(33);
                wait.ms(100);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP6_ON_MAX", u.ToString(), 3);

                par = "U_TP38_ON_MIN";
                DMUXNastav(0, 0, 2, 0, 0, 0, 5, 0);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP38_ON_MAX", u.ToString(), 3);

                par = "U_TP14_OFF_MIN";
                // ZNastav is reissued with the same kalibU0 value set at the start of the method.
                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.MUX0C2, MUX1.OTEVRENO, MUX2.MUX2C0, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(7, 0, 6, 0, 0, 0, 5, 0);
                BINNastav(49);
                wait.ms(100);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP14_OFF_MAX", u.ToString(), 3);

                par = "U_TP68_OFF_MIN";

                MUXNastav(MUX0.MUX0C2, MUX1.OTEVRENO, MUX2.MUX2C0, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(7, 0, 7, 0, 0, 0, 5, 0);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP68_OFF_MAX", u.ToString(), 3);

                par = "U_TP14_ON_MIN";
                // The first ON phase waits 100 ms after BINNastav(33), but this phase reads
                // immediately after the MUX0, BIN and DMUX changes, and so does the TP68 reading
                // below.
                MUXNastav(MUX0.MUX0C1, MUX1.OTEVRENO, MUX2.MUX2C0, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                BINNastav(33);
                DMUXNastav(7, 0, 6, 0, 0, 0, 5, 0);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP14_ON_MAX", u.ToString(), 3);

                par = "U_TP68_ON_MIN";
                DMUXNastav(7, 0, 7, 0, 0, 0, 5, 0);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP68_ON_MAX", u.ToString(), 3);


                OdpojSignal();
            }
            #endregion
            #region U_TP50 START

            /// <summary>
            /// Powers only the second output (kalibU1) with BIN 2 and routes through MUX4C3. It
            /// then steps DMUX channel 4 through 4, 5, 6 and 7 for TP50, TP47, TP48 and TP32,
            /// waiting 100 ms before each read.
            /// </summary>
            static void U_TP50_MIN()
            {
                string par = "U_TP50_MIN";
                double u = 0;

                ZNastav(0, kalibU1);
                MUXNastav(MUX0.OTEVRENO, MUX1.OTEVRENO, MUX2.OTEVRENO, MUX3.OTEVRENO, MUX4.MUX4C3, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(0, 0, 0, 0, 4, 0, 0, 0);
                BINNastav(2);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                wait.ms(100);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP50_MAX", u.ToString(), 3);


                par = "U_TP47_MIN";
                // Only the TP47 step also sets DMUX channel 6 to 6; the next DMUXNastav call sets
                // it back to 0.
                DMUXNastav(0, 0, 0, 0, 5, 0, 6, 0);
                wait.ms(100);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP47_MAX", u.ToString(), 3);

                par = "U_TP48_MIN";
                DMUXNastav(0, 0, 0, 0, 6, 0, 0, 0);
                wait.ms(100);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP48_MAX", u.ToString(), 3);

                par = "U_TP32_MIN";
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);
                wait.ms(100);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("U_TP32_MAX", u.ToString(), 3);


                OdpojSignal();
            }
            #endregion
            #region RN6_A START

            /// <summary>
            /// Reads resistance (MERIC_ODPOR) on MUX3C2 with DMUX channels 3 = 6 and 6 = 7. Because
            /// it calls neither ZNastav nor BINNastav, it runs with whatever source and BIN were
            /// left before it. That is 0 and 0 after a routine ending in OdpojSignal, or (0, 5) and
            /// BIN 2 directly after KalibraceU1.
            /// </summary>
            static void RN6_A_MIN()
            {
                string par = "RN6_A_MIN";
                double i = 0;

                MUXNastav(MUX0.OTEVRENO, MUX1.OTEVRENO, MUX2.OTEVRENO, MUX3.MUX3C2, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(0, 0, 0, 6, 0, 0, 7, 0);
                MNastav(MERVST.MERIC_ODPOR, 0);
                wait.ms(100);
                MCti(out i);
                frm.Uloz_do_table(par, i.ToString(), 3);
                frm.Uloz_do_table("RN6_A_MAX", i.ToString(), 3);
                OdpojSignal();


            }
            #endregion
            #region UTP3X START

            /// <summary>
            /// Uses one DMUX setting (channels 0 = 2, 1 = 5, 6 = 3) and BIN 33 for two readings.
            /// The _1 value is read with MUX0C2, and the _0 value is read after MUX0 moves to
            /// MUX0C1 and a 1000 ms wait.
            /// </summary>
            static void UTP3_1_MIN()
            {
                string par = "UTP3_1_MIN";
                double u = 0;

                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.MUX0C2, MUX1.MUX1C2, MUX2.OTEVRENO, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(2, 5, 0, 0, 0, 0, 3, 0);
                BINNastav(33);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                wait.ms(100);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("UTP3_1_MAX", u.ToString(), 3);
                par = "UTP3_0_MIN";


                // Only MUX0 moves, from MUX0C2 to MUX0C1; DMUX and BIN keep the values set above.
                MUXNastav(MUX0.MUX0C1, MUX1.MUX1C2, MUX2.OTEVRENO, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                wait.ms(1000);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("UTP3_0_MAX", u.ToString(), 3);


                OdpojSignal();
            }
            #endregion
            #region UTP31 START

            /// <summary>
            /// Follows the same sequence as UTP3_1_MIN but with DMUX channel 1 set to 6. In the _0
            /// phase it reissues the same DMUX setting and reads straight after the MUX0 switch,
            /// without the 1000 ms wait that UTP3_1_MIN uses.
            /// </summary>
            static void UTP31_1_MIN()
            {
                string par = "UTP31_1_MIN";
                double u = 0;
                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.MUX0C2, MUX1.MUX1C2, MUX2.OTEVRENO, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(2, 6, 0, 0, 0, 0, 3, 0);
                BINNastav(33);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                wait.ms(100);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("UTP31_1_MAX", u.ToString(), 3);

                par = "UTP31_0_MIN";
                MUXNastav(MUX0.MUX0C1, MUX1.MUX1C2, MUX2.OTEVRENO, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(2, 6, 0, 0, 0, 0, 3, 0);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("UTP31_0_MAX", u.ToString(), 3);

                OdpojSignal();
            }
            #endregion
            #region RX_VIKO START

            /// <summary>
            /// Takes two readings on MUX2C0 with DMUX channels 2 = 5 and 6 = 2. BIN 33 gives the _0
            /// pair and BIN 97 gives the _1 pair, each read 100 ms after the BIN change.
            /// </summary>
            static void RX_VIKO()
            {
                string par = "RX_VIKO_0_MIN";
                double u = 0;
                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.OTEVRENO, MUX1.OTEVRENO, MUX2.MUX2C0, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(0, 0, 5, 0, 0, 0, 2, 0);
                BINNastav(33);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                wait.ms(100);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("RX_VIKO_0_MAX", u.ToString(), 3);

                par = "RX_VIKO_1_MIN";
                // Only BIN changes here; the source, routing and meter mode stay as set for the _0
                // reading.
                BINNastav(97);
                wait.ms(100);
                MCti(out u);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("RX_VIKO_1_MAX", u.ToString(), 3);

                OdpojSignal();
            }
            #endregion
            #endregion

        }
    }
}
