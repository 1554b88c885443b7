namespace Ixviren.Forms {
	partial class frmProfile {
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lblSex;
		private System.Windows.Forms.TextBox txtSex;
		private System.Windows.Forms.Label lblLocation;
		private System.Windows.Forms.TextBox txtLocation;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.TextBox txtDescription;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.lblSex = new System.Windows.Forms.Label();
			this.txtSex = new System.Windows.Forms.TextBox();
			this.lblLocation = new System.Windows.Forms.Label();
			this.txtLocation = new System.Windows.Forms.TextBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// lblSex
			// 
			this.lblSex.AutoSize = true;
			this.lblSex.ForeColor = System.Drawing.Color.White;
			this.lblSex.Location = new System.Drawing.Point(9, 9);
			this.lblSex.Name = "lblSex";
			this.lblSex.Size = new System.Drawing.Size(25, 13);
			this.lblSex.TabIndex = 0;
			this.lblSex.Text = "Sex";
			// 
			// txtSex
			// 
			this.txtSex.BackColor = System.Drawing.Color.Black;
			this.txtSex.ForeColor = System.Drawing.Color.White;
			this.txtSex.Location = new System.Drawing.Point(12, 25);
			this.txtSex.Name = "txtSex";
			this.txtSex.ReadOnly = true;
			this.txtSex.Size = new System.Drawing.Size(300, 20);
			this.txtSex.TabIndex = 1;
			// 
			// lblLocation
			// 
			this.lblLocation.AutoSize = true;
			this.lblLocation.ForeColor = System.Drawing.Color.White;
			this.lblLocation.Location = new System.Drawing.Point(9, 53);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(48, 13);
			this.lblLocation.TabIndex = 2;
			this.lblLocation.Text = "Location";
			// 
			// txtLocation
			// 
			this.txtLocation.BackColor = System.Drawing.Color.Black;
			this.txtLocation.ForeColor = System.Drawing.Color.White;
			this.txtLocation.Location = new System.Drawing.Point(12, 69);
			this.txtLocation.Name = "txtLocation";
			this.txtLocation.ReadOnly = true;
			this.txtLocation.Size = new System.Drawing.Size(300, 20);
			this.txtLocation.TabIndex = 3;
			// 
			// lblDescription
			// 
			this.lblDescription.AutoSize = true;
			this.lblDescription.ForeColor = System.Drawing.Color.White;
			this.lblDescription.Location = new System.Drawing.Point(9, 97);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(60, 13);
			this.lblDescription.TabIndex = 4;
			this.lblDescription.Text = "Description";
			// 
			// txtDescription
			// 
			this.txtDescription.BackColor = System.Drawing.Color.Black;
			this.txtDescription.ForeColor = System.Drawing.Color.White;
			this.txtDescription.Location = new System.Drawing.Point(12, 113);
			this.txtDescription.Multiline = true;
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.ReadOnly = true;
			this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtDescription.Size = new System.Drawing.Size(300, 120);
			this.txtDescription.TabIndex = 5;
			// 
			// frmProfile
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(324, 245);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.txtLocation);
			this.Controls.Add(this.lblLocation);
			this.Controls.Add(this.txtSex);
			this.Controls.Add(this.lblSex);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmProfile";
			this.Text = "Profile:";
			this.Load += new System.EventHandler(this.frmProfile_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
