/*
 * Six measurement procedures share one pattern. Each routes a test point with MUXNastav and
 * DMUXNastav, sets the supply with ZNastav, and steps BINNastav patterns with timed pauses. It
 * then picks voltage (U_A) or current (I_AC) mode with MNastav, reads a settled value, and stores
 * it with frm.Uloz_do_table under both the _MIN and _MAX name. U_TP8_33 and the three RZ
 * procedures first average the supply reading, pass it through KalibraceU and reapply the result
 * as ZNastav's second argument. The RZ procedures also derive an N_ value from TP8 voltage, TP6
 * voltage and input current. Every procedure ends with vybij_kapacitor.
 */
using System;
using System.Windows.Forms;
using PELMELIO;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        /// <summary>
        /// Seznam testů PCBA desky NAMUR_lite miniElcor_d
        /// </summary>
        public static partial class miniElcor_d_NAMUR_lite
        {
            /// <summary>
            /// Reads five values in sequence without re-powering in between: TP6 before and after
            /// BIN step 0x130, then TP4, TP5 and TP8, mostly by changing routing only. Each step
            /// relies on the outputs and routing left by the one before it, so reordering the
            /// blocks changes what is measured.
            /// </summary>
            private static void U_TP6_OFF()
            {
                string measured_param = "U_TP6_OFF_MIN"; double ret = 0.0;

                // MUX2.TBUV with the third DMUX value 0x01 is the route read as TP6. The TP4 block
                // keeps this MUX setting and only sets that DMUX value to 0.
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.TBUV, MUX3.OFF, MUX4.OFF, MUX5.OFF, MUX6.R4, MUX7.OFF);
                DMUXNastav(0, 0, 0x01, 0, 0, 0, 0, 0);
                ZNastav(3.3, 0);
                BINNastav(0x22);
                // The cast applies only to 200, so each pause is 400 ms. The patterns 0x22 and
                // 0x32 are applied in this order, each followed by its pause.
                wait.ms((int)200 * 2);
                BINNastav(0x32);
                wait.ms((int)200 * 2);

                //Start merění
                MNastav(MERVST.U_A, 0);

                Testy.CekejNaInterval(measured_param, out ret, 3, 100, 2000, 300);
                // Only the OFF reading is stored as a magnitude, so a small negative value near
                // zero is logged as positive. All later readings in this method keep their sign.
                ret = Math.Abs(ret);
                frm.Uloz_do_table(measured_param, ret.ToString(), 3);
                frm.Uloz_do_table("U_TP6_OFF_MAX", ret.ToString(), 3);

                measured_param = "U_TP6_ON_MIN";
                // Going from 0x32 to 0x130 clears bit 0x02 and sets bit 0x100, while bits 0x30
                // stay set.
                BINNastav(0x130);
                wait.ms(100);
                MNastav(MERVST.U_A, 0);
                Testy.CekejNaInterval(measured_param, out ret, 3, 100, 2000, 300);
                frm.Uloz_do_table("U_TP6_ON_MIN", ret.ToString(), 3);
                frm.Uloz_do_table("U_TP6_ON_MAX", ret.ToString(), 3);


                measured_param = "U_TP4_ON_MIN";
                // Only the third DMUX value changes (0x01 to 0x00). The MUX route and BIN state
                // stay as they were for the TP6 ON reading.
                DMUXNastav(0, 0, 0x00, 0, 0, 0, 0, 0);
                wait.ms(100);
                MNastav(MERVST.U_A, 0);
                Testy.CekejNaInterval(measured_param, out ret, 3, 100, 2000, 300);
                frm.Uloz_do_table("U_TP4_ON_MIN", ret.ToString(), 3);
                frm.Uloz_do_table("U_TP4_ON_MAX", ret.ToString(), 3);

                measured_param = "U_TP5_ON_MIN";    //TP5 on
                // Moves the measured route from MUX2 to MUX3. With every DMUX value at 0, this is
                // the point read as TP5.
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.TBUV, MUX4.OFF, MUX5.OFF, MUX6.R4, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                MNastav(MERVST.U_A, 0);
                // TP5 is read with CekejNaIntervalPrumerMin and 3000 as the fifth argument, where
                // the other readings here use CekejNaInterval with 2000.
                Testy.CekejNaIntervalPrumerMin(measured_param, out ret, 3, 100, 3000, 300);
                frm.Uloz_do_table("U_TP5_ON_MIN", ret.ToString(), 3);
                frm.Uloz_do_table("U_TP5_ON_MAX", ret.ToString(), 3);

                measured_param = "U_TP8_ON_MIN";
                // The fourth DMUX value set to 1 on the MUX3 route selects TP8, the same route the
                // other procedures use for TP8. No pause precedes MNastav at this step.
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                MNastav(MERVST.U_A, 0);
                Testy.CekejNaInterval(measured_param, out ret, 3, 100, 2000, 300);
                frm.Uloz_do_table("U_TP8_ON_MIN", ret.ToString(), 3);
                frm.Uloz_do_table("U_TP8_ON_MAX", ret.ToString(), 3);
                //Vypnu zátěž
                vybij_kapacitor();
            }
            /// <summary>
            /// Powers the board with a 3.3 target, calibrates the supply, then reads TP8 voltage
            /// and the input current in I_AC mode on the same routing.
            /// </summary>
            private static void U_TP8_33()
            {
                string measured_param = "U_TP8_33_MIN"; double ret = 0.0;
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.TBUV, MUX3.OFF, MUX4.OFF, MUX5.OFF, MUX6.R4, MUX7.OFF);//připojení napájení pro desku
                DMUXNastav(0, 0, 0x01, 0, 0, 0, 0, 0);
                ZNastav(3.6, 3.3);  //Nastavení volt.zdroje
                // The BIN patterns accumulate: 0x38 adds 0x10 to 0x28, and 0x438 adds 0x400.
                // Earlier bits stay set through the 500, 500 and 1500 ms pauses.
                BINNastav(0x28);
                wait.ms((int)(500));
                BINNastav(0x38);
                wait.ms((int)(500));
                BINNastav(0x438);
                wait.ms(1500);
                MNastav(MERVST.U_A, 0);
                wait.ms(100);
                // The reading is averaged at the supply route and passed to KalibraceU with target
                // 3.3 and 0.5. The returned value, not the target, becomes ZNastav's second
                // argument at the next step.
                Testy.CtiPrumer(out ret, 100, 1000);
                ret = KalibraceU(3.3, ret, 0.5);   //kalibrace nastavení napájecího napětí

                ZNastav(3.6, ret);
                wait.ms(300);
                Testy.CtiPrumer(out ret, 100, 300);  //Zkontroluj kalibraci

                // After calibration the route switches to MUX3 with the fourth DMUX value 1, the
                // same selection used for TP8 in U_TP6_OFF.
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.TBUV, MUX4.OFF, MUX5.OFF, MUX6.R4, MUX7.OFF);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                wait.ms(100);
                MNastav(MERVST.U_A, 0);
                Testy.CekejNaInterval(measured_param, out ret, 3, 100, 2000, 300);


                frm.Uloz_do_table("U_TP8_33_MIN", ret.ToString(), 3);
                frm.Uloz_do_table("U_TP8_33_MAX", ret.ToString(), 3);
                measured_param = "I_VST_33_MIN";
                // Only the measurement mode changes to I_AC; routing and outputs are left
                // unchanged, so the current is read in the same configuration as the TP8 voltage.
                MNastav(MERVST.I_AC, 0);
                Testy.CekejNaInterval(measured_param, out ret, 3, 100, 2000, 300);
                frm.Uloz_do_table("I_VST_33_MIN", ret.ToString(), 3);
                frm.Uloz_do_table("I_VST_33_MAX", ret.ToString(), 3);
                //Vypnu zátěž
                vybij_kapacitor();
            }
            /// <summary>
            /// Same power-up as U_TP8_33, except the target is 2.7 and the final pattern is 0x439,
            /// which adds bit 0x01 to 0x438.
            /// </summary>
            private static void U_TP6_RZ2_27()
            {
                string measured_param = "U_TP6_RZ2_27_MIN";
                double ret = 0.0, U_RZ2 = 0, ret1 = 0;
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.TBUV, MUX3.OFF, MUX4.OFF, MUX5.OFF, MUX6.R4, MUX7.OFF);//připojení napájení pro desku
                DMUXNastav(0, 0, 0x01, 0, 0, 0, 0, 0);
                ZNastav(3.6, 2.7);   //Nastavení volt.zdroje
                BINNastav(0x28);
                wait.ms((int)(500));
                BINNastav(0x038);
                wait.ms((int)(500));
                BINNastav(0x439);
                wait.ms(1500);
                MNastav(MERVST.U_A, 0);
                Testy.CtiPrumer(out ret, 100, 1000);

                // The uncalibrated 2.7 V reading is stored under the MIN name first. Passing
                // it again after calibration lets the later value replace it.
                frm.Uloz_do_table(measured_param, ret.ToString(), 3);

                ret = KalibraceU(2.7, ret, 0.5);   //kalibrace nastavení napájecího napětí

                ZNastav(3.6, ret);
                wait.ms(300);
                Testy.CtiPrumer(out ret, 100, 300);
                MNastav(MERVST.U_A, 0);
                Testy.CekejNaInterval(measured_param, out ret, 3, 100, 2000, 300);

                frm.Uloz_do_table(measured_param, ret.ToString(), 3);
                frm.Uloz_do_table("U_TP6_RZ2_27_MAX", ret.ToString(), 3);


                measured_param = "U_TP8_RZ2_27_MIN";
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.TBUV, MUX4.OFF, MUX5.OFF, MUX6.R4, MUX7.OFF);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                wait.ms(500);
                MNastav(MERVST.U_A, 0);
                // TP8 goes into ret1 so that ret still holds the TP6 reading needed by the
                // N_RZ2_27 formula.
                Testy.CekejNaInterval(measured_param, out ret1, 3, 100, 2000, 300);
                frm.Uloz_do_table(measured_param, ret1.ToString(), 3);
                frm.Uloz_do_table("U_TP8_RZ2_27_MAX", ret1.ToString(), 3);


                measured_param = "I_VST_RZ2_27";
                MNastav(MERVST.I_AC, 0);
                // U_RZ2 receives the averaged I_AC reading, which is stored under I_VST_RZ2_27 and
                // used as the divisor factor below.
                Testy.CtiPrumer(out U_RZ2, 100, 300);
                frm.Uloz_do_table(measured_param, U_RZ2.ToString(), 3);

                // Example: ret1 = 2.0, ret = 2.7, U_RZ2 = 0.001 gives 4 / 2000 = 0.002, then 2.7 ×
                // 0.001 = 0.0027, and 100 × 0.002 / 0.0027 ≈ 74.07. A zero ret or U_RZ2 gives a
                // double infinity or NaN, not an exception.
                ret = 100 * ((ret1 * ret1 / 2000) / (ret * U_RZ2));
                frm.Uloz_do_table("N_RZ2_27", ret.ToString(), 3);


                //Vypnu zátěž
                vybij_kapacitor();


            }
            /// <summary>
            /// Mirrors U_TP6_RZ2_27 at a 1.8 target. The uncalibrated reading is stored under
            /// U_TP6_RZ2_18_MIN first, and that name is written again after calibration.
            /// </summary>
            private static void U_TP6_RZ2_18()
            {
                string measured_param = "U_TP6_RZ2_18_MIN";
                double ret = 0.0, U_RZ2 = 0, ret1 = 0;
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.TBUV, MUX3.OFF, MUX4.OFF, MUX5.OFF, MUX6.R4, MUX7.OFF);//připojení napájení pro desku
                DMUXNastav(0, 0, 0x01, 0, 0, 0, 0, 0);
                ZNastav(3.6, 1.8);
                BINNastav(0x28);
                wait.ms((int)(500));
                BINNastav(0x038);
                wait.ms((int)(500));
                BINNastav(0x439);
                wait.ms(1500);
                MNastav(MERVST.U_A, 0);
                Testy.CtiPrumer(out ret, 100, 1000);

                frm.Uloz_do_table(measured_param, ret.ToString(), 3);

                ret = KalibraceU(1.8, ret, 0.5);   //kalibrace nastavení napájecího napětí

                ZNastav(3.6, ret);
                wait.ms(300);
                Testy.CekejNaInterval(measured_param, out ret, 3, 100, 2000, 300);


                frm.Uloz_do_table("U_TP6_RZ2_18_MIN", ret.ToString(), 3);
                frm.Uloz_do_table("U_TP6_RZ2_18_MAX", ret.ToString(), 3);


                measured_param = "U_TP8_RZ2_18_MIN";
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.TBUV, MUX4.OFF, MUX5.OFF, MUX6.R4, MUX7.OFF);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                wait.ms(500);
                Testy.CekejNaInterval(measured_param, out ret1, 3, 100, 2000, 300);
                frm.Uloz_do_table(measured_param, ret1.ToString(), 3);
                frm.Uloz_do_table("U_TP8_RZ2_18_MAX", ret1.ToString(), 3);


                measured_param = "I_VST_RZ2_18";
                MNastav(MERVST.I_AC, 0);
                Testy.CtiPrumer(out U_RZ2, 100, 300);
                frm.Uloz_do_table("I_VST_RZ2_18", U_RZ2.ToString(), 3);
                // Same formula and 2000 divisor as N_RZ2_27, using this procedure's TP8, TP6 and
                // current readings.
                ret = 100 * ((ret1 * ret1 / 2000) / (ret * U_RZ2));
                frm.Uloz_do_table("N_RZ2_18", ret.ToString(), 3);
                //Vypnu zátěž
                vybij_kapacitor();
            }
            /// <summary>
            /// Differs from U_TP6_RZ2_18 only in the final BIN pattern (0x43A instead of 0x439), in
            /// reading TP8 with CekejNaIntervalPrumerMin and 3000, and in dividing by 1000 instead
            /// of 2000.
            /// </summary>
            private static void U_TP6_RZ1_18()
            {
                string measured_param = "U_TP6_RZ1_18_MIN";
                double ret = 0.0, U_RZ2 = 0, ret1 = 0;


                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.TBUV, MUX3.OFF, MUX4.OFF, MUX5.OFF, MUX6.R4, MUX7.OFF);//připojení napájení pro desku
                DMUXNastav(0, 0, 0x01, 0, 0, 0, 0, 0);
                ZNastav(3.6, 1.8);
                BINNastav(0x28);
                wait.ms((int)(500));
                BINNastav(0x038);
                wait.ms((int)(500));
                BINNastav(0x43A);
                wait.ms(1500);
                MNastav(MERVST.U_A, 0);
                Testy.CtiPrumer(out ret, 100, 1000);

                frm.Uloz_do_table(measured_param, ret.ToString(), 3);

                ret = KalibraceU(1.8, ret, 0.5);   //kalibrace nastavení napájecího napětí

                ZNastav(3.6, ret);
                wait.ms(300);
                Testy.CekejNaInterval(measured_param, out ret, 3, 100, 2000, 300);


                frm.Uloz_do_table("U_TP6_RZ1_18_MIN", ret.ToString(), 3);
                frm.Uloz_do_table("U_TP6_RZ1_18_MAX", ret.ToString(), 3);


                measured_param = "U_TP8_RZ1_18_MIN";
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.TBUV, MUX4.OFF, MUX5.OFF, MUX6.R4, MUX7.OFF);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                wait.ms(500);
                Testy.CekejNaIntervalPrumerMin(measured_param, out ret1, 3, 100, 3000, 300);
                frm.Uloz_do_table(measured_param, ret1.ToString(), 3);
                frm.Uloz_do_table("U_TP8_RZ1_18_MAX", ret1.ToString(), 3);


                measured_param = "I_VST_RZ1_18";
                MNastav(MERVST.I_AC, 0);
                Testy.CtiPrumer(out U_RZ2, 100, 300);
                frm.Uloz_do_table("I_VST_RZ1_18", U_RZ2.ToString(), 3);
                // With a divisor of 1000 the result is twice what 2000 would give. Example: ret1 =
                // 2.0, ret = 1.8, U_RZ2 = 0.001 gives 4 / 1000 = 0.004, divided by 0.0018, times
                // 100 ≈ 222.2.
                ret = 100 * ((ret1 * ret1 / 1000) / (ret * U_RZ2));
                frm.Uloz_do_table("N_RZ1_18", ret.ToString(), 3);


                //Vypnu zátěž
                vybij_kapacitor();
            }
            /// <summary>
            /// Makes no ZNastav call and powers the board through BIN patterns 0x04 then 0x84
            /// alone.
            /// </summary>
            private static void U_TP8_Z34()
            {
                string measured_param = "U_TP8_Z34_MIN";
                double ret = 0.0;
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.TBUV, MUX4.OFF, MUX5.OFF, MUX6.R4, MUX7.OFF);
                // The fourth DMUX value is 0x06 during power-up, and only after the 1500 ms pause
                // is it switched to 0x01 for the reading that is stored.
                DMUXNastav(0, 0, 0, 0x06, 0, 0, 0, 0);
                Testy.MNastav(MERVST.U_A, 0);

                BINNastav(0x04);
                wait.ms(100);
                BINNastav(0x84);
                wait.ms(1500);
                MNastav(MERVST.U_A, 0);
                Testy.MCti(out ret);
                DMUXNastav(0, 0, 0, 0x01, 0, 0, 0, 0);
                wait.ms(500);

                MNastav(MERVST.U_A, 0);
                Testy.CekejNaInterval(measured_param, out ret, 3, 100, 2000, 300);

                frm.Uloz_do_table(measured_param, ret.ToString(), 3);
                frm.Uloz_do_table("U_TP8_Z34_MAX", ret.ToString(), 3);
                //Vypnu zátěž
                vybij_kapacitor();
            }
        }
    }
}
