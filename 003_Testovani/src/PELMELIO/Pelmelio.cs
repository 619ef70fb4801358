using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ModbusPPZ;
using Myarray;
using Usb;
using global::Telves.Comms.Core.Drivers.PelmelioII;
using global::Telves.Comms.Core.Communication;
using global::Telves.Comms.Core.DataFabric;
using global::Telves.Comms.Core.Enums;
using global::Telves.Comms.Core.Protocols;
using static global::Telves.Comms.Core.DataFabric.PARAM;

namespace PELMELIO
{
    /// <summary>
    /// Protokol PELMELIO 2 k pristroji po lince Usb.USB. Ramec sklada a rozklada
    /// Telves.Comms.Core.Protocols.PelmelioIIProtocol (tentyz ramec jako
    /// ModbusDevice.SendRecPelmelio2, skupina v hlavicce). Data dotazu ProtPelmelio: uroven hesla
    /// (HESLO_ELG, 1 bajt) a data; NACK nese v prvnim bajtu kod chyby (TYPEERRORCOMMUNICATION).
    /// </summary>
    internal static partial class Pelmelio
    {
        public delegate void Monitor(string txt);
        public static Monitor monitor;

        public static CRYPTED_ELG isCrypted = CRYPTED_ELG.Unknown;
        public static uint Elcor3_VyrobniCisloDesky = 0;

        /// <summary>Skupina, v niz ModbusDevice.SendRecPelmelio2 tuneluje Modbus (jeji MSGNO 0x80).</summary>
        internal const PacketGroup SKUPINA_MODBUS = (PacketGroup)0x80;

        #region Ramec PELMELIO 2
        static void Vypis(string smer, byte[] buf, int pocet)
        {
            if (monitor != null) monitor("\r\nPELMELIO " + smer + ": " + (pocet > 0 ? BitConverter.ToString(buf, 0, pocet) : ""));
        }

        /// <summary>Prijme ramec od 0x02 po 0x0D (bajty pred 0x02 zahodi) do timeout ms.</summary>
        internal static byte[] Prijmi(USB usb, long timeout)
        {
            return Prijmi(kus => { int k = 0; usb.ReadBuf(kus, ref k); return k; }, timeout);
        }

        /// <summary>Ramec ze spojeni (GPRS); vyprseni ReadTimeout proudu = zatim nic neprislo.</summary>
        static byte[] Prijmi(Stream proud, long timeout)
        {
            return Prijmi(kus => { try { return proud.Read(kus, 0, kus.Length); } catch (IOException) { return 0; } }, timeout);
        }

        static byte[] Prijmi(Func<byte[], int> cti, long timeout)
        {
            byte[] ramec = new byte[4096];
            int n = 0;
            byte[] kus = new byte[4096];
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeout && (n == 0 || ramec[n - 1] != 0x0D))
            {
                int k = cti(kus);
                if (k == 0) { Thread.Sleep(2); continue; }
                for (int i = 0; i < k && (n == 0 || ramec[n - 1] != 0x0D) && n < ramec.Length; i++)
                    if (n > 0 || kus[i] == 0x02) ramec[n++] = kus[i];
            }
            Vypis("RX", ramec, n);
            if (n == 0) throw new Exception("Nepřišla odpověď protokolu PELMELIO 2");
            return ramec.Take(n).ToArray();
        }

        internal static void Posli(USB usb, PelmelioIIRequestBase dotaz)
        {
            byte[] ramec = new PelmelioIIProtocol().PackToProtocolPacket(dotaz, false);
            usb.PurgeTxRx();
            usb.WriteBuf(ramec, ramec.Length);
            Vypis("TX", ramec, ramec.Length);
        }

        static void Posli(Stream proud, PelmelioIIRequestBase dotaz)
        {
            byte[] ramec = new PelmelioIIProtocol().PackToProtocolPacket(dotaz, false);
            proud.Write(ramec, 0, ramec.Length);
            Vypis("TX", ramec, ramec.Length);
        }

        internal static PelmelioIIRequestBase Dotaz(byte[] data, PacketGroup skupina, int destAdr, int destPort)
        {
            PelmelioIIRequestBase dotaz = new PelmelioIIRequestBase(data, skupina);
            dotaz.DestinationAddress = new byte[] { (byte)destAdr, (byte)(destAdr >> 8) };
            dotaz.DestinationPort = (byte)destPort;
            return dotaz;
        }

