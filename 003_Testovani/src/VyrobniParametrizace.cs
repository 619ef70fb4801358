/*
 * Production parametrization helpers for a test station: they find the order number and the INI,
 * parameter, SIM and meter-info file paths for the current operation, detect the serial port,
 * protocol and baud rate the device answers on, and open the logged driver connection. They also
 * edit the shared result table and run the single test steps, each of which sends a device command
 * and records the outcome. The methods share static state from the rest of the class: rd, driver,
 * channelHIE, portInfo, table, parametr, id_zakazka, nazev_pristroje, souborDT and the parameter
 * trees. InitSerial has to run before any step that talks to the device. id_zakazka and
 * nazev_pristroje have to be set before the path builders run.
 */
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Drivers.PelmelioII.ReadData;

using System;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Collections;
using System.Collections.Generic;
using System.Management;

using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Devices;
using Telves.Comms.Driver.Channels;
using Telves.Comms.Core.Drivers;
using Telves.Comms.Core.Enums;
using Telves.Comms.Driver.Communication;
using Telves.Comms.Core.Communication;
using KeyManager;

using static System.Math;
using PASSWORDID = Telves.Comms.Core.DataFabric.Password_ID;

namespace Testovani
{
	internal static partial class Testy
	{
		public static partial class VyrobniParametrizace
		{
			/// <summary>
			/// Returns the OEM whose name equals the type string, skipping NEZNAMY. A name with no
			/// match falls back to PELMELIO.
			/// </summary>
			static OEM_Version GetOEM_Version(string TYP_string)
			{
				foreach (var pair in PELMELIO.Pelmelio.nazvyOEM_pristroj)
				{
					if (pair.Key == OEM_Version.NEZNAMY) continue;
					// If several entries share the same name, the first one in the dictionary's
					// enumeration order is returned.
					if (pair.Value == TYP_string) return pair.Key;
				}
				return OEM_Version.PELMELIO;
			}

			static void RemoveError(TYPEERRORCOMMUNICATION hidenError)
			{
				// Only a NackException whose code equals the given code is cleared; any other
				// error stays in rd, so a step that calls this afterwards reports OK for that one
				// code and the real message for everything else.
				if (rd.error is global::Telves.Comms.Core.Communication.NackException ex && ex?.Code == hidenError)
					rd.error = null;
			}

			static bool Vyplnene(string value)
			{
				// The placeholder "..." counts as unfilled, the same as null or an empty string.
				if (string.IsNullOrEmpty(value) || value == "...")
					return false;
				return true;
			}

			static bool JeTrue(IniReader reader, string value)
			{
				// Checks that the key exists in the PrikazyStart section before reading it, so a
				// missing key reads as false.
				return reader.Existkey("PrikazyStart", value) && reader.GetBool("PrikazyStart", value);
			}

			static string NajdiZakazku(string VyrC)
			{
				string VyrobPrikaz = "";
                VyrobPrikaz = GenDB.DB.Get_Zakazka_By_VyrC(VyrC);

                // Replaces backslash, dot, slash, colon, hyphen, comma, semicolon, parentheses and
                // space with underscores so the order number can be used in file names; for
                // example "12/34-5 (A)" becomes "12_34_5__A_".
                VyrobPrikaz = Regex.Replace(VyrobPrikaz, @"[\\\./:\-,;() ]", "_");
				return VyrobPrikaz;
			}

			static string NajdiTypPristroje(string VyrC)
			{
				return GenDB.DB.Get_TypPristroje_By_VyrC(VyrC);
			}

