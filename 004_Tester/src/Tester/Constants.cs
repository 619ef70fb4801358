namespace Tester
{
    /// <summary>
    /// Routes, relays and voltages of the elcorLite LTE Cat1 fixture (used as C.X). DK is the idle
    /// route: NC on the MUX channels, 0 on the DMUX channels.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Values 229 to 242 lie above every channel route in DMUX0..DMUX7 (highest 228) and below
        /// DMUX.CH0DIS (243), so they match none of those constants.
        /// </summary>
        public const ushort DMUX0AI1 = 229;
        public const ushort DMUX0BAUT_BACKUP = 230;
        /// <summary>
        /// The idle DMUX route is 0 (the _0 value), not the NC route 11 of the DMUX classes.
        /// </summary>
        public const ushort DMUX0DK = 0;
        public const ushort DMUX1CTS_GPS = 231;
        public const ushort DMUX1DK = 0;
        public const ushort DMUX1DSR_GPS = 232;
        /// <summary>
        /// A route keeps one value on every channel: _RS232 is 233 on DMUX1, DMUX4 and DMUX5, and
        /// DT is 234 on DMUX2, DMUX3 and DMUX6.
        /// </summary>
        public const ushort DMUX1_RS232 = 233;
        public const ushort DMUX2DK = 0;
        public const ushort DMUX2DT = 234;
        public const ushort DMUX2U_R2 = 235;
        public const ushort DMUX2VDD_BACKUP = 236;
        public const ushort DMUX3BUTTON = 237;
        public const ushort DMUX3DK = 0;
        public const ushort DMUX3DT = 234;
        public const ushort DMUX3U_38 = 238;
        public const ushort DMUX3VDD_EXT = 239;
        public const ushort DMUX4DK = 0;
        public const ushort DMUX4DTR_GPS = 240;
        public const ushort DMUX4RTS_GPS = 241;
        public const ushort DMUX4_RS232 = 233;
        public const ushort DMUX5CTS_GPS = 231;
        public const ushort DMUX5DK = 0;
        public const ushort DMUX5_RS232 = 233;
        public const ushort DMUX6DK = 0;
        public const ushort DMUX6DT = 234;
        public const ushort DMUX6U_AKU = 242;
        public const ushort DMUX7BUTTON = 237;
        public const ushort DMUX7DK = 0;
        public const ushort DMUX7VDD_EXT = 239;
        /// <summary>
        /// Each BINPIN value is a single bit (1, 2, 4 ... 512), so relays can be combined with |
        /// into one mask.
        /// </summary>
        public const BINPIN K10_UBAT = (BINPIN)1;
        public const BINPIN K1_UBAT = (BINPIN)2;
        public const BINPIN K9_P5 = (BINPIN)4;
        public const MUX0 MUX0DK = MUX0.NC;
        /// <summary>
        /// Fixture MUX values 1851 to 1866 lie above the shared MUX._n values (1826 to 1832). DT is
        /// 1855 and _RS232 is 1853 on every channel that has them.
        /// </summary>
        public const MUX0 MUX0U_ACC = (MUX0)1851;
        public const MUX0 MUX0_AI1 = (MUX0)1852;
        public const MUX1 MUX1DK = MUX1.NC;
        public const MUX1 MUX1_RS232 = (MUX1)1853;
        public const MUX1 MUX1_RS232_GPS = (MUX1)1854;
        public const MUX2 MUX2DK = MUX2.NC;
        public const MUX2 MUX2DT = (MUX2)1855;
        public const MUX2 MUX2_GPS_RST = (MUX2)1856;
        public const MUX2 MUX2_TOPENI = (MUX2)1857;
        public const MUX3 MUX3DK = MUX3.NC;
        public const MUX3 MUX3DT = (MUX3)1855;
        public const MUX3 MUX3U_38 = (MUX3)1858;
        public const MUX3 MUX3U_BAT = (MUX3)1859;
        public const MUX4 MUX4DK = MUX4.NC;
        public const MUX4 MUX4_RS232 = (MUX4)1853;
        public const MUX4 MUX4_RS232_DTR = (MUX4)1860;
        public const MUX4 MUX4_RS232_RTS = (MUX4)1861;
        public const MUX5 MUX5CTS_GPS = (MUX5)1862;
        public const MUX5 MUX5DK = MUX5.NC;
        public const MUX5 MUX5DT = (MUX5)1855;
        public const MUX5 MUX5_RS232 = (MUX5)1853;
        public const MUX6 MUX6DK = MUX6.NC;
        public const MUX6 MUX6DT = (MUX6)1855;
        public const MUX6 MUX6U_AKU = (MUX6)1863;
        public const MUX6 MUX6_AI18 = (MUX6)1864;
        public const MUX7 MUX7BUTTON = (MUX7)1865;
        public const MUX7 MUX7DK = MUX7.NC;
        public const MUX7 MUX7_VDD_EXT = (MUX7)1866;
        public const BINPIN P1_3V_VYP_MOD = (BINPIN)8;
        public const BINPIN S33_MOD_POW = (BINPIN)16;
        public const BINPIN S34_MEXT = (BINPIN)128;
        public const BINPIN S77_P3 = (BINPIN)256;
        public const BINPIN S78_MODEM = (BINPIN)512;
        public const double U_BAT = 3.5;
        public const double nap_parazity = 0;
        public const double naskok_kal_zdroje = 5.0;
    }
}