        /// <summary>Modbus tunelem: dotaz a odpoved jako ModbusDevice.SendRecPelmelio2 (data bez hlavicky).</summary>
        internal static byte[] SendRecPelmelio2(USB usb, int destAdr, int destPort, byte[] data, long timeout)
        {
            PosliTunel(usb, destAdr, destPort, data);
            return PrijmiTunel(usb, timeout);
        }

        internal static void PosliTunel(USB usb, int destAdr, int destPort, byte[] data)
        {
            Posli(usb, Dotaz(data, SKUPINA_MODBUS, destAdr, destPort));
        }

        internal static byte[] PrijmiTunel(USB usb, long timeout)
        {
            return new PelmelioIIProtocol().UnpackFromProtocolPacket(Prijmi(usb, timeout), SKUPINA_MODBUS, false);
        }
        #endregion

        #region Dotaz ve skupine
        /// <summary>
        /// Posle dotaz skupiny group a vrati data odpovedi. Chybejici ci poskozenou odpoved zkusi
        /// znovu (pokusy), NACK vyhodi hned jako "fce ProtPelmelio(KOD (GROUP 0xGG))".
        /// </summary>
        public static byte[] ProtPelmelio(USB usb, PacketGroup group, HESLO_ELG heslo, byte[] Data = null, long timeout = 1000, long pokusy = 1)
        {
            return ProtPelmelio(dotaz => Posli(usb, dotaz), () => Prijmi(usb, timeout), group, heslo, Data, pokusy);
        }

        /// <summary>Tyz dotaz po spojeni s pristrojem (GPRS, NetworkStream).</summary>
        public static byte[] ProtPelmelio(Stream proud, PacketGroup group, HESLO_ELG heslo, byte[] Data = null, long timeout = 1000, long pokusy = 1)
        {
            return ProtPelmelio(dotaz => Posli(proud, dotaz), () => Prijmi(proud, timeout), group, heslo, Data, pokusy);
        }

        static byte[] ProtPelmelio(Action<PelmelioIIRequestBase> posli, Func<byte[]> prijmi, PacketGroup group, HESLO_ELG heslo, byte[] Data, long pokusy)
        {
            if (Data == null) Data = new byte[0];
            byte[] data = new byte[Data.Length + 1];
            data[0] = (byte)heslo;
            Buffer.BlockCopy(Data, 0, data, 1, Data.Length);
            string skupina = " (GROUP 0x" + ((int)group).ToString("X2") + ")";

            string chyba = "";
            for (long i = 0; i < Math.Max(pokusy, 1); i++)
            {
                try
                {
                    posli(Dotaz(data, group, 1, 0));
                    return new PelmelioIIProtocol().UnpackFromProtocolPacket(prijmi(), group, false);
                }
                catch (NackException ex)
                {
                    string kod = Enum.IsDefined(typeof(TYPEERRORCOMMUNICATION), ex.Code) ? ex.Code.ToString() : "NEZNAMACHYBA";
                    throw new Exception("fce ProtPelmelio(" + kod + skupina + ")");
                }
                catch (Exception ex)
                {
                    chyba = ex.Message;
                }
            }
            throw new Exception("fce ProtPelmelio(" + chyba + skupina + ")");
        }
        #endregion

        #region Vyrobni prikazy (skupina 5)
        /// <summary>Vyrobni prikaz (2 bajty) s parametrem (2 bajty, nizsi prvni).</summary>
        public static byte[] Protokol5Toshiba(USB usb, VYROBNI_PRIKAZ prikaz, int parametr)
        {
            return Prikaz(usb, prikaz, BitConverter.GetBytes((ushort)parametr), 1000, 1);
        }

        /// <summary>Vyrobni prikaz s parametrem float (4 bajty).</summary>
        public static byte[] Protokol5Toshiba(USB usb, VYROBNI_PRIKAZ prikaz, float parametr)
        {
            return Prikaz(usb, prikaz, BitConverter.GetBytes(parametr), 1000, 1);
        }

