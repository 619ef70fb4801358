/*
 * Runs two board test sequences against the parameter rows bound to frm.grid, and each nested
 * class has its own Parametry entry point. Parametry picks the rows to test, opens the tester,
 * sends each parameter that has no value yet through a switch to a private step method, and closes
 * the tester in a finally block. A step sets the BIN, Z, MUX, DMUX and M settings, waits a fixed
 * number of milliseconds, obtains a value and writes it with frm.Uloz_do_table, usually under both
 * a _MIN and a _MAX name. It then ends with its class's OdpojSignal. The steps share the static
 * frm and tester objects and whatever hardware settings the previous step left.
 */
namespace Testovani
{
   using System;
   using System.Data;


   
   using Ciselniky;


   using System.IO.Ports;
   

   internal static partial class Testy
   {
      /// <summary>
      /// Groups the first sequence, whose tester name is chosen by GetPPZ and whose steps each
      /// finish with this class's OdpojSignal.
      /// </summary>
      public static class PSE_DR
      {
         /// <summary>
         /// Walks the chosen rows in table order, so steps run in the order the rows appear, not in
         /// the order of the cases below. One step can write several parameters. For example, after
         /// I_TP1_2_TP5Z_MIN runs for the first of its six rows, the other five are skipped,
         /// provided the stored values make Namereno return text for them.
         /// </summary>
         public static void Parametry()
         {
            DataTable tabulka = (DataTable)frm.grid.DataSource;
            try
            {
               // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken; otherwise
               // the empty filter makes Select return every row.
               DataRow[] pole = tabulka.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");

               // Returns before Tester_Open when nothing is selected; because the return is inside
               // try, the finally block still calls Tester_Close.
               if (((pole == null) || pole.Length.Equals(0)))
                  return;

               // The tester name is whatever GetPPZ returns for the table's PPZ rows and the
               // string PPZ321; the second argument, 10, is passed as is.
               Tester_Open(GetPPZ(tabulka.Select("PARAMETR = 'PPZ'"), "PPZ321"), 10);

               foreach (DataRow param in pole)
               {
                  string sParPar;
                  sParPar = param["PARAMETR"].ToString();
                  // Skips rows with an empty name and rows for which Namereno already returns
                  // text, so a rerun only fills parameters that have no value.
                  if (string.IsNullOrEmpty(sParPar) || !string.IsNullOrEmpty(Namereno(sParPar)))
                     continue;
                  // The grid is flashed for the parameter before its step starts.
                  frm.Blikej_gridem(sParPar);
                  // Names with no case here are passed over silently. Several names share a case
                  // because the called step writes all of them in one pass.
                  switch (sParPar)
                  {
                     case "POLE":
                     case "POLE_D_VYR_C":
                     case "TESTER_VYR_C":
                        Tester_identif();
                        break;

                     case "VER_DPS":
                        VER_DPS();
                        break;



                     case "KALIBZ0_6V": KALIBZ0_6V(); break;

                     case "I_TP1_2_TP5Z_MIN":
                     case "I_TP1_2_TP5Z_MAX":
                     case "U_TP1_4_TP5Z_MIN":
                     case "U_TP1_4_TP5Z_MAX":
                     case "U_TP4_5_TP5Z_MIN":
                     case "U_TP4_5_TP5Z_MAX":
                        // All six names go to one step that writes the current reading and both
                        // voltage readings together.
                        I_TP1_2_TP5Z_MIN(); break;

                     case "U_TP5_3_MIN":
                     case "U_TP5_3_MAX":
                        // This step can throw, and the exception ends the whole loop.
                        U_TP5_3_MIN(); break;


                     case "KALIBZ1_9V09": KALIBZ1_9V09(); break;

                     case "U_TP9_11_1_MIN":
                     case "U_TP9_11_1_MAX":
                        U_TP9_11_1_MIN(); break;

                     case "KALIBZ1_9V54": KALIBZ1_9V54(); break;

                     case "U_TP9_11_2_MIN":
                     case "U_TP9_11_2_MAX":
                        U_TP9_11_2_MIN(); break;

                     case "KALIBZ1_16V7": KALIBZ1_16V7(); break;

                     case "U_TP9_11_3_MIN":
                     case "U_TP9_11_3_MAX":
                        U_TP9_11_3_MIN(); break;

                     case "KALIBZ1_15V54": KALIBZ1_15V54(); break;

                     case "U_TP9_11_4_MIN":
                     case "U_TP9_11_4_MAX":
                        U_TP9_11_4_MIN(); break;

                     case "KALIBZ0_12V":   KALIBZ0_12V(); break;

                     case "U_TP5_3_0_MIN":
                     case "U_TP5_3_0_MAX":
                     case "U_TP6_11_0_MIN":
                     case "U_TP6_11_0_MAX":
                     case "U_TP8_11_0_MIN":
                     case "U_TP8_11_0_MAX":
                     case "U_TP9_11_0_MIN":
                     case "U_TP9_11_0_MAX":
                     case "IVST_12V_0_MIN":
                     case "IVST_12V_0_MAX":
                        U_TP5_3_0_MIN();
                        break;


                     case "U_TP5_3_Z_MIN":
                     case "U_TP5_3_Z_MAX":
                     case "U_TP6_11_Z_MIN":
                     case "U_TP6_11_Z_MAX":
                     case "U_TP9_11_Z_MIN":
                     case "U_TP9_11_Z_MAX":
                     case "IVST_12V_Z_MIN":
                     case "IVST_12V_Z_MAX":
                        U_TP5_3_Z_MIN();
                        break;

                     case "PS_E_A_KALIBZ0P_12V":
                     case "PS_E_A_Iklid_MIN":
                     case "PS_E_A_Iklid_MAX":
                     case "PS_E_A_U_TP16_MIN":
                     case "PS_E_A_U_TP16_MAX":
                        // The calibration, the Iklid current and the TP16 voltage are all produced
                        // by one step.
                        PS_E_A_KALIBZ0P_12V();
                        break;
                  }
               }
            }
            finally
            {
               // Runs on a normal end, on the early return and on an exception from any step, such
               // as the one thrown by U_TP5_3_MIN, so the tester is closed in every case; the
               // exception still propagates out of Parametry.
               Tester_Close();
            }

         }

