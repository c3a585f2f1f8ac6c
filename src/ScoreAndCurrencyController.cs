namespace GameLogic {
    /// <summary>
    /// The running level's score and coins, and the saved totals.
    /// </summary>
    public class ScoreAndCurrencyController : Singleton<ScoreAndCurrencyController> {
        private const string ScoreKey = "game.score";
        private const string CurrencyKey = "game.currency";

        private int levelScore;
        private int levelCurrency;
        private int scoreOnLevelStart;
        private int currencyOnLevelStart;

        public delegate void OnLevelEnd (int scoreOnLevelStart, int levelScore, int currencyOnLevelStart, int levelCurrency);
        /// <summary>
        /// Raised by LevelEnded once the level is added to the totals.
        /// </summary>
        public OnLevelEnd onLevelEnd;

        /// <summary>
        /// Starts a level with the given score and no coins.
        /// </summary>
        public void LevelStarted (int levelScore) {
            this.levelScore = levelScore;
            levelCurrency = 0;
            scoreOnLevelStart = NoCheatPrefs.GetInt (ScoreKey, 0);
            currencyOnLevelStart = NoCheatPrefs.GetInt (CurrencyKey, 0);
        }

        /// <summary>
        /// Adds to the level's score.
        /// </summary>
        public void AddScore (int value) {
            levelScore += value;
        }

        /// <summary>
        /// Adds to the level's coins; they are saved when the level ends.
        /// </summary>
        public void AddCurrentCurrency (int value) {
            levelCurrency += value;
        }

        /// <summary>
        /// Adds to the saved coins at once, or with addToLevelCurrency to the level's coins.
        /// </summary>
        public void AddCurrency (int value, bool addToLevelCurrency) {
            if (addToLevelCurrency) {
                AddCurrentCurrency (value);
                return;
            }
            NoCheatPrefs.SetInt (CurrencyKey, NoCheatPrefs.GetInt (CurrencyKey, 0) + value);
            NoCheatPrefs.Save ();
        }

        /// <summary>
        /// Adds the level's score and coins to the saved totals and raises onLevelEnd.
        /// </summary>
        public void LevelEnded () {
            NoCheatPrefs.SetInt (ScoreKey, NoCheatPrefs.GetInt (ScoreKey, 0) + levelScore);
            NoCheatPrefs.SetInt (CurrencyKey, NoCheatPrefs.GetInt (CurrencyKey, 0) + levelCurrency);
            NoCheatPrefs.Save ();
            if (onLevelEnd != null) {
                onLevelEnd (scoreOnLevelStart, levelScore, currencyOnLevelStart, levelCurrency);
            }
        }

        /// <summary>
        /// Score of the running level, or of the last one until the next starts.
        /// </summary>
        public int GetLevelScore () {
            return levelScore;
        }

        /// <summary>
        /// Coins of the running level, or of the last one until the next starts.
        /// </summary>
        public int GetLevelCurrency () {
            return levelCurrency;
        }
    }
}
