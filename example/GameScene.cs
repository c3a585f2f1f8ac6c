// The game's scene, built in code as the Unity scene would hold it; the example program and the tests use it.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using com.playGenesis.VkUnityPlugin;

/// <summary>
/// Calls back when its object becomes active, as the scene's show animations do.
/// </summary>
public class EnableHook : MonoBehaviour {
    /// <summary>
    /// The action to run on activation; it stays null until Set is called, and OnEnable then does
    /// nothing.
    /// </summary>
    private Action onEnable;

    /// <summary>
    /// Keeps only one action, so a second call replaces the first instead of adding to it.
    /// </summary>
    public void Set (Action action) {
        onEnable = action;
    }

    private void OnEnable () {
        if (onEnable != null) {
            onEnable ();
        }
    }
}

/// <summary>
/// Holds the controllers and the game-over panel that the example program and tests reach after a
/// build. Each field is filled by Build or one of its Build steps.
/// </summary>
public class GameScene {
    /// <summary>
    /// Replaced by every Build, so after a reload it points at the newest scene. Instances returned
    /// earlier stay valid objects but are no longer current.
    /// </summary>
    public static GameScene Current;

    public GameController game;
    public GameLogicController logic;
    public GameLogic.ScoreAndCurrencyController score;
    public ExperienceController experience;
    public BonusesController bonuses;
    public ChallengeController challenges;
    public MailController mail;
    public VkApiController vk;
    public GameObject gameOverPanel;

    /// <summary>
    /// Clears the engine and builds the scene; Application.LoadLevel builds it again.
    /// </summary>
    public static GameScene Load () {
        Engine.Reset ();
        // The loader calls Build, not Load, so Engine.Reset runs only here and not again each time
        // the loader is called.
        Engine.SceneLoader = () => Build ();
        return Build ();
    }

    /// <summary>
    /// The order matters: the manager components are created first because BuildGame wires buttons
    /// to s.logic methods, and BuildMenu reads s.game, s.logic and s.bonuses.bonuses. Current is
    /// set before anything else, so code run while the scene is built already sees the new scene.
    /// </summary>
    public static GameScene Build () {
        GameScene s = new GameScene ();
        Current = s;
        GameObject managers = Obj ("Managers", null);
        s.game = managers.AddComponent<GameController> ();
        s.logic = managers.AddComponent<GameLogicController> ();
        s.score = managers.AddComponent<GameLogic.ScoreAndCurrencyController> ();
        s.experience = managers.AddComponent<ExperienceController> ();
        // Level takes name, experience, multiplier, min and max challenge score. For example, the
        // second entry needs 100 experience, gives multiplier 2 and has challenge targets from 30
        // to 80.
        s.experience.levels = new ThisGameExperienceLevel[] {
            Level ("novice", 0, 1, 10, 40),
            Level ("amateur", 100, 2, 30, 80),
            Level ("expert", 300, 3, 60, 150)
        };
        CategoriesController categories = managers.AddComponent<CategoriesController> ();
        // The trailing slash is needed because a category's resourceFolderName is appended to this
        // path directly, giving for example "Categories/Animals".
        categories.rootPath = "Categories/";
        categories.categories = new CategoriesController.Category[] {
            Category ("Animals"), Category ("Fruits"), Category ("Vehicles")
        };
        s.bonuses = managers.AddComponent<BonusesController> ();
        // The order of this array is binding: BuildMenu takes bonuses[i] by index for its three
        // switches, so index 0 (Type_1) goes to "BonusAnswerTime", index 1 to "BonusStartTime" and
        // index 2 to "BonusMultiplier". Every bonus starts with activated false until its toggle
        // turns it on.
        s.bonuses.bonuses = new BonusesController.Bonus[] {
            new BonusesController.Bonus { type = BonusesController.BonusType.Type_1, value = 2f },
            new BonusesController.Bonus { type = BonusesController.BonusType.Type_2, value = 5f },
            new BonusesController.Bonus { type = BonusesController.BonusType.Type_3, value = 2f }
        };
        managers.AddComponent<UnityAdsController> ();
        managers.AddComponent<AdsController> ();
        managers.AddComponent<ShowBannerStrategy> ();
        managers.AddComponent<GameAnalyticsController> ();
        managers.AddComponent<SocialManager> ().leaderboardID = "best_score";

        BuildGame (s);
        BuildMenu (s);
        BuildDialogs ();
        BuildVk (s);
        return s;
    }

