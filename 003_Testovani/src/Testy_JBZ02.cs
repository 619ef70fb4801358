/*
 * Five measurement routines for the JBZ02 assembly all follow one sequence: set the BIN word,
 * route the MUX and DMUX channels, select the measuring mode and the source, wait 500 ms, read one
 * value with MCti and store it in the results table through frm. The four current routines double
 * the reading and store the same number under both their _MIN and _MAX names. LED instead checks
 * the reading against a fixed window and stores only an OK or ERR verdict.
 */
using System;
using System.Windows.Forms;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class JBZ02
        {

            #region ----------Možné testy----------
            /// <summary>
            /// IL14P01, IL14P02 and IL14 use the same BIN word, MUX routing, measuring mode and
            /// source value of 14. IL14P02 differs from IL14P01 only in the third DMUX value.
            /// </summary>
            private static void IL14P01()
            {
                string parametr = "IL14P01_MIN";
                double meznamereno = 0;
                //Konfigurace přes BIN
                BINNastav((UInt16)2);
                //Nastaveni MUXu
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.MP425_S, Tester.MUX3.Z57_2, Tester.MUX4.DMM, Tester.MUX5.Z57_2, Tester.MUX6.BCP55_2, Tester.MUX7.Z57_2);
                DMUXNastav(0, 0, 0, 0, 2, 0, 7, 0);
                //Naměř
                MNastav(Tester.MERVST.zdroj_ON_V, 0);      //Zdroj ON
                ZNastav(14, 0);     //Aspoň kousek, aby měření bylo
                wait.ms(500);
                MCti(out meznamereno);
                // Setting the source back to 0 right after the read leaves the outputs at rest
                // when this routine returns.
                ZNastav(0, 0);
                // Dividing by 0.5 doubles the reading, so a read value of 0.12 is stored as 0.24.
                meznamereno /= 0.5;
                //Ulož výsledek
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                // Both the _MIN and _MAX rows receive the same string, so one reading fills the
                // whole pair.
                frm.Uloz_do_table("IL14P01_MAX", meznamereno.ToString(), 3);
            }

            private static void IL14P02()
            {
                string parametr = "IL14P02_MIN";
                double meznamereno = 0;
                //Konfigurace přes BIN
                BINNastav((UInt16)2);
                //Nastaveni MUXu
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.MP425_S, Tester.MUX3.Z57_2, Tester.MUX4.DMM, Tester.MUX5.Z57_2, Tester.MUX6.BCP55_2, Tester.MUX7.Z57_2);
                // The 1 in the third DMUX position is the only setting that separates this routine
                // from IL14P01.
                DMUXNastav(0, 0, 1, 0, 2, 0, 7, 0);
                //Naměř
                MNastav(Tester.MERVST.zdroj_ON_V, 0);      //Zdroj ON
                ZNastav(14, 0);     //Aspoň kousek, aby měření bylo
                wait.ms(500);
                MCti(out meznamereno);
                // As in IL14P01, the source is returned to 0 before the scaling and storing, so
                // nothing stays energised afterwards.
                ZNastav(0, 0);
                meznamereno /= 0.5;
                //Ulož výsledek
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("IL14P02_MAX", meznamereno.ToString(), 3);
            }

            private static void IL14()
            {
                string parametr = "IL14_MIN";
                double meznamereno = 0;
                //Konfigurace přes BIN
                BINNastav((UInt16)2);
                //Nastaveni MUXu
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.MP425_S, Tester.MUX3.Z57_2, Tester.MUX4.DMM, Tester.MUX5.Z57_2, Tester.MUX6.BCP55_2, Tester.MUX7.Z57_2);
                // IL14 routes exactly like IL14P01. Unlike IL14P01, it does not set the source
                // back to 0 after reading, so the source is still at 14 when it returns.
                DMUXNastav(0, 0, 0, 0, 2, 0, 7, 0);
                //Naměř
                MNastav(Tester.MERVST.zdroj_ON_V, 0);      //Zdroj ON
                ZNastav(14, 0);     //Aspoň kousek, aby měření bylo
                wait.ms(500);
                MCti(out meznamereno);
                meznamereno /= 0.5;
                //Ulož výsledek
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("IL14_MAX", meznamereno.ToString(), 3);
            }


            private static void IL10()
            {
                string parametr = "IL10_MIN";
                double meznamereno = 0;
                //Konfigurace přes BIN
                BINNastav((UInt16)2);
                //Nastaveni MUXu
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.MP425_S, Tester.MUX3.Z57_2, Tester.MUX4.DMM, Tester.MUX5.Z57_2, Tester.MUX6.BCP55_2, Tester.MUX7.Z57_2);
                DMUXNastav(0, 0, 0, 0, 2, 0, 7, 0);
                //Naměř
                MNastav(Tester.MERVST.zdroj_ON_V, 0);      //Zdroj ON
                // IL10 repeats the IL14 sequence with the source set to 10.5 instead of 14, and it
                // also leaves the source set after reading.
                ZNastav(10.5, 0);     //Aspoň kousek, aby měření bylo
                wait.ms(500);
                MCti(out meznamereno);
                meznamereno /= 0.5;
                //Ulož výsledek
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("IL10_MAX", meznamereno.ToString(), 3);
            }


            private static void LED()
            {
                string parametr = "LED";
                double meznamereno = 0;
                // ledOk starts true, so the single range check below alone decides the verdict.
                bool ledOk = true;

                //Konfigurace přes BIN
                BINNastav((UInt16)0);
                //Nastaveni MUXu
                MUXNastav(Tester.MUX0.LED_K, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.DMM, Tester.MUX5.Z57_2, Tester.MUX6.Z57_2, Tester.MUX7.Z57_2);
                // LED uses BIN word 0, LED_K on MUX0 and the zdroj_RG_V mode instead of the
                // routing shared by the current routines.
                DMUXNastav(2, 0, 0, 0, 4, 0, 0, 0);
                //Naměř
                MNastav(Tester.MERVST.zdroj_RG_V, 0);      //Zdroj RG
                ZNastav(14, 0);     //Aspoň kousek, aby měření bylo
                wait.ms(500);
                MCti(out meznamereno);
                // The window is open at both ends: 1.9 passes, while exactly 1.75 or exactly 2
                // fails.
                ledOk &= (meznamereno > 1.75) && (meznamereno < 2);
                // Only the verdict text is stored, not the measured value, and this call uses the
                // two-argument form without the 3 that the other routines pass.
                frm.Uloz_do_table(parametr, ledOk ? "OK" : "ERR");
            }

            #endregion ----Možné testy----
        }
    }
}
