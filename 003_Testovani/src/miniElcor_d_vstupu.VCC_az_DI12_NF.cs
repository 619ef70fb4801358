/*
 * Runs a set of hardware tests on a board through a test fixture and records each result in the
 * form's table through frm.Uloz_do_table. A measuring step sets the fixture supplies (ZNastav),
 * the binary outputs (BINNastav), the signal routing (MUXNastav, DMUXNastav) and the meter channel
 * (MNastav), then waits for a reading within limits. The digital output and input tests first send
 * a configuration block to the module over Modbus on usbC0 at address AdrModul, save it to EEPROM
 * and reset the module, through KonfigDO, KonfigDI_VF or KonfigDI_NF, before anything is measured
 * or read. The pulse-counter tests also clear the counter registers after configuring, then read
 * the counts back. OdblokujDeskuDS2756 reads a code from a chip, builds a block from it with a
 * CRC, writes the block and reads it back, and throws if any check fails.
 */
using System;
using System.Windows.Forms;





using MODBUS;


using Myarray;
using System.IO.Ports;

using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class miniElcor_d_vstupu
        {
            /// <summary>
            /// Throws an Exception at the first failed check: wrong code byte, wrong status bits,
            /// or a readback that differs from what was written. The requests are sent in a fixed
            /// order, and every request reuses buff, so only the bytes changed just before each
            /// SProved call differ between them.
            /// </summary>
            static private void OdblokujDeskuDS2756()
            {
                MUXNastav(MUX0.MUX7, MUX1.MUX7, MUX2.MUX6, MUX3.MUX6, MUX4.MUX1, MUX5.MUX0, MUX6.MUX2, MUX7.MUX4);
                DMUXNastav((ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 4, (ushort) 4, (ushort) 0, (ushort) 4);

                // buff holds a three-byte header plus the 18-byte data block copied in at offset
                // 3, so 3 + 18 = 21 bytes. buff[0] is never changed after this line, so every
                // request starts with the same byte.
                byte[] buff = new byte[21]; byte[] OdpovedT;
                buff[0] = 0xcc; buff[1] = 0x33;
                byte[] pwd = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; //práva
                byte[] pwd_key = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }; byte[] pwd2 = new byte[8];
                // The eight combined code bytes fill indexes 0 to 7, and ModbusCRCAdd, given iadd
                // = 8, adds the 16-bit CRC after them, which uses the last two of the ten bytes.
                byte[] crccouper = new byte[10];
                int iadd = 8;
                // Bytes 0 to 9 take crccouper and bytes 10 to 17 take pwd_key, and the same 18
                // bytes are later compared against the readback.
                byte[] dat2write = new byte[18];
                // The first reply byte pair is skipped and the next eight bytes are taken as the
                // board code; its first byte must equal 0x35.
                SProved(SFUNKCE.CODE_ID_CHIP_CODE, 2, 20, buff, out OdpovedT);
                Buffer.BlockCopy(OdpovedT, 2, pwd2, 0, 8);
                if (!pwd2[0].Equals((byte) 0x35))
                    throw (new Exception("fce OdblokujDeskuDS2756(!adrChipBoard[0].Equals(0x35))"));

                // The code is combined in reverse order: crccouper[0] comes from pwd2[7] and
                // crccouper[7] from pwd2[0], each XORed with the matching byte of pwd.
                for (uint i = 0; i < 8; i++)
                    crccouper[i] = (byte)(pwd2[7 - i] ^ pwd[i]);

                MODBUS.Modbus.ModbusCRCAdd(crccouper, ref iadd);

                // Sends only the first four bytes of buff and waits for no reply; the next request
                // sends three bytes and reads 20 reply bytes for the status check.
                buff[1] = 0x6c; buff[2] = 0x07; buff[3] = 0x7c;
                SProved(SFUNKCE.ONE_WIRE, 4, 0, buff, out OdpovedT);
                buff[1] = 0x69; buff[2] = 0x07;
                SProved(SFUNKCE.ONE_WIRE, 3, 20, buff, out OdpovedT);
                // Only the top two bits of reply byte 4 are tested and must equal 01: a value of
                // 0x40 gives 1 and passes, while 0xC0 gives 3 and throws.
                if (!((OdpovedT[4] >> 6) == 1))
                    throw (new Exception("fce OdblokujDeskuDS2756(LOCK!=1)"));

                buff[1] = 0x6c; buff[2] = 0x40;

                Buffer.BlockCopy(crccouper, 0, dat2write, 0, crccouper.Length);
                Buffer.BlockCopy(pwd_key, 0, dat2write, 10, pwd_key.Length);

                Buffer.BlockCopy(dat2write, 0, buff, 3, dat2write.Length);

                // Unlike the earlier requests, this one sends all 21 bytes of buff, so it carries
                // the whole 18-byte block.
                SProved(SFUNKCE.ONE_WIRE, buff.Length, 0, buff, out OdpovedT);
                // The next two requests are three bytes each and read no reply; they run between
                // the block write and the readback.
                buff[1] = 0x48; buff[2] = 0x40;
                SProved(SFUNKCE.ONE_WIRE, 3, 0, buff, out OdpovedT);
                buff[1] = 0xb8; buff[2] = 0x40;
                SProved(SFUNKCE.ONE_WIRE, 3, 0, buff, out OdpovedT);
                buff[1] = 0x69; buff[2] = 0x40;
                // Reads 22 bytes, which is the 4-byte offset used below plus the 18 bytes that are
                // compared.
                SProved(SFUNKCE.ONE_WIRE, 3, 22, buff, out OdpovedT);

                // Compares reply bytes 4 to 21 with dat2write bytes 0 to 17; any difference
                // throws.
                if (!MyArray.CompareBuff(OdpovedT, 4, dat2write, 0, dat2write.Length))
                    throw (new Exception("fce OdblokujDeskuDS2756(kontrola zápisu nevyšla)"));
            }

            /// <summary>
            /// Turns the first supply on at 3.6 with the second at 0.0 and waits 300 ms before
            /// routing, then waits for the M1_Vcc meter channel to give a reading.
            /// </summary>
            static private void VCC()
            {
                string TestPointName = "VCC";
                Testy.ZNastav(3.6, 0.0);
                wait.ms(300);
                Testy.MUXNastav(MUX0.MUX7, MUX1.MUX3, MUX2.MUX7, MUX3.MUX7, MUX4.MUX7, MUX5.MUX7, MUX6.MUX2, MUX7.MUX7);
                Testy.DMUXNastav((ushort) 7, (ushort) 3, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 0, (ushort) 7);
                Testy.MNastav(MERVST.M1_Vcc, 0);
                double Result;
                CekejNaHodnotu(TestPointName, out Result, 3, 200L, 2000L, 1000L);
                frm.Uloz_do_table(TestPointName, Result.ToString(), 3);
            }

            /// <summary>
            /// Routes the signal and picks the meter channel before the supplies come on, then
            /// switches binary output 1 and both supplies on and waits for an averaged reading
            /// within an interval.
            /// </summary>
            static private void E33()
            {
                string TestPointName = "E33_MIN";

                Testy.MUXNastav(MUX0.MUX7, MUX1.MUX3, MUX2.MUX7, MUX3.MUX7, MUX4.MUX7, MUX5.MUX7, MUX6.MUX2, MUX7.MUX7);
                Testy.DMUXNastav((ushort) 7, (ushort) 5, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 0, (ushort) 7);

                Testy.MNastav(MERVST.M1_Vcc, 0);
                Testy.BINNastav(1);
                Testy.ZNastav(3.6, 8.0);
                double Result;
                CekejNaIntervalPrumerMin(TestPointName, out Result, 3, 200L, 5000L, 1000L);

                // The same Result is stored under both the E33_MIN and E33_MAX names.
                frm.Uloz_do_table(TestPointName, Result.ToString(), 3);
                frm.Uloz_do_table("E33_MAX", Result.ToString(), 3);
            }

            /// <summary>
            /// reset_0 and the zeroed supplies and outputs come first, so the measurement starts
            /// from an unpowered state; only then is binary output 2 set and the second supply
            /// raised to 4.5. As in E33, one Result is stored under both the MIN and MAX names.
            /// </summary>
            static private void UCC_CTS()
            {
                string TestPointName = "UCC_CTS_MIN";
                reset_0();

                Testy.ZNastav(0.0, 0);
                Testy.BINNastav(0);
                Testy.MNastav(MERVST.M1_Vcc, 0);

                Testy.MUXNastav(MUX0.MUX7, MUX1.MUX3, MUX2.MUX7, MUX3.MUX7, MUX4.MUX7, MUX5.MUX7, MUX6.MUX2, MUX7.MUX7);
                Testy.DMUXNastav((ushort) 7, (ushort) 4, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 0, (ushort) 7);

                Testy.BINNastav(2);
                Testy.ZNastav(0.0, 4.5);
                double Result;
                CekejNaIntervalPrumerMin(TestPointName, out Result, 3, 200L, 5000L, 1000L);

                frm.Uloz_do_table(TestPointName, Result.ToString(), 3);
                frm.Uloz_do_table("UCC_CTS_MAX", Result.ToString(), 3);
            }

            /// <summary>
            /// Sets the same state as UCC_CTS, with only the second supply at 4.5, but reads the
            /// M6_IH channel with CekejNaHodnotu instead of an averaged interval.
            /// </summary>
            static private void I_CTS0()
            {
                string TestPointName = "I_CTS0";
                reset_0();

                Testy.ZNastav(0.0, 0);
                Testy.BINNastav(0);
                Testy.BINNastav(2);
                Testy.ZNastav(0.0, 4.5);
                Testy.MUXNastav(MUX0.MUX7, MUX1.MUX3, MUX2.MUX7, MUX3.MUX7, MUX4.MUX7, MUX5.MUX7, MUX6.MUX2, MUX7.MUX7);
                Testy.DMUXNastav((ushort) 7, (ushort) 4, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 0, (ushort) 7);
                Testy.MNastav(MERVST.M6_IH, 0);
                double Result;
                CekejNaHodnotu(TestPointName, out Result, 3, 200L, 2000L, 1000L);

                frm.Uloz_do_table(TestPointName, Result.ToString(), 3);
            }

            /// <summary>
            /// Differs from I_CTS0 in that the first supply is also on at 3.6, and routing selects
            /// MUX3.MUX0 with DMUX channel 3 instead of 7. It does not call reset_0, so it starts
            /// from whatever state the previous step left; every setting it needs is set again
            /// here.
            /// </summary>
            static private void I_CTS1()
            {
                string TestPointName = "I_CTS1";

                Testy.BINNastav(2);
                Testy.ZNastav(3.6, 4.5);
                Testy.MUXNastav(MUX0.MUX7, MUX1.MUX3, MUX2.MUX7, MUX3.MUX0, MUX4.MUX7, MUX5.MUX7, MUX6.MUX2, MUX7.MUX7);
                Testy.DMUXNastav((ushort) 7, (ushort) 4, (ushort) 7, (ushort) 3, (ushort) 7, (ushort) 7, (ushort) 0, (ushort) 7);
                Testy.MNastav(MERVST.M6_IH, 0);
                double Result;
                CekejNaHodnotu(TestPointName, out Result, 3, 200L, 2000L, 1000L);

                frm.Uloz_do_table(TestPointName, Result.ToString(), 3);
            }

            /// <summary>
            /// Follows the UCC_CTS pattern with binary output 4 and the second supply at 3.5, and
            /// stores one averaged result under both UCC_U+_MIN and UCC_U+_MAX.
            /// </summary>
            static private void UCC_U_plus() //UCC U+, U+
            {
                string TestPointName = "UCC_U+_MIN";
                reset_0();

                Testy.ZNastav(0.0, 0);
                Testy.BINNastav(0);
                Testy.BINNastav(4);
                Testy.ZNastav(0.0, 3.5);
                Testy.MUXNastav(MUX0.MUX7, MUX1.MUX3, MUX2.MUX7, MUX3.MUX7, MUX4.MUX7, MUX5.MUX7, MUX6.MUX2, MUX7.MUX7);
                Testy.DMUXNastav((ushort) 7, (ushort) 4, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 0, (ushort) 7);
                Testy.MNastav(MERVST.M1_Vcc, 0);
                double Result;
                CekejNaIntervalPrumerMin(TestPointName, out Result, 3, 200L, 5000L, 1000L);

                frm.Uloz_do_table(TestPointName, Result.ToString(), 3);
                frm.Uloz_do_table("UCC_U+_MAX", Result.ToString(), 3);
            }

            /// <summary>
            /// Same setup as UCC_U_plus, but reads the M6_IH channel as a single value.
            /// </summary>
            static private void I_U_plus_0()
            {
                string TestPointName = "I_U+0";
                reset_0();

                Testy.ZNastav(0.0, 0);
                Testy.BINNastav(0);
                Testy.BINNastav(4);
                Testy.ZNastav(0.0, 3.5);
                Testy.MUXNastav(MUX0.MUX7, MUX1.MUX3, MUX2.MUX7, MUX3.MUX7, MUX4.MUX7, MUX5.MUX7, MUX6.MUX2, MUX7.MUX7);
                Testy.DMUXNastav((ushort) 7, (ushort) 4, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 0, (ushort) 7);
                Testy.MNastav(MERVST.M6_IH, 0);
                double Result;
                CekejNaHodnotu(TestPointName, out Result, 3, 200L, 2000L, 1000L);

                frm.Uloz_do_table(TestPointName, Result.ToString(), 3);
            }

            /// <summary>
            /// Differs from I_U_plus_0 in that the first supply is at 3.6, the second at 4.5, and
            /// the same MUX3/DMUX 3 routing as I_CTS1 is used.
            /// </summary>
            static private void I_U_plus_1()
            {
                string TestPointName = "I_U+1";
                reset_0();

                Testy.ZNastav(0.0, 0);
                Testy.BINNastav(0);
                Testy.BINNastav(4);
                Testy.ZNastav(3.6, 4.5);
                Testy.MUXNastav(MUX0.MUX7, MUX1.MUX3, MUX2.MUX7, MUX3.MUX0, MUX4.MUX7, MUX5.MUX7, MUX6.MUX2, MUX7.MUX7);
                Testy.DMUXNastav((ushort) 7, (ushort) 4, (ushort) 7, (ushort) 3, (ushort) 7, (ushort) 7, (ushort) 0, (ushort) 7);
                Testy.MNastav(MERVST.M6_IH, 0);
                double Result;
                CekejNaHodnotu(TestPointName, out Result, 3, 200L, 2000L, 1000L);

                frm.Uloz_do_table(TestPointName, Result.ToString(), 3);
            }

            /// <summary>
            /// Each of the two stages that misses its interval adds 1 to ChybovyKod. For example,
            /// if the powered stage reads 3.0 but the unpowered stage stays at 0.6, the count is 1
            /// and ERR is stored; the numeric readings themselves are not stored.
            /// </summary>
            static private void EXT_PWR()
            {
                string TestPointName = "EXT_PWR";
                double Result;
                int ChybovyKod = 0;
                Testy.MUXNastav(MUX0.MUX7, MUX1.MUX7, MUX2.MUX7, MUX3.MUX7, MUX4.MUX7, MUX5.MUX7, MUX6.MUX2, MUX7.MUX3);
                Testy.DMUXNastav((ushort) 7, (ushort) 7, (ushort) 7, (ushort) 3, (ushort) 7, (ushort) 7, (ushort) 0, (ushort) 3);
                Testy.MNastav(MERVST.M1_Vcc, 0);
                Testy.BINNastav(1);

                // With both supplies on, the reading must settle between 2.3 and 3.4.
                Testy.ZNastav(3.6, 8.0);
                if (!CekejNaInterval(out Result, 2.3, 3.4, 1000, 5000))
                    ChybovyKod += 1;

                // After both supplies are switched off, the reading must drop to between 0.0 and
                // 0.4.
                Testy.ZNastav(0.0, 0);
                if (!CekejNaInterval(out Result, 0.0, 0.4, 1000, 5000))
                    ChybovyKod += 1;

                // Binary output 1, set at the start, is switched off again before the result is
                // stored.
                Testy.BINNastav(0);
                frm.Uloz_do_table(TestPointName, ChybovyKod > 0 ? "ERR" : "OK");
            }

            /// <summary>
            /// KonfigDO leaves every output switched on with 0xff and the meter on M1_Vcc, so each
            /// loop pass only selects one output with DMUX and expects between 11.0 and 15.0. An
            /// output whose test-point name has no value from Hodnota, for example DO3_1, is
            /// skipped.
            /// </summary>
            static private void DO14_1()
            {
                KonfigDO();
                double Result;
                for (int i = 0; i < 4; i++)
                {
                    string TestPointName = "DO" + Convert.ToString(i + 1) + "_1";
                    if (string.IsNullOrEmpty(Hodnota(TestPointName)))
                        continue;

                    // The DMUX selection is i + 3, the same as in DO14_0, so each output is
                    // routed to the meter in turn.
                    Testy.DMUXNastav((ushort) (i + 3), (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 2, (ushort) 7);
                    wait.ms(100);
                    CekejNaInterval(out Result, 11.0, 15.0, 500, 5000);
                    frm.Uloz_do_table(TestPointName, Result.ToString(), 2);
                }
            }

            /// <summary>
            /// Each pass routes the module's control lines again, writes 0 to the outputs, restores
            /// the metering route and binary output 8, and then selects output i through DMUX,
            /// expecting between 0.0 and 0.5. Test points with no value from Hodnota are skipped
            /// the same way as in DO14_1.
            /// </summary>
            static private void DO14_0()
            {
                KonfigDO();
                double Result;
                for (int i = 0; i < 4; i++)
                {
                    string TestPointName = "DO" + Convert.ToString(i + 1) + "_0";
                    if (string.IsNullOrEmpty(Hodnota(TestPointName)))
                        continue;

                    MUXNastav(MUX0.MUX6, MUX1.MUX5, MUX2.MUX7, MUX3.MUX1, MUX4.MUX7, MUX5.MUX7, MUX6.MUX0, MUX7.MUX6);
                    Testy.DMUXNastav((ushort) 0, (ushort) 0, (ushort) 0, (ushort) 4, (ushort) 7, (ushort) 4, (ushort) 5, (ushort) 0);
                    MODBUS.Modbus.ZapisStavOutMSP(usbC0, AdrModul, 0, 2);
                    Testy.MUXNastav(MUX0.MUX3, MUX1.MUX7, MUX2.MUX7, MUX3.MUX7, MUX4.MUX7, MUX5.MUX7, MUX6.MUX2, MUX7.MUX7);
                    Testy.MNastav(MERVST.M1_Vcc, 0);
                    Testy.BINNastav(8);
                    Testy.DMUXNastav((ushort) (i + 3), (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 2, (ushort) 7);
                    wait.ms(100);
                    CekejNaInterval(out Result, 0.0, 0.5, 500, 5000);
                    frm.Uloz_do_table(TestPointName, Result.ToString(), 2);
                }
            }

            static private void KonfigDO()
            {
                // The buffer holds 64 bytes. ConfigRegMSP returns the
                // byte count, and it is halved to give the register count.
                byte[] COInfo = new byte[64];
                int COInfoCount = 0;

                // Power and routing are set and given 500 ms to settle before the first Modbus
                // write.
                Testy.ZNastav(3.6, 12.0);
                Testy.MUXNastav(MUX0.MUX6, MUX1.MUX5, MUX2.MUX7, MUX3.MUX1, MUX4.MUX7, MUX5.MUX7, MUX6.MUX0, MUX7.MUX6);
                Testy.DMUXNastav((ushort) 0, (ushort) 0, (ushort) 0, (ushort) 4, (ushort) 7, (ushort) 4, (ushort) 5, (ushort) 0);
                wait.ms(500);

                Testy.ConfigRegMSP(COInfo, ref COInfoCount, MODBUS.CONFIG_MSP.OUT_BIN);
                // With COInfoCount = 12, for example, six registers are written starting at 0x17;
                // the Byte cast keeps only the low eight bits of the count.
                MODBUS.Modbus.ZapisRegModbus(usbC0, COInfo, 119, (Byte) AdrModul, 0x17, (Byte) (COInfoCount >> 1), SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 0x2B, (Byte) 1, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 0x2D, (Byte) 1, SECTION.Servisni, 2);
                // The configuration is saved to EEPROM before the reset coil is written, and each
                // coil is followed by 300 ms before the next request.
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte) AdrModul, MODBUS.CA.WriteEEPROM, true, 2); //ZápisEEPROM -zapsat parametrizaci do EEPROM
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte) AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true, 2); //načte konfigurace
                wait.ms(300);

                frm.DotazStopTest();

                // 0xff switches all outputs on, which is the state DO14_1 measures; DO14_0
                // overwrites it with 0 inside its loop.
                MODBUS.Modbus.ZapisStavOutMSP(usbC0, AdrModul, 0xff, 2);

                // The meter route, channel and binary output 8 set here are set again in each
                // DO14_0 pass after it rewrites the outputs.
                Testy.MUXNastav(MUX0.MUX3, MUX1.MUX7, MUX2.MUX7, MUX3.MUX7, MUX4.MUX7, MUX5.MUX7, MUX6.MUX2, MUX7.MUX7);
                Testy.MNastav(MERVST.M1_Vcc, 0);
                Testy.BINNastav(8);
            }

            /// <summary>
            /// Writes the binary-input configuration with the same register, EEPROM and reset
            /// sequence as KonfigDO, waits 500 ms, then reads register 0x3B once.
            /// </summary>
            static private void DI14_1()
            {
                string TestPointName = "DI14_1";
                byte[] COInfo = new byte[64];
                int COInfoCount = 0;
                Int64 Vystup = 0;
                String VV = string.Empty;

                NastavKomunikaci();
                Testy.DMUXNastav((ushort) 0, (ushort) 0, (ushort) 0, (ushort) 4, (ushort) 7, (ushort) 4, (ushort) 5, (ushort) 0);

                Testy.ConfigRegMSP(COInfo, ref COInfoCount, MODBUS.CONFIG_MSP.IN_BIN);
                MODBUS.Modbus.ZapisRegModbus(usbC0, COInfo, 119, (Byte) AdrModul, 0x17, (Byte) (COInfoCount >> 1), SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 0x2B, (Byte) 1, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 0x2D, (Byte) 1, SECTION.Servisni, 2);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte) AdrModul, MODBUS.CA.WriteEEPROM, true, 2);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte) AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true, 2);
                wait.ms(300);

                frm.DotazStopTest();

                wait.ms(500);
                MODBUS.Modbus.CtiRegModbus(usbC0, out Vystup, (Byte) AdrModul, 0x3B, 1, 2);

                // Bits 0 to 3 are appended lowest first: Vystup = 5 (binary 0101) gives "1010".
                for (int i = 0; i < 4; i++)
                    VV = VV + Convert.ToString((Vystup >> i) & 1);

                frm.Uloz_do_table(TestPointName, VV);
            }

            /// <summary>
            /// Writes no configuration, so register 0x3B is read under whatever configuration the
            /// module already holds. Each of the four routing changes is followed by a fresh read,
            /// and only the bit for that step is kept: bit 0, then 1, 2 and 3, giving one character
            /// each.
            /// </summary>
            static private void DI14_0()
            {
                string TestPointName = "DI14_0";
                Int64 Vystup = 0;
                string VV = string.Empty;

                NastavKomunikaci();

                Testy.MUXNastav(MUX0.MUX6, MUX1.MUX5, MUX2.MUX4, MUX3.MUX2, MUX4.MUX7, MUX5.MUX7, MUX6.MUX7, MUX7.MUX7);
                Testy.DMUXNastav((ushort) 0, (ushort) 0, (ushort) 4, (ushort) 0, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7);

                MODBUS.Modbus.CtiRegModbus(usbC0, out Vystup, (Byte) AdrModul, 0x3B, 1, 2);
                VV += Convert.ToString(Vystup & 1);

                Testy.DMUXNastav((ushort) 0, (ushort) 0, (ushort) 5, (ushort) 1, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7);
                MODBUS.Modbus.CtiRegModbus(usbC0, out Vystup, (Byte) AdrModul, 0x3B, 1, 2);
                VV += Convert.ToString((Vystup >> 1) & 1);

                Testy.MUXNastav(MUX0.MUX6, MUX1.MUX5, MUX2.MUX7, MUX3.MUX7, MUX4.MUX7, MUX5.MUX7, MUX6.MUX2, MUX7.MUX4);
                Testy.DMUXNastav((ushort) 0, (ushort) 0, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 6, (ushort) 6);

                MODBUS.Modbus.CtiRegModbus(usbC0, out Vystup, (Byte) AdrModul, 0x3B, 1, 2);
                VV += Convert.ToString((Vystup >> 2) & 1);

                Testy.DMUXNastav((ushort) 0, (ushort) 0, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7);
                MODBUS.Modbus.CtiRegModbus(usbC0, out Vystup, (Byte) AdrModul, 0x3B, 1, 2);
                VV += Convert.ToString((Vystup >> 3) & 1);

                frm.Uloz_do_table(TestPointName, VV);
            }

            /// <summary>
            /// Each input's count is the sum of two two-register reads, pocitadlo1 and
            /// pocitadloTemp1 for DI1, and registers 70 and 72 for DI2. The reads are retried up to
            /// five times with a 1000 ms pause after each zero sum. For example, readings of 0 and
            /// 7 give 7 and stop the loop. If all five sums are zero, 0 is stored after about five
            /// seconds, since the pause also follows the last try.
            /// </summary>
            static private void DI12_VF()
            {
                string TestPointName = "DI1_VF";
                Int64 DIN1 = 0;
                Int64 DIN2 = 0;

                KonfigDI_VF();

                Testy.DMUXNastav((ushort) 0, (ushort) 0, (ushort) 256, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 0);
                for (int tt = 0; tt < 5; tt++)
                {
                    MODBUS.Modbus.CtiRegModbus(usbC0, out DIN1, (Byte) AdrModul, regMSP.pocitadlo1, 2, 2);
                    DIN2 = DIN1;

                    MODBUS.Modbus.CtiRegModbus(usbC0, out DIN1, (Byte) AdrModul, regMSP.pocitadloTemp1, 2, 2);
                    DIN2 += DIN1;
                    if (DIN2.Equals(0))
                        wait.ms(1000);
                    else
                        break;
                }


                frm.Uloz_do_table(TestPointName, DIN2.ToString().ToString());

                TestPointName = "DI2_VF";

                // DIN2 is reset from the first register on each pass, so the DI1 total does not
                // carry into DI2.
                Testy.DMUXNastav((ushort) 0, (ushort) 0, (ushort) 258, (ushort) 1, (ushort) 0, (ushort) 0, (ushort) 0, (ushort) 0);
                for (int tt = 0; tt < 5; tt++)
                {
                    MODBUS.Modbus.CtiRegModbus(usbC0, out DIN1, (Byte) AdrModul, 70, 2, 2);
                    DIN2 = DIN1;

                    MODBUS.Modbus.CtiRegModbus(usbC0, out DIN1, (Byte) AdrModul, 72, 2, 2);
                    DIN2 += DIN1;
                    if (DIN2.Equals(0))
                        wait.ms(1000);
                    else
                        break;
                }

                frm.Uloz_do_table(TestPointName, DIN2.ToString().ToString());
            }

            /// <summary>
            /// Differs from KonfigDI_NF in that it also turns on binary output 1 and both supplies,
            /// writes 1 to registers 0x1F and 0x22 before the configuration block, and sets the
            /// input routing at the end.
            /// </summary>
            static private void KonfigDI_VF()
            {
                byte[] COInfo = new byte[64];
                int COInfoCount = 0;

                NastavKomunikaci();

                Testy.BINNastav(1);
                Testy.ZNastav(3.6, 8.0);
                wait.ms(300);

                MODBUS.Modbus.ZapisRegModbus(usbC0, 1L, 119, (Byte) AdrModul, 0x1F, 1, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 1L, 119, (Byte) AdrModul, 0x22, 1, SECTION.Servisni, 2);

                Testy.ConfigRegMSP(COInfo, ref COInfoCount, MODBUS.CONFIG_MSP.IN_IMP_VF);
                MODBUS.Modbus.ZapisRegModbus(usbC0, COInfo, 119, (Byte) AdrModul, 0x17, (Byte) (COInfoCount >> 1), SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 0x2B, 1, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 0x2D, 1, SECTION.Servisni, 2);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte) AdrModul, MODBUS.CA.WriteEEPROM, true, 2);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte) AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true, 2);
                wait.ms(300);

                frm.DotazStopTest();

                // Zeroes two registers at each of the eight counter addresses, then saves to
                // EEPROM and resets the module again, so the counts read by DI12_VF start from
                // these cleared values.
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, regMSP.pocitadloTemp1, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, regMSP.pocitadlo1, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 72, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 70, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 78, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, regMSP.pocitadlo3, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, regMSP.pocitadloTemp4, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, regMSP.pocitadlo4, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte) AdrModul, MODBUS.CA.WriteEEPROM, true, 2);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte) AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true, 2);
                wait.ms(300);

                Testy.MUXNastav(MUX0.MUX6, MUX1.MUX5, MUX2.MUX4, MUX3.MUX2, MUX4.MUX7, MUX5.MUX7, MUX6.MUX7, MUX7.MUX7);
            }

            /// <summary>
            /// Each input gets the same pulse burst from GenerujNfPulsy_DI12 after its DMUX
            /// selection, and then its counter is read: pocitadlo1 for DI1 and register 70 for DI2.
            /// Neither this method nor KonfigDI_NF sets the MUX routing, so the MUX state left by
            /// earlier steps stays in effect.
            /// </summary>
            static private void DI12_NF()
            {
                string TestPointName = "DI1_NF";
                Int64 DIN = 0;

                KonfigDI_NF();

                Testy.DMUXNastav((ushort) 0, (ushort) 0, (ushort) 4, (ushort) 0, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7);
                GenerujNfPulsy_DI12(10, 10, 10);
                MODBUS.Modbus.CtiRegModbus(usbC0, out DIN, (Byte) AdrModul, regMSP.pocitadlo1, 2, 2);
                // Only the low 16 bits of the two-register read are stored: DIN = 65546 (0x1000A)
                // is recorded as 10.
                frm.Uloz_do_table(TestPointName, ((UInt16) DIN).ToString());

                TestPointName = "DI2_NF";
                DIN = 0;

                Testy.DMUXNastav((ushort) 0, (ushort) 0, (ushort) 5, (ushort) 0, (ushort) 7, (ushort) 7, (ushort) 7, (ushort) 7);
                GenerujNfPulsy_DI12(10, 10, 10);
                MODBUS.Modbus.CtiRegModbus(usbC0, out DIN, (Byte) AdrModul, 70, 2, 2);
                frm.Uloz_do_table(TestPointName, ((UInt16) DIN).ToString());
            }

            /// <summary>
            /// Uses the same configuration, EEPROM and reset sequence as KonfigDI_VF, but with the
            /// IN_IMP_NF block and without setting supplies, outputs or routing. It zeroes the same
            /// eight counter addresses before the final EEPROM write and reset.
            /// </summary>
            static private void KonfigDI_NF()
            {
                byte[] COInfo = new byte[64];
                var COInfoCount = 0;

                NastavKomunikaci();

                Testy.ConfigRegMSP(COInfo, ref COInfoCount, MODBUS.CONFIG_MSP.IN_IMP_NF);
                MODBUS.Modbus.ZapisRegModbus(usbC0, COInfo, 119, (Byte) AdrModul, 0x17, (Byte) (COInfoCount >> 1), SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 0x2B, 1, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 0x2D, 1, SECTION.Servisni, 2);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte) AdrModul, MODBUS.CA.WriteEEPROM, true, 2);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte) AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true, 2);
                wait.ms(300);

                frm.DotazStopTest();

                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, regMSP.pocitadloTemp1, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, regMSP.pocitadlo1, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 72, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 70, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, 78, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, regMSP.pocitadlo3, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, regMSP.pocitadloTemp4, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0L, 119, (Byte) AdrModul, regMSP.pocitadlo4, 2, SECTION.Servisni, 2);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte) AdrModul, MODBUS.CA.WriteEEPROM, true, 2);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte) AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true, 2);
                wait.ms(300);
            }
        }
    }
}
