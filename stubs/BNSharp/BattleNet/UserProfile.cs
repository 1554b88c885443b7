// Stand-in for the BNSharp library: profile requests (SID_READUSERDATA) and their answers.
using System;
using System.Collections.Generic;

namespace BNSharp.BattleNet
{
    public class UserProfileKey
    {
        public static readonly UserProfileKey Sex = new UserProfileKey("profile\\sex");
        public static readonly UserProfileKey Location = new UserProfileKey("profile\\location");
        public static readonly UserProfileKey Description = new UserProfileKey("profile\\description");
        public static readonly UserProfileKey AccountCreated = new UserProfileKey("System\\Account Created");
        public static readonly UserProfileKey LastLogon = new UserProfileKey("System\\Last Logon");
        public static readonly UserProfileKey LastLogoff = new UserProfileKey("System\\Last Logoff");
        public static readonly UserProfileKey TotalTimeLogged = new UserProfileKey("System\\Time Logged");

        private UserProfileKey(string key) { Key = key; }

        /// <summary>The key string sent to the server.</summary>
        public string Key { get; }
    }

    public class UserProfileRequest
    {
        internal readonly List<UserProfileKey> Keys = new List<UserProfileKey>();

        public UserProfileRequest(string username) { Username = username; }

        internal string Username { get; }

        public void Add(UserProfileKey key) => Keys.Add(key);
    }

    public class UserProfile
    {
        private readonly Dictionary<UserProfileKey, string> m_values = new Dictionary<UserProfileKey, string>();

        internal UserProfile(string userName) { UserName = userName; }

        public string UserName { get; }

        /// <summary>True only when the server sent a non-empty value for the key.</summary>
        public bool Contains(UserProfileKey key) => m_values.ContainsKey(key);

        public string this[UserProfileKey key] => m_values[key];

        internal void Set(UserProfileKey key, string value)
        {
            if (value.Length > 0)
                m_values[key] = value;
        }
    }

    public class UserProfileEventArgs : EventArgs
    {
        public UserProfileEventArgs(UserProfile profile) { Profile = profile; }
        public UserProfile Profile { get; }
    }

    public delegate void UserProfileEventHandler(object sender, UserProfileEventArgs e);
}
