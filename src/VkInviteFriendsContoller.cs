/*
 * Builds a paged list of VK friends who can be invited, downloads their avatars in the background,
 * and sends an invite for the friend picked in the list. Each page comes from apps.getFriendsList,
 * with the running total as the offset. The response handler spawns one item per friend, queues
 * its avatar in the shared AvatarDownloadQuery, and appends a load-next button while more friends
 * remain. That button calls ContinueBuildFriendList, and the button is destroyed once the next
 * page arrives. Picking an item asks for confirmation, then calls apps.sendRequest and marks the
 * item as invited.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using com.playGenesis.VkUnityPlugin;

using com.playGenesis.VkUnityPlugin.MiniJSON;

public class VkInviteFriendsContoller : MonoBehaviour 
{
    [Header("Settings")]
	public string inviteTextLocalizationID;
	public string confirmationCaptionLocalizationID;
	public string confirmationMessageLocalizationID;

	public int getFriendsAttempts = 5;
	public int friendCountPrerRequest = 25;

	public VkUISettings uiSettings;
	
	/// <summary>
	/// Created in Awake, so it exists before StartBuildFriendsList or OnUserLogout use it.
	/// </summary>
	private AvatarDownloadQuery avatarDownloadQuery;
	/// <summary>
	/// Friends received so far; used as the offset of the next page and reset to 0 for a fresh
	/// list.
	/// </summary>
	private int numberOfFriendsTotallyDownloaded;
	/// <summary>
	/// Load-next button waiting for its page; destroyed and cleared once a response without error
	/// arrives.
	/// </summary>
	private VkInviteFriendsLoadNextController loadNextController;
    /// <summary>
    /// Non-null while an invite is pending, which blocks selecting another friend until the dialog
    /// is answered.
    /// </summary>
    private VkInviteFriendsItemController selectedUserToInvite;
	/// <summary>
	/// Kept so the same invite can be sent again after the web-view confirmation in
	/// OnError17Proceed.
	/// </summary>
	private VKRequest inviteUserRequest = null;

	public void StartBuildFriendsList()
	{
		ClearItems();
		numberOfFriendsTotallyDownloaded = 0;
		// Emptying the avatar query also ends any running download loop at its next status check.
		avatarDownloadQuery.ClearQuery();
		GetFriendsList(getFriendsAttempts);
	}

	public void ContinueBuildFriendList(VkInviteFriendsLoadNextController loadNextController)
	{
		this.loadNextController = loadNextController;
		GetFriendsList(getFriendsAttempts);
	}

	public void OnUserLogout()
	{
		avatarDownloadQuery.Stop(this);
	}

	void Awake() 
	{
		avatarDownloadQuery = new AvatarDownloadQuery();
	}

	private void ClearItems()
	{
		List<GameObject> childes = new List<GameObject>();

		foreach (Transform child in uiSettings.content.transform)
		{
   			childes.Add(child.gameObject);
		}

		childes.ForEach(child => Destroy(child));
	}

	private void GetFriendsList(int attempts)
	{
		VKRequest rq = new VKRequest ()
		{
			url = "apps.getFriendsList?extended=1&count=" + friendCountPrerRequest + "&offset=" + numberOfFriendsTotallyDownloaded.ToString() + 
			"&type=invite&user_id=" + VkApi.CurrentToken.user_id + "&fields=photo_100",
			CallBackFunction = OnGetFriendsListCompleted,
			attempt = getFriendsAttempts
		};
		
		VkApi.VkApiInstance.Call (rq);
	}

	private void OnGetFriendsListCompleted(VKRequest resp)
	{
		if (resp.error != null)
		{
			GlobalErrorHandler.Instance.Notification.Notify(resp);
			return;
		}

		if ( loadNextController != null )
		{
			loadNextController.OnLoadNextComplete();
			loadNextController = null;
		}

		var d = MiniJSON.Json.Deserialize(resp.response) as Dictionary<string,object>;
				
		var response = (Dictionary<string, object>)d["response"];
		var items = (List<object>)response["items"];
		long count = (long)response["count"];
		
		// Worked paging with friendCountPrerRequest 25 and count 60: offsets 0, 25 and 50 return
		// 25, 25 and 10 items. The total reaches 25 and then 50, adding a load-next button each
		// time, and at 60 no button is added.
		if (numberOfFriendsTotallyDownloaded >= count || items.Count == 0)
		{
			Debug.Log("None friends to add");
			return;
		}
		
		for (int i = 0; i < items.Count; ++i)
		{
			var friend = VKUser.Deserialize( items[i] );

			GameObject go = Instantiate(uiSettings.elementPrefrab, Vector3.zero, Quaternion.identity) as GameObject;
			go.transform.SetParent(uiSettings.content.transform);
			go.transform.localScale = Vector3.one;

			VkInviteFriendsItemController controller = go.GetComponent<VkInviteFriendsItemController>();
			if (controller != null)
			{
				controller.SetUserData(friend.first_name, friend.last_name, friend.id);
			}
			Button b = go.GetComponent<Button>();
			if (b != null)
			{
				AddListner(b, controller);
			}
			
			AvatarDownloadQuery.QueryElement e;
			e.url = friend.photo_100;
			e.image = controller.avatar;
			avatarDownloadQuery.AddToQuery(e);
		}
		
		// If the previous run is still active, it picks up the new elements. Otherwise the query
		// restarts from its first element.
		avatarDownloadQuery.Run(this);
		
		numberOfFriendsTotallyDownloaded += items.Count;
		
		if (count > numberOfFriendsTotallyDownloaded)
		{
			SpawnFriendsLoadNextObject();
		}
	}
	
	private void AddListner(Button b, VkInviteFriendsItemController c)
	{
		b.onClick.AddListener(() => {OnInviteFriendItemSelected(c);});
	}
	
	private void OnInviteFriendItemSelected(VkInviteFriendsItemController c)
	{
        if (selectedUserToInvite != null)
            return;

        // The selection is cleared in the dialog's last callback, or in OnUIClickYES after the
        // invite is sent.
        selectedUserToInvite = c;

		VkApiController ac = gameObject.GetComponent<VkApiController>();
        if (ac != null)
		{
			string mess = SmartLocalization.LanguageManager.Instance.GetTextValue(confirmationMessageLocalizationID);
			string caption = SmartLocalization.LanguageManager.Instance.GetTextValue(confirmationCaptionLocalizationID);

			string user = string.Format("{0} {1}", c.personName, c.surname);
			// The localized message is expected to contain {username}, which becomes the first
			// name and surname.
			Common.ReplaceTag(ref mess, "{username}", user);

			Singleton<ConfirmationDialogController>.Instance.Show(mess, caption, OnUIClickYES, null, (p) => 
			                                                      {
				selectedUserToInvite = null;
			});
		}	
	}

    private void OnUIClickYES(System.Object[] param)
	{
        string inviteText = SmartLocalization.LanguageManager.Instance.GetTextValue(inviteTextLocalizationID);
        Debug.Log ("Invite: " + selectedUserToInvite.user_id);
		
		inviteUserRequest = new VKRequest()
        {
        	url = "apps.sendRequest?user_id=" + selectedUserToInvite.user_id + "&text=" + inviteText + "&type=invite&name=invite_a_friend&key=invite_accepted",
         	CallBackFunction = OnStartInviteFriend
   		};
 		
 		Debug.Log ("VkInviteFriend: start invite");
  	 	VkApi.VkApiInstance.Call(inviteUserRequest);
		// The item is shown as invited and its button disabled as soon as the request is sent,
		// without waiting for the response.
		selectedUserToInvite.SetStatus(true);
		selectedUserToInvite = null;
	}

	private void OnStartInviteFriend(VKRequest resp)
	{
		if(resp.error != null)
		{
			// For error code 17, a web view opens the confirmation URL parsed from the response
			// and closes on reaching the blank page. Its callback resends the stored request only
			// if the web view reports no error.
			if (resp.error.error_code == "17")
			{
                Debug.Log("VkInviteFriend: error 17 occured");

				WebView.Instance.Add(new WebViewRequest()
                {
                   CallbackAction = OnError17Proceed,
                   NavigateToUrl = Utilities.ParseConfirmationUrl(resp.response),
                   CloseWhenNavigatedToUrl = "https://oauth.vk.com/blank.html"
                });
			}
			else
			{
                Debug.Log("VkInviteFriend: another error occured");
				Debug.Log (resp.error.error_msg);
			}
		}
		else
		{
            Debug.Log ("OnStartInviteFriend with no errors");
			Debug.Log (resp.response);
		}
	}
	
    private void OnError17Proceed(WebViewRequest e)
    {
		Debug.Log("============= OnError17Proceed =========");
		Debug.Log( e.Error );

		if ( e.Error == null && inviteUserRequest != null)
			VkApi.VkApiInstance.Call(inviteUserRequest);
	}

	private void SpawnFriendsLoadNextObject()
	{
		GameObject go = Instantiate(uiSettings.continueBuildButtonPrefab, Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.SetParent(uiSettings.content.transform);
		go.transform.localScale = Vector3.one;

		VkInviteFriendsLoadNextController controller = go.GetComponent<VkInviteFriendsLoadNextController>();
		if (controller != null)
		{
			controller.vkInviteFriendsController = this;
		}
	}
}
