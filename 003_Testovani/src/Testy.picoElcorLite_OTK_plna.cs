/*
 * Runs production test steps on a device through a tester board (multiplexers, supply, meter), an
 * I2C link and the USB link usbC1, and stores each result in the form's grid. Parametry is the
 * entry point. It picks the grid rows to test, opens the tester and usbC1, sends each parameter
 * not yet measured to its step method, and in finally resets the device, powers it down and closes
 * the tester. Most steps in the second class run Komunikace, PrilozHlavici and PrepON in that
 * order before measuring, and share usbC1, frm and paramKonst. The first class reads a calibration
 * structure from EEPROM once into the shared pamet and uses it to turn raw 24-bit ADC readings
 * into pressure and temperature, which it compares with reference instruments.
 */
using System;
using System.Linq;
using Telves.Comms.Core.Enums;
using Telves.Comms.Core.DataFabric;
using GenDB;
using System.Data;
using Telves.Comms.Core.Drivers.PelmelioII;
using KeyManager;
using PELMELIO;
using Usb;
using Myarray;
using System.Windows.Forms;
using System.Xml.Serialization;
using Param_NV;
namespace Testovani
{
    internal static partial class Testy
    {
        #region STATICKÉ TŘÍDY

         public static partial class picoElcorLite_kombinovany_prevodnik_OTK
        {

            /// <summary>
            /// Sets the tester routing, meter range and supply used for I2C access. Every I2C
            /// helper below calls it first, so a step that has changed the routing in between still
            /// reads from the right bus.
            /// </summary>
            static void NastavKomunikaci()
            {
                MUXNastav(Tester.MUX0.POZ, Tester.MUX1.POZ, Tester.MUX2.POZ, Tester.MUX3.POZ, Tester.MUX4.POZ, Tester.MUX5.POZ, Tester.MUX6.POZ, Tester.MUX7.MAS);
                DMUXNastav(0, 0, 7, 7, 7, 7, 7, 0);
                MNastav(Tester.MERVST.R330K, 0);
                ZNastav(2.7, 3.3);
            }
            /// <summary>
            /// Reads the whole calibration structure from I2C memory in 16-byte chunks, then
            /// deserializes it. StructSize must be a multiple of 16; otherwise the last BlockCopy
            /// runs past the end of readData and throws.
            /// </summary>
            static EEPROM.PREVODNIK_EEPROM PametEEPROM()
            {
                EEPROM.PREVODNIK_EEPROM pametEEPROM = new EEPROM.PREVODNIK_EEPROM();
                byte addrDevice;
                int pocetDat, addrMem;
                byte[] buffMem = new byte[16];
                byte[] readData = new byte[pametEEPROM.StructSize];

                MonitorPrint("\r\n\r\nČtení z EEPROM================\r\n");
                for (addrMem = 0; addrMem < readData.Length; addrMem += (int)pocetDat)
                {
                    frm.DotazStopTest();
                    // Offsets below 256 are read through device 0xA0 and higher ones through 0xA2,
                    // with the offset taken modulo 256. For example, offset 272 reads from 0xA2 at
                    // offset 16.
                    addrDevice = (byte)(addrMem < 256 ? 0xA0 : 0xA2);
                    pocetDat = buffMem.Length;
                    CteniI2C(addrDevice, (byte)(addrMem % 256), ref buffMem, buffMem.Length, 4);
                    Buffer.BlockCopy(buffMem, 0, readData, addrMem, (int)pocetDat);
                    // Keeps the UI responsive during the chunked read; DotazStopTest above lets
                    // the operator abort between chunks.
                    Application.DoEvents();
                }
                pametEEPROM.Deserialize(readData, 0);
                return pametEEPROM;
            }


            /// <summary>
            /// Starts a conversion with one command byte, waits 100 ms for it to finish, then reads
            /// three bytes and joins them big-endian. For example, bytes 0x12,0x34,0x56 give
            /// 0x123456 = 1193046. Ut_mer below is the same apart from the command byte.
            /// </summary>
            static uint Up_mer()
            {
                byte[] adc = new byte[3];
                NastavKomunikaci();
                ZapisI2C(0xEE, 72, new byte[0], 4);
                wait.ms(100);
                CteniI2C(0xEE, 0, ref adc, adc.Length, 4);
                return (uint)(adc[0] * 65536 + adc[1] * 256 + adc[2]);
            }
            static uint Ut_mer()
            {
                byte[] adc = new byte[3];
                NastavKomunikaci();
                ZapisI2C(0xEE, 88, new byte[0], 4);
                wait.ms(100);
                CteniI2C(0xEE, 0, ref adc, adc.Length, 4);
                return (uint)(adc[0] * 65536 + adc[1] * 256 + adc[2]);
            }



