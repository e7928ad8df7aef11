// Stand-in for Google Play Games Services (GooglePlayGames, GooglePlayGames.BasicApi): a social platform whose local player signs in.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    /// <summary>
    /// Once activated it is Social.Active, so Social.localUser is its player. Authenticate signs the player
    /// in at once (the plain sign-in: a real player, not the editor's "1000"); SignOut signs out.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        /// <summary>Test hook: the player id the platform signs in with (the server stand-in maps it to an account).</summary>
        public static string StandInPlayerId = "g-player-1";

        static PlayGamesPlatform s_Instance;
        readonly PlayGamesLocalUser m_LocalUser = new PlayGamesLocalUser();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get { return s_Instance ?? (s_Instance = new PlayGamesPlatform()); } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { s_Instance = new PlayGamesPlatform(); }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return m_LocalUser; } }

        public void SignOut() { m_LocalUser.SignOut(); }

        sealed class PlayGamesLocalUser : ILocalUser
        {
            string m_Id = "";
            public bool authenticated { get; private set; }
            public string id { get { return m_Id; } }
            public string userName { get { return authenticated ? "Player" : ""; } }

            public void Authenticate(Action<bool> callback) { Authenticate((ok, error) => callback?.Invoke(ok)); }

            public void Authenticate(Action<bool, string> callback)
            {
                authenticated = true;
                m_Id = StandInPlayerId;
                if (DebugLogEnabled) Debug.Log("PlayGamesPlatform: signed in as " + m_Id);
                callback?.Invoke(true, "");
            }

            internal void SignOut()
            {
                authenticated = false;
                m_Id = "";
            }
        }
    }
}
