/*
 * Runs production checks on a module board through the tester's multiplexer routing, its binary
 * outputs, the switchable supplies and the device link usbC1, and writes every result with
 * frm.Uloz_do_table. Modul_zalbat measures voltages and currents at a 3.3 V supply, runs
 * device-side checks, and then measures again with the supply lowered to 2.5 V.
 * Partner_Modul_po_laku measures the partner module with the second supply at 3.55 V and at 4.0 V,
 * then compares channel readings before and after a routing change, and then exercises its serial,
 * EEPROM and COM links. Partner_Disp asks the operator to confirm the display. Each of these three
 * tests begins and ends with OdpojSignal, and they share Testy's param, paramKonst and okam
 * fields: ReadParam needs paramKonst, and the firmware check in Modul_zalbat replaces paramKonst
 * for any later ReadParam call.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELMELIO;
using GenDB;
using KeyManager;
using static Telves.Comms.Core.DataFabric.PARAM;
using Telves.Comms.Core.Enums;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Systemove_konstanty;
using Tester;
using BIN = Telves.Comms.Core.Systemove_konstanty.BIN;


namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_zakladni_modA
        {
            internal static byte verDPS = 0;
            internal static string cpuType = "EFM32GG11B320F2048";
            internal static string cpuType2 = "EFM32GG380F1024";
            /// <summary>
            /// Holds the dialog created by Partner_Disp; its stav is read right after ShowDialog
            /// returns.
            /// </summary>
            public static FormObrazek formObrazek = null;

            internal static bool poLaku = false;
            internal static bool segmentovyDisplej = false;
            static bool segmentovyDisplejVelky = false;
            static bool lite2 = false;

            static bool Partner_modul = false;

            /// <summary>
            /// Test Modulu základního Elcor Lite V2
            /// </summary>
            internal static void Modul_zalbat()
            {
                // Signals are disconnected and VybijKondyVCC runs before any supply is switched
                // on; the board then sits 3 s at 3.6 V before the supply is set to 3.3 V for the
                // measurements.
                OdpojSignal();
                VybijKondyVCC();
                Zapni_zdroje(3.600, 0.000);
                wait.ms(3000);

                //zapnout napájení modul a desku
                ZNastav(3.300, 0.000);

                string popis = "U_ZALB30_ACT_MIN";
                //otestování 1.3V
                DMUXEnable(ModbusPPZ.ADDR.B16, false);
                DMUXEnable(ModbusPPZ.ADDR.B17, false);
                MUXNastav(MUX0.X, MUX1.k7, MUX2.k7, MUX3.k7, MUX4.k3, MUX5.X, MUX6.k2, MUX7.X);
                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0, ModbusPPZ.ADDR.B17);

                wait.ms(100);
                MNastav(MERVST.U100, 0);
                wait.ms(100);

                // The value from CekejNaInterval is overwritten by CtiPrumer, so the stored number
                // is the CtiPrumer reading; it is written under both the _MIN and the _MAX row so
                // each limit row receives the same measurement.
                double hodnota; CekejNaInterval(popis, out hodnota, 3, 100, 5000, 300);
                CtiPrumer(out hodnota);
                frm.Uloz_do_table(popis, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_ZALB30_ACT_MAX", hodnota.ToString(), 2);


                //otestování Iactive
                popis = "I_ZALB30_ACT_MIN";
                DMUXEnable(ModbusPPZ.ADDR.B16, false);
                DMUXEnable(ModbusPPZ.ADDR.B17, false);
                MUXNastav(MUX0.X, MUX1.k2, MUX2.X, MUX3.k5, MUX4.X, MUX5.X, MUX6.X, MUX7.X);
                DMUXNastav(0, 7, 0, 5, 0, 0, 0, 0, ModbusPPZ.ADDR.B17);

                wait.ms(100);
                MNastav(MERVST.I____, 0);

                wait.ms(100);
                CekejNaInterval(popis, out hodnota, 3, 100, 5000, 300);
                CtiPrumer(out hodnota);

                frm.Uloz_do_table(popis, hodnota.ToString(), 2);
                frm.Uloz_do_table("I_ZALB30_ACT_MAX", hodnota.ToString(), 2);

                //PL_PREP
                popis = "PL_PREP";
                // HIE communication is set before the device commands; once PrepOFF_E3 and
                // PrepON_E3 both return, the row is marked OK without any reply being examined.
                NastavKomunikaciHIE();
                PrepOFF_E3(usbC1);
                PrepON_E3(usbC1);
                frm.Uloz_do_table(popis, "OK");

                //PL_VIKO u modulu S5 funguje i pro Partner s5 nebo m5
                popis = "PL_VIKO";
                // Parameters are read into the shared param field using paramKonst. CtiBinar is
                // expected to give 1 with the first picture and 0 with the second, and both
                // outcomes are stored under the same PL_VIKO row name.
                param = PELMELIO.Pelmelio.ReadParam(usbC1, 1024, paramKonst); //načtení parametrů parnter modulu
                double q = CtiBinar(usbC1, "VIKO", "TL_S5.jpg", 1);
                frm.Uloz_do_table(popis, q == 1 ? "OK" : "ERR");
                q = CtiBinar(usbC1, "VIKO", "TL_S5_red.jpg", 0);
                frm.Uloz_do_table(popis, q == 0 ? "OK" : "ERR");

                //PIEZO signalizace
                popis = "PL_PIEZO_MIN";
                DMUXEnable(ModbusPPZ.ADDR.B16, false);
                DMUXEnable(ModbusPPZ.ADDR.B17, false);
                MUXNastav(MUX0.X, MUX1.k3, MUX2.X, MUX3.X, MUX4.k6, MUX5.k5, MUX6.k2, MUX7.k1);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 5, ModbusPPZ.ADDR.B16);
                MNastav(MERVST.U100, 0);
                //nastav Alarm_level na 0 a state na 1 
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.Set_Alarm_State);
                // This step has no CtiPrumer call, so the stored value is the one CekejNaInterval
                // produced, here with 100 instead of 300 as its last argument.
                CekejNaInterval(popis, out hodnota, 3, 100, 5000, 100);
                frm.Uloz_do_table(popis, hodnota.ToString(), 2);
                frm.Uloz_do_table("PL_PIEZO_MAX", hodnota.ToString(), 2);



                //test CRC FW a CRC parametru
                popis = "TEST_CRC_FW";
                // The status write comes before ReadSYSTEMDATAKONST, and the result replaces the
                // shared paramKonst used by later ReadParam calls. Err is written when any
                // reported error has PoradiBitu 0; an empty error list gives OK.
                PELMELIO.Pelmelio.WriteStatusToshiba(usbC1, Param_NV.STATUSPARAM.run_test_pristroje);
                paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC1);
                bool zavady = paramKonst.OkamzityStatus.errors.Any(st => st.PoradiBitu == 0);
                frm.Uloz_do_table(popis, zavady ? "Err" : "OK");



                //otestování zálohovaného proudu 
                popis = "I_ZALB30_ZAL_MIN";
                DMUXEnable(ModbusPPZ.ADDR.B16, false);
                DMUXEnable(ModbusPPZ.ADDR.B17, false);
                MUXNastav(MUX0.X, MUX1.k2, MUX2.X, MUX3.k5, MUX4.X, MUX5.X, MUX6.X, MUX7.X);
                DMUXNastav(0, 7, 0, 5, 0, 0, 0, 0, ModbusPPZ.ADDR.B17);
                MNastav(MERVST.I____, 0);
                wait.ms(100);
                // The current range is already selected when the supply drops to 2.5 V, and 3 s
                // pass before sampling. CtiPrumer gets 100 and 1000 here instead of its defaults,
                // and the value is stored with 1 instead of 2.
                ZNastav(2.500, 0.000);
                wait.ms(3000);
                CekejNaInterval(popis, out hodnota, 3, 100, 5000, 300);
                CtiPrumer(out hodnota, 100, 1000);
                frm.Uloz_do_table(popis, hodnota.ToString(), 1);
                frm.Uloz_do_table("I_ZALB30_ZAL_MAX", hodnota.ToString(), 1);

                //otestování zálohované VCC
                popis = "VCC_ZAL_MIN";
                // Measured while the supply is still at 2.5 V; nothing raises it again before the
                // cleanup below.
                DMUXEnable(ModbusPPZ.ADDR.B16, false);
                DMUXEnable(ModbusPPZ.ADDR.B17, false);
                MUXNastav(MUX0.X, MUX1.X, MUX2.k3, MUX3.X, MUX4.X, MUX5.X, MUX6.k2, MUX7.X);
                DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.B16);
                MNastav(MERVST.U100, 0);
                wait.ms(100);
                CekejNaInterval(popis, out hodnota, 3, 100, 3000, 100);
                CtiPrumer(out hodnota);
                frm.Uloz_do_table(popis, hodnota.ToString(), 2);
                frm.Uloz_do_table("VCC_ZAL_MAX", hodnota.ToString(), 2);
                // Cleanup routes MUX5.k1 with DMUX value 5 on B16, clears outputs 0x0010 and
                // 0x0001 on B16, runs VybijKondyVCC, releases every MUX and disconnects;
                // Partner_Disp ends with the same sequence.
                DMUXEnable(ModbusPPZ.ADDR.B16, false);
                DMUXEnable(ModbusPPZ.ADDR.B16, false);
                DMUXEnable(ModbusPPZ.ADDR.B17, false);
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.X, MUX5.k1, MUX6.X, MUX7.X);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.B16);
                BINNastav(BIN.B0x0010, false, ModbusPPZ.ADDR.B16);
                BINNastav(BIN.B0x0001, false, ModbusPPZ.ADDR.B16);
                VybijKondyVCC();
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.X, MUX5.X, MUX6.X, MUX7.X);
                OdpojSignal();
            }

            /// <summary>
            /// Measured values go to paired _MIN and _MAX rows, while link checks write OK or ERR;
            /// the order is the 3.55 V group, the 4.0 V group, the channel comparison, and then the
            /// links.
            /// </summary>
            static void Partner_Modul_po_laku()
            {
                // Command frame sent in the PL_IB0_TXD_RXD attempts.
                byte[] prikaznyRamecShutDown = new byte[] { 0, 0, 0xF8, 0x03, 0, 0, 0, 0x01 };

                byte[] odpoved = new byte[1];
                // dataRec starts empty and is reset to an empty array between checks, so no check
                // sees the previous check's reply.
                byte[] dataRec = new byte[0];

                OdpojSignal();

                //nastav vypínaní signálu...
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.X, MUX5.k1, MUX6.X, MUX7.X);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.B16);
                BINNastav(BIN.B0x0100, true, ModbusPPZ.ADDR.B17);
                wait.ms(1000);
                BINNastav(BIN.B0x0100, false, ModbusPPZ.ADDR.B17);

                // Both supplies come on at 3.600 and 3.550 V; ZNastav below repeats the same
                // levels after a 1 s wait with all MUX released.
                Zapni_zdroje(3.600, 3.550);

                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.X, MUX5.X, MUX6.X, MUX7.X);
                wait.ms(1000);

                double hodnota;
                string popis = "PL_PWR_IZ31_MIN";
                ZNastav(3.600, 3.550);
                // BIN5 on B16 stays on through all six supply measurements and is switched off
                // only after PL_PWR_VCC33.
                BINNastav(BINPIN.BIN5, true, ModbusPPZ.ADDR.B16);
                wait.s(2);

                DMUXEnable(ModbusPPZ.ADDR.B16, false);
                DMUXEnable(ModbusPPZ.ADDR.B17, false);
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.X, MUX5.X, MUX6.X, MUX7.X);
                MNastav(MERVST.ImA, 0);
                // IZ31 stores the CtiPrumer reading. The IBAT31 step below keeps the routing,
                // changes only the meter range, and stores the CekejNaInterval value directly.
                CekejNaInterval(popis, out hodnota, 3, 100, 3000);
                CtiPrumer(out hodnota);
                frm.Uloz_do_table(popis, hodnota.ToString(), 2);
                frm.Uloz_do_table("PL_PWR_IZ31_MAX", hodnota.ToString(), 2);

                popis = "PL_PWR_IBAT31_MIN";
                MNastav(MERVST.JJ_uA, 0);
                CekejNaInterval(popis, out hodnota, 3, 100, 5000);
                frm.Uloz_do_table(popis, hodnota.ToString(), 2);
                frm.Uloz_do_table("PL_PWR_IBAT31_MAX", hodnota.ToString(), 2);

                popis = "PL_PWR_VCC31_MIN";
                DMUXEnable(ModbusPPZ.ADDR.B16, false);
                DMUXEnable(ModbusPPZ.ADDR.B17, false);
                MUXNastav(MUX0.X, MUX1.X, MUX2.k3, MUX3.X, MUX4.X, MUX5.X, MUX6.k2, MUX7.X);
                DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.B16);
                wait.ms(100);
                MNastav(MERVST.U100, 0);
                CekejNaInterval(popis, out hodnota, 3, 100, 3000);
                CtiPrumer(out hodnota);
                frm.Uloz_do_table(popis, hodnota.ToString(), 2);
                frm.Uloz_do_table("PL_PWR_VCC31_MAX", hodnota.ToString(), 2);

                popis = "PL_PWR_IZ33_MIN";
                // Raising the second supply to 4.000 V starts the 33 group; the 3 s wait comes
                // before any rerouting.
                ZNastav(3.600, 4.000);
                wait.s(3);

                DMUXEnable(ModbusPPZ.ADDR.B16, false);
                DMUXEnable(ModbusPPZ.ADDR.B17, false);
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.X, MUX5.X, MUX6.X, MUX7.X);
                MNastav(MERVST.ImA, 0);
                CekejNaInterval(popis, out hodnota, 3, 100, 3000);
                CtiPrumer(out hodnota);
                frm.Uloz_do_table(popis, hodnota.ToString(), 2);
                frm.Uloz_do_table("PL_PWR_IZ33_MAX", hodnota.ToString(), 2);

                popis = "PL_PWR_IBAT33_MIN";
                // For IBAT33, output 0x0100 goes on before 0x0010 goes off. After the reading, the
                // two are restored in reverse order with the same 200 and 100 ms waits.
                BINNastav(BIN.B0x0100, true, ModbusPPZ.ADDR.B16);
                wait.ms(100);
                BINNastav(BIN.B0x0010, false, ModbusPPZ.ADDR.B16);
                wait.ms(200);

                MNastav(MERVST.JJ_uA, 0);
                CekejNaInterval(popis, out hodnota, 3, 100, 5000, 300);
                CtiPrumer(out hodnota, 100, 500);
                frm.Uloz_do_table(popis, hodnota.ToString(), 1);
                frm.Uloz_do_table("PL_PWR_IBAT33_MAX", hodnota.ToString(), 1);

                BINNastav(BIN.B0x0010, true, ModbusPPZ.ADDR.B16);
                wait.ms(200);
                BINNastav(BIN.B0x0100, false, ModbusPPZ.ADDR.B16);
                wait.ms(100);

                popis = "PL_PWR_VCC33_MIN";
                DMUXEnable(ModbusPPZ.ADDR.B16, false);
                DMUXEnable(ModbusPPZ.ADDR.B17, false);
                MUXNastav(MUX0.X, MUX1.X, MUX2.k3, MUX3.X, MUX4.X, MUX5.X, MUX6.k2, MUX7.X);
                DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.B16);
                wait.ms(100);
                MNastav(MERVST.U100, 0);
                CekejNaInterval(popis, out hodnota, 3, 100, 3000);
                CtiPrumer(out hodnota);
                frm.Uloz_do_table(popis, hodnota.ToString(), 2);
                frm.Uloz_do_table("PL_PWR_VCC33_MAX", hodnota.ToString(), 2);

                BINNastav(BINPIN.BIN5, false, ModbusPPZ.ADDR.B16);
                wait.s(2);

                NastavKomunikaciHIE();
                // InitContact and a fresh ReadParam come before reading values. o31 to o33 are the
                // baseline values of channels 1 to 3 of OPERACE_TEST_MODULU, taken before the
                // routing below changes.
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.InitContact);

                param = PELMELIO.Pelmelio.ReadParam(usbC1, 1024, paramKonst);
                okam = PELMELIO.Pelmelio.ReadOkamHodnoty(usbC1, param);
                double o31 = PELMELIO.Pelmelio.ActualValue(okam, OPERACE_TEST_MODULU, 1);
                double o32 = PELMELIO.Pelmelio.ActualValue(okam, OPERACE_TEST_MODULU, 2);
                double o33 = PELMELIO.Pelmelio.ActualValue(okam, OPERACE_TEST_MODULU, 3);

                DMUXEnable(ModbusPPZ.ADDR.B16, false);
                DMUXEnable(ModbusPPZ.ADDR.B17, false);
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.X, MUX5.X, MUX6.k1, MUX7.X);
                DMUXNastav(0, 0, 0, 0, 0, 0, 7, 0, ModbusPPZ.ADDR.B16);
                wait.ms(100);

                BINNastav(BIN.B10000000000, false, ModbusPPZ.ADDR.B16);
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.X, MUX5.X, MUX6.k0, MUX7.X);

                // After the routing change and a 3 s wait, the values are read twice 500 ms apart
                // and only the second read is used. Each PL_DIx_LF row stores the change from its
                // baseline; for example, 0.2 before and 1.0 after gives 0.8.
                wait.s(3);

                NastavKomunikaciHIE();
                okam = PELMELIO.Pelmelio.ReadOkamHodnoty(usbC1, param);
                wait.ms(500);
                okam = PELMELIO.Pelmelio.ReadOkamHodnoty(usbC1, param);

                popis = "PL_DI1_LF";
                double i31 = PELMELIO.Pelmelio.ActualValue(okam, OPERACE_TEST_MODULU, 1);
                frm.Uloz_do_table(popis, (i31 - o31).ToString(), 3);

                popis = "PL_DI2_LF";
                double i32 = PELMELIO.Pelmelio.ActualValue(okam, OPERACE_TEST_MODULU, 2);
                frm.Uloz_do_table(popis, (i32 - o32).ToString(), 3);

                popis = "PL_DI3_LF";
                double i33 = PELMELIO.Pelmelio.ActualValue(okam, OPERACE_TEST_MODULU, 3);
                frm.Uloz_do_table(popis, (i33 - o33).ToString(), 3);

                NastavKomunikaciHIE();
                popis = "PL_IB0_TXD_RXD";
                // At most 10 attempts are made. Any non-empty reply ends the loop and gives OK,
                // and 500 ms pass after each empty reply; an exception from ProtPelmelio here is
                // not caught and propagates out of the method.
                for (int i = 0; i < 10; i++)
                {
                    dataRec = PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.FunkceSpeciální,
                                HESLO_ELG.Uplne, prikaznyRamecShutDown, 3500, 3);
                    if (dataRec.Length > 0) break;
                    wait.ms(500);
                }
                frm.Uloz_do_table(popis, dataRec.Length > 0 ? "OK" : "ERR");
                dataRec = new byte[0];

                popis = "PL_I2C0_TEMP";

                bool je = false;
                // At most 5 EEPROM reads are made, and a read counts only when it returns more
                // than 200 bytes. The 500 ms pause follows only a thrown exception, so short reads
                // retry at once; je is reset on each attempt, so a failed last try gives ERR.
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        je = false;
                        PELMELIO.Pelmelio.ReadEEPROM(usbC1, out dataRec, (byte)1, 0x0, 3, 256);
                        if (dataRec.Length > 200)
                        {
                            je = true;
                            break;
                        }
                    }
                    catch (Exception) { wait.ms(500); }
                }

                frm.Uloz_do_table(popis, je ? "OK" : "ERR");
                dataRec = new byte[0];
                popis = "PL_I2C1_BATM";
                dataRec = PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.ReadBat1V);
                // OK only when the first byte of the reply is 1.
                frm.Uloz_do_table(popis, dataRec[0].Equals((byte)1) ? "OK" : "ERR");
                dataRec = new byte[0];

                popis = "PL_COM0_TXD_RXD";
                NastavKomunikaciCOM0();
                // OK means only that ProtPelmelio returned without throwing; the reply itself is
                // not inspected.
                try
                {
                    dataRec = PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.SetModNastavit_2,
                        HESLO_ELG.Uplne, null, 3000, 9);
                    frm.Uloz_do_table(popis, "OK");
                }
                catch (Exception)
                {
                    frm.Uloz_do_table(popis, "ERR");
                }

                // COM1 is checked for every mode except L. Mode A switches to RS-485 settings and
                // mode B to RS-232, while any other mode keeps the HIE settings made just before.
                if (!frm.mod.Equals("L"))
                {
                    popis = "PL_COM1_TXD_RXD";
                    // The second supply is raised to 5 V for this check and is not lowered again
                    // before OdpojSignal.
                    ZNastav(3.58, 5);
                    // BIN6 is turned on for the COM1 check and turned off again
                    // afterwards.
                    BINNastav(BINPIN.BIN6, true, ModbusPPZ.ADDR.B17);
                    NastavKomunikaciHIE();
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.InitContact);
                    if (frm.mod.Equals("A")) NastavKomunikaciCOM1_RS485();
                    else if (frm.mod.Equals("B")) NastavKomunikaciCOM1_RS232();
                    string testPL = "";

                    try
                    {
                        dataRec = PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.SetModNastavit_2,
                            HESLO_ELG.Uplne, null, 2000, 3);
                        testPL = "OK";
                    }
                    catch (Exception) { testPL = "ERR"; }

                    frm.Uloz_do_table(popis, testPL);
                    BINNastav(BINPIN.BIN6, false, ModbusPPZ.ADDR.B17);

                }



                OdpojSignal();
            }

            /// <summary>
            /// Powers the board, waits 5 s, shows the operator a picture dialog, and records
            /// PARTNER_DISP_G as OK only when the dialog's stav is true.
            /// </summary>
            static void Partner_Disp()
            {
                OdpojSignal();
                VybijKondyVCC();

                Zapni_zdroje(3.600, 0.000);
                wait.ms(5000);

                string popis = "PARTNER_DISP_G";
                DB.Zahraj(DB.TypHlasky.Displej);
                formObrazek = new FormObrazek("ElcorLite displej, Test Modulu", Application.StartupPath + @"\Images\KZ_displej.jpg");
                formObrazek.ShowDialog();

                // A false stav throws, so the cleanup below runs only after the operator confirms
                // the display.
                if (!formObrazek.stav) throw new Exception("Chyba displeje");
                frm.Uloz_do_table(popis, "OK");

                DMUXEnable(ModbusPPZ.ADDR.B16, false);
                DMUXEnable(ModbusPPZ.ADDR.B17, false);
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.X, MUX5.k1, MUX6.X, MUX7.X);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.B16);
                BINNastav(BIN.B0x0010, false, ModbusPPZ.ADDR.B16);
                BINNastav(BIN.B0x0001, false, ModbusPPZ.ADDR.B16);
                VybijKondyVCC();
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.X, MUX5.X, MUX6.X, MUX7.X);

                OdpojSignal();
            }

            /// <summary>
            /// Pulses output 0x0100 on bank B17 for 1 s; the tests call it before the supplies come
            /// on and again during cleanup.
            /// </summary>
            private static void VybijKondyVCC()
            {
                BINNastav(BIN.B0x0100, true, ModbusPPZ.ADDR.B17);
                wait.ms(1000);
                BINNastav(BIN.B0x0100, false, ModbusPPZ.ADDR.B17);
            }

        }
    }
}
