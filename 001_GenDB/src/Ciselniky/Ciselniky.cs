namespace Ciselniky
{
    /// <summary>Přenosové rychlosti portů; hodnota je rychlost v Bd.</summary>
    public enum enBaud : uint
    {
        Bd2400 = 2400,
        Bd115200 = 115200
    }

    /// <summary>
    /// Kódy kláves, které tester vrací při čtení klávesnice (jeden bit na klávesu, S1 až S6).
    /// </summary>
    public enum KeyboardKeys
    {
        Enter = 0x01,   // S1
        ESC = 0x02,     // S2
        Left = 0x04,    // S5
        Up = 0x08,      // S4
        Right = 0x10,   // S3
        Down = 0x20     // S6
    }

    // BIN0..BIN7: stavy kanálů 0..7 pro DMUXNastav (B_OFF = 0 vypnuto, B_ON = 1 zapnuto, další
    // pojmenované polohy následují za hodnotami, které testy u kanálu zadávají číslem) a bity
    // slova pro BINNastav (ON = 1 << n, OFF = 0, _N = N).
    public static class BIN0
    {
        public const ushort B_OFF = 0, B_ON = 1, JB_NOT_ZAT = 2;
        public const ushort OFF = 0, ON = 1 << 0;
        public const ushort _1 = 1, _2 = 2, _17 = 17, _18 = 18, _22 = 22, _2065 = 2065;
    }
    public static class BIN1
    {
        public const ushort B_OFF = 0, B_ON = 1, JB_X = 2;
        public const ushort ON = 1 << 1;
    }
    public static class BIN2
    {
        public const ushort B_OFF = 0, RTS_X = 3, RTS_MIN = 4, JB_X = 5;
        public const ushort ON = 1 << 2;
    }
    public static class BIN3
    {
        public const ushort B_OFF = 0, B_ON = 1;
        public const ushort ON = 1 << 3;
    }
    public static class BIN4
    {
        public const ushort B_OFF = 0, B_ON = 1, PPZ3_X = 2;
    }
    public static class BIN5
    {
        public const ushort B_OFF = 0, B_ON = 1, RTS_OFF = 2;
    }
    public static class BIN6
    {
        public const ushort B_OFF = 0;
    }
    public static class BIN7
    {
        public const ushort B_OFF = 0, B_ON = 1, AVADD_ON = 2, RTS_MAX = 4;
    }
}
