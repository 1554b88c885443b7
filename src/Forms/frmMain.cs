/*
 * Builds one bot per profile read from profiles.xml beside the executable and keeps them in bots,
 * in the order they appear in the file. On Load, each profile gets a server, a bot, a frmBot
 * window with its closing and log handlers, and a Socks4ProxyConnector when UseProxy is set. It
 * also gets either its own window or a chat tab. All bots then take the same queue object, dn.q.
 * Shown only connects the clients, after every tab has been shown once. The list box text leads
 * back to a bot: each menu handler looks the selected name up in bots and acts on that bot alone.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Ixviren.Classes;
using Ixviren.Structs;

namespace Ixviren.Forms
{
    /// <summary>
    /// Main window: loads every profile from profiles.xml, gives each its bot, its bot window and,
    /// unless it runs in that window, a chat tab; the main log and the profile list sit below.
    /// </summary>
    public partial class frmMain : Form
    {
        private interfaceControl r = new interfaceControl();
        /// <summary>
        /// One entry per loaded profile, in profiles.xml order; it is filled only by frmMain_Load.
        /// </summary>
        public List<BNET> bots = new List<BNET>();
        public clsDN dn;
        /// <summary>
        /// A lock object only: logpro locks it around every append, so log writes from all bots go
        /// one at a time.
        /// </summary>
        private object logfile = new object();

        public frmMain()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            Text = r.ver;
            r.rtbADDBlank(MainRTB, new message(Color.White, r.ver));
            // The path comes from the executable's folder, not the working directory, so starting
            // the program from elsewhere still finds the profiles.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "profiles.xml");
            if (!File.Exists(file))
            {
                // With no file, the form stays up with an empty profile list, and frmMain_Shown
                // then has nothing to connect.
                r.rtbADD(MainRTB, new message(Color.Red, "No profiles: " + file + " is missing."));
                return;
            }
            List<Settings> profiles;
            using (FileStream s = File.OpenRead(file))
            {
                // Malformed XML makes XmlSerializer throw InvalidOperationException, and then no
                // profile is loaded.
                profiles = (List<Settings>)new XmlSerializer(typeof(List<Settings>)).Deserialize(s);
            }
            foreach (Settings set in profiles)
            {
                clsServer server = new clsServer(set.Server, set.Client);
                BNET b = new BNET(MainRTB, set, this, server);
                b.Window = new frmBot(b);
                // Reading Handle makes WinForms create the window's native handle now, even if the
                // window is never shown.
                IntPtr handle = b.Window.Handle;
                b.Window.FormClosing += b.Window_FormClosing;
                b.logpro += logpro;
                if (set.UseProxy)
                {
                    // This takes effect because Connect runs only later, in frmMain_Shown.
                    b.client.ProxyConnector = new Socks4ProxyConnector(set, b);
                }
                // A profile with window set lives in its own frmBot, shown or hidden by visible;
                // any other profile gets a tab holding a GUI that fills the page.
                if (set.window)
                {
                    b.window(set.visible);
                }
                else
                {
                    TabPage page = new TabPage(server.formatname(set.Username));
                    page.Controls.Add(new GUI(b) { Dock = DockStyle.Fill });
                    tabControl1.TabPages.Add(page);
                }
                // This is the same formatted name as the tab title; selected() finds the bot again
                // by this text.
                r.lbADD(listBox1, server.formatname(set.Username));
                bots.Add(b);
            }
            // dn is built only when at least one profile loaded, because it takes bots[0]. It must
            // come after the loop so it receives the full list, and every bot's queue is then
            // replaced by the same dn.q.
            if (bots.Count > 0)
            {
                dn = new clsDN(bots[0].bot, bots);
                bots.ForEach(b => b.bot.queue = dn.q);
            }
        }

        /// <summary>
        /// The clients connect once the window is up and every tab has been shown once, so each
        /// tab's GUI has loaded and wired its handlers.
        /// </summary>
        private void frmMain_Shown(object sender, EventArgs e)
        {
            foreach (TabPage page in tabControl1.TabPages)
            {
                tabControl1.SelectedTab = page;
            }
            // The loop leaves the last tab selected, so this brings the first one back to the
            // front.
            tabControl1.SelectedIndex = 0;
            bots.ForEach(b => b.client.Connect());
        }

        /// <summary>
        /// Appends one timestamped line to logs/&lt;Username&gt;.txt in the program folder.
        /// </summary>
        private void logpro(clsObjects o, string txt)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            lock (logfile)
            {
                Directory.CreateDirectory(dir);
                // For Username alpha this appends to logs/alpha.txt a line like "[time] text",
                // with the time in DateTime.Now's default format. Profiles that share a Username
                // write to the same file. CreateDirectory does nothing when the folder already
                // exists.
                File.AppendAllText(Path.Combine(dir, o.set.Username + ".txt"), string.Format("[{0}] {1}{2}", DateTime.Now, txt, Environment.NewLine));
            }
        }

        private BNET selected()
        {
            // No selection gives -1, and any index below 0 makes this return null; every menu
            // handler checks for null before acting.
            int i = listBox1.SelectedItem == null ? -1 : r.findprofile(bots, listBox1.SelectedItem.ToString());
            return i > -1 ? bots[i] : null;
        }

        private void sayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BNET b = selected();
            if (b != null)
            {
                string txt = r.InputBox("Say:", b.bot.server.formatname(b.bot.set.Username), "");
                // An empty answer sends nothing.
                if (txt.Length > 0)
                {
                    b.sendmessage(txt);
                }
            }
        }

        private void showToolStripMenuItem_Click(object sender, EventArgs e)
        {
            selected()?.window(true);
        }

        private void hideToolStripMenuItem_Click(object sender, EventArgs e)
        {
            selected()?.window(false);
        }

        private void infoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BNET b = selected();
            if (b != null)
            {
                // Each click opens a new, non-modal frmPInfo for the bot.
                new frmPInfo(b).Show();
            }
        }
    }
}
