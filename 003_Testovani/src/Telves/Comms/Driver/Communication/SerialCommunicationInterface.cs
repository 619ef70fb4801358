using System.IO.Ports;
using Telves.Comms.Core.Communication;
using Telves.Comms.Driver.Channels;

namespace Telves.Comms.Driver.Communication
{
    /// <summary>
    /// Sériový port (System.IO.Ports) jako rozhraní kanálu; řádky končí "\r\n".
    /// </summary>
    public class SerialCommunicationInterface : ICommunicationInterface
    {
        readonly SerialPort port;

        public SerialCommunicationInterface(SerialChannelParams parametry)
        {
            // Framing is fixed at 8 data bits, no parity and one stop bit. Only the port name,
            // baud rate and timeouts come from the parameters.
            port = new SerialPort(parametry.PortName, parametry.BaudRate, Parity.None, 8, StopBits.One)
            {
                ReadTimeout = parametry.ReadTimeout,
                WriteTimeout = parametry.WriteTimeout,
                NewLine = "\r\n",
            };
        }

        public bool IsOpen { get { return port.IsOpen; } }
        public int ReadTimeout { get { return port.ReadTimeout; } }
        public void Open() { port.Open(); }
        public void Close() { port.Close(); }
        public void Write(byte[] data) { port.Write(data, 0, data.Length); }
        public int BytesToRead { get { return port.BytesToRead; } }
        /// <summary>
        /// Read returns 0 at once when nothing is buffered. Otherwise it asks for no more than is
        /// already waiting and no more than fits in buf.
        /// </summary>
        public int Read(byte[] buf) { return port.BytesToRead == 0 ? 0 : port.Read(buf, 0, System.Math.Min(buf.Length, port.BytesToRead)); }
        public void DiscardInBuffer() { port.DiscardInBuffer(); }
        public void WriteLine(string text) { port.WriteLine(text); }
        public string ReadLine() { return port.ReadLine(); }

        public override string ToString()
        {
            return port.PortName + " " + port.BaudRate.ToString();
        }
    }
}
