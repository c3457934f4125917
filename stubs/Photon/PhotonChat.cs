// Stands in for Photon Chat (ExitGames.Client.Photon.Chat): ChatClient, IChatClientListener,
// ChatChannel, ChatUserStatus, ChatState and its AuthenticationValues.
// What it does here: no chat server is part of this build. Connect finds none: the client stays
// Disconnected (CanChat false), tells its listener through DebugReturn, OnChatStateChange and
// OnDisconnected, and returns false. Service has nothing to do; subscribing, publishing, private
// messages, friends and status updates are refused (false) while not connected.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon.Chat
{
    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    public enum ChatState
    {
        Uninitialized,
        Disconnected
    }

    /// <summary>The status values a user can have.</summary>
    public static class ChatUserStatus
    {
        public const int Offline = 0;
        public const int Online = 2;
    }

    /// <summary>A public channel the client is subscribed to.</summary>
    public class ChatChannel
    {
        public readonly string Name;

        public ChatChannel(string name)
        {
            Name = name;
        }
    }

    /// <summary>What the chat client authenticates with.</summary>
    public class AuthenticationValues
    {
        public string UserId { get; set; }

        public AuthenticationValues()
        {
        }

        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }
    }

    public class ChatClient
    {
        private readonly IChatClientListener listener;

        public ChatClient(IChatClientListener listener)
        {
            this.listener = listener;
            State = ChatState.Uninitialized;
            PublicChannels = new Dictionary<string, ChatChannel>();
            ChatRegion = "EU";
        }

        public ChatState State { get; private set; }

        public string ChatRegion { get; set; }

        public bool UseBackgroundWorkerForSending { get; set; }

        public Dictionary<string, ChatChannel> PublicChannels { get; private set; }

        /// <summary>True only when connected to a chat server, which never happens here.</summary>
        public bool CanChat
        {
            get { return false; }
        }

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            listener.DebugReturn(DebugLevel.ERROR, string.Format("Chat: no chat server can be reached (region {0}); staying disconnected.", ChatRegion));
            State = ChatState.Disconnected;
            listener.OnChatStateChange(State);
            listener.OnDisconnected();
            return false;
        }

        /// <summary>No connection: no messages to send or receive.</summary>
        public void Service()
        {
        }

        public void Disconnect()
        {
            PublicChannels.Clear();
            if (State != ChatState.Uninitialized && State != ChatState.Disconnected)
            {
                State = ChatState.Disconnected;
                listener.OnChatStateChange(State);
                listener.OnDisconnected();
            }
        }

        public bool Subscribe(string[] channels)
        {
            return RefuseWhileDisconnected("Subscribe");
        }

        public bool Unsubscribe(string[] channels)
        {
            return RefuseWhileDisconnected("Unsubscribe");
        }

        public bool PublishMessage(string channelName, object message)
        {
            return RefuseWhileDisconnected("PublishMessage");
        }

        public bool SendPrivateMessage(string target, object message)
        {
            return RefuseWhileDisconnected("SendPrivateMessage");
        }

        public bool SetOnlineStatus(int status, object message)
        {
            return RefuseWhileDisconnected("SetOnlineStatus");
        }

        public bool AddFriends(string[] friends)
        {
            return RefuseWhileDisconnected("AddFriends");
        }

        private bool RefuseWhileDisconnected(string operation)
        {
            listener.DebugReturn(DebugLevel.ERROR, operation + " called while not connected to a chat server. Aborting.");
            return false;
        }
    }
}
