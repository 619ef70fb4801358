using System;
using System.Text;
using Telves.Comms.Core.Enums;

namespace Telves.Comms.Core.DataFabric
{
    /// <summary>
    /// Řádek tabulky typů modulů (EEPROM.ConstantsNV): typ modulu, jeho ID a adresa, jméno
    /// zapisované do informační struktury modulu a vlastnosti baterie/spotřeby (Battery_Info).
    /// </summary>
    public class VLASTNOSTIBATERII
    {
        /// <summary>Délka jména modulu v informační struktuře [B].</summary>
        public const int DelkaJmena = 16;

        public TYP_MODULE_INFO moduleTyp;
        public ushort moduleID;
        public byte moduleAdr;
        /// <summary>Jméno modulu v ASCII, doplněné nulami na DelkaJmena bajtů.</summary>
        public byte[] moduleNameRaw;
        public Battery_Info info;

        public VLASTNOSTIBATERII(TYP_MODULE_INFO moduleTyp, ushort moduleID, byte moduleAdr, string moduleName, Battery_Info info)
        {
            this.moduleTyp = moduleTyp;
            this.moduleID = moduleID;
            this.moduleAdr = moduleAdr;
            this.moduleNameRaw = Battery_Info.TextNaBajty(moduleName, DelkaJmena);
            this.info = info;
        }
    }

    /// <summary>
    /// Vlastnosti baterie (a spotřeba modulu), v pořadí sloupců tabulek EEPROM.ConstantsNV:
    /// označení (zákaznická modifikace), kapacita / denní spotřeba [mAh], max. napětí, napětí
    /// varování, napětí chyby, počet článků v sérii (násobitel napětí), jmenovité napětí,
    /// spotřeba za sekundu, registr konstant (režim dobíjení) a výrobce článků.
    /// </summary>
    public class Battery_Info
    {
        public byte[] customersModRaw;
        public float maxCapacity;
        public float moduleDailyChrg;
        public float batMaxVoltage;
        public float batVoltageWarning;
        public float batVoltageError;
        public float batVoltageFactor;
        public float batNomVoltage;
        public float moduleChrgPerSec;
        public uint batConstReg;
        public BATT_TYPE batType;

        public Battery_Info(string customersMod, float capacity, float maxVoltage, float voltageWarning, float voltageError,
            float voltageFactor, float nomVoltage, float chrgPerSec, uint constReg, BATT_TYPE type)
        {
            customersModRaw = TextNaBajty(customersMod, VLASTNOSTIBATERII.DelkaJmena);
            maxCapacity = capacity;
            moduleDailyChrg = capacity;
            batMaxVoltage = maxVoltage;
            batVoltageWarning = voltageWarning;
            batVoltageError = voltageError;
            batVoltageFactor = voltageFactor;
            batNomVoltage = nomVoltage;
            moduleChrgPerSec = chrgPerSec;
            batConstReg = constReg;
            batType = type;
        }

        /// <summary>Text v ASCII na pevnou délku: delší se zkrátí, kratší doplní nulami.</summary>
        internal static byte[] TextNaBajty(string text, int delka)
        {
            byte[] buff = new byte[delka];
            byte[] txt = Encoding.ASCII.GetBytes(text ?? "");
            Buffer.BlockCopy(txt, 0, buff, 0, Math.Min(txt.Length, delka));
            return buff;
        }
    }
}
