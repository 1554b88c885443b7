// Stand-in for the BNSharp library: the settings the client reads and its logon events.
using System;

namespace BNSharp.BattleNet
{
    /// <summary>How the client answers the server's SID_PING.</summary>
    public enum PingType
    {
        Normal,
        ZeroMs,
        MinusOneMs
    }

    public interface IBattleNetSettings
    {
        string Client { get; set; }
        int VersionByte { get; set; }
        string CdKey1 { get; set; }
        string CdKey2 { get; set; }
        string GameExe { get; set; }
        string GameFile2 { get; set; }
        string GameFile3 { get; set; }
        string Username { get; set; }
        string ImageFile { get; set; }
        string Password { get; set; }
        string Server { get; set; }
        int Port { get; set; }
        string CdKeyOwner { get; set; }
        string HomeChannel { get; set; }
        PingType PingMethod { get; set; }
    }

    public class EnteredChatEventArgs : EventArgs
    {
        public EnteredChatEventArgs(string uniqueUsername, string statstring, string accountName)
        {
            UniqueUsername = uniqueUsername;
            Statstring = statstring;
            AccountName = accountName;
        }

        public string UniqueUsername { get; }
        public string Statstring { get; }
        public string AccountName { get; }
    }

    public enum LoginFailureReason
    {
        AccountDoesNotExist,
        InvalidPassword,
        Other
    }

    public class LoginFailedEventArgs : EventArgs
    {
        public LoginFailedEventArgs(LoginFailureReason reason, int statusCode, string description)
        {
            Reason = reason;
            StatusCode = statusCode;
            Description = description;
        }

        public LoginFailureReason Reason { get; }
        public int StatusCode { get; }
        public string Description { get; }
    }

    public class ClientCheckFailedEventArgs : EventArgs
    {
        public ClientCheckFailedEventArgs(string reason) { Reason = reason; }
        public string Reason { get; }
    }

    public delegate void EnteredChatEventHandler(object sender, EnteredChatEventArgs e);
    public delegate void LoginFailedEventHandler(object sender, LoginFailedEventArgs e);
    public delegate void ClientCheckFailedEventHandler(object sender, ClientCheckFailedEventArgs e);
}
