namespace Tester
{
    // Routes of the DMUX boards, written to their registers as ushort (DMUXNastav): the callers mix
    // them with plain numbers in one call, so they are ushort constants. A name has one value in
    // every class; a name that is only a number (_0) has that value.
    public static class DMUX0
    {
        /// <summary>
        /// Each class lists its values in ascending order. The number-named entries equal their
        /// number, and the named routes start at 6.
        /// </summary>
        public const ushort _0 = 0;
        public const ushort _2 = 2;
        public const ushort _3 = 3;
        /// <summary>
        /// Values 6 to 9 and 11 to 21 carry the same names in every channel class, so one value
        /// sets such a route on any channel.
        /// </summary>
        public const ushort Odpojit = 6;
        public const ushort OPEN = 7;
        public const ushort NIC = 8;
        public const ushort OdpojenoDMUX = 9;
        /// <summary>
        /// disable (10) and Disabled (13) are separate routes with different values.
        /// </summary>
        public const ushort disable = 10;
        /// <summary>
        /// NC is 11 here. The idle DK routes in Constants use 0 instead.
        /// </summary>
        public const ushort NC = 11;
        public const ushort DMUXNenastaveno = 12;
        public const ushort Disabled = 13;
        /// <summary>
        /// HIGH_Z (14) and HZ_ZDROJ (21) are distinct values.
        /// </summary>
        public const ushort HIGH_Z = 14;
        public const ushort OUT0 = 15;
        /// <summary>
        /// NULL is the route 16, not a null reference or zero. NULL_3, NULL_4 and NULL_6 are other
        /// routes (46, 207, 126).
        /// </summary>
        public const ushort NULL = 16;
        public const ushort KON_SPRAVNY = 17;
        public const ushort OTHER = 18;
        public const ushort DEL = 19;
        public const ushort OD = 20;
        public const ushort HZ_ZDROJ = 21;
        public const ushort plus = 22;
        public const ushort dmuxDEMUX_NULY = 23;
        /// <summary>
        /// Names that contain another channel, such as DMUX1_2 (24) or DMUX2_3 (39), are plain
        /// route values and keep those values in every class that has them.
        /// </summary>
        public const ushort DMUX1_2 = 24;
        public const ushort MUX21 = 25;
        public const ushort LED_SW_DOUT1 = 26;
        /// <summary>
        /// MUX_7 and MUX_3 here are the ushort routes 28 and 29. MUX._7 and MUX._3 in the MUX class
        /// are 1832 and 1828.
        /// </summary>
        public const ushort MUX_7 = 28;
        public const ushort MUX_3 = 29;
        public const ushort DMUX3_7 = 31;
        public const ushort OUT7 = 33;
        /// <summary>
        /// Each channel has its own OTEVRENO value (DMUX0 34, DMUX1 30, DMUX2 52, DMUX3 53, DMUX4
        /// 82, DMUX5 54, DMUX6 32, DMUX7 40), and none equals OPEN (7).
        /// </summary>
        public const ushort DMUX0_OTEVRENO = 34;
        public const ushort MUX_01_Z_NAST_3V = 37;
        public const ushort OUT3 = 38;
        public const ushort DMUX2_3 = 39;
        public const ushort P1 = 41;
        public const ushort DMUX1_1 = 43;
        public const ushort DMUX2_7 = 44;
        public const ushort DMUX0_3 = 50;
        public const ushort DMUX2_6 = 51;
        public const ushort OUT4 = 56;
        public const ushort dmuxDEMUX_CD = 60;
        public const ushort dmuxDEMUX_AB = 70;
        public const ushort DMUX2_2 = 71;
        public const ushort RESET_MOD_ALARMEM = 74;
        public const ushort p7 = 79;
        /// <summary>
        /// The Nezapojen route also differs per channel: 80 here, and 103, 137, 177, 104, 105, 139
        /// and 181 on DMUX1 to DMUX7.
        /// </summary>
        public const ushort DMUX0_Nezapojen = 80;
        public const ushort DMUX2_5 = 81;
        public const ushort K_KALIBZ = 85;
        public const ushort DMUX3_5 = 95;
        public const ushort DAISO = 101;
        public const ushort MUX61 = 108;
        public const ushort dmuxDEMUX_ALL = 116;
        public const ushort DA_DTERS = 118;
        public const ushort DMUX2_4 = 119;
        public const ushort I2C_BUSY = 124;
        /// <summary>
        /// Test-point values do not follow their numbers: TP1 is 129, TP2 159, TP3 217 and TP4 131.
        /// </summary>
        public const ushort TP1 = 129;
        public const ushort TP4 = 131;
        public const ushort DMUX3_8 = 138;
        public const ushort IKL_TP31 = 144;
        public const ushort MUX32 = 148;
        public const ushort MUX_100_VSTUP_PRIMO_MERIT = 152;
        public const ushort ON_EXT_MCU = 153;
        public const ushort T8U = 158;
        public const ushort TP2 = 159;
        public const ushort TP6 = 161;
        public const ushort Tester_5V = 162;
        public const ushort DMUX0_Q9_NAP_GG_55 = 171;
        public const ushort DMUX0_U_R32 = 172;
        public const ushort DMUX2_1 = 174;
        public const ushort DMUX3_0 = 175;
        public const ushort SBIAS = 212;
        public const ushort TP20 = 215;
        public const ushort TP3 = 217;
        public const ushort ZAV1 = 222;
        public const ushort dmuxDEMUX_38V_TO_CMP_1V8 = 226;
    }

