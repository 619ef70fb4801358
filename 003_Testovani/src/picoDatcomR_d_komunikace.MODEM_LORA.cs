/*
 * Runs a series of fixture checks on a board that carries a modem. Each step sets the supply with
 * ZNastav and routes signals with BINNastav, MUXNastav and DMUXNastav. It then either measures a
 * voltage or current, or exchanges text with the modem over the serial ports usbC0 and usbC1.
 * Results go into the result table through frm.Uloz_do_table. The command strings and retry counts
 * below are shared by every step. PROG_MODEM_LORA reads the hardware EUI, looks up its keys in
 * GenDB and writes a configuration file plus the keys. It then saves and joins, and once a write
 * fails the remaining writes are skipped.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Myarray;
using Tester;

namespace Testovani
{
	internal static partial class Testy
	{
		// implementace externich dotazu
		public static partial class picoDatcomR_d_komunikace
		{
			/// <summary>
			/// repeatWakeup bounds the attempts in PROG_MODEM_LORA, both the HWEUI read and each
			/// write. repeatRead bounds the read-only checks and the power-cycle retries.
			/// </summary>
			static byte repeatWakeup = 12;
			static byte repeatRead = 5;
			static string ATE0 = "ATE0";
			static string ATBAUD = "AT+IPR=";
			static string ATW = "AT&W";
			static string OK = "OK";
			static string OK_SYSHALT = "NORMAL POWER DOWN";
			static string IMEI = "AT+CGSN";
			static string FW = "AT+CGMR";
			static string REVISION = "Revision:";
			static string SYSHALT = "AT+CPOWD=1";
			/// <summary>
			/// The LoRa strings carry their own CR LF terminator, while the AT strings above have
			/// none.
			/// </summary>
			static string HWEUI = "sys get hweui\r\n";
			static string FW_LORA = "sys get ver\r\n";
			static string OK_LORA = "ok\r\n";
			static string OFF_LORA = "off\r\n";
			static string fRESET = "sys factoryRESET\r\n";
			static string bRESET = "mac reset 868\r\n";
			static string SAVE = "mac save\r\n";
			/// <summary>
			/// Sent only in LEV_TXD_LEV_RXD_38, right after MUX0 has been held in the Break
			/// position for 10 ms.
			/// </summary>
			static string CHANGE_BAUD = "U";
			static string RN = "RN2483";
			/// <summary>
			/// Unlike the other commands, this one is written raw with WriteBuf in IVST_LORA_3, so
			/// no reply is awaited; the number is the largest 32-bit unsigned value.
			/// </summary>
			static string SLEEP = "sys sleep 4294967295\r\n";
			static string JOIN = "mac join abp\r\n";
			static string ACCEPTED = "accepted";

			/// <summary>
			/// Measures DC voltage at J6 twice, first with MUX2 on _3V6_MOD and then on GND, and
			/// finishes by switching everything off through OdpojSignal.
			/// </summary>
			static void U_J6_OFF_ON()
			{
				string id = "U_J6_OFF_MIN";
				double ampl;

				BINNastav(0);
				ZNastav(3.6, 0);
				MUXNastav(MUX0.GND, MUX1._3V6_BAT, MUX2._3V6_MOD, MUX3.GND, MUX4.J18_3V6_DTA, MUX5.GND, MUX6.I_2m, MUX7.GND);
				DMUXNastav(0, 6, 6, 0, 0, 0, 5, 0);
				MNastav(MERVST.Napeti_stejnosm, 0);

				wait.ms(200);
				CekejNaInterval(id, out ampl, 3, 100, 5000, 300);
				// The single reading is stored under both the _MIN and the _MAX key.
				frm.Uloz_do_table(id, ampl.ToString(), 3);
				frm.Uloz_do_table("U_J6_OFF_MAX", ampl.ToString(), 3);

				id = "U_J6_ON_MIN";
				MUXNastav(MUX0.GND, MUX1._3V6_BAT, MUX2.GND, MUX3.GND, MUX4.J18_3V6_DTA, MUX5.GND, MUX6.I_2m, MUX7.GND);

				wait.ms(200);
				CekejNaInterval(id, out ampl, 3, 100, 5000, 300);
				frm.Uloz_do_table(id, ampl.ToString(), 3);
				frm.Uloz_do_table("U_J6_ON_MAX", ampl.ToString(), 3);
				OdpojSignal();
			}
			/// <summary>
			/// 2 + 2048 + 128 = 2178 sets bits 1, 7 and 11 of the binary outputs; the same value
			/// recurs in the next method and in IVST2. Both ports are set to 38400 Bd, and the
			/// board gets 2 s to start before the loopback test.
			/// </summary>
			static void TXD_MOD_TX_RX_MOD_SERV()
			{
				string id = "TXD_MOD->TX_RX_MOD_SERV";
				usbC0.SetBaud(38400);
				usbC1.SetBaud(38400);
				BINNastav(2 + 2048 + 128);
				MUXNastav(MUX0.Com_MOD_TX, MUX1._3V6_MOD, MUX2.GND, MUX3.GND, MUX4.GND, MUX5._3V6_SERV, MUX6.I_2m, MUX7._3V6_MODRun);
				DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
				ZNastav(3.6, 0);
				wait.ms(2000);
				frm.Uloz_do_table(id, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
			}
			/// <summary>
			/// Differs from the previous check by also routing MUX4 to Com_MOD_RX with DMUX0 = 1
			/// and DMUX4 = 3, and it waits only 1 s before testing.
			/// </summary>
			static void RXD_MOD_SERV_TX_RX_MOD_SERV()
			{
				string id = "RXD_MOD_SERV->TX_RX_MOD_SERV";
				usbC0.SetBaud(38400);
				usbC1.SetBaud(38400);
				BINNastav(2 + 2048 + 128);
				MUXNastav(MUX0.Com_MOD_TX, MUX1.GND, MUX2.GND, MUX3.GND, MUX4.Com_MOD_RX, MUX5._3V6_SERV, MUX6.I_2m, MUX7._3V6_MODRun);
				DMUXNastav(1, 0, 0, 0, 3, 3, 0, 0);
				ZNastav(3.6, 0);
				wait.ms(1000);
				frm.Uloz_do_table(id, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
			}
			/// <summary>
			/// A failed baud switch throws, which aborts the step before any row is stored. The
			/// 38400 switch runs after the 4800 one, and its candidate list starts with 4800.
			/// </summary>
			static void MODEM_RXTX()
			{
				string id = "MODEM_RXTX_4800";
				if(!PrepModemBd(4800, new uint[] { 38400, 4800, 115200 })) throw new Exception("Nepodařilo se přepnout modem na 4800Bd");
				MonitorPrint("\r\n==========\r\ntest komunikace 4800");

				bool b = ModemAnswer(usbC0, usbC1, ATE0, OK, repeatRead);
				frm.Uloz_do_table(id, b ? "OK" : "ERR");

				id = "MODEM_RXTX_38400";
				if(!PrepModemBd(38400, new uint[] { 4800, 38400, 115200 })) throw new Exception("Nepodařilo se přepnout modem na 38400Bd");
				MonitorPrint("\r\n==========\r\ntest komunikace 38400");

				b = ModemAnswer(usbC0, usbC1, ATE0, OK, repeatRead);
				frm.Uloz_do_table(id, b ? "OK" : "ERR");
			}
			/// <summary>
			/// Outputs are cleared with BINNastav(0) while routing, meter and a 3.3 V supply are
			/// set, and only then is 2178 applied. The sleep current is read after MUX7 moves from
			/// _3V6_MODRun to _3V6_MODSleep and 3 s pass.
			/// </summary>
			static void IVST2()
			{
				string id = "IVST_3.3_RUN_MIN";
				double ampl;

				BINNastav(0);
				MUXNastav(MUX0.Com_MOD_TX, MUX1._3V6_MOD, MUX2.GND, MUX3.GND, MUX4.GND, MUX5.GND, MUX6.I_2m, MUX7._3V6_MODRun);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				MNastav(MERVST.I, 0);
				ZNastav(3.3, 0);
				BINNastav(2 + 2048 + 128);

				CekejNaIntervalPrumerMin(id, out ampl, 3, 100, 15000, 300);
				frm.Uloz_do_table(id, ampl.ToString(), 3);
				frm.Uloz_do_table("IVST_3.3_RUN_MAX", ampl.ToString(), 3);

				id = "IVST_3.3_SLEEP_MIN";
				MUXNastav(MUX0.Com_MOD_TX, MUX1._3V6_MOD, MUX2.GND, MUX3.GND, MUX4.GND, MUX5.GND, MUX6.I_2m, MUX7._3V6_MODSleep);
				wait.s(3);
				CekejNaIntervalPrumerMin(id, out ampl, 3, 100, 15000, 300);
				frm.Uloz_do_table(id, ampl.ToString(), 3);
				frm.Uloz_do_table("IVST_3.3_SLEEP_MAX", ampl.ToString(), 3);
			}
			static void U_MP18()
			{
				string id = "U_MP18_MIN";
				double ampl;

				BINNastav(2);
				ZNastav(3.6, 0);
				MUXNastav(MUX0.GND, MUX1.MP19, MUX2.GND, MUX3.GND, MUX4.MP18, MUX5.GND, MUX6.I_2m, MUX7.GND);
				DMUXNastav(0, 1, 0, 0, 0, 0, 2, 0);
				MNastav(MERVST.Napeti_stejnosm, 0);

				wait.ms(200);
				CekejNaInterval(id, out ampl, 3, 100, 5000, 300);
				frm.Uloz_do_table(id, ampl.ToString(), 3);
				frm.Uloz_do_table("U_MP18_MAX", ampl.ToString(), 3);
			}
			/// <summary>
			/// MUX1 is first held on MP18 for 300 ms and then moved to MP19, as the Czech note
			/// explains. The J14 reading keeps that routing and only changes DMUX1 from 2 to 3.
			/// </summary>
			static void U_MP19_OFF_ON_J14()
			{
				string id = "U_MP19_OFF_MIN";
				double ampl;

				BINNastav(2);
				ZNastav(3.6, 0);
				MUXNastav(MUX0.GND, MUX1.MP18, MUX2.GND, MUX3.GND, MUX4.MP18, MUX5.GND, MUX6.I_2m, MUX7.GND);
				DMUXNastav(0, 2, 0, 0, 5, 0, 2, 0);
				MNastav(MERVST.Napeti_stejnosm, 0);

				wait.ms(300);
				// na 10.2 bitu obrazovky se objevi krátce pocatečni hodnota 12V (MP19 je udrzovan na 8V predchozim nastavenim),
				// pak s mensimi vykmity (zakmitem) uda hodnotu 0, poslednim nastavenim se objeví krátkodobe 3.6V a pak se opet automaticky udrzuje na 8V
				MUXNastav(MUX0.GND, MUX1.MP19, MUX2.GND, MUX3.GND, MUX4.MP18, MUX5.GND, MUX6.I_2m, MUX7.GND);

				CekejNaInterval(id, out ampl, 3, 100, 5000, 300);
				frm.Uloz_do_table(id, ampl.ToString(), 3);
				frm.Uloz_do_table("U_MP19_OFF_MAX", ampl.ToString(), 3);

				id = "U_MP19_ON_MIN";
				MUXNastav(MUX0.GND, MUX1.MP19, MUX2.GND, MUX3.GND, MUX4.MP19, MUX5.GND, MUX6.I_2m, MUX7.GND);

				wait.ms(200);
				CekejNaInterval(id, out ampl, 3, 100, 5000, 300);
				frm.Uloz_do_table(id, ampl.ToString(), 3);
				frm.Uloz_do_table("U_MP19_ON_MAX", ampl.ToString(), 3);

				id = "U_J14_MIN";
				DMUXNastav(0, 3, 0, 0, 5, 0, 2, 0);

				wait.ms(200);
				CekejNaInterval(id, out ampl, 3, 100, 5000, 300);
				frm.Uloz_do_table(id, ampl.ToString(), 3);
				frm.Uloz_do_table("U_J14_MAX", ampl.ToString(), 3);
			}
			/// <summary>
			/// The string error acts as a gate: each later write runs only while it is empty, so it
			/// keeps the text of the failing step. A missing configuration file throws before the
			/// board is powered.
			/// </summary>
			static void PROG_MODEM_LORA()
			{
				string id = "PROG_MODEM_LORA";

				string error = string.Empty;
				string ss;
				string appskey = string.Empty;
				string adr = string.Empty;
				string hweui = string.Empty;
				string nwkskey = string.Empty;
				string t = string.Empty;
				// Application.StartupPath has no trailing separator, so the PATH cell of the
				// current grid row has to begin with one.
				string cfa = System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
				if(!File.Exists(cfa)) throw new Exception("(!File.Exists(" + cfa + "))");
				
				Vyp_nap();
				BINNastav(2);
				MUXNastav(MUX0.Com_MOD_TX, MUX1._3V6_MOD, MUX2.GND, MUX3.GND, MUX4.MP19, MUX5.GND, MUX6.I_2m, MUX7.GND);
				DMUXNastav(2, 5, 0, 0, 5, 0, 2, 0);
				ZNastav(3.6, 0);
				usbC0.SetBaud(57600);
				wait.ms(300);

				MonitorPrint("\r\n==========\r\nčtení HWEUI");
				for(int i = 0; i < repeatWakeup; i++)
				{
					// The query is sent and the reply is read into t. A valid HWEUI is the last
					// received line with exactly 16 characters.
					ModemAnswer(usbC0, usbC0, HWEUI, "", ref t, 1, 1000);
					if(!string.IsNullOrEmpty(t))
					{
						hweui = MyArray.StringLine(t, -1).Trim();
						if(hweui.Length.Equals(16))
						{
							break;
						}
					}
					// Cleared after each rejected reply so that, if every attempt fails, hweui is
					// empty and the exception below fires.
					hweui = string.Empty;
				}
				if(string.IsNullOrEmpty(hweui)) throw new Exception("Nevyčten parametr HWEUI");
				// The address and both keys come from the database entry for this HWEUI and are
				// written later without any check of their content.
				GenDB.DB.GetParamHWEUI(hweui, out adr, out nwkskey, out appskey);

				MonitorPrint("\r\n==========\r\nzápis");
				// The factory reset counts as successful when the reply matches RN, the module
				// name, rather than "ok".
				if(!ModemAnswer(usbC0, usbC0, fRESET, RN, repeatWakeup)) error = "(zapis(" + fRESET.Trim() + "))";

				if(string.IsNullOrEmpty(error))
				{
					MonitorPrint("\r\n==========\r\nzápis");
					if(!ModemAnswer(usbC0, usbC0, bRESET, OK_LORA, repeatWakeup)) error = "(zapis(" + bRESET.Trim() + "))";
				}
				if(string.IsNullOrEmpty(error))
				{
					MonitorPrint("\r\n==========\r\nzápis ze souboru");

					// File.ReadAllLines strips the line endings, so the file lines reach
					// ModemAnswer without the CR LF that the constants carry.
					foreach(string line in File.ReadAllLines(cfa))
					{
						for(int i = 0; i < repeatWakeup; i++)
						{
							ModemAnswer(usbC0, usbC0, line, "", ref t, 1, 1000);
							t = MyArray.StringLine(t, -1).Trim();
							// "off" is accepted as well as "ok" for a file line. The error is set
							// only when every retry for a line fails.
							if(MyArray.CompareString(t, OK_LORA) || MyArray.CompareString(t, OFF_LORA))
							{
								break;
							}
							// The error is set only on the last retry for a line, and the loop
							// goes on with the remaining lines. A later failing line therefore
							// overwrites the text.
							if(i == repeatWakeup - 1) error = "(zápis ze souboru " + line + " na 57600Bd)";
						}
					}
				}
				t = string.Empty;
				if(string.IsNullOrEmpty(error))
				{
					ss = "mac set devaddr " + adr + "\r\n";
					MonitorPrint("\r\n==========\r\nzápis");
					if(!ModemAnswer(usbC0, usbC0, ss, OK_LORA, repeatWakeup)) error = "(zapis(" + ss.Trim() + " ))";
				}
				if(string.IsNullOrEmpty(error))
				{
					ss = "mac set nwkskey " + nwkskey + "\r\n";
					MonitorPrint("\r\n==========\r\nzápis");
					if(!ModemAnswer(usbC0, usbC0, ss, OK_LORA, repeatWakeup)) error = "(zapis(" + ss.Trim() + " ))";
				}
				if(string.IsNullOrEmpty(error))
				{
					ss = "mac set appskey " + appskey + "\r\n";
					MonitorPrint("\r\n==========\r\nzápis");
					if(!ModemAnswer(usbC0, usbC0, ss, OK_LORA, repeatWakeup)) error = "(zapis(" + ss.Trim() + " ))";
				}

				// save to eeprom
				if(string.IsNullOrEmpty(error))
				{
					MonitorPrint("\r\n==========\r\nzápis");
					if(!ModemAnswer(usbC0, usbC0, SAVE, OK_LORA, repeatWakeup)) error = "(zapis(" + SAVE.Trim() + " ))";
				}
				// reboot modem
				Vyp_nap();
				// The power cycle runs even after an error, so the board is always left powered at
				// 3.6 V. The 300 ms wait lets the module restart before the join.
				ZNastav(3.6, 0);
				wait.ms(300);

				if(string.IsNullOrEmpty(error))
				{
					MonitorPrint("\r\n==========\r\nzápis");
					if(!ModemAnswer(usbC0, usbC0, JOIN, ACCEPTED, repeatWakeup)) error = "(zapis(" + JOIN.Trim() + " ))";
				}
				// A failure yields "ERR" plus the bracketed step text, for example "ERR(zapis(mac
				// save ))".
				frm.Uloz_do_table(id, string.IsNullOrEmpty(error) ? "OK" : "ERR" + error);
			}
			/// <summary>
			/// Reads the 16-character HWEUI, power-cycling the board after each failed attempt. The
			/// first valid value is stored in GenDB against frm.id_vyr_c_input. After five failures
			/// the row gets an empty string.
			/// </summary>
			static void Hweui()
			{
				string id = "HWEUI";
				string hweui = string.Empty;
				string t = string.Empty;
				
				Vyp_nap();
				BINNastav(2);
				MUXNastav(MUX0.Com_MOD_TX, MUX1._3V6_MOD, MUX2.GND, MUX3.GND, MUX4.MP19, MUX5.GND, MUX6.I_2m, MUX7.GND);
				DMUXNastav(2, 5, 0, 0, 5, 0, 2, 0);
				ZNastav(3.6, 0);
				usbC0.SetBaud(57600);
				wait.ms(300);

				MonitorPrint("\r\n==========\r\nčtení HWEUI");
				for(int i = 0; i < repeatRead; i++)
				{
					ModemAnswer(usbC0, usbC0, HWEUI, "", ref t, 1, 1000);
					hweui = MyArray.StringLine(t, -1).Trim();
					if(hweui.Length.Equals(16))
					{
						GenDB.DB.InsertUpdateHWEUI(hweui, frm.id_vyr_c_input);
						break;
					}
					hweui = string.Empty;
					Vyp_nap();
					ZNastav(3.6, 0);
					wait.ms(300);
				}
				frm.Uloz_do_table(id, hweui);
			}
			/// <summary>
			/// A valid reply line is exactly 33 characters long, and only its first 12 are kept.
			/// For example, a 33-character line yields its leading 12 characters as the version.
			/// </summary>
			static void VER_SW_MODEM_LORA()
			{
				string id = "VER_SW_MODEM_LORA";
				string version = string.Empty;
				string t = string.Empty;

				BINNastav(2);
				MUXNastav(MUX0.Com_MOD_TX, MUX1._3V6_MOD, MUX2.GND, MUX3.GND, MUX4.MP19, MUX5.GND, MUX6.I_2m, MUX7.GND);
				DMUXNastav(2, 5, 0, 0, 5, 0, 2, 0);
				ZNastav(3.6, 0);
				usbC0.SetBaud(57600);
				wait.ms(300);

				MonitorPrint("\r\n==========\r\ntest komunikace 57600");
				for(int i = 0; i < repeatRead; i++)
				{
					ModemAnswer(usbC0, usbC0, FW_LORA, "", ref t, 1, 1000);
					version = MyArray.StringLine(t, -1).Trim();
					if(version.Length.Equals(33))
					{
						version = version.Substring(0, 12);
						break;
					}
					version = string.Empty;
					Vyp_nap();
					ZNastav(3.6, 0);
					wait.ms(300);
				}
				frm.Uloz_do_table(id, !string.IsNullOrEmpty(version) ? version : "ERR(čtení VER FW na 38400Bd)");
			}
			/// <summary>
			/// Sends and receives on usbC0 while MUX6 carries Com_MOD_RX, using DMUX indices 3, 4
			/// and 6.
			/// </summary>
			static void RX_MOD_TX_RX_MOD()
			{
				string id = "RX_MOD->TX_RX_MOD";

				usbC0.SetBaud(57600);

				BINNastav(2);
				MUXNastav(MUX0.Com_MOD_TX, MUX1._3V6_MOD, MUX2.GND, MUX3.GND, MUX4.MP19, MUX5.GND, MUX6.Com_MOD_RX, MUX7.GND);
				DMUXNastav(3, 4, 0, 0, 5, 0, 6, 0);
				ZNastav(3.6, 0);
				wait.ms(300);

				frm.Uloz_do_table(id, TestKomunikace(usbC0, usbC0, 50) ? "OK" : "ERR");
			}
			/// <summary>
			/// Makes up to five loopback attempts on usbC0 and power-cycles between them.
			/// frm.DotazStopTest is called at the start of each attempt.
			/// </summary>
			static void LEV_TXD_TX_RX_MOD()
			{
				string id = "LEV_TXD->TX_RX_MOD";
				string error = "ERR";
				BINNastav(2);
				MUXNastav(MUX0.Com_MOD_TX, MUX1._3V6_MOD, MUX2.GND, MUX3.GND, MUX4.MP19, MUX5.GND, MUX6.I_2m, MUX7.GND);
				DMUXNastav(2, 4, 0, 0, 5, 0, 2, 0);
				ZNastav(3.6, 0);

				usbC1.SetBaud(57600);
				wait.ms(300);

				for(int i = 0; i < 5; i++)
				{
					frm.DotazStopTest();
					if(TestKomunikace(usbC0, usbC0, 50))
					{
						error = "OK";
						break;
					}
					Vyp_nap();
					ZNastav(3.6, 0);
					wait.ms(300);
				}
				frm.Uloz_do_table(id, error);
			}
			/// <summary>
			/// The expected answer is the sent HWEUI command itself. On a match, the second-to-last
			/// line of the reply is taken, and the row says OK only if that line is non-empty.
			/// </summary>
			static void LEV_TXD_TX_RX_MOD_LORA()
			{
				string id = "LEV_TXD->TX_RX_MOD_LORA";

				string res = string.Empty;
				string r = string.Empty;
				Vyp_nap();

				BINNastav(2);
				MUXNastav(MUX0.Com_MOD_TX, MUX1._3V6_MOD, MUX2.GND, MUX3.GND, MUX4.MP19, MUX5.GND, MUX6.I_2m, MUX7.GND);
				DMUXNastav(2, 4, 0, 0, 5, 0, 2, 0);
				ZNastav(3.6, 0);
				usbC0.SetBaud(57600);
				wait.ms(300);

				MonitorPrint("\r\n==========\r\ntest komunikace 57600");

				for(int i = 0; i < repeatRead; i++)
				{
					if(ModemAnswer(usbC0, usbC0, HWEUI, HWEUI, ref r, 1, 1000))
					{
						res = MyArray.StringLine(r, -2).Trim();
						break;
					}
					Vyp_nap();
					ZNastav(3.6, 0);
					wait.ms(300);
				}
				frm.Uloz_do_table(id, string.IsNullOrEmpty(res) ? "ERR" : "OK");
			}
			/// <summary>
			/// Repeats the HWEUI read of Hweui with DMUX1 = 5, but records only OK or ERR and
			/// writes nothing to the database.
			/// </summary>
			static void LEV_TXD_LEV_RXD()
			{
				string id = "LEV_TXD->LEV_RXD";
				string r = string.Empty;
				string hw_eui = string.Empty;

				BINNastav(2);
				MUXNastav(MUX0.Com_MOD_TX, MUX1._3V6_MOD, MUX2.GND, MUX3.GND, MUX4.MP19, MUX5.GND, MUX6.I_2m, MUX7.GND);
				DMUXNastav(2, 5, 0, 0, 5, 0, 2, 0);
				ZNastav(3.6, 0);

				usbC0.SetBaud(57600);
				wait.ms(300);
				MonitorPrint("\r\n==========\r\ntest komunikace 57600");
				for(int i = 0; i < repeatRead; i++)
				{
					ModemAnswer(usbC0, usbC0, HWEUI, "", ref r, 1, 1000);
					hw_eui = MyArray.StringLine(r, -1).Trim();
					if(hw_eui.Length.Equals(16))
					{
						break;
					}
					hw_eui = string.Empty;
					Vyp_nap();
					ZNastav(3.6, 0);
					wait.ms(300);
				}
				frm.Uloz_do_table(id, string.IsNullOrEmpty(hw_eui) ? "ERR" : "OK");
			}
			/// <summary>
			/// MUX0 is not routed before the loop. Each attempt pulses MUX0 to Break for 10 ms,
			/// restores Com_MOD_TX, sends "U" and then the HWEUI query. It takes the second-to-last
			/// line, not the last line as at 57600 Bd.
			/// </summary>
			static void LEV_TXD_LEV_RXD_38()
			{
				string id = "LEV_TXD->LEV_RXD_38";
				string r = string.Empty;
				string hw_eui = string.Empty;

				BINNastav(2);
				DMUXNastav(2, 5, 0, 0, 5, 0, 2, 0);
				ZNastav(3.6, 0);
				usbC0.SetBaud(38400);
				wait.ms(300);
				MonitorPrint("\r\n==========\r\ntest komunikace 38400");
				for(int i = 0; i < repeatRead; i++)
				{
					MUXNastav(MUX0.Break, MUX1._3V6_MOD, MUX2.GND, MUX3.GND, MUX4.MP19, MUX5.GND, MUX6.I_2m, MUX7.GND);
					wait.ms(10);
					MUXNastav(MUX0.Com_MOD_TX, MUX1._3V6_MOD, MUX2.GND, MUX3.GND, MUX4.MP19, MUX5.GND, MUX6.I_2m, MUX7.GND);
					wait.ms(100);
					ModemAnswer(usbC0, usbC0, CHANGE_BAUD, "", ref r, 1, 1000);
					ModemAnswer(usbC0, usbC0, HWEUI, "", ref r, 1, 1000);
					hw_eui = MyArray.StringLine(r, -2).Trim();
					if(hw_eui.Length.Equals(16))
					{
						break;
					}
					hw_eui = string.Empty;
					Vyp_nap();
					ZNastav(3.6, 0);
					wait.ms(300);
				}
				frm.Uloz_do_table(id, string.IsNullOrEmpty(hw_eui) ? "ERR" : "OK");
			}
			/// <summary>
			/// Runs at a 3 V supply. The run current is averaged first, then the sleep command is
			/// written, and the current is logged before the sleep value is averaged with a longer
			/// 30000 limit.
			/// </summary>
			static void IVST_LORA_3()
			{
				string id = "IVST_LORA_3_RUN_MIN";
				byte[] rqSLEEP = Encoding.ASCII.GetBytes(SLEEP);
				double ampl;

				BINNastav(0);
				MUXNastav(MUX0.Com_MOD_TX, MUX1.GND, MUX2.GND, MUX3.GND, MUX4.MP19, MUX5.GND, MUX6.I_2m, MUX7.GND);
				DMUXNastav(2, 5, 0, 0, 5, 0, 2, 0);
				MNastav(MERVST.I, 0);
				ZNastav(3, 0);
				BINNastav(2);
				usbC0.SetBaud(57600);

				CekejNaIntervalPrumerMin(id, out ampl, 3, 100, 3000, 300);
				frm.Uloz_do_table(id, ampl.ToString(), 3);
				frm.Uloz_do_table("IVST_LORA_3_RUN_MAX", ampl.ToString(), 3);

				id = "IVST_LORA_3_SLEEP_MIN";
				wait.ms(1000);
				MonitorPrint("\r\n==========\r\nzápis\r\n" + Encoding.ASCII.GetString(rqSLEEP).Trim());
				usbC0.WriteBuf(rqSLEEP, rqSLEEP.Length);

				// 50 readings spaced 200 ms apart log at least 10 s of current through
				// ZapisNamereno, which records the fall into sleep.
				for(int i = 0; i < 50; i++)
				{
					frm.DotazStopTest();
					MCti(out ampl);
					ZapisNamereno(id, ampl, 3);
					wait.ms(200);
				}

				CekejNaIntervalPrumerMin(id, out ampl, 3, 100, 30000, 300);
				frm.Uloz_do_table(id, ampl.ToString(), 3);
				frm.Uloz_do_table("IVST_LORA_3_SLEEP_MAX", ampl.ToString(), 3);
			}

			/// <summary>
			/// Zeros the outputs and supply and grounds every multiplexer except MUX6, which stays
			/// on I_2m. The 200 ms wait at the end lets the board discharge before the next step.
			/// </summary>
			static void OdpojSignal()
			{
				BINNastav(0);
				ZNastav(0, 0);
				MUXNastav(MUX0.GND, MUX1.GND, MUX2.GND, MUX3.GND, MUX4.GND, MUX5.GND, MUX6.I_2m, MUX7.GND);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
				wait.ms(200);
			}
		}
	}
}
