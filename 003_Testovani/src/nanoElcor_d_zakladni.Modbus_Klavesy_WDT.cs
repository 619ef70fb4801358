/*
 * Test steps for one board type, run on the tester: each private static method sets up the fixture
 * through the Testy helpers, talks to the unit over usbC0 (and, in KOM_GSM, usbC1) with Pelmelio
 * and MODBUS tunnel calls, and writes each result into the frm table with Uloz_do_table, keyed by
 * a row name. Most methods call frm.Blikej_gridem with the next row name before measuring it. The
 * methods share static state (usbC0, usbC1, AdrModul, MspListIndex, repeatCom, frm) and the
 * routing the Testy helpers leave behind. Some steps set only part of the routing, or skip
 * NastavKomunikaci, so they rely on what ran before them and their order matters. Where a row has
 * _MIN and _MAX variants, the single reading is stored under both names.
 */
using System;
using PELMELIO;
using FTD2XX_NET;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;
using Myarray;
using Tester;
namespace Testovani
{
    static partial class Testy
    {
        public static partial class nanoElcor_d_zakladni
        {
            /// <summary>
            /// Measures rows DO1_0 and DO2_0. It first waits for the unit to answer, then writes
            /// MODBUS configuration through the tunnel on usbC0, stores it and reloads it, and
            /// finally switches Toshiba outputs 0 and 1 on one at a time around a CekejNaHodnotu
            /// reading.
            /// </summary>
            private static void DO12_0()
            {
                string nazev_radku = "DO1_0";
                double value;
                byte[] all_mba = new byte[64];
                int mba_cnt = 0;

                Testy.MUXNastav(Tester.MUX0.S6, Tester.MUX1.S5, Tester.MUX2.S3, Tester.MUX3.S7, Tester.MUX4.S7, Tester.MUX5.S7, Tester.MUX6.S2, Tester.MUX7.S7);
                Testy.DMUXNastav(0, 0, 3, 0, 0, 0, 4, 0);
                Testy.MNastav(Tester.MERVST.URMS, 0);
                Testy.ZNastav(3.6, 12);
                Testy.BINNastav(1);

                // Makes up to repeatCom attempts at a VyrobReset exchange. A success breaks out at
                // once. A failure waits 300 ms, and the last failure throws with the CPU message
                // plus the inner exception text, which aborts the rest of this step.
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) break;
                    try
                    {
                        // The reply is not used; success means only that ProtPelmelio returned
                        // without throwing.
                        byte[] answer = Pelmelio.ProtPelmelio(usbC0, PacketGroup.VyrobReset, HESLO_ELG.Prazdne, null, 1000, 1);
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (i == repeatCom - 1) throw new Exception("CPU na usbC0 nekomunikuje (" + ex.Message + ")");
                        wait.ms(300);
                    }
                }
                PrepON(usbC0);
                // Writes value 1 to register 23 in the Tovarni section. The next two calls then
                // reuse register 23 as the start address in the Servisni section.
                MODBUS.Modbus.ZapisRegModbusTunel(usbC0, 1, 119, AdrModul, 23, 1, MODBUS.SECTION.Tovarni);
                // ConfigRegMSP fills all_mba and advances mba_cnt. The next write passes mba_cnt /
                // 2 as the register count, so 8 filled bytes are sent as 4 registers.
                ConfigRegMSP(all_mba, ref mba_cnt, MODBUS.CONFIG_MSP.OUT_BIN);
                MODBUS.Modbus.ZapisRegModbusTunel(usbC0, all_mba, 119, AdrModul, 23, (byte)(mba_cnt / 2), MODBUS.SECTION.Servisni);
                MODBUS.Modbus.ZapisRegModbusTunel(usbC0, 0, 119, AdrModul, 43, 1, MODBUS.SECTION.Servisni);
                MODBUS.Modbus.ZapisRegModbusTunel(usbC0, 0, 119, AdrModul, 45, 1, MODBUS.SECTION.Servisni);
                // WriteEEPROM and then Reset_nacti_koef_MS are pulsed with a 300 ms pause after
                // each, so the settings written above are in place before any output is switched.
                MODBUS.Modbus.FSCoilModbusTunel(usbC0, AdrModul, MODBUS.CA.WriteEEPROM, true);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbusTunel(usbC0, AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true);
                wait.ms(300);
                frm.DotazStopTest();
                // Output 0 is switched on only for the CekejNaHodnotu reading and off again before
                // the value is stored. This leaves it off when DO2_0 switches output 1.
                Pelmelio.ZapisStavOutToshiba(usbC0, 0, true);
                Testy.CekejNaHodnotu(nazev_radku, out value, 2, 500, 5000, 0);
                Pelmelio.ZapisStavOutToshiba(usbC0, 0, false);
                frm.Uloz_do_table(nazev_radku, value.ToString(), 2);
                nazev_radku = "DO2_0";
                frm.Blikej_gridem(nazev_radku);
                // Compared with DO1_0, only the third DMUXNastav argument changes (3 to 4); MUX,
                // meter, Z and BIN settings are kept.
                Testy.DMUXNastav(0, 0, 4, 0, 0, 0, 4, 0);
                Pelmelio.ZapisStavOutToshiba(usbC0, 1, true);
                Testy.CekejNaHodnotu(nazev_radku, out value, 2, 500, 5000, 0);
                Pelmelio.ZapisStavOutToshiba(usbC0, 1, false);
                frm.Uloz_do_table(nazev_radku, value.ToString(), 2);
            }
            /// <summary>
            /// Records two AVCC voltages, the second after an AVCC_Puls coil command, and then
            /// checks a 32-bit value read with ReadEEPROM_1W_DATA.
            /// </summary>
            private static void AVCC_1W_DATA1()
            {
                string nazev_radku = "AVCC_J27_MIN";
                byte[] value = new byte[0];
                uint value2 = 0;
                string status = "ERR";

                NastavKomunikaci();
                PrepON(usbC0);
                Testy.MUXNastav(Tester.MUX0.S6, Tester.MUX1.S5, Tester.MUX2.S7, Tester.MUX3.S7, Tester.MUX4.S7, Tester.MUX5.S7, Tester.MUX6.S2, Tester.MUX7.S3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 4, 3);

                double value3;
                // One MCti reading is stored under both the J27 _MIN and _MAX rows.
                Testy.MCti(out value3);
                frm.Uloz_do_table(nazev_radku, value3.ToString(), 3);
                frm.Uloz_do_table("AVCC_J27_MAX", value3.ToString(), 3);

                nazev_radku = "AVCC_J13_MIN";
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 4, 4);
                // The J13 reading follows the DMUX change and the AVCC_Puls coil; the MUX routing
                // set above stays the same.
                MODBUS.Modbus.FSCoilModbusTunel(usbC0, AdrModul, MODBUS.CA.AVCC_Puls, true);

