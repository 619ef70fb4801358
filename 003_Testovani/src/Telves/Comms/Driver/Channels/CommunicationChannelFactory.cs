using Telves.Comms.Core.Communication;
using Telves.Comms.Core.Logs;
using Telves.Comms.Driver.Communication;

namespace Telves.Comms.Driver.Channels
{
    public class CommunicationChannelFactory
    {
        /// <summary>
        /// Each call builds a new port object on the given parameters; the port stays closed until
        /// Connect.
        /// </summary>
        public ICommunicationChannel Create(SerialChannelParams parametry, ILogger log)
        {
            return new SerialChannel(new SerialCommunicationInterface(parametry), log);
        }
    }

    /// <summary>
    /// Kanál nad sériovým portem: Connect port otevře, Disconnect zavře.
    /// </summary>
    public class SerialChannel : ICommunicationChannel
    {
        readonly SerialCommunicationInterface port;
        readonly ILogger log;

        public SerialChannel(SerialCommunicationInterface port, ILogger log)
        {
            this.port = port;
            this.log = log;
        }

        public ICommunicationInterface CommunicationInterface { get { return port; } }

        public void Connect()
        {
            // Connect and Disconnect return early when the port is already in the wanted state, so
            // repeated calls do nothing and write no log line. The log may be null.
            if (port.IsOpen) return;
            port.Open();
            if (log != null) log.WriteLog("Connect " + port.ToString());
        }

        public void Disconnect()
        {
            if (!port.IsOpen) return;
            port.Close();
            if (log != null) log.WriteLog("Disconnect " + port.ToString());
        }
    }
}
