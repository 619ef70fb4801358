/*
 * Measurement routines for a board test fixture, and the loop that runs them. Each routine follows
 * the same order. It sets the binary output word with BINNastav and the source with ZNastav,
 * routes signals with MUXNastav and DMUXNastav, and picks the meter input with MNastav. It then
 * waits, reads with an averaging or waiting helper, and stores the value through frm.Uloz_do_table
 * under one or more row keys, usually writing the same number into a _MIN and a _MAX row. Routines
 * share the fixture's switch state, so a routine that skips a setting keeps what the previous
 * routine left. Parametry walks the selected grid rows, opens the tester, checks for a battery
 * once through JeBaterka, calls a routine by parameter name and closes the tester in finally, even
 * when a step throws.
 */
using System;
using System.Data;
using System.Linq;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class d_omezovace_LP06MS
        {
            #region private static

            /// <summary>
            /// Stores one averaged reading under both IKL_MIN and IKL_MAX, so a single call fills
            /// both grid rows. Sampling starts only after the 100 ms pause that follows the last
            /// routing change.
            /// </summary>
            private static void IKL()
            {
                string uloz_do = "IKL_MIN";
                double IKL;

                BINNastav(0x0010); //snizeni BAT_SET proudu
                ZNastav(Jmereni.U_BAT, 0);

                MUXNastav(MUX0.ADU_MULTU, MUX1.ADU_MULTU, MUX2.DELIC_MULT_INA148_Q2_Q3_UBAT, MUX3.DELIC_MULT_INA148_RK2,
                    MUX4.INA148_UJ3, MUX5.ADU5v, MUX6.ADU5v, MUX7.ADU5v);
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);
                MNastav(MERVST.INA148_UJ12, 0);

                wait.ms(100);
                // Unlike the CekejNaIntervalPrumerMin calls elsewhere, this helper takes an extra
                // leading argument: 50 here, 0.5 in IKLUM.
                CekejNaIntervalPrumer(uloz_do, out IKL, 50, 3, 100, 5000, 300);

                frm.Uloz_do_table(uloz_do, IKL.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", IKL.ToString(), 3);
            }

            /// <summary>
            /// Calls Uspor_mod_DS2756 before any routing and sets no BIN word or source, so those
            /// keep whatever the previous routine left. MUX0 to MUX4 go to ADU_MULTU and all
            /// demultiplexer indices go to zero.
            /// </summary>
            private static void IKLUM()
            {
                string uloz_do = "IKLUM";
                double IKLUM;

                Uspor_mod_DS2756();

                wait.ms(100);
                MUXNastav(MUX0.ADU_MULTU, MUX1.ADU_MULTU, MUX2.ADU_MULTU, MUX3.ADU_MULTU, MUX4.ADU_MULTU, MUX5.ADU5v, MUX6.ADU5v, MUX7.ADU5v);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.INA148_UJ12, 0);
                CekejNaIntervalPrumer(uloz_do, out IKLUM, 0.5, 3, 100, 5000, 1000);

                frm.Uloz_do_table(uloz_do, IKLUM.ToString(), 3);
            }

            /// <summary>
            /// Measures four voltages in sequence under one BIN word, source and meter selection,
            /// all set at the start. Each later step only re-routes MUX/DMUX and waits 100 ms, and
            /// each result goes into its _MIN and _MAX rows. The local UJ10 is reused for all four
            /// readings, so after each step it holds the channel just measured.
            /// </summary>
            private static void UJ10_12_11_5()
            {
                string uloz_do = "UJ10_MIN";
                double UJ10;

                BINNastav(0x0400); //nastaveni BAT_SET proudu s vyhybkou
                ZNastav(Jmereni.U_BAT, 0);

                MUXNastav(MUX0.ADU_MULTU, MUX1.ADU_MULTU, MUX2.ADU_UJ10, MUX3.ADU_MULTU, MUX4.ADU_MULTU, MUX5.ADU_MULTU, MUX6.ADU_UBAT, MUX7.ADU_MULTU);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MNastav(MERVST.UJ10, 0);
                wait.ms(100);
                CekejNaIntervalPrumerMin(uloz_do, out UJ10, 3, 100, 3000, 300);

                frm.Uloz_do_table(uloz_do, UJ10.ToString(), 3);
                frm.Uloz_do_table("UJ10_MAX", UJ10.ToString(), 3);

                uloz_do = "UJ12_MIN";
                MUXNastav(MUX0.ADU_UJ12_Q3, MUX1.ADU_MULTU, MUX2.ADU_MULTU, MUX3.ADU_MULTU, MUX4.ADU_MULTU, MUX5.ADU_MULTU, MUX6.ADU_UBAT, MUX7.ADU_MULTU);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                CekejNaIntervalPrumerMin(uloz_do, out UJ10, 3, 100, 3000, 300);

                frm.Uloz_do_table(uloz_do, UJ10.ToString(), 3);
                frm.Uloz_do_table("UJ12_MAX", UJ10.ToString(), 3);

                uloz_do = "UJ11_MIN";
                MUXNastav(MUX0.ADU_MULTU, MUX1.ADU_UJ11_Q2, MUX2.ADU_MULTU, MUX3.ADU_MULTU, MUX4.ADU_MULTU, MUX5.ADU_MULTU, MUX6.ADU_UBAT, MUX7.ADU_MULTU);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                CekejNaIntervalPrumerMin(uloz_do, out UJ10, 3, 100, 3000, 300);

                frm.Uloz_do_table(uloz_do, UJ10.ToString(), 3);
                frm.Uloz_do_table("UJ11_MAX", UJ10.ToString(), 3);

                uloz_do = "UJ5_MIN";
                // MUX1 stays on ADU_UJ11_Q2 from the previous step; only demultiplexer index 1
                // moves from 1 to 2 to select UJ5.
                DMUXNastav(0, 2, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                CekejNaIntervalPrumerMin(uloz_do, out UJ10, 3, 100, 3000, 300);

                frm.Uloz_do_table(uloz_do, UJ10.ToString(), 3);
                frm.Uloz_do_table("UJ5_MAX", UJ10.ToString(), 3);
            }

            /// <summary>
            /// Uses CekejNaHodnotu rather than an interval-average helper and stores one row only,
            /// UJ10-23. BIN 0x0401 differs from the 0x0400 used for UJ10 only in bit 0, and the
            /// meter is selected with range argument 7.
            /// </summary>
            private static void UJ10_23()
            {
                string uloz_do = "UJ10-23";
                double UJ10_23;

                BINNastav(0x0401); //snizeni BAT_SET proudu s vyhybkou
                ZNastav(Jmereni.U_BAT, 0);

                MUXNastav(MUX0.ADU_MULTU, MUX1.ADU_MULTU, MUX2.ADU_UJ10_UJ23_VYHYBKA, MUX3.ADU_UJ23, MUX4.ADU_MULTU, MUX5.ADU_MULTU, MUX6.ADU_MULTU, MUX7.ADU_MULTU);
                DMUXNastav(0, 0, 1, 1, 0, 0, 0, 0);
                MNastav(MERVST.INA148_UJ23, 7);
                wait.ms(100);
                CekejNaHodnotu(uloz_do, out UJ10_23, 3, 100, 3000, 300);

                frm.Uloz_do_table(uloz_do, UJ10_23.ToString(), 3);
            }

            /// <summary>
            /// Derives R1 as the ratio of two averaged readings taken with the same routing under
            /// two meter selections. Example: readings 0.35 and 0.05 give R1 = 7. A second reading
            /// of 0 makes the double division yield infinity, or NaN if both are 0, and that is
            /// stored as text without an exception. BIN is cleared to 0x0000 before storing.
            /// </summary>
            private static void R1()
            {
                string uloz_do = "R1_MIN";
                double UR1_7mA;
                double UR1_100mA;

                ZNastav(Jmereni.U_BAT, 0);
                MUXNastav(MUX0.ADU_MULTU, MUX1.ADU_UJ9_R1, MUX2.ADU_UJ10_UJ23_VYHYBKA, MUX3.ADU_MULTU, MUX4.ADU_MULTU, MUX5.ADU_MULTU, MUX6.ADU_MULTU, MUX7.ADU_MULTU);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.INA148_UJ9_R1, 1);
                BINNastav(0x0401); //vyhybka na jumpu 1
                wait.ms(200);
                // The first reading uses INA148_UJ9_R1 on range 1; a 200 ms wait precedes each
                // read after a switch change.
                CtiPrumer(out UR1_7mA, 100, 300);

                // Only the meter selection changes for the second reading; the routing and BIN
                // 0x0401 stay as set.
                MNastav(MERVST.INA148_UJ12, 0);
                wait.ms(200);
                CtiPrumer(out UR1_100mA, 100, 300);

                double R1 = UR1_7mA / UR1_100mA;
                BINNastav(0x0000);
                frm.Uloz_do_table(uloz_do, R1.ToString(), 3);
                frm.Uloz_do_table("R1_MAX", R1.ToString(), 3);
            }

            /// <summary>
            /// Same two-reading ratio as R1, but routed through ADU_R47_UJ20 and ADU_UJ14 with
            /// INA148_UJ14 for the first reading. The locals keep the R1 names, and the result goes
            /// to R47_MIN and R47_MAX.
            /// </summary>
            private static void R47()
            {
                string uloz_do = "R47_MIN";
                double UR1_7mA;
                double UR1_100mA;

                ZNastav(Jmereni.U_BAT, 0);
                MUXNastav(MUX0.ADU_MULTU, MUX1.ADU_R47_UJ20, MUX2.ADU_MULTU, MUX3.ADU_UJ14, MUX4.ADU_MULTU, MUX5.ADU_MULTU, MUX6.ADU_MULTU, MUX7.ADU_MULTU);
                DMUXNastav(0, 2, 0, 1, 0, 0, 0, 0);
                MNastav(MERVST.INA148_UJ14, 1);
                BINNastav(0x0401); //vyhybka na jumpu 1
                wait.ms(200);
                CtiPrumer(out UR1_7mA, 100, 300);

                MNastav(MERVST.INA148_UJ12, 0);
                wait.ms(200);
                CtiPrumer(out UR1_100mA, 100, 300);

                double R47 = UR1_7mA / UR1_100mA;
                BINNastav(0x0000);
                frm.Uloz_do_table(uloz_do, R47.ToString(), 3);
                frm.Uloz_do_table("R47_MAX", R47.ToString(), 3);
            }

            /// <summary>
            /// First takes one meter reading with BIN 0x0402 and feeds it to KalibraceU to reset
            /// the source. It then measures four values that differ only in the BIN word. The
            /// calibration has to come before these readings because they all run on the corrected
            /// source setting.
            /// </summary>
            private static void IZKRAT_Q1_Q2_Q3()
            {
                string uloz_do = "IZKRAT_MIN";
                double INA148;

                BINNastav(0x0402);
                ZNastav(Jmereni.U_BAT, 0);

                MUXNastav(MUX0.ADU_UJ6_UJ19, MUX1.ADU_MULTU, MUX2.ADU_MULTU, MUX3.ADU_MULTU, MUX4.ADU_MULTU, MUX5.ADU_MULTU, MUX6.ADU_UBAT, MUX7.ADU_MULTU);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.INA148_IZKRAT, 0);
                wait.ms(300);
                MCti(out INA148);

                //kalibrace podle reference z pripravku
                ZNastav(KalibraceU(Jmereni.U_BAT, INA148, 1), 0);
                // After calibration every multiplexer goes to ADU_MULTU and the meter to
                // INA148_UJ12, and this routing holds for all four readings below.
                MUXNastav(MUX0.ADU_MULTU, MUX1.ADU_MULTU, MUX2.ADU_MULTU, MUX3.ADU_MULTU, MUX4.ADU_MULTU, MUX5.ADU_MULTU, MUX6.ADU_MULTU, MUX7.ADU_MULTU);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.INA148_UJ12, 0);

                wait.ms(200);
                CekejNaIntervalPrumerMin(uloz_do, out INA148, 3, 100, 3000, 300);

                frm.Uloz_do_table(uloz_do, INA148.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_MAX", INA148.ToString(), 3);

                uloz_do = "IZKRAT_Q1_MIN";
                // 0x04C2 is 0x0402 plus bits 0x80 and 0x40. The following words, 0x04A2 (adds 0x80
                // and 0x20) and 0x0462 (adds 0x40 and 0x20), each leave a different one of bits
                // 0x20, 0x40 and 0x80 clear.
                BINNastav(0x04C2);
                wait.ms(200);
                CekejNaIntervalPrumerMin(uloz_do, out INA148, 3, 100, 3000, 300);
                frm.Uloz_do_table(uloz_do, INA148.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_Q1_MAX", INA148.ToString(), 3);

                uloz_do = "IZKRAT_Q2_MIN";
                BINNastav(0x04A2);
                wait.ms(200);
                CekejNaIntervalPrumerMin(uloz_do, out INA148, 3, 100, 3000, 300);
                frm.Uloz_do_table(uloz_do, INA148.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_Q2_MAX", INA148.ToString(), 3);

                uloz_do = "IZKRAT_Q3_MIN";
                BINNastav(0x0462);
                wait.ms(200);
                CekejNaIntervalPrumerMin(uloz_do, out INA148, 3, 100, 3000, 300);
                frm.Uloz_do_table(uloz_do, INA148.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_Q3_MAX", INA148.ToString(), 3);
            }

            /// <summary>
            /// Measures five voltages, each stored as a _MIN/_MAX pair. UJ6 runs with BIN 0x0110.
            /// The other four run with 0x0400, which is set once before UJ20 and kept through UJ19.
            /// </summary>
            private static void UJ6_19()
            {
                string uloz_do = "UJ6_MIN";
                double UJ;

                BINNastav(0x0110);
                ZNastav(Jmereni.U_BAT, 0);

                MUXNastav(MUX0.ADU_UJ6_UJ19, MUX1.ADU_MULTU, MUX2.DELIC_MULT_INA148_Q2_Q3_UBAT, MUX3.DELIC_MULT_INA148_RK2,
                    MUX4.INA148_UJ3, MUX5.ADU5v, MUX6.ADU_UBAT, MUX7.ADU5v);
                DMUXNastav(3, 0, 7, 7, 0, 0, 0, 0);
                MNastav(MERVST.INA148_UJ3, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(uloz_do, out UJ, 3, 100, 3000, 300);
                frm.Uloz_do_table(uloz_do, UJ.ToString(), 3);
                frm.Uloz_do_table("UJ6_MAX", UJ.ToString(), 3);

                uloz_do = "UJ20_MIN";
                BINNastav(0x0400);
                MUXNastav(MUX0.ADU_MULTU, MUX1.ADU_UJ20_VYHYBKA, MUX2.DELIC_MULT_INA148_Q2_Q3_UBAT, MUX3.DELIC_MULT_INA148_RK2,
                    MUX4.INA148_UJ3, MUX5.ADU5v, MUX6.ADU_UBAT, MUX7.ADU5v);
                DMUXNastav(0, 5, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(uloz_do, out UJ, 3, 100, 3000, 300);
                frm.Uloz_do_table(uloz_do, UJ.ToString(), 3);
                frm.Uloz_do_table("UJ20_MAX", UJ.ToString(), 3);

                uloz_do = "UJ14_MIN";
                // UJ20, UJ14 and UJ18 share the same multiplexer routing and differ only in
                // demultiplexer index 1 (5, 6, 7).
                DMUXNastav(0, 6, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(uloz_do, out UJ, 3, 100, 3000, 300);
                frm.Uloz_do_table(uloz_do, UJ.ToString(), 3);
                frm.Uloz_do_table("UJ14_MAX", UJ.ToString(), 3);

                uloz_do = "UJ18_MIN";
                DMUXNastav(0, 7, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(uloz_do, out UJ, 3, 100, 3000, 300);
                frm.Uloz_do_table(uloz_do, UJ.ToString(), 3);
                frm.Uloz_do_table("UJ18_MAX", UJ.ToString(), 3);

                uloz_do = "UJ19_MIN";
                // MUX0 returns to ADU_UJ6_UJ19 and MUX1 to ADU_MULTU; UJ19 uses demultiplexer
                // index 0 value 4 where UJ6 used 3.
                MUXNastav(MUX0.ADU_UJ6_UJ19, MUX1.ADU_MULTU, MUX2.DELIC_MULT_INA148_Q2_Q3_UBAT, MUX3.DELIC_MULT_INA148_RK2,
                    MUX4.INA148_UJ3, MUX5.ADU5v, MUX6.ADU_UBAT, MUX7.ADU5v);
                DMUXNastav(4, 0, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(uloz_do, out UJ, 3, 100, 3000, 300);
                frm.Uloz_do_table(uloz_do, UJ.ToString(), 3);
                frm.Uloz_do_table("UJ19_MAX", UJ.ToString(), 3);
            }

            /// <summary>
            /// Calibrates the battery-voltage source against a meter reading, then reads voltage
            /// and current back from the DS2756 through SProved. It stores the chip voltage, and
            /// the difference between the meter current and the chip current. The reply array must
            /// have at least ten entries because indices 8 and 9 are read; a shorter reply throws
            /// IndexOutOfRangeException.
            /// </summary>
            private static void UBAT_IZ1W10()
            {
                string uloz_do = "UBAT_MIN";
                double Ubat;
                double I_1W_10;

                //cteni napeti UBAT pri proudu = 0
                ZNastav(Jmereni.U_BAT, Jmereni.U_BAT_RAW);
                MNastav(MERVST.UBAT, 0);
                MUXNastav(MUX0.ADU_MULTU, MUX1.ADU_UJ20_VYHYBKA, MUX2.DELIC_MULT_INA148_Q2_Q3_UBAT, MUX3.DELIC_MULT_INA148_RK2,
                    MUX4.INA148_UJ3, MUX5.ADU5v, MUX6.ADU_UBAT, MUX7.ADU5v);
                DMUXNastav(0, 4, 7, 7, 0, 0, 0, 0);
                BINNastav(0x0400);
                // A 1000 ms wait, the longest in this file, precedes the reading that feeds the
                // calibration.
                wait.ms(1000);
                MCti(out Ubat);

                //kalibrace ZNastav
                ZNastav(KalibraceU(Jmereni.U_BAT, Ubat, 1), Jmereni.U_BAT_RAW);

                //cteni UBAT DS2756
                MUXNastav(MUX0.ADU_UJ6_UJ19, MUX1.ADU_MULTU, MUX2.DELIC_MULT_INA148_Q2_Q3_UBAT, MUX3.DELIC_MULT_INA148_RK2,
                    MUX4.INA148_UJ3, MUX5.ADU5v, MUX6.ADU_UBAT, MUX7.ADU5v);
                // The routing here matches UJ19 in UJ6_19 (demultiplexer index 0 value 4).
                DMUXNastav(4, 0, 7, 7, 0, 0, 0, 0);
                wait.ms(200);

                ushort[] zebricek = new ushort[0x04] { 0x0003, 0x031a, 0xcc69, 0x0000 }; //$31a = 794
                ushort[] _rx;
                SProved(zebricek, out _rx);
                // Ubat is overwritten, so UBAT_MIN and UBAT_MAX store the chip-decoded voltage,
                // not the meter reading used for calibration.
                Ubat = Volts_decodeDS2756(_rx[0x08]);

                frm.Uloz_do_table(uloz_do, Ubat.ToString(), 3);
                frm.Uloz_do_table("UBAT_MAX", Ubat.ToString(), 3);

                //nastaveni jumperu pro ctení impulsu
                uloz_do = "IZ1W10_ETAL";
                MUXNastav(MUX0.ADU_MULTU, MUX1.ADU_MULTU, MUX2.DELIC_MULT_INA148_Q2_Q3_UBAT, MUX3.DELIC_MULT_INA148_RK2,
                    MUX4.INA148_UJ3, MUX5.ADU_MULTU, MUX6.ADU_UBAT, MUX7.INA148_J4);
                DMUXNastav(0, 0, 7, 7, 0, 0, 1, 0);
                MNastav(MERVST.J4_INA148, 0);
                wait.ms(200);
                // The meter reading is stored raw as IZ1W10_ETAL, then kept in I_1W_10 as the
                // reference for the MIN/MAX difference.
                MCti(out I_1W_10);

                frm.Uloz_do_table(uloz_do, I_1W_10.ToString(), 3);

                uloz_do = "IZ1W10_MIN";
                wait.ms(300);

                // The same request words are sent again, so the current below comes from a fresh
                // reply rather than the one used for voltage.
                zebricek = new ushort[] { 0x0003, 0x031a, 0xcc69, 0x0000 };

                SProved(zebricek, out _rx);

                // Entry 9 of the reply is decoded as a current using R_1Wire (0.1).
                double I_1W_10_PLC = Curr_decodeDS2756(_rx[0x09], R_1Wire);

                // The stored value is meter minus chip. Example: meter 0.012 and chip 0.010 give
                // 0.002. A negative result means the chip reported more than the meter.
                I_1W_10 = I_1W_10 - I_1W_10_PLC;


                frm.Uloz_do_table(uloz_do, I_1W_10.ToString(), 3);
                frm.Uloz_do_table("IZ1W10_MAX", I_1W_10.ToString(), 3);
            }

            /// <summary>
            /// Measures two voltages with the source fixed at 1.9 and the meter on UBAT. The second
            /// step keeps the multiplexer routing and changes only the demultiplexer indices and
            /// the BIN word (0x0201 to 0x0011). Both reads pass 5000 and 1000 where most routines
            /// here pass 3000 and 300.
            /// </summary>
            private static void UD5_6()
            {
                string uloz_do = "UD5_MIN";
                double UD5_6;

                ZNastav(1.9, 0); //120mA na 1 ohmu
                MNastav(MERVST.UBAT, 0);

                MUXNastav(MUX0.ADU_UJ6_UJ19, MUX1.ADU_MULTU, MUX2.ADU_MULTU, MUX3.ADU_D5, MUX4.ADU_MULTU, MUX5.ADU_MULTU, MUX6.ADU_MULTU, MUX7.ADU_MULTU);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0x0201);
                wait.ms(100);
                CekejNaIntervalPrumerMin(uloz_do, out UD5_6, 3, 100, 5000, 1000);

                frm.Uloz_do_table(uloz_do, UD5_6.ToString(), 3);
                frm.Uloz_do_table("UD5_MAX", UD5_6.ToString(), 3);

                uloz_do = "UD6_MIN";
                DMUXNastav(5, 4, 0, 0, 0, 0, 0, 0);
                BINNastav(0x0011);
                wait.ms(100);
                CekejNaIntervalPrumerMin(uloz_do, out UD5_6, 3, 100, 5000, 1000);

                frm.Uloz_do_table(uloz_do, UD5_6.ToString(), 3);
                frm.Uloz_do_table("UD6_MAX", UD5_6.ToString(), 3);
            }

            /// <summary>
            /// Reads the battery voltage from the DS2756 alone, with no meter reading, after
            /// clearing BIN. Parametry calls it only when a battery is detected.
            /// </summary>
            private static void UBAT_B()
            {
                string uloz_do = "UBAT_B_MIN";
                double Ubat;

                BINNastav(0x0000); //nulovani binarniho
                MUXNastav(MUX0.ADU_MULTU, MUX1.ADU_MULTU, MUX2.DELIC_MULT_INA148_Q2_Q3_UBAT, MUX3.DELIC_MULT_INA148_RK2,
                    MUX4.INA148_UJ3, MUX5.ADU_MULTU, MUX6.ADU_MULTU, MUX7.ADU_MULTU);
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                ushort[] zebricek = new ushort[0x04] { 0x0003, 0x031a, 0xcc69, 0x0000 };
                ushort[] _rx;
                SProved(zebricek, out _rx);
                Ubat = Volts_decodeDS2756(_rx[0x08]);

                frm.Uloz_do_table(uloz_do, Ubat.ToString(), 3);
                frm.Uloz_do_table("UBAT_B_MAX", Ubat.ToString(), 3);
            }

            /// <summary>
            /// UGB1 and UGB2 share every setting except demultiplexer index 0 (5 here, 7 in UGB2).
            /// Each stores one averaged reading into its _MIN and _MAX rows.
            /// </summary>
            private static void UGB1()
            {
                string uloz_do = "UGB1_MIN";
                double UR2_q1;

                BINNastav(0x0000);
                MUXNastav(MUX0.ADU_UJ6_UJ19, MUX1.ADU_MULTU, MUX2.DELIC_MULT_INA148_Q2_Q3_UBAT, MUX3.DELIC_MULT_INA148_RK2,
                    MUX4.INA148_UJ3, MUX5.ADU5v, MUX6.ADU_UBAT, MUX7.ADU5v);
                DMUXNastav(5, 0, 7, 7, 0, 0, 0, 0);
                MNastav(MERVST.INA148_UJ3, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(uloz_do, out UR2_q1, 3, 100, 3000, 300);

                frm.Uloz_do_table(uloz_do, UR2_q1.ToString(), 3);
                frm.Uloz_do_table("UGB1_MAX", UR2_q1.ToString(), 3);
            }

            /// <summary>
            /// Counterpart of UGB1, with demultiplexer index 0 set to 7.
            /// </summary>
            private static void UGB2()
            {
                string uloz_do = "UGB2_MIN";
                double UR2_q2;

                BINNastav(0x0000);
                MUXNastav(MUX0.ADU_UJ6_UJ19, MUX1.ADU_MULTU, MUX2.DELIC_MULT_INA148_Q2_Q3_UBAT, MUX3.DELIC_MULT_INA148_RK2,
                    MUX4.INA148_UJ3, MUX5.ADU5v, MUX6.ADU_UBAT, MUX7.ADU5v);
                DMUXNastav(7, 0, 7, 7, 0, 0, 0, 0);
                MNastav(MERVST.INA148_UJ3, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(uloz_do, out UR2_q2, 3, 100, 3000, 300);

                frm.Uloz_do_table(uloz_do, UR2_q2.ToString(), 3);
                frm.Uloz_do_table("UGB2_MAX", UR2_q2.ToString(), 3);
            }

            /// <summary>
            /// Averages one reading routed through ADU_UIZ600_RK10 and divides it by 4.7 before
            /// storing; for example, 2.35 becomes 0.5. BIN 0x0001 sets only bit 0.
            /// </summary>
            private static void IZ600()
            {
                string uloz_do = "IZ600_MIN";
                double UK9;

                BINNastav(0x0001);
                MUXNastav(MUX0.ADU_UJ6_UJ19, MUX1.ADU_UIZ600_RK10, MUX2.ADU_MULTU, MUX3.ADU_MULTU, MUX4.ADU_MULTU, MUX5.ADU_MULTU, MUX6.ADU_MULTU, MUX7.ADU_MULTU);
                DMUXNastav(6, 3, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.INA148_UJ3, 0);
                wait.ms(200);
                CtiPrumer(out UK9, 100, 300);

                UK9 /= 4.7;

                frm.Uloz_do_table(uloz_do, UK9.ToString(), 3);
                frm.Uloz_do_table("IZ600_MAX", UK9.ToString(), 3);

            }

            /// <summary>
            /// Sets BIN 0x0001 but makes no MNastav call, so the meter keeps the selection left by
            /// the previous routine. UGB2Z differs only in demultiplexer index 0 (7 instead of 5).
            /// </summary>
            private static void UGB1Z()
            {
                string uloz_do = "UGB1Z_MIN";
                double UGBZ;

                BINNastav(0x0001);
                MUXNastav(MUX0.ADU_UJ6_UJ19, MUX1.ADU_MULTU, MUX2.ADU_MULTU, MUX3.ADU_MULTU, MUX4.ADU_MULTU, MUX5.ADU_MULTU, MUX6.ADU_UBAT, MUX7.ADU5v);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(uloz_do, out UGBZ, 3, 100, 3000, 300);

                frm.Uloz_do_table(uloz_do, UGBZ.ToString(), 3);
                frm.Uloz_do_table("UGB1Z_MAX", UGBZ.ToString(), 3);
            }

            /// <summary>
            /// Counterpart of UGB1Z, with demultiplexer index 0 set to 7.
            /// </summary>
            private static void UGB2Z()
            {
                string uloz_do = "UGB2Z_MIN";
                double UGB2Z;

                BINNastav(0x0001);
                MUXNastav(MUX0.ADU_UJ6_UJ19, MUX1.ADU_MULTU, MUX2.ADU_MULTU, MUX3.ADU_MULTU, MUX4.ADU_MULTU, MUX5.ADU_MULTU, MUX6.ADU_UBAT, MUX7.ADU5v);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);

                wait.ms(200);
                CekejNaIntervalPrumerMin(uloz_do, out UGB2Z, 3, 100, 3000, 300);

                frm.Uloz_do_table(uloz_do, UGB2Z.ToString(), 3);
                frm.Uloz_do_table("UGB2Z_MAX", UGB2Z.ToString(), 3);
            }

            #endregion private static



        }

        public static partial class d_omezovace_LP06S
        {
            #region private static

            /// <summary>
            /// Set once per Parametry run from JeBaterka, and read by every guarded dispatch case
            /// to allow or refuse a measurement.
            /// </summary>
            private static bool test_s_baterkou;

            #region private const

            private const double R_1Wire = 0.1; //0.1 ohmu - 1Wire + rezerva pro kabely a kontakt na desce LP06Q a T507
            // Source voltages (battery / off) and meter ranges
            private const double Zdroj_Norm = 3.7, Zdroj_Off = 0;
            private const ushort Rozsah_0 = 0, Rozsah_1 = 1;
            #endregion private const

            /// <summary>
            /// Runs every selected parameter row once. When the TESTUJ grid column is visible, rows
            /// with TESTUJ = 1 are chosen; otherwise the empty filter selects all rows. Empty names
            /// and rows that Namereno already reports as measured are skipped. Because the routines
            /// write whole _MIN/_MAX groups, later rows of a group measured earlier in the run are
            /// skipped when Namereno reflects those writes.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;

                try
                {
                    DataRow[] zebricek = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // An empty selection returns inside try, so the finally block still calls
                    // Tester_Close even though Tester_Open has not run.
                    if (zebricek == null || zebricek.Length.Equals(0)) return;

                    Tester_Open("PPZ277", 10);
                    // Battery presence is checked once, before NulujTester and the loop, and is
                    // not rechecked between parameters.
                    test_s_baterkou = JeBaterka();
                    NulujTester(0x00);

                    foreach (DataRow dr in zebricek)
                    {
                        // ToString on a DBNull cell yields an empty string, which the following
                        // check skips.
                        string parametr = dr["PARAMETR"].ToString();

                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr)))
                        {
                            continue;
                        }
                        frm.Blikej_gridem(parametr);

                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "DatCasInic":
                            case "BAT_TYP":
                                DatCasInic();
                                break;
                            case "IKL_MIN":
                            case "IKL_MAX":
                                // Cases before UBAT_B need no battery and throw if one is
                                // detected; cases from UBAT_B on need a battery. The exception
                                // leaves the loop, so the remaining rows are not measured, and
                                // Tester_Close still runs in finally.
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                IKL();
                                break;
                            case "IKLUM":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                IKLUM();
                                break;
                            case "UJ10_MIN":
                            case "UJ10_MAX":
                            case "UJ12_MIN":
                            case "UJ12_MAX":
                            case "UJ11_MIN":
                            case "UJ11_MAX":
                            case "UJ5_MIN":
                            case "UJ5_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ10_12_11_5();
                                break;
                            case "UJ10-23":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ10_23();
                                break;
                            case "R1_MIN":
                            case "R1_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                R1();
                                break;
                            case "R47_MIN":
                            case "R47_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                R47();
                                break;
                            case "IZKRAT_MIN":
                            case "IZKRAT_MAX":
                            case "IZKRAT_Q1_MIN":
                            case "IZKRAT_Q1_MAX":
                            case "IZKRAT_Q2_MIN":
                            case "IZKRAT_Q2_MAX":
                            case "IZKRAT_Q3_MIN":
                            case "IZKRAT_Q3_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                IZKRAT_Q1_Q2_Q3();
                                break;
                            case "UJ6_MIN":
                            case "UJ6_MAX":
                            case "UJ20_MIN":
                            case "UJ20_MAX":
                            case "UJ14_MIN":
                            case "UJ14_MAX":
                            case "UJ18_MIN":
                            case "UJ18_MAX":
                            case "UJ19_MIN":
                            case "UJ19_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ6_19();
                                break;
                            case "UBAT_MIN":
                            case "UBAT_MAX":
                            case "IZ1W10_ETAL":
                            case "IZ1W10_MIN":
                            case "IZ1W10_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UBAT_IZ1W10();
                                break;
                            case "UD5_MIN":
                            case "UD5_MAX":
                            case "UD6_MIN":
                            case "UD6_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UD5_6();
                                break;
                            case "UBAT_B_MIN":
                            case "UBAT_B_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UBAT_B();
                                break;
                            case "UGB1_MIN":
                            case "UGB1_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB1();
                                break;
                            case "UGB2_MIN":
                            case "UGB2_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB2();
                                break;
                            case "IZ600_MIN":
                            case "IZ600_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                IZ600();
                                break;
                            case "UGB1Z_MIN":
                            case "UGB1Z_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB1Z();
                                break;
                            case "UGB2Z_MIN":
                            case "UGB2Z_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB2Z();
                                break;
                            // Unknown parameter names are ignored without error.
                            default:
                                break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }

            /// <summary>
            /// Reads UBAT through the meter and classifies it. Below -2.0 it throws, above 2.0 it
            /// returns true, and anything from -2.0 to 2.0 inclusive returns false. Example: 3.7
            /// gives true, 0.5 gives false, -3.0 throws.
            /// </summary>
            private static bool JeBaterka()
            {
                double ubat_na_baterkach;

                MUXNastav(MUX0.ADU_UJ6_UJ19, MUX1.ADU_MULTU, MUX2.ADU_MULTU, MUX3.ADU_MULTU, MUX4.ADU_MULTU, MUX5.ADU_MULTU, MUX6.ADU_UBAT, MUX7.ADU5v);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UBAT, 0);

                wait.ms(200);
                MCti(out ubat_na_baterkach);

                if (ubat_na_baterkach < -2.0) throw new Exception("Záporné napětí, přepólovaný kabel");
                
                return ubat_na_baterkach > 2.0;
            }

        }

        #endregion private static
    }
}
