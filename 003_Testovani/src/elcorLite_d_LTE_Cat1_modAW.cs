/*
 * Holds the modem ini reader, its path and a modem serial number field for the
 * elcorLite_d_LTE_Cat1_modAW tests.
 */
using System.Windows.Forms;
using Tester;
using EEPROM;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_LTE_Cat1_modAW
        {
            private static IniReaderModem ini;
            private static string path_ini;
            static string vyr_c_modemu;

        }
    }
}
