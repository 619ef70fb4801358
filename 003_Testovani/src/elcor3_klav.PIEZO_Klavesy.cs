/*
 * Tests for a keyboard module. The routines power the module at 3.6 V through the tester, read its
 * firmware version and current, and measure piezo and button voltages. They also walk the operator
 * through pressing each key while polling the module for the pressed-key code. I2C addresses and
 * register numbers come from regI2C, and results go into the form's table through
 * frm.Uloz_do_table.
 */
using System;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_klav
        {
            /// <summary>
            /// Constant I2C addresses, register numbers and power-mode values used by the routines
            /// below.
            /// </summary>
            private struct regI2C
            {
                public const byte AdrModul = 0x40;      //Modul
                public const byte AdrModulInfo = 0x90;  //Modul_INFO v EEPROM

                public const byte I2CRead = 0x01;         //jen pro read flag

                //Registry Modulu
                public const byte read_sensor = 0x00; //1 BYTE
                public const byte power_mode = 0x05; //1 BYTE | 1 - LOW | 0 - HIGH
                public const byte system_info = 0x77; //7 BYTE
                public const byte module_info = 0x33; //6 BYTE
                public const byte bslpwd = 0x55; //0 BYTE - RESET
                public const byte bootstrap_loader = 0x80; //0 BYTE - BSL

                public const byte high_power = 0x00;
                public const byte low_power = 0x01;
            }

            private static void VER_FW()
            {
                string parametr = "VER_FW";
                double hodnota = 0;
                byte[] pin = new byte[7];

                //MUX nastaveni

                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0I0, Tester.MUX3.MUX0I0, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0I1, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);

                BINNastav(32);

                MNastav(Tester.MERVST.MComparator, 0);
                ZNastav(3.6, 0);
                wait.ms(1000);

                // Modul.Read System info
                CteniI2C(regI2C.AdrModulInfo, regI2C.system_info, ref pin, pin.Length, 4);
                // The version is built from two bytes of the 7-byte reply: pin[3] gives the whole
                // part and pin[2] / 100.0 the fraction. For example, pin[3] = 2 and pin[2] = 15
                // give 2.15.
                hodnota = pin[3] + pin[2] / 100.0;
                frm.Uloz_do_table("VER_FW", hodnota.ToString(), 3);

                parametr = "I_PROV_MIN";

                //Modul.power_mode = 0
                ZapisI2C(regI2C.AdrModul, regI2C.power_mode, new byte[] { regI2C.high_power }, 4);
                // The module is put into high power mode, and this one-second pause follows before
                // the averaged current reading.
                wait.ms(1000);

                CtiPrumer(out hodnota, 100, 300);
                frm.Uloz_do_table(parametr, hodnota.ToString(), 3);
                frm.Uloz_do_table("I_PROV_MAX", hodnota.ToString(), 3);

                OdpojSignal();
            }
            private static void U_PIEZO_MIN()
            {
                string parametr = "U_PIEZO_MIN";
                double hodnota = 0;

                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0I1, Tester.MUX3.MUX0I2, Tester.MUX4.MUX0T0, Tester.MUX5.MUX0T0, Tester.MUX6.MUX0T0, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 0, 3, 1, 0, 0, 0, 0);

                BINNastav((ushort)96);

                MNastav(Tester.MERVST.MVoltmetr_m, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                CtiPrumer(out hodnota, 100, 200);
                frm.Uloz_do_table(parametr, hodnota.ToString(), 3);
                frm.Uloz_do_table("U_PIEZO_MAX", hodnota.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// Measures a voltage with the module powered and sets high power mode. It then asks
            /// the operator to hold S1 and waits through CekejNaInterval for the M_U reading.
            /// OdpojSignal is not called at the end, so the routing stays as set here.
            /// </summary>
            private static void M_U_GND_MIN()
            {
                string parametr = "M_U_GND_MIN";
                double hodnota = 0;

                //MUX setup
                MUXNastav(Tester.MUX0.MUX0T0, Tester.MUX1.MUX0T0, Tester.MUX2.MUX0I0, Tester.MUX3.MUX0I0, Tester.MUX4.MUX0I1, Tester.MUX5.MUX0I2, Tester.MUX6.MUX0I1, Tester.MUX7.MUX0T0);
                DMUXNastav(0, 0, 7, 7, 0, 1, 7, 0);

                BINNastav(32);

                MNastav(Tester.MERVST.MVoltmetr_m, 0);
                ZNastav(3.6, 0);
                wait.ms(1000);

                CtiPrumer(out hodnota, 100, 300);
                frm.Uloz_do_table(parametr, hodnota.ToString(), 3);
                frm.Uloz_do_table("M_U_GND_MAX", hodnota.ToString(), 3);

                //Modul.power_mode = 0
                ZapisI2C(regI2C.AdrModul, regI2C.power_mode, new byte[] { regI2C.high_power }, 4);

                //testuji napeti na tlačítku  S1               
                frm.textBoxResult.Text = "Podrz jen klavesu: S1";
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.ProsimPouzeTlacitko);
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.ProsimPouzeTlacitko);
                frm.CyklujImage("Elcor3_Klav1.png", "Elcor3_Klav1.png");
                wait.ms(300);

                parametr = "M_U_MIN";
                CekejNaInterval(parametr, out hodnota, 3, 200, 4000, 100);
                frm.Uloz_do_table(parametr, hodnota.ToString(), 3);
                frm.Uloz_do_table("M_U_MAX", hodnota.ToString(), 3);
            }
            /// <summary>
            /// Asks the operator to hold each key in turn and polls the module until the reply
            /// matches that key's code or maxPokusu attempts have passed.
            /// </summary>
            private static void TestKlaves()
            {
                // Each entry holds the key name, the code expected in the first reply byte, and
                // the image to show. The order of entries is the order in which the operator is
                // asked.
                var Tlacitka = new F<string, int, string>[] {
                    new F<string, int, string>("S1", 0x01, "Elcor3_Klav1.png"), new F<string, int, string>("S4", 0x08, "Elcor3_Klav4.png"),
                    new F<string, int, string>("S3", 0x10, "Elcor3_Klav3.png"), new F<string, int, string>("S6", 0x20, "Elcor3_Klav6.png"),
                    new F<string, int, string>("S5", 0x04, "Elcor3_Klav5.png"), new F<string, int, string>("S2", 0x02, "Elcor3_Klav2.png")
                    };

                string vysl = string.Empty;
                byte[] pin = new byte[0];
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.ProsimPouzeTlacitko);


                for (int z = 0; z < Tlacitka.Length; z++)
                {
                    frm.textBoxResult.Text = "Podrž jen klávesu: " + Tlacitka[z].parametr;
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.ProsimPouzeTlacitko);
                    MonitorPrint("\r\nČekám na klávesu " + Tlacitka[z].parametr + ", MaxPokusu = (" + maxPokusu.ToString() + ")");

                    for (int i = 0; i < maxPokusu; i++)
                    {
                        // DotazStopTest runs at the start of every attempt, before the image
                        // cycles and the 200 ms wait.
                        frm.DotazStopTest();
                        frm.CyklujImage("Elcor3_Klav1_6.png", Tlacitka[z].img);

                        wait.ms(200);
                        // Any exception from the read becomes a null reply, so a failed poll only
                        // counts as a missed attempt.
                        try { tester.SProvedNova(Tester.SFUNKCE.SEC_DIG, 0x01, 0x03, new byte[] { 0x41 }, out pin); }
                        catch (Exception) { pin = null; }
                        // vysl is reset to ERR on every attempt and becomes OK only on an exact
                        // match. Holding S1 and S2 together returns 0x03, which matches neither
                        // 0x01 nor 0x02.
                        vysl = "ERR";
                        if (pin != null)
                            if (pin[0] == Tlacitka[z].Keyboard)
                            {
                                vysl = "OK";
                                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.OK);
                                break;
                            }
                        MonitorPrint((i + 1).ToString("0") + " ");
                    }
                    // When every attempt misses, the error sound plays and ERR is stored for that
                    // key before the next key is asked for.
                    if (vysl.Equals("ERR")) GenDB.DB.Zahraj(GenDB.DB.TypHlasky.ChybaVElKlavesa);
                    frm.Uloz_do_table(Tlacitka[z].parametr, vysl);
                }
                frm.pictureBoxVysledek.Visible = false;
            }
        }
    }
}
