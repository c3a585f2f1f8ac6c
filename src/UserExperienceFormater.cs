/*
 * Writes the newExperience value from ExperienceController's onValueChanged event into the Text on
 * the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLogic;

[RequireComponent (typeof (Text))]
public class UserExperienceFormater : MonoBehaviour {
    private Text _text;

    #region Coregraphy
    void Start () {
        ExperienceController<ThisGameExperienceLevel>.Instance.onValueChanged += OnValueChanged;
        _text = GetComponent<Text> ();
        // Called once with zeros, so the label shows 0 until the first change event arrives.
        OnValueChanged (0, 0);
    }
    #endregion

    #region Internal
    private void OnValueChanged (int newExperience, int currentExperience) {
        if (_text == null) {
            return;
        }

        _text.text = newExperience.ToString ();
    }
    #endregion
}
