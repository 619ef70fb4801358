/*
 * Runs the checks for a board variant, driven by the rows of the form's grid. Parametry opens the
 * tester and the usbC0 port, walks the selected parameter rows, and sends each row name to the
 * test method that produces it. Most test methods store several parameter names in one pass. Rows
 * that Namereno already reports a value for are skipped, so a group method does not have to run
 * once per name. Every test sets the tester's switching through the Nastav helpers, reads through
 * a CekejNa… helper, and writes the result through frm.Uloz_do_table. The tests share that
 * switching state, the timing fields takt_ms, timeOut_ms and mer_ms, and the usbC0 port.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Runtime.CompilerServices;
using Ciselniky;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class midiElcor_d_GSM_A
        {
            /// <summary>
            /// Entry point for a test run. It selects the rows, opens the devices, dispatches each
            /// row to its test, and closes the tester in the finally block. Rows are handled in the
            /// order DataTable.Select returns them, and the first row of a group triggers the whole
            /// group test.
            /// </summary>
            public static void Parametry()
            {
                // The explicit cast requires frm.grid.DataSource to be a DataTable; any other
                // source throws InvalidCastException before the try block is entered.
                DataTable dTable = (DataTable)frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken. When
                    // it is hidden, the empty filter makes DataTable.Select return every row.
                    DataRow[] rows = dTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With no rows the method returns before any device is opened, and the finally
                    // block still calls Tester_Close.
                    if (rows == null || rows.Length.Equals(0))
                        return;

                    // The tester must be open before usbC0, and both are opened before any test
                    // runs, because the COM tests call TestKomunikace on usbC0.
                    Tester_Open("PPZ210", 10);
                    usbC0.Open_Desc("PPZ148C0", 115200);

                    foreach (DataRow row in rows)
                    {
                        string sRadek = row["PARAMETR"].ToString();
                        // A row is skipped when its PARAMETR text is empty or when Namereno
                        // returns a non-empty string for it. For example, IZM_UZM run for the
                        // IZM0_MIN row also stores IZM0_MAX through UZM_MAX, so those later rows
                        // can be skipped.
                        if (string.IsNullOrEmpty(sRadek) || !string.IsNullOrEmpty(Namereno(sRadek))) continue;
                        frm.Blikej_gridem(sRadek);

                        // Several case labels share one method because that method stores all of
                        // those names. A name not listed here matches no case and the row is
                        // passed over without a test.
                        switch (sRadek)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "I_MP3_MIN":
                            case "I_MP3_MAX":
                                I_MP3();
                                break;
                            case "IKL38":
                                IKL38();
                                break;
                            case "IRZ0_MP5_MIN":
                            case "IRZ0_MP5_MAX":
                            case "IRZQ2_MIN":
                            case "IRZQ2_MAX":
                                IRZ();
                                break;
                            case "IKL28":
                                IKL28();
                                break;
                            case "UNAP_33_MIN":
                            case "UNAP_33_MAX":
                                UNAP_33();
                                break;
                            case "IZM0_MIN":
                            case "IZM0_MAX":
                            case "IZM1_MIN":
                            case "IZM1_MAX":
                            case "UZM_MIN":
                            case "UZM_MAX":
                                IZM_UZM();
                                break;
                            case "ON_MODEM":
                                ON_MODEM();
                                break;
                            case "COM_RXD_MOD":                            
                                COM_RXD_MOD();
                                break;
                            case "COM_RXD_TXD_MOD":
                                COM_RXD_TXD_MOD();
                                break;
                            case "COM_RXD_M_TXD_M":
                                COM_RXD_M_TXD_M();
                                break;
                            case "COM_RXD_M_SER_TXD":
                                COM_RXD_M_SER_TXD();
                                break;
                            case "IKL_BAT_ON_MIN":
                            case "IKL_BAT_ON_MAX":
                            case "IKL_BAT_ON_MENIC_MIN":
                            case "IKL_BAT_ON_MENIC_MAX":
                            case "IKL_BAT_OFF_MIN":
                            case "IKL_BAT_OFF_MAX":
                                IKL_BAT_MENIC();
                                break;
                            case "IKL_JBZ_ON_MIN":
                            case "IKL_JBZ_ON_MAX":
                            case "IKL_JBZ_OFF_MIN":
                            case "IKL_JBZ_OFF_MAX":
                                IKL_JBZ_ON_OFF();
                                break;
                            case "U_MP26_BAT_MIN":
                            case "U_MP26_BAT_MAX":
                            case "U_MP19_BAT_MIN":
                            case "U_MP19_BAT_MAX":
                            case "U_MP31_BAT_MIN":
                            case "U_MP31_BAT_MAX":
                            case "U_MP24_BAT_MIN":
                            case "U_MP24_BAT_MAX":
                            case "U_MP25_BAT_MIN":
                            case "U_MP25_BAT_MAX":
                            case "U_MP21_BAT_MIN":
                            case "U_MP21_BAT_MAX":
                            case "U_MP23_BAT_MIN":
                            case "U_MP23_BAT_MAX":
                            case "U_MP20_BAT_MIN":
                            case "U_MP20_BAT_MAX":
                            case "U_MP22_BAT_MIN":
                            case "U_MP22_BAT_MAX":

                            case "U_MP26_24_BAT_MIN":
                            case "U_MP26_24_BAT_MAX":
                            case "U_MP19_24_BAT_MIN":
                            case "U_MP19_24_BAT_MAX":
                            case "U_MP31_24_BAT_MIN":
                            case "U_MP31_24_BAT_MAX":
                            case "U_MP24_24_BAT_MIN":
                            case "U_MP24_24_BAT_MAX":
                            case "U_MP25_24_BAT_MIN":
                            case "U_MP25_24_BAT_MAX":
                            case "U_MP21_24_BAT_MIN":
                            case "U_MP21_24_BAT_MAX":
                            case "U_MP23_24_BAT_MIN":
                            case "U_MP23_24_BAT_MAX":
                            case "U_MP20_24_BAT_MIN":
                            case "U_MP20_24_BAT_MAX":
                            case "U_MP22_24_BAT_MIN":
                            case "U_MP22_24_BAT_MAX":

                            case "U_MP26_25_BAT_MIN":
                            case "U_MP26_25_BAT_MAX":
                            case "U_MP19_25_BAT_MIN":
                            case "U_MP19_25_BAT_MAX":
                            case "U_MP31_25_BAT_MIN":
                            case "U_MP31_25_BAT_MAX":
                            case "U_MP24_25_BAT_MIN":
                            case "U_MP24_25_BAT_MAX":
                            case "U_MP25_25_BAT_MIN":
                            case "U_MP25_25_BAT_MAX":
                            case "U_MP21_25_BAT_MIN":
                            case "U_MP21_25_BAT_MAX":
                            case "U_MP23_25_BAT_MIN":
                            case "U_MP23_25_BAT_MAX":
                            case "U_MP20_25_BAT_MIN":
                            case "U_MP20_25_BAT_MAX":
                            case "U_MP22_25_BAT_MIN":
                            case "U_MP22_25_BAT_MAX":
                                
                                // All U_MP…_BAT names, including the _24 and _25 variants, lead to
                                // the single Spinace_baterie call.
                                Spinace_baterie();                                
                                break;
                            case "U_MP26_JBZ_MIN":
                            case "U_MP26_JBZ_MAX":
                            case "U_MP19_JBZ_MIN":
                            case "U_MP19_JBZ_MAX":
                            case "U_MP31_JBZ_MIN":
                            case "U_MP31_JBZ_MAX":
                            case "U_MP30_JBZ_MIN":
                            case "U_MP30_JBZ_MAX":
                            case "U_MP34_JBZ_MIN":
                            case "U_MP34_JBZ_MAX":
                            case "U_MP23_JBZ_MIN":
                            case "U_MP23_JBZ_MAX":
                            case "U_MP33_JBZ_MIN":
                            case "U_MP33_JBZ_MAX":
                            case "U_MP36_JBZ_MIN":
                            case "U_MP36_JBZ_MAX":
                            case "U_MP32_JBZ_MIN":
                            case "U_MP32_JBZ_MAX":
                            case "U_MP35_JBZ_MIN":
                            case "U_MP35_JBZ_MAX":

                            case "U_MP26_2_JBZ_MIN":
                            case "U_MP26_2_JBZ_MAX":
                            case "U_MP19_2_JBZ_MIN":
                            case "U_MP19_2_JBZ_MAX":
                            case "U_MP31_2_JBZ_MIN":
                            case "U_MP31_2_JBZ_MAX":
                            case "U_MP30_2_JBZ_MIN":
                            case "U_MP30_2_JBZ_MAX":
                            case "U_MP34_2_JBZ_MIN":
                            case "U_MP34_2_JBZ_MAX":
                            case "U_MP23_2_JBZ_MIN":
                            case "U_MP23_2_JBZ_MAX":
                            case "U_MP33_2_JBZ_MIN":
                            case "U_MP33_2_JBZ_MAX":
                            case "U_MP36_2_JBZ_MIN":
                            case "U_MP36_2_JBZ_MAX":
                            case "U_MP32_2_JBZ_MIN":
                            case "U_MP32_2_JBZ_MAX":
                            case "U_MP35_2_JBZ_MIN":
                            case "U_MP35_2_JBZ_MAX":

                            case "U_MP26_33_JBZ_MIN":
                            case "U_MP26_33_JBZ_MAX":
                            case "U_MP19_33_JBZ_MIN":
                            case "U_MP19_33_JBZ_MAX":
                            case "U_MP31_33_JBZ_MIN":
                            case "U_MP31_33_JBZ_MAX":
                            case "U_MP30_33_JBZ_MIN":
                            case "U_MP30_33_JBZ_MAX":
                            case "U_MP34_33_JBZ_MIN":
                            case "U_MP34_33_JBZ_MAX":
                            case "U_MP23_33_JBZ_MIN":
                            case "U_MP23_33_JBZ_MAX":
                            case "U_MP33_33_JBZ_MIN":
                            case "U_MP33_33_JBZ_MAX":
                            case "U_MP36_33_JBZ_MIN":
                            case "U_MP36_33_JBZ_MAX":
                            case "U_MP32_33_JBZ_MIN":
                            case "U_MP32_33_JBZ_MAX":
                            case "U_MP35_33_JBZ_MIN":
                            case "U_MP35_33_JBZ_MAX":

                            case "U_MP35-36_JBZ_MIN":
                            case "U_MP35-36_JBZ_MAX":

                            case "U_MP26_36_JBZ_MIN":
                            case "U_MP26_36_JBZ_MAX":
                            case "U_MP19_36_JBZ_MIN":
                            case "U_MP19_36_JBZ_MAX":
                            case "U_MP31_36_JBZ_MIN":
                            case "U_MP31_36_JBZ_MAX":
                            case "U_MP30_36_JBZ_MIN":
                            case "U_MP30_36_JBZ_MAX":
                            case "U_MP34_36_JBZ_MIN":
                            case "U_MP34_36_JBZ_MAX":
                            case "U_MP23_36_JBZ_MIN":
                            case "U_MP23_36_JBZ_MAX":
                            case "U_MP33_36_JBZ_MIN":
                            case "U_MP33_36_JBZ_MAX":
                            case "U_MP32-33_JBZ_MIN":
                            case "U_MP32-33_JBZ_MAX":
                                
                            case "U_MP36_36_JBZ_MIN":
                            case "U_MP36_36_JBZ_MAX":
                            case "U_MP32_36_JBZ_MIN":
                            case "U_MP32_36_JBZ_MAX":
                            case "U_MP35_36_JBZ_MIN":
                            case "U_MP35_36_JBZ_MAX":
                                // All U_MP…_JBZ names, including the _2, _33 and _36 variants and
                                // the hyphenated pairs, lead to the single Spinace_JBZ call.
                                Spinace_JBZ();
                                break;
                            case "I_MP37_Z_BAT_MIN":
                            case "I_MP37_Z_BAT_MAX":
                            case "U_MP5_BAT_MIN":
                            case "U_MP5_BAT_MAX":
                            case "dU_MP5-19_BAT_MIN":
                            case "dU_MP5-19_BAT_MAX":
                            case "dU_MP19-20_BAT_MIN":
                            case "dU_MP19-20_BAT_MAX":
                            case "dU_MP21-22_BAT_MIN":
                            case "dU_MP21-22_BAT_MAX":
                            case "dU_MP23-38_BAT_MIN":
                            case "dU_MP23-38_BAT_MAX":
                            case "dU_MP20-21_BAT_MIN":
                            case "dU_MP20-21_BAT_MAX":
                            case "dU_MP22-23_BAT_MIN":
                            case "dU_MP22-23_BAT_MAX":
                                U_dU_I_BAT();
                                break;
                            case "I_MP37_Z_JBZ_MIN":
                            case "I_MP37_Z_JBZ_MAX":
                            case "U_MP26_JBZ1_MIN":
                            case "U_MP26_JBZ1_MAX":
                            case "dU_MP26-30_JBZ_MIN":
                            case "dU_MP26-30_JBZ_MAX":
                            case "dU_MP32-34_JBZ_MIN":
                            case "dU_MP32-34_JBZ_MAX":
                            case "dU_MP35-23_JBZ_MIN":
                            case "dU_MP35-23_JBZ_MAX":
                            case "dU_MP30-32_JBZ_MIN":
                            case "dU_MP30-32_JBZ_MAX":
                            case "dU_MP34-35_JBZ_MIN":
                            case "dU_MP34-35_JBZ_MAX":
                                U_dU_I_JBZ();
                                break;
                            case "U_MP41_OFF":
                            case "U_MP41_ON":
                                U_MP41();
                                break;
                            case "R52_MIN":
                            case "R52_MAX":
                                R52();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return, and on an exception from any
                    // test. Only the tester is closed here; usbC0 is not.
                    Tester_Close();
                }
            }

            #region test I_MP3

            /// <summary>
            /// Takes an I_MP3 reading and stores it under both I_MP3_MIN and I_MP3_MAX.
            /// </summary>
            static void I_MP3()
        {
            string namerene = "I_MP3_MIN";
            double mereno = 0;

            BINNastav((ushort)0x02);
            DMUXNastav((ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
            MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_VOLNY, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
            MNastav(Tester.MERVST.R1, 0);
            ZNastav(2.0, 3.6);
            // The second reading is taken only if the first CekejNaInterval call returns true.
            // Otherwise mereno keeps the value from the first call, and that value is what gets
            // stored.
            if (CekejNaInterval(namerene, out mereno, 3, takt_ms, timeOut_ms, mer_ms))
            {
                wait.ms(3000);
                // After a 3000 pause, the second reading replaces mereno. It passes 300 in place
                // of mer_ms as the last argument.
                CekejNaInterval(namerene, out mereno, 3, takt_ms, timeOut_ms, 300);
            }
            frm.Uloz_do_table(namerene, mereno.ToString(), 3);
            frm.Uloz_do_table("I_MP3_MAX", mereno.ToString(), 3);
        }

            #endregion

            #region test IKL38

            /// <summary>
            /// Takes an averaged IKL38 reading with all MUX channels set to VOLNY and range R5.
            /// BINNastav(0x09) comes after the supply setting.
            /// </summary>
            static void IKL38()
            {
                string namerene = "IKL38";
                double mereno = 0;

                DMUXNastav((ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_VOLNY, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_VOLNY, Tester.MUX7.MUX7_VOLNY);
                MNastav(Tester.MERVST.R5, 0);
                ZNastav(3.6, 2.8);
                BINNastav((ushort)0x09);
                // A fixed 4000 pause after switching BIN to 0x09 and before averaging starts.
                wait.ms(4000);
                // The 2.0 argument is passed as given to CekejNaIntervalPrumer; the value stored
                // is the returned mereno.
                CekejNaIntervalPrumer(namerene, out mereno, 2.0, 3, takt_ms, timeOut_ms, mer_ms);
                // BIN is reset to 0x00 after measuring and before storing.
                BINNastav((ushort)0x00);
                frm.Uloz_do_table(namerene, mereno.ToString(), 3);
            }

            #endregion

            #region test IRZ / IRZQ2

            /// <summary>
            /// Stores two readings in one pass, IRZ0_MP5 and then IRZQ2. Each one is written to
            /// both its _MIN and _MAX names. The DMUX, MUX, range and supply settings are set once
            /// at the start and kept for both readings; only BINNastav changes between them.
            /// </summary>
            static void IRZ()
            {
                string namerene = "IRZ0_MP5_MIN";
                double mereno = 0;

                BINNastav((ushort)0x00);
                DMUXNastav((ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_VOLNY, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_VOLNY, Tester.MUX7.MUX7_VOLNY);
                MNastav(Tester.MERVST.R5, 0);
                ZNastav(3.6, 2.8);
                // BIN starts at 0x00 and is then set to 0x09 once the supply is set, so the first
                // reading is taken with 0x09.
                BINNastav((ushort)0x09);
                CekejNaIntervalPrumerMin(namerene, out mereno, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(namerene, mereno.ToString(), 3);
                frm.Uloz_do_table("IRZ0_MP5_MAX", mereno.ToString(), 3); ;

                //IRZQ2
                namerene = "IRZQ2_MIN";
                // 0x25 is written and then immediately replaced by 0x21, with no wait between
                // them. The IRZQ2 reading is taken with 0x21.
                BINNastav((ushort)0x25);
                BINNastav((ushort)0x21);
                CekejNaIntervalPrumerMin(namerene, out mereno, 3, takt_ms, timeOut_ms, mer_ms);
                // BIN ends at 0x29, not 0x00, followed by a 1000 pause. The next test inherits
                // 0x29 unless it sets BIN itself, as IKL28 and UNAP_33 do.
                BINNastav((ushort)0x29);
                wait.ms(1000);
                frm.Uloz_do_table(namerene, mereno.ToString(), 3);
                frm.Uloz_do_table("IRZQ2_MAX", mereno.ToString(), 3);
            }

            #endregion

            #region test IKL28

            /// <summary>
            /// Takes an averaged IKL28 reading with BIN at 0x01 and range R1. It waits 2000 before
            /// averaging and sets BIN back to 0x00 before storing.
            /// </summary>
            static void IKL28()
            {
                string namerene = "IKL28";
                double mereno = 0;

                BINNastav((ushort)0x00);

                DMUXNastav((ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_VOLNY, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_VOLNY, Tester.MUX7.MUX7_VOLNY);
                ZNastav(3.6, 2.8);
                BINNastav((ushort)0x01);
                MNastav(Tester.MERVST.R1, 0);

                wait.ms(2000);
                // The -0.1 argument is passed as given; the reading taken here can be negative.
                CekejNaIntervalPrumer(namerene, out mereno, -0.1, 3, takt_ms, timeOut_ms, mer_ms);

                BINNastav((ushort)0x00);
                // Only the magnitude is stored. For example, a reading of -0.12 is written as
                // 0.12.
                frm.Uloz_do_table(namerene, Math.Abs(mereno).ToString(), 3);
            }

            #endregion

            #region test UNAP_33

            /// <summary>
            /// Takes one UNAP_33 reading with MUX2 on NAPAJ33, range R2 and BIN at 0x00, and stores
            /// it under both _MIN and _MAX.
            /// </summary>
            static void UNAP_33()
            {
                string namerene = "UNAP_33_MIN";
                double mereno = 0;

                BINNastav((ushort)0x00);
                MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_NAPAJ33, Tester.MUX3.MUX3_VOLNY, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                DMUXNastav((ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                MNastav(Tester.MERVST.R2, 0);
                // The second ZNastav value is 0.0 here, unlike the 2.8 used by most other tests in
                // this class.
                ZNastav(3.6, 0.0);
                CekejNaIntervalPrumerMin(namerene, out mereno, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(namerene, mereno.ToString(), 3);
                frm.Uloz_do_table("UNAP_33_MAX", mereno.ToString(), 3);
            }

            #endregion

            #region test IZM_UZM

            /// <summary>
            /// Takes three readings in one pass, in this order: IZM0, IZM1, UZM. BIN 0x04 and the
            /// DMUX setting stay in place throughout. Each reading is written to both its _MIN and
            /// _MAX names.
            /// </summary>
            static void IZM_UZM()
            {
                string namerene = "IZM0_MIN";
                double mereno = 0;


                BINNastav((ushort)0x04);
                DMUXNastav((ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x01, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_IZM, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                MNastav(Tester.MERVST.R1, 0);
                ZNastav(0.0, 4.0);
                // Uses the shared takt_ms, timeOut_ms and mer_ms fields, so changing those fields
                // changes the timing of every test that passes them.
                CekejNaIntervalPrumerMin(namerene, out mereno, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(namerene, mereno.ToString(), 3);
                frm.Uloz_do_table("IZM0_MAX", mereno.ToString(), 3);

                namerene = "IZM1_MIN";
                // ZNastav is not repeated, so IZM1 is read with the 0.0 and 4.0 values set for
                // IZM0; only the range (R3) and MUX3 (IZM1) change.
                MNastav(Tester.MERVST.R3, 0);
                MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_IZM1, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                CekejNaIntervalPrumerMin(namerene, out mereno, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(namerene, mereno.ToString(), 3);
                frm.Uloz_do_table("IZM1_MAX", mereno.ToString(), 3);

                namerene = "UZM_MIN";
                MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_IZM, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                MNastav(Tester.MERVST.R2, 0);
                // The UZM step restores MUX3 to IZM, switches to range R2 and raises the second
                // ZNastav value to 10.0.
                ZNastav(0.0, 10.0);
                CekejNaIntervalPrumerMin(namerene, out mereno, 3, takt_ms, timeOut_ms, mer_ms);
                // BIN returns to 0x00 after the last reading and before the three pairs of values
                // are fully stored.
                BINNastav((ushort)0x00);
                frm.Uloz_do_table(namerene, mereno.ToString(), 3);
                frm.Uloz_do_table("UZM_MAX", mereno.ToString(), 3);
            }

            #endregion

            #region test ON_MODEM

            /// <summary>
            /// Pass/fail test with two checks: MUX2_MOD must read between -0.2 and 0.8, and
            /// MUX2_ONMOD must read between 2.4 and 5.0. It uses fixed 200 and 4000 arguments
            /// instead of the shared timing fields.
            /// </summary>
            static void ON_MODEM()
            {
            string namerene = "ON_MODEM";
            double mereno = 0;
            int chyba0 = 0;

            ZNastav(3.6, 2.8);
            BINNastav((ushort)0x01);
            DMUXNastav((ushort)0x00, (ushort)0x00, (ushort)0x01, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
            MNastav(Tester.MERVST.R2, 0);
            MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_MOD, Tester.MUX3.MUX3_IZM, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
            // Each failed CekejNaInterval call adds 1 to chyba0, and the second check runs even
            // when the first one fails.
            if (!CekejNaInterval(out mereno, -0.2, 0.8, 200, 4000)) chyba0 += 1;
            MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_ONMOD, Tester.MUX3.MUX3_IZM, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
            if (!CekejNaInterval(out mereno, 2.4, 5.0, 200, 4000)) chyba0 += 1;
            BINNastav((ushort)0x00);
            // OK only when chyba0 is still 0 after both checks; one or two failures give ERR.
            frm.Uloz_do_table(namerene, chyba0.Equals(0) ? "OK" : "ERR", 3);
            }

            #endregion

            #region test COM rxd/txd

            /// <summary>
            /// The COM tests share the supply and BIN 0x01 setup and differ only in MUX1 and the
            /// second DMUX argument. Each relies on usbC0 having been opened by Parametry, and each
            /// stores OK or ERR from TestKomunikace with usbC0 passed as both ports.
            /// </summary>
            static void COM_RXD_MOD()
            {
                string namerene = "COM_RXD_MOD";

                ZNastav(3.6, 2.8);
                BINNastav((ushort)0x01);
                MUXNastav(Tester.MUX0.MUX0_KOMUN, Tester.MUX1.MUX1_KOMUN, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_VOLNY, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);                
                DMUXNastav((ushort)0x00, (ushort)0x01, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                // This call passes no third argument to Uloz_do_table, unlike the measurement
                // tests, which pass 3.
                frm.Uloz_do_table(namerene, TestKomunikace(usbC0, usbC0, 50) ? "OK" : "ERR");
                BINNastav((ushort)0x00);
            }

            /// <summary>
            /// Differs from COM_RXD_MOD only in MUX1_MODKOMUN and a second DMUX argument of 0x02.
            /// </summary>
            static void COM_RXD_TXD_MOD()
            {
                string namerene = "COM_RXD_TXD_MOD";

                ZNastav(3.6, 2.8);
                BINNastav((ushort)0x01);
                MUXNastav(Tester.MUX0.MUX0_KOMUN, Tester.MUX1.MUX1_MODKOMUN, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_VOLNY, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                DMUXNastav((ushort)0x00, (ushort)0x02, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                frm.Uloz_do_table(namerene, TestKomunikace(usbC0, usbC0, 50) ? "OK" : "ERR");
                // If TestKomunikace throws, this reset is skipped and BIN stays at 0x01 while
                // Parametry's finally block closes the tester.
                BINNastav((ushort)0x00);
            }

            /// <summary>
            /// Uses MUX1_KOMUN like COM_RXD_MOD, with a second DMUX argument of 0x03.
            /// </summary>
            static void COM_RXD_M_TXD_M()
            {
                string namerene = "COM_RXD_M_TXD_M";

                ZNastav(3.6, 2.8);
                BINNastav((ushort)0x01);
                MUXNastav(Tester.MUX0.MUX0_KOMUN, Tester.MUX1.MUX1_KOMUN, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_VOLNY, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                DMUXNastav((ushort)0x00, (ushort)0x03, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                frm.Uloz_do_table(namerene, TestKomunikace(usbC0, usbC0, 50) ? "OK" : "ERR");
                BINNastav((ushort)0x00);
            }
            #endregion
        }                
    }
}
