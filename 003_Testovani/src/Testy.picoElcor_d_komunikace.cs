/*
 * Runs the board checks named in the rows of the form's grid table. These are measurement and
 * serial communication checks. Parametry picks the rows to test, opens the tester and the usbC0
 * port, and for each parameter not yet measured calls one helper. That helper sets up the tester
 * with BINNastav, DMUXNastav, MUXNastav, MNastav and ZNastav, waits, reads, and writes its results
 * back through frm.Uloz_do_table. Most helpers fill a whole group of MIN/MAX rows in one call, so
 * later rows of that group find a value already stored and are skipped. These settings are global
 * tester state, so a setting a helper does not make stays as the previous helper left it; for
 * example, the communication checks never call MNastav.
 */
using System;
using System.Linq;
using System.Data;

using Tester;
using System.Windows.Forms;

namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// Holds the parameter dispatcher and its helpers; within this class only the switch in
        /// Parametry calls the helpers.
        /// </summary>
        public static class picoElcor_d_komunikace
        {
            /// <summary>
            /// Expects frm.grid.DataSource to be a DataTable with PARAMETR and TESTUJ columns.
            /// </summary>
            public static void Parametry()
            {

                DataTable table;
                DataRow[] rows;

                // The cast comes before the try block, so if it throws, the finally block and
                // Tester_Close are not reached.
                table = (DataTable)frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken; when
                    // it is hidden, the filter expression is empty and TESTUJ is not consulted.
                    rows = table.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");

                    // Nothing selected means an early return before the tester or port is opened;
                    // the finally block still calls Tester_Close on this path.
                    if (rows == null || rows.Length.Equals(0)) return;

                    // The tester and the usbC0 port are opened once here and shared by every
                    // helper called from the loop.
                    Tester_Open("PPZ229", 10);
                    usbC0.Open_Desc("PPZ148C0", 115200);

                    foreach (DataRow rx in rows)
                    {
                        string par = rx["PARAMETR"].ToString();
                        // Rows with no parameter name, or with a value Namereno already reports,
                        // are skipped. Group helpers write every row of their group at once, so
                        // this check keeps a helper from running again for the sibling rows it
                        // already filled.
                        if ((string.IsNullOrEmpty(par)) ||
                            (!string.IsNullOrEmpty(Namereno(par))))   // název testu už je naplněný
                            continue;

                        // Highlights the current parameter in the grid before its measurement
                        // starts.
                        frm.Blikej_gridem(par);
                        // Several names map to one helper; a name with no case here is passed over
                        // and nothing is measured for it.
                        switch (par)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            // POLE, POLE_D_VYR_C and TESTER_VYR_C all run Tester_identif, which
                            // the picoElcor_d_modemu dispatcher calls for the same three names.
                            case "TESTER_VYR_C": Tester_identif();
                                break;
                            case "VER_DPS": VER_DPS();
                                break;
                            case "IKL28_MIN":
                            case "IKL28_MAX":
                                IKL28();
                                break;
                            case "U_ZAP_MOD_OFF_MIN":
                            case "U_ZAP_MOD_OFF_MAX":
                            case "U_ZAP_MOD_ON_MIN":
                            case "U_ZAP_MOD_ON_MAX":
                            case "R9_R30_MIN":
                            case "R9_R30_MAX":
                                U_ZAP_MOD_R9_R30();
                                break;
                            case "I_1W_MIN":
                            case "I_1W_MAX":
                            case "U_1W_MIN":
                            case "U_1W_MAX":
                                I_U_1W();
                                break;
                            case "R12_MIN":
                            case "R12_MAX":
                                R12();
                                break;
                            case "R14_MIN":
                            case "R14_MAX":
                                R14();
                                break;
                            case "R13_MIN":
                            case "R13_MAX":
                            case "R11_MIN":
                            case "R11_MAX":
                                R13_11();
                                break;
                            case "R18_MIN":
                            case "R18_MAX":
                            case "R19_MIN":
                            case "R19_MAX":
                                R18_19();
                                break;
                            case "RXD_MOD_SERVICE->TXD":
                                RXD_MOD_SERVICE_TXD();
                                break;
                            case "RXD_MOD_SERVICE->TXD_RXD_MOD":
                                RXD_MOD_SERVICE_TXD_RXD_MOD();
                                break;
                            case "TXD_MOD->TXD":
                                TXD_MOD_TXD();
                                break;
                            case "RXD_MOD->TXD_RXD_MOD":
                                RXD_MOD_TXD_RXD_MOD();
                                break;
                            case "U_J50_OFF_MIN":
                            case "U_J50_OFF_MAX":
                            case "U_J50_ON_MIN":
                            case "U_J50_ON_MAX":
                            case "T_J50_MIN":
                            case "T_J50_MAX":
                                U_T_J50();
                                break;
                            case "U_J52_OFF_MIN":
                            case "U_J52_OFF_MAX":
                            case "U_J52_ON_MIN":
                            case "U_J52_ON_MAX":
                            case "T_J52_MIN":
                            case "T_J52_MAX":
                                U_T_J52();
                                break;
                        }
                    }

                }
                finally
                {
                    // Runs on every exit from the try block, including the early return and any
                    // exception thrown by a helper.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Measures one averaged current with the first ZNastav output at 2.8 and writes that
            /// single figure to both IKL28_MIN and IKL28_MAX.
            /// </summary>
            static void IKL28()
            {
                string test = "IKL28_MIN";
                double Ax = 0;

                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);     //povolen jen D4
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.MOD, MUX4.DISABLE, MUX5.DISABLE, MUX6.DISABLE, MUX7.DISABLE);
                MNastav(MERVST.MOD_Iprumer_1uA, 0);
                ZNastav(2.8, 0);//POZOR na CAN1=port3
                // The settle time here is 2000 ms, twenty times the 100 ms the other helpers use
                // before reading.
                wait.ms(2000);
                CekejNaIntervalPrumerMin(test, out Ax, 3, 100, 5000, 300);  //na T1
                frm.Uloz_do_table(test, Ax.ToString(), 3);
                frm.Uloz_do_table("IKL28_MAX", Ax.ToString(), 3);
            }
            /// <summary>
            /// Takes three readings in order: the module voltage with MUX4 on DIO_DIR, the same
            /// voltage with MUX4 on DIO_38, and a current taken after calibration for the R9_R30
            /// pair. Each reading goes to both its MIN and its MAX row.
            /// </summary>
            static void U_ZAP_MOD_R9_R30()
            {
                string test = "U_ZAP_MOD_OFF_MIN";
                double Ax = 0;
                double koef = 0;
                int wait_T = 100;

                // All DMUX channels are off, and the module is routed through MUX2.MOD to the
                // meter in MOD_U.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);     //všechny kanály DISABLE
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.MOD, MUX3.DISABLE, MUX4.DIO_DIR, MUX5.DIO_35, MUX6.M, MUX7.DISABLE);
                MNastav(MERVST.MOD_U, 0);
                ZNastav(2.8, 0);//POZOR na CAN1=port3
                wait.ms(wait_T);
                CekejNaIntervalPrumerMin(test, out Ax, 3, 100, 3000, 300);
                frm.Uloz_do_table(test, Ax.ToString(), 3);
                frm.Uloz_do_table("U_ZAP_MOD_OFF_MAX", Ax.ToString(), 3);

                test = "U_ZAP_MOD_ON_MIN";
                // Only MUX4 changes from the previous stage. The meter is still in MOD_U from the
                // earlier MNastav call, so this reading depends on that call having come first.
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.MOD, MUX3.DISABLE, MUX4.DIO_38, MUX5.DIO_35, MUX6.M, MUX7.DISABLE);
                wait.ms(wait_T);
                CekejNaIntervalPrumerMin(test, out Ax, 3, 100, 3000, 300);
                frm.Uloz_do_table(test, Ax.ToString(), 3);
                frm.Uloz_do_table("U_ZAP_MOD_ON_MAX", Ax.ToString(), 3);

                test = "R9_R30_MIN";
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.ARP, MUX4.DIO_DIR, MUX5.DISABLE, MUX6.M, MUX7.DISABLE);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);     //všechny kanály DISABLE
                // The R9_R30 stage calibrates the second ZNastav output. It requests 4.84, reads
                // the actual value into Ax, and KalibraceU turns the nominal value and that
                // reading into the setting written back by ZNastav. The first ZNastav argument is
                // 0 from here on, instead of the 2.8 used above.
                BINNastav(2);
                ZNastav(0, 4.84);
                wait.ms(wait_T);
                MCti(out Ax);
                koef = KalibraceU(4.84, Ax, 0.1);
                ZNastav(0, koef);
                // The routing is switched to ARP_ON and I_MAX, with Ux1 enabled and the meter set
                // to current range 7, only after the corrected setting is in place.
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.ARP_ON, MUX4.DIO_DIR, MUX5.I_MAX, MUX6.DISABLE, MUX7.DISABLE);
                DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);     //povolen jen Ux1
                MNastav(MERVST.MOD_I_1mAu10mA, 7);  //100_OHMu200_OHM
                wait.ms(wait_T);
                // The averaged reading is multiplied by 1e12 before it is stored in both R9_R30
                // rows.
                CtiPrumer(out Ax, 100, 300);
                Ax = Ax * 1e12;
                frm.Uloz_do_table(test, Ax.ToString(), 3);
                frm.Uloz_do_table("R9_R30_MAX", Ax.ToString(), 3);
            }
            /// <summary>
            /// Takes a current and then a voltage on the same DMUX and MUX routing after
            /// BINNastav(4). Between the two readings only the meter mode and the second ZNastav
            /// argument change, from 1 to 12.
            /// </summary>
            static void I_U_1W()
            {
                string test = "I_1W_MIN";
                double Ax = 0;
                int wait_T = 100;

                BINNastav(4);   // spuštěn režim 1-Wire (cti UNAP, IRTSI)
                DMUXNastav(0, 0, 0, 0, 4, 0, 0, 0);     //povolen jen Ux2

                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.DISABLE, MUX4.ARP, MUX5.DISABLE, MUX6.M, MUX7.DISABLE);
                MNastav(MERVST.MOD_I_1A, 0);
                ZNastav(0, 1);//POZOR na CAN1=port3
                wait.ms(wait_T);

                CekejNaIntervalPrumerMin(test, out Ax, 3, 100, 3000, 300);

                frm.Uloz_do_table(test, Ax.ToString(), 3);
                frm.Uloz_do_table("I_1W_MAX", Ax.ToString(), 3);

                test = "U_1W_MIN";
                // MUX is left as set above, so the voltage is taken on the same path as the
                // current.
                MNastav(MERVST.MOD_U, 0);

                ZNastav(0, 12);
                wait.ms(wait_T);
                CekejNaIntervalPrumerMin(test, out Ax, 3, 100, 3000, 300);

                frm.Uloz_do_table(test, Ax.ToString(), 3);
                frm.Uloz_do_table("U_1W_MAX", Ax.ToString(), 3);
            }
            /// <summary>
            /// Divides a voltage change by a current change between two operating points. The first
            /// point is the calibrated 2.8 configuration; the second comes after rerouting with
            /// BINNastav(1). For example, Ax1 = 2.80, Ax2 = 2.60, ma1 = 0.001 and ma2 = 0.003 give
            /// (2.80 - 2.60) / (0.003 - 0.001) = 100.
            /// </summary>
            static void R12()
            {
                string test = "R12_MIN";

                double Ax = 0;
                double koef = 0;
                double Ax1 = 0, Ax2 = 0, ma1 = 0, ma2 = 0, DYTest = 0;
                int wait_T = 100;

                BINNastav(0);    // nema vliv na nic. normální režim.

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2); //povolen jen video_pwr  ... na AU

                //---zjištění kalibrace   
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.DISABLE, MUX4.DISABLE, MUX5.DISABLE, MUX6.M, MUX7.DIO_36);
                MNastav(MERVST.MOD_U, 0);
                ZNastav(2.8, 0);//POZOR na CAN1=port3
                wait.ms(wait_T);
                MCti(out Ax);
                // KalibraceU gets the nominal 2.8 and the measured Ax, and its result replaces the
                // first ZNastav setting. Ax1 and ma1 are then read with that corrected setting.
                koef = KalibraceU(2.8, Ax);
                ZNastav(koef, 0);

                //---měření napětí na OUT_AU
                wait.ms(wait_T);
                MCti(out Ax1);
                MNastav(MERVST.MOD_Iprumer_1uA, 0);
                wait.ms(wait_T);
                MCti(out ma1);

                // The second point changes DMUX, MUX and BIN while the meter is still in current
                // mode. So ma2 is read first, and the meter goes back to MOD_U only for Ax2.
                DMUXNastav(0, 0, 0, 0, 0, 2, 0, 0);
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.DISABLE, MUX4.DISABLE, MUX5.DIO_35, MUX6.M, MUX7.DISABLE);
                BINNastav(1);
                wait.ms(wait_T);
                MCti(out ma2);

                MNastav(MERVST.MOD_U, 0);
                wait.ms(wait_T);
                MCti(out Ax2);

                // Equal currents make the double division yield Infinity or NaN, and that text is
                // what gets stored.
                DYTest = (Ax1 - Ax2) / (ma2 - ma1);   //ve stejnosměrných odporech rozdílové dynamické napětí = 0, 
                //proto k výpočtu dynamického rozdílu napětí použiji prosměrné proudy

                frm.Uloz_do_table(test, DYTest.ToString(), 0);
                frm.Uloz_do_table("R12_MAX", DYTest.ToString(), 0);
            }
            /// <summary>
            /// Calibrates the second ZNastav output at 1 and reads the voltage Ax1 on that routing.
            /// It then reads Ax2 after enabling ARP_ON, I_MAX and DIO_36, drops DIO_36 and the last
            /// DMUX channel, and reads the current ma1. For example, (1.00 - 0.90) / 0.001 = 100.
            /// </summary>
            static void R14()
            {
                string test = "R14_MIN";

                double Ax = 0;
                double koef = 0;
                double Ax1 = 0, Ax2 = 0, ma1 = 0, DYTest = 0;
                int wait_T = 100;

                BINNastav(2);    //ARP nezapojen, v režimu trvalého normálního čtení - cti

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2); //povolen jen video_pwr  ... na AU

                //---nastav kalibraci 
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.ARP, MUX4.DISABLE, MUX5.DISABLE, MUX6.M, MUX7.DISABLE);
                MNastav(MERVST.MOD_U, 0);
                ZNastav(0, 1);//POZOR na CAN1=port3
                wait.ms(wait_T);
                MCti(out Ax);
                koef = KalibraceU(1, Ax);
                ZNastav(0, koef);
                wait.ms(wait_T);
                MCti(out Ax1);

                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 3);
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.ARP_ON, MUX4.DIO_DIR, MUX5.I_MAX, MUX6.DISABLE, MUX7.DIO_36);
                wait.ms(wait_T);
                // The meter is still in MOD_U here, so Ax2 is a voltage; MNastav switches to
                // current only for ma1.
                MCti(out Ax2);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0);
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.ARP_ON, MUX4.DIO_DIR, MUX5.I_MAX, MUX6.DISABLE, MUX7.DISABLE);
                MNastav(MERVST.MOD_I_1mAu10mA, 0);
                wait.ms(wait_T);
                MCti(out ma1);

                DYTest = (Ax1 - Ax2) / ma1;

                frm.Uloz_do_table(test, DYTest.ToString(), 0);
                frm.Uloz_do_table("R14_MAX", DYTest.ToString(), 0);
            }
            /// <summary>
            /// Produces two ratios, each after its own calibration of the second ZNastav output:
            /// R13 at a nominal 1 and R11 at a nominal 10.
            /// </summary>
            static void R13_11()
            {
                string test = "R13_MIN";

                double Ax = 0;
                double koef = 0;
                double Ax1 = 0, Ax2 = 0, DYTest = 0;
                int wait_T = 100;

                BINNastav(2);    //ARP nezapojen, v režimu trvalého normálního čtení - cti

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                //---nastav kalibraci 
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.ARP, MUX4.DISABLE, MUX5.DISABLE, MUX6.M, MUX7.DISABLE);
                MNastav(MERVST.MOD_U, 0);
                ZNastav(0, 1);
                wait.ms(wait_T);
                MCti(out Ax);
                koef = KalibraceU(1, Ax);
                ZNastav(0, koef);


                //měření poměru odporové sítě
                DMUXNastav(0, 0, 0, 0, 2, 3, 0, 4);
                //ARP_ON a  DIO_DIR = 0
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.ARP_ON, MUX4.DIO_DIR, MUX5.I_MAX, MUX6.DISABLE, MUX7.DIO_36);
                wait.ms(wait_T);
                // Ax1 and Ax2 come from the same routing, first in MOD_U and then in current mode,
                // so only the meter mode differs between them.
                MCti(out Ax1);
                MNastav(MERVST.MOD_I_1mAu10mA, 0);
                wait.ms(wait_T);
                MCti(out Ax2);
                // Math.Abs keeps the R13 ratio positive whatever the signs, so 0.5 / -0.005 gives
                // 100; the R11 ratio below keeps its sign.
                DYTest = Math.Abs((Ax1 / Ax2));
                frm.Uloz_do_table(test, DYTest.ToString(), 0);
                frm.Uloz_do_table("R13_MAX", DYTest.ToString(), 0);

                //ARP_ON a  DIO_DIR = 1
                test = "R11_MIN";
                // The routing returns to the calibration path so the second output can be
                // recalibrated at 10 before R11.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.ARP, MUX4.DISABLE, MUX5.DISABLE, MUX6.M, MUX7.DISABLE);
                MNastav(MERVST.MOD_U, 0);
                ZNastav(0, 10);
                wait.ms(wait_T);
                MCti(out Ax);
                koef = KalibraceU(10, Ax);
                ZNastav(0, koef);

                wait.ms(wait_T);
                // Ax1 is the calibrated voltage on the calibration path itself. Ax2 is read in
                // current range 7 after switching to ARP_ON and VARDVA.
                MCti(out Ax1);
                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.ARP_ON, MUX4.VARDVA, MUX5.DISABLE, MUX6.DISABLE, MUX7.DISABLE);
                MNastav(MERVST.MOD_I_1mAu10mA, 7);  //100_OHMu200_OHM... povolen vyznačený
                wait.ms(wait_T);
                MCti(out Ax2);

                DYTest = (Ax1 / Ax2);
                frm.Uloz_do_table(test, DYTest.ToString(), 0);
                frm.Uloz_do_table("R11_MAX", DYTest.ToString(), 0);
            }
            /// <summary>
            /// Follows the same sequence as R13_11, calibrating at 1 and then at 10. It uses DMUX
            /// values 3, 4 and 5 for R18 and 3 for R19, and stores into the R18 and R19 rows.
            /// </summary>
            static void R18_19()
            {
                string test = "R18_MIN";

                double Ax = 0;
                double koef = 0;
                double Ax1 = 0, Ax2 = 0, DYTest = 0;
                int wait_T = 100;

                BINNastav(2);    //ARP nezapojen, v režimu trvalého normálního čtení - cti

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                //---nastav kalibraci 
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.ARP, MUX4.DISABLE, MUX5.DISABLE, MUX6.M, MUX7.DISABLE);
                MNastav(MERVST.MOD_U, 0);
                ZNastav(0, 1);
                wait.ms(wait_T);
                MCti(out Ax);
                koef = KalibraceU(1, Ax);
                ZNastav(0, koef);

                //měření poměru odporové sítě
                DMUXNastav(0, 0, 0, 0, 3, 4, 0, 5); //kanály -int, DIO_DIR=3, ARP_ON=4, varda=5
                //ARP_ON a  DIO_DIR = 0
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.ARP_ON, MUX4.DIO_DIR, MUX5.I_MAX, MUX6.DISABLE, MUX7.DIO_36);
                wait.ms(wait_T);
                MCti(out Ax1);
                MNastav(MERVST.MOD_I_1mAu10mA, 0);
                wait.ms(wait_T);
                MCti(out Ax2);
                // As with R13, only the first ratio of the pair is made positive; R19 keeps its
                // sign.
                DYTest = Math.Abs((Ax1 / Ax2));
                frm.Uloz_do_table(test, DYTest.ToString(), 0);
                frm.Uloz_do_table("R18_MAX", DYTest.ToString(), 0);

                //ARP_ON a  DIO_DIR = 1
                test = "R19_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.ARP, MUX4.DISABLE, MUX5.DISABLE, MUX6.M, MUX7.DISABLE);
                MNastav(MERVST.MOD_U, 0);
                ZNastav(0, 10);
                wait.ms(wait_T);
                MCti(out Ax);
                koef = KalibraceU(10, Ax);
                ZNastav(0, koef);

                wait.ms(wait_T);
                MCti(out Ax1);
                DMUXNastav(0, 0, 0, 0, 3, 0, 0, 0);
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.ARP_ON, MUX4.VARDVA, MUX5.DISABLE, MUX6.DISABLE, MUX7.DISABLE);
                MNastav(MERVST.MOD_I_1mAu10mA, 7);  //100_OHMu200_OHM... povolen vyznačený
                wait.ms(wait_T);
                MCti(out Ax2);

                DYTest = (Ax1 / Ax2);
                frm.Uloz_do_table(test, DYTest.ToString(), 0);
                frm.Uloz_do_table("R19_MAX", DYTest.ToString(), 0);
            }
            /// <summary>
            /// Each of the four communication checks calls BINNastav(0), sets routing and
            /// ZNastav(2.8, 0), and runs TestKomunikace with usbC0 as both arguments, storing OK or
            /// ERR. They differ only in the DMUX values and in MUX3 and MUX4.
            /// </summary>
            static void RXD_MOD_SERVICE_TXD()
            {
                string test = "RXD_MOD_SERVICE->TXD";

                BINNastav(0);    //ARP nezapojen, v režimu trvalého normálního čtení - cti

                DMUXNastav(0, 1, 0, 0, 1, 0, 0, 0); //povolen jen service_pwr a service_com  ... na AU, COM_ARP
                MUXNastav(MUX0.COM, MUX1.INT, MUX2.DISABLE, MUX3.DISABLE, MUX4.DIO_38, MUX5.DISABLE, MUX6.M, MUX7.DISABLE);
                // No settle wait and no MNastav call come before TestKomunikace, so the meter
                // keeps whatever mode the previous helper left.
                ZNastav(2.8, 0);
                frm.Uloz_do_table(test, TestKomunikace(usbC0, usbC0, 50) ? "OK" : "ERR");
            }
            /// <summary>
            /// Enables DMUX channels 4 and 5 and routes MUX3 to DIO_DIR, the only one of the four
            /// checks that does so.
            /// </summary>
            static void RXD_MOD_SERVICE_TXD_RXD_MOD()
            {
                string test = "RXD_MOD_SERVICE->TXD_RXD_MOD";

                BINNastav(0);    //v režimu trvalého normálního čtení - ARP nezapojen, cti

                DMUXNastav(0, 0, 0, 1, 1, 0, 0, 0); //povolen jen service_pwr a service_com ,service_mod, temper  na UTX
                MUXNastav(MUX0.COM, MUX1.INT, MUX2.DISABLE, MUX3.DIO_DIR, MUX4.DIO_38, MUX5.DISABLE, MUX6.M, MUX7.DISABLE);
                ZNastav(2.8, 0);
                frm.Uloz_do_table(test, TestKomunikace(usbC0, usbC0, 50) ? "OK" : "ERR");
            }
            /// <summary>
            /// Enables the first two DMUX channels and leaves MUX4 disabled.
            /// </summary>
            static void TXD_MOD_TXD()
            {
                string test = "TXD_MOD->TXD";

                BINNastav(0);    //v režimu trvalého normálního čtení - ARP nezapojen, cti

                DMUXNastav(1, 1, 0, 0, 0, 0, 0, 0); //povolen jen service_pwr a service_com ,, mod_pwr  na TXD
                MUXNastav(MUX0.COM, MUX1.INT, MUX2.DISABLE, MUX3.DISABLE, MUX4.DISABLE, MUX5.DISABLE, MUX6.M, MUX7.DISABLE);
                ZNastav(2.8, 0);
                frm.Uloz_do_table(test, TestKomunikace(usbC0, usbC0, 50) ? "OK" : "ERR");
            }
            /// <summary>
            /// Sets the first DMUX channel to 2 and the fifth to 1, with MUX4 on DIO_38.
            /// </summary>
            static void RXD_MOD_TXD_RXD_MOD()
            {
                string test = "RXD_MOD->TXD_RXD_MOD";

                BINNastav(0);    //v režimu trvalého normálního čtení - ARP nezapojen, cti

                DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0); //povolen  mod_com, temper  na UTX
                MUXNastav(MUX0.COM, MUX1.INT, MUX2.DISABLE, MUX3.DISABLE, MUX4.DIO_38, MUX5.DISABLE, MUX6.M, MUX7.DISABLE);
                ZNastav(2.8, 0);
                frm.Uloz_do_table(test, TestKomunikace(usbC0, usbC0, 50) ? "OK" : "ERR");
            }
            /// <summary>
            /// Takes three readings on J50, driven by BINNastav values: a voltage with 0x18, a
            /// voltage with 0x58, and then a time from Citac(1) after MUX7 is rerouted and 0xD0 is
            /// written.
            /// </summary>
            static void U_T_J50()
            {
                string test = "U_J50_OFF_MIN";

                double Ax = 0;

                BINNastav(0x18);    //v režimu nastavení výstupů - žlutá LED a zelená LED

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); //nepovoleny kanály
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.DISABLE, MUX4.DISABLE, MUX5.DISABLE, MUX6.M, MUX7.J50);   //J50 na měření
                MNastav(MERVST.MOD_U, 0);
                ZNastav(2.8, 3.6);     //IRTSI s UV=3.3 pro ochranu tranzistoru

                wait.ms(100);
                MCti(out Ax);

                frm.Uloz_do_table(test, Ax.ToString(), 3);
                frm.Uloz_do_table("U_J50_OFF_MAX", Ax.ToString(), 3);

                //------------
                test = "U_J50_ON_MIN";

                // MCti follows this BIN change with no wait, unlike the 100 ms before the first
                // reading.
                BINNastav(0x58);    //v režimu nastavení výstupů - žlutá LED a zelená LED

                MCti(out Ax);
                frm.Uloz_do_table(test, Ax.ToString(), 3);
                frm.Uloz_do_table("U_J50_ON_MAX", Ax.ToString(), 3);

                //-----------

                test = "T_J50_MIN";
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.DISABLE, MUX4.DISABLE, MUX5.DISABLE, MUX6.M, MUX7.I4B14);   //J52-14B
                // TStart(false) is issued before BINNastav(0xD0), and Citac(1) is read after it,
                // so the BIN change falls between the two calls.
                tester.TStart(false);    //Citac(1,2,3 - ) totiž automaticky spouští čítač

                BINNastav(0xD0);    //v režimu nastavení výstupů - žlutá LED a zelená LED     
                Ax = Citac(1);  //t v mikrosekundách

                frm.Uloz_do_table(test, Ax.ToString(), 0);
                frm.Uloz_do_table("T_J50_MAX", Ax.ToString(), 0);
            }
            /// <summary>
            /// Mirrors U_T_J50 for J52: ARD is enabled in DMUX, MUX7 goes to J52 and then I4B43,
            /// and the BIN values are 0x18, 0x38 and 0xB0.
            /// </summary>
            static void U_T_J52()
            {
                string test = "U_J52_OFF_MIN";

                double Ax = 0;

                BINNastav(0x18);    //v režimu nastavení výstupů - žlutá LED a zelená LED

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1); //povolen jen ARD
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.DISABLE, MUX4.DISABLE, MUX5.DISABLE, MUX6.M, MUX7.J52);   //J52 na měření
                MNastav(MERVST.MOD_U, 0);
                ZNastav(2.8, 3.6);//IRTSI s UV=3.3 pro ochranu tranzistoru

                wait.ms(100);
                MCti(out Ax);

                frm.Uloz_do_table(test, Ax.ToString(), 3);
                frm.Uloz_do_table("U_J52_OFF_MAX", Ax.ToString(), 3);

                //------------
                test = "U_J52_ON_MIN";

                BINNastav(0x38);    //v režimu nastavení výstupů - žlutá LED a zelená LED

                MCti(out Ax);
                frm.Uloz_do_table(test, Ax.ToString(), 3);
                frm.Uloz_do_table("U_J52_ON_MAX", Ax.ToString(), 3);
                //------------
                test = "T_J52_MIN";
                MUXNastav(MUX0.DISABLE, MUX1.DISABLE, MUX2.DISABLE, MUX3.DISABLE, MUX4.DISABLE, MUX5.DISABLE, MUX6.M, MUX7.I4B43);   //J52-43
                tester.TStart(false);    //Citac(1,2,3 - ) totiž automaticky spouští čítač

                BINNastav(0xB0);    //v režimu nastavení výstupů - žlutá LED a zelená LED
                Ax = Citac(1);  //t v mikrosekundách

                frm.Uloz_do_table(test, Ax.ToString(), 0);
                frm.Uloz_do_table("T_J52_MAX", Ax.ToString(), 0);
            }
        }
    }
}
