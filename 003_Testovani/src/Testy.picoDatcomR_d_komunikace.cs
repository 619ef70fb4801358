/*
 * Runs a series of private test steps, each of which configures the tester through Testy calls,
 * reads one or more values, and records them through frm. A step sets a pattern with BINNastav,
 * sets up MUXNastav and DMUXNastav, picks a mode with MNastav and a value with ZNastav, waits, and
 * then reads through CekejNaIntervalPrumerMin, CekejNaHodnotu, CekejNaInterval, CtiPrumer or MCti.
 * Settings persist from one sub-step to the next, so later sub-steps change only what differs, and
 * moving or dropping a call changes what every later reading sees. Most readings are written with
 * Uloz_do_table under both a _MIN name and the matching _MAX name. Several steps correct the
 * ZNastav value from readings, first with KalibraceU and then with a difference correction. IVST
 * is the only step here that talks to the modem, and it throws Exception when the modem does not
 * respond as expected.
 */
using System;
using System.Windows.Forms;

using Tester;

namespace Testovani
{
	static partial class Testy
	{
		public static partial class picoDatcomR_d_komunikace
		{
			#region BAREVNE TESTY,FUNKCE a POD_FUNKCE 
			#region 2. Test - IVST 
			/// <summary>
			/// IVST_1.8_MIN - 1.8V
			/// IVST_3.7_MIN - 3.7V
			/// </summary>
			private static void IVST()
			{
				string TestName = "IVST_1.8_MIN";
				double Namereno_hodnota = 0;

				// PrepModemBd is called with four rates, and a false result aborts the step with
				// an Exception before any tester setting is touched.
				if (!PrepModemBd(38400, 38400, 115200, 4800))
					throw new Exception("Nepodařilo se přepnout modem na 38400Bd");

				MonitorPrint("\r\n==========\r\n" + "čekání na " + "\r\n" + OK_SYSHALT.Trim());

				// OK_SYSHALT must be confirmed before the measurement settings below are applied;
				// a false result throws, and the message carries the trimmed OK_SYSHALT text.
				if (!ModemAnswer(usbC0, usbC1, SYSHALT, OK_SYSHALT, repeatRead))
					throw new Exception("AT příkaz nepotvrzen " + OK_SYSHALT.Trim());

				// 0x802 is 2048 + 2, so bits 11 and 1 are set; most steps in this file start from
				// this pattern.
				Testy.BINNastav(0x802);                     //100000000010
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF,MUX3.OFF, MUX4.ON, MUX5.OFF, MUX6.OFF, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 0, 0,
					0, 0, 0, 0);
				Testy.MNastav(MERVST.V, 0);
				Testy.ZNastav(1.8, 0);
			  
				// The single reading is stored under both the _MIN name and the _MAX name, so both
				// entries get the same number.
				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("IVST_1.8_MAX", Namereno_hodnota.ToString(), 3);

				// The second point reuses every setting from the first and changes only ZNastav,
				// so the MUX, DMUX and MNastav state must still be in place here.
				TestName = "IVST_3.7_MIN";
							  
				Testy.ZNastav(3.7, 0);
				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("IVST_3.7_MAX", Namereno_hodnota.ToString(), 3);

			}
			#endregion

			#region 4. Test - UNAP38( J11 - 3.6V)  
			/// <summary>
			/// UNAP38_1.8_MIN - 1.8V
			/// UNAP38_3.7_MIN - 3.7V
			/// </summary>
			private static void UNAP38()
			{
				string TestName = "UNAP38_1.8_MIN";
				double Namereno_hodnota = 0;

				Testy.BINNastav(0x802);                     //100000000010
							 
				// Here ZNastav is called before MUXNastav and DMUXNastav, which is the reverse of
				// the order used in IVST.
				Testy.ZNastav(1.8, 0);
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.ON, MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 0, 2,
					0, 0, 0, 0);
				// Mode A is used here, where IVST used mode V.
				Testy.MNastav(MERVST.A, 0);
				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("UNAP38_1.8_MAX", Namereno_hodnota.ToString(), 3);

				TestName = "UNAP38_3.7_MIN";
				Testy.ZNastav(3.7, 0);

				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("UNAP38_3.7_MAX", Namereno_hodnota.ToString(), 3);
			}
			#endregion

