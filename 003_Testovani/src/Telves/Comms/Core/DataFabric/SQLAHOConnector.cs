using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Telves.Comms.Core.Enums;

namespace Telves.Comms.Core.DataFabric
{
    /// <summary>
    /// Uložená konfigurace přístrojů v SQL (spojení programu GenDB.DB.Con, nebo zadaný connection string).
    /// Tabulka AHO_DEVICES: řádek na uložení přístroje, sloupce VYR_C (int), Datum (datetime), Content
    /// (varbinary, obsah DT jako ContentDT.GetLastStream) a sloupce nastavení (Zakazka, PRACOVNIK, VC_Pr ...).
    /// Bez spojení nejsou žádné záznamy a nic se neuloží.
    /// </summary>
    public class SQLAHOConnector
    {
        const string Tabulka = "AHO_DEVICES";

        readonly int timeout;
        readonly string connectionString;

        public List<AHODevice> Devices = new List<AHODevice>();

        /// <summary>timeout příkazů [s] (0 = 120 s jako ostatní dotazy programu); prázdný connectionString = GenDB.DB.Con.</summary>
        public SQLAHOConnector(int timeout, string connectionString)
        {
            this.timeout = timeout == 0 ? 120 : timeout;
            this.connectionString = connectionString;
        }

        SqlConnection Spojeni()
        {
            return string.IsNullOrEmpty(connectionString) ? GenDB.DB.Con : new SqlConnection(connectionString);
        }

        SqlCommand Prikaz(SqlConnection con, string sql)
        {
            if (con.State != ConnectionState.Open) con.Open();
            return new SqlCommand(sql, con) { CommandTimeout = timeout };
        }

        /// <summary>Načte do Devices uložení přístroje vyrC (s neprázdnou zakázkou jen té zakázky), od nejstaršího.</summary>
        public void ParseNastaveni(uint vyrC, string zakazka)
        {
            Devices.Clear();
            SqlConnection con = Spojeni();
            if (con == null) return;
            SqlCommand cmd = Prikaz(con, "SELECT * FROM " + Tabulka + " WHERE VYR_C = @VYR_C" + (string.IsNullOrEmpty(zakazka) ? "" : " AND Zakazka = @Zakazka") + " ORDER BY Datum");
            cmd.Parameters.AddWithValue("@VYR_C", (long)vyrC);
            if (!string.IsNullOrEmpty(zakazka)) cmd.Parameters.AddWithValue("@Zakazka", zakazka);
            DataTable tab = new DataTable();
            new SqlDataAdapter(cmd).Fill(tab);
            foreach (DataRow radek in tab.Rows)
            {
                AHODevice device = new AHODevice
                {
                    Datum = radek["Datum"] == DBNull.Value ? DateTime.MinValue : (DateTime)radek["Datum"],
                    content = radek["Content"] as byte[],
                };
                foreach (DataColumn sloupec in tab.Columns)
                    if (sloupec.ColumnName != "Content") device.nastaveni[sloupec.ColumnName] = radek[sloupec];
                Devices.Add(device);
            }
        }

        /// <summary>
        /// Uloží obsah DT přístroje s nastavením. Hodnoty nastavení jsou zapsané jako literály SQL (text v apostrofech
        /// se zdvojenými apostrofy, čísla bez nich); ukládají se jako parametry. false bez spojení.
        /// </summary>
        public bool SaveContent(uint vyrC, Dictionary<string, string> nastaveni, ContentDT content)
        {
            SqlConnection con = Spojeni();
            if (con == null) return false;
            string[] sloupce = nastaveni.Keys.ToArray();
            SqlCommand cmd = Prikaz(con, "INSERT INTO " + Tabulka + " (VYR_C, Datum, Content" + string.Concat(sloupce.Select(s => ", [" + s + "]")) +
                ") VALUES (@VYR_C, @Datum, @Content" + string.Concat(sloupce.Select((s, i) => ", @p" + i)) + ")");
            cmd.Parameters.AddWithValue("@VYR_C", (long)vyrC);
            cmd.Parameters.AddWithValue("@Datum", DateTime.Now);
            cmd.Parameters.Add("@Content", SqlDbType.VarBinary, -1).Value = content.GetLastStream().ToArray();
            for (int i = 0; i < sloupce.Length; i++) cmd.Parameters.AddWithValue("@p" + i, Literal(nastaveni[sloupce[i]]));
            return cmd.ExecuteNonQuery() == 1;
        }

        static object Literal(string hodnota)
        {
            if (hodnota == null) return DBNull.Value;
            if (hodnota.Length >= 2 && hodnota[0] == '\'' && hodnota[hodnota.Length - 1] == '\'')
                return hodnota.Substring(1, hodnota.Length - 2).Replace("''", "'");
            return hodnota == "" ? (object)DBNull.Value : hodnota;
        }
    }

    /// <summary>Jedno uložení přístroje: datum, nastavení (sloupce řádku) a obsah DT.</summary>
    public class AHODevice
    {
        public DateTime Datum;
        public Dictionary<string, object> nastaveni = new Dictionary<string, object>();
        public byte[] content;
        public ContentDT contentDT;
        public PARAM.TreeStructure treeStructure;
        public PARAM.SYSTEMDATAKONST constParam;

        /// <summary>
        /// Rozebere uložený obsah DT: selective jen konstanty a strom parametrů, jinak i klíče a hesla.
        /// Bez obsahu zůstane contentDT prázdný.
        /// </summary>
        public ContentDT ParseContent(bool selective)
        {
            contentDT = content == null ? new ContentDT() : ContentDT.Load(new MemoryStream(content));
            contentDT.Parse(selective ? DT_Type.PARAMETER : DT_Type.EXTERNAL_DT);
            constParam = contentDT.constParam;
            treeStructure = contentDT.treeStructure;
            return contentDT;
        }
    }
}
