/*
 * Takes two averaged voltage readings on one fixed MUXNastav/DMUXNastav route, first with
 * BINNastav at 16 and then at 0, and writes each reading into both the MIN and MAX rows of its
 * UTP45_1 or UTP45_0 parameter.
 */
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_vstupu
        {
            #region UTP45 START

            static void UTP45_1()
            {
                string par = "UTP45_1_MIN";

                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.MUX0C0, MUX1.MUX1C2, MUX2.OTEVRENO, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                BINNastav(16);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                wait.ms(100);
                double u;
                CtiPrumer(out u, 100, 500);
                frm.Uloz_do_table(par, u.ToString(), 3);
                // Both names receive the identical reading, and no comparison against limits
                // happens in this method.
                frm.Uloz_do_table("UTP45_1_MAX", u.ToString(), 3);

                par = "UTP45_0_MIN";
                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.MUX0C0, MUX1.MUX1C2, MUX2.OTEVRENO, MUX3.OTEVRENO, MUX4.OTEVRENO, MUX5.OTEVRENO, MUX6.LD_PROVOZ_NAPAJENO, MUX7.OTEVRENO);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                BINNastav(0);
                MNastav(MERVST.MERIC_I_NAPETI, 0);
                // Only BINNastav differs from the first stage's setup, and this stage waits 500 ms
                // before averaging instead of 100 ms.
                wait.ms(500);
                CtiPrumer(out u, 100, 500);
                frm.Uloz_do_table(par, u.ToString(), 3);
                frm.Uloz_do_table("UTP45_0_MAX", u.ToString(), 3);
                OdpojSignal();
            }
            #endregion

        }
    }
}