    private static void BuildGame (GameScene s) {
        GameLogicController logic = s.logic;
        GameObject hud = Obj ("Game", null);
        GameLogicController.UiElements ui = new GameLogicController.UiElements ();
        // The controller methods are passed as UnityAction, so a click calls logic directly and
        // nothing sits in between.
        ui.leftButton = Btn ("LeftButton", hud, logic.LeftButtonPressed_UI);
        ui.leftButtonImage = ui.leftButton.gameObject.AddComponent<Image> ();
        // Each side has a one-element Text array; the controller fields take arrays, so more
        // labels per side would go here.
        ui.leftCategoryText = new Text[] { Label ("LeftCategory", hud) };
        ui.rightButton = Btn ("RightButton", hud, logic.RightButtonPressed_UI);
        ui.rightButtonImage = ui.rightButton.gameObject.AddComponent<Image> ();
        ui.rightCategoryText = new Text[] { Label ("RightCategory", hud) };
        ui.timerGradientLeft = Obj ("TimerLeft", hud).AddComponent<Image> ();
        ui.timerGradientRight = Obj ("TimerRight", hud).AddComponent<Image> ();
        ui.centerImage = Obj ("Picture", hud).AddComponent<Image> ();
        GameObject light = Obj ("AnswerLight", hud);
        light.AddComponent<DisplayLightController> ();
        ui.displayCorrectAnswer = light.AddComponent<Animator> ();
        // The 0.3 given here, and the 0.5 and 0.2 on the prefabs below, all stay under
        // Program.CommandTime of 0.6.
        ui.displayCorrectAnswer.AddEvent ("yes", 0.3f, "OnAnimationComplete_Event");
        ui.displayCorrectAnswer.AddEvent ("no", 0.3f, "OnAnimationComplete_Event");
        ui.score = Label ("Score", hud);
        ui.rootForMovingScore = Obj ("MovingScores", hud);
        ui.leftBonusMultiplyer = Obj ("BonusLeft", hud).AddComponent<Image> ();
        ui.rightBonusMultiplyer = Obj ("BonusRight", hud).AddComponent<Image> ();
        ui.currentBonusMultiplyer = Label ("Multiplier", hud);
        ui.buttonsHint = Obj ("ButtonsHint", hud).AddComponent<Animator> ();
        // The experience label gets a Text and a UserExperienceFormater on the same object, and it
        // is kept in no field, so nothing here refers to it again.
        Obj ("ExperienceGain", hud).AddComponent<Text> ().gameObject.AddComponent<UserExperienceFormater> ();

        // The challenge block starts inactive, so its sender, avatar and target stay off the
        // screen until something activates it.
        GameObject block = Obj ("ChallengeBlock", hud, false);
        ui.challengeModeBlock = block;
        ui.creditentials = Label ("ChallengeFrom", block);
        ui.avatar = Obj ("ChallengeAvatar", block).AddComponent<Image> ();
        ui.target = Label ("ChallengeTarget", block);

        GameObject gameOver = Obj ("GameOver", null);
        // The panel starts inactive, and it is the only entry of showWhenGameOver. It is also
        // stored in s.gameOverPanel so that callers can check whether it is showing.
        GameObject panel = Obj ("GameOverPanel", gameOver, false);
        s.gameOverPanel = panel;
        ui.showWhenGameOver = new GameObject[] { panel };
        Label ("GameOverCaption", panel, "Time is up!");
        GameCompleteController complete = gameOver.AddComponent<GameCompleteController> ();
        // Btn adds no listener for a null action, so DoubleCoins gets no click handler here.
        complete.doubleIcons = Btn ("DoubleCoins", panel, null);
        NewLevelNotifyerController notifyer = gameOver.AddComponent<NewLevelNotifyerController> ();
        notifyer.captionLocalizationID = "game.newlevel.caption";
        notifyer.messageLocalizationID = "game.newlevel.message";
        // This links showing the panel to GameCompleteController.OnDialogShow through the
        // EnableHook above.
        panel.AddComponent<EnableHook> ().Set (complete.OnDialogShow);
        // Close hides the panel first, then tells the level notifier the dialog closed, then calls
        // StartFakeUpdaete with 3 on the ChallengeController singleton. The lambda captures panel
        // and notifyer from this method.
        Btn ("Close", panel, () => {
            panel.SetActive (false);
            notifyer.OnGameCompleteDialogClosed ();
            Singleton<ChallengeController>.Instance.StartFakeUpdaete (3f);
        });
        logic.uiElements = ui;

        // removeValue is negative while addValue is positive. The numbers are applied by
        // GameLogicController as given.
        logic.gameSettings = new GameLogicController.GameSettings {
            startTime = 10f, fadeTime = -1f, addValue = 1f, removeValue = -2f, chanceToCoinSpawn = 0.2f
        };
        // The bomb's blast animator is created inline on the HUD, so it exists even when no bomb
        // has spawned.
        logic.bombModeSettings = new GameLogicController.BombModeSettings {
            timeToReact = 3f, scoreToAdd = 5, timeToRemove = -3f, timeToAdd = 2f, chanceToSpawn = 0.15f,
            bombActivatedAnimation = Obj ("BombBlast", hud).AddComponent<Animator> ()
        };
        GameLogicController.BonusZoneSettings zones = new GameLogicController.BonusZoneSettings ();
        zones.loseBonusAnimator = Obj ("BonusLose", hud).AddComponent<Animator> ();
        zones.getNewBonusLevel = Obj ("BonusLevelUp", hud).AddComponent<Animator> ();
        // Zone takes row count, multiplier index, and fill min and max. The four fill ranges join
        // end to end from 0 to 1 in steps of 0.25, and each next zone needs more rows: 3, 6, 10
        // and 15.
        zones.bonusZones = new GameLogicController.BonusZone[] {
            Zone (3, 0, 0f, 0.25f), Zone (6, 1, 0.25f, 0.5f), Zone (10, 2, 0.5f, 0.75f), Zone (15, 3, 0.75f, 1f)
        };
        // Adds one fade event per zone, named "MultiplierFade_x0" to "MultiplierFade_x3". The
        // count follows bonusZones.Length, so adding a zone adds its event.
        for (int i = 0; i < zones.bonusZones.Length; i++) {
            zones.loseBonusAnimator.AddEvent ("MultiplierFade_x" + i, 0.3f, logic.OnBonusFadeAnimationComplete_Event);
        }
        logic.bonusZoneSettings = zones;
        logic.sounds = new GameLogicController.Sounds {
            yes = Sound ("SoundYes", hud), no = Sound ("SoundNo", hud),
            bombExplode = Sound ("SoundBomb", hud), comboLevelUp = Sound ("SoundCombo", hud)
        };

        // These prefabs come from Engine.CreatePrefab and are handed to the pool at the end of
        // this method instead of being placed in the HUD directly.
        GameObject movingScore = Engine.CreatePrefab ("MovingScore");
        movingScore.AddComponent<Text> ();
        movingScore.AddComponent<Animator> ().AddEvent ("Spawn", 0.5f, "AnimationComplete_Trigger");
        movingScore.AddComponent<MovingScoreController> ();
        GameObject bomb = Engine.CreatePrefab ("Bomb");
        bomb.AddComponent<Text> ().text = "BOMB! Press both buttons";
        GameObject coin = Engine.CreatePrefab ("Coin");
        coin.AddComponent<Text> ().text = "Coin";
        Animator coinAnimator = coin.AddComponent<Animator> ();
        coinAnimator.AddEvent ("Enabled", 0.2f, "Enabled_Event");
        coinAnimator.AddEvent ("Picked", 0.3f, "AnimationComplete_Event");
        coinAnimator.AddEvent ("Lost", 0.3f, "AnimationComplete_Event");
        coin.AddComponent<CoinController> ();
        // The pool lives on the managers object. Moving scores get 3 copies under
        // rootForMovingScore, while the bomb and the coin get 1 copy each under the HUD.
        Pool.ObjectsPool pool = s.game.gameObject.AddComponent<Pool.ObjectsPool> ();
        pool.pools = new Pool.ObjectsPool.PoolSettings[] {
            new Pool.ObjectsPool.PoolSettings { type = Pool.PoolType.Type_1, prefab = movingScore, parent = ui.rootForMovingScore, count = 3 },
            new Pool.ObjectsPool.PoolSettings { type = Pool.PoolType.Type_2, prefab = bomb, parent = hud, count = 1 },
            new Pool.ObjectsPool.PoolSettings { type = Pool.PoolType.Type_3, prefab = coin, parent = hud, count = 1 }
        };
    }

