/*
 * Declares one constant, repeatCom, set to 30, for the elcorLite_d_zakladni_modA partial class.
 */
using FTD2XX_NET;

using Ciselniky;


namespace Testovani
{
    partial class Testy
    {

        public static partial class elcorLite_d_zakladni_modA
        {
            #region DEFINICE

            private const byte repeatCom = 30;
            #endregion
        }
    }
}
