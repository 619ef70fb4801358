/*
 * Measurement steps of the B_RS_DNZ test. Each step follows the same sequence. It routes the
 * calibration path, sets ZNastav and MERR, waits 1 s and calibrates with KalibZ0q, plus KalibZ1q
 * for the second value in the two-voltage step. It then sets a BIN pattern and routes each
 * test-point pair in turn through MUX/DMUX, waiting 500 ms per pair. Each reading is taken with
 * MCti and written to both its _MIN and _MAX rows. Every step calls OdpojSignal as its last
 * statement, and only U_TP7_TP12_ZAT240_MIN checks readings with Stav and throws.
 */
using System;

namespace Testovani
{
   internal static partial class Testy
   {


       public static partial class B_RS_DNZ
       {
           private static void U_TP7_TP12_MIN()
           {

               // This calibration routing (MUX2 on SW_TP7, MUX6 on SW_TP12, DMUX
               // (0,0,5,0,0,0,1,0)) precedes KalibZ0q in all four steps. Only the voltage differs:
               // 14.6, 10.1, 10.1 and 5.
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_TP7, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 0, 5, 0, 0, 0, 1, 0);
               ZNastav(14.6, 0);
               MNastav(Tester.MERVST.MERR, 0);
               wait.ms(1000);
               // KalibZ0q's return value is not used here, unlike in the CLO calibration where it
               // is stored.
               KalibZ0q(14.6, 0.2);


               // Readings run with BIN at 0. MERR is set once for the first pair, and later pairs
               // change only MUX/DMUX before their 500 ms wait.
               string param = "U_TP7_TP12_MIN";

               //měření
               BINNastav(0);
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_TP7, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 7, 0, 0, 0, 0, 0, 0);
               MNastav(Tester.MERVST.MERR, 0);
               wait.ms(500);
               double naměřeno;
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP7_TP12_MAX", naměřeno.ToString(),3);

               // In each pair the MUX that carries the point gets DMUX value 7 on the same index,
               // while MUX6 stays on SW_TP12: MUX3 SW_TP10 pairs with DMUX index 3 set to 7.
               param = "U_TP10_TP12_MIN";
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_TP10, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
               wait.ms(500);
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP10_TP12_MAX", naměřeno.ToString(),3);

               param = "U_TP15_TP12_MIN";
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_TP15, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0);
               wait.ms(500);
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP15_TP12_MAX", naměřeno.ToString(),3);

