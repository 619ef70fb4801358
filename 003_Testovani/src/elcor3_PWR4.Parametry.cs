/*
 * Drives the PWR4 test run from the results grid. Parametry selects the rows to test, opens the
 * tester and a USB device, and calls the matching test method for each row that has a name but no
 * stored result. Each test method fills several related rows in one run, so all the names it
 * writes map to one switch case. The test methods set the MUX and DMUX routing, the Z and BIN
 * outputs and the meter mode, read values, store them, and then call OdpojSignal to return the
 * outputs to rest. Tester_Close runs in a finally block however the loop ends.
 */
using System;
using System.Data;
using System.Linq;
using Tester;
using MERICPRUD = Tester.MERVST;
using Telves.Comms.Core.Enums;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_PWR4
        {
            // BIN outputs of the fixture (BINx_TPy: output BINx switches test point TPy)
            const BINPIN BIN10_TP10_NAPAJ = BINPIN.BIN10, BIN11_TP11_KLID_30V = BINPIN.BIN11;

            /// <summary>
            /// Selects the rows to test, then dispatches by PARAMETR name; a row whose name matches
            /// no case is flashed in the grid but nothing is measured for it.
            /// </summary>
            public static void Parametry()
            {
                // The grid must be bound to a DataTable; any other non-null data source makes this
                // cast throw.
                DataTable tableTest = (DataTable)frm.grid.DataSource;
                try
                {
                    // With the TESTUJ column visible, only rows where TESTUJ = 1 are taken; with
                    // it hidden, the empty filter returns every row.
                    DataRow[] tabR = tableTest.Select((frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""));
                    // Returning here still runs the finally block, so Tester_Close is called even
                    // though Tester_Open has not been.
                    if (tabR == null || tabR.Length.Equals(0)) return;

                    // The tester and the USB device are opened only after at least one row has
                    // been selected.
                    Tester_Open("PPZ347", 10);
                    usbC1.Open_Desc("PPZ148C1", 115200);

                    foreach (var row in tabR)
                    {
                        string paramName = row["PARAMETR"].ToString();
                        // Skips rows without a name and rows for which Namereno already returns a
                        // value, so a test method runs only for a row that has no result yet.
                        if (!string.IsNullOrEmpty(paramName) && string.IsNullOrEmpty(Namereno(paramName)))
                        {
                            #region metody
                            frm.Blikej_gridem(paramName);

                            // Several names share a case because the method stores all of them in
                            // one run; for example Iklid_30V_MIN also writes Iklid_30V_MAX and the
                            // U_TP7_30V and U_TP14_30V pairs.
                            switch (paramName)
                            {
                                case "POLE":
                                case "POLE_D_VYR_C":
                                case "TESTER_VYR_C":
                                    Tester_identif();
                                    break;
                                case "VER_DPS":
                                    VER_DPS();
                                    break;
                                case "Iklid_30V_MIN":
                                case "Iklid_30V_MAX":
                                case "U_TP7_30V_MIN":
                                case "U_TP7_30V_MAX":
                                case "U_TP14_30V_MIN":
                                case "U_TP14_30V_MAX":
                                    Iklid_30V_MIN();
                                    break;
                                case "EEPROM_MOD_A_WR":
                                    EEPROM_MOD_A_WR();
                                    break;
                                case "KALIBZ0P_20V":
                                case "U_TP7_20V_MIN":
                                case "U_TP7_20V_MAX":
                                case "U_TP10_20V_MIN":
                                case "U_TP10_20V_MAX":
                                case "U_TP12_20V_MIN":
                                case "U_TP12_20V_MAX":
                                case "U_TP13_20V_MIN":
                                case "U_TP13_20V_MAX":
                                case "U_TP14_ZATEZ_20V_MIN":
                                case "U_TP14_ZATEZ_20V_MAX":
                                case "U_TP11_ZATEZ_20V_MIN":
                                case "U_TP11_ZATEZ_20V_MAX":
                                case "U_TP12_ZATEZ_20V_MIN":
                                case "U_TP12_ZATEZ_20V_MAX":
                                case "I_ZKRAT_20V_MIN":
                                case "I_ZKRAT_20V_MAX":
                                    KALIBZ0P_20V();
                                    break;
                                case "KALIBZ0P_22V":
                                case "I_ZATEZ_22V_MIN":
                                case "I_ZATEZ_22V_MAX":
                                case "U_TP7_ZATEZ_22V_MIN":
                                case "U_TP7_ZATEZ_22V_MAX":
                                case "U_TP4_ZATEZ_22V_MIN":
                                case "U_TP4_ZATEZ_22V_MAX":
                                    KALIBZ0P_22V();
                                    break;
                                case "EEPROM_MOD_A_RD":
                                    EEPROM_MOD_A_RD();
                                    break;
                                    
                                case "Iklid_16V_MIN":
                                case "Iklid_16V_MAX":
                                case "U_TP7_16V_MIN":
                                case "U_TP7_16V_MAX":
                                case "U_TP14_16V_MIN":
                                case "U_TP14_16V_MAX":
                                    Iklid_16V_MIN();
                                    break;
                                case "EEPROM_MOD_B_WR":
                                    EEPROM_MOD_B_WR();
                                    break;
                                case "KALIBZ0P_10V":
                                case "U_TP7_10V_MIN":
                                case "U_TP7_10V_MAX":
                                case "U_TP10_10V_MIN":
                                case "U_TP10_10V_MAX":
                                case "U_TP12_10V_MIN":
                                case "U_TP12_10V_MAX":
                                case "U_TP13_10V_MIN":
                                case "U_TP13_10V_MAX":
                                case "U_TP14_ZATEZ_10V_MIN":
                                case "U_TP14_ZATEZ_10V_MAX":
                                case "U_TP11_ZATEZ_10V_MIN":
                                case "U_TP11_ZATEZ_10V_MAX":
                                case "U_TP12_ZATEZ_10V_MIN":
                                case "U_TP12_ZATEZ_10V_MAX":
                                case "I_ZKRAT_10V_MIN":
                                case "I_ZKRAT_10V_MAX":
                                    KALIBZ0P_10V();
                                    break;
                                case "KALIBZ0P_12V":
                                case "I_ZATEZ_12V_MIN":
                                case "I_ZATEZ_12V_MAX":
                                case "U_TP7_ZATEZ_12V_MIN":
                                case "U_TP7_ZATEZ_12V_MAX":
                                case "U_TP4_ZATEZ_12V_MIN":
                                case "U_TP4_ZATEZ_12V_MAX":
                                    KALIBZ0P_12V();
                                    break;
                                case "EEPROM_MOD_B_RD":
                                    EEPROM_MOD_B_RD();
                                    break;
                            }
                            #endregion
                        }
                    }
                }
                finally { Tester_Close(); }
            }

            /// <summary>
            /// Returns the fixture to rest: BIN outputs set with a single value of 0, every MUX to
            /// XXX, every DMUX to 0, the meter off and Z at 0 and 0. Each test method calls it last
            /// so the next one starts from this state.
            /// </summary>
            static void OdpojSignal()
            {//*** POSLEDNI ZASTAVKA PRO ZRUSENI CHYBOVEHO HLASENI ***
                BINNastav((ushort)0);
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.XXX, MUX7.XXX);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERICPRUD.vyp, 0);
                ZNastav(0, 0);//vypnout zatiz na TP3
            }

            #region ParametrU
            #region Iklid
            /// <summary>
            /// Measures a current with BIN11 on and Z at 15 and 0, then takes two voltage readings
            /// in that same state, routed through MUX7.TP3 with DMUX7 at 2 and then 4.
            /// </summary>
            static void Iklid_30V_MIN()
            {
                string nazev = "Iklid_30V_MIN"; //Iklid_30V_MIN
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.XXX, MUX7.XXX);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // Z is set and given 100 ms before BIN11 is switched on, and the current is read
                // only after a further 1000 ms.
                ZNastav(15, 0);
                wait.ms(100);
                BINNastav(BIN11_TP11_KLID_30V, true);
                MNastav(MERICPRUD.I_ZATEZ_prud_I, 0);
                wait.ms(1000); // cekani na ustaleni proudu

                double x;
                // Uses CtiPrumer with 100 and 500 instead of the single MCti read used for the two
                // voltages below.
                CtiPrumer(out x, 100, 500);
                frm.Uloz_do_table(nazev, x.ToString(), 2); //!!! min max navaznost
                frm.Uloz_do_table("Iklid_30V_MAX", x.ToString(), 2); //!!! min max navaznost

                nazev = "U_TP7_30V_MIN";
                // Only DMUX7 differs between the two voltage steps (2 here, 4 below); the meter is
                // in its off mode for both.
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.KALIBRACE2, MUX7.TP3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                MNastav(MERICPRUD.vyp, 0);
                wait.ms(100);

                MCti(out x);
                frm.Uloz_do_table(nazev, x.ToString(), 2); //!!! min max navaznost                
                frm.Uloz_do_table("U_TP7_30V_MAX", x.ToString(), 2); //!!! min max navaznost   

                //U_TP14_30V_MIN
                nazev = "U_TP14_30V_MIN";
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.KALIBRACE2, MUX7.TP3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                MNastav(MERICPRUD.vyp, 0);
                wait.ms(100);

                MCti(out x);
                frm.Uloz_do_table(nazev, x.ToString(), 2); //!!! min max navaznost               
                frm.Uloz_do_table("U_TP14_30V_MAX", x.ToString(), 2); //!!! min max navaznost

                OdpojSignal();//*** POSLEDNI ZASTAVKA PRO ZRUSENI CHYBOVEHO HLASENI ***
            }// Iklid_30V_MIN
            #endregion Iklid

            #region EEPROM
            /// <summary>
            /// Writes the VZ7 module-info record, filled with the form's serial number and the PCB
            /// version, to the EEPROM over I2C with BIN10 on.
            /// </summary>
            static void EEPROM_MOD_A_WR()
            {
                string nazev = "EEPROM_MOD_A_WR";
                EEPROM.WRITE_M24C01 w = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.TYP_MODULE_INFO_VZ7);
                // This buffer is replaced by the array Serialize returns, so only that later
                // assignment decides what is written.
                byte[] ba = new byte[w.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.TP15_TP16, MUX3.TP15_TP16, MUX4.XXX, MUX5.XXX, MUX6.TP15_TP16, MUX7.XXX);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(3.3, 3.3);
                BINNastav(BIN10_TP10_NAPAJ, true);
                wait.ms(1000);
                // zapis
                w.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                // Together with the serial number above, these are the only fields set before
                // serializing; the rest keep the values they have after construction.
                w.moduleInfo.PCBver = HeliosVER_DPS();

                ba = w.moduleInfo.Serialize();
                // Writes the whole serialized record starting at offset EEPROM_ADDR_T_MODULE_INFO.
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ba, 4);
                // OK is stored without reading the data back; an exception from the conversion or
                // the write would end the method before this line.
                frm.Uloz_do_table(nazev, "OK");

                OdpojSignal();//*** POSLEDNI ZASTAVKA PRO ZRUSENI CHYBOVEHO HLASENI
            }//EEPROM_MOD_A_WR
            #endregion EEPROM
            #endregion ParametrU
        }
    }
}
