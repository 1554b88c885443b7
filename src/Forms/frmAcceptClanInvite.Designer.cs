namespace Ixviren.Forms {
	partial class frmAcceptClanInvite {
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lblInvite;
		private System.Windows.Forms.Button btnAccept;
		private System.Windows.Forms.Button btnDecline;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.lblInvite = new System.Windows.Forms.Label();
			this.btnAccept = new System.Windows.Forms.Button();
			this.btnDecline = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblInvite
			// 
			this.lblInvite.ForeColor = System.Drawing.Color.White;
			this.lblInvite.Location = new System.Drawing.Point(9, 9);
			this.lblInvite.Name = "lblInvite";
			this.lblInvite.Size = new System.Drawing.Size(306, 46);
			this.lblInvite.TabIndex = 0;
			this.lblInvite.Text = "Clan invitation";
			// 
			// btnAccept
			// 
			this.btnAccept.BackColor = System.Drawing.Color.Black;
			this.btnAccept.ForeColor = System.Drawing.Color.White;
			this.btnAccept.Location = new System.Drawing.Point(159, 62);
			this.btnAccept.Name = "btnAccept";
			this.btnAccept.Size = new System.Drawing.Size(75, 23);
			this.btnAccept.TabIndex = 1;
			this.btnAccept.Text = "Accept";
			this.btnAccept.UseVisualStyleBackColor = false;
			this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
			// 
			// btnDecline
			// 
			this.btnDecline.BackColor = System.Drawing.Color.Black;
			this.btnDecline.ForeColor = System.Drawing.Color.White;
			this.btnDecline.Location = new System.Drawing.Point(240, 62);
			this.btnDecline.Name = "btnDecline";
			this.btnDecline.Size = new System.Drawing.Size(75, 23);
			this.btnDecline.TabIndex = 2;
			this.btnDecline.Text = "Decline";
			this.btnDecline.UseVisualStyleBackColor = false;
			this.btnDecline.Click += new System.EventHandler(this.btnDecline_Click);
			// 
			// frmAcceptClanInvite
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(327, 97);
			this.Controls.Add(this.btnDecline);
			this.Controls.Add(this.btnAccept);
			this.Controls.Add(this.lblInvite);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAcceptClanInvite";
			this.Text = "Clan Invitation";
			this.Load += new System.EventHandler(this.frmAcceptClanInvite_Load);
			this.ResumeLayout(false);
		}
	}
}