        /// <summary>Vyrobni prikaz zadany cislem; odpoved je testovaci zaznam TEST_PROT5 (flags 4 bajty, pak po bajtu).</summary>
        public static TEST_PROT5 Protokol5Toshiba(USB usb, int prikaz)
        {
            byte[] odp = Protokol5Toshiba(usb, (VYROBNI_PRIKAZ)prikaz);
            if (odp.Length < 7) throw new Exception("fce Protokol5Toshiba(Length < 7)");
            TEST_PROT5 zaznam;
            zaznam.flags = BitConverter.ToUInt32(odp, 0);
            zaznam.keyboard = odp[4];
            zaznam.ext_pwr = odp[5];
            zaznam.disp_radic = odp[6];
            return zaznam;
        }

        public static byte[] Protokol5Toshiba(USB usb, VYROBNI_PRIKAZ prikaz, long timeout = 1000, long pokusy = 1)
        {
            return Prikaz(usb, prikaz, new byte[0], timeout, pokusy);
        }

        static byte[] Prikaz(USB usb, VYROBNI_PRIKAZ prikaz, byte[] parametr, long timeout, long pokusy)
        {
            byte[] data = new byte[parametr.Length + 2];
            data[0] = (byte)prikaz;
            data[1] = (byte)((int)prikaz >> 8);
            Buffer.BlockCopy(parametr, 0, data, 2, parametr.Length);
            return ProtPelmelio(usb, PacketGroup.ProcedureCommandsGroup, HESLO_ELG.Prazdne, data, timeout, pokusy);
        }

        /// <summary>Vyrobni prikaz cislem; vraci prvni bajt odpovedi.</summary>
        public static int Protokol5Toshiba1(USB usb, long prikaz)
        {
            byte[] odp = Protokol5Toshiba(usb, (VYROBNI_PRIKAZ)prikaz);
            if (odp.Length == 0) throw new Exception("fce Protokol5Toshiba1(Length == 0)");
            return odp[0];
        }
        #endregion

        #region Prikazy pristroji
        /// <summary>Skupiny paketu pod jmeny, ktera pouzivaji nektere testy.</summary>
        public static class Packets
        {
            public const PacketGroup AUTENTIZACE_UZIVATELE_2 = PacketGroup.KEYS_AND_PASSWORDS;
            public const PacketGroup CTENI_OBECNE = PacketGroup.ReadRaw_142;
            public const PacketGroup PROC_SN = PacketGroup.ID;
        }

        /// <summary>Nazvy pristroju podle verze OEM (nazev v INI je velkymi pismeny).</summary>
        public static readonly Dictionary<OEM_Version, string> nazvyOEM_pristroj =
            Enum.GetValues(typeof(OEM_Version)).Cast<OEM_Version>().ToDictionary(v => v, v => v.ToString().ToUpper());

        /// <summary>Verze OEM k nazvu pristroje; neznamy nazev = PELMELIO.</summary>
        public static OEM_Version getOEM(string nazev)
        {
            foreach (var pair in nazvyOEM_pristroj)
                if (pair.Key != OEM_Version.NEZNAMY && pair.Value == nazev) return pair.Key;
            return OEM_Version.PELMELIO;
        }

        public static void ResetToshiba(USB usb)
        {
            ProtPelmelio(usb, PacketGroup.VyrobReset, HESLO_ELG.Prazdne, null, 1000, 1);
        }

        /// <summary>Nulovani archivu vybranych maskou (bity archivu, 2 bajty).</summary>
        public static void NulovaniArchivu(USB usb, long maska)
        {
            ProtPelmelio(usb, PacketGroup.PERMANENT, HESLO_ELG.Uplne, BitConverter.GetBytes((ushort)maska), 3500, 3);
        }

        /// <summary>Zapis hesla cislo id (napr. 801 = servisni).</summary>
        public static void WritePassword(USB usb, int id, byte[] heslo)
        {
            byte[] data = new byte[heslo.Length + 2];
            MyArray.UInt16ToBuff(data, 0, (ushort)id);
            Buffer.BlockCopy(heslo, 0, data, 2, heslo.Length);
            ProtPelmelio(usb, PacketGroup.KEYS_AND_PASSWORDS, HESLO_ELG.Uplne, data, 3500, 3);
        }

