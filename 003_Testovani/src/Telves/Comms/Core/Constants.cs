using System.Collections.Generic;
using Telves.Comms.Core.Enums;

namespace Telves.Comms.Core
{
    public static class Constants
    {
        /// <summary>
        /// Adresa Modbus modulu rozšíření podle typu zařízení (čtení jeho výrobního čísla tunelem přístroje,
        /// Testy.Vyr_c_zarizeni): MSP modulu má adresu 241 (0xF1) nastavenou při výrobě
        /// (maxiElcor_d_rozsireni_1, modul EXT1 v EEPROM/ConstantsNV.cs).
        /// </summary>
        public static readonly Dictionary<TYP, int> AdresyZarizeni = new Dictionary<TYP, int>
        {
            { TYP.HWMEL_COR, 0xF1 },
            { TYP.HWMEL_COR2, 0xF1 },
            { TYP.HWM_EVC04, 0xF1 },
        };
    }
}
