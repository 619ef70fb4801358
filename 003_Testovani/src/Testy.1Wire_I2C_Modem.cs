/*
 * Operator-guided production test steps and the low-level bus helpers they use. Prompting loops
 * show text, colour, sound and alternating pictures on the shared form frm while they poll an
 * input until it reaches the wanted state or a counter runs out. The inputs are switch bits from
 * Protokol5Toshiba, a J-Link pin, and a battery reading from the device EEPROM on usbC1. 1-Wire
 * transfers are packed into 16-bit word frames for SProved and dumped to the monitor when one is
 * attached, and the decoders turn the returned register words into physical values. I2C transfers
 * go through SProvedNova in small chunks, and a read always writes the register address before
 * reading. Modem AT dialogues run over two USB channels and are logged to modem.log; further
 * helpers parse replies, build the modem ini path, patch a firmware text file and match production
 * numbers.
 */
using ModbusPPZ;
using Myarray;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using Tester;
using GenDB;
using Usb;
using PELMELIO;
using EEPROM;
using Telves.Comms.Core.Enums;
using KeyManager;
using System.Management;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;


namespace Testovani
{
    /// <summary>
    /// Funkce testu - ruzne na vyrobku
    /// </summary>
    internal static partial class Testy
    {
        #region "stare testy DP"
#region"TestPrepOF"
        //****************************************************************************************
        /// <summary>
        /// Startovaci test
        /// </summary>
        private static void PrepOFF(Usb.USB usb)
        {
            //nastaveni OFF
            PELMELIO.TEST_PROT5 testProt;
            testProt.flags = 0;
            testProt.keyboard = 0;
            // The switches count as OFF only when BIT6 and BIT7 of the keyboard byte are both set;
            // one set bit alone does not pass.
            var test_ok_mask = BYT.BIT6 | BYT.BIT7;
            testProt = PELMELIO.Pelmelio.Protokol5Toshiba(usb, 10);
            // The operator is prompted only if the first poll fails; a device already in OFF skips
            // the whole waiting loop.
            if (!(testProt.keyboard & test_ok_mask).Equals(test_ok_mask))
            {
                GenDB.DB.Zahraj(DB.TypHlasky.AkceUzivatele);
                frm.textBoxResult.Text = Properties.Resources.PrepinaceOff;  //Vložte přepínače do OFF.";
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = GenDB.DB.Barva(DB.TypHlasky.AkceUzivatele);
                // Allows up to 70 rounds, each with a 200 ms wait, a picture swap and a poll, so
                // the operator has at least about 14 s plus communication time.
                for (int i = 70; i > 0; i--)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("Dip_OFF.bmp", "Dip_free.bmp");
                    wait.ms(200);
                    testProt = PELMELIO.Pelmelio.Protokol5Toshiba(usb, 10);
                    // A good reading is confirmed by a second poll 700 ms later, and only that
                    // second reading ends the loop, so a switch merely passing through OFF is not
                    // accepted.
                    if ((testProt.keyboard & test_ok_mask).Equals(test_ok_mask))
                    {
                        wait.ms(700);
                        testProt = PELMELIO.Pelmelio.Protokol5Toshiba(usb, 10);
                        if ((testProt.keyboard & test_ok_mask).Equals(test_ok_mask))
                        {
                            GenDB.DB.Zahraj(DB.TypHlasky.ok);
                            frm.textBoxResult.Text = "";
                            break;
                        }
                    }
                }
            }
            frm.pictureBoxVysledek.Visible = false;
            // The final check uses whichever testProt was read last, from the first poll or from
            // the last loop round, so running out of rounds ends in this exception.
            if (!(testProt.keyboard & test_ok_mask).Equals(test_ok_mask)) throw new Exception(Properties.Resources.PrepinaceNejsouOff);
        }
        /// <summary>
        /// Delegates the prompting to TestPrep_pElcorOFF with the free, OFF and ON pictures, then
        /// fails if either reported state is still true.
        /// </summary>
        private static void PrepOFF_E3(Usb.USB usbC)
        {
            bool stav1;
            bool stav2;
            TestPrep_pElcorOFF(usbC, out stav1, out stav2, "DipE3_free_90.bmp", "DipE3_OFF_90.bmp", "DipE3_ON_90.bmp");
            if (stav1 || stav2) throw new Exception("Přepínače nepřepnuty do OFF");
        }
        private static void PrepON_E3(Usb.USB usbC)
        {
            bool stav1;
            bool stav2;
            TestPrep_pElcorON(usbC, out stav1, out stav2, "DipE3_free_90.bmp", "DipE3_OFF_90.bmp", "DipE3_ON_90.bmp");
            // Throws only when both states are false, so this step passes as soon as at least one
            // of the two switches reads ON.
            if ((stav1 || stav2)==false) throw new Exception("Přepínače nepřepnuty do ON");
        }

        /// <summary>
        /// Zadany pin je stejny vstupu
        /// </summary>
        private static int Prepinace(string port, int pin, bool OnOff, string obrazek, string text)
        {
            int count = 250;
            bool stav = OnOff;

            frm.pictureBoxVysledek.Visible = false;
            frm.textBoxResult.Text = string.Empty;
            while (stav == OnOff && count > 0)
            {
                // Any non-zero value from ReadPin is taken as high.
                stav= jlink.ReadPin( port,  pin) > 0U ? true:false;
                if (!(stav == OnOff))
                {
                    break;
                }
                frm.NastavImage(obrazek);
                frm.textBoxResult.Text = text;
                frm.textBoxResult.BackColor = GenDB.DB.Barva(DB.TypHlasky.AkceUzivatele);
                frm.pictureBoxVysledek.Visible = true;
                frm.DotazStopTest();
                wait.ms(200);
                count--;
            }
            frm.pictureBoxVysledek.Visible = false;
            frm.textBoxResult.Text = String.Empty;
            return stav ? 1 : 0;
        }

#endregion

