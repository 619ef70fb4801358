/*
 * Runs production test steps for two boards on a shared tester. In the CLO_d_proud_vystupu steps,
 * each measurement follows one pattern: route signals with MUXNastav and DMUXNastav, set supply,
 * binary outputs and meter mode, wait to settle, read once, then store the same value under a _MIN
 * and a _MAX name. Each step ends with OdpojSignal. In d_prevodniku_EDT124_TSYS03, Parametry opens
 * the tester and walks the selected, unmeasured grid rows, dispatching each name to a step method.
 * TS_ID fills the static TempSensorID, which INI_PARAM and EEPROM_CHCK later read, so TS_ID has to
 * run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Tester;
using static Testovani.Testy.d_prevodniku_EDT124;

namespace Testovani
{
    internal static partial class Testy
	{
        public static partial class CLO_d_proud_vystupu
        {
            /// <summary>
            /// Calibrates the Z1P path at 3.0 V and measures currents and test-point voltages at
            /// that supply. The KalibZ1q result is stored with 3 decimals and the readings with 2.
            /// DMUXNastav takes one value per multiplexer, in the same order as MUXNastav. Here
            /// only the fifth value, for MUX4, is nonzero. The 2 s wait before calibrating is
            /// longer than the 100 ms waits before the plain reads.
            /// </summary>
            private static void KALIBZ1P_3V()
			{
				string name = "KALIBZ1P_3V";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.not_connected, Tester.MUX4.Z1P, Tester.MUX5.not_connected, Tester.MUX6.MUX0, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 0, 0, 0, 5, 0, 0, 0);
				Testy.ZNastav(0.0, 3.0);
				Testy.BINNastav(BINPIN.BIN5, true);
				Testy.BINNastav(BINPIN.PIN7, true);
				Testy.MNastav(MERVST.MERENI_U, 0);
				Testy.wait.ms(2000L);
				double value = Testy.KalibZ1q(3.0, 0.2);
				// Applies the 3.0 V setting again once KalibZ1q returns, so the readings that
				// follow start from this setpoint.
				Testy.ZNastav(0.0, 3.0);
				Testy.frm.Uloz_do_table(name, value.ToString(), 3);
				name = "I_IN_OFF_3V_MIN";
				// Only the meter mode changes for the first current reading, so it uses the
				// routing and supply already set for calibration.
				Testy.MNastav(MERVST.MERENI_I, 0);
				Testy.wait.ms(100L);
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				// Writes the same reading to the MIN and MAX rows, so one measurement fills both
				// the lower-bound and upper-bound entries.
				Testy.frm.Uloz_do_table("I_IN_OFF_3V_MAX", value.ToString(), 2);
				name = "U_TP21_3V_MIN";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.TP21, Tester.MUX3.not_connected, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.MUX0, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0);
				Testy.MNastav(MERVST.MERENI_U, 0);
				Testy.wait.ms(100L);
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("U_TP21_3V_MAX", value.ToString(), 2);
				name = "U_TP16_3V_MIN";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.not_connected, Tester.MUX4.not_connected, Tester.MUX5.TP16, Tester.MUX6.MUX0, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 0, 0);
				Testy.MNastav(MERVST.MERENI_U, 0);
				Testy.wait.ms(100L);
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("U_TP16_3V_MAX", value.ToString(), 2);
				name = "U_TP17_3V_MIN";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.TP17, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.MUX0, Tester.MUX7.not_connected);
				// Two DMUX values are nonzero here, for MUX3 (TP17) and MUX6. The first supply
				// output is raised to 5.0 V and PIN4 is switched on, and the wait grows to 1 s
				// because of these extra changes.
				Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 7, 0);
				Testy.ZNastav(5.0, 3.0);
				Testy.BINNastav(BINPIN.PIN4, true);
				Testy.MNastav(MERVST.MERENI_U, 0);
				Testy.wait.ms(1000L);
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("U_TP17_3V_MAX", value.ToString(), 2);
				name = "I_IN_ON_3V_MIN";
				// Disconnects every input except MUX7.I, which is selected with DMUX value 1, and
				// reads current in the state set up by the TP17 step.
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.not_connected, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.not_connected, Tester.MUX7.I);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1);
				Testy.MNastav(MERVST.MERENI_I, 0);
				Testy.wait.ms(1000L);
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("I_IN_ON_3V_MAX", value.ToString(), 2);
				name = "U_TP17_3V_ON_MIN";
				// Keeps MUX7.I routed (DMUX 1) while TP17 is read, so the TP17 voltage is measured
				// with the current path still in place.
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.TP17, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.MUX0, Tester.MUX7.I);
				Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 7, 1);
				Testy.MNastav(MERVST.MERENI_U, 0);
				Testy.wait.ms(100L);
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("U_TP17_3V_ON_MAX", value.ToString(), 2);
				OdpojSignal();
			}

			/// <summary>
			/// Follows the same calibration and reading pattern as KALIBZ1P_3V, but at 14.8 V. The
			/// order differs: the ON current is read before TP21, TP21 is read with MUX7.I still
			/// connected, and no TP17 readings are taken.
			/// </summary>
			private static void KALIBZ1P_15V()
			{
				string name = "KALIBZ1P_15V";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.not_connected, Tester.MUX4.Z1P, Tester.MUX5.not_connected, Tester.MUX6.MUX0, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 0, 0, 0, 5, 0, 0, 0);
				Testy.ZNastav(0.0, 14.8);
				Testy.BINNastav(BINPIN.BIN5, true);
				Testy.BINNastav(BINPIN.PIN7, true);
				Testy.MNastav(MERVST.MERENI_U, 0);
				Testy.wait.ms(2000L);
				double value = Testy.KalibZ1q(14.8, 0.2);
				Testy.ZNastav(0.0, 14.8);
				Testy.frm.Uloz_do_table(name, value.ToString(), 3);
				name = "I_IN_OFF_15V_MIN";
				Testy.MNastav(MERVST.MERENI_I, 0);
				Testy.wait.ms(100L);
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("I_IN_OFF_15V_MAX", value.ToString(), 2);
				name = "I_IN_ON_15V_MIN";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.not_connected, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.not_connected, Tester.MUX7.I);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1);
				Testy.MNastav(MERVST.MERENI_I, 0);
				Testy.wait.ms(100L);
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("I_IN_ON_15V_MAX", value.ToString(), 2);
				name = "U_TP21_15V_MIN";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.TP21, Tester.MUX3.not_connected, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.MUX0, Tester.MUX7.I);
				Testy.DMUXNastav(0, 0, 5, 0, 0, 0, 0, 1);
				Testy.MNastav(MERVST.MERENI_U, 0);
				Testy.wait.ms(100L);
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("U_TP21_15V_MAX", value.ToString(), 2);
				name = "U_TP16_15V_MIN";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.not_connected, Tester.MUX4.not_connected, Tester.MUX5.TP16, Tester.MUX6.MUX0, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 0, 0);
				Testy.MNastav(MERVST.MERENI_U, 0);
				Testy.wait.ms(100L);
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("U_TP16_15V_MAX", value.ToString(), 2);
				OdpojSignal();
			}

			/// <summary>
			/// Sets no multiplexer routing of its own, so it measures current through whatever
			/// routing is in effect when it is called. Only the 15.0 V second supply output, BIN6
			/// and PIN7 are applied.
			/// </summary>
			private static void I_Z2N_15V_MIN()
			{
				string name = "I_Z2N_15V_MIN";
				Testy.ZNastav(0.0, 15.0);
				Testy.BINNastav(BINPIN.BIN6, true);
				Testy.BINNastav(BINPIN.PIN7, true);
				Testy.MNastav(MERVST.MERENI_I, 0);
				Testy.wait.ms(1000L);
				double value;
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("I_Z2N_15V_MAX", value.ToString(), 2);
				OdpojSignal();
			}

			/// <summary>
			/// Calibrates the Z0N path with the tester-level KalibZ0q at 7.0 V and then takes a
			/// current reading and the TP1 voltage. MNastav is set to REKNI during calibration
			/// rather than to a measuring mode.
			/// </summary>
			private static void KALIBZ0P_40V()
			{
				string name = "KALIBZ0P_40V";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.not_connected, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.MUX0, Tester.MUX7.Z0N);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
				Testy.ZNastav(7.0, 0.0);
				Testy.MNastav(MERVST.REKNI, 0);
				Testy.wait.ms(2000L);
				Testy.tester.KalibZ0q(0.8510638, 7.0, 0.02);
				// Scales the calibration factor by 47 in place, so the stored KALIBZ0P_40V value
				// and any later use of Z0qKalib see the scaled figure.
				Testy.tester.Z0qKalib *= 47.0;
				Testy.ZNastav(7.0, 0.0);
				Testy.frm.Uloz_do_table(name, Testy.tester.Z0qKalib.ToString(), 3);
				name = "I_L20_40V_MIN";
				// Adds PIN8 on top of the calibration setup and reads through the MERENI_I_FUJI
				// current mode, with a 2 s settle time.
				Testy.BINNastav(BINPIN.PIN8, true);
				Testy.MNastav(MERVST.MERENI_I_FUJI, 0);
				Testy.wait.ms(2000L);
				double value;
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("I_L20_40V_MAX", value.ToString(), 2);
				name = "U_TP1_MIN";
				Testy.MUXNastav(Tester.MUX0.TP1, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.not_connected, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.MUX0, Tester.MUX7.not_connected);
				Testy.DMUXNastav(2, 0, 0, 0, 0, 0, 7, 0);
				Testy.MNastav(MERVST.MERENI_U, 0);
				Testy.wait.ms(2000L);
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("U_TP1_MAX", value.ToString(), 2);
				OdpojSignal();
			}

			/// <summary>
			/// Measures two voltages on input P, the first routed through MUX7 (DMUX 4) and the
			/// second through MUX5 (DMUX 3), both with MUX6 at 7.
			/// </summary>
			private static void U_LED_ERROR_MIN()
			{
				string name = "U_LED_ERROR_MIN";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.not_connected, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.MUX0, Tester.MUX7.P);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 7, 4);
				// Calls the Testy-level KalibZ0q with both arguments zero before the 15 V supply
				// is applied. This is a separate call from tester.KalibZ0q in KALIBZ0P_40V.
				Testy.KalibZ0q(0.0, 0.0);
				Testy.ZNastav(15.0, 0.0);
				Testy.wait.ms(100L);
				// PIN4 is switched on after a 100 ms pause that follows the supply change, and the
				// reading waits a further 1 s.
				Testy.BINNastav(BINPIN.PIN4, true);
				Testy.MNastav(MERVST.MERENI_U, 0);
				Testy.wait.ms(1000L);
				double value;
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("U_LED_ERROR_MAX", value.ToString(), 2);
				name = "U_LED_DATA_MIN";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.not_connected, Tester.MUX4.not_connected, Tester.MUX5.P, Tester.MUX6.MUX0, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 3, 7, 0);
				Testy.MNastav(MERVST.MERENI_U, 0);
				Testy.wait.ms(100L);
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("U_LED_DATA_MAX", value.ToString(), 2);
				OdpojSignal();
			}

			/// <summary>
			/// Measures a resistance on MUX7.D (DMUX 3). The value comes from CekejNaInterval,
			/// which receives the parameter name and three long timing arguments, instead of a
			/// single MCti read.
			/// </summary>
			private static void R16_MIN()
			{
				string name = "R16_MIN";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.not_connected, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.MUX0, Tester.MUX7.D);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);
				Testy.MNastav(MERVST.MERENI_R, 0);
				Testy.wait.ms(500L);
				double value;
				Testy.CekejNaInterval(name, out value, 2, 100L, 5000L, 200L);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("R16_MAX", value.ToString(), 2);
				OdpojSignal();
			}

			/// <summary>
			/// Measures two line currents in the MERENI_I_FUJI mode. The 10 mA reading first
			/// settles for 1 s with MUX3.MERENI and MUX5.ZATIZE routed, then switches to
			/// MUX3.MERENI2 with MUX5 disconnected. The DMUX values stay at 0,7,0,7,0,7,0,0
			/// throughout.
			/// </summary>
			private static void I_L20_10mA_MIN()
			{
				string name = "I_L20_10mA_MIN";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.LINE20, Tester.MUX2.not_connected, Tester.MUX3.MERENI, Tester.MUX4.not_connected, Tester.MUX5.ZATIZE, Tester.MUX6.not_connected, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 7, 0, 7, 0, 7, 0, 0);
				Testy.ZNastav(12.0, 5.0);
				Testy.BINNastav(BINPIN.PIN4, true);
				Testy.BINNastav(BINPIN.BIN5, true);
				Testy.MNastav(MERVST.MERENI_I_FUJI, 0);
				Testy.wait.ms(1000L);
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.LINE20, Tester.MUX2.not_connected, Tester.MUX3.MERENI2, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.not_connected, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 7, 0, 7, 0, 7, 0, 0);
				double value;
				Testy.CekejNaInterval(name, out value, 2, 100L, 5000L, 500L);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("I_L20_10mA_MAX", value.ToString(), 2);
				name = "I_L20_20mA_MIN";
				// Moves MUX1 to LINE20_2 and restores MERENI and ZATIZE for the 20 mA reading.
				// There is no separate wait, so settling is left to CekejNaInterval.
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.LINE20_2, Tester.MUX2.not_connected, Tester.MUX3.MERENI, Tester.MUX4.not_connected, Tester.MUX5.ZATIZE, Tester.MUX6.not_connected, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 7, 0, 7, 0, 7, 0, 0);
				Testy.CekejNaInterval(name, out value, 2, 100L, 5000L, 500L);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("I_L20_20mA_MAX", value.ToString(), 2);
				OdpojSignal();
			}

			/// <summary>
			/// Runs the CLO line checks: quiescent current, input current and two line currents,
			/// followed by an operator LED check. Each step before the LED check changes only what
			/// differs from the previous one. CLO_I_IN reuses the quiescent routing and only adds
			/// 5.0 V on the first supply output.
			/// </summary>
			private static void CLO_I_klid_L20_MIN()
			{
				string name = "CLO_I_klid_L20_MIN";
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.LINE20, Tester.MUX2.DV, Tester.MUX3.MERENI, Tester.MUX4.DV_CLO, Tester.MUX5.ZATIZE, Tester.MUX6.not_connected, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 7, 2, 7, 5, 7, 0, 0);
				Testy.ZNastav(0.0, 12.0);
				Testy.wait.ms(100L);
				Testy.MNastav(MERVST.REKNI, 0);
				Testy.wait.ms(2000L);
				double value;
				// Uses the CekejNaInterval overload with an extra 10.0 argument and a trailing
				// true, unlike the shorter form used in R16_MIN and I_L20_10mA_MIN.
				Testy.CekejNaInterval(name, out value, 10.0, 2, 100L, 5000L, 500L, true);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("CLO_I_klid_L20_MAX", value.ToString(), 2);
				name = "CLO_I_IN_MIN";
				Testy.ZNastav(5.0, 12.0);
				Testy.wait.ms(100L);
				Testy.MNastav(MERVST.MERENI_I_FUJI, 0);
				Testy.wait.ms(2000L);
				Testy.MCti(out value);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("CLO_I_IN_MAX", value.ToString(), 2);
				name = "CLO_L20_5mA_MIN";
				// Replaces ZATIZE with TEST on MUX5 and puts the meter back to REKNI after the
				// FUJI current reading.
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.LINE20, Tester.MUX2.DV, Tester.MUX3.MERENI, Tester.MUX4.DV_CLO, Tester.MUX5.TEST, Tester.MUX6.not_connected, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 7, 2, 7, 5, 7, 0, 0);
				Testy.MNastav(MERVST.REKNI, 0);
				Testy.wait.ms(1000L);
				Testy.CekejNaInterval(name, out value, 10.0, 2, 100L, 5000L, 500L, true);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("CLO_L20_5mA_MAX", value.ToString(), 2);
				name = "CLO_L20_15mA_MIN";
				// Differs from the 5 mA step only in MUX3, which is set to MERENI2 instead of
				// MERENI.
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.LINE20, Tester.MUX2.DV, Tester.MUX3.MERENI2, Tester.MUX4.DV_CLO, Tester.MUX5.TEST, Tester.MUX6.not_connected, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 7, 2, 7, 5, 7, 0, 0);
				Testy.MNastav(MERVST.REKNI, 0);
				Testy.wait.ms(1000L);
				Testy.CekejNaInterval(name, out value, 10.0, 2, 100L, 5000L, 500L, true);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("CLO_L20_15mA_MAX", value.ToString(), 2);
				name = "CLO_TEST_LED";
				// Counts down from 15 to 0 inclusive, giving at most 16 passes with a 2 s wait
				// each. Because the count starts odd, the first pass takes the else branch. For
				// example, 15 shows CLO_LED2.png with MERENI2, 14 shows CLO_LED1.png with MERENI,
				// and so on.
				double remaining = 15.0;
				// The form's stav flag supplies the result, and its hide flag lets the loop finish
				// early.
				FormTestObrazek formTestObrazek = new FormTestObrazek();
				formTestObrazek.btnOK.Focus();
				while (remaining >= 0.0)
				{
					// Exact comparison works here because remaining only holds whole numbers stepped by
					// 1.0.
					if (remaining % 2.0 == 0.0)
					{
						formTestObrazek.pictureBox2.Image = Image.FromFile(Application.StartupPath + "\\Images\\CLO_LED1.png");
						Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.LINE20, Tester.MUX2.DVLED, Tester.MUX3.MERENI, Tester.MUX4.DV_CLO, Tester.MUX5.TEST, Tester.MUX6.not_connected, Tester.MUX7.not_connected);
						Testy.DMUXNastav(0, 7, 2, 7, 5, 7, 0, 0);
						Testy.wait.ms(2000L);
					}
					else
					{
						formTestObrazek.pictureBox2.Image = Image.FromFile(Application.StartupPath + "\\Images\\CLO_LED2.png");
						Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.LINE20, Tester.MUX2.DVLED, Tester.MUX3.MERENI2, Tester.MUX4.DV_CLO, Tester.MUX5.TEST, Tester.MUX6.not_connected, Tester.MUX7.not_connected);
						Testy.DMUXNastav(0, 7, 2, 7, 5, 7, 0, 0);
						Testy.wait.ms(2000L);
					}
					// The form is shown only after the first routing change and its 2 s wait, so
					// the operator first sees it already in the LED2 state.
					formTestObrazek.Show();
					remaining -= 1.0;
					formTestObrazek.pictureBox2.Refresh();
					// Leaves the loop as soon as the form reports hide or the test run is stopped.
					// Otherwise the loop ends after the last pass at 0.
					if (formTestObrazek.hide || Testy.frm.StopTest)
					{
						formTestObrazek.Hide();
						break;
					}
				}
				formTestObrazek.Hide();
				// Records only the form's stav flag, as OK or ERR, whether the loop ended early or
				// ran all its passes.
				Testy.frm.Uloz_do_table(name, formTestObrazek.stav ? "OK" : "ERR");
				OdpojSignal();
			}
        }

        public static partial class d_prevodniku_EDT124_TSYS03
        {
            /// <summary>
            /// Holds the sensor ID that TS_ID reads. INI_PARAM refuses to run while it is 0, and
            /// EEPROM_CHCK compares against it. Parametry never resets it, so it keeps its last
            /// value until TS_ID runs again.
            /// </summary>
            private static ulong TempSensorID;
            /// <summary>
            /// Holds the serial number parsed from txtVyrC in Parametry. Both EEPROM images are
            /// built with it.
            /// </summary>
            private static uint vyrC = 0;

            /// <summary>
            /// Tests the selected rows of the grid's DataTable in grid order, calling one step
            /// method per parameter name. The tester and the PPZ148C0 USB device are opened first,
            /// and the finally block always calls Tester_Close, even when an exception escapes a
            /// step.
            /// </summary>
            public static void Parametry()
            {
                DataTable tableTest = (DataTable)frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is hidden, the filter is empty, and DataTable.Select
                    // with an empty filter returns every row.
                    DataRow[] radky = tableTest.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (radky == null || radky.Length.Equals(0))
                        return;
                    Testy.Tester_Open("PPZ369", 10);
                    Testy.usbC0.Open_Desc("PPZ148C0", 38400u);
                    // The serial number is checked only after the devices are opened, so a bad
                    // txtVyrC value throws from inside the try and the tester still gets closed.
                    if (!uint.TryParse(frm.txtVyrC.Text, out vyrC))
                        throw new System.Exception("VYR_C mimo rozsah!");
                    foreach (DataRow dataRow in radky)
                    {
                        string parametr = dataRow["PARAMETR"].ToString();
                        // Skips rows with no name and rows for which Namereno already returns a
                        // non-empty string. Several names map to one method, for example TS_ID
                        // also writes T_MIN, T_MAX, IKL_MIN and IKL_MAX. This check is what can
                        // keep those rows from starting that method again.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Testy.Namereno(parametr)))
                            continue;
                        frm.Blikej_gridem(parametr);
                        // Unknown names fall to default and are ignored. Because rows run in grid
                        // order, the TS_ID row must come before INI_PARAM, or INI_PARAM throws
                        // while TempSensorID is still 0.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Testy.Tester_identif();
                                continue;
                            case "VER_DPS":
                                Testy.VER_DPS();
                                continue;
                            case "TS_ID":
                            case "T_MIN":
                            case "T_MAX":
                            case "IKL_MIN":
                            case "IKL_MAX":
                                TS_ID();
                                continue;
                            case "INI_PARAM":
                            case "INI_PARAM_CHCK":
                                INI_PARAM();
                                continue;
                            case "EEPROM_CHCK":
                                EEPROM_CHCK();
                                continue;
                            case "SIGN_CHECK":
                                SIGN_CHECK();
                                continue;
                            case "IZOL_STINENI_MIN":
                                IZOL_STINENI_MIN();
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
			/// Returns the fixture to a rest state: binary outputs cleared, both supply outputs at
			/// 0, only MUX6.MUX0 routed and all DMUX values 0. It then logs the power-off message
			/// and waits 200 ms, so every step that calls it hands the next step the same starting
			/// state.
			/// </summary>
			private static void OdpojSignal()
			{
				Testy.BINNastav(0);
				Testy.ZNastav(0.0, 0.0);
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.not_connected, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.MUX0, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				Testy.MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
				Testy.wait.ms(200L);
			}

			/// <summary>
			/// Reads the sensor's ID and temperature over the tester's serial function, with each
			/// reply checked by CRC, then measures the supply current. The board is powered at 3.6
			/// V with MUX2, MUX3 and MUX6 on DVTS and BIN set to 1.
			/// </summary>
			private static void TS_ID()
			{
				string name = "TS_ID";
				double value = 0.0;
				byte[] sensorId = new byte[8];
				byte[] bytes;
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.DVTS, Tester.MUX3.DVTS, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.DVTS, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);
				Testy.BINNastav(1);
				Testy.MNastav(MERVST.MERENI_I_FUJI, 0);
				Testy.ZNastav(3.6, 0.0);
				Testy.wait.ms(300L);
				// The second and third SProvedNova arguments match the number of bytes sent and
				// the number expected back: this call sends two bytes and reads none, and the next
				// sends one byte and expects four.
				Testy.SProvedNova(SFUNKCE.RW_normalni, 2, 0, new byte[]
				{
					128,
					10
				}, out bytes);
				Testy.SProvedNova(SFUNKCE.RW_normalni, 1, 4, new byte[]
				{
					129,
				}, out bytes);
				if (bytes.Length.Equals(0))
					throw new System.Exception("Chyba komunikace!");
				// Places the three ID bytes in reverse order at the low end of an 8-byte buffer.
				// On a little-endian machine ToUInt64 then gives bytes[0]<<16 | bytes[1]<<8 |
				// bytes[2]. For example, a reply of 0x12,0x34,0x56 is stored as the hex string
				// "123456".
				sensorId[7] = 0; sensorId[6] = 0; sensorId[5] = 0; sensorId[4] = 0; sensorId[3] = 0;
				sensorId[2] = bytes[0]; sensorId[1] = bytes[1]; sensorId[0] = bytes[2];
				// The fourth reply byte is the CRC over the first three, and the ID is stored only
				// if it matches.
				bool idCrcOk = CRC(new byte[]
				{
					bytes[0],
					bytes[1],
					bytes[2]
				}, bytes[3]);
				if (!idCrcOk)
					throw new System.Exception("Nesouhlasi CRC zprav!");
				TempSensorID = System.BitConverter.ToUInt64(sensorId, 0);
				frm.Uloz_do_table(name, TempSensorID.ToString("X"));
				
				Testy.wait.ms(100L);
				name = "T_MIN";
				Testy.wait.ms(100L);
				// Sends two commands 50 ms apart and then requests three bytes: two data bytes and
				// their CRC.
				Testy.SProvedNova(SFUNKCE.RW_normalni, 2, 0, new byte[]
				{
					128,
					70
				}, out bytes);
				Testy.wait.ms(50L);
				Testy.SProvedNova(SFUNKCE.RW_normalni, 2, 0, new byte[]
				{
					128,
					0
				}, out bytes);
				Testy.SProvedNova(SFUNKCE.RW_normalni, 1, 3, new byte[]
				{
					129
				}, out bytes);
				bool tempCrcOk = CRC(new byte[]
				{
					bytes[0],
					bytes[1]
				}, bytes[2]);
				if (!tempCrcOk)
					throw new System.Exception("Nesouhlasi CRC zprav!");
				// Swapping the bytes before ToUInt16 makes bytes[0] the high byte. For example,
				// 0x5A,0x3C gives the raw value 0x5A3C, which CalcTemp converts.
				value = CalcTemp(System.BitConverter.ToUInt16(new byte[]
				{
					bytes[1],
					bytes[0]
				}, 0));
				frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("T_MAX", value.ToString(), 2);
				name = "IKL_MIN";
				// Disconnects every multiplexer, including MUX6, before powering at 3.6 V. The
				// current is then the average from CtiPrumer after MCtiWait, not a single read.
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.not_connected, Tester.MUX3.not_connected, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.not_connected, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				Testy.BINNastav(1);
				Testy.MNastav(MERVST.MERENI_I_FUJI, 0);
				Testy.ZNastav(3.6, 0.0);
				Testy.MCtiWait(2000L);
				Testy.CtiPrumer(out value, 100L, 300L);
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.frm.Uloz_do_table("IKL_MAX", value.ToString(), 2);
				OdpojSignal();
			}

			/// <summary>
			/// Writes a freshly built EEPROM image containing the serial number, the board version
			/// from UserVER_DPS and the sensor ID to I2C address 0xA6 at offset 0. It then reads
			/// back eeprom.size bytes and compares them byte for byte with a new Serialize() call.
			/// </summary>
			private static void INI_PARAM()
			{
				string name = "INI_PARAM";
				double value = 0.0;
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.DVTS, Tester.MUX3.DVTS, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.DVTS, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);
				Testy.BINNastav(1);
				Testy.MNastav(MERVST.MERENI_I_FUJI, 0);
				Testy.ZNastav(3.6, 0.0);
				Testy.wait.ms(100L);
				if (TempSensorID.Equals(0UL))
					throw new System.Exception("TempSensorID = 0 !");
				EEPROM.EEPROM_EDT124_TSYS03 eeprom = new EEPROM.EEPROM_EDT124_TSYS03(vyrC, System.Convert.ToByte(Testy.UserVER_DPS()), TempSensorID);
				Testy.ZapisI2C(0xA6, 0, eeprom.Serialize(), 16);
				// Stores 0 for INI_PARAM because value is never changed here. The pass or fail
				// result is the INI_PARAM_CHCK comparison.
				Testy.frm.Uloz_do_table(name, value.ToString(), 2);
				Testy.wait.ms(100L);
				name = "INI_PARAM_CHCK";
				byte[] readBack = new byte[eeprom.size];
				Testy.CteniI2C(0xA6, 0, ref readBack, readBack.Length, 16);
				Testy.frm.Uloz_do_table(name, Enumerable.SequenceEqual<byte>(readBack, eeprom.Serialize()) ? "OK" : "ERR", 2);
				OdpojSignal();
			}

			/// <summary>
			/// Reads the EEPROM at 0xA6 into a blank image and checks that its serial number and
			/// sensor ID equal vyrC and TempSensorID. There is no zero check on TempSensorID here,
			/// so the expected ID is whatever TS_ID last stored, or 0 if it has not run since the
			/// program started.
			/// </summary>
			private static void EEPROM_CHCK()
			{
				Testy.MUXNastav(Tester.MUX0.not_connected, Tester.MUX1.not_connected, Tester.MUX2.DVTS, Tester.MUX3.DVTS, Tester.MUX4.not_connected, Tester.MUX5.not_connected, Tester.MUX6.DVTS, Tester.MUX7.not_connected);
				Testy.DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);
				Testy.BINNastav(1);
				Testy.MNastav(MERVST.MERENI_I_FUJI, 0);
				Testy.ZNastav(3.6, 0.0);
				Testy.wait.ms(100L);
				string name = "EEPROM_CHCK";
				// The version byte is given as 0 because the comparison below reads only the
				// serial number and the sensor ID.
				EEPROM.EEPROM_EDT124_TSYS03 expected = new EEPROM.EEPROM_EDT124_TSYS03(vyrC, 0, TempSensorID);
				EEPROM.EEPROM_EDT124_TSYS03 stored = new EEPROM.EEPROM_EDT124_TSYS03(0U, 0, 0UL);
				byte[] Data = new byte[stored.size];
				Testy.CteniI2C(0xA6, 0, ref Data, Data.Length, 16);
				stored.Deserialize(Data);
				bool matches = expected.factory.Regs.SerialNumber.Equals(stored.factory.Regs.SerialNumber) && Enumerable.SequenceEqual<byte>(expected.factory.TempSensorID, stored.factory.TempSensorID);
				Testy.frm.Uloz_do_table(name, matches ? "OK" : "ERR", 2);
				OdpojSignal();
			}
        }
    }
}
