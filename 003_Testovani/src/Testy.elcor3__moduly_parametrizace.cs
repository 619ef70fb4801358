/*
 * Runs the Elcor3 module parametrisation over the selected grid rows, using the same row
 * selection, HIE connection search and cleanup as the main Elcor3 parametrisation. It writes
 * hardware IDs and serial numbers into extension modules over Modbus tunnelled through the device
 * link, and reads the installed modules back with their serials and hardware IDs. Before any
 * Modbus access to a module, GetPort finds a port on which that module answers and stores it in
 * the shared static port field. WRITE_HWID and READ_HWID then use that field, so the GetPort call
 * must come first for the same module address.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PELMELIO;
using System.Data;
using System.Windows.Forms;
using KeyManager;

namespace Testovani
{
    static partial class Testy
    {
        public static class elcor3__moduly_parametrizace
        {
            /// <summary>
            /// Not used by the methods shown here; module writes are not retried.
            /// </summary>
            private const int maxPokusu = 70;
            /// <summary>
            /// Modbus address of the module that the WRITE_HWID_AI row programs.
            /// </summary>
            private const int AIN_AdrModul = 244;
            /// <summary>
            /// Set by GetPort and read by every Modbus call; it keeps its last value when GetPort
            /// finds no answering port.
            /// </summary>
            private static byte port;

            public static void Parametry()
            {
                DataTable dtGrid = (DataTable)frm?.grid.DataSource; try
                {
                    // dtGrid is null when there is no form or data source, which makes drr null
                    // and returns before connecting.
                    DataRow[] drr = dtGrid?.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (drr == null || drr.Length.Equals(0)) return;
                    Pelmelio.isCrypted = CRYPTED_ELG.Unknown;
                    ClassKeyManager.SetStorage("SQL", "");
                    frm.idRowGrid = 0;

                    // The connection has to exist before the loop, because every handler uses
                    // usbC0.
                    PrilozHlavici();
                    foreach (DataRow dr in drr)
                    {
                        string parametr = dr["PARAMETR"].ToString();
                        // Rows that already have a measured value are skipped, so a rerun only
                        // fills in parameters that are still missing.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr)))
                        {
                            continue;
                        }

                        frm.Blikej_gridem(parametr);

                        switch (parametr)
                        {
                            case "SWITCHES_ON": SWITCHES_ON(); break;
                            case "SWITCHES_OFF": SWITCHES_OFF(); break;
                            case "WRITE_HWID_AI": WRITE_HWID(parametr, AIN_AdrModul); break;
                            case "WRITE_HWID_AO": WRITE_HWID(parametr, 245); break;
                            case "WRITE_HWID_CLO": break;
                            case "WRITE_HWID_SCR": WRITE_HWID(parametr, 249); break;
                            case "READ_MODULES": READ_MODULES(); break;
                            case "SN_COMPARE": SN_COMPARE(); break;
                            case "WRITE_HWID_EXT1": WRITE_HWID_EXT1(); break;
                        }

                    }

                }
                finally
                {
                    Pelmelio.isCrypted = CRYPTED_ELG.Unknown;
                    Pelmelio.Elcor3_VyrobniCisloDesky = 0;
                    if (usbC0 != null) usbC0.Close();
                }
            }

            private static void PrilozHlavici()
            {
                // Same baud search as in the main parametrisation: ten probes, with the trailing 0
                // only printed after the last failure.
                uint[] baudsArray = { 38400, 115200, 38400, 9600, 4800, 19200, 28800, 57600, 230400, 115200, 0 };
                int i = 0;
                for (i = 0; i < 10; i++)
                {
                    usbC0?.Close();
                    usbC0 = new Usb.USB();

                    usbC0.Open_Desc(usbC0.Find_Family_Desc("HIE"), baudsArray[i]);
                    frm.DotazStopTest();
                    try
                    {
                        // A successful time read marks the working baud rate, and usbC0 stays open
                        // at it.
                        Pelmelio.ReadDatCas(usbC0);
                        break;
                    }
                    catch
                    {
                        // do nothíng
                    }

                    if (i.Equals(0))
                    {
                        GenDB.DB.Zahraj(GenDB.DB.TypHlasky.LZE_Pokracovat);
                        frm.textBoxResult.Text = "Make connect HIE";
                        frm.pictureBoxVysledek.Visible = true;
                        frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.LZE_Pokracovat);
                    }

                    usbC0.Close();
                    frm.CyklujImage("BezHie.jpg", "SHie.jpg");
                    Testy.MonitorPrint("\r\nNow test speed = " + baudsArray[i + 1] + " baud");
                    wait.ms(500);
                }

                // Reached only when all ten probes failed.
                if (i.Equals(10)) throw new Exception("HIE not connected to device (timeOut=" + 40 + "sec)");

                if (frm.pictureBoxVysledek.Visible)
                {
                    GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Mejdy_Pristroj_neodpojuj);
                    frm.textBoxResult.Text = string.Empty;
                    frm.pictureBoxVysledek.Visible = false;
                }
            }

            private static void SWITCHES_ON()
            {
                PrepON_E3(usbC0);
                frm.Uloz_do_table("SWITCHES_ON", "ON");
            }

            private static void SWITCHES_OFF()
            {
                PrepOFF_E3(usbC0);
                frm.Uloz_do_table("SWITCHES_OFF", "OFF");
            }

            private static void WRITE_HWID(string parametr, byte AdrModul)
            {
                // Example: serial 1234567 is 0x0012D687; the bytes are reordered below to 00 12 D6
                // 87, high byte first.
                byte[] SN = BitConverter.GetBytes(Convert.ToUInt32(frm.txtVyrC.Text));
                // The hardware ID comes from the first four hex characters of the parameter's
                // value, so "1A2B" becomes 0x1A, 0x2B in register 0. The serial fills two
                // registers from address 2, and address 9 gets two registers of fixed bytes.
                // Hodnota must have at least four hex characters, or Substring or ToByte throws.
                var data = new []{new { adresa = 0, pocetReg = 1, data = new byte[] { Convert.ToByte(Testy.Hodnota(parametr).Substring(0, 2), 16), Convert.ToByte(Testy.Hodnota(parametr).Substring(2, 2), 16) } },
                                  new { adresa = 2, pocetReg = 2, data = new byte[] { SN[3], SN[2], SN[1], SN[0] } },
                                  new { adresa = 9, pocetReg = 2, data = new byte[] { 0x43, 0x40, 0, 0 } }
                };

                GetPort(AdrModul);

                for (int i = 0; i < data.Length; i++)
                {
                    // Write access is enabled before every register write, not once per module;
                    // 0x176 is 374, the value regCPU.heslo holds.
                    MODBUS.Modbus.PovolZapisModbusTunel3(usbC0, port, AdrModul, 0x176, MODBUS.SECTION.Tovarni);
                    MODBUS.Modbus.ZapisRegModbusTunel3(usbC0, data[i].data, port, AdrModul, (ushort)data[i].adresa, (byte)data[i].pocetReg);
                }

                // Setting the WriteEEPROM coil after all the writes makes the module save the
                // registers.
                MODBUS.Modbus.FSCoilModbusTunel3(usbC0, port, AdrModul, MODBUS.CA.WriteEEPROM, true);

                // The stored result is register 0 read back from the module, so it shows what the
                // module actually holds, for example "1A2B".
                frm.Uloz_do_table(parametr, READ_HWID(AdrModul).ToString("X4"));
            }

            private static void WRITE_HWID_EXT1()
            {
                string parametr = "WRITE_HWID_EXT1";
                // The file is read from the current working directory. The check is a substring
                // match, so serial "123" is also found in a line "41234".
                string[] lines = System.IO.File.ReadAllLines("ext1_vadne.txt");
                if (!lines.Any(x => x.Contains(frm.txtVyrC.Text))) throw new Exception("Ext1 Module SN Not Found");
                const byte AdrModul = 0xF1;
                // BitConverter.GetBytes(1f) gives 00 00 80 3F on a little-endian machine; the
                // index order below sends 3F 80 00 00, high byte first.
                byte[] addr = BitConverter.GetBytes(1f);  // hodnota 1f = read write a init -> compatibilita
                var data = new[]{new { adresa = 0, data = new byte[] { 0x3E, 0x01} },
                                  new { adresa = 19, data = new byte[] { addr[3], addr[2], addr[1], addr[0] } },
                                  new { adresa = 23, data = new byte[] { addr[3], addr[2], addr[1], addr[0] } }
                };

                GetPort(AdrModul);

                // The ReadEEPROM coil is set before writing, and the same coil call is the probe
                // GetPort uses.
                MODBUS.Modbus.FSCoilModbusTunel3(usbC0, port, AdrModul, MODBUS.CA.ReadEEPROM, true);

                for (int i = 0; i < data.Length; i++)
                {
                    MODBUS.Modbus.PovolZapisModbusTunel3(usbC0, port, AdrModul, 0x176, MODBUS.SECTION.Tovarni);
                    // The register count is half the byte count: two bytes make one register and
                    // four bytes make two.
                    MODBUS.Modbus.ZapisRegModbusTunel3(usbC0, data[i].data, port, AdrModul, (ushort)data[i].adresa, (byte)(data[i].data.Length/2));
                }

                MODBUS.Modbus.FSCoilModbusTunel3(usbC0, port, AdrModul, MODBUS.CA.WriteEEPROM, true);

                frm.Uloz_do_table(parametr, READ_HWID(AdrModul).ToString("X4"));
            }

            private static ushort READ_HWID(byte AdrModul)
            {
                byte[] data = new byte[0];
                MODBUS.Modbus.CtiRegModbusTunel3(usbC0, out data, port, AdrModul, 0, 1, false);
                // Register 0 is read as one register, high byte first; a reply shorter than two
                // bytes gives 0, shown as "0000".
                return (data.Length < 2)?(ushort)0:(ushort)(data[0]*256 + data[1]);
            }

            private static void READ_MODULES()
            {
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);

                // The device serial is stored padded to ten digits, for example 42 becomes
                // "0000000042"; paramKonst is refreshed here as well.
                frm.Uloz_do_table("DEVICE", paramKonst.VyrobniCisloPristroje.ToString("0000000000"));

                UInt16 modInfo, modID;
                EEPROM.WRITE_M24C01 wm24c01;

                string ostatni = string.Empty;

                byte[] bRetData = Pelmelio.ReadMODULY(usbC0);

                // Records start at offset 5. Each pass reads the module ID at i and the module
                // info two bytes further, advances i by 2, and relies on Deserialize to move i
                // past the record.
                for (int i = 5; i < bRetData.Length; )
                {
                    modID = Myarray.MyArray.BuffToUInt16Otoc(bRetData, i);
                    // The module info word is read four bytes after the record start, that is two
                    // bytes after the ID field.
                    modInfo = Myarray.MyArray.BuffToUInt16(bRetData, (i + 4));

                    i += 2;
                    int LastIndex = i;

                    foreach (var item in Enum.GetValues(typeof(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO)))
                    {
                        wm24c01 = new EEPROM.WRITE_M24C01((global::Telves.Comms.Core.Enums.TYP_MODULE_INFO)item);

                        // A record is decoded as a known type only when its info word matches that
                        // type's moduleID and the grid has a row named after the type.
                        if (modInfo == wm24c01.moduleInfo.moduleID && IsExist(item.ToString().ToUpper()))
                        {
                            wm24c01.moduleInfo.Deserialize(bRetData, ref i);
                            frm.Uloz_do_table(item.ToString().ToUpper(), wm24c01.moduleInfo.serialNo.ToString("0000000000"));
                            // A known module with a nonzero Modbus address also gets its hardware
                            // ID read, and the port search runs first for that address.
                            if (wm24c01.moduleInfo.AdrModul != 0)
                            {
                                GetPort(wm24c01.moduleInfo.AdrModul);
                                frm.UlozPath(item.ToString().ToUpper(), READ_HWID(wm24c01.moduleInfo.AdrModul).ToString("X4"));
                            }
                        }
                    }

                    // If no known type decoded the record, i has not moved, so it is decoded with
                    // the fallback layout to keep the loop advancing.
                    if (i == LastIndex)
                    {
                        wm24c01 = new EEPROM.WRITE_M24C01((global::Telves.Comms.Core.Enums.TYP_MODULE_INFO)Testovani.Testy.OPERACE_TEST_MODULU);
                        wm24c01.moduleInfo.Deserialize(bRetData, ref i);

                        // The fallback case uses the module ID, not the info word: 1 and 2 go to
                        // the EDT96 and EDT101 rows if present, and any other ID is appended to
                        // ostatni as "info:serial, ".
                        switch (modID)
                        {
                            case 1:
                                if (IsExist("EDT96")) frm.Uloz_do_table("EDT96", wm24c01.moduleInfo.serialNo.ToString("0000000000"));
                                break;
                            case 2:
                                if (IsExist("EDT101")) frm.Uloz_do_table("EDT101", wm24c01.moduleInfo.serialNo.ToString("0000000000"));
                                break;
                            default:
                                ostatni += modInfo.ToString("X4") + ":" + wm24c01.moduleInfo.serialNo.ToString("0000000000") + ", ";
                                break;
                        }

                    }
                }

                frm.Uloz_do_table("READ_MODULES", "OK");
            }

            private static void GetPort(byte AdrModul)
            {
                // Tries ports 0 to 254 in turn and keeps the first one on which the module accepts
                // the ReadEEPROM coil, so the port search also sends that command.
                for (byte i = 0; i < 255; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        MODBUS.Modbus.FSCoilModbusTunel3(usbC0, i, AdrModul, MODBUS.CA.ReadEEPROM, true);
                        port = i;
                        break;
                    }
                    catch (Exception)
                    {
                        // do nothing;
                    }
                }
            }

            private static void SN_COMPARE()
            {
                // A plain string comparison, so leading zeros or spaces on either side count as a
                // mismatch.
                frm.Uloz_do_table("SN_COMPARE", (Namereno("PWR2_MODULE").Equals(frm.txtVyrC.Text)) ? "OK" : "ERR");
            }

            private struct regCPU
            {
                public const byte ver_sw = 0x01;    //nula je hw ver
                public const byte ver_hw = 0x00;
                public const byte vyr_c = 0x02;
                /// <summary>
                /// Same number as the 0x176 passed when enabling Modbus writes.
                /// </summary>
                public const ushort heslo = 374;
                public const ushort status = 382;
            }
        }
    }
}
