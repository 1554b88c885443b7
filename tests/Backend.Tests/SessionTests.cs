/*
 * Drives whole bot sessions against the Harness test server and checks the results in several
 * places: the chat tab, the user list, the main log, the server's own records and the log file.
 * Each test builds a fresh Harness and starts or joins profiles. It then waits on an observable
 * result with Harness.Until before asserting, because the bots act from their own timers and
 * connections. The helpers find GUI controls by their designer names, and Type reaches a private
 * key handler by reflection, so they rely on those names as they stand.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BNSharp.MBNCSUtil;
using ChatServer;
using Ixviren;
using Ixviren.Classes;
using Ixviren.Forms;
using Xunit;

namespace Backend.Tests
{
    /// <summary>A bot's session: log on, the channel view, typed input, profiles, reconnect, e-mail, logging.</summary>
    public class SessionTests
    {
        /// <summary>
        /// Returns the full transcript of the chat tab's rich text box, which most assertions
        /// search.
        /// </summary>
        private static string Tab(Harness h)
        {
            return Harness.Find<RichTextBox>(h.Main, "richTextBox1").Text;
        }

        private static ListView List(Harness h)
        {
            return Harness.Find<ListView>(h.Main, "listView1");
        }

        /// <summary>
        /// Looks up a user row by its exact displayed text, such as "Alice@USEast", and returns
        /// null when the row is absent; several waits use that null as their condition.
        /// </summary>
        private static ListViewItem Row(Harness h, string name)
        {
            return List(h).Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == name);
        }

        /// <summary>Types a line into the chat tab's input box and presses Return.</summary>
        private static void Type(Harness h, string text)
        {
            ComboBox box = Harness.Find<ComboBox>(h.Main, "comboBox1");
            box.Text = text;
            // The handler is private on GUI, so it is invoked by reflection on the box's parent,
            // which must be the GUI instance. Passing Return as the key is what makes the handler
            // take the line just put into Text.
            typeof(GUI).GetMethod("comboBox1_KeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(box.Parent, new object[] { box, new KeyPressEventArgs((char)Keys.Return) });
        }

        private static int Count(string text, string part)
        {
            // Counts non-overlapping occurrences by how much the text shrinks when all of them are
            // removed: for "abab" and "ab", (4 - 0) / 2 = 2. The part must not be empty, or the
            // division is by zero.
            return (text.Length - text.Replace(part, "").Length) / part.Length;
        }

        [Fact]
        public void Logon_connects_logs_in_enters_chat_and_joins_home()
        {
            using (Harness h = new Harness())
            {
                BNET b = h.Joined(h.Profile("Logon"));
                Harness.Until(() => Tab(h).Contains("Logon@USEast joined channel: Home"));
                // The tab was waited on first, so the join line is already present when the
                // transcript is copied here once.
                string tab = Tab(h);
                Assert.Contains("Logon@USEast connected to useast.battle.net", tab);
                Assert.Contains("Login accepted for: Logon@USEast", tab);
                Assert.Contains("Entered chat as Logon RATS", tab);
                Assert.Contains("Logon@USEast joined channel: Home", h.MainLog);
                Assert.Equal(new[] { "Logon" }, h.Server.Members("Home"));
                // The two flags are checked as they stand after a full logon: forcereconnect is
                // set and firstjoin is cleared.
                Assert.True(b.bot.forcereconnect);
                Assert.False(b.bot.firstjoin);
            }
        }

        [Fact]
        public void First_join_outside_home_queues_a_join_to_home()
        {
            // With Home restricted on the server, the bot is expected to end up in Chat and its
            // queued return to Home to be refused.
            using (Harness h = new Harness(new ServerOptions { Restricted = { "Home" } }))
            {
                h.Start(h.Profile("Stray"));
                Harness.Until(() => h.Server.Members("Chat").Contains("Stray"));
                // The queued /join Home leaves once the bot has the credit, and the server refuses it.
                Harness.Until(() => Tab(h).Contains("ERROR: Home"));
                Assert.Equal("Chat", h.Bot().bot.currentchan);
            }
        }

        [Fact]
        public void Wrong_password_fails_the_login_and_the_timer_tries_again_30_seconds_later()
        {
            using (Harness h = new Harness())
            {
                // A peer logs on as Locked and closes at once, so the server already knows the
                // account when the bot presents the wrong password.
                h.User("Locked").Client.Close();
                Settings set = h.Profile("Locked");
                set.Password = "wrong";
                h.Start(set);
                // The failed logon must schedule its retry within five seconds. The stopwatch
                // starts only after that, so the next attempt must fall 25 to 40 seconds later.
                Harness.Until(() => h.MainLog.Contains("Reconnecting in 30 seconds"), 5000);
                Stopwatch clock = Stopwatch.StartNew();
                Assert.True(h.Bot().bot.forcereconnect);
                Assert.False(h.Bot().client.IsConnected);
                // Two identical failures mean the timer made exactly one more attempt. Each
                // attempt has its own connect line, as the next assertion counts.
                Harness.Until(() => Count(Tab(h), "Login Failed...InvalidPassword2 Invalid password.") == 2, 40000);
                Assert.InRange(clock.ElapsedMilliseconds, 25000, 40000);
                Assert.Equal(2, Count(Tab(h), "Locked@USEast connected to useast.battle.net"));
                Assert.DoesNotContain("Login accepted", Tab(h));
                Assert.Empty(h.Server.Members("Home"));
            }
        }

        [Fact]
        public void Channel_view_lists_users_and_logs_joins_leaves_flags_and_chat()
        {
            using (Harness h = new Harness())
            {
                Peer op = h.User("Op");
                h.Joined(h.Profile("Viewer"));
                // There are two rows, the peer already in Home and the bot. Op is listed first
                // with icon 0, and the bot's own row has icon 3.
                Harness.Until(() => List(h).Items.Count == 2);
                Assert.Equal("Op@USEast", List(h).Items[0].Text);
                Assert.Equal(0, List(h).Items[0].ImageIndex);
                Assert.Equal(3, Row(h, "Viewer@USEast").ImageIndex);

                // A user on another product gets icon 4 and a green ping cell. The cell's text
                // must match the ping stored for that user in the bot's chan list.
                Peer alice = h.User("Alice", product: "SEXP");
                Harness.Until(() => Row(h, "Alice@USEast") != null);
                ListViewItem row = Row(h, "Alice@USEast");
                Assert.Equal(4, row.ImageIndex);
                Assert.Equal(System.Drawing.Color.Green, row.SubItems[1].ForeColor);
                Assert.Equal(h.Bot().bot.chan.Find(u => u.username == "Alice@USEast").ping.ToString(), row.SubItems[1].Text);
                Assert.Contains("Joined: Alice@USEast [Starcraft: Brood War]", Tab(h));

                // Plain talk, an emote and a whisper each get their own transcript form. Waiting
                // on the whisper, sent last, lets the two earlier lines be checked without further
                // waits.
                alice.Say("hello bot");
                alice.Say("/me waves");
                alice.Say("/w Viewer psst");
                Harness.Until(() => Tab(h).Contains("FROM: <Alice@USEast> psst"));
                Assert.Contains("<Alice@USEast> hello bot", Tab(h));
                Assert.Contains("<Alice@USEast waves>", Tab(h));

                // The operator leaves: its row goes, and the bot, given the op flag, moves to the top.
                op.Client.Close();
                Harness.Until(() => Tab(h).Contains("Flags: Viewer@USEast"));
                Assert.Contains("User left: Op@USEast", Tab(h));
                Assert.Contains("I have aquired operator status.", Tab(h));
                Assert.Null(Row(h, "Op@USEast"));
                // The bot's row now comes before Alice and carries the operator icon 0 that Op
                // had.
                Assert.Equal(new[] { "Viewer@USEast", "Alice@USEast" }, List(h).Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Equal(0, List(h).Items[0].ImageIndex);
                Assert.True(h.Bot().bot.iamops);
            }
        }

        [Fact]
        public void Typed_lines_are_sent_paced_and_cq_home_and_profile_work()
        {
            using (Harness h = new Harness())
            {
                Peer boss = h.User("Boss");
                BNET b = h.Joined(h.Profile("Typist"));

                // The credit is read just after its timer has added to it, so both readings are fresh.
                Stopwatch clock = Stopwatch.StartNew();
                // Waiting for queuecount to change lines the readings up with the credit timer, so
                // t0 and q0 are taken right after a tick.
                long before = b.bot.queuecount;
                Harness.Until(() => b.bot.queuecount != before, 1000);
                long t0 = clock.ElapsedMilliseconds;
                long q0 = b.bot.queuecount;
                Type(h, "hello all");
                Harness.Until(() => boss.Has("TALK Typist hello all"));
                before = b.bot.queuecount;
                Harness.Until(() => b.bot.queuecount != before, 1000);
                long q1 = b.bot.queuecount;
                // Credit spent on the line equals the credit before, plus one per elapsed
                // millisecond, minus the credit after. The window is 3500 + 9 * 32 = 3788, plus or
                // minus 150, so 3638 to 3938; 9 is the length of "hello all".
                long spent = q0 + (clock.ElapsedMilliseconds - t0) - q1;
                Assert.InRange(spent, 3500 + 9 * 32 - 150, 3500 + 9 * 32 + 150);

                // Kicked out, the bot queues its way back; /cq drops that and /home goes back at once.
                boss.Say("/kick Typist");
                // The kick leaves /join Home waiting in the queue. /cq must empty it before Type
                // returns, since the check follows with no wait.
                Harness.Until(() => b.bot.queue.Contains("/join Home"));
                Type(h, "/cq");
                Assert.Empty(b.bot.queue);
                Type(h, "/home");
                // The bot's thread may still be finishing the kick's channel change: wait for its join.
                Harness.Until(() => h.Server.Members("Home").Contains("Typist") && b.bot.currentchan == "Home", 2000);

                // A bare /profile is sent first, then one naming Boss@USEast. An empty queue
                // afterwards shows neither line was left queued.
                Type(h, "/profile");
                Type(h, "/profile Boss@USEast");
                Harness.Until(() => Tab(h).Contains("Information for Boss"));
                Assert.Empty(b.bot.queue);
            }
        }

        [Fact]
        public void Profiles_own_account_times_are_logged_and_a_described_user_opens_the_profile_form()
        {
            using (Harness h = new Harness())
            {
                Peer poet = h.User("Poet");
                // Stores a profile for Poet on the server. After the two numbers come the account
                // name, then two profile key names, then their values in the same order; the
                // profile form shows these later.
                BncsPacket p = new BncsPacket(0x27);
                p.InsertUInt32(1);
                p.InsertUInt32(2);
                p.InsertCString("Poet");
                p.InsertCString("profile\\description");
                p.InsertCString("profile\\location");
                p.InsertCString("I write verse");
                p.InsertCString("Here");
                poet.Client.Send(p);
                poet.Say("/w Poet done"); // answered after the server has stored the profile
                Harness.Until(() => poet.Has("WHISPER Poet done"));

                h.Joined(h.Profile("Rhymer"));
                // A fresh account shows zero days, hours and minutes of logged time. Its creation
                // and last logon dates are both today, in the current culture's long date format.
                Harness.Until(() => Tab(h).Contains("TotalTimeLogged: 0 day(s), 0 hour(s), 0 minutes(s), "));
                string today = DateTime.Now.ToLongDateString();
                Assert.Contains("Information for Rhymer", Tab(h));
                Assert.Contains("AccountCreated: " + today, Tab(h));
                Assert.Contains("LastLogon: " + today, Tab(h));

                // The list's Profile menu asks for the selected user's profile.
                Harness.Until(() => Row(h, "Poet@USEast") != null);
                // The Profile command is reached by selecting the row and clicking the private
                // menu item, which is read by reflection from the list's parent GUI.
                Row(h, "Poet@USEast").Selected = true;
                ((ToolStripMenuItem)typeof(GUI).GetField("toolStripMenuItem1", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(List(h).Parent)).PerformClick();
                Harness.Until(() => Application.OpenForms.OfType<frmProfile>().Any());
                using (frmProfile f = Application.OpenForms.OfType<frmProfile>().First())
                {
                    Assert.Equal("Profile: Poet@USEast", f.Text);
                    Assert.Equal("I write verse", Harness.Find<TextBox>(f, "txtDescription").Text);
                    Assert.Equal("Here", Harness.Find<TextBox>(f, "txtLocation").Text);
                    // No sex key was stored, so that field stays empty.
                    Assert.Equal("", Harness.Find<TextBox>(f, "txtSex").Text);
                    f.Close();
                }
            }
        }

        [Fact]
        public void Dropped_connection_is_connected_again_by_the_timer()
        {
            using (Harness h = new Harness())
            {
                BNET b = h.Joined(h.Profile("Comeback"));
                h.Server.Stop();
                // Stopping the server drops the bot. The wait needs both the scheduled retry and
                // an empty Home on the server side.
                Harness.Until(() => h.MainLog.Contains("Reconnecting in 30 seconds") && h.Server.Members("Home").Count == 0);
                // Reuses the port the server had before, which the bot's profile still points at.
                h.Server.Options.Port = h.Server.Port;
                h.Server.Start();
                Stopwatch clock = Stopwatch.StartNew();
                Harness.Until(() => h.Server.Members("Home").Contains("Comeback"), 40000);
                // The retry must land 25 to 40 seconds after the restart, and the second logon
                // shows as a second "Login accepted" line.
                Assert.InRange(clock.ElapsedMilliseconds, 25000, 40000);
                Assert.Equal(2, Count(Tab(h), "Login accepted for: Comeback@USEast"));
                // Once in chat again, the timer's next tick leaves the connection alone.
                Harness.Pump(35000);
                Assert.Contains("Comeback", h.Server.Members("Home"));
                Assert.Equal(2, Count(Tab(h), "Login accepted for: Comeback@USEast"));
            }
        }

        [Fact]
        public void Email_request_is_answered_with_the_profiles_address()
        {
            using (Harness h = new Harness())
            {
                Settings mailer = h.Profile("Mailer");
                mailer.email = "mailer@example.com";
                h.Start(mailer, h.Profile("Silent"));
                // Accounts maps an account name to its registered address. The wait needs the
                // entry to be present and non-null, because null means no address was sent.
                Harness.Until(() => h.Server.Accounts.ContainsKey("Mailer") && h.Server.Accounts["Mailer"] != null);
                Assert.Equal("mailer@example.com", h.Server.Accounts["Mailer"]);
                Harness.Until(() => Tab(h).Contains("Email registered to: mailer@example.com"));
                // A profile without an address sends none.
                Harness.Until(() => h.Server.Members("Home").Contains("Silent"));
                // Gives Silent time after its join for any address request to arrive before null
                // is asserted.
                Harness.Pump(300);
                Assert.Null(h.Server.Accounts["Silent"]);
            }
        }

        [Fact]
        public void Logging_appends_the_session_to_the_profiles_log_file()
        {
            using (Harness h = new Harness())
            {
                Settings set = h.Profile("Scribe");
                set.logging = true;
                h.Joined(set);
                h.User("Quill").Say("note this");
                // The log file lies in a logs folder under the harness directory and is named
                // after the profile's account.
                string file = Path.Combine(Harness.Dir, "logs", "Scribe.txt");
                Harness.Until(() => File.Exists(file) && File.ReadAllText(file).Contains("<Quill@USEast>  note this"));
                string[] lines = File.ReadAllLines(file);
                // Every line begins with a bracketed prefix. The checks below match each message
                // right after its closing bracket.
                Assert.All(lines, l => Assert.StartsWith("[", l));
                string log = string.Join("\n", lines);
                Assert.Contains("] Scribe@USEast connected to useast.battle.net", log);
                Assert.Contains("] Login accepted for: Scribe@USEast", log);
                Assert.Contains("] Entered chat as: Scribe", log);
                Assert.Contains("] Joined Channel Home (", log);
                // The join line carries the user, the product name in brackets, a ping in
                // parentheses that may be negative, and the flags in braces.
                Assert.Matches(@"\] Joined: Quill@USEast \[Starcraft\] \(-?\d+\) \{None\}", log);
            }
        }
    }
}
