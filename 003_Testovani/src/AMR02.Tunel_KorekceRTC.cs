/*
 * Runs AMR02 board tests through the Toshiba controller on usbC0 and stores each outcome with
 * frm.Uloz_do_table. Most tests set the tester's MUX, DMUX, BIN and source outputs, put the board
 * into a test state through a retry loop of repeatCom attempts, then measure or query over the
 * Pelmelio or Modbus tunnel. The RTC routine clears the correction, times periods with Citac and
 * writes back a rounded correction. The temperature routine zeroes an offset, compares the raw
 * reading with the tester's thermometer and writes the difference. Both routines commit their
 * register writes by pulsing the WriteEEPROM and Reset_nacti_koef_MS coils, and regMSP names the
 * registers they use.
 */
using System;
using PELMELIO;
using MODBUS;
using Myarray;
using static Telves.Comms.Core.DataFabric.PARAM;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;
using USBFLASHPRO430;

namespace Testovani
{
	internal static partial class Testy
	{
		public static partial class AMR02
		{
			/// <summary>
			/// Retries Protokol5Toshiba with 1 s pauses and throws only after the last of repeatCom
			/// failures. The reply from the retry loop is discarded; it only shows that the link
			/// works.
			/// </summary>
			private static void BAT_1W()
			{
				string testName = "BAT_1W";
				TEST_PROT5 prot5 = new TEST_PROT5();

				BINNastav(0x10);
				MUXNastav(Tester.MUX0.cp115, Tester.MUX1.cp115, Tester.MUX2.I5mA, Tester.MUX3.I5mA, Tester.MUX4.I5mA, Tester.MUX5.I5mA, Tester.MUX6.PR5OFF, Tester.MUX7.I5mA);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				ZNastav();

				#region Komunikace
				for (int i = 0; i < repeatCom; i++)
				{
					frm.DotazStopTest();
					try
					{
						prot5 = Pelmelio.Protokol5Toshiba(usbC0, 1);
						break;
					}
					catch (Exception)
					{
						if (i == (repeatCom - 1))
							throw new Exception("Toshiba na usbC0 nekomunikuje");
					}
					wait.ms(1000);
				}
				// After a 3 s pause a fresh reply is read outside the retry loop, so a failure
				// here propagates. The row is ERR when bit 0x2000 of its flags is set.
				wait.ms(3000);
				prot5 = Pelmelio.Protokol5Toshiba(usbC0, 1);
				frm.Uloz_do_table(testName, (prot5.flags & 0x2000u).Equals(0x2000u) ? "ERR" : "OK");
				#endregion
			}

			/// <summary>
			/// Covers three rows in one pass: test mode 2 is sent first, the UNAP_28 value is
			/// measured, then the modem link is checked under its own switching.
			/// </summary>
			private static void UNAP_28_COM_MODEM()
			{
				string testName = "UNAP_28_MIN";
				double U = 0;
				int errCounter = 0;

				MUXNastav(Tester.MUX0.cp115, Tester.MUX1.cp115, Tester.MUX2.Off, Tester.MUX3.I5mA, Tester.MUX4.I5mA, Tester.MUX5.I5mA, Tester.MUX6.PR5OFF, Tester.MUX7.I5mA);
				DMUXNastav(0, 0, 5, 0, 0, 0, 3, 0);
				MNastav(Tester.MERVST.U, 0);
				ZNastav();
				BINNastav(0x10);

				#region    Nastav režim testu
				for (int i = 0; i < repeatCom; i++)
				{
					frm.DotazStopTest();
					try
					{
						PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.ZARIZENI_TEST_PRISTROJE, 2);
						break;
					}
					catch (Exception exc)
					{
						if (i == (repeatCom - 1))
							throw new Exception("Toshiba na usbC0 nekomunikuje(" + exc.Message + ")");
						wait.ms(1000);
					}
				}
				#endregion
				// CekejNaInterval with bounds 3.7 and 15 must return true before anything is
				// measured; on false, the last value left in U goes into the message.
				if (!CekejNaInterval(out U, 3.7, 15, 500, 10000))
					throw new Exception("Na desce modemu v jehlovém poli je napájení < 3.7 V (" + U.ToString("0.###") + " V)");

				#region    Test UNAP_28
				DMUXNastav(0, 0, 3, 0, 0, 0, 3, 0);
				CekejNaIntervalPrumerMin(testName, out U, 3, 200, 3000, 1000);
				frm.Uloz_do_table(testName, U.ToString(), 3);
				// The one averaged minimum is stored under both the _MIN and _MAX rows.
				frm.Uloz_do_table("UNAP_28_MAX", U.ToString(), 3);
				#endregion

