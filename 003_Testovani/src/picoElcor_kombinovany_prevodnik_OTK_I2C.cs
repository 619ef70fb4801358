/*
 * Tests a converter module over I2C against a pressure reference on usbC1 and a thermometer on
 * usbC0. Parametry opens the tester and both ports, then sends each unmeasured selected parameter
 * to one of three steps, which store their results in the grid. VER_SW_MSP and MER_P_T_ETALON call
 * NastavKomunikaciMSP_EDT to route and power the module before reading, and Imer_IKL calls it
 * before measuring the current. MER_P_T_ETALON and Imer_IKL each fill a whole group of rows in one
 * pass. The finally block closes the tester on success and on failure.
 */
using GenDB;
using PELMELIO;
using Myarray;
using System;
using System.Windows.Forms;
using System.Threading;
using ThreadState = System.Threading.ThreadState;
using Usb;
using EEPROM;
using MODBUS;
namespace Testovani
{
    static partial class Testy
    {
        public static partial class picoElcor_kombinovany_prevodnik_OTK_I2C
        {
            private const int AdrModul = 228;   // adresa modulu (jako picoElcor_kombinovany_prevodnik_I2C)
            private const int AdrEtalon = 0xF8; // adresa etalonu tlaku (jako picoElcorLite_kombinovany_prevodnik_OTK)

            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    System.Data.DataRow[] ad = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With no selected rows, it returns before opening the ports. The finally
                    // block still closes the tester.
                    if (ad == null || ad.Length.Equals(0)) return;
                    Tester_Open("PPZ244", 10);
                    // usbC0 vede k teplomeru (MER_P_T_ETALON ho prepina na 9600 a zpet na 38400),
                    // usbC1 k etalonu tlaku.
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC1.Open_Desc("PPZ148C1", 38400, true);
                    foreach (System.Data.DataRow ro in ad)
                    {
                        string tpar = ro["PARAMETR"].ToString();
                        // Skips rows that are empty or already measured, so the other rows of a
                        // group filled in one pass are not run again.
                        if (string.IsNullOrEmpty(tpar) || !string.IsNullOrEmpty(Namereno(tpar))) continue;
                        frm.Blikej_gridem(tpar);
                        switch (tpar)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_SW_MSP":
                                VER_SW_MSP();
                                break;
                            case "P_ETALON":
                            case "P":
                            case "T_ETALON":
                            case "T":
                            case "STATUS":
                                MER_P_T_ETALON();
                                break;
                            case "Imer_MIN":
                            case "Imer_MAX":
                            case "IKL_MIN":
                            case "IKL_MAX":
                                Imer_IKL();
                                break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }

            /// <summary>
            /// Routes the tester to the converter module for I2C access, with a 330 kΩ measuring
            /// range and supply settings 2.7 and 3.3.
            /// </summary>
            private static void NastavKomunikaciMSP_EDT()
            {
                MUXNastav(Tester.MUX0.POZ, Tester.MUX1.POZ, Tester.MUX2.POZ, Tester.MUX3.POZ, Tester.MUX4.POZ, Tester.MUX5.POZ, Tester.MUX6.POZ, Tester.MUX7.MAS);
                DMUXNastav(0, 0, 7, 7, 7, 7, 7, 0);
                MNastav(Tester.MERVST.R330K, 0);
                ZNastav(2.7, 3.3);
            }