			static string NajdiIniSoubor()
			{
				// Default path, used for any operation id not handled below; the ids are distinct,
				// so at most one override applies.
				string soubor = Application.StartupPath + Testy.GetPath("INI_PARAM");

				if (Testy.frm.id_operace_input == 82)
				{
					soubor = @"\\192.168.1.230\Vyroba_PARAMETRY_INI\INI_Soubory\Vyrobni\" + id_zakazka + ".ini";
				}
				if (Testy.frm.id_operace_input == 83)
				{
					soubor = @"\\192.168.1.230\Vyroba_PARAMETRY_INI\INI_Soubory\Vyrobni2\" + id_zakazka + "_2.ini";
				}
				if (Testy.frm.id_operace_input == 46)
				{
					soubor = @"\\192.168.1.230\Vyroba_PARAMETRY_INI\INI_Soubory\Vyrobni2a\" + id_zakazka + "_2a.ini";
				}

				if (Testy.frm.id_operace_input == 84)
				{
					soubor = @"\\192.168.1.230\Vyroba_PARAMETRY_INI\INI_Soubory\Finalni\" + id_zakazka + "_fin.ini";
				}

				if (Testy.frm.id_operace_input == 87)
				{
					soubor = Application.StartupPath + "\\ReadDoSQL.ini";
				}

				// When the table has an ID_ZAKAZKA row, the order number is stored as its value
				// and the chosen INI path as its path.
				if (IsExist("ID_ZAKAZKA"))
				{
					Testy.frm.Uloz_do_table("ID_ZAKAZKA", id_zakazka);
					Testy.frm.UlozPath("ID_ZAKAZKA", soubor);
				}
				return soubor;
			}

			/// <summary>
			/// Builds a path only when the caller passes an empty string; a path supplied by the
			/// caller is returned unchanged.
			/// </summary>
			static string NajdiSIMSubor(string soubor)
			{
				if (soubor == "")
				{
					// Operation 82 has no SIM file and keeps the empty string, as does any id not
					// listed here; 83 and 84 build the same path.
					if (Testy.frm.id_operace_input == 82)
					{
						soubor = "";
					}

					if (Testy.frm.id_operace_input == 83)
					{
						// The folder is the first six characters of id_zakazka, so id_zakazka must
						// be at least six characters long; for example "123456_01" gives the
						// folder "123456".
						soubor = @"\\fileserver.example\Vyroba_PARAMETRY_INI\Nove vyrobky\" + nazev_pristroje + @"\Finální SIM\" + id_zakazka.Substring(0, 6) + @"\Zakazka_fin.csv";
					}

					if (Testy.frm.id_operace_input == 84)
					{
						soubor = @"\\fileserver.example\Vyroba_PARAMETRY_INI\Nove vyrobky\" + nazev_pristroje + @"\Finální SIM\" + id_zakazka.Substring(0, 6) + @"\Zakazka_fin.csv";
					}
				}
				return soubor;
			}

			static string NajdiInfoPlynomeru(string soubor)
			{
				// Same pattern as NajdiSIMSubor, except that the file is named after the serial
				// number typed into txtVyrC.
				if (soubor == "")
				{
					if (Testy.frm.id_operace_input == 82)
					{
						soubor = "";
					}

					if (Testy.frm.id_operace_input == 83)
					{
						soubor = @"\\192.168.1.230\Vyroba_PARAMETRY_INI\Nove vyrobky\" + nazev_pristroje + @"\Finální informace plynomeru\" + id_zakazka.Substring(0, 6) + @"\" + Testy.frm.txtVyrC.Text + ".txt";
					}

					if (Testy.frm.id_operace_input == 84)
					{
						soubor = @"\\192.168.1.230\Vyroba_PARAMETRY_INI\Nove vyrobky\" + nazev_pristroje + @"\Finální informace plynomeru\" + id_zakazka.Substring(0, 6) + @"\" + Testy.frm.txtVyrC.Text + ".txt";
					}
				}
				return soubor;
			}

