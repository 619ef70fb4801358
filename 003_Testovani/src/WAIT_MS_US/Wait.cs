using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace WAIT_MS_US
{
    /// <summary>
    /// Cekani v ms/s. Behem cekani se zpracovavaji zpravy okna (Application.DoEvents), takze okno
    /// reaguje a tlacitko Stop lze stisknout.
    /// </summary>
    public class Wait
    {
        public void ms(long ms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                long zbyva = ms - sw.ElapsedMilliseconds;
                if (zbyva > 0) Thread.Sleep(zbyva > 10 ? 10 : (int)zbyva);
            }
            while (sw.ElapsedMilliseconds < ms);
        }

        public void s(long s)
        {
            ms(s * 1000);
        }
    }
}
