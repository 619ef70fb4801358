/*
 * Calibrates the module's real-time clock through the tunnelled Modbus link. It first clears the
 * time-correction register 0x06 (regMSP.kor_casu) and the four counters, then saves and reloads
 * the settings. Next it measures a period with Citac and writes the computed correction back to
 * register 0x06. The readings must agree within 1 µs, and the status register must not show bit 1
 * afterwards; otherwise an exception ends the test. The written correction is also handed back
 * through korekceRTC.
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
            private static void KorekceRTC_Tunel(out short korekceRTC) {
                int j = 0;
                double min = double.MaxValue, max = double.MinValue, soucet = 0, pom = 0;
                // Holds Int16.MinValue until every check has passed and the correction has been
                // written.
                korekceRTC = Int16.MinValue;
                MonitorPrint("\r\nStart kalibrace RTC");
                Modbus.ZapisRegModbusTunel(usbC0, 0, 0x77, AdrModul, 0x18, 1, SECTION.Servisni);
                frm.DotazStopTest();
                Modbus.ZapisRegModbusTunel(usbC0, 0, 0x77, AdrModul, 0x06, 1, SECTION.Tovarni);
                Modbus.ZapisRegModbusTunel(usbC0, 0, 0x77, AdrModul, regMSP.pocitadlo1, 2);
                // 0x46 is 70, the same address as regMSP.pocitadlo2, so all four counters are
                // cleared.
                Modbus.ZapisRegModbusTunel(usbC0, 0, 0x77, AdrModul, 0x46, 2);
                Modbus.ZapisRegModbusTunel(usbC0, 0, 0x77, AdrModul, regMSP.pocitadlo3, 2);
                Modbus.ZapisRegModbusTunel(usbC0, 0, 0x77, AdrModul, regMSP.pocitadlo4, 2);
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM, true);
                wait.ms(300);
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                wait.ms(300);
                Modbus.InicHeselMspTunel(usbC0, 0x77, AdrModul);
                frm.DotazStopTest();
                Modbus.ZapisRegModbusTunel(usbC0, 1, 0x77, AdrModul, 0x17, 1, SECTION.Tovarni);
                frm.DotazStopTest();
                wait.ms(5000);
                // At most two rounds of five readings. The second round runs only if the first
                // spread by more than 1 µs, and only the last round's min, max and sum are kept.
                for (int i = 0; i < 2; i++) {
                    min = double.MaxValue;
                    max = double.MinValue;
                    pom = 0;
                    soucet = 0;
                    j = 0;
                    for (; j < 5; j++) {
                        pom = Citac(2, false);
                        soucet += pom;
                        MonitorPrint("změřená hodnota=" + pom.ToString() + "s");
                        if (pom > max) max = pom;
                        if (pom < min) min = pom;
                    }
                    if ((max - min) <= 1e-6) break;
                }
                MonitorPrint("\r\nMax=" + max.ToString() + "s");
                MonitorPrint("\r\nMin=" + min.ToString() + "s");
                // A zero at either extreme is treated as a failed measurement.
                if ((max.Equals(0.0)) || (min.Equals(0.0))) {
                    MonitorPrint("\r\nMax=" + max.ToString() + "s, Min=" + min.ToString() + "s ERR");
                    throw new Exception("\r\nMax=" + max.ToString() + "s, Min=" + min.ToString() + "s");
                }
                if ((max - min) > 1e-6) {
                    MonitorPrint("\r\nMax-Min=" + Convert.ToString((max - min) * 1e6) + "us ERR");
                    throw new Exception("\r\nMax-Min=" + Convert.ToString((max - min) * 1e6) + "us a ma byt < 1 us");
                }
                else {
                    MonitorPrint("\r\nMax-Min=" + Convert.ToString((max - min) * 1e6) + "us OK");
                    // j is 5 after the inner loop, so this is the mean of the last round.
                    soucet = soucet / j;
                    MonitorPrint("\r\nPrůměr z naměřených hodnot=" + soucet.ToString() + "s");
                    // Converts the deviation from 1 s into register units of 1/327680 s; adding
                    // ±0.5 before the (long) cast rounds half away from zero. E.g. a mean of
                    // 0.999990 s gives 3.2768, plus 0.5 is 3.7768, written as 3; a mean of
                    // 1.000010 s gives −3.7768, written as −3.
                    double opravReg = (1 - soucet) * 32768.0 * 10.0;
                    if (opravReg < 0.0) opravReg -= 0.5; else opravReg += 0.5;
                    Modbus.ZapisRegModbusTunel(usbC0, (long)opravReg, 0x77, AdrModul, 0x06, 1, SECTION.Tovarni);
                    korekceRTC = (Int16)opravReg;
                    frm.DotazStopTest();
                    MonitorPrint("\r\nDo reg. " + "0x" + string.Format("{0:X2}", 0x06) + " zapsána hodnota=" + ((long)opravReg).ToString());
                    Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM, true);
                    wait.ms(2000);
                    frm.DotazStopTest();
                    long reg;
                    // 0x3c is regMSP.status_okam (60); only bit 1 of its low byte is tested after
                    // the EEPROM write.
                    Modbus.CtiRegModbusTunel(usbC0, out reg, AdrModul, 0x3c, 1);
                    if ((((byte)reg) & BYT.BIT1) == BYT.BIT1) {
                        MonitorPrint("\r\nStatus Bit1 = 1 ERR");
                        throw new Exception("\r\nStatus Bit1 = 1 ERR");
                    }
                    else {
                        MonitorPrint("\r\nStatus Bit1 = 0 OK");
                    }
                }
            }
        }
    }
}
