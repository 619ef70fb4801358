namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Odkud se berou hesla a klíče při parametrizaci.
    /// </summary>
    public enum EnumSourcePasswordsKeys
    {
        FW_HIE_FILE
    }
}
