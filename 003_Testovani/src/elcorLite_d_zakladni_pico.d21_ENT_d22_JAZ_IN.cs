/*
 * Runs two steps of a board test sequence. Each step routes the tester multiplexers, drives or
 * reads device pins through the jlink object, takes a reading and writes it into the results table
 * through frm.Uloz_do_table under a text key. d21_ENT_1 covers the operator-driven Enter and ESC
 * checks, two digital input reads, a TX0 level pair and an HFOSC value. d22_JAZ_IN_0 covers more
 * digital inputs, a supply comparator and a long run of output level pairs, then calls
 * OdpojSignal. The pico2 flag picks the port letter and pin number for most signals, and the steps
 * must stay in order because routing, driven pins, the ZNastav supply and the MNastav mode carry
 * over between them.
 */
namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcorLite_d_zakladni_pico
        {
            /// <summary>
            /// Records keys in a fixed order: d21_ENT_1, d21_ENT_0, ESC_1, ESC_0, DI2_1, DI2_0, the
            /// TX0 pairs and the HFOSC pair. hodnota and txt are reused from step to step, so each
            /// store must come right after the reading it belongs to.
            /// </summary>
            static void d21_ENT_1()
            {
                // zavisla na starteru - cyklu do klavesnice
                string txt = "d21_ENT_1";
                // Every step overwrites hodnota before it is stored, so this initial 0 is never
                // written to the table.
                double hodnota = 0;

                // Prepinace gets the Enter button's port and pin: PD pin 12 when pico2 is true, PE
                // pin 8 otherwise. It also takes false for this release prompt (true for the press
                // prompt below), an image file name and the operator text, and its returned value
                // is stored as a string.
                hodnota = Prepinace((pico2) ? "PD" : "PE", (pico2) ? 12 : 8, false, "pico_none.jpg", "Uvolni tlacitko Enter");
                // The button and digital-input keys are stored with two arguments; the level
                // readings further down pass a third argument of 2 or 1.
                frm.Uloz_do_table(txt, hodnota.ToString());

                // zavisla na starteru - cyklu do klavesnice
                txt = "d21_ENT_0";
                // Uses the same port and pin as the release step; only the third argument, the
                // image and the prompt change, so d21_ENT_1 and d21_ENT_0 hold the results for the
                // released and pressed button.
                hodnota = Prepinace((pico2) ? "PD" : "PE", (pico2) ? 12 : 8, true, "pico_ENT.jpg", "Stiskni tlacitko Enter");
                frm.Uloz_do_table(txt, hodnota.ToString());

                // ===========
                // zavisla na starteru - cyklu do klavesnice
                txt = "ESC_1";
                // ESC uses PC pin 11 when pico2 is true and PA pin 5 otherwise, with the same
                // release-then-press order as Enter.
                hodnota = Prepinace((pico2) ? "PC" : "PA", (pico2) ? 11 : 5, false, "pico_none.jpg", "Uvolni tlacitko ESC");
                frm.Uloz_do_table(txt, hodnota.ToString());

                // zavisla na starteru - cyklu do klavesnice
                txt = "ESC_0";
                hodnota = Prepinace((pico2) ? "PC" : "PA", (pico2) ? 11 : 5, true, "pico_ESC.jpg", "Stiskni tlacitko ESC");
                frm.Uloz_do_table(txt, hodnota.ToString());

                // ===========
                txt = "DI2_1";
                // Every block in this file opens with DMUXEnable(…, false) on both DMUX0 and DMUX1
                // before MUXNastav and DMUXNastav set the new route. Keep that order when adding a
                // block.
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                // Only MUX5 gets a fixed position (_1) here and the rest stay at x; DMUXNastav
                // puts 0x7 in its sixth slot on DMUX0.
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4.x, Tester.MUX5._1, Tester.MUX6.x, Tester.MUX7.x);
                DMUXNastav(0, 0, 0, 0, 0, 0x7, 0, 0, ModbusPPZ.ADDR.DMUX0);

                // The 100 ms pause comes after routing and before the read; the same delay
                // precedes most readings below.
                wait.ms(100);
                // PC pin 4 is read in both variants, unlike the button pins above, which depend on
                // pico2.
                hodnota = jlink.ReadPin("PC", 4);
                frm.Uloz_do_table(txt, hodnota.ToString());

                // ===========
                txt = "DI2_0";
                // Only MUX5 moves, from _1 to _0. The DMUX setting from the DI2_1 step is kept, so
                // the two reads differ in that one input.
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4.x, Tester.MUX5._0, Tester.MUX6.x, Tester.MUX7.x);

                wait.ms(100);
                hodnota = jlink.ReadPin("PC", 4);
                frm.Uloz_do_table(txt, hodnota.ToString());

                // ===========
                txt = "TX0_1_MIN";
                // TX0 is routed through MUX6 _2 and MUX7 _3, with 0x6 in the last slot of DMUX1
                // rather than DMUX0.
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7._3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0x6, ModbusPPZ.ADDR.DMUX1);

                // PD pin 6 is driven true for the _1 reading and then driven false for the _0
                // reading that follows.
                jlink.SetValue("PD", 6, true);
                wait.ms(100);

                // MNastav with Tester.MERVST.r is set once, after the pin is driven. The TX0_0
                // reading below reuses it without calling MNastav again.
                MNastav(Tester.MERVST.r, 0);
                wait.ms(100);
                // MCti returns the reading through its out parameter. The single value is written
                // under both TX0_1_MIN and TX0_1_MAX, each with 2 as the third argument.
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("TX0_1_MAX", hodnota.ToString(), 2);

                // ===========
                jlink.SetValue("PD", 6, false);
                wait.ms(100);

                txt = "TX0_0_MIN";
                // Only PD pin 6 has changed since the _1 reading; routing and the MNastav mode are
                // unchanged.
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("TX0_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "HFOSC_MIN";
                // HFOSC routes only MUX7 (_6), with 0x7 in the last slot of DMUX1.
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6.x, Tester.MUX7._6);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0x7, ModbusPPZ.ADDR.DMUX1);

                wait.ms(100);
                // HFOSC is read through tester.TStart and tester.TCti instead of MCti. Its MIN and
                // MAX keys take 1 as the third argument instead of 2.
                tester.TStart(true);
                wait.ms(100);
                hodnota = tester.TCti();
                frm.Uloz_do_table(txt, hodnota.ToString(), 1);
                frm.Uloz_do_table("HFOSC_MAX", hodnota.ToString(), 1);
            }

            /// <summary>
            /// Records two digital reads, then the BAT_CMP comparator pair, then pairs of levels
            /// for outputs, then UBATM_OFF. Most output blocks drive a pin true, wait 100 ms and
            /// read, then drive it false, wait and read again, storing each reading under matching
            /// _MIN and _MAX keys.
            /// </summary>
            static void d22_JAZ_IN_0()
            {
                string txt = "d22_JAZ_IN_0";
                double hodnota = 0;

                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6.x, Tester.MUX7._1);
                // The input is PE pin 13 with pico2 and PA pin 2 otherwise. MUX7 at _1 gives the
                // d22_JAZ_IN_0 key and MUX7 at _0 gives d22_JAZ_IN_1, so the key suffix is the
                // opposite of the MUX7 position.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0x5, ModbusPPZ.ADDR.DMUX0);

                wait.ms(100);
                hodnota = jlink.ReadPin((pico2) ? "PE" : "PA", (pico2) ? 13 : 2);
                frm.Uloz_do_table(txt, hodnota.ToString());

                // ===========
                txt = "d22_JAZ_IN_1";
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6.x, Tester.MUX7._0);

                wait.ms(100);
                hodnota = jlink.ReadPin((pico2) ? "PE" : "PA", (pico2) ? 13 : 2);
                frm.Uloz_do_table(txt, hodnota.ToString());

                // ===========
                txt = "BAT_CMP_1";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                // All MUX positions are x and no DMUXNastav call follows, unlike the other blocks;
                // the two comparator reads differ only in the ZNastav call and the wait.
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6.x, Tester.MUX7.x);

                // ZNastav steps its first argument through 2.9, then 3.3, then 3.6, while the
                // second stays 3.0. The comparator pin (PD 1 with pico2, PC 5 otherwise) is read
                // 500 ms after the 2.9 setting and 1000 ms after the 3.3 setting.
                ZNastav(2.9, 3.0);
                wait.ms(500);
                hodnota = jlink.ReadPin((pico2) ? "PD" : "PC", (pico2) ? 1 : 5);
                frm.Uloz_do_table(txt, hodnota.ToString());

                // ===========
                txt = "BAT_CMP_0";
                ZNastav(3.3, 3.0);
                wait.ms(1000);
                hodnota = jlink.ReadPin((pico2) ? "PD" : "PC", (pico2) ? 1 : 5);
                frm.Uloz_do_table(txt, hodnota.ToString());

                // No reading follows this call; it leaves the first argument at 3.6 for every
                // later step in this method.
                ZNastav(3.6, 3.0);

                // ===========
                txt = "VCC_MEM_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2._3, Tester.MUX3.x, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7.x);
                DMUXNastav(0, 0, 6, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.DMUX0);

                // Sets five pins before the VCC_MEM reads: PD pin 10 or 1, PC 9, and PE 2 or PC 8
                // are driven true, while PE 10 and PE 12 are driven false. Apart from the PD pin,
                // none of them is changed again in this method.
                jlink.SetValue("PD", (pico2) ? 10 : 1, true);
                jlink.SetValue("PC", 9, true);
                jlink.SetValue((pico2) ? "PE" : "PC", (pico2) ? 2 : 8, true);
                jlink.SetValue("PE", 10, false);
                jlink.SetValue("PE", 12, false);
                wait.ms(100);

                // The _1 keys are read with this PD pin driven false and the _0 keys with it
                // driven true, the reverse of most later pairs.
                jlink.SetValue("PD", (pico2) ? 10 : 1, false);
                wait.ms(100);
                // MNastav with Tester.MERVST.r is called here and not again until UBATM_OFF. Every
                // MCti from VCC_MEM through the ZAP_GSM, SLEEP and PSM pairs reuses this mode.
                MNastav(Tester.MERVST.r, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("VCC_MEM_1_MAX", hodnota.ToString(), 2);

                // ===========
                jlink.SetValue("PD", (pico2) ? 10 : 1, true);
                wait.ms(100);

                txt = "VCC_MEM_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("VCC_MEM_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "VCC_HIE_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1._3, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7.x);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.DMUX0);

                // The pin is PF 8 with pico2 and PB 7 otherwise; it is driven true for the _1 keys
                // and false for the _0 keys.
                jlink.SetValue((pico2) ? "PF" : "PB", (pico2) ? 8 : 7, true);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("VCC_HIE_1_MAX", hodnota.ToString(), 2);

                    // ===========
                jlink.SetValue((pico2) ? "PF" : "PB", (pico2) ? 8 : 7, false);
                wait.ms(100);

                txt = "VCC_HIE_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("VCC_HIE_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "VCC_DISP_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3._3, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7._1);
                DMUXNastav(0, 0, 0, 0x4, 0, 0, 0, 0x3, ModbusPPZ.ADDR.DMUX0);

                // This is PA pin 11 with pico2 and PA 3 otherwise. The same pin is driven again
                // for BACKLIT and VLCD below.
                jlink.SetValue("PA", (pico2) ? 11 : 3, true);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("VCC_DISP_1_MAX", hodnota.ToString(), 2);

                // ===========
                jlink.SetValue("PA", (pico2) ? 11 : 3, false);
                wait.ms(100);

                txt = "VCC_DISP_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("VCC_DISP_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "DISP_A0_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                // DISP_A0, DISP_RES, DISP_CS, DISP_DOUT, DISP_CLK and VLCD share this MUX setting
                // and 0x3 in the last DMUXNastav slot. They differ only in the fifth slot: 0x4,
                // 0x5, 0x6, 0x2, 0x3 and 0x7.
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4._3, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7._1);
                DMUXNastav(0, 0, 0, 0, 0x4, 0, 0, 0x3, ModbusPPZ.ADDR.DMUX0);

                // The pin is PA 9 with pico2 and PF 10 otherwise; the RES and CS steps follow the
                // same pattern with their own pins.
                jlink.SetValue((pico2) ? "PA" : "PF", (pico2) ? 9 : 10, true);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("DISP_A0_1_MAX", hodnota.ToString(), 2);

                // ===========
                jlink.SetValue((pico2) ? "PA" : "PF", (pico2) ? 9 : 10, false);
                wait.ms(100);

                txt = "DISP_A0_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("DISP_A0_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "DISP_RES_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4._3, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7._1);
                DMUXNastav(0, 0, 0, 0, 0x5, 0, 0, 0x3, ModbusPPZ.ADDR.DMUX0);

                jlink.SetValue((pico2) ? "PC" : "PF", (pico2) ? 6 : 12, true);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("DISP_RES_1_MAX", hodnota.ToString(), 2);

                // ===========
                jlink.SetValue((pico2) ? "PC" : "PF", (pico2) ? 6 : 12, false);
                wait.ms(100);

                txt = "DISP_RES_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("DISP_RES_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "DISP_CS_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4._3, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7._1);
                DMUXNastav(0, 0, 0, 0, 0x6, 0, 0, 0x3, ModbusPPZ.ADDR.DMUX0);

                jlink.SetValue((pico2) ? "PB" : "PF", (pico2) ? 7 : 11, true);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("DISP_CS_1_MAX", hodnota.ToString(), 2);

                // ===========
                jlink.SetValue((pico2) ? "PB" : "PF", (pico2) ? 7 : 11, false);
                wait.ms(100);

                txt = "DISP_CS_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("DISP_CS_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "DISP_DOUT_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4._3, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7._1);
                DMUXNastav(0, 0, 0, 0, 0x2, 0, 0, 0x3, ModbusPPZ.ADDR.DMUX0);

                // PD pin 0 is used in both variants, as is PD pin 2 in the clock step.
                jlink.SetValue("PD", 0, true);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("DISP_DOUT_1_MAX", hodnota.ToString(), 2);

                // ===========
                jlink.SetValue("PD", 0, false);
                wait.ms(100);

                txt = "DISP_DOUT_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("DISP_DOUT_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "DISP_CLK_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4._3, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7._1);
                DMUXNastav(0, 0, 0, 0, 0x3, 0, 0, 0x3, ModbusPPZ.ADDR.DMUX0);

                jlink.SetValue("PD", 2, true);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("DISP_CLK_1_MAX", hodnota.ToString(), 2);

                // ===========
                jlink.SetValue("PD", 2, false);
                wait.ms(100);

                txt = "DISP_CLK_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("DISP_CLK_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "BACKLIT_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3._3, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7.x);
                DMUXNastav(0, 0, 0, 0x4, 0, 0, 0x2, 0, ModbusPPZ.ADDR.DMUX0);

                // The PA pin from VCC_DISP is driven true and held through both backlight
                // readings. Only the second pin (PB 6 with pico2, PA 4 otherwise) toggles between
                // the _1 and _0 reads.
                jlink.SetValue("PA", (pico2) ? 11 : 3, true);
                jlink.SetValue((pico2) ? "PB" : "PA", (pico2) ? 6 : 4, true);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("BACKLIT_1_MAX", hodnota.ToString(), 2);

                // ===========
                jlink.SetValue((pico2) ? "PB" : "PA", (pico2) ? 6 : 4, false);
                wait.ms(100);

                txt = "BACKLIT_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("BACKLIT_0_MAX", hodnota.ToString(), 2);

                // Releases the PA pin that was held through both backlight readings, so the VLCD
                // block starts with it false.
                jlink.SetValue("PA", (pico2) ? 11 : 3, false);

                // ===========
                txt = "VLCD_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4._3, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7._1);
                DMUXNastav(0, 0, 0, 0, 0x7, 0, 0, 0x3, ModbusPPZ.ADDR.DMUX0);

                jlink.SetValue("PA", (pico2) ? 11 : 3, true);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("VLCD_1_MAX", hodnota.ToString(), 2);

                // ===========
                jlink.SetValue("PA", (pico2) ? 11 : 3, false);
                // The wait after release is 500 ms here, longer than the 100 ms used after the
                // other display pins.
                wait.ms(500);

                txt = "VLCD_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("VLCD_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "CIDLOP_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4.x, Tester.MUX5._3, Tester.MUX6._2, Tester.MUX7._1);
                DMUXNastav(0, 0, 0, 0, 0, 0x2, 0, 0x7, ModbusPPZ.ADDR.DMUX0);

                // CIDLOP_1 is read with the PA pin (10 with pico2, 6 otherwise) driven false. For
                // CIDLOP_0 the pin goes true and MUX7 moves from _1 to _0, followed by a 500 ms
                // wait.
                jlink.SetValue("PA", (pico2) ? 10 : 6, false);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("CIDLOP_1_MAX", hodnota.ToString(), 2);

                // ===========
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4.x, Tester.MUX5._3, Tester.MUX6._2, Tester.MUX7._0);
                jlink.SetValue("PA", (pico2) ? 10 : 6, true);
                wait.ms(500);

                txt = "CIDLOP_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("CIDLOP_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "OPT_VCC_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                // OPT_VCC drives no pin. The reading is taken after routing and a 100 ms wait and
                // stored under both keys.
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3._3, Tester.MUX4.x, Tester.MUX5._1, Tester.MUX6._2, Tester.MUX7.x);
                DMUXNastav(0, 0, 0, 0x2, 0, 0x4, 0, 0, ModbusPPZ.ADDR.DMUX0);

                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("OPT_VCC_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "LED_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1._3, Tester.MUX2.x, Tester.MUX3.x, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7.x);
                DMUXNastav(0, 0x3, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.DMUX0);

                // LED takes a single reading. The pin (PE 7 with pico2, PE 9 otherwise) is driven
                // true for it and driven false right after.
                jlink.SetValue("PE", (pico2) ? 7 : 9, true);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("LED_MAX", hodnota.ToString(), 2);
                jlink.SetValue("PE", (pico2) ? 7 : 9, false);

                // ===========
                txt = "ZAP_GSM_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3._3, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7.x);
                DMUXNastav(0, 0, 0, 0x7, 0, 0, 0, 0, ModbusPPZ.ADDR.DMUX0);

                // ZAP_GSM, SLEEP and PSM share MUX3 _3 and MUX6 _2 and differ in the fourth
                // DMUXNastav slot: 0x7, 0x5 and 0x6.
                jlink.SetValue((pico2) ? "PF" : "PA", (pico2) ? 9 : 15, true);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("ZAP_GSM_1_MAX", hodnota.ToString(), 2);

                // ===========
                jlink.SetValue((pico2) ? "PF" : "PA", (pico2) ? 9 : 15, false);
                wait.ms(100);

                txt = "ZAP_GSM_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("ZAP_GSM_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "SLEEP_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3._3, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7.x);
                DMUXNastav(0, 0, 0, 0x5, 0, 0, 0, 0, ModbusPPZ.ADDR.DMUX0);

                jlink.SetValue((pico2) ? "PF" : "PE", (pico2) ? 7 : 13, true);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("SLEEP_1_MAX", hodnota.ToString(), 2);

                // ===========
                jlink.SetValue((pico2) ? "PF" : "PE", (pico2) ? 7 : 13, false);
                wait.ms(100);

                txt = "SLEEP_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("SLEEP_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "PSM_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2.x, Tester.MUX3._3, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7.x);
                DMUXNastav(0, 0, 0, 0x6, 0, 0, 0, 0, ModbusPPZ.ADDR.DMUX0);

                jlink.SetValue((pico2) ? "PD" : "PA", (pico2) ? 9 : 1, true);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("PSM_1_MAX", hodnota.ToString(), 2);

                // ===========
                jlink.SetValue((pico2) ? "PD" : "PA", (pico2) ? 9 : 1, false);
                wait.ms(100);

                txt = "PSM_0_MIN";
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 2);
                frm.Uloz_do_table("PSM_0_MAX", hodnota.ToString(), 2);

                // ===========
                txt = "UBATM_OFF_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX0, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                MUXNastav(Tester.MUX0.x, Tester.MUX1.x, Tester.MUX2._5, Tester.MUX3.x, Tester.MUX4.x, Tester.MUX5.x, Tester.MUX6._2, Tester.MUX7.x);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0x1, 0, ModbusPPZ.ADDR.DMUX0);

                // MNastav switches to Tester.MERVST.res for the last reading, and PE pin 4 is
                // driven false before it. Both UBATM_OFF keys take 1 as the third argument, like
                // HFOSC.
                MNastav(Tester.MERVST.res, 0);
                wait.ms(100);
                jlink.SetValue("PE", 4, false);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(txt, hodnota.ToString(), 1);
                frm.Uloz_do_table("UBATM_OFF_MAX", hodnota.ToString(), 1);

                //vypnuti
                OdpojSignal();
            }
        }
    }
}
