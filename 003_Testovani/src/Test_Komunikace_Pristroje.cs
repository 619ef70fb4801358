/*
 * Runs the production-test rows for device and modem communication that are listed in the grid
 * bound to frm. Parametry opens the USB link and wakes the device. It then dispatches each pending
 * row by its PARAMETR value. KONTROLA_VYR_CISLA must run before any modem row, because it fills
 * the shared static ini, path_ini and vyr_c_modemu that KOMUNIKACE_MODEM and OdpojModem read.
 * Whatever happens, the finally block sends the modem's last AT command, resets the device and
 * closes the tester.
 */
using System;
using PELMELIO;
using System.IO;
using Telves.Comms.Core.Enums;
using System.Net.Sockets;

namespace Testovani
{
    internal static partial class Testy
    {
        public static class Test_Komunikace_Pristroje
        {
            static EEPROM.WRITE_M24C01 eeprom_modul;
            static IniReaderModem ini;

            static string path_ini;
            static string vyr_c_modemu;
            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are tested.
                    // Otherwise the filter is an empty string, which makes DataTable.Select return
                    // every row.
                    System.Data.DataRow[] rowsToTest = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This return sits inside the try, so the finally block still runs
                    // (OdpojModem, OdpojSignal, Tester_Close) even when there is nothing to test.
                    if (rowsToTest == null || rowsToTest.Length.Equals(0)) return;

                    // Otevreni portu
                    Testy.usbC1?.Close();
                    Testy.usbC1 = new Usb.USB();
                    Testy.usbC1.Open_Desc(new Usb.USB().Find_Family_Desc("HIE"), 38400);
                    
                    // Wakes the device before the first real command. If that fails, DeviceInit
                    // resets it through OdpojSignal, which throws if the reset also fails.
                    DeviceInit();
                    Pelmelio.isCrypted = CRYPTED_ELG.Unknown;
                    // uint.Parse throws on empty or non-numeric text in txtVyrC. That aborts the
                    // run before any row is handled.
                    Pelmelio.Elcor3_VyrobniCisloDesky = uint.Parse(Testy.frm.txtVyrC.Text);

                    KeyManager.ClassKeyManager.SetStorage("SQL", "");

                    // The per-run modem state is cleared here so that a modem row cannot reuse an
                    // INI file from a previous run. Without KONTROLA_VYR_CISLA running first,
                    // KOMUNIKACE_MODEM then throws.
                    ini = null;
                    path_ini = "";
                    vyr_c_modemu = "";

                    foreach (System.Data.DataRow row in rowsToTest)
                    {
                        string sParametr = row["PARAMETR"].ToString();
                        // Rows with no parameter name, and rows for which Namereno already returns
                        // a value, are skipped.
                        if (string.IsNullOrEmpty(sParametr) || !string.IsNullOrEmpty(Namereno(sParametr)))
                        {
                            continue;
                        }
                        frm.Blikej_gridem(sParametr);

                        switch (sParametr)
                        {
                            case "PRACOVISTE":  PRACOVISTE();  continue;
                            case "KONTROLA_VYR_CISLA":
                            // Both names run the same method, which writes the KONTROLA_VYR_CISLA
                            // and VYR_C_MODEMU results in one pass.
                            case "VYR_C_MODEMU": KONTROLA_VYR_CISLA(); continue;
                            case "TEST_AT":
                            case "ECHO_OFF":
                            case "TYP_MODEMU_MODEM":
                            case "SIM_OK":
                            case "VERZE_FW_MODEMU":
                            case "IMEI":
                                // Each of these six rows calls KOMUNIKACE_MODEM on its own, so the
                                // HIE tunnel is set up again for every such row.
                                KOMUNIKACE_MODEM();			                     continue;
                            default:                                         continue;
                        }
                    }
                }
                finally
                {
                    // OdpojModem runs first while the tunnel may still be open. OdpojSignal can
                    // throw, and if it does, Tester_Close is not reached and that exception
                    // replaces any exception from the loop.
                    OdpojModem();
                    OdpojSignal();
                    Tester_Close();
                }
            }

            /// <summary>
            /// Waits 1 s, then resets the device and reads its date and time to confirm it answers.
            /// Any failure becomes one exception asking the operator to disconnect the modem
            /// battery or repeat the test. With no USB object, only the message is printed.
            /// </summary>
            static void OdpojSignal()
            {
                wait.s(1);
                if(usbC1 != null)
                {
                    try
                    {
                        Pelmelio.ResetToshiba(usbC1);
                        Pelmelio.ReadDatCas(usbC1);
                    }
                    catch
                    {
                        throw new Exception("NEDOKONČENÝ TEST! Odpojte baterii modemu nebo zopakujte test.");
                    }
                }
                MonitorPrint("\r\n=============================\r\nPrístroj resetován");
            }
            /// <summary>
            /// Module IDs accepted as the modem record when KONTROLA_VYR_CISLA scans the module
            /// block. Matching is by exact equality.
            /// </summary>
            static ushort[] id_modemu_eeprom = new ushort[] { 0x9000, 0x9001, 0x9002, 0x9003, 0x9004, 0x9005, 0x9006, 0x9007, 0x9009, 0xFF00 };
            static void DeviceInit()
            {
                try
                {
                    Pelmelio.ReadDatCas(usbC1);
                }
                catch
                {
                    OdpojSignal(); //elcor se opet neprobouzi => POSLE RESET CPU! :/
                }
            }

