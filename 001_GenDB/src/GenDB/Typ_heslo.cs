namespace GenDB
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Role types; None is fixed at 999, apart from the first four numbered 0 to 3; later roles follow None.
    /// </summary>
    public enum Typ_heslo
    {
        Admin,
        Power,
        SQL,
        Helios,
        None = 999,
        SERVIS,
        l1,
        Opravar,
        Destruct
    }
}