            /// <summary>
            /// Register addresses in the module's map. Multi-byte values take consecutive
            /// addresses; for example, the working pressure range starts at 0x07 and its upper
            /// bound is two addresses later at 0x09. The range offsets are also used to read the
            /// pressure reference.
            /// </summary>
            private struct regMSP
            {
                public const byte ver_hw = 0;
                public const byte ver_sw = 1;
                public const byte vyr_c = 2;
                public const byte typ_snimace = 0x04;
                public const byte tlak_jednotky = 0x06;
                public const byte tlak_prac_od = 0x07;
                public const byte tlak_prac_do = 0x09;
                public const byte tlak_mer_od = 0x0B;
                public const byte tlak_mer_do = 0x0D;
                public const byte tepl_jednot = 0x0F;
                public const byte tepl_prac_od = 0x10;
                public const byte tepl_prac_do = 0x12;
                public const byte tepl_mer_od = 0x14;
                public const byte tepl_mer_do = 0x16;
                public const byte tlak_typ_vypoctu = 0x24;
                public const byte tlak_kal_koef = 0x25;
                public const byte tepl_typ_vypoctu = 0x57;
                public const byte tepl_kal_koef = 0x58;
                public const byte tlak_dostav_0 = 0x76;
                public const byte tlak_dostav_zes = 0x78;
                public const byte tepl_dostav_0 = 0x7a;
                public const byte tepl_dostav_zes = 0x7c;
                public const byte komunik_adr = 0x7E;
                public const byte nepouzivat = 0x7F;
                public const byte rez_mer_po_zap = 0x80;
                public const byte heslo = 0x83;

                public const byte tlak = 0x8B;
                public const byte teplota = 0x8C;
                public const byte status = 0x8D;
            }

            private static void VER_SW_MSP()
            {
                string parametr = "VER_SW_MSP";
                Byte[] buf = new Byte[2];
                NastavKomunikaciMSP_EDT();
                Modbus.CtiRegModbusI2C(out buf, AdrModul, regMSP.ver_sw, 1, 2);
                // Formats the two bytes as major.minor with a two-digit minor, so bytes 2 and 5
                // give "2.05".
                Testy.frm.Uloz_do_table(parametr, string.Format("{0}.{1:00}", buf[0], buf[1]));
            }

            private static void MER_P_T_ETALON()
            {
                string parametr = "P_ETALON";
                NastavKomunikaciMSP_EDT();
                double minStup;
                double maxStup;
                long code;
                Double tlak;
                Modbus.CtiRegModbusVeris(usbC1, out minStup, AdrEtalon, regMSP.tlak_prac_od, 2);
                Modbus.CtiRegModbusVeris(usbC1, out maxStup, AdrEtalon, regMSP.tlak_prac_do, 2);
                Modbus.CtiRegModbus(usbC1, out code, AdrEtalon, 0x51, 1, 2);
                // Maps the 16-bit code linearly onto the working range read just before, then
                // multiplies by 1000. With a range of 0 to 10 and code 32768, this gives 5.00008,
                // stored as 5000.08.
                tlak = (double)code / 65535 * (maxStup - minStup) + minStup;
                tlak *= 1000;
                Testy.frm.Uloz_do_table(parametr, Convert.ToString(tlak), 2);

                // --------------------------------
                parametr = "P";
                Testy.frm.Blikej_gridem(parametr);
                // Starts continuous measurement and waits 500 ms before the module's pressure is
                // read.
                Modbus.FSCoilModbusI2C(AdrModul, CA.StartKontinMer, 2);
                wait.ms(500);
                Modbus.CtiRegModbusVerisI2C(out minStup, AdrModul, regMSP.tlak_prac_od, 2);
                Modbus.CtiRegModbusVerisI2C(out maxStup, AdrModul, regMSP.tlak_prac_do, 2);
                Modbus.CtiRegModbusI2C(out code, AdrModul, regMSP.tlak, 1, 2);
                tlak = (double)code / 65535 * (maxStup - minStup) + minStup;
                tlak *= 1000;
                Testy.frm.Uloz_do_table(parametr, "P_ETALON", Convert.ToString(tlak), 2);

                // ------------------
                parametr = "T_ETALON";
                Testy.frm.Blikej_gridem(parametr);
                Double teplota;

                Testy.usbC0.SetBaud(9600);

                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 7);
                byte[] outd;
                byte[] ind = new byte[] { 0x84, 0x84, 3 };
                outd = new byte[2];
                int Novalues = 0;
                usbC0.OutInDataUSB(ind, ind.Length, outd, ref Novalues, 1);

