// Stand-in for Google Play Games plugin <= v10's PlayGamesPlatform (a sign-in service, not rebuilt): signs in a local player on the next frame unless a test called FailNextSignIn; GetUserId() is "local_player" once signed in, "" otherwise.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public const string LocalPlayerId = "local_player";

        private static PlayGamesPlatform s_pInstance;

        private readonly PlayGamesClientConfiguration m_config;
        private readonly PlayGamesLocalUser m_pLocalUser;
        private readonly ISavedGameClient m_pSavedGame;

        private PlayGamesPlatform(PlayGamesClientConfiguration config)
        {
            m_config = config;
            m_pLocalUser = new PlayGamesLocalUser(this);
            m_pSavedGame = new LocalSavedGameClient(this);
        }

        /// <summary>
        /// Only stored here; the plugin passes it to its logger.
        /// </summary>
        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_pInstance == null) s_pInstance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
                return s_pInstance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (s_pInstance == null) s_pInstance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        #region Stand-in hooks for tests
        internal static string s_strFailSignIn;
        internal static bool s_bFailOpen;

        // the next sign-in fails with this message (e.g. a cancelled sign-in)
        public static void FailNextSignIn(string message) { s_strFailSignIn = message; }

        // the next saved game to open fails
        public static void FailNextOpen() { s_bFailOpen = true; }

        // signed out, no instance, Social.Active cleared, no failure pending
        public static void ResetForTests()
        {
            if (Social.Active == s_pInstance) Social.Active = null;
            s_pInstance = null;
            s_strFailSignIn = null;
            s_bFailOpen = false;
        }
        #endregion

        public ILocalUser localUser { get { return m_pLocalUser; } }
        public ISavedGameClient SavedGame { get { return m_pSavedGame; } }
        public PlayGamesClientConfiguration Configuration { get { return m_config; } }
        internal bool IsAlive { get { return s_pInstance == this; } }

        public string GetUserId() { return m_pLocalUser.id; }
        public void SignOut() { m_pLocalUser.SignOut(); }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        private readonly PlayGamesPlatform m_pPlatform;
        private bool m_bAuthenticated = false;

        internal PlayGamesLocalUser(PlayGamesPlatform platform) { m_pPlatform = platform; }

        public bool authenticated { get { return m_bAuthenticated; } }
        public string id { get { return m_bAuthenticated ? PlayGamesPlatform.LocalPlayerId : ""; } }

        // succeeds on the next frame, like the plugin's asynchronous sign-in, unless a test called FailNextSignIn
        public void Authenticate(Action<bool, string> callback)
        {
            Engine.CallNextFrame(() =>
            {
                if (!m_pPlatform.IsAlive) return;
                if (PlayGamesPlatform.s_strFailSignIn != null)
                {
                    string strMessage = PlayGamesPlatform.s_strFailSignIn;
                    PlayGamesPlatform.s_strFailSignIn = null;
                    if (callback != null) callback(false, strMessage);
                    return;
                }
                m_bAuthenticated = true;
                if (callback != null) callback(true, string.Empty);
            });
        }

        internal void SignOut() { m_bAuthenticated = false; }
    }
}