            /// <summary>
            /// First compares the device serial number with the one typed in txtVyrC. A mismatch
            /// stores "ERR typed != read" and throws. It then scans the module records read from
            /// the device for the first record whose ID is in id_modemu_eeprom. Its serial number
            /// becomes vyr_c_modemu, and that record selects the INI file loaded into ini.
            /// </summary>
            static void KONTROLA_VYR_CISLA()
            {
                string sParametr = "KONTROLA_VYR_CISLA";

                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC1);

                if (paramKonst.VyrobniCisloPristroje != Convert.ToUInt32(frm.txtVyrC.Text))
                {
                    frm.Uloz_do_table(sParametr, "ERR " + frm.txtVyrC.Text + " != " + paramKonst.VyrobniCisloPristroje);
                    throw new Exception("VYR_C pristroje je " + paramKonst.VyrobniCisloPristroje);
                }
                frm.Uloz_do_table(sParametr, "OK");

                sParametr = "VYR_C_MODEMU";
                eeprom_modul = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.TYP_MODULE_MODEM_GSM);
                byte[] data_modul = Pelmelio.ReadMODULY(usbC1);
                int index = 5;
                vyr_c_modemu = "";
                // Records start at offset 5. Each pass skips 2 bytes, and Deserialize then
                // advances index past one record. For example, the first record is read from
                // offset 7.
                while (index < data_modul.Length)
                {
                    index += 2;
                    eeprom_modul.moduleInfo.Deserialize(data_modul, ref index);
                    //odmavani null chars
                    foreach (int i in id_modemu_eeprom)
                    {
                        if (eeprom_modul.moduleInfo.moduleID == i)
                        {
                            // NUL padding is trimmed off the serial field. A serial made only of
                            // NULs becomes "", so scanning continues with the next record.
                            vyr_c_modemu = eeprom_modul.moduleInfo.serialNo.ToString().Trim('\0');
                            frm.Uloz_do_table(sParametr, vyr_c_modemu);
                            break;
                        }
                    }
                    if (vyr_c_modemu != "")
                    {
                        break;
                    }
                }
                // Reached when the block ends without a matching record, or when every match had
                // an empty serial.
                if (vyr_c_modemu == "") throw new Exception("Modem neni pripojen!");

                // eeprom_modul.moduleInfo still holds the matched record, because both loops break
                // right after the match.
                path_ini = PathINI(eeprom_modul.moduleInfo);

                ini = new IniReaderModem(path_ini);
                if (IsExist("INI_SOUBOR")) frm.Uloz_do_table("INI_SOUBOR", Path.GetFileName(path_ini));
            }
            static void KOMUNIKACE_MODEM()
            {
                // ini is only set by KONTROLA_VYR_CISLA. path_ini is empty here if that check
                // never ran in this run.
                if (ini == null) throw new Exception("Soubor neexistuje! " + path_ini);
                NastavKomunikaciHIE();
                TEST_KOMUNIKACE_MODEM(ini, vyr_c_modemu);
            }

            static byte POCET_MERENI = 5;

            /// <summary>
            /// Reloads the constant parameters into the shared paramKonst and requires both the
            /// service switch and the metrology switch to be on. It then activates the HIE–modem
            /// tunnel and waits CAS_ZAP seconds from the [CONFIG] section of the modem INI, so ini
            /// must already be loaded.
            /// </summary>
            static void NastavKomunikaciHIE()
            {
                MonitorPrint("\r\nKonstatni parametry\r\n");
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC1);
                if (!paramKonst.PrepinacServisni || !paramKonst.PrepinacMetrologicky) throw new Exception("Neni prepnut prepinac metrologicky nebo servisni");

                MonitorPrint("\r\nČekám na tunel HIE - Modem\r\n");
                Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.CMD_AKTIVACE_HIE_MODEM);
                MonitorPrint("\r\nOtevírám tunel HIE - Modem\r\n");
                wait.s(ini.GetUInt("CONFIG", "CAS_ZAP"));
            }

            /// <summary>
            /// Sends the last entry of [AT_prikazy], with its expected answer, retry count and
            /// timeout, through ModemAnswer. Every error is swallowed, including bad numbers in the
            /// INI, so the finally block in Parametry always continues to OdpojSignal.
            /// </summary>
            static void OdpojModem()
            {
                if (ini == null) return;
                try
                {
                    //odpoj je v modemu AT poslední
                    var d = ini.GetDictLast("AT_prikazy");
                    ModemAnswer(usbC1, usbC1, d[IniReaderModem.tvalue.command], d[IniReaderModem.tvalue.answer], Convert.ToByte(d[IniReaderModem.tvalue.retry]), Convert.ToUInt32(d[IniReaderModem.tvalue.timeout]));
                }
                catch
                {
                }
            }
        }
    }
}
