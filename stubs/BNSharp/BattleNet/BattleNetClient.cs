// Stand-in for the BNSharp library: a Battle.net chat client that logs on over TCP and raises the
// server's messages as events on its own background reader thread.
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BNSharp.BattleNet.Clans;
using BNSharp.MBNCSUtil;
using BNSharp.Net;
using BNSharp.Plugins;

namespace BNSharp.BattleNet
{
    public class BattleNetClient
    {
        private const string EmailRequest =
            "Battle.net has requested that you register an e-mail address with this account.  You will not be notified again.";

        private readonly Dictionary<int, UserProfileRequest> m_requests = new Dictionary<int, UserProfileRequest>();
        private int m_nextRequest;
        private Session m_session;

        public BattleNetClient(IBattleNetSettings settings)
        {
            Settings = settings;
        }

        public IBattleNetSettings Settings { get; }

        /// <summary>When set before Connect, the connection is made and carried through this proxy.</summary>
        public IProxyConnector ProxyConnector { get; set; }

        /// <summary>True from the TCP connect until the connection closes.</summary>
        public bool IsConnected => m_session != null && m_session.IsConnected;

        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event EventHandler ClientCheckPassed;
        public event ClientCheckFailedEventHandler ClientCheckFailed;
        public event EventHandler LoginSucceeded;
        public event LoginFailedEventHandler LoginFailed;
        public event EnteredChatEventHandler EnteredChat;
        public event ServerChatEventHandler JoinedChannel;
        public event UserEventHandler UserShown;
        public event UserEventHandler UserJoined;
        public event UserEventHandler UserLeft;
        public event UserEventHandler UserFlagsChanged;
        public event ChatMessageEventHandler UserSpoke;
        public event ChatMessageEventHandler UserEmoted;
        public event ChatMessageEventHandler WhisperReceived;
        public event ChatMessageEventHandler WhisperSent;
        public event ServerChatEventHandler ServerBroadcast;
        public event ServerChatEventHandler InformationReceived;
        public event ServerChatEventHandler ServerErrorReceived;
        public event ServerChatEventHandler ChannelWasFull;
        public event ServerChatEventHandler ChannelWasRestricted;
        public event ServerChatEventHandler ChannelDidNotExist;
        public event InformationEventHandler Information;
        public event ErrorEventHandler Error;
        public event UserProfileEventHandler UserProfileReceived;
        public event ClanMemberListEventHandler ClanMemberListReceived;
        public event ClanMemberStatusEventHandler ClanMemberStatusChanged;
        public event ClanMemberStatusEventHandler ClanMemberQuit;
        public event ClanInvitationEventHandler ClanInvitationReceived;
#pragma warning disable CS0067 // the stand-in protocol has no clan formation invitation
        public event ClanFormationInvitationEventHandler ClanFormationInvitationReceived;
#pragma warning restore CS0067

        /// <summary>
        /// Closes any current connection, then connects and logs on in the background; returns at once.
        /// </summary>
        public void Connect()
        {
            Close();
            Session session = new Session(ProxyConnector);
            m_session = session;
            new Thread(() => Run(session)) { IsBackground = true, Name = "BattleNetClient" }.Start();
        }

        public void Close()
        {
            if (m_session != null)
                End(m_session, null);
        }

        /// <summary>Sends chat text or a slash command (SID_CHATCOMMAND).</summary>
        public void SendMessage(string text)
        {
            BncsPacket p = new BncsPacket(0x0E);
            p.InsertCString(text);
            Send(p);
        }

        public void Send(BncsPacket packet) => m_session.Send(packet);

