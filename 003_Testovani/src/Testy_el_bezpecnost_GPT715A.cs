/*
 * Holds a single static USB field for the el_bezpecnost_GPT715A test class.
 */
using System.IO.Ports;
using System.Windows.Forms;
using Ciselniky;
using Usb;
using Tester;

namespace Testovani {
    internal static partial class Testy
    {
        public static partial class el_bezpecnost_GPT715A
        {
            static USB usb;
        }
    }
}
