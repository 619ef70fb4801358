/*
 * Runs production test steps for a pressure and temperature converter module over Modbus at the
 * fixed slave address AdrModul. Each step sets the tester's multiplexers, supply or meter as
 * needed, reads or writes module registers, and stores results by key with frm.Uloz_do_table; most
 * steps end with OdpojSignal. Later steps read earlier results back through Namereno. The
 * reference steps (ETALON_HW, ETALON_TEPLOTA_HW) write the acceptance windows for the
 * MEAS_*_MIN/MAX keys, and the DB_KONTROLA reports format the stored readings, so those steps must
 * run first. The ch struct with iv and iw collects register bytes and sends them as one
 * factory-section write.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FTD2XX_NET;
using System.Windows.Forms;

using USBFLASHPRO430;
using Tester;
using Ciselniky;
using MODBUS;
using Testovani;

using static Testovani.Testy.d_prevodniku;
namespace Testovani
{
    static partial class Testy
    {
        public static partial class d_prevodniku_EDT129
        {
            /// <summary>
            /// Holds the state for one batched register write: the last inserted address and size,
            /// the bytes collected so far, and the register where the write starts. In a default ch
            /// the buffer is null, so it must be assigned before iv appends to it.
            /// </summary>
            [StructLayout(LayoutKind.Auto)]
            internal struct ch
            {
                /// <summary>
                /// Set by iv to the address of the last appended chunk, so a caller can check
                /// whether the next chunk is contiguous.
                /// </summary>
                public int predchoziAdresaRegistru;
                public int predchoziPocetBytu;
                public List<byte> buffer;
                /// <summary>
                /// Register where iw starts writing. A value of 0 makes iw skip the write.
                /// </summary>
                public int pocatecniAdresaRegistru;
            }


            static void DB_KONTROLA()
            {
                // Maps the RD_TYPE code to a label. Prefixing "0" makes an empty stored value
                // parse as 0 ("nezname"), while a code missing from the dictionary throws
                // KeyNotFoundException.
                Dictionary<int, string> TIT = new Dictionary<int, string>() 
                {
                    {0,"nezname"},{1,"tlak abs."},{2,"tlak rel."},{5,"kombi tlak tepl"}, {16,"teplota"},
                };//CisZar
                Dictionary<int, string> UNIT = new Dictionary<int, string>() 
                {
                    {0,"nezname"},{3,"kPa"},{32,"°C"},
                };//CisZar

                // Relative pressure error in percent, e.g. MEAS_TLAK 101.5 and ETALON_HW 100 give
                // 1.5. Both are stored in the same unit, because ETALON_HW is stored before its
                // ×1000 scaling. A zero reference gives an infinite or NaN double instead of an
                // exception.
                double PER_TLAK = 100 * (Convert.ToDouble(Namereno("MEAS_TLAK")) - Convert.ToDouble(Namereno("ETALON_HW"))) / Convert.ToDouble(Namereno("ETALON_HW"));
                // Absolute temperature error, e.g. 23.6 measured minus 23.4 reference gives 0.2.
                double DIF_TEPLOTA = Convert.ToDouble(Namereno("MEAS_TEPLOTA")) - Convert.ToDouble(Namereno("ETALON_TEPLOTA_HW"));//chyba teploty

                // Commas are replaced by dots so that a culture with a decimal comma still prints
                // points. The PadLeft widths line each value up under its column in the header
                // row.
                string s = "[Kontrola na testeru]" + "\r\n" +
                "Cas=" + DateTime.Now.ToString("G") + "\r\n" +
                "V.č. " + frm.txtVyrC.Text + ", " + TIT[int.Parse("0" + Namereno("RD_TYPE"))] + "\r\n" +
                "Klidová spotřeba = " + Namereno("IKL_MIN").Replace(',', '.') + " " + Jednotka("IKL_MIN") + " " + (Stav("IKL_MIN") ? "OK" : "Chyba") + "\r\n" +
                "Spotřeba při měření = " + Namereno("IPR_MIN").Replace(',', '.') + " " + Jednotka("IPR_MIN") + " " + (Stav("IPR_MIN") ? "OK" : "Chyba") + "\r\n" +
                "Rozsah P " + Namereno("RD_MRANGE_TLAK_MIN") + " az " + Namereno("RD_MRANGE_TLAK_MAX") + " " + UNIT[int.Parse("0" + Namereno("RD_UNIT_TLAK"))] + "\r\n" +
                "Rozsah T " + Namereno("RD_MRANGE_TEPLOTA_MIN") + " az " + Namereno("RD_MRANGE_TEPLOTA_MAX") + " " + UNIT[int.Parse("0" + Namereno("RD_UNIT_TEPLOTA"))] + "\r\n" +
                "Změřeno P = " + Namereno("MEAS_TLAK").Replace(',', '.') + " " + UNIT[int.Parse("0" + Namereno("RD_UNIT_TLAK"))] + " " + (Stav("MEAS_TLAK") ? "OK" : "Chyba") + "\r\n" +
                "Změřeno T = " + Namereno("MEAS_TEPLOTA").Replace(',', '.') + " " + UNIT[int.Parse("0" + Namereno("RD_UNIT_TEPLOTA"))] + " " + (Stav("MEAS_TEPLOTA") ? "OK" : "Chyba") + "\r\n" +
                "\r\n" +
                " Tet[°C]  Pet[kPa]  TeplX[°C]  TlakX[kPa]  ChybaT[°C]  ChybaP[%]\r\n" +
                Namereno("ETALON_TEPLOTA_HW").Replace(',', '.').PadLeft(8, ' ') + Namereno("ETALON_HW").Replace(',', '.').PadLeft(10, ' ') +
                Namereno("MEAS_TEPLOTA").Replace(',', '.').PadLeft(11, ' ') + Namereno("MEAS_TLAK").Replace(',', '.').PadLeft(12, ' ') +
                DIF_TEPLOTA.ToString("0.##").Replace(',', '.').PadLeft(12, ' ') + PER_TLAK.ToString("0.##").Replace(',', '.').PadLeft(11, ' ') + "\r\n";

                // uint.Parse throws on an empty or non-numeric production number, so nothing is
                // saved and the table is not marked OK.
                GenDB.DB.UlozCidla(frm.result, uint.Parse(frm.txtVyrC.Text), "Kontrola na testeru", s);
                frm.Uloz_do_table("DB_KONTROLA", "OK");
            }

            /// <summary>
            /// Same report as DB_KONTROLA, with three differences: the record key is the module's
            /// own serial number read by SERIAL_NUMBER, the txtVyrC number is printed as the gas
            /// meter number, and the "Změřeno" lines show MEAS_TLAK_MIN and MEAS_TEPLOTA_MIN.
            /// MEAS_TLAK_MIN is in the ×1000-scaled unit, while the table row still uses MEAS_TLAK.
            /// </summary>
            static void DB_KONTROLA_MODULU()
            {
                // Requires the SERIAL_NUMBER step to have run; uint.Parse throws if its result is
                // missing.
                uint SERIAL_NUMBER = uint.Parse(Namereno("SERIAL_NUMBER"));

                Dictionary<int, string> TIT = new Dictionary<int, string>()
                {
                    {0,"nezname"},{1,"tlak abs."},{2,"tlak rel."},{5,"kombi tlak tepl"}, {16,"teplota"},
                };
                Dictionary<int, string> UNIT = new Dictionary<int, string>()
                {
                    {0,"nezname"},{3,"kPa"},{32,"°C"},
                };

                double PER_TLAK = 100 * (Convert.ToDouble(Namereno("MEAS_TLAK")) - Convert.ToDouble(Namereno("ETALON_HW"))) / Convert.ToDouble(Namereno("ETALON_HW"));
                double DIF_TEPLOTA = Convert.ToDouble(Namereno("MEAS_TEPLOTA")) - Convert.ToDouble(Namereno("ETALON_TEPLOTA_HW"));//chyba teploty

                string s = "[Kontrola na testeru]" + "\r\n" +
                "Cas=" + DateTime.Now.ToString("G") + "\r\n" +
                "V.č. " + SERIAL_NUMBER.ToString() + ", " + TIT[int.Parse("0" + Namereno("RD_TYPE"))] + "\r\n" +
                "V.č.plynomeru " + frm.txtVyrC.Text + "\r\n" +
                "Klidová spotřeba = " + Namereno("IKL_MIN").Replace(',', '.') + " " + Jednotka("IKL_MIN") + " " + (Stav("IKL_MIN") ? "OK" : "Chyba") + "\r\n" +
                "Spotřeba při měření = " + Namereno("IPR_MIN").Replace(',', '.') + " " + Jednotka("IPR_MIN") + " " + (Stav("IPR_MIN") ? "OK" : "Chyba") + "\r\n" +
                "Rozsah P " + Namereno("RD_MRANGE_TLAK_MIN") + " az " + Namereno("RD_MRANGE_TLAK_MAX") + " " + UNIT[int.Parse("0" + Namereno("RD_UNIT_TLAK"))] + "\r\n" +
                "Rozsah T " + Namereno("RD_MRANGE_TEPLOTA_MIN") + " az " + Namereno("RD_MRANGE_TEPLOTA_MAX") + " " + UNIT[int.Parse("0" + Namereno("RD_UNIT_TEPLOTA"))] + "\r\n" +
                "Změřeno P = " + Namereno("MEAS_TLAK_MIN").Replace(',', '.') + " " + UNIT[int.Parse("0" + Namereno("RD_UNIT_TLAK"))] + " " + (Stav("MEAS_TLAK_MIN") ? "OK" : "Chyba") + "\r\n" +
                "Změřeno T = " + Namereno("MEAS_TEPLOTA_MIN").Replace(',', '.') + " " + UNIT[int.Parse("0" + Namereno("RD_UNIT_TEPLOTA"))] + " " + (Stav("MEAS_TEPLOTA_MIN") ? "OK" : "Chyba") + "\r\n" +
                "\r\n" +
                " Tet[°C]  Pet[kPa]  TeplX[°C]  TlakX[kPa]  ChybaT[°C]  ChybaP[%]\r\n" +
                Namereno("ETALON_TEPLOTA_HW").Replace(',', '.').PadLeft(8, ' ') + Namereno("ETALON_HW").Replace(',', '.').PadLeft(10, ' ') +
                Namereno("MEAS_TEPLOTA").Replace(',', '.').PadLeft(11, ' ') + Namereno("MEAS_TLAK").Replace(',', '.').PadLeft(12, ' ') +
                DIF_TEPLOTA.ToString("0.##").Replace(',', '.').PadLeft(12, ' ') + PER_TLAK.ToString("0.##").Replace(',', '.').PadLeft(11, ' ') + "\r\n";

                GenDB.DB.UlozCidla(frm.result, SERIAL_NUMBER, "Kontrola na testeru", s);
                frm.Uloz_do_table("DB_KONTROLA_MODULU", "OK");
            }
            

            /// <summary>
            /// Programs the module CPU through the USB flash programmer. It disconnects all
            /// multiplexer lines, powers the module at 3.6 V without load, picks the programmer's
            /// device list index from CPU_TYPE, and flashes the file named in the grid row's PATH
            /// cell.
            /// </summary>
            static void PROG()
            {
                string test = "PROG_SW";

                MUXNastav(MUX0.N, MUX1.N, MUX2.N, MUX3.N, MUX4.N, MUX5.N, MUX6.N, MUX7.N);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                //--? pro UsbFlashPro
                BINNastav(2049);

                ZNastav(3.6, 0);          //zdroj:3.6V a zatizeni 0A
                wait.ms(100);

                // A CPU_TYPE matching neither case leaves MspListIndex at whatever value it
                // already holds, 0 at start or the value from an earlier run.
                switch (Hodnota("CPU_TYPE"))
                {
                    case "MSP430F2272": MspListIndex = 88; break;
                    case "MSP430G2513": MspListIndex = 296; break;
                }

                // Plain string concatenation, so the PATH cell has to start with a path separator
                // to form a valid path under the startup folder.
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();

                USBFlashPro430.Run("ProgMSP_SBW", path, MspListIndex);

                MonitorPrint(USBFlashPro430.report);

                frm.Uloz_do_table(test, "OK");
                OdpojSignal();
            }


            /// <summary>
            /// Reads register 1 and formats its two bytes as major.minor with a two-digit minor,
            /// e.g. bytes 2 and 5 give "2.05".
            /// </summary>
            static void VER_SW_CPU()
            {
                string test = "VER_SW_CPU";
                byte[] c = new byte[2];

                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out c, AdrModul, 1, 1, false, 2);
                frm.Uloz_do_table(test, string.Format("{0}.{1:00}", c[0], c[1]));
                OdpojSignal();
            }

            /// <summary>
            /// Reads register 0. The high byte is stored as the hardware variant and the low byte
            /// as RD_VER_DPS, which INI can reuse when INI_VERDPS is set to "RD_VER_DPS". INI
            /// writes the same byte order back.
            /// </summary>
            static void RD_VAR_HW()
            {
                string test = "RD_VAR_HW";
                byte[] c = new byte[2];

                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out c, AdrModul, 0, 1, false, 2);
                frm.Uloz_do_table(test, c[0].ToString());
                frm.Uloz_do_table("RD_VER_DPS", c[1].ToString());
                OdpojSignal();
            }
            /// <summary>
            /// Reads the sensor type (register 4), pressure unit (6) and temperature unit (15).
            /// Each is combined big-endian, e.g. bytes 0x00, 0x05 give 5, which the reports show as
            /// "kombi tlak tepl". Unit codes 3 and 32 map to kPa and °C.
            /// </summary>
            static void RD_TYPE()
            {
                string test = "RD_TYPE";
                byte[] c = new byte[2];
                double value;

                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out c, AdrModul, 4, 1, false, 2);
                value = (double)c[0] * 256 + (double)c[1];
                frm.Uloz_do_table(test, value.ToString());

                test = "RD_UNIT_TLAK";
                Modbus.CtiRegModbus(usbC0, out c, AdrModul, 6, 1, false, 2);
                value = (double)c[0] * 256 + (double)c[1];
                frm.Uloz_do_table(test, value.ToString());

                test = "RD_UNIT_TEPLOTA";
                Modbus.CtiRegModbus(usbC0, out c, AdrModul, 15, 1, false, 2);
                value = (double)c[0] * 256 + (double)c[1];
                frm.Uloz_do_table(test, value.ToString());
                OdpojSignal();
            }
            /// <summary>
            /// Waits one second after setting up communication before reading register 135 as a
            /// numeric value, stored with two decimals.
            /// </summary>
            static void RD_UP()
            {
                string test = "RD_UP";
                NastavKomunikaci();
                wait.ms(1000);
                Modbus.CtiRegModbusVeris(usbC0, out double value, AdrModul, 135, 2);
                frm.Uloz_do_table(test, value.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Same read as RD_UP but from register 136 and without the one-second wait.
            /// </summary>
            static void RD_UT()
            {
                string test = "RD_UT";
                NastavKomunikaci();
                Modbus.CtiRegModbusVeris(usbC0, out double value, AdrModul, 136, 2);
                frm.Uloz_do_table(test, value.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Reads the two registers from address 2 as one number and compares it with the
            /// production number in txtVyrC. On a mismatch the exception leaves before OdpojSignal
            /// runs. long.Parse throws if the text box is not numeric.
            /// </summary>
            static void RD_SN()
            {
                string test = "RD_SN";
                long c = 0;

                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out c, AdrModul, 2, 2, 2);
                frm.Uloz_do_table(test, (long.Parse(frm.txtVyrC.Text) == c) ? "OK" : "ERR");
                if (!Stav(test)) throw new Exception("Výrobní čísla se neshodují! Predtím zapsané " + c + " je špatné.");

                OdpojSignal();
            }

            /// <summary>
            /// Same two-register read as RD_SN, but stores the number itself for DB_KONTROLA_MODULU
            /// to use as its record key.
            /// </summary>
            static void SERIAL_NUMBER()
            {
                string test = "SERIAL_NUMBER";
                long c = 0;

                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out c, AdrModul, 2, 2, 2);
                frm.Uloz_do_table(test, c.ToString());
                OdpojSignal();
            }


            /// <summary>
            /// Reads the pressure measuring range from registers 11 and 13 and stores it under the
            /// MIN and MAX keys.
            /// </summary>
            static void RD_MRANGE_TLAK_MIN()
            {
                string test = "RD_MRANGE_TLAK_MIN";
                NastavKomunikaci();
                Modbus.CtiRegModbusVeris(usbC0, out double value, AdrModul, 11, 2);
                frm.Uloz_do_table(test, value.ToString());
                test = "RD_MRANGE_TLAK_MAX";
                Modbus.CtiRegModbusVeris(usbC0, out value, AdrModul, 13, 2);
                frm.Uloz_do_table(test, value.ToString());
                OdpojSignal();
            }


            /// <summary>
            /// Reads the temperature measuring range from registers 20 and 22.
            /// </summary>
            static void RD_MRANGE_TEPLOTA_MIN()
            {
                string test = "RD_MRANGE_TEPLOTA_MIN";
                NastavKomunikaci();
                Modbus.CtiRegModbusVeris(usbC0, out double value, AdrModul, 20, 2);
                frm.Uloz_do_table(test, value.ToString());
                test = "RD_MRANGE_TEPLOTA_MAX";
                Modbus.CtiRegModbusVeris(usbC0, out value, AdrModul, 22, 2);
                frm.Uloz_do_table(test, value.ToString());
                OdpojSignal();
            }



            /// <summary>
            /// Writes the hardware variant, PCB version and production number into the factory
            /// section, then commits them to EEPROM. The PCB version comes from the earlier
            /// RD_VER_DPS reading, from HeliosVER_DPS, or from the INI_VERDPS setting used
            /// literally.
            /// </summary>
            static void INI()
            {
                string test = "INI_VARHW";
                string ver_dps;
            
                switch (Hodnota("INI_VERDPS"))
                {
                    case "RD_VER_DPS":
                        ver_dps = Namereno("RD_VER_DPS");
                        break;

                    case "DPS":
                        ver_dps = HeliosVER_DPS().ToString();
                        break;

                    default:
                        ver_dps = Hodnota("INI_VERDPS");
                        break;
                }


                // Convert.ToByte throws on non-numeric text or values above 255. Values from 101
                // to 255 open a dialog for the operator instead, and cancelling it aborts the
                // step.
                if (Convert.ToByte(ver_dps) > 100)
                {//chyba
                    MessageBoxInput form_input = new MessageBoxInput("10");
                    if (form_input.ShowDialog() != DialogResult.OK) throw new Exception("Je nutne vyplnit DPS");
                    ver_dps = form_input.inputBox.Text;

                }


                NastavKomunikaci();
                // Variant goes in the high byte and PCB version in the low byte of register 0, the
                // same order RD_VAR_HW reads back.
                byte[] b = { Convert.ToByte(Hodnota("INI_VARHW")), Convert.ToByte(ver_dps) };
                // 131 is passed with every factory-section write. It matches regMSP.heslo, and iw
                // uses the same value.
                Modbus.ZapisRegModbus(usbC0, b, 131, AdrModul, 0, 1, SECTION.Tovarni, 4);
                Modbus.ZapisRegModbus(usbC0, long.Parse(frm.txtVyrC.Text), 131, AdrModul, 2, 2, SECTION.Tovarni, 4);
                // The WriteEEPROM coil persists the registers just written. The 200 ms wait that
                // follows comes before the supply is switched off.
                Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.WriteEEPROM, true, 1);

                wait.ms(200);
                ZNastav(0, 0);

                frm.UlozNamereno(test, Hodnota(test), 0);
                frm.UlozNamereno("INI_VERDPS", ver_dps, 0);
                OdpojSignal();
            }


            /// <summary>
            /// Writes the register values that ZapisZeSouboru takes for this test, persists them
            /// with WriteEEPROM, then switches the supply off and waits a second.
            /// </summary>
            static void INI_DEFAULT()
            {
                string test = "INI_DEFAULT";
                byte[] b = new byte[4];

                NastavKomunikaci();
                ZapisZeSouboru(test);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 1);
                wait.ms(200);

                ZNastav(0, 0);
                wait.ms(1000);

                frm.Uloz_do_table(test, "OK");
                OdpojSignal();
            }


            /// <summary>
            /// Waits a second, reads status register 141 and keeps only the bits set in
            /// STATUS_MASK, e.g. status 0x13 with mask 0x03 stores 3. The masked value is what the
            /// table judges.
            /// </summary>
            static void STATUS()
            {
                string test = "STATUS";
                long data = 0;

                wait.ms(1000);
                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out data, AdrModul, 141, 1, 2);
                data &= long.Parse(Hodnota("STATUS_MASK"));
                frm.Uloz_do_table("STATUS_MASK", "OK");
                frm.Uloz_do_table(test, data.ToString());
                OdpojSignal();
            }



            /// <summary>
            /// Measures supply current twice. First it stops continuous measurement and averages
            /// the idle current, then it starts continuous measurement and averages the current
            /// drawn while measuring. Each average is stored under both the MIN and MAX keys, so
            /// both limits are checked against one reading.
            /// </summary>
            static void IKL_MIN()
            {
                string test = "IKL_MIN";

                NastavKomunikaci();
                Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.StopKontinMer, true, 1);

                MUXNastav(MUX0.N, MUX1.N, MUX2.N, MUX3.N, MUX4.N, MUX5.N, MUX6.N, MUX7.N);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.Imerne5, 0);
                wait.ms(1000);

                CtiPrumer(out double value, 100, 1000);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("IKL_MAX", value.ToString(), 2);

                test = "IPR_MIN";
                NastavKomunikaci();
                Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.StartKontinMer, true, 1);
                MUXNastav(MUX0.N, MUX1.N, MUX2.N, MUX3.N, MUX4.N, MUX5.N, MUX6.N, MUX7.N);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.Imerne5, 0);
                wait.ms(500);

                CtiPrumer(out value, 100, 1500);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("IPR_MAX", value.ToString(), 2);
                OdpojSignal();
            }


            /// <summary>
            /// Converts raw register 139 linearly onto the working range read from registers 7 and
            /// 9: raw 0 gives min and 65535 gives max. E.g. range 0 to 0.2 with raw 32768 gives
            /// about 0.1. The result is then multiplied by 1000 to match the window ETALON_HW
            /// wrote, e.g. 100.
            /// </summary>
            static void MEAS_TLAK_MIN()
            {
                string test = "MEAS_TLAK_MIN";

                NastavKomunikaci();
                Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.StartKontinMer, true, 3);
                Modbus.CtiRegModbusVeris(usbC0, out double prac_rozsah_prevodnik_tlak_min, AdrModul, 7, 2);
                Modbus.CtiRegModbusVeris(usbC0, out double prac_rozsah_prevodnik_tlak_max, AdrModul, 9, 2);
                Modbus.CtiRegModbus(usbC0, out long data, AdrModul, 139, 1, 2);

                double value = ((double)data / 65535) * (prac_rozsah_prevodnik_tlak_max - prac_rozsah_prevodnik_tlak_min) + prac_rozsah_prevodnik_tlak_min;
                value *= 1000;
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("MEAS_TLAK_MAX", value.ToString(), 2);
                OdpojSignal();
            }


            /// <summary>
            /// Same linear conversion for temperature, with raw register 140 scaled onto the range
            /// read from registers 16 and 18 and no ×1000 step. The window it is judged against
            /// comes from ETALON_TEPLOTA_HW.
            /// </summary>
            static void MEAS_TEPLOTA_MIN()
            {
                string test = "MEAS_TEPLOTA_MIN";

                NastavKomunikaci();
                Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.StartKontinMer, true, 3);
                Modbus.CtiRegModbusVeris(usbC0, out double prac_rozsah_prevodnik_tlak_min, AdrModul, 16, 2);
                Modbus.CtiRegModbusVeris(usbC0, out double prac_rozsah_prevodnik_tlak_max, AdrModul, 18, 2);
                Modbus.CtiRegModbus(usbC0, out long data, AdrModul, 140, 1, 2);

                double value = ((double)data / 65535) * (prac_rozsah_prevodnik_tlak_max - prac_rozsah_prevodnik_tlak_min) + prac_rozsah_prevodnik_tlak_min;
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("MEAS_TEPLOTA_MAX", value.ToString(), 2);
                OdpojSignal();
            }


            /// <summary>
            /// Stores the unscaled pressure and, when a reference reading exists, its deviation
            /// from ETALON_HW under the MERR keys. E.g. 0.101 − 0.100 gives 0.001. Without a
            /// reference the MERR keys receive the reading itself.
            /// </summary>
            static void MEAS_TLAK()
            {
                string test = "MEAS_TLAK";

                NastavKomunikaci();
                Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.StartKontinMer, true, 3);
                Modbus.CtiRegModbusVeris(usbC0, out double prac_rozsah_prevodnik_tlak_min, AdrModul, 7, 2);
                Modbus.CtiRegModbusVeris(usbC0, out double prac_rozsah_prevodnik_tlak_max, AdrModul, 9, 2);
                Modbus.CtiRegModbus(usbC0, out long data, AdrModul, 139, 1, 2);

                double value = ((double)data / 65535) * (prac_rozsah_prevodnik_tlak_max - prac_rozsah_prevodnik_tlak_min) + prac_rozsah_prevodnik_tlak_min;
                frm.Uloz_do_table(test, value.ToString(), 2);
                if (IsExist("ETALON_HW")) value -= Convert.ToDouble(Namereno("ETALON_HW"));

                frm.Uloz_do_table("MERR_TLAK_MIN", value.ToString(), 2);
                frm.Uloz_do_table("MERR_TLAK_MAX", value.ToString(), 2);
                OdpojSignal();
            }


            /// <summary>
            /// Same as MEAS_TLAK for temperature, subtracting ETALON_TEPLOTA_HW when it exists.
            /// </summary>
            static void MEAS_TEPLOTA()
            {
                string test = "MEAS_TEPLOTA";

                NastavKomunikaci();
                Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.StartKontinMer, true, 3);
                Modbus.CtiRegModbusVeris(usbC0, out double prac_rozsah_prevodnik_tlak_min, AdrModul, 16, 2);
                Modbus.CtiRegModbusVeris(usbC0, out double prac_rozsah_prevodnik_tlak_max, AdrModul, 18, 2);
                Modbus.CtiRegModbus(usbC0, out long data, AdrModul, 140, 1, 2);

                double value = ((double)data / 65535) * (prac_rozsah_prevodnik_tlak_max - prac_rozsah_prevodnik_tlak_min) + prac_rozsah_prevodnik_tlak_min;
                frm.Uloz_do_table(test, value.ToString(), 2);
                if (IsExist("ETALON_TEPLOTA_HW")) value -= Convert.ToDouble(Namereno("ETALON_TEPLOTA_HW"));

                frm.Uloz_do_table("MERR_TEPLOTA_MIN", value.ToString(), 2);
                frm.Uloz_do_table("MERR_TEPLOTA_MAX", value.ToString(), 2);
                OdpojSignal();
            }


            /// <summary>
            /// Reads the pressure reference and turns it into the acceptance window for
            /// MEAS_TLAK_MIN and MEAS_TLAK_MAX. The first averaged voltage reading is a presence
            /// check: above 50 the step stores NENI, disconnects and throws.
            /// </summary>
            static void ETALON_HW()
            {
                string test = "ETALON_HW";

                MUXNastav(MUX0.N, MUX1.N, MUX2.N, MUX3.N, MUX4.N, MUX5.C, MUX6.N, MUX7.T);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.Uzmerit3, 7);
                wait.ms(1000);
                CtiPrumer(out double VAL, 100, 500);//zformatuje na typ double
                if (VAL > 50)
                {
                    frm.Uloz_do_table(test, "NENI", 2);
                    OdpojSignal();
                    throw new Exception("Etalon tlaku nekomunikuje");
                }

                // Switches the multiplexers to the reference path before reading. The range
                // registers 7 and 9 are then read here as well, the same addresses regMSP lists
                // for both converter and reference ranges.
                MUXNastav(MUX0.T, MUX1.U, MUX2.N, MUX3.N, MUX4.N, MUX5.N, MUX6.N, MUX7.N);
                DMUXNastav(5, 5, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.StartKontinMer, true, 3);
                Modbus.CtiRegModbusVeris(usbC0, out double prac_rozsah_tlak_min, AdrModul, 7, 2);
                Modbus.CtiRegModbusVeris(usbC0, out double prac_rozsah_tlak_max, AdrModul, 9, 2);
                Modbus.CtiRegModbus(usbC0, out long data, AdrModul, 81, 1, 2);
                // Same linear scaling as MEAS_TLAK. The value is stored before multiplying by
                // 1000, so MEAS_TLAK and the reports compare like units.
                VAL = ((double)data / 65535) * (prac_rozsah_tlak_max - prac_rozsah_tlak_min) + prac_rozsah_tlak_min;
                frm.Uloz_do_table(test, VAL.ToString(), 2);//ulozi do grid
                VAL *= 1000;
             
                OdpojSignal();

                // The value Hodnota returns for ETALON_HW acts as a ± tolerance in the same ×1000
                // unit. E.g. reference 100 with tolerance 0.002 → 2 gives a window of 98 to 102
                // for MEAS_TLAK_MIN.
                float err = float.Parse(Hodnota(test)) * 1000;

                ZapisHodnotu("MEAS_TLAK_MIN", VAL - err, 2);//poznac do Rezultaty
                ZapisHodnotu("MEAS_TLAK_MAX", VAL + err, 2);
            }

            /// <summary>
            /// Reads the reference temperature and sets a ± window of the ETALON_TEPLOTA_HW setting
            /// around it, e.g. 23.4 with 0.5 gives 22.9 to 23.9. The reading is also stored as
            /// ETALON_TEPLOTA_HW for MEAS_TEPLOTA and the reports. It passes through float, and
            /// this step does not call OdpojSignal.
            /// </summary>
            public static void ETALON_TEPLOTA_HW()
            {
                string test = "MEAS_TEPLOTA_MIN";

                MNastav(MERVST.T, 0);
                double VAL = (float)TeplCti();//ziska namereno RCTeplota
                double err = float.Parse(Hodnota("ETALON_TEPLOTA_HW"));
                ZapisHodnotu(test, VAL - err, 3);
                ZapisHodnotu("MEAS_TEPLOTA_MAX", VAL + err, 3);
                frm.Uloz_do_table("ETALON_TEPLOTA_HW", VAL.ToString(), 2);
            }
            /// <summary>
            /// Appends one chunk to the batch and records its address and size as the previous
            /// ones. pocatecniAdresaRegistru is not changed. ch is a struct, so it is passed by
            /// ref, or the changes would be lost on a copy.
            /// </summary>
            internal static void iv(int aktualniAdresaRegistru, int aktualniVelikost, byte[] data, ref ch b)
            {//insert_var_part
                b.predchoziAdresaRegistru = aktualniAdresaRegistru;
                b.predchoziPocetBytu = aktualniVelikost;
                b.buffer.AddRange(data);
            }

            /// <summary>
            /// Sends the whole batch as one write starting at pocatecniAdresaRegistru, with a
            /// register count of bytes/2, e.g. 6 bytes give 3 registers. The buffer is then
            /// replaced with an empty list, and the start address is kept.
            /// </summary>
            internal static void iw(ref ch b)
            {//write_buffer
                byte[] data;
                if (b.buffer.Count > 0 && b.pocatecniAdresaRegistru > 0)
                {
                    data = b.buffer.ToArray();
                    Modbus.ZapisRegModbus(usbC0, data, 131, AdrModul, (ushort)b.pocatecniAdresaRegistru, (byte)(data.Length / 2), SECTION.Tovarni, 4);
                    b.buffer = new List<byte>();

                }
            }

            /// <summary>
            /// Register map of the module. The methods above use the same numbers as literals. The
            /// etalon range entries share addresses 7 and 9 with the converter range.
            /// </summary>
            struct regMSP
            {
                public const byte ver_hw = 0;
                public const byte ver_sw = 1;
                public const byte vyr_c = 2;
                public const byte typ_snimace = 4;
                public const byte jednotky_tlak = 6;
                public const byte prac_rozsah_prevodnik_tlak_min = 7;
                public const byte prac_rozsah_prevodnik_tlak_max = 9;
                public const byte prac_rozsah_etalon_tlak_min = 7;
                public const byte prac_rozsah_etalon_tlak_max = 9;
                public const byte mer_rozsah_tlak_min = 11;
                public const byte mer_rozsah_tlak_max = 13;
                public const byte jednotky_teplota = 15;
                public const byte prac_rozsah_teplota_min = 16;
                public const byte prac_rozsah_teplota_max = 18;
                public const byte mer_rozsah_teplota_min = 20;
                public const byte mer_rozsah_teplota_max = 22;
                public const byte status = 141;
                public const byte heslo = 131;
                public const byte tlak_prevodnik = 139;
                public const byte tlak_etalon = 81;
                public const byte teplota = 140;
                public const byte UP = 135;
                public const byte UT = 136;
            }
        }

        public static partial class d_prevodniku
        {
            /// <summary>
            /// Modbus slave address used by every call in these steps.
            /// </summary>
            internal const int AdrModul = 248;
            internal static int MspListIndex = 0;   // ze souboru UsbFlashPro430.ini: 88=MSP430F2272; 296=MSP430G2513
            private static bool uart;
        }


    }
}
