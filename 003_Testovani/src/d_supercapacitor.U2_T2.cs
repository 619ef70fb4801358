/*
 * Second stage of the supercapacitor test. It only runs if the time since the previous stage is
 * within the dT1/dT2 limits. It then times how long the voltage takes to reach U2 and, in turn,
 * each of the U2_1..U2_3 targets under growing binary loads, and estimates leakage current from
 * the voltage drop since pU1.
 */
using System;
using System.Management;

using GenDB;

using KeyManager;
using MODBUS;
using PELMELIO;

using Tester;


namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class d_supercapacitor
        {

            private static void U2_T2()
            {
                string parametr = "U2";
                double u = 0;
                double u2_1, u2_2, u2_3;
                double n = 0;
                double u2_1_cas, u2_2_cas, u2_3_cas;

                DateTime startTime;

                //max doba od posledního testu v sekundách
                if (Stav("dT2") == false)
                {
                    throw new Exception("Test ukončen uživatelem protože již byl spušten " + DateTime.Now.AddSeconds((-1) * Convert.ToDouble(Namereno("dT2"))).ToString());
                }

                //min doba od posledního testu v sekundách
                if (Stav("dT1") == false)
                {
                    throw new Exception("Nesplněná podmínka doby " + (DejHodnotu("dT1") / 60).ToString() + " minut od předchozího testu z " + DateTime.Now.AddSeconds((-1) * Convert.ToDouble(Namereno("dT1"))).ToShortTimeString());
                }


                MUXNastav(MUX0.MUX_3, MUX1.MUX_7, MUX2.MUX_2, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_7, MUX7.MUX_7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.Volty, 0);
                wait.ms(100);

                //Změř u2 při konstantním proudu
                startTime = DateTime.Now;
                CekejNaHodnotu(parametr, out u, 3, 100, 1000, 300);
                // Elapsed time in seconds; for example, 2500 ms becomes 2.5 and is stored as T2.
                n = (DateTime.Now - startTime).TotalMilliseconds / 1000;
                frm.Uloz_do_table(parametr, u.ToString(), 3);
                frm.Uloz_do_table("T2", n.ToString(), 3);

                parametr = "U2_1";
                // Each step adds binary outputs to those already on: 1+32, then 1+2+32, then
                // 1+2+16+32.
                BINNastav(1 + 32);
                startTime = DateTime.Now;
                // The limit given to CekejNaHodnotu is 500 times the stored T2_1 value; a stored
                // value of 10 gives 5000.
                CekejNaHodnotu(parametr, out u2_1, 2, 100, 500 * (long)DejHodnotu("T2_1"), 500);
                u2_1_cas = (DateTime.Now - startTime).TotalMilliseconds / 1000;
                frm.Uloz_do_table(parametr, u2_1.ToString(), 3);
                frm.Uloz_do_table("T2_1", u2_1_cas.ToString(), 3);

                parametr = "U2_2";
                BINNastav(1 + 2 + 32);
                startTime = DateTime.Now;
                CekejNaHodnotu(parametr, out u2_2, 2, 100, 500 * (long)DejHodnotu("T2_2"), 500);
                u2_2_cas = (DateTime.Now - startTime).TotalMilliseconds / 1000;
                frm.Uloz_do_table(parametr, u2_2.ToString(), 3);
                frm.Uloz_do_table("T2_2", u2_2_cas.ToString(), 3);

                parametr = "U2_3";
                BINNastav(1+2+16 + 32);

                startTime = DateTime.Now;
                CekejNaHodnotu(parametr, out u2_3, 2, 100, 500 * (long)DejHodnotu("T2_3"), 500);
                u2_3_cas = (DateTime.Now - startTime).TotalMilliseconds / 1000;
                frm.Uloz_do_table(parametr, u2_3.ToString(), 3);
                frm.Uloz_do_table("T2_3", u2_3_cas.ToString(), 3);


                // Leakage current is the voltage drop from pU1 to U2 divided by dT1. For example,
                // pU1 = 5.0, u = 4.9 and dT1 = 100 give 0.001.
                double proud = 1 * (Convert.ToDouble(Namereno("pU1")) - u) / Convert.ToDouble(Namereno("dT1"));

                parametr = "IKL";
                frm.Uloz_do_table("IKL_MIN", proud.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", proud.ToString(), 3);

                // Returns the fixture to rest: binary outputs off, supplies at 0, all MUX at 7 and
                // all DMUX at 0.
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(MUX0.MUX_7, MUX1.MUX_7, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_7, MUX7.MUX_7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
            }
        }

   
    }
}
