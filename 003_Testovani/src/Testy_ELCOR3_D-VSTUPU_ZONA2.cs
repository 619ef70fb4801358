/*
 * Runs fixed measurement sequences on a device under test and records each reading in the form's
 * result table. Each routine routes signals with MUXNastav, DMUXEnable and DMUXNastav, sets the
 * source with ZNastav and the binary outputs with BINNastav, and picks the meter mode with
 * MNastav. It then waits fixed delays and reads the meter with MCti or CekejNaInterval. Routing
 * and meter mode are always set before the wait and the read, and each routine ends by calling
 * OdpojSignal, with OdpojSignal_ADDR_A3 added in the routines that address ADDR_A3. The shared frm
 * object receives each result through Uloz_do_table, most of them under a _MIN key and a matching
 * _MAX key holding the same value.
 */
using ModbusPPZ;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_vstupu_zona2
        {

            //-----------------------------------------------
            //   Timing DOUT 1 
            //-----------------------------------------------
            private static void DOUT1_U_TP73_OFF_MIN()
            {
                // Takes five DC voltage readings in order: three labelled OFF, then two labelled
                // ON. presunout_do_jmena always holds the current _MIN key, while the matching
                // _MAX key is written as a literal. A new step must update both names, or its
                // value lands under the previous step's key.
                String presunout_do_jmena = "DOUT1_U_TP73_OFF_MIN";

                // First routing. DMUXEnable(ADDR_A1, false) comes before the DMUXNastav call that
                // targets ADDR_A3, and the same pair is repeated before every later DMUXNastav in
                // this method.
                MUXNastav(MUX0.MUX_3, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX51, MUX6.MUX4, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                DMUXNastav(DMUX0.LED_SW_DOUT1, DMUX1.MUX_7, DMUX2.KON_SPRAVNY, DMUX3.KON51, DMUX4.DOUT1, DMUX5.KON50, DMUX6.MUX21, DMUX7.MUX_7, ADDR.ADDR_A3);

                // ZNastav and the ADDR_A3 binary value are set only here. The later steps change
                // only routing and the meter, so they all run with this source setting and the
                // value 48.
                ZNastav(3.6, 10);
                BINNastav(48, ADDR.ADDR_A3);

                // BIT16_MEZNI22 is switched on after the source and binary value, followed by a
                // 300 ms wait before the routing toggle below.
                BINNastav(BINPIN.BIT16_MEZNI22, true);
                wait.ms(300);
                // MUX1 is switched to MUX171 and straight back to MUX173 with no wait between, so
                // the first reading is taken on the MUX173 routing. MUX171 is the routing the ON
                // steps use later.
                MUXNastav(MUX0.MUX_3, MUX1.MUX171, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX51, MUX6.MUX4, MUX7.MUX_7);
                MUXNastav(MUX0.MUX_3, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX51, MUX6.MUX4, MUX7.MUX_7);
                wait.ms(100);
                // The meter is set to UDC only after the routing settles for 100 ms, then given
                // 200 ms before the read.
                MNastav(MERVST.UDC, 0);
                wait.ms(200);
                // This single variable receives every reading in the method, including the ON
                // readings, whatever its name says.
                double U_DOUT1_OFF;
                MCti(out U_DOUT1_OFF);

                // The same reading goes under both the _MIN and _MAX key. double.ToString() uses
                // the current culture, so the decimal separator in the stored text follows the
                // machine's settings.
                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT1_U_TP73_OFF_MAX", U_DOUT1_OFF.ToString(), 2);
                presunout_do_jmena = "DOUT1_U_TP45_OFF_MIN";
                // Second OFF step: MUX4 and MUX6 change and MUX5 is released. DMUX4 and DMUX5
                // change too, while the source and binary value from the first step stay in force.
                MUXNastav(MUX0.MUX_3, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX21, MUX5.MUX_7, MUX6.MUX2, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                DMUXNastav(DMUX0.LED_SW_DOUT1, DMUX1.MUX_7, DMUX2.KON_SPRAVNY, DMUX3.KON51, DMUX4.MUX_7, DMUX5.KON_SPRAVNY, DMUX6.MUX21, DMUX7.MUX_7, ADDR.ADDR_A3);

                // MNastav is reissued in every step, each time followed by a 100 ms wait, except
                // where a step sets its own longer delay.
                MNastav(MERVST.UDC, 0);
                wait.ms(100);


                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT1_U_TP45_OFF_MAX", U_DOUT1_OFF.ToString(), 2);
                presunout_do_jmena = "DOUT1_U_TP74_OFF_MIN";
                // Third OFF step: MUX0 and DMUX0 switch to the MUX41/MUX21 pair instead of
                // LED_SW_DOUT1, and DMUX4 to DMUX7 are all set to KON_SPRAVNY.
                MUXNastav(MUX0.MUX41, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX2, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                DMUXNastav(DMUX0.MUX21, DMUX1.MUX_7, DMUX2.KON_SPRAVNY, DMUX3.KON51, DMUX4.KON_SPRAVNY, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.KON_SPRAVNY, ADDR.ADDR_A3);

                MNastav(MERVST.UDC, 0);
                wait.ms(100);


                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT1_U_TP74_OFF_MAX", U_DOUT1_OFF.ToString(), 2);

                presunout_do_jmena = "DOUT1_U_TP73_ON_MIN";

                // First ON step: the routing matches the first OFF step except that MUX1 is
                // MUX171. It gets a 500 ms wait before reading, where the other steps get 100 ms.
                MUXNastav(MUX0.MUX_3, MUX1.MUX171, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX51, MUX6.MUX4, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                DMUXNastav(DMUX0.LED_SW_DOUT1, DMUX1.MUX_7, DMUX2.KON_SPRAVNY, DMUX3.KON51, DMUX4.DOUT1, DMUX5.KON50, DMUX6.MUX21, DMUX7.MUX_7, ADDR.ADDR_A3);
                MNastav(MERVST.UDC, 0);

                wait.ms(500);
                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT1_U_TP73_ON_MAX", U_DOUT1_OFF.ToString(), 2);
                presunout_do_jmena = "DOUT1_U_TP45_ON_MIN";

                // Second ON step: MUX1 stays MUX171 and MUX4 takes MUX173, with the shorter 100 ms
                // wait.
                MUXNastav(MUX0.MUX_3, MUX1.MUX171, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX173, MUX5.MUX_7, MUX6.MUX2, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                DMUXNastav(DMUX0.LED_SW_DOUT1, DMUX1.MUX_7, DMUX2.KON_SPRAVNY, DMUX3.KON51, DMUX4.MUX_7, DMUX5.KON_SPRAVNY, DMUX6.MUX21, DMUX7.MUX_7, ADDR.ADDR_A3);

                MNastav(MERVST.UDC, 0);
                wait.ms(100);


                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT1_U_TP45_ON_MAX", U_DOUT1_OFF.ToString(), 2);



                // Both disconnect calls run after the last store. Because the ADDR_A3 routing was
                // used, its own disconnect follows the general one.
                OdpojSignal();
                OdpojSignal_ADDR_A3();
            }



            //-----------------------------------------------
            //   Timing DOUT 2 
            //-----------------------------------------------
            private static void DOUT2_U_TP72_OFF_MIN()
            {
                // Follows the same five-step OFF/OFF/OFF/ON/ON pattern as the DOUT1 routine with
                // different keys. DMUX1 is MUX51 throughout, and DMUX3 is DOUT2 in the second,
                // third and both ON steps.
                String presunout_do_jmena = "DOUT2_U_TP72_OFF_MIN";

                MUXNastav(MUX0.MUX_3, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX51, MUX6.MUX4, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                DMUXNastav(DMUX0.LED_SW_DOUT1, DMUX1.MUX51, DMUX2.KON_SPRAVNY, DMUX3.KON51, DMUX4.DOUT1, DMUX5.MUX21, DMUX6.MUX21, DMUX7.MUX_7, ADDR.ADDR_A3);

                ZNastav(3.6, 10);
                // The binary value for ADDR_A3 here is 80. It is set once and holds for all five
                // steps.
                BINNastav(80, ADDR.ADDR_A3);

                BINNastav(BINPIN.BIT16_MEZNI22, true);
                wait.ms(300);
                // Same MUX1 toggle as in the DOUT1 routine: MUX171 then MUX173 at once, with the
                // reading taken on MUX173.
                MUXNastav(MUX0.MUX_3, MUX1.MUX171, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX51, MUX6.MUX4, MUX7.MUX_7);
                MUXNastav(MUX0.MUX_3, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX51, MUX6.MUX4, MUX7.MUX_7);
                wait.ms(100);
                MNastav(MERVST.UDC, 0);
                wait.ms(200);
                double U_DOUT1_OFF;
                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT2_U_TP72_OFF_MAX", U_DOUT1_OFF.ToString(), 2);
                presunout_do_jmena = "DOUT2_U_TP44_OFF_MIN";
                MUXNastav(MUX0.MUX_3, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX21, MUX5.MUX_7, MUX6.MUX2, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                // Unlike the matching DOUT1 step, DMUX3 carries DOUT2 and DMUX4 carries KON50
                // here.
                DMUXNastav(DMUX0.LED_SW_DOUT1, DMUX1.MUX51, DMUX2.KON_SPRAVNY, DMUX3.DOUT2, DMUX4.KON50, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.KON_SPRAVNY, ADDR.ADDR_A3);

                MNastav(MERVST.UDC, 0);
                wait.ms(100);


                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT2_U_TP44_OFF_MAX", U_DOUT1_OFF.ToString(), 2);
                presunout_do_jmena = "DOUT2_U_TP74_OFF_MIN";
                MUXNastav(MUX0.MUX41, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX2, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                // DMUX0 switches to MUX21 for this third OFF step, matching the MUX0.MUX41 routing
                // set above.
                DMUXNastav(DMUX0.MUX21, DMUX1.MUX51, DMUX2.KON_SPRAVNY, DMUX3.DOUT2, DMUX4.KON_SPRAVNY, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.KON_SPRAVNY, ADDR.ADDR_A3);

                MNastav(MERVST.UDC, 0);
                wait.ms(100);


                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT2_U_TP74_OFF_MAX", U_DOUT1_OFF.ToString(), 2);

                presunout_do_jmena = "DOUT2_U_TP72_ON_MIN";

                MUXNastav(MUX0.MUX_3, MUX1.MUX171, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX51, MUX6.MUX4, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                // First ON step: DMUX3 is DOUT2 and DMUX4 is DOUT1 at the same time, and the read
                // follows a 500 ms wait.
                DMUXNastav(DMUX0.LED_SW_DOUT1, DMUX1.MUX51, DMUX2.KON_SPRAVNY, DMUX3.DOUT2, DMUX4.DOUT1, DMUX5.MUX21, DMUX6.MUX21, DMUX7.MUX_7, ADDR.ADDR_A3);
                MNastav(MERVST.UDC, 0);

                wait.ms(500);
                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT2_U_TP72_ON_MAX", U_DOUT1_OFF.ToString(), 2);
                presunout_do_jmena = "DOUT2_U_TP44_ON_MIN";

                MUXNastav(MUX0.MUX_3, MUX1.MUX171, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX173, MUX5.MUX_7, MUX6.MUX2, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                // Second ON step keeps DMUX3 on DOUT2 and uses MUX4.MUX173, as in the DOUT1
                // routine's second ON step.
                DMUXNastav(DMUX0.LED_SW_DOUT1, DMUX1.MUX51, DMUX2.KON_SPRAVNY, DMUX3.DOUT2, DMUX4.KON50, DMUX5.KON_SPRAVNY, DMUX6.MUX21, DMUX7.MUX_7, ADDR.ADDR_A3);

                MNastav(MERVST.UDC, 0);
                wait.ms(100);


                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT2_U_TP44_ON_MAX", U_DOUT1_OFF.ToString(), 2);



                // The general disconnect runs first, then the ADDR_A3 one, as in the other DOUT
                // routines.
                OdpojSignal();
                OdpojSignal_ADDR_A3();
            }





            //-----------------------------------------------
            //   Timing DOUT 3
            //-----------------------------------------------
            private static void DOUT3_U_TP70_OFF_MIN()
            {
                // Takes four readings, OFF and ON on two test points, with no third OFF step. MUX7
                // is MUX31 and DMUX1 is MUX52 on the routing shared by the first OFF and first ON
                // step.
                String presunout_do_jmena = "DOUT3_U_TP70_OFF_MIN";

                MUXNastav(MUX0.MUX_3, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX31);
                DMUXEnable(ADDR.ADDR_A1, false);
                DMUXNastav(DMUX0.LED_SW_DOUT1, DMUX1.MUX52, DMUX2.KON_SPRAVNY, DMUX3.KON51, DMUX4.KON_SPRAVNY, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.MUX41, ADDR.ADDR_A3);

                ZNastav(3.6, 10);
                // The binary value for ADDR_A3 here is 144, set once for all four steps.
                BINNastav(144, ADDR.ADDR_A3);

                BINNastav(BINPIN.BIT16_MEZNI22, true);
                wait.ms(300);
                MUXNastav(MUX0.MUX_3, MUX1.MUX171, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX31);
                MUXNastav(MUX0.MUX_3, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX31);
                wait.ms(100);
                MNastav(MERVST.UDC, 0);
                // This routine waits 500 ms after setting the meter for the first reading, where
                // the DOUT1 and DOUT2 routines wait 200 ms.
                wait.ms(500);
                double U_DOUT1_OFF;
                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT3_U_TP70_OFF_MAX", U_DOUT1_OFF.ToString(), 2);
                presunout_do_jmena = "DOUT3_U_TP43_OFF_MIN";
                // Second OFF step: MUX7 goes back to MUX_7 and most DMUX lines to KON_SPRAVNY,
                // leaving only DMUX0 and DMUX1 routed.
                MUXNastav(MUX0.MUX_3, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX21, MUX5.MUX_7, MUX6.MUX2, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                DMUXNastav(DMUX0.LED_SW_DOUT1, DMUX1.MUX52, DMUX2.KON_SPRAVNY, DMUX3.KON_SPRAVNY, DMUX4.KON_SPRAVNY, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.KON_SPRAVNY, ADDR.ADDR_A3);

                MNastav(MERVST.UDC, 0);
                wait.ms(100);


                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT3_U_TP43_OFF_MAX", U_DOUT1_OFF.ToString(), 2);

                presunout_do_jmena = "DOUT3_U_TP70_ON_MIN";

                MUXNastav(MUX0.MUX_3, MUX1.MUX171, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX31);
                DMUXEnable(ADDR.ADDR_A1, false);
                // First ON step: DMUX3 is MUX51 and DMUX5 is MUX21 on top of the first step's
                // MUX171 routing, with a 500 ms wait.
                DMUXNastav(DMUX0.LED_SW_DOUT1, DMUX1.MUX52, DMUX2.KON_SPRAVNY, DMUX3.MUX51, DMUX4.KON_SPRAVNY, DMUX5.MUX21, DMUX6.KON_SPRAVNY, DMUX7.MUX41, ADDR.ADDR_A3);
                MNastav(MERVST.UDC, 0);

                wait.ms(500);
                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT3_U_TP70_ON_MAX", U_DOUT1_OFF.ToString(), 2);
                presunout_do_jmena = "DOUT3_U_TP43_ON_MIN";

                MUXNastav(MUX0.MUX_3, MUX1.MUX171, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX173, MUX5.MUX_7, MUX6.MUX2, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                // DMUX4 is set to DOUT3 only in this last step.
                DMUXNastav(DMUX0.LED_SW_DOUT1, DMUX1.MUX52, DMUX2.KON_SPRAVNY, DMUX3.KON_SPRAVNY, DMUX4.DOUT3, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.KON_SPRAVNY, ADDR.ADDR_A3);

                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT3_U_TP43_ON_MAX", U_DOUT1_OFF.ToString(), 2);



                // Same cleanup pair as the other DOUT routines.
                OdpojSignal();
                OdpojSignal_ADDR_A3();
            }



            //-----------------------------------------------
            //   Timing DOUT 4
            //-----------------------------------------------
            private static void DOUT4_U_TP71_OFF_MIN()
            {
                // Takes four readings, OFF and ON on two test points, like the DOUT3 routine. In
                // every DMUXNastav call here, DMUX1 gets the plain integer 4 instead of a named
                // member, and the ADDR_A3 binary value is 272.
                String presunout_do_jmena = "DOUT4_U_TP71_OFF_MIN";

                MUXNastav(MUX0.MUX_3, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX31);
                DMUXEnable(ADDR.ADDR_A1, false);
                // The second argument is the literal 4. Any change to it must be made in all four
                // DMUXNastav calls of this routine.
                DMUXNastav(DMUX0.LED_SW_DOUT1, 4, DMUX2.KON_SPRAVNY, DMUX3.KON51, DMUX4.KON_SPRAVNY, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.MUX21, ADDR.ADDR_A3);

                ZNastav(3.6, 10);
                BINNastav(272, ADDR.ADDR_A3);

                BINNastav(BINPIN.BIT16_MEZNI22, true);
                wait.ms(300);
                MUXNastav(MUX0.MUX_3, MUX1.MUX171, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX31);
                // Unlike the other DOUT routines, no 100 ms wait follows the toggle back to
                // MUX173. The meter is set at once and the only settling time is the 500 ms below.
                MUXNastav(MUX0.MUX_3, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX31);
                MNastav(MERVST.UDC, 0);
                wait.ms(500);
                double U_DOUT1_OFF;
                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT4_U_TP71_OFF_MAX", U_DOUT1_OFF.ToString(), 2);
                presunout_do_jmena = "DOUT4_U_TP29_OFF_MIN";
                MUXNastav(MUX0.MUX_3, MUX1.MUX173, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX21, MUX5.MUX_7, MUX6.MUX2, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                // Besides the literal 4, DMUX4 here also takes a plain integer, 2.
                DMUXNastav(DMUX0.LED_SW_DOUT1, 4, DMUX2.KON_SPRAVNY, DMUX3.KON_SPRAVNY, 2, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.KON_SPRAVNY, ADDR.ADDR_A3);

                MNastav(MERVST.UDC, 0);
                wait.ms(100);


                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT4_U_TP29_OFF_MAX", U_DOUT1_OFF.ToString(), 2);

                presunout_do_jmena = "DOUT4_U_TP71_ON_MIN";

                MUXNastav(MUX0.MUX_3, MUX1.MUX171, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX31);
                DMUXEnable(ADDR.ADDR_A1, false);
                // First ON step: DMUX3 is DOUT2, DMUX5 MUX21 and DMUX7 MUX21, on the MUX171
                // routing with a 500 ms wait.
                DMUXNastav(DMUX0.LED_SW_DOUT1, 4, DMUX2.KON_SPRAVNY, DMUX3.DOUT2, DMUX4.KON_SPRAVNY, DMUX5.MUX21, DMUX6.KON_SPRAVNY, DMUX7.MUX21, ADDR.ADDR_A3);
                MNastav(MERVST.UDC, 0);

                wait.ms(500);
                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT4_U_TP71_ON_MAX", U_DOUT1_OFF.ToString(), 2);
                presunout_do_jmena = "DOUT4_U_TP29_ON_MIN";

                MUXNastav(MUX0.MUX_3, MUX1.MUX171, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX173, MUX5.MUX_7, MUX6.MUX2, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                // Second ON step routes DMUX3 to KON52 and DMUX4 to MUX21, with a 100 ms wait.
                DMUXNastav(DMUX0.LED_SW_DOUT1, 4, DMUX2.KON_SPRAVNY, DMUX3.KON52, DMUX4.MUX21, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.KON_SPRAVNY, ADDR.ADDR_A3);

                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out U_DOUT1_OFF);

                frm.Uloz_do_table(presunout_do_jmena, U_DOUT1_OFF.ToString(), 2);

                frm.Uloz_do_table("DOUT4_U_TP29_ON_MAX", U_DOUT1_OFF.ToString(), 2);



                // Cleanup mirrors the other DOUT routines.
                OdpojSignal();
                OdpojSignal_ADDR_A3();
            }


            static void KALIBZ0P_3V3()
            {
                // Runs a calibration and then four readings: an idle current, a voltage, then a
                // current and a voltage after four binary pins are switched on. DMUXNastav is
                // called here without an address argument, and the routine ends with OdpojSignal
                // alone.
                String presunout_do_jmena = "KALIBZ0P_3V3";
                MUXNastav(MUX0.MUX41, MUX1.MUX_7, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX_7);
                DMUXNastav(DMUX0.MUX21, DMUX1.KON_SPRAVNY, DMUX2.KON_SPRAVNY, DMUX3.KON_SPRAVNY, DMUX4.KON_SPRAVNY, DMUX5.KON_SPRAVNY, DMUX6.KON50, DMUX7.KON_SPRAVNY);
                // ZNastav(3.3, 0) and BIT16_MEZNI22 are set, and BIN5, BIN6, BIT4096 and BIT8192
                // are held false. The idle-current and first voltage readings are therefore taken
                // with those four pins off.
                ZNastav(3.3, 0);
                BINNastav(BINPIN.BIT16_MEZNI22, true);
                BINNastav(BINPIN.BIN5, false);
                BINNastav(BINPIN.BIN6, false);
                BINNastav(BINPIN.BIT4096, false);
                BINNastav(BINPIN.BIT8192, false);
                MNastav(MERVST.UDC, 0);
                wait.ms(500);

                // KalibZ0q returns the offset, which is stored under a single key with no _MAX
                // pair.
                double offset = KalibZ0q(3.3, 0.2);
                frm.Uloz_do_table(presunout_do_jmena, offset.ToString(), 2);

                // The source is set again with the same arguments after the calibration call, so
                // the steps below start from that setting whatever state the calibration left.
                ZNastav(3.3, 0);


                presunout_do_jmena = "I_VCC_KLID_MIN";
                // Every MUX and DMUX line is set to its MUX_3 member for the idle-current reading.
                MUXNastav(MUX0.MUX_3, MUX1.MUX_3, MUX2.MUX_3, MUX3.MUX_3, MUX4.MUX_3, MUX5.MUX_3, MUX6.MUX_3, MUX7.MUX_3);
                DMUXNastav(DMUX0.MUX_3, DMUX1.MUX_3, DMUX2.MUX_3, DMUX3.MUX_3, DMUX4.MUX_3, DMUX5.MUX_3, DMUX6.MUX_3, DMUX7.MUX_3);
                MNastav(MERVST.IDC, 0);
                wait.ms(100);
                double I;
                // The current is read through CekejNaInterval, which gets the key name and returns
                // the value through I, instead of a single MCti call. Its result goes under both
                // the _MIN and _MAX key.
                CekejNaInterval(presunout_do_jmena, out I, 1, 100, 5000, 0);

                frm.Uloz_do_table(presunout_do_jmena, I.ToString(), 2);

                frm.Uloz_do_table("I_VCC_KLID_MAX", I.ToString(), 2);


                presunout_do_jmena = "U_PWDN_OFF_MIN";
                // Voltage step: MUX3 takes MUX171 and MUX6 MUX4, with DMUX3 MUX21 and DMUX6 KON50.
                // The meter switches back to UDC.
                MUXNastav(MUX0.MUX_3, MUX1.MUX_3, MUX2.MUX_3, MUX3.MUX171, MUX4.MUX_3, MUX5.MUX_3, MUX6.MUX4, MUX7.MUX_3);
                DMUXNastav(DMUX0.MUX_3, DMUX1.MUX_3, DMUX2.MUX_3, DMUX3.MUX21, DMUX4.MUX_3, DMUX5.MUX_3, DMUX6.KON50, DMUX7.MUX_3);
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                double U;
                MCti(out U);
                frm.Uloz_do_table(presunout_do_jmena, U.ToString(), 2);

                frm.Uloz_do_table("U_PWDN_OFF_MAX", U.ToString(), 2);

                presunout_do_jmena = "I_PWDN_MIN";
                MUXNastav(MUX0.MUX21, MUX1.MUX21, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_7, MUX7.MUX_7);
                DMUXNastav(DMUX0.MUX61, DMUX1.MUX61, DMUX2.KON_SPRAVNY, DMUX3.KON_SPRAVNY, DMUX4.KON_SPRAVNY, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.KON_SPRAVNY);

                // The meter is switched to current before the four pins go true. The 500 ms wait
                // then covers both changes before CekejNaInterval runs.
                MNastav(MERVST.IDC, 0);
                BINNastav(BINPIN.BIN5, true);
                BINNastav(BINPIN.BIN6, true);
                BINNastav(BINPIN.BIT4096, true);
                BINNastav(BINPIN.BIT8192, true);
                wait.ms(500);
                CekejNaInterval(presunout_do_jmena, out I, 1, 100, 5000, 0);
                frm.Uloz_do_table(presunout_do_jmena, I.ToString(), 2);

                frm.Uloz_do_table("I_PWDN_MAX", I.ToString(), 2);

                presunout_do_jmena = "U_PWDN_ON_MIN";
                // Same routing as the previous current step, with the voltage lines of the earlier
                // voltage step added. The four pins stay true, so this voltage differs from the
                // earlier one in pin state.
                MUXNastav(MUX0.MUX21, MUX1.MUX21, MUX2.MUX_7, MUX3.MUX171, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX_7);
                DMUXNastav(DMUX0.MUX61, DMUX1.MUX61, DMUX2.KON_SPRAVNY, DMUX3.MUX21, DMUX4.KON_SPRAVNY, DMUX5.KON_SPRAVNY, DMUX6.KON50, DMUX7.KON_SPRAVNY);
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out U);
                frm.Uloz_do_table(presunout_do_jmena, U.ToString(), 2);

                frm.Uloz_do_table("U_PWDN_ON_MAX", U.ToString(), 2);
                // Only the general disconnect runs here, since this routine never addresses
                // ADDR_A3.
                OdpojSignal();
            }
            static void KALIBZ0P_A3_5V()
            {
                // Calibrates at 5 V on the ADDR_A3 bank, then reads alternating voltages and
                // currents. Each current step keeps the routing of the voltage step before it and
                // changes only the binary value and meter mode.
                String presunout_do_jmena = "KALIBZ0P_A3_5V";
                MUXNastav(MUX0.MUX41, MUX1.MUX_7, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX_7);
                DMUXEnable(ADDR.ADDR_A1, false);
                // This is the only routine here that enables ADDR_A3, after disabling ADDR_A1. All
                // its DMUXNastav calls target ADDR_A3.
                DMUXEnable(ADDR.ADDR_A3, true);
                DMUXNastav(DMUX0.MUX_7, DMUX1.KON_SPRAVNY, DMUX2.KON_SPRAVNY, DMUX3.KON_SPRAVNY, DMUX4.KON_SPRAVNY, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.KON_SPRAVNY, ADDR.ADDR_A3);
                ZNastav(5, 0);
                MNastav(MERVST.UDC, 0);
                // This routine allows 1000 ms before calibration, where the 3.3 V routine allows
                // 500 ms.
                wait.ms(1000);

                // KalibZ0q is called with 5 and 0.2, and its offset is stored alone, as in the 3.3
                // V routine. ZNastav(5, 0) is then set again for the readings.
                double offset = KalibZ0q(5, 0.2);
                frm.Uloz_do_table(presunout_do_jmena, offset.ToString(), 2);

                ZNastav(5, 0);
                presunout_do_jmena = "U_TP47_5V_MIN";
                MUXNastav(MUX0.MUX_7, MUX1.MUX_7, MUX2.MUX31, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX_7);
                // DMUX2 gets the plain integer 5 instead of a named member.
                DMUXNastav(DMUX0.KON_SPRAVNY, DMUX1.KON_SPRAVNY, 5, DMUX3.KON_SPRAVNY, DMUX4.KON_SPRAVNY, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.KON_SPRAVNY, ADDR.ADDR_A3);
                // The binary value is 16 for this voltage step. The following current step writes
                // 17 without changing any routing.
                BINNastav(16, ADDR.ADDR_A3);
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                double U;
                MCti(out U);

                frm.Uloz_do_table(presunout_do_jmena, U.ToString(), 2);

                frm.Uloz_do_table("U_TP47_5V_MAX", U.ToString(), 2);
                presunout_do_jmena = "I_ZAT_VST1_2_MIN";
                // Only the binary value and the meter mode change from the voltage step. The
                // current is read with MCti after 200 ms, not with CekejNaInterval.
                BINNastav(17, ADDR.ADDR_A3);
                MNastav(MERVST.IDC, 0);
                wait.ms(200);
                double I;
                MCti(out I);

                frm.Uloz_do_table(presunout_do_jmena, I.ToString(), 2);

                frm.Uloz_do_table("I_ZAT_VST1_2_MAX", I.ToString(), 2);
                presunout_do_jmena = "U_TP48_MIN";
                MUXNastav(MUX0.MUX_7, MUX1.MUX_7, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX31, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX_7);
                DMUXNastav(DMUX0.KON_SPRAVNY, DMUX1.KON_SPRAVNY, DMUX2.KON_SPRAVNY, DMUX3.KON_SPRAVNY, DMUX4.MUX31, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.KON_SPRAVNY, ADDR.ADDR_A3);
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out U);

                frm.Uloz_do_table(presunout_do_jmena, U.ToString(), 2);

                frm.Uloz_do_table("U_TP48_MAX", U.ToString(), 2);
                presunout_do_jmena = "U_D1_MIN";
                // This routing differs from the other voltage steps in this routine: MUX0, DMUX0
                // and DMUX2 use MUX32, and MUX6 is left at MUX_7 instead of MUX4.
                MUXNastav(MUX0.MUX32, MUX1.MUX_7, MUX2.MUX31, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_7, MUX7.MUX_7);
                DMUXNastav(DMUX0.MUX32, DMUX1.KON_SPRAVNY, DMUX2.MUX32, DMUX3.KON_SPRAVNY, DMUX4.KON_SPRAVNY, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.KON_SPRAVNY, ADDR.ADDR_A3);
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out U);

                // Unlike every other stored value in this file, the third argument here is 0
                // instead of 2.
                frm.Uloz_do_table(presunout_do_jmena, U.ToString(), 0);

                frm.Uloz_do_table("U_D1_MAX", U.ToString(), 0);
                presunout_do_jmena = "I_ZAT_VST3_4_MIN";
                // The binary value 18 is written on top of the routing from the previous step, and
                // the current is read after 200 ms.
                BINNastav(18, ADDR.ADDR_A3);
                MNastav(MERVST.IDC, 0);
                wait.ms(200);
                MCti(out I);

                frm.Uloz_do_table(presunout_do_jmena, I.ToString(), 2);

                frm.Uloz_do_table("I_ZAT_VST3_4_MAX", I.ToString(), 2);
                presunout_do_jmena = "U_TP32_MIN";
                MUXNastav(MUX0.MUX_7, MUX1.MUX_7, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX31, MUX5.MUX_7, MUX6.MUX4, MUX7.MUX_7);
                // DMUX4 gets the plain integer 1, while MUX4 uses MUX31 as in the earlier voltage
                // step.
                DMUXNastav(DMUX0.KON_SPRAVNY, DMUX1.KON_SPRAVNY, DMUX2.KON_SPRAVNY, DMUX3.KON_SPRAVNY, 1, DMUX5.KON_SPRAVNY, DMUX6.KON_SPRAVNY, DMUX7.KON_SPRAVNY, ADDR.ADDR_A3);
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out U);

                frm.Uloz_do_table(presunout_do_jmena, U.ToString(), 2);

                frm.Uloz_do_table("U_TP32_MAX", U.ToString(), 2);
                // Both disconnects run because this routine enabled and used ADDR_A3.
                OdpojSignal();
                OdpojSignal_ADDR_A3();
            }

        }
    }
}