			static string NajdiParametry(string soubor)
			{
				// Each operation id has its own folder and file suffix: ".par" for 82, "_2.par"
				// for 83, "_2a.par" for 46 and "_fin.par" for 84.
				if (soubor == "")
				{
					if (Testy.frm.id_operace_input == 82)
					{
						soubor = @"\\192.168.1.230\Vyroba_PARAMETRY_INI\Nove vyrobky\" + nazev_pristroje + @"\Výrobní parametry\" + id_zakazka.Substring(0, 6) + @"\" + id_zakazka + ".par";
					}

					if (Testy.frm.id_operace_input == 83)
					{
						soubor = @"\\192.168.1.230\Vyroba_PARAMETRY_INI\Nove vyrobky\" + nazev_pristroje + @"\Výrobní parametry2\" + id_zakazka.Substring(0, 6) + @"\" + id_zakazka + "_2.par";
					}

					if (Testy.frm.id_operace_input == 46)
					{
						soubor = @"\\192.168.1.230\Vyroba_PARAMETRY_INI\Nove vyrobky\" + nazev_pristroje + @"\Výrobní parametry2a\" + id_zakazka.Substring(0, 6) + @"\" + id_zakazka + "_2a.par";
					}

					if (Testy.frm.id_operace_input == 84)
					{
						soubor = @"\\192.168.1.230\Vyroba_PARAMETRY_INI\Nove vyrobky\" + nazev_pristroje + @"\Finální parametry\" + id_zakazka.Substring(0, 6) + @"\" + id_zakazka + "_fin.par";
					}
				}
				return soubor;
			}

			static byte[] GetPasswordKeyArray(ContentDT content)
			{
				// Both the key set and the password set are flattened to arrays, and
				// ContentDTExchange packs them into the single byte block that VYCTI_HESLA_KLICE
				// writes as the attribute packet.
				byte[][] keys = content.keys.SerializeArray();
				string[] passwords = content.passwords.SerializeArray();
				KeyManager.ContentDTExchange exchange = new KeyManager.ContentDTExchange();
				return exchange.Serialize(ref keys, ref passwords);
			}

			public static List<string> GetBluetoothSerialPorts()
			{
				var bluetoothSerialPorts = new List<string>();

				// Lists serial ports through WMI; a port counts as Bluetooth when its PNP device
				// id contains "BTHENUM", and its DeviceID such as "COM5" is returned so it can be
				// matched against SerialPort names.
				using (var searcher = new ManagementObjectSearcher(
					  "SELECT DeviceID, PNPDeviceID FROM Win32_SerialPort"))
				{
					foreach (ManagementObject port in searcher.Get())
					{
						if (port["PNPDeviceID"] != null && port["PNPDeviceID"].ToString().Contains("BTHENUM"))
						{
							bluetoothSerialPorts.Add(port["DeviceID"].ToString());
						}
					}
				}

				return bluetoothSerialPorts;
			}

			public static void BluetoothBaudrate(int BaudRate)
			{
				// Up to three attempts; any exception is swallowed and the loop retries, and after
				// the third failure the method returns without reporting anything.
				for (int j = 0; j < 3; j++)
				{
					try
					{
						// Uses the interface of the driver that is current at the moment of the
						// call, so the driver must already exist; AutoConnect creates it just
						// before calling this.
						var drv = driver.deviceCommandExecutor.communicationCommandExecutor.CommunicationInterface as SerialCommunicationInterface;
						string cmd = "BaudOp," + BaudRate + ",N,8,1";
						MonitorPrint($"\r\nBluetooth:{cmd}");
						driver.Connect();
						drv.WriteLine(cmd);
						string values = drv.ReadLine();
						MonitorPrint($"\r\n{values}");
						return;
					}
					catch { }
				}
			}

