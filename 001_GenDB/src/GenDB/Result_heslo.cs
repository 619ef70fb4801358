/*
 * Result codes where ok is zero and every other case is negative; CHYBA and Error alias err, and
 * OK aliases ok.
 */
namespace GenDB
{
    using System.Runtime.CompilerServices;

    public enum Result_heslo
    {
        ok = 0,
        err = -1,
        nic = -2,
        CHYBA = err,
        ZRUSIT = -3,
        Close = -4,
        Combobox = -5,
        Error = err,
        OK = ok
    }
}
