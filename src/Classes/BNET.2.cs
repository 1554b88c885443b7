/*
 * Binds one Battle.net chat connection to a bot. The constructor builds a BattleNetClient from the
 * settings, copies the client, server, output box, form and settings into the shared bot object,
 * and subscribes handlers to the client's events. The handlers keep bot.chan and bot.clan in step
 * with what the server reports, turn triggered chat and whispers into bot.commands calls, and pass
 * join, ban and reply lines to bot.qtadd. Flags on bot carry state from one event to a later one:
 * firstjoin runs from login to the first channel join, forcereconnect from login or chat entry to
 * a later disconnect, currentchan across channel changes, and each entry's banned mark from ban
 * notices to the next join. Subscribers to pWinUP are told after a disconnect, chat entry, a
 * channel join or hiding the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BNSharp;
using BNSharp.BattleNet.Clans;
using BNSharp.BattleNet;
using System.Windows.Forms;
using System.Drawing;

namespace Ixviren.Classes
{
    public class BNET
    {
        /// <summary>
        /// BNCS packet id written at the head of the packet that carries the configured e-mail
        /// address in client_Information.
        /// </summary>
        private const byte SetEmailPacketId = 0x59;

        /// <summary>
        /// Handler signature that receives the BNET instance whose state changed.
        /// </summary>
        public delegate void pWinUPDATE(BNET p);
        /// <summary>
        /// Backing field for pWinUP. It stays null until a handler is added, so every raise site
        /// checks it before calling Invoke.
        /// </summary>
        private pWinUPDATE WinUp;

        /// <summary>
        /// Custom accessors let outside code only add or remove handlers, while raising the event
        /// stays inside this class.
        /// </summary>
        public event pWinUPDATE pWinUP
        {
            add { WinUp += value; }
            remove { WinUp -= value; }
        }
        /// <summary>
        /// This form is shown and hidden by window(bool) and is the Invoke target in the clan
        /// invite and profile handlers. The constructor doesn't set it, so it has to be assigned
        /// before those paths run.
        /// </summary>
        public Form Window;
        /// <summary>
        /// Connection created in the constructor from the Settings; the same instance is stored in
        /// bot.client.
        /// </summary>
        public BattleNetClient client;
        private interfaceControl IC = new interfaceControl();
        /// <summary>
        /// Shared state that every handler reads and writes: the channel and clan lists, settings,
        /// flags and the outgoing queue.
        /// </summary>
        public clsObjects bot = new clsObjects();


        /// <summary>
        /// Adds the text to bot.queue only while the client is connected. Text given while
        /// disconnected is dropped, not held for later.
        /// </summary>
        public void sendmessage(string txt)
        {
            if (client.IsConnected)
            {
                bot.queue.Add(txt);
            }
        }
        /// <summary>
        /// Shows the window for true and hides it for false, and records the visibility in
        /// bot.thewin. It does nothing at all while bot.gui is true.
        /// </summary>
        public void window(bool x)
        {
            if (!bot.gui)
            {
                if (x)
                {
                    Window.Show();
                    bot.thewin = true;
                }
                else
                {
                    Window.Hide();
                    bot.thewin = false;
                }
            }
        }
        /// <summary>
        /// Fills the bot fields before wiring the handlers. bot.server must be set before
        /// set.master is passed through formatname below. Nothing here connects; the handlers only
        /// begin to fire once the client connects.
        /// </summary>
        public BNET(RichTextBox RTB, Settings set, Form X, clsServer server)
        {

            client = new BattleNetClient(set);
            bot.client = client;
            bot.server = server;
            bot.MainRTB = RTB;
            bot.overallform = X;
            bot.set = set;
            // Starts at the home channel, so the rejoin handlers have a channel to return to
            // before any join has been reported.
            bot.currentchan = bot.set.HomeChannel;
            client.WhisperReceived += new ChatMessageEventHandler(client_WhisperReceived);
            client.UserLeft += new UserEventHandler(client_UserLeft);
            client.ServerBroadcast += new ServerChatEventHandler(client_ServerBroadcast);
            client.Information += new InformationEventHandler(client_Information);
            client.InformationReceived += new ServerChatEventHandler(client_InformationReceived);
            // Reports the connection in green for bot.MainRTB and, while bot.gui is false, also
            // for bot.TheRTB. gui is read when the event fires, not when the handler is attached.
            client.Connected += delegate(object a, EventArgs b)
            {
                IC.rtbADD(bot.MainRTB, new Structs.message(Color.Green, string.Format("{0} connected to {1}", bot.server.formatname(client.Settings.Username), client.Settings.Server)));
                if (!bot.gui)
                {
                    IC.rtbADD(bot.TheRTB, new Structs.message(Color.Green, string.Format("Connected to: {0}", client.Settings.Server)));
                }

            };
            client.EnteredChat += new EnteredChatEventHandler(client_EnteredChat);
            client.JoinedChannel += new ServerChatEventHandler(client_JoinedChannel);
            client.UserEmoted += new ChatMessageEventHandler(client_UserEmoted);
            client.ClientCheckFailed += new ClientCheckFailedEventHandler(client_ClientCheckFailed);
            client.ClientCheckPassed += new EventHandler(client_ClientCheckPassed);
            client.UserSpoke += new ChatMessageEventHandler(client_UserSpoke);
            client.WhisperSent += new ChatMessageEventHandler(client_WhisperSent);
            client.UserJoined += new UserEventHandler(client_UserJoined);
            client.UserShown += new UserEventHandler(client_UserShown);
            client.LoginFailed += new LoginFailedEventHandler(client_LoginFailed);
            client.ServerErrorReceived += new ServerChatEventHandler(client_ServerErrorReceived);
            client.UserProfileReceived += new UserProfileEventHandler(client_UserProfileReceived);
            client.Disconnected += new EventHandler(client_Disconnected);
            client.ChannelDidNotExist += new ServerChatEventHandler(client_ChannelDidNotExist);
            client.ClanInvitationReceived += new ClanInvitationEventHandler(client_ClanInvitationReceived);
            client.UserFlagsChanged += new UserEventHandler(client_UserFlagsChanged);
            client.Error += new ErrorEventHandler(client_Error);
            client.ChannelWasFull += new ServerChatEventHandler(client_ChannelWasFull);
            client.ChannelWasRestricted += new ServerChatEventHandler(client_ChannelWasRestricted);
            client.ClanMemberQuit += new ClanMemberStatusEventHandler(client_ClanMemberQuit);
            client.ClanFormationInvitationReceived += new ClanFormationInvitationEventHandler(client_ClanFormationInvitationReceived);
            // Besides reporting the login, it sets bot.firstjoin so client_JoinedChannel treats
            // the next reported channel as the first one after login.
            client.LoginSucceeded += delegate(object a, EventArgs b)
            {
                IC.rtbADD(bot.MainRTB, new Structs.message(Color.Green, string.Format("Login accepted for: {0}", bot.server.formatname(client.Settings.Username))));
                if (!bot.gui)
                {
                    IC.rtbADD(bot.TheRTB, new Structs.message(Color.Green, string.Format("Login accepted for: {0}", client.Settings.Username)));
                }
                bot.firstjoin = true;
            };
            client.ClanMemberListReceived += new ClanMemberListEventHandler(client_ClanMemberListReceived);
            client.ClanMemberStatusChanged += new ClanMemberStatusEventHandler(client_ClanMemberStatusChanged);
            // Set after all handlers are wired. The Connected and LoginSucceeded handlers read it
            // when they fire.
            bot.gui = false;
            // The master name is normalized with formatname before bot.dbload runs, and only when
            // a database file is configured.
            if (set.databasefile != null)
            {
                if (set.master != null)
                {
                    set.master = bot.server.formatname(set.master);
                }
                bot.dbload();
            }
        }

        /// <summary>
        /// Matches by case-insensitive name and updates status, rank and location in place. A
        /// member not yet in bot.clan is ignored, not added.
        /// </summary>
        void client_ClanMemberStatusChanged(object sender, ClanMemberStatusEventArgs e)
        {
            clsClan Usr = bot.clan.Find(u => u.username.ToLower() == e.Member.Username.ToLower());
            if (Usr != null)
            { 
            Usr.status = e.Member.CurrentStatus;
            Usr.rank = e.Member.Rank;
            Usr.location = e.Member.Location;
            }
        }



        /// <summary>
        /// Removes the matching entry. When none matches, Find yields null and List.Remove(null)
        /// just returns false.
        /// </summary>
        void client_ClanMemberQuit(object sender, ClanMemberStatusEventArgs e)
        {
            clsClan Usr = bot.clan.Find(u => u.username.ToLower() == e.Member.Username.ToLower());
            bot.clan.Remove(Usr);
        }
        /// <summary>
        /// Appends one clsClan per reported member without clearing bot.clan first, so entries
        /// already in the list stay.
        /// </summary>
        void client_ClanMemberListReceived(object sender, ClanMemberListEventArgs e)
        {
            for (int i = 0; i != e.Members.Count; i++)
            {
                bot.clan.Add(new clsClan(e.Members[i].Username, e.Members[i].Location, e.Members[i].CurrentStatus, e.Members[i].Rank));
            }
        }
        void client_ClanFormationInvitationReceived(object sender, ClanFormationInvitationEventArgs e)
        {
        }


        /// <summary>
        /// A restricted channel leads to a request to rejoin bot.currentchan, the last channel
        /// recorded. The same /join is used for a full channel and for the channel-ban error.
        /// </summary>
        void client_ChannelWasRestricted(object sender, ServerChatEventArgs e)
        {
            bot.qtadd("/join " + bot.currentchan, false, null);
        }
        void client_ChannelWasFull(object sender, ServerChatEventArgs e)
        {
            bot.qtadd("/join " + bot.currentchan, false, null);
        }

        void client_ChannelDidNotExist(object sender, ServerChatEventArgs e)
        {
        }

        void client_Error(object sender, BNSharp.ErrorEventArgs e)
        {
        }

        /// <summary>
        /// Only a server error containing the channel-ban text triggers a rejoin of
        /// bot.currentchan; other errors are ignored.
        /// </summary>
        void client_ServerErrorReceived(object sender, ServerChatEventArgs e)
        {
            if (e.Text.Contains("You are banned from that channel"))
            {
                bot.qtadd("/join " + bot.currentchan, false, null);
            }
        }


        /// <summary>
        /// When forcereconnect is set, by client_LoginFailed or client_EnteredChat, Connect is
        /// called before the disconnect is reported and before pWinUP subscribers run.
        /// </summary>
        void client_Disconnected(object sender, EventArgs e)
        {
            if (bot.forcereconnect)
            {
                client.Connect();
            }
            IC.rtbADD(bot.MainRTB, new Structs.message(Color.Green, string.Format("{0} disconnected from {1}", bot.server.formatname(client.Settings.Username), client.Settings.Server)));
            if (WinUp != null)
            {
                WinUp.Invoke(this);
            }
        }

        /// <summary>
        /// Cancels the close and hides the form instead, so the same Window can be shown again
        /// through window(true). bot.thewin follows the visibility.
        /// </summary>
        void Window_FormClosing(object sender, FormClosingEventArgs e)
        {
            bot.thewin = false;
            e.Cancel = true;
            Window.Hide();
            IC.rtbADD(bot.MainRTB, new Structs.message(Color.Green, string.Format("{0} is now hidden", bot.server.formatname(client.Settings.Username))));
            if (WinUp != null)
            {
                WinUp.Invoke(this);
            }
        }

        /// <summary>
        /// Keeps the entry in bot.chan and only marks it out of channel, with lasttalk reset. Its
        /// banned mark therefore survives until the user's next join.
        /// </summary>
        void client_UserLeft(object sender, UserEventArgs e)
        {
            string user = bot.server.formatname(e.User.Username);
            bot.chan.ForEach(u =>
            {
                if (u.username.ToLower() == user.ToLower())
                {
                    u.inchannel = false;
                    u.lasttalk = 0;
                }
            });

        }
        /// <summary>
        /// Emotes only go through the phrase ban check, with no trigger parsing. Unlike
        /// client_UserSpoke, this check runs even when bot.slave is set.
        /// </summary>
        void client_UserEmoted(object sender, ChatMessageEventArgs e)
        {
            string user = bot.server.formatname(e.Username);
            if (bot.set.phraseban)
            {
                // A non-empty return from cphraseban becomes the ban reason; null or empty means
                // no ban.
                string ReturnBan = bot.cphraseban(user, e.Text);
                if (!String.IsNullOrEmpty(ReturnBan))
                {
                    bot.qtadd(string.Format("/ban {0} PhraseBan: {1}", user, ReturnBan), false, null);
                }
            }
        }
        /// <summary>
        /// Handles channel chat, and only while bot.slave is false. It answers ?trigger, dispatches
        /// triggered commands to bot.commands with false, then runs the phrase ban check.
        /// </summary>
        void client_UserSpoke(object sender, ChatMessageEventArgs e)
        {
            string user = bot.server.formatname(e.Username);
            if (!bot.slave)
            {
                // Answers only users whose dbget level is at least 1. If the trigger itself is
                // '?', the same text also passes the prefix test below and is dispatched as the
                // command 'trigger' too.
                if (e.Text.ToLower().Equals("?trigger") && bot.dbget(user) >= 1)
                {
                    // For a multi-character trigger, each character's code is listed, zero-padded
                    // to three digits when under 100, with spaces between the codes and ']' after
                    // the last. For trigger '!@' (codes 33 and 64) the reply is 'Trigger is set to
                    // !@ [ Alt + 033 064]'.
                    if (bot.set.trigger.Length > 1)
                    {
                        char[] chararray = bot.set.trigger.ToCharArray();
                        string build = "";
                        for (int i = 0; i != chararray.Length; i++)
                        {
                            int assci = chararray[i];

                            if (i == 0)
                            { // if its the first
                                if (assci < 100)
                                {  // if the assci code is < 100
                                    build = "Trigger is set to " + bot.set.trigger + " [ Alt + 0" + assci + " ";
                                }
                                else
                                {
                                    build = "Trigger is set to " + bot.set.trigger + " [ Alt + " + assci + " ";
                                }
                            }
                            else if (i == chararray.Length - 1)
                            { // if its the last
                                if (assci < 100)
                                {
                                    build = build + "0" + assci + "]";
                                }
                                else
                                {
                                    build = build + assci + "]";
                                }
                            }
                            else
                            { // if its one in the middle
                                if (assci < 100)
                                {
                                    build = build + "0" + assci + " ";
                                }
                                else
                                {
                                    build = build + assci + " ";
                                }
                            }
                        }
                        bot.qtadd(build, false, user);
                    }
                    else
                    {
                        // Convert.ToChar needs a string of exactly one character here. For '!'
                        // (33) the reply is 'Trigger is set to ! [ Alt + 033 ] '; a code of 100 or
                        // more is shown without padding.
                        char x = Convert.ToChar(bot.set.trigger);
                        int assci = x;
                        if (assci < 100)
                        {
                            bot.qtadd("Trigger is set to " + bot.set.trigger + " [ Alt + 0" + assci + " ] ", false, user);
                        }
                        else
                        {
                            bot.qtadd("Trigger is set to " + bot.set.trigger + " [ Alt + " + assci + " ] ", false, user);
                        }
                    }
                }
                if (e.Text.StartsWith(bot.set.trigger) || e.Text.StartsWith("\\"))
                {
                    string cmd = "";
                    // A text of two characters or fewer leaves cmd empty. With no ';' in it,
                    // bot.commands is still called, with an empty command; '!x' is such a case.
                    if (e.Text.Length > 2)
                    {
                        if (e.Text.StartsWith(bot.set.trigger))
                        {
                            cmd = e.Text.Substring(bot.set.trigger.Length);
                        }
                        else
                        {
                            // The backslash prefix is one character, whatever the trigger length.
                            cmd = e.Text.Substring(1);
                        }
                    }
                    // Splits chained commands. The first part runs if it is non-empty. Each later
                    // part drops its first character, the space expected after ';', and runs only
                    // if more than one character remains. For '!ab; cd' the calls are 'ab' and
                    // 'cd'; for '!ab;c' only 'ab' runs.
                    if (cmd.Contains(";"))
                    {
                        char[] charSeparators = new char[] { ';' };
                        string[] multi = cmd.Split(charSeparators);
                        for (int i = 0; i != multi.Length; i++)
                        {
                            if (i > 0)
                            {
                                if (multi[i].Length > 1)
                                {
                                    multi[i] = multi[i].Substring(1);
                                    bot.commands(user, multi[i], false);
                                }
                            }
                            else if (!String.IsNullOrEmpty(multi[i]))
                            {
                                bot.commands(user, multi[i], false);
                            }

                        }
                    }
                    else
                    {
                        bot.commands(user, cmd, false);
                    }
                }
                // The phrase ban runs after command dispatch, so one triggered line can both run a
                // command and get its speaker banned.
                if (bot.set.phraseban)
                {
                    string ReturnBan = bot.cphraseban(user, e.Text);
                    if (!String.IsNullOrEmpty(ReturnBan))
                    {
                        bot.qtadd(string.Format("/ban {0} PhraseBan: {1}", user, ReturnBan), false, null);
                    }
                }
            }
        }


        /// <summary>
        /// Records or refreshes the joiner in bot.chan. Then, when bot.slave is false and
        /// bot.iamops is set, it applies the join bans to users whose dbget level is below 1.
        /// banned is not reset here, and that is what lets an earlier ban mark lead to a Ban
        /// Evasion ban.
        /// </summary>
        void client_UserJoined(object sender, UserEventArgs e)
        {

            string user = bot.server.formatname(e.User.Username);
            string[] UserInfo = e.User.Stats.LiteralText.Split(' ');

            clsChannel X = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
            // A new user gets an entry marked in channel and not banned. Find runs again so X
            // points at the stored entry.
            if (X == null)
            {
                bot.chan.Add(new clsChannel(user, e.User.Ping, e.User.Flags.ToString(), (true), bot.isops(e), e.User.Stats.Product.ProductCode, DateTime.Now.Ticks, 0, false));
                X = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
            }
            else
            {
                X.ping = e.User.Ping;
                X.flags = e.User.Flags.ToString();
                X.client = e.User.Stats.Product.ProductCode;
                X.isops = bot.isops(e);
                X.jointime = DateTime.Now.Ticks;
                X.lasttalk = 0;
                X.inchannel = true;
            }
            if (!bot.slave)
            {
                int accessresult = bot.dbget(user);
                // The checks run in order and the first matching branch wins: lockdown, then ping
                // bans, then the database, tag and evasion checks. A user already marked banned
                // skips the first two and lands in the last group.
                if (accessresult < 1 && bot.iamops)
                {
                    if (bot.set.lockdown && !X.banned)
                    {
                        // Every ban in this method uses the raw e.User.Username, not the formatted
                        // name.
                        bot.qtadd("/ban " + e.User.Username + " Lockdown", false, "");
                    }
                    else if (bot.set.pingban && !X.banned)
                    {
                        // Each rule in set.pingbans is an operator character followed by a number.
                        // With ',' present, each part is one rule; parts of one character or less
                        // are skipped, and the first match bans and returns. For '>300,<5' a ping
                        // of 450 gives 'Pingban(450>300)'. Convert.ToInt32 throws on a number it
                        // cannot parse.
                        int pingresult = Convert.ToInt32(e.User.Ping);

                        string head = null;
                        if (bot.set.pingbans.Contains(","))
                        {
                            char[] charSeparators = new char[] { ',' };
                            string[] multi = bot.set.pingbans.Split(charSeparators);
                            for (int i = 0; i != multi.Length; i++)
                            {
                                if (multi[i].Length > 1)
                                {
                                    head = multi[i].Substring(0, 1);
                                    multi[i] = multi[i].Remove(0, 1);
                                    // Only '>', '<' and '=' are recognised; a part starting with
                                    // any other character is ignored.
                                    if (head == ">")
                                    {
                                        if (pingresult > Convert.ToInt32(multi[i]))
                                        {
                                            bot.qtadd("/ban " + e.User.Username + " Pingban(" + pingresult + ">" + Convert.ToInt32(multi[i]) + ")", false, "");
                                            X.banned = true;
                                            return;
                                        }
                                    }
                                    else if (head == "<")
                                    {
                                        if (pingresult < Convert.ToInt32(multi[i]))
                                        {
                                            bot.qtadd("/ban " + e.User.Username + " Pingban(" + pingresult + "<" + Convert.ToInt32(multi[i]) + ")", false, "");
                                            X.banned = true;
                                            return;
                                        }
                                    }
                                    else if (head == "=")
                                    {
                                        if (pingresult == Convert.ToInt32(multi[i]))
                                        {
                                            bot.qtadd("/ban " + e.User.Username + " Pingban(" + pingresult + "=" + Convert.ToInt32(multi[i]) + ")", false, "");
                                            X.banned = true;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without a comma, the whole setting is one rule and needs more than
                            // two characters, so '>50' is checked while '>5' is ignored.
                            if (bot.set.pingbans.Length > 2)
                            {
                                head = bot.set.pingbans.Substring(0, 1);
                                string tail = bot.set.pingbans.Remove(0, 1);
                                switch (head)
                                {
                                    case ">":
                                        if (pingresult > Convert.ToInt32(tail))
                                        {
                                            bot.qtadd("/ban " + e.User.Username + " Pingban (" + pingresult + ">" + Convert.ToInt32(tail) + ")", false, "");
                                            X.banned = true;
                                            return;
                                        }
                                        break;
                                    case "<":
                                        if (pingresult < Convert.ToInt32(tail))
                                        {
                                            bot.qtadd("/ban " + e.User.Username + " Pingban(" + pingresult + "<" + Convert.ToInt32(tail) + ")", false, "");
                                            X.banned = true;
                                            return;
                                        }
                                        break;
                                    case "=":
                                        if (pingresult == Convert.ToInt32(tail))
                                        {
                                            bot.qtadd("/ban " + e.User.Username + " Pingban(" + pingresult + "=" + Convert.ToInt32(tail) + ")", false, "");
                                            X.banned = true;
                                            return;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when lockdown and ping bans are off or the user is already
                        // marked banned. A level of exactly -1 gets Autoban. Otherwise an unmarked
                        // user is checked for a tag ban, and a user already marked banned is
                        // banned again as Ban Evasion.
                        if (bot.dbget(user) == -1)
                        {
                            bot.qtadd("/ban " + e.User.Username + " Autoban", false, "");
                            X.banned = true;
                        }
                        else if (!X.banned)
                        {
                            // A non-null result from tbget is the ban reason and marks the entry
                            // banned.
                            string TagBan = bot.tbget(user);
                            if (TagBan != null)
                            {
                                bot.qtadd("/ban " + e.User.Username + " Tagban: " + TagBan, false, "");
                                X.banned = true;
                            }
                        }
                        else if (X.banned)
                        {
                            bot.qtadd("/ban " + e.User.Username + " Ban Evasion", false, "");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Window.Invoke creates and shows the invite dialog on the thread that owns Window.
        /// </summary>
        void client_ClanInvitationReceived(object sender, ClanInvitationEventArgs e)
        {
            Window.Invoke(new Forms.frmBot.EmptyDelegate(delegate()
            {
                Form wnd = new Forms.frmAcceptClanInvite(client, e);
                wnd.Show();
            }));
        }
        /// <summary>
        /// Opens a frmProfile window only if the profile carries a sex, location or description
        /// value. Other profiles are dropped.
        /// </summary>
        void client_UserProfileReceived(object sender, UserProfileEventArgs e)
        {
            bool display = false;
            if (e.Profile.Contains(UserProfileKey.Sex))
            {
                display = true;
            }
            if (e.Profile.Contains(UserProfileKey.Location))
            {
                display = true;
            }
            if (e.Profile.Contains(UserProfileKey.Description))
            {
                display = true;
            }
            if (display)
            {
                Window.Invoke(new Forms.frmBot.EmptyDelegate(delegate()
                {
                    Form wnd = new Forms.frmProfile(client, e, bot);
                    wnd.Show();
                }));
            }
        }
        void client_MessageSent(object sender, ChatMessageEventArgs e)
        {
        }

        /// <summary>
        /// Sets forcereconnect and connects again straight away. With the flag set, a later
        /// disconnect also reconnects.
        /// </summary>
        void client_LoginFailed(object sender, LoginFailedEventArgs e)
        {
            bot.forcereconnect = true;
            client.Connect();
        }

        void client_ClientCheckPassed(object sender, EventArgs e)
        {
        }

        void client_ClientCheckFailed(object sender, ClientCheckFailedEventArgs e)
        {
        }

        /// <summary>
        /// Sets forcereconnect so later disconnects reconnect, and notifies pWinUP subscribers. It
        /// then records bot.CTIME and asks the server for the bot's own account-created, last
        /// logoff, last logon and total-time values.
        /// </summary>
        void client_EnteredChat(object sender, EnteredChatEventArgs e)
        {
            bot.forcereconnect = true;
            if (WinUp != null)
            {
                WinUp.Invoke(this);
            }

            bot.CTIME = DateTime.Now;
            UserProfileRequest request = new UserProfileRequest(bot.set.Username);
            request.Add(UserProfileKey.AccountCreated);
            request.Add(UserProfileKey.LastLogoff);
            request.Add(UserProfileKey.LastLogon);
            request.Add(UserProfileKey.TotalTimeLogged);
            bot.client.RequestUserProfile(bot.set.Username, request);
        }
        /// <summary>
        /// Does the same channel-list bookkeeping as client_UserJoined but with no ban checks, and
        /// it resets banned to false for existing entries. bot.iamops is only ever set to true
        /// here, when the listed user is the bot's own formatted name and has ops.
        /// </summary>
        void client_UserShown(object sender, UserEventArgs e)
        {
            string user = bot.server.formatname(e.User.Username);
            string[] UserInfo = e.User.Stats.LiteralText.Split(' ');

            //mark if I am op
            if (bot.server.formatname(bot.set.Username).ToLower() == user.ToLower())
            {
                if (bot.isops(e))
                {
                    bot.iamops = true;
                }
            }

            clsChannel X = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
            if (X == null)
            {
                bot.chan.Add(new clsChannel(user, e.User.Ping, e.User.Flags.ToString(), (true), bot.isops(e), e.User.Stats.Product.ProductCode, DateTime.Now.Ticks, 0, false));
                X = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
            }
            else
            {
                X.ping = e.User.Ping;
                X.flags = e.User.Flags.ToString();
                X.banned = false;
                X.client = e.User.Stats.Product.ProductCode;
                X.isops = bot.isops(e);
                X.jointime = DateTime.Now.Ticks;
                X.lasttalk = 0;
                X.inchannel = true;
            }
        }
        /// <summary>
        /// firstjoin is true only for the first channel reported after login; if that channel is
        /// not the home channel, a /join to home is queued. A later join to a channel that is
        /// neither currentchan nor home queues a /join back to currentchan, the channel held before
        /// this one. For home H and first join A, '/join H' is queued and currentchan is A until H
        /// is reported. Either way, currentchan ends as the channel just joined.
        /// </summary>
        void client_JoinedChannel(object sender, ServerChatEventArgs e)
        {
            if (bot.firstjoin)
            {
                bot.currentchan = client.Settings.HomeChannel;
                if (e.Text.ToLower() != client.Settings.HomeChannel.ToLower())
                {
                    bot.qtadd("/join " + client.Settings.HomeChannel, false, null);
                }
                bot.firstjoin = false;
                bot.currentchan = e.Text;
            }
            else if (!bot.firstjoin && e.Text.ToLower() != bot.currentchan.ToLower() && e.Text.ToLower() != client.Settings.HomeChannel.ToLower())
            {
                bot.qtadd("/join " + bot.currentchan, false, null);
                bot.currentchan = e.Text;
            }
            IC.rtbADD(bot.MainRTB, new Structs.message(Color.Green, string.Format("{0} joined channel: {1} ({2})", bot.server.formatname(client.Settings.Username), e.Text, e.Flags)));
            bot.currentchan = e.Text;
            // Every entry is marked out of channel on a channel change; client_UserShown marks the
            // users present back in as the server lists them.
            bot.chan.ForEach(u =>
            {
                u.inchannel = false;
            });

            if (WinUp != null)
            {
                WinUp.Invoke(this);
            }
        }
        void client_ServerBroadcast(object sender, ServerChatEventArgs e)
        {
        }

        /// <summary>
        /// When the info text carries the e-mail registration request and set.email is non-empty,
        /// it sends one packet with the address as a null-terminated string, then disposes the
        /// packet after Send.
        /// </summary>
        void client_Information(object sender, InformationEventArgs e)
        {
            if (e.Information.Contains("Battle.net has requested that you register an e-mail address with this account.  You will not be notified again."))
            {
                if (bot.set.email.Length > 0)
                {
                    BNSharp.MBNCSUtil.BncsPacket packet = new BNSharp.MBNCSUtil.BncsPacket(SetEmailPacketId);
                    packet.InsertCString(bot.set.email);
                    client.Send(packet);
                    packet.Dispose();
                }
            }
        }
        /// <summary>
        /// Handles two kinds of info lines: ban notices, and channel user lists while sweepban is
        /// on.
        /// </summary>
        void client_InformationReceived(object sender, ServerChatEventArgs e)
        {
            bool banupdater = false;
            // For 'Foo was banned by Bar', data[0] is 'Foo', lowercased before formatname, and
            // data[2] is 'banned'; 'unbanned' clears the mark instead. A text containing 'banned'
            // with some other third word changes nothing.
            string[] data = e.Text.Split(' ');
            if (data.Length > 2)
            {
                if (e.Text.Contains("banned"))
                {
                    string pd = data[2].ToLower();
                    string user = bot.server.formatname(data[0].ToLower());
                    clsChannel Usr = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
                    bool banned = false;
                    if (pd.Equals("banned"))
                    {
                        banned = true;
                        banupdater = true;
                    }
                    if (pd.Equals("unbanned"))
                    {
                        banned = false;
                        banupdater = true;
                    }
                    if (banupdater)
                    {
                        // An unknown user gets a placeholder entry that is not in channel and has
                        // no ping, flags or client. It carries the ban mark, so a later join sees
                        // it.
                        if (Usr != null)
                        {
                            Usr.banned = banned;
                        }
                        else
                        {
                            bot.chan.Add(new clsChannel(user, 0, "", (false), (false), "", 0, 0, banned));
                        }
                    }
                }
            
            }

            // The sweep ban applies to lines that weren't ban notices. The 'Users in channel'
            // header is skipped, and each other line is read as up to two comma-separated names.
            // For 'Foo, Bar' both are banned, with Substring(1) dropping the space after the
            // comma; any names beyond the second are not used.
            if (bot.sweepban && !banupdater)
            {
                if (e.Text.Contains("Users in channel"))
                {
                    return;
                }
                else
                {
                    string[] user = e.Text.Split(',');
                    if (user.Length > 1)
                    {
                        user[0] = bot.fixsweepban(user[0]);
                        user[1] = bot.fixsweepban(user[1].Substring(1));
                        bot.qtadd("/ban " + bot.server.formatname(user[0]) + " Sweepban", false, "");
                        bot.qtadd("/ban " + bot.server.formatname(user[1]) + " Sweepban", false, "");
                        return;
                    }
                    else
                    {
                        user[0] = bot.fixsweepban(user[0]);
                        bot.qtadd("/ban " + bot.server.formatname(user[0]) + " Sweepban", false, "");
                    }
                }
            }
        }
        /// <summary>
        /// Gives whispers the same ?trigger reply and command dispatch as client_UserSpoke, but
        /// with true for qtadd and bot.commands and no phrase ban check. There is no minimum
        /// length, so a lone trigger gives an empty command.
        /// </summary>
        void client_WhisperReceived(object sender, ChatMessageEventArgs e) //receive commands via whisper
        {
            string user = bot.server.formatname(e.Username);
            if (!bot.slave)
            {
                if (e.Text.ToLower().Equals("?trigger") && bot.dbget(user) >= 1)
                {
                    if (bot.set.trigger.Length > 1)
                    {
                        char[] chararray = bot.set.trigger.ToCharArray();
                        string build = "";
                        for (int i = 0; i != chararray.Length; i++)
                        {
                            int assci = chararray[i];

                            if (i == 0)
                            { // if its the first
                                if (assci < 100)
                                {  // if the assci code is < 100
                                    build = "Trigger is set to " + bot.set.trigger + " [ Alt + 0" + assci + " ";
                                }
                                else
                                {
                                    build = "Trigger is set to " + bot.set.trigger + " [ Alt + " + assci + " ";
                                }
                            }
                            else if (i == chararray.Length - 1)
                            { // if its the last
                                if (assci < 100)
                                {
                                    build = build + "0" + assci + "]";
                                }
                                else
                                {
                                    build = build + assci + "]";
                                }
                            }
                            else
                            { // if its one in the middle
                                if (assci < 100)
                                {
                                    build = build + "0" + assci + " ";
                                }
                                else
                                {
                                    build = build + assci + " ";
                                }
                            }
                        }
                        bot.qtadd(build, true, user);
                    }
                    else
                    {
                        char x = Convert.ToChar(bot.set.trigger);
                        int assci = x;
                        if (assci < 100)
                        {
                            bot.qtadd("Trigger is set to " + bot.set.trigger + " [ Alt + 0" + assci + " ] ", true, user);
                        }
                        else
                        {
                            bot.qtadd("Trigger is set to " + bot.set.trigger + " [ Alt + " + assci + " ] ", true, user);
                        }
                    }
                }
                if (e.Text.StartsWith(bot.set.trigger) || e.Text.StartsWith("\\")) //look for the trigger or \
                {
                    string cmd = "";
                    if (e.Text.StartsWith(bot.set.trigger))
                    {
                        cmd = e.Text.Substring(bot.set.trigger.Length);
                    }
                    else
                    {
                        cmd = e.Text.Substring(1);
                    }
                    // The first part runs even when it is empty: for '!;x' both calls get an empty
                    // command.
                    if (cmd.Contains(";"))
                    {
                        char[] charSeparators = new char[] { ';' };
                        string[] multi = cmd.Split(charSeparators);
                        for (int i = 0; i != multi.Length; i++)
                        {
                            if (i > 0 && multi[i].Length > 0)
                            {
                                // Unlike the channel path, every non-empty part after the first
                                // loses its first character and runs, however short.
                                multi[i] = multi[i].Substring(1);
                            }
                            bot.commands(user, multi[i], true);
                        }
                    }
                    else
                    {
                        bot.commands(user, cmd, true);
                    }
                }
            }
        }
        void client_WhisperSent(object sender, ChatMessageEventArgs e)
        {
        }

        /// <summary>
        /// Does the same refresh as client_UserShown when a user's flags change: the entry is
        /// created if missing and banned is cleared.
        /// </summary>
        void client_UserFlagsChanged(object sender, UserEventArgs e)
        {
            string user = bot.server.formatname(e.User.Username);
            string[] UserInfo = e.User.Stats.LiteralText.Split(' ');

            //mark if I am op
            if (bot.server.formatname(bot.set.Username).ToLower() == user.ToLower())
            {
                if (bot.isops(e))
                {
                    bot.iamops = true;
                }
            }

            clsChannel X = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
            if (X == null)
            {
                bot.chan.Add(new clsChannel(user, e.User.Ping, e.User.Flags.ToString(), (true), bot.isops(e), e.User.Stats.Product.ProductCode, DateTime.Now.Ticks, 0,false));
                X = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
            }
            else
            {
                X.ping = e.User.Ping;
                X.flags = e.User.Flags.ToString();
                X.banned = false;
                X.client = e.User.Stats.Product.ProductCode;
                X.isops = bot.isops(e);
                X.jointime = DateTime.Now.Ticks;
                X.lasttalk = 0;
                X.inchannel = true;
            }
        }

    }
}