        /// <summary>Uzivatelske (800) nebo servisni (801) heslo.</summary>
        public static void WriteHeslo(USB usb, bool servisni, byte[] heslo)
        {
            WritePassword(usb, servisni ? 801 : 800, heslo);
        }

        public static void WriteEncryptionKeys(USB usb, byte[] klice)
        {
            ProtPelmelio(usb, PacketGroup.KEYS, HESLO_ELG.Uplne, klice, 3500, 3);
        }

        /// <summary>EEPROM ve skupine Registers: operace (0 cti, 1 zapis, 2 cti 1-Wire), zarizeni, adresa (2), pocet.</summary>
        static byte[] EEPROM(USB usb, byte operace, int zarizeni, int adresa, int pocet, byte[] zapis, long pokusy)
        {
            byte[] data = new byte[5 + (zapis == null ? 0 : zapis.Length)];
            data[0] = operace;
            data[1] = (byte)zarizeni;
            MyArray.UInt16ToBuff(data, 2, (ushort)adresa);
            data[4] = (byte)pocet;
            if (zapis != null) Buffer.BlockCopy(zapis, 0, data, 5, zapis.Length);
            return ProtPelmelio(usb, PacketGroup.Registers, HESLO_ELG.Uplne, data, 3500, pokusy);
        }

        public static void ReadEEPROM(USB usb, out byte[] data, int zarizeni, int adresa, long pokusy, int pocet)
        {
            data = EEPROM(usb, 0, zarizeni, adresa, pocet, null, pokusy);
        }

        /// <summary>Zapise pocet bajtu z data; vraci odpoved pristroje.</summary>
        public static byte[] WriteEEPROM(USB usb, byte[] data, int zarizeni, int adresa, long pokusy, int pocet)
        {
            return EEPROM(usb, 1, zarizeni, adresa, pocet, data.Take(pocet).ToArray(), pokusy);
        }

        public static void ReadEEPROM_1W_DATA(USB usb, out byte[] data, int zarizeni, int adresa, int pocet, long pokusy)
        {
            data = EEPROM(usb, 2, zarizeni, adresa, pocet, null, pokusy);
        }

        public static void ZapisStavOutToshiba(USB usb, byte vystup, bool zapnuto)
        {
            ProtPelmelio(usb, PacketGroup.OutputGroup, HESLO_ELG.Prazdne, new byte[] { vystup, (byte)(zapnuto ? 1 : 0) }, 1000, 3);
        }

        public static void WriteStatusToshiba(USB usb, Param_NV.STATUSPARAM status)
        {
            Prikaz(usb, VYROBNI_PRIKAZ.SET_OPER_STATE, BitConverter.GetBytes((int)status), 1000, 3);
        }

        /// <summary>Data modulu v slotech pristroje.</summary>
        public static byte[] ReadMODULY(USB usb)
        {
            return ProtPelmelio(usb, PacketGroup.ATTRIBUTE, HESLO_ELG.Prazdne, null, 3500, 3);
        }

        /// <summary>
        /// Uroven hesla pro sifrovany pristroj: poprve zjisti, zda pristroj prijme sifrovany dotaz
        /// (NACK = nesifrovany), vysledek drzi isCrypted do dalsiho testu.
        /// </summary>
        public static HESLO_ELG GetCryptLevel(USB usb)
        {
            if (isCrypted == CRYPTED_ELG.Unknown)
            {
                try
                {
                    ProtPelmelio(usb, PacketGroup.Echo, HESLO_ELG.Uplne, null, 1000, 3);
                    isCrypted = CRYPTED_ELG.Elcor3;
                }
                catch (Exception ex)
                {
                    if (!ex.Message.StartsWith("fce ProtPelmelio(") || ex.Message.Contains("odpověď") || ex.Message.Contains("znak")) throw;
                    isCrypted = CRYPTED_ELG.None;
                }
            }
            return isCrypted == CRYPTED_ELG.Elcor3 ? HESLO_ELG.Uplne : HESLO_ELG.Prazdne;
        }
        #endregion

        #region Konstanty, vyrobni informace a statusy
        /// <summary>Systemove konstanty pristroje (blok CONST).</summary>
        public static SYSTEMDATAKONST ReadSYSTEMDATAKONST(USB usb)
        {
            return new SYSTEMDATAKONST(ProtPelmelio(usb, PacketGroup.CONST, HESLO_ELG.Prazdne, null, 3500, 3));
        }

