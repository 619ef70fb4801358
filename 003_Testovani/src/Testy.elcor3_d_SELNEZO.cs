/*
 * Runs the production test of the elcor3_d SELNEZO board. Parametry takes the rows chosen in the
 * grid, opens the tester and the usbC0 Modbus link, and for each row not yet measured calls the
 * routine that covers that parameter's group. Each measuring routine sets the tester through
 * MUXNastav, DMUXNastav, BINNastav, MNastav and ZNastav, waits for settling, averages readings
 * with CtiPrumer and stores them with frm.Uloz_do_table, then ends with OdpojSignal. Some steps
 * also talk to the module's CPU, either over Modbus (GetDO output frames, counters, status
 * register) or through USBFlashProEFM to rewrite its parameter block. TEST_CPU depends on verDPS,
 * which Parametry loads just before calling it, and Tester_Close runs in a finally block however
 * the loop ends.
 */
using System;
using ELCOR3MODULY;
using MODBUS;
using System.IO;
using System.Windows.Forms;
using Tester;
using USBFLASHPROEFM;

namespace Testovani
{
internal static partial class Testy
{
     public static partial class elcor3_d_SELNEZO
     {
         /// <summary>
         /// Measures every parameter of its group in one fixed pass. Each step stores the same
         /// averaged reading under both the _MIN and _MAX names. Steps that omit BINNastav or
         /// ZNastav keep the settings of the step before, so moving or removing a block changes the
         /// conditions of the blocks after it.
         /// </summary>
         private static void IKL_AKU_MIN()
         {
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.VG, MUX3.VG, MUX4.VG, MUX5.VG, MUX6.VG, MUX7.VG);
             DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
             BINNastav(0); 
             MNastav(MERVST.proud, 0);
             ZNastav(13.5, 0);
             // The 10 s wait after first applying ZNastav(13.5, 0) comes before the first reading;
             // later steps wait only 0.2–1 s because the setting is already applied.
             wait.ms(10000);
             double Amp; CtiPrumer(out Amp, 100, 500); frm.Uloz_do_table("IKL_AKU_MIN", Amp.ToString(), 3); frm.Uloz_do_table("IKL_AKU_MAX", Amp.ToString(), 3);
             MUXNastav(MUX0.VG, MUX1.BAT_PLUS, MUX2.VG, MUX3.VG, MUX4.VG, MUX5.BAT, MUX6.U12V, MUX7.VG);
             DMUXNastav(0, 7, 0, 0, 0, 2, 0, 0);
             BINNastav(0);
             MNastav(MERVST.napeti, 0);
             ZNastav(13.5, 0);
             // The average is scaled by 4.3/3300 before it is stored; for example a reading of
             // 1.65 becomes 1.65 × 4.3 / 3300 ≈ 0.00215.
             wait.ms(1000); CtiPrumer(out Amp, 100, 500); Amp = Amp * 4.3 / 3300; frm.Uloz_do_table("IZ_D2_MIN", Amp.ToString(), 3);  frm.Uloz_do_table("IZ_D2_MAX", Amp.ToString(), 3);
             MUXNastav(MUX0.STAV1, MUX1.STAV4, MUX2.VG, MUX3.VG, MUX4.VG, MUX5.VG, MUX6.VG, MUX7.VG);
             DMUXNastav(4, 6, 0, 0, 0, 0, 0, 0);
             BINNastav(0);
             MNastav(MERVST.proud, 0);
             ZNastav(13.5, 0);
             // GetDO(false, false, true) sets only DO3 (byte 0 = 0x04). The reading is taken with
             // DO3 on, then a frame with all outputs cleared is written so that later steps run
             // with DO3 off.
             wait.ms(200);  Modbus.ZapisDIOModbus(usbC0, GetDO(false, false, true), AdrModul, 2); wait.ms(1000); CtiPrumer(out Amp, 100, 500); frm.Uloz_do_table("IKL_AKU_DO3_MIN", Amp.ToString(), 2); frm.Uloz_do_table("IKL_AKU_DO3_MAX", Amp.ToString(), 2); Modbus.ZapisDIOModbus(usbC0, GetDO(false, false, false), AdrModul, 2);
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.U_OUT, MUX3.VG, MUX4.VG, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(0, 0, 2, 0, 0, 1, 0, 0);
             MNastav(MERVST.napeti, 0);
             // There is no ZNastav or BINNastav here, so the 13.5, 0 and 0 settings from the DO3
             // step still apply. The reading is scaled by 1.33, so 9.0 becomes 11.97.
             wait.ms(500); CtiPrumer(out Amp, 100, 500); Amp *= 1.33; frm.Uloz_do_table("U_CHGSLEEP_HIGH_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_CHGSLEEP_HIGH_MAX", Amp.ToString(), 2);
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.VG, MUX3.VG, MUX4.PWREN, MUX5.BAT, MUX6.U12V, MUX7.VG);
             DMUXNastav(0, 0, 0, 0, 6, 2, 0, 0);
             BINNastav(0);
             MNastav(MERVST.napeti, 0);
             // This is a two-pass calibration. With the second ZNastav value at 11.5, the reading
             // is scaled by 4.3, reduced by 5 and passed to KalibraceU, and the result replaces
             // 11.5 for the second pass. The stored value is the second scaled reading, without
             // the 5 subtracted. For example, a first reading of 3.9 gives 16.77, so 11.77 goes to
             // KalibraceU.
             ZNastav(13.5, 11.5); wait.ms(1000); CtiPrumer(out Amp, 100, 1000); Amp = Amp * 4.3; double CALIB_IZ1P5V_16V5f = KalibraceU(11.5, Amp - 5, 1); ZNastav(13.5, CALIB_IZ1P5V_16V5f); wait.ms(1000); CtiPrumer(out Amp, 100, 1000); Amp = Amp * 4.3; frm.Uloz_do_table("CALIB_IZ1P5V_16V5", Amp.ToString(), 2);
             // Switches to MERVST.proud and reads with no wait, under the calibrated setting left
             // by the previous line.
             MNastav(MERVST.proud, 0); CtiPrumer(out Amp, 100, 500); frm.Uloz_do_table("IKL_AKU_SHADED_MIN", Amp.ToString(), 3); frm.Uloz_do_table("IKL_AKU_SHADED_MAX", Amp.ToString(), 3);
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.U_OUT, MUX3.VG, MUX4.PWREN, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(0, 0, 3, 0, 6, 1, 0, 0);
             MNastav(MERVST.napeti, 0);
             // Unlike the U_PWRMIN steps, U_MPPSET readings are stored without the 1.33 scaling.
             wait.ms(500); CtiPrumer(out Amp, 100, 500); frm.Uloz_do_table("U_MPPSET_HIGH_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_MPPSET_HIGH_MAX", Amp.ToString(), 2);
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.U_OUT, MUX3.VG, MUX4.PWREN, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(0, 0, 5, 0, 6, 1, 0, 0);
             MNastav(MERVST.napeti, 0);
             wait.ms(500); CtiPrumer(out Amp, 100, 500); Amp *= 1.33; frm.Uloz_do_table("U_PWRMIN_HIGH_MIN", Amp.ToString(), 2);  frm.Uloz_do_table("U_PWRMIN_HIGH_MAX", Amp.ToString(), 2);
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.VG, MUX3.VG, MUX4.PWREN, MUX5.BAT, MUX6.U12V, MUX7.VG);
             DMUXNastav(0, 0, 0, 0, 6, 2, 0, 0);
             BINNastav(0);
             MNastav(MERVST.napeti, 0);
             // Same calibration as CALIB_IZ1P5V_16V5, but at 10.5. For example, a first reading of
             // 3.6 gives 15.48, so 10.48 goes to KalibraceU.
             ZNastav(13.5, 10.5); wait.ms(1000); CtiPrumer(out Amp, 100, 1000); Amp = Amp * 4.3; double CALIB_IZ1P5V_15V5f = KalibraceU(10.5, Amp - 5, 1); ZNastav(13.5, CALIB_IZ1P5V_15V5f); wait.ms(1000); CtiPrumer(out Amp, 100, 1000); Amp = Amp * 4.3; frm.Uloz_do_table("CALIB_IZ1P5V_15V5", Amp.ToString(), 2);
             MNastav(MERVST.proud, 0); CtiPrumer(out Amp, 100, 500); frm.Uloz_do_table("IKL_AKU_SHADED16VL_MIN", Amp.ToString(), 3); frm.Uloz_do_table("IKL_AKU_SHADED16VL_MAX", Amp.ToString(), 3);
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.U_OUT, MUX3.VG, MUX4.PWREN, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(0, 0, 3, 0, 6, 1, 0, 0);
             MNastav(MERVST.napeti, 0);
             wait.ms(500); CtiPrumer(out Amp, 100, 500); frm.Uloz_do_table("U_MPPSET_LOW_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_MPPSET_LOW_MAX", Amp.ToString(), 2);
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.U_OUT, MUX3.VG, MUX4.PWREN, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(0, 0, 5, 0, 6, 1, 0, 0);
             MNastav(MERVST.napeti, 0);
             wait.ms(500); CtiPrumer(out Amp, 100, 500); Amp *= 1.33; frm.Uloz_do_table("U_PWRMIN_LOW_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_PWRMIN_LOW_MAX", Amp.ToString(), 2);
             // Returns the tester to idle; the calibrated ZNastav value is not kept after this.
             OdpojSignal();
         }

         /// <summary>
         /// Follows the same pattern as IKL_AKU_MIN for the second group, with the first ZNastav
         /// value at 0. Besides the analog readings, it reads the CPU status register after each
         /// calibration level, recording how the CPU sees the U_AKUMAX state.
         /// </summary>
         private static void CALIB_IZ1P5V_3_15V5()
         {
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.VG, MUX3.INH1, MUX4.PWREN, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(0, 0, 0, 0, 7, 2, 0, 0);
             MNastav(MERVST.napeti, 0);
             // The readings used here for calibration and storage are not multiplied by 4.3, so
             // Amp − 5 comes from the raw average. The first wait is 3 s because power was just
             // applied.
             ZNastav(0, 10.5); wait.ms(3000); double Amp; CtiPrumer(out Amp, 100, 1000); double CALIB_IZ1P5V_3_15V5f = KalibraceU(10.5, Amp - 5, 1); ZNastav(0, CALIB_IZ1P5V_3_15V5f);  wait.ms(1000); CtiPrumer(out Amp, 100, 1000);   frm.Uloz_do_table("CALIB_IZ1P5V_3_15V5", Amp.ToString(), 2);                 
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.U_OUT, MUX3.VG, MUX4.PWREN, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(0, 0, 6, 0, 7, 1, 0, 0);
             MNastav(MERVST.napeti, 0);
             wait.ms(500); CtiPrumer (out Amp, 100, 500); Amp *= 1.33; frm.Uloz_do_table("U_AKUMAX_HIGH_MIN", Amp.ToString(), 2);  frm.Uloz_do_table("U_AKUMAX_HIGH_MAX", Amp.ToString(), 2);
             MUXNastav(MUX0.STAV1, MUX1.STAV4, MUX2.VG, MUX3.VG, MUX4.PWREN, MUX5.VG, MUX6.VG, MUX7.VG);
             DMUXNastav(4, 6, 0, 0, 7, 0, 0, 0);
             wait.ms(500);
             // Reads register 382 (regCPU.status) with the same size argument TEST_CPU uses.
             // MUX0/MUX1 are on STAV1/STAV4 and DMUX0/1 on 4 and 6, the same routing
             // NastavKomunikaci sets for Modbus.
             long AkuMaxHighCpu;  Modbus.CtiRegModbus(usbC0, out AkuMaxHighCpu, AdrModul, 382, 4, 2);
             // 262144 is 0x40000, bit 18 of the status value. The bit being clear is recorded as
             // "HIGH" and set as "LOW".
             bool AkuMaxHigh = (AkuMaxHighCpu & 262144L) == 0; frm.Uloz_do_table("U_AKUMAX_HIGH_CPU", AkuMaxHigh ? "HIGH" : "LOW");
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.VG, MUX3.INH1, MUX4.PWREN, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(0, 0, 0, 2, 7, 2, 0, 0);
             MNastav(MERVST.napeti, 0);
             wait.ms(500); CtiPrumer(out Amp, 100, 500);  frm.Uloz_do_table("U_LOAD_ON_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_LOAD_ON_MAX", Amp.ToString(), 2);
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.VG, MUX3.INH1, MUX4.PWREN, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(0, 0, 0, 0, 7, 2, 0, 0);
             MNastav(MERVST.napeti, 0);
             // Repeats the calibration at 11.5 with raw readings; for example, a first average of
             // 6.2 passes 1.2 to KalibraceU.
             ZNastav(0, 11.5); wait.ms(1000); CtiPrumer(out Amp, 100, 1000); double CALIB_IZ1P5V_3_16V5f = KalibraceU(11.5, Amp - 5, 1); ZNastav(0, CALIB_IZ1P5V_3_16V5f); wait.ms(1000); CtiPrumer(out Amp, 100, 1000); frm.Uloz_do_table("CALIB_IZ1P5V_3_16V5", Amp.ToString(),2);
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.U_OUT, MUX3.VG, MUX4.PWREN, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(0, 0, 6, 0, 7, 1, 0, 0);
             MNastav(MERVST.napeti, 0);
             wait.ms(500); CtiPrumer(out Amp, 100, 500); Amp *= 1.33; frm.Uloz_do_table("U_AKUMAX_LOW_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_AKUMAX_LOW_MAX", Amp.ToString(), 2);
             MUXNastav(MUX0.STAV1, MUX1.STAV4, MUX2.VG, MUX3.VG, MUX4.PWREN, MUX5.VG, MUX6.VG, MUX7.VG);
             DMUXNastav(4, 6, 0, 0, 7, 0, 0, 0);
             wait.ms(500);
             // Reuses AkuMaxHighCpu and AkuMaxHigh with the same bit 18 test, now after the 11.5
             // calibration.
             Modbus.CtiRegModbus(usbC0, out AkuMaxHighCpu, AdrModul, 382, 4, 2); AkuMaxHigh = (AkuMaxHighCpu & 262144L) == 0; frm.Uloz_do_table("U_AKUMAX_LOW_CPU", AkuMaxHigh ? "HIGH" : "LOW");
             MUXNastav(MUX0.STAV1, MUX1.STAV4, MUX2.VG, MUX3.INH1, MUX4.PWREN, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(4, 6, 0, 2, 7, 2, 0, 0);
             // DO3 is switched on and left on, so the MERVST.zatez reading that follows runs with
             // it set. OdpojSignal does not write a DO frame.
             MNastav(MERVST.napeti, 0); wait.ms(200); Modbus.ZapisDIOModbus(usbC0, GetDO(false, false, true), AdrModul, 2); wait.ms(1000); CtiPrumer(out Amp, 100, 500); frm.Uloz_do_table("U_LOAD_OFF_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_LOAD_OFF_MAX", Amp.ToString(), 2);
             // Reads with MERVST.zatez under the same routing and DO3 state.
             MNastav(MERVST.zatez, 0);
                          wait.ms(500); CtiPrumer(out Amp, 100, 500); frm.Uloz_do_table("IKL_AKU_ZATREZ_MIN", Amp.ToString(), 2); frm.Uloz_do_table("IKL_AKU_ZATREZ_MAX", Amp.ToString(), 2);
                          OdpojSignal();
         }

         /// <summary>
         /// Measures the RS485 voltage unloaded and with BINNastav(2), then the R74 resistance and
         /// the current with BINNastav(4). The loaded voltage is kept in AmpU because the
         /// resistance step needs it.
         /// </summary>
         private static void U_UPRS485_MIN() 
         {
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.VG, MUX3.INH1, MUX4.VG, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(0, 0, 0, 3, 0, 1, 0, 0);
             BINNastav(0);
             // Holds 13.5 for 10 s before dropping to 12.0 for the readings.
             MNastav(MERVST.napeti, 0); ZNastav(13.5, 0); wait.ms(10000); 
             ZNastav(12.0, 0); wait.ms(1000); double Amp; CtiPrumer(out Amp, 100, 500); frm.Uloz_do_table("U_UPRS485_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_UPRS485_MAX", Amp.ToString(), 2);
             BINNastav(2);
             MNastav(MERVST.napeti, 0); wait.ms(1000); CtiPrumer(out Amp, 100, 500); double AmpU = Amp; frm.Uloz_do_table("U_UPRS485_ZAT_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_UPRS485_ZAT_MAX", Amp.ToString(), 2);  // U při připojené zátěži
             MNastav(MERVST.proud, 0); wait.ms(200); CtiPrumer(out Amp, 100, 500); frm.Uloz_do_table("I_UPRS485_ZAT_MIN", Amp.ToString(), 2); frm.Uloz_do_table("I_UPRS485_ZAT_MAX", Amp.ToString(), 2);          // proud I při připojené zátěži
             MUXNastav(MUX0.VG, MUX1.VG, MUX2.VG, MUX3.INH2, MUX4.VG, MUX5.VG, MUX6.VG, MUX7.ODPOR);
             DMUXNastav(0, 0, 0, 3, 0, 0, 0, 6);
             // Amp /= AmpU/820 is the same as Amp × 820 / AmpU; for example, a reading of 5.0 with
             // AmpU = 10.0 gives 410.
             MNastav(MERVST.odpor, 0); wait.ms(1000); CtiPrumer(out Amp, 100, 500); Amp /= AmpU/820; frm.Uloz_do_table("R74_MIN", Amp.ToString(), 5); frm.Uloz_do_table("R74_MAX", Amp.ToString(), 5);                // reálný odpor rezistoru R74 
             BINNastav(4);
             // BINNastav(4) replaces the load setting of 2, while the MUX routing from the
             // resistance step is kept.
             MNastav(MERVST.proud, 0); wait.ms(1000); CtiPrumer(out Amp, 100, 500); frm.Uloz_do_table("I_UPRS485_ZKRAT_MIN", Amp.ToString(), 2); frm.Uloz_do_table("I_UPRS485_ZKRAT_MAX", Amp.ToString(), 2);      // proud I při zkratu na RS485
             OdpojSignal();
         }

         /// <summary>
         /// Reads the DO1 and DO2 outputs in both states, each reading multiplied by 2.1 (5.7
         /// becomes 11.97). Outputs are written as GetDO frames and cleared between DO1 and DO2, so
         /// only one is on at a time.
         /// </summary>
         private static void U_DO1_OFF_MIN()
         {
             MUXNastav(MUX0.STAV1, MUX1.STAV4, MUX2.VG, MUX3.VG, MUX4.INH2, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(4, 6, 0, 0, 1, 1, 0, 0);
             BINNastav(8);

             MNastav(MERVST.napeti, 0);
             ZNastav(12, 15); wait.ms(1000);
             // Clears all outputs first, so the OFF reading does not depend on what an earlier
             // routine left set.
             Modbus.ZapisDIOModbus(usbC0, GetDO(false, false, false), AdrModul, 2); wait.ms(1000);
             double Amp; CtiPrumer(out Amp, 100, 500); Amp *= 2.1; frm.Uloz_do_table("U_DO1_OFF_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_DO1_OFF_MAX", Amp.ToString(), 2);
             Modbus.ZapisDIOModbus(usbC0, GetDO(true, false, false), AdrModul, 2); wait.ms(1000);
             CtiPrumer(out Amp, 100, 500); Amp *= 2.1; frm.Uloz_do_table("U_DO1_ON_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_DO1_ON_MAX", Amp.ToString(), 2);
             Modbus.ZapisDIOModbus(usbC0, GetDO(false, false, false), AdrModul, 2);

             MUXNastav(MUX0.STAV1, MUX1.STAV4, MUX2.VG, MUX3.VG, MUX4.INH2, MUX5.BAT, MUX6.VG, MUX7.VG);
             // Only DMUX4 changes, from 1 to 2, which moves the measurement to the DO2 line.
             DMUXNastav(4, 6, 0, 0, 2, 1, 0, 0); wait.ms(1000);
             CtiPrumer(out Amp, 100, 500); Amp *= 2.1; frm.Uloz_do_table("U_DO2_OFF_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_DO2_OFF_MAX", Amp.ToString(), 2);
             Modbus.ZapisDIOModbus(usbC0, GetDO(false, true, false), AdrModul, 2); wait.ms(1000);
             // DO2 is left on after this reading, because OdpojSignal does not write a DO frame.
             CtiPrumer(out Amp, 100, 500); Amp *= 2.1; frm.Uloz_do_table("U_DO2_ON_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_DO2_ON_MAX", Amp.ToString(), 2);
             OdpojSignal();
         }

         /// <summary>
         /// For two input channels in turn (DMUX6 = 6, then 7), it zeroes the counters in registers
         /// 402 and 408 (regCPU.DI1, DI2), routes BAT_PLUS_AD_DIV to MUX5 for 3 s, then reads and
         /// stores both counters.
         /// </summary>
         private static void DI1_PULZY_D1()
         {
             MUXNastav(MUX0.STAV1, MUX1.STAV4, MUX2.VG, MUX3.VG, MUX4.VG, MUX5.VG, MUX6.DI_IN, MUX7.VG);
             DMUXNastav(4, 6, 0, 0, 0, 0, 6, 0);
             BINNastav(0);  MNastav(MERVST.napeti, 0);  ZNastav(12, 0); wait.ms(1000);
             double di1, di2; di1 = 0; di2 = 0;
             // Writes 0 through ZapisRegModbus with 374 (regCPU.heslo) in SECTION.Servisni, so the
             // counts read later cover only the 3 s window.
             Modbus.ZapisRegModbus(usbC0, di1, 374, AdrModul, 402, SECTION.Servisni, 1); Modbus.ZapisRegModbus(usbC0, di2, 374, AdrModul, 408, SECTION.Servisni, 1);
             MUXNastav(MUX0.STAV1, MUX1.STAV4, MUX2.VG, MUX3.VG, MUX4.VG, MUX5.BAT_PLUS_AD_DIV, MUX6.DI_IN, MUX7.VG);
             // This 3 s wait is the counting window, so the stored counts depend on its length.
             DMUXNastav(4, 6, 0, 0, 0, 4, 6, 0); wait.ms(3000); 
             Modbus.CtiRegModbus(usbC0, out di1, AdrModul, 402, 1);   Modbus.CtiRegModbus(usbC0, out di2, AdrModul, 408, 1);
             frm.Uloz_do_table("DI1_PULZY_D1", di1.ToString(), 2); frm.Uloz_do_table("DI1_PULZY_D2", di2.ToString(), 2);
             MUXNastav(MUX0.STAV1, MUX1.STAV4, MUX2.VG, MUX3.VG, MUX4.VG, MUX5.VG, MUX6.DI_IN, MUX7.VG);
             DMUXNastav(4, 6, 0, 0, 0, 0, 7, 0);
             BINNastav(0);  MNastav(MERVST.napeti, 0);  ZNastav(12, 0); wait.ms(1000);
             // The counters are reset again so the DI2 counts do not include the DI1 counts.
             di1 = 0; di2 = 0;
             Modbus.ZapisRegModbus(usbC0, di1, 374, AdrModul, 402, SECTION.Servisni, 1); Modbus.ZapisRegModbus(usbC0, di2, 374, AdrModul, 408, SECTION.Servisni, 1);
             MUXNastav(MUX0.STAV1, MUX1.STAV4, MUX2.VG, MUX3.VG, MUX4.VG, MUX5.BAT_PLUS_AD_DIV, MUX6.DI_IN, MUX7.VG);
             DMUXNastav(4, 6, 0, 0, 0, 4, 7, 0); wait.ms(3000);
             Modbus.CtiRegModbus(usbC0, out di1, AdrModul, 402, 1); Modbus.CtiRegModbus(usbC0, out di2, AdrModul, 408, 1);
             frm.Uloz_do_table("DI2_PULZY_D1", di1.ToString(), 2); frm.Uloz_do_table("DI2_PULZY_D2", di2.ToString(), 2);
             OdpojSignal();
         }

         /// <summary>
         /// Turns on the module's test mode and LED coils in SECTION.Tovarni, then reads the loader
         /// voltage and both LED voltages by changing DMUX4.
         /// </summary>
         private static void U_LED_LOADER_MIN()
         {
             MUXNastav(MUX0.STAV1, MUX1.STAV4, MUX2.VG, MUX3.VG, MUX4.INH2, MUX5.BAT, MUX6.VG, MUX7.VG);
             DMUXNastav(4, 6, 0, 0, 5, 1, 0, 0);
             BINNastav(0); MNastav(MERVST.napeti, 0); ZNastav(12, 0); wait.ms(1000);

             // The test mode coil is written before the LED coil, both with 374 as in the register
             // writes elsewhere.
             Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, 374, SECTION.Tovarni, true, 2); Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypLED, 374, SECTION.Tovarni, true, 2);
             wait.ms(1000);
             double Amp; CtiPrumer(out Amp, 100, 500); frm.Uloz_do_table("U_LED_LOADER_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_LED_LOADER_MAX", Amp.ToString(), 2);
             // DMUX0/1 go to 0 while MUX0/MUX1 stay on STAV1/STAV4.
             DMUXNastav(0, 0, 0, 0, 3, 1, 0, 0); wait.ms(200); CtiPrumer(out Amp, 100, 500); frm.Uloz_do_table("U_LED1_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_LED1_MAX", Amp.ToString(), 2);
             DMUXNastav(0, 0, 0, 0, 4, 1, 0, 0); wait.ms(200);
             // The LED2 value comes from CekejNaInterval, keyed by "U_LED2_MIN", instead of a
             // single CtiPrumer average.
             CekejNaInterval("U_LED2_MIN", out Amp, 2, 100, 3000, 20); frm.Uloz_do_table("U_LED2_MIN", Amp.ToString(), 2); frm.Uloz_do_table("U_LED2_MAX", Amp.ToString(), 2);
             OdpojSignal();
         }

         /// <summary>
         /// Replaces the module's parameter block with defaults while keeping its identity and
         /// calibration. The block is read from flash into module_flash.bin and deserialized, and
         /// four factory and calibration fields are copied into a default block built for typ_bat.
         /// The result is saved to the same file and programmed back.
         /// </summary>
         private static void PARAM_DEFAULT()
         {
             string moduleFlashPath = Application.StartupPath + "\\module_flash.bin";
             Modul modul = new Modul(Modul.TYP_MODULE_INFO.SELNEZO_Module), modul_default = new Modul(Modul.TYP_MODULE_INFO.SELNEZO_Module);
             int adr = 0;
             // Deleting any old file means the deserialized bytes can only come from this module's
             // read.
             if (File.Exists(moduleFlashPath)) File.Delete(moduleFlashPath);
             // Reads GetStructSize() bytes from the module's flash address; READ_USER_DATA powers
             // the module and leaves it running.
             READ_USER_DATA(moduleFlashPath, modul.GetFlashAddr(), modul.SELNEZOConst.GetStructSize());
             // adr starts at 0, so deserialization begins at the first byte of the file; it is
             // passed by ref.
             modul.SELNEZOConst.Deserialize(File.ReadAllBytes(moduleFlashPath), ref adr);
             modul_default.SELNEZOConst.T_SELNEZO_Const_Default(Modul.TYP_MODULE_INFO.SELNEZO_Module);
             // ModBaterie is applied after the defaults are loaded, so the battery type chosen in
             // Parametry overrides them.
             modul_default.SELNEZOConst.ModBaterie(typ_bat);
             // These four fields come from the block read from the module; everything else in the
             // written block is default.
             modul_default.SELNEZOConst.fac_IdHwDps = modul.SELNEZOConst.fac_IdHwDps;
             modul_default.SELNEZOConst.fac_VyrobniCislo = modul.SELNEZOConst.fac_VyrobniCislo;
             modul_default.SELNEZOConst.cal_TemperVal = modul.SELNEZOConst.cal_TemperVal;
             modul_default.SELNEZOConst.cal_ADregVal = modul.SELNEZOConst.cal_ADregVal;
             modul_default.SaveToFile(moduleFlashPath);
             // Programs the file to the same flash address it was read from; DOWNLOAD_FW then
             // waits and calls OdpojSignal.
             DOWNLOAD_FW(moduleFlashPath, modul_default.GetFlashAddr());
             frm.Uloz_do_table("PARAM_DEFAULT", USBFlashProEFM.OK());
         }

     }

        // DPS elcor3_d SELNEZO:
        // ---------------------------------------------------
        public static partial class elcor3_d_SELNEZO
        {
            /// <summary>
            /// Expected low byte of ver_hw. It is set from HeliosVER_DPS in Parametry right before
            /// TEST_CPU compares against it.
            /// </summary>
            static byte verDPS;
            /// <summary>
            /// Modbus slave address used in every request to the module.
            /// </summary>
            private const int AdrModul = 246;
            /// <summary>
            /// Number of read attempts NastavKomunikaci makes before it throws.
            /// </summary>
            private const int repeatCom = 20;
            /// <summary>
            /// CPU type passed to USBFlashProEFM.Inic for both reading and programming.
            /// </summary>
            private const string cpuType = "EFM32JG12BxxxF1024";
            /// <summary>
            /// Typ baterie modulu podle plánu (řádek MOD_LI, jinak Pb), pro výchozí parametry v PARAM_DEFAULT.
            /// </summary>
            static Modul.T_SELNEZO_Const.SELNEZO_Baterie typ_bat = Modul.T_SELNEZO_Const.SELNEZO_Baterie.Pb;

            /// <summary>
            /// Entry point of the test. When the TESTUJ column is visible, only rows with TESTUJ =
            /// 1 are processed; otherwise every row of the grid table is.
            /// </summary>
            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    System.Data.DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With no rows it returns before opening anything, and the finally block still
                    // calls Tester_Close.
                    if ((rows == null) || (rows.Length.Equals(0))) return;

                    Tester_Open("PPZ335", 10);

                    // usbC0 is the Modbus link used by all routines, opened at 38400 baud.
                    usbC0.Open_Desc("PPZ148C0", 38400);

                    // typ_bat must be set before the loop, because PARAM_DEFAULT reads it.
                    typ_bat = IsExist("MOD_LI") ? Modul.T_SELNEZO_Const.SELNEZO_Baterie.Li : Modul.T_SELNEZO_Const.SELNEZO_Baterie.Pb;

                    foreach (System.Data.DataRow rw in rows)
                    {
                        string par = rw["PARAMETR"].ToString();
                        // Rows with no name, or for which Namereno returns a non-empty string, are
                        // skipped. Several case labels below share one routine that stores all of
                        // their parameters at once.
                        if ((string.IsNullOrEmpty(par)) || (!string.IsNullOrEmpty(Namereno(par))))
                        {
                            continue;
                        }

                        frm.Blikej_gridem(par);
                        // There is no default case, so names not listed are left unmeasured
                        // without an error.
                        switch (par)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "IKL_AKU_MIN":
                            case "IKL_AKU_MAX":
                            case "IZ_D2_MIN":
                            case "IZ_D2_MAX":
                            case "IKL_AKU_DO3_MIN":
                            case "IKL_AKU_DO3_MAX":
                            case "U_CHGSLEEP_HIGH_MIN":
                            case "U_CHGSLEEP_HIGH_MAX":
                            case "CALIB_IZ1P5V_16V5":
                            case "IKL_AKU_SHADED_MIN":
                            case "IKL_AKU_SHADED_MAX":
                            case "U_MPPSET_HIGH_MIN":
                            case "U_MPPSET_HIGH_MAX":
                            case "U_PWRMIN_HIGH_MIN":
                            case "U_PWRMIN_HIGH_MAX":
                            case "CALIB_IZ1P5V_15V5":
                            case "IKL_AKU_SHADED16VL_MIN":
                            case "IKL_AKU_SHADED16VL_MAX":
                            case "U_MPPSET_LOW_MIN":
                            case "U_MPPSET_LOW_MAX":
                            case "U_PWRMIN_LOW_MIN":
                            case "U_PWRMIN_LOW_MAX":
                                IKL_AKU_MIN();
                                break;
                            case "CALIB_IZ1P5V_3_15V5":
                            case "U_AKUMAX_HIGH_MIN":
                            case "U_AKUMAX_HIGH_MAX":
                            case "U_AKUMAX_HIGH_CPU":
                            case "U_LOAD_ON_MIN":
                            case "U_LOAD_ON_MAX":
                            case "CALIB_IZ1P5V_3_16V5":
                            case "U_AKUMAX_LOW_MIN":
                            case "U_AKUMAX_LOW_MAX":
                            case "U_AKUMAX_LOW_CPU":
                            case "U_LOAD_OFF_MIN":
                            case "U_LOAD_OFF_MAX":
                            case "IKL_AKU_ZATREZ_MIN":
                            case "IKL_AKU_ZATREZ_MAX":
                                CALIB_IZ1P5V_3_15V5();
                                break;
                            case "U_UPRS485_MIN":
                            case "U_UPRS485_MAX":
                            case "U_UPRS485_ZAT_MIN":
                            case "U_UPRS485_ZAT_MAX":
                            case "I_UPRS485_ZAT_MIN":
                            case "I_UPRS485_ZAT_MAX":
                            case "R74_MIN":
                            case "R74_MAX":
                            case "I_UPRS485_ZKRAT_MIN":
                            case "I_UPRS485_ZKRAT_MAX":
                                U_UPRS485_MIN();
                                break;
                            case "U_DO1_OFF_MIN":
                            case "U_DO1_OFF_MAX":
                            case "U_DO1_ON_MIN":
                            case "U_DO1_ON_MAX":
                            case "U_DO2_OFF_MIN":
                            case "U_DO2_OFF_MAX":
                            case "U_DO2_ON_MIN":
                            case "U_DO2_ON_MAX":
                                U_DO1_OFF_MIN();
                                break;
                            case "DI1_PULZY_D1":
                            case "DI1_PULZY_D2":
                            case "DI2_PULZY_D1":
                            case "DI2_PULZY_D2":
                                DI1_PULZY_D1();
                                break;
                            case "U_LED_LOADER_MIN":
                            case "U_LED_LOADER_MAX":
                            case "U_LED1_MIN":
                            case "U_LED1_MAX":
                            case "U_LED2_MIN":
                            case "U_LED2_MAX":
                                U_LED_LOADER_MIN();
                                break;
                            case "PARAM_DEFAULT":
                                PARAM_DEFAULT();
                                break;
                            case "TEST_CPU":
                            case "TEST_MOD":
                                // HeliosVER_DPS must run before TEST_CPU, which compares the low
                                // byte of the CPU's ver_hw against verDPS.
                                verDPS = HeliosVER_DPS();
                                TEST_CPU();
                                break;
                        }
                    }
                }
                finally
                {
                    // Closes the tester even when a routine throws, for example on a failed Modbus
                    // read or a serial number mismatch.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Zeroes BINNastav and ZNastav, sets every MUX to VG and every DMUX to 0, prints to
            /// the monitor and waits 200 ms. It does not write a DO frame to the module.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(MUX0.VG, MUX1.VG, MUX2.VG, MUX3.VG, MUX4.VG, MUX5.VG, MUX6.VG, MUX7.VG);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// Powers the module with the STAV1/STAV4 routing and reads regCPU.ver_sw until one
            /// read succeeds.
            /// </summary>
            private static void NastavKomunikaci()
            {
                MUXNastav(MUX0.STAV1, MUX1.STAV4, MUX2.VG, MUX3.VG, MUX4.VG, MUX5.VG, MUX6.VG, MUX7.VG);
                DMUXNastav(4, 6, 0, 0, 0, 0, 0, 0);
                BINNastav(0);
                ZNastav(12, 0);
                wait.ms(1000);

                long tmp;
                for (int j = 0; j < repeatCom; j++)
                {
                    // A stop request returns without throwing, so TEST_CPU goes on to its own
                    // reads.
                    if (frm.StopTest) return;

                    try
                    {
                        MODBUS.Modbus.CtiRegModbus(usbC0, out tmp, AdrModul, regCPU.ver_sw, 1, 1);
                        return;
                    }
                    catch (Exception)
                    {
                        // Only the last of the repeatCom failures becomes an exception; earlier
                        // ones are swallowed and retried after 1 s, which adds up to 19 waits of 1
                        // s plus each read's own time.
                        if (j == repeatCom - 1) throw new Exception("CPU na usbC0 nekomunikuje");
                    }

                    wait.ms(1000);
                }
            }

            /// <summary>
            /// Rámec DIO (22 bajtů jako u elcor3_d_vstupu_zona2_094): výstupy DO1..DO3 v bitech 0..2 prvního bajtu.
            /// </summary>
            private static byte[] GetDO(bool do1, bool do2, bool do3)
            {
                // Only byte 0 carries outputs; for example, GetDO(true, false, true) gives 0x05,
                // and bytes 1–21 stay 0.
                byte[] data = new byte[22];
                data[0] = (byte)((do1 ? 0x01 : 0) | (do2 ? 0x02 : 0) | (do3 ? 0x04 : 0));
                return data;
            }

            /// <summary>
            /// Přečte z FLASH modulu (JLink) délku bajtů od adresy do souboru; modul zůstává napájen.
            /// </summary>
            private static void READ_USER_DATA(string soubor, uint adr, int delka)
            {
                // Sets everything idle except ZNastav(13.5, 0) and waits 1 s before the programmer
                // connects.
                MUXNastav(MUX0.VG, MUX1.VG, MUX2.VG, MUX3.VG, MUX4.VG, MUX5.VG, MUX6.VG, MUX7.VG);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0);
                ZNastav(13.5, 0);
                wait.ms(1000);

                USBFlashProEFM.Inic(cpuType, true);
                USBFlashProEFM.Read_memory(soubor, adr, delka);
                // Run lets the CPU execute again after the read.
                USBFlashProEFM.Run();
            }

            /// <summary>
            /// Nahraje soubor do FLASH modulu (JLink) na adresu a spustí CPU.
            /// </summary>
            private static void DOWNLOAD_FW(string soubor, uint adr)
            {
                USBFlashProEFM.Inic(cpuType, true);
                USBFlashProEFM.Prog_file(soubor, adr);
                USBFlashProEFM.Run();

                // Waits 3 s after Run before OdpojSignal removes power.
                wait.ms(3000);
                OdpojSignal();
            }

            // definice struktur
            // ---------------------------
            struct regCPU
            {
                /// <summary>
                /// Register numbers passed to CtiRegModbus; the trailing comments give the size
                /// columns.
                /// </summary>
                public const byte ver_hw = 0;        // 1R   2   unsigned char   
                public const byte ver_sw = 1;        // 1R   2   unsigned char   
                public const byte vyr_c = 2;        // 2R   2   Unsigned short    
                public const byte calibT = 33;    //        2   unsigned char  

                //registry Modbus: 
                public const UInt16 resetConst = 368;       // 2RW	2									
                /// <summary>
                /// Matches the 374 passed in the ZapisRegModbus and FSCoilModbus calls above.
                /// </summary>
                public const UInt16 heslo = 374;
                public const UInt16 status = 382;           //15R   2   unsigned short  
                public const UInt16 temper = 399;
                public const UInt16 DI1 = 402;              //  //Velikost radku = 98bajtu, hodnoty vstupu DI - 0 = vstup rozpojen
                public const UInt16 DI2 = 408;
            }

            /// <summary>
            /// Checks the CPU status, serial number and hardware version over Modbus and stores
            /// TEST_CPU and TEST_MOD. A serial number or version mismatch throws instead of storing
            /// a result.
            /// </summary>
            private static void TEST_CPU()
	        {
                string met = "TEST_CPU";
                Int64 varInt, varHW;
                Int64 hodnota = 0;
                // Mask of the status bits that may be set for TEST_CPU to pass.
                Int64 sDPSnf = 0x00C32000;

                NastavKomunikaci();

                for (int i = 5; i > 0; i-- ) // pesimisticky test - cekam tak 5 sekund
                {
                    MODBUS.Modbus.CtiRegModbus(Testy.usbC0, out hodnota, AdrModul, regCPU.status, 4, LibFTDI.BytuRegistru.Bytu2);

                    // Bit 22 (0x400000) ends the polling. If it never appears, the last read is
                    // used after five reads and five 1 s waits.
                    if (((UInt32)hodnota & 0x400000) > 0)
                        break;
                    Testy.wait.ms(1000);
                }

                // Stores OK only if no bits outside the mask are set; for example, 0x00402000
                // passes, while 0x00402001 is stored as "Status=0x00402001".
                frm.Uloz_do_table(met, ((hodnota & ~sDPSnf) == 0) ? "OK" : ("Status=0x" + hodnota.ToString("X8")));

                MODBUS.Modbus.CtiRegModbus(Testy.usbC0, out varInt, AdrModul, regCPU.vyr_c, 2, LibFTDI.BytuRegistru.Bytu2);
                // txtVyrC must hold a number, since Convert.ToInt64 throws on other text. The
                // mismatch message shows the module's value padded to 10 digits.
                if (!varInt.Equals(Convert.ToInt64(frm.txtVyrC.Text))) throw new Exception("VYR_C DPS(" + varInt.ToString("0000000000") + ")");

                MODBUS.Modbus.CtiRegModbus(Testy.usbC0, out varHW, AdrModul, regCPU.ver_hw, 1, LibFTDI.BytuRegistru.Bytu2);
                // Only the low byte is compared to verDPS; the high byte is checked below.
                if ((varHW & 0xFF) != verDPS) throw new Exception("ver_hw != " + verDPS);

                
                 met = "TEST_MOD";
                // High byte 0x42 is expected for MOD_PB and 0x4B for MOD_LI. If neither row
                // exists, TEST_MOD is not stored.
                if (Testy.IsExist("MOD_PB"))
                    frm.Uloz_do_table(met,((varHW & 0xFF00) == 0x4200) ? "MOD_PB" : "ERR");
                else if (Testy.IsExist("MOD_LI"))
                    frm.Uloz_do_table(met, ((varHW & 0xFF00) == 0x4B00) ? "MOD_LI" : "ERR");
                    
        }

        }
}
}
