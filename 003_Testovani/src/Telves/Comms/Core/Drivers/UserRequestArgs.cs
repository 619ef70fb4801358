using System;

namespace Telves.Comms.Core.Drivers
{
    /// <summary> Druh zprávy ovladače pro obsluhu (PARAM.UserRequest). </summary>
    public enum TYPEMESSAGE
    {
        Progress,
        ErrorMessage,
        QueueOperation,
        QueueData,
    }

    /// <summary> Chyba komunikace, ke které zpráva patří. </summary>
    public enum CommErrorEvent
    {
        None,
        Timeout,
        Nack,
        Close,
    }

    /// <summary> Odpověď obsluhy: opakovat, nebo operaci vzdát. </summary>
    public enum EventReturn
    {
        Fail,
        Retry,
    }

    /// <summary> Průběh delší operace (DataObject zprávy Progress). </summary>
    public class ProgressInfo
    {
        public uint TotalSteps;
        public uint ActualStep;
        public int Percent;
        public string Action = "";
    }

    public class MyProgressChangedEventArgs : EventArgs
    {
        public TYPEMESSAGE TypeMessage;
        public CommErrorEvent TypeCommError = CommErrorEvent.None;
        public string StringCommError = "";
        public object DataObject;
    }

    public interface IDeviceDriver
    {
        void Connect();
        void Restart();
        void Break_Operation(object sender);
    }
}
