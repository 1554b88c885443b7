// Stand-in for the BNSharp library: clan members, ranks and the clan events.
using System;
using System.Collections.Generic;

namespace BNSharp.BattleNet.Clans
{
    public enum ClanRank
    {
        Initiate,
        Peon,
        Grunt,
        Shaman,
        Chieftain
    }

    public enum ClanMemberStatus
    {
        Offline,
        Online,
        InChannel,
        InPublicGame,
        InPrivateGame
    }

    public class ClanMember
    {
        public ClanMember(string username) : this(username, ClanRank.Initiate, ClanMemberStatus.Offline, "") { }

        public ClanMember(string username, ClanRank rank, ClanMemberStatus currentStatus, string location)
        {
            Username = username;
            Rank = rank;
            CurrentStatus = currentStatus;
            Location = location;
        }

        public string Username { get; }
        public ClanRank Rank { get; }
        public ClanMemberStatus CurrentStatus { get; }
        public string Location { get; }
    }

    public class ClanMemberListEventArgs : EventArgs
    {
        public ClanMemberListEventArgs(IList<ClanMember> members) { Members = members; }
        public IList<ClanMember> Members { get; }
    }

    public class ClanMemberStatusEventArgs : EventArgs
    {
        public ClanMemberStatusEventArgs(ClanMember member) { Member = member; }
        public ClanMember Member { get; }
    }

    public class ClanInvitationEventArgs : EventArgs
    {
        public ClanInvitationEventArgs(int cookie, string clanTag, string clanName, string inviter)
        {
            Cookie = cookie;
            ClanTag = clanTag;
            ClanName = clanName;
            Inviter = inviter;
        }

        /// <summary>The server's cookie, sent back with the answer.</summary>
        public int Cookie { get; }
        public string ClanTag { get; }
        public string ClanName { get; }
        public string Inviter { get; }
    }

    /// <summary>An invitation to found a new clan; the stand-in protocol never sends one.</summary>
    public class ClanFormationInvitationEventArgs : EventArgs
    {
    }

    public delegate void ClanMemberListEventHandler(object sender, ClanMemberListEventArgs e);
    public delegate void ClanMemberStatusEventHandler(object sender, ClanMemberStatusEventArgs e);
    public delegate void ClanInvitationEventHandler(object sender, ClanInvitationEventArgs e);
    public delegate void ClanFormationInvitationEventHandler(object sender, ClanFormationInvitationEventArgs e);
}
