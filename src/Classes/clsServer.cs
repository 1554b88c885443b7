/*
 * Resolves the connect server to a realm once, in the constructor, by looking it up in two
 * parallel lists that are then discarded. formatname and unformatname add and remove a realm
 * suffix based on that realm and the product code. WAR3 and W3XP use a gateway suffix from
 * converttowar3, and other products use "@" plus the realm name. needfix decides whether a name
 * already carries a suffix.
 */
using System;
using System.Collections;
using Ixviren.Structs;

namespace Ixviren.Classes
{
    /// <summary>
    /// Maps the connect server to its realm and formats user names as name@realm, or with a
    /// gateway suffix for WAR3 and W3XP.
    /// </summary>
    public class clsServer
    {
        /// <summary>
        /// Null when the server is not in the table; then needfix returns true and neither name
        /// method touches the suffix.
        /// </summary>
        public string realm;
        public string product;
        /// <summary>
        /// server and realms are parallel lists, so entry i of server maps to entry i of
        /// realms. Both exist only during the constructor and are set to null once realm is known.
        /// </summary>
        public ArrayList server = new ArrayList();
        public ArrayList realms = new ArrayList();

        /// <summary>
        /// serv is matched case-insensitively, so "USWest.Battle.net" becomes "uswest.battle.net"
        /// and gives realm "USWest". An IP address must match one of the listed strings exactly.
        /// </summary>
        public clsServer(string serv, string product)
        {
            server.Add("useast.battle.net");
            realms.Add("USEast");
            server.Add("63.240.202.139");
            realms.Add("USEast");
            server.Add("63.240.202.138");
            realms.Add("USEast");
            server.Add("63.240.202.134");
            realms.Add("USEast");
            server.Add("63.240.202.131");
            realms.Add("USEast");
            server.Add("63.240.202.130");
            realms.Add("USEast");
            server.Add("63.240.202.129");
            realms.Add("USEast");
            server.Add("63.240.202.128");
            realms.Add("USEast");
            server.Add("63.240.202.127");
            realms.Add("USEast");
            server.Add("63.240.202.126");
            realms.Add("USEast");
            server.Add("63.240.202.122");
            realms.Add("USEast");
            server.Add("63.240.202.121");
            realms.Add("USEast");
            server.Add("63.240.202.120");
            realms.Add("USEast");
            server.Add("uswest.battle.net");
            realms.Add("USWest");
            server.Add("63.241.83.7");
            realms.Add("USWest");
            server.Add("63.241.83.8");
            realms.Add("USWest");
            server.Add("63.241.83.9");
            realms.Add("USWest");
            server.Add("63.241.83.11");
            realms.Add("USWest");
            server.Add("63.241.83.12");
            realms.Add("USWest");
            server.Add("63.241.83.13");
            realms.Add("USWest");
            server.Add("63.241.83.107");
            realms.Add("USWest");
            server.Add("63.241.83.108");
            realms.Add("USWest");
            server.Add("63.241.83.109");
            realms.Add("USWest");
            server.Add("63.241.83.110");
            realms.Add("USWest");
            server.Add("63.241.83.111");
            realms.Add("USWest");
            server.Add("63.241.83.112");
            realms.Add("USWest");
            server.Add("europe.battle.net");
            realms.Add("Europe");
            server.Add("213.248.106.200");
            realms.Add("Europe");
            server.Add("213.248.106.201");
            realms.Add("Europe");
            server.Add("213.248.106.202");
            realms.Add("Europe");
            server.Add("213.248.106.204");
            realms.Add("Europe");
            server.Add("asia.battle.net");
            realms.Add("Asia");
            server.Add("211.233.0.49");
            realms.Add("Asia");
            server.Add("211.233.0.50");
            realms.Add("Asia");
            server.Add("211.233.0.51");
            realms.Add("Asia");
            server.Add("211.233.0.52");
            realms.Add("Asia");
            server.Add("211.233.0.53");
            realms.Add("Asia");
            server.Add("211.233.0.72");
            realms.Add("Asia");
            server.Add("211.233.0.73");
            realms.Add("Asia");
            server.Add("211.233.0.74");
            realms.Add("Asia");
            server.Add("211.233.0.75");
            realms.Add("Asia");
            server.Add("211.233.0.76");
            realms.Add("Asia");
            server.Add("211.233.0.78");
            realms.Add("Asia");
            server.Add("211.233.0.79");
            realms.Add("Asia");
            server.Add("211.233.0.80");
            realms.Add("Asia");

            // An unlisted server leaves realm null: it has no realm, so names are left as they are.
            realm = servermatch(serv);
            this.product = product;

            //'BACKEND RELEASE CLEANUP
            server.Clear();
            server = null;
            realms.Clear();
            realms = null;
        }


