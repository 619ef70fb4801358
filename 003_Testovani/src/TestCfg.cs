/*
 * Process-wide settings kept in public static fields that any code may change at run time: a
 * temporary directory, a robot retry count, robot user and password strings, and two PADRIC
 * values.
 */
using System.Windows.Forms;
using Myarray;
using WAIT_MS_US;
using Ciselniky;
using Microsoft.CSharp;
using System.Media;
using EEPROM;

namespace Testovani
{
    public static class TestCfg
    {
        public static string TmpDir = @"C:\Temp\";
        public static int ROBOT_TEST_RETRY_COUNT = 1;

        public static string ROBOT_USER = "";
        public static string ROBOT_PASSWORD = "";

        public static int PADRIC_POJEZD = 42;
        public static int PADRIC_POMALU = 10;
    }
}
