/*
 * Runs board tests for the d_baterie_LTE group: each method routes signals through the MUX and
 * DMUX switches, powers the board with ZNastav and BINNastav, reads the meter with MNastav and
 * MCti, and writes results into grid rows through frm.Uloz_do_table. One reading is stored under
 * both the _MIN and the _MAX row of a parameter. Each measuring method ends with a call to
 * OdpojSignal, which returns outputs, source and routing to a rest state so the next method starts
 * from the same point. VYR_C_TEST reads the module-info block from the on-board EEPROM and stops
 * the run when its serial number differs from the one typed into the form.
 */
using Tester;
namespace Testovani {
    using EEPROM;
    using global::Telves.Comms.Core.Enums;
    using System;

    internal static partial class Testy {

        #region bbaterie_LTE
        public static partial class d_baterie_LTE {
            // interní testy
            static byte EEPROM_I2C_address = 0xA0;    //I2C adresa EEPROM paměti na módulu
            /// <summary>
            /// Start offsets of the four EEPROM blocks; the gaps leave 56 bytes for module info, 16
            /// for battery and 8 for battery duration before the next block begins.
            /// </summary>
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;
            static byte EEPROM_ADDR_T_BATT = 56;
            static byte EEPROM_ADDR_T_BATT_DURATION = 72;
            static byte EEPROM_ADDR_T_BATT_CONST = 80;

            /// <summary>
            /// d_baterie_LTE
            /// </summary>
            private static void U_D1_MIN() {
                // p holds the grid row name; the same reading is also written to the U_D1_MAX row
                // below.
                string p = nameof(U_D1_MIN);
                MUXNastav(MUX0.CH2, MUX1.NC, MUX2.CH3, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
                DMUXNastav(7, 0, 7, 0, 0, 0, 0, 0);
                BINNastav(BINPIN.PIN3, true);       //BIN 0 - ON
                ZNastav(6, 0);
                BINNastav(BINPIN.PIN2, true);       //BIN 2 - BIN3
                // PIN3, the source and PIN2 get a second to settle before PIN4 is switched on, and
                // the meter gets another second before MCti reads volts.
                wait.ms(1000);
                BINNastav(BINPIN.PIN4, true);       // vybuzovák
                MNastav(MERVST.CTENI_NAPETI_V, 0);
                wait.ms(1000);
                MCti(out double Umereno);
                frm.Uloz_do_table(p, Umereno.ToString(), 2);

                frm.Uloz_do_table("U_D1_MAX", Umereno.ToString(), 2);

                OdpojSignal();
            }
            private static void BAT_LTE_Vbat_MIN() {
                // Vbat and Ubat use the same MUX0 CH4 and MUX6 CH3 routing; only DMUX channel 0
                // changes, 0 for Vbat and 1 for Ubat.
                string p = nameof(BAT_LTE_Vbat_MIN);
                MUXNastav(MUX0.CH4, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(BINPIN.PIN3, true);
                MNastav(MERVST.CTENI_NAPETI_V, 0);
                wait.ms(100);
                MCti(out double Umereno);
                frm.Uloz_do_table(p, Umereno.ToString(), 2);
                frm.Uloz_do_table("BAT_LTE_Vbat_MAX", Umereno.ToString(), 2);

                p = "BAT_LTE_Ubat_MIN";
                MUXNastav(MUX0.CH4, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.CTENI_NAPETI_V, 0);
                wait.ms(100);
                MCti(out Umereno);
                frm.Uloz_do_table(p, Umereno.ToString(), 2);
                frm.Uloz_do_table("BAT_LTE_Ubat_MAX", Umereno.ToString(), 2);

                p = "BAT_LTE_I_VYST_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.CH6, MUX3.CH2, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // PIN4 is switched on here and left on through the Vbat_ZAT reading, which uses
                // the Ubat routing; it is cleared only after that reading.
                BINNastav(BINPIN.PIN4, true); //vybuzovak
                MNastav(MERVST.CTENI_NAPETI_mV, 0);
                wait.ms(1000);
                // The mV reading is divided by 0.1 before storing, so 25 mV is written as 250.
                MCti(out Umereno); Umereno /= 0.1;
                frm.Uloz_do_table(p, Umereno.ToString(), 2);
                frm.Uloz_do_table("BAT_LTE_I_VYST_MAX", Umereno.ToString(), 2);

                p = "BAT_LTE_Vbat_ZAT_MIN";
                MUXNastav(MUX0.CH4, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.CTENI_NAPETI_V, 0);
                wait.ms(100);
                MCti(out Umereno);
                frm.Uloz_do_table(p, Umereno.ToString(), 2);
                frm.Uloz_do_table("BAT_LTE_Vbat_ZAT_MAX", Umereno.ToString(), 2);
                BINNastav(BINPIN.PIN4, false);
                // EEPROM
                p = "BAT_LTE_EEPROM_WR";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.CH2, MUX3.CH1, MUX4.NC, MUX5.NC, MUX6.CH2, MUX7.NC);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                // The EEPROM routing and the (0, 3.3) source setting match the ones used by
                // VYR_C_TEST and the HB_04 sequence.
                ZNastav(0, 3.3);
                EEPROM_WR();
                // OK is stored as soon as EEPROM_WR returns; checking the contents is left to
                // EEPROM_RD, which receives the row name p.
                frm.Uloz_do_table(p, "OK");
                p = "BAT_LTE_EEPROM_RD";
                wait.ms(100);
                EEPROM_RD(p);

                OdpojSignal();
            }
            private static void HB_04_Vbat_MIN() {
                // Same order as BAT_LTE_Vbat_MIN without the output current step, with rows named
                // by the HB_04_ prefix.
                string p = nameof(HB_04_Vbat_MIN);
                MUXNastav(MUX0.CH4, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(BINPIN.PIN3, true);
                MNastav(MERVST.CTENI_NAPETI_V, 0);
                wait.ms(100);
                MCti(out double Umereno);
                frm.Uloz_do_table(p, Umereno.ToString(), 2);
                frm.Uloz_do_table("HB_04_Vbat_MAX", Umereno.ToString(), 2);
                p = "HB_04_Ubat_MIN";
                MUXNastav(MUX0.CH4, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.CTENI_NAPETI_V, 0);
                wait.ms(100);
                MCti(out Umereno);
                frm.Uloz_do_table(p, Umereno.ToString(), 2);
                frm.Uloz_do_table("HB_04_Ubat_MAX", Umereno.ToString(), 2);
                p = "HB_04_Vbat_ZAT_MIN";
                MUXNastav(MUX0.CH4, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.CTENI_NAPETI_V, 0);
                wait.ms(100);
                MCti(out Umereno);
                frm.Uloz_do_table(p, Umereno.ToString(), 2);
                frm.Uloz_do_table("HB_04_Vbat_ZAT_MAX", Umereno.ToString(), 2);
                BINNastav(BINPIN.PIN4, false);
                p = "HB_04_EEPROM_WR";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.CH2, MUX3.CH1, MUX4.NC, MUX5.NC, MUX6.CH2, MUX7.NC);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(0, 3.3);
                wait.ms(100);
                EEPROM_WR();
                frm.Uloz_do_table(p, "OK", 2);
                p = "HB_04_EEPROM_RD";
                // The routing is applied again before EEPROM_RD, so the read starts from the same
                // routing as the write.
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.CH2, MUX3.CH1, MUX4.NC, MUX5.NC, MUX6.CH2, MUX7.NC);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                wait.ms(100);
                EEPROM_RD(p);

                OdpojSignal();
            }

