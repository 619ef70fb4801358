/*
 * Runs the communication-module tests chosen in the form's grid. Parametry opens the tester and
 * both USB serial channels, maps each selected parameter name to a routine and closes the tester
 * on every exit. The routines in the IKL region set the tester's supply, inputs and multiplexers,
 * then take readings or exchange AT commands with the modem and store results with
 * frm.Uloz_do_table. PrepModemBd brings the modem and both USB channels to the same baud rate
 * before the modem exchanges shown here. VlozSIM makes sure a SIM card is in place before
 * programming. A routine that stores several parameters causes their other rows to be skipped.
 */
using System;
using System.IO;
using System.Linq;
using GenDB;
using Ciselniky;
using MODBUS;
using Tester;
using System.Data;
using System.Windows.Forms;

namespace Testovani {
    static partial class Testy {
        /// <summary>
        /// Testy modulu picoDatcomR_d_komunikace
        /// </summary>
        public static partial class picoDatcomR_d_komunikace {

            public static void Parametry() {
                DataTable table = (DataTable)frm.grid.DataSource;
                try {
                    // When the TESTUJ column is visible, only rows flagged TESTUJ = 1 are taken;
                    // otherwise the empty filter selects every row.
                    DataRow[] rows = table.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0)) return;
                    Tester_Open("PPZ283", 10);
                    // Both channels start at 115200; PrepModemBd later sets their rate to match
                    // the modem.
                    usbC0.Open_Desc("PPZ148C0", 115200);/*otevřít i pro rychlé rozhraní*/
                    usbC1.Open_Desc("PPZ148C1", 115200);/*otevřít i pro rychlé rozhraní*/
                    foreach (DataRow row in rows) {
                        string fun = row["PARAMETR"].ToString();
                        // Skips rows that already have a value, so e.g. the IMEI row is not run
                        // again after PROG_MODEM has stored it.
                        if (String.IsNullOrEmpty(fun) || !String.IsNullOrEmpty(Namereno(fun))) continue;
                        frm.Blikej_gridem(fun);
                        switch (fun) {
                            //================    ZÁKLADNÍ    ==========================================================//

                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            //=======================    TEST    ================//
                            case "IKL_OFF_MIN":
                            case "IKL_OFF_MAX":
                                IKL_OFF();
                                break;
                            case "PROG_MODEM":
                            case "IMEI":
                                PROG_MODEM();
                                break;
                            case "VER_SW_MODEM":
                                VER_SW_MODEM();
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
                            case "UNAP38_J10_3.6_ON_MIN":
                            case "UNAP38_J10_3.6_ON_MAX":
                            case "UNAP38_J10_3.6_OFF":
                                UNAP38_J10_ON_OFF();
                                break;
                            case "UNAP38_J31_3.6_ON_MIN":
                            case "UNAP38_J31_3.6_ON_MAX":
                            case "UNAP38_J31_3.6_OFF":
                                UNAP38_J31_ON_OFF();
                                break;
                            case "I_LIM_MIN":
                            case "I_LIM_MAX":
                            case "UMP28_ILIM_MIN":
                            case "UMP28_ILIM_MAX":
                            case "UMP3_ILIM_MIN":
                            case "UMP3_ILIM_MAX":
                            case "UMP4_ILIM_MIN":
                            case "UMP4_ILIM_MAX":
                            case "dUMP1_MP4":
                                U_I_LIM();
                                break;
                            case "IVST_2_MIN":
                            case "IVST_2_MAX":
                            case "UNAP38_2_MIN":
                            case "UNAP38_2_MAX":
                            case "IVST_3.6_MIN":
                            case "IVST_3.6_MAX":
                            case "UNAP38_3.6_MIN":
                            case "UNAP38_3.6_MAX":
                                IVST1();
                                break;
                            case "UNAP38_3":
                            case "UNAP38_4":
                            case "UNAP38_01":
                            case "IVST_K1_MIN":
                            case "IVST_K1_MAX":
                                UNAP_38_1();
                                break;
                            case "UNAP38_3_2":
                            case "UNAP38_4_2":
                            case "UNAP38_01_2":
                            case "IVST_K2_MIN":
                            case "IVST_K2_MAX":
                                UNAP_38_2();
                                break;
                            case "dU_2_MIN":
                            case "dU_2_MAX":
                            case "dU_3.7_MIN":
                            case "dU_3.7_MAX":
                                dU();
                                break;
                            case "SIM_VCC_MIN":
                            case "SIM_VCC_MAX":
                                SIM_VCC();
                                break;
                            case "I_J30":
                            case "U_J30_MIN":
                            case "U_J30_MAX":
                                I_U_J30();
                                break;
                            case "U_MP12_MIN":
                            case "U_MP12_MAX":
                            case "R48_MIN":
                            case "R48_MAX":
                                U_R_MP12();
                                break;
                            case "U_MP2_OFF":
                            case "U_MP2_ON_MIN":
                            case "U_MP2_ON_MAX":
                                U_MP2_OFF_ON();
                                break;
                            case "U_J18_OFF_MIN":
                            case "U_J18_OFF_MAX":
                            case "U_J18_ON_MIN":
                            case "U_J18_ON_MAX":
                                U_J18_OFF_ON();
                                break;
                            case "U_J3_OFF_MIN":
                            case "U_J3_OFF_MAX":
                            case "U_J3_ON_MIN":
                            case "U_J3_ON_MAX":
                                U_J3_OFF_ON();
                                break;
                            case "U_J6_OFF_MIN":
                            case "U_J6_OFF_MAX":
                            case "U_J6_ON_MIN":
                            case "U_J6_ON_MAX":
                                U_J6_OFF_ON();
                                break;
                            case "TXD_MOD->TX_RX_MOD_SERV":
                                TXD_MOD_TX_RX_MOD_SERV();
                                break;
                            case "RXD_MOD_SERV->TX_RX_MOD_SERV":
                                RXD_MOD_SERV_TX_RX_MOD_SERV();
                                break;
                            case "MODEM_RXTX_4800":
                            case "MODEM_RXTX_38400":
                                MODEM_RXTX();
                                break;
                            case "IVST_3.3_RUN_MIN":
                            case "IVST_3.3_RUN_MAX":
                            case "IVST_3.3_SLEEP_MIN":
                            case "IVST_3.3_SLEEP_MAX":
                                IVST2();
                                break;
                            case "U_MP18_MIN":
                            case "U_MP18_MAX":
                                U_MP18();
                                break;
                            case "U_MP19_OFF_MIN":
                            case "U_MP19_OFF_MAX":
                            case "U_MP19_ON_MIN":
                            case "U_MP19_ON_MAX":
                            case "U_J14_MIN":
                            case "U_J14_MAX":
                                U_MP19_OFF_ON_J14();
                                break;
                            // verze LoRa
                            case "PROG_MODEM_LORA":
                                PROG_MODEM_LORA();
                                break;
                            case "HWEUI":
                                Hweui();
                                break;
                            case "VER_SW_MODEM_LORA":
                                VER_SW_MODEM_LORA();
                                break;
                            case "RX_MOD->TX_RX_MOD":
                                RX_MOD_TX_RX_MOD();
                                break;
                            case "LEV_TXD->TX_RX_MOD":
                                LEV_TXD_TX_RX_MOD();
                                break;
                            case "LEV_TXD->TX_RX_MOD_LORA":
                                LEV_TXD_TX_RX_MOD_LORA();
                                break;
                            case "LEV_TXD->LEV_RXD":
                                LEV_TXD_LEV_RXD();
                                break;
                            case "LEV_TXD->LEV_RXD_38":
                                LEV_TXD_LEV_RXD_38();
                                break;
                            case "IVST_LORA_3_RUN_MIN":
                            case "IVST_LORA_3_RUN_MAX":
                            case "IVST_LORA_3_SLEEP_MIN":
                            case "IVST_LORA_3_SLEEP_MAX":
                                IVST_LORA_3();
                                break;
                            // Parameter names with no case are left without a value.
                            default:
                                break;
                        }
                    }
                }
                finally {
                    // Closes the tester on every exit from the try block, including exceptions
                    // thrown by a routine.
                    Tester_Close();
                }
            }

