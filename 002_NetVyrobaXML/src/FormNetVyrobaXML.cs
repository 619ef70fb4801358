/*
 * Hosts the main MDI window. The constructor applies the UI language stored under the current
 * user's registry key before the menus are built. The menu handlers open child forms, the help
 * PDF, a label-printer choice and the language switch. The field form holds the one MDI child
 * opened by the test or modem-communication item, and each of these handlers disposes the previous
 * child before creating its own. Child icons are taken from DB.Images at the index given by the
 * Tag of the clicked menu item. Language choice goes through JazykRW, which either records a
 * choice in the registry or ticks the matching menu item.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

using GenDB;
using RWREG;
using Myarray;
using Testovani;
using Tester;

namespace NetVyrobaXML
{
    public partial class FormNetVyrobaXML : Form
    {
        /// <summary>
        /// The one MDI child opened by the test or modem-communication item; it is null until the
        /// first one opens, and forms from the manual control item are never kept here.
        /// </summary>
        private Form form;

        public FormNetVyrobaXML()
        {
            // Defaults to en-US when the value is absent. The culture is set on the thread before
            // InitializeComponent, so the Properties.Resources texts given to the menu items are
            // looked up in that language.
            string jazyk = Convert.ToString(RWReg.ReadRegCurrUser("Jazyk", "en-US"));
            CultureInfo lang = new CultureInfo(jazyk);
            Thread.CurrentThread.CurrentCulture = lang;
            Thread.CurrentThread.CurrentUICulture = lang;

            InitializeComponent();
            Text = Text + " (ver. " + Application.ProductVersion + ")";
            DB.ImageList = imageList1;

            // Given a culture code, JazykRW only ticks the English or Czech item; any other stored
            // value is overwritten with en-US in the registry.
            JazykRW(jazyk);
        }

        private void FormNetVyroba_Load(object sender, EventArgs e)
        {
            MyArray.SetCulture();
            MyArray.SetKlavesnice("English");
            // Opens the test form at startup; the menu item is passed as sender because the
            // handler reads its Tag, "2", to pick the icon.
            ToolStripMenuItemTest_Click(toolStripMenuItemTest, new EventArgs());
        }

        private void FormNetVyroba_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Ends the message loop, which also closes manual control windows that are not MDI
            // children.
            Application.Exit();
        }

        private void ToolStripMenuItemTest_Click(object sender, System.EventArgs e)
        {
            ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
            try
            {
                // Disposing the previous child closes it, so at most one test or communication
                // child exists at a time.
                if (form != null) form.Dispose();
                form = new FormTest();
                form.MdiParent = this;
                form.Icon = MyArray.GetIcon(DB.Images[Convert.ToInt32(tsmi.Tag)]);
                form.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, NetVyrobaXML.Properties.Resources.ToolStripMenuItemTest_Click, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void ToolStripMenuItemROvladaniPPZ148_Click(object sender, System.EventArgs e)
        {
            ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
            try
            {
                // Asks for the service password. CHYBA does nothing more, ZRUSIT shows an error,
                // and any other result opens the manual control form.
                switch (DB.Heslo(Typ_heslo.SERVIS))
                {
                    case Result_heslo.CHYBA:
                        break;
                    case Result_heslo.ZRUSIT:
                        MessageBox.Show(NetVyrobaXML.Properties.Resources.ToolStripMenuItemROvladaniPPZ148_Click1, NetVyrobaXML.Properties.Resources.ToolStripMenuItemROvladaniPPZ148_Click2, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    default:
                        // A local form, not an MDI child and not stored in the field, so each
                        // click opens another separate window.
                        FormRucniOvladani form = new FormRucniOvladani();
                        form.Icon = MyArray.GetIcon(DB.Images[Convert.ToInt32(tsmi.Tag)]);
                        form.Show();
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, NetVyrobaXML.Properties.Resources.ToolStripMenuItemROvladaniPPZ148_Click3, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void ToolStripMenuNapoveda_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The PDF is looked for next to the executable; a missing file is reported through
                // the catch below, with the full path in the message.
                string path = Application.StartupPath + @"\NetVyroba.pdf";

                if (!File.Exists(path))
                    throw new Exception(NetVyrobaXML.Properties.Resources.ToolStripMenuNapoveda_Click1 + " ( " + path + ")");

                System.Diagnostics.Process.Start(path);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, NetVyrobaXML.Properties.Resources.ToolStripMenuNapoveda_Click2 + " (NetVyroba.pdf)", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void tiskarnaStitkuToolStripMenuItem_Click(object sender, EventArgs e)
        {
            String nazevTiskarny = TiskSestav.Tisk.GetPrinter("Stitek", true);
        }

        private void modemCommunicationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
            try
            {
                // Any frmMon of the current child is disposed as well; the child's kind is told
                // apart by comparing its full type name string.
                if (form != null)
                {
                    if (form.GetType().ToString() == @"Testovani.FormTest" && ((FormTest)form).frmMon != null)
                        ((FormTest)form).frmMon.Dispose();
                    if (form.GetType().ToString() == @"Testovani.FormTestKomunikace" && ((FormTestKomunikace)form).frmMon != null)
                        ((FormTestKomunikace)form).frmMon.Dispose();
                    form.Dispose();
                }

                form = new FormTestKomunikace();
                form.MdiParent = this;
                // This item has no Tag in the designer; Convert.ToInt32 turns null into 0, so
                // image 0 is used.
                form.Icon = MyArray.GetIcon(DB.Images[Convert.ToInt32(tsmi.Tag)]);
                form.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, NetVyrobaXML.Properties.Resources.modemCommunicationToolStripMenuItem_Click, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        private void languageToolStripMenuItem_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Clicking the language that is already ticked does nothing; otherwise all ticks are
            // cleared, so only the clicked item ends up ticked.
            if (!((ToolStripMenuItem)e.ClickedItem).Checked)
            {
                foreach (ToolStripMenuItem tsmi in languageToolStripMenuItem.DropDownItems)
                {
                    tsmi.Checked = false;
                }
                ((ToolStripMenuItem)e.ClickedItem).Checked = true;
                // A menu item's ToString gives its displayed, localized text, which is why JazykRW
                // matches both the English and the Czech names. The running window keeps its
                // culture, because the registry value is read only in the constructor.
                JazykRW(e.ClickedItem.ToString());
                MessageBox.Show(NetVyrobaXML.Properties.Resources.languageToolStripMenuItem_DropDownItemClicked);
            }
        }

        /// <summary>
        /// A language name from the menu is written to the registry as a culture code, while a
        /// culture code read at startup ticks item 0 for en-US or item 1 for cs-CZ. Any other
        /// string resets the registry to en-US; a stored "de-DE", for example, is replaced.
        /// </summary>
        private void JazykRW(String jazyk)
        {
            if (jazyk == "English" || jazyk == "Angličtina")
                RWReg.WriteRegCurrUser("Jazyk", "en-US");
            else if (jazyk == "Czech" || jazyk == "Čeština")
                RWReg.WriteRegCurrUser("Jazyk", "cs-CZ");
            else if (jazyk == "en-US")
                ((ToolStripMenuItem)languageToolStripMenuItem.DropDownItems[0]).Checked = true;
            else if (jazyk == "cs-CZ")
                ((ToolStripMenuItem)languageToolStripMenuItem.DropDownItems[1]).Checked = true;
            else
                RWReg.WriteRegCurrUser("Jazyk", "en-US");
        }
    }
}