        /// <summary>
        /// Reads the battery value from the device EEPROM and writes it into the grid row named by
        /// parametr, then prompts the operator to insert the battery until DB.Stav marks the row as
        /// passed. A timeout does not throw here; the row's STAV stays false for the caller or
        /// report to see.
        /// </summary>
        private static void VlozBat(string parametr, int pocetMist, string filename1, string filename2)
        {
            double naPrevod = 0;
            byte[] buff = new byte[0];
            DataTable dt = (DataTable)frm.grid.DataSource;
            //Hledam radek parametru
            DataRow dr = DB.FindDataRowDlePARAMETRU(dt, parametr);
            if (dr == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametr + ")");
            string jednotka = dr["JEDNOTKA"].ToString();
            double cil_Value = Convert.ToDouble(dr["HODNOTA"]);
            wait.ms(500);
            try
            {
                // The 16-bit value at buffer offset 7 is scaled by 0.00488 per count, so 1000
                // counts give 4.88. If the read fails, naPrevod keeps its previous value, which is
                // 0 on this first read.
                PELMELIO.Pelmelio.ReadEEPROM(usbC1, out buff, 0xA5, 0, 1, 11);
                naPrevod = (buff.BuffToUInt16(7)) * 0.00488;
            }
            catch (Exception)
            {
            }
            // The value is converted to text using the row's unit and number of places, and
            // DB.Stav then evaluates the row; the STAV column is read back as the pass flag.
            dr["NAMERENO"] = DB.PrevodDleJednotky(naPrevod.ToString(), jednotka, pocetMist);
            dr["STAV"] = DB.Stav(dt, dr);
            bool stav = Convert.ToBoolean(dr["STAV"]);
            if (stav == false)
            {   
                GenDB.DB.Zahraj(DB.TypHlasky.AkceUzivatele);
                frm.textBoxResult.Text = Testovani.Properties.Resources.VlozBaterii;
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = GenDB.DB.Barva(DB.TypHlasky.AkceUzivatele);
                MonitorPrint("\r\nČekám na vložení baterie");
                // Allows up to 35 rounds. A failed EEPROM read skips the rest of the round (row
                // update and countdown print) through continue, but still uses up one round.
                for (int i = 35; i > 0; i--)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage(filename1, filename2);
                    try
                    {
                        PELMELIO.Pelmelio.ReadEEPROM(usbC1, out buff, 0xA5, 0, 1, 11);
                        naPrevod = (buff.BuffToUInt16(7)) * 0.00488;
                    }
                    catch (Exception)
                    {
                        continue;
                    } 
                    dr["NAMERENO"] = DB.PrevodDleJednotky(naPrevod.ToString(), jednotka, pocetMist);
                    dr["STAV"] = DB.Stav(dt, dr);
                    stav = Convert.ToBoolean(dr["STAV"]);
                    // A passing value is re-read after 500 ms and must pass again before the loop
                    // ends, so a momentary contact while the battery is being inserted is not
                    // accepted.
                    if (stav == true)
                    {
                        wait.ms(500);
                        try
                        {
                            PELMELIO.Pelmelio.ReadEEPROM(usbC1, out buff, 0xA5, 0, 1, 11);
                            naPrevod = (buff.BuffToUInt16(7)) * 0.00488;
                        }
                        catch (Exception)
                        {
                        }
                        dr["NAMERENO"] = DB.PrevodDleJednotky(naPrevod.ToString(), jednotka, pocetMist);
                        dr["STAV"] = DB.Stav(dt, dr);
                        stav = Convert.ToBoolean(dr["STAV"]);
                        if (stav == true)
                        {
                            GenDB.DB.Zahraj(DB.TypHlasky.ok);
                            break;
                        }
                    }
                     // Prints the remaining round count to the monitor as a countdown.
                     MonitorPrint("" + i + " ");
                }
                frm.textBoxResult.Text = "";
            }
            frm.pictureBoxVysledek.Visible = false;
        }
        /// <summary>
        /// Works like VlozBat but with fixed cable pictures, its own prompt and 25 rounds. Inside
        /// the loop a failed read does not skip the round, so the row is updated with the last
        /// successfully read value, or with 0 if none has succeeded yet.
        /// </summary>
        private static void VlozBatPico(string parametr, int pocetMist)
        {
            double naPrevod = 0;
            byte[] buff = new byte[0];
            DataTable dt = (DataTable)frm.grid.DataSource;
            //Hledam radek parametru
            DataRow dr = DB.FindDataRowDlePARAMETRU(dt, parametr);
            if (dr == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametr + ")");
            string jednotka = dr["JEDNOTKA"].ToString();
            double cil_Value = Convert.ToDouble(dr["HODNOTA"]);
            wait.ms(500);
            try
            {
                PELMELIO.Pelmelio.ReadEEPROM(usbC1, out buff, 0xA5, 0, 1, 11);
                naPrevod = (buff.BuffToUInt16(7)) * 0.00488;
            }
            catch (Exception)
            {
            }
            dr["NAMERENO"] = DB.PrevodDleJednotky(naPrevod.ToString(), jednotka, pocetMist);
            dr["STAV"] = DB.Stav(dt, dr);
            bool stav = Convert.ToBoolean(dr["STAV"]);
            if (stav == false)
            {
                GenDB.DB.Zahraj(DB.TypHlasky.AkceUzivatele);
                frm.textBoxResult.Text = Testovani.Properties.Resources.ZapojBatModem;
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = GenDB.DB.Barva(DB.TypHlasky.AkceUzivatele);
                MonitorPrint("\r\nČekám na zapojení baterie modemu a baterie přístroje");
                for (int i = 25; i > 0; i--)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("Plyn_bez_kabel.jpg", "Plyn_s_kabel.jpg");
                    try
                    {
                        PELMELIO.Pelmelio.ReadEEPROM(usbC1, out buff, 0xA5, 0, 1, 11);
                        naPrevod = (buff.BuffToUInt16(7)) * 0.00488;
                    }
                    catch (Exception)
                    {
                    }
                    dr["NAMERENO"] = DB.PrevodDleJednotky(naPrevod.ToString(), jednotka, pocetMist);
                    dr["STAV"] = DB.Stav(dt, dr);
                    stav = Convert.ToBoolean(dr["STAV"]);
                    if (stav == true)
                    {
                        wait.ms(500);
                        try
                        {
                            PELMELIO.Pelmelio.ReadEEPROM(usbC1, out buff, 0xA5, 0, 1, 11);
                            naPrevod = (buff.BuffToUInt16(7)) * 0.00488;
                        }
                        catch (Exception)
                        {
                        }
                        dr["NAMERENO"] = DB.PrevodDleJednotky(naPrevod.ToString(), jednotka, pocetMist);
                        dr["STAV"] = DB.Stav(dt, dr);
                        stav = Convert.ToBoolean(dr["STAV"]);
                        if (stav == true)
                        {
                            GenDB.DB.Zahraj(DB.TypHlasky.ok);
                            break;
                        }
                    }
                    MonitorPrint("" + i + " ");
                }
                frm.textBoxResult.Text = "";
            }
            frm.pictureBoxVysledek.Visible = false;
        }

        /// <summary>
        /// Shows a modal picture dialog with images loaded from the Images folder under the
        /// application directory. The help picture is added only when a second name is given. After
        /// the dialog closes, a false stav on the form aborts the test with a wiring error.
        /// </summary>
        private static void InfoObrazek(string obrazok1, string obrazok2 ="")
        {
            FormTestObrazek ft = new FormTestObrazek();
            ft.pictureBox2.Image = System.Drawing.Image.FromFile(Application.StartupPath + "\\Images\\" + obrazok1);
            if (!String.IsNullOrEmpty(obrazok2))
            {
                ft.pictureBoxHelp.Image = System.Drawing.Image.FromFile(Application.StartupPath + "\\Images\\" + obrazok2);
                ft.ShowHelp();
            }
            ft.ShowDialog();
            if (!ft.stav)
                throw new Exception("Chyba zapojení");
        }

        /// <summary>
        /// Computes a 4-bit CRC over eight 16-bit words taken as 16 bytes, high byte first, with
        /// polynomial 0x3000 applied on the top bits. The array needs at least eight elements. Word
        /// 7 is restored before returning, so the caller's array is unchanged. The method returns
        /// true when the result equals the low nibble of the original word 7.
        /// </summary>
        private static bool CRC4(ushort[] n_prom)
        {
            short cnt_r;
            ushort n_rem = 0x0000;
            ushort crc_read = n_prom[7];
            n_prom[7] = (ushort)(0xFF00 & (n_prom[7]));     // CRC bajt nastavime na 0 pro vypocet CRC
            for (cnt_r = 0; cnt_r < 16; cnt_r++)
            {
                // Even cnt_r takes the high byte and odd cnt_r the low byte of word cnt_r/2; for
                // example cnt_r 0 reads n_prom[0]>>8 and cnt_r 1 reads n_prom[0]&0xFF.
                if ((cnt_r % 2).Equals(1)) n_rem ^= (ushort)(n_prom[cnt_r >> 1] & 0x00FF); else n_rem ^= (ushort)(n_prom[cnt_r >> 1] >> 8);
                for (byte cnt_b = 8; cnt_b > 0; cnt_b--)
                {
                    if ((n_rem & (0x8000)).Equals(0)) n_rem <<= 1; else n_rem = (ushort)((n_rem << 1) ^ 0x3000);
                }
            }
            // The CRC is the top four bits of the 16-bit remainder.
            n_rem = (byte)(0x0F & (n_rem >> 12));
            n_prom[7] = crc_read;
            return n_rem.Equals((ushort)((byte)(0x0F & crc_read)));
        }
        

        /// <summary>
        /// Decodes a 13-bit two's-complement current register with its LSB at bit 3. The value is
        /// scaled by 15.625e-6 per count, divided by the shunt R and negated. For example 0x0080
        /// shifts to 16, giving 0.00025; with R = 0.025 this is 0.01, returned as -0.01.
        /// </summary>
        private static double Curr_decodeDS2756(ushort curr, double R)
        {
            ushort data = curr;
            int sign = 1;
            if ((data & 0x8000) != 0)
                sign = -1;

            ushort result = (ushort)(data >> 3);    // LSB je ve 3. bitu
            result &= 0x1FFF;                       // vysune znaminkovy bit -> tim je to pekne v doplnkovem kodu
            // For negative words, 0x2000 minus the 13-bit field gives the magnitude; for example
            // 0xFFF8 shifts to 0x1FFF and becomes 1.
            if (sign == -1) result = (ushort)(0x2000 - result);
            double result1 = (double)(sign * result * 15.625 / 1000000 / R * -1);
            return result1;
        }

        /// <summary>
        /// Decodes an 11-bit two's-complement temperature with its LSB at bit 5, at 0.125 per
        /// count. For example 0x1900 shifts to 200 and gives 25.0, and 0xFFE0 shifts to 0x7FF,
        /// becomes magnitude 1 and gives -0.125.
        /// </summary>
        private static double Temp_decodeDS2756(ushort temper)
        {
            ushort data = temper;
            int sign = 1;
            if ((data & 0x8000) != 0)
                sign = -1;

            ushort result = (ushort)(data >> 5);    // LSB je v 5. bitu
            result &= 0x07FF;                       // vysune znaminkovy bit -> tim je to pekne v doplnkovem kodu
            if (sign == -1) result = (ushort)(0x0800 - result);
            double result1 = result * 0.125 * sign;
            return result1;
        }

        /// <summary>
        /// Same 11-bit decode as the temperature, scaled by 4.88/1000 per count, so 0x7D00 shifts
        /// to 1000 and gives 4.88. The sign is only used to form the magnitude and is not applied
        /// to the result, so the result is never negative.
        /// </summary>
        private static double Volts_decodeDS2756(ushort volts)
        {
            ushort data = volts;
            int sign = 1;
            if ((data & 0x8000) != 0)
                sign = -1;

            ushort result = (ushort)(data >> 5);    //LSB je v 5. bitu

            result &= 0x07FF;                       //vysune znaminkovy bit -> tim je to pekne v doplnkovem kodu

            if (sign == -1)
                result = (ushort)(0x0800 - result);
            double result1 = result * 4.88 / 1000;
            return result1;
        }

        /// <summary>
        /// Uses the same field layout as the DS2756 temperature at 0.125 per count, so 0x1900 gives
        /// 25.0.
        /// </summary>
        private static double Temp_decodeDS2436(ushort temper)
        {
            MonitorPrint("\r\nStart temp_decodeDS2436");
            ushort data = temper;
            int sign = 1;
            if ((data & 0x8000) != 0)
                sign = -1;

            ushort result = (ushort)(data >> 5);   // LSB je v 5. bitu
            result &= 0x07FF;                      // vysune znaminkovy bit -> tim je to pekne v doplnkovem kodu
            double result1 = result * 0.125 * sign;
            MonitorPrint("\r\nEnd temp_decodeDS2436");
            return result1;
        }

        /// <summary>
        /// Scales the raw word by 0.01 per count, so 500 gives 5.0.
        /// </summary>
        private static double Volts_decodeDS2436(ushort volts)
        {
            MonitorPrint("\r\nStart volts_decodeDS2436");
            double result;
            result = volts * 0.01;
            MonitorPrint("\r\nEnd volts_decodeDS2436");
            return result;
        }

        /// <summary>
        /// Reads the status register again while every bit of stat is still set in it, up to 20
        /// reads. An exception is raised when the counter reaches zero.
        /// </summary>
        private static void StatusDS2436(STATUS_DS2436 stat)
        {
            MonitorPrint("\r\nStart StatusDS2436");
            bool stat1;
            int count = 20;
            do
            {
                stat1 = true;
                // The read covers the range 0x62 to 0x63, two bytes, and only the first byte is
                // used as the status.
                byte status = RW_1Wire(0xB2, 0x62, 0x63)[0];
                stat1 = (status & Convert.ToByte(stat)) == Convert.ToByte(stat);
                count -= 1;
            }
            while (stat1 && (!count.Equals(0)));
            if (count.Equals(0)) throw new Exception("fce StatusDS2436(count.Equals(0))");
            MonitorPrint("\r\nEnd StatusDS2436");
        }

        /// <summary>
        /// Jedno byte sam pro sebe
        /// </summary>
        /// <param name="command"></param>
        private static void RW_1Wire(byte command)
        {
            // Sends a single command byte with no data. The frame is the word 3, a length word and
            // 0xCC in the high byte with the command in the low byte; 0xCC is the 1-Wire Skip ROM
            // command, which addresses the only device on the bus. The length word 0x0200 follows
            // the pattern of the other overloads: bytes to send in the high byte, bytes to read in
            // the low byte.
            MonitorPrint("\r\nStart RW_1Wire");
            string txt = string.Empty;
            int offset = 0;
            ushort buffN = (ushort)(0xCC00 | command);
            ushort[] out_buff = { 3, 0x0200, buffN };
            ushort[] in_buff;
            // The hex dump is built only when a monitor is attached; each word is written as two
            // bytes of the dump.
            if (monitor != null)
            {
                var tx = new byte[out_buff.Length * 2];
                for (int i = 0; i < out_buff.Length; i++, offset += 2)
                    Myarray.MyArray.UInt16ToBuffOtoc(tx, offset, out_buff[i]);
                Myarray.MyArray.BytesToStrHeh(ref txt, 2, " ", tx, 0, tx.Length);
                MonitorPrint("\r\nTx (RW_1Wire):\r\n" + txt + "\r\n");
            }
            SProved(out_buff, out in_buff);
            if (monitor != null)
            {
                txt = string.Empty;
                offset = 0;
                var rx = new byte[in_buff.Length * 2];
                for (int i = 0; i < in_buff.Length; i++, offset += 2)
                    Myarray.MyArray.UInt16ToBuffOtoc(rx, offset, in_buff[i]);
                Myarray.MyArray.BytesToStrHeh(ref txt, 2, " ", rx, 0, rx.Length);
                MonitorPrint("\r\nRx (RW_1Wire):\r\n" + txt + "\r\n");
            }
            MonitorPrint("\r\nEnd RW_1Wire");
        }

        /// <summary>
        /// Jedno byte a rozsah pro cteni
        /// </summary>
        /// <param name="command"></param>
        /// <param name="starAdrRead"></param>
        /// <param name="stopAdrRead"></param>
        private static byte[] RW_1Wire(byte command, byte starAdrRead, byte stopAdrRead)
        {
            MonitorPrint("\r\nStart RW_1Wire");
            string txt = string.Empty;
            int offset = 0;
            ushort buffN = (ushort)(0xCC00 | command);
            ushort buffM = (ushort)(starAdrRead << 8); ;
            // With starAdrRead 0x62 and stopAdrRead 0x63 the count is 2, so the length word is
            // 0x0302: three bytes sent (Skip ROM, command, start address) and two bytes to read.
            byte count = (byte)(stopAdrRead - starAdrRead + 1);
            ushort countBuffM = (ushort)(0x0300 | count);
            ushort[] out_buff = { 3, countBuffM, buffN, buffM};
            ushort[] in_buff;
            byte[] retBuff;

            if (monitor != null)
            {
                offset = 0;
                var tx = new byte[out_buff.Length * 2];
                for (int i = 0; i < out_buff.Length; i++, offset += 2)
                    Myarray.MyArray.UInt16ToBuffOtoc(tx, offset, out_buff[i]);
                Myarray.MyArray.BytesToStrHeh(ref txt, 2, " ", tx, 0,tx.Length);
                MonitorPrint("\r\nTx (RW_1Wire):\r\n" + txt + "\r\n");
            }
            SProved(out_buff, out in_buff);
            // The data starts at word 2 of the reply, after its first two words, and count/2 words
            // are unpacked into the byte array in order.
            retBuff = new byte[count];
            offset = 0;
            for (int i = 0; i < count / 2; i++, offset += 2)
                Myarray.MyArray.UInt16ToBuffOtoc(retBuff, offset, in_buff[i + 2]);
            // finish
            if (monitor != null)
            {
                txt = string.Empty;
                offset = 0;
                var rx = new byte[in_buff.Length * 2];
                for (int i = 0; i < in_buff.Length; i++, offset += 2)
                    Myarray.MyArray.UInt16ToBuffOtoc(rx, offset, in_buff[i]);
                Myarray.MyArray.BytesToStrHeh(ref txt, 2, " ", rx, 0, rx.Length);
                MonitorPrint("\r\nRx (RW_1Wire):\r\n" + txt + "\r\n");
            }
            MonitorPrint("\r\nEnd RW_1Wire");
            return retBuff;
        }

        /// <summary>
        /// Jedno byte a rozsah pro zapis
        /// </summary>
        /// <param name="command"></param>
        /// <param name="starAdrWrite"></param>
        /// <param name="byteWrite"></param>
        private static void RW_1Wire(byte command, byte starAdrWrite, byte[] byteWrite)
        {
            // Builds a write frame: byteWrite must hold at least one byte, because its first byte
            // is packed into word 3 together with the start address. The length word is (3 + n) <<
            // 8, so three data bytes give 0x0600 and nothing is read back.
            MonitorPrint("\r\nStart RW_1Wire");
            string txt = string.Empty;
            ushort[] out_buff = new ushort[4 + (byteWrite.Length / 2)];
            byte countBuffM = (byte)byteWrite.Length;
            ushort command1x2Buff = (ushort)((3 + countBuffM) << 8);
            ushort buffN = (ushort)(0xCC00 | command);
            out_buff[0] = 3;
            out_buff[1] = command1x2Buff;
            out_buff[2] = buffN;
            out_buff[3] = (ushort)((starAdrWrite << 8) | byteWrite[0]);
            int offset = 1;
            ushort[] in_buff;
            // Remaining bytes from index 1 are packed two per word. For example three bytes a, b,
            // c give a five-word frame with word 3 = address:a and word 4 = b:c; with two bytes
            // the loop does nothing and b goes into the last word through the even-length branch
            // below.
            for (int i = 4; i < (out_buff.Length - 1 + (byteWrite.Length % 2)); i++, offset += 2)
                out_buff[i] = Myarray.MyArray.BuffToUInt16Otoc(byteWrite, offset);
            // For an even length, the last data byte goes alone in the high half of the final word.
            if (byteWrite.Length % 2 == 0)
                out_buff[out_buff.Length - 1] = (ushort)(byteWrite[byteWrite.Length - 1] << 8);
            if (monitor != null)
            {
                offset = 0;
                var tx = new byte[out_buff.Length * 2];
                for (int i = 0; i < out_buff.Length; i++, offset += 2)
                    Myarray.MyArray.UInt16ToBuffOtoc(tx, offset, out_buff[i]);
                Myarray.MyArray.BytesToStrHeh(ref txt, 2, " ", tx, 0, tx.Length);
                MonitorPrint("\r\nTx (RW_1Wire):\r\n" + txt + "\r\n");
            }
            SProved(out_buff, out in_buff);
            // finish
            if (monitor != null)
            {
                txt = string.Empty;
                offset = 0;
                var rx = new byte[in_buff.Length * 2];
                for (int i = 0; i < in_buff.Length; i++, offset += 2)
                    Myarray.MyArray.UInt16ToBuffOtoc(rx, offset, in_buff[i]);
                Myarray.MyArray.BytesToStrHeh(ref txt, 2, " ", rx, 0, rx.Length);
                MonitorPrint("\r\nRx (RW_1Wire):\r\n" + txt + "\r\n");
            }
            MonitorPrint("\r\nEnd RW_1Wire");
        }

           private static void Tester_identif()
           {
               // Reads the field identification from the tester and stores it into the grid rows.
               // ChybaTester is called after every tester read so that a tester error stops the
               // step before anything is stored. Serial numbers are padded to ten digits, so 1234
               // becomes 0000001234.
               string nameTable = "POLE";

               ADDR slaveAddr;
               string edit_p_vyr;
               uint edit_uc_vyr;
               tester.CtiParametryPole(out edit_p_vyr, out edit_uc_vyr, out slaveAddr);
               ChybaTester();
               frm.Uloz_do_table(nameTable, edit_p_vyr.Trim());
               frm.Uloz_do_table("POLE_D_VYR_C", edit_uc_vyr.ToString("0000000000"));

               nameTable = "POLE_D_VYR_C2";
               // The second field serial is read, from ADDR.KLAD_DV2, only when the grid has a
               // POLE_D_VYR_C2 row.
               if(IsExist(nameTable))
               {
                   tester.CtiParametryPole(out edit_p_vyr, out edit_uc_vyr, ADDR.KLAD_DV2, out slaveAddr);
                   ChybaTester();
                   frm.Uloz_do_table(nameTable, edit_uc_vyr.ToString("0000000000"));
               }

               // tester
               nameTable = "TESTER_VYR_C";
               frm.Blikej_gridem(nameTable);
               double temper;
               double[] RM;
               // temper is passed for every double output as a discard, so only the tester serial
               // in edit_uc_vyr is used.
               tester.CtiParametryTesteru(out edit_p_vyr, out edit_uc_vyr, out temper, out temper, out temper, out RM, out temper, out temper, out temper);
               ChybaTester();
               frm.Uloz_do_table(nameTable, edit_uc_vyr.ToString("0000000000"));
           }
           private static void Tester_identif_only()
           {
               // Stores only the tester serial, padded to ten digits, without reading the field
               // parameters.
               string nameTable = "POLE";
               //Tester
               nameTable = "TESTER_VYR_C";
               frm.Blikej_gridem(nameTable);
               string edit_p_vyr;
               uint edit_uc_vyr;
               double temper;
               double[] RM;

               tester.CtiParametryTesteru(out edit_p_vyr, out edit_uc_vyr, out temper, out temper, out temper, out RM, out temper, out temper, out temper);
               ChybaTester();
               frm.Uloz_do_table(nameTable, edit_uc_vyr.ToString("0000000000"));
           }


