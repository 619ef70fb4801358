/*
 * Holds three fixed lookup tables of VLASTNOSTIBATERII records: two of battery packs and one of
 * other modules such as modems, I/O boards, power boards and a keyboard. Each record pairs a
 * TYP_MODULE_INFO value, a hexadecimal code, a second hexadecimal byte and a 15-character display
 * name with a Battery_Info that holds a 16-character model name, eight numeric fields and a
 * BATT_TYPE. Nothing here computes anything. Other code reads the arrays directly through the
 * static class, so they are shared state for the whole program. No call order is needed beyond the
 * type being initialised on first access.
 */
using System;
using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Enums;

namespace EEPROM
{
    /// <summary>
    /// The class has no instance state, so the three tables are built once by the static field
    /// initialisers, which run in textual order before the class is first used. The fields are
    /// public and not readonly. Any caller can therefore replace a whole array or overwrite one of
    /// its elements, and every later reader sees that change, because all readers share the same
    /// array objects. Code that wants a private edited copy has to clone the array first rather
    /// than change it in place.
    /// </summary>
    public static class ConstantsNV
    {
        /// <summary>
        /// Battery packs for the device, one row per pack and cell maker. Several rows repeat the
        /// same TYP_MODULE_INFO and code and differ only by maker. For example, BATT_BB03 with code
        /// 0x0000 appears once with "Mod 51 Saft" at 1128 and BATT_TYPE.SAFT, and once with "Mod 51
        /// EVE" at 2088 and BATT_TYPE.EVE. A search on the enum or the code alone therefore finds
        /// more than one row. Both BATT_BB03D rows are BATT_TYPE.SAFT and differ only in the inner
        /// name, so only that string tells them apart. The two D-cell rows share code 0xFF04 but
        /// use different enum values.
        /// </summary>
        public static VLASTNOSTIBATERII[] batteriesDevice = new VLASTNOSTIBATERII[]{
//                                                                      Name                     Capacity [mAh] Max [V]  Nom [V]  Cut [V] N_Sensors Level[V] Type  Recharge
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BB03, 0x0000, 0xA0, "Battery B-03   ", new Battery_Info("Mod 51 Saft     ", 1128,    14, 3.1f,   2.95f, 1, 3.6f,   0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BB03, 0x0000, 0xA0, "Batt B-03 19Ah ", new Battery_Info("Mod 51 EVE      ", 2088,    14, 3.1f,   2.95f, 1, 3.6f,   0f, 0 , BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BB03D, 0x0001, 0xA0, "Battery B-03D  ", new Battery_Info("Mod 53          ", 1968,    28, 3.1f,   2.95f, 1, 3.6f,   0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BB03D, 0x0001, 0xA0, "Battery B-03D  ", new Battery_Info("Mod 53 Saft     ", 1968,    28, 3.1f,   2.95f, 1, 3.6f,   0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BB03A, 0x0002, 0xA0, "Battery B-03A  ", new Battery_Info("Mod 52          ",  960,     9, 3.1f,   2.95f, 1, 3.3f,   0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BB03U, 0x0003, 0xA0, "Battery B-03U  ", new Battery_Info("Mod 54 Saft     ", 1128,    14, 3.1f,   2.95f, 1, 3.6f,   0f, 1 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BB03U, 0x0003, 0xA0, "Battery B-03U  ", new Battery_Info("Mod 54 EVE      ", 2088,    14, 3.1f,   2.95f, 1, 3.6f,   0f, 1 , BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BB03DU, 0x0004, 0xA0, "Battery B-03DU ", new Battery_Info("Mod 55 Saft     ", 1968,    28, 3.1f,   2.95f, 1, 3.6f,   0f, 1 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BB03DU, 0x0004, 0xA0, "Battery B-03DU ", new Battery_Info("Mod 55 EVE      ", 3888,    28, 3.1f,   2.95f, 1, 3.6f,   0f, 1 , BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BBX1, 0xFF04, 0xA0, "D-Cell Lithium ", new Battery_Info("Saft            ",  840,    14, 3.05f,  2.9f , 1, 3.6f,   0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BBX, 0xFF04, 0xA0, "D-Cell Lithium ", new Battery_Info("EVE             ", 1800,    14, 3.05f,  2.9f , 1, 3.6f,   0f, 0 , BATT_TYPE.EVE)),
        };

        /// <summary>
        /// Battery packs for the modem, laid out in the same column order as batteriesDevice. The
        /// third constructor argument is 0xA0, 0x00 or 0xC6 depending on the row. The sixth numeric
        /// value, under the N_Sensors header, is 4 only for the two BATT_BML74 rows and 1
        /// everywhere else. The last number before BATT_TYPE, under the Recharge header, takes the
        /// values 0, 1, 2 and 3 here. Codes repeat across enum values: BATT_BM28 and BATT_BM29
        /// share 0x800C, and BATT_BM72H and BATT_BM72E share 0x8011. The BM29, BM73 and BM75H
        /// groups each have three rows that differ only by maker and BATT_TYPE.
        /// </summary>
        public static VLASTNOSTIBATERII[] batteriesModem = new VLASTNOSTIBATERII[]{
//                                                                  Name                     Capacity [mAh] Max [V]  Nom [V]  Cut [V] N_Sensors Level [V] Type  Recharge
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM70, 0x8000, 0xA0, "Battery HB-03  ", new Battery_Info("Mod 70          ",  408,   9.2f,    2.2f,  2.0f,   1,   3.0F, 0.0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM71, 0x8001, 0xA0, "Battery HB-03D ", new Battery_Info("Mod 70          ",  768,  16.8f,    2.2f,  2.0f,   1,   3.0F, 0.0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM72, 0x8002, 0xA0, "Battery HB-04  ", new Battery_Info("Mod 71          ",  480,   9.2f,    4.4f,  4.0f,   1,   6.0F, 0.0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BML70, 0x8005, 0x00, "Battery HBL-03 ", new Battery_Info("Mod 70 Saft     ", 1392,    16, 3.1f,   2.8f , 1, 3.6f,   0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BML71, 0x8006, 0x00, "Battery HBL-03U", new Battery_Info("Mod 71 Saft     ", 1392,    16, 3.1f,   2.8f , 1, 3.6f,   0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BML71, 0x8006, 0x00, "Battery HBL-03U", new Battery_Info("Mod 71 EVE      ", 2352,    17, 3.1f,   2.8f , 1, 3.6f,   0f, 0 , BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BML72, 0x8007, 0x00, "Battery HBL-03E", new Battery_Info("Mod 72          ",  432,   9.2f,    2.2f,  2.0f,   1,   3.0F, 0.0f, 2 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BML73, 0x8008, 0x00, "Battery HBL-04 ", new Battery_Info("Mod 70L         ", 1392,    16,  3.0f,  2.4f , 1, 3.6f,   0f, 2, BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BML74, 0x8009, 0x00, "Battery HBL-04U", new Battery_Info("Mod 74 Saft     ", 1224,   6.7f,  6.2f,  5.6f,  4, 7.2f,   0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BML74, 0x8009, 0x00, "Battery HBL-04U", new Battery_Info("Mod 74 EVE      ", 1464,   7.4f,  6.2f,  5.6f,  4, 7.2f,   0f, 0 , BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BML75, 0x800a, 0x00, "Battery HBL-05 ", new Battery_Info("Mod 73S         ",  840,     11,  2.6f,  2.3f , 1, 3.6f,   0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BML75D, 0x800a, 0x00, "Battery HBL-05 ", new Battery_Info("Mod 73D         ", 1680,     22,  2.6f,  2.3f , 1, 3.6f,   0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM28, 0x800C, 0x00, "A-Cell Lithium ", new Battery_Info("Single Saft     ",  720,    3.2f,  3.1f,  2.8f, 1, 3.6f,   0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM29, 0x800C, 0x00, "A-Cell Lithium ", new Battery_Info("Double Saft     ",  912,    6.4f,  3.1f,  2.8f, 1, 3.6f,   0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM28, 0x800C, 0x00, "A-Cell Lithium ", new Battery_Info("Single EVE      ",  888,    3.2f,  3.1f,  2.8f, 1, 3.6f,   0f, 0 , BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM29, 0x800C, 0x00, "A-Cell Lithium ", new Battery_Info("Double EVE      ",  1248,   6.4f,  3.1f,  2.8f, 1, 3.6f,   0f, 0 , BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM29, 0x800C, 0x00, "A-Cell Lithium ", new Battery_Info("Double EVE-UDP  ",   416,   6.4f,  3.1f,  2.8f, 1, 3.6f,   0f, 0 , BATT_TYPE.EVE_UDP)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM75, 0x800D, 0xA0, "Batt HB-03U 17 ", new Battery_Info("Mod 75 Saft     ", 1392,    16, 3.1f,   2.8f , 1, 3.6f,   0f, 1, BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM75, 0x800D, 0xA0, "Batt HB-03U 17 ", new Battery_Info("Mod 75 EVE      ", 2352,    17, 3.1f,   2.8f , 1, 3.6f,   0f, 1, BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM74D, 0x800E, 0xA0, "Batt HB-03U 7,2", new Battery_Info("Mod 74D Saft    ",  912,    6.4f,  3.1f,  2.8f, 1, 3.6f,   0f, 1, BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM74D, 0x800E, 0xA0, "Batt HB-03U 7,2", new Battery_Info("Mod 74D EVE     ", 1248,    6.4f,  3.1f,  2.8f, 1, 3.6f,   0f, 1, BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM74S, 0x800F, 0xA0, "Batt HB-03U 3,6", new Battery_Info("Mod 74S Saft    ",  720,    3.2f,  3.1f,  2.8f, 1, 3.6f,   0f, 1, BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM74S, 0x800F, 0xA0, "Batt HB-03U 3,6", new Battery_Info("Mod 74S EVE     ",  888,    3.2f,  3.1f,  2.8f, 1, 3.6f,   0f, 1, BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM76, 0x8010, 0xA0, "Battery HB-04U ", new Battery_Info("Mod 76 Saft     ", 1224,   6.7f,  6.2f,  5.6f,  1, 7.2f,   0f, 1, BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM76, 0x8010, 0xA0, "Battery HB-04U ", new Battery_Info("Mod 76 EVE      ", 1464,   7.4f,  6.2f,  5.6f,  1, 7.2f,   0f, 1, BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM72H, 0x8011, 0x00, "Batt HB-03 17Ah", new Battery_Info("Mod 72 Saft     ", 1392,    16, 3.1f,   2.8f , 1, 3.6f,   0f, 3, BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM72E, 0x8011, 0x00, "Batt HB-03 19Ah", new Battery_Info("Mod 72 EVE      ", 2352,    17, 3.1f,   2.8f , 1, 3.6f,   0f, 3, BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM73, 0x8012, 0x00, "Batt HB-03 38Ah", new Battery_Info("Mod 73 EVE      ", 4152,    34, 3.1f,   2.8f , 1, 3.6f,   0f, 3, BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM73, 0x8012, 0x00, "Batt HB-03 38Ah", new Battery_Info("Mod 73 Saft     ", 2322,    30, 3.1f,   2.8f , 1, 3.6f,   0f, 3, BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM73, 0x8012, 0x00, "Batt HB-03 38Ah", new Battery_Info("Mod 73 Vitz     ", 2232,    34, 3.1f,   2.8f , 1, 3.6f,   0f, 3, BATT_TYPE.VITZ)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM75H, 0x8013, 0x00, "Bat HBL-03U 8,5", new Battery_Info("Mod 75 Saft     ", 1152,   6.7f, 3.1f,   2.8f , 1, 3.6f,   0f, 0 , BATT_TYPE.SAFT)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM75H, 0x8013, 0x00, "Bat HBL-03U 8,5", new Battery_Info("Mod 75 EVE      ", 1392,   7.4f, 3.1f,   2.8f , 1, 3.6f,   0f, 0 , BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BM75H, 0x8013, 0x00, "Bat HBL-03U 8,5", new Battery_Info("Mod 75 Vitz     ", 1152,   7.4f, 3.1f,   2.8f , 1, 3.6f,   0f, 0 , BATT_TYPE.VITZ)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BBC, 0xFF06, 0xC6, "C-Cell Lithium ", new Battery_Info("EVE             ", 1368,   7.4f, 3.1f,   2.8f, 1, 3.6f,   0f, 0 , BATT_TYPE.EVE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.BATT_BBC_UDP, 0xFF06, 0xC6, "C-Cell Lithium ", new Battery_Info("EVE-UDP         ",  960,   7.4f, 3.1f,   2.8f, 1, 3.6f,   0f, 0 , BATT_TYPE.EVE_UDP))
        };

        /// <summary>
        /// Non-battery modules stored in the same record type. Every row has BATT_TYPE.NONE and
        /// zero in the three voltage positions that the battery tables fill. Only the first number
        /// after the inner name, for example 144 for "Mod 40", and the seventh number can be
        /// non-zero. The seventh is 0f in both battery tables and is set here only for some LTE-NB
        /// and LTE-CatM1 rows, such as 9.72222f for "Mod 44". The rows are not sorted by code
        /// (0x9002 is followed by 0x9006 and then 0x9004), and many rows share a code, so a lookup
        /// must scan the table.
        /// </summary>
        public static VLASTNOSTIBATERII[] modulEEPROM = new VLASTNOSTIBATERII[] {
//                                                                                          Nom [mAh] | Max [V]  | Nom [V] | Cut [V] |            DC/DC [V]    | N_Sens|Lvl [V]| TYPE|
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_2G2GB, 0x9000, 0x80, "Modem 2G       ", new Battery_Info("Mod 40          ",  144,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_2G2GSB,0x9000, 0x80, "Modem 2G       ", new Battery_Info("Mod 46          ",   72,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_2G2GH, 0x9000, 0x80, "Modem 2G       ", new Battery_Info("Mod 49          ",   72,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4GE,   0x9001, 0x80, "Modem LTE-Cat1 ", new Battery_Info("Mod 41          ",  144,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4GEO,  0x9001, 0x80, "Modem LTE-Cat1 ", new Battery_Info("Mod 43E         ",  144,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4GU,   0x9001, 0x80, "Modem LTE-Cat1 ", new Battery_Info("Mod 43U         ",  144,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4GA,   0x9001, 0x80, "Modem LTE-Cat1 ", new Battery_Info("Mod 43A         ",  144,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4GB,   0x9001, 0x80, "Modem LTE-Cat1 ", new Battery_Info("Mod 48W         ",   96,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4MU,   0x9002, 0x00, "Modem LTE-CatM1", new Battery_Info("Mod 42U         ",    0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4MB,   0x9002, 0x00, "Modem LTE-CatM1", new Battery_Info("Mod 42          ",   72,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4MPA,  0x9006, 0x00, "Modem LTE-CatM1", new Battery_Info("Mod 42A         ",  360,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4MP,   0x9006, 0x00, "Modem LTE-CatM1", new Battery_Info("Mod 42P         ",  360,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_2GPA,  0x9004, 0x00, "Modem 2G       ", new Battery_Info("Mod 40A         ",  360,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_2GP,   0x9004, 0x00, "Modem 2G       ", new Battery_Info("Mod 40P         ",  360,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_2G41P, 0x9009, 0x00, "Modem 2G       ", new Battery_Info("Mod 41P         ",  360,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_2G41A, 0x9009, 0x00, "Modem 2G       ", new Battery_Info("Mod 41A         ",  360,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4GAW,  0x9007, 0x00, "Modem LTE-Cat1 ", new Battery_Info("Mod 43A-W       ",  360,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4GPW,  0x9007, 0x00, "Modem LTE-Cat1 ", new Battery_Info("Mod 43P-W       ",  360,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4GAE,  0x9007, 0x00, "Modem LTE-Cat1 ", new Battery_Info("Mod 47A-E       ",  600,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4GPE,  0x9007, 0x00, "Modem LTE-Cat1 ", new Battery_Info("Mod 47P-E       ",  600,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4GAU,  0x9007, 0x00, "Modem LTE-Cat1 ", new Battery_Info("Mod 47A-U       ",  600,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4GPU,  0x9007, 0x00, "Modem LTE-Cat1 ", new Battery_Info("Mod 47P-U       ",  600,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_NBA,   0x9005, 0x00, "Modem LTE-NB   ", new Battery_Info("Mod 44          ",   48,    0,       0,       0,       0,       0,     9.72222f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_NBP2K, 0x9005, 0x00, "Modem LTE-NB   ", new Battery_Info("Mod 44P2-K      ",   48,    0,       0,       0,       0,       0,     9.72222f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_NBA1E, 0x9005, 0x00, "Modem LTE-NB   ", new Battery_Info("Mod 45A1-E      ",   48,    0,       0,       0,       0,       0,     7.77778f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_NBA2E, 0x9005, 0x00, "Modem LTE-NB   ", new Battery_Info("Mod 45A2-E      ",   48,    0,       0,       0,       0,       0,     7.77778f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_NBP1E, 0x9005, 0x00, "Modem LTE-NB   ", new Battery_Info("Mod 45P1-E      ",   48,    0,       0,       0,       0,       0,     7.77778f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_NBP2E, 0x9005, 0x00, "Modem LTE-NB   ", new Battery_Info("Mod 45P2-E      ",   48,    0,       0,       0,       0,       0,     7.77778f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_NBA1C, 0x9005, 0x00, "Modem LTE-NB   ", new Battery_Info("Mod 45A1-C      ",   48,    0,       0,       0,       0,       0,     7.77778f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_NBA2C, 0x9005, 0x00, "Modem LTE-NB   ", new Battery_Info("Mod 45A2-C      ",   48,    0,       0,       0,       0,       0,     7.77778f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_NBP1C, 0x9005, 0x00, "Modem LTE-NB   ", new Battery_Info("Mod 45P1-C      ",   48,    0,       0,       0,       0,       0,     7.77778f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_NBP2C, 0x9005, 0x00, "Modem LTE-NB   ", new Battery_Info("Mod 45P2-C      ",   48,    0,       0,       0,       0,       0,     7.77778f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_NBAD,  0x9008, 0x00, "Modem LTE-NB   ", new Battery_Info("Mod 48A         ",   48,    0,       0,       0,       0,       0,     6.11111f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_NBPD,  0x9008, 0x00, "Modem LTE-NB   ", new Battery_Info("Mod 48P         ",   48,    0,       0,       0,       0,       0,     6.11111f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4MAE,  0x9008, 0x00, "Modem LTE-CatM1", new Battery_Info("Mod 48A-E       ",   48,    0,       0,       0,       0,       0,     7.77800f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4MPE,  0x9008, 0x00, "Modem LTE-CatM1", new Battery_Info("Mod 48P-E       ",   48,    0,       0,       0,       0,       0,     7.77800f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4MAC,  0x9008, 0x00, "Modem LTE-CatM1", new Battery_Info("Mod 48A-C       ",   48,    0,       0,       0,       0,       0,     7.77800f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_4MPC,  0x9008, 0x00, "Modem LTE-CatM1", new Battery_Info("Mod 48P-C       ",   48,    0,       0,       0,       0,       0,     7.77800f,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.DTG_INFO_M_NE,    0x9003, 0x00, "Modem LTE-NB   ", new Battery_Info("Mod 45E         ",   48,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_INDEXER_M_2GPA, 0x8C00, 0x00, "Indexer Module ", new Battery_Info("Mod 60          ",   48,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_INDEXER_M_4GEU, 0x8C00, 0x00, "Indexer Module ", new Battery_Info("Mod 65          ",   48,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_PWR1_M_4GEM2G, 0x9800, 0x00, "PWR1 Module    ", new Battery_Info("Mod 121A        ",    24,    0,       0,       0,       0,       0,       0,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_BARO_250MBAR, 0x9400, 0xEE, "Barometric Sens", new Battery_Info("Mod 100         ",    24,    0,       0,       0,       0,       0,       0,0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_SCR_M40, 0x8C01, 0xF9, "SCR Module     ", new Battery_Info("Mod 61A         ",     0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_NAMUR_M45, 0x8C02, 0xF0, "NAMUR Module   ", new Battery_Info("Mod 62A         ",     0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_EXT1_M130, 0x8C04, 0xF1, "EXT1 Module    ", new Battery_Info("Mod 130         ",     0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_EXT1_M130HF, 0x8C04, 0xF1, "EXT1 Module    ", new Battery_Info("Mod 130HF       ",     0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_TMR_M40, 0x8C05, 0x00, "TMR Module     ", new Battery_Info("Mod 63          ",     0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_EDT_M50,0x8C06, 0x00, "EDT Module     ", new Battery_Info("Mod 64          ",    72,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_AI_M500, 0x8802, 0xF4, "AI Module      ", new Battery_Info("Mod 112         ",     0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_AO_M600, 0x8803, 0xF5, "AO Module      ", new Battery_Info("Mod 113         ",     0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_AI4_M550, 0x8805, 0xF4, "AI4 Module     ", new Battery_Info("Mod 114         ",     0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_AMR_M700, 0x8806, 0x00, "AMR Module     ", new Battery_Info("Mod 115         ",     0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_COM1_M10, 0x8800, 0x00, "COM1 Module    ", new Battery_Info("Mod 110         ",    192,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_COM0_M200, 0x8401, 0x00, "COM0 Module    ", new Battery_Info("Mod 170         ",    192,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_PWR_M40, 0x8400, 0x00, "PWR2 Module    ", new Battery_Info("Mod 140         ",    600,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_PWR3_M40, 0x8402, 0x00, "PWR3 Module    ", new Battery_Info("Mod 141         ",      0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_PWR3_M40Z, 0x8402, 0x00, "PWR3 Module    ", new Battery_Info("Mod 141Z        ",    960,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_PWR4_M40, 0x8403, 0x00, "PWR4 Module    ", new Battery_Info("Mod 142A        ",     0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_PWR4M, 0x8403, 0x00, "PWR4 Module    ", new Battery_Info("Mod 142B        ",     0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_PWR4_M40Z, 0x8403, 0x00, "PWR4 Module    ", new Battery_Info("Mod 142AZ       ",    960,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_PWR4MZ, 0x8403, 0x00, "PWR4 Module    ", new Battery_Info("Mod 142BZ       ",    960,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_PWR4_M94A, 0x8403, 0x00, "PWR4 Module    ", new Battery_Info("Mod 94A         ",    960,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_KB_M10, 0x2000, 0x00, "Keyboard       ", new Battery_Info("Mod 80          ",  168,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_KB_M10INT, 0x2000, 0x00, "Keyboard_INT   ", new Battery_Info("Mod 35          ",  168,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_D24V_M2, 0xFF00, 0x00, "CPU Module     ", new Battery_Info("Mod 30A         ",     0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE)),
            new VLASTNOSTIBATERII(TYP_MODULE_INFO.TAC_I_B24V_M15, 0xFF02, 0x00, "I/O Board 2    ", new Battery_Info("Mod 92A         ",     0,    0,       0,       0,       0,       0,       0,       0, BATT_TYPE.NONE))
        };
    }
}
