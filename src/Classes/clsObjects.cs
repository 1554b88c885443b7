/*
 * Holds one bot's shared state and the helpers its handlers call. Outgoing lines go into queue
 * through qtadd, and a 100 ms timer refills queuecount with the real time that passed, capped at
 * 20000 ms. The access levels, tag patterns and banned phrases live in three private lists. dbload
 * fills them from set.databasefile and dbsave writes them back whole; dbget, tbget and cphraseban
 * read them, and commands edits them. commands checks every request against dbget's level, so
 * dbload has to run before listed users are recognised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BNSharp;
using BNSharp.BattleNet;

namespace Ixviren.Classes
{
    /// <summary>
    /// The state one bot's handlers share, and the helpers they call: the send credit, the access
    /// database, the moderation lookups and the bot's own commands.
    /// </summary>
    public class clsObjects
    {
        public Settings set;
        public clsServer server;
        public BattleNetClient client;
        public interfaceControl r = new interfaceControl();
        public RichTextBox MainRTB;
        public RichTextBox TheRTB;
        public Form overallform;
        public List<clsChannel> chan = new List<clsChannel>();
        public List<clsClan> clan = new List<clsClan>();
        /// <summary>
        /// Lines waiting to be sent; frmMain replaces it with clsDN's shared queue.
        /// </summary>
        public ArrayList queue = new ArrayList();
        /// <summary>
        /// Send credit in milliseconds: the timer adds the time that passed, up to 20000, and
        /// clsDN subtracts the cost of each line it sends.
        /// </summary>
        public long queuecount;
        public string currentchan;
        /// <summary>
        /// The channel the join command last asked for: JoinedChannel keeps the bot there, while
        /// currentchan stays the channel it is in until the server lets it in.
        /// </summary>
        public string joinchan = "";
        public bool firstjoin;
        public bool iamops;
        public bool forcereconnect;
        public bool gui;
        public bool thewin;
        public bool slave;
        public bool sweepban;
        public string lastname;
        public DateTime CTIME;

        /// <summary>
        /// Ticks every 100 ms; the handler adds the stopwatch's reading rather than 100, so late or
        /// skipped ticks still credit the real time that passed.
        /// </summary>
        private System.Timers.Timer credit = new System.Timers.Timer(100);
        private Stopwatch elapsed = Stopwatch.StartNew();
        /// <summary>
        /// Access entries; dbget searches them ignoring case, and the add command replaces an
        /// existing name instead of adding a second entry.
        /// </summary>
        private List<clsDatabase> db = new List<clsDatabase>();
        private List<string> tags = new List<string>();
        private List<string> phrases = new List<string>();

        public clsObjects()
        {
            // Example: with 19950 credit and 120 ms elapsed, the sum 20070 is cut to 20000.
            // Restarting the stopwatch right after reading it keeps any millisecond from being
            // counted twice.
            credit.Elapsed += delegate
            {
                queuecount = Math.Min(20000, queuecount + elapsed.ElapsedMilliseconds);
                elapsed.Restart();
            };
            credit.Enabled = true;
        }

        public void qtadd(string txt, bool whisper, string user)
        {
            // user is read only for whispers, which is why commands passes null for lines said in
            // the channel.
            if (whisper)
            {
                queue.Add("/w " + server.unformatname(user) + " " + txt);
            }
            else
            {
                queue.Add(txt);
            }
        }

        public bool isops(UserEventArgs e)
        {
            // True when any one of the three flags is set, so administrators and representatives
            // count as operators here.
            return (e.User.Flags & (UserFlags.ChannelOperator | UserFlags.BlizzardRepresentative | UserFlags.BattleNetAdministrator)) != 0;
        }

        /// <summary>
        /// Index into the GUI's image list: 0 ops, 9 Blizzard, 1-8 the product icons (5 unknown).
        /// WAR3 and W3XP users get their race and tier icon from the stat string's second word.
        /// </summary>
        public int clienticon(UserEventArgs e, string[] stats)
        {
            // Representatives are checked before operators, because isops would also match them
            // and return 0.
            if ((e.User.Flags & UserFlags.BlizzardRepresentative) != 0)
            {
                return 9;
            }
            if (isops(e))
            {
                return 0;
            }
            string code = e.User.Stats.Product.ProductCode;
            // Only a four-character second word is read; anything else falls through to the
            // product icon.
            if ((code == "WAR3" || code == "W3XP") && stats.Length > 1 && stats[1].Length == 4)
            {
                // The icon code is reversed, so "2H3W" is W3H2: race letter, then tier.
                char race = stats[1][1];
                // Subtracting '0' gives a digit's value; a non-digit lands outside every range
                // below, so it also falls through.
                int tier = stats[1][0] - '0';
                if (code == "W3XP" && "HNORU".IndexOf(race) > -1 && tier >= 2 && tier <= 6)
                {
                    // Five icons per race in HNORU order for tiers 2 to 6, spanning 31 to 55: race
                    // 'O' at tier 4 gives 31 + 2*5 + 2 = 43.
                    return 31 + "HNORU".IndexOf(race) * 5 + tier - 2;
                }
                if (code == "WAR3" && race == 'O' && tier == 1)
                {
                    // The only tier 1 icon is for race 'O' on WAR3.
                    return 10;
                }
                if (code == "WAR3" && "OHNRU".IndexOf(race) > -1 && tier >= 2 && tier <= 5)
                {
                    // Four icons per race in OHNRU order for tiers 2 to 5, spanning 11 to 30: race
                    // 'H' at tier 3 gives 11 + 1*4 + 1 = 16.
                    return 11 + "OHNRU".IndexOf(race) * 4 + tier - 2;
                }
            }
            // Reached for other products and for WAR3 or W3XP users whose race or tier has no
            // icon.
            switch (code)
            {
                case "D2DV": return 1;
                case "D2XP": return 2;
                case "STAR": case "JSTR": return 3;
                case "SEXP": return 4;
                case "W2BN": return 6;
                case "WAR3": return 7;
                case "W3XP": return 8;
                default: return 5;
            }
        }

        public Color clientcolor(UserEventArgs e)
        {
            // Checked in this order, so an operator who is also squelched is shown gold.
            if ((e.User.Flags & (UserFlags.BlizzardRepresentative | UserFlags.BattleNetAdministrator)) != 0)
            {
                return Color.DeepSkyBlue;
            }
            if ((e.User.Flags & UserFlags.ChannelOperator) != 0)
            {
                return Color.Gold;
            }
            if ((e.User.Flags & UserFlags.Squelched) != 0)
            {
                return Color.Gray;
            }
            return Color.White;
        }

        public Color getpingcolor(int ping)
        {
            // 199 is green, 200 to 399 yellow, 400 and up red; a negative ping is green.
            if (ping < 200)
            {
                return Color.Green;
            }
            return ping < 400 ? Color.Yellow : Color.Red;
        }

        /// <summary>
        /// Tooltip text for WAR3 and W3XP users: the level and, when in one, the clan.
        /// </summary>
        public string ftxt(UserEventArgs e, string[] stats)
        {
            string code = e.User.Stats.Product.ProductCode;
            // stats[2] is the level, and stats[3], when present, is the clan tag stored reversed
            // like the icon code.
            if ((code == "WAR3" || code == "W3XP") && stats.Length > 2)
            {
                string txt = "Level: " + stats[2];
                if (stats.Length > 3)
                {
                    char[] tag = stats[3].ToCharArray();
                    Array.Reverse(tag);
                    txt = txt + Environment.NewLine + "Clan: " + new string(tag);
                }
                return txt;
            }
            return "";
        }

        public string status(bool x)
        {
            return x ? "On" : "Off";
        }

        public string ConnectionUptime()
        {
            // Days is not capped, so a connection of a week reads 7 day(s); the count runs from
            // whatever CTIME holds.
            TimeSpan ts = DateTime.Now - CTIME;
            return ts.Days + " day(s), " + ts.Hours + " hour(s), " + ts.Minutes + " minutes(s), " + ts.Seconds + " second(s).";
        }

        /// <summary>
        /// Turns hex digits into text, with '.' for each byte that is not printable.
        /// </summary>
        public string Data_Hex_Asc(string data)
        {
            StringBuilder txt = new StringBuilder();
            // Reads two digits at a time. An odd last digit is dropped, so "414" gives "A", and a
            // pair that is not hex makes Convert.ToByte throw.
            for (int i = 0; i + 1 < data.Length; i += 2)
            {
                char c = (char)Convert.ToByte(data.Substring(i, 2), 16);
                // Only codes 32 to 126 are kept as they are.
                txt.Append(c >= ' ' && c < 127 ? c : '.');
            }
            return txt.ToString();
        }

        public string formatforcheck(string user)
        {
            // Everything before the first '@': "name@Realm" gives "name", and a name without '@'
            // comes back whole.
            return user.Split('@')[0];
        }

        public string fixsweepban(string user)
        {
            // Whitespace is removed first, then every leading and trailing bracket: " [name] "
            // gives "name".
            return user.Trim().Trim('[', ']');
        }

        /// <summary>
        /// Reads set.databasefile: "user name level", "tag pattern" and "phrase text" lines. A
        /// missing file is an empty database.
        /// </summary>
        public void dbload()
        {
            // Cleared first, so a reload replaces the lists instead of adding to them.
            db.Clear();
            tags.Clear();
            phrases.Clear();
            if (!File.Exists(set.databasefile))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(set.databasefile))
            {
                // Splits at the first space only, so tag and phrase values keep their inner
                // spaces; blank lines and lone words give one part and are skipped.
                string[] w = line.Trim().Split(new char[] { ' ' }, 2);
                int level;
                if (w.Length < 2)
                {
                    continue;
                }
                // Keywords ignore case. Lines with any other keyword are skipped, and since dbsave
                // writes only these lists, they are gone after the next save.
                switch (w[0].ToLower())
                {
                    case "user":
                        string[] u = w[1].Split(' ');
                        // A level that is not a whole number drops the line, and words after the
                        // level are ignored: "user bob 20 x" adds bob at 20.
                        if (u.Length > 1 && int.TryParse(u[1], out level))
                        {
                            db.Add(new clsDatabase(u[0], level));
                        }
                        break;
                    case "tag":
                        tags.Add(w[1]);
                        break;
                    case "phrase":
                        phrases.Add(w[1]);
                        break;
                }
            }
        }

        private void dbsave()
        {
            List<string> lines = new List<string>();
            // Users, then tags, then phrases, in list order; the whole file is rewritten from
            // memory each time.
            db.ForEach(u => lines.Add("user " + u.username + " " + u.access));
            tags.ForEach(t => lines.Add("tag " + t));
            phrases.ForEach(p => lines.Add("phrase " + p));
            File.WriteAllLines(set.databasefile, lines.ToArray());
        }

        /// <summary>
        /// The master is 100, a listed user its level (-1 is autoban), anyone else 0.
        /// </summary>
        public int dbget(string user)
        {
            // The master check comes first, so a list entry under the master's name has no effect;
            // a null master skips it.
            if (set.master != null && set.master.ToLower() == user.ToLower())
            {
                return 100;
            }
            clsDatabase entry = db.Find(u => u.username.ToLower() == user.ToLower());
            return entry != null ? entry.access : 0;
        }

        /// <summary>
        /// The first tag pattern ('*' and '?' wildcards) that matches the name without its realm, or null.
        /// </summary>
        public string tbget(string user)
        {
            // Escaping turns '*' into "\*" and '?' into "\?", which are then swapped for ".*" and
            // "."; every other character matches itself, and ^...$ make the pattern cover the
            // whole name. "clan*" matches "ClanFoo@Realm".
            return tags.Find(t => Regex.IsMatch(formatforcheck(user), "^" + Regex.Escape(t).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase));
        }

        /// <summary>
        /// The first banned phrase found in the text, or null.
        /// </summary>
        public string cphraseban(string user, string txt)
        {
            // Plain substring match ignoring case, so "bad" also matches "badger".
            return phrases.Find(p => txt.ToLower().Contains(p.ToLower()));
        }

        private bool onoff(string arg, bool old)
        {
            // "on" gives true and "OFF" gives false; anything else, including "", keeps old, so an
            // empty argument only reports the current state.
            return arg.ToLower() == "on" || (arg.ToLower() != "off" && old);
        }

        /// <summary>
        /// Runs one command for a user of level 1 or more; replies go back the way it came in.
        /// </summary>
        public void commands(string user, string cmd, bool whisper)
        {
            // Unlisted users (0) and autobanned ones (-1) are turned away without a reply.
            int level = dbget(user);
            if (level < 1)
            {
                return;
            }
            // w splits the command word from the rest, and a splits that rest into its first word
            // and the remainder; with no argument, a is one empty string.
            string[] w = cmd.Trim().Split(new char[] { ' ' }, 2);
            string arg = w.Length > 1 ? w[1].Trim() : "";
            string[] a = arg.Split(new char[] { ' ' }, 2);
            switch (w[0].ToLower())
            {
                case "say":
                    // Said in the channel even when the command came as a whisper.
                    qtadd(arg, false, null);
                    break;
                case "ban":
                case "kick":
                case "unban":
                    // The argument goes out unchanged after the lower-cased command.
                    qtadd("/" + w[0].ToLower() + " " + arg, false, null);
                    break;
                case "join":
                    joinchan = arg;
                    qtadd("/join " + arg, false, null);
                    break;
                case "home":
                    // Unlike join, this leaves joinchan as it was.
                    qtadd("/join " + set.HomeChannel, false, null);
                    break;
                case "lockdown":
                    set.lockdown = onoff(arg, set.lockdown);
                    qtadd("Lockdown: " + status(set.lockdown), whisper, user);
                    break;
                case "pingban":
                    set.pingban = onoff(arg, set.pingban);
                    qtadd("Pingban: " + status(set.pingban), whisper, user);
                    break;
                case "phraseban":
                    set.phraseban = onoff(arg, set.phraseban);
                    qtadd("Phraseban: " + status(set.phraseban), whisper, user);
                    break;
                case "automod":
                    set.automod = onoff(arg, set.automod);
                    qtadd("Automod: " + status(set.automod), whisper, user);
                    break;
                case "pingbans":
                    set.pingbans = arg;
                    qtadd("Pingbans: " + arg, whisper, user);
                    break;
                case "trigger":
                    if (arg.Length > 0)
                    {
                        set.trigger = arg;
                        qtadd("Trigger: " + arg, whisper, user);
                    }
                    break;
                case "sweepban":
                    // Any argument other than "off" turns sweeping on and becomes the /who target;
                    // an empty argument sends "/who " as it is.
                    sweepban = arg.ToLower() != "off";
                    if (sweepban)
                    {
                        qtadd("/who " + arg, false, null);
                    }
                    else
                    {
                        qtadd("Sweepban: Off", whisper, user);
                    }
                    break;
                case "add":
                    string name = server.formatname(a[0]);
                    int newlevel;
                    // A caller can only give levels below its own, and only to names now below it.
                    // At level 50, "add bob 40" works, but level 50, or a target already at 60,
                    // does not. Lower levels, including -1, are allowed, and a missing or bad
                    // level gets no reply.
                    if (a.Length > 1 && int.TryParse(a[1], out newlevel) && newlevel < level && dbget(name) < level)
                    {
                        // Removing first keeps one entry per name.
                        db.RemoveAll(u => u.username.ToLower() == name.ToLower());
                        db.Add(new clsDatabase(name, newlevel));
                        dbsave();
                        qtadd(name + " added at level " + newlevel, whisper, user);
                    }
                    break;
                case "del":
                    clsDatabase entry = db.Find(u => u.username.ToLower() == server.formatname(a[0]).ToLower());
                    // Only entries below the caller's level can be deleted; an unknown name gets
                    // no reply.
                    if (entry != null && entry.access < level)
                    {
                        db.Remove(entry);
                        dbsave();
                        qtadd(entry.username + " deleted", whisper, user);
                    }
                    break;
                case "tagban":
                case "phrase":
                    List<string> list = w[0].ToLower() == "tagban" ? tags : phrases;
                    // a[1] is all the text after add or del, so phrases may contain spaces.
                    if (a.Length > 1 && (a[0].ToLower() == "add" || a[0].ToLower() == "del"))
                    {
                        // Removing before adding keeps one copy per text, ignoring case. del
                        // removes every copy, and the reply is sent even if there was none.
                        list.RemoveAll(t => t.ToLower() == a[1].ToLower());
                        if (a[0].ToLower() == "add")
                        {
                            list.Add(a[1]);
                        }
                        dbsave();
                        qtadd(w[0].ToLower() + " " + a[1] + (a[0].ToLower() == "add" ? " added" : " deleted"), whisper, user);
                    }
                    break;
                case "ver":
                    qtadd(r.ver, whisper, user);
                    break;
                case "uptime":
                    qtadd("Uptime: " + ConnectionUptime(), whisper, user);
                    break;
                case "os":
                    try
                    {
                        // Any exception while reading the OS info is sent back as the reply text.
                        WinInfo os = WinInfo.GetWinInfo();
                        qtadd(os.formatos(os.WindowsVersion) + " " + os.WindowsType, whisper, user);
                    }
                    catch (Exception ex)
                    {
                        qtadd(ex.Message, whisper, user);
                    }
                    break;
            }
        }
    }
}