			/// <summary>
			/// Probes every protocol and baud-rate pair in list order, and for each pair every
			/// port, until a short diagnostic read returns no error; the first pair that answers is
			/// returned together with the port it was found on.
			/// </summary>
			public static PortInfo AutoConnect()
			{
				IEnumerable<string> ports = SerialPort.GetPortNames();
				var Bluetooth = GetBluetoothSerialPorts();
				List<PortInfo> protocols = new List<PortInfo>
				{
					new PortInfo{ Protocol = PROTOCOLS.PRIMARY, BaudRate = 38400},
					new PortInfo{ Protocol = PROTOCOLS.PRIMARY, BaudRate = 115200},
					new PortInfo{ Protocol = PROTOCOLS.PRIMARY, BaudRate = 9600},
					new PortInfo{ Protocol = PROTOCOLS.PRIMARY, BaudRate = 19200},
					new PortInfo{ Protocol = PROTOCOLS.BIDIRECTIONAL, BaudRate = 38400},
					new PortInfo{ Protocol = PROTOCOLS.BIDIRECTIONAL, BaudRate = 9600},
					new PortInfo{ Protocol = PROTOCOLS.BIDIRECTIONAL, BaudRate = 19200},
					new PortInfo{ Protocol = PROTOCOLS.BIDIRECTIONAL, BaudRate = 115200},
					new PortInfo{ Protocol = PROTOCOLS.SERIAL, BaudRate = 38400}
				};

				// A non-zero baud rate means a previous connection is known, so that pair is tried
				// first.
				if (portInfo.BaudRate != 0)
				{
					protocols.Insert(0, portInfo);
					// Moves the known port to the end of the list; because the ports are walked in
					// reverse, it is tried first. For example, COM1, COM3, COM5 with known COM3
					// becomes COM1, COM5, COM3, and the probe order is COM3, COM5, COM1.
					ports = ports.Where(p => p != portInfo.PortName).Concat(new[] { portInfo.PortName }).ToArray();
				}

				foreach (PortInfo comm in protocols)
				{
					// Device
					var device = new PelmelioIIDevice
					{
						Address = PARAM.DefaultAdresaProtokolu(comm.Protocol),
						ProtocolType = comm.Protocol,
						MaxReadingErrorsCountInLine = 0,
						MaxDataLength = 512,
						souborDT = new ContentDT
						{
							destinationDT = Application.StartupPath,
							typeNameDT = TYPE_NAME_DT.PIECEDT
						}
					};
					// Channel
					foreach (string port in ports.Reverse())
					{
						// Writes the port into the list entry itself, so the returned object
						// carries the port that answered.
						comm.PortName = port;
						var parametr = new SerialChannelParams()
						{
							PortName = comm.PortName,
							BaudRate = comm.BaudRate,
							ReadTimeout = 500,
							WriteTimeout = 500
						};
						try
						{
							MonitorPrint($"\r\nSkusam: {port}, {comm.BaudRate}, {comm.Protocol}");
							channelHIE = new CommunicationChannelFactory().Create(parametr, null);
							driver = (PelmelioIIDriver)new DeviceDriverFactory().Create(device, channelHIE, null, new PARAM.UserRequest(UserReq));
							// A Bluetooth module is told the baud rate under test before the
							// channel is opened.
							if (Bluetooth.Contains(port)) BluetoothBaudrate(comm.BaudRate);
							channelHIE.Connect();
							try
							{
								rd = VanillaExecuteAsync(COMMAND.DIAGNOSTIC_SHORT, SUB_COMMAND.READ, null);
							}
							finally
							{
								// The channel is closed after every probe, whether it succeeds or
								// not, so InitSerial can open the port afresh.
								channelHIE.Disconnect();
							}
							// Only NackException is caught below; any other exception ends the
							// scan and leaves AutoConnect.
							if (rd.error == null)
							{
								wait.ms(300);
								return comm;
							}							
						}
						catch (NackException ex) { MonitorPrint($"\r\n{ex.Message}"); }
					}
				}
				// When nothing answers, the previous portInfo is returned unchanged.
				return portInfo;
			}

