namespace GameLogic {
    /// <summary>
    /// Keeps the player's total experience and tells which of the levels it has reached.
    /// </summary>
    public class ExperienceController<T> : Singleton<ExperienceController<T>> where T : ExperienceLevel {
        private const string ExperienceKey = "game.experience";

        /// <summary>
        /// Levels in ascending order of experience; the first is the start.
        /// </summary>
        public T[] levels;

        public delegate void OnValueChanged (int gainedExperience, int experienceBefore);
        /// <summary>
        /// Raised on each gain with the gain and the total before it.
        /// </summary>
        public OnValueChanged onValueChanged;

        public delegate void OnNewProgress (T oldLevel, T newLevel);
        /// <summary>
        /// Raised when a gain reaches another level.
        /// </summary>
        public OnNewProgress onNewProgress;

        /// <summary>
        /// Adds the experience to the saved total and raises the events.
        /// </summary>
        public void LevelCompleted (int experience) {
            int before = NoCheatPrefs.GetInt (ExperienceKey, 0);
            T oldLevel = LevelFor (before);
            NoCheatPrefs.SetInt (ExperienceKey, before + experience);
            NoCheatPrefs.Save ();

            if (onValueChanged != null) {
                onValueChanged (experience, before);
            }
            T newLevel = LevelFor (before + experience);
            if (newLevel != oldLevel && onNewProgress != null) {
                onNewProgress (oldLevel, newLevel);
            }
        }

        /// <summary>
        /// The level that the saved total has reached.
        /// </summary>
        public T GetCurrentProgressStep () {
            return LevelFor (NoCheatPrefs.GetInt (ExperienceKey, 0));
        }

        private T LevelFor (int experience) {
            if (levels == null || levels.Length == 0) {
                return null;
            }
            T result = levels[0];
            for (int i = 1; i < levels.Length; i++) {
                if (levels[i].experience <= experience) {
                    result = levels[i];
                }
            }
            return result;
        }
    }
}
