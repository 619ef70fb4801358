using System.Windows.Forms;
using Myarray;

namespace Param_NV
{
    /// <summary>
    /// Flag bits reported by a module; several can be set at once, so test each with a bitwise AND
    /// rather than comparing the whole status for equality.
    /// </summary>
    internal enum DEVICE_STATUS
    {
        CODE_ERROR= 0x01,		// chyba kodu modulu
		EEPROM_ERROR= 0x02,	// chyba pameti EEPROM	
		VOLUME_ERROR= 0x04,	// chyba volume
		HF_OUT_ACTIVE= 0x08,	// probiha testovaci impulsy z HF vystupu
		CORR_TABLE_ERROR= 0x10,	// chyba korekcni tabulky
		OPT_SENSOR_ERROR= 0x20, 	// chyba optickeho senzoru
		TAMPER= 0x40,
		HF_ON= 0x80		// volumova komory se nastavi do stavu K1 
						// a generuji se testovaci impulsy na HF vystupu
    }

	/// <summary>
	/// One bit per error or warning in a 32-bit status word; nic (zero) means no flag is set.
	/// </summary>
	internal enum STATUSOKAMZITY
	{
		nic				 		= 0x00000000,
		E0_CRCPROG				= 0x00000001,
		E1_CRCLOAD				= 0x00000002,
		E2_CRCPARAM				= 0x00000004,
		E3_MEMORY				= 0x00000008,
		E26_CLOCKSYNC			= 0x00000010,
		E5_SETUPFULL			= 0x00000020,
		E6_CIDLO				= 0x00000040,
		E7_CIDLOKOMUNIK			= 0x00000080,
		E8_CIDLOERR				= 0x00000100,
		E9_BATLOW				= 0x00000200,
		E10_TABLE				= 0x00000400,
		W0_CIDLOWARN  			= 0x00000800,
		W30_BATMODEMLOW			= 0x00001000,
		W3_BATCOMMUNICATION		= 0x00002000,
		W4_OVERCUR				= 0x00004000,
		E27_BATMODEMKAPAC		= 0x00008000,
		W5_POWERERR				= 0x00010000,
		E11_COMPRES				= 0x00020000,
		W29_BATMODEMCOMMUN		= 0x00040000,
		E13_STOPMOD				= 0x00080000,
		E28_ENCODERERR			= 0x00100000,
		W6_SETUPCROWDED 		= 0x00200000,
		E29_CRCMETROLOG			= 0x00400000,
		E30_CRCTABLE			= 0x00800000,
		W7_TAMPER1				= 0x01000000,
		W8_TAMPER2				= 0x02000000,
		E31_FRAM			    = 0x04000000,
		E32_FLASH			    = 0x08000000,
		W31_COMMSTATUS          = 0x10000000,
		W32_USER_COVER          = 0x20000000,
		E33_NOT_CONFIGURED      = 0x40000000,
		/// <summary>
		/// The top bit does not fit a positive int, so it is written as unchecked and its value is
		/// negative; compare it by mask, never by sign.
		/// </summary>
		E34_MAINTENANCE         = unchecked((int)0x80000000),
		/// <summary>
		/// Jmena, pod kterymi nektere pristroje hlasi tytez bity (aliasy bitu stejneho vyznamu).
		/// </summary>
		VBAT_LOW				= E9_BATLOW,
		ADC_BATERIE_INTERNI		= W3_BATCOMMUNICATION,
		ALARM_24V				= W5_POWERERR,
		ALARM_TLAK1				= E6_CIDLO,
		ALARM_TLAK2				= E7_CIDLOKOMUNIK,
		ALARM_TLAK3				= E8_CIDLOERR,
		ALARM_TLAK4				= W0_CIDLOWARN,
		ALARM_TLAK_BAROMETR		= E11_COMPRES,
		ALARM_TLAK_BATERIE		= E27_BATMODEMKAPAC,
		ALARM_TLAK_OLEJE		= W4_OVERCUR,
		dist_inspect_interval	= E34_MAINTENANCE,
		electricity				= W5_POWERERR,
		button_opened			= W32_USER_COVER,
		comm1					= W31_COMMSTATUS,
		level					= W6_SETUPCROWDED,
		overflow				= E5_SETUPFULL,
		highpress				= W4_OVERCUR,
		/// <summary> vsechny bity </summary>
		All						= unchecked((int)0xFFFFFFFF),
	}
}
