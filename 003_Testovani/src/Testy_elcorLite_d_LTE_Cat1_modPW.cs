/*
 * Runs individual measurement steps of a board test. Each step sets up the fixture through
 * MUXNastav, DMUXNastav, ZNastav, BINNastav and MNastav, waits, then reads a value with MCti or
 * CekejNaInterval. The value is written to the form table with frm.Uloz_do_table, usually under
 * both the _MIN and _MAX name of the parameter. Most steps end with OdpojSignal, so the next one
 * starts from a reset fixture. KOM_KONT_VYR_CISLA reads the module info from the EEPROM over I2C
 * and fills the shared ini, path_ini and vyr_c_modemu fields. KOMUNIKACE_MODEM throws and
 * OdpojModem does nothing while ini is null, so the EEPROM step has to run before them.
 */
using System;
using System.Collections.Generic;

using Tester;
using EEPROM;
using static Testovani.Testy;
using ModbusPPZ;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_LTE_Cat1_modPW
        {
            /// <summary>
            /// Holds only constants, so it works as a named group for the INA226 addresses and the
            /// two bytes of the power-down value; no instance is needed to use them.
            /// </summary>
            private struct regINA //registry INA226
            {
                public const byte AdrModul = 0x80;    //adresa pro modul 
                public const byte AdrPowerDown = 0x00;
                public const byte AdrUR = 0x01;
                public const byte AdrUBat = 0x02;
                public const byte PowerDown_hi = 0x41;
                public const byte PowerDown_lo = 0x20;
            }
            /// <summary>
            /// Command strings and the reply text expected for some of them: CPIN goes with
            /// CPIN_OK, and POWER_DOWN_LTE goes with POWER_DOWN_OK. These are static fields, not
            /// const, so they can be reassigned at run time.
            /// </summary>
            static string OK = "OK", IMEI = "AT+CGSN", FW = "AT+CGMR", ATE = "ATE0", REVISION = "REVISION", CPIN = "AT+CPIN?", CPIN_OK = "+CPIN: READY", POWER_DOWN_LTE = "AT^SMSO", POWER_DOWN_OK = "NORMAL POWER DOWN";
            /// <summary>
            /// verDPS picks the precharge branch in the Prepeti_ steps: below 4 it pulses
            /// O_PREDNABIJENI, and from 4 upward it switches MUX7 to TP9 instead. It starts at 0,
            /// so the pulse branch applies until something assigns it.
            /// </summary>
            static byte verDPS = 0, repeatWakeup = 25, repeatRead = 7;
            /// <summary>
            /// I2C device address and start offset that KOM_KONT_VYR_CISLA passes to CteniI2C to
            /// read the module info block.
            /// </summary>
            static byte EEPROM_I2C_address = 0xAA, EEPROM_ADDR_T_MODULE_INFO = 0x00;

            #region--- KONTROLA ------- KONTROLA ------- KONTROLA ------- KONTROLA ------- KONTROLA ------- KONTROLA ---
 

            #region--- VÝŘEZ A KALIBRACE 0 bodu ------- VÝŘEZ A KALIBRACE 0 bodu ------- VÝŘEZ A KALIBRACE 0 bodu --- 
            /// <summary>
            /// Records the output at two settings of the second ZNastav value, first 4.1 and then
            /// 4.5. Each reading is stored as both MIN and MAX of its parameter, so the row holds a
            /// single calibration point rather than a range. The first read waits 500 ms after BIN5
            /// is switched on, and the second waits 1000 ms after the value changes.
            /// </summary>
            static void U_OUT_4V1_MIN() // nastavení bodu kalibrace
            {
                string varName = "U_OUT_4V1_MIN";
                MUXNastav(MUX0.U1, MUX1.Open, MUX2.Open, MUX3.Open, MUX4.Open, MUX5.Open, MUX6.U_H1, MUX7.Open);
                DMUXNastav(4, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.EGH2, 0);
                ZNastav(0.0, 4.1);
                BINNastav(BINPIN.BIN5, true);
                wait.ms(500);
                MCti(out double hodnota);
                frm.Uloz_do_table(varName, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_OUT_4V1_MAX", hodnota.ToString(), 2);
                // U out 4V5
                varName = "U_OUT_4V5_MIN";
                // Routing and meter stay as set above; only the supply value changes for the
                // second point.
                ZNastav(0.0, 4.5);
                wait.ms(1000);
                MCti(out hodnota);
                frm.Uloz_do_table(varName, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_OUT_4V5_MAX", hodnota.ToString(), 2);
                OdpojSignal();
            }
            #endregion -- VÝŘEZ A KALIBRACE 0 bodu ------- VÝŘEZ A KALIBRACE 0 bodu ------- VÝŘEZ A KALIBRACE 0 bodu ---


            #region--- router TP9 --- TP10 --------------------------------------------------------------------------------
            /// <summary>
            /// Q16_Q17 is enabled and given 1000 ms before anything is routed. ZNastav then
            /// supplies 5.0 on the first value and 0.0 on the second, and O_U_IN_EXT is switched on
            /// last, with another 1000 ms before the read.
            /// </summary>
            static void U_TP10_ONLY_EXT_MIN() // router
            {
                string varName = "U_TP10_ONLY_EXT_MIN";
                BINNastav(BINPIN.Q16_Q17, true);
                wait.ms(1000);                       // povolit DC - DC pro vodič
                MUXNastav(MUX0.Open, MUX1.Open, MUX2.Open, MUX3.U_H3_EXT, MUX4.Open, MUX5.Open, MUX6.U_H1, MUX7.Open);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                MNastav(MERVST.EGH2, 0);
                ZNastav(5.0, 0.0);                   // 5.0 = U_IN
                BINNastav(BINPIN.O_U_IN_EXT, true);
                wait.ms(1000);
                MCti(out double hodnota);
                frm.Uloz_do_table(varName, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_TP10_ONLY_EXT_MAX", hodnota.ToString(), 2);
                OdpojSignal();
            }
            #endregion -- router TP9 --- TP10 ------------------------------------------------------------

            #region--- UNAP38_Q6_ON - - - - D7 - - UNAP38_Q8_ON - - - - Q15 - Q18 Q6 - - Q8 --- Q6_OFF --- Q8_OFF ---
            /// <summary>
            /// Walks one circuit through several states in a fixed order, and each read depends on
            /// the state the previous block left. The order is: UNAP38 ON, TP13, TP13 after
            /// precharge, TP15 settling, current via EGH1, then the UNAP38 OFF level after
            /// rerouting. Reordering the blocks changes which state each value is taken in.
            /// </summary>
            static void Prepeti_D6_U12_Q6()
            {
                ZNastav(5.0, 4.5);
                BINNastav(BINPIN.BIN6, true);    // hradla odpojena gate_gnd, napájení na obvody z U_OUT
                wait.ms(1000);
                string varName = "UNAP38_Q6_ON_MIN";
                // DMUXEnable for A_Usb is called with false before the first routing, and again
                // the same way before the final UNAP38 OFF read.
                DMUXEnable(ADDR.A_Usb, false);            // USB připojit - z MCU - PC
                MUXNastav(MUX0.EDT, MUX1.Open, MUX2.Open, MUX3.U_H3_EXT, MUX4.Open, MUX5.Open, MUX6.U_H1, MUX7.Open);
                DMUXNastav(3, 0, 0, 3, 0, 0, 0, 0);
                MNastav(MERVST.EGH2, 0);
                wait.ms(100);
                MCti(out double hodnota);
                frm.Uloz_do_table(varName, hodnota.ToString(), 2);
                frm.Uloz_do_table("UNAP38_Q6_ON_MAX", hodnota.ToString(), 2);
                // OFF
                varName = "U_TP13_MIN";
                MUXNastav(MUX0.EDT, MUX1.TP6, MUX2.Open, MUX3.Open, MUX4.Open, MUX5.Open, MUX6.U_H1, MUX7.Open);
                DMUXNastav(3, 7, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.EGH2, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(varName, hodnota.ToString(), 1);
                frm.Uloz_do_table("U_TP13_MAX", hodnota.ToString(), 1);
                // Ostatní přenastavit
                varName = "U_TP13_OV_MIN"; // mezi 3 A4 pokles
                MUXNastav(MUX0.EDT, MUX1.TP6, MUX2.Open, MUX3.Open, MUX4.TP16, MUX5.Open, MUX6.U_H1, MUX7.Open);
                DMUXNastav(3, 7, 0, 0, 7, 0, 0, 0);
                MNastav(MERVST.EGH2, 0);
                // Both branches wait 200 ms first. The pulse branch keeps O_PREDNABIJENI high for
                // 10 ms. The other branch repeats the routing just set, with MUX7 on TP9 and the
                // last DMUX value at 1. Both then wait 150 ms before the read.
                if (verDPS < 4) { wait.ms(200); BINNastav(BINPIN.O_PREDNABIJENI, true); wait.ms(10); BINNastav(BINPIN.O_PREDNABIJENI, false); }  // přednabít na 3V3 ze vstupu
                else { wait.ms(200); MUXNastav(MUX0.EDT, MUX1.TP6, MUX2.Open, MUX3.Open, MUX4.TP16, MUX5.Open, MUX6.U_H1, MUX7.TP9); DMUXNastav(3, 7, 0, 0, 7, 0, 0, 1); }  // přednabít na 3V3 ze vstupu
                wait.ms(150);
                MCti(out hodnota);
                frm.Uloz_do_table(varName, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_TP13_OV_MAX", hodnota.ToString(), 2);
                // MODUL_U_Q1_Q3_Q13  TP15
                varName = "U_TP15_Q6_MIN"; // mezi 3 A4 pokles
                MUXNastav(MUX0.EDT, MUX1.Open, MUX2.Open, MUX3.Open, MUX4.TP16, MUX5.TP15, MUX6.U_H1, MUX7.Open);
                DMUXNastav(3, 0, 0, 0, 7, 3, 0, 0);
                MNastav(MERVST.EGH2, 0);                 // nastavit měřák
                wait.ms(100);
                // CekejNaInterval replaces the single MCti read here; its result in hodnota is
                // stored under both table names as elsewhere.
                CekejNaInterval(varName, out hodnota, 1, 100, 5000);  // může se pomalu rozběhnout
                frm.Uloz_do_table(varName, hodnota.ToString(), 1);
                frm.Uloz_do_table("U_TP15_Q6_MAX", hodnota.ToString(), 1);
                // běžící
                varName = "I_D6_MIN";
                // Only the meter mode changes, to EGH1; the TP15 routing is kept, so the current
                // is read in the same circuit state.
                MNastav(MERVST.EGH1, 0);                 // nastavit měřák
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(varName, hodnota.ToString(), 1);
                frm.Uloz_do_table("I_D6_MAX", hodnota.ToString(), 1);
                // na ON
                varName = "UNAP38_Q6_OFF_MIN";
                DMUXEnable(ADDR.A_Usb, false);            // USB připojit - z MCU - PC
                MUXNastav(MUX0.Open, MUX1.Open, MUX2.Open, MUX3.U_H3_EXT, MUX4.Open, MUX5.Open, MUX6.U_H1, MUX7.Open);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                MNastav(MERVST.EGH2, 0);
                wait.ms(100);
                // Routing drops EDT, TP6, TP16 and TP15 and keeps only U_H3_EXT and U_H1 while
                // waiting for the OFF level.
                CekejNaInterval(varName, out hodnota, 1, 100, 3000);  // mezi 3 A4 pokles
                frm.Uloz_do_table(varName, hodnota.ToString(), 2);
                frm.Uloz_do_table("UNAP38_Q6_OFF_MAX", hodnota.ToString(), 2);
                OdpojSignal();
            }
            /// <summary>
            /// Same sequence as Prepeti_D6_U12_Q6 for the Q8 branch, with TP14 in place of TP13 and
            /// I_D7 as the current. In the TP14 and TP15 blocks, the second and fifth DMUX values
            /// are 0, where the Q6 step uses 7.
            /// </summary>
            static void Prepeti_D7_U11_Q8()  // typ 2
            {
                ZNastav(5.0, 4.5);
                BINNastav(BINPIN.BIN6, true);    // hradla odpojena gate_gnd, napájení na obvody z U_OUT
                wait.ms(1000);
                string varName = "UNAP38_Q8_ON_MIN";
                DMUXEnable(ADDR.A_Usb, false);            // USB připojit - z MCU - PC
                MUXNastav(MUX0.EDT, MUX1.Open, MUX2.Open, MUX3.U_H3_EXT, MUX4.Open, MUX5.Open, MUX6.U_H1, MUX7.Open);
                DMUXNastav(3, 0, 0, 3, 0, 0, 0, 0);
                MNastav(MERVST.EGH2, 0);
                wait.ms(100);
                MCti(out double hodnota);
                frm.Uloz_do_table(varName, hodnota.ToString(), 2);
                frm.Uloz_do_table("UNAP38_Q8_ON_MAX", hodnota.ToString(), 2);
                // 3.3 interní
                varName = "U_TP14_MIN";
                MUXNastav(MUX0.EDT, MUX1.TP6, MUX2.Open, MUX3.Open, MUX4.Open, MUX5.Open, MUX6.U_H1, MUX7.Open);
                DMUXNastav(3, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.EGH2, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(varName, hodnota.ToString(), 1);
                frm.Uloz_do_table("U_TP14_MAX", hodnota.ToString(), 1);
                // Ostatní přenastavit
                varName = "U_TP14_OV_MIN";
                MUXNastav(MUX0.EDT, MUX1.TP6, MUX2.Open, MUX3.Open, MUX4.TP16, MUX5.Open, MUX6.U_H1, MUX7.Open);
                DMUXNastav(3, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.EGH2, 0);
                if (verDPS < 4) { wait.ms(200); BINNastav(BINPIN.O_PREDNABIJENI, true); wait.ms(10); BINNastav(BINPIN.O_PREDNABIJENI, false); }  // přednabít na 3V3 ze vstupu
                else { wait.ms(200); MUXNastav(MUX0.EDT, MUX1.TP6, MUX2.Open, MUX3.Open, MUX4.TP16, MUX5.Open, MUX6.U_H1, MUX7.TP9); DMUXNastav(3, 0, 0, 0, 0, 0, 0, 1); }  // přednabít na 3V3 ze vstupu 
                wait.ms(150);
                MCti(out hodnota);
                frm.Uloz_do_table(varName, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_TP14_OV_MAX", hodnota.ToString(), 2);
                // MODUL_U_Q1_Q3_Q13  TP15
                varName = "U_TP15_Q8_MIN"; // mezi 3 A4 pokles
                MUXNastav(MUX0.EDT, MUX1.Open, MUX2.Open, MUX3.Open, MUX4.TP16, MUX5.TP15, MUX6.U_H1, MUX7.Open);
                DMUXNastav(3, 0, 0, 0, 0, 3, 0, 0);
                MNastav(MERVST.EGH2, 0);
                wait.ms(100);
                CekejNaInterval(varName, out hodnota, 1, 100, 5000);  // může se pomalu rozběhnout
                frm.Uloz_do_table(varName, hodnota.ToString(), 1);
                frm.Uloz_do_table("U_TP15_Q8_MAX", hodnota.ToString(), 1);
                // běžící - proud napájení obvodů
                varName = "I_D7_MIN";
                MNastav(MERVST.EGH1, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(varName, hodnota.ToString(), 1);
                frm.Uloz_do_table("I_D7_MAX", hodnota.ToString(), 1);
                // na ON
                varName = "UNAP38_Q8_OFF_MIN";
                DMUXEnable(ADDR.A_Usb, false);            // USB připojit - z MCU - PC
                MUXNastav(MUX0.Open, MUX1.Open, MUX2.Open, MUX3.U_H3_EXT, MUX4.Open, MUX5.Open, MUX6.U_H1, MUX7.Open);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                MNastav(MERVST.EGH2, 0);
                wait.ms(100);
                CekejNaInterval(varName, out hodnota, 1, 100, 3000);  // mezi 3 A4 pokles
                frm.Uloz_do_table(varName, hodnota.ToString(), 2);
                frm.Uloz_do_table("UNAP38_Q8_OFF_MAX", hodnota.ToString(), 2);
                OdpojSignal();
            }
            #endregion--- UNAP38_Q6_ON - - - - D7 - - UNAP38_Q8_ON - - - - Q15 - Q18 Q6 - - Q8 --- Q6_OFF --- Q8_OFF ---


            #region--- EEPROM - EEPROM - EEPROM - EEPROM - EEPROM - EEPROM - EEPROM - EEPROM - EEPROM - EEPROM - EEPROM ---
            /// <summary>
            /// Builds the module info object from OPERACE_PARAMETRIZACE3 and sizes the read buffer
            /// to its struct size. It then powers the board, reads that many bytes from the EEPROM
            /// and deserializes them. The serial number becomes vyr_c_modemu and is compared with
            /// frm.txtVyrC to give OK or ERR. The same module info selects the INI path for the
            /// later modem steps.
            /// </summary>
            static void KOM_KONT_VYR_CISLA()
            {
                string varName = "KOM_KONT_VYR_CISLA";
                EEPROM.WRITE_M24C01 eep = new EEPROM.WRITE_M24C01((global::Telves.Comms.Core.Enums.TYP_MODULE_INFO)OPERACE_PARAMETRIZACE3);
                // The buffer length is also the byte count given to CteniI2C, so the read covers
                // exactly what Deserialize receives.
                byte[] pole = new byte[eep.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.Open, MUX1.Open, MUX2.TP7, MUX3.TP9, MUX4.Open, MUX5.Open, MUX6.TP7, MUX7.Open);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                // Same power-up as KOM_I_KLID_MIN and KOMUNIKACE_MODEM: 6 on the second ZNastav
                // value, then BIN5 and O_IN_BAT, then a 2000 ms wait.
                ZNastav(0.0, (double)6);                    // U out 6V
                BINNastav(BINPIN.BIN5, true);
                BINNastav(BINPIN.O_IN_BAT, true);                   // napájení z pomocného zdroje
                wait.ms(2000);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref pole, pole.Length, 4);
                eep.moduleInfo.Deserialize(pole);
                vyr_c_modemu = eep.moduleInfo.serialNo.ToString();
                // The comparison is exact string equality, so any leading zeros or spaces that
                // differ between the two texts give ERR.
                frm.Uloz_do_table(varName, (vyr_c_modemu == frm.txtVyrC.Text) ? "OK" : "ERR");
                varName = "KOM_TYP_MODEMU";
                frm.Uloz_do_table(varName, NazevModemu(vyr_c_modemu));
                // path_ini and ini are shared with KOMUNIKACE_MODEM and OdpojModem; this step
                // assigns them from the module info just read.
                path_ini = PathINI(eep.moduleInfo);
                ini = new IniReaderModem(path_ini);
                OdpojSignal();
            }
            #endregion -- EEPROM - EEPROM - EEPROM - EEPROM - EEPROM - EEPROM - EEPROM - EEPROM - EEPROM - EEPROM - EEPROM ---


            #region--- UBAT modem - UBAT modem - UBAT modem - UBAT modem - UBAT modem - UBAT modem - UBAT modem -----
            /// <summary>
            /// Powers the board as the EEPROM step does, switches the meter to IGH1 and reads the
            /// current with CekejNaInterval. The call passes an extra argument of 200 that the
            /// voltage waits in this class do not use. MIN and MAX receive the same value.
            /// </summary>
            static void KOM_I_KLID_MIN()
            {
                string varName = "KOM_I_KLID_MIN";
                ZNastav(0.0, (double)6);                    // U out 6V
                BINNastav(BINPIN.BIN5, true);
                BINNastav(BINPIN.O_IN_BAT, true);                   // napájení z pomocného zdroje
                wait.ms(2000);
                MNastav(MERVST.IGH1, 0);                 // nastavit měřák
                CekejNaInterval(varName, out double hodnota, 3, 100, 5000, 200);
                frm.Uloz_do_table(varName, hodnota.ToString(), 1);
                frm.Uloz_do_table("KOM_I_KLID_MAX", hodnota.ToString(), 1);
                OdpojSignal();
            }
            #endregion -- UBAT modem - UBAT modem - UBAT modem - UBAT modem - UBAT modem - UBAT modem - UBAT modem -----


            #region--- KOMUNIKACE_MODEM - KOMUNIKACE_MODEM - KOMUNIKACE_MODEM - KOMUNIKACE_MODEM - KOMUNIKACE_MODEM -----
            static void KOMUNIKACE_MODEM()
            {
                // Fails the step when no INI reader was created, naming the path that was tried.
                if (ini == null) throw new System.Exception("Soubor neexistuje! " + path_ini);
                ZNastav(0.0, (double)6);                    // U out 6V
                BINNastav(BINPIN.BIN5, true);
                BINNastav(BINPIN.O_IN_BAT, true);                   // napájení z pomocného zdroje
                wait.ms(2000);
                MUXNastav(MUX0.RXD, MUX1.Open, MUX2.Open, MUX3.Open, MUX4.U_H3, MUX5.A_KAM, MUX6.Open, MUX7.TXD);
                DMUXNastav(7, 0, 0, 0, 6, 5, 0, 4);
                // The baud rate comes from CONFIG/RYCHLOST_PORT, with 57600 passed as the default.
                // The port name PPZ148C1 is the one Parametry opens at 9600.
                usbC1.Open_Desc("PPZ148C1", ini.GetUInt("CONFIG", "RYCHLOST_PORT", 57600));
                // Waits CAS_ZAP seconds, with 1 passed as the default, before the modem exchange
                // starts.
                wait.s(ini.GetUInt("CONFIG", "CAS_ZAP", 1));
                // This step does not call OdpojSignal afterwards, so supply, routing and the open
                // port remain as set here.
                TEST_KOMUNIKACE_MODEM(ini, vyr_c_modemu);
            }

            #endregion -- KOMUNIKACE_MODEM - KOMUNIKACE_MODEM - KOMUNIKACE_MODEM - KOMUNIKACE_MODEM - KOMUNIKACE_MODEM -----

            // odpojit nastavovaný modem

            static void OdpojModem()
            {
                // Returns without action when no INI was loaded, so it can be called even if the
                // EEPROM step never ran.
                if (ini == null) return;
                // Any failure is swallowed by the empty catch, whether a missing key, a bad number
                // or an error from ModemAnswer, so the caller gets no result either way.
                try
                {
                    // Uses the last entry of the AT_prikazy section. Its retry and timeout strings
                    // are converted below: for example, retry "3" becomes 3, while a value above
                    // 255 or a non-numeric one throws in Convert.ToByte.
                    Dictionary<IniReaderModem.tvalue, string> value = ini.GetDictLast("AT_prikazy");
                    // usb1 and usb2 are both usbC1, so the command is sent and the reply read on
                    // the same port.
                    ModemAnswer(
                    usb1: usbC1, usb2: usbC1,
                    tx: value[IniReaderModem.tvalue.command], rx: value[IniReaderModem.tvalue.answer],
                    repeat: Convert.ToByte(value[IniReaderModem.tvalue.retry]),
                    timeout: Convert.ToUInt32(value[IniReaderModem.tvalue.timeout]) );
                }
                catch { }
            }
            #endregion
        }
    }
}
