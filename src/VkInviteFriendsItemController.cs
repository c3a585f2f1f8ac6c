/*
 * Holds one invitable friend's id and name for a list item and shows whether that friend has been
 * invited. SetUserData fills the label and resets the item to not invited. SetStatus swaps the two
 * optional marker objects and disables the item's Button once the friend is invited.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Button))]
public class VkInviteFriendsItemController : MonoBehaviour 
{
    [HideInInspector]
    public string personName;
    [HideInInspector]
    public string surname;
    [HideInInspector]
    public long user_id;

    [Header("UI elements")]
    public Text nameAndSurname;
    public Image avatar;
    public GameObject hideWhenInvited;
    public GameObject showWhenInvited;

    public void SetUserData(string name, string surname, long id)
    {
        string result = string.Empty;

        if (personName != null)
        {
            personName = name;
            result += personName + " ";
        }

        if (this.surname != null)
        {
            this.surname = surname;
            result += this.surname;
        }

        user_id = id;
        
		SetStatus(false);
        
        nameAndSurname.text = result;
    }

    public void SetStatus(bool isInvited)
    {
		if (hideWhenInvited != null)
		    hideWhenInvited.SetActive(!isInvited);
		
		if (showWhenInvited != null)
		    showWhenInvited.SetActive(isInvited);
		
		// RequireComponent ensures a Button exists, so an invited item can no longer be clicked.
		Button b = gameObject.GetComponent<Button>();
		if (b)
		    b.interactable = !isInvited;
	}
}