         /*Odpojení signálu*/
         private static void OdpojSignal()
         {
            // Puts the hardware into its rest state: BIN 0, both Z values 0, every MUX ZADNY and
            // every DMUX 0. A step that leaves a setting unset, such as PS_E_A_KALIBZ0P_12V with
            // BIN, inherits this state from the step before it.
            BINNastav(0);
            ZNastav(0, 0);

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

            MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
            // Gives a 100 ms gap before the next step starts changing settings.
            wait.ms(100);
         }


         private static void KALIBZ0_6V()
         {
            string par = "KALIBZ0_6V";

            // Sets BIN 0x10, connects MUX4 to TP4 and MUX6 to TP2, and puts 6 V on the first Z
            // value before the 500 ms wait and the calibration call.
            BINNastav(0x10);

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.ZADNY, Tester.MUX4.TP4, Tester.MUX5.ZADNY, Tester.MUX6.TP2, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 0, 0, 2, 0, 5, 0);

            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            ZNastav(6, 0);
            wait.ms(500);
            
            // KalibZ0q receives 6, 6 and 0.2; its return value is stored only under KALIBZ0_6V,
            // with no MAX twin.
            double _hodn = tester.KalibZ0q(6, 6, 0.2);
            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            OdpojSignal();
         }


         private static void I_TP1_2_TP5Z_MIN()
         {
            string par = "I_TP1_2_TP5Z_MIN";

            // BIN 0x10 and the 6 V Z value match KALIBZ0_6V, and they stay set for all three
            // readings in this step because nothing later in it changes them.
            BINNastav(0x10);
            wait.ms(100);
            ZNastav(6, 0);
            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
            // The current reading uses the PLUS100MA_PROUD range with every MUX released.
            MNastav(Tester.MERVST.PLUS100MA_PROUD, 0);
            wait.ms(500);
            double _hodn;
            // CekejNaInterval fills _hodn for this parameter and is given 3, 100, 3000 and 500;
            // the same value is then written under both the MIN and MAX names.
            CekejNaInterval(par, out _hodn, 3, 100, 3000, 500);
            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("I_TP1_2_TP5Z_MAX", _hodn.ToString(), 3);



            par = "U_TP1_4_TP5Z_MIN";
            // Switches to MUX2 on TP5Z and MUX6 on TP2 on the MINUS10V_PLUS10V range, then waits
            // 200 ms before MCti fills the value.
            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.TP5Z, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP2, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 2, 0, 0, 0, 2, 0);
            MNastav(Tester.MERVST.MINUS10V_PLUS10V, 0);
            wait.ms(200);
            MCti(out _hodn);
            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP1_4_TP5Z_MAX", _hodn.ToString(), 3);



