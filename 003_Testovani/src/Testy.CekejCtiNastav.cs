/*
 * Reads measurements through the tester and judges them against limits kept in the DataTable bound
 * to frm.grid, and wraps the tester's multiplexer, output, serial and calibration calls. Every
 * wrapper calls ChybaTester straight after its tester call. The measuring loops read through MCti
 * or tester.MCti every takt_ms, write each value or derived value into the NAMERENO column and the
 * result of GenDB.DB.Stav into STAV. The waiting variants stop early on success or, when a hold
 * time is given, switch to a shorter hold window and return the status of its last reading. Limit
 * pairs are two rows whose names differ only in a MIN or MAX suffix, found by trimming the MIN
 * row's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// Cekani az bude namerena hodnota v mezich MIN a ...MAX zadanych v konfiguracnim souboru, volano s parametrema, ktere se kodem definuji
        /// </summary>
        private static bool CekejNaInterval(string parametrMIN, out double namereno, double delitel, int pocetMist, long takt_ms, long timeOut_ms, long jesteMer_ms, bool delitHodnotu = true)
        {
            double n_namereno = double.NaN;
            // pocetMereni is an integer count of readings: timeOut_ms = 1000 and takt_ms = 300
            // give 3 readings, and the remainder is dropped. takt_ms = 0 throws
            // DivideByZeroException. A timeOut_ms below takt_ms gives 0, so the loop is skipped,
            // namereno stays NaN and false is returned.
            long citac = 0, pocetMereni = timeOut_ms / takt_ms;
            // b_jesteMer is captured before jesteMer_ms is zeroed inside the loop, so it still
            // says that a hold window was requested after that window has started, which stops
            // later successes from breaking out.
            bool b_jesteMer = jesteMer_ms > 0;
            bool ok = false;
            // The rows come from the DataTable bound to frm.grid, so every NAMERENO and STAV
            // written below lands in that shared table. A data source of another type throws
            // InvalidCastException here.
            DataTable dt = (DataTable)frm.grid.DataSource;
            DataRow dr = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametrMIN);
            if (dr == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMIN + ")");

            // The MAX row name drops the last three characters of the MIN name and appends "MAX",
            // e.g. "U_OUT_MIN" becomes "U_OUT_MAX". A name shorter than three characters throws
            // ArgumentOutOfRangeException, and the dropped suffix is not checked.
            string parametrMAX = parametrMIN.Substring(0, parametrMIN.Length - 3).ToString() + "MAX";
            DataRow drMAX = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametrMAX);
            if (drMAX == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMAX + ")");

            // min and max only feed the start message; the pass or fail decision comes from
            // GenDB.DB.Stav on each row.
            double min = Convert.ToDouble(dr["HODNOTA"]);
            double max = Convert.ToDouble(drMAX["HODNOTA"]);
            string jednotkaMIN = dr["JEDNOTKA"].ToString();
            string jednotkaMAX = drMAX["JEDNOTKA"].ToString();
            MonitorPrint("\r\nStart CekejNaInterval min = (" + min.ToString() + jednotkaMIN + "), max = (" + max.ToString() + jednotkaMAX + "), takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + "), jesteMer_ms = (" + jesteMer_ms.ToString() + ")");

            for (citac = 0; citac < pocetMereni; citac++)
            {
                MCti(out n_namereno);
                // The raw reading is divided by delitel before the limit check when delitHodnotu
                // is true.
                if (delitHodnotu) n_namereno /= delitel;
                // The same reading is formatted separately with each row's unit and pocetMist, and
                // NAMERENO is written before Stav is called on that row, so the row is up to date
                // when it is evaluated.
                dr["NAMERENO"] = GenDB.DB.PrevodDleJednotky(n_namereno.ToString(), jednotkaMIN, pocetMist);

                dr["STAV"] = GenDB.DB.Stav(dt, dr);
                drMAX["NAMERENO"] = GenDB.DB.PrevodDleJednotky(n_namereno.ToString(), jednotkaMAX, pocetMist);
                drMAX["STAV"] = GenDB.DB.Stav(dt, drMAX);
                // Both rows must pass. STAV holds Stav's result as an object and is cast back to
                // bool, so it must be a boolean.
                ok = (bool)dr["STAV"] && (bool)drMAX["STAV"];

                if (ok)
                {
                    if (b_jesteMer)
                    {
                        if (jesteMer_ms > 0)
                        {
                            // The first pass inside both limits swaps the rest of the timeout for
                            // a hold window. With jesteMer_ms = 300 and takt_ms = 100, pocetMereni
                            // becomes 3 and citac is reset to 0, which the for step turns into 1,
                            // so two more readings follow. Zeroing jesteMer_ms makes this happen
                            // once. From then on neither success nor failure ends the loop early,
                            // and ok is the status of the window's last reading.
                            pocetMereni = jesteMer_ms / takt_ms;
                            jesteMer_ms = 0;
                            citac = 0;
                        }
                    }
                    else
                    {
                        // Without a hold window the first pass inside the limits returns at once,
                        // skipping the pause.
                        break;
                    }
                }
                // The pause follows the reading, so each pass takes the read time plus takt_ms.
                // The printed seconds come from the counter, not the clock, and start again from
                // the beginning after the hold reset.
                wait.ms(takt_ms);
                MonitorPrint(((citac + 1) * takt_ms / 1e3).ToString("0.#") + "s ");
            }
            // namereno is the last reading, already divided when delitHodnotu is set, not an
            // average.
            namereno = n_namereno;
            MonitorPrint("\r\nEnd CekejNaInterval (" + parametrMIN + " = " + dr["NAMERENO"].ToString() + jednotkaMIN + ")");
            return (ok);
        }

        /// <summary>
        /// Cekani az bude namerena hodnota v mezich MIN a ...MAX zadanych v konfiguracnim souboru, volano s parametrema parametrMIN, adresa
        /// </summary>
        private static bool CekejNaInterval(string parametrMIN, out double namereno, int pocetMist, long takt_ms, long timeOut_ms, long jesteMer_ms, ModbusPPZ.ADDR adresa)
        {
            double n_namereno = double.NaN;
            double pruchod = 0;
            long citac = 0, pocetMereni = timeOut_ms / takt_ms;
            bool b_jesteMer = jesteMer_ms > 0;
            bool ok = false;
            DataTable dt = (DataTable)frm.grid.DataSource;
            DataRow dr = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametrMIN);
            if (dr == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMIN + ")");

            string parametrMAX = parametrMIN.Substring(0, parametrMIN.Length - 3).ToString() + "MAX";
            DataRow drMAX = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametrMAX);
            if (drMAX == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMAX + ")");

            double min = Convert.ToDouble(dr["HODNOTA"]);
            double max = Convert.ToDouble(drMAX["HODNOTA"]);
            string jednotkaMIN = dr["JEDNOTKA"].ToString();
            string jednotkaMAX = drMAX["JEDNOTKA"].ToString();
            MonitorPrint("\r\nStart CekejNaInterval min = (" + min.ToString() + jednotkaMIN + "), max = (" + max.ToString() + jednotkaMAX + "), takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + "), jesteMer_ms = (" + jesteMer_ms.ToString() + ")");

            for (citac = 0; citac < pocetMereni; citac++)
            {
                // The reading goes to the module at adresa and is not divided. pruchod receives
                // both the minimum and maximum outputs and is never used.
                tester.MCti(out n_namereno, out pruchod, out pruchod, adresa);
                // ChybaTester is called here directly because this overload bypasses the MCti
                // wrapper that does it.
                ChybaTester();

                dr["NAMERENO"] = GenDB.DB.PrevodDleJednotky(n_namereno.ToString(), jednotkaMIN, pocetMist);
                dr["STAV"] = GenDB.DB.Stav(dt, dr);
                drMAX["NAMERENO"] = GenDB.DB.PrevodDleJednotky(n_namereno.ToString(), jednotkaMAX, pocetMist);
                drMAX["STAV"] = GenDB.DB.Stav(dt, drMAX);
                ok = (bool)dr["STAV"] && (bool)drMAX["STAV"];

                // The hold logic matches the first overload: the first pass within both limits
                // replaces the remaining count with jesteMer_ms / takt_ms, and the final reading
                // decides the result.
                if (ok)
                {
                    if (b_jesteMer)
                    {
                        if (jesteMer_ms > 0)
                        {
                            pocetMereni = jesteMer_ms / takt_ms;
                            jesteMer_ms = 0;
                            citac = 0;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                wait.ms(takt_ms);
                MonitorPrint(((citac + 1) * takt_ms / 1e3).ToString("0.#") + "s ");
            }
            namereno = n_namereno;
            MonitorPrint("\r\nEnd CekejNaInterval (" + parametrMIN + " = " + dr["NAMERENO"].ToString() + jednotkaMIN + ")");
            return (ok);
        }

        /// <summary>
        /// Cekani az bude namerena hodnota soucasti rovnosti s definovanou v konfiguracnim souboru
        /// </summary>
        private static bool CekejNaHodnotu(string parametr, out double namereno, int pocetMist = 3, long takt_ms = 100, long timeOut_ms = 3000, long jesteMer_ms = 300)
        {
            double n_namereno = double.NaN;
            // With the defaults, 3000 / 100 gives 30 readings; a hold of 300 / 100 resets the
            // count to 3, leaving two more readings after the first success.
            long citac = 0, pocetMereni = timeOut_ms / takt_ms;
            bool b_jesteMer = jesteMer_ms > 0;
            bool ok = false;
            DataTable dt = (DataTable)frm.grid.DataSource;
            DataRow dr = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametr);
            if (dr == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametr + ")");

            string jednotka = dr["JEDNOTKA"].ToString();
            // PODMINKA and HODNOTA are only printed here; the comparison itself is left to Stav on
            // this single row.
            MonitorPrint("\r\nStart CekejNaHodnotu (" + parametr + " " + dr["PODMINKA"].ToString() + " " + dr["HODNOTA"].ToString() + jednotka + "), takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + "), jesteMer_ms = (" + jesteMer_ms.ToString() + ")");

            for (citac = 0; citac < pocetMereni; citac++)
            {
                MCti(out n_namereno);
                dr["NAMERENO"] = GenDB.DB.PrevodDleJednotky(n_namereno.ToString(), jednotka, pocetMist);
                dr["STAV"] = GenDB.DB.Stav(dt, dr);
                // Only one row is judged here, unlike the MIN and MAX pair in CekejNaInterval.
                ok = (bool)dr["STAV"];
                if (ok)
                {
                    if (b_jesteMer)
                    {
                        if (jesteMer_ms > 0)
                        {
                            pocetMereni = jesteMer_ms / takt_ms;
                            jesteMer_ms = 0;
                            citac = 0;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                wait.ms(takt_ms);
                MonitorPrint(((citac + 1) * takt_ms / 1e3).ToString("0.#") + "s ");
            }
            namereno = n_namereno;
            MonitorPrint("\r\nEnd CekejNaHodnotu (" + parametr + " = " + dr["NAMERENO"].ToString() + jednotka + ")");
            return (ok);
        }

        /// <summary>
        /// Takes a fixed number of readings with no early exit, updating NAMERENO and STAV of one
        /// row each pass. No status is returned, so callers must read STAV from the row.
        /// </summary>
        private static void MerHodnotu(string parametr, out double namereno, int pocetMist, long takt_ms, long timeOut_ms)
        {
            double n_namereno = double.NaN;
            long citac = 0, pocetMereni = timeOut_ms / takt_ms;
            DataTable dt = (DataTable)frm.grid.DataSource;
            DataRow dr = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametr);
            if (dr == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametr + ")");

            string jednotka = dr["JEDNOTKA"].ToString();
            MonitorPrint("\r\nStart MerHodnotu (" + parametr + " " + jednotka + "), takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + ")");

            DateTime now = DateTime.Now;
            // expectedTime is an absolute deadline advanced by takt_ms each pass, so the wait
            // covers only the rest of the period. With takt_ms = 100 and a 30 ms read it waits
            // about 70 ms. After a 150 ms read it does not wait, and the next deadline is already
            // closer, so the schedule catches up instead of drifting.
            DateTime expectedTime = DateTime.Now.AddMilliseconds(takt_ms);
            for (citac = 0; citac < pocetMereni; citac++)
            {
                MCti(out n_namereno);
                dr["NAMERENO"] = GenDB.DB.PrevodDleJednotky(n_namereno.ToString(), jednotka, pocetMist);
                dr["STAV"] = GenDB.DB.Stav(dt, dr);
                now = DateTime.Now;
                if (expectedTime > now)
                {
                    // The cast truncates fractional milliseconds, so each wait can be up to 1 ms
                    // short.
                    wait.ms((long)(expectedTime - now).TotalMilliseconds);
                }
                expectedTime = expectedTime.AddMilliseconds(takt_ms);
                MonitorPrint(((citac + 1) * takt_ms / 1e3).ToString("0.#") + "s ");
            }
            // The result is the last reading taken, not an average of the series.
            namereno = n_namereno;
            MonitorPrint("\r\nEnd CekejNaHodnotu (" + parametr + " = " + dr["NAMERENO"].ToString() + jednotka + ")");
        }

        /// <summary>
        /// Ctení průměrné hodnoty
        /// </summary>
        private static void CtiPrumer(out double prumer_namereno, long takt_ms = 100, long timeOut_ms = 500)
        {
            MonitorPrint("\r\nStart CtiPrumer takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + ")");
            double n_namereno = double.NaN;
            double sum_namereno = 0;
            long citac = 0;
            // The default 500 / 100 gives five readings; the pause follows every reading,
            // including the last.
            for (citac = 0; citac < timeOut_ms / takt_ms; citac++)
            {
                MCti(out n_namereno);
                // A single NaN reading makes the sum, and therefore the average, NaN.
                sum_namereno += n_namereno;
                wait.ms(takt_ms);
                MonitorPrint(((citac + 1) * takt_ms / 1e3).ToString("0.#") + "s ");
            }
            // After the loop citac equals the number of readings taken. When none were taken the
            // division is 0 / 0 and gives NaN.
            prumer_namereno = sum_namereno / (citac);
            MonitorPrint("\r\nEnd CtiPrumer namereno = (" + prumer_namereno.ToString() + ")");
        }


        /// <summary>
        /// Collects up to timeOut_ms / takt_ms readings. After each one it averages the newest
        /// pocetOK values with outliers removed, writes that average into both limit rows, and
        /// stops once at least pocetOK readings exist and both rows pass.
        /// </summary>
        private static void CtiPrumerBezExtremu(string parametrMIN, out double prumer_namereno, int pocetMist, long takt_ms, long timeOut_ms, double sigma, byte pocetOK)
        {
            MonitorPrint("\r\nStart CtiPrumerBezExtremu takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + "), sigma = (" + sigma.ToString() + ")");
            // lidlisthodnot keeps every raw reading; hodnotybeze is rebuilt from it on each pass.
            List<double> lidlisthodnot = new List<double>();
            List<double> hodnotybeze = new List<double>();
            double n_namereno = double.NaN;
            double prumer = double.NaN;
            double sigma1 = 0;
            DataTable dt = (DataTable)frm.grid.DataSource;
            DataRow dr = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametrMIN);
            if (dr == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMIN + ")");

            string parametrMAX = parametrMIN.Substring(0, parametrMIN.Length - 3).ToString() + "MAX";
            DataRow drMAX = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametrMAX);
            if (drMAX == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMAX + ")");

            double min = Convert.ToDouble(dr["HODNOTA"]);            
            double max = Convert.ToDouble(drMAX["HODNOTA"]);
            string jednotkaMIN = dr["JEDNOTKA"].ToString();
            string jednotkaMAX = drMAX["JEDNOTKA"].ToString();

            for (int citac = 0; citac < timeOut_ms / takt_ms; citac++)
            {
                MCti(out n_namereno);
                lidlisthodnot.Add(n_namereno);
                wait.ms(takt_ms);
                MonitorPrint(((citac + 1) * takt_ms / 1e3).ToString("0.#") + "s ");
                // This keeps the newest pocetOK readings: with 7 readings and pocetOK = 5, Skip(2)
                // keeps readings 3 to 7, and with fewer readings than pocetOK all are kept.
                hodnotybeze = lidlisthodnot.Skip(Math.Max(0, lidlisthodnot.Count - pocetOK)).ToList();
                prumer = hodnotybeze.Sum() / hodnotybeze.Count;
                // This is the population standard deviation, with each squared deviation divided
                // by Count rather than Count - 1.
                sigma1 = Math.Sqrt(hodnotybeze.Sum(t => (t - prumer) * (t - prumer) / hodnotybeze.Count));
                // When all values in the window are equal sigma1 is 0, so filtering is skipped to
                // avoid dividing by zero.
                if (sigma1 != 0)
                {
                    for (int i = hodnotybeze.Count - 1; i >= 0; i--)
                    {
                        // The test is |value - mean| / sigma1 > sigma. For the window 10, 10, 10,
                        // 10, 20 the mean is 12 and sigma1 is sqrt(80 / 5) = 4, so 20 scores 2 and
                        // each 10 scores 0.5. With sigma = 1.5 only 20 is removed and the average
                        // becomes 10.
                        if (Math.Abs((hodnotybeze[i] - prumer) / sigma1) > sigma)
                        {
                            // The loop walks backwards so RemoveAt does not shift indices that are
                            // still to be checked.
                            hodnotybeze.RemoveAt(i);
                        }
                    }
                }
                // Filtering only shortens the list, so this keeps the bound of at most pocetOK
                // values.
                hodnotybeze = hodnotybeze.Skip(Math.Max(0, hodnotybeze.Count - pocetOK)).ToList();
                // With sigma below 1 every value can be removed: for 0 and 2 the mean is 1, sigma1
                // is 1 and both score 1. The empty sum divided by a count of 0 then gives NaN.
                prumer = hodnotybeze.Sum() / hodnotybeze.Count;

                dr["NAMERENO"] = GenDB.DB.PrevodDleJednotky(prumer.ToString(), jednotkaMIN, pocetMist);
                dr["STAV"] = GenDB.DB.Stav(dt, dr);
                drMAX["NAMERENO"] = GenDB.DB.PrevodDleJednotky(prumer.ToString(), jednotkaMAX, pocetMist);
                drMAX["STAV"] = GenDB.DB.Stav(dt, drMAX);

                // The raw count must reach pocetOK before success counts, so a short series cannot
                // pass early. The pause for this pass has already happened by now.
                if (lidlisthodnot.Count >= pocetOK && (bool)dr["STAV"] == true && (bool)drMAX["STAV"] == true)
                {
                    break;
                }
            }
            // The last filtered average is returned even if the limits were never met. It stays
            // NaN when no reading was taken.
            prumer_namereno = prumer;
            MonitorPrint("\r\nEnd CtiPrumerBezExtremu namereno = (" + prumer_namereno.ToString() + "), sigma = (" + sigma.ToString() + "), odchylka = (" + sigma1.ToString() + ")");
        }

        /// <summary>
        /// Čtení průměrné hodnoty soucasti rovnosti s definovanou v konfiguracnim souboru
        /// </summary>
        private static bool CtiPrumer(string parametr, out double namereno, int pocetMist = 3, long takt_ms = 100, long timeOut_ms = 2000, long jesteMer_ms = 1000)
        {
            // With the defaults, 2000 / 100 gives 20 readings and the hold window is 1000 / 100 =
            // 10.
            long cislo_mereni = 0, pocetMereni = timeOut_ms/ takt_ms;
            bool b_jesteMer = jesteMer_ms > 0;
            bool ok = false;
            double n_namereno = double.NaN;
            double sumnamereno = 0;
            long pocet_cteni = 0;
            namereno = double.NaN;
            DataTable dt = (DataTable)frm.grid.DataSource;
            DataRow dr = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametr);
            if (dr == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametr + ")");

            string jednotka = dr["JEDNOTKA"].ToString();
            MonitorPrint("\r\nStart CtiPrumer (" + parametr + " " + dr["PODMINKA"].ToString() + " " + dr["HODNOTA"].ToString() + jednotka + "), takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + "), jesteMer_ms = (" + jesteMer_ms.ToString() + ")");

            for (cislo_mereni = 0; cislo_mereni < pocetMereni; cislo_mereni++)
            {
                MCti(out n_namereno);
                sumnamereno += n_namereno;
                // This is a running mean of every reading since the start, including those taken
                // before the first success: readings 4 and then 6 give 4 and then 5.
                namereno = sumnamereno / ++pocet_cteni;
                dr["NAMERENO"] = GenDB.DB.PrevodDleJednotky(namereno.ToString(), jednotka, pocetMist);
                dr["STAV"] = GenDB.DB.Stav(dt, dr);
                // The status is judged on the running mean, not on the latest single reading.
                ok = (bool)dr["STAV"];
                if (ok)
                {
                    if (b_jesteMer)
                    {
                        if (jesteMer_ms > 0)
                        {
                            pocetMereni = jesteMer_ms / takt_ms;
                            jesteMer_ms = 0;
                            // The loop counter restarts here, while the mean divides by its own
                            // count of all readings added to the sum.
                            cislo_mereni = 0;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                wait.ms(takt_ms);
                MonitorPrint(((cislo_mereni + 1) * takt_ms / 1e3).ToString("0.#") + "s ");
            }
            MonitorPrint("\r\nEnd CtiPrumer (" + parametr + " = " + dr["NAMERENO"].ToString() + jednotka + ")");
            return (ok);
        }

        /// <summary>
        /// Čtení min ze sady měření
        /// </summary>
        private static void CtiMin(out double min_namereno, long takt_ms, long time_ms)
        {
            MonitorPrint("\r\nStart CtiMin takt_ms = (" + takt_ms.ToString() + "), time_ms = (" + time_ms.ToString() + ")");
            double n_namereno = double.NaN;
            // double.MaxValue is the starting point and is returned unchanged when time_ms is
            // below takt_ms and no reading is taken.
            double namereno_min = double.MaxValue;
            long citac = 0;
            for (citac = 0; citac < time_ms / takt_ms; citac++)
            {
                MCti(out n_namereno);
                // A NaN reading fails the comparison and is skipped rather than becoming the
                // minimum.
                if (n_namereno < namereno_min) namereno_min = n_namereno;

                wait.ms(takt_ms);
                MonitorPrint(((citac + 1) * takt_ms / 1e3).ToString("0.#") + "s ");

            }
            min_namereno = namereno_min;
            MonitorPrint("\r\nEnd CtiMi namereno = (" + min_namereno.ToString() + ")");
        }

        /// <summary>
        /// Čtení min ze sady měření soucasti rovnosti s definovanou v konfiguracnim souboru
        /// </summary>
        private static bool CtiMin(string parametr, out double namereno, int pocetMist, long takt_ms, long timeOut_ms, long jesteMer_ms)
        {
            double n_namereno = double.NaN;
            // The running minimum starts at +Infinity and stays there if the loop never runs.
            namereno = double.PositiveInfinity;
            long cislo_mereni = 0, pocetMereni = timeOut_ms/ takt_ms;
            bool b_jesteMer = jesteMer_ms > 0;
            bool ok = false;
            DataTable dt = (DataTable)frm.grid.DataSource;
            DataRow dr = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametr);
            if (dr == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametr + ")");

            string jednotka = dr["JEDNOTKA"].ToString();
            MonitorPrint("\r\nStart CtiMin (" + parametr + " " + dr["PODMINKA"].ToString() + " " + dr["HODNOTA"].ToString() + jednotka + "), takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + "), jesteMer_ms = (" + jesteMer_ms.ToString() + ")");

            for (cislo_mereni = 0; cislo_mereni < pocetMereni; cislo_mereni++)
            {
                MCti(out n_namereno);
                // The value written can only fall, so a higher later reading cannot raise it
                // again. Stav and the hold logic work on this minimum.
                if (n_namereno < namereno) namereno = n_namereno;
                dr["NAMERENO"] = GenDB.DB.PrevodDleJednotky(namereno.ToString(), jednotka, pocetMist);
                dr["STAV"] = GenDB.DB.Stav(dt, dr);
                ok = (bool)dr["STAV"];
                if (ok)
                {
                    if (b_jesteMer)
                    {
                        if (jesteMer_ms > 0)
                        {
                            pocetMereni = jesteMer_ms / takt_ms;
                            jesteMer_ms = 0;
                            cislo_mereni = 0;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                wait.ms(takt_ms);
                MonitorPrint(((cislo_mereni + 1) * takt_ms / 1e3).ToString("0.#") + "s");
            }
            MonitorPrint("\r\nEnd CtiMin (" + parametr + " = " + dr["NAMERENO"].ToString() + jednotka + ")");
            return (ok);
        }

        /// <summary>
        /// Reads until pocetOK readings have fallen inside both limits, or until the timeout. The
        /// result is the mean of those in-range readings, or the last raw reading when too few were
        /// found.
        /// </summary>
        private static bool CtiMinPocetOkIntervalPrumer(string parametrMIN, out double namereno, int pocetMist = 3, long takt_ms = 100, long timeOut_ms = 10000, long pocetOK = 5)
        {
            double n_namereno = double.NaN;
            double sumnamereno = 0;
            // citac_ok counts in-range readings, which do not have to be consecutive; readings
            // outside the limits are not added to the sum.
            long cislo_mereni = 0, citac_ok = 0;
            bool ok = false;
            namereno = double.NaN;

            DataTable dt = (DataTable)frm.grid.DataSource;
            DataRow dr = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametrMIN);
            if (dr == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMIN + ")");

            string parametrMAX = parametrMIN.Substring(0, parametrMIN.Length - 3).ToString() + "MAX";
            DataRow drMAX = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametrMAX);
            if (drMAX == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMAX + ")");

            double min = Convert.ToDouble(dr["HODNOTA"]);
            double max = Convert.ToDouble(drMAX["HODNOTA"]);
            string jednotkaMIN = dr["JEDNOTKA"].ToString();
            string jednotkaMAX = drMAX["JEDNOTKA"].ToString();
            MonitorPrint("\r\nStart CtiMinPocetOkIntervalPrumer min = (" + min.ToString() + jednotkaMIN + "), max = (" + max.ToString() + jednotkaMAX + "), takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + "), pocetOK = (" + pocetOK.ToString() + ")");

            for (cislo_mereni = 0; cislo_mereni < timeOut_ms / takt_ms; cislo_mereni++)
            {
                MCti(out n_namereno);
                dr["NAMERENO"] = GenDB.DB.PrevodDleJednotky(n_namereno.ToString(), jednotkaMIN, pocetMist);
                dr["STAV"] = GenDB.DB.Stav(dt, dr);                
                drMAX["NAMERENO"] = GenDB.DB.PrevodDleJednotky(n_namereno.ToString(), jednotkaMAX, pocetMist);
                drMAX["STAV"] = GenDB.DB.Stav(dt, drMAX);
                ok = (bool)dr["STAV"] && (bool)drMAX["STAV"];
                if (ok)
                {
                    citac_ok++;
                    sumnamereno += n_namereno;
                    MonitorPrint("\r\n" + GenDB.DB.PrevodDleJednotky(n_namereno.ToString(), jednotkaMIN, pocetMist) + " " + jednotkaMIN + "\r\n");
                }
                // The loop ends right after the reading that brings citac_ok to pocetOK, skipping
                // the pause. With pocetOK = 5 that is the fifth in-range reading. With pocetOK = 0
                // the comparison is already true after the first reading.
                if (citac_ok.Equals(pocetOK))
                {
                    break;
                }
                wait.ms(takt_ms);
                MonitorPrint(((cislo_mereni + 1) * takt_ms / 1e3).ToString("0.#") + "s ");
            }
            // With pocetOK = 0 this divides 0 by 0 and returns NaN. On timeout the last raw
            // reading is returned, whether it passed or not.
            if (citac_ok.Equals(pocetOK)) namereno = sumnamereno / citac_ok;
            else namereno = n_namereno;
            // Both rows are rewritten with the final value so the table shows it. The returned ok
            // still comes from the last reading, not from this re-evaluation.
            dr["NAMERENO"] = GenDB.DB.PrevodDleJednotky(namereno.ToString(), jednotkaMIN, pocetMist);
            dr["STAV"] = GenDB.DB.Stav(dt, dr);
            drMAX["NAMERENO"] = GenDB.DB.PrevodDleJednotky(namereno.ToString(), jednotkaMAX, pocetMist);
            drMAX["STAV"] = GenDB.DB.Stav(dt, drMAX);
            MonitorPrint("\r\nEnd CtiMinPocetOkIntervalPrumer (" + parametrMIN + " = " + dr["NAMERENO"].ToString() + jednotkaMIN + ")");
            return (ok);
        }

        /// <summary>
        /// Ctení max ze sady měření
        /// </summary>
        private static void CtiMax(out double max_namereno, long takt_ms, long time_ms)
        {
            MonitorPrint("\r\nStart CtiMax takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + time_ms.ToString() + ")");
            double n_namereno = double.NaN;
            // double.MinValue is the most negative finite double and is returned when no reading
            // is taken.
            double namereno_max = double.MinValue;
            long citac = 0;
            for (citac = 0; citac < time_ms / takt_ms; citac++)
            {
                MCti(out n_namereno);
                if (n_namereno > namereno_max) namereno_max = n_namereno;

                wait.ms(takt_ms);
                MonitorPrint(((citac + 1) * takt_ms / 1e3).ToString("0.#") + "s ");
            }
            max_namereno = namereno_max;
            MonitorPrint("\r\nEnd CtiMax max_namereno = (" + max_namereno.ToString() + ")");
        }

        /// <summary>
        /// Vrací v referencích min. a max. hodnotu
        /// </summary>
        private static void CtiMaxMin(out double min_namereno, out double max_namereno, long takt_ms, long time_ms)
        {
            MonitorPrint("\r\nStart CtiMaxMin takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + time_ms.ToString() + ")");
            double n_namereno = double.NaN;
            double namereno_min = double.MaxValue;
            double namereno_max = double.MinValue;
            long citac = 0;
            for (citac = 0; citac < time_ms / takt_ms; citac++)
            {
                MCti(out n_namereno);
                // The two checks are independent, so the first reading sets both the minimum and
                // the maximum.
                if (namereno_min > n_namereno) namereno_min = n_namereno;
                if (namereno_max < n_namereno) namereno_max = n_namereno;
                wait.ms(takt_ms);
                MonitorPrint(((citac + 1) * takt_ms / 1e3).ToString("0.#") + "s ");
            }
            min_namereno = namereno_min;
            max_namereno = namereno_max;
            MonitorPrint("\r\nEnd CtiMa namereno = (" + min_namereno.ToString() + "), max_namereno = (" + max_namereno.ToString() + ")");
        }

        /// <summary>
        /// Zadání min = 0 a max = čtení, podmínka je že čtení musí být = 0 s tolerancí tj. do dolní meze
        /// </summary>
        private static void MCtiZ0Nastav(string parametrMIN, out double namereno, double min, double max, double dolni_mez, int pocetMist, long takt_ms)
        {
            double n_namereno = double.NaN;

            DataTable dt = (DataTable)frm.grid.DataSource;
            DataRow dr = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametrMIN);
            if (dr == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMIN + ")");

            string parametrMAX = parametrMIN.Substring(0, parametrMIN.Length - 3).ToString() + "MAX";
            DataRow drMAX = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametrMAX);
            if (drMAX == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMAX + ")");

            string jednotkaMIN = dr["JEDNOTKA"].ToString();
            string jednotkaMAX = drMAX["JEDNOTKA"].ToString();
            MonitorPrint("\r\nStart MCtiZ0Nastav min = (" + min.ToString() + jednotkaMIN + "), max = (" + max.ToString() + jednotkaMAX + "), takt_ms = (" + takt_ms.ToString() + ")");
            namereno = double.NaN;

            // The min parameter is the voltage that moves through the sweep. Adding 0.1 repeatedly
            // accumulates rounding error: from 0 to 1 the tenth step is 0.9999999999999999, which
            // still passes, so 11 voltages are applied.
            while (min <= max)
            {
                // Only Z0 is stepped; Z1 is held at 0 throughout the sweep.
                ZNastav(min, 0);
                // The pause comes between setting the voltage and reading, giving the output
                // takt_ms to settle.
                wait.ms(takt_ms);
                MCti(out n_namereno);
                // The sweep stops at the first reading below dolni_mez. namereno keeps the reading
                // before it, and if the very first reading is already below it stays NaN and the
                // rows are left unchanged.
                if (n_namereno < dolni_mez)
                {
                    break;
                }
                // Only NAMERENO is written during the sweep; STAV is not recalculated here.
                dr["NAMERENO"] = GenDB.DB.PrevodDleJednotky(n_namereno.ToString(), jednotkaMIN, pocetMist);
                drMAX["NAMERENO"] = GenDB.DB.PrevodDleJednotky(n_namereno.ToString(), jednotkaMAX, pocetMist);
                namereno = n_namereno;
                min += 0.1d;
            }
            // The output stays at the last voltage applied, because the method does not reset it
            // afterwards.
            MonitorPrint("\r\nEnd MCtiZ0Nastav (" + parametrMIN + " = " + dr["NAMERENO"].ToString() + jednotkaMIN + ")");
        }

        /// <summary>
        /// Zadání min = čtení a max = 0, podmínka je že čtení musí být = 0 s tolerancí tj. do dolní meze
        /// </summary>
        private static void MCtiZ1Nastav(string parametrMIN, out double namereno, double min, double max, double dolni_mez, int pocetMist, long takt_ms)
        {
            double n_namereno = double.NaN;
            
            DataTable dt = (DataTable)frm.grid.DataSource;
            DataRow dr = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametrMIN);
            if (dr == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMIN + ")");

            string parametrMAX = parametrMIN.Substring(0, parametrMIN.Length - 3).ToString() + "MAX";
            DataRow drMAX = GenDB.DB.FindDataRowDlePARAMETRU(dt, parametrMAX);
            if (drMAX == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMAX + ")");

            string jednotkaMIN = dr["JEDNOTKA"].ToString();
            string jednotkaMAX = drMAX["JEDNOTKA"].ToString();
            MonitorPrint("\r\nStart MCtiZ1Nastav min = (" + min.ToString() + jednotkaMIN + "), max = (" + max.ToString() + jednotkaMAX + "), takt_ms = (" + takt_ms.ToString() + ")");
            namereno = double.NaN;

            while (min <= max)
            {
                // This mirrors MCtiZ0Nastav, with Z1 stepped by 0.1 and Z0 held at 0; the same
                // stop rule and float stepping apply.
                ZNastav(0, min);
                wait.ms(takt_ms);
                MCti(out n_namereno);
                if (n_namereno < dolni_mez)
                {
                    break;
                }
                dr["NAMERENO"] = GenDB.DB.PrevodDleJednotky(n_namereno.ToString(), jednotkaMIN, pocetMist);
                drMAX["NAMERENO"] = GenDB.DB.PrevodDleJednotky(n_namereno.ToString(), jednotkaMAX, pocetMist);
                namereno = n_namereno;
                min += 0.1d;

            }
            MonitorPrint("\r\nEnd MCtiZ1Nastav (" + parametrMIN + " = " + dr["NAMERENO"].ToString() + jednotkaMIN + ")");
        }

        /// <summary>
        /// U SMINU se nam stává, že z nějakého důvodu musíme čtení odložit (vitáno, chvíli počkat) a tato funkce je na to dobrá
        /// </summary>
        private static void MCtiWait(long timeOut_ms)
        {
            // The readings are taken only to keep reading during the delay; their values are
            // discarded.
            double av = 0;
            long takt_ms = 100;
            MonitorPrint("\r\nMCtiWait: " + timeOut_ms.ToString() + " ms");
            // end is an absolute deadline, so the time spent in each read counts toward
            // timeOut_ms.
            DateTime end = DateTime.Now.AddMilliseconds(timeOut_ms);
            while (true)
            {
                DateTime start = DateTime.Now;
                MCti(out av);
                MonitorPrint(".");
                // When a read has already crossed the deadline the method returns without another
                // pause.
                if (DateTime.Now > end) return;
                int dur1 = (int)(DateTime.Now - start).TotalMilliseconds;
                int dur = (int)(end - DateTime.Now).TotalMilliseconds;
                // dur1 is how long the last read took and dur is the time left. When another pause
                // plus a read would not fit, it sleeps the remainder and returns. With 120 ms left
                // and a 50 ms read, 120 < 150, so it waits 120 ms and ends.
                if (dur < dur1 + takt_ms)
                {
                    if (dur > 0) wait.ms(dur);
                    return;
                }
                wait.ms(takt_ms);
            }
        }

        /// <summary>
        /// zavolat tester.MNastav()
        /// </summary>
        private static void MNastav(Tester.MERVST Vstup, ushort Zesileni = 0)
        {
            // ChybaTester runs right after the tester call, so whatever it checks refers to this
            // call.
            tester.MNastav(Vstup, Zesileni);
            ChybaTester();
        }

        /// <summary>
        /// The int is cast to the enum by its numeric value, with no range check, and the gain
        /// defaults to 0.
        /// </summary>
        private static void MNastav(int Vstup)
        {
            MNastav((Tester.MERVST)Vstup);
        }

        /// <summary>
        /// zavolat tester.MUX()
        /// </summary>
        private static void MUXNastav(Tester.MUX0 M0, Tester.MUX1 M1, Tester.MUX2 M2, Tester.MUX3 M3, Tester.MUX4 M4, Tester.MUX5 M5, Tester.MUX6 M6, Tester.MUX7 M7)
        {
            tester.MUXNastav(M0, M1, M2, M3, M4, M5, M6, M7);
            ChybaTester();
        }

        /// <summary>
        /// Each int is cast to its multiplexer enum by numeric value; omitted channels default to
        /// 0.
        /// </summary>
        private static void MUXNastav(int M0 = 0, int M1 = 0, int M2 = 0, int M3 = 0, int M4 = 0, int M5 = 0, int M6 = 0, int M7 = 0)
        {
            MUXNastav((Tester.MUX0)M0, (Tester.MUX1)M1, (Tester.MUX2)M2, (Tester.MUX3)M3, (Tester.MUX4)M4, (Tester.MUX5)M5, (Tester.MUX6)M6, (Tester.MUX7)M7);
        }

        /// <summary>
        /// zavolat tester.DMUXEnable()
        /// </summary>
        private static void DMUXEnable(ModbusPPZ.ADDR Adresa, bool Enable = false)
        {
            tester.DMUXEnable(Adresa, Enable);
            ChybaTester();
        }

        /// <summary>
        /// zavolat tester.DMUXNastav(), defaul udresa je ADDR_DMUT_1 = 2, tj. první DMUX
        /// </summary>
        private static void DMUXNastav(ushort M0 = 0, ushort M1 = 0, ushort M2 = 0, ushort M3 = 0, ushort M4 = 0, ushort M5 = 0, ushort M6 = 0, ushort M7 = 0)
        {
            tester.DMUXNastav(M0, M1, M2, M3, M4, M5, M6, M7);
            ChybaTester();
        }

        /// <summary>
        /// This overload sends the multiplexer settings to an explicit module address instead of
        /// the default used by the overload above.
        /// </summary>
        private static void DMUXNastav(ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7, ModbusPPZ.ADDR Adresa)
        {
            tester.DMUXNastav(M0, M1, M2, M3, M4, M5, M6, M7, Adresa);
            ChybaTester();
        }

        /// <summary>
        /// Data is passed along with the eight multiplexer values in a single tester call.
        /// </summary>
        private static void DMUXBINNastav(ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7, ushort Data)
        {
            tester.DMUXBINNastav(M0, M1, M2, M3, M4, M5, M6, M7, Data);
            ChybaTester();
        }

        /// <summary>
        /// zavolat tester.BINNastav(), defaul udresa je ADDR_DMUT_1 = 2, tj. první DMUX
        /// </summary>
        private static void BINNastav(ushort Data = 0)
        {
            // The address is fixed to ModbusPPZ.ADDR.DATA; use the overload with an address for
            // other modules.
            tester.BINNastav(Data, ModbusPPZ.ADDR.DATA);
            ChybaTester();
        }

        private static void BINNastav(ushort Data, ModbusPPZ.ADDR Adresa)
        {
            tester.BINNastav(Data, Adresa);
            ChybaTester();
        }

        /// <summary>
        /// zavolat tester.BINNastav(), defaul udresa je ADDR_DMUT_1 = 2, tj. první DMUX
        /// </summary>
        private static void BINNastav(Tester.BINPIN Pin, bool Enable)
        {
            tester.BINNastav(Pin, Enable, ModbusPPZ.ADDR.DATA);
            ChybaTester();
        }

        private static void BINNastav(Tester.BINPIN Pin, bool Enable, ModbusPPZ.ADDR Adresa)
        {
            tester.BINNastav(Pin, Enable, Adresa);
            ChybaTester();
        }

        /// <summary>
        /// A cast between two enum types maps by underlying number, not by name, so both enums must
        /// use the same numbering for a pin.
        /// </summary>
        private static void BINNastav(global::Telves.Comms.Core.Systemove_konstanty.BIN Pin, bool Enable, ModbusPPZ.ADDR Adresa)
        {
            BINNastav((Tester.BINPIN)Pin, Enable, Adresa);
        }

        /// <summary>
        /// zavolat tester.ZNastav()
        /// </summary>
        private static void ZNastav(double NapetiZ0 = 0, double NapetiZ1 = 0)
        {
            tester.ZNastav(NapetiZ0, NapetiZ1);
            ChybaTester();
        }

        /// <summary>
        /// The minimum and maximum from the tester are discarded. Most loops here read through this
        /// wrapper and so get its ChybaTester check.
        /// </summary>
        private static void MCti(out double Avg)
        {
            double Min, Max;
            tester.MCti(out Avg, out Min, out Max);
            ChybaTester();
        }

        /// <summary>
        /// The temperature is read first and returned only after ChybaTester has run.
        /// </summary>
        private static double TeplCti()
        {
            double Teplota = tester.TeplCti();
            ChybaTester();
            return Teplota;
        }

        private static void SProved(ushort[] DataIn, out ushort[] DataOut)
        {
            tester.SProved(DataIn, out DataOut);
            ChybaTester();
        }

        /// <summary>
        /// This byte-level overload passes the write and read byte counts through to the tester
        /// unchanged.
        /// </summary>
        private static void SProved(Tester.SFUNKCE funkce, int ZapsatBytu, int CistBytu, byte[] DataIn, out byte[] DataOut)
        {
            tester.SProved(funkce, ZapsatBytu, CistBytu, DataIn, out DataOut);
            ChybaTester();
        }

        /// <summary>
        /// A Status of -11 is turned into an exception with the EepromAckErr resource text before
        /// ChybaTester runs, so that status gets its own message.
        /// </summary>
        private static void SProvedNova(Tester.SFUNKCE funkce, int ZapsatBytu, int CistBytu, byte[] DataIn, out byte[] DataOut)
        {
            tester.SProvedNova(funkce, ZapsatBytu, CistBytu, DataIn, out DataOut);
            if (tester.Status == -11) throw new Exception(Properties.Resources.EepromAckErr);
            ChybaTester();
        }

        private static double KalibZ0(double U, double dU)
        {
            //Omezení napětí limitem HW
            U = U > maxNapeti ? maxNapeti : U;

            // After clamping, only values above maxNapeti are reduced; e.g. with maxNapeti of 10,
            // a U of 12 is sent as 10. Lower values, including negative ones, pass through, and U
            // fills both voltage arguments.
            double PomerOdporu = tester.KalibZ0(U, U, dU);
            ChybaTester();
            return PomerOdporu;
        }

        private static double KalibZ1(double U, double dU)
        {
            //Omezení napětí limitem HW
            U = U > maxNapeti ? maxNapeti : U;

            // This clamps to maxNapeti in the same way as KalibZ0 and passes U twice, but calls
            // the tester's Z1 calibration.
            double PomerOdporu = tester.KalibZ1(U, U, dU);
            ChybaTester();
            return PomerOdporu;
        }

    }
}
