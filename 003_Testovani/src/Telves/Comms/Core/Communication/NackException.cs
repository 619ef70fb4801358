using System;
using Telves.Comms.Core.Drivers.PelmelioII;

namespace Telves.Comms.Core.Communication
{
    /// <summary>
    /// Přístroj žádost odmítl (NACK); Code je kód chyby z odpovědi.
    /// </summary>
    public class NackException : Exception
    {
        public TYPEERRORCOMMUNICATION Code;

        public NackException(TYPEERRORCOMMUNICATION code)
            : base("NACK " + (Enum.IsDefined(typeof(TYPEERRORCOMMUNICATION), code) ? code.ToString() : ((int)code).ToString()))
        {
            Code = code;
        }
    }
}
