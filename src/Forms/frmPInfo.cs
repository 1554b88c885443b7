/*
 * Shows a bot profile as rows of name and value in a two-column list, and refreshes them whenever
 * the bot raises pWinUP. The constructor stores the BNET before the designer builds the controls.
 * Load then sets the title, subscribes to the event and fills the rows once. dopro builds each row
 * through LWPA, which pairs a label with a value sub-item and hands it to the list helper on r.
 */
using System;
using System.Windows.Forms;
using Ixviren.Classes;

namespace Ixviren.Forms {
	public partial class frmPInfo : Form {
		/// <summary>
		/// r supplies the bot name for the title and the helpers that add and remove list rows.
		/// </summary>
		private Classes.interfaceControl r = new Classes.interfaceControl();
		private BNET p;

		public frmPInfo(BNET p) {
			this.p = p;
			InitializeComponent();
		}
		private void frmPInfo_Load(object sender, EventArgs e) {
			Text = String.Format("{0} Profile: {1}",r.botname,p.bot.server.formatname(p.bot.set.Username));
			// Every pWinUP the bot raises reruns dopro with the BNET the event passes, until the form closes.
			p.pWinUP += p_pWinUP;
			// Unsubscribing on close stops later events from reaching this form after it is gone.
			FormClosed += delegate { p.pWinUP -= p_pWinUP; };
			dopro(p);
		}

		private void p_pWinUP(BNET p) {
			dopro(p);
		}

		private void LWPA(ListView lw,string var,string val) {
			ListViewItem lvi = new ListViewItem();
			ListViewItem.ListViewSubItem lvs = new ListViewItem.ListViewSubItem();
			lvi.Text = var;
			lvs.Text = val;
			lvi.SubItems.Add(lvs);
			r.lwPADD(listView1, lvi);
		}

		private void dopro(BNET p) {
			LWPA(listView1, "Username", p.bot.server.formatname(p.bot.set.Username));
			LWPA(listView1, "Password", p.bot.set.Password);
			LWPA(listView1, "Client", p.bot.set.Client);
			LWPA(listView1, "CDKey1", p.bot.set.CdKey1);
			LWPA(listView1, "CDKey2", p.bot.set.CdKey2);
			LWPA(listView1, "Server", p.bot.set.Server);
			LWPA(listView1, "Channel", p.bot.set.HomeChannel);
			LWPA(listView1, "Current Channel", p.bot.currentchan);
			LWPA(listView1, "Trigger", p.bot.set.trigger);
			LWPA(listView1, "Master", p.bot.set.master);
			// Flag settings go through bot.status so that each one is shown as text rather than as
			// a raw value.
			LWPA(listView1, "Pingban", p.bot.status(p.bot.set.pingban));
			LWPA(listView1, "Pingbans", p.bot.set.pingbans);
			LWPA(listView1, "Lockdown", p.bot.status(p.bot.set.lockdown));
			LWPA(listView1, "Connection Status",p.bot.status(p.client.IsConnected) );
			// The uptime row is shown only while the client is connected, so Phraseban's position
			// in the list depends on connection state.
			if (p.client.IsConnected) {
				LWPA(listView1, "Connection Uptime", p.bot.ConnectionUptime());
			} else {
				// When disconnected, the uptime row is removed through r by its label instead of
				// being added.
				r.lwPREM(listView1, "Connection Uptime");
			}
			LWPA(listView1, "Phraseban", p.bot.status(p.bot.set.phraseban));
		}
	}
}
