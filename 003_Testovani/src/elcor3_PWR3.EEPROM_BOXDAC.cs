/*
 * Runs the PWR3 module checks on the test fixture, each as a fixed sequence. Each sequence routes
 * test points through the MUX and DMUX switches, sets the Z and BIN outputs and selects a meter
 * mode. It then waits, takes readings and stores them in the form's result table under named
 * parameters. The EEPROM methods build the expected module-info record from the serial number in
 * the form and the PCB version, read the same number of bytes over I2C, and store OK or ERR from
 * the comparison. The measuring methods store each reading under both its _MIN and _MAX name, and
 * later steps depend on BIN loads switched on earlier in the same method.
 */
using System;
using System.Windows.Forms;
using Telves.Comms.Core.Enums;
using Tester;
using MERICPRUD = Tester.MERVST;
using System.Data.OleDb;
using KeyManager;

namespace Testovani
{
    static partial class Testy
    {        
        #region pwr3
        public static partial class elcor3_PWR3
        {
            /// <summary>
            /// I2C device address passed to CteniI2C for every EEPROM read in this class; it is a
            /// static field shared by all the EEPROM methods.
            /// </summary>
            static byte EEPROM_I2C_address = 162;
            /// <summary>
            /// Offset inside the EEPROM where the module-info record starts; each read begins here
            /// and covers GetStructSize() bytes.
            /// </summary>
            static byte EEPROM_ADDR_T_MODULE_INFO = 0;
            // BIN outputs of the fixture (BINx_TPy: output BINx switches test point TPy)
            const BINPIN BIN5_TP5_ZKRAT = BINPIN.BIN5, BIN7_TP7_ZATEZ_2 = BINPIN.BIN7, BIN8_TP8_ZATEZ = BINPIN.BIN8,
                BIN9_TP9_NAPAJ = BINPIN.BIN9, BIN10_TP10_NAPAJ = BINPIN.BIN10;

            #region EEPROM
            /// <summary>
            /// Checks the PWR3 module-info record: w holds the expected values, r receives what the
            /// EEPROM returns, and the stored result is OK only when w.IsEqual(r) holds.
            /// </summary>
            static void EEPROM_PWR3_RD()
            {
                string nazev = "EEPROM_PWR3_RD";
                EEPROM.WRITE_M24C01 w = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.TYP_MODULE_INFO_PWR3);
                // r is built with the same module type as w, so its GetStructSize() gives the byte
                // count of the record to read; its field values are replaced by Deserialize.
                EEPROM.WRITE_M24C01 r = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.TYP_MODULE_INFO_PWR3);
                byte[] ba = new byte[r.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.TP15_TP16, MUX3.TP15_TP16, MUX4.XXX, MUX5.XXX, MUX6.TP15_TP16, MUX7.XXX);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(3.3, 3.3);
                // The 1000 ms wait after switching BIN10 on comes before any I2C traffic.
                BINNastav(BIN10_TP10_NAPAJ, true);
                wait.ms(1000);

                // Convert.ToUInt32 throws on text that is not a whole number in 0..4294967295 (for
                // example "-1" or "12a"), which ends the method before the read and before
                // OdpojSignal.
                w.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                w.moduleInfo.PCBver = HeliosVER_DPS();

                // Reads exactly GetStructSize() bytes from offset EEPROM_ADDR_T_MODULE_INFO into
                // ba, which was sized to match.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref ba, r.moduleInfo.GetStructSize(), 4);
                r.moduleInfo.Deserialize(ba);
                // Any field difference yields ERR, including a serial number other than the one
                // typed in txtVyrC or a different PCB version.
                frm.Uloz_do_table(nazev, (w.IsEqual(r) ? "OK" : "ERR"));

                OdpojSignal();//*** POSLEDNI ZASTAVKA PRO ZRUSENI CHYBOVEHO HLASENI
            }//EEPROM_PWR3_RD