            /// <summary>
            /// Rest state shared by this class: all BIN outputs cleared, both source values zero,
            /// every MUX open except MUX6 on CH3, all DMUX at 0, then a 200 ms pause after the
            /// power-off notice is printed to the monitor.
            /// </summary>
            private static void OdpojSignal() {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }
            //test identifikátoru modulu
            private static void VYR_C_TEST() {
                string p = nameof(VYR_C_TEST);
                // The HB04_1PROT instance serves here as a layout template: its module-info struct
                // size sizes the read buffer, and its Deserialize fills serialNo from the bytes
                // read.
                WRITE_M24C01 wmem = new WRITE_M24C01(TYP_MODULE_INFO.HB04_1PROT); //testovaný modul je HB04 
                byte[] ppole = new byte[wmem.moduleInfo.GetStructSize()];
                BINNastav(BINPIN.PIN3, true);
                ZNastav(0, 3.3);
                wait.ms(100);
                //3.3V na ref,24C01
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.CH2, MUX3.CH1, MUX4.NC, MUX5.NC, MUX6.CH2, MUX7.NC);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                wait.ms(100);
                //uživatelský prostor
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref ppole, wmem.moduleInfo.GetStructSize(), 4);
                wmem.moduleInfo.Deserialize(ppole);
                string moduleCode = wmem.moduleInfo.serialNo.ToString();
                // Both sides are compared as decimal text after the typed number passes through
                // UInt32, so leading zeros drop out: typed 00123 becomes 123 and matches serial
                // 123. Non-numeric text makes Convert.ToUInt32 throw FormatException, and a value
                // above UInt32.MaxValue throws OverflowException.
                frm.Uloz_do_table(p, moduleCode.Equals(Convert.ToUInt32(frm.txtVyrC.Text).ToString()) ? "OK" : "ERR");
                // When Stav(p) returns false, the exception ends the run before OdpojSignal is
                // reached.
                if (!Stav(p)) throw new Exception("Nesouhlasí VYR_C, nelze pokračovat v testu");
                OdpojSignal();
            }
        }
        #endregion d_baterie_LTE
    }
}
