using Telves.Comms.Core.DataFabric;

namespace Telves.Comms.Core.Drivers.PelmelioII.ReadData
{
    /// <summary> Odpověď DIAGNOSTIC_SHORT: čas přístroje v 6 bytech. </summary>
    public class PelmelioIIReadTimestamp6CResponse
    {
        public DATETIMEFabric Time;

        public PelmelioIIReadTimestamp6CResponse(byte[] data)
        {
            Time = new DATETIMEFabric(data, 0);
        }
    }
}