            /// <summary>
            /// Same read-and-compare as EEPROM_PWR3_RD but for the PWR3_Z module-info type; here
            /// the Z outputs are set to 0 and 3 and BIN10 is left off.
            /// </summary>
            static void EEPROM_PWR3_Z_RD()
            {
                string nazev = "EEPROM_PWR3_Z_RD";
                EEPROM.WRITE_M24C01 w = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.TYP_MODULE_INFO_PWR3_Z);
                EEPROM.WRITE_M24C01 r = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.TYP_MODULE_INFO_PWR3_Z);
                byte[] ba = new byte[r.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.TP15_TP16, MUX3.TP15_TP16, MUX4.XXX, MUX5.XXX, MUX6.TP15_TP16, MUX7.XXX);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(0, 3);
                wait.ms(1000);

                w.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                w.moduleInfo.PCBver = HeliosVER_DPS();

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref ba, r.moduleInfo.GetStructSize(), 4);
                r.moduleInfo.Deserialize(ba);
                frm.Uloz_do_table(nazev, (w.IsEqual(r) ? "OK" : "ERR"));

                OdpojSignal();//*** POSLEDNI ZASTAVKA PRO ZRUSENI CHYBOVEHO HLASENI
            }//EEPROM_PWR3_Z_RD
            #endregion EEPROM

            /// <summary>
            /// Runs KalibZ0q and then a chain of readings on one setup: voltages at several test
            /// points, currents with the loads on BIN8, BIN7 and BIN5, and a scaled reading stored
            /// as R4_R5.
            /// </summary>
            static void KALIBZ0P_3V0_II()
            {
                string nazev = "KALIBZ0P_3V0_II";
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.KALIBRACE2, MUX7.TP3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                ZNastav(3, 0);
                wait.ms(100);
                // BIN10 is switched on only after the Z outputs have had 100 ms, and the meter is
                // put in its off mode before the 1000 ms wait.
                BINNastav(BIN10_TP10_NAPAJ, true);
                MNastav(MERICPRUD.vyp, 0);
                wait.ms(1000);

                double A;
                A = KalibZ0q(3, 0.2);
                // Sets Z back to 3 and 0 after KalibZ0q, so the readings below start from the same
                // Z setting whatever the calibration left.
                ZNastav(3, 0);
                frm.Uloz_do_table(nazev, A.ToString(), 2);

                nazev = "U_TP9_MIN";
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.TP9, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.KALIBRACE2, MUX7.XXX);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MNastav(MERICPRUD.vyp, 0);
                wait.ms(100);

                MCti(out A);
                // The single reading is stored as both the minimum and the maximum row, so both
                // limits are checked against one value; every later step follows the same pattern.
                frm.Uloz_do_table(nazev, A.ToString(), 2); //!!! min max navaznost     
                frm.Uloz_do_table("U_TP9_MAX", A.ToString(), 2); //!!! min max navaznost

                nazev = "U_TP11_MIN";
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.TP11, MUX6.KALIBRACE2, MUX7.XXX);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                MNastav(MERICPRUD.vyp, 0);
                wait.ms(100);

                MCti(out A);
                frm.Uloz_do_table(nazev, A.ToString(), 2); //!!! min max navaznost               
                frm.Uloz_do_table("U_TP11_MAX", A.ToString(), 2); //!!! min max navaznost

                nazev = "U_TP13_MIN";
                MUXNastav(MUX0.XXX, MUX1.TP13, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.KALIBRACE2, MUX7.XXX);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MNastav(MERICPRUD.vyp, 0);
                wait.ms(100);

                MCti(out A);
                frm.Uloz_do_table(nazev, A.ToString(), 2); //!!! min max navaznost             
                frm.Uloz_do_table("U_TP13_MAX", A.ToString(), 2); //!!! min max navaznost

                nazev = "U_TP12_ZATEZ_MIN";
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.KALIBRACE2, MUX7.TP3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                // BIN8 stays on through the U_TP12_ZATEZ, I_ZATEZ, R4_R5 and U_Q2 readings and is
                // switched off only after U_Q2, so all four are taken with that load connected.
                BINNastav(BIN8_TP8_ZATEZ, true);
                MNastav(MERICPRUD.vyp, 0);
                wait.ms(100);

                MCti(out A);
                frm.Uloz_do_table(nazev, A.ToString(), 2); //!!! min max navaznost
                frm.Uloz_do_table("U_TP12_ZATEZ_MAX", A.ToString(), 2); //!!! min max navaznost

                nazev = "I_ZATEZ_MIN";
                // Only the meter mode changes here; the MUX and DMUX routing from the previous
                // step is kept.
                MNastav(MERICPRUD.I_ZATEZ_prud_I, 0);
                wait.ms(100);

                MCti(out A);
                frm.Uloz_do_table(nazev, A.ToString(), 2); //!!! min max navaznost
                frm.Uloz_do_table("I_ZATEZ_MAX", A.ToString(), 2); //!!! min max navaznost

                nazev = "R4_R5_MIN";
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.TP5, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.XXX, MUX7.TP2);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 3);
                MNastav(MERICPRUD.I_VSTUP_prud_U_VST, 0);
                wait.ms(100);

                MCti(out A);
                // The reading is divided by the fixed 0.094 before storing; for example a reading
                // of 0.047 is stored as 0.5.
                A /= 0.094;
                frm.Uloz_do_table(nazev, A.ToString(), 2); //!!! min max navaznost
                frm.Uloz_do_table("R4_R5_MAX", A.ToString(), 2); //!!! min max navaznost

                nazev = "U_Q2_MIN";
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.TP2, MUX6.XXX, MUX7.TP1);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 3);
                MNastav(MERICPRUD.I_VSTUP_prud_U_VST, 0);
                wait.ms(100);

                MCti(out A);
                frm.Uloz_do_table(nazev, A.ToString(), 2); //!!! min max navaznost
                frm.Uloz_do_table("U_Q2_MAX", A.ToString(), 2); //!!! min max navaznost
                BINNastav(BIN8_TP8_ZATEZ, false);
                wait.ms(100);

                nazev = "I_ZATEZ_2_MIN";
                // BIN7 gets a 1000 ms wait rather than 100 ms before the current is read, and it
                // is switched off before the next load. As a result only one of BIN8, BIN7 and
                // BIN5 is on at a time.
                BINNastav(BIN7_TP7_ZATEZ_2, true);
                MNastav(MERICPRUD.I_ZATEZ_prud_I, 0);
                wait.ms(1000);

                MCti(out A);
                frm.Uloz_do_table(nazev, A.ToString(), 2); //!!! min max navaznost
                frm.Uloz_do_table("I_ZATEZ_2_MAX", A.ToString(), 2); //!!! min max navaznost
                BINNastav(BIN7_TP7_ZATEZ_2, false);
                wait.ms(100);

                nazev = "I_ZKRAT_MIN";
                // BIN5 is handled the same way as BIN7: on, 1000 ms, read, then off again before
                // OdpojSignal.
                BINNastav(BIN5_TP5_ZKRAT, true);
                MNastav(MERICPRUD.I_ZATEZ_prud_I, 0);
                wait.ms(1000);

                MCti(out A);
                frm.Uloz_do_table(nazev, A.ToString(), 2); //!!! min max navaznost
                frm.Uloz_do_table("I_ZKRAT_MAX", A.ToString(), 2); //!!! min max navaznost
                BINNastav(BIN5_TP5_ZKRAT, false);
                wait.ms(100);

                OdpojSignal();
            }

            #region PWR3_BOXDAC
            /// <summary>
            /// Measures the input current with BIN6 and BIN5 on and keeps it in I_VST, then divides
            /// two further readings by it and stores them as R_F1 and R_R1.
            /// </summary>
            static void I_VSTUP_MIN()
            {
                string nazev = "I_VSTUP_MIN";
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.XXX, MUX7.XXX);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3, 0);
                wait.ms(100);
                // BIN6 is switched 10 ms before BIN5, and no reading is taken until the 1000 ms
                // wait after BIN5.
                BINNastav(Tester.BINPIN.BIN6, true); // EDT_inic na 1
                wait.ms(10);
                BINNastav(Tester.BINPIN.BIN5, true); // Test_pristroje na 1
                wait.ms(1000); // cekani na spusteni testr programu v Helisovi
                MNastav(MERICPRUD.I_ZATEZ_prud_I, 0);
                wait.ms(100);

                double x;
                MCti(out x);
                // I_VST keeps the first reading because x is reused for the later readings.
                double I_VST = x;
                frm.Uloz_do_table(nazev, x.ToString(), 2);
                frm.Uloz_do_table("I_VSTUP_MAX", x.ToString(), 2);

                nazev = "R_F1_MIN";
                MUXNastav(MUX0.TP1, MUX1.XXX, MUX2.TP5, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.XXX, MUX7.XXX);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERICPRUD.I_VSTUP_prud_U_VST, 0);
                wait.ms(100);

                MCti(out x);
                // Divides by the current measured above, e.g. 0.05 / 0.1 gives 0.5; if I_VST is 0
                // the double division gives infinity or NaN instead of throwing, and that text is
                // stored.
                x /= I_VST;
                frm.Uloz_do_table(nazev, x.ToString(), 2);
                frm.Uloz_do_table("R_F1_MAX", x.ToString(), 2);

                nazev = "R_R1_MIN";
                MUXNastav(MUX0.TP3, MUX1.XXX, MUX2.TP2, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.XXX, MUX7.XXX);
                DMUXNastav(7, 0, 7, 0, 0, 0, 0, 0);
                // Unlike the R_F1 step, this reading is taken with the meter in its off mode; it
                // is still divided by I_VST.
                MNastav(MERICPRUD.vyp, 0);
                wait.ms(100);

                MCti(out x);
                x /= I_VST;
                frm.Uloz_do_table(nazev, x.ToString(), 2);
                frm.Uloz_do_table("R_R1_MAX", x.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Reads three voltages with BIN6 on, then switches on BIN9 and BIN8 and repeats two of
            /// them, storing each under its MIN and MAX name.
            /// </summary>
            static void PWR3_U_TP6_MIN()
            {
                string nazev = "PWR3_U_TP6_MIN";
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.KALIBRACE2, MUX7.TP3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                BINNastav(Tester.BINPIN.BIN6, true); // EDT_inic na 1
                MNastav(MERICPRUD.vyp, 0);
                wait.ms(1000);

                double t;
                MCti(out t);
                frm.Uloz_do_table(nazev, t.ToString(), 2);
                frm.Uloz_do_table("PWR3_U_TP6_MAX", t.ToString(), 2);

                nazev = "PWR3_U_TP12_MIN";
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.KALIBRACE2, MUX7.TP3);
                // Same MUX routing as the previous step; only DMUX7 changes from 2 to 4.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                MNastav(MERICPRUD.vyp, 0);
                wait.ms(100);

                MCti(out t);
                frm.Uloz_do_table(nazev, t.ToString(), 2);
                frm.Uloz_do_table("PWR3_U_TP12_MAX", t.ToString(), 2);

                nazev = "PWR3_U_TP13_MIN";
                MUXNastav(MUX0.XXX, MUX1.TP13, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.KALIBRACE2, MUX7.XXX);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MNastav(MERICPRUD.vyp, 0);
                wait.ms(100);

                MCti(out t);
                frm.Uloz_do_table(nazev, t.ToString(), 2);
                frm.Uloz_do_table("PWR3_U_TP13_MAX", t.ToString(), 2);

                nazev = "PWR3_ZAT_U_TP6_MIN";
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.KALIBRACE2, MUX7.TP3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                // BIN9 and BIN8 are switched on here and stay on for both ZAT readings; the 1000
                // ms wait comes before the first loaded reading.
                BINNastav(BIN9_TP9_NAPAJ, true);
                BINNastav(BIN8_TP8_ZATEZ, true);
                MNastav(MERICPRUD.vyp, 0);
                wait.ms(1000);

                MCti(out t);
                frm.Uloz_do_table(nazev, t.ToString(), 2);
                frm.Uloz_do_table("PWR3_ZAT_U_TP6_MAX", t.ToString(), 2);

                nazev = "PWR3_ZAT_U_TP12_MIN";
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.XXX, MUX3.XXX, MUX4.XXX, MUX5.XXX, MUX6.KALIBRACE2, MUX7.TP3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                MNastav(MERICPRUD.vyp, 0);
                wait.ms(100);

                MCti(out t);
                frm.Uloz_do_table(nazev, t.ToString(), 2);
                frm.Uloz_do_table("PWR3_ZAT_U_TP12_MAX", t.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Same read-and-compare as EEPROM_PWR3_RD for the PWR3 module-info type, but with Z at
            /// 0 and 3 and BIN10 left off.
            /// </summary>
            static void PWR3_EEPROM_RD()
            {
                string nazev = "PWR3_EEPROM_RD";

                EEPROM.WRITE_M24C01 w = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.TYP_MODULE_INFO_PWR3);
                EEPROM.WRITE_M24C01 r = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.TYP_MODULE_INFO_PWR3);
                // ba is sized from r's record so that CteniI2C below fills it with exactly one
                // record.
                byte[] ba = new byte[r.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.XXX, MUX1.XXX, MUX2.TP15_TP16, MUX3.TP15_TP16, MUX4.XXX, MUX5.XXX, MUX6.TP15_TP16, MUX7.XXX);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(0, 3);
                wait.ms(1000);

                w.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                w.moduleInfo.PCBver = HeliosVER_DPS();

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref ba, r.moduleInfo.GetStructSize(), 4);
                r.moduleInfo.Deserialize(ba);
                frm.Uloz_do_table(nazev, (w.IsEqual(r) ? "OK" : "ERR"));

                OdpojSignal();
            }
            #endregion PWR3_BOXDAC
        }
        #endregion pwr3
    }
}
