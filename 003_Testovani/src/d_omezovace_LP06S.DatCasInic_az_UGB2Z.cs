/*
 * Runs a series of production measurements on a board with a DS2756 chip. Each method first sets
 * up the tester with BINNastav, ZNastav, MUXNastav and DMUXNastav, waits for the board to settle,
 * then reads either the meter or the chip and stores the results with frm.Uloz_do_table.
 * DatCasInic rewrites the chip's data block at address 0x20 with serial number, hardware version,
 * server time, battery type and a rework count, then reads the block back to check it.
 * Uspor_mod_DS2756 sets and verifies the chip's address 0x31, and IKLUM relies on it running
 * first. Several methods, such as UGB1Z, UGB2Z and UBAT_B, leave the meter or source as earlier
 * calls set them, so the order of calls matters.
 */
using System;
using System.Windows.Forms;

using Tester;


namespace Testovani
{
    #region Testy
    partial class Testy
    {
        public static partial class d_omezovace_LP06S
        {
            /// <summary>
            /// Builds the chip's data-block record, writes it over the 2-wire link, checks that the
            /// chip's current reading is zero, then reads the block back. The stored DatCasInic
            /// entry is the read-back time, or an empty string when the written and read records
            /// differ. It throws if a status check fails, if the BAT_TYP parameter is missing, or
            /// if the current does not read zero.
            /// </summary>
            private static void DatCasInic()
            {
                string fce = "DatCasInic";

                EEPROM.WRITE_DS2756_EEPROM_1 zapsano = new EEPROM.WRITE_DS2756_EEPROM_1();
                EEPROM.WRITE_DS2756_EEPROM_1 precteno = new EEPROM.WRITE_DS2756_EEPROM_1();
                // True when the form has no control named Repase; in that case the rework count is
                // set to 0 and is not stored.
                bool nema_Repase = frm.FindControl("Repase") == null;

                // Without the battery, the binary outputs are set here; with it, they stay as
                // earlier steps left them.
                if (!test_s_baterkou)
                {
                    BINNastav(0x0010);
                }
                ZNastav(Zdroj_Norm, Zdroj_Off);
                MUXNastav(MUX0.DIN0, MUX1.DIN1, MUX2.DIN2_3H, MUX3.DIN3_3H, MUX4.DIN4_3H, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);

                byte[] pData;

                // Three header bytes (0xCC, command, address) followed by room for the serialized
                // record, so Serialize at offset 3 fits exactly. The same buffer is reused for
                // every command below, and the length argument of SProved limits how many bytes
                // are sent.
                byte[] cmd_out = new byte[3 + zapsano.StructSize];
                cmd_out[0] = 0xCC;
                cmd_out[1] = 0x6C;
                cmd_out[2] = 0x33;
                cmd_out[3] = 0x00;

                // Sends the first four bytes with nothing read back, then waits 100 ms before the
                // current is read.
                SProved(SFUNKCE.sf_2WireCom, 4, 0, cmd_out, out pData);
                wait.ms(100);

                ushort[] pDataX;
                // Reads a chip frame through the word-list form of SProved; word 9 of the reply is
                // decoded as current with divisor 1.
                SProved(new UInt16[] { 3, 794, 0xCC69, 0x0000 }, out pDataX);
                Double proud = Curr_decodeDS2756(pDataX[9], 1);

                cmd_out[1] = 0x6C;
                cmd_out[2] = 0x33;
                // Writes the negated current in steps of 0.015625, rounded up before the sign
                // flip. Example: proud 0.05 gives 3.2, ceiling 4, times -1 is -4, and the
                // unchecked byte cast stores 252 (0xFC). For proud -0.03 the value is -1.92,
                // ceiling -1, so 1 is stored.
                cmd_out[3] = (byte)(int)(System.Math.Ceiling(proud / 0.015625) * -1);
                SProved(SFUNKCE.sf_2WireCom, 4, 0, cmd_out, out pData);

                // Writes 0x7C to address 0x07; the read that follows confirms its top two bits.
                cmd_out[1] = 0x6C;
                cmd_out[2] = 0x07;
                cmd_out[3] = 0x7C;
                SProved(SFUNKCE.sf_2WireCom, 4, 0, cmd_out, out pData);

                cmd_out[1] = 0x69;
                cmd_out[2] = 0x07;
                SProved(SFUNKCE.sf_2WireCom, 3, 20, cmd_out, out pData);  //precist nastaveni 0x07
                // Reply data starts at pData[4]; shifting right by 6 leaves bits 7 and 6, which
                // must be 01. The written 0x7C passes (0x7C >> 6 = 1); any value with bit 7 set or
                // bit 6 clear throws.
                if ((byte)(pData[4] >> 6) != 1)
                    throw new Exception("fce DatCasInic (LOCK!=1)");

                // Writes two zero bytes starting at address 0x10; cmd_out[4] fits because the
                // buffer is 3 + StructSize long.
                cmd_out[1] = 0x6C;
                cmd_out[2] = 0x10;
                cmd_out[3] = 0x00;
                cmd_out[4] = 0x00;
                SProved(SFUNKCE.sf_2WireCom, 5, 0, cmd_out, out pData);

                // Reads 20 bytes from address 0x20. These contents seed the record, so fields not
                // overwritten below keep the chip's values.
                cmd_out[1] = 0x69;
                cmd_out[2] = 0x20;
                SProved(SFUNKCE.sf_2WireCom, 3, 20, cmd_out, out pData);

                zapsano.Deserialize(pData, 4);
                // Convert.ToUInt32 throws on an empty, non-numeric or out-of-range serial number
                // in txtVyrC, so in that case nothing is written to the chip.
                zapsano.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                zapsano.VerzeHW = HeliosVER_DPS();
                zapsano.DatCasInic = GenDB.DB.GetServerDateTime(GenDB.DB.Con);
                // The parameter must parse as a byte (0 to 255); otherwise the method aborts
                // before writing.
                if (!byte.TryParse(Hodnota("BAT_TYP"), out zapsano.StopMod))
                    throw new Exception("Hodnota parametru BAT_TYP nenalezena");
                zapsano.Spotreba = 0;
                // The count goes up from the chip's previous value only when the Repase control
                // exists, a battery test is running and the box is checked; in every other case it
                // is reset to 0. The cast throws if Repase is not a CheckBox.
                if (nema_Repase || !test_s_baterkou || !((CheckBox)frm.FindControl("Repase")).Checked)
                    zapsano.PocetRepasi = 0;
                else
                    zapsano.PocetRepasi++;

                // The status write and check are repeated just before the block write, so the
                // block is written only after bits 7..6 read 01.
                cmd_out[1] = 0x6C;
                cmd_out[2] = 0x07;
                cmd_out[3] = 0x7C;
                SProved(SFUNKCE.sf_2WireCom, 4, 0, cmd_out, out pData);

                cmd_out[1] = 0x69;
                cmd_out[2] = 0x07;
                SProved(SFUNKCE.sf_2WireCom, 3, 20, cmd_out, out pData);
                if ((byte)(pData[4] >> 6) != 1)
                    throw new Exception("fce DatCasInic (LOCK!=1)");

                cmd_out[1] = 0x6C;
                cmd_out[2] = 0x20;
                // Serializes the record right after the header; the full buffer length is then
                // sent.
                zapsano.Serialize(cmd_out, 3);
                SProved(SFUNKCE.sf_2WireCom, cmd_out.Length, 0, cmd_out, out pData);

                // Issues command 0x48 for address 0x20 after the block write, with no reply read.
                cmd_out[1] = 0x48;
                cmd_out[2] = 0x20;
                SProved(SFUNKCE.sf_2WireCom, 3, 0, cmd_out, out pData);

                // Without the battery, the board is powered off for 500 ms and back on, then given
                // 100 ms to settle before the current is read again.
                if (!test_s_baterkou)
                {
                    ZNastav(Zdroj_Off, Zdroj_Off);

                    wait.ms(500);
                    ZNastav(Zdroj_Norm, Zdroj_Off);
                    wait.ms(100);
                }

                ushort[] pDataY;
                // Same frame read as before, except that the last word is 0x1000.
                SProved(new UInt16[] { 3, 794, 0xCC69, 0x1000 }, out pDataY);
                proud = Curr_decodeDS2756(pDataY[9], 1);

                String res;
                double dProud = System.Math.Abs(proud);
                // Rounds the magnitude to three decimals through a string round trip; both
                // conversions use the current culture, so they agree. Example: 0.0004 becomes
                // 0.000 and passes, while 0.0006 becomes 0.001 and throws.
                dProud = Convert.ToDouble(dProud.ToString("0.000"));
                if (dProud != 0)
                    throw new Exception("Nepodařilo se vynulovat proud. reg. v 1Wire(proudDS2756=" + proud.ToString("0.000") + ", a má být 0,000A)");

                cmd_out[1] = 0x69;
                cmd_out[2] = 0x20;
                SProved(SFUNKCE.sf_2WireCom, 3, 20, cmd_out, out pData);

                precteno.Deserialize(pData, 4);

                res = string.Empty;
                // The time is stored only when IsEqual reports that the written and read-back
                // records match; otherwise the entry is left empty.
                if (zapsano.IsEqual(precteno))
                    res = precteno.DatCasInic.ToString();
                frm.Uloz_do_table(fce, res);
                frm.Uloz_do_table("BAT_TYP", precteno.StopMod.ToString());
                // The rework count is stored only when the form has a Repase control.
                if(!nema_Repase)
                    frm.Uloz_do_table("Repase", precteno.PocetRepasi.ToString());
            }
            
