/*
 * Runs the production test of a board through a tester opened as PPZ270, with ports usbC0 and
 * usbC1 at 115200 baud. Before either port is opened, CekejDeska uses a sense reading to check
 * that the board sits in the needle bed, and prompts and waits if it does not. Parametry then
 * sends each grid row's parameter name to a routine that routes the tester, applies supply,
 * measures and stores the result under every name of its group. Routines here do not power-cycle,
 * so each keeps the routing, BIN and supply the previous one left wherever it does not set them
 * again.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Testovani
{
	internal static partial class Testy
	{
		public static partial class miniElcor_d_UART
		{
			/// <summary>
			/// The number of 300 ms polls CekejDeska makes while waiting, about 12 s plus the time
			/// each reading takes.
			/// </summary>
			const int maxPokusuCekej = 40;

			public static void Parametry()
			{
				var table = (DataTable)frm.grid.DataSource;
				try
				{
					// Same TESTUJ filter as the SCR variant. An empty result returns before
					// Tester_Open, yet the finally block still calls Tester_Close.
					var rows = table.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
					if (rows == null || rows.Length.Equals(0)) return;
					Tester_Open("PPZ270", 10);
					// The board check runs before any port is opened. On failure the exception
					// leaves through finally, which closes the tester.
					if (!CekejDeska())
					{
						MonitorPrint("\r\nDPS nezaložena do jehlového pole");
						throw new Exception("DPS nezaložena do jehlového pole");
					}
					usbC0.Open_Desc("PPZ148C0", 115200, true);
					usbC1.Open_Desc("PPZ148C1", 115200, true);
					foreach (var r in rows)
					{
						var parameterName = r["PARAMETR"].ToString();
						if (string.IsNullOrEmpty(parameterName) || !string.IsNullOrEmpty(Namereno(parameterName))) continue;
						frm.Blikej_gridem(parameterName);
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
							case "IKL_MIN":
							case "IKL_MAX":
								IKL();
								break;
							case "U_TP8_VYP":
							case "U_TP8_ZAP":
							case "U_TP8-1_MIN":
							case "U_TP8-1_MAX":
							case "IZ_MIN":
							case "IZ_MAX":
								U_TP8_IZ();
								break;
							case "I_Z1_MIN":
							case "I_Z1_MAX":
								I_Z1();
								break;
							case "I_Z2_MIN":
							case "I_Z2_MAX":
								I_Z2();
								break;
							case "R4_MIN":
							case "R4_MAX":
								R4();
								break;
							case "R1-6_MIN":
							case "R1-6_MAX":
								R1_6();
								break;
							case "R7_MIN":
							case "R7_MAX":
								R7();
								break;
							case "KOM_TP10_TP4":
							case "KOM_TP5_TP9":
								KOM_TP10_TP4_TP5_TP9();
                                break;
						}
					} 
				}
				finally 
				{ 
					Tester_Close(); 
				}
			}

			private static void Zahrej()
			{
				GenDB.DB.Zahraj(GenDB.DB.TypHlasky.NasazenaRadiova);
			}

			/// <summary>
			/// A dU_sense reading below 20 counts as the board being present. Otherwise it plays a
			/// cue, shows a prompt in textBoxResult and re-reads every 300 ms up to maxPokusuCekej
			/// times, with Application.DoEvents keeping the window responsive. It returns the last
			/// check, so after 40 failed polls it returns false.
			/// </summary>
			private static bool CekejDeska()
			{
				double result = 0;
				bool resultBool = true;
				MUXNastav(Tester.MUX0.BUS03, Tester.MUX1.BUS09, Tester.MUX2.BUS09, Tester.MUX3.BUS09, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS09, Tester.MUX7.BUS13);
				DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
				MNastav(Tester.MERVST.dU_sense, 0);
				wait.ms(300);
				MCti(out result);
				resultBool = result < 20; //20mV
				if (!resultBool)
				{
					Zahrej(); 
					frm.textBoxResult.Text = "Založte DPS do jehlového pole";
					frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.NasazenaRadiova);
					MonitorPrint("\r\nČekám na založení DPS do jehlového pole");
					for (var i = maxPokusuCekej; i > 0; i--)
					{
						frm.DotazStopTest();//vyhazuje exception
						wait.ms(300);
						MCti(out result);
						resultBool = result < 20; //20mV
						if (resultBool) { GenDB.DB.Zahraj(GenDB.DB.TypHlasky.ZmackniSpravne); break; }
						MonitorPrint(i.ToString("0") + " ");
						Application.DoEvents();
					}
					// Only the prompt text is cleared; the background colour set above stays.
					frm.textBoxResult.Text = string.Empty;
				}
				return resultBool;
			}

			/// <summary>
			/// Sets the routing, dIlsf_DC mode and 3.3 V supply, then waits 1 s before the averaged
			/// reading, which is stored under both names. There is no power cycle, and BIN keeps
			/// whatever value was last set.
			/// </summary>
			private static void IKL()
			{
				var parameterName = "IKL_MIN";
				var value = 0.0d;
				MUXNastav(Tester.MUX0.BUS09, Tester.MUX1.BUS09, Tester.MUX2.BUS10, Tester.MUX3.BUS09, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS09, Tester.MUX7.BUS03);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				MNastav(Tester.MERVST.dIlsf_DC, 0);
				ZNastav(3.3, 0.0d);
				wait.ms(1000);
				CekejNaIntervalPrumerMin(parameterName, out value, 3, 100, 3000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("IKL_MAX", value.ToString(), 3);
			}

			/// <summary>
			/// Takes four readings in a fixed order, each built on the state the previous one left.
			/// U_TP8_VYP uses MUX2 on bus 10. U_TP8_ZAP switches only MUX2 to bus 11. U_TP8-1
			/// reroutes, sets DMUX1 to 1, the supply to 2.5 V and BIN to 1. IZ switches only the
			/// measurement to dIlsf_DC. Reordering the readings changes the conditions of the later
			/// ones.
			/// </summary>
			private static void U_TP8_IZ()
			{
				var parameterName = "U_TP8_VYP";
				var value = 0.0d; 
				MUXNastav(Tester.MUX0.BUS12, Tester.MUX1.BUS09, Tester.MUX2.BUS10, Tester.MUX3.BUS09, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS09, Tester.MUX7.BUS03);
				DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
				MNastav(Tester.MERVST.VDC, 0);
				ZNastav(3.3, 3.3);
				CekejNaHodnotu(parameterName, out value, 3, 100, 2000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);

				parameterName = "U_TP8_ZAP";
				MUXNastav(Tester.MUX0.BUS12, Tester.MUX1.BUS09, Tester.MUX2.BUS11, Tester.MUX3.BUS09, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS09, Tester.MUX7.BUS03);
				CekejNaHodnotu(parameterName, out value, 3, 100, 2000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);

				parameterName = "U_TP8-1_MIN";
				MUXNastav(Tester.MUX0.BUS03, Tester.MUX1.BUS12, Tester.MUX2.BUS11, Tester.MUX3.BUS09, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS09, Tester.MUX7.BUS09);
				DMUXNastav(1, 1, 0, 0, 0, 0, 0, 0);
				ZNastav(2.5, 3.3);
				BINNastav(1);
				CekejNaIntervalPrumerMin(parameterName, out value, 3, 100, 4000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("U_TP8-1_MAX", value.ToString(), 3);

				parameterName = "IZ_MIN";
				MNastav(Tester.MERVST.dIlsf_DC, 0);
				CekejNaIntervalPrumerMin(parameterName, out value, 3, 100, 4000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("IZ_MAX", value.ToString(), 3);
			}

			/// <summary>
			/// I_Z1 and I_Z2 differ only in BIN, 16 here and 32 there. Both put every MUX on bus 9
			/// and every DMUX at 0, and both use VDIC with ZNastav at 0 and 8.0.
			/// </summary>
			private static void I_Z1()
			{
				var parameterName = "I_Z1_MIN";
				var value = 0.0d;
				MUXNastav(Tester.MUX0.BUS09, Tester.MUX1.BUS09, Tester.MUX2.BUS09, Tester.MUX3.BUS09, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS09, Tester.MUX7.BUS09);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				MNastav(Tester.MERVST.VDIC, 0);
				ZNastav(0, 8.0);
				BINNastav(16);
				CekejNaHodnotu(parameterName, out value, 3, 100, 2000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("I_Z1_MAX", value.ToString(), 3);
			}

			/// <summary>
			/// Same as I_Z1 except that BIN is 32.
			/// </summary>
			private static void I_Z2()
			{
				var parameterName = "I_Z2_MIN";
				var value = 0.0d;
				MUXNastav(Tester.MUX0.BUS09, Tester.MUX1.BUS09, Tester.MUX2.BUS09, Tester.MUX3.BUS09, Tester.MUX4.BUS09, Tester.MUX5.BUS09, Tester.MUX6.BUS09, Tester.MUX7.BUS09);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				MNastav(Tester.MERVST.VDIC, 0);
				ZNastav(0, 8.0);
				BINNastav(32);
				CekejNaHodnotu(parameterName, out value, 3, 100, 2000, 300);
				frm.Uloz_do_table(parameterName, value.ToString(), 3);
				frm.Uloz_do_table("I_Z2_MAX", value.ToString(), 3);
			}
		}
	}
}
