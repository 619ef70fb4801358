/*
 * Supplies the helper steps of an automated device test: calibration arithmetic, reads and writes
 * of the result table that frm.grid is bound to, placeholder substitution in that table, and
 * operator-guided waits for a backup battery and for DIP switches on the unit. The table helpers
 * find a row by its PARAMETR column and read or write HODNOTA, NAMERENO, JEDNOTKA, STAV or PATH,
 * converting numbers through DB.PrevodDleJednotky with the row's unit. The operator waits share
 * one pattern: play a sound, show a message and a blinking picture on frm, poll the device with
 * short delays, and accept a state only when a second read 500 or 700 ms later agrees. The
 * combined switch tests run an OFF phase before an ON phase. Static state shared with other code
 * includes frm, tester, wait and paramKonst.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Data;
using Testovani.Properties;
using Tester;
using GenDB;
using Telves.Comms.Core.Enums;

using PacketGroupPelmelio = Telves.Comms.Core.Drivers.PelmelioII.PacketGroup;
using PELMELIO;
using static GenDB.DB;
using static FTD2XX_NET.FTDI;
using static WAIT_MS_US.Wait;
using static PELMELIO.Pelmelio;
using static Testovani.Properties.Resources;
using static GenDB.DB.TypHlasky;
using static Testovani.Testy;


namespace Testovani
{
    static partial class Testy
    {
        #region AmiTest

        #region TestyParent
        /// <param name="U">Napeti Ax</param>
        private static double KalibZ0q(double U, double dU)
        {
            // U is capped at maxNapeti before it reaches the tester; for example, with maxNapeti
            // 30 a request of 35 is sent as 30. The same value is passed as both voltage arguments
            // of tester.KalibZ0q.
            U = U > maxNapeti ? maxNapeti : U;
            double z0 = tester.KalibZ0q(U, U, dU);
            ChybaTester();
            return z0;
        }
        /// <summary>
        /// Same clamp and call pattern as KalibZ0q, for the Z1 point via tester.KalibZ1q.
        /// </summary>
        private static double KalibZ1q(double U, double dU)
        {
            U = U > maxNapeti ? maxNapeti : U;
            double z1 = tester.KalibZ1q(U, U, dU);
            ChybaTester();
            return z1;
        }
        /// <summary>
        /// Mirrors the measured error around the setpoint: the returned voltage is 2·U − namerU, so
        /// a channel that reads namerU for a request of U is asked for less by the same error.
        /// Example: U = 10 and namerU = 10.4 give 9.6; the deviation of 0.4 is within the default
        /// dU = 1, so 9.6 is returned.
        /// </summary>
        public static double KalibraceU(double U, double namerU, double dU = 1)
        {
            double napeti = 0;
            napeti = U * 2 - namerU;
            double rozdilU = U - napeti;
            // rozdilU equals namerU − U, and both sides are compared as absolute values, so the
            // sign of dU does not matter. With U = 10 and namerU = 11.5, rozdilU = 1.5 exceeds dU
            // = 1, and the exception text reports U, 1.5 and 1 to three decimals.
            if (Math.Abs(rozdilU) > Math.Abs(dU))
            {
                throw new Exception(Resources.ChybaKalibrace + " (U=" + U.ToString("0.###") + "(rozdilU = " + Math.Abs(rozdilU).ToString("0.###") + ") > (dU=" + Math.Abs(dU).ToString("0.###") + "))");
            }
            return napeti;
        }
        #endregion
        #region GridTable
        /// <summary>
        /// True when at least one row has PARAMETR equal to the given name; parametr is placed as
        /// given inside the quotes of the Select filter.
        /// </summary>
        private static bool IsExist(string parametr)
        {
            DataTable tab = (DataTable)frm.grid.DataSource;
            DataRow[] rowArray = tab.Select("PARAMETR = '" + parametr + "'");
            return (rowArray.Length == 0 ? false : true);
        }
        private static string GetPath(string parametr)
        {
            return ObsahBunky("PATH", parametr);
        }
        private static string Namereno(string parametr)
        {
            return ObsahBunky("NAMERENO", parametr);
        }
        private static string Hodnota(string parametr)
        {
            return ObsahBunky("HODNOTA", parametr);
        }
        /// <summary>
        /// Shared by GetPath, Namereno and Hodnota. Unlike the other lookups here, parametr is
        /// upper-cased before the filter is built. Only the first matching row is read, and a
        /// missing row yields an empty string.
        /// </summary>
        private static string ObsahBunky(string sloupec, string parametr)
        {
            string namereno = string.Empty;
            DataTable tab = (DataTable)frm.grid.DataSource;
            DataRow[] rowArray = tab.Select("PARAMETR = '" + parametr.ToUpper() + "'");
            if (rowArray.Length != 0)
            {
                namereno = rowArray[0][sloupec.ToUpper()].ToString();
            }
            return namereno;
        }
        /// <summary>
        /// Reads by row position instead of by parameter; a row_id at or beyond the row count gives
        /// an empty string instead of an exception.
        /// </summary>
        private static string ObsahBunky(string sloupec, int row_id)
        {
            string namereno = string.Empty;
            DataTable tab = (DataTable)frm.grid.DataSource;
            if (tab.Rows.Count > row_id)
                namereno = tab.Rows[row_id][sloupec.ToUpper()].ToString();
            return namereno;
        }
        /// <summary>
        /// Converts the HODNOTA text back to a number through DB.PrevodDleJednotkyZpet, using the
        /// row's JEDNOTKA. A missing row and an empty HODNOTA both give 0, so the result cannot
        /// tell those cases from a stored zero.
        /// </summary>
        private static double HodnotaDouble(string parametr)
        {
            string hod = string.Empty;
            DataTable tab = (DataTable)frm.grid.DataSource;
            DataRow[] rowArray = tab.Select("PARAMETR = '" + parametr + "'");
            if (rowArray.Length != 0)
            {
                hod = rowArray[0]["HODNOTA"].ToString();
                if (!string.IsNullOrEmpty(hod))
                {
                    return DB.PrevodDleJednotkyZpet(hod, rowArray[0]["JEDNOTKA"].ToString());
                }
            }
            return 0;
        }
        /// <summary>
        /// Records a measurement and judges it. The number is formatted for the row's unit with
        /// pocetMist decimals (default 3) and written to NAMERENO. DB.Stav then recomputes STAV
        /// from the table and row, and that value is returned. Unlike the write helpers below, a
        /// missing parameter throws instead of being ignored.
        /// </summary>
        private static bool Namereno(string parametr, double namereno, int pocetMist = 3)
        {
            bool stav = false;
            DataTable tab = (DataTable)frm.grid.DataSource;
            DataRow row = DB.FindDataRowDlePARAMETRU(tab, parametr);
            if (row == null) throw new Exception(Resources.ParametrNenalezen + " (" + parametr + ")");
            string jed = row["JEDNOTKA"].ToString();
            row["NAMERENO"] = DB.PrevodDleJednotky(namereno.ToString(), jed, pocetMist);
            row["STAV"] = DB.Stav(tab, row);
            stav = (bool)row["STAV"];
            return stav;
        }
        /// <summary>
        /// Formats hodnota for the row's unit with pocetMist places and stores it in HODNOTA of the
        /// first matching row. If no row matches, nothing is written and no error is raised.
        /// </summary>
        private static void ZapisHodnotu(string parametr, double hodnota, int pocetMist)
        {
            DataTable tab = (DataTable)frm.grid.DataSource;
            DataRow[] rowArray = tab.Select("PARAMETR = '" + parametr + "'");
            if (rowArray.Length != 0)
            {
                string jed = rowArray[0]["JEDNOTKA"].ToString();
                rowArray[0]["HODNOTA"] = DB.PrevodDleJednotky(hodnota.ToString(), jed, pocetMist);
            }
        }
        /// <summary>
        /// This string overload stores the text unchanged, with no unit conversion; a missing row
        /// is ignored.
        /// </summary>
        private static void ZapisHodnotu(string parametr, string hodnota)
        {
            DataTable tab = (DataTable)frm.grid.DataSource;
            DataRow[] rowArray = tab.Select("PARAMETR = '" + parametr + "'");
            if (rowArray.Length != 0)
            {
                rowArray[0]["HODNOTA"] = hodnota;
            }
        }
        /// <summary>
        /// Same as ZapisHodnotu but writes NAMERENO. STAV is not recomputed here, unlike in
        /// Namereno(string, double, int).
        /// </summary>
        private static void ZapisNamereno(string parametr, double hodnota, int pocetMist)
        {
            DataTable tab = (DataTable)frm.grid.DataSource;
            DataRow[] rowArray = tab.Select("PARAMETR = '" + parametr + "'");
            if (rowArray.Length != 0)
            {
                string jed = rowArray[0]["JEDNOTKA"].ToString();
                rowArray[0]["NAMERENO"] = DB.PrevodDleJednotky(hodnota.ToString(), jed, pocetMist);
            }
        }
        private static void ZapisNamereno(string parametr, string hodnota)
        {
            DataTable tab = (DataTable)frm.grid.DataSource;
            DataRow[] rowArray = tab.Select("PARAMETR = '" + parametr + "'");
            if (rowArray.Length != 0)
            {
                rowArray[0]["NAMERENO"] = hodnota;
            }
        }
        /// <summary>
        /// Returns false when the parameter is absent. Otherwise the STAV cell is cast directly to
        /// bool, so it must already hold a boolean value.
        /// </summary>
        private static bool Stav(string parametr)
        {
            bool stav = false;
            DataTable tab = (DataTable)frm.grid.DataSource;
            DataRow[] rowArray = tab.Select("PARAMETR = '" + parametr + "'");
            if (rowArray.Length != 0)
            {
                stav = (bool)rowArray[0]["STAV"];
            }
            return stav;
        }
        private static string Jednotka(string parametr)
        {
            string namereno = string.Empty;
            DataTable tab = (DataTable)frm.grid.DataSource;
            DataRow[] rowArray = tab.Select("PARAMETR = '" + parametr + "'");
            if (rowArray.Length != 0)
            {
                namereno = rowArray[0]["JEDNOTKA"].ToString();
            }
            return namereno;
        }

        /// <summary>
        /// Normalises the operator-entered board version and copies it into the VER_DPS row when
        /// the table has one.
        /// </summary>
        private static void VER_DPS()
        {
            string parametr = "VER_DPS";

            TextBox textBox_ver = frm.FindControlTextBox("textBox_VER_DPS");
            uint ver;
            if (!string.IsNullOrEmpty(textBox_ver.Text))
            {
                // A parsable unsigned number is rewritten in canonical form, so "007" becomes "7".
                // Anything else, such as "7a" or "-1", clears the box, and an empty value is then
                // stored.
                bool parsni_cislo = uint.TryParse(textBox_ver.Text, out ver);
                textBox_ver.Text = parsni_cislo ? ver.ToString() : string.Empty;
            }
            if (IsExist(parametr)) frm.Uloz_do_table(parametr, textBox_ver.Text);
        }

        /// <summary>
        /// Looks up the board version for the serial number in frm.txtVyrC through
        /// DB.Get_verze_dps. A numeric answer outside 0–255 makes Convert.ToByte throw an
        /// OverflowException; a non-numeric answer throws the VER_DPS error.
        /// </summary>
        private static byte HeliosVER_DPS()
        {
            string verze = DB.Get_verze_dps(frm.txtVyrC.Text);
            if (DB.IsNumeric(verze))
            {
                return Convert.ToByte(verze);
            }
            else
                throw new Exception("VER_DPS neznáma hodnota");
        }
        /// <summary>
        /// Returns the text of textBox_VER_DPS_ONLY when that box exists, otherwise the text of
        /// textBox_VER_DPS, otherwise an empty string; the later check overwrites the earlier one.
        /// Any exception during the lookups is swallowed, and the value collected so far is
        /// returned.
        /// </summary>
        private static string UserVER_DPS()
        {
            string syntetickyvyrc = string.Empty;
            try
            {
                if (frm.FindControlTextBox("textBox_VER_DPS") != null)
                    syntetickyvyrc = frm.FindControlTextBox("textBox_VER_DPS").Text;
                if (frm.FindControlTextBox("textBox_VER_DPS_ONLY") != null)
                    syntetickyvyrc = frm.FindControlTextBox("textBox_VER_DPS_ONLY").Text;

            }
            catch (Exception) { }
            return syntetickyvyrc;

        }

        /// <summary>
        /// Searches the modules listed for the serial number's assembly and returns the version of
        /// the first matching module whose version is numeric; modules with a non-numeric version
        /// are skipped.
        /// </summary>
        private static byte GetVER_DPS_Sestavy()
        {

            string[] comp = DB.SeznamModuluHelios(frm.txtVyrC.Text).ToArray();
            foreach (string item in comp)
            {
                // Characters at positions 2 to 4 of the module identifier are tested with In
                // against "529" and "522". An identifier shorter than five characters makes
                // Substring throw.
                if (In(item.Substring(2, 3), new[] { "529", "522" }))
                {
                    string verze = DB.Get_verze_dps(item);
                    if (DB.IsNumeric(verze))
                        return Convert.ToByte(verze);
                }
            }
            // Reached when no matching module yields a numeric version, including when the module
            // list is empty.
            throw new Exception("VER_DPS neznáma hodnota v sestave");
        }
        #endregion
        /// <summary>
        /// True only when DB.TechBaterky reports success and its verze output is 1. The techBatt
        /// and napevno outputs are read into locals but are not used for the decision.
        /// </summary>
        private static bool JeTechBaterka()
        {
            bool techBatt = false;
            bool napevno = true;
            short verze = 0;
            if (DB.TechBaterky(frm.txtVyrC.Text, ref techBatt, ref napevno, ref verze))
            {
                if (verze == 1) return true; //target verze
            }
            return false;
        }
        /// <summary>
        /// Returns HODNOTA of the first row, or ppz_default when reading it fails for any reason,
        /// such as an empty array or a missing HODNOTA column. A DBNull cell gives an empty string,
        /// not the default.
        /// </summary>
        private static string GetPPZ(DataRow[] dr, string ppz_default)
        {
            try
            {
                string val = dr[0]["HODNOTA"].ToString();
                return val;
            }
            catch (Exception)
            {
                return ppz_default;
            }
        }
        /// <summary>
        /// První řádek tabulky, jehož sloupec column odpovídá regulárnímu výrazu token; jinak null.
        /// </summary>
        static DataRow IdentifikaceFW(ref DataTable table, string column, string token)
        {
            // token is used as a regular expression, not a literal, and DBNull cells compare as
            // the empty string. Rows are scanned in table order, and the first match wins.
            foreach (DataRow dr in table.Rows)
                if (System.Text.RegularExpressions.Regex.IsMatch(dr[column].ToString(), token))
                    return dr;
            return null;
        }
        /// <summary>
        /// Resolves placeholders of the form {KEY} in the PATH column from a DefaultFW.txt file in
        /// the firmware folder. It returns quietly when no PATH contains a brace, when the file is
        /// missing, or when the file is empty.
        /// </summary>
        static void ReplaceFW(ref DataTable table)
        {
            string columnPath = "PATH";
            // As a regex this matches a single '{'. In the LastIndexOf call below, it is the
            // literal two characters backslash and brace.
            string token = @"\{";
            //vyhledavani cesty k firmware
            DataRow drFW = IdentifikaceFW(ref table, columnPath, token);

            if (drFW == null) return;
            // The directory is the first matching PATH up to its last backslash-brace. Example:
            // the PATH "FW\Unit\{MCU}" gives StartupPath + "\FW\Unit\DefaultFW.txt".
            string pathFW = Application.StartupPath + @"\" + drFW[columnPath].ToString().Substring(0, drFW[columnPath].ToString().LastIndexOf(token)) + @"\DefaultFW.txt";
            if (!File.Exists(pathFW)) return;
            string[] FWparams = File.ReadAllLines(pathFW);
            if (FWparams.Length == 0) return;
            foreach (string line in FWparams)
            {
                // Each line has the form KEY=VALUE. Lines without '=' are skipped, and only the
                // text between the first and second '=' is used as VALUE.
                string[] parLine = line.Split('=');
                if (parLine.Length < 2)
                {
                    continue;
                }
                // KEY is used as a regex against PATH, and only the first row it matches is
                // updated. Other rows keep their placeholder.
                drFW = IdentifikaceFW(ref table, columnPath, parLine[0]);
                if (drFW == null)
                {
                    continue;
                }
                // Example: the line "MCU=v2" turns the PATH "FW\Unit\{MCU}" into "FW\Unit\v2". The
                // replacement only changes the row if it contains the literal text {KEY}.
                drFW.SetField<string>(columnPath, drFW[columnPath].ToString().Replace(@"{" + parLine[0] + "}", parLine[1]));
            }
        }
        /// <summary>
        /// Puts the OEM value for serial number vyr_c into every HODNOTA cell that holds exactly
        /// {OEM}. DB.Helios_OEM is queried inside the loop, once per matching row, and not at all
        /// when nothing matches.
        /// </summary>
        public static void ReplaceOEM(string vyr_c)
        {
            DataTable tab = (DataTable)frm.grid.DataSource;
            DataRow[] rowArray = tab.Select("HODNOTA = '" + "{OEM}" + "'");
            foreach (DataRow row in rowArray)
            {
                string OEM = DB.Helios_OEM(vyr_c);
                row.SetField<string>("HODNOTA", OEM); //vlozit OEM
            }
        }

        /// <summary>
        /// Measures the backup battery through MCti, stores the result in NAMERENO and evaluates
        /// STAV. If the first reading fails, the operator is prompted, and readings repeat until
        /// one passes and is confirmed or 50 polls run out. The method does not throw on timeout;
        /// the last NAMERENO and STAV stay in the row for the caller to evaluate.
        /// </summary>
        private static void VlozZalBat(string parametr, int pocetMist)
        {
            double napetiCelkem = 0;
            DataTable tab = (DataTable)frm.grid.DataSource;
            DataRow row = DB.FindDataRowDlePARAMETRU(tab, parametr);
            if (row == null) throw new Exception(Resources.ParametrNenalezen + " (" + parametr + ")");
            string jed = row["JEDNOTKA"].ToString();
            double hod = Convert.ToDouble(row["HODNOTA"]);
            // One-second settle before the first reading.
            wait.ms(1000);
            MCti(out napetiCelkem);
            row["NAMERENO"] = DB.PrevodDleJednotky(napetiCelkem.ToString(), jed, pocetMist);
            row["STAV"] = DB.Stav(tab, row);
            bool stav = (bool)row["STAV"];
            if (!stav)
            {
                DB.Zahraj(VLOZ_BATERII);
                frm.textBoxResult.Text = Resources.VlozBaterii;
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(VLOZ_BATERII);
                MonitorPrint("\r\nČekám na vložení záložní baterie");
                // The countdown runs 50 polls of 300 ms plus measurement time, about 15 seconds or
                // more. The remaining count is printed to the monitor on each pass that does not
                // end in success.
                for (int i = 50; i > 0; i--)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("BEZ_BAT.jpg", "BAT.jpg");
                    wait.ms(300);

                    MCti(out napetiCelkem);
                    row["NAMERENO"] = DB.PrevodDleJednotky(napetiCelkem.ToString(), jed, pocetMist);
                    row["STAV"] = DB.Stav(tab, row);
                    stav = (bool)row["STAV"];


                    // A passing reading is confirmed by a second reading 500 ms later. If that one
                    // fails, the loop continues and the countdown goes on.
                    if (stav)
                    {
                        wait.ms(500);
                        MCti(out napetiCelkem);
                        row["NAMERENO"] = DB.PrevodDleJednotky(napetiCelkem.ToString(), jed, pocetMist);
                        row["STAV"] = DB.Stav(tab, row);
                        stav = (bool)row["STAV"];
                        if (stav)
                        {
                            DB.Zahraj(OK);
                            break;
                        }
                    }
                    MonitorPrint(i.ToString("0") + " ");
                }
                // The prompt text is cleared whether or not the battery was detected. The picture
                // is hidden after the block, whether the first reading passed or failed.
                frm.textBoxResult.Text = string.Empty;
            }
            frm.pictureBoxVysledek.Visible = false;
        }
        /// <summary>
        /// Same flow as VlozZalBat, with the 180 picture pair and a literal not-found message. The
        /// 50-poll limit and the 500 ms confirmation are the same.
        /// </summary>
        private static void VlozZalBat180(string parametr, int pocetMist)
        {
            double napetiCelkem = 0;
            DataTable tab = (DataTable)frm.grid.DataSource;
            DataRow row = DB.FindDataRowDlePARAMETRU(tab, parametr);
            if (row == null) throw new Exception("Parametr (" + parametr + ") nenalezen");
            string jed = row["JEDNOTKA"].ToString();
            double hod = Convert.ToDouble(row["HODNOTA"]);
            wait.ms(1000);
            MCti(out napetiCelkem);
            row["NAMERENO"] = DB.PrevodDleJednotky(napetiCelkem.ToString(), jed, pocetMist);
            row["STAV"] = DB.Stav(tab, row);
            bool stav = (bool)row["STAV"];
            if (!stav)
            {
                DB.Zahraj(VLOZ_BATERII);
                frm.textBoxResult.Text = Resources.VlozBaterii;
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(VLOZ_BATERII);
                MonitorPrint("\r\nČekám na vložení záložní baterie");
                for (int i = 50; i > 0; i--)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("BEZ_BAT180.jpg", "BAT180.jpg");
                    wait.ms(300);

                    MCti(out napetiCelkem);
                    row["NAMERENO"] = DB.PrevodDleJednotky(napetiCelkem.ToString(), jed, pocetMist);
                    row["STAV"] = DB.Stav(tab, row);
                    stav = (bool)row["STAV"];


                    if (stav)
                    {
                        wait.ms(500);
                        MCti(out napetiCelkem);
                        row["NAMERENO"] = DB.PrevodDleJednotky(napetiCelkem.ToString(), jed, pocetMist);
                        row["STAV"] = DB.Stav(tab, row);
                        stav = (bool)row["STAV"];
                        if (stav)
                        {
                            DB.Zahraj(OK);
                            break;
                        }
                    }
                    MonitorPrint(i.ToString("0") + " ");
                }
                frm.textBoxResult.Text = string.Empty;
            }
            frm.pictureBoxVysledek.Visible = false;
        }
        /// <summary>
        /// Measures, in whole seconds, how long the unit takes to answer again after a reset. The
        /// running value is written into the NAMERENO cell of the current grid row.
        /// </summary>
        private static long Wdt(Usb.USB usb)
        {
            long wdt = 0;
            DateTime dt = System.DateTime.Now;
            // Up to ten reset attempts, one second apart, and the tenth failure throws. dt is
            // taken only after a reset call returns, so timing starts from the successful reset.
            for (int i = 0; i < 10; i++)
            {
                frm.DotazStopTest();
                try
                {
                    ResetToshiba(usb);
                    dt = System.DateTime.Now;
                }
                catch (Exception)
                {
                    if (i == 9) throw new Exception(Resources.ToshibaNeodpovida + "(" + usb.Desc + ")");
                    wait.ms(1000);
                    continue;
                }
                break;
            }
            // Sends command 170 up to three times. The first exception ends the sends without
            // failing the method.
            for (int i = 0; i < 3; i++)
            {
                frm.DotazStopTest();
                try
                {
                    Protokol5Toshiba(usb, (VYROBNI_PRIKAZ)170);
                }
                catch (Exception)
                {
                    break;
                }
            }
            DataGridViewCell row = frm.grid.Rows[frm.idRowGrid].Cells["NAMERENO"];
            for (int i = 1; i <= 100; i++)
            {
                // Elapsed time since dt, truncated to whole seconds by the cast, so 12.8 s is
                // stored as 12. It is taken before the request, so the returned value is the time
                // at the start of the attempt that got a reply.
                wdt = (long)(TimeSpan.FromTicks(System.DateTime.Now.Ticks) - TimeSpan.FromTicks(dt.Ticks)).TotalSeconds;
                row.Value = wdt;
                MonitorPrint("\r\nWDT = (" + wdt + ")sec ");
                frm.DotazStopTest();
                try
                {
                    // A non-empty reply ends the measurement; exceptions and empty replies are
                    // ignored, and polling continues. There is no delay between polls other than
                    // the request itself. After 100 attempts, the last elapsed value is returned
                    // without an error.
                    byte[] buffer = ProtPelmelio(usb, PacketGroupPelmelio.Trida3_Preruseni_Data, HESLO_ELG.Prazdne, null);
                    if (buffer.Length > 0) break;
                }
                catch (Exception)
                {
                }
            }
            return wdt;
        }
        /// <summary>
        /// Same measurement as Wdt, but the three sends use OPERACE_READ_SQL, and a reset failure
        /// reports the CPU message.
        /// </summary>
        private static long Wdt_pico(Usb.USB usb)
        {
            long wdt = 0;
            DateTime dt = System.DateTime.Now;
            for (int i = 0; i < 10; i++)
            {
                frm.DotazStopTest();
                try
                {
                    ResetToshiba(usb);
                    dt = System.DateTime.Now;
                }
                catch (Exception)
                {
                    if (i == 9) throw new Exception(Resources.CpuNeodpovida + " (" + usb.Desc + ")");
                    wait.ms(1000);
                    continue;
                }
                break;
            }
            for (int i = 0; i < 3; i++)
            {
                frm.DotazStopTest();
                try
                {
                    Protokol5Toshiba(usb, (VYROBNI_PRIKAZ)OPERACE_READ_SQL);
                }
                catch (Exception)
                {
                    break;
                }
            }
            DataGridViewCell row = frm.grid.Rows[frm.idRowGrid].Cells["NAMERENO"];
            for (int i = 1; i <= 100; i++)
            {
                wdt = (long)(TimeSpan.FromTicks(System.DateTime.Now.Ticks) - TimeSpan.FromTicks(dt.Ticks)).TotalSeconds;
                row.Value = wdt;
                MonitorPrint("\r\nWDT = (" + wdt + ")sec ");
                frm.DotazStopTest();
                try
                {
                    byte[] buffer = ProtPelmelio(usb, PacketGroupPelmelio.Trida3_Preruseni_Data, HESLO_ELG.Prazdne, null);
                    if (buffer.Length > 0) break;
                }
                catch (Exception)
                {
                }
            }
            return wdt;
        }
        /// <summary>
        /// Requires the low four bits of Modbus register 72 on module AdrModul to read zero. The
        /// operator is prompted, and the method throws if the bits are still non-zero after about
        /// ten seconds.
        /// </summary>
        private static void PrepOffAMR3(Usb.USB usb, byte AdrModul)
        {
            long time = 0;
            // The first read is retried up to ten times, one second apart. Later reads in the
            // prompt loop are not wrapped in try, so a communication error there propagates to the
            // caller.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    frm.DotazStopTest();
                    MODBUS.Modbus.CtiRegModbusTunel(usb, out time, AdrModul, 72, 1, false);
                }
                catch (Exception)
                {
                    if (i == 9) throw new Exception(Resources.ToshibaNeodpovida + " (" + usb.Desc + ")");
                    wait.ms(1000);
                    continue;
                }
                break;
            }

            // Only the low four bits of the register matter, and zero is the state this method
            // waits for. Example: 0x25 masks to 0x05, so two of the four bits are still set.
            if (!((byte)time & 0x0F).Equals(0))
            {
                DB.Zahraj(DB.TypHlasky.PREPINACE_NEJSOU_OFF);

                frm.textBoxResult.Text = Resources.PrepinaceOff;
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.PREPINACE_NEJSOU_OFF);
                // 100 polls of 100 ms plus read time. A zero nibble must hold on a second read 700
                // ms later before the loop ends.
                for (int i = 100; i > 0; i--)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("Dip_OFF.bmp", "Dip_free.bmp");
                    wait.ms(100);
                    MODBUS.Modbus.CtiRegModbusTunel(usb, out time, AdrModul, 72, 1, false);
                    if (((byte)time & 0x0F).Equals(0))
                    {
                        wait.ms(700);
                        // Read again after 700 ms to confirm that the switches have settled.
                        MODBUS.Modbus.CtiRegModbusTunel(usb, out time, AdrModul, 72, 1, false);
                        if (((byte)time & 0x0F).Equals(0))
                        {
                            DB.Zahraj(OK);
                            break;
                        }
                    }
                }
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
                // The last read decides the outcome; if its nibble is still non-zero, the method
                // throws PrepinaceNejsouOff.
                if (!((byte)time & 0x0F).Equals(0))
                    throw new Exception(Resources.PrepinaceNejsouOff);
            }
        }
        /// <summary>
        /// Two-phase check of the same four bits: first all must read zero, then all must read
        /// 0x0F. The result is true only when both phases confirm. A failed first phase skips the
        /// second and returns false without an exception.
        /// </summary>
        private static bool TestPrepAMR3(Usb.USB usb, byte AdrModul)
        {
            long time = 0;
            // This local OK hides the OK imported from DB.TypHlasky, which is why the sound calls
            // below spell out DB.TypHlasky.OK.
            bool OK = true;
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    frm.DotazStopTest();
                    MODBUS.Modbus.CtiRegModbusTunel(usb, out time, AdrModul, 72, 1, false);
                }
                catch (Exception)
                {
                    if (i == 9) throw new Exception(Resources.ToshibaNeodpovida + " (" + usb.Desc + ")");
                    wait.ms(1000);
                    continue;
                }
                break;
            }
            // The prompt sound plays on every call, even when the bits already read zero.
            DB.Zahraj(DB.TypHlasky.PREPINACE_NEJSOU_OFF);
            if (!((byte)time & 0x0F).Equals(0))
            {
                frm.textBoxResult.Text = Resources.PrepinaceOff;
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.PREPINACE_NEJSOU_OFF);
                for (int i = 100; i > 0; i--)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("Dip_OFF.bmp", "Dip_free.bmp");
                    wait.ms(100);
                    // OK is reset on each poll and set only on a confirmed reading, so a timeout
                    // leaves it false. If the first read was already zero, this loop is skipped
                    // and OK stays true.
                    OK = false;
                    MODBUS.Modbus.CtiRegModbusTunel(usb, out time, AdrModul, 72, 1, false);
                    if (((byte)time & 0x0F).Equals(0))
                    {
                        wait.ms(700);
                        MODBUS.Modbus.CtiRegModbusTunel(usb, out time, AdrModul, 72, 1, false);
                        if (((byte)time & 0x0F).Equals(0))
                        {
                            DB.Zahraj(DB.TypHlasky.OK);
                            OK = true;
                            break;
                        }
                    }
                }
            }
            if (OK)
            {
                frm.textBoxResult.Text = Resources.PrepinaceOn;
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.PREPINACE_NEJSOU_OFF);
                for (int i = 100; i > 0; i--)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("Dip_ON.bmp", "Dip_free.bmp");
                    wait.ms(100);
                    OK = false;
                    MODBUS.Modbus.CtiRegModbusTunel(usb, out time, AdrModul, 72, 1, false);
                    // All four low bits must be set; for example, 0x07 means one bit is still
                    // clear.
                    if (((byte)time & 0x0F).Equals(0x0F))
                    {
                        wait.ms(700);
                        MODBUS.Modbus.CtiRegModbusTunel(usb, out time, AdrModul, 72, 1, false);
                        if (((byte)time & 0x0F).Equals(0x0F))
                        {
                            DB.Zahraj(DB.TypHlasky.OK);
                            OK = true;
                            break;
                        }
                    }
                }
            }
            frm.pictureBoxVysledek.Visible = false;
            frm.textBoxResult.Text = string.Empty;
            return OK;
        }

        /// <summary>
        /// Waits up to 70 polls of 200 ms for both the service and metrology flags from
        /// ReadSYSTEMDATAKONST to read false. The outputs carry the last reading, so true means
        /// that switch was still on. paramKonst is overwritten with every read, and DipOn is not
        /// used in this phase.
        /// </summary>
        private static void TestPrep_pElcorOFF(Usb.USB usb, out bool result_serv, out bool result_mtrl, string DipFree, string DipOff, string DipOn)
        {
            paramKonst = ReadSYSTEMDATAKONST(usb);
            DB.Zahraj(DB.TypHlasky.PREPINACE_NEJSOU_OFF);
            result_serv = paramKonst.PrepinacServisni;
            result_mtrl = paramKonst.PrepinacMetrologicky;
            if (result_serv || result_mtrl)
            {
                frm.textBoxResult.Text = Resources.PrepinaceOff;
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.PREPINACE_NEJSOU_OFF);
                for (int i = 70; i > 0; i--)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage(DipOff, DipFree);
                    wait.ms(200);
                    paramKonst = ReadSYSTEMDATAKONST(usb);
                    result_serv = paramKonst.PrepinacServisni;
                    result_mtrl = paramKonst.PrepinacMetrologicky;
                    // Both flags must read false twice, 700 ms apart, before the loop stops early.
                    if (!result_serv && !result_mtrl)
                    {
                        wait.ms(700);
                        paramKonst = ReadSYSTEMDATAKONST(usb);
                        result_serv = paramKonst.PrepinacServisni;
                        result_mtrl = paramKonst.PrepinacMetrologicky;
                        if (!result_serv && !result_mtrl)
                        {
                            DB.Zahraj(DB.TypHlasky.OK);
                            break;
                        }
                    }
                }
            }
            frm.pictureBoxVysledek.Visible = false;
            frm.textBoxResult.Text = string.Empty;
        }//TestPrep_pElcorOFF
        /// <summary>
        /// Counterpart of TestPrep_pElcorOFF that waits for both flags to read true; here an output
        /// of true means success.
        /// </summary>
        private static void TestPrep_pElcorON(Usb.USB usb, out bool result_serv, out bool result_mtrl, string DipFree, string DipOff, string DipOn)
        {
            paramKonst = ReadSYSTEMDATAKONST(usb);
            DB.Zahraj(DB.TypHlasky.PREPINACE_NEJSOU_OFF);
            result_serv = paramKonst.PrepinacServisni;
            result_mtrl = paramKonst.PrepinacMetrologicky;
            if (!result_serv || !result_mtrl)
            {
                frm.textBoxResult.Text = Resources.PrepinaceOn;
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.PREPINACE_NEJSOU_OFF);
                for (int i = 70; i > 0; i--)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage(DipOn, DipFree);
                    wait.ms(200);
                    paramKonst = ReadSYSTEMDATAKONST(usb);
                    result_serv = paramKonst.PrepinacServisni;
                    result_mtrl = paramKonst.PrepinacMetrologicky;
                    if (result_serv && result_mtrl)
                    {
                        wait.ms(700);
                        paramKonst = ReadSYSTEMDATAKONST(usb);
                        result_serv = paramKonst.PrepinacServisni;
                        result_mtrl = paramKonst.PrepinacMetrologicky;
                        if (result_serv && result_mtrl)
                        {
                            DB.Zahraj(DB.TypHlasky.OK);
                            break;
                        }
                    }
                }
            }
            frm.pictureBoxVysledek.Visible = false;
            frm.textBoxResult.Text = string.Empty;
        }//TestPrep_pElcorON
        /// <summary>
        /// Runs the OFF phase and then the ON phase. The ON phase runs even if the OFF phase timed
        /// out.
        /// </summary>
        private static void TestPrep_pElcor(Usb.USB usb, out bool result_serv, out bool result_mtrl, string DipFree, string DipOff, string DipOn)
        {
            bool result_serv_OFF = true, result_mtrl_OFF = true;
            bool result_serv_ON = false, result_mtrl_ON = false;

            TestPrep_pElcorOFF(usb, out result_serv_OFF, out result_mtrl_OFF, DipFree, DipOff, DipOn);
            TestPrep_pElcorON(usb, out result_serv_ON, out result_mtrl_ON, DipFree, DipOff, DipOn);
            // A switch passes only if it read false after the OFF phase and true after the ON
            // phase. Example: service false then true gives true; metrology still true after the
            // OFF phase gives false, whatever the ON phase read.
            result_serv = !result_serv_OFF && result_serv_ON;
            result_mtrl = !result_mtrl_OFF && result_mtrl_ON;
        }//TestPrep_pElcor
        /// <summary>
        /// Checks two switches reported in bits 6 and 7 of the keyboard byte from Protokol5Toshiba.
        /// In the OFF phase both bits must be set, and in the ON phase both must be clear. Each
        /// output is true when its switch had no failed phase.
        /// </summary>
        private static void TestPrep_mElcor(Usb.USB usb, out bool result_u, out bool result_v)
        {
            TEST_PROT5 rst = new TEST_PROT5() { flags = 0x00, keyboard = 0 };
            bool presU = true;//6
            int chyb_u = 0;
            bool presV = true;//7
            int chyb_v = 0;
            byte bit6 = BYT.BIT6, bit7 = BYT.BIT7;
            // The initial read uses command 0x01 and is retried up to ten times. If frm.StopTest
            // is already set, the loop exits and rst keeps keyboard 0.
            for (int i = 0; i < 10; i++)
            {
                if (frm.StopTest) break;
                try
                {
                    rst = Protokol5Toshiba(usb, 0x01);
                }
                catch (Exception)
                {
                    if (i == 9) throw new Exception(Resources.ToshibaNeodpovida + " (" + usb.Desc + ")");
                    wait.ms(1000);
                    continue;
                }
                break;
            }
            DB.Zahraj(DB.TypHlasky.PREPINACE_NEJSOU_OFF);
            // Entered unless both bits are already set. When it is skipped, presU and presV stay
            // true and no OFF error is counted.
            if (!(rst.keyboard & (bit6 | bit7)).Equals(bit6 | bit7))
            {
                frm.textBoxResult.Text = Resources.PrepinaceOff;
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.PREPINACE_NEJSOU_OFF);
                for (int i = 70; i > 0; i--)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("Dip_OFF.bmp", "Dip_free.bmp");
                    wait.ms(200);
                    rst = Protokol5Toshiba(usb, 10);
                    presU = (rst.keyboard & bit6).Equals(bit6);
                    presV = (rst.keyboard & bit7).Equals(bit7);
                    if (presU && presV)
                    {
                        wait.ms(700);
                        rst = Protokol5Toshiba(usb, 10);
                        presU = (rst.keyboard & bit6).Equals(bit6);
                        presV = (rst.keyboard & bit7).Equals(bit7);
                        if (presU && presV)
                        {
                            DB.Zahraj(DB.TypHlasky.OK);
                            break;
                        }
                    }
                }
                // Counts an OFF-phase timeout for each switch, based on the last poll.
                if (!presU) chyb_u += 1;
                if (!presV) chyb_v += 1;
            }

            // The ON phase runs if at least one switch passed the OFF phase. When both timed out,
            // it is skipped, and each switch already has one error.
            if (presU || presV)
            {
                frm.textBoxResult.Text = Resources.PrepinaceOn;
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.PREPINACE_NEJSOU_OFF);
                for (int i = 70; i > 0; i--)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("Dip_ON.bmp", "Dip_free.bmp");
                    wait.ms(200);
                    rst = Protokol5Toshiba(usb, 10);
                    // From here, presU and presV mean the bit is clear. Example: keyboard 0x40
                    // leaves bit 6 set, so presU is false and the loop keeps waiting.
                    presU = (rst.keyboard & bit6).Equals(0);
                    presV = (rst.keyboard & bit7).Equals(0);
                    if (presU && presV)
                    {
                        wait.ms(700);
                        rst = Protokol5Toshiba(usb, 10);
                        presU = (rst.keyboard & bit6).Equals(0);
                        presV = (rst.keyboard & bit7).Equals(0);
                        if (presU && presV)
                        {
                            DB.Zahraj(DB.TypHlasky.OK);
                            break;
                        }
                    }
                }
                if (!presU) chyb_u += 1;
                if (!presV) chyb_v += 1;
            }
            frm.pictureBoxVysledek.Visible = false;
            frm.textBoxResult.Text = string.Empty;
            // Example: the OFF phase ends with U passed and V failed, and the ON phase ends with
            // both bits clear. Then chyb_u = 0 and chyb_v = 1, so result_u is true and result_v is
            // false.
            result_u = chyb_u.Equals(0);
            result_v = chyb_v.Equals(0);

        }
        /// <summary>
        /// Tries the given baud rates in order until ReadDatCas succeeds on the converter found by
        /// the HIE family description. The port is left open at the first working rate. If no rate
        /// works, the method returns with the port closed and no error.
        /// </summary>
        private static void ZistiRychlostHIE(Usb.USB usbC, uint[] rychlosti)
        {
            foreach (uint item in rychlosti)
            {
                try
                {
                    usbC.Open_Desc(usbC.Find_Family_Desc("HIE"), (uint)item); //je chyba pokud USB konvertor neobsahuje tuto description
                    ReadDatCas(usbC);
                    break;
                }
                catch
                {
                    // Closes a port left open by a failed read so the next rate can reopen it.
                    if (usbC.IsOpen) usbC.Close();
                    continue;
                }
            }
        }

        /// <summary>
        /// Requires bits 6 and 7 of the keyboard byte to be clear. The operator is prompted for up
        /// to 70 polls of 200 ms, and the method throws PrepinaceNejsouOn if either bit is still
        /// set.
        /// </summary>
        private static void PrepON(Usb.USB usb)
        {
            TEST_PROT5 rst = new TEST_PROT5() { flags = 0x00, keyboard = 0 };
            byte bit6 = BYT.BIT6, bit7 = BYT.BIT7;
            // The first read has no retry, so a communication error goes straight to the caller.
            rst = Protokol5Toshiba(usb, 10);
            if (!(rst.keyboard & (bit6 | bit7)).Equals(0))
            {
                DB.Zahraj(DB.TypHlasky.PREPINACE_NEJSOU_OFF);
                frm.textBoxResult.Text = Resources.PrepinaceOn;
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.PREPINACE_NEJSOU_OFF);
                for (int i = 70; i > 0; i--)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("Dip_ON.bmp", "Dip_free.bmp");
                    wait.ms(200);
                    rst = Protokol5Toshiba(usb, 10);
                    if ((rst.keyboard & (bit6 | bit7)).Equals(0))
                    {
                        wait.ms(700);
                        rst = Protokol5Toshiba(usb, 10);
                        if ((rst.keyboard & (bit6 | bit7)).Equals(0))
                        {
                            DB.Zahraj(DB.TypHlasky.OK);
                            // The message is cleared only on success; on timeout it stays on
                            // screen while the exception is raised.
                            frm.textBoxResult.Text = string.Empty;
                            break;
                        }
                    }
                }
            }
            frm.pictureBoxVysledek.Visible = false;
            // Decided by the last reading taken, which is the 700 ms confirmation read whenever
            // the loop made one.
            if (!(rst.keyboard & (bit6 | bit7)).Equals(0))
                throw new Exception(Resources.PrepinaceNejsouOn);
        }
        #endregion
    }
}