        /// <summary>Asks for the request's keys of an account (SID_READUSERDATA); UserProfileReceived answers.</summary>
        public void RequestUserProfile(string account, UserProfileRequest request)
        {
            int id;
            lock (m_requests)
            {
                id = ++m_nextRequest;
                m_requests[id] = request;
            }
            BncsPacket p = new BncsPacket(0x26);
            p.InsertInt32(1);
            p.InsertInt32(request.Keys.Count);
            p.InsertInt32(id);
            p.InsertCString(account);
            foreach (UserProfileKey key in request.Keys)
                p.InsertCString(key.Key);
            Send(p);
        }

        public void RespondToClanInvitation(ClanInvitationEventArgs invitation, bool accept)
        {
            BncsPacket p = new BncsPacket(0x79);
            p.InsertInt32(invitation.Cookie);
            p.InsertDwordString(invitation.ClanTag);
            p.InsertCString(invitation.Inviter);
            p.InsertByte(accept ? (byte)0x06 : (byte)0x04);
            Send(p);
        }

        /// <summary>Ends a connection once: raises Error when given, closes the socket, raises Disconnected.</summary>
        private void End(Session session, string error)
        {
            if (!session.Finish())
                return;
            if (error != null)
                Raise(Error, new ErrorEventArgs(error));
            session.Connection.Close();
            Raise(Disconnected, EventArgs.Empty);
        }

        /// <summary>
        /// Fires every handler of an event, each regardless of exceptions raised by the ones before it;
        /// a handler's exception is written to the console and the connection goes on.
        /// </summary>
        private void Raise(Delegate handlers, EventArgs e)
        {
            if (handlers == null)
                return;
            foreach (Delegate handler in handlers.GetInvocationList())
            {
                try
                {
                    handler.DynamicInvoke(this, e);
                }
                catch (TargetInvocationException ex)
                {
                    Console.WriteLine("BattleNetClient: an event handler threw: " + ex.InnerException);
                }
            }
        }

        private void Run(Session s)
        {
            try
            {
                IPEndPoint endPoint;
                if (s.Proxy != null)
                {
                    s.Proxy.Initialize(s.Connection);
                    endPoint = s.Proxy.ResolveEndPoint(Settings.Server, Settings.Port);
                }
                else
                {
                    endPoint = s.Connection.ResolveEndPoint(Settings.Server, Settings.Port);
                }
                s.Connection.Connect(endPoint);
                s.Opened();
                if (s.Proxy != null && !s.Proxy.Negotiate())
                {
                    End(s, "The proxy refused the connection.");
                    return;
                }
                Raise(Connected, EventArgs.Empty);

                s.Send(new byte[] { 0x01 });
                BncsPacket p = new BncsPacket(0x50);
                p.InsertInt32(0);
                p.InsertCString("IX86");
                p.InsertCString(Settings.Client);
                p.InsertInt32(Settings.VersionByte);
                s.Send(p);
                if (Settings.PingMethod == PingType.MinusOneMs)
                {
                    p = new BncsPacket(0x25);
                    p.InsertInt32(0);
                    s.Send(p);
                }

                byte[] packet;
                while ((packet = s.Receive()) != null && !s.Finished)
                    Handle(s, packet[1], new DataReader(packet, 4));
                End(s, null);
            }
            catch (Exception ex)
            {
                End(s, ex.Message);
            }
        }