        /// <summary>
        /// Usable only while the constructor runs, since afterwards server and realms are null and
        /// this throws. It lowercases host because every listed entry is lowercase.
        /// </summary>
        public string servermatch(string host)
        {
            host = host.ToLower();
            if (server.Contains(host))
            {
                int index = server.IndexOf(host);
                return realms[index].ToString();
            }

            else
            {
                return null;
            }
        }

        /// <summary>
        /// Maps a realm name, compared case-sensitively, to its gateway suffix including the
        /// leading "@". Any other value, null included, returns null.
        /// </summary>
        public string converttowar3(string serv)
        {
            if (serv == "USEast")
            {
                return "@Azeroth";
            }
            else if (serv == "USWest")
            {
                return "@Lordaeron";
            }
            else if (serv == "Europe")
            {
                return "@Northrend";
            }
            else if (serv == "Asia")
            {
                return "@Kalimdor";
            }
            return null;
        }

        /// <summary>
        /// True when the name already carries either suffix form, compared case-insensitively, or
        /// when there is no realm to add. For example, with realm "USEast", both "bob@useast" and
        /// "bob@azeroth" match.
        /// </summary>
        public bool needfix(string username)
        {
            username = username.ToLower();
            // realm == null is tested first so converttowar3 is never given a null realm, whose
            // null result would make ToLower throw.
            if (realm == null || username.Contains("@" + realm.ToLower()) || username.Contains(converttowar3(realm).ToLower()))
            {
                return true;
            }
            return false;
        }

        public string formatname(string username)
        {
            // Drops everything up to the first "*": "*bob" becomes "bob" and "Char*bob" becomes
            // "bob". With more stars, only the part between the first and second survives.
            if (username.Contains("*"))
            {
                if (username.StartsWith("*"))
                {
                    username = username.Substring(1);
                }
                else
                {
                    username = username.Split('*')[1];
                }
            }
            // Example with realm "USEast": any non-WAR3 product turns "bob" into "bob@USEast", and
            // WAR3 turns it into "bob@Azeroth". "Bob@useast" is returned unchanged because needfix
            // compares in lowercase.
            if (needfix(username))
            {
                return username;
            }
            if (product == "W3XP" || product == "WAR3")
            {
                return (username + converttowar3(realm));
            }
            else
            {
                return (username + "@" + realm);
            }
        }

        /// <summary>
        /// Reverses formatname's suffix. D2DV and D2XP names gain a leading "*" if it is missing,
        /// while for other products a name without a leading "*" loses every "*" in it.
        /// </summary>
        public string unformatname(string username)
        {
            if ((product == "D2DV") | (product == "D2XP"))
            {
                if (!username.StartsWith("*"))
                {
                    username = "*" + username;
                }
            }
            else
            {
                if (!username.StartsWith("*"))
                {
                    username = username.Replace("*", null);
                }
            }
            // An unlisted server has no realm, so there is no suffix to strip.
            if (realm == null)
            {
                return username;
            }
            // Replace is case-sensitive and removes every occurrence, so with realm "USEast" and
            // WAR3, "bob@Azeroth" becomes "bob" but "bob@azeroth" is kept.
            if (product == "W3XP" || product == "WAR3")
            {
                return username.Replace(converttowar3(realm), null);
            }
            else
            {
                return username.Replace("@" + realm, null);
            }
        }
    }
}