			public static void InitSerial()
			{
				// Creates the crypt keys only when no key info is loaded yet.
				if (AHoHASP.HASP.HaspInfo == null) new ClassCryptKeys();
				// An existing driver is reused, so repeated calls neither probe the ports again
				// nor reconnect.
				if (driver != null) return;

				portInfo = AutoConnect();

				// Device
				var device = new PelmelioIIDevice
				{
					AutoConnect = true,
					Address = PARAM.DefaultAdresaProtokolu(portInfo.Protocol),
					Port = 0,
					ProtocolType = portInfo.Protocol,
					MaxReadingErrorsCountInLine = 3,
					MaxDataLength = 512,
					ID_KEY = KeyManager.EnumKey.STANDARDNI,
					Kryptuj = false,
					ProgramOEM = OEM_Version.PELMELIO,
					smartRead = true,
					souborDT = souborDT ?? new ContentDT { destinationDT = Application.StartupPath, typeNameDT = TYPE_NAME_DT.DELTA },
					SourceUserPasswordsKeys = EnumSourcePasswordsKeys.FW_HIE_FILE,
					SourceFactoryPasswordsKeys = EnumSourcePasswordsKeys.FW_HIE_FILE,
					UserAccesToSourcePasswordsKeys = "",
					FactoryAccesToSourcePasswordsKeys = "",

				};

				// Log-File
				var log = new MonitorLog(monitor);
				// Unlike the probes in AutoConnect, this connection has a log file, five-second
				// timeouts and tolerates three reading errors in a row.
				log.SetLogFile(TestCfg.TmpDir + "VyrobniNastaveni.log");
				// Channel
				var parametr = new SerialChannelParams()
				{
					PortName = portInfo.PortName,
					BaudRate = portInfo.BaudRate,
					ReadTimeout = 5000,
					WriteTimeout = 5000
				};
				channelHIE = new CommunicationChannelFactory().Create(parametr, log);
				channelHIE.Connect();
				driver = (PelmelioIIDriver)new DeviceDriverFactory().Create(device, channelHIE, log, new PARAM.UserRequest(UserReq));
			}

			public static void AppendRow(string parametr, string popis, string hodnota = "OK", string path = "", string podminka = "=")
			{
				DataRow newRow = table.NewRow();

				// "BIN" is the default type; a value of "OK" makes it "OK/ERR", and a parameter
				// named "Exception" overrides both.
				string DataType = "BIN";
				if (hodnota == "OK") DataType = "OK/ERR";
				if (parametr == "Exception") DataType = "Exception";
				if (In(parametr, "VerzeFW", "VerzeFW1", "VerzeFW2", "CRC_FW", "CRC_FW1", "CRC_FW2")) // Priznak pro porovnani podretezce
					podminka = "in";

				// Copies the parameter id from the first row, so the table must already contain at
				// least one row.
				newRow["ID_PARAMETR_POR_CISLO"] = table.Rows[0]["ID_PARAMETR_POR_CISLO"];
				newRow["STAV"] = false;
				newRow["TEST"] = false;
				newRow["TESTUJ"] = true;
				// The new row's order number is the row count before it is added; with five rows
				// present, it gets 5.
				newRow["POR_CISLO"] = table.Rows.Count;
				newRow["VELICINA"] = DataType;
				newRow["POPIS"] = popis;
				newRow["PARAMETR"] = parametr;
				newRow["NAMERENO"] = "";
				newRow["PODMINKA"] = podminka;
				newRow["HODNOTA"] = hodnota;
				newRow["JEDNOTKA"] = "";
				newRow["PATH"] = path;
				table.Rows.Add(newRow);
			}

			public static void AppendRowUnique(string parametr, string popis, string hodnota = "OK", string path = "", string podminka = "=")
			{
				if (!IsExist(parametr))
					AppendRow(parametr, popis, hodnota, path, podminka);
			}

			public static void RemoveRow(string parametr)
			{
				// Walks backwards so that RemoveAt does not shift the rows still to be checked;
				// every row with that name is removed, duplicates included.
				for (int i = table.Rows.Count - 1; i >= 0; i--)
				{
					if (table.Rows[i]["PARAMETR"].ToString() == parametr)
						table.Rows.RemoveAt(i);
				}
			}