        private void Handle(Session s, byte id, DataReader r)
        {
            BncsPacket p;
            switch (id)
            {
                case 0x25: // SID_PING
                    int cookie = r.ReadInt32();
                    if (Settings.PingMethod == PingType.Normal)
                    {
                        p = new BncsPacket(0x25);
                        p.InsertInt32(cookie);
                        s.Send(p);
                    }
                    break;
                case 0x50: // SID_AUTH_INFO
                    r.ReadInt32();
                    s.ServerToken = r.ReadUInt32();
                    s.ClientToken = (uint)new Random().Next();
                    p = new BncsPacket(0x51);
                    p.InsertUInt32(s.ClientToken);
                    // In this stub, SID_AUTH_CHECK carries zeros plus only the GameExe name and
                    // CdKeyOwner, and GameFile2, GameFile3, CdKey1 and CdKey2 are never read. BN#
                    // instead fills these fields with the version-check result computed from the
                    // game files and with hashes of the CD keys.
                    p.InsertInt32(0);
                    p.InsertInt32(0);
                    p.InsertInt32(0);
                    p.InsertInt32(0);
                    p.InsertCString(Settings.GameExe);
                    p.InsertCString(Settings.CdKeyOwner);
                    s.Send(p);
                    break;
                case 0x51: // SID_AUTH_CHECK
                    int result = r.ReadInt32();
                    string info = r.ReadCString();
                    if (result != 0)
                    {
                        Raise(ClientCheckFailed, new ClientCheckFailedEventArgs(info));
                        break;
                    }
                    Raise(ClientCheckPassed, EventArgs.Empty);
                    p = new BncsPacket(0x3A);
                    p.InsertUInt32(s.ClientToken);
                    p.InsertUInt32(s.ServerToken);
                    // In this stub these 20 bytes are a plain SHA1 of the lower-cased password.
                    // BN# sends a double hash there, built from the client token, the server token
                    // and the password hash.
                    p.InsertByteArray(PasswordHash(Settings.Password));
                    p.InsertCString(Settings.Username);
                    s.Send(p);
                    break;
                case 0x3A: // SID_LOGONRESPONSE2
                    int status = r.ReadInt32();
                    string description = r.ReadCString();
                    if (status != 0)
                    {
                        LoginFailureReason reason = status == 1 ? LoginFailureReason.AccountDoesNotExist
                            : status == 2 ? LoginFailureReason.InvalidPassword : LoginFailureReason.Other;
                        Raise(LoginFailed, new LoginFailedEventArgs(reason, status, description));
                        break;
                    }
                    Raise(LoginSucceeded, EventArgs.Empty);
                    p = new BncsPacket(0x0A);
                    p.InsertCString(Settings.Username);
                    p.InsertCString("");
                    s.Send(p);
                    break;
                case 0x0A: // SID_ENTERCHAT
                    Raise(EnteredChat, new EnteredChatEventArgs(r.ReadCString(), r.ReadCString(), r.ReadCString()));
                    p = new BncsPacket(0x0C);
                    p.InsertInt32(0x01);
                    p.InsertCString(Settings.HomeChannel);
                    s.Send(p);
                    break;
                case 0x0F: // SID_CHATEVENT
                    int eventId = r.ReadInt32();
                    UserFlags flags = (UserFlags)r.ReadInt32();
                    int ping = r.ReadInt32();
                    r.ReadByteArray(12); // ip, account number, registration authority
                    ChatEvent(eventId, flags, ping, r.ReadCString(), r.ReadCString());
                    break;
                case 0x59: // SID_SETEMAIL
                    Raise(Information, new InformationEventArgs(EmailRequest));
                    break;
                case 0x26: // SID_READUSERDATA
                    r.ReadInt32();
                    r.ReadInt32();
                    UserProfileRequest request;
                    lock (m_requests)
                    {
                        int requestId = r.ReadInt32();
                        request = m_requests[requestId];
                        m_requests.Remove(requestId);
                    }
                    UserProfile profile = new UserProfile(request.Username);
                    foreach (UserProfileKey key in request.Keys)
                        profile.Set(key, r.ReadCString());
                    Raise(UserProfileReceived, new UserProfileEventArgs(profile));
                    break;
                case 0x79: // SID_CLANINVITATIONRESPONSE
                    Raise(ClanInvitationReceived, new ClanInvitationEventArgs(r.ReadInt32(), r.ReadDwordString(), r.ReadCString(), r.ReadCString()));
                    break;
                case 0x7D: // SID_CLANMEMBERLIST
                    r.ReadInt32();
                    List<ClanMember> members = new List<ClanMember>();
                    for (int count = r.ReadByte(); count > 0; count--)
                        members.Add(ReadClanMember(r));
                    Raise(ClanMemberListReceived, new ClanMemberListEventArgs(members));
                    break;
                case 0x7E: // SID_CLANMEMBERREMOVED
                    Raise(ClanMemberQuit, new ClanMemberStatusEventArgs(new ClanMember(r.ReadCString())));
                    break;
                case 0x7F: // SID_CLANMEMBERSTATUSCHANGE
                    Raise(ClanMemberStatusChanged, new ClanMemberStatusEventArgs(ReadClanMember(r)));
                    break;
            }
        }

