namespace Ixviren
{
    partial class GUI
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GUI));
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.BackColor = System.Drawing.Color.Black;
            this.comboBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.comboBox1.ForeColor = System.Drawing.Color.White;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(0, 274);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(610, 21);
            this.comboBox1.TabIndex = 0;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "bnet-channelops.gif");
            this.imageList1.Images.SetKeyName(1, "bnet-diablo2.gif");
            this.imageList1.Images.SetKeyName(2, "bnet-diablo2exp.gif");
            this.imageList1.Images.SetKeyName(3, "bnet-starcraft.gif");
            this.imageList1.Images.SetKeyName(4, "bnet-starcraftexp.gif");
            this.imageList1.Images.SetKeyName(5, "bnet-unknown.gif");
            this.imageList1.Images.SetKeyName(6, "bnet-war2bne.gif");
            this.imageList1.Images.SetKeyName(7, "war3.gif");
            this.imageList1.Images.SetKeyName(8, "war3x.gif");
            this.imageList1.Images.SetKeyName(9, "bnet-blizzard.gif");
            this.imageList1.Images.SetKeyName(10, "tier1-orc.gif");
            this.imageList1.Images.SetKeyName(11, "tier2-orc.gif");
            this.imageList1.Images.SetKeyName(12, "tier3-orc.gif");
            this.imageList1.Images.SetKeyName(13, "tier4-orc.gif");
            this.imageList1.Images.SetKeyName(14, "tier5-orc.gif");
            this.imageList1.Images.SetKeyName(15, "tier2-human.gif");
            this.imageList1.Images.SetKeyName(16, "tier3-human.gif");
            this.imageList1.Images.SetKeyName(17, "tier4-human.gif");
            this.imageList1.Images.SetKeyName(18, "tier5-human.gif");
            this.imageList1.Images.SetKeyName(19, "tier2-nightelf.gif");
            this.imageList1.Images.SetKeyName(20, "tier3-nightelf.gif");
            this.imageList1.Images.SetKeyName(21, "tier4-nightelf.gif");
            this.imageList1.Images.SetKeyName(22, "tier5-nightelf.gif");
            this.imageList1.Images.SetKeyName(23, "tier2-random.gif");
            this.imageList1.Images.SetKeyName(24, "tier3-random.gif");
            this.imageList1.Images.SetKeyName(25, "tier4-random.gif");
            this.imageList1.Images.SetKeyName(26, "tier5-random.gif");
            this.imageList1.Images.SetKeyName(27, "tier2-undead.gif");
            this.imageList1.Images.SetKeyName(28, "tier3-undead.gif");
            this.imageList1.Images.SetKeyName(29, "tier4-undead.gif");
            this.imageList1.Images.SetKeyName(30, "tier5-undead.gif");
            this.imageList1.Images.SetKeyName(31, "W3H2.gif");
            this.imageList1.Images.SetKeyName(32, "W3H3.gif");
            this.imageList1.Images.SetKeyName(33, "W3H4.gif");
            this.imageList1.Images.SetKeyName(34, "W3H5.gif");
            this.imageList1.Images.SetKeyName(35, "W3H6.gif");
            this.imageList1.Images.SetKeyName(36, "W3N2.gif");
            this.imageList1.Images.SetKeyName(37, "W3N3.gif");
            this.imageList1.Images.SetKeyName(38, "W3N4.gif");
            this.imageList1.Images.SetKeyName(39, "W3N5.gif");
            this.imageList1.Images.SetKeyName(40, "W3N6.gif");
            this.imageList1.Images.SetKeyName(41, "W3O2.gif");
            this.imageList1.Images.SetKeyName(42, "W3O3.gif");
            this.imageList1.Images.SetKeyName(43, "W3O4.gif");
            this.imageList1.Images.SetKeyName(44, "W3O5.gif");
            this.imageList1.Images.SetKeyName(45, "W3O6.gif");
            this.imageList1.Images.SetKeyName(46, "W3R2.gif");
            this.imageList1.Images.SetKeyName(47, "W3R3.gif");
            this.imageList1.Images.SetKeyName(48, "W3R4.gif");
            this.imageList1.Images.SetKeyName(49, "W3R5.gif");
            this.imageList1.Images.SetKeyName(50, "W3R6.gif");
            this.imageList1.Images.SetKeyName(51, "W3U2.gif");
            this.imageList1.Images.SetKeyName(52, "W3U3.gif");
            this.imageList1.Images.SetKeyName(53, "W3U4.gif");
            this.imageList1.Images.SetKeyName(54, "W3U5.gif");
            this.imageList1.Images.SetKeyName(55, "W3U6.gif");
            // 
            // listView1
            // 
            this.listView1.AllowColumnReorder = true;
            this.listView1.BackColor = System.Drawing.Color.Black;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Right;
            this.listView1.ForeColor = System.Drawing.Color.White;
            this.listView1.Location = new System.Drawing.Point(353, 0);
            this.listView1.Name = "listView1";
            this.listView1.ShowItemToolTips = true;
            this.listView1.Size = new System.Drawing.Size(257, 274);
            this.listView1.SmallImageList = this.imageList1;
            this.listView1.TabIndex = 7;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Channel";
            this.columnHeader1.Width = 200;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Ping";
            this.columnHeader2.Width = 40;
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.Color.Black;
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox1.Location = new System.Drawing.Point(0, 0);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(353, 274);
            this.richTextBox1.TabIndex = 8;
            this.richTextBox1.Text = "";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(109, 26);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(108, 22);
            this.toolStripMenuItem1.Text = "Profile";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // GUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.comboBox1);
            this.Name = "GUI";
            this.Size = new System.Drawing.Size(610, 295);
            this.Load += new System.EventHandler(this.GUI_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