    public static class DMUX1
    {
        public const ushort _0 = 0;
        public const ushort _1 = 1;
        public const ushort _2 = 2;
        public const ushort Odpojit = 6;
        public const ushort OPEN = 7;
        public const ushort NIC = 8;
        public const ushort OdpojenoDMUX = 9;
        public const ushort NC = 11;
        public const ushort DMUXNenastaveno = 12;
        public const ushort Disabled = 13;
        public const ushort HIGH_Z = 14;
        public const ushort OUT0 = 15;
        public const ushort NULL = 16;
        public const ushort KON_SPRAVNY = 17;
        public const ushort OTHER = 18;
        public const ushort DEL = 19;
        public const ushort OD = 20;
        public const ushort HZ_ZDROJ = 21;
        public const ushort dmuxDEMUX_NULY = 23;
        public const ushort DMUX1_2 = 24;
        public const ushort MUX_7 = 28;
        public const ushort MUX_3 = 29;
        public const ushort DMUX1_OTEVRENO = 30;
        public const ushort OUT3 = 38;
        public const ushort MUX1_1_unap24v_in = 45;
        public const ushort NULL_3 = 46;
        public const ushort BZUC_MOD = 48;
        /// <summary>
        /// RDTCTS (57) and RDTCTSISO (110) have the same values on DMUX1, DMUX4 and DMUX5.
        /// </summary>
        public const ushort RDTCTS = 57;
        public const ushort dmuxDEMUX_CP_CPP3_WEC = 78;
        public const ushort p7 = 79;
        public const ushort MUX51 = 86;
        public const ushort TP17 = 91;
        public const ushort DAISO = 101;
        public const ushort DMUX1_Nezapojen = 103;
        public const ushort MUX52 = 107;
        public const ushort MUX61 = 108;
        public const ushort RDTCTSISO = 110;
        public const ushort VYSTUP_2_8kHz = 113;
        public const ushort NULL_6 = 126;
        /// <summary>
        /// DMUX1_Q1_Nezapojen (136) is a different route from DMUX1_Nezapojen (103).
        /// </summary>
        public const ushort DMUX1_Q1_Nezapojen = 136;
        public const ushort TP2 = 159;
        public const ushort DMUX1_Q1_U_codec = 173;
        public const ushort dmuxDEMUX_ON_VREF_TO_CMP1 = 227;
    }