            /// <summary>
            /// Sets and checks the status byte at address 0x07 the same way as DatCasInic, writes
            /// 0x20 to address 0x31, sends commands 0x48 and 0xB8 for that address, and reads it
            /// back. It throws if the status top bits are not 01 or if bits 7..5 of address 0x31
            /// are not 001; 0x20 &gt;&gt; 5 = 1 passes.
            /// </summary>
            private static void Uspor_mod_DS2756()
            {
                // 19 bytes long, though this method never sends more than the first four.
                byte[] cmd_out = new byte[19];
                byte[] pData;
                cmd_out[0] = 0xCC;

                BINNastav(0x0010);
                ZNastav(Zdroj_Norm, Zdroj_Off);
                MUXNastav(MUX0.DIN0, MUX1.DIN1, MUX2.DIN2_3H, MUX3.DIN3_3H, MUX4.DIN4_3H, MUX5.DIN5, MUX6.Off, MUX7.DIN7);
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);

                cmd_out[1] = 0x6C;                                  
                cmd_out[2] = 0x07;
                cmd_out[3] = 0x7C;
                SProved(SFUNKCE.sf_2WireCom, 4, 0, cmd_out, out pData); 
                cmd_out[1] = 0x69;
                cmd_out[2] = 0x07;
                SProved(SFUNKCE.sf_2WireCom, 3, 20, cmd_out, out pData);
                if ((byte)(pData[4] >> 6) != 1)
                    throw new Exception("fce Uspor_mod_DS2756(LOCK!=1)");