    private static void BuildMenu (GameScene s) {
        GameObject menu = Obj ("Menu", null);
        Toggle playTab = Obj ("PlayTab", menu).AddComponent<Toggle> ();
        Toggle mailTab = Obj ("MailTab", menu).AddComponent<Toggle> ();
        GameObject playPanel = Obj ("PlayPanel", menu);
        GameObject mailPanel = Obj ("MailPanel", menu, false);
        // This is set before any listener is added, so it runs no handler. The play panel is
        // already active and the mail panel was built inactive.
        playTab.isOn = true;
        // The two tabs exclude each other. Turning mail on shows mailPanel and sets playTab.isOn
        // to false. That runs this listener with false, which hides playPanel and changes nothing
        // more, so the calls do not loop.
        playTab.onValueChanged.AddListener ((bool on) => {
            playPanel.SetActive (on);
            if (on) {
                mailTab.isOn = false;
            }
        });
        mailTab.onValueChanged.AddListener ((bool on) => {
            mailPanel.SetActive (on);
            if (on) {
                playTab.isOn = false;
            }
        });
        // StartLevel runs on the GameController before StartNewLevel runs on the logic controller.
        Btn ("Play", playPanel, () => {
            s.game.StartLevel ();
            s.logic.StartNewLevel ();
        });
        string[] bonusSwitches = { "BonusAnswerTime", "BonusStartTime", "BonusMultiplier" };
        for (int i = 0; i < bonusSwitches.Length; i++) {
            // The bonus is declared inside the loop, so each lambda captures its own Bonus.
            // Capturing i instead would leave every toggle reading the value i has after the loop.
            BonusesController.Bonus bonus = s.bonuses.bonuses[i];
            Obj (bonusSwitches[i], playPanel).AddComponent<Toggle> ().onValueChanged.AddListener ((bool on) => bonus.activated = on);
        }
        // GameSetupController sits on the play tab's object and is handed that tab as its toggle.
        GameSetupController setup = playTab.gameObject.AddComponent<GameSetupController> ();
        setup.showGameSetupToggleButton = playTab;
        setup.hideWhenChallengeSelected = new GameObject[] { Label ("SetupNormal", playPanel, "Normal game").gameObject };
        GameObject setupChallenge = Obj ("SetupChallenge", playPanel);
        setup.showWhenChallengeSelected = new GameObject[] { setupChallenge };
        setup.creditentials = Label ("SetupFrom", setupChallenge);
        setup.avatar = Obj ("SetupAvatar", setupChallenge).AddComponent<Image> ();
        setup.target = Label ("SetupTarget", setupChallenge);
        setup.rewardMoney = Label ("SetupRewardMoney", setupChallenge);
        setup.rewardExperience = Label ("SetupRewardExperience", setupChallenge);

        s.challenges = s.game.gameObject.AddComponent<ChallengeController> ();
        s.challenges.challengeTypes = new ChallengeController.ChallengeTypeDescription[] {
            new ChallengeController.ChallengeTypeDescription { name = "Competition", descriptionLocalizationID = "game.challenge.type.competition" }
        };
        // Each entry must have two words split by one space. The first word gives shortName and
        // name, the second gives surname, and the avatar texture is named "bot_" plus the
        // lowercased first word. An entry with no space would throw at names[1].
        string[] bots = { "Anna Smirnova", "Boris Petrov", "Vera Ivanova", "Gleb Sokolov" };
        s.challenges.botsDescription = new ChallengeController.BotDescription[bots.Length];
        for (int i = 0; i < bots.Length; i++) {
            string[] names = bots[i].Split (' ');
            Texture2D texture = new Texture2D (64, 64);
            texture.name = "bot_" + names[0].ToLower ();
            // A bot's id is its index in the array, so reordering the entries changes the ids.
            s.challenges.botsDescription[i] = new ChallengeController.BotDescription {
                id = i, shortName = names[0], name = names[0], surname = names[1],
                avatar = Sprite.Create (texture, new Rect (0, 0, 64, 64), new Vector2 (0.5f, 0.5f))
            };
        }
        s.challenges.moneyPerMile = 400;
        s.challenges.experiencePerMile = 2000;
        s.challenges.callMessagesLocalizationID = new string[] { "game.challenge.call.1", "game.challenge.call.2", "game.challenge.call.3" };

        s.mail = menu.AddComponent<MailController> ();
        s.mail.contentRoot = Obj ("MailList", mailPanel);
        s.mail.btnPlay = playTab;
        s.mail.btnMail = mailTab;
        s.mail.messagesCountText = Label ("MailCount", menu);
        s.mail.buttonState = mailTab.gameObject.AddComponent<Animator> ();
        // The Challenge item is a prefab for MailController. Its Accept and Delete buttons get no
        // listeners here.
        GameObject item = Engine.CreatePrefab ("Challenge");
        ChallengeItemController c = item.AddComponent<ChallengeItemController> ();
        c.credidentials = Label ("From", item);
        c.avatar = Obj ("Avatar", item).AddComponent<Image> ();
        c.rewardMoney = Label ("RewardMoney", item);
        c.rewardExperience = Label ("RewardExperience", item);
        c.message = Label ("Message", item);
        c.missionDescription = Label ("Mission", item);
        c.missionTarget = Label ("Target", item);
        c.play = Btn ("Accept", item, null);
        c.del = Btn ("Delete", item, null);
        s.mail.challengePrefab = item;

        GameObject tutorial = Obj ("Tutorial", null);
        // The panel is shown while the tutorial is not completed, and the Help button is hidden
        // once it is completed. TutorialDone and Help call into the same TutorialController.
        TutorialController tc = tutorial.AddComponent<TutorialController> ();
        GameObject tutorialPanel = Obj ("TutorialPanel", tutorial);
        Label ("TutorialText", tutorialPanel, "Tap the side that the picture belongs to, or press z / x.");
        Btn ("TutorialDone", tutorialPanel, tc.CompleteTutorial);
        tc.showWhenNotCompleted = new GameObject[] { tutorialPanel };
        tc.hideWhenCompleted = new GameObject[] { Btn ("Help", tutorial, tc.StartTutorial).gameObject };
        Btn ("ResetAll", menu, s.game.ResetAll);
    }

