using System.IO;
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
            /// <summary>Nadřazený objekt ve stromu parametrů (null u SystemData a mimo strom).</summary>
            public OBJEKTDATA Parent;
            /// <summary>Uzel stromu parametrů, ve kterém objekt je.</summary>
            public TreeNodeStructure OwnerTreeNodeStructure;

            /// <summary>Data objektu v záznamu stromu parametrů (TreeStructure), bez hlavičky záznamu.</summary>
            public virtual void CtiData(BinaryReader br)
            {
            }

            public virtual void ZapisData(BinaryWriter bw)
            {
            }
        }
    }
}
