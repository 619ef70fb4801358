namespace Telves.Comms.Core.DataFabric
{
    /// <summary>Chybový bajt přístroje (odpověď příkazu 10 protokolu 5 Toshiba, registr rd9).</summary>
    public struct ID8_6
    {
        public byte rd9;
    }
}