				testName = "COM_MODEM";
				#region    Test COM_MODEM
				// BIN drops to 0x00 while the modem version is read over usbC1. Any exception only
				// counts as an error, so the row is OK only when that read succeeds.
				MUXNastav(Tester.MUX0.cp115, Tester.MUX1.cp115, Tester.MUX2.I5mA, Tester.MUX3.VBUSIN, Tester.MUX4.PR5ON, Tester.MUX5.PR5OFF, Tester.MUX6.PR5OFF, Tester.MUX7.I5mA);
				DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
				BINNastav(0x00);
				byte[] retval;
				try
				{
					retval = PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.NW_Elster_cteni_verze_SW_modemu, HESLO_ELG.Prazdne, null, 1000);
				}
				catch (Exception)
				{
					errCounter++;
				}
				// BIN returns to 0x10 and mode 0 is sent whether or not the read failed; an
				// exception from this mode reset is not caught.
				BINNastav(0x10);
				PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.ZARIZENI_TEST_PRISTROJE, 0);
				#endregion
				frm.Uloz_do_table(testName, errCounter.Equals(0) ? "OK" : "ERR");
			}

			/// <summary>
			/// Same pattern as UNAP_28_COM_MODEM, with test mode 1, a plain CekejNaHodnotu reading
			/// for UNAP, and an RS-485 check read through the Modbus tunnel.
			/// </summary>
			private static void UNAP_COM_485()
			{
				string testName = "UNAP";
				double U = 0;
				int errCounter = 0;

				MUXNastav(Tester.MUX0.cp115, Tester.MUX1.cp115, Tester.MUX2.Off, Tester.MUX3.I5mA, Tester.MUX4.I5mA, Tester.MUX5.I5mA, Tester.MUX6.PR5OFF, Tester.MUX7.I5mA);
				DMUXNastav(0, 0, 4, 0, 0, 0, 3, 0);
				MNastav(Tester.MERVST.U, 0);
				ZNastav();
				BINNastav(0x10);

				#region    Nastav režim testu
				for (int i = 0; i < repeatCom; i++)
				{
					frm.DotazStopTest();
					try
					{
						PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.ZARIZENI_TEST_PRISTROJE, 1);
						break;
					}
					catch (Exception exc)
					{
						if (i == (repeatCom - 1))
							throw new Exception("Toshiba na usbC0 nekomunikuje(" + exc.Message + ")");
						wait.ms(1000);
					}
				}
				#endregion
				#region    Test UNAP
				CekejNaHodnotu(testName, out U, 3, 100, 3000, 300);
				frm.Uloz_do_table(testName, U.ToString(), 3);
				#endregion

				testName = "COM_485";
				#region    Test COM_485
				byte[] result;
				double Umax, Umin;
				long temp;
				try
				{
					// The range bounds come back as floats and the measurement as a 16-bit raw
					// value, scaled as U = raw / 65535 × (Umax − Umin) + Umin. For example, Umin
					// 0, Umax 200 and raw 32768 give about 100.0, which passes the 90 limit. Any
					// exception also counts as an error.
					MODBUS.Modbus.CtiRegModbusTunel(usbC0, out result, 4, 7, 2); //vyčti Umin
					Umin = MyArray.BuffToFloatVeris(result, 0);
					MODBUS.Modbus.CtiRegModbusTunel(usbC0, out result, 4, 9, 2); //vyčti Umax
					Umax = MyArray.BuffToFloatVeris(result, 0);
					MODBUS.Modbus.CtiRegModbusTunel(usbC0, out result, 4, 81, 1); //vyčti result_meas
					temp = (UInt16)MyArray.BuffToLong(result, 0, 2);
					U = (temp / 65535.0) * (Umax - Umin) + Umin;
					if (U < 90) errCounter++;
				}
				catch (Exception)
				{
					errCounter++;
				}
				PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.ZARIZENI_TEST_PRISTROJE, 0);
				#endregion
				frm.Uloz_do_table(testName, errCounter.Equals(0) ? "OK" : "ERR");
			}

			private static void PREP()
			{
				string testName = "PREP";
				Komunikace();
				frm.Uloz_do_table(testName, TestPrepAMR3(usbC0, AdrModul) ? "OK" : "ERR");
			}

			private static void WDT()
			{
				string testName = "WDT_MIN";
				Komunikace();
				// The single Wdt reading is stored as both WDT_MIN and WDT_MAX.
				long minima = Wdt(usbC0);
				frm.Uloz_do_table(testName, minima.ToString());
				frm.Uloz_do_table("WDT_MAX", minima.ToString());
			}

			/// <summary>
			/// Runs the fuse test only while provedenTestBlowFuse is false. Once it has run, the
			/// flag is set and later calls return the stored blowFuse result without touching the
			/// hardware.
			/// </summary>
			private static bool TestBlowFuse()
			{
				if (!provedenTestBlowFuse)
				{
					KomunikaceRTC();
					blowFuse = USBFlashPro430.BlowFuseTest();
					provedenTestBlowFuse = true;
				}
				return blowFuse;
			}

			/// <summary>
			/// Starts the period output, retrying with 300 ms pauses and throwing after repeatCom
			/// failures. It then waits 5 s and returns Citac(20, false). If StopTest is already
			/// set, the loop exits without writing.
			/// </summary>
			private static double Mer10s_periodu()
			{
				double retval = Double.NegativeInfinity;
				for (int q = 0; q < repeatCom; q++)
				{
					if (frm.StopTest) break;
					try
					{
						// Writes value 4 to register 10 (per_probuzeni_outputs).
						Modbus.ZapisRegModbusTunel(usbC0, 4, regMSP.heslo, AdrModul, regMSP.per_probuzeni_outputs, 1, SECTION.Tovarni); //Start_10s_periode =10
						break;
					}
					catch (Exception)
					{
						if (q == (repeatCom - 1))
							throw new Exception("Toshiba na " + usbC0.Desc + " nekomunikuje");
					}
					System.Threading.Thread.Sleep(300);
				}
				frm.DotazStopTest();
				wait.ms(5000);
				frm.DotazStopTest();
				retval = Citac(20, false);
				MonitorPrint("\r\nHodnota 10s=" + retval.ToString() + "s");

				return retval;
			}

			/// <summary>
			/// Clears register 11, kor_casu and the four counters, commits them and reinitialises
			/// the passwords. It then starts the period and averages five Citac readings, and
			/// writes (1 − average) × 327680, rounded, into kor_casu. Finally it commits again and
			/// requires status bit 1 to be clear. korekceRTC holds Int16.MinValue until the
			/// correction is computed.
			/// </summary>
			private static void KorekceRTC_Tunel(out Int16 korekceRTC)
			{
				int QQ;
				double RozdelenD2 = 0;

				korekceRTC = Int16.MinValue;

				MonitorPrint("\r\nStart kalibrace RTC");
				#region odstranění korekce RTC
				for (QQ = 0; QQ < repeatCom; QQ++)
				{
					if (frm.StopTest) break;
					try
					{
						Modbus.ZapisRegModbusTunel(usbC0, 0, regMSP.heslo, AdrModul, 11, 1, SECTION.Servisni); //odstranění korekce RTC
						break;
					}
					catch (Exception)
					{
						// On the last attempt the original exception is rethrown unwrapped.
						if (QQ == (repeatCom - 1))
							throw;
					}
					System.Threading.Thread.Sleep(300);
				}
				frm.DotazStopTest();
				// kor_casu is zeroed here so the periods measured below carry no earlier
				// correction.
				Modbus.ZapisRegModbusTunel(usbC0, 0, regMSP.heslo, AdrModul, regMSP.kor_casu, 1, SECTION.Tovarni); //0x06
				Modbus.ZapisRegModbusTunel(usbC0, 0, regMSP.heslo, AdrModul, regMSP.pocitadlo1, 2, SECTION.Servisni); //0x34- Pocitadlo 0
				Modbus.ZapisRegModbusTunel(usbC0, 0, regMSP.heslo, AdrModul, regMSP.pocitadlo2, 2, SECTION.Servisni); //0x37- Pocitadlo 1
				Modbus.ZapisRegModbusTunel(usbC0, 0, regMSP.heslo, AdrModul, regMSP.pocitadlo3, 2, SECTION.Servisni); //0x3A- Pocitadlo 2
				Modbus.ZapisRegModbusTunel(usbC0, 0, regMSP.heslo, AdrModul, regMSP.pocitadlo4, 2, SECTION.Servisni); //0x3D- Pocitadlo 3

				Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM);
				wait.ms(300);
				Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.Reset_nacti_koef_MS);
				wait.ms(300);

				Modbus.InicHeselMspTunel(usbC0, regMSP.heslo, AdrModul);
				#endregion
				frm.DotazStopTest();
				#region Start první periody v Modbus reg0x03
				// Writes value 1 to register 10 (per_probuzeni_outputs) to start the period, the
				// same register as in Mer10s_periodu.
				Modbus.ZapisRegModbusTunel(usbC0, 1, regMSP.heslo, AdrModul, regMSP.per_probuzeni_outputs, 1, SECTION.Tovarni); //Start_periode v Modbus reg -nastavení periody 10
				frm.DotazStopTest();
				#endregion
				wait.ms(5000);
				// Max starts at Double.MaxValue and keeps the smallest reading, while Min starts
				// at Double.MinValue and keeps the largest. Min − Max is therefore the spread of
				// the readings, and the printouts label the values the same way.
				double		 Max = Double.MaxValue, Min = Double.MinValue, Counter = 0, Average = 0;
				// Makes up to two passes of five readings each and stops after the first pass
				// whose spread is at most 0.000001. Every pass resets the accumulators, so the
				// average comes from the last pass only.
				for (int z = 0; z < 2; z++)
				{
					Max = Double.MaxValue;
					Min = Double.MinValue;
					Counter = 0;
					Average = 0;
					for (QQ = 0; QQ < 5; QQ++)
					{
						Counter = Citac(2, false);
						Average = Average + Counter;
						MonitorPrint("Zmeřená hodnota=" + Counter.ToString() + "s");
						if (Counter > Min)
							Min = Counter;
						if (Counter < Max)
							Max = Counter;
					}
					if (Min - Max <= 0.000001)
					{
						break;
					}
				}
				MonitorPrint("\r\nMax=" + Min.ToString() + "s");
				MonitorPrint("\r\nMin=" + Max.ToString() + "s");
				// A zero extreme aborts the calibration before any correction is written.
				if ((Min.Equals(0)) || (Max.Equals(0)))
				{
					MonitorPrint("\r\nMax=" + Min.ToString() + "s, Min=" + Max.ToString() + "s ERR");
					throw new Exception("\r\nMax=" + Min.ToString() + "s, Min=" + Max.ToString() + "s");
				}

				// Reached with a spread still above 1 µs only after both passes failed.
				if (Min - Max > 0.000001)
				{
					MonitorPrint("\r\nMax-Min=" + Convert.ToString((Min - Max) * 1000000) + "us ERR");
					throw new Exception("\r\nMax-Min=" + Convert.ToString((Min - Max) * 1000000) + "us a ma byt < 1 us");
				}
				MonitorPrint("\r\nMax-Min=" + Convert.ToString((Min - Max) * 1000000) + "us OK");
				// QQ is 5 after the inner loop, so the sum is divided by five.
				Average = Average / QQ;
				MonitorPrint("\r\nPrůměr z naměřených hodnot=" + Average.ToString() + "s");
				// Example: an average of 0.99999 gives 0.00001 × 327680 = 3.2768, plus 0.5 is
				// 3.7768, and the long cast truncates to 3. Negative values subtract 0.5 instead,
				// so −3.2768 becomes −3; the net effect rounds half away from zero.
				RozdelenD2 = (1 - Average) * 32768 * 10;//zaokrouhlení je níže
				if (RozdelenD2 < 0)
					RozdelenD2 = RozdelenD2 - 0.5;
				else
					RozdelenD2 = RozdelenD2 + 0.5;
				#region Nastav proud na 0 A
				ZNastav(0.0d, 0.0d);
				wait.ms(500);
				ZNastav();
				#endregion
				Modbus.ZapisRegModbusTunel(usbC0, (long)RozdelenD2, regMSP.heslo, AdrModul, regMSP.kor_casu, 1, SECTION.Tovarni);
				korekceRTC = (short)RozdelenD2;
				frm.DotazStopTest();
				MonitorPrint("\r\nDo reg. 0x06 zapsána hodnota=" + ((long)RozdelenD2).ToString());
				Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM);
				wait.ms(2000);
				frm.DotazStopTest();
				long result_long;
				// After the 2 s commit wait, bit 1 of status_okam must read 0, otherwise the
				// calibration throws.
				Modbus.CtiRegModbusTunel(usbC0, out result_long, AdrModul, regMSP.status_okam, 1);
				if ((byte)(result_long & BYT.BIT1) == BYT.BIT1)
				{
					MonitorPrint("\r\nStatus Bit1 = 1 ERR");
					throw new Exception("\r\nStatus Bit1 = 1 ERR");
				}
				MonitorPrint("\r\nStatus Bit1 = 0 OK");
			}

			/// <summary>
			/// These are the MSP register numbers used through the tunnel.
			/// </summary>
			private struct regMSP
			{
				/// <summary>
				/// pocitadlo1 to pocitadlo4 lie six registers apart, and KorekceRTC_Tunel writes
				/// each of them two registers wide.
				/// </summary>
				public const byte
					c_revize = 1,
					vyr_c = 2,
					offset_int_t = 5,
					kor_casu = 6,
					kalibr_napeti = 7,
					per_probuzeni_outputs = 0x0a,
					konfig_di_do = 0x0b,
					namur_encoder = 0x0c,
					proud = 0x1e,
					stav_bin = 38,
					status_okam = 39,
					pocitadlo1 = 43,
					pocitadlo2 = 49,
					pocitadlo3 = 55,
					pocitadlo4 = 61,
					int_t = 71,
					device_reg = 72,
					napajeci_nap = 73,
					heslo = 83,
					adresa = 85;
			}

			/// <summary>
			/// Zeroes offset_int_t and commits it, then reads the raw int_t value. It computes the
			/// raw value expected from the tester's thermometer and writes the difference as the
			/// new offset. After a second commit it returns the offset read back from the register.
			/// </summary>
			private static Int16 OffsetInt_T_Tunel()
			{
				Int64 tempL;
				UInt16 korekce_MSP = 65535;
				double ofset_int_T = Double.NegativeInfinity;
				double dt_etalon;
				Int16 MSP_CT_0, ofset_into_MSP;

				MonitorPrint("\r\nkalibrace interní teploty MSP430");
				#region nuler offset MSP430
				for (int QQ = 0; QQ < repeatCom; QQ++)
				{
					if (frm.StopTest) break;
					try
					{
						// The offset is zeroed first so that the raw int_t reading below is
						// uncorrected.
						Modbus.ZapisRegModbusTunel(usbC0, 0, regMSP.heslo, AdrModul, (int)regMSP.offset_int_t, 1, SECTION.Tovarni); //naber hodnotu z registru C000+5
						break;
					}
					catch (Exception)
					{
						if (QQ == (repeatCom - 1))
							throw new Exception("Toshiba na " + usbC0.Desc + " nekomunikuje");
						wait.ms(300);
					}
				}
				Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM);
				wait.ms(200);
				Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.Reset_nacti_koef_MS);
				wait.ms(2000);
				#endregion
				Modbus.CtiRegModbusTunel(usbC0, out tempL, AdrModul, regMSP.int_t, 1, false);
				korekce_MSP = (UInt16)tempL;
				#region čtení teploty teploměru Lutron
				dt_etalon = tester.TeplCti();
				ChybaTester();//vyhodnocení chyby testeru
				#endregion
				// Math.Ceiling(x − 0.5) rounds to the nearest integer, with exact halves going
				// down. For example, 25.00 gives 302.75 / 0.012895 ≈ 23478.09, minus 0.5 ≈
				// 23477.59, ceiling 23478. A raw reading of 23400 then gives an offset of 78.
				MSP_CT_0 = (Int16)Math.Ceiling(((dt_etalon + 277.75) / 0.012895) - 0.5);
				ofset_into_MSP = (Int16)(MSP_CT_0 - korekce_MSP);
				#region zápis offset_int_T
				Modbus.ZapisRegModbusTunel(usbC0, ofset_into_MSP, regMSP.heslo, AdrModul, (int)regMSP.offset_int_t, 1, SECTION.Tovarni); //0x05
				Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM);
				wait.ms(200);
				Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.Reset_nacti_koef_MS);
				wait.ms(2000);
				#endregion
				#region výpočet offsetu
				Modbus.CtiRegModbusTunel(usbC0, out tempL, AdrModul, regMSP.int_t, 1, false);
				korekce_MSP = (UInt16)tempL;
				// The re-read value is converted with the inverse of the formula above and is used
				// only for the printout.
				ofset_int_T = 0.012895 * korekce_MSP - 277.75;
				Modbus.CtiRegModbusTunel(usbC0, out tempL, AdrModul, regMSP.offset_int_t, 1, false);
				#endregion
				MonitorPrint("\r\nvyčtena teplota etalon (" + dt_etalon.ToString("0.00") + ") °C");
				MonitorPrint("\r\nzapsáno do reg. 0x05 MSP430 (" + ofset_into_MSP.ToString() + ")");
				MonitorPrint("\r\nvyčteno z reg. 0x05 MSP (" + ((Int16)tempL).ToString() + ")");
				MonitorPrint("\r\nvyčtena interní teplota MSP (" + ofset_int_T.ToString("0.00") + ") °C");
				// Returns the value read back from the register rather than ofset_into_MSP, so a
				// write that did not take effect shows in the result.
				return (Int16)tempL;
			}
		}
	}
}