    /// <summary>
    /// Info and Win get one OK button, while Confirm gets Yes and No.
    /// </summary>
    private static void BuildDialogs () {
        Dialog<InformationDialogController> ("Info", false);
        Dialog<ConfirmationDialogController> ("Confirm", true);
        Dialog<WinChallengeDialogController> ("Win", false);
    }

    private static void BuildVk (GameScene s) {
        GameObject root = Obj ("Vk", null);
        s.vk = root.AddComponent<VkApiController> ();
        VkInviteFriendsContoller invite = root.AddComponent<VkInviteFriendsContoller> ();
        s.vk.apiUrl = VkApi.VkSetts.ApiUrl;
        s.vk.privateKey = "q7Eu0mSw4IbP0mTlUb7N";
        s.vk.vkUrlToGame = "https://vk.com/app_game";
        s.vk.vkGames = new CommunitySettings { url = "https://vk.com/vkgames", groupId = "78616012", inviteMessageLocalizationID = "vk.community.vkgames.invite" };
        s.vk.thisGameComunity = new CommunitySettings { url = "https://vk.com/game_community", groupId = "152430009", inviteMessageLocalizationID = "vk.community.thisgame.invite" };
        s.vk.missionsIDs = new System.Collections.Generic.List<int> { 1, 3, 5 };
        // The login button is the only member of vkNotLogin, and the panel holding name, avatar
        // and logout is the only member of vkLoginSet. Which group shows depends on the login
        // state in VkApiController.
        GameObject login = Btn ("VkLogin", root, s.vk.LoginButton).gameObject;
        GameObject panel = Obj ("VkPanel", root);
        s.vk.vkNotLogin = new GameObject[] { login };
        s.vk.vkLoginSet = new GameObject[] { panel };
        s.vk.userNameAndSurname = Label ("VkName", panel);
        s.vk.avatar = new Image[] { Obj ("VkAvatar", panel).AddComponent<Image> () };
        Btn ("VkLogout", panel, s.vk.LogOutButton);
        Btn ("JoinVkGames", root, s.vk.OnVkGamesJoin);
        Btn ("JoinGameGroup", root, s.vk.OnVkThisGameGroupJoin);

        invite.inviteTextLocalizationID = "vk.invite.text";
        invite.confirmationCaptionLocalizationID = "vk.invite.confirm.caption";
        invite.confirmationMessageLocalizationID = "vk.invite.confirm.message";
        // Given to VkInviteFriendsContoller as the number of friends per request.
        invite.friendCountPrerRequest = 10;
        invite.uiSettings = new VkUISettings ();
        invite.uiSettings.content = Obj ("Friends", panel);
        // Each friend row holds an "Invite" label and an "Invited" label. The item controller
        // switches between them when the friend is invited.
        GameObject friend = Engine.CreatePrefab ("Friend");
        friend.AddComponent<Button> ();
        VkInviteFriendsItemController f = friend.AddComponent<VkInviteFriendsItemController> ();
        f.nameAndSurname = Label ("FriendName", friend);
        f.avatar = Obj ("FriendAvatar", friend).AddComponent<Image> ();
        f.hideWhenInvited = Label ("InviteHint", friend, "Invite").gameObject;
        f.showWhenInvited = Label ("Invited", friend, "Invited").gameObject;
        invite.uiSettings.elementPrefrab = friend;
        // This button prefab is given as continueBuildButtonPrefab, next to the friend row prefab
        // above.
        GameObject next = Engine.CreatePrefab ("LoadNext");
        next.AddComponent<Button> ();
        next.AddComponent<VkInviteFriendsLoadNextController> ();
        invite.uiSettings.continueBuildButtonPrefab = next;
    }