#endregion

            #region"Test modemu"

            private static void PRACOVISTE()
            {
                string m_pracoviste = "ERR";

                switch (GenDB.DB.IP.Split('.')[2])
                {
                    case "22":
                        m_pracoviste = "HJ";
                        break;
                    default:
                        m_pracoviste = "PCE";
                        break;
                }
                frm.Uloz_do_table("PRACOVISTE", m_pracoviste);
            }

            /// Function to find a line in a multiline string containing a wanted string
            private static string FindLine(string lines, string[] wanted)
            {
                // Returns the first line, in line order, that contains any of the wanted strings,
                // or an empty string when none does. Splitting on both CR and LF and dropping
                // empty entries makes CRLF and bare LF text behave the same.
                foreach (string line in lines.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    foreach (string str in wanted)
                    {
                        if (line.Contains(str))
                            return line;
                    }
                return "";
            }

            /// <summary>
            /// Single-string variant of the search above, with the same line splitting and the same
            /// empty-string result when nothing matches.
            /// </summary>
            private static string FindLine(string lines, string wanted)
            {
                foreach (string line in lines.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    if (line.Contains(wanted))
                        return line;
                return "";
            }

        private static string OnlyDigitLine(string lines)
        {
            // Takes the text after the last colon of each line, or the whole line if it has none,
            // and returns the first piece made only of digits. "ID:12345" gives "12345", while
            // "ID: 12345" is skipped because of the leading space. Null is returned when no line
            // qualifies.
            foreach (string line in lines.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string num = line.Split(new char[] { ':'}).Last();
                if (num.All(char.IsDigit))
                return num;
            }
            return null;
        }

        private static string NazevModemu(string vyr_c_modemu)
            {
                // The assembly name is looked up by the modem serial. The part between the first
                // pair of parentheses is taken, so "Sestava (ABC) 1" splits into "Sestava ",
                // "ABC", " 1" and gives "ABC"; a name without parentheses is kept whole.
                string nazevModemu = DB.Get_Sestava_By_VyrC(vyr_c_modemu); //ziskani sestaveho nazvu dle vyr cisla modemu
                string[] nazevModemuSplit = nazevModemu.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries); //rozdelit přes (,)
                if (nazevModemuSplit.Length >= 2) nazevModemu = nazevModemuSplit[1];

                // Desky UL a Lite majou sestavovy nazov hodnotu: "Deska zakladni ULTRALite"
                // ale preto aby se nacetlo ini pro Lite (cislo 15.05)  je tu test
                if (nazevModemu == "Deska 2G") nazevModemu = "SIM800H";
                if (nazevModemu == "Deska zakladni ULTRALite") nazevModemu = "SIM7020";
                
                return nazevModemu;
            }

            /// <summary>
            /// zjisti cestu k prisluseenemu souboru ini
            /// </summary>
            private static string PathINI(EEPROM.WRITE_M24C01.T_moduleInfo_ID0 moduleInfo)
            {
                // Builds the ini path PROG_MODEM/<moduleID as four hex digits>_<two-character
                // code>_<modem name>.ini under the application directory. For example moduleID
                // 0x1A2 gives "01A2".
                string ini_path;
                string m_mod_sdk = Encoding.ASCII.GetString(moduleInfo.customersMod).Trim('\0');
                m_mod_sdk = m_mod_sdk.Replace("Mod", "");
                m_mod_sdk = m_mod_sdk.Replace("\0", "").Trim();
                // The code is derived from customersMod: "Mod", nulls, uppercase runs and dashes
                // are removed, and the first two characters are kept, so "ModA-15x" becomes "15".
                // Fewer than two remaining characters make Substring throw.
                m_mod_sdk = Regex.Replace(m_mod_sdk, "[A-Z]+", "");
                m_mod_sdk = m_mod_sdk.Replace("-", "").Substring(0, 2);
                    ini_path = Application.StartupPath + "/PROG_MODEM/" + moduleInfo.moduleID.ToString("X4") + "_" + m_mod_sdk + "_" + NazevModemu(moduleInfo.serialNo.ToString()) + ".ini";
                
            return ini_path;
            }

            private static bool ModemAnswer(USB usb1, USB usb2, string tx, string rx, ref string rx_read, byte repeat, uint timeout = 1000)
            {
                // Sends tx with CRLF on usb1 and reads the reply from usb2 into a 200-byte buffer,
                // for up to repeat tries with 1 s between them. The command is resent on each try.
                // Replies accumulate in rx_read, so a match split across two reads is still found.
                // A repeat of 0 returns false without sending anything.
                DateTime txTime = DateTime.Now, rxTime = DateTime.Now;
                byte[] rx_buf = new byte[200];
                int len = 0; //musi tam byt
                tx += "\r\n";
                rx_read = string.Empty;
                for (int i = 0; i < repeat; i++)
                {
                    frm.DotazStopTest();
                    if (tx.Length > 0)
                    {
                        usb1.WriteBuf(Encoding.ASCII.GetBytes(tx), tx.Length);
                        txTime = DateTime.Now;
                    }
                    usb2.ReadBufModem(rx_buf, ref len, timeout);
                    rxTime = DateTime.Now;
                    // Null bytes are removed and doubled CRLF pairs collapsed. An empty reply is
                    // replaced by a CRLF so that every log entry ends its line.
                    string new_rx_read = Encoding.ASCII.GetString(rx_buf, 0, len).Replace("\0", "").Replace("\r\n\r\n","\r\n");
                    new_rx_read += (new_rx_read.Length > 0) ? "" : "\r\n";
                    MonitorPrint("\r\n" + tx.Trim());
                    MonitorPrint(new_rx_read);
                    // Each try appends the send and receive times, both texts and a separator line
                    // to modem.log in the temporary directory.
                    string log_file = TestCfg.TmpDir + "modem.log";
                    System.IO.File.AppendAllText(log_file, txTime.ToString("HH:mm:ss.fff") + " ");
                    System.IO.File.AppendAllText(log_file, "Tx:" + tx);
                    System.IO.File.AppendAllText(log_file, rxTime.ToString("HH:mm:ss.fff") + " ");
                    System.IO.File.AppendAllText(log_file, "Rx:" + new_rx_read);
                    System.IO.File.AppendAllText(log_file, "--------------------\r\n");

                    rx_read += new_rx_read;
                    if (rx_read.IndexOf(rx) >= 0) return true;
                    frm.DotazStopTest();
                    wait.ms(1000);
                }
                return false;
            }

            private static bool ModemAnswer(USB usb1, USB usb2, string tx, string rx, byte repeat, uint timeout)
            {
                string rx_read = "";
                // Same as the main overload, but the caller does not need the reply text.
                return ModemAnswer(usb1, usb2, tx, rx, ref rx_read, repeat, timeout);
            }

            private static bool ModemAnswer(USB usb1, USB usb2, string tx, string rx, byte repeat)
            {
                string rx_read = "";
                // Uses the default read timeout of 1000.
                return ModemAnswer(usb1, usb2, tx, rx, ref rx_read, repeat, 1000);
            }

        private static Double Sila_Signalu(string rx_read, uint index, string command)
            {
                Double netSignal = 0;
                string[] id;

                    // index is 1-based into the comma-separated reply, so index 2 of "x,15,3"
                    // reads "15". If the reply has too few fields, the result stays 0.
                    id = rx_read.Split(',');
                    if (id.Length > ((index - 1))) netSignal = Convert.ToDouble(id[index - 1].Trim());

                // For the 4G command the first value is treated as RSRP and the next field as
                // RSRQ. Both are shifted by their offsets, clamped at 0, scaled and capped at
                // MAX_RSSI. Only the scaled RSRP is returned; RSRQ is just printed, and it needs
                // one field more in the reply.
                if (command.Contains(SIGNAL_4G))
                    {
                        
                        netSignal+=OFFSET_RSRP;
                        if (netSignal<0) netSignal = 0;
                        netSignal *= KOEF_RSRP;
                        if (netSignal > MAX_RSSI) netSignal = MAX_RSSI;
                        Double rsrq = Convert.ToDouble(id[index].Trim());
                        rsrq += OFFSET_RSRQ;
                        if (rsrq<0) rsrq = 0;
                        rsrq *= KOEF_RSRQ;
                        if (rsrq > MAX_RSSI) rsrq = MAX_RSSI;
                        MonitorPrint("\r\n[RSRP, RSRQ] = [" + Math.Round(netSignal,1) + ", " + Math.Round(rsrq, 1) + "]\r\n");
                    }
                
                return Math.Round(netSignal, 1);
            }

            private static string APN_mapped(string apn)
            {
                Dictionary<string, string> apn_mapped = new Dictionary<string, string>()
                {
                    {"gprsa.public","Vodafone"},
                    {"lpwa.vodafone.iot","Vodafone"},
                    { "internet","O2, T-mobile"},
                    {"internet.t-mobile.cz","T-mobile"},
                    { "op.vcplyn","T-mobile"},
                    {"internet.open.s","O2"},
                    { "op.jcplyn","O2"},
                    {"cma.pplyn","O2"},
                    {"op.pplyn","O2"}
                };
            // Takes the third comma-separated field without its quotes. The reply needs at least
            // three fields, and the field is mapped to an operator name through the table.
            string[] apnrozdel = apn.Split(',');
                apn = apnrozdel[2].Trim(new Char[] { '"'});

                if (apn_mapped.ContainsKey(apn))
                    return apn_mapped[apn];

            else
            {
                // An unknown name is returned as it stands, so 1,"IP","abc" gives "abc"; an empty
                // name is returned as "." so that the stored value is never empty.
                if (String.IsNullOrEmpty(apn))
                    apn = ".";
                return apn;
            }

        }
            #endregion

            #region FW_Upgrade

            /// <summary>
            /// Zapis adresy i bufferu na i2c
            /// </summary>
            /// <param name="EEPROM_I2C_address"></param>
            /// <param name="address"></param>
            /// <param name="buffOut"></param>
            private static void ZapisI2C(byte EEPROM_I2C_address, byte address, byte[] buffOut, byte krok = 4)
            {
                // Writes buffOut in chunks of krok bytes, and each packet carries the device
                // address, the register address plus the chunk offset, and the data. For example
                // ten bytes with krok 4 go out as 4, 4 and 2 bytes at address, address+4 and
                // address+8. The register address is a byte, so 0xFE plus 4 wraps to 0x02.
                MonitorPrint("\r\nTx (I2C): 0x" + EEPROM_I2C_address.ToString("X2") + " 0x" + address.ToString("X2") + "\r\n");
                byte[] buff_in, buff_out;
                //zapis dat bloku je stejny protoze i2c je OBOUSMERNA a odpovídá mi na dotaz jinak nejde zapis realizovat
                for (int i = 0; i < buffOut.Length; i += krok)
                {
                    //13.9.16 nové zadání generace přes tester - zapis po 4 bytech
                    buff_out = new byte[2 + (Math.Min(buffOut.Length - i, krok))]; //pokud je na konci buffOut < 4bytu tak se musi zmensit buff_out !!
                    buff_out[0] = EEPROM_I2C_address; //adresa za I2C sběrnici
                    buff_out[1] = (byte)(address + i); //poradai adresa vruc eepromky
                    Buffer.BlockCopy(buffOut, i, buff_out, 2, buff_out.Length - 2);
                    MonitorPrint(BitConverter.ToString(buff_out, 2, buff_out.Length - 2) + "\r\n");
                    SProvedNova(SFUNKCE.I2C_Write, buff_out.Length, 0, buff_out, out buff_in);
                }
            }





            /// <summary>
            /// Cteni bufferu na i2c pri nastavene adrese
            /// </summary>
            /// <param name="EEPROM_I2C_address"></param>
            /// <param name="buffIn"></param>
            /// <param name="cistBytu"></param>
            private static void CteniI2C(byte EEPROM_I2C_address, byte address, ref byte[] buffIn, int cistBytu, byte krok = 4)
            {
                //buffIn je nám znam proto nastavi adresu i zopakuje zápis
                int offset = 0;
                // Read address is the device address plus 1, the R/W bit that each read packet
                // below uses.
                byte adresaZapisReadOffset = 1; //pro zapis EEPROM_I2C_address + rw_bit
                byte[] buffArresa = new byte[2];
                byte[] buff_in = null;
                MonitorPrint("\r\nRx (I2C): 0x" + EEPROM_I2C_address.ToString("X2") + " 0x" + address.ToString("X2") + "\r\n");
                // buffIn must be at least cistBytu long. Only its first cistBytu bytes are
                // cleared, so any part not filled by the replies reads as zero.
                Array.Clear(buffIn, 0, cistBytu);
                for (int i = 0; i < cistBytu; i += krok)
                {
                    //nastavim adresu na spravne misto v I2C sbernici a vlozim do pole adresu pro nasledujici cteni
                    buffArresa[0] = EEPROM_I2C_address;
                    buffArresa[1] = (byte)(address + i);
                    // For each chunk, the register address is written first so that the following
                    // read starts at address plus i.
                    SProvedNova(SFUNKCE.I2C_Write, buffArresa.Length, 0, buffArresa, out buff_in);
                    //cyklicky cte pozadovane byty z I2C sbernice
                    //princip cteni musi mit na bit 0 nastaveno rw co je EEPROM_I2C_address + 1
                    SProvedNova(SFUNKCE.I2C_Write, 1, System.Math.Min(cistBytu - i, krok), new byte[1] { (byte)(EEPROM_I2C_address + adresaZapisReadOffset) }, out buff_in);
                    //uložim přečtená data do vyslacího pole adresovaného jako BuffIn
                    MonitorPrint(BitConverter.ToString(buff_in) + "\r\n");
                    // The write position advances by the length actually returned, not by krok.
                    Buffer.BlockCopy(buff_in, 0, buffIn, offset, buff_in.Length);
                    offset += buff_in.Length;
                }
            }


            /// <summary>
            /// Cteni bufferu na i2c  -true EEPROMA neodpovida hlasi chybu
            /// </summary>
            /// <param name="I2C_address"></param>
            /// <param name="address"></param>
            private static bool NecteniI2C(byte I2C_address, byte address)
            {
                // Probes the address with bit 1 toggled, so 0xA0 is probed as 0xA2 and 0xA2 as
                // 0xA0, by reading one byte. It returns true only when the read fails with exactly
                // the no-ACK message; a successful read or any other error returns false.
                try
                {
                    byte[] buff = new byte[1];
                    byte adresaI2C = I2C_address;
                    if ((adresaI2C & 0x02) == 0) adresaI2C |= 0x02; else adresaI2C &= 0xfd;
                    CteniI2C(adresaI2C, address, ref buff, buff.Length);
                }
                catch (Exception ex)
                {
                    if (ex.Message == "EEPROM nevrací ACK") return true;
                }
                return false;
            }




            private static KAPAC_KLAVESNICE_AWOS StruktKlav(USB usb)
            {
                // The reply is deserialized from offset 0 at the first non-zero byte found. A
                // reply that is all zeros or empty returns null, which the caller must handle.
                KAPAC_KLAVESNICE_AWOS klavesnice = new KAPAC_KLAVESNICE_AWOS();
                byte[] buff = PELMELIO.Pelmelio.Protokol5Toshiba(usb, VYROBNI_PRIKAZ.DOTAZ_VYROB_RADA);
                for (int i = 0; i < buff.Length; i++)
                {
                    if (!buff[i].Equals(0x00))//pokud jsou samé nuly
                    {
                        klavesnice.Deserialize(buff, 0);
                        return klavesnice;
                    }
                }
                return null;
            }
            #endregion
            #region" Testy PCE"
            public static string AplicCRC(string pathFirmware, ushort addr, byte[] buffOut)
            {
                // Copies the firmware text file into the application directory under the same file
                // name, dropping every line that is exactly "q". It then appends an "@" line with
                // the address in four hex digits, the bytes as space-separated hex sixteen to a
                // line, and a final "q". For example address 0x1000 with 20 bytes gives "@1000", a
                // line of 16 bytes, a line of 4 bytes and "q". The new path is returned.
                string new_path = Application.StartupPath + "\\" + Path.GetFileName(pathFirmware);
                string line;
                byte pocetbytu = 16; //aby se insertovaly radky se 16 hodnotami jak je u prekladace FW zvykem
                StreamReader file = new StreamReader(pathFirmware);
                StreamWriter outputfile = new StreamWriter(new_path);

                while ((line = file.ReadLine()) != null)
                {
                    if (line != "q")
                        outputfile.WriteLine(line);
                }
                // The source is closed before the trailer is written. Because every original "q"
                // line has been dropped, the appended "q" is the only terminator in the new file.
                file.Close();
                outputfile.WriteLine("@" + addr.ToString("X4"));
                for (int i = 0; i < buffOut.Length; i += pocetbytu)
                {
                    outputfile.WriteLine(BitConverter.ToString(buffOut, i, Math.Min(buffOut.Length - i, pocetbytu)).Replace("-", " "));
                }
                outputfile.WriteLine("q");
                outputfile.Close();

                return new_path;
            }

            private static bool VybraneVyrCislo(string vyr_c_str, int[] kod_pelmelio)
            {
                // Checks whether characters 2 to 4 of the production number equal any code written
                // with three digits, so "12045678" matches code 45. A null code list gives false,
                // and a number shorter than five characters makes Substring throw.
                if (kod_pelmelio == null) return false;
                for (int i = 0; i < kod_pelmelio.Length; i++)
                {
                    if (vyr_c_str.Substring(2, 3).Equals(kod_pelmelio[i].ToString("000")))
                        return true;
                }
                return false;

            }

        }
            #endregion
        }