        /// <summary>Vyrobni informace ze skupiny group (VYR_INFO, ReadVyrInfo, PartnerReadVyrInfo ...).</summary>
        public static VyrobniInformaceFabric ReadVyrInfo(USB usb, PacketGroup group = PacketGroup.VYR_INFO)
        {
            return new VyrobniInformaceFabric(ProtPelmelio(usb, group, HESLO_ELG.Prazdne, null, 3500, 3));
        }

        public static void WriteVyrInfo(USB usb, VyrobniInformaceFabric vyrInfo, PacketGroup group = PacketGroup.VYR_INFO)
        {
            ProtPelmelio(usb, group, HESLO_ELG.Uplne, vyrInfo.Serialize(), 3500, 3);
        }

        /// <summary>
        /// Okamzite statusy pristroje (OkamzityStatus systemovych konstant: nizsich 32 bitu
        /// STATUSOKAMZITY, vyssich 32 bitu STATUSOKAMZITY2). Vraci nazvy nastavenych bitu, ktere jsou
        /// v maskach (oddelene carkou); prazdny text = zadny z nich neni nastaven.
        /// </summary>
        public static string ReadStatusyOkamzity(USB usb, Param_NV.STATUSOKAMZITY maska, Param_NV.STATUSOKAMZITY2 maska2)
        {
            UInt64 status = ReadSYSTEMDATAKONST(usb).OkamzityStatus.w64;
            List<string> nazvy = NazvyBitu(typeof(Param_NV.STATUSOKAMZITY), (uint)status & (uint)maska);
            nazvy.AddRange(NazvyBitu(typeof(Param_NV.STATUSOKAMZITY2), (uint)(status >> 32) & (uint)maska2));
            return string.Join(", ", nazvy);
        }

        /// <summary>Nazev kazdeho nastaveneho bitu: prvni clen vyctu s touto hodnotou (jinak cislo bitu).</summary>
        static List<string> NazvyBitu(Type vycet, uint bity)
        {
            List<string> nazvy = new List<string>();
            for (int i = 0; i < 32; i++)
            {
                uint bit = 1u << i;
                if ((bity & bit) == 0) continue;
                var clen = vycet.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                    .FirstOrDefault(f => unchecked((uint)Convert.ToInt32(f.GetValue(null))) == bit);
                nazvy.Add(clen != null ? clen.Name : "BIT" + i);
            }
            return nazvy;
        }
        #endregion

        #region Parametry a okamzite hodnoty
        /// <summary>Heslo pro pristroj ELCOR3 (sifrovany) uplne, jinak prazdne.</summary>
        static HESLO_ELG Heslo(SYSTEMDATAKONST konst)
        {
            return konst.Umi_ELCOR3 ? HESLO_ELG.Uplne : HESLO_ELG.Prazdne;
        }

        /// <summary>Strom parametru pristroje: pocet bajtu bloku PARAM (DevField.ALL_DEV_FLDS = cely blok).</summary>
        public static TreeStructure ReadParam(USB usb, int pocet, SYSTEMDATAKONST konst)
        {
            return new TreeStructure(ProtPelmelio(usb, PacketGroup.PARAM, Heslo(konst), BitConverter.GetBytes((ushort)pocet), 3500, 3), konst);
        }

        /// <summary>Zapise parametry ze souboru DT (.par) prikazem WRITE_PARAM (vsechny parametry).</summary>
        public static void WriteParam(USB usb, string soubor)
        {
            byte[] strom = new TreeStructure(soubor).Serialize();
            byte[] data = new byte[strom.Length + 2];
            data[0] = (byte)COMMAND.WRITE_PARAM;
            data[1] = (byte)SUB_COMMAND.ALL_PARAMS;
            Buffer.BlockCopy(strom, 0, data, 2, strom.Length);
            ProtPelmelio(usb, PacketGroup.PrikazyDoFabriky, HESLO_ELG.Uplne, data, 3500, 3);
        }

