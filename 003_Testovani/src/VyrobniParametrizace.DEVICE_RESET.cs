/*
 * Production-test steps for a device: each method performs one step through the shared execute
 * helpers and, on success, records a result for the current `parametr` in the form's table. The
 * methods share static state: `rd` holds the last response, and `frm`, `driver` and `param` are
 * also shared. Modem setup checks for the module, switches the device into a tunnel and then sends
 * scripted AT commands. It ends with command 15, the same command `DEVICE_RESET` sends.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using Telves.Comms.Core.Drivers.PelmelioII;
using static Telves.Comms.Core.DataFabric.PARAM;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class VyrobniParametrizace
        {
            public static void InicializovatModemu()
            {
                string path = Application.StartupPath + @"\PROG_MODEM\9001_48_ELS62.ini";
                MODULYINFO PelmelioModuly = (ExecuteOperationAsync(
                                        (COMMAND)35,
                                        SUB_COMMAND.STANDARD,
                                        null)
                                        .dataObject as MODULYINFO);

                // The step is skipped, without recording anything, when no module with ID 0x9001
                // is reported.
                if (!PelmelioModuly.Moduly.Exists(t => t.modul.moduleID == 0x9001))
                    return;

                if (!File.Exists(path))
                    throw new Exception("Soubor neexistuje! " + path);

                // The AT commands below need the device switched into the modem tunnel first, so a
                // failed switch aborts the step.
                rd = VanillaExecuteAsync((COMMAND)OPERACE_TEST_KOMUNIKACE_PRISTROJE, SUB_COMMAND.STANDARD, null);

                if (rd.error != null)
                    throw new Exception("Nejde prepnut pristroj do tunelu modem");

                IniReaderModem iniReader = new IniReaderModem(path);

                // Keys are processed in ini order; each supplies a command, expected answer, retry
                // count and timeout. The first failing command throws, so later commands and the
                // reset are not sent. A retry value outside 0–255 makes `Convert.ToByte` throw.
                foreach (string prikaz in iniReader.GetKeys("CONFIG_PRIKAZY"))
                {
                    Dictionary<IniReaderModem.tvalue, string> dict;
                    string odpoved = string.Empty;
                    dict = iniReader.GetDict("CONFIG_PRIKAZY", prikaz);

                    Boolean result = driver.ModemAnswer
                        (dict[IniReaderModem.tvalue.command],
                        dict[IniReaderModem.tvalue.answer],
                        ref odpoved,
                        Convert.ToByte(dict[IniReaderModem.tvalue.retry]),
                        Convert.ToInt32(dict[IniReaderModem.tvalue.timeout]));

                    if (!result)
                        throw new Exception("Chyba komunikace! AT příkaz: " + dict[IniReaderModem.tvalue.command]);
                }

                // This result is not checked, so "OK" is recorded whatever the reset returns.
                VanillaExecuteAsync((COMMAND)15, SUB_COMMAND.STANDARD, null);

                frm.Uloz_do_table(parametr, "OK");

            }

            public static void DEVICE_RESET()
            {
                rd = VanillaExecuteAsync((COMMAND)15, SUB_COMMAND.STANDARD, null);
                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            public static void HARD_DEVICE_RESET()
            {
                rd = VanillaExecuteAsync((COMMAND)63, SUB_COMMAND.STANDARD, null);
                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            public static void CEKEJ_SEKUNDY()
            {
                // The value is in seconds, and `ToInt16` throws outside the short range. For
                // example, 3 gives 30 ticks of 100 ms: the bar runs from 0 to 2900 of 3000, and
                // the label shows 0 to 2 of 3.
                int sec = System.Convert.ToInt16(Hodnota(parametr));
                frm.progressBar.Value = 0;
                frm.progressBar.Maximum = sec * 1000;

                for (int ms = 0; ms < sec * 1000; ms += 100)
                {
                    frm.progressBar.Value = ms;
                    frm.progressBarLabel.Text = String.Format("Timeout {0}/{1} [s]", ms / 1000, sec);
                    frm.progressBarLabel.Refresh();
                    wait.ms(100);
                }

                frm.Uloz_do_table(parametr, sec.ToString()); 

            }

            public static void POVOLIT_KEYT()
            {
                // The first two bytes are fixed. The third is the parameter value, which must fit
                // in a byte.
                byte[] buf_1 = { 0x4, 0, System.Convert.ToByte(Hodnota(parametr)) };
                rd = VanillaExecuteAsync((COMMAND)0x48, SUB_COMMAND.STANDARD, buf_1);
                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            public static void PARAM_XML()
            {
                string path;

                // The path from `GetPath` is appended to the startup folder. A missing directory
                // is created, and any existing file is overwritten.
                path = System.Windows.Forms.Application.StartupPath + GetPath(parametr);
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                    Directory.CreateDirectory(Path.GetDirectoryName(path));

                File.WriteAllText(path, new TreeStructureXML().ParamAsXML(param));

                frm.Uloz_do_table(parametr, "OK"); 
            }
        }
    }
}
