namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Index bajtu ve výsledku testu pamětí (VYROBNI_PRIKAZ/OPERACE_TYP TEST_PAMETI); bajt 0 je FRAM,
    /// RAM je jen v odpovědi delší než 15 bajtů.
    /// </summary>
    public enum FLASH_BIT
    {
        SPI_FLASH = 1,
        INT_FLASH = 2,
        RAM = 15
    }
}
