namespace LibFTDI
{
    /// <summary>
    /// Počet bajtů registru Modbus, jak ho předávají volání čtení registrů.
    /// </summary>
    public static class BytuRegistru
    {
        public const int Bytu2 = 2;
    }
}
