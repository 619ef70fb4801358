/*
 * Takes a chain of readings on a modem board and then talks to the modem. Each measurement routine
 * sets the source with ZNastav and the outputs with BINNastav, routes a point through MUXNastav
 * and DMUXNastav, picks a meter mode with MNastav, waits, reads and stores the value with
 * frm.Uloz_do_table, then ends with OdpojSignal. KOM_KONT_VYR_CISLA must run before
 * KOMUNIKACE_MODEM because it reads the module record from the EEPROM and builds ini.
 * KOMUNIKACE_MODEM requires that ini, and OdpojModem uses it to send the closing AT command.
 */
using System;
using System.Collections.Generic;
using Telves.Comms.Core.Enums;
using ModbusPPZ;
using Ciselniky;
using Tester;
using BIN_PIN = Tester.BINPIN;
using Merst = Tester.MERVST;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_modemu_LTE_Cat1_ELS62
        {
            #region Konstanty
            /// <summary>
            /// Stored as the result when the serial number read from the EEPROM matches
            /// frm.txtVyrC.Text; otherwise "ERR" is stored.
            /// </summary>
            private const string OK = "OK";

            private const string IMEI = "AT+CGSN";
            private const string FW = "AT+CGMR";
            private const string REVISION = "REVISION";
            private const string CPIN = "AT+CPIN?";
            private const string CPIN_OK = "+CPIN: READY";

            private const string POWER_DOWN = "AT^SMSO";
            private const string POWER_DOWN_OK = "NORMAL POWER DOWN";
            #endregion Konstanty
            #region Promenne
            /// <summary>
            /// Picks the branch in Prepeti_D8_U1_Q4: below 3, including the initial 0, BIN5 is
            /// pulsed; 3 or more reroutes MUX7 instead.
            /// </summary>
            private static byte verDPS = 0;
            private static byte repeatWakeup = 3;
            private static byte repeatRead = 3;
            /// <summary>
            /// Device address and start offset passed to CteniI2C when KOM_KONT_VYR_CISLA reads the
            /// module record.
            /// </summary>
            private static byte EEPROM_I2C_address = 0xAA;
            private static byte EEPROM_ADDR_T_MODULE_INFO = 0;
            private const BINPIN DPS_5V_ZAT = BINPIN.ONU2;   // BIN3 zátěž DPS (jako elcor3_d_modemu_LTE_M1_EXS62)
            private const BINPIN UART_MODEM = BINPIN.S10;    // BIN11 UART a EEPROM modemu (jako elcor3_d_modemu_LTE_M1_EXS62)

            struct regINA
            {    // BC I2C         //Modbus
                public const byte AdrModul = 0x80;  // 7.B Obecny modul
                public const byte AdrPowerDown = 0x00; // 0.0 Nuceny Powew down FMC
                public const byte AdrUR = 0x01; // 0.1 Nap. na rele 0.025 V resolution
                public const byte AdrUBat = 0x02; //0.2  
                public const byte PowerDown_hi = 0x41;  //16384
                public const byte PowerDown_lo = 0x20; //8192
            }
            #endregion Promenne

            /// <summary>
            /// Each reading is stored twice, under its _MIN and _MAX names, so one value fills both
            /// rows. Routing left by one step stays active until the next MUXNastav or DMUXNastav,
            /// so the steps depend on their order.
            /// </summary>
            private static void Prepeti_D8_U1_Q4()
            {
                ZNastav(5.0, 4.5);

                BINNastav(BIN_PIN.BIN7, true);          // BIN7 EXT PWR
                BINNastav(BINPIN.BIN6, true);      // BIN11 Spust

                wait.ms(1000);

                string par = "UNAP38_Q4_ON_MIN";

                DMUXEnable(ADDR.DPS, false);
                MUXNastav(MUX0.FREE, MUX1.FREE, MUX2.FREE, MUX3.RM4, MUX4.FREE, MUX5.FREE, MUX6.U_bat, MUX7.FREE);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                MNastav(Merst.Udc, 0);                      // Nastaveni napeti

                wait.ms(100);
                double hodnota;
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 2); 
                frm.Uloz_do_table("UNAP38_Q4_ON_MAX", hodnota.ToString(), 2); 

                par = "U_TP26_MIN";
                MUXNastav(MUX0.FREE, MUX1.FREE, MUX2.FREE, MUX3.FREE, MUX4.T26, MUX5.FREE, MUX6.U_bat, MUX7.FREE);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(Merst.Udc, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 1);
                frm.Uloz_do_table("U_TP26_MAX", hodnota.ToString(), 1);
                
                par = "U_TP26_OV_MIN";
                MUXNastav(MUX0.FREE, MUX1.OVb, MUX2.FREE, MUX3.FREE, MUX4.T26, MUX5.FREE, MUX6.U_bat, MUX7.FREE);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(Merst.Udc, 0);

                // Below 3, BIN5 is switched on for 10 ms and off again. Otherwise MUX7 goes to OVb
                // with DMUX channel 7 at 1. Either way the reading follows 150 ms later.
                if (verDPS < 3)
                {
                    wait.ms(200);
                    BINNastav(BINPIN.BIN5, true);      // BIN10 Vyzvednuti modemu z dosedu - odpojeni napeti na T12
                    wait.ms(10);
                    BINNastav(BINPIN.BIN5, false);      // BIN10 Vyzvednuti modemu z dosedu - odpojeni napeti na T12
                }
                else
                {
                    wait.ms(200);
                    MUXNastav(MUX0.FREE, MUX1.OVb, MUX2.FREE, MUX3.FREE, MUX4.T26, MUX5.FREE, MUX6.U_bat, MUX7.OVb); // Odpojeni baterie (WAKEUP)
                    DMUXNastav(0, 0, 0, 0, 1, 0, 0, 1);
                }
                wait.ms(150);

                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_TP26_OV_MAX", hodnota.ToString(), 2); 

                // Puts MUX7 back to FREE and clears every DMUX channel, which also undoes the
                // verDPS of 3 or more routing before the next reading.
                par = "U_TP27_Q4_MIN";
                MUXNastav(MUX0.FREE, MUX1.OVb, MUX2.FREE, MUX3.FREE, MUX4.T26, MUX5.FREE, MUX6.U_bat, MUX7.FREE); // Odpojeni baterie
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(Merst.Udc, 0);
                wait.ms(100);

                // Unlike the single MCti reads, this value comes through CekejNaInterval with the
                // parameter name. The result in hodnota fills both rows.
                CekejNaInterval(par, out hodnota, 1, 100, 5000);

                frm.Uloz_do_table(par, hodnota.ToString(), 1);
                frm.Uloz_do_table("U_TP27_Q4_MAX", hodnota.ToString(), 1);

                par = "I_D8_MIN";

                // The current reading keeps the routing from the U_TP27 step; only the meter mode
                // changes to Imin.
                MNastav(Merst.Imin, 0);
                wait.ms(100);

                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 1);
                frm.Uloz_do_table("I_D8_MAX", hodnota.ToString(), 1);                

                // Repeats the routing of the first UNAP38_Q4_ON reading, so the ON and OFF values
                // are taken at the same point.
                par = "UNAP38_Q4_OFF_MIN";
                DMUXEnable(ADDR.DPS, false);
                MUXNastav(MUX0.FREE, MUX1.FREE, MUX2.FREE, MUX3.RM4, MUX4.FREE, MUX5.FREE, MUX6.U_bat, MUX7.FREE);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                MNastav(Merst.Udc, 0);                      // Nastaveni napeti

                wait.ms(100);
                CekejNaInterval(par, out hodnota, 1, 100, 3000);
                
                frm.Uloz_do_table(par, hodnota.ToString(), 2);
                frm.Uloz_do_table("UNAP38_Q4_OFF_MAX", hodnota.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Calibrates at 5.0 with KalibZ0 and stores its result. It then raises the setting to
            /// 5.5, switches on BIN6, BIN7 and the DPS_5V_ZAT load, and reads voltage and then
            /// current on the same RM4 routing.
            /// </summary>
            private static void KALIBZ0P_5V0()
            {
                string par = "KALIBZ0P_5V0";
                MUXNastav(MUX0.RM0, MUX1.FREE, MUX2.FREE, MUX3.FREE, MUX4.FREE, MUX5.FREE, MUX6.U_bat, MUX7.FREE);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Merst.Udc, 0);
                ZNastav(5.0, 0.0);
                wait.ms(200);

                double hodnota = KalibZ0(5.0, 0.2);
                frm.Uloz_do_table(par, hodnota.ToString(), 3);

                ZNastav(5.5, 0.0); //nad 5 take nemuze jet test
                wait.ms(1000); // musí mí 1000 

                // The order is BIN6, one second, BIN7, half a second, then the load. The load is
                // therefore connected only after both have been on.
                BINNastav(BINPIN.BIN6, true);  // BIN11 Spust
                wait.ms(1000);

                par = "U_NAP38_5V5_MIN";
                BINNastav(BIN_PIN.BIN7, true);                      // Zapni DPS      
                wait.ms(500);
                BINNastav(DPS_5V_ZAT, true);                    // Zapni zatez
                MUXNastav(MUX0.FREE, MUX1.FREE, MUX2.FREE, MUX3.RM4, MUX4.FREE, MUX5.FREE, MUX6.U_bat, MUX7.FREE);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);

                MNastav(Merst.Udc, 0);

                wait.ms(500);

                MCti(out hodnota);

                frm.Uloz_do_table(par, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_NAP38_5V5_MAX", hodnota.ToString(), 2);

                par = "IVST_55_ZAT_MIN";
                MNastav(Merst.Imin, 0);
                wait.ms(100);

                MCti(out hodnota);

                frm.Uloz_do_table(par, hodnota.ToString(), 1);
                frm.Uloz_do_table("IVST_55_ZAT_MAX", hodnota.ToString(), 1);

                OdpojSignal();

            }
            /// <summary>
            /// Reads the module record, compares its serial number with frm.txtVyrC and stores the
            /// modem type. It then builds ini from the path PathINI derives from the same record.
            /// </summary>
            private static void KOM_KONT_VYR_CISLA()
            {
                string par = "KOM_KONT_VYR_CISLA";

                EEPROM.WRITE_M24C01 wr = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.T_MODULE_INFO);
                byte[] buffT_module_info = new byte[wr.moduleInfo.GetStructSize()];

                // nastavení na kontakty U14.5 (EN1) 
                MUXNastav(MUX0.RM1, MUX1.FREE, MUX2.OVpl, MUX3.OVpl, MUX4.FREE, MUX5.FREE, MUX6.T195, MUX7.FREE);
                DMUXNastav(6, 0, 6, 4, 0, 0, 6, 0);
                // nastavení napájení modemu
                ZNastav(0, 3.6);
                // nastavení UARTu s modemem
                BINNastav(UART_MODEM, true);
                wait.ms(2000);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buffT_module_info, buffT_module_info.Length, 4);

                // After Deserialize fills moduleInfo, serialNo is compared as text. The entered
                // number must equal its ToString form exactly.
                wr.moduleInfo.Deserialize(buffT_module_info);

                vyr_c_modemu = wr.moduleInfo.serialNo.ToString();
                frm.Uloz_do_table(par, vyr_c_modemu == frm.txtVyrC.Text ? OK : "ERR");

                par = "KOM_TYP_MODEMU";
                frm.Uloz_do_table(par, NazevModemu(vyr_c_modemu));

                // Načíst nastavení modemu
                path_ini = PathINI(wr.moduleInfo);
                // A constructor call never yields null, so ini is set after this line. The null
                // check in KOMUNIKACE_MODEM therefore only catches the case where this routine has
                // not run.
                ini = new IniReaderModem(path_ini);

                OdpojSignal();
            }

            /// <summary>
            /// Raises the setting to 7.0 and switches BIN4 and BIN10 on. It waits 2 s before
            /// changing to Imin, and the one reading fills both KOM_I_KLID rows.
            /// </summary>
            private static void KOM_I_KLID_MIN() //I_KLID_MAX
            {
                string par = "KOM_I_KLID_MIN"; //I_KLID_MAX

                ZNastav(7.0, 3.6); // Nap. nast. z 6.5 na 7.0 pro vyber U buzeni z alternatoru ![V_KONSTANTY;151]
                BINNastav(BIN_PIN.BIN4, true);                      //BIN4 UVEN Solar - Napájení odpojit po ukončení testu  
                BINNastav(BIN_PIN.BIN10, true);
                wait.ms(2000);
                MNastav(Merst.Imin, 0);

                double hodnota;
                CekejNaInterval(par, out hodnota, 3, 100, 5000, 200);

                frm.Uloz_do_table(par, hodnota.ToString(), 1);
                frm.Uloz_do_table("KOM_I_KLID_MAX", hodnota.ToString(), 1);

                OdpojSignal();
            }
            /// <summary>
            /// Throws before any output is touched when ini was never built, naming path_ini in the
            /// message.
            /// </summary>
            private static void KOMUNIKACE_MODEM()
            {
                if (ini == null) throw new Exception("Soubor neexistuje! " + path_ini);

                // [KONSTANTY] Napájecí napětí při testu modemu
                ZNastav(7.0, 3.6);

                // [KONSTANTY] HLAVOLAM, SWwoff, SWMode8
                // Solar, V_BAT, Solar odpojit po ukončení testu
                BINNastav(BIN_PIN.BIN4, true);
                // Relay - Baterie  
                BINNastav(BIN_PIN.BIN10, true);                  

                // ![V_KONSTANTY;93] T24=PŘ33, T25=PŘ7
                MUXNastav(
                    MUX0.RM7,                    // T24 - UART
                    MUX1.FREE,
                    MUX2.FREE,
                    MUX3.FREE,
                    MUX4.NET_UART,
                    MUX5.RM5,
                    MUX6.FREE,
                    MUX7.RM1);                        // T25 - U_bat

                DMUXNastav(
                    7,
                    0,
                    0,
                    0,
                    6,
                    5,
                    0,
                    4);                           // T25 - U_bat

                // The port speed comes from CONFIG/RYCHLOST_PORT, with 57600 passed as the
                // fallback. The wait below uses CONFIG/CAS_ZAP in seconds, with 1 as its fallback.
                Testy.usbC1.Open_Desc("PPZ148C1", ini.GetUInt("CONFIG", "RYCHLOST_PORT", 57600));

                //modem se chvili zapina
                wait.s(ini.GetUInt("CONFIG", "CAS_ZAP", 1));

                TEST_KOMUNIKACE_MODEM(ini, vyr_c_modemu);
            }

            /// <summary>
            /// Teardown step that sends the last entry of the AT_prikazy section on usbC1. It does
            /// nothing when ini was never built.
            /// </summary>
            private static void OdpojModem()
            {
                if (ini == null) return; //tzn test nezapocal

                // Any failure is swallowed so the caller's teardown continues: a missing key, a
                // failed conversion, or an error from ModemAnswer.
                try
                {
                    // The entry is split into command, expected answer, retry count and timeout.
                    // Convert.ToByte throws for a retry outside 0–255, and Convert.ToUInt32 throws
                    // for a timeout outside UInt32.
                    Dictionary<IniReaderModem.tvalue, string> dict = ini.GetDictLast("AT_prikazy");
                    ModemAnswer(usbC1, usbC1,
                        dict[IniReaderModem.tvalue.command],
                        dict[IniReaderModem.tvalue.answer],
                        Convert.ToByte(dict[IniReaderModem.tvalue.retry]),
                        Convert.ToUInt32(dict[IniReaderModem.tvalue.timeout]));
                }
                catch { }
            }
        } //elcor3_d_modemu_LTE_Cat1_ELS62


    }
}
