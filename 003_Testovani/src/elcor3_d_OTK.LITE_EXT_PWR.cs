/*
 * Holds the measurement steps of elcor3_d_OTK for LITE_EXT_PWR, RS232/RS485 CAP_BAT, BIN_STAV and
 * Ubat. Each step sets the fixture through ZNastav, BINNastav, MUXNastav, DMUXNastav and MNastav.
 * It then reads a value either from the device's instantaneous values through Pelmelio over usbC0
 * or usbC1, or from the meter. It stores the value with frm.Uloz_do_table, usually under both a
 * MIN and a MAX parameter name. Readings from the device go into the shared okam field, which each
 * step overwrites. Most steps end with OdpojSignal.
 */
#region USINGS

using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using PELMELIO;
using EEPROM;
using Tester;
using static Tester.BINPIN;

#endregion

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcor3_d_OTK
        {
            private static bool segmentovyDisplej = false; // zda je modul osazen segmentovým displejem pro zobrazení spotřeby
            /// <summary>
            /// Module info records kept for the whole class; the static list starts empty and is
            /// shared by every step.
            /// </summary>
            private static List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0> moduly = new List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0>();

            #region DELEGATES

            private delegate void TestTl();

            #endregion

            #region STRUCT

            /// <summary>
            /// Named byte values grouped under regBarom; the struct holds only constants, so it
            /// acts as a name scope and never needs an instance.
            /// </summary>
            private struct regBarom
            {
                public const byte AdrModul = 248;
                public const byte RESET = 30;
                public const byte CONVERTD1 = 72;
                public const byte CONVERTD2 = 88;
                public const byte ADCREAD = 0;
                public const byte PROMREAD = 160;
                public const byte PROMREAD_LEN = 8;
                //PROM WORDS
                public const byte vyr_c = 2;
                public const byte prac_rozsah_min = 7;
                public const byte prac_rozsah_max = 9;
                public const byte tlak = 81;
            }
            #endregion

            #region TESTY NICEJ



            /// <summary>
            /// Records EXTPWR as found, then records it again after ZNastav(4.1, 0) with BIN6
            /// switched on. Finally it takes a meter reading in DC_mA_11A8 mode.
            /// </summary>
            private static void LITE_EXT_PWR_EVC_ERR()
            {
                string param = "LITE_EXT_PWR_EVC_ERR";
                double actVal;
                // ReadOkamHodnoty gets the shared Testy.param field, not the local param. The
                // first result is replaced by the read 1200 ms later, so only the second one is
                // used.
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);
                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);
                actVal = Pelmelio.ActualValueByOznaceni(okam, "EXTPWR");
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);

                param = "LITE_EXT_PWR_EVC_OK";
                ZNastav(4.1, 0);
                BINNastav(BINPIN.BIN6, true);
                // The device gets two seconds after the switch before the same double read is
                // repeated.
                wait.s(2);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);
                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);                
                actVal = Pelmelio.ActualValueByOznaceni(okam, "EXTPWR");
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);

                param = "LITE_I_EXT_PWR_EVC_MIN";
                MNastav(MERVST.DC_mA_11A8, 0);
                wait.ms(100);
                // CekejNaIntervalPrumerMin fills actVal using the 200, 10000 and 1000 arguments.
                // The one value then goes to both the MIN and MAX rows, so a single reading fills
                // both limit rows.
                CekejNaIntervalPrumerMin(param, out actVal, Log.JEMENZ, 200, 10000, 1000);
                frm.Uloz_do_table(param, actVal.ToString(), Log.JEMENZ);
                frm.Uloz_do_table("LITE_I_EXT_PWR_EVC_MAX", actVal.ToString(), Log.JEMENZ);
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);

                OdpojSignal();
            }
            /// <summary>
            /// Runs the same three stages as LITE_EXT_PWR_EVC_ERR, but reads MODPWR and switches
            /// with ZNastav(0, 3.3) and OPERACE_LPC_MODUL. It also takes a single MCti reading in
            /// DC_mA_5mA_UNI mode instead of calling CekejNaIntervalPrumerMin.
            /// </summary>
            private static void LITE_EXT_PWR_MOD_3V_ERR()
            {
                string param = "LITE_EXT_PWR_MOD_3V_ERR";
                double actVal;
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);
                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);
                actVal = Pelmelio.ActualValueByOznaceni(okam, "MODPWR");
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);

                param = "LITE_EXT_PWR_MOD_3V_OK";
                ZNastav(0, 3.3);
                BINNastav(OPERACE_LPC_MODUL, true);
                wait.s(2);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);
                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);                
                actVal = Pelmelio.ActualValueByOznaceni(okam, "MODPWR");
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);

                param = "LITE_I_EXT_PWR_MOD_3V_MIN";
                MNastav(MERVST.DC_mA_5mA_UNI, 0);
                wait.ms(100);
                MCti(out actVal);
                // The MIN row is stored with Log.PROG, the MAX row with Log.JEMENZ.
                frm.Uloz_do_table(param, actVal.ToString(), Log.PROG);
                frm.Uloz_do_table("LITE_I_EXT_PWR_MOD_3V_MAX", actVal.ToString(), Log.JEMENZ);
                frm.Uloz_do_table(param, actVal.ToString(), Log.PROG);

                OdpojSignal();
            }
            /// <summary>
            /// Follows the same flow as the 3V step with ZNastav(0, 5.2); here the MIN value is
            /// stored only once, under Log.PROG.
            /// </summary>
            private static void LITE_EXT_PWR_MOD_6V_ERR()
            {
                string param = "LITE_EXT_PWR_MOD_6V_ERR";
                double actVal;
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);
                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);
                actVal = Pelmelio.ActualValueByOznaceni(okam, "MODPWR");
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);

                param = "LITE_EXT_PWR_MOD_6V_OK";
                ZNastav(0, 5.2);
                BINNastav(OPERACE_LPC_MODUL, true);
                wait.s(2);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);
                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);                
                actVal = Pelmelio.ActualValueByOznaceni(okam, "MODPWR");
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);

                param = "LITE_I_EXT_PWR_MOD_6V_MIN";
                MNastav(MERVST.DC_mA_5mA_UNI, 0);
                wait.ms(100);
                MCti(out actVal);
                frm.Uloz_do_table(param, actVal.ToString(), Log.PROG);
                frm.Uloz_do_table("LITE_I_EXT_PWR_MOD_6V_MAX", actVal.ToString(), Log.JEMENZ);

                OdpojSignal();
            }

            /// <summary>
            /// Routes MUX0 to UNI1 with the first two DMUX values at 1 and switches
            /// OPERACE_FTDI_INIC on for one second. It then reads BC over usbC1 at 115200 baud with
            /// DTR low. The single value fills both the MIN and MAX rows.
            /// </summary>
            private static void LITE_RS232_CAP_BAT_EVC_MIN()
            {
                string param = "LITE_RS232_CAP_BAT_EVC_MIN";
                double actVal;
                ZNastav(5, 0);
                MUXNastav(MUX0.UNI1, MUX1.DC_SIGNAL_DPS, MUX2.Z40, MUX3.Z40, MUX4.Z40, MUX5.Z40, MUX6.Z40, MUX7.Z40);
                DMUXNastav(1, 1, 0, 0, 0, 0, 0, 0);
                BINNastav(OPERACE_FTDI_INIC, true);
                wait.s(1);

                usbC1.Open_Desc("PPZ148C0", 115200);
                usbC1.SetDtr(false);
                okam = Pelmelio.ReadOkamHodnoty(usbC1, Testy.param, 3);
                actVal = Pelmelio.ActualValueByOznaceni(okam, "BC");
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);
                frm.Uloz_do_table("LITE_RS232_CAP_BAT_EVC_MAX", actVal.ToString(), Log.INF);

                OdpojSignal();
            }

            /// <summary>
            /// Same as the RS232 step, except that MUX0 goes to UNI0, the first two DMUX values are
            /// 5 and DTR is set high.
            /// </summary>
            private static void LITE_RS485_CAP_BAT_EVC_MIN()
            {
                string param = "LITE_RS485_CAP_BAT_EVC_MIN";
                double actVal;
                ZNastav(5, 0);
                MUXNastav(MUX0.UNI0, MUX1.DC_SIGNAL_DPS, MUX2.Z40, MUX3.Z40, MUX4.Z40, MUX5.Z40, MUX6.Z40, MUX7.Z40);
                DMUXNastav(5, 5, 0, 0, 0, 0, 0, 0);
                BINNastav(OPERACE_FTDI_INIC, true);
                wait.s(1);

                usbC1.Open_Desc("PPZ148C0", 115200);
                usbC1.SetDtr(true);
                okam = Pelmelio.ReadOkamHodnoty(usbC1, Testy.param, 3);
                actVal = Pelmelio.ActualValueByOznaceni(okam, "BC");
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);
                frm.Uloz_do_table("LITE_RS485_CAP_BAT_EVC_MAX", actVal.ToString(), Log.INF);

                OdpojSignal();
            }

            /// <summary>
            /// Reads DI1 with MUX6 first at DC_0 and then at DC_3300mV, keeping the DMUX setting
            /// the same, and stores each state under its own parameter.
            /// </summary>
            private static void BIN_STAV_DI4_LOG0()
            {
                string param = "BIN_STAV_DI4_LOG0";
                double actVal = 0;
                MUXNastav(MUX0.Z40, MUX1.Z40, MUX2.Z40, MUX3.Z40, MUX4.Z40, MUX5.Z40, MUX6.DC_0, MUX7.Z40);
                DMUXNastav(0, 0, 0, 0, 6, 0, 6, 0);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);
                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);                
                actVal = Pelmelio.ActualValueByOznaceni(okam, "DI1");
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);

                param = "BIN_STAV_DI4_LOG1";
                MUXNastav(MUX0.Z40, MUX1.Z40, MUX2.Z40, MUX3.Z40, MUX4.Z40, MUX5.Z40, MUX6.DC_3300mV, MUX7.Z40);
                DMUXNastav(0, 0, 0, 0, 6, 0, 6, 0);

                // Takes three reads 1200 ms apart after the switch to DC_3300mV; only the last
                // result is kept.
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);
                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);  
                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);
                actVal = Pelmelio.ActualValueByOznaceni(okam, "DI1");
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);

                OdpojSignal();
            }
            /// <summary>
            /// Takes one BV reading without changing any fixture setting and does not call
            /// OdpojSignal, so the value depends on the state left by the previous step.
            /// </summary>
            private static void Ubat_EVC_2_MIN()
            {
                const string param = "Ubat_EVC_2_MIN";
                double actVal = 0;
                okam = Pelmelio.ReadOkamHodnoty(usbC0, Testy.param, 3);
                actVal = Pelmelio.ActualValueByOznaceni(okam, "BV");
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);
                frm.Uloz_do_table("Ubat_EVC_2_MAX", actVal.ToString(), Log.INF);
            }

            #endregion

        }
    }
}
