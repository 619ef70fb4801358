/*
 * Drives a board through a fixed sequence of hardware checks using the tester's MUX, DMUX and BIN
 * outputs plus commands over the USB link. Each result goes to the grid through frm.Uloz_do_table,
 * using the given number of decimals. FW_CPU_funkcionalita calibrates the internal temperature,
 * then measures the digital inputs, communication buses, piezo, voltages and currents. Klavesy
 * checks the six buttons, either by robot command or by an operator. Both methods share the outer
 * static usbC1, param, okam and paramKonst. They call NastavKomunikaciHIE again after every reset
 * or rewiring before reading from the device.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using PELMELIO;
using Telves.Comms.Core.Drivers.PelmelioII;
using KeyManager;
using Telves.Comms.Core.Enums;
using Telves.Comms.Core.DataFabric;
using System.ComponentModel.Design.Serialization;
using GenDB;
using ModbusPPZ;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class ultraLite_d_zakladni_NB
        {
            private static byte verDPS = 0;
            private static string cpuType = "EFM32GG11B320F2048";
            public static FormObrazek formObrazek = null;
            private static bool poLaku = false;
            private static bool segmentovyDisplej = false;

            /// <summary>
            /// AT command texts paired with the reply text expected for them (POWER_DOWN with
            /// POWER_DOWN_OK, AT_CPIN with AT_CPIN_OK). OK is the generic reply.
            /// </summary>
            private static string OK = "OK";
            private static string IMEI = "AT+CGSN";
            private static string FW = "AT+CGMR";

            private static string POWER_DOWN = "AT+CPOWD=1";
            private static string POWER_DOWN_OK = "NORMAL POWER DOWN";
            private static string AT_CPIN = "AT+CPIN?";
            private static string AT_CPIN_OK = "+CPIN: READY";

            /// <summary>
            /// The steps run in a fixed order, because later steps rely on the routing and device
            /// state that earlier ones leave behind. Any exception not caught locally ends the
            /// whole sequence, and no later rows get a result.
            /// </summary>
            private static void FW_CPU_funkcionalita()
            {
                // l_wakeUp is the payload of the IB0_TXD_RXD check. l_klav_okTag is the one-byte
                // payload of the keyboard request. l_komRxBytes holds each reply and is reset to
                // empty between checks.
                byte[] l_wakeUp = { 0x00, 0x00, 0xF8, 0x03, 0x00, 0x00, 0x00, 0x01 };
                byte[] l_klav_okTag = { 0x00 };
                byte[] l_komRxBytes = new byte[0];

                // Starts from a reset device with the VCC capacitors discharged (Q8 on X15 held
                // for 1 s).
                OdpojSignal();
                VybijKondyVCC();
                DMUXEnable(ADDR.ADDR_X15, false);
                DMUXEnable(ADDR.ADDR_X16, false);
                // MUX5 input I1 and DMUX position 5 are routed only while Zapni_zdroje(3.58, 3.6)
                // runs. All multiplexers then return to I7.
                MUXNastav(MUX0.I7, MUX1.I7, MUX2.I7, MUX3.I7, MUX4.I7, MUX5.I1, MUX6.I7, MUX7.I7);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ADDR.ADDR_X15);
                Zapni_zdroje(3.58, 3.6);
                MUXNastav(MUX0.I7, MUX1.I7, MUX2.I7, MUX3.I7, MUX4.I7, MUX5.I7, MUX6.I7, MUX7.I7);
                wait.ms(1000);
                BINNastav(BINPIN.Q7, true, ADDR.ADDR_X16);
                //Po uvedení PPZ148 z RESETu trvá úplná inicializace I2C-expanderu 64ms
                wait.ms(100);
                NastavKomunikaciHIE();

                // Kalibrace interní teploty
                MonitorPrint("\r\nStart Kalibrace interni teploty");
                // The tester temperature is sent to the device as a float. It also sets the
                // INT_TEMP limits to ±1.0 around it, with 1 decimal: for example, 23.4 gives 22.4
                // and 24.4. Those limits apply to the readback stored at INT_TEMP_MIN later on.
                double teplota = (float)TeplCti();
                float teplotaInt = (float)teplota;
                Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.WRITE_TEMP_INT, teplotaInt);
                ZapisHodnotu("INT_TEMP_MIN", teplota - 1.0, 1);
                ZapisHodnotu("INT_TEMP_MAX", teplota + 1.0, 1);
                wait.ms(300);

                // Po kalibraci teploty je nutné mikroprocesor resetovat 
                Reset_CPU();
                wait.ms(2000);

                MonitorPrint("\r\nEnd Kalibrace interni teploty");
                NastavKomunikaciHIE();

                // Reset Okamzitych hodnot
                Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.RESET_OKAM);
                param = Pelmelio.ReadParam(usbC1, 1024, paramKonst);  //param
                okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);

                //DI
                string nazev = "DI1_LF";
                double value1 = Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 1);
                double value2 = Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 2);

                // Routes MUX6 I1 with DMUX position 7 and drives Q10 on X15 low. It then switches
                // MUX6 to I0 and waits 3 s so the inputs can accumulate.
                DMUXEnable(ADDR.ADDR_X15, false);
                DMUXEnable(ADDR.ADDR_X16, false);
                MUXNastav(MUX0.I7, MUX1.I7, MUX2.I7, MUX3.I7, MUX4.I7, MUX5.I7, MUX6.I1, MUX7.I7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 7, 0, ADDR.ADDR_X15);
                wait.ms(100);
                BINNastav(BINPIN.Q10, false, ADDR.ADDR_X15);
                MUXNastav(MUX0.I7, MUX1.I7, MUX2.I7, MUX3.I7, MUX4.I7, MUX5.I7, MUX6.I0, MUX7.I7);

                wait.s(3);
                NastavKomunikaciHIE();
                // The values are read twice 500 ms apart, and only the second read is used. LF is
                // the increase over the baseline: for example, baseline 10 and new 14 give 4.
                okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
                wait.ms(500);
                okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
                nazev = "DI1_LF";
                double value1New = Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 1);
                frm.Uloz_do_table(nazev, (value1New - value1).ToString(), 3);
                nazev = "DI2_LF";
                double value2New = Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 2);
                frm.Uloz_do_table(nazev, (value2New - value2).ToString(), 3);

                //disable
                DMUXEnable(ADDR.ADDR_X15, false);
                DMUXEnable(ADDR.ADDR_X16, false);
                MUXNastav(MUX0.I7, MUX1.I7, MUX2.I7, MUX3.I7, MUX4.I7, MUX5.I7, MUX6.I1, MUX7.I7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 7, 0, ADDR.ADDR_X15);
                wait.ms(100);
                BINNastav(BINPIN.Q10, true, ADDR.ADDR_X15);
                MUXNastav(MUX0.I7, MUX1.I7, MUX2.I7, MUX3.I7, MUX4.I7, MUX5.I7, MUX6.I0, MUX7.I7);
                wait.s(3);
                NastavKomunikaciHIE();
                okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
                wait.ms(500);
                okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
                nazev = "DI1_HF";
                double value1HighNew = Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 1) - value1New;
                frm.Uloz_do_table(nazev, (value1HighNew).ToString(), 3);
                nazev = "DI2_HF";
                double value2HighNew = Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 2) - value2New;
                frm.Uloz_do_table(nazev, (value2HighNew).ToString(), 3);

                // Measures through MNastav(Meraky_M2_MZa, 1) and MCti. The one value goes to both
                // DI_GND_MIN and DI_GND_MAX with 0 decimals. value2HighNew is reused as a scratch
                // variable from here on.
                nazev = "DI_GND_MIN";
                DMUXEnable(ADDR.ADDR_X15, false);
                DMUXEnable(ADDR.ADDR_X16, false);
                MUXNastav(MUX0.I7, MUX1.I7, MUX2.I7, MUX3.I5, MUX4.I7, MUX5.I7, MUX6.I2, MUX7.I7);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0, ADDR.ADDR_X15);
                MNastav(MERVST.Meraky_M2_MZa, 1);
                wait.ms(100);
                MCti(out value2HighNew);

                frm.Uloz_do_table(nazev, (value2HighNew).ToString(), 0);
                frm.Uloz_do_table("DI_GND_MAX", (value2HighNew).ToString(), 0);

                /***** Komunikace p?es HIE pot? nastaven? *****/
                NastavKomunikaciHIE();

                //test MD:TxD:ID
                nazev = "IB0_TXD_RXD";
                // Up to 10 attempts, with a 500 ms pause after each empty reply. The row is OK as
                // soon as any reply has bytes.
                for (int i = 0; i < 10; i++)
                {
                    l_komRxBytes = Pelmelio.ProtPelmelio(usbC1, PacketGroup.PrikazyDoFabriky, HESLO_ELG.Uplne, l_wakeUp, 3500);

                    if (l_komRxBytes.Length > 0)
                        break;
                    wait.ms(500);
                }
                frm.Uloz_do_table(nazev, (l_komRxBytes.Length > 0) ? "OK" : "ERR");

                l_komRxBytes = new byte[0];
                //test I2C0
                nazev = "I2C0_TEMP";
                
                // This local bool? named OK hides the static string field OK for the rest of the
                // method. The row is OK only when one of 5 reads returns more than 200 bytes.
                // After an exception the loop waits 500 ms, but a short read retries at once.
                bool ? OK = false;
                for (int i = 0; i < 5; i++)
                {
                    try
                    {
                        OK = false;
                        Pelmelio.ReadEEPROM(usbC1, out l_komRxBytes, 1, 0, 3, 256);

                        if (l_komRxBytes.Length > 200)
                        {
                            OK = true;
                            break;
                        }
                    }
                    catch(Exception e)
                    {
                        wait.ms(500);
                    }
                }
                frm.Uloz_do_table(nazev, OK == true ? "OK" : "ERR");

                l_komRxBytes = new byte[0];
                //test I2C2
                nazev = "I2C2_KLAV";
                l_komRxBytes = Pelmelio.ProtPelmelio(usbC1, PacketGroup.Klavesnice, HESLO_ELG.Uplne, l_klav_okTag, 3500);
                // Needs at least 3 bytes, with bytes 1 and 2 not 0xFF. For example, {0x00, 0xFF,
                // 0x10} gives ERR.
                frm.Uloz_do_table(nazev, (l_komRxBytes.Length > 2 && l_komRxBytes[1] != 0xff && l_komRxBytes[2] != 0xff) ? "OK" : "ERR");

                /***** Konec komunikace p?es HIE *****/

                l_komRxBytes = new byte[0];
                //test piezo
                nazev = "PIEZO_MIN";
                DMUXEnable(ADDR.ADDR_X15, false);
                DMUXEnable(ADDR.ADDR_X16, false);
                // Routes the piezo measurement in Meraky_UpraM2_Hz mode before TEST_PIEZO is sent.
                // The value from CekejNaInterval goes to both PIEZO rows with 2 decimals.
                MUXNastav(MUX0.I7, MUX1.I3, MUX2.I7, MUX3.I7, MUX4.I6, MUX5.I5, MUX6.I2, MUX7.I1);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 5, ADDR.ADDR_X15);
                MNastav(MERVST.Meraky_UpraM2_Hz, 0);
                wait.ms(100);
                Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.TEST_PIEZO);
                CekejNaInterval(nazev, out value2HighNew, 3, 100, 5000, 100);

                frm.Uloz_do_table(nazev, (value2HighNew).ToString(), 2);
                frm.Uloz_do_table("PIEZO_MAX", (value2HighNew).ToString(), 2);

                //napeti
                nazev = "VBATM_P_MIN";
                // The parameters and values are read fresh here. Index 5 of OKAMZITE_HODNOTY_2 is
                // stored as both VBATM rows.
                param = Pelmelio.ReadParam(usbC1, 1024, paramKonst);  //param
                okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
                value2HighNew = Pelmelio.ActualValue(okam, TYP.OKAMZITE_HODNOTY_2, 5);
                frm.Uloz_do_table(nazev, (value2HighNew).ToString(), 2);
                frm.Uloz_do_table("VBATM_P_MAX", (value2HighNew).ToString(), 2);

                nazev = "INT_TEMP_MIN";
                NastavKomunikaciHIE();
                // A failed readback records 0.0 instead of aborting, so the current checks below
                // still run.
                try
                {
                    okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
                    value2HighNew = Pelmelio.ActualValue(okam, TYP.OKAMZITE_HODNOTY_2, 3);
                }
                catch (Exception ex)
                {
                    value2HighNew = 0.0;
                }
                frm.Uloz_do_table(nazev, (value2HighNew).ToString(), 1);
                frm.Uloz_do_table("INT_TEMP_MAX", (value2HighNew).ToString(), 1);

                //proud za??zen?

                //Ochrana baterie zru?ena
                nazev = "BAT_IAVG_MIN";
                // With all multiplexers at I7, Q0 on X15 is driven low, followed by a 30 s
                // settling wait before the average-current measurement.
                DMUXEnable(ADDR.ADDR_X15, false);
                DMUXEnable(ADDR.ADDR_X16, false);
                MUXNastav(MUX0.I7, MUX1.I7, MUX2.I7, MUX3.I7, MUX4.I7, MUX5.I7, MUX6.I7, MUX7.I7);
                BINNastav(BINPIN.Q0, false, ADDR.ADDR_X15);
                wait.s(30);

                DMUXEnable(ADDR.ADDR_X15, false);
                DMUXEnable(ADDR.ADDR_X16, false);
                MUXNastav(MUX0.I7, MUX1.I7, MUX2.I7, MUX3.I3, MUX4.I7, MUX5.I0, MUX6.I2, MUX7.I7);
                DMUXNastav(0, 0, 0, 1, 0, 6, 0, 0);

                MNastav(MERVST.Meraky_UpraM2_Hz, 0);
                wait.ms(100);
                // CekejNaInterval is called with (0, 0.1, 100, 7000) on the first routing. After
                // rerouting, a CtiPrumer(100, 300) average is taken and scaled by -0.00008. For
                // example, -12500 gives 1.0.
                CekejNaInterval(out value2HighNew, 0, 0.1, 100, 7000);
                MUXNastav(MUX0.I3, MUX1.I7, MUX2.I7, MUX3.I7, MUX4.I7, MUX5.I0, MUX6.I2, MUX7.I7);
                DMUXNastav(2, 0, 0, 0, 0, 6, 0, 0);
                wait.ms(200);
                CtiPrumer(out value2HighNew, 100, 300);
                value2HighNew = -0.00008 * value2HighNew;
                frm.Uloz_do_table(nazev, (value2HighNew).ToString(), 0);
                frm.Uloz_do_table("BAT_IAVG_MAX", (value2HighNew).ToString(), 0);

                // ?pln? klidov? proud za??zen? 
                nazev = "BAT_IKL_MIN";
                // The processor is put to sleep over HIE before rewiring. This quiescent reading
                // is averaged with CtiPrumer(100, 500) and, unlike BAT_IAVG, is stored without
                // scaling.
                NastavKomunikaciHIE();
                UspiProcesor(usbC1);
                DMUXEnable(ADDR.ADDR_X15, false);
                DMUXEnable(ADDR.ADDR_X16, false);
                MUXNastav(MUX0.I7, MUX1.I7, MUX2.I7, MUX3.I7, MUX4.I7, MUX5.I7, MUX6.I7, MUX7.I7);
                MNastav(MERVST.Meraky_UpraM3_Hz, 0);
                wait.ms(100);
                BINNastav(BINPIN.Q3, true, ADDR.ADDR_X15);
                wait.ms(100);
                BINNastav(BINPIN.Q4, false, ADDR.ADDR_X15);
                ZNastav(3.6, 0);
                wait.ms(200);
                CekejNaInterval(nazev, out value2HighNew, 3, 100, 15000, 3000);
                CtiPrumer(out value2HighNew, 100, 500);
                frm.Uloz_do_table(nazev, (value2HighNew).ToString(), 0);
                frm.Uloz_do_table("BAT_IKL_MAX", (value2HighNew).ToString(), 0);

                // Ends by calling OdpojSignal, as it does at the start.
                OdpojSignal();
            }
            /// <summary>
            /// Pulses Q8 on X15 for 1 s. VybijKondyModem does the same on X16.
            /// </summary>
            private static void VybijKondyVCC()
            {
                BINNastav(BINPIN.Q8, true, ADDR.ADDR_X15);
                wait.ms(1000);
                BINNastav(BINPIN.Q8, false, ADDR.ADDR_X15);
            }
            private static void VybijKondyModem()
            {
                BINNastav(BINPIN.Q8, true, ADDR.ADDR_X16);
                wait.ms(1000);
                BINNastav(BINPIN.Q8, false, ADDR.ADDR_X16);
            }
            private static void Klavesy()
            {
                OdpojSignal();
                VybijKondyVCC();
                Zapni_zdroje(3.6, 0);
                wait.ms(1000);
                // The button table fixes the test order S1, S4, S3, S6, S5, S2. Each expected code
                // is a single bit (1, 2, 4, 8, 16, 32), and it is compared with the first reply
                // byte for exact equality. Two keys held at once therefore never match.
                NastavKomunikaciHIE();

                (string parametr, string Popis, int Keyboard, string img, NetVyrobaServerCommands cmd)[] dataKlaves = new (string parametr, string Popis, int Keyboard, string img, NetVyrobaServerCommands cmd)[]
                {
                    ("S1","enter",1, "Elcor3_Klav1.png", NetVyrobaServerCommands.ButtonTest_S1),
                    ("S4","nahoru",8, "Elcor3_Klav4.png", NetVyrobaServerCommands.ButtonTest_S4),
                    ("S3","vpravo",16, "Elcor3_Klav3.png", NetVyrobaServerCommands.ButtonTest_S3),
                    ("S6","dolu",32, "Elcor3_Klav6.png", NetVyrobaServerCommands.ButtonTest_S6),
                    ("S5","vlevo",4, "Elcor3_Klav5.png", NetVyrobaServerCommands.ButtonTest_S5),
                    ("S2","ESC",2, "Elcor3_Klav2.png", NetVyrobaServerCommands.ButtonTest_S2)
                };

                var tmpRes = string.Empty;
                byte[] r_data = new byte[0];

                var tmpObr = "Elcor3_Klav1_6.png";
                // The voice prompt plays only in operator mode. The device is reset once before
                // the loop, not before each key.
                if (!frm.RobotMode) DB.Zahraj(DB.TypHlasky.Testujte_tlacitko);
                Pelmelio.ResetToshiba(usbC1);

                for (int i = 0; i < dataKlaves.Length; i++)
                {
                    // Buttons with no row in the grid are skipped.
                    if (!IsExist(dataKlaves[i].parametr))
                    {
                        continue;
                    }

                    frm.Blikej_gridem(dataKlaves[i].parametr);

                    if (frm.RobotMode)
                    {
                        // Robot mode: up to maxPokusu presses. Every press after the first is
                        // preceded by a date-time read to wake the CPU, whose errors are ignored,
                        // and a 300 ms wait.
                        tmpRes = "ERR";

                        for (int retry = 0; retry < maxPokusu; retry++)
                        {
                            if (retry > 0)
                            {
                                // Před dalším pokusem probuď CPU
                                MonitorPrint("\r\nROBOT wake: probouzim CPU pred dalsim pokusem...");
                                try { DATETIMEFabric datCas; Pelmelio.ReadDatCas(usbC1, out datCas); } catch { }
                                wait.ms(300);
                            }

                            MonitorPrint("\r\nROBOT Testuji tlačítko: " + dataKlaves[i].parametr + " (" + dataKlaves[i].Popis + ") - pokus " + (retry + 1).ToString("0") + "...");

                            NetVyrobaServerRespose robotResponse_tmp = frm.SendRobotCommand(dataKlaves[i].cmd);
                            if (!robotResponse_tmp.Success)
                            {
                                MonitorPrint("\r\nROBOT Chyba: " + robotResponse_tmp.ErrorMessage);
                                DB.Zahraj(DB.TypHlasky.Nespravne);
                                break;
                            }

                            MonitorPrint("\r\nROBOT stisk " + dataKlaves[i].parametr + " potvrzen, čtu odezvu CPU...");
                            wait.ms(300);

                            frm.DotazStopTest();
                            try
                            {
                                r_data = Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.READ_IO_KLAV);
                            }
                            catch
                            {
                                // A failed keyboard read counts as no match, and the next attempt
                                // follows.
                                r_data = null;
                            }

                            if (r_data != null)
                            {
                                MonitorPrint("\r\n0x" + r_data[0].ToString("X2"));

                                if (r_data[0] == dataKlaves[i].Keyboard)
                                {
                                    tmpRes = "OK";
                                    DB.Zahraj(DB.TypHlasky.Hotovo);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Operator mode: the image cycles between the all-buttons picture and the
                        // target button, and the keyboard is read about every 300 ms for up to
                        // maxPokusu attempts. tmpRes returns to ERR at the start of each attempt,
                        // so only a match on that same attempt counts.
                        frm.pictureBoxVysledek.Visible = true;
                        frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Testujte_tlacitko);

                        MonitorPrint("\r\nČekám na klávesu " + dataKlaves[i].parametr + ", MaxPokusu = (" + maxPokusu.ToString() + ")");
                        for (int j = 0; j < maxPokusu; j++)
                        {
                            {
                                frm.DotazStopTest();
                                frm.CyklujImage(tmpObr, dataKlaves[i].img);
                                wait.ms(300);
                                try
                                {
                                    r_data = Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.READ_IO_KLAV);
                                }
                                catch
                                {
                                    r_data = null;
                                }
                                tmpRes = "ERR";
                                if (r_data != null)
                                {
                                    MonitorPrint("\r\n0x" + r_data[0].ToString("X2"));

                                    if (r_data[0] == dataKlaves[i].Keyboard)
                                    {
                                        tmpRes = "OK";
                                        DB.Zahraj(DB.TypHlasky.Hotovo);
                                        break;
                                    }
                                }
                                MonitorPrint(" (" + (j + 1).ToString("0") + ")");
                            }
                        }
                    }
                    if (tmpRes.Equals("ERR")) DB.Zahraj(DB.TypHlasky.Nespravne);
                    frm.Uloz_do_table(dataKlaves[i].parametr, tmpRes);
                }

                // Hides the result picture after the last button and resets the device through
                // OdpojSignal.
                frm.pictureBoxVysledek.Visible = false;
                OdpojSignal();
            }
        }
    }
}
