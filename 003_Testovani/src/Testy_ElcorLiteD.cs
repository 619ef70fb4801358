/*
 * Runs a tester sequence that takes three readings in turn: battery voltage, then battery current,
 * then limiter resistance. Before each reading it sets the measurement input, the multiplexers and
 * the binary outputs, then waits for a value with CekejNaInterval. Each reading is written to the
 * result table twice, under a MIN and a MAX row name. OdpojSignal is called at the start and at
 * the end.
 */
using System.Windows.Forms;
using KeyManager;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcorLite_d_zakladni_modA
        {
            /// <summary>
            /// Test napětí baterie, proudu baterie a odporu omezovače
            /// </summary>
            private static void BAT_POL_U_MIN()
            {
                OdpojSignal();
                string nazev = "BAT_POL_U_MIN";    // Nazev testu
                double napetiBaterie;

                // Nastavení základních hodnot
                MNastav(Tester.MERVST.VSUPVST2, 0);
                ZNastav(0d, 3.6);                               // Zem, signální napětí 3.6V
                MUXNastav(Tester.MUX0.ODP, Tester.MUX1.ODP, Tester.MUX2.M130_ASTAB,
                          Tester.MUX3.ODP, Tester.MUX4.ODP, Tester.MUX5.ODP,
                          Tester.MUX6.M130_NEODP, Tester.MUX7.ODP);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(Tester.BINPIN.BIN5, true);
                wait.ms(500);

                CekejNaInterval(nazev, out napetiBaterie, 3, 100, 5000, 300);
                frm.Uloz_do_table(nazev, napetiBaterie.ToString(), 2);
                frm.Uloz_do_table("BAT_POL_U_MAX", napetiBaterie.ToString(), 2);

                #region Nastavení proudu baterie
                nazev = "BAT_POL_I_MIN";
                // The measurement input and every multiplexer channel are set to ODP here, so none
                // of the voltage-step routing carries into the current reading.
                MNastav(Tester.MERVST.ODP, 0);
                DMUXEnable(ModbusPPZ.ADDR.PPZ2, false); DMUXEnable(ModbusPPZ.ADDR.PPZ3, false);
                MUXNastav(Tester.MUX0.ODP, Tester.MUX1.ODP, Tester.MUX2.ODP, Tester.MUX3.ODP, Tester.MUX4.ODP,
                          Tester.MUX5.ODP, Tester.MUX6.ODP, Tester.MUX7.ODP);       // Vše odpojit

                double I_min;
                CekejNaInterval(nazev, out I_min, 3, 100, 3000, 0);
                // CtiPrumer overwrites I_min, so the value stored below is this average, not the
                // value from CekejNaInterval.
                CtiPrumer(out I_min, 100, 300);
                frm.Uloz_do_table(nazev, I_min.ToString(), 1);
                frm.Uloz_do_table("BAT_POL_I_MAX", I_min.ToString(), 1);

                // BIN5 stays on through the voltage and current readings and is switched off only
                // before the resistance reading.
                BINNastav(Tester.BINPIN.BIN5, false);
                #endregion
                #region Test odporu baterie
                nazev = "BAT_OMEZ_MIN";
                // The binary outputs of both PPZ2 and PPZ3 are cleared before the resistance
                // routing is set.
                BINNastav(0, ModbusPPZ.ADDR.PPZ2);
                BINNastav(0, ModbusPPZ.ADDR.PPZ3);
                DMUXEnable(ModbusPPZ.ADDR.PPZ3, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ2, false);
                MUXNastav(Tester.MUX0.M256, Tester.MUX1.ODP, Tester.MUX2.M64, Tester.MUX3.ODP,
                    Tester.MUX4.ODP, Tester.MUX5.M1, Tester.MUX6.ODP, Tester.MUX7.M1);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0);
                Zapni_zdroje(3.6, 0);
                MNastav(Tester.MERVST.VMERENO, 0);

                double R_omezovace;
                CekejNaInterval(nazev, out R_omezovace, 3, 100, 3000, 300);
                frm.Uloz_do_table(nazev, R_omezovace.ToString(), 0);
                frm.Uloz_do_table("BAT_OMEZ_MAX", R_omezovace.ToString(), 0);
                #endregion
                OdpojSignal();
            }
        }
    }
}
