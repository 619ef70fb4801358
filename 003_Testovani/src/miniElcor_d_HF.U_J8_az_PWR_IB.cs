/*
 * Measures test parameters on the board in the fixture: voltages on J8 and J10, a shunt current,
 * an input pulse count, the Y1 and Y2 frequencies, two timer readings and two input bits of the
 * CPU. Every method first calls NastavKomunikaci, then routes the fixture with MUXNastav and
 * DMUXNastav, drives the BIN outputs or Modbus coils, lets the signals settle and reads the
 * fixture meter, the tester timer or a CPU register at AdrModul over usbC0. Most methods write one
 * reading under both the _MIN and the _MAX row through frm.Uloz_do_table. Every retry loop calls
 * frm.DotazStopTest on each pass.
 */
using System;
using System.Windows.Forms;
using MODBUS;
using ELCOR3MODULY;

using Tester;

namespace Testovani
{
    internal static partial class Testy
    {        
        public static partial class miniElcor_d_HF
        {
            /// <summary>
            /// Binární výstupy přípravku miniElcor (BINNastav); jedno jméno = jeden bit, 32 a 64 přidávají volající.
            /// </summary>
            internal static class BIN
            {
                /// <summary>
                /// Each constant is a single bit, so callers combine them with |, e.g. BIN.HF_in |
                /// BIN.y1 gives 0x408; 32 (0x20) and 64 (0x40) overlap none of these bits.
                /// </summary>
                public const int BEZ_7 = 0x01, L = 0x02, A = 0x04, HF_in = 0x08, DIP1 = 0x200, y1 = 0x400;
            }

            /// <summary>
            /// The methods below also pass some of these register numbers as literals (11, 97, 101,
            /// 110), so changing a value here does not reach those calls.
            /// </summary>
            private enum regCPU
            {
                ver_hw = 0,
                ver_sw = 1,
                vyr_c = 2,
                konst_vstup_citace = 11,
                stav_pocitadla_Vm = 97,
                stav_pocitadla_Vc = 101,
                heslo = 90,
                status = 96,
                stav_in_spicek = 110,
                /// <summary>
                /// Each frequency is read as two registers into a float, so 111 and 113 are the
                /// first registers of their pairs.
                /// </summary>
                f_Y2 = 111,
                f_Y1 = 113
            }


            /// <summary>
            /// Measures J8 twice, first with the state NastavKomunikaci leaves and then with
            /// BIN.BEZ_7 set, waiting 300 ms before each averaged reading from
            /// CekejNaIntervalPrumerMin.
            /// </summary>
            private static void U_J8_ON_OFF()
            {
                string JmenoParametru = "U_J8_ON_MIN";
                double U = 0;

                NastavKomunikaci();

                MUXNastav(MUX0.DEL, MUX1.DEL, MUX2.DMM_U, MUX3.DEL, MUX4.DEL, MUX5.DEL, MUX6.J17v, MUX7.DEL);
                DMUXNastav(DMUX0.DEL, DMUX1.DEL, DMUX2.HF_in, DMUX3.DEL, DMUX4.DEL, DMUX5.DEL, DMUX6.DEL, DMUX7.DEL);
                wait.ms(300);

                CekejNaIntervalPrumerMin(JmenoParametru, out U);
                frm.Uloz_do_table(JmenoParametru, U.ToString(), 3);
                frm.Uloz_do_table("U_J8_ON_MAX", U.ToString(), 3);

                JmenoParametru = "U_J8_OFF_MIN";
                frm.Blikej_gridem(JmenoParametru);
                BINNastav(BIN.BEZ_7);

                wait.ms(300);
                CekejNaIntervalPrumerMin(JmenoParametru, out U);
                frm.Uloz_do_table(JmenoParametru, U.ToString(), 3);
                frm.Uloz_do_table("U_J8_OFF_MAX", U.ToString(), 3);
            }


