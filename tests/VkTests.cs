using System.Collections.Generic;
using System.Linq;
using com.playGenesis.VkUnityPlugin;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class VkTests {
    static List<GameObject> Friends () {
        // Only active clones count, so items hidden by logout drop out.
        return Engine.Objects.Where (o => o.name == "Friend(Clone)" && o.activeInHierarchy).ToList ();
    }

    static GameObject Friend (string name) {
        return Friends ().First (o => o.GetComponent<VkInviteFriendsItemController> ().nameAndSurname.text == name);
    }

    static string Avatar (string name) {
        return Engine.Find (name).GetComponent<Image> ().sprite.texture.name;
    }

    static void NoErrors () {
        Assert.DoesNotContain (Engine.Log, l => l.StartsWith ("Error: "));
    }

    /// <summary>
    /// The avatar texture is named after the user id. After logout the button returns and the API
    /// reports no logged-in user.
    /// </summary>
    [Fact]
    public void LoginShowsTheUserAndLogoutReversesIt () {
        TestGame.New ();
        Assert.False (TestGame.Shown ("VkPanel"));
        TestGame.Run ("click VkLogin");
        Assert.Equal ("Ivan Petrov", TestGame.Text ("VkName"));
        Assert.Equal ("1000001", Avatar ("VkAvatar"));
        Assert.False (TestGame.Shown ("VkLogin"));
        Assert.NotEmpty (Friends ());
        TestGame.Run ("click VkLogout");
        Assert.True (TestGame.Shown ("VkLogin"));
        Assert.False (TestGame.Shown ("VkPanel"));
        Assert.False (VkApi.VkApiInstance.IsUserLoggedIn);

        // Logging out and in while an avatar is still downloading starts the downloads over, one at a time.
        Engine.Find ("VkLogin").GetComponent<Button> ().onClick.Invoke ();
        Engine.Find ("VkLogout").GetComponent<Button> ().onClick.Invoke ();
        Engine.Find ("VkLogin").GetComponent<Button> ().onClick.Invoke ();
        // Each friend's avatar must match its own user id once the engine has run.
        Engine.Run (1);
        Assert.All (Friends ().Select (f => f.GetComponent<VkInviteFriendsItemController> ()),
            f => Assert.Equal (f.user_id.ToString (), f.avatar.sprite.texture.name));
        NoErrors ();
    }

    /// <summary>
    /// JoinVkGames logs in when logged out and, once logged in, opens the page with no
    /// confirmation. JoinGameGroup asks first: No leaves the user out of the group, Yes adds it,
    /// and a third click opens the page.
    /// </summary>
    [Fact]
    public void CommunityButtonsLogInJoinAfterYesAndOpenTheUrlWhenJoined () {
        TestGame.New ();
        TestGame.Run ("click JoinVkGames");
        Assert.Equal ("Ivan Petrov", TestGame.Text ("VkName"));
        TestGame.Run ("click JoinVkGames");
        Assert.Contains ("OpenURL: https://vk.com/vkgames", Engine.Log);
        Assert.False (TestGame.Shown ("ConfirmPanel"));

        // This is the server's own set, so it shows each later change without being fetched again.
        HashSet<long> members = TestGame.Server.Groups["152430009"];
        TestGame.Run ("click JoinGameGroup");
        Assert.Equal ("Join the game's community?", TestGame.Text ("ConfirmMessage"));
        TestGame.Run ("click ConfirmNo");
        Assert.DoesNotContain (1000001L, members);
        TestGame.Run ("click JoinGameGroup");
        TestGame.Run ("click ConfirmYes");
        Assert.Contains (1000001L, members);
        TestGame.Run ("click JoinGameGroup");
        Assert.Contains ("OpenURL: https://vk.com/game_community", Engine.Log);
        Assert.False (TestGame.Shown ("ConfirmPanel"));
        NoErrors ();
    }

    /// <summary>
    /// A mission before login sends nothing. After login, the level end sends activity 2 with the
    /// level score and mission 1 sends activity 3. Missions 3 and -1 each log the range message
    /// instead.
    /// </summary>
    [Fact]
    public void LevelEndScoreAndMissionsGoToVkAsAppEvents () {
        GameScene scene = TestGame.New ();
        TestGame.Run ("send Vk MissionComplete 1");
        Assert.Empty (TestGame.Server.AppEvents);
        TestGame.Run ("click VkLogin");
        TestGame.Play (scene);
        TestGame.Run ("key " + TestGame.RightKey ());
        TestGame.Run ("wait 30");
        Assert.True (scene.score.GetLevelScore () > 0);
        TestGame.Run ("send Vk MissionComplete 1");
        TestGame.Run ("send Vk MissionComplete 3");
        TestGame.Run ("send Vk MissionComplete -1");
        Assert.Equal (new[] { "user=1000001 activity=2 value=" + scene.score.GetLevelScore (), "user=1000001 activity=3" },
            TestGame.Server.AppEvents);
        Assert.Equal (2, Engine.Log.Count (l => l == "missionID is out of range (missionsIDs.Count)"));
        NoErrors ();
    }

    /// <summary>
    /// Login loads 10 friends and LoadNext adds 10 more. No leaves the friend clickable and logs no
    /// invite. From the invite line on, the log holds an error 17 answer and ends with the success
    /// response. The item then turns non-interactable with its invited-state objects switched.
    /// </summary>
    [Fact]
    public void InvitesPageAndSendAfterYesThroughValidation () {
        TestGame.New ();
        TestGame.Run ("click VkLogin");
        Assert.Equal (10, Friends ().Count);
        Assert.Equal ("2000001", Avatar ("FriendAvatar"));
        TestGame.Run ("click LoadNext(Clone)");
        Assert.Equal (20, Friends ().Count);

        GameObject boris = Friend ("Boris Smirnov");
        TestGame.Run ("click Boris Smirnov");
        Assert.Equal ("Invite a friend", TestGame.Text ("ConfirmCaption"));
        Assert.Equal ("Invite Boris Smirnov to the game?", TestGame.Text ("ConfirmMessage"));
        TestGame.Run ("click ConfirmNo");
        Assert.True (boris.GetComponent<Button> ().interactable);
        Assert.DoesNotContain (Engine.Log, l => l.StartsWith ("Invite: "));

        TestGame.Run ("click Boris Smirnov");
        TestGame.Run ("click ConfirmYes");
        List<string> log = Engine.Log.SkipWhile (l => l != "Invite: 2000002").ToList ();
        Assert.Contains ("VkInviteFriend: error 17 occured", log);
        Assert.Equal ("{\"response\":1}", log.Last ());
        Assert.False (boris.GetComponent<Button> ().interactable);
        VkInviteFriendsItemController item = boris.GetComponent<VkInviteFriendsItemController> ();
        Assert.True (item.showWhenInvited.activeSelf);
        Assert.False (item.hideWhenInvited.activeSelf);
        NoErrors ();
    }

    /// <summary>
    /// Group id "1" makes login log error 100. An expired token makes LoadNext log error 5 and
    /// keeps the 10 friends already shown.
    /// </summary>
    [Fact]
    public void VkErrorAnswersReachGlobalErrorHandler () {
        GameScene scene = TestGame.New ();
        scene.vk.thisGameComunity.groupId = "1";
        TestGame.Run ("click VkLogin");
        Assert.Contains ("VK error 100: Invalid group_id", Engine.Log);
        VkApi.CurrentToken.access_token = "expired";
        TestGame.Run ("click LoadNext(Clone)");
        Assert.Contains ("VK error 5: User authorization failed: invalid access_token", Engine.Log);
        Assert.Equal (10, Friends ().Count);

        // A rebuild that fails while an avatar is still downloading leaves the emptied list alone.
        TestGame.Run ("click VkLogout");
        Engine.Find ("VkLogin").GetComponent<Button> ().onClick.Invoke ();
        VkApi.CurrentToken.access_token = "expired";
        // The rebuild is started directly with the expired token, so it fails. After the engine
        // runs, the list is still empty.
        scene.vk.GetComponent<VkInviteFriendsContoller> ().StartBuildFriendsList ();
        Engine.Run (1);
        Assert.Empty (Friends ());
        NoErrors ();
    }

    /// <summary>
    /// At 7 per request, login plus four clicks asks for 35, yet the list holds 30 distinct users
    /// and the button hides. At 15, one click reaches 30 and hides it too.
    /// </summary>
    [Fact]
    public void FriendPagingStopsAtTheFriendCount () {
        GameScene scene = TestGame.New ();
        VkInviteFriendsContoller invite = scene.vk.GetComponent<VkInviteFriendsContoller> ();
        invite.friendCountPrerRequest = 7;
        TestGame.Run ("click VkLogin");
        for (int i = 0; i < 4; i++) {
            TestGame.Run ("click LoadNext(Clone)");
        }
        Assert.Equal (30, Friends ().Select (f => f.GetComponent<VkInviteFriendsItemController> ().user_id).Distinct ().Count ());
        Assert.False (TestGame.Shown ("LoadNext(Clone)"));

        TestGame.Run ("click VkLogout");
        invite.friendCountPrerRequest = 15;
        TestGame.Run ("click VkLogin");
        TestGame.Run ("click LoadNext(Clone)");
        Assert.Equal (30, Friends ().Count);
        Assert.False (TestGame.Shown ("LoadNext(Clone)"));
        NoErrors ();
    }

    [Fact]
    public void AppEventsNeedTheClientSecret () {
        GameScene scene = TestGame.New ();
        TestGame.Run ("click VkLogin");
        scene.vk.privateKey = "wrong";
        TestGame.Run ("send Vk MissionComplete 0");
        // The server rejects a wrong private key with error 15.
        Assert.Contains ("OnVKSubmitScoreCompleted error_code:'15' error_msg: 'Access denied: invalid client_secret'", Engine.Log);

        // A second scene loaded over the same server still shows the VK panel, but it cannot send
        // because its token is not ready. The server gets no app event.
        scene = GameScene.Load ();
        scene.vk.privateKey = "wrong";
        Engine.Step ();
        Assert.True (TestGame.Shown ("VkPanel"));
        TestGame.Run ("send Vk MissionComplete 0");
        Assert.Contains ("Can't submit score to VK: CredentialsFlow access_token not ready yet", Engine.Log);
        Assert.Empty (TestGame.Server.AppEvents);
    }
}
