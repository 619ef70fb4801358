/*
 * Runs a series of measurement steps on an ELCOR3 battery EVC2 board. Each step configures routing
 * through MUXNastav, DMUXNastav, BINNastav and ZNastav, waits, takes a reading, and records it in
 * frm's table, usually under a paired _MIN and _MAX name that both get the same value. The EEPROM
 * steps serialize a WRITE_M24C01 image, with its serial number taken from frm.txtVyrC, and write
 * its four blocks over I2C. The _TEST steps read those blocks back and compare them against a
 * freshly built image. Every step that returns normally ends with OdpojSignal; a second nested
 * class holds only constants and flags.
 */
using System;
using System.Windows.Forms;
using FTD2XX_NET;
using Telves.Comms.Core.Enums;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_baterie_EVC2
        {
            /// <summary>
            /// Both writing steps write verDPS into moduleInfo.PCBver, and both read-back steps
            /// expect it there. It starts at 0 and is static, so any value set on it before those
            /// steps changes what is written and what is compared.
            /// </summary>
            static byte verDPS = 0;

            /// <summary>
            /// The write and read steps share this I2C address and these block offsets, so each
            /// block is read back from the offset it was written to. Consecutive offsets are 0x38,
            /// 0x10 and 0x08 bytes apart, so a serialized block longer than its gap would overlap
            /// the next block.
            /// </summary>
            static byte EEPROM_I2C_address = 0xA0;
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;
            static byte EEPROM_ADDR_T_BATT = 0x38;
            static byte EEPROM_ADDR_T_BATT_DURATION = 0x48;
            static byte EEPROM_ADDR_T_BATT_CONST = 0x50;





            /// <summary>
            /// Takes two readings and stores each under both its _MIN and _MAX names. The first
            /// uses CekejNaInterval, which is given the step name; the second is averaged through
            /// CtiPrumer.
            /// </summary>
            private static void IKL_MIN()
            {
                String nazev = "IKL_MIN";
                double l_r = 0;
                MUXNastav(MUX0.V, MUX1.ZADNY, MUX2.ZADNY, MUX3.ZADNY, MUX4.ZADNY, MUX5.ZADNY, MUX6.GND, MUX7.ZADNY);
                DMUXNastav();
                BINNastav(1);
                MNastav(MERVST.I_CC, 0);
                ZNastav(3.6, 3.6);
                wait.ms(1000);
                CekejNaInterval(nazev, out l_r, 1, 100, 3000);
                frm.Uloz_do_table(nazev, l_r.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", l_r.ToString(), 3);

                nazev = "U_BAT_MIN";
                // For the second reading only the DMUX routing and the measurement mode change; no
                // new MUXNastav, BINNastav or ZNastav call is made.
                DMUXNastav(0, 0, 6, 4, 0, 0, 3, 0);
                MNastav(MERVST.U_CC, 0);
                wait.ms(100);
                CtiPrumer(out l_r, 100, 500);
                frm.Uloz_do_table(nazev, l_r.ToString(), 3);
                frm.Uloz_do_table("U_BAT_MAX", l_r.ToString(), 3);


                OdpojSignal();
            }

            /// <summary>
            /// Builds the default image for ELCOR3_BAT_EVC2 and overrides only serialNo and PCBver.
            /// It then writes the four blocks in order, serializing each into nactena just before
            /// its write. The table gets "OK" once the calls return; this step does no read-back.
            /// </summary>
            private static void EEPROM()
            {
                String nazev = "EEPROM";
                EEPROM.WRITE_M24C01 write_M24C01 = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ELCOR3_BAT_EVC2);
                byte[] nactena = new byte[write_M24C01.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.ZADNY, MUX1.ZADNY, MUX2.U, MUX3.U, MUX4.ZADNY, MUX5.ZADNY, MUX6.U, MUX7.ZADNY);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(3.3, 3.3);
                BINNastav((ushort)BINPIN.BIN5);
                BINNastav(BINPIN.CV_VZG, true);
                wait.ms(1000);
                // Convert.ToUInt32 throws FormatException for non-numeric text and
                // OverflowException above 4294967295. A bad serial number therefore ends the step
                // before anything is written and before OdpojSignal.
                write_M24C01.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                write_M24C01.moduleInfo.PCBver = verDPS;
                nactena = write_M24C01.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, nactena, 4);
                nactena = write_M24C01.battery.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, nactena, 4);
                nactena = write_M24C01.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, nactena, 4);
                nactena = write_M24C01.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, nactena, 4);
                frm.Uloz_do_table(nazev, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// Writes the same image as EEPROM, with identical I2C calls. The differences are
            /// ZNastav(0, 3.3) instead of (3.3, 3.3) and no CV_VZG pin being set.
            /// </summary>
            private static void BAT_EEPROM()
            {
                String nazev = "BAT_EEPROM";
                EEPROM.WRITE_M24C01 write_M24C01 = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ELCOR3_BAT_EVC2);
                byte[] nactena = new byte[write_M24C01.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.ZADNY, MUX1.ZADNY, MUX2.U, MUX3.U, MUX4.ZADNY, MUX5.ZADNY, MUX6.U, MUX7.ZADNY);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                BINNastav((ushort)BINPIN.BIN5);
                ZNastav(0, 3.3);
                wait.ms(1000);
                write_M24C01.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                write_M24C01.moduleInfo.PCBver = verDPS;
                nactena = write_M24C01.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, nactena, 4);
                nactena = write_M24C01.battery.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, nactena, 4);
                nactena = write_M24C01.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, nactena, 4);
                nactena = write_M24C01.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, nactena, 4);
                frm.Uloz_do_table(nazev, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// oczekiwane is built the same way the write steps build their image, serial number
            /// and PCBver included, while odczytywane is filled block by block from the EEPROM.
            /// IsEqual between the two decides OK or ERR.
            /// </summary>
            private static void EEPROM_TEST()
            {
                String nazev = "EEPROM_TEST";
                EEPROM.WRITE_M24C01 oczekiwane = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ELCOR3_BAT_EVC2);
                EEPROM.WRITE_M24C01 odczytywane = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ELCOR3_BAT_EVC2);
                byte[] nactena = new byte[odczytywane.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.ZADNY, MUX1.ZADNY, MUX2.U, MUX3.U, MUX4.ZADNY, MUX5.ZADNY, MUX6.U, MUX7.ZADNY);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(3.3, 3.3);
                BINNastav((ushort)BINPIN.BIN5);
                BINNastav(BINPIN.CV_VZG, true);
                wait.ms(1000);
                // NecteniI2C is checked before any read. A false result records ERR and throws, so
                // the reads and OdpojSignal are skipped.
                if (NecteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO) == false)
                {
                    frm.Uloz_do_table(nazev, "ERR");
                    throw new Exception("EEPROM odpovída na více adres");
                }

                oczekiwane.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                oczekiwane.moduleInfo.PCBver = verDPS;
                // CteniI2C takes nactena by ref along with the size of the block being read, so
                // the buffer can come back sized for that block. Because the same variable is
                // reused for all four reads, each block is deserialized before the next read
                // replaces it.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref nactena, odczytywane.moduleInfo.GetStructSize() , 4);
                odczytywane.moduleInfo.Deserialize(nactena);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref nactena, odczytywane.battery.GetStructSize(), 4);
                odczytywane.battery.Deserialize(nactena);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref nactena, odczytywane.batteryDuration.GetStructSize(), 4);
                odczytywane.batteryDuration.Deserialize(nactena);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref nactena, odczytywane.batteryConst.GetStructSize(), 4);
                odczytywane.batteryConst.Deserialize(nactena);
                // Only serialNo and PCBver are set on oczekiwane; its other blocks keep their
                // constructor values, which are also what the write steps serialize.
                frm.Uloz_do_table(nazev, oczekiwane.IsEqual(odczytywane) ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Performs the same read-back and comparison as EEPROM_TEST, but with the BAT_EEPROM
            /// supply settings and without the NecteniI2C check beforehand.
            /// </summary>
            private static void BAT_EEPROM_TEST()
            {
                String nazev = "BAT_EEPROM_TEST";
                EEPROM.WRITE_M24C01 oczekiwane = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ELCOR3_BAT_EVC2);
                EEPROM.WRITE_M24C01 odczytywane = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ELCOR3_BAT_EVC2);
                byte[] nactena = new byte[odczytywane.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.ZADNY, MUX1.ZADNY, MUX2.U, MUX3.U, MUX4.ZADNY, MUX5.ZADNY, MUX6.U, MUX7.ZADNY);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                BINNastav((ushort)BINPIN.BIN5);
                ZNastav(0, 3.3);
                wait.ms(1000);
                oczekiwane.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                oczekiwane.moduleInfo.PCBver = verDPS;
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref nactena, odczytywane.moduleInfo.GetStructSize(), 4);
                odczytywane.moduleInfo.Deserialize(nactena);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref nactena, odczytywane.battery.GetStructSize(), 4);
                odczytywane.battery.Deserialize(nactena);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref nactena, odczytywane.batteryDuration.GetStructSize(), 4);
                odczytywane.batteryDuration.Deserialize(nactena);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref nactena, odczytywane.batteryConst.GetStructSize(), 4);
                odczytywane.batteryConst.Deserialize(nactena);
                frm.Uloz_do_table(nazev, oczekiwane.IsEqual(odczytywane) ? "OK" : "ERR");
                // Stav is queried after the result has been stored. When it is false the exception
                // stops the sequence here, and OdpojSignal is not called.
                if (!Stav(nazev)) throw new Exception("Nesouhlasí VYR_C, nelze pokračovat v testu");

                OdpojSignal();
            }

            /// <summary>
            /// Runs three measurements: a KalibZ0q result for arguments 3.3 and 0.2, a
            /// CekejNaInterval current reading, and a single MCti voltage reading. OdpojSignal and
            /// a 1000 ms pause separate the first measurement from the other two, which share one
            /// setup.
            /// </summary>
            private static void KALIBZ0P_3V3()
            {
                String nazev = "KALIBZ0P_3V3";
                double hodnota = 0;
                MUXNastav(MUX0.V, MUX1.ZADNY, MUX2.ZADNY, MUX3.ZADNY, MUX4.ZADNY, MUX5.ZADNY, MUX6.GND, MUX7.ZADNY);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3.3, 3.3);
                BINNastav((ushort)BINPIN.BIN5);
                BINNastav(BINPIN.CV_VZG, true);
                MNastav(MERVST.U_CC, 0);
                wait.ms(1000);
                hodnota = KalibZ0q(3.3, 0.2);
                frm.Uloz_do_table(nazev, hodnota.ToString(), 3);
                OdpojSignal();

                wait.ms(1000);

                nazev = "IKL_VCC_MIN";
                MUXNastav();
                DMUXNastav();
                BINNastav((ushort)BINPIN.BIN5);
                ZNastav(3.3, 3.3);
                // Here the 1000 ms wait comes after ZNastav but before CV_VZG is set. In the first
                // block, CV_VZG is set before the wait.
                wait.ms(1000);
                BINNastav(BINPIN.CV_VZG, true);
                MNastav(MERVST.I_CC, 0);
                wait.ms(100);
                CekejNaInterval(nazev, out hodnota, 3, 100, 4000, 1000);
                frm.Uloz_do_table(nazev, hodnota.ToString(), 2);
                frm.Uloz_do_table("IKL_VCC_MAX", hodnota.ToString(), 2);

                // This is read once with MCti rather than averaged. Only MUX, DMUX and measurement
                // mode are changed from the previous reading; BIN and ZNastav are not touched.
                nazev = "U_OUT_MIN";
                MUXNastav(MUX0.V, MUX1.ZADNY, MUX2.ZADNY, MUX3.ZADNY, MUX4.ZADNY, MUX5.ZADNY, MUX6.GND, MUX7.ZADNY);
                DMUXNastav();
                MNastav(MERVST.U_CC, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(nazev, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_OUT_MAX", hodnota.ToString(), 2);


                OdpojSignal();
            }

            /// <summary>
            /// Takes five averaged readings on one setup, with no disconnect in between. The first
            /// two are at ZNastav(3.6, 0) and ZNastav(2.5, 0); the last three turn each of CV_Q1,
            /// CV_Q2 and CV_Q3 false in turn while the other two are set true. Each value goes to
            /// both its _MIN and _MAX names.
            /// </summary>
            private static void I_ZKRAT_3_6_V_MIN()
            {
                String nazev = "I_ZKRAT_3_6_V_MIN";
                double namereno = 0;
                MUXNastav();
                DMUXNastav();
                ZNastav(3.6, 0);
                BINNastav((ushort)BINPIN.BIN5);
                BINNastav(BINPIN.CV_VZG, true);
                wait.ms(1000);
                BINNastav((ushort)BINPIN.JINF);
                MNastav(MERVST.I_CC, 0);
                wait.ms(1000);
                CtiPrumer(out namereno, 100, 500);

                frm.Uloz_do_table(nazev, namereno.ToString(), 1);
                frm.Uloz_do_table("I_ZKRAT_3_6_V_MAX", namereno.ToString(), 1);

                nazev = "I_ZKRAT_2_5_V_MIN";

                // Only the first ZNastav argument changes for this reading; routing and
                // measurement mode stay as set above.
                ZNastav(2.5, 0);
                wait.ms(500);
                CtiPrumer(out namereno, 100, 500);
                frm.Uloz_do_table(nazev, namereno.ToString(), 1);
                frm.Uloz_do_table("I_ZKRAT_2_5_V_MAX", namereno.ToString(), 1);

                nazev = "I_ZKRAT_Q1_MIN";

                // ZNastav is set back to 3.6 before the Q readings, so all three use the first
                // reading's value rather than 2.5.
                ZNastav(3.6, 0);
                wait.ms(500);
                // In each Q block exactly one of the three pins is switched false. The Q1 and Q3
                // blocks pause 100 ms before setting the other two true; the Q2 block does not.
                BINNastav(BINPIN.CV_Q1, false);
                
                wait.ms(100);
                BINNastav(BINPIN.CV_Q2, true);
                BINNastav(BINPIN.CV_Q3, true);
                MNastav(MERVST.I_CC, 0);
                wait.ms(1000);
                CtiPrumer(out namereno, 100, 300);
                frm.Uloz_do_table(nazev, namereno.ToString(), 1);
                frm.Uloz_do_table("I_ZKRAT_Q1_MAX", namereno.ToString(), 1);


                nazev = "I_ZKRAT_Q2_MIN";

                BINNastav(BINPIN.CV_Q2, false);
                BINNastav(BINPIN.CV_Q1, true);
                BINNastav(BINPIN.CV_Q3, true);
                wait.ms(1000);
                CtiPrumer(out namereno, 100, 300);
                frm.Uloz_do_table(nazev, namereno.ToString(), 1);
                frm.Uloz_do_table("I_ZKRAT_Q2_MAX", namereno.ToString(), 1);

                nazev = "I_ZKRAT_Q3_MIN";


                BINNastav(BINPIN.CV_Q3, false);
                wait.ms(100);
                BINNastav(BINPIN.CV_Q1, true);
                BINNastav(BINPIN.CV_Q2, true);
                wait.ms(1000);
                CtiPrumer(out namereno, 100, 300);

                frm.Uloz_do_table(nazev, namereno.ToString(), 1);
                frm.Uloz_do_table("I_ZKRAT_Q3_MAX", namereno.ToString(), 1);


                OdpojSignal();
            }

            /// <summary>
            /// The first averaged reading is kept in proud, and the later readings are divided by
            /// it to give the ratios stored as HODNOTA_R1_R2 and ODPOR_Q1_Q2_Q3. For example, a
            /// reading of 0.5 with proud at 0.01 stores 50. If proud is 0, the double division
            /// yields infinity or NaN rather than throwing.
            /// </summary>
            private static void I_ZATEZ_MIN()
            {
                String nazev = "I_ZATEZ_MIN";
                double namereno;
                MUXNastav();
                DMUXNastav();
                ZNastav(3.3, 0);
                BINNastav((ushort)BINPIN.BIN5);
                BINNastav(BINPIN.CV_VZG, true);
                wait.ms(1000);
                BINNastav((ushort)BINPIN.CV_VZGR);
                MNastav(MERVST.I_CC, 0);
                wait.ms(1000);
                CtiPrumer(out namereno, 100, 300);
                // The copy has to be taken here, because each following MCti call overwrites
                // namereno.
                double proud = namereno;
                frm.Uloz_do_table(nazev, namereno.ToString(), 1);
                frm.Uloz_do_table("I_ZATEZ_MAX", namereno.ToString(), 1);


                nazev = "U_OUT_ZAT_MIN";
                MUXNastav(MUX0.V, MUX1.ZADNY, MUX2.ZADNY, MUX3.ZADNY, MUX4.ZADNY, MUX5.ZADNY, MUX6.GND, MUX7.ZADNY);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.U_CC, 0);
                wait.ms(500);
                MCti(out namereno);
                frm.Uloz_do_table(nazev, namereno.ToString(), 1);
                frm.Uloz_do_table("U_OUT_ZAT_MAX", namereno.ToString(), 1);

                nazev = "HODNOTA_R1_R2_MIN";
                MUXNastav(MUX0.V, MUX1.ZADNY, MUX2.ZADNY, MUX3.ZADNY, MUX4.ZADNY, MUX5.ZADNY, MUX6.GND, MUX7.ZADNY);
                DMUXNastav(7, 0, 0, 0, 0, 0, 2, 0);
                MNastav(MERVST.U_CC, 0);
                wait.ms(500);
                MCti(out namereno);
                namereno = namereno / proud;
                frm.Uloz_do_table(nazev, namereno.ToString(), 3);
                frm.Uloz_do_table("HODNOTA_R1_R2_MAX", namereno.ToString(), 3);


                nazev = "ODPOR_Q1_Q2_Q3_MIN";

                MUXNastav(MUX0.ZADNY, MUX1.ZADNY, MUX2.ZADNY, MUX3.ZADNY, MUX4.OCTIJI, MUX5.ZADNY, MUX6.MULTIPLEX_HODNOT_Q1_Q2_Q3, MUX7.ZADNY);
                DMUXNastav(0, 0, 0, 0, 0, 0, 2, 0);
                // This reading uses MERVST.V, while the other readings in this step use U_CC.
                MNastav(MERVST.V, 0);
                wait.ms(500);
                MCti(out namereno);
                namereno = namereno / proud;
                frm.Uloz_do_table(nazev, namereno.ToString(), 3);
                frm.Uloz_do_table("ODPOR_Q1_Q2_Q3_MAX", namereno.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Takes two single readings with identical MUX, ZNastav and MNastav settings. They
            /// differ in the first DMUX value (4, then 5) and in which pin is set through the
            /// ushort overload before CV_VCC is set true.
            /// </summary>
            private static void U_D2_MIN()
            {
                String nazev = "U_D2_MIN";
                double namereno;
                MUXNastav(MUX0.V, MUX1.I, MUX2.GND, MUX3.ZADNY, MUX4.ZADNY, MUX5.ZADNY, MUX6.ZADNY, MUX7.ZADNY);
                DMUXNastav(4, 7, 0, 0, 0, 0, 0, 0);
                ZNastav(3.3, 0);
                BINNastav((ushort)BINPIN.CV_Vprip);
                wait.ms(100);
                BINNastav(BINPIN.CV_VCC, true);
                MNastav(MERVST.U_CC, 0);
                wait.ms(500);
                MCti(out namereno);
                frm.Uloz_do_table(nazev, namereno.ToString(), 1);
                frm.Uloz_do_table("U_D2_MAX", namereno.ToString(), 1);
                // BINNastav() with no arguments is called between the two readings, before the
                // second BIN setup.
                BINNastav();


                nazev = "U_D3_MIN";
                MUXNastav(MUX0.V, MUX1.I, MUX2.GND, MUX3.ZADNY, MUX4.ZADNY, MUX5.ZADNY, MUX6.ZADNY, MUX7.ZADNY);
                DMUXNastav(5, 7, 0, 0, 0, 0, 0, 0);
                ZNastav(3.3, 0);
                BINNastav((ushort)BINPIN.CV_vzgR);
                wait.ms(100);
                BINNastav(BINPIN.CV_VCC, true);
                MNastav(MERVST.U_CC, 0);
                wait.ms(500);
                MCti(out namereno);
                frm.Uloz_do_table(nazev, namereno.ToString(), 1);
                frm.Uloz_do_table("U_D3_MAX", namereno.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Makes no ZNastav call. It takes one MCti reading, halves it, and stores it under
            /// both names; a reading of 1.8 is stored as 0.9.
            /// </summary>
            private static void BAT_ZKRAT_MIN()
            {
                String nazev = "BAT_ZKRAT_MIN";
                BINNastav((ushort)BINPIN.BIN5);
                MUXNastav(MUX0.V, MUX1.ZADNY, MUX2.ZADNY, MUX3.ZADNY, MUX4.ZADNY, MUX5.ZADNY, MUX6.GND, MUX7.ZADNY);
                DMUXNastav(7, 0, 0, 0, 0, 0, 2, 0);
                wait.ms(100);
                BINNastav((ushort)BINPIN.JINF);
                MNastav(MERVST.U_CC, 0);
                wait.ms(1000);
                MCti(out double namereno);
                namereno = namereno / 2;
                frm.Uloz_do_table(nazev, namereno.ToString(), 1);
                frm.Uloz_do_table("BAT_ZKRAT_MAX", namereno.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Stores one MCti reading, unscaled, under both BAT_U_OUT names.
            /// </summary>
            private static void BAT_U_OUT_MIN()
            {
                String nazev = "BAT_U_OUT_MIN";
                BINNastav((ushort)BINPIN.BIN5);
                MUXNastav(MUX0.V, MUX1.ZADNY, MUX2.ZADNY, MUX3.ZADNY, MUX4.ZADNY, MUX5.ZADNY, MUX6.GND, MUX7.ZADNY);
                DMUXNastav();
                MNastav(MERVST.U_CC, 0);
                wait.ms(1000);
                MCti(out double namereno);
                frm.Uloz_do_table(nazev, namereno.ToString(), 2);
                frm.Uloz_do_table("BAT_U_OUT_MAX", namereno.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// The first reading is halved, as in BAT_ZKRAT_MIN; the second, on the BAT_BUFROVANY
            /// input, is stored as read. Each reading waits 2000 ms after its measurement mode is
            /// set.
            /// </summary>
            private static void BAT_I_ZAT_MIN()
            {
                String nazev = "BAT_I_ZAT_MIN";
                BINNastav((ushort)BINPIN.BIN5);
                MUXNastav(MUX0.V, MUX1.ZADNY, MUX2.ZADNY, MUX3.ZADNY, MUX4.ZADNY, MUX5.ZADNY, MUX6.GND, MUX7.ZADNY);
                DMUXNastav(7, 0, 0, 0, 0, 0, 2, 0);
                wait.ms(100);
                BINNastav((ushort)BINPIN.CV_VZGR);
                MNastav(MERVST.U_CC, 0);
                wait.ms(2000);
                MCti(out double namereno);
                namereno = namereno / 2;
                frm.Uloz_do_table(nazev, namereno.ToString(), 1);
                frm.Uloz_do_table("BAT_I_ZAT_MAX", namereno.ToString(), 1);

                nazev = "BAT_J5_MIN";
                MUXNastav(MUX0.ZADNY, MUX1.ZADNY, MUX2.BAT_BUFROVANY, MUX3.ZADNY, MUX4.ZADNY, MUX5.ZADNY, MUX6.GND, MUX7.ZADNY);
                DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);
                MNastav(MERVST.U_CC, 0);
                wait.ms(2000);
                MCti(out namereno);
                frm.Uloz_do_table(nazev, namereno.ToString(), 1);
                frm.Uloz_do_table("BAT_J5_MAX", namereno.ToString(), 1);

                OdpojSignal();
            }
        }

        /// <summary>
        /// ELCOR-3-d-EXT1
        /// </summary>
        public static partial class elcor3_d_EXT1
        {
            /// <summary>
            /// These fields belong to elcor3_d_EXT1 alone. Its verDPS and EEPROM_I2C_address are
            /// separate from the same-named fields of elcor3_baterie_EVC2, so unqualified uses
            /// inside each class see that class's own value: 0xA8 here against 0xA0 there.
            /// </summary>
            static byte verDPS;
            const int AdrModul = 241;                  //"F1"
            const int AdrBroadcast = 0x00;
            const byte EEPROM_I2C_address = 0xA8;
            const byte EEPROM_ADDR_T_MODULE_INFO = 0x00;
            const int repeatCom = 20;

            const double kons_proudu = 3.814697266e-07;
            static bool HF = false;

        }
    }
}
