/*
 * Runs a 2G modem test sequence on a hardware tester. Parametry selects the grid rows to test,
 * opens the tester and two USB serial channels, then sends each parameter name to a routine. Each
 * routine sets MUX/DMUX routing, supplies and BIN outputs, measures or talks to the board, and
 * writes results into the grid through frm.Uloz_do_table. Most routines end with OdpojSignal,
 * which returns routing and supplies to a disconnected state so the next routine starts from a
 * known setup. The routines share static state (the tester, usbC1, the form), so grid order
 * matters, and a thrown exception ends the loop through Parametry's finally block.
 */
using System;
using System.Windows.Forms;
namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_modemu_2G
        {
            public static void Parametry()
            {
                // The cast sits outside the try, so a DataSource that is not a DataTable throws
                // before any hardware is opened and before the finally block is reached.
                System.Data.DataTable dtbl = ((System.Data.DataTable)frm.grid.DataSource);
                try
                {
                    // When the TESTUJ column is visible, only rows flagged TESTUJ = 1 are taken;
                    // otherwise the empty filter makes DataTable.Select return every row in table
                    // order.
                    System.Data.DataRow[] rows = dtbl.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With nothing selected no tester is opened, but the return still passes
                    // through the finally block, so OdpojModem and Tester_Close run anyway.
                    if ((rows == null) || rows.Length.Equals(0)) return;
                    // The operation id from the form decides which tester descriptor is opened;
                    // any id not listed falls to PPZ301.
                    switch (frm.id_operace_input)
                    {
                        case 68:
                        case 71:
                            Tester_Open("PPZ394", 10);
                            // Only for operations 68 and 71 are the shared ini, path_ini and
                            // vyr_c_modemu fields cleared, so values left by an earlier call are
                            // not reused in this run.
                            ini = null;
                            path_ini = string.Empty;
                            vyr_c_modemu = string.Empty;
                            break;
                        case 53:
                            Tester_Open("PPZ366", 10);
                            break;
                        default:
                            Tester_Open("PPZ301", 10);
                            break;
                    }
                    // Both USB serial channels start at 9600 Bd. TIME_PULZ_ON_MIN calls Open_Desc
                    // on usbC1 again at 115200, and nothing in this class sets it back afterwards.
                    usbC0.Open_Desc("PPZ148C0", 9600);
                    usbC1.Open_Desc("PPZ148C1", 9600);
                    foreach (System.Data.DataRow row in rows)
                    {
                        string name = row["PARAMETR"].ToString();
                        // A row is skipped when its PARAMETR is empty or when Namereno returns a
                        // non-empty string. Several names below share one routine that stores
                        // results for all of them. For example, TIME_PULZ_ON_MIN also fills every
                        // row from VDD_EXT_28V_MIN to U_TP8_LOGOUT_OFF_MAX.
                        if (string.IsNullOrEmpty(name) || !string.IsNullOrEmpty(Namereno(name))) continue;
                        frm.Blikej_gridem(name);
                        // Names not listed here fall through the switch and do nothing. Each case
                        // sets up its own routing, so the order of the selected rows is the order
                        // in which the hardware steps run.
                        switch (name)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "KONT_VYR_CISLA":
                                KONT_VYR_CISLA();
                                break;
                            case "EEPROM_WR":
                                EEPROM_WR();
                                break;
                            case "PROG_MODEM":
                                PROG_MODEM();
                                break;
                            case "KALIBZ0P_3V0":
                            case "I_KLID_MIN":
                            case "I_KLID_MAX":
                                KALIBZ0P_3V0();
                                break;
                            case "TIME_PULZ_ON_MIN":
                            case "TIME_PULZ_ON_MAX":
                            case "VDD_EXT_28V_MIN":
                            case "VDD_EXT_28V_MAX":
                            case "U_TP8_LOGOUT_ON_MIN":
                            case "U_TP8_LOGOUT_ON_MAX":
                            case "TEST_MODEM":
                            case "IKL_VBAT_SLEEP_MIN":
                            case "IKL_VBAT_SLEEP_MAX":
                            case "IVST_55_MIN":
                            case "IVST_55_MAX":
                            case "U_NAP38_5V5_MIN":
                            case "U_NAP38_5V5_MAX":
                            case "IVST_30_MIN":
                            case "IVST_30_MAX":
                            case "U_TP8_LOGOUT_OFF_MIN":
                            case "U_TP8_LOGOUT_OFF_MAX":
                                TIME_PULZ_ON_MIN();
                                break;
                            case "U_TP15_25V_MIN":
                            case "U_TP15_25V_MAX":
                            case "U_R32_MIN":
                            case "U_R32_MAX":
                            case "U_INA230_25V_MIN":
                            case "U_INA230_25V_MAX":
                            case "IKL_INA230_MIN":
                            case "IKL_INA230_MAX":
                                U_TP15_25V_MIN();
                                break;
                            case "EEPROM_RD":
                                EEPROM_RD();
                                break;
                            case "IVST_55_ZAT_MIN":
                            case "IVST_55_ZAT_MAX":
                            case "IVST_30_ZAT_MIN":
                            case "IVST_30_ZAT_MAX":
                            case "UNAP38_3_ZAT_MIN":
                            case "UNAP38_3_ZAT_MAX":
                            case "U_TP_Q1_Q4_MIN":
                            case "U_TP_Q1_Q4_MAX":
                                IVST_55_ZAT_MIN();
                                break;
                            case "Q2_UBYT_MIN":
                            case "Q2_UBYT_MAX":
                            case "Q2_DISCON_TP17_MIN":
                            case "Q2_DISCON_TP17_MAX":
                            case "NAP_GG_55_MIN":
                            case "NAP_GG_55_MAX":
                            case "NAP_GG_20_MIN":
                            case "NAP_GG_20_MAX":
                                Q2_UBYT_MIN();
                                break;
                            case "U1_NAP_MIN":
                            case "U1_NAP_MAX":
                                U1_NAP_MIN();
                                break;
                            case "U2_NAP_MIN":
                            case "U2_NAP_MAX":
                                U2_NAP_MIN();
                                break;
                            case "MOD_I_klid_MIN":
                            case "MOD_I_klid_MAX":
                            case "MOD_I_SLEEP_MIN":
                            case "MOD_I_SLEEP_MAX":
                                MOD_I_klid_MIN();
                                break;
                            case "PRACOVISTE":
                                PRACOVISTE();
                                break;
                            case "KOM_KONT_VYR_CISLA":
                            case "KOM_TYP_MODEMU":
                                KOM_KONT_VYR_CISLA();
                                break;
                            case "KOM_I_KLID_MIN":
                            case "KOM_I_KLID_MAX":
                            case "KOM_I_SLEEP_MIN":
                            case "KOM_I_SLEEP_MAX":
                                KOM_I_KLID_MIN();
                                break;
                            case "TYP_MODEMU_MODEM":
                            case "TEST_AT":
                            case "ECHO_OFF":
                            case "SIM_OK":
                            case "VERZE_FW_MODEMU":
                            case "IMEI":
                            case "SILA_SIGNALU":
                                KOMUNIKACE_MODEM();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return, and after any exception from
                    // a routine (missing SIM, bad serial number, missing command file). In every
                    // case the modem is disconnected and the tester closed before Parametry exits.
                    OdpojModem();
                    Tester_Close();
                }
            }
            /// <summary>
            /// Brings the fixture to a neutral state: BIN outputs cleared, both supply values zero,
            /// all eight MUX channels unconnected, all DMUX slots zero, then a 200 ms pause.
            /// Routines call it as their last step, so an exception thrown part-way through a
            /// routine skips it.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                          Tester.MUX1.MUX1_Nezapojen,
                          Tester.MUX2.MUX2_Nezapojen,
                          Tester.MUX3.MUX3_Nezapojen,
                          Tester.MUX4.MUX4_Nezapojen,
                          Tester.MUX5.MUX5_Nezapojen,
                          Tester.MUX6.MUX6_Nezapojen,
                          Tester.MUX7.MUX7_Nezapojen);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// Reads the module-info block back from the EEPROM and checks that its serialNo equals
            /// the number typed in frm.txtVyrC. Routing, 3 V supply and meter setting are the same
            /// as in EEPROM_WR and EEPROM_RD. A mismatch stores ERR and can throw, which stops the
            /// whole Parametry run.
            /// </summary>
            private static void KONT_VYR_CISLA()
            {

                string name = "KONT_VYR_CISLA";
                var eeprom = new global::EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.Helios);
                // The read length follows GetStructSize of the Helios module-info structure, so
                // buffer size and Deserialize input stay tied to the same type.
                byte[] dataRd = new byte[eeprom.moduleInfo.GetStructSize()];

                MUXNastav(  Tester.MUX0.MUX0_Nezapojen,
                            Tester.MUX1.MUX1_Nezapojen,
                            Tester.MUX2.MUX2_3_3V,
                            Tester.MUX3.MUX3_3_3V,
                            Tester.MUX4.MUX4_Nezapojen,
                            Tester.MUX5.MUX5_Nezapojen,
                            Tester.MUX6.MUX6_3_3V,
                            Tester.MUX7.MUX7_Nezapojen);

                DMUXNastav(0,
                           0,
                           (UInt16)Tester.DMUX6.DMUX6_R53_Rezistor53,
                           (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2,
                           0,
                           0,
                           (UInt16)Tester.DMUX6.DMUX6_R53_Rezistor53,
                           0);

                //Napájení na 3V
                ZNastav(3.0, 3.0);

                BINNastav(Tester.BINPIN.BIN4, true);

                MNastav(Tester.MERVST.MERV_5, 0);
                wait.ms(100);
                // CteniI2C fills dataRd from EEPROM_ADDR_T_MODULE_INFO on the device at
                // EEPROM_I2C_address. The 100 ms pause before it follows power-on through BIN4.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref dataRd, dataRd.Length, 4);
                eeprom.moduleInfo.Deserialize(dataRd);

                // Convert.ToUInt32 throws FormatException for non-numeric text and
                // OverflowException above 4294967295. An invalid serial in the form therefore
                // aborts the run instead of storing ERR.
                frm.Uloz_do_table(name, (((eeprom.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text))) ? "OK" : "ERR"));
                // When Stav(name) returns false the method throws, so no later parameter is tested
                // for this board and the OdpojSignal call below is not reached.
                if (!Stav(name))
                    throw new Exception("Špatně zapsané výrobní číslo");
                OdpojSignal();
            }
            /// <summary>
            /// Writes the module-info block: serialNo from the form's serial field and PCBver from
            /// HeliosVER_DPS, serialized and written over I2C at EEPROM_ADDR_T_MODULE_INFO. The row
            /// is set to OK right after the write without reading it back; EEPROM_RD and
            /// KONT_VYR_CISLA do the comparison.
            /// </summary>
            private static void EEPROM_WR()
            {
                string name = "EEPROM_WR";
                var eeprom = new global::EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.Helios);
                byte[] dataWr = new byte[eeprom.moduleInfo.GetStructSize()];

                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                            Tester.MUX1.MUX1_Nezapojen,
                            Tester.MUX2.MUX2_3_3V,
                            Tester.MUX3.MUX3_3_3V,
                            Tester.MUX4.MUX4_Nezapojen,
                            Tester.MUX5.MUX5_Nezapojen,
                            Tester.MUX6.MUX6_3_3V,
                            Tester.MUX7.MUX7_Nezapojen);

                DMUXNastav(0,
                           0,
                           (UInt16)Tester.DMUX6.DMUX6_R53_Rezistor53,
                           (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2,
                           0,
                           0,
                           (UInt16)Tester.DMUX6.DMUX6_R53_Rezistor53,
                           0);

                //Napájení na 3V
                ZNastav(3.0, 3.0);

                BINNastav(Tester.BINPIN.BIN4, true);

                MNastav(Tester.MERVST.MERV_5, 0);
                wait.ms(100);
                // Same conversion rules as in KONT_VYR_CISLA: a non-numeric or too large serial
                // throws before anything is written to the EEPROM.
                eeprom.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eeprom.moduleInfo.PCBver = HeliosVER_DPS();
                dataWr = eeprom.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, dataWr, 4);

                frm.Uloz_do_table(name, "OK");
                OdpojSignal();
            }
            /// <summary>
            /// Programs the modem from a command file and reads its identity. After powering at 3.3
            /// V and connecting serial C1, it checks the SIM, sends each file line expecting OK,
            /// then reads the IMEI and firmware revision into the IMEI and VER_SW_MODEM rows. It
            /// ends by sending POWER_DOWN, raising BIN7 for 3 s and calling OdpojSignal.
            /// </summary>
            private static void PROG_MODEM()
            {
                string name = "PROG_MODEM";
                string fw = string.Empty;
                string imei = string.Empty;
                string FW_VER = string.Empty;
                string msgRET = string.Empty;

                // The file path is StartupPath joined by plain string concatenation with the PATH
                // cell of grid row frm.idRowGrid, so PATH must begin with a directory separator.
                // This local path_ini hides the class-level path_ini that Parametry clears.
                string path_ini = (System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString());
                // A missing file throws before any supply or routing is set, which ends the
                // Parametry loop.
                if (!System.IO.File.Exists(path_ini)) throw new Exception("(!File.Exists(" + path_ini + "))");

                // The first routing connects serial C0 and Q3 but leaves MUX7 unconnected. Serial
                // C1 on MUX7, and Q2 in DMUX slot 7, are added only after BIN4 and a 100 ms pause.
                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                            Tester.MUX1.MUX1_Nezapojen,
                            Tester.MUX2.MUX2_1v2,
                            Tester.MUX3.MUX3_Nezapojen,
                            Tester.MUX4.MUX4_serial_C0,
                            Tester.MUX5.MUX5_Q3_Tranzistor_Q3,
                            Tester.MUX6.MUX6_GND,
                            Tester.MUX7.MUX7_Nezapojen);

                DMUXNastav(0,
                           0,
                           0,
                           0,
                           6,
                           (UInt16)Tester.DMUX5.DMUX5_Q3_Tranzistor_Q3,
                           0,
                           0);

                //Napájení na 3,3V
                ZNastav(3.3, 0);

                BINNastav(Tester.BINPIN.BIN4, true);

                wait.ms(100);
                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                            Tester.MUX1.MUX1_Nezapojen,
                            Tester.MUX2.MUX2_1v2,
                            Tester.MUX3.MUX3_Nezapojen,
                            Tester.MUX4.MUX4_serial_C0,
                            Tester.MUX5.MUX5_Q3_Tranzistor_Q3,
                            Tester.MUX6.MUX6_GND,
                            Tester.MUX7.MUX7_serial_C1);
                DMUXNastav(0,
                           0,
                           0,
                           0,
                           6,
                           (UInt16)Tester.DMUX5.DMUX5_Q3_Tranzistor_Q3,
                           0,
                           (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2);
                // The 5 s pause comes before the first AT exchange on usbC1.
                wait.s(5);

                // ModemAnswer sends CPIN on usbC1 and expects CPIN_OK, with repeatWakeup as its
                // repeat argument. Failure throws and skips programming, the identity reads and
                // the power-down steps.
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                    throw new Exception("Nebyla vložená SIM karta");

                MonitorPrint("\r\n==========\r\nzápis ze souboru");
                // Each line of the file, empty ones included, is sent as a command that must
                // answer OK. The first failing line is kept in msgRET and the loop stops. Example:
                // in a three-line file whose second line fails, the row gets ERR with that line's
                // text and the third line is never sent.
                foreach (string s in System.IO.File.ReadAllLines(path_ini))
                {
                    if (!ModemAnswer(usbC1, usbC1, s, OK, repeatRead))
                    {
                        msgRET = s;
                        break;
                    }
                }

                // An empty msgRET means every line answered OK, or the file had no lines at all.
                frm.Uloz_do_table(name, string.IsNullOrEmpty(msgRET) ? "OK" : "ERR(zápis ze souboru " + msgRET + " na 38400Bd)");
                MonitorPrint("\r\n==========\r\nčtení IMEI");
                // This overload returns the modem's response text through fw. fw is reused below
                // for the firmware query, so its IMEI content is overwritten.
                if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref fw, repeatRead, 1000))
                {
                    // OnlyDigitLine extracts the IMEI from the response. GenDB.DB.DeleteInsertIMEI
                    // receives it together with the form's serial only when the query succeeded.
                    imei = OnlyDigitLine(fw);
                    GenDB.DB.DeleteInsertIMEI(imei, frm.txtVyrC.Text);
                    MonitorPrint("\r\n==========\r\nIMEI: " + imei + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
                }
                // The IMEI row gets the extracted digits, or an ERR text when the query failed or
                // OnlyDigitLine returned an empty string.
                frm.Uloz_do_table("IMEI", !string.IsNullOrEmpty(imei) ? imei : "ERR (čtení IMEI)");

                MonitorPrint("\r\n==========\r\nčtení VER FW");
                if (ModemAnswer(usbC1, usbC1, FW, REVISION, ref fw, repeatRead, 1000))
                {
                    // FindLine picks the response line containing REVISION; removing that token
                    // and trimming leaves the version text. For example, a line of REVISION
                    // followed by a space and V1 becomes V1.
                    FW_VER = FindLine(fw, REVISION).Replace(REVISION, "").Trim();
                }
                frm.Uloz_do_table("VER_SW_MODEM", !string.IsNullOrEmpty(FW_VER) ? FW_VER : "ERR (čtení VER FW)");

                // The result of the power-down exchange is ignored, so a modem that does not
                // confirm still goes through the 1 s pause, the BIN7 step and OdpojSignal.
                ModemAnswer(usbC1, usbC1, POWER_DOWN, POWER_DOWN_OK, 1);
                wait.s(1);
                BINNastav(0);
                // After BINNastav(0) clears the outputs, only BIN7 is set and held for 3 s;
                // OdpojSignal then clears it again.
                BINNastav(Tester.BINPIN.BIN7, true);
                wait.s(3);
                OdpojSignal();
            }
            /// <summary>
            /// With MUX0 on 12_6V, DMUX0 on Q9_NAP_GG_55 and meter MERV_I at a 4 V supply,
            /// KalibZ0(4, 0.2) produces the KALIBZ0P_3V0 value. The board is then restarted through
            /// BIN4, and a MERV_5 reading fills both I_KLID rows.
            /// </summary>
            private static void KALIBZ0P_3V0()
            {
                string name = "KALIBZ0P_3V0";

                MUXNastav(Tester.MUX0.MUX0_12_6V,
                          Tester.MUX1.MUX1_Nezapojen,
                          Tester.MUX2.MUX2_Nezapojen,
                          Tester.MUX3.MUX3_Nezapojen,
                          Tester.MUX4.MUX4_Nezapojen,
                          Tester.MUX5.MUX5_Nezapojen,
                          Tester.MUX6.MUX6_Nezapojen,
                          Tester.MUX7.MUX7_Nezapojen);
                DMUXNastav((byte)Tester.DMUX0.DMUX0_Q9_NAP_GG_55,
                           (byte)Tester.DMUX1.DMUX1_Nezapojen,
                           (byte)Tester.DMUX2.DMUX2_Nezapojen,
                           (byte)Tester.DMUX3.DMUX3_Nezapojen,
                           0,
                           (byte)Tester.DMUX5.DMUX5_Nezapojen,
                           (byte)Tester.DMUX6.DMUX6_Nezapojen,
                           (byte)Tester.DMUX7.DMUX7_Nezapojen);




                MNastav(Tester.MERVST.MERV_I, (byte)0);
                ZNastav(4, 0);
                BINNastav(Tester.BINPIN.BIN4, true);
                wait.ms(200);

                double Val;

                Val = KalibZ0(4, 0.2);
                frm.Uloz_do_table(name, Val.ToString(), 3);
                // BIN4 goes off for 1 s and back on, restarting the board before the current
                // reading. ZNastav(4, 0) is repeated with unchanged values in between.
                BINNastav(Tester.BINPIN.BIN4, false);
                ZNastav(4, 0);
                wait.ms(1000);
                BINNastav(Tester.BINPIN.BIN4, true);
                name = "I_KLID_MIN";
                MNastav(Tester.MERVST.MERV_5, (byte)0);
                wait.ms(100);
                // CekejNaInterval receives the parameter name and returns the reading through Val.
                // The same Val is written to both the MIN and MAX rows, the pattern most
                // measurements in this class follow.
                CekejNaInterval(name, out Val, (byte)1, 100, 5000, 0);
                frm.Uloz_do_table(name, Val.ToString(), 1);
                frm.Uloz_do_table("I_KLID_MAX", Val.ToString(), 1);
                OdpojSignal();
            }
            /// <summary>
            /// Runs the powered-modem sequence at 5.5 V: pulse time via the tester, the VDD_EXT and
            /// TP8 voltages, the command/answer file check and sleep current. After POWER_DOWN it
            /// measures input current at 5.5 V and 5 V, the NAP38 voltage and TP8 again. Every
            /// routing after the first keeps MUX7 on serial_C1 and Q2 in DMUX slot 7, so the serial
            /// line stays connected between steps.
            /// </summary>
            private static void TIME_PULZ_ON_MIN()
            {
                string name = "TIME_PULZ_ON_MIN";
                // usbC1 is opened again at 115200 Bd instead of the 9600 set in Parametry. No call
                // in this class sets it back, so later users of usbC1 in the same run get this
                // rate.
                usbC1.Open_Desc("PPZ148C1", 115200);
                // Supply and BIN4 come before any routing. The first routing leaves MUX7
                // unconnected; the second, 200 ms later, adds serial_C1.
                ZNastav(5.5, 0);
                BINNastav(Tester.BINPIN.BIN4, true);
                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                          Tester.MUX1.MUX1_Nezapojen,
                          Tester.MUX2.MUX2_1v2,
                          Tester.MUX3.MUX3_3_3V,
                          Tester.MUX4.MUX4_serial_C0,
                          Tester.MUX5.MUX5_Q3_Tranzistor_Q3,
                          Tester.MUX6.MUX6_GND,
                          Tester.MUX7.MUX7_Nezapojen);


                DMUXNastav(0,
                           0,
                           0,
                           0,
                           6,
                           (UInt16)Tester.DMUX5.DMUX5_Q3_Tranzistor_Q3,
                           0,
                           (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2);
                wait.ms(200);

                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                          Tester.MUX1.MUX1_Nezapojen,
                          Tester.MUX2.MUX2_1v2,
                          Tester.MUX3.MUX3_3_3V,
                          Tester.MUX4.MUX4_serial_C0,
                          Tester.MUX5.MUX5_Q3_Tranzistor_Q3,
                          Tester.MUX6.MUX6_GND,
                          Tester.MUX7.MUX7_serial_C1);
                DMUXNastav(0,
                           0,
                           0,
                           0,
                           6,
                           (UInt16)Tester.DMUX5.DMUX5_Q3_Tranzistor_Q3,
                           0,
                           (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2);
                wait.ms(200);
                // TStart(true) starts a tester measurement and ChybaTester follows it. After 5 s,
                // TCti returns the value stored in both TIME_PULZ_ON rows.
                tester.TStart(true);
                ChybaTester();
                wait.s(5);
                double Val;
                Val = tester.TCti();
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("TIME_PULZ_ON_MAX", Val.ToString(), 2);

                wait.s(3);

                // The SIM check comes 8 s after TStart (5 s plus 3 s). A failure throws and skips
                // every later step of this method, including the final BIN7 and OdpojSignal.
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                    throw new Exception("Nebyla vložená SIM karta");

                name = "VDD_EXT_28V_MIN";

                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                          Tester.MUX1.MUX1_3_3V,
                          Tester.MUX2.MUX2_Nezapojen,
                          Tester.MUX3.MUX3_Nezapojen,
                          Tester.MUX4.MUX4_Nezapojen,
                          Tester.MUX5.MUX5_Nezapojen,
                          Tester.MUX6.MUX6_Nezapojen,
                          Tester.MUX7.MUX7_serial_C1);
                DMUXNastav(0,
                           (byte)Tester.DMUX1.DMUX1_Q1_U_codec,
                           0,
                           0,
                           0,
                           0,
                           0,
                           (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2);


                MNastav(Tester.MERVST.MERV_I, (byte)0);
                wait.ms(100);
                // MCti takes one reading 100 ms after selecting MERV_I, and that single value
                // fills both VDD_EXT_28V rows.
                MCti(out Val);
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("VDD_EXT_28V_MAX", Val.ToString(), 2);

                name = "U_TP8_LOGOUT_ON_MIN";

                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                            Tester.MUX1.MUX1_Nezapojen,
                            Tester.MUX2.MUX2_Nezapojen,
                            Tester.MUX3.MUX3_Nezapojen,
                            Tester.MUX4.MUX4_8_2V,
                            Tester.MUX5.MUX5_Nezapojen,
                            Tester.MUX6.MUX6_Nezapojen,
                            Tester.MUX7.MUX7_serial_C1);
                DMUXNastav(0,
                          0,
                          0,
                          0,
                          (byte)Tester.DMUX4.DMUX4_Nezapojen,
                          0,
                          0,
                          (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2);



                MNastav(Tester.MERVST.MERV_I, (byte)0);
                wait.ms(100);
                MCti(out Val);
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("U_TP8_LOGOUT_ON_MAX", Val.ToString(), 2);

                name = "TEST_MODEM";
                string command, answer;
                bool ok = false;

                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                            Tester.MUX1.MUX1_Nezapojen,
                            Tester.MUX2.MUX2_1v2,
                            Tester.MUX3.MUX3_Nezapojen,
                            Tester.MUX4.MUX4_serial_C0,
                            Tester.MUX5.MUX5_Q3_Tranzistor_Q3,
                            Tester.MUX6.MUX6_GND,
                            Tester.MUX7.MUX7_serial_C1);
                DMUXNastav(0,
                           0,
                           0,
                           0,
                           6,
                           (byte)Tester.DMUX5.DMUX5_Q3_Tranzistor_Q3,
                           0,
                           (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2);

                // Same path rule as in PROG_MODEM: StartupPath plus the PATH cell of row
                // frm.idRowGrid, checked before the file is opened.
                string path_ini = (System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString());
                if (!System.IO.File.Exists(path_ini)) throw new Exception("(!File.Exists(" + path_ini + "))");

                MonitorPrint("\r\n==========\r\nkontrola podle souboru");
                // The file is read with Encoding.Default, and the false argument turns off
                // byte-order-mark detection.
                System.IO.StreamReader file = new System.IO.StreamReader(path_ini, System.Text.Encoding.Default, false);
                // Lines are taken in pairs: a command, then its expected answer. The loop stops at
                // end of file or at the first empty command line, and breaks with ok = false on
                // the first mismatch. Example: AT, OK, ATE0, OK gives two exchanges and ok = true
                // if both match; a file starting with an empty line gives no exchanges and ERR.
                while (!string.IsNullOrEmpty(command = file.ReadLine()))
                {
                    answer = file.ReadLine();
                    if (!ModemAnswer(usbC1, usbC1, command, answer, repeatRead))
                    {
                        ok = false;
                        break;
                    }
                    else ok = true;
                }
                file.Close();
                frm.Uloz_do_table(name, ok ? "OK" : "ERR");

                name = "IKL_VBAT_SLEEP_MIN";

                // For sleep current, MUX4 and MUX5 both use 3_4_2_4 and DMUX slots 4 and 5 get 6
                // and 2, while serial C1 stays connected.
                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                            Tester.MUX1.MUX1_Nezapojen,
                            Tester.MUX2.MUX2_Nezapojen,
                            Tester.MUX3.MUX3_Nezapojen,
                            Tester.MUX4.MUX4_3_4_2_4,
                            Tester.MUX5.MUX5_3_4_2_4,
                            Tester.MUX6.MUX6_Nezapojen,
                            Tester.MUX7.MUX7_serial_C1);
                DMUXNastav(0,
                           0,
                           0,
                           0,
                           6,
                           2,
                           0,
                           (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2);


                MNastav(Tester.MERVST.MERV_5, (byte)0);
                wait.ms(100);
                CekejNaInterval(name, out Val, (byte)1, 100, 5000, 0);
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("IKL_VBAT_SLEEP_MAX", Val.ToString(), 2);

                // Routing is restored in two steps: first with MUX5 unconnected, then after 1 s
                // with MUX5 and DMUX slot 5 on Q3. POWER_DOWN is sent only after that.
                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                            Tester.MUX1.MUX1_Nezapojen,
                            Tester.MUX2.MUX2_1v2,
                            Tester.MUX3.MUX3_Nezapojen,
                            Tester.MUX4.MUX4_serial_C0,
                            Tester.MUX5.MUX5_Nezapojen,
                            Tester.MUX6.MUX6_GND,
                            Tester.MUX7.MUX7_serial_C1);
                DMUXNastav(0,
                           0,
                           0,
                           0,
                           6,
                           2,
                           0,
                           (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2);

                wait.ms(1000);

                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                            Tester.MUX1.MUX1_Nezapojen,
                            Tester.MUX2.MUX2_1v2,
                            Tester.MUX3.MUX3_Nezapojen,
                            Tester.MUX4.MUX4_serial_C0,
                            Tester.MUX5.MUX5_Q3_Tranzistor_Q3,
                            Tester.MUX6.MUX6_GND,
                            Tester.MUX7.MUX7_serial_C1);
                DMUXNastav(0,
                           0,
                           0,
                           0,
                           6,
                           (UInt16)Tester.DMUX5.DMUX5_Q3_Tranzistor_Q3,
                           0,
                           (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2);

                // The POWER_DOWN answer is not checked, and the 1 s pause follows before the input
                // current is read.
                ModemAnswer(usbC1, usbC1, POWER_DOWN, POWER_DOWN_OK, 1);

                wait.s(1);

                name = "IVST_55_MIN";

                // The supply is still the 5.5 V set at the start of this method, so IVST_55 is
                // read at that level.
                MNastav(Tester.MERVST.MERV_5, (byte)0);
                wait.ms(100);

                CekejNaInterval(name, out Val, (byte)1, 100, 5000, 0);
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("IVST_55_MAX", Val.ToString(), 2);


                name = "U_NAP38_5V5_MIN";
                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                          Tester.MUX1.MUX1_3_3V,
                          Tester.MUX2.MUX2_Nezapojen,
                          Tester.MUX3.MUX3_Nezapojen,
                          Tester.MUX4.MUX4_Nezapojen,
                          Tester.MUX5.MUX5_Nezapojen,
                          Tester.MUX6.MUX6_Nezapojen,
                          Tester.MUX7.MUX7_serial_C1);
                DMUXNastav(0,
                           (UInt16)Tester.DMUX1.DMUX1_Q1_Nezapojen,
                           0,
                           0,
                           (UInt16)Tester.DMUX4.DMUX4_Nezapojen,
                           0,
                           0,
                           (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2);


                MNastav(Tester.MERVST.MERV_I, (byte)0);
                wait.ms(100);
                MCti(out Val);
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("U_NAP38_5V5_MAX", Val.ToString(), 2);

                name = "IVST_30_MIN";
                // Supply drops to 5 V and the meter returns to MERV_5, with 500 ms to settle
                // before CekejNaInterval.
                ZNastav(5, 0);
                MNastav(Tester.MERVST.MERV_5, (byte)0);
                wait.ms(500);
                CekejNaInterval(name, out Val, (byte)1, 100, 5000, 0);
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("IVST_30_MAX", Val.ToString(), 2);


                name = "U_TP8_LOGOUT_OFF_MIN";

                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                            Tester.MUX1.MUX1_Nezapojen,
                            Tester.MUX2.MUX2_Nezapojen,
                            Tester.MUX3.MUX3_Nezapojen,
                            Tester.MUX4.MUX4_8_2V,
                            Tester.MUX5.MUX5_Nezapojen,
                            Tester.MUX6.MUX6_Nezapojen,
                            Tester.MUX7.MUX7_serial_C1);
                DMUXNastav(0,
                          0,
                          0,
                          0,
                          (byte)Tester.DMUX4.DMUX4_Nezapojen,
                          0,
                          0,
                          (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2);

                MNastav(Tester.MERVST.MERV_I, (byte)0);

                MCti(out Val);
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("U_TP8_LOGOUT_OFF_MAX", Val.ToString(), 2);

                // The outputs are cleared and the supply zeroed first. Then BIN7 alone is held for
                // 3 s, the same ending as PROG_MODEM except that the supply is also zeroed here.
                BINNastav(0);
                ZNastav(0, 0);
                BINNastav(Tester.BINPIN.BIN7, true);
                wait.s(3);
                OdpojSignal();
            }
            /// <summary>
            /// Measures the TP15 voltage after a BIN4 power cycle, U_R32 through MUX0, BIN1 and
            /// meter MERV_U1, an INA230 reading over I2C, and a current after an I2C write to that
            /// device. The INA230 steps set no supply or BIN4 of their own and rely on the state
            /// left by the TP15 step.
            /// </summary>
            private static void U_TP15_25V_MIN()
            {
                string name = "U_TP15_25V_MIN";
                double Val;
                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                          Tester.MUX1.MUX1_Nezapojen,
                          Tester.MUX2.MUX2_3_3V_I_15,
                          Tester.MUX3.MUX3_Nezapojen,
                          Tester.MUX4.MUX4_Nezapojen,
                          Tester.MUX5.MUX5_Nezapojen,
                          Tester.MUX6.MUX6_Nezapojen,
                          Tester.MUX7.MUX7_Nezapojen);
                DMUXNastav(0,
                           0,
                           0,
                           0,
                           0,
                           0,
                           0,
                           0);


                MNastav(Tester.MERVST.MERV_I, (byte)0);
                ZNastav(3.3, 0);
                wait.ms(100);
                BINNastav(Tester.BINPIN.BIN4, true);
                wait.ms(500);
                BINNastav(Tester.BINPIN.BIN4, false);
                wait.ms(1000);
                BINNastav(Tester.BINPIN.BIN4, true);
                wait.ms(500);
                // ZNastav(3, 3.3) sets both supply values before the reading. No later ZNastav
                // appears in this method, so these values stay in effect through the I2C steps.
                ZNastav(3, 3.3);
                wait.ms(500);
                MCti(out Val);
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("U_TP15_25V_MAX", Val.ToString(), 2);

                name = "U_R32_MIN";
                MUXNastav(Tester.MUX0.MUX0_U_R32, Tester.MUX1.MUX1_Nezapojen, Tester.MUX2.MUX2_Nezapojen, Tester.MUX3.MUX3_12V, Tester.MUX4.MUX4_Nezapojen, Tester.MUX5.MUX5_Nezapojen, Tester.MUX6.MUX6_GND, Tester.MUX7.MUX7_Nezapojen);
                DMUXNastav((byte)Tester.DMUX0.DMUX0_U_R32, (byte)Tester.DMUX1.DMUX1_Nezapojen, (byte)Tester.DMUX6.DMUX6_Nezapojen, (byte)Tester.DMUX4.DMUX4_Nezapojen, 0, 0, 0, 0);
                // BIN1 is on only for the U_R32 reading, with 1 s between switching and MCti, and
                // is switched off right after.
                BINNastav(Tester.BINPIN.BIN1, true);
                MNastav(Tester.MERVST.MERV_U1, (byte)0);
                wait.ms(1000);
                MCti(out Val);
                frm.Uloz_do_table(name, Val.ToString(), 0);
                frm.Uloz_do_table("U_R32_MAX", Val.ToString(), 0);
                BINNastav(Tester.BINPIN.BIN1, false);

                name = "U_INA230_25V_MIN";
                // The MUX routing matches the one used for EEPROM access in the EEPROM routines:
                // MUX2, MUX3 and MUX6 on 3_3V.
                MUXNastav(Tester.MUX0.MUX0_Nezapojen, Tester.MUX1.MUX1_Nezapojen, Tester.MUX2.MUX2_3_3V, Tester.MUX3.MUX3_3_3V, Tester.MUX4.MUX4_Nezapojen, Tester.MUX5.MUX5_Nezapojen, Tester.MUX6.MUX6_3_3V, Tester.MUX7.MUX7_Nezapojen);
                DMUXNastav((byte)Tester.DMUX0.DMUX0_Nezapojen, (byte)Tester.DMUX1.DMUX1_Nezapojen, (byte)Tester.DMUX6.DMUX6_R53_Rezistor53, (byte)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2, (byte)Tester.DMUX5.DMUX5_Nezapojen, (byte)Tester.DMUX2.DMUX2_Nezapojen, (byte)Tester.DMUX6.DMUX6_R53_Rezistor53, (byte)Tester.DMUX0.DMUX0_Nezapojen);
                byte[] dataRd = new byte[2];
                // Two bytes are read from address 0x02 of device 0x80. BuffToUInt16Otoc combines
                // them from offset 0 and the result is scaled by 1.25e-03, e.g. a raw 2640 gives
                // 3.3.
                CteniI2C(0x80, 0x02, ref dataRd, dataRd.Length, 4);
                Val = Myarray.MyArray.BuffToUInt16Otoc(dataRd, 0) * 1.25e-03;
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("U_INA230_25V_MAX", Val.ToString(), 2);

                name = "IKL_INA230_MIN";

                wait.s(waitAfterSleep);
                // 128 is the same device as 0x80 above. The bytes 0x41, 0x20 go to address 0x00,
                // with waits of waitAfterSleep seconds before and after, ahead of the current
                // measurement.
                ZapisI2C(128, 0x00, new byte[2] { 0x41, 0x20 }, 4);
                wait.s(waitAfterSleep);

                MNastav(Tester.MERVST.MERV_5, (byte)0);
                wait.ms(100);
                CekejNaInterval(name, out Val, (byte)1, 100, 5000, 0);
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("IKL_INA230_MAX", Val.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Verifies the EEPROM. One WRITE_M24C01 holds what was read from the chip; a second is
            /// filled the way EEPROM_WR fills it, and IsEqual decides OK or ERR. Unlike
            /// KONT_VYR_CISLA, a mismatch throws nothing, so the run continues with the next row.
            /// </summary>
            private static void EEPROM_RD()
            {
                string name = "EEPROM_RD";
                var eepromModemWr = new global::EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.Helios);
                var eepromModemRd = new global::EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.Helios);
                byte[] dataRd = new byte[eepromModemRd.moduleInfo.GetStructSize()];

                MUXNastav(Tester.MUX0.MUX0_Nezapojen,
                          Tester.MUX1.MUX1_Nezapojen,
                          Tester.MUX2.MUX2_3_3V,
                          Tester.MUX3.MUX3_3_3V,
                          Tester.MUX4.MUX4_Nezapojen,
                          Tester.MUX5.MUX5_Nezapojen,
                          Tester.MUX6.MUX6_3_3V,
                          Tester.MUX7.MUX7_Nezapojen);

                DMUXNastav(0,
                           0, 
                           (UInt16)Tester.DMUX6.DMUX6_R53_Rezistor53, 
                           (UInt16)Tester.DMUX4.DMUX4_Q2_Tranzistor_Q2, 
                           0, 
                           0,  
                           (UInt16)Tester.DMUX6.DMUX6_R53_Rezistor53,
                           0);

                //Napájení na 3V
                ZNastav(3.0, 3.0);

                BINNastav(Tester.BINPIN.BIN4, true);

                MNastav(Tester.MERVST.MERV_5, 0);
                wait.ms(100);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref dataRd, dataRd.Length, 4);
                eepromModemRd.moduleInfo.Deserialize(dataRd);
                // Only serialNo and PCBver are set on the expected copy; every other member keeps
                // the value its constructor gave it.
                eepromModemWr.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eepromModemWr.moduleInfo.PCBver = HeliosVER_DPS();

                frm.Uloz_do_table(name, eepromModemWr.IsEqual(eepromModemRd) ? "OK" : "ERR");
                OdpojSignal();
            }
            /// <summary>
            /// Measures input current at 5.5 V and at 3 V with all routing disconnected and meter
            /// MERV_5, then the voltage via MUX1 and the Q1–Q4 test point via MUX1 serial_C1 and
            /// MUX4 8_2V. Each value comes from a single MCti call.
            /// </summary>
            private static void IVST_55_ZAT_MIN()
            {
                string name = "IVST_55_ZAT_MIN";

                MUXNastav(Tester.MUX0.MUX0_Nezapojen, Tester.MUX1.MUX1_Nezapojen, Tester.MUX2.MUX2_Nezapojen, Tester.MUX3.MUX3_Nezapojen, Tester.MUX4.MUX4_Nezapojen, Tester.MUX5.MUX5_Nezapojen, Tester.MUX6.MUX6_Nezapojen, Tester.MUX7.MUX7_Nezapojen);
                DMUXNastav((byte)Tester.DMUX0.DMUX0_Nezapojen, (byte)Tester.DMUX1.DMUX1_Nezapojen, 0, 0, (byte)Tester.DMUX5.DMUX5_Nezapojen, (byte)Tester.DMUX5.DMUX5_Nezapojen, 0, (byte)Tester.DMUX0.DMUX0_Nezapojen);

                MNastav(Tester.MERVST.MERV_5, (byte)0);
                ZNastav(5.5, 0);
                BINNastav(Tester.BINPIN.BIN4, true);
                wait.ms(200);
                // BIN7 is added 200 ms after BIN4, and both stay on for all four readings until
                // OdpojSignal clears the outputs at the end.
                BINNastav(Tester.BINPIN.BIN7, true);
                wait.s(1);
                double Val;
                MCti(out Val);
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("IVST_55_ZAT_MAX", Val.ToString(), 2);
                name = "IVST_30_ZAT_MIN";
                // Only the supply changes, to 3 V; routing and meter setting carry over from the
                // 5.5 V step, with 1 s to settle.
                ZNastav(3, 0);
                wait.s(1);
                MCti(out Val);
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("IVST_30_ZAT_MAX", Val.ToString(), 2);

                name = "UNAP38_3_ZAT_MIN";
                MUXNastav(Tester.MUX0.MUX0_Nezapojen, Tester.MUX1.MUX1_3_3V, Tester.MUX2.MUX2_Nezapojen, Tester.MUX3.MUX3_Nezapojen, Tester.MUX4.MUX4_Nezapojen, Tester.MUX5.MUX5_Nezapojen, Tester.MUX6.MUX6_Nezapojen, Tester.MUX7.MUX7_Nezapojen);
                DMUXNastav(0, (byte)Tester.DMUX1.DMUX1_Q1_Nezapojen, (byte)Tester.DMUX0.DMUX0_Nezapojen, (byte)Tester.DMUX0.DMUX0_Nezapojen, 0, 0, 0, 0);

                MNastav(Tester.MERVST.MERV_I, 0);
                wait.ms(100);

                MCti(out Val);
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("UNAP38_3_ZAT_MAX", Val.ToString(), 2);

                name = "U_TP_Q1_Q4_MIN";
                // DMUX slots are all zero here while MUX1 moves to serial_C1, MUX4 to 8_2V and
                // MUX6 to GND for the last reading.
                MUXNastav(Tester.MUX0.MUX0_Nezapojen, Tester.MUX1.MUX1_serial_C1, Tester.MUX2.MUX2_Nezapojen, Tester.MUX3.MUX3_Nezapojen, Tester.MUX4.MUX4_8_2V, Tester.MUX5.MUX5_Nezapojen, Tester.MUX6.MUX6_GND, Tester.MUX7.MUX7_Nezapojen);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(Tester.MERVST.MERV_I, (byte)0);
                wait.ms(100);
                MCti(out Val);
                frm.Uloz_do_table(name, Val.ToString(), 2);
                frm.Uloz_do_table("U_TP_Q1_Q4_MAX", Val.ToString(), 2);


                OdpojSignal();
            }
        }
    }
}
