/*
 * Holds measurement routines for the Lite board together with shared class state: the module list,
 * the display flag and a set of byte constants. Each routine sets the tester's supplies, BIN pins
 * and MUX/DMUX routing, then reads a value either from the tester meter or from the device's
 * instantaneous values through Pelmelio. The result is written into the grid, usually as a
 * _MIN/_MAX pair holding the same number. Most routines end with OdpojSignal, so the next routine
 * starts from a disconnected tester. Ubat_EVC_2_MIN only reads and changes no tester state.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Usb;
using PELMELIO;
using static Tester.BINPIN;

namespace Testovani
{
	static partial class Testy
	{
		public static partial class elcorLite_d_OTK
		{
			/// <summary>
			/// Both fields start empty or false and are shared by every routine in the class.
			/// </summary>
			static bool segmentovyDisplej = false;

			static List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0> moduly = new List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0>();

			delegate void TestTl();

			struct regBarom
			{
				public const byte AdrModul = 248;
				public const byte RESET = 30;
				public const byte CONVERTD1 = 72;
				public const byte CONVERTD2 = 88;
				public const byte ADCREAD = 0;
				public const byte PROMREAD = 160;
				public const byte PROMREAD_LEN = 8;
				public const byte vyr_c = 2;
				public const byte prac_rozsah_min = 7;
				public const byte prac_rozsah_max = 9;
				public const byte tlak = 81;
			}

			/// <summary>
			/// Measures the DO2 output voltage first with DO2 = 0 and then with DO2 = 1. Each state
			/// is written twice, 1 s apart, and allowed 2 s to settle before OUT2 is routed through
			/// MUXST to the voltmeter.
			/// </summary>
			static void U_OUT2_OFF_MIN()
			{
				string key = "U_OUT2_OFF_MIN";
				double value = 0;
				ZNastav(5, 0);
				BINNastav(Tester.BINPIN.ERVST, true);
				Pelmelio.WriteValueByOznaceni(usbC0, param, "DO2", 0);
				wait.s(1);
				Pelmelio.WriteValueByOznaceni(usbC0, param, "DO2", 0);
				wait.s(2);
				MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.OUT2, Tester.MUX7.MUXST);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
				MNastav(Tester.MERVST.Volty, 0);
				wait.s(1);
				MCti(out value);
				frm.Uloz_do_table(key, value.ToString(), 2);
				frm.Uloz_do_table("U_OUT2_OFF_MAX", value.ToString(), 2);

				key = "U_OUT2_ON_MIN";
				Pelmelio.WriteValueByOznaceni(usbC0, param, "DO2", 1);
				wait.s(1);
				Pelmelio.WriteValueByOznaceni(usbC0, param, "DO2", 1);
				wait.s(2);
				MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.OUT2, Tester.MUX7.MUXST);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
				MNastav(Tester.MERVST.Volty, 0);
				wait.s(1);
				MCti(out value);
				frm.Uloz_do_table(key, value.ToString(), 2);
				frm.Uloz_do_table("U_OUT2_ON_MAX", value.ToString(), 2);

				OdpojSignal();
			}

			/// <summary>
			/// Has three phases. The first reads EXTPWR before any supply is applied, for the ERR
			/// row. The second applies ZNastav(4.1, 0) with IN_EDT, for the OK row. The third
			/// measures supply current.
			/// </summary>
			static void LITE_EXT_PWR_EVC_ERR()
			{
				string key = "LITE_EXT_PWR_EVC_ERR";
				// Instantaneous values are read twice, 1.2 s apart, and only the second read is
				// used.
				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
				wait.ms(1200);
				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);

				double value = Pelmelio.ActualValueByOznaceni(okam, "EXTPWR");
				frm.Uloz_do_table(key, value.ToString(), 2);

				key = "LITE_EXT_PWR_EVC_OK";
				ZNastav(4.1, 0);
				BINNastav(IN_EDT, true);
				wait.s(2);
				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
				wait.ms(1200);
				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
				value = Pelmelio.ActualValueByOznaceni(okam, "EXTPWR");
				frm.Uloz_do_table(key, value.ToString(), 2);

				key = "LITE_I_EXT_PWR_EVC_MIN";

				MNastav(Tester.MERVST.Proud4_20, 0);
				wait.ms(100);

				CekejNaIntervalPrumerMin(key, out value, 3, 200, 10 * 1000, 1 * 1000);

				frm.Uloz_do_table(key, value.ToString(), 3);
				frm.Uloz_do_table("LITE_I_EXT_PWR_EVC_MAX", value.ToString(), 3);

				frm.Uloz_do_table(key, value.ToString(), 2);

				OdpojSignal();
			}

			/// <summary>
			/// Follows the same pattern for MODPWR. The external supply voltage comes from
			/// NapetiBaterieModemu and is switched on with EXT_POWER_LITE. The current is one MCti
			/// reading taken 100 ms after selecting ProudTester mode, not an averaged one.
			/// </summary>
			static void LITE_EXT_PWR_MOD_ERR()
			{
				string key = "LITE_EXT_PWR_MOD_ERR";
				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
				wait.ms(1200);
				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);

				double value = Pelmelio.ActualValueByOznaceni(okam, "MODPWR");
				frm.Uloz_do_table(key, value.ToString(), 2);

				key = "LITE_EXT_PWR_MOD_OK";
				ZNastav(0, NapetiBaterieModemu());
				BINNastav(EXT_POWER_LITE, true);
				wait.s(2);
				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
				wait.ms(1200);
				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);

				value = Pelmelio.ActualValueByOznaceni(okam, "MODPWR");
				frm.Uloz_do_table(key, value.ToString(), 2);

				key = "LITE_I_EXT_PWR_MOD_MIN";

				MNastav(Tester.MERVST.ProudTester, 0);
				wait.ms(100);
				MCti(out value);

				frm.Uloz_do_table(key, value.ToString(), 1);
				frm.Uloz_do_table("LITE_I_EXT_PWR_MOD_MAX", value.ToString(), 3);

				OdpojSignal();
			}

			/// <summary>
			/// Reads the BC value through the second USB port, opened by descriptor "PPZ148C1" at
			/// 115200 with DTR low. The C1_TEST and MUX6 routing is set and given 1 s before the
			/// port is opened.
			/// </summary>
			static void LITE_RS232_CAP_BAT_EVC_MIN()
			{
				string key = "LITE_RS232_CAP_BAT_EVC_MIN";

				ZNastav(5, 0);
				MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.C1_TEST, Tester.MUX5.MUX6, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				BINNastav(Tester.BINPIN.RS485_DIR, true);
				wait.s(1);

				usbC1.Open_Desc("PPZ148C1", 115200);
				usbC1.SetDtr(false);
				okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);

				double value = Pelmelio.ActualValueByOznaceni(okam, "BC");

				frm.Uloz_do_table(key, value.ToString(), 2);
				frm.Uloz_do_table("LITE_RS232_CAP_BAT_EVC_MAX", value.ToString(), 2);

				OdpojSignal();
			}

			/// <summary>
			/// Mirrors the RS232 variant. It uses descriptor "PPZ148C0" with DTR high, routes
			/// C0_TEST and I_TEST with DMUX values of 5 on both, and reads the same BC value.
			/// </summary>
			static void LITE_RS485_CAP_BAT_EVC_MIN()
			{
				string key = "LITE_RS485_CAP_BAT_EVC_MIN";

				ZNastav(5, 0);
				MUXNastav(Tester.MUX0.C0_TEST, Tester.MUX1.I_TEST, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
				DMUXNastav(5, 5, 0, 0, 0, 0, 0, 0);
				BINNastav(Tester.BINPIN.RS485_DIR, true);
				wait.s(1);

				usbC1.Open_Desc("PPZ148C0", 115200);
				usbC1.SetDtr(true);
				okam = Pelmelio.ReadOkamHodnoty(usbC1, param, 3);

				double value = Pelmelio.ActualValueByOznaceni(okam, "BC");
				frm.Uloz_do_table(key, value.ToString(), 2);
				frm.Uloz_do_table("LITE_RS485_CAP_BAT_EVC_MAX", value.ToString(), 2);

				OdpojSignal();
			}

			/// <summary>
			/// Both phases read the "DI1" instantaneous value. Only MUX6 changes between them, from
			/// DIN1 to DIN2. The second phase takes three reads, 1.2 s apart, before using the last
			/// one.
			/// </summary>
			static void BIN_STAV_DI4_LOG0()
			{
				string key = "BIN_STAV_DI4_LOG0";

				double value = 0;

				//////  na DI1 je 0
				MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.DIN1, Tester.MUX7.MUX7);
				DMUXNastav(0, 0, 0, 0, 6, 0, 6, 0);

				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
				wait.ms(1200);
				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
				value = Pelmelio.ActualValueByOznaceni(okam, "DI1");
				frm.Uloz_do_table(key, value.ToString(), 2);
				key = "BIN_STAV_DI4_LOG1";

				//////  na DI1 je 1
				MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.DIN2, Tester.MUX7.MUX7);
				DMUXNastav(0, 0, 0, 0, 6, 0, 6, 0);

				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
				wait.ms(1200);
				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
				wait.ms(1200);
				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);

				value = Pelmelio.ActualValueByOznaceni(okam, "DI1");
				frm.Uloz_do_table(key, value.ToString(), 2);

				OdpojSignal();
			}

			/// <summary>
			/// Takes a single instantaneous read of BV over the port already open and changes no
			/// tester settings, so no OdpojSignal is needed.
			/// </summary>
			static void Ubat_EVC_2_MIN()
			{
				string key = "Ubat_EVC_2_MIN";
				double value = 0;

				okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);

				value = Pelmelio.ActualValueByOznaceni(okam, "BV");
				frm.Uloz_do_table(key, value.ToString(), 2);
				frm.Uloz_do_table("Ubat_EVC_2_MAX", value.ToString(), 2);
			}
		}
    }
}
