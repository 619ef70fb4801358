/*
 * Holds the module's register addresses and calibrates its internal temperature offset through the
 * tunnelled Modbus link. regMSP names the addresses used here and in the clock calibration: byte
 * constants for addresses below 256, ushort constants for the block from 2096. OffsetInt_T_Tunel
 * clears the offset, saves and reloads, and reads the raw internal temperature. It compares that
 * reading with the tester's reference temperature and writes the difference as the new offset. It
 * then reads everything back for the log and returns the stored offset.
 */
using System;
using System.Windows.Forms;
using GenDB;
using FTD2XX_NET;
using Tester;
using MODBUS;
using Ciselniky;

namespace Testovani {
    static partial class Testy {
        public static partial class nanoElcor_d_zakladni{
            /// <summary>
            /// Addresses are passed as plain numbers to the Modbus calls; e.g. offset_int_t is
            /// register 0x05, kor_casu is 0x06 and status_okam is 0x3c.
            /// </summary>
            private struct regMSP {
                public const byte ident_modulu = 0;
                public const byte c_revize = 1;
                public const byte vyr_c = 2;
                public const byte offset_int_t = 5;
                public const byte kor_casu = 6;
                public const byte kor_t_pt1000 = 7;
                public const byte kor_vstup_ai12 = 9;
                public const byte kor_vstup_ai13 = 11;
                public const byte kor_tlak_Up = 13;
                public const byte kor_tlak_Ut = 15;
                public const byte kor_barom_tlak = 17;
                public const byte konst_cc_VF1 = 31;
                public const byte konst_cc_VF2 = 34;
                public const byte per_probuzeni_outputs = 23;
                public const byte konfig_di_do = 24;
                public const byte namur_encoder = 25;
                public const byte konfig_anal_per = 44;
                public const byte stav_bin = 59;
                public const byte status_okam = 60;
                public const byte pocitadlo1 = 64;
                public const byte pocitadlo2 = 70;
                public const byte pocitadlo3 = 76;
                public const byte pocitadlo4 = 82;
                public const byte int_t = 92;
                public const byte tlak = 94;
                public const byte t_tlak_cidla = 96;
                public const byte t_pt1000 = 98;
                public const byte heslo = 119;
                public const byte adresa = 121;

                public const ushort barom_snimac = 2096;
                public const ushort C0 = 2097;
                public const ushort C1 = 2098;
                public const ushort C2 = 2099;
                public const ushort C3 = 2100;
                public const ushort C4 = 2101;
                public const ushort C5 = 2102;
                public const ushort C6 = 2103;
                public const ushort CRC_BS = 2104;
            }
            internal static short OffsetInt_T_Tunel() {
                long reg = Int64.MinValue;
                ushort wreg;
                double intT;
                MonitorPrint("\r\nkalibrace interní teploty MSP430");
                Modbus.ZapisRegModbusTunel(usbC0, 0, 0x77, AdrModul, regMSP.offset_int_t, 1, SECTION.Tovarni);
                Modbus.FSCoilModbusTunel(usbC0, 240, CA.WriteEEPROM, true);
                wait.ms(200);
                Modbus.FSCoilModbusTunel(usbC0, 240, CA.Reset_nacti_koef_MS, true);
                wait.ms(2000);
                Modbus.CtiRegModbusTunel(usbC0, out reg, 240, regMSP.int_t, 1);
                // Keeps only the low 16 bits of the read, as an unsigned raw count.
                wreg = (ushort)reg;
                double tPeceTest = tester.TeplCti();
                // Turns the reference temperature into raw units with the inverse of the scale
                // used for intT below (raw × 0.012895 − 277.75), rounding with Ceiling(x − 0.5).
                // E.g. 25.00 °C gives 302.75 / 0.012895 ≈ 23478.09, so 23478.
                short korekceMSP430_OffsetIntT = (short)Math.Ceiling((tPeceTest + 277.7500) / 0.012895 - 0.5);
                // The offset is the target minus the raw reading; a raw reading of 23400 in the
                // example above gives 78.
                short vystup = (short)(korekceMSP430_OffsetIntT - wreg);
                Modbus.ZapisRegModbusTunel(usbC0, vystup, 0x77, 240, regMSP.offset_int_t, 1, SECTION.Tovarni);
                Modbus.FSCoilModbusTunel(usbC0, 240, CA.WriteEEPROM, true);
                wait.ms(200);
                Modbus.FSCoilModbusTunel(usbC0, 240, CA.Reset_nacti_koef_MS, true);
                wait.ms(2000);
                Modbus.CtiRegModbusTunel(usbC0, out reg, 240, regMSP.int_t, 1);
                wreg = (ushort)reg;
                // The raw count after the new offset, shown in °C with the same scale.
                intT = 0.012895 * wreg - 277.7500;
                Modbus.CtiRegModbusTunel(usbC0, out reg, 240, regMSP.offset_int_t, 1);
                MonitorPrint("\r\nvyčtena teplota etalon (" + tPeceTest.ToString("0.00") + ") °C");
                MonitorPrint("\r\nzapsáno do reg. 0x05 MSP430 (" + vystup.ToString() + ")");
                MonitorPrint("\r\nvyčteno z reg. 0x05 MSP (" + ((short)reg).ToString() + ")");
                MonitorPrint("\r\nvyčtena interní teplota MSP (" + intT.ToString("0.00") + ") °C");
                // Returns the value read back from offset_int_t as a signed 16-bit number, not the
                // computed vystup.
                return (short)reg;
            }
        }
    }
}
