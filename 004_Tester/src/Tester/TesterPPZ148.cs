/*
 * Drives a tester (Modbus slave A1) and a field unit (A2 unless another address is passed) over
 * one Modbus link through a USB-UART adapter. Open picks the adapter by a fixed priority:
 * constructor serial number, constructor production number, static configured values, then a
 * descriptor search; the lookups open each candidate and read its parameter block to confirm it.
 * Each hardware method sets the slave address on the shared device, runs its transfers and stores
 * the result code in Status, negative meaning failure. KalibZ0/Z1 and KalibZ0q/Z1q measure the
 * sources through MCti and store gain and offset corrections that ZNastav applies to every voltage
 * it writes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using ModbusPPZ;

namespace Tester
{
    /// <summary>
    /// Tester pro PPZ148
    /// </summary>
    /// <remarks>
    /// MUX0  0..Trafo.T1_1_
    /// MUX1  1..Trafo.T1_2_
    /// MUX2  2..Trafo.T2_
    /// MUX3  3..CB
    /// MUX4  4..AD.AD1
    /// MUX5  5..AD.AD2
    /// MUX6  6..AD.AD3
    /// MUX7  7..AD.AD4
    /// AD3 - pouzit pro měření převodu deviátoru NEPOUŽIT POKUD LZE
    /// AD4 - pouzit pro měření převodu z1 NEPOUŽIT POKUD LZE
    /// CBA - proud indukční smyčky
    /// CBV - napětí indukční smyčky
    /// </remarks>
    public class TesterPPZ148 : TesterParent
    {
        /// <summary> Výrobní číslo testeru </summary>
        public uint VyrCisloTesteru { get; private set; }

        /// <summary> Sériové číslo USB převodníku </summary>
        public string SerialNumberTesteru { get; private set; }

        /// <summary>
        /// Konfigurace - sériové číslo testeru
        /// Pokud je nastaveno, má PRIORITU před VyrCislo
        /// </summary>
        public static string ConfiguredSerialNumber { get; set; }

        /// <summary>
        /// Sériové číslo aktivního USB převodníku (který se skutečně podařilo otevřít)
        /// </summary>
        public static string ActiveSerialNumber { get; private set; } = null;

        /// <summary>
        /// Konfigurace - výrobní číslo testeru
        /// </summary>
        public static uint? ConfiguredVyrCislo { get; set; } = null;

        /// <summary>
        /// Konfigurace - existuje konfigurační soubor?
        /// </summary>
        public static bool ConfigExists { get; set; } = false;

        #region Spolecne pro obe balicky
        /// <summary>
        /// Allocated with eight entries by every constructor; the parameterless one reaches the
        /// allocation by chaining to the serial-number constructor.
        /// </summary>
        public ushort[] Mux;
        public ushort[] DMux;

        public ushort[] MUXStav;
        public ushort[] DMUXStav;
        public ushort MVstup;
        public ushort MZesileni;
        public ushort BinVystupy;
        public double Z0Napeti;
        public double Z1Napeti;
        #endregion

        /// <summary>
        /// The one connection shared by all methods. Because it serves both the tester and field
        /// units, every method sets SlaveAddress right before its transfer; a transfer that skipped
        /// this would go to whichever address the previous call left behind.
        /// </summary>
        ModbusPPZ.ModbusDevice modbusDevice1;

        /// <summary>
        /// Filter handed to ModbusDevice.GetDeviceList; of the devices it returns, only those whose
        /// description ends in "A" are opened.
        /// </summary>
        private const string DESCRIPTOR_PREFIX = "PPZ148C";

        /// <summary>
        /// Bez parametru - použije konfigurační soubor
        /// </summary>
        public TesterPPZ148() : this((string)null) { }

        /// <summary>
        /// Upper limit in volts that ZNastav clamps both source voltages to, after the calibration
        /// correction has been added. Only the upper side is clamped.
        /// </summary>
        public int maxVoltage = 15;

        /// <summary>
        /// Konstruktor s parametrem
        /// </summary>
        /// <param name="serialNumber">Sériové čislo USB převodníku</param>
        /// <remarks>
        /// V této verzi SerialNumberTesteru je SerialNumber převodníku USB-UART 
        /// </remarks>
        public TesterPPZ148(string serialNumber)
        {
            // A null or empty serial number together with a production number of 0 makes Open skip
            // both constructor-level priorities and use the static configuration. The device is
            // only configured here; nothing is opened until Open is called.
            SerialNumberTesteru = serialNumber;
            VyrCisloTesteru = 0;
            modbusDevice1 = new ModbusDevice();
            modbusDevice1.UseD2XX = true;
            modbusDevice1.USBDeviceDescriptor = "PPZ148CA";
            modbusDevice1.ComPort = 1;
            modbusDevice1.Rychlost = 38400;
            modbusDevice1.InterFrameTimeout = 200;
            modbusDevice1.Parita = Parity.None;
            modbusDevice1.SlaveAddress = ADDR.A1;

        Mux = new ushort[8];
        DMux = new ushort[8];
        }

        /// <summary>
        /// Konstruktor s výrobním číslem (pro TestStarter)
        /// </summary>
        /// <param name="vyrCislo">Výrobní číslo testeru</param>
        public TesterPPZ148(uint vyrCislo)
        {
            // A null serial number sends Open to priority 2 with this production number; passing 0
            // makes Open fall through to the configured values, as the parameterless constructor
            // does.
            SerialNumberTesteru = null;
            VyrCisloTesteru = vyrCislo;
            modbusDevice1 = new ModbusDevice();

            modbusDevice1.UseD2XX = true;
            modbusDevice1.USBDeviceDescriptor = "PPZ148CA";
            modbusDevice1.ComPort = 1;
            modbusDevice1.Rychlost = 38400;
            modbusDevice1.InterFrameTimeout = 200;
            modbusDevice1.Parita = Parity.None;
            modbusDevice1.SlaveAddress = ADDR.A1;

            Mux = new ushort[8];
            DMux = new ushort[8];
        }

        /// <summary>
        /// Otevření spojení s testerem
        /// </summary>
        public override void Open()
        {
            // ActiveSerialNumber is static, so this reset also clears a value another instance may
            // have set. It is set again only inside OpenBySerialNumber and OpenByVyrCislo, never
            // by the descriptor fallback below.
            ActiveSerialNumber = null;  // reset - nebude otevřen žádný tester

            // Each branch stores the helper's code in Status: 0 when a matching adapter was opened
            // and answered, -40 when none did. Only the first non-empty source is tried; a failed
            // serial-number lookup does not fall back to the production number.
            if (!string.IsNullOrEmpty(SerialNumberTesteru))
            {
                // Priorita 1: SerialNumber v konstruktoru
                Status = OpenBySerialNumber(SerialNumberTesteru);
            }
            else if (VyrCisloTesteru != 0)
            {
                // Priorita 2: VyrCislo v konstruktoru (z TestStarteru)
                Status = OpenByVyrCislo(VyrCisloTesteru);
            }
            else if (!string.IsNullOrEmpty(ConfiguredSerialNumber))
            {
                // Priorita 3: [Tester] SerialNumber = ... (globální konfigurace tohoto testeru)
                Status = OpenBySerialNumber(ConfiguredSerialNumber);
            }
            else if (ConfiguredVyrCislo != null)
            {
                // Priorita 4: [Tester] VyrCislo = ...
                Status = OpenByVyrCislo((uint)ConfiguredVyrCislo);
            }
            else
            {
                // Žádné nastavení v [Tester]
                if (ConfigExists)
                {
                    // Konfigurační soubor existuje, ale obsahuje prázdnou sekci [Tester]
                    Status = -41;
                    // Status is set to -41 before throwing, so a caller that catches the exception
                    // can still read a code.
                    throw new InvalidOperationException(
                        "Konfigurační soubor existuje, ale neobsahuje ani SerialNumber ani VyrCislo. " +
                        "Zadejte [Tester] -> SerialNumber nebo VyrCislo.");
                }
                else
                {
                    // Konfigurační soubor neexistuje → fallback
                    modbusDevice1.USBSerialNumber = "";  // vynutí prohledávání
                    // A previous Open through one of the lookups leaves the descriptor empty, so
                    // it is restored here; with the serial number cleared, the descriptor is what
                    // remains to select the adapter.
                    modbusDevice1.USBDeviceDescriptor = "PPZ148CA";

                    // The production number is read only after a successful Init; if that read
                    // fails, VyrCisloTesteru keeps its value but Status then carries the read's
                    // negative code.
                    Status = modbusDevice1.Init();

                    if (Status >= 0)
                        ReadAndStoreVyrCislo();
                }
            }
        }

        /// <summary>
        /// Otevření testeru podle SerialNumber USB-UART převodníku
        /// </summary>
        private int OpenBySerialNumber(string serialNumber)
        {
            // An empty list ends the search at once with -40, the same code used when no device
            // matches.
            var devices = ModbusDevice.GetDeviceList(DESCRIPTOR_PREFIX);
            if (devices.Count == 0)
                return -40;

            foreach (var d in devices)
            {
                // A device qualifies only with an exactly equal serial number (ordinal,
                // case-sensitive) and a non-empty description ending in "A", compared ignoring
                // case.
                if (d == null || d.SerialNumber != serialNumber || string.IsNullOrEmpty(d.Description))
                    continue;
                
                if (!d.Description.EndsWith("A", StringComparison.OrdinalIgnoreCase))
                    continue;

                // Otevřít konkrétní device
                modbusDevice1.USBDeviceDescriptor = "";
                // The descriptor is cleared and the serial number set, the reverse of the fallback
                // in Open, so this one device is selected by its serial number.
                modbusDevice1.USBSerialNumber = d.SerialNumber;

                // A device that fails to open is skipped without Close, and the loop moves on to
                // the next candidate.
                int status = modbusDevice1.Init();
                if (status < 0)
                    continue;

                SerialNumberTesteru = serialNumber;
                ActiveSerialNumber = d.SerialNumber;

                ReadAndStoreVyrCislo();

                // Status here comes from the parameter read inside ReadAndStoreVyrCislo, not from
                // Init; a device that opens but does not answer on A1 is closed and the search
                // continues.
                if (Status >= 0)
                    return 0;

                modbusDevice1.Close();
            }

            // Reached when no candidate both opened and answered the parameter read.
            return -40;
        }

        /// <summary>
        /// Pomocná metoda: Načte výrobní číslo ze zařízení a uloží do VyrCisloTesteru
        /// </summary>
        private void ReadAndStoreVyrCislo()
        {
            // Reads the whole tester parameter block and keeps only the production number; the
            // other values are discarded. Status is left holding the read's result for the caller
            // to check.
            string idn;
            uint vyrCislo;
            double kZUmax, ZKoef0, ZKoef1;
            double[] ZBocnik;
            double kMUM, kMU, kMI;

            CtiParametryTesteru(out idn, out vyrCislo, out kZUmax, out ZKoef0, out ZKoef1,
                                out ZBocnik, out kMUM, out kMU, out kMI);

            // On a failed read VyrCisloTesteru keeps its previous value instead of the 0 that
            // CtiParametryTesteru returns.
            if (Status >= 0)
                VyrCisloTesteru = vyrCislo;
        }

        /// <summary>
        /// Otevření testeru podle výrobního čísla testeru
        /// </summary>
        private int OpenByVyrCislo(uint vyrCislo)
        {
            // Returns 0 on the first match and -40 when the list is empty or nothing matched;
            // Status is left from the last parameter read.
            var devices = ModbusDevice.GetDeviceList(DESCRIPTOR_PREFIX);
            if (devices.Count == 0)
                return -40;

            foreach (var d in devices)
            {
                // Every channel A device is opened one after another and compared by the production
                // number read from it.
                if (!d.Description.EndsWith("A", StringComparison.OrdinalIgnoreCase))
                    continue;

                // Same selection by serial number as in OpenBySerialNumber; the descriptor stays
                // empty after the loop whether or not a match was found.
                modbusDevice1.USBDeviceDescriptor = "";
                modbusDevice1.USBSerialNumber = d.SerialNumber;

                int status = modbusDevice1.Init();
                if (status < 0)
                    continue;

                string idn;
                uint vc;
                double kZUmax, ZKoef0, ZKoef1;
                double[] ZBocnik;
                double kMUM, kMU, kMI;

                CtiParametryTesteru(out idn, out vc, out kZUmax, out ZKoef0, out ZKoef1,
                                    out ZBocnik, out kMUM, out kMU, out kMI);

                // A match needs both a successful read and an equal number; a read failure counts
                // as a mismatch. The matching device's serial number becomes SerialNumberTesteru,
                // so a later Open of this instance goes through the serial-number branch.
                if (Status >= 0 && vc == vyrCislo)
                {
                    SerialNumberTesteru = d.SerialNumber;
                    ActiveSerialNumber = d.SerialNumber;
                    VyrCisloTesteru = vyrCislo;
                    return 0;
                }

                // Non-matching testers are closed before the next candidate is opened, leaving the
                // connection free for the next Init.
                modbusDevice1.Close();
            }

            return -40;
        }

        /// <summary>
        /// Statická metoda - najde všechny připojené testery
        /// Volá se z TestStarter pro inicializaci
        /// </summary>
        /// <returns>Seznam nalezených testerů s výrobními číslami</returns>
        public static List<TesterInfo> NajdiVsechnyTestery()
        {
            // Probes every candidate with a throwaway instance and collects those that answer the
            // parameter read; devices that fail to open or read are left out without error. The
            // probes set the device fields directly instead of calling Open, so the static
            // ActiveSerialNumber is not touched.
            var result = new List<TesterInfo>();
            
            var devices = ModbusDevice.GetDeviceList(DESCRIPTOR_PREFIX);
            // This check uses the culture-sensitive, case-sensitive EndsWith overload, unlike the
            // case-insensitive ordinal check in the Open helpers, so a description ending in
            // lower-case "a" is accepted there but not here.
            foreach (var d in devices)
            {
                // Jen devicy s "A" v Description
                if (!d.Description.EndsWith("A")) continue;

                // Doptaj se na VyrCislo - krátké otevření
                var tempTester = new TesterPPZ148();
                // The throwaway instance starts with the default descriptor configuration;
                // clearing it and setting the serial number ties the probe to this one device.
                tempTester.modbusDevice1.USBDeviceDescriptor = "";
                tempTester.modbusDevice1.USBSerialNumber = d.SerialNumber;

                // A device that fails Init is skipped without Close.
                int status = tempTester.modbusDevice1.Init();
                if (status < 0) continue;

                string idn;
                uint vyrCislo;
                double kZUmax, ZKoef0, ZKoef1;
                double[] ZBocnik;
                double kMUM, kMU, kMI;

                tempTester.CtiParametryTesteru(out idn, out vyrCislo, out kZUmax, out ZKoef0, out ZKoef1,
                                               out ZBocnik, out kMUM, out kMU, out kMI);

                // Status is the probe instance's own, so the lookup leaves Status on other
                // instances unchanged. Trim strips white space around the 32-character
                // identification.
                if (tempTester.Status >= 0)
                {
                    result.Add(new TesterInfo
                    {
                        VyrCislo = vyrCislo,
                        Idn = idn.Trim(),
                        SerialNumber = d.SerialNumber,
                        Description = d.Description
                    });
                }

                // Every opened probe is closed whether or not it answered, so the listed devices
                // are free for a later Open.
                tempTester.modbusDevice1.Close();
            }

            return result;
        }

        /// <summary>
        /// Close
        /// </summary>
        public override void Close () 
        {
            // Also clears the static ActiveSerialNumber, even if a different instance opened the
            // adapter it names.
            modbusDevice1.Close();
            ActiveSerialNumber = null;
        }

        /// <summary>
        /// Tester identifikace
        /// </summary>
        /// <returns></returns>
        public string TesterIdn() 
        {
            // Reads 20 registers from address 0 of the tester; registers 4..19 carry the
            // identification as 32 characters, high byte first, so a register 0x4142 yields "AB".
            // On a failed read the empty string is returned and Status holds the error.
            string Result = "";
            ushort[] Vystup;

            modbusDevice1.SlaveAddress = ADDR.A1;
            Status = modbusDevice1.ReadHoldingReg(0x00, 0x0014, out Vystup);

            if (Status < 0) return Result;

            //
            // prevedeni na text
            for (int i = 0; i < 16; i++)
            {
                Result = Result + Convert.ToChar(((Vystup[4 + i] >> 8)) & 0xFF).ToString() + Convert.ToChar((Vystup[4 + i]) & 0xFF).ToString();
            }
            return Result;
        }

        /// <summary>
        /// Prevodnik identifikace
        /// </summary>
        /// <returns></returns>
        public override string PoleIdn()
        {
            // Defaults to the field unit at A2.
            return PoleIdn(ADDR.A2);
        }
        public override string PoleIdn(ADDR Adresa)
        {
            string Result = "";
            ushort[] Vystup;

            // Same layout and decoding as TesterIdn, read from the given slave instead of A1.
            modbusDevice1.SlaveAddress = Adresa;
            Status = modbusDevice1.ReadHoldingReg(0x00, 0x0014, out Vystup);

            if (Status < 0) return Result;

            // prevedeni na text
            for (int i = 0; i < 16; i++)
            {
                Result = Result + Convert.ToChar(((Vystup[4 + i] >> 8)) & 0xFF).ToString() + Convert.ToChar((Vystup[4 + i]) & 0xFF).ToString();
            }
            return Result;
        }

        /// <summary>
        /// Nastavení MUX
        /// </summary>
        /// <remarks>
        /// Adresy jsou v napovede u MUX0 - 7
        /// </remarks>
        public override void MUXNastav
                             (MUX0 M0, MUX1 M1, MUX2 M2, MUX3 M3, MUX4 M4, MUX5 M5, MUX6 M6, MUX7 M7)
        {
            // Load Slave memory reg

            ushort[] Data = { 0, 0, 0, 0, 0, 0, 0, 0 };
            // Each enum is written as its numeric value; the eight values go to consecutive
            // registers 0x82..0x89 of the tester.
            Data[0] = Convert.ToUInt16(M0);
            Data[1] = Convert.ToUInt16(M1);
            Data[2] = Convert.ToUInt16(M2);
            Data[3] = Convert.ToUInt16(M3);
            Data[4] = Convert.ToUInt16(M4);
            Data[5] = Convert.ToUInt16(M5);
            Data[6] = Convert.ToUInt16(M6);
            Data[7] = Convert.ToUInt16(M7);

            modbusDevice1.SlaveAddress = ADDR.A1;
            Status = modbusDevice1.WriteHoldingReg(0x82, Data);
        }

        //--------------------------------------------------------------------------------------------------

        /// <summary>
        /// Čtení stavu MUX
        /// </summary>
        /// <remarks>
        /// 0 -  NC
        /// 1 -  X
        /// 2 -  Y
        /// 3 -  Z
        /// 4 -  T
        /// 5 -  GNDA - pro napeti
        /// 6 -  GNDA - pro proud
        /// 7 -  AGND_PE
        /// </remarks>
        public override void MUXCti(out MUX0 M0, out MUX1 M1, out MUX2 M2, out MUX3 M3, out MUX4 M4, out MUX5 M5,
                                    out MUX6 M6, out MUX7 M7)
        {
            // Reads back the eight registers MUXNastav writes. The casts do not check that a value
            // is a defined enum member; on a failed or short read every output is NC.
            modbusDevice1.SlaveAddress = ADDR.A1;

            ushort[] myData;
            Status = modbusDevice1.ReadHoldingReg(0x82, 0x08, out myData);
            if (Status >= 0 && myData.Length >= 0x08)
            {
                M0 = (MUX0)myData[0];
                M1 = (MUX1)myData[1];
                M2 = (MUX2)myData[2];
                M3 = (MUX3)myData[3];
                M4 = (MUX4)myData[4];
                M5 = (MUX5)myData[5];
                M6 = (MUX6)myData[6];
                M7 = (MUX7)myData[7];
            }
            else
            {
                M0 = MUX0.NC;
                M1 = MUX1.NC;
                M2 = MUX2.NC;
                M3 = MUX3.NC;
                M4 = MUX4.NC;
                M5 = MUX5.NC;
                M6 = MUX6.NC;
                M7 = MUX7.NC;
            }
        }

        /// <summary>
        /// Nastavení DMUX
        /// </summary>
        /// <remarks>
        /// 0-7 nastavení MUX0-7
        /// 
        /// Adresy jsou v napovede u MUX0 - 7
        /// </remarks>
        public override void DMUXNastav
           (ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7)
        {
            // Shorthand for the field unit at A2 with the enable flag set.
            DMUXNastav(M0, M1, M2, M3, M4, M5, M6, M7, ADDR.A2, true);
        }

        /// <summary>
        /// Nastavení DMUX
        /// </summary>
        /// <remarks>
        /// 0-7 nastavení MUX0-7
        /// 
        /// Adresy jsou v napovede u MUX0 - 7
        /// </remarks>
        public override void DMUXNastav
           (ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7, ADDR Adresa)
        {
            // Same, with enable set but at the given address.
            DMUXNastav(M0, M1, M2, M3, M4, M5, M6, M7, Adresa, true);
        }

        /// <summary>
        /// Nastavení DMUX
        /// </summary>
        /// <remarks>
        /// 0-7 nastavení MUX0-7
        /// 
        /// Adresy jsou v napovede u MUX0 - 7
        /// </remarks>
        public override void DMUXNastav
           (ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7, ADDR Adresa, bool Enable)
        {
            // Load Slave memory reg

            ushort[] Data = { 0, 0, 0, 0, 0, 0, 0, 0, 0x0000 };
            // Nine registers starting at 0x82: the eight channel values at 0x82..0x89 and the
            // enable flag at 0x8A, the register DMUXEnable writes on its own. Enable is written as
            // 1 or 0.
            Data[0] = M0;
            Data[1] = M1;
            Data[2] = M2;
            Data[3] = M3;
            Data[4] = M4;
            Data[5] = M5;
            Data[6] = M6;
            Data[7] = M7;
            Data[8] = (byte)(Enable ? 1 : 0);

            modbusDevice1.SlaveAddress = Adresa;
            Status = modbusDevice1.WriteHoldingReg(0x82, Data);
        }

        /// <summary>
        /// Nastavení DMUX v režimu BIN
        /// </summary>
        /// <remarks>
        /// 0-7 nastavení MUX0-7
        /// 
        /// Adresy jsou v napovede u MUX0 - 7
        /// </remarks>
        public override void DMUXBINNastav(ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7, ushort Data)
        {

            // Eleven registers from 0x82: channels at 0x82..0x89, enable forced to 1 at 0x8A, 0 at
            // 0x8B, and Data at 0x8C, the register BINNastav writes. One transfer therefore sets
            // the multiplexers, enables them and sets the binary outputs of the field unit at A2.
            ushort[] DataOut = { 0, 0, 0, 0, 0, 0, 0, 0, 0x0000, 0x0000, 0x0000 };
            DataOut[0] = M0;
            DataOut[1] = M1;
            DataOut[2] = M2;
            DataOut[3] = M3;
            DataOut[4] = M4;
            DataOut[5] = M5;
            DataOut[6] = M6;
            DataOut[7] = M7;
            DataOut[8] = 1;
            DataOut[9] = 0;
            DataOut[10] = Data;

            modbusDevice1.SlaveAddress = ADDR.A2;
            Status = modbusDevice1.WriteHoldingReg(0x82, DataOut);
        }

        //--------------------------------------------------------------------------------------------------

        /// <summary>
        /// Čtení stavu DMUX
        /// </summary>
        /// <remarks>
        /// 0 -  NC
        /// 1 -  X
        /// 2 -  Y
        /// 3 -  Z
        /// 4 -  T
        /// 5 -  GNDA - pro napeti
        /// 6 -  GNDA - pro proud
        /// 7 -  AGND_PE
        /// </remarks>
        public override void DMUXCti
            (out ushort M0, out ushort M1, out ushort M2, out ushort M3, out ushort M4, out ushort M5, out ushort M6, out ushort M7)
        {
            // Defaults to the field unit at A2.
            DMUXCti(out M0, out M1, out M2, out M3, out M4, out M5, out M6, out M7, ADDR.A2);
        }

        /// <summary>
        /// Čtení stavu DMUX
        /// </summary>
        /// <remarks>
        /// 0 -  NC
        /// 1 -  X
        /// 2 -  Y
        /// 3 -  Z
        /// 4 -  T
        /// 5 -  GNDA - pro napeti
        /// 6 -  GNDA - pro proud
        /// 7 -  AGND_PE
        /// </remarks>
        public override void DMUXCti(out ushort M0, out ushort M1, out ushort M2, out ushort M3, out ushort M4, out ushort M5, out ushort M6, out ushort M7, ADDR Adresa)
        {
            bool dummy;
            // The enable flag is read but discarded.
            DMUXCti(out M0, out M1, out M2, out M3, out M4, out M5, out M6, out M7, Adresa, out dummy);
        }

        /// <summary>
        /// Čtení stavu DMUX
        /// </summary>
        /// <remarks>
        /// 0 -  NC
        /// 1 -  X
        /// 2 -  Y
        /// 3 -  Z
        /// 4 -  T
        /// 5 -  GNDA - pro napeti
        /// 6 -  GNDA - pro proud
        /// 7 -  AGND_PE
        /// </remarks>
        public override void DMUXCti(out ushort M0, out ushort M1, out ushort M2, out ushort M3, out ushort M4, out ushort M5, out ushort M6, out ushort M7, ADDR Adresa, out bool Enabled)
        {
            // Reads the nine registers written by DMUXNastav; the ninth (0x8A) gives Enabled when
            // non-zero.
            modbusDevice1.SlaveAddress = Adresa;

            ushort[] myData;
            Status = modbusDevice1.ReadHoldingReg(0x82, 0x09, out myData);
            if (Status >= 0 && myData.Length >= 0x09)
            {
                M0 = myData[0];
                M1 = myData[1];
                M2 = myData[2];
                M3 = myData[3];
                M4 = myData[4];
                M5 = myData[5];
                M6 = myData[6];
                M7 = myData[7];
                Enabled = myData[8] > 0;
            }
            else
            {
                // On a failed or short read every channel reports 7 and Enabled is false, so only
                // Status tells a failure from a real reading.
                M0 = 7;
                M1 = 7;
                M2 = 7;
                M3 = 7;
                M4 = 7;
                M5 = 7;
                M6 = 7;
                M7 = 7;
                Enabled = false;
            }
        }

        /// <summary>
        /// Nastavení DMUX stav
        /// </summary>
        public override void DMUXEnable(ADDR Adresa, bool Enable)
        {
            // Load Slave memory reg

            ushort[] Data = { 0x0000 };
            // Writes only the enable register 0x8A, leaving the channel settings as they were.
            Data[0] = (byte)(Enable ? 1 : 0);

            modbusDevice1.SlaveAddress = Adresa;
            Status = modbusDevice1.WriteHoldingReg(0x8A, Data);
        }

        /// <summary>
        /// Nastavení BIN
        /// </summary>
        public override void BINNastav(ushort Data, ADDR Adresa = ADDR.A2)
        {
            // Load Slave memory reg

            ushort[] DataOut = { 0 };
            // The whole 16-bit output word goes to register 0x8C; the single-pin overload below
            // reads this register back to change one pin.
            DataOut[0] = Data;

            modbusDevice1.SlaveAddress = Adresa;
            Status = modbusDevice1.WriteHoldingReg(0x8c, DataOut);
        }

        public override ushort BINNastav(BINPIN Pin, bool Enable, ADDR Adresa = ADDR.A2)
        {
            // Read-modify-write of the output word. For a pin value of 2 and a current word of 5,
            // enabling gives 7; disabling a pin value of 4 gives 1. If the read fails BINCti
            // returns 0, so every other pin is written as off.
            ushort Data = BINCti(Adresa);
            if (Enable)
            {
                if ((Data & (ushort)Pin) != (ushort)Pin)
                    Data += (ushort)Pin;
            }
            else
            {
                Data &= (ushort)(~(ushort)Pin);
            }

            // ALL overrides the bit arithmetic above: the word becomes 4095 (the low twelve bits
            // set) or 0.
            if (Pin == BINPIN.ALL)
                Data = (ushort)(Enable ? 4095 : 0);

            // The returned word is what was sent; Status tells whether the write succeeded.
            BINNastav(Data, Adresa);

            return Data;
        }
        /// <summary>
        /// Čtení BIN
        /// </summary>
        public override ushort BINCti() { return BINCti(ADDR.A2); }

        /// <summary>
        /// Čtení BIN
        /// </summary>
        public override ushort BINCti(ADDR Adresa)
        {
            // Returns 0 on a failed read, which looks the same as all outputs off; Status
            // distinguishes the two.
            modbusDevice1.SlaveAddress = Adresa;

            ushort[] myData;
            Status = modbusDevice1.ReadHoldingReg(0x8c, 0x01, out myData);

            if (Status >= 0 && myData.Length > 0)
                return myData[0];
            else
                return 0;
        }

        //-----------------------------------------------
        /// <summary>
        /// Kalibrace napětí Z0
        /// </summary>
        /// <param name="U">Nominální napětí</param>
        /// <param name="Uc">Napětí pro kalibraci</param>
        /// <param name="dU">Povolená odchylka</param>
        /// <returns>Napětí kalibrace [V]</returns>
        public override double KalibZ0(double U, double Uc, double dU)
        {
            // Gain calibration of source Z0: the relative error (U - measured) / U is stored in
            // Z0Kalib and returned as an error in volts.
            double Avg = 0, Min = 0, Max = 0;
            double Result = 0;
            // Z0Kalib is zeroed before ZNastav, so the source is set without the old gain
            // correction; an offset in Z0qKalib is still added for a positive Uc. U of 0 returns 0
            // early and avoids dividing by zero.
            Z0Kalib = 0;
            if (U == 0.0) return Z0Kalib;

            // The meter is read with its current MNastav selection; this method does not route the
            // meter itself.
            ZNastav(Uc, 0);

            double odchylka = 0;
            // Six MCti readings are averaged. A failed read gives NaN, which makes the average
            // NaN; such an average throws before the coefficient is stored.
            for (int i = 0; i < 6; i++)
            {
                MCti(out Avg, out Min, out Max);
                odchylka += Avg;
            }

            odchylka = odchylka / 6;
            if (double.IsNaN(odchylka))
                throw new Exception("Chyba KalibraceU(kU=" + U.ToString("0.###") + ") - chyba měření");
            // Example: U = 10 and a measured average of 9.8 give Z0Kalib = 0.02, so a later
            // ZNastav(10, …) writes 10.2. The coefficient is stored before the tolerance check, so
            // it stays in effect when the exception below is thrown.
            Z0Kalib = (U - odchylka) / U;

            // dU is compared with the relative error, not with volts: dU = 0.01 rejects the 0.02
            // of the example above.
            if (Math.Abs(Z0Kalib) > Math.Abs(dU))
                throw new Exception("Chyba KalibraceU(kU=" + U.ToString("0.###") + "(rozdilU = " + Math.Abs(Z0Kalib).ToString("0.###") +
                                    ") > (dU=" + Math.Abs(dU).ToString("0.###") + "))");
            // Returns the error in volts, 0.2 in the example.
            Result = Z0Kalib * U;

            return Result;
        }

        /// <summary>
        /// Kalibrace napětí Z1
        /// </summary>
        /// <param name="U">Nominální napětí</param>
        /// <param name="Uc">Napětí pro kalibraci</param>
        /// <param name="dU">Povolená odchylka</param>
        /// <returns>Napětí kalibrace [V]</returns>
        public override double KalibZ1(double U, double Uc, double dU)
        {
            // Same procedure as KalibZ0 for source Z1, which is driven while Z0 is set to 0.
            double Avg = 0, Min = 0, Max = 0;
            double Result = 0;
            Z1Kalib = 0;
            if (U == 0.0) return Z1Kalib;

            ZNastav(0, Uc);

            double odchylka = 0;
            for (int i = 0; i < 6; i++)
            {
                MCti(out Avg, out Min, out Max);
                odchylka += Avg;
            }

            odchylka = odchylka / 6;
            if (double.IsNaN(odchylka))
                throw new Exception("Chyba KalibraceU(kU=" + U.ToString("0.###") + ") - chyba měření");

            // Also stored before the tolerance check. For U = 12 and an average of 12.3 the
            // coefficient is -0.025 and the returned value -0.3.
            Z1Kalib = (U - odchylka) / U;

            if (Math.Abs(Z1Kalib) > Math.Abs(dU))
                throw new Exception("Chyba KalibraceU(kU=" + U.ToString("0.###") + "(rozdilU = " + Math.Abs(Z1Kalib).ToString("0.###") +
                                    ") > (dU=" + Math.Abs(dU).ToString("0.###") + "))");

            Result = Z1Kalib * U;

            return Result;
        }

        //-------------------------------------------------------------------------------------------------
        /// <summary>
        /// Kalibrace odchylky napětí Z0
        /// </summary>
        /// <param name="U">Nominální napětí</param>
        /// <param name="Uc">Napětí pro kalibraci</param>
        /// <param name="dU">Povolená odchylka</param>
        /// <returns>Napětí kalibrace [V]</returns>
        public override double KalibZ0q(double U, double Uc, double dU)
        {
            // Offset calibration of Z0: Z0qKalib becomes U minus the measured average, in volts,
            // and dU is a limit in volts as well.
            double Avg = 0, Min = 0, Max = 0;
            // Z0qKalib is zeroed first, but Z0Kalib from a gain calibration still scales Uc inside
            // ZNastav.
            Z0qKalib = 0;
            if (U == 0.0) return Z0qKalib;

            ZNastav(Uc, 0);

            double odchylka = 0;
            for (int i = 0; i < 6; i++)
            {
                MCti(out Avg, out Min, out Max);
                odchylka += Avg;
            }

            odchylka = odchylka / 6;
            if (double.IsNaN(odchylka))
                throw new Exception("Chyba KalibraceU(qU=" + U.ToString("0.###") + ") - chyba měření");
            // Example: U = 5 and an average of 4.95 give Z0qKalib = 0.05, which ZNastav then adds
            // to every positive Z0 voltage. Stored before the tolerance check.
            Z0qKalib = U - odchylka;

            if (Math.Abs(Z0qKalib) > Math.Abs(dU))
                throw new Exception("Chyba KalibraceU(qU=" + U.ToString("0.###") + "(rozdilU = " + Math.Abs(Z0qKalib).ToString("0.###") +
                                    ") > (dU=" + Math.Abs(dU).ToString("0.###") + "))");
            return Z0qKalib;
        }

        /// <summary>
        /// Kalibrace odchylky napětí Z1
        /// </summary>
        /// <param name="U">Nominální napětí</param>
        /// <param name="Uc">Napětí pro kalibraci</param>
        /// <param name="dU">Povolená odchylka</param>
        /// <returns>Napětí kalibrace [V]</returns>
        public override double KalibZ1q(double U, double Uc, double dU)
        {
            // Offset calibration of Z1, the same as KalibZ0q with Z0 held at 0.
            double Avg = 0, Min = 0, Max = 0;
            Z1qKalib = 0;
            if (U == 0.0) return Z1qKalib;

            ZNastav(0, Uc);

            double odchylka = 0;
            for (int i = 0; i < 6; i++)
            {
                MCti(out Avg, out Min, out Max);
                odchylka += Avg;
            }

            odchylka = odchylka / 6;
            if (double.IsNaN(odchylka))
                throw new Exception("Chyba KalibraceU(qU=" + U.ToString("0.###") + ") - chyba měření");
            // U = 5 and an average of 5.1 give Z1qKalib = -0.1.
            Z1qKalib = U - odchylka;

            if (Math.Abs(Z1qKalib) > Math.Abs(dU))
                throw new Exception("Chyba KalibraceU(qU=" + U.ToString("0.###") + "(rozdilU = " + Math.Abs(Z1qKalib).ToString("0.###") +
                                    ") > (dU=" + Math.Abs(dU).ToString("0.###") + "))");
            return Z1qKalib;
        }

        /// <summary>
        /// Nastavení ZDroje
        /// </summary>
        public override void ZNastav(double NapetiZ0, double NapetiZ1) { ZNastav(NapetiZ0, NapetiZ1, ADDR.A1); }
        /// <summary>
        /// Converts both requested voltages to corrected settings and writes them as two floats to
        /// registers 0x78..0x7B of the given slave (A1 in the overload above).
        /// </summary>
        public override void ZNastav(double NapetiZ0, double NapetiZ1, ADDR Adresa)
        {
            // Load Slave memory reg

            ushort[] Data = { 0, 0, 0, 0 };
            modbusDevice1.SlaveAddress = Adresa;

            // The correction is V + V·gain + offset, the offset only for V > 0, so 0 stays 0 and a
            // switched-off source gets no offset. Example: Z0Kalib 0.02, Z0qKalib 0.05 and V = 10
            // give 10 + 0.2 + 0.05 = 10.25.
            NapetiZ0 += (NapetiZ0 * Z0Kalib) + (NapetiZ0 > 0 ? Z0qKalib : 0);
            NapetiZ1 += (NapetiZ1 * Z1Kalib) + (NapetiZ1 > 0 ? Z1qKalib : 0);

            // The clamp comes after the correction: with maxVoltage 15 and the coefficients above,
            // a request of 14.8 corrects to about 15.15 and is written as 15. Negative values are
            // not limited.
            NapetiZ0 = NapetiZ0 > maxVoltage ? maxVoltage : NapetiZ0;
            NapetiZ1 = NapetiZ1 > maxVoltage ? maxVoltage : NapetiZ1;

            // Each voltage is split into two registers, in the order ZCti reads back with
            // Int2ToIEEEFloat.
            modbusDevice1.IEEEFloatToInt2(NapetiZ0, out Data[0], out Data[1]);
            modbusDevice1.IEEEFloatToInt2(NapetiZ1, out Data[2], out Data[3]);
            modbusDevice1.SlaveAddress = Adresa;
            Status = modbusDevice1.WriteHoldingReg(0x78, Data);
        }

        //--------------------------------------------------------------------------------------------------

        /// <summary>
        /// Čtení stavu ZDroj
        /// </summary>
        public override void ZCti(out double NapetiZ0, out double NapetiZ1)
        {
            // Reads back registers 0x78..0x7B of the tester only; the values are those ZNastav
            // wrote, after correction and clamping, not the voltages originally requested. Both
            // are NaN on failure.
            modbusDevice1.SlaveAddress = ADDR.A1;

            ushort[] myData;
            Status = modbusDevice1.ReadHoldingReg(0x78, 0x04, out myData);
            if (Status >= 0 && myData.Length >= 0x04)
            {
                NapetiZ0 = modbusDevice1.Int2ToIEEEFloat(myData[0], myData[1]);
                NapetiZ1 = modbusDevice1.Int2ToIEEEFloat(myData[2], myData[3]);
            }
            else
            {
                NapetiZ0 = double.NaN;
                NapetiZ1 = double.NaN;
            }
        }

        /// <summary>
        /// Nastavení měřičky
        /// </summary>
        public override void MNastav(MERVST Vstup, ushort Zesileni)
        {
            ushort[] Data = { 0, 0 };

            // Input selector and gain go to registers 0x6E and 0x6F of the tester; the selector is
            // written as the enum's numeric value.
            Data[0] = Convert.ToUInt16(Vstup);
            Data[1] = Zesileni;

            modbusDevice1.SlaveAddress = ADDR.A1;
            Status = modbusDevice1.WriteHoldingReg(0x6e, Data);
        }

        /// <summary>
        /// Čtení nastavení měřičky
        /// </summary>
        public override void MCtiNast(out MERVST Vstup, out ushort Zesileni)
        {
            modbusDevice1.SlaveAddress = ADDR.A1;

            ushort[] DataIn;
            Status = modbusDevice1.ReadHoldingReg(0x6e, 0x02, out DataIn);

            // On failure the outputs fall back to M_UM and gain 0, which look like valid settings;
            // check Status.
            if (Status >= 0 && DataIn.Length >= 0x02)
            {
                Vstup = (MERVST)DataIn[0];
                Zesileni = DataIn[1];
            }
            else
            {
                Vstup = MERVST.M_UM;
                Zesileni = 0;
            }
        }

        /// <summary>
        /// Čtení napětí měřičky
        /// </summary>
        public override void MCti(out double Avg, out double Min, out double Max)
        {
            MCti(out Avg, out Min, out Max, ADDR.A1);
        }
        /// <summary>
        /// Čtení napětí měřičky
        /// </summary>
        public override void MCti(out double Avg, out double Min, out double Max, ADDR Adresa)
        {
            // Reads six registers from 0x70: average, minimum and maximum as float pairs. Any
            // failure makes all three NaN, which the calibration methods turn into an exception.
            modbusDevice1.SlaveAddress = Adresa;

            ushort[] DataIn;
            Status = modbusDevice1.ReadHoldingReg(0x70, 0x06, out DataIn);

            if (Status >= 0 && DataIn.Length >= 0x06)
            {
                Avg = modbusDevice1.Int2ToIEEEFloat(DataIn[0], DataIn[1]);
                Min = modbusDevice1.Int2ToIEEEFloat(DataIn[2], DataIn[3]);
                Max = modbusDevice1.Int2ToIEEEFloat(DataIn[4], DataIn[5]);
            }
            else
            {
                Avg = double.NaN;
                Min = double.NaN;
                Max = double.NaN;
            }
        }
        /// <summary>
        /// Obecný modbus pro přímou komunikaci s slave
        /// </summary>
        /// <param name="DataIn">Byte - singel
        ///                      Word - UInt
        ///                      Long - 2x UInt
        ///                      Float - IEEEfloat</param>
        /// <param name="DataOut">Byte - singel
        ///                       Word - UInt
        ///                       Long - 2x UInt
        ///                       Float - IEEEfloat</param>
        public override void SProved(ushort[] DataIn, out ushort[] DataOut)
        {
            // Raw exchange: the request block goes to register 0x8C of the tester and a
            // 17-register reply is read from the same address. The read runs even when the write
            // failed.
            modbusDevice1.SlaveAddress = ADDR.A1;
            Status = modbusDevice1.WriteHoldingReg(0x8c, DataIn);
            // The read status is stored only when the write succeeded.
            int StatusCteni = modbusDevice1.ReadHoldingReg(0x8c, 17, out DataOut);
            if (Status >= 0) Status = StatusCteni;
        }

        public override void SProved(SFUNKCE funkce, int ZapsatBytu, int CistBytu, byte[] DataIn, out byte[] DataOut)
        {
            // Counts above 32 bytes and a DataIn shorter than ZapsatBytu are rejected before
            // anything is sent.
            if (ZapsatBytu > 32) throw new ArgumentException("ZapsatBytu musí být <= 32");
            if (CistBytu > 32) throw new ArgumentException("CistBytu musí být <= 32");
            if (DataIn.Length < ZapsatBytu) throw new ArgumentException("Málo dat v DataIn");

            ushort[] usIn;
            ushort[] usOut;

            // Request layout: register 0 the function code, register 1 the write count in the high
            // byte and read count in the low byte, then the data two bytes per register, high byte
            // first. Example: 5 bytes to write and 3 to read give 2 + 3 = 5 registers and register
            // 1 = 256·5 + 3 = 1283.
            int usDelka = 2 + (ZapsatBytu + 1) / 2;
            usIn = new ushort[usDelka];

            usIn[0] = (ushort)funkce;
            usIn[1] = (ushort)(256 * (ZapsatBytu) + CistBytu);

            int i = 2;
            while (i < usDelka)
            {
                try
                {
                    // With an odd count the last low byte may lie past the end of DataIn; the
                    // exception is swallowed and that register keeps only its high byte. For 5
                    // bytes in a 5-byte array, register 4 becomes DataIn[4]·256; a longer DataIn
                    // supplies its next byte instead.
                    usIn[i] = (ushort)(256 * (DataIn[2 * (i - 2)]));
                    usIn[i] += DataIn[2 * (i - 2) + 1];
                }
                catch
                {
                }
                i++;
            }

            SProved(usIn, out usOut);

            // An empty array signals a failed exchange or a reply too short for CistBytu bytes;
            // otherwise the reply is unpacked from register 0, high byte first, the reverse of the
            // request packing.
            if (Status < 0 || usOut == null || usOut.Length < (CistBytu + 1) / 2)
            {
                DataOut = new byte[0];
            }
            else
            {
                DataOut = new byte[CistBytu];
                for (int j = 0; j < CistBytu; j++)
                {
                    if (j % 2 == 0)
                        DataOut[j] = (byte)(usOut[j / 2] / 256);
                    else
                        DataOut[j] = (byte)(usOut[j / 2] % 256);
                }
            }
        }
        /// <summary>
        /// Builds and sends the same request as the byte overload of SProved, but the reply bytes
        /// start four bytes (two registers) into the reply, so byte j comes from register (j + 4) /
        /// 2.
        /// </summary>
        public override void SProvedNova(SFUNKCE funkce, int ZapsatBytu, int CistBytu, byte[] DataIn, out byte[] DataOut)
        {
            if (ZapsatBytu > 32) throw new ArgumentException("ZapsatBytu musí být <= 32");
            if (CistBytu > 32) throw new ArgumentException("CistBytu musí být <= 32");
            if (DataIn.Length < ZapsatBytu) throw new ArgumentException("Málo dat v DataIn");

            ushort[] usIn;
            ushort[] usOut;

            int usDelka = 2 + (ZapsatBytu + 1) / 2;
            usIn = new ushort[usDelka];

            usIn[0] = (ushort)funkce;
            usIn[1] = (ushort)(256 * (ZapsatBytu) + CistBytu);

            int i = 2;
            while (i < usDelka)
            {
                try
                {
                    usIn[i] = (ushort)(256 * (DataIn[2 * (i - 2)]));
                    usIn[i] += DataIn[2 * (i - 2) + 1];
                }
                catch
                {
                }
                i++;
            }

            SProved(usIn, out usOut);

            // The length check accounts for those four leading bytes: CistBytu = 3 needs (3 + 5) /
            // 2 = 4 registers, and bytes 0..2 come from the high and low bytes of register 2 and
            // the high byte of register 3.
            if (Status < 0 || usOut == null || usOut.Length < (CistBytu + 5) / 2)
            {
                DataOut = new byte[0];
            }
            else
            {
                DataOut = new byte[CistBytu];
                for (int j = 0; j < CistBytu; j++)
                {
                    if (j % 2 == 0)
                        DataOut[j] = (byte)(usOut[(j + 4) / 2] / 256);
                    else
                        DataOut[j] = (byte)(usOut[(j + 4) / 2] % 256);
                }
            }
        }
        //--------------------------------------------------------------------------------------------------
        /// <summary>
        /// Nastavení času testeru
        /// </summary>
        public override void TStart(bool Hrana = true)
        {
            // Hrana true writes 0 to register 0x66, false writes 1.
            ushort[] DataIn = { 0 };
            if (Hrana)
                DataIn[0] = 0;
            else
                DataIn[0] = 1;

            //Vynulování registru implusu
            modbusDevice1.SlaveAddress = ADDR.A1;
            // Order: coil 3 on, then register 0x66, then coil 4 on to start the timer; 0xFF00 is
            // the Modbus value for switching a coil on. Each step overwrites Status, so only the
            // last result survives, and later steps run even after an earlier one failed.
            Status = modbusDevice1.ForceSingleCoil(0x03, 0xFF00);
            //Vynulování stop času
            Status = modbusDevice1.WriteHoldingReg(0x66, DataIn);

            //Start času testeru
            Status = modbusDevice1.ForceSingleCoil(0x04, 0xff00);
        }

        /// <summary>
        /// Čtení času testu [s]
        /// </summary>
        /// <returns></returns>
        public override double TCti()
        {
            ushort[] DataIn;
            modbusDevice1.SlaveAddress = ADDR.A1;
            // Two registers at 0x68 form an unsigned 32-bit count that is divided by 1E7, so one
            // count is 0.1 µs: 25,000,000 counts give 2.5 s. NaN on failure.
            Status = modbusDevice1.ReadHoldingReg(0x68, 0x02, out DataIn);

            if (Status >= 0 && DataIn.Length >= 0x02)
            {
                uint Temp = modbusDevice1.Int2ToLong(DataIn[0], DataIn[1]);
                return Temp / 1E7;
            }
            else
            {
                return double.NaN;
            }
        }

        /// <summary>
        /// Cteni teploty na zdroji testu v C
        /// </summary>
        /// <returns></returns>
        public override double TeplCti() { return TeplCti(ADDR.A2); }

        /// <summary>
        /// Cteni teploty na pole v C
        /// </summary>
        /// <returns></returns>
        public override double TeplCti(ADDR Adresa)
        {
            // Reads one float from register 0x70, the same pair MCti returns as the average, but
            // from the given slave, the field unit at A2 by default.
            modbusDevice1.SlaveAddress = Adresa;

            double Teplota;
            ushort[] DataIn;
            Status = modbusDevice1.ReadHoldingReg(0x70, 0x02, out DataIn);

            if (Status >= 0 && DataIn.Length >= 0x02)
                Teplota = modbusDevice1.Int2ToIEEEFloat(DataIn[0], DataIn[1]);
            else
                Teplota = double.NaN;

            return Teplota;
        }

        /// <summary>
        /// Čtení modbus parametrů
        /// </summary>
        /// <param name="Idn">Ident testeru</param>
        /// <param name="VyrCislo">Výrobní číslo testeru</param>
        /// <param name="ZUmax">Nastavená maximální hodnota napětí pro zdroje Z0,Z1 [V]</param>
        /// <param name="ZKoef0">Kalibrační koeficient pro Z0</param>
        /// <param name="ZKoef1">Kalibrační koeficient pro Z1</param>
        /// <param name="ZBocnik">Kalibrační hodnoty boční obvody</param>
        /// <param name="MKoefUM">Kalibrační koeficient pro čtení napětí Z0 a Z1</param>
        /// <param name="MKoefU">Kalibrační koeficient pro čtení napětí měřičky pro normální napětí</param>
        /// <param name="MKoefI">Kalibrační koeficient pro čtení proudu</param>
        public override void CtiParametryTesteru(out string Idn, out uint VyrCislo,
            out double ZUmax, out double ZKoef0, out double ZKoef1, out double[] ZBocnik,
            out double MKoefUM, out double MKoefU, out double MKoefI)
        {
            // Reads 56 registers from address 0 of the tester. Layout: 2..3 production number,
            // 4..19 identification (32 characters, high byte first), 20..21 ZUmax, 22..25 the two
            // source coefficients, 26..35 five shunt values, 48..53 the three meter coefficients.
            modbusDevice1.SlaveAddress = ADDR.A1;

            ushort[] myData;
            Status = modbusDevice1.ReadHoldingReg(0x00, 0x38, out myData);

            // ZBocnik is allocated before the read so it is never null; it is filled with NaN when
            // the read fails.
            ZBocnik = new double[5];
            if (Status >= 0)
            {
                ZUmax = modbusDevice1.Int2ToIEEEFloat(myData[20], myData[21]);
                ZKoef0 = modbusDevice1.Int2ToIEEEFloat(myData[22], myData[23]);
                ZKoef1 = modbusDevice1.Int2ToIEEEFloat(myData[24], myData[25]);
                ZBocnik[0] = modbusDevice1.Int2ToIEEEFloat(myData[26], myData[27]);
                ZBocnik[1] = modbusDevice1.Int2ToIEEEFloat(myData[28], myData[29]);
                ZBocnik[2] = modbusDevice1.Int2ToIEEEFloat(myData[30], myData[31]);
                ZBocnik[3] = modbusDevice1.Int2ToIEEEFloat(myData[32], myData[33]);
                ZBocnik[4] = modbusDevice1.Int2ToIEEEFloat(myData[34], myData[35]);
                MKoefUM = modbusDevice1.Int2ToIEEEFloat(myData[48], myData[49]);
                MKoefU = modbusDevice1.Int2ToIEEEFloat(myData[50], myData[51]);
                MKoefI = modbusDevice1.Int2ToIEEEFloat(myData[52], myData[53]);

                VyrCislo = modbusDevice1.Int2ToLong(myData[2], myData[3]);

                string Result = "";

                for (int i = 0; i < 16; i++)
                {
                    Result = Result + Convert.ToChar((myData[4 + i] >> 8) & 0xFF).ToString() + Convert.ToChar((myData[4 + i]) & 0xFF).ToString();
                }
                Idn = Result;
            }
            else
            {
                // On failure every number is NaN, the production number 0 and Idn a fixed error
                // text; the callers in this class decide by Status.
                ZUmax = double.NaN;
                ZKoef0 = double.NaN;
                ZKoef1 = double.NaN;
                ZBocnik[0] = double.NaN;
                ZBocnik[1] = double.NaN;
                ZBocnik[2] = double.NaN;
                ZBocnik[3] = double.NaN;
                ZBocnik[4] = double.NaN;
                MKoefUM = double.NaN;
                MKoefU = double.NaN;
                MKoefI = double.NaN;
                VyrCislo = 0;
                Idn = "Chyba komunikace";
            }
        }

        /// <summary>
        /// Cteni parametrů pole
        /// </summary>
        /// <param name="Idn">string - Ident pole</param>
        /// <param name="VyrCislo">uint - Vyrobni cislo pole</param>
        public override void CtiParametryPole(out string Idn, out uint VyrCislo, out ADDR AdresaPole)
        {
            // Defaults to the field unit at A2.
            CtiParametryPole(out Idn, out VyrCislo, ADDR.A2, out AdresaPole);
        }
        /// <summary>
        /// Cteni parametrů pole
        /// </summary>
        /// <param name="Idn">string - Ident pole</param>
        /// <param name="VyrCislo">uint - Vyrobni cislo pole</param>
        public override void CtiParametryPole(out string Idn, out uint VyrCislo, ADDR Adresa, out ADDR AdresaPole)
        {
            // Reads 21 registers from address 0: production number at 2..3, identification at
            // 4..19 and, in register 20, the address the unit is set to, returned as AdresaPole.
            // On failure AdresaPole is A0.
            modbusDevice1.SlaveAddress = Adresa;

            ushort[] myData;
            Status = modbusDevice1.ReadHoldingReg(0x00, 0x15, out myData);
            if (Status >= 0 && myData.Length >= 0x15)
            {
                VyrCislo = modbusDevice1.Int2ToLong(myData[2], myData[3]);
                string Result = "";
                for (int i = 0; i < 16; i++)
                {
                    Result = Result + Convert.ToChar((myData[4 + i] & 0xFF00) >> 8).ToString() +
                        Convert.ToChar((myData[4 + i]) & 0xFF).ToString();
                }
                Idn = Result;
                AdresaPole = (ADDR)myData[20];
            }
            else
            {
                VyrCislo = 0;
                Idn = "Chyba komunikace";
                AdresaPole = ADDR.A0;
            }
        }

        //--------------------------------------------------------------------------------------------------

        public void ZapisParametryTesteru(string Idn, uint VyrCislo,
              double ZUmax, double ZKoef0, double ZKoef1, double[] ZBocnik,
              double MKoefUM, double MKoefU, double MKoefI)
        {
            // Load Slave memory reg
            ushort[] DataIn = new ushort[54];
            // The block is written from register 2, so DataIn[k] lands in register k + 2 and the
            // layout matches CtiParametryTesteru: production number in 2..3, identification in
            // 4..19, ZUmax in 20..21 and so on. Slots not assigned here are written as 0.
            modbusDevice1.LongToInt2(VyrCislo, out DataIn[0], out DataIn[1]);

            for (int i = 0; i < 16; i++)
            {
                // Idn needs at least 32 characters, each below 256; a shorter string throws
                // IndexOutOfRangeException and a wider character makes Convert.ToByte throw
                // OverflowException, both before anything is sent.
                DataIn[4 + i - 2] = (ushort)(Convert.ToByte(Idn[i * 2]) * 256 + Convert.ToByte(Idn[i * 2 + 1]));
            }

            modbusDevice1.IEEEFloatToInt2(ZUmax,out DataIn[18], out DataIn[19]);
            modbusDevice1.IEEEFloatToInt2(ZKoef0, out DataIn[20], out DataIn[21]);
            modbusDevice1.IEEEFloatToInt2(ZKoef1, out DataIn[22], out DataIn[23]);
            modbusDevice1.IEEEFloatToInt2(ZBocnik[0], out DataIn[24], out DataIn[25]);
            modbusDevice1.IEEEFloatToInt2(ZBocnik[1], out DataIn[26], out DataIn[27]);
            modbusDevice1.IEEEFloatToInt2(ZBocnik[2], out DataIn[28], out DataIn[29]);
            modbusDevice1.IEEEFloatToInt2(ZBocnik[3], out DataIn[30], out DataIn[31]);
            modbusDevice1.IEEEFloatToInt2(ZBocnik[4], out DataIn[32], out DataIn[33]);
            // MKoefUM at DataIn[46] lands in register 48, where CtiParametryTesteru reads it.
            modbusDevice1.IEEEFloatToInt2(MKoefUM, out DataIn[46], out DataIn[47]);
            modbusDevice1.IEEEFloatToInt2(MKoefU, out DataIn[48], out DataIn[49]);
            modbusDevice1.IEEEFloatToInt2(MKoefI, out DataIn[50], out DataIn[51]);

            modbusDevice1.SlaveAddress = ADDR.A1;
            Status = modbusDevice1.WriteHoldingReg(0x02, DataIn);
            if (Status < 0) return;

            // Coil 1 is switched on only after the register write succeeded; Status then holds the
            // coil's result.
            Status = modbusDevice1.ForceSingleCoil(0x01, 0xFF00);
        }
        public void ZapisParametryPole(string Idn, uint VyrCislo, ADDR NovaAdresaPole)
        {
            // Defaults to the field unit currently at A2.
            ZapisParametryPole(Idn, VyrCislo, ADDR.A2, NovaAdresaPole);
        }
        public void ZapisParametryPole(string Idn, uint VyrCislo, ADDR Adresa, ADDR NovaAdresaPole)
        {
            int i;

            // Load Slave memory reg
            ushort[] DataIn = new ushort[19];
            modbusDevice1.LongToInt2(VyrCislo, out DataIn[0], out DataIn[1]);
            // DataIn[18] lands in register 20, the address field CtiParametryPole reads. The block
            // is sent to the unit's current address Adresa.
            DataIn[18] = (byte)NovaAdresaPole;

            // Same 32-character rule for Idn as in ZapisParametryTesteru.
            for (i = 0; i < 16; i++)
                DataIn[4 + i - 2] = (ushort)(Convert.ToByte(Idn[i * 2]) * 256 + Convert.ToByte(Idn[i * 2 + 1]));

            modbusDevice1.SlaveAddress = Adresa;
            Status = modbusDevice1.WriteHoldingReg(0x02, DataIn);
            if (Status < 0) return;

            // As for the tester, coil 1 follows only a successful write.
            Status = modbusDevice1.ForceSingleCoil(0x01, 0xFF00);
        }

        /// <summary>
        /// Identifikace firmware
        /// </summary>
        /// <param name="LoaderAktivni">True pokud je aktivni loader</param>
        /// <param name="VerzeFirmware">Verze ve tvaru "x.y"</param>     
        public override void IdentifikaceFirmware(out bool LoaderAktivni, out string VerzeFirmware)
        {
            byte[] DataIn;
            modbusDevice1.SlaveAddress = ADDR.A1;
            // Only the reply length is checked, not Status: fewer than four bytes gives no loader
            // and an empty version. Byte 1 equal to 1 means the loader is active; bytes 2 and 3
            // form the version, the second padded to two digits, so 2 and 5 give "2.05".
            Status = modbusDevice1.Identify(out DataIn);

            if (DataIn.Length<4)
            {
                //Chyba firmare
                LoaderAktivni = false;
                VerzeFirmware = "";
            }else
            {
                if (DataIn[1] == 1)
                    LoaderAktivni = true;
                else
                    LoaderAktivni = false;

                VerzeFirmware = DataIn[2].ToString() + "." + DataIn[3].ToString("00");
            }
        }
        /// <summary>
        /// Identifikace firmware
        /// </summary>
        /// <param name="LoaderAktivni">True pokud je aktivni loader</param>
        /// <param name="VerzeFirmware">Verze ve tvaru "x.yz"</param>
        public override void IdentifikaceFirmware(out bool LoaderAktivni, out double VerzeFirmware)
        {
            string str;
            // The en-US format makes the dot the decimal separator regardless of the current
            // culture, so "2.05" parses as 2.05; an empty or unparsable string gives 0.
            NumberFormatInfo provider = new CultureInfo("en-US", false).NumberFormat;

            IdentifikaceFirmware(out LoaderAktivni, out str);

            try
            {
                VerzeFirmware = Convert.ToDouble(str, provider);
            }
            catch
            {
                VerzeFirmware = 0;
            }
        }

        /// <summary>
        /// Příkaz pro spuštění loaderu
        /// </summary>
        public void StartLoaderu()
        {
            modbusDevice1.SlaveAddress = ADDR.A1;
            // Status holds StartLoader's result on the tester.
            Status = modbusDevice1.StartLoader();
        }

        public void ZapisBloku(UInt32 Adr, Byte Pocet, Byte[] Data)
        {
            modbusDevice1.SlaveAddress = ADDR.A1;
            // A failed block write is repeated once with the same data; Status holds the second
            // attempt's result.
            Status = modbusDevice1.WriteBlock(Adr, Pocet, Data);
            if (Status < 0)
                Status = modbusDevice1.WriteBlock(Adr, Pocet, Data);
        }
        /// <summary>
        /// Get MUX0 from string
        /// </summary>
        /// <param name="MUX_string"></param>
        /// <returns></returns>
        public static MUX0 GetMUX0Enum(string MUX_string)
        {
            // Expects "MUX0.Name": the part before the first dot must be MUX0 and the part after
            // it must equal an enum member name exactly. "C0_485A" is also accepted as
            // MUX0.C0_RXp. Exactly "MUX0" with no dot throws IndexOutOfRangeException at slova[1];
            // text after a second dot is ignored.
            string[] slova = MUX_string.Split('.');
            if (slova[0] != "MUX0") throw new Exception("MUX je na zlé pozici. Očekávám MUX0 ne " + slova[0]);
            foreach (MUX0 m in Enum.GetValues(typeof(MUX0)))
            {
                if (m.ToString() == slova[1])
                    return m;
            }
            if (("C0_485A") == slova[1])
                return MUX0.C0_RXp;
            else
                throw new Exception("Neznámy MUX0." + slova[1]);
        }

        /// <summary>
        /// Get MUX1 from string
        /// </summary>
        /// <param name="MUX_string"></param>
        /// <returns></returns>
        public static MUX1 GetMUX1Enum(string MUX_string)
        {
            // Same rules as GetMUX0Enum for MUX1, with "C0_485B" accepted as MUX1.C0_RXm.
            string[] slova = MUX_string.Split('.');
            if (slova[0] != "MUX1") throw new Exception("MUX je na zlé pozici. Očekávám MUX1 ne " + slova[0]);
            foreach (MUX1 m in Enum.GetValues(typeof(MUX1)))
            {
                if (m.ToString() == slova[1])
                    return m;
            }
            if (("C0_485B") == slova[1])
                return MUX1.C0_RXm;
            else
                throw new Exception("Neznámy MUX1." + slova[1]);
        }

        /// <summary>
        /// Get MUX2 from string
        /// </summary>
        /// <param name="MUX_string"></param>
        /// <returns></returns>
        public static MUX2 GetMUX2Enum(string MUX_string)
        {
            // Same rules as GetMUX0Enum for MUX2, with no extra accepted name.
            string[] slova = MUX_string.Split('.');
            if (slova[0] != "MUX2") throw new Exception("MUX je na zlé pozici. Očekávám MUX2 ne " + slova[0]);
            foreach (MUX2 m in Enum.GetValues(typeof(MUX2)))
            {
                if (m.ToString() == slova[1])
                    return m;
            }
            throw new Exception("Neznámy MUX2." + slova[1]);
        }

        /// <summary>
        /// Get MUX3 from string
        /// </summary>
        /// <param name="MUX_string"></param>
        /// <returns></returns>
        public static MUX3 GetMUX3Enum(string MUX_string)
        {
            // Same rules as GetMUX0Enum for MUX3, with no extra accepted name.
            string[] slova = MUX_string.Split('.');
            if (slova[0] != "MUX3") throw new Exception("MUX je na zlé pozici. Očekávám MUX3 ne " + slova[0]);
            foreach (MUX3 m in Enum.GetValues(typeof(MUX3)))
            {
                if (m.ToString() == slova[1])
                    return m;
            }
            throw new Exception("Neznámy MUX3." + slova[1]);
        }

        /// <summary>
        /// Get MUX4 from string
        /// </summary>
        /// <param name="MUX_string"></param>
        /// <returns></returns>
        public static MUX4 GetMUX4Enum(string MUX_string)
        {
            // Same rules as GetMUX0Enum for MUX4, with "C1_485A" accepted as MUX4.C1_RXp.
            string[] slova = MUX_string.Split('.');
            if (slova[0] != "MUX4") throw new Exception("MUX je na zlé pozici. Očekávám MUX4 ne " + slova[0]);
            foreach (MUX4 m in Enum.GetValues(typeof(MUX4)))
            {
                if (m.ToString() == slova[1])
                    return m;
            }
            if (("C1_485A") == slova[1])
                return MUX4.C1_RXp;
            else
            throw new Exception("Neznámy MUX4." + slova[1]);

        }

        /// <summary>
        /// Get MUX5 from string
        /// </summary>
        /// <param name="MUX_string"></param>
        /// <returns></returns>
        public static MUX5 GetMUX5Enum(string MUX_string)
        {
            // Same rules as GetMUX0Enum for MUX5, with "C1_485B" accepted as MUX5.C1_RXm.
            string[] slova = MUX_string.Split('.');
            if (slova[0] != "MUX5") throw new Exception("MUX je na zlé pozici. Očekávám MUX5 ne " + slova[0]);
            foreach (MUX5 m in Enum.GetValues(typeof(MUX5)))
            {
                if (m.ToString() == slova[1])
                    return m;
            }
            if (("C1_485B") == slova[1])
                return MUX5.C1_RXm;
            else
                throw new Exception("Neznámy MUX5." + slova[1]);
        }

        /// <summary>
        /// Get MUX6 from string
        /// </summary>
        /// <param name="MUX_string"></param>
        /// <returns></returns>
        public static MUX6 GetMUX6Enum(string MUX_string)
        {
            // Same rules as GetMUX0Enum for MUX6, with no extra accepted name.
            string[] slova = MUX_string.Split('.');
            if (slova[0] != "MUX6") throw new Exception("MUX je na zlé pozici. Očekávám MUX6 ne " + slova[0]);
            foreach (MUX6 m in Enum.GetValues(typeof(MUX6)))
            {
                if (m.ToString() == slova[1])
                    return m;
            }
            throw new Exception("Neznámy MUX6." + slova[1]);
        }

        /// <summary>
        /// Get MUX7 from string
        /// </summary>
        /// <param name="MUX_string"></param>
        /// <returns></returns>
        public static MUX7 GetMUX7Enum(string MUX_string)
        {
            // Same rules as GetMUX0Enum for MUX7, with no extra accepted name.
            string[] slova = MUX_string.Split('.');
            if (slova[0] != "MUX7") throw new Exception("MUX je na zlé pozici. Očekávám MUX7 ne " + slova[0]);
            foreach (MUX7 m in Enum.GetValues(typeof(MUX7)))
            {
                if (m.ToString() == slova[1])
                    return m;
            }
            throw new Exception("Neznámy MUX7." + slova[1]);
        }

        /// <summary>
        /// Get MERVST from string
        /// </summary>
        /// <param name="MERVST_string"></param>
        /// <returns></returns>
        public static MERVST GetMERVST(string MERVST_string)
        {
            // Unlike the MUX parsers, the prefix is not checked: any text before the first dot is
            // accepted, so "X.M_UM" gives M_UM. A string without a dot throws
            // IndexOutOfRangeException.
            string[] slova = MERVST_string.Split('.');
            foreach (MERVST m in Enum.GetValues(typeof(MERVST)))
            {
                if (m.ToString() == slova[1])
                    return m;
            }
            throw new Exception("Neznámy MERVST." + slova[1]);
        }

        /// <summary>
        /// Get SFUNKCE from string
        /// </summary>
        /// <param name="SFUNKCE_string"></param>
        /// <returns></returns>
        public static SFUNKCE GetSFUNKCE(string SFUNKCE_string)
        {
            // Like GetMERVST, the prefix is not checked and only the part after the first dot is
            // matched against the member names.
            string[] slova = SFUNKCE_string.Split('.');
            foreach (SFUNKCE m in Enum.GetValues(typeof(SFUNKCE)))
            {
                if (m.ToString() == slova[1])
                    return m;
            }
            throw new Exception("Neznámy SFUNKCE." + slova[1]);
        }

        /// <summary>
        /// Get ADDR from string
        /// </summary>
        /// <param name="ADDR_string"></param>
        /// <returns></returns>
        public static ADDR GetADDR(string ADDR_string)
        {
            // Prefix not checked; the part after the first dot must equal an ADDR member name
            // exactly.
            string[] slova = ADDR_string.Split('.');
            foreach (ADDR m in Enum.GetValues(typeof(ADDR)))
            {
                if (m.ToString() == slova[1])
                    return m;
            }
            throw new Exception("Neznámy ADDR." + slova[1]);
        }

        /// <summary>
        /// Get BINPIN from string
        /// </summary>
        /// <param name="BINPIN_string"></param>
        /// <returns></returns>
        public static BINPIN GetBINPIN(string BINPIN_string)
        {
            // Prefix not checked; the part after the first dot must equal a BINPIN member name
            // exactly, so "BINPIN.ALL" gives the value BINNastav treats as all pins.
            string[] slova = BINPIN_string.Split('.');
            foreach (BINPIN m in Enum.GetValues(typeof(BINPIN)))
            {
                if (m.ToString() == slova[1])
                    return m;
            }
            throw new Exception("Neznámy BINPIN." + slova[1]);
        }
    }
}
