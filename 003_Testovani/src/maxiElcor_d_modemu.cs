/*
 * Runs modem-board measurements on the tester, one private routine per result name. Each routine
 * sets the supply with ZNastav or NapajeniKalibrovane, routes signals with MUXNastav and
 * DMUXNastav, picks a meter range with MNastav, waits, reads with MCti or an averaging helper, and
 * stores the value with frm.Uloz_do_table. Routines that store a _MIN and a _MAX name write the
 * same number to both. Several routines drive BIN through 64, 96 and back to 64 before measuring,
 * and some read a voltage first and then reset the supply from it. The helper region holds retry
 * counts and AT command strings for the serial checks.
 */
using System;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class maxiElcor_d_modemu
        { 
            /// <summary>
            /// Maximální proud spotřebovaný modemem v základním stavu s aktivní bateriovou napájecí linií 3,7V (Pspot131)
            /// </summary>
            private static void dU7_2()
            {
                // The result is built from two readings taken on the V_DC_5 range. The first is
                // taken with the fourth DMUX argument at 4 and the second with it at 5.
                string param = "dU7_2_MIN";
                double d_ui0;
                double d_uin;

                Testy.ZNastav(7.2, 0);
                // MUX4 and MUX5 stay at TL here, while dU12 and dU4 route them to Baterie_12.
                Testy.MUXNastav(Tester.MUX0.TL, Tester.MUX1.TL, Tester.MUX2.Nika, Tester.MUX3.nyni_V_PROUD, Tester.MUX4.TL, Tester.MUX5.TL, Tester.MUX6.NE, Tester.MUX7.TL);
                Testy.DMUXNastav(0, 0, 1, 4, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.V_DC_5, 0);

                // The outputs are driven to 64, then to 96 for 2 s, then back again.
                // The 6 s and 2 s waits set how long each state lasts, so shortening them changes
                // the state the board is in when it is measured.
                Testy.BINNastav(64);
                Testy.wait.ms(6000);
                Testy.BINNastav(96);
                Testy.wait.ms(2000);
                Testy.BINNastav(64);

                // This 500 ms pause separates the last BIN change from the first reading.
                Testy.wait.ms(500);

                Testy.MCti(out d_ui0);
                // Only the fourth DMUX argument changes, from 4 to 5, and a 500 ms wait follows
                // before the second reading.
                Testy.DMUXNastav(0,0,1,5,0,0,0,0);
                Testy.wait.ms(500);
                Testy.MCti(out d_uin);


                // The first reading enters as an absolute value, so its sign does not affect the
                // sum, and the sum is divided by 19.5. For example, readings -0.25 and 0.14 give
                // (0.25 + 0.14) / 19.5 = 0.02. The result overwrites d_ui0.
                d_ui0 = (Math.Abs(d_ui0) + d_uin) / 19.5;

                // One measurement fills both limit rows, because the same value is stored under
                // the _MIN name and the _MAX name.
                Testy.frm.Uloz_do_table(param, d_ui0.ToString(), 3);
                Testy.frm.Uloz_do_table("dU7_2_MAX", d_ui0.ToString(), 3);
              }

            /// <summary>
            /// Maximální proud v základním stavu při napájení z baterie 12 V (Pspot121)
            /// </summary>
            private static void dU12()
            {
                string param = "dU12_MIN";
                double d_ui0;
                double d_uin;

                Testy.ZNastav(12.2, 0);
                // MUX4 and MUX5 switch to Baterie_12, and the sixth DMUX argument is 6 in both
                // DMUX settings. A plain 2 s wait replaces the BIN sequence used in dU7_2.
                Testy.MUXNastav(Tester.MUX0.TL, Tester.MUX1.TL, Tester.MUX2.Nika, Tester.MUX3.nyni_V_PROUD, Tester.MUX4.Baterie_12, Tester.MUX5.Baterie_12, Tester.MUX6.NE, Tester.MUX7.TL);

                Testy.DMUXNastav(0, 0, 1, 4, 0, 6, 0, 0);
                Testy.MNastav(Tester.MERVST.V_DC_5, 0);

                Testy.wait.ms(2000);

                Testy.MCti(out d_ui0);
                Testy.DMUXNastav(0,0,1,5,0,6,0,0);
                Testy.wait.ms(500);
                Testy.MCti(out d_uin);


                // This uses the same formula as dU7_2, the absolute first reading plus the second,
                // divided by 19.5.
                d_ui0 = (Math.Abs(d_ui0) + d_uin) / 19.5;

                Testy.frm.Uloz_do_table(param, d_ui0.ToString(),3);
                Testy.frm.Uloz_do_table("dU12_MAX", d_ui0.ToString(), 3);
            }


            /// <summary>
            /// Proud spotřebovaný modemem při hodnotě napájecího napětí 3,8 V po napájení z baterie a démonstrování nedostatku napájení (LowBattTest) (Pspot132)
            /// </summary>
            private static void U4_38()
            {
                string param = "U4_38_MIN";
                double temp;
                
                Testy.ZNastav(4.0, 0);
 
                Testy.MUXNastav(Tester.MUX0.TL, Tester.MUX1.TL, Tester.MUX2.TL, Tester.MUX3.nyni_V_PROUD, Tester.MUX4.Baterie_12, Tester.MUX5.Baterie_12, Tester.MUX6.NE, Tester.MUX7.TL);
                Testy.DMUXNastav(0, 0, 0, 2, 0, 6, 0, 0);
                Testy.MNastav(Tester.MERVST.V_DC_5, 0);

                // param, the _MIN name, is passed to the helper, and the averaged value comes back
                // through temp. That value is then stored under both names.
                Testy.CekejNaIntervalPrumerMin(param, out temp, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(param, temp.ToString(), 3);
                Testy.frm.Uloz_do_table("U4_38_MAX", temp.ToString(), 3);
            }

            private static void U4_38_2()
            {
                string param = "U4_38_2_MIN";
                double temp;

                Testy.ZNastav(4.0, 0);

                // The steps match U4_38, except that MUX4, MUX5 and the sixth DMUX argument stay
                // at TL or 0. The BIN 64-96-64 sequence also runs before the averaged reading.
                Testy.MUXNastav(Tester.MUX0.TL, Tester.MUX1.TL, Tester.MUX2.TL, Tester.MUX3.nyni_V_PROUD, Tester.MUX4.TL, Tester.MUX5.TL, Tester.MUX6.NE, Tester.MUX7.TL);
                Testy.DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.V_DC_5, 0);

                Testy.BINNastav(64);
                Testy.wait.ms(6000);
                Testy.BINNastav(96);
                Testy.wait.ms(2000);
                Testy.BINNastav(64);

                Testy.CekejNaIntervalPrumerMin(param, out temp, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(param, temp.ToString(), 3);
                Testy.frm.Uloz_do_table("U4_38_2_MAX", temp.ToString(), 3);
            }

            /// <summary>
            /// Proud spotřebovaný modemem při hodnotě napájecího napětí z pevného zdroje 3,8 V a démonstrování nedostatku napájení (LowBattTest) (Pspot134)
            /// </summary>
            private static void U4_38Z()
            {
                string param = "U4_38Z_MIN";
                double result;

                // NapajeniKalibrovane replaces ZNastav here, and this routine sets no MUX of its
                // own, so routing depends on that call and on the state left by earlier steps.
                NapajeniKalibrovane(4, true);

                Testy.DMUXNastav(0, 0, 0, 2, 0, 6, 0, 0);
                Testy.MNastav(Tester.MERVST.V_DC_5, 0);

                Testy.CekejNaIntervalPrumerMin(param, out result, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(param, result.ToString(),3);
                Testy.frm.Uloz_do_table("U4_38Z_MAX", result.ToString(),3);
            }

            /// <summary>
            /// Proud spotřebovaný modemem při hodnotě napájecího napětí z pevného zdroje 3,8 V po napájení z baterie 12 V a démonstrování nedostatku napájení (LowBattTest) (Pspot136)
            /// </summary>
            private static void U4_38Z_2()
            {
                string param = "U4_38Z_2_MIN";
                double temp;
          
                Testy.ZNastav(4.0, 0);
                Testy.wait.ms(500);

                Testy.MUXNastav(Tester.MUX0.TL, Tester.MUX1.TL, Tester.MUX2.Nika, Tester.MUX3.nyni_V_PROUD, Tester.MUX4.TL, Tester.MUX5.TL, Tester.MUX6.NE, Tester.MUX7.TL);
                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 2, 0);
                Testy.MNastav(Tester.MERVST.V_DC_5, 0);

                Testy.wait.ms(500);
                Testy.BINNastav(64);
                Testy.wait.ms(6000);
                Testy.BINNastav(96);
                Testy.wait.ms(2000);
                Testy.BINNastav(64);
                Testy.wait.ms(500);
                // This first reading, at DMUX point 3 with the seventh argument at 2, only serves
                // to correct the supply below.
                Testy.MCti(out temp);

                // The supply is set to 8 minus the reading, so a higher reading lowers the supply.
                // For a reading of 3.9 V the supply becomes 4.1 V.
                Testy.ZNastav(8 - temp, 0);
                Testy.DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                // This reading follows the DMUX change after a settling wait, like the other
                // measurements in this file.
                Testy.wait.ms(500);
                // temp is reused, and this second reading replaces the value used for the
                // correction.
                Testy.MCti(out temp);

                Testy.frm.Uloz_do_table(param, temp.ToString(), 3); 
                Testy.frm.Uloz_do_table("U4_38Z_2_MAX", temp.ToString(), 3);

                // BIN is returned to 0 at the end, while U4_38_2, IIN4Z_2 and dU4_2 leave it at
                // 64.
                Testy.BINNastav(0);
            }

            /// <summary>
            /// Proud IINSZ spotřebovaný modemem v základním stavu s aktivní napájecí linií 3,7V (Pspot401)
            /// </summary>
            private static void IIN4Z()
            {
                string param = "IIN4Z_MIN";
                double temp;
                
                NapajeniKalibrovane(4, true);

                Testy.DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0);
                // The meter is on I_DC rather than V_DC_5, so the averaged value stored here comes
                // from the current range.
                Testy.MNastav(Tester.MERVST.I_DC, 0);

                Testy.CekejNaIntervalPrumerMin(param, out temp, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(param, temp.ToString(), 3);
                Testy.frm.Uloz_do_table("IIN4Z_MAX", temp.ToString(), 3);
            }

            /// <summary>
            /// Proud IINSZ spotřebovaný modemem v základním stavu z pevného zdroje 3,8 V po napájení z baterie 12 V (Pspot403
            /// </summary>
            private static void IIN4Z_2()
            {
                string param = "IIN4Z_2_MIN";
                double temp;
                
                Testy.ZNastav(4.0, 0);
                Testy.wait.ms(500);
                
                Testy.MUXNastav(Tester.MUX0.TL, Tester.MUX1.TL, Tester.MUX2.Nika, Tester.MUX3.nyni_V_PROUD, Tester.MUX4.TL, Tester.MUX5.TL, Tester.MUX6.NE, Tester.MUX7.TL);
                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 2, 0);
                Testy.MNastav(Tester.MERVST.V_DC_5, 0);

                Testy.BINNastav(64);
                Testy.wait.ms(6000);
                Testy.BINNastav(96);
                Testy.wait.ms(2000);
                Testy.BINNastav(64);
                Testy.wait.ms(500);
                // This reading is taken at DMUX point 3 on the V_DC_5 range and only feeds the
                // supply correction below.
                Testy.MCti(out temp);

                // The supply is corrected to 8 minus the reading, as in U4_38Z_2. Then the DMUX
                // leaves the voltage point, as in IIN7Z_2, and the meter is switched to DC current
                // before the averaged reading.
                Testy.ZNastav(8 - temp, 0);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                Testy.MNastav(Tester.MERVST.I_DC, 0);
                // temp is overwritten by the averaged current reading, which is the value stored
                // under both names.
                Testy.CekejNaIntervalPrumerMin(param, out temp, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(param, temp.ToString(), 3);
                Testy.frm.Uloz_do_table("IIN4Z_2_MAX", temp.ToString(), 3);           
            }

            private static void dU4()
            {
                string param = "dU4_MIN"; 
                double d_ui0;
                double d_uin;

                // This follows the same sequence as dU12, with Baterie_12 routing and a 2 s wait,
                // but the supply is 4.0 V instead of 12.2 V.
                Testy.ZNastav(4.0, 0);
                Testy.MUXNastav(Tester.MUX0.TL, Tester.MUX1.TL, Tester.MUX2.Nika, Tester.MUX3.nyni_V_PROUD, Tester.MUX4.Baterie_12, Tester.MUX5.Baterie_12, Tester.MUX6.NE, Tester.MUX7.TL);
                Testy.DMUXNastav(0, 0, 1, 4, 0, 6, 0, 0);
                Testy.MNastav(Tester.MERVST.V_DC_5, 0);

                Testy.wait.ms(2000);

                Testy.MCti(out d_ui0);
                Testy.DMUXNastav(0,0,1,5,0,6,0,0);
                Testy.wait.ms(500);
                Testy.MCti(out d_uin);

                d_ui0 = (Math.Abs(d_ui0) + d_uin) / 19.5;

                Testy.frm.Uloz_do_table(param, d_ui0.ToString(), 3);
                Testy.frm.Uloz_do_table("dU4_MAX", d_ui0.ToString(), 3);
            }

            private static void dU4_2()
            {
                string param = "dU4_2_MIN"; 
                double d_ui0;
                double d_uin;

                // This follows the same sequence as dU7_2, with the BIN 64-96-64 steps and the
                // same two-point formula, but at a 4.0 V supply.
                Testy.ZNastav(4.0, 0);
                Testy.MUXNastav(Tester.MUX0.TL, Tester.MUX1.TL, Tester.MUX2.Nika, Tester.MUX3.nyni_V_PROUD, Tester.MUX4.TL, Tester.MUX5.TL, Tester.MUX6.NE, Tester.MUX7.TL);
                Testy.DMUXNastav(0, 0, 1, 4, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.V_DC_5, 0);

                Testy.BINNastav(64);
                Testy.wait.ms(6000);
                Testy.BINNastav(96);
                Testy.wait.ms(2000);
                Testy.BINNastav(64);

                Testy.wait.ms(500);
                
                Testy.MCti(out d_ui0);
                Testy.DMUXNastav(0,0,1,5,0,0,0,0);
                Testy.wait.ms(500);
                Testy.MCti(out d_uin);


                d_ui0 = (Math.Abs(d_ui0) + d_uin) / 19.5;

                Testy.frm.Uloz_do_table(param, d_ui0.ToString(), 3);
                Testy.frm.Uloz_do_table("dU4_2_MAX", d_ui0.ToString(), 3);
            }


            private static void LED_MODEM()
            {
                string param = "LED_MODEM_MIN";
                double result;

                Testy.ZNastav(7.2, 0);
                Testy.MUXNastav(Tester.MUX0.TL, Tester.MUX1.TL, Tester.MUX2.TL, Tester.MUX3.PRMIY_Ctyrka, Tester.MUX4.TL, Tester.MUX5.TL, Tester.MUX6.NE, Tester.MUX7.TL);
                // This routine makes no MNastav call, and the value comes from tester.TCti rather
                // than MCti.
                Testy.DMUXNastav(0, 0, 0, 7, 0, 0, 2, 0);

                Testy.BINNastav(64);
                Testy.wait.ms(6000);
                
                // TStart is issued only after 6 s at BIN 64, and ChybaTester runs straight after
                // it. TCti is read after a further 6 s.
                Testy.tester.TStart(true);
                ChybaTester();
                Testy.wait.ms(6000);


                result = Testy.tester.TCti();

                Testy.frm.Uloz_do_table(param, result.ToString(),3);
                Testy.frm.Uloz_do_table("LED_MODEM_MAX", result.ToString(),3);
            }


            private static void BAT_ERR()
            {
                string param = "BAT_ERR_1";
                double d_ui0;

                // Two supply levels are checked in order: 3.4 V, stored as BAT_ERR_1, then 3.2 V,
                // stored as BAT_ERR_0. Each level gets its own NapajeniKalibrovane call and the
                // same DMUX setting.
                NapajeniKalibrovane(3.4, false);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0);

                // CekejNaInterval returns its reading through d_ui0, and the same variable is
                // reused for the second level.
                Testy.CekejNaInterval(param, out d_ui0, 0, 3, 200, 10000, 1000);
                Testy.frm.Uloz_do_table(param, d_ui0.ToString(),3);
                               
                param = "BAT_ERR_0";
                NapajeniKalibrovane(3.2, false);

                Testy.DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0);

                Testy.CekejNaInterval(param, out d_ui0, 0, 3, 200, 10000, 1000);
                Testy.frm.Uloz_do_table(param, d_ui0.ToString(), 3); 
            }

            private static void BAT_ERR2()
            {
                string param = "BAT_ERR2_1";
                double result;


                NapajeniKalibrovane(3.4, false);

                Testy.MUXNastav(Tester.MUX0.TL, Tester.MUX1.TL, Tester.MUX2.TL, Tester.MUX3.nyni_V_PROUD, Tester.MUX4.TL, Tester.MUX5.TL, Tester.MUX6.NE, Tester.MUX7.TL);
                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 2, 0);
                Testy.MNastav(Tester.MERVST.V_DC_5, 0);

                Testy.BINNastav(64);
                Testy.wait.ms(6000);
                Testy.BINNastav(96);
                Testy.wait.ms(2000);
                Testy.BINNastav(64);
                Testy.wait.ms(500);
                // This reading at DMUX point 3 sets the supply on the next line as 6.8 minus the
                // reading. A reading of 3.4 gives 3.4 V.
                Testy.MCti(out result);

                Testy.ZNastav(6.8 - result, 0);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 2, 0);
                Testy.MNastav(Tester.MERVST.V_DC_5, 0);
                // After the correction, DMUX drops the point-3 selection but keeps the seventh
                // argument at 2 before the timed reading.
                Testy.CekejNaInterval(param, out result, 0, 3, 200, 10000, 1000);
                Testy.frm.Uloz_do_table(param, result.ToString(), 3);
                param = "BAT_ERR2_0";

                // The second level repeats the routing but runs no BIN sequence, so the board
                // stays in the state the first level left it in. MCti also reads right after
                // MNastav.
                NapajeniKalibrovane(3.2, false);

                Testy.MUXNastav(Tester.MUX0.TL, Tester.MUX1.TL, Tester.MUX2.TL, Tester.MUX3.nyni_V_PROUD, Tester.MUX4.TL, Tester.MUX5.TL, Tester.MUX6.NE, Tester.MUX7.TL);
                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 2, 0);
                Testy.MNastav(Tester.MERVST.V_DC_5, 0);

                Testy.MCti(out result);

                // The same correction is applied with 6.4, so a reading of 3.2 gives a supply of
                // 3.2 V.
                Testy.ZNastav(6.4 - result, 0);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 2, 0);
                Testy.MNastav(Tester.MERVST.V_DC_5, 0);
                Testy.CekejNaInterval(param, out result, 0, 3, 200, 10000, 1000);
                Testy.frm.Uloz_do_table(param, result.ToString(), 3); 
               
            }



            private static void MODEM_RXTX(string my_posfix)
            {
                // my_posfix is appended to both result names, so one routine can fill rows that
                // differ only by suffix.
                var testName = "MODEM_RXTX_4800" + my_posfix;
                // A failed rate switch throws an exception, which ends the routine before any
                // result is stored for that rate or the next one.
                if (!PrepModemBd(usbC0, 4800, 38400, 4800, 115200)) throw new Exception("Nepodařilo se přepnout modem na 4800Bd");
                

                MonitorPrint("\r\n==========\r\ntest komunikace 4800");

                // Each rate is checked by sending ATE0 and expecting OK within repeatRead tries.
                // The outcome is stored as OK or ERR.
                bool ok = ModemAnswer(usbC0, usbC0, ATE0, OK, repeatRead);
                frm.Uloz_do_table(testName, ok ? "OK" : "ERR");

                testName = "MODEM_RXTX_38400" + my_posfix;
                // The second switch starts from whatever rate the first check left the modem at.
                if (!PrepModemBd(usbC0, 38400, 4800, 38400, 115200)) throw new Exception("Nepodařilo se přepnout modem na 38400Bd");


                MonitorPrint("\r\n==========\r\ntest komunikace 38400");
                ok = ModemAnswer(usbC0, usbC0, ATE0, OK, repeatRead);
                frm.Uloz_do_table(testName, ok ? "OK" : "ERR");
               
            }

           //read ver and write to table in one time test
            private static void VER_SW_MODEM(string my_posfix)
            {
                var testName = "VER_SW_MODEM" + my_posfix;
                string result = string.Empty;
                string help = string.Empty;

                // A failed switch to 38400 throws, so no value, not even the ERR text, is stored.
                if (!PrepModemBd(usbC0, 38400, 38400, 115200, 4800)) throw new Exception("Nepodařilo se přepnout modem na 38400Bd");

                MonitorPrint("\r\n==========\r\nčtení VER FW");
                // help receives the full response text, and it is parsed only when OK is seen.
                if (ModemAnswer(usbC0, usbC0, FW, OK, ref help, repeatRead, 1000))
                {
                    // When StaraVerModemu returns true, VEROLD is first written under the same
                    // name with ZapisHodnotu. The parsed text is then still stored with
                    // Uloz_do_table below.
                    if (StaraVerModemu()) ZapisHodnotu(testName, VEROLD);
                    // FindLine takes the line that contains FWVER or REVISION. Both prefixes are
                    // removed and the text is trimmed, so "Revision: X" becomes "X".
                    result = FindLine(help, new[] { FWVER, REVISION });
                    result = result.Replace(FWVER, "");
                    result = result.Replace(REVISION, "");
                    result = result.Trim();
                }
                // An empty result stores the ERR text instead. This happens when no OK arrived or
                // no line matched.
                frm.Uloz_do_table(testName, !string.IsNullOrEmpty(result) ? result : "ERR (čtení VER FW na 38400Bd)");
            }

            #region Pomocne metody
            /// <summary>
            /// These are the retry counts passed to ModemAnswer. repeatWakeup is used where the
            /// code waits for the modem to come up, and repeatRead for ordinary commands.
            /// </summary>
            private static byte repeatWakeup = 5;
            private static byte repeatRead = 5;

            private static string CGMM = "AT+CGMM";  //verze zařízení
            private static string URTWTO = "URTWTO";
            private static string ATE0 = "ATE0";
            /// <summary>
            /// A rate number is appended to this prefix to form the rate-change command.
            /// </summary>
            private static string ATBAUD = "AT+IPR=";  //změna baudrate
            private static string ATW = "AT&W";  //"write current parameters to NVM"
            private static string OK = "OK";
            private static string IMEI = "AT+CGSN";
            private static string FW = "AT+CGMR";  //verze firmware    
            private static string FWVER = "S/W v";
            private static string REVISION = "Revision: ";
            private static string FWVER_OLD = "Enabler-II G Modem";
            private static string VEROLD = "0.7.8";
            #endregion
        }
    }
}
