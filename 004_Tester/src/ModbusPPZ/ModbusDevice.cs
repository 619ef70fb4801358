/*
 * Drives a slave device over a serial line, either through a System.IO.Ports serial port or
 * through an FTDI USB chip via the D2XX library, chosen by UseD2XX. Request methods build a
 * function-code string, and SendRec wraps it either as a Modbus RTU frame (slave address plus CRC)
 * or as a byte-stuffed Pelmelio 2 packet. It writes the frame through WriteToPort and reads the
 * reply with a timed or fixed-length receive, returning 0 or a negative status code that
 * StavToString turns into text. On the FTDI path Init must run before any transfer, since only it
 * opens the device, while the serial port is opened on demand by WriteToPort. A separate listen
 * mode collects raw serial bytes into a ring buffer with gap markers, and helper methods convert
 * between 16-bit registers and integers or several float layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;
using FTD2XX_NET;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace ModbusPPZ
{
    public class ModbusDevice
    {
        /// <summary>
        /// Both transports are created in the constructor; UseD2XX decides which one WriteToPort,
        /// ReadByteFromPort and BytesToRead use, while the listen methods and SendHodne always go
        /// through serialPort1.
        /// </summary>
        private SerialPort serialPort1;
        private FTDI ftdi;
        /// <summary>
        /// When true, traffic goes through the FTDI handle, which Init opens by USBDeviceDescriptor
        /// if that is non-empty and otherwise by USBSerialNumber.
        /// </summary>
        public bool UseD2XX;
        /// <summary>
        /// A non-empty descriptor takes priority over USBSerialNumber in Init, even when a serial
        /// number is also set.
        /// </summary>
        public string USBDeviceDescriptor;
        public string USBSerialNumber;
        public static string TmpDir = @"C:\Temp\";
        /// <summary>
        /// Last position passed to NastavPozici; a successful FTDI Init resets it to 1.
        /// </summary>
        public byte PozicePPZ082;

        /// <summary>
        /// Turned into the port name "COM" plus the number, e.g. 3 gives COM3; only the constructor
        /// and Init read it, so a change takes effect on the next Init.
        /// </summary>
        public ushort ComPort;
        /// <summary>
        /// Baud rate for both transports; it is also the divisor in the listen and reply-gap
        /// timing, so it must not be zero.
        /// </summary>
        public uint Rychlost;
        public System.IO.Ports.Parity Parita;
        /// <summary>
        /// Milliseconds: how long the timed receive and the Pelmelio 2 reply loop wait, and the
        /// read timeout handed to the FTDI device or the serial port.
        /// </summary>
        public ushort InterFrameTimeout;
        /// <summary>
        /// Prepended as the first character of every Modbus and Pelmelio 2 request.
        /// </summary>
        public ADDR SlaveAddress;
        public bool DtrEnable;
        /// <summary>
        /// The value 2 routes SendRec to the Pelmelio 2 framing; any other value uses plain Modbus
        /// RTU.
        /// </summary>
        public int Protokol;
        /// <summary>
        /// When true, Modbus replies are read as a fixed number of bytes derived from the request
        /// instead of by watching for a silent gap.
        /// </summary>
        public bool ReceiveBezCasovani;

        private bool StreamLock = false;

        // Promenne pro Pelmelio2

        public ushort Dest_Adr;
        /// <summary>
        /// Pelmelio 2 header fields; SendRecPelmelio2 writes each address low byte first, followed
        /// by its one-byte port.
        /// </summary>
        public byte Dest_Port;
        public ushort Src_Adr;
        public byte Src_Port;

        // pro listen

        private static int ListenBufferSize = 10000;
        /// <summary>
        /// Ring buffer of received bytes (0..255) plus the value 0xff00, which marks a silence
        /// longer than ListenIntercharTimeout; int entries keep the marker from colliding with any
        /// data byte.
        /// </summary>
        private int[] ListenBuffer;
        /// <summary>
        /// Next entry ListenGetChar returns; when it equals the write index the buffer counts as
        /// empty.
        /// </summary>
        private int ListenBufferReadIndex;
        /// <summary>
        /// Next slot written by the DataReceived handler on the port's event thread; it wraps to 0
        /// at ListenBufferSize without looking at the read index, so the reader must keep the
        /// unread backlog below ListenBufferSize entries.
        /// </summary>
        private int ListenBufferWriteIndex;
        /// <summary>
        /// Gap threshold in performance-counter ticks, set by ListenStart to 100 bit times at
        /// Rychlost.
        /// </summary>
        private long ListenIntercharTimeout;
        /// <summary>
        /// Counter value at the previous received byte; ListenStart does not reset it, so the first
        /// byte after a start is normally preceded by a gap marker.
        /// </summary>
        private long ListenLastCharTime;



        /// <summary>
        /// High-resolution tick counter behind every timeout in this class; deadlines are counter
        /// values compared against fresh readings.
        /// </summary>
        [DllImport("Kernel32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool QueryPerformanceCounter(ref long x);

        /// <summary>
        /// Ticks per second of that counter; deadlines convert milliseconds or bit times into ticks
        /// with it.
        /// </summary>
        [DllImport("Kernel32.dll")]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool QueryPerformanceFrequency(ref long x);

        /// <summary>
        /// Sets defaults: FTDI off, slave A248, COM1 at 38400 baud, 8 data bits, no parity, 1 stop
        /// bit, 100 ms timeout, DTR on, Modbus framing with timed receive, Pelmelio 2 addresses
        /// zero.
        /// </summary>
        public ModbusDevice()
        {
            serialPort1 = new System.IO.Ports.SerialPort();
            ftdi = new FTDI();

            UseD2XX = false;
            USBDeviceDescriptor = "";

            SlaveAddress = ADDR.A248;
            ComPort = 1;
            Rychlost = 38400;
            Parita = System.IO.Ports.Parity.None;
            InterFrameTimeout = 100;
            DtrEnable = true;

            Protokol = 1;

            ReceiveBezCasovani = false;

            Dest_Adr = 0;
            Dest_Port = 0;
            Src_Adr = 0;
            Src_Port = 0;

            serialPort1.PortName = "COM" + ComPort.ToString();
            serialPort1.BaudRate = (int)Rychlost;
            serialPort1.DataBits = 8;
            serialPort1.Parity = Parita;
            serialPort1.StopBits = StopBits.One;
            serialPort1.Encoding = Encoding.UTF8;
            // ReceivedBytesThreshold stays at its default of 1: Mono throws NotImplementedException on setting it.

            ListenBuffer = new int[ListenBufferSize];
        }

         /// <summary>
         /// Turns a status code from the transfer methods into text. Codes -1 to -6 and -10 are
         /// Modbus exception codes negated by the receive methods, -18 to -33 come from framing and
         /// reply checks, and -40 and -41 from the FTDI path; any other value gives the
         /// unknown-code text with the number appended.
         /// </summary>
         public string StavToString(int Stav)
        {
 	        switch (Stav)
            {
                case 0: return "ok";
                case -1: return "Exception response 01 - neznama funkce";
                case -2: return "Exception response 02 - neplatna adresa";
                case -3: return "Exception response 03 - neplatna data";
                case -4: return "Exception response 04 - prikaz nelze provest";
                case -5: return "Exception response 05 - potvrzeno";
                case -6: return "Exception response 06 - zarizeni zaneprazdneno";
                case -10: return "Exception response 10 - neni mozno vystavit";

                case -18: return "Dotaz je delší než 256 znaků";
                case -19: return "Interní chyba ve funkci SendRec";
                case -20: return "Port nelze otevřít (neexistuje nebo jsou chybné parametry)";
                case -21: return "Zprávu nelze odeslat (port nelze otevřít, není možne vysílat, apod.)";
                case -22: return "Nepřišla odpoveď";
                case -23: return "Odpoveď je delší než 265 znaků";
                case -24: return "Odpoveď je kratší než 3 znaky";
                case -25: return "Chybný CRC odpovědi";
                case -26: return "Chybné kontrolní znaky protokolu PELMELIO 2";
                case -27: return "Nepřišla odpoveď protokolu PELMELIO 2";
                case -28: return "Málo znaků v protokolu PELMELIO 2";
                case -29: return "Odpoveď z tunelu je kratší než 3 znaky";
                case -30: return "Neočekávaná délka dat";
                case -31: return "Udaná a skutečná délka dat v odpovědi jsou různé";
                case -32: return "Nepřišla odpoveď z tunelu";
                case -33: return "Příliš mnoho dat pro zápis";

                case -40: return "USB zařízení nelze otevřít (neexistuje nebo jsou chybné parametry)";
                case -41: return "FT232R neprovedl příkaz a hlásí chybu";

                default: return "Neznámy kód chyby: " + Stav.ToString();
                
            }
        }

        /// <summary>
        /// Joins two registers with Data1 as the high word, e.g. 0x0001 and 0x0002 give 65538;
        /// LongToInt2 is the inverse.
        /// </summary>
        public uint Int2ToLong(ushort Data1, ushort Data2)
        {
            return ((uint)Data1) * 65536 + Data2;
        }

        /// <summary>
        /// Decodes a 32-bit float whose Data1 holds the exponent in its upper byte, the sign in bit
        /// 7 and the top 7 mantissa bits below it, with Data2 holding the low 16 mantissa bits and
        /// a bias of 129. For example 0x8100, 0x0000 gives e 129 and m 1, so 1.0; XemicsFloatToInt2
        /// produces the same layout.
        /// </summary>
        public double Int2ToXemicsFloat(ushort Data1, ushort Data2)
        {
            int s, e;
            double m;

            // All-zero words return 0 directly, because the general formula would add the implicit
            // leading 1 and give a tiny nonzero value instead.
            if (Data1 == 0 && Data2 == 0) return 0;

            if ((Data1 & 0x80) != 0) s = -1; else s = 1;

            e = (((int)Data1) >> 8);

            // Restores the implicit leading 1 as bit 7, so Data1/128 lies in [1, 2) and Data2/2^23
            // adds the finer fraction below it.
            Data1 = (ushort)((Data1 & 0xff) | 0x80);

            // Exponent 255 is reserved: a zero mantissa gives infinity with the sign, anything
            // else NaN.
            if (e == 255)
            {
                if ((Data1 & 0x7f) == 0 && (Data2 == 0))
                {
                    if (s < 0) return double.NegativeInfinity; else return double.PositiveInfinity;
                }
                else
                {
                    return double.NaN;
                }
            }

            m = ((double)Data1) / 128 + ((double)Data2) / (((ulong)1 << 23));

            return s * m * Math.Pow(2, (double)e - 129);

        }

        /// <summary>
        /// Decodes an IEEE 754 single split into two registers, high word first: sign in bit 15,
        /// 8-bit exponent in bits 7..14, bias 127. For example 0x3F80, 0x0000 gives e 127 and m 1,
        /// so 1.0, and 0x3FC0, 0x0000 gives m 192/128, so 1.5.
        /// </summary>
        public double Int2ToIEEEFloat(ushort Data1, ushort Data2)
        {
            int s, e;
            double m;

            if (Data1 == 0 && Data2 == 0) return 0;

            if ((Data1 & 0x8000) != 0) s = -1; else s = 1;

            e = ((int)Data1 >> 7) & 0xff;

            Data1 = (ushort)((Data1 & 0x7f) | 0x80);

            if (e == 255)
            {
                if ((Data1 & 0x7f) == 0 && (Data2 == 0))
                {
                    if (s < 0) return double.NegativeInfinity; else return double.PositiveInfinity;
                }
                else
                {
                    return double.NaN;
                }
            }

            m = ((double)Data1) / 128 + ((double)Data2) / (((ulong)1 << 23));

            return s * m * Math.Pow(2, (double)e - 127);

        }

        /// <summary>
        /// Same layout as the Xemics decoder (exponent in the upper byte of Data1, sign in bit 7)
        /// but with a bias of 128, so 0x8000, 0x0000 decodes to 1.0.
        /// </summary>
        public double Int2ToAlronorFloat(ushort Data1, ushort Data2)
        {
            int s, e;
            double m;

            if (Data1 == 0 && Data2 == 0) return 0;

            if ((Data1 & 0x80) != 0) s = -1; else s = 1;

            e = (((int)Data1 >> 8) & 0xff);

            Data1 = (ushort)((Data1 & 0xff) | 0x80);

            if (e == 255)
            {
                if ((Data1 & 0x7f) == 0 && (Data2 == 0))
                {
                    if (s < 0) return double.NegativeInfinity; else return double.PositiveInfinity;
                }
                else
                {
                    return double.NaN;
                }
            }

            m = ((double)Data1) / 128 + ((double)Data2) / (((uint)1 << 23));

            return s * m * Math.Pow(2, (double)e - 128);

        }

        /// <summary>
        /// Decodes an IEEE 754 double spread over four registers, high word first: sign in bit 15
        /// of Data1, 11-bit exponent in bits 4..14, bias 1023, mantissa continuing into the
        /// following words. For example 0x3FF0, 0, 0, 0 gives e 1023 and m 1, so 1.0.
        /// </summary>
        public double Int2ToIEEEDouble(ushort Data1, ushort Data2, ushort Data3, ushort Data4)
        {
            int s, e;
            double m;

            if (Data1 == 0 && Data2 == 0 && Data3 == 0 && Data4 == 0) return 0;

            if ((Data1 & 0x8000) != 0) s = -1; else s = 1;

            e = ((Data1 >> 4) & 0x7ff);

            Data1 = (ushort)((Data1 & 0x0f) | 0x10);

            if (e == 2047)
            {
                if ((Data1 & 0x0f) == 0 && (Data2 == 0) && (Data3 == 0))
                {
                    if (s < 0) return double.NegativeInfinity; else return double.PositiveInfinity;
                }
                else
                {
                    return double.NaN;
                }
            }

            // Data1 with the implicit 1 at bit 4 is scaled by 1/16, Data2 by 2^-20 and Data3 by
            // 2^-36, each word continuing the fraction 16 bits further down.
            m = ((double)Data1) / 16 + ((double)Data2) / (((uint)1 << 20)) + ((double)Data3) / (((ulong)1 << 36));

            return s * m * Math.Pow(2, (double)e - 1023);

        }


        /// <summary>
        /// Splits a 32-bit value into high word Data1 and low word Data2, e.g. 65538 gives 1 and 2.
        /// </summary>
        public void LongToInt2(uint X, out ushort Data1, out ushort Data2)
        {
            Data1 = (ushort)(X / 65536);
            Data2 = (ushort)(X % 65536);
        }

        /// <summary>
        /// Encodes X in the layout read by Int2ToXemicsFloat. e is the base-2 exponent, X is scaled
        /// into [1, 2), the top 8 mantissa bits including the leading 1 come from X*128 and the
        /// next 16 from the remainder times 2^23. For -2.0: s 1, e 1, X 1, Data1 128, Data2 0, then
        /// Data1 = 0 | 130&lt;&lt;8 | 0x80 = 0x8280.
        /// </summary>
        public void XemicsFloatToInt2(double X, out ushort Data1, out ushort Data2)
        {
            int s, e;

            if (X == 0) { Data2 = Data1 = 0; return; }

            if (X < 0) { s = 1; X = -X; }
            else
                s = 0;

            e = (int)Math.Floor(Math.Log(X) / Math.Log(2));

            // Exponents outside -128..125 are not scaled; they yield fixed words that
            // Int2ToXemicsFloat reads as exponent 255 with zero mantissa, so 0xff80 decodes as
            // negative and 0xff00 as positive infinity.
            if (e < -128) { Data1 = 0xff80; Data2 = 0;  return; }
            else if (e > 125) { Data1 = 0xff00; Data2 = 0;  return; }

            X /= Math.Pow(2, e);

            Data1 = (ushort)(X * 128);
            // Removing the part already held in Data1 leaves the fraction below the 8th mantissa
            // bit, which the next line scales into Data2's 16 bits.
            X -= ((double)Data1) / 128;

            Data2 = (ushort)(X * ((uint)1 << 23));

            Data1 = (ushort)((Data1 & 0x7f) | ((e + 129) << 8) |  (s << 7));

        }

        /// <summary>
        /// Encodes X as an IEEE 754 single in two registers, high word first, the inverse of
        /// Int2ToIEEEFloat. For 1.5: s 0, e 0, Data1 192, remainder 0 so Data2 0, then Data1 = 0x40
        /// | 127&lt;&lt;7 = 0x3FC0. Out-of-range exponents give 0xff80 or 0x7f80 with Data2 0,
        /// which Int2ToIEEEFloat decodes as negative or positive infinity.
        /// </summary>
        public void IEEEFloatToInt2(double X, out ushort Data1, out ushort Data2)
        {
            int s, e;

            if (X == 0) { Data2 = Data1 = 0; return; }

            if (X < 0) { s = 1; X = -X; }
            else
                s = 0;

            e = (int)Math.Floor(Math.Log(X) / Math.Log(2));

            if (e < -126) { Data1 = 0xff80; Data2 = 0; return; }
            else if (e > 127) { Data1 = 0x7f80; Data2 = 0; return; }

            X /= Math.Pow(2, e);

            Data1 = (ushort)(X * 128);
            X -= ((double)(Data1 & 0xff)) / 128;

            Data2 = (ushort)(X * ((uint)1 << 23));

            Data1 = (ushort)((Data1 & 0x7f) | ((e + 127) << 7) | (s << 15));

        }

        /// <summary>
        /// Encodes X in the layout read by Int2ToAlronorFloat: exponent plus 128 in the upper byte
        /// of Data1, sign in bit 7. For 1.0: e 0, Data1 128, Data2 0, giving 0x8000, 0x0000.
        /// Exponents below -127 or above 127 give the fixed words 0xff80 or 0x7f80 with Data2 0.
        /// </summary>
        public void AlronorFloatToInt2(double X, out ushort Data1, out ushort Data2)
        {
            int s, e;

            if (X == 0) { Data2 = Data1 = 0; return; }

            if (X < 0) { s = 1; X = -X; }
            else
                s = 0;

            e = (int)Math.Floor(Math.Log(X) / Math.Log(2));

            if (e < -127) { Data1 = 0xff80; Data2 = 0; return; }
            else if (e > 127) { Data1 = 0x7f80; Data2 = 0; return; }

            X /= Math.Pow(2, e);

            Data1 = (ushort)(X * 128);
            X -= ((double)(Data1 & 0xff)) / 128;

            Data2 = (ushort)(X * ((uint)1 << 23));

            Data1 = (ushort)((Data1 & 0x7f) | ((e + 128) << 8) | (s << 7));

        }

        /// <summary>
        /// Encodes X as an IEEE 754 double in four registers, high word first. The scaled mantissa
        /// in [1, 2) is taken apart in steps: 4 bits with the leading 1 into Data1, then 16 bits
        /// each into Data2, Data3 and Data4, subtracting what was taken before each next step. For
        /// 1.0 the result is 0x3FF0, 0, 0, 0.
        /// </summary>
        public void IEEEDoubleToInt4(double X, out ushort Data1, out ushort Data2, out ushort Data3, out ushort Data4)
        {
            int s, e;

            if (X == 0) { Data4 = Data3 = Data2 = Data1 = 0; return; }

            if (X < 0) { s = 1; X = -X; }
            else
                s = 0;

            e = (int)Math.Floor(Math.Log(X) / Math.Log(2));

            // Exponents outside -1022..1023 give the fixed word 0xfff0 or 0x7ff0 in Data1 with the
            // other words zero instead of a scaled value.
            if (e < -1022) { Data1 = 0xfff0; Data2 = Data3 = Data4 = 0; return; }
            else if (e > 1023) { Data1 = 0x7ff0; Data2 = Data3 = Data4 = 0; return; }

            X /= Math.Pow(2, e);

            Data1 = (ushort)(X * 16);
            X -= ((double)(Data1 )) / 16;
            Data2 = (ushort)(X * ((uint)1 << 20));
            X -= ((double)(Data2)) / ((uint)1<<20);
            Data3 = (ushort)(X * ((ulong)1 << 36));
            X -= ((double)(Data3)) / ((ulong)1 << 36);
            Data4 = (ushort)(X * ((ulong)1 << 52));

            Data1 = (ushort)((Data1 & 0xf) | ((e + 1023) << 4) | (s << 15));

        }

        /// <summary>
        /// Modbus RTU CRC-16: starts at 0xFFFF, XORs in each char and shifts right eight times,
        /// XORing 0xA001 whenever a 1 bit falls out. Each char is XORed in whole, so frames must
        /// hold only chars 0..255. The result goes on the wire low byte first, which is how
        /// SendModbus appends it and how both receive methods compare it.
        /// </summary>
        public static ushort ModbusCRC(string Buff, int Count)
        {
            int i, j;
            ushort Res;

            Res = 0xffff;
            for (i = 0; i < Count; i++)
            {
                Res ^= Buff[i];
                for (j = 0; j < 8; j++)
                {
                    if ((Res & 1) != 0)
                    {
                        Res = (ushort)(Res >> 1);
                        Res = (ushort)(Res ^ 0xa001);
                    }
                    else
                    {
                        Res = (ushort)(Res >> 1);
                    }
                }
            }
            return Res;
        }

       
        /// <summary>
        /// Closes any open handle, then prepares the chosen transport. On the FTDI path the device
        /// is opened and left open with baud, 8 data bits, 1 stop bit, parity, 2 ms latency,
        /// InterFrameTimeout as read timeout, DTR, and position 1. On the serial path the port is
        /// opened only as a test, one zero byte is written and the port is closed again. Returns 0,
        /// -40 if the FTDI device cannot be opened, or -20 if the serial port cannot.
        /// </summary>
        public int Init()
        {
            FTD2XX_NET.FTDI.FT_STATUS ftStatus;
            System.Text.ASCIIEncoding AE = new System.Text.ASCIIEncoding();



            if (ftdi.IsOpen) ftdi.Close();
            if (serialPort1.IsOpen) serialPort1.Close();

            if (UseD2XX)
            {
                ftStatus = FTD2XX_NET.FTDI.FT_STATUS.FT_OK;
                // Up to five open attempts 10 ms apart; the status of the last attempt decides
                // success.
                for (int i = 0; i < 5; i++)
                {
                    if (USBDeviceDescriptor != "")
                        ftStatus = ftdi.OpenByDescription(USBDeviceDescriptor);
                    else
                        ftStatus = ftdi.OpenBySerialNumber(USBSerialNumber);

                    if (ftStatus == FTD2XX_NET.FTDI.FT_STATUS.FT_OK) break;
                    Thread.Sleep(10);
                }
                if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    return -40;
                }

                byte ParityBits = 0;
                switch (Parita)
                {
                    case System.IO.Ports.Parity.Even: ParityBits = FTDI.FT_PARITY.FT_PARITY_EVEN; break;
                    case System.IO.Ports.Parity.Odd: ParityBits = FTDI.FT_PARITY.FT_PARITY_ODD; break;
                    case System.IO.Ports.Parity.None: ParityBits = FTDI.FT_PARITY.FT_PARITY_NONE; break;
                    case System.IO.Ports.Parity.Mark: ParityBits = FTDI.FT_PARITY.FT_PARITY_MARK; break;
                    case System.IO.Ports.Parity.Space: ParityBits = FTDI.FT_PARITY.FT_PARITY_SPACE; break;
                    default: ParityBits = FTDI.FT_PARITY.FT_PARITY_NONE; break;
                }

                 // The statuses of these configuration calls are not turned into return codes;
                 // only a failed open makes Init fail.
                 ftStatus = ftdi.SetBaudRate(Rychlost);
                 ftStatus = ftdi.SetDataCharacteristics(FTDI.FT_DATA_BITS.FT_BITS_8, FTDI.FT_STOP_BITS.FT_STOP_BITS_1, ParityBits);
                 ftStatus = ftdi.SetLatency(2);
                 ftStatus = ftdi.SetTimeouts((uint)InterFrameTimeout, 0);
                 ftdi.SetDTR(DtrEnable);

                 byte x;
                 // Each successful FTDI Init resets the position to 1 through NastavPozici, whose
                 // result is not passed on.
                 PozicePPZ082 = x = 1;
                 NastavPozici(x);
                
                
            }
            else
            {
               
                // The settings stay on serialPort1 after it is closed below; WriteToPort and
                // ListenStart later open the port with them.
                serialPort1.PortName = "COM" + ComPort.ToString();
                serialPort1.BaudRate = (int)Rychlost;
                serialPort1.Parity = Parita;

                byte[] Buff = new byte[1];
                Buff[0] = 0;

                try
                {
                    serialPort1.Open();
                }
                catch
                {
                    return -20;
                }

                // Errors after a successful open are swallowed, so Init still returns 0 if the
                // test write fails.
                try
                {
                    serialPort1.DtrEnable = DtrEnable;
                    serialPort1.RtsEnable = true;
                    serialPort1.DiscardInBuffer();
                    serialPort1.Write(Buff, 0, 1);
                    serialPort1.ReadTimeout = (int)InterFrameTimeout;
                }
                catch
                { 
                }

                serialPort1.Close();
                
            }

            return 0;
        }

        /// <summary>
        /// Closes both transports, swallowing any error, and always returns 0.
        /// </summary>
        public int Close()
        {
            try
            {
                ftdi.Close();
                if (serialPort1.IsOpen) serialPort1.Close();
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Writes one complete frame and blocks until it has left the transmit buffer. Returns 0,
        /// or -21 when the FTDI write fails or any serial operation throws; on the serial path the
        /// port is then closed so the next call reopens it.
        /// </summary>
        private int WriteToPort(byte[] byteBuff)
        {

            

            if (UseD2XX)
            {
                uint NumBytesWritten = 0;

                uint CekBytes = 0;
                // Drops stale bytes in both directions before sending, so the reply read
                // afterwards cannot mix with leftovers from an earlier exchange.
                ftdi.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_RX | FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_TX);
                          
                ftdi.SetDTR(DtrEnable);

                FTD2XX_NET.FTDI.FT_STATUS ftStatus = ftdi.Write(byteBuff, byteBuff.Length, ref NumBytesWritten);
                if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    return -21;
                }

                // Busy-waits until the FTDI transmit queue reports zero bytes, so the caller's
                // reply timing starts only after the whole frame was sent.
                do
                {
                    ftdi.GetTxBytesWaiting(ref CekBytes);
                }
                while (CekBytes > 0);


            }
            else
            {
                
                 
                try
                {
                    // Opens the port on demand, e.g. after Init's test close or after an error
                    // closed it; the 100 ms pause only happens on this reopen.
                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.Open();
                        serialPort1.DtrEnable = DtrEnable;
                        serialPort1.RtsEnable = true;
                        Thread.Sleep(100);
                    }

                    serialPort1.DtrEnable = DtrEnable;
                    serialPort1.Write(byteBuff, 0, byteBuff.Length);

                    while (serialPort1.BytesToWrite > 0) ;

                    // Discards whatever arrived while sending, so the receive methods only see
                    // bytes from after the frame went out.
                    serialPort1.DiscardInBuffer();
                }

                catch
                {
                    try
                    { 
                        serialPort1.Close(); 
                    }
                    catch 
                    { 
                    }
                    return -21;
                }

        
            }
            return 0;
        }

        /// <summary>
        /// Reads one byte from the active transport. On FTDI a read that delivers nothing leaves
        /// the buffer at 0 and returns 0, so callers use it only after BytesToRead reported data;
        /// on the serial port ReadByte blocks up to ReadTimeout.
        /// </summary>
        private byte ReadByteFromPort()
        {
            uint NumBytesRead;
            
            byte[] Dummy = new byte[1];


            if (UseD2XX)
            {
                NumBytesRead = 0;
                ftdi.Read(Dummy, 1, ref NumBytesRead);
                return Dummy[0];
            }

            else
            {
                return Convert.ToByte(serialPort1.ReadByte());
            }
        }


        /// <summary>
        /// Number of received bytes waiting in the driver of the active transport; the timed
        /// receive loops poll it.
        /// </summary>
        private UInt32 BytesToRead()
        {
            if (UseD2XX)
            {
                uint N = 0;
                ftdi.GetRxBytesAvailable(ref N);
                return N;
            }
            else
            {
                return Convert.ToUInt32(serialPort1.BytesToRead);
            }


        }




        /// <summary>
        /// Stores the position and drives the FTDI pins with bit mode 0x20: the upper nibble of the
        /// mask is fixed at 0xF and the lower nibble carries the position minus one. Position 3
        /// gives 0xF2; positions 1 and 17 both give 0xF0 because only four bits are kept, and 0
        /// wraps to 255 under unchecked arithmetic, giving 0xFF. Returns -41 when the FTDI call
        /// fails.
        /// </summary>
        public int NastavPozici(byte Pozice)
        {
            FTDI.FT_STATUS ftStatus;
            PozicePPZ082 = Pozice;
            Pozice--;
            byte HighBit4 = Convert.ToByte(Pozice & 0x0f);
            HighBit4 = Convert.ToByte(HighBit4 + 0xf0);
            ftStatus = ftdi.SetBitMode(HighBit4, 0x20);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK) return -41;
            return 0;
        }

        /// <summary>
        /// Starts capturing raw serial traffic: hooks the DataReceived handler, empties the ring
        /// buffer and opens the port with DTR and RTS set. Only serialPort1 is used, whatever
        /// UseD2XX says. Each call adds another handler, so ListenStop must run before a second
        /// ListenStart. Returns 0, or -21 if opening fails, in which case the handler stays
        /// attached.
        /// </summary>
        public int ListenStart()
        {
            Int64 Freq = 0;

            serialPort1.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(this.SerialPort1_DataReceived); 
            
            ListenBufferReadIndex = ListenBufferWriteIndex = 0;

            QueryPerformanceFrequency(ref Freq);

            // 100 bit times in counter ticks: with a 10 MHz counter at 38400 baud this is
            // 1,000,000,000 / 38400 = 26041 ticks, about 2.6 ms.
            ListenIntercharTimeout = (100 * Freq) / Rychlost;


            try
            {
                if (!serialPort1.IsOpen) serialPort1.Open();
                serialPort1.DtrEnable = DtrEnable;
                serialPort1.RtsEnable = true;
                serialPort1.DiscardInBuffer();
            }
            catch
            {
                try	
	            {	        
	                serialPort1.Close();
            	}
	            catch
	            {
	            }
                return -21;
            }



            return 0;
        }

        /// <summary>
        /// Closes the port first, then detaches the handler; a new delegate for the same method and
        /// object compares equal, so the removal matches the one ListenStart added.
        /// </summary>
        public void ListenStop()
        {
            try
            {
                serialPort1.Close();
            }
            catch
            { }

            serialPort1.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler(this.SerialPort1_DataReceived);
        }
        /// <summary>
        /// Runs on the serial port's event thread and drains every waiting byte into the ring
        /// buffer, time-stamping each one with the performance counter.
        /// </summary>
        private void SerialPort1_DataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            Int64 ActualChar=0;

            while (serialPort1.BytesToRead > 0)
            {
                QueryPerformanceCounter(ref ActualChar);

                // A pause longer than the threshold since the previous byte inserts the 0xff00
                // marker first, so ListenGetChar callers can split the stream into frames.
                if (ActualChar > ListenLastCharTime + ListenIntercharTimeout + 1)
                {
                    ListenBuffer[ListenBufferWriteIndex] = 0xff00;
                    ListenBufferWriteIndex++;
                    if (ListenBufferWriteIndex >= ListenBufferSize) ListenBufferWriteIndex = 0;

                }
                ListenLastCharTime = ActualChar;
                ListenBuffer[ListenBufferWriteIndex] = serialPort1.ReadByte();
                ListenBufferWriteIndex++;
                if (ListenBufferWriteIndex >= ListenBufferSize) ListenBufferWriteIndex = 0;
            }
        }

        /// <summary>
        /// Pops one entry from the ring buffer: -1 when empty, otherwise a byte 0..255 or 0xff00
        /// for a gap.
        /// </summary>
        public int ListenGetChar()
        {
            int x;
            if (ListenBufferReadIndex == ListenBufferWriteIndex) return -1;
            x = ListenBuffer[ListenBufferReadIndex];
            ListenBufferReadIndex++;
            if (ListenBufferReadIndex >= ListenBufferSize) ListenBufferReadIndex = 0;
            return x;
        }

        /// <summary>
        /// Single entry point for every request below: outbuf holds the function code and data
        /// without address or checksum. PocetZnaku is the expected reply length without address and
        /// CRC; only the fixed-length Modbus receive uses it, and the Pelmelio 2 path ignores it.
        /// </summary>
        public int SendRec(string outbuf, out string inbuf, int PocetZnaku)
        {
            if (Protokol == 2)
                return SendRecPelmelio2(outbuf, out inbuf);
            else 
                return SendRecModbus(outbuf, out inbuf, PocetZnaku);

        }



        /// <summary>
        /// Sends and then receives; a send error is returned at once with inbuf left empty.
        /// </summary>
        private int SendRecModbus(string outbuf, out string inbuf, int PocetZnaku)
        {
            int Stav;
            inbuf = "";
            Stav = SendModbus(outbuf);
            if (Stav < 0) return Stav;
            Stav = RecModbus(out inbuf, PocetZnaku);

            return Stav;

        }

        /// <summary>
        /// Writes 4000 random bytes through serialPort1 regardless of UseD2XX, without waiting for
        /// a reply; on error it closes the port and returns -21.
        /// </summary>
        public int SendHodne()
        {
            byte[] Data = new byte[4000];

            System.Random random = new System.Random();

            random.NextBytes(Data);

            try
            {
                if (!serialPort1.IsOpen)
                {
                    serialPort1.Open();
                }
                serialPort1.DtrEnable = DtrEnable;
                serialPort1.RtsEnable = true;

                serialPort1.Write(Data, 0, Data.Length);
                
            }
            catch 
            {
                try
                {
                    serialPort1.Close();
                }
                catch
                { }
                return -21;
                
            }

            return 0; 

        }

        /// <summary>
        /// Frames a Modbus RTU request as slave address, outbuf, then CRC low and high byte, and
        /// writes it. Returns -18 for a frame over 256 chars, -19 when a char does not fit a byte,
        /// or else WriteToPort's result.
        /// </summary>
        public int SendModbus(string outbuf)
        {
            outbuf = Convert.ToChar(SlaveAddress).ToString() + outbuf;
            uint Crc = ModbusCRC(outbuf, outbuf.Length);
            outbuf += Convert.ToChar(Crc % 256).ToString() + Convert.ToChar(Crc / 256).ToString();

            // The limit counts address and CRC too, so outbuf may hold at most 253 chars.
            if (outbuf.Length > 256) return -18;

            byte[] byteBuff = new byte[outbuf.Length];
            int i, x;

            try
            {
                // Convert.ToByte throws for a char above 255, which becomes -19.
                for (i = 0; i < outbuf.Length; i++) byteBuff[i] = Convert.ToByte(outbuf[i]);
            }
            catch
            {
                return -19;
            }

            x = WriteToPort(byteBuff);

            return x;
        }

        /// <summary>
        /// The fixed-length read adds 3 to PocetZnaku for the address byte and the two CRC bytes,
        /// e.g. 10 for four holding registers becomes 13.
        /// </summary>
        public int RecModbus(out string inbuf, int PocetZnaku)
        {
            if (ReceiveBezCasovani)
                return RecModbusBezCasovani(out inbuf, PocetZnaku + 3);
            else
                return RecModbusSCasovanim(out inbuf);

            
        }

        /// <summary>
        /// Reads a reply by timing: waits up to InterFrameTimeout ms for the first byte, keeps
        /// waiting while new bytes arrive within 160 bit times of each other, then takes everything
        /// buffered. Returns 0, -22 if nothing came, -23 or -24 for a reply over 256 or under 3
        /// chars, -25 for a CRC mismatch, or a negated exception code.
        /// </summary>
        private int RecModbusSCasovanim(out string inbuf)
        {
            int i;
            int retVal = 0;
            Int64 Time = 0, LastTime;
            Int64 Freq = 0x7fffffff;
            byte[] byteBuff = new byte[16];
            uint Crc;
  

            inbuf = "";
            

            QueryPerformanceCounter(ref Time);
            QueryPerformanceFrequency(ref Freq);
            // Deadline in counter ticks: with a 10 MHz counter and 100 ms it lies 1,000,000 ticks
            // after now. The loop sleeps 2 ms between polls.
            LastTime = (Freq * InterFrameTimeout) / 1000 + Time;

            while (LastTime > Time && BytesToRead() == 0)
            {
                QueryPerformanceCounter(ref Time);
                Thread.Sleep(2);
            }

            if (BytesToRead() == 0)
            {
                return -22;
            }

            i = 1;

            QueryPerformanceCounter(ref Time);
            // Gap limit of 160 bit times, about 4.2 ms at 38400 baud; the +1 keeps it at least one
            // tick.
            LastTime = (160 * Freq) / Rychlost + Time + 1;
            while (LastTime > Time && i <= 256)
            {
                QueryPerformanceCounter(ref Time);
                // i counts bytes already seen; whenever more are buffered, i advances by one and
                // the gap deadline restarts, so the loop ends after a silent gap or once i passes
                // 256.
                if (BytesToRead() > i)
                {
                    i++;
                    QueryPerformanceCounter(ref Time);
                    LastTime = (160 * Freq) / Rychlost + Time + 1;
                }
            }

            while (BytesToRead() > 0) inbuf += Convert.ToChar(ReadByteFromPort()).ToString();

            if (inbuf.Length > 256)
            {
                return -23;
            }

            if (inbuf.Length < 3)
            {
                return -24;
            }

            // The CRC over everything except the last two chars must equal those two chars, low
            // byte first.
            Crc = ModbusCRC(inbuf, inbuf.Length - 2);
            if ((Crc % 256) != Convert.ToUInt16(inbuf[inbuf.Length - 2]) ||
                ((Crc / 256) != Convert.ToUInt16(inbuf[inbuf.Length - 1])))
            {
                return -25;
            }

            // A function code above 128 marks a Modbus exception reply; its code in the third char
            // is returned negated, e.g. 0x02 becomes -2, matching StavToString.
            if (inbuf[1] > 128)
            {
                return Convert.ToInt32(-inbuf[2]);
            }

             return retVal;
        }

        /// <summary>
        /// Reads exactly PocetZnaku bytes with InterFrameTimeout as the read timeout; PocetZnaku
        /// must not exceed the 1024-byte buffer. A full read is checked for CRC and exception code
        /// like the timed receive, and any other count, including a short serial read or a timeout,
        /// returns -22.
        /// </summary>
        private int RecModbusBezCasovani(out string inbuf, int PocetZnaku)
        {
            byte[] byteBuff = new byte[1024];
            int retVal = 0;
            uint PocetPrectenych=0;
            uint Crc;

            int BuffIndex;

            inbuf = "";

            if (UseD2XX)
            {
                // FTDI read timeout InterFrameTimeout ms and write timeout 1000 ms; the single
                // Read then returns whatever arrived before the timeout.
                ftdi.SetTimeouts((uint) InterFrameTimeout, 1000);

                ftdi.Read(byteBuff, (uint)PocetZnaku, ref PocetPrectenych);

                retVal = (int)PocetPrectenych;
            }
            else
            {
                serialPort1.ReadTimeout = (int)InterFrameTimeout;
                try
                {
                    // SerialPort.Read can return fewer bytes than asked once some are available,
                    // which ends as a count mismatch below.
                    retVal = serialPort1.Read(byteBuff, 0, PocetZnaku);
                }
                catch (TimeoutException)
                {
                    retVal = 0;
                }
            }

           
            // The last assignment decides, so every count mismatch returns -22.
            if (retVal != PocetZnaku)
            {
                if (retVal == 0) retVal = -22;
                if (retVal > 256) retVal = -23;
                if (retVal < 3) retVal = -24;
                retVal = -22;
            }
            else
            {
                for (BuffIndex = 0; BuffIndex < retVal; BuffIndex++) inbuf += Convert.ToChar(byteBuff[BuffIndex]).ToString();

            
                Crc = ModbusCRC(inbuf, inbuf.Length - 2);

                if ((Crc % 256) != Convert.ToUInt16(inbuf[inbuf.Length - 2]) ||
                    ((Crc / 256) != Convert.ToUInt16(inbuf[inbuf.Length - 1])))
                {
                    return -25;
                }

                if (inbuf[1] > 128)
                {
                    return Convert.ToInt32(-inbuf[2]);
                }

                retVal = 0;
            }
            return retVal;

        }

        // Pelmelio 2
        public static void VypoctiKontrolniZnaky(string buffer, out byte LRC, out byte CKSUM, out byte DRC)
        {
            int i;
            byte c;
            LRC = CKSUM = DRC = 0;
            for (i = 0; i < buffer.Length; i++)
            {
                c = Convert.ToByte(buffer[i]);
                // Pelmelio 2 check bytes: LRC is the XOR of all bytes, CKSUM their sum modulo 256,
                // and DRC rotates left by one bit before each XOR. The same routine builds the
                // request and checks the reply, so the sender and the check must stay in step.
                LRC = (byte)(LRC ^ c);
                CKSUM = (byte)(CKSUM + c);
                // Rotation example: DRC 0x81 becomes 0x03 before the XOR with the byte.
                if ((DRC & 0x80) != 0)
                    DRC = (byte)(((DRC & 0x7f) << 1) | 1);
                else
                    DRC = (byte)(DRC << 1);
                DRC = (byte)(DRC ^ c);
            }
        }

        /// <summary>
        /// Sends outbuf as a Pelmelio 2 packet and extracts the payload of the reply. The packet is
        /// an 11-byte header, the slave address with outbuf, and three check bytes, byte-stuffed
        /// and framed by 0x02 and 0x0D. Returns 0 with inbuf holding the reply payload after the
        /// header, or -19, -21, -26, -27, -28, -29 or -32.
        /// </summary>
        public int SendRecPelmelio2(string outbuf, out string inbuf)
        {

            Int64 xx = 0, xx1;
            Int64 Freq = 2147483647;
            byte[] byteBuff, byteBuff1;
            int x, j = 0, Retval = 0;


            inbuf = "";

            // The slave address travels inside the payload, not in the header.
            outbuf = Convert.ToChar(SlaveAddress).ToString() + outbuf;

           // Value written into the header's length field, low byte first; it is fixed before the
           // check bytes and stuffing are added.
           int mlen = outbuf.Length + 15;  // delka zpravy

            string buffer = "";
            buffer = buffer + Convert.ToChar(0xFE).ToString(); // DLE

            buffer = buffer + Convert.ToChar(0x84).ToString(); // typ Request/Normal/No ACK
            buffer = buffer + Convert.ToChar(0x80).ToString(); // MSGNO
            buffer = buffer + Convert.ToChar(mlen % 256).ToString(); //Total length of the message
            buffer = buffer + Convert.ToChar(mlen / 256 & 0xff).ToString();
            buffer = buffer + Convert.ToChar(Dest_Adr % 256).ToString(); // target adresa
            buffer = buffer + Convert.ToChar(Dest_Adr / 256 & 0xff).ToString();
            buffer = buffer + Convert.ToChar(Dest_Port).ToString(); // target port
            buffer = buffer + Convert.ToChar(Src_Adr % 256).ToString(); // source adresa      
            buffer = buffer + Convert.ToChar(Src_Adr / 256 & 0xff).ToString();
            buffer = buffer + Convert.ToChar(Src_Port).ToString(); // source port
            buffer = buffer + outbuf;

            byte df1, df2, df3;
            // The check bytes cover the header and payload; the receive side recomputes them over
            // the same span of the reply.
            VypoctiKontrolniZnaky(buffer, out df1, out df2, out df3);

            buffer = buffer + Convert.ToChar(df1).ToString(); // LRC
            buffer = buffer + Convert.ToChar(df2).ToString(); // CKSUM
            buffer = buffer + Convert.ToChar(df3).ToString(); // DRC


            // Each 0x0D, 0x1B or 0x8D becomes a two-byte escape, so every occurrence adds one byte
            // to the frame size.
            mlen = buffer.Length;

            j = 0;
            for (x = 0; x < buffer.Length; x++)
            {
                if (buffer[x] == Convert.ToChar(0x0D) || buffer[x] == Convert.ToChar(0x1b) || buffer[x] == Convert.ToChar(0x8d))
                    mlen++;
            }
        

            // Two extra bytes hold the leading 0x02 and the closing 0x0D; a 20-char packet
            // containing one 0x1B needs 21 + 2 = 23 bytes.
            byteBuff = new byte[mlen + 2];

            j = 0;
            byteBuff[j++] = 0x02;

            // Stuffing keeps 0x0D unique as the frame end, which the receive loop below relies on
            // when it stops at the first raw 0x0D.
            try
            {
                x = 0;
                while (x < buffer.Length)
                {
                    if (buffer[x] == Convert.ToChar(0x0D))
                    {
                        byteBuff[j++] = 0x1b;
                        byteBuff[j++] = 0x0e;
                    }
                    else if (buffer[x] == Convert.ToChar(0x1b))
                    {
                        byteBuff[j++] = 0x1b;
                        byteBuff[j++] = 0x1b;
                    }
                    else if (buffer[x] == Convert.ToChar(0x8d))
                    {
                        byteBuff[j++] = 0x1b;
                        byteBuff[j++] = 0x0f;
                    }
                    else
                        byteBuff[j++] = Convert.ToByte(buffer[x]);
                    x++;
                }
            }
            catch
            {
                // Convert.ToByte fails for a char above 255, returned as -19.
                return -19;
            }

            byteBuff[j] = 0x0d;

            QueryPerformanceCounter(ref xx);
            QueryPerformanceFrequency(ref Freq);
            // Busy-waits 20 ms of counter ticks before every send.
            xx1 = 20 * Freq / 1000 + xx + 1;
            while (xx1 > xx) QueryPerformanceCounter(ref xx);

            x = WriteToPort(byteBuff);

            
            if (x < 0) return x;

            // Teď čekáme na posledni prijaty znak zpravy

            byte c = 0;
            QueryPerformanceCounter(ref xx);
            QueryPerformanceFrequency(ref Freq);
            // The whole reply, not just its first byte, must arrive within InterFrameTimeout ms;
            // this loop polls without sleeping.
            xx1 = InterFrameTimeout * Freq / 1000 + xx + 1;
            bool Start = false;
            while (xx1 > xx)
            {
                QueryPerformanceCounter(ref xx);
                if (BytesToRead() > 0)
                {
                    c = ReadByteFromPort();
                    // Bytes before the first 0x02 are dropped; from then on everything is
                    // collected until the first raw 0x0D, which stuffed data never contains.
                    if (c == 0x02) Start = true;
                    if (Start == true)
                    {
                        inbuf = inbuf + Convert.ToChar(c).ToString();
                        if (c == 0x0d)
                        {
                            break;
                        }
                    }
                }
            }

            // c holds the last byte read, so anything but 0x0D means the deadline passed before a
            // frame end arrived.
            if (c != 0x0d)
            {
                return -27;
            }
            // 16 = 0x02 + 11 header bytes + 3 check bytes + 0x0D, the smallest frame that can be
            // parsed; the count is taken before unstuffing.
            if (inbuf.Length < 16)
            {
                return -28; // Málo znaků v protokolu Pelmelio 2
            }

            // Drops the leading 0x02 so index 0 is the header's first byte, as on the send side.
            inbuf = inbuf.Substring(1);

            j = 0;
            try
            {
                // Unstuffs in place: each escape pair is replaced by its original byte, shortening
                // inbuf by one, and j then steps past the restored byte, so a restored 0x0D is not
                // taken as the end. An escape followed by an unlisted byte stays as is. Running
                // off the end throws and returns -28.
                while (inbuf[j] != Convert.ToChar(0x0d))
                {
                    if (inbuf[j] == Convert.ToChar(0x1b))
                    {

                        switch (Convert.ToUInt16(inbuf[j + 1]))
                        {
                            case 0x0e:
                                inbuf = inbuf.Substring(0, j) + Convert.ToChar(0x0d).ToString() + inbuf.Substring(j + 2);
                                break;
                            case 0x1b:
                                inbuf = inbuf.Substring(0, j) + Convert.ToChar(0x1b).ToString() + inbuf.Substring(j + 2);
                                break;
                            case 0x0f:
                                inbuf = inbuf.Substring(0, j) + Convert.ToChar(0x8d).ToString() + inbuf.Substring(j + 2);
                                break;
                        }
                    }
                    j++;
                }
            }
            catch
            {
                return -28;
            }


            byteBuff1 = new byte[inbuf.Length];
            j = 0;
                      
            for (j = 0; j < inbuf.Length; j++) byteBuff1[j] = Convert.ToByte(inbuf[j]);
  
            // After unstuffing the reply ends with LRC, CKSUM, DRC and 0x0D; the check is
            // recomputed over everything before those four chars, and any mismatch returns -26.
            VypoctiKontrolniZnaky(inbuf.Remove(inbuf.Length - 4), out df1, out df2, out df3);
            if ((Convert.ToChar(df1) != inbuf[inbuf.Length - 4] || Convert.ToChar(df2) != inbuf[inbuf.Length - 3] ||
                Convert.ToChar(df3) != inbuf[inbuf.Length - 2]))
            {

                VypoctiKontrolniZnaky(inbuf.Remove(inbuf.Length - 4), out df1, out df2, out df3);

                
                return -26;
 
            }
            
            // Keeps the payload between the 11-byte header and the final four chars; a 20-char
            // reply yields the 5 chars at indexes 11..15.
            inbuf = inbuf.Substring(11, inbuf.Length - 4 - 11);

            // An empty payload gives -32 and one of 1 or 2 chars gives -29, so a successful result
            // always carries at least 3 chars.
            if (inbuf.Length == 0)
            {
                return -32;
            }

            if (inbuf.Length < 3)
            {
                return -29;
            }
     
            return Retval;
        }

        /// <summary>
        /// Modbus function 0x02 for RegPocet inputs starting at RegAdr, both sent high byte first.
        /// The reply packs 8 inputs per byte, so 10 inputs need (10 + 7) / 8 = 2 data bytes and a
        /// 7-char reply, and each data byte becomes one Data element. -30 marks an unexpected reply
        /// length and -31 a byte-count field that disagrees; Data still holds the bytes that
        /// arrived.
        /// </summary>
        public int ReadDiscreteInputs(UInt16 RegAdr, UInt16 RegPocet, out UInt16[] Data)
        {
            int Stav = 0;
            String buff;

            buff = "";
            buff = buff + Convert.ToChar(0x02);  // Funkce 0x02 - Read Discrete Inputs

            buff = buff + Convert.ToChar((RegAdr / 256) & 0xff);  
            buff = buff + Convert.ToChar(RegAdr % 256);

            buff = buff + Convert.ToChar(RegPocet / 256 & 0xff);  
            buff = buff + Convert.ToChar(RegPocet % 256);


            string abc;

            // Expected reply without address and CRC: function code, byte count and the packed
            // data bytes.
            Stav = SendRec(buff, out abc, 2 + (RegPocet + 7) / 8);

            if (Stav < 0) { Data = new UInt16[0]; return Stav; }

            if (abc.Length != 5 + (RegPocet + 7) / 8) Stav = -30;
            // If both checks fail, -31 is returned because it is assigned last.
            if (abc[2] != (abc.Length - 5)) Stav = -31;


            Data = new UInt16[abc.Length - 5];

            for (int i = 0; i < (abc.Length - 5); i++) Data[i] = abc[3 + i];

            return Stav;
        }


        /// <summary>
        /// Modbus function 0x03. Each register arrives as two bytes, high first, so four registers
        /// give an expected reply of 5 + 8 = 13 chars: address, function, byte count, 8 data bytes,
        /// 2 CRC. The length checks set -30 or -31, but Data is filled from whatever data arrived,
        /// so callers must test the result before trusting Data.
        /// </summary>
        public int ReadHoldingReg(UInt16 RegAdr, UInt16 RegPocet, out UInt16[] Data)
        {
            int Stav = 0;
            String buff;

            buff = "";
            buff = buff + Convert.ToChar(0x03);  // Funkce 0x03 - Read Holding Registers

            buff = buff + Convert.ToChar((RegAdr / 256) & 0xff);  // MSB adresa prvniho registru
            buff = buff + Convert.ToChar(RegAdr % 256);          // LSB adresa

            buff = buff + Convert.ToChar(RegPocet / 256 & 0xff);  // MSB pocet registru
            buff = buff + Convert.ToChar(RegPocet % 256);          // LSB pocet registru


            string abc;
                        

            Stav = SendRec(buff, out abc, 2 + RegPocet * 2);

            if (Stav < 0) { Data = new UInt16[0]; return Stav; }

            if (abc.Length != 5 + RegPocet * 2) Stav = -30;
            if (abc[2] != (abc.Length - 5)) Stav = -31;


            Data = new UInt16[(abc.Length - 5) / 2];

            for (int i = 0; i < ((abc.Length - 5) / 2); i++)
            {
                // E.g. bytes 0x12 and 0x34 give 0x1234.
                Data[i] = (UInt16)(abc[3 + 2 * i] * 256 + abc[4 + 2 * i]); ;
            }

            return Stav;

        }

        /// <summary>
        /// Function 0x11 with the same request layout as ReadHoldingReg, but each value occupies
        /// four bytes combined high byte first, e.g. 00 01 00 02 gives 65538; the expected reply
        /// length is 5 + 4 * RegPocet.
        /// </summary>
        public int ReadRaltenixLong(UInt16 RegAdr, UInt16 RegPocet, out UInt32[] Data)
        {
            int Stav = 0;
            String buff;

            buff = "";
            buff = buff + Convert.ToChar(0x11);  // Funkce 11 - Read RALTENIX/XEMIC Long

            buff = buff + Convert.ToChar((RegAdr / 256) & 0xff);  // MSB adresa prvniho registru
            buff = buff + Convert.ToChar(RegAdr % 256);          // LSB adresa

            buff = buff + Convert.ToChar(RegPocet / 256 & 0xff);  // MSB pocet registru
            buff = buff + Convert.ToChar(RegPocet % 256);          // LSB pocet registru


            string abc;

            Stav = SendRec(buff, out abc, 2 + RegPocet * 4);

            if (Stav < 0) { Data = new UInt32[0]; return Stav; }

            if (abc.Length != 5 + RegPocet * 4) Stav = -30;
            if (abc[2] != (abc.Length - 5)) Stav = -31;


            Data = new UInt32[(abc.Length - 5) / 4];

            for (int i = 0; i < ((abc.Length - 5) / 4); i++)
            {
                Data[i] = (uint)(abc[3 + 4 * i] * 256 * 256 * 256 + abc[4 + 4 * i] * 256 * 256 +
                        abc[5 + 4 * i] * 256 + abc[6 + 4 * i]);
            }

            return Stav;

        }

        /// <summary>
        /// Function 0x14: each value is four bytes, first combined into big-endian 16-bit words and
        /// then decoded pairwise by Int2ToIEEEFloat, so 3F C0 00 00 yields 1.5. Status handling
        /// matches ReadHoldingReg.
        /// </summary>
        public int ReadRaltenixFloat(UInt16 RegAdr, UInt16 RegPocet, out double[] Data)
        {
            int Stav = 0;
            String buff;

            buff = "";
            buff = buff + Convert.ToChar(0x14);  // Funkce 0x14 - Read RALTENIX/XEMIC Float

            buff = buff + Convert.ToChar((RegAdr / 256) & 0xff);  // MSB adresa prvniho registru
            buff = buff + Convert.ToChar(RegAdr % 256);          // LSB adresa

            buff = buff + Convert.ToChar(RegPocet / 256 & 0xff);  // MSB pocet registru
            buff = buff + Convert.ToChar(RegPocet % 256);          // LSB pocet registru


            string abc;
            ushort[] X;

            // Protoze pocitas s cislc jako s ushortama, tak musim abc prekopirovat

            Stav = SendRec(buff, out abc, 2 + RegPocet * 4);

            if (Stav < 0) { Data = new double[0]; return Stav; }

            if (abc.Length != 5 + RegPocet * 4) Stav = -30;
            if (abc[2] != (abc.Length - 5)) Stav = -31;


            X = new ushort[(abc.Length - 5) / 2];

            for (int i = 0; i < ((abc.Length - 5) / 2); i++)
            {
                X[i] = (ushort)(abc[3 + 2 * i] * 256 + abc[4 + 2 * i]);
            }

            Data = new double[X.Length / 2];

            for (int i = 0; i < (X.Length / 2); i++)
                Data[i] = Int2ToIEEEFloat(X[2 * i], X[2 * i + 1]);

            return Stav;

        }


       
        /// <summary>
        /// Modbus function 0x10: address, register count, byte count (2 per register) and the
        /// values high byte first. Over Modbus the whole frame must fit in 256 chars, 1 + 6 + 2n +
        /// 2 &lt;= 256, so at most 123 registers go through; beyond that SendModbus returns -18.
        /// The expected reply is the 5-char echo of function, address and count.
        /// </summary>
        public int WriteHoldingReg(UInt16 RegAdr, UInt16[] Data)
        {
            int Stav = 0;
            String buff;

            if (Data.Length > 256) return -33;

            buff = "";
            buff = buff + Convert.ToChar(0x10);  // Funkce 0x10 -  (16)   - Preset Multiple Registers (Holding Points)

            buff = buff + Convert.ToChar(RegAdr / 256);  // MSB adresa prvniho registru
            buff = buff + Convert.ToChar(RegAdr % 256);          // LSB adresa

            buff = buff + Convert.ToChar(Data.Length / 256);  // MSB pocet registru
            buff = buff + Convert.ToChar(Data.Length % 256);          // LSB pocet registru


            buff = buff + Convert.ToChar(Data.Length * 2);       // kod delky dat (pocet bytů)

            for (int i = 0; i < Data.Length; i++)
            {
                buff = buff + Convert.ToChar(Data[i] / 256) + Convert.ToChar(Data[i] % 256);
            }

            string abc;

            Stav = SendRec(buff, out abc, 5);

            return Stav;
        }

        /// <summary>
        /// Function 0x05 with coil address and value high byte first; the expected 5-char reply is
        /// the echo of function, address and value.
        /// </summary>
        public int ForceSingleCoil(UInt16 CoilAdr, UInt16 Data)
        {
            int Stav = 0;
            String buff;

            buff = "";
            buff = buff + Convert.ToChar(0x05);  // Funkce 0x05 - define or reads a single control state (coil)

            buff = buff + Convert.ToChar(CoilAdr/256);  // MSB adresa prvniho registru
            buff = buff + Convert.ToChar(CoilAdr % 256);          // LSB adresa

            buff = buff + Convert.ToChar(Data/256) ;  // MSB -- kod 0xff00 = 1 = ON, 0 = off
            buff = buff + Convert.ToChar(Data%256);     


            string abc;

            Stav = SendRec(buff, out abc, 5);

            return Stav;
        }

        /// <summary>
        /// Function 0x45 followed by the mask byte; expects a 2-char reply between address and CRC.
        /// </summary>
        public int StartMeasWithMask(byte Mask)
        {
            int Stav = 0;
            string buff;

            buff = "";
            buff = buff + Convert.ToChar(0x45) + Convert.ToChar(Mask);  

            string abc;

            Stav = SendRec(buff, out abc, 2);

            return Stav;
        }

        /// <summary>
        /// Function 0x46 with Delay and Period each sent high byte first; expects a 1-char reply.
        /// </summary>
        public int SyncDatalog(ushort Delay, ushort Period)
        {

            int Stav = 0;
            string buff;

            buff = "";
            buff = buff + Convert.ToChar(0x46);  // Funkce 46:

            buff = buff + Convert.ToChar(Delay / 256) + Convert.ToChar(Delay % 256);
            buff = buff + Convert.ToChar(Period / 256) + Convert.ToChar(Period % 256);
           
            string abc;

            Stav = SendRec(buff, out abc, 1);

            return Stav;
        }

        /// <summary>
        /// Function 0x47 with Count; on success CountRemain is the third reply char, on error 0.
        /// </summary>
        public int EraseData(byte Count, out byte CountRemain)
        {
            int Stav=0;
            string buff;

            buff = "";
            buff = buff + Convert.ToChar(0x47) + Convert.ToChar(Count);

            string abc;
            Stav = SendRec(buff, out abc, 2);

            if (Stav < 0) CountRemain = 0; else CountRemain = (byte)abc[2];
            
            return Stav;
        }

        /// <summary>
        /// Function 0x48: SerialNo is sent as four bytes high first, e.g. 0x01020304 as 01 02 03
        /// 04, followed by the new address. SlaveAddress of this object is not changed, so later
        /// requests keep using the old address until it is set.
        /// </summary>
        public int SetSlaveAddress(UInt32 SerialNo, byte SlaveAdr)
        {
            int Stav = 0;
            string buff;

            buff = "";
            buff = buff + Convert.ToChar(0x48) + Convert.ToChar(SerialNo / 0x1000000 & 0xff);
            SerialNo %= 0x1000000;
            buff = buff + Convert.ToChar(SerialNo / 0x10000 & 0xff);
            SerialNo %= 0x10000;
            buff = buff + Convert.ToChar(SerialNo / 0x100 & 0xff);
            SerialNo %= 0x100;
            buff = buff + Convert.ToChar(SerialNo);
            buff = buff + Convert.ToChar(SlaveAdr) ;

            string abc;
            Stav = SendRec(buff, out abc, 1);
            return Stav;

        }

        /// <summary>
        /// Function 0x11 with no data. Data is filled even when the status is negative: its length
        /// is the byte count in the third char, capped by the chars received after it, so a 10-char
        /// reply declaring 20 bytes yields 7. A reply under 3 chars gives an empty array.
        /// </summary>
        public int Identify(out byte[] Data)
        {
            int Stav = 0;
            string buff;

            buff = "";
            buff = buff + Convert.ToChar(0x11);

            string abc;
            Stav = SendRec(buff, out abc, 6);
            if (abc.Length < 3)
            {
                Data = new byte[0];
            }
            else
            {
                Data = new byte[Math.Min((int)abc[2], abc.Length - 3)];
                for (int i = 0; i < Data.Length; i++) Data[i] = (byte)abc[i + 3];
            }

            return Stav;
        }

        /// <summary>
        /// Function 100 with no data; PocetZnaku 0 makes the fixed-length receive wait for only the
        /// address and CRC, 3 bytes.
        /// </summary>
        public int StartLoader()
        {
            int Stav = 0;
            string buff;

            buff = "";
            buff = buff + Convert.ToChar(100);

            string abc;
            Stav = SendRec(buff, out abc,0);
            return Stav;
        }

        /// <summary>
        /// Function 101: Adr as four bytes high first, then Pocet and the first Pocet bytes of
        /// Data, which must hold at least that many. More than 64 bytes returns -33 before anything
        /// is sent. Expects a 1-char reply.
        /// </summary>
        public int WriteBlock(UInt32 Adr, byte Pocet, byte[] Data)
        {
            int Stav = 0;
            string buff;
            if (Pocet > 64) return -33;

            buff = "";
            buff = buff + Convert.ToChar(101);
            buff = buff + Convert.ToChar(Adr / 0x1000000);
            Adr %= 0x1000000;
            buff = buff + Convert.ToChar(Adr / 0x10000);
            Adr %= 0x10000;
            buff = buff + Convert.ToChar(Adr / 0x100);
            Adr %= 0x100;
            buff = buff + Convert.ToChar(Adr);
            buff = buff + Convert.ToChar(Pocet);
            for (int i = 0; i < Pocet; i++) buff = buff + Convert.ToChar(Data[i]);

            string abc;
            Stav = SendRec(buff, out abc, 1);
            return Stav;
        }

        /// <summary>
        /// Lists FTDI devices whose description contains descriptionPrefix anywhere, not only at
        /// the start; an empty string matches every device that has a description. It uses its own
        /// FTDI instance and returns an empty list when enumeration fails or no device is present.
        /// The serial numbers and descriptions it returns are the values Init opens by through
        /// USBSerialNumber and USBDeviceDescriptor.
        /// </summary>
        public static List<FTDIDeviceInfo> GetDeviceList(string descriptionPrefix)
        {
            List<FTDIDeviceInfo> outList = new List<FTDIDeviceInfo>();
            FTDI ftdi = new FTDI();
            uint n = 0;

            FTDI.FT_STATUS status = ftdi.GetNumberOfDevices(ref n);
            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK || n == 0)
                return outList;

            FTDI.FT_DEVICE_INFO_NODE[] nodeList = new FTDI.FT_DEVICE_INFO_NODE[n];
            status = ftdi.GetDeviceList(nodeList);

            if (status != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                return outList;



            foreach (FTDI.FT_DEVICE_INFO_NODE node in nodeList)
            {
                if (node != null && node.Description != null
                    && node.Description.Contains(descriptionPrefix))
                {
                    outList.Add(new FTDIDeviceInfo
                    {
                        SerialNumber = node.SerialNumber,
                        Description = node.Description,
                        LocationId = node.LocId
                    });
                }
            }

            return outList;
        }

    }
}
