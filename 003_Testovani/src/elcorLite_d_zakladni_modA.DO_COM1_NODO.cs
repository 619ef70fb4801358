/*
 * Runs a fixture test sequence for a board in modes "L", "A" and "B". Each step routes signals
 * with MUXNastav/DMUXNastav on Modbus addresses U28 and U30, closes binary outputs with BINNastav
 * and sets a meter range with MNastav. It then takes a reading and stores the same value with
 * frm.Uloz_do_table under a _MIN and a _MAX name. DO_POL_U_MIN begins with the power-up and jlink
 * setup, and DO_DIOD1_MIN calls it in mode "L" before its own jlink.SetValue writes. The steps
 * share fixture state: outputs such as PIN3, PIN5, PIN12 and BIN6, and the PA8/PE9 levels, carry
 * over from one step to the next. The mode and the poLaku flag choose which readings are taken,
 * but several routing and output changes still run when poLaku is set.
 */
using System;
using Tester;

namespace Testovani
{
    //---------< třída pro testy >---------
    internal static partial class Testy
    {
        public static partial class elcorLite_d_zakladni_modA
        {
            /// <summary>
            /// Power-up followed by the DO-side measurements. The power-up runs in every mode: a 3
            /// s wait, OdpojSignal, a 1000 ms PIN4 pulse, PIN12 on U28, the supply via
            /// Zapni_zdroje(3.6, 0) and jlink setup. The measurements run only when the mode is not
            /// "L", so the call from DO_DIOD1_MIN in mode "L" does just the power-up.
            /// </summary>
            private static void DO_POL_U_MIN()
            {
                wait.s(3);
                OdpojSignal();
                MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.B, MUX4.B, MUX5.C, MUX6.B, MUX7.B);
                // MUX5 at C pairs with value 5 in the sixth DMUX position. In every DMUXNastav
                // call here, a nonzero value sits at a position whose MUX is not set to B.
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.U28);
                BINNastav(BINPIN.PIN4, true, ModbusPPZ.ADDR.U30);
                // PIN4 is held closed for 1000 ms and released, so it is open again before the
                // supply is switched on.
                wait.ms(1000);
                BINNastav(BINPIN.PIN4, false, ModbusPPZ.ADDR.U30);

                // PIN12 on U28 is closed here and none of these methods opens it again.
                BINNastav(BINPIN.PIN12, true, ModbusPPZ.ADDR.U28);
                wait.ms(100);
                Zapni_zdroje(3.6, 0);
                // Routing returns to all-B 100 ms after the supply switch-on and before the jlink
                // commands.
                MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.B, MUX4.B, MUX5.B, MUX6.B, MUX7.B);
                wait.ms(100);
                // InitCommands and then SetupCmuClk, each after a 100 ms pause. In mode "L" these
                // run before every jlink.SetValue in DO_DIOD1_MIN, which reaches them through this
                // method.
                jlink.InitCommands();
                wait.ms(100);
                jlink.SetupCmuClk();

