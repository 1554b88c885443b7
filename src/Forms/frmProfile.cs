/*
 * Shows one received profile reply in a read-only window: on Load, the title gets the reply's
 * UserName as formatted by the bot's server, and the sex, location and description boxes each get
 * their key's value.
 */
using System;
using System.Windows.Forms;
using BNSharp.BattleNet;
using Ixviren.Classes;

namespace Ixviren.Forms {
	public partial class frmProfile : Form {
		private BattleNetClient client;
		private UserProfileEventArgs e;
		private clsObjects bot;

		public frmProfile(BattleNetClient client, UserProfileEventArgs e, clsObjects bot) {
			this.client = client;
			this.e = e;
			this.bot = bot;
			InitializeComponent();
		}

		private void frmProfile_Load(object sender, EventArgs ev) {
			Text = "Profile: " + bot.server.formatname(e.Profile.UserName);
			txtSex.Text = field(UserProfileKey.Sex);
			txtLocation.Text = field(UserProfileKey.Location);
			txtDescription.Text = field(UserProfileKey.Description);
		}

		// A key the reply does not hold leaves its box empty.
		private string field(UserProfileKey key) {
			if (e.Profile.Contains(key)) {
				return e.Profile[key];
			}
			return "";
		}
	}
}
