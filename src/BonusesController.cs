using System;

/// <summary>
/// The bonuses that the scene sets: each with its type, value and whether it is on.
/// </summary>
public class BonusesController : Singleton<BonusesController> {
    /// <summary>
    /// Type_1: time per right answer, Type_2: extra start time, Type_3: start multiplier.
    /// </summary>
    public enum BonusType { Type_1, Type_2, Type_3 }

    public Bonus[] bonuses;

    [Serializable]
    public class Bonus {
        public BonusType type;
        public float value;
        public bool activated;
    }

    /// <summary>
    /// True when a bonus of the type is set and on.
    /// </summary>
    public bool IsActivated (BonusType type) {
        Bonus bonus = Find (type);
        return bonus != null && bonus.activated;
    }

    /// <summary>
    /// The value of the bonus of the type, 0 when none is set.
    /// </summary>
    public float GetBonusValue (BonusType type) {
        Bonus bonus = Find (type);
        return bonus != null ? bonus.value : 0f;
    }

    private Bonus Find (BonusType type) {
        for (int i = 0; bonuses != null && i < bonuses.Length; i++) {
            if (bonuses[i] != null && bonuses[i].type == type) {
                return bonuses[i];
            }
        }
        return null;
    }
}
