// Stand-in for the BNSharp library: chat users, their flags and products, and the shared chat events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BNSharp
{
    [Flags]
    public enum UserFlags
    {
        None = 0,
        BlizzardRepresentative = 0x01,
        ChannelOperator = 0x02,
        Speaker = 0x04,
        BattleNetAdministrator = 0x08,
        NoUdp = 0x10,
        Squelched = 0x20,
        SpecialGuest = 0x40
    }

    public class Product
    {
        private static readonly Dictionary<string, string> s_names = new Dictionary<string, string>
        {
            { "STAR", "Starcraft" }, { "SEXP", "Starcraft: Brood War" }, { "JSTR", "Starcraft Japanese" },
            { "SSHR", "Starcraft Shareware" }, { "W2BN", "Warcraft II: Battle.net Edition" },
            { "D2DV", "Diablo II" }, { "D2XP", "Diablo II: Lord of Destruction" }, { "DRTL", "Diablo" },
            { "DSHR", "Diablo Shareware" }, { "WAR3", "Warcraft III: Reign of Chaos" },
            { "W3XP", "Warcraft III: The Frozen Throne" }, { "CHAT", "Chat" }
        };

        public Product(string productCode)
        {
            ProductCode = productCode;
            Name = s_names.TryGetValue(productCode, out string name) ? name : "Unknown";
        }

        public string ProductCode { get; }
        public string Name { get; }
    }

    public class UserStats
    {
        /// <summary>The product is the statstring's first four characters, reversed ("RATS" is STAR).</summary>
        public UserStats(string statstring)
        {
            LiteralText = statstring;
            Product = new Product(new string(statstring.Take(4).Reverse().ToArray()));
        }

        public string LiteralText { get; }
        public Product Product { get; }
    }

    public class ChatUser
    {
        public ChatUser(string username, int ping, UserFlags flags, UserStats stats)
        {
            Username = username;
            Ping = ping;
            Flags = flags;
            Stats = stats;
        }

        public string Username { get; }
        public int Ping { get; }
        public UserFlags Flags { get; }
        public UserStats Stats { get; }
    }

    public class UserEventArgs : EventArgs
    {
        public UserEventArgs(ChatUser user) { User = user; }
        public ChatUser User { get; }
    }

    public class ChatMessageEventArgs : EventArgs
    {
        public ChatMessageEventArgs(string username, string text, UserFlags flags, int ping)
        {
            Username = username;
            Text = text;
            Flags = flags;
            Ping = ping;
        }

        public string Username { get; }
        public string Text { get; }
        public UserFlags Flags { get; }
        public int Ping { get; }
    }

    /// <summary>A message from the server itself; Flags are the flags field of the chat event (channel flags for a channel).</summary>
    public class ServerChatEventArgs : EventArgs
    {
        public ServerChatEventArgs(string text, int flags)
        {
            Text = text;
            Flags = flags;
        }

        public string Text { get; }
        public int Flags { get; }
    }

    public class InformationEventArgs : EventArgs
    {
        public InformationEventArgs(string information) { Information = information; }
        public string Information { get; }
    }

    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(string error) { Error = error; }
        public string Error { get; }
    }

    public delegate void UserEventHandler(object sender, UserEventArgs e);
    public delegate void ChatMessageEventHandler(object sender, ChatMessageEventArgs e);
    public delegate void ServerChatEventHandler(object sender, ServerChatEventArgs e);
    public delegate void InformationEventHandler(object sender, InformationEventArgs e);
    public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
}