    #region Helpers
    /// <summary>
    /// Builds a root "&lt;name&gt;Dialog" with an inactive "&lt;name&gt;Panel" holding a caption, a
    /// message and buttons. The yes button is named "&lt;name&gt;Yes" when a No exists and
    /// "&lt;name&gt;OK" otherwise, for example "ConfirmYes" and "InfoOK". Without withNo, noButton
    /// is left unset.
    /// </summary>
    private static void Dialog<T> (string name, bool withNo) where T : DialogController<T> {
        GameObject root = Obj (name + "Dialog", null);
        T dialog = root.AddComponent<T> ();
        dialog.panel = Obj (name + "Panel", root, false);
        dialog.caption = Label (name + "Caption", dialog.panel);
        dialog.message = Label (name + "Message", dialog.panel);
        dialog.yesButton = Btn (withNo ? name + "Yes" : name + "OK", dialog.panel, null);
        if (withNo) {
            dialog.noButton = Btn (name + "No", dialog.panel, null);
        }
    }

    /// <summary>
    /// A null parent leaves the object at the root. The parent is set before deactivation, and
    /// active defaults to true, so most callers pass only a name and a parent.
    /// </summary>
    private static GameObject Obj (string name, GameObject parent, bool active = true) {
        GameObject go = new GameObject (name);
        if (parent != null) {
            go.transform.SetParent (parent.transform);
        }
        if (!active) {
            go.SetActive (false);
        }
        return go;
    }

