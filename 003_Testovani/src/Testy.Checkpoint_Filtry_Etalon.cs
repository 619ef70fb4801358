/*
 * Supports a production test and parametrization run over one device, keyed by the serial number
 * in frm.txtVyrC. Parametry resets shared state and requires a factory HASP key. It then reads all
 * device parameters through the driver and loads the ini settings. It selects the grid rows to run
 * and dispatches each unmeasured row by its PARAMETR name. LoadCheckpoint resumes a recent
 * unfinished run: it replays stored values into the grid and returns a row filter that starts at
 * the CHECKPOINT row. OcistiTesty drops test rows that do not apply to the connected hardware, and
 * CheckEtalon checks calibration age. The static fields at the end (frm, param, paramKonst,
 * channelHIE) are shared by all of these methods.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;
using GenDB;
using KeyManager;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Linq;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Drivers;
using Telves.Comms.Core.Communication;
using static Telves.Comms.Core.DataFabric.PARAM;

namespace Testovani
{
    internal static partial class Testy
    {
        // Checkpoint temperate
        public static string LoadCheckpoint(string vyr_c, int id_operace_por_cislo)
        {
            // A stored run is resumed only if its record is at most this many minutes old.
            const double pocet_minut = 10.0f;                     // kolik minut check-point musi proběhnout
            int por_cislo = 0;

            // An empty result means no filter, so nothing is replayed and the caller's own row
            // selection decides what runs.
            if (frm.checkBoxOpravar.Checked) //v rezimu opravar musi rozpoznavat kde ma zacit
                return "";

            // The source is XML or the database, depending on DB.IsXML(). Only row 0 of the result
            // is checked below.
            DataTable Table = DB.IsXML() ? DB.T_TestListXML(vyr_c) : DB.GetDataTable(DB.T_TestList(vyr_c, id_operace_por_cislo), DB.Con);
            // No resume if there is no record, if STAV of row 0 is true, or if DATCAS is more than
            // 10 minutes ago. For example, a record written 12 minutes ago gives 12 > 10, so the
            // result is "". DateTime.Parse throws if DATCAS is not a parsable date.
            if (Table.Rows.Count.Equals(0) || Table.Rows[0]["STAV"].Equals(true) ||
                (DateTime.Now - DateTime.Parse(Table.Rows[0]["DATCAS"].ToString())).TotalMinutes > pocet_minut)
                return "";

            // načíst ekvivalent parametru CHECKPOINT
            object _id_test = Table.Rows[0]["ID_VYROBA_TEST"].ToString();
            // Loads the stored parameter values of that test record.
            DataTable Table1 = DB.IsXML() ? DB.T_TestValuesXML(_id_test.ToString()) : DB.GetDataTable(DB.T_TestValues(_id_test.ToString()), DB.Con);
            // The scan stops at the first row whose STAV is false. por_cislo therefore comes only
            // from CHECKPOINT rows inside the leading run of passed rows, and it stays 0 if none
            // is reached.
            for (int i = 0; i < Table1.Rows.Count; i++)
            {
                if (!Table1.Rows[i].Field<bool>("STAV"))
                    break;

                // If several CHECKPOINT rows are passed, the last one seen wins.
                if (Table1.Rows[i].Field<string>("PARAMETR") == "CHECKPOINT")
                    por_cislo = Table1.Rows[i].Field<int>("POR_CISLO");
            }
            // prehrat udaje do TAB_PARAMETR
            for (int i = 0; i < por_cislo; i++)
            {
                // Replay ends at the checkpoint row itself, so neither CHECKPOINT nor anything
                // after it is copied into the grid.
                if (por_cislo == Table1.Rows[i].Field<int>("POR_CISLO"))
                    break;

                // Puts the stored measured value back into the form's table, so Parametry later
                // sees the row as already measured and skips it.
                frm.Uloz_do_table(Table1.Rows[i]["PARAMETR"].ToString(), Table1.Rows[i]["NAMERENO"].ToString());
                // The grid is redrawn only on rows 0, 20, 40 and so on, to show progress without a
                // repaint per row.
                if (i % 20 == 0)
                    frm.grid.Refresh();
            }
            // The result is a DataTable.Select filter. For example, a checkpoint at POR_CISLO 35
            // gives "POR_CISLO >= 35", so the rerun starts at the checkpoint row.
            return por_cislo > 0 ? "POR_CISLO >= " + por_cislo.ToString() : "";
        }

        /// <summary>
        /// Returns true when any line of the ignore file beside the executable contains vyr_c. It
        /// is a substring match, so a line holding a longer number that includes vyr_c also counts.
        /// A missing file means nothing is ignored.
        /// </summary>
        public static bool IsIgnoredSN(string vyr_c)
        {
            string path = Application.StartupPath + "\\TestPristroje_Ignore_VYR_C.txt";
            if (System.IO.File.Exists(path))
            {
                // The whole file is read again on every call.
                string[] lines = System.IO.File.ReadAllLines(path);
                return lines.Any(x => x.Contains(vyr_c)); //predpokada ze radky jsou v XX-YYYYYYY-ZZ formatu
            }
            else
                return false;
        }

        /// <summary>
        /// Passes the integer value of ID_OPERACE_POR_CISLO to the form. If the parameter is absent
        /// or not an integer, nothing happens and no error is raised.
        /// </summary>
        public static void TestReference()
        {
            string _parametr = "ID_OPERACE_POR_CISLO";
            if (IsExist(_parametr))
            {
                int ID_OPERACE;
                if (int.TryParse(Hodnota(_parametr), out ID_OPERACE))
                {
                    frm.TAB_PARAMETR_POR_CISLO(ID_OPERACE);
                }
            }
        }
        static double maxNapeti = 15;    // max povolené napájecí napětí

        /// <summary>
        /// Runs the Telves parametrization for the current serial number and records OK or the
        /// numeric result code under TELVES_PARAM1.
        /// </summary>
        private static void TELVES_PARAM1()
        {
            string _parametr = "TELVES_PARAM1";
            // The open state is saved first so that only ports open before the run are reopened
            // afterwards.
            bool isOpenC0 = usbC0.IsOpen;
            bool isOpenC1 = usbC1.IsOpen;

            // A return value of 6 reports that this serial number has already completed the
            // operation, so nothing is run. The er delegate passed here returns its text
            // unchanged.
            if (DB.PovolenyTestHelios(frm.txtVyrC.Text, OPERACE_PARAMETRIZACE1, er) == 6) // kontrola pred testem
            {
                Testy.MonitorPrint("\r\nVyrobní číslo " + frm.txtVyrC.Text + " již má splněnu tuto operaci!");
            }
            else
            {
                // uzavrit port C0 a C1
                if (isOpenC0)
                    usbC0.Close();
                // Both ports stay closed for the whole duration of telves.Run().
                if (isOpenC1)
                    usbC1.Close();
                
                // The Telves run writes to the same monitor and uses the serial number typed in
                // the form.
                Telves telves = new Telves();
                telves.monitor = monitor;
                telves.VyrC = frm.txtVyrC.Text;
                // Zero means success; any other value is treated as a failure code.
                int result = telves.Run();

                // znovu otevrit port C0 a C1
                if (isOpenC0)
                    usbC0.Open_Desc(usbC0.Desc, usbC0.Baude);
                // Reopens the port with the descriptor and baud rate it held before it was closed.
                if (isOpenC1)
                    usbC1.Open_Desc(usbC1.Desc, usbC1.Baude);

                // The result is stored before any exception, so the grid shows the code even when
                // the step fails.
                if (result == 0)
                    frm.Uloz_do_table(_parametr, "OK");
                else
                {
                    // A failing code is written as its number, and then the step throws so the run
                    // stops.
                    frm.Uloz_do_table(_parametr, result.ToString());
                    throw new Exception("Chyba pri parametrizaci1");
                }
            }
        }

        /// <summary>
        /// Reads the production info block from the device; a Display code of 128 or 129 counts as
        /// a segment display.
        /// </summary>
        private static bool IsSegmentDisp(Usb.USB usb)
        {
            VyrobniInformaceFabric vyrInfo = PELMELIO.Pelmelio.ReadVyrInfo(usb, PacketGroup.VYR_INFO);
            return vyrInfo.Display == 128 || vyrInfo.Display == 129;
        }

        /// <summary>
        /// Matches a module test name of the form "#" + four hex digits + optional modification +
        /// "_" + test. For example, "#9001A_X" gives kod "9001A", ID 0x9001 and modification "A",
        /// matched against Modifikace. "#9001X2_Y" gives ".2", matched as regex "^.2" against
        /// CisloModifikace, so X works as a one-character wildcard.
        /// </summary>
        private static EEPROM.WRITE_M24C01.T_moduleInfo_ID0 NajdiModule(string parametr, List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0> moduly)
        {
            if (parametr[0] == '#')
            {
                string kod = parametr.Split('_')[0].Substring(1);
                // The appended space lets Substring(4) succeed when kod is exactly four
                // characters. That space trims away, giving an empty modification and an ID-only
                // match.
                string modifikace = (kod + " ").Substring(4).Replace('X', '.').Trim();
                // The first four characters are parsed as hex; a shorter or non-hex code throws.
                ushort moduleID = Convert.ToUInt16(kod.Substring(0, 4), 16);
                switch (modifikace.Length)
                {
                    case 0:
                        return moduly.Find(x => x.moduleID == moduleID);
                    case 1:
                        return moduly.Find(x => x.moduleID == moduleID && x.Modifikace == modifikace[0]);
                    default:
                        return moduly.Find(x => x.moduleID == moduleID &&
                                                x.CisloModifikace.Length >= modifikace.Length &&
                                                Regex.IsMatch(x.CisloModifikace, "^" + modifikace));
                }
            }
            // Names without a leading '#' give default(T), the same value List.Find returns when
            // nothing matches.
            return default(EEPROM.WRITE_M24C01.T_moduleInfo_ID0);
        }

        /// <summary>
        /// Builds a readable list such as "0x9001 A:name, " for each module, keeping the trailing
        /// separator. X4 gives four upper-case hex digits.
        /// </summary>
        private static string ListNepouziteModuly(List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0> modulyOK)
        {
            string seznam = "";
            foreach (EEPROM.WRITE_M24C01.T_moduleInfo_ID0 modul in modulyOK)
                seznam += "0x" + modul.moduleID.ToString("X4") + " " + modul.Modifikace.ToString() + ":" + modul.moduleNameStr + ", ";
            return seznam;
        }

        /// <summary>
        /// Handles display tags written as "_#" suffixes. It returns the base name, or "" to drop
        /// the row: "_#G" rows are dropped on segment displays, and "_#S" rows on the other kind.
        /// For example, "TEST_#S" with segmentovyDisplej false gives "".
        /// </summary>
        private static string MakeVersionFilter2(string parametr, bool segmentovyDisplej)
        {
            // IndexOf > 0 leaves a name that starts with "_#" untouched.
            if (parametr.IndexOf("_#") > 0)
            {
                string[] casti = parametr.Split(new string[] { "_#" }, StringSplitOptions.None);
                parametr = casti[0];
                // Contains compares whole segments, so only a segment exactly equal to "G" or "S"
                // counts.
                if (casti.Contains("G") && segmentovyDisplej)
                    parametr = "";
                if (casti.Contains("S") && !segmentovyDisplej)
                    parametr = "";
            }
            return parametr;
        }

        /// <summary>
        /// Works like the display filter, but for the battery tags. "_#NC" rows are dropped when a
        /// technology battery is fitted, and "_#TC" rows when it is not.
        /// </summary>
        private static string MakeTechBatFilter(string parametr, bool techbat)
        {
            if (parametr.IndexOf("_#NC") > 0 || parametr.IndexOf("_#TC") > 0)
            {
                // Once either tag is present, every "_#" suffix is cut. A display tag in the same
                // name is then no longer seen by the later display filter.
                string[] casti = parametr.Split(new string[] { "_#" }, StringSplitOptions.None);
                parametr = casti[0];
                if (casti.Contains("NC") && techbat)
                    parametr = "";
                if (casti.Contains("TC") && !techbat)
                    parametr = "";
            }
            return parametr;
        }

        /// <summary>
        /// Deletes every row whose PARAMETR equals row_name. Iterating backwards keeps the indices
        /// still to be visited valid after a removal.
        /// </summary>
        private static void TableRemoveByName(DataTable table, string row_name)
        {
            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                if (table.Rows[i]["PARAMETR"].Equals(row_name))
                    table.Rows.Remove(table.Rows[i]);
            }
        }

        /// <summary>
        /// Filters the test table in place and returns the same instance. The order is battery
        /// tags, display tags, module tests, missing sensors, then modem power rows. Each pass
        /// walks backwards so that rows can be removed safely.
        /// </summary>
        private static DataTable OcistiTesty(DataTable table, List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0> moduly, bool segmentovyDisplej)
        {
            bool techBaterka = JeTechBaterka();
            // Working copy of the modules; each module matched by a test row is taken out of it.
            List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0> nepouzite = moduly.ToList();

            // filtr technologicke baterie
            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                // The stripped name is written back, so later passes see the name without its
                // battery tag.
                table.Rows[i]["PARAMETR"] = MakeTechBatFilter(table.Rows[i]["PARAMETR"].ToString(), techBaterka);
                if (table.Rows[i]["PARAMETR"].Equals(string.Empty))
                    table.Rows.Remove(table.Rows[i]);
            }

            // filtr typu displeje
            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                table.Rows[i]["PARAMETR"] = MakeVersionFilter2(table.Rows[i]["PARAMETR"].ToString(), segmentovyDisplej);
                if (table.Rows[i]["PARAMETR"].Equals(string.Empty))
                    table.Rows.Remove(table.Rows[i]);
            }

            // testy modulu
            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                string p = table.Rows[i]["PARAMETR"].ToString();
                if (p.Length > 0 && p[0] == '#')
                {
                    EEPROM.WRITE_M24C01.T_moduleInfo_ID0 modul = NajdiModule(p, moduly);
                    // A result with a zero moduleID and zero AdrModul counts as not found, and the
                    // row for the absent module is removed.
                    if (modul.moduleID != 0 || modul.AdrModul != 0)
                    {
                        // Removes every entry with the same ID, modification letter and
                        // modification number, so duplicate modules are all consumed by one test.
                        nepouzite.RemoveAll(m => m.moduleID == modul.moduleID &&
                                                 m.Modifikace == modul.Modifikace &&
                                                 m.CisloModifikace == modul.CisloModifikace);
                        // Strips the "#code_" prefix. For example, "#9001A_TEST" becomes "TEST". A
                        // name without '_' gives IndexOf -1 and is left unchanged.
                        table.Rows[i]["PARAMETR"] = p.Remove(0, p.IndexOf('_') + 1);
                    }
                    else
                        table.Rows.Remove(table.Rows[i]);
                }
            }
            // Throws only when some modules lack a test but not all of them do. For example, with
            // 3 modules and 1 matched, 2 != 3 throws. With no module matched, or no modules at
            // all, the run goes on.
            if (nepouzite.Count > 0 && nepouzite.Count != moduly.Count)
                throw new Exception("Tieto moduly nemajú test " + ListNepouziteModuly(nepouzite));

            // testy chybejicich cidel
            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                string p = table.Rows[i]["PARAMETR"].ToString();
                // A row is dropped when its name mentions TLAKn or TEMPn but the parameter tree
                // has no "pn" or "tn" designation. That makes this pass depend on param already
                // holding the device read.
                bool chybiCidlo = (PELMELIO.Pelmelio.NajdiOznaceni(param, "p1") == null && p.Contains("TLAK1")) ||
                                  (PELMELIO.Pelmelio.NajdiOznaceni(param, "p2") == null && p.Contains("TLAK2")) ||
                                  (PELMELIO.Pelmelio.NajdiOznaceni(param, "p3") == null && p.Contains("TLAK3")) ||
                                  (PELMELIO.Pelmelio.NajdiOznaceni(param, "p4") == null && p.Contains("TLAK4")) ||
                                  (PELMELIO.Pelmelio.NajdiOznaceni(param, "t1") == null && p.Contains("TEMP1")) ||
                                  (PELMELIO.Pelmelio.NajdiOznaceni(param, "t2") == null && p.Contains("TEMP2")) ||
                                  (PELMELIO.Pelmelio.NajdiOznaceni(param, "t3") == null && p.Contains("TEMP3")) ||
                                  (PELMELIO.Pelmelio.NajdiOznaceni(param, "t4") == null && p.Contains("TEMP4"));
                if (chybiCidlo)
                    table.Rows.Remove(table.Rows[i]);
            }

            // externi napajeni modemu
            List<ushort> modem = new List<ushort>() { 0x9000, 0x9001, 0x9002, 0x9003, 0x9004, 0x9005, 0x9006, 0x9007, 0x9008, 0x9009 };
            // The EXT_PWR_MOD rows survive only when module 0xF00A and at least one module with an
            // ID from 0x9000 to 0x9009 are both present.
            if (!moduly.Any(x => x.moduleID == 0xF00A) || !moduly.Any(x => modem.Contains(x.moduleID)))
            {
                for (int i = table.Rows.Count - 1; i >= 0; i--)
                {
                    if (table.Rows[i]["PARAMETR"].ToString() == "EXT_PWR_MOD_ERR" ||
                        table.Rows[i]["PARAMETR"].ToString() == "EXT_PWR_MOD_OK")
                        table.Rows.Remove(table.Rows[i]);
                }
            }

            // In repair mode the form marks which rows will be tested before the grid is updated.
            if (frm.checkBoxOpravar.Checked)
                frm.OznacTestujRegistry(table);
            frm.UpdateDataGrid(table);
            return table;
        }

        /// <summary>
        /// Checks that the calibration standard of the current assembly is still within its allowed
        /// time, and records OK or Err under parametr.
        /// </summary>
        private static void CheckEtalon(string parametr)
        {
            DataTable etalon = DB.GetEtalon(frm.id_sestava);
            if (etalon == null || etalon.Rows.Count == 0)
                throw new Exception("Chybí záznam o etalonu pro sestavu:" + frm.id_sestava.ToString());

            DateTime datum = DateTime.Parse(etalon.Rows[0]["DATCAS"].ToString());
            int doba = int.Parse(etalon.Rows[0]["DOBA"].ToString());
            // Casting to int truncates partial minutes.
            int uplynulo = (int)(DateTime.Now - datum).TotalMinutes;
            // A retired standard is forced to 9999 minutes, so it fails unless DOBA exceeds 9999.
            if ((bool)etalon.Rows[0]["VYRAZENO"])
                uplynulo = 9999;

            MonitorPrint("\r\nEtalon " + etalon.Rows[0]["VYR_C"]);
            MonitorPrint("\r\nDatum testu " + etalon.Rows[0]["DATCAS"]);
            MonitorPrint("\r\nUplynula doba " + uplynulo.ToString() + " minut (potrebne " + doba.ToString() + " minut)");
            // For example, a standard tested 30 minutes ago with DOBA 60 gives 30 < 60, so "OK".
            // Stav then reads the stored state back, and a false state throws.
            frm.Uloz_do_table(parametr, uplynulo < doba ? "OK" : "Err");
            if (!Stav(parametr))
                throw new Exception("Prošlá kalibrace etalonu");
        }

        /// <summary>
        /// Layout is 50 slots of 8 bytes for IDs 801–850, giving 400 bytes. Each slot holds a
        /// 2-byte little-endian ID followed by the password. The password starts at offset+2 and
        /// is cut to 6 bytes, so it stays within its own slot.
        /// </summary>
        private static byte[] CollectHesla(IniReaderModem ini)
        {
            byte[] data = new byte[400];
            int offset = 0;
            for (int id = 801; id < 851; id++)
            {
                byte[] heslo = Encoding.ASCII.GetBytes(ini.GetValue("Hesla", id.ToString("D")));
                // BitConverter gives the int in machine byte order; the first two bytes are the
                // low ones on little-endian hosts. For example, 801 = 0x0321 is stored as 0x21,
                // 0x03.
                Buffer.BlockCopy(BitConverter.GetBytes(id), 0, data, offset, 2);
                Buffer.BlockCopy(heslo, 0, data, offset + 2, Math.Min(heslo.Length, 6));
                // Bytes after a short password stay zero. The last slot, for ID 850, starts at 49
                // * 8 = 392 and ends at byte 399.
                offset += 8;
            }
            return data;
        }

        /// <summary>
        /// Packs seven key slots of 17 bytes each into a 119-byte buffer. Each slot is a 1-byte ID
        /// followed by a 16-byte key.
        /// </summary>
        private static byte[] CollectKeys(IniReaderModem ini)
        {
            byte[] data = new byte[119];
            int offset = 0;
            for (int id = 1; id <= 7; id++)
            {
                string hodnota = ini.GetValue("Klice", id.ToString("D"));
                byte[] klic = new byte[16];
                // The value "Generovan" asks for a freshly generated key; any other value is
                // handed to StrHehToBytes to fill klic.
                if (hodnota == "Generovan")
                    klic = KeyManager.ClassKeyManager.GenerateKeys(1)[0];
                else
                    Myarray.MyArray.StrHehToBytes(ref klic, hodnota);
                // Only the lowest byte of the ID is stored, which is enough for IDs 1 to 7.
                Buffer.BlockCopy(BitConverter.GetBytes(id), 0, data, offset, 1);
                // A key longer than 16 bytes is cut to 16, and a shorter one leaves zeros. The
                // slots start at 0, 17 and so on up to 102, so the last byte written is 118.
                Buffer.BlockCopy(klic, 0, data, offset + 1, Math.Min(klic.Length, 16));
                offset += 17;
            }
            return data;
        }
        
        #region VyrobniParametrizace
        public static partial class VyrobniParametrizace
        {
            public static void Parametry()
            {
                // The finally block always hides the progress bar, breaks any driver operation,
                // closes the tester and re-raises a recorded driver error.
                try
                {
                    // Init
                    reader = null;
                    // Shared state is reset at the start of each run; driver?.Restart below
                    // tolerates driver still being null.
                    driver = null;
                    souborDT = null;
                    hesla = new PasswordsFabric();
                    heslaOld = new Password_ID[2];
                    klice = new CryptKeysFabric();
                    rd = new structReadData();
                    UserReqList = new List<MyProgressChangedEventArgs>();
                    paramForm = null;

                    frm.progressBar.Visible = true;
                    frm.progressBarLabel.Visible = true;
                    // table is the grid's own data source, so replayed values and measurements
                    // show up directly in the grid.
                    table = (DataTable)frm.grid.DataSource;

                    // The HASP check throws before InitSerial, so without a factory key no serial
                    // setup or device read takes place.
                    KeyManager.ClassKeyManager.SetStorage("SQL", "");
                    PELMELIO.Pelmelio.RealHASP();
                    if (!(AHoHASP.HASP.HaspInfo.VariantaSW == AHoHASP.HASP.HASP_Info.VARIANT_SW.Factory))
                        throw new Exception("Výrobní nastavení jen s továrním klíčem.");

                    // Reg event
                    RegisterUserReq(frm, new UserRequest(UserReq), EventReturn.Fail);

                    // InitSerial runs before the first ExecuteOperationAsync call, which uses
                    // driver.
                    InitSerial();

                    // Read all params
                    souborDT = ExecuteOperationAsync(COMMAND.MODBUS, SUB_COMMAND.MODBUS_READ_ALL, null).souborDT;
                    // paramKonst and param come from the full Modbus read; OcistiTesty and the
                    // PARAMETRS section rely on them.
                    paramKonst = souborDT.constParam;
                    param = souborDT.treeStructure;
                    // paramOld is a second TreeStructure, built from the PARAM and CONST groups of
                    // the same read.
                    paramOld = new TreeStructure(souborDT.Get(PacketGroup.PARAM), new SYSTEMDATAKONST(souborDT.Get(PacketGroup.CONST)));
                    id_zakazka = NajdiZakazku(frm.txtVyrC.Text);
                    nazev_pristroje = NajdiTypPristroje(frm.txtVyrC.Text);

                    // Init IniReader
                    INI_PARAM(NajdiIniSoubor());

                    NEIMPLEMENTOVANE();

                    // prepracovat registry pro rezim opravar                
                    if (frm.checkBoxOpravar.Checked)
                    {
                        // In repair mode the rows are marked for testing by their POR_CISLO and
                        // the grid is refreshed before selection.
                        frm.OznacTestujRegistryPorCislo(table);
                        frm.UpdateDataGrid(table);
                    }

                    // načist checkpoint
                    string extraWhere = LoadCheckpoint(frm.txtVyrC.Text, frm.id_operace_por_cislo);
                    // With the TESTUJ column visible, only marked rows run. Otherwise the
                    // checkpoint filter applies, and an empty filter selects every row.
                    DataRow[] allRow = table.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : extraWhere);
                    foreach (DataRow table_Row in allRow)
                    {
                        parametr = table_Row["PARAMETR"].ToString();

                        // Rows already measured are skipped, and that includes the rows
                        // LoadCheckpoint replayed.
                        if (string.IsNullOrEmpty(parametr) ||           // prazdny radek
                            !string.IsNullOrEmpty(Namereno(parametr)))  // uz je naměřený
                            continue;

                        frm.Blikej_gridem(parametr);
                        driver?.Restart();
                        // rd is recreated for each row, so the error check in finally sees only
                        // the last row's data.
                        rd = new structReadData();

                        // Names not listed fall to default and do nothing, so their rows stay
                        // unmeasured.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "CHECKPOINT":
                                SaveCheckpoint();
                                break;
                            case "INFO_OBRAZEK":
                                InfoObrazek(Hodnota(parametr), GetPath(parametr));
                                break;
                            // ID_ZAKAZKA has no action here.
                            case "ID_ZAKAZKA":
                                break;
                            case "VERZE":
                                // Records the version of the running executable.
                                frm.Uloz_do_table(parametr, Assembly.GetEntryAssembly().GetName().Version.ToString());
                                break;
                            case "COM_PORT":
                                // An empty value is stored when no HIE channel is set.
                                frm.Uloz_do_table(parametr, channelHIE == null ? "" : channelHIE.CommunicationInterface.ToString());
                                break;
                            case "UZIVATEL_VYRC":
                                UZIVATEL_VYRC();
                                break;
                            case "KontrolovatVC":
                                KontrolovatVC();
                                break;
                            case "SERV_PREP":
                                SERV_PREP();
                                break;
                            case "MTRL_PREP":
                                MTRL_PREP();
                                break;
                            case "WRITE_TIME":
                                WRITE_TIME();
                                break;
                            case "READ_TIME":
                                READ_TIME();
                                break;
                            case "VYCTENI_VSEHO_DO_SQL":
                                VYCTENI_VSEHO_DO_SQL();
                                break;
                            case "VYCTI_HESLA_KLICE":
                                VYCTI_HESLA_KLICE();
                                break;
                            case "NAHRAT_FW":
                                NAHRAT_FW(Testy.GetPath(parametr));
                                break;
                            case "NAHRAT_DOCASNY_FW":
                                NAHRAT_DOCASNY_FW(Testy.GetPath(parametr));
                                break;
                            case "NAHRAT_MSP":
                                NAHRAT_MSP(Testy.GetPath(parametr));
                                break;
                            case "NAHRAT_KLAVESNICI":
                                NAHRAT_KLAVESNICI(Testy.GetPath(parametr));
                                break;
                            // All of these module names share one loader and pass it the row's
                            // value and path.
                            case "NAHRAT_MODUL_HF":
                            case "NAHRAT_MODUL_INDEXER":
                            case "NAHRAT_MODUL_SCR3":
                            case "NAHRAT_MODUL_NAMUR3":
                            case "NAHRAT_MODUL_EXT1":
                            case "NAHRAT_MODUL_EXT2":
                            case "NAHRAT_MODUL_AI":
                            case "NAHRAT_MODUL_AO":
                            case "NAHRAT_MODUL_SELNEZO":
                            case "NAHRAT_MODUL_TMR":
                                NAHRAT_MODUL(Hodnota(parametr), Testy.GetPath(parametr));
                                break;
                            // All four names run the same parameter upload.
                            case "NAHRAT_PARAM":
                            case "DoplnDoParametruSIM":
                            case "DoplnDoParametruVCaKorekci":
                            case "DoplnDoParametruInformacePlynomeru":
                                NAHRAT_PARAM();
                                break;
                            case "Adresy1DigitCidla":
                                Adresy1DigitCidla();
                                break;
                            case "NAHRAT_KLICE":
                                NAHRAT_KLICE();
                                break;
                            case "NAHRAT_HESLA":
                                NAHRAT_HESLA();
                                break;
                            case "NULOVAT_DATOVE_ARCHIVY":
                                NULOVAT_DATOVE_ARCHIVY();
                                break;
                            case "NULOVAT_ARCHIV_NASTAVENI":
                                NULOVAT_ARCHIV_NASTAVENI();
                                break;
                            case "NULOVAT_SOUCTOVY_STATUS":
                                NULOVAT_SOUCTOVY_STATUS();
                                break;
                            case "NULOVAT_STATUS_NASTAVENI":
                                NULOVAT_STATUS_NASTAVENI();
                                break;
                            case "NULOVAT_TOVARNI":
                                NULOVAT_TOVARNI();
                                break;
                            case "NULOVAT_OBJEMY_ZAKLADNI":
                                NULOVAT_OBJEMY_ZAKLADNI();
                                break;
                            case "NULOVAT_OBJEMY_ZAKLADNI2":
                                NULOVAT_OBJEMY_ZAKLADNI2();
                                break;
                            case "NULOVAT_OBJEMY_NAHRADNI":
                                NULOVAT_OBJEMY_NAHRADNI();
                                break;
                            case "NULOVAT_OBJEMY_TARIFNI":
                                NULOVAT_OBJEMY_TARIFNI();
                                break;
                            case "ZMAZ_VYR_CISLO":
                                ZMAZ_VYR_CISLO();
                                break;
                            case "NASTAV_VYR_CISLO":
                                NASTAV_VYR_CISLO();
                                break;
                            case "ZAPIS_REST_MODEMU":
                                ZAPIS_REST_MODEMU();
                                break;
                            case "ZAPIS_HWINFO":
                                ZAPIS_HWINFO();
                                break;
                            case "ZAPIS_HWPARTNER":
                                ZAPIS_HWPARTNER();
                                break;
                            case "CestaPt1000":
                                CestaPt1000();
                                break;
                            case "SouborKorekcePlynomeru":
                                SouborKorekcePlynomeru();
                                break;
                            case "GenerovatKliceDSfG":
                                GenerovatKliceDSfG();
                                break;
                            case "VymazatKliceDSfG":
                                VymazatKliceDSfG();
                                break;
                            case "InicializovatDLMS":
                                InicializovatDLMS();
                                break;
                            case "FLASH_LOCK":
                                FLASH_LOCK();
                                break;
                            case "VYMENA_BATERIE":
                                VYMENA_BATERIE();
                                break;
                            case "VYMENA_BAT_MODEMU":
                                VYMENA_BAT_MODEMU();
                                break;
                            case "InicializovatModemu":
                                InicializovatModemu();
                                break;
                            case "DEVICE_RESET":
                                DEVICE_RESET();
                                break;
                            case "HARD_DEVICE_RESET":
                                HARD_DEVICE_RESET();
                                break;
                            case "CEKEJ_SEKUNDY":
                                CEKEJ_SEKUNDY();
                                break;
                            case "POVOLIT_KEYT":
                                POVOLIT_KEYT();
                                break;
                            case "PARAM_XML":
                                PARAM_XML();
                                break;
                            case "ZapisDoSQL_Valdabex":
                                ZapisDoSQL_Valdabex();
                                break;
                            case "Status":
                                Status();
                                break;
                            case "Kontrola":
                                Kontrola();
                                break;
                            case "Podsestava":
                                Podsestava();
                                break;
                            case "INI_PARAM_AFTER":
                                INI_PARAM_AFTER();
                                break;
                            case "ZmenaRychlostiPred":
                                ZmenaRychlostiPred();
                                break;
                            default:
                                break;
                        }
                    }
                }
                finally
                {
                    // Adds the "Exception" row whether or not the run succeeded.
                    AppendRowUnique("Exception", "Chybova hlaska", "", "", "");
                    frm.progressBar.Visible = false;
                    frm.progressBarLabel.Visible = false;

                    // Stops any driver operation still in progress before the tester is closed.
                    driver?.Break_Operation(null);
                    Testy.Tester_Close();

                    // The driver error is re-raised as a plain Exception after cleanup. A throw
                    // here replaces any exception already leaving the try block.
                    if (rd.error?.Message != null)
                        throw new Exception(rd.error.Message);
                }
            }

            /// <summary>
            /// Runs driver.ExecuteOperation through ThreadExecutor.Execute and returns its
            /// structReadData.
            /// </summary>
            public static structReadData ExecuteOperationAsync(COMMAND command, SUB_COMMAND subCommand = 0, object[] inputObjects = null)
            {
                return ThreadExecutor.Execute(() => driver.ExecuteOperation(command, subCommand, inputObjects));
            }

            /// <summary>
            /// Same as ExecuteOperationAsync, but calls the driver's VanillaExecute with a single
            /// data object.
            /// </summary>
            public static structReadData VanillaExecuteAsync(COMMAND command, SUB_COMMAND subCommand = 0, object data = null)
            {
                return ThreadExecutor.Execute(() => driver.VanillaExecute(command, subCommand, data));
            }

            public static void SetParametr(string _parametr,
                                    PelmelioIIDriver _driver = null,
                                    IniReader _reader = null,
                                    ContentDT _souborDT = null)
            {
            }

            /// <summary>
            /// Handles driver requests. A close event returns Fail. Queue messages are stored in
            /// UserReqList and answered with Retry. ProgressInfo updates the progress bar;
            /// everything else also gets Retry.
            /// </summary>
            static EventReturn UserReq(object sender, MyProgressChangedEventArgs Argumenty)
            {
                // Close event
                if (Argumenty.TypeCommError == CommErrorEvent.Close)
                    return EventReturn.Fail;

                // Otevrene fronty
                if (Argumenty.TypeMessage == TYPEMESSAGE.QueueOperation ||
                    Argumenty.TypeMessage == TYPEMESSAGE.QueueData)
                {
                    // Pridat do fronty
                    UserReqList.Add(Argumenty);
                    return EventReturn.Retry;
                }

                // Progress
                if (Argumenty.DataObject is ProgressInfo)
                    frm.Invoke(new Action(() =>
                    {
                        // Runs inside frm.Invoke, so the progress controls are changed on the
                        // form's UI thread.
                        ProgressInfo info = (ProgressInfo)Argumenty.DataObject;
                        // TotalSteps and ActualStep are cast to int for the ProgressBar.
                        frm.progressBar.Maximum = (int)info.TotalSteps;
                        frm.progressBar.Value = (int)info.ActualStep;
                        frm.progressBarLabel.Text = info.Percent.ToString("D") + "% (" + info.Action + ")";
                        frm.progressBarLabel.Refresh();
                    }));

                return EventReturn.Retry;
            }
        }
        #endregion

        #region PARAMETRS
        /// <summary>
        /// Returns text unchanged and ignores typ and plusText; TELVES_PARAM1 passes it to
        /// PovolenyTestHelios.
        /// </summary>
        internal static string er(string text, DB.TypHlasky typ, bool plusText)
        {
            return text;
        }
        const float OFFSET_RSRP = 140;
        /// <summary>
        /// 31 / 140 ≈ 0.2214, so a value of 140 scales to 31.
        /// </summary>
        const float KOEF_RSRP = 31 / OFFSET_RSRP;
        const float OFFSET_RSRQ = 20;
        /// <summary>
        /// 31 / 20 = 1.55, so a value of 20 scales to 31.
        /// </summary>
        const float KOEF_RSRQ = 31 / OFFSET_RSRQ;
        const float MAX_RSSI = 31;
        const float MIN_RSSI = 14;
        const string SIGNAL_4G = "^SMONI";

        /// <summary>
        /// Shared form used by every helper here; it must be set before any of them runs.
        /// </summary>
        public static FormTest frm = null;
        static WAIT_MS_US.Wait wait = new WAIT_MS_US.Wait();
        static ModbusPPZ.ModbusDevice modbus = new ModbusPPZ.ModbusDevice();
        /// <summary>
        /// Stays null until a channel is assigned; the COM_PORT step checks for that.
        /// </summary>
        static ICommunicationChannel channelHIE = null;
        internal static SYSTEMDATAKONST paramKonst = null;
        /// <summary>
        /// Device parameter tree that Parametry fills from the full read; OcistiTesty looks up
        /// sensor designations in it.
        /// </summary>
        internal static TreeStructure param = null;
        internal static ActualStructure okam = null;
        #endregion
    }
}
