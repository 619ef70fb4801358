/*
 * Runs production measurements on a board with a modem. Each routine puts the tester into a fixed
 * state through ZNastav, MUXNastav, DMUXNastav, BINNastav and MNastav, lets it settle, takes a
 * reading and writes it with frm.Uloz_do_table under fixed names, mostly the same value under both
 * a _MIN and a _MAX name. PROG_MODEM talks to the modem over usbC0 instead: PrepModemBd brings the
 * modem to 38400 Bd, StaraVerModemu reads its version, command lines from a file are sent, and
 * then IMEI and firmware version are read back and stored. Tester state is global, so a routine
 * that skips MUXNastav or BINNastav runs with whatever an earlier call left.
 */
using System;
using System.Windows.Forms;
using GenDB;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class maxiElcor_d_modemu
        {
            // Výstupy desek DMUX v hodnotě kanálu pro DMUXNastav: OUTn je bit n, za ním připojený signál.
            const ushort OUT2_N_OCHR_OK = 1 << 2, OUT3_1 = 1 << 3, OUT3_R7Z8k2 = 1 << 3, OUT4_R7Z7 = 1 << 4,
                OUT5_R7Z7k5_OUT6_R8P8k2 = 1 << 5 | 1 << 6, OUT8_SER_TYP1 = 1 << 8, OUT8_SER_TYP2 = 1 << 8;

            /// <summary>
            /// Powers the board for modem work. Every DMUX channel and the BIN output are cleared
            /// to 0 and left for 500 ms, then 7.2 is applied and the positive supply, n_OCHR_OK and
            /// EDT_OK are routed. The seventh DMUX channel gets value 2 (bit OUT1) and BIN gets 64
            /// (bit 6), followed by a 1000 ms settle.
            /// </summary>
            static void NapajeniModemu2On()
            {
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0x0);                                           // typ kontroleru
                //======================
                // VŠE VYPNOUT
                //======================
                wait.ms(500);
                ZNastav(7.2); //napeti napajeni  

                MUXNastav(Tester.MUX0.MUX0_ZDROJ_PLUS, Tester.MUX1.MUX1_n_OCHR_OK, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_, Tester.MUX4.MUX4_, Tester.MUX5.MUX5_, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);
                //START modemu na 38400Bd na 1 druhym komparatorem + komparator dat pro modem
                DMUXNastav(0, 0, 0, 0, 0, 0, 2, 0);           // EDT_en=1
                BINNastav(64);
                wait.ms(1000);
            }
            /// <summary>
            /// Same power-up as NapajeniModemu2On with these differences: the off phase lasts 1000
            /// ms, MUX4 selects SERVIS, and the first two DMUX channels get value 1 (bit OUT0).
            /// </summary>
            static void NapajeniModemuServ2On()
            {
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0x0);
                //======================
                // VŠE VYPNOUT
                //======================
                wait.ms(1000);
                ZNastav(7.2); //napeti napajeni  
                MUXNastav(Tester.MUX0.MUX0_ZDROJ_PLUS, Tester.MUX1.MUX1_n_OCHR_OK, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_, Tester.MUX4.SERVIS, Tester.MUX5.MUX5_, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);
                //START modemu na 38400Bd + komparator dat pro modem
                DMUXNastav(1, 1, 0, 0, 0, 0, 2, 0);
                BINNastav(64);
                // DTR is raised on usbC0 only after BIN and DMUX are set, so it changes while the
                // board is already powered.
                usbC0.SetDtr(true);
                wait.ms(1000);
            }
            /// <summary>
            /// Finds the rate the modem currently runs at by trying each entry of rychlostiBd in
            /// order, then asks the modem to switch to pozadovaneBd. Returns true on the first
            /// candidate where the ATBAUD command is answered with OK. When that candidate differs
            /// from the target, ATW must also be answered with OK. Returns false otherwise.
            /// </summary>
            static bool PrepModemBd(Usb.USB usb, uint pozadovaneBd, params uint[] rychlostiBd)
            {
                for (int r = 0; r < rychlostiBd.Length; r++)
                {
                    // The port moves to the guessed rate first, because the modem can answer the
                    // command only at the rate it is using.
                    usb.SetBaud(rychlostiBd[r]);
                    MonitorPrint("\r\n==========\r\n" + "přepínám na " + 
                        pozadovaneBd.ToString());
                    if (ModemAnswer(usb, usb, ATBAUD + pozadovaneBd.ToString(), OK, repeatWakeup))
                    {
                        // When the guess already equals the target, the port is already right and
                        // the method returns without sending ATW.
                        if (rychlostiBd[r].Equals(pozadovaneBd))
                            return true;
                        // The port follows the modem to the new rate before ATW. If ATW gets no
                        // OK, the loop goes on to the next candidate rather than retrying this
                        // one.
                        usb.SetBaud(pozadovaneBd);
                        MonitorPrint("\r\n==========\r\n" + "uložení konfigurace");
                        if (ModemAnswer(usb, usb, ATW, OK, repeatRead))
                            return true;
                    }
                }
                // Reached when no candidate succeeded, and straight away when rychlostiBd is
                // empty.
                return false;
            }

            /// <summary>
            /// Measures with every DMUX channel at 0 and MUX4 on I_DAT, on the MER19_200V range
            /// after a 4000 ms settle. CekejNaIntervalPrumer fills meren, and the value is stored
            /// under IKL_OFF with 3 as the last argument, like most stores here.
            /// </summary>
            static void IKL_OFF()           //1,54mA; chybí modem
            {
                string nazeva = "IKL_OFF";
                double meren;

                ZNastav(7.2);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_, Tester.MUX4.MUX4_I_DAT, Tester.MUX5.MUX5_, Tester.MUX6.MUX6_, Tester.MUX7.MUX7_);         //XLR11 0 XLR12 1
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(Tester.MERVST.MER19_200V, 0);
                wait.ms(4000);

                CekejNaIntervalPrumer(nazeva, out meren, 40, 3, 200, 5000, 1000);

                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
            }
            /// <summary>
            /// Variant of IKL_OFF with every MUX on its neutral selection and only a 1000 ms
            /// settle. CekejNaIntervalPrumer gets 0, 3, 100, 6000, 500 instead of 40, 3, 200, 5000,
            /// 1000.
            /// </summary>
            static void IKL2_OFF()          //0,16mA; chybí modem 0
            {
                string nazeva = "IKL2_OFF";
                double meren;

                ZNastav(7.2);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_, Tester.MUX4.MUX4_, Tester.MUX5.MUX5_, Tester.MUX6.MUX6_, Tester.MUX7.MUX7_);         //XLR11 0 XLR12 1
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(Tester.MERVST.MER19_200V, 0);
                wait.ms(1000);

                CekejNaIntervalPrumer(nazeva, out meren, 0, 3, 100, 6000, 500);

                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
            }

            /// <summary>
            /// Sends CGMM on usbC0 at the current rate and reports whether the modem's version
            /// string equals FWVER_OLD.
            /// </summary>
            static bool StaraVerModemu()
            {
                string odpoved = string.Empty;
                string verze = string.Empty;
                MonitorPrint("\r\n==========\r\n" + "dotaz na verzi modemu");
                // A missing OK is thrown rather than returned as false, so PROG_MODEM stops before
                // any file line is sent.
                if (!ModemAnswer(usbC0, usbC0, CGMM, OK,
                    ref odpoved, repeatRead, 1000))
                    throw new Exception("(čtení verze modemu na 38400Bd)");
                // The version is the line StringLine selects with -2, trimmed. Equals compares it
                // with FWVER_OLD exactly and case-sensitively.
                verze = Myarray.MyArray.StringLine(odpoved, -2).Trim();
                return verze.Equals(FWVER_OLD);
            }

            /// <summary>
            /// Writes a command file into the modem, then records the result, the IMEI and the
            /// firmware version. Each later step runs only if the earlier ones succeeded. Errors
            /// before the file loop are thrown, and errors during it are stored in the table.
            /// </summary>
            static void PROG_MODEM(string my_posfix)         // BD: 38400->115200->38400 jen odpoved OK
            {
                string nazeva = "PROG_MODEM" + my_posfix;
                string chyba = string.Empty;
                string meren_imei = string.Empty;
                string meren_ver_modemu = string.Empty;
                string output=string.Empty;

                // Returns without writing anything to the table when IsExist rejects the name
                // built with my_posfix.
                if (!IsExist(nazeva)) return;

                // The PATH cell of the current grid row is joined to StartupPath by plain
                // concatenation, which inserts no separator, so the cell value must supply its own
                // leading one.
                string soubor_modem = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!System.IO.File.Exists(soubor_modem))
                    throw new Exception("(!File.Exists(" + soubor_modem + "))");

                // The target is 38400, and the candidates are tried in the order 115200, 38400,
                // 4800. Failure throws before StaraVerModemu runs.
                if (!PrepModemBd(usbC0, 38400, 115200, 38400, 4800))
                    throw new Exception("Nepodařilo se přepnout modem na 38400Bd");

                // Read once before the loop; the result decides for every file line whether URTWTO
                // lines are sent.
                bool stara_verze = StaraVerModemu();

                foreach (string input in System.IO.File.ReadAllLines(soubor_modem))
                {
                    // With the old firmware, lines that CompareString matches against URTWTO are
                    // only logged and not sent.
                    if (stara_verze && Myarray.MyArray.CompareString(input, URTWTO))
                    {
                        MonitorPrint("\r\n==========\r\n" + "zápis ze souboru vynechán\r\n" + input);
                        continue;
                    }
                    MonitorPrint("\r\n==========\r\n" + "zápis ze souboru");
                    // Every other line that ReadAllLines returns, empty ones included, is sent as
                    // one command and must get OK. The first failure records that line in chyba
                    // and ends the loop, so no later line is sent.
                    if (!ModemAnswer(usbC0, usbC0,
                            input,
                            OK,
                            repeatRead))
                    {
                        chyba = "(zápis ze souboru " + input + " na 38400Bd)";
                        break;
                    }
                }
                // The table gets OK, or ERR followed by the failing line, before IMEI or version
                // are read.
                frm.Uloz_do_table(nazeva, string.IsNullOrEmpty(chyba) ? "OK" : ("ERR" + chyba));

                // IMEI is read only after the whole file was written without error.
                if (string.IsNullOrEmpty(chyba))
                {
                    MonitorPrint("\r\n==========\r\n" + "čtení IMEI");
                    if (ModemAnswer(usbC0, usbC0,
                        IMEI,
                        OK,
                        ref output,
                        repeatRead, 1000))
                    {
                        // The number OnlyDigitLine extracts is stored in the database against the
                        // serial number in txtVyrC, and then logged.
                        meren_imei = OnlyDigitLine(output);
                        DB.DeleteInsertIMEI(meren_imei, frm.txtVyrC.Text);
                        MonitorPrint("\r\n==========\r\n" + "IMEI: " + meren_imei +
                            "\r\n" + "pro VYR_C: " + frm.txtVyrC.Text +
                            "\r\n" + "zapsán do tabulky dbo.IMEI" +
                            "\r\n==========");
                    }
                    // If the IMEI could not be read, the error text itself goes under IMEI in
                    // place of the number. This name has no my_posfix.
                    frm.Uloz_do_table("IMEI",
                        string.IsNullOrEmpty(meren_imei) ?
                            "(čtení IMEI na 38400Bd)" :
                            meren_imei);
                }
                if (string.IsNullOrEmpty(chyba))
                {
                    MonitorPrint("\r\n==========\r\n" + "čtení VER FW");
                    // output still holds the IMEI reply and is passed by ref again to receive the
                    // version reply.
                    if (ModemAnswer(usbC0, usbC0, FW, OK, ref output, repeatRead, 1000))
                    {
                        // Keeps only the first line that contains FWVER or REVISION, with both markers
                        // removed and whitespace trimmed.
                        meren_ver_modemu = FindLine(output, new[] { FWVER, REVISION });
                        meren_ver_modemu = meren_ver_modemu.Replace(FWVER, "");
                        meren_ver_modemu = meren_ver_modemu.Replace(REVISION, "");
                        meren_ver_modemu = meren_ver_modemu.Trim();
                    }
                    // Unlike IMEI, this name carries my_posfix, and a failed read stores text that
                    // starts with ERR.
                    frm.Uloz_do_table("VER_SW_MODEM" + my_posfix,
                        string.IsNullOrEmpty(meren_ver_modemu) ?
                            "ERR (čtení VER FW na 38400Bd)" :
                            meren_ver_modemu);
                }
            }
            /// <summary>
            /// Routes MUX4 and MUX5 to I_RESET and sets the sixth DMUX channel to 96 (OUT5 and OUT6
            /// from the combined constant). After MER19_200V and a 4000 ms settle, the Min
            /// averaging gets 3, 200, 25000, 2000 and its result fills both the _MIN and _MAX rows.
            /// </summary>
            static void IKL_ON_RESET()       //198,7mA //84,7mA
            {
                string nazeva = "IKL_ON_RESET_MIN";
                double meren;
                ZNastav(7.2);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_, Tester.MUX4.MUX4_I_RESET, Tester.MUX5.MUX5_I_RESET, Tester.MUX6.MUX6_, Tester.MUX7.MUX7_);           //XLR11 0
                DMUXNastav(0, 0, 0, 0, 0, OUT5_R7Z7k5_OUT6_R8P8k2, 0, 0);
                MNastav(Tester.MERVST.MER19_200V, 0);
                wait.ms(4000);

                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 25000, 2000);

                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("IKL_ON_RESET_MAX", meren.ToString(), 3);
            }
            /// <summary>
            /// Same averaging as IKL_ON_RESET, but with all MUX and DMUX outputs neutral. The
            /// reading is taken only after the BIN sequence below.
            /// </summary>
            static void IKL2_ON_RESET()      //176,5mA // 83mA
            {
                string nazeva = "IKL2_ON_RESET_MIN";
                double meren;
                ZNastav(7.2);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_, Tester.MUX4.MUX4_, Tester.MUX5.MUX5_, Tester.MUX6.MUX6_, Tester.MUX7.MUX7_);         //XLR11 0 XLR12 1
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);                                         // změna elcor-d-modemu

                MNastav(Tester.MERVST.MER19_200V, 0);
                // BIN 64 sets bit 6. After 6000 ms, BIN 96 (64 + 32) adds bit 5 for 2000 ms, and
                // BIN 64 clears it again. Bit 5 thus gives one 2000 ms pulse while bit 6 stays on.
                // U7_TP5, U_TP3, U7_TP5Z and IIN7Z_2 repeat this sequence.
                BINNastav(64);
                /////////////////////////////////////
                // úprava pro modem Elcor-d
                wait.ms(6000);
                BINNastav(96);
                wait.ms(2000);
                BINNastav(64);
                /////////////////////////////////////

                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 25000, 2000);

                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("IKL2_ON_RESET_MAX", meren.ToString(), 3);
            }
            /// <summary>
            /// Like IKL_ON_RESET, but only MUX4 is on I_RESET and DMUX is all zero. The averaging
            /// gets 40000 instead of 25000 as its third numeric argument.
            /// </summary>
            static void IKL_ON()              //4,75mA
            {
                string nazeva = "IKL_ON_MIN";
                double meren;

                ZNastav(7.2);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_, Tester.MUX4.MUX4_I_RESET, Tester.MUX5.MUX5_, Tester.MUX6.MUX6_, Tester.MUX7.MUX7_);           //XLR11 0
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.MER19_200V, 0);
                wait.ms(4000);

                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 40000, 2000);

                frm.Uloz_do_table(nazeva, meren.ToString(), 3);       // ID 93 difrence mezi I POWER ON IKL_ON (4,43mA) a I POWER ON OFF IKL_ON_RESET (83,6mA )
                frm.Uloz_do_table("IKL_ON_MAX", meren.ToString(), 3);
            }
            /// <summary>
            /// BIN is cleared to 0 before the rest of the setup and set to 64 only after DMUX and
            /// the meter range. A 10000 ms wait follows, without the bit-5 pulse that IKL2_ON_RESET
            /// uses.
            /// </summary>
            static void IKL2_ON()             //4,8mA // 7,2 směrem až 9,5 na 7mA
            {
                string nazeva = "IKL2_ON_MIN";
                double meren;
                BINNastav(0);                                           // typ kontroleru
                ZNastav(7.2);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_, Tester.MUX4.MUX4_, Tester.MUX5.MUX5_, Tester.MUX6.MUX6_, Tester.MUX7.MUX7_);         //XLR11 0 XLR12 1
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);                                         // změna elcor-d-modemu

                MNastav(Tester.MERVST.MER19_200V, 0);
                BINNastav(64);

                /////////////////////////////////////
                // úprava pro modem Elcor-d
                wait.ms(10000);
                /////////////////////////////////////

                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 40000, 2000);

                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("IKL2_ON_MAX", meren.ToString(), 3);
            }

            /// <summary>
            /// Frequency reading on MER5_f with MUX3 on Z3, MUX4 and MUX5 on I_RESET and EDT_OK
            /// routed. The fourth DMUX channel is 8 (OUT3) and the sixth is 96. No explicit wait
            /// comes between setting the range and averaging.
            /// </summary>
            static void U7_38()            // U7 38 6,84 až 7,03 kHz
            {
                string nazeva = "U7_38_MIN";
                double meren;
                ZNastav(7.2);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_Z3, Tester.MUX4.MUX4_I_RESET, Tester.MUX5.MUX5_I_RESET, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);        //XLR11 0 XLR12
                DMUXNastav(0, 0, 0, OUT3_R7Z8k2, 0, OUT5_R7Z7k5_OUT6_R8P8k2, 0, 0);

                MNastav(Tester.MERVST.MER5_f, 0);

                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 5000, 1000);

                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("U7_38_MAX", meren.ToString(), 3);
            }
            /// <summary>
            /// Identical to U7_38 apart from the 12.2 supply.
            /// </summary>
            static void U12_38()           // U12 38 6,84 až 7,03 kHz
            {
                string nazeva = "U12_38_MIN";
                double meren;
                ZNastav(12.2);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_Z3, Tester.MUX4.MUX4_I_RESET, Tester.MUX5.MUX5_I_RESET, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);          //XLR11 0
                DMUXNastav(0, 0, 0, OUT3_R7Z8k2, 0, OUT5_R7Z7k5_OUT6_R8P8k2, 0, 0);
                MNastav(Tester.MERVST.MER5_f, 0);
                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("U12_38_MAX", meren.ToString(), 3);
            }
            /// <summary>
            /// Same frequency setup as U7_38, but without I_RESET on MUX4 and MUX5 and with the
            /// sixth DMUX channel at 0. BIN gets the bit-5 pulse after the meter range is set.
            /// </summary>
            static void U7_TP5()           // U7 TP5 6,84 až 7,03 kHz
            {
                string nazeva = "U7_TP5_MIN";
                double meren;
                ZNastav(7.2);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_Z3, Tester.MUX4.MUX4_, Tester.MUX5.MUX5_, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);        //XLR11 0
                DMUXNastav(0, 0, 0, OUT3_R7Z8k2, 0, 0, 0, 0);
                MNastav(Tester.MERVST.MER5_f, 0);

                /////////////////////////////////////
                // úprava pro modem Elcor-d
                BINNastav(64);
                wait.ms(6000);
                BINNastav(96);
                wait.ms(2000);
                BINNastav(64);
                /////////////////////////////////////

                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("U7_TP5_MAX", meren.ToString(), 3);
            }
            /// <summary>
            /// The sixth DMUX channel at 3 sets OUT0 and OUT1, and the seventh at 256 sets OUT8.
            /// MUX5 is on Z3_RESET. After the bit-5 pulse, an extra 500 ms passes before averaging.
            /// </summary>
            static void U_TP3()            // 3,62V
            {
                string nazeva = "U_TP3_MIN";
                double meren;
                ZNastav(7.2);    //napeti napajeni
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_, Tester.MUX4.MUX4_, Tester.MUX5.MUX5_Z3_RESET, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);        //XLR11 0 XLR12 1
                DMUXNastav(0, 0, 0, 0, 0, 3, OUT8_SER_TYP2, 0);        //modem zapnut v IKL_2_ON_RESET
                MNastav(Tester.MERVST.MER5_f, 0);
                BINNastav(64);                             /////////////////////////////////////
                wait.ms(6000);                                                               // úprava pro modem Elcor-d
                BINNastav(96);
                wait.ms(2000);
                BINNastav(64);
                wait.ms(500);
                /////////////////////////////////////

                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 5000, 1000);

                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("U_TP3_MAX", meren.ToString(), 3);
            }
            /// <summary>
            /// Takes two readings from one setup. A single MCti read after 1500 ms fills the
            /// U_TP4_1 rows. Then, with no tester setting changed, another 1500 ms pass and an
            /// averaged reading fills the U_TP4_0 rows, so the two differ only by elapsed time and
            /// method. The sixth DMUX channel is 1 (OUT0), and BIN is cleared before being set to
            /// 64.
            /// </summary>
            static void U_TP4()            // 3,32V nebo 0,18V
            {
                string nazeva = "U_TP4_1_MIN";
                double meren;
                BINNastav(0);                                           // typ kontroleru
                ZNastav(7.2);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_, Tester.MUX4.MUX4_, Tester.MUX5.MUX5_Z3_RESET, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);         //XLR11 0
                DMUXNastav(0, 0, 0, 0, 0, 1, OUT8_SER_TYP2, 0);             // SER_TYP2 = 1 pro elcor-d modem - 3,32V
                MNastav(Tester.MERVST.MER5_f, 0);
                BINNastav(64);
                wait.ms(1500);

                MCti(out meren);

                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("U_TP4_1_MAX", meren.ToString(), 3);

                nazeva = "U_TP4_0_MIN";
                wait.ms(1500);

                nazeva = "U_TP4_0_MIN";
                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 5000, 1000);

                frm.Uloz_do_table("U_TP4_0_MIN", meren.ToString(), 3);      // 0,18V
                frm.Uloz_do_table("U_TP4_0_MAX", meren.ToString(), 3);
            }
            /// <summary>
            /// Same two-reading scheme as U_TP4, with the sixth DMUX channel at 2 (OUT1). The name
            /// order is swapped here: the first, single reading fills U_TP8_0, and the later
            /// averaged one fills U_TP8_1.
            /// </summary>
            static void U_TP8()            // 0,14V nebo 3,46V
            {
                string nazeva = "U_TP8_0_MIN";
                double meren;
                BINNastav(0);                                           // typ kontroleru
                ZNastav(7.2);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_, Tester.MUX4.MUX4_, Tester.MUX5.MUX5_Z3_RESET, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);
                DMUXNastav(0, 0, 0, 0, 0, 2, OUT8_SER_TYP2, 0);             // SER_TYP2 = 0 bez elcor-d modemem 0,14V
                MNastav(Tester.MERVST.MER5_f, 0);
                BINNastav(64);
                wait.ms(1500);

                MCti(out meren);

                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("U_TP8_0_MAX", meren.ToString(), 3);

                nazeva = "U_TP8_1_MIN";
                wait.ms(1500);

                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 5000, 1000);

                frm.Uloz_do_table("U_TP8_1_MIN", meren.ToString(), 3);
                frm.Uloz_do_table("U_TP8_1_MAX", meren.ToString(), 3);        // 3,46V
            }
            /// <summary>
            /// Same routing as U_TP3 with the sixth DMUX channel at 0, BIN 64 and a 1000 ms settle,
            /// without the bit-5 pulse.
            /// </summary>
            static void U_TP7()            //3,31V
            {
                string nazeva = "U_TP7_MIN";
                double meren;
                ZNastav(7.2);    //napeti napajeni
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_, Tester.MUX4.MUX4_, Tester.MUX5.MUX5_Z3_RESET, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);        //XLR11 0 XLR12 1
                DMUXNastav(0, 0, 0, 0, 0, 0, OUT8_SER_TYP2, 0);        //modem zapnut v IKL_2_ON_RESET
                MNastav(Tester.MERVST.MER5_f, 0);
                BINNastav(64);
                wait.ms(1000);

                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 5000, 1000);

                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("U_TP7_MAX", meren.ToString(), 3);
            }

            /// <summary>
            /// The supply comes from NapajeniKalibrovane(7.2, true) instead of ZNastav. No
            /// MUXNastav is called, so routing is whatever that call or an earlier routine set.
            /// DMUX and range match U7_38.
            /// </summary>
            static void U7_38Z()           //7kHz
            {
                string nazeva = "U7_38Z_MIN";
                double meren;
                NapajeniKalibrovane(7.2, true);
                DMUXNastav(0, 0, 0, OUT3_R7Z8k2, 0, OUT5_R7Z7k5_OUT6_R8P8k2, 0, 0);
                MNastav(Tester.MERVST.MER5_f, 0);
                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("U7_38Z_MAX", meren.ToString(), 3);
            }
            /// <summary>
            /// Same as U7_38Z at 12.2.
            /// </summary>
            static void U12_38Z()          //7kHz
            {
                string nazeva = "U12_38Z_MIN";
                double meren;
                NapajeniKalibrovane(12.2, true);
                DMUXNastav(0, 0, 0, OUT3_R7Z8k2, 0, OUT5_R7Z7k5_OUT6_R8P8k2, 0, 0);
                MNastav(Tester.MERVST.MER5_f, 0);
                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("U12_38Z_MAX", meren.ToString(), 3);
            }
            /// <summary>
            /// Starts the modem with the bit-5 pulse while the fourth DMUX channel is 3 (OUT0,
            /// OUT1) and OUT8 is set. The supply is then adjusted in two readings before the
            /// frequency is averaged.
            /// </summary>
            static void U7_TP5Z()          // 9,06V
            {
                string nazeva = "U7_TP5Z_MIN";
                double meren;
                double preddefinovane = 0;
                double kalibrovane = 0;
                NapajeniKalibrovane(7.2, true);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_n_OCHR_OK, Tester.MUX3.MUX3_Z3, Tester.MUX4.MUX4_, Tester.MUX5.MUX5_, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);
                DMUXNastav(0, 0, 0, 3, 0, 0, OUT8_SER_TYP2, 0);                    // modem zapnut před Z1 a bude ochranný komparátor reagovat
                MNastav(Tester.MERVST.MER5_f, 0);
                // spustit normální modem
                BINNastav(64);
                wait.ms(6000);
                BINNastav(96);                                                               // typ kontroleru Maxi.El Cor D V3.0
                wait.ms(2000);
                BINNastav(64);
                //kalibrace zdroje s modemu Maxi.El. Cor D
                CtiPrumer(out kalibrovane, 100, 500);
                // The new setting is 14.4 minus the averaged reading. For example, a reading of
                // 5.34 gives 9.06, and a reading of 7.2 leaves 7.2.
                kalibrovane = 14.4 - kalibrovane;
                ZNastav(kalibrovane);
                CtiPrumer(out preddefinovane, 100, 500);
                // KalibraceU gets the value just set, the value read back and 0.2. Its result is
                // the supply used for the measurement.
                double cile = KalibraceU(kalibrovane, preddefinovane, 0.2);
                //test napeti
                ZNastav(cile);
                // Only once the supply is final does the fourth DMUX channel move from 3 to 8
                // (OUT3) and the seventh go back to 0.
                DMUXNastav(0, 0, 0, OUT3_R7Z8k2, 0, 0, 0, 0);                                //komparátor dat pro modem 0->1
                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("U7_TP5Z_MAX", meren.ToString(), 3);
            }

            /// <summary>
            /// Current reading on MER19_200V with the calibrated 7.2 supply and the sixth DMUX
            /// channel at 96. MUX routing is inherited, as in U7_38Z.
            /// </summary>
            static void IIN7Z()             // 50,9 mA
            {
                string nazeva = "IIN7Z_MIN";
                double meren;
                NapajeniKalibrovane(7.2, true);
                DMUXNastav(0, 0, 0, 0, 0, OUT5_R7Z7k5_OUT6_R8P8k2, 0, 0);
                MNastav(Tester.MERVST.MER19_200V, 0);
                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("IIN7Z_MAX", meren.ToString(), 3);
            }
            /// <summary>
            /// Repeats U7_TP5Z's modem start and 14.4-minus-reading adjustment. It then switches to
            /// MER19_200V and clears every DMUX channel before averaging, so the current is taken
            /// after the modem start with all DMUX outputs off.
            /// </summary>
            static void IIN7Z_2()            // 87mA
            {
                string nazeva = "IIN7Z_2_MIN";
                double meren;
                double preddefinovane = 0;
                double kalibrovane = 0;
                double cile = 0;
                NapajeniKalibrovane(7.2, true);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_n_OCHR_OK, Tester.MUX3.MUX3_Z3, Tester.MUX4.MUX4_, Tester.MUX5.MUX5_, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);
                DMUXNastav(0, 0, 0, 3, 0, 0, OUT8_SER_TYP2, 0);                    // MUX6=0 EDT_TXD=0 pro zadavací server
                MNastav(Tester.MERVST.MER5_f, 0);
                BINNastav(64);
                wait.ms(6000);
                BINNastav(96);                                                               // typ kontroleru Maxi.El Cor D V3.0
                wait.ms(2000);
                BINNastav(64);
                CtiPrumer(out kalibrovane, 100, 500);
                kalibrovane = 14.4 - kalibrovane;
                ZNastav(kalibrovane);
                CtiPrumer(out preddefinovane, 100, 500);
                cile = KalibraceU(kalibrovane, preddefinovane, 0.2);
                MNastav(Tester.MERVST.MER19_200V, 0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);                                          // začátek období IIN7Z_2
                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("IIN7Z_2_MAX", meren.ToString(), 3);
            }
            /// <summary>
            /// Same as IIN7Z with the supply at 12.2.
            /// </summary>
            static void IIN12Z()             // 31,8mA
            {
                string nazeva = "IIN12Z_MIN";
                double meren;
                NapajeniKalibrovane(12.2, true);
                DMUXNastav(0, 0, 0, 0, 0, OUT5_R7Z7k5_OUT6_R8P8k2, 0, 0);
                MNastav(Tester.MERVST.MER19_200V, 0);
                CekejNaIntervalPrumerMin(nazeva, out meren, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("IIN12Z_MAX", meren.ToString(), 3);
            }

            /// <summary>
            /// BIN 1 (bit 0) is set and given 3000 ms before the supply comes up, and it is cleared
            /// to 0 at the end. A single MCti reading on MER0_mA, with MUX3 on Z5, is scaled before
            /// storing.
            /// </summary>
            static void IZKRAT7()         // ?mA      //160,9mA  //130mA
            {
                string nazeva = "IZKRAT7_MIN";        // VNUTRI korektura hodnot
                double meren;
                BINNastav(1);  //typ demontaze
                wait.ms(3000);
                NapajeniKalibrovane(7.2, false);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_Z5, Tester.MUX4.MUX4_I_RESET, Tester.MUX5.MUX5_I_RESET, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);
                // OUT3_1 and OUT3_R7Z8k2 are both 8, and OUT8_SER_TYP1 and OUT8_SER_TYP2 are both
                // 256. This therefore drives the same bits as the frequency tests, under other
                // names.
                DMUXNastav(0, 0, 0, OUT3_1, 0, OUT5_R7Z7k5_OUT6_R8P8k2, OUT8_SER_TYP1, 0);
                MNastav(Tester.MERVST.MER0_mA, 0);
                wait.ms(1000);
                MCti(out meren);
                // Dividing by 0.2 multiplies by 5, so a reading of 32.18 is stored as 160.9.
                meren = meren / 0.2;
                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("IZKRAT7_MAX", meren.ToString(), 3);
                BINNastav(0);
            }
            /// <summary>
            /// Brings the modem up with the bit-5 pulse, adjusts the supply once, then switches to
            /// the Z5 current path for a single scaled reading.
            /// </summary>
            static void IZKRAT7_2()       // ?mA      //195 až 201 mA // 130 až 140
            {
                string nazeva = "IZKRAT7_2_MIN";        // VNUTRI korektura hodnot
                double meren;
                double pomocna = 0;
                NapajeniKalibrovane(7.2, false);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_Z3, Tester.MUX4.MUX4_, Tester.MUX5.MUX5_, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);
                DMUXNastav(0, 0, 0, 3, 0, 0, OUT8_SER_TYP2, 0);
                MNastav(Tester.MERVST.MER5_f, 0);
                BINNastav(64);
                wait.ms(6000);
                /////////////////////////////////////
                // úprava pro modem Elcor-d
                BINNastav(96);
                wait.ms(2000);
                /////////////////////////////////////
                BINNastav(65);                      // 100mA   88mA nepoteruje
                wait.ms(6000);
                MCti(out pomocna);
                // A single reading, not averaged and without KalibraceU: 14.4 minus it becomes the
                // supply directly.
                pomocna = 14.4 - pomocna;
                ZNastav(pomocna);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_Z5, Tester.MUX4.MUX4_, Tester.MUX5.MUX5_, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);
                DMUXNastav(0, 0, 0, OUT3_1, 0, 0, OUT8_SER_TYP1, 0);
                MNastav(Tester.MERVST.MER0_mA, 0);
                wait.ms(6000);
                MCti(out meren);
                // Same ×5 scaling as IZKRAT7, so 39 is stored as 195.
                meren = meren / 0.2;
                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("IZKRAT7_2_MAX", meren.ToString(), 3);
                // Clearing BIN to 0 drops both bit 6 and bit 0.
                BINNastav(0);
            }
            /// <summary>
            /// IZKRAT7 with the supply at 12.2.
            /// </summary>
            static void IZKRAT12()        // ? mA     //197mA //140mA až 180mA
            {
                string nazeva = "IZKRAT12_MIN";       // VNUTRI korektura hodnot
                double meren;
                BINNastav(1);														//typ demontaze
                wait.ms(3000);
                NapajeniKalibrovane(12.2, false);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_, Tester.MUX3.MUX3_Z5, Tester.MUX4.MUX4_I_RESET, Tester.MUX5.MUX5_I_RESET, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);
                DMUXNastav(0, 0, 0, OUT3_1, 0, OUT5_R7Z7k5_OUT6_R8P8k2, OUT8_SER_TYP1, 0);
                MNastav(Tester.MERVST.MER0_mA, 0);
                wait.ms(1000);
                MCti(out meren);
                meren = meren / 0.2;
                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("IZKRAT12_MAX", meren.ToString(), 3);
                BINNastav(0);
            }
            /// <summary>
            /// Takes two frequency-range readings that differ only in the fourth DMUX channel, and
            /// combines them into one stored value.
            /// </summary>
            static void dU7()            // 5,85mV
            {
                string nazeva = "dU7_MIN";
                double meren, meren2;
                ZNastav(7.2);
                MUXNastav(Tester.MUX0.MUX0_, Tester.MUX1.MUX1_, Tester.MUX2.MUX2_n_OCHR_OK, Tester.MUX3.MUX3_Z3, Tester.MUX4.MUX4_I_RESET, Tester.MUX5.MUX5_I_RESET, Tester.MUX6.MUX6_EDT_OK, Tester.MUX7.MUX7_);
                DMUXNastav(0, 0, OUT2_N_OCHR_OK, OUT4_R7Z7, 0, OUT5_R7Z7k5_OUT6_R8P8k2, 0, 0);
                MNastav(Tester.MERVST.MER5_f, 0);
                wait.ms(2000);
                MCti(out meren);
                // The fourth channel changes from 16 (OUT4) to 5 (OUT0 and OUT2), and the second
                // reading follows 500 ms later.
                DMUXNastav(0, 0, OUT2_N_OCHR_OK, 5, 0, OUT5_R7Z7k5_OUT6_R8P8k2, 0, 0);
                wait.ms(500);
                MCti(out meren2);
                // The first reading counts by magnitude, the second with its sign. For example,
                // -0.05 and 0.064 give 0.114 / 19.5 ≈ 0.00585.
                meren = (Math.Abs(meren) + meren2) / 19.5;
                frm.Uloz_do_table(nazeva, meren.ToString(), 3);
                frm.Uloz_do_table("dU7_MAX", meren.ToString(), 3);
            }
        }
    }
}