    public static class DMUX2
    {
        public const ushort _0 = 0;
        public const ushort _2 = 2;
        public const ushort _3 = 3;
        public const ushort _4 = 4;
        public const ushort _5 = 5;
        public const ushort Odpojit = 6;
        public const ushort OPEN = 7;
        public const ushort NIC = 8;
        public const ushort OdpojenoDMUX = 9;
        public const ushort NC = 11;
        public const ushort DMUXNenastaveno = 12;
        public const ushort Disabled = 13;
        public const ushort HIGH_Z = 14;
        public const ushort OUT0 = 15;
        public const ushort NULL = 16;
        public const ushort KON_SPRAVNY = 17;
        public const ushort OTHER = 18;
        public const ushort DEL = 19;
        public const ushort OD = 20;
        public const ushort HZ_ZDROJ = 21;
        public const ushort plus = 22;
        public const ushort dmuxDEMUX_NULY = 23;
        public const ushort MUX_3 = 29;
        public const ushort OUT7 = 33;
        public const ushort I2C = 36;
        public const ushort DMUX2_3 = 39;
        public const ushort P1 = 41;
        public const ushort DIRO3 = 42;
        public const ushort DMUX2_7 = 44;
        public const ushort BZUC_BLIK = 47;
        public const ushort DMUX2_OTEVRENO = 52;
        public const ushort dmuxDEMUX_CD = 60;
        public const ushort p7 = 79;
        public const ushort DMUX2_5 = 81;
        public const ushort OUT2 = 89;
        public const ushort OUT6 = 98;
        public const ushort U_MEAS = 100;
        public const ushort DAP = 102;
        /// <summary>
        /// DMUXNC1 (123) is a separate route from NC (11).
        /// </summary>
        public const ushort DMUXNC1 = 123;
        public const ushort NULL_6 = 126;
        public const ushort T7U = 128;
        public const ushort TP12 = 130;
        public const ushort TP4 = 131;
        public const ushort TP5 = 132;
        public const ushort DMUX2_Nezapojen = 137;
        public const ushort HF_in = 143;
        public const ushort MUX2_2_T1_PLUS_2V6 = 147;
        public const ushort MUX32 = 148;
        public const ushort RXD = 154;
        public const ushort TP24 = 160;
        public const ushort VZALOB_30_I = 163;
        public const ushort MUX2_2_INA_2V6 = 196;
        public const ushort MUX2_7_U_Q4_Q8 = 197;
        public const ushort RES_MOD_I = 211;
        public const ushort T13U = 213;
        public const ushort TP26 = 216;
        public const ushort VYSTUP_U_J11__RADIC = 220;
        public const ushort ZESILOVAC_1__X20 = 223;
        public const ushort y1_shunt = 228;
    }

    public static class DMUX3
    {
        public const ushort _0 = 0;
        public const ushort _1 = 1;
        public const ushort _4 = 4;
        public const ushort _5 = 5;
        public const ushort Odpojit = 6;
        public const ushort OPEN = 7;
        public const ushort NIC = 8;
        public const ushort OdpojenoDMUX = 9;
        public const ushort NC = 11;
        public const ushort DMUXNenastaveno = 12;
        public const ushort Disabled = 13;
        public const ushort HIGH_Z = 14;
        public const ushort OUT0 = 15;
        public const ushort NULL = 16;
        public const ushort KON_SPRAVNY = 17;
        public const ushort OTHER = 18;
        public const ushort DEL = 19;
        public const ushort OD = 20;
        public const ushort HZ_ZDROJ = 21;
        public const ushort plus = 22;
        public const ushort dmuxDEMUX_NULY = 23;
        public const ushort MUX21 = 25;
        public const ushort MUX_3 = 29;
        public const ushort DMUX3_7 = 31;
        public const ushort OUT7 = 33;
        public const ushort P1 = 41;
        public const ushort CH3 = 49;
        public const ushort DMUX3_OTEVRENO = 53;
        public const ushort OUT4 = 56;
        public const ushort SUPEROUT = 59;
        public const ushort KON51 = 66;
        public const ushort MERICI_KOLECKO = 68;
        public const ushort dmuxDEMUX_AB = 70;
        public const ushort p7 = 79;
        public const ushort MUX51 = 86;
        public const ushort OUT2 = 89;
        public const ushort kalgnd = 93;
        public const ushort DMUX3_5 = 95;
        public const ushort DOUT2 = 96;
        public const ushort OSC = 97;
        public const ushort U_MEAS = 100;
        public const ushort MUX_10_POM_SIN_NEPRETECE = 109;
        public const ushort dmuxCP_CPP2_A = 114;
        public const ushort DMUXNC1 = 123;
        public const ushort MUX_01_POM_SIN_PRETECE = 125;
        public const ushort T7U = 128;
        public const ushort TP12 = 130;
        public const ushort LINE = 145;
        public const ushort SDA_RX = 155;
        public const ushort Z0_P2_CONN = 164;
        public const ushort ZATPROVOZB = 165;
        public const ushort DMUX3_6 = 176;
        public const ushort DMUX3_Nezapojen = 177;
        public const ushort DRN = 183;
        public const ushort HomeUre = 192;
        public const ushort KON52 = 195;
        public const ushort MUX_00_INA_JE_PRIMO = 201;
        public const ushort MUX_11_T1_PRIPOJ_ODPOJ_D9 = 206;
        public const ushort NULL_4 = 207;
        public const ushort PIEZO = 208;
        public const ushort PWR = 209;
    }