			public static void VYCTI_HESLA_KLICE()
			{
				// Reads the table object that describes where the password and key tables lie in
				// device memory.
				var klavesnice = VanillaExecuteAsync((COMMAND)OPERACE_DEGRADACE, SUB_COMMAND.READ, null);
				var algoritmy = klavesnice.dataObject as TabulkyKompresibility;
				// Devices that support ELCOR3 hold a full password table, which is read by address
				// and length and checked by CRC. Other devices get a new password set whose only
				// filled entry is the first password, read by a separate command and marked as
				// CRC-valid.
				if (((PARAM.OBJEKTDATA)paramKonst).Umi_ELCOR3)
				{
					var reqKlice = algoritmy.GetAddressAndLength(TabulkyKompresibility.eTABULKY.ALGORITMY);
					var VstupKlice = VanillaExecuteAsync(COMMAND.READ, SUB_COMMAND.READ, reqKlice);
					algoritmy.DeserializeTab(TabulkyKompresibility.eTABULKY.ALGORITMY, new MemoryStream((byte[])VstupKlice.dataObject), null);
					if (!algoritmy.ehesloConfig.IsOK_CRC) throw new Exception("Chybný CRC (hesla)");
				}
				else
				{
					algoritmy.ehesloConfig = new PasswordsFabric();
					algoritmy.ehesloConfig.Password[0] = (PASSWORDID)VanillaExecuteAsync((COMMAND)OPERACE_PARAMETRIZACE2a, SUB_COMMAND.READ, null).dataObject;
					algoritmy.ehesloConfig.IsOK_CRC = true;
				}

				var req = algoritmy.GetAddressAndLength(TabulkyKompresibility.eTABULKY.KLICE);
				var Vstup = VanillaExecuteAsync(COMMAND.READ, SUB_COMMAND.READ, req);
				algoritmy.DeserializeTab(TabulkyKompresibility.eTABULKY.KLICE, new MemoryStream((byte[])Vstup.dataObject), null);
				// A CRC mismatch in either table throws, which stops the step before souborDT is
				// touched.
				if (!algoritmy.ekeyCrypt.IsOK_CRC) throw new Exception("Chybný CRC (klíče)");

				// souborDT must already be set here; the passwords and keys are stored in it,
				// packed into the attribute block and parsed as an external DT.
				souborDT.passwords = algoritmy.ehesloConfig;
				souborDT.keys = algoritmy.ekeyCrypt;
				souborDT.zapisBlok(PacketGroup.ATTRIBUTE, GetPasswordKeyArray(souborDT));
				souborDT.Parse(DT_Type.EXTERNAL_DT);
			}

			public static void UZIVATEL_VYRC()
			{
				PARAM.TreeStructure tree = param;
				// When no value has been recorded for NAHRAT_PARAM, the tree is loaded from that
				// row's file instead of the current one; it is given the current constants and its
				// analog values are merged from the current tree.
				if (string.IsNullOrEmpty(Namereno("NAHRAT_PARAM")))
				{
					tree = new PARAM.TreeStructure(GetPath("NAHRAT_PARAM"));
					tree.ConstParam = param.ConstParam;
					MergeAnalog(tree, param);
				}
				paramForm = new FormParametrizace1(tree, id_zakazka, Testy.frm.txtVyrC.Text);
				// The form is shown only when it has something to edit; a cancelled dialog throws
				// and stops the test, and a confirmed one runs the serial number checks.
				if (paramForm.IsAnyBoxEnabled())
				{
					if (paramForm.ShowDialog() != DialogResult.OK)
						throw new Exception($"Prerušeno užívatelem");
					paramForm.KontrolyVC();
				}
				Testy.frm.Uloz_do_table(parametr, "OK");
			}

			public static void KontrolovatVC()
			{
				// A mismatch between the typed serial number and the one stored in the device
				// throws and stops the test.
				if (Testy.frm.txtVyrC.Text != paramKonst.VyrobniCisloPristrojeText)
					throw new Exception($"Prístroj má zapísané iné výrobné číslo ({paramKonst.VyrobniCisloPristrojeText}), nemozem pokracovat");
				Testy.frm.Uloz_do_table(parametr, "OK");
			}

