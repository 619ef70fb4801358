/*
 * Runs a series of fixture tests on a modem board. Each static method drives the fixture through
 * ZNastav, MUXNastav, DMUXNastav, MNastav and BINNastav, waits, takes a reading and writes it into
 * the results table through frm.Uloz_do_table under fixed test names. These settings are shared
 * fixture state, so a later phase inside a method inherits everything an earlier phase set and did
 * not repeat. TEST_MODEM and MODEM_RXDTXD_115200 exchange text with the modem over usbC0 through
 * ModemAnswer. Most numeric tests write the same reading under both a _MIN and a _MAX name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Tester;
using Ciselniky;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class maxiElcor_d_modemu_LTEH
        {
            /// <summary>
            /// Replays command/answer pairs from a text file against the modem and records one
            /// OK/ERR verdict. The file path comes from the PATH cell of the grid row at
            /// frm.idRowGrid.
            /// </summary>
            static void TEST_MODEM()
            {
                // Taken by reflection, so the result is stored under "TEST_MODEM"; renaming the
                // method renames the result key.
                string jmenoZkousky = MethodBase.GetCurrentMethod().Name;
                string ans, cmd;
                bool vysledek = false;

                // The cell value is appended to StartupPath with no separator added, so the cell
                // must carry its own leading separator.
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                // A missing file aborts the test with an exception before any fixture setting is
                // touched, so no result row is written.
                if (!File.Exists(path)) throw new Exception("(!File.Exists(" + path + "))");

                // The fixed pauses here and at the 3 s wait below run before the first modem
                // exchange.
                wait.ms(1000);
                //nastavit predtim
                ZNastav(3.6, 0);
                MUXNastav(MUX0._6, MUX1._5, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._0, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                BINNastav(BIN0._17);
                wait.s(3);
                // Sends an empty command and expects SYSSTART, using the repeatWakeup count. Its
                // return value is not checked, so the file check runs even if this exchange fails.
                ModemAnswer(usbC0, usbC0, "", SYSSTART, repeatWakeup);

                MonitorPrint("\r\n==========\r\nkontrola podle souboru");
                // The file is read with Encoding.Default and without byte-order detection, so it
                // must be written in the system's default code page.
                StreamReader answers = new StreamReader(path, Encoding.Default, false);
                // Lines are consumed in pairs: odd lines are commands, even lines the expected
                // answers. The first empty line or end of file ends the loop, so an empty first
                // line leaves vysledek false and the verdict is ERR.
                while (!string.IsNullOrEmpty(cmd = answers.ReadLine()))
                {
                    ans = answers.ReadLine();
                    // The first pair that fails stops the run and forces ERR. vysledek becomes
                    // true only after a pair has passed, so OK needs at least one pair and no
                    // failure.
                    if (!ModemAnswer(usbC0, usbC0, cmd, ans, repeatRead))
                    {
                        vysledek = false;
                        break;
                    }
                    vysledek = true;
                }

                answers.Close();

                frm.Uloz_do_table(jmenoZkousky, vysledek ? "OK" : "ERR");
            }

            /// <summary>
            /// Records one averaged reading twice: signed under IKL_OFF_MIN and as an absolute
            /// value under IKL_OFF_MAX. A reading of -0.012 therefore stores -0.012 and 0.012.
            /// </summary>
            static void IKL_OFF()
            {
                string jmenoZkousky = "IKL_OFF_MIN";
                double U = 0;

                //nastavit predtim
                ZNastav(3.3, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._0, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                MNastav(MERVST._5, 0);
                BINNastav(BIN0._2);
                wait.s(1);

                // Uses 3000 and 1000 as the last two arguments, where most tests here pass 15000
                // or 5000 with 1000.
                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 3000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("IKL_OFF_MAX", Math.Abs(U).ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Measures the same signal path at two ZNastav settings, 3.3 then 6.5, and writes each
            /// reading under its own MIN/MAX pair.
            /// </summary>
            static void IVST_RUN()
            {
                string jmenoZkousky = "IVST_33_RUN_MIN";
                double U = 0;

                //nastavit predtim
                ZNastav(3.3, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._0, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                MNastav(MERVST._5, 0);
                BINNastav(BIN0._18);
                wait.s(3);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 15000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("IVST_33_RUN_MAX", U.ToString(), 3);


                // The second phase repeats only ZNastav and MUXNastav. DMUX, MNastav (MERVST._5)
                // and BIN0._18 stay as the first phase left them.
                jmenoZkousky = "IVST_65_RUN_MIN";

                //nastavit predtim
                ZNastav(6.5, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                // The 5 s pause after the ZNastav change runs before the second reading.
                wait.s(5);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 15000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("IVST_65_RUN_MAX", U.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Reads one point at ZNastav 3.8 and again at 6.5. Between the two readings only
            /// ZNastav changes.
            /// </summary>
            static void UNAP38()
            {
                string jmenoZkousky = "UNAP38_33_MIN";
                double U = 0;

                ZNastav(3.8, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._3, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._2, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                MNastav(MERVST._1, 0);
                BINNastav(BIN0._18);
                wait.ms(200);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 15000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("UNAP38_33_MAX", U.ToString(), 3);

                // U is overwritten by the next call, so the 3.3 result is kept only in the table.
                jmenoZkousky = "UNAP38_65_MIN";

                ZNastav(6.5, 0);
                wait.ms(200);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 15000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("UNAP38_65_MAX", U.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Takes two readings at ZNastav 3.6. The second uses different MUX3/MUX4 channels and
            /// BIN0._2, while DMUX and MNastav are inherited from the first.
            /// </summary>
            static void UNAP38_36()
            {
                string jmenoZkousky = "UNAP38_36_MIN";
                double U = 0;

                ZNastav(3.6, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._3, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._2, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                MNastav(MERVST._1, 0);
                BINNastav(BIN0._18);
                wait.ms(200);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 5000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("UNAP38_36_MAX", U.ToString(), 3);

                jmenoZkousky = "UNAP38_36_OFF_MIN";

                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._3, MUX4._0, MUX5._7, MUX6._2, MUX7._7);
                BINNastav(BIN0._2);
                // The 4 s wait follows the BIN change, before the OFF reading.
                wait.s(4);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 5000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("UNAP38_36_OFF_MAX", U.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Puts the modem to sleep, then pairs an MERVST._5 reading with an MERVST._1 reading
            /// at each ZNastav setting, 3.3 and 6.5. It derives a percentage ratio from each pair
            /// and stores it under UCIN_33 and UCIN_65.
            /// </summary>
            static void IVST_33()
            {
                string jmenoZkousky = "IVST_33Z_MIN";
                double U = 0;

                ZNastav(3.3, 0);
                MUXNastav(MUX0._6, MUX1._5, MUX2._4, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._1);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._2, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                BINNastav(BIN0._17);
                MNastav(MERVST._5, 0);

                // UspiModem runs while MUX0/MUX1 are on 6/5. Only after it returns are they
                // switched to 7/7 for the measurement.
                UspiModem();
                MUXNastav(MUX0._7, MUX1._7, MUX2._4, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._1);
                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 15000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("IVST_33Z_MAX", U.ToString(), 3);

                // Keeps the 3.3 reading for the ratio at the next step, because U is reused.
                double U33 = U;

                jmenoZkousky = "UNAP38_33Z_MIN";

                MUXNastav(MUX0._7, MUX1._7, MUX2._3, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._2, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                BINNastav(BIN0._18);
                MNastav(MERVST._1, 0);
                wait.ms(200);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 5000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("UNAP38_33Z_MAX", U.ToString(), 3);

                double U38_33 = U;
                // Ratio = U38_33 * 0.240 / (3.3 * U33) * 100. For example, U38_33 = 2.0 and U33 =
                // 0.5 give 0.48 / 1.65 * 100 ≈ 29.09. If U33 is 0, double division yields infinity
                // (NaN if both are 0) instead of throwing.
                U = ((U38_33 * 0.240) / (3.3 * U33)) * 100;

                frm.Uloz_do_table("UCIN_33_MIN", U.ToString(), 3);
                frm.Uloz_do_table("UCIN_33_MAX", U.ToString(), 3);

                // The 6.5 phase repeats the whole setup, but UspiModem is not called again.
                jmenoZkousky = "IVST_65Z_MIN";

                ZNastav(6.5, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._4, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._1);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._2, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                BINNastav(BIN0._17);
                MNastav(MERVST._5, 0);
                wait.ms(200);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 5000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("IVST_65Z_MAX", U.ToString(), 3);

                // U33 is reused to hold the 6.5 reading. The variable name no longer matches the
                // setting.
                U33 = U;

                jmenoZkousky = "UNAP38_65Z_MIN";

                MUXNastav(MUX0._7, MUX1._7, MUX2._3, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._2, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                BINNastav(BIN0._18);
                MNastav(MERVST._1, 0);
                wait.ms(200);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 5000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("UNAP38_65Z_MAX", U.ToString(), 3);

                U38_33 = U;
                // Same formula as the 3.3 ratio, with 6.5 in the divisor. For example, U38_33 =
                // 2.0 and U33 = 0.5 give 0.48 / 3.25 * 100 ≈ 14.77.
                U = ((U38_33 * 0.240) / (6.5 * U33)) * 100;

                frm.Uloz_do_table("UCIN_65_MIN", U.ToString(), 3);
                frm.Uloz_do_table("UCIN_65_MAX", U.ToString(), 3);


                OdpojSignal();
            }

            /// <summary>
            /// Single-value check at ZNastav 4.75. It uses CekejNaHodnotu instead of the averaging
            /// call and stores one result with no MIN/MAX pair.
            /// </summary>
            static void UNAP38_3()
            {
                string jmenoZkousky = "UNAP38_3";
                double U = 0;

                ZNastav(4.75, 0);
                MUXNastav(MUX0._3, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(DMUX0._2, DMUX1._0, DMUX2._0, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                BINNastav(BIN0._17);
                MNastav(MERVST._1, 0);
                wait.ms(100);

                CekejNaHodnotu(jmenoZkousky, out U, 3, 200, 1000, 100);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Averaged reading at ZNastav 5 with BIN0._2065, stored as the K1 MIN/MAX pair. Its
            /// MUX4 setting is the only one that differs from IVST_K2_MIN.
            /// </summary>
            static void IVST_K1_MIN()
            {
                string jmenoZkousky = "IVST_K1_MIN";
                double U = 0;

                ZNastav(5, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._3, MUX5._4, MUX6._7, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._0, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                BINNastav(BIN0._2065); 
                MNastav(MERVST._5, 0);
                wait.s(2);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 5000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("IVST_K1_MAX", U.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Variant of UNAP38_3 with MUX5 and DMUX0 on different channels. It is also a single
            /// CekejNaHodnotu reading under one name.
            /// </summary>
            static void UNAP38_3_2()
            {
                string jmenoZkousky = "UNAP38_3_2";
                double U = 0;

                ZNastav(4.75, 0);
                MUXNastav(MUX0._3, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._1, MUX6._2, MUX7._7);
                DMUXNastav(DMUX0._3, DMUX1._0, DMUX2._0, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                BINNastav(BIN0._17);
                MNastav(MERVST._1, 0);
                wait.ms(100);

                CekejNaHodnotu(jmenoZkousky, out U, 3, 200, 1000, 100);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Same as IVST_K1_MIN except MUX4 stays on 7 and the settle wait is 200 ms instead of
            /// 2 s.
            /// </summary>
            static void IVST_K2_MIN()
            {
                string jmenoZkousky = "IVST_K2_MIN";
                double U = 0;

                ZNastav(5, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._4, MUX6._7, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._0, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                BINNastav(BIN0._2065);
                MNastav(MERVST._5, 0);
                wait.ms(200);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 5000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("IVST_K2_MAX", U.ToString(), 3);


                OdpojSignal();
            }

            /// <summary>
            /// Computes two sums at ZNastav base settings 2.5 and 3.7. Each takes a first reading
            /// U, sets ZNastav to a complement of it, reads two DMUX3 channels and stores |U2| +
            /// |U3|.
            /// </summary>
            static void dU()
            {
                string jmenoZkousky = "dU_25_MIN";
                double U = 0;
                double U1 = 0;
                double U2 = 0;
                double U3 = 0;
                double U4 = 0;


                ZNastav(2.5, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._1, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._3);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._5, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._1);
                MNastav(MERVST._1, 0);
                BINNastav(BIN0._2);
                // There is no wait between the settings above and this reading.
                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 5000, 1000);

                // Complement of the first reading against 5. U = 2.4 gives a ZNastav of 2.6.
                U1 = 5 - U;
                ZNastav(U1, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._1, MUX3._3, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                BINNastav(BIN0._22);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._5, DMUX3._4, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                // U2 and U3 are both taken under the dU_25_MIN name, so that name reaches the
                // reading routine three times in this phase.
                CekejNaIntervalPrumerMin(jmenoZkousky, out U2, 3, 200, 5000, 1000);

                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._5, DMUX3._5, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                BINNastav(BIN0._22);
                CekejNaIntervalPrumerMin(jmenoZkousky, out U3, 3, 200, 5000, 1000);

                // Magnitudes are added, so signs cancel nothing. U2 = -0.10 and U3 = 0.05 give
                // 0.15.
                U4 = Math.Abs(U2) + Math.Abs(U3);

                frm.Uloz_do_table(jmenoZkousky, U4.ToString(), 3);
                frm.Uloz_do_table("dU_25_MAX", U4.ToString(), 3);


                jmenoZkousky = "dU_37_MIN";

                // BINNastav is not called here, so the BIN0._22 setting from the previous phase
                // stays in force during the MCti read below.
                ZNastav(3.7, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._1, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._3);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._5, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._1);
                wait.ms(200);
                // A single MCti read replaces the averaged first reading used in the 2.5 phase.
                // MNastav is still MERVST._1 from before.
                MCti(out U);

                // Complement against 7.4. U = 3.6 gives a ZNastav of 3.8.
                U1 = 7.4 - U;
                ZNastav(U1, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._1, MUX3._3, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                BINNastav(BIN0._22);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._5, DMUX3._4, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                MNastav(MERVST._1, 0);
                CekejNaIntervalPrumerMin(jmenoZkousky, out U2, 3, 200, 5000, 1000);

                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._5, DMUX3._5, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                BINNastav(BIN0._22);
                CekejNaIntervalPrumerMin(jmenoZkousky, out U3, 3, 200, 5000, 1000);

                U4 = Math.Abs(U2) + Math.Abs(U3);

                frm.Uloz_do_table(jmenoZkousky, U4.ToString(), 3);
                frm.Uloz_do_table("dU_37_MAX", U4.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Takes a single MCti reading under Rkont. No ZNastav or BINNastav call is made, so
            /// whatever the previous test left for those settings stays in force.
            /// </summary>
            static void R_KONT()
            {
                string jmenoZkousky = "Rkont";
                double U = 0;

                MUXNastav(MUX0._7, MUX1._7, MUX2._5, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._3, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                MNastav(MERVST._4, 0);
                wait.ms(200);

                MCti(out U);

                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);

                OdpojSignal();
            }


            /// <summary>
            /// Averaged reading at ZNastav 3.6 after a 1200 ms wait, stored as the SIM_VCC MIN/MAX
            /// pair.
            /// </summary>
            static void SIM_VCC()
            {
                string jmenoZkousky = "SIM_VCC_MIN";
                double U = 0;

                ZNastav(3.6, 0);
                MUXNastav(MUX0._7, MUX1._3, MUX2._1, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._0);
                DMUXNastav(DMUX0._0, DMUX1._2, DMUX2._4, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                MNastav(MERVST._1, 0);
                BINNastav(BIN0._17);
                wait.ms(1200);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 5000, 1000);
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("SIM_VCC_MAX", U.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Checks modem serial communication at 115200 baud and records OK/ERR.
            /// </summary>
            static void MODEM_RXDTXD_115200()
            {
                string jmenoZkousky = "MODEM_RXDTXD_115200";

                ZNastav(3.6, 0);
                MUXNastav(MUX0._6, MUX1._5, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._1, DMUX2._0, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                BINNastav(BIN0._17);

                // Baud and DTR are set on usbC0 and not restored before returning, so later tests
                // using usbC0 see 115200 and DTR false.
                usbC0.SetBaud(115200);
                usbC0.SetDtr(false);

                MonitorPrint("\r\n==========\r\ntest komunikace 115200");

                // ATE0 is passed both as the command and as the expected answer, retried up to the
                // repeatRead count.
                bool vysledek = ModemAnswer(usbC0, usbC0, ATE0, ATE0, repeatRead);

                frm.Uloz_do_table(jmenoZkousky, vysledek ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Puts the modem to sleep and reads at ZNastav 3.3 with the averaging wait. It then
            /// reads at 6.5 with CtiPrumer, which takes only the 200 and 3000 arguments.
            /// </summary>
            static void IVST()
            {
                string jmenoZkousky = "IVST_33_MIN";
                double Ucti = 0;

                ZNastav(3.3, 0);
                MUXNastav(MUX0._6, MUX1._5, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._0, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                MNastav(MERVST._5, 0);
                BINNastav(BIN0._17);

                UspiModem();
                CekejNaIntervalPrumerMin(jmenoZkousky, out Ucti, 3, 200, 15000, 1000);
                frm.Uloz_do_table(jmenoZkousky, Ucti.ToString(), 3);
                frm.Uloz_do_table("IVST_33_MAX", Ucti.ToString(), 3);

                jmenoZkousky = "IVST_65_MIN";
                // Only ZNastav and MUX are repeated. DMUX, MERVST._5 and BIN0._17 carry over from
                // the 3.3 phase.
                ZNastav(6.5, 0);
                MUXNastav(MUX0._6, MUX1._5, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                wait.s(2);

                CtiPrumer(out Ucti, 200, 3000);
                frm.Uloz_do_table(jmenoZkousky, Ucti.ToString(), 3);
                frm.Uloz_do_table("IVST_65_MAX", Ucti.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Averaged reading at ZNastav 3.3 with BIN0._2 and no UspiModem call, after a 3 s
            /// wait.
            /// </summary>
            static void IVST_33_SLEEP_MIN()
            {
                string jmenoZkousky = "IVST_33_SLEEP_MIN";
                double Ucti = 0;

                ZNastav(3.3, 0);
                MUXNastav(MUX0._6, MUX1._5, MUX2._7, MUX3._7, MUX4._1, MUX5._7, MUX6._2, MUX7._1);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._0, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                MNastav(MERVST._5, 0);
                BINNastav(BIN0._2);
                wait.s(3);

                CekejNaIntervalPrumerMin(jmenoZkousky, out Ucti, 3, 200, 15000, 1000);
                frm.Uloz_do_table(jmenoZkousky, Ucti.ToString(), 3);
                frm.Uloz_do_table("IVST_33_SLEEP_MAX", Ucti.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Averaged reading at ZNastav 3.6 on MUX3._3 with all DMUX at 0.
            /// </summary>
            static void UTP28_MIN()
            {
                string jmenoZkousky = "UTP28_MIN";

                ZNastav(3.6, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._3, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._0, DMUX3._0, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                MNastav(MERVST._1, 0);
                BINNastav(BIN0._17);
                wait.ms(1000);

                double U;
                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 5000, 1000);
                
                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("UTP28_MAX", U.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Three readings with identical MUX/DMUX/MNastav settings. Only BINNastav changes: _1,
            /// then _17, then _1 again. The first and last phases differ only in the name they are
            /// stored under.
            /// </summary>
            static void UTP29_0_0_MIN()
            {
                string jmenoZkousky = "UTP29_0_0_MIN";
                
                ZNastav(3.6, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._3, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._0, DMUX3._1, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                MNastav(MERVST._1, 0);
                BINNastav(BIN0._1);
                wait.s(1);

                double U;
                // These calls pass 1000 and 100 as the last two arguments, shorter than the
                // 5000/1000 used elsewhere.
                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 1000, 100);

                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("UTP29_0_0_MAX", U.ToString(), 3);

                jmenoZkousky = "UTP29_1_0_MIN";

                // The full setup is repeated even though only BINNastav differs from the previous
                // phase.
                ZNastav(3.6, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._3, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._0, DMUX3._1, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                MNastav(MERVST._1, 0);
                BINNastav(BIN0._17);
                wait.s(1);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 1000, 100);

                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("UTP29_1_0_MAX", U.ToString(), 3);

                jmenoZkousky = "UTP29_0_1_MIN";

                ZNastav(3.6, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._3, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(DMUX0._0, DMUX1._0, DMUX2._0, DMUX3._1, DMUX4._0, DMUX5._0, DMUX6._0, DMUX7._0);
                MNastav(MERVST._1, 0);
                BINNastav(BIN0._1);
                wait.s(1);

                CekejNaIntervalPrumerMin(jmenoZkousky, out U, 3, 200, 1000, 100);

                frm.Uloz_do_table(jmenoZkousky, U.ToString(), 3);
                frm.Uloz_do_table("UTP29_0_1_MAX", U.ToString(), 3);

                OdpojSignal();
            }
        }
    }
}
