/*
 * Runs a sequence of hardware test steps for one module type, and each step writes its result into
 * the form's result table under a named item. Most analog steps follow one order: set the supply
 * with ZNastav, route signals with MUXNastav and DMUXNastav, choose the measured input with
 * MNastav, then wait for or read a value and store it. Many store the same number under both a
 * _MIN and a _MAX key. Communication steps instead set baud and DTR on usbC0 and usbC1 and
 * exchange data or modem commands, storing OK, ERR or a read text. All steps share the static frm,
 * usbC0 and usbC1 objects, and each shown step sets its own multiplexer routing before measuring.
 */
#region Using directives
using System;
using System.Windows.Forms;
using System.IO;

using MODBUS;
using GenDB;
using Tester;
#endregion
namespace Testovani
{
	internal static partial class Testy
	{		
		public static partial class AMR1_d_zakladni_MOLEX
		{
			#region AMR1
			/// <summary>
			/// The single averaged AD1 value is stored under both U7_38Z_MIN and U7_38Z_MAX; the
			/// supply is 7 and MUX2 is routed to ZDROJ, which sets this apart from U4_38 where MUX2
			/// stays on pouzdro.
			/// </summary>
			static void U7_38Z()
			{
				const string item = "U7_38Z_MIN";
				double value = 0.0;

				ZNastav(7, 0);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.ZDROJ, MUX3.ZDROJ, MUX4.pouzdro, MUX5.ZDROJ, MUX6.P2, MUX7.P3);
				DMUXNastav(0, 0, 1, 0, 0, 6, 1, 6);
				MNastav(Tester.MERVST.AD1, 0);
				CekejNaIntervalPrumerMin(item, out value);
				frm.Uloz_do_table(item, value.ToString());
				frm.Uloz_do_table("U7_38Z_MAX", value.ToString());
			}
			/// <summary>
			/// Uses the same supply and routing as U7_38Z and differs only in reading channel AD5
			/// instead of AD1.
			/// </summary>
			static void IIN7Z()
			{
				const string item = "IIN7Z_MIN";
				double value = 0.0;

				ZNastav(7, 0);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.ZDROJ, MUX3.ZDROJ, MUX4.pouzdro, MUX5.ZDROJ, MUX6.P2, MUX7.P3);
				DMUXNastav(0, 0, 1, 0, 0, 6, 1, 6);
				MNastav(Tester.MERVST.AD5, 0);
				CekejNaIntervalPrumerMin(item, out value);
				frm.Uloz_do_table(item, value.ToString());
				frm.Uloz_do_table("IIN7Z_MAX", value.ToString());
			}
			/// <summary>
			/// Takes two averaged AD1 readings under one supply setting, changing only the fifth
			/// DMUX argument from 6 to 7 between them, and combines them as (|value3| + value6) /
			/// 19.5; for example value3 = -0.5 and value6 = 0.475 give 0.975 / 19.5 = 0.05.
			/// </summary>
			static void dU7()
			{
				const string item = "dU7_MIN";
				double value3, value6 = 0.0;
				double value = 0.0;

				ZNastav(7, 0);
				//dU7 v3
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.ZDROJ, MUX3.ZDROJ, MUX4.P1, MUX5.ZDROJ, MUX6.P2, MUX7.N_A);
				DMUXNastav(0, 0, 2, 0, 6, 6, 1, 0);
				MNastav(Tester.MERVST.AD1, 0);
				wait.ms(4000);//projevení hyster.

				// The 4 s wait above comes before this first read only; the second read follows
				// the DMUX switch with no extra wait here.
				CtiPrumer(out value3);

				//dU7 v6
				DMUXNastav(0, 0, 2, 0, 7, 6, 1, 0);


				CtiPrumer(out value6);

