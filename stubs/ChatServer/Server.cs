// Stand-in for a Battle.net server: listener, shared state and the channel and clan operations.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BNSharp.MBNCSUtil;

namespace ChatServer
{
    /// <summary>
    /// A chat server on 127.0.0.1 that keeps everything in memory. Start() accepts clients on
    /// background threads; every packet is handled under one lock (Sync).
    /// </summary>
    public class Server
    {
        public const string DefaultChannel = "Chat";
        public const string VoidChannel = "The Void";
        public const uint OperatorFlag = 0x02;

        internal readonly object Sync = new object();
        internal readonly Random Rng = new Random();
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Channel> channels = new Dictionary<string, Channel>(StringComparer.OrdinalIgnoreCase);
        readonly List<Session> sessions = new List<Session>();
        TcpListener listener;

        public Server(ServerOptions options)
        {
            Options = options ?? new ServerOptions();
        }

        public ServerOptions Options { get; }

        /// <summary>The port the server listens on once started.</summary>
        public int Port { get; private set; }

        /// <summary>Binds 127.0.0.1 on Options.Port (0 = a free port) and returns the actual port.</summary>
        public int Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Options.Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Console.WriteLine("Listening on 127.0.0.1:{0}", Port);
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return Port;
        }

        /// <summary>Stops listening and closes every client connection.</summary>
        public void Stop()
        {
            listener?.Stop();
            Session[] open;
            lock (Sync)
            {
                open = sessions.ToArray();
            }
            foreach (Session s in open)
            {
                s.Close();
            }
            Console.WriteLine("Stopped");
        }

        /// <summary>Account names with their stored e-mail (null when none was given).</summary>
        public IReadOnlyDictionary<string, string> Accounts
        {
            get
            {
                lock (Sync)
                {
                    return new ReadOnlyDictionary<string, string>(accounts.Values.ToDictionary(a => a.Name, a => a.Email, StringComparer.OrdinalIgnoreCase));
                }
            }
        }

        /// <summary>Names of the channels that have members.</summary>
        public IReadOnlyList<string> Channels
        {
            get
            {
                lock (Sync)
                {
                    return channels.Values.Where(c => c.Members.Count > 0).Select(c => c.Name).ToList().AsReadOnly();
                }
            }
        }

        /// <summary>Unique names of a channel's members in the order they joined.</summary>
        public IReadOnlyList<string> Members(string channel)
        {
            lock (Sync)
            {
                return (FindChannel(channel)?.Members.Select(m => m.Name) ?? new string[0]).ToList().AsReadOnly();
            }
        }

