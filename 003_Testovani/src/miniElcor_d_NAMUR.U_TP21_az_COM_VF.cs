/*
 * Runs fixture measurement sequences for a NAMUR module and writes each result into the form's
 * grid table under a parameter name. Most sequences follow one path: route the meter with
 * MUXNastav and DMUXNastav, set the two sources with ZNastav, step BINNastav with pauses, choose a
 * meter mode with MNastav, read with CekejNaInterval or CtiPrumer, and store with
 * frm.Uloz_do_table. Parametry drives this by opening the tester and the usbC0 port, walking the
 * selected grid rows and dispatching each name to its sequence, then closing the tester in a
 * finally block. Each sequence shown finishes by calling vybij_kapacitor.
 */
using System;
using System.IO.Ports ;
using System.Data;
using Tester;

namespace Testovani 
{
    internal static partial class Testy
    {
        public static partial class miniElcor_d_NAMUR 
        {
            /// <summary>
            /// Register positions in the module's MSP register map, per the header named below.
            /// COM_VF passes status_okam and pocitadlo1 as Modbus register addresses. The values
            /// are not in ascending order (adresa is 35 but comes last), so look each constant up
            /// by name.
            /// </summary>
            private struct regMSP
            { //pozice na konstanty definované v MSP /pm_Registry.h/

                public const byte ident_modulu = 0;
                public const byte c_revize = 1;
                public const byte vyr_c = 2; 
                public const byte offset_int_t = 5;
                public const byte kor_casu = 6;
                public const byte kor_t_pt1000 = 7;
                public const byte kor_tlak_Up = 13;
                public const byte kor_tlak_Ut = 15;
                public const byte per_probuzeni_outputs = 23;
                public const byte konfig_di_do = 24;
                public const byte namur_encoder = 25;
                public const byte konfig_anal_per = 44;
                public const byte per_cteni = 46;
                public const byte stav_bin = 59;
                public const byte status_okam = 60;
                public const byte pocitadlo1 = 64;
                public const byte int_t = 92;
                public const byte tlak = 94;
                public const byte t_tlak_cidla = 96;
                public const byte t_pt1000 = 98;
                public const byte heslo = 119;
                public const byte adresa = 35;
            }

           

            /// <summary>
            /// Records TP21 on and off, then TP19, TP20, TP22 and TP1 readings in one session. Each
            /// step reroutes the meter, waits for the reading to settle and stores it. Later steps
            /// reuse the BIN and source state set at the top, so moving a step changes what the
            /// ones after it see.
            /// </summary>
            static void U_TP21_ON()
            {
                // Holds the row name for the current step; it goes to CekejNaInterval and is
                // reassigned before each later step.
                string test = "U_TP21_ON_MIN"; 
                double Amplituda = 0.0;

                // MUX2 carries UCC here; the TP20 step later moves UCC to MUX3.
                Testy.MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.UCC, MUX3.Vypnuto, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3, 
                                MUX7.Vypnuto); 
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);

                Testy.ZNastav(3.3, 3.6);
                // BIN is built up in three stages with pauses: 32, then 48 (which keeps the bits
                // of 32), then 2096, which is 48 with bit 2048 added. COM_VF uses the same start.
                Testy.BINNastav(32);
                Testy.wait.ms(400); 
                Testy.BINNastav(48);
                Testy.wait.ms(400); 
                Testy.BINNastav(2096);
                Testy.wait.ms(100); 

                Testy.MNastav(MERVST.U_osc_rez, 0); 

                // The single reading from CekejNaInterval is written to both the _MIN and the _MAX
                // row.
                Testy.CekejNaInterval(test, out Amplituda, 3, 100, 2000, 300); 
                Testy.frm.Uloz_do_table(test, Amplituda.ToString(), 3); 
                Testy.frm.Uloz_do_table("U_TP21_ON_MAX", Amplituda.ToString(), 3); 

                test = "U_TP21_OFF_MIN";
                // Blikej_gridem is called with each further row name before that step runs, as
                // Parametry does for the first name.
                Testy.frm.Blikej_gridem(test);

