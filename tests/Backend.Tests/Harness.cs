using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using BNSharp;
using BNSharp.BattleNet;
using ChatServer;
using Ixviren.Classes;
using Ixviren.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>
    /// One stand-in server on a free loopback port, the program's main window started from a
    /// profiles.xml written for the test, and other channel users as clients of the stand-in library.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        public readonly Server Server;
        public frmMain Main;
        private readonly List<Peer> peers = new List<Peer>();

        public Harness(ServerOptions options = null)
        {
            Environment.SetEnvironmentVariable("BNSHARP_GATEWAY", "127.0.0.1");
            Server = new Server(options ?? new ServerOptions());
            Server.Options.Port = 0;
            Server.Start();
        }

        public Settings Profile(string name)
        {
            string db = Path.Combine(Dir, name + ".db");
            File.Delete(db);
            File.Delete(Path.Combine(Dir, "logs", name + ".txt"));
            return new Settings { Username = name, Password = "secret", Client = "STAR", Server = "useast.battle.net", Port = Server.Port, HomeChannel = "Home", trigger = "!", master = "Master", databasefile = db, email = "", pingbans = "" };
        }

        /// <summary>
        /// Writes profiles.xml beside the program (none at all for no profiles) and opens its main
        /// window, which connects the bots.
        /// </summary>
        public frmMain Start(params Settings[] profiles)
        {
            string file = Path.Combine(Dir, "profiles.xml");
            File.Delete(file);
            if (profiles.Length > 0)
            {
                using (FileStream s = File.Create(file))
                {
                    new XmlSerializer(typeof(List<Settings>)).Serialize(s, profiles.ToList());
                }
            }
            Main = new frmMain();
            Main.Show();
            return Main;
        }

        public BNET Bot(int i = 0)
        {
            return Main.bots[i];
        }

        /// <summary>Starts one profile and waits until it is in its home channel.</summary>
        public BNET Joined(Settings set)
        {
            Start(set);
            Until(() => Bot().bot.currentchan == set.HomeChannel && Bot().bot.chan.Count > 0);
            return Bot();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        public string MainLog
        {
            get { return Find<RichTextBox>(Main, "MainRTB").Text; }
        }

        /// <summary>
        /// Pumps the message loop until the condition holds; fails after the timeout. A condition
        /// that reads a list while the client's thread changes it is tried again.
        /// </summary>
        public static void Until(Func<bool> condition, int ms = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!Holds(condition))
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private static bool Holds(Func<bool> condition)
        {
            try
            {
                return condition();
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>Pumps the message loop for a while, for checks that something does not happen.</summary>
        public static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Another user, logged on and in the channel.</summary>
        public Peer User(string name, string channel = "Home", string product = "STAR", PingType ping = PingType.Normal)
        {
            Peer p = new Peer(new Settings { Username = name, Password = "secret", Client = product, Server = "useast.battle.net", Port = Server.Port, HomeChannel = channel, PingMethod = ping });
            peers.Add(p);
            p.Client.Connect();
            Until(() => p.Has("CHANNEL " + channel));
            return p;
        }

        public void Dispose()
        {
            peers.ForEach(p => p.Client.Close());
            if (Main != null)
            {
                Main.bots.ForEach(b => { b.bot.forcereconnect = false; b.client.Close(); });
                Main.Close();
                Main.Dispose();
            }
            Server.Stop();
            File.Delete(Path.Combine(Dir, "profiles.xml"));
        }
    }

    /// <summary>A channel user: what it sees is kept as text lines, e.g. "TALK Bot@USEast hi".</summary>
    public sealed class Peer
    {
        public readonly BattleNetClient Client;
        private readonly List<string> lines = new List<string>();

        public Peer(Settings set)
        {
            Client = new BattleNetClient(set);
            Client.JoinedChannel += (s, e) => Add("CHANNEL " + e.Text);
            Client.UserJoined += (s, e) => Add("JOIN " + e.User.Username);
            Client.UserLeft += (s, e) => Add("LEAVE " + e.User.Username);
            Client.UserSpoke += (s, e) => Add("TALK " + e.Username + " " + e.Text);
            Client.UserEmoted += (s, e) => Add("EMOTE " + e.Username + " " + e.Text);
            Client.WhisperReceived += (s, e) => Add("WHISPER " + e.Username + " " + e.Text);
            Client.InformationReceived += (s, e) => Add("INFO " + e.Text);
            Client.ServerErrorReceived += (s, e) => Add("ERROR " + e.Text);
        }

        private void Add(string line)
        {
            lock (lines)
            {
                lines.Add(line);
            }
        }

        public List<string> Lines
        {
            get { lock (lines) { return lines.ToList(); } }
        }

        public bool Has(string start)
        {
            return Lines.Any(l => l.StartsWith(start));
        }

        public void Say(string text)
        {
            Client.SendMessage(text);
        }
    }
}
