/*
 * Runs the elcor3_PWR4ver02 test set, driven by the rows of the main form's grid. Parametry opens
 * the tester and the usbC1 link. It walks the selected rows and dispatches each parameter name to
 * a test method, then closes the tester in a finally block. Each test method takes one or more
 * readings, stores each as both the _MIN and _MAX row, and ends with OdpojSignal so the next test
 * starts from the same idle fixture state. The EEPROM methods read or write the module info record
 * at a fixed I2C address and offset. KONT_VYR_CISLA aborts the whole run by throwing when the
 * stored serial number does not match.
 */
using System;
using System.Data;
using EEPROM;
using Tester;
using Telves.Comms.Core.Enums;


namespace Testovani
{
    static partial class Testy
    {
        public static class elcor3_PWR4ver02
        {
            /// <summary>
            /// Shared by the three EEPROM methods. They are the I2C device address and the byte
            /// offset where the module info record starts.
            /// </summary>
            static byte EEPROM_I2C_address = 0xA2;
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;

            /// <summary>
            /// The entry point. It runs the tests for the selected grid rows in grid order, so
            /// EEPROM_MOD_AZ_WR and EEPROM_MOD_AZ_RD run in whatever order their rows appear.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken. When
                    // it is hidden, the empty filter makes DataTable.Select return every row.
                    DataRow[] selectedRows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");

                    // This return is inside the try block, so the finally block still calls
                    // Tester_Close even though Tester_Open has not run yet.
                    if ((selectedRows == null) || (selectedRows.Length.Equals(0)))
                        return;

                    Tester_Open("PPZ389", 10);
                    usbC1.Open_Desc("PPZ148C1", 115200);

