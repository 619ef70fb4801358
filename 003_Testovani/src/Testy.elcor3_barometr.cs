/*
 * Runs production tests for two boards on a test fixture. Each Parametry method opens the tester
 * (and, for the barometer board, a serial port), walks the rows of the result grid and hands each
 * parameter that has no value yet to a measuring routine. Each routine sets the multiplexers,
 * binary outputs, supplies and meter, waits for the board to settle, measures, and writes the
 * result to the grid with frm.Uloz_do_table, often into both rows of a MIN/MAX pair. OdpojSignal
 * puts the switches back to their idle state and turns the supplies off. MERR_MIN reads values
 * that earlier routines stored, so the order of the grid rows matters.
 */
using System;
using System.Data;
using System.Linq;
using System.Management;

using EEPROM;
using GenDB;

using KeyManager;
using MODBUS;
using PELMELIO;

using Telves.Comms.Core.Enums;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static class elcor3_barometr
        {
            /// <summary>
            /// I2C device address of the board EEPROM, used by EEPROM and EEPROM_TEST.
            /// </summary>
            static byte EEPROM_I2C_address = 0xAC;
            /// <summary>
            /// Offset inside the EEPROM where the serialized module info block is written and read
            /// back.
            /// </summary>
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;

            /// <summary>
            /// Constants for the pressure sensor: its I2C address and command bytes (reset, two
            /// conversions, ADC read, PROM read base and word count). The last four are register
            /// numbers on the Modbus reference unit, not sensor commands.
            /// </summary>
            private struct regBarom
            {
                public const byte AdrModul = 0xEE;
                public const byte RESET = 0x1E;
                public const byte CONVERTD1 = 0x48;
                public const byte CONVERTD2 = 0x58;
                public const byte ADCREAD = 0x00;
                public const byte PROMREAD = 0xA0;
                /// <summary>
                /// Number of 16-bit PROM words read in MS5607; it also sets the length of the array
                /// that CRC4 checks.
                /// </summary>
                public const byte PROMREAD_LEN = 8;
                public const byte vyr_c = 2;
                public const byte prac_rozsah_min = 7;
                public const byte prac_rozsah_max = 9;
                public const byte tlak = 81;
            }
            /// <summary>
            /// Modbus slave address of the reference unit on usbC0; it is cast to byte where the
            /// Modbus calls take one.
            /// </summary>
            const int AdrModule = 248;

            /// <summary>
            /// Entry point for the barometer board. Opens the tester and the serial link to the
            /// reference unit, then runs the routine for each grid row that still needs a value.
            /// Tester_Close sits in finally, so it runs after an exception, and also after the
            /// early return for an empty selection.
            /// </summary>
            public static void Parametry()
            {
                DataTable testy_res = (DataTable)frm.grid.DataSource;
                // With the TESTUJ column visible, only rows marked TESTUJ = 1 are tested;
                // otherwise the empty filter makes Select return every row.
                string filter = frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "";
                try
                {
                    DataRow[] row_params = testy_res.Select(filter);
                    if (row_params == null || row_params.Length.Equals(0)) return;

                    Tester_Open("PPZ316", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    // DTR is raised on the reference unit's port before any Modbus traffic in
                    // TLAK_ETALON_TRIM_TIME and ETALON_HW.
                    usbC0.SetDtr(true);

                    foreach (var item in row_params)
                    {
                        string parametr = item["PARAMETR"].ToString();
                        // Rows with an empty name are skipped, and so are rows that already hold a
                        // measured value. Because paired routines store both MIN and MAX, this
                        // check keeps the second row of a pair from repeating the measurement.
                        if (string.IsNullOrEmpty(parametr) || string.IsNullOrEmpty(Namereno(parametr))==false) continue;

                        frm.Blikej_gridem(parametr);

                        // Several grid names map to one routine, so whichever row of a group comes
                        // first triggers the whole measurement.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif(); break;
                            case "VER_DPS": VER_DPS(); break; //verze HW

                            case "EEPROM": EEPROM(); break;
                            case "EEPROM_TEST": EEPROM_TEST(); break;
                            
                            case "MS5607_MIN":
                            case "MS5607_MAX": MS5607(); break;

                            case "IKL_VCC_PWDN_MIN":
                            case "IKL_VCC_PWDN_MAX": IKL_VCC_PWDN_MIN(); break;

                            case "UTP3_ON_MIN":
                            case "UTP3_ON_MAX": UTP3_MIN(); break;

                            case "TLAK_ETALON_TRIM_TIME": TLAK_ETALON_TRIM_TIME(); break;
                            case "ETALON_HW": ETALON_HW(); break;
                            case "MERR_MIN":
                            case "MERR_MAX": MERR_MIN(); break;
                            default:
                                // Unknown parameter names are left untouched and the loop moves on
                                // to the next row.
                                continue;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }


            /// <summary>
            /// Idle state: binary outputs off, every MUX at position 7, every DMUX at 0, meter set
            /// back to volts, both supplies at 0.
            /// </summary>
            static void OdpojSignal()
            {
                BINNastav(0);
                MUXNastav(MUX0.MUX_7, MUX1.MUX_7, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_7, MUX7.MUX_7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.Volty, 0);
                ZNastav(0,0);
            }

            /// <summary>
            /// Turns the raw D1 (pressure) and D2 (temperature) ADC values into compensated
            /// pressure using the PROM coefficients koef[1]..koef[6]. koef[0] and koef[7] are not
            /// used in this formula.
            /// </summary>
            static double VypoctiBarom(long d1, long d2, UInt16[] koef)
            {


                // DT is how far D2 is from the reference value koef[5]·2^8; TEMP, OFF and SENS all
                // grow linearly with it.
                double DT = d2 - koef[5] * Math.Pow(2, 8);
                double TEMP = 2000 + DT * koef[6] / Math.Pow(2, 23);
                double OFF = koef[2] * Math.Pow(2, 17) + koef[4] * DT / Math.Pow(2, 6);
                double SENS = koef[1] * Math.Pow(2, 16) + koef[3] * DT / Math.Pow(2, 7);


                double OFF2, SENS2;
                // A second-order correction applies only when TEMP is below 2000. For example,
                // TEMP = 1000 gives OFF2 = 5·1000²/2 = 2,500,000 and SENS2 = 5·1000²/4 =
                // 1,250,000.
                if (TEMP < 2000)
                {
                    OFF2 =  5 * Math.Pow(TEMP - 2000, 2) / Math.Pow(2, 1);
                    SENS2 = 5 * Math.Pow(TEMP - 2000, 2) / Math.Pow(2, 2);

                    // Below -1500 an extra term is added on top of the first correction, so very
                    // low TEMP values are corrected twice.
                    if (TEMP < -1500)
                    {
                        OFF2 += 7 * Math.Pow(TEMP + 1500, 2);
                        SENS2 += 11 * Math.Pow(TEMP + 1500, 2) / Math.Pow(2, 1);

                    }
                }
                else
                {
                    OFF2 = 0;
                    SENS2 = 0;
                }

                OFF += -OFF2;
                SENS += -SENS2;

                double TT;
                // D1 is scaled by SENS and shifted by OFF, then divided by 2^15 and again by 100;
                // this value is what the grid stores for MS5607_MIN/MAX.
                TT =  (d1 *SENS / Math.Pow(2, 21) - OFF) / Math.Pow(2,15) / 100;
                TEMP = TEMP / 100;

                return TT;

            }
            /// <summary>
            /// Writes the module info block to the EEPROM: serial number from the form's
            /// production-number text box and the PCB version from HeliosVER_DPS. It stores OK
            /// after the write call without reading anything back; EEPROM_TEST does that check.
            /// </summary>
            static void EEPROM()
            {
                string parametr = "EEPROM";
                EEPROM.WRITE_M24C01 m24c = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.OPERACE_B_400);
                byte[] byteArray = new byte[m24c.moduleInfo.GetStructSize()];

                // This MUX/DMUX setting connects the board's I2C lines; EEPROM, EEPROM_TEST and
                // MS5607 use the same routing.
                MUXNastav(MUX0.MUX_1, MUX1.MUX_7, MUX2.MUX_6, MUX3.MUX_6, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_6, MUX7.MUX_7);
                DMUXNastav(1, 0, 7, 5, 0, 0, 7, 0);

                BINNastav(1);
                ZNastav(3, 3);
                MNastav(MERVST.Signal_DPS, 0);
                wait.ms(5);

                // Convert.ToUInt32 throws if the text box is empty or not a number, and then
                // nothing is written.
                m24c.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                m24c.moduleInfo.PCBver = HeliosVER_DPS();
                byteArray = m24c.moduleInfo.Serialize();

                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, byteArray, 4);

                frm.Uloz_do_table(parametr, "OK");

                OdpojSignal();
            }
            /// <summary> Přečtu strukturu a porovnám s očekávanými daty </summary>
            static void EEPROM_TEST()
            {
                string parametr = "EEPROM_TEST";
                EEPROM.WRITE_M24C01 m24c = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.OPERACE_B_400);
                EEPROM.WRITE_M24C01 m24c_read = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.OPERACE_B_400);
                byte[] byteArray = new byte[m24c_read.moduleInfo.GetStructSize()];


                MUXNastav(MUX0.MUX_1, MUX1.MUX_7, MUX2.MUX_6, MUX3.MUX_6, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_6, MUX7.MUX_7);
                DMUXNastav(1, 0, 7, 5, 0, 0, 7, 0);

                BINNastav(1);
                MNastav(MERVST.Signal_DPS, 0);
                ZNastav(3, 3);
                wait.ms(5);

                // The probe at the block address must pass before the read; if it fails, ERR is
                // stored and the exception stops the rest of the run.
                if (NecteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO) == false)
                {
                    frm.Uloz_do_table("EEPROM_TEST", "ERR");
                    throw new Exception("EEPROM odpovída na více adres");
                }

                m24c.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                m24c.moduleInfo.PCBver = HeliosVER_DPS();

                // The buffer is sized from GetStructSize, so the read length and the Deserialize
                // input stay the same size as the struct.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref byteArray, m24c_read.moduleInfo.GetStructSize(), 4);

                m24c_read.moduleInfo.Deserialize(byteArray);
             
                frm.Uloz_do_table(parametr, m24c.IsEqual(m24c_read) ? "OK" : "ERR");

                OdpojSignal();
            }
            /// <summary>
            /// Powers the board from the first supply at 3.6 V with the meter in volts, then stores
            /// the averaged reading in both UTP3_ON rows so each limit is checked against the same
            /// number.
            /// </summary>
            static void UTP3_MIN()
            {
                string parametr = "UTP3_ON_MIN";
                double volt = 0;

                ZNastav(3.6, 0);
                MUXNastav(MUX0.MUX_7, MUX1.MUX_3, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_2, MUX7.MUX_7);
                DMUXNastav(0, 7, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.Volty, 0);
                wait.ms(100);

                CtiPrumer(out volt, 100, 500);

                frm.Uloz_do_table(parametr, volt.ToString(), 2);
                frm.Uloz_do_table("UTP3_ON_MAX", volt.ToString(), 2);
            }

            /// <summary>
            /// Measures idle supply current at 3.6 V with all switches in their rest position.
            /// CekejNaInterval waits for the reading to fall within the row's limits before the
            /// value is stored in both MIN and MAX rows.
            /// </summary>
            static void IKL_VCC_PWDN_MIN()
            {
                string parametr = "IKL_VCC_PWDN_MIN";
                double i = 0;

                ZNastav(3.6, 0);
                MUXNastav(MUX0.MUX_7, MUX1.MUX_7, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_7, MUX7.MUX_7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                BINNastav(1);
                MNastav(MERVST.Signal_DPS, 0);
                wait.ms(500);

                CekejNaInterval(parametr, out i, 3, 100, 3000, 500);
                frm.Uloz_do_table(parametr, i.ToString(), 2);
                frm.Uloz_do_table("IKL_VCC_PWDN_MAX", i.ToString(), 2);
      

            }

            /// <summary>
            /// Reads the pressure sensor directly over I2C: reset, start D1 conversion, read 24
            /// bits, start D2 conversion, read 24 bits, read the PROM coefficients, check their
            /// CRC, then compute pressure.
            /// </summary>
            static void MS5607()
            {
                string parametr = "MS5607_MIN";
                double tlak;
                byte[] adr;
                byte[] data = new byte[4];
                UInt16[] koef = new UInt16[regBarom.PROMREAD_LEN];

                MUXNastav(MUX0.MUX_1, MUX1.MUX_7, MUX2.MUX_6, MUX3.MUX_6, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_6, MUX7.MUX_7);
                DMUXNastav(1, 0, 7, 5, 0, 0, 7, 0);

                BINNastav(1);
                // Both supplies are set to 3.3 V here, while EEPROM and EEPROM_TEST use 3 V.
                ZNastav(3.3, 3.3);
                MNastav(MERVST.Signal_DPS, 0);
                wait.ms(5);

                //Reset
                SProvedNova(SFUNKCE.Write, 2, 0, new byte[] { regBarom.AdrModul, regBarom.RESET }, out adr);
                SProvedNova(SFUNKCE.Write, 2, 0, new byte[] { regBarom.AdrModul, regBarom.CONVERTD1 }, out adr);

                CteniI2C(regBarom.AdrModul, regBarom.ADCREAD, ref data, 3, 4);
                // Three bytes, most significant first, form the 24-bit value; for example 0x01,
                // 0x02, 0x03 gives 65536 + 512 + 3 = 66051.
                long d1 = data[0] * 256 * 256 + data[1] * 256 + data[2];
                MonitorPrint(d1.ToString() + "\r\n");

                SProvedNova(SFUNKCE.Write, 2, 0, new byte[] { regBarom.AdrModul, regBarom.CONVERTD2 }, out adr);
                CteniI2C(regBarom.AdrModul, regBarom.ADCREAD, ref data, 3, 4);
                long d2 = data[0] * 256 * 256 + data[1] * 256 + data[2];
                MonitorPrint(d2.ToString() + "\r\n");

                for (int i = 0; i < regBarom.PROMREAD_LEN; i++)
                {
                    // PROM words sit at even command offsets from PROMREAD: i = 0..7 gives
                    // PROMREAD, PROMREAD+2 … PROMREAD+14. Each word is built high byte first.
                    CteniI2C(regBarom.AdrModul, (byte)(regBarom.PROMREAD + 2 * i), ref data, 2, 4);
                    koef[i] = (UInt16)(data[0] * 256 + data[1]);
                }
                // A bad CRC throws before any value is stored, so the MS5607 rows stay empty and
                // are retried on the next run.
                if (CRC4(koef) == false) throw new Exception("Barom snímač špatný CRC");

                tlak = VypoctiBarom(d1, d2, koef);

                frm.Uloz_do_table(parametr, tlak.ToString(), 2);
                frm.Uloz_do_table("MS5607_MAX", tlak.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Checks that the pressure reference unit has a valid calibration. Its serial number
            /// is read over Modbus and looked up in the database, and the hours since the last
            /// calibration are stored for the grid limit to judge.
            /// </summary>
            static void TLAK_ETALON_TRIM_TIME()
            {
                string parametr = "TLAK_ETALON_TRIM_TIME";
                double s_last_calib;
                Int64 snummer;

                MUXNastav(MUX0.MUX_4, MUX1.MUX_6, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_7, MUX7.MUX_7);
                DMUXNastav(5, 5, 0, 0, 0, 0, 0, 0);

                wait.ms(100);

                //tlak - ETALON
                Modbus.CtiRegModbus(usbC0, out snummer, (byte)AdrModule, regBarom.vyr_c, 2, 2);
                DataTable etalon_dt = DB.GetEtalonKalib((UInt32)snummer, 2889);

                if (etalon_dt == null || etalon_dt.Rows.Count == 0) throw new Exception("Chybí záznam o kalibraci čidla SN:" + snummer.ToString());

                // DateTime.Parse uses the current culture, so the stored DATCAS text must be in a
                // format that culture can read. For example, a calibration 48 hours ago gives 48.
                DateTime kalibrDate = DateTime.Parse(etalon_dt.Rows[0]["DATCAS"].ToString());
                s_last_calib = (DateTime.Now - kalibrDate).TotalHours; // v hodinacvh
                // A record whose STAV is false is forced to 9999 hours, so it behaves like a
                // long-expired calibration.
                if ((bool)etalon_dt.Rows[0]["STAV"] == false) s_last_calib = 9999;

                MonitorPrint("\r\nSN etalonu " + snummer.ToString());
                MonitorPrint("\r\nDatum kalibrace " + etalon_dt.Rows[0]["DATCAS"]?.ToString());
                MonitorPrint("\r\nStav " + etalon_dt.Rows[0]["STAV"]?.ToString());

                frm.Uloz_do_table(parametr, s_last_calib.ToString(), 2);

                // Stav reports whether the stored value is within limits; if it is not, the whole
                // run stops here before any pressure comparison.
                if (Stav(parametr) == false) throw new Exception("Prošlá kalibrace barometrického etalonu");

                OdpojSignal();
            }
            /// <summary>
            /// Starts continuous measurement on the reference unit, reads its working range (min
            /// and max) and the raw pressure register, then scales the raw value onto that range.
            /// </summary>
            static void ETALON_HW() //základní jednotka etalonu
            {
                string parametr = "ETALON_HW";


                MUXNastav(MUX0.MUX_4, MUX1.MUX_6, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_7, MUX7.MUX_7);
                DMUXNastav(5, 5, 0, 0, 0, 0, 0, 0);

                wait.ms(100);

                //tlak - ETALON
                Modbus.FSCoilModbus(usbC0, (byte)AdrModule, CA.StartKontinMer, true, 3);//startvaci sekvence
                Double cisl_rozsah_min_etal;
                Modbus.CtiRegModbusVeris(usbC0, out cisl_rozsah_min_etal, AdrModule, regBarom.prac_rozsah_min, 2);
                Double cisl_rozsah_max_etal;
                Modbus.CtiRegModbusVeris(usbC0, out cisl_rozsah_max_etal, AdrModule, regBarom.prac_rozsah_max, 2);

                Int64 tlak;
                Modbus.CtiRegModbus(usbC0, out tlak, (byte)AdrModule, regBarom.tlak, 1, 2);
                Double tlak_etal;
                // The raw value is treated as a fraction of 65535 across min..max and then
                // multiplied by 10. A raw 0 gives min·10, and a raw 65535 gives max·10.
                tlak_etal = ((Double)tlak / 65535 * (cisl_rozsah_max_etal - cisl_rozsah_min_etal) + cisl_rozsah_min_etal) * 10;

                frm.Uloz_do_table(parametr, tlak_etal.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Error of the board's sensor against the reference: MS5607_MIN minus ETALON_HW. Both
            /// must already have values, which depends on their rows coming before MERR_MIN in the
            /// grid.
            /// </summary>
            static void MERR_MIN()
            {
                string parametr = "MERR_MIN";

                double merr = System.Convert.ToDouble(Namereno("MS5607_MIN")) - System.Convert.ToDouble(Namereno("ETALON_HW"));

                frm.Uloz_do_table(parametr, merr.ToString(), 2);
                frm.Uloz_do_table("MERR_MAX", merr.ToString(), 2);

            }
            
        }
        public static partial class elcor3_baterie_2G
        {

            /// <summary>
            /// Entry point for the battery board, with the same row filtering, skipping and
            /// Tester_Close handling as the barometer version. There is no default case, so unknown
            /// names do nothing.
            /// </summary>
            public static void Parametry()
            {
                DataTable testy_res = (DataTable)frm.grid.DataSource;
                string filter = frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "";
                try
                {
                    DataRow[] row_params = testy_res.Select(filter);

                    if (row_params == null || row_params.Length.Equals(0)) return;

                    Tester_Open("PPZ306", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);

                    foreach (var item in row_params)
                    {
                        string parametr = item["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(parametr) || string.IsNullOrEmpty(Namereno(parametr))==false) continue;

                        frm.Blikej_gridem(parametr);

                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif(); break;

                            case "VER_DPS": VER_DPS(); break; //verze HW

                            case "IKL_3V_MIN":
                            case "IKL_3V_MAX": IKL_3V_MIN(); break;

                            case "KALIBZ0P_3V":
                            case "VBAT_3V_MIN":
                            case "VBAT_3V_MAX":
                            case "UBAT_3V_MIN":
                            case "UBAT_3V_MAX":
                            case "EEPROM_U_MIN":
                            case "EEPROM_U_MAX": KALIBZ0P_3V(); break;

                            case "I_ZKRAT_3V_MIN":
                            case "I_ZKRAT_3V_MAX":
                            case "I_ZKRAT_2V_MIN":
                            case "I_ZKRAT_2V_MAX": I_ZKRAT_3V_MIN(); break;

                            case "R2_10K_MIN":
                            case "R2_10K_MAX": R2_10K_MIN(); break;

                            case "I_VYST_280_MIN":
                            case "I_VYST_280_MAX":
                            case "R1_MIN":
                            case "R1_MAX":
                            case "F1_MIN":
                            case "F1_MAX":
                            case "Q1_MIN":
                            case "Q1_MAX": I_VYST_280_MIN(); break;

                            case "D1_MIN":
                            case "D1_MAX": D1_MIN(); break;

                            case "D2_MIN":
                            case "D2_MAX": D2_MIN(); break;

                            case "BAT_VBAT_MIN":
                            case "BAT_VBAT_MAX":
                            case "BAT_IZAT_MIN":
                            case "BAT_IZAT_MAX":
                            case "BAT_UZAT_MIN":
                            case "BAT_UZAT_MAX":
                            case "BAT_UD2_MIN":
                            case "BAT_UD2_MAX": BAT_VBAT_MIN(); break;

                            case "BAT_UD1_MIN":
                            case "BAT_UD1_MAX": BAT_UD1_MIN(); break;

                            case "HB_03_VBAT_MIN":
                            case "HB_03_VBAT_MAX": HB_03_VBAT_MIN(); break;

                            case "EEPROM":
                            case "EEPROM_1B":
                            case "EEPROM_2B":
                            case "EEPROM_1B_TEST":
                            // These older EEPROM parameter names are rejected with an exception,
                            // which ends the run.
                            case "EEPROM_2B_TEST": throw new Exception("Test je odstraněn");

                            // Each EEPROM name selects a TYP_MODULE_INFO operation; the parameter
                            // name is passed on so that the result is stored in the row that was
                            // requested.
                            case "EEPROM_B_03": EEPROM(TYP_MODULE_INFO.OPERACE_TEST_MODULU, parametr); break;
                            case "EEPROM_B_03A": EEPROM(TYP_MODULE_INFO.OPERACE_PO_LAKU, parametr); break;
                            case "EEPROM_B_03D": EEPROM(TYP_MODULE_INFO.OPERACE_DDLC, parametr); break;
                            case "EEPROM_HB_03": EEPROM(TYP_MODULE_INFO.OPERACE_3, parametr); break;
                            case "EEPROM_HB_03D": EEPROM(TYP_MODULE_INFO.OPERACE_PARAMETRIZACE2a, parametr); break;

                            case "EEPROM_HB_04": EEPROM(TYP_MODULE_INFO.OPERACE_4_BAT, parametr); break;


                            case "EEPROM_B_03_TEST": EEPROM_TEST(TYP_MODULE_INFO.OPERACE_TEST_MODULU, parametr); break;
                            case "EEPROM_B_03A_TEST": EEPROM_TEST(TYP_MODULE_INFO.OPERACE_PO_LAKU, parametr); break;
                            case "EEPROM_B_03D_TEST": EEPROM_TEST(TYP_MODULE_INFO.OPERACE_DDLC, parametr); break;
                            case "EEPROM_HB_03_TEST": EEPROM_TEST(TYP_MODULE_INFO.OPERACE_3, parametr); break;
                            case "EEPROM_HB_03D_TEST": EEPROM_TEST(TYP_MODULE_INFO.OPERACE_PARAMETRIZACE2a, parametr); break;

                            case "EEPROM_HB_04_TEST": EEPROM_TEST(TYP_MODULE_INFO.OPERACE_4_BAT, parametr); break;

                            case "EEPROM_B_03_VYR_C": EEPROM_VYR_C(TYP_MODULE_INFO.OPERACE_TEST_MODULU, parametr); break;
                            case "EEPROM_B_03A_VYR_C": EEPROM_VYR_C(TYP_MODULE_INFO.OPERACE_PO_LAKU, parametr); break;
                            case "EEPROM_B_03D_VYR_C": EEPROM_VYR_C(TYP_MODULE_INFO.OPERACE_DDLC, parametr); break;
                            case "EEPROM_HB_03_VYR_C": EEPROM_VYR_C(TYP_MODULE_INFO.OPERACE_3, parametr); break;
                            case "EEPROM_HB_03D_VYR_C": EEPROM_VYR_C(TYP_MODULE_INFO.OPERACE_PARAMETRIZACE2a, parametr); break;

                            case "EEPROM_HB_04_VYR_C": EEPROM_VYR_C(TYP_MODULE_INFO.OPERACE_4_BAT, parametr); break;

                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }

            }
            /// <summary>
            /// Cuts both supplies for 150 ms and then turns the first supply back on at 3.6 V. It
            /// also clears the date/time held in Pelmelio, so that it is written to memory again
            /// before the first record.
            /// </summary>
            static void Restart_device()
            {
                //odpojeni
                ZNastav(0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(150);

                ZNastav(3.6, 0);

                //požadavek na zapsání datumu a cas do paměti před prvním záznamem
                PELMELIO.Pelmelio.ClearDatCasGlobal();
            }
            static void OdpojSignal()
            {
                //odpojení
                BINNastav(0);
                MUXNastav(MUX0.MUX_7, MUX1.MUX_7, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_7, MUX7.MUX_7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.Volty, 0);
                ZNastav(0,0);
            }
            /// <summary>
            /// Measures supply current at 3 V with the BIN_256 and BIN_16 outputs on, and stores
            /// the value with three decimals in both IKL_3V rows once CekejNaInterval returns.
            /// </summary>
            static void IKL_3V_MIN()
            {
                string parametr = "IKL_3V_MIN";


                MUXNastav(MUX0.MUX_7, MUX1.MUX_7, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_7, MUX7.MUX_7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3, 3);

                BINNastav(BINPIN.BIN_256, true);
                BINNastav(BINPIN.BIN_16, true); // 16- pull

                MNastav(MERVST.Signal_DPS, 0);
                wait.ms(100);

                double i;
                CekejNaInterval(parametr, out i, 1, 100, 5000, 300);

                frm.Uloz_do_table(parametr, i.ToString(), 3);
                frm.Uloz_do_table("IKL_3V_MAX", i.ToString(), 3);



                OdpojSignal();
            }
            /// <summary>
            /// Runs one zero calibration and then three voltage readings in a row. The routing
            /// changes only in DMUX0 (0, 1, 6), and each reading is stored in its MIN/MAX pair.
            /// </summary>
            static void KALIBZ0P_3V()
            {
                string parametr = "KALIBZ0P_3V";


                MUXNastav(MUX0.MUX_7, MUX1.MUX_7, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_3, MUX5.MUX_7, MUX6.MUX_2, MUX7.MUX_7);
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);

                ZNastav(3, 0); //pro pull-up - není zapojen v systému
                BINNastav(BINPIN.BIN_256, true);
                BINNastav(BINPIN.BIN_16, true); // 16- pull
                MNastav(MERVST.Volty, 0);
                wait.ms(1000);

                // Zero calibration against 3.0 V with tolerance 0.2. Its result is stored in
                // KALIBZ0P_3V, and the variable n is then reused for the next readings.
                double n = KalibZ0q(3.0, 0.2); //toleranceZ0_KalibZ0 = 0.2
                frm.Uloz_do_table("KALIBZ0P_3V", n.ToString(), 2);


                ZNastav(3, 0); //pro pull-up - není zapojen v systému
                parametr = "VBAT_3V_MIN";
                MUXNastav(MUX0.MUX_3, MUX1.MUX_7, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_2, MUX7.MUX_7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.Volty, 0);
                MCti(out n);

                frm.Uloz_do_table(parametr, n.ToString(), 2);
                frm.Uloz_do_table("VBAT_3V_MAX", n.ToString(), 2);

                parametr = "UBAT_3V_MIN";
                MUXNastav(MUX0.MUX_3, MUX1.MUX_7, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_2, MUX7.MUX_7);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.Volty, 0);
                MCti(out n);

                frm.Uloz_do_table(parametr, n.ToString(), 2);
                frm.Uloz_do_table("UBAT_3V_MAX", n.ToString(), 2);

                parametr = "EEPROM_U_MIN";
                MUXNastav(MUX0.MUX_3, MUX1.MUX_7, MUX2.MUX_7, MUX3.MUX_7, MUX4.MUX_7, MUX5.MUX_7, MUX6.MUX_2, MUX7.MUX_7);
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.Volty, 0);
                MCti(out n);

                frm.Uloz_do_table(parametr, n.ToString(), 2);
                frm.Uloz_do_table("EEPROM_U_MAX", n.ToString(), 2);

                OdpojSignal();

            }
        }
    }
}
