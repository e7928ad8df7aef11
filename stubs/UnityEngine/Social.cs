// Stand-in for Unity's Social API (UnityEngine.SocialPlatforms): the active platform and its local user; by default Unity's local dummy user "1000".
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform s_Active;

        /// <summary>The platform in use: a sign-in plugin sets itself here; Unity's local one until then.</summary>
        public static ISocialPlatform Active
        {
            get { return s_Active ?? (s_Active = new Local()); }
            set { s_Active = value; }
        }
        public static ILocalUser localUser { get { return Active.localUser; } }

        /// <summary>Back to Unity's local platform (for a fresh run).</summary>
        internal static void Forget() { s_Active = null; }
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
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    /// <summary>Unity's platform when none is activated: its user signs in at once as the editor's dummy player, id "1000".</summary>
    public class Local : ISocialPlatform
    {
        readonly LocalUser m_User = new LocalUser();
        public ILocalUser localUser { get { return m_User; } }

        sealed class LocalUser : ILocalUser
        {
            bool m_Authenticated;
            public string userName { get { return m_Authenticated ? "Lerpz" : ""; } }
            public string id { get { return m_Authenticated ? "1000" : "0"; } }
            public bool authenticated { get { return m_Authenticated; } }
            public void Authenticate(Action<bool> callback) { Authenticate((ok, error) => callback?.Invoke(ok)); }
            public void Authenticate(Action<bool, string> callback) { m_Authenticated = true; callback?.Invoke(true, null); }
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // The scripts import this namespace without using a member of it.
    internal static class NamespaceMarker { }
}
