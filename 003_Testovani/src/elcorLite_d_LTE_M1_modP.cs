/*
 * Holds static state for this partial test class: the modem INI reader, the path of its file and
 * the modem serial number.
 */
using System.IO.Ports;
using System.Net.Sockets;
using PELMELIO;
using KeyManager;
using GenDB;
using System.Diagnostics.Eventing.Reader;
using static Telves.Comms.Core.DataFabric.PARAM;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcorLite_d_LTE_M1_modP
        {
            static IniReaderModem ini;
            static string path_ini;
            static string vyr_c_modemu;
        }
    }
}
