/*
 * Runs one parameter-test session for a board whose serial number is typed into the form.
 * Parametry opens the tester and a HIE-family USB port, reads the device parameter set into
 * `param`, lists the attached modules into `moduly`, and trims the grid to the tests that apply.
 * It then walks the grid rows and passes each parameter name to a measurement routine; each
 * routine configures the tester, reads a value and writes it into the grid through
 * `frm.Uloz_do_table`. The finally block always restores the tester outputs and clears the
 * Pelmelio state, whether the run ends normally or with an exception.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Usb;
using PELMELIO;
using static Tester.BINPIN;

namespace Testovani
{
	static partial class Testy
	{
		public static partial class elcor3_d_OTK
		{
			const int maxPokusu = 70;

			/// <summary>
			/// Handles setup, then the dispatch loop, then cleanup. The measurement routines depend
			/// on the shared fields `param`, `moduly` and `segmentovyDisplej` being filled first,
			/// so the setup steps must stay before the loop.
			/// </summary>
			public static void Parametry()
			{
				try
				{
					// Reset here and again in finally, so each run starts from the same encryption
					// state whatever the previous run left behind.
					Pelmelio.isCrypted = CRYPTED_ELG.Unknown;
					// uint.Parse throws if the text is not a number or exceeds uint. That happens
					// before the tester is opened, so the finally block still runs and OdpojSignal
					// relies on its `tester != null` check.
					Pelmelio.Elcor3_VyrobniCisloDesky = uint.Parse(frm.txtVyrC.Text);
					KeyManager.ClassKeyManager.SetStorage("SQL", "");

					// The live-bring-up operation uses the emulator and opens the port at 115200.
					// Every other operation opens the PPZ393 tester and starts at 38400. In both
					// cases the rate the port was opened with is listed first in the array passed
					// to ZistiRychlostHIE.
					if (frm.id_operace_input == OPERACE_OZIVENI_PRISTROJE)
					{
						Tester_Open_Emulator();
						usbC0.Open_Desc(usbC0.Find_Family_Desc("HIE"), 115200);
						ZistiRychlostHIE(usbC0, new uint[] { 115200, 38400 });
					}
					else
					{
						Tester_Open("PPZ393", 10);
						usbC0.Open_Desc(usbC0.Find_Family_Desc("HIE"), 38400);
						ZistiRychlostHIE(usbC0, new uint[] { 38400, 115200 });
					}

					// This is paired with VYPNI_EXT_NAPAJENI_MODEM below. It brackets the head
					// attach, the parameter read and the module listing.
					ZAPNI_EXT_NAPAJENI_MODEM();

					PrilozHlavici();
					// Stored in the class field `param` for later use by the measurement routines.
					param = Pelmelio.ReadParam(usbC0, 1024, paramKonst);

					moduly = ListIDModulu(usbC0);
					segmentovyDisplej = IsSegmentDisp(usbC0);
					// Filters the operation's parameter table using the module list and display
					// type just read. It must run before the grid rows are selected below.
					OcistiTesty(GenDB.DB.GetParametrTable(frm.id_operace_por_cislo), moduly, segmentovyDisplej);

					VYPNI_EXT_NAPAJENI_MODEM();
					ReplaceOEM(frm.txtVyrC.Text);

					frm.SpocitajPercentoSum("GG_I_PER_BAT");

					// When the TESTUJ column is visible, only rows with TESTUJ = 1 are tested.
					// Otherwise the filter is an empty string, which makes DataTable.Select return
					// every row.
					DataRow[] drows = ((DataTable)frm.grid.DataSource).Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
					foreach (DataRow drow in drows)
					{
						string kmenoveJmeno = drow["PARAMETR"].ToString();
						if (string.IsNullOrEmpty(kmenoveJmeno)) continue;
						// Rows for which Namereno returns text are skipped. Many handlers fill
						// both their _MIN and _MAX rows at once. If Namereno reports those stored
						// values, the partner row is skipped and the handler runs only once per
						// group.
						if (!string.IsNullOrEmpty(Namereno(kmenoveJmeno))) continue;
						frm.Blikej_gridem(kmenoveJmeno);

						// Several parameter names share one handler, which measures the whole
						// group in one pass. Names with no case fall to default, so their rows are
						// left unmeasured without any error.
						switch (kmenoveJmeno)
						{
							case "POLE":
							case "POLE_D_VYR_C":
							case "TESTER_VYR_C":
								Tester_identif();
								break;
							case "INFO_OBRAZEK":
								InfoObrazek(drow["Hodnota"].ToString(), drow["Path"].ToString());
								break;
							case "Iactiv_MIN":
							case "Iactiv_MAX":
								Iactiv();
								break;
							case "IKL_BAT_MIN":
							case "IKL_BAT_MAX":
								IKL_BAT();
								break;
							case "IKL_BAT_MOD_MIN":
							case "IKL_BAT_MOD_MAX":
								IKL_BAT_MOD_MIN();
								break;


							case "TELVES_PARAM1":
								TELVES_PARAM1();
								break;
							case "INIC":
							case "BAT_CAP_EVC":
								INIC();
								break;
							case "TEST_MODULY_HELIOS":
								TEST_MODULY_HELIOS();
								break;

							case "TYP_SYSTKONST":
							case "OEM":
								Typ_SystKonst();
								break;

							case "S1":
							case "S4":
							case "S2":
							case "S3":
							case "S5":
							case "S6":
								Klavesy();
								break;


							// All four CHOD channels and their OT limits go to the single routine
							// CHOD_1.
							case "CHOD_1":
							case "CHOD_1_OT_MIN":
							case "CHOD_1_OT_MAX":
							case "CHOD_2":
							case "CHOD_2_OT_MIN":
							case "CHOD_2_OT_MAX":
							case "CHOD_3":
							case "CHOD_3_OT_MIN":
							case "CHOD_3_OT_MAX":
							case "CHOD_4":
							case "CHOD_4_OT_MIN":
							case "CHOD_4_OT_MAX":
								CHOD_1();
								break;
							// All AIx_0mA limits for the four inputs are handled by the single
							// routine AI1_0mA_MIN.
							case "AI1_0mA_MIN":
							case "AI1_0mA_MAX":
							case "AI2_0mA_MIN":
							case "AI2_0mA_MAX":
							case "AI3_0mA_MIN":
							case "AI3_0mA_MAX":
							case "AI4_0mA_MAX":
							case "AI4_0mA_MIN":
								AI1_0mA_MIN();
								break;
							case "MAG_INDEXER_OFF":
							case "MAG_INDEXER_ON":
								MAG_INDEXER_OFF();
								break;
							case "TLAK_IB1_SELNEZO_MIN":
							case "TLAK_IB1_SELNEZO_MAX":
								TLAK_IB1_SELNEZO_MIN();
								break;

							case "EXT_PWR_EVC_OK":
							case "EXT_PWR_MOD_OK":
							case "I_EXT_PWR_MIN":
							case "I_EXT_PWR_MAX":
								EXT_PWR_EVC_OK();
								break;

							case "EXT_PWR_EVC_ERR":
							case "EXT_PWR_MOD_ERR":
								EXT_PWR_EVC_ERR();
								break;

							case "AO1_10mA_MIN":
							case "AO1_10mA_MAX":
								AO1_10mA_MIN();
								break;
							case "AI4_20mA_MIN":
							case "AI4_20mA_MAX":
								AI4_20mA_MIN();
								break;
							case "AI4_19mA_MIN":
							case "AI4_19mA_MAX":
							case "AI4_19mA_ERROR_MIN":
							case "AI4_19mA_ERROR_MAX":
								AI4_19mA_MIN();
								break;
							case "AI3_14mA_MIN":
							case "AI3_14mA_MAX":
								AI3_14mA_MIN();
								break;
							case "AI3_5mA_MIN":
							case "AI3_5mA_MAX":
							case "AI3_5mA_ERROR_MIN":
							case "AI3_5mA_ERROR_MAX":
								AI3_5mA_MIN();
								break;
							case "AI1_5mA_MIN":
							case "AI1_5mA_MAX":
							case "AI1_5mA_ERROR_MIN":
							case "AI1_5mA_ERROR_MAX":
								AI1_5mA_MIN();
								break;
							case "AI2_8mA_MIN":
							case "AI2_8mA_MAX":
								AI2_8mA_MIN();
								break;
							case "AI2_19mA_MIN":
							case "AI2_19mA_MAX":
							case "AI2_19mA_ERROR_MIN":
							case "AI2_19mA_ERROR_MAX":
								AI2_19mA_MIN();
								break;
							case "Ubat_EVC_MIN":
							case "Ubat_EVC_MAX":
								Ubat_EVC_MIN();
								break;
							case "CAP_BAT_EVC_MIN":
							case "CAP_BAT_EVC_MAX":
								CAP_BAT_EVC_MIN();
								break;
							case "I_STINENI_GND_MIN":
							case "I_STINENI_GND_MAX":
								I_STINENI_GND_MIN();
								break;
							case "Ubat_MODEM_MIN":
							case "Ubat_MODEM_MAX":
								Ubat_MODEM_MIN();
								break;
							case "CAP_BAT_MODEM_MIN":
							case "CAP_BAT_MODEM_MAX":
								CAP_BAT_MODEM_MIN();
								break;

							case "TLAK_ETALON":
							case "TLAK_ETALON_TRIM_TIME":
								TLAK_ETALON();
								break;
							case "TLAK1_MIN":
							case "TLAK1_MAX":
								TLAK1_MIN();
								break;

							case "MERR_TLAK1_MIN":
							case "MERR_TLAK1_MAX":
								MERR_TLAK1_MIN();
								break;
							case "TLAK2_MIN":
							case "TLAK2_MAX":
								TLAK2_MIN();
								break;

							case "MERR_TLAK2_MIN":
							case "MERR_TLAK2_MAX":
								MERR_TLAK2_MIN();
								break;
							case "TLAK3_MIN":
							case "TLAK3_MAX":
							case "MERR_TLAK3_MIN":
							case "MERR_TLAK3_MAX":
								TLAK3_MIN();
								break;

							case "TLAK4_MIN":
							case "TLAK4_MAX":
							case "MERR_TLAK4_MIN":
							case "MERR_TLAK4_MAX":
								TLAK4_MIN();
								break;
							case "TLAK_BAROMETR_MIN":
							case "TLAK_BAROMETR_MAX":
							case "MERR_BAROMETR_MIN":
							case "MERR_BAROMETR_MAX":
								TLAK_BAROMETR_MIN();
								break;
							case "BAROMETR_CALIB":
								BAROMETR_CALIB();
								break;

							case "TEMP1_MIN":
							case "TEMP1_MAX":
								TEMP1_MIN();
								break;
							case "TEMP2_MIN":
							case "TEMP2_MAX":
								TEMP2_MIN();
								break;
							case "TEMP3_MIN":
							case "TEMP3_MAX":
								TEMP3_MIN();
								break;
							case "TEMP4_MIN":
							case "TEMP4_MAX":
								TEMP4_MIN();
								break;
							case "PULZY_DIN1":
							case "PULZY_DIN2":
							case "PULZY_DIN3":
							case "PULZY_DIN4":
								PULZY_DIN1();
								break;
							case "U_OUT1_OFF_MIN":
							case "U_OUT1_OFF_MAX":
							case "U_OUT1_ON_MIN":
							case "U_OUT1_ON_MAX":
								U_OUT1_OFF_MIN();
								break;

							case "U_OUT2_OFF_MIN":
							case "U_OUT2_OFF_MAX":
							case "U_OUT2_ON_MIN":
							case "U_OUT2_ON_MAX":
								U_OUT2_OFF_MIN();
								break;

							case "GG_I_PER_BAT_MIN":
							case "GG_I_PER_BAT_MAX":
								GG_I_PER_BAT_MIN();
								break;

							case "SWITCH_OFF":
								SWITCH_OFF();
								break;

							case "LITE_EXT_PWR_EVC_ERR":
							case "LITE_EXT_PWR_EVC_OK":
							case "LITE_I_EXT_PWR_EVC_MIN":
							case "LITE_I_EXT_PWR_EVC_MAX":
								LITE_EXT_PWR_EVC_ERR();
								break;
							
							case "LITE_EXT_PWR_MOD_3V_ERR":
							case "LITE_EXT_PWR_MOD_3V_OK":
							case "LITE_I_EXT_PWR_MOD_3V_MIN":
							case "LITE_I_EXT_PWR_MOD_3V_MAX":
								LITE_EXT_PWR_MOD_3V_ERR();
								break;
							
							case "LITE_EXT_PWR_MOD_6V_ERR":
							case "LITE_EXT_PWR_MOD_6V_OK":
							case "LITE_I_EXT_PWR_MOD_6V_MIN":
							case "LITE_I_EXT_PWR_MOD_6V_MAX":
								LITE_EXT_PWR_MOD_6V_ERR();
								break;
							
							case "LITE_RS232_CAP_BAT_EVC_MIN":
							case "LITE_RS232_CAP_BAT_EVC_MAX":
								LITE_RS232_CAP_BAT_EVC_MIN();
								break;
							
							case "LITE_RS485_CAP_BAT_EVC_MIN":
							case "LITE_RS485_CAP_BAT_EVC_MAX":
								LITE_RS485_CAP_BAT_EVC_MIN();
								break;
							
							case "BIN_STAV_DI4_LOG0":
								BIN_STAV_DI4_LOG0();
								break;
							case "Ubat_EVC_2_MIN":
								Ubat_EVC_2_MIN();
								break;

							default:
								break;
						}
					}

				}
				finally
				{
					// OdpojSignal runs before Tester_Close because it still drives tester outputs.
					// Clearing the board serial to 0 keeps a stale serial from carrying into the
					// next run.
					OdpojSignal();
					Tester_Close();
					Pelmelio.isCrypted = CRYPTED_ELG.Unknown;
					Pelmelio.Elcor3_VyrobniCisloDesky = 0;
				}
			}

			/// <summary>
			/// odpojeni vsech signalu
			/// </summary>
			static void OdpojSignal()
			{
				// uvedeni testeru do puvodniho stavu, spusteno i pri chybe v Parametry()
				if (tester != null)
				{
					// Sets both ZNastav values to 0, clears the BIN outputs and disables the DMUX
					// on PPZ166.
					ZNastav(0, 0);
					BINNastav(0, ModbusPPZ.ADDR.PPZ166);
					DMUXEnable(ModbusPPZ.ADDR.PPZ166, false);
					// Every multiplexer is set to its MUX7 position, the same position the
					// measurement routines use for channels they are not routing.
					MUXNastav(
					Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7,
					Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
					// Gives the outputs 100 ms to settle before the next step or Tester_Close.
					wait.ms(100);
				}
			}

			/// <summary>
			/// Sends commands through Modbus tunnel 3 to the EXT1 and SCR_128x64 modules, but only
			/// to those whose moduleID appears in `moduly`. Addresses and passwords come from the
			/// module-info records built for each type. An empty list sends nothing.
			/// </summary>
			static void UspiModuly(USB usbC, List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0> moduly)
			{
				EEPROM.WRITE_M24C01.T_moduleInfo_ID0 modul_ext1 = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.EXT1).moduleInfo;
				EEPROM.WRITE_M24C01.T_moduleInfo_ID0 modul_scr = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.SCR_128x64).moduleInfo;

				if (moduly.Any(x => x.moduleID == modul_ext1.moduleID))
				{
					// For EXT1, a write permission is requested in the Servisni section before
					// each of the two coil writes: first the test-mode coil, then the UspiModul
					// coil.
					MODBUS.Modbus.PovolZapisModbusTunel3(usbC, 0, modul_ext1.AdrModul, modul_ext1.AdrHeslo, MODBUS.SECTION.Servisni);
					MODBUS.Modbus.FSCoilModbusTunel3(usbC, 0, modul_ext1.AdrModul, MODBUS.CA.ZapVypTestMod, true);
					MODBUS.Modbus.PovolZapisModbusTunel3(usbC, 0, modul_ext1.AdrModul, modul_ext1.AdrHeslo, MODBUS.SECTION.Servisni);
					MODBUS.Modbus.FSCoilModbusTunel3(usbC, 0, modul_ext1.AdrModul, MODBUS.CA.UspiModul, true);
				}
				if (moduly.Any(x => x.moduleID == modul_scr.moduleID))
				{
					// For the screen module, one write permission is followed by two coil writes:
					// the test-mode coil, then Deska_Off.
					MODBUS.Modbus.PovolZapisModbusTunel3(usbC, 0, modul_scr.AdrModul, modul_scr.AdrHeslo, MODBUS.SECTION.Servisni);
					MODBUS.Modbus.FSCoilModbusTunel3(usbC, 0, modul_scr.AdrModul, MODBUS.CA.ZapVypTestMod, true);
					MODBUS.Modbus.FSCoilModbusTunel3(usbC, 0, modul_scr.AdrModul, MODBUS.CA.Deska_Off, true);
				}
			}

			/// <summary>
			/// Measures active current after waking the device. It powers through ZNastav(3.3, 0),
			/// sets SDAT, waits 1 s, then calls PrepON_E3 and resets. It then switches the meter to
			/// Proud4_20 and averages with CekejNaIntervalPrumerMin, which has a 10 s and a 1 s
			/// timing argument. The one result is written to both the Iactiv_MIN and Iactiv_MAX
			/// rows.
			/// </summary>
			static void Iactiv()
			{
				string key = "Iactiv_MIN";
				double value = 0;
				ZNastav(3.3, 0);
				BINNastav(Tester.BINPIN.SDAT, true);
				wait.ms(1000);
				PrepON_E3(usbC0); //probudi
				Pelmelio.ResetToshiba(usbC0);
				MNastav(Tester.MERVST.Proud4_20);
				CekejNaIntervalPrumerMin(key, out value, 3, 200, 10 * 1000, 1 * 1000);
				frm.Uloz_do_table(key, value.ToString(), 3);
				frm.Uloz_do_table("Iactiv_MAX", value.ToString(), 3);
			}

			/// <summary>
			/// Switches external modem power on only if the board has a matching module whose
			/// GenDB.DB.GetMod value is "P/W". If no module matches, nothing is switched.
			/// </summary>
			static void ZAPNI_EXT_NAPAJENI_MODEM()
			{

				List<string> seznamModulu = GenDB.DB.SeznamModuluHelios(frm.txtVyrC.Text);

				// Regex.IsMatch is unanchored, so any name containing "615" with at least two
				// characters before it and five after it matches. For example, "AB615CDEFG"
				// matches.
				foreach (string modul in seznamModulu.FindAll(t => Regex.IsMatch(t, "..615.....")))
				{
					if (GenDB.DB.GetMod(modul) == "P/W")
					{
						// If several modules match, the same settings are applied again, and the
						// end state is the same.
						ZNastav(0, 3.3);
						BINNastav(EXT_POWER_LITE, true);
					}
				}
			}

			/// <summary>
			/// Switches off without checking the module list, so it is also a no-op reset when
			/// power was never switched on.
			/// </summary>
			static void VYPNI_EXT_NAPAJENI_MODEM()
			{
				ZNastav(0, 0);
				BINNastav(EXT_POWER_LITE, false);
			}


			/// <summary>
			/// Puts EXT1 and screen modules into their commanded state before measuring, so their
			/// draw is not included. The reading uses CtiMinPocetOkIntervalPrumer with a 60 s
			/// argument. The one value fills both IKL_BAT rows.
			/// </summary>
			static void IKL_BAT()
			{
				string key = "IKL_BAT_MIN";
				double value = 0;

				UspiModuly(usbC0, moduly);
				MNastav(Tester.MERVST.Proud4_20);

				CtiMinPocetOkIntervalPrumer(key, out value, 3, 200, 60 * 1000, 10);

				frm.Uloz_do_table(key, value.ToString(), 3);
				frm.Uloz_do_table("IKL_BAT_MAX", value.ToString(), 3);
			}

			/// <summary>
			/// Routes the ADC1_DIV, OUT2 and MUXST inputs to the meter and reads volts after an 11
			/// s wait. The reading is scaled by -0.00008. For example, a reading of -1250 gives
			/// 0.1.
			/// </summary>
			static void GG_I_PER_BAT_MIN()
			{
				string key = "GG_I_PER_BAT_MIN";
				double value = 0;

				MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.ADC1_DIV, Tester.MUX6.OUT2, Tester.MUX7.MUXST);
				DMUXNastav(0, 0, 0, 0, 0, 5, 0, 7);

				MNastav(Tester.MERVST.Volty);
				wait.s(11);
				MCti(out value);

				value *= -0.00008;

				frm.Uloz_do_table(key, value.ToString(), 2);
				frm.Uloz_do_table("GG_I_PER_BAT_MAX", value.ToString(), 2);
			}

			/// <summary>
			/// Both ZNastav values are set to 3.3 and IN_EDT is set. The meter is put in
			/// ProudTester mode and read with CekejNaInterval after a 1 s settle. The value fills
			/// both IKL_BAT_MOD rows.
			/// </summary>
			static void IKL_BAT_MOD_MIN()
			{
				string key = "IKL_BAT_MOD_MIN";
				double value = 0;

				ZNastav(3.3, 3.3);
				BINNastav(IN_EDT, true);
				MNastav(Tester.MERVST.ProudTester);
				wait.ms(1000);
				CekejNaInterval(key, out value, 2, 100, 5 * 1000, 1 * 1000);
				frm.Uloz_do_table(key, value.ToString(), 2);
				frm.Uloz_do_table("IKL_BAT_MOD_MAX", value.ToString(), 2);
			}
		}
	}
}
