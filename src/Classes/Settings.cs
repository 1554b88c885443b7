/*
 * Holds a chat bot's login, game, connection and moderation options as plain auto-properties with
 * no validation or logic between them. Implementing IBattleNetSettings lets one instance be passed
 * to code that expects that interface, and the properties can be set in any order.
 */
using BNSharp;
using BNSharp.BattleNet;

namespace Ixviren.Classes
{
  public class Settings : IBattleNetSettings
  {
    /// <summary>
    /// Until assigned, each bool reads false, each string null and each int zero, so a new instance
    /// starts with every switch off and no server or port set.
    /// </summary>
    public bool lockdown { get; set; }
    public bool pingban { get; set; }
    public string pingbans { get; set; }
    public string trigger { get; set; }
    public string master { get; set; }
    public string databasefile { get; set; }
    public string email { get; set; }
    public PingType PingMethod { get; set; }
    public string Client { get; set; }
    public int VersionByte { get; set; }
    public string CdKey1 { get; set; }
    public string CdKey2 { get; set; }
    public string GameExe { get; set; }
    public string GameFile2 { get; set; }
    public string GameFile3 { get; set; }
    public string Username { get; set; }
    public string ImageFile { get; set; }
    public string Password { get; set; }
    public string Server { get; set; }
    public int Port { get; set; }
    public string CdKeyOwner { get; set; }
    public string HomeChannel { get; set; }
    public string Proxy { get; set; }
    public int ProxyPort { get; set; }
    public bool UseProxy { get; set; }
    public int index { get; set; }
    public bool phraseban { get; set; }
    public bool visible { get; set; }
    public bool logging { get; set; }
    public bool automod { get; set; }
    public bool plugban { get; set; }
    public bool IPBan { get; set; }
    public bool window { get; set; }
  }
}
