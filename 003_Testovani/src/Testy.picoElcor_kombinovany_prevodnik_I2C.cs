/*
 * Runs production tests of a converter module: firmware loading, factory register setup, version
 * and serial-number readout, and pressure, temperature, status and current readings. Each
 * Parametry walks the selected grid rows, skips rows already measured and passes each parameter
 * name to a test method. It keeps the tester open for the loop and closes it in a finally block.
 * Test methods first route the tester to the module through NastavKomunikaci. They then read or
 * write module registers through the MODBUS library, over the usbC0 port in the first class and
 * over I2C in the other two, and store results with frm.Uloz_do_table. The clip class reuses the
 * I2C class's measurement methods and register map.
 */
using System;

using MODBUS;
using USBFLASHPRO430;

using Tester;

namespace Testovani
{
	static partial class Testy
	{
		public static partial class picoElcor_kombinovany_prevodnik
		{
			#region Sub registr
			private struct regMSP
			{
				public const byte ver_hw = 0;
				public const byte ver_sw = 1;
				public const byte vyr_c = 2;
				public const byte typ_snimace = 4;

				public const byte tlak_jednotky = 6;
				public const byte tlak_prac_od = 7;
				public const byte tlak_prac_do = 9;
				public const byte tlak_mer_od = 11;
				public const byte tlak_mer_do = 13;

				public const byte tepl_jednot = 15;
				public const byte tepl_prac_od = 16;
				public const byte tepl_prac_do = 18;
				public const byte tepl_mer_od = 20;
				public const byte tepl_mer_do = 22;

				public const byte tlak_typ_vypoctu = 36;
				/// <summary>
				/// tlak_kal_koef starts a 50-register block (37 to 86). INIC_MSP clears it with
				/// five writes of ten registers each, ending just before tepl_typ_vypoctu at 87.
				/// </summary>
				public const byte tlak_kal_koef = 37;
				public const byte tepl_typ_vypoctu = 87;
				/// <summary>
				/// tepl_kal_koef starts at 88. INIC_MSP fills 88 to 97 with five two-register
				/// values and clears 98 to 117 with two ten-register blocks, ending just before
				/// tlak_dostav_0 at 118.
				/// </summary>
				public const byte tepl_kal_koef = 88;
				public const byte tlak_dostav_0 = 118;
				public const byte tlak_dostav_zes = 120;
				public const byte tepl_dostav_0 = 122;
				public const byte tepl_dostav_zes = 124;
				public const byte komunik_adr = 126;
				public const byte nepouzivat = 127;
				public const byte rez_mer_po_zap = 128;

				/// <summary>
				/// 131 is also the number passed as the third argument of every factory-section
				/// write in INIC_MSP.
				/// </summary>
				public const byte heslo = 131;

				/// <summary>
				/// These three registers hold the live readings, and MER_P_T reads each one as a
				/// single register.
				/// </summary>
				public const byte tlak = 139;
				public const byte teplota = 140;
				public const byte status = 141;
			}
			#endregion

			#region Test
			/// <summary>
			/// Writes a full factory configuration into the module over usbC0. It then sets the
			/// module's start, coefficient-reload and EEPROM-write coils before storing OK. Every
			/// write targets AdrModul in the Tovarni section. An exception from the text conversion
			/// or from a bus call stops the method before OK is stored.
			/// </summary>
			private static void INIC_MSP()
			{
				string parametr = "INIC_MSP";//definice nazvy parametru!

				NastavKomunikaci();
				frm.DotazStopTest();
				// The fifth argument is the number of registers written: 1 for single fields and 2
				// for the serial number at index 2.
				MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 131, AdrModul, 0, 1, MODBUS.SECTION.Tovarni, 4);//         VER_HW
				// Convert.ToInt64 throws on empty or non-numeric text, which stops the
				// initialisation before any later register is written.
				MODBUS.Modbus.ZapisRegModbus(usbC0, Convert.ToInt64(frm.txtVyrC.Text), 131, AdrModul, 2, 2, MODBUS.SECTION.Tovarni, 2);//VYR_C

				MODBUS.Modbus.ZapisRegModbus(usbC0, 5, 131, AdrModul, 4, 1, MODBUS.SECTION.Tovarni, 2);//                         TYP_SNIMACE

