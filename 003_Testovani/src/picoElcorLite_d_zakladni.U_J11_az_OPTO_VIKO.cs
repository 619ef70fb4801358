/*
 * Drives a production test fixture through a series of analog, digital and communication checks on
 * an assembled board, and records each result in the form's result table. Each check follows the
 * same pattern. It sets up communication with the unit and routes one signal through the MUXNastav
 * and DMUXNastav selectors. It may send a Protokol5Toshiba command to put the unit into a state,
 * then takes a reading and stores it with frm.Uloz_do_table. Several checks retry up to three
 * times, calling Vyp_nap and pausing between attempts. The two converter classes each have a
 * Parametry entry point that walks the grid's selected parameter rows, opens the tester,
 * dispatches each unmeasured parameter to its method and closes the tester in a finally block.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using PELMELIO;
using Tester;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;

namespace Testovani
{
    static partial class Testy
    {
        //************************  tlakomer a teplomer PICOELCOR LITE winter edition ******************************
        public static partial class picoElcorLite_d_zakladni
        {
            // Cesty multiplexerů MUX0..MUX7 přípravku (MUXNastav(int ...)); VYP = 7 je NC (nic nepřipojeno).
            const int
                ID_MUX0_PROUD_U_J9_I_J66 = 0, ID_MUX0_PROUD_POWER_DWN1_DUNSPWR = 1,
                ID_MUX1_UI_JI_J59 = 0, ID_MUX1_U_J80_J81 = 1, ID_MUX1_UJ_J51_J56_J69_J70 = 2,
                ID_MUX2_U_J11 = 0, ID_MUX2_VYP = 7,
                ID_MUX3_U_J17 = 0, ID_MUX3_DWN_U_J56 = 1, ID_MUX3_UI_J74_J75_U_J83_BAT_MODEM = 2,
                ID_MUX4_U_J59 = 0, ID_MUX4_J68_J71_0 = 1, ID_MUX4_J68_J71_1 = 2,
                ID_MUX5_UI_J62_J68_U_J51_J56 = 0, ID_MUX5_DWN_U_J67_69_J70_J71 = 1, ID_MUX5_J68_J71_0 = 2, ID_MUX5_J68_J71_1 = 3,
                ID_MUX6_U_J7 = 0,
                ID_MUX7_U_J81_U_J80 = 0, ID_MUX7_U_J83_J84 = 1, ID_MUX7_BAT_BTWR = 2;

            /// <summary>
            /// Measures the J11 voltage after NastavKomunikaci(false), where the other checks in
            /// this class pass true. As in every voltage and current check of this class, the one
            /// reading is stored under both the _MIN and the _MAX parameter name.
            /// </summary>
            private static void U_J11()
            {
                string min = "U_J11_MIN";
                double hod = 0;
               
                NastavKomunikaci(false);
                
                BINNastav(0x0800);
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                MUXNastav(ID_MUX0_PROUD_U_J9_I_J66, ID_MUX1_UI_JI_J59, ID_MUX2_U_J11, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                // CekejNaInterval returns a bool and delivers the reading through hod. Here the
                // return value is not used, so whatever it leaves in hod is stored. U_J17 uses the
                // same return value to decide whether to retry.
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J11_MAX", hod.ToString(), 3);
            }
            //U_J9
            private static void U_J9()
            {
                // Measures J9 after the unit is sent a Plombovani command with 0x2800. The routing
                // matches U_J11 except that demultiplexer 2 selects channel 3 instead of 2.
                string min = "U_J9_MIN";
                double hod = 0;
                
                NastavKomunikaci(true);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, 0x2800);
                BINNastav(0x0800);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                MUXNastav(ID_MUX0_PROUD_U_J9_I_J66, ID_MUX1_UI_JI_J59, ID_MUX2_U_J11, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);

                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J9_MAX", hod.ToString(), 3);
            }
            //U_J17
            private static void U_J17()
            {
                // Makes up to three attempts. Each failed attempt ends with Vyp_nap and a
                // one-second pause, so the communication setup, the Plombovani command and the
                // routing are all repeated at the start of the next pass.
                string min = "U_J17_MIN";
                double hod = 0;

                for (int i = 0; i < 3; i++)
                {
                    NastavKomunikaci(true);
                    Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, 0x2800);
                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                    MUXNastav(ID_MUX0_PROUD_U_J9_I_J66, ID_MUX1_UI_JI_J59, ID_MUX2_U_J11, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);

                    // A true result ends the loop at once. If all three attempts return false, the
                    // hod left by the third attempt is still stored below.
                    if (CekejNaInterval(min, out hod, 3, 100, 4000, 200))
                        break;

                    Vyp_nap();
                    wait.ms(1000);
                }
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J17_MAX", hod.ToString(), 3);
            }           

            //U_J81 a U_J80
            private static void U_J81()
            {
                // Routes MUX1 to the J80/J81 path with MUX2 on VYP, then selects channel 7 on
                // demultiplexer 1. Unlike U_J80, no Plombovani command is sent first.
                string min = "U_J81_MIN";
                double hod = 0;

                NastavKomunikaci(true);
                DMUXNastav(0, 7, 0, 0, 0, 0, 0, 0);
                MUXNastav(ID_MUX0_PROUD_U_J9_I_J66, ID_MUX1_U_J80_J81, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);

                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J81_MAX", hod.ToString(), 3);
            }
            private static void U_J80()
            {
                // Same routing as U_J81, but with channel 6 on demultiplexer 1 and only after a
                // Plombovani command with 0x2800.
                string min = "U_J80_MIN";
                double hod = 0;

                NastavKomunikaci(true);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, 0x2800);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MUXNastav(ID_MUX0_PROUD_U_J9_I_J66, ID_MUX1_U_J80_J81, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);

                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J80_MAX", hod.ToString(), 3);
            }

            //Displej
            private static void Displej()
            {
                // Checks two display lines in turn, SDA then SCLK, by measuring a period with the
                // tester's timer. Each line gets up to two tries 300 ms apart and passes only when
                // the period lies between 3.5 and 4.5 microseconds.
                string param = "SDA";
                double hod = 0.0;
                string vys = "ERR";

                NastavKomunikaci(true);

                // STOP is sent once for both lines. Each try then starts the timer with
                // TStart(false), sends KONTROLA_MEZ and reads the timer 100 ms later.
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.STOP);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5);
                for (int i = 0; i < 2; i++)
                {
                    tester.TStart(false);
                    Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.KONTROLA_MEZ, 00);
                    wait.ms(100);
                    hod = tester.TCti();
                    vys = "ERR";
                    // Example: a reading of 5.123E-6 is scaled by one million and formatted with
                    // at most two decimals, giving "ERR(perioda=5.12 us)", while 4.0E-6 gives
                    // "OK". vys is reset to "ERR" on each try, so the stored text reflects only
                    // the last try.
                    if (hod >= 3.5E-6 && hod <= 4.5E-6) vys = "OK"; else vys += "(perioda=" + (hod * 1000000.0).ToString("0.##") + " us)";
                    if (vys.Equals("OK")) break;
                    wait.ms(300);
                }
                frm.Uloz_do_table(param, vys);

                param = "SCLK";
                frm.Blikej_gridem(param);
                // Only the last demultiplexer changes, from 5 to 6, to move the timer from SDA to
                // SCLK. Everything else stays as set for SDA.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6);
                for (int i = 0; i < 2; i++)
                {
                    tester.TStart(false);
                    Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.KONTROLA_MEZ, 00);
                    wait.ms(100);
                    hod = tester.TCti();
                    vys = "ERR";
                    if (hod >= 3.5E-6 && hod <= 4.5E-6) vys = "OK"; else vys += "(perioda=" + (hod * 1000000.0).ToString("0.##") + " us)";
                    if (vys.Equals("OK")) break;
                    wait.ms(300);
                }
                frm.Uloz_do_table(param, vys);
            }
            //J51 a J56
            private static void U_J51_J56_OFF_ON()
            {
                // Measures J51 and J56, first with the Plombovani command carrying 0 and then with
                // 0x2800. The order matters: U_J56_ON is read on the routing left from U_J56_OFF,
                // because only the command changes between them. Only after that is the routing
                // switched back for U_J51_ON.
                string min = "U_J51_OFF_MIN";
                double hod = 0;

                NastavKomunikaci(true);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J83_J84);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, (ushort)0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J51_OFF_MAX", hod.ToString(), 3);

                min = "U_J56_OFF_MIN";
                frm.Blikej_gridem(min);
                // For J56, MUX3 goes to its DWN path, demultiplexer 3 selects channel 3, and MUX7
                // returns to the J81/J80 position instead of J83/J84.
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_DWN_U_J56, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J56_OFF_MAX", hod.ToString(), 3);

                min = "U_J56_ON_MIN";
                frm.Blikej_gridem(min);
                // Sending 0x2800 is the only step between the OFF and ON readings of J56.
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, 0x2800);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J56_ON_MAX", hod.ToString(), 3);

                min = "U_J51_ON_MIN";
                frm.Blikej_gridem(min);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J83_J84);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J51_ON_MAX", hod.ToString(), 3);
            }
            //J66
            private static void I_J66()
            {
                // Measures a current without calling NastavKomunikaci first. It sets ZNastav(3.6,
                // 2.8), BINNastav(0x0802) and MNastav with MERVST.TDS5V, then waits one second
                // before taking the reading with CekejNaIntervalPrumerMin instead of
                // CekejNaInterval.
                string min = "I_J66_MIN";
                double hod = 0;

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                ZNastav(3.6, 2.8);
                BINNastav(0x0802);
                MNastav(MERVST.TDS5V, 0);
                wait.ms(1000);
                CekejNaIntervalPrumerMin(min, out hod, 3, 100, 4000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("I_J66_MAX", hod.ToString(), 3);
            }
            //U_J67, U_J69 a U_J70
            private static void U_J67_70_OFF_ON()
            {
                // Reads J67, J69 and J70 twice, first with the Plombovani command carrying 0 and
                // then with 0x4000. Within each pass only demultiplexer 5 changes: channel 3 for
                // J67, 5 for J69 and 7 for J70.
                string min = "U_J67_OFF_MIN";
                double hod = 0;

                NastavKomunikaci(true);
                BINNastav(0x0803);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_DWN_U_J67_69_J70_J71, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                ZNastav(3.6, 2.8);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, (ushort)0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J67_OFF_MAX", hod.ToString(), 3);

                min = "U_J69_OFF_MIN";
                frm.Blikej_gridem(min);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J69_OFF_MAX", hod.ToString(), 3);

                min = "U_J70_OFF_MIN";
                frm.Blikej_gridem(min);
                DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J70_OFF_MAX", hod.ToString(), 3);

                min = "U_J67_ON_MIN";
                frm.Blikej_gridem(min);
                // The routing and channel 3 are applied again because the OFF pass left
                // demultiplexer 5 on channel 7 for J70.
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_DWN_U_J67_69_J70_J71, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, 0x4000);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J67_ON_MAX", hod.ToString(), 3);

                min = "U_J69_ON_MIN";
                frm.Blikej_gridem(min);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J69_ON_MAX", hod.ToString(), 3);

                min = "U_J70_ON_MIN";
                frm.Blikej_gridem(min);
                DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                // The command is set back to 0 right after the last ON reading and before the
                // results are stored, so the last value this check sends is 0, as at its start.
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, (ushort)0);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J70_ON_MAX", hod.ToString(), 3);
            }

            //J68 a J71
            private static void J68_71_0_1()
            {
                // Reads digital input states as 0 or 1. One byte from Protokol5Toshiba1(usbC0, 1)
                // is read per routing: bit 0x10 gives J68 and the mask OPERACE_TEST_PRISTROJE
                // gives J71.
                string param = "J68_0";
                int vys;

                NastavKomunikaci(true);
                BINNastav(0x0803);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_J68_J71_0, ID_MUX5_J68_J71_0, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                DMUXNastav(0, 0, 0, 0, 7, 4, 0, 0);
                ZNastav(3.3, 3.3);
                byte data = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 1);
                // Example: data 0x13 has bit 0x10 set, so vys is 1, while data 0x03 gives 0.
                vys = Convert.ToInt32(!((data & 0x10).Equals(0)));
                frm.Uloz_do_table(param, vys.ToString());

                param = "J71_0";
                frm.Blikej_gridem(param);
                // J71_0 reuses the byte read for J68_0; no second read is made.
                vys = Convert.ToInt32(!((data & OPERACE_TEST_PRISTROJE).Equals(0)));
                frm.Uloz_do_table("J71_0", vys.ToString());

                param = "J68_1";
                frm.Blikej_gridem(param);
                // Only MUX4 and MUX5 move to their _1 positions, and the demultiplexers keep the
                // values set above. One new byte then serves both J68_1 and J71_1.
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_J68_J71_1, ID_MUX5_J68_J71_1, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                data = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 1);
                vys = Convert.ToInt32(!((data & 0x10).Equals(0)));
                frm.Uloz_do_table(param, vys.ToString());

                param = "J71_1";
                frm.Blikej_gridem(param);
                vys = Convert.ToInt32(!((data & OPERACE_TEST_PRISTROJE).Equals(0)));
                frm.Uloz_do_table(param, vys.ToString());
            }
            //Teplomer U_J83 a U_J84
            private static void U_J83_J84()
            {
                // After a Plombovani command with 0x0800, MUX7 is put on the J83/J84 path. The
                // last demultiplexer then picks channel 2 for J83 and channel 3 for J84.
                string min = "U_J83_MIN";
                double hod = 0;

                NastavKomunikaci(true);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, 0x0800);
                MUXNastav(ID_MUX0_PROUD_U_J9_I_J66, ID_MUX1_UI_JI_J59, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J83_J84);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);

                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J83_MAX", hod.ToString(), 3);

                min = "U_J84_MIN";
                frm.Blikej_gridem(min);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J84_MAX", hod.ToString(), 3);
            }
            
            //BAT_MODEM_STATUS
            private static void BAT_MODEM_STATUS()
            {
                // Passes when the first byte of the reply to the BATERY command is 0x01. Each of
                // up to three attempts sets up communication again and routes MUX3 and MUX7 to
                // their BAT_MODEM and BAT_BTWR positions. "ERR" stays if no attempt passes. An
                // empty reply array would make data[0] throw IndexOutOfRangeException.
                string param = "BAT_MODEM_STATUS";
                string vys = "ERR";

                for (int i = 0; i < 3; i++)
                {
                    NastavKomunikaci(true);
                    MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_UI_J74_J75_U_J83_BAT_MODEM, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_BAT_BTWR);
                    DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0);

                    byte[] data = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.BATERY);
                    if(data[0].Equals(0x01))
                    {
                        vys = "OK";
                        break;
                    }
                    Vyp_nap();
                    wait.ms(1000);
                }
                frm.Uloz_do_table(param, vys);
            }

            //KOMB_PREV_STATUS
            private static void KOMB_PREV_STATUS()
            {
                // Uses the same pass rule and retry scheme as BAT_MODEM_STATUS, but sends Vyp_VA.
                // It does no routing of its own, so it runs on whatever routing
                // NastavKomunikaci(true) and earlier checks leave.
                string param = "KOMB_PREV_STATUS";
                string vys = "ERR";

                for (int i = 0; i < 3; i++)
                {
                    NastavKomunikaci(true);

                    byte[] data = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Vyp_VA);
                    if (data[0].Equals(0x01))
                    {
                        vys = "OK";
                        break;
                    }
                    Vyp_nap();
                    wait.ms(1000);
                }
                frm.Uloz_do_table(param, vys);
            }
            //OPT_SNIMAC
            private static void OPT_SNIMAC()
            {
                // Reads one byte with the Misto_pro_kalibraci command, drives a stepped sequence
                // through BINNastav, reads the same byte again and stores the difference. The
                // check stops retrying when the difference equals Hodnota for OPT_SNIMAC, with up
                // to three attempts, and the last difference is stored either way.
                string param = "OPT_SNIMAC";
                long wait_time = 400;
                int pokus = 3;
                byte dif = 0;
                byte data = 0;

                for (int i = 0; i < 3; i++)
                {
                    NastavKomunikaci(true);
                    byte tst1 = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Misto_pro_kalibraci)[0];
                    try
                    {
                        // Any exception from this ProtPelmelio query is caught and discarded, so
                        // the stepped sequence below still runs.
                        Pelmelio.ProtPelmelio(usbC0, PacketGroup.eQuery, PELMELIO.HESLO_ELG.Uplne, null, 400, 1);
                    }
                    catch
                    {
                    }
                    // Each step is held for wait_time, 400 ms. The sequence starts at 0x801, adds
                    // BIT6, BIT5 and BIT4 one by one, then removes BIT6 and BIT5, ending at 0x801
                    // with only BIT4 added. The compound operators update igbt before each call,
                    // so each BINNastav receives the new value.
                    ushort igbt = 0x801;
                    BINNastav(igbt);
                    wait.ms(wait_time);
                    BINNastav(igbt |= BYT.BIT6);
                    wait.ms(wait_time);
                    BINNastav(igbt |= BYT.BIT5);
                    wait.ms(wait_time);
                    BINNastav(igbt |= BYT.BIT4);
                    wait.ms(wait_time);

                    BINNastav(igbt &= (ushort)~BYT.BIT6);
                    wait.ms(wait_time);
                    BINNastav(igbt &= (ushort)~BYT.BIT5);
                    wait.ms(wait_time);

                    // The second read gets up to pokus = 3 tries, with one second between them
                    // after an exception, and it stops early if frm.StopTest is set. After a third
                    // failure, data keeps its previous value: 0 on the first attempt, or the last
                    // successful read from an earlier attempt.
                    for (int j = 0; j < pokus; j++)
                    {
                        if (frm.StopTest) break;
                        try
                        {
                            data = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Misto_pro_kalibraci)[0];
                        }
                        catch (System.Exception)
                        {
                            if (j.Equals(pokus - 1)) break;
                            wait.ms(1000);
                            continue;
                        }
                        break;
                    }
                    // Byte subtraction wraps in the default unchecked context. For example, tst1 =
                    // 250 and data = 2 give 2 - 250 = -248, which becomes 8 when cast to byte.
                    dif = (byte)(data - tst1);
                    // The expected value from Hodnota is converted with Convert.ToByte before the
                    // comparison. A match ends the attempts without Vyp_nap.
                    if (dif.Equals(System.Convert.ToByte(Hodnota(param)))) break;
                    Vyp_nap();
                    wait.ms(1000);
                }
                frm.Uloz_do_table(param, dif.ToString());
            }
            //OPTO_VIKO
            private static void OPTO_VIKO()
            {
                // vys counts wrong answers. With BINNastav(0x0C00), bit 0x4 of the byte from
                // Protokol5Toshiba1(usbC0, 2) must be clear, and with 0x0C80 it must be set. Zero
                // wrong answers passes and ends the loop. Otherwise Vyp_nap and a 100 ms pause
                // lead to the next of up to three attempts, with vys reset at the start of each.
                string param = "OPTO_VIKO";
                int vys = 0;

                for (int i = 0; i < 3; i++)
                {
                    vys = 0;
                    NastavKomunikaci(true);
                    MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                    ZNastav(3.6, 0);

                    BINNastav(0x0C00);
                    wait.ms(400);
                    byte data = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 2);
                    if (!(data & 0x4).Equals(0)) vys++;
                    
                    BINNastav(0x0C80);
                    wait.ms(400);
                    data = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 2);
                    if ((data & 0x4).Equals(0)) vys++;

                    if (vys.Equals(0)) break;
                    Vyp_nap();
                    wait.ms(100);
                }
                frm.Uloz_do_table(param, vys.Equals(0)? "OK" : "ERR");
            }
        }
        //******************  Kombinovany prevodnik TMMD1710-3VG *******************************************
        public static class picoElcorLite_kombinovany_prevodnik
        {
            // Cesty multiplexerů MUX0..MUX7 přípravku převodníku (MUXNastav(int ...)).
            const int ID_MUX0_PROUD_P = 0, ID_MUX1_I_J60_I_J61 = 0, ID_MUX2_P_ETALON = 0, ID_MUX3_PROUD_TIM = 0,
                ID_MUX4_SERVIS = 0, ID_MUX5_DWN_U_J52_2_3_6_EKR = 0, ID_MUX6_UCC = 0, ID_MUX7_U_J46_J47_4_5 = 0;

            /// <summary>
            /// Entry point for the converter test. When the TESTUJ column is visible, only rows
            /// with TESTUJ = 1 are taken; otherwise the empty filter takes every row. Rows with an
            /// empty name, or with a value already returned by Namereno, are skipped. Several names
            /// map to one method, which stores all of them. Tester_Close runs in the finally block
            /// on every exit from the try block, including exceptions.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] ad = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (ad == null || ad.Length.Equals(0)) return;
                    Tester_Open("PPZ225", 10);
                    foreach (DataRow ro in ad)
                    {
                        string tpar = ro["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(tpar) || !string.IsNullOrEmpty(Namereno(tpar))) continue;
                        frm.Blikej_gridem(tpar);
                        switch (tpar)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "INIC_EEPROM":
                                INIC_EEPROM();
                                break;
                            case "Up_MIN":
                            case "Up_MAX":
                            case "Ut_MIN":
                            case "Ut_MAX":
                                U_p_t();
                                break;
                            case "IKL_MIN":
                            case "IKL_MAX":
                                IKL();
                                break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }
            /// <summary>
            /// Puts the converter fixture into its communication state. Every MUX ID is 0,
            /// demultiplexers 0, 2, 3 and 6 get 7, MNastav selects P_ETALON and ZNastav(2.7, 0) is
            /// set. INIC_EEPROM, U_p_t and IKL each call it first.
            /// </summary>
            private static void NastavKomunikaci()
            {
                MUXNastav(ID_MUX0_PROUD_P, ID_MUX1_I_J60_I_J61, ID_MUX2_P_ETALON, ID_MUX3_PROUD_TIM, ID_MUX4_SERVIS, ID_MUX5_DWN_U_J52_2_3_6_EKR, ID_MUX6_UCC, ID_MUX7_U_J46_J47_4_5);
                DMUXNastav(7, 0, 7, 7, 0, 0, 7, 0);
                MNastav(MERVST.P_ETALON, 0);
                ZNastav(2.7, 0);
            }
            /// <summary>
            /// Reads the whole EEPROM image in 16-byte I2C blocks, checks its checksum, overwrites
            /// the configuration fields and writes the image back in the same blocks. A checksum
            /// failure throws before anything is written, so the stored image is left as it was.
            /// pamet.StructSize must be a multiple of 16; otherwise the last Buffer.BlockCopy runs
            /// past pametData and throws ArgumentException.
            /// </summary>
            private static void INIC_EEPROM()
            {
                string param = "INIC_EEPROM";

                EEPROM.PREVODNIK_EEPROM pamet = new EEPROM.PREVODNIK_EEPROM();
                const byte MAX_POCET_BYTE = 16;  // pro EEPROM data cteni zapis je max 16 B 
                byte[] cteniZapis = new byte[MAX_POCET_BYTE];
                byte[] pametData = new byte[pamet.StructSize];

                NastavKomunikaci();

                MonitorPrint("\r\n\r\nČtení z EEPROM================\r\n");
                for (int i = 0; i < pametData.Length; i += MAX_POCET_BYTE)
                {
                    frm.DotazStopTest();    // zastaveni testu
                    // Offsets from 0x100 upward go to device 0xA2, with the low byte as the
                    // offset. Example: i = 0x110 reads from 0xA2 at offset 0x10, while i = 0x30
                    // reads from 0xA0 at offset 0x30.
                    CteniI2C((byte)(i < 0x100 ? 0xA0 : 0xA2), (byte)(i % 0x100), ref cteniZapis, MAX_POCET_BYTE, 4);
                    Buffer.BlockCopy(cteniZapis, 0, pametData, i, MAX_POCET_BYTE);
                    // DoEvents lets the form process its pending messages between blocks, so the
                    // window stays responsive during the transfer.
                    Application.DoEvents();
                }

                pamet.Deserialize(pametData, 0);
                MonitorPrint("\r\n\r\nCheckSum paměti EEPROM:"
                    + pamet.CheckSum.ToString(string.Format("X4", CultureInfo.CurrentCulture))
                    + "\r\n");
                if (!pamet.checkSumOK) throw new Exception("Chyba CheckSum paměti EEPROM");
                MonitorPrint("\r\n\r\nProvedeny změny v paměti EEPROM\r\n");
   
                pamet.ver_hw = HeliosVER_DPS();
                pamet.ver_map = 1;
                // Convert.ToUInt32 throws on text that is empty, not a number or larger than
                // uint.MaxValue. This happens after the read and before any write.
                pamet.vyr_c = Convert.ToUInt32(frm.txtVyrC.Text);
                pamet.typ_snimace = 6; 
                pamet.tlak_prac_od = 0;
                pamet.tlak_prac_do = 200;
                pamet.tepl_prac_od = -50;
                pamet.tepl_prac_do = 100;
                pamet.tlak_mer_od = 80;
                pamet.tlak_mer_do = 160;
                pamet.tepl_mer_od = -25;
                pamet.tepl_mer_do = 55;
                for (int i = 0; i < pamet.tlak_kal_koef.Length; i++) pamet.tlak_kal_koef[i] = 0;
                for (int i = 0; i < pamet.tepl_kal_koef.Length; i++) pamet.tepl_kal_koef[i] = 0;
                pamet.tlak_dostav_0 = 0;
                pamet.tlak_dostav_zes = 1;
                pamet.tepl_dostav_0 = 0;
                pamet.tepl_dostav_zes = 1;
                // Serialize writes the changed fields back into pametData over the image just
                // read, so the write loop sends the modified copy.
                pamet.Serialize(pametData, 0);

                MonitorPrint("\r\n\r\nZápis do EEPROM================\r\n");
                for (int i = 0; i < pametData.Length; i += MAX_POCET_BYTE)
                {
                    frm.DotazStopTest();    // zastaveni testu
                    Buffer.BlockCopy(pametData, i, cteniZapis, 0, MAX_POCET_BYTE);
                    ZapisI2C((byte)(i < 0x100 ? 0xA0 : 0xA2), (byte)(i % 0x100), cteniZapis, 4);
                    Application.DoEvents();
                }
                // ZNastav(0, 0) follows the last block, then a 500 ms pause. "OK" is stored only
                // if no read, checksum or write step threw.
                ZNastav(0, 0);
                wait.ms(500);
                frm.Uloz_do_table(param, "OK");
            }
            /// <summary>
            /// Takes two readings. For each, it calls ZapisI2C on device 0xEE with 0x48, then 0x58,
            /// and an empty data array, waits 100 ms and reads three bytes from register 0. The
            /// bytes form a big-endian 24-bit value: for example 0x12, 0x34, 0x56 give 0x123456 =
            /// 1193046. Each value is stored as both MIN and MAX.
            /// </summary>
            private static void U_p_t()
            {
                string param = "Up_MIN";

                byte[] cteni = new byte[3];
                uint data = 0;

                NastavKomunikaci();
                ZapisI2C(0xEE, 0x48, new byte[] { }, 4);
                wait.ms(100);

                CteniI2C(0xEE, 0, ref cteni, 3, 4);
                data = cteni[0] * (uint)0x10000 + cteni[1] * (uint)0x100 + cteni[2];
                frm.Uloz_do_table(param, data.ToString());
                frm.Uloz_do_table("Up_MAX", data.ToString());

                param = "Ut_MIN";
                ZapisI2C(0xEE, 0x58, new byte[] { }, 4);
                wait.ms(100);

                CteniI2C(0xEE, 0, ref cteni, 3, 4);
                data = cteni[0] * (uint)0x10000 + cteni[1] * (uint)0x100 + cteni[2];
                frm.Uloz_do_table(param, data.ToString());
                frm.Uloz_do_table("Ut_MAX", data.ToString());
            }
            //IKL
            private static void IKL()
            {
                // After setting the communication state and pausing 500 ms, takes an averaged
                // reading with CekejNaIntervalPrumerMin and stores it under both IKL_MIN and
                // IKL_MAX.
                string param = "IKL_MIN";

                NastavKomunikaci();
                wait.ms(500);

                double hod;
                CekejNaIntervalPrumerMin(param, out hod, 3, 100, 3000, 300);
                frm.Uloz_do_table(param, hod.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", hod.ToString(), 3);
            }
        }
        //******************  Kombinovany prevodnik TMMD1710-3VG OTK *******************************************
        public static partial class picoElcorLite_kombinovany_prevodnik_OTK
        {
            /// <summary>
            /// Parametry sets this shared EEPROM image to null in its finally block, so nothing
            /// kept in it outlasts a run of Parametry.
            /// </summary>
            private static EEPROM.PREVODNIK_EEPROM pamet;

            /// <summary>
            /// Uses the same row selection and dispatch as the converter's Parametry. It first
            /// opens tester PPZ244 and two USB channels: PPZ148C0 at 38400 with an extra true flag,
            /// and PPZ148C1 at 9600. The finally block clears pamet before closing the tester.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] ad = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (ad == null || ad.Length.Equals(0)) return;
                    Tester_Open("PPZ244", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400, true);
                    usbC1.Open_Desc("PPZ148C1", 9600);
                    foreach (DataRow ro in ad)
                    {
                        string tpar = ro["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(tpar) || !string.IsNullOrEmpty(Namereno(tpar))) continue;
                        frm.Blikej_gridem(tpar);
                        switch (tpar)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "CHECK_SUM":
                                CHECK_SUM();
                                break;
                            case "P_ETALON":
                            case "P":
                            case "T_ETALON":
                            case "T":
                                MER_P_T_ETALON();
                                break;
                            case "IKL_MIN":
                            case "IKL_MAX":
                                IKL();
                                break;
                        }
                    }
                }
                finally
                {
                    pamet = null;
                    Tester_Close();
                }
            }
        }
    }
}