                cmd_out[1] = 0x6C;
                cmd_out[2] = 0x31;
                cmd_out[3] = 0x20;
                SProved(SFUNKCE.sf_2WireCom, 4, 0, cmd_out, out pData);

                cmd_out[1] = 0x48;                                 
                cmd_out[2] = 0x31;
                SProved(SFUNKCE.sf_2WireCom, 3, 0, cmd_out, out pData);

                cmd_out[1] = 0xB8;                  //prestup do rezimu uspani
                cmd_out[2] = 0x31;
                SProved(SFUNKCE.sf_2WireCom, 3, 0, cmd_out, out pData);

                cmd_out[1] = 0x69;
                cmd_out[2] = 0x31;
                SProved(SFUNKCE.sf_2WireCom, 3, 20, cmd_out, out pData);
                if ((byte)(pData[4] >> 5) != 1)
                    throw new Exception("fce Uspor_mod_DS2756(PMOD!=1)");
            }

            /// <summary>
            /// Measures with the meter on IKL_200 and stores the single averaged value under both
            /// IKL_MIN and IKL_MAX.
            /// </summary>
            private static void IKL()
            {
                string fce = "IKL_MIN";
                double test_par = 0;

                BINNastav(0x0010);
                ZNastav(Zdroj_Norm, Zdroj_Off);
                MUXNastav(MUX0.DIN0, MUX1.DIN1, MUX2.DIN2_3H, MUX3.DIN3_3H, MUX4.DIN4_3H, MUX5.DIN5, MUX6.Off, MUX7.DIN7);
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);
                MNastav(MERVST.IKL_200, Rozsah_0);
                wait.ms(100);
                CekejNaIntervalPrumer(fce, out test_par, 50, 3, 100, 5000, 300);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", test_par.ToString(), 3);
            }

