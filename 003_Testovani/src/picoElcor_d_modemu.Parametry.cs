/*
 * Dispatches the parameters of another board type. It walks the grid rows selected by TESTUJ in
 * order and maps each parameter name not yet measured to one helper method. The tester and the
 * usbC0 port are opened before the loop, and the finally block clears Syshalt and closes the
 * tester.
 */
using System;
using System.Linq;
using System.Data;

using System.Windows.Forms;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class picoElcor_d_modemu
        {
            /// <summary>
            /// Follows the same flow as picoElcor_d_komunikace.Parametry. It differs in the
            /// identifier passed to Tester_Open, in the parameter names handled, and in the Syshalt
            /// reset.
            /// </summary>
            public static void Parametry()
            {
                DataTable table;
                DataRow[] rows;

                // The cast comes before the try block, so if it throws, Syshalt is not cleared and
                // Tester_Close is not called.
                table = (DataTable)frm.grid.DataSource;

                try
                {
                    rows = table.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");

                    // Nothing selected means a return before anything is opened; the finally block
                    // still clears Syshalt and calls Tester_Close.
                    if (rows == null || rows.Length.Equals(0)) return;

                    Tester_Open("PPZ219", 10);
                    usbC0.Open_Desc("PPZ148C0", 115200);

                    foreach (DataRow rx in rows)
                    {
                        string par = rx["PARAMETR"].ToString();
                        // Rows that have no name, or that Namereno already reports as filled, are
                        // skipped. This lets one helper call serve all rows of its group.
                        if ((string.IsNullOrEmpty(par)) ||
                            (!string.IsNullOrEmpty(Namereno(par))))   // název testu už je naplněný
                            continue;

                        frm.Blikej_gridem(par);
                        // Each helper covers a group of rows; for example, U_I_LIM serves eleven
                        // names from UMP1_MIN to dUMP1_MP4. A name with no case here is passed
                        // over and nothing is measured.
                        switch (par)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif();
                                break;
                            case "VER_DPS": VER_DPS(); 
                                break;
                            case "IKL_OFF_MIN":
                            case "IKL_OFF_MAX":
                                IKL_OFF();
                                break;    
                            // PROG_MODEM and IMEI both run PROG_MODEM, so whichever of the two
                            // rows comes first triggers it.
                            case "PROG_MODEM":
                            case "IMEI":
                                    PROG_MODEM();
                                break;
                            case "VER_SW_MODEM": VER_SW_MODEM();                                
                                break;
                            case "IVST_1.8_MIN":
                            case "IVST_1.8_MAX":
                            case "IVST_3.7_MIN":
                            case "IVST_3.7_MAX":
                                IVST();
                                break;
                            case "UNAP38_1.8_MIN":
                            case "UNAP38_1.8_MAX":
                            case "UNAP38_3.7_MIN":
                            case "UNAP38_3.7_MAX":
                                UNAP38();
                                break;
                            case "UNAP38_3.6_ON_MIN":
                            case "UNAP38_3.6_ON_MAX":
                            case "UNAP38_3.6_OFF":
                                UNAP38_ON_OFF();
                                break;
                            case "UMP1_MIN":
                            case "UMP1_MAX":
                            case "I_LIM_MIN":
                            case "I_LIM_MAX":
                            case "UMP28_ILIM_MIN":
                            case "UMP28_ILIM_MAX":
                            case "UMP3_ILIM_MIN":
                            case "UMP3_ILIM_MAX":
                            case "UMP4_ILIM_MIN":
                            case "UMP4_ILIM_MAX":
                            case "dUMP1_MP4": U_I_LIM();
                                break;
                            case "IVST_2_MIN":
                            case "IVST_2_MAX":
                            case "UNAP38_2_MIN":
                            case "UNAP38_2_MAX":
                            case "IVST_3.6_MIN":
                            case "IVST_3.6_MAX":
                            case "UNAP38_3.6_MIN":
                            case "UNAP38_3.6_MAX": IVST1();
                                break;
                            case "UNAP38_3":
                            case "UNAP38_4":
                            case "UNAP38_01":
                            case "IVST_K1_MIN":
                            case "IVST_K1_MAX": UNAP_38_1();
                                break;
                            case "UNAP38_3_2":
                            case "UNAP38_4_2":
                            case "UNAP38_01_2":
                            case "IVST_K2_MIN":
                            case "IVST_K2_MAX": UNAP_38_2();
                                break;
                            case "dU_2.5_MIN":
                            case "dU_2.5_MAX":
                            case "dU_3.7_MIN":
                            case "dU_3.7_MAX": dU();
                                break;
                            case "U_MP19_MIN":
                            case "U_MP19_MAX": U_MP19();
                                break;
                            case "R_KONT": R_KONT();
                                break;
                            case "SIM_VCC_MIN":
                            case "SIM_VCC_MAX": SIM_VCC();
                                break;
                            case "MODEM_RXTX_4800":
                            case "MODEM_RXTX_38400": MODEM_RXTX();
                                break;
                            case "IVST_3.3_RUN_MIN":
                            case "IVST_3.3_RUN_MAX": 
                            case "IVST_3.3_SLEEP_MIN":
                            case "IVST_3.3_SLEEP_MAX": IVST2();
                                break;     
                        }
                    }
                }
                finally
                {
                    // Syshalt is cleared before Tester_Close, so it is reset even if an exception
                    // came from the loop or the close itself throws.
                    Syshalt = false;
                    Tester_Close();
                }
            }
        }
    }
}
