/*
 * Declares static mode flags and the R_1Wire resistance constant for LP06 tests.
 */
using System;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class d_omezovace_LP06
        {
            static Boolean test_s_baterkou;
            static Boolean ver_hw_3;
            const Double R_1Wire = 0.1; // Odpor snimaciho vodice
        }
    }
}
