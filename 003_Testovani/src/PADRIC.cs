using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Usb;

namespace Testovani
{
    /// <summary>
    /// Pojezd přípravku (PADRIC) na lince Modbus RTU. Holding registry: 0 příkaz (0 stop, 1 nahoru, 2 dolů),
    /// 1 dráha [mm], 2 rychlost [mm/s], 3 stav (bity eStatus). Příkaz se zapisuje spolu s dráhou a rychlostí.
    /// </summary>
    public class PADRIC
    {
        public enum eSmer
        {
            UP = 1,
            DOWN = 2
        }

        /// <summary>Bity stavového registru.</summary>
        public enum eStatus
        {
            Pohyb,
            HorniKoncak,
            DolniKoncak,
            PoruchaPohonu
        }

        const int RegPrikaz = 0;
        const int RegStav = 3;
        /// <summary>Rezerva k době jízdy (dráha / rychlost), než se posun prohlásí za neukončený [ms].</summary>
        const int RezervaMs = 5000;

        readonly USB usb;
        readonly int adresa;

        public PADRIC(USB usb, int adresa)
        {
            this.usb = usb;
            this.adresa = adresa;
        }

        /// <summary>Ujede dráhu [mm] rychlostí [mm/s] směrem smer a čeká, až pojezd stojí (i na koncáku).</summary>
        public void Posun(int draha, int rychlost, eSmer smer)
        {
            Zapis(RegPrikaz, (ushort)smer, (ushort)draha, (ushort)rychlost);
            long limit = 1000L * draha / Math.Max(rychlost, 1) + RezervaMs;
            Stopwatch sw = Stopwatch.StartNew();
            while (JeBit(Status(), eStatus.Pohyb))
            {
                if (sw.ElapsedMilliseconds > limit) throw new Exception("Padric: posun neskončil do " + limit + " ms");
                Thread.Sleep(100);
            }
        }

        public void Stop()
        {
            Zapis(RegPrikaz, 0, 0, 0);
        }

        public ushort Status()
        {
            byte[] data;
            MODBUS.Modbus.CtiRegModbus(usb, out data, adresa, RegStav, 1, false, 3);
            return (ushort)(data[0] << 8 | data[1]);
        }

        public bool StatusIsHorniKoncak()
        {
            return JeBit(Status(), eStatus.HorniKoncak);
        }

        public bool StatusIsDolniKoncak()
        {
            return JeBit(Status(), eStatus.DolniKoncak);
        }

        /// <summary>Jména nastavených bitů stavu.</summary>
        public string[] StatusStr()
        {
            ushort stav = Status();
            return Enum.GetValues(typeof(eStatus)).Cast<eStatus>().Where(b => JeBit(stav, b)).Select(b => b.ToString()).ToArray();
        }

        static bool JeBit(ushort stav, eStatus bit)
        {
            return (stav >> (int)bit & 1) != 0;
        }

        void Zapis(int reg, params ushort[] hodnoty)
        {
            byte[] data = hodnoty.SelectMany(h => new[] { (byte)(h >> 8), (byte)h }).ToArray();
            MODBUS.Modbus.ZapisRegModbus(usb, data, adresa, reg, hodnoty.Length, 3);
        }
    }
}
