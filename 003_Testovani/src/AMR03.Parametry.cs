/*
 * Runs the AMR03 parameter test: selects the grid rows to test, opens the tester and both USB
 * channels, and calls the test method mapped to each row's PARAMETR name. Tester_Close runs in
 * finally, even when a test throws. Several names map to one method, which stores values under
 * sibling rows such as _MIN and _MAX. Napajeni and NapajeniKalibrovane set up the supply for the
 * tests. verDPS is read once per run, feeds the board-information write and decides whether the
 * charging type is stored.
 */
using System;
using System.Linq;
using PELMELIO;
using Myarray;
using System.Data;
using Ciselniky;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;
using Telves.Comms.Core.DataFabric;
using static Telves.Comms.Core.DataFabric.PARAM;
using MODBUS;
using FTD2XX_NET;
using System.Windows.Forms;
using USBFLASHPRO430;

namespace Testovani
{
	internal static partial class Testy
	{
		public static partial class AMR03
		{
			/// <summary>
			/// Number of attempts each communication retry loop makes before it throws.
			/// </summary>
			const int repeatCom = 10;
			/// <summary>
			/// Module address passed to every tunnel call and to Sehraj_DCO_MSP_souborFW_Tunel_GUI.
			/// </summary>
			const int AdrModul = 240;
			/// <summary>
			/// Set by HeliosVER_DPS in Parametry before any test method runs.
			/// </summary>
			static byte verDPS;
			const double k = 0.0005488134, ofset = 0;

			/// <summary>
			/// Passed inside the argument array of USBFlashPro430.Run in RTC.
			/// </summary>
			const int MspListIndex = 22;
			const int baudeC0 = 38400;
			const int baudeC0_HIE = 38400;

			public static void Parametry()
			{
				DataTable dtb = (DataTable)frm.grid.DataSource;
				try
				{
					// When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken;
					// otherwise the empty filter selects every row.
					DataRow[] rows = dtb.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
					if (rows == null || rows.Length.Equals(0)) return;
					Tester_Open("PPZ161", repeatCom);
					verDPS = HeliosVER_DPS();

					usbC0.Open_Desc("PPZ148C0", baudeC0);
					// Both channels open at the same rate, baudeC0.
					usbC1.Open_Desc("PPZ148C1", baudeC0);
					foreach (DataRow dr in rows)
					{
						string testName = dr["PARAMETR"].ToString();
						if (string.IsNullOrEmpty(testName)) continue;
						// Rows with an empty name, or for which Namereno returns a non-empty
						// string, are skipped.
						if (!string.IsNullOrEmpty(Namereno(testName))) continue;
						frm.Blikej_gridem(testName);
						switch (testName)
						{
							case "POLE":
							case "POLE_D_VYR_C":
							case "TESTER_VYR_C":
								Tester_identif();
								break;
							case "VER_DPS":
								VyrInfoToshiba();
								break;
							case "VER_SW_TOSH":
							case "VER_LOAD_TOSH":
							case "TYP_ZAR_TOSH":
							case "TYP_DOBIJENI_TOSH":
								VerSwLoadToshiba();
								break;
							case "RTC":
								RTC();
								break;
							case "RTC_10s_MIN":
							case "RTC_10s_MAX":
								RTC_10s();
								break;
							case "LOAD_MSP":
								LOAD_MSP();
								break;
							case "BlowFuse":
								BlowFuse();
								break;
							case "RTC_REG":
								RTC_REG();
								break;
							case "RTC_STATUS":
								RTC_STATUS();
								break;
							case "VER_SW_MSP":
							case "TYP_ZAR_MSP":
							case "TYP_DOBIJENI_MSP":
								VER_SW_MSP();
								break;
							case "INT_T_REG":
								INT_T();
								break;
							case "INT_T_STATUS":
								INT_T_STATUS();
								break;
							case "U_MP17_MIN":
							case "U_MP17_MAX":
								U_MP17();
								break;
							case "U_AKU_MIN":
							case "U_AKU_MAX":
								U_AKU();
								break;
							case "UBAT":
								UBAT();
								break;
							case "IBAT":
								IBAT();
								break;
							case "VZAL":
								VZAL();
								break;
							case "VCC_MIN":
							case "VCC_MAX":
								VCC();
								break;
							case "UCC_MIN":
							case "UCC_MAX":
								UCC();
								break;
							case "UNAP28_MIN":
							case "UNAP28_MAX":
								UNAP28();
								break;
							case "U10_MIN":
							case "U10_MAX":
								U10();
								break;
							case "V_MIN":
							case "V_MAX":
								V();
								break;
							case "V40_MIN":
							case "V40_MAX":
								V40();
								break;
							case "V1040":
								V1040();
								break;
							case "U_U31_MIN":
							case "U_U31_MAX":
								U_U31();
								break;
							case "U":
								U();
								break;
							case "U40":
								U40();
								break;
							case "U1040":
								U1040();
								break;
							case "6V_OUT":
								_6V_OUT();
								break;
							case "IZKR10_MIN":
							case "IZKR10_MAX":
								IZKR10();
								break;
							case "IZKR_MIN":
							case "IZKR_MAX":
								IZKR();
								break;
							case "VYP_SOLAR":
								VYP_SOLAR();
								break;
							case "IKL12":
								IKL12();
								break;
							case "VYP_LOAD":
								VYP_LOAD();
								break;
							case "LOAD_T6":
								LOAD_T6();
								break;
							case "IKL10":
								IKL10();
								break;
							case "VYP_+12V":
								VYP_12V();
								break;
							case "ON_MODEM":
							case "ZAP_MENIC":
								ON_MODEM_MENIC();
								break;
							case "SKM":
								SKM();
								break;
							case "SKDK485":
								SKDK485();
								break;
							case "SK_RS485":
								SK_RS485();
								break;
							case "SKHIE":
								SKHIE();
								break;
							case "USV1_1"://nadřazeny je USV1, ale testuje se pro všechny, nepozná se POLE identifikace
							case "USV1_2":
							case "USV1_3":
							case "USV1_4":
								USV1();
								break;
							case "USV0_1":
							case "USV0_2":
							case "USV0_3":
							case "USV0_4":
								USV0();
								break;
							case "DBIN1_5_6":
								DBIN1_5_6();
								break;
							case "DBIN0_5_6":
								DBIN0_5_6();
								break;
							case "DBIN_NF_1":
							case "DBIN_NF_2":
							case "DBIN_NF_3":
							case "DBIN_NF_4":
								DBIN_NF();
								break;
							case "DO1_OPTO_MAX":
							case "DO1_OPTO_MIN":
								DO1_OPTO();
								break;
							case "PREP":
								PREP();
								break;
							case "WDT_MIN":
							case "WDT_MAX":
								WDT();
								break;
							default:
								break;//nic se nenastaví a test se nebude provádět
						}
					}
				}
				finally
				{
					Tester_Close();
				}
			}

