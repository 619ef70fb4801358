/*
 * Runs the selected PSM limiter tests from the grid's table. It picks the rows to test, opens the
 * tester, and for each row with no measured value yet calls the routine that matches its PARAMETR
 * name. The tester is closed in a finally block. Several names share one routine, so any name of a
 * group runs that group's routine. OdpojSignal puts the rig back at rest: source at zero, BIN at
 * 0, every MUX channel at its e value and every DMUX selector at 0.
 */
using System;
using System.IO.Ports;
using System.Data;

using Tester;
using Ciselniky;

namespace Testovani
{
    //************************ část společné do testovací aplikace  *****************
    // !!!pokud se cokoliv ukládá do databáze musí být '# W dwu radcich'

    static partial class Testy
    {
        #region ---------------PSM------------------
        public static partial class PSM_d_omezovace
        {
            #region Parametry
            /// <summary>
            /// #Parametry
            /// </summary>
            public static void Parametry()
            {
                // The grid must be bound to a DataTable; the cast fails for any other source type.
                DataTable t = (DataTable)frm.grid.DataSource;
                try
                {
                    #region testy_na_provedeni
                    // When the TESTUJ column is hidden, the filter is an empty string, which
                    // DataTable.Select treats as no filter, so every row is tested. When the
                    // column is visible, only rows with TESTUJ = 1 are tested.
                    DataRow[] testy_na_provedeni = t.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Select returns an empty array rather than null when nothing matches, so the
                    // Length check is the one that ends the run here.
                    if ((testy_na_provedeni == null) || (testy_na_provedeni.Length.Equals(0))) return;

                    //otevřít i tester
                    Tester_Open(GetPPZ(t.Select("PARAMETR = 'PPZ'"), "PPZ326"), 10);

            
                    // Rows are handled in the order Select returns them, and each row is handled
                    // once.
                    foreach (DataRow dr in testy_na_provedeni)
                    {
                        //test provedl?
                        string parametr = dr["PARAMETR"].ToString();
                        // A row is skipped when its PARAMETR is blank or Namereno already returns
                        // a non-empty value for it, so a parameter that has a value is not
                        // measured again.
                        if (string.IsNullOrEmpty(parametr) || (!string.IsNullOrEmpty(Namereno(parametr))))
                        {
                            continue;
                        }
  

                        //zablikání řádku v tabulce
                        frm.Blikej_gridem(parametr);

                        #endregion


                        // The MIN and MAX names of one quantity reach the same routine. A name
                        // with no matching case leaves the switch without any measurement.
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

                            case "UZ1_TP9_11_TP6Z_TP7Z_MIN":
                            case "UZ1_TP9_11_TP6Z_TP7Z_MAX":
                                UZ1_TP9_11_TP6Z_TP7Z_MIN();
                                break;

                            case "KALIBZ_16V8":
                                KALIBZ_16V8();
                                break;

                            case "UD1_TP9_11_TP7Z_ON_MIN":
                            case "UD1_TP9_11_TP7Z_ON_MAX":
                            case "UD1_TP9_11_TP7Z_OFF_MIN":
                            case "UD1_TP9_11_TP7Z_OFF_MAX":
                                UD1_TP9_11_TP7Z_ON_MIN();
                                break;

                            case "UD2_TP9_11_TP6Z_ON_MIN":
                            case "UD2_TP9_11_TP6Z_ON_MAX":
                            case "UD2_TP9_11_TP6Z_OFF_MIN":
                            case "UD2_TP9_11_TP6Z_OFF_MAX":
                                UD2_TP9_11_TP6Z_ON_MIN();
                                break;

                            case "KALIBZ_10V":
                                KALIBZ_10V();
                                break;

                            case "IVST_TP8Z_MIN":
                            case "IVST_TP8Z_MAX":
                            case "U_TP1_4_TP8Z_MIN":
                            case "U_TP1_4_TP8Z_MAX":
                            case "U_TP4_9_TP8Z_MIN":
                            case "U_TP4_9_TP8Z_MAX":
                                IVST_TP8Z_MIN();
                                break;

                            case "KALIBZ_5V2":
                                KALIBZ_5V2();
                                break;

                            case "U_TP12_11_MIN":
                            case "U_TP12_11_MAX":
                                U_TP12_11_MIN();
                                break;

                            case "PS_M_A_KALIBZ1P_12V":
                            case "PS_M_A_Iklid_MIN":
                            case "PS_M_A_Iklid_MAX":
                            case "PS_M_A_U_TP7_MIN":
                            case "PS_M_A_U_TP7_MAX":
                            case "PS_M_A_U_LED_MIN":
                            case "PS_M_A_U_LED_MAX":
                            case "PS_M_A_U_OUT_MIN":
                            case "PS_M_A_U_OUT_MAX":
                                PS_M_A_KALIBZ1P_12V();
                                break;

                        }
                    }


                }
                finally
                {
                    // Runs on every exit from the try block, including the early return and an
                    // exception thrown by a measuring routine.
                    Tester_Close();
                }
            }
            #endregion

            #region OdpojSignal
            private static void OdpojSignal()
            {

                 
                // The source is set to zero first and given 300 ms before BIN, MUX and DMUX are
                // reset. The last 200 ms pause follows the monitor message, before control returns
                // to the caller.
                ZNastav(0, 0);
                wait.ms(300);
                BINNastav(0);
                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.e, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);


                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }
            #endregion

        }


        #endregion


    }




}
