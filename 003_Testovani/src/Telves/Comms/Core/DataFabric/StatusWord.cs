using System;
using System.Collections.Generic;

namespace Telves.Comms.Core.DataFabric
{
    /// <summary>Jeden bit stavového slova přístroje.</summary>
    public class StatusBit
    {
        public int PoradiBitu;
        public bool Stav;

        /// <summary>Popis bitu pro hlášení obsluze.</summary>
        public string NazevLng
        {
            get { return "Status bit " + PoradiBitu; }
        }
    }

    /// <summary>
    /// Okamžitý stav přístroje (64 bitů). states má všechny bity, errors jen nastavené bity.
    /// </summary>
    public class StatusWord : ICloneable
    {
        UInt64 slovo;
        public List<StatusBit> states = new List<StatusBit>();
        public List<StatusBit> errors = new List<StatusBit>();

        public StatusWord(UInt64 w64)
        {
            this.w64 = w64;
        }

        /// <summary>Stavové slovo; zápis znovu sestaví states a errors.</summary>
        public UInt64 w64
        {
            get { return slovo; }
            set
            {
                slovo = value;
                states = new List<StatusBit>();
                errors = new List<StatusBit>();
                for (int i = 0; i < 64; i++)
                {
                    StatusBit bit = new StatusBit { PoradiBitu = i, Stav = ((value >> i) & 1) != 0 };
                    states.Add(bit);
                    if (bit.Stav) errors.Add(bit);
                }
            }
        }

        public object Clone()
        {
            return new StatusWord(w64);
        }
    }
}
