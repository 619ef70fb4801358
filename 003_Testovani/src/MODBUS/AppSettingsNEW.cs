using System.Windows.Forms;
using Myarray;
using WAIT_MS_US;

namespace MODBUS
{
    // registry

    internal enum SECTION		// pouziva se pouze u trid ApplSettings a AppSettingsPS
	{
		Uzivatelska = 0x10,		// uzivatelska sekce menu
		Servisni = 0x11,
		Tovarni = 0x12
	}
	// Instrukce
	internal enum MODBUS_COMMAND
	{
		READ_COIL = 1,
		READ_INPUT = 2,
		READ_HOLD_REG = 3,
		READ_INPUT_REG = 4,
		FORCE_COIL = 5,
        /// <summary>
        /// Function codes from 0x45 upward are specific to these modules rather than standard
        /// Modbus codes.
        /// </summary>
        WRITE_REGISTER = 16,
        START_MEAS  = 0x45,
        READ_SHODINT        = 0x50,
        OUTPUT_WRITE        = 0x51,
        /// <summary>
        /// Written in decimal as 111, unlike the hex codes above it.
        /// </summary>
        DIO                 = 111, // DIO test
    };
	// Core Actions ID codes
	internal enum CA
	{
		ResetSlaby			= 0,
		WriteEEPROM			= 1,
		ReadEEPROM			= 2,
		StopKontinMer		= 3,
		StartOdmer			= 4,
		StartKontinMer		= 5,
		Reset_nacti_koef_MS	= 6,
		ModemVyp			= 11,
		ZapVypLED			= 14,
		ChangeUserPassword	= 24,
		ChangeServicePassword=25,

		INTMspZapVyp		=32,
		ZapVypTestMod		= 42,
        IntSberniceZapVyp	= 43,
        ModemZap			= 44,
        AVCC_Puls = 45,
        SCR_ODMER = 46,
        /// <summary>
        /// Several names below share the value 48, so converting 48 back to a name gives only one
        /// of them.
        /// </summary>
        SleepMod=47,			// SleepMod (Zap_5V = 48)
        Zap_5V			= 48,	// ZapVypInt
        ZAP_VCC_NAMUR   = 48,	// CLK0_CLK1 
        CLK0_CLK1		= 48,
        HF_OUT_100_pulsu=49,
        TestLED1		     = 50,
		TestLED2			= 51,
		ZapVypVCC			= 52,
        ZapVypCOMP_VCC		= 53,
        UspiModul			= 54,
		ZapEnc				= 55,	// Napaji VM,VC komoru
		Deska_Off		    = 56,
        AVCC_ON             = 59,
        DI1_ON              = 60,
        DI2_ON              = 61,
        /// <summary>
        /// Takes the next value after DI2_ON, which is 62; inserting a member before it would
        /// change that number.
        /// </summary>
        CHARGE_LIM
	}
    /// <summary>
    /// Bit flags of the status byte; bit 2 (0x04) has no name here.
    /// </summary>
    internal enum STATUS_SCR
	{
		ASYNCHRO_KOMUNIK= 0x01,		// obsahuje v dokumentaci uvedena notice Readme.txt
		SYNCHRO_KOMUNIK= 0x02,	
		CRC_SYNCHRO_DATA = 0x08,	// chyba CRC synchronnich dat
		WAIT_ASYNCHRO_KOMUNIK= 0x10,
		WAIT_SYNCHRO_KOMUNIK= 0x20,
		CRC_PARAM = 0x40,	// chyba EEPROM
		CRC_PROGRAM	  = 0x80,		// chyba programu
		Okamzity = ASYNCHRO_KOMUNIK | SYNCHRO_KOMUNIK | CRC_SYNCHRO_DATA | WAIT_ASYNCHRO_KOMUNIK | WAIT_SYNCHRO_KOMUNIK | CRC_PARAM | CRC_PROGRAM,	// vsechny okamzite statusy
    }
    internal enum STATUS_NAMUR
    {
        
        WAIT_SYNCHRO_KOMUNIK = 0x08,		// ceka na synchronni komunikaci
        VYPNUTO = 0x01,		// vstup NAMUR vypnut
    }
    // struktura pro specialni info o modulu
    public struct UNIQ_ID
    {
        public byte Id;
        public byte Id1;
        public byte Id2;
        public byte x;
    }
    public enum CONFIG_MSP
    {
        OUT_BIN = 0,
        IN_BIN = 1,
        IN_IMP_VF = 2,
        IN_IMP_NF = 3,
        OUT_IN_IMP_NF = 4,
        IN_AI12_13 = 5,
        AMR2_TEST = 6
    }
	
}
