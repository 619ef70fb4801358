/*
 * Runs the production test for one board type in a needle-bed tester. Parametry picks the grid
 * rows to measure, opens the tester and waits until a board is detected. It then opens the usbC0
 * link and hands each parameter name to a routine. Every routine drives the shared Testy
 * instrument: supply (ZNastav), relay word (BINNastav), multiplexers (MUXNastav, DMUXNastav) and
 * meter (MNastav, MCti, CtiPrumer). Results go to the grid through frm.Uloz_do_table. The MSP
 * routines call NastavKomunikaci before any Modbus traffic, and most routines end with
 * vybij_kapacitor; the tester is closed in a finally block.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml.Serialization;
using Tester;
using GenDB;
using ModbusPPZ;
using MODBUS;
using USBFLASHPRO430;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class miniElcor_d_NAMUR
        {
            /// <summary>
            /// Number of one-second polls CekejDeska makes for board detection; the same value
            /// appears in the timeout message as seconds.
            /// </summary>
            const int repeatComCekej = 15;
            /// <summary>
            /// Attempts for the first Modbus read in the MSP routines, with 300 ms between failed
            /// attempts.
            /// </summary>
            const int Opakuj = 5;
            /// <summary>
            /// Modbus address used for every register and coil access to the MSP over usbC0.
            /// </summary>
            const int AdrModul = 240;
            const int AdrCitac = 64;
            /// <summary>
            /// Passed unchanged to USBFlashPro430.Run as its list index.
            /// </summary>
            const int MspListIndex = 98;

            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken;
                    // otherwise the empty filter selects every row.
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0))
                        return;

                    //je potřebný tester
                    Tester_Open("PPZ289", 10);
                    //v jehlovacím poli musí být desku založena
                    if (!CekejDeska())
                    {
                        // Throwing here skips all measurements; the finally block still closes the
                        // tester.
                        MonitorPrint("\r\nDPS do jehlového pole nezaložena (timeOut=" + repeatComCekej.ToString() + "s)");
                        throw new Exception("DPS do jehlového pole nezaložena (timeOut=" + repeatComCekej.ToString() + "s)");
                    }
                    MonitorPrint("\r\nDPS v jehlovém poli rozpoznána");
                    frm.textBoxResult.Text = "DPS v jehlovém poli rozpoznána";

                    //USBC0 => komunikace s MSP430
                    Testy.usbC0.Open_Desc("PPZ148C0", 38400);

                    foreach (DataRow row in rows)
                    {
                        string paramDesc = row["PARAMETR"].ToString();
                        // Rows with no name, or for which Namereno already returns a non-empty
                        // string, are not measured again.
                        if (string.IsNullOrEmpty(paramDesc) || !string.IsNullOrEmpty(Namereno(paramDesc)))
                        {
                            continue;
                        }

                        frm.Blikej_gridem(paramDesc);
                        // Several names map to one routine that stores every name in its group;
                        // the routine runs again for a later row of the group only if Namereno
                        // still returns an empty string for it.
                        switch (paramDesc)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif(); continue;
                            case "VER_DPS": VER_DPS(); continue;
                            case "LOAD_MSP": LOAD_MSP(); continue;
                            case "INIC_MSP": INIC_MSP(); continue;
                            case "KOM_MSP_RXD_TXD": KOM_MSP_RXD_TXD(); continue;
                            case "VER_SW_MSP": VER_SW_MSP(); continue;
                            case "IKL_OFF":
                            // Both names go to IKL_OFF, which measures and stores IKL_OFF and then
                            // IKL_ON in one pass.
                            case "IKL_ON": IKL_OFF(); continue;
                            case "U_TP8_19_MIN":
                            case "U_TP8_19_MAX":
                            case "I_RZ_MIN":
                            case "I_RZ_MAX":
                            case "U_D5_MIN":
                            case "U_D5_MAX": U_D5(); continue;
                            case "U_TP1_ON_MIN":
                            case "U_TP1_ON_MAX":
                            case "U_TP19_ON_MIN":
                            case "U_TP19_ON_MAX":
                            case "U_TP20_ON_MIN":
                            case "U_TP20_ON_MAX":
                            case "U_TP21_ON_MIN":
                            case "U_TP21_ON_MAX":
                            case "U_TP21_OFF_MIN":
                            case "U_TP21_OFF_MAX":
                            case "U_TP22_ON_MIN":
                            case "U_TP22_ON_MAX": U_TP21_ON(); continue;
                            case "U_TP22_33_MIN":
                            case "U_TP22_33_MAX":
                            case "I_VST_33_MIN":
                            case "I_VST_33_MAX": U_TP22_33(); continue;
                            case "U_TP21_RZ2_27_MIN":
                            case "U_TP21_RZ2_27_MAX":
                            case "U_TP22_RZ2_27_MIN":
                            case "U_TP22_RZ2_27_MAX":
                            case "I_VST_RZ2_27":
                            case "N_RZ2_27": U_TP21_RZ2_27(); continue;
                            case "U_TP21_RZ2_18_MIN":
                            case "U_TP21_RZ2_18_MAX":
                            case "U_TP22_RZ2_18_MIN":
                            case "U_TP22_RZ2_18_MAX":
                            case "I_VST_RZ2_18":
                            case "N_RZ2_18": U_TP21_RZ2_18(); continue;
                            case "U_TP21_RZ1_18_MIN":
                            case "U_TP21_RZ1_18_MAX":
                            case "U_TP22_RZ1_18_MIN":
                            case "U_TP22_RZ1_18_MAX":
                            case "I_VST_RZ1_18":
                            case "N_RZ1_18": U_TP21_RZ1_18(); continue;

                            case "U_TP13_MIN":
                            case "U_TP13_MAX": U_TP13(); continue;
                            case "U_TP22_Z14_MIN":
                            case "U_TP22_Z14_MAX": U_TP22_Z14(); continue;

                            case "U_VREF_MIN":
                            case "U_VREF_MAX": U_VREF(); continue;
                            case "COM_VF_MIN":
                            case "COM_VF_MAX": COM_VF(); continue;

                            // Names not listed are ignored without storing anything.
                            default: continue;
                        }
                    }
                }
                finally
                {
                    // Runs on normal end, early return or exception, so the tester is closed in
                    // every case.
                    Testy.Tester_Close();
                }
            }
            //dokud se v jehlovacím poli nesepne komparátor, DPS nezaložena
            private static bool CekejDeska()
            {
                // Routes the detection needle to the meter and polls up to repeatComCekej times. A
                // reading below 20.0 ends the loop at once; otherwise it waits 1 s and prints the
                // count, setting the input prompt after the first miss. Example: readings 35, 35,
                // 12 give two waits and the prints 0 s and 1 s, then true.
                double dtest = 0;
                Testy.MUXNastav(Tester.MUX0._, Tester.MUX1._, Tester.MUX2._, Tester.MUX3._, Tester.MUX4._, Tester.MUX5._, Tester.MUX6.DC, Tester.MUX7.jehlaDetekceCR30s);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1);
                Testy.MNastav(Tester.MERVST.RMS_6V_I, 0);

                //Zaloz DPS
                for (int i = 0; i < repeatComCekej; i++)
                {
                    Testy.MCti(out dtest);
                    if (dtest < 20.0)
                    {
                        break;
                    }
                    else
                    {
                        Testy.wait.ms(1000);
                    }
                    MonitorPrint("\r\nZalož DPS do jehlového pole (" + i.ToString() + "s)");
                    if (i.Equals(0))
                    {
                        frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.eINPUT);
                        frm.textBoxResult.Text = "Založ DPS do jehlového pole";
                    }
                }
                // The last reading decides the result, so after all polls miss, a final reading of
                // exactly 20.0 still returns true.
                return dtest <= 20.0;
            }
            /// <summary>
            /// Routes the MSP link, powers the board at 3.3/3.6 and switches relay word 2048. It
            /// waits 100 ms before callers start Modbus reads.
            /// </summary>
            private static void NastavKomunikaci()
            {
                //zajistím komunikaci s procesorem MSP
                //nastavím rozhraní
                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.AD5, Tester.MUX1.t400R1, Tester.MUX2._, Tester.MUX3._, Tester.MUX4._, Tester.MUX5._, Tester.MUX6.DC, Tester.MUX7._);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                //nastavím zdroj a zapnu napájení
                Testy.ZNastav(3.3, 3.6);
                Testy.BINNastav((ushort)2048);
                Testy.wait.ms(100);
            }
            /// <summary>
            /// Removes supply, relays and every multiplexer route, then waits 500 ms before the
            /// next setup.
            /// </summary>
            private static void Vyp_nap()
            {
                //Vypnu napájení
                Testy.ZNastav(0, 0);
                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0._, Tester.MUX1._, Tester.MUX2._, Tester.MUX3._, Tester.MUX4._, Tester.MUX5._, Tester.MUX6._, Tester.MUX7._);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nVyp/zap napájení");
                Testy.wait.ms(500);
            }
            /// <summary>
            /// With supply at zero, steps the relay word through 96 and then 112, each held 500 ms.
            /// It then clears the multiplexers and finally the relays.
            /// </summary>
            private static void vybij_kapacitor()
            {
                Testy.ZNastav(0, 0);
                Testy.BINNastav((ushort)96);
                Testy.wait.ms(500);
                Testy.BINNastav((ushort)112);
                Testy.wait.ms(500);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MUXNastav(Tester.MUX0._, Tester.MUX1._, Tester.MUX2._, Tester.MUX3._, Tester.MUX4._, Tester.MUX5._, Tester.MUX6._, Tester.MUX7._);
                Testy.BINNastav((ushort)0);
            }
            /// <summary>
            /// Powers the MSP and asks the operator twice before programming, and twice more if the
            /// fuse is to be burnt. It then runs USBFlashPro430 and stores OK or ERR.
            /// </summary>
            private static void LOAD_MSP()
            {
                string paramDesc = "LOAD_MSP";
                DialogResult dR = DialogResult.No;
                bool result = true;
                try
                {
                    Testy.MUXNastav(Tester.MUX0._, Tester.MUX1._, Tester.MUX2._, Tester.MUX3._, Tester.MUX4._, Tester.MUX5._, Tester.MUX6._, Tester.MUX7._);
                    Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                    Testy.ZNastav(0, 3.6);//napajeni MSP430
                    Testy.BINNastav((ushort)2560);
                    Testy.wait.ms(100);
                    bool BTN_PAL = frm.grid.Columns["TESTUJ"].Visible;
                    // The paths are plain string concatenation with the startup folder; no
                    // separator is inserted.
                    string pathDataFile = System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();

                    string pathBSL = System.Windows.Forms.Application.StartupPath + @"\BSLPassword.txt";
                    string mes = "Kalibrační data procesoru v sektoru INFO A budou ztracena\r\n";
                    mes += "Chcete opravdu pokračovat ?\r\n\r\n";
                    dR = MessageBox.Show(mes, "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (dR == DialogResult.Yes)
                        dR = MessageBox.Show("Jste si opravdu jisti ? ", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    // A No at either prompt throws; the catch below turns it into ERR and discards
                    // the message.
                    if (dR == DialogResult.No)
                        throw new Exception("fce USBFlashPro430.AutoProgMSP(!(Testy.usbC0.IsOpen && Pelmelio.Sehraj_DCO_MSP_souborFW(Testy.usbC0, pathDataFile, pathBSL)))");
                    // The fuse prompts appear only when the TESTUJ column is visible; the same
                    // flag tells Run to burn the fuse.
                    if (BTN_PAL)
                    {
                        mes = "Je odstartována procedúra 'Spálení ochranné pojistky' (pojistku již nelze obnovit)!!!\r\n";
                        mes += "Po vypálení pojistky, nelze do mikroprocesoru rady MSP430\r\n";
                        mes += "přistupovat přes rozhraní (JTAG).\r\n\r\n";
                        mes += "Chcete opravdu pokračovat ?\r\n\r\n";
                        dR = MessageBox.Show(mes, "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (dR == DialogResult.Yes)
                            dR = MessageBox.Show("Jste si opravdu jisti ? ", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (dR == DialogResult.No)
                            throw new Exception("fce USBFlashPro430.AutoProgMSP(Volba užívatele pojistku nepálit)");
                    }
                    USBFlashPro430.Run("ProgMSP_JTAG_BSL", pathDataFile, pathBSL, MspListIndex, BTN_PAL);
                    Testy.wait.ms(1000);
                    // Runs only when programming returned normally; after an exception the outputs
                    // keep their last settings.
                    vybij_kapacitor();
                }
                catch (Exception)
                {
                    // Any exception, including an operator refusal, is turned into ERR rather than
                    // propagated to Parametry.
                    result = false;
                }
                // The programmer report is printed whether programming succeeded or not.
                MonitorPrint(USBFlashPro430.report);
                Testy.frm.Uloz_do_table(paramDesc, result ? "OK" : "ERR");
            }
            /// <summary>
            /// Checks that the MSP answers, writes default service registers, board version and
            /// serial number, and commits them with the EEPROM and reset coils. It then reads the
            /// serial number back and compares it with the form value. It stores OK only when the
            /// two match; otherwise it throws.
            /// </summary>
            private static void INIC_MSP()
            {
                string paramDesc = "INIC_MSP";
                long val;
                string s = string.Empty;

                NastavKomunikaci();

                //je komunikace s procesorem MSP?
                for (int i = 0; i < Opakuj; i++)
                {
                    // A stop request leaves the loop, but the register writes below still run.
                    if (frm.StopTest)
                    {
                        break;
                    }
                    try
                    {
                        //pokusím se přečíst jeden reg. noAttempt=1
                        Modbus.CtiRegModbus(Testy.usbC0, out val, AdrModul, 0, 1, 1);
                    }
                    catch (Exception e)
                    {
                        // Only a failure on the last attempt throws; earlier failures wait 300 ms
                        // and try again.
                        if (i == (Opakuj - 1)) throw new Exception("MSP na usbC0 nekomunikuje");
                        Testy.wait.ms(300);
                        continue;
                    }//vše v pořádku
                    break;
                }
                //Nastavení výchozích parametrů
                Modbus.ZapisRegModbus(Testy.usbC0, 5, 119, AdrModul, 23, 1, SECTION.Servisni, 5);	// reg 23	OP4		P23 = 5	ns_Delay	NS generator--servisni sekce se predava note: 'upraveny dodatecne parametry
                Modbus.ZapisRegModbus(Testy.usbC0, 15, 119, AdrModul, 24, 1, SECTION.Servisni, 5);	// reg 24	OP5		P24 = 15	ns_Delay_Count	NS generator--servisni sekce se predava
                Modbus.ZapisRegModbus(Testy.usbC0, 256, 119, AdrModul, 25, 1, SECTION.Servisni, 5);	// reg 25	OP6		P25 = 256	ns_IOBT			NS generator--servisni sekce se predava
                // Service-section registers 46 and 43 to 45 get fixed values in the same way as
                // registers 23 to 25 above.
                Modbus.ZapisRegModbus(Testy.usbC0, 1280, 119, AdrModul, 46, 1, SECTION.Servisni, 5);
                Modbus.ZapisRegModbus(Testy.usbC0, 0, 119, AdrModul, 43, 1, SECTION.Servisni, 5);
                Modbus.ZapisRegModbus(Testy.usbC0, 0, 119, AdrModul, 44, 1, SECTION.Servisni, 5);
                Modbus.ZapisRegModbus(Testy.usbC0, 0, 119, AdrModul, 45, 1, SECTION.Servisni, 5);

                //Konfigurace jednotky s nastavenim cisla verze DPS jednotky.
                UInt16 verDPS = HeliosVER_DPS();
                // The version from HeliosVER_DPS goes to register 0 of the factory section.
                Modbus.ZapisRegModbus(Testy.usbC0, verDPS, 119, AdrModul, 0, 1, SECTION.Tovarni, 5);

                //Zapiš VYR_C
                Modbus.ZapisRegModbus(Testy.usbC0, System.Convert.ToInt64(frm.txtVyrC.Text), 119, AdrModul, 2, 2, SECTION.Tovarni, 5);

                // The EEPROM write coil comes before the reset coil, and each is followed by 300
                // ms, so the read-back below happens after the reset.
                Modbus.FSCoilModbus(Testy.usbC0, AdrModul, CA.WriteEEPROM, true, 5);
                Testy.wait.ms(300);
                Modbus.FSCoilModbus(Testy.usbC0, AdrModul, CA.Reset_nacti_koef_MS, true, 5);
                Testy.wait.ms(300);

                //check Vyr_c
                Modbus.CtiRegModbus(Testy.usbC0, out val, AdrModul, 2, 2, 5);
                // The read-back must equal txtVyrC as an unsigned number. For example, a read of
                // 123 against 124 throws with the value shown as 0000000123.
                uint val1 = Convert.ToUInt32(val);
                if (!val1.Equals(Convert.ToUInt32(frm.txtVyrC.Text)))
                    throw new Exception("Vyčtené VYR_C DPS(" + val1.ToString("0000000000") + ")");

                frm.Uloz_do_table(paramDesc, "OK");

            }
            /// <summary>
            /// Retries the first read of register 1 as two bytes and formats them as major.minor.
            /// </summary>
            private static void VER_SW_MSP()
            {
                string paramDesc = "VER_SW_MSP";

                byte[] otherVerSW = new byte[2];

                NastavKomunikaci();
                //je komunikace s procesorem MSP?
                for (int i = 0; i < Opakuj; i++)
                {
                    if (frm.StopTest)
                    {
                        break;
                    }
                    try
                    {
                        Modbus.CtiRegModbus(Testy.usbC0, out otherVerSW, AdrModul, 1, 1, false, 1);
                    }
                    catch (Exception e)
                    {
                        if (i == (Opakuj - 1)) throw new Exception("MSP na usbC0 nekomunikuje");
                        Testy.wait.ms(300);
                        continue;
                    }//vše v pořádku
                    break;
                }
                // The second byte is padded to two digits, so bytes {3, 5} store "3.05"; a stop
                // before any read stores "0.00".
                Testy.frm.Uloz_do_table(paramDesc, String.Format("{0}.{1:00}", otherVerSW[0], otherVerSW[1]));
            }
            /// <summary>
            /// Powers and routes the MSP link, then retries a single register read up to Opakuj
            /// times; a read that succeeds is enough to pass.
            /// </summary>
            private static void KOM_MSP_RXD_TXD()
            {
                string paramDesc = "KOM_MSP_RXD_TXD";
                byte[] txt = new byte[2];
                NastavKomunikaci();

                //Overuj že RS485 je skutečně pasivní. Je osazen RO a to nože DE je přes výstupy MSP v log 0 => hodím RO do high impedance
                Testy.BINNastav((ushort)2048);
                Testy.wait.ms(100);
                for (int i = 0; i < Opakuj; i++)
                {
                    if (frm.StopTest)
                    {
                        return;
                    }
                    try
                    {
                        Modbus.CtiRegModbus(Testy.usbC0, out txt, AdrModul, 0, 1, false, 1);
                    }
                    catch (Exception e)
                    {
                        // Only the last failed attempt throws; earlier failures wait 300 ms.
                        if (i == (Opakuj - 1)) throw new Exception("MSP na usbC0 nekomunikuje");
                        Testy.wait.ms(300);
                        continue;
                    }//vše v pořádku
                    break;
                }
                // OK is stored only after a read succeeds; a stop request returns without storing.
                Testy.frm.Uloz_do_table(paramDesc, "OK");
            }
            /// <summary>
            /// With supply off, steps the relays as in vybij_kapacitor and then powers the board at
            /// 3.6/3.3. It measures the averaged current after a settling period and stores it as
            /// IKL_OFF. It then sends the SCR_ODMER coil and stores a second average as IKL_ON.
            /// </summary>
            private static void IKL_OFF()
            {
                string paramDesc = "IKL_OFF";
                double dTest;
                Testy.tester.ZNastav(0, 0);
                Testy.tester.BINNastav(0x60, ADDR.RELEART);
                Testy.wait.ms(1000);
                Testy.tester.BINNastav(0x70, ADDR.RELEART);//SCR_ODPOR = dec 112 = bin0111.0000		kontrola
                Testy.wait.ms(1000);
                Testy.tester.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.tester.BINNastav(0x00, ADDR.RELEART);
                Testy.wait.ms(1000);
                Testy.MUXNastav(Tester.MUX0.IN, Tester.MUX1._, Tester.MUX2._, Tester.MUX3._, Tester.MUX4._, Tester.MUX5._, Tester.MUX6._, Tester.MUX7._);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.RMS_20_I, 0);
                Testy.ZNastav(3.6, 3.3);//napájení HIE, napájení UIE (HIE>UIE), 
                Testy.frm.Blikej_gridem(paramDesc);

                Testy.BINNastav(32);

                Testy.wait.ms(1000);

                //testuj proud naprázdno
                Testy.BINNastav(0x30);//==48== 0x30==RELE_OD|FALSE|FALSE , OCHRANA IKL|TEST SOCINKY|POVOLENI ODBERU
                Testy.wait.ms(5000);

                // Each progress line is followed by a 1 s wait, so the 22 prints add about 22 s of
                // settling before the measurement.
                Testy.BINNastav(0x830);
                for (int i = 0; i < 22; i++)//ukazatel utečeného času
                {
                    MonitorPrint("\r\n" + i.ToString() + " [s]");//vypisu čas, pokud nebude v části s definovaným parametrem je to čas od spuštění operace
                    Testy.wait.ms(1000);
                }
                Testy.CtiPrumer(out dTest, 100, 2000);
                Testy.frm.Uloz_do_table(paramDesc, dTest.ToString(), 3);

                //kontrola na neseparovaném vstupu
                paramDesc = "IKL_ON";
                Testy.frm.Blikej_gridem(paramDesc);
                // The MSP link is routed only while the coil command is sent, then removed before
                // measuring.
                Testy.MUXNastav(Tester.MUX0.AD5, Tester.MUX1.t400R1, Tester.MUX2._, Tester.MUX3._, Tester.MUX4._, Tester.MUX5._, Tester.MUX6._, Tester.MUX7._);
                Modbus.FSCoilModbus(Testy.usbC0, AdrModul, CA.SCR_ODMER, true, 5);
                Testy.wait.ms(100);
                Testy.MUXNastav(Tester.MUX0._, Tester.MUX1._, Tester.MUX2._, Tester.MUX3._, Tester.MUX4._, Tester.MUX5._, Tester.MUX6._, Tester.MUX7._);
                Testy.MNastav(Tester.MERVST.RMS_20_I, 0);
                Testy.wait.ms(100);
                Testy.CtiPrumer(out dTest, 100, 2000);
                Testy.frm.Uloz_do_table(paramDesc, dTest.ToString(), 3);

                // Leaves supply, relays and multiplexers off after both measurements.
                vybij_kapacitor();
            }
            /// <summary>
            /// Measures a voltage and a current with the board powered, stores each twice (MIN and
            /// MAX names get the same value) and derives U_D5 from them.
            /// </summary>
            private static void U_D5()
            {
                string paramDesc = "U_D5_MIN";
                double dtest = 0, utest = 0;
                Vyp_nap();

                Testy.MUXNastav(Tester.MUX0._, Tester.MUX1._, Tester.MUX2.jehla3V3_D, Tester.MUX3.jehla5V_D, Tester.MUX4._, Tester.MUX5._, Tester.MUX6._, Tester.MUX7._);
                Testy.DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0);
                Testy.ZNastav(0, 2);
                Testy.BINNastav(80);
                Testy.wait.ms(400);
                // The meter is switched below while this relay word holds; the 6 s wait gives time
                // before the first reading.
                Testy.BINNastav((ushort)2128);

                //nejdriv testuji na nejvetsi odporu (tj. 18V):							
                paramDesc = "U_TP8_19_MIN";
                Testy.MNastav(Tester.MERVST.RMS_6V_V, 0);
                Testy.wait.ms(6000);
                // Both reads go through CekejNaInterval with the parameter name, so the limits
                // used for each reading come from that call.
                Testy.CekejNaInterval(paramDesc, out dtest, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table("U_TP8_19_MIN", dtest.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP8_19_MAX", dtest.ToString(), 3);

                paramDesc = "I_RZ_MIN";
                Testy.frm.Blikej_gridem(paramDesc);
                Testy.MNastav(Tester.MERVST.RMS_20_I, 0);
                Testy.CekejNaInterval(paramDesc, out utest, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table("I_RZ_MIN", utest.ToString(), 3);
                Testy.frm.Uloz_do_table("I_RZ_MAX", utest.ToString(), 3);

                // Subtracts the current times 180 from the voltage. Example: 5.0 and 0.01 give 5.0
                // - 1.8 = 3.2, stored under both U_D5 names.
                double w18 = dtest - utest*180;
                Testy.frm.Uloz_do_table("U_D5_MIN", w18.ToString(), 3);
                Testy.frm.Uloz_do_table("U_D5_MAX", w18.ToString(), 3);

                vybij_kapacitor();
            }
        }
    }
}