    public static class DMUX4
    {
        public const ushort _0 = 0;
        public const ushort Odpojit = 6;
        public const ushort OPEN = 7;
        public const ushort NIC = 8;
        public const ushort OdpojenoDMUX = 9;
        public const ushort NC = 11;
        public const ushort DMUXNenastaveno = 12;
        public const ushort Disabled = 13;
        public const ushort HIGH_Z = 14;
        public const ushort OUT0 = 15;
        public const ushort NULL = 16;
        public const ushort KON_SPRAVNY = 17;
        public const ushort OTHER = 18;
        public const ushort DEL = 19;
        public const ushort OD = 20;
        public const ushort HZ_ZDROJ = 21;
        public const ushort plus = 22;
        public const ushort dmuxDEMUX_NULY = 23;
        public const ushort MUX21 = 25;
        public const ushort DMUX4_Q2_Tranzistor_Q2 = 27;
        public const ushort MUX_7 = 28;
        public const ushort MUX_3 = 29;
        public const ushort EXTER4 = 35;
        public const ushort RDTCTS = 57;
        public const ushort SIMUL_OBSAZ_VST = 58;
        public const ushort DMUX4_7 = 61;
        public const ushort dmuxDEMUX_AB = 70;
        public const ushort KON50 = 72;
        public const ushort dmuxCP_CPP_VTG_SPLIT_CPP0 = 77;
        public const ushort DMUX4_OTEVRENO = 82;
        public const ushort DTR = 84;
        public const ushort MUX_11_POM_ROZDEL_24V_VBAT = 87;
        public const ushort OUT1 = 88;
        public const ushort TP17 = 91;
        public const ushort OUT6 = 98;
        public const ushort DMUX4_Nezapojen = 104;
        public const ushort DOUT1 = 106;
        public const ushort RDTCTSISO = 110;
        public const ushort T11U = 111;
        public const ushort COMP = 117;
        public const ushort DMUX4_4 = 120;
        public const ushort DMUX4_6 = 121;
        public const ushort TP4 = 131;
        public const ushort TP5 = 132;
        public const ushort TP7 = 133;
        public const ushort MUX_01_POM_ROZ_1_24V_NA_LTE = 151;
        public const ushort T16U = 156;
        public const ushort TP6 = 161;
        public const ushort DMM_U = 170;
        public const ushort DMUX4_5 = 178;
        public const ushort DOUT3 = 182;
        public const ushort DTER_BEZ_RESIS = 184;
        public const ushort MUX31 = 198;
        public const ushort TPW12 = 218;
    }

    public static class DMUX5
    {
        public const ushort _0 = 0;
        public const ushort Odpojit = 6;
        public const ushort OPEN = 7;
        public const ushort NIC = 8;
        public const ushort OdpojenoDMUX = 9;
        public const ushort NC = 11;
        public const ushort DMUXNenastaveno = 12;
        public const ushort Disabled = 13;
        public const ushort HIGH_Z = 14;
        public const ushort OUT0 = 15;
        public const ushort NULL = 16;
        public const ushort KON_SPRAVNY = 17;
        public const ushort OTHER = 18;
        public const ushort DEL = 19;
        public const ushort OD = 20;
        public const ushort HZ_ZDROJ = 21;
        public const ushort dmuxDEMUX_NULY = 23;
        public const ushort MUX21 = 25;
        public const ushort MUX_3 = 29;
        public const ushort CH3 = 49;
        public const ushort DMUX5_OTEVRENO = 54;
        public const ushort OUT4 = 56;
        public const ushort RDTCTS = 57;
        public const ushort DMUX5_7 = 62;
        public const ushort adc3 = 69;
        public const ushort KON50 = 72;
        public const ushort MUX5_0_Poradi_D9 = 73;
        public const ushort dmuxCP_CPP1_B = 76;
        public const ushort DMUX5_Q3_Tranzistor_Q3 = 83;
        public const ushort OUT1 = 88;
        public const ushort RTS = 90;
        public const ushort U_ZAT = 92;
        public const ushort TP57 = 99;
        public const ushort DAISO = 101;
        public const ushort DMUX5_Nezapojen = 105;
        public const ushort RDTCTSISO = 110;
        public const ushort TEST_BATERII = 112;
        public const ushort VYSTUP_2_8kHz = 113;
        public const ushort DMUX5_2 = 122;
        public const ushort OUT5 = 127;
        public const ushort TP1 = 129;
        public const ushort bus = 134;
        public const ushort LINE = 145;
        public const ushort MUX5_1_poradi_zmerim_U_D9 = 150;
        public const ushort dmuxZEM_AB_VDD_EXT_9_AND_0 = 166;
        public const ushort DMUX5_6 = 179;
        public const ushort MUX5_3_U_Q4_Q8 = 199;
        public const ushort MUX_01_mereni_nap_zatez_resis = 203;
        public const ushort TP16 = 214;
    }

