using System;
using System.Collections;
using Ixviren.Structs;

namespace Ixviren.Classes
{
    /// <summary>
    /// Maps the connect server to a realm name (sm) and formats user names as name@realm, or with a
    /// gateway suffix for WAR3 and W3XP.
    /// </summary>
    public class clsServer
    {
        public string sm;
        public string product;
        /// <summary>
        /// server and theconvert are parallel lists, so entry i of server maps to entry i of
        /// theconvert. Both exist only during the constructor and are set to null once sm is known.
        /// </summary>
        public ArrayList server = new ArrayList();
        public ArrayList theconvert = new ArrayList();

        public clsServer(string serv, string product)
        {
            // Hosts are stored in lower case because servermatch lower-cases its input before the
            // lookup.
            server.Add("useast.battle.net".ToLower());
            theconvert.Add("USEast");
            server.Add("63.240.202.139".ToLower());
            theconvert.Add("USEast");
            server.Add("63.240.202.138");
            theconvert.Add("USEast");
            server.Add("63.240.202.134".ToLower());
            theconvert.Add("USEast");
            server.Add("63.240.202.131".ToLower());
            theconvert.Add("USEast");
            server.Add("63.240.202.130".ToLower());
            theconvert.Add("USEast");
            server.Add("63.240.202.129".ToLower());
            theconvert.Add("USEast");
            server.Add("63.240.202.128".ToLower());
            theconvert.Add("USEast");
            server.Add("63.240.202.127".ToLower());
            theconvert.Add("USEast");
            server.Add("63.240.202.126".ToLower());
            theconvert.Add("USEast");
            server.Add("63.240.202.122".ToLower());
            theconvert.Add("USEast");
            server.Add("63.240.202.121".ToLower());
            theconvert.Add("USEast");
            server.Add("63.240.202.120".ToLower());
            theconvert.Add("USEast");
            server.Add("uswest.battle.net".ToLower());
            theconvert.Add("USWest");
            server.Add("63.241.83.7".ToLower());
            theconvert.Add("USWest");
            server.Add("63.241.83.8".ToLower());
            theconvert.Add("USWest");
            server.Add("63.241.83.9".ToLower());
            theconvert.Add("USWest");
            server.Add("63.241.83.11".ToLower());
            theconvert.Add("USWest");
            server.Add("63.241.83.12".ToLower());
            theconvert.Add("USWest");
            server.Add("63.241.83.13".ToLower());
            theconvert.Add("USWest");
            server.Add("63.241.83.107".ToLower());
            theconvert.Add("USWest");
            server.Add("63.241.83.108".ToLower());
            theconvert.Add("USWest");
            server.Add("63.241.83.109".ToLower());
            theconvert.Add("USWest");
            server.Add("63.241.83.110".ToLower());
            theconvert.Add("USWest");
            server.Add("63.241.83.111".ToLower());
            theconvert.Add("USWest");
            server.Add("63.241.83.112".ToLower());
            theconvert.Add("USWest");
            server.Add("europe.battle.net".ToLower());
            theconvert.Add("Europe");
            server.Add("213.248.106.200".ToLower());
            theconvert.Add("Europe");
            server.Add("213.248.106.201".ToLower());
            theconvert.Add("Europe");
            server.Add("213.248.106.202".ToLower());
            theconvert.Add("Europe");
            server.Add("213.248.106.204".ToLower());
            theconvert.Add("Europe");
            server.Add("asia.battle.net".ToLower());
            theconvert.Add("Asia");
            server.Add("211.233.0.49".ToLower());
            theconvert.Add("Asia");
            server.Add("211.233.0.50".ToLower());
            theconvert.Add("Asia");
            server.Add("211.233.0.51".ToLower());
            theconvert.Add("Asia");
            server.Add("211.233.0.52".ToLower());
            theconvert.Add("Asia");
            server.Add("211.233.0.53".ToLower());
            theconvert.Add("Asia");
            server.Add("211.233.0.72".ToLower());
            theconvert.Add("Asia");
            server.Add("211.233.0.73".ToLower());
            theconvert.Add("Asia");
            server.Add("211.233.0.74".ToLower());
            theconvert.Add("Asia");
            server.Add("211.233.0.75".ToLower());
            theconvert.Add("Asia");
            server.Add("211.233.0.76".ToLower());
            theconvert.Add("Asia");
            server.Add("211.233.0.78".ToLower());
            theconvert.Add("Asia");
            server.Add("211.233.0.79".ToLower());
            theconvert.Add("Asia");
            server.Add("211.233.0.80".ToLower());
            theconvert.Add("Asia");

            // An unlisted server leaves sm null: it has no realm, so names are left as they are.
            sm = servermatch(serv);
            this.product = product;

            //'BACKEND RELEASE CLEANUP
            server.Clear();
            server = null;
            theconvert.Clear();
            theconvert = null;
        }


        /// <summary>
        /// Case-insensitive lookup that returns the realm name, or null if the server is not
        /// listed. For example, "USWest.Battle.net" gives "USWest". It needs the tables, which
        /// exist only inside the constructor.
        /// </summary>
        public string servermatch(string server1)
        {
            server1 = server1.ToLower();
            if (server.Contains(server1))
            {
                int index = server.IndexOf(server1);
                return theconvert[index].ToString();
            }

            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the gateway suffix with its '@' already included. Any other realm, or null,
        /// gives null.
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
        /// when there is no realm to add. For example, with sm "USEast", both "bob@useast" and
        /// "bob@azeroth" match.
        /// </summary>
        public bool needfix(string username)
        {
            username = username.ToLower();
            if (sm == null || username.Contains("@" + sm.ToLower()) || username.Contains(converttowar3(sm).ToLower()))
            {
                return true;
            }
            return false;
        }

        public string formatname(string username)
        {
            // A leading '*' is dropped. Otherwise the text between the first and second '*' is
            // kept, so "a*b" gives "b" and "a*b*c" also gives "b".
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
            // A name that already has a suffix is returned unchanged, so formatname can be applied
            // twice safely.
            if (needfix(username))
            {
                return username;
            }
            // On USEast, "bob" becomes "bob@Azeroth" for WAR3 or W3XP and "bob@USEast" for other
            // products.
            if (product == "W3XP" || product == "WAR3")
            {
                return (username + converttowar3(sm));
            }
            else
            {
                return (username + "@" + sm);
            }
        }

        /// <summary>
        /// Reverses formatname. D2DV and D2XP names get a leading '*'. For other products, every
        /// '*' is removed unless the name starts with one.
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
            if (sm == null)
            {
                return username;
            }
            // Replace is case-sensitive, so only a suffix in exactly the casing formatname
            // produced is stripped.
            if (product == "W3XP" || product == "WAR3")
            {
                return username.Replace(converttowar3(sm), null);
            }
            else
            {
                return username.Replace("@" + sm, null);
            }
        }
    }
}
