/*
 * Holds two more test steps of the elcor3_PWR3ver04 test set. Each one sets up the fixture through
 * MUXNastav, DMUXNastav, ZNastav, BINNastav and MNastav, reads the meter with MCti and writes each
 * reading to the result table under both its _MIN and _MAX names. Every step ends with
 * OdpojSignal. U_BAT_TP6_MIN runs its readings in a fixed order. Each later reading depends on the
 * BIN pins and the supply left set by the reading before it.
 */
using System;
using Tester;
using EEPROM;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_PWR3ver04
        {
            static byte EEPROM_I2C_address = 0xA2;
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;

            #region Testy
            /// <summary>
            /// Takes a single reading with the meter in MERVST.Ohm4W mode. It sets no ZNastav or
            /// BIN pins first, so it relies only on the MUX and DMUX routing.
            /// </summary>
            static void R21_MIN()
            {
                String nazPar = "R21_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)2, (MUX6)7, (MUX7)5);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5);
                MNastav(MERVST.Ohm4W, 0);
                wait.ms(500);
                double value;
                MCti(out value);
                // The same value goes into the MIN and the MAX row. The range check on the two
                // rows then works on one measured number, passed with 2 as the third argument.
                frm.Uloz_do_table(nazPar, value.ToString(), 2);
                frm.Uloz_do_table("R21_MAX", value.ToString(), 2);
                
                OdpojSignal();
            }     
            /// <summary>
            /// Takes six readings in sequence. BIN pins 7, 1 and 10 are switched on one after
            /// another and are never switched off between readings. The later readings are
            /// therefore taken with the earlier pins still set.
            /// </summary>
            static void U_BAT_TP6_MIN()
            {
                String nazPar = "U_BAT_TP6_MIN";

                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                ZNastav(5.0, 3.6);
                wait.ms(100);
                BINNastav(BINPIN.PORT1_PIN7_99m2222, true);
                MNastav(MERVST.V, 0);
                wait.ms(500);
                double value;
                MCti(out value);
                frm.Uloz_do_table(nazPar, value.ToString(), 2);
                frm.Uloz_do_table("U_BAT_TP6_MAX", value.ToString(), 2);

                nazPar = "U_BAT_TP6_ZAT_MIN";
                BINNastav(BINPIN.PORT1_PIN1_99m2222, true);
                MNastav(MERVST.V, 0);
                wait.ms(500);
                MCti(out value);
                frm.Uloz_do_table(nazPar, value.ToString(), 2);
                frm.Uloz_do_table("U_BAT_TP6_ZAT_MAX", value.ToString(), 2);

                nazPar = "I_BAT_MOD_ZATEZ_MIN";
                // The current reading keeps the routing and pins of the voltage step above. Only
                // the meter mode changes, so the order of these two steps matters.
                MNastav(MERVST.A, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nazPar, value.ToString(), 2);
                frm.Uloz_do_table("I_BAT_MOD_ZATEZ_MAX", value.ToString(), 2);

                nazPar = "U_D4_MIN";
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)3, (MUX5)7, (MUX6)7, (MUX7)2);
                DMUXNastav(0, 0, 0, 0, 5, 0, 0, 2);
                MNastav(MERVST.V, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nazPar, value.ToString(), 2);
                frm.Uloz_do_table("U_D4_MAX", value.ToString(), 2);

                nazPar = "U_PREPNUTI_TP6_MIN";
                MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                BINNastav(BINPIN.PORT1_PIN10_99m2222, true);
                MNastav(MERVST.V, 0);
                wait.ms(500);
                MCti(out value);
                frm.Uloz_do_table(nazPar, value.ToString(), 2);
                frm.Uloz_do_table("U_PREPNUTI_TP6_MAX", value.ToString(), 2);

                nazPar = "I_BAT_SWITCH_MOD_ZATEZ_MIN";
                MNastav(MERVST.A, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nazPar, value.ToString(), 2);
                frm.Uloz_do_table("I_BAT_SWITCH_MOD_ZATEZ_MAX", value.ToString(), 2);
                
                // Supply and BIN pins are cleared, then pins 7 and 4 are set again and held for
                // 1000 before OdpojSignal.
                ZNastav(0, 0);
                BINNastav(0);
                BINNastav(BINPIN.PORT1_PIN7_99m2222, true);
                BINNastav(BINPIN.PORT1_PIN4_99m2222, true);
                wait.ms(1000);
                OdpojSignal();
                
            }



            #endregion
        }
    }
}
