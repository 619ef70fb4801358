using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Enums;
using static Telves.Comms.Core.DataFabric.PARAM;

namespace Telves.Comms.Core.Devices
{
    /// <summary>
    /// Přístroj na protokolu Pelmelio II a jak s ním ovladač mluví.
    /// </summary>
    public class PelmelioIIDevice
    {
        /// <summary> adresa přístroje v protokolu </summary>
        public ushort Address = 1;
        public byte Port = 0;
        public PROTOCOLS ProtocolType;
        /// <summary> kanál se otevře sám před první žádostí </summary>
        public bool AutoConnect = false;
        /// <summary> kolikrát za sebou smí čtení selhat, než je operace vzdána </summary>
        public int MaxReadingErrorsCountInLine = 0;
        /// <summary> nejvíc bytů dat v jedné žádosti </summary>
        public int MaxDataLength = 512;
        public ContentDT souborDT;
        public KeyManager.EnumKey ID_KEY;
        public bool Kryptuj = false;
        public OEM_Version ProgramOEM;
        /// <summary> opakované čtení bez vstupních dat vrací uloženou odpověď (do Restart) </summary>
        public bool smartRead = false;
        public EnumSourcePasswordsKeys SourceUserPasswordsKeys;
        public EnumSourcePasswordsKeys SourceFactoryPasswordsKeys;
        public string UserAccesToSourcePasswordsKeys = "";
        public string FactoryAccesToSourcePasswordsKeys = "";
    }
}
