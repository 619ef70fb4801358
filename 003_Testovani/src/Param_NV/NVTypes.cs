/*
 * Defines two integer flag enumerations for status words. STATUSOKAMZITY2 gives each condition one
 * of the 32 bits of an int and then adds extra names that reuse those same bits. STATUSPARAM uses
 * powers of two from 1 to 131072, plus the special values -1 and 0.
 */
namespace Param_NV
{
    /// <summary>
    /// No Flags attribute is declared, so Enum.ToString on a combined value that has no name of its
    /// own prints the number rather than a list of names.
    /// </summary>
    internal enum STATUSOKAMZITY2
    {
        nic = 0x00000,
        E14_Pressure1Min = 0x00001, // min tlak c.1 (P1)
        E15_Pressure1Max = 0x00002,
        W9_Pressure1MinLimit = 0x00004,
        W10_Pressure1MaxLimit = 0x0008,
        E16_Pressure1Failure = 0x00010, // porucha cidla
        E17_Temperature1Min = 0x00020, // min teplota c.1 (teplota z P1)
        E18_Temperature1Max = 0x00040,
        W11_Temperature1MinLimit = 0x00080,
        W12_Temperature1MaxLimit = 0x00100,
        E19_Temperature1Failure = 0x00200,
        W13_Flow1Min = 0x00400, // min prutok c.1 (prutok z P1)
        W14_Flow1Max = 0x00800,
        W15_StandardFlow1Min = 0x01000,
        W16_StandardFlow1Max = 0x02000,
        W17_Conversion1Min = 0x04000,
        W18_Conversion1Max = 0x08000,
        E20_Pressure2MinLimit = 0x10000,
        E21_Pressure2MaxLimit = 0x20000,
        W19_Pressure2Min = 0x40000,
        W20_Pressure2Max = 0x80000,
        E22_Pressure2Failure = 0x100000,
        E23_Temperature2MinLimit = 0x200000,
        E24_Temperature2MaxLimit = 0x400000,
        W21_Temperature2Min = 0x800000,
        W22_Temperature2Max = 0x1000000,
        E25_Temperature2Failure = 0x2000000,
        W23_Flow2Min = 0x4000000,
        W24_Flow2Max = 0x8000000,
        W25_StandardFlow2Min = 0x10000000,
        W26_StandardFlow2Max = 0x20000000,
        W27_Conversion2Min = 0x40000000,
        /// <summary>
        /// 0x80000000 exceeds int.MaxValue, so unchecked turns it into int.MinValue, -2147483648,
        /// which makes this top flag negative.
        /// </summary>
        W28_Conversion2Max = unchecked((int)0x80000000),
        /// <summary>
        /// Jmena, pod kterymi nektere pristroje hlasi tytez bity (aliasy bitu stejneho vyznamu).
        /// </summary>
        ALARM_KAPSENZORU = E16_Pressure1Failure,
        ALARM_KAPSENZORU2 = E22_Pressure2Failure,
        ALARM_KAPSENZORU3 = E19_Temperature1Failure,
        ALARM_KAPSENZORU4 = E25_Temperature2Failure,
        ALARM_KAPSENZORU_BAROMETR = E14_Pressure1Min,
        /// <summary>
        /// Bits 0x400 to 0x8000 reappear under alarm names, so a word with 0x400 set tests true for
        /// both W13_Flow1Min and ALARM_RTC.
        /// </summary>
        ALARM_RTC = W13_Flow1Min,
        ALARM_ZDROJ_V = W14_Flow1Max,
        ALARM_EXT_ZDROJ_V = W15_StandardFlow1Min,
        ALARM_ZTRATA_NVRAM = W16_StandardFlow1Max,
        W3_KOMUNIKACE_HLAVICE_KARTA = W17_Conversion1Min,
        ZAPIS_DUDALOSTI = W18_Conversion1Max,
        /// <summary>
        /// The low bits 0x2 to 0x100 are reused in the same way, so Enum.ToString on such a value
        /// may return either name.
        /// </summary>
        low_bat = E15_Pressure1Max,
        low_bat_V2 = W9_Pressure1MinLimit,
        mono_inactive = W10_Pressure1MaxLimit,
        no_connection = E17_Temperature1Min,
        dial = E18_Temperature1Max,
        pause = W11_Temperature1MinLimit,
        damaged = W12_Temperature1MaxLimit,
        /// <summary> vsechny bity </summary>
        All = unchecked((int)0xFFFFFFFF),
    }

    internal enum STATUSPARAM
    {
        /// <summary>
        /// -1 has every bit set, so an AND test against any flag succeeds; compare for equality
        /// with no_value before testing bits.
        /// </summary>
        no_value = -1,
        nula = 0,

        r_koef_cidla = 1,
        zmeny_mer_velic = 2,
        inic_dat_arch = 4,
        w_flash = 8,
        inic_bin_arch = 16,
        err_w_flash = 32,
        inic_vypoc_tab_kompres = 64,
        run_akce = 128,
        inic_denn_arch = 256,
        inic_mes_arch = 512,
        inic_extrem_arch = 1024,
        inic_nastav_arch = 2048,
        inic_skryte_diagnost = 4096,
        run_test_pristroje = 8192,
        inic_souct_statusu = 16384,
        inic_rychl_arch1 = 32768,
        inic_faktur_arch = 65536,
        inic_sloz_plyn_arch = 131072,
    }
}