                // Equals is called on frm.mod, so a null mode throws NullReferenceException. The
                // string comparison is ordinal and case-sensitive, so "l" does not match "L".
                if (!frm.mod.Equals("L"))
                {
                    string text = nameof(DO_POL_U_MIN);

                    // ZNastav(3.6, 5) uses the same 3.6 as the power-up, and the call is repeated
                    // before DO_UEXT and before each COM1 voltage reading.
                    ZNastav(3.6, 5);
                    DMUXEnable(ModbusPPZ.ADDR.U28, false);
                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    MUXNastav(MUX0.A, MUX1.B, MUX2.B, MUX3.B, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                    // First DMUX value 1 with MUX0 at A. DO_UEXT reuses this routing, while DO_LDO
                    // and DO_ADUM change only this value, to 2 and 3.
                    DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    // BIN5 is released again after the current reading below.
                    BINNastav(BINPIN.BIN5, true, ModbusPPZ.ADDR.U30);
                    wait.ms(300);
                    MNastav(MERVST.DC, 0);
                    // poLaku skips only the reading and storing. The routing, BIN5 and meter range
                    // changes around it still run, so the fixture ends in the same state either
                    // way.
                    if (!poLaku)
                    {
                        // Stored under the method's own name and under DO_POL_U_MAX with third
                        // argument 2. Every stored pair in these methods writes one value under
                        // both names.
                        CekejNaInterval(text, out double hodnota, 3, 100, 3000, 300);
                        frm.Uloz_do_table(text, hodnota.ToString(), 2);
                        frm.Uloz_do_table("DO_POL_U_MAX", hodnota.ToString(), 2);
                    }

                    text = "DO_POL_I_MIN";
                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.B, MUX4.B, MUX5.B, MUX6.B, MUX7.B);
                    // mA range with all routing at B, taken while BIN5 is still closed from the
                    // voltage reading.
                    MNastav(MERVST.mA, 0);
                    if (!poLaku)
                    {
                        // CtiPrumer(out hodnota, 100, 300) overwrites the value from
                        // CekejNaInterval, so only the CtiPrumer result is stored.
                        CekejNaInterval(text, out double hodnota, 3, 100, 3000);
                        CtiPrumer(out hodnota, 100, 300);
                        frm.Uloz_do_table(text, hodnota.ToString(), 1);
                        frm.Uloz_do_table("DO_POL_I_MAX", hodnota.ToString(), 1);
                    }
                    // Released whether or not poLaku skipped the current reading.
                    BINNastav(BINPIN.BIN5, false, ModbusPPZ.ADDR.U30);

                    text = "DO_UEXT_MIN";
                    ZNastav(3.6, 5);
                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    MUXNastav(MUX0.A, MUX1.B, MUX2.B, MUX3.B, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                    DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    // PIN5 stays closed when this method returns, so the DO_LDO reading below is
                    // also taken with it closed.
                    BINNastav(BINPIN.PIN5, true, ModbusPPZ.ADDR.U30);
                    wait.ms(300);
                    MNastav(MERVST.DC, 0);
                    if (!poLaku)
                    {
                        // A single MCti reading, taken 300 ms after PIN5 closes, with no interval
                        // wait or averaging.
                        MCti(out double hodnota);
                        frm.Uloz_do_table(text, hodnota.ToString(), 2);
                        frm.Uloz_do_table("DO_UEXT_MAX", hodnota.ToString(), 2);
                    }

                    text = "DO_LDO_MIN";
                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    MUXNastav(MUX0.A, MUX1.B, MUX2.B, MUX3.B, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                    // Only the first DMUX value changes, from 1 to 2. No MNastav follows, so the
                    // DC range set for DO_UEXT is reused.
                    DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    wait.ms(100);
                    if (!poLaku)
                    {
                        MCti(out double hodnota);
                        frm.Uloz_do_table(text, hodnota.ToString(), 2);
                        frm.Uloz_do_table("DO_LDO_MAX", hodnota.ToString(), 2);
                    }
                }
            }
            /// <summary>
            /// Nastavení a čtení ADUMů. Hodnota ADUMu 1 (ADI11) a ADUMu1Z (ADI10)
            /// </summary>
            private static void DO_ADUM_MIN()
            {
                // Skipped entirely in mode "L" or when poLaku is set, including the routing
                // changes.
                if (!frm.mod.Equals("L") && !poLaku)
                {
                    string text = nameof(DO_ADUM_MIN);

                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    MUXNastav(MUX0.A, MUX1.B, MUX2.B, MUX3.B, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                    // First DMUX value 3 with MUX0 at A. No MNastav is called here, so the reading
                    // uses whatever range was set last.
                    DMUXNastav(3, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    wait.ms(100);
                    MCti(out double hodnota);
                    frm.Uloz_do_table(text, hodnota.ToString(), 2);
                    frm.Uloz_do_table("DO_ADUM_MAX", hodnota.ToString(), 2);
                    text = "DO_ADUMZ_MIN";
                    // PIN9 alone separates the DO_ADUMZ reading from the previous one. It is
                    // opened again, with a 200 ms settle, before the method returns.
                    BINNastav(BINPIN.PIN9, true, ModbusPPZ.ADDR.U30);
                    wait.ms(200);
                    MCti(out hodnota);
                    frm.Uloz_do_table(text, hodnota.ToString(), 2);
                    frm.Uloz_do_table("DO_ADUMZ_MAX", hodnota.ToString(), 2);
                    BINNastav(BINPIN.PIN9, false, ModbusPPZ.ADDR.U30);
                    wait.ms(200);
                }
            }
            /// <summary>
            /// Testování diod DI0L a DI0H, POL, DO1L, DO1H a DO2l, DO2H, IKL
            /// </summary>
            private static void DO_DIOD1_MIN()
            {
                string text;
                // Shared by both mode-gated blocks. The region used in every mode keeps its
                // readings in its own local, hodn.
                double hodnota;
                # region Syrerex Lite A
                // Outside mode "L", PIN3 is closed and PA8 and PE9 are each driven false, true,
                // false with 100 ms steps, so both end low. Two readings are then taken with PIN10
                // closed.
                if (!frm.mod.Equals("L"))
                {
                    text = nameof(DO_DIOD1_MIN);

                    BINNastav(BINPIN.PIN3, true, ModbusPPZ.ADDR.U30);
                    wait.ms(100);

                    jlink.SetValue("PA", 8, false);
                    wait.ms(100);
                    jlink.SetValue("PA", 8, true);
                    wait.ms(100);
                    jlink.SetValue("PA", 8, false);
                    wait.ms(100);
                    jlink.SetValue("PE", 9, false);
                    wait.ms(100);
                    jlink.SetValue("PE", 9, true);
                    wait.ms(100);
                    jlink.SetValue("PE", 9, false);
                    wait.ms(100);

                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    // MUX2 and MUX3 at C with DMUX values 1 and 1. The DIOD2 reading changes only
                    // the fourth value, to 2.
                    MUXNastav(MUX0.B, MUX1.B, MUX2.C, MUX3.C, MUX4.B, MUX5.B, MUX6.B, MUX7.B);
                    DMUXNastav(0, 0, 1, 1, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    BINNastav(BINPIN.PIN10, true, ModbusPPZ.ADDR.U30);
                    wait.ms(100);
                    MCti(out hodnota);
                    frm.Uloz_do_table(text, hodnota.ToString(), 2);
                    frm.Uloz_do_table("DO_DIOD1_MAX", hodnota.ToString(), 2);

                    text = "DO_DIOD2_MIN";
                    DMUXNastav(0, 0, 1, 2, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    wait.ms(100);
                    MCti(out hodnota);
                    frm.Uloz_do_table(text, hodnota.ToString(), 2);
                    frm.Uloz_do_table("DO_DIOD2_MAX", hodnota.ToString(), 2);
                    // PIN10 opens after both readings. PIN3 stays closed into the next region,
                    // which closes it again and releases it at its end.
                    BINNastav(BINPIN.PIN10, false, ModbusPPZ.ADDR.U30);
                }
                # endregion

                if (frm.mod.Equals("L"))
                {
                    // In mode "L" this supplies power and runs the jlink setup before the PA8 and
                    // PE9 writes below. The measurement part of DO_POL_U_MIN is skipped in this
                    // mode.
                    DO_POL_U_MIN();
                }

                # region Syrerex Lite A i Lite L
                // Runs in every mode and ignores poLaku. For each output: pin low gives the first
                // _1 reading (MUX3 C, DC), pin high the L _0 reading (MUX3 E, AC). Closing PIN1
                // (PIN2 for DO2) gives the H _0 reading, and pin low again gives the H _1 reading.
                text = "DO_DO1L_1_MIN";
                BINNastav(BINPIN.PIN3, true, ModbusPPZ.ADDR.U30);
                wait.ms(100);

                DMUXEnable(ModbusPPZ.ADDR.U28, false);
                DMUXEnable(ModbusPPZ.ADDR.U30, false);
                MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.C, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                // Fourth DMUX value 1 for the DO1 readings. The DO2 block uses 2 at the same
                // position.
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                jlink.SetValue("PA", 8, false);
                wait.ms(100);
                MNastav(MERVST.DC, 0);

                MCti(out double hodn);
                frm.Uloz_do_table(text, hodn.ToString(), 2);
                frm.Uloz_do_table("DO_DO1L_1_MAX", hodn.ToString(), 2);

                text = "DO_DO1L_0_MIN";
                jlink.SetValue("PA", 8, true);
                wait.ms(100);
                MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.E, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                wait.ms(100);
                MNastav(MERVST.AC, 0);
                MCti(out hodn);
                // The third argument is 1 for the AC readings with PIN1/PIN2 open, 0 once they are
                // closed, and 2 for every DC reading.
                frm.Uloz_do_table(text, hodn.ToString(), 1);
                frm.Uloz_do_table("DO_DO1L_0_MAX", hodn.ToString(), 1);

                text = "DO_DO1H_0_MIN";
                // Neither routing nor range changes, so closing PIN1 is the only difference from
                // the previous reading.
                BINNastav(BINPIN.PIN1, true, ModbusPPZ.ADDR.U30);
                wait.ms(100);
                MCti(out hodn);
                frm.Uloz_do_table(text, hodn.ToString(), 0);
                frm.Uloz_do_table("DO_DO1H_0_MAX", hodn.ToString(), 0);

                text = "DO_DO1H_1_MIN";
                jlink.SetValue("PA", 8, false);
                wait.ms(100);
                MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.C, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                wait.ms(100);
                MNastav(MERVST.DC, 0);
                MCti(out hodn);
                frm.Uloz_do_table(text, hodn.ToString(), 2);
                frm.Uloz_do_table("DO_DO1H_1_MAX", hodn.ToString(), 2);
                // PIN1 opens, followed by a 300 ms pause before the DO2 routing is set.
                BINNastav(BINPIN.PIN1, false, ModbusPPZ.ADDR.U30);
                wait.ms(300);

                text = "DO_DO2L_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.U30, false);
                MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.C, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                // PE9 plays the part that PA8 plays for DO1.
                jlink.SetValue("PE", 9, false);
                wait.ms(100);
                MNastav(MERVST.DC, 0);

                MCti(out hodn);
                frm.Uloz_do_table(text, hodn.ToString(), 2);
                frm.Uloz_do_table("DO_DO2L_1_MAX", hodn.ToString(), 2);

                text = "DO_DO2L_0_MIN";
                jlink.SetValue("PE", 9, true);
                wait.ms(100);
                MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.E, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                wait.ms(100);
                MNastav(MERVST.AC, 0);
                MCti(out hodn);
                frm.Uloz_do_table(text, hodn.ToString(), 1);
                frm.Uloz_do_table("DO_DO2L_0_MAX", hodn.ToString(), 1);

                text = "DO_DO2H_0_MIN";
                BINNastav(BINPIN.PIN2, true, ModbusPPZ.ADDR.U30);
                // The pause here is 500 ms, against 100 ms in the matching DO1H_0 step.
                wait.ms(500);
                MCti(out hodn);
                frm.Uloz_do_table(text, hodn.ToString(), 0);
                frm.Uloz_do_table("DO_DO2H_0_MAX", hodn.ToString(), 0);

                text = "DO_DO2H_1_MIN";
                jlink.SetValue("PE", 9, false);
                wait.ms(100);
                MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.C, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                wait.ms(100);
                MNastav(MERVST.DC, 0);
                MCti(out hodn);
                frm.Uloz_do_table(text, hodn.ToString(), 2);
                frm.Uloz_do_table("DO_DO2H_1_MAX", hodn.ToString(), 2);

                // PIN2 and PIN3 are both opened here, so neither is closed after this region,
                // whichever path came before.
                BINNastav(BINPIN.PIN2, false, ModbusPPZ.ADDR.U30);
                BINNastav(BINPIN.PIN3, false, ModbusPPZ.ADDR.U30);
                # endregion

                # region Syrerex Lite A
                // Outside mode "L": quiet current, COM1 POL voltage and current with PIN8 closed,
                // then COM1 UEXT and LDO with BIN6 closed. Only UEXT and LDO check poLaku; IKL and
                // the POL pair are always read and stored.
                if (!frm.mod.Equals("L"))
                {
                    text = "DO_IKL_MIN";
                    DMUXEnable(ModbusPPZ.ADDR.U28, false);
                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.B, MUX4.B, MUX5.B, MUX6.B, MUX7.B);
                    // JB range with both DMUXes disabled and all MUXes at B. The stored value is
                    // the CtiPrumer average.
                    MNastav(MERVST.JB, 0);
                    CekejNaInterval(text, out hodnota, 3, 100, 3000);
                    CtiPrumer(out hodnota, 100, 300);
                    frm.Uloz_do_table(text, hodnota.ToString(), 1);
                    frm.Uloz_do_table("DO_IKL_MAX", hodnota.ToString(), 1);

                    text = "COM1_POL_U_MIN";
                    ZNastav(3.6, 5);
                    DMUXEnable(ModbusPPZ.ADDR.U28, false);
                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    // Same MUX routing as the DO DC readings but with all DMUX values 0. PIN8
                    // stays closed for both POL readings and opens after the current one.
                    MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.C, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    BINNastav(BINPIN.PIN8, true, ModbusPPZ.ADDR.U30);
                    wait.ms(300);
                    MNastav(MERVST.DC, 0);
                    // The voltage calls of CekejNaInterval pass an extra 300 that the current
                    // calls omit.
                    CekejNaInterval(text, out hodnota, 3, 100, 3000, 300);
                    frm.Uloz_do_table(text, hodnota.ToString(), 2);
                    frm.Uloz_do_table("COM1_POL_U_MAX", hodnota.ToString(), 2);
                    text = "COM1_POL_I_MIN";
                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.B, MUX4.B, MUX5.B, MUX6.B, MUX7.B);
                    MNastav(MERVST.mA, 0);
                    CekejNaInterval(text, out hodnota, 3, 100, 3000);
                    CtiPrumer(out hodnota, 100, 300);
                    frm.Uloz_do_table(text, hodnota.ToString(), 1);
                    frm.Uloz_do_table("COM1_POL_I_MAX", hodnota.ToString(), 1);
                    BINNastav(BINPIN.PIN8, false, ModbusPPZ.ADDR.U30);

                    text = "COM1_UEXT_MIN";
                    ZNastav(3.6, 5);
                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.C, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    // BIN6 is not released in this method; NODO_I_MIN sets it too.
                    BINNastav(BINPIN.BIN6, true, ModbusPPZ.ADDR.U30);
                    wait.ms(300);
                    MNastav(MERVST.DC, 0);
                    if (!poLaku)
                    {
                        MCti(out hodnota);
                        frm.Uloz_do_table(text, hodnota.ToString(), 2);
                        frm.Uloz_do_table("COM1_UEXT_MAX", hodnota.ToString(), 2);
                    }

                    text = "COM1_LDO_MIN";
                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    // MUX1 at C with DMUX value 1 at the second position. No MNastav precedes this
                    // reading, so the DC range from the UEXT step is reused.
                    MUXNastav(MUX0.B, MUX1.C, MUX2.B, MUX3.B, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                    DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    wait.ms(100);
                    if (!poLaku)
                    {
                        MCti(out hodnota);
                        frm.Uloz_do_table(text, hodnota.ToString(), 2);
                        frm.Uloz_do_table("COM1_LDO_MAX", hodnota.ToString(), 2);
                    }
                }
                #endregion
            }
            /// <summary>
            /// Čtení ADUMů COM1
            /// COM1_ADUM_MIN ; COM1_ADUM_MAX ; Měření napětí na COM1 ADU11 ; V
            /// COM1_ADUMZ_MIN ; COM1_ADUMZ_MAX ; Měření napětí na COM1 ADU10 ; V
            /// </summary>
            private static void COM1_ADUM_MIN()
            {
                // Skipped in mode "L" or with poLaku set. In modes "A" and "B" it runs before the
                // mode-specific blocks below.
                if (!frm.mod.Equals("L") && !poLaku)
                {
                    string text = nameof(COM1_ADUM_MIN);

                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    // MUX2 at A with third DMUX value 3. No MNastav is called, so the reading uses
                    // the last range set.
                    MUXNastav(MUX0.B, MUX1.B, MUX2.A, MUX3.B, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                    DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    wait.ms(100);
                    MCti(out double hodnota);
                    frm.Uloz_do_table(text, hodnota.ToString(), 2);
                    frm.Uloz_do_table("COM1_ADUM_MAX", hodnota.ToString(), 2);

                    text = "COM1_ADUMZ_MIN";
                    // PIN11 gives the ADUMZ reading on the same routing and is opened again before
                    // the next block.
                    BINNastav(BINPIN.PIN11, true, ModbusPPZ.ADDR.U30);
                    wait.ms(100);
                    MCti(out hodnota);
                    frm.Uloz_do_table(text, hodnota.ToString(), 2);
                    frm.Uloz_do_table("COM1_ADUMZ_MAX", hodnota.ToString(), 2);
                    BINNastav(BINPIN.PIN11, false, ModbusPPZ.ADDR.U30);
                }

                // Mode "A" only, also gated by poLaku. The value comes from tester.TCti after
                // TStart(true) and a high-low-high pulse, not from MCti.
                if (frm.mod.Equals("A") && !poLaku)
                {
                    string text = "COM1_MKO_MIN";

                    DMUXEnable(ModbusPPZ.ADDR.U28, false);
                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.A, MUX4.B, MUX5.B, MUX6.B, MUX7.B);
                    DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    wait.ms(100);
                    tester.TStart(true);
                    // Both ternaries test lite2, so the port and pin number switch together: PE0
                    // when lite2 is set, otherwise PA5. The pin is left high.
                    jlink.SetValue(lite2 ? "PE" : "PA", lite2 ? 0 : 5, true);
                    wait.ms(100);
                    jlink.SetValue(lite2 ? "PE" : "PA", lite2 ? 0 : 5, false);
                    wait.ms(100);
                    jlink.SetValue(lite2 ? "PE" : "PA", lite2 ? 0 : 5, true);
                    wait.ms(100);
                    double hodnota = tester.TCti();
                    frm.Uloz_do_table(text, hodnota.ToString(), 2);
                    frm.Uloz_do_table("COM1_MKO_MAX", hodnota.ToString(), 2);
                }

                // Mode "B" only and not gated by poLaku, so RSPOS and RSNEG are stored even when
                // poLaku is set.
                if (frm.mod.Equals("B"))
                {
                    string text = "COM1_RSPOS_MIN";

                    DMUXEnable(ModbusPPZ.ADDR.U28, false);
                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.B, MUX4.B, MUX5.A, MUX6.A, MUX7.B);
                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    // With MUX5 at A and all DMUX values 0, pin low gives the RSPOS reading and
                    // pin high the RSNEG reading. The pin is left high afterwards.
                    jlink.SetValue(lite2 ? "PE" : "PA", lite2 ? 0 : 5, false);
                    wait.ms(100);
                    MCti(out double hodnota);
                    frm.Uloz_do_table(text, hodnota.ToString(), 2);
                    frm.Uloz_do_table("COM1_RSPOS_MAX", hodnota.ToString(), 2);

                    text = "COM1_RSNEG_MIN";
                    jlink.SetValue(lite2 ? "PE" : "PA", lite2 ? 0 : 5, true);
                    wait.ms(100);
                    MCti(out hodnota);
                    frm.Uloz_do_table(text, hodnota.ToString(), 2);
                    frm.Uloz_do_table("COM1_RSNEG_MAX", hodnota.ToString(), 2);
                }
            }
            /// <summary>
            /// Testování spotřeby klidového proudu
            /// COM1_IKL_MIN ; COM1_IKL_MAX ; Měření odběru proudu v klidu 1 ; mA
            /// OSC32_MIN ; OSC32_MAX ; Měření kmitočtu interního oscilátoru ; kHz
            /// </summary>
            private static void COM1_IKL_MIN()
            {
                string text;
                // The quiet-current reading runs only outside mode "L", while the OSC32 reading
                // below runs in every mode.
                if (!frm.mod.Equals("L"))
                {
                    text = nameof(COM1_IKL_MIN);
                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.B, MUX4.B, MUX5.B, MUX6.B, MUX7.B);
                    MNastav(MERVST.JB, 0);
                    CekejNaInterval(text, out double hodnota, 3, 100, 3000);
                    CtiPrumer(out hodnota, 100, 300);
                    // Unlike DO_IKL_MIN, which passes 1, this stored pair uses third argument 0.
                    frm.Uloz_do_table(text, hodnota.ToString(), 0);
                    frm.Uloz_do_table("COM1_IKL_MAX", hodnota.ToString(), 0);
                }

                text = "OSC32_MIN";
                // PA10 is driven false and held for 500 ms before the tester path is routed.
                jlink.SetValue("PA", 10, false);
                wait.ms(500);
                DMUXEnable(ModbusPPZ.ADDR.U28, false);
                DMUXEnable(ModbusPPZ.ADDR.U30, false);
                MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.A, MUX4.B, MUX5.B, MUX6.B, MUX7.B);
                // All DMUX values 0, set on U28 rather than U30, with MUX3 at A. The tester is
                // started with TStart(true) and read 100 ms later.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.U28);
                wait.ms(100);
                tester.TStart(true);
                wait.ms(100);
                double hod = tester.TCti();
                // Third argument 3, used by no other reading in these methods.
                frm.Uloz_do_table(text, hod.ToString(), 3);
                frm.Uloz_do_table("OSC32_MAX", hod.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Spotřeba - základní
            /// NODO_I_MIN ; NODO_I_MAX ; Měření spotřeby v poruše 1 ; mA
            /// NODO_U_MIN ; NODO_U_MAX ; Měření napětí na LDO v poruše 1 ; V
            /// NOCOM1_I_MIN ; NOCOM1_I_MAX ; Měření spotřeby v poruše 2 ; mA
            /// NOCOM1_U_MIN ; NOCOM1_U_MAX ; Měření napětí na LDO v poruše 2 ; V
            /// </summary>
            private static void NODO_I_MIN()
            {
                // Runs only in mode "L". It drops the supply through ZNastav(0, 4), waits 2 s,
                // then measures current and LDO voltage for two fault states, one with PIN5 and
                // one with BIN6 closed.
                if (frm.mod.Equals("L"))
                {
                    OdpojSignal();
                    ZNastav(0, 4);
                    wait.s(2);
                    string text = nameof(NODO_I_MIN);

                    // PIN5 closed alone gives the first state. The current is read in JB range
                    // with CekejNaInterval and then averaged by CtiPrumer.
                    BINNastav(BINPIN.PIN5, true, ModbusPPZ.ADDR.U30);
                    wait.ms(300);
                    MNastav(MERVST.JB, 0);
                    CekejNaInterval(text, out double hodnota, 3, 100, 3000);
                    CtiPrumer(out hodnota, 100, 300);
                    frm.Uloz_do_table(text, hodnota.ToString(), 1);
                    frm.Uloz_do_table("NODO_I_MAX", hodnota.ToString(), 1);

                    text = "NODO_U_MIN";
                    // Same routing as DO_UEXT_MIN: MUX0 and MUX6 at A, first DMUX value 1, DC
                    // range.
                    MUXNastav(MUX0.A, MUX1.B, MUX2.B, MUX3.B, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                    DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    wait.ms(100);
                    MNastav(MERVST.DC, 0);
                    MCti(out hodnota);
                    frm.Uloz_do_table(text, hodnota.ToString(), 2);
                    frm.Uloz_do_table("NODO_U_MAX", hodnota.ToString(), 2);

                    // PIN5 opens before BIN6 closes, so the two measured states never overlap.
                    BINNastav(BINPIN.PIN5, false, ModbusPPZ.ADDR.U30);
                    text = "NOCOM1_I_MIN";
                    BINNastav(BINPIN.BIN6, true, ModbusPPZ.ADDR.U30);
                    wait.ms(300);
                    // Both DMUXes disabled and all MUXes at B for the JB current reading, stored
                    // with third argument 0 where NODO_I used 1.
                    DMUXEnable(ModbusPPZ.ADDR.U28, false);
                    DMUXEnable(ModbusPPZ.ADDR.U30, false);
                    MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.B, MUX4.B, MUX5.B, MUX6.B, MUX7.B);
                    MNastav(MERVST.JB, 0);
                    CekejNaInterval(text, out hodnota, 3, 100, 3000);
                    CtiPrumer(out hodnota, 100, 300);
                    frm.Uloz_do_table(text, hodnota.ToString(), 0);
                    frm.Uloz_do_table("NOCOM1_I_MAX", hodnota.ToString(), 0);

                    text = "NOCOM1_U_MIN";
                    // MUX3 at C with all DMUX values 0, the routing COM1_UEXT_MIN uses, read in DC
                    // range.
                    MUXNastav(MUX0.B, MUX1.B, MUX2.B, MUX3.C, MUX4.B, MUX5.B, MUX6.A, MUX7.B);
                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.U30);
                    wait.ms(100);
                    MNastav(MERVST.DC, 0);
                    MCti(out hodnota);
                    frm.Uloz_do_table(text, hodnota.ToString(), 2);
                    frm.Uloz_do_table("NOCOM1_U_MAX", hodnota.ToString(), 2);
                    OdpojSignal();
                }
            }
        }
    }
}
