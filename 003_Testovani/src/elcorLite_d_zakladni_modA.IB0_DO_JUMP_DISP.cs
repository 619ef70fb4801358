/*
 * Drives a test fixture over Modbus-addressed boards M01A and M01B and talks to the device on
 * usbC1 through the PELMELIO driver. Each check writes a measured number or an OK/ERR verdict to
 * the form table under its test name, and the same number often goes under both a _MIN and a _MAX
 * name. IB0_TXD_RXD calibrates the internal temperature, takes counter differences on the DI
 * inputs and probes the buses, piezo, COM ports and battery current. DO_JUMP runs only when its
 * checkbox is ticked. DISP_G and DISP_S ask the operator to confirm the display, then test the
 * keys and battery current. Before each new routing, steps usually disable both DMUX boards and
 * set every MUX to OFF.
 */
using System;
using System.Text;
using System.Windows.Forms;

using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        #region EL-LITE 3 DIN ZÁKLADNÍ MODUL VARIANTA A a B

        public static partial class elcorLite_d_zakladni_modA
        {
            // Routes of the M01A/M01B DMUX channels: DO_SIGNAL leaves a channel on its signal (0, as in DMUXNastav(0, ...)).
            const ushort DO_SIGNAL = 0, DO_DI1 = 1, DO_Piezo = 1, DO_24VDL = 1;
			#region IB0_TXD_RXD

            /// <summary>
            /// Runs as one long sequence in a fixed order. The calibration and restart must come
            /// before ReadParam at 68, because param from that call is reused by every later
            /// ReadOkamHodnoty in this method. Only the try blocks shown catch exceptions, so any
            /// other failing driver call ends the whole sequence.
            /// </summary>
            static void IB0_TXD_RXD()
            {
                //nastav DIP 7, rele 1, vinout 0 (Texas 40000), NC kontakt 8
                //6 - 3-8, IC40-3
                byte[] write2 = new byte[] { 0x00, 0x00, 0xF8, 0x03, 0x00, 0x00, 0x00, 0x01 };
                // Single zero byte sent with TEST_CELKOVY; the reply is judged by its bytes 1 and
                // 2.
                byte[] write3 = new byte[] { 0x00 };
                // Starts empty so the Length test after the retry loop means "no reply". It is
                // reset to empty between checks.
                Byte[] writeIa = new Byte[0];

                OdpojSignal();

                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.OFF, //TXD,RTS4,TP4-5,RS485-RXD,TxdIr
                    MUX5.Rxd5, MUX6.OFF, MUX7.OFF);

                DMUXNastav(DO_SIGNAL, DO_SIGNAL, DO_SIGNAL, DO_SIGNAL, DO_SIGNAL, //TXD,RTS4,TP4-5,RS485-RXD,TxdIr              
                            5, DO_SIGNAL, DO_SIGNAL, ModbusPPZ.ADDR.M01A);

                //IC40 - nastaveni
                //2.ADDR =>  Signal, Signal, Signal, Signal, Signal, Signal, Signal, Signal
                BINNastav(BINPIN._8, true, ModbusPPZ.ADDR.M01B);//8 rele
                // Pin _8 on M01B stays on for one second before it is cleared at 43.
                wait.ms(1000);

                BINNastav(BINPIN._8, false, ModbusPPZ.ADDR.M01B);//rele zpet OFF

                // Powers the sources with 3.58 and 0.0 before the first device session.
                Zapni_zdroje(3.58, 0.0);

                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.OFF, //TXD,RTS4,TP4-5,RS485-RXD,TxdIr
                     MUX5.OFF, MUX6.OFF, MUX7.OFF);

                // One-second pause after the MUX reset, before HIE communication is set up.
                wait.ms(1000);
                NastavKomunikaciHIE();
                MonitorPrint("\r\nStart Kalibrace interni teploty");

                
                // The reading is narrowed to float and then widened back, so teplot keeps only
                // float precision. That same value is sent with the calibration command.
                double teplot = (float)TeplCti();
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC1,VYROBNI_PRIKAZ.TESTER_KALIBRACE_TEPLOTY,(float)teplot);
                // Stores the reading ±1 as INT_TEMP_MIN/MAX; a reading of 23.4 gives 22.4 and
                // 24.4.
                ZapisHodnotu("INT_TEMP_MIN", teplot - 1.0f, 1);
                ZapisHodnotu("INT_TEMP_MAX", teplot + 1.0f, 1);
                wait.ms(300);
                // Restarts the device so the calibration takes effect. The 2 s wait gives it time
                // before the next NastavKomunikaciHIE.
                Restart_device();
                wait.ms(2000);
                MonitorPrint("\r\nEnd Kalibrace interni teploty");

                //kontrola kalibrace interni teploty
                NastavKomunikaciHIE();

                // TESTER_KONEC_MODE is sent first, then the parameter table is read once and an
                // initial okam snapshot is taken from it.
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.TESTER_KONEC_MODE);
                param = PELMELIO.Pelmelio.ReadParam(usbC1, DevField.ALL_DEV_FLDS, paramKonst);
                okam = PELMELIO.Pelmelio.ReadOkamHodnoty(usbC1, param, 3);

                double di1_lf, di2_lf, di3_lf;
                // Baseline counters for DI1..DI3 are read before any stimulus. The LF results
                // below are differences from these values.
                di1_lf = PELMELIO.Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 1); //D1_LF
                di2_lf = PELMELIO.Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 2); //D2_LF
                di3_lf = PELMELIO.Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 3); //D3_LF

                //Closed = P1=Vcc, P0=GND  LOW.66Hz, OK
                Testy.DMUXEnable(ModbusPPZ.ADDR.M01A,false);
                // Both DMUX boards are disabled before the MUX and DMUX are changed, so no channel
                // from the previous step stays connected during the switch.
                Testy.DMUXEnable(ModbusPPZ.ADDR.M01B,false);

                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.OFF, //TXD,RTS4,TP4-5,RS485-RXD,TxdIr
                     MUX5.OFF, MUX6.Encoder, MUX7.OFF);                         //7 = M02B
                // Only the seventh DMUX channel gets value 7; all the others stay on DO_SIGNAL.
                DMUXNastav(DO_SIGNAL, DO_SIGNAL, DO_SIGNAL, DO_SIGNAL,        DO_SIGNAL, DO_SIGNAL, 7, DO_SIGNAL, ModbusPPZ.ADDR.M01A);
                wait.ms(100);
                //IC40 - nastaveni IC40-2 5.adr, 3-8 => 8, 1-3 =>7=Encoder, 9=DI1/P1, 10=DI2/P2, 11=DI3/P3 
                BINNastav(BINPIN._1024, false, ModbusPPZ.ADDR.M01A); //9    DI_x/P0=GND, P1=P2=P3=VCC = closed LF
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.OFF, //TXD,RTS4,TP4-5,RS485-RXD,TxdIr
                     MUX5.OFF, MUX6.Moc, MUX7.OFF);            //6 = M02A            

                // Three seconds let the inputs count in the new state before the device is queried
                // again.
                wait.s(3);

                NastavKomunikaciHIE();
                // Reads the values twice, 500 ms apart. Only the second snapshot feeds the
                // calculations below.
                okam = PELMELIO.Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
                wait.ms(500);
                okam = PELMELIO.Pelmelio.ReadOkamHodnoty(usbC1, param, 3);

                string nazev;
                nazev = "DI1_LF";
                double di1_lf1 = PELMELIO.Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 1); //D1_LF
                // DI1_LF is the count gained since the baseline. A baseline of 120 with a new
                // reading of 120 stores 0.
                frm.Uloz_do_table(nazev, (di1_lf1 - di1_lf).ToString(), 3);
                //4data OK => 0Hz
                nazev = "DI2_LF";
                double di2_lf1 = PELMELIO.Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 2); //D2_LF
                frm.Uloz_do_table(nazev, (di2_lf1 - di2_lf).ToString(), 3);
                nazev = "DI3_LF";
                double di3_lf1 = PELMELIO.Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 3); //D3_LF
                frm.Uloz_do_table(nazev, (di3_lf1 - di3_lf).ToString(), 3);

                //Open = P1=Vcc, P0=gen 5V_100Hz  HIGH.100Hz, OK
                Testy.DMUXEnable(ModbusPPZ.ADDR.M01A,false);
                Testy.DMUXEnable(ModbusPPZ.ADDR.M01B,false);

                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.OFF, //TXD,RTS4,TP4-5,RS485-RXD,TxdIr
                      MUX5.OFF, MUX6.Encoder, MUX7.OFF);                         //7 = M02B
                DMUXNastav(DO_SIGNAL, DO_SIGNAL, DO_SIGNAL, DO_SIGNAL,        DO_SIGNAL, DO_SIGNAL, 7, DO_SIGNAL, ModbusPPZ.ADDR.M01A);
                wait.ms(100);
                //IC40 - nastaveni IC40-2 5.adr, 3-8 => 8, 1-3 =>7=Encoder, 9=DI1/P1, 10=DI2/P2, 11=DI3/P3 
                BINNastav(BINPIN._1024, true, ModbusPPZ.ADDR.M01A);//9     DI_x/P0=100Hz P1=Vcc,  P2=Vcc,   P3=Vcc
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.OFF, //TXD,RTS4,TP4-5,RS485-RXD,TxdIr
                     MUX5.OFF, MUX6.Moc, MUX7.OFF);            //6 = M02A            

                // Same three-second counting window as in the LF phase.
                wait.s(3);

                NastavKomunikaciHIE();
                okam = PELMELIO.Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
                wait.ms(500);
                okam = PELMELIO.Pelmelio.ReadOkamHodnoty(usbC1, param, 3);

                nazev = "DI1_HF";
                // The variable is overwritten with the new reading minus the post-LF reading, so
                // HF counts only the HF phase. A reading of 120 after LF and 420 now stores 300.
                di1_lf1 = PELMELIO.Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 1) - di1_lf1; //D1_LF;
                frm.Uloz_do_table(nazev, di1_lf1.ToString(), 3);
                //4data OK => 0Hz
                nazev = "DI2_HF";
                di2_lf1 = PELMELIO.Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 2) - di2_lf1; //D2_LF;
                frm.Uloz_do_table(nazev, di2_lf1.ToString(), 3);
                nazev = "DI3_HF";
                di3_lf1 = PELMELIO.Pelmelio.ActualValue(okam, (TYP)OPERACE_TEST_MODULU, 3) - di3_lf1; //D3_LF;
                frm.Uloz_do_table(nazev, di3_lf1.ToString(), 3);
                

                nazev = "DI_GND_MIN";
                Testy.DMUXEnable(ModbusPPZ.ADDR.M01A,false);
                Testy.DMUXEnable(ModbusPPZ.ADDR.M01B,false);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.Io1, MUX4.OFF, //TXD,RTS4,TP4-5,RS485-RXD,TxdIr
                     MUX5.OFF, MUX6.GND, MUX7.OFF); 
                // Only the fourth DMUX channel leaves DO_SIGNAL (DO_DI1), matching MUX3.Io1 above.
                DMUXNastav(DO_SIGNAL, DO_SIGNAL, DO_SIGNAL, DO_DI1, DO_SIGNAL, DO_SIGNAL, DO_SIGNAL, DO_SIGNAL, ModbusPPZ.ADDR.M01A);

                wait.ms(100);
                // Range VAHA1 with argument 1 is selected 100 ms after routing and before the
                // single MCti reading.
                Testy.MNastav(MERVST.VAHA1, 1);
                Testy.MCti(out di1_lf1);
                frm.Uloz_do_table(nazev, di1_lf1.ToString(), 0);
                frm.Uloz_do_table("DI_GND_MAX", di1_lf1.ToString(), 0);
                
                NastavKomunikaciHIE();

                nazev = "IB0_TXD_RXD";
                // Up to 10 requests are sent, with 500 ms between empty replies. An exception from
                // ProtPelmelio is not caught here.
                for (int i = 0; i < 10; i++)
                {
                    writeIa = PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.REQ_PARAMETERS, PELMELIO.HESLO_ELG.Uplne, write2, 3500, 3);
                    if (writeIa.Length > 0)
                    {
                        break;
                    }
                    else
                    {
                        wait.ms(500);
                    }
                }
                // OK as soon as any attempt returned at least one byte.
                frm.Uloz_do_table(nazev, writeIa.Length > 0 ? "OK" : "ERR");
                writeIa = new byte[0]; 
               
                nazev = "I2C0_TEMP";
                bool Ok1 = false;
                // Up to 5 EEPROM reads. An exception is swallowed and followed by a 500 ms pause.
                // A reply of 200 bytes or fewer retries at once, without waiting.
                for (int i = 0; i < 5; i++) 
                {
                    try
                    {
                        // Reset on every pass, so Ok1 reflects only the last attempt.
                        Ok1 = false;
                        PELMELIO.Pelmelio.ReadEEPROM(usbC1, out writeIa, 0x01, 0x0000, 3, 0x0100); //precte EEPROM
                        if(writeIa.Length > 200)
                        {                                
                            Ok1 = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        wait.ms(500);
                    }
                }
                frm.Uloz_do_table(nazev, Ok1 ? "OK" : "ERR");
                writeIa = new byte[0];
                
                nazev = "I2C1_BATM";
                // The battery-level command passes only when reply byte 0 equals 1.
                writeIa = PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.TESTER_UROVEN_BATERIE);
                frm.Uloz_do_table(nazev, writeIa[0].Equals(1) ? "OK" : "ERR");
                writeIa = new byte[0];

                nazev = "I2C2_KLAV";
                writeIa = PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.TEST_CELKOVY, PELMELIO.HESLO_ELG.Uplne, write3, 3500, 3);
                // Both key bytes 1 and 2 must differ from 0xFF for OK.
                frm.Uloz_do_table(nazev, writeIa[1] != 0xFF && writeIa[2] != 0xFF ? "OK" : "ERR");
                writeIa = new byte[0];

                nazev = "PIEZO_MIN";
                // Piezo routing: DO_Piezo and DO_24VDL are both 1, so channels two and eight are
                // switched while the rest stay on DO_SIGNAL.
                MUXNastav(MUX0.OFF, MUX1.Vbm, MUX2.OFF, MUX3.OFF, MUX4.Aku, //TXD,RTS4,TP4-5,RS485-RXD,TxdIr
                     MUX5.Vcc, MUX6.GND, MUX7.Alarm);
                DMUXNastav(DO_SIGNAL, DO_Piezo, DO_SIGNAL, DO_SIGNAL, DO_SIGNAL,
                            DO_SIGNAL, DO_SIGNAL, DO_24VDL, ModbusPPZ.ADDR.M01A);
                Testy.MNastav(MERVST.VAHA2, 0);//PIEZO MIN

                // The piezo command is sent after range VAHA2 is selected, so the wait below can
                // catch the signal.
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC1,VYROBNI_PRIKAZ.TESTER_TEST_PIEZO);

                // Waits for the piezo reading. The arguments are a 5000 window and 100 as the last
                // parameter.
                Testy.CekejNaInterval(nazev,out di2_lf1,3,100,5000, 100);                            

                frm.Uloz_do_table(nazev, di2_lf1.ToString(), 2);
                frm.Uloz_do_table("PIEZO_MAX", di2_lf1.ToString(), 2);


                nazev = "COM0_TXD_RXD";
                // The COM0 check is judged only by whether the PING throws. The returned bytes are
                // not inspected.
                NastavKomunikaciCOM0();
                try
                {
                    PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.PING, PELMELIO.HESLO_ELG.Uplne, null, 3000, 0x09);
                    frm.Uloz_do_table(nazev, "OK");
                }
                catch (Exception e1)
                {
                    frm.Uloz_do_table(nazev, "ERR");
                }

                nazev = "VBATM_P_MIN";
                // Switches back to HIE and reads the parameters again, because the COM0 step
                // changed the link.
                NastavKomunikaciHIE();

                param = PELMELIO.Pelmelio.ReadParam(usbC1, DevField.ALL_DEV_FLDS, paramKonst);
                okam = PELMELIO.Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
                // Value 5 of the EID_STATUS group, marked as the parallel battery voltage.
                di2_lf1 = PELMELIO.Pelmelio.ActualValue(okam, TYP.EID_STATUS, 5); //PARALELNI BATERIE

                frm.Uloz_do_table(nazev, di2_lf1.ToString(), 2);
                frm.Uloz_do_table("VBATM_P_MAX", di2_lf1.ToString(), 2);
                
                // The COM1 test is skipped for mod "L". "A" uses RS485 and "B" uses RS232; any
                // other mod pings over the HIE link set at 246.
                if (!frm.mod.Equals("L"))
                {
                                nazev = "COM1_TXD_RXD";
                                // ZNastav(3.58, 5) is applied and pin _2 on M01B is set only for
                                // the COM1 ping. Pin _2 is cleared again at 265.
                                ZNastav(3.58, 5);
                                Testy.BINNastav(BINPIN._2, true, ModbusPPZ.ADDR.M01B);

                                NastavKomunikaciHIE();
                                // The end-of-test-mode command is repeated before the port switch;
                                // the trailing comment ties it to restoring full current draw.
                                PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.TESTER_KONEC_MODE); //obnoveni maximalního odběru elektroniky

                                if (frm.mod.Equals("A")) //rs485
                                    NastavKomunikaciCOM1_RS485();
                                else if (frm.mod.Equals("B")) //232
                                    NastavKomunikaciCOM1_RS232();

                                string writeReada;
                                try
                                {
                                    // As with COM0, OK means only that the PING returned without
                                    // an exception.
                                    PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.PING, PELMELIO.HESLO_ELG.Uplne, null, 2000, 0x03);
                                    writeReada = "OK";
                                }
                                catch (Exception e1)
                                {
                                    writeReada = "ERR";
                                }
                                frm.Uloz_do_table(nazev, writeReada);
                            Testy.BINNastav(BINPIN._2, false, ModbusPPZ.ADDR.M01B);
                        }

                nazev = "INT_TEMP_MIN";//"INT_TEMP";
                NastavKomunikaciHIE();
                // If the read fails, 0.0 is stored as the internal temperature, so the step still
                // writes a result. It reuses param from the earlier ReadParam.
                try
                {
                    okam = PELMELIO.Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
                    di2_lf1 = PELMELIO.Pelmelio.ActualValue(okam, TYP.EID_STATUS, 3); //INTERNI TEPLOTA
                }
                catch (Exception)
                {
                    di2_lf1 = 0.0;
                }

                frm.Uloz_do_table(nazev, di2_lf1.ToString(), 1);
                frm.Uloz_do_table("INT_TEMP_MAX", di2_lf1.ToString(), 1);
               
                nazev = "BAT_IKL_MIN";
                // The processor is put to sleep before the idle battery current is measured, with
                // 200 ms to settle.
                UspiProcesor(usbC1);
                wait.ms(200);

                Testy.DMUXEnable(ModbusPPZ.ADDR.M01A,false);
                Testy.DMUXEnable(ModbusPPZ.ADDR.M01B,false);

                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.OFF, //TXD,RTS4,TP4-5,RS485-RXD,TxdIr
                      MUX5.OFF, MUX6.OFF, MUX7.OFF);         
                // MOC is set, then 100 ms later MOC_ERR is cleared, then ZNastav(3.6, 0). DISP_G
                // and DISP_S repeat this order.
                BINNastav(BINPIN.MOC, true, ModbusPPZ.ADDR.M01A);//8          Moc
                wait.ms(100);
                BINNastav(BINPIN.MOC_ERR, false, ModbusPPZ.ADDR.M01A);// 16   nastav moc
                ZNastav(3.6, 0);
                
                wait.ms(200);
                Testy.MNastav(MERVST.VAHA0, 0);
                // The value from CekejNaInterval is discarded. CtiPrumer(100, 500) produces the
                // number that is stored.
                Testy.CekejNaInterval(nazev,out di2_lf1,3,100,15000, 3000);                
                Testy.CtiPrumer(out di2_lf1,100,500);
                frm.Uloz_do_table(nazev, di2_lf1.ToString(), 0);

                frm.Uloz_do_table("BAT_IKL_MAX", di2_lf1.ToString(), 0);
                                
                // Ends by disconnecting the signals, like the other routines in this class.
                OdpojSignal();//V1.00a
            }
            #endregion

			#region DO_JUMP

            /// <summary>
            /// Does nothing unless the checkbox named checkBoxJumperDout, found anywhere under
            /// flowLayoutPanel1, is checked.
            /// </summary>
            static void DO_JUMP() //kontrola jump pro externi zdroj
            {
                if (((CheckBox)frm.flowLayoutPanel1.Controls.Find("checkBoxJumperDout", true)[0]).Checked)
                {
                    OdpojSignal();
                    string nazev = "DO_JUMP_MIN";
                    double di2_lf1;
                    // V24INV on M01B stays set for the whole measurement and is cleared at 329.
                    // The 5 s wait lets the output settle first.
                    BINNastav(BINPIN.V24INV, true, ModbusPPZ.ADDR.M01B); //jumper

                    wait.s(5);
                    MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.Encoder, MUX3.OFF, MUX4.OFF, //TXD,RTS4,TP4-5,RS485-RXD,TxdIr
                         MUX5.OFF, MUX6.GND, MUX7.OFF);
                    // Unlike the other routines, the DMUX reset here targets M01B, with every
                    // channel on DO_SIGNAL.
                    DMUXNastav(DO_SIGNAL, DO_SIGNAL, DO_SIGNAL, DO_SIGNAL,
                                DO_SIGNAL, DO_SIGNAL, DO_SIGNAL, DO_SIGNAL, ModbusPPZ.ADDR.M01B);                    
                    Testy.MNastav(MERVST.VAHA2, 0);
                    // Waits up to the 5000 window for a VAHA2 reading; the last argument is 300
                    // here.
                    Testy.CekejNaInterval(nazev, out di2_lf1, 3, 100, 5000, 300);
                    frm.Uloz_do_table(nazev, di2_lf1.ToString(), 2);
                    frm.Uloz_do_table("DO_JUMP_MAX", di2_lf1.ToString(), 2);
                    BINNastav(BINPIN.V24INV, false, ModbusPPZ.ADDR.M01B);
                    OdpojSignal();
                }
            }
            #endregion

			#region DISP_G

            /// <summary>
            /// Powers the module, has the operator confirm the graphic display, then tests the keys
            /// and records the average and low-battery currents. A rejected display throws and
            /// skips every later step.
            /// </summary>
            static void DISP_G()
            {
                OdpojSignal();
                // The VCC capacitors are discharged before the sources are switched on at 3.58 V.
                VybijKondyVCC();
                Zapni_zdroje(3.58, 0);

                // LOCK is cleared and the module is given 12 s before the display check.
                BINNastav(BINPIN.LOCK, false, ModbusPPZ.ADDR.M01A);//9     BAT IKLIDOVANI/LOCK P1=Low Baterie
                wait.ms(12000);//12s

                string nazev;
                nazev = "DISP_TEST_G";
                // The display dialog runs only when Partner_modul is false. Otherwise the code
                // goes straight to the key test.
                if(!Partner_modul)
                {
                    //Dekuji dekuji.WAV zvuk testu displeje	V1.03c
                    GenDB.DB.Zahraj(GenDB.DB.TypHlasky.NES_DISP_OK);
                    //Uloží stručné info do tabulky
                    formObrazek = new FormObrazek("ElcorLite displej, Test Modulu", Application.StartupPath + "\\Images\\elcor3_d_zakladni_displej.png");
                    formObrazek.ShowDialog();
                    // stav false, meaning the operator rejected the picture, throws "Chyba
                    // displeje". DISP_TEST_G is written only on acceptance.
                    if (!formObrazek.stav)
                        throw new Exception("Chyba displeje");
                    frm.Uloz_do_table(nazev, "OK"); //závěrečný výsledek
                }

                nazev = "TEST_KLAV_G";
                //Stistek tlacitek => F5            |운     F3 _ _|       F4|운   
                //podminka Writing =0xFF
                byte[] write3 = new byte[] { 0x00 };
                double di1_lf1;
                NastavKomunikaciHIE();
                // SVETLO is set on M01B only while TEST_CELKOVY runs, and it is cleared right
                // after the reply.
                Testy.BINNastav(BINPIN.SVETLO, true, ModbusPPZ.ADDR.M01B);//11  SVETLO
                byte[] writeReadb = PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.TEST_CELKOVY, PELMELIO.HESLO_ELG.Uplne, write3, 3500, 0x03);
                // Same key rule as I2C2_KLAV: bytes 1 and 2 must not be 0xFF.
                frm.Uloz_do_table(nazev, writeReadb[1] != 0xFF && writeReadb[2] != 0xFF ? "OK" : "ERR");
                writeReadb = new byte[0];
                Testy.BINNastav(BINPIN.SVETLO, false, ModbusPPZ.ADDR.M01B);//11 SVETLO
                
                //s okamit_stav_bat == 2 check 3.58V a závěrečný výsledek

                nazev = "I_BAT_AVG_G_MIN";//"I_BAT_AVG";
                Testy.DMUXEnable(ModbusPPZ.ADDR.M01A,false);
                Testy.DMUXEnable(ModbusPPZ.ADDR.M01B,false);

                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.OFF, //TXD,RTS4,TP4-5,RS485-RXD,TxdIr
                      MUX5.OFF, MUX6.OFF, MUX7.OFF);         
                Testy.MNastav(MERVST.VAHA0, 0);//MIN I_BAT_AVG_G             
                // This result is overwritten by CtiPrumer(100, 1000) after 100 ms; only the
                // average is recorded.
                Testy.CekejNaInterval(nazev, out di1_lf1, 3, 100, 10000, 0);
                wait.ms(100);
                
                Testy.CtiPrumer(out di1_lf1, 100, 1000);
                
                frm.Uloz_do_table(nazev, di1_lf1.ToString(), 1);
                frm.Uloz_do_table("I_BAT_AVG_G_MAX", di1_lf1.ToString(), 1);

                nazev = "I_BAT_LO_G_MIN";// "I_BAT_LO";
                // LOCK is set to start the low-battery state, and the code waits up to 20000 for
                // an in-range reading before power is switched.
                Testy.BINNastav(BINPIN.LOCK, true, ModbusPPZ.ADDR.M01A);//9     BAT IKLIDOVANI/LOCK P1=Low Baterie
                Testy.CekejNaInterval(nazev, out di1_lf1, 3, 100, 20000, 0); //             

                Testy.BINNastav(BINPIN.MOC, true, ModbusPPZ.ADDR.M01A);//8          Moc
                wait.ms(100);
                Testy.BINNastav(BINPIN.MOC_ERR, false, ModbusPPZ.ADDR.M01A);// 16 nastav moc
                // Same MOC / MOC_ERR / ZNastav(3.6, 0) order as BAT_IKL in IB0_TXD_RXD.
                ZNastav(3.6, 0); 
                
                wait.s(2); //V1.02c, V1.03a doplneno MIN
                // After 2 s, CtiMin(100, 5000) gives the value stored as both I_BAT_LO_G names.
                Testy.CtiMin(out di1_lf1, 100, 5000);
                frm.Uloz_do_table(nazev, di1_lf1.ToString(), 0);//--

                frm.Uloz_do_table("I_BAT_LO_G_MAX", di1_lf1.ToString(), 0);
                
                // Disconnecting at the end leaves the fixture unpowered for the next routine.
                OdpojSignal(); //zavírá zdroj, kondy 

            }
            #endregion

			#region DISP_S

            /// <summary>
            /// Segment-display version of DISP_G. It waits 7 s instead of 12, always shows the
            /// display dialog, and picks the picture from segmentovyDisplejVelky.
            /// </summary>
            internal static void DISP_S()
            {
                OdpojSignal();
                VybijKondyVCC();
                Zapni_zdroje(3.58, 0);

                BINNastav(BINPIN.LOCK, false, ModbusPPZ.ADDR.M01A);//9     BAT IKLIDOVANI/LOCK P1=Low Baterie
                // LOCK is cleared, then 7 s pass before the operator is asked.
                wait.ms(7000);

                string nazev;
                nazev = "DISP_TEST_S";
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.NES_DISP_OK);
                //Uloží stručné info do tabulky
                formObrazek = new FormObrazek("ElcorLite displej, Test Modulu", Application.StartupPath + "\\Images\\"+(segmentovyDisplejVelky ? "segment_USA_test_modulu.png" : "ElcorLite_d_zakladni_segment_displej.jpg"));
                formObrazek.ShowDialog();
                // A rejection throws, so neither the key test nor the current checks run.
                if (!formObrazek.stav)
                    throw new Exception("Chyba displeje");
                frm.Uloz_do_table(nazev, "OK"); //závěrečný výsledek


                nazev = "TEST_KLAV_S";
                //Stistek tlacitek => F5            |운     F3 _ _|       F4|운   
                //podminka Writing =0xFF
                byte[] write3 = new byte[] { 0x00 };
                double di1_lf1;
                NastavKomunikaciHIE();
                Testy.BINNastav(BINPIN.SVETLO, true, ModbusPPZ.ADDR.M01B);//11  SVETLO
                byte[] writeReadb = PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.TEST_CELKOVY, PELMELIO.HESLO_ELG.Uplne, write3, 3500, 0x03);
                // The key test passes only when reply bytes 1 and 2 both differ from 0xFF.
                frm.Uloz_do_table(nazev, writeReadb[1] != 0xFF && writeReadb[2] != 0xFF ? "OK" : "ERR");
                writeReadb = new byte[0];
                Testy.BINNastav(BINPIN.SVETLO, false, ModbusPPZ.ADDR.M01B);//11 SVETLO

                //s okamit_stav_bat == 2 check 3.58V a závěrečný výsledek

                nazev = "I_BAT_AVG_S_MIN";// "I_BAT_AVG";
                Testy.DMUXEnable(ModbusPPZ.ADDR.M01A,false);
                Testy.DMUXEnable(ModbusPPZ.ADDR.M01B,false);

                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.OFF, //TXD,RTS4,TP4-5,RS485-RXD,TxdIr
                      MUX5.OFF, MUX6.OFF, MUX7.OFF);         
                Testy.MNastav(MERVST.VAHA0, 0);//MIN I_BAT_AVG_S             
                // The wait result is again replaced by the average read 100 ms later.
                Testy.CekejNaInterval(nazev, out di1_lf1, 3, 100, 10000, 0);
                wait.ms(100);
                
                Testy.CtiPrumer(out di1_lf1, 100, 1000);
                
                frm.Uloz_do_table(nazev, di1_lf1.ToString(), 1);
                frm.Uloz_do_table("I_BAT_AVG_S_MAX", di1_lf1.ToString(), 1);
                
                nazev = "I_BAT_LO_S_MIN"; // "I_BAT_LO";
                Testy.BINNastav(BINPIN.LOCK, true, ModbusPPZ.ADDR.M01A);//9     BAT IKLIDOVANI/LOCK P1=Low Baterie
                // For mod "L" a fixed 23 s pause replaces the interval wait. Other variants wait
                // up to 20000 for a reading.
                if (frm.mod.Equals("L")) wait.s(23);
                else
                    Testy.CekejNaInterval(nazev, out di1_lf1, 3, 100, 20000, 0);

                Testy.BINNastav(BINPIN.MOC, true, ModbusPPZ.ADDR.M01A);//8          Moc
                wait.ms(100);
                Testy.BINNastav(BINPIN.MOC_ERR, false, ModbusPPZ.ADDR.M01A);// 16 nastav moc
                // Power is switched after the low-battery wait in the same order as in DISP_G.
                ZNastav(3.6, 0);

                wait.s(2); //V1.02c, V1.03a doplneno MIN
                // The minimum read over CtiMin(100, 5000) is stored as both I_BAT_LO_S_MIN and
                // I_BAT_LO_S_MAX.
                Testy.CtiMin(out di1_lf1, 100, 5000);

                frm.Uloz_do_table(nazev, di1_lf1.ToString(), 0);//--

                frm.Uloz_do_table("I_BAT_LO_S_MAX", di1_lf1.ToString(), 0);

                OdpojSignal(); //zavírá zdroj, kondy
            }
            #endregion
        }

        #endregion
    }
}
