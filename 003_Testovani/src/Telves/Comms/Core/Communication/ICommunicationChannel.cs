namespace Telves.Comms.Core.Communication
{
    /// <summary>
    /// Rozhraní, kterým jdou byty k přístroji (např. sériový port).
    /// </summary>
    public interface ICommunicationInterface
    {
        bool IsOpen { get; }
        void Open();
        void Close();
        void Write(byte[] data);
        /// <summary> Přečte, co už přišlo (nejvýše buf.Length bytů); nečeká. </summary>
        int Read(byte[] buf);
        int BytesToRead { get; }
        void DiscardInBuffer();
        /// <summary> doba čekání na odpověď [ms] </summary>
        int ReadTimeout { get; }
    }

    /// <summary>
    /// Komunikační kanál ovladače přístroje.
    /// </summary>
    public interface ICommunicationChannel
    {
        ICommunicationInterface CommunicationInterface { get; }
        void Connect();
        void Disconnect();
    }
}