        private void ChatEvent(int id, UserFlags flags, int ping, string username, string text)
        {
            UserEventArgs User() => new UserEventArgs(new ChatUser(username, ping, flags, new UserStats(text)));
            ChatMessageEventArgs Message() => new ChatMessageEventArgs(username, text, flags, ping);
            ServerChatEventArgs Server() => new ServerChatEventArgs(text, (int)flags);
            switch (id)
            {
                case 0x01: Raise(UserShown, User()); break;
                case 0x02: Raise(UserJoined, User()); break;
                case 0x03: Raise(UserLeft, User()); break;
                case 0x04: Raise(WhisperReceived, Message()); break;
                case 0x05: Raise(UserSpoke, Message()); break;
                case 0x06: Raise(ServerBroadcast, Server()); break;
                case 0x07: Raise(JoinedChannel, Server()); break;
                case 0x09: Raise(UserFlagsChanged, User()); break;
                case 0x0A: Raise(WhisperSent, Message()); break;
                case 0x0D: Raise(ChannelWasFull, Server()); break;
                case 0x0E: Raise(ChannelDidNotExist, Server()); break;
                case 0x0F: Raise(ChannelWasRestricted, Server()); break;
                case 0x12: Raise(InformationReceived, Server()); break;
                case 0x13: Raise(ServerErrorReceived, Server()); break;
                case 0x17: Raise(UserEmoted, Message()); break;
            }
        }

        private static ClanMember ReadClanMember(DataReader r) =>
            new ClanMember(r.ReadCString(), (ClanRank)r.ReadByte(), (ClanMemberStatus)r.ReadByte(), r.ReadCString());

        /// <summary>SHA1 of the lower-case password, which the stand-in server stores and compares.</summary>
        private static byte[] PasswordHash(string password)
        {
            using (SHA1 sha = SHA1.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(password.ToLowerInvariant()));
            }
        }

        /// <summary>One connection: its socket, the proxy it goes through, its logon tokens and whether it has ended.</summary>
        private class Session
        {
            private readonly object m_stateLock = new object();
            private readonly object m_sendLock = new object();
            private bool m_finished;
            private volatile bool m_connected;

            public Session(IProxyConnector proxy)
            {
                Proxy = proxy;
            }

            public SocketConnection Connection { get; } = new SocketConnection();
            public IProxyConnector Proxy { get; }
            public uint ClientToken { get; set; }
            public uint ServerToken { get; set; }
            public bool IsConnected => m_connected;

            public bool Finished
            {
                get { lock (m_stateLock) return m_finished; }
            }

            public void Opened()
            {
                lock (m_stateLock)
                    m_connected = !m_finished;
            }

            /// <summary>Marks the connection ended; true only for the first call.</summary>
            public bool Finish()
            {
                lock (m_stateLock)
                {
                    if (m_finished)
                        return false;
                    m_finished = true;
                    m_connected = false;
                    return true;
                }
            }

            public void Send(BncsPacket packet) => Send(packet.GetData());

            public void Send(byte[] data)
            {
                lock (m_sendLock)
                {
                    if (Proxy != null)
                        Proxy.Send(data, 0, data.Length);
                    else
                        Connection.Send(data, 0, data.Length);
                }
            }

            public byte[] Receive() => Proxy != null ? Proxy.Receive() : Connection.Receive();
        }
    }
}
