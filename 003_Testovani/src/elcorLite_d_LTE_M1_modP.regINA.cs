
/*
 * Gathers byte constants in a private struct of elcorLite_d_LTE_M1_modP: a module address of 128,
 * register numbers AdrPowerDown, AdrUR and AdrUBat, and two bytes PowerDown_hi and PowerDown_lo.
 * The struct only names values and performs no I2C access itself.
 */
namespace Testovani
{
    static partial class Testy
    {
        //--------------------------------------------------------------------------------
        public static partial class elcorLite_d_LTE_M1_modP
        {
            //--------------------------------------------------------------------------------
            private struct regINA  //INA226AIDGS, адреса 128-135
            {
                public const byte AdrModul = 128;
                public const byte AdrPowerDown = 0;
                public const byte AdrUR = 0x1;
                public const byte AdrUBat = 0x2;
                public const byte PowerDown_hi = 0x41;
                public const byte PowerDown_lo = 0x20;
            }

        }
        //==============================================================================
    }
}
