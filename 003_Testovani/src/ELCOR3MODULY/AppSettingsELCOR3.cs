using Myarray;
using WAIT_MS_US;

namespace ELCOR3MODULY
{
    /// <summary>
    /// Second status word, holding the bits that did not fit in MODULY_STATUS; channels 8 to 10 sit
    /// in the lowest bits here.
    /// </summary>
    internal enum MODULY_STATUS1
    {
        CHYBA_VM_VC_KANAL10 = 0x00000004,
        CHYBA_VM_VC_KANAL9 = 0x00000002,
        CHYBA_VM_VC_KANAL8 = 0x00000001,

        CHYBA_AI1 = 0x00000008,		// V modu Pt1000 je chyba AI1 definovana
		CHYBA_AI2 = 0x00000010,		// - (zkrat/odpojeni/chybne nastaveni) sondy
		CHYBA_AI3 = 0x00000020,		// - v modu KTY81 pak teplota je mimo rozsah
		CHYBA_AI4 = 0x00000040,		// - -55..155 C 	KTY84 pak teplota je mimo rozsah 
	}
    /// <summary>
    /// Bit flags of the module status word; the VM/VC channel errors are spread out, with channel 1
    /// at bit 2, channel 2 at bit 12 and channels 3 to 7 in the top five bits.
    /// </summary>
    internal enum MODULY_STATUS
    {                                       
        /// <summary>
        /// Bit 31 needs unchecked, so this value is negative as an int; always test it with a mask.
        /// </summary>
        CHYBA_VM_VC_KANAL7 = unchecked((int)0x80000000),
        CHYBA_VM_VC_KANAL6 = 0x40000000,
        CHYBA_VM_VC_KANAL5 = 0x20000000,
        CHYBA_VM_VC_KANAL4 = 0x10000000,
        CHYBA_VM_VC_KANAL3 = 0x08000000,

        PROBIHA_VYMENA_ENKODERU_KANAL2 = 0x04000000,
        PROBIHA_SYNCH_CTENI_ENKODERU_KANAL2 = 0x02000000,

        VYPRSEL_WATCHDOG_KOMUNIKACE = 0x01000000,

        NIZKE_NAPETI_BATERIE = 0x00800000,

        MODUL_JE_VE_VYCHOZIM_NASTAVENI = 0x00400000,

        CHYBA_SPINACE_ZATEZE = 0x00200000,     // f=F0
        CHYBA_SPINACE_DO3 = 0x00100000,     // f=F1
        PREPETI_NABIJECIHO_ZDROJE = 0x00080000,     // f=F2
        PREPETI_BATERIE = 0x00040000,     // f=F3 
        PODPETI_BATERIE = 0x00020000,     // f=F4 
        BATERIE_NEPRIPOJENA = 0x00010000,     // f=F5 
        /// <summary>
        /// Reserved bit between the F codes; it has no F number of its own.
        /// </summary>
        REZERVA = 0x00008000,
        CHYBA_KOREKCNI_TABULKY_KANAL2 = 0x00004000,     // f=F7 
        WARMUP_TIME = 0x00002000,     // f=F8 
        CHYBA_VM_VC_KANAL2 = 0x00001000,     // f=F9 

        REZIM_S_MINIMALNI_SPOTREBOU = 0x00000800,
        NEVYPINAT_GAS_GAUGE = 0x00000400,	// brani vypnuti napajeni GG pri nizkem stavu baterie (v uzivatelskem modu)

        NABIJENI_SUPERKAPU = 0x00000200,
        PROBIHA_VYMENA_ENKODERU_KANAL1 = 0x00000100,
        PROBIHA_SYNCH_CTENI_ENKODERU_KANAL1 = 0x00000080,

        KONTAKT_NARUSENI= 0x00000040,		// nastaveni kontaktu po jeho porusene detekci (pouziva se u VC)
		CHYBA_OPTICKEHO_SENZORU = 0x00000020,	// po nulovani chyby opt.senz. uzivatelem
		CHYBA_KOREKCNI_TABULKY_KANAL1 = 0x00000010,			  // po jeji prvni korekci (pouziva se u VC)
		AKTIVNI_VYSTUP_HF = 0x00000008,			  // probiha vysilani pulsu na HF (= 2 * 40 ms)
		CHYBA_VM_VC_KANAL1 = 0x00000004,			  // po poruseni VM/VC kanalu 1
		CRC_PARAMETRU = 0x00000002,			  // chyba EEPROM 
		CRC_PROGRAMU = 0x00000001,			  // Chyba programu 
	}
}