			private static void Napajeni()
			{
				// MUX0 is set through a raw cast to value 5. No settling wait follows ZNastav(12,
				// 5), unlike in NapajeniKalibrovane.
				MUXNastav((Tester.MUX0)5, Tester.MUX1.cp115, Tester.MUX2.I5mA, Tester.MUX3.I5mA, Tester.MUX4.cp115_KALIBROVANO, Tester.MUX5.I5mA, Tester.MUX6.PR5OFF, Tester.MUX7.cp115);
				DMUXNastav(0, 0, 0, 0, 1, 1, 0, 0);
				MNastav(Tester.MERVST.U, 0);
				ZNastav(12, 5);
			}

			private static void NapajeniKalibrovane(double U)
			{
				MUXNastav((Tester.MUX0)5, Tester.MUX1.cp115, Tester.MUX2.I5mA, Tester.MUX3.I5mA, Tester.MUX4.cp115_KALIBROVANO, Tester.MUX5.I5mA, Tester.MUX6.PR5OFF, Tester.MUX7.cp115_KALIBROVANO);
				DMUXNastav(0, 0, 0, 0, 1, 0, 1, 4);
				MNastav(Tester.MERVST.U, 0);
				ZNastav(U, 5);
				wait.ms(1000);
				double U_odch;
				MCti(out U_odch);
				// One-step compensation, not iterated: asking for 12 and measuring 11.9 sets 12 +
				// 0.1 = 12.1.
				U_odch = U + (U - U_odch);
				ZNastav(U_odch, 5);
			}

