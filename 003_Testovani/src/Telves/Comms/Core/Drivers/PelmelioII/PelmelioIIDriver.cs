/*
 * Talks to a Pelmelio II device over a communication channel. PelmelioIIRequestFactory builds each
 * request from the device settings. DeviceCommandExecutor repeats a request as the handler asks.
 * CommunicationCommandExecutor sends one frame through PelmelioIIProtocol and reads the answer.
 * Driver methods return results and exceptions in structReadData. State is shared through the
 * executor's Prerusit flag and the driver's response cache, and Restart must run between steps to
 * clear both. ModemAnswer writes plain text on the same interface and bypasses the protocol.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Telves.Comms.Core.Communication;
using Telves.Comms.Core.DataFabric;
using static Telves.Comms.Core.DataFabric.PARAM;
using Telves.Comms.Core.Devices;
using Telves.Comms.Core.Enums;
using Telves.Comms.Core.Logs;
using Telves.Comms.Core.Protocols;
using Telves.Comms.Core.Drivers.PelmelioII.ReadData;

namespace Telves.Comms.Core.Drivers.PelmelioII
{
    /// <summary>
    /// Ovladač přístroje Pelmelio II na komunikačním kanálu. Příkaz jde ve skupině PrikazyDoFabriky
    /// jako data [COMMAND, SUB_COMMAND, vstupní data]; konstanty a parametry se čtou skupinami CONST a PARAM.
    /// Výsledek i chyba jsou v structReadData.
    /// </summary>
    public class PelmelioIIDriver : IDeviceDriver
    {
        /// <summary>
        /// Holds the device. Device and DeviceCommandExecutor read all device settings through this
        /// field, so replacing it changes the device for every later request.
        /// </summary>
        public PelmelioIIRequestFactory requestFactory;
        public DeviceCommandExecutor deviceCommandExecutor;
        readonly ICommunicationChannel channel;
        readonly PARAM.UserRequest userRequest;
        /// <summary>
        /// Keys are "G" plus the group for group reads, and "command.subCommand" for commands
        /// without input data. Every successful read of that kind is stored here even when
        /// smartRead is off, but entries are only read back when smartRead is on.
        /// </summary>
        readonly Dictionary<string, byte[]> ulozeneOdpovedi = new Dictionary<string, byte[]>();

        public PelmelioIIDriver(PelmelioIIDevice device, ICommunicationChannel channel, ILogger log, PARAM.UserRequest userRequest)
        {
            this.channel = channel;
            this.userRequest = userRequest;
            requestFactory = new PelmelioIIRequestFactory(device);
            // The executor gets this driver so it can call Zprava and Connect. Its frames go
            // straight to channel.CommunicationInterface.
            deviceCommandExecutor = new DeviceCommandExecutor(this, new CommunicationCommandExecutor(channel.CommunicationInterface, log));
        }

        PelmelioIIDevice Device { get { return requestFactory.pelmelioIIDevice; } }

        public void Connect()
        {
            channel.Connect();
        }

        /// <summary> Nový krok: zruší přerušení a zapomene uložené odpovědi. </summary>
        public void Restart()
        {
            // Without this reset, every request after Break_Operation keeps throwing
            // OperationCanceledException.
            deviceCommandExecutor.Prerusit = false;
            ulozeneOdpovedi.Clear();
        }

        public void Break_Operation(object sender)
        {
            // Only sets the flag. A frame already being read still finishes or times out, and the
            // stop happens at the next attempt of Execute or ModemAnswer.
            deviceCommandExecutor.Prerusit = true;
        }

        internal EventReturn Zprava(MyProgressChangedEventArgs args)
        {
            // Uses the handler passed to the constructor, or else the registered one. The returned
            // EventReturn decides whether a failed read is repeated.
            return userRequest == null ? PARAM.ZaregistrovanyUserRequest(this, args) : userRequest(this, args);
        }

        public structReadData VanillaExecute(COMMAND command, SUB_COMMAND subCommand = 0, object data = null)
        {
            structReadData rd = new structReadData();
            try
            {
                // READ_CONSTANTPARAM ignores subCommand and data and reads the CONST group.
                // DIAGNOSTIC_SHORT READ decodes the device time from the answer bytes. Every other
                // command returns the raw answer data.
                if (command == COMMAND.READ_CONSTANTPARAM)
                    rd.constParam = new SYSTEMDATAKONST(Cti(PacketGroup.CONST));
                else if (command == COMMAND.DIAGNOSTIC_SHORT && subCommand == SUB_COMMAND.READ)
                    rd.dataObject = new PelmelioIIReadTimestamp6CResponse(Proved(command, subCommand, data));
                else
                    rd.dataObject = Proved(command, subCommand, data);
            }
            catch (Exception ex)
            {
                // NACK, timeout, cancellation and serialization errors all end up here. They are
                // returned, not thrown, so callers must check rd.error.
                rd.error = ex;
            }
            return rd;
        }

        /// <summary> Operace z více žádostí; MODBUS_READ_ALL načte konstanty a parametry do souborDT přístroje. </summary>
        public structReadData ExecuteOperation(COMMAND command, SUB_COMMAND subCommand = 0, object[] inputObjects = null)
        {
            // All other operations go through VanillaExecute. A one-element array is passed as
            // that element, so a single null element counts as no data and may be cached.
            if (command != COMMAND.MODBUS || subCommand != SUB_COMMAND.MODBUS_READ_ALL)
                return VanillaExecute(command, subCommand, inputObjects == null ? null : inputObjects.Length == 1 ? inputObjects[0] : inputObjects);

            structReadData rd = new structReadData();
            try
            {
                // An existing souborDT is filled in place. A new ContentDT is only returned in
                // rd.souborDT and is not stored in the device.
                ContentDT dt = Device.souborDT ?? new ContentDT();
                PacketGroup[] skupiny = { PacketGroup.CONST, PacketGroup.PARAM };
                for (int i = 0; i < skupiny.Length; i++)
                {
                    // Sent before each group, so step 0 reports 0% (CONST) and step 1 reports 50%
                    // (PARAM). No 100% message follows, and the handler's answer is ignored.
                    Zprava(new MyProgressChangedEventArgs
                    {
                        TypeMessage = TYPEMESSAGE.Progress,
                        DataObject = new ProgressInfo { TotalSteps = (uint)skupiny.Length, ActualStep = (uint)i, Percent = 100 * i / skupiny.Length, Action = skupiny[i].ToString() }
                    });
                    dt.zapisBlok(skupiny[i], Cti(skupiny[i]));
                }
                // Parsing runs only after both blocks are written. A failure in either read skips
                // it and leaves rd.souborDT unset.
                dt.Parse(DT_Type.PARAMETER);
                rd.souborDT = dt;
                rd.constParam = dt.constParam;
            }
            catch (Exception ex)
            {
                rd.error = ex;
            }
            return rd;
        }

        byte[] Cti(PacketGroup skupina)
        {
            return Uloz("G" + skupina, () => deviceCommandExecutor.Execute(requestFactory.Create(skupina, null)), true);
        }

        byte[] Proved(COMMAND command, SUB_COMMAND subCommand, object data)
        {
            // With input data the request is always sent and never stored.
            return Uloz(command + "." + subCommand, () => deviceCommandExecutor.Execute(requestFactory.Create(command, subCommand, data)), data == null);
        }

        /// <summary> Při smartRead vrací už přečtenou odpověď žádosti bez vstupních dat. </summary>
        byte[] Uloz(string klic, Func<byte[]> cteni, bool lzeUlozit)
        {
            byte[] odp;
            // A cached answer skips the device entirely, including AutoConnect and the Prerusit
            // check.
            if (Device.smartRead && lzeUlozit && ulozeneOdpovedi.TryGetValue(klic, out odp)) return odp;
            odp = cteni();
            // Stored only after the read returns, so a failed read leaves the cache unchanged.
            if (lzeUlozit) ulozeneOdpovedi[klic] = odp;
            return odp;
        }

        /// <summary> Cívka Modbus (funkce 0x05, zapnout) čidla zz s adresou code (MODBUS_CODE), tunelem přes přístroj. </summary>
        public void ForceSingleCoil(ZARIZENIDATA zz, MODBUS_CODE code)
        {
            ushort civka = (ushort)code;
            // Coil address goes high byte first and FF 00 means ON. For example, DIGITAL_CELL_END
            // (6) gives zz.Adresa 05 00 06 FF 00.
            Modbus(new byte[] { zz.Adresa, 0x05, (byte)(civka >> 8), (byte)civka, 0xFF, 0x00 });
        }

        /// <summary>
        /// Nová adresa čidla zz s výrobním číslem vyrobniCislo: zápis registrů (funkce 0x10) od 0,
        /// výrobní číslo (2 registry, vyšší první) a adresa.
        /// </summary>
        public void NewAddressTransmitter(ZARIZENIDATA zz, uint vyrobniCislo, byte adresa)
        {
            // Starts at register 0 with 3 registers and 6 bytes. The serial number goes high byte
            // first, and the third register is 0 followed by the address. For example, 0x01020304
            // with address 7 ends in 01 02 03 04 00 07.
            Modbus(new byte[] { zz.Adresa, 0x10, 0, 0, 0, 3, 6,
                (byte)(vyrobniCislo >> 24), (byte)(vyrobniCislo >> 16), (byte)(vyrobniCislo >> 8), (byte)vyrobniCislo, 0, adresa });
        }

        void Modbus(byte[] pdu)
        {
            structReadData rd = VanillaExecute(COMMAND.MODBUS, SUB_COMMAND.WRITE, pdu);
            // Unlike VanillaExecute, the error is rethrown to the caller.
            if (rd.error != null) throw rd.error;
        }

        /// <summary>
        /// AT příkaz modemu tunelem přístroje: pošle command + CR LF a čte text timeout ms, nejvýše
        /// retry pokusů; true, jakmile přijatý text (ze všech pokusů) obsahuje answer.
        /// </summary>
        public bool ModemAnswer(string command, string answer, ref string odpoved, byte retry, int timeout)
        {
            // Goes straight to the interface, with no protocol frame, no AutoConnect and no retry
            // handler.
            ICommunicationInterface port = deviceCommandExecutor.communicationCommandExecutor.CommunicationInterface;
            odpoved = "";
            byte[] buf = new byte[1024];
            // Prerusit is checked only between attempts. A retry of 0 returns false with odpoved
            // empty.
            for (int i = 0; i < retry && !deviceCommandExecutor.Prerusit; i++)
            {
                // The input buffer is discarded before each attempt, but odpoved keeps text from
                // earlier attempts, so a match may span them.
                port.DiscardInBuffer();
                port.Write(Encoding.ASCII.GetBytes(command + "\r\n"));
                Stopwatch sw = Stopwatch.StartNew();
                while (sw.ElapsedMilliseconds < timeout)
                {
                    int n = port.Read(buf);
                    if (n == 0) { Thread.Sleep(5); continue; }
                    // ASCII decoding turns bytes above 0x7F into '?'.
                    odpoved += Encoding.ASCII.GetString(buf, 0, n);
                    if (odpoved.Contains(answer)) return true;
                }
            }
            return false;
        }
    }

    /// <summary> Sestavuje žádosti ovladače pro přístroj. </summary>
    public class PelmelioIIRequestFactory
    {
        public PelmelioIIDevice pelmelioIIDevice;

        public PelmelioIIRequestFactory(PelmelioIIDevice device)
        {
            pelmelioIIDevice = device;
        }

        public PelmelioIIRequestBase Create(PacketGroup skupina, byte[] data)
        {
            return new PelmelioIIRequestBase(data, skupina)
            {
                DestinationAddress = new byte[] { (byte)pelmelioIIDevice.Address, (byte)(pelmelioIIDevice.Address >> 8) },
                DestinationPort = pelmelioIIDevice.Port,
            };
        }

        public PelmelioIIRequestBase Create(COMMAND command, SUB_COMMAND subCommand, object data)
        {
            // Command and subcommand are each cut to one byte, followed by the serialized data.
            List<byte> b = new List<byte> { (byte)command, (byte)subCommand };
            Serializuj(data, b);
            return Create(PacketGroup.PrikazyDoFabriky, b.ToArray());
        }

        /// <summary> Vstupní data žádosti: byty, čísla (nižší byte první), pole po prvcích, objekty s Serialize(). </summary>
        static void Serializuj(object data, List<byte> b)
        {
            // Null adds nothing, so a command without data is just the two bytes.
            if (data == null) return;
            if (data is byte[]) { b.AddRange((byte[])data); return; }
            // An enum becomes its underlying integer and falls into the size branch below. For
            // example, a MODBUS_CODE gives 2 bytes.
            if (data is Enum) data = Convert.ChangeType(data, Enum.GetUnderlyingType(data.GetType()));
            if (data is byte) { b.Add((byte)data); return; }
            // BitConverter follows machine byte order, so on little-endian (ushort)0x1234 gives 34
            // 12. Convert throws OverflowException for negative signed values.
            if (data is ushort || data is short) { b.AddRange(BitConverter.GetBytes(Convert.ToUInt16(data))); return; }
            if (data is uint || data is int) { b.AddRange(BitConverter.GetBytes(Convert.ToUInt32(data))); return; }
            if (data is ulong || data is long) { b.AddRange(BitConverter.GetBytes(Convert.ToUInt64(data))); return; }
            // No length or terminator is added.
            if (data is string) { b.AddRange(Encoding.ASCII.GetBytes((string)data)); return; }
            // Must come after the string branch because string is IEnumerable. Nested collections
            // are flattened recursively.
            if (data is IEnumerable)
            {
                foreach (object o in (IEnumerable)data) Serializuj(o, b);
                return;
            }
            // Looks for a public parameterless Serialize whose return type is assignable to
            // IEnumerable<byte>, such as byte[].
            var serialize = data.GetType().GetMethod("Serialize", Type.EmptyTypes);
            if (serialize != null && typeof(IEnumerable<byte>).IsAssignableFrom(serialize.ReturnType))
            {
                b.AddRange((IEnumerable<byte>)serialize.Invoke(data, null));
                return;
            }
            throw new NotSupportedException("Data " + data.GetType().Name + " nelze odeslat přístroji");
        }
    }

    /// <summary>
    /// Provede žádost; chybu čtení hlásí obsluze a opakuje, dokud obsluha chce a nepřekročí se
    /// MaxReadingErrorsCountInLine. NACK se neopakuje.
    /// </summary>
    public class DeviceCommandExecutor
    {
        public CommunicationCommandExecutor communicationCommandExecutor;
        /// <summary>
        /// Volatile, so a Break_Operation from another thread is seen at the next check.
        /// </summary>
        public volatile bool Prerusit = false;
        readonly PelmelioIIDriver driver;

        public DeviceCommandExecutor(PelmelioIIDriver driver, CommunicationCommandExecutor communicationCommandExecutor)
        {
            this.driver = driver;
            this.communicationCommandExecutor = communicationCommandExecutor;
        }

        public byte[] Execute(PelmelioIIRequestBase request)
        {
            PelmelioIIDevice device = driver.requestFactory.pelmelioIIDevice;
            // Connects only when the interface is closed. A failed connect propagates without any
            // retry.
            if (device.AutoConnect && !communicationCommandExecutor.CommunicationInterface.IsOpen) driver.Connect();
            for (int chyby = 0; ; chyby++)
            {
                // Checked before every attempt, including the first.
                if (Prerusit) throw new OperationCanceledException("Operace přerušena");
                try
                {
                    return communicationCommandExecutor.Execute(request, device.Kryptuj);
                }
                catch (NackException ex)
                {
                    driver.Zprava(new MyProgressChangedEventArgs { TypeMessage = TYPEMESSAGE.ErrorMessage, TypeCommError = CommErrorEvent.Nack, StringCommError = ex.Message });
                    // A NACK is reported and rethrown at once. The handler's answer is ignored.
                    throw;
                }
                catch (Exception ex)
                {
                    // Every other exception, including bad checksums or a wrong group, is reported
                    // as Timeout. For example, with MaxReadingErrorsCountInLine 2 there are at
                    // most 3 attempts, while 0 allows one. The handler is asked even when no retry
                    // is possible.
                    EventReturn odpoved = driver.Zprava(new MyProgressChangedEventArgs { TypeMessage = TYPEMESSAGE.ErrorMessage, TypeCommError = CommErrorEvent.Timeout, StringCommError = ex.Message });
                    if (chyby >= device.MaxReadingErrorsCountInLine || odpoved != EventReturn.Retry) throw;
                }
            }
        }
    }

    /// <summary> Jedna žádost a odpověď Pelmelio II po komunikačním rozhraní. </summary>
    public class CommunicationCommandExecutor
    {
        public ICommunicationInterface CommunicationInterface;
        readonly ILogger log;

        public CommunicationCommandExecutor(ICommunicationInterface communicationInterface, ILogger log)
        {
            CommunicationInterface = communicationInterface;
            this.log = log;
        }

        /// <summary> Odešle rámec a čeká ReadTimeout ms na rámec odpovědi (byty před 0x02 zahodí). </summary>
        public byte[] Execute(PelmelioIIRequestBase request, bool kryptovat)
        {
            // A new protocol object is created for each request.
            PelmelioIIProtocol protokol = new PelmelioIIProtocol();
            byte[] ramec = protokol.PackToProtocolPacket(request, kryptovat);
            // Discarding the input first keeps leftover bytes from earlier exchanges out of this
            // answer.
            CommunicationInterface.DiscardInBuffer();
            if (log != null) log.WriteLog(ramec, "TX");
            CommunicationInterface.Write(ramec);

            List<byte> odp = new List<byte>();
            byte[] buf = new byte[512];
            Stopwatch sw = Stopwatch.StartNew();
            while (odp.Count == 0 || odp[odp.Count - 1] != 0x0D)
            {
                int n = CommunicationInterface.Read(buf);
                if (n == 0)
                {
                    // The time is counted from the write and checked only when a read returns
                    // nothing, so incoming bytes without 0x0D keep the loop running.
                    if (sw.ElapsedMilliseconds >= CommunicationInterface.ReadTimeout)
                        throw new TimeoutException("Přístroj neodpovídá (" + request.Group + ")");
                    Thread.Sleep(2);
                    continue;
                }
                for (int i = 0; i < n && (odp.Count == 0 || odp[odp.Count - 1] != 0x0D); i++)
                    if (odp.Count > 0 || buf[i] == 0x02) odp.Add(buf[i]);
            }
            if (log != null) log.WriteLog(odp.ToArray(), "RX");
            // Unpacking checks the checksums and the group and turns a NACK into NackException.
            return protokol.UnpackFromProtocolPacket(odp.ToArray(), request.Group, kryptovat);
        }
    }
}
