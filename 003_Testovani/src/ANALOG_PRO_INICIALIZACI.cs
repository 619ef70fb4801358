/*
 * Holds one device's flag, address, port, name, serial number, type and data object, and builds a
 * short text label from name, address and serial number.
 */
using System;
using Telves.Comms.Core.Enums;
using static Telves.Comms.Core.DataFabric.PARAM;

namespace Testovani
{
    public class ANALOG_PRO_INICIALIZACI
    {
        public bool JeCidlo;
        public byte AdresaZarizeni;
        public ZARIZENIPORT PortZarizeni;
        public string Nazev;
        public UInt32 VyrobniCislo;
        public Int32 TypCidla;
        public OBJEKTDATA Objekt;

        public override string ToString()
        {
            // A null Nazev concatenates as empty, so the label then starts with ", adr=".
            return Nazev + ", adr=" + AdresaZarizeni.ToString() + ", v.c=" + VyrobniCislo.ToString();
        }
    }
}
