/*
 * Connects the game to the VK API. It switches the login and logout UI groups, loads the user's
 * name and avatar, handles joining two communities, and posts score and mission events. Start
 * hooks the plugin's LoggedIn and LoggedOut events, applies the current login state at once, and
 * then runs the client-credentials flow as its coroutine. That flow's access_token must be ready
 * before SubmitScore or MissionComplete send anything. Friend-list work and its avatar downloads
 * go to a VkInviteFriendsContoller on the same GameObject, if there is one.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using com.playGenesis.VkUnityPlugin;

using com.playGenesis.VkUnityPlugin.MiniJSON;

public class VkApiController : Singleton<VkApiController> 
{
	public string privateKey;
	[Tooltip("VK API address")]
	public string apiUrl = "https://api.vk.com/method/";
	[Tooltip("URL to this game on vk catalog")]
	public string vkUrlToGame;

	[Header("Community")]
	public CommunitySettings vkGames;
	public CommunitySettings thisGameComunity;

	[Header("Buttons and UI")]
	[Tooltip("Text area for user first name and last name")]
	public Text userNameAndSurname;
	[Tooltip("Set of objects to enable when user not login in vk")]
	public GameObject[] vkNotLogin;
	[Tooltip("Set of object when user login in vk")]
	public GameObject[] vkLoginSet;
	[Tooltip("array of user's avatar")]
	public Image[] avatar;

	[Header("Missions(aka Achievements)")]
	public List<int> missionsIDs;

	/// <summary>
	/// Runs as the Start coroutine and supplies the access_token used by the secure.addAppEvent
	/// requests.
	/// </summary>
	private VkApiGetClientCredentialsFlow clientCredentalsFlow = new VkApiGetClientCredentialsFlow();

	public delegate void OnLogin();
	public OnLogin onLogin;
	public delegate void OnLogout();
	public OnLogout onLogout;

	// Use this for initialization
	IEnumerator Start () 
	{
		VkApi.VkApiInstance.LoggedIn += () => {StartWorkingWithVk();};
		VkApi.VkApiInstance.LoggedOut += () => {EndWorkingWithVk();};

		if (VkApi.VkApiInstance.IsUserLoggedIn)
		{
			// Applies the current login state at once rather than waiting for one of the events
			// above.
			StartWorkingWithVk();
		}
		else
		{
			EndWorkingWithVk();
		}

		// Unity runs an IEnumerator returned from Start as a coroutine, so the credentials flow
		// proceeds without blocking the frame.
		return clientCredentalsFlow.Get(VkApi.VkSetts.VkAppId.ToString(), privateKey);
	}

	private void StartWorkingWithVk()
	{
		Common.ControlGameObjectsGroup(ref vkNotLogin, false);
		Common.ControlGameObjectsGroup(ref vkLoginSet, true);

		VkInviteFriendsContoller ifc = gameObject.GetComponent<VkInviteFriendsContoller>();
		if (ifc)
		{
			ifc.StartBuildFriendsList();
		}

		StartLoadUserInfo();

		// onLogin subscribers run after the UI switch and after the friend-list and user-info
		// requests have been sent.
		if (onLogin != null)
			onLogin();
	}

	private void EndWorkingWithVk()
	{
		// Logout subscribers are called first, before the UI is switched back and the community
		// join states are reset.
		if (onLogout != null)
			onLogout();

		Common.ControlGameObjectsGroup(ref vkNotLogin, true);
		Common.ControlGameObjectsGroup(ref vkLoginSet, false);

		VkInviteFriendsContoller ifc = gameObject.GetComponent<VkInviteFriendsContoller>();
		if (ifc)
		{
			ifc.OnUserLogout();
		}

		vkGames.Reset();
		thisGameComunity.Reset();
	}

	public void LoginButton()
	{
		VkApi.VkApiInstance.Login();
	}

	public void LogOutButton()
	{
		VkApi.VkApiInstance.Logout();
	}

	private void StartLoadUserInfo()
	{
		VKRequest rq = new VKRequest ()
		{
			url = "users.get?user_ids=" + VkApi.CurrentToken.user_id + "&fields=photo_100&name_case=nom",
			CallBackFunction = OnUserInfoLoaded
		};

		VkApi.VkApiInstance.Call (rq);
	}

	private void OnUserInfoLoaded(VKRequest resp)
	{
		if (resp.error != null)
		{
			GlobalErrorHandler.Instance.Notification.Notify(resp);
			return;
		}

		// Expects a JSON object whose response array holds exactly one user. Any other count
		// leaves the name and avatar untouched.
		var d = MiniJSON.Json.Deserialize(resp.response) as Dictionary<string,object>;
		var list = (List<object>)d["response"];
		if (list.Count != 1)
			return;
		
		var user = VKUser.Deserialize( list[0] );
		
		userNameAndSurname.text = user.first_name + " " + user.last_name;

		string avatarUrl = user.photo_100;
		if ( !string.IsNullOrEmpty(avatarUrl) )
		{
			StartCoroutine(DownloadAvatar(avatarUrl));

			// Join statuses are refreshed only inside this branch, so only when photo_100 is
			// non-empty.
			vkGames.UpdateJoinStatus(VkApi.CurrentToken.user_id);
			thisGameComunity.UpdateJoinStatus(VkApi.CurrentToken.user_id);
		}
	}

	private IEnumerator DownloadAvatar(string url)
	{
		using WWW www = new WWW(url);
		yield return www;

		// One sprite, pivoted at its center with 100 pixels per unit, is shared by every Image in
		// avatar.
		Sprite spr = Sprite.Create(www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100);

        for (int i = 0; i < avatar.Length; ++i)
            avatar[i].sprite = spr;

		yield return null;
	}

	private void JoinComunityLogic(ref CommunitySettings comunity)
	{
		// A logged-out user is sent to login instead. A joined user gets the community page.
		// Otherwise a confirmation dialog opens, and its YES handler receives the community as its
		// single parameter.
		if (VkApi.VkApiInstance.IsUserLoggedIn)
		{
			if (comunity.joinStatus == CommunitySettings.JoinStatus.Joined)
			{
				Application.OpenURL(comunity.url);
			}
			else
			{
				string mess = SmartLocalization.LanguageManager.Instance.GetTextValue(comunity.inviteMessageLocalizationID);
				Singleton<ConfirmationDialogController>.Instance.Show(mess, null, OnUIClickYES, new System.Object[] {comunity}, null);
			}
		}
		else
		{
			VkApi.VkApiInstance.Login();
		}
	}

	public void OnVkGamesJoin()
	{
		JoinComunityLogic(ref vkGames);
	}

	public void OnVkThisGameGroupJoin()
	{
		JoinComunityLogic(ref thisGameComunity);
	}

	private void OnUIClickYES(object[] param)
	{
		if (param == null)
			return;

		// Only the single-element array built in JoinComunityLogic is accepted; anything else is
		// ignored.
		if (param.Length != 1)
			return;

		CommunitySettings comunity = (CommunitySettings)param[0];

		VKRequest rq = new VKRequest ()
		{
			url = "groups.join?group_id=" + comunity.groupId,
			CallBackFunction = comunity.OnResponceGet,
			data = new System.Object[] {true}
		};
		
		VkApi.VkApiInstance.Call (rq);
	}

	public void SubmitScore(int score)
	{
		if (!VkApi.VkApiInstance.IsUserLoggedIn) 
			return;

		if (String.IsNullOrEmpty(clientCredentalsFlow.access_token))
		{
			Debug.Log("Can't submit score to VK: CredentialsFlow access_token not ready yet");
			return;
		}

		// Sent straight to apiUrl with WWW rather than through VkApi.Call, using the client secret
		// and the credentials-flow token. activity_id is fixed at 2 here and the score goes in
		// value.
		string url = String.Format(apiUrl + "secure.addAppEvent?user_id={0}&activity_id=2&value={1}&client_secret={2}&access_token={3}",
		                           VkApi.CurrentToken.user_id,
		                           score.ToString(),
		                           privateKey,
		                           clientCredentalsFlow.access_token);
		StartCoroutine(SubmitScore(url));
	}

	public void MissionComplete(int missionID)
	{
		if (!VkApi.VkApiInstance.IsUserLoggedIn) 
			return;

		// missionID is an index into missionsIDs, not the VK activity id. With missionsIDs [5, 9],
		// missionID 1 sends activity_id 9 and missionID 2 is rejected.
		if (missionID < 0 || missionID >= missionsIDs.Count)
		{
			Debug.Log("missionID is out of range (missionsIDs.Count)");
			return;
		}

		if (String.IsNullOrEmpty(clientCredentalsFlow.access_token))
		{
			Debug.Log("Can't submit score to VK: CredentialsFlow access_token not ready yet");
			return;
		}

		int activity_id = missionsIDs[missionID];
		string url = String.Format(apiUrl + "secure.addAppEvent?user_id={0}&activity_id={1}&client_secret={2}&access_token={3}",
		                           VkApi.CurrentToken.user_id, 
		                           activity_id,
		                           privateKey,
		                           clientCredentalsFlow.access_token);

		StartCoroutine(SubmitScore(url));
	}
	
	IEnumerator SubmitScore(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		OnVKSubmitScoreCompleted(www);
		yield break;
	}
	
	private void OnVKSubmitScoreCompleted(WWW www)	
	{
		// Transport errors and API errors returned as an error object are only logged. A
		// successful response produces no output.
		if (! String.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error);
		}
		else
		{
			Dictionary<string,object> response = MiniJSON.Json.Deserialize(www.text) as Dictionary<string,object>;

			object errorJSON;
			if (response.TryGetValue("error", out errorJSON))
			{
				var error = (Dictionary<string,object>)errorJSON;
				string debmes = "OnVKSubmitScoreCompleted";
				if (error.ContainsKey("error_code"))
					debmes += " error_code:'" + error["error_code"].ToString() + "'";

				if (error.ContainsKey("error_msg"))
					debmes += " error_msg: '" + error["error_msg"].ToString() + "'";

				Debug.Log(debmes);							
			} 
		}
	}
}
