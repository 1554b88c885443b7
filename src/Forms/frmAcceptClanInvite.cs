/*
 * Shows one clan invitation and sends the answer. Load fills the label from the stored event args,
 * and each button passes those same args to RespondToClanInvitation, true for accept and false for
 * decline, then closes the form.
 */
using System;
using System.Windows.Forms;
using BNSharp.BattleNet;
using BNSharp.BattleNet.Clans;

namespace Ixviren.Forms {
	public partial class frmAcceptClanInvite : Form {
		private BattleNetClient client;
		private ClanInvitationEventArgs e;

		public frmAcceptClanInvite(BattleNetClient client, ClanInvitationEventArgs e) {
			this.client = client;
			this.e = e;
			InitializeComponent();
		}

		private void frmAcceptClanInvite_Load(object sender, EventArgs ev) {
			lblInvite.Text = String.Format("{0} has invited you to join the clan {1} ({2}).", e.Inviter, e.ClanName, e.ClanTag);
		}

		private void btnAccept_Click(object sender, EventArgs ev) {
			client.RespondToClanInvitation(e, true);
			Close();
		}

		private void btnDecline_Click(object sender, EventArgs ev) {
			client.RespondToClanInvitation(e, false);
			Close();
		}
	}
}
