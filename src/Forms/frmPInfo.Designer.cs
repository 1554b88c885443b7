namespace Ixviren.Forms {
	partial class frmPInfo {
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader Variable;
		private System.Windows.Forms.ColumnHeader Value;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPInfo));
			this.listView1 = new System.Windows.Forms.ListView();
			this.Variable = new System.Windows.Forms.ColumnHeader();
			this.Value = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.BackColor = System.Drawing.Color.Black;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.Variable,
			this.Value});
			this.listView1.ForeColor = System.Drawing.Color.White;
			this.listView1.Location = new System.Drawing.Point(1, 3);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(470, 366);
			this.listView1.TabIndex = 0;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// Variable
			// 
			this.Variable.Text = "Variable";
			this.Variable.Width = 155;
			// 
			// Value
			// 
			this.Value.Text = "Value";
			this.Value.Width = 311;
			// 
			// frmPInfo
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(471, 370);
			this.Controls.Add(this.listView1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmPInfo";
			this.Text = "Profile:";
			this.Load += new System.EventHandler(this.frmPInfo_Load);
			this.ResumeLayout(false);
		}
	}
}