               param = "U_TP17_TP12_MIN";
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_TP17);
               DMUXNastav(0, 0, 0, 0, 0, 0, 0, 7);
               wait.ms(500);
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP17_TP12_MAX", naměřeno.ToString(),3);

               // Current reading: only the meter mode changes to IOK, and the TP17 routing from
               // the previous pair stays. No reading in this method is checked with Stav, so an
               // out-of-limit value does not throw here.
               param = "I_IZ0P2_MIN";
               MNastav(Tester.MERVST.IOK, 0);
               wait.ms(500);
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("I_IZ0P2_MAX", naměřeno.ToString(),3);

               OdpojSignal();
           }


           private static void U_TP7_TP12_ZAT240_MIN()
           {

               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_TP7, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 0, 5, 0, 0, 0, 1, 0);
               ZNastav(10.1, 0);
               MNastav(Tester.MERVST.MERR, 0);
               wait.ms(1000);
               KalibZ0q(10.1, 0.2);

               // Same structure at 10.1 V, with BIN set to 0x200 for all readings.
               string param = "U_TP7_TP12_ZAT240_MIN";

               //měření
               BINNastav(0x200);
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_TP7, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 7, 0, 0, 0, 0, 0, 0);
               MNastav(Tester.MERVST.MERR, 0);
               wait.ms(500);
               double naměřeno;
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP7_TP12_ZAT240_MAX", naměřeno.ToString(),3);

               // MUX routing is identical to the previous pair. Only DMUX index 1 changes from 7
               // to 6, and the next pair adds DMUX index 6 = 2 on top of that.
               param = "U_TP9_TP12_ZAT240_MIN";
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_TP7, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
               wait.ms(500);
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP9_TP12_ZAT240_MAX", naměřeno.ToString(),3);

               param = "U_TP9_TP13_ZAT240_MIN";
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_TP7, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 6, 0, 0, 0, 0, 2, 0);
               wait.ms(500);
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP9_TP13_ZAT240_MAX", naměřeno.ToString(),3);

               // MUX5 moves to SW_TP14 and MUX6 is left open here, with DMUX (0,4,0,0,0,7,0,0).
               param = "U_TP14_TP15_ZAT240_MIN";
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_TP7, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_TP14, Tester.MUX6.SW_OTEV, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 4, 0, 0, 0, 7, 0, 0);
               wait.ms(500);
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP14_TP15_ZAT240_MAX", naměřeno.ToString(),3);

               param = "U_TP15_TP12_ZAT240_MIN";
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_TP15, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0);
               wait.ms(500);
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP15_TP12_ZAT240_MAX", naměřeno.ToString(),3);

               param = "U_TP17_TP12_ZAT240_MIN";
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_TP17);
               DMUXNastav(0, 0, 0, 0, 0, 0, 0, 7);
               wait.ms(500);
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP17_TP12_ZAT240_MAX", naměřeno.ToString(),3);

               // The meter switches to IOK with the TP17 routing still in place, as in I_IZ0P2.
               param = "I_IZ0P3_MIN";
               MNastav(Tester.MERVST.IOK, 0);
               wait.ms(500);
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("I_IZ0P3_MAX", naměřeno.ToString(),3);

               // Only these two rows are checked. A failure throws "cannot continue measuring"
               // before OdpojSignal runs.
               if (!Stav(param) || !Stav("U_TP17_TP12_ZAT240_MAX")) throw new Exception("Nelze pokračovat v měření");

               OdpojSignal();
           }



           /// <summary>
           /// Two-value step: ZNastav(10.1, 8). KalibZ0q at 10.1 uses the common TP7 routing, then
           /// KalibZ1q at 8 uses MUX4 SW_TP11 with DMUX (0,0,0,0,5,0,1,0). Both calibrations finish
           /// before BIN 0x400 and the TP17/TP12 reading.
           /// </summary>
           private static void U_TP17_TP12_Z5Z6_MIN()
           {
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_TP7, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 0, 5, 0, 0, 0, 1, 0);
               ZNastav(10.1, 8);
               MNastav(Tester.MERVST.MERR, 0);
               wait.ms(1000);
               KalibZ0q(10.1, 0.2);

               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_TP11, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 0, 0, 0, 5, 0, 1, 0);
               MNastav(Tester.MERVST.MERR, 0);
               wait.ms(1000);
               KalibZ1q(8, 0.2);

               string param = "U_TP17_TP12_Z5Z6_MIN";


               //měření
               BINNastav(0x400);
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_TP17);
               DMUXNastav(0, 0, 0, 0, 0, 0, 0, 7);
               MNastav(Tester.MERVST.MERR, 0);
               wait.ms(500);
               double naměřeno;
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP17_TP12_Z5Z6_MAX", naměřeno.ToString(),3);

               OdpojSignal();
           }


           /// <summary>
           /// 5 V step with four readings. Each reading sets its own BIN value: 0x800 stays set
           /// while the low bit steps 0x001, 0x002, 0x004, 0x008, so exactly one low bit is on per
           /// reading.
           /// </summary>
           private static void U_TP22_TP18_ZAT6K2_MIN()
           {
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_TP7, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 0, 5, 0, 0, 0, 1, 0);
               ZNastav(5, 0);
               MNastav(Tester.MERVST.MERR, 0);
               wait.ms(1000);
               KalibZ0q(5, 0.2);


               string param = "U_TP22_TP18_ZAT6K2_MIN";
               //měření 
               BINNastav(0x801);
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_TP22, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP18, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 0, 0, 0, 0, 0, 4, 0);
               // MERR is set only here, and the next three readings reuse it.
               MNastav(Tester.MERVST.MERR, 0);
               wait.ms(500);
               double naměřeno;
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP22_TP18_ZAT6K2_MAX", naměřeno.ToString(),3);

               param = "U_TP22_TP19_ZAT6K2_MIN";
               BINNastav(0x802);
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_TP19, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP18, Tester.MUX7.SW_OTEV);
               DMUXNastav(0, 0, 0, 0, 0, 0, 4, 0);
               wait.ms(500);
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP22_TP19_ZAT6K2_MAX", naměřeno.ToString(),3);

               param = "U_TP22_TP20_ZAT6K2_MIN";
               BINNastav(0x804);
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_TP20, Tester.MUX6.SW_TP18, Tester.MUX7.SW_OTEV);
               // MUX5 on SW_TP20 adds DMUX index 5 = 5, while MUX6 on SW_TP18 keeps DMUX index 6 =
               // 4 in all four readings.
               DMUXNastav(0, 0, 0, 0, 0, 5, 4, 0);
               wait.ms(500);
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP22_TP20_ZAT6K2_MAX", naměřeno.ToString(),3);

               param = "U_TP22_TP21_ZAT6K2_MIN";
               BINNastav(0x808);
               MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP18, Tester.MUX7.SW_TP22);
               DMUXNastav(0, 0, 0, 0, 0, 0, 4, 5);
               wait.ms(500);
               MCti(out naměřeno);
               frm.Uloz_do_table(param, naměřeno.ToString(), 3);
               frm.Uloz_do_table("U_TP22_TP21_ZAT6K2_MAX", naměřeno.ToString(),3);


               // Called after the last reading with BIN still at 0x808.
               OdpojSignal();



           }

        }








    }
}