            /// <summary>
            /// Reads the shunt current with the meter in DMM_I mode and BIN.L set, and stores that
            /// one averaged value under both IZKR_J8 rows.
            /// </summary>
            private static void IZKR_J8()
            {
                string JmenoParametru = "IZKR_J8_MIN";
                double I = 0;

                NastavKomunikaci();

                MUXNastav(MUX0.DEL, MUX1.DEL, MUX2.shunt_I, MUX3.DEL, MUX4.DEL, MUX5.DEL, MUX6.J17v, MUX7.DEL);
                DMUXNastav(DMUX0.DEL, DMUX1.DEL, DMUX2.y1_shunt, DMUX3.DEL, DMUX4.DEL, DMUX5.DEL, DMUX6.HF_in, DMUX7.DEL);
                MNastav(MERVST.DMM_I, 0);
                BINNastav(BIN.L);
                wait.ms(300);

                CekejNaIntervalPrumerMin(JmenoParametru, out I);
                frm.Uloz_do_table(JmenoParametru, I.ToString(), 3);
                frm.Uloz_do_table("IZKR_J8_MAX", I.ToString(), 3);
            }


            /// <summary>
            /// Measures J10 with BIN.A and the ZapVypTestMod and ZapVypLED coils set, then again
            /// with bit 64 added. Vyp_nap runs right after the second read, so the board is already
            /// unpowered when the ON values are stored.
            /// </summary>
            private static void U_J10_OFF_ON()
            {
                string JmenoParametru = "U_J10_OFF_MIN";
                double U = 0;

                NastavKomunikaci();

                MUXNastav(MUX0.z_zdroje, MUX1.z_zdroje_I, MUX2.DEL, MUX3.DMM_U, MUX4.DEL, MUX5.DEL, MUX6.J17v, MUX7.DEL);
                ZNastav(3.3, 12);

                BINNastav(BIN.A);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypLED, true);

                wait.ms(300);
                CekejNaIntervalPrumerMin(JmenoParametru, out U);
                frm.Uloz_do_table(JmenoParametru, U.ToString(), 3);
                frm.Uloz_do_table("U_J10_OFF_MAX", U.ToString(), 3);

                JmenoParametru = "U_J10_ON_MIN";
                frm.Blikej_gridem(JmenoParametru);

                BINNastav(BIN.A | 64);

                wait.ms(300);
                CekejNaIntervalPrumerMin(JmenoParametru, out U);
                Vyp_nap();
                frm.Uloz_do_table(JmenoParametru, U.ToString(), 3);
                frm.Uloz_do_table("U_J10_ON_MAX", U.ToString(), 3);
            }


            /// <summary>
            /// Clears the counters, waits for register 97 to read 0, then adds bit 32 to BIN.HF_in
            /// and polls register 97 until Namereno accepts the count. Each loop gives up after 3
            /// reads 1 s apart without an error, and the last value read is stored either way.
            /// </summary>
            private static void P_IN()
            {
                const string JmenoParametru = "P_IN";
                double buf = 0;

                NastavKomunikaci();
                BINNastav(BIN.HF_in);
                wait.ms(300);

                MUXNastav(MUX0.z_zdroje, MUX1.z_zdroje_I, MUX2.DEL, MUX3.DEL, MUX4.DEL, MUX5.DEL, MUX6.DEL, MUX7.DEL);

                // The literals 11, 97 and 101 equal regCPU.konst_vstup_citace, stav_pocitadla_Vm
                // and stav_pocitadla_Vc; register 11 gets 1 and both counters get 0.
                MODBUS.Modbus.ZapisRegModbus(usbC0, 1, (int)regCPU.heslo, AdrModul, 11, SECTION.Tovarni);  // доп инфо
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0, (int)regCPU.heslo, AdrModul, 97, SECTION.Tovarni);  // Vm
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0, (int)regCPU.heslo, AdrModul, 101, SECTION.Tovarni); // Vc