                // The reply is a big-endian 16-bit value divided by 1000 and must fall between 0.9
                // and 0.95. For example, 900 gives 0.900, which passes.
                teplota = ((outd[0] << 8) | outd[1]) / 1000d;
                if (teplota < 0.9 || teplota > 0.95)
                    throw new Exception("Nepodařilo se nastavit emisivitu (result<0.9 || result>0.95)");

                wait.ms(200);
                ind = new byte[] { 0x01 };
                outd = new byte[2];
                Novalues = 0;
                usbC0.OutInDataUSB(ind, ind.Length, outd, ref Novalues, 1);

                // The second reply is big-endian, offset by 10000 and scaled by 1/100, so 12500
                // gives 25.00.
                teplota = (((outd[0] << 8) | outd[1]) - 10000) / 100d;


                Testy.frm.Uloz_do_table(parametr, Convert.ToString(teplota), 2);

                // ---------------
                parametr = "T";
                Testy.frm.Blikej_gridem(parametr);

                // The port must return to 38400 and the DMUX routing be set again before the
                // module is read over I2C.
                Testy.usbC0.SetBaud(38400);
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 7);
                Modbus.CtiRegModbusVerisI2C(out minStup, AdrModul, regMSP.tepl_prac_od, 2);
                Modbus.CtiRegModbusVerisI2C(out maxStup, AdrModul, regMSP.tepl_prac_do, 2);
                Modbus.CtiRegModbusI2C(out code, AdrModul, regMSP.teplota, 1, 2);

                // Scaled onto the temperature working range like the pressure, but without the
                // ×1000 factor.
                teplota = (double)code / 65535 * (maxStup - minStup) + minStup;
                Testy.frm.Uloz_do_table(parametr, "T_ETALON", Convert.ToString(teplota), 2);
                // ---------
                parametr = "STATUS";
                Testy.frm.Blikej_gridem(parametr);
                Modbus.CtiRegModbusI2C(out code, AdrModul, regMSP.status, 1, 2);
                // Drops the low four bits of the status register, so 0x0123 is stored as 18.
                UInt16 statusp = (UInt16)((UInt16)code >> 4);
                frm.Uloz_do_table(parametr, statusp.ToString());
            }

            /// <summary>
            /// Measures the module's current twice. The first reading is taken with continuous
            /// measurement running. The second follows a stop command, disconnection of every MUX
            /// line and a 500 ms settle. Each average fills both the MIN and MAX rows of its pair.
            /// </summary>
            private static void Imer_IKL()
            {
                string parametr = "Imer_MIN";
                NastavKomunikaciMSP_EDT();

                double ikl;
                // --------------------------------
                NastavKomunikaciMSP_EDT();
                Modbus.FSCoilModbusI2C(AdrModul, CA.StartKontinMer, 2);
                wait.ms(500);
                CekejNaIntervalPrumerMin(parametr, out ikl, 3, 100, 3000, 300);
                Testy.frm.Uloz_do_table(parametr, Convert.ToString(ikl), 3);
                Testy.frm.Uloz_do_table("Imer_MAX", Convert.ToString(ikl), 3);
                // -----------------
                parametr = "IKL_MIN";
                Testy.frm.Blikej_gridem(parametr);

                Modbus.FSCoilModbusI2C(AdrModul, CA.StopKontinMer, 2);

                MUXNastav(Tester.MUX0.XX, Tester.MUX1.XX, Tester.MUX2.XX, Tester.MUX3.XX,
                        Tester.MUX4.XX, Tester.MUX5.XX, Tester.MUX6.XX, Tester.MUX7.XX);
                wait.ms(500);

                CekejNaIntervalPrumerMin(parametr, out ikl, 3, 100, 3000, 300);
                Testy.frm.Uloz_do_table(parametr, Convert.ToString(ikl), 3);
                Testy.frm.Uloz_do_table("IKL_MAX", Convert.ToString(ikl), 3);
            }



        }
    }
}
