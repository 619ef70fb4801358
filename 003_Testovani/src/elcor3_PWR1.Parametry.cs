/*
 * Runs the parameter tests for a power board on the tester. Parametry takes rows from the grid,
 * skips rows that already have a result, and sends each parameter name to a measuring routine.
 * Each routine sets the MUX and DMUX routing, the binary pins, the meter mode and the supply
 * through the shared Tester helpers. It then reads values and writes them into the form's table
 * with frm.Uloz_do_table, usually under both the _MIN and _MAX name of a parameter. Most routines
 * finish with OdpojSignal to put the fixture back to idle, and the run is wrapped so the tester is
 * closed when a routine throws.
 */
using System;
using EEPROM;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_PWR1
        {
            /// <summary>
            /// Entry point for this board's test run. The tester connection opened here is shared
            /// by every routine below and is closed in the finally block.
            /// </summary>
            public static void Parametry()
            {
                // The cast needs the grid to be bound to a DataTable, and it sits outside the try.
                var view = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    // With the TESTUJ column visible, only rows flagged TESTUJ = 1 are taken; when
                    // it is hidden, the empty filter makes DataTable.Select return every row. The
                    // early return is inside the try, so Tester_Close still runs even though
                    // Tester_Open was never reached.
                    var radky = view.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""); if ((radky == null) || (radky.Length.Equals(0))) return;
                    // The tester is opened only after at least one row has been found.
                    Tester_Open("PPZ318", 10);
                    foreach (System.Data.DataRow radek in radky)
                    {
                        string test = radek["PARAMETR"].ToString();
                        // Rows with an empty parameter name, and rows for which Namereno returns a
                        // non-empty value, are skipped.
                        if (string.IsNullOrEmpty(test) || !string.IsNullOrEmpty(Namereno(test))) continue;
                        frm.Blikej_gridem(test);

                        // Several names in a case group call the same routine, and that routine
                        // stores results for the names in its group. A name that matches no case
                        // is passed over without a measurement.
                        switch (test)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif(); break;
                            case "VER_DPS":
                                VER_DPS(); break;
                            case "KALIBZ0P_5V":
                            case "IKL_VCC_MIN":
                            case "IKL_VCC_MAX":
                            case "Uout_MIN":
                            case "Uout_MAX":
                            case "U_zaQ1_MIN":
                            case "U_zaQ1_MAX":
                            case "U_U2_IN_MIN":
                            case "U_U2_IN_MAX":
                            case "U_U2_OUT_MIN":
                            case "U_U2_OUT_MAX":
                                KALIBZ0P_5V(); break;
                            case "EEPROM_Ikld_MIN":
                            case "EEPROM_Ikld_MAX":
                            case "EEPROM_ZAPIS":
                                EEPROM_Ikld_MIN(); break;
                            case "KALIBZ0P_4V":
                            case "ZAT_4_4V_Ivst_MIN":
                            case "ZAT_4_4V_Ivst_MAX":
                            case "ZAT_4_4V_Uout_MIN":
                            case "ZAT_4_4V_Uout_MAX":
                            case "ZAT_4_4V_U2_IN_MIN":
                            case "ZAT_4_4V_U2_IN_MAX":
                            case "ZAT_4_4V_U2_OUT_MIN":
                            case "ZAT_4_4V_U2_OUT_MAX":
                            case "UCINOST_4_4V_MIN":
                            case "UCINOST_4_4V_MAX":
                            case "R_TP9_TP3_MIN":
                            case "R_TP9_TP3_MAX":
                            case "R_TP7_TP5_MIN":
                            case "R_TP7_TP5_MAX":
                            case "R_TP9_TP6_MIN":
                            case "R_TP9_TP6_MAX":
                                KALIBZ0P_4V(); break;
                            case "KALIBZ0P_6V":
                            case "ZAT_6V_Ivst_MIN":
                            case "ZAT_6V_Ivst_MAX":
                            case "ZAT_6V_Uout_MIN":
                            case "ZAT_6V_Uout_MAX":
                            case "ZAT_6V_U2_IN_MIN":
                            case "ZAT_6V_U2_IN_MAX":
                            case "ZAT_6V_U2_OUT_MIN":
                            case "ZAT_6V_U2_OUT_MAX":
                            case "UCINOST_6V_MIN":
                            case "UCINOST_6V_MAX":
                                KALIBZ0P_6V(); break;
                            case "EEPROM_TEST":
                                EEPROM_TEST(); break;
                            case "I_TP9_min10V_MIN":
                            case "I_TP9_min10V_MAX":
                            case "U_TP9_min10V_MIN":
                            case "U_TP9_min10V_MAX":
                                I_TP9_min10V_MIN(); break;
                            case "U_TP9_14V_MIN":
                            case "U_TP9_14V_MAX":
                                U_TP9_14V_MIN(); break;
                        }
                    }
                }
                finally { Tester_Close(); }
            }

            /// <summary>
            /// Puts the fixture back to idle: binary outputs cleared, every MUX on MUX0T0, all DMUX
            /// selectors zero, meter back to MVoltmetr_m and the source at 0 V. A routine that
            /// throws before its last line does not reach this call.
            /// </summary>
            private static void OdpojSignal()
            {
                //Na závěr odpojuji příslušnou zátěž
                BINNastav(0);
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0T0, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.MVoltmetr_m, 0);
                ZNastav(0.0, 0);
            }
            /// <summary>
            /// Calibrates at 5 V, then measures supply current, output voltage and the Q1 and U2
            /// voltages, storing each reading under both its MIN and MAX names.
            /// </summary>
            private static void KALIBZ0P_5V()
            {
                string par = "KALIBZ0P_5V";
                MUXNastav(Tester.MUX0.MUX0I0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0I0, Tester.MUX7.MUX0T0);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(5, 0);
                BINNastav(Tester.BINPIN.Pin_1024, true);
                BINNastav(Tester.BINPIN.Pin_16, true);
                MNastav(Tester.MERVST.MVoltmetr_m, 0);
                // The half-second pause comes after routing, source, pins and meter are set and
                // before the calibration reads.
                wait.ms(500);

                //Kalibrace na V+ = 5V             
                double hodnota = KalibZ0q(5, 0.2);
                // The calibration result is stored under KALIBZ0P_5V. The source is then set back
                // to 5 V so the later readings are taken at that level.
                frm.Uloz_do_table(par, hodnota.ToString(), 2);
                ZNastav(5, 0);

                // NASTAVENI TP7 - GND               
                par = "IKL_VCC_MIN";
                // Routing is cleared to MUX0T0 and the meter is switched to MComparator for the
                // averaged current reading.
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0T0, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.MComparator, 0);
                wait.ms(100);
                CtiPrumer(out hodnota, 100, 500);
                frm.Uloz_do_table(par, hodnota.ToString(), 2);
                frm.Uloz_do_table("IKL_VCC_MAX", hodnota.ToString(), 2);

                par = "Uout_MIN";
                MUXNastav(Tester.MUX0.MUX0I0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0I0, Tester.MUX7.MUX0T0);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.MVoltmetr_m, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                frm.Uloz_do_table("Uout_MAX", hodnota.ToString(), 3);

                par = "U_zaQ1_MIN";
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0I1, Tester.MUX2.MUX0I2, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0T0, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 6, 5, 0, 0, 0, 0, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                frm.Uloz_do_table("U_zaQ1_MAX", hodnota.ToString(), 3);

                par = "U_U2_IN_MIN";
                // Only the DMUX selection changes here. The MUX routing comes from the U_zaQ1 step
                // above, so these two steps must stay in this order.
                DMUXNastav(0, 4, 5, 0, 0, 0, 0, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                frm.Uloz_do_table("U_U2_IN_MAX", hodnota.ToString(), 3);

                par = "U_U2_OUT_MIN";
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0I1, Tester.MUX6.MUX0I0, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 4, 5, 0, 0, 6, 0, 0);
                // This step waits 500 ms instead of 100 ms after switching, before it reads the U2
                // output.
                wait.ms(500);
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                frm.Uloz_do_table("U_U2_OUT_MAX", hodnota.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// Measures a current while powered at 3.3 V with Pin_128 on. It then writes the
            /// module-info record, holding the serial number and board version, into the EEPROM
            /// over I2C.
            /// </summary>
            private static void EEPROM_Ikld_MIN()
            {
                string par = "EEPROM_Ikld_MIN";
                double hodnota;
                EEPROM.WRITE_M24C01 EP = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.TELVES_INFO_TYPE_MODUL_ELCOR3);
                // This buffer is replaced by the result of Serialize below, so its first size does
                // not limit what gets written.
                byte[] EPDATA = new byte[EP.moduleInfo.GetStructSize()];

                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0T0, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.MComparator, 0);
                BINNastav(Tester.BINPIN.Pin_128, true);
                ZNastav(3.3, 0);
                wait.ms(1000);

                // CekejNaInterval gives the reading for EEPROM_Ikld_MIN, which is then stored
                // under both the MIN and MAX names.
                CekejNaInterval(par, out hodnota, 3, 100, 4000, 500);
                frm.Uloz_do_table(par, hodnota.ToString(), 2);
                frm.Uloz_do_table("EEPROM_Ikld_MAX", hodnota.ToString(), 2);

                par = "EEPROM_ZAPIS";
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0I0, Tester.MUX3.MUX0I0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0I1, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                // After this one-second pause, the serial number typed in txtVyrC is parsed with
                // Convert.ToUInt32. Non-numeric text throws FormatException and values above
                // UInt32.MaxValue throw OverflowException, which ends the run before anything is
                // written.
                wait.ms(1000);

                //Zápis do EEPROM --> nehlasuji chybu
                EP.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                EP.moduleInfo.PCBver = HeliosVER_DPS();
                // Serialize turns the record into the bytes that ZapisI2C sends to
                // EEPROM_ADDR_T_MODULE_INFO at EEPROM_I2C_address.
                EPDATA = EP.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, EPDATA, 4);
                // EEPROM_ZAPIS is marked OK once ZapisI2C returns. No read-back happens here;
                // comparing the contents is done in EEPROM_TEST.
                frm.Uloz_do_table(par, "OK");

                OdpojSignal();
            }
            /// <summary>
            /// Calibrates at 4.4 V, measures input current under load, output voltage and U2
            /// voltages, then works out efficiency and three resistances from those readings.
            /// </summary>
            private static void KALIBZ0P_4V()
            {
                string par = "KALIBZ0P_4V";
                MUXNastav(Tester.MUX0.MUX0I0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0I0, Tester.MUX7.MUX0T0);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(4.4, 0);
                BINNastav(Tester.BINPIN.Pin_1024, true);
                BINNastav(Tester.BINPIN.Pin_16, true);
                MNastav(Tester.MERVST.MVoltmetr_m, 0);
                wait.ms(500);

                //Kalibrace na V+ = 4.4V             
                double hodnota = KalibZ0(4.4, 0.2);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                ZNastav(4.4, 0); //na svorkach je 4.4 V              

                // NASTAVENI TP7 - GND               
                par = "ZAT_4_4V_Ivst_MIN";
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0T0, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // Pin_32 is switched on before the one-second pause and the input-current reading.
                BINNastav(Tester.BINPIN.Pin_32, true);
                MNastav(Tester.MERVST.MComparator, 0); //TP7               
                wait.ms(1000);

                double Ivst_16ohm, Ivst_med;
                // Ivst_16ohm is used later for the efficiency and all three resistance results, so
                // this reading must come before them.
                CtiPrumer(out Ivst_16ohm, 100, 500); // I_16ohm
                frm.Uloz_do_table(par, Ivst_16ohm.ToString(), 2);
                frm.Uloz_do_table("ZAT_4_4V_Ivst_MAX", Ivst_16ohm.ToString(), 2);

                par = "ZAT_4_4V_Uout_MIN";
                MUXNastav(Tester.MUX0.MUX0I0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0I0, Tester.MUX7.MUX0T0);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.MVoltmetr_m, 0);
                wait.ms(100);
                // Despite its name, Ivst_med receives the output-voltage reading stored as
                // ZAT_4_4V_Uout, and it feeds the efficiency formula below.
                MCti(out Ivst_med);
                frm.Uloz_do_table(par, Ivst_med.ToString(), 3);
                frm.Uloz_do_table("ZAT_4_4V_Uout_MAX", Ivst_med.ToString(), 3);

                par = "ZAT_4_4V_U2_IN_MIN";
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0I1, Tester.MUX2.MUX0I2, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0T0, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 4, 5, 0, 0, 0, 0, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                frm.Uloz_do_table("ZAT_4_4V_U2_IN_MAX", hodnota.ToString(), 3);

                par = "ZAT_4_4V_U2_OUT_MIN";
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0I1, Tester.MUX6.MUX0I0, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 4, 5, 0, 0, 6, 0, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                frm.Uloz_do_table("ZAT_4_4V_U2_OUT_MAX", hodnota.ToString(), 3);

                par = "UCINOST_4_4V_MIN";
                // Efficiency comes from the two readings kept above. For example, Ivst_med = 5 and
                // Ivst_16ohm = 0.5 give 5 × 58.3 / (4.5 × 0.5 × 10) = 291.5 / 22.5 ≈ 12.96.
                // Because the arithmetic is double, a zero current gives Infinity or NaN rather
                // than an exception.
                hodnota = (Ivst_med * 58.3) / ((4.5 * Ivst_16ohm * 10));
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                frm.Uloz_do_table("UCINOST_4_4V_MAX", hodnota.ToString(), 3);

                par = "R_TP9_TP3_MIN";
                MUXNastav(Tester.MUX0.MUX0I1, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0I1, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0T0, Tester.MUX7.MUX0T0);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.MVoltametrLN, 0); //TP7
                wait.ms(100);
                MCti(out hodnota);
                // Each resistance is the measured voltage divided by the earlier input current,
                // taken as an absolute value so a negative reading gives a positive result. For
                // example, −0.3 / 0.15 gives 2.
                hodnota = Math.Abs(hodnota / Ivst_16ohm);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                frm.Uloz_do_table("R_TP9_TP3_MAX", hodnota.ToString(), 3);

                par = "R_TP7_TP5_MIN";
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0I3, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0I0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0T0, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 0, 5, 0, 2, 0, 0, 0);
                MNastav(Tester.MERVST.MVoltametrLN, 0); //TP7
                wait.ms(100);
                MCti(out hodnota);
                hodnota = Math.Abs(hodnota / Ivst_16ohm);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                frm.Uloz_do_table("R_TP7_TP5_MAX", hodnota.ToString(), 3);

                par = "R_TP9_TP6_MIN";
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0I0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0I1, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0T0, Tester.MUX7.MUX0T0);
                DMUXNastav(2, 6, 5, 0, 0, 0, 1, 0);
                MNastav(Tester.MERVST.MVoltametrLN, 0); //TP7
                wait.ms(100);
                MCti(out hodnota);
                hodnota = Math.Abs(hodnota / Ivst_16ohm);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                frm.Uloz_do_table("R_TP9_TP6_MAX", hodnota.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// Runs the same steps as the 4.4 V routine but at 6 V, without the resistance
            /// measurements. Efficiency uses the same formula on this run's readings.
            /// </summary>
            private static void KALIBZ0P_6V()
            {
                string par = "KALIBZ0P_6V";
                MUXNastav(Tester.MUX0.MUX0I0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0I0, Tester.MUX7.MUX0T0);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(6, 0);
                BINNastav(Tester.BINPIN.Pin_1024, true);
                BINNastav(Tester.BINPIN.Pin_16, true);
                MNastav(Tester.MERVST.MVoltmetr_m, 0);
                wait.ms(500);

                //Kalibrace na V+ = 6V              
                double hodnota = KalibZ0(6, 0.2);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                ZNastav(6.0, 0); //na svorkach je 6.0 V              

                // NASTAVENI TP7 - GND               
                par = "ZAT_6V_Ivst_MIN";
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0T0, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                BINNastav(Tester.BINPIN.Pin_32, true);
                MNastav(Tester.MERVST.MComparator, 0); //TP7               
                wait.ms(1000);

                double Ivst_16ohm, Ivst_med;
                CtiPrumer(out Ivst_16ohm, 100, 500); // I_16ohm
                frm.Uloz_do_table(par, Ivst_16ohm.ToString(), 2);
                frm.Uloz_do_table("ZAT_6V_Ivst_MAX", Ivst_16ohm.ToString(), 2);

                par = "ZAT_6V_Uout_MIN";
                MUXNastav(Tester.MUX0.MUX0I0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0I0, Tester.MUX7.MUX0T0);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.MVoltmetr_m, 0);
                wait.ms(100);
                MCti(out Ivst_med);
                frm.Uloz_do_table(par, Ivst_med.ToString(), 3);
                frm.Uloz_do_table("ZAT_6V_Uout_MAX", Ivst_med.ToString(), 3);

                par = "ZAT_6V_U2_IN_MIN";
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0I1, Tester.MUX2.MUX0I2, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0T0, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 4, 5, 0, 0, 0, 0, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                frm.Uloz_do_table("ZAT_6V_U2_IN_MAX", hodnota.ToString(), 3);

                par = "ZAT_6V_U2_OUT_MIN";
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0T0, Tester.MUX3.MUX0T0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0I1, Tester.MUX6.MUX0I0, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 4, 5, 0, 0, 6, 0, 0);
                wait.ms(500);
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                frm.Uloz_do_table("ZAT_6V_U2_OUT_MAX", hodnota.ToString(), 3);

                par = "UCINOST_6V_MIN";
                hodnota = (Ivst_med * 58.3) / ((4.5 * Ivst_16ohm * 10));
                frm.Uloz_do_table(par, hodnota.ToString(), 3);
                frm.Uloz_do_table("UCINOST_6V_MAX", hodnota.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// Compares the record held in the EEPROM with the values EEPROM_Ikld_MIN writes. EP is
            /// filled with the expected serial number and board version, EP_READ is filled from the
            /// bytes read back, and IsEqual decides OK or ERR.
            /// </summary>
            private static void EEPROM_TEST()
            {
                string par = "EEPROM_TEST";
                EEPROM.WRITE_M24C01 EP = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.TELVES_INFO_TYPE_MODUL_ELCOR3);
                EEPROM.WRITE_M24C01 EP_READ = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.TELVES_INFO_TYPE_MODUL_ELCOR3);
                byte[] EPDATA = new byte[EP_READ.moduleInfo.GetStructSize()];

                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0I0, Tester.MUX3.MUX0I0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0I1, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                BINNastav(Tester.BINPIN.Pin_128, true);
                ZNastav(3.3, 0);
                wait.ms(1000);

                // When NecteniI2C returns false, ERR is stored and an exception is thrown. It
                // leaves Parametry and skips OdpojSignal here and all remaining rows, while the
                // finally in Parametry still closes the tester.
                if (!NecteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO)) { frm.Uloz_do_table("EEPROM_TEST", "ERR"); throw new Exception("EEPROM odpovída na více adres"); }
                // The serial number is parsed with the same Convert.ToUInt32 rules as in
                // EEPROM_Ikld_MIN, so bad text throws here as well.
                EP.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                EP.moduleInfo.PCBver = HeliosVER_DPS();
                // The read length is the record's struct size, which matches the buffer allocated
                // above. Deserialize then fills EP_READ from those bytes.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref EPDATA, EP_READ.moduleInfo.GetStructSize(), 4);
                EP_READ.moduleInfo.Deserialize(EPDATA);
                frm.Uloz_do_table(par, EP.IsEqual(EP_READ) ? "OK" : "ERR");

                OdpojSignal();
            }
        }
    }
}
