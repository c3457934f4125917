// Stands in for Unity's social platform API (UnityEngine.Social, UnityEngine.SocialPlatforms): no Game Center
// or Google Play Games account is here, so the local user never signs in and Authenticate reports failure.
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

    /// <summary>The platform in use when no social service is present: one local user who is never signed in.</summary>
    public class Local : ISocialPlatform
    {
        private readonly LocalUser user = new LocalUser();

        public ILocalUser localUser { get { return user; } }
    }

    public class LocalUser : ILocalUser
    {
        public string userName { get { return string.Empty; } }
        public string id { get { return string.Empty; } }
        public bool authenticated { get { return false; } }

        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("Social: no social platform to sign in to");
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
}
