/*
 * Holds two ElcorLite keypad test steps that run on the tester hardware. M_U_GND_MIN routes the
 * multiplexers, takes an averaged voltage reading and stores it as both the MIN and MAX values,
 * then asks the operator to hold S1 and waits for a reading inside the limits. TestKlaves then
 * walks the operator through six keys. For each key it polls the tester's counter input until the
 * reported key byte matches and records OK or ERR per key.
 */
using System;
using PELMELIO;
using System.Windows.Forms;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_klav
        {
            const int maxPokusu = 40; // as in elcor3_klav, whose keypad test this one follows
            /// <summary>
            /// I2C module addresses, register numbers and values, kept as named constants.
            /// </summary>
            private struct regI2C
            {
                public const byte AdrModul = 0x40;
                public const byte AdrModulInfo = 0x90;
                public const byte I2CRead = 0x01;
                public const byte read_sensor = 0x00;
                public const byte power_mode = 0x05;
                public const byte system_info = 0x77;
                public const byte module_info = 0x33;
                public const byte bslpwd = 0x55;
                public const byte bootstrap_loader = 0x80;
                public const byte high_power = 0x00;
                public const byte low_power = 0x01;
            }

            private static void M_U_GND_MIN()
            {
                string parametr = "M_U_GND_MIN";
                double val;

                MUXNastav(Tester.MUX0.MUX0_Bat2_MinusBAT2, Tester.MUX1.MUX1_Bat2_MinusBAT2, Tester.MUX2.MUX2_Bat2_MinusBAT2,
                    Tester.MUX3.MUX3_Bat2_MinusBAT2, Tester.MUX4.MUX4_Set1_Set2_Bat1_LDI, Tester.MUX5.MUX5_U_REF, Tester.MUX6.MUX6_Bat2_MinusBAT2, Tester.MUX7.MUX7_Bat2_MinusBAT2);
                DMUXNastav(0, 0, 7, 7, 0, 1, 7, 0);
                BINNastav(32);

                // The range code is shifted two bits left and added to the input selection, so
                // both fit into one byte.
                MNastav(Tester.MERVST.MERVST_V_0_0 + ((byte)Tester.MERROZSAH.MERROZSAH_30_V << 2), 0);
                ZNastav(3.6, 0);

                // Waits one second for the inputs to settle before averaging the readings.
                wait.ms(1000);
                CtiPrumer(out val, 100, 300);

                frm.Uloz_do_table(parametr, val.ToString(), 3);
                // The same averaged reading is stored under both the MIN and MAX parameter names.
                frm.Uloz_do_table("M_U_GND_MAX", val.ToString(), 3);
                // Writes 0x00 to register 0x05, the values regI2C names power_mode and high_power.
                ZapisI2C(OPERACE_EDT_INIC, 0x05, new byte[] { 0x00 }, 4);

                frm.textBoxResult.Text = "Podrz jen klavesu: S1";
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.LZE_Pokracovat);
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.LZE_Pokracovat);

                frm.CyklujImage("ElcorLite_Klav1.png", "ElcorLite_Klav1.png");
                wait.ms(300);

                parametr = "M_U_MIN";
                // Holds until M_U_MIN comes within limits or the wait ends; the value is then
                // stored as both M_U_MIN and M_U_MAX.
                CekejNaInterval(parametr, out val, 3, 200, 4000, 100);
                frm.Uloz_do_table(parametr, val.ToString(), 3);
                frm.Uloz_do_table("M_U_MAX", val.ToString(), 3);
            }

            private static void TestKlaves()
            {
                // Each entry pairs a grid parameter with the exact byte the tester reports while
                // only that key is held, and the picture shown for it. Keys are tested in this
                // order, not numerically.
                var klavesy = new[]{
                        new{ parametr="S1" ,Keyboard= 0x01, img= "ElcorLite_Klav1.png"}, 
                        new{ parametr="S4" ,Keyboard= 0x08, img= "ElcorLite_Klav4.png"}, 
                        new{ parametr="S3" ,Keyboard= 0x10, img= "ElcorLite_Klav3.png"},
                        new{ parametr="S6" ,Keyboard= 0x20, img= "ElcorLite_Klav6.png"},
                        new{ parametr="S5" ,Keyboard= 0x04, img= "ElcorLite_Klav5.png"}
                        ,new{ parametr="S2" ,Keyboard= 0x02, img= "ElcorLite_Klav2.png"}
                        };

                string error = string.Empty;
                byte[] keyboard = new byte[0];

                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.LZE_Pokracovat);

                for (int i = 0; i < klavesy.Length; i++)
                {
                    frm.textBoxResult.Text = "Podrž jen klávesu: " + klavesy[i].parametr;
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.LZE_Pokracovat);
                    Testy.MonitorPrint("\r\nČekám na klávesu " + klavesy[i].parametr + ", MaxPokusu = (" + maxPokusu + ")");

                    // Up to maxPokusu polls per key, each taking at least the 200 ms wait, so one
                    // key waits roughly eight seconds or more.
                    for (int j = 0; j < maxPokusu; j++)
                    {
                        frm.DotazStopTest();

                        frm.CyklujImage("ElcorLite_Klav0.png", klavesy[i].img);
                        wait.ms(200);

                        try
                        {
                            tester.SProvedNova(Tester.SFUNKCE.UCITACI_VSTUP, 1, 3, new byte[] { 0x41 }, out keyboard);
                        }
                        catch (Exception)
                        {
                            // A failed tester read counts as a missed poll, not as a test failure;
                            // polling goes on.
                            keyboard = null;
                        }

                        error = "ERR";
                        if (keyboard != null)
                            if (keyboard[0] == klavesy[i].Keyboard)
                            {                                
                                error = "OK";
                                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Hotovo_muzete_pokrocit);
                                break;
                            }

                        Testy.MonitorPrint((j + 1).ToString("0") + " ");
                    }

                    // A key that never matched plays the error sound and is stored as ERR, and
                    // testing moves on to the next key.
                    if (error.Equals("ERR")) GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Error_povtor_posledni_operaci);

                    frm.Uloz_do_table(klavesy[i].parametr, error);
                }

                frm.pictureBoxVysledek.Visible = false;
            }
        }
    }
}
