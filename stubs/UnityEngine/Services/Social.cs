// Stands in for Unity's social platform API (UnityEngine.Social, UnityEngine.SocialPlatforms): no Game Center
// or Google Play Games account is here; the machine's local user signs in (Authenticate succeeds), with a stable
// id and a user name taken from the machine (user and host names).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get
            {
                if (active == null)
                {
                    active = new Local();
                }
                return active;
            }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    /// <summary>The platform in use when no social service is present: the machine's one local user.</summary>
    public class Local : ISocialPlatform
    {
        private readonly LocalUser user = new LocalUser();

        public ILocalUser localUser { get { return user; } }
    }

    public class LocalUser : ILocalUser
    {
        public string userName { get { return Environment.UserName; } }
        public string id { get { return Environment.UserName + "@" + Environment.MachineName; } }
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("Social: signed in as " + userName + " (id " + id + ")");
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
}
