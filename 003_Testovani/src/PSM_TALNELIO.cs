/*
 * Runs one measurement sequence for the PS-M module: an idle current, the output voltage without
 * load, then a load current, the loaded output voltage and a short-circuit current. It ends with a
 * visual LED check confirmed in a dialog. Each numeric reading is stored as both MIN and MAX, and
 * OdpojSignal ends the sequence.
 */
using Ciselniky;
using System.Drawing;
using System.Windows.Forms;
using Tester;

namespace Testovani
{
    /// <summary>
    /// Postup testu analogových modulů desek plošných spojů - testovací modul PPZ 148
    /// </summary>
    static partial class Testy
    {
        public static partial class PSM_TALNELIO
        {
            /// <summary>
            /// Steps share the tester state in order, so BIN bits and ZNastav set by one step stay
            /// in effect for the following readings.
            /// </summary>
            private static void PS_M_Iklid_MIN()
            {
                string xnazev = "PS_M_Iklid_MIN";
                double xhod;
                ZNastav(12, 0);                 // Z1_on.
                MNastav(MERVST.MP05, 0);        // MP05 - kanál 6.
                wait.ms(1000);                  // Nutná čekací doba před měřením hodnoty.
                MCti(out xhod);
                frm.Uloz_do_table(xnazev, xhod.ToString(), 2); // Se stejnou hodnotou uložit MIN i MAX.
                frm.Uloz_do_table("PS_M_Iklid_MAX", xhod.ToString(), 2);

                xnazev = "PS_M_U_OUT_MIN";
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F03, MUX3.F07, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);             // MUX0, MUX1, MUX2, MUX3, MUX4, MUX5, MUX6, MUX7
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MNastav(MERVST.MP01, 0);
                wait.ms(100);
                MCti(out xhod);
                frm.Uloz_do_table(xnazev, xhod.ToString(), 2);
                frm.Uloz_do_table("PS_M_U_OUT_MAX", xhod.ToString(), 2);

                xnazev = "PS_M_I_ZAT_MIN";
                // B2 is switched on for the load measurement and stays on for the loaded output
                // voltage reading that follows.
                BINNastav(Tester.BINPIN.B2, true);
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F03, MUX3.F07, MUX4.F02, MUX5.F07, MUX6.F07, MUX7.F07);
                DMUXNastav(0, 0, 1, 0, 7, 0, 0, 0);
                MNastav(MERVST.MP01, 0);
                wait.ms(1000);
                MCti(out xhod);
                frm.Uloz_do_table(xnazev, xhod.ToString(), 2);
                frm.Uloz_do_table("PS_M_I_ZAT_MAX", xhod.ToString(), 2);

                xnazev = "PS_M_ZAT_U_OUT_MIN";
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F03, MUX3.F07, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MNastav(MERVST.MP01, 0);
                wait.ms(100);
                MCti(out xhod);
                frm.Uloz_do_table(xnazev, xhod.ToString(), 1);
                frm.Uloz_do_table("PS_M_ZAT_U_OUT_MAX", xhod.ToString(), 1);

                xnazev = "PS_M_I_ZKRAT_MIN";
                // B2 is released and given 500 ms before B1 is switched on, so the two BIN bits
                // are never set together.
                BINNastav(Tester.BINPIN.B2, false);
                wait.ms(500);
                BINNastav(Tester.BINPIN.B1, true);
                // Uses the same MUX4 F02 and DMUX4 7 routing and 1000 ms wait as the load current
                // reading.
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F03, MUX3.F07, MUX4.F02, MUX5.F07, MUX6.F07, MUX7.F07);
                DMUXNastav(0, 0, 1, 0, 7, 0, 0, 0);
                MNastav(MERVST.MP01, 0);
                wait.ms(1000);
                MCti(out xhod);
                frm.Uloz_do_table(xnazev, xhod.ToString(), 1);
                frm.Uloz_do_table("PS_M_I_ZKRAT_MAX", xhod.ToString(), 1);

                // test funkce LED
                xnazev = "PS_M_TEST_LED";
                var formTestObrazek = new FormTestObrazek();
                // The image is loaded from the Images folder next to the executable;
                // Image.FromFile throws if the file is missing, and the exception leaves this
                // method before OdpojSignal.
                formTestObrazek.pictureBox2.Image = Image.FromFile(Application.StartupPath + "\\Images\\PS-M-LED.png");
                formTestObrazek.ShowDialog();
                // ShowDialog blocks until the dialog closes; its stav flag then decides between
                // storing OK and ERR.
                frm.Uloz_do_table(xnazev, formTestObrazek.stav ? "OK" : "ERR");

                OdpojSignal();
            }
        }
    }
}
