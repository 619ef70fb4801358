namespace Telves.Comms.Core.Drivers.PelmelioII
{
    /// <summary>
    /// Žádost protokolu Pelmelio II: skupina, data a adresy (2 byty, nižší první) s porty.
    /// </summary>
    public class PelmelioIIRequestBase
    {
        public PacketGroup Group;
        public byte[] Data;
        public byte[] DestinationAddress = { 1, 0 };
        public byte DestinationPort = 0;
        public byte[] SourceAddress = { 0, 0 };
        public byte SourcePort = 0;

        public PelmelioIIRequestBase(byte[] data, PacketGroup group)
        {
            Data = data ?? new byte[0];
            Group = group;
        }
    }
}
