/*
 * Runs two checks on one module through the tester hardware and two USB serial ports, writing each
 * result into the form's parameter table. RS485 switches the modem to 4800 Bd and then to 38400 Bd
 * with PrepModemBd. At each rate it sets both ports to match, and it records OK only if the ATE0
 * exchange succeeds at both rates. _1WIRE resets the module over Modbus on usbC1 and reads its
 * current, temperature and supply registers. It stores each module reading next to a reading taken
 * by the tester itself. Both methods rely on the shared static usbC0, usbC1, frm and tester
 * members.
 */
using System;
using MODBUS;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class AMR1_d_zakladni_MOLEX
        {
            static bool ver_hw_6 = false;
            /// <summary>
            /// These are AT command strings. ATE0 turns off command echo, so the reply holds only
            /// the result code, and OK is the result text expected back.
            /// </summary>
            static string  ATE0 = "ATE0" ;
            /// <summary>
            /// AT+IPR= takes a baud rate appended to it, AT&amp;W stores the current settings,
            /// AT+CGSN asks for the IMEI and AT+CGMR asks for the firmware revision.
            /// </summary>
            static string ATBAUD = "AT+IPR=";
            static string ATW = "AT&W";
            static string OK = "OK";
            static string IMEI = "AT+CGSN";
            static string FW = "AT+CGMR" ;
            static string FWVER  = "S/W v";

            private static void RS485()
            {
                string parametr = "RS485";

                //4800Bd
                if (!PrepModemBd(usbC1, 4800, 38400, 4800, 115200))
                    throw new Exception("Nepodařilo se přepnout modem na 4800Bd");

                //AT test rychlosti komunikace rychlosti 4800Bd
                MUXNastav(Tester.MUX0.C_OUT1_EDT_RX, Tester.MUX1.EDT_INIC_GND, Tester.MUX2.OFF, Tester.MUX3.R1_ZAT_ON, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.ZDROJ_9V, Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                // Both ports are set to the rate the modem was just switched to, so the ATE0
                // exchange below runs at that rate.
                usbC0.SetBaud(4800);
                usbC0.SetDtr(true);
                usbC1.SetBaud(4800);
                usbC1.SetDtr(true);
                MonitorPrint("\r\n==========\r\ntest komunikace 4800");
                // The 4800 Bd result seeds test, and the 38400 Bd result is ANDed into it below. A
                // failure at either rate therefore stores ERR for the single RS485 row.
                bool test = ModemAnswer(usbC0, usbC0, ATE0, OK, 5);

                //38400Bd
                if (!PrepModemBd(usbC1, 38400, 4800, 38400, 115200))
                    throw new Exception("Nepodařilo se přepnout modem na 38400Bd");


                //AT test rychlosti komunikace rychlosti 38400Bd
                MUXNastav(Tester.MUX0.C_OUT1_EDT_RX, Tester.MUX1.EDT_INIC_GND, Tester.MUX2.OFF, Tester.MUX3.R1_ZAT_ON, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.ZDROJ_9V, Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                usbC0.SetBaud(38400);
                usbC0.SetDtr(true);
                usbC1.SetBaud(38400);
                usbC1.SetDtr(true);
                MonitorPrint("\r\n==========\r\ntest komunikace 38400");
                test &= ModemAnswer(usbC0, usbC0, ATE0, OK, 5);

                frm.Uloz_do_table(parametr, test ? "OK" : "ERR");

            }


            //////////////////////////
            /// 1W proudový odběr ///
            /// ///////////////////
            private struct regMSP
            {
                /// <summary>
                /// Register numbers of the module read and written over Modbus.
                /// </summary>
                public const byte ident_modulu = 0;
                public const byte c_revize = 1;
                public const byte vyr_c = 2;
                public const byte typ_bat = 10;
                public const byte max_kapac_typ1 = 11;
                public const byte max_kapac_typ2 = 13;
                public const byte min_kapac = 15;
                public const byte samovybijeni_typ1 = 17;
                public const byte samovybijeni_typ2 = 18;
                public const byte status_okam = 29;
                public const byte kapac_bat_procenta_cteni = 30;
                public const byte napaj_napeti = 32;
                public const byte teplota = 33;
                /// <summary>
                /// okam_proud, teplota and napaj_napeti are the registers _1WIRE reads, each as a
                /// single register.
                /// </summary>
                public const byte okam_proud = 34;
                public const byte prumer_proud = 35;
                public const byte kapac_bat_Ah_cteni = 36;
                public const byte status_DS2756 = 38;
                public const byte heslo = 49;
                public const byte adresa = 51;
            }

            /// <summary>
            /// proudový odběr v klidu, při zatížení a za 1S
            /// </summary>
            private static void _1WIRE()
            {
                // parametr is reused for each table row in turn. I_1W is reused for several
                // readings, including the tester's voltage reading at the end.
                string parametr = "I_1W";
                double I_1W = 0.000;
                long _reg = 0;

                // usbC1 carries the Modbus traffic to the module at 38400 Bd, with DTR held low.
                usbC1.SetBaud(38400);
                usbC1.SetDtr(false);

                ZNastav(7, 0);
                // Idle setup for the unloaded reading: ZNastav(7, 0), with MUX4 and MUX5 on their
                // load-off selections and no load on MUX2.
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.R2_ZAT_OFF, Tester.MUX5.R1_ZAT_OFF, Tester.MUX6.ZDROJ_9V, Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 5, 7, 0);

                wait.ms(1000);
   
                // Up to five reset attempts, 300 ms apart. A Modbus exception retries, the fifth
                // failure throws, and a successful reset leaves the loop. A stop request also
                // leaves the loop without a reset, and the register read below still runs.
                for (int i = 0; i < 5; i++)
                {
                    if (frm.StopTest)
                        break;

                    try
                    {
                        //reset modulu
                        Modbus.FSCoilModbus(usbC1, AdrModul, CA.ResetSlaby, true, 1);
                        wait.ms(300);
                    }
                    catch (Exception) 
                    { 
                        if (i == 4) throw new Exception("MSP na usbC1 nekomunikuje");
                        wait.ms(300); 
                        continue; 
                    }
                    break;
                }

                // Reads one register into _reg. The cast takes its low 16 bits as an unsigned
                // count, so a raw 1000 gives 1000 × 0.00013298 = 0.13298.
                Modbus.CtiRegModbus(usbC1, out _reg, AdrModul, regMSP.okam_proud, 1, 2);
                I_1W = 0.00013298 * (ushort)_reg;

                frm.Uloz_do_table(parametr, I_1W.ToString(), 3);

                //##################################################################################
                parametr = "I_ETAL_Z";
                frm.Blikej_gridem(parametr);
             
                // Loaded setup: ZNastav(7, 3.5), with R1_ZAT_ON selected on MUX2 and the meter set
                // by MNastav to PROUD_2A.
                ZNastav(7, 3.5);
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.R1_ZAT_ON, Tester.MUX3.OFF, Tester.MUX4.R2_ZAT_OFF, Tester.MUX5.R1_ZAT_OFF, Tester.MUX6.ZDROJ_9V, Tester.MUX7.OFF);
                DMUXNastav(0, 0, 3, 0, 0, 5, 7, 0);
                MNastav(Tester.MERVST.PROUD_2A, 0);

                wait.ms(1000);

                // CtiPrumer fills I_1W from the tester meter, using 200 and 2000 as its arguments.
                // The sign is flipped before storing, so a reading of -0.35 is saved as 0.35.
                CtiPrumer(out I_1W, 200, 2000);
                frm.Uloz_do_table(parametr, (I_1W * -1).ToString(), 3);

                //##################################################################################
                parametr = "I_1W_Z";

                frm.Blikej_gridem(parametr);

                // This repeats the reset-and-retry sequence with the load now connected, so the
                // module's own current reading is taken under the same setup as the reference.
                for (int i = 0; i < 5; i++)
                {
                    if (frm.StopTest)
                        break;

                    try
                    {
                        //reset modulu
                        Modbus.FSCoilModbus(usbC1, AdrModul, CA.ResetSlaby, true, 1);
                        wait.ms(300);
                    }
                    catch (Exception) 
                    { 
                        if (i == 4) throw new Exception("MSP na usbC1 nekomunikuje");
                        wait.ms(300); 
                        continue; 
                    }
                    break;
                }

                Modbus.CtiRegModbus(usbC1, out _reg, AdrModul, regMSP.okam_proud, 1, 2);
                I_1W = 0.00013298 * (ushort)_reg;
                // I_ETAL_Z is passed alongside the value, which pairs the module's reading with
                // the tester reference just stored.
                frm.Uloz_do_table(parametr, "I_ETAL_Z", I_1W.ToString(), 3);

                parametr = "T_ETAL";
                frm.Blikej_gridem(parametr);

                //teploměr - modul
                double T_ETAL;

                // The tester reading is followed by ChybaTester before the value is stored with 2
                // as the last argument.
                T_ETAL = tester.TeplCti();
                ChybaTester();
                frm.Uloz_do_table(parametr, T_ETAL.ToString(), 2);

                parametr = "T_1W";
                frm.Blikej_gridem(parametr);

                Modbus.CtiRegModbus(usbC1, out _reg, AdrModul, regMSP.teplota, 1, 2);
                // The scale is 0.125 per count, so a raw 200 gives 25.0.
                double T_1W = 0.125 * (ushort)_reg;
                frm.Uloz_do_table(parametr, "T_ETAL", T_1W.ToString(), 2);

                //nápájecí napětí modulu
                parametr = "U_ETAL";
                frm.Blikej_gridem(parametr);

                // The module's supply register is read while the loaded setup is still connected,
                // before the tester switches to TP5. The scale is 0.015616 per count, so a raw 640
                // gives 9.99424.
                Modbus.CtiRegModbus(usbC1, out _reg, AdrModul, regMSP.napaj_napeti, 1, 2);
                double U_ETAL = 0.015616 * (ushort)_reg;

                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.TP5, Tester.MUX5.OFF, Tester.MUX6.ZDROJ_9V, Tester.MUX7.OFF);
         
                DMUXNastav(0, 0, 0, 0, 3, 0, 1, 0);
                MNastav(Tester.MERVST.NAPETI_32V, 0);

                wait.ms(1000);

                // The tester's reading on TP5 goes into the reused I_1W and is stored as U_ETAL.
                // The module's own reading, held in the variable U_ETAL, is stored as U_1W with
                // U_ETAL named alongside.
                CtiPrumer(out I_1W, 200, 2000);
                frm.Uloz_do_table(parametr, I_1W.ToString(), 3);
                frm.Uloz_do_table("U_1W", "U_ETAL", U_ETAL.ToString(), 3);


            }

        }
    }
}
