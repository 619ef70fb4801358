namespace Telves.Comms.Core.Logs
{
    public delegate void UserLogWritten(string message);

    /// <summary>
    /// Záznam komunikace ovladače (text a surové rámce).
    /// </summary>
    public interface ILogger
    {
        void WriteLog(string message);
        void WriteLog(byte[] data, string prefix);
    }
}
