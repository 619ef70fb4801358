/*
 * Holds the shared state of the elcorLite_p_elcorLite_plna test class: a flag for the variant
 * without a display, the MSP register addresses as byte constants, a form reference, a
 * parameterless delegate type, a list of module-info records and a flag for calibrated power. All
 * fields are static, so their values last across test runs for the life of the application domain.
 */
using System.Collections.Generic;


using System.Windows.Forms;
using Tester;
using Ciselniky;
 

namespace Testovani
{
    static partial class Testy
    {
        #region --------------------- ELCOR lite + relé -------------------------
        public static partial class elcorLite_p_elcorLite_plna
        {
            static bool segmentovyDisplej = false;     // ve verzi bez displeje testovat indikaci, v plne indikace nutno přeskocit 

            #region Register MSP
            /// <summary>
            /// The addresses are byte constants, so each must stay at or below 0xFF; the largest
            /// one now is 0x79, which is adresa.
            /// </summary>
            private struct regMSP
            {
                public const byte ident_modulu = 0x0000;
                public const byte c_revize = 0x0001;
                public const byte vyr_c = 0x0002;          //00E2  ->  15219930
                public const byte offset_int_t = 0x0005;
                public const byte kor_casu = 0x0006;          //+- 117 ppm
                public const byte kor_t_pt1000 = 0x0007;
                public const byte kor_tlak_Up = 0x000D;
                public const byte kor_tlak_Ut = 0x000F;
                public const byte per_probuzeni_outputs = 0x0017;
                public const byte konfig_di_do = 0x0018;
                public const byte namur_encoder = 0x0019;
                public const byte konfig_anal_per = 0x002C;          //extended config
                public const byte stav_bin = 0x003B;
                public const byte status_okam = 0x003C;
                public const byte pocitadlo1 = 0x0040;
                public const byte int_t = 0x005C;
                public const byte tlak = 0x005E;
                public const byte t_tlak_cidla = 0x0060;
                public const byte t_pt1000 = 0x0062;
                public const byte heslo = 0x0077;
                public const byte adresa = 0x0079;
            }
            #endregion

            /// <summary>
            /// Null until another method assigns it; code that reads it must allow for null.
            /// </summary>
            public static FormObrazek formObrazek = null;
            private delegate void TestTl();

            /// <summary>
            /// Created empty once, when the class is initialized, and not replaced here, so entries
            /// added by other methods build up until they are cleared.
            /// </summary>
            static List<global::EEPROM.WRITE_M24C01.T_moduleInfo_ID0> moduly = new List<global::EEPROM.WRITE_M24C01.T_moduleInfo_ID0>();

            /// <summary>
            /// Starts false each time the application starts and stays so until set elsewhere.
            /// </summary>
            static bool zkalibrovaneNapajeni = false;

        }
        #endregion
    }
}
