/*
 * Runs the production test of a board with an MSP module, using a tester opened as PPZ194 and the
 * usbC0 port at 38400 baud. Parametry picks the grid rows to test and hands each parameter name to
 * a routine. Each routine sets the tester routing (BIN, MUX, DMUX), the supply (ZNastav) and the
 * measurement mode (MNastav), then stores its result through frm.Uloz_do_table. Analog routines
 * first power-cycle through Vyp_nap, and routines that talk over usbC0 first call
 * NastavKomunikaci. The tester is closed in a finally block, so it is closed even when a routine
 * throws.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Testovani
{
	internal static partial class Testy
	{
		public static partial class miniElcor_d_SCR
		{
			/// <summary>
			/// Register addresses in the MSP module that the Modbus calls below use. vyr_c and
			/// pocitadlo are read with a count of 2, so each call covers its address and the next
			/// one.
			/// </summary>
			private struct regMSP
			{
				public const byte ident_modulu = 0;
				public const byte c_revize = 1;
				public const byte vyr_c = 2;
				public const byte per_cteni = 7;
				public const byte status_okam = 18;
				public const byte pocitadlo = 19;
				public const byte heslo = 33;
				public const byte adresa = 35;
				public const byte data_asyn = 38;
				public const byte data_syn = 103;
			}

			public static void Parametry()
			{
				var table = (DataTable)frm.grid.DataSource;
				try
				{
					// When the TESTUJ column is shown, only rows with TESTUJ = 1 are taken. When
					// it is hidden, the empty filter makes DataTable.Select return every row.
					var rows = table.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
					// Returning here still passes through the finally block, so Tester_Close runs
					// even though Tester_Open was never called.
					if (rows == null || rows.Length.Equals(0)) return;
					// The tester and usbC0 stay open for the whole loop, and every routine it
					// calls shares them.
					Tester_Open("PPZ194", 10);
					usbC0.Open_Desc("PPZ148C0", 38400);
					foreach (var r in rows)
					{
						var parameterName = r["PARAMETR"].ToString();
						// A row is skipped when its name is empty or when Namereno already returns
						// a value for it. Each routine stores every name of its case group
						// (U_MP6_0_1 fills all four U_MP6 names), so one call serves the whole
						// group.
						if (string.IsNullOrEmpty(parameterName) || !string.IsNullOrEmpty(Namereno(parameterName))) continue;
						frm.Blikej_gridem(parameterName);
						// There is no default case, so a name not listed here is left unmeasured.
						switch (parameterName)
						{
							case "POLE":
							case "POLE_D_VYR_C":
							case "TESTER_VYR_C":
								Tester_identif();
								break;
							case "VER_DPS":
								VER_DPS();
								break;
							case "LOAD_MSP":
								LOAD_MSP();
								break;
							case "INIC_MSP":
								INIC_MSP();
								break;
							case "VER_SW_MSP":
								VER_SW_MSP();
								break;
							case "IKL_OFF":
								IKL_OFF();
								break;
							case "IKL_ON":
								IKL_ON();
								break;
							case "U_MP4_MIN":
							case "U_MP4_MAX":
								U_MP4();
								break;
							case "U_MP4_27_MIN":
							case "U_MP4_27_MAX":
								U_MP4_27();
								break;
							case "U_MP5_MIN":
							case "U_MP5_MAX":
								U_MP5();
								break;
							case "U_MP6_0_MIN":
							case "U_MP6_0_MAX":
							case "U_MP6_1_MIN":
							case "U_MP6_1_MAX":
								U_MP6_0_1();
								break;
							case "U_MP7_0_MIN":
							case "U_MP7_0_MAX":
							case "U_MP7_1_MIN":
							case "U_MP7_1_MAX":
								U_MP7_0_1();
								break;
							case "U_MP8_MIN":
							case "U_MP8_MAX":
								U_MP8();
								break;
							case "IZKR_MP8-9_MIN":
							case "IZKR_MP8-9_MAX":
								IZKR_MP8_9();
								break;
							case "COM_ENC_MIN":
							case "COM_ENC_MAX":
								COM_ENC();
								break;
						}
					}
				}
				finally
				{
					// This runs on a normal end and on any exception from a routine. The exception
					// then reaches the caller after the tester is closed.
					Tester_Close();
				}
			}

			/// <summary>
			/// Puts the tester into the routing used for traffic with the module and brings the
			/// supply to 3.6 V. INIC_MSP, VER_SW_MSP and COM_ENC call it before their first request
			/// over usbC0, and LOAD_MSP calls it before flashing.
			/// </summary>
			private static void NastavKomunikaci()
			{
				BINNastav(0);
				MUXNastav(Tester.MUX0.BUS14, Tester.MUX1.BUS13, Tester.MUX2.BUS11, Tester.MUX3.BUS09, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS09, Tester.MUX7.BUS09);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				ZNastav(3.6, 0.0d);
			}

			/// <summary>
			/// Power-cycles by setting BIN to 0 and ZNastav to 0, 0, then waits 500 ms. The caller
			/// turns the supply back on with its own ZNastav. MUX, DMUX and MNastav settings stay
			/// as they were.
			/// </summary>
			private static void Vyp_nap()
			{
				BINNastav(0); ZNastav(0, 0);
				MonitorPrint("\r\n=============================\r\nVyp/Zap napájení");
				wait.ms(500);
			}

			/// <summary>
			/// Flashes the module through USBFlashPro430 after the operator confirms twice. When
			/// the TESTUJ column is shown, two more confirmations are needed for burning the fuse.
			/// Any No answer throws, and the catch turns every exception into ERR.
			/// </summary>
			private static void LOAD_MSP()
			{
				const string parameterName = "LOAD_MSP";
				var odpoved = DialogResult.No;
				var result = true;
				try
				{
					NastavKomunikaci();
					BINNastav(64);
					var pojistkuPalit = frm.grid.Columns["TESTUJ"].Visible;
					// The PATH cell of the currently selected grid row is appended directly to the
					// startup folder. A null cell value throws here, and the catch records that as
					// ERR.
					var pathDataFile = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
					var pathBSL = Application.StartupPath + @"\BSLPassword.txt";
					var note = "Kalibrační data procesoru v sektoru INFO A budou ztracena" + Environment.NewLine +
						"Chcete opravdu pokračovat ?" + Environment.NewLine + Environment.NewLine;
					odpoved = MessageBox.Show(note, @"Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					if (odpoved == DialogResult.Yes) odpoved = MessageBox.Show(@"Jste si opravdu jisti ? ", @"Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					// This text is never shown, because the catch discards the exception and only
					// ERR reaches the table.
					if (odpoved == DialogResult.No) throw new Exception("fce USBFlashPro430.AutoProgMSP(!(Testy.usbC0.IsOpen && Pelmelio.Sehraj_DCO_MSP_souborFW(Testy.usbC0, pathDataFile, pathBSL)))");

					// The fuse dialogs appear only when the TESTUJ column is visible, and the same
					// flag is passed to Run as its last argument.
					if (pojistkuPalit)
					{
						note = "Je odstartována procedúra 'Spálení ochranné pojistky' (pojistku již nelze obnovit)!!!" + Environment.NewLine;
						note += "Po vypálení pojistky, nelze do mikroprocesoru rady MSP430" + Environment.NewLine;
						note += "přistupovat přes rozhraní (JTAG)." + Environment.NewLine;
						note += Environment.NewLine + "Chcete opravdu pokračovat ?" + Environment.NewLine + Environment.NewLine;
						odpoved = MessageBox.Show(note, @"Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
						if (odpoved == DialogResult.Yes) odpoved = MessageBox.Show(@"Jste si opravdu jisti ? ", @"Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
						if (odpoved == DialogResult.No) throw new Exception("fce USBFlashPro430.AutoProgMSP(Volba užívatele pojistku nepálit)");
					}

					USBFLASHPRO430.USBFlashPro430.Run("ProgMSP_JTAG_BSL", pathDataFile, pathBSL, MspListIndex, pojistkuPalit);
					wait.ms(1000);
				}
				catch (Exception)
				{
					result = false;
				}
				// USBFlashPro430.report is printed even when the operator declined and Run was
				// never called, so it then holds whatever it held before.
				MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);
				frm.Uloz_do_table(parameterName, result ? "OK" : "ERR");
			}

			/// <summary>
			/// Brings the module up over Modbus. It waits for an answer, initialises the password
			/// registers, writes the service and factory values, saves them to EEPROM, resets, and
			/// checks the serial number read back against txtVyrC.
			/// </summary>
			private static void INIC_MSP()
			{
				const string parameterName = "INIC_MSP";
				long readValue;
				var result = string.Empty;

				NastavKomunikaci();

				// Polls ident_modulu with one retry per call and waits 300 ms after each failure.
				// The exception is raised only on the attempt with index 39, so it needs Opakuj of
				// at least 40. With fewer attempts, or after a Storno press, the loop simply ends
				// and the writes below are still tried.
				for (var i = 0; i < Opakuj; i++)
				{
					if (frm.StopTest) break;//klávesa "Storno"
					try { MODBUS.Modbus.CtiRegModbus(usbC0, out readValue, AdrModul, regMSP.ident_modulu, 1, 1); }
					catch (Exception) { if (i == 39)throw new Exception("MSP na usbC0 nekomunikuje"); wait.ms(300); continue; }
					break;
				}

				// The password initialisation runs before any write, and every write below passes
				// the heslo register.
				MODBUS.Modbus.InicHeselMsp(usbC0, regMSP.heslo, AdrModul, Opakuj);
				frm.DotazStopTest();

				MODBUS.Modbus.ZapisRegModbus(usbC0, 7, regMSP.heslo, AdrModul, regMSP.per_cteni, 1, MODBUS.SECTION.Servisni, Opakuj);
				//smaž počítadlo0, resetuj status_HW
				MODBUS.Modbus.ZapisRegModbus(usbC0, 0, regMSP.heslo, AdrModul, regMSP.status_okam, 1, MODBUS.SECTION.Servisni, Opakuj);

				//zápis verze DPS
				var verDps = (ushort)(0x3200 + HeliosVER_DPS());
				// The version word is 0x3200 plus the board version from HeliosVER_DPS. For
				// example, 5 gives 0x3205 (12805), which is written to ident_modulu in the factory
				// section.
				MODBUS.Modbus.ZapisRegModbus(usbC0, verDps, regMSP.heslo, AdrModul, regMSP.ident_modulu, 1, MODBUS.SECTION.Tovarni, Opakuj);

				//zápis výrobního čísla
				MODBUS.Modbus.ZapisRegModbus(usbC0, Convert.ToInt64(frm.txtVyrC.Text), regMSP.heslo, AdrModul, regMSP.vyr_c, 2, MODBUS.SECTION.Tovarni, Opakuj);

				//- uložit konf do EEPROM (tovární sekce)
				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.WriteEEPROM, true, Opakuj);
				// The values are saved to EEPROM before the reset, which reloads from EEPROM, so
				// the read-back below checks the saved copy rather than the value just written.
				wait.ms(300);
				//- reset MSP + načtení všeho z EEPROM(oba segmenty)
				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true, Opakuj);
				wait.ms(300);//reset procesoru zpožděn

				//kontrola čísla DPS
				MODBUS.Modbus.CtiRegModbus(usbC0, out readValue, AdrModul, regMSP.vyr_c, 2, Opakuj);
				// Convert.ToUInt32 throws OverflowException when the read value is negative or
				// above uint.MaxValue. The typed text is parsed again for the comparison. On a
				// mismatch the error shows the read value padded to ten digits, so 123 appears as
				// 0000000123.
				var vycti_vyr_c = Convert.ToUInt32(readValue);
				if (vycti_vyr_c != Convert.ToUInt32(frm.txtVyrC.Text))
					throw new Exception("Vyčtené VYR_C DPS(" + vycti_vyr_c.ToString("0000000000") + ")");

				// OK is stored only when every step above has passed. Any failure leaves INIC_MSP
				// unset, and the exception ends Parametry.
				frm.Uloz_do_table(parameterName, "OK");
			}

			/// <summary>
			/// Reads the revision register as two bytes and stores them as major.minor with a
			/// two-digit minor, so bytes 2 and 5 become "2.05". If Storno stops the loop before any
			/// read, the array is still zero and "0.00" is stored.
			/// </summary>
			private static void VER_SW_MSP()
			{
				const string parameterName = "VER_SW_MSP";
				var result = new byte[2];
				NastavKomunikaci();
				for (var i = 0; i < Opakuj; i++)
				{
					if (frm.StopTest) break;//klávesa "Storno"
					try { MODBUS.Modbus.CtiRegModbus(usbC0, out result, AdrModul, regMSP.c_revize, 1, false, 1); }
					catch (Exception) { if (i == 39) throw new Exception("MSP na usbC0 nekomunikuje"); wait.ms(300); continue; }
					break;
				}
				frm.Uloz_do_table(parameterName, string.Format("{0}.{1:00}", result[0], result[1]));
			}

			/// <summary>
			/// Reads current in the dIlsf_DC mode after a power cycle. It differs from IKL_ON only
			/// in MUX2 (bus 10 here, bus 11 there) and in the waiting helper it uses.
			/// </summary>
			private static void IKL_OFF()
			{
				const string parameterName = "IKL_OFF";
				var value = 0.0d;
				Vyp_nap();
				MUXNastav(Tester.MUX0.BUS09, Tester.MUX1.BUS09, Tester.MUX2.BUS10, Tester.MUX3.BUS09, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS09, Tester.MUX7.BUS09);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				MNastav(Tester.MERVST.dIlsf_DC, 0);
				ZNastav(3.6, 0.0d);
				CekejNaHodnotu(parameterName, out value, 3, 100, 6000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
			}

			private static void IKL_ON()
			{
				const string parameterName = "IKL_ON";
				var value = 0.0d;
				Vyp_nap();
				MUXNastav(Tester.MUX0.BUS09, Tester.MUX1.BUS09, Tester.MUX2.BUS11, Tester.MUX3.BUS09, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS09, Tester.MUX7.BUS09);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				MNastav(Tester.MERVST.dIlsf_DC, 0);
				ZNastav(3.6, 0.0d);
				// CekejNaIntervalPrumer is given 0.48 in addition to the timing values that the
				// other helpers receive.
				CekejNaIntervalPrumer(parameterName, out value, 0.48, 3, 100, 3000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
			}

			/// <summary>
			/// One VDC reading, taken after a power cycle at 3.6 V, is stored under both the MIN
			/// and the MAX name, so both rows of the pair get the same value.
			/// </summary>
			private static void U_MP4()
			{
				const string parameterName = "U_MP4_MIN";
				var value = 0.0d;
				Vyp_nap();
				MUXNastav(Tester.MUX0.BUS09, Tester.MUX1.BUS09, Tester.MUX2.BUS11, Tester.MUX3.BUS12, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS03, Tester.MUX7.BUS09);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				MNastav(Tester.MERVST.VDC, 0);
				ZNastav(3.6, 0.0d);
				CekejNaIntervalPrumerMin(parameterName, out value, 3, 100, 3000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("U_MP4_MAX", value.ToString(), 3);
			}

			/// <summary>
			/// Same routing and measurement as U_MP4, but with the supply at 2.7 V.
			/// </summary>
			private static void U_MP4_27()
			{
				const string parameterName = "U_MP4_27_MIN";
				var value = 0.0d;
				Vyp_nap();
				MUXNastav(Tester.MUX0.BUS09, Tester.MUX1.BUS09, Tester.MUX2.BUS11, Tester.MUX3.BUS12, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS03, Tester.MUX7.BUS09);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				MNastav(Tester.MERVST.VDC, 0);
				ZNastav(2.7, 0.0d);//napětí jsem snížil na 2,7V  
				CekejNaIntervalPrumerMin(parameterName, out value, 3, 100, 3000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("U_MP4_27_MAX", value.ToString(), 3);
			}

			private static void U_MP5()
			{
				const string parameterName = "U_MP5_MIN";
				var value = 0.0d;
				Vyp_nap();
				MUXNastav(Tester.MUX0.BUS09, Tester.MUX1.BUS09, Tester.MUX2.BUS11, Tester.MUX3.BUS12, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS03, Tester.MUX7.BUS09);
				// The only difference from U_MP4 is DMUX channel 3, which is set to 1 here.
				DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
				MNastav(Tester.MERVST.VDC, 0);
				ZNastav(3.6, 0.0d);
				CekejNaIntervalPrumerMin(parameterName, out value, 3, 100, 3000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("U_MP5_MAX", value.ToString(), 3);
			}

			/// <summary>
			/// Takes two readings on the same routing: the first with BIN 0 after the power cycle,
			/// the second with BIN 32 after another power cycle. The second name is blinked here
			/// because Parametry blinked only the row that started the call.
			/// </summary>
			private static void U_MP6_0_1()
			{
				var parameterName = "U_MP6_0_MIN";
				var value = 0.0d;
				Vyp_nap();
				MUXNastav(Tester.MUX0.BUS09, Tester.MUX1.BUS09, Tester.MUX2.BUS11, Tester.MUX3.BUS09, Tester.MUX4.BUS09, Tester.MUX5.BUS12, Tester.MUX6.BUS03, Tester.MUX7.BUS09);
				DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);
				MNastav(Tester.MERVST.VDC, 0);
				ZNastav(3.6, 0.0d);
				CekejNaIntervalPrumerMin(parameterName, out value, 3, 100, 3000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("U_MP6_0_MAX", value.ToString(), 3);

				parameterName = "U_MP6_1_MIN";
				frm.Blikej_gridem(parameterName);
				Vyp_nap();
				// BIN 32 is set after Vyp_nap has cleared BIN and before the supply comes back.
				BINNastav(32);
				ZNastav(3.6, 0.0d);
				CekejNaIntervalPrumerMin(parameterName, out value, 3, 100, 3000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("U_MP6_1_MAX", value.ToString(), 3);
			}

			/// <summary>
			/// Follows the pattern of U_MP6_0_1 with DMUX5 at 2, but here BIN 32 is on for the
			/// first reading instead of the second.
			/// </summary>
			private static void U_MP7_0_1()
			{
				var parameterName = "U_MP7_0_MIN";
				var value = 0.0d;
				Vyp_nap();
				BINNastav(32);
				MUXNastav(Tester.MUX0.BUS09, Tester.MUX1.BUS09, Tester.MUX2.BUS11, Tester.MUX3.BUS09, Tester.MUX4.BUS09, Tester.MUX5.BUS12, Tester.MUX6.BUS03, Tester.MUX7.BUS09);
				DMUXNastav(0, 0, 0, 0, 0, 2, 0, 0);
				MNastav(Tester.MERVST.VDC, 0);
				ZNastav(3.6, 0.0d);
				CekejNaIntervalPrumerMin(parameterName, out value, 3, 100, 3000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("U_MP7_0_MAX", value.ToString(), 3);

				parameterName = "U_MP7_1_MIN";
				frm.Blikej_gridem(parameterName);
				// The power cycle keeps BIN 32 set from the first reading, because
				// Vyp_nap clears only BIN, not the routing, and no BIN is set again before this
				// reading.
				Vyp_nap();
				// Vyp_nap has just set BIN to 0 and nothing sets it again, so this reading runs
				// with BIN 0 on the routing kept from the first reading.
				ZNastav(3.6, 0.0d);
				CekejNaIntervalPrumerMin(parameterName, out value, 3, 100, 3000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("U_MP7_1_MAX", value.ToString(), 3);
			}

			/// <summary>
			/// Same pattern as U_MP4, with MUX7 on bus 12 and MUX3 on bus 9.
			/// </summary>
			private static void U_MP8()
			{
				var parameterName = "U_MP8_MIN";
				var value = 0.0d;
				Vyp_nap();
				MUXNastav(Tester.MUX0.BUS09, Tester.MUX1.BUS09, Tester.MUX2.BUS11, Tester.MUX3.BUS09, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS03, Tester.MUX7.BUS12);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				MNastav(Tester.MERVST.VDC, 0);
				ZNastav(3.6, 0.0d);
				CekejNaIntervalPrumerMin(parameterName, out value, 3, 100, 3000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("U_MP8_MAX", value.ToString(), 3);
			}

			/// <summary>
			/// Unlike the other routines, this one waits a fixed 3 s, takes the average through
			/// CtiPrumer and divides it by 100. For example, an average of 250 is stored as 2.5.
			/// </summary>
			private static void IZKR_MP8_9()
			{
				var parameterName = "IZKR_MP8-9_MIN";
				var value = 0.0d;
				Vyp_nap();
				MUXNastav(Tester.MUX0.BUS09, Tester.MUX1.BUS09, Tester.MUX2.BUS11, Tester.MUX3.BUS03, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS09, Tester.MUX7.BUS12);
				DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
				MNastav(Tester.MERVST.VDC, 0);
				BINNastav(32);
				ZNastav(3.6, 0.0d);
				wait.ms(3000);
				CtiPrumer(out value, 100, 300);
				value /= 100;
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("IZKR_MP8-9_MAX", value.ToString(), 3);
			}

			/// <summary>
			/// Measures how far the module's pocitadlo register advances across a 3 s pulse on BIN
			/// bit 0. BIN is set to 17 and then back to 16, and a measurement cycle runs before and
			/// after the pulse. The difference is stored under both names, so readings of 1000 and
			/// then 1003 give 3.
			/// </summary>
			private static void COM_ENC()
			{
				const string parameterName = "COM_ENC_MIN";
				var result = string.Empty;
				var pocStart = (long)0;
				var pocStop = (long)0;
				var pocetCyklu = (long)0;
				Vyp_nap();
				NastavKomunikaci();

				#region Virtual clear
				BINNastav(16);
				// The SCR_ODMER coil starts a cycle. status_okam is then polled once a second for
				// up to 10 s, until ReadStatusOkamzitySCR returns an empty string. Any text left
				// after the loop is thrown as the error. A Storno press before the first read
				// leaves result empty, so execution continues.
				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.SCR_ODMER, true, Opakuj);
				for (var i = 10; i > 0; i--)
				{
					if (frm.StopTest) break;//klávesa "Storno"
					result = MODBUS.Modbus.ReadStatusOkamzitySCR(usbC0, AdrModul, regMSP.status_okam, MODBUS.STATUS_SCR.Okamzity, Opakuj);
					if (string.IsNullOrEmpty(result) || frm.StopTest) break;
					MonitorPrint(Environment.NewLine + "====================" + Environment.NewLine + "Čekám na status " + i + " sec");
					wait.ms(1000);
				}
				if (!string.IsNullOrEmpty(result)) throw new Exception(result);

				// The start count is read only after the status has come back empty.
				MODBUS.Modbus.CtiRegModbus(usbC0, out pocStart, AdrModul, regMSP.pocitadlo, 2, Opakuj);
				#endregion

				BINNastav(17);
				wait.ms(3000);
				BINNastav(16);

				#region Virtual set
				// Repeats the same cycle and status wait. result already holds an empty string
				// here, so a Storno press before the first read again skips the throw.
				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.SCR_ODMER, true, Opakuj);
				for (var i = 10; i > 0; i--)
				{
					if (frm.StopTest) break;//klávesa "Storno"
					result = MODBUS.Modbus.ReadStatusOkamzitySCR(usbC0, AdrModul, regMSP.status_okam, MODBUS.STATUS_SCR.Okamzity, Opakuj);
					if (string.IsNullOrEmpty(result) || frm.StopTest) break;
					MonitorPrint(Environment.NewLine + "====================" + Environment.NewLine + "Čekám na status " + i + " sec");
					wait.ms(1000);
				}
				if (!string.IsNullOrEmpty(result)) throw new Exception(result);
				MODBUS.Modbus.CtiRegModbus(usbC0, out pocStop, AdrModul, regMSP.pocitadlo, 2, Opakuj);
				#endregion

				pocetCyklu = pocStop - pocStart;
				frm.Uloz_do_table(parameterName, pocetCyklu.ToString());
				frm.Uloz_do_table("COM_ENC_MAX", pocetCyklu.ToString());
			}
		}
	}
}
