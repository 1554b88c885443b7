/*
 * Exercises a bot that is operator of its home channel, together with other users. Each test
 * builds a Harness, writes the bot's database file from the given lines and joins the bot to its
 * channel. It then has other users talk, whisper commands, join and leave, and waits on the bot's
 * outgoing queue, its log box or what a watching user sees. The helpers accept either the queued
 * line or the applied result, because a line may already have left the queue by the time the check
 * runs.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BNSharp.BattleNet;
using ChatServer;
using Ixviren.Classes;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Commands, the access database and the moderation rules of a bot that is channel operator
    /// (first in its home channel). Lines the bot queues leave at the queue's pace, so a line counts
    /// as produced when it waits in the shared queue or a user has already received it.
    /// </summary>
    public class ModerationTests
    {
        /// <summary>
        /// Used as the bot's username, as the name of its database and log files, and inside the
        /// expected "was banned by Modbot" info lines.
        /// </summary>
        const string Name = "Modbot";

        /// <summary>
        /// Harness.Profile deletes any earlier database and log for Name, then each string here
        /// becomes one database line, such as "user Friend@USEast 50", "tag *spam*" or "phrase buy
        /// gold". With no strings the database file is empty.
        /// </summary>
        static Settings Profile(Harness h, params string[] database)
        {
            Settings set = h.Profile(Name);
            File.WriteAllLines(set.databasefile, database);
            return set;
        }

        /// <summary>
        /// ToArray takes a snapshot so the scan does not enumerate the queue while the bot's thread
        /// changes it. An entry that is not a string counts as "".
        /// </summary>
        static bool Queued(BNET b, string start)
        {
            return b.bot.queue.ToArray().Any(l => (l as string ?? "").StartsWith(start));
        }

        /// <summary>
        /// Both tests are exact matches, not prefixes. If the queue changes mid-scan, Harness.Until
        /// catches the InvalidOperationException and tries again.
        /// </summary>
        static bool Out(BNET b, string line, Peer p, string seen)
        {
            return b.bot.queue.Contains(line) || p.Lines.Contains(seen);
        }

        /// <summary>The ban line is queued, or the channel (seen by watch) has had it applied.</summary>
        static bool Banned(BNET b, Peer watch, string target, string reason)
        {
            // The ban line carries the target as the bot wrote it, but the info line uses only the
            // part before '@'. For example, ("Eager@USEast", "Automod") matches "/ban Eager@USEast
            // Automod" or "INFO Eager was banned by Modbot (Automod).".
            return Out(b, "/ban " + target + " " + reason, watch, "INFO " + target.Split('@')[0] + " was banned by " + Name + " (" + reason + ").");
        }

        static string BotLog(Harness h)
        {
            // Finds the control named richTextBox1 anywhere under the main window. The tests read
            // incoming lines, join notices and errors from it.
            return Harness.Find<RichTextBox>(h.Main, "richTextBox1").Text;
        }

        [Fact]
        public void Commands_need_access_and_reply_the_way_they_came_in()
        {
            // "Secret" is a restricted channel on this server, so the later !join Secret is
            // refused.
            using (Harness h = new Harness(new ServerOptions { Restricted = { "Secret" } }))
            {
                BNET b = h.Joined(Profile(h));
                Peer master = h.User("Master");
                Peer nobody = h.User("Nobody");
                // Nobody has no database entry: a whispered ?trigger, a whispered !lockdown and a
                // public !say must all produce nothing.
                nobody.Say("/w " + Name + " ?trigger");
                nobody.Say("/w " + Name + " !lockdown on");
                nobody.Say("!say from nobody");
                // Waits for the last of Nobody's three lines to reach the log, so the earlier two
                // have been handled before the negative checks below.
                Harness.Until(() => BotLog(h).Contains("!say from nobody"));
                Assert.False(Queued(b, "/w Nobody"));
                Assert.False(Queued(b, "from nobody"));
                Assert.False(b.bot.set.lockdown);

                // ?trigger gets a reply whatever the trigger is. In the expected text, 033 is the
                // decimal character code of '!'.
                master.Say("?trigger");
                // A semicolon separates commands, and later ones need no trigger, so this yields
                // two talk lines, "a" and "b".
                master.Say("!say a; say b");
                // A whispered command is answered by whisper and a public one by talk. The
                // backslash form below is also accepted as a trigger for Master.
                master.Say("/w " + Name + " !lockdown on");
                Harness.Until(() => b.bot.set.lockdown);
                master.Say("\\lockdown off");
                Harness.Until(() => Out(b, "Trigger is set to ! [ Alt + 033 ] ", master, "TALK Modbot Trigger is set to ! [ Alt + 033 ] ")
                    && Out(b, "a", master, "TALK Modbot a") && Out(b, "b", master, "TALK Modbot b")
                    && Out(b, "/w Master Lockdown: On", master, "WHISPER Modbot Lockdown: On")
                    && Out(b, "Lockdown: Off", master, "TALK Modbot Lockdown: Off"));
                Assert.False(b.bot.set.lockdown);
                Assert.False(Queued(b, "/w Nobody"));

                // A channel that refuses the bot: it stays home and does not ask again.
                master.Say("/w " + Name + " !join Secret");
                // Channel refusals can take longer than the default 20000 ms, hence the 40000 ms
                // limit.
                Harness.Until(() => BotLog(h).Contains("ERROR: Secret"), 40000);
                // Gives the bot a second in which it could re-send the join, so that the absence
                // checks that follow mean something.
                Harness.Pump(1000);
                Assert.Equal("Home", b.bot.currentchan);
                Assert.False(Queued(b, "/join Secret"));
                Assert.Contains(Name, h.Server.Members("Home"));

                // Told to join another channel, the bot stays there.
                master.Say("!join Other");
                // MainLog reads the main window's MainRTB box, where channel joins are logged.
                Harness.Until(() => h.MainLog.Contains("joined channel: Other"), 40000);
                Assert.False(Queued(b, "/join Home"));
                Harness.Pump(1000);
                Assert.Contains(Name, h.Server.Members("Other"));
                Assert.Equal("Other", b.bot.currentchan);
            }
        }

        [Fact]
        public void Access_database_edits_stay_below_the_callers_level_and_autoban_on_join()
        {
            using (Harness h = new Harness())
            {
                // Friend gets level 50 from the database. Master gets 100 because the profile's
                // master is "Master", and the lookup ignores case.
                Settings set = Profile(h, "user Friend@USEast 50");
                BNET b = h.Joined(set);
                Peer master = h.User("Master");
                Peer friend = h.User("Friend");
                Assert.Equal(100, b.bot.dbget("master@useast"));
                Assert.Equal(50, b.bot.dbget("Friend@USEast"));
                Assert.Equal(0, b.bot.dbget("Stranger@USEast"));

                // Friend (50) tries four edits: adding Helper at its own level, lowering Master,
                // adding Helper at 40, and deleting itself. Only the 40 is accepted, as the
                // asserts below show.
                friend.Say("/w " + Name + " !add Helper 50");
                friend.Say("/w " + Name + " !add Master 10");
                friend.Say("/w " + Name + " !add Helper 40");
                friend.Say("/w " + Name + " !del Friend");
                Harness.Until(() => BotLog(h).Contains("!del Friend"));
                Assert.Equal(40, b.bot.dbget("Helper@USEast"));
                Assert.Equal(50, b.bot.dbget("Friend@USEast"));
                Assert.Equal(100, b.bot.dbget("Master@USEast"));
                // The file is rewritten after the accepted edit, so it holds exactly the two user
                // lines.
                Assert.Equal(new[] { "user Friend@USEast 50", "user Helper@USEast 40" }, File.ReadAllLines(set.databasefile));

                // Master (100) may give a negative level and delete Friend. A level of -1 is what
                // makes Pest's later join an autoban.
                master.Say("/w " + Name + " !add Pest -1");
                master.Say("/w " + Name + " !del Friend");
                Harness.Until(() => b.bot.dbget("Friend@USEast") == 0);
                Assert.Equal(-1, b.bot.dbget("Pest@USEast"));
                Assert.Equal(new[] { "user Helper@USEast 40", "user Pest@USEast -1" }, File.ReadAllLines(set.databasefile));
                // The accepted add earlier was confirmed to Friend by whisper.
                Assert.True(Out(b, "/w Friend Helper@USEast added at level 40", friend, "WHISPER Modbot Helper@USEast added at level 40"));

                h.User("Pest");
                Harness.Until(() => Banned(b, master, "Pest", "Autoban"));
            }
        }

        [Fact]
        public void Automod_bans_fast_talkers_flooders_fast_rejoiners_and_third_logons()
        {
            using (Harness h = new Harness())
            {
                Settings set = Profile(h);
                // automod is turned on before joining, so it applies from the bot's first channel
                // list onward.
                set.automod = true;
                BNET b = h.Joined(set);
                Peer watch = h.User("Master");

                // Talking right after joining is banned.
                h.User("Eager").Say("hi");

                // Flood waits 700 ms and then sends three quick lines and is banned. Calm waits
                // the same time, sends two and is not.
                Peer flood = h.User("Flood");
                Harness.Pump(700);
                flood.Say("one");
                flood.Say("two");
                flood.Say("three");

                Peer calm = h.User("Calm");
                Harness.Pump(700);
                calm.Say("one");
                calm.Say("two");

                // Leaving and coming straight back counts as a fast rejoin.
                Peer rejoin = h.User("Rejoin");
                rejoin.Say("/join Away");
                rejoin.Say("/join Home");

                // Three logons of one name: the first goes to Away, and the next two become
                // Triple#2 and Triple#3 in Home. Both of those leave and return after 800 ms,
                // which is slow enough not to count as a fast rejoin. Only the third logon is
                // banned.
                h.User("Triple", "Away");
                Peer second = h.User("Triple");
                Peer third = h.User("Triple");
                second.Say("/join Away");
                third.Say("/join Away");
                Harness.Pump(800);
                second.Say("/join Home");
                third.Say("/join Home");

                Harness.Until(() => Banned(b, watch, "Eager@USEast", "Automod") && Banned(b, watch, "Flood@USEast", "Automod")
                    && Banned(b, watch, "Rejoin", "Automod") && Banned(b, watch, "Triple#3", "Automod"));
                // Triple#2 is seen joining twice (logon and return), which proves it was watched
                // and still left alone.
                Harness.Until(() => BotLog(h).Split('\n').Count(l => l.Contains("Joined: Triple#2@USEast")) == 2);
                Assert.False(Queued(b, "/ban Calm") || Queued(b, "/ban Triple#2") || watch.Has("INFO Calm") || watch.Has("INFO Triple#2"));
            }
        }

        [Fact]
        public void Join_bans_lockdown_ping_rules_tags_and_ban_evasion()
        {
            using (Harness h = new Harness())
            {
                // Tag lines are wildcard patterns: "*spam*" matches SpamKing and "*bot" matches
                // Robot, without regard to case.
                Settings set = Profile(h, "tag *spam*", "tag *bot");
                set.pingban = true;
                // Comma-separated rules of an operator and a number. A -1 ping fails "<0" and
                // becomes "Pingban(-1<0)"; a 0 ping gives "Pingban(0=0)".
                set.pingbans = "<0,=0";
                BNET b = h.Joined(set);
                Peer watch = h.User("Master");

                h.User("Minus", ping: PingType.MinusOneMs);
                h.User("Zero", ping: PingType.ZeroMs);
                Harness.Until(() => Banned(b, watch, "Minus", "Pingban(-1<0)") && Banned(b, watch, "Zero", "Pingban(0=0)"));
                // Rule changes take effect on the next join without restarting the bot.
                b.bot.set.pingbans = ">-2";
                h.User("Over", ping: PingType.MinusOneMs);
                Harness.Until(() => Banned(b, watch, "Over", "Pingban(-1>-2)"));

                // Ping banning stays on with a rule that no one meets: the other join rules still apply.
                b.bot.set.pingbans = "<-1";
                // Nice has a normal ping and no matching tag, so it must never be banned.
                h.User("Nice");
                h.User("SpamKing");
                h.User("Robot");
                Harness.Until(() => Banned(b, watch, "SpamKing", "Tagban: *spam*") && Banned(b, watch, "Robot", "Tagban: *bot"));

                // With lockdown on, anyone who joins is banned with reason "Lockdown".
                b.bot.set.lockdown = true;
                Peer locked = h.User("Locked");
                Harness.Until(() => Banned(b, watch, "Locked", "Lockdown"));
                // Locked leaves and returns after its lockdown ban, which earns a second ban with
                // reason "Ban Evasion".
                Harness.Pump(600);
                locked.Say("/join Away");
                locked.Say("/join Home");
                Harness.Until(() => Banned(b, watch, "Locked", "Ban Evasion"));

                // The ping-ban line goes out first: the server applies it.
                Harness.Until(() => h.Server.Bans("Home").Contains("Minus"), 15000);
                // Nice stays unbanned. Because the server applied Minus's ping ban, Minus never
                // returns to draw a Ban Evasion line.
                Assert.False(Queued(b, "/ban Nice") || watch.Has("INFO Nice") || Queued(b, "/ban Minus Ban Evasion") || watch.Has("INFO Minus was banned by Modbot (Ban Evasion)."));
            }
        }

        [Fact]
        public void Phrase_ban_on_talk_and_on_emote()
        {
            using (Harness h = new Harness())
            {
                Settings set = Profile(h, "phrase buy gold");
                // The phrase rule only applies with phraseban on. Matching is case-insensitive and
                // looks inside the text: "gold is shiny" lacks the phrase, while "Cheap BUY GOLD
                // here" and the emote contain it.
                set.phraseban = true;
                BNET b = h.Joined(set);
                Peer watch = h.User("Master");
                h.User("Clean").Say("gold is shiny");
                h.User("Seller").Say("Cheap BUY GOLD here");
                h.User("Mime").Say("/me wants to buy gold");
                Harness.Until(() => Banned(b, watch, "Seller@USEast", "PhraseBan: buy gold") && Banned(b, watch, "Mime@USEast", "PhraseBan: buy gold"));
                Assert.False(Queued(b, "/ban Clean") || watch.Has("INFO Clean"));
            }
        }

        [Fact]
        public void Sweepban_bans_everyone_who_lists_and_skips_the_header()
        {
            using (Harness h = new Harness())
            {
                BNET b = h.Joined(Profile(h));
                h.User("Sw1", "Target");
                h.User("Sw2", "Target");
                h.User("Sw3", "Target");
                h.User("Master").Say("/w " + Name + " !sweepban Target");
                // The sweepban flag is set when the bot starts listing Target.
                Harness.Until(() => b.bot.sweepban);
                foreach (string sw in new[] { "Sw1", "Sw2", "Sw3" })
                {
                    // Each listed user gets its own 10000 ms wait for the Sweepban line or the
                    // applied ban.
                    Harness.Until(() => b.bot.queue.Contains("/ban " + sw + "@USEast Sweepban") || h.Server.Bans("Home").Contains(sw), 10000);
                }
                // The list's "Users" header line must not be taken for a name.
                Assert.False(Queued(b, "/ban Users") || h.Server.Bans("Home").Any(n => n.StartsWith("Users")));
            }
        }

        [Fact]
        public void Ban_and_unban_info_lines_set_and_clear_the_ban_flag()
        {
            using (Harness h = new Harness())
            {
                // Boss and Pest enter Club before the bot, so Boss is the operator here and issues
                // the bans.
                Peer boss = h.User("Boss", "Club");
                h.User("Pest", "Club");
                Settings set = Profile(h);
                set.HomeChannel = "Club";
                BNET b = h.Joined(set);
                Harness.Until(() => b.bot.chan.Any(u => u.username == "Pest@USEast"));
                // The same clsChannel object is kept, so the checks below see its banned flag flip
                // in place from the info lines.
                clsChannel pest = b.bot.chan.Find(u => u.username == "Pest@USEast");
                Assert.False(pest.banned);
                boss.Say("/ban Pest");
                Harness.Until(() => pest.banned);
                boss.Say("/unban Pest");
                Harness.Until(() => !pest.banned);
                boss.Say("/ban Ghost");
                // Banning someone absent adds a new entry marked banned and not in the channel.
                Harness.Until(() => b.bot.chan.Any(u => u.username.ToLower() == "ghost@useast" && u.banned && !u.inchannel));
            }
        }

        [Fact]
        public void Full_restricted_and_banned_channels_queue_a_rejoin_of_the_current_channel()
        {
            // FullSize 2 makes Packed full with P1 and P2, and Home full once the bot and Guest
            // are in it.
            ServerOptions options = new ServerOptions { FullSize = 2 };
            options.Restricted.Add("Secret");
            using (Harness h = new Harness(options))
            {
                BNET b = h.Joined(Profile(h));
                Peer guest = h.User("Guest");
                h.User("P1", "Packed");
                h.User("P2", "Packed");
                Peer boss = h.User("Boss", "Club");
                // Boss bans the bot from Club, so every one of the three target channels refuses
                // it.
                boss.Say("/ban " + Name);
                Harness.Until(() => boss.Has("INFO " + Name + " was banned"));
                // Lines typed in the chat tab: they leave currentchan as it is.
                b.bot.qtadd("/join Secret", false, null);
                b.bot.qtadd("/join Packed", false, null);
                b.bot.qtadd("/join Club", false, null);
                // Each refusal queues "/join Home", the unchanged currentchan, giving three lines.
                Harness.Until(() => b.bot.queue.ToArray().Count(l => "/join Home".Equals(l)) == 3, 15000);
                Assert.Equal("Home", b.bot.currentchan);
                Assert.Equal(new[] { "P1", "P2" }, h.Server.Members("Packed"));
                // Home is at the limit with the bot in it: its rejoins are let in all the same.
                Harness.Until(() => guest.Lines.Count(l => l == "JOIN " + Name) == 3, 30000);
            }
        }

        [Fact]
        public void Ver_uptime_and_os_reply()
        {
            using (Harness h = new Harness())
            {
                BNET b = h.Joined(Profile(h));
                Peer master = h.User("Master");
                // The version string expected from !ver.
                string ver = new interfaceControl().ver;
                // The empty segment between the two semicolons must not stop uptime and os from
                // running. Uptime is matched by prefix only, since the seconds vary.
                master.Say("/w " + Name + " !ver;; uptime; os");
                Harness.Until(() => Out(b, "/w Master " + ver, master, "WHISPER Modbot " + ver)
                    && (Queued(b, "/w Master Uptime: 0 day(s), 0 hour(s), 0 minutes(s), ") || master.Has("WHISPER Modbot Uptime: 0 day(s), 0 hour(s), 0 minutes(s), "))
                    && Out(b, "/w Master Operating system not supported.", master, "WHISPER Modbot Operating system not supported."));
            }
        }
    }
}
