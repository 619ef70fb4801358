/*
 * Production test steps for an electronics module run on a tester fixture. Most steps route
 * signals with the MUX and DMUX boards, set binary fixture pins, pick a measurement mode with
 * MNastav, wait for settling, then read with MCti or with CekejNaInterval plus CtiPrumer and log
 * the value through frm.Uloz_do_table. Other steps talk to the device over the Pelmelio protocol
 * after NastavKomunikaciHIE or NastavKomunikaciCOM0, drive processor pins through jlink, or read
 * memory with USBFlashProEFM. The fields param and okam are shared: they are refilled by ReadParam
 * and ReadOkamHodnoty and reused by later reads. Blocks that skip MNastav keep the mode an earlier
 * block chose, so the order of blocks matters.
 */
using System;
using System.Windows.Forms;
using PELMELIO;
using Ciselniky;
using USBFLASHPROEFM;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;
using static Testovani.Testy.elcorLite_d_zakladni_modA;


namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_zakladni_pico
        {
            /// <summary>
            /// Powers the unit with JTAG enabled, starts the processor clock through jlink, then
            /// logs a current reading with BINA set and a voltage reading on the MUX0/MUX6 route.
            /// </summary>
            private static void d30_NODO_I_MIN()
            {
                OdpojSignal();
                ZapniJtag();
                // ZNastav is called with 3.6 and 4 here. d40 later calls it with 2.65, 3.4 and
                // 3.6, each paired with a second argument.
                ZNastav(3.6, 4);

                //Base -> Jtag
                jlink.InitCommands();
                // Commands are initialised before SetupCmuClk. The 100 ms wait gives the clock
                // setup time before the fixture is switched.
                jlink.SetupCmuClk();
                Testy.wait.ms(100);

                string idLog = "d30_NODO_I_MIN";
                // Each block disables both DMUX boards and then sets the whole MUX pattern, so no
                // routing is left over from the previous block. Only the paths the next reading
                // needs are then switched in.
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.disc, Tester.MUX7.disc);
                BINNastav(Tester.BINPIN.BINA, true, ModbusPPZ.ADDR.testPZ);
                Testy.wait.ms(300);
                MNastav(Tester.MERVST.I, 0);
                double nodo_i_min;
                // CekejNaInterval and CtiPrumer write the same variable. The value from
                // CekejNaInterval is overwritten, so the logged number is the CtiPrumer result.
                CekejNaInterval(idLog, out nodo_i_min);
                CtiPrumer(out nodo_i_min);
                // The one reading is stored under both the _MIN and _MAX ids, so each pair of
                // table rows holds the same value.
                frm.Uloz_do_table(idLog, nodo_i_min.ToString(), 1);
                frm.Uloz_do_table("d30_NODO_I_MAX", nodo_i_min.ToString(), 1);

                idLog = "NODO_U_MIN";
                // MUX0 goes to results and MUX6 to toT. DMUX channel 0 is set to 1 on testPZ and
                // the other seven channels to 0.
                MUXNastav(Tester.MUX0.results, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(1), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.testPZ);
                Testy.wait.ms(100);
                MNastav(Tester.MERVST.U, 0);
                double nodo_u_min;
                MCti(out nodo_u_min);
                frm.Uloz_do_table(idLog, nodo_u_min.ToString(), 2);
                frm.Uloz_do_table("NODO_U_MAX", nodo_u_min.ToString(), 2);

                // BINA is released here. Unlike the other test methods in this class, d30 ends
                // without OdpojSignal.
                BINNastav(Tester.BINPIN.BINA, false, ModbusPPZ.ADDR.testPZ);
            }

            /// <summary>
            /// Toggles the DO1 processor pin through jlink and the Fz fixture pin, then logs a
            /// voltage or resistance reading for each combination. It ends by logging a frequency
            /// count from the tester timer.
            /// </summary>
            private static void d31_DO1L_1_MIN()
            {
                string idLog = "d31_DO1L_1_MIN";

                // Start is set on testPZ and is not cleared later in this method. Only OdpojSignal
                // runs at the end.
                BINNastav(Tester.BINPIN.Start, true, ModbusPPZ.ADDR.testPZ);
                Testy.wait.ms(100);
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.toII, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(1), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.testPZ);
                // pico2 selects port PA pin 8 or port PC pin 10. The literal 08 is plain decimal
                // 8, because C# has no octal literals.
                jlink.SetValue(pico2 ? "PA" : "PC", pico2 ? 08 : 10, false);
                // This is the only 1 s settle in the method. The later reads wait 100 ms.
                Testy.wait.ms(1000);
                MNastav(Tester.MERVST.U, 0);
                Testy.wait.ms(100);
                double res;
                MCti(out res);
                frm.Uloz_do_table(idLog, res.ToString(), 2);
                frm.Uloz_do_table("d31_DO1L_1_MAX", res.ToString(), 2);

                // Driving the pin false is logged under the _1 ids, and driving it true is logged
                // under the _0 ids.
                idLog = "DO1L_0_MIN";
                jlink.SetValue(pico2 ? "PA" : "PC", pico2 ? 08 : 10, true); //DO1
                Testy.wait.ms(100);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.toIII, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                MNastav(Tester.MERVST.R, 0);
                Testy.wait.ms(100);
                MCti(out res);
                frm.Uloz_do_table(idLog, res.ToString(), 1);
                frm.Uloz_do_table("DO1L_0_MAX", res.ToString(), 1);

                idLog = "DO1H_0_MIN";
                // Neither MUX nor mode changes here. The read reuses the R mode and the MUX3 toIII
                // route from the DO1L_0 block, with only Fz added.
                BINNastav(Tester.BINPIN.Fz, true, ModbusPPZ.ADDR.testPZ); //DO1
                Testy.wait.ms(100);
                MCti(out res);
                frm.Uloz_do_table(idLog, res.ToString(), 0);
                frm.Uloz_do_table("DO1H_0_MAX", res.ToString(), 0);

                idLog = "DO1H_1_MIN";
                // Fz is still set, so this voltage reading is for pin false with Fz active.
                jlink.SetValue(pico2 ? "PA" : "PC", pico2 ? 08 : 10, false); //DO1
                Testy.wait.ms(100);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.toII, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                MNastav(Tester.MERVST.U, 0);
                Testy.wait.ms(100);
                MCti(out res);
                frm.Uloz_do_table(idLog, res.ToString(), 2);
                frm.Uloz_do_table("DO1H_1_MAX", res.ToString(), 2);

                // Fz is released only after both DO1H readings.
                BINNastav(Tester.BINPIN.Fz, false, ModbusPPZ.ADDR.testPZ); //DO1

                idLog = "OSC32_MIN";
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.disc, Tester.MUX7.toXL);
                // MUX7 goes to toXL and DMUX channel 7 to 5. The reading comes from the tester
                // timer (TStart, then TCti after 100 ms), not from MCti.
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(5), ModbusPPZ.ADDR.testPZ);
                Testy.wait.ms(100);
                tester.TStart(true);
                Testy.wait.ms(100);
                res = tester.TCti();
                frm.Uloz_do_table(idLog, res.ToString(), 3);
                frm.Uloz_do_table("OSC32_MAX", res.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Powers the unit from discharged capacitors and logs about twenty voltage, resistance
            /// and current readings. It mixes in values the device reports itself through Pelmelio.
            /// Midway the supply is set by ZNastav with 2.65 and later 3.4, and further readings
            /// are taken at each setting.
            /// </summary>
            private static void d40_U_NAP_MIN()
            {
                OdpojSignal();
                // VybijKondyVCC runs before Zapni_zdroje, so the step starts from discharged VCC
                // capacitors. The 1 s wait comes before EDT_init is set on baterPZ.
                VybijKondyVCC();
                Zapni_zdroje(3.6, 3);
                Testy.wait.ms(1000);
                BINNastav(Tester.BINPIN.EDT_init, true, ModbusPPZ.ADDR.baterPZ);

                double res2;
                string idLog = "d40_U_NAP_MIN";
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.toII, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.baterPZ);
                Testy.wait.ms(100);
                MNastav(Tester.MERVST.U, 0);
                MCti(out res2);
                frm.Uloz_do_table(idLog, res2.ToString(), 2);
                frm.Uloz_do_table("d40_U_NAP_MAX", res2.ToString(), 2);

                idLog = "VCC_DROP_MIN";
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                // Unlike the other blocks, this one disables only the baterPZ DMUX before
                // switching. Channels 1 and 7 are set to 4 and 6.
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.toI, Tester.MUX2.toIII, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.disc, Tester.MUX7.toX);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(4), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(6), ModbusPPZ.ADDR.baterPZ);
                Testy.wait.ms(200);
                MNastav(Tester.MERVST.R, 0);
                MCti(out res2);
                frm.Uloz_do_table(idLog, res2.ToString(), 0); 
                frm.Uloz_do_table("VCC_DROP_MAX", res2.ToString(), 0); 

                // All MUX lines are dropped for 200 ms between the resistance reading and the next
                // voltage block.
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.disc, Tester.MUX7.disc);
                Testy.wait.ms(200);
                idLog = "U_LDO_MIN";
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.toII, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(2), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.baterPZ);
                Testy.wait.ms(100);
                MNastav(Tester.MERVST.U, 0);
                MCti(out res2);
                frm.Uloz_do_table(idLog, res2.ToString(), 2);
                frm.Uloz_do_table("U_LDO_MAX", res2.ToString(), 2);

                // No MNastav call here, so this block reads in the U mode that U_LDO_MIN selected.
                // Inserting a block with a different mode between them changes what is measured.
                idLog = "VCC_36_MIN";
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.toII, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(4), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.baterPZ);
                Testy.wait.ms(100);
                double res;
                CekejNaInterval(idLog, out res);
                CtiPrumer(out res);
                frm.Uloz_do_table(idLog, res.ToString(), 2);
                frm.Uloz_do_table("VCC_36_MAX", res.ToString(), 2);

                idLog = "VCC_P_MIN";
                NastavKomunikaciHIE();
                byte[] data = Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.TLAK_NA_DEMONT);
                // BitConverter.ToSingle takes bytes 6 to 9 of the TLAK_NA_DEMONT response as a
                // float in machine byte order. It throws if fewer than 4 bytes remain from offset
                // 6.
                res = BitConverter.ToSingle(data, 6);
                frm.Uloz_do_table(idLog, res.ToString(), 2);
                frm.Uloz_do_table("VCC_P_MAX", res.ToString(), 2);

                idLog = "VBAT_P_MIN";
                // param and okam are shared fields. Later steps in this class call ReadOkamHodnoty
                // with whatever param was last read.
                param = Pelmelio.ReadParam(usbC1, 1024, paramKonst);
                okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
                res = Pelmelio.ActualValueByVstupPoradi(okam, TYP.U_mereni, 2, 2);
                frm.Uloz_do_table(idLog, res.ToString(), 2);
                frm.Uloz_do_table("VBAT_P_MAX", res.ToString(), 2);

                // This block and PWDN0_MIN rely on the U mode still being active. They differ only
                // in the DMUX channel 1 code, 4 here and 5 there.
                idLog = "VCC_PWDN1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.toII, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(4), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.baterPZ);
                Testy.wait.ms(100);
                MCti(out res2);
                frm.Uloz_do_table(idLog, res2.ToString(), 2);
                frm.Uloz_do_table("VCC_PWDN1_MAX", res2.ToString(), 2);

                idLog = "PWDN0_MIN";

                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.toII, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(5), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.baterPZ);
                Testy.wait.ms(100);
                MCti(out res2);
                frm.Uloz_do_table(idLog, res2.ToString(), 2);
                frm.Uloz_do_table("PWDN0_MAX", res2.ToString(), 2);

                idLog = "I_ZALB_ACT_MIN";
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.disc, Tester.MUX7.disc);
                MNastav(Tester.MERVST.I, 0);
                // The current reading uses the CekejNaInterval overload with four extra numbers
                // (3, 100, 15000, 500). Its output is again overwritten by CtiPrumer.
                CekejNaInterval(idLog, out res2, 3, 100, 15000, 500);
                CtiPrumer(out res2);
                frm.Uloz_do_table(idLog, res2.ToString(), 1);
                frm.Uloz_do_table("I_ZALB_ACT_MAX", res2.ToString(), 1);

                idLog = "U_ZALB_ACT_MIN";
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.toII, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(5), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.testPZ);
                Testy.wait.ms(200);
                MNastav(Tester.MERVST.U, 0);
                MCti(out res2);
                frm.Uloz_do_table(idLog, res2.ToString(), 2);
                frm.Uloz_do_table("U_ZALB_ACT_MAX", res2.ToString(), 2);

                idLog = "ZALB_P_MIN";
                NastavKomunikaciHIE();
                data = Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.TLAK_NA_DEMONT);
                // The response to a second TLAK_NA_DEMONT command is read at offset 10, bytes 10
                // to 13. The response needs at least 14 bytes for this to succeed.
                res = BitConverter.ToSingle(data, 10);
                frm.Uloz_do_table(idLog, res.ToString(), 2);
                frm.Uloz_do_table("ZALB_P_MAX", res.ToString(), 2);

                idLog = "VCC_27_MIN";
                // After the supply change, the 4 s wait runs before any switching. Again no
                // MNastav is called, so this block reads in the U mode set by U_ZALB_ACT_MIN.
                ZNastav(2.65, 3);
                Testy.wait.ms(4000);
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.toII, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(4), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.baterPZ);
                Testy.wait.ms(100);
                CekejNaInterval(idLog, out res);
                CtiPrumer(out res);
                frm.Uloz_do_table(idLog, res.ToString(), 2);
                frm.Uloz_do_table("VCC_27_MAX", res.ToString(), 2);

                // DMUX channel 1 codes 4 and 5 are used again at the new supply setting. Here code
                // 4 is logged as VCC_PWDN0 and code 5 as PWDN1, the reverse pairing of names from
                // the earlier pair.
                idLog = "VCC_PWDN0_MIN";
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.toII, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(4), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.baterPZ);
                Testy.wait.ms(100);
                MCti(out res2);
                frm.Uloz_do_table(idLog, res2.ToString(), 2);
                frm.Uloz_do_table("VCC_PWDN0_MAX", res2.ToString(), 2);

                idLog = "PWDN1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.toII, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(5), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.baterPZ);
                Testy.wait.ms(100);
                MCti(out res2);
                frm.Uloz_do_table(idLog, res2.ToString(), 2);
                frm.Uloz_do_table("PWDN1_MAX", res2.ToString(), 2);

                idLog = "I_ZALB_ZAL_MIN";

                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.disc, Tester.MUX7.disc);
                // A 2 s wait with everything disconnected comes before the current mode is
                // selected. CtiPrumer here receives the extra arguments 100 and 2000.
                Testy.wait.s(2);
                MNastav(Tester.MERVST.I, 0);
                CekejNaInterval(idLog, out res2, 3, 100, 3000, 1000);
                CtiPrumer(out res2, 100, 2000);
                frm.Uloz_do_table(idLog, res2.ToString(), 1);
                frm.Uloz_do_table("I_ZALB_ZAL_MAX", res2.ToString(), 1);

                idLog = "U_RZAL_MIN";
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                // Channels 1 and 3 on testPZ are set to 7 and 5, and the reading uses the
                // resistance mode.
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.toI, Tester.MUX2.disc, Tester.MUX3.toIII, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.disc, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(7), Convert.ToUInt16(0), Convert.ToUInt16(5), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.testPZ);
                Testy.wait.ms(100);
                MNastav(Tester.MERVST.R, 0);
                CekejNaInterval(idLog, out res2);
                CtiPrumer(out res2, 100, 1000);
                frm.Uloz_do_table(idLog, res2.ToString(), 1);
                frm.Uloz_do_table("U_RZAL_MAX", res2.ToString(), 1);

                idLog = "U_DZAL_MIN";
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.toIII, Tester.MUX4.toIV, Tester.MUX5.disc, Tester.MUX6.disc, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(5), Convert.ToUInt16(2), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.testPZ);
                Testy.wait.ms(100);
                MNastav(Tester.MERVST.R, 0);
                MCti(out res2);
                frm.Uloz_do_table(idLog, res2.ToString(), 2);
                frm.Uloz_do_table("U_DZAL_MAX", res2.ToString(), 2);

                idLog = "VCC_PWDN2_MIN";
                // Third supply setting with a 1 s wait. The voltage mode is selected explicitly
                // again, because the preceding blocks left the mode at R.
                ZNastav(3.4, 3);
                Testy.wait.ms(1000);
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.toII, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.toT, Tester.MUX7.disc);
                DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(4), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.baterPZ);
                Testy.wait.ms(100);
                MNastav(Tester.MERVST.U, 0);          
                CekejNaInterval(idLog, out res);
                CtiPrumer(out res);
                frm.Uloz_do_table(idLog, res.ToString(), 2);
                frm.Uloz_do_table("VCC_PWDN2_MAX", res.ToString(), 2);

                OdpojSignal();
            }

        /// <summary>
        /// Calibrates the device's internal temperature against the fixture reading and restarts
        /// the device. It then checks binary input 1 before and after a fixture route change, and
        /// finally retries an IB0 exchange.
        /// </summary>
        private static void d50_DI1_OPT()
        {
            // This 8-byte payload is sent unchanged on every attempt of the IB0 loop at the end.
            // data1 starts empty and is replaced by each reply.
            byte[] data = new byte[] { 0x00, 0x00, 0xF8, 0xF2, 0x00, 0x00, 0x00, 0x01 }; //Testovani Modulu
            byte[] data1 = new byte[] { };
            OdpojSignal();
            VybijKondyVCC();
            Zapni_zdroje(3.59, 0);
            Testy.wait.ms(1000);
            NastavKomunikaciHIE();
            MonitorPrint("\r\nStart Kalibrace interni teploty");
            // The fixture temperature goes to the device as a float. ZapisHodnotu writes a window
            // of plus and minus 1 around it: a reading of 23.4 writes 22.4 and 24.4. d51 later
            // stores the device's own reading under the same INT_TEMP ids.
            double teplota = TeplCti();
            Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.KALIBRACE_INT_TEPLOTY_AD, (float)teplota);
            ZapisHodnotu("INT_TEMP_MIN", teplota - 1, 1);
            ZapisHodnotu("INT_TEMP_MAX", teplota + 1, 1);

            Testy.wait.ms(300);
            // The device is restarted after calibration and given 2 s before communication
            // resumes.
            Restart_device();
            Testy.wait.ms(2000);
            MonitorPrint("\r\nEnd Kalibrace interni teploty");

            string idLog = "d50_DI1_OPT";
            // MUX1 is routed to toO0 with DMUX channel 1 at 7 for 500 ms, then everything is
            // disconnected for 1 s before the baseline read.
            MUXNastav(Tester.MUX0.disc, Tester.MUX1.toO0, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.disc, Tester.MUX7.disc);
            DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(7), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), ModbusPPZ.ADDR.baterPZ);
            Testy.wait.ms(500);
            MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.disc, Tester.MUX7.disc);
            Testy.wait.ms(1000);
            NastavKomunikaciHIE();
            Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.UVEDENI_DO_POZADOVANEHO_REZIMU_REWORK);
            param = Pelmelio.ReadParam(usbC1, 1024, paramKonst);
            okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
            // state0 is the baseline of binary input 1, read after the device is put into the
            // REWORK mode.
            double state0 = Pelmelio.ActualValueByVstup(okam, TYP.Binarni_vstupy, 1);

            DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
            DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
            // MUX5 and MUX6 go to toIO with DMUX channel 6 at 7. Then comes a 3 s settle, and okam
            // is re-read with the param read above.
            MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.toIO, Tester.MUX6.toIO, Tester.MUX7.disc);
            DMUXNastav(Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(0), Convert.ToUInt16(7), Convert.ToUInt16(0), ModbusPPZ.ADDR.baterPZ);
            Testy.wait.ms(3000);
            NastavKomunikaciHIE();
            okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
            double state = Pelmelio.ActualValueByVstup(okam, TYP.Binarni_vstupy, 1);
            // Only the change of the input is logged. For example, baseline 0 and new state 1 give
            // 1, and an input that does not move gives 0.
            state -= state0;
            frm.Uloz_do_table(idLog, state.ToString(), 2);

            idLog = "IB0_TXD_RXD";

            // At most 10 calls, with a 500 ms pause after each empty reply, including the last
            // one. The loop stops at the first non-empty reply.
            for (int i = 0; i < 10; i++)
            {
                data1 = Pelmelio.ProtPelmelio(usbC1, global::Telves.Comms.Core.Drivers.PelmelioII.PacketGroup.Testovani_ModulueIrII, HESLO_ELG.Uplne, data, 3500u, 3);
                if (data1.Length > 0) break;
                Testy.wait.ms(500);
            }
            // ERR is recorded only when every attempt returned an empty array. Whether an
            // exception from ProtPelmelio escapes this method is not handled here.
            frm.Uloz_do_table(idLog, ((data1.Length > 0) ? "OK" : "ERR"));
        }

            /// <summary>
            /// Checks the EEPROM test result and a COM0 round trip, then logs the device-reported
            /// battery voltage and internal temperature. It then puts the processor to sleep and
            /// measures the battery current.
            /// </summary>
            private static void d51_I2C1_BATM()
            {
                byte[] data = Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.TEST_PAMETI_EE_16bit);
                string idLog = "d51_I2C1_BATM";
                // The verdict rests only on the first response byte compared with 1. An empty
                // response array would throw on data[0].
                frm.Uloz_do_table(idLog, data[0].Equals(1) ? "OK" : "ERR");

                data = new byte[0];
                idLog = "COM0_TXD_RXD";
                NastavKomunikaciCOM0();
                Testy.wait.ms(2000);
                try
                {
                    // Only an exception counts as failure here. Any reply, even an empty array, is
                    // logged as OK. The 2 s wait after switching to COM0 comes before this call.
                    data = Pelmelio.ProtPelmelio(usbC1, global::Telves.Comms.Core.Drivers.PelmelioII.PacketGroup.GenerATest, HESLO_ELG.Uplne, null, 3000, 09);
                    frm.Uloz_do_table(idLog, "OK");
                }
                catch (Exception)
                {
                    frm.Uloz_do_table(idLog, "ERR");
                }

                idLog = "VBATM_P_MIN";
                NastavKomunikaciHIE();
                // Communication is switched back to HIE, and param and okam are read fresh. 05 is
                // decimal 5.
                param = Pelmelio.ReadParam(usbC1, 1024, paramKonst);
                okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
                double res = Pelmelio.ActualValue(okam, TYP.U_mereni, 05);
                frm.Uloz_do_table(idLog, res.ToString(), 2);
                frm.Uloz_do_table("VBATM_P_MAX", res.ToString(), 2);

                idLog = "INT_TEMP_MIN";
                NastavKomunikaciHIE();
                try
                {
                    // okam is re-read using the param from the VBATM block, so that block must run
                    // first.
                    okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
                    res = Pelmelio.ActualValue(okam, TYP.U_mereni, 03);
                }
                catch (Exception)
                {
                    // Any failure in the read is logged as 0 under both INT_TEMP ids, instead of
                    // stopping the test.
                    res = 0;
                }
                frm.Uloz_do_table(idLog, res.ToString(), 1);
                frm.Uloz_do_table("INT_TEMP_MAX", res.ToString(), 1);
                // The processor is put to sleep before the current reading, and the 200 ms wait
                // lets that take effect before switching.
                UspiProcesor(usbC1);
                Testy.wait.ms(200);
                idLog = "BAT_IKL_MIN";
                DMUXEnable(ModbusPPZ.ADDR.baterPZ, false);
                DMUXEnable(ModbusPPZ.ADDR.testPZ, false);
                MUXNastav(Tester.MUX0.disc, Tester.MUX1.disc, Tester.MUX2.disc, Tester.MUX3.disc, Tester.MUX4.disc, Tester.MUX5.disc, Tester.MUX6.disc, Tester.MUX7.disc);
                // BattIn is set and BINA cleared on baterPZ, and then ZNastav is called with 3.6
                // and 0, all before the combined U_I mode is selected.
                BINNastav(Tester.BINPIN.BattIn, true, ModbusPPZ.ADDR.baterPZ);
                Testy.wait.ms(100);
                BINNastav(Tester.BINPIN.BINA, false, ModbusPPZ.ADDR.baterPZ);
                ZNastav(3.6, 0);
                Testy.wait.ms(200);
                MNastav(Tester.MERVST.U_I, 0);
                // This current reading uses the longest settle argument in the file (3000 after
                // 15000). It is averaged with 100 and 500 as CtiPrumer's extra arguments.
                CekejNaInterval(idLog, out res, 3, 100, 15000, 3000);
                CtiPrumer(out res, 100, 500);
                frm.Uloz_do_table(idLog, res.ToString(), 0);
                frm.Uloz_do_table("BAT_IKL_MAX", res.ToString(), 0);

                OdpojSignal();
            }

            /// <summary>
            /// Sets the shared testModulu flag, enables JTAG and reads a block of device memory
            /// with the flash tool. It then logs the tool's read status.
            /// </summary>
            private static void READ_USER_DATA()
            {
                testModulu = true;
                ZapniJtag();
                // pico2 chooses between cpuType2 and cpuType, the same flag that picks the DO1 pin
                // in d31.
                USBFlashProEFM.Inic(pico2 ? cpuType2 : cpuType, true);
                // The path is plain string concatenation of the startup folder and what GetPath
                // returns for PROG_USER_DATA. The fixed address and 800 are passed unchanged.
                USBFlashProEFM.Read_memory(Application.StartupPath + GetPath("PROG_USER_DATA"), 0xFE00000, 800);
                USBFlashProEFM.Run();
                ModifyStruct(); // pro pripad fyzicke zmeny jinym prikezem
                // Whatever ReadOK returns is stored directly as the READ_USER_DATA table value.
                frm.Uloz_do_table("READ_USER_DATA", USBFlashProEFM.ReadOK());
            }
        }
    }
}