    /// <summary>
    /// The text defaults to empty, and Program.Screen skips empty texts, so such labels show only
    /// after something writes to them.
    /// </summary>
    private static Text Label (string name, GameObject parent, string text = "") {
        Text label = Obj (name, parent).AddComponent<Text> ();
        label.text = text;
        return label;
    }

    /// <summary>
    /// With a null onClick the button has no listener, so clicking it does nothing until one is
    /// added.
    /// </summary>
    private static Button Btn (string name, GameObject parent, UnityAction onClick) {
        Button button = Obj (name, parent).AddComponent<Button> ();
        if (onClick != null) {
            button.onClick.AddListener (onClick);
        }
        return button;
    }

    private static AudioSource Sound (string name, GameObject parent) {
        return Obj (name, parent).AddComponent<AudioSource> ();
    }

    /// <summary>
    /// The localization ID is built from the name, for example "game.level.novice".
    /// </summary>
    private static ThisGameExperienceLevel Level (string name, int experience, int multiplyer, int minScore, int maxScore) {
        return new ThisGameExperienceLevel {
            name = name, experience = experience, bonusMultiplyer = multiplyer,
            levelNameLocalizationID = "game.level." + name, minScoreForChallenge = minScore, maxScoreForChallenge = maxScore
        };
    }

    /// <summary>
    /// The icon's name and the localization ID use the lowercased name, for example
    /// "game.category.animals". resourceFolderName keeps the original case, "Animals".
    /// </summary>
    private static CategoriesController.Category Category (string name) {
        Texture2D icon = new Texture2D (64, 64);
        icon.name = name.ToLower ();
        return new CategoriesController.Category {
            name = name, icon = icon, localizedNameID = "game.category." + name.ToLower (), resourceFolderName = name
        };
    }

    private static GameLogicController.BonusZone Zone (int rowCount, int multiplyer, float min, float max) {
        return new GameLogicController.BonusZone { rowCount = rowCount, bonusMultiplyer = multiplyer, fillAmountMin = min, fillAmountMax = max };
    }
    #endregion
}
