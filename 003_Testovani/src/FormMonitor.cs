using System;
using System.Windows.Forms;

namespace Testovani
{
    /// <summary>
    /// Okno výpisu komunikace; Monitor se volá i z jiných vláken (Testy.monitor, Gprs, USB, Pelmelio, Modbus).
    /// </summary>
    public class FormMonitor : Form
    {
        private TextBox textBoxMonitor;

        public FormMonitor()
        {
            textBoxMonitor = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
            Controls.Add(textBoxMonitor);
            Text = "Monitor";
            Width = 400;
        }

        public void Monitor(string txt)
        {
            if (IsDisposed) return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(Monitor), txt);
                return;
            }
            textBoxMonitor.AppendText(txt);
        }
    }
}
