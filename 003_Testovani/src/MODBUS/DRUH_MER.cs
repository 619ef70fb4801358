namespace MODBUS
{
    /// <summary>
    /// Druh mereni: bity masky, kterou FStartMereniModbus (funkce 0x45) spousti mereni v modulech.
    /// </summary>
    public enum DRUH_MER : byte
    {
        CteniProduAI = 0x01,
    }
}