            /// <summary>
            /// Depends on Uspor_mod_DS2756 running first. Afterwards MUX2..4 are switched off and
            /// all DMUX channels zeroed before measuring, and the averaging call gets 0.5 and 1000
            /// where IKL passes 50 and 300.
            /// </summary>
            private static void IKLUM()
            {
                string fce = "IKLUM";
                double test_par = 0;

                Uspor_mod_DS2756();
                wait.ms(100);
    
                MUXNastav(MUX0.DIN0, MUX1.DIN1, MUX2.Off, MUX3.Off, MUX4.Off, MUX5.DIN5, MUX6.Off, MUX7.DIN7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.IKL_200, Rozsah_0);

                CekejNaIntervalPrumer(fce, out test_par, 0.5, 3, 100, 5000, 1000);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
            }

            /// <summary>
            /// Takes four measurements in order, each using the meter mode set at the start. The
            /// UJ5 step changes only the DMUX and keeps the MUX routing of the UJ11 step, so
            /// reordering the steps changes what is measured.
            /// </summary>
            private static void UJ10_12_11_5()
            {
                string fce = "UJ10_MIN";
                double test_par = 0;

                BINNastav(0x0400);
                ZNastav(Zdroj_Norm, Zdroj_Off);
                MUXNastav(MUX0.DIN0, MUX1.DIN1, MUX2.Spojen1, MUX3.Off, MUX4.Off, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MNastav(MERVST.UDCZS_10, Rozsah_0);
                wait.ms(100);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UJ10_MAX", test_par.ToString(), 3);

                fce = "UJ12_MIN";
                MUXNastav(MUX0.Spojen1, MUX1.DIN1, MUX2.Off, MUX3.Off, MUX4.Off, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UJ12_MAX", test_par.ToString(), 3);

                fce = "UJ11_MIN";
                MUXNastav(MUX0.DIN0, MUX1.Spojen1, MUX2.Off, MUX3.Off, MUX4.Off, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UJ11_MAX", test_par.ToString(), 3);

                fce = "UJ5_MIN";
                DMUXNastav(0, 2, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UJ5_MAX", test_par.ToString(), 3);
            }

            /// <summary>
            /// Passes 7 as the MNastav range argument where the other methods use Rozsah_ values,
            /// and reads once with CekejNaHodnotu instead of an averaged interval.
            /// </summary>
            private static void UJ10_23()
            {
                string fce = "UJ10-23";
                double test_par = 0;

                BINNastav(0x0401);
                ZNastav(Zdroj_Norm, Zdroj_Off);
                MUXNastav(MUX0.DIN0, MUX1.DIN1, MUX2.Spojen2, MUX3.Spojen2, MUX4.Off, MUX5.DIN5, MUX6.Off, MUX7.DIN7);
                DMUXNastav(0, 0, 1, 1, 0, 0, 0, 0);
                MNastav(MERVST.UDC, 7);
                wait.ms(100);
                CekejNaHodnotu(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
            }

            /// <summary>
            /// Takes an averaged UDC reading, then an averaged IKL_200 reading, and stores their
            /// quotient under both keys. Example: 2.0 and 0.5 give 4.0.
            /// </summary>
            private static void R1()
            {
                string fce = "R1_MIN";

                double UL_4420, UL_441;

                ZNastav(Zdroj_Norm, Zdroj_Off);
                MUXNastav(MUX0.DIN0, MUX1.Spojen2, MUX2.Spojen2, MUX3.Off, MUX4.Off, MUX5.DIN5, MUX6.Off, MUX7.DIN7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.UDC, Rozsah_1);
                BINNastav(0x0401);

                wait.ms(200);
                CtiPrumer(out UL_4420);
                MNastav(MERVST.IKL_200, Rozsah_0);
                wait.ms(200);
                CtiPrumer(out UL_441);

                // UL_441 is reused to hold the quotient.
                UL_441 = UL_4420 / UL_441;
                // Binary outputs are cleared after the reading.
                BINNastav(0);
                frm.Uloz_do_table(fce, UL_441.ToString(), 3);
                frm.Uloz_do_table("R1_MAX", UL_441.ToString(), 3);
            }

            /// <summary>
            /// Same quotient procedure as R1, with different MUX and DMUX routing.
            /// </summary>
            private static void R47()
            {
                string fce = "R47_MIN";

                double UL_442, UL_441;

                ZNastav(Zdroj_Norm, Zdroj_Off);
                MUXNastav(MUX0.DIN0, MUX1.Spojen2, MUX2.Off, MUX3.Spojen1, MUX4.Off, MUX5.DIN5, MUX6.Off, MUX7.DIN7);
                DMUXNastav(0, 2, 0, 1, 0, 0, 0, 0);

                MNastav(MERVST.UDC, Rozsah_1);
                BINNastav(0x0401);

                wait.ms(200);
                CtiPrumer(out UL_442);
                MNastav(MERVST.IKL_200, Rozsah_0);
                wait.ms(200);
                CtiPrumer(out UL_441);

                UL_441 = UL_442 / UL_441;
                BINNastav(0);
                frm.Uloz_do_table(fce, UL_441.ToString(), 3);
                frm.Uloz_do_table("R47_MAX", UL_441.ToString(), 3);
            }


            /// <summary>
            /// First reads the source voltage and passes it to KalibraceU, applying the result as
            /// the new first source setting; all later steps use that calibrated source. It then
            /// measures four currents on IKL_200, changing only the binary outputs between them.
            /// </summary>
            private static void IZKRAT_Q1_Q2_Q3()
            {
                string fce = "IZKRAT_MIN";
                double test_par = 0;

                BINNastav(0x0402);
                ZNastav(Zdroj_Norm, Zdroj_Off);

                MUXNastav(MUX0.Spojen1, MUX1.DIN1, MUX2.Off, MUX3.Off, MUX4.Off, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UDCZS_10, Rozsah_0);
                wait.ms(300);
                MCti(out test_par);
                ZNastav(KalibraceU(Zdroj_Norm, test_par, 1), Zdroj_Off);

                MUXNastav(MUX0.DIN0, MUX1.DIN1, MUX2.Off, MUX3.Off, MUX4.Off, MUX5.DIN5, MUX6.Off, MUX7.DIN7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.IKL_200, Rozsah_0);
                wait.ms(200);

                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_MAX", test_par.ToString(), 3);

                fce = "IZKRAT_Q1_MIN";
                // Each variant adds two of the bits 0x80, 0x40 and 0x20 to 0x0402: Q1 adds
                // 0x80|0x40, Q2 adds 0x80|0x20 and Q3 adds 0x40|0x20. Each therefore leaves out a
                // different one of the three bits.
                BINNastav(0x04C2);
                wait.ms(200);

                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_Q1_MAX", test_par.ToString(), 3);

                fce = "IZKRAT_Q2_MIN";
                BINNastav(0x04A2);
                wait.ms(200);

                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_Q2_MAX", test_par.ToString(), 3);

                fce = "IZKRAT_Q3_MIN";
                BINNastav(0x0462);
                wait.ms(200);

                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_Q3_MAX", test_par.ToString(), 3);
            }

            /// <summary>
            /// Five voltage readings on UDCZS_10. UJ14 and UJ18 change only the DMUX and keep the
            /// routing and binary setting of the UJ20 step.
            /// </summary>
            private static void UJ6_19()
            {
                string fce = "UJ6_MIN";
                double test_par = 0;

                BINNastav(0x0110);
                ZNastav(Zdroj_Norm, Zdroj_Off);
                MUXNastav(MUX0.Spojen1, MUX1.DIN1, MUX2.DIN2_3H, MUX3.DIN3_3H, MUX4.DIN4_3H, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(3, 0, 7, 7, 0, 0, 0, 0);

                MNastav(MERVST.UDCZS_10, Rozsah_0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UJ6_MAX", test_par.ToString(), 3);

                fce = "UJ20_MIN";
                BINNastav(0x0400);
                MUXNastav(MUX0.DIN0, MUX1.Spojen1, MUX2.DIN2_3H, MUX3.DIN3_3H, MUX4.DIN4_3H, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(0, 5, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UJ20_MAX", test_par.ToString(), 3);

                fce = "UJ14_MIN";
                DMUXNastav(0, 6, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UJ14_MAX", test_par.ToString(), 3);

                fce = "UJ18_MIN";
                DMUXNastav(0, 7, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UJ18_MAX", test_par.ToString(), 3);

                fce = "UJ19_MIN";
                MUXNastav(MUX0.Spojen1, MUX1.DIN1, MUX2.DIN2_3H, MUX3.DIN3_3H, MUX4.DIN4_3H, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(4, 0, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UJ19_MAX", test_par.ToString(), 3);
            }

            /// <summary>
            /// Calibrates the first source from a meter reading while the second stays at 3.8. It
            /// then records the chip's voltage from reply word 8, the meter current proud_etal, and
            /// the difference between that and the chip's current from reply word 9.
            /// </summary>
            private static void UBAT_IZ1W10()
            {
                string fce = "UBAT_MIN";
                double test_par = 0;

                ZNastav(Zdroj_Norm, 3.8);
                MNastav(MERVST.UDCZS_10, Rozsah_0);

                MUXNastav(MUX0.DIN0, MUX1.Spojen1, MUX2.DIN2_3H, MUX3.DIN3_3H, MUX4.DIN4_3H, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(0, 4, 7, 7, 0, 0, 0, 0);
                BINNastav(0x0400);
                wait.ms(1000);
                MCti(out test_par);
                
                ZNastav(KalibraceU(Zdroj_Norm, test_par, 1), 3.8);

                MUXNastav(MUX0.Spojen1, MUX1.DIN1, MUX2.DIN2_3H, MUX3.DIN3_3H, MUX4.DIN4_3H, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(4, 0, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                ushort[] pDataX = { 3, 794, 0xCC69, 0x0000 };
                ushort[] pData;
                SProved(pDataX, out pData);
                // Word 8 of the chip reply is decoded as voltage.
                Double volty = Volts_decodeDS2756(pData[8]);
                frm.Uloz_do_table(fce, volty.ToString(), 3);
                frm.Uloz_do_table("UBAT_MAX", volty.ToString(), 3);

                fce = "IZ1W10_ETAL";
                MUXNastav(MUX0.DIN0, MUX1.DIN1, MUX2.DIN2_3H, MUX3.DIN3_3H, MUX4.DIN4_3H, MUX5.DIN5, MUX6.DIN6, MUX7.Spojen1);
                DMUXNastav(0, 0, 7, 7, 0, 0, 1, 0);
                MNastav(MERVST.IDC, Rozsah_0);
                wait.ms(200);

                double proud_etal;
                MCti(out proud_etal);

                frm.Uloz_do_table(fce, proud_etal.ToString(), 3);

                fce = "IZ1W10_MIN";
                wait.ms(300);
                ushort[] pDataY = { 3, 794, 0xCC69, 0x0000 };
                ushort[] pData2;
                SProved(pDataY, out pData2);
                // Unlike DatCasInic, the current is decoded with R_1Wire instead of 1.
                Double proud = Curr_decodeDS2756(pData2[9], R_1Wire);

                // Positive when the meter reads more than the chip; for example, 0.500 and 0.480
                // give 0.020.
                double proud_rel = proud_etal - proud;

                frm.Uloz_do_table(fce, proud_rel.ToString(), 3);
                frm.Uloz_do_table("IZ1W10_MAX", proud_rel.ToString(), 3);
            }

            /// <summary>
            /// Both readings use a fixed source of 1.9 and pass 5000 and 1000 as extra arguments to
            /// the averaging call. The UD6 step changes the DMUX and binary outputs but keeps the
            /// MUX routing.
            /// </summary>
            private static void UD5_6()
            {
                string fce = "UD5_MIN";
                double test_par = 0;

                ZNastav(1.9, Zdroj_Off);
                MNastav(MERVST.UDCZS_10, Rozsah_0);

                MUXNastav(MUX0.Spojen1, MUX1.DIN1, MUX2.Off, MUX3.Spojen2, MUX4.Off, MUX5.DIN5, MUX6.Off, MUX7.DIN7);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0x0201);
                wait.ms(100);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100, 5000, 1000);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UD5_MAX", test_par.ToString(), 3);

                fce = "UD6_MIN";

                DMUXNastav(5, 4, 0, 0, 0, 0, 0, 0);
                BINNastav(0x0011);

                wait.ms(100);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100, 5000, 1000);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UD6_MAX", test_par.ToString(), 3);
            }

            /// <summary>
            /// Reads the chip's voltage from word 8 with binary outputs cleared, without setting
            /// the source or the meter.
            /// </summary>
            private static void UBAT_B()
            {
                string fce = "UBAT_B_MIN";

                BINNastav(0);
                MUXNastav(MUX0.DIN0, MUX1.DIN1, MUX2.DIN2_3H, MUX3.DIN3_3H, MUX4.DIN4_3H, MUX5.DIN5, MUX6.Off, MUX7.DIN7);
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                ushort[] pDataX = { 3, 794, 0xCC69, 0x0000 };
                ushort[] pData;
                SProved(pDataX, out pData);
                Double predchozi_volty = Volts_decodeDS2756(pData[8]);
                frm.Uloz_do_table(fce, predchozi_volty.ToString(), 3);
                frm.Uloz_do_table("UBAT_B_MAX", predchozi_volty.ToString(), 3);
            }

            /// <summary>
            /// UGB1 and UGB2 differ only in the first DMUX channel, 5 versus 7.
            /// </summary>
            private static void UGB1()
            {
                string fce = "UGB1_MIN";
                double test_par = 0;

                BINNastav(0);
                MUXNastav(MUX0.Spojen1, MUX1.DIN1, MUX2.DIN2_3H, MUX3.DIN3_3H, MUX4.DIN4_3H, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(5, 0, 7, 7, 0, 0, 0, 0);
                MNastav(MERVST.UDCZS_10, Rozsah_0);


                wait.ms(200);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UGB1_MAX", test_par.ToString(), 3);
            }

            private static void UGB2()
            {
                string fce = "UGB2_MIN";
                double test_par = 0;

                BINNastav(0);
                MUXNastav(MUX0.Spojen1, MUX1.DIN1, MUX2.DIN2_3H, MUX3.DIN3_3H, MUX4.DIN4_3H, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(7, 0, 7, 7, 0, 0, 0, 0);
                MNastav(MERVST.UDCZS_10, Rozsah_0);


                wait.ms(200);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UGB2_MAX", test_par.ToString(), 3);
            }

            /// <summary>
            /// Divides the averaged reading by 4.7 before storing it; for example, 0.94 gives 0.2.
            /// </summary>
            private static void IZ600()
            {
                string fce = "IZ600_MIN";
                double test_par = 0;

                BINNastav(0x0001);
                MUXNastav(MUX0.Spojen1, MUX1.Spojen2, MUX2.Off, MUX3.Off, MUX4.Off, MUX5.DIN5, MUX6.Off, MUX7.DIN7);
                DMUXNastav(6, 3, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UDCZS_10, Rozsah_0);


                wait.ms(200);

                CtiPrumer(out test_par);

                test_par /= 4.7;
                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("IZ600_MAX", test_par.ToString(), 3);
            }

            /// <summary>
            /// Does not set the meter or the source, so it measures with whatever MNastav and
            /// ZNastav last set.
            /// </summary>
            private static void UGB1Z()
            {
                string fce = "UGB1Z_MIN";
                double test_par = 0;

                BINNastav(0x0001);
                MUXNastav(MUX0.Spojen1, MUX1.DIN1, MUX2.Off, MUX3.Off, MUX4.Off, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);

                wait.ms(200);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UGB1Z_MAX", test_par.ToString(), 3);
            }

            /// <summary>
            /// Same as UGB1Z except that the first DMUX channel is 7.
            /// </summary>
            private static void UGB2Z()
            {
                string fce = "UGB2Z_MIN";
                double test_par = 0;

                BINNastav(0x0001);
                MUXNastav(MUX0.Spojen1, MUX1.DIN1, MUX2.Off, MUX3.Off, MUX4.Off, MUX5.DIN5, MUX6.DIN6, MUX7.DIN7);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);

                wait.ms(200);
                CekejNaIntervalPrumerMin(fce, out test_par, 3, 100);

                frm.Uloz_do_table(fce, test_par.ToString(), 3);
                frm.Uloz_do_table("UGB2Z_MAX", test_par.ToString(), 3);
            }
        }
    }
    #endregion
}
