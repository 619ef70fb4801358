using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Zavady
{
    /// <summary>
    /// Zápis závady přístroje u operace. Program běží v režimu XML, proto se závada přidá do
    /// tabulky C_ZAVADA v souboru data\Zavady.xml (STAV 0 = neopraveno).
    /// </summary>
    public class FormZavada : Form
    {
        readonly int id_operace;
        readonly string vyrC;
        readonly TextBox txtDil = new TextBox();
        readonly TextBox txtPopis = new TextBox();

        public FormZavada(int id_operace, string vyrC)
        {
            this.id_operace = id_operace;
            this.vyrC = vyrC;

            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(420, 190);
            Controls.Add(new Label { Text = "Výrobní číslo: " + vyrC, Left = 10, Top = 12, Width = 400 });
            Controls.Add(new Label { Text = "Díl:", Left = 10, Top = 42, Width = 90 });
            txtDil.SetBounds(100, 40, 310, 20);
            Controls.Add(new Label { Text = "Popis závady:", Left = 10, Top = 72, Width = 90 });
            txtPopis.Multiline = true;
            txtPopis.SetBounds(100, 70, 310, 70);
            Controls.AddRange(new Control[] { txtDil, txtPopis });
            Button btnUloz = new Button { Text = "Uložit", Left = 254, Top = 152, Width = 75 };
            Button btnZrus = new Button { Text = "Zrušit", Left = 335, Top = 152, Width = 75, DialogResult = DialogResult.Cancel };
            btnUloz.Click += BtnUloz_Click;
            Controls.AddRange(new Control[] { btnUloz, btnZrus });
            AcceptButton = btnUloz;
            CancelButton = btnZrus;
        }

        private void BtnUloz_Click(object sender, EventArgs e)
        {
            // A description is required, but Díl may be left empty.
            if (string.IsNullOrWhiteSpace(txtPopis.Text))
            {
                MessageBox.Show("Zadejte popis závady.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The file is resolved under the program's startup folder.
            Uloz(Application.StartupPath + @"\data\Zavady.xml", id_operace, vyrC, txtDil.Text, txtPopis.Text);
            // The dialog closes with OK only after Uloz returns. An exception while saving leaves
            // the dialog open.
            DialogResult = DialogResult.OK;
        }

        /// <summary> Přidá závadu do tabulky C_ZAVADA v souboru. </summary>
        static void Uloz(string soubor, int id_operace, string vyrC, string dil, string popis)
        {
            // The columns are defined before reading, so the table has its schema even when the
            // file does not exist yet. The argument order of Rows.Add below must match the column
            // order here.
            DataTable t = new DataTable("C_ZAVADA");
            t.Columns.Add("STAV", typeof(int));
            t.Columns.Add("DATCAS", typeof(DateTime));
            t.Columns.Add("PRACOVNIK", typeof(string));
            t.Columns.Add("ID_OPERACE", typeof(int));
            t.Columns.Add("VYR_C", typeof(string));
            t.Columns.Add("DIL", typeof(string));
            t.Columns.Add("POPIS_ZAVADY", typeof(string));
            if (File.Exists(soubor)) t.ReadXml(soubor);
            t.Rows.Add(0, DateTime.Now, GenDB.DB.Pracovnik, id_operace, vyrC, dil, popis);
            // The whole file is rewritten on each save, with its schema, and includes all rows
            // read back from it.
            t.WriteXml(soubor, XmlWriteMode.WriteSchema);
        }
    }
}