                    foreach (DataRow row in selectedRows)
                    {
                        string nazPar = row["PARAMETR"].ToString();
                        // Rows with no name are skipped, and so are rows for which Namereno
                        // returns text. One test method fills a whole group of rows. If Namereno
                        // reports those rows as filled, the later names of the same group do not
                        // run the test again.
                        if (String.IsNullOrEmpty(nazPar) || (!String.IsNullOrEmpty(Namereno(nazPar)))) continue;

                        frm.Blikej_gridem(nazPar);

                        // Each case group maps every row name that a test method writes to that
                        // method. Any name in the group starts the full method. Names not listed
                        // here are skipped without a result.
                        switch (nazPar)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif(); break;
                            case "VER_DPS": VER_DPS(); break;
                            case "KONT_VYR_CISLA": KONT_VYR_CISLA(); break;
                            case "EEPROM_MOD_AZ_RD": EEPROM_MOD_AZ_RD(); break;
                            case "EEPROM_MOD_AZ_WR": EEPROM_MOD_AZ_WR(); break;

                            case "I_ZATEZ_22V_MIN":
                            case "I_ZATEZ_22V_MAX":
                            case "U_TP6_ZATEZ_22V_MIN":
                            case "U_TP6_ZATEZ_22V_MAX":
                            case "U_TP4_ZATEZ_22V_MIN":
                            case "U_TP4_ZATEZ_22V_MAX":
                            case "U_TP12_ZATEZ_22V_MIN":
                            case "U_TP12_ZATEZ_22V_MAX":
                            case "U_D3_MIN":
                            case "U_D3_MAX":
                            case "U_D4_MIN":
                            case "U_D4_MAX":
                            case "U_TP6_BAT_MIN":
                            case "U_TP6_BAT_MAX":
                                I_ZATEZ_22V_MIN();
                                break;

                            case "Iklid_30V_MIN":
                            case "Iklid_30V_MAX":
                            case "U_TP6_30V_MIN":
                            case "U_TP6_30V_MAX":
                            case "U_TP12_30V_MIN":
                            case "U_TP12_30V_MAX":
                                Iklid_30V_MIN();
                                break;

                            case "R21_MIN":
                            case "R21_MAX":
                                R21_MIN();
                                break;

                            case "U_R1_MIN":
                            case "U_R1_MAX":
                                U_R1_MIN();
                                break;

                            case "U_TP6_20V_MIN":
                            case "U_TP6_20V_MAX":
                            case "U_TP9_20V_MIN":
                            case "U_TP9_20V_MAX":
                            case "U_TP11_20V_MIN":
                            case "U_TP11_20V_MAX":
                            case "U_TP13_20V_MIN":
                            case "U_TP13_20V_MAX":
                            case "U_TP12_ZATEZ_20V_MIN":
                            case "U_TP12_ZATEZ_20V_MAX":
                            case "U_TP10_ZATEZ_20V_MIN":
                            case "U_TP10_ZATEZ_20V_MAX":
                            case "U_TP11_ZATEZ_20V_MIN":
                            case "U_TP11_ZATEZ_20V_MAX":
                            case "I_ZKRAT_20V_MIN":
                            case "I_ZKRAT_20V_MAX":
                                U_TP6_20V_MIN();
                                break;
                        }
                    }

                }
                finally
                {
                    // Runs on normal completion, on the early return, and when a test throws, for
                    // example the serial number check in KONT_VYR_CISLA.
                    Tester_Close();
                }
            }
            #region Metody obecné
            /// <summary>
            /// Puts the fixture into the common idle state that every test method leaves behind. It
            /// clears all BIN pins, sets every MUX to 7 and every DMUX to 0, sets the meter to
            /// volts and sets ZNastav to zero.
            /// </summary>
            static void OdpojSignal()
            {
                BINNastav(0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)7, (MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.V, 0);
                ZNastav(0, 0);
            }

            #endregion


            #region Identifikační parametry

            /// <summary>
            /// Reads the module info record back from the EEPROM and checks only its serial number
            /// against the number typed on the form. It shares its fixture setup with the two
            /// EEPROM methods below.
            /// </summary>
            static void KONT_VYR_CISLA()
            {
                String nazPar = "KONT_VYR_CISLA";

                WRITE_M24C01 moduleAZ = new WRITE_M24C01(TYP_MODULE_INFO.M24C01_C2_info);

                var buf = new byte[moduleAZ.moduleInfo.GetStructSize()];

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)6, (MUX3)6, (MUX4)7, (MUX5)7, (MUX6)6, (MUX7)7);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(10.0, 3.3);
                BINNastav(BINPIN.PORT1_PIN11_99m2222, true);
                BINNastav(BINPIN.PORT1_PIN9_99m2222, true);
                MNastav(MERVST.mA, 0);
                wait.ms(100);

                // Reads exactly GetStructSize bytes, since buf was sized from the same record, and
                // then deserializes them into moduleAZ.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buf, buf.Length, 4);
                moduleAZ.moduleInfo.Deserialize(buf);
                // Convert.ToUInt32 throws FormatException for non-numeric text and
                // OverflowException for values above uint.MaxValue. Either exception aborts the
                // run before OK or ERR is stored.
                frm.Uloz_do_table(nazPar, moduleAZ.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text) ? "OK" : "ERR");
                // If Stav reports the row as failed, the exception leaves Parametry through its
                // finally block. The remaining rows are not tested, and OdpojSignal here is
                // skipped.
                if (!Stav(nazPar)) throw new Exception("Špatně zapsané výrobní číslo");

                OdpojSignal();
            }

            /// <summary>
            /// Builds the expected record from the form's serial number and HeliosVER_DPS(). It
            /// reads the stored record and stores OK only if IsEqual finds the two records equal.
            /// Nothing is written.
            /// </summary>
            static void EEPROM_MOD_AZ_RD()
            {
                String nazPar = "EEPROM_MOD_AZ_RD";

                WRITE_M24C01 writeExtEEPROM = new WRITE_M24C01(TYP_MODULE_INFO.M24C01_C2_info);
                WRITE_M24C01 readExtEEPROM = new WRITE_M24C01(TYP_MODULE_INFO.M24C01_C2_info);
                // The buffer has a fixed size of 128 bytes, but the read below asks for only
                // GetStructSize bytes. Deserialize receives the whole array.
                var buf = new byte[128];

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)6, (MUX3)6, (MUX4)7, (MUX5)7, (MUX6)6, (MUX7)7);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(10.0, 3.3);
                BINNastav(BINPIN.PORT1_PIN11_99m2222, true);
                BINNastav(BINPIN.PORT1_PIN9_99m2222, true);
                wait.ms(1000);

                writeExtEEPROM.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                writeExtEEPROM.moduleInfo.PCBver = HeliosVER_DPS();

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buf, readExtEEPROM.moduleInfo.GetStructSize(), 4);
                readExtEEPROM.moduleInfo.Deserialize(buf);
                // The comparison covers the whole record as IsEqual defines it, not only the
                // serial number as in KONT_VYR_CISLA.
                frm.Uloz_do_table(nazPar, writeExtEEPROM.IsEqual(readExtEEPROM)?  "OK" : "ERR");

                OdpojSignal();
            }
            /// <summary>
            /// Writes a fresh module info record built from the form's serial number and
            /// HeliosVER_DPS(). Other record fields keep the values they have after construction
            /// with TYP_MODULE_INFO.M24C01_C2_info.
            /// </summary>
            static void EEPROM_MOD_AZ_WR()
            {
                String nazPar = "EEPROM_MOD_AZ_WR";

                WRITE_M24C01 writeExtEEPROM = new WRITE_M24C01(TYP_MODULE_INFO.M24C01_C2_info);

                var buf = new byte[writeExtEEPROM.moduleInfo.GetStructSize()];

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)6, (MUX3)6, (MUX4)7, (MUX5)7, (MUX6)6, (MUX7)7);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(10.0, 3.3);
                BINNastav(BINPIN.PORT1_PIN11_99m2222, true);
                BINNastav(BINPIN.PORT1_PIN9_99m2222, true);
                wait.ms(1000);

                writeExtEEPROM.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                writeExtEEPROM.moduleInfo.PCBver = HeliosVER_DPS();
                // Serialize returns a new array, so the buffer allocated above is replaced and
                // never used.
                buf = writeExtEEPROM.moduleInfo.Serialize();

                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buf, 4);

                // OK is stored without reading the record back. EEPROM_MOD_AZ_RD is the step that
                // compares the written record.
                frm.Uloz_do_table(nazPar, "OK");

                OdpojSignal();
            }



            #endregion

            #region Testy

            /// <summary>
            /// Fills fourteen rows from seven readings. BIN pin 11 is set first and pin 0 follows
            /// after 1000. Those pins stay set through the later readings until pin 11 is turned
            /// off before the U_D4 reading.
            /// </summary>
            static void I_ZATEZ_22V_MIN()
            {
                String nazPar = "I_ZATEZ_22V_MIN";
                double nameno = 0;

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)7, (MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(7.0, 3.6);
                BINNastav(BINPIN.PORT1_PIN11_99m2222, true);
                wait.ms(1000);

                BINNastav(BINPIN.PORT1_PIN0_99m2222, true);
                MNastav(MERVST.mA, 0);
                wait.ms(100);

                MCti(out nameno);
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("I_ZATEZ_22V_MAX", nameno.ToString(), 2);

                nazPar = "U_TP6_ZATEZ_22V_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                MNastav(MERVST.V, 0);
                wait.ms(100);

                MCti(out nameno);
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("U_TP6_ZATEZ_22V_MAX", nameno.ToString(), 2);

                nazPar = "U_TP4_ZATEZ_22V_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)5);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1);
                MNastav(MERVST.mV, 0);

                wait.ms(100);

                MCti(out nameno);
                // The mV reading is scaled by 16 before it is stored. For example, a reading of
                // 250 is stored as 4000.
                nameno *= 16;
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("U_TP4_ZATEZ_22V_MAX", nameno.ToString(), 2);

                nazPar = "U_TP12_ZATEZ_22V_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                MNastav(MERVST.V, 0);
                wait.ms(100);

                MCti(out nameno);
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("U_TP12_ZATEZ_22V_MAX", nameno.ToString(), 2);


                nazPar = "U_D3_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)3, (MUX5)7, (MUX6)7, (MUX7)2);
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 2);
                MNastav(MERVST.V, 0);
                wait.ms(100);

                MCti(out nameno);
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("U_D3_MAX", nameno.ToString(), 2);

                nazPar = "U_D4_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)3, (MUX5)7, (MUX6)7, (MUX7)2);
                DMUXNastav(0, 0, 0, 0, 5, 0, 0, 2);
                BINNastav(BINPIN.PORT1_PIN7_99m2222, true);
                // From here on, pin 7 is on and pin 11 is off. The U_D4 and U_TP6_BAT readings use
                // this pin state.
                BINNastav(BINPIN.PORT1_PIN11_99m2222, false);
                MNastav(MERVST.V, 0);
                wait.ms(100);

                MCti(out nameno);
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("U_D4_MAX", nameno.ToString(), 2);

                nazPar = "U_TP6_BAT_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                DMUXNastav(0, 0, 0, 0, 5, 0, 0, 2);
                BINNastav(BINPIN.PORT1_PIN7_99m2222, true);
                BINNastav(BINPIN.PORT1_PIN11_99m2222, false);
                MNastav(MERVST.V, 0);
                wait.ms(100);
                MCti(out nameno);
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("U_TP6_BAT_MAX", nameno.ToString(), 2);

                OdpojSignal();

            }

            /// <summary>
            /// Fills six rows. The first current is taken after 1000 with CtiPrumer instead of a
            /// single MCti. The two voltage readings follow on the MUX6 2 and MUX7 3 routing, with
            /// DMUX7 set to 2 and then to 4.
            /// </summary>
            static void Iklid_30V_MIN()
            {
                String nazPar = "Iklid_30V_MIN";


                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)7, (MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(15.0, 0);
                wait.ms(100);

                BINNastav(BINPIN.PORT1_PIN11_99m2222, true);
                MNastav(MERVST.mA, 0);
                wait.ms(1000);

                double value;
                // Only the current row uses CtiPrumer. The voltage rows below use one MCti reading
                // each.
                CtiPrumer(out value, 100, 500);
                frm.Uloz_do_table(nazPar, value.ToString(), 2);

                frm.Uloz_do_table("Iklid_30V_MAX", value.ToString(), 2);


                nazPar = "U_TP6_30V_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                MNastav(MERVST.V, 0);
                wait.ms(100);

                MCti(out value);
                frm.Uloz_do_table(nazPar, value.ToString(), 2);
                frm.Uloz_do_table("U_TP6_30V_MAX", value.ToString(), 2);

                nazPar = "U_TP12_30V_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                MNastav(MERVST.V, 0);
                wait.ms(100);

                MCti(out value);
                frm.Uloz_do_table(nazPar, value.ToString(), 2);
                frm.Uloz_do_table("U_TP12_30V_MAX", value.ToString(), 2);

                OdpojSignal();

            }

            /// <summary>
            /// Same single MERVST.Ohm4W reading as in the PWR3 set, with no ZNastav or BIN pin
            /// setup before it.
            /// </summary>
            static void R21_MIN()
            {
                String nazPar = "R21_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)2, (MUX6)7, (MUX7)5);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5);
                MNastav(MERVST.Ohm4W, 0);

                wait.ms(500);

                double value;
                MCti(out value);
                frm.Uloz_do_table(nazPar, value.ToString(), 2);

                frm.Uloz_do_table("R21_MAX", value.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Sets BINPIN.BIN5 and waits 1000, then adds pin 0 and waits another 1000 before one
            /// voltage reading.
            /// </summary>
            static void U_R1_MIN()
            {
                String nazPar = "U_R1_MIN";

                double nameno = 0;

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)7, (MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                ZNastav(5.0, 0);
                BINNastav(BINPIN.BIN5, true);

                wait.ms(1000);
                BINNastav(BINPIN.PORT1_PIN0_99m2222, true);
                MNastav(MERVST.V, 0);

                wait.ms(1000);

                MCti(out nameno);

                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);

                frm.Uloz_do_table("U_R1_MAX", nameno.ToString(), 2);

                OdpojSignal();

            }
            /// <summary>
            /// Fills sixteen rows. Four unloaded voltages are read first. Three readings are then
            /// taken with BIN pin 8 on, and a current reading follows with pin 8 off and pin 4 on.
            /// </summary>
            static void U_TP6_20V_MIN()
            {
                String nazPar = "U_TP6_20V_MIN";
                double nameno = 0;

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                ZNastav(5.0, 0);
                BINNastav(BINPIN.PORT1_PIN11_99m2222, true);
                MNastav(MERVST.V, 0);
                wait.ms(100);

                MCti(out nameno);
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("U_TP6_20V_MAX", nameno.ToString(), 2);

                nazPar = "U_TP9_20V_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)3, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 2);
                MNastav(MERVST.V, 0);
                wait.ms(100);

                MCti(out nameno);
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("U_TP9_20V_MAX", nameno.ToString(), 2);

                nazPar = "U_TP11_20V_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                MNastav(MERVST.V, 0);
                wait.ms(100);

                MCti(out nameno);
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("U_TP11_20V_MAX", nameno.ToString(), 2);

                nazPar = "U_TP13_20V_MIN";

                MUXNastav((MUX0)7, (MUX1)3, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.V, 0);
                wait.ms(100);

                MCti(out nameno);
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("U_TP13_20V_MAX", nameno.ToString(), 2);

                nazPar = "U_TP12_ZATEZ_20V_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                // Pin 8 stays on for this reading and the next two, until it is switched off
                // below.
                BINNastav(BINPIN.PORT1_PIN8_99m2222, true);
                MNastav(MERVST.V, 0);
                wait.ms(100);

                MCti(out nameno);
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("U_TP12_ZATEZ_20V_MAX", nameno.ToString(), 2);

                nazPar = "U_TP10_ZATEZ_20V_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                MNastav(MERVST.V, 0);
                wait.ms(100);

                MCti(out nameno);
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("U_TP10_ZATEZ_20V_MAX", nameno.ToString(), 2);

                nazPar = "U_TP11_ZATEZ_20V_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                MNastav(MERVST.V, 0);
                wait.ms(100);

                MCti(out nameno);
                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);
                frm.Uloz_do_table("U_TP11_ZATEZ_20V_MAX", nameno.ToString(), 2);

                // Pin 8 is turned off before the current reading. Pin 11, set at the start, stays
                // on.
                BINNastav(BINPIN.PORT1_PIN8_99m2222, false);
                wait.ms(100);


                nazPar = "I_ZKRAT_20V_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)7, (MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(100);

                // The current reading is taken with all MUX at 7 and all DMUX at 0, in MERVST.mA
                // mode.
                BINNastav(BINPIN.PORT1_PIN4_99m2222, true);
                MNastav(MERVST.mA, 0);
                wait.ms(100);
                MCti(out nameno);

                frm.Uloz_do_table(nazPar, nameno.ToString(), 2);

                frm.Uloz_do_table("I_ZKRAT_20V_MAX", nameno.ToString(), 2);

                OdpojSignal();
            }


            #endregion


        }
    }
}
