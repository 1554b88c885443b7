// Stand-in for a Battle.net server: the in-memory state (options, accounts, channels, clans).
using System;
using System.Collections.Generic;

namespace ChatServer
{
    /// <summary>
    /// Settings of a server run: the port (0 = a free loopback port), members per channel (0 = no limit)
    /// and the channel names that are restricted or do not exist.
    /// </summary>
    public class ServerOptions
    {
        public int Port { get; set; } = 6112;
        public int FullSize { get; set; }
        public ICollection<string> Restricted { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public ICollection<string> Missing { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    }

    class Account
    {
        public string Name;
        public byte[] PasswordHash;
        public string Email;
        public DateTime Created;
        public DateTime? LastLogon;
        public DateTime? LastLogoff;
        public long SecondsLogged;
        public Clan Clan;
        public readonly Dictionary<string, string> Profile = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    class Channel
    {
        public string Name;
        public readonly List<Session> Members = new List<Session>();
        public readonly List<string> Bans = new List<string>();
    }

    class Clan
    {
        public string Tag;
        public string Name;
        public readonly List<Account> Members = new List<Account>();
        public readonly Dictionary<Account, byte> Ranks = new Dictionary<Account, byte>();
    }

    class Invitation
    {
        public Clan Clan;
        public string Inviter;
    }
}