			#region 6. Test - UNAP38_J10 ON-OFF 
			/// <summary>
			/// UNAP38_J10_3.6_ON_MIN
			/// UNAP38_J10_3.6_OFF
			/// </summary>
			private static void UNAP38_J10_ON_OFF()
			{
				string TestName = "UNAP38_J10_3.6_ON_MIN";
				double Namereno_hodnota = 0;

				Testy.BINNastav(0x802);                     //100000000010
				// The setup matches UNAP38 except that ZNastav gets 3.6.
				Testy.ZNastav(3.6, 0);
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.ON, MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.OFF);

				Testy.DMUXNastav(
					0, 0, 0, 2,
					0, 0, 0, 0);
				Testy.MNastav(MERVST.A, 0);

				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("UNAP38_J10_3.6_ON_MAX", Namereno_hodnota.ToString(), 3);

				//Odpojeni 3.6V
				TestName = "UNAP38_J10_3.6_OFF";
				// 0x842 is 0x802 plus 0x40, so only bit 6 changes and the other settings stay as
				// they were; the result is stored under one name, with no _MAX entry.
				Testy.BINNastav(0x842);                     //100001000010
				Testy.CekejNaHodnotu(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
			}
			#endregion

			#region 7. Test - UNAP38_J31 ON-OFF  
			/// <summary>
			/// UNAP38_J31_3.6_ON_MIN
			/// UNAP38_J31_3.6_OFF
			/// </summary> 
			private static void UNAP38_J31_ON_OFF()
			{
				string TestName = "UNAP38_J31_3.6_ON_MIN";
				double Namereno_hodnota = 0;

				// The configuration is identical to UNAP38_J10_ON_OFF; only the table names
				// differ.
				Testy.BINNastav(0x802);                     //100000000010
				Testy.ZNastav(3.6, 0);
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.ON, MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.OFF);

				Testy.DMUXNastav(
					0, 0, 0, 2,
					0, 0, 0, 0);
				Testy.MNastav(MERVST.A, 0);
				
				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("UNAP38_J31_3.6_ON_MAX", Namereno_hodnota.ToString(), 3);

				//Odpojeni 3.6V
				TestName = "UNAP38_J31_3.6_OFF";
				Testy.BINNastav(0x842);                     //100001000010
				Testy.CekejNaHodnotu(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
			}
			#endregion

			#region 11. Test - I_LIM & UMP28_ILIM, UMP3_ILIM, UMP4_ILIM 
			/// <summary>
			/// I_LIM_MIN 
			/// UMP28_ILIM_MIN 
			/// UMP3_ILIM_MIN 
			/// UMP4_ILIM_MIN 
			/// </summary>
			private static void U_I_LIM()
			{
				string TestName = "I_LIM_MIN";
				double Namereno_hodnota = 0;
				double Namereno_hodnota0 = 0;

				Testy.BINNastav(0x802);                     //100000000010
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.ON, MUX3.ON, MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.OFF);

				Testy.DMUXNastav(
					0, 0, 0, 3,
					0, 0, 2, 0);
				Testy.MNastav(MERVST.A, 0);
				Testy.ZNastav(2.5, 0);
				// The reading returned here is overwritten by MCti two lines below, so this call
				// serves only to wait for the value between 2.1 and 2.3, with the arguments 500
				// and 10000.
				Testy.CekejNaInterval(out Namereno_hodnota0, 2.1, 2.3, 500, 10000);
				// A fixed 5000 ms pause comes before the reading that feeds KalibraceU.
				Testy.wait.ms(5000);
				Testy.MCti(out Namereno_hodnota0);
				// KalibraceU receives the target 2.5 and the current reading, and its result
				// becomes the new ZNastav value.
				double nastavovaci_hodnota = KalibraceU(2.5, Namereno_hodnota0);
				Testy.ZNastav(nastavovaci_hodnota, 0);
				Testy.wait.ms(200);
				// This reading is kept in Namereno_hodnota0 without further change until the end
				// of the method, where it is used for dUMP1_MP4.
				Testy.MCti(out Namereno_hodnota0);
				// Calibration ran in mode A, and the I_LIM reading itself is taken in mode V.
				Testy.MNastav(MERVST.V, 0);
				Testy.wait.ms(200);

				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("I_LIM_MAX", Namereno_hodnota.ToString(), 3);