                for (int i = 0; i < 3; i++)
                {
                    frm.DotazStopTest();
                    MODBUS.Modbus.CtiRegModbus(usbC0, out buf, AdrModul, 97, 1);
                    if (buf.Equals(0)) break;
                    wait.ms(1000);
                }

                // Bit 32 is set only after the counter was seen at 0 or the three tries ran out.
                BINNastav(BIN.HF_in | 32);

                for (int i = 0; i < 3; i++)
                {
                    frm.DotazStopTest();
                    MODBUS.Modbus.CtiRegModbus(usbC0, out buf, AdrModul, 97, 1);
                    if (Namereno(JmenoParametru, buf, 0)) break;
                    wait.ms(1000);
                }

                // Convert.ToInt32 rounds the double to the nearest integer, e.g. 99.6 is stored as
                // 100.
                frm.Uloz_do_table(JmenoParametru, Convert.ToInt32(buf).ToString());
            }


            /// <summary>
            /// Reads the Y1 and then the Y2 frequency from the CPU with DIP1 set and the
            /// StopKontinMer coil written. Each loop reads up to 5 times, 1 s apart, stops once
            /// both the MIN and MAX rows accept the value, and otherwise stores the last value
            /// read.
            /// </summary>
            private static void F_Y1_2()
            {
                string JmenoParametru = "F_Y1_MIN";
                float F = 0;

                NastavKomunikaci();

                MUXNastav(MUX0.z_zdroje, MUX1.z_zdroje_I, MUX2.DEL, MUX3.DEL, MUX4.DEL, MUX5.DEL, MUX6.DEL, MUX7.DEL);
                DMUXNastav(DMUX0.DEL, DMUX1.DEL, DMUX2.DEL, DMUX3.DEL, DMUX4.DEL, DMUX5.DEL, DMUX6.DEL, DMUX7.DEL);

                BINNastav(BIN.DIP1);
                wait.ms(300);

                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.StopKontinMer, true);

                for (int i = 0; i < 5; i++)
                {
                    frm.DotazStopTest();
                    // Two registers starting at f_Y1 (113) are read into the float F.
                    MODBUS.Modbus.CtiRegModbus(usbC0, out F, AdrModul, (int)regCPU.f_Y1, 2);

                    if (Namereno(JmenoParametru, F, 7) && Namereno("F_Y1_MAX", F, 7)) break;
                    wait.ms(1000);
                }
                frm.Uloz_do_table(JmenoParametru, F.ToString(), 7);
                frm.Uloz_do_table("F_Y1_MAX", F.ToString(), 7);

                JmenoParametru = "F_Y2_MIN";
                frm.Blikej_gridem(JmenoParametru);

                for (int i = 0; i < 5; i++)
                {
                    frm.DotazStopTest();
                    MODBUS.Modbus.CtiRegModbus(usbC0, out F, AdrModul, (int)regCPU.f_Y2, 2);

                    if (Namereno(JmenoParametru, F, 7) && Namereno("F_Y2_MAX", F, 7)) break;
                    wait.ms(1000);
                }
                Vyp_nap();
                frm.Uloz_do_table(JmenoParametru, F.ToString(), 8);
                frm.Uloz_do_table("F_Y2_MAX", F.ToString(), 8);
            }


            /// <summary>
            /// Each of up to repeatCom passes starts the tester timer, waits 50 ms and reads it. A
            /// reading of 0 or less never replaces T, so T keeps the last positive time and stays 0
            /// if there was none.
            /// </summary>
            private static void T_HF_OUT_J15()
            {
                string JmenoParametru = "T_HF_OUT_J15_MIN";
                double T = 0, Tmerv;

                NastavKomunikaci();

                MUXNastav(MUX0.z_zdroje, MUX1.z_zdroje_I, MUX2.DEL, MUX3.RTD_HF, MUX4.DEL, MUX5.DEL, MUX6.DEL, MUX7.DEL);
                DMUXNastav(DMUX0.DEL, DMUX1.DEL, DMUX2.DEL, DMUX3.HomeUre, DMUX4.DEL, DMUX5.DEL, DMUX6.DEL, DMUX7.DEL);
                ZNastav(3.3, 0);

                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.HF_OUT_100_pulsu, true);

                for (int i = 0; i < repeatCom; i++)
                {
                    frm.DotazStopTest();
                    tester.TStart();
                    wait.ms(50);
                    Tmerv = tester.TCti();
                    if (Tmerv > 0) T = Tmerv;
                    // Namereno gets the raw Tmerv, not T, so only a pass whose own reading fits
                    // both rows ends the loop.
                    if (Namereno(JmenoParametru, Tmerv, 1) && Namereno("T_HF_OUT_J15_MAX", Tmerv, 1)) break;
                }
                frm.Uloz_do_table(JmenoParametru, T.ToString(), 1);
                frm.Uloz_do_table("T_HF_OUT_J15_MAX", T.ToString(), 1);
            }


            /// <summary>
            /// Times the output as T_HF_OUT_J15 does, but with BIN.HF_in set and ZNastav(3.3, 12),
            /// then times the input: the timer starts, y1 is raised 300 ms later and the timer is
            /// read 300 ms after that.
            /// </summary>
            private static void T_HF_OUT_IN()
            {
                string JmenoParametru = "T_HF_OUT_MIN";
                double T = 0, Tmerv;

                NastavKomunikaci();

                BINNastav(BIN.HF_in);
                MUXNastav(MUX0.z_zdroje, MUX1.z_zdroje_I, MUX2.DEL, MUX3.RTD_HF, MUX4.DEL, MUX5.DEL, MUX6.DEL, MUX7.DEL);
                ZNastav(3.3, 12);

                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.HF_OUT_100_pulsu, true);

                for (int i = 0; i < repeatCom; i++)
                {
                    frm.DotazStopTest();
                    tester.TStart();
                    wait.ms(50);
                    Tmerv = tester.TCti();
                    if (Tmerv > 0) T = Tmerv;
                    if (Namereno(JmenoParametru, Tmerv, 1) && Namereno("T_HF_OUT_MAX", Tmerv, 1)) break;
                }
                frm.Uloz_do_table(JmenoParametru, T.ToString(), 1);
                frm.Uloz_do_table("T_HF_OUT_MAX", T.ToString(), 1);

                JmenoParametru = "T_HF_IN_MIN";
                frm.Blikej_gridem(JmenoParametru);
                // Resetting T keeps the output time from the first part from being stored as the
                // input time.
                T = 0;

                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypLED, true);

                for (int i = 0; i < 5; i++)
                {
                    frm.DotazStopTest();
                    tester.TStart();
                    wait.ms(300);
                    BINNastav(BIN.HF_in | BIN.y1);
                    wait.ms(300);
                    Tmerv = tester.TCti();
                    if (Tmerv > 0) T = Tmerv;
                    if (Namereno(JmenoParametru, Tmerv, 1) && Namereno("T_HF_IN_MAX", Tmerv, 1)) break;
                    // Dropping y1 and waiting 1 s means every try starts the timer with y1 low and
                    // raises it anew.
                    BINNastav(BIN.HF_in);
                    wait.ms(1000);
                }
                Vyp_nap();
                frm.Uloz_do_table(JmenoParametru, T.ToString(), 1);
                frm.Uloz_do_table("T_HF_IN_MAX", T.ToString(), 1);

            }


            /// <summary>
            /// Checks bit 0 of register 110 (regCPU.stav_in_spicek) with DMUX3 on DRN: it must read
            /// 0 while MUX3 is on gnd and 1 while MUX3 is on Vdd. Each phase reads up to 3 times, 1
            /// s apart, and cnt counts the phases whose last read is still wrong. Example: bit 0
            /// stays 1 throughout, so the gnd phase fails and the Vdd phase passes, giving cnt = 1
            /// and ERR.
            /// </summary>
            private static void DREN_IB()
            {
                const string JmenoParametru = "DREN_IB";
                long stat = 0;
                int cnt = 0;

                NastavKomunikaci();

                MUXNastav(MUX0.z_zdroje, MUX1.z_zdroje_I, MUX2.DEL, MUX3.gnd, MUX4.DEL, MUX5.DEL, MUX6.J17v, MUX7.DEL);
                DMUXNastav(DMUX0.DEL, DMUX1.DEL, DMUX2.DEL, DMUX3.DRN, DMUX4.DEL, DMUX5.DEL, DMUX6.DEL, DMUX7.DEL);

                for (int i = 0; i < 3; i++)
                {
                    frm.DotazStopTest();
                    MODBUS.Modbus.CtiRegModbus(usbC0, out stat, AdrModul, 110, 1, 1);

                    if ((stat & BYT.BIT0).Equals(0)) break;
                    wait.ms(1000);
                }
                // The loop stops on the first right read, so testing its last read passes the
                // phase if any read was right.
                if (!(stat & BYT.BIT0).Equals(0)) cnt++;

                MUXNastav(MUX0.z_zdroje, MUX1.z_zdroje_I, MUX2.DEL, MUX3.Vdd, MUX4.DEL, MUX5.DEL, MUX6.J17v, MUX7.DEL);

                for (int i = 0; i < 3; i++)
                {
                    frm.DotazStopTest();
                    MODBUS.Modbus.CtiRegModbus(usbC0, out stat, AdrModul, 110, 1, 1);

                    if ((stat & BYT.BIT0).Equals(BYT.BIT0)) break;
                    wait.ms(1000);
                }
                if (!(stat & BYT.BIT0).Equals(BYT.BIT0)) cnt++;

                frm.Uloz_do_table(JmenoParametru, cnt.Equals(0) ? "OK" : "ERR");
            }


            /// <summary>
            /// Same two-phase check as DREN_IB, with DMUX3 on PWR and bit 1 of register 110 instead
            /// of bit 0.
            /// </summary>
            private static void PWR_IB()
            {
                const string JmenoParametru = "PWR_IB";
                long stat = 0;
                int cnt = 0;

                NastavKomunikaci();

                MUXNastav(MUX0.z_zdroje, MUX1.z_zdroje_I, MUX2.DEL, MUX3.gnd, MUX4.DEL, MUX5.DEL, MUX6.J17v, MUX7.DEL);
                DMUXNastav(DMUX0.DEL, DMUX1.DEL, DMUX2.DEL, DMUX3.PWR, DMUX4.DEL, DMUX5.DEL, DMUX6.DEL, DMUX7.DEL);

                for (int i = 0; i < 3; i++)
                {
                    frm.DotazStopTest();
                    MODBUS.Modbus.CtiRegModbus(usbC0, out stat, AdrModul, 110, 1, 1);

                    if ((stat & BYT.BIT1).Equals(0)) break;
                    wait.ms(1000);
                }
                if (!(stat & BYT.BIT1).Equals(0)) cnt++;

                MUXNastav(MUX0.z_zdroje, MUX1.z_zdroje_I, MUX2.DEL, MUX3.Vdd, MUX4.DEL, MUX5.DEL, MUX6.J17v, MUX7.DEL);

                for (int i = 0; i < 3; i++)
                {
                    frm.DotazStopTest();
                    MODBUS.Modbus.CtiRegModbus(usbC0, out stat, AdrModul, 110, 1, 1);

                    if ((stat & BYT.BIT1).Equals(BYT.BIT1)) break;
                    wait.ms(1000);
                }
                if (!(stat & BYT.BIT1).Equals(BYT.BIT1)) cnt++;
                        
                frm.Uloz_do_table(JmenoParametru, cnt.Equals(0) ? "OK" : "ERR");
            }

        }
    }
}