        /// <summary>Vyrobni cislo modulu (zarizeni typu typ) v souboru parametru; soubor se prepise.</summary>
        public static void ParamSetModuly(string soubor, TYP typ, uint vyrobniCislo)
        {
            ContentDT dt = ContentDT.Load(soubor);
            TreeStructure strom = new TreeStructure(dt.Get(PacketGroup.PARAM), null);
            TLAKELGASDATA modul = strom.FindZarizeni(typ) as TLAKELGASDATA;
            if (modul == null) throw new Exception("fce ParamSetModuly(v parametrech není modul " + typ + ")");
            modul.VyrobniCislo = vyrobniCislo;
            dt.zapisBlok(PacketGroup.PARAM, strom.Serialize());
            File.WriteAllBytes(soubor, dt.GetLastStream().ToArray());
        }

        /// <summary>Velicina s oznacenim (napr. "p1", "DO1"); null, kdyz ji pristroj nema.</summary>
        public static VELICINADATA NajdiOznaceni(TreeStructure param, string oznaceni)
        {
            return param.ListOfVeliciny(v => v.Oznaceni == oznaceni).FirstOrDefault();
        }

        /// <summary>Okamzite hodnoty vsech velicin stromu param (blok Cyklicka_data).</summary>
        public static ActualStructure ReadOkamHodnoty(USB usb, TreeStructure param, int pokusy = 1)
        {
            return new ActualStructure(ProtPelmelio(usb, PacketGroup.Cyklicka_data, HESLO_ELG.Prazdne, null, 3500, pokusy), param);
        }

        static double Hodnota(ActualStructure okam, Func<VELICINADATA, bool> podminka, int poradi, string popis)
        {
            ActualNodeStructure uzel = okam.Nodes.Where(n => podminka(n.Velicina)).Skip(poradi - 1).FirstOrDefault();
            if (uzel == null) throw new Exception("Přístroj nemá veličinu " + popis);
            return uzel.Value;
        }

        public static double ActualValueByOznaceni(ActualStructure okam, string oznaceni)
        {
            return Hodnota(okam, v => v.Oznaceni == oznaceni, 1, oznaceni);
        }

        /// <summary>Hodnota veliciny typu typ s cislem cislo.</summary>
        public static double ActualValue(ActualStructure okam, TYP typ, int cislo)
        {
            return Hodnota(okam, v => v.Typ == typ && v.Cislo == cislo, 1, typ + " " + cislo);
        }

        public static double ActualValue(ActualStructure okam, int typ, int cislo)
        {
            return ActualValue(okam, (TYP)typ, cislo);
        }

        /// <summary>Hodnota prvni veliciny typu typ meneni ze vstupu vstup.</summary>
        public static double ActualValueByVstup(ActualStructure okam, TYP typ, int vstup)
        {
            return ActualValueByVstupPoradi(okam, typ, vstup, 1);
        }

        /// <summary>Hodnota poradi-te (od 1) veliciny typu typ meneni ze vstupu vstup.</summary>
        public static double ActualValueByVstupPoradi(ActualStructure okam, TYP typ, int vstup, int poradi)
        {
            return Hodnota(okam, v => v.Typ == typ && v.Vstup == vstup, poradi, typ + " vstup " + vstup + " (" + poradi + ".)");
        }

        /// <summary>Nastavi hodnotu veliciny: prikaz PACKET_OPERATION_SET_ACTUAL_VALUE, Typ (2), Cislo, hodnota (double).</summary>
        static void ZapisHodnotu(USB usb, VELICINADATA velicina, double hodnota, HESLO_ELG heslo)
        {
            byte[] data = new byte[2 + 3 + 8];
            data[0] = (byte)COMMAND.PACKET_OPERATION_SET_ACTUAL_VALUE;
            data[1] = (byte)SUB_COMMAND.NONE;
            MyArray.UInt16ToBuff(data, 2, (ushort)velicina.Typ);
            data[4] = velicina.Cislo;
            Buffer.BlockCopy(BitConverter.GetBytes(hodnota), 0, data, 5, 8);
            ProtPelmelio(usb, PacketGroup.PrikazyDoFabriky, heslo, data, 3500, 3);
        }

        public static void WriteValueByOznaceni(USB usb, TreeStructure param, string oznaceni, double hodnota)
        {
            VELICINADATA velicina = NajdiOznaceni(param, oznaceni);
            if (velicina == null) throw new Exception("Přístroj nemá veličinu " + oznaceni);
            ZapisHodnotu(usb, velicina, hodnota, HESLO_ELG.Uplne);
        }

