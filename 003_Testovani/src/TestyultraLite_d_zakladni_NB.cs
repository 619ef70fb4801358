/*
 * Holds constants for ultraLite_d_zakladni_NB: a communication repeat count, a list index, an
 * attempt limit and a module info address.
 */
using Tester;
using Myarray;
using KeyManager;


namespace Testovani
{
    static partial class Testy
    {

        public static partial class ultraLite_d_zakladni_NB
        {
            private const byte repeatCom = 30;
            private const int MspListIndex = 574;
            private const int maxPokusu = 20;
            private const ushort ADDR_MODULE_INFO = 0x19C0;

        }
    }
}
