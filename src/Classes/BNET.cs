/*
 * Wraps one BattleNetClient and a shared clsObjects state object, and turns the client's events
 * into screen messages, log lines, command dispatch, roster updates and queued /ban or /join
 * commands. The constructor wires every handler, and after that all control comes from client
 * events, which reach the network through bot.qtadd, bot.queue and bot.commands. The handlers
 * share bot.chan, bot.clan, bot.currentchan, bot.firstjoin, bot.iamops and bot.forcereconnect, so
 * the order of events matters. LoginSucceeded sets firstjoin before JoinedChannel reads it,
 * UserShown and UserFlagsChanged set iamops before any moderation runs, and EnteredChat arms
 * forcereconnect, which Disconnected and the timer then use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BNSharp.BattleNet;
using System.Windows.Forms;
using System.Threading;
using Ixviren.Structs;
using Ixviren.Forms;
using System.Drawing;
using System.Management;
using BNSharp;
using BNSharp.Net;
using BNSharp.MBNCSUtil;

namespace Ixviren.Classes
{
    /// <summary>
    /// Contains BattleNetClient for the bot and other things..
    /// </summary>
    public class BNET
    {
        /// <summary>
        /// Signature of the refresh notification; the only argument is the BNET instance whose
        /// state changed.
        /// </summary>
        public delegate void pWinUPDATE(BNET p);
        /// <summary>
        /// Raised after a disconnect, a channel join, entering chat and hiding the window, so a
        /// listener can redraw this bot's status; every raise checks for a null subscriber list
        /// first.
        /// </summary>
        public event pWinUPDATE pWinUP;
        /// <summary>
        /// Form that window(bool) shows and hides, and whose Invoke runs the profile and
        /// clan-invitation forms on its UI thread; the constructor leaves it null, so it must be
        /// assigned before those events arrive.
        /// </summary>
        public Form Window = null;
        //some events
        public delegate void logHandler(clsObjects o, string txt);
        /// <summary>
        /// Receives the bot state and one finished log line. Most raises are guarded by
        /// bot.set.logging, but every raise calls it directly, so a handler must be attached before
        /// any logging event fires.
        /// </summary>
        public event logHandler logpro;
        //end eventS
        //other objects
        interfaceControl r = new interfaceControl();
        /// <summary>
        /// Shared state used by every handler: settings, channel and clan lists, ban flags, the
        /// outgoing queue and the command, database and formatting helpers.
        /// </summary>
        public clsObjects bot = new clsObjects();
        /// <summary>
        /// The connection itself; its events drive everything in this class.
        /// </summary>
        public BattleNetClient client;
        /// <summary>
        /// Windows Forms timer, so its Tick runs on the UI thread; client_Disconnected enables it,
        /// client_EnteredChat stops it, and each tick acts only while bot.forcereconnect is true.
        /// </summary>
        System.Windows.Forms.Timer ReconnectTimer = new System.Windows.Forms.Timer();
        //end objects

        public void sendmessage(string txt)
        {
            // Text sent while disconnected is dropped rather than held for later.
            if (client.IsConnected)
            {
                // Only appended to bot.queue; nothing here writes to the socket.
                bot.queue.Add(txt);
            }
        }

        public void window(bool x)
        {
            // Visibility is controlled here only when bot.gui is false; otherwise the call does
            // nothing.
            if (!bot.gui)
            {
                if (x)
                {
                    // bot.thewin mirrors whether Window is currently shown, and Window_FormClosing
                    // keeps it in step.
                    Window.Show();
                    bot.thewin = true;
                    return;
                }
                // Reached only when x is false, because the show branch returns early.
                Window.Hide();
                bot.thewin = false;
            }
        }

        /// <summary>
        /// Constructor with some bot settings for the bot.
        /// </summary>
        public BNET(RichTextBox RTB,Settings set, Form X, clsServer server)
        {
            // 30000 ms, the same delay the disconnect message announces as "Reconnecting in 30
            // seconds".
            ReconnectTimer.Interval = 30000;
            ReconnectTimer.Tick += new EventHandler(ReconnectTimer_Tick);
            // The client is built from the same Settings object stored in bot.set, so both read
            // the same username, server and home channel.
            client = new BattleNetClient(set);
            // bot keeps a reference to this same client, so commands run through bot act on this
            // connection.
            bot.client = client;
            bot.server = server;
            //other things
            bot.MainRTB = RTB;
            bot.overallform = X;
            bot.set = set;
            
            // Seeded with the home channel so a restricted, full or banned-channel rejoin before
            // the first JoinedChannel still targets a real channel.
            bot.currentchan = bot.set.HomeChannel;
            //eventHandlers crap
            client.WhisperReceived += new ChatMessageEventHandler(client_WhisperReceived);

            client.UserLeft +=new UserEventHandler(client_UserLeft);

            client.ServerBroadcast += new ServerChatEventHandler(client_ServerBroadcast);

            client.Information += new InformationEventHandler(client_Information);

            client.InformationReceived += new ServerChatEventHandler(client_InformationReceived);

            // Anonymous handler: shows a green connected line and, when logging is on, logs the
            // same text.
            client.Connected += delegate 
            {
                r.rtbADD(bot.MainRTB, new message(Color.Green, string.Format("{0} connected to {1}", bot.server.formatname(client.Settings.Username), client.Settings.Server)));
                if (!bot.gui)
                {
                    r.rtbADD(bot.TheRTB, new message(Color.Green, string.Format("Connected to: {0}", client.Settings.Server)));
                }
                if (bot.set.logging == true)
                {
                    logpro(bot, string.Format("{0} connected to {1}", bot.server.formatname(client.Settings.Username), client.Settings.Server));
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

            // Setting firstjoin here tells the next client_JoinedChannel to treat its join as the
            // first one after login and steer to the home channel.
            client.LoginSucceeded += delegate 
            {
                r.rtbADD(bot.MainRTB, new message(Color.Green, string.Format("Login accepted for: {0}", bot.server.formatname(client.Settings.Username))));
                if (!bot.gui)
                {
                    r.rtbADD(bot.TheRTB, new message(Color.Green, string.Format("Login accepted for: {0}", client.Settings.Username)));
                }
                bot.firstjoin = true;
                if (bot.set.logging == true)
                {
                    logpro(bot, string.Format("Login accepted for: {0}", bot.server.formatname(client.Settings.Username)));
                }
            };

            client.LoginFailed += new LoginFailedEventHandler(client_LoginFailed);

            client.ServerErrorReceived += new ServerChatEventHandler(client_ServerErrorReceived);

            client.UserProfileReceived += new UserProfileEventHandler(client_UserProfileReceived);

            client.Disconnected += new EventHandler(client_Disconnected);

            client.ChannelDidNotExist += new ServerChatEventHandler(client_ChannelDidNotExist);

            client.ClanInvitationReceived += new BNSharp.BattleNet.Clans.ClanInvitationEventHandler(client_ClanInvitationReceived);

            client.UserFlagsChanged += new UserEventHandler(client_UserFlagsChanged);

            client.Error += new ErrorEventHandler(client_Error);

            client.ChannelWasFull += new ServerChatEventHandler(client_ChannelWasFull);

            client.ChannelWasRestricted += new ServerChatEventHandler(client_ChannelWasRestricted);

            client.ClanMemberQuit += new BNSharp.BattleNet.Clans.ClanMemberStatusEventHandler(client_ClanMemberQuit);

            client.ClanFormationInvitationReceived += new BNSharp.BattleNet.Clans.ClanFormationInvitationEventHandler(client_ClanFormationInvitationReceived);

            client.ClanMemberListReceived += new BNSharp.BattleNet.Clans.ClanMemberListEventHandler(client_ClanMemberListReceived);

            client.ClanMemberStatusChanged += new BNSharp.BattleNet.Clans.ClanMemberStatusEventHandler(client_ClanMemberStatusChanged);
            //end

            bot.gui = false;
            // The access database is loaded only when a file is configured; a null databasefile
            // leaves the database unloaded.
            if (set.databasefile != null)
            {
                if (set.master != null)
                {
                    // The master name is passed through formatname, the same normalisation every
                    // handler applies to incoming user names, so comparisons see matching forms.
                    set.master = bot.server.formatname(set.master);
                }
                bot.dbload();
            }
        }
        //events
        void ReconnectTimer_Tick(object sender, EventArgs e)
        {
            // Each 30-second tick until the bot enters chat toggles the connection: a tick that
            // finds the client connected (hanging before chat) closes it, and a tick that finds it
            // disconnected connects it.
            if (bot.forcereconnect)
            {
                if (client.IsConnected)
                {
                    client.Close();
                }
                else
                {
                    client.Connect();
                }
            }
        }

        void client_ClanMemberStatusChanged(object sender, BNSharp.BattleNet.Clans.ClanMemberStatusEventArgs e)
        {
            try
            {
                
                // Case-insensitive lookup; a status change for a member not in bot.clan is
                // ignored, and any exception is swallowed by the empty catch.
                clsClan clanm = bot.clan.Find(u => u.username.ToLower() == e.Member.Username.ToLower());
                if (clanm != null)
                {
                    clanm.status = e.Member.CurrentStatus;
                    clanm.rank = e.Member.Rank;
                    clanm.location = e.Member.Location;
                }
            }
            catch
            { 
            
            }
            
        }

        void client_ClanMemberQuit(object sender, BNSharp.BattleNet.Clans.ClanMemberStatusEventArgs e)
        {
            try
            {

                // Find returns null for an unknown member, and List.Remove(null) then returns
                // false without changing the list.
                clsClan clanm = bot.clan.Find(u => u.username.ToLower() == e.Member.Username.ToLower());
                bot.clan.Remove(clanm);
            }
            catch
            {

            }
        }

        void client_ClanMemberListReceived(object sender, BNSharp.BattleNet.Clans.ClanMemberListEventArgs e)
        {
            try
            {

                // The list replaces whatever bot.clan held, as it is sent again on each logon.
                bot.clan.Clear();
                for (int i = 0; i != e.Members.Count; i++)
                {
                    bot.clan.Add(new clsClan(e.Members[i].Username, e.Members[i].Location, e.Members[i].CurrentStatus, e.Members[i].Rank));
                }
            }
            catch
            {

            }
        }

        void client_ClanFormationInvitationReceived(object sender, BNSharp.BattleNet.Clans.ClanFormationInvitationEventArgs e)
        {
            
        }

        /// <summary>
        /// Logs the restricted channel, then queues a join back to bot.currentchan with the same
        /// false/null arguments used for other channel commands.
        /// </summary>
        void client_ChannelWasRestricted(object sender, ServerChatEventArgs e)
        {
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("{0} was restricted", e.Text));
            }
            bot.qtadd("/join " + this.bot.currentchan, false, null);
        }

        /// <summary>
        /// Same recovery as a restricted channel: a rejoin of bot.currentchan is queued and the
        /// event is logged.
        /// </summary>
        void client_ChannelWasFull(object sender, ServerChatEventArgs e)
        {
            bot.qtadd("/join " + this.bot.currentchan, false, null);
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("{0} was full", e.Text));
            }
        }

        /// <summary>
        /// Only logs; unlike full or restricted channels, no rejoin is queued.
        /// </summary>
        void client_ChannelDidNotExist(object sender, ServerChatEventArgs e)
        {
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("{0} doesn't exist.", e.Text));
            }
        }

        void client_Error(object sender, ErrorEventArgs e)
        {

        }

        void client_ServerErrorReceived(object sender, ServerChatEventArgs e)
        {
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("{0} was full", e.Text));
            }
            // Only the channel-ban server message triggers a queued rejoin of bot.currentchan;
            // other server errors are just logged.
            if (e.Text.Contains("You are banned from that channel"))
            {
                bot.qtadd("/join " + this.bot.currentchan, false, null);
            }
        }

        void client_Disconnected(object sender, EventArgs e)
        {
            
            // forcereconnect is set by client_EnteredChat and client_LoginFailed, so only a bot
            // that has entered chat or failed a login starts the reconnect timer.
            if (bot.forcereconnect)
            {
                // Started on the UI thread: this event comes on the client's thread, where a Forms timer never ticks.
                Window.Invoke(new frmBot.EmptyDelegate(delegate { ReconnectTimer.Enabled = true; }));
                r.rtbADD(bot.MainRTB, new message(Color.Yellow, string.Format("Reconnecting in 30 seconds")));
            }
            // The red disconnect line is shown whether or not a reconnect is scheduled.
            r.rtbADD(bot.MainRTB, new message(Color.Red, string.Format("{0} disconnected from {1}", bot.server.formatname(client.Settings.Username), client.Settings.Server)));
            if (pWinUP != null)
            {
                pWinUP(this);
            }
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("{0} disconnected from {1}", bot.server.formatname(client.Settings.Username), client.Settings.Server));
            }
        }
        public void Window_FormClosing(object sender, FormClosingEventArgs e)
        {
            bot.thewin = false;
            // Cancelling the close keeps the form object alive so window(true) can show it again
            // later; it is hidden instead of disposed.
            e.Cancel = true;
            Window.Hide();
            r.rtbADD(bot.MainRTB, new message(Color.Green, string.Format("{0} is now hidden", bot.server.formatname(client.Settings.Username))));
            if (pWinUP != null)
            {
                pWinUP(this);
            }
        }

        void client_UserLeft(object sender, UserEventArgs e)
        {
            // Normalised with formatname so the name matches entries that the join, show and flag
            // handlers stored in bot.chan.
            string user =bot.server.formatname(e.User.Username);
            bot.chan.ForEach(u =>
            {
                if (u.username.ToLower() == user.ToLower())
                {
                    // The entry stays in bot.chan after leaving, so its banned flag and bantime
                    // remain available when client_UserJoined sees the same user return; lasttalk
                    // is reset to restart flood tracking.
                    u.inchannel = false;
                    u.lasttalk = 0;
                }
            });
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("{0} has left the channel", user));
            }
        }

        void client_UserEmoted(object sender, ChatMessageEventArgs e)
        {
            // The sender's name is normalised once here and used for access lookups, the bot.chan
            // match, ban commands and the log line.
            string user = bot.server.formatname(e.Username);
            
            //BOT ACCESS
            
            if (bot.slave == false)
            {
                // An exact "?trigger" in any letter case, from a user whose access level is at
                // least 1, gets a reply that spells out the trigger's Alt key codes.
                if (e.Text.ToLower().Equals("?trigger"))
                {
                    if(bot.dbget(user) >= 1)
                    {
                        // A multi-character trigger lists each character's code, zero-padded below
                        // 100; for "!." the codes 33 and 46 give "Trigger is set to !. [ Alt + 033
                        // 046]".
                        if (bot.set.trigger.Length > 1)
                        {
                            char[] chars = bot.set.trigger.ToCharArray();
                            string reply = "";
                            for (int i = 0; i != chars.Length; i++)
                            {
                                int code = chars[i];
                                if (i == 0)
                                {
                                    if (code < 100)
                                    {
                                        reply = "Trigger is set to " + bot.set.trigger + " [ Alt + 0" + code + " ";
                                    }
                                    else
                                    {
                                        reply = "Trigger is set to " + bot.set.trigger + " [ Alt + " + code + " ";
                                    }
                                }
                                else if (i == (chars.Length - 1))
                                {
                                    if (code < 100)
                                    {
                                        reply = reply + "0" + code + "]";
                                    }
                                    else
                                    {
                                        reply = reply + code + "]";
                                    }
                                }
                                else
                                {
                                    if (code < 100)
                                    {
                                        reply = reply + "0" + code + " ";
                                    }
                                    else
                                    {
                                        reply = reply + code + " ";
                                    }
                                }
                            }
                            bot.qtadd(reply, false, user);
                        }
                        else
                        {
                            // Convert.ToChar(string) needs a string of exactly one character,
                            // which this branch assumes; for "!" the code 33 yields "[ Alt + 033 ]
                            // ", while a code such as 126 is shown unpadded.
                            int code = System.Convert.ToChar(bot.set.trigger);
                            if (code < 100)
                            {
                                bot.qtadd("Trigger is set to " + bot.set.trigger + " [ Alt + 0" + code + " ] ", false, user);
                            }
                            else
                            {
                                bot.qtadd("Trigger is set to " + bot.set.trigger + " [ Alt + " + code + " ] ", false, user);
                            }
                        }
                    }
                }
                // A command is a line beginning with the configured trigger or a backslash; a line
                // of two characters or fewer leaves cmd empty, which is still passed to
                // bot.commands.
                if (e.Text.StartsWith(bot.set.trigger) || e.Text.StartsWith("\\"))
                {
                    string cmd = "";
                    if (e.Text.Length > 2)
                    {
                        if (e.Text.StartsWith(bot.set.trigger))
                        {
                            // The whole trigger is stripped, so a multi-character trigger works as
                            // a prefix.
                            cmd = e.Text.Substring(bot.set.trigger.Length);
                        }
                        else
                        {
                            cmd = e.Text.Substring(1);
                        }
                    }

                    // Several commands can be chained with semicolons; a non-empty first piece runs
                    // as it is, pieces after the first lose their leading character to match a
                    // "; " separator, and pieces of one character or less are not run.
                    if (cmd.Contains(";"))
                    {
                        string[] commands = cmd.Split(';');
                        for (int i = 0; i != commands.Length; i++)
                        {
                            if (i > 0)
                            {
                                if (commands[i].Length > 1)
                                {
                                    commands[i] = commands[i].Substring(1);
                                    bot.commands(user, commands[i], false);
                                }
                            }
                            else if (!String.IsNullOrEmpty(commands[i]))
                            {
                                bot.commands(user, commands[i], false);
                            }
                        }
                    }
                    else
                    {
                        bot.commands(user, cmd, false);
                    }
                }

                //AUTOMOD
                clsChannel me = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
                // DateTime ticks are 100 ns, so 5000000 is 0.5 seconds in the checks below.
                long time = DateTime.Now.Ticks;
                // Moderation applies only while the bot has ops, to users with access level 0 or
                // below who are not already marked banned and were not banned in the last 0.5
                // seconds.
                if (bot.iamops && time - me.bantime > 5000000 && !me.banned && bot.dbget(user) <= 0)
                {
                    if (bot.set.automod)
                    {
                        // Speaking within 0.5 seconds of joining is banned at once.
                        if (time - me.jointime < 5000000)
                        {
                            if (!me.banned)
                            {
                                bot.qtadd("/ban " + user + " Automod", false, null);
                                me.bantime = time;
                                me.banned = true;
                            }
                        }
                        else
                        {
                            // Flood check over three lines: the first sets lasttalk, the second
                            // sets lasttalk1, and a third within one second of the second bans.
                            // For lines at 0 s, 2 s and 2.6 s, the gap of 0.6 s bans; a third line
                            // at 4 s instead restarts the window with lasttalk at 4 s.
                            if (me.lasttalk <= 0)
                            {
                                me.lasttalk = time;
                            }
                            else if (me.lasttalk > 0)
                            {
                                if (me.lasttalk1 <= 0)
                                {
                                    me.lasttalk1 = time;
                                }
                                else
                                {
                                    if ((time - me.lasttalk1) < TimeSpan.TicksPerSecond)
                                    {
                                        bot.qtadd("/ban " + user + " Automod", false, null);
                                        me.bantime = time;
                                        me.banned = true;
                                        me.lasttalk = 0;
                                    }
                                    else if ((time - me.lasttalk1) > TimeSpan.TicksPerSecond)
                                    {
                                        me.lasttalk = time;
                                        me.lasttalk1 = 0;
                                    }
                                }
                            }
                        }
                    }
                    //PHRASEBAN
                    
                    if (bot.set.phraseban)
                    {
                        // cphraseban returns the matched phrase, or null or empty when nothing
                        // matched; the matched phrase becomes part of the ban reason.
                        string phraseban = bot.cphraseban(user, e.Text);
                        if (!string.IsNullOrEmpty(phraseban))
                        {
                            bot.qtadd("/ban " + user + " PhraseBan: " + phraseban, false, null);
                            // Only bantime is updated here, which holds off further moderation of
                            // this user for 0.5 seconds.
                            me.bantime =time;
                        }
                    }

                }
                // END OF PHRASE BAN
            }
            // Every emote is logged, whether or not it was treated as a command or moderated.
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("<{0}>  {1}", user, e.Text));
            }
        }

        void client_UserSpoke(object sender, ChatMessageEventArgs e)
        {
            // Normal chat lines follow the same steps as client_UserEmoted: the trigger query,
            // command dispatch, flood and join-speed automod, the phrase ban and then the log
            // line.
            string user = bot.server.formatname(e.Username);
            
            //BOT ACCESS
            
            if (bot.slave == false)
            {
                if (e.Text.ToLower().Equals("?trigger"))
                {
                    if (bot.dbget(user) >= 1)
                    {
                        if(bot.set.trigger.Length > 1)
                        {
                            char[] chars = bot.set.trigger.ToCharArray();
                            string reply = "";
                            for (int i = 0; i != chars.Length; i++)
                            {
                                int code = chars[i];
                                if (i == 0)
                                {
                                    if (code < 100)
                                    {
                                        reply = "Trigger is set to " + bot.set.trigger + " [ Alt + 0" + code + " ";
                                    }
                                    else
                                    {
                                        reply = "Trigger is set to " + bot.set.trigger + " [ Alt + " + code + " ";
                                    }
                                }
                                else if (i == (chars.Length - 1))
                                {
                                    if (code < 100)
                                    {
                                        reply = reply + "0" + code + "]";
                                    }
                                    else
                                    {
                                        reply = reply + code + "]";
                                    }
                                }
                                else
                                {
                                    if (code < 100)
                                    {
                                        reply = reply + "0" + code + " ";
                                    }
                                    else
                                    {
                                        reply = reply + code + " ";
                                    }
                                }
                            }
                            // The false argument matches the emote handler, so the reply goes
                            // through the same path as other channel output rather than the
                            // whisper path.
                            bot.qtadd(reply, false, user);
                        }
                        else
                        {
                            int code = System.Convert.ToChar(bot.set.trigger);
                            if (code < 100)
                            {
                                bot.qtadd("Trigger is set to " + bot.set.trigger + " [ Alt + 0" + code + " ] ", false, user);
                            }
                            else
                            {
                                bot.qtadd("Trigger is set to " + bot.set.trigger + " [ Alt + " + code + " ] ", false, user);
                            }
                        }
                    }
                }
                if (e.Text.StartsWith(bot.set.trigger) || e.Text.StartsWith("\\"))
                {
                    string cmd = "";
                    if (e.Text.Length > 2)
                    {
                        if (e.Text.StartsWith(bot.set.trigger))
                        {
                            cmd = e.Text.Substring(bot.set.trigger.Length);
                        }
                        else
                        {
                            cmd = e.Text.Substring(1);
                        }
                    }

                    if (cmd.Contains(";"))
                    {
                        string[] commands = cmd.Split(';');
                        for (int i = 0; i != commands.Length; i++)
                        {
                            if (i > 0)
                            {
                                if (commands[i].Length > 1)
                                {
                                    commands[i] = commands[i].Substring(1);
                                    bot.commands(user, commands[i],false);
                                }
                            }
                            else if (!String.IsNullOrEmpty(commands[i]))
                            {
                                bot.commands(user, commands[i],false);
                            }
                        }
                    }
                    else
                    {
                        bot.commands(user, cmd, false);
                    }
                }

                //AUTOMOD
                clsChannel me = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
                long time = DateTime.Now.Ticks;
                // Same gate as for emotes: the bot must have ops, the user must be unbanned with
                // access of 0 or below, and more than 0.5 seconds must have passed since the
                // user's last ban.
                if (bot.iamops && time - me.bantime > 5000000 && !me.banned && bot.dbget(user) <= 0)
                {
                    if (bot.set.automod)
                    {
                        if (time - me.jointime < 5000000)
                        {
                            if (!me.banned)
                            {
                                bot.qtadd("/ban " + user + " Automod", false, null);
                                me.bantime = time;
                                me.banned = true;
                            }
                        }
                        else
                        {
                            if (me.lasttalk <= 0)
                            {
                                me.lasttalk = time;
                            }
                            else if (me.lasttalk > 0)
                            {
                                if (me.lasttalk1 <= 0)
                                {
                                    me.lasttalk1 = time;
                                }
                                else
                                {
                                    // Example: if the second line was at 10.0 s and the third
                                    // arrives at 10.4 s, 4000000 ticks is under one second, so the
                                    // user is banned.
                                    if ((time - me.lasttalk1) < TimeSpan.TicksPerSecond)
                                    {
                                        bot.qtadd("/ban " + user + " Automod", false, null);
                                        me.bantime = time;
                                        me.banned =true;
                                        me.lasttalk = 0;
                                    }
                                    else if ((time - me.lasttalk1) > TimeSpan.TicksPerSecond)
                                    {
                                        me.lasttalk = time;
                                        me.lasttalk1 = 0;
                                    }
                                }
                            }
                        }
                    }
                    //PHRASEBAN
                   
                    if (bot.set.phraseban)
                    {
                        string phraseban = bot.cphraseban(user, e.Text);
                        if (!string.IsNullOrEmpty(phraseban))
                        {
                            bot.qtadd("/ban " + user + " PhraseBan: " + phraseban, false, null);
                            me.bantime = time;
                        }
                    }
                    
                }
                // END OF PHRASE BAN
            }
            //END OF BOT ACCESS
            if (bot.set.logging == true)
            {
                // Logged with the same "<user>  text" format as emotes, so the two are
                // indistinguishable in the log.
                logpro(bot, string.Format("<{0}>  {1}", user, e.Text));
            }
        }

        void client_UserJoined(object sender, UserEventArgs e)
        {
            // Normalised name for lookups; the raw e.User.Username is what the ban commands below
            // send.
            string user =bot.server.formatname(e.User.Username);
            // One timestamp is taken for the whole join, so every comparison below uses the same
            // instant.
            long time = DateTime.Now.Ticks;
            //automod
            clsChannel me = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
            // A first-time user gets a fresh entry with bantime 0 and banned false, and skips the
            // rejoin checks that follow, which need an earlier jointime.
            if (me == null)
            {
                me = new clsChannel(user, e.User.Ping, e.User.Flags.ToString(), true, bot.isops(e), e.User.Stats.Product.ProductCode, time,0,false);
                bot.chan.Add(me);
            }
            else
            {
                // Rejoin checks run only for users already in bot.chan, while automod is on and
                // the bot has ops.
                if (bot.set.automod && bot.iamops)
                {
                    // Writes a plain "Ban 1" marker to bot.TheRTB each time this branch is
                    // reached.
                    r.rtbADD(bot.TheRTB, new message(Color.Green, "Ban 1"));
                    if (bot.dbget(user) < 1 && time - me.bantime > 5000000)
                    {
                        // For a name containing "#", the part after "#" in the formatforcheck
                        // result is read as a number, and a value of 3 or more is banned; for
                        // "name#3", nums[1] is "3".
                        if(user.Contains("#"))
                        {
                            string[] nums = bot.formatforcheck(user).Split('#');
                            if(System.Convert.ToInt32(nums[1]) >= 3)
                        {
                            bot.qtadd("/ban " + e.User.Username + " Automod", false, "");
                            me.bantime = DateTime.Now.Ticks;
                            me.banned = true;
                        }
                        }
                        // me.jointime still holds the previous join here because it is refreshed
                        // only below, so this catches a rejoin within 751 ms of the last one.
                        if (TimeSpan.FromTicks(time - me.jointime).TotalMilliseconds < 751 && !me.banned)
                        {
                            bot.qtadd("/ban " + e.User.Username + " Automod", false, "");
                            me.bantime = DateTime.Now.Ticks;
                            me.banned = true;
                        }
                    }
                }
                // The entry is refreshed after the checks, so the next join is compared against
                // this one.
                me.inchannel = true;
                me.ping = e.User.Ping;
                me.flags = e.User.Flags.ToString();
                me.client = e.User.Stats.Product.ProductCode;
                me.isops = bot.isops(e);
                me.jointime = time;
                me.lasttalk = 0;
            }
            //BOT ACCESS
            if (!bot.slave)
            {
                //access level
                int aclvl = bot.dbget(user);

                // me is never null here, because a missing entry was created above; the 0.5-second
                // bantime gap stops duplicate bans for one join.
                if (aclvl < 1 && bot.iamops && time - me.bantime > 5000000)
                {
                    r.rtbADD(bot.TheRTB, new message(Color.Green, "Ban 2"));
                    //Lockdown
                    if (bot.set.lockdown && !me.banned)
                    {
                        // Lockdown bans every unprivileged joiner and takes priority over all the
                        // other ban checks.
                        bot.qtadd("/ban " + e.User.Username + " Lockdown", false, "");
                        me.bantime = DateTime.Now.Ticks;
                        me.banned = true;
                    }
                    else
                    {

                        //ping bans
                        if (bot.set.pingban && !me.banned)
                        {
                            // Writes a plain "Ban7" marker to bot.TheRTB whenever ping-ban
                            // checking runs.
                            r.rtbADD(bot.TheRTB, new message(Color.Red, "Ban7"));
                            int userping = e.User.Ping;
                            string op = null;
                            // pingbans holds rules made of an operator character followed by a
                            // number, comma-separated; with ">500,<1" a ping of 600 matches ">500"
                            // and is banned as "Pingban(600>500)", and the first matching rule
                            // stops the loop.
                            if (bot.set.pingbans.Contains(","))
                            {
                                string[] pings = bot.set.pingbans.Split(',');

                                for (int i = 0; i != pings.Length; i++)
                                {
                                    // A rule of one character has no number and is skipped; the
                                    // operator is cut off before the rest is parsed as an integer.
                                    if (pings[i].Length > 1)
                                    {
                                        op = pings[i].Substring(0, 1);
                                        pings[i] = pings[i].Remove(0, 1);
                                        if (op == ">" && userping > System.Convert.ToInt32(pings[i]))
                                        {
                                            bot.qtadd("/ban " + e.User.Username + " Pingban(" + userping + ">" + System.Convert.ToInt32(pings[i]) + ")", false, "");
                                            me.banned = true;
                                            me.bantime = DateTime.Now.Ticks;
                                            break;
                                        }
                                        else
                                            if (op == "<" && userping < System.Convert.ToInt32(pings[i]))
                                            {
                                                bot.qtadd("/ban " + e.User.Username + " Pingban(" + userping + "<" + System.Convert.ToInt32(pings[i]) + ")", false, "");
                                                me.banned = true;
                                                me.bantime = DateTime.Now.Ticks;
                                                break;
                                            }
                                            else
                                                if (op == "=" && userping == System.Convert.ToInt32(pings[i]))
                                                {
                                                    bot.qtadd("/ban " + e.User.Username + " Pingban(" + userping + "=" + System.Convert.ToInt32(pings[i]) + ")", false, "");
                                                    me.banned = true;
                                                    me.bantime = DateTime.Now.Ticks;
                                                    break;
                                                }

                                    }
                                }
                            }
                            else if (bot.set.pingbans.Length > 2)
                            {
                                // A single rule must be longer than two characters, so ">50" is
                                // checked while ">5" is ignored; an unknown operator falls to
                                // default and bans nobody.
                                op = bot.set.pingbans.Substring(0, 1);
                                string num = bot.set.pingbans.Remove(0, 1);
                                switch (op)
                                {
                                    case ">":
                                        if (userping > System.Convert.ToInt32(num))
                                        {
                                            bot.qtadd("/ban " + e.User.Username + " Pingban(" + userping + ">" + System.Convert.ToInt32(num) + ")", false, "");
                                            me.banned = true;
                                            me.bantime = DateTime.Now.Ticks;
                                        }
                                        break;
                                    case "<":
                                        if (userping < System.Convert.ToInt32(num))
                                        {
                                            bot.qtadd("/ban " + e.User.Username + " Pingban(" + userping + "<" + System.Convert.ToInt32(num) + ")", false, "");
                                            me.banned = true;
                                            me.bantime = DateTime.Now.Ticks;
                                        }
                                        break;
                                    case "=":
                                        if (userping == System.Convert.ToInt32(num))
                                        {
                                            bot.qtadd("/ban " + e.User.Username + " Pingban(" + userping + "=" + System.Convert.ToInt32(num) + ")", false, "");
                                            me.banned = true;
                                            me.bantime = DateTime.Now.Ticks;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }

                        }
                        //end of ping bans

                        //autoban
                        if (time - me.bantime <= 5000000)
                        {
                            // The ping rules above have just banned this join: one ban for one join.
                        }
                        else if (bot.dbget(user) == -1)
                        {
                            bot.qtadd("/ban " + e.User.Username + " Autoban", false, "");
                            me.banned = true;
                            me.bantime = DateTime.Now.Ticks;
                        }
                        else if (!me.banned)
                        {
                            // tbget returns the matching tag rule or null; a non-null result
                            // becomes the ban reason.
                            string tag = bot.tbget(user);
                            if (tag != null)
                            {
                                bot.qtadd("/ban " + e.User.Username + " Tagban: " + tag, false, "");
                                me.banned = true;
                                me.bantime = DateTime.Now.Ticks;
                            }
                        }
                        else if (me.banned)
                        {
                            // A user still marked banned who joins again is banned once more with
                            // a "Ban Evasion" reason, and a "Ban 6" marker is written to
                            // bot.TheRTB.
                            r.rtbADD(bot.TheRTB, new message(Color.Green, "Ban 6"));
                            bot.qtadd("/ban " + e.User.Username + " Ban Evasion", false, "");
                            me.bantime = DateTime.Now.Ticks;
                        }
                    }
                }
            }
            //END OF BOT ACCESS
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("Joined: {0} [{1}] ({2}) {{{3}}}", user, e.User.Stats.Product.Name, e.User.Ping, e.User.Flags));
            }
        }
        void client_ClanInvitationReceived(object sender, BNSharp.BattleNet.Clans.ClanInvitationEventArgs e)
        {
            // The form is created inside a delegate run through Window.Invoke, so it is built on
            // the thread that owns Window rather than on the thread that raised the event.
            frmBot.EmptyDelegate x = new frmBot.EmptyDelegate(delegate
            {
                Form f = new frmAcceptClanInvite(client, e);
                f.Show();
            });
            Window.Invoke(x);
        }
        void client_UserProfileReceived(object sender, UserProfileEventArgs e)
        {
            // A full profile dialog opens only when sex, location or description is present; other
            // replies, such as the bot's own login request, produce only a log header and the time
            // lines below.
            if (e.Profile.Contains(UserProfileKey.Sex) || e.Profile.Contains(UserProfileKey.Location) || e.Profile.Contains(UserProfileKey.Description))
            {
                frmBot.EmptyDelegate ed = new frmBot.EmptyDelegate(
                delegate
                {
                    Form f = new frmProfile(client, e, bot);
                    f.Show();
                });
                Window.Invoke(ed);
            }
            else
            {
                logpro(bot, "Information for " + e.Profile.UserName);
            }

            if (e.Profile.Contains(UserProfileKey.AccountCreated))
            {
                // Time values come as two space-separated numbers: the first becomes the high 32
                // bits and the optional second the low 32 bits of a Windows FILETIME, which
                // FromFileTime turns into a DateTime.
                string[] fileTimeParts = e.Profile[UserProfileKey.AccountCreated].Split(' ');
                UInt64 fileTime = ((UInt64)Convert.ToInt32(fileTimeParts[0]) << 32) | (fileTimeParts.Length > 1 ? Convert.ToUInt32(fileTimeParts[1]) : 0);
                DateTime date = DateTime.FromFileTime((long)fileTime).ToLocalTime();
                logpro(bot, "AccountCreated: " + date.ToLongDateString() + " " + date.ToLongTimeString());
            }
            if (e.Profile.Contains(UserProfileKey.LastLogon))
            {
                string[] fileTimeParts = e.Profile[UserProfileKey.LastLogon].Split(' ');
                UInt64 fileTime = ((UInt64)Convert.ToInt32(fileTimeParts[0]) << 32) | (fileTimeParts.Length > 1 ? Convert.ToUInt32(fileTimeParts[1]) : 0);
                DateTime date = DateTime.FromFileTime((long)fileTime).ToLocalTime();
                logpro(bot, "LastLogon: " + date.ToLongDateString() + " " + date.ToLongTimeString());
            }
            if (e.Profile.Contains(UserProfileKey.LastLogoff))
            {
                string[] fileTimeParts = e.Profile[UserProfileKey.LastLogoff].Split(' ');
                UInt64 fileTime = ((UInt64)Convert.ToInt32(fileTimeParts[0]) << 32) | (fileTimeParts.Length > 1 ? Convert.ToUInt32(fileTimeParts[1]) : 0);
                DateTime date = DateTime.FromFileTime((long)fileTime).ToLocalTime();
                logpro(bot, "LastLogoff: " + date.ToLongDateString() + " " + date.ToLongTimeString());
            }
            if (e.Profile.Contains(UserProfileKey.TotalTimeLogged))
            {
                // The value is a number of seconds; 90061 prints as 1 day(s), 1 hour(s), 1
                // minutes(s), 1 second(s).
                TimeSpan ts = TimeSpan.FromSeconds(Convert.ToDouble(e.Profile[UserProfileKey.TotalTimeLogged]));
                logpro(bot, "TotalTimeLogged: " + ts.Days + " day(s), "
                    + ts.Hours + " hour(s), "
                    + ts.Minutes + " minutes(s), "
                    + ts.Seconds + " second(s)."
                    );
            }
        }

        void client_MessageSent(object sender, ChatMessageEventArgs e)
        {

        }

        void client_LoginFailed(object sender, LoginFailedEventArgs e)
        {
            // A failed login arms automatic reconnection and closes the connection, so the reconnect
            // timer that client_Disconnected starts tries again in 30 seconds.
            bot.forcereconnect = true;
            client.Close();
            if (bot.set.logging == true)
            {
                logpro(bot, "Login Failed.");
            }
        }

        void client_ClientCheckPassed(object sender, EventArgs e)
        {
            if (bot.set.logging == true)
            {
                logpro(bot, "Client Check Passed.");
            }
        }

        void client_ClientCheckFailed(object sender, ClientCheckFailedEventArgs e)
        {
            if (bot.set.logging == true)
            {
                logpro(bot, "Client Check Failed.");
            }
        }

        void client_EnteredChat(object sender, EnteredChatEventArgs e)
        {
            // Entering chat arms automatic reconnection for any later disconnect, and stops the
            // timer of the last one, on the UI thread as client_Disconnected starts it.
            bot.forcereconnect = true;
            Window.Invoke(new frmBot.EmptyDelegate(delegate { ReconnectTimer.Enabled = false; }));

            if (pWinUP != null)
            {
                pWinUP(this);
            }
            // CTIME records when this session entered chat.
            bot.CTIME = DateTime.Now;
            //get the bot account's information after login
            UserProfileRequest req = new UserProfileRequest(bot.set.Username);
            req.Add(UserProfileKey.AccountCreated);
            req.Add(UserProfileKey.LastLogoff);
            req.Add(UserProfileKey.LastLogon);
            req.Add(UserProfileKey.TotalTimeLogged);
            bot.client.RequestUserProfile(bot.set.Username, req);

            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("Entered chat as: {0}", e.UniqueUsername));
            }
        }

        void client_UserShown(object sender, UserEventArgs e)
        {
            string user = bot.server.formatname(e.User.Username);
            // Seeing its own name sets iamops to whether it has ops flags, as in every channel it joins.
            if (bot.server.formatname(bot.set.Username).ToLower() == user.ToLower())
            {
                bot.iamops = bot.isops(e);
            }
            clsChannel me = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
            if (me == null)
            {
                bot.chan.Add(new clsChannel(user, e.User.Ping, e.User.Flags.ToString(), true, bot.isops(e), e.User.Stats.Product.ProductCode, DateTime.Now.Ticks,0,false));
                // Looked up again after Add so me refers to the entry just stored, which the list
                // lookups elsewhere also return.
                me = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
            }
            else
            {
                me.ping = e.User.Ping;
                me.flags = e.User.Flags.ToString();
                // An update from the server clears the local banned flag and restarts jointime and
                // lasttalk, so join-speed and flood checks measure from now.
                me.banned = false;
                me.client = e.User.Stats.Product.ProductCode;
                me.isops = bot.isops(e);
                me.jointime = DateTime.Now.Ticks;
                me.lasttalk = 0;
                me.inchannel = true;
            }
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("User: {0} [{1}] ({2}) {{{3}}}", user, e.User.Stats.Product.Name, e.User.Ping, e.User.Flags));
            }
        }

        void client_JoinedChannel(object sender, ServerChatEventArgs e)
        {
            // The first join after login may land outside the home channel, and if so a join to
            // the home channel is queued; firstjoin is cleared so this happens only once per
            // login.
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
            else if (!bot.firstjoin && e.Text.ToLower() != bot.currentchan.ToLower() && e.Text.ToLower() != client.Settings.HomeChannel.ToLower() && e.Text.ToLower() != bot.joinchan.ToLower())
            {
                bot.qtadd("/join " + bot.currentchan, false, null);
                bot.currentchan = e.Text;
            }
            r.rtbADD(this.bot.MainRTB, new message(Color.Green, string.Format("{0} joined channel: {1} ({2})", bot.server.formatname(client.Settings.Username), e.Text, e.Flags)));
            // currentchan always ends as the channel just entered, whichever branch ran.
            bot.currentchan = e.Text;
            // Everyone is marked absent on a channel change; the UserShown events that follow mark
            // the users actually present.
            bot.chan.ForEach(u =>
            {
                u.inchannel = false;
            });
            if (pWinUP != null)
            {
                pWinUP(this);
            }
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("Joined Channel {0} ({1})", e.Text, e.Flags));
            }
        }

        void client_ServerBroadcast(object sender, ServerChatEventArgs e)
        {
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("Broadcast: {0}", e.Text));
            }
        }

        void client_Information(object sender, InformationEventArgs e)
        {

            // When the server asks for an e-mail address and one is configured, the address is
            // sent as a C string in a packet with id 0x59, and the packet is disposed after
            // sending.
            if (e.Information.Contains("Battle.net has requested that you register an e-mail address with this account.  You will not be notified again.") && bot.set.email.Length > 0)
            {
                BncsPacket p = new BncsPacket(0x59);
                p.InsertCString(bot.set.email);
                client.Send(p);
                p.Dispose();
            }
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("Information: {0}", e.Information));
            }
        }

        void client_InformationReceived(object sender, ServerChatEventArgs e)
        {
            bool bannotice = false;

            // Ban notices are read by word position: in "Foo was banned by Bar", args[0] is the
            // user and args[2] is "banned" or "unbanned".
            string[] args = e.Text.Split(' ');
            if (args.Length > 2)
            {
                if (e.Text.Contains("banned"))
                {
                    string banstat = args[2].ToLower();
                    string user = bot.server.formatname(args[0].ToLower());
                    clsChannel me = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
                    bool isbanned = false;
                    if (banstat.Equals("banned"))
                    {
                        isbanned = true;
                        bannotice = true;
                    }
                    if (banstat.Equals("unbanned"))
                    {
                        isbanned = false;
                        bannotice = true;
                    }
                    if (bannotice)
                    {
                        if (me != null)
                        {
                            me.banned = isbanned;
                        }
                        else
                        {
                            // A ban notice for someone not in bot.chan creates an absent entry
                            // with bantime 0, so the banned flag is known if that user joins
                            // later.
                            bot.chan.Add(new clsChannel(user, 0, "", false, false, "", 0,0,isbanned));
                        }
                    }
                }
            }
            // With sweepban on, every other information line except the "Users in channel" header
            // is read as a list of one or two names and banned.
            if (bot.sweepban && !bannotice && !e.Text.Contains("Users in channel"))
            {
                string[] names = e.Text.Split(',');
                if (names.Length > 1)
                {
                    names[0] = bot.fixsweepban(names[0]);
                    // The second name starts after ", ", so its first character is dropped; "Foo,
                    // Bar" bans Foo and Bar after each passes through fixsweepban and formatname.
                    names[1] = bot.fixsweepban(names[1].Substring(1));
                    bot.qtadd("/ban " + bot.server.formatname(names[0]) + " Sweepban", false, "");
                    bot.qtadd("/ban " + bot.server.formatname(names[1]) + " Sweepban", false, "");

                }
                else
                {
                    names[0] = bot.fixsweepban(names[0]);
                    bot.qtadd("/ban " + bot.server.formatname(names[0]) + " Sweepban", false, "");
                }
            }
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("Information: {0}", e.Text));
            }
        }
        void client_WhisperReceived(object sender, ChatMessageEventArgs e)
        {
            string user = bot.server.formatname(e.Username);
            // Whispered commands use the same trigger and access rules, but pass true to qtadd and
            // commands so replies follow the whisper path.
            if (bot.slave == false)
            {
                if (e.Text.ToLower().Equals("?trigger"))
                {
                    if (bot.dbget(user) >= 1)
                    {
                        if (bot.set.trigger.Length > 1)
                        {
                            char[] chars = bot.set.trigger.ToCharArray();
                            string reply = "";
                            for (int i = 0; i != chars.Length; i++)
                            {
                                int code = chars[i];
                                if (i == 0)
                                {
                                    if (code < 100)
                                    {
                                        reply = "Trigger is set to " + bot.set.trigger + " [ Alt + 0" + code + " ";
                                    }
                                    else
                                    {
                                        reply = "Trigger is set to " + bot.set.trigger + " [ Alt + " + code + " ";
                                    }
                                }
                                else if (i == (chars.Length - 1))
                                {
                                    if (code < 100)
                                    {
                                        reply = reply + "0" + code + "]";
                                    }
                                    else
                                    {
                                        reply = reply + code + "]";
                                    }
                                }
                                else
                                {
                                    if (code < 100)
                                    {
                                        reply = reply + "0" + code + " ";
                                    }
                                    else
                                    {
                                        reply = reply + code + " ";
                                    }
                                }
                            }
                            bot.qtadd(reply, true, user);
                        }
                        else
                        {
                            int code = System.Convert.ToChar(bot.set.trigger);
                            if (code < 100)
                            {
                                bot.qtadd("Trigger is set to " + bot.set.trigger + " [ Alt + 0" + code + " ] ", true, user);
                            }
                            else
                            {
                                bot.qtadd("Trigger is set to " + bot.set.trigger + " [ Alt + " + code + " ] ", true, user);
                            }
                        }
                    }
                }
                if (e.Text.StartsWith(bot.set.trigger) || e.Text.StartsWith("\\"))
                {
                    string cmd = "";
                    // Whispers have no minimum-length test before the prefix is stripped, unlike
                    // spoken and emoted commands.
                    if (e.Text.StartsWith(bot.set.trigger))
                    {
                        cmd = e.Text.Substring(bot.set.trigger.Length);
                    }
                    else
                    {
                        cmd = e.Text.Substring(1);
                    }
                    if (cmd.Contains(";"))
                    {
                        string[] commands = cmd.Split(';');
                        // Each piece is passed to bot.commands, and non-empty pieces after the first
                        // lose their leading character to match a "; " separator.
                        for (int i = 0; i != commands.Length; i++)
                        {
                            if (i > 0 && commands[i].Length > 0)
                            {
                                commands[i] = commands[i].Substring(1);
                            }
                            bot.commands(user, commands[i],true);
                        }
                    }
                    else
                    {
                        bot.commands(user, cmd,true);
                    }
                }
            }
            if (bot.set.logging == true)
            {
                // Incoming whispers are logged with a FROM prefix; client_WhisperSent logs
                // outgoing ones with TO.
                logpro(bot, string.Format("FROM: <{0}> {1}", user, e.Text));
            }
        }
        void client_WhisperSent(object sender, ChatMessageEventArgs e)
        {
            if (bot.set.logging == true)
            {
                // e.Username here is the recipient of the whisper the bot sent.
                logpro(bot, string.Format("TO: <{0}> {1}", bot.server.formatname(e.Username), e.Text));
            }
        }

        void client_UserFlagsChanged(object sender, UserEventArgs e)
        {
            string user = bot.server.formatname(e.User.Username);
            // Like client_UserShown, a flags update on the bot's own name sets iamops to whether
            // it includes ops, so ops that are lost are known.
            if (bot.server.formatname(bot.set.Username).ToLower() == user.ToLower())
            {
                bot.iamops = bot.isops(e);
            }
            clsChannel me = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
            if (me == null)
            {
                bot.chan.Add(new clsChannel(user, e.User.Ping, e.User.Flags.ToString(), true, bot.isops(e), e.User.Stats.Product.ProductCode, DateTime.Now.Ticks,0,false));
                me = bot.chan.Find(u => u.username.ToLower() == user.ToLower());
            }
            else
            {
                me.ping = e.User.Ping;
                me.flags = e.User.Flags.ToString();
                // Any flags change also clears the local banned flag and resets jointime and
                // lasttalk, restarting the automod timing windows for that user.
                me.banned = false;
                me.client = e.User.Stats.Product.ProductCode;
                me.isops = bot.isops(e);
                me.jointime = DateTime.Now.Ticks;
                me.lasttalk = 0;
                me.inchannel = true;
            }
            if (bot.set.logging == true)
            {
                logpro(bot, string.Format("Flags: {0} [{1}] ({2}) {{{3}}}", user, e.User.Stats.Product.Name, e.User.Ping, e.User.Flags));
            }
        }
        //end events
    }

}
