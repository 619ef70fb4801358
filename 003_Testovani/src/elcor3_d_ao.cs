/*
 * Runs the production test of the analog-output module. Parametry takes the rows of the grid's
 * table, opens the tester and the usbC0 link, and for each row not yet measured calls the method
 * chosen in its switch. Each method sets the fixture routing and supplies and talks to the module
 * over Modbus, the flash programmer or I2C. It writes one or more table rows and ends with
 * OdpojSignal, so the next method starts from a disconnected fixture. Because one method fills
 * several rows, the rows it has already filled are skipped later in the loop.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

using ELCOR3MODULY;
using USBFLASHPROEFM;
using EEPROM;
using Tester;
using MODBUS;

namespace Testovani
{
	static partial class Testy
	{
		#region ELCOR3_D_AO
		public static partial class elcor3_d_AO
		{
			/// <summary>
			/// AdrModul is the Modbus address that every module call in this class uses.
			/// </summary>
			const int AdrModul = 245, AdrBroadcast = 0;

			// EEPROM
			const byte EEPROM_I2C_address = 0xA4;      // I2C adresa EEPROM, ve spodní 3 bitech je adresa a0,a1,a2
			const byte EEPROM_ADDR_T_MODULE_INFO = 0x00;   // pro ostatní moduly

			public static void Parametry()
			{
				DataTable tabparametry = (DataTable)frm.grid.DataSource;
				ReplaceFW(ref tabparametry);

				try
				{

					// When the TESTUJ column is visible, only rows with TESTUJ = 1 run; otherwise
					// the empty filter selects every row. Rows run in table order, not in the
					// order of the switch.
					DataRow[] testy = tabparametry.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
					if (testy == null || testy.Length.Equals(0)) return;
					
					Tester_Open("PPZ350", 10);
					usbC0.Open_Desc("PPZ148C0", 38400);

					// vykonej testy
					foreach (DataRow dr in testy)
					{
						string cv = dr["PARAMETR"].ToString();
						// A row is skipped when its name is empty or Namereno already has a value
						// for it, e.g. U_TP3_OFF_MIN after KALIBZ1P_3V3 has filled it. If
						// U_TP3_OFF_MIN is reached first, the whole of KALIBZ1P_3V3 runs from
						// there.
						if (string.IsNullOrEmpty(cv) || (!String.IsNullOrEmpty(Namereno(cv))))
							continue;

						frm.Blikej_gridem(cv);

						// A name that matches no case is passed over without a result.
						switch (cv)
						{
							#region identifikace
							case "POLE":
							case "POLE_D_VYR_C":
							case "TESTER_VYR_C":
								Tester_identif();
								break;
							case "VER_DPS":
								VER_DPS();
								break;
							#endregion identifikace
							#region kalibrace
							case "KALIBZ1P_3V3":
							case "U_TP3_OFF_MIN":
							case "U_TP3_OFF_MAX":
							case "U_TP3_ON_MIN":
							case "U_TP3_ON_MAX":
								KALIBZ1P_3V3();
								break;
							#endregion kalibrace
							#region PROGR
							case "PROG_LOADER":
							case "PROG_SW":
								PROG();
								break;
							#endregion
							#region Spotřeba
							case "I_KLID_PROCESOR_MIN":
							case "I_KLID_PROCESOR_MAX":
								I_KLID_PROCESOR_MIN();
								break;
							case "EEPROM_WR":
								EEPROM_WR();
								break;
							case "I_KLID_L1_5V_MIN":
							case "I_KLID_L1_5V_MAX":
							case "U_TP14_5V_MIN":
							case "U_TP14_5V_MAX":
								I_KLID_L1_5V_MIN();
								break;
							case "I_KLID_L1_28V_MIN":
							case "I_KLID_L1_28V_MAX":
							case "U_TP14_28V_MIN":
							case "U_TP14_28V_MAX":
								I_KLID_L1_28V_MIN();
								break;
							case "I_KLID_L2_5V_MIN":
							case "I_KLID_L2_5V_MAX":
							case "U_TP19_5V_MIN":
							case "U_TP19_5V_MAX":
								I_KLID_L2_5V_MIN();
								break;
							case "I_KLID_L2_28V_MIN":
							case "I_KLID_L2_28V_MAX":
							case "U_TP19_28V_MIN":
							case "U_TP19_28V_MAX":
								I_KLID_L2_28V_MIN();
								break;
							#endregion Spotřeba
							#region Napájení_smyček
							case "L1_5V_5mA_MIN":
							case "L1_5V_5mA_MAX":
							case "L1_5V_18mA_MIN":
							case "L1_5V_18mA_MAX":
							case "L1_15V_8mA_MIN":
							case "L1_15V_8mA_MAX":
							case "L1_15V_20mA_MIN":
							case "L1_15V_20mA_MAX":
								L1_5V_5mA_MIN();
								break;
							case "L2_5V_5mA_MIN":
							case "L2_5V_5mA_MAX":
							case "L2_5V_18mA_MIN":
							case "L2_5V_18mA_MAX":
							case "L2_15V_8mA_MIN":
							case "L2_15V_8mA_MAX":
							case "L2_15V_20mA_MIN":
							case "L2_15V_20mA_MAX":
								L2_5V_5mA_MIN();
								break;
							case "EEPROM_RD":
								EEPROM_RD();
								break;
							#endregion Napájení_smyček
						}
					}
				}
				finally
				{
					// Runs after the last row and also when a test method throws, so the tester is
					// closed in both cases.
					Tester_Close();
				}
			}
			/// <summary>
			/// Returns the fixture to its idle state: binary outputs off, both supply levels at 0
			/// and all routing off. Every test method calls it last, so each starts from the same
			/// state.
			/// </summary>
			private static void OdpojSignal()
			{
				BINNastav(0);
				ZNastav(0, 0);
				MUXNastav(MUX0.V_OFF, MUX1.V_OFF, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_OFF, MUX7.V_OFF); // směrování signálu odpojen
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); // směrování signálu odpojen
				MonitorPrint("\r\n=============================\r\nNapájení vypnuto");		
				wait.ms(200);
			}

			private static void KALIBZ1P_3V3()
			{
				string cv = "KALIBZ1P_3V3";

				// nastavení přípravku
				MUXNastav(MUX0.V_L15V, MUX1.V_OFF, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_V3V3, MUX7.V_OFF); // V_L15 , V_3V3
				DMUXNastav(0x02, 0, 0, 0, 0, 0, 0, 0); // DMUX0/DMUX1 - V_L15
				ZNastav(0, 3.3); // výstupní proud
				MNastav(MERVST.DC_NAPETI);

				wait.ms(1000); // čekání na zpomalovací kondenzátor
				// KalibZ1q runs at the 3.3 level set above, and the same ZNastav(0, 3.3) is
				// applied again right after it.
				double prum = KalibZ1q(3.3, 0.2);
				ZNastav(0, 3.3); // výstupní proud

				frm.Uloz_do_table(cv, prum.ToString(), 2);

				cv = "U_TP3_OFF_MIN";
				// nastavení přípravku
				MUXNastav(MUX0.V_OFF, MUX1.V_OFF, MUX2.V_L15V, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_V3V3, MUX7.V_OFF); // V_L15, V_3V3
				DMUXNastav(0, 0, 0x07, 0, 0, 0, 0, 0); // DMUX0/DMUX1 - V_L15, OE44
				MNastav(MERVST.DC_NAPETI);
				BINNastav(Tester.BINPIN.V44OUTPUT_ZAP, true); // OE44 = 1
				wait.ms(1000); // čekání na ustálení napětí
				
				// MCti takes a single reading here rather than an average.
				MCti(out prum);
				frm.Uloz_do_table(cv, prum.ToString(), 2);
				frm.Uloz_do_table("U_TP3_OFF_MAX", prum.ToString(), 2);

				cv = "U_TP3_ON_MIN";
				// nastavení přípravku
				MUXNastav(MUX0.V_OFF, MUX1.V_OFF, MUX2.V_L15V, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_V3V3, MUX7.L15V); // V_L15, V_3V3
				// The ON reading differs from the OFF one only by MUX7.L15V and DMUX7 = 0x03, with
				// OE44 still set from the previous step.
				DMUXNastav(0, 0, 0x07, 0, 0, 0, 0, 0x03); // DMUX0/DMUX1 - V_L15, OE44-AIN1-AIN2-DINV_1-DINV_2
				MNastav(MERVST.DC_NAPETI);
				wait.ms(1000); // čekání na ustálení napětí
				
				MCti(out prum);
				frm.Uloz_do_table(cv, prum.ToString(), 2); 
				frm.Uloz_do_table("U_TP3_ON_MAX", prum.ToString(), 2);

				OdpojSignal();
			}
			
			private static void PROG()
			{
				string cv = "PROG_LOADER";
				// nahrání programu do CPU
				string prgFile = Application.StartupPath + "\\module_flash.bin";
				Modul m = new Modul(Modul.TYP_MODULE_INFO.AO_Module);
				// fac_IdHwDps is raised by HeliosVER_DPS on top of the value that the AO_Module
				// configuration starts with. Convert.ToUInt32 throws if the form's serial is not a
				// number in uint range.
				m.AOConst.fac_IdHwDps += HeliosVER_DPS();
				m.AOConst.fac_VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
				// The image is saved as module_flash.bin in the program folder and deleted after
				// programming has finished.
				m.SaveToFile(prgFile);

				// připojení modulu
				ZNastav(0, 3.3);
				BINNastav(Tester.BINPIN.V44OUTPUT_ZAP, true); // OE44 = 1
				wait.ms(100); // čekání na ustálení proudu
				MUXNastav(MUX0.V_OFF, MUX1.LOADER, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_OFF, MUX7.L15V);
				DMUXNastav(0, 0x06, 0, 0, 0, 0, 0, 0x03); // USART-SWEN-LOADER-SWDIO-L15V

				wait.ms(1000); // čekání na ustálení proudu

				// Order matters: erase, then the loader, the application, and last the module
				// image at m.GetFlashAddr(); boot is disabled before Run starts the module.
				USBFlashProEFM.Inic("EFM32JG12BxxxF1024", true);
				USBFlashProEFM.ErasePages();
				USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_LOADER"));
				USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_SW"));
				USBFlashProEFM.Prog_file(prgFile, m.GetFlashAddr()); // nahrání programu 
				USBFlashProEFM.BootDisable();
				USBFlashProEFM.Run();

				wait.ms(3000);

				File.Delete(prgFile);  // smaž dočasný soubor programu

				// Both PROG rows get the programmer's OK() result, so one call covers PROG_LOADER
				// and PROG_SW.
				frm.Uloz_do_table(cv, USBFlashProEFM.OK());
				frm.Uloz_do_table("PROG_SW", USBFlashProEFM.OK());

				OdpojSignal();
			} // programování modulu
			
			private static void I_KLID_PROCESOR_MIN()
			{
				string cv = "I_KLID_PROCESOR_MIN";
				// nastavení přípravku
				ZNastav(0, 3.3);
				BINNastav(Tester.BINPIN.V44OUTPUT_ZAP, true); // OE44 = 1

				wait.ms(100); // čekání na ustálení proudu

				MUXNastav(MUX0.V_L16_PW, MUX1.V_L16_SIG, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_OFF, MUX7.L15V);
				DMUXNastav(0x06, 0x05, 0, 0, 0, 0, 0, 0x03); // USART-SWEN-LOADER-SWDIO-L15V

				MNastav(MERVST.VOLT_RMAX);

				wait.ms(1000); // čekání na ustálení proudu

				// zapnutí modulu
				Modbus.PovolZapisModbus(usbC0, AdrModul, 0x0176, MODBUS.SECTION.Servisni, 3);
				wait.ms(500);
				Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.ZapVypTestMod, true, 3); // zapnutí výstupů v testovacím režimu
				wait.ms(300);
				Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.SleepMod, true, 3); // uspání

				wait.ms(500);
				// změření zbytkového proudu
				MUXNastav(MUX0.V_L15V_KLID, MUX1.V_OFF, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_OFF, MUX7.L15V);
				DMUXNastav(0x06, 0x00, 0, 0, 0, 0, 0, 0x03); // USART-SWEN-L15V_KLID-L15V

				wait.ms(1000); // čekání na ustálení proudu

				double prum;
				CtiPrumer(out prum, 100, 500); // čtení napětí

				frm.Uloz_do_table(cv, prum.ToString(), 2);
				frm.Uloz_do_table("I_KLID_PROCESOR_MAX", prum.ToString(), 2);

				OdpojSignal();
			}
			
			private static void EEPROM_WR()
			{
				string cv = "EEPROM_WR";
				EEPROM.WRITE_M24C01 m = new WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.AO_Module); // AO
				ZNastav(0, 3.3);
				BINNastav(Tester.BINPIN.V44OUTPUT_ZAP, true); // OE44 = 1

				wait.ms(100); // čekání na ustálení proudu
				MUXNastav(MUX0.V_OFF, MUX1.V_OFF, MUX2.V_EEPROM_PW, MUX3.V_EEPROM_LS, MUX4.V_OFF, MUX5.V_SPOLE_PW, MUX6.V_EEPROM_PW, MUX7.L15V);
				DMUXNastav(0, 0, 0x06, 0x04, 0, 0x06, 0x06, 0x03); // SPOLE_PW-SPOLE_LS-EEPROM_PW-L15

				wait.ms(1000); // čekání na ustálení napětí

				m.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
				m.moduleInfo.PCBver = HeliosVER_DPS();
				// The module info carries the form's serial number and HeliosVER_DPS. It is
				// serialized and written from EEPROM address 0x00 on the device at 0xA4.
				byte[] ba = m.moduleInfo.Serialize();
				ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ba, 4);

				frm.Uloz_do_table(cv, "OK");

				OdpojSignal();
			}
			/// <summary>
			/// Reads the module info back with the routing of EEPROM_WR and compares it with a block
			/// built from the serial number and PCB version now in the form.
			/// </summary>
			private static void EEPROM_RD()
			{
				string cv = "EEPROM_RD";
				// m is filled only in memory and serves as the expected value, while mRead
				// receives the bytes read back into a buffer sized by GetStructSize.
				EEPROM.WRITE_M24C01 m = new WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.AO_Module); // AO
				EEPROM.WRITE_M24C01 mRead = new WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.AO_Module);
				byte[] ba = new byte[mRead.moduleInfo.GetStructSize()];
				ZNastav(0, 3.3);
				BINNastav(Tester.BINPIN.V44OUTPUT_ZAP, true); // OE44 = 1
				wait.ms(100);
				MUXNastav(MUX0.V_OFF, MUX1.V_OFF, MUX2.V_EEPROM_PW, MUX3.V_EEPROM_LS, MUX4.V_OFF, MUX5.V_SPOLE_PW, MUX6.V_EEPROM_PW, MUX7.L15V);
				DMUXNastav(0, 0, 0x06, 0x04, 0, 0x06, 0x06, 0x03); // SPOLE_PW-SPOLE_LS-EEPROM_PW-L15
				wait.ms(1000);
			
				// Serial and PCB version are taken from the form again, so the result is OK only
				// if they are unchanged since EEPROM_WR.
				m.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
				m.moduleInfo.PCBver = HeliosVER_DPS();
				CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref ba, mRead.moduleInfo.GetStructSize(), 4);
				mRead.moduleInfo.Deserialize(ba);
				frm.Uloz_do_table(cv, m.IsEqual(mRead) ? "OK" : "ERR");
			
				OdpojSignal();
			}
			
			/// <summary>
			/// Takes the same steps and writes the same rows as I_KLID_SMYCKY("L1", "TP14", 5,
			/// PRIVOD_L1_ZAP).
			/// </summary>
			private static void I_KLID_L1_5V_MIN()
			{
				string cv = "I_KLID_L1_5V_MIN";
				// nastavení přípravku
				MUXNastav(MUX0.V_OFF, MUX1.V_OFF, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_OFF, MUX7.L15V); // L15
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0x03); // L15
				ZNastav(5, 3.3); // výstupní proud
				BINNastav(Tester.BINPIN.V44OUTPUT_ZAP, true); // OE44 = 1
				BINNastav(Tester.BINPIN.PRIVOD_L1_ZAP, true); // BIN90408_PRIVOD_L1_ZAP
				MNastav(MERVST.MIL_A);
				
				wait.ms(1000); // čekání na zapnutí portu
				double prum;
				CekejNaInterval(cv, out prum, 2, 100, 5000, 500);
				frm.Uloz_do_table(cv, prum.ToString(), 2);
				frm.Uloz_do_table("I_KLID_L1_5V_MAX", prum.ToString(), 2);

				cv = "U_TP14_5V_MIN";
				// nastavení přípravku
				MUXNastav(MUX0.V_OFF, MUX1.V_OFF, MUX2.V_L15V, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_V3V3, MUX7.L15V); // V_L15, V_3V3
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0x03); // V_L15
				MNastav(MERVST.DC_NAPETI);
				wait.ms(100); // čekání na ustálení napětí
				MCti(out prum);
				
				frm.Uloz_do_table(cv, prum.ToString(), 2);
				frm.Uloz_do_table("U_TP14_5V_MAX", prum.ToString(), 2);

				OdpojSignal();
			}

			/// <summary>
			/// Each wrapper fixes the loop, test point, supply and feed pin, and the row names
			/// built from them must match the cases in Parametry.
			/// </summary>
			private static void I_KLID_L1_28V_MIN() { I_KLID_SMYCKY("L1", "TP14", 28, Tester.BINPIN.PRIVOD_L1_ZAP); }
			private static void I_KLID_L2_5V_MIN() { I_KLID_SMYCKY("L2", "TP19", 5, Tester.BINPIN.PRIVOD_L2_ZAP); }
			private static void I_KLID_L2_28V_MIN() { I_KLID_SMYCKY("L2", "TP19", 28, Tester.BINPIN.PRIVOD_L2_ZAP); }

			/// <summary>
			/// Klidový proud smyčky a napětí jejího testovacího bodu při daném napájení smyčky, jako I_KLID_L1_5V_MIN.
			/// </summary>
			private static void I_KLID_SMYCKY(string smycka, string tp, double napeti, Tester.BINPIN privod)
			{
				// napeti is formatted with its default text, so loop L2 with 28 gives
				// I_KLID_L2_28V_MIN.
				string cv = "I_KLID_" + smycka + "_" + napeti + "V_MIN";
				// nastavení přípravku
				MUXNastav(MUX0.V_OFF, MUX1.V_OFF, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_OFF, MUX7.L15V); // L15
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0x03); // L15
				ZNastav(napeti, 3.3); // výstupní proud
				BINNastav(Tester.BINPIN.V44OUTPUT_ZAP, true); // OE44 = 1
				BINNastav(privod, true); // přívod smyčky
				MNastav(MERVST.MIL_A);

				wait.ms(1000); // čekání na zapnutí portu
				double prum;
				CekejNaInterval(cv, out prum, 2, 100, 5000, 500);
				frm.Uloz_do_table(cv, prum.ToString(), 2);
				// Replace turns the _MIN name into its _MAX twin, e.g. I_KLID_L2_28V_MAX, which
				// gets the same value.
				frm.Uloz_do_table(cv.Replace("_MIN", "_MAX"), prum.ToString(), 2);

				cv = "U_" + tp + "_" + napeti + "V_MIN";
				// nastavení přípravku
				MUXNastav(MUX0.V_OFF, MUX1.V_OFF, MUX2.V_L15V, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_V3V3, MUX7.L15V); // V_L15, V_3V3
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0x03); // V_L15
				MNastav(MERVST.DC_NAPETI);
				wait.ms(100); // čekání na ustálení napětí
				MCti(out prum);

				frm.Uloz_do_table(cv, prum.ToString(), 2);
				frm.Uloz_do_table(cv.Replace("_MIN", "_MAX"), prum.ToString(), 2);

				OdpojSignal();
			}

			/// <summary>
			/// The wrappers pick byte 18 for L1 and byte 20 for L2, together with the matching feed
			/// pin and name prefix.
			/// </summary>
			private static void L1_5V_5mA_MIN() { SMYCKA(18, Tester.BINPIN.PRIVOD_L1_ZAP, "L1"); }
			private static void L2_5V_5mA_MIN() { SMYCKA(20, Tester.BINPIN.PRIVOD_L2_ZAP, "L2"); }

			/// <summary>
			/// Proud smyčky napájené 5 V (5 a 18 mA) a 15 V (8 a 20 mA). Výstup se zadá zápisem DIO (22 bajtů, 2 bajty na výstup
			/// od bajtu 18, 0x800 na mA jako AOUT u elcor3_d_vstupu_zona2_094); komunikace s modulem jako u I_KLID_PROCESOR_MIN.
			/// </summary>
			private static void SMYCKA(int bajt, Tester.BINPIN privod, string smycka)
			{
				// nastavení přípravku
				MUXNastav(MUX0.V_L16_PW, MUX1.V_L16_SIG, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_OFF, MUX7.L15V);
				DMUXNastav(0x06, 0x05, 0, 0, 0, 0, 0, 0x03); // USART-SWEN-L15V
				BINNastav(Tester.BINPIN.V44OUTPUT_ZAP, true); // OE44 = 1
				BINNastav(privod, true); // přívod smyčky
				MNastav(MERVST.MIL_A);
				// The block starts zeroed and is kept across all four Proud calls, so the other
				// output's bytes stay 0 and each call overwrites only its own two bytes.
				byte[] data = new byte[22];

				// Local function that captures data, bajt and smycka. The loop supply is set here,
				// so no ZNastav runs before the first call.
				void Proud(double napeti, int mA, int zadani)
				{
					// E.g. L1 with 15 V and 20 mA gives L1_15V_20mA_MIN, one of the cases in
					// Parametry.
					string cv = smycka + "_" + napeti + "V_" + mA + "mA_MIN";
					ZNastav(napeti, 3.3);
					wait.ms(1000); // čekání na zapnutí portu
					// High byte first: 0x2800 gives data[bajt] = 0x28 and data[bajt + 1] = 0x00.
					data[bajt] = (byte)(zadani >> 8);
					data[bajt + 1] = (byte)zadani;
					Modbus.ZapisDIOModbus(usbC0, data, AdrModul, 2);
					Modbus.ZapisDIOModbus(usbC0, data, AdrModul, 2); // zdvojit
					double prum;
					CekejNaInterval(cv, out prum, 3, 100, 5000);
					frm.Uloz_do_table(cv, prum.ToString(), 2);
					frm.Uloz_do_table(cv.Replace("_MIN", "_MAX"), prum.ToString(), 2);
				}
				// 5 × 0x800 = 0x2800, 18 × 0x800 = 0x9000 and 8 × 0x800 = 0x4000. The 20 mA point
				// uses 0x9FFF, one below 20 × 0x800 = 0xA000.
				Proud(5, 5, 0x2800);
				Proud(5, 18, 0x9000);
				Proud(15, 8, 0x4000);
				Proud(15, 20, 0x9FFF);

				OdpojSignal();
			}
		}
		#endregion ELCOR3_D_AO
	}
}
