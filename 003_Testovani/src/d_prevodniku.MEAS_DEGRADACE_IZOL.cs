/*
 * Runs transducer test steps. Each private routine sets the tester's switches and meter
 * (MUXNastav, DMUXNastav, BINNastav, MNastav, ZNastav), talks to the device over Modbus through
 * usbC0 and AdrModul, and records results with frm.Uloz_do_table under parameter names. Raw tlak
 * readings are scaled from 0..65535 onto the working range read from the prac_rozsah registers.
 * The degradation routines share static fields. RD_DEG_MRANGE_MIN fills the requested and current
 * range and class, WR_DEG_MRANGE_MIN and WR_DEG_CALIB write them to the device, and DB_DEGRADACE
 * records the result, so they must run in that order. A second nested class walks an EDT124
 * parameter list and reads a sensor ID and temperature value over a byte exchange.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Tester;
using GenDB;
using MODBUS;

namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// testovani prevodniku
        /// </summary>
        public static partial class d_prevodniku
        {
            /// <summary>
            /// double.MaxValue marks a bound that RD_DEG_MRANGE_MIN has not filled yet, and
            /// WR_DEG_MRANGE_MIN refuses to write while either new bound still holds it. The _new
            /// pair is the range chosen in comboBoxRozsahy; the _old pair below is the range read
            /// back from the device.
            /// </summary>
            private static double Pmin_new = double.MaxValue, Pmax_new = double.MaxValue;
            private static double Pmin_old = double.MaxValue, Pmax_old = double.MaxValue;
            /// <summary>
            /// Accuracy classes kept as numeric strings, from tridaPresnosti and from the calib
            /// register; DB_DEGRADACE turns trida_new into a letter through PrevodTridaPresnosti.
            /// </summary>
            private static string trida_new = string.Empty, trida_old = string.Empty;
            private static void IKL_MIN()
            {
                string nazev = "IKL_MIN";

                NastavKomunikaci();
                // uspani sondy
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.StopKontinMer, true, 1);

                // Both blocks use the same switch setting and the ix50M meter range. Only the coil
                // written before them differs, so the first reading is taken after StopKontinMer
                // and the second after StartKontinMer.
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.ix50M, 0);
                // MCtiWait(2000) lets the first reading settle before averaging; the second block
                // waits only 500 ms.
                MCtiWait(2000);
                double A1;
                CtiPrumer(out A1, 100, 1000);
                // The single averaged value is stored under both the MIN and the MAX name, so both
                // entries hold the same reading.
                frm.Uloz_do_table(nazev, A1.ToString(), 2);
                frm.Uloz_do_table("IKL_MAX", A1.ToString(), 2);

                nazev = "IPR_MIN";
                NastavKomunikaci();
                // spusteni mereni
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.StartKontinMer, true, 1);

                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.ix50M, 0);
                wait.ms(500);
                CtiPrumer(out A1, 100, 500);
                frm.Uloz_do_table(nazev, A1.ToString(), 2);
                frm.Uloz_do_table("IPR_MAX", A1.ToString(), 2);

                OdpojSignal();
            }
            private static void MEAS_MIN()
            {
                string nazev = "MEAS_MIN";
                NastavKomunikaci();
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.StartKontinMer, true, 3);
                double pocatek;
                // Working-range bounds read from the device; the raw tlak register is mapped
                // linearly between them.
                Modbus.CtiRegModbusVeris(usbC0, out pocatek, AdrModul, regMSP.prac_rozsah_min, 2);
                double konec;
                Modbus.CtiRegModbusVeris(usbC0, out konec, AdrModul, regMSP.prac_rozsah_max, 2);
                long val;
                Modbus.CtiRegModbus(usbC0, out val, AdrModul, regMSP.tlak, 1, 2);
                // Example: pocatek 0, konec 10, val 32767 gives 32767/65535 × 10 + 0 ≈ 5.0; val 0
                // gives pocatek and val 65535 gives konec.
                double A1 = ((double)val / (double)65535) * (konec - pocatek) + pocatek;
                frm.Uloz_do_table(nazev, A1.ToString(), 2);
                frm.Uloz_do_table("MEAS_MAX", A1.ToString(), 2);
                OdpojSignal();
            }
            private static void RD_CALIB()
            {
                string nazev = "RD_CALIB";
                byte[] trida = new byte[2];
                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out trida, AdrModul, regMSP.calib, 1, false, 2);
                // Only the second byte of the one-register read is used. WR_DEG_CALIB writes the
                // class with its bytes reversed, which puts a class below 256 in that byte; class
                // 3 is written as {0x00, 0x03}.
                double A1 = (double)trida[1];
                frm.Uloz_do_table(nazev, A1.ToString());
                OdpojSignal();
            }

            private static void RD_DEG_MRANGE_MIN()
            {
                string nazev = "RD_DEG_MRANGE_MIN";
                byte[] calib = new byte[2];

                // When comboBoxRozsahy is hidden, the routine does nothing and leaves the _new and
                // _old fields as they were.
                if (frm.comboBoxRozsahy.Visible)
                {
                    // A range must be selected; otherwise the else branch throws and asks the
                    // operator to choose one.
                    if (!frm.comboBoxRozsahy.SelectedIndex.Equals(-1) && !string.IsNullOrEmpty(frm.comboBoxRozsahy.SelectedItem.ToString()) && !frm.comboBoxRozsahy.SelectedText.Equals("Nepodarilo se nacist rozsahy"))
                    {
                        // Any parse or cast failure, such as a non-numeric dolniMez, is replaced
                        // by one generic exception, so the caller never sees the original cause.
                        try
                        {
                            Pmin_new = double.Parse(((Rozsah)frm.comboBoxRozsahy.SelectedItem).dolniMez);
                            Pmax_new = double.Parse(((Rozsah)frm.comboBoxRozsahy.SelectedItem).horniMez);
                            trida_new = ((Rozsah)frm.comboBoxRozsahy.SelectedItem).tridaPresnosti;

                            // The requested values go through ZapisHodnotu under the same names
                            // whose device readings are stored below.
                            ZapisHodnotu("RD_DEG_MRANGE_MIN", Pmin_new.ToString());
                            ZapisHodnotu("RD_DEG_MRANGE_MAX", Pmax_new.ToString());
                            ZapisHodnotu("RD_DEG_CALIB", trida_new);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Neplatne hodnoty rozsahu");
                        }

                        // The device's current measuring range and class are read back so they can
                        // be compared with the requested ones.
                        NastavKomunikaci();
                        double A1;
                        Modbus.CtiRegModbusVeris(usbC0, out A1, AdrModul, regMSP.mer_rozsah_min, 2);
                        Pmin_old = A1;
                        frm.Uloz_do_table(nazev, A1.ToString());

                        nazev = "RD_DEG_MRANGE_MAX";
                        Modbus.CtiRegModbusVeris(usbC0, out A1, AdrModul, regMSP.mer_rozsah_max, 2);
                        Pmax_old = A1;
                        frm.Uloz_do_table(nazev, A1.ToString());


                        nazev = "RD_DEG_CALIB";
                        Modbus.CtiRegModbus(usbC0, out calib, AdrModul, regMSP.calib, 1, false, 2);
                        // As in RD_CALIB, only the second byte of the calib register is taken as
                        // the class.
                        trida_old = calib[1].ToString();
                        frm.Uloz_do_table(nazev, trida_old);
                        OdpojSignal();

                        // The test stops unless Stav is true for all three names; it also stops
                        // when the requested range and class equal the current ones.
                        if (!(Stav("RD_DEG_MRANGE_MIN") && Stav("RD_DEG_MRANGE_MAX") && Stav("RD_DEG_CALIB")))
                            throw new Exception("Nevhodne rozsahy - nelze pokracovat v testu");

                        // pokud je pozadovany rozsah stejny jako snimac 
                        if (Pmin_new == Pmin_old && Pmax_old == Pmax_new && trida_old == trida_new)
                        {
                            throw new Exception("Nevhodne rozsahy - nelze pokracovat v testu");
                        }
                    }
                    else
                        throw new Exception("Zvolte rozsah a opakujte akci");

                }
            }
            private static void WR_DEG_MRANGE_MIN()
            {
                string nazev = "WR_DEG_MRANGE_MIN";
                // Guards against running before RD_DEG_MRANGE_MIN has filled the new range.
                if (Pmax_new.Equals(double.MaxValue) || Pmin_new.Equals(double.MaxValue)) throw new Exception("Neplatna hodnota rozsahu");
                NastavKomunikaci();
                // Both bounds go to the mer_rozsah registers in SECTION.Tovarni, with regMSP.heslo
                // passed to the write call.
                Modbus.ZapisRegModbusVeris(usbC0, Pmin_new, regMSP.heslo, AdrModul, regMSP.mer_rozsah_min, SECTION.Tovarni, 4);
                frm.Uloz_do_table(nazev, "OK");

                nazev = "WR_DEG_MRANGE_MAX";
                Modbus.ZapisRegModbusVeris(usbC0, Pmax_new, regMSP.heslo, AdrModul, regMSP.mer_rozsah_max, SECTION.Tovarni, 4);
                frm.Uloz_do_table(nazev, "OK");
                // The WriteEEPROM coil comes only after both register writes, followed by a 200 ms
                // pause before ZNastav and OdpojSignal.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 1);
                wait.ms(200);


                // nulovat PB51
                ZNastav(0, 0);
                OdpojSignal();
            }
            private static void WR_DEG_CALIB()
            {
                string nazev = "WR_DEG_CALIB";
                // The class is read straight from the selected item, so a range must still be
                // selected. ushort.Parse throws for a class that is not a whole number from 0 to
                // 65535.
                string presnost = ((Rozsah)frm.comboBoxRozsahy.SelectedItem).tridaPresnosti;
                byte[] data = BitConverter.GetBytes(ushort.Parse(presnost));
                // trida_new is overwritten here, so DB_DEGRADACE records the class that was
                // actually written.
                trida_new = presnost;

                NastavKomunikaci();
                // BitConverter gives the low byte first on a little-endian platform, and reversing
                // puts the high byte first as Modbus register data expects. Example: "3" gives
                // {0x03, 0x00}, reversed to {0x00, 0x03}.
                Array.Reverse(data);
                Modbus.ZapisRegModbus(usbC0, data, regMSP.heslo, AdrModul, regMSP.calib, 1, SECTION.Tovarni, 4);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 1);
                wait.ms(200);
                // nulovat PB51
                ZNastav(0, 0);
                frm.Uloz_do_table(nazev, presnost);
                OdpojSignal();
            }
            private static void DB_DEGRADACE()
            {
                // Builds a text block under a [Degradace] header. It holds the time in the current
                // culture's general format, the serial number, the range as min..max, the operator
                // and the class letter.
                string data = "[Degradace]\r\n" +
                      "Cas=" + DateTime.Now.ToString("G") + "\r\n" +
                      "VyrobniCislo=" + frm.txtVyrC.Text + "\r\n" +
                      "Rozsah=" + Pmin_new.ToString() + ".." + Pmax_new.ToString() + "\r\n" +
                      "Jmeno=" + DB.Pracovnik + "\r\n" +
                      "Vysledek=" + PrevodTridaPresnosti(trida_new);

                // uint.Parse throws if txtVyrC does not hold a valid unsigned number, and then
                // nothing is stored or marked OK. The first argument is the class letter;
                // trida_new "2" gives "A".
                DB.UlozCidla(PrevodTridaPresnosti(trida_new), uint.Parse(frm.txtVyrC.Text), "Degradace", data);

                frm.Uloz_do_table("DB_DEGRADACE", "OK");
            }

            /// <summary>
            /// Maps both ways between class digits and letters: "1".."4" become "A+", "A", "B",
            /// "C", and the letters map back. Anything else, including null, returns "-".
            /// </summary>
            private static string PrevodTridaPresnosti(string oznaceni)
            {
                switch (oznaceni)
                {
                    case "1": return "A+";
                    case "2": return "A";
                    case "3": return "B";
                    case "4": return "C";
                    case "A+": return "1";
                    case "A": return "2";
                    case "B": return "3";
                    case "C": return "4";
                    default: return "-";
                }
            }
            /// <summary>
            /// Takes a first reading to decide whether to continue. If it does, it reads the device
            /// value and sets MEAS_MIN and MEAS_MAX around it.
            /// </summary>
            private static void ETALON_HW()
            {
                string nazev = "ETALON_HW";

                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._2, MUX6._7, MUX7._5);  //BIN9-1 pro lepsi uplimneni
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.ix50k, 7);
                wait.ms(1000);
                double A, B, C;
                CtiPrumer(out C, 100, 500);
                // A first average above 50 is recorded as NENI, and the routine returns without
                // touching MEAS_MIN and MEAS_MAX.
                if (C > 50)
                {
                    frm.Uloz_do_table(nazev, "NENI", 2);
                    OdpojSignal();
                    return;
                }

                // Second switch setting for the device reading; the coil start and the scaling
                // match MEAS_MIN.
                MUXNastav(MUX0._4, MUX1._6, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav(5, 5, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.StartKontinMer, true, 3);
                Modbus.CtiRegModbusVeris(usbC0, out A, AdrModul, regMSP.prac_rozsah_min, 2);
                Modbus.CtiRegModbusVeris(usbC0, out B, AdrModul, regMSP.prac_rozsah_max, 2);
                long val;
                Modbus.CtiRegModbus(usbC0, out val, AdrModul, regMSP.tlak, 1, 2);
                C = ((double)val / (double)65535) * (B - A) + A;
                frm.Uloz_do_table(nazev, C.ToString(), 2);

                OdpojSignal();

                // float.Parse reads the value Hodnota returns for ETALON_HW and throws if it is
                // empty or not numeric. Example: C 1.20 and 0.05 give MEAS_MIN 1.15 and MEAS_MAX
                // 1.25.
                float etalon = float.Parse(Hodnota(nazev));
                ZapisHodnotu("MEAS_MIN", C - etalon, 2);
                ZapisHodnotu("MEAS_MAX", C + etalon, 2);
            }
            private static void MEAS()
            {
                string nazev = "MEAS";

                NastavKomunikaci();
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.StartKontinMer, true, 3);

                string id_merr;
                double A, B;
                Modbus.CtiRegModbusVeris(usbC0, out A, AdrModul, regMSP.prac_rozsah_min, 2);
                Modbus.CtiRegModbusVeris(usbC0, out B, AdrModul, regMSP.prac_rozsah_max, 2);
                long val;
                Modbus.CtiRegModbus(usbC0, out val, AdrModul, regMSP.tlak, 1, 2);
                // Same scaling as MEAS_MIN. The value stored as MEAS is taken before the ETALON_HW
                // correction below.
                double C = ((double)val / (double)65535) * (B - A) + A;
                frm.Uloz_do_table(nazev, C.ToString(), 2);

                // The error entry name includes the measured RD_MRANGE_MIN value, so "0" gives
                // MERR_0_MIN and MERR_0_MAX. If Hodnota has nothing for that name, the plain
                // MERR_MIN and MERR_MAX are used.
                id_merr = Namereno("RD_MRANGE_MIN") + "_";

                if (Hodnota("MERR_" + id_merr + "MIN") == string.Empty)
                    id_merr = "";

                if (IsExist("ETALON_HW")) C = C - Convert.ToDouble(Namereno("ETALON_HW"));

                frm.Uloz_do_table("MERR_" + id_merr + "MIN", C.ToString(), 2);
                frm.Uloz_do_table("MERR_" + id_merr + "MAX", C.ToString(), 2);
                OdpojSignal();
            }
            private static void OHM_STINENI_MIN()
            {
                string nazev = "OHM_STINENI_MIN";
                // Skipped entirely when checkBoxStineni is unchecked, and then no entry is stored.
                if (!frm.checkBoxStineni.Checked) return;
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._5, MUX7._2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 7, 7);
                BINNastav(0);
                MNastav(MERVST.ix50k, 7);
                ZNastav(0, 0);
                MCtiWait(2000);
                double prumer0, prumer1;
                MCti(out prumer1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 6, 6);
                MCtiWait(2000);
                MCti(out prumer0);
                // The first reading is taken with DMUX 7,7 on the last two positions and the
                // second with 6,6. The stored value is the second minus the first: 1.5e6 − 2e3 =
                // 1.498e6. It is capped at 1e8.
                prumer0 -= prumer1;
                prumer0 = Math.Min(100000000, prumer0);
                frm.Uloz_do_table(nazev, prumer0.ToString(), 2);
                frm.Uloz_do_table("OHM_STINENI_MAX", prumer0.ToString(), 2);
                OdpojSignal();
            }
            private static void OHM_STINENI_V2_MIN()
            {
                string nazev = "OHM_STINENI_MIN";
                if (!frm.checkBoxStineni.Checked) return;
                ZNastav(0, 0.5);
                wait.ms(100);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._0, MUX6._5, MUX7._2);
                DMUXNastav(0, 0, 0, 0, 0, 5, 4, 5);
                BINNastav(4);
                MNastav(MERVST.ix20, 0);
                wait.ms(1000);
                double prumer0, prumer1;
                MCti(out prumer1);
                // The first reading is divided by 470 and then used as the divisor for the second
                // reading.
                prumer1 = prumer1 / 470;
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._2, MUX4._7, MUX5._0, MUX6._7, MUX7._5);
                DMUXNastav(0, 0, 0, 5, 0, 5, 0, 5);
                wait.ms(200);
                MCti(out prumer0);
                // A first value of zero or below yields 1e8 instead of dividing. Otherwise
                // 0.47/470 = 0.001, and a second reading of 2.0 gives 2000. Only the upper cap of
                // 1e8 is applied; the result is not clamped from below.
                if (prumer1 > 0) prumer0 = prumer0 / prumer1; else prumer0 = 100000000;
                prumer0 = Math.Min(100000000, prumer0);
                frm.Uloz_do_table(nazev, prumer0.ToString(), 2);
                frm.Uloz_do_table("OHM_STINENI_MAX", prumer0.ToString(), 2);
                OdpojSignal();
            }

            private static void BAR_ACTUAL()
            {
                string nazev = "BAR_ACTUAL";
                // Does nothing when the form has no textBox_BAR_ACTUAL.
                if (frm.FindControlTextBox("textBox_BAR_ACTUAL") != null)
                {
                    frm.Uloz_do_table(nazev, frm.FindControlTextBox("textBox_BAR_ACTUAL").Text.Replace(".", ","));
                    double bar_actual = Convert.ToDouble(Namereno(nazev));
                    // The accepted range is 80 to 110 inclusive. A value of 79.9 throws after it
                    // has already been stored.
                    if (bar_actual < 80 || bar_actual > 110)
                        throw new System.Exception("Špatná hodnota barometrického tlaku");
                }

            }
            /// <summary>
            /// Chooses the switch setting in ETALON_SN; only "PPZ393" takes the first branch.
            /// </summary>
            static string PPZ = "PPZ349";
            private static void ETALON_SN()
            {
                string nazev = "ETALON_SN";

                // prvnihodnota
                if (PPZ == "PPZ393")
                {
                    MUXNastav(MUX0._4, MUX1._6, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);  // BIN7 pro detekci hydroztatickeho tlaku na PB51 
                    DMUXNastav(6, 6, 0, 0, 0, 0, 0, 0);
                    wait.ms(100);
                }
                else
                {
                    MUXNastav(MUX0._4, MUX1._6, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);  // BIN8 pro detekci hydroztatickeho tlaku na PB51 (z 20PH 00063 nekresleno) PC2 1 do BINEN7 (NEzapojen!)
                    DMUXNastav(5, 5, 0, 0, 0, 0, 0, 0);
                    wait.ms(100);
                }
                long val0 = 0;
                // Reads register address 2, the same address as regMSP.vyr_c, and stores the raw
                // value as ETALON_SN.
                MODBUS.Modbus.CtiRegModbus(usbC0, out val0, (byte)AdrModul, (ushort)2, (ushort)2, 2);
                frm.Uloz_do_table(nazev, val0.ToString());
                // StartOdmer is used here instead of StartKontinMer, with a 200 ms pause before
                // the scaled reading.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.StartOdmer, true, 3);
                wait.ms(200);
                double A, B, C, D;
                Modbus.CtiRegModbusVeris(usbC0, out A, AdrModul, regMSP.prac_rozsah_min, 2);
                Modbus.CtiRegModbusVeris(usbC0, out B, AdrModul, regMSP.prac_rozsah_max, 2);
                long val;
                Modbus.CtiRegModbus(usbC0, out val, AdrModul, regMSP.tlak, 1, 2);
                C = ((double)val / (double)65535) * (B - A) + A;
                frm.Uloz_do_table("ETALON_MEAS", C.ToString(), 2);  //Barometricky snimac !!!!!!!!!!!

                nazev = "ETALON_MERR_MIN";
                // The error is the scaled reading minus BAR_ACTUAL, so BAR_ACTUAL must have been
                // stored earlier. The same value fills ETALON_MERR_MIN and ETALON_MERR_MAX.
                double prumer0 = C - Convert.ToDouble(Namereno("BAR_ACTUAL"));
                frm.Uloz_do_table(nazev, prumer0.ToString(), 2);
                nazev = "ETALON_MERR_MAX";
                frm.Uloz_do_table(nazev, prumer0.ToString(), 2);

                nazev = "ETALON_TRIM";
                // dostaveni is on the same 0..65535 scale and is converted to range units like the
                // tlak reading.
                Modbus.CtiRegModbusVeris(usbC0, out D, AdrModul, regMSP.dostaveni, 2);
                D = (D / (double)65535) * (B - A) + A;

                // Trimming happens only when checkBox_ETALON_TRIM exists and is checked, and Stav
                // is false for either error entry. The ?. keeps a missing checkbox from throwing.
                if (frm.FindControlCheckBox("checkBox_ETALON_TRIM")?.Checked == true && (!Stav("ETALON_MERR_MIN") || !Stav("ETALON_MERR_MAX")))
                {
                    // The error is subtracted in range units and the result is converted back to
                    // raw. Example: A 0, B 100 and raw 32768 give D ≈ 50.0. An error of 0.5 makes
                    // D 49.5, and C = 49.5 × 655.35 ≈ 32440.8.
                    D -= prumer0;
                    C = (D - A) * ((double)65535 / (B - A));
                    // The raw value is written to the Servisni section, followed by the
                    // WriteEEPROM coil and a 500 ms pause.
                    Modbus.ZapisRegModbusVeris(usbC0, C, regMSP.heslo, AdrModul, (ushort)regMSP.dostaveni, SECTION.Servisni, 4);
                    Modbus.FSCoilModbus(usbC0, (byte)AdrModul, CA.WriteEEPROM, true, 1);
                    wait.ms(500);
                    frm.Uloz_do_table(nazev, prumer0.ToString(), 2);
                    // Clearing the checkbox means a later run trims again only after the operator
                    // checks it anew.
                    frm.FindControlCheckBox("checkBox_ETALON_TRIM").Checked = false;
                }
                else
                {
                    frm.Uloz_do_table(nazev, "NEDOSTAVENO");
                }
                // ETALON_TRIM_ALL holds D in range units, after the correction if one was applied.
                frm.Uloz_do_table("ETALON_TRIM_ALL", D.ToString(), 2);
                OdpojSignal();
            }

            private static void IZOL_STINENI_MIN()
            {
                string nazev = "IZOL_STINENI_MIN";
                MUXNastav(MUX0._0, MUX1._0, MUX2._0, MUX3._7, MUX4._7, MUX5._7, MUX6._5, MUX7._2);
                DMUXNastav(7, 7, 0, 0, 0, 0, 5, 5);
                BINNastav(9);
                MNastav(MERVST.ix20, 0);
                ZNastav(0, 3);
                wait.ms(1000);
                double I1;
                MCti(out I1);
                // The reading is capped at 3, so delta_U = 3 − I1 is never negative.
                I1 = Math.Min(3, I1);
                double uinA = I1 / 1e6;
                double delta_U = 3.0 - I1;
                delta_U = Math.Max(0, delta_U);
                double odpor;
                // The resistance is delta_U over I1/1e6, and a reading of zero or below gives
                // 300e6. Example: I1 0.5 gives 2.5 / 5e-7 = 5e6, while I1 0.001 gives about 3e9,
                // which is capped to 300e6.
                if (uinA > 0)
                    odpor = delta_U / uinA;
                else
                    odpor = 300e6;
                odpor = Math.Min(300e6, odpor);
                frm.Uloz_do_table(nazev, odpor.ToString(), 2);
                OdpojSignal();
            }

            private static void IZOL_POUZDRO_MIN()
            {
                string nazev = "IZOL_POUZDRO_MIN";
                // Same switch settings and formula as IZOL_STINENI_MIN, but it runs only when
                // checkBoxStineni is checked and stores its result under IZOL_POUZDRO_MIN.
                if (!frm.checkBoxStineni.Checked) return;
                MUXNastav(MUX0._0, MUX1._0, MUX2._0, MUX3._7, MUX4._7, MUX5._7, MUX6._5, MUX7._2);
                DMUXNastav(7, 7, 0, 0, 0, 0, 5, 5);
                BINNastav(9);
                MNastav(MERVST.ix20, 0);
                ZNastav(0, 3);
                wait.ms(1000);
                double I1;
                MCti(out I1);
                I1 = Math.Min(3, I1);
                double uinA = I1 / 1e6;
                double delta_U = 3.0 - I1;
                delta_U = Math.Max(0, delta_U);
                double odpor;
                if (uinA > 0)
                    odpor = delta_U / uinA;
                else
                    odpor = 300e6;
                odpor = Math.Min(300e6, odpor);
                frm.Uloz_do_table(nazev, odpor.ToString(), 2);
                OdpojSignal();
            }

            #region Pomocne funkce
            /// <summary>
            /// Collects bytes for one multi-register write. CtiBufferDoSeznamu appends data and
            /// records the last address and size, and ZapisBuffer sends everything from
            /// pocatecniAdresaRegistru in one call.
            /// </summary>
            [StructLayout(LayoutKind.Auto)]
            internal struct ci
            {
                public int predchoziAdresaRegistru;
                public int predchoziPocetBytu;
                /// <summary>
                /// Must hold a list before CtiBufferDoSeznamu is called; a default ci has null
                /// here, and AddRange would throw.
                /// </summary>
                public List<byte> buffer;
                /// <summary>
                /// Set by the caller; neither helper changes it.
                /// </summary>
                public int pocatecniAdresaRegistru;
            }
            /// <summary>
            /// b is passed by ref, so the updated fields and the grown list stay in the caller's
            /// struct.
            /// </summary>
            internal static void CtiBufferDoSeznamu(int aktualniAdresaRegistru, int aktualniVelikost, byte[] data, ref ci b)
            {
                b.predchoziAdresaRegistru = aktualniAdresaRegistru;
                b.predchoziPocetBytu = aktualniVelikost;

                b.buffer.AddRange(data);
            }
            internal static void ZapisBuffer(ref ci b)
            {
                // Nothing is written for an empty buffer or for a start address of 0 or below.
                if ((b.buffer.Count > 0) && (b.pocatecniAdresaRegistru > 0))
                {
                    byte[] nd = b.buffer.ToArray();
                    // The register count is half the byte count: 6 bytes give 3 registers, and an
                    // odd trailing byte is not counted.
                    MODBUS.Modbus.ZapisRegModbus(usbC0, nd, regMSP.heslo, AdrModul, (System.UInt16)b.pocatecniAdresaRegistru, (System.Byte)(nd.Length / 2), SECTION.Tovarni, 4);
                    // A new list replaces the sent one so the next block can be collected.
                    // pocatecniAdresaRegistru is left as it was.
                    b.buffer = new List<byte>();
                }
            }
            /// <summary>
            /// Register addresses on the device. The range values step by two addresses: 0x07,
            /// 0x09, 0x0B and 0x0D.
            /// </summary>
            private struct regMSP
            {
                public const byte ver_hw = 0;
                public const byte ver_sw = 0x01;
                public const byte vyr_c = 0x02;
                public const byte typ_snimace = 0x04;
                public const byte jednotky = 0x06;
                public const byte prac_rozsah_min = 0x07;
                public const byte prac_rozsah_max = 0x09;
                public const byte mer_rozsah_min = 0x0B;
                public const byte mer_rozsah_max = 0x0D;
                public const byte calib = 0x0F;
                public const byte status = 0x52;
                public const byte heslo = 0x42;
                public const byte tlak = 0x51;
                public const byte UP = 0x47;
                public const byte UT = 0x49;
                public const byte dostaveni = 0x36;
            }
            #endregion Pomocne funkce

        }

        /// <summary>
        /// testovani EDT124
        /// </summary>
        public static partial class d_prevodniku_EDT124
        {
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // With TESTUJ visible, only rows marked 1 are run; otherwise the empty filter
                    // selects every row.
                    DataRow[] selection = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still runs the finally block and its Tester_Close.
                    if ((selection == null) || (selection.Length == 0)) return;

                    Testy.Tester_Open("PPZ369", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);

                    // A serial number that is not a valid uint stops the run before any parameter;
                    // the parsed value is kept in vyrC.
                    if (!uint.TryParse(frm.txtVyrC.Text, out vyrC)) throw new Exception("VYR_C mimo rozsah!");
                    for (int i = 0; i < selection.Length; i++)
                    {
                        string param = selection[i]["PARAMETR"].ToString();

                        // Rows with no name, or whose parameter already has a measured value, are
                        // skipped.
                        if (string.IsNullOrEmpty(param) || !string.IsNullOrEmpty(Testy.Namereno(param))) continue;

                        frm.Blikej_gridem(param);

                        // Several names map to one routine; TS_ID, for example, stores values
                        // under all five of its names. Names not listed are passed over without
                        // action.
                        switch (param)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": { Testy.Tester_identif(); break; }

                            case "VER_DPS": { VER_DPS(); break; }

                            case "TS_ID":
                            case "T_MIN":
                            case "T_MAX":
                            case "IKL_MIN":
                            case "IKL_MAX": { TS_ID(); break; }
                            

                            case "INI_PARAM":
                            case "INI_PARAM_CHCK": { INI_PARAM(); break; }
                            case "EEPROM_CHCK": { EEPROM_CHCK(); break; }
                            case "SIGN_CHECK": { SIGN_CHECK(); break; } 
                            case "IZOL_STINENI_MIN": { IZOL_STINENI_MIN(); break; }
                        }
                    }
                }

                finally
                {
                    Testy.Tester_Close();
                }
            }

            static uint vyrC;
            /// <summary>
            /// Returns the tester to rest: BIN 0, ZNastav to zero, all MUX at _7 except MUX6 at _2,
            /// no DIN, and a monitor message.
            /// </summary>
            private static void OdpojSignal()
            {
                Testy.BINNastav(0);  //Logika
                ZNastav(0, 0);  // nulovani PB51
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);   //PA10 (IN3) - 0 pro aktivaci prepinani BIN a DIN na nestisknut
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);     //Zadne DIN
                MonitorPrint("\r\n=============================" + "\r\n" + "Napájení vypnuto");
                wait.ms(200);   //delay for relays switching
            }
            /// <summary>
            /// The last ID read by TS_ID, kept after the routine returns.
            /// </summary>
            static ulong TempSensorID;
            private static void TS_ID()
            {
                string nazev = "TS_ID";
                double temp = 0.0;
                int _bytesCount = 8;
                byte[] ans = new byte[_bytesCount];
                byte[] read = new byte[_bytesCount];
                MUXNastav(MUX0._7, MUX1._7, MUX2._6, MUX3._6, MUX4._7, MUX5._7, MUX6._6, MUX7._7);  //spusteni el. siti, clen D2 me resetuje! Proto napajime do vstupu sondy pres BIN2 a OUT5v;                                                           //split pcb 93, to shift data pin connector from D19 to D20, split mod to indicate connection (SPLITPcb94)
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);   //+2-zapnuti el.sit, BIN2-napojeni sondy pres clen F1,D2,BIN1-povoleni sberu, DIN3-6 - sber z AD, clen D19 - RESET MSP
                                                      // MCTI vstup MIN100 -
                BINNastav(1);    //Povoleni sberu
                MNastav(MERVST.ix50M, 0);
                ZNastav(3.6, 0);     //+5V z DAC (PC5) pres clen B4, zastiveni vystupniho napeti IO3.3 v PCB91 B2,
                wait.ms(300);
               
                // This turns power on and off. This only works if voltage supply comes from DAC channel A
                SProvedNova(SFUNKCE.IN_Aspolu, 3, 0, new byte[] { 0x80, 0xFA, 0x0F }, out read);
                // Each exchange writes a command, then reads _bytesCount bytes after sending 0x81.
                SProvedNova(SFUNKCE.IN_Aspolu, 1, (ushort)_bytesCount, new byte[] { 0x81 }, out read);
                if (read.Length.Equals(0)) throw new Exception("Chyba komunikace!");
                // The CRC covers bytes 0, 2, 4 and 6 against byte 7, and those four bytes become
                // the upper half of ans.
                bool CRC1 = CRC(new byte[] { read[0], read[2], read[4], read[6] }, read[7]);
                ans[7] = read[0];
                ans[6] = read[2];
                ans[5] = read[4];
                ans[4] = read[6];

                SProvedNova(SFUNKCE.IN_Aspolu, 3, 0, new byte[] { 0x80, 0xFC, 0xC9 }, out read);
                SProvedNova(SFUNKCE.IN_Aspolu, 1, (ushort)_bytesCount, new byte[] { 0x81 }, out read);
                // The second answer uses bytes 0, 1, 3 and 4, with the CRC in byte 5, and they
                // fill ans[3] down to ans[0].
                bool CRC2 = CRC(new byte[] { read[0], read[1], read[3], read[4] }, read[5]);
                ans[3] = read[0];
                ans[2] = read[1];
                ans[1] = read[3];
                ans[0] = read[4];
                // Both CRC results are checked only after both reads, so one failure discards the
                // whole ID.
                if (!(CRC1 && CRC2)) throw new Exception("Nesouhlasi CRC zprav!"); 
                // On a little-endian platform ans[7], the first byte read, is the most
                // significant. The ID is stored as uppercase hex.
                TempSensorID = BitConverter.ToUInt64(ans, 0);
                frm.Uloz_do_table(nazev, TempSensorID.ToString("X"));
                wait.ms(100);   //wait for power off

                nazev = "T_MIN";    //Temperature
                SProvedNova(SFUNKCE.IN_Aspolu, 2, 0, new byte[] { 0x80, 0xF3 }, out read);
                wait.ms(300);   //Wait to End of measurement
                SProvedNova(SFUNKCE.IN_Aspolu, 1, 3, new byte[] { 0x81 }, out read);
                if (!(CRC(new byte[] { read[0], read[1] }, read[2]))) throw new Exception("Nesouhlasi CRC zprav!");
                // Bytes are swapped so that read[0] is the high byte on a little-endian platform.
                // For example, 0x01 and 0x90 give 0x0190 = 400, which is passed to CalcTemp.
                temp = CalcTemp(BitConverter.ToUInt16(new byte[] { read[1], read[0] }, 0));
                frm.Uloz_do_table(nazev, temp.ToString(), 2);
                frm.Uloz_do_table("T_MAX", temp.ToString(), 2);

                nazev = "IKL_MIN";
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);  //odpojujeme min 100 od sondy z duvodu merici chyby I v klidu pri zopojeni SMSR! 
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);  // DIN v defaultnim stavu
                BINNastav(1);
                MNastav(MERVST.ix50M, 0);
                ZNastav(3.6, 0);     //+5V z DAC (PC5) pres clen B4, zastiveni vystupniho napeti IO3.3 v PCB91 B2,
                MCtiWait(2000);
                // temp is reused to hold the averaged reading stored under IKL_MIN and IKL_MAX.
                CtiPrumer(out temp, 100, 300);
                frm.Uloz_do_table(nazev, temp.ToString(), 2);
                frm.Uloz_do_table("IKL_MAX", temp.ToString(), 2);
            
                OdpojSignal();
            }
        }
    }
}