                // 2049 keeps bit 2048 and bit 1 but drops the bits of 48; the 8 s pause comes
                // before the OFF reading.
                Testy.BINNastav(2049);
                Testy.wait.ms(8000);

                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.CekejNaInterval(test, out Amplituda, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table("U_TP21_OFF_MIN", Amplituda.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP21_OFF_MAX", Amplituda.ToString(), 3);

                test = "U_TP19_ON_MIN";
                Testy.frm.Blikej_gridem(test);

                // Going back to 2096 restores the BIN value used for the TP21_ON reading; the DMUX
                // value 1 is then cleared to 0.
                Testy.BINNastav(2096);
                Testy.wait.ms(100); 

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.wait.ms(100);

                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.CekejNaInterval(test, out Amplituda, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table("U_TP19_ON_MIN", Amplituda.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP19_ON_MAX", Amplituda.ToString(), 3);

                test = "U_TP20_ON_MIN";
                Testy.frm.Blikej_gridem(test);

                // UCC moves from MUX2 to MUX3 for TP20. This step pauses 5 s and reads with
                // CekejNaIntervalPrumerMin and 3000 instead of CekejNaInterval and 2000.
                Testy.MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.Vypnuto, MUX3.UCC, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3,
                                MUX7.Vypnuto);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.wait.ms(5000);
                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.CekejNaIntervalPrumerMin(test, out Amplituda, 3, 100, 3000, 300);
                Testy.frm.Uloz_do_table("U_TP20_ON_MIN", Amplituda.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP20_ON_MAX", Amplituda.ToString(), 3);

                test = "U_TP22_ON_MIN";
                Testy.frm.Blikej_gridem(test);

                // MUX0 and MUX1 are put on ICC1 and ICC2, and the SCR_ODMER coil is set over
                // Modbus on usbC0 at AdrModul before the reading.
                Testy.MUXNastav(MUX0.ICC1, MUX1.ICC2, MUX2.Vypnuto, MUX3.UCC, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3, MUX7.Vypnuto); 
                Testy.DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.SCR_ODMER, true, 5);
                Testy.wait.ms(100);

                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.CekejNaInterval(test, out Amplituda, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table("U_TP22_ON_MIN", Amplituda.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP22_ON_MAX", Amplituda.ToString(), 3);


                test = "U_TP1_ON_MIN";
                Testy.frm.Blikej_gridem(test);

                Testy.MUXNastav(MUX0.ICC1, MUX1.ICC2, MUX2.UCC, MUX3.Vypnuto, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3,
                                MUX7.Vypnuto); 
                Testy.DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                // The coil write is repeated for TP1 after the routing change to DMUX value 2.
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.SCR_ODMER, true, 5);
                Testy.wait.ms(100);

                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.CekejNaInterval(test, out Amplituda, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table("U_TP1_ON_MIN", Amplituda.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP1_ON_MAX", Amplituda.ToString(), 3);

                vybij_kapacitor();
            }

            /// <summary>
            /// Measures an averaged supply reading, passes it with target 3.3 and a third value of
            /// 0.5 to KalibraceU, and sets the second source to the result. It then records TP22
            /// and the input current at that supply. The RZ sequences follow the same calibration
            /// step with other targets and third values.
            /// </summary>
            static void U_TP22_33()
            {
                
                string test = "U_TP22_33_MIN";
                double Amplituda = 0.0;

                Testy.MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.UCC, MUX3.Vypnuto, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3, 
                                MUX7.Vypnuto); 
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);

                Testy.ZNastav(3.6, 3.3);
                // Staged start as in U_TP21_ON but with 40, 56 and 1080. The RZ2 sequences end on
                // 1081 and the RZ1 sequence on 1082, after the same 40 and 56 steps.
                Testy.BINNastav(40);
                Testy.wait.ms(500);
                Testy.BINNastav(56);
                Testy.wait.ms(500);
                Testy.BINNastav(1080);
                Testy.wait.ms(2000);

                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.wait.ms(100);
                // Averaged reading through MUX2 with DMUX value 1; this is the measured value
                // handed to KalibraceU.
                Testy.CtiPrumer(out Amplituda, 100, 1000);

                Amplituda = KalibraceU(3.3, Amplituda, 0.5);
                Testy.ZNastav(3.6, Amplituda);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out Amplituda, 100, 300);

                // Routing moves to MUX3 with the fourth DMUX argument set to 1 for the TP22
                // reading.
                Testy.MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.Vypnuto, MUX3.UCC, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3,
                                MUX7.Vypnuto); 
                Testy.DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                Testy.wait.ms(100);
                
                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.CekejNaInterval(test, out Amplituda, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table("U_TP22_33_MIN", Amplituda.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP22_33_MAX", Amplituda.ToString(), 3);

                test = "I_VST_33_MIN";
                Testy.frm.Blikej_gridem(test);

                // Only the meter mode changes to I_vstup; the routing from the TP22 step stays as
                // it is.
                Testy.MNastav(MERVST.I_vstup, 0);
                Testy.CekejNaInterval(test, out Amplituda, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table("I_VST_33_MIN", Amplituda.ToString(), 3);
                Testy.frm.Uloz_do_table("I_VST_33_MAX", Amplituda.ToString(), 3);

                vybij_kapacitor();
            }

            /// <summary>
            /// Same calibration flow as U_TP22_33 with target 2.7 and last BIN step 1081. It
            /// records TP21, TP22 and the input current, then derives N_RZ2_27 from those three
            /// values.
            /// </summary>
            static void U_TP21_RZ2_27()
            {
                string test = "U_TP21_RZ2_27_MIN";
                double Amplituda = 0.0;
                double napeti_U_Z = 0.0;
                double Amplituda2 = 0.0;
                double Amplituda3 = 0.0;

                Testy.MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.UCC, MUX3.Vypnuto, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3, 
                                MUX7.Vypnuto); 
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);


                Testy.ZNastav(3.6, 2.7);
                Testy.BINNastav(40);
                Testy.wait.ms(500);

                Testy.BINNastav(56);
                Testy.wait.ms(500);
                Testy.BINNastav(1081);
                Testy.wait.ms(2000);

                Testy.MNastav(MERVST.U_osc_rez, 0);

                Testy.CtiPrumer(out napeti_U_Z, 100, 1000);

                // The pre-calibration average goes into the TP21 MIN row; the same row is written
                // again after calibration with the new reading.
                Testy.frm.Uloz_do_table(test, napeti_U_Z.ToString(), 3);

                // KalibraceU gets target 2.7, the averaged reading and 1; its result becomes the
                // second source value.
                napeti_U_Z = KalibraceU(2.7, napeti_U_Z, 1);
                Testy.ZNastav(3.6, napeti_U_Z);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out napeti_U_Z, 100, 300);

                Testy.MNastav(MERVST.U_osc_rez, 0); 
                Testy.CekejNaInterval(test, out Amplituda, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(test, Amplituda.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP21_RZ2_27_MAX", Amplituda.ToString(), 3);

                test = "U_TP22_RZ2_27_MIN";
                Testy.frm.Blikej_gridem(test);

                Testy.MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.Vypnuto, MUX3.UCC, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3, 
                                MUX7.Vypnuto);
                // Reroute to MUX3 for TP22, with 500 ms to settle before reading.
                Testy.DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                Testy.wait.ms(500);

                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.CekejNaInterval(test, out Amplituda2, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(test, Amplituda2.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP22_RZ2_27_MAX", Amplituda2.ToString(), 3);


                test = "I_VST_RZ2_27";
                Testy.frm.Blikej_gridem(test);

                Testy.MNastav(MERVST.I_vstup, 0);
                // The current is averaged with CtiPrumer; this value is A3 in the N formula below.
                Testy.CtiPrumer(out Amplituda3, 100, 300);
                Testy.frm.Uloz_do_table(test, Amplituda3.ToString(), 3);


                // N = 100 × (A2² / 2000) / (A × A3), with A the TP21 reading, A2 the TP22 reading
                // and A3 the input current. Example: A = 3, A2 = 2, A3 = 0.001 gives 4 / 2000 =
                // 0.002, divided by 0.003 is 0.6667, times 100 is 66.67. A zero A or A3 yields an
                // infinite or NaN double, not an exception.
                Amplituda = (100 * ((Amplituda2 * Amplituda2 / 2000) / (Amplituda * Amplituda3)));
                Testy.frm.Uloz_do_table("N_RZ2_27", Amplituda.ToString(), 3);

                vybij_kapacitor();
            }

            /// <summary>
            /// Same flow as U_TP21_RZ2_27 with target 1.8 and a third KalibraceU argument of 2.
            /// </summary>
            static void U_TP21_RZ2_18()
            {

                
                string test = "U_TP21_RZ2_18_MIN";
                double Amplituda = 0.0;
                double Amplituda2 = 0.0;
                double Amplituda3 = 0.0;
                double napeti_U_Z = 0.0;

                Testy.MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.UCC, MUX3.Vypnuto, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3, 
                                MUX7.Vypnuto); 
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);

                Testy.ZNastav(3.6, 1.8);
                Testy.BINNastav(40);
                Testy.wait.ms(500);


                Testy.BINNastav(56);
                Testy.wait.ms(500);

                Testy.BINNastav(1081);
                Testy.wait.ms(2000);


                Testy.MNastav(MERVST.U_osc_rez, 0);

                Testy.CtiPrumer(out napeti_U_Z, 100, 1000);
                Testy.frm.Uloz_do_table(test, napeti_U_Z.ToString(), 3);
                napeti_U_Z = KalibraceU(1.8, napeti_U_Z, 2);
                Testy.ZNastav(3.6, napeti_U_Z);
                Testy.wait.ms(300);
                Testy.frm.Blikej_gridem(test);
                // No MNastav call comes between the averaged read and this one, so the U_osc_rez
                // mode chosen before it is still in effect here and for the TP22 reading below.
                Testy.CekejNaInterval(test, out Amplituda, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table("U_TP21_RZ2_18_MIN", Amplituda.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP21_RZ2_18_MAX", Amplituda.ToString(), 3);


                test = "U_TP22_RZ2_18_MIN";
                Testy.MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.Vypnuto, MUX3.UCC, MUX4.Vypnuto,
                                MUX5.Vypnuto, MUX6.ICC2ICC3, MUX7.Vypnuto);
                Testy.DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                Testy.wait.ms(500);

                Testy.CekejNaInterval(test, out Amplituda2, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(test, Amplituda2.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP22_RZ2_18_MAX", Amplituda2.ToString(), 3);


                test = "I_VST_RZ2_18";

                Testy.frm.Blikej_gridem(test);
                Testy.MNastav(MERVST.I_vstup, 0);
                Testy.CtiPrumer(out Amplituda3, 100, 300);
                Testy.frm.Uloz_do_table("I_VST_RZ2_18", Amplituda3.ToString(), 3);


                // Same formula as N_RZ2_27, applied to the RZ2_18 readings.
                Amplituda = (100 * ((Amplituda2 * Amplituda2 / 2000) / (Amplituda * Amplituda3)));
                Testy.frm.Uloz_do_table("N_RZ2_18", Amplituda.ToString(), 3);

                vybij_kapacitor();
            }

            /// <summary>
            /// RZ1 variant at 1.8: the last BIN step is 1082 instead of 1081, TP22 is read with
            /// CekejNaIntervalPrumerMin, and the N divisor is 1000 instead of 2000.
            /// </summary>
            static void U_TP21_RZ1_18()
            {
                string test = "U_TP21_RZ1_18_MIN";
                double Amplituda = 0.0;
                double Amplituda2 = 0.0;
                double Amplituda3 = 0.0;
                double napeti_U_Z = 0.0;

                Testy.MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.UCC, MUX3.Vypnuto, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3, 
                                MUX7.Vypnuto); 
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);


                Testy.ZNastav(3.6, 1.8);
                Testy.BINNastav(40);
                Testy.wait.ms(500);

                Testy.BINNastav(56);
                Testy.wait.ms(500);

                Testy.BINNastav(1082);

                Testy.wait.ms(2000);

                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.CtiPrumer(out napeti_U_Z, 100, 1000);
                Testy.frm.Uloz_do_table(test, napeti_U_Z.ToString(), 3);
                napeti_U_Z = KalibraceU(1.8, napeti_U_Z, 2);
                Testy.ZNastav(3.6, napeti_U_Z);
                Testy.wait.ms(300);
                Testy.CekejNaInterval(test, out Amplituda, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(test, Amplituda.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP21_RZ1_18_MAX", Amplituda.ToString(), 3);

                test = "U_TP22_RZ1_18_MIN";
                Testy.frm.Blikej_gridem(test);
                
                Testy.MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.Vypnuto, MUX3.UCC, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3, 
                                MUX7.Vypnuto);
                Testy.DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                Testy.wait.ms(500);

                // CekejNaIntervalPrumerMin with 3000 here, where the RZ2 sequences use
                // CekejNaInterval with 2000.
                Testy.CekejNaIntervalPrumerMin(test, out Amplituda2, 3, 100, 3000, 300);
                Testy.frm.Uloz_do_table(test, Amplituda2.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP22_RZ1_18_MAX", Amplituda2.ToString(), 3);


                test = "I_VST_RZ1_18"; 
                Testy.frm.Blikej_gridem(test);

                Testy.MNastav(MERVST.I_vstup, 0);
                Testy.CtiPrumer(out Amplituda3, 100, 300);
                Testy.frm.Uloz_do_table("I_VST_RZ1_18", Amplituda3.ToString(), 3);


                // With the 1000 divisor, the example A = 3, A2 = 2, A3 = 0.001 gives 4 / 1000 =
                // 0.004, divided by 0.003 is 1.3333, times 100 is 133.33.
                Amplituda = (100 * ((Amplituda2 * Amplituda2 / 1000) / (Amplituda * Amplituda3)));
                Testy.frm.Uloz_do_table("N_RZ1_18", Amplituda.ToString(), 3);

                vybij_kapacitor();
            }

            
            /// <summary>
            /// Starts from Vyp_nap, routes UCC to MUX3 with DMUX value 3, drives only the second
            /// source at 3.6 with BIN 2048 alone, and records one reading as TP13 MIN and MAX.
            /// </summary>
            static void U_TP13()
            {
                string test = "U_TP13_MIN";
                double Amplituda = 0.0;

                Vyp_nap();
                Testy.MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.Vypnuto, MUX3.UCC, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3, 
                                MUX7.Vypnuto);
                Testy.DMUXNastav(0, 0, 0,
                                 3, 0, 0, 0, 0);
                Testy.MNastav(MERVST.U_osc_rez, 0);

                Testy.ZNastav(0, 3.6);
                Testy.BINNastav(2048);
                Testy.wait.ms(500);

                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.CekejNaInterval(test, out Amplituda, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(test, Amplituda.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP13_MAX", Amplituda.ToString(), 3);
                vybij_kapacitor();

            }

            /// <summary>
            /// Takes an MCti reading with DMUX value 6, then sets the fourth DMUX argument to 1 and
            /// records the TP22_Z14 reading. No ZNastav call appears in this sequence.
            /// </summary>
            static void U_TP22_Z14()
            {
                string test = "U_TP22_Z14_MIN";
                double Amplituda = 0.0;
                double Proud = 0.0; 

                Vyp_nap(); 
                Testy.MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.Vypnuto, MUX3.UCC, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3, 
                                MUX7.Vypnuto); 
                Testy.DMUXNastav(0, 0, 0,
                                 6, 0, 0, 0, 0);

                Testy.MNastav(MERVST.U_osc_rez, 0); 

                // BIN 4 first, then 132 (4 with 128 added) after 100 ms.
                Testy.BINNastav(4);
                Testy.wait.ms(100); 

                Testy.BINNastav(132); 
                Testy.wait.ms(500);

                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.MCti(out Proud); 


                Testy.DMUXNastav(0, 0, 0,
                                 1, 0, 0, 0, 0);
                Testy.wait.ms(500);

                
                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.CekejNaInterval(test, out Amplituda, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(test, Amplituda.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP22_Z14_MAX", Amplituda.ToString(), 3);
                vybij_kapacitor();

            }

            /// <summary>
            /// Like U_TP13 but with MUX0 and MUX1 on ICC1 and ICC2 and DMUX value 4. The SCR_ODMER
            /// coil is set after BIN 2048 has had 100 ms to settle.
            /// </summary>
            static void U_VREF()
            {
                string test = "U_VREF_MIN";
                double Amplituda = 0.0;

                Vyp_nap(); 
                Testy.MUXNastav(MUX0.ICC1, MUX1.ICC2, MUX2.Vypnuto, MUX3.UCC, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.ICC2ICC3, 
                                MUX7.Vypnuto);
                Testy.DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0); 

                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.ZNastav(0, 3.6);

                Testy.BINNastav(2048);
                Testy.wait.ms(100); 
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.SCR_ODMER, true, 5);
                Testy.wait.ms(100);

                Testy.MNastav(MERVST.U_osc_rez, 0); 
                Testy.CekejNaInterval(test, out Amplituda, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(test, Amplituda.ToString(), 3);
                Testy.frm.Uloz_do_table("U_VREF_MAX", Amplituda.ToString(), 3); 

                vybij_kapacitor();
            } 



            /// <summary>
            /// Measures how far the module's pocitadlo1 register advances while BIN is held at 2352
            /// for 4.9 s. It powers up as U_TP21_ON does, waits for the NAMUR status read to come
            /// back empty, and reads the counter. It then pulses BIN, waits for the status again
            /// and reads the counter a second time. Example: 1200 then 1250 stores 50 as both
            /// COM_VF MIN and MAX.
            /// </summary>
            static void COM_VF()
            {
                string test = "COM_VF_MIN";
                string status = string.Empty;
                long CASPF;
                long PrPoc_1;
                long PrPoc_2; 


                Vyp_nap();
                Testy.MUXNastav(MUX0.ICC1, MUX1.ICC2, MUX2.Vypnuto, MUX3.Vypnuto, MUX4.U4V, MUX5.Vypnuto, MUX6.ICC2ICC3, 
                                MUX7.Vypnuto);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0); 
                Testy.ZNastav(3.6, 3.6); 

                Testy.MNastav(MERVST.U_osc_rez, 0);
                Testy.BINNastav(32); 
                Testy.wait.ms(400); 
                Testy.BINNastav(48);
                Testy.wait.ms(400); 
                Testy.BINNastav(2096);
                Testy.wait.ms(1000);

                // SCR_ODMER is set before the first status wait and set again after the BIN pulse.
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.SCR_ODMER, true, 5); 

                // Polls up to 10 times, 1 s apart. The loop ends as soon as
                // ReadStatusOkamzityNAMUR returns an empty string or frm.StopTest is set. A stop
                // before the first read leaves status empty, so the sequence goes on.
                for (int i = 10; i > 0; i--)
                {
                    if (frm.StopTest == true)
                        break;
                    // Reads the status_okam register, passing STATUS_NAMUR.VYPNUTO; an empty
                    // return ends the wait.
                    status = MODBUS.Modbus.ReadStatusOkamzityNAMUR(usbC0, AdrModul, regMSP.status_okam, MODBUS.STATUS_NAMUR.VYPNUTO, 5);
                    if (string.IsNullOrEmpty(status) == true || frm.StopTest == true)
                        break;
                    MonitorPrint("\r\n====================\r\nČekám na status " + i.ToString() + " sec");

                    wait.ms(1000); 
                }
                
                // A non-empty status here means no read came back empty before the loop ended. The
                // fixture is discharged before the status text is thrown as the exception message.
                if (string.IsNullOrEmpty(status) == false)
                {
                    vybij_kapacitor();
                    throw new Exception(status);
                }

                // Reads two registers starting at pocitadlo1 into PrPoc_1 as a long.
                MODBUS.Modbus.CtiRegModbus(usbC0, out PrPoc_1, AdrModul, regMSP.pocitadlo1, 2, 5);
                // 2352 is 2096 with bit 256 added. Holding it for 4900 ms and then returning to
                // 2096 is the interval over which the counter change is taken.
                BINNastav(2352); 
                wait.ms(4900);
                BINNastav(2096);
                wait.ms(100);

                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.SCR_ODMER, true, 5); 

                // The second wait starts with the status left by the first loop. If a stop ends it
                // before any read, that earlier empty value lets the sequence reach the second
                // counter read.
                for (int i = 10; i > 0; i--)
                {
                    if (frm.StopTest == true)
                        break;
                    status = MODBUS.Modbus.ReadStatusOkamzityNAMUR(usbC0, AdrModul, regMSP.status_okam, MODBUS.STATUS_NAMUR.VYPNUTO, 5);
                    if (string.IsNullOrEmpty(status) == true || frm.StopTest == true)
                        break;
                    MonitorPrint("\r\n====================\r\nČekám na status " + i.ToString() + " sec");
                    wait.ms(1000); 
                }
                if (string.IsNullOrEmpty(status) == false)
                {
                    vybij_kapacitor();
                    throw new Exception(status);
                }
                   


                MODBUS.Modbus.CtiRegModbus(usbC0, out PrPoc_2, AdrModul, regMSP.pocitadlo1, 2, 5);

                // Counter change across the BIN pulse; these rows are written without the
                // precision argument that the other rows use.
                CASPF = PrPoc_2 - PrPoc_1;
                frm.Uloz_do_table(test, CASPF.ToString()); 
                frm.Uloz_do_table("COM_VF_MAX", CASPF.ToString()); 
                vybij_kapacitor();
            }
            
        }


        public static partial class miniElcor_d_NAMUR_lite 
        {

            private const int MspListIndex = 98; 



            /// <summary>
            /// Takes the grid's DataTable, picks the rows to run, opens the tester and the usbC0
            /// port, and runs the sequence for each parameter name in row order. Tester_Close sits
            /// in finally, so it also runs when a sequence throws.
            /// </summary>
            public static void Parametry() 
            {
                DataTable tabParametry = (DataTable)frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 run; otherwise
                    // the empty filter makes Select return every row.
                    DataRow[] drParametry = tabParametry.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With nothing selected, the method returns before the tester or port is
                    // opened.
                    if (drParametry == null || drParametry.Length.Equals(0))
                        return;

                    string test = "";

                    // The tester and usbC0 are opened once, and every sequence run in the loop
                    // shares that session.
                    Testy.Tester_Open("PPZ294", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    foreach (DataRow drPar in drParametry)
                    {
                        test = drPar["PARAMETR"].ToString();
                        // Empty names, and names for which Namereno returns text, are skipped. One
                        // sequence fills several rows, so once Namereno reports those rows, the
                        // later names of the same group do not run it again.
                        if (string.IsNullOrEmpty(test) || !string.IsNullOrEmpty(Namereno(test))) continue;
                        frm.Blikej_gridem(test);
                        // Each name maps to the sequence that fills it. Any name not listed falls
                        // to default and is skipped without a measurement.
                        switch (test)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Testy.Tester_identif();
                                continue;
                            case "VER_DPS":
                                Testy.VER_DPS();  
                                continue;
                            case "U_TP2_4_MIN":
                            case "U_TP2_4_MAX":
                            case "I_RZ_MIN":
                            case "I_RZ_MAX":
                            case "U_D2_MIN":
                            case "U_D2_MAX":
                                U_D2();
                                continue;
                            case "U_TP6_OFF_MIN":
                            case "U_TP6_OFF_MAX":
                            case "U_TP6_ON_MIN":
                            case "U_TP6_ON_MAX":
                            case "U_TP4_ON_MIN":
                            case "U_TP4_ON_MAX":
                            case "U_TP5_ON_MIN":
                            case "U_TP5_ON_MAX":
                            case "U_TP8_ON_MIN":
                            case "U_TP8_ON_MAX":
                                U_TP6_OFF();
                                continue;
                            case "U_TP8_33_MIN":
                            case "U_TP8_33_MAX":
                            case "I_VST_33_MIN":
                            case "I_VST_33_MAX":
                                U_TP8_33();
                                continue;
                            case "U_TP6_RZ2_18_MIN":
                            case "U_TP6_RZ2_18_MAX":
                            case "U_TP8_RZ2_18_MIN":
                            case "U_TP8_RZ2_18_MAX":
                            case "I_VST_RZ2_18":
                            case "N_RZ2_18":
                                U_TP6_RZ2_18();
                                continue;
                            case "U_TP6_RZ2_27_MIN":
                            case "U_TP6_RZ2_27_MAX":
                            case "U_TP8_RZ2_27_MIN":
                            case "U_TP8_RZ2_27_MAX":
                            case "I_VST_RZ2_27":
                            case "N_RZ2_27":
                                U_TP6_RZ2_27();
                                continue;
                            case "U_TP6_RZ1_18_MIN":
                            case "U_TP6_RZ1_18_MAX":
                            case "U_TP8_RZ1_18_MIN":
                            case "U_TP8_RZ1_18_MAX":
                            case "I_VST_RZ1_18":
                            case "N_RZ1_18":
                                U_TP6_RZ1_18();
                                continue;
                            case "U_TP8_Z34_MIN":
                            case "U_TP8_Z34_MAX":
                                U_TP8_Z34();
                                continue;


                            default:
                                continue;
                        }
                    }
                }
                finally
                {
                    Testy.Tester_Close();
                }

            }

            /// <summary>
            /// Powers the fixture down: both sources go to 0, BIN to 0 and every MUX and DMUX
            /// channel off, then a 500 ms pause passes before the caller sets its own routing.
            /// </summary>
            static void Vyp_nap()
            {
                ZNastav(0, 0);
                BINNastav(0);
                MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.Vypnuto, MUX3.Vypnuto, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.Vypnuto,
                                MUX7.Vypnuto); 
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nVyp/zap napájení");
                wait.ms(500);
            }

            /// <summary>
            /// Run at the end of each sequence. The sources go to 0, then BIN steps through 96 and
            /// 112 for 500 ms each while the routing is still in place, and only after that are
            /// DMUX, MUX and BIN cleared, in that order.
            /// </summary>
            static void vybij_kapacitor()
            {
                ZNastav(0, 0);
                BINNastav(96);
                wait.ms(500);
                BINNastav(112);
                wait.ms(500);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.Vypnuto, MUX3.Vypnuto, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.Vypnuto,
                                MUX7.Vypnuto); 
                BINNastav(0);

            }