                Testy.MCti(out value3);
                frm.Uloz_do_table(nazev_radku, value3.ToString(), 3);
                frm.Uloz_do_table("AVCC_J13_MAX", value3.ToString(), 3);

                nazev_radku = "1W_DATA1";
                frm.Blikej_gridem(nazev_radku);
                Testy.DMUXNastav(0, 0, 7, 7, 0, 0, 4, 0);
                // The row passes only if exactly 10 bytes come back and the UInt32 at offset 4
                // equals the constant below. A shorter or longer reply leaves status at "ERR".
                Pelmelio.ReadEEPROM_1W_DATA(usbC0, out value, 0, 0, 10, 2);
                if (value.Length.Equals(10))
                {
                    value2 = MyArray.BuffToUInt32(value, 4);
                    if (value2.Equals(913219900)) status = "OK";
                }
                frm.Uloz_do_table(nazev_radku, status);
            }
            /// <summary>
            /// Computes correction values for three MODBUS readings (MspListIndex, 94 and 96),
            /// stores them in Tovarni registers 7, 13 and 15, commits them to EEPROM, reloads them,
            /// and then records the corrected readings.
            /// </summary>
            private static void KOR_PT1000_PTLAK()
            {
                double value = 0, value1 = 0, value2 = 0, value3 = 0, value4;
                string nazev_radku = "PT1000_KOR_MIN";

                NastavKomunikaci();
                PrepON(usbC0);
                // Writes 261 to Servisni register 44 before the coefficient registers are touched.
                MODBUS.Modbus.ZapisRegModbusTunel(usbC0, 261, 119, AdrModul, 44, 1, MODBUS.SECTION.Servisni);
                //vyjmuti koef
                MODBUS.Modbus.ZapisRegModbusVildaTunel(usbC0, 1, 119, AdrModul, 7, MODBUS.SECTION.Tovarni);
                // With the preceding write, Tovarni registers 7, 13 and 15 are set to 1. The
                // readings taken after the reload are therefore made with these registers at 1,
                // and each new value below is derived from such a reading.
                MODBUS.Modbus.ZapisRegModbusVildaTunel(usbC0, 1, 119, AdrModul, 13, MODBUS.SECTION.Tovarni);
                MODBUS.Modbus.ZapisRegModbusVildaTunel(usbC0, 1, 119, AdrModul, 15, MODBUS.SECTION.Tovarni);
                MODBUS.Modbus.FSCoilModbusTunel(usbC0, AdrModul, MODBUS.CA.WriteEEPROM, true);
                wait.ms(300);
                // After the reload the code waits 2 s before the first read, as it does again
                // after the second reload.
                MODBUS.Modbus.FSCoilModbusTunel(usbC0, AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true);
                //koef uprava cidla T_252
                wait.ms(2000);
                MODBUS.Modbus.CtiRegModbusVildaTunel(usbC0, out value3, AdrModul, MspListIndex, true);
                // The stored value is a constant divided by the reading; for example, a reading of
                // 0.2 gives 0.192308 / 0.2 = 0.96154, which goes into register 7. A zero reading
                // gives an infinite double rather than an exception.
                value = 0.192308 / value3;
                MODBUS.Modbus.ZapisRegModbusVildaTunel(usbC0, value, 119, AdrModul, 7, MODBUS.SECTION.Tovarni);
                frm.Uloz_do_table(nazev_radku, value.ToString(), 5);
                frm.Uloz_do_table("PT1000_KOR_MAX", value.ToString(), 5);
                // -------------------------------------------
                nazev_radku = "PTLAK_KOR_UP_MIN";
                frm.Blikej_gridem(nazev_radku);
                MODBUS.Modbus.CtiRegModbusVildaTunel(usbC0, out value3, AdrModul, 94, true);
                // Register 94 is paired with Tovarni register 13; a reading of 0.3 gives 0.333167
                // / 0.3 ≈ 1.11056.
                value1 = 0.333167 / value3;
                MODBUS.Modbus.ZapisRegModbusVildaTunel(usbC0, value1, 119, AdrModul, 13, MODBUS.SECTION.Tovarni);
                frm.Uloz_do_table(nazev_radku, value1.ToString(), 5);
                frm.Uloz_do_table("PTLAK_KOR_UP_MAX", value1.ToString(), 5);
                //koef uprava cidla PT_lakT
                nazev_radku = "PTLAK_KOR_UT_MIN";
                frm.Blikej_gridem(nazev_radku);
                MODBUS.Modbus.CtiRegModbusVildaTunel(usbC0, out value3, AdrModul, 96, true);
                // Register 96 is paired with Tovarni register 15, using its own constant; the same
                // pattern applies.
                value2 = 0.333333 / value3;
                MODBUS.Modbus.ZapisRegModbusVildaTunel(usbC0, value2, 119, AdrModul, 15, MODBUS.SECTION.Tovarni);
                frm.Uloz_do_table(nazev_radku, value2.ToString(), 5);
                frm.Uloz_do_table("PTLAK_KOR_UT_MAX", value2.ToString(), 5);
                // This second WriteEEPROM/reset commits all three new values at once. The readings
                // that follow show the registers as they are after the reload.
                MODBUS.Modbus.FSCoilModbusTunel(usbC0, AdrModul, MODBUS.CA.WriteEEPROM, true);
                //---------------------------------------------
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbusTunel(usbC0, AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true);

                nazev_radku = "PT1000_MIN";
                frm.Blikej_gridem(nazev_radku);
                wait.ms(2000);
                // The same three registers are read again, and each corrected reading is stored
                // under both its _MIN and _MAX row.
                MODBUS.Modbus.CtiRegModbusVildaTunel(usbC0, out value4, AdrModul, MspListIndex, true);
                frm.Uloz_do_table(nazev_radku, value4.ToString(), 5);
                frm.Uloz_do_table("PT1000_MAX", value4.ToString(), 5);

                nazev_radku = "PTLAK_MIN";
                frm.Blikej_gridem(nazev_radku);
                MODBUS.Modbus.CtiRegModbusVildaTunel(usbC0, out value4, AdrModul, 94, true);
                frm.Uloz_do_table(nazev_radku, value4.ToString(), 5);
                frm.Uloz_do_table("PTLAK_MAX", value4.ToString(), 5);

                nazev_radku = "PTLAK_TEPL_MIN";
                frm.Blikej_gridem(nazev_radku);
                MODBUS.Modbus.CtiRegModbusVildaTunel(usbC0, out value4, AdrModul, 96, true);
                frm.Uloz_do_table(nazev_radku, value4.ToString(), 5);
                frm.Uloz_do_table("PTLAK_TEPL_MAX", value4.ToString(), 5);
            }
            /// <summary>
            /// Reads a voltage and a current from EEPROM block 0xA5 through Pelmelio, with an IRMS
            /// meter reading of the reference row between them.
            /// </summary>
            private static void U_I_1W_DATA0()
            {
                string nazev_radku = "U_1W_DATA0_MIN";
                Double value = Double.NaN;
                byte[] reply;

                NastavKomunikaci();
                Testy.MNastav(Tester.MERVST.IDC, 0);
                #region Modbusowa cast
                try
                {
                    PELMELIO.Pelmelio.ReadEEPROM(usbC0, out reply, 165 /* 0xA5 */, 0, 2, 11);
                    // The UInt16 at offset 7 is scaled by 0.00488; a raw 1000 gives 4.88. Any
                    // exception is swallowed, so value stays NaN and the text "NaN" is stored
                    // under both rows.
                    value = MyArray.BuffToUInt16(reply, 7) * 0.00488;
                }
                catch (System.Exception)
                { }
                #endregion
                frm.Uloz_do_table(nazev_radku, value.ToString(), 3);
                frm.Uloz_do_table("U_1W_DATA0_MAX", value.ToString(), 3);

                nazev_radku = "Iz_10_ETAL"; //I_10_etal
                frm.Blikej_gridem(nazev_radku);
                Testy.MUXNastav(Tester.MUX0.S7, Tester.MUX1.S7, Tester.MUX2.S7, Tester.MUX3.S7, Tester.MUX4.S7, Tester.MUX5.S4, Tester.MUX6.S2, Tester.MUX7.S7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 2, 0, 0);
                Testy.ZNastav(3.6, 3.9);
                // The meter is switched to IRMS and given 500 ms after the routing change before
                // MCti. The absolute value is stored, so the sign of the reading does not affect
                // the row.
                Testy.MNastav(Tester.MERVST.IRMS, 0);
                wait.ms(500);
                Testy.MCti(out value);
                frm.Uloz_do_table(nazev_radku, Math.Abs(value).ToString(), 3);

                nazev_radku = "Iz_1W_DATA0";
                frm.Blikej_gridem(nazev_radku);
                // Reset to NaN so that a failed EEPROM read below stores NaN rather than the
                // etalon current from the row before.
                value = Double.NaN;
                Testy.MUXNastav(Tester.MUX0.S6, Tester.MUX1.S5, Tester.MUX2.S7, Tester.MUX3.S7, Tester.MUX4.S7, Tester.MUX5.S4, Tester.MUX6.S2, Tester.MUX7.S7);
                #region Modbusowa cast
                try
                {
                    //prvni cteni prvek zapsan zmenenym hesle >> do dlasiho update verze MERV nemuze byt cteno ze stejne EEPROM adresy
                    PELMELIO.Pelmelio.ReadEEPROM(usbC0, out reply, 165 /* 0xA5 */, 0, 2, 11);
                    // Only the reply of this second call is decoded.
                    PELMELIO.Pelmelio.ReadEEPROM(usbC0, out reply, 165 /* 0xA5 */, 0, 2, 11);
                    // The UInt16 at offset 9 is scaled by 3.3244468e-05; a raw 30000 gives about
                    // 0.99733.
                    value = MyArray.BuffToUInt16(reply, 9) * 3.3244468e-05;
                }
                catch (System.Exception)
                { }
                #endregion
                // This Uloz_do_table overload also receives the "Iz_10_ETAL" row name together
                // with the measured value.
                frm.Uloz_do_table(nazev_radku, "Iz_10_ETAL", value.ToString(), 3);
            }
            /// <summary>
            /// Checks two keys through Protokol5Toshiba keyboard flags. Each key is read in two
            /// fixture states: the bit must be set in the first and clear in the second. Any
            /// mismatch adds to cnt_err, and a key passes only when cnt_err is 0.
            /// </summary>
            private static void Test_klaves()
            {
                string nazev_radku = "KL_ENTER";
                TEST_PROT5 values = new TEST_PROT5();
                values.flags = 0;
                values.keyboard = 0;

                int cnt_err = 0;
                NastavKomunikaci();
                // The first read changes only DMUX, so the MUX routing is whatever the previous
                // step left. The 500 ms wait comes before each read.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 4, 0);
                wait.ms(500);
                values = Pelmelio.Protokol5Toshiba(usbC0, 1);
                // A clear BIT4 in the first state counts as an error.
                if ((values.keyboard & BYT.BIT4).Equals(0)) cnt_err++;

                Testy.MUXNastav(Tester.MUX0.S6, Tester.MUX1.S5, Tester.MUX2.S7, Tester.MUX3.S7, Tester.MUX4.S7, Tester.MUX5.S4, Tester.MUX6.S2, Tester.MUX7.S7);
                wait.ms(500);
                values = Pelmelio.Protokol5Toshiba(usbC0, 1);
                // After MUX5 moves from S7 to S4, the same bit must now be clear; if it is still
                // set, that counts as an error.
                if (!(values.keyboard & BYT.BIT4).Equals(0)) cnt_err++;
                frm.Uloz_do_table(nazev_radku, cnt_err.Equals(0) ? "OK" : "ERR");

                nazev_radku = "KL_ESCAPE";
                frm.Blikej_gridem(nazev_radku);
                cnt_err = 0;
                // ESCAPE starts from the MUX5 S7 state, with BIT5 expected set.
                Testy.MUXNastav(Tester.MUX0.S6, Tester.MUX1.S5, Tester.MUX2.S7, Tester.MUX3.S7, Tester.MUX4.S7, Tester.MUX5.S7, Tester.MUX6.S2, Tester.MUX7.S7);
                wait.ms(500);
                values = Pelmelio.Protokol5Toshiba(usbC0, 1);
                if ((values.keyboard & BYT.BIT5).Equals(0)) cnt_err++;

                // The sixth DMUX argument (5) and MUX5 S4 make up the second ESCAPE state, in
                // which BIT5 must be clear.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 5, 4, 0);
                Testy.MUXNastav(Tester.MUX0.S6, Tester.MUX1.S5, Tester.MUX2.S7, Tester.MUX3.S7, Tester.MUX4.S7, Tester.MUX5.S4, Tester.MUX6.S2, Tester.MUX7.S7);
                wait.ms(500);
                values = Pelmelio.Protokol5Toshiba(usbC0, 1);
                if (!(values.keyboard & BYT.BIT5).Equals(0)) cnt_err++;

                frm.Uloz_do_table(nazev_radku, cnt_err.Equals(0) ? "OK" : "ERR");

            }
            /// <summary>
            /// Measures display-related voltages with averaged readings, toggling the DMUX and BIN
            /// settings and a Zapis_plomby command between them, and then checks a display flag
            /// returned by Protokol5Toshiba.
            /// </summary>
            private static void Test_disp_signalu()
            {
                string nazev_radku = "U_BCKLIGHT_OFF";
                double value = Double.NaN;
                NastavKomunikaci();
                Testy.MUXNastav(Tester.MUX0.S6, Tester.MUX1.S5, Tester.MUX2.S7, Tester.MUX3.S7, Tester.MUX4.S7, Tester.MUX5.S3, Tester.MUX6.S2, Tester.MUX7.S7);
                // Each CtiPrumer call gets the same settings: 3, 200, 5000 and 1000.
                Testy.CtiPrumer(nazev_radku, out value, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazev_radku, value.ToString(), 3);

                nazev_radku = "U_BCKLIGHT_ON";
                frm.Blikej_gridem(nazev_radku);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 7, 4, 0);
                Testy.CtiPrumer(nazev_radku, out value, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazev_radku, value.ToString(), 3);

                nazev_radku = "U_DISP_LED_OFF";
                frm.Blikej_gridem(nazev_radku);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 6, 4, 0);
                Testy.CtiPrumer(nazev_radku, out value, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazev_radku, value.ToString(), 3);

                nazev_radku = "U_DISP_LED_ON";
                frm.Blikej_gridem(nazev_radku);
                // The 0x100 Zapis_plomby value stays in force through the VCC_HIE and COM_DISP
                // rows and is only cleared with 0 at the end of the method.
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Zapis_plomby, 0x100);
                Testy.CtiPrumer(nazev_radku, out value, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazev_radku, value.ToString(), 3);

                nazev_radku = "VCC_HIE_OFF";
                frm.Blikej_gridem(nazev_radku);
                Testy.MUXNastav(Tester.MUX0.S6, Tester.MUX1.S5, Tester.MUX2.S7, Tester.MUX3.S7, Tester.MUX4.S7, Tester.MUX5.S7, Tester.MUX6.S2, Tester.MUX7.S3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 4, 5);
                // VCC_HIE is measured with BINNastav 0 and then 1, with a 500 ms settle time
                // before each average.
                Testy.BINNastav(0);
                wait.ms(500);
                Testy.CtiPrumer(nazev_radku, out value, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazev_radku, value.ToString(), 3);
                nazev_radku = "VCC_HIE_ON";
                frm.Blikej_gridem(nazev_radku);
                Testy.BINNastav(1);
                wait.ms(500);
                Testy.CtiPrumer(nazev_radku, out value, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazev_radku, value.ToString(), 3);

                nazev_radku = "COM_DISP";
                frm.Blikej_gridem(nazev_radku);
                // The flags are read before Zapis_plomby is cleared, so COM_DISP reflects the
                // state with 0x100 still set; disp_radic equal to 0 is recorded as OK.
                TEST_PROT5 values = Pelmelio.Protokol5Toshiba(usbC0, 2);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Zapis_plomby, (ushort)0);
                frm.Uloz_do_table(nazev_radku, values.disp_radic.Equals((byte)0) ? "OK" : "ERR");
            }
            /// <summary>
            /// Measures two DC quantities and an RMS voltage with CekejNaIntervalPrumerMin,
            /// changing only the parts of the routing that differ between rows.
            /// </summary>
            private static void IKL_U_MP7_10_11()
            {
                string nazev_radku = "IKL_MP7_MIN";
                double value = Double.NaN;

                NastavKomunikaci();
                // Zapis_plomby 0 is sent first so that no value left by an earlier step is in
                // force during these readings.
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Zapis_plomby, (ushort)0);
                Testy.MUXNastav(Tester.MUX0.S7, Tester.MUX1.S7, Tester.MUX2.S0, Tester.MUX3.S7, Tester.MUX4.S6, Tester.MUX5.S7, Tester.MUX6.S7, Tester.MUX7.S7);
                Testy.DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0);
                Testy.BINNastav(0x30);
                Testy.ZNastav(3.8, 2.8);
                Testy.MNastav(Tester.MERVST.IDC, 0);
                // The first reading gets an 8000 ms limit; the two later rows get 5000 ms.
                Testy.CekejNaIntervalPrumerMin(nazev_radku, out value, 3, 200, 8000, 1000);
                frm.Uloz_do_table(nazev_radku, value.ToString(), 3);
                frm.Uloz_do_table("IKL_MP7_MAX", value.ToString(), 3);

                nazev_radku = "IKL_MP10_MIN";
                frm.Blikej_gridem(nazev_radku);
                // Only MUX4 moves from S6 to S7 and the meter changes to UDC; DMUX, BIN and Z stay
                // as set for the first row.
                Testy.MUXNastav(Tester.MUX0.S7, Tester.MUX1.S7, Tester.MUX2.S0, Tester.MUX3.S7, Tester.MUX4.S7, Tester.MUX5.S7, Tester.MUX6.S7, Tester.MUX7.S7);
                Testy.MNastav(Tester.MERVST.UDC, 0);
                Testy.CekejNaIntervalPrumerMin(nazev_radku, out value, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazev_radku, value.ToString(), 3);
                frm.Uloz_do_table("IKL_MP10_MAX", value.ToString(), 3);

                nazev_radku = "U_MP11_MIN";
                frm.Blikej_gridem(nazev_radku);
                Testy.MUXNastav(Tester.MUX0.S7, Tester.MUX1.S7, Tester.MUX2.S0, Tester.MUX3.S3, Tester.MUX4.S7, Tester.MUX5.S7, Tester.MUX6.S2, Tester.MUX7.S7);
                Testy.DMUXNastav(0, 0, 5, 3, 0, 0, 4, 0);
                Testy.MNastav(Tester.MERVST.URMS, 0);
                Testy.CekejNaIntervalPrumerMin(nazev_radku, out value, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazev_radku, value.ToString(), 3);
                frm.Uloz_do_table("U_MP11_MAX", value.ToString(), 3);
            }
            /// <summary>
            /// Measures currents and voltages with and without Zapis_plomby values of 512 and 1024.
            /// It does not call NastavKomunikaci, so it depends on the communication settings left
            /// by earlier steps.
            /// </summary>
            private static void IZ_I_U_MP7_13_16()
            {
                string nazev_radku = "IZ_MP7_ON_MIN";
                double value1 = Double.NaN;

                Testy.MUXNastav(Tester.MUX0.S7, Tester.MUX1.S7, Tester.MUX2.S2, Tester.MUX3.S7, Tester.MUX4.S7, Tester.MUX5.S7, Tester.MUX6.S7, Tester.MUX7.S4);
                Testy.DMUXNastav(0, 0, 5, 0, 0, 0, 0, 2);
                Testy.BINNastav(0x30);
                Testy.ZNastav(3.8, 2.8);
                Testy.MNastav(Tester.MERVST.IDC, 0);
                Testy.CekejNaIntervalPrumerMin(nazev_radku, out value1, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazev_radku, value1.ToString(), 3);
                frm.Uloz_do_table("IZ_MP7_ON_MAX", value1.ToString(), 3);

                nazev_radku = "I_MP16_ON";
                frm.Blikej_gridem(nazev_radku);
                Testy.MNastav(Tester.MERVST.IRMS, 0);
                // CekejNaHodnotu is used here instead of the interval-minimum helper, and the
                // absolute value is stored.
                Testy.CekejNaHodnotu(nazev_radku, out value1, 3, 200, 5000, 1000);
                double value_abs = Math.Abs(value1);
                frm.Uloz_do_table(nazev_radku, value_abs.ToString(), 3);

                nazev_radku = "IZ_MP7_OFF_MIN";
                frm.Blikej_gridem(nazev_radku);
                Testy.MUXNastav(Tester.MUX0.S6, Tester.MUX1.S5, Tester.MUX2.S2, Tester.MUX3.S7, Tester.MUX4.S6, Tester.MUX5.S7, Tester.MUX6.S7, Tester.MUX7.S4);
                Testy.DMUXNastav(0, 0, 5, 0, 0, 0, 0, 2);
                Testy.BINNastav(0x31);
                // BIN 0x31 and Zapis_plomby 512 set up the OFF state. This row gets a 10000 ms
                // limit, and the 512 value is still in force for the I_MP16_OFF and U_MP13_OFF
                // rows.
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Zapis_plomby, 512);
                Testy.MNastav(Tester.MERVST.IDC, 0);
                Testy.CekejNaIntervalPrumerMin(nazev_radku, out value1, 3, 200, 10000, 1000);
                frm.Uloz_do_table(nazev_radku, value1.ToString(), 3);
                frm.Uloz_do_table("IZ_MP7_OFF_MAX", value1.ToString(), 3);

                nazev_radku = "I_MP16_OFF_MIN";
                frm.Blikej_gridem(nazev_radku);
                Testy.MNastav(Tester.MERVST.IRMS, 0);
                Testy.CekejNaIntervalPrumerMin(nazev_radku, out value1, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazev_radku, value1.ToString(), 3);
                frm.Uloz_do_table("I_MP16_OFF_MAX", value1.ToString(), 3);

                nazev_radku = "U_MP13_OFF_MIN";
                frm.Blikej_gridem(nazev_radku);
                Testy.MUXNastav(Tester.MUX0.S6, Tester.MUX1.S5, Tester.MUX2.S7, Tester.MUX3.S3, Tester.MUX4.S7, Tester.MUX5.S7, Tester.MUX6.S2, Tester.MUX7.S7);
                Testy.DMUXNastav(0, 0, 0, 4, 0, 0, 4, 0);
                Testy.MNastav(Tester.MERVST.URMS, 0);
                Testy.CekejNaIntervalPrumerMin(nazev_radku, out value1, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazev_radku, value1.ToString(), 3);
                frm.Uloz_do_table("U_MP13_OFF_MAX", value1.ToString(), 3);

                nazev_radku = "U_MP13_ON";
                frm.Blikej_gridem(nazev_radku);
                // The MUX, DMUX and meter settings repeat those of the previous row, so U_MP13_ON
                // differs only by the Zapis_plomby command below.
                Testy.MUXNastav(Tester.MUX0.S6, Tester.MUX1.S5, Tester.MUX2.S7, Tester.MUX3.S3, Tester.MUX4.S7, Tester.MUX5.S7, Tester.MUX6.S2, Tester.MUX7.S7);
                Testy.DMUXNastav(0, 0, 0, 4, 0, 0, 4, 0);
                Testy.MNastav(Tester.MERVST.URMS, 0);
                // 1024 is written only for this reading, and 0 is written right after it, before
                // the result is stored.
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Zapis_plomby, 1024);
                Testy.CekejNaHodnotu(nazev_radku, out value1, 3, 200, 5000, 1000);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Zapis_plomby, 0);
                frm.Uloz_do_table(nazev_radku, value1.ToString(), 3);
            }
            /// <summary>
            /// Resets the Toshiba CPU and records the status text returned by ReadStatusyOkamzity.
            /// </summary>
            private static void _1W_DATA2()
            {
                string nazev_radku = "1W_DATA2";
                byte[] value = new byte[0];
                string status = string.Empty;

                NastavKomunikaci();
                PrepON(usbC0); //v nasazeny je MUX7.Pin3 nastaven na S7, musi se switch vratit na vychozi stav >> S0
                Testy.BINNastav(0x31); //VBAT_HIE
                Testy.ZNastav(3.8, 2.8);
                PELMELIO.Pelmelio.ResetToshiba(usbC0);
                // The mask passes all STATUSOKAMZITY flags except VBAT_LOW and
                // ADC_BATERIE_INTERNI, plus all STATUSOKAMZITY2 flags.
                status = PELMELIO.Pelmelio.ReadStatusyOkamzity(usbC0, Param_NV.STATUSOKAMZITY.All & ~(Param_NV.STATUSOKAMZITY.VBAT_LOW | Param_NV.STATUSOKAMZITY.ADC_BATERIE_INTERNI), Param_NV.STATUSOKAMZITY2.All);
                // A null or empty string is recorded as OK; any other returned text is stored in
                // the row as it is.
                frm.Uloz_do_table(nazev_radku, string.IsNullOrEmpty(status) ? "OK" : status);
            }
            /// <summary>
            /// Tests the serial link in both directions at 115200 baud, then drops both ports to
            /// 38400 and checks for a VyrobReset answer on usbC1.
            /// </summary>
            private static void KOM_GSM()
            {
                string nazev_radku = "KOM_MP20_14";
                usbC0.SetBaud(115200);
                usbC1.SetBaud(115200);
                Testy.MUXNastav(Tester.MUX0.S6, Tester.MUX1.S5, Tester.MUX2.S7, Tester.MUX3.S7, Tester.MUX4.S6, Tester.MUX5.S5, Tester.MUX6.S2, Tester.MUX7.S7);
                Testy.DMUXNastav(1, 1, 0, 0, 0, 0, 0, 0);
                Testy.BINNastav(0x31);
                Testy.ZNastav(3.8, 2.8);
                // Each TestKomunikace call passes the two ports in opposite order, so both
                // directions are checked, with 50 as the third argument.
                frm.Uloz_do_table(nazev_radku, (Testy.TestKomunikace(usbC0, usbC1, 50)) ? "OK" : "ERR");

                nazev_radku = "KOM_MP6_19"; //MP19 je vyvedeny paralelne s MP14  >> netestovano!
                frm.Blikej_gridem(nazev_radku);
                frm.Uloz_do_table(nazev_radku, (Testy.TestKomunikace(usbC1, usbC0, 50)) ? "OK" : "ERR");
                nazev_radku = "KOM_MOD_TOSH";
                frm.Blikej_gridem(nazev_radku);
                // Both ports are left at 38400 when this method returns.
                usbC0.SetBaud(38400);
                usbC1.SetBaud(38400);
                Testy.BINNastav(0x30);
                string status = "ERR";
                try
                {
                    // As in DO12_0, the answer is not inspected; status becomes "OK" only if no
                    // exception is thrown within the 1000 and 5 arguments.
                    byte[] answer = Pelmelio.ProtPelmelio(usbC1, PacketGroup.VyrobReset, HESLO_ELG.Prazdne, null, 1000, 5);
                    status = "OK";
                }
                catch (Exception)
                {
                }
                frm.Uloz_do_table(nazev_radku, status);
            }
            /// <summary>
            /// Stores the long returned by Wdt(usbC0) under both WDT_MIN and WDT_MAX, after
            /// NastavKomunikaci and PrepON.
            /// </summary>
            private static void WDT()
            {
                string nazev_radku = "WDT_MIN";
                NastavKomunikaci();
                PrepON(usbC0);
                long value = Wdt(usbC0);
                frm.Uloz_do_table(nazev_radku, value.ToString());
                frm.Uloz_do_table("WDT_MAX", value.ToString());
            }
        }
    }
}
