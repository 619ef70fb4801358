/*
 * Static production test steps run on a connected device. Nearly every step sends one or more
 * commands through VanillaExecuteAsync or ExecuteOperationAsync and then writes "OK" or the error
 * message into the form's table for the current parametr via frm.Uloz_do_table. The steps share
 * static state: rd holds the latest command result, hesla and heslaOld hold the passwords, and
 * reader supplies the values from the "Parametry" and "Hesla" sections. NAHRAT_HESLA must fill the
 * passwords through HESLA_Z_INI before it sends them. The hardware-info writers first read the
 * device's constants and its current hardware record, then change selected fields and write the
 * whole record back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Management;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.DataFabric;
using static Telves.Comms.Core.DataFabric.PARAM;
using Telves.Comms.Core.Enums;
using static AHoHASP.HASP;
using KeyManager;
using GenDB;

namespace Testovani
{
    static partial class Testy
    {
        //Třída obsahuje všechny Testy pro Nodu "VYROBNI_PARAMETRIZACE"
        public static partial class VyrobniParametrizace
        {
            #region Testy
            /// <summary>
            /// Fills 50 passwords with IDs 801 to 850 (i = 0 gives ID 801 and key "Password_801"; i
            /// = 49 gives 850), plus the two older passwords 999 and 1000. When GetPath returns a
            /// non-empty path, the values come from the record in that file whose "Serial number"
            /// equals "ELS2yA" followed by the serial typed on the form. Otherwise they come from
            /// the "Hesla" section of reader.
            /// </summary>
            public static void HESLA_Z_INI()
            {
                // Both objects are created again on every call, so no values from an earlier
                // device carry over. If no record matches, heslaOld keeps two null entries.
                hesla = new PasswordsFabric();
                heslaOld = new Password_ID[2];

                string path = GetPath(parametr);
                if (path != "")
                {
                    foreach (Dictionary<string, string> acccessCode in KliceHeslaZoSuboruMIDAFEN(path))
                    {
                        // If several records match, each one overwrites the previous one, so the
                        // last match wins. The matching record must contain every "Password_N" key
                        // read below, or the dictionary indexer throws KeyNotFoundException.
                        if (acccessCode["Serial number"] == "ELS2yA" + frm.txtVyrC.Text)
                        {
                            for (int i = 0; i < 50; i++)
                            {
                                hesla.Password[i].ID = (ushort)(801 + i);
                                hesla.Password[i].Password = acccessCode["Password_" + (801 + i)];
                            }
                            heslaOld[0] = new Password_ID(acccessCode["Password_999"], 0);
                            heslaOld[1] = new Password_ID(acccessCode["Password_1000"], 0);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < 50; i++)
                    {
                        hesla.Password[i].ID = (ushort)(801 + i);
                        hesla.Password[i].Password = reader.GetValue("Hesla", (801 + i).ToString());
                        // A value of "generovan", in any letter case, is replaced by one freshly
                        // generated password, so each run gives a different value for that ID.
                        if (hesla.Password[i].Password.ToLower() == "generovan") hesla.Password[i].Password = ClassKeyManager.GeneratePasswords(1, 6)[0];
                    }
                    heslaOld[0] = new Password_ID(reader.GetValue("Hesla", "999"), 0);
                    heslaOld[1] = new Password_ID(reader.GetValue("Hesla", "1000"), 0);
                }
            }

            /// <summary>
            /// Loads hesla from the database record for the serial number typed on the form.
            /// Convert.ToUInt32 throws on text that is not numeric. Among several stored devices,
            /// the one with the latest Datum is chosen, because OrderBy sorts in ascending order
            /// and Last takes the final item. Passwords are first parsed from the register group
            /// and then, if that yields none, from the default group. If neither yields passwords,
            /// or no device exists, hesla is left unchanged.
            /// </summary>
            public static void HESLA_Z_SQL()
            {
                SQLAHOConnector ahoSql = new SQLAHOConnector(0, "");
                ahoSql.ParseNastaveni(Convert.ToUInt32(frm.txtVyrC.Text), "");
                if (ahoSql.Devices.Count != 0)
                {
                    AHODevice device = ahoSql.Devices.OrderBy(d => d.Datum).Last();
                    device.ParseContent(true);
                    device.contentDT.Parse(PacketGroup.Registers);

                    //Registers mohou být i prázdné, pokud nic nenájdena
                    if (device.contentDT.passwords == null)
                        device.contentDT.Parse(PacketGroup.Default);

                    if (device.contentDT.passwords != null)
                        hesla = device.contentDT.passwords;
                }
            }

            /// <summary>
            /// Always reloads the passwords from the file or INI first, so any passwords loaded
            /// earlier from SQL are replaced. Devices with Umi_ELCOR3 get all 50 passwords in one
            /// command; other devices get only the two older passwords, in two commands.
            /// </summary>
            public static void NAHRAT_HESLA()
            {
                HESLA_Z_INI();
                if (souborDT.constParam.Umi_ELCOR3)
                    rd = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_STORE_PASSWORDS, SUB_COMMAND.NONE, hesla);
                else
                {
                    // Older devices take two separate commands. If the first command fails, its
                    // result is kept in rd; otherwise the second command's result is kept.
                    var rdHeslo = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_STORE_PASSWORD, SUB_COMMAND.NONE, heslaOld[0]);
                    rd = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_STORE_ACCESS_CODE, SUB_COMMAND.NONE, heslaOld[1]);
                    if (rdHeslo.error != null) rd = rdHeslo;
                }

                // The table receives the error of whichever command result rd holds after the
                // selection made above.
                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            /// <summary>
            /// Sets the six base volume and energy quantities to zero. Each candidate is wrapped in
            /// an ActualNodeStructure with Value 0, and it is sent only when TypeEditActualValue,
            /// called with MAX_VALUE, returns 0 or more. The loop stops at the first failed
            /// command. If no quantity is sent, rd still holds the result of the previous step, and
            /// that result is reported.
            /// </summary>
            public static void NULOVAT_OBJEMY_ZAKLADNI()
            {
                foreach (OBJEKTCISLODATA ovd in param.ListOfVeliciny())
                {
                    // Any quantity whose type is not one of these six is skipped.
                    if (ovd.Typ != TYP.OBJEM_PRACOVNI &&
                        ovd.Typ != TYP.OBJEM_NORMALNI &&
                        ovd.Typ != TYP.OBJEM_PRACOVNI_CHYBOVY &&
                        ovd.Typ != TYP.OBJEM_NORMALNI_CHYBOVY &&
                        ovd.Typ != TYP.ENERGIE &&
                        ovd.Typ != TYP.ENERGIE_CHYBOVA)
                        continue;

                    var asn = new ActualNodeStructure();
                    asn.Value = 0;
                    asn.Velicina = (VELICINADATA)ovd;
                    asn.SystemTag = param.SystemData;

                    if (PARAM.TypeEditActualValue(asn, ActualValueSetup.TYPEVALUE.MAX_VALUE) >= 0)
                    {
                        object[] commandData = new object[] { (ActualNodeStructure)asn, 0.0, ActualValueSetup.TYPEVALUE.MAX_VALUE };
                        // The driver is restarted before each SET_ACTUAL_VALUE command. This is
                        // the only difference from NULOVAT_OBJEMY_ZAKLADNI2.
                        driver.Restart();
                        rd = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_SET_ACTUAL_VALUE, SUB_COMMAND.NONE, commandData);
                        if (rd.error != null) break;
                    }
                }

                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            /// <summary>
            /// Does the same as NULOVAT_OBJEMY_ZAKLADNI for the same six types, but without
            /// restarting the driver between commands.
            /// </summary>
            public static void NULOVAT_OBJEMY_ZAKLADNI2()
            {
                foreach (OBJEKTCISLODATA ovd in param.ListOfVeliciny())
                {
                    if (ovd.Typ != TYP.OBJEM_PRACOVNI &&
                        ovd.Typ != TYP.OBJEM_NORMALNI &&
                        ovd.Typ != TYP.OBJEM_PRACOVNI_CHYBOVY &&
                        ovd.Typ != TYP.OBJEM_NORMALNI_CHYBOVY &&
                        ovd.Typ != TYP.ENERGIE &&
                        ovd.Typ != TYP.ENERGIE_CHYBOVA)
                        continue;

                    var asn = new ActualNodeStructure();
                    asn.Value = 0;
                    asn.Velicina = (VELICINADATA)ovd;
                    asn.SystemTag = param.SystemData;

                    if (PARAM.TypeEditActualValue(asn, ActualValueSetup.TYPEVALUE.MAX_VALUE) >= 0)
                    {
                        object[] commandData = new object[] { (ActualNodeStructure)asn, 0.0, ActualValueSetup.TYPEVALUE.MAX_VALUE };
                        rd = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_SET_ACTUAL_VALUE, SUB_COMMAND.NONE, commandData);
                        if (rd.error != null) break;
                    }
                }

                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            /// <summary>
            /// Uses the same zeroing loop, limited to the four substitute types: working, normal,
            /// energy and total substitute volume.
            /// </summary>
            public static void NULOVAT_OBJEMY_NAHRADNI()
            {
                foreach (OBJEKTCISLODATA ovd in param.ListOfVeliciny())
                {
                    if (ovd.Typ != TYP.OBJEM_PRACOVNI_NAHRADNI &&
                        ovd.Typ != TYP.OBJEM_NORMALNI_NAHRADNI &&
                        ovd.Typ != TYP.ENERGIE_NAHRADNI &&
                        ovd.Typ != TYP.OBJEM_NAHRADNI_CELKOVY)
                        continue;

                    var asn = new ActualNodeStructure();
                    asn.Value = 0;
                    asn.Velicina = (VELICINADATA)ovd;
                    asn.SystemTag = param.SystemData;

                    if (PARAM.TypeEditActualValue(asn, ActualValueSetup.TYPEVALUE.MAX_VALUE) >= 0)
                    {
                        object[] commandData = new object[] { (ActualNodeStructure)asn, 0.0, ActualValueSetup.TYPEVALUE.MAX_VALUE };
                        rd = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_SET_ACTUAL_VALUE, SUB_COMMAND.NONE, commandData);
                        if (rd.error != null) break;
                    }
                }

                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            /// <summary>
            /// Uses the same zeroing loop, limited to the three tariff types: working volume,
            /// normal volume and energy.
            /// </summary>
            public static void NULOVAT_OBJEMY_TARIFNI()
            {
                foreach (OBJEKTCISLODATA ovd in param.ListOfVeliciny())
                {
                    if (ovd.Typ != TYP.OBJEM_PRACOVNI_TARIFNI &&
                        ovd.Typ != TYP.OBJEM_NORMALNI_TARIFNI &&
                        ovd.Typ != TYP.ENERGIE_TARIFNI)
                        continue;

                    var asn = new ActualNodeStructure();
                    asn.Value = 0;
                    asn.Velicina = (VELICINADATA)ovd;
                    asn.SystemTag = param.SystemData;

                    if (PARAM.TypeEditActualValue(asn, ActualValueSetup.TYPEVALUE.MAX_VALUE) >= 0)
                    {
                        object[] commandData = new object[] { (ActualNodeStructure)asn, 0.0, ActualValueSetup.TYPEVALUE.MAX_VALUE };
                        rd = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_SET_ACTUAL_VALUE, SUB_COMMAND.NONE, commandData);
                        if (rd.error != null) break;
                    }
                }

                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            /// <summary>
            /// Writes an empty string as the serial number.
            /// </summary>
            public static void ZMAZ_VYR_CISLO()
            {
                rd = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_WRITE_SERIAL_NUMBER, SUB_COMMAND.NONE, "");
                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            /// <summary>
            /// Writes the value configured for parametr as the serial number. On success, the table
            /// shows that value instead of "OK".
            /// </summary>
            public static void NASTAV_VYR_CISLO()
            {
                rd = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_WRITE_SERIAL_NUMBER, SUB_COMMAND.NONE, Hodnota(parametr));
                frm.Uloz_do_table(parametr, rd.error == null ? Hodnota(parametr) : rd.error.Message);
            }

            /// <summary>
            /// Rewrites only the four modem region restrictions, and only when at least one of them
            /// differs from the device. The device reads run before the hash check, so they happen
            /// even when the HASP key fails. Example: the device holds {0,0,0,0} and ModemRegion1
            /// is 230, so the record is signed and written. If all four values match, nothing is
            /// written and rd keeps its earlier value.
            /// </summary>
            public static void ZAPIS_REST_MODEMU()
            {
                byte[] vycisovanaData = (byte[])VanillaExecuteAsync(COMMAND.PACKET_OPERATION_READ_PERIPHERIES, SUB_COMMAND.NONE, null).dataObject;
                // The peripheries data read from the device is hashed with the SIGNATURES key. A
                // null result is treated below as a HASP key error.
                byte[] hashData = new ClassAppSign().RSAHashCompute(vycisovanaData, DEF_KEY.SIGNATURES);

                paramKonst = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_COMMUNICATION_OPEN_TB, SUB_COMMAND.NONE, null).souborDT.constParam;
                VyrobniInformaceFabric viData = (VyrobniInformaceFabric)VanillaExecuteAsync(COMMAND.PACKET_OPERATION_READ_DEVICE_HW_INFO, SUB_COMMAND.NONE, null).dataObject;
                viData.SetTypPristroje(paramKonst.Typ);

                if (hashData == null)
                {
                    frm.Uloz_do_table(parametr, "Chyba HASP klíče");
                    return;
                }

                // Clone is required here. Without it, prevHW would refer to the same array that is
                // modified next, so the comparison would always find the values equal and the
                // write would never happen.
                short[] prevHW = (short[])viData.MCCRestriction.Clone();
                viData.MCCRestriction[0] = (short)reader.GetInt("Parametry", "ModemRegion1");
                viData.MCCRestriction[1] = (short)reader.GetInt("Parametry", "ModemRegion2");
                viData.MCCRestriction[2] = (short)reader.GetInt("Parametry", "ModemRegion3");
                viData.MCCRestriction[3] = (short)reader.GetInt("Parametry", "ModemRegion4");
                if (prevHW[0] != viData.MCCRestriction[0] ||
                    prevHW[1] != viData.MCCRestriction[1] ||
                    prevHW[2] != viData.MCCRestriction[2] ||
                    prevHW[3] != viData.MCCRestriction[3])
                {
                    // The first PodpisID.Length bytes of the hash become the record's signature.
                    // BlockCopy throws if the hash is shorter than that.
                    Buffer.BlockCopy(hashData, 0, viData.PodpisID, 0, viData.PodpisID.Length);
                    rd = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_WRITE_DEVICE_HW_INFO, SUB_COMMAND.NONE, viData);
                }

                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            /// <summary>
            /// Builds a complete factory hardware record and always writes it with a fresh
            /// signature. The record starts from the device's current record, with the device type
            /// set from the constants. The serial number comes from the form, the board serial and
            /// HW version come from the device constants, and the remaining fields come from
            /// "Parametry".
            /// </summary>
            public static void ZAPIS_HWINFO()
            {
                byte[] vycisovanaData = (byte[])VanillaExecuteAsync(COMMAND.PACKET_OPERATION_READ_PERIPHERIES, SUB_COMMAND.NONE, null).dataObject;
                byte[] hashData = new ClassAppSign().RSAHashCompute(vycisovanaData, DEF_KEY.SIGNATURES);

                paramKonst = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_COMMUNICATION_OPEN_TB, SUB_COMMAND.NONE, null).souborDT.constParam;
                VyrobniInformaceFabric viData = (VyrobniInformaceFabric)VanillaExecuteAsync(COMMAND.PACKET_OPERATION_READ_DEVICE_HW_INFO, SUB_COMMAND.NONE, null).dataObject;
                viData.SetTypPristroje(paramKonst.Typ);

                if (hashData == null)
                {
                    frm.Uloz_do_table(parametr, "Chyba HASP klíče");
                    return;
                }

                // Convert.ToUInt32 throws if the form text is not a number.
                viData.VyrobniCisloPristroje = Convert.ToUInt32(frm.txtVyrC.Text);
                viData.VyrobniCisloDesky = (uint)paramKonst.VyrobniCisloDesky;
                viData.VerzeHW = paramKonst.VerzeHW;
                viData.Display = reader.GetByte("Parametry", "TypDispleje");
                viData.oem = GetOEM_Version(reader.GetValue("Parametry", "NazevPristroje"));
                viData.Varianta = reader.GetByte("Parametry", "VariantaPristroje");
                // Only the first character of the value is stored. An empty INI value would throw
                // IndexOutOfRangeException.
                viData.Modifikace = reader.GetValue("Parametry", "Modifikace", paramKonst.Modifikace.ToString())[0];
                viData.Periferie = (uint)reader.GetInt("Parametry", "Periferie", (int)paramKonst.Periferie);
                // These fields are set only on ELCOR3-capable devices. For other devices, the
                // modem regions and the fields in this block keep the values read from the device.
                if (paramKonst.Umi_ELCOR3)
                {
                    viData.DeviceID = reader.GetByte("Parametry", "IdPristroje", viData.DeviceID);
                    viData.DispDailyChrg = (float)reader.GetDouble("Parametry", "DenniSpotrebaDispleje", viData.DispDailyChrg);
                    viData.MainBoardDailyChrg = (float)reader.GetDouble("Parametry", "DenniSpotrebaZakladniDesky", viData.MainBoardDailyChrg);
                    viData.OutOfFactoryAssembly = reader.GetByte("Parametry", "PovolenoSestaveniPartnerem");
                    // The input-board fields are skipped for the OBJEMOMER and
                    // TEPLOMĚR_NISKOVÝKONOVÝ device types.
                    if (!In(paramKonst.Typ, TYP.OBJEMOMER, TYP.TEPLOMĚR_NISKOVÝKONOVÝ))
                    {
                        if (paramForm != null)
                        {                            
                            // When paramForm exists, its CPU serial replaces the board serial that
                            // was taken from the device constants above.
                            viData.VyrobniCisloDesky = paramForm.VyrobniCisloCPU;
                            viData.InputBoardSN = paramForm.VyrC_VstupniDeska;
                        }
                        viData.InputBoardVersion = reader.GetByte("Parametry", "VerzeVstupniDesky", viData.InputBoardVersion);
                        viData.InputBoardID = reader.GetByte("Parametry", "IdVstupniDesky", (byte)viData.InputBoardID);
                        viData.InputBoardDailyChrg = (float)reader.GetDouble("Parametry", "DenniSpotrebaVstupniDesky", viData.InputBoardDailyChrg);
                        viData.InputBoardVar = reader.GetValue("Parametry", "VariantaVstupniDesky", viData.InputBoardVar.ToString())[0];
                    }
                    viData.MCCRestriction[0] = (short)reader.GetInt("Parametry", "ModemRegion1");
                    viData.MCCRestriction[1] = (short)reader.GetInt("Parametry", "ModemRegion2");
                    viData.MCCRestriction[2] = (short)reader.GetInt("Parametry", "ModemRegion3");
                    viData.MCCRestriction[3] = (short)reader.GetInt("Parametry", "ModemRegion4");
                }
                // The signature is copied last, after every field has been set, and then the whole
                // record is written.
                Buffer.BlockCopy(hashData, 0, viData.PodpisID, 0, viData.PodpisID.Length);
                rd = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_WRITE_DEVICE_HW_INFO, SUB_COMMAND.NONE, viData);

                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            /// <summary>
            /// Writes the partner copy of the hardware record with a separate command. It does not
            /// read peripheries and sets no signature. The identity fields (board serial, HW
            /// version, OEM, modification) come from the device constants. The other fields come
            /// from the "...Partner" keys, with the device's current values passed as the third
            /// argument. The modem regions are set on every device type here, not only on ELCOR3
            /// devices.
            /// </summary>
            public static void ZAPIS_HWPARTNER()
            {                
                paramKonst = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_COMMUNICATION_OPEN_TB, SUB_COMMAND.NONE, null).souborDT.constParam;
                VyrobniInformaceFabric viData = (VyrobniInformaceFabric)VanillaExecuteAsync(COMMAND.PACKET_OPERATION_READ_DEVICE_HW_INFO, SUB_COMMAND.NONE, null).dataObject;

                viData.SetTypPristroje(paramKonst.Typ);
                viData.VyrobniCisloDesky = paramKonst.VyrobniCisloDesky;
                viData.VerzeHW = paramKonst.VerzeHW;
                viData.oem = paramKonst.oem;
                viData.Modifikace = paramKonst.Modifikace;
                // This key has no fallback value passed, unlike the other keys read here.
                viData.VyrobniCisloPristroje = (uint)reader.GetInt("Parametry", "VyrobniCisloPristrojePartner");
                viData.IdentifikacniCislo = reader.GetValue("Parametry", "IdentifikacniCisloPartner", viData.IdentifikacniCislo);
                viData.Varianta = reader.GetByte("Parametry", "VariantaPristrojePartner", viData.Varianta);
                viData.DeviceID = reader.GetByte("Parametry", "IdPristrojePartner", viData.DeviceID);
                viData.Display = reader.GetByte("Parametry", "TypDisplejePartner", viData.Display);
                viData.DispDailyChrg = (float)reader.GetDouble("Parametry", "DenniSpotrebaDisplejePartner", viData.DispDailyChrg);
                viData.Periferie = (uint)reader.GetInt("Parametry", "PeriferiePartner", (int)paramKonst.Periferie);
                if (!In(paramKonst.Typ, TYP.OBJEMOMER, TYP.TEPLOMĚR_NISKOVÝKONOVÝ))
                {
                    if (paramForm != null)
                    {
                        viData.VyrobniCisloDesky = paramForm.VyrobniCisloCPU;
                        viData.InputBoardSN = paramForm.VyrC_VstupniDeska;
                    }
                    viData.InputBoardVersion = reader.GetByte("Parametry", "VerzeVstupniDeskyPartner", viData.InputBoardVersion);
                    viData.InputBoardID = reader.GetByte("Parametry", "IdVstupniDeskyPartner", (byte)viData.InputBoardID);
                    viData.InputBoardDailyChrg = (float)reader.GetDouble("Parametry", "DenniSpotrebaVstupniDeskyPartner", viData.InputBoardDailyChrg);
                    viData.InputBoardVar = reader.GetValue("Parametry", "VariantaVstupniDeskyPartner", viData.InputBoardVar.ToString())[0];
                }
                viData.MCCRestriction[0] = (short)reader.GetInt("Parametry", "ModemRegion1");
                viData.MCCRestriction[1] = (short)reader.GetInt("Parametry", "ModemRegion2");
                viData.MCCRestriction[2] = (short)reader.GetInt("Parametry", "ModemRegion3");
                viData.MCCRestriction[3] = (short)reader.GetInt("Parametry", "ModemRegion4");

                rd = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_WRITE_DEVICE_HW_INFO_PARTNER, SUB_COMMAND.NONE, viData);

                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            /// <summary>
            /// Writes PT1000 sensor parameters into block 0 of each 4-wire temperature input. When
            /// GetPath returns "SQL", the sensor file is exported from the database to a temporary
            /// file, and only the first T4W_PT1000 device found is written. Otherwise the path is
            /// used as a prefix for one file per sensor serial.
            /// </summary>
            public static void CestaPt1000()
            {
                byte block = 0;
                string path = GetPath(parametr);

                double _pt1R = reader.GetDouble("Parametry", "HodnotaOdporuRN");
                // A reference resistance outside 4650 to 4750 is replaced by 4700. A missing value
                // read as 0 therefore becomes 4700, while 4720 is kept.
                if (_pt1R < 4650.0 || _pt1R > 4750.0) _pt1R = 4700.0;

                if (path == "SQL")
                {
                    path = Application.StartupPath + @"\~temp_PT1000.txt";
                    DB.Cidlo_INI(2484307546, path);

                    // If the device has no T4W_PT1000 device, nothing is written and no result is
                    // stored here. That case is then caught by the check at the end.
                    var pt1000 = param.FindZarizeni(TYP.T4W_PT1000) as TEPLOTA_4WDATA;
                    if (pt1000 != null)
                    {
                        param.FlashForWrite = new PARAMTEPLOTA_4W(path, block, _pt1R);
                        // The sensor serial parsed from the file is copied into the device object
                        // before the write, so it is sent along with the parameters.
                        pt1000.VyrobniCisloPT1 = ((PARAMTEPLOTA_4W)param.FlashForWrite).VyrobniCisloCidla1;
                        rd = ExecuteOperationAsync(COMMAND.PACKET_OPERATION_ELCOR_WRITE, SUB_COMMAND.PACKET_OPERATION_WRITE_4W_PT1000_PARAM, new object[] { pt1000, block });
                        frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
                    }
                }
                else
                {
                    // A non-empty path that is not an existing directory stops the step with an
                    // exception. An empty path skips this check.
                    if (!string.IsNullOrEmpty(path) && !Directory.Exists(path)) throw new Exception("Nenalezena data pro PT1000 " + path);

                    // Only analog entries whose object is TEPLOTA_4WDATA are processed, in reverse
                    // list order. Each one stores its own result in the table.
                    foreach (ANALOG_PRO_INICIALIZACI pt1 in paramForm.AnalogProInicializaci.AsEnumerable().Reverse().Where(t => t.Objekt is TEPLOTA_4WDATA))
                    {
                        var pt1000 = pt1.Objekt as TEPLOTA_4WDATA;
                        // The file name is the path joined directly to the serial number, so the
                        // path must end with a separator. For example, "dir\" and serial 12345
                        // give "dir\12345.txt".
                        param.FlashForWrite = new PARAMTEPLOTA_4W(path + pt1.VyrobniCislo.ToString() + ".txt", block, _pt1R);
                        pt1000.VyrobniCisloPT1 = ((PARAMTEPLOTA_4W)param.FlashForWrite).VyrobniCisloCidla1;
                        rd = ExecuteOperationAsync(COMMAND.PACKET_OPERATION_ELCOR_WRITE, SUB_COMMAND.PACKET_OPERATION_WRITE_4W_PT1000_PARAM, new object[] { pt1000, block });
                        frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
                    }
                }

                // If nothing has been recorded for parametr by this point, for example because no
                // sensor was found, the table receives "Neni v parametrech".
                if (string.IsNullOrEmpty(Namereno(parametr))) frm.Uloz_do_table(parametr, "Neni v parametrech");
            }

            public static void FLASH_LOCK()
            {
                // Sends the flash lock command with no data and records its result.
                rd = VanillaExecuteAsync(COMMAND.PACKET_OPERATION_LOCK_FLASH, SUB_COMMAND.NONE, null);
                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            public static void VYMENA_BATERIE()
            {
                // The configured value for parametr is parsed as a byte and cast to BATT_TYPE.
                // Text that is not a number, or a number above 255, throws before any command is
                // sent.
                BATT_TYPE battType = (BATT_TYPE)Convert.ToByte(GetPath(parametr));
                rd = ExecuteOperationAsync(COMMAND.PACKET_OPERATION_START_PROCEDURE_BATTERY_EXCHANGE, SUB_COMMAND.NONE, new object[] { battType });
                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            public static void VYMENA_BAT_MODEMU()
            {
                // Parses the battery type in the same way as VYMENA_BATERIE, but starts the modem
                // battery change command instead.
                BATT_TYPE battType = (BATT_TYPE)Convert.ToByte(GetPath(parametr));
                rd = ExecuteOperationAsync(COMMAND.PACKET_OPERATION_BATTERY_MODEMU_CHANGE, SUB_COMMAND.NONE, new object[] { battType });
                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }
            #endregion
        }
    }
}
