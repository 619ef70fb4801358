/*
 * Tests the board through the fixture. Each routine disconnects the signals, discharges the
 * capacitors and powers the board. It then sets binary pins and MUX/DMUX routing on the two PPZ309
 * boards (0x2 and 0x4), measures or queries the board over usbC0/usbC1, and writes every result
 * into the grid table. Shared static state steers the flow: verDPS lets the display tests run or
 * skip, segmentovyDisplejVelky picks the picture, and formObrazek keeps the last operator dialog.
 * Each routine ends with OdpojSignal.
 */
using System;
using System.Windows.Forms;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;
using static Testovani.Testy.TEST;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcor3_d_zakladni
        {
            private static readonly uint baudeSpeed = 115200;
            private static FormTestObrazek formTestObrazek = new FormTestObrazek();
            /// <summary>
            /// Board revision as a number. Both display tests return without writing any row while
            /// it is below 5, so with its initial 0 they are skipped.
            /// </summary>
            private static byte verDPS = 0;
            /// <summary>
            /// Holds the most recent picture dialog. Each display test replaces it and reads its
            /// stav once ShowDialog returns.
            /// </summary>
            public static FormObrazek formObrazek = null;

            private static string cpuType = "EFM32GG280F1024";
            private static uint adrPROG_PARAM = 0xF6000;
            private static string cpuType2 = "EFM32GG11B320F2048";
            private static uint adrPROG_PARAM2 = 0x1F6000;
            private static bool segmentovyDisplej = false;
            /// <summary>
            /// Chooses the picture TEST_DISPLEJ_S shows: true selects the _USA image and false
            /// selects the plain one.
            /// </summary>
            private static bool segmentovyDisplejVelky = false;

            /// <summary>
            /// Covers a whole group of rows in one pass: piezo level, two I2C checks, both internal
            /// bus channels, COM1 and COM2 replies, and the final battery current. Each row gets
            /// OK, ERR or a reading. Only the piezo step retries with a device restart.
            /// </summary>
            private static void PIEZO_MIN()
            {
                string par = "PIEZO_MIN";
                PELMELIO.HESLO_ELG heo = PELMELIO.HESLO_ELG.Uplne;
                double v;
                bool stav = false;
                OdpojSignal();
                VybijKondy();

                Zapni_zdroje(3.6, 3.0);
                wait.ms(500);
                BINNastav(Tester.BINPIN.ELCOR3_D_ZAKL_PIEZO_RES, true, ModbusPPZ.ADDR.PPZ309_0x4);
                BINNastav(Tester.BINPIN.ELCOR3_D_ZAKL_PIEZO_ON_OFF, true, ModbusPPZ.ADDR.PPZ309_0x4);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x2, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x4, false);

                MUXNastav(Tester.MUX0.ELCOR3_D_ZAKL_PIEZO_A_GND, Tester.MUX1.EIEZO_MIN, Tester.MUX2.NIC, Tester.MUX3.ELCOR3_D_ZAKL_PIEZO_A_GND, Tester.MUX4.EIEZO_MAX, Tester.MUX5.NIC, Tester.MUX6.ELCOR3_KLAV_ZOUT_PIEZO, Tester.MUX7.NIC);
                DMUXNastav(Tester.DMUX0_0.NIC, Tester.DMUX0_1.NIC, Tester.DMUX1_0.NIC, Tester.DMUX1_1.ELCOR3_D_ZAKL_PIEZO_PROPOJKA, Tester.DMUX2_0.NIC, Tester.DMUX2_1.NIC, Tester.DMUX3_0.NIC, Tester.DMUX3_1.NIC, ModbusPPZ.ADDR.PPZ309_0x2);
                BINNastav(Tester.BINPIN.ELCOR3_D_ZAKL_PIEZO_V_OUT, true, ModbusPPZ.ADDR.PPZ309_0x2);	// Vstup piezo na voutPIEZO
                // Up to three attempts. A failed attempt restarts the device and measures again.
                // After a third failure the device is still restarted, and the last reading stays
                // in both rows.
                for (int i = 0; i < 3; i++)
                {
                    tester.TStart();
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.TONE_V_START);
                    wait.ms(100);
                    v = tester.TCti();
                    frm.Uloz_do_table(par, v.ToString());
                    frm.Uloz_do_table("PIEZO_MAX", v.ToString());                                
                    // stav starts from the PIEZO_MIN check and is ANDed with the PIEZO_MAX check,
                    // so the loop breaks only when both pass for the same reading.
                    stav = Namereno(par, v);
                    stav &= Namereno("PIEZO_MAX", v);    
                    
                    if (stav)
                    { break; }
                    Restart_device();
                }
                
           
                par = "I2C_SDA/SCL_0";
                byte[] pole = new byte[1];
                // Sends a one-byte zero payload with timeout 3500 and pokusy 3. The reply counts
                // as OK only when bytes 1 and 2 are both other than 0xFF.
                byte[] Data = PELMELIO.Pelmelio.ProtPelmelio(usbC0, PacketGroup.GetI2cMode_147, heo, Data: pole, timeout: 3500, pokusy: 3);
                // A reply shorter than three bytes is recorded as ERR.
                frm.Uloz_do_table(par, Data.Length >= 3 && !(Data[1] == 0xFF || Data[2] == 0xFF) ? "OK" : "ERR");

                par = "I2C_SDA/SCL_1";
                // This reports OK only when the first reply byte equals 1. An empty reply is
                // recorded as ERR.
                byte[] data = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.GET_I2C_STATE);
                frm.Uloz_do_table(par, data.Length > 0 && data[0].Equals((byte)(1)) ? "OK" : "ERR");

                par = "TXD/RXD_IB0";
                byte[] test_IntBus0 = { };
                byte[] test_IntBus1 = { };
                // The two requests are identical except for their second byte.
                byte[] zadostTestIB0 = { 0x00, 0x00, 0xF8, 0x03, 0x00, 0x00, 0x00, 0x01 };
                byte[] zadostTestIB1 = { 0x00, 0x01, 0xF8, 0x03, 0x00, 0x00, 0x00, 0x01 };


                // SET_OPER_STATE goes out before the internal bus requests and again before COM1,
                // but not before COM2.
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.SET_OPER_STATE);
                // An empty reply counts as no answer. Up to 10 requests are sent, with 500 ms
                // after each empty one, and ERR is written only if all of them come back empty.
                for (int i = 0; i < 10; i++)
                {
                    test_IntBus0 = PELMELIO.Pelmelio.ProtPelmelio(usbC0, PacketGroup.ReadRaw_142, heo, zadostTestIB0, 3500, 3);
                    if (test_IntBus0.Length != 0) { break; }
                    wait.ms(500);
                }
                frm.Uloz_do_table(par, (test_IntBus0.Length != 0) ? "OK" : "ERR");

                par = "TXD/RXD_IB1";
                // Channel 1 gets five attempts, against ten for channel 0.
                for (int i = 0; i < 5; i++)
                {
                    test_IntBus1 = PELMELIO.Pelmelio.ProtPelmelio(usbC0, PacketGroup.ReadRaw_142, heo, zadostTestIB1, 3500, 3);
                    if (test_IntBus1.Length != 0) { break; }
                    wait.ms(500);
                }
                frm.Uloz_do_table(par, (test_IntBus1.Length != 0) ? "OK" : "ERR");


                par = "TXD/RXD_COM1";
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.SET_OPER_STATE);
                NastavKomunikaciCOM1();
                // Success is judged only by the call returning without an exception. The reply
                // bytes are discarded, and any exception type gives ERR.
                try
                {
                    PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.GetAddress_004, heo, timeout: 2000, pokusy: 3); //cti adresu tridy
                    frm.Uloz_do_table(par, "OK");
                }
                catch (Exception) { frm.Uloz_do_table(par, "ERR"); }

                par = "TXD/RXD_COM2";
                // COM2 is tried on the same usbC1 handle after NastavKomunikaciCOM2.
                NastavKomunikaciCOM2();
                try
                {
                    PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.GetAddress_004, heo, timeout: 2000, pokusy: 3); //cti adresu tridy
                    frm.Uloz_do_table(par, "OK");
                }
                catch (Exception) { frm.Uloz_do_table(par, "ERR"); }



                par = "IKL_BAT_MIN";
                // NastavKomunikaciHIE and then UspiProcesor on usbC0 run before any current is
                // measured, so the reading is taken in the state they leave the board in.
                NastavKomunikaciHIE();
                UspiProcesor(usbC0);
                // The ON/OFF and RES pins were set on the 0x4 board above and are handled here on
                // the same board. Only ELCOR3_D_ZAKL_PIEZO_V_OUT was set on 0x2.
                BINNastav(Tester.BINPIN.ELCOR3_D_ZAKL_PIEZO_V_OUT, false, ModbusPPZ.ADDR.PPZ309_0x2);
                BINNastav(Tester.BINPIN.ELCOR3_D_ZAKL_PIEZO_ON_OFF, false, ModbusPPZ.ADDR.PPZ309_0x4);
                BINNastav(Tester.BINPIN.ELCOR3_D_ZAKL_PIEZO_RES, true, ModbusPPZ.ADDR.PPZ309_0x4);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x2, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x4, false);

                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.NIC);
                MNastav(Tester.MERVST.MERVST_15mA, 0);
                wait.ms(100);
                // CekejNaInterval fills v, but CtiPrumer overwrites it straight away. Only the
                // CtiPrumer value is stored, and the same number goes into both the MIN and MAX
                // rows.
                CekejNaInterval(par, out v, 3, 100, 6000, 3000);
                CtiPrumer(out v, 100, 500);
                frm.Uloz_do_table(par, v.ToString());
                frm.Uloz_do_table("IKL_BAT_MAX", v.ToString());

                OdpojSignal();

            }
            private static void TEST_DISPLEJ_G()
            {
                string par = "TEST_DISPLEJ_G";
                // Returns before touching the fixture, so none of this routine's rows are written
                // for older boards.
                if (verDPS < 5) return;
                OdpojSignal();
                VybijKondy();
                Zapni_zdroje(3.6, 0.0);

                // S4 stays false through the picture check and the average current. It is set true
                // only for the I_BAT_LO measurement.
                BINNastav(Tester.BINPIN.ELCOR3_KLAV_S4, false, ModbusPPZ.ADDR.PPZ309_0x4);
                wait.ms(12000);
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.KONTROLA_LCD_ZACINA);
                // The operator compares the board with the picture in a modal dialog. A rejection
                // throws before any row is written, including TEST_DISPLEJ_G itself, and the
                // current rows are never measured.
                formObrazek = new FormObrazek("Elcor3 displej, Test Modulu",Application.StartupPath + @"\Images\elcor3_d_zakladni_displej_g.png");
                formObrazek.ShowDialog();
                if (!formObrazek.stav) throw new Exception("Chyba displeje");
                frm.Uloz_do_table(par, "OK");

                par = "I_BAT_AVG_G_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x2, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x4, false);
                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.NIC);
                MNastav(Tester.MERVST.MERVST_15mA, 0);
                double v;
                // The out value from the wait is replaced by CtiPrumer after a further 100 ms. The
                // third Uloz_do_table argument here is 1, against 2 or 3 in other rows.
                CekejNaInterval(par, out v, 3, 100, 10000);
                wait.ms(100);
                CtiPrumer(out v, 100, 1000);
                frm.Uloz_do_table(par, v.ToString(), 1);
                frm.Uloz_do_table("I_BAT_AVG_G_MAX", v.ToString(), 1);

                par = "I_BAT_LO_G_MIN";
                BINNastav(Tester.BINPIN.ELCOR3_KLAV_S4, true, ModbusPPZ.ADDR.PPZ309_0x4);
                // After S4 goes true the wait may run up to 25000. The stored value comes from
                // CtiMin rather than CtiPrumer as in the other rows.
                CekejNaInterval(par, out v, 3, 100, 25000, 500);
                CtiMin(out v, 100, 5000);
                frm.Uloz_do_table(par, v.ToString());
                frm.Uloz_do_table("I_BAT_LO_G_MAX", v.ToString());

                OdpojSignal();

            }

            /// <summary>
            /// Measures four row pairs on one power-up: U_ZALB30, I_ZALB30, IZ_ZALB30 and
            /// U_VCC_ZB30. Each step writes one reading to both its MIN and MAX rows. The board
            /// gets 3 s after Zapni_zdroje before ZNastav(3.3, 0.0) is applied.
            /// </summary>
            private static void U_ZALB30_MIN()
            {
                string par = "U_ZALB30_MIN";
                OdpojSignal();
                VybijKondy();
                Zapni_zdroje(3.6, 0.0);
                wait.ms(3000);
                ZNastav(3.3, 0.0);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x2, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x4, false);

                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.ELCOR3_D_ZAKL_U_SP_ZZB30OUT, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.ELCOR3_KLAV_ZOUT_PIEZO, Tester.MUX7.NIC);
                DMUXNastav(Tester.DMUX0_0.NIC, Tester.DMUX0_1.NIC, Tester.DMUX1_0.NIC, Tester.DMUX1_1.NIC, Tester.DMUX2_0.NIC, Tester.DMUX2_1.NIC, Tester.DMUX3_0.NIC, Tester.DMUX3_1.NIC, ModbusPPZ.ADDR.PPZ309_0x2);
                // Routing is given 100 ms before the meter range is set, and another 100 ms after,
                // so the first reading sees both settled.
                wait.ms(100);
                MNastav(Tester.MERVST.MERVST_11mA, 0);
                wait.ms(100);
                double v;
                CekejNaInterval(par, out v, 3, 100, 5000);
                CtiPrumer(out v, 100, 300);
                frm.Uloz_do_table(par, v.ToString(), 2);
                frm.Uloz_do_table("U_ZALB30_MAX", v.ToString(), 2);

                

                par = "I_ZALB30_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x2, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x4, false);
                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.EIVV30OUT, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.ELCOR3_D_ZAKL_ZALB30_EN);
                DMUXNastav(Tester.DMUX0_0.NIC, Tester.DMUX0_1.NIC, Tester.DMUX1_0.ELCOR3_D_ZAKL_I_VV30OUT1, Tester.DMUX1_1.NIC, Tester.DMUX2_0.NIC, Tester.DMUX2_1.NIC, Tester.DMUX3_0.NIC, Tester.DMUX3_1.ELCOR3_KLAV_ZALB30_INV, ModbusPPZ.ADDR.PPZ309_0x2);
                wait.ms(100);
                // MERVST_0Ohm replaces the 11mA setting used for the voltage rows. The MUX7 and
                // DMUX3_1 lines are added for this step.
                MNastav(Tester.MERVST.MERVST_0Ohm, 0);
                wait.ms(100);
                CekejNaInterval(par, out v, 3, 100, 4000);
                CtiPrumer(out v, 100, 300);
                frm.Uloz_do_table(par, v.ToString(), 2);
                frm.Uloz_do_table("I_ZALB30_MAX", v.ToString(), 2);
                

                par = "IZ_ZALB30_MIN";
                // Only the ZALB30_EN pin changes from the current step. Routing and meter setting
                // carry over, and 2 s pass before waiting for an in-range value.
                BINNastav(Tester.BINPIN.ELCOR3_D_ZAKL_ZALB30_EN, false, ModbusPPZ.ADDR.PPZ309_0x2);
                wait.ms(2000);
                CekejNaInterval(par, out v, 3, 100, 7000, 1000);
                CtiPrumer(out v, 100, 1000);
                frm.Uloz_do_table(par, v.ToString(), 1);
                frm.Uloz_do_table("IZ_ZALB30_MAX", v.ToString(), 1);

              

                par = "U_VCC_ZB30_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x2, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x4, false);

                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.ELCOR3_D_ZAKL_U2_OUT, Tester.MUX6.ELCOR3_KLAV_ZOUT_PIEZO, Tester.MUX7.NIC);
                DMUXNastav(Tester.DMUX0_0.NIC, Tester.DMUX0_1.NIC, Tester.DMUX1_0.NIC, Tester.DMUX1_1.NIC, Tester.DMUX2_0.NIC, Tester.DMUX2_1.ELCOR3_D_ZAKL_ZALB30_OUT, Tester.DMUX3_0.NIC, Tester.DMUX3_1.NIC, ModbusPPZ.ADDR.PPZ309_0x2);
                wait.ms(100);
                MNastav(Tester.MERVST.MERVST_11mA, 0);
                wait.ms(500);
                CekejNaInterval(par, out v, 3, 100, 3000, 100);
                CtiPrumer(out v, 100, 300);
                frm.Uloz_do_table(par, v.ToString(), 2);
                frm.Uloz_do_table("U_VCC_ZB30_MAX", v.ToString(), 2);

                // Parks the fixture: MUX7 goes to THET_MON, the DMUX lines on board 0x4 are
                // cleared, ZALB30_EN is false and the capacitors are discharged. A final MUX6/MUX7
                // pair is set before OdpojSignal.
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x2, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x4, false);
                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.ELCOR3_D_ZAKL_THET_MON);
                DMUXNastav(Tester.DMUX0_0.NIC, Tester.DMUX0_1.NIC, Tester.DMUX1_0.NIC, Tester.DMUX1_1.NIC, Tester.DMUX2_0.NIC, Tester.DMUX2_1.NIC, Tester.DMUX3_0.NIC, Tester.DMUX3_1.NIC, ModbusPPZ.ADDR.PPZ309_0x4);
                BINNastav(Tester.BINPIN.ELCOR3_D_ZAKL_ZALB30_EN, false, ModbusPPZ.ADDR.PPZ309_0x2);
                VybijKondy();

                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.ELCOR3_KLAV_ZOUT_PIEZO, Tester.MUX7.TRANS_DCDC_PROPOJKA);
                OdpojSignal();
            }



            /// <summary>
            /// Follows the same flow as TEST_DISPLEJ_G, with a 7 s wait instead of 12 s, a picture
            /// chosen by segmentovyDisplejVelky and a 20000 window for the low current.
            /// </summary>
            private static void TEST_DISPLEJ_S()
            {
                string par = "TEST_DISPLEJ_S";
                if (verDPS < 5) return;
                OdpojSignal();
                VybijKondy();
                Zapni_zdroje(3.6, 0.0);

                BINNastav(Tester.BINPIN.ELCOR3_KLAV_S4, false, ModbusPPZ.ADDR.PPZ309_0x4);
                wait.ms(7000);
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.KONTROLA_LCD_ZACINA);
                formObrazek = new FormObrazek("Elcor3 displej, Test Modulu", Application.StartupPath + @"\Images\"+
                    (segmentovyDisplejVelky?"elcor3_d_zakladni_displej_s_USA.png": "elcor3_d_zakladni_displej_s.png"));
                formObrazek.ShowDialog();
                if (!formObrazek.stav) throw new Exception("Chyba displeje");
                frm.Uloz_do_table(par, "OK");

                par = "I_BAT_AVG_S_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x2, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x4, false);
                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.NIC);
                MNastav(Tester.MERVST.MERVST_15mA, 0);
                double v;
                CekejNaInterval(par, out v, 3, 100, 10000);
                wait.ms(100);
                CtiPrumer(out v, 100, 1000);
                frm.Uloz_do_table(par, v.ToString(), 1);
                frm.Uloz_do_table("I_BAT_AVG_S_MAX", v.ToString(), 1);

                par = "I_BAT_LO_S_MIN";
                BINNastav(Tester.BINPIN.ELCOR3_KLAV_S4, true, ModbusPPZ.ADDR.PPZ309_0x4);
                CekejNaInterval(par, out v, 3, 100, 20000, 500);
                CtiMin(out v, 100, 5000);
                frm.Uloz_do_table(par, v.ToString());
                frm.Uloz_do_table("I_BAT_LO_S_MAX", v.ToString());

                OdpojSignal();

            }
            /// <summary>
            /// Follows the same four steps as U_ZALB30_MIN for the ZALB36 rows. It differs in the
            /// MUX2 and DMUX1_0 lines of the voltage and current steps and in switching ZALB36_EN.
            /// The VCC and parking steps route the same lines as in U_ZALB30_MIN.
            /// </summary>
            private static void U_ZALB36_MIN()
            {
                string par = "U_ZALB36_MIN";
                OdpojSignal();
                VybijKondy();
                Zapni_zdroje(3.6, 0.0);
                wait.ms(3000);
                ZNastav(3.3, 0.0);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x2, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x4, false);

                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.ELCOR3_D_ZAKL_U_SP_ZZB36OUT, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.ELCOR3_KLAV_ZOUT_PIEZO, Tester.MUX7.NIC);
                DMUXNastav(Tester.DMUX0_0.NIC, Tester.DMUX0_1.NIC, Tester.DMUX1_0.ELCOR3_D_ZAKL_U_ZZB36OUT1, Tester.DMUX1_1.NIC, Tester.DMUX2_0.NIC, Tester.DMUX2_1.NIC, Tester.DMUX3_0.NIC, Tester.DMUX3_1.NIC, ModbusPPZ.ADDR.PPZ309_0x2);
                wait.ms(100);
                MNastav(Tester.MERVST.MERVST_11mA, 0);
                wait.ms(100);
                double v;
                CekejNaInterval(par, out v, 3, 100, 5000);
                CtiPrumer(out v, 100, 300);
                frm.Uloz_do_table(par, v.ToString(), 2);
                frm.Uloz_do_table("U_ZALB36_MAX", v.ToString(), 2);



                par = "I_ZALB36_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x2, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x4, false);
                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.ELCOR3_D_ZAKL_I_ZZB36OUT, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.ELCOR3_D_ZAKL_ZALB36_EN);
                DMUXNastav(Tester.DMUX0_0.NIC, Tester.DMUX0_1.NIC, Tester.DMUX1_0.ELCOR3_D_ZAKL_I_ZZB36OUT1, Tester.DMUX1_1.NIC, Tester.DMUX2_0.NIC, Tester.DMUX2_1.NIC, Tester.DMUX3_0.NIC, Tester.DMUX3_1.ELCOR3_KLAV_ZALB30_INV, ModbusPPZ.ADDR.PPZ309_0x2);
                wait.ms(100);
                MNastav(Tester.MERVST.MERVST_0Ohm, 0);
                wait.ms(100);
                CekejNaInterval(par, out v, 3, 100, 4000);
                CtiPrumer(out v, 100, 300);
                frm.Uloz_do_table(par, v.ToString(), 2);
                frm.Uloz_do_table("I_ZALB36_MAX", v.ToString(), 2);


                par = "IZ_ZALB36_MIN";
                // As in the 30 routine, the current step's routing and meter range are kept, and
                // only the enable pin changes before the 2 s pause.
                BINNastav(Tester.BINPIN.ELCOR3_D_ZAKL_ZALB36_EN, false, ModbusPPZ.ADDR.PPZ309_0x2);
                wait.ms(2000);
                CekejNaInterval(par, out v, 3, 100, 7000, 1000);
                CtiPrumer(out v, 100, 1000);
                frm.Uloz_do_table(par, v.ToString(), 1);
                frm.Uloz_do_table("IZ_ZALB36_MAX", v.ToString(), 1);



                par = "U_VCC_ZB36_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x2, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x4, false);

                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.ELCOR3_D_ZAKL_U2_OUT, Tester.MUX6.ELCOR3_KLAV_ZOUT_PIEZO, Tester.MUX7.NIC);
                DMUXNastav(Tester.DMUX0_0.NIC, Tester.DMUX0_1.NIC, Tester.DMUX1_0.NIC, Tester.DMUX1_1.NIC, Tester.DMUX2_0.NIC, Tester.DMUX2_1.ELCOR3_D_ZAKL_ZALB30_OUT, Tester.DMUX3_0.NIC, Tester.DMUX3_1.NIC, ModbusPPZ.ADDR.PPZ309_0x2);
                wait.ms(100);
                MNastav(Tester.MERVST.MERVST_11mA, 0);
                wait.ms(500);
                CekejNaInterval(par, out v, 3, 100, 3000, 100);
                CtiPrumer(out v, 100, 300);
                frm.Uloz_do_table(par, v.ToString(), 2);
                frm.Uloz_do_table("U_VCC_ZB36_MAX", v.ToString(), 2);

                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x2, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x4, false);
                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.ELCOR3_D_ZAKL_THET_MON);
                DMUXNastav(Tester.DMUX0_0.NIC, Tester.DMUX0_1.NIC, Tester.DMUX1_0.NIC, Tester.DMUX1_1.NIC, Tester.DMUX2_0.NIC, Tester.DMUX2_1.NIC, Tester.DMUX3_0.NIC, Tester.DMUX3_1.NIC, ModbusPPZ.ADDR.PPZ309_0x4);
                BINNastav(Tester.BINPIN.ELCOR3_D_ZAKL_ZALB36_EN, false, ModbusPPZ.ADDR.PPZ309_0x2);
                VybijKondy();

                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.ELCOR3_KLAV_ZOUT_PIEZO, Tester.MUX7.TRANS_DCDC_PROPOJKA);
                OdpojSignal();
            }

        }
    }
}