			private static void VyrInfoToshiba()
			{
				VyrobniInformaceFabric daty = new VyrobniInformaceFabric((TYP)0x67);
				string testName = "VER_DPS";

				Napajeni();

				// Device serial, display and OEM are written as zero. Convert.ToUInt32 throws
				// before any communication if txtVyrC is not a valid unsigned number.
				daty.VyrobniCisloPristroje = (UInt32)0;
				daty.Display = (Byte)0;
				daty.oem = (OEM_Version)0;
				daty.VyrobniCisloDesky = Convert.ToUInt32(frm.txtVyrC.Text);
				daty.VerzeHW = verDPS;

				// Unlike the other retry loops, this one retries the write and reset with no pause
				// between attempts.
				for (int i = 0; i < repeatCom; i++)
				{
					frm.DotazStopTest();
					try
					{
						Pelmelio.WriteVyrInfo(usbC0, daty, PacketGroup.NW_Vyr_info_toshiba_destilacni); 
						Pelmelio.ResetToshiba(usbC0);
						break;
					}
					catch (Exception exc)
					{
						if (i == (repeatCom - 1))
							throw new Exception("Toshiba na usbC0 nekomunikuje(" + exc.Message + ")");
					}
				}
				// The read-back runs outside any retry loop. Each of the four fields must equal
				// what was written, and a mismatch throws quoting the value read.
				paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);
				if (!paramKonst.VyrobniCisloPristroje.Equals(daty.VyrobniCisloPristroje))
					throw new Exception("VYR_C přístroje(" + paramKonst.VyrobniCisloPristroje.ToString() + ")");
				if (!paramKonst.VyrobniCisloDesky.Equals(daty.VyrobniCisloDesky))
					throw new Exception("VYR_C DPS(" + paramKonst.VyrobniCisloDesky.ToString() + ")");
				if (!paramKonst.display.Equals(daty.Display))
					throw new Exception("Display(" + paramKonst.display.ToString() + ")");
				if (!paramKonst.oem.Equals(daty.oem))
					throw new Exception("OEM(" + paramKonst.oem.ToString() + ")");

				frm.Uloz_do_table(testName, daty.VerzeHW.ToString());
			}

			private static void VerSwLoadToshiba()
			{
				string testName = "VER_SW_TOSH";
				string globalni_prom;
				string stav;

				Napajeni();
				#region CTENI VER DPS A SIT/SOLAR
				for (int i = 0; i < repeatCom; i++)
				{
					frm.DotazStopTest();
					try
					{
						paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);
						break;
					}
					catch (Exception)
					{
						if (i == (repeatCom - 1))
							throw new Exception("Toshiba na usbC0 nekomunikuje");
					}
				}
				frm.Uloz_do_table(testName, paramKonst.VerzeSW);
				frm.Uloz_do_table("VER_LOAD_TOSH", paramKonst.VerzeLoader);

				globalni_prom = paramKonst.Typ.ToString();
				// Only these two types get short labels; any other type is stored under its enum
				// name.
				if (paramKonst.Typ.Equals(TYP.AMR3_851_L)) globalni_prom = "AMR3";
				else if (paramKonst.Typ.Equals(TYP.AMR2_851_L)) globalni_prom = "AMR2";
				frm.Uloz_do_table("TYP_ZAR_TOSH", globalni_prom);
				#endregion

				// verDPS is a byte, so the charging row is skipped only for 1 and 2. For other
				// values it is SIT when the SIT bit of PristupNaData is set and SOLAR otherwise.
				if (!((verDPS > 0) && (verDPS <= 2)))
				{
					stav = "SOLAR";
					if (!(paramKonst.PristupNaData & TEST_PRISTROJE.SIT).Equals(0))
						stav = "SIT";
					frm.Uloz_do_table("TYP_DOBIJENI_TOSH", stav);
				}
			}

			private static void RTC()
			{
				string testName = "RTC";
				// The firmware path is the startup folder plus the PATH cell of the current grid
				// row. Sehraj_DCO_MSP_souborFW_Tunel_GUI returns the file that is then flashed.
				string soubor = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
				string BSLPassword = Application.StartupPath + "\\BSLPassword.txt";
				short tempint;
				bool retval = true;
				try
				{
					Napajeni();
					BINNastav(0x10);
					MonitorPrint("\r\nNahrání testovacího programu do MSP430");
					soubor = Sehraj_DCO_MSP_souborFW_Tunel_GUI(usbC0, AdrModul, soubor);
					USBFlashPro430.Run(new object[] { "ProgMSP", soubor, BSLPassword, MspListIndex, true, false });
					MonitorPrint(USBFlashPro430.report);
					frm.DotazStopTest();
					KorekceRTC_Tunel(out tempint);
				}
				catch (Exception exc)
				{
					MonitorPrint(USBFlashPro430.report);
					MonitorPrint("\r\n" + exc.Message);
					retval = false;
				}
				frm.Uloz_do_table(testName, retval == false ? "ERR" : "OK");
			}

			private static void RTC_10s()
			{
				string testName = "RTC_10s_MIN";

				Napajeni();
				// The period is rounded to five decimals and the same value goes to both the MIN
				// and MAX rows.
				double tempdouble = Math.Round(Mer10s_periodu(), 5);

				frm.Uloz_do_table(testName, tempdouble.ToString(), 10);
				frm.Uloz_do_table("RTC_10s_MAX", tempdouble.ToString(), 10);
			}
		}
	}
}
