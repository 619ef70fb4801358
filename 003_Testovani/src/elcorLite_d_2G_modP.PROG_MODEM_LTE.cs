/*
 * Runs one board through a series of fixture measurements and modem checks, recording each result
 * in the form's table. Each measurement step follows the same pattern: route signals with
 * MUXNastav and DMUXNastav, set the supplies with ZNastav and the output pins with BINNastav, pick
 * a mode with MNastav, wait for settling, read a value and store it. The modem steps use
 * ModemAnswer over the shared usbC1 port. Two of them replay a command file whose path comes from
 * the PATH cell of the current grid row. On the normal path each method releases the routing with
 * OdpojSignal, and PROG_MODEM_LTE also leaves both USB ports reopened at 9600 baud.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using GenDB;
using Tester;

namespace Testovani
{
    static partial class Testy
    {

        public static partial class elcorLite_d_2G_modP
        {
            /// <summary>
            /// Powers the board, reads a time value from the tester and checks that the modem
            /// answers and sees a SIM. It then replays the command file, measures sleep current,
            /// powers the modem down and measures several voltages. It ends by polling a current
            /// over I2C. It throws if the CPIN exchange fails or the command file is missing.
            /// </summary>
            static void TIME_PULZ_ON_MIN()
            {

                // j holds the current result key and is reassigned before each step;
                // CekejNaInterval and Hodnota also receive it, so it must name the step being
                // measured.
                string j = "TIME_PULZ_ON_MIN";

                double hodnota;
                // Two-byte buffer filled by CteniI2C and turned into a 16-bit raw value in the
                // polling loop below.
                byte[] j_pole = new byte[2];
                // The port is opened at 115200 here, while PROG_MODEM_LTE leaves it at 9600, so
                // this reopen must come before any ModemAnswer call in this method.
                usbC1.Open_Desc("PPZ148C1", 115200);
                ZNastav(3, 0);
                BINNastav(BINPIN.OPERACE_MODEM_POWER_LTE_0V8, true);
                // Routing is applied in two stages, each followed by 200 ms: the first stage
                // includes the MUX2 battery input, and the second swaps MUX1 and DMUX1 before the
                // tester is started.
                MUXNastav(MUX0.MUX0_10_U_NAP38_28V, MUX1.Disabled, MUX2.MUX2_4_U_EXT_VBAT, MUX3.MUX3_2_U_Z4_P8_IN_38mA, MUX4.Disabled, MUX5.Disabled, MUX6.Disabled, MUX7.Disabled);
                DMUXNastav(DMUX0.MUX_01_Z_NAST_3V, DMUX1.Disabled, DMUX2.Disabled, DMUX3.Disabled, DMUX4.MUX_11_POM_ROZDEL_24V_VBAT, DMUX5.MUX5_0_Poradi_D9, DMUX6.Disabled, DMUX7.Disabled);
                wait.ms(200);
                MUXNastav(MUX0.MUX0_10_U_NAP38_28V, MUX1.MUX1_1_UNAP24V_TIME_PULZ_ON, MUX2.Disabled, MUX3.MUX3_2_U_Z4_P8_IN_38mA, MUX4.Disabled, MUX5.Disabled, MUX6.Disabled, MUX7.Disabled);
                DMUXNastav(DMUX0.MUX_01_Z_NAST_3V, DMUX1.MUX1_1_unap24v_in, DMUX2.Disabled, DMUX3.Disabled, DMUX4.MUX_11_POM_ROZDEL_24V_VBAT, DMUX5.MUX5_0_Poradi_D9, DMUX6.Disabled, DMUX7.Disabled);
                wait.ms(200);

                //START TESTER
                tester.TStart();
                // ChybaTester runs immediately after TStart, before the 5 s wait, so a start
                // failure is caught before the reading is taken.
                ChybaTester();
                wait.s(5);
                // The same reading fills both the MIN and MAX rows, as it does for every
                // measurement in this file.
                hodnota = tester.TCti();
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("TIME_PULZ_ON_MAX", hodnota.ToString(), 2);
                MUXNastav(MUX0.MUX0_10_U_NAP38_28V, MUX1.MUX1_1_UNAP24V_TIME_PULZ_ON, MUX2.Disabled, MUX3.MUX3_7_U_NAP38_3V, MUX4.MUX4_1_In28V_TIME_PULZ_ON, MUX5.MUX5_0_INA_V_38mA, MUX6.Disabled, MUX7.Disabled);
                DMUXNastav(DMUX0.MUX_01_Z_NAST_3V, DMUX1.MUX1_1_unap24v_in, DMUX2.Disabled, DMUX3.Disabled, DMUX4.MUX_11_POM_ROZDEL_24V_VBAT, DMUX5.MUX5_0_Poradi_D9, DMUX6.Disabled, DMUX7.Disabled);

                wait.s(2);
                // The result of the ATE exchange is ignored; only a failed CPIN exchange stops the
                // test, and it does so with an exception rather than a table entry.
                ModemAnswer(usbC1, usbC1, ATE, OK, 25);
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, 25))
                    throw new Exception("Nebyla vložená SIM karta");

                j = "VDD_EXT_28V_MIN";

                // DMUX4 and DMUX5 are disabled for this voltage reading and restored by the next
                // routing call.
                MUXNastav(MUX0.MUX0_10_U_NAP38_28V, MUX1.MUX1_1_UNAP24V_TIME_PULZ_ON, MUX2.Disabled, MUX3.MUX3_7_U_NAP38_3V, MUX4.Disabled, MUX5.Disabled, MUX6.MUX6_01_thr_Dol_3V3, MUX7.MUX7_0_ZMERENI_BAT);
                DMUXNastav(DMUX0.MUX_01_Z_NAST_3V, DMUX1.MUX1_1_unap24v_in, DMUX2.Disabled, DMUX3.Disabled, DMUX4.Disabled, DMUX5.Disabled, DMUX6.Disabled, DMUX7.MUX_00_Z_NAST_24_NAST);
                //MERENI
                MNastav(MERVST.V_DIGITAL_1024_POCKEJ_THR_PRETECE);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("VDD_EXT_28V_MAX", hodnota.ToString(), 2);

                j = "TEST_MODEM";
                MUXNastav(MUX0.MUX0_10_U_NAP38_28V, MUX1.MUX1_1_UNAP24V_TIME_PULZ_ON, MUX2.Disabled, MUX3.MUX3_7_U_NAP38_3V, MUX4.MUX4_1_In28V_TIME_PULZ_ON, MUX5.MUX5_0_INA_V_38mA, MUX6.Disabled, MUX7.Disabled);
                DMUXNastav(DMUX0.MUX_01_Z_NAST_3V, DMUX1.MUX1_1_unap24v_in, DMUX2.Disabled, DMUX3.Disabled, DMUX4.MUX_11_POM_ROZDEL_24V_VBAT, DMUX5.MUX5_0_Poradi_D9, DMUX6.Disabled, DMUX7.Disabled);
                string cmd, rsp;
                // The PATH cell is appended directly to Application.StartupPath, which has no
                // trailing separator, so the cell text must begin with one.
                string pth = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                bool pomocna_bool = false;
                if (!File.Exists(pth))
                    throw new Exception("(!File.Exists(" + pth + "))");
                MonitorPrint("\r\n==========\r\nkontrola podle souboru");

                // The file is read as pairs of lines, a command followed by its expected response.
                // Reading stops at the first empty line or at end of file. For example, the lines
                // AT, OK, AT+X, OK followed by a blank line give two exchanges.
                StreamReader streader = new StreamReader(pth, Encoding.Default, false);
                // pomocna_bool is set true only after a successful exchange. A file whose first
                // line is empty therefore records ERR, just like a failed exchange.
                while (!String.IsNullOrEmpty(cmd = streader.ReadLine()))
                {
                    rsp = streader.ReadLine();
                    if (!ModemAnswer(usbC1, usbC1, cmd, rsp, 7))
                    {
                        pomocna_bool = false;
                        break;
                    }
                    pomocna_bool = true;
                }
                streader.Close();

                // Records only OK or ERR, not which command failed.
                frm.Uloz_do_table(j, pomocna_bool ? "OK" : "ERR");


                j = "IKL_VBAT_SLEEP_MIN";
                MUXNastav(MUX0.MUX0_10_U_NAP38_28V, MUX1.MUX1_1_UNAP24V_TIME_PULZ_ON, MUX2.Disabled, MUX3.MUX3_7_U_NAP38_3V, MUX4.MUX4_0_Un28V_TIME_PULZ_ON, MUX5.Disabled, MUX6.MUX6_01_thr_Dol_3V3, MUX7.MUX7_2_ZATEZOVACI_R);
                DMUXNastav(DMUX0.MUX_01_Z_NAST_3V, DMUX1.MUX1_1_unap24v_in, DMUX2.Disabled, DMUX3.Disabled, DMUX4.MUX_11_POM_ROZDEL_24V_VBAT, DMUX5.MUX_01_mereni_nap_zatez_resis, DMUX6.Disabled, DMUX7.MUX_04_IKL_VBAT);
                MNastav(MERVST.V_BAT_MA_POCKEJ_THR_DOLU);
                wait.ms(100);
                // Unlike the voltage steps, the reading comes from CekejNaInterval keyed by j
                // instead of a single MCti call.
                CekejNaInterval(j, out hodnota, 1, 100, 5000);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("IKL_VBAT_SLEEP_MAX", hodnota.ToString(), 2);

                // This routing is also used for the IVST_3V reading after power-down, because no
                // routing call comes between them.
                MUXNastav(MUX0.MUX0_10_U_NAP38_28V, MUX1.MUX1_1_UNAP24V_TIME_PULZ_ON, MUX2.MUX2_4_U_EXT_VBAT, MUX3.Disabled, MUX4.MUX4_1_In28V_TIME_PULZ_ON, MUX5.MUX5_0_INA_V_38mA, MUX6.Disabled, MUX7.Disabled);
                DMUXNastav(DMUX0.MUX_01_Z_NAST_3V, DMUX1.MUX1_1_unap24v_in, DMUX2.Disabled, DMUX3.Disabled, DMUX4.MUX_11_POM_ROZDEL_24V_VBAT, DMUX5.MUX5_0_Poradi_D9, DMUX6.Disabled, DMUX7.Disabled);

                wait.ms(1000);
                // POWER_DOWN is followed by 3 s so that the next current reading reflects the
                // powered-down modem.
                ModemAnswer(usbC1, usbC1, POWER_DOWN, POWER_DOWN_OK, 1);
                wait.s(3);

                j = "IVST_3V_MIN";
                MNastav(MERVST.V_BAT_MA_POCKEJ_THR_DOLU);
                wait.ms(100);
                CekejNaInterval(j, out hodnota, 1, 100, 5000);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("IVST_3V_MAX", hodnota.ToString(), 2);

                j = "U_NAP38_3V_MIN";
                MUXNastav(MUX0.MUX0_10_U_NAP38_28V, MUX1.MUX1_1_UNAP24V_TIME_PULZ_ON, MUX2.Disabled, MUX3.MUX3_3_POMOCNA_SIN_1, MUX4.Disabled, MUX5.Disabled, MUX6.MUX6_01_thr_Dol_3V3, MUX7.Disabled);
                DMUXNastav(DMUX0.MUX_01_Z_NAST_3V, DMUX1.MUX1_1_unap24v_in, DMUX2.Disabled, DMUX3.MUX_01_POM_SIN_PRETECE, DMUX4.Disabled, DMUX5.Disabled, DMUX6.Disabled, DMUX7.Disabled);
                MNastav(MERVST.V_DIGITAL_1024_POCKEJ_THR_PRETECE);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_NAP38_3V_MAX", hodnota.ToString(), 2);

                j = "U_Q4_Q8_ON_MIN";
                MUXNastav(MUX0.MUX0_10_U_NAP38_28V, MUX1.MUX1_1_UNAP24V_TIME_PULZ_ON, MUX2.MUX2_5_U_Q4_Q8, MUX3.Disabled, MUX4.Disabled, MUX5.MUX5_2_U_Q4_Q8, MUX6.Disabled, MUX7.Disabled);
                DMUXNastav(DMUX0.MUX_01_Z_NAST_3V, DMUX1.MUX1_1_unap24v_in, DMUX2.MUX2_7_U_Q4_Q8, DMUX3.Disabled, DMUX4.Disabled, DMUX5.MUX5_3_U_Q4_Q8, DMUX6.Disabled, DMUX7.Disabled);
                // The OPERACE_ZATEZ pin is on only while the reading is taken and is switched off
                // before the result is stored.
                BINNastav(BINPIN.OPERACE_ZATEZ, true);
                MNastav(MERVST.V_DIGITAL_POCKEJ_THR_NAHORU_BEZ_VYTAZ);
                wait.ms(1000);
                MCti(out hodnota);
                BINNastav(BINPIN.OPERACE_ZATEZ, false);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_Q4_Q8_ON_MAX", hodnota.ToString(), 2);

                j = "INA_I_38mA_MIN";
                MUXNastav(MUX0.MUX0_10_U_NAP38_28V, MUX1.MUX1_1_UNAP24V_TIME_PULZ_ON, MUX2.MUX2_2_debug, MUX3.MUX3_2_U_Z4_P8_IN_38mA, MUX4.Disabled, MUX5.Disabled, MUX6.MUX6_0_MINI_HW, MUX7.Disabled);
                DMUXNastav(DMUX0.MUX_01_Z_NAST_3V, DMUX1.MUX1_1_unap24v_in, DMUX2.MUX2_2_INA_2V6, DMUX3.MUX_00_INA_JE_PRIMO, DMUX4.Disabled, DMUX5.Disabled, DMUX6.MUX6_00_MINI_HW_VYP_KOM_1k, DMUX7.Disabled);
                // Supplies and three modem pins are switched on together, and the 5 s wait gives
                // the board time before the first I2C read.
                ZNastav(3, 3);
                BINNastav(BINPIN.OPERACE_MODEM_POWER_LTE_0V8, true);
                BINNastav(BINPIN.OPERACE_MODEM_HARD_RESET, true);
                BINNastav(BINPIN.OPERACE_MODEM_POWER_LTE_2V8, true);
                wait.ms(5000);

                // pokusu counts the in-range readings still needed; three are required to end the
                // loop early, and they need not be consecutive.
                byte pokusu = 3;
                for (int i = 0; i < 5; i++)
                {
                    CteniI2C(128, 1, ref j_pole, j_pole.Length, 4);
                    // Raw 16-bit value × 2.5e-6 / 0.068. For example, a raw value of 1000 gives
                    // 0.0025 / 0.068 ≈ 0.0368.
                    hodnota = ((double)(Myarray.MyArray.BuffToUInt16Otoc(j_pole, 0))) * 2.5e-06 / 0.068;

                    // The values Hodnota returns for the MIN and MAX keys are divided by 1000 and
                    // form an open interval. For example, 30 and 45 give 0.030 < x < 0.045, so
                    // 0.0368 counts as in range.
                    if (Convert.ToDouble(Hodnota(j)) / 1000.0 < hodnota && Convert.ToDouble(Hodnota("INA_I_38mA_MAX")) / 1000.0 > hodnota)
                    {
                        pokusu--;
                        if (pokusu <= 0)
                            break;
                    }
                    else
                    {
                        // An out-of-range reading is zeroed and followed by a 1 s pause. After
                        // five passes the last reading is what gets stored, so a sequence ending
                        // out of range records 0. For example, in, in, out, in, out stores 0,
                        // while in, out, in, in breaks early and stores the fourth reading.
                        hodnota = 0;
                        wait.ms(1000);
                    }
                }
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("INA_I_38mA_MAX", hodnota.ToString(), 2);
                // Clears the pins and supplies, then sets OPERACE_TEST_RS485 before the signals
                // are released.
                BINNastav(0);
                ZNastav(0, 0);
                BINNastav(BINPIN.OPERACE_TEST_RS485, true);
                wait.s(1);
                OdpojSignal();
            }

            /// <summary>
            /// Measures current and voltage while the OPERACE_ZATEZ pin is on, then with that pin
            /// off and OPERACE_TEST_RS485 on. The first and last results are stored with 1 as the
            /// final argument, where other steps use 2.
            /// </summary>
            static void IVST_3V0_ZAT_MIN()
            {
                string j = "IVST_3V0_ZAT_MIN";
                ZNastav(3.5, 0);
                BINNastav(BINPIN.BIN6, true);
                MUXNastav(MUX0.MUX0_10_U_NAP38_28V, MUX1.Disabled, MUX2.Disabled, MUX3.MUX3_3_POMOCNA_SIN_1, MUX4.Disabled, MUX5.Disabled, MUX6.MUX6_01_thr_Dol_3V3, MUX7.Disabled);
                DMUXNastav(DMUX0.MUX_01_Z_NAST_3V, DMUX1.Disabled, DMUX2.Disabled, DMUX3.MUX_01_POM_SIN_PRETECE, DMUX4.Disabled, DMUX5.Disabled, DMUX6.Disabled, DMUX7.Disabled);
                wait.ms(1500);

                // OPERACE_ZATEZ stays on through both this reading and UNAP38_ZAT and is only
                // switched off at the start of the I_OMEZ step.
                BINNastav(BINPIN.OPERACE_ZATEZ, true);
                MNastav(MERVST.V_BAT_MA_POCKEJ_THR_DOLU);
                wait.ms(2000);
                double hodnota;
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 1);
                frm.Uloz_do_table("IVST_3V0_ZAT_MAX", hodnota.ToString(), 1);

                j = "UNAP38_ZAT_MIN";
                // The routing matches the previous step; only the measurement mode changes, from
                // current to voltage.
                MUXNastav(MUX0.MUX0_10_U_NAP38_28V, MUX1.Disabled, MUX2.Disabled, MUX3.MUX3_3_POMOCNA_SIN_1, MUX4.Disabled, MUX5.Disabled, MUX6.MUX6_01_thr_Dol_3V3, MUX7.Disabled);
                DMUXNastav(DMUX0.MUX_01_Z_NAST_3V, DMUX1.Disabled, DMUX2.Disabled, DMUX3.MUX_01_POM_SIN_PRETECE, DMUX4.Disabled, DMUX5.Disabled, DMUX6.Disabled, DMUX7.Disabled);
                MNastav(MERVST.V_DIGITAL_1024_POCKEJ_THR_PRETECE);
                wait.ms(500);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("UNAP38_ZAT_MAX", hodnota.ToString(), 2);

                j = "I_OMEZ_MIN";
                BINNastav(BINPIN.OPERACE_ZATEZ, false);
                wait.ms(1000);
                // OPERACE_TEST_RS485 is on only during the I_OMEZ reading and is cleared before
                // the result is stored.
                BINNastav(BINPIN.OPERACE_TEST_RS485, true);
                MNastav(MERVST.V_BAT_MA_POCKEJ_THR_DOLU);
                wait.ms(2000);
                MCti(out hodnota);
                BINNastav(BINPIN.OPERACE_TEST_RS485, false);
                frm.Uloz_do_table(j, hodnota.ToString(), 1);
                frm.Uloz_do_table("I_OMEZ_MAX", hodnota.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Reads two voltages with the modem pin on, then a current after switching on the
            /// second modem supply with all routing disabled, and finally a voltage across the
            /// Q17/Q1 pair.
            /// </summary>
            static void U_TP10_3V_MIN()
            {
                string j = "U_TP10_3V_MIN";
                MUXNastav(MUX0.Disabled, MUX1.Disabled, MUX2.Disabled, MUX3.MUX3_3_POMOCNA_SIN_1, MUX4.Disabled, MUX5.Disabled, MUX6.MUX6_01_thr_Dol_3V3, MUX7.Disabled);
                DMUXNastav(DMUX0.Disabled, DMUX1.Disabled, DMUX2.Disabled, DMUX3.MUX_10_POM_SIN_NEPRETECE, DMUX4.Disabled, DMUX5.Disabled, DMUX6.Disabled, DMUX7.Disabled);
                ZNastav(3.3, 0);
                BINNastav(BINPIN.OPERACE_MODEM_POWER_LTE_0V8, true);
                MNastav(MERVST.V_DIGITAL_1024_POCKEJ_THR_PRETECE);
                wait.ms(500);
                double hodnota;
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_TP10_3V_MAX", hodnota.ToString(), 2);

                j = "U_UBAT_MIN";
                MUXNastav(MUX0.Disabled, MUX1.Disabled, MUX2.Disabled, MUX3.Disabled, MUX4.Disabled, MUX5.Disabled, MUX6.MUX6_01_thr_Dol_3V3, MUX7.MUX7_0_ZMERENI_BAT);
                DMUXNastav(DMUX0.Disabled, DMUX1.Disabled, DMUX2.Disabled, DMUX3.Disabled, DMUX4.Disabled, DMUX5.Disabled, DMUX6.Disabled, DMUX7.MUX_03_U_UBAT);
                MNastav(MERVST.V_DIGITAL_1024_POCKEJ_THR_PRETECE);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_UBAT_MAX", hodnota.ToString(), 2);

                j = "I_INA_MIN";
                // Every MUX and DMUX channel is disabled before OPERACE_MODEM_POWER_LTE_2V8 is
                // switched on and the current is read.
                MUXNastav(MUX0.Disabled, MUX1.Disabled, MUX2.Disabled, MUX3.Disabled, MUX4.Disabled, MUX5.Disabled, MUX6.Disabled, MUX7.Disabled);
                DMUXNastav(DMUX0.Disabled, DMUX1.Disabled, DMUX2.Disabled, DMUX3.Disabled, DMUX4.Disabled, DMUX5.Disabled, DMUX6.Disabled, DMUX7.Disabled);
                wait.ms(200);
                BINNastav(BINPIN.OPERACE_MODEM_POWER_LTE_2V8, true);
                MNastav(MERVST.V_BAT_MA_POCKEJ_THR_DOLU);
                wait.ms(200);
                CekejNaInterval(j, out hodnota, 1, 100, 5000);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("I_INA_MAX", hodnota.ToString(), 2);

                j = "U_Q17_Q1_MIN";
                MUXNastav(MUX0.MUX0_2_U_UBAT, MUX1.Disabled, MUX2.Disabled, MUX3.MUX3_5_U_TP11_3V, MUX4.Disabled, MUX5.Disabled, MUX6.Disabled, MUX7.Disabled);
                DMUXNastav(DMUX0.Disabled, DMUX1.Disabled, DMUX2.Disabled, DMUX3.MUX_10_POM_SIN_NEPRETECE, DMUX4.Disabled, DMUX5.Disabled, DMUX6.Disabled, DMUX7.Disabled);
                MNastav(MERVST.V_DIGITAL_POCKEJ_THR_NAHORU_BEZ_VYTAZ);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_Q17_Q1_MAX", hodnota.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Steps the second ZNastav output through 0.9, 1.2 and 3.2, reading a voltage at each
            /// setting. It alternates with readings on the UIN2 input, then measures input current
            /// and voltage and the T1 and D9 levels.
            /// </summary>
            static void PWR2_0V8_MIN()
            {
                string j = "PWR2_0V8_MIN";
                MUXNastav(MUX0.Disabled, MUX1.Disabled, MUX2.Disabled, MUX3.MUX3_3_POMOCNA_SIN_1, MUX4.Disabled, MUX5.Disabled, MUX6.MUX6_01_thr_Dol_3V3, MUX7.Disabled);
                DMUXNastav(DMUX0.Disabled, DMUX1.Disabled, DMUX2.Disabled, DMUX3.MUX_10_POM_SIN_NEPRETECE, DMUX4.Disabled, DMUX5.Disabled, DMUX6.Disabled, DMUX7.Disabled);
                ZNastav(3.8, 0.9);
                BINNastav(BINPIN.OPERACE_MODEM_POWER_LTE_0V8, true);
                // Each pin is switched on with 1 s between them, and the first reading also waits
                // 1 s, so the board settles at each stage.
                wait.ms(1000);
                BINNastav(BINPIN.BIN5, true);
                wait.ms(1000);
                BINNastav(BINPIN.OPERACE_EDT_INIC, true);
                MNastav(MERVST.V_DIGITAL_1024_POCKEJ_THR_PRETECE);
                wait.ms(1000);
                double hodnota;
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("PWR2_0V8_MAX", hodnota.ToString(), 2);

                j = "PWR2_1V2_MIN";
                // Only the supply level changes; the routing and the enabled pins stay as set for
                // the 0.9 reading.
                ZNastav(3.8, 1.2);
                MNastav(MERVST.V_DIGITAL_1024_POCKEJ_THR_PRETECE);
                wait.ms(1000);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("PWR2_1V2_MAX", hodnota.ToString(), 2);

                j = "U_EXT_PWR_OFF_MIN";
                MUXNastav(MUX0.MUX0_3_UIN2, MUX1.Disabled, MUX2.Disabled, MUX3.Disabled, MUX4.Disabled, MUX5.Disabled, MUX6.MUX6_01_thr_Dol_3V3, MUX7.Disabled);
                DMUXNastav(DMUX0.MUX_100_VSTUP_PRIMO_MERIT, DMUX1.Disabled, DMUX2.Disabled, DMUX3.Disabled, DMUX4.Disabled, DMUX5.Disabled, DMUX6.Disabled, DMUX7.Disabled);
                MNastav(MERVST.V_DIGITAL_1024_POCKEJ_THR_PRETECE);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_EXT_PWR_OFF_MAX", hodnota.ToString(), 2);

                j = "PWR2_3V0_MIN";
                MUXNastav(MUX0.Disabled, MUX1.Disabled, MUX2.Disabled, MUX3.MUX3_3_POMOCNA_SIN_1, MUX4.Disabled, MUX5.Disabled, MUX6.MUX6_01_thr_Dol_3V3, MUX7.Disabled);
                DMUXNastav(DMUX0.Disabled, DMUX1.Disabled, DMUX2.Disabled, DMUX3.MUX_10_POM_SIN_NEPRETECE, DMUX4.Disabled, DMUX5.Disabled, DMUX6.Disabled, DMUX7.Disabled);
                ZNastav(3.8, 3.2);
                MNastav(MERVST.V_DIGITAL_1024_POCKEJ_THR_PRETECE);
                wait.ms(500);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("PWR2_3V0_MAX", hodnota.ToString(), 2);

                j = "U_EXT_PWR_ON_MIN";
                MUXNastav(MUX0.MUX0_3_UIN2, MUX1.Disabled, MUX2.Disabled, MUX3.Disabled, MUX4.Disabled, MUX5.Disabled, MUX6.MUX6_01_thr_Dol_3V3, MUX7.Disabled);
                DMUXNastav(DMUX0.MUX_100_VSTUP_PRIMO_MERIT, DMUX1.Disabled, DMUX2.Disabled, DMUX3.Disabled, DMUX4.Disabled, DMUX5.Disabled, DMUX6.Disabled, DMUX7.Disabled);
                MNastav(MERVST.V_DIGITAL_1024_POCKEJ_THR_PRETECE);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_EXT_PWR_ON_MAX", hodnota.ToString(), 2);

                // Reuses the UIN2 routing from the previous step and only switches the mode to
                // current.
                j = "I_IN_BAT_MIN";
                MNastav(MERVST.V_BAT_MA_POCKEJ_THR_DOLU);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("I_IN_BAT_MAX", hodnota.ToString(), 2);

                j = "I_IN_EXT_MIN";
                // OPERACE_MODEM_POWER_LTE_0V8 is switched off before the UIN1 reading. The
                // following U_IN_BAT reading keeps the same routing and changes only the mode.
                BINNastav(BINPIN.OPERACE_MODEM_POWER_LTE_0V8, false);
                MUXNastav(MUX0.MUX0_0_UIN1, MUX1.Disabled, MUX2.Disabled, MUX3.Disabled, MUX4.Disabled, MUX5.Disabled, MUX6.MUX6_01_thr_Dol_3V3, MUX7.Disabled);
                DMUXNastav(DMUX0.Disabled, DMUX1.Disabled, DMUX2.Disabled, DMUX3.Disabled, DMUX4.Disabled, DMUX5.Disabled, DMUX6.Disabled, DMUX7.Disabled);
                MNastav(MERVST.V_DIGITAL_20V_POCKEJ_THR_BEZ_VYTAZ);
                wait.ms(500);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("I_IN_EXT_MAX", hodnota.ToString(), 2);

                j = "U_IN_BAT_MIN";
                MNastav(MERVST.V_DIGITAL_1024_POCKEJ_THR_PRETECE);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_IN_BAT_MAX", hodnota.ToString(), 2);

                j = "U_T1_MIN";
                MUXNastav(MUX0.Disabled, MUX1.Disabled, MUX2.MUX2_2_U_T1, MUX3.Disabled, MUX4.Disabled, MUX5.MUX5_1_U_D9, MUX6.Disabled, MUX7.Disabled);
                DMUXNastav(DMUX0.Disabled, DMUX1.Disabled, DMUX2.MUX2_2_T1_PLUS_2V6, DMUX3.Disabled, DMUX4.Disabled, DMUX5.MUX5_1_poradi_zmerim_U_D9, DMUX6.Disabled, DMUX7.Disabled);
                MNastav(MERVST.V_DIGITAL_1024_POCKEJ_THR_PRETECE);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_T1_MAX", hodnota.ToString(), 2);

                j = "U_D9_MIN";
                MUXNastav(MUX0.Disabled, MUX1.Disabled, MUX2.MUX2_3_U_D9, MUX3.MUX3_2_U_T1, MUX4.Disabled, MUX5.Disabled, MUX6.Disabled, MUX7.Disabled);
                DMUXNastav(DMUX0.Disabled, DMUX1.Disabled, DMUX2.MUX2_2_T1_PLUS_2V6, DMUX3.MUX_11_T1_PRIPOJ_ODPOJ_D9, DMUX4.Disabled, DMUX5.MUX5_1_poradi_zmerim_U_D9, DMUX6.Disabled, DMUX7.Disabled);
                // OPERACE_EDT_INIC is cleared and OPERACE_MODEM_POWER_LTE_2V8 is set before the D9
                // reading, so this last value is taken in a different pin state from the T1
                // reading.
                BINNastav(BINPIN.OPERACE_EDT_INIC, false);
                BINNastav(BINPIN.OPERACE_MODEM_POWER_LTE_2V8, true);
                MNastav(MERVST.V_DIGITAL_1024_POCKEJ_THR_PRETECE);
                wait.ms(500);
                MCti(out hodnota);
                frm.Uloz_do_table(j, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_D9_MAX", hodnota.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Opens both USB ports at 115200 and powers the modem, waiting 10 s for it to start.
            /// It checks the SIM, then sends every line of the PATH file expecting OK. It reads the
            /// IMEI into the database and the firmware revision into the table. It powers the modem
            /// down and ends with both ports reopened at 9600.
            /// </summary>
            static void PROG_MODEM_LTE()
            {
                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);
                string j = "PROG_MODEM_LTE";

                // j2 receives the first line that failed, j3 the IMEI digits, j4 the raw modem
                // response and j5 the revision text; an empty string means that step produced
                // nothing.
                string j2 = string.Empty;
                string j3 = string.Empty;
                string j4 = string.Empty;
                string j5 = string.Empty;
                string pth = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(pth))
                    throw new Exception("(!File.Exists(" + pth + "))");

                MUXNastav(MUX0.Disabled, MUX1.Disabled, MUX2.Disabled, MUX3.Disabled, MUX4.MUX4_1_In28V_TIME_PULZ_ON, MUX5.MUX5_0_INA_V_38mA, MUX6.Disabled, MUX7.Disabled);
                DMUXNastav(DMUX0.Disabled, DMUX1.Disabled, DMUX2.Disabled, DMUX3.Disabled, DMUX4.MUX_01_POM_ROZ_1_24V_NA_LTE, DMUX5.MUX5_0_Poradi_D9, DMUX6.Disabled, DMUX7.Disabled);
                ZNastav(3.5, 0);
                BINNastav(BINPIN.OPERACE_MODEM_POWER_LTE_0V8, true);
                wait.ms(100);
                MUXNastav(MUX0.Disabled, MUX1.MUX1_1_UNAP24V_TIME_PULZ_ON, MUX2.Disabled, MUX3.Disabled, MUX4.MUX4_1_In28V_TIME_PULZ_ON, MUX5.MUX5_0_INA_V_38mA, MUX6.Disabled, MUX7.Disabled);
                DMUXNastav(DMUX0.Disabled, DMUX1.MUX1_1_unap24v_in, DMUX2.Disabled, DMUX3.Disabled, DMUX4.MUX_01_POM_ROZ_1_24V_NA_LTE, DMUX5.MUX5_0_Poradi_D9, DMUX6.Disabled, DMUX7.Disabled);
                wait.s(10);
                // repeatWakeup sets the retry argument here instead of a literal, and a failed
                // CPIN check aborts before any line is written.
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                    throw new Exception("Nebyla vložená SIM karta");

                //Programování modemu
                MonitorPrint("\r\n==========\r\nzápis ze souboru");
                // File.ReadAllLines also returns empty lines, so unlike the while loop in
                // TIME_PULZ_ON_MIN, a blank line is sent as a command and does not end the loop.
                foreach (var line in File.ReadAllLines(pth))
                {
                    if (!ModemAnswer(usbC1, usbC1, line, OK, 7))
                    {
                        // A failing empty line is recorded as two quote characters. j2 would
                        // otherwise stay empty and the result would be recorded as OK.
                        j2 = line.Length > 0 ? line : "\"\"";
                        break;
                    }
                }
                frm.Uloz_do_table(j, string.IsNullOrEmpty(j2) ? "OK" : "ERR(zápis ze souboru " + j2 + " na 38400Bd)");

                //Kontrola IMEI modemu
                MonitorPrint("\r\n==========\r\nčtení IMEI");
                // The response text is captured in j4 and reduced to digits by OnlyDigitLine. The
                // IMEI is stored against the serial number in frm.txtVyrC only when the exchange
                // succeeds; otherwise j3 stays empty and ERR is recorded.
                if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref j4, repeatRead, 1000))
                {
                    j3 = OnlyDigitLine(j4);
                    DB.DeleteInsertIMEI(j3, frm.txtVyrC.Text);
                    MonitorPrint("\r\n==========" +
                        "\r\nIMEI: " + j3 +
                        "\r\npro VYR_C: " + frm.txtVyrC.Text +
                        "\r\nzapsán do tabulky dbo.IMEI" +
                        "\r\n==========");
                }
                frm.Uloz_do_table("IMEI", (!string.IsNullOrEmpty(j3)) ? j3 : "ERR (čtení IMEI)");

                //Verze FW modemu
                MonitorPrint("\r\n==========\r\nčtení VER FW");
                if (ModemAnswer(usbC1, usbC1, FW, REVISION_LTE, ref j4, repeatRead, 1000))
                {
                    // Takes the line containing REVISION_LTE, removes that text and trims the
                    // rest. For example, a line made of REVISION_LTE, a space and X123 gives X123.
                    j5 = FindLine(j4, REVISION_LTE).Replace(REVISION_LTE, "").Trim();
                }
                frm.Uloz_do_table("VER_SW_MODEM", (!string.IsNullOrEmpty(j5)) ? j5.Trim() : "ERR (čtení VER FW)");

                ModemAnswer(usbC1, usbC1, POWER_DOWN, POWER_DOWN_OK, 2);
                wait.s(1);
                // Pins are cleared and OPERACE_TEST_RS485 is set, as at the end of
                // TIME_PULZ_ON_MIN.
                BINNastav(0);
                BINNastav(BINPIN.OPERACE_TEST_RS485, true);
                wait.s(1);
                OdpojSignal();
                // Both ports are reopened at 9600 after OdpojSignal, so later code starts at that
                // rate until a method reopens them at 115200.
                usbC0.Open_Desc("PPZ148C0", 9600);
                usbC1.Open_Desc("PPZ148C1", 9600);
            }
        }
    }
}