    public static class DMUX6
    {
        public const ushort _0 = 0;
        public const ushort Odpojit = 6;
        public const ushort OPEN = 7;
        public const ushort NIC = 8;
        public const ushort OdpojenoDMUX = 9;
        public const ushort NC = 11;
        public const ushort DMUXNenastaveno = 12;
        public const ushort Disabled = 13;
        public const ushort HIGH_Z = 14;
        public const ushort OUT0 = 15;
        public const ushort NULL = 16;
        public const ushort KON_SPRAVNY = 17;
        public const ushort OTHER = 18;
        public const ushort DEL = 19;
        public const ushort OD = 20;
        public const ushort HZ_ZDROJ = 21;
        public const ushort MUX21 = 25;
        public const ushort MUX_3 = 29;
        public const ushort DMUX6_OTEVRENO = 32;
        public const ushort I2C = 36;
        public const ushort DIRO3 = 42;
        public const ushort OUT4 = 56;
        public const ushort dmuxDEMUX_CD = 60;
        public const ushort DMUX6_5 = 63;
        public const ushort DMUX6_R53_Rezistor53 = 64;
        public const ushort LINKA_A2A_B2B = 67;
        public const ushort KON50 = 72;
        public const ushort p7 = 79;
        public const ushort kalgnd = 93;
        public const ushort p2_3_5 = 94;
        public const ushort OUT6 = 98;
        public const ushort DMUXNC1 = 123;
        public const ushort NULL_6 = 126;
        public const ushort DMUX6_Nezapojen = 139;
        public const ushort HF_in = 143;
        public const ushort BUZZER = 169;
        public const ushort I_ZAV = 194;
        public const ushort MUX6_00_MINI_HW_VYP_KOM_1k = 200;
        public const ushort Q13 = 210;
        public const ushort VYSTUP_ZDROJ_IKL = 221;
    }

    public static class DMUX7
    {
        public const ushort _0 = 0;
        public const ushort _1 = 1;
        public const ushort Odpojit = 6;
        public const ushort OPEN = 7;
        public const ushort NIC = 8;
        public const ushort OdpojenoDMUX = 9;
        public const ushort NC = 11;
        public const ushort DMUXNenastaveno = 12;
        public const ushort Disabled = 13;
        public const ushort HIGH_Z = 14;
        public const ushort OUT0 = 15;
        public const ushort NULL = 16;
        public const ushort KON_SPRAVNY = 17;
        public const ushort OTHER = 18;
        public const ushort DEL = 19;
        public const ushort OD = 20;
        public const ushort HZ_ZDROJ = 21;
        public const ushort plus = 22;
        public const ushort MUX21 = 25;
        public const ushort MUX_7 = 28;
        public const ushort MUX_3 = 29;
        public const ushort DMUX7_OTEVRENO = 40;
        public const ushort P1 = 41;
        public const ushort CH3 = 49;
        public const ushort DMUX7_2 = 55;
        public const ushort OUT4 = 56;
        public const ushort INTERVAL_100MS = 65;
        public const ushort TXD = 75;
        public const ushort kalgnd = 93;
        public const ushort T11U = 111;
        public const ushort dmuxCP_CPP_VTG_SPLIT_AB = 115;
        public const ushort TP7 = 133;
        public const ushort dmuxOE_75V_5V_WEC_CPP = 135;
        public const ushort METODA_1S = 146;
        public const ushort MUX41 = 149;
        public const ushort T17U = 157;
        public const ushort TP24 = 160;
        public const ushort led1 = 167;
        public const ushort led2 = 168;
        public const ushort DMUX7_6 = 180;
        public const ushort DMUX7_Nezapojen = 181;
        public const ushort I_ZAT = 193;
        public const ushort MUX_00_Z_NAST_24_NAST = 202;
        public const ushort MUX_03_U_UBAT = 204;
        public const ushort MUX_04_IKL_VBAT = 205;
        public const ushort VTG_U_OUT = 219;
        public const ushort adc1 = 224;
        public const ushort adc2 = 225;
    }

