namespace NetVyrobaXML
{
    partial class FormNetVyrobaXML
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MenuStrip menuStripMdi;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuNastaveni;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemROvladaniPPZ148;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuNapoveda;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTest;
        private System.Windows.Forms.ToolStripMenuItem tiskarnaStitkuToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem modemCommunicationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem languageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem englishToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem czechToolStripMenuItem;
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormNetVyrobaXML));
            this.menuStripMdi = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuItemTest = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuNastaveni = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemROvladaniPPZ148 = new System.Windows.Forms.ToolStripMenuItem();
            this.tiskarnaStitkuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.modemCommunicationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.languageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.englishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.czechToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuNapoveda = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.menuStripMdi.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStripMdi
            // 
            this.menuStripMdi.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemTest,
            this.toolStripMenuNastaveni,
            this.toolStripMenuNapoveda});
            this.menuStripMdi.Location = new System.Drawing.Point(0, 0);
            this.menuStripMdi.Name = "menuStripMdi";
            this.menuStripMdi.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
            this.menuStripMdi.ShowItemToolTips = true;
            this.menuStripMdi.Size = new System.Drawing.Size(875, 24);
            this.menuStripMdi.TabIndex = 1;
            this.menuStripMdi.Text = "menuStrip1";
            // 
            // toolStripMenuItemTest
            // 
            this.toolStripMenuItemTest.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemTest.Image")));
            this.toolStripMenuItemTest.Name = "toolStripMenuItemTest";
            this.toolStripMenuItemTest.Size = new System.Drawing.Size(57, 20);
            this.toolStripMenuItemTest.Tag = "2";
            this.toolStripMenuItemTest.Text = global::NetVyrobaXML.Properties.Resources.toolStripMenuItemTest;
            this.toolStripMenuItemTest.Click += new System.EventHandler(this.ToolStripMenuItemTest_Click);
            // 
            // toolStripMenuNastaveni
            // 
            this.toolStripMenuNastaveni.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemROvladaniPPZ148,
            this.tiskarnaStitkuToolStripMenuItem,
            this.modemCommunicationToolStripMenuItem,
            this.languageToolStripMenuItem});
            this.toolStripMenuNastaveni.Name = "toolStripMenuNastaveni";
            this.toolStripMenuNastaveni.Size = new System.Drawing.Size(61, 20);
            this.toolStripMenuNastaveni.Text = global::NetVyrobaXML.Properties.Resources.toolStripMenuNastaveni;
            // 
            // toolStripMenuItemROvladaniPPZ148
            // 
            this.toolStripMenuItemROvladaniPPZ148.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemROvladaniPPZ148.Image")));
            this.toolStripMenuItemROvladaniPPZ148.Name = "toolStripMenuItemROvladaniPPZ148";
            this.toolStripMenuItemROvladaniPPZ148.Size = new System.Drawing.Size(250, 22);
            this.toolStripMenuItemROvladaniPPZ148.Tag = "5";
            this.toolStripMenuItemROvladaniPPZ148.Text = global::NetVyrobaXML.Properties.Resources.toolStripMenuItemROvladaniPPZ148;
            this.toolStripMenuItemROvladaniPPZ148.Click += new System.EventHandler(this.ToolStripMenuItemROvladaniPPZ148_Click);
            // 
            // tiskarnaStitkuToolStripMenuItem
            // 
            this.tiskarnaStitkuToolStripMenuItem.Name = "tiskarnaStitkuToolStripMenuItem";
            this.tiskarnaStitkuToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F7;
            this.tiskarnaStitkuToolStripMenuItem.Size = new System.Drawing.Size(250, 22);
            this.tiskarnaStitkuToolStripMenuItem.Text = global::NetVyrobaXML.Properties.Resources.tiskarnaStitkuToolStripMenuItem;
            this.tiskarnaStitkuToolStripMenuItem.Click += new System.EventHandler(this.tiskarnaStitkuToolStripMenuItem_Click);
            // 
            // modemCommunicationToolStripMenuItem
            // 
            this.modemCommunicationToolStripMenuItem.Name = "modemCommunicationToolStripMenuItem";
            this.modemCommunicationToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F6;
            this.modemCommunicationToolStripMenuItem.Size = new System.Drawing.Size(250, 22);
            this.modemCommunicationToolStripMenuItem.Text = global::NetVyrobaXML.Properties.Resources.modemCommunicationToolStripMenuItem;
            this.modemCommunicationToolStripMenuItem.Click += new System.EventHandler(this.modemCommunicationToolStripMenuItem_Click);
            // 
            // languageToolStripMenuItem
            // 
            this.languageToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.englishToolStripMenuItem,
            this.czechToolStripMenuItem});
            this.languageToolStripMenuItem.Name = "languageToolStripMenuItem";
            this.languageToolStripMenuItem.Size = new System.Drawing.Size(250, 22);
            this.languageToolStripMenuItem.Text = global::NetVyrobaXML.Properties.Resources.languageToolStripMenuItem;
            this.languageToolStripMenuItem.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.languageToolStripMenuItem_DropDownItemClicked);
            // 
            // englishToolStripMenuItem
            // 
            this.englishToolStripMenuItem.Name = "englishToolStripMenuItem";
            this.englishToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.englishToolStripMenuItem.Text = global::NetVyrobaXML.Properties.Resources.englishToolStripMenuItem;
            // 
            // czechToolStripMenuItem
            // 
            this.czechToolStripMenuItem.Name = "czechToolStripMenuItem";
            this.czechToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.czechToolStripMenuItem.Text = global::NetVyrobaXML.Properties.Resources.czechToolStripMenuItem;
            // 
            // toolStripMenuNapoveda
            // 
            this.toolStripMenuNapoveda.Name = "toolStripMenuNapoveda";
            this.toolStripMenuNapoveda.Size = new System.Drawing.Size(44, 20);
            this.toolStripMenuNapoveda.Text = global::NetVyrobaXML.Properties.Resources.toolStripMenuNapoveda;
            this.toolStripMenuNapoveda.Click += new System.EventHandler(this.ToolStripMenuNapoveda_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "");
            this.imageList1.Images.SetKeyName(2, "");
            this.imageList1.Images.SetKeyName(3, "");
            this.imageList1.Images.SetKeyName(4, "");
            this.imageList1.Images.SetKeyName(5, "");
            this.imageList1.Images.SetKeyName(6, "Denni.ico");
            this.imageList1.Images.SetKeyName(7, "KlávS1.BMP");
            this.imageList1.Images.SetKeyName(8, "KlávS4.BMP");
            this.imageList1.Images.SetKeyName(9, "KlávS2.BMP");
            this.imageList1.Images.SetKeyName(10, "KlávS3.BMP");
            this.imageList1.Images.SetKeyName(11, "KlávS5.BMP");
            this.imageList1.Images.SetKeyName(12, "KlávS6.BMP");
            this.imageList1.Images.SetKeyName(13, "views.ico");
            this.imageList1.Images.SetKeyName(14, "Error.ico");
            this.imageList1.Images.SetKeyName(15, "WRENCH.ICO");
            // 
            // FormNetVyrobaXML
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(875, 550);
            this.Controls.Add(this.menuStripMdi);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStripMdi;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "FormNetVyrobaXML";
            this.Text = "NetVyrobaXML";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormNetVyroba_FormClosed);
            this.Load += new System.EventHandler(this.FormNetVyroba_Load);
            this.menuStripMdi.ResumeLayout(false);
            this.menuStripMdi.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
