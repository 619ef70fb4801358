/*
 * Runs the selected test rows for a second board type. Before the loop, it writes registry data
 * for USB, opens the tester and only the usbC1 channel, powers the board through ZapniNapajeniHIE,
 * and resets the modA and provedenNaprogramujHie4 flags. Each row then goes to a routine by its
 * parameter name, and the tester is closed in finally.
 */
using System;
using System.Linq;
using RWREG;
using System.Windows.Forms;
using System.Data;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class HIE04
        {
            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                try
                {

                    // With the TESTUJ column hidden, the empty filter selects every row. If
                    // nothing is selected, the method returns before any hardware is opened.
                    System.Data.DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dr == null || dr.Length.Equals(0))
                        return;

                    //---- Zápis dat do REG pro USB -
                    RWReg.WriteRegUsb();

                    //----------------------------Otevreni tester---------------------
                    Tester_Open("PPZ154", 10);
                    // usbC0 is not opened in this method.
                    usbC1.Open_Desc("PPZ148C1", 38400);
                
                    // Power is switched on once, before the loop, so every routine starts with the
                    // board powered.
                    ZapniNapajeniHIE();

                    // These flags are reset at the start of every run, so values left from an
                    // earlier run do not carry over.
                    modA = true;
                    provedenNaprogramujHie4 = false;
                    foreach (DataRow dRow in dr)
                    {

                        string parametr = dRow["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr)))
                            continue;

                        frm.Blikej_gridem(parametr);
                        switch (parametr)
                        {
                            //// nejprve kontrolní rutiny
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "COM428 TxD":
                            case "COM428 RxD":
                                COM428_4();
                                break;
                            case "COM928 TxD":
                            case "COM928 RxD":
                                COM928_4();
                                break;
                            case "IKL+_A":
                                IKL_plus_4_A();
                                break;
                            case "IKL+":
                                IKL_plus_4();
                                break;

                        }

                    }

                }
                finally
                {
                    // No flags are cleared here. They are reset only at the start of the next run.
                    Tester_Close();
                }

            }

            static void ZapniNapajeniHIE()
            {
                MUXNastav(MUX0.M_MUX0_R_0, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_COM42, MUX3.M_MUX3_UREFR1, MUX4.M_MUX4_COM42, MUX5.M_MUX5_COM413_COM91, MUX6.M_MUX6_TAUXEXT0, MUX7.M_MUX7_TAUXEXT1);
                DMUXNastav(DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_7, DMUX_RLY_7, DMUX_RLY_0, DMUX_RLY_0);

                MNastav(MERVST.M_ST_DUTRE, 0);
                // ReastartHIE returns to this same ZNastav(5, 0) setting.
                ZNastav(5, 0);
            }

            /// <summary>
            /// Sets the supply to ZNastav(0, 0), waits 1000 ms, and then restores ZNastav(5, 0).
            /// The routing set by ZapniNapajeniHIE stays as it was.
            /// </summary>
            static void ReastartHIE()
            {
                ZNastav(0, 0);
                wait.ms(1000);
                ZNastav(5, 0);
            }
        }
    }
}
