using System;

namespace Telves.Comms.Core.DataFabric
{
    /// <summary>
    /// Datum a čas přístroje v 6 bajtech: rok-2000, měsíc, den, hodina, minuta, sekunda
    /// (stejně jako je zapisuje PELMELIO.Pelmelio.SetDateTime).
    /// </summary>
    public class DATETIMEFabric
    {
        public const int Size = 6;

        static readonly DateTime Pocatek = new DateTime(2000, 1, 1);

        private DateTime cas;
        /// <summary>Přístroj přechází na letní čas.</summary>
        public bool isActiveDST;
        /// <summary>Čas je letní (o hodinu napřed proti zimnímu).</summary>
        public bool isSummerDST;

        public DATETIMEFabric(DateTime cas)
        {
            this.cas = cas;
        }

        /// <summary>Čte 6 bajtů od offsetu; neplatné datum (např. samé nuly) dává DateTime.MinValue.</summary>
        public DATETIMEFabric(byte[] buff, int offset)
        {
            if (buff == null || buff.Length < offset + Size) throw new ArgumentException("Krátký buffer pro datum a čas.");
            try
            {
                cas = new DateTime(2000 + buff[offset], buff[offset + 1], buff[offset + 2], buff[offset + 3], buff[offset + 4], buff[offset + 5]);
            }
            catch (ArgumentOutOfRangeException)
            {
                cas = DateTime.MinValue;
            }
        }

        /// <summary>Místní čas PC s příznaky letního času podle časového pásma PC.</summary>
        public static DATETIMEFabric Now
        {
            get
            {
                DateTime ted = DateTime.Now;
                return new DATETIMEFabric(ted)
                {
                    isActiveDST = TimeZoneInfo.Local.SupportsDaylightSavingTime,
                    isSummerDST = TimeZoneInfo.Local.IsDaylightSavingTime(ted)
                };
            }
        }

        /// <summary>Sekundy od 1.1.2000 v zimním čase (letní čas se při aktivním přechodu odečte).</summary>
        public long TotalsSeconds
        {
            get { return (long)(cas - Pocatek).TotalSeconds - (isActiveDST && isSummerDST ? 3600 : 0); }
        }

        public int Second
        {
            get { return cas.Second; }
        }

        public DATETIMEFabric AddSeconds(double value)
        {
            return new DATETIMEFabric(cas.AddSeconds(value));
        }

        public DateTime GetDateTime()
        {
            return cas;
        }

        /// <summary>Zapíše datum a čas do 6 bajtů od offsetu; neplatné datum (MinValue) jako samé nuly.</summary>
        public void GetBytes(byte[] buff, int offset)
        {
            if (cas == DateTime.MinValue)
            {
                Array.Clear(buff, offset, Size);
                return;
            }
            buff[offset] = (byte)(cas.Year - 2000);
            buff[offset + 1] = (byte)cas.Month;
            buff[offset + 2] = (byte)cas.Day;
            buff[offset + 3] = (byte)cas.Hour;
            buff[offset + 4] = (byte)cas.Minute;
            buff[offset + 5] = (byte)cas.Second;
        }

        public string ToString(string format)
        {
            return cas.ToString(format);
        }

        public override string ToString()
        {
            return cas.ToString();
        }
    }
}
