using System.Windows.Forms;
using GenDB;

namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// Třída PSM_DZ ... modul Z22_Z23_MAX
        /// </summary>
        public static partial class PSM_DZ
        {
            #region Otestování napetí 8V TXD
            /// <summary>
            /// Otestování napetí 8V TXD
            /// </summary>
            private static void U_Z22_Z23_MIN()
            {
                // Measures the voltage once and stores the same value as both U_Z22_Z23_MIN and
                // U_Z22_Z23_MAX.
                string testName = "U_Z22_Z23_MIN";

                #region Nastaveni vstupů a výstupů
                MUXNastav(Tester.MUX0.MUX0_100V,            // MUX4v1 E1 + E2      // Z19)
                          Tester.MUX1.MUX1_8_SC16,          // MUX4v1 S1 + S2      // Z19
                          Tester.MUX2.MUX2_NC,       // MUX4v2 A            // Z19
                          Tester.MUX3.MUX3_NC,              // MUX4v2 B            // Z20
                          Tester.MUX4.MUX4_3_08_UREG,       // MUX4v3 E            // Z20
                          Tester.MUX5.MUX5_NC,       // MUX2v1 E            // Z23.1
                          Tester.MUX6.MUX6_RS485_RXD_2,     // MUX2v1 A            // Z23.1
                          Tester.MUX7.MUX7_NC);      // MUX2v2 POL E        // Z23.2 
                DMUXNastav(6, 6, 0, 0, 2, 0, 1, 0);

                BINNastav(0x800);   // test.24V - BIN .. ON

                MNastav(Tester.MERVST.NAPETI_V, 0);
                ZNastav(10, 13);
                // The reading must follow this 200 ms settle. It is a single sample, with no
                // averaging or retry.
                wait.ms(200);                       // CEKEJ NA KVAZIUSTALENI!!  
                #endregion

                #region Změř
                double S1;
                MCti(out S1);
                frm.Uloz_do_table(testName, S1.ToString(), 3);
                frm.Uloz_do_table("U_Z22_Z23_MAX", S1.ToString(), 3);
                OdpojSignal();
                #endregion
            }
            #endregion
        }
    }
}