			public static void SERV_PREP()
			{
				// The expected position is read from the row's value, with "ON" meaning on; the
				// reported position is recorded as ON or OFF, and the row's condition decides pass
				// or fail.
				bool platnost = Testy.Hodnota(parametr) == "ON";
				bool request = Prepinace(platnost, TYP_PREPINAC.Servisny, "DipE3_ON_90R.bmp", $"Přepněte servisní přepínač do polohy {Hodnota(parametr)}");
				Testy.frm.Uloz_do_table(parametr, request ? "ON" : "OFF");
			}

			public static void MTRL_PREP()
			{
				bool platnost = Testy.Hodnota(parametr) == "ON";
				bool request = Prepinace(platnost, TYP_PREPINAC.Metrologicky, "DipE3_OFF_90R.bmp", $"Přepněte metrologický přepínač do polohy {Hodnota(parametr)}");
				Testy.frm.Uloz_do_table(parametr, request ? "ON" : "OFF");
			}

			public static void WRITE_TIME()
			{
				rd = VanillaExecuteAsync(COMMAND.DIAGNOSTIC, SUB_COMMAND.READ, new DATETIMEFabric[] { DATETIMEFabric.Now });
				// Records the error message, or "OK" when the command succeeded.
				Testy.frm.Uloz_do_table(parametr, rd.error?.Message ?? "OK");
			}

			public static void READ_TIME()
			{
				rd = VanillaExecuteAsync(COMMAND.DIAGNOSTIC_SHORT, SUB_COMMAND.READ, null);
				var zpozdeni = ((PelmelioIIReadTimestamp6CResponse)rd.dataObject).Time;
				var cas = DATETIMEFabric.Now;
				// The device's DST flags are copied onto local time so both timestamps are
				// compared under the same daylight-saving state.
				cas.isActiveDST = zpozdeni.isActiveDST;
				cas.isSummerDST = zpozdeni.isSummerDST;
				var rozdil = (short)(zpozdeni.TotalsSeconds - cas.TotalsSeconds);
				// A gap of more than 15 seconds fails the row; for example, device total 100 and
				// local total 110 give -10, whose absolute value of 10 passes.
				if (Abs(rozdil) > 15)
					Testy.frm.Uloz_do_table(parametr, "time > 15s");
				else
					Testy.frm.Uloz_do_table(parametr, rd.error?.Message ?? "OK");
			}

			public static void NULOVAT_DATOVE_ARCHIVY()
			{
				// Each NULOVAT step writes its own configuration value to the device and records
				// the error message or "OK".
				rd = VanillaExecuteAsync(COMMAND.CONFIGURATION, SUB_COMMAND.WRITE, 0x0D8715U); // Datove +Archiv 
				Testy.frm.Uloz_do_table(parametr, rd.error?.Message ?? "OK");
			}

			public static void NULOVAT_ARCHIV_NASTAVENI()
			{
				rd = VanillaExecuteAsync(COMMAND.CONFIGURATION, SUB_COMMAND.WRITE, 0x000800U); // Smazat archiv nastavení
				Testy.frm.Uloz_do_table(parametr, rd.error?.Message ?? "OK");
			}

			public static void NULOVAT_SOUCTOVY_STATUS()
			{
				rd = VanillaExecuteAsync((COMMAND)OPERACE_PARAMETRIZACE1, SUB_COMMAND.READ, null);
				// The sum status is cleared only if the preceding read succeeded, and an
				// ErrorReading NACK from either command is then ignored.
				if (rd.error == null)
					rd = VanillaExecuteAsync(COMMAND.CONFIGURATION, SUB_COMMAND.CLEAR_SUM_STATUS, null);// SUM status
				RemoveError(TYPEERRORCOMMUNICATION.ErrorReading);
				Testy.frm.Uloz_do_table(parametr, rd.error?.Message ?? "OK");
			}

