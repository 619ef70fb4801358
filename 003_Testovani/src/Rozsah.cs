using System;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace Testovani
{
    /// <summary>
    /// Value type with four text fields in fixed order; all stay as strings, so no number parsing
    /// or range check happens here.
    /// </summary>
    public struct Rozsah
    {
        /// <summary>
        /// Dolní mez degradovaného rozsahu
        /// </summary>
        public string dolniMez;
        /// <summary>
        /// Horní mez degradovaného rozsahu
        /// </summary>
        public string horniMez;
        /// <summary>
        /// Třída přesnosti
        /// </summary>
        public string tridaPresnosti;
        /// <summary>
        /// Popis rozsahu v degradačním protokolu
        /// </summary>
        public string poznamka;
        /// <summary>
        /// Ze vstupního řetězce se vytvoří struktura s příslušnými položkami
        /// </summary>
        /// <param name="text">Jednotlivé položky oddělené středníkem</param>
        public Rozsah(string text)
        {
            try
            {
                // Fields beyond the fourth are ignored; fewer than four throw IndexOutOfRange and
                // a null text throws NullReference, both rethrown below as one generic exception.
                string[] rozdeleni = text.Split(';');
                dolniMez = rozdeleni[0];
                horniMez = rozdeleni[1];
                tridaPresnosti = rozdeleni[2];
                poznamka = rozdeleni[3];
            }
            catch
            {
                // The original exception is dropped, so callers see only this message.
                throw new Exception("Spatny format rozsahu pro degradaci cidel");
            }
        }
        /// <summary>
        /// Vrací pouze poznámku, že by v datagridviewech listboxech a dalších
        /// nedocházelo k zobrazení názvu třídy a fully qualifited name struktury
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Can be null if the struct was created with the default constructor.
            return poznamka;
        }
    }
}