            /// <summary>
            /// Records the TP2_4 voltage and the current with the same routing, then computes U_D2
            /// = U_TP2_4 − I_RZ × 270. Example: 2.0 and 0.002 give 2.0 − 0.54 = 1.46. Each value
            /// goes to both its MIN and its MAX row.
            /// </summary>
            static void U_D2()
            {
                string test = "U_D2_MIN";
                double U_TP2_4 = 0.0;
                double I_RZ = 0.0;
                double U_D2 = 0.0;
                Vyp_nap();
                MUXNastav(MUX0.Vypnuto, MUX1.Vypnuto, MUX2.UA, MUX3.UCC, MUX4.Vypnuto, MUX5.Vypnuto, MUX6.Vypnuto, MUX7.Vypnuto);
                DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0);

                // Only the second source is driven, at 2. BIN goes to 80, then to 2128 (80 with
                // 2048 added), before a 1.5 s settle.
                ZNastav(0, 2);
                BINNastav(80);
                wait.ms(400);
                BINNastav(2128);
                wait.ms(1500);

                test = "U_TP2_4_MIN";
                MNastav(MERVST.U_osc_rez, 0);
                CekejNaInterval(test, out U_TP2_4, 3, 100, 2000, 300);
                frm.Uloz_do_table("U_TP2_4_MIN", U_TP2_4.ToString(), 3);
                frm.Uloz_do_table("U_TP2_4_MAX", U_TP2_4.ToString(), 3);

                test = "I_RZ_MIN";
                // Only the meter mode changes to I_vstup, so both readings come from the same
                // routing and BIN state.
                MNastav(MERVST.I_vstup, 0);
                CekejNaInterval(test, out I_RZ, 3, 100, 2000, 300);
                frm.Uloz_do_table("I_RZ_MIN", I_RZ.ToString(), 3);
                frm.Uloz_do_table("I_RZ_MAX", I_RZ.ToString(), 3);

                U_D2 = U_TP2_4 - (I_RZ * 270);
                frm.Uloz_do_table("U_D2_MIN", U_D2.ToString(), 3);
                frm.Uloz_do_table("U_D2_MAX", U_D2.ToString(), 3);
                vybij_kapacitor();
            }
        }
    }
}
