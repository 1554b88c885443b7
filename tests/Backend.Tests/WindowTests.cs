/*
 * Exercises the window-level parts of a running bot: the clan invitation form and the bot's clan
 * member list, the profile list's Say, Show, Hide and Info menu items, logon through a SOCKS proxy
 * run as a separate danted process, and the queue that all bots share. Tests open forms and wait
 * on their effects with Harness.Until. Forms left open from earlier tests are snapshotted first
 * and excluded, so only the newly opened form is examined.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using BNSharp.BattleNet.Clans;
using Ixviren.Classes;
using Ixviren.Forms;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Clan forms, the main window's profile list, the SOCKS4 proxy and the shared queue.</summary>
    public class WindowTests
    {
        private const int DantePort = 41080; // tests/danted.conf: internal 127.0.0.1 port = 41080

        [Fact]
        public void Clan_invitation_accepted_through_the_form_then_list_status_and_removal_update_bot_clan()
        {
            using (Harness h = new Harness())
            {
                BNET b = h.Joined(h.Profile("Bot"));
                Peer chief = h.User("Chief");
                chief.Say("/clan create IX Ixclan");
                chief.Say("/clan invite Bot");
                // Snapshots the invite forms already open, so the wait below picks out only the
                // one this invitation opens.
                var old = Application.OpenForms.OfType<frmAcceptClanInvite>().ToList();
                Harness.Until(() => Application.OpenForms.OfType<frmAcceptClanInvite>().Except(old).Any());
                frmAcceptClanInvite f = Application.OpenForms.OfType<frmAcceptClanInvite>().Except(old).Single();
                Assert.Contains("Chief has invited you to join the clan Ixclan (IX)", Harness.Find<Label>(f, "lblInvite").Text);
                Harness.Find<Button>(f, "btnAccept").PerformClick();

                // The member list after joining: the chieftain in Home and the bot itself as a peon.
                Harness.Until(() => b.bot.clan.Count == 2);
                clsClan c = b.bot.clan.Single(m => m.username == "Chief");
                Assert.Equal(ClanRank.Chieftain, c.rank);
                Assert.Equal("Home", c.location);
                Assert.Equal(ClanRank.Peon, b.bot.clan.Single(m => m.username == "Bot").rank);

                chief.Say("/join Elsewhere");
                // The wait reads the same clsClan object fetched earlier, so the entry must be
                // updated in place when Chief moves.
                Harness.Until(() => c.location == "Elsewhere");
                Assert.Equal(ClanMemberStatus.InChannel, c.status);

                chief.Say("/clan leave");
                // Leaving removes Chief's entry, so only the bot's own entry remains.
                Harness.Until(() => !b.bot.clan.Any(m => m.username == "Chief"));
                Assert.Single(b.bot.clan);
            }
        }

        [Fact]
        public void Profile_list_menu_says_shows_hides_and_tells_info()
        {
            using (Harness h = new Harness())
            {
                Peer peer = h.User("Peer");
                Settings win = h.Profile("Win");
                win.window = true;
                h.Start(h.Profile("One"), win);
                BNET one = h.Bot(0), w = h.Bot(1);
                ListBox list = Harness.Find<ListBox>(h.Main, "listBox1");
                // Selects a profile in the list by its text, then clicks the context menu item
                // with exactly the given text.
                Action<string, string> click = (item, menu) =>
                {
                    list.SelectedItem = item;
                    list.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == menu).PerformClick();
                };
                Harness.Until(() => one.bot.currentchan == "Home" && one.bot.chan.Count > 0);

                // Say...: the modal InputBoxDialog is filled and confirmed from a timer.
                string caption = null;
                // Say... opens a modal dialog, and PerformClick does not return until the dialog
                // closes. A Windows Forms timer still ticks inside the modal loop, so the timer
                // fills in and confirms the dialog.
                Timer t = new Timer { Interval = 50 };
                t.Tick += (s, e) =>
                {
                    InputBoxDialog d = Application.OpenForms.OfType<InputBoxDialog>().FirstOrDefault();
                    if (d != null && d.Visible)
                    {
                        t.Stop();
                        caption = d.Text;
                        Harness.Find<TextBox>(d, "txtInput").Text = "hello from the list";
                        Harness.Find<Button>(d, "btnOK").PerformClick();
                    }
                };
                t.Start();
                click("One@USEast", "Say...");
                t.Dispose();
                // The dialog's caption must be the selected profile's name.
                Assert.Equal("One@USEast", caption);
                // The shared queue sends it through whichever bot has the credit.
                Harness.Until(() => peer.Lines.Any(l => l.StartsWith("TALK ") && l.EndsWith(" hello from the list")));

                // A profile that runs in its own window: hidden at start, Show/Hide toggle it, closing hides it.
                Assert.False(w.Window.Visible);
                click("Win@USEast", "Show");
                Assert.True(w.Window.Visible);
                click("Win@USEast", "Hide");
                Assert.False(w.Window.Visible);
                click("Win@USEast", "Show");
                // Closing the window hides it instead of disposing it, and the main log records
                // that it is hidden.
                w.Window.Close();
                Harness.Until(() => h.MainLog.Contains("Win@USEast is now hidden"));
                Assert.False(w.Window.Visible);
                Assert.False(w.Window.IsDisposed);

                var old = Application.OpenForms.OfType<frmPInfo>().ToList();
                click("One@USEast", "Info");
                frmPInfo info = Application.OpenForms.OfType<frmPInfo>().Except(old).Single();
                ListView view = info.Controls.OfType<ListView>().First();
                Harness.Until(() => view.Items.Count > 0);
                // The rows are copied by label while still connected, for the checks made after
                // the disconnect below.
                var rows = view.Items.Cast<ListViewItem>().ToDictionary(i => i.Text, i => i.SubItems[1].Text);
                Assert.Contains("Connection Uptime", rows.Keys);

                // Disconnected, the open form shows each row once, without the uptime.
                one.client.Close();
                Harness.Until(() => view.Items.Cast<ListViewItem>().Any(i => i.Text == "Connection Status" && i.SubItems[1].Text == "Off"));
                // ToDictionary throws on a repeated label, so this also proves that each row
                // appears once.
                Assert.DoesNotContain("Connection Uptime", view.Items.Cast<ListViewItem>().ToDictionary(i => i.Text).Keys);
                info.Close();
                Assert.Equal("One@USEast", rows["Username"]);
                Assert.Equal("useast.battle.net", rows["Server"]);
                Assert.Equal("Home", rows["Current Channel"]);
                Assert.Equal("Master@USEast", rows["Master"]);
                Assert.Equal("On", rows["Connection Status"]);

                // A fresh logon raises pWinUP again: the closed form no longer takes it, so the rest of EnteredChat runs.
                DateTime closed = DateTime.Now;
                one.client.Connect();
                // CTIME set at or after closed shows that EnteredChat ran to its end for the new
                // logon.
                Harness.Until(() => one.bot.CTIME >= closed);
            }
        }

        [Fact]
        public void Proxy_profile_logs_on_through_danted_and_a_refused_connect_disconnects()
        {
            // danted.conf lies four directory levels above the harness directory.
            string conf = Path.GetFullPath(Path.Combine(Harness.Dir, "..", "..", "..", "..", "danted.conf"));
            Assert.True(File.Exists(conf), conf);
            Process dante = Process.Start(new ProcessStartInfo("/usr/sbin/danted", "-f " + conf) { UseShellExecute = false, RedirectStandardError = true });
            // Standard error is redirected and read asynchronously into an empty handler, so
            // danted's output is drained and cannot fill the pipe.
            dante.ErrorDataReceived += (s, e) => { };
            dante.BeginErrorReadLine();
            try
            {
                // Polls until danted accepts TCP connections on its port, and fails at once if the
                // process has exited.
                Harness.Until(() =>
                {
                    Assert.False(dante.HasExited, "danted exited");
                    try { using (new TcpClient("127.0.0.1", DantePort)) return true; }
                    catch (SocketException) { return false; }
                }, 5000);
                using (Harness h = new Harness())
                {
                    // Nothing listens behind the second profile's port: the proxy refuses its CONNECT.
                    TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                    free.Start();
                    int closed = ((IPEndPoint)free.LocalEndpoint).Port;
                    free.Stop();
                    Settings via = h.Profile("Via"), refused = h.Profile("Refused");
                    foreach (Settings s in new[] { via, refused })
                    {
                        s.UseProxy = true;
                        s.Proxy = "127.0.0.1";
                        s.ProxyPort = DantePort;
                    }
                    refused.Port = closed;
                    h.Start(via, refused);
                    BNET b = h.Bot(0);
                    Harness.Until(() => b.bot.currentchan == "Home" && b.bot.chan.Count > 0);
                    Assert.Contains("Via", h.Server.Members("Home"));
                    // Each proxy stage must appear in the bot's own transcript.
                    string log = b.bot.TheRTB.Text;
                    Assert.Contains("Proxy module now Initialized.", log);
                    Assert.Contains("Proxy module now resolving end point.", log);
                    Assert.Contains("Proxy module now negotiating.", log);
                    Assert.Contains("Proxy module now sending", log);
                    // The refused CONNECT must leave the second bot disconnected and never in
                    // Home.
                    Harness.Until(() => h.MainLog.Contains("Refused@USEast disconnected from useast.battle.net"), 10000);
                    Assert.False(h.Bot(1).client.IsConnected);
                    Assert.DoesNotContain("Refused", h.Server.Members("Home"));
                }
            }
            finally
            {
                // The proxy process is killed even when an assertion fails, and is given up to
                // five seconds to exit.
                dante.Kill();
                dante.WaitForExit(5000);
            }
        }

        [Fact]
        public void Shared_queue_sends_through_the_bot_with_credit_and_drops_marked_bans_of_absent_users()
        {
            using (Harness h = new Harness())
            {
                Settings two = h.Profile("Two");
                two.HomeChannel = "Other"; // each bot is alone, so operator, in its channel
                h.Start(h.Profile("One"), two);
                Harness.Until(() => h.Bot(0).bot.chan.Count > 0 && h.Bot(1).bot.chan.Count > 0 && h.Bot(1).bot.currentchan == "Other");
                Peer peer = h.User("Peer");
                // Both bots hold the main window's single queue object, so a line added through
                // either bot can leave through either one.
                Assert.Same(h.Main.dn.q, h.Bot(0).bot.queue);
                Assert.Same(h.Main.dn.q, h.Bot(1).bot.queue);

                // The ban line is dropped at the first bot with credit; the whispers then leave one
                // through each bot, as the first one spends its credit on the first whisper.
                h.Bot(0).bot.qtadd("/ban Ghost Pingban(900ms)", false, null);
                h.Bot(1).bot.qtadd("first", true, "Peer@USEast");
                h.Bot(0).bot.qtadd("second", true, "Peer@USEast");
                Harness.Until(() => peer.Lines.Count(l => l.StartsWith("WHISPER")) == 2, 15000);
                // Sorting the sender names makes the check independent of which bot sent which
                // whisper.
                Assert.Equal(new[] { "One", "Two" }, peer.Lines.Where(l => l.StartsWith("WHISPER")).Select(l => l.Split(' ')[1]).OrderBy(n => n));
                Assert.Empty(h.Main.dn.q);
                Assert.Empty(h.Server.Bans("Home"));
                Assert.Empty(h.Server.Bans("Other"));
            }
        }
    }
}
