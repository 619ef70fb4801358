namespace Telves.Comms.Driver.Channels
{
    /// <summary>
    /// Nastavení sériového kanálu (8N1); časy v ms.
    /// </summary>
    public class SerialChannelParams
    {
        public string PortName = "";
        public int BaudRate = 9600;
        public int ReadTimeout = 1000;
        public int WriteTimeout = 1000;
    }
}
