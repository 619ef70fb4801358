/*
 * Tests for the keyboard board. U_PIEZO_MIN reads one voltage. M_U_GND_MIN reads M_U_GND, writes
 * one byte to the module over I2C, reads M_U and then runs TestKlaves, which presses each key
 * through a solenoid and compares the key code read back from the tester with the expected one.
 * Voltage results are stored under both MIN and MAX names, and key results as OK or ERR under S1
 * to S6; each routine ends with OdpojSignal.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Ciselniky;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcor3_klav2
        {
            #region Test parametru
            /// <summary>
            /// A struct holding only constants, used as a named group of I2C addresses and command
            /// codes; it has no instance state.
            /// </summary>
            private struct regI2C
            {
                //=========== I2C interface ============//
                public const byte AdrModul = 0x40;        //0 64
                public const byte AdrModulInfo = 0x90;
                public const byte I2CRead = 0x01;         // read action flag
                public const byte read_sensor = 0x00;     // I2C code for reading sensor
                public const byte power_mode = 0x05;      // I2C code for setting power mode
                public const byte system_info = 0x77;     // I2C code for reading system info
                public const byte module_info = 0x33;     // I2C code for reading module info
                public const byte bslpwd = 0x55;        // I2C code for BSL password
                public const byte bootstrap_loader = 0x80; // I2C code for starting bootstrap loader
                public const byte high_power = 0x00;
                public const byte low_power = 0x01;
            }
            #endregion

            //===========================================================================//

            #region Testy

            #region PIEZO MIN
            private static void U_PIEZO_MIN()
            {
                string param = "U_PIEZO_MIN";
                double dPom = 0;
                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.INP3, MUX3.INP2, MUX4.AGND, MUX5.AGND, MUX6.AGND, MUX7.AGND);
                Testy.DMUXNastav(0, 0, 3, 1, 0, 0, 0, 0);
                // Routing, BINNastav(9), range V00_2 and Z at 3.6 are all set before the 500 ms
                // wait; CtiPrumer then fills dPom with arguments 100 and 200, and both rows get
                // that value with 3 as the last argument.
                Testy.BINNastav(9);
                Testy.MNastav(MERVST.V00_2, 0);
                Testy.ZNastav(3.6, 0);
                Testy.wait.ms(500);
                Testy.CtiPrumer(out dPom, 100, 200);
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 3);
                Testy.frm.Uloz_do_table("U_PIEZO_MAX", dPom.ToString(), 3);
                OdpojSignal();
            }
            #endregion

            #region M_U_GND

            /// <summary>
            /// Reads M_U_GND after a 5000 ms wait, then writes 0 to register 5 of the module at
            /// AdrModul, moves MUX1 to INP0 and reads M_U with CekejNaInterval. The routing is then
            /// restored and the key test runs inside this routine, so its six results are stored
            /// whenever M_U_GND_MIN runs.
            /// </summary>
            private static void M_U_GND_MIN()
            {
                string param = "M_U_GND_MIN";
                double dPom = 0;

                // v PINu 4 je kondik (přesněji řečeno 2 kondiky paralelně) na 70 uF, drží napájení cca 4 vteřiny, pokud se držím v nastavení, tzn. IN+ (INP0) na M_U a GND na zemi (proudovka nastavena jinak. nez na GND)
                // v PINu 6 je kondik na 10 uF, drží napájení cca 4 vteřiny, pokud se držím v nastavení, tzn. IN+ (INP1) na M_U_GND a GND na zemi (proudovka nastavena jinak. nez na GND)
                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.IN0_IN1, MUX3.IN0_IN1, MUX4.INP3, MUX5.INP2, MUX6.IN0_IN1, MUX7.AGND);	// nastavením IN+ odpojím napájení v bodě 28 a tak zajistím snížení proudu na nízkou hodnotu
                Testy.DMUXNastav(0, 0, 7, 7, 0, 1, 7, 0);
                Testy.BINNastav(1);
                Testy.MNastav(MERVST.V00_2, 0);
                Testy.ZNastav(3.6, 0);
                Testy.wait.ms(5000);
                Testy.CtiPrumer(out dPom, 100, 300);
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 3);
                Testy.frm.Uloz_do_table("M_U_GND_MAX", dPom.ToString(), 3);

                // test spadu
                Testy.ZapisI2C(regI2C.AdrModul, 5, new Byte[] { 0 }, 4); // v rejstriku 5 je v bitu 0 nastaveno na 0 tzn. v rejstriku 0x80 bit 2 to je bajt 128; vybydu do stavu LPM3
                Testy.MUXNastav(MUX0.AGND, MUX1.INP0, MUX2.IN0_IN1, MUX3.IN0_IN1, MUX4.INP3, MUX5.INP2, MUX6.IN0_IN1, MUX7.AGND);	// nastavením IN+ odpojím napájení v bodě 28 a tak zajistím snížení proudu na nízkou hodnotu
                Testy.DMUXNastav(0, 0, 7, 7, 0, 1, 7, 0);

                param = "M_U_MIN";
                // CekejNaInterval gets the parameter name and fills dPom; that value is then
                // stored under both M_U_MIN and M_U_MAX.
                Testy.CekejNaInterval(param, out dPom, 3, 200, 4000, 100);
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 3);
                Testy.frm.Uloz_do_table("M_U_MAX", dPom.ToString(), 3);

                // MUX1 returns to AGND, the routing used before the M_U reading, before TestKlaves
                // starts.
                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.IN0_IN1, MUX3.IN0_IN1, MUX4.INP3, MUX5.INP2, MUX6.IN0_IN1, MUX7.AGND);
                Testy.DMUXNastav(0, 0, 7, 7, 0, 1, 7, 0);
                TestKlaves();
            }
            #endregion

            #region Klavesy
            /// <summary>
            /// Runs the six keys in array order S1, S4, S3, S6, S5, S2. For each key, the Solenoid
            /// value goes to demux channel 1, MUX1 moves to INP0 and up to maxPokusu reads are
            /// made. A key is OK only when the first byte read equals its Keyboard code; otherwise
            /// ERR is stored and an error sound plays.
            /// </summary>
            private static void TestKlaves()
            {
                // Solenoid is the demux value for the key, Keyboard the expected code, img the
                // picture cycled during the attempts and parametr the grid row that receives the
                // result.
                var thgVysledky = new[] { 
                new { parametr = "S1", Popis = "enter", Solenoid = 0, Keyboard = (int)Ciselniky.KeyboardKeys.Enter, img = "Elcor3_Klav1.png" },
                new { parametr = "S4", Popis = "nahoru", Solenoid = 3, Keyboard = (int)Ciselniky.KeyboardKeys.Up, img = "Elcor3_Klav4.png" },
                new { parametr = "S3", Popis = "vpravo", Solenoid = 5, Keyboard = (int)Ciselniky.KeyboardKeys.Right, img = "Elcor3_Klav3.png" },
                new { parametr = "S6", Popis = "dolu", Solenoid = 4, Keyboard = (int)Ciselniky.KeyboardKeys.Down, img = "Elcor3_Klav6.png" },
                new { parametr = "S5", Popis = "vlevo", Solenoid = 2, Keyboard = (int)Ciselniky.KeyboardKeys.Left, img = "Elcor3_Klav5.png" },
                new { parametr = "S2", Popis = "ESC", Solenoid = 1, Keyboard = (int)Ciselniky.KeyboardKeys.ESC, img = "Elcor3_Klav2.png" }};
                string sVyslVeta = string.Empty;
                byte[] bPom = new byte[0];

                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.HlaskaKlavesnice);
                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.IN0_IN1, MUX3.IN0_IN1, MUX4.AGND, MUX5.AGND, MUX6.IN0_IN1, MUX7.AGND);
                Testy.DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);
                Testy.wait.ms(500);
                Testy.MonitorPrint("\r\nTest klaves, MaxPokusu = " + maxPokusu);
                for (int i = 0; i < thgVysledky.Length; i++)
                {
                    Testy.frm.textBoxResult.Text = "Tisknu klávesu: " + thgVysledky[i].parametr;
                    Testy.frm.pictureBoxVysledek.Visible = true;
                    Testy.frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.HlaskaKlavesnice);
                    Testy.MonitorPrint("\r\n\r\nČekám na klávesu " + thgVysledky[i].parametr + " (" + thgVysledky[i].Popis + ", 0x"
                        + thgVysledky[i].Keyboard.ToString("X2") + ")");
                    // Each key starts with MUX1 on AGND and a 500 ms wait before the demux selects
                    // the solenoid and MUX1 moves to INP0.
                    Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.IN0_IN1, MUX3.IN0_IN1, MUX4.AGND, MUX5.AGND, MUX6.IN0_IN1, MUX7.AGND);// nastavím napajeni
                    Testy.wait.ms(500);
                    Testy.DMUXNastav(0, (ushort)thgVysledky[i].Solenoid, 7, 7, 0, 0, 7, 0);// nastavím tlačítko
                    Testy.MUXNastav(MUX0.AGND, MUX1.INP0, MUX2.IN0_IN1, MUX3.IN0_IN1, MUX4.AGND, MUX5.AGND, MUX6.IN0_IN1, MUX7.AGND);
                    for (int j = 0; j < maxPokusu; j++)
                    {
                        Testy.frm.DotazStopTest();
                        Testy.frm.CyklujImage("Elcor3_Klav1_6.png", thgVysledky[i].img);
                        Testy.wait.ms(200);
                        try
                        {
                            // An empty reply makes bPom[0] throw inside this try, and the catch
                            // below handles it like any other failure.
                            Testy.tester.SProvedNova(SFUNKCE.cti_klavesu, 1, 3, new byte[] { (byte)'A' }, out bPom); // ctu klavesu                            
                            // Looks up which key the received code belongs to, only for the
                            // monitor log, so a wrong key is still printed by name.
                            var vyslVeta = thgVysledky.FirstOrDefault(x => x.Keyboard == bPom[0]);
                            Testy.MonitorPrint("\r\n0x" + bPom[0].ToString("X2"));
                            if (vyslVeta != null) Testy.MonitorPrint(" - " + vyslVeta.parametr + " (" + vyslVeta.Popis + ")");
                        }
                        catch (Exception)
                        {
                            // Any failure in the read counts as no key for this attempt.
                            bPom = null;
                        }
                        // Reset on every attempt; only a matching code sets OK and leaves the
                        // loop, so a wrong key on the last attempt ends as ERR.
                        sVyslVeta = "ERR";
                        if (bPom != null)
                        {
                            if (bPom[0] == thgVysledky[i].Keyboard)
                            {
                                sVyslVeta = "OK";
                                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.HlaskaOK);
                                break;
                            }
                        }
                        // On the eleventh attempt (j == 10), MUX1 goes to AGND for 1000 ms and
                        // then back to INP0; this happens only when maxPokusu is above 10.
                        if (j == 10)
                        {
                            Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.IN0_IN1, MUX3.IN0_IN1, MUX4.AGND, MUX5.AGND, MUX6.IN0_IN1, MUX7.AGND);
                            Testy.wait.ms(1000);
                            Testy.MUXNastav(MUX0.AGND, MUX1.INP0, MUX2.IN0_IN1, MUX3.IN0_IN1, MUX4.AGND, MUX5.AGND, MUX6.IN0_IN1, MUX7.AGND);
                        }
                    }
                    // The error sound plays once per key, after all attempts have failed.
                    if (sVyslVeta.Equals("ERR")) GenDB.DB.Zahraj(GenDB.DB.TypHlasky.HlaskaChyba);
                    Testy.frm.Uloz_do_table(thgVysledky[i].parametr, sVyslVeta);
                }
                Testy.frm.pictureBoxVysledek.Visible = false;

                OdpojSignal();
            }
            #endregion

            #endregion
        }
    }
}