            #region IKL
            /// <summary>
            /// Turns the supply off and waits 3 s before the next step.
            /// </summary>
            private static void Vyp_nap() {
                ZNastav(0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(3000);
            }

            /// <summary>
            /// Reads the SIM contact through measuring input MERV4, and a reading below 20 counts
            /// as inserted. Otherwise the operator is prompted for up to 25 polls about 1 s apart.
            /// A detected card must still read below 20 after another 500 ms before it is accepted.
            /// With exception false, a missing card is tolerated and the method just returns.
            /// </summary>
            private static void VlozSIM(bool exception) {
                double mereno = 0;
                bool vlozeno = false;
                MUXNastav(MUX0.Volno7, MUX1.Volno7, MUX2.LedVst, MUX3.Volno7, MUX4.Volno7, MUX5.Volno7, MUX6.MP2, MUX7.MFUSB);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                MNastav(MERVST.MERV4, 0);
                MCti(out mereno);
                vlozeno = mereno < 20 ? true : false;
                if (!vlozeno) {
                    GenDB.DB.Zahraj(GenDB.DB.TypHlasky.PripojResitko);
                    frm.textBoxResult.Text = "Vložte SIM kartu do jehlového pole";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.PripojResitko);
                    MonitorPrint("\r\nČekám na vložení SIM karty");
                    for (int timeout = 25; timeout > 0; timeout--) {
                        frm.DotazStopTest();
                        frm.CyklujImage("SIM1.jpg", "SIM2.jpg");
                        MCti(out mereno);
                        vlozeno = mereno < 20 ? true : false;
                        if (vlozeno) {
                            wait.ms(500);
                            MCti(out mereno);
                            vlozeno = mereno < 20 ? true : false;
                            if (vlozeno) {
                                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.OK);
                                break;
                            }
                        }
                        MonitorPrint(timeout.ToString("0") + " ");
                        wait.ms(1000);
                    }
                    // The prompt text is cleared only when it was shown.
                    frm.textBoxResult.Text = String.Empty;
                }
                frm.pictureBoxVysledek.Visible = false;
                if (!vlozeno & exception) throw new Exception("Nebyla vložená SIM karta(Rkont>20Ohm");
            }

            /// <summary>
            /// Sets the supply to U, measures it through MERV1 after 1 s and adds the shortfall
            /// once: asking for 3.6 and reading 3.55 sets 3.65. The correction is applied a single
            /// time and not checked again. zatez routes multiplexer 2 to MP28 instead of leaving it
            /// free.
            /// </summary>
            private static void NapajeniKalibrovane(double U, bool zatez) {
                MUXNastav(MUX0.Volno7, MUX1.Volno7, zatez ? MUX2.MP28 : MUX2.Volno7, MUX3.MP3, MUX4.MP28, MUX5.MP28, MUX6.MP2, MUX7.Volno7);
                DMUXNastav(0, 0, 0, 3, 0, 6, 2, 0);
                MNastav(MERVST.MERV1, 0);
                ZNastav(U);
                wait.ms(1000);
                double mereno;
                MCti(out mereno);
                mereno = U + (U-mereno);
                ZNastav(mereno);
            }

            /// <summary>
            /// Tries each rate in rychlostiBd in order. Both USB channels are set to that rate and
            /// ATBAUD with the wanted rate is sent. If the modem answers OK at the wanted rate
            /// itself, nothing more is done. Otherwise the channels switch to the wanted rate and
            /// ATW must answer OK; if ATW fails, the next rate is tried. E.g. (38400, 38400,
            /// 115200, 4800) on a modem at 115200 fails at 38400, succeeds at 115200, then saves at
            /// 38400. An empty list returns false.
            /// </summary>
            private static bool PrepModemBd(uint pozadovaneBd, params uint[] rychlostiBd) {
                BINNastav(0x882);
                ZNastav(3.6);
                MUXNastav(MUX0.MP30, MUX1.Volno7, MUX2.MP31, MUX3.Volno7, MUX4.Volno7, MUX5.MP18, MUX6.MP2, MUX7.MFUSB);
                DMUXNastav(0, 0, 2, 0, 0, 6, 0, 0);
                for (int i = 0; i < rychlostiBd.Length; i++) {
                    usbC0.SetBaud(rychlostiBd[i]);
                    usbC1.SetBaud(rychlostiBd[i]);
                    MonitorPrint("\r\n==========\r\npřepínám na " + pozadovaneBd.ToString());
                    if (ModemAnswer(usbC0, usbC1, ATBAUD + pozadovaneBd.ToString(), OK, repeatWakeup)) {
                        if (rychlostiBd[i].Equals(pozadovaneBd)) return true;
                        usbC0.SetBaud(pozadovaneBd);
                        usbC1.SetBaud(pozadovaneBd);
                        MonitorPrint("\r\n==========\r\nuložení konfigurace");
                        if (ModemAnswer(usbC0, usbC1, ATW, OK, repeatRead)) return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Takes a reading through MERV5 at 3.7 with binary output 0x2 set, after a 4 s settle.
            /// Its absolute value goes into both IKL_OFF_MIN and IKL_OFF_MAX, so one call fills
            /// both rows.
            /// </summary>
            private static void IKL_OFF() {
                string parametr = "IKL_OFF_MIN";
                double mereno = 0;

                BINNastav(0x2);//zkrat na V+ lze "ON"
                ZNastav(3.7);//tady nemuze byt dal en noc ani A/D
                MUXNastav(MUX0.Volno7, MUX1.Volno7, MUX2.Volno7, MUX3.Volno7, MUX4.MP1, MUX5.Volno7, MUX6.Volno7, MUX7.Volno7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.MERV5, 0);

                wait.ms(4000);
                CekejNaIntervalPrumerMin(parametr, out mereno, 3, 100, 5000, 300);

                frm.Uloz_do_table(parametr, Math.Abs(mereno).ToString(), 3);
                frm.Uloz_do_table("IKL_OFF_MAX", Math.Abs(mereno).ToString(), 3);
            }

            private static void PROG_MODEM() {
                string parametr = "PROG_MODEM";
                string answer = string.Empty;
                string imei = string.Empty;
                string imeiSerial = string.Empty;
                VlozSIM(true);
                // PATH of the current grid row is appended to the startup folder by plain
                // concatenation, so the cell text has to supply any separator; a file that does
                // not exist throws.
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(path)) throw new Exception("(!File.Exists(" + path + "))");

                //prepnuti modemu a modulu na 38400Bd
                if (!PrepModemBd(38400, 38400, 115200, 4800)) throw new Exception("Nepodařilo se přepnout modem na 38400Bd");
                MonitorPrint("\r\n==========\r\nzápis ze souboru");

                // Each line of the file is sent as a modem command and must answer OK. The first
                // failing line, or two quote marks for an empty one, is kept in answer and ends
                // the loop.
                foreach (string line in File.ReadAllLines(path)) {
                    if (!ModemAnswer(usbC0, usbC1, line, OK, repeatRead)) {
                        answer = line.Length > 0 ? line : "\"\""; break;
                    }
                }
                // IMEI is read only when the whole file went through. Its digits are stored
                // against the serial number from txtVyrC.
                if (String.IsNullOrEmpty(answer)) {
                    MonitorPrint("\r\n==========\r\nčtení IMEI");
                    // The full modem reply goes into imeiSerial, and OnlyDigitLine takes the
                    // digits from it.
                    if (ModemAnswer(usbC0, usbC1, IMEI, OK, ref imeiSerial, repeatRead, 1000)) {
                        imei = OnlyDigitLine(imeiSerial);
                        DB.DeleteInsertIMEI(imei, frm.txtVyrC.Text);
                        MonitorPrint("\r\n==========\r\nIMEI: " + imei + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
                    }
                }
                // The supply is switched off before the results are stored.
                ZNastav(0);
                wait.ms(300);                
                //vysledek
                frm.Uloz_do_table(parametr,
                    string.IsNullOrEmpty(answer) ? "OK"
                        : "ERR(zápis ze souboru " + answer + " na 38400Bd)");
                // IMEI is always stored, as ERR when programming or reading failed, so the IMEI
                // row is skipped afterwards.
                frm.Uloz_do_table("IMEI",
                    !string.IsNullOrEmpty(imei) ? imei
                        : "ERR(čtení IMEI na 38400Bd)");
            }

            private static void VER_SW_MODEM() {
                // verze FW
                string parametr = "VER_SW_MODEM";
                string odpoved = String.Empty;
                string verFW = String.Empty;
                // Needs the modem reachable at 38400; failure to switch throws instead of storing
                // ERR.
                if (!PrepModemBd(38400, 38400, 115200, 4800))
                    throw new Exception("Nepodařilo se přepnout modem na 38400Bd");
                MonitorPrint("\r\n==========\r\nčtení VER FW");
                if (ModemAnswer(usbC0, usbC1, FW, OK, ref odpoved, repeatRead, 1000)) {
                    // Keeps the text after the REVISION marker on the line that contains it. If
                    // the command fails, verFW stays empty and ERR is stored.
                    verFW = FindLine(odpoved, REVISION).Replace(REVISION, "").Trim();
                }
                frm.Uloz_do_table(parametr, !String.IsNullOrEmpty(verFW) ? verFW
                    : "ERR (čtení VER FW na 38400Bd)");
            }
            #endregion

        }
    }
}