				//----------UMP28_ILIM_MIN
				TestName = "UMP28_ILIM_MIN";
				// The ILIM sub-steps keep the calibrated ZNastav value; only MUX, DMUX and the
				// mode change.
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.ON, MUX3.OFF, MUX4.OFF, MUX5.ON, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 0, 0,
					0, 1, 0, 0);
				Testy.MNastav(MERVST.A, 0);
				Testy.wait.ms(200);

				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("UMP28_ILIM_MAX", Namereno_hodnota.ToString(), 3);

				//----------UMP3_ILIM_MIN
				TestName = "UMP3_ILIM_MIN";
				// MNastav is not called here, so mode A from the UMP28 sub-step stays in effect.
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.ON, MUX3.OFF, MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.ON);
				Testy.DMUXNastav(
					0, 0, 0, 0,
					0, 0, 0, 3);
				Testy.wait.ms(200);
				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("UMP3_ILIM_MAX", Namereno_hodnota.ToString(), 3);

				//----------UMP4_ILIM_MIN
				TestName = "UMP4_ILIM_MIN";
				// Only DMUX changes, so the MUX setting from the UMP3 sub-step and mode A both
				// remain.
				Testy.DMUXNastav(
					0, 0, 0, 0,
					0, 0, 0, 6);
				Testy.wait.ms(200);

				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("UMP4_ILIM_MAX", Namereno_hodnota.ToString(), 3);

				// The difference is taken between the post-calibration reading and the UMP4
				// reading; for example, 2.48 − 2.45 gives roughly 0.03, as a floating-point
				// result.
				frm.Uloz_do_table("dUMP1_MP4", (Namereno_hodnota0 - Namereno_hodnota).ToString(), 3);
			}
			#endregion

			#region 12. Test - IVST1 
			/// <summary>
			/// IVST_2_MIN - 2V
			/// UNAP38_2_MIN
			/// IVST_3.6_MIN - 3.6V
			/// UNAP38_3.6_MIN
			/// </summary> 
			private static void IVST1()
			{
				string TestName = "IVST_2_MIN";
				double Namereno_hodnota_N3 = 0;
				double Namereno_hodnota = 0;

				// IVST1 repeats the calibrate-then-measure pattern at two points, 2 and 3.6. Each
				// IVST reading in mode V is followed by an UNAP38 reading in mode A at the same
				// ZNastav value.
				Testy.BINNastav(0x802);                     //100000000010
				Testy.ZNastav(2, 0);
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.ON, MUX3.ON, MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 7, 3,
					0, 0, 2, 0);
				Testy.MNastav(MERVST.A, 0);
				Testy.wait.ms(200);

				// The first correction goes through KalibraceU.
				Testy.MCti(out Namereno_hodnota_N3);
				double nastavovaci_hodnota = KalibraceU(2, Namereno_hodnota_N3);
				Testy.ZNastav(nastavovaci_hodnota, 0);
				Testy.wait.ms(200);

				Testy.MCti(out Namereno_hodnota_N3);
				// The second correction shifts the set value by the remaining error. For example,
				// with a set value of 2.05 and a reading of 1.98, the result is 2 − 1.98 + 2.05 =
				// 2.07.
				nastavovaci_hodnota = 2 - Namereno_hodnota_N3 + nastavovaci_hodnota;
				Testy.ZNastav(nastavovaci_hodnota, 0);
				Testy.MNastav(MERVST.V, 0);
				Testy.wait.ms(200);


				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("IVST_2_MAX", Namereno_hodnota.ToString(), 3);

				TestName = "UNAP38_2_MIN";
				// The DMUX fourth argument goes from 3 to 2 and the seventh from 2 to 0, while the
				// corrected ZNastav value from the IVST sub-step is kept.
				Testy.DMUXNastav(
					0, 0, 7, 2,
					0, 0, 0, 0);
				Testy.MNastav(MERVST.A, 0);
				Testy.wait.ms(200);

				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("UNAP38_2_MAX", Namereno_hodnota.ToString(), 3);

				TestName = "IVST_3.6_MIN";
				// 3.6 is only the starting value; it is recalibrated below once the DMUX is set
				// back to the IVST configuration.
				Testy.ZNastav(3.6, 0);

				Testy.DMUXNastav(
					0, 0, 7, 3,
					0, 0, 2, 0);
				Testy.wait.ms(200);

				Testy.MCti(out Namereno_hodnota_N3);
				nastavovaci_hodnota = KalibraceU(3.6, Namereno_hodnota_N3);
				Testy.ZNastav(nastavovaci_hodnota, 0);
				Testy.wait.ms(200);

				Testy.MCti(out Namereno_hodnota_N3);
				// The same difference correction as at the 2 V point, now aimed at 3.6.
				nastavovaci_hodnota = 3.6 - Namereno_hodnota_N3 + nastavovaci_hodnota;
				Testy.ZNastav(nastavovaci_hodnota, 0);
				Testy.MNastav(MERVST.V, 0);
				Testy.wait.ms(200);


				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("IVST_3.6_MAX", Namereno_hodnota.ToString(), 3);

				TestName = "UNAP38_3.6_MIN";
				Testy.DMUXNastav(
					0, 0, 7, 2,
					0, 0, 0, 0);
				Testy.MNastav(MERVST.A, 0);
				Testy.wait.ms(200);

				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("UNAP38_3.6_MAX", Namereno_hodnota.ToString(), 3);

			}
			#endregion

			#region 13. Test - UNAP_38 (matice | napajeni serial... )  
			/// <summary>
			/// UNAP38_3 - 3V
			/// UNAP38_4 - 3V
			/// UNAP38_01 - 3V
			/// IVST_K1_MIN - 3V
			/// </summary>
			private static void UNAP_38_1() 
			{						
				string TestName = "UNAP38_3";
				double Namereno_hodnota = 0;

				// 0xA02 is 0x802 plus 0x200, so bit 9 is added.
				Testy.BINNastav(0xA02);                          // 101000000010
				Testy.ZNastav(3, 0);
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.ON, MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 0, 2,
					0, 0, 0, 0);
				Testy.MNastav(MERVST.A, 0);
				Testy.wait.ms(200);
			   
				// This call passes the extra arguments 3, 200, 5000 and 1000, while the later
				// CekejNaHodnotu calls in this method use only two arguments.
				Testy.CekejNaHodnotu(TestName, out Namereno_hodnota, 3, 200, 5000, 1000);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);

				TestName = "UNAP38_4";
				// 0xA12 adds 0x10 (bit 4) to 0xA02, and nothing else is changed before the
				// reading.
				Testy.BINNastav(0xA12);                          // 101000010010 (dec 2578)
				Testy.wait.ms(200);

				Testy.CekejNaHodnotu(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);

				TestName = "UNAP38_01";
				// 0xA22 drops bit 4 and sets bit 5 (0x20) instead.
				Testy.BINNastav(0xA22);                          // 101000100010 (dec 2594)
				// MUX5 uses ON1 here and not ON, which sets this sub-step apart from the others.
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.ON, MUX3.ON, MUX4.ON, MUX5.ON1, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 7, 2,
					0, 0, 0, 0);
				Testy.wait.ms(200);

				Testy.CekejNaHodnotu(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);

				TestName = "IVST_K1_MIN";
				// MUX and DMUX return to the UNAP38_3 configuration, but the mode switches to V
				// and the pattern stays at 0xA22.
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.ON, MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 0, 2,
					0, 0, 0, 0);
				Testy.MNastav(MERVST.V, 0);
				Testy.wait.ms(200);

				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("IVST_K1_MAX", Namereno_hodnota.ToString(), 3);

			}
			#endregion

			#region 14. Test - UNAP_38(2 matice | napajeni serial...)  
			/// <summary>
			/// UNAP38_3_2 - 3V
			/// UNAP38_4_2 - 3V
			/// UNAP38_01_2 - 3V
			/// IVST_K2_MIN - 3V
			/// </summary>
			private static void UNAP_38_2()
			{
				string TestName = "UNAP38_3_2";
				double Namereno_hodnota = 0;

				// The pattern is cleared to 0 before MUX, DMUX and the mode are changed, and 0x902
				// is applied only after them.
				Testy.BINNastav(0x00);                  // 0
				Testy.ZNastav(3, 0);
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.ON, MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 0, 2,
					0, 0, 0, 0);
				Testy.MNastav(MERVST.A, 0);
				// 0x902 uses bit 8 (0x100) where UNAP_38_1 used bit 9 (0x200).
				Testy.BINNastav(0x902);                 // 100100000010 (dec 2306)
				Testy.wait.ms(200);

				Testy.CekejNaHodnotu(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);

				TestName = "UNAP38_4_2";
				Testy.BINNastav(0x912);                 // 100100010010 (dec 2322)
				Testy.wait.ms(200);

				Testy.CekejNaHodnotu(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);

				TestName = "UNAP38_01_2";
				Testy.BINNastav(0x922);             // 100100100010 (dec 2338)    
				// Unlike UNAP_38_1, MUX4 is OFF and MUX5 is OFF here.
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.ON, MUX3.ON, MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 7, 2,
					0, 0, 0, 0);
				Testy.wait.ms(200);

				Testy.CekejNaHodnotu(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);

				TestName = "IVST_K2_MIN";
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.ON, MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 0, 2,
					0, 0, 0, 0);
				Testy.MNastav(MERVST.V, 0);
				Testy.wait.ms(200);

				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("IVST_K2_MAX", Namereno_hodnota.ToString(), 3);

			}
			#endregion

			#region 15. Test - dU 
			/// <summary>
			/// dU_2_MIN - 2V
			/// dU_3.7_MIN - 3.7V
			/// </summary>
			private static void dU()
			{
				string TestName = "dU_2_MIN";
				double Namereno_hodnota = 0;
				double Namereno_hodnota_N4 = 0;
				double Namereno_hodnota_N5 = 0;
				double rozdil = 0;
				double nastavovaci_hodnota = 0;
				// pocet_opakovani caps each loop at 20 passes and also provides the divisor 19 in
				// the averaging line.
				int pocet_opakovani = 20;

				// As in UNAP_38_2, the pattern is cleared first, and 0x804 is applied only after
				// the routing and mode are set.
				Testy.BINNastav(0x00);              // 0
				Testy.ZNastav(2, 0);
				Testy.MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.ON, MUX3.ON, MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 1, 7,
					0, 0, 0, 0);
				Testy.MNastav(MERVST.A, 0);
				Testy.BINNastav(0x804);             // 100000000100
				Testy.wait.ms(200);

				Testy.MCti(out Namereno_hodnota_N4);
				// The 2 V point gets three corrections: KalibraceU followed by two difference
				// corrections.
				nastavovaci_hodnota = KalibraceU(2, Namereno_hodnota_N4);
				Testy.ZNastav(nastavovaci_hodnota, 0);
				Testy.wait.ms(200);

				Testy.MCti(out Namereno_hodnota_N4);
				nastavovaci_hodnota = 2 - Namereno_hodnota_N4 + nastavovaci_hodnota;
				Testy.ZNastav(nastavovaci_hodnota, 0);
				Testy.wait.ms(200);

				Testy.MCti(out Namereno_hodnota_N4);
				nastavovaci_hodnota = 2 - Namereno_hodnota_N4 + nastavovaci_hodnota;
				Testy.ZNastav(nastavovaci_hodnota, 0);

				Testy.wait.ms(1000);

				double hodnotaMin = (Convert.ToDouble((Testy.Hodnota(TestName))));
				double hodnotaMax = Convert.ToDouble((Testy.Hodnota("dU_2_MAX")));

				// Each pass reads with the DMUX fourth argument at 4, then again at 5, and
				// combines the absolute values of the two readings.
				for (int i = 0; i < pocet_opakovani; i++)
				{
					Testy.DMUXNastav(
						0, 0, 1, 4,
						0, 0, 0, 0);
					Testy.wait.ms(200);
					Testy.MCti(out Namereno_hodnota_N4);

					Testy.DMUXNastav(
						0, 0, 1, 5,
						0, 0, 0, 0);

					Testy.wait.ms(200);
					Testy.MCti(out Namereno_hodnota_N5);
					// The sum is divided by 19. For example, N4 = 0.010 and N5 = −0.009 give 0.019
					// / 19 = 0.001, which becomes 1 after the multiplication by 1000.
					Namereno_hodnota = (Math.Abs(Namereno_hodnota_N4) + Math.Abs(Namereno_hodnota_N5)) / (pocet_opakovani - 1);
					// UlozNamereno runs on every pass, while Uloz_do_table runs only once after
					// the loop.
					frm.UlozNamereno(TestName, Namereno_hodnota.ToString(), 3);
					frm.UlozNamereno("dU_2_MAX", Namereno_hodnota.ToString(), 3);

					rozdil = Namereno_hodnota * 1000;
					// Both bounds are strict, so a value equal to a limit does not end the loop.
					if (rozdil > hodnotaMin && rozdil < hodnotaMax)
					{
						break;
					}
					// A failed pass waits 500 ms before the next one. After 20 failed passes the
					// loop ends and the last value is stored anyway.
					Testy.wait.ms(500);
				}
				//pro save do Testovaci databaze
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("dU_2_MAX", Namereno_hodnota.ToString(), 3);

				// The 3.7 V point sets the DMUX seventh argument to 2 and applies only two
				// corrections, not three.
				TestName = "dU_3.7_MIN";
				Testy.ZNastav(3.7, 0);
				Testy.DMUXNastav(
					0, 0, 1, 7,
					0, 0, 2, 0);
				Testy.wait.ms(200);

				Testy.MCti(out Namereno_hodnota_N4);
				nastavovaci_hodnota = KalibraceU(3.7, Namereno_hodnota_N4);
				Testy.ZNastav(nastavovaci_hodnota, 0);
				Testy.wait.ms(200);

				Testy.MCti(out Namereno_hodnota_N4);
				nastavovaci_hodnota = 3.7 - Namereno_hodnota_N4 + nastavovaci_hodnota;
				Testy.ZNastav(nastavovaci_hodnota, 0);
				Testy.wait.ms(1000);

				double hodnotaMin1 = (Convert.ToDouble((Testy.Hodnota(TestName))));
				double hodnotaMax1 = Convert.ToDouble((Testy.Hodnota("dU_3.7_MAX")));

				// This loop matches the 2 V loop, except that the DMUX seventh argument is 2 and
				// the limits come from hodnotaMin1 and hodnotaMax1.
				for (int i = 0; i < pocet_opakovani; i++)
				{
					Testy.DMUXNastav(
						0, 0, 1, 4,
						0, 0, 2, 0);
					Testy.wait.ms(200);
					Testy.MCti(out Namereno_hodnota_N4);

					Testy.DMUXNastav(
						0, 0, 1, 5,
						0, 0, 2, 0);

					Testy.wait.ms(200);
					Testy.MCti(out Namereno_hodnota_N5);
					Namereno_hodnota = (Math.Abs(Namereno_hodnota_N4) + Math.Abs(Namereno_hodnota_N5)) / (pocet_opakovani - 1);
					frm.UlozNamereno(TestName, Namereno_hodnota.ToString(), 3);
					frm.UlozNamereno("dU_3.7_MAX", Namereno_hodnota.ToString(), 3);

					rozdil = Namereno_hodnota * 1000;
					if (rozdil > hodnotaMin1 && rozdil < hodnotaMax1)
					{
						break;
					}
					Testy.wait.ms(500);
				}
				//pro save do Testovaci databaze
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("dU_3.7_MAX", Namereno_hodnota.ToString(), 3);

			}
			#endregion

			#region 28. Test - SIM_VCC 
			/// <summary>
			/// SIM_VCC_MIN
			/// </summary>
			private static void SIM_VCC()
			{
				string TestName = "SIM_VCC_MIN";
				double Namereno_hodnota = 0;

				// VlozSIM(false) runs before any other setting in this step.
				VlozSIM(false);

				// 0x882 is 0x802 plus 0x80, so bit 7 is added.
				Testy.BINNastav(0x882);             // 100010000010
				Testy.ZNastav(3.6, 0);
				Testy.MUXNastav(
						MUX0.OFF, MUX1.OFF, MUX2.ON, MUX3.ON,
						MUX4.ON, MUX5.OFF, MUX6.ON, MUX7.ON0);
				Testy.DMUXNastav(
					0, 0, 2, 6,
					0, 0, 0, 0);
				Testy.MNastav(MERVST.A, 0);
				Testy.wait.ms(200);

				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("SIM_VCC_MAX", Namereno_hodnota.ToString(), 3);
			}
			#endregion

			#region 31. Test - I_J30 & U_J30 
			/// <summary>
			/// I_J30
			/// U_J30_MIN
			/// </summary>
			private static void I_U_J30()
			{
				string TestName = "I_J30";
				double Namereno_hodnota = 0;

				// 0x8 sets only bit 3. ZNastav gets 0 as its first argument and 1 as its second.
				Testy.BINNastav(0x8);                           // 1000
				Testy.ZNastav(0, 1);
				Testy.MUXNastav(
					MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF,
					MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 0, 0,
					4, 0, 0, 0);
				// Mode J is followed by a 2000 ms pause before the reading.
				Testy.MNastav(MERVST.J, 0);
				Testy.wait.ms(2000);

				Testy.CekejNaHodnotu(TestName, out Namereno_hodnota);
				// Only I_J30 is stored as an absolute value, so a reading of −0.012 is stored as
				// 0.012.
				frm.Uloz_do_table(TestName, Math.Abs(Namereno_hodnota).ToString(), 3);
				TestName = "U_J30_MIN";
				// MUX4 switches to ON3, and ZNastav changes its second argument from 1 to 12.
				Testy.MUXNastav(
					MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF,
					MUX4.ON3, MUX5.OFF, MUX6.ON, MUX7.OFF);
				Testy.ZNastav(0, 12);
				Testy.MNastav(MERVST.A, 0);
				Testy.wait.ms(200);

				Testy.CekejNaIntervalPrumerMin(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("U_J30_MAX", Namereno_hodnota.ToString(), 3);
			}
			#endregion

			#region 32. Test - U_R_MP12 
			/// <summary>
			/// U_MP12_MIN - Napajeni
			/// R48_MIN
			/// </summary>
			private static void U_R_MP12()
			{
				string TestName = "U_MP12_MIN";
				double Namereno_hodnota = 0;
				double Namereno_hodnota_N6 = 0;
				double Namereno_hodnota_N7 = 0;
				double Namereno_hodnota_N74 = 0;

				Testy.BINNastav(0x802);                 // 100000000010
				Testy.ZNastav(3.6, 0);
				Testy.MUXNastav(
					MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF,
					MUX4.OFF, MUX5.ON, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 0, 0,
					0, 7, 0, 0);
				Testy.MNastav(MERVST.A, 0);
				// A 2000 ms pause comes before the first reading.
				Testy.wait.ms(2000);

				Testy.CekejNaHodnotu(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("U_MP12_MAX", Namereno_hodnota.ToString(), 3);

				//5. Odchylka - Odpojeni rezistoru R47 a R48
				TestName = "R48_MIN";

				Testy.MUXNastav(
						MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF,
						MUX4.OFF, MUX5.ON, MUX6.ON, MUX7.ON4);
				Testy.DMUXNastav(
					0, 0, 0, 0,
					0, 2, 0, 7);
				// Three averaged readings are taken: N74 in mode B, N6 in mode A, and then N7 in
				// mode A after the DMUX sixth argument changes from 2 to 7.
				Testy.MNastav(MERVST.B, 0);
				Testy.wait.ms(200);
				Testy.CtiPrumer(out Namereno_hodnota_N74, 100, 300);
				Testy.MNastav(MERVST.A, 0);
				Testy.wait.ms(200);
				Testy.CtiPrumer(out Namereno_hodnota_N6, 100, 300);
				Testy.DMUXNastav(
					0, 0, 0, 0,
					0, 7, 0, 7);
				Testy.wait.ms(200);
				Testy.CtiPrumer(out Namereno_hodnota_N7, 100, 300);

				// The difference between N7 and N6 is divided by N74. For example, (3.3 − 3.0) /
				// 0.003 gives 100. If N74 is 0, the double division yields Infinity or NaN rather
				// than throwing.
				Namereno_hodnota = (Namereno_hodnota_N7 - Namereno_hodnota_N6) / Namereno_hodnota_N74;
				// The third argument here is 0, not the 3 used in most other calls.
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 0);
				frm.Uloz_do_table("R48_MAX", Namereno_hodnota.ToString(), 0);
			}
			#endregion

			#region 33. Test - U_MP2_OFF_ON                   
			/// <summary>
			/// U_MP2_OFF
			/// U_MP2_ON_MIN
			/// </summary>
			private static void U_MP2_OFF_ON()
			{
				string TestName = "U_MP2_OFF";
				double Namereno_hodnota = 0;

				Testy.BINNastav(0x802);             // 100000000010 
				Testy.ZNastav(3.6, 0);
				Testy.MUXNastav(
					MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, 
					MUX4.OFF, MUX5.ON, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 0, 0,
					0, 5, 0, 0);
				Testy.MNastav(MERVST.A, 0);
				Testy.wait.ms(200);

				// This CtiPrumer overload takes the test name and 3, unlike the numeric-argument
				// overload used in U_R_MP12.
				Testy.CtiPrumer(TestName, out Namereno_hodnota, 3);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);

				TestName = "U_MP2_ON_MIN";
				// Only bit 7 (0x80) is added; every other setting carries over from U_MP2_OFF.
				Testy.BINNastav(0x882);         // 100010000010

				Testy.CekejNaInterval(TestName, out Namereno_hodnota, 3);
				// Both entries are written with 0 as the third argument.
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(),0);
				frm.Uloz_do_table("U_MP2_ON_MAX", Namereno_hodnota.ToString(),0);
			}
			#endregion

			#region 34. Test - U_J18_OFF_ON 
			/// <summary>
			/// U_J18_OFF_MIN
			/// U_J18_ON_MIN
			/// </summary>
			private static void U_J18_OFF_ON()
			{
				string TestName = "U_J18_OFF_MIN";
				double Namereno_hodnota = 0;

				// 0x400 sets only bit 10. In this step ZNastav gets 3.6 as its second argument,
				// not its first.
				Testy.BINNastav(0x400);             // 10000000000
				Testy.ZNastav(0, 3.6);
				Testy.MUXNastav(
					MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF,
					MUX4.OFF, MUX5.ON, MUX6.ON, MUX7.OFF);
				Testy.DMUXNastav(
					0, 0, 0, 0,
					0, 4, 0, 0);
				Testy.MNastav(MERVST.A, 0);
				Testy.wait.ms(200);

				Testy.CekejNaInterval(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("U_J18_OFF_MAX", Namereno_hodnota.ToString(), 3);

				TestName = "U_J18_ON_MIN";
				// 0x401 adds bit 0, and this second reading passes the extra argument 3.
				Testy.BINNastav(0x401);             // 10000000001
				Testy.wait.ms(200);

				Testy.CekejNaInterval(TestName, out Namereno_hodnota, 3);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("U_J18_ON_MAX", Namereno_hodnota.ToString(), 3);
			}
			#endregion

			#region 35. Test - U_J3_OFF_ON 
			/// <summary>
			/// U_J3_OFF_MIN
			/// U_J3_ON_MIN
			/// </summary>
			private static void U_J3_OFF_ON()
			{
				string TestName = "U_J3_OFF_MIN";
				double Namereno_hodnota = 0;

				Testy.BINNastav(0x802);                 // 100000000010
				Testy.ZNastav(3.6, 0);
				Testy.MUXNastav(
					MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.ON,
					MUX4.OFF, MUX5.OFF, MUX6.ON, MUX7.OFF);
				// In this step every DMUX argument is 0.
				Testy.DMUXNastav(
					0, 0, 0, 0,
					0, 0, 0, 0);
				Testy.MNastav(MERVST.A, 0);
				Testy.wait.ms(200);

				Testy.CekejNaInterval(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("U_J3_OFF_MAX", Namereno_hodnota.ToString(), 3);

				TestName = "U_J3_ON_MIN";
				// 0x882 is held for 1000 ms and then returned to 0x802, so the ON reading is taken
				// after the pattern has been restored.
				Testy.BINNastav(0x882);             // 100010000010
				Testy.wait.ms(1000);
				Testy.BINNastav(0x802);             // 100000000010
				

				Testy.CekejNaInterval(TestName, out Namereno_hodnota);
				frm.Uloz_do_table(TestName, Namereno_hodnota.ToString(), 3);
				frm.Uloz_do_table("U_J3_ON_MAX", Namereno_hodnota.ToString(), 3);
			}
			#endregion
			#endregion

	 
		}
	}
}
