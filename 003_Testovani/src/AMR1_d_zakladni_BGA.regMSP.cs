/*
 * Lists the Modbus register addresses read and written on the MSP module. Values written as two
 * registers take consecutive addresses, which is why the numbering jumps by two.
 */
namespace Testovani
{
    using Usb;
    using GenDB;

    static partial class Testy
    {
        public static partial class AMR1_d_zakladni_BGA
        {
            // Registry modulu MSP
            private struct regMSP
            {
                /// <summary>
                /// Read as a liveness probe before each MSP exchange; INIC_MSP also writes 0x3F00
                /// plus the board version here.
                /// </summary>
                public const byte ident_modulu = 0;

                public const byte c_revize = 1;

                /// <summary>
                /// Serial number is read and written as two registers, so it spans addresses 2 and
                /// 3.
                /// </summary>
                public const byte vyr_c = 2;

                public const byte typ_bat = 10;

                public const byte max_kapac_typ1 = 11;

                public const byte max_kapac_typ2 = 13;

                public const byte min_kapac = 15;

                public const byte samovybijeni_typ1 = 17;

                public const byte samovybijeni_typ2 = 18;

                /// <summary>
                /// Bit 0 of this register's high byte reports the SW1 button.
                /// </summary>
                public const byte status_okam = 29;

                public const byte kapac_bat_procenta_cteni = 30;

                public const byte napaj_napeti = 32;

                public const byte teplota = 33;

                public const byte okam_proud = 34;

                public const byte prumer_proud = 35;

                public const byte kapac_bat_Ah_cteni = 36;

                public const byte status_DS2756 = 38;

                /// <summary>
                /// Passed to every write together with the password set-up.
                /// </summary>
                public const byte heslo = 49;

                public const byte adresa = 51;
            }
        }
    }
}