            par = "U_TP4_5_TP5Z_MIN";
            // The range stays the same as in the previous reading, so the MNastav call below sets
            // it again unchanged; only the MUX0 on TP4 and MUX6 on TP5 routing differs.
            MUXNastav(Tester.MUX0.TP4, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP5, Tester.MUX7.ZADNY);
            DMUXNastav(6, 0, 0, 0, 0, 0, 2, 0);
            MNastav(Tester.MERVST.MINUS10V_PLUS10V, 0);
            wait.ms(200);
            MCti(out _hodn);
            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP4_5_TP5Z_MAX", _hodn.ToString(), 3);

            OdpojSignal();
         }


         private static void U_TP5_3_MIN()
         {
            string par = "U_TP5_3_MIN";

            // Uses BIN 0x60 with the first Z value at 12.5 V and reads between TP3 and TP2 on the
            // PLUS1V_PLUS1V range.
            BINNastav(0x60);

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.TP3, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP2, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0);

            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            ZNastav(12.5, 0);
            wait.ms(200);
            double _hodn;
            MCti(out _hodn);
            // The reading is scaled by 16, so a reading of 0.75 is stored as 12.0; both MIN and
            // MAX get the scaled value.
            _hodn = _hodn * 16;

            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP5_3_MAX", _hodn.ToString(), 3);

