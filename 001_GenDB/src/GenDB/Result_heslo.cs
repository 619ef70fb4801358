namespace GenDB
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Result of a password check; values are explicit, so their numbers are fixed.
    /// </summary>
    public enum Result_heslo
    {
        ok = 0,
        err = -1,
        nic = -2
    }
}
