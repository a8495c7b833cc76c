// Stand-in for Google Play Games' client configuration (GooglePlayGames.BasicApi): the builder the game
// uses and where saved games are read from.
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork,
    }

    public class PlayGamesClientConfiguration
    {
        private readonly bool m_enableSavedGames;

        private PlayGamesClientConfiguration(bool _enableSavedGames)
        {
            m_enableSavedGames = _enableSavedGames;
        }

        /// <summary>Without EnableSavedGames the saved-game calls fail.</summary>
        internal bool SavedGamesEnabled { get { return m_enableSavedGames; } }

        public class Builder
        {
            private bool m_enableSavedGames;

            public Builder EnableSavedGames()
            {
                m_enableSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(m_enableSavedGames);
            }
        }
    }
}
