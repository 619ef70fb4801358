/*
 * Runs five bench test routines on the board at module address AdrModul. Each one routes signals
 * with MUXNastav and DMUXNastav, sets conditions with BINNastav, MNastav and ZNastav, pauses with
 * wait.ms, reads a value and stores it in the table held by frm. Every group of Modbus coil writes
 * on usbC0 opens with a PovolZapisModbus call, then the ZapVypTestMod coil, then the coil being
 * changed. Every routine starts with a MUXNastav routing and ends with OdpojSignal. Numeric
 * readings are stored twice, under a _MIN and a _MAX row name, with 2 as the last argument.
 */
using Tester;
using System.IO.Ports;
using Ciselniky;


namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_SCR_interface
        {
            /// <summary>
            /// Takes output and input readings at three BINNastav settings (0x01, 0x41, 0xC1) and
            /// derives two percentage ratios. PWM_UvystMin is reused for every reading, so the
            /// readings that feed a ratio are first copied into their own locals.
            /// </summary>
            static void MEN_UVYST_MIN()
            {
                string jmText = "MEN_UVYST_MIN";

                // This routing is used only while the board is brought up and switched over
                // Modbus. It is replaced below before any value is stored.
                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                         MUX2.OW, MUX3.DOUT2,
                         MUX4.U1, MUX5.OW,
                         MUX6.VCC3, MUX7.OW);

                DMUXNastav(7, 7, //MUXA, MUXB
                        0, 0, //MUXC, MUXD
                        0, 0, 
                        0, 0);

                // BINNastav gets 0x01 first and 0x11 after a 100 ms pause, so the 0x10 bit is
                // added only after MNastav and ZNastav are set.
                BINNastav(0x01);
                MNastav(MERVST.Uvyst, 0);
                ZNastav(3.30, 3.60);
                wait.ms(100);
                BINNastav(0x11);
                wait.ms(100);

                double men;
                // Blocks until the measured value falls between 3 and 4. The Modbus writes below
                // are only useful once the board supply has settled inside that window.
                CekejNaInterval(out men, 3, 4);

                // Write enable first, then the test-mode coil, then ZapEnc on. Each write is
                // followed by a fixed pause before the next request goes out.
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapEnc, true);
                wait.ms(500);

                // Drops the routing to DOUT2 and VCC3 only and sets the second ZNastav level to
                // 0.0 for 200 ms. After that the measuring routing below is applied.
                MUXNastav(MUX0.OW, MUX1.OW,
                          MUX2.OW, MUX3.DOUT2,
                          MUX4.OW, MUX5.OW,
                          MUX6.VCC3, MUX7.OW);

                DMUXNastav(0, 0, //MUXA, MUXB
                           0, 0, //MUXC, MUXD
                           0, 0, 
                           0, 0);

                BINNastav(0x01);
                MNastav(MERVST.Uvyst, 0);
                ZNastav(3.60, 0.0);
                wait.ms(200);


                // Measuring routing for the output readings. The same MUX and DMUX values come
                // back for each later output reading in this method.
                MUXNastav(MUX0.OW, MUX1.OW,
                    MUX2.U2, MUX3.DOUT2,
                    MUX4.OW, MUX5.U5,
                    MUX6.OW, MUX7.OW);

                DMUXNastav(0, 0, //MUXA, MUXB
                           4, 0, //MUXC, MUXD
                           0, 1, 
                           0, 0);

                BINNastav(0x01);
                MNastav(MERVST.Uvyst, 0);
                ZNastav(3.60, 3.00);
                wait.ms(200);

                // First reading, at BINNastav 0x01 and level 3.00. It is stored directly and not
                // used in any ratio.
                double PWM_UvystMin;
                CtiPrumer(out PWM_UvystMin, 100, 500);

                // The same value goes into both the MIN and MAX rows, so the pair holds one
                // measurement.
                frm.Uloz_do_table(jmText, PWM_UvystMin.ToString(), 2);
                frm.Uloz_do_table("MEN_UVYST_MAX", PWM_UvystMin.ToString(), 2);

                
                jmText = "MEN_IVST_MIN";

                // Only the MNastav selection changes here. Routing, BINNastav and levels carry
                // over from the block above, so both readings are taken under the same conditions.
                MNastav(MERVST.Ivyst, 0);
                wait.ms(500);
                CtiPrumer(out PWM_UvystMin, 100, 500);

                frm.Uloz_do_table(jmText, PWM_UvystMin.ToString(), 2);
                frm.Uloz_do_table("MEN_IVST_MAX", PWM_UvystMin.ToString(), 2);



                // The next setting uses BINNastav 0x41 and level 1.8, with a 1000 ms settle
                // instead of 200 ms.
                jmText = "MEN_UVST_5MA_MIN";

                MUXNastav(MUX0.OW, MUX1.OW,
                            MUX2.OW, MUX3.DOUT2,
                            MUX4.OW, MUX5.U5,
                            MUX6.OW, MUX7.U6);
                
                DMUXNastav(0, 0, //MUXA, MUXB
                            0, 0, //MUXC, MUXD
                            0, 1,
                            0, 4);

                BINNastav(0x41);
                MNastav(MERVST.Uvyst, 0);
                ZNastav(3.6, 1.8);
                wait.ms(1000);

                CtiPrumer(out PWM_UvystMin, 100, 500);
                // Copied to mUvst because the next reading overwrites PWM_UvystMin. It is one
                // factor of the first ratio's denominator.
                double mUvst = PWM_UvystMin;

                frm.Uloz_do_table(jmText, PWM_UvystMin.ToString(), 2);
                frm.Uloz_do_table("MEN_UVST_5MA_MAX", PWM_UvystMin.ToString(), 2);


                jmText = "MEN_IVST_5MA_MIN";

                MNastav(MERVST.Ivyst, 0);
                wait.ms(200);
                CtiPrumer(out PWM_UvystMin, 100, 500);
                
                // mIvst is the second denominator factor of the first ratio.
                double mIvst = PWM_UvystMin;
                frm.Uloz_do_table(jmText, PWM_UvystMin.ToString(), 2);
                frm.Uloz_do_table("MEN_IVST_5MA_MAX", PWM_UvystMin.ToString(), 2);



                // Same routing as the first output reading, now with BINNastav 0x41 and level 1.8.
                jmText = "MEN_UVYST_5MA_MIN";

                MUXNastav(MUX0.OW, MUX1.OW,
                          MUX2.U2, MUX3.DOUT2,
                          MUX4.OW, MUX5.U5,
                          MUX6.OW, MUX7.OW);

                DMUXNastav(0, 0, //MUXA, MUXB
                        4, 0, //MUXC, MUXD
                        0, 1,
                        0, 0);

                BINNastav(0x41);
                MNastav(MERVST.Uvyst, 0);
                ZNastav(3.6, 1.8);
                wait.ms(500);

                CtiPrumer(out PWM_UvystMin, 100, 500);

                // in_uuu keeps the raw reading. put_iii is that reading divided by 1000, for
                // example 1.8 gives 0.0018.
                var in_uuu = PWM_UvystMin;
                var put_iii = in_uuu/1000;
                
                frm.Uloz_do_table(jmText, PWM_UvystMin.ToString(), 2);
                frm.Uloz_do_table("MEN_UVYST_5MA_MAX", PWM_UvystMin.ToString(), 2);


                jmText = "MEN_UCIN_5MA_MIN";

                // Percentage ratio = (in_uuu * in_uuu / 1000) / (mUvst * mIvst) * 100. Example:
                // in_uuu 1.8, mUvst 3.6 and mIvst 0.002 give 0.00324 / 0.0072 * 100 = 45. If mUvst
                // or mIvst is zero, the double division yields Infinity or NaN, and that text is
                // stored.
                PWM_UvystMin = (in_uuu * put_iii) / (mUvst * mIvst) * 100d;

                frm.Uloz_do_table(jmText, PWM_UvystMin.ToString(), 2);
                frm.Uloz_do_table("MEN_UCIN_5MA_MAX", PWM_UvystMin.ToString(), 2);
                


                // Repeats the input readings with BINNastav 0xC1 and level 2.7. Compared with
                // 0x41, this also sets the 0x80 bit.
                jmText = "MEN_UVST_10MA_MIN";

                MUXNastav(MUX0.OW, MUX1.OW,
                          MUX2.OW, MUX3.DOUT2,
                          MUX4.OW, MUX5.U5,
                          MUX6.OW, MUX7.U6);

                DMUXNastav(0, 0, //MUXA, MUXB
                           0, 0, //MUXC, MUXD
                           0, 1,
                           0, 4);

                BINNastav(0xC1);
                MNastav(MERVST.Uvyst, 0);
                ZNastav(3.6, 2.7);
                wait.ms(1000);

                CtiPrumer(out PWM_UvystMin, 100, 500);
                // pwm_uaMin and pwm_ibMin hold the two input readings that form the second ratio's
                // denominator.
                double pwm_uaMin = PWM_UvystMin;

                frm.Uloz_do_table(jmText, PWM_UvystMin.ToString(), 2);
                frm.Uloz_do_table("MEN_UVST_10MA_MAX", PWM_UvystMin.ToString(), 2);

                jmText = "MEN_IVST_10MA_MIN";

                MNastav(MERVST.Ivyst, 0);
                wait.ms(200);
                CtiPrumer(out PWM_UvystMin, 100, 500);

                double pwm_ibMin = PWM_UvystMin;

                frm.Uloz_do_table(jmText, PWM_UvystMin.ToString(), 2);
                frm.Uloz_do_table("MEN_IVST_10MA_MAX", PWM_UvystMin.ToString(), 2);


                // Output reading at the 0xC1 setting, on the same routing as the earlier output
                // readings.
                jmText = "MEN_UVYST_10MA_MIN";

                MUXNastav(MUX0.OW, MUX1.OW,
                          MUX2.U2, MUX3.DOUT2,
                          MUX4.OW, MUX5.U5,
                          MUX6.OW, MUX7.OW);

                DMUXNastav(0, 0, //MUXA, MUXB
                           4, 0, //MUXC, MUXD
                           0, 1,
                           0, 0);

                BINNastav(0xC1);
                MNastav(MERVST.Uvyst, 0);
                ZNastav(3.6, 2.7);
                wait.ms(500);

                CtiPrumer(out PWM_UvystMin, 100, 500);

                // The divisor here is 500, not 1000. For example, a reading of 2.7 gives put_ioo
                // 0.0054.
                var uoo = PWM_UvystMin;
                var put_ioo = uoo/500;

                frm.Uloz_do_table(jmText, PWM_UvystMin.ToString(), 2);
                frm.Uloz_do_table("MEN_UVYST_10MA_MAX", PWM_UvystMin.ToString(), 2);

                jmText = "MEN_UCIN_10MA_MIN";

                // Same form as the first ratio: (uoo * uoo / 500) / (pwm_ibMin * pwm_uaMin) * 100.
                // Example: uoo 2.7, pwm_uaMin 3.6 and pwm_ibMin 0.005 give 0.01458 / 0.018 * 100 =
                // 81.
                PWM_UvystMin = (uoo * put_ioo) / (pwm_ibMin * pwm_uaMin)* 100d;

                frm.Uloz_do_table(jmText, PWM_UvystMin.ToString(), 2);
                frm.Uloz_do_table("MEN_UCIN_10MA_MAX", PWM_UvystMin.ToString(), 2);

                // Called only after the last row pair is stored.
                OdpojSignal();
            }

            /// <summary>
            /// Takes four readings: with the Zap_5V coil off, with it on, with Rezim_0 selected on
            /// a new routing, and with Uvyst selected on a third routing. The coil state set for
            /// the ON reading stays in force for the last two.
            /// </summary>
            static void Q14_Q14_OFF_MIN()
            {

                string jmText = "Q14_Q14_OFF_MIN";

                // All MUX channels go to OW and the first two DMUXNastav arguments to 7 before the
                // working routing is applied in two stages.
                MUXNastav(MUX0.OW, MUX1.OW,
                         MUX2.OW, MUX3.OW,
                         MUX4.OW, MUX5.OW,
                         MUX6.OW, MUX7.OW);

                DMUXNastav(7, 7, //MUXA, MUXB
                       0, 0, //MUXC, MUXD
                       0, 0, 
                       0, 0);

                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                         MUX2.OW, MUX3.OW,
                         MUX4.OW, MUX5.OW,
                         MUX6.OW, MUX7.OW);

                // The second ZNastav level starts at 0.0 for 200 ms. The full routing with
                // BINNastav 0xD1 then raises it to 3.60.
                BINNastav(0x01);
                MNastav(MERVST.Uvyst, 0);
                ZNastav(3.30, 0.0);
                wait.ms(200);

                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                         MUX2.OW, MUX3.DOUT2,
                         MUX4.U1, MUX5.OW,
                         MUX6.OW, MUX7.U6);

                DMUXNastav(7, 7, //MUXA, MUXB
                       0, 0, //MUXC, MUXD
                       0, 0, 
                       0, 4);

                BINNastav(0xD1);
                MNastav(MERVST.Uvyst, 0);
                ZNastav(3.30, 3.60);
                wait.ms(100);


                // This sequence switches Zap_5V off, and the OFF value is read 500 ms after that
                // write.
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.Zap_5V, false);
                wait.ms(500);

                double pw7_vypMin;
                CtiPrumer(out pw7_vypMin, 100, 500);

                frm.Uloz_do_table(jmText, pw7_vypMin.ToString(), 2);
                frm.Uloz_do_table("Q14_Q14_OFF_MAX", pw7_vypMin.ToString(), 2);



                jmText = "Q14_Q14_ON_MIN";

                // The whole write-enable sequence is repeated to switch Zap_5V on, followed by a
                // 1000 ms pause before the ON value is read.
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.Zap_5V, true);
                wait.ms(1000);

                double pw7_zapMin;
                CtiPrumer(out pw7_zapMin, 100, 500);

                frm.Uloz_do_table(jmText, pw7_zapMin.ToString(), 2);
                frm.Uloz_do_table("Q14_Q14_ON_MAX", pw7_zapMin.ToString(), 2);

                jmText = "dU_Q14_MIN";

                // Routing for the dU reading: U8 on MUX3, U4 on MUX7, and 5 in the fourth
                // DMUXNastav argument.
                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                          MUX2.OW, MUX3.U8,
                          MUX4.U1, MUX5.OW,
                          MUX6.OW, MUX7.U4);

                DMUXNastav(7, 7, //MUXA, MUXB
                           0, 5, //MUXC, MUXD
                           0, 0,
                           0, 4);

                // Only the MNastav selection changes, to Rezim_0. BINNastav and ZNastav keep the
                // values set above.
                MNastav(MERVST.Rezim_0, 0);
                wait.ms(500);

                double pw7_DuMin;
                CtiPrumer(out pw7_DuMin, 100, 500);

                frm.Uloz_do_table(jmText, pw7_DuMin.ToString(), 2);
                frm.Uloz_do_table("dU_Q14_MAX", pw7_DuMin.ToString(), 2);



                jmText = "LOAD_EN_OFF_MIN";

                // In this block DMUXNastav is called before MUXNastav, and MNastav goes back to
                // Uvyst for the stored value.
                DMUXNastav(7, 7, //MUXA, MUXB
                           0, 0, //MUXC, MUXD
                           0, 0, 
                           6, 4);

                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                          MUX2.OW, MUX3.DOUT2,
                          MUX4.U1, MUX5.OW,
                          MUX6.U5, MUX7.U6);
                
                MNastav(MERVST.Uvyst, 0);
                wait.ms(500);

                double pw7_loadMin;
                CtiPrumer(out pw7_loadMin, 100, 500);

                frm.Uloz_do_table(jmText, pw7_loadMin.ToString(), 2);
                frm.Uloz_do_table("LOAD_EN_OFF_MAX", pw7_loadMin.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Reads a reference value and divides it by 1000, then uses the result to scale the
            /// next reading. It also stores a dU reading unscaled and two I_ readings divided by
            /// 100.
            /// </summary>
            static void R31_MIN()
            {
                string jmText = "R31_MIN";

                MUXNastav(MUX0.OW, MUX1.OW,
                         MUX2.OW, MUX3.OW,
                         MUX4.OW, MUX5.OW,
                         MUX6.OW, MUX7.OW);

                DMUXNastav(7, 7, //MUXA, MUXB
                           0, 0, //MUXC, MUXD
                           0, 0, 
                           4, 0x02);
                
                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                          MUX2.OW, MUX3.DOUT2,
                          MUX4.U1, MUX5.OW,
                          MUX6.U5, MUX7.U6);

                // Same power-up pattern as the other routines (0x01, then 0x11 after a pause),
                // here with both ZNastav levels at 3.30.
                BINNastav(0x01);
                MNastav(MERVST.Uvyst, 0);
                ZNastav(3.30, 3.30);
                wait.ms(200);


                BINNastav(0x11);
                wait.ms(100);

                // Two full Modbus sequences run back to back. The first switches Zap_5V on and the
                // second ZapEnc on, and each repeats the write enable and test-mode coil.
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.Zap_5V, true);
                wait.ms(500);

                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapEnc, true);
                wait.ms(500);

                // ref1 is read with both coils on and Uvyst selected.
                double ref1;
                CtiPrumer(out ref1, 100, 500);

                // ri_ref1 is ref1 / 1000, for example 2.5 gives 0.0025.
                double ri_ref1 = ref1/1000d;


                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                          MUX2.U4, MUX3.DOUT2,
                          MUX4.U1, MUX5.OW,
                          MUX6.U5, MUX7.OW);

                DMUXNastav(7, 7, //MUXA, MUXB
                           4, 3, //MUXC, MUXD
                           0, 0,
                           4, 0);
                
                MNastav(MERVST.Rezim_0, 0);
                wait.ms(500);

                double uout;
                CtiPrumer(out uout, 100, 500);

                // uout divided by ri_ref1: with uout 1.0 and ri_ref1 0.0025 the stored value is
                // 400. If ref1 is zero, ri_ref1 is zero and the result is Infinity or NaN.
                uout = uout/ri_ref1;

                frm.Uloz_do_table(jmText, uout.ToString(), 2);
                frm.Uloz_do_table("R31_MAX", uout.ToString(), 2);



                // Rezim_0 reading on the U8 and U4 routing, stored without scaling.
                jmText = "dU_Q4Q3Q7_MIN";

                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                          MUX2.OW, MUX3.U8,
                          MUX4.U1, MUX5.OW,
                          MUX6.U5, MUX7.U4);

                DMUXNastav(7, 7, //MUXA, MUXB
                           0, 3, //MUXC, MUXD
                           0, 0,
                           4, 0x02);

                MNastav(MERVST.Rezim_0, 0);
                wait.ms(500);

                // med is reused for this reading and both I_ readings below.
                double med; 
                CtiPrumer(out med, 100, 500);

                frm.Uloz_do_table(jmText, med.ToString(), 2);
                frm.Uloz_do_table("dU_Q4Q3Q7_MAX", med.ToString(), 2);



                jmText = "I_Q4_MIN";

                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                          MUX2.OW, MUX3.DOUT2,
                          MUX4.U1, MUX5.U5,
                          MUX6.U5, MUX7.U6);

                DMUXNastav(7, 7, //MUXA, MUXB
                           0, 0, //MUXC, MUXD
                           0, 3,
                           3, 0x02);

                MNastav(MERVST.Uvyst, 0);
                wait.ms(500);

                CtiPrumer(out med, 100, 500);
                
                // Divided by 100 before storing, for example 0.35 becomes 0.0035.
                med = med/100;

                frm.Uloz_do_table(jmText, med.ToString(), 2);
                frm.Uloz_do_table("I_Q4_MAX", med.ToString(), 2);



                // Differs from the I_Q4 block only in the sixth DMUXNastav argument, 2 instead of
                // 3.
                jmText = "I_Q3_MIN";

                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                          MUX2.OW, MUX3.DOUT2,
                          MUX4.U1, MUX5.U5,
                          MUX6.U5, MUX7.U6);

                DMUXNastav(7, 7, //MUXA, MUXB
                           0, 0, //MUXC, MUXD
                           0, 2,
                           3, 0x02);

                MNastav(MERVST.Uvyst, 0);
                wait.ms(500);

                CtiPrumer(out med, 100, 500);

                // Same scaling by 100 as the I_Q4 reading.
                med = med/100;

                frm.Uloz_do_table(jmText, med.ToString(), 2);
                frm.Uloz_do_table("I_Q3_MAX", med.ToString(), 2);

                // Called after the I_Q3 rows are stored.
                OdpojSignal();
            }

            
            /// <summary>
            /// Takes three readings while the second ZNastav level alternates ref1, ref2, ref1,
            /// toggling ZapEnc around each change. Two more readings are then taken with ZapEnc on,
            /// changing only the sixth DMUXNastav argument.
            /// </summary>
            static void RXD_SYNC_HIGH_T1_MIN()
            {
                string jmText = "RXD_SYNC_HIGH_T1_MIN";
                double men;
                // The two values for the second ZNastav level: ref1 is used for both HIGH rows and
                // ref2 for the SYNC LOW row.
                const double ref1 = 0.8;
                const double ref2 = 1.7;

                MUXNastav(MUX0.OW, MUX1.OW,
                          MUX2.OW, MUX3.OW,
                          MUX4.OW, MUX5.OW,
                          MUX6.OW, MUX7.OW);

                DMUXNastav(7, 7, //MUXA, MUXB
                       0, 0, //MUXC, MUXD
                       0, 0, 
                       0, 0);

                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                         MUX2.OW, MUX3.DOUT2,
                         MUX4.U1, MUX5.OW,
                         MUX6.VCC3, MUX7.OW);

                BINNastav(0x01);
                MNastav(MERVST.Uvyst, 0);
                ZNastav(3.6, 3.6);                
                wait.ms(200);

                BINNastav(0x11);
                wait.ms(200);
                // men receives this value and is then reused for every stored reading in this
                // routine.
                CekejNaInterval(out men, 3, 4);

                // Zap_5V goes on, then ZapEnc off, each in its own write-enable sequence. ZapEnc
                // is therefore off when the level is first changed below.
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.Zap_5V, true);
                wait.ms(500);
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapEnc, false);
                wait.ms(500);

                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                          MUX2.OW, MUX3.DOUT2,
                          MUX4.OW, MUX5.OW,
                          MUX6.OW, MUX7.U6);

                DMUXNastav(7, 7, //MUXA, MUXB
                           0, 0, //MUXC, MUXD
                           0, 0, 
                           0, 0);

                // A 100 ms pause on each side of the change to level ref1.
                wait.ms(100);
                ZNastav(3.6, ref1);
                wait.ms(100);

                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                          MUX2.OW, MUX3.DOUT2,
                          MUX4.OW, MUX5.OW,
                          MUX6.U5, MUX7.U5);

                DMUXNastav(7, 7, //MUXA, MUXB
                           0, 0, //MUXC, MUXD
                           0, 0,
                           5, 0);

                // Rezim_3 stays selected for every RXD reading in this routine.
                MNastav(MERVST.Rezim_3, 0);
                wait.ms(100);

                // For each SYNC row the steps are: ZapEnc off, set the ZNastav level, ZapEnc on,
                // wait 500 ms, read.
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapEnc, true);
                wait.ms(500);

                CtiPrumer(out men, 100, 500);

                frm.Uloz_do_table(jmText, men.ToString(), 2);
                frm.Uloz_do_table("RXD_SYNC_HIGH_T1_MAX", men.ToString(), 2);
                jmText = "RXD_SYNC_LOW_MIN";

                // Second row: the same steps at level ref2.
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapEnc, false);
                wait.ms(500);

                ZNastav(3.6, ref2);
                wait.ms(100);

                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapEnc, true);
                wait.ms(500);

                CtiPrumer(out men, 100, 500);

                frm.Uloz_do_table(jmText, men.ToString(), 2);
                frm.Uloz_do_table("RXD_SYNC_LOW_MAX", men.ToString(), 2);
                jmText = "RXD_SYNC_HIGH_T2_MIN";

                // Third row: back to level ref1, giving a second HIGH reading after the LOW one.
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapEnc, false);
                wait.ms(500);

                ZNastav(3.6, ref1);
                wait.ms(100);

                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapEnc, true);
                wait.ms(500);

                CtiPrumer(out men, 100, 500);

                frm.Uloz_do_table(jmText, men.ToString(), 2);
                frm.Uloz_do_table("RXD_SYNC_HIGH_T2_MAX", men.ToString(), 2);

                // Resets to the routing used before the first level change.
                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                          MUX2.OW, MUX3.DOUT2,
                          MUX4.OW, MUX5.OW,
                          MUX6.OW, MUX7.U6);

                DMUXNastav(7, 7, //MUXA, MUXB
                           0, 0, //MUXC, MUXD
                           0, 0, 
                           0, 0);

                wait.ms(100);
                jmText = "RXD_ASYNC_LOW_MIN";

                // ZapEnc is switched on with the sixth DMUXNastav argument at 0. The routing is
                // then changed to 5 before reading, and ZapEnc is not toggled between the two
                // ASYNC readings.
                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                          MUX2.OW, MUX3.DOUT2,
                          MUX4.OW, MUX5.OW,
                          MUX6.OW, MUX7.U5);

                DMUXNastav(7, 7, //MUXA, MUXB
                           0, 0, //MUXC, MUXD
                           0, 0,
                           0, 1);

                MNastav(MERVST.Rezim_3, 0);
                wait.ms(100);

                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapEnc, true);
                wait.ms(500);

                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                          MUX2.OW, MUX3.DOUT2,
                          MUX4.OW, MUX5.U5,
                          MUX6.OW, MUX7.U5);

                DMUXNastav(7, 7, //MUXA, MUXB
                           0, 0, //MUXC, MUXD
                           0, 5,
                           0, 1);
                wait.ms(500);
                CtiPrumer(out men, 100, 500);

                frm.Uloz_do_table(jmText, men.ToString(), 2);
                frm.Uloz_do_table("RXD_ASYNC_LOW_MAX", men.ToString(), 2);

                jmText = "RXD_ASYNC_HIGH_MIN";

                // Only the sixth DMUXNastav argument changes between the LOW and HIGH readings,
                // from 5 to 4.
                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                          MUX2.OW, MUX3.DOUT2,
                          MUX4.OW, MUX5.U5,
                          MUX6.OW, MUX7.U5);

                DMUXNastav(7, 7, //MUXA, MUXB
                           0, 0, //MUXC, MUXD
                           0, 4,
                           0, 1);
                wait.ms(500);
                CtiPrumer(out men, 100, 500);

                frm.Uloz_do_table(jmText, men.ToString(), 2);
                frm.Uloz_do_table("RXD_ASYNC_HIGH_MAX", men.ToString(), 2);
                
                OdpojSignal();
            }

            /// <summary>
            /// Runs SynchAsynch twice on two routings and stores OK or ERR for each of its two
            /// results, four rows in all. No Modbus writes are sent in this routine.
            /// </summary>
            static void RD_ASYNCH_1P()
            {
                string jmText = "RD_ASYNCH_1P";
                double men;
                bool synchOk = false, asynchOk = false;

                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                        MUX2.OW, MUX3.DOUT2,
                        MUX4.U1, MUX5.OW,
                        MUX6.VCC3, MUX7.OW);

                DMUXNastav(7, 7, //MUXA, MUXB
                        0, 0, //MUXC, MUXD
                        0, 0, 
                        0, 0);

                BINNastav(0x01); //0000 0001
                MNastav(MERVST.Uvyst, 0);
                ZNastav(3.6, 3.6);
                wait.ms(100);

                BINNastav(0x11); //0001 0001
                wait.ms(100);

                // men is filled here but not stored in any row.
                CekejNaInterval(out men, 3, 4);

                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                        MUX2.OW, MUX3.OW,
                        MUX4.OW, MUX5.U5,
                        MUX6.OW, MUX7.OW);

                DMUXNastav(7, 7, //MUXA, MUXB
                        0, 0, //MUXC, MUXD
                        0, 6, 
                        0, 0x00);
                
                wait.ms(100);

                // Both out values come from this call. asynchOk goes to the RD_ASYNCH row and
                // synchOk to the RD_SYNCH row.
                SynchAsynch(out synchOk, out asynchOk);

                // These rows store text and pass no third argument, unlike the numeric rows
                // elsewhere.
                frm.Uloz_do_table(jmText, asynchOk ? "OK" : "ERR");
                frm.Uloz_do_table("RD_SYNCH_1P", synchOk ? "OK" : "ERR");


                jmText = "RD_ASYNCH_2P";

                // Same routing as the first pass except that the sixth DMUXNastav argument is 7
                // instead of 6.
                MUXNastav(MUX0.MSP_S0, MUX1.AOUT1,
                        MUX2.OW, MUX3.OW,
                        MUX4.OW, MUX5.U5,
                        MUX6.OW, MUX7.OW);

                DMUXNastav(7, 7, //MUXA, MUXB
                        0, 0, //MUXC, MUXD
                        0, 7, 
                        0, 0x00);
                
                wait.ms(100);

                SynchAsynch(out synchOk, out asynchOk);

                frm.Uloz_do_table(jmText, asynchOk ? "OK" : "ERR");
                frm.Uloz_do_table("RD_SYNCH_2P", synchOk ? "OK" : "ERR");

                // Called after both pairs of OK or ERR rows are stored.
                OdpojSignal();
            }
        }
    }
}
