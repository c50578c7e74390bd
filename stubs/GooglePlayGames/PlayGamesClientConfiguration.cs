// Stand-in for Google Play Games plugin <= v10's PlayGamesClientConfiguration and DataSource (a service, not rebuilt).
namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Immutable configuration whose builder records only whether saved games are enabled; the
    /// default leaves them disabled.
    /// </summary>
    public enum DataSource { ReadCacheOrNetwork }

    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        private readonly bool m_bEnableSavedGames;

        private PlayGamesClientConfiguration(Builder builder) { m_bEnableSavedGames = builder.HasEnableSaveGames(); }

        public bool EnableSavedGames { get { return m_bEnableSavedGames; } }

        public class Builder
        {
            private bool m_bEnableSaveGames = false;

            public Builder EnableSavedGames()
            {
                m_bEnableSaveGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(this); }

            internal bool HasEnableSaveGames() { return m_bEnableSaveGames; }
        }
    }
}
