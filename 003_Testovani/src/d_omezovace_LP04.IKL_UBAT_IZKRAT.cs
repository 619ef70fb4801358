/*
 * Measurement routines for d_omezovace_LP04. Each one sets up the fixture through ZNastav,
 * MUXNastav, DMUXNastav, MNastav and BINNastav, waits, takes one or more readings and passes the
 * result to frm.Uloz_do_table under the parameter's name. The ratio tests (RGB, ROM) take two
 * averaged readings on different DMUX settings and scale their quotient. The current tests (IGB,
 * IZKRAT) divide a single reading by a fixed constant. The battery tests first correct the second
 * ZNastav output in two steps using meter readings, then send a fixed word sequence with SProved
 * and decode one word of the reply. UBAT_4B, UBAT_B and the UGB/IGB routines call no ZNastav, so
 * they run with whatever ZNastav values the previous routine left.
 */
using System.Windows.Forms;

using GenDB;
using Tester;

namespace Testovani
{
    partial class Testy
    {
        public static partial class d_omezovace_LP04
        {
            private static bool test_s_baterkou = false;
            private static bool ver_hw_4 = true;

            /// <summary>
            /// Passes 40 and 3 as the third and fourth arguments of CekejNaIntervalPrumer and
            /// stores its averaged result under IKL. The 100 ms wait separates setting the switches
            /// from sampling.
            /// </summary>
            private static void IKL()
            {
                string strPar = "IKL";
                double d;
                ZNastav(4.05, 0);
                MUXNastav(MUX._7, MUX._7, MUX._6, MUX._6, MUX._7, MUX._7, MUX._7, MUX._7);
                DMUXNastav(   0,    0,    7,    7,    0,    0,    0,    0);
                MNastav(MERVST.V20, 0);

                wait.ms(100);
                CekejNaIntervalPrumer(strPar, out d, 40, 3, 200, 5000, 1000);
                frm.Uloz_do_table(strPar, d.ToString(), 3);
            }
            /// <summary>
            /// Differs from IKL in four ways: it calls Uspor_mod_DS2756 first, leaves every MUX at
            /// _7 and every DMUX at 0, and passes 0.5 instead of 40 to CekejNaIntervalPrumer. Here
            /// the wait comes right after ZNastav, before the switch changes.
            /// </summary>
            private static void IKLUM()
            {
                string strPar = "IKLUM";
                double d;

                Uspor_mod_DS2756();
                ZNastav(4.05, 0);
                wait.ms(100);
                MUXNastav(MUX._7, MUX._7, MUX._7, MUX._7, MUX._7, MUX._7, MUX._7, MUX._7);
                DMUXNastav(   0,    0,    0,    0,    0,    0,    0,    0);
                MNastav(MERVST.V20, 0);

                CekejNaIntervalPrumer(strPar, out d, 0.5, 3, 200, 5000, 1000);
                frm.Uloz_do_table(strPar, d.ToString(), 3);
            }
            private static void RGB2_C2()
            {
                string strPar = "RGB2-C2_MIN";
                double d, d1, d2;
                ZNastav(4.36, 0);
                MUXNastav(MUX._7, MUX._7, MUX._3, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(   0,    0,    6,    0,    0,    0,    4,    0);
                MNastav(MERVST.V10, 0);

                BINNastav(2);

                wait.ms(200);
                // d1 is the reference for the quotient, so it has to be read before the DMUX
                // change that follows.
                CtiPrumer(out d, 100, 1000); d1 = d;
                DMUXNastav(   0,    0,    0,    0,    0,    0,    1,    0);
                CtiPrumer(out d, 100, 1000); d2 = d;

                d = (80 * 2 * d2) / d1;
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                frm.Uloz_do_table("RGB2-C2_MAX", d.ToString(), 3);
            }
            private static void RGB1_C1()
            {
                string strPar = "RGB1-C1_MIN";
                double d, d1, d2;
                ZNastav(0, 4.36);
                MUXNastav(MUX._7, MUX._7, MUX._3, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(   0,    0,    6,    0,    0,    0,    4,    0);
                MNastav(MERVST.V10, 0);

                BINNastav(4);

                wait.ms(200);
                CtiPrumer(out d, 100, 1000); d1 = d;
                DMUXNastav(   0,    0,    2,    0,    0,    0,    2,    0);
                CtiPrumer(out d, 100, 1000); d2 = d;

                d = (80 * 2 * d2) / d1;
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                frm.Uloz_do_table("RGB1-C1_MAX", d.ToString(), 3);
            }
            /// <summary>
            /// Same sequence and constants as RGB2_C2; only the stored names carry _OLD.
            /// </summary>
            private static void RGB2_C2_OLD()
            {
                string strPar = "RGB2-C2_OLD_MIN";
                double d, d1, d2;
                ZNastav(4.36, 0);
                MUXNastav(MUX._7, MUX._7, MUX._3, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(   0,    0,    6,    0,    0,    0,    4,    0);
                MNastav(MERVST.V10, 0);

                BINNastav(2);

                wait.ms(200);
                CtiPrumer(out d, 100, 1000); d1 = d;
                DMUXNastav(   0,    0,    0,    0,    0,    0,    1,    0);
                CtiPrumer(out d, 100, 1000); d2 = d;

                d = (80 * 2 * d2) / d1;
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                frm.Uloz_do_table("RGB2-C2_OLD_MAX", d.ToString(), 3);
            }
            /// <summary>
            /// Same sequence and constants as RGB1_C1, stored under the _OLD names.
            /// </summary>
            private static void RGB1_C1_OLD()
            {
                string strPar = "RGB1-C1_OLD_MIN";
                double d, d1, d2;
                ZNastav(0, 4.36);
                MUXNastav(MUX._7, MUX._7, MUX._3, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(   0,    0,    6,    0,    0,    0,    4,    0);
                MNastav(MERVST.V10, 0);

                BINNastav(4);

                wait.ms(200);
                CtiPrumer(out d, 100, 1000); d1 = d;
                DMUXNastav(   0,    0,    2,    0,    0,    0,    2,    0);
                CtiPrumer(out d, 100, 1000); d2 = d;

                d = (80 * 2 * d2) / d1;
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                frm.Uloz_do_table("RGB1-C1_OLD_MAX", d.ToString(), 3);
            }
            private static void ROM()
            {
                string strPar = "ROM_MIN";
                double d, d1, d2;
                ZNastav(0, 4.36);
                MUXNastav(MUX._7, MUX._7, MUX._3, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(   0,    0,    6,    0,    0,    0,    4,    0);
                MNastav(MERVST.V10, 0);

                BINNastav(4);

                wait.ms(200);
                CtiPrumer(out d, 100, 1000); d1 = d;
                DMUXNastav(   0,    0,    3,    0,    0,    0,    3,    0);
                CtiPrumer(out d, 100, 1000); d2 = d;

                d = (80 * 2 * d2) / d1;
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                frm.Uloz_do_table("ROM_MAX", d.ToString(), 3);
            }
            /// <summary>
            /// Sets ZNastav to (4.2, 7.2), reads d on DMUX 7 and i7d1 on DMUX 6, then sets the
            /// second output to uzad = 2 * d - i7d1. It reads DMUX 6 again and adds the shortfall
            /// against 7.2: u_bat = 7.2 - i7d1 + uzad. Example: d = 3.7 and i7d1 = 7.0 give uzad =
            /// 0.4, and a second reading of 6.9 then gives u_bat = 0.7. After the final switch
            /// setup it sends the fixed words through SProved and decodes output[8], so the reply
            /// must hold at least nine words.
            /// </summary>
            private static void UBAT()
            {
                string strPar = "UBAT_MIN";
                double  d;
                BINNastav (0);
                
                ZNastav(4.2, 7.2);
                MUXNastav (MUX._3, MUX._7, MUX._7, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav (7, 0, 0, 0, 0, 0, 0, 0);
                MCti(out d);
                DMUXNastav (6, 0, 0, 0, 0, 0, 0, 0);
                double i7d1 = 0;
                MCti(out i7d1);

                double uzad = d * 2 - i7d1;

                // The wait separates the corrected output from the reading used for the second
                // correction.
                ZNastav(4.2, uzad);
                wait.ms(100);

                DMUXNastav (6, 0, 0, 0, 0, 0, 0, 0);
                MCti(out  i7d1);
                double u_bat = 7.2 - i7d1 + uzad;

                ZNastav(4.2, u_bat);
                MUXNastav (MUX._3, MUX._7, MUX._6, MUX._6, MUX._1, MUX._7, MUX._2, MUX._7);
                DMUXNastav (6, 0, 7, 7, 4, 0, 0, 0);
                wait.ms (200);

                // Every SProved call in this file sends this same four-word request; the tests
                // differ only in which reply word they decode.
                ushort[] tada = new ushort[] { 3, 794, 0xCC69, 0 } ;
                ushort[] output;
                SProved(tada, out output);
                double mojeAD = Volts_decodeDS2756(output[8]);
                frm.Uloz_do_table(strPar, mojeAD.ToString(), 3);
                frm.Uloz_do_table("UBAT_MAX", mojeAD.ToString(), 3);
            }
            private static void UBAT_4B()
            {
                string strPar = "UBAT_4B_MIN";

                MUXNastav (MUX._7, MUX._7, MUX._6, MUX._6, MUX._1, MUX._7, MUX._7, MUX._7);
                DMUXNastav (0, 0, 7, 7, 4, 0, 0, 0);
                BINNastav(0);
                wait.ms (200);
                ushort[] tada = new ushort[] { 3, 794, 0xCC69, 0 } ;
                ushort[] output;
                SProved(tada, out output);
                double mojeAD = Volts_decodeDS2756(output[8]);
                frm.Uloz_do_table(strPar, mojeAD.ToString(), 3);
                frm.Uloz_do_table("UBAT_4B_MAX", mojeAD.ToString(), 3);
            }
            /// <summary>
            /// Runs the same two-step correction as UBAT but with BINNastav(4) instead of 0. It
            /// then decodes output[9] with Curr_decodeDS2756 and R_1Wire, so the reply must hold at
            /// least ten words.
            /// </summary>
            private static void IZ40()
            {
                string strPar = "IZ40_MIN";
                double d;
                ZNastav(4.2, 7.2);
                BINNastav(4);
                MUXNastav (MUX._3, MUX._7, MUX._7, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav (7, 0, 0, 0, 0, 0, 0, 0);
                MCti(out d);
                DMUXNastav (6, 0, 0, 0, 0, 0, 0, 0);
                double i7d1 = 0;
                MCti(out i7d1);

                double uzad = d * 2 - i7d1;

                ZNastav(4.2, uzad);
                wait.ms(100);

                DMUXNastav (6, 0, 0, 0, 0, 0, 0, 0);
                MCti(out  i7d1);
                double u_bat = 7.2 - i7d1 + uzad;

                ZNastav(4.2, u_bat);
                MUXNastav (MUX._7, MUX._7, MUX._6, MUX._6, MUX._1, MUX._7, MUX._2, MUX._7);
                DMUXNastav (0, 0, 7, 7, 4, 0, 0, 0);

                wait.ms (200);
                ushort[] tada = new ushort[] { 3, 794, 0xCC69, 0 } ;
                ushort[] output;
                SProved(tada, out output);
                double mojeAD = Curr_decodeDS2756(output[9], R_1Wire);
                frm.Uloz_do_table(strPar, mojeAD.ToString(), 3);
                frm.Uloz_do_table("IZ40_MAX", mojeAD.ToString(), 3);
            }
            /// <summary>
            /// Same steps and constants as IZ40, stored under the IZ40_OLD names.
            /// </summary>
            private static void IZ40_OLD()
            {
                string strPar = "IZ40_OLD_MIN";
                double d;
                ZNastav(4.2, 7.2);
                BINNastav(4);
                MUXNastav (MUX._3, MUX._7, MUX._7, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav (7, 0, 0, 0, 0, 0, 0, 0);
                MCti(out d);
                DMUXNastav (6, 0, 0, 0, 0, 0, 0, 0);
                double i7d1 = 0;
                MCti(out i7d1);

                double uzad = d * 2 - i7d1;

                ZNastav(4.2, uzad);
                wait.ms(100);

                DMUXNastav (6, 0, 0, 0, 0, 0, 0, 0);
                MCti(out  i7d1);
                double u_bat = 7.2 - i7d1 + uzad;

                ZNastav(4.2, u_bat);
                MUXNastav (MUX._7, MUX._7, MUX._6, MUX._6, MUX._1, MUX._7, MUX._2, MUX._7);
                DMUXNastav (0, 0, 7, 7, 4, 0, 0, 0);

                wait.ms (200);
                ushort[] tada = new ushort[] { 3, 794, 0xCC69, 0 } ;
                ushort[] output;
                SProved(tada, out output);
                double mojeAD = Curr_decodeDS2756(output[9], R_1Wire);
                frm.Uloz_do_table(strPar, mojeAD.ToString(), 3);
                frm.Uloz_do_table("IZ40_OLD_MAX", mojeAD.ToString(), 3);
            }
            /// <summary>
            /// Same steps as UBAT_4B, stored under the UBAT_B names.
            /// </summary>
            private static void UBAT_B()
            {
                string strPar = "UBAT_B_MIN";
                MUXNastav (MUX._7, MUX._7, MUX._6, MUX._6, MUX._1, MUX._7, MUX._7, MUX._7);
                DMUXNastav (0, 0, 7, 7, 4, 0, 0, 0);
                BINNastav(0);
                wait.ms (200);
                ushort[] tada = new ushort[] { 3, 794, 0xCC69, 0 } ;
                ushort[] output;
                SProved(tada, out output);
                double mojeAD = Volts_decodeDS2756(output[8]);
                frm.Uloz_do_table(strPar, mojeAD.ToString(), 3);
                frm.Uloz_do_table("UBAT_B_MAX", mojeAD.ToString(), 3);
            }
            /// <summary>
            /// Stores an averaged reading as UGB2. It then sets the third MUX to _5, switches the
            /// meter to MERVST.V0 and stores that reading divided by 7.92 under both IGB2-C2 names.
            /// Example: a reading of 3.96 gives 3.96 / 7.92 = 0.5.
            /// </summary>
            private static void UGB2_IGB2_C2()
            {
                string strPar = "UGB2";
                double d;
                MUXNastav(MUX._7, MUX._7, MUX._3, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(   0,    0,    0,     0,    0,    0,    0,    0);
                BINNastav(0);
                MNastav(MERVST.V10, 0);
                wait.ms(200);
                CtiPrumer(out d, 100, 1000);
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                double ugb = d;

                strPar = "IGB2-C2_MIN";
                MUXNastav(MUX._7, MUX._7, MUX._5, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(   0,    0,    0,    0,    0,    0,    1,    0);
                MNastav(MERVST.V0, 0);
                wait.ms(200);
                CtiPrumer(out d, 100, 1000);
                double i = d;
                double cidlo = i/7.92;
                frm.Uloz_do_table(strPar, cidlo.ToString(), 3);
                frm.Uloz_do_table("IGB2-C2_MAX", cidlo.ToString(), 3);
            }
            private static void UGB1_IGB1_C1()
            {
                string strPar = "UGB1";
                double d;
                MUXNastav(MUX._7, MUX._7, MUX._3, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(   0,    0,    2,    0,    0,    0,    0,    0);
                BINNastav(0);
                MNastav(MERVST.V10, 0);
                wait.ms(200);
                CtiPrumer(out d, 100, 1000);
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                double ugb = d;

                strPar = "IGB1-C1_MIN";
                MUXNastav(MUX._7, MUX._7, MUX._5, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(   0,    0,    2,    0,    0,    0,    2,    0);
                MNastav(MERVST.V0, 0);
                wait.ms(200);
                CtiPrumer(out d, 100, 1000);
                double i = d;
                double cidlo = i/7.92;
                frm.Uloz_do_table(strPar, cidlo.ToString(), 3);
                frm.Uloz_do_table("IGB1-C1_MAX", cidlo.ToString(), 3);
            }
            /// <summary>
            /// Takes one MCti reading rather than an average and divides it by 0.2, so 0.05 becomes
            /// 0.25. The result is stored under IZKRAT_MIN and IZKRAT_MAX.
            /// </summary>
            private static void IZKRAT_UC12()
            {
                string strPar = "IZKRAT_MIN";
                double d;
                MUXNastav(MUX._7, MUX._7, MUX._2, MUX._7, MUX._7, MUX._7, MUX._3, MUX._7);
                DMUXNastav(   0,    0,    5,    0,    0,    0,    3,    0);
                MNastav(MERVST.V10, 0);
                BINNastav(1);
                wait.ms(100);
                MCti(out d);
                d = d / 0.2;
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_MAX", d.ToString(), 3);

                // UC12 keeps the meter range and BINNastav(1) from the first step and reads with
                // no wait after the switch change.
                strPar = "UC12";
                MUXNastav(MUX._7, MUX._7, MUX._3, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(  0,    0,    3,    0,    0,    0,    0,    0);
                MCti(out d);
                frm.Uloz_do_table(strPar, d.ToString(), 3);
            }


        }
    }
}
