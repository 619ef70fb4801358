/*
 * Holds three named constants of TEST: a byte count, a double factor and a long wait value.
 */
using System.Windows.Forms;
using Ciselniky;


namespace Testovani
{
    partial class Testy
    {
        public static partial class TEST
        {
            const byte repeatCom = 30;
            const double koefNaboj = 0.033203125;
            const long WaitAfterStart = 2500;
        }
    }
}
