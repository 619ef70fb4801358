/*
 * Builds Modbus RTU requests for a module and sends them by the route chosen with Cesta: straight
 * over a USB line, wrapped in a PELMELIO 2 frame through the instrument, or as an I2C write-read
 * on the tester. The public wrappers only choose the route, port and function name. Every one of
 * them goes through Dotaz, which retries and dispatches to DotazPrimo, DotazTunel or DotazI2C;
 * their replies are checked by ZkontrolujRTU and/or ZkontrolujPDU. Password-protected writes first
 * call Povol, a separate register write, before the data write.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Myarray;
using ModbusPPZ;
using PELMELIO;
using Testovani;
using Usb;

namespace MODBUS
{
    /// <summary>
    /// Modbus RTU k testovanemu modulu: primo po lince Usb.USB (CRC ModbusDevice.ModbusCRC), tunelem
    /// (Modbus uvnitr ramce PELMELIO 2 pres pristroj, jako ModbusDevice.SendRecPelmelio2) nebo pres
    /// I2C testeru (Testy.tester.SProved).
    /// Kazda funkce pri chybe vyhodi Exception("fce Nazev(duvod)") az po vycerpani pokusu.
    /// </summary>
    internal static class Modbus
    {
        /// <summary>
        /// Vypis logs nothing while this delegate is null.
        /// </summary>
        public delegate void Monitor(string txt);
        public static Monitor monitor;

        /// <summary>
        /// Spolecne registry MSP cteni tunelem (regMSP v AMR02.Tunel_KorekceRTC.cs: c_revize = 1, stav_bin = 38,
        /// status_okam = 39).
        /// </summary>
        public static class COM_REG_MSP
        {
            public const ushort UzivVerzeFW = 1, Digital_IN = 38, RTC_STAT = 39;
        }

        const int TIMEOUT = 500;            // ms na odpoved modulu
        const int TIMEOUT_TUNEL = 1000;     // ms na odpoved pres pristroj
        const int ADR_TUNEL = 1;            // adresa pristroje v ramci PELMELIO 2

        /// <summary>
        /// Dotaz handles Primo in its default branch, so any value other than Tunel and I2C goes
        /// the direct route.
        /// </summary>
        enum Cesta { Primo, Tunel, I2C }

        #region CRC
        /// <summary>
        /// Covers only the first pocet bytes, so callers pass the length before any CRC already
        /// appended.
        /// </summary>
        public static ushort CRCModbus(byte[] buf, int pocet)
        {
            // ModbusDevice pocita CRC nad znaky retezce; Latin-1 prevede kazdy bajt na jeden znak
            return ModbusDevice.ModbusCRC(Encoding.GetEncoding(28591).GetString(buf, 0, pocet), pocet);
        }

        /// <summary>Pripoji CRC za prvnich pocet bajtu (nizsi bajt prvni) a posune pocet o 2.</summary>
        public static void ModbusCRCAdd(byte[] buf, ref int pocet)
        {
            ushort crc = CRCModbus(buf, pocet);
            // pocet 6 becomes 8, so buf needs two spare bytes past pocet or the store throws
            // IndexOutOfRange.
            buf[pocet++] = (byte)(crc & 0xFF);
            buf[pocet++] = (byte)(crc >> 8);
        }
        #endregion

        #region Prenos
        static void Vypis(string smer, byte[] buf, int pocet)
        {
            // An empty payload still prints the direction, so a timeout shows as an empty RX line.
            // BitConverter.ToString gives dash-separated hex such as 01-03-02.
            if (monitor != null) monitor("\r\nMODBUS " + smer + ": " + (pocet > 0 ? BitConverter.ToString(buf, 0, pocet) : ""));
        }

        /// <summary>
        /// Posle PDU (funkce + data) modulu adr a vrati PDU odpovedi. delkaOdp je ocekavana delka
        /// PDU odpovedi (potrebna jen pro I2C). Adresa 0 je broadcast: bez odpovedi, vraci null.
        /// </summary>
        static byte[] Dotaz(USB usb, Cesta cesta, int port, int adr, byte[] pdu, int delkaOdp, int pokusy, string fce)
        {
            // Keeps only the last failure's message, because each attempt overwrites the previous
            // reason.
            string chyba = "";
            // A zero or negative retry count still makes one attempt.
            if (pokusy < 1) pokusy = 1;
            for (int i = 0; i < pokusy; i++)
            {
                try
                {
                    // A successful branch returns at once, so later attempts run only after an
                    // exception. Any exception type, including one from the transport, counts as a
                    // failed try.
                    switch (cesta)
                    {
                        case Cesta.Tunel: return DotazTunel(usb, port, adr, pdu);
                        case Cesta.I2C: return DotazI2C(adr, pdu, delkaOdp);
                        default: return DotazPrimo(usb, adr, pdu);
                    }
                }
                catch (Exception ex)
                {
                    chyba = ex.Message;
                }
            }
            // Example: pokusy 3 with three CRC errors throws "fce CtiRegModbus(Chybný CRC
            // odpovědi)".
            throw new Exception("fce " + fce + "(" + chyba + ")");
        }

        static byte[] RamecRTU(int adr, byte[] pdu)
        {
            // The frame is address, PDU and two CRC bytes, so a 5-byte read PDU gives an 8-byte
            // frame. n ends exactly at ramec.Length, which leaves the two bytes ModbusCRCAdd
            // fills.
            byte[] ramec = new byte[pdu.Length + 3];
            int n = 0;
            ramec[n++] = (byte)adr;
            Buffer.BlockCopy(pdu, 0, ramec, 1, pdu.Length);
            n += pdu.Length;
            ModbusCRCAdd(ramec, ref n);
            return ramec;
        }

        static byte[] DotazPrimo(USB usb, int adr, byte[] pdu)
        {
            byte[] ramec = RamecRTU(adr, pdu);
            // Clearing both buffers first keeps leftover bytes from an earlier exchange from being
            // read as this reply.
            usb.PurgeTxRx();
            usb.WriteBuf(ramec, ramec.Length);
            Vypis("TX", ramec, ramec.Length);
            // A broadcast gets no reply, so the frame is sent once and null is returned without
            // reading.
            if (adr == 0) return null;
            int n;
            byte[] odp = PrijmiRTU(usb, out n);
            return ZkontrolujRTU(odp, n, adr, pdu[0]);
        }

        /// <summary>Prijima, dokud posledni dva bajty nejsou CRC predchozich, nejdele TIMEOUT.</summary>
        static byte[] PrijmiRTU(USB usb, out int n)
        {
            // The reply is capped at 300 bytes; the Math.Min below drops anything beyond that.
            byte[] odp = new byte[300];
            byte[] kus = new byte[300];
            n = 0;
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < TIMEOUT)
            {
                int k = 0;
                usb.ReadBuf(kus, ref k);
                // When nothing has arrived, wait 2 ms and poll again until TIMEOUT.
                if (k == 0) { Thread.Sleep(2); continue; }
                k = Math.Min(k, odp.Length - n);
                Buffer.BlockCopy(kus, 0, odp, n, k);
                n += k;
                // The end of a frame is recognised only when, at 4 or more bytes, the last two
                // bytes match the CRC of the bytes before them. Otherwise the loop runs until
                // TIMEOUT, and the partial buffer is returned with its length in n for
                // ZkontrolujRTU to reject.
                if (n >= 4 && CRCModbus(odp, n - 2) == MyArray.BuffToUInt16(odp, n - 2)) break;
            }
            Vypis("RX", odp, n);
            return odp;
        }

        static byte[] DotazI2C(int adr, byte[] pdu, int delkaOdp)
        {
            byte[] ramec = RamecRTU(adr, pdu);
            byte[] odp;
            Vypis("TX I2C", ramec, ramec.Length);
            // Reads delkaOdp + 3 bytes: the expected response PDU plus the address byte and the
            // two CRC bytes.
            Testy.tester.SProved(Tester.SFUNKCE.I2CWriteRead, ramec.Length, delkaOdp + 3, ramec, out odp);
            Vypis("RX I2C", odp, odp.Length);
            int n = odp.Length;
            // An exception frame is address, function|0x80, exception code and two CRC bytes,
            // which makes 5.
            if (n >= 5 && (odp[1] & 0x80) != 0) n = 5;     // exception odpoved je kratsi nez ctena delka
            return ZkontrolujRTU(odp, n, adr, pdu[0]);
        }

        static byte[] ZkontrolujRTU(byte[] odp, int n, int adr, byte funkce)
        {
            // Checks run in this order: no reply, too short, CRC, address. A frame with a valid
            // CRC from another address is therefore reported as such.
            if (n == 0) throw new Exception("Nepřišla odpověď");
            if (n < 4) throw new Exception("Odpověď je kratší než 4 znaky");
            if (CRCModbus(odp, n - 2) != MyArray.BuffToUInt16(odp, n - 2)) throw new Exception("Chybný CRC odpovědi");
            if (odp[0] != (byte)adr) throw new Exception("Odpověď od jiné adresy " + odp[0]);
            // Strips the address byte and the two CRC bytes. For example, n = 7 for a one-register
            // read (address, function, count, two data bytes, CRC) leaves a 4-byte PDU.
            byte[] pdu = new byte[n - 3];
            Buffer.BlockCopy(odp, 1, pdu, 0, pdu.Length);
            return ZkontrolujPDU(pdu, funkce);
        }

        static byte[] ZkontrolujPDU(byte[] pdu, byte funkce)
        {
            // The exception form is tested first, so a refusal from the module reports its code in
            // hex instead of as an unexpected function.
            if (pdu[0] == (funkce | 0x80)) throw new Exception("Exception response " + (pdu.Length > 1 ? pdu[1].ToString("X2") : "??"));
            if (pdu[0] != funkce) throw new Exception("Neočekávaná funkce odpovědi " + pdu[0]);
            return pdu;
        }

        /// <summary>
        /// Tunel: adresa modulu + PDU bez CRC v ramci PELMELIO 2 pristroji (port urcuje cestu v
        /// pristroji), odpoved stejne (ModbusDevice.SendRecPelmelio2).
        /// </summary>
        static byte[] DotazTunel(USB usb, int port, int adr, byte[] pdu)
        {
            // No CRC is added here; the PELMELIO 2 frame carries only the module address and the
            // PDU.
            byte[] data = new byte[pdu.Length + 1];
            data[0] = (byte)adr;
            Buffer.BlockCopy(pdu, 0, data, 1, pdu.Length);
            // port is passed as a byte and picks the path inside the instrument. The instrument
            // address is always ADR_TUNEL.
            byte[] odp = Pelmelio.SendRecPelmelio2(usb, ADR_TUNEL, (byte)port, data, TIMEOUT_TUNEL);
            if (odp.Length == 0) throw new Exception("Nepřišla odpověď z tunelu");
            // Three bytes is the address plus the shortest PDU in use, a function byte followed by
            // one byte, as in an exception reply.
            if (odp.Length < 3) throw new Exception("Odpověď z tunelu je kratší než 3 znaky");
            if (odp[0] != (byte)adr) throw new Exception("Odpověď od jiné adresy " + odp[0]);
            byte[] odpPdu = new byte[odp.Length - 1];
            Buffer.BlockCopy(odp, 1, odpPdu, 0, odpPdu.Length);
            return ZkontrolujPDU(odpPdu, pdu[0]);
        }
        #endregion

        #region Zakladni funkce
        static byte[] CtiRegistry(USB usb, Cesta cesta, int port, int adr, int reg, int pocet, bool vstupni, int pokusy, string fce)
        {
            byte funkce = (byte)(vstupni ? MODBUS_COMMAND.READ_INPUT_REG : MODBUS_COMMAND.READ_HOLD_REG);
            // Register and count go high byte first. For example, reg 0x0102 with pocet 2 gives
            // funkce, 01, 02, 00, 02, and a reply PDU of 2 + 4 = 6 bytes is expected.
            byte[] pdu = { funkce, (byte)(reg >> 8), (byte)reg, (byte)(pocet >> 8), (byte)pocet };
            byte[] odp = Dotaz(usb, cesta, port, adr, pdu, 2 + 2 * pocet, pokusy, fce);
            // Both the byte-count field and the real PDU length must equal 2 * pocet. This check
            // runs after Dotaz has returned, so a mismatch throws without another retry.
            if (odp.Length < 2 || odp[1] != 2 * pocet || odp.Length != 2 + 2 * pocet)
                throw new Exception("fce " + fce + "(Udaná a skutečná délka dat v odpovědi jsou různé)");
            byte[] data = new byte[2 * pocet];
            // Skips the function and byte-count fields and returns only the register bytes, in
            // reply order.
            Buffer.BlockCopy(odp, 2, data, 0, data.Length);
            return data;
        }

        static void ZapisRegistry(USB usb, Cesta cesta, int port, int adr, int reg, byte[] data, int pokusy, string fce)
        {
            // Rounds up to whole registers. Three bytes become 2 registers, byte count 4 and a
            // 10-byte PDU, and the fourth data byte stays zero from array initialisation.
            int pocet = (data.Length + 1) / 2;
            byte[] pdu = new byte[6 + 2 * pocet];
            pdu[0] = (byte)MODBUS_COMMAND.WRITE_REGISTER;
            MyArray.UInt16ToBuffOtoc(pdu, 1, (ushort)reg);
            MyArray.UInt16ToBuffOtoc(pdu, 3, (ushort)pocet);
            pdu[5] = (byte)(2 * pocet);
            Buffer.BlockCopy(data, 0, pdu, 6, data.Length);
            // 5 is the reply PDU size for a multi-register write (function, start address, count).
            // Only the I2C route uses it, to size its read.
            Dotaz(usb, cesta, port, adr, pdu, 5, pokusy, fce);
        }

        /// <summary>Hodnota do pocet registru, big-endian (vyssi registr prvni).</summary>
        static byte[] Cislo(long hodnota, int pocet)
        {
            byte[] data = new byte[2 * pocet];
            MyArray.LongToBuff(hodnota, data, 0, data.Length);
            return data;
        }

        static void Coil(USB usb, Cesta cesta, int port, int adr, CA akce, bool zap, int pokusy, string fce)
        {
            // The coil address is 0 in the high byte and the action code in the low byte, so only
            // codes up to 255 fit. The value is 0xFF00 to switch on and 0x0000 to switch off.
            byte[] pdu = { (byte)MODBUS_COMMAND.FORCE_COIL, 0, (byte)akce, (byte)(zap ? 0xFF : 0x00), 0x00 };
            Dotaz(usb, cesta, port, adr, pdu, 5, pokusy, fce);
        }

        static void Povol(USB usb, Cesta cesta, int port, int adr, int adrHeslo, SECTION sekce, int pokusy)
        {
            // The section code is written as a single register. Errors are reported under the name
            // PovolZapisModbus whatever the route.
            ZapisRegistry(usb, cesta, port, adr, adrHeslo, Cislo((int)sekce, 1), pokusy, "PovolZapisModbus");
        }
        #endregion

        #region Povoleni zapisu
        /// <summary>Zapis kodu sekce do registru hesla povoli zapis do registru teto sekce.</summary>
        public static void PovolZapisModbus(USB usb, int adr, int adrHeslo, SECTION sekce, int pokusy = 1)
        {
            Povol(usb, Cesta.Primo, 0, adr, adrHeslo, sekce, pokusy);
        }

        public static void PovolZapisModbusTunel3(USB usb, int port, int adr, int adrHeslo, SECTION sekce, int pokusy = 1)
        {
            Povol(usb, Cesta.Tunel, port, adr, adrHeslo, sekce, pokusy);
        }

        public static void PovolZapisModbusI2C(int adr, int adrHeslo, SECTION sekce, int pokusy = 1)
        {
            Povol(null, Cesta.I2C, 0, adr, adrHeslo, sekce, pokusy);
        }

        /// <summary>Nastavi heslo na tovarni sekci (lze volat opakovane).</summary>
        public static void InicHeselMsp(USB usb, int adrHeslo, int adr, int pokusy = 1)
        {
            Povol(usb, Cesta.Primo, 0, adr, adrHeslo, SECTION.Tovarni, pokusy);
        }

        public static void InicHeselMspTunel(USB usb, int adrHeslo, int adr, int pokusy = 1)
        {
            // This tunnel variant always uses port 0.
            Povol(usb, Cesta.Tunel, 0, adr, adrHeslo, SECTION.Tovarni, pokusy);
        }
        #endregion

        #region Coil
        public static void FSCoilModbus(USB usb, int adr, CA akce, bool zap = true, int pokusy = 1)
        {
            Coil(usb, Cesta.Primo, 0, adr, akce, zap, pokusy, "FSCoilModbus");
        }

        public static void FSCoilModbus(USB usb, int adr, CA akce, int adrHeslo, SECTION sekce, bool zap, int pokusy = 1)
        {
            // Unlocking and the coil write are separate requests, and each gets its own pokusy
            // retries.
            Povol(usb, Cesta.Primo, 0, adr, adrHeslo, sekce, pokusy);
            Coil(usb, Cesta.Primo, 0, adr, akce, zap, pokusy, "FSCoilModbus");
        }

        public static void FSCoilModbusTunel(USB usb, int adr, CA akce, bool zap = true, int pokusy = 1)
        {
            Coil(usb, Cesta.Tunel, 0, adr, akce, zap, pokusy, "FSCoilModbusTunel");
        }

        /// <summary>
        /// The caller-chosen port is the only difference from FSCoilModbusTunel.
        /// </summary>
        public static void FSCoilModbusTunel3(USB usb, int port, int adr, CA akce, bool zap = true, int pokusy = 1)
        {
            Coil(usb, Cesta.Tunel, port, adr, akce, zap, pokusy, "FSCoilModbusTunel3");
        }

        public static void FSCoilModbusI2C(int adr, CA akce, int pokusy = 1)
        {
            // The I2C coil action always switches on.
            Coil(null, Cesta.I2C, 0, adr, akce, true, pokusy, "FSCoilModbusI2C");
        }
        #endregion

        #region Cteni registru
        public static void CtiRegModbus(USB usb, out long hodnota, int adr, int reg, int pocet, int pokusy = 1)
        {
            // BuffToLong reads all 2 * pocet bytes. The double and float overloads both go through
            // this method.
            hodnota = MyArray.BuffToLong(CtiRegistry(usb, Cesta.Primo, 0, adr, reg, pocet, false, pokusy, "CtiRegModbus"), 0, 2 * pocet);
        }

        /// <summary>Celociselna hodnota registru (pocet registru, vyssi prvni) jako cislo s plovouci carkou.</summary>
        public static void CtiRegModbus(USB usb, out double hodnota, int adr, int reg, int pocet = 1, int pokusy = 1)
        {
            long x;
            CtiRegModbus(usb, out x, adr, reg, pocet, pokusy);
            hodnota = x;
        }

        public static void CtiRegModbus(USB usb, out float hodnota, int adr, int reg, int pocet = 1, int pokusy = 1)
        {
            long x;
            CtiRegModbus(usb, out x, adr, reg, pocet, pokusy);
            // The implicit long-to-float conversion can round large register values.
            hodnota = x;
        }

        /// <summary>Surova data registru; vstupni = vstupni registry (funkce 4), cekani = ms pred ctenim.</summary>
        public static void CtiRegModbus(USB usb, out byte[] data, int adr, int reg, int pocet, bool vstupni, int pokusy = 1, int cekani = 0)
        {
            // The delay happens before the request and outside the retry loop, so it is paid only
            // once.
            if (cekani > 0) Thread.Sleep(cekani);
            data = CtiRegistry(usb, Cesta.Primo, 0, adr, reg, pocet, vstupni, pokusy, "CtiRegModbus");
        }

        public static void CtiRegModbusTunel(USB usb, out long hodnota, int adr, int reg, int pocet, bool vstupni = false, int pokusy = 1)
        {
            // Tunnel reads here use port 0; CtiRegModbusTunel3 lets the caller choose the port.
            hodnota = MyArray.BuffToLong(CtiRegistry(usb, Cesta.Tunel, 0, adr, reg, pocet, vstupni, pokusy, "CtiRegModbusTunel"), 0, 2 * pocet);
        }

        public static void CtiRegModbusTunel(USB usb, out byte[] data, int adr, int reg, int pocet, bool vstupni = false, int pokusy = 1)
        {
            data = CtiRegistry(usb, Cesta.Tunel, 0, adr, reg, pocet, vstupni, pokusy, "CtiRegModbusTunel");
        }

        public static void CtiRegModbusTunel3(USB usb, out byte[] data, int port, int adr, int reg, int pocet, bool vstupni = false, int pokusy = 1)
        {
            data = CtiRegistry(usb, Cesta.Tunel, port, adr, reg, pocet, vstupni, pokusy, "CtiRegModbusTunel3");
        }

        public static void CtiRegModbusI2C(out byte[] data, int adr, int reg, int pocet, int pokusy = 1)
        {
            // I2C reads use only holding registers.
            data = CtiRegistry(null, Cesta.I2C, 0, adr, reg, pocet, false, pokusy, "CtiRegModbusI2C");
        }

        public static void CtiRegModbusI2C(out long hodnota, int adr, int reg, int pocet, int pokusy = 1)
        {
            hodnota = MyArray.BuffToLong(CtiRegistry(null, Cesta.I2C, 0, adr, reg, pocet, false, pokusy, "CtiRegModbusI2C"), 0, 2 * pocet);
        }

        /// <summary>Float Veris (Xemics) ve dvou registrech.</summary>
        public static void CtiRegModbusVeris(USB usb, out double hodnota, int adr, int reg, int pokusy = 1)
        {
            // Always two registers; the four returned bytes go to the Veris converter from offset
            // 0.
            hodnota = MyArray.BuffToFloatVeris(CtiRegistry(usb, Cesta.Primo, 0, adr, reg, 2, false, pokusy, "CtiRegModbusVeris"), 0);
        }

        public static void CtiRegModbusVerisI2C(out double hodnota, int adr, int reg, int pokusy = 1)
        {
            hodnota = MyArray.BuffToFloatVeris(CtiRegistry(null, Cesta.I2C, 0, adr, reg, 2, false, pokusy, "CtiRegModbusVerisI2C"), 0);
        }

        /// <summary>Float Alronor ve dvou registrech.</summary>
        public static void CtiRegModbusAlronor(USB usb, out double hodnota, int adr, int reg, int pokusy = 1)
        {
            hodnota = MyArray.BuffToFloatAlronor(CtiRegistry(usb, Cesta.Primo, 0, adr, reg, 2, false, pokusy, "CtiRegModbusAlronor"), 0);
        }

        /// <summary>Float firmy Vilda: format Alronor (MyArray.BuffToFloatAlronor).</summary>
        public static void CtiRegModbusVilda(USB usb, out double hodnota, int adr, int reg, int pokusy = 1)
        {
            // Same conversion as CtiRegModbusAlronor; only the name in error messages differs.
            hodnota = MyArray.BuffToFloatAlronor(CtiRegistry(usb, Cesta.Primo, 0, adr, reg, 2, false, pokusy, "CtiRegModbusVilda"), 0);
        }

        public static void CtiRegModbusVildaTunel(USB usb, out double hodnota, int adr, int reg, bool vstupni = false, int pokusy = 1)
        {
            // vstupni lets this tunnel variant read input registers as well.
            hodnota = MyArray.BuffToFloatAlronor(CtiRegistry(usb, Cesta.Tunel, 0, adr, reg, 2, vstupni, pokusy, "CtiRegModbusVildaTunel"), 0);
        }

        /// <summary>Float Pelraro: IEEE single, vyssi slovo prvni.</summary>
        public static void CtiRegModbusPelraro(USB usb, out double hodnota, int adr, int reg, int pokusy = 1)
        {
            hodnota = MyArray.BuffToFloat(CtiRegistry(usb, Cesta.Primo, 0, adr, reg, 2, false, pokusy, "CtiRegModbusPelraro"), 0);
        }
        #endregion

        #region Zapis registru
        public static void ZapisRegModbus(USB usb, long hodnota, int adrHeslo, int adr, int reg, int pocet, SECTION sekce = SECTION.Tovarni, int pokusy = 1)
        {
            // Unlocks and then writes with the same address and retries. If unlocking fails after
            // its retries, the data write is never sent.
            Povol(usb, Cesta.Primo, 0, adr, adrHeslo, sekce, pokusy);
            ZapisRegistry(usb, Cesta.Primo, 0, adr, reg, Cislo(hodnota, pocet), pokusy, "ZapisRegModbus");
        }

        public static void ZapisRegModbus(USB usb, long hodnota, int adrHeslo, int adr, int reg, SECTION sekce, int pokusy = 1)
        {
            ZapisRegModbus(usb, hodnota, adrHeslo, adr, reg, 1, sekce, pokusy);
        }

        /// <summary>Cela cast hodnoty do dvou registru.</summary>
        public static void ZapisRegModbus(USB usb, double hodnota, int adrHeslo, int adr, int reg, SECTION sekce, int pokusy = 1)
        {
            // The cast truncates toward zero, so 12.7 writes 12 and -3.9 writes -3, always into
            // two registers.
            ZapisRegModbus(usb, (long)hodnota, adrHeslo, adr, reg, 2, sekce, pokusy);
        }

        public static void ZapisRegModbus(USB usb, byte[] data, int adrHeslo, int adr, int reg, int pocet, SECTION sekce, int pokusy = 1)
        {
            Povol(usb, Cesta.Primo, 0, adr, adrHeslo, sekce, pokusy);
            ZapisRegistry(usb, Cesta.Primo, 0, adr, reg, Data(data, pocet), pokusy, "ZapisRegModbus");
        }

        /// <summary>Zapis surovych dat bez povoleni zapisu.</summary>
        public static void ZapisRegModbus(USB usb, byte[] data, int adr, int reg, int pocet, int pokusy = 1)
        {
            // There is no Povol here, so the module must already accept writes to that register.
            ZapisRegistry(usb, Cesta.Primo, 0, adr, reg, Data(data, pocet), pokusy, "ZapisRegModbus");
        }

        static byte[] Data(byte[] data, int pocet)
        {
            byte[] d = new byte[2 * pocet];
            // Pads with zeros or truncates to exactly 2 * pocet bytes. With pocet 2, three bytes
            // gain a trailing zero and six bytes keep only the first four.
            Buffer.BlockCopy(data, 0, d, 0, Math.Min(data.Length, d.Length));
            return d;
        }

        public static void ZapisRegModbusTunel(USB usb, long hodnota, int adrHeslo, int adr, int reg, int pocet, SECTION sekce = SECTION.Tovarni, int pokusy = 1)
        {
            Povol(usb, Cesta.Tunel, 0, adr, adrHeslo, sekce, pokusy);
            ZapisRegistry(usb, Cesta.Tunel, 0, adr, reg, Cislo(hodnota, pocet), pokusy, "ZapisRegModbusTunel");
        }

        public static void ZapisRegModbusTunel(USB usb, byte[] data, int adrHeslo, int adr, int reg, int pocet, SECTION sekce = SECTION.Tovarni, int pokusy = 1)
        {
            Povol(usb, Cesta.Tunel, 0, adr, adrHeslo, sekce, pokusy);
            ZapisRegistry(usb, Cesta.Tunel, 0, adr, reg, Data(data, pocet), pokusy, "ZapisRegModbusTunel");
        }

        public static void ZapisRegModbusTunel3(USB usb, byte[] data, int port, int adr, int reg, int pocet, int pokusy = 1)
        {
            // No unlock step, and the caller supplies the port.
            ZapisRegistry(usb, Cesta.Tunel, port, adr, reg, Data(data, pocet), pokusy, "ZapisRegModbusTunel3");
        }

        public static void ZapisRegModbusI2C(long hodnota, int adrHeslo, int adr, int reg, int pocet, SECTION sekce, int pokusy = 1)
        {
            // Cislo already produces 2 * pocet bytes, so Data in the byte overload copies them
            // unchanged.
            ZapisRegModbusI2C(Cislo(hodnota, pocet), adrHeslo, adr, reg, pocet, sekce, pokusy);
        }

        public static void ZapisRegModbusI2C(byte[] data, int adrHeslo, int adr, int reg, int pocet, SECTION sekce, int pokusy = 1)
        {
            // Both the unlock and the write go over I2C without a USB handle; DotazI2C uses the
            // tester instead.
            Povol(null, Cesta.I2C, 0, adr, adrHeslo, sekce, pokusy);
            ZapisRegistry(null, Cesta.I2C, 0, adr, reg, Data(data, pocet), pokusy, "ZapisRegModbusI2C");
        }

        static void ZapisFloat(USB usb, Cesta cesta, byte[] data, int adrHeslo, int adr, int reg, SECTION sekce, int pokusy, string fce)
        {
            Povol(usb, cesta, 0, adr, adrHeslo, sekce, pokusy);
            // Four float bytes become two registers through the rounding in ZapisRegistry. The
            // port is always 0.
            ZapisRegistry(usb, cesta, 0, adr, reg, data, pokusy, fce);
        }

        public static void ZapisRegModbusVeris(USB usb, double hodnota, int adrHeslo, int adr, int reg, SECTION sekce, int pokusy = 1)
        {
            byte[] data = new byte[4];
            MyArray.FloatToBuffVeris(data, 0, hodnota);
            ZapisFloat(usb, Cesta.Primo, data, adrHeslo, adr, reg, sekce, pokusy, "ZapisRegModbusVeris");
        }

        public static void ZapisRegModbusVerisI2C(double hodnota, int adrHeslo, int adr, int reg, SECTION sekce, int pokusy = 1)
        {
            byte[] data = new byte[4];
            MyArray.FloatToBuffVeris(data, 0, hodnota);
            ZapisFloat(null, Cesta.I2C, data, adrHeslo, adr, reg, sekce, pokusy, "ZapisRegModbusVerisI2C");
        }

        public static void ZapisRegModbusAlronor(USB usb, double hodnota, int adrHeslo, int adr, int reg, SECTION sekce, int pokusy = 1)
        {
            byte[] data = new byte[4];
            MyArray.FloatToBuffAlronor(data, 0, hodnota);
            ZapisFloat(usb, Cesta.Primo, data, adrHeslo, adr, reg, sekce, pokusy, "ZapisRegModbusAlronor");
        }

        public static void ZapisRegModbusVilda(USB usb, double hodnota, int adrHeslo, int adr, int reg, SECTION sekce, int pokusy = 1)
        {
            byte[] data = new byte[4];
            // Vilda values use the Alronor encoding, so the registers receive the same bytes as in
            // ZapisRegModbusAlronor.
            MyArray.FloatToBuffAlronor(data, 0, hodnota);
            ZapisFloat(usb, Cesta.Primo, data, adrHeslo, adr, reg, sekce, pokusy, "ZapisRegModbusVilda");
        }

        public static void ZapisRegModbusVildaTunel(USB usb, double hodnota, int adrHeslo, int adr, int reg, SECTION sekce, int pokusy = 1)
        {
            byte[] data = new byte[4];
            MyArray.FloatToBuffAlronor(data, 0, hodnota);
            ZapisFloat(usb, Cesta.Tunel, data, adrHeslo, adr, reg, sekce, pokusy, "ZapisRegModbusVildaTunel");
        }
        #endregion

        #region Specialni funkce modulu
        /// <summary>Start mereni (funkce 0x45) s maskou druhu mereni; adresa 0 = vsem modulum.</summary>
        public static void FStartMereniModbus(USB usb, int adr = 0, byte maska = 0xFF)
        {
            byte[] pdu = { (byte)MODBUS_COMMAND.START_MEAS, maska };
            // Sent once, with no retries. With the default adr 0 the direct route returns right
            // after sending; a non-zero adr waits for a reply with the same function.
            Dotaz(usb, Cesta.Primo, 0, adr, pdu, 2, 1, "FStartMereniModbus");
        }

        /// <summary>Zapis digitalnich vstupu/vystupu (funkce DIO).</summary>
        public static void ZapisDIOModbus(USB usb, byte[] data, int adr, int pokusy = 1)
        {
            byte[] pdu = new byte[data.Length + 1];
            pdu[0] = (byte)MODBUS_COMMAND.DIO;
            Buffer.BlockCopy(data, 0, pdu, 1, data.Length);
            // delkaOdp matters only on I2C, so the length passed here has no effect on this direct
            // route.
            Dotaz(usb, Cesta.Primo, 0, adr, pdu, pdu.Length, pokusy, "ZapisDIOModbus");
        }

        /// <summary>Stav vystupu MSP (funkce OUTPUT_WRITE).</summary>
        public static void ZapisStavOutMSP(USB usb, int adr, byte stav, int pokusy = 1)
        {
            byte[] pdu = { (byte)MODBUS_COMMAND.OUTPUT_WRITE, stav };
            Dotaz(usb, Cesta.Primo, 0, adr, pdu, 2, pokusy, "ZapisStavOutMSP");
        }

        /// <summary>Precte stavovy registr a vrati nazvy nastavenych bitu z masky ("" = zadny).</summary>
        public static string ReadStatusOkamzitySCR(USB usb, int adr, int reg, STATUS_SCR maska, int pokusy = 1)
        {
            long stav;
            CtiRegModbus(usb, out stav, adr, reg, 1, pokusy);
            // Only bits set both in the register and in maska are named.
            return NazvyBitu(typeof(STATUS_SCR), stav & (long)maska);
        }

        public static string ReadStatusOkamzityNAMUR(USB usb, int adr, int reg, STATUS_NAMUR maska, int pokusy = 1)
        {
            long stav;
            // Reads one holding register, like the SCR variant, and differs only in the enum used
            // for bit names.
            CtiRegModbus(usb, out stav, adr, reg, 1, pokusy);
            return NazvyBitu(typeof(STATUS_NAMUR), stav & (long)maska);
        }

        static string NazvyBitu(Type typ, long stav)
        {
            StringBuilder sb = new StringBuilder();
            // Only the low 16 bits, one register's worth, are inspected.
            for (int bit = 0; bit < 16; bit++)
            {
                if ((stav & (1L << bit)) == 0) continue;
                if (sb.Length > 0) sb.Append(", ");
                // A bit with a defined enum value gets its name, and any other bit becomes BITn.
                // For example, stav 0x0005 with only bit 0 defined gives that name followed by ",
                // BIT2".
                sb.Append(Enum.IsDefined(typ, 1 << bit) ? Enum.GetName(typ, 1 << bit) : "BIT" + bit);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Test tunelu pres procesor pristroje (usbTosh) na sbernici cidla (usbCidlo, port v
        /// pristroji): stanice hraje cidlo s adresou 1 - prijme tunelovany dotaz na registr 0 a
        /// odpovi hodnotou 0x1234, ktera se musi vratit tunelem zpet.
        /// </summary>
        public static void TestToshCidloModbusTunel(USB usbTosh, USB usbCidlo, int port)
        {
            // The request is for sensor address 1, register 0, one register. It carries no CRC
            // because the tunnel frame holds only the address and the PDU.
            byte[] pdu = { (byte)MODBUS_COMMAND.READ_HOLD_REG, 0, 0, 0, 1 };
            byte[] data = new byte[pdu.Length + 1];
            data[0] = 1;
            Buffer.BlockCopy(pdu, 0, data, 1, pdu.Length);
            // Purging first means PrijmiRTU on the sensor side sees only the frame forwarded by
            // the instrument.
            usbCidlo.PurgeTxRx();
            Pelmelio.PosliTunel(usbTosh, ADR_TUNEL, port, data);

            int n;
            byte[] dotaz = PrijmiRTU(usbCidlo, out n);
            // The forwarded request must arrive as a valid RTU frame for address 1 with the same
            // function; otherwise an exception ends the test.
            ZkontrolujRTU(dotaz, n, 1, pdu[0]);
            // The reply PDU is function, byte count 2 and data 0x12 0x34, framed with address 1
            // and a CRC.
            byte[] odp = RamecRTU(1, new byte[] { pdu[0], 2, 0x12, 0x34 });
            usbCidlo.WriteBuf(odp, odp.Length);

            byte[] vysledek = Pelmelio.PrijmiTunel(usbTosh, TIMEOUT_TUNEL);
            // The tunnel reply must be 5 bytes: address, function, count, 0x12, 0x34. Only the
            // address and the two data bytes are compared.
            if (vysledek.Length != 5 || vysledek[0] != 1 || vysledek[3] != 0x12 || vysledek[4] != 0x34)
                throw new Exception("fce TestToshCidloModbusTunel(odpověď cidla neprošla tunelem)");
        }
        #endregion
    }
}
