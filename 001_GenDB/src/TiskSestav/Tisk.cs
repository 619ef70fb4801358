/*
 * Static helpers for report printing. GetPrinter chooses and remembers a printer per report type
 * through RWReg. Three path helpers split a file path at its last backslash, and private methods
 * convert a range string and two production-number formats. GetPrinter is the only method here
 * that touches the registry or the UI.
 */
using System;
using System.Windows.Forms;

namespace TiskSestav
{
    /// <summary>Tisk sestavy</summary>
    public static class Tisk
    {
        public static string GetPrinter(string typ, bool printDialog)
        {
            // The stored name is read with an empty default, so ToString never receives null. typ
            // serves as both the subkey and the value name.
            string sRet = RWREG.RWReg.ReadRegCurrUser(typ, string.Empty).ToString();

            // dialog tisku, pokud je printDialog = true nebo zatim nebyla tiskarna zvolena
            if (string.IsNullOrEmpty(sRet) | printDialog)
            {
                PrintDialog pd = new PrintDialog();
                pd.PrintToFile = false;
                pd.AllowCurrentPage = false;
                pd.AllowSelection = false;
                pd.AllowSomePages = false;
                pd.ShowNetwork = false;
                // On cancel, sRet keeps the stored name, which may be empty. A chosen name is
                // saved, so later calls skip the dialog unless printDialog is true.
                if (pd.ShowDialog() == DialogResult.OK)
                {
                    sRet = pd.PrinterSettings.PrinterName;
                    if (!string.IsNullOrEmpty(sRet)) RWREG.RWReg.WriteRegCurrUser(typ, sRet, string.Empty);
                }
            }
            return sRet;
        }

        public static string SouborBezPripony(string path)
        {
            string fileName = string.Empty;
            if (!string.IsNullOrEmpty(path))
            {
                // smazat path
                int indexPath = path.LastIndexOf('\\', path.Length - 1);
                // Everything after the last backslash is kept, and with no backslash indexPath is
                // -1, so the whole string remains. For example, "C:\dir\a.b.txt" becomes
                // "a.b.txt", and then the last dot at index 3 leaves "a.b".
                path = path.Substring(indexPath + 1, path.Length - 1 - indexPath);
                // smazat priponu
                indexPath = path.Length > 0 ? path.LastIndexOf('.', path.Length - 1) : -1;
                if (indexPath >= 0) path = path.Substring(0, indexPath);
            }
            return path;
        }

        public static string SouborSPriponou(string path)
        {
            string fileName = string.Empty;
            if (!string.IsNullOrEmpty(path))
            {
                // smazat path
                int indexPath = path.LastIndexOf('\\', path.Length - 1);
                // The same cut as in SouborBezPripony, without removing the extension:
                // "C:\dir\a.txt" gives "a.txt".
                path = path.Substring(indexPath + 1, path.Length - 1 - indexPath);
            }
            return path;
        }

        public static string PathSouboru(string path)
        {
            string fileName = string.Empty;
            if (!string.IsNullOrEmpty(path))
            {
                // smazat nazev souboru
                int indexPath = path.LastIndexOf('\\', path.Length - 1);
                // Keeps everything up to and including the last backslash, so "C:\dir\a.txt" gives
                // "C:\dir\". A name without any backslash gives an empty string.
                path = path.Substring(0, indexPath + 1);
            }
            return path;
        }

        private static string Rozsah_preved_bar(string rozsah_p1)
        {
            int indexLomitko = rozsah_p1.IndexOf(" - ", 0);
            if (indexLomitko.Equals(-1)) throw new Exception("Tisková sestava, pro pole xrTableCellRozsah řetězec ' - ' nenalezen");
            string rPlyn = rozsah_p1.Substring(0, indexLomitko);
            string rVoda = rozsah_p1.Substring(indexLomitko + 3, rozsah_p1.Length - indexLomitko - 3);
            // Both halves are parsed in the current culture, divided by 100 and formatted with at
            // most one decimal, with a decimal comma turned into a dot. For example, "250 - 1600"
            // gives "2.5 - 16".
            rPlyn = (Convert.ToDouble(rPlyn)/100).ToString("0.#").Replace(',','.');
            rVoda = (Convert.ToDouble(rVoda)/100).ToString("0.#").Replace(',', '.');



            return rPlyn + " - " + rVoda;
        }

        private static string Convert_vyr_c_Pelmelio(string vyr_c_Elster, string kod_pelmelio)
        {
            // The input must have at least 11 characters. Characters 4-5 go first, then
            // kod_pelmelio, then characters 6-10. For example, "ABCDEFGHIJK" with "XYZ" gives
            // "EFXYZGHIJK".
            return string.Format("{0}{1}{2}", vyr_c_Elster.Substring(4, 2), kod_pelmelio, vyr_c_Elster.Substring(6, 5));
        }

        private static string Convert_vyr_c_Elster(string vyr_c_Pelmelio)
        {
            // Reads characters 0-1 and 5-9, so the input must have at least 10 characters. It
            // reverses Convert_vyr_c_Pelmelio when kod_pelmelio was 3 characters long:
            // "EFXYZGHIJK" yields "EF" and "GHIJK".
            return string.Format("21BA{0}{1}12396", vyr_c_Pelmelio.Substring(0, 2), vyr_c_Pelmelio.Substring(5, 5));
        }

    }
}
