namespace Ixviren.Classes
{
    /// <summary>
    /// One user the bot has seen in a channel, with the times and flags the moderation checks
    /// read. Entries stay after the user leaves, so a returning user keeps its ban state.
    /// </summary>
    public class clsChannel
    {
        public string username;
        public int ping;
        public string flags;
        public bool inchannel;
        public bool isops;
        public string client;
        public long jointime;
        public long bantime;
        public bool banned;
        public long lasttalk;
        public long lasttalk1;

        public clsChannel(string username, int ping, string flags, bool inchannel, bool isops, string client, long jointime, long bantime, bool banned)
        {
            this.username = username;
            this.ping = ping;
            this.flags = flags;
            this.inchannel = inchannel;
            this.isops = isops;
            this.client = client;
            this.jointime = jointime;
            this.bantime = bantime;
            this.banned = banned;
        }
    }
}
