// Stand-in for a Battle.net server: one client connection, its packets and its chat commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using BNSharp.MBNCSUtil;

namespace ChatServer
{
    class Session
    {
        static readonly string[] Products = { "STAR", "SEXP", "W2BN", "D2DV", "D2XP", "WAR3", "W3XP", "JSTR", "DRTL", "DSHR", "SSHR", "CHAT" };

        readonly Server server;
        readonly Socket socket;
        readonly Stopwatch pingClock = new Stopwatch();
        readonly Dictionary<uint, Invitation> invitations = new Dictionary<uint, Invitation>();
        string product = "";
        uint serverToken;
        uint pingCookie;
        DateTime logonTime;

        public readonly string Remote;
        public Account Account;
        public string Name;
        public bool InChat;
        public Channel Channel;
        public uint Flags;
        public int? Ping;
        public bool EmailAsked;

        public Session(Server server, Socket socket)
        {
            this.server = server;
            this.socket = socket;
            Remote = socket.RemoteEndPoint.ToString();
        }

        /// <summary>Reads the protocol byte, then packets until the socket closes.</summary>
        public void Run()
        {
            try
            {
                ReadExactly(1);
                while (true)
                {
                    byte[] header = ReadExactly(4);
                    if (header[0] != 0xFF) break;
                    byte[] payload = ReadExactly(BitConverter.ToUInt16(header, 2) - 4);
                    lock (server.Sync)
                    {
                        Handle(header[1], new DataReader(payload));
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            lock (server.Sync)
            {
                LoggedOff();
            }
            Close();
        }

        byte[] ReadExactly(int count)
        {
            byte[] data = new byte[Math.Max(count, 0)];
            for (int read = 0, n; read < data.Length; read += n)
            {
                n = socket.Receive(data, read, data.Length - read, SocketFlags.None);
                if (n == 0) throw new SocketException((int)SocketError.ConnectionReset);
            }
            return data;
        }

        public void Send(BncsPacket p)
        {
            try
            {
                socket.Send(p.GetData());
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        public void Close()
        {
            socket.Close();
        }

        /// <summary>0x0F SID_CHATEVENT.</summary>
        public static BncsPacket ChatEvent(uint id, uint flags, int ping, string name, string text)
        {
            BncsPacket p = new BncsPacket(0x0F);
            p.InsertUInt32(id);
            p.InsertUInt32(flags);
            p.InsertInt32(ping);
            p.InsertUInt32(0);
            p.InsertUInt32(0);
            p.InsertUInt32(0);
            p.InsertCString(name);
            p.InsertCString(text);
            return p;
        }

        /// <summary>Reversed product code; WAR3 and W3XP add icon, level and the reversed clan tag.</summary>
        public string Statstring()
        {
            string stat = Reverse(product);
            if (product == "WAR3" || product == "W3XP")
            {
                // Every WAR3 and W3XP user gets the same icon and level 1 here, whereas Battle.net
                // reports each account's own icon and level.
                stat += " 2H3W 1" + (Account?.Clan != null ? " " + Reverse(Account.Clan.Tag) : "");
            }
            return stat;
        }

        static string Reverse(string s)
        {
            return new string(s.Reverse().ToArray());
        }

        void Handle(byte id, DataReader r)
        {
            switch (id)
            {
                case 0x50: AuthInfo(r); break;
                case 0x51: AuthCheck(); break;
                case 0x3A: Logon(r); break;
                case 0x0A: EnterChat(); break;
                case 0x0C: JoinChannel(r.ReadUInt32(), r.ReadCString()); break;
                case 0x0E: if (InChat) ChatCommand(r.ReadCString()); break;
                case 0x25: PingReply(r.ReadUInt32()); break;
                case 0x59: SetEmail(r.ReadCString()); break;
                case 0x26: ReadUserData(r); break;
                case 0x27: WriteUserData(r); break;
                case 0x79: ClanInvitationResponse(r); break;
                default: Console.WriteLine("{0}: packet 0x{1:X2} ignored", Remote, id); break;
            }
        }

        /// <summary>0x50: remembers the product, answers with a server token, then sends SID_PING.</summary>
        void AuthInfo(DataReader r)
        {
            r.ReadUInt32();
            r.ReadCString();
            product = r.ReadCString();
            serverToken = (uint)server.Rng.Next();
            // This 0x50 answer holds only the logon type and the server token, while Battle.net's
            // answer to SID_AUTH_INFO also carries a UDP value and the version-check archive's
            // time, file name and formula string.
            BncsPacket p = new BncsPacket(0x50);
            p.InsertUInt32(0);
            p.InsertUInt32(serverToken);
            Send(p);
            pingCookie = (uint)server.Rng.Next(1, int.MaxValue);
            BncsPacket ping = new BncsPacket(0x25);
            ping.InsertUInt32(pingCookie);
            Send(ping);
            pingClock.Restart();
        }

        /// <summary>The first 0x25 decides the ping: the round trip for our cookie, else -1.</summary>
        void PingReply(uint cookie)
        {
            if (Ping != null) return;
            Ping = pingCookie != 0 && cookie == pingCookie ? (int)pingClock.ElapsedMilliseconds : -1;
            Console.WriteLine("{0}: ping {1} ms", Remote, Ping);
        }

        void AuthCheck()
        {
            // Any client that named a listed product passes, because the version hash and CD keys
            // in 0x51 are never read. Battle.net checks them and has further result codes for bad
            // keys.
            bool known = Products.Contains(product);
            BncsPacket p = new BncsPacket(0x51);
            p.InsertUInt32(known ? 0u : 0x101u);
            p.InsertCString(known ? "" : "Invalid version");
            Send(p);
            Console.WriteLine(known ? "{0}: client check passed ({1})" : "{0}: client check failed, unknown product \"{1}\"", Remote, product);
            if (!known) Close();
        }

        void Logon(DataReader r)
        {
            // The client and server tokens are read and thrown away, and the 20-byte proof is
            // compared as it stands. Battle.net instead hashes the stored password hash together
            // with both tokens, so there a proof is tied to one connection.
            r.ReadUInt32();
            r.ReadUInt32();
            byte[] proof = r.ReadByteArray(20);
            string name = r.ReadCString();
            // The proof is SHA1 of the lower-case password: the first logon stores it, later ones must match.
            Account a = server.FindAccount(name) ?? server.CreateAccount(name, proof);
            // An unknown name creates its account on the spot, so this logon never answers 0x01
            // (account does not exist) as Battle.net does. Here the comparison only fails for an
            // existing account with a different stored proof.
            bool ok = a.PasswordHash.SequenceEqual(proof);
            BncsPacket p = new BncsPacket(0x3A);
            p.InsertUInt32(ok ? 0u : 2u);
            p.InsertCString(ok ? "" : "Invalid password.");
            if (!ok)
            {
                Send(p);
                Console.WriteLine("{0}: logon failed for {1}: invalid password", Remote, name);
                return;
            }
            Account = a;
            Name = server.UniqueName(a);
            logonTime = DateTime.Now;
            a.LastLogon = logonTime;
            Send(p);
            Console.WriteLine("{0}: logon of {1} as {2}", Remote, a.Name, Name);
        }

        void EnterChat()
        {
            if (Account == null) return;
            InChat = true;
            BncsPacket p = new BncsPacket(0x0A);
            p.InsertCString(Name);
            p.InsertCString(Statstring());
            p.InsertCString(Account.Name);
            Send(p);
            Console.WriteLine("{0} entered chat", Name);
            if (Account.Clan != null)
            {
                Send(server.MemberList(Account.Clan));
                server.NotifyClan(Account);
            }
        }

        /// <summary>0x0C: flag 0x02 joins like /join; otherwise a channel that cannot be joined becomes "Chat".</summary>
        void JoinChannel(uint flags, string name)
        {
            if (!InChat) return;
            if ((flags & 0x02) != 0)
            {
                Join(name);
            }
            else
            {
                server.Join(this, server.JoinError(this, name) == 0 ? name : Server.DefaultChannel);
            }
        }

        /// <summary>/join: the channel, or the event that says why not.</summary>
        void Join(string name)
        {
            uint error = server.JoinError(this, name);
            if (error == 0)
            {
                server.Join(this, name);
                return;
            }
            Send(ChatEvent(error, 0, 0, "", error == 0x13 ? "You are banned from that channel." : name));
            Console.WriteLine("{0} could not join {1} (event 0x{2:X2})", Name, name, error);
        }

        void Info(string text)
        {
            Send(ChatEvent(0x12, 0, 0, "", text));
        }

        void Error(string text)
        {
            Send(ChatEvent(0x13, 0, 0, "", text));
        }

        void ChatCommand(string text)
        {
            if (!text.StartsWith("/"))
            {
                foreach (Session m in Channel?.Members.Where(m => m != this) ?? new Session[0])
                {
                    m.Send(ChatEvent(0x05, Flags, Ping ?? 0, Name, text));
                }
                return;
            }
            string[] words = text.Substring(1).Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            string[] args = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string target = args.Length > 0 ? Server.StripRealm(args[0]) : "";
            string more = args.Length > 1 ? args[1].Trim() : "";
            switch (words[0].ToLowerInvariant())
            {
                case "join":
                    if (rest.Length > 0) Join(rest);
                    else Error("That is not a valid command.");
                    break;
                case "w":
                    Whisper(target, more);
                    break;
                case "me":
                    if (Channel != null) server.ToChannel(Channel, ChatEvent(0x17, Flags, Ping ?? 0, Name, rest));
                    break;
                case "ban":
                case "unban":
                case "kick":
                    Moderate(words[0].ToLowerInvariant(), target, more);
                    break;
                case "who":
                    Who(rest);
                    break;
                case "clan":
                    ClanCommand(target.ToLowerInvariant(), more);
                    break;
                default:
                    Error("That is not a valid command.");
                    break;
            }
        }

        void Whisper(string target, string text)
        {
            Session to = server.FindUser(target);
            if (to == null)
            {
                Error("That user is not logged on.");
                return;
            }
            to.Send(ChatEvent(0x04, Flags, Ping ?? 0, Name, text));
            Send(ChatEvent(0x0A, to.Flags, to.Ping ?? 0, to.Name, text));
        }

        /// <summary>/ban, /unban, /kick by the channel operator; the info line goes to the whole channel.</summary>
        void Moderate(string command, string target, string reason)
        {
            if (Channel == null || (Flags & Server.OperatorFlag) == 0)
            {
                Error("You are not a channel operator.");
                return;
            }
            if (target.Length == 0)
            {
                Error("That is not a valid command.");
                return;
            }
            Channel c = Channel;
            Session member = c.Members.FirstOrDefault(m => string.Equals(m.Name, target, StringComparison.OrdinalIgnoreCase));
            string who = member?.Name ?? target;
            string because = reason.Length > 0 ? " (" + reason + ")" : "";
            string line;
            if (command == "unban")
            {
                c.Bans.RemoveAll(b => string.Equals(b, target, StringComparison.OrdinalIgnoreCase));
                line = string.Format("{0} was unbanned by {1}.", who, Name);
            }
            else if (command == "ban")
            {
                if (!c.Bans.Contains(who, StringComparer.OrdinalIgnoreCase)) c.Bans.Add(who);
                line = string.Format("{0} was banned by {1}{2}.", who, Name, because);
            }
            else if (member != null)
            {
                line = string.Format("{0} was kicked out of the channel by {1}{2}.", who, Name, because);
            }
            else
            {
                Error("That user is not in this channel.");
                return;
            }
            server.ToChannel(c, ChatEvent(0x12, 0, 0, "", line));
            Console.WriteLine("{0}: {1}", c.Name, line);
            if (member != null && command != "unban")
            {
                server.Join(member, Server.VoidChannel);
            }
        }

        /// <summary>/who: the header, then the members two to a line, operators in brackets.</summary>
        void Who(string name)
        {
            Channel c = server.FindChannel(name);
            if (c == null || c.Members.Count == 0)
            {
                Error("That channel does not exist.");
                return;
            }
            Info(string.Format("Users in channel {0}:", c.Name));
            List<string> names = c.Members.Select(m => (m.Flags & Server.OperatorFlag) != 0 ? "[" + m.Name + "]" : m.Name).ToList();
            for (int i = 0; i < names.Count; i += 2)
            {
                Info(string.Join(", ", names.Skip(i).Take(2)));
            }
        }

        /// <summary>/clan create TAG NAME, /clan invite USER, /clan leave.</summary>
        void ClanCommand(string sub, string rest)
        {
            string[] args = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            Clan clan = Account.Clan;
            // A clan is made from a chat command by one founder alone. Battle.net forms clans
            // through its clan creation packets, which need other founding members to accept.
            if (sub == "create" && args.Length == 2 && args[0].Length <= 4 && clan == null)
            {
                clan = new Clan { Tag = args[0], Name = args[1].Trim() };
                clan.Members.Add(Account);
                clan.Ranks[Account] = 4;
                Account.Clan = clan;
                Send(server.MemberList(clan));
                Console.WriteLine("{0} created clan {1} ({2})", Account.Name, clan.Name, clan.Tag);
            }
            else if (sub == "invite" && args.Length > 0 && clan != null)
            {
                Session to = server.FindUser(args[0]);
                if (to == null || to.Account.Clan != null)
                {
                    Error(to == null ? "That user is not logged on." : "That is not a valid command.");
                    return;
                }
                uint cookie = (uint)server.Rng.Next();
                to.invitations[cookie] = new Invitation { Clan = clan, Inviter = Name };
                BncsPacket p = new BncsPacket(0x79);
                p.InsertUInt32(cookie);
                p.InsertDwordString(clan.Tag);
                p.InsertCString(clan.Name);
                p.InsertCString(Name);
                to.Send(p);
                Console.WriteLine("{0} invited {1} to clan {2}", Name, to.Name, clan.Name);
            }
            else if (sub == "leave" && args.Length == 0 && clan != null)
            {
                BncsPacket p = new BncsPacket(0x7E);
                p.InsertCString(Account.Name);
                server.ToClanMates(Account, p);
                clan.Members.Remove(Account);
                clan.Ranks.Remove(Account);
                Account.Clan = null;
                Console.WriteLine("{0} left clan {1}", Account.Name, clan.Name);
            }
            else
            {
                Error("That is not a valid command.");
            }
        }

        /// <summary>0x79 answer: 0x06 accepts (member as Peon, 0x7D to it, 0x7F to the others).</summary>
        void ClanInvitationResponse(DataReader r)
        {
            uint cookie = r.ReadUInt32();
            r.ReadDwordString();
            r.ReadCString();
            byte answer = r.ReadByte();
            if (!invitations.TryGetValue(cookie, out Invitation inv)) return;
            invitations.Remove(cookie);
            if (answer != 0x06 || Account.Clan != null)
            {
                Console.WriteLine("{0} declined the invitation of {1} to clan {2}", Name, inv.Inviter, inv.Clan.Name);
                return;
            }
            inv.Clan.Members.Add(Account);
            inv.Clan.Ranks[Account] = 1;
            Account.Clan = inv.Clan;
            Send(server.MemberList(inv.Clan));
            server.NotifyClan(Account);
            Console.WriteLine("{0} joined clan {1}", Account.Name, inv.Clan.Name);
        }

        void SetEmail(string email)
        {
            if (Account == null) return;
            Account.Email = email;
            Console.WriteLine("E-mail of {0} stored: {1}", Account.Name, email);
        }

        /// <summary>A FILETIME as "high low", or "" when there is no time.</summary>
        static string FileTime(DateTime? time)
        {
            if (time == null) return "";
            long ft = time.Value.ToFileTime();
            return string.Format("{0} {1}", (uint)(ft >> 32), (uint)(ft & 0xFFFFFFFF));
        }

        string ProfileValue(Account a, string key)
        {
            if (a == null) return "";
            switch (key.ToLowerInvariant())
            {
                case "system\\account created": return FileTime(a.Created);
                case "system\\last logon": return FileTime(a.LastLogon);
                case "system\\last logoff": return FileTime(a.LastLogoff);
                case "system\\time logged":
                    DateTime now = DateTime.Now;
                    return (a.SecondsLogged + server.SessionsOf(a).Sum(s => (long)(now - s.logonTime).TotalSeconds)).ToString();
                default: return a.Profile.TryGetValue(key, out string value) ? value : "";
            }
        }

        static List<string> ReadStrings(DataReader r, uint count)
        {
            List<string> list = new List<string>();
            for (uint i = 0; i < count; i++)
            {
                list.Add(r.ReadCString());
            }
            return list;
        }

        void ReadUserData(DataReader r)
        {
            uint accountCount = r.ReadUInt32();
            uint keyCount = r.ReadUInt32();
            uint request = r.ReadUInt32();
            List<string> names = ReadStrings(r, accountCount);
            List<string> keys = ReadStrings(r, keyCount);
            BncsPacket p = new BncsPacket(0x26);
            p.InsertUInt32(accountCount);
            p.InsertUInt32(keyCount);
            p.InsertUInt32(request);
            foreach (string name in names)
            {
                foreach (string key in keys)
                {
                    p.InsertCString(ProfileValue(server.FindAccount(name), key));
                }
            }
            Send(p);
        }

        /// <summary>0x27: only the profile\ keys of the user's own account are stored.</summary>
        void WriteUserData(DataReader r)
        {
            uint accountCount = r.ReadUInt32();
            uint keyCount = r.ReadUInt32();
            List<string> names = ReadStrings(r, accountCount);
            List<string> keys = ReadStrings(r, keyCount);
            foreach (string name in names)
            {
                foreach (string key in keys)
                {
                    string value = r.ReadCString();
                    if (Account != null && string.Equals(name, Account.Name, StringComparison.OrdinalIgnoreCase) && key.StartsWith("profile\\", StringComparison.OrdinalIgnoreCase))
                    {
                        Account.Profile[key] = value;
                        Console.WriteLine("{0} set {1} to \"{2}\"", Account.Name, key, value);
                    }
                }
            }
        }

        /// <summary>Socket closed: leave the channel, tell clan mates, update logoff and time logged.</summary>
        void LoggedOff()
        {
            Console.WriteLine(Account != null ? "{0} logged off ({1})" : "Connection from {1} closed", Name, Remote);
            server.Leave(this);
            server.Remove(this);
            if (Account == null) return;
            DateTime now = DateTime.Now;
            Account.LastLogoff = now;
            Account.SecondsLogged += (long)(now - logonTime).TotalSeconds;
            if (InChat) server.NotifyClan(Account);
        }
    }
}