        /// <summary>Vynuluje vsechny citace (CITACDATA, CITACKORDATA) stromu param.</summary>
        public static void NulujCitace(USB usb, SYSTEMDATAKONST konst, TreeStructure param)
        {
            foreach (VELICINADATA citac in param.ListOfVeliciny(v => v is CITACDATA || v is CITACKORDATA))
                ZapisHodnotu(usb, citac, 0, Heslo(konst));
        }

        /// <summary>Diagnostika z tovarniho archivu (skupina HW_IB_DIAG).</summary>
        public static DiagnosticsStructure ReadArchiveTovarni(USB usb, SYSTEMDATAKONST konst)
        {
            return new DiagnosticsStructure(ProtPelmelio(usb, PacketGroup.HW_IB_DIAG, Heslo(konst), null, 3500, 3));
        }
        #endregion

        #region Datum a cas
        static DateTime? datCasGlobal = null;

        /// <summary>Datum a cas pristroje (skupina Registers, operace 3).</summary>
        public static DATETIMEFabric ReadDatCas(USB usb)
        {
            byte[] odp = ProtPelmelio(usb, PacketGroup.Registers, HESLO_ELG.Prazdne, new byte[] { 3 }, 1000, 3);
            return new DATETIMEFabric(odp, 0);
        }

        public static void ReadDatCas(USB usb, out DATETIMEFabric datCas)
        {
            datCas = ReadDatCas(usb);
        }

        public static void ReadDatCasTimer(USB usb, out DATETIMEFabric datCas)
        {
            datCas = ReadDatCas(usb);
        }

        /// <summary>Zapise datum a cas posunute o posun sekund (skupina Registers, operace 4).</summary>
        public static void WriteDatCas(USB usb, DATETIMEFabric datCas, long posun = 0)
        {
            DATETIMEFabric cas = datCas.AddSeconds(posun);
            byte[] data = new byte[1 + DATETIMEFabric.Size];
            data[0] = 4;
            cas.GetBytes(data, 1);
            ProtPelmelio(usb, PacketGroup.Registers, HESLO_ELG.Uplne, data, 1000, 3);
            datCasGlobal = cas.GetDateTime();
        }

        /// <summary>Heslo odvozene z casu pristroje: cislice ddMMyyHHmm v ASCII, delka = 10.</summary>
        public static void HesloPelmelio(DATETIMEFabric datCas, byte[] heslo, ref int delka)
        {
            byte[] znaky = System.Text.Encoding.ASCII.GetBytes(datCas.ToString("ddMMyyHHmm"));
            Buffer.BlockCopy(znaky, 0, heslo, 0, znaky.Length);
            delka = znaky.Length;
        }

        /// <summary>Zapomene datum a cas zapsane do predchoziho pristroje.</summary>
        public static void ClearDatCasGlobal()
        {
            datCasGlobal = null;
        }

        /// <summary>Datum a cas do 6 bajtu od n: rok-2000, mesic, den, hodina, minuta, sekunda; n se posune.</summary>
        public static void SetDateTime(byte[] buf, ref int n, DateTime cas)
        {
            buf[n++] = (byte)(cas.Year - 2000);
            buf[n++] = (byte)cas.Month;
            buf[n++] = (byte)cas.Day;
            buf[n++] = (byte)cas.Hour;
            buf[n++] = (byte)cas.Minute;
            buf[n++] = (byte)cas.Second;
        }
        #endregion

        #region Kontrolni soucty a licence
        /// <summary>Soucet bajtu od (vcetne) do (bez) modulo 256.</summary>
        public static byte CRCSum(byte[] Buff, int od, int po)
        {
            byte suma = 0;
            for (int i = od; i < po; i++) suma += Buff[i];
            return suma;
        }

        /// <summary>Cte skutecny klic HASP (AHoHASP.HASP.HaspInfo).</summary>
        public static void RealHASP()
        {
            AHoHASP.HASP.Login();
        }

        /// <summary>
        /// Licence zustava v platnosti: zadny falesny klic se nevytvari, cte se skutecny klic HASP
        /// stejne jako RealHASP.
        /// </summary>
        public static void FakeHASP()
        {
            AHoHASP.HASP.Login();
        }
        #endregion
    }
}
