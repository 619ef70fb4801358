/*
 * Runs a set of test steps on a connected unit: analog inputs, speed runs, battery readings,
 * pressure and temperature channels, counter inputs and two outputs. Each step sets the tester's
 * routing, then takes values either from the unit's live-value snapshot over usbC0 or from the
 * tester's meter, and records them with frm.Uloz_do_table under named result keys. Most steps
 * store one reading under both a _MIN and a _MAX key. The steps share the static okam snapshot and
 * the stored results: the MERR_ steps and BAROMETR_CALIB read TLAK_ETALON back through Namereno,
 * so TLAK_ETALON must run before them, and MERR_TLAK1/2 also need TLAK1_MIN/TLAK2_MIN stored
 * first. Steps that change routing end with OdpojSignal, and several throw to stop the run when a
 * check fails.
 */
using PELMELIO;
using GenDB;
using System;
using System.Data;
using System.Xml.XPath;
using System.IO;
using static Telves.Comms.Core.DataFabric.PARAM;
using Telves.Comms.Core.Enums;
using Tester;
using Testovani;
using Ciselniky;
using MODBUS;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_OTK
        {
            #region AI
            /// <summary>
            /// Measures the first analog input twice: once as the unit reports it, and once as an
            /// error against the tester's meter reading taken on the same routing. The two
            /// measurements share hodnoty1, so the unit's value must be read first.
            /// </summary>
            private static void AI1_5mA_MIN()
            {
                string oznaceni = "AI1_5mA_MIN";
                double hodnoty = 0.0;
                double hodnoty1 = 0.0;

                ZNastav(0.0, 6.0);

                MUXNastav(Tester.MUX0.extprv, Tester.MUX1.extprv, Tester.MUX2.AI_1, Tester.MUX3.extprv, Tester.MUX4.extprv, Tester.MUX5.extprv, Tester.MUX6.extprv, Tester.MUX7.extprv);
                DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0);

                // The snapshot is read, then read again after 1.5 s, and only the second one is
                // used. The first result is overwritten.
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);
                wait.ms(1500);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);
                hodnoty = Pelmelio.ActualValueByOznaceni(okam, "AIEXT1");

                // The unit's AIEXT1 value is divided by 1000 before storing, e.g. 5012 becomes
                // 5.012.
                hodnoty = hodnoty / 1000;

                // Keeps the scaled unit reading, because hodnoty is reused below for the meter
                // value.
                hodnoty1 = hodnoty;

                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 2);
                frm.Uloz_do_table("AI1_5mA_MAX", hodnoty.ToString(), 2);

                oznaceni = "AI1_5mA_ERROR_MIN";

                // This routing differs from the first only on MUX3 and MUX5, with matching DMUX
                // codes, so the meter sees the same input the unit read.
                MUXNastav(Tester.MUX0.extprv, Tester.MUX1.extprv, Tester.MUX2.AI_1, Tester.MUX3.DA_3, Tester.MUX4.extprv, Tester.MUX5.I_ADC, Tester.MUX6.extprv, Tester.MUX7.extprv);
                DMUXNastav(0, 0, 4, 5, 0, 2, 0, 0);

                MNastav(MERVST.i, 0);
                MCti(out hodnoty);

                // Error is the unit's value minus the meter reading divided by 78. For example,
                // with a unit reading of 5.012 and a meter value of 390: 390 / 78 = 5.0, and the
                // stored error is 0.012.
                hodnoty = hodnoty / 78;
                hodnoty = hodnoty1 - hodnoty;

                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 1);
                frm.Uloz_do_table("AI1_5mA_ERROR_MAX", hodnoty.ToString(), 1);

                OdpojSignal();
            }
            /// <summary>
            /// Records all four analog inputs with every routing set to extprv and every DMUX code
            /// at 0. One snapshot, read after a 1.2 s wait, supplies all four values.
            /// </summary>
            private static void AI1_0mA_MIN()
            {
                string oznaceni = "AI1_0mA_MIN";
                double hodnoty = 0.0;

                MUXNastav(Tester.MUX0.extprv, Tester.MUX1.extprv, Tester.MUX2.extprv, Tester.MUX3.extprv, Tester.MUX4.extprv, Tester.MUX5.extprv, Tester.MUX6.extprv, Tester.MUX7.extprv);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);
                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);
                hodnoty = Pelmelio.ActualValueByOznaceni(okam, "AIEXT1");

                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 2);
                frm.Uloz_do_table("AI1_0mA_MAX", hodnoty.ToString(), 2);

                oznaceni = "AI2_0mA_MIN";
                // These 100 ms waits do not refresh okam, so AIEXT2 to AIEXT4 come from the same
                // snapshot as AIEXT1.
                wait.ms(100);
                hodnoty = Pelmelio.ActualValueByOznaceni(okam, "AIEXT2");

                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 2);
                frm.Uloz_do_table("AI2_0mA_MAX", hodnoty.ToString(), 2);

                oznaceni = "AI3_0mA_MIN";
                wait.ms(100);
                hodnoty = Pelmelio.ActualValueByOznaceni(okam, "AIEXT3");

                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 2);
                frm.Uloz_do_table("AI3_0mA_MAX", hodnoty.ToString(), 2);

                oznaceni = "AI4_0mA_MIN";
                wait.ms(100);
                hodnoty = Pelmelio.ActualValueByOznaceni(okam, "AIEXT4");

                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 2);
                frm.Uloz_do_table("AI4_0mA_MAX", hodnoty.ToString(), 2);

                OdpojSignal();
            }
            #endregion
            #region chod
            /// <summary>
            /// Runs four speed steps, each started through NastavOtacky, and records OK or ERR plus
            /// the VmIND value read afterwards. VmIND is written to 0 both before the first step
            /// and after the last.
            /// </summary>
            private static void CHOD_1()
            {
                string oznaceni = "CHOD_1";
                Pelmelio.WriteValueByOznaceni(usbC0, param, "VmIND", 0);
                ZNastav(0.0, 10.0);
                wait.ms(100);
                // Both calls must return true for the step to pass. The result is stored before
                // the throw, so a failed step still leaves ERR in the table.
                bool stav1 = NastavOtacky(true, true, false, false);
                bool stav2 = NastavOtacky(true, false, true, false);
                frm.Uloz_do_table(oznaceni, (stav1 && stav2) ? "OK" : "ERR");
                if (!stav1 || !stav2)
                    throw new Exception("Motor se zastavil!");

                // After each step passes, a 1 s wait and then two snapshots 1.2 s apart come
                // before VmIND is read. Only the second snapshot is used.
                wait.ms(1000);

                oznaceni = "CHOD_1_OT_MIN";
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                double hodnoty = Pelmelio.ActualValueByOznaceni(okam, "VmIND");
                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 0);
                frm.Uloz_do_table("CHOD_1_OT_MAX", hodnoty.ToString(), 0);

                oznaceni = "CHOD_2";
                stav1 = NastavOtacky(false, true, false, false);
                stav2 = NastavOtacky(false, true, true, true);
                frm.Uloz_do_table(oznaceni, (stav1 && stav2) ? "OK" : "ERR");
                if (!stav1 || !stav2)
                    throw new Exception("Motor se zastavil!");
                wait.ms(1000);

                oznaceni = "CHOD_2_OT_MIN";
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                hodnoty = Pelmelio.ActualValueByOznaceni(okam, "VmIND");
                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 0);
                frm.Uloz_do_table("CHOD_2_OT_MAX", hodnoty.ToString(), 0);

                oznaceni = "CHOD_3";
                stav1 = NastavOtacky(true, true, false, false);
                stav2 = NastavOtacky(true, true, true, true);
                frm.Uloz_do_table(oznaceni, (stav1 && stav2) ? "OK" : "ERR");
                if (!stav1 || !stav2)
                    throw new Exception("Motor se zastavil!");
                wait.ms(1000);

                oznaceni = "CHOD_3_OT_MIN";
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                hodnoty = Pelmelio.ActualValueByOznaceni(okam, "VmIND");
                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 0);
                frm.Uloz_do_table("CHOD_3_OT_MAX", hodnoty.ToString(), 0);

                // Unlike the first three steps, this one is judged on a single NastavOtacky call.
                oznaceni = "CHOD_4";
                stav1 = NastavOtacky(false, true, true, false);
                frm.Uloz_do_table(oznaceni, (stav1) ? "OK" : "ERR");
                if (!stav1)
                    throw new Exception("Motor se zastavil!");
                wait.ms(1000);

                oznaceni = "CHOD_4_OT_MIN";
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                hodnoty = Pelmelio.ActualValueByOznaceni(okam, "VmIND");
                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 0);
                frm.Uloz_do_table("CHOD_4_OT_MAX", hodnoty.ToString(), 0);

                // Writes VmIND back to 0 so the unit is not left at the last step's setting.
                Pelmelio.WriteValueByOznaceni(usbC0, param, "VmIND", 0);
                OdpojSignal();
            }
            /// <summary>
            /// Polls the BV value once per second until it falls strictly inside the configured
            /// Ubat_EVC_MIN/MAX interval or seven readings have been taken. Each reading is logged
            /// with ZapisNamereno, and the last one is stored whether or not it was in range.
            /// </summary>
            private static void Ubat_EVC_MIN()
            {
                string oznaceni = "Ubat_EVC_MIN";
                double hodnoty = 0.0;

                long i = 0;
                bool podminka;

                double dMin = System.Convert.ToDouble(Hodnota("Ubat_EVC_MIN"));
                double dMax = System.Convert.ToDouble(Hodnota("Ubat_EVC_MAX"));

                MonitorPrint($"\r\nStart CekejNaInterval min = ({dMin}), max = ({dMax})");

                do
                {
                    okam = Pelmelio.ReadOkamHodnoty(usbC0, param);
                    hodnoty = Pelmelio.ActualValueByOznaceni(okam, "BV");
                    ZapisNamereno(oznaceni, hodnoty, 3);
                    wait.s(1);
                    // Because of short-circuit &&, i is incremented only while the value is out of
                    // range. An in-range reading ends the loop at once. Out of range, i goes 1..6
                    // and the loop continues; the seventh reading makes i = 7 and stops it. The
                    // bounds are exclusive, so a value equal to dMin or dMax counts as out of
                    // range.
                    podminka = !((dMin < hodnoty) && (hodnoty < dMax)) && ((i += 1) < 7);
                }
                while (podminka);


                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 2);

                frm.Uloz_do_table("Ubat_EVC_MAX", hodnoty.ToString(), 2);
            }
            /// <summary>
            /// Stores the BC value from one fresh snapshot with no waiting or routing.
            /// </summary>
            private static void CAP_BAT_EVC_MIN()
            {
                string oznaceni = "CAP_BAT_EVC_MIN";
                double hodnoty = 0.0;


                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);
                hodnoty = Pelmelio.ActualValueByOznaceni(okam, "BC");

                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 2);

                frm.Uloz_do_table("CAP_BAT_EVC_MAX", hodnoty.ToString(), 2);
            }
            /// <summary>
            /// Sets BINPIN.GND_SINEL and meter mode BPzesileni16, waits 1 s, then stores the meter
            /// reading under both keys.
            /// </summary>
            private static void I_STINENI_GND_MIN()
            {
                string oznaceni = "I_STINENI_GND_MIN";
                double hodnoty = 0.0;

                ZNastav(0.0, 15);

                BINNastav(Tester.BINPIN.GND_SINEL, true);
                MNastav(MERVST.BPzesileni16, 0);

                wait.ms(500 * 2);

                MCti(out hodnoty);

                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 2);
                frm.Uloz_do_table("I_STINENI_GND_MAX", hodnoty.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Stores BV_MOD from one fresh snapshot.
            /// </summary>
            private static void Ubat_MODEM_MIN()
            {
                string oznaceni = "Ubat_MODEM_MIN";
                double hodnoty = 0.0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);
                hodnoty = Pelmelio.ActualValueByOznaceni(okam, "BV_MOD");

                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 2);

                frm.Uloz_do_table("Ubat_MODEM_MAX", hodnoty.ToString(), 2);

            }
            /// <summary>
            /// Stores BC_MOD from one fresh snapshot. It is recorded with 1 as the third argument,
            /// where the neighbouring battery steps use 2.
            /// </summary>
            private static void CAP_BAT_MODEM_MIN()
            {
                string oznaceni = "CAP_BAT_MODEM_MIN";
                double hodnoty = 0.0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);
                hodnoty = Pelmelio.ActualValueByOznaceni(okam, "BC_MOD");

                frm.Uloz_do_table(oznaceni, hodnoty.ToString(), 1);

                frm.Uloz_do_table("CAP_BAT_MODEM_MAX", hodnoty.ToString(), 1);

            }

            #endregion

            #region TLAK TESTY
            /// <summary>
            /// Reads the reference pressure from a second device on usbC1 over Modbus at address
            /// 248 and scales it into pressure units. It then checks how long ago that device was
            /// calibrated, using the record found by its serial number. A missing record or a
            /// failed Stav check throws and stops the run.
            /// </summary>
            private static void TLAK_ETALON()
            {
                string oznaceni = "TLAK_ETALON";
                double hodnota, minPACSet, maxPACSet;
                long tlakNaprohu;
                long sn = 0;

                // The routing is given as raw enum and code values rather than named members.
                MUXNastav((Tester.MUX0)4, (Tester.MUX1)6, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);
                DMUXNastav((ushort)6, (ushort)6, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                wait.ms(100);

                usbC1.Open_Desc("PPZ148C0", 38400);
                usbC1.SetDtr(true);

                // Continuous measurement is started before the scaling limits (registers 7 and 9)
                // and the raw reading (register 81) are fetched.
                Modbus.FSCoilModbus(usbC1, (byte)248, CA.StartKontinMer, true, 3);
                Modbus.CtiRegModbusVeris(usbC1, out minPACSet, 248, 7);
                Modbus.CtiRegModbusVeris(usbC1, out maxPACSet, 248, 9);
                Modbus.CtiRegModbus(usbC1, out tlakNaprohu, (byte)248, (ushort)81, (ushort)1, 2);

                // Linear scaling of a 16-bit raw value between the two limits. For example, raw
                // 32768 with limits 800 and 1200 gives 32768 / 65535 × 400 + 800 ≈ 1000.003.
                hodnota = (tlakNaprohu / 65535.0) * (maxPACSet - minPACSet) + minPACSet;

                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);

                oznaceni = "TLAK_ETALON_TRIM_TIME";

                // The serial number comes from register 2, two registers long. It is the key for
                // the calibration lookup below.
                Modbus.CtiRegModbus(usbC1, out sn, (byte)248, (ushort)2, (ushort)2, 2);
                DataTable dataTable = new DataTable();
                dataTable = GenDB.DB.GetEtalonKalib((uint)sn, 2884);

                // Null and an empty table are treated alike: the step stops with an exception that
                // names the serial number.
                if(dataTable == null || dataTable.Rows.Count == 0)
                    throw new Exception("Chybí záznam o kalibraci čidla SN:" + sn);

                // Only the first returned row is used. DateTime.Parse reads DATCAS in the current
                // culture and throws if the text does not parse.
                DateTime dateCalib = DateTime.Parse(dataTable.Rows[0]["DATCAS"].ToString());

                // The age of the calibration in hours, e.g. a calibration 3 days old gives 72.
                hodnota = (DateTime.Now - dateCalib).TotalHours;

                // When the row's STAV flag is false, the age is replaced by 9999, so the stored
                // value no longer reflects the date.
                if(!(bool)dataTable.Rows[0]["STAV"])
                    hodnota = 9999;

                MonitorPrint("\r\nSN etalonu " + sn.ToString());
                MonitorPrint("\r\nDatum kalibrace " + dataTable.Rows[0]["DATCAS"]?.ToString());
                MonitorPrint("\r\nStav " + dataTable.Rows[0]["STAV"]?.ToString());

                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);

                // Stav judges the value just stored for this key. Throwing here skips OdpojSignal
                // and the rest of the run.
                if(!Stav(oznaceni))
                    throw new Exception("Prošlá kalibrace barometrického etalonu");

                OdpojSignal();
            }
            /// <summary>
            /// Stores p1 from one fresh snapshot. MERR_TLAK1_MIN later reads this value back.
            /// </summary>
            private static void TLAK1_MIN()
            {
                string oznaceni = "TLAK1_MIN";
                double hodnota = 0.0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);
                hodnota = Pelmelio.ActualValueByOznaceni(okam, "p1");
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("TLAK1_MAX", hodnota.ToString(), 2);

            }
            private static void MERR_TLAK1_MIN()
            {
                string oznaceni = "MERR_TLAK1_MIN";
                double hodnota = 0.0;

                hodnota = System.Convert.ToDouble(Namereno("TLAK_ETALON")) - System.Convert.ToDouble(Namereno("TLAK1_MIN"));
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("MERR_TLAK1_MAX", hodnota.ToString(), 2);

            }

            /// <summary>
            /// Stores p2 from one fresh snapshot for MERR_TLAK2_MIN to read back.
            /// </summary>
            private static void TLAK2_MIN()
            {
                string oznaceni = "TLAK2_MIN";
                double hodnota = 0.0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                hodnota = Pelmelio.ActualValueByOznaceni(okam, "p2");
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("TLAK2_MAX", hodnota.ToString(), 2);

            }

            /// <summary>
            /// Same as MERR_TLAK1_MIN, with the stored p2 reading.
            /// </summary>
            private static void MERR_TLAK2_MIN()
            {
                string oznaceni = "MERR_TLAK2_MIN";
                double hodnota = 0.0;

                hodnota = System.Convert.ToDouble(Namereno("TLAK_ETALON")) - System.Convert.ToDouble(Namereno("TLAK2_MIN"));
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("MERR_TLAK2_MAX", hodnota.ToString(), 2);
            }

            /// <summary>
            /// Stores p3 and then its error against the stored reference, computed from the reading
            /// in memory rather than read back from the table.
            /// </summary>
            private static void TLAK3_MIN()
            {
                string oznaceni = "TLAK3_MIN";
                double hodnota = 0.0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                hodnota = Pelmelio.ActualValueByOznaceni(okam, "p3");
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("TLAK3_MAX", hodnota.ToString(), 2);

                oznaceni = "MERR_TLAK3_MIN";

                // hodnota still holds p3 here. The subtraction gives reference minus reading, e.g.
                // 1000.3 − 999.9 = 0.4.
                hodnota = System.Convert.ToDouble(Namereno("TLAK_ETALON")) - hodnota;
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("MERR_TLAK3_MAX", hodnota.ToString(), 2);
            }

            /// <summary>
            /// Same pattern as TLAK3_MIN for p4.
            /// </summary>
            private static void TLAK4_MIN()
            {
                string oznaceni = "TLAK4_MIN";
                double hodnota = 0.0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                hodnota = Pelmelio.ActualValueByOznaceni(okam, "p4");
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("TLAK4_MAX", hodnota.ToString(), 2);

                oznaceni = "MERR_TLAK4_MIN";

                hodnota = System.Convert.ToDouble(Namereno("TLAK_ETALON")) - hodnota;
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("MERR_TLAK4_MAX", hodnota.ToString(), 2);
            }
            /// <summary>
            /// Same pattern for the P_BAR channel, storing the reading and its error against the
            /// stored reference.
            /// </summary>
            private static void TLAK_BAROMETR_MIN()
            {
                string oznaceni = "TLAK_BAROMETR_MIN";
                double hodnota = 0.0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                hodnota = Pelmelio.ActualValueByOznaceni(okam, "P_BAR");
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("TLAK_BAROMETR_MAX", hodnota.ToString(), 2);

                oznaceni = "MERR_BAROMETR_MIN";

                hodnota = System.Convert.ToDouble(Namereno("TLAK_ETALON")) - hodnota;
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("MERR_BAROMETR_MAX", hodnota.ToString(), 2);

            }
            /// <summary>
            /// Corrects the barometric channel's stored offset so that P_BAR matches the reference
            /// pressure. It then writes the changed bytes back to the unit's EEPROM and resets the
            /// unit. Nothing is written when the Stav check on the resulting offset fails.
            /// </summary>
            private static void BAROMETR_CALIB()
            {
                string oznaceni = "BAROMETR_ABS_ERROR";
                byte[] singleOffsetData = new byte[10];
                byte[] hodCt0 = new byte[30];

                // Reads 30 bytes into hodCt0. An empty result stops the step.
                Pelmelio.ReadEEPROM(usbC0, out hodCt0, 8, 0, 3, 30);

                if(hodCt0.Length == 0)
                    throw new Exception("Nelze prečíst EEPROM barometrického čidla");

                float ETP, HODP;
                FLASHBAROM fb = new FLASHBAROM();
                var ms = new MemoryStream(hodCt0);
                // The offset structure is parsed from position 5 onward of the bytes read.
                ms.Position = 5;
                fb.Deserialize(ms);
                // Uses the first P_BAR quantity defined in param. Its Digit converts between raw
                // units and the pressure value.
                ANALOGDATA baro = (ANALOGDATA)param.ListOfVeliciny(p => p.Oznaceni == "P_BAR")[0];

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);
                HODP = (float)Pelmelio.ActualValueByOznaceni(okam, "P_BAR");
                ETP = (float)System.Convert.ToDouble(Namereno("TLAK_ETALON"));
                // fb.Digit is set to 1 before the offset is adjusted and the structure is written
                // back.
                fb.Digit = 1f;
                // The pressure difference is converted to raw units and added to the existing
                // offset. For example, reference 1000.3, reading 1000.0 and Digit 0.1 give 0.3 /
                // 0.1 = 3 units added.
                fb.Offset = fb.Offset + (ETP - HODP) / baro.Digit;

                // The total offset is converted back to pressure units, and that value is checked
                // against the limits for BAROMETR_ABS_ERROR.
                double hodnota = fb.Offset * baro.Digit;

                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);

                if(!Stav(oznaceni))
                    throw new Exception("Barometricky snimac nelze dostavit (prilis velka odchylka)");

                // Serializing refreshes fb.Data. Bytes 20–29 are then copied out and written to
                // EEPROM at offset 20, ten bytes long, which matches the region copied from.
                fb.Serialize(new MemoryStream());
                Buffer.BlockCopy(fb.Data, 20, singleOffsetData, 0, 10);
                hodCt0 = Pelmelio.WriteEEPROM(usbC0, singleOffsetData, 8, 20, 3, 10);
                // After the reset there is a 2 s wait before the step records its result.
                Pelmelio.ResetToshiba(usbC0);
                wait.ms(2000);

                oznaceni = "BAROMETR_CALIB";
                // The write counts as OK only when the returned array has exactly 7 bytes.
                frm.Uloz_do_table(oznaceni, (hodCt0.Length == 7) ? "OK" : "ERR");
            }
            /// <summary>
            /// Stores t1 from one fresh snapshot.
            /// </summary>
            private static void TEMP1_MIN()
            {
                string oznaceni = "TEMP1_MIN";
                double hodnota = 0.0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                hodnota = Pelmelio.ActualValueByOznaceni(okam, "t1");
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("TEMP1_MAX", hodnota.ToString(), 2);

            }
            /// <summary>
            /// Stores t2 from one fresh snapshot.
            /// </summary>
            private static void TEMP2_MIN()
            {
                string oznaceni = "TEMP2_MIN";
                double hodnota = 0.0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                hodnota = Pelmelio.ActualValueByOznaceni(okam, "t2");
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("TEMP2_MAX", hodnota.ToString(), 2);

            }

            /// <summary>
            /// Stores t3 from one fresh snapshot.
            /// </summary>
            private static void TEMP3_MIN()
            {
                string oznaceni = "TEMP3_MIN";
                double hodnota = 0.0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                hodnota = Pelmelio.ActualValueByOznaceni(okam, "t3");
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("TEMP3_MAX", hodnota.ToString(), 2);

            }
            /// <summary>
            /// Stores t4 from one fresh snapshot.
            /// </summary>
            private static void TEMP4_MIN()
            {
                string oznaceni = "TEMP4_MIN";
                double hodnota = 0.0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                hodnota = Pelmelio.ActualValueByOznaceni(okam, "t4");
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("TEMP4_MAX", hodnota.ToString(), 2);
            }
            #endregion
            #region Citace
            /// <summary>
            /// Sets counter values Vm1–Vm3 to 0, routes MUX6 to FrA_q, waits, and then stores each
            /// counter's count multiplied by its DigitZakladni. The three counters are the objects
            /// at positions 0, 1 and 2 of type OPERACE_TEST_MODULU in param.
            /// </summary>
            private static void PULZY_DIN1()
            {
                string oznaceni = "PULZY_DIN1";
                double hodnota = 0.0;

                // The lookups are cast straight to CITACDATA, so each one must return that type
                // for the multiplication below to work.
                CITACDATA dat1 = (CITACDATA)param.FindObjectTypCislo((TYP)OPERACE_TEST_MODULU, 0);
                CITACDATA dat2 = (CITACDATA)param.FindObjectTypCislo((TYP)OPERACE_TEST_MODULU, 1);
                CITACDATA dat3 = (CITACDATA)param.FindObjectTypCislo((TYP)OPERACE_TEST_MODULU, 2);

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                Pelmelio.WriteValueByOznaceni(usbC0, param, "Vm1", 0);
                Pelmelio.WriteValueByOznaceni(usbC0, param, "Vm2", 0);
                Pelmelio.WriteValueByOznaceni(usbC0, param, "Vm3", 0);
                MUXNastav(Tester.MUX0.extprv, Tester.MUX1.extprv, Tester.MUX2.extprv, Tester.MUX3.extprv, Tester.MUX4.extprv, Tester.MUX5.extprv, Tester.MUX6.FrA_q, Tester.MUX7.extprv);
                DMUXNastav(0, 0, 0, 0, 0, 0, 7, 0);
                // The three-second wait lets the counters accumulate after being set to 0. The
                // final snapshot comes after a further 1.2 s.
                wait.s(3);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                wait.ms(1200);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param);

                hodnota = Pelmelio.ActualValueByOznaceni(okam, "Vm1");
                // Converts the count with the counter's own DigitZakladni, e.g. 200 × 0.01 = 2.
                hodnota = hodnota * (dat1).DigitZakladni;
                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 0);

                hodnota = Pelmelio.ActualValueByOznaceni(okam, "Vm2");

                hodnota = hodnota * (dat2).DigitZakladni;
                frm.Uloz_do_table("PULZY_DIN2", hodnota.ToString(), 0);

                hodnota = Pelmelio.ActualValueByOznaceni(okam, "Vm3");

                hodnota = hodnota * (dat3).DigitZakladni;
                frm.Uloz_do_table("PULZY_DIN3", hodnota.ToString(), 0);
                OdpojSignal();
            }
            #endregion
            #region OUTPUT / KONTROLKY
            /// <summary>
            /// Measures output DO1 with the meter, first with DO1 written as 0 and then as 1. Each
            /// state is written twice, 1 s apart, and the reading is taken about 4 s after the
            /// first write.
            /// </summary>
            private static void U_OUT1_OFF_MIN()
            {
                string oznaceni = "U_OUT1_OFF_MIN";
                double hodnota;
                // BINPIN.OUT1 is set before DO1 is written, and the routing and meter mode are set
                // before each reading.
                ZNastav(5.0, 0.0);

                BINNastav(BINPIN.OUT1, true);
                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO1", 0.0);
                wait.s(1);
                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO1", 0.0);
                wait.s(2);
                MUXNastav(MUX0.extprv, MUX1.extprv, MUX2.extprv, MUX3.extprv, MUX4.extprv, MUX5.extprv, MUX6.DA_2, MUX7.DA_3);
                // DMUX code 6 on the last channel is what separates this measurement from U_OUT2,
                // which uses 4.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6);
                MNastav(MERVST.i, 0);
                wait.s(1);
                MCti(out hodnota);

                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_OUT1_OFF_MAX", hodnota.ToString(), 2);

                oznaceni = "U_OUT1_ON_MIN";

                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO1", 1.0);
                wait.s(1);
                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO1", 1.0);
                wait.s(2);

                // The routing and meter mode are set again before the second reading, with the
                // same values as for the first.
                MUXNastav(MUX0.extprv, MUX1.extprv, MUX2.extprv, MUX3.extprv, MUX4.extprv, MUX5.extprv, MUX6.DA_2, MUX7.DA_3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6);
                MNastav(MERVST.i, 0);
                wait.s(1);
                MCti(out hodnota);

                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_OUT1_ON_MAX", hodnota.ToString(), 2);
                OdpojSignal();
            }
            /// <summary>
            /// Same sequence as U_OUT1_OFF_MIN for DO2, with DMUX code 4 on the last channel.
            /// BINNastav is again called with BINPIN.OUT1.
            /// </summary>
            private static void U_OUT2_OFF_MIN()
            {
                string oznaceni = "U_OUT2_OFF_MIN";
                double hodnota;

                ZNastav(5.0, 0.0);

                BINNastav(BINPIN.OUT1, true);
                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO2", 0.0);
                wait.s(1);
                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO2", 0.0);
                wait.s(2);
                MUXNastav(MUX0.extprv, MUX1.extprv, MUX2.extprv, MUX3.extprv, MUX4.extprv, MUX5.extprv, MUX6.DA_2, MUX7.DA_3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                MNastav(MERVST.i, 0);
                wait.s(1);
                MCti(out hodnota);

                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_OUT2_OFF_MAX", hodnota.ToString(), 2);

                oznaceni = "U_OUT2_ON_MIN";

                // DO2 is written as 1 twice, 1 s apart, before the ON reading.
                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO2", 1.0);
                wait.s(1);
                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO2", 1.0);
                wait.s(2);

                MUXNastav(MUX0.extprv, MUX1.extprv, MUX2.extprv, MUX3.extprv, MUX4.extprv, MUX5.extprv, MUX6.DA_2, MUX7.DA_3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                MNastav(MERVST.i, 0);
                wait.s(1);
                MCti(out hodnota);

                frm.Uloz_do_table(oznaceni, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_OUT2_ON_MAX", hodnota.ToString(), 2);
                OdpojSignal();
            }
            #endregion

        }


    }
}