    /// <summary>
    /// In the classes DMUX0_0 to DMUX3_1, NIC keeps the value 8 used in the channel classes.
    /// </summary>
    public static class DMUX0_0
    {
        public const ushort NIC = 8;
        public const ushort ELCOR3_D_ZAKL_CARD_DET = 185;
    }

    public static class DMUX0_1
    {
        public const ushort NIC = 8;
    }

    public static class DMUX1_0
    {
        public const ushort NIC = 8;
        public const ushort ELCOR3_D_ZAKL_U_EK_MON = 140;
        public const ushort ELCOR3_D_ZAKL_I_PROVOZ = 186;
        public const ushort ELCOR3_D_ZAKL_I_VV30OUT1 = 187;
        public const ushort ELCOR3_D_ZAKL_I_ZZB36OUT1 = 188;
        public const ushort ELCOR3_D_ZAKL_U_ZZB36OUT1 = 190;
    }

    public static class DMUX1_1
    {
        public const ushort NIC = 8;
        /// <summary>
        /// ELCOR3_D_ZAKL_U_EK_MON has the same value (140) in DMUX1_0 and DMUX1_1.
        /// </summary>
        public const ushort ELCOR3_D_ZAKL_U_EK_MON = 140;
        public const ushort ELCOR3_D_ZAKL_PIEZO_PROPOJKA = 189;
        public const ushort ELCOR3_KLAV_EKO = 191;
    }

    public static class DMUX2_0
    {
        public const ushort NIC = 8;
    }

    public static class DMUX2_1
    {
        public const ushort NIC = 8;
        public const ushort ELCOR3_D_ZAKL_ZALB30_OUT = 141;
    }

    public static class DMUX3_0
    {
        public const ushort NIC = 8;
    }

    public static class DMUX3_1
    {
        public const ushort NIC = 8;
        public const ushort ELCOR3_KLAV_ZALB30_INV = 142;
    }

    // Routes given without the channel (DMUX.X): the same value on every channel.
    public static class DMUX
    {
        /// <summary>
        /// Values 243 to 253 lie above every value in the channel classes and in Constants (up to
        /// 242) and below the TLE values.
        /// </summary>
        public const ushort CH0DIS = 243;
        public const ushort CHIN_U5 = 244;
        public const ushort CHIN_U5_BIN5MUX = 245;
        public const ushort CHIN_U6_OUT = 246;
        public const ushort CHIN_U7_NAP_3p6 = 247;
        public const ushort CHIN_U7_R2 = 248;
        public const ushort CHIN_U7_R4 = 249;
        public const ushort CHIN_U7_R6 = 250;
        public const ushort CHIN_U7_U5 = 251;
        public const ushort CHTEST_R = 252;
        public const ushort CHTEST_U = 253;
    }

    // Routes of the TLE switches given without the channel (TLE.ON): the same value on every channel.
    public static class TLE
    {
        public const ushort XX = 254;
        public const ushort ON = 255;
        /// <summary>
        /// OFF is 256, one above the byte range, so these values need ushort.
        /// </summary>
        public const ushort OFF = 256;
    }

    // MUX routes given without the channel (MUX._7): the value of the same name in MUX0..MUX7,
    // passed through MUXNastav(int ...).
    public static class MUX
    {
        /// <summary>
        /// The _n values here are 1825 + n (_1 is 1826, _7 is 1832). In the DMUX classes, by
        /// contrast, _n equals n.
        /// </summary>
        public const int _1 = 1826;
        public const int _2 = 1827;
        public const int _3 = 1828;
        public const int _5 = 1830;
        public const int _6 = 1831;
        public const int _7 = 1832;
    }
}