            /// <summary>
            /// Loads pamet only if no earlier step has loaded it. It records the stored checksum
            /// flag and then requires the stored serial number to match the one typed on the form.
            /// </summary>
            static void CHECK_SUM()
            {
                string paramName = "CHECK_SUM";
                NastavKomunikaci();
                if (pamet == null) pamet = PametEEPROM();
                frm.Uloz_do_table(paramName, pamet.checkSumOK ? "OK" : "ERR");
                // VYR_C DPS
                string res;
                res = "VYR_C DPS(" + pamet.vyr_c.ToString("0000000000") + ")";
                // Convert.ToUInt32 throws FormatException if the form text is not a number, which
                // also stops the step.
                if (pamet.vyr_c != Convert.ToUInt32(frm.txtVyrC.Text)) throw new Exception(res);
            }


            /// <summary>
            /// Compares pressure and temperature computed from the device's raw ADC and calibration
            /// coefficients with two reference instruments: a Modbus pressure gauge and a USB
            /// thermometer on usbC1. Both reference values and computed values go into the grid.
            /// </summary>
            static void MER_P_T_ETALON()
            {
                string paramName = "P_ETALON";
                double PDMmin, PDMmax, Presult;
                double pressure = 0;
                double temperature = 0;
                NastavKomunikaci();
                if (pamet == null) pamet = PametEEPROM();

                MODBUS.Modbus.CtiRegModbusVeris(usbC0, out PDMmin, 0xF8, 7, 2);
                MODBUS.Modbus.CtiRegModbusVeris(usbC0, out PDMmax, 0xF8, 9, 2);
                long ul;
                MODBUS.Modbus.CtiRegModbus(usbC0, out ul, 0xF8, 81, 1, 2);
                // Scales the 16-bit Modbus reading linearly between the gauge's own min and max
                // registers, then multiplies by 1000. For example, ul = 65535 gives PDMmax*1000
                // and ul = 0 gives PDMmin*1000.
                Presult = ul / 65535d * (PDMmax - PDMmin) + PDMmin;
                Presult *= 1000;
                frm.Uloz_do_table(paramName, Presult.ToString(), 2);

                // Tlak
                paramName = "P";
                frm.Blikej_gridem(paramName);
                // Subtracting 8388608 from the uint wraps in unchecked arithmetic, and the int
                // cast turns the result back into a signed value, so the ADC is normalised to [-1,
                // 1). For example, 0 gives -1.0, 8388608 gives 0 and 12582912 gives 0.5.
                double P_ADC = (int)(Up_mer() - 8388608) / 8388608f;
                double T_ADC = (int)(Ut_mer() - 8388608) / 8388608f;
                // Two-variable polynomial with 25 coefficients: index 5*k+m weighs P_ADC^k *
                // T_ADC^m. pressure must start at 0 because it accumulates.
                for (int k = 0; k < 5; k++)
                    for (int m = 0; m < 5; m++)
                        pressure += pamet.tlak_kal_koef[5 * k + m] * Math.Pow(P_ADC, k) * Math.Pow(T_ADC, m);
                // Applies gain and offset trim, then maps 0..65535 onto the working range
                // tlak_prac_od..tlak_prac_do. For example, 65535 gives tlak_prac_do and 32767.5
                // gives the midpoint.
                pressure = pamet.tlak_dostav_zes * pressure + pamet.tlak_dostav_0;
                pressure = (pamet.tlak_prac_do - pamet.tlak_prac_od) * pressure / 65535 + pamet.tlak_prac_od;
                frm.Uloz_do_table(paramName, "P_ETALON", (pressure * 1000).ToString(), 2);

                // Teplota
                paramName = "T_ETALON";
                frm.Blikej_gridem(paramName);
                
                
                // The first exchange configures the thermometer, and its two-byte big-endian reply
                // is read back in thousandths. For example, 0x03,0x84 gives 900 and 0.900, which
                // passes the 0.9..0.95 check; any other value aborts the step.
                var cmdT1 = new byte[] { 0x84, 0x84, 0x03 };
                var rspT1 = new byte[2];
                int iret = 0;
                double result;
                usbC1.OutInDataUSB(cmdT1, cmdT1.Length, rspT1, ref iret, 1);
                result = ((rspT1[0] << 8) | rspT1[1]) / 1000.0;
                if (result < 0.9 || result > 0.95) throw new Exception("Nepodařilo se nastavit emisivitu (result<0.9 || result>0.95)");

                // Gives the thermometer time after the setup exchange before the measurement
                // request.
                wait.ms(200);
                byte[] cmdT = new byte[] { 0x01 };
                byte[] rspT = new byte[2];
                iret = 0;
                usbC1.OutInDataUSB(cmdT, cmdT.Length, rspT, ref iret, 1);
                // The reply is a big-endian raw value offset by 10000 in hundredths of a degree.
                // For example, 12500 gives 25.00 and 9500 gives -5.00.
                result = ((rspT[0] << 8) | rspT[1]) - 10000;
                result /= 100;
                frm.Uloz_do_table(paramName, result.ToString(), 2);

                paramName = "T";
                frm.Blikej_gridem(paramName);
                // Same scheme as pressure, but with 15 coefficients: index 3*k+m weighs T_ADC^k (k
                // up to 4) * P_ADC^m (m up to 2). Then trim and working-range scaling with the
                // tepl_ fields follow.
                for (int k = 0; k < 5; k++)
                    for (int m = 0; m < 3; m++)
                        temperature += pamet.tepl_kal_koef[3 * k + m] * Math.Pow(T_ADC, k) * Math.Pow(P_ADC, m);
                temperature = pamet.tepl_dostav_zes * temperature + pamet.tepl_dostav_0;
                temperature = (pamet.tepl_prac_do - pamet.tepl_prac_od) * temperature / 65535 + pamet.tepl_prac_od;
                frm.Uloz_do_table(paramName, "T_ETALON", temperature.ToString(), 2);

            }