			public static void NULOVAT_STATUS_NASTAVENI()
			{
				rd = VanillaExecuteAsync(COMMAND.CONFIGURATION, SUB_COMMAND.WRITE, 0x020802U);// Neplatny CRC - status setting
				Testy.frm.Uloz_do_table(parametr, rd.error?.Message ?? "OK");
			}

			public static void NULOVAT_TOVARNI()
			{
				rd = VanillaExecuteAsync(COMMAND.CONFIGURATION, SUB_COMMAND.WRITE, 0x3c1000u); // Nulovat tovarni reset a komunikacini chyby
				Testy.frm.Uloz_do_table(parametr, rd.error?.Message ?? "OK");
			}

			public static void NAHRAT_FW(string soubor)
			{
				// Uploads the file as firmware block 0; the NACK code AkceptovaneDataPoTurboReseti
				// is treated as success.
				rd = ExecuteOperationAsync(COMMAND.UPDATE_FIRMWARE, SUB_COMMAND.BLOCK_0, new string[] { soubor });
				RemoveError(TYPEERRORCOMMUNICATION.AkceptovaneDataPoTurboReseti);
				Testy.frm.Uloz_do_table(parametr, rd.error?.Message ?? "OK");
			}

			public static void NAHRAT_DOCASNY_FW(string soubor)
			{
				// Sends the same command and block as NAHRAT_FW, with the same error handling.
				rd = ExecuteOperationAsync(COMMAND.UPDATE_FIRMWARE, SUB_COMMAND.BLOCK_0, new string[] { soubor });
				RemoveError(TYPEERRORCOMMUNICATION.AkceptovaneDataPoTurboReseti);
				Testy.frm.Uloz_do_table(parametr, rd.error?.Message ?? "OK");
			}

			public static void NAHRAT_MSP(string soubor)
			{
				// Uses block 4 with no error suppression, so every error is recorded.
				rd = ExecuteOperationAsync(COMMAND.UPDATE_FIRMWARE, SUB_COMMAND.BLOCK_4, new string[] { soubor });
				Testy.frm.Uloz_do_table(parametr, rd.error?.Message ?? "OK");
			}

			public static void NAHRAT_KLAVESNICI(string soubor)
			{
				rd = ExecuteOperationAsync(COMMAND.UPDATE_FIRMWARE, SUB_COMMAND.BLOCK_2, new string[] { soubor });
				RemoveError(TYPEERRORCOMMUNICATION.AkceptovaneDataPoTurboReseti);
				Testy.frm.Uloz_do_table(parametr, rd.error?.Message ?? "OK");
			}

			public static void NAHRAT_MODUL(string styp, string soubor)
			{
				// Maps the short module names used in the table to device types; a name not in the
				// map throws KeyNotFoundException.
				var OEM_typ = new Dictionary<string, TYP>
				{
					{"HF", TYP.HF},
					{"INDEXER", TYP.INDEXER},
					{"SCR3", TYP.SCR_3},
					{"NAMUR3", TYP.NAMUR_3},
					{"EXT1", TYP.EXT_1},
					{"EXT2", TYP.EXT_2},
					{"AI", TYP.AI_2W},
					{"AO", TYP.AO_2W},
					{"SELNEZO", TYP.SELNEZO},
					{"TMR", TYP.verze_TMR}
				};

				var zarizeni = param.FindZarizeni(OEM_typ[styp]);
				// The firmware file, the matching device entry from the parameter tree and the
				// device constants are passed together to the block 6 upload.
				object[] data = { soubor, zarizeni, paramKonst };
				rd = ExecuteOperationAsync(COMMAND.UPDATE_FIRMWARE, SUB_COMMAND.BLOCK_6, data);
				RemoveError(TYPEERRORCOMMUNICATION.AkceptovaneDataPoTurboReseti);
				// On success the module name is recorded in place of "OK".
				Testy.frm.Uloz_do_table(parametr, rd.error?.Message ?? styp);
			}

		}
	}
}
