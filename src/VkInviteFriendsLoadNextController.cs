/*
 * Turns a list entry into a one-shot load-next button. Its first click asks the friends controller
 * for the next page, later clicks are ignored, and the controller destroys the object once that
 * page arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class VkInviteFriendsLoadNextController : MonoBehaviour 
{
	[HideInInspector]
	public VkInviteFriendsContoller vkInviteFriendsController;

	private Button btn;
	private CanvasRenderer cr;
	private bool isActive = true;

	// Use this for initialization
	void Start () 
	{
		btn = GetComponent<Button>();
		if (btn != null)
		{
			btn.onClick.AddListener(() => {StartLoadNext(); });
		}

		cr = GetComponent<CanvasRenderer>();
	}
	
	void Update () 
	{
	}

	void OnBecameVisible()
	{
		Debug.Log("sdf");
	}

	private void StartLoadNext()
	{
		if (!isActive)
			return;

		isActive = false;
		vkInviteFriendsController.ContinueBuildFriendList(this);
	}

	public void OnLoadNextComplete()
	{
		Destroy(gameObject);
	}
}