				MODBUS.Modbus.ZapisRegModbus(usbC0, 3, 131, AdrModul, 6, 1, MODBUS.SECTION.Tovarni, 2);//     tlak_jednotky
				frm.DotazStopTest();
				// The Veris writes take no register count. Their offsets step by two (7, 9, 11,
				// 13), so each such value occupies two registers.
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 0, 131, AdrModul, 7, MODBUS.SECTION.Tovarni, 2);//       tlak_prac_od                 
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 200, 131, AdrModul, 9, MODBUS.SECTION.Tovarni, 2);//      tlak_prac_do
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 80, 131, AdrModul, 11, MODBUS.SECTION.Tovarni, 2);//        tlak_mer_od
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 160, 131, AdrModul, 13, MODBUS.SECTION.Tovarni, 2);//        tlak_mer_do
				frm.DotazStopTest();

				MODBUS.Modbus.ZapisRegModbus(usbC0, 32, 131, AdrModul, 15, 1, MODBUS.SECTION.Tovarni, 2);//               tepl_jednot
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, -50, 131, AdrModul, 16, MODBUS.SECTION.Tovarni, 2);//       tepl_prac_od 
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 100, 131, AdrModul, 18, MODBUS.SECTION.Tovarni, 2);//      tepl_prac_do
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, -25, 131, AdrModul, 20, MODBUS.SECTION.Tovarni, 2);//        tepl_mer_od
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 55, 131, AdrModul, 22, MODBUS.SECTION.Tovarni, 2);//        tepl_mer_do
				frm.DotazStopTest();

				MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 131, AdrModul, 36, 1, MODBUS.SECTION.Tovarni, 2);//       tlak_typ_vypoctu
				// Twenty zero bytes fill ten two-byte registers per write, and the same array is
				// reused for every coefficient block.
				byte[] prazdne_koef = new byte[20];
				MODBUS.Modbus.ZapisRegModbus(usbC0, prazdne_koef, 131, AdrModul, 37, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				MODBUS.Modbus.ZapisRegModbus(usbC0, prazdne_koef, 131, AdrModul, 47, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				MODBUS.Modbus.ZapisRegModbus(usbC0, prazdne_koef, 131, AdrModul, 57, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				MODBUS.Modbus.ZapisRegModbus(usbC0, prazdne_koef, 131, AdrModul, 67, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				MODBUS.Modbus.ZapisRegModbus(usbC0, prazdne_koef, 131, AdrModul, 77, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				frm.DotazStopTest();
				MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 131, AdrModul, regMSP.tepl_typ_vypoctu, 1, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 0, 131, AdrModul, 88, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 0, 131, AdrModul, 90, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 0, 131, AdrModul, 92, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 0, 131, AdrModul, 94, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 0, 131, AdrModul, 96, MODBUS.SECTION.Tovarni, 2);

				MODBUS.Modbus.ZapisRegModbus(usbC0, prazdne_koef, 131, AdrModul, 98, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				MODBUS.Modbus.ZapisRegModbus(usbC0, prazdne_koef, 131, AdrModul, 108, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				frm.DotazStopTest();
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 0, 131, AdrModul, 118, MODBUS.SECTION.Tovarni, 2);//    tlak_dostav_0            
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 1, 131, AdrModul, 120, MODBUS.SECTION.Tovarni, 2);//     tlak_dostav_zes
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 0, 131, AdrModul, 122, MODBUS.SECTION.Tovarni, 2);//     tepl_dostav_0
				MODBUS.Modbus.ZapisRegModbusVeris(usbC0, 1, 131, AdrModul, 124, MODBUS.SECTION.Tovarni, 2);//    tepl_dostav_zes
				frm.DotazStopTest();

				// The module's communication-address register is set to AdrModul, the address
				// these calls already use, so later steps still reach the module.
				MODBUS.Modbus.ZapisRegModbus(usbC0, AdrModul, 131, AdrModul, 126, 1, MODBUS.SECTION.Tovarni, 2);//   KOMUNIK_ADR
				MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 131, AdrModul, 127, 1, MODBUS.SECTION.Tovarni, 2);//      nepouzivat
				MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 131, AdrModul, 128, 1, MODBUS.SECTION.Tovarni, 2);//      rez_mer_po_zap
				frm.DotazStopTest();
				// After configuration the order is: start the measurement and wait a second,
				// enable writing, reload coefficients, then commit to EEPROM. Each coil write is
				// followed by a pause.
				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.StartOdmer, true, 1);
				wait.ms(1000);
				MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 131, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true, 1);
				wait.ms(200);
				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 1);
				wait.ms(500);
				// ZNastav(0, 0) comes only after the EEPROM write and its 500 ms pause, and
				// another pause follows before OK is stored.
				ZNastav(0, 0);
				wait.ms(500);
				frm.Uloz_do_table(parametr, "OK");
			}

			/// <summary>
			/// Reads register 1 (ver_sw) as two bytes and formats them as major.minor with a
			/// two-digit minor part. For example, bytes 3 and 7 give "3.07".
			/// </summary>
			private static void VER_SW_MSP()
			{
				string parametr = "VER_SW_MSP";//definice nazvy parametru!
				byte[] reg_out = new byte[2];
				NastavKomunikaci();
				MODBUS.Modbus.CtiRegModbus(usbC0, out reg_out, AdrModul, 1, 1, false, 2);
				frm.Uloz_do_table(parametr, string.Format("{0}.{1:00}", reg_out[0], reg_out[1]));
			}

			/// <summary>
			/// Reads the two-register serial number at index 2 as one number and pads it to ten
			/// digits. For example, 12345 becomes "0000012345". The text is shown in txtVyrC_cidlo
			/// and stored in the grid.
			/// </summary>
			private static void VYR_C_CIDLO()
			{
				string parametr = "VYR_C_CIDLO";//definice nazvy parametru!             
				frm.Blikej_gridem(parametr);
				long reg_out = 0;
				string vyrC = string.Empty;

				NastavKomunikaci();
				MODBUS.Modbus.CtiRegModbus(usbC0, out reg_out, AdrModul, 2, 2, 2);
				vyrC = reg_out.ToString("0000000000");

				if (string.IsNullOrEmpty(vyrC)) throw new Exception("VYR_C_CIDLO je prázdné");
				frm.txtVyrC_cidlo.Text = vyrC;
				frm.Uloz_do_table(parametr, vyrC);
			}

			/// <summary>
			/// Starts continuous measurement and waits 500 ms. It then converts the raw 16-bit
			/// pressure and temperature readings using the working ranges stored in the module.
			/// Each reading is stored under both its _MIN and _MAX rows, so one call fills P_MIN,
			/// P_MAX, T_MIN, T_MAX and STATUS.
			/// </summary>
			private static void MER_P_T()
			{
				#region P_MIN
				string parametr = "P_MIN";
				NastavKomunikaci();
				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.StartKontinMer, true, 2);
				wait.ms(500);
				double p_min, p_max;
				MODBUS.Modbus.CtiRegModbusVeris(usbC0, out p_min, AdrModul, 7, 2);
				MODBUS.Modbus.CtiRegModbusVeris(usbC0, out p_max, AdrModul, 9, 2);
				long p_cid;
				MODBUS.Modbus.CtiRegModbus(usbC0, out p_cid, AdrModul, regMSP.tlak, 1, 2);
				// Scales the raw value 0..65535 linearly onto p_min..p_max. With the range 0 to
				// 200 written by INIC_MSP, raw 32768 gives about 100.003, which the next line
				// multiplies to about 100003.
				double value = (p_cid / 65535.0) * (p_max - p_min) + p_min;
				value *= 1000;
				frm.Uloz_do_table(parametr, value.ToString(), 2);
				frm.Uloz_do_table("P_MAX", value.ToString(), 2);
				#endregion
				#region T_MIN
				parametr = "T_MIN";
				frm.Blikej_gridem(parametr);
				MODBUS.Modbus.CtiRegModbusVeris(usbC0, out p_min, AdrModul, 16, 2);
				MODBUS.Modbus.CtiRegModbusVeris(usbC0, out p_max, AdrModul, 18, 2);
				long t_cid;
				MODBUS.Modbus.CtiRegModbus(usbC0, out t_cid, AdrModul, regMSP.teplota, 1, 2);
				// Same scaling without the factor of 1000, with p_min and p_max reused for the
				// temperature range. With -50 to 100, raw 0 gives -50, 65535 gives 100 and 32768
				// gives about 25.0.
				value = ((double)t_cid / 65535.0) * (p_max - p_min) + p_min;
				frm.Uloz_do_table(parametr, value.ToString(), 2);
				frm.Uloz_do_table("T_MAX", value.ToString(), 2);
				#endregion
				#region STATUS
				parametr = "STATUS";
				frm.Blikej_gridem(parametr);
				long status;
				MODBUS.Modbus.CtiRegModbus(usbC0, out status, AdrModul, regMSP.status, 1, 2);
				// The cast keeps the low 16 bits and the shift drops the lowest four, so the
				// stored value is the upper twelve bits of the status word. For example, 0x0035
				// gives 3.
				ushort err = (ushort)((ushort)status >> 4);
				frm.Uloz_do_table(parametr, err.ToString());
				#endregion
			}

			/// <summary>
			/// Takes two readings through CekejNaIntervalPrumerMin. The first runs with continuous
			/// measurement on and the communication routing set; the second runs after measurement
			/// is stopped and every multiplexer is switched off. Each result goes into both its
			/// _MIN and _MAX rows.
			/// </summary>
			private static void Imer_IKL()
			{
				#region Imer_MIN
				string parametr = "Imer_MIN";
				NastavKomunikaci();
				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.StartKontinMer, true, 4);
				wait.ms(500);
				double meric_zesil;
				CekejNaIntervalPrumerMin(parametr, out meric_zesil, 3);
				frm.Uloz_do_table(parametr, meric_zesil.ToString(), 3);
				frm.Uloz_do_table("Imer_MAX", meric_zesil.ToString(), 3);
				#endregion
				#region IKL_MIN
				parametr = "IKL_MIN";
				frm.Blikej_gridem(parametr);
				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, CA.StopKontinMer, true, 2);
				// Switching off all eight multiplexers removes the routing set by NastavKomunikaci
				// before the IKL reading is taken.
				MUXNastav(Tester.MUX0._OFF, Tester.MUX1._OFF, Tester.MUX2._OFF, Tester.MUX3._OFF, Tester.MUX4._OFF, Tester.MUX5._OFF, Tester.MUX6._OFF, Tester.MUX7._OFF);
				wait.ms(500);
				CekejNaIntervalPrumerMin(parametr, out meric_zesil, 3);
				frm.Uloz_do_table(parametr, meric_zesil.ToString(), 3);
				frm.Uloz_do_table("IKL_MAX", meric_zesil.ToString(), 3);
				#endregion
			}
			#endregion
		}

		/// <summary>
		/// I2C variant of the converter test. It uses the same register layout and step sequence as
		/// the serial class, but every module access goes through the I2C calls of the MODBUS
		/// library, which take no usbC0 port.
		/// </summary>
		public static class picoElcor_kombinovany_prevodnik_I2C
		{
			#region Konstanty
			/// <summary>
			/// Used both as the bus address in every call and as the value written into the
			/// komunik_adr register.
			/// </summary>
			private const int AdrModul = 228;
			/// <summary>
			/// Passed as the third argument of USBFlashPro430.Run when the module firmware is
			/// programmed.
			/// </summary>
			private const int MspListIndex = 296;
			#endregion

			#region Sub registr
			/// <summary>
			/// Declared internal rather than private so the clip class can read ver_sw and vyr_c
			/// from it.
			/// </summary>
			internal struct regMSP
			{
				public const byte ver_hw = 0;
				public const byte ver_sw = 1;
				public const byte vyr_c = 2;
				public const byte typ_snimace = 4;

				public const byte tlak_jednotky = 6;
				public const byte tlak_prac_od = 7;
				public const byte tlak_prac_do = 9;
				public const byte tlak_mer_od = 11;
				public const byte tlak_mer_do = 13;

				public const byte tepl_jednot = 15;
				public const byte tepl_prac_od = 16;
				public const byte tepl_prac_do = 18;
				public const byte tepl_mer_od = 20;
				public const byte tepl_mer_do = 22;

				public const byte tlak_typ_vypoctu = 36;
				public const byte tlak_kal_koef = 37;
				public const byte tepl_typ_vypoctu = 87;
				public const byte tepl_kal_koef = 88;
				public const byte tlak_dostav_0 = 118;
				public const byte tlak_dostav_zes = 120;
				public const byte tepl_dostav_0 = 122;
				public const byte tepl_dostav_zes = 124;
				public const byte komunik_adr = 126;
				public const byte nepouzivat = 127;
				public const byte rez_mer_po_zap = 128;

				public const byte heslo = 131;

				public const byte tlak = 139;
				public const byte teplota = 140;
				public const byte status = 141;
			}
			#endregion

			/// <summary>
			/// Runs the test steps for the selected grid rows. When the TESTUJ column is visible,
			/// only rows with TESTUJ = 1 are taken; otherwise the empty filter makes Select return
			/// every row.
			/// </summary>
			public static void Parametry()
			{
				System.Data.DataTable tabelaMereni = (System.Data.DataTable)frm.grid.DataSource;
				try
				{
					System.Data.DataRow[] radky = tabelaMereni.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
					// This return sits inside the try, so the finally block still calls
					// Tester_Close even though Tester_Open has not run.
					if (radky == null || radky.Length.Equals(0)) return;

					// The tester is opened once for the whole loop. The finally block closes it
					// even when a step throws, and an exception ends the loop for all remaining
					// rows.
					Tester_Open("PPZ225", 10);

					foreach (System.Data.DataRow radek in radky)
					{
						string parametr = radek["PARAMETR"].ToString();
						if (string.IsNullOrEmpty(parametr)) continue;
						// Rows that already have a measured value are skipped, so a rerun only
						// performs the steps still missing a result.
						if (!string.IsNullOrEmpty(Namereno(parametr))) continue;
						frm.Blikej_gridem(parametr);
						switch (parametr)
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

							// Several names map to one method because that method stores results
							// for the whole group in one pass. Whether later rows of the group
							// call it again depends on what Namereno returns for them after the
							// first call.
							case "P_MIN":
							case "P_MAX":
							case "T_MIN":
							case "T_MAX":
							case "STATUS":
								MER_P_T();
								break;
							case "Imer_MIN":
							case "Imer_MAX":
							case "IKL_MIN":
							case "IKL_MAX":
								Imer_IKL();
								break;
						}
					}
				}
				finally { Tester_Close(); }
			}

			#region Fce pro vypocty
			/// <summary>
			/// Routes the tester to the module: multiplexer and demultiplexer settings, the I2C
			/// internal measuring input, then ZNastav(2.7, 3.3). Each test step calls it first, so
			/// every step starts from this routing even after Imer_IKL has switched all
			/// multiplexers off.
			/// </summary>
			private static void NastavKomunikaci()
			{
				//nastav cestu pro komunikaci
				MUXNastav(MUX0._23_57, MUX1._OFF, MUX2._41_57, MUX3._41_59, MUX4._OFF, MUX5._OFF, MUX6._41_57, MUX7._OFF);
				DMUXNastav(7, 0, 7, 7, 0, 0, 7, 0);
				MNastav(MERVST._I2C__INTERNI, 0);
				ZNastav(2.7d, 3.3d);
			}
			#endregion

			#region Test
			/// <summary>
			/// Programs the module firmware from the file named in the PATH cell of the current
			/// grid row. Here err is true on success. Any exception from building the path or from
			/// USBFlashPro430.Run is caught, turns the result into ERR and lets Parametry continue
			/// with the next row.
			/// </summary>
			private static void LOAD_MSP()
			{
				string parametr = "LOAD_MSP";//definice nazvy parametru!           
				bool err = true;
				try
				{
					// The PATH text is appended to StartupPath with no separator added, so the
					// cell value must begin with one.
					string filePath = System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
					USBFlashPro430.Run("ProgMSP_SBW", filePath, MspListIndex);
				}
				catch (Exception) { err = false; }
				// The programmer's report is printed whether programming succeeded or failed.
				MonitorPrint(USBFlashPro430.report);

				frm.Uloz_do_table(parametr, err ? "OK" : "ERR");
			}
			/// <summary>
			/// Same write sequence as the serial INIC_MSP, carried out over I2C. The pressure
			/// calculation type is 4 instead of 0 and the temperature calculation type is 6 instead
			/// of 0. The temperature coefficient area gets 32000 at 88 and 2.91 at 94 where the
			/// serial version writes zeros.
			/// </summary>
			private static void INIC_MSP()
			{
				string parametr = "INIC_MSP";//definice nazvy parametru!

				NastavKomunikaci();
				frm.DotazStopTest();
				MODBUS.Modbus.ZapisRegModbusI2C(0, 131, AdrModul, 0, 1, MODBUS.SECTION.Tovarni, 2);//         VER_HW
				MODBUS.Modbus.ZapisRegModbusI2C(Convert.ToInt64(frm.txtVyrC.Text), 131, AdrModul, 2, 2, MODBUS.SECTION.Tovarni, 2);//VYR_C

				MODBUS.Modbus.ZapisRegModbusI2C(5, 131, AdrModul, 4, 1, MODBUS.SECTION.Tovarni, 2);//                         TYP_SNIMACE

				MODBUS.Modbus.ZapisRegModbusI2C(3, 131, AdrModul, 6, 1, MODBUS.SECTION.Tovarni, 2);//     tlak_jednotky
				frm.DotazStopTest();
				MODBUS.Modbus.ZapisRegModbusVerisI2C(0, 131, AdrModul, 7, MODBUS.SECTION.Tovarni, 2);//       tlak_prac_od                 
				MODBUS.Modbus.ZapisRegModbusVerisI2C(200, 131, AdrModul, 9, MODBUS.SECTION.Tovarni, 2);//      tlak_prac_do
				MODBUS.Modbus.ZapisRegModbusVerisI2C(80, 131, AdrModul, 11, MODBUS.SECTION.Tovarni, 2);//        tlak_mer_od
				MODBUS.Modbus.ZapisRegModbusVerisI2C(160, 131, AdrModul, 13, MODBUS.SECTION.Tovarni, 2);//        tlak_mer_do
				frm.DotazStopTest();

				MODBUS.Modbus.ZapisRegModbusI2C(32, 131, AdrModul, 15, 1, MODBUS.SECTION.Tovarni, 2);//               tepl_jednot
				MODBUS.Modbus.ZapisRegModbusVerisI2C(-50, 131, AdrModul, 16, MODBUS.SECTION.Tovarni, 2);//       tepl_prac_od 
				MODBUS.Modbus.ZapisRegModbusVerisI2C(100, 131, AdrModul, 18, MODBUS.SECTION.Tovarni, 2);//      tepl_prac_do
				MODBUS.Modbus.ZapisRegModbusVerisI2C(-25, 131, AdrModul, 20, MODBUS.SECTION.Tovarni, 2);//        tepl_mer_od
				MODBUS.Modbus.ZapisRegModbusVerisI2C(55, 131, AdrModul, 22, MODBUS.SECTION.Tovarni, 2);//        tepl_mer_do
				frm.DotazStopTest();

				MODBUS.Modbus.ZapisRegModbusI2C(4, 131, AdrModul, 36, 1, MODBUS.SECTION.Tovarni, 2);//       tlak_typ_vypoctu
				byte[] prazdne_koef = new byte[20];
				MODBUS.Modbus.ZapisRegModbusI2C(prazdne_koef, 131, AdrModul, 37, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				MODBUS.Modbus.ZapisRegModbusI2C(prazdne_koef, 131, AdrModul, 47, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				MODBUS.Modbus.ZapisRegModbusI2C(prazdne_koef, 131, AdrModul, 57, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				MODBUS.Modbus.ZapisRegModbusI2C(prazdne_koef, 131, AdrModul, 67, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				MODBUS.Modbus.ZapisRegModbusI2C(prazdne_koef, 131, AdrModul, 77, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				frm.DotazStopTest();
				MODBUS.Modbus.ZapisRegModbusI2C(6, 131, AdrModul, regMSP.tepl_typ_vypoctu, 1, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbusVerisI2C(32000, 131, AdrModul, 88, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbusVerisI2C(0, 131, AdrModul, 90, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbusVerisI2C(0, 131, AdrModul, 92, MODBUS.SECTION.Tovarni, 2);
				// Passing 2.91d shows that this Veris write accepts a double value.
				MODBUS.Modbus.ZapisRegModbusVerisI2C(2.91d, 131, AdrModul, 94, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbusVerisI2C(0, 131, AdrModul, 96, MODBUS.SECTION.Tovarni, 2);

				MODBUS.Modbus.ZapisRegModbusI2C(prazdne_koef, 131, AdrModul, 98, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				MODBUS.Modbus.ZapisRegModbusI2C(prazdne_koef, 131, AdrModul, 108, 10, MODBUS.SECTION.Tovarni, 2);//kal_koef
				frm.DotazStopTest();
				MODBUS.Modbus.ZapisRegModbusVerisI2C(0, 131, AdrModul, 118, MODBUS.SECTION.Tovarni, 2);//    tlak_dostav_0            
				MODBUS.Modbus.ZapisRegModbusVerisI2C(1, 131, AdrModul, 120, MODBUS.SECTION.Tovarni, 2);//     tlak_dostav_zes
				MODBUS.Modbus.ZapisRegModbusVerisI2C(0, 131, AdrModul, 122, MODBUS.SECTION.Tovarni, 2);//     tepl_dostav_0
				MODBUS.Modbus.ZapisRegModbusVerisI2C(1, 131, AdrModul, 124, MODBUS.SECTION.Tovarni, 2);//    tepl_dostav_zes
				frm.DotazStopTest();

				MODBUS.Modbus.ZapisRegModbusI2C(AdrModul, 131, AdrModul, 126, 1, MODBUS.SECTION.Tovarni, 2);//   KOMUNIK_ADR
				MODBUS.Modbus.ZapisRegModbusI2C(0, 131, AdrModul, 127, 1, MODBUS.SECTION.Tovarni, 2);//      nepouzivat
				MODBUS.Modbus.ZapisRegModbusI2C(0, 131, AdrModul, 128, 1, MODBUS.SECTION.Tovarni, 2);//      rez_mer_po_zap
				frm.DotazStopTest();
				// Unlike the serial variant, the I2C coil call takes no true/false argument.
				MODBUS.Modbus.FSCoilModbusI2C(AdrModul, CA.StartOdmer, 1);
				wait.ms(1000);
				MODBUS.Modbus.PovolZapisModbusI2C(AdrModul, 131, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.FSCoilModbusI2C(AdrModul, CA.Reset_nacti_koef_MS, 1);
				wait.ms(200);
				MODBUS.Modbus.FSCoilModbusI2C(AdrModul, CA.WriteEEPROM, 1);
				wait.ms(500);
				ZNastav(0, 0);
				wait.ms(500);
				frm.Uloz_do_table(parametr, "OK");
			}
			/// <summary>
			/// Reads ver_sw over I2C and formats it the same way as the serial class. For example,
			/// bytes 1 and 12 give "1.12".
			/// </summary>
			private static void VER_SW_MSP()
			{
				string parametr = "VER_SW_MSP";//definice nazvy parametru!
				byte[] reg_out = new byte[2];
				NastavKomunikaci();
				MODBUS.Modbus.CtiRegModbusI2C(out reg_out, AdrModul, (ushort)regMSP.ver_sw, 1, 2);
				frm.Uloz_do_table(parametr, string.Format("{0}.{1:00}", reg_out[0], reg_out[1]));
			}

			/// <summary>
			/// I2C counterpart of the serial MER_P_T, with identical scaling. It is internal so the
			/// clip class can call it, but it still uses this class's NastavKomunikaci and AdrModul
			/// when called from there.
			/// </summary>
			internal static void MER_P_T()
			{
				#region P_MIN
				string parametr = "P_MIN";
				NastavKomunikaci();
				MODBUS.Modbus.FSCoilModbusI2C(AdrModul, CA.StartKontinMer, 2);
				wait.ms(500);
				double p_min, p_max;
				MODBUS.Modbus.CtiRegModbusVerisI2C(out p_min, AdrModul, (byte)regMSP.tlak_prac_od, 2);
				MODBUS.Modbus.CtiRegModbusVerisI2C(out p_max, AdrModul, (byte)regMSP.tlak_prac_do, 2);
				long p_cid;
				MODBUS.Modbus.CtiRegModbusI2C(out p_cid, AdrModul, (ushort)regMSP.tlak, 1, 2);
				// Example: with the range 0..200, raw 16384 gives 16384/65535×200 ≈ 50.0008, which
				// is stored as about 50000.8.
				double value = (p_cid / 65535.0) * (p_max - p_min) + p_min;
				value *= 1000;
				frm.Uloz_do_table(parametr, value.ToString(), 2);
				frm.Uloz_do_table("P_MAX", value.ToString(), 2);
				#endregion
				#region T_MIN
				parametr = "T_MIN";
				frm.Blikej_gridem(parametr);
				MODBUS.Modbus.CtiRegModbusVerisI2C(out p_min, AdrModul, (byte)regMSP.tepl_prac_od, 2);
				MODBUS.Modbus.CtiRegModbusVerisI2C(out p_max, AdrModul, (byte)regMSP.tepl_prac_do, 2);
				long t_cid;
				MODBUS.Modbus.CtiRegModbusI2C(out t_cid, AdrModul, (ushort)regMSP.teplota, 1, 2);
				value = ((double)t_cid / 65535.0) * (p_max - p_min) + p_min;
				frm.Uloz_do_table(parametr, value.ToString(), 2);
				frm.Uloz_do_table("T_MAX", value.ToString(), 2);
				#endregion
				#region STATUS
				parametr = "STATUS";
				frm.Blikej_gridem(parametr);
				long status;
				MODBUS.Modbus.CtiRegModbusI2C(out status, AdrModul, (ushort)regMSP.status, 1, 2);
				// Example: a status word of 0x01F2 loses its low four bits and gives 0x1F, stored
				// as 31.
				ushort err = (ushort)((ushort)status >> 4);
				frm.Uloz_do_table(parametr, err.ToString());
				#endregion
			}

			/// <summary>
			/// I2C counterpart of Imer_IKL, internal so the clip class can call it. The first
			/// reading runs with continuous measurement on; the second runs after measurement is
			/// stopped and every multiplexer is switched off.
			/// </summary>
			internal static void Imer_IKL()
			{
				#region Imer_MIN
				string parametr = "Imer_MIN";
				NastavKomunikaci();
				MODBUS.Modbus.FSCoilModbusI2C(AdrModul, CA.StartKontinMer, 2);
				wait.ms(500);
				double meric_zesil;
				CekejNaIntervalPrumerMin(parametr, out meric_zesil, 3);
				frm.Uloz_do_table(parametr, meric_zesil.ToString(), 3);
				frm.Uloz_do_table("Imer_MAX", meric_zesil.ToString(), 3);
				#endregion
				#region IKL_MIN
				parametr = "IKL_MIN";
				frm.Blikej_gridem(parametr);
				MODBUS.Modbus.FSCoilModbusI2C(AdrModul, CA.StopKontinMer, 2);
				MUXNastav(Tester.MUX0._OFF, Tester.MUX1._OFF, Tester.MUX2._OFF, Tester.MUX3._OFF, Tester.MUX4._OFF, Tester.MUX5._OFF, Tester.MUX6._OFF, Tester.MUX7._OFF);
				wait.ms(500);
				CekejNaIntervalPrumerMin(parametr, out meric_zesil, 3);
				frm.Uloz_do_table(parametr, meric_zesil.ToString(), 3);
				frm.Uloz_do_table("IKL_MAX", meric_zesil.ToString(), 3);
				#endregion
			}
			#endregion
		}

		public static partial class picoElcor_kombinovany_prevodnik_klipsna_I2C
		{
			#region Konstanty
			/// <summary>
			/// Same module address as the I2C class. Only this class's own VER_SW_MSP uses this
			/// copy.
			/// </summary>
			private const int AdrModul = 228;
			#endregion

			/// <summary>
			/// Uses the same row selection and skipping as the I2C Parametry. It dispatches only
			/// identification, software version and the two measurement groups; any other parameter
			/// name passes through the switch with no action.
			/// </summary>
			public static void Parametry()
			{
				System.Data.DataTable tabelaMereni = (System.Data.DataTable)frm.grid.DataSource;
				try
				{
					System.Data.DataRow[] radky = tabelaMereni.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
					if (radky == null || radky.Length.Equals(0)) return;

					Tester_Open("PPZ266", 10);

					foreach (System.Data.DataRow radek in radky)
					{
						string parametr = radek["PARAMETR"].ToString();
						if (string.IsNullOrEmpty(parametr)) continue;
						if (!string.IsNullOrEmpty(Namereno(parametr))) continue;
						frm.Blikej_gridem(parametr);
						switch (parametr)
						{
							case "POLE":
							case "POLE_D_VYR_C":
							case "TESTER_VYR_C":
								Tester_identif();
								break;
							case "VER_SW_MSP":
								VER_SW_MSP();
								break;

							case "P_MIN":
							case "P_MAX":
							case "T_MIN":
							case "T_MAX":
							case "STATUS":
								// These calls run the I2C class's methods, which use that class's
								// NastavKomunikaci with ZNastav(2.7, 3.3) rather than this class's
								// routing.
								picoElcor_kombinovany_prevodnik_I2C.MER_P_T();
								break;
							case "Imer_MIN":
							case "Imer_MAX":
							case "IKL_MIN":
							case "IKL_MAX":
								picoElcor_kombinovany_prevodnik_I2C.Imer_IKL();
								break;
						}
					}
				}
				finally { Tester_Close(); }
			}
			#region Fce pro vypocty
			/// <summary>
			/// Same routing as the I2C class except that ZNastav's second argument is 0 instead of
			/// 3.3. Only this class's VER_SW_MSP calls it.
			/// </summary>
			private static void NastavKomunikaci()
			{
				//nastav cestu pro komunikaci
				MUXNastav(MUX0._23_57, MUX1._OFF, MUX2._41_57, MUX3._41_59, MUX4._OFF, MUX5._OFF, MUX6._41_57, MUX7._OFF);
				DMUXNastav(7, 0, 7, 7, 0, 0, 7, 0);
				MNastav(MERVST._I2C__INTERNI, 0);
				ZNastav(2.70d, 0d);
			}
			#endregion
			#region Test
			/// <summary>
			/// Stores the software version as the I2C class does, then reads the two-register
			/// serial number at vyr_c from the same address.
			/// </summary>
			private static void VER_SW_MSP()
			{
				string parametr = "VER_SW_MSP";//definice nazvy parametru!
				byte[] reg_out = new byte[2];
				NastavKomunikaci();
				MODBUS.Modbus.CtiRegModbusI2C(out reg_out, AdrModul, (ushort)picoElcor_kombinovany_prevodnik_I2C.regMSP.ver_sw, 1, 2);
				frm.Uloz_do_table(parametr, string.Format("{0}.{1:00}", reg_out[0], reg_out[1]));
				long reg_out2;
				MODBUS.Modbus.CtiRegModbusI2C(out reg_out2, AdrModul, (ushort)picoElcor_kombinovany_prevodnik_I2C.regMSP.vyr_c, 2, 2);
				if (!reg_out2.Equals(Convert.ToUInt32(frm.txtVyrC.Text)))
					throw new Exception("VYR_C DPS(" + reg_out2.ToString("0000000000") + ")");
			}
			#endregion
		}
	}
}
