/*
 * Declares for d_omezovace_LP08 the constant repeatCom, equal to 10, and the flag test_s_baterkou,
 * initially false.
 */
using System.Windows.Forms;


namespace Testovani
{
    #region Testy
    partial class Testy
    {
        public static partial class d_omezovace_LP08
        {
            private const int repeatCom = 10;

            private static bool test_s_baterkou = false;
        }
    }
    #endregion
}
