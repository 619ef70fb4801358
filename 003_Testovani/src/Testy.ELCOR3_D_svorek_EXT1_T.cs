/*
 * Runs a resistance test pass on the tester for the parameters selected in the form's grid.
 * Parametry opens the tester, walks the selected rows and hands each parameter key to the
 * measurement method that covers its group, then closes the tester in a finally block. Each
 * measurement method sets the outputs through MUXNastav, DMUXNastav, BINNastav, MNastav and
 * ZNastav, waits for settling, takes a reading with CtiPrumer and writes that value under both the
 * _MIN and _MAX key of every parameter in its group. Every method ends with OdpojSignal, which
 * returns the outputs to one common rest setting, so the next method starts from the same state.
 * Some groups divide their readings by a reference reading, and one subtracts a baseline reading.
 */
using System;
using System.Data;
using System.Windows.Forms;
using GenDB;
using Tester;
using Ciselniky;
namespace Testovani
{
    internal static partial class Testy
    {

        /// <summary>
        /// Groups the measurement steps; only Parametry is public, and the private methods are
        /// reached through its switch.
        /// </summary>
        public static class elcor3_d_svorek_EXT1_T
        {
            /// <summary>
            /// Entry point for the pass. The grid's DataSource must be a DataTable, or the cast
            /// throws before the try block is entered.
            /// </summary>
            public static void Parametry()
            {
                var dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken; the
                    // empty filter used otherwise makes Select return every row.
                    var ps = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With nothing selected it returns without measuring; the finally block still
                    // calls Tester_Close even though Tester_Open has not run yet.
                    if (ps == null || ps.Length.Equals(0)) return;

                    int pocPokusu = 10; // pocet pokusu pri neustalenem ucinku


                    // Opened once for the whole pass, after the empty check and before the first
                    // measurement.
                    Tester_Open("PPZ351", pocPokusu);

                    foreach (var p in ps)
                    {

                        var key = p["PARAMETR"].ToString();

                        // Namereno jiz byl nalezen drivejsi, prazdne je dotyk bez zapisu
                        if (String.IsNullOrEmpty(key) || (!String.IsNullOrEmpty(Namereno(key))) ) continue; // Parametr již jednou byl změřen na základě jiného výběru dotykového pole
                        // The row is flashed in the grid before the switch, so keys the switch
                        // does not know are flashed too.
                        frm.Blikej_gridem(key);
                        // Several keys share one method because that method measures and stores
                        // its whole group in one run; with the skip above, later keys of a group
                        // are passed over once Namereno returns their stored value.
                        switch (key)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "R8_MIN":
                            case "R8_MAX":
                            case "R11_MIN":
                            case "R11_MAX":
                            case "R7_MIN":
                            case "R7_MAX":
                                R8_MIN();
                                break;
                            case "R10_MIN":
                            case "R10_MAX":
                            case "R12_MIN":
                            case "R12_MAX":
                            case "R9_MIN":
                            case "R9_MAX":
                                R10_MIN();
                                break;
                            case "R1_MIN":
                            case "R1_MAX":
                            case "R2_MIN":
                            case "R2_MAX":
                            case "R3_MIN":
                            case "R3_MAX":
                            case "R4_MIN":
                            case "R4_MAX":
                            case "R5_MIN":
                            case "R5_MAX":
                            case "R6_MIN":
                            case "R6_MAX":
                                R1_MIN();
                                break;
                            case "R13_MIN":
                            case "R13_MAX":
                            case "R14_MIN":
                            case "R14_MAX":
                                R13_MIN();
                                break;
                            case "RDI3_GND_MIN":
                            case "RDI3_GND_MAX":
                            case "RDI4_GND_MIN":
                            case "RDI4_GND_MAX":
                            case "RDI5_GND_MIN":
                            case "RDI5_GND_MAX":
                            case "RDI6_GND_MIN":
                            case "RDI6_GND_MAX":
                            case "RDI7_GND_MIN":
                            case "RDI7_GND_MAX":
                            case "RDI8_GND_MIN":
                            case "RDI8_GND_MAX":
                            case "RDM_GND_MIN":
                            case "RDM_GND_MAX":
                            case "RDP_GND_MIN":
                            case "RDP_GND_MAX":
                                RDI3_GND_MIN();
                                break;
                            // Unknown keys are ignored; continue acts the same as break here
                            // because nothing follows the switch inside the loop.
                            default: continue;
                        }
                    }
                }
                finally
                {
                    // Runs on every exit, including an exception thrown by a measurement method;
                    // OdpojSignal is not reached on that path because each method calls it only as
                    // its last step.
                    Tester_Close();
                }

            }
            /// <summary>
            /// Rest setting shared by every measurement method: BIN 0, Z (0, 0), every MUX
            /// unconnected except MUX6 on DI_ZEM, and all DMUX channels 0. It then waits 200 ms
            /// before the next step may switch anything.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(MUX0.MUX0_NEZAPOJENO, MUX1.MUX1_NEZAPOJENO, MUX2.MUX2_NEZAPOJENO,
                    MUX3.MUX3_NEZAPOJENO, MUX4.MUX4_NEZAPOJENO, MUX5.MUX5_NEZAPOJENO,
                    MUX6.DI_ZEM, MUX7.MUX7_NEZAPOJENO);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// Measures the group R8, R11 and R7. R8 and R11 are ratio readings: a reference
            /// reading taken with ZNastav(1.5, 0) sets jednicka so that the reference maps to 39,
            /// and each later reading is divided by it. R7 is stored raw with Z switched off.
            /// </summary>
            private static void R8_MIN()//RDI1
            {
                string paramMIN = "R8_MIN";
                MUXNastav(MUX0.MUX0_NEZAPOJENO, MUX1.MUX1_NEZAPOJENO, MUX2.MUX2_NEZAPOJENO_1, MUX3.MUX3_NEZAPOJENO_1, MUX4.MUX4_NEZAPOJENO, MUX5.MUX5_NEZAPOJENO,
                    MUX6.MUX6_NEZAPOJENO, MUX7.MUX7_NEZAPOJENO);
                DMUXNastav(0, 0, 2, 1, 0, 0, 0, 0);
                BINNastav(0);
                MNastav(MERVST.MERVST0_ALL_OFF, 0);
                // mereni 
                double casjedne;
                // Z is set before the reference reading and stays set for the R8 and R11 readings;
                // the 500 ms wait lets it settle before the first read.
                ZNastav(1.5, 0);
                wait.ms(500);
                CtiPrumer(out casjedne, 100, 500);
                // Worked example: a reference of 78 gives jednicka 2, so a later reading of 10 is
                // stored as 5, which is 39 × reading / reference. A reference of 0 makes jednicka
                // 0 and the later results infinite or NaN.
                double jednicka = casjedne / 39.0;

                MUXNastav(MUX0.MUX0_NEZAPOJENO, MUX1.MUX1_NEZAPOJENO, MUX2.MUX2_NEZAPOJENO_1, MUX3.MUX3_NEZAPOJENO_1, MUX4.MUX4_NEZAPOJENO, MUX5.MUX5_NEZAPOJENO,
                    MUX6.MUX6_NEZAPOJENO, MUX7.MUX7_NEZAPOJENO);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MNastav(MERVST.MERVST0_ALL_OFF, 0);
                wait.ms(500);
                CtiPrumer(out casjedne, 100, 500);
                casjedne = casjedne / jednicka;

                // Both keys of the pair get the same value. The text comes from double.ToString,
                // which uses the current culture's decimal separator.
                frm.Uloz_do_table(paramMIN, casjedne.ToString(), 3);//prirava na XML a ostatni doplujici akce
                frm.Uloz_do_table("R8_MAX", casjedne.ToString(), 3);//prirava na XML a ostatni doplujici akce

                // Uses the same jednicka as R8; only the MUX2/MUX3 and DMUX routing changes.
                paramMIN = "R11_MIN";
                MUXNastav(MUX0.MUX0_NEZAPOJENO, MUX1.MUX1_NEZAPOJENO, MUX2.MUX2_1, MUX3.MUX3_2, MUX4.MUX4_NEZAPOJENO, MUX5.MUX5_NEZAPOJENO,
                    MUX6.MUX6_NEZAPOJENO, MUX7.MUX7_NEZAPOJENO);
                DMUXNastav(0, 0, 1, 1, 0, 0, 0, 0);
                MNastav(MERVST.MERVST0_ALL_OFF, 0);
                wait.ms(500);
                CtiPrumer(out casjedne, 100, 500);
                casjedne = casjedne / jednicka;

                frm.Uloz_do_table(paramMIN, casjedne.ToString(), 3);
                frm.Uloz_do_table("R11_MAX", casjedne.ToString(), 3);


                paramMIN = "R7_MIN";
                // Z is switched off and given 200 ms before the R7 routing. From here MNastav uses
                // MERVST3_ALL_ON, and the reading is not divided by jednicka.
                ZNastav(0, 0);
                wait.ms(200);

                MUXNastav(MUX0.MUX0_NEZAPOJENO, MUX1.MUX1_NEZAPOJENO, MUX2.MUX2_1, MUX3.MUX3_2, MUX4.MUX4_NEZAPOJENO, MUX5.MUX5_NEZAPOJENO,
                    MUX6.MUX6_NEZAPOJENO, MUX7.MUX7_NEZAPOJENO);
                DMUXNastav(0, 0, 1, 2, 0, 0, 0, 0);
                MNastav(MERVST.MERVST3_ALL_ON, 1);
                wait.ms(500);
                CtiPrumer(out casjedne, 100, 500);
                frm.Uloz_do_table(paramMIN, casjedne.ToString(), 3);
                frm.Uloz_do_table("R7_MAX", casjedne.ToString(), 3);

                //odpojeni napajeni
                OdpojSignal();

            }

            /// <summary>
            /// Same three-step sequence as R8_MIN, for R10, R12 and R9. Z is driven as ZNastav(0,
            /// 1.5) instead of (1.5, 0), and DMUX channels 3 and 4 are used where R8_MIN uses 1 and
            /// 2.
            /// </summary>
            private static void R10_MIN()//RDI2
            {
                string paramMIN = "R10_MIN";
                MUXNastav(MUX0.MUX0_NEZAPOJENO, MUX1.MUX1_NEZAPOJENO, MUX2.MUX2_NEZAPOJENO_1, MUX3.MUX3_NEZAPOJENO_1, MUX4.MUX4_NEZAPOJENO, MUX5.MUX5_NEZAPOJENO,
                    MUX6.MUX6_NEZAPOJENO, MUX7.MUX7_NEZAPOJENO);
                DMUXNastav(0, 0, 4, 3, 0, 0, 0, 0);
                BINNastav(0);
                MNastav(MERVST.MERVST0_ALL_OFF, 0);
                // mereni 
                double casjedne;
                ZNastav(0, 1.5);
                wait.ms(500);
                CtiPrumer(out casjedne, 100, 500);
                // The reference again maps to 39, so stored values are 39 × reading / reference,
                // as in R8_MIN.
                double jednicka = casjedne / 39.0;

                MUXNastav(MUX0.MUX0_NEZAPOJENO, MUX1.MUX1_NEZAPOJENO, MUX2.MUX2_NEZAPOJENO_1, MUX3.MUX3_NEZAPOJENO_1, MUX4.MUX4_NEZAPOJENO, MUX5.MUX5_NEZAPOJENO,
                    MUX6.MUX6_NEZAPOJENO, MUX7.MUX7_NEZAPOJENO);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                MNastav(MERVST.MERVST0_ALL_OFF, 0);
                wait.ms(500);
                CtiPrumer(out casjedne, 100, 500);
                casjedne = casjedne / jednicka;

                frm.Uloz_do_table(paramMIN, casjedne.ToString(), 3);//prirava na XML a ostatni doplujici akce
                frm.Uloz_do_table("R10_MAX", casjedne.ToString(), 3);//prirava na XML a ostatni doplujici akce

                paramMIN = "R12_MIN";
                MUXNastav(MUX0.MUX0_NEZAPOJENO, MUX1.MUX1_NEZAPOJENO, MUX2.MUX2_1, MUX3.MUX3_2, MUX4.MUX4_NEZAPOJENO, MUX5.MUX5_NEZAPOJENO,
                    MUX6.MUX6_NEZAPOJENO, MUX7.MUX7_NEZAPOJENO);
                DMUXNastav(0, 0, 3, 3, 0, 0, 0, 0);
                MNastav(MERVST.MERVST0_ALL_OFF, 0);
                wait.ms(500);
                CtiPrumer(out casjedne, 100, 500);
                casjedne = casjedne / jednicka;

                frm.Uloz_do_table(paramMIN, casjedne.ToString(), 3);
                frm.Uloz_do_table("R12_MAX", casjedne.ToString(), 3);


                paramMIN = "R9_MIN";
                // R9, like R7, is read with Z off and MERVST3_ALL_ON and stored without scaling.
                ZNastav(0, 0);
                wait.ms(200);

                MUXNastav(MUX0.MUX0_NEZAPOJENO, MUX1.MUX1_NEZAPOJENO, MUX2.MUX2_1, MUX3.MUX3_2, MUX4.MUX4_NEZAPOJENO, MUX5.MUX5_NEZAPOJENO,
                    MUX6.MUX6_NEZAPOJENO, MUX7.MUX7_NEZAPOJENO);
                DMUXNastav(0, 0, 3, 4, 0, 0, 0, 0);
                MNastav(MERVST.MERVST3_ALL_ON, 1);
                wait.ms(500);
                CtiPrumer(out casjedne, 100, 500);
                frm.Uloz_do_table(paramMIN, casjedne.ToString(), 3);
                frm.Uloz_do_table("R9_MAX", casjedne.ToString(), 3);

                //odpojeni napajeni
                OdpojSignal();
            }

            /// <summary>
            /// Measures R1 to R6 with one fixed setup (MUX6_2, MUX7_1, MERVST3_ALL_ON with 1, Z
            /// off) and stores each reading without scaling. Only the last two DMUX arguments
            /// change between readings, stepping together from 0 to 5.
            /// </summary>
            private static void R1_MIN()
            {
                const string paramMIN = "R1_MIN";
                MUXNastav(MUX0.MUX0_NEZAPOJENO, MUX1.MUX1_NEZAPOJENO, MUX2.MUX2_NEZAPOJENO, MUX3.MUX3_NEZAPOJENO,
                    MUX4.MUX4_NEZAPOJENO, MUX5.MUX5_NEZAPOJENO, MUX6.MUX6_2, MUX7.MUX7_1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0);
                MNastav(MERVST.MERVST3_ALL_ON, 1);
                ZNastav(0, 0);
                //rezistory RDI3, RDI4, RDI5, RDI6
                wait.ms(500);
                double casjedne;


                // R1 is read with every DMUX channel at 0, before any of the per-resistor routings
                // below.
                CtiPrumer(out casjedne, 100, 500);
                frm.Uloz_do_table(paramMIN, casjedne.ToString(), 2);
                frm.Uloz_do_table("R1_MAX", casjedne.ToString(), 2);

                //rezistor RDI3
                const string paramMINrDI3 = "R2_MIN";
                // Each following step changes only the DMUX routing and waits 500 ms before
                // reading; MUX, M and Z stay as set at the start of the method.
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 1);
                wait.ms(500);
                CtiPrumer(out casjedne, 100, 500);
                frm.Uloz_do_table(paramMINrDI3, casjedne.ToString(), 2);
                frm.Uloz_do_table("R2_MAX", casjedne.ToString(), 2);

                //rezistor RDI4
                const string paramMINrDI4 = "R3_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 2, 2);
                wait.ms(500);
                CtiPrumer(out casjedne, 100, 500);
                frm.Uloz_do_table(paramMINrDI4, casjedne.ToString(), 2);
                frm.Uloz_do_table("R3_MAX", casjedne.ToString(), 2);

                //rezistor RDI5
                const string paramMINrDI5 = "R4_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 3, 3);
                wait.ms(500);
                CtiPrumer(out casjedne, 100, 500);
                frm.Uloz_do_table(paramMINrDI5, casjedne.ToString(), 2);
                frm.Uloz_do_table("R4_MAX", casjedne.ToString(), 2);



                //rezistor RDI6
                const string paramMINrDI6 = "R5_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 4, 4);
                wait.ms(500);
                CtiPrumer(out casjedne, 100, 500);
                frm.Uloz_do_table(paramMINrDI6, casjedne.ToString(), 2);
                frm.Uloz_do_table("R5_MAX", casjedne.ToString(), 2);

                //rezistor RDI7
                const string paramMINrDI7 = "R6_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 5, 5);
                wait.ms(500);
                CtiPrumer(out casjedne, 100, 500);
                frm.Uloz_do_table(paramMINrDI7, casjedne.ToString(), 2);
                frm.Uloz_do_table("R6_MAX", casjedne.ToString(), 2);

                //odpojeni napajeni
                OdpojSignal();
            }


            /// <summary>
            /// Measures R13 and R14 as differences from one baseline reading taken with DMUX
            /// channels 7 and 7. The waits here are 1000 ms instead of 500.
            /// </summary>
            private static void R13_MIN()//RDI9-10
            {
                // mereni rezistoru RDI9
                const string paramMIN = "R13_MIN";
                MUXNastav(MUX0.MUX0_NEZAPOJENO, MUX1.MUX1_NEZAPOJENO, MUX2.MUX2_NEZAPOJENO_1,
                    MUX3.MUX3_NEZAPOJENO_1, MUX4.MUX4_NEZAPOJENO, MUX5.MUX5_NEZAPOJENO,
                    MUX6.MUX6_NEZAPOJENO, MUX7.MUX7_NEZAPOJENO);
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);
                BINNastav(0);
                MNastav(MERVST.MERVST3_ALL_ON, 7);
                ZNastav(0, 0);

                wait.ms(1000);


                double casjedne;
                CtiPrumer(out casjedne, 100, 500);
                // The baseline is kept unchanged and subtracted from both later readings.
                double casDvakrat = casjedne;

                DMUXNastav(0, 0, 6, 6, 0, 0, 0, 0);
                wait.ms(1000);
                CtiPrumer(out casjedne, 100, 500);
                // Example: a baseline of 120 and a reading of 170 store 50; a reading below the
                // baseline stores a negative value.
                casjedne = casjedne - casDvakrat;


                frm.Uloz_do_table(paramMIN, casjedne.ToString(), 2);
                frm.Uloz_do_table("R13_MAX", casjedne.ToString(), 2);


                // mereni rezistoru RDI10
                const string paramMIN10 = "R14_MIN";
                DMUXNastav(0, 0, 5, 5, 0, 0, 0, 0);
                wait.ms(1000);

                CtiPrumer(out casjedne, 100, 500);
                // Subtracts the same baseline taken at 7, 7, not the R13 reading.
                casjedne = casjedne - casDvakrat;
                frm.Uloz_do_table(paramMIN10, casjedne.ToString(), 2);
                frm.Uloz_do_table("R14_MAX", casjedne.ToString(), 2);

                //odpojeni napajeni
                OdpojSignal();
            }


            /// <summary>
            /// Measures RDI3 to RDI8, then RDM and RDP. The first six use MUX6_2 and step the
            /// seventh DMUX argument from 0 to 5; RDM and RDP switch to another MUX routing and set
            /// the third DMUX argument to 6 and then 5. CtiPrumer gets 200 as its last argument
            /// here, not 500.
            /// </summary>
            private static void RDI3_GND_MIN()//RDI3-8
            {
                // mereni rezistor RDI3
                const string paramMIN = "RDI3_GND_MIN";
                MUXNastav(MUX0.MUX0_NEZAPOJENO, MUX1.MUX1_NEZAPOJENO, MUX2.MUX2_NEZAPOJENO, MUX3.MUX3_NEZAPOJENO_1,
                    MUX4.MUX4_NEZAPOJENO, MUX5.MUX5_NEZAPOJENO, MUX6.MUX6_2, MUX7.MUX7_NEZAPOJENO);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0);
                MNastav(MERVST.MERVST3_ALL_ON, 1);
                ZNastav(0, 0);

                wait.ms(500);

                double casjedne;
                CtiPrumer(out casjedne, 100, 200);

                // A reading equal to positive infinity is written as the text "+infinity". Any
                // other value, including NaN or negative infinity, goes through ToString.
                frm.Uloz_do_table(paramMIN, casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);
                frm.Uloz_do_table("RDI3_GND_MAX", casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);

                // mereni rezistor RDI4
                const string paramMIN4 = "RDI4_GND_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                wait.ms(500);

                CtiPrumer(out casjedne, 100, 200);
                frm.Uloz_do_table(paramMIN4, casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);
                frm.Uloz_do_table("RDI4_GND_MAX", casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);

                // mereni rezistor RDI5
                const string paramMIN5 = "RDI5_GND_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 2, 0);
                wait.ms(500);

                CtiPrumer(out casjedne, 100, 200);

                frm.Uloz_do_table(paramMIN5, casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);
                frm.Uloz_do_table("RDI5_GND_MAX", casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);

                // mereni rezistor RDI6
                const string paramMIN6 = "RDI6_GND_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);
                wait.ms(500);

                CtiPrumer(out casjedne, 100, 200);

                frm.Uloz_do_table(paramMIN6, casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);
                frm.Uloz_do_table("RDI6_GND_MAX", casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);


                // mereni rezistor RDI7
                const string paramMIN7 = "RDI7_GND_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 4, 0);
                wait.ms(500);

                CtiPrumer(out casjedne, 100, 200);

                frm.Uloz_do_table(paramMIN7, casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);
                frm.Uloz_do_table("RDI7_GND_MAX", casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);


                // mereni rezistor RDI8
                const string paramMIN8 = "RDI8_GND_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 5, 0);
                wait.ms(500);

                CtiPrumer(out casjedne, 100, 200);

                frm.Uloz_do_table(paramMIN8, casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);
                frm.Uloz_do_table("RDI8_GND_MAX", casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);


                // mereni rezistor RDM
                const string paramMINM = "RDM_GND_MIN";
                // Before RDM, MUX6 is disconnected and MUX2 moves to its _1 unconnected variant,
                // and the seventh DMUX argument goes back to 0.
                MUXNastav(MUX0.MUX0_NEZAPOJENO, MUX1.MUX1_NEZAPOJENO, MUX2.MUX2_NEZAPOJENO_1, MUX3.MUX3_NEZAPOJENO_1,
                    MUX4.MUX4_NEZAPOJENO, MUX5.MUX5_NEZAPOJENO, MUX6.MUX6_NEZAPOJENO, MUX7.MUX7_NEZAPOJENO);
                DMUXNastav(0, 0, 6, 0, 0, 0, 0, 0);
                wait.ms(500);

                CtiPrumer(out casjedne, 100, 200);

                frm.Uloz_do_table(paramMINM, casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);
                frm.Uloz_do_table("RDM_GND_MAX", casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);

                // mereni rezistor RDP
                const string paramMINP = "RDP_GND_MIN";
                // RDP keeps the RDM routing and only changes the third DMUX channel from 6 to 5.
                DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0);
                wait.ms(500);

                CtiPrumer(out casjedne, 100, 200);

                frm.Uloz_do_table(paramMINP, casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);
                frm.Uloz_do_table("RDP_GND_MAX", casjedne == Double.PositiveInfinity ? "+infinity" : casjedne.ToString(), 2);

                //odpojeni napajeni
                OdpojSignal();
            }

        }



    }
}
