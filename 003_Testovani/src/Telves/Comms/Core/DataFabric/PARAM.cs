using Telves.Comms.Core.Enums;

namespace Telves.Comms.Core.DataFabric
{
    /// <summary>
    /// Datové struktury parametrů přístroje (konstanty, strom zařízení a objektů).
    /// </summary>
    public static partial class PARAM
    {
        /// <summary>Objekt parametrů přístroje; předek systémových konstant.</summary>
        public class OBJEKTDATA
        {
            public TYP Typ;
            public bool Umi_ELCOR3;
        }
    }
}
