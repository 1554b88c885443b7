/*
 * Holds one bot profile's configuration as plain auto-properties, with no validation or defaults
 * beyond the type defaults of null, 0 and false. It implements IBattleNetSettings so the
 * connection library can read it. In this document the proxy connector reads Server, Port, Proxy
 * and ProxyPort, and the send queue and profile lookup read Username.
 */
using System;
using BNSharp;
using BNSharp.BattleNet;

namespace Ixviren.Classes
{
    public class Settings : IBattleNetSettings
    {
        public BNSharp.BattleNet.PingType PingMethod { get; set; }

        // KEY SETTINGS RELATED
        public string Client { get; set; }

        public int VersionByte { get; set; }

        public string CdKey1 { get; set; }

        public string CdKey2 { get; set; }

        public string GameExe { get; set; }

        public string GameFile2 { get; set; }

        public string GameFile3 { get; set; }

        // ACCOUNT INFO
        public string Username { get; set; }

        public string ImageFile { get; set; }

        public string Password { get; set; }

        // CONNECTION SETTINGS
        public string Server { get; set; }

        /// <summary>
        /// The proxy connector narrows this to a 16-bit short when it builds its request, so only
        /// values up to 65535 keep their two bytes.
        /// </summary>
        public int Port { get; set; }

        public string CdKeyOwner { get; set; }

        public string HomeChannel { get; set; }

        public string Proxy { get; set; }

        public int ProxyPort { get; set; }

        public bool UseProxy { get; set; }

        public string databasefile { get; set; }

        public string email { get; set; }

        //Index Manager
        public int index { get; set; }

        //Misc
        public string master { get; set; }

        public bool pingban { get; set; }

        public bool phraseban { get; set; }

        public bool lockdown { get; set; }

        public string trigger { get; set; }

        public bool visible { get; set; }

        public string pingbans { get; set; }

        public bool window { get; set; }
    }
}
