namespace GenDB
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Role types; None is fixed at 999, apart from the others numbered 0 to 3.
    /// </summary>
    public enum Typ_heslo
    {
        Admin,
        Power,
        SQL,
        Helios,
        None = 999
    }
}