            /// <summary>
            /// Switches every multiplexer to MAS after the I2C routing, waits for the current to
            /// settle, and then stores the same averaged reading under both IKL_MIN and IKL_MAX so
            /// one value is checked against both limits.
            /// </summary>
            static void IKL()
            {
                string paramName = "IKL_MIN";
                NastavKomunikaci();
                MUXNastav(Tester.MUX0.MAS, Tester.MUX1.MAS, Tester.MUX2.MAS, Tester.MUX3.MAS, Tester.MUX4.MAS, Tester.MUX5.MAS, Tester.MUX6.MAS, Tester.MUX7.MAS);
                wait.ms(500);
                double avg;
                CekejNaIntervalPrumerMin(paramName, out avg, 3, 100, 3000, 300);
                frm.Uloz_do_table(paramName, avg.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", avg.ToString(), 3);
            }


        }


        public static class picoElcorLite_OTK_plna
        {
            /// <summary>
            /// Retry count passed to Tester_Open; Ub also uses it as the number of battery readings
            /// it averages.
            /// </summary>
            const int repeatCom = 10;
            public static void Parametry()
            {
                // The grid's DataSource must be a DataTable; otherwise the cast throws before
                // anything is opened.
                DataTable gridTable = (DataTable) frm.grid.DataSource;

               DataRow[] select = null;
                try
                {
                    // When the TESTUJ column is visible only rows marked 1 are tested; otherwise
                    // the empty filter selects every row.
                    select = gridTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still runs finally, and with an empty selection that only
                    // calls Tester_Close.
                    if (select == null || select.Length.Equals(0)) return;
                    Tester_Open("PPZ236", repeatCom);
                    usbC1.Open_Desc("PPZ148C1", 38400);
                    
                    foreach (DataRow item in select)
                    
                    {
                        string param = item["PARAMETR"].ToString();
                        // Skips rows that already hold a measured value. Because one step fills
                        // several rows (for example Iactiv_IKL_B01 fills four), the sibling rows
                        // are skipped and the step runs only once. Unknown names fall through the
                        // switch and do nothing.
                        if (string.IsNullOrEmpty(param)|| !string.IsNullOrEmpty(Namereno(param))) continue;
                        frm.Blikej_gridem(param);
                        switch (param)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "Objem":
                                Objem();
                                break;
                            case "DO1":
                                DO1();
                                break;
                            case "Iactiv_B01_MIN":
                            case "Iactiv_B01_MAX":
                            case "IKL_B01_MIN":
                            case "IKL_B01_MAX":
                                Iactiv_IKL_B01();
                                break;
                            case "Iactiv_HB01_MIN":
                            case "Iactiv_HB01_MAX":
                            case "IKL_HB01_MIN":
                            case "IKL_HB01_MAX":
                                Iactiv_IKL_HB01();
                                break;
                            case "Ub_MIN":
                            case "Ub_MAX":
                                Ub();
                                break;
                            case "VYR_C_CIDLO":
                                Vyr_c_cidlo();
                                break;
                            case "INIC":
                                INIC();
                                break;
                            case "TYP_SYSTKONST":
                                Typ_SystKonst();
                                break;
                            case "OEM":
                                Oem();
                                break;
                            case "TL_S3":
                            case "TL_S4":
                            case "TL_S5":
                                Tlacitka_S3_S4_S5();
                                break;
                        }
                    }
                }
                finally
                {
                    // Resetting the device and cutting power happen only when rows were selected,
                    // and they happen even when a step threw, so the device is not left powered
                    // after an error.
                    if (select != null && !select.Length.Equals(0)) 
                    {
                        PELMELIO.Pelmelio. ResetToshiba(usbC1);
                        Vyp_nap();
                     }
                    Tester_Close();
                }
            }

