/*
 * Runs fixed measurement sequences on a tester and writes each result into the `frm` table under a
 * step name. Each step works the same way. It sets the supply with `ZNastav`, the binary outputs
 * with `BINNastav`, and the signal routing with `MUXNastav` and `DMUXNastav`. It then either waits
 * for an averaged reading through `CekejNaIntervalPrumerMin` or runs a communication check.
 * Supply, outputs and routing are all hardware state, so a step inherits whatever an earlier call
 * left set. Reordering or removing a call therefore changes what later steps measure. In the three
 * measuring methods, every reading is stored twice: under a `_MIN` name and a `_MAX` name, with
 * the same value.
 */
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class midiElcor_d_GSM_A
        {
            /// <summary>
            /// Checks one serial loop with `TestKomunikace`, run on `usbC0` for both of its first
            /// two arguments. The check is reduced to a single `OK`/`ERR` table entry, so no
            /// measured value is recorded.
            /// </summary>
            static void COM_RXD_M_SER_TXD()
            {
                // 1.0. Inicializace
                string testKroku = "COM_RXD_M_SER_TXD";
                // Supply, binary outputs and routing must all be set before `TestKomunikace` runs,
                // because the check only sees the path these calls leave connected.
                ZNastav(3.6, 2.8);
                BINNastav(1);
                // The cast placed before `(2)` applies to that value, so `MUX6` gets 2 while
                // `MUX2`–`MUX5` and `MUX7` get 7. The inline comments name the route each selector
                // sets.
                MUXNastav(
                    (MUX0)5,        //TEST_SER_TXD0 -> COM_RXD_M_SER_TXD
                    (MUX1)6,        //TEST_SER_RXD0 -> COM_TXD_M_SER_RXD
                    (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7,
                    (MUX6)             //COM_CRX_1 -> COM_CTX_1
                    (2),
                    (MUX7)7);
                // Only the first two `DMUX` positions are 1 here; all six others are 0.
                DMUXNastav(1, 1, 0, 0, 0, 0, 0, 0);

                // 1.1. Měření komunikace
                frm.Uloz_do_table(testKroku, TestKomunikace(usbC0, usbC0, 50L) ? "OK" : "ERR");

                // 1.2. Uvolnění CRX a CTX kanálu
                BINNastav((ushort)0);

            }

            /// <summary>
            /// Takes three readings while toggling `MUX3` between 0 and 1 and raising the first
            /// `ZNastav` value for the last reading. The first two readings inherit the routing set
            /// here; the third also inherits the raised supply.
            /// </summary>
            static void IKL_BAT_MENIC()
            {
                // dává logiku 0 na baterii
                string testKroku = "IKL_BAT_ON_MIN";
                // The initial 0 is never read, because each `CekejNaIntervalPrumerMin` call
                // assigns `val` through `out` before it is stored.
                double val = 0d;

                // Outputs are cleared before rerouting, and bit 4 (`0x10`) is only set after the
                // supply is applied on the next lines.
                BINNastav(0);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)0, (MUX4)7, (MUX5)7, (MUX6)7, (MUX7)7);
                // `MERVST.OFF` here contrasts with `MERVST.ON` in `IKL_JBZ_ON_OFF`. Both methods
                // then run the same waiting and storing calls.
                MNastav(MERVST.OFF, 0);

                ZNastav(2.0, 3.6);
                BINNastav(0x10);           // BIT4 = IO

                // The step name is passed both here and to the table. The argument 3 is also the
                // last argument of every `Uloz_do_table` call in the three measuring methods.
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);



                // ON MAX
                frm.Uloz_do_table("IKL_BAT_ON_MAX", val.ToString(), 3);

                // dává logiku 1 na baterii
                // ON MENIC
                testKroku = "IKL_BAT_ON_MENIC_MIN";
                // Only `MUX3` changes, from 0 to 1; the supply and outputs stay as set above.
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)1, (MUX4)7, (MUX5)7, (MUX6)7, (MUX7)7);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);


                // ON MENIC MAX
                frm.Uloz_do_table("IKL_BAT_ON_MENIC_MAX", val.ToString(), 3);

                // dává logiku 0 na baterii
                // OFF MENIC
                testKroku = "IKL_BAT_OFF_MIN";
                // `MUX3` goes back to 0. The first `ZNastav` value then rises from 2.0 to 3.3
                // while the second stays at 3.6.
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)0, (MUX4)7, (MUX5)7, (MUX6)7, (MUX7)7);
                ZNastav(3.3, 3.6);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);

                // OFF MAX
                frm.Uloz_do_table("IKL_BAT_OFF_MAX", val.ToString(), 3);


            }

            /// <summary>
            /// Takes one reading with the first `ZNastav` value at 3.3 and one at 2. All routing is
            /// identical for both readings.
            /// </summary>
            static void IKL_JBZ_ON_OFF()
            {
                // JBZ
                string testKroku = "IKL_JBZ_ON_MIN";
                double val = 0d;
                BINNastav(0);
                // Every `DMUX` position is 0 and every `MUX` selector is 7, so no channel set
                // elsewhere in this file stays routed.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)7, (MUX7)7);
                // Unlike `IKL_BAT_MENIC`, the mode is `MERVST.ON`.
                MNastav(MERVST.ON, 0);

                ZNastav(3.3, 3.6);
                BINNastav(0x10);           // BIT4 = IO

                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);

                // JBZ MAX
                frm.Uloz_do_table("IKL_JBZ_ON_MAX", val.ToString(), 3);


                // The second reading reuses the routing and outputs from the first; only the
                // supply differs.
                testKroku = "IKL_JBZ_OFF_MIN";

                ZNastav(2, 3.6);
                // A fixed 300 ms pause follows the supply change and comes before the waiting
                // routine starts. The first reading in this method has no such pause.
                wait.ms(300);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);


                // JBZ MAX
                frm.Uloz_do_table("IKL_JBZ_OFF_MAX", val.ToString(), 3);

            }


            /// <summary>
            /// Measures nine points under three output patterns. The patterns are `0x10`, then
            /// `0x50` (bit 4 plus bit 6), then `0x90` (bit 4 plus bit 7). The order of points
            /// within each pattern is 26, 19, 31, 24, 25, 21, 23, 20, 22.
            /// </summary>
            static void Spinace_baterie()
            {
                string testKroku;
                // The initial 0 is never read, because `CtiPrumer` and `CekejNaIntervalPrumerMin`
                // assign `val` through `out` before any use.
                double val = 0d;
                // nastaveni

                testKroku = "U_MP26_BAT_MIN";
                BINNastav((ushort)0);
                // The fifth and sixth `DMUX` positions pick the point in each block. Their pairs
                // are: 26 (0,3), 19 (0,0), 31 (5,0), 24 (6,0), 25 (7,0), 21 (1,0), 23 (2,0), 20
                // (0,0) and 22 (0,1). The seventh position is 1 in every step of this method.
                DMUXNastav(0, 0, 0, 0, 0, 3, 1, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);    // JEn U_RXD_M_V_IO_BAT 
                MNastav(MERVST.AVST, 0);
                // 2 is the starting value. It is then replaced by what `KalibraceU` returns for
                // the same 2 and the reading taken with it.
                ZNastav(2, 3.6);
                BINNastav((ushort)0x10);           // BIT4 = PC_IO _BAT aktive

                // The reading that feeds `KalibraceU` is taken only after a 300 ms pause from the
                // supply and output change.
                wait.ms(300);
                CtiPrumer(out val);
                // The result lands in `exVoltageSource` and stays in the first `ZNastav` argument
                // for the rest of this block. The point-19 step keeps it when it sets the second
                // argument.
                double exVoltageSource = KalibraceU(2, val, 0.2);
                ZNastav(exVoltageSource, 3.6);

                // The stored reading is taken only after the supply has been replaced by the value
                // from `KalibraceU`.
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP26_BAT_MAX", val.ToString(), 3);


                // *********************************************************                
                testKroku = "U_MP19_BAT_MIN";
                // Routing switches from `MUX5` to `MUX4` (value 3). Points 31 through 23 inherit
                // this setting until point 20 switches back.
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)3, (MUX5)7, (MUX6)2, (MUX7)7);

                // napřed naměří napětí pro dosavadní ext_napětí

                wait.ms(300);
                CtiPrumer(out val);
                // The same pattern as for point 26, with 3.6 in place of 2. The result goes into
                // the second `ZNastav` argument, which was 3.6 before.
                double new_exVoltageSource = KalibraceU(3.6, val, 0.2);
                // `exVoltageSource` is passed again so the first value from the point-26 step is
                // kept while the second one changes.
                ZNastav(exVoltageSource, new_exVoltageSource);

                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP19_BAT_MAX", val.ToString(), 3);




                // *********************************************************                 
                testKroku = "U_MP31_BAT_MIN";
                // From here to point 23, only `DMUXNastav` changes between steps. Supply, outputs
                // and `MUX` settings come from the point-19 step.
                DMUXNastav(0, 0, 0, 0, 5, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP31_BAT_MAX", val.ToString(), 3);


                // *********************************************************

                testKroku = "U_MP24_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 6, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP24_BAT_MAX", val.ToString(), 3);

                // *********************************************************
                testKroku = "U_MP25_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 7, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP25_BAT_MAX", val.ToString(), 3);

                // *********************************************************                 
                testKroku = "U_MP21_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 1, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP21_BAT_MAX", val.ToString(), 3);


                // *********************************************************
                testKroku = "U_MP23_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 2, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP23_BAT_MAX", val.ToString(), 3);

                // *********************************************************

                testKroku = "U_MP20_BAT_MIN";
                // Point 20 uses the same `DMUX` values as point 19 and differs only in routing,
                // through `MUX5` instead of `MUX4`.
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP20_BAT_MAX", val.ToString(), 3);


                // *********************************************************

                testKroku = "U_MP22_BAT_MIN";
                // Point 22 inherits the `MUX5` routing set for point 20.
                DMUXNastav(0, 0, 0, 0, 0, 1, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP22_BAT_MAX", val.ToString(), 3);




                // *********************************************************
                // 24V
                // *********************************************************
                #region 24V

                testKroku = "U_MP26_24_BAT_MIN";
                // `0x50` keeps bit 4 set and adds bit 6, so the output pattern changes before the
                // supply is reset.
                BINNastav(0x50);
                // Only the `DMUX` values are reset here. `MUX5=3` is still in effect from the
                // point-22 step, so `MUXNastav` is not repeated.
                DMUXNastav(0, 0, 0, 0, 0, 3, 1, 0);
                // The first value restarts at 3.2 and the second at 3.6. This discards both values
                // from the earlier block before they are recalculated.
                ZNastav(3.2, 3.6);
                wait.ms(300);
                CtiPrumer(out val);
                // Overwrites `exVoltageSource`, so the point-19 step below keeps this newer first
                // value.
                exVoltageSource = KalibraceU(3.2, val, 0.2);
                ZNastav(exVoltageSource, 3.6);

                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP26_24_BAT_MAX", val.ToString(), 3);

                // *********************************************************                
                testKroku = "U_MP19_24_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)3, (MUX5)7, (MUX6)2, (MUX7)7);

                wait.ms(300);
                CtiPrumer(out val);
                // Overwrites `new_exVoltageSource` for this block. That value stays set through
                // the last block, which makes no `ZNastav` call.
                new_exVoltageSource = KalibraceU(3.6, val, 0.2);
                ZNastav(exVoltageSource, new_exVoltageSource);

                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP19_24_BAT_MAX", val.ToString(), 3);


                // *********************************************************                 
                testKroku = "U_MP31_24_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 5, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP31_24_BAT_MAX", val.ToString(), 3);


                // *********************************************************

                testKroku = "U_MP24_24_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 6, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP24_24_BAT_MAX", val.ToString(), 3);

                // *********************************************************

                testKroku = "U_MP25_24_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 7, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP25_24_BAT_MAX", val.ToString(), 3);

                // *********************************************************                 
                testKroku = "U_MP21_24_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 1, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP21_24_BAT_MAX", val.ToString(), 3);


                // *********************************************************

                testKroku = "U_MP23_24_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 2, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP23_24_BAT_MAX", val.ToString(), 3);

                // *********************************************************

                testKroku = "U_MP20_24_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP20_24_BAT_MAX", val.ToString(), 3);


                // *********************************************************
                testKroku = "U_MP22_24_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 1, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP22_24_BAT_MAX", val.ToString(), 3);
                #endregion


                // *********************************************************
                // 25V
                // *********************************************************
                #region 25V

                // *********************************************************
                testKroku = "U_MP26_25_BAT_MIN";
                // No `ZNastav` or `CtiPrumer` call appears in this block. Both supply values are
                // those left by the point-19 step of the previous block.
                DMUXNastav(0, 0, 0, 0, 0, 3, 1, 0);
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);
                // `0x90` clears bit 6, keeps bit 4 and sets bit 7. It is set after routing, so
                // both are in place before the first reading of this block.
                BINNastav(0x90);
                // No 300 ms pause precedes this reading, unlike the first readings of the two
                // earlier blocks. The timing here depends only on the waiting routine.
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP26_25_BAT_MAX", val.ToString(), 3);


                // *********************************************************
                testKroku = "U_MP19_25_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                // The same `MUX4` routing as the earlier point-19 steps, but without recalculating
                // the supply.
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)3, (MUX5)7, (MUX6)2, (MUX7)7);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP19_25_BAT_MAX", val.ToString(), 3);


                // *********************************************************
                testKroku = "U_MP31_25_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 5, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP31_25_BAT_MAX", val.ToString(), 3);


                // *********************************************************
                testKroku = "U_MP24_25_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 6, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP24_25_BAT_MAX", val.ToString(), 3);

                // *********************************************************
                testKroku = "U_MP25_25_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 7, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP25_25_BAT_MAX", val.ToString(), 3);

                // *********************************************************
                testKroku = "U_MP21_25_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 1, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP21_25_BAT_MAX", val.ToString(), 3);


                // *********************************************************
                testKroku = "U_MP23_25_BAT_MIN";
                DMUXNastav(0, 0, 0, 0, 2, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP23_25_BAT_MAX", val.ToString(), 3);

                // *********************************************************
                testKroku = "U_MP20_25_BAT_MIN";
                // Here `MUXNastav` runs before `DMUXNastav`, the reverse of the point-20 steps
                // above. The settings reached are the same.
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP20_25_BAT_MAX", val.ToString(), 3);


                // *********************************************************
                testKroku = "U_MP22_25_BAT_MIN";
                // The final step leaves the outputs at `0x90`, routing on `MUX5`, and the supply
                // as set in the previous block. No call after it resets them.
                DMUXNastav(0, 0, 0, 0, 0, 1, 1, 0);
                CekejNaIntervalPrumerMin(testKroku, out val, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(testKroku, val.ToString(), 3);
                frm.Uloz_do_table("U_MP22_25_BAT_MAX", val.ToString(), 3);

                #endregion
            }


        }

    }
}