				// Only value3 goes through Math.Abs, so a negative value6 lowers the result
				// instead of adding to it.
				value = (Math.Abs(value3) + value6) / 19.5;
				frm.Uloz_do_table(item, value.ToString());
				frm.Uloz_do_table("dU7_MAX", value.ToString());

			}

			static void U4_38()
			{
				const string item = "U4_38_MIN";
				double value = 0.0;

				ZNastav(4, 0);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.ZDROJ, MUX4.pouzdro, MUX5.ZDROJ, MUX6.P2, MUX7.P3);
				DMUXNastav(0, 0, 0, 0, 0, 6, 1, 6);
				MNastav(Tester.MERVST.AD1, 0);			
				CekejNaIntervalPrumerMin(item, out value);
				frm.Uloz_do_table(item, value.ToString());
				frm.Uloz_do_table("U4_38_MAX", value.ToString());
			}
			/// <summary>
			/// Unlike U4_38, the supply is set through KorekceZdroje rather than ZNastav(4, 0), so
			/// it ends at the corrected level 2 * 4.1 minus the measured value; the returned
			/// difference is discarded.
			/// </summary>
			static void U4_38Z()
			{
				const string item = "U4_38Z_MIN";
				double value = 0.0;
				KorekceZdroje(4.1);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.ZDROJ, MUX3.ZDROJ, MUX4.pouzdro, MUX5.ZDROJ, MUX6.P2, MUX7.P3);
				DMUXNastav(0, 0, 1, 0, 0, 6, 1, 6);
				MNastav(Tester.MERVST.AD1, 0);
				CekejNaIntervalPrumerMin(item, out value);
				frm.Uloz_do_table(item, value.ToString());
				frm.Uloz_do_table("U4_38Z_MAX", value.ToString());
			}
			static void IIN4Z()
			{
				const string item = "IIN4Z_MIN";
				double value = 0.0;
				KorekceZdroje(4.1);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.ZDROJ, MUX3.ZDROJ, MUX4.pouzdro, MUX5.ZDROJ, MUX6.P2, MUX7.P3);
				DMUXNastav(0, 0, 1, 0, 0, 6, 1, 6);
				MNastav(Tester.MERVST.AD5, 0);
				CekejNaIntervalPrumerMin(item, out value);
				frm.Uloz_do_table(item, value.ToString());
				frm.Uloz_do_table("IIN4Z_MAX", value.ToString());
			}
			/// <summary>
			/// Sets the supply to U, reads it on AD1 after 3 s, then sets it to Uk = 2 * U - Ui so
			/// the measured shortfall is added on top; for example U = 4.1 and Ui = 4.0 give Uk =
			/// 4.2 and a return value of 0.1. If Ui is above U, the setting is lowered. Callers
			/// route again with MUXNastav and DMUXNastav after this call, replacing the routing
			/// left here.
			/// </summary>
			static double KorekceZdroje(double U)
			{
				double Ui = 0.0, Uk = 0.0;
				ZNastav(U, 0);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.ZDROJ, MUX3.ZDROJ, MUX4.P1, MUX5.ZDROJ, MUX6.P2, MUX7.N_A);
				DMUXNastav(0, 0, 1, 0, 3, 6, 1, 0);
				MNastav(Tester.MERVST.AD1, 0);
				wait.ms(3000);
				MCti(out Ui);
				// A single correction step; no second reading checks the new level.
				Uk = 2 * U - Ui;
				ZNastav(Uk, 0);
				MonitorPrint("\r\nKorekce zroje k=" + (U - Ui) + "V, U=" + U + "V" + ", Uk=" + Uk + "V");
				return U - Ui;
			}
			/// <summary>
			/// Works like dU7 but first reads the supply with the source at 4.1 and then sets the
			/// source to 8 - valueTemp before the two readings, and it waits 4 s after routing
			/// instead of before the first read.
			/// </summary>
			static void dU4()
			{
				const string item = "dU4_MIN";
				double value3, value6 = 0.0, valueTemp = 0.0;
				double value = 0.0;

				ZNastav(4.1, 0);//nutná korekce pro br. dU4 3-6

				//nastavení v3
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.ZDROJ, MUX3.ZDROJ, MUX4.P1, MUX5.ZDROJ, MUX6.P2, MUX7.N_A);
				DMUXNastav(0, 0, 2, 0, 3, 6, 1, 0);
				MNastav(Tester.MERVST.AD1, 0);
				wait.ms(3000);//projevení hyster.
				MCti(out valueTemp);//pro korekci zdroje pro 4 (ne 4.1)

				//vynulování ZD
				ZNastav(8 - valueTemp, 0);

				//nastavení v6
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.ZDROJ, MUX3.ZDROJ, MUX4.P1, MUX5.ZDROJ, MUX6.P2, MUX7.N_A);
				DMUXNastav(0, 0, 2, 0, 6, 6, 1, 0);
				MNastav(Tester.MERVST.AD1, 0);
				wait.ms(4000);

				CtiPrumer(out value3);

				//nastavení v6
				DMUXNastav(0, 0, 2, 0, 7, 6, 1, 0);

				CtiPrumer(out value6);

				// Same combination as dU7: the absolute value of the first reading plus the
				// second, divided by 19.5.
				value = (Math.Abs(value3) + value6) / 19.5;
				frm.Uloz_do_table(item, value.ToString());
				frm.Uloz_do_table("dU4_MAX", value.ToString());
			}
			static void VCC()
			{
				const string item = "VCC_MIN";
				double value = 0.0;

				ZNastav(7, 0);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.pouzdro, MUX4.pouzdro, MUX5.pouzdro, MUX6.P2, MUX7.P3);
				DMUXNastav(0, 0, 0, 0, 0, 0, 1, 2);
				MNastav(Tester.MERVST.AD1, 0);
				CekejNaIntervalPrumerMin(item, out value);
				frm.Uloz_do_table(item, value.ToString());
				frm.Uloz_do_table("VCC_MAX", value.ToString());
			}
			/// <summary>
			/// BIN2 is set only around this reading and switched back to 0 right after it, before
			/// the values are stored.
			/// </summary>
			static void U_plus()
			{
				const string item = "U+_MIN";
				double value = 0.0;

				ZNastav(7, 0);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.pouzdro, MUX4.pouzdro, MUX5.pouzdro, MUX6.P2, MUX7.P3);
				DMUXNastav(0, 0, 0, 0, 0, 0, 1, 1);
				BINNastav(BIN2);
				MNastav(Tester.MERVST.AD1, 0);
				CekejNaIntervalPrumerMin(item, out value);
				BINNastav(0);
				frm.Uloz_do_table(item, value.ToString());
				frm.Uloz_do_table("U+_MAX", value.ToString());
			}
			/// <summary>
			/// Two phases under BIN3: the OFF reading uses the explicit arguments -0.3, 3, 200,
			/// 5000, 400, then the ON item is flashed in the grid and only MUX3 moves from pouzdro
			/// to ZDROJ for the second reading; BIN is cleared after both.
			/// </summary>
			static void U1_plus()
			{
				const string itemOff = "U1+OFF";
				double value = 0.0;

				ZNastav(7, 0);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.pouzdro, MUX4.pouzdro, MUX5.pouzdro, MUX6.P2, MUX7.P3);
				DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
				BINNastav(BIN3);
				MNastav(Tester.MERVST.AD1, 0);
				CekejNaIntervalPrumer(itemOff, out value, -0.3, 3, 200, 5000, 400);
				frm.Uloz_do_table(itemOff, value.ToString());

				const string itemOn = "U1+ON_MIN";
				frm.Blikej_gridem(itemOn);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.ZDROJ, MUX4.pouzdro, MUX5.pouzdro, MUX6.P2, MUX7.P3);
				CekejNaIntervalPrumerMin(itemOn, out value);
				BINNastav(0);
				frm.Uloz_do_table(itemOn, value.ToString());
				frm.Uloz_do_table("U1+ON_MAX", value.ToString());

			}
			static void UNAP28()
			{
				const string item = "UNAP28_MIN";
				double value = 0.0;

				ZNastav(7, 0);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.ZDROJ, MUX4.pouzdro, MUX5.pouzdro, MUX6.P3, MUX7.P2);
				DMUXNastav(0, 0, 0, 0, 0, 0, 3, 7);
				MNastav(Tester.MERVST.AD1, 0);
				CekejNaIntervalPrumerMin(item, out value);
				frm.Uloz_do_table(item, value.ToString());
				frm.Uloz_do_table("UNAP28_MAX", value.ToString());
			}
			/// <summary>
			/// Routing is applied with MUX3 on pouzdro before the supply comes on, and MUX3 is
			/// moved to ZDROJ only after the 2 s wait. Both readings then use identical routing;
			/// only the third argument changes from -1 to 1.
			/// </summary>
			static void PWR_CTL()
			{
				const string itemOff = "PWR_CTL_0";
				double value = 0.0;

				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.pouzdro, MUX4.pouzdro, MUX5.P3, MUX6.P2, MUX7.N_A);
				ZNastav(7, 0);

				wait.ms(2000);//iniciace modulu
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.ZDROJ, MUX4.pouzdro, MUX5.P3, MUX6.P2, MUX7.N_A);
				DMUXNastav(0, 0, 0, 0, 0, 1, 1, 0);
				MNastav(Tester.MERVST.AD1, 0);
				CekejNaIntervalPrumer(itemOff, out value, -1);
				frm.Uloz_do_table(itemOff, value.ToString());

				const string itemOn = "PWR_CTL_1";
				frm.Blikej_gridem(itemOn);
				CekejNaIntervalPrumer(itemOn, out value, 1);
				frm.Uloz_do_table(itemOn, value.ToString());
			}
			static void U16()
			{
				const string item = "U16_MIN";
				double value = 0.0;

				ZNastav(7, 12);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.pouzdro, MUX4.pouzdro, MUX5.pouzdro, MUX6.P2, MUX7.P3);
				DMUXNastav(0, 0, 0, 0, 0, 0, 1, 5);
				MNastav(Tester.MERVST.AD1, 0);
				CekejNaIntervalPrumerMin(item, out value);
				frm.Uloz_do_table(item, value.ToString());
				frm.Uloz_do_table("U16_MAX", value.ToString());
			}
			/// <summary>
			/// The supply stays at (7, 12) throughout; the first reading has MUX2 on ZDROJ and the
			/// second has MUX2 switched to N_A.
			/// </summary>
			static void DO2()
			{
				const string itemOn = "DO2_1";
				double value = 0.0;

				ZNastav(7, 12);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.ZDROJ, MUX3.pouzdro, MUX4.pouzdro, MUX5.pouzdro, MUX6.P2, MUX7.P3);
				DMUXNastav(0, 0, 0, 0, 0, 0, 1, 4);
				MNastav(Tester.MERVST.AD1, 0);
				CekejNaIntervalPrumer(itemOn, out value, 1);
				frm.Uloz_do_table(itemOn, value.ToString());

				const string itemOff = "DO2_0";
				frm.Blikej_gridem(itemOff);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.N_A, MUX3.pouzdro, MUX4.pouzdro, MUX5.pouzdro, MUX6.P2, MUX7.P3);
				CekejNaIntervalPrumer(itemOff, out value, 0.1);
				frm.Uloz_do_table(itemOff, value.ToString());
			}
			/// <summary>
			/// Sets usbC1 to 38400 Bd with DTR off, writes a Modbus coil to AdrModul while MUX4 is
			/// on RL_ZDROJ and MUX5 on P4, waits 300 ms, then routes for the reading. The second
			/// reading is made by lowering the supply to 4.9 rather than by changing the routing.
			/// </summary>
			static void DO1()
			{
				const string itemOn = "DO1_1";
				double value = 0.0;

				ZNastav(7, 12);

				usbC1.SetBaud(38400u);
				usbC1.SetDtr(false);

				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.pouzdro, MUX4.RL_ZDROJ, MUX5.P4, MUX6.P2, MUX7.N_A);
				DMUXNastav(0, 0, 0, 0, 0, 5, 1, 0);
				Modbus.FSCoilModbus(usbC1, (byte)AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true, 2);//puslit pozit COIL aby se provedl reset a inicializace
				wait.ms(300);//projevyeni RELE
										 //stoupnutí rel. spojení s po-diodou (RL_ZDROJ==D)
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.ZDROJ, MUX4.pouzdro, MUX5.pouzdro, MUX6.P2, MUX7.P3);
				DMUXNastav(0, 0, 0, 0, 0, 0, 1, 3);
				MNastav(Tester.MERVST.AD1, 0);
				CekejNaIntervalPrumer(itemOn, out value, 1);
				frm.Uloz_do_table(itemOn, value.ToString());

				const string itemOff = "DO1_0";
				frm.Blikej_gridem(itemOff);
				ZNastav(4.9, 12);
				CekejNaIntervalPrumer(itemOff, out value, 0.1);
				frm.Uloz_do_table(itemOff, value.ToString());
			}
			/// <summary>
			/// Produces a pass or fail text instead of a number: it first waits for the AD1 level
			/// to rise above 2.8 at supply 5.1, then for it to fall below 0.1 at supply 4.9.
			/// </summary>
			static void BAT_ERR()
			{
				const string item = "BAT_ERR_0_1";
				double value = 0.0;
				string log = string.Empty;
				ZNastav(5.1, 0);

				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.ZDROJ, MUX4.P1, MUX5.pouzdro, MUX6.P2, MUX7.N_A);
				DMUXNastav(0, 0, 0, 0, 5, 0, 1, 0);
				MNastav(Tester.MERVST.AD1, 0);
				int i;//pozor i je definováno dale mimo cycle
				// Polls once per second, up to seven times. i reaches 7 only when every read
				// stayed at or below 2.8; a StopTest break leaves i below 7, so nothing is logged.
				for (i = 0; i < 7; i++)
				{
					if (frm.StopTest) break;
					MCti(out value);
					if (value > 2.8)
						break;
					wait.ms(1000);
				}
				if (i == 7)
					log += "log1(" + value.ToString("0.###") + "V)";
				ZNastav(4.9, 0);
				// Up to five polls for a value below 0.1. Both failures can be appended, giving
				// for example "log1(2.5V)log0(0.3V)".
				for (i = 0; i < 5; i++)
				{
					if (frm.StopTest) break;
					MCti(out value);
					if (value < 0.1)
						break;
					wait.ms(1000);
				}
				if (i == 5)
					log += "log0(" + value.ToString("0.###") + "V)";
				log = log.TrimEnd(new char[] { ';' });
				// OK when no failure was logged, otherwise "ERR " followed by the log.
				frm.Uloz_do_table(item, String.IsNullOrEmpty(log) ? "OK" : "ERR " + log);
			}
			static void ULED_PWR()
			{
				const string item = "ULED_PWR_MIN";
				double value = 0.0;

				ZNastav(7, 12);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.pouzdro, MUX4.pouzdro, MUX5.pouzdro, MUX6.P3, MUX7.P2);
				DMUXNastav(0, 0, 0, 0, 0, 0, 5, 7);
				MNastav(Tester.MERVST.AD1, 0);
				CekejNaIntervalPrumerMin(item, out value);
				frm.Uloz_do_table(item, value.ToString());
				frm.Uloz_do_table("ULED_PWR_MAX", value.ToString());
			}
			/// <summary>
			/// The first item is checked with CekejNaInterval and argument 2 at 1200 Bd with DTR
			/// on. The second item is a single MCti reading, not averaged, taken 200 ms after 100
			/// bytes of 0xAA are passed to usbC0.
			/// </summary>
			static void ULED_COM()
			{
				const string item1 = "ULED_COM_1";
				double value = 0.0;

				usbC0.SetBaud(1200);
				usbC0.SetDtr(true);

				ZNastav(7, 0);

				MUXNastav(MUX0.C_RxD, MUX1.T_TxD, MUX2.pouzdro, MUX3.pouzdro, MUX4.pouzdro, MUX5.pouzdro, MUX6.P3, MUX7.P2);
				DMUXNastav(0, 0, 0, 0, 0, 0, 6, 7);
				MNastav(Tester.MERVST.AD1, 0);
				CekejNaInterval(item1, out value, 2);
				frm.Uloz_do_table(item1, value.ToString());

				//200ms*100
				const string item0 = "ULED_COM_0";
				byte[] buf = new byte[100];
				for (int i = 0; i < 100; i++) buf[i] = 170;//0xAA
				usbC0.WriteBuf(buf, buf.Length);
				wait.ms(200);//mezi TX a RX je 7ms					 
				MCti(out value);
				frm.Uloz_do_table(item0, value.ToString());
			}
			/// <summary>
			/// Tries TestKomunikace between usbC0 and usbC1 up to five times, 1 s apart. A success
			/// on attempt k leaves i = k - 1, which is below 5 and gives OK; five failures leave i
			/// = 5, which gives ERR.
			/// </summary>
			static void RXD_ALL()
			{
				const string item = "RXD_ALL";
				usbC0.SetBaud(57600);
				usbC0.SetDtr(true);
				usbC1.SetBaud(57600);
				usbC1.SetDtr(true);
				ZNastav(7, 0);
				MUXNastav(MUX0.C_RxD, MUX1.T_TxD, MUX2.pouzdro, MUX3.pouzdro, MUX4.B_A, MUX5.P4, MUX6.P2, MUX7.N_A);
				DMUXNastav(0, 0, 0, 0, 0, 0, 7, 0);
				int i;//pozor i je definováno dale mimo cycle
				for (i = 0; i < 5; i++)
				{
					frm.DotazStopTest();
					if (TestKomunikace(usbC0, usbC1, 50))
						break;
					wait.ms(1000);
				}
				frm.Uloz_do_table(item, i >= 5 ? "ERR" : "OK");
			}
			/// <summary>
			/// Same retry scheme as RXD_ALL; only MUX3 on ZDROJ and a sixth DMUX argument of 2
			/// differ.
			/// </summary>
			static void U12_TXD()
			{
				const string item = "U12_TXD";
				usbC0.SetBaud(57600);
				usbC0.SetDtr(true);
				usbC1.SetBaud(57600);
				usbC1.SetDtr(true);
				ZNastav(7, 0);

				MUXNastav(MUX0.C_RxD, MUX1.T_TxD, MUX2.pouzdro, MUX3.ZDROJ, MUX4.B_A, MUX5.P4, MUX6.P2, MUX7.N_A);
				DMUXNastav(0, 0, 0, 0, 0, 2, 7, 0);
				int i;//i definováno i pro cyklus dale
				for (i = 0; i < 5; i++)
				{
					frm.DotazStopTest();
					if (TestKomunikace(usbC0, usbC1, 50))
						break;
					wait.ms(1000);
				}
				frm.Uloz_do_table(item, i >= 5 ? "ERR" : "OK");
			}
			static void U12_RXD()
			{
				const string item = "U12_RXD";
				string errT = string.Empty;
				string imei = string.Empty;
				string imeiLine = string.Empty;
				// The PATH cell of the current grid row is joined to the startup folder with no
				// separator added, so the cell text has to supply its own leading separator.
				string filePath = (Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString());
				if (!File.Exists(filePath)) throw new System.Exception("(!File.Exists(" + filePath + "))");

				// The modem is first switched to 38400 Bd from one of the listed rates; failure
				// throws before any routing or port setup.
				if (!PrepModemBd(usbC1, 38400, new uint[] { 115200, 38400, 4800 })) throw new System.Exception("Nepodařilo se přepnout modem na 38400Bd");

				MUXNastav(MUX0.C_RxD, MUX1.T_TxD, MUX2.pouzdro, MUX3.ZDROJ, MUX4.B_A, MUX5.P4, MUX6.P2, MUX7.N_A);
				DMUXNastav(0, 0, 0, 0, 0, 3, 7, 0);
				usbC0.SetBaud(38400);
				usbC0.SetDtr(true);
				usbC1.SetBaud(38400);
				usbC1.SetDtr(true);

				MonitorPrint(rn + "==========" + rn + "zápis ze souboru");
				var lines = System.IO.File.ReadAllLines(filePath);
				// Each file line is sent with up to five repeats and must be answered with OK; the
				// first failing line is kept in errT and the rest are skipped. An empty file sends
				// nothing and counts as OK.
				foreach (string line in lines)
				{
					if (!ModemAnswer(usbC0, usbC1, line, OK, repeat: 5))
					{
						errT = line;
						break;
					}
				}
				// The IMEI is read only after every line was accepted. Its digits are written to
				// the database against the production number, and a failed IMEI read does not
				// change the stored result.
				if (string.IsNullOrEmpty(errT))
				{
					MonitorPrint(rn + "==========" + rn + "čtení IMEI");
					if (ModemAnswer(usbC0, usbC1, IMEI, OK, ref imeiLine, repeat: 5, timeout: 1000))
					{
						imei = OnlyDigitLine(imeiLine);
						DB.DeleteInsertIMEI(imei, frm.txtVyrC.Text);
						MonitorPrint(rn + "==========" + rn + "IMEI: " + imei + rn + "pro VYR_C: " + frm.txtVyrC.Text + rn + "zapsán do tabulky dbo.IMEI" + rn + "==========");
					}
				}
				frm.Uloz_do_table(item, String.IsNullOrEmpty(errT) ? "OK" : "ERR(zápis ze souboru " + errT + " na 38400Bd)");
			}
			static void VER_SW_MODEM()
			{
				const string item = "VER_SW_MODEM";
				string fwBdTxt = string.Empty;
				string fwLineTxt = string.Empty;

				// The candidate rates start with 38400 here, while U12_RXD lists 115200 first.
				if (!PrepModemBd(usbC1, 38400, new uint[] { 38400, 115200, 4800 })) throw new System.Exception("Nepodařilo se přepnout modem na 38400Bd");

				MUXNastav(MUX0.C_RxD, MUX1.T_TxD, MUX2.pouzdro, MUX3.ZDROJ, MUX4.B_A, MUX5.P4, MUX6.P2, MUX7.N_A);
				DMUXNastav(0, 0, 0, 0, 0, 3, 7, 0);

				usbC0.SetBaud(38400);
				usbC0.SetDtr(true);
				usbC1.SetBaud(38400);
				usbC1.SetDtr(true);

				MonitorPrint(rn + "==========" + rn + "čtení VER FW");
				if (ModemAnswer(usbC0, usbC1, FW, OK, ref fwLineTxt, repeat: 5, timeout: 1000))
				{
					// From the reply, the line containing FWVER is found, that marker is removed
					// and the rest trimmed. An empty result, including when the modem did not
					// answer, stores the ERR text instead.
					fwBdTxt = FindLine(fwLineTxt, FWVER).Replace(FWVER, "").Trim();
				}
				frm.Uloz_do_table(item, !string.IsNullOrEmpty(fwBdTxt) ? fwBdTxt : "ERR (čtení VER FW na 38400Bd)");
			}
			static void IKL_ON()
			{
				const string item = "IKL_ON_MIN";
				double value = 0.0;

				ZNastav(7, 0);
				MUXNastav(MUX0.B_A, MUX1.Pouzdro, MUX2.pouzdro, MUX3.ZDROJ, MUX4.pouzdro, MUX5.pouzdro, MUX6.P2, MUX7.N_A);
				DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
				MNastav(Tester.MERVST.AD5, 0);
				// Passes explicit values 3, 500, 60000, 2000, where other steps pass only the
				// item; the value read on AD5 is stored as both MIN and MAX.
				CekejNaIntervalPrumerMin(item, out value, 3, 500, 60000, 2000);
				frm.Uloz_do_table(item, value.ToString());
				frm.Uloz_do_table("IKL_ON_MAX", value.ToString());
			}
			static void TXD_MODEM()
			{
				const string item = "TXD_MODEM";

				if (!PrepModemBd(usbC1, 38400, new uint[] { 38400, 115200, 4800 })) throw new System.Exception("Nepodařilo se přepnout modem na 38400Bd");

				usbC0.SetBaud(38400);
				usbC0.SetDtr(true);
				usbC1.SetBaud(38400);
				usbC1.SetDtr(true);

				MUXNastav(MUX0.C_RxD, MUX1.T_TxD, MUX2.pouzdro, MUX3.ZDROJ, MUX4.B_A, MUX5.P4, MUX6.P2, MUX7.N_A);
				DMUXNastav(0, 0, 0, 0, 0, 4, 7, 0);

				MonitorPrint(rn + "==========" + rn + "test komunikace 38400");
				// ATE0 gets up to ten repeats to be answered with OK; routing differs from U12_RXD
				// only in the sixth DMUX argument, 4 instead of 3.
				bool Ok = ModemAnswer(usbC0, usbC1, ATE0, OK, repeat: 10);
				frm.Uloz_do_table(item, Ok ? "OK" : "ERR");
			}
			#endregion
		}
	}
}
