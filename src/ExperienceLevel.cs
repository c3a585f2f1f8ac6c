using System;

namespace GameLogic {
    /// <summary>
    /// A player level: its name and the total experience at which it starts.
    /// </summary>
    [Serializable]
    public class ExperienceLevel {
        public string name;
        public int experience;
    }
}