            // The hardware is reset before the check, so it is already at rest if the exception
            // below is thrown.
            OdpojSignal();
            // If Stav reports false for either name, the exception stops Parametry from running
            // any further rows in this pass.
            if (!Testy.Stav(par) || !Testy.Stav("U_TP5_3_MAX")) throw new Exception("Nelze pokračovat v měření");
         }



         private static void KALIBZ1_9V09()
         {
            string par = "KALIBZ1_9V09";

            // The four Z1 calibrations share BIN 0x120 and the MUX2 TP3 / MUX6 TP2 path with DMUX
            // 7 on both; they differ only in the second Z value and the arguments to KalibZ1q.
            BINNastav(0x120);

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.TP3, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP2, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 7, 0, 0, 0, 7, 0);

            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            ZNastav(0, 0.09);
            wait.ms(200);

            // In each of the four KalibZ1q calls, the first argument is 9 more than the second,
            // and the second equals the Z value set above: 9.09 = 9 + 0.09 here, and 16.7 = 9 +
            // 7.7 in KALIBZ1_16V7.
            double _hodn = tester.KalibZ1q(9.09, 0.09, 0.1);
            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            OdpojSignal();
         }



         private static void U_TP9_11_1_MIN()
         {
            string par = "U_TP9_11_1_MIN";

            // Each U_TP9_11_n step keeps the BIN value and second Z value of its matching
            // calibration. It reads TP3 through DMUX 3 against TP2 on MUX7 with DMUX 1, and waits
            // 500 ms instead of 200 ms.
            BINNastav(0x120);

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.TP3, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.TP2);
            DMUXNastav(0, 0, 3, 0, 0, 0, 0, 1);

            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            // Like the other Z1 measurements, this one sets 0.09 V on the second supply argument
            // and leaves the first at 0.
            ZNastav(0, 0.09);
            wait.ms(500);
            double _hodn;
            MCti(out _hodn);

            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP9_11_1_MAX", _hodn.ToString(), 3);

            OdpojSignal();

         }


         private static void KALIBZ1_9V54()
         {
            string par = "KALIBZ1_9V54";

            BINNastav(0x120);

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.TP3, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP2, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 7, 0, 0, 0, 7, 0);

            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            ZNastav(0, 0.54);
            wait.ms(200);

            double _hodn = tester.KalibZ1q(9.54, 0.54, 0.1);
            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            OdpojSignal();

         }


         private static void U_TP9_11_2_MIN()
         {
            string par = "U_TP9_11_2_MIN";

            BINNastav(0x120);

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.TP3, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.TP2);
            DMUXNastav(0, 0, 3, 0, 0, 0, 0, 1);

            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            // This sets 0.54 V, the level that the KALIBZ1_9V54 calibration used
            // just before it.
            ZNastav(0, 0.54);
            wait.ms(500);
            double _hodn;
            MCti(out _hodn);

            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP9_11_2_MAX", _hodn.ToString(), 3);

            OdpojSignal();
         }


         private static void KALIBZ1_16V7()
         {
            string par = "KALIBZ1_16V7";

            BINNastav(0x120);

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.TP3, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP2, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 7, 0, 0, 0, 7, 0);

            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            ZNastav(0, 7.7);
            wait.ms(200);

            // The third KalibZ1q argument is 0.2 here and in KALIBZ1_15V54, compared with 0.1 for
            // the two lower levels.
            double _hodn = tester.KalibZ1q(16.7, 7.7, 0.2);
            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            OdpojSignal();
         }


         private static void U_TP9_11_3_MIN()
         {
            string par = "U_TP9_11_3_MIN";

            BINNastav(0x120);

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.TP3, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.TP2);
            DMUXNastav(0, 0, 3, 0, 0, 0, 0, 1);

            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            // 7.7 V is the second Z value that KALIBZ1_16V7 also sets.
            ZNastav(0, 7.7);
            wait.ms(500);
            double _hodn;
            MCti(out _hodn);

            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP9_11_3_MAX", _hodn.ToString(), 3);

            OdpojSignal();

         }

         private static void KALIBZ1_15V54()
         {
            string par = "KALIBZ1_15V54";

            BINNastav(0x120);

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.TP3, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP2, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 7, 0, 0, 0, 7, 0);

            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            ZNastav(0, 6.54);
            wait.ms(200);

            double _hodn = tester.KalibZ1q(15.54, 6.54, 0.2);
            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            OdpojSignal();
         }


         private static void U_TP9_11_4_MIN()
         {
            string par = "U_TP9_11_4_MIN";

            BINNastav(0x120);

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.TP3, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.TP2);
            DMUXNastav(0, 0, 3, 0, 0, 0, 0, 1);

            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            // 6.54 V is the second Z value that KALIBZ1_15V54 also sets.
            ZNastav(0, 6.54);
            wait.ms(500);
            double _hodn;
            MCti(out _hodn);

            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP9_11_4_MAX", _hodn.ToString(), 3);

            OdpojSignal();
         }

         private static void KALIBZ0_12V()
         {
            string par = "KALIBZ0_12V";

            // Uses BIN 0 with MUX0 on TP1 and MUX6 on TP2, each through DMUX 1, and the first Z
            // value at 12 V.
            BINNastav(0x00);

            MUXNastav(Tester.MUX0.TP1, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP2, Tester.MUX7.ZADNY);
            DMUXNastav(1, 0, 0, 0, 0, 0, 1, 0);

            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            ZNastav(12, 0);
            wait.ms(500);

            // KalibZ0q gets 12, 12 and 0.2, following the 6 V calibration's pattern of two equal
            // first arguments.
            double _hodn = tester.KalibZ0q(12, 12, 0.2);
            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            OdpojSignal();

         }



         private static void U_TP5_3_0_MIN()
         {
            string par = "U_TP5_3_0_MIN";

            // All five readings in this step run with BIN 0 and the 12 V first Z value, which are
            // set once at the top.
            BINNastav(0x00);

            // The first reading uses MUX0 on TP4 through DMUX 6 and MUX2 on TP3 through DMUX 5.
            MUXNastav(Tester.MUX0.TP4, Tester.MUX1.ZADNY, Tester.MUX2.TP3, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.ZADNY);
            DMUXNastav(6, 0, 5, 0, 0, 0, 0, 0);

            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            ZNastav(12, 0);
            wait.ms(500);
            double _hodn;
            MCti(out _hodn);

            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP5_3_0_MAX", _hodn.ToString(), 3);





            par = "U_TP6_11_0_MIN";

            // The next three voltage readings only change MUX and DMUX and keep the PLUS1V_PLUS1V
            // range set above. None of them calls MNastav, so the current reading has to stay
            // last.
            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.TP6, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.TP2);
            DMUXNastav(0, 0, 0, 2, 0, 0, 0, 1);
            wait.ms(200);
            MCti(out _hodn);

            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP6_11_0_MAX", _hodn.ToString(), 3);




            par = "U_TP8_11_0_MIN";

            // TP8 comes in through MUX5 with DMUX 1, against TP2 on MUX7.
            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.TP8, Tester.MUX6.ZADNY, Tester.MUX7.TP2);
            DMUXNastav(0, 0, 0, 0, 0, 1, 0, 1);
            wait.ms(200);
            MCti(out _hodn);
            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP8_11_0_MAX", _hodn.ToString(), 3);




            par = "U_TP9_11_0_MIN";
            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.TP9, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.TP2);
            DMUXNastav(0, 0, 0, 1, 0, 0, 0, 1);
            wait.ms(200);
            MCti(out _hodn);
            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP9_11_0_MAX", _hodn.ToString(), 3);



            par = "IVST_12V_0_MIN";

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

            // Switching to the current range with every MUX released gives the IVST value; this is
            // the only MNastav change in the step.
            MNastav(Tester.MERVST.PLUS100MA_PROUD, 0);
            wait.ms(200);
            MCti(out _hodn);


            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("IVST_12V_0_MAX", _hodn.ToString(), 3);
            OdpojSignal();
         }




         private static void U_TP5_3_Z_MIN()
         {
            string par = "U_TP5_3_Z_MIN";

            // Follows the same sequence as U_TP5_3_0_MIN, but with BIN 0x200, TP1 with TP2 for the
            // first reading, and no TP8 reading.
            BINNastav(0x200);

            MUXNastav(Tester.MUX0.TP1, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP2, Tester.MUX7.ZADNY);
            DMUXNastav(1, 0, 0, 0, 0, 0, 1, 0);

            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            ZNastav(12, 0);
            wait.ms(500);
            double _hodn;
            MCti(out _hodn);

            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP5_3_Z_MAX", _hodn.ToString(), 3);





            par = "U_TP6_11_Z_MIN";

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.TP6, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.TP2);
            DMUXNastav(0, 0, 0, 2, 0, 0, 0, 1);
            wait.ms(200);
            MCti(out _hodn);

            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP6_11_Z_MAX", _hodn.ToString(), 3);




            par = "U_TP9_11_Z_MIN";


            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.TP9, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.TP2);
            DMUXNastav(0, 0, 0, 1, 0, 0, 0, 1);

            // This MNastav call repeats the range already set at the top of the step.
            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            wait.ms(200);
            MCti(out _hodn);

            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("U_TP9_11_Z_MAX", _hodn.ToString(), 3);



            par = "IVST_12V_Z_MIN";

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

            // The current reading comes last, after the voltage readings, with every MUX released.
            MNastav(Tester.MERVST.PLUS100MA_PROUD, 0);
            wait.ms(200);
            MCti(out _hodn);


            frm.Uloz_do_table(par, _hodn.ToString(), 3);
            frm.Uloz_do_table("IVST_12V_Z_MAX", _hodn.ToString(), 3);
            OdpojSignal();

         }






         private static void PS_E_A_KALIBZ0P_12V()
         {
            string par = "PS_E_A_KALIBZ0P_12V";
            // There is no BINNastav call here, so BIN keeps whatever the previous step left; after
            // any earlier OdpojSignal it is 0.
            ZNastav(12, 0);
            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.TP3, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP2, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 4, 0, 0, 0, 3, 0);
            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            wait.ms(500);
            // Uses KalibZ0 with 12 and 0.20 rather than the tester.KalibZ0q used elsewhere, and
            // stores with 2 where the other steps in this class use 3.
            double _hodn = KalibZ0(12, 0.20);
            frm.Uloz_do_table(par, _hodn.ToString(), 2);


            // The current reading keeps the TP3/TP2 path from the calibration, unlike the IVST
            // readings, which release every MUX first.
            ZNastav(12, 0);
            par = "PS_E_A_Iklid_MIN";
            MNastav(Tester.MERVST.PLUS100MA_PROUD, 0);
            wait.ms(500);

            MCti(out _hodn);
            frm.Uloz_do_table(par, _hodn.ToString(), 2);
            frm.Uloz_do_table("PS_E_A_Iklid_MAX", _hodn.ToString(), 2);



            par = "PS_E_A_U_TP16_MIN";
            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.TP6, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP2, Tester.MUX7.ZADNY);
            // Reads TP6 through DMUX 3 against TP2 through DMUX 2, back on the PLUS1V_PLUS1V
            // range, with only a 100 ms wait.
            DMUXNastav(0, 0, 0, 3, 0, 0, 2, 0);
            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);
            wait.ms(100);
            MCti(out _hodn);
            frm.Uloz_do_table(par, _hodn.ToString(), 2);
            frm.Uloz_do_table("PS_E_A_U_TP16_MAX", _hodn.ToString(), 2);


            OdpojSignal();
         }

      }
      /// <summary>
      /// Groups the second sequence: a T_REF value from TeplCti, an R1 value, and LED1 and LED2
      /// values, the last three averaged by CtiPrumer.
      /// </summary>
      public static class elcor3_d_led_SELNEZO
      {
         private const int
           repeatCom = 20;

         /// <summary>
         /// Uses the same row selection, skip rule and finally-based close as PSE_DR.Parametry, but
         /// the tester name is the fixed string PPZ334.
         /// </summary>
         public static void Parametry()
         {
            DataTable tabulka = (DataTable)frm.grid.DataSource;
            try
            {
               DataRow[] pole = tabulka.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");

               if (((pole == null) || pole.Length.Equals(0)))
                  return;

               Tester_Open("PPZ334", 10);

               foreach (DataRow param in pole)
               {
                  string sParPar;
                  sParPar = param["PARAMETR"].ToString();
                  if (string.IsNullOrEmpty(sParPar) || !string.IsNullOrEmpty(Namereno(sParPar)))
                     continue;
                  frm.Blikej_gridem(sParPar);
                  // Unlisted names are passed over; the LED1 and LED2 rows share one step that
                  // measures both.
                  switch (sParPar)
                  {
                     case "POLE":
                     case "POLE_D_VYR_C":
                     case "TESTER_VYR_C":
                        Tester_identif();
                        break;

                     case "VER_DPS":
                        VER_DPS();
                        break;

                     case "T_REF":
                        T_REF();
                        break;

                     case "R1_MIN":               
                     case "R1_MAX":
                        R1_MIN();
                        break;

                     case "LED1_MIN":
                     case "LED1_MAX":
                     case "LED2_MIN":
                     case "LED2_MAX":
                        LED1_MIN();
                        break;

                  }
               }
            }
            finally
            {
               Tester_Close();
            }         
         }

         /*Odpojení signálu*/
         private static void OdpojSignal()
         {
            // Unlike the PSE_DR reset, this one keeps MUX2 on TP5 and MUX6 on TP2 connected during
            // a 2000 ms pause, then releases MUX2 so that only MUX6 on TP2 stays connected.
            BINNastav(0);
            ZNastav(0, 0);

            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.TP5, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP2, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

            MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
            wait.ms(2000);

            // Leaves MUX6 on TP2 connected; T_REF sets no MUX, so it runs with this state whenever
            // an earlier step has already ended.
            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP2, Tester.MUX7.ZADNY);
         }

         private static void T_REF()
         {
            string par = "T_REF";
            // Only the range is set here; BIN, Z and MUX keep their previous state before TeplCti
            // supplies the value.
            MNastav(Tester.MERVST.PLUS1V_PLUS1V, 0);                      
            double _hodn = TeplCti();
            frm.Uloz_do_table(par, _hodn.ToString(), 2);
            OdpojSignal();
         }


         private static void R1_MIN()
         {
            // Connects MUX2 to TP4 and MUX6 to TP5 with every DMUX at 0, BIN 0, both Z values 0
            // and the MODBUSREG_MODBUS range, then waits 1000 ms.
            MUXNastav(Tester.MUX0.ZADNY, Tester.MUX1.ZADNY, Tester.MUX2.TP4, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.TP5, Tester.MUX7.ZADNY);
            DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
            BINNastav(0);
            MNastav(Tester.MERVST.MODBUSREG_MODBUS, 0);
            ZNastav(0, 0);
            wait.ms(1000);
            double _hodn;
            // CtiPrumer fills _hodn and is given 100 and 500; the result is written to both R1
            // names.
            CtiPrumer(out _hodn, 100, 500);
            frm.Uloz_do_table("R1_MIN", _hodn.ToString(), 2);
            frm.Uloz_do_table("R1_MAX", _hodn.ToString(), 2);
            OdpojSignal();
         }

         private static void LED1_MIN()
         {
            MUXNastav(Tester.MUX0.TP1, Tester.MUX1.ZADNY, Tester.MUX2.ZADNY, Tester.MUX3.ZADNY, Tester.MUX4.ZADNY, Tester.MUX5.ZADNY, Tester.MUX6.ZADNY, Tester.MUX7.ZADNY);
            DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
            BINNastav(0);
            // Selects MODBUS_REGISTR, a different MERVST member from the MODBUSREG_MODBUS used by
            // R1_MIN, and sets the first Z value to 3.3 V.
            MNastav(Tester.MERVST.MODBUS_REGISTR, 0);
            ZNastav(3.3, 0);
            wait.ms(500);
            double _hodn;
            // The first reading, with MUX0 on TP1 through DMUX 7, goes to both LED1 names.
            CtiPrumer(out _hodn, 100, 500);
            frm.Uloz_do_table("LED1_MIN", _hodn.ToString(), 2);
            frm.Uloz_do_table("LED1_MAX", _hodn.ToString(), 2);

            // Only DMUX0 changes, from 7 to 0, while MUX and supply stay the same; after 200 ms
            // the second reading goes to both LED2 names.
            DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
            wait.ms(200);
            CtiPrumer(out _hodn, 100, 500);
            frm.Uloz_do_table("LED2_MIN", _hodn.ToString(), 2);
            frm.Uloz_do_table("LED2_MAX", _hodn.ToString(), 2);

            OdpojSignal();

         }

      }
   }
}
