/*
 * Tests an extension board whose MSP processor is reached over Modbus; regMSP names the register
 * numbers used. AI clears the input corrections and then checks four analog inputs at three source
 * levels, each against a reference meter reading. AVCC, KOM485 and INT_MSP check the supply pulse,
 * RS-485 traffic in both directions between usbC0 and usbC1, and an interrupt line. KonfigAnalog
 * writes the analog period setting with retries, stores it in EEPROM and reloads the coefficients.
 * All of them drive the tester through the shared helpers for supply, multiplexers, binary outputs
 * and meter.
 */
using System;
using MODBUS;
using USBFLASHPROEFM;
using System.Windows.Forms;
using GenDB;
using Ciselniky;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class maxiElcor_d_rozsireni_2
        {
            /// <summary>
            /// Register numbers of the MSP, kept as bytes and cast to ushort where used; the
            /// trailing comments give each register's width. heslo is passed in the same argument
            /// slot where INIC_CPU passes 0x5A.
            /// </summary>
            struct regMSP
            {
                public const byte ident_modulu = 0;//WORD
                public const byte c_revize = 1;//WORD
                public const byte vyr_c = 2;//DWORD
                public const byte offset_int_t = 5;//U16
                public const byte kor_casu = 6;//U16
                public const byte kor_vstup_ai11 = 7;//U16
                public const byte kor_vstup_ai12 = 9;//U16
                public const byte kor_vstup_ai13 = 11;//U16
                public const byte kor_vstup_ai10 = 13;//U16            
                public const byte kor_tlak_Ut = 15;//U16
                public const byte kor_barom_tlak = 17;//U16
                public const byte per_probuzeni_outputs = 23;//BYTE              
                public const byte konfig_di_do = 24;//BYTE
                public const byte namur_encoder = 25;//u16  
                public const byte IMP_NF = 43;//U16
                public const byte konfig_anal_per = 44;//BYTE              
                public const byte SF_imp_vstup = 45;//BYTE
                public const byte stav_bin = 59;//BYTE
                public const byte status_okam = 60;//BYTE
                public const byte vstup_ai10 = 94;//U16
                public const byte vstup_ai11 = 98;//U16
                public const byte vstup_ai12 = 100;//U16
                public const byte vstup_ai13 = 102;//U16
                public const byte heslo = 119;//DWORD
                public const byte adresa = 121;//DWORD
            }

            static void AI()
            {
                string parName = "AI10_1";
                string ref1par = parName + "_ETAL";
                double nameno = 0;

                NastavKomunikaci();

                // Writes 0x11D to the analog period register before the corrections are reset.
                KonfigAnalog(false);

                // Writes 1 to all four correction registers, then stores them and reloads the
                // coefficients with a 2 s pause. The readings below are therefore taken after the
                // corrections have been replaced.
                Modbus.ZapisRegModbusVilda(usbC0, 1, (ushort)regMSP.heslo, AdrModul, (ushort)regMSP.kor_vstup_ai10, SECTION.Tovarni, 2);
                Modbus.ZapisRegModbusVilda(usbC0, 1, (ushort)regMSP.heslo, AdrModul, (ushort)regMSP.kor_vstup_ai11, SECTION.Tovarni, 2);
                Modbus.ZapisRegModbusVilda(usbC0, 1, (ushort)regMSP.heslo, AdrModul, (ushort)regMSP.kor_vstup_ai12, SECTION.Tovarni, 2);
                Modbus.ZapisRegModbusVilda(usbC0, 1, (ushort)regMSP.heslo, AdrModul, (ushort)regMSP.kor_vstup_ai13, SECTION.Tovarni, 2);

                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 2);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true, 2);
                wait.ms(2000);

                MUXNastav(MUX0._6, MUX1._5, MUX2._7, MUX3._7, MUX4._7, MUX5._4, MUX6._2, MUX7._7);
                // The seventh DMUX argument picks the input under test: 1 here, then 2, 3 and 4
                // before the AI11, AI12 and AI13 blocks.
                DMUXNastav(0, 1, 1, 2, 0, 1, 1, 0);
                BINNastav(10);

                // The source's second value takes the levels 0.415, 5.07 and 10.14 for each input.
                // The meter reading at each level is stored in the matching _ETAL row.
                ZNastav(3.6, 0.415);
                MNastav(MERVST._2);
                MCti(out nameno);
                frm.Uloz_do_table(ref1par, nameno.ToString(), 3);

                frm.Blikej_gridem(parName);
                wait.ms(2000);
                // The module is given 2 s after the source change before its input register is
                // read.
                Modbus.CtiRegModbusVilda(usbC0, out nameno, AdrModul, (ushort)regMSP.vstup_ai10, 2);
                // Scales the raw register to the meter's unit: a raw value of 169 gives 169 × 30 /
                // 1000 = 5.07.
                nameno = nameno * 30 / 1000;
                // The module's value is stored together with the name of its reference row, which
                // holds the meter reading taken just before.
                frm.Uloz_do_table(parName, ref1par, nameno.ToString(), 3);

                ref1par = "AI10_12_ETAL";
                frm.Blikej_gridem(ref1par);

                ZNastav(3.6, 5.07);
                MNastav(MERVST._2);
                MCti(out nameno);
                frm.Uloz_do_table(ref1par, nameno.ToString(), 3);

                parName = "AI10_12";
                frm.Blikej_gridem(parName);

                wait.ms(2000);
                Modbus.CtiRegModbusVilda(usbC0, out nameno, AdrModul, (ushort)regMSP.vstup_ai10, 2);
                nameno = nameno * 30 / 1000;
                frm.Uloz_do_table(parName, ref1par, nameno.ToString(), 3);

                ref1par = "AI10_24_ETAL";
                frm.Blikej_gridem(parName);

                ZNastav(3.6, 10.14);
                MNastav(MERVST._2);
                MCti(out nameno);
                frm.Uloz_do_table(ref1par, nameno.ToString(), 3);

                parName = "AI10_24";
                frm.Blikej_gridem(parName);

                wait.ms(2000);
                Modbus.CtiRegModbusVilda(usbC0, out nameno, AdrModul, (ushort)regMSP.vstup_ai10, 2);
                nameno = nameno * 30 / 1000;
                frm.Uloz_do_table(parName, ref1par, nameno.ToString(), 3);

                // Only the input selector changes here; the routing, binary output and meter range
                // set before stay in effect for the remaining inputs.
                DMUXNastav(0, 1, 1, 2, 0, 1, 2, 0);

                ref1par = "AI11_1_ETAL";
                frm.Blikej_gridem(ref1par);

                ZNastav(3.6, 0.415);
                MNastav(MERVST._2);
                MCti(out nameno);
                frm.Uloz_do_table(ref1par, nameno.ToString(), 3);

                parName = "AI11_1";
                frm.Blikej_gridem(parName);

                wait.ms(2000);
                Modbus.CtiRegModbusVilda(usbC0, out nameno, AdrModul, (ushort)regMSP.vstup_ai11, 2);
                nameno = nameno * 30 / 1000;
                frm.Uloz_do_table(parName, ref1par, nameno.ToString(), 3);

                ref1par = "AI11_12_ETAL";
                frm.Blikej_gridem(ref1par);

                ZNastav(3.6, 5.07);
                MNastav(MERVST._2);
                MCti(out nameno);
                frm.Uloz_do_table(ref1par, nameno.ToString(), 3);

                parName = "AI11_12";
                frm.Blikej_gridem(parName);

                wait.ms(2000);
                Modbus.CtiRegModbusVilda(usbC0, out nameno, AdrModul, (ushort)regMSP.vstup_ai11, 2);
                nameno = nameno * 30 / 1000;
                frm.Uloz_do_table(parName, ref1par, nameno.ToString(), 3);

                ref1par = "AI11_24_ETAL";
                frm.Blikej_gridem(ref1par);

                ZNastav(3.6, 10.14);
                MNastav(MERVST._2);
                MCti(out nameno);
                frm.Uloz_do_table(ref1par, nameno.ToString(), 3);

                parName = "AI11_24";
                frm.Blikej_gridem(parName);

                wait.ms(2000);
                Modbus.CtiRegModbusVilda(usbC0, out nameno, AdrModul, (ushort)regMSP.vstup_ai11, 2);
                nameno = nameno * 30 / 1000;
                frm.Uloz_do_table(parName, ref1par, nameno.ToString(), 3);

                DMUXNastav(0, 1, 1, 2, 0, 1, 3, 0);

                ref1par = "AI12_1_ETAL";
                frm.Blikej_gridem(ref1par);

                ZNastav(3.6, 0.415);
                MNastav(MERVST._2);
                MCti(out nameno);
                frm.Uloz_do_table(ref1par, nameno.ToString(), 3);

                parName = "AI12_1";
                frm.Blikej_gridem(parName);

                wait.ms(2000);
                Modbus.CtiRegModbusVilda(usbC0, out nameno, AdrModul, (ushort)regMSP.vstup_ai12, 2);
                nameno = nameno * 30 / 1000;
                frm.Uloz_do_table(parName, ref1par, nameno.ToString(), 3);

                ref1par = "AI12_12_ETAL";
                frm.Blikej_gridem(ref1par);

                ZNastav(3.6, 5.07);
                MNastav(MERVST._2);
                MCti(out nameno);
                frm.Uloz_do_table(ref1par, nameno.ToString(), 3);

                parName = "AI12_12";
                frm.Blikej_gridem(parName);

                wait.ms(2000);
                Modbus.CtiRegModbusVilda(usbC0, out nameno, AdrModul, (ushort)regMSP.vstup_ai12, 2);
                nameno = nameno * 30 / 1000;
                frm.Uloz_do_table(parName, ref1par, nameno.ToString(), 3);

                ref1par = "AI12_24_ETAL";
                frm.Blikej_gridem(parName);

                ZNastav(3.6, 10.14);
                MNastav(MERVST._2);
                MCti(out nameno);
                frm.Uloz_do_table(ref1par, nameno.ToString(), 3);

                parName = "AI12_24";
                frm.Blikej_gridem(parName);

                wait.ms(2000);
                Modbus.CtiRegModbusVilda(usbC0, out nameno, AdrModul, (ushort)regMSP.vstup_ai12, 2);
                nameno = nameno * 30 / 1000;
                frm.Uloz_do_table(parName, ref1par, nameno.ToString(), 3);

                DMUXNastav(0, 1, 1, 2, 0, 1, 4, 0);

                ref1par = "AI13_1_ETAL";
                frm.Blikej_gridem(ref1par);

                ZNastav(3.6, 0.415);
                MNastav(MERVST._2);
                MCti(out nameno);
                frm.Uloz_do_table(ref1par, nameno.ToString(), 3);

                parName = "AI13_1";
                frm.Blikej_gridem(parName);

                wait.ms(2000);
                Modbus.CtiRegModbusVilda(usbC0, out nameno, AdrModul, (ushort)regMSP.vstup_ai13, 2);
                nameno = nameno * 30 / 1000;
                frm.Uloz_do_table(parName, ref1par, nameno.ToString(), 3);

                ref1par = "AI13_12_ETAL";
                frm.Blikej_gridem(ref1par);

                ZNastav(3.6, 5.07);
                MNastav(MERVST._2);
                MCti(out nameno);
                frm.Uloz_do_table(ref1par, nameno.ToString(), 3);

                parName = "AI13_12";
                frm.Blikej_gridem(parName);

                wait.ms(2000);
                Modbus.CtiRegModbusVilda(usbC0, out nameno, AdrModul, (ushort)regMSP.vstup_ai13, 2);
                nameno = nameno * 30 / 1000;
                frm.Uloz_do_table(parName, ref1par, nameno.ToString(), 3);

                ref1par = "AI13_24_ETAL";
                frm.Blikej_gridem(ref1par);

                ZNastav(3.6, 10.14);
                MNastav(MERVST._2);
                MCti(out nameno);
                frm.Uloz_do_table(ref1par, nameno.ToString(), 3);

                parName = "AI13_24";
                frm.Blikej_gridem(parName);

                wait.ms(2000);
                Modbus.CtiRegModbusVilda(usbC0, out nameno, AdrModul, (ushort)regMSP.vstup_ai13, 2);
                nameno = nameno * 30 / 1000;
                frm.Uloz_do_table(parName, ref1par, nameno.ToString(), 3);
            }

            static void AVCC()
            {
                string parName = "AVCC_MIN";

                // Powers up at 3.6 V and routes the AVCC line to the meter. After 500 ms it pulses
                // the AVCC coil, then reads the meter 100 ms later.
                ZNastav(3.6, 0);
                MUXNastav(MUX0._6, MUX1._5, MUX2._0, MUX3._1, MUX4._7, MUX5._7, MUX6._2, MUX7._3);
                DMUXNastav(0, 1, 1, 2, 0, 0, 0, 4);
                BINNastav(08);
                MNastav(MERVST._1);
                wait.ms(500);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.AVCC_Puls, true, 2);
                wait.ms(100);

                double namereno;
                MCti(out namereno);
                frm.Uloz_do_table(parName, namereno.ToString(), 3);
                // One reading fills both the AVCC_MIN and AVCC_MAX rows.
                frm.Uloz_do_table("AVCC_MAX", namereno.ToString(), 3);
            }

            static void KOM485()
            {
                string parName = "KOM_485_TXD_EXT2";
                // Both ports are switched to 57600 baud. DTR is raised on the port passed first to
                // TestKomunikace and lowered on the other, and the roles swap for the second
                // direction.
                usbC0.SetBaud(57600);
                usbC0.SetDtr(true);
                usbC1.SetBaud(57600);
                usbC1.SetDtr(false);

                ZNastav(3.6, 0);
                MUXNastav(MUX0._6, MUX1._5, MUX2._0, MUX3._0, MUX4._4, MUX5._6, MUX6._2, MUX7._0);
                DMUXNastav(0, 1, 0, 1, 0, 0, 0, 0);
                BINNastav(08);

                frm.Uloz_do_table(parName, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                parName = "KOM_TXD1_485";

                frm.Blikej_gridem(parName);

                usbC1.SetDtr(true);
                usbC0.SetDtr(false);

                // The last multiplexer moves from position 0 to 1 for the reverse direction,
                // followed by a 200 ms pause before sending.
                MUXNastav(MUX0._6, MUX1._5, MUX2._0, MUX3._0, MUX4._4, MUX5._6, MUX6._2, MUX7._1);
                wait.ms(200);
                frm.Uloz_do_table(parName, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                // Both ports go back to 38400 baud, the rate Parametry opens usbC0 at, with DTR
                // low on both.
                usbC0.SetBaud(38400);
                usbC1.SetBaud(38400);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
            }

            static void INT_MSP()
            {
                string parName = "/INT_MSP2";
                double i;
                int chyba = 0;

                MNastav(MERVST._1);

                NastavKomunikaci();
                // Up to five attempts, 1 s apart, to write 5 to the wake-up period register; the
                // fifth failure throws. StopTest ends the loop early, and the test then goes on
                // without error.
                for (int pokus = 0; pokus < 5; pokus++)
                {
                    if (frm.StopTest) break;
                    try
                    {
                        Modbus.ZapisRegModbus(usbC0, 5, (ushort)regMSP.heslo, AdrModul, (ushort)regMSP.per_probuzeni_outputs, 1, SECTION.Servisni, 1);
                    }
                    catch (Exception ex)
                    {
                        if (pokus == 4) throw new Exception("MSP na usbC0 nekomunikuje");
                        wait.s(1);
                        continue;
                    }
                    break;
                }

                // With the coil off, the reading must fall in the 2–4 window; with it on, in the
                // 0–0.8 window. Each failure adds to chyba, so OK needs both readings in range.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.INTMspZapVyp, (ushort)regMSP.heslo, SECTION.Tovarni, false, 2);

                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);
                if (!CekejNaInterval(out i, 2, 4, 200, 5000))
                    chyba++;

                NastavKomunikaci();
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.INTMspZapVyp, (ushort)regMSP.heslo, SECTION.Tovarni, true, 2);

                // The routing is set again after the second NastavKomunikaci call, before the
                // second reading is taken.
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);
                if (!CekejNaInterval(out i, 0, 0.8, 200, 5000))
                    chyba++;

                frm.Uloz_do_table(parName, chyba > 0 ? "ERR" : "OK");
            }

            /// <summary>
            /// Writes 0 when nemerit is true and 0x11D otherwise, trying up to five times and
            /// throwing on the fifth failure. StopTest ends the retries, but the EEPROM store and
            /// coefficient reload below still run.
            /// </summary>
            static void KonfigAnalog(bool nemerit)
            {
                long dataReg = 0x11D;
                if (nemerit) dataReg = 0;

                for (int i = 0; i < 5; i++)
                {
                    if (frm.StopTest) break;
                    try
                    {
                        Modbus.ZapisRegModbus(usbC0, dataReg, (ushort)regMSP.heslo, AdrModul, (ushort)regMSP.konfig_anal_per, 1, SECTION.Servisni, 1);
                    }
                    catch (Exception ex)
                    {
                        if (i == 4) throw new Exception("MSP na usbC0 nekomunikuje");
                        wait.s(1);
                        continue;
                    }
                    break;
                }

                // Each coil is followed by a 300 ms pause before the next command.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 2);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true, 2);
                wait.ms(300);
            }
        }
    }
}
