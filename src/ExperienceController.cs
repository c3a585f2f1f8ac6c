/*
 * Extends the generic experience level with a bonus multiplier, a localized name and the score
 * range that ChallengeController draws challenge targets from. ExperienceController binds the
 * generic controller to this level type.
 */
using UnityEngine;
using System;


[Serializable]
public class ThisGameExperienceLevel : GameLogic.ExperienceLevel {
    public int bonusMultiplyer;
    public string levelNameLocalizationID;
    public  int minScoreForChallenge;
    public  int maxScoreForChallenge;

    public string GetLocalizedName() {
        return SmartLocalization.LanguageManager.Instance.GetTextValue(this.levelNameLocalizationID);
    }
}

public class ExperienceController : GameLogic.ExperienceController<ThisGameExperienceLevel> {}