            /// <summary>
            /// Power-down sequence: binary outputs are changed in two steps, 300 ms apart, with the
            /// supply still at 3.3 V, and only then is the supply set to 0.
            /// </summary>
            static void Vyp_nap()
            {
                ZNastav(3.3, 0);
                BINNastav(0x11);
                wait.ms(300);
                BINNastav(0x1);
                wait.ms(300);
                ZNastav(0.0, 0);
            }
            /// <summary>
            /// Prepares the tester for talking to the device: binary output 0x1 first, then
            /// routing, meter range and a 3.3 V supply. Cached date/time data is cleared, and after
            /// 300 ms the binary output is switched to 0x11.
            /// </summary>
            static void Komunikace()
            {
                BINNastav(0x1);
                wait.ms(300);
                MUXNastav(Tester.MUX0.MAS, Tester.MUX1.MAS, Tester.MUX2.MAS, Tester.MUX3.MAS, Tester.MUX4.DAT, Tester.MUX5.CLK, Tester.MUX6.IR, Tester.MUX7.MAS);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.R3300, 0);
                ZNastav(3.3, 0);
                PELMELIO.Pelmelio.ClearDatCasGlobal();
                wait.ms(300);
                BINNastav(0x11);
            }
            /// <summary>
            /// Waits for the operator to set the device's switches to OFF, which this code treats
            /// as a state byte whose low two bits are not both zero. The prompt appears only when
            /// the first reading shows otherwise.
            /// </summary>
            static void PrepOFF(Usb.USB usb)
            {
                bool viko, kryt;
                byte stav = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usb, 10);
                if ((stav & 0x03).Equals(0))
                {
                    DB.Zahraj(DB.TypHlasky.retez);
                    frm. textBoxResult.Text ="Přepni všechny přepínače do OFF";
                    frm. pictureBoxVysledek.Visible=true;
                    frm. textBoxResult.BackColor=DB.Barva(DB.TypHlasky.retez);
                    // Polls up to 70 times, about 200 ms apart, cycling the hint image.
                    // DotazStopTest lets the operator abort.
                    for (int i = 70; i > 0; i--)
                    {
                        frm. DotazStopTest();
                        frm. CyklujImage("Dip_OFF_90.bmp","Dip_free_90.bmp");
                        wait.ms(200);
                        stav = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usb, 10);
                        if (!(stav& 0x03).Equals(0))
                        {
                            // A reading that looks right is accepted only if it still holds 700 ms
                            // later, which filters out switch bounce.
                            wait.ms(700);
                            stav = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usb, 10);
                            viko = (stav & 0x02).Equals(0x02);
                            kryt = (stav & 0x01).Equals(0x01);
                            if (!(stav &0x03).Equals(0)) { GenDB.DB.Zahraj(DB.TypHlasky.vyborny); frm.textBoxResult.Text = string.Empty;  break; }
                        }
                    }
                }
                frm.pictureBoxVysledek.Visible=false;
                // Throws if the last reading still has both bits zero, whether the loop timed out
                // or the first reading was never checked again.
                if ((stav & 0x03).Equals(0)) 
                    throw new Exception("Všechny přepínače nejsou přepnuty do OFF");
            }
            /// <summary>
            /// Mirror of PrepOFF: ON means both low bits of the state byte are zero, with the same
            /// 70-poll prompt and the same 700 ms confirmation read.
            /// </summary>
            static void PrepON(Usb.USB usb)
            {
                byte stav = (byte)Pelmelio.Protokol5Toshiba1(usb, 10);
                if (!(stav & 0x3).Equals(0))
                {
                    DB.Zahraj(DB.TypHlasky.retez);
                    frm.textBoxResult.Text ="Přepni všechny přepínače do ON";
                    frm.pictureBoxVysledek.Visible=true;
                    frm.textBoxResult.BackColor=DB.Barva(DB.TypHlasky.retez);
                    for (int i = 70; i > 0; i--)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("Dip_ON_90.bmp","Dip_free_90.bmp");
                        wait.ms(200);
                        stav = (byte)Pelmelio.Protokol5Toshiba1(usb, 10);
                        if ((stav & 0x3).Equals(0))
                        {
                            wait.ms(700);
                            stav = (byte)Pelmelio.Protokol5Toshiba1(usb, 10);
                            if ((stav & 0x3).Equals(0))
                            { GenDB.DB.Zahraj(DB.TypHlasky.vyborny); frm.textBoxResult.Text = string.Empty; break; }
                         }
                    }
                }

                frm.pictureBoxVysledek.Visible = false;
                if (!(stav & 0x3).Equals(0))
                    throw new Exception("Všechny přepínače nejsou přepnuty do ON");
            }
            /// <summary>
            /// Tries a protocol exchange on usbC1 up to 70 times, 500 ms apart. Any exception
            /// counts as "head not in place". The operator prompt appears only after the third
            /// failed try, so a head that is already in place causes no prompt.
            /// </summary>
            static void PrilozHlavici()
            {
                int i = 0;
                i = 1;
                for (; i <= 70; i++)
                {
                    frm.DotazStopTest();
                    bool prilozeno = false;
                    try
                    {
                        PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.ódev295, PELMELIO.HESLO_ELG.Prazdne, null, 400, 2);
                        prilozeno = true;
                    }
                    catch (Exception)
                    {
                    }
                    if (prilozeno) break;
                    if (i.Equals(3))
                    { GenDB.DB.Zahraj(DB.TypHlasky.retez); frm.textBoxResult.Text = "Přilož hlavici"; frm.pictureBoxVysledek.Visible = true; frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.retez); }
                    frm.CyklujImage("BezHie.jpg","SHie.jpg");
                    MonitorPrint("\r\nPřilož hlavičku " + i.ToString() + " sec");
                    wait.ms(500);
                }
                // Only an exhausted loop leaves i at 71; a successful break leaves i at 70 or
                // less.
                if (i > 70)
                    throw new Exception("hlavička nepřiložena(timeOut=" + 70.ToString() + "sec)");
                // The success sound and the clearing of the prompt happen only if the prompt was
                // actually shown.
                if (frm.pictureBoxVysledek.Visible)
                { GenDB.DB.Zahraj(DB.TypHlasky.vyborny); frm.textBoxResult.Text = string.Empty; frm.pictureBoxVysledek.Visible = false; }
            }
            /// <summary>
            /// Reads the Vm value, waits 4 s, reads it again with a different last argument and
            /// stores the difference. The stored volume is the increase over that interval.
            /// </summary>
            static void Objem()
            {
                string param = "Objem";
                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                // Also replaces the shared okam with each read.
                okam = Pelmelio.ReadOkamHodnoty(usbC1, Testy.param, 1);
                double V1 = PELMELIO.Pelmelio.ActualValueByOznaceni(okam, "Vm");
                wait.s(4);
                okam = Pelmelio.ReadOkamHodnoty(usbC1, Testy.param, 3);
                double V3 = PELMELIO.Pelmelio.ActualValueByOznaceni(okam, "Vm");
                frm.Uloz_do_table(param, (V3 - V1).ToString(), 4);
            }
            /// <summary>
            /// Routes the output line to the meter and checks two levels: above 4.9 V before the
            /// command and below 0.1 V after the device gets MERENI_PODSVIT with 0x2800. OK stays
            /// true only if both hold.
            /// </summary>
            static void DO1()
            {
                string param = "DO1";
                double u;
                bool OK = true;
                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                MUXNastav(Tester.MUX0.MAS, Tester.MUX1.MAS, Tester.MUX2.MAS, Tester.MUX3.MAS, Tester.MUX4.DAT, Tester.MUX5.CLK, Tester.MUX6.IR, Tester.MUX7.DC1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1);
                wait.ms(300);
                MCti(out u);
                OK &= u > 4.9;
                Pelmelio.Protokol5Toshiba(usbC1, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.MERENI_PODSVIT, 0x2800);
                wait.ms(300);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1);
                wait.ms(300);
                MCti(out u);
                OK &= u < 0.1;
                frm.Uloz_do_table(param, OK ? "OK" : "ERR");
            }
            /// <summary>
            /// Measures the supply drop across the R3300 range at a nominal 3.3 V and raises the
            /// supply by the same amount. Then it switches to R330K, waits for head and switches,
            /// and reads two currents; each is stored under both its MIN and MAX rows.
            /// </summary>
            static void Iactiv_IKL_B01()
            {
                string param = "Iactiv_B01_MIN";
                double avg = 0;
                MUXNastav(Tester.MUX0.MAS, Tester.MUX1.MAS, Tester.MUX2.MAS, Tester.MUX3.MAS, Tester.MUX4.DAT, Tester.MUX5.CLK, Tester.MUX6.IR, Tester.MUX7.DC1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.R3300, 0);
                ZNastav(3.3, 0);
                BINNastav(0x11);
                wait.ms(1000);
                MCti(out avg);
                // Compensation: supply = 3.3 + (3.3 - measured). For example, a reading of 3.25 V
                // sets the supply to 3.35 V.
                avg = 3.3 + (3.3 - avg);
                ZNastav(avg, 0);
                MNastav(Tester.MERVST.R330K, 0);
                PrilozHlavici();
                PrepON(usbC1);
                CekejNaIntervalPrumerMin(param, out avg, 3, 200, 5000, 1000);
                frm.Uloz_do_table(param, avg.ToString(), 3);
                frm.Uloz_do_table("Iactiv_B01_MAX", avg.ToString(), 3);
                param = "IKL_B01_MIN";
                frm.Blikej_gridem(param);
                // The IKL reading uses a different averaging helper from the Iactiv one above,
                // with a 60000 ms limit and 5 as its last argument.
                CtiMinPocetOkIntervalPrumer(param, out avg, 3, 200, 60000, 5);
                frm.Uloz_do_table(param, avg.ToString(), 3);
                frm.Uloz_do_table("IKL_B01_MAX", avg.ToString(), 3);
            }
            /// <summary>
            /// Uses the R33K range and binary outputs 0x3 then 0x13. It reads Iactiv after
            /// MERENI_PODSVIT 0x6800 and a 6 s settle. It then sends the same command with 0 and
            /// reads IKL after 300 ms.
            /// </summary>
            static void Iactiv_IKL_HB01()
            {
                string param = "Iactiv_HB01_MIN";
                double avg = 0;
                BINNastav(0x3);
                MUXNastav(Tester.MUX0.MAS, Tester.MUX1.MAS, Tester.MUX2.MAS, Tester.MUX3.MAS, Tester.MUX4.DAT, Tester.MUX5.CLK, Tester.MUX6.IR, Tester.MUX7.MAS);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.R33K, 0);
                ZNastav(3.3, 3.3);
                wait.ms(1000);
                BINNastav(0x13);
                PrilozHlavici();
                PrepON(usbC1);
                Pelmelio.Protokol5Toshiba(usbC1, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.MERENI_PODSVIT, 0x6800);
                wait.ms(6000);
                CtiMinPocetOkIntervalPrumer(param, out avg, 3, 200, 30000, 10);
                frm.Uloz_do_table(param, avg.ToString(), 3);
                frm.Uloz_do_table("Iactiv_HB01_MAX", avg.ToString(), 3);
                param = "IKL_HB01_MIN";
                frm.Blikej_gridem(param);
                Pelmelio.Protokol5Toshiba(usbC1, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.MERENI_PODSVIT, 0);
                wait.ms(300);
                CtiMinPocetOkIntervalPrumer(param, out avg, 3, 200, 5000, 5);
                frm.Uloz_do_table(param, avg.ToString(), 3);
                frm.Uloz_do_table("IKL_HB01_MAX", avg.ToString(), 3);
            }
            /// <summary>
            /// Brings the device into contact and ON, cuts tester power, inserts the battery
            /// through VlozBatPico and averages repeatCom (10) battery readings taken from device
            /// memory over usbC1.
            /// </summary>
            static void Ub()
            {
                string param = "Ub_MIN";
                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                Vyp_nap();
                VlozBatPico(param, 3);
                double UbAVG = 0.0;
                for (int i1 = 0; i1 < repeatCom; i1++)
                {
                    byte[] data;
                    PELMELIO.Pelmelio.ReadEEPROM(usbC1, out data, 0xA5, 0, 3, 11);
                    // The 16-bit value at byte 7 of the 11-byte block is scaled by 0.00488 V per
                    // count. For example, 1000 counts give 4.88 V.
                    UbAVG += MyArray.BuffToUInt16(data, 7) * 0.00488;
                    // Shows the running average after each reading. For example, after the third
                    // read it is the sum divided by 3.
                    frm.UlozNamereno(param, (UbAVG / (i1 + 1)).ToString(), 3);
                    wait.ms(200);
                    frm.DotazStopTest();
                }
                frm.Uloz_do_table(param, (UbAVG / repeatCom).ToString(), 3);
                frm.Uloz_do_table("Ub_MAX", (UbAVG / repeatCom).ToString(), 3);
            }
            /// <summary>
            /// Reads an 8-byte block from the sensor memory and takes 4 bytes at offset 4 as the
            /// sensor serial number. It keeps the number in frm.vyr_c_cidlo as 10 digits with
            /// leading zeros (12345 gives "0000012345").
            /// </summary>
            static void Vyr_c_cidlo()
            {
                string param = "VYR_C_CIDLO";
                long vyrC = 0;
                byte[] data=new byte[0];
                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                try
                {
                    Pelmelio.ReadEEPROM_1W_DATA(usbC1, out data, 11, 0, 8, 10);
                    if (data.Length == 8) vyrC = MyArray.BuffToLong(data, 4, 4);
                }
                catch (Exception)
                {
                    // Any failure of the read is reported with this one message and the original
                    // exception is dropped.
                    throw new Exception("Nelze vyčíst VYR_C čidla z přístroje");
                }
                // A block shorter than 8 bytes leaves vyrC at 0, so it fails here too.
                if (vyrC.Equals(0))
                    throw new Exception("Vyčtené VYR_C čidla z přístroje je 0");
                frm.vyr_c_cidlo = vyrC.ToString("0000000000");
                frm.Uloz_do_table(param, frm.vyr_c_cidlo);
            }
            /// <summary>
            /// Initialises the device. It sets the clock, writes zero-filled passwords and clears
            /// counters and several archive groups. It reads the status flags, re-reads the system
            /// constants into the shared paramKonst, checks battery capacity and serial number, and
            /// records OK or the status error text.
            /// </summary>
            static void INIC()
            {
                string param = "INIC";
                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                // The clock is written first, before any archive or counter is cleared.
                Pelmelio.WriteDatCas(usbC1, DATETIMEFabric.Now, 0);
                byte[] heslo = new byte[8];
                PELMELIO.Pelmelio.WriteHeslo(usbC1, false, heslo);
                PELMELIO.Pelmelio.WriteHeslo(usbC1, true, heslo);
                byte[] pass = new byte[80];
                Pelmelio.WritePassword(usbC1, 0x321, pass);
                PELMELIO.Pelmelio.NulovaniArchivu(usbC1, 0x8715);
                // Uses the paramKonst held from an earlier read; the fresh read below comes after
                // the clearing steps.
                PELMELIO.Pelmelio.NulujCitace(usbC1, paramKonst, Testy.param);
                PELMELIO.Pelmelio.NulovaniArchivu(usbC1, 0x2000);
                PELMELIO.Pelmelio.NulovaniArchivu(usbC1, 0x4000);
                PELMELIO.Pelmelio.NulovaniArchivu(usbC1, 0x1000);
                PELMELIO.Pelmelio.NulovaniArchivu(usbC1, 0x800);
                PELMELIO.Pelmelio.NulovaniArchivu(usbC1, 0x2);
                STATUSOKAMZITY statOkam = STATUSOKAMZITY.W7_TAMPER1;
                STATUSOKAMZITY2 statOkam2 = (STATUSOKAMZITY2)0x7C67FD8D;
                // Returns an empty string when no checked status is reported; that empty result is
                // what makes the INIC row "OK".
                string err = Pelmelio.ReadStatusyOkamzity(usbC1, statOkam, statOkam2);
               
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC1);
                // The battery check runs only if the grid has a BAT_CAP_EVC row. The value is
                // stored first, so it is visible even when its limit check throws.
                if (IsExist("BAT_CAP_EVC"))
                {
                    frm.Uloz_do_table("BAT_CAP_EVC", paramKonst.ZbyvaKapacitaBaterie.ToString(), 1);
                    if (!Stav("BAT_CAP_EVC")) throw new Exception("Chyba bapacity baterie");
                }
                // The device serial number must equal the form's number. A non-numeric form text
                // throws FormatException from Convert.ToUInt32.
                if (paramKonst.VyrobniCisloPristroje != Convert.ToUInt32(frm.txtVyrC.Text))
                    throw new Exception("VYR_C vyčtené z přístroje je (" + paramKonst.VyrobniCisloPristroje.ToString() + ")");
                TestPodsestavBoth(Vyr_c_zarizeni(usbC1), null, new[] { 350, 351, 352 }, frm.txtVyrC.Text);
                frm.Uloz_do_table(param, string.IsNullOrEmpty(err)?"OK":err);
            }
            /// <summary>
            /// Reads the system constants into the shared paramKonst and stores the device type
            /// taken from its OBJEKTDATA view.
            /// </summary>
            static void Typ_SystKonst()
            {
                string param = "TYP_SYSTKONST";
                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC1);
                frm.Uloz_do_table(param, ((PARAM.OBJEKTDATA)paramKonst).Typ.ToString());
            }
            /// <summary>
            /// Like Typ_SystKonst, but stores the oem field, and also replaces paramKonst.
            /// </summary>
            static void Oem()
            {
                string param = "OEM";
                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC1);
                frm.Uloz_do_table(param, paramKonst.oem.ToString());
            }
            /// <summary>
            /// Checks buttons S4, S3 and S5. Each passes only if its bit in the state byte is clear
            /// at the start. S4 and S3 must then show their bit while the operator holds them,
            /// confirmed again 700 ms later, within 70 polls. S5 is judged only on the first
            /// reading.
            /// </summary>
            static void Tlacitka_S3_S4_S5()
            {
                string param = "TL_S4";
                bool OKs4, OKs3, OKs5;
                OKs4 = OKs3 = OKs5 = true;
                int i=0;
                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                // One state reading is the baseline for all three buttons; a bit already set here
                // means a stuck button and ERR without prompting.
                byte stav1 = (byte)Pelmelio.Protokol5Toshiba1(usbC1, 1);
                OKs4 &= !(stav1 & OPERACE_EDT_INIC).Equals(OPERACE_EDT_INIC);
                OKs3 &= !(stav1 & 0x80).Equals(0x80);
                OKs5 &= !(stav1 & 0x08).Equals(0x08);
                DB.Zahraj(DB.TypHlasky.retez);
                if (OKs4)
                {
                    frm.textBoxResult.Text ="Podrž stlačené tlačítko S4 (ESC)";
                    frm.pictureBoxVysledek.Visible=true;
                    frm.textBoxResult.BackColor=DB.Barva(DB.TypHlasky.retez);
                    // A confirmed press breaks out with i still above 0. Only running all 70 polls
                    // leaves i at 0 and fails the button.
                    for (i = 70; i > 0; i--)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("TL_S3_4.jpg","TL_S4_red.jpg");
                        wait.ms(200);
                        stav1 = (byte)Pelmelio.Protokol5Toshiba1(usbC1, 10);
                        if ((stav1 & OPERACE_EDT_INIC).Equals(OPERACE_EDT_INIC))
                        {
                            wait.ms(700);
                            stav1 = (byte)Pelmelio.Protokol5Toshiba1(usbC1, 10);
                            if ((stav1 & OPERACE_EDT_INIC).Equals(OPERACE_EDT_INIC))
                            { DB.Zahraj(DB.TypHlasky.vyborny); break; }

                        }
                    }
                    // For example, a press confirmed on the first poll leaves i = 70 and OKs4
                    // stays true.
                    OKs4 &= !i.Equals(0);
                }
                frm.Uloz_do_table(param, OKs4 ? "OK" : "ERR");
                param = "TL_S3";
                frm.Blikej_gridem(param);
                if (OKs3)
                {
                    frm.textBoxResult.Text ="Podrž stlačené tlačítko S3 (ENTER)";
                    frm.pictureBoxVysledek.Visible=true;
                    frm.textBoxResult.BackColor=DB.Barva(DB.TypHlasky.retez);
                    for (i = 70; i > 0; i--)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("TL_S3_4.jpg","TL_S3_red.jpg");
                        wait.ms(200);

                        stav1 = (byte)Pelmelio.Protokol5Toshiba1(usbC1, 10);
                        if ((stav1 & 0x80).Equals(0x80))
                        {
                            wait.ms(700);
                            stav1 = (byte)Pelmelio.Protokol5Toshiba1(usbC1, 10);
                            if ((stav1 & 0x80).Equals(0x80))
                            { DB.Zahraj(DB.TypHlasky.vyborny); break; }
                        }
                    }
                    OKs3 &= !i.Equals(0);
                }
                frm.Uloz_do_table(param, OKs3 ? "OK" : "ERR");
                param = "TL_S5";
                frm.Blikej_gridem(param);
                // S5 is never prompted, so its result comes only from the first state reading.
                frm.Uloz_do_table(param, OKs5 ? "OK" : "ERR");
                frm.pictureBoxVysledek.Visible=false;
                frm.textBoxResult.Text=string.Empty;
            }



        }
        #endregion
    }
}