        /// <summary>The names on a channel's ban list.</summary>
        public IReadOnlyList<string> Bans(string channel)
        {
            lock (Sync)
            {
                return (FindChannel(channel)?.Bans ?? new List<string>()).ToList().AsReadOnly();
            }
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    Session s = new Session(this, listener.AcceptSocket());
                    lock (Sync)
                    {
                        sessions.Add(s);
                    }
                    Console.WriteLine("Connection from {0}", s.Remote);
                    new Thread(s.Run) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        // Everything below runs with Sync held.

        internal Account FindAccount(string name)
        {
            accounts.TryGetValue(name, out Account a);
            return a;
        }

        internal Account CreateAccount(string name, byte[] passwordHash)
        {
            Account a = new Account { Name = name, PasswordHash = passwordHash, Created = DateTime.Now };
            accounts[name] = a;
            Console.WriteLine("Account created: {0}", name);
            return a;
        }

        internal Channel FindChannel(string name)
        {
            channels.TryGetValue(name ?? "", out Channel c);
            return c;
        }

        /// <summary>The logged-on session with this unique name; an @realm suffix is dropped.</summary>
        internal Session FindUser(string name)
        {
            name = StripRealm(name);
            return sessions.FirstOrDefault(s => s.Name != null && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal static string StripRealm(string name)
        {
            int at = name.IndexOf('@');
            return at < 0 ? name : name.Substring(0, at);
        }

        /// <summary>The account name for its first online logon, then name#2, name#3 ...</summary>
        internal string UniqueName(Account a)
        {
            string name = a.Name;
            for (int n = 2; FindUser(name) != null; n++)
            {
                name = a.Name + "#" + n;
            }
            return name;
        }

        internal List<Session> SessionsOf(Account a)
        {
            return sessions.Where(s => s.Account == a && s.Name != null).ToList();
        }

        internal void Remove(Session s)
        {
            sessions.Remove(s);
        }

        /// <summary>
        /// Why the session may not join a channel, as a chat event id (0x0E does not exist,
        /// 0x0F restricted, 0x13 error for a ban, 0x0D full, not counting the session's own place), or 0 when it may.
        /// </summary>
        internal uint JoinError(Session s, string name)
        {
            Channel c = FindChannel(name);
            if (Options.Missing.Contains(name, StringComparer.OrdinalIgnoreCase)) return 0x0E;
            if (Options.Restricted.Contains(name, StringComparer.OrdinalIgnoreCase)) return 0x0F;
            if (c != null && c.Bans.Contains(s.Name, StringComparer.OrdinalIgnoreCase)) return 0x13;
            if (c != null && Options.FullSize > 0 && c.Members.Count(m => m != s) >= Options.FullSize) return 0x0D;
            return 0;
        }

        /// <summary>
        /// Moves the session into a channel: it gets CHANNEL and SHOWUSER for every member (itself
        /// included), the others get JOIN. The first member is the channel operator.
        /// </summary>
        internal void Join(Session s, string name)
        {
            Leave(s);
            Channel c = FindChannel(name);
            if (c == null)
            {
                c = new Channel { Name = name };
                channels[name] = c;
            }
            c.Members.Add(s);
            s.Channel = c;
            s.Flags = c.Members.Count == 1 ? OperatorFlag : 0;
            s.Ping = s.Ping ?? 0;
            Console.WriteLine("{0} joined channel {1}", s.Name, c.Name);
            s.Send(Session.ChatEvent(0x07, 0, 0, "", c.Name));
            foreach (Session m in c.Members)
            {
                s.Send(Session.ChatEvent(0x01, m.Flags, m.Ping.Value, m.Name, m.Statstring()));
                if (m != s)
                {
                    m.Send(Session.ChatEvent(0x02, s.Flags, s.Ping.Value, s.Name, s.Statstring()));
                }
            }
            NotifyClan(s.Account);
            if (!s.EmailAsked && string.IsNullOrEmpty(s.Account.Email))
            {
                s.EmailAsked = true;
                s.Send(new BncsPacket(0x59));
                Console.WriteLine("Asked {0} for an e-mail address", s.Name);
            }
        }

        /// <summary>Takes the session out of its channel: LEAVE to the others, the op flag handed on.</summary>
        internal void Leave(Session s)
        {
            Channel c = s.Channel;
            if (c == null) return;
            c.Members.Remove(s);
            s.Channel = null;
            bool wasOperator = (s.Flags & OperatorFlag) != 0;
            s.Flags = 0;
            ToChannel(c, Session.ChatEvent(0x03, 0, s.Ping ?? 0, s.Name, ""));
            if (wasOperator && c.Members.Count > 0)
            {
                Session next = c.Members[0];
                next.Flags |= OperatorFlag;
                Console.WriteLine("{0} is now operator of {1}", next.Name, c.Name);
                ToChannel(c, Session.ChatEvent(0x09, next.Flags, next.Ping ?? 0, next.Name, next.Statstring()));
            }
        }

        internal void ToChannel(Channel c, BncsPacket p)
        {
            foreach (Session m in c.Members)
            {
                m.Send(p);
            }
        }

        /// <summary>Clan status of an account: 2 in a channel (location = channel), 1 online, 0 offline.</summary>
        internal byte ClanStatus(Account a, out string location)
        {
            List<Session> online = SessionsOf(a).Where(s => s.InChat).ToList();
            Session inChannel = online.FirstOrDefault(s => s.Channel != null);
            location = inChannel?.Channel.Name ?? "";
            return (byte)(inChannel != null ? 2 : online.Count > 0 ? 1 : 0);
        }

        /// <summary>0x7F with the account's current status to the other online clan members.</summary>
        internal void NotifyClan(Account a)
        {
            if (a.Clan == null) return;
            byte status = ClanStatus(a, out string location);
            BncsPacket p = new BncsPacket(0x7F);
            p.InsertCString(a.Name);
            p.InsertByte(a.Clan.Ranks[a]);
            p.InsertByte(status);
            p.InsertCString(location);
            ToClanMates(a, p);
        }

        /// <summary>Sends a packet to the sessions in chat of the clan members other than the account.</summary>
        internal void ToClanMates(Account a, BncsPacket p)
        {
            foreach (Account mate in a.Clan.Members.Where(m => m != a))
            {
                foreach (Session s in SessionsOf(mate).Where(x => x.InChat))
                {
                    s.Send(p);
                }
            }
        }

        /// <summary>0x7D: the clan's members with rank, status and location.</summary>
        internal BncsPacket MemberList(Clan clan)
        {
            BncsPacket p = new BncsPacket(0x7D);
            p.InsertUInt32(0);
            p.InsertByte((byte)clan.Members.Count);
            foreach (Account a in clan.Members)
            {
                byte status = ClanStatus(a, out string location);
                p.InsertCString(a.Name);
                p.InsertByte(clan.Ranks[a]);
                p.InsertByte(status);
                p.InsertCString(location);
            }
            return p;
        }
    }
}
