/*
 * Hosts the chat view for one bot connection: a read-only coloured log, a channel user list with
 * client icons and a ping column, and an input combo box for typed lines. The constructor only
 * stores references. GUI_Load must run before any client event can reach the control, because it
 * wires every client, list and log handler and hands richTextBox1 to the bot. Each client event
 * handler builds one or more Ixviren.Structs.message parts and passes them, with richTextBox1, to
 * r.rtbADD. Join, show, leave and flag events also build or drop list rows through r's lw methods,
 * while typed input goes through comboBox1_KeyPress.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BNSharp;
using BNSharp.BattleNet;

namespace Ixviren
{
    public partial class GUI : UserControl
    {
        /// <summary>
        /// Bot connection passed to the constructor; name formatting, the send queue, settings and
        /// operator state are all reached through profile.bot.
        /// </summary>
        private Ixviren.Classes.BNET profile;
        /// <summary>
        /// Cached from the constructor argument; every subscription in GUI_Load is made on this
        /// instance, so replacing the field later would leave the handlers attached to the old
        /// client.
        /// </summary>
        private BattleNetClient client;
        /// <summary>
        /// Taken from x.bot.r at construction; every rtbADD and lw call below is made on it with
        /// the target control passed in explicitly.
        /// </summary>
        private Ixviren.Classes.interfaceControl r;
        /// <summary>
        /// Set by any mouse-down in the log and cleared only after a mouse-up copies a selection
        /// longer than one character; while it stays set, SelectionChanged also copies each new
        /// selection.
        /// </summary>
        private bool rtbclicked = false;
        /// <summary>
        /// No events are wired here, only in GUI_Load, so client events raised before the control
        /// first loads are not shown.
        /// </summary>
        public GUI(Ixviren.Classes.BNET x)
        {
            profile = x; client = x.client; r = x.bot.r;
            InitializeComponent();
        }
        /// <summary>
        /// Runs when the control first loads. Handlers are attached with += and never removed in
        /// this control, so they stay on client for as long as it lives.
        /// </summary>
        private void GUI_Load(object sender, EventArgs e)
        {
            this.comboBox1.KeyPress += this.comboBox1_KeyPress;
            this.Resize += new EventHandler(GUI_Resize);
            profile.bot.TheRTB = this.richTextBox1;
            profile.bot.gui = true;
            this.listView1.DoubleClick += this.listView1_DoubleClick;
            this.listView1.MouseClick += this.listView1_MouseClick;

            //client sided events.
            client.WhisperReceived += this.client_WhisperReceived;
            client.UserLeft += this.client_UserLeft;
            client.ServerBroadcast += this.client_ServerBroadcast;
            client.Information += this.client_Information;
            client.InformationReceived += this.client_InformationReceived;
            client.EnteredChat += this.client_EnteredChat;
            client.JoinedChannel += this.client_JoinedChannel;
            client.UserEmoted += this.client_UserEmoted;
            client.ClientCheckFailed += this.client_ClientCheckFailed;
            client.ClientCheckPassed += this.client_ClientCheckPassed;
            client.UserSpoke += this.client_UserSpoke;
            client.WhisperSent += this.client_WhisperSent;
            client.UserJoined += this.client_UserJoined;
            client.UserShown += this.client_UserShown;
            client.LoginFailed += this.client_LoginFailed;
            client.ServerErrorReceived += this.client_ServerErrorReceived;
            client.UserProfileReceived += this.client_UserProfileReceived;
            // Connected and LoginSucceeded use inline delegates that read client.Settings when the
            // event fires, so the name and server shown are whatever the settings hold at that
            // moment.
            client.Connected += delegate(object a, EventArgs b)
            {
                r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Green, string.Format("{0} connected to {1}", profile.bot.server.formatname(client.Settings.Username), client.Settings.Server)));
            };
            client.Disconnected += this.client_Disconnected;
            client.ChannelDidNotExist += this.client_ChannelDidNotExist;
            client.UserFlagsChanged += this.client_UserFlagsChanged;
            client.Error += this.client_Error;
            client.ChannelWasFull += this.client_ChannelWasFull;
            client.ChannelWasRestricted += this.client_ChannelWasRestricted;
            client.LoginSucceeded += delegate(object b, EventArgs c)
            {
                r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Green, string.Format("Login accepted for: {0}", profile.bot.server.formatname(client.Settings.Username))));
            };
            //Richtextbox events.
            richTextBox1.MouseUp += new MouseEventHandler(richTextBox1_MouseUp);
            richTextBox1.MouseDown += new MouseEventHandler(richTextBox1_MouseDown);
            richTextBox1.LinkClicked += new LinkClickedEventHandler(richTextBox1_LinkClicked);
            richTextBox1.SelectionChanged += new EventHandler(richTextBox1_SelectionChanged);
        }
        /// <summary>
        /// Only the right button opens the menu, placed at the click point relative to the list;
        /// its single Profile item is handled by toolStripMenuItem1_Click.
        /// </summary>
        private void listView1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.contextMenuStrip1.Show(listView1, new Point(e.X, e.Y));
            }
        }
        /// <summary>
        /// Turns a double-clicked row into a whisper prefix in front of any text already typed:
        /// with row Foo and box text hi, the box becomes /w, the name from unformatname, then hi.
        /// The caret is then moved to the end so typing continues after it.
        /// </summary>
        private void listView1_DoubleClick(object sender, EventArgs e)
        {
            if (listView1.SelectedItems[0].Text != null)
            {
                this.comboBox1.Text = "/w " + profile.bot.server.unformatname(listView1.SelectedItems[0].Text) + " " + comboBox1.Text;
                comboBox1.Focus(); comboBox1.SelectionStart = this.comboBox1.Text.Length;
            }
        }
        /// <summary>
        /// Only absolute http or https links are opened with the shell's default handler; text that
        /// does not parse as an absolute URI, or any other scheme, is ignored.
        /// </summary>
        private void richTextBox1_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            Uri uri;
            if (Uri.TryCreate(e.LinkText, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(uri.AbsoluteUri);
            }
        }
        /// <summary>
        /// Copies when the press began in this box and more than one character is selected. An
        /// empty or one-character selection leaves rtbclicked set, so a later SelectionChanged
        /// while focused can still copy.
        /// </summary>
        private void richTextBox1_MouseUp(object sender, MouseEventArgs e)
        {
            if (rtbclicked == true && richTextBox1.SelectedText.Length > 1)
            {
                Clipboard.Clear();
                Clipboard.SetText(richTextBox1.SelectedText);
                rtbclicked = false;
            }
        }
        private void richTextBox1_MouseDown(object sender, MouseEventArgs e)
        {
            rtbclicked = true;
        }
        /// <summary>
        /// Clipboard.SetText throws on an empty string, which is what SelectedText holds when a
        /// selection collapses, and the empty catch swallows that along with any clipboard access
        /// error.
        /// </summary>
        private void richTextBox1_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (richTextBox1.Focused == true && rtbclicked == true)
                {
                    Clipboard.SetText(richTextBox1.SelectedText);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Acts only on Enter. The first space-separated word, compared in lower case, picks /cq,
        /// /profile or /home; anything else is treated as chat. After the switch, the whole typed
        /// line is put at the top of the history and the box is cleared. Setting e.Handled keeps
        /// the Enter key from further default processing.
        /// </summary>
        private void comboBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)(Keys.Return))
            {
                // When not connected, Enter just discards the typed text; nothing is queued and
                // nothing goes into the history.
                if (this.client.IsConnected)
                {
                    // Splitting on single spaces means a leading space makes the first word empty,
                    // so " /cq" falls to the default case and is queued as chat.
                    string[] WORDS = comboBox1.Text.Split(' ');
                    switch (WORDS[0].ToLower())
                    {
                        case "/cq":
                            this.profile.bot.queue.Clear();
                            break;
                        case "/profile":
                            // Needs a second word after /profile; without one nothing is asked.
                            // Asterisks are removed from the unformatted name, because
                            // String.Replace with a null new value deletes each match, and the same
                            // cleaned name is passed again when sending. The reply is printed by
                            // client_UserProfileReceived.
                            if (WORDS.Length < 2)
                            {
                                break;
                            }
                            BNSharp.BattleNet.UserProfileRequest request = new UserProfileRequest(profile.bot.server.unformatname(WORDS[1]).Replace("*", null));
                            request.Add(UserProfileKey.Description);
                            request.Add(UserProfileKey.Location);
                            request.Add(UserProfileKey.Sex);
                            profile.bot.client.RequestUserProfile(profile.bot.server.unformatname(WORDS[1]).Replace("*", null), request);
                            break;
                        case "/home":
                            // currentchan is set before the join is sent, so it names the home
                            // channel even if the server then refuses the join.
                            profile.bot.currentchan = profile.bot.set.HomeChannel;
                            client.SendMessage("/join " + profile.bot.set.HomeChannel);
                            break;
                        default:
                            // Lines of 1 to 223 characters go to qtadd. An empty line, or one of
                            // 224 characters or more, is dropped without notice but still lands in
                            // the history below.
                            if (this.comboBox1.Text.Length < 224 && this.comboBox1.Text.Length > 0)
                            {
                                profile.bot.qtadd(this.comboBox1.Text, false, null);
                            }
                            break;
                    }
                    // Trims the oldest entry from the end before inserting, so the history settles
                    // at 101 items: at 101, one is removed to leave 100 and the new line makes 101
                    // again.
                    if (this.comboBox1.Items.Count > 100)
                    {
                        this.comboBox1.Items.RemoveAt(this.comboBox1.Items.Count - 1);
                    }
                    comboBox1.Items.Insert(0, comboBox1.Text);
                    comboBox1.Text = null; e.Handled = true;
                }
                else { e.Handled = true; comboBox1.Text = null; }
            }
        }
        private void GUI_Resize(object sender, EventArgs e)
        {
            richTextBox1.Top = 10;
            richTextBox1.Height = this.Height - 30 - comboBox1.Height;
            richTextBox1.Left = 10;
            richTextBox1.Width = this.Width - listView1.Width - 30;
            listView1.Top = 10;
            listView1.Height = this.Height - 30 - comboBox1.Height;
            listView1.Left = richTextBox1.Width + 20;
            comboBox1.Top = richTextBox1.Height + 20;
            comboBox1.Width = this.Width - 20;
            comboBox1.Left = 10;
        }
        /// <summary>
        /// Full, restricted and missing-channel notices are shown like server errors, in red with
        /// the server's text after ERROR:; client_Error instead uses dark red and prints e.Error.
        /// </summary>
        private void client_ChannelWasRestricted(object sender, BNSharp.ServerChatEventArgs e)
        {
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Red, string.Format("ERROR: {0}", e.Text)));
        }
        private void client_ChannelWasFull(object sender, ServerChatEventArgs e)
        {
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Red, string.Format("ERROR: {0}", e.Text)));
        }
        private void client_ChannelDidNotExist(object sender, ServerChatEventArgs e)
        {
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Red, string.Format("ERROR: {0}", e.Text)));
        }
        private void client_Error(object sender, BNSharp.ErrorEventArgs e)
        {
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.DarkRed, string.Format("ERROR: {0}", e.Error)));
        }
        private void client_ServerErrorReceived(object sender, BNSharp.ServerChatEventArgs e)
        {
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Red, string.Format("ERROR: {0}", e.Text)));
        }
        /// <summary>
        /// Only reports the disconnect; the reconnect notice depends on profile.bot.forcereconnect,
        /// and no reconnect is started from here.
        /// </summary>
        private void client_Disconnected(object sender, System.EventArgs e)
        {
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Red, string.Format("Disconnected from {0}", client.Settings.Server)));
            if (profile.bot.forcereconnect == true) { r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Yellow, "Reconnecting is 30 seconds.")); }
        }
        /// <summary>
        /// The row is removed by its formatted name, the same text used as the row text when rows
        /// are added, so adding and removing must format names alike.
        /// </summary>
        private void client_UserLeft(object sender, UserEventArgs e)
        {
            string username = profile.bot.server.formatname(e.User.Username);
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Red, string.Format("User left: {0}", username)));
            r.lwREM(listView1, username);
        }
        /// <summary>
        /// An emote is one yellow part such as &lt;Foo waves&gt;, while client_UserSpoke prints the
        /// name and the text as two differently coloured parts.
        /// </summary>
        private void client_UserEmoted(object sender, ChatMessageEventArgs e)
        {
            string username = profile.bot.server.formatname(e.Username);
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Yellow, string.Format("<{0} {1}>", username, e.Text)));
        }
        private void client_UserSpoke(object sender, ChatMessageEventArgs e)
        {
            string username = profile.bot.server.formatname(e.Username);
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Yellow, string.Format("<{0}> ", username)), new Ixviren.Structs.message(Color.White, e.Text));
        }
        /// <summary>
        /// Builds a list row: the icon, name colour and extra tooltip text come from the bot's
        /// clienticon, clientcolor and ftxt, given the event and the stat string split on spaces.
        /// The ping subitem gets its own colour only because UseItemStyleForSubItems is false.
        /// client_UserShown and client_UserFlagsChanged build the same row, so a change to the
        /// layout belongs in all three.
        /// </summary>
        private void client_UserJoined(object sender, UserEventArgs e)
        {
            string username = profile.bot.server.formatname(e.User.Username);
            string[] stats = e.User.Stats.LiteralText.Split(' ');
            ListViewItem listItem = new ListViewItem();
            listItem.Text = username;
            listItem.UseItemStyleForSubItems = false;
            listItem.ImageIndex = profile.bot.clienticon(e, stats);
            listItem.ForeColor = profile.bot.clientcolor(e);
            listItem.ToolTipText = username + System.Environment.NewLine + "Client: " + e.User.Stats.Product.Name + System.Environment.NewLine + "Flags: " + e.User.Flags + System.Environment.NewLine + profile.bot.ftxt(e, stats);
            ListViewItem.ListViewSubItem pingitem = new ListViewItem.ListViewSubItem();
            pingitem.Text = e.User.Ping.ToString();
            pingitem.ForeColor = profile.bot.getpingcolor(e.User.Ping);
            listItem.SubItems.Add(pingitem);
            r.lwADD(listView1, listItem);
            r.rtbADD(richTextBox1, 
                new Ixviren.Structs.message(Color.SeaGreen, "Joined: "), 
                new Ixviren.Structs.message(Color.SandyBrown, username), 
                new Ixviren.Structs.message(Color.SlateBlue, string.Format(" [{0}]", e.User.Stats.Product.Name)), 
                new Ixviren.Structs.message(Color.SlateGray, " (" + e.User.Ping + ")"), 
                new Ixviren.Structs.message(Color.RoyalBlue, " {" + e.User.Flags + "} "));
        }
        /// <summary>
        /// A header line is printed only when the reply holds none of Sex, Location or Description.
        /// The time fields then follow in a fixed order, each only when its key is present.
        /// </summary>
        private void client_UserProfileReceived(object sender, BNSharp.BattleNet.UserProfileEventArgs e)
        {
            if (!(e.Profile.Contains(BNSharp.BattleNet.UserProfileKey.Sex) || e.Profile.Contains(UserProfileKey.Location) || e.Profile.Contains(UserProfileKey.Description)))
            {
                r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.BlueViolet, "Information for " + e.Profile.UserName));
            }
            if (e.Profile.Contains(UserProfileKey.AccountCreated))
            {
                string[] ac = e.Profile[UserProfileKey.AccountCreated].Split(' ');
                // The value holds the high and low 32-bit halves of a Windows FILETIME
                // (100-nanosecond ticks since 1601 UTC) as decimal text separated by a space. For
                // "30000000 5" the result is 30000000 shifted left 32, OR 5; a lone number is
                // taken as the high half with a low half of 0.
                ulong fileTime = ((ulong)Convert.ToInt32(ac[0])) << 32 | (ac.Length > 1 ? Convert.ToUInt32(ac[1]) : 0UL);
                DateTime date = DateTime.FromFileTime((long)fileTime).ToLocalTime();
                r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.BlueViolet, "AccountCreated: " + date.ToLongDateString() + " " + date.ToLongTimeString()));
            }
            if (e.Profile.Contains(UserProfileKey.LastLogon))
            {
                string[] ll = e.Profile[UserProfileKey.LastLogon].Split(' ');
                // Decoded the same way as AccountCreated: high half, space, low half.
                ulong fileTime = ((ulong)Convert.ToInt32(ll[0])) << 32 | (ll.Length > 1 ? Convert.ToUInt32(ll[1]) : 0UL);
                DateTime date = DateTime.FromFileTime((long)fileTime).ToLocalTime();
                r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.BlueViolet, "LastLogon: " + date.ToLongDateString() + " " + date.ToLongTimeString()));
            }
            if (e.Profile.Contains(UserProfileKey.LastLogoff))
            {
                string[] ll = e.Profile[UserProfileKey.LastLogoff].Split(' ');
                // Same high and low decoding as the other two time fields.
                ulong fileTime = ((ulong)Convert.ToInt32(ll[0])) << 32 | (ll.Length > 1 ? Convert.ToUInt32(ll[1]) : 0UL);
                DateTime date = DateTime.FromFileTime((long)fileTime).ToLocalTime();
                r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.BlueViolet, "LastLogoff: " + date.ToLongDateString() + " " + date.ToLongTimeString()));
            }
            if (e.Profile.Contains(UserProfileKey.TotalTimeLogged))
            {
                // Read as a count of seconds; Days takes everything past 24 hours, so 90061 prints
                // 1 day(s), 1 hour(s), 1 minutes(s), 1 second(s).
                TimeSpan ts = TimeSpan.FromSeconds(Convert.ToDouble(e.Profile[UserProfileKey.TotalTimeLogged]));
                r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.BlueViolet, "TotalTimeLogged: " + ts.Days + " day(s), " + ts.Hours + " hour(s), " + ts.Minutes + " minutes(s), " + ts.Seconds + " second(s)."));
            }
        }
        private void client_LoginFailed(object sender, LoginFailedEventArgs e)
        {
            // The reason forms one red part and the status code with its description forms a
            // second; nothing is retried here.
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Red, "Login Failed..." + e.Reason), new Ixviren.Structs.message(Color.Red, "" + e.StatusCode + " " + e.Description));
        }
        private void client_ClientCheckPassed(object sender, EventArgs e)
        {
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Green, "Client check passed... "));
        }
        private void client_ClientCheckFailed(object sender, ClientCheckFailedEventArgs e)
        {
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Red, "Client check failed... " + e.Reason));
        }
        private void client_EnteredChat(object sender, EnteredChatEventArgs e)
        {
            // Shows the unique name assigned on entering chat, together with the raw stat string.
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.LightSkyBlue, "Entered chat as " + e.UniqueUsername + " " + e.Statstring));
        }
        /// <summary>
        /// Adds a row only when the raw username differs from profile.bot.lastname. The operator
        /// notice also requires iamops and a name equal to both the connected and the configured
        /// username after formatting.
        /// </summary>
        private void client_UserShown(object sender, BNSharp.UserEventArgs e)
        {
            string username = profile.bot.server.formatname(e.User.Username);
            string[] stats = e.User.Stats.LiteralText.Split(' ');
            // This control only ever sets iamops to true, here and in client_UserFlagsChanged;
            // nothing in it resets the flag.
            if (profile.bot.server.formatname(profile.bot.set.Username).ToLower() == username.ToLower() && profile.bot.isops(e)) { profile.bot.iamops = true; }
            if (profile.bot.lastname != e.User.Username)
            {
                if (username.ToLower() == profile.bot.server.formatname(this.client.Settings.Username).ToLower() && profile.bot.iamops == true && profile.bot.server.formatname(profile.bot.set.Username) == username)
                {
                    r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Crimson, "I have aquired operator status."));
                }
                ListViewItem listItem = new ListViewItem();
                listItem.Text = username;
                listItem.UseItemStyleForSubItems = false;
                listItem.ImageIndex = profile.bot.clienticon(e, stats);
                listItem.ForeColor = profile.bot.clientcolor(e);
                listItem.ToolTipText = username + System.Environment.NewLine + "Client: " + e.User.Stats.Product.Name + System.Environment.NewLine + "Flags: " + e.User.Flags + System.Environment.NewLine + profile.bot.ftxt(e, stats);
                ListViewItem.ListViewSubItem pingitem = new ListViewItem.ListViewSubItem();
                pingitem.Text = e.User.Ping.ToString();
                pingitem.ForeColor = profile.bot.getpingcolor(e.User.Ping);
                listItem.SubItems.Add(pingitem);
                r.lwADD(listView1, listItem);
            }
        }
        /// <summary>
        /// Clears the list before passing the new channel name to r.lwCHANNEL, so rows from the
        /// previous channel are dropped when the channel changes.
        /// </summary>
        private void client_JoinedChannel(object sender, BNSharp.ServerChatEventArgs e)
        {
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Green, profile.bot.server.formatname(client.Settings.Username) + " joined channel: " + e.Text + " (" + e.Flags + ")"));
            r.lwCLEAR(listView1);
            r.lwCHANNEL(listView1, e.Text);
        }
        private void client_ServerBroadcast(object sender, BNSharp.ServerChatEventArgs e)
        {
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Blue, "Broadcast: " + e.Text));
        }
        /// <summary>
        /// One fixed server notice about registering an e-mail address is replaced by a report of
        /// set.email, or by a note that none is configured when it is empty. This handler only
        /// prints and sends nothing; every other notice is shown in teal.
        /// </summary>
        private void client_Information(object sender, InformationEventArgs e)
        {
            if (e.Information.Contains("Battle.net has requested that you register an e-mail address with this account.  You will not be notified again."))
            {
                if (profile.bot.set.email.Length > 0) { r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.DarkOrchid, "Email registered to: "), new Ixviren.Structs.message(Color.Goldenrod, profile.bot.set.email)); }
                else { r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.YellowGreen, "You haven't set an email in the config, unable to registered this account to an email.")); }
            }
            else
            {
                r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Teal, "Information: " + e.Information));
            }
        }
        private void client_InformationReceived(object sender, ServerChatEventArgs e)
        {
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Yellow, "Information: " + e.Text));
        }
        /// <summary>
        /// Incoming whispers are blue and prefixed FROM, while client_WhisperSent shows outgoing
        /// ones in white with TO; both format the other party's name the same way.
        /// </summary>
        private void client_WhisperReceived(object sender, ChatMessageEventArgs e)
        {
            string username = profile.bot.server.formatname(e.Username);
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Blue, "FROM: <" + username + "> " + e.Text));
        }
        private void client_WhisperSent(object sender, ChatMessageEventArgs e)
        {
            r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.White, "TO: <" + profile.bot.server.formatname(e.Username) + "> " + e.Text));
        }
        /// <summary>
        /// Unlike client_UserShown, this prints the operator notice every time the configured
        /// account's flags pass isops, so it can repeat on each flag change. The rebuilt row goes
        /// to r.lwUPDATE rather than lwADD, and the log line uses the same parts as a join.
        /// </summary>
        private void client_UserFlagsChanged(object sender, BNSharp.UserEventArgs e)
        {
            string username = profile.bot.server.formatname(e.User.Username);
            string[] stats = e.User.Stats.LiteralText.Split(' ');
            if (profile.bot.server.formatname(profile.bot.set.Username).ToLower() == username.ToLower() && profile.bot.isops(e))
            {
                profile.bot.iamops = true;
                r.rtbADD(richTextBox1, new Ixviren.Structs.message(Color.Crimson, "I have aquired operator status."));
            }
            //listview part
            ListViewItem listItem = new ListViewItem();
            listItem.Text = username;
            listItem.UseItemStyleForSubItems = false;
            listItem.ImageIndex = profile.bot.clienticon(e, stats);
            listItem.ForeColor = profile.bot.clientcolor(e);
            listItem.ToolTipText = username + System.Environment.NewLine + "Client: " + e.User.Stats.Product.Name + System.Environment.NewLine + "Flags: " + e.User.Flags + System.Environment.NewLine + profile.bot.ftxt(e, stats);
            ListViewItem.ListViewSubItem pingitem = new ListViewItem.ListViewSubItem();
            pingitem.Text = e.User.Ping.ToString();
            pingitem.ForeColor = profile.bot.getpingcolor(e.User.Ping);
            listItem.SubItems.Add(pingitem);
            r.lwUPDATE(listView1, listItem);
            r.rtbADD(richTextBox1, 
                new Ixviren.Structs.message(Color.Salmon, "Flags: "), 
                new Ixviren.Structs.message(Color.SandyBrown, username), 
                new Ixviren.Structs.message(Color.SlateBlue, " [" + e.User.Stats.Product.Name + "]"), 
                new Ixviren.Structs.message(Color.SlateGray, " (" + e.User.Ping + ")"), 
                new Ixviren.Structs.message(Color.RoyalBlue, " {" + e.User.Flags + "} "));
        }
        /// <summary>
        /// Sends the same request as the /profile command, for the selected row; with nothing
        /// selected, clicking Profile does nothing.
        /// </summary>
        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count > 0 && listView1.SelectedItems[0].Text != null)
            {
                UserProfileRequest request = new UserProfileRequest(profile.bot.server.unformatname(listView1.SelectedItems[0].Text).Replace("*", null));
                request.Add(UserProfileKey.Description);
                request.Add(UserProfileKey.Location);
                request.Add(UserProfileKey.Sex);
                profile.bot.client.RequestUserProfile(profile.bot.server.unformatname(listView1.SelectedItems[0].Text).Replace("*", null), request);
            }
        }
    }
}
