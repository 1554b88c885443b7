/*
 * Holds one clan member's name, location, status and rank as public fields set once by the
 * constructor, with no behavior of its own.
 */
using BNSharp.BattleNet.Clans;

namespace Ixviren.Classes
{
    public class clsClan
    {
        public string username;
        public string location;
        public ClanMemberStatus status;
        public ClanRank rank;

        public clsClan(string username, string location, ClanMemberStatus status, ClanRank rank)
        {
            this.username = username;
            this.location = location;
            this.status = status;
            this.rank = rank;
        }
    }
}
