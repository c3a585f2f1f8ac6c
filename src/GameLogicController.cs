/*
 * Runs one level of a two-button picture game, where each picture belongs to the category on the
 * left or the right button. PrepareNewLevel picks two categories, loads their sprites, resets
 * time, score and bonus state, and deals the first picture. StartNewLevel then switches logicState
 * to InGame, and from that point Update drains the timer. A press is judged against
 * validAnswerButton in the normal modes, or as a press of two different buttons in bomb mode, and
 * the outcome feeds ManageScore, ManageTime and ManageBonus. Input stays blocked after a
 * normal-mode press until an animation event calls OnAnimationCompleted_Event, which rolls the
 * mode of the next round. When the timer falls below zero, GameOver flags the state and Update
 * runs the end-of-level coroutine, which reports experience and fires onLevelCompleted.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GameLogic;
using SmartLocalization;

/// <summary>
/// Main logic of game
/// </summary>
public class GameLogicController : Singleton<GameLogicController> {
    //
    // Settings
    //
    public GameSettings gameSettings;
    public BombModeSettings bombModeSettings;
    public UiElements uiElements;
    public Sounds sounds;
    /// <summary>
    /// bonusZones must hold at least one zone, because its last element is indexed directly. The
    /// rowCount values are read as cumulative streak thresholds, so they are expected in ascending
    /// order.
    /// </summary>
    public BonusZoneSettings bonusZoneSettings;

    //
    // Events
    //

    /// <summary>
    /// Called when level completed and corresponding dialog closed
    /// </summary>
    public delegate void OnLevelCompled ();
    /// <summary>
    /// Event proxy for OnLevelCompled
    /// </summary>
    public OnLevelCompled onLevelCompleted = null;
    /// <summary>
    /// Called when new level started
    /// </summary>
    public delegate void OnLevelStarted ();
    /// <summary>
    /// Event proxy for OnLevelStarted
    /// </summary>
    public OnLevelStarted onLevelStarted = null;

    //
    // Variables
    //
    private GameMode prevGameMode = GameMode.MODE_None;

    // Configurations
    private CategoriesController.Category category1;
    private CategoriesController.Category category2;
    /// <summary>
    /// Both arrays are filled by LoadCategoryTexture from Resources, and each is set to null when
    /// its folder yields no sprites.
    /// </summary>
    private Sprite[] category1Sprites;
    private Sprite[] category2Sprites;

    // Working variables
    private Buttons validAnswerButton;
    private int stepsCounter;
    /// <summary>
    /// None means idle, and InGame enables the timer and input. GameOver lasts for one Update and
    /// then returns to None.
    /// </summary>
    private GameController.LogicStates logicState;
    private float currentTime;
    /// <summary>
    /// Set by each normal-mode press and by GameOver. It is cleared only by PrepareNewLevel and
    /// OnAnimationCompleted_Event, so only one press is judged per normal round.
    /// </summary>
    private bool blockControls;
    /// <summary>
    /// Index of the current picture within the sprite array of validAnswerButton's side.
    /// </summary>
    private int randID;

    // Game Mode
    private GameMode gameMode;
    /// <summary>
    /// The level's base multiplier comes from experience and the Type_3 bonus.
    /// _currentBonusMultiplyer adds the bonus of the active zone on top of it.
    /// </summary>
    private int _bonusMultiplyerOnStart;
    private int _currentBonusMultiplyer;
    /// <summary>
    /// Full timer length for this level. currentTime is clamped to it, and the timer fill is
    /// measured against it.
    /// </summary>
    private float _startTime;

    // Bomb Mode
    private float bombTimer;
    /// <summary>
    /// Holds the first button pressed in a bomb round, and BUTTON_None until then.
    /// </summary>
    private Buttons bombButtonKey;
    /// <summary>
    /// Guards BombDeactivated and BombExplode, so that only one of them handles a given bomb.
    /// </summary>
    private bool isBombUsed;
    private GameObject bombObject;

    // Bonus zones
    private int bonusZoneID;
    /// <summary>
    /// Counts correct answers in the current streak, capped at the last zone's rowCount.
    /// bonusZoneID is the index into bonusZones that this count reaches.
    /// </summary>
    private int bonusRowCount;
    private bool isBonusType_1Activated;
    private float bonusType_1Value;

    // Coin
    private CoinController coinController;

    //
    // Public methods
    //

    /// <summary>
    /// Minimal value for clamping timer UI
    /// </summary>
    public float minUiTimerClampValue = 0.134f;
    /// <summary>
    /// Maximum value for clamping timer UI
    /// </summary>
    public float maxUiTimerClampValue = 0.866f;
    //
    // MonoBehaviour
    //

    private void Start () {
        // The buttons stay non-interactive until PrepareNewLevel enables them.
        ControlUIButtons (false);
    }

    private void Update () {
        if (logicState == GameController.LogicStates.None) {
            return;
        }

        if (logicState == GameController.LogicStates.GameOver) {
            // Dropping to None before starting the coroutine means it starts only once. Update
            // then idles until StartNewLevel sets InGame again.
            logicState = GameController.LogicStates.None;
            StartCoroutine (ResetLevelAfterDelay ());
        } else if (logicState == GameController.LogicStates.InGame) {
            // ManageTime adds its argument as given, so the timer drains only when fadeTime is
            // negative. Scaling by deltaTime makes fadeTime a rate per second.
            ManageTime (gameSettings.fadeTime * Time.deltaTime);
            UpdateTimerUIGradients ();

            // logicState is checked again because the ManageTime call above can end the game in
            // this same frame.
            if (logicState == GameController.LogicStates.InGame && gameMode == GameMode.MODE_Bomb) {
                UpdateBombMode ();
            }
        }

        // Keyboard debug feature
        if (Input.GetKeyDown ("x")) {
            RightButtonPressed_UI ();
        }
        if (Input.GetKeyDown ("z")) {
            LeftButtonPressed_UI ();
        }
    }

    /// <summary>
    /// Resets the level after delay.
    /// </summary>
    /// <returns>Delay.</returns>
    private IEnumerator ResetLevelAfterDelay () {
        // After a one-second pause, the game-over group is passed to
        // Common.ControlGameObjectsGroup with true.
        yield return new WaitForSeconds (1);
        Common.ControlGameObjectsGroup (ref uiElements.showWhenGameOver, true);

        Singleton<ScoreAndCurrencyController>.Instance.LevelEnded ();

        // Experience is the score plus ten per unit of currency. For example, a score of 25 with 3
        // currency gives 25 + 30 = 55.
        int levelExp = Singleton<ScoreAndCurrencyController>.Instance.GetLevelScore() + Singleton<ScoreAndCurrencyController>.Instance.GetLevelCurrency() * 10;

        // Add information to player experience
        Singleton<ExperienceController<ThisGameExperienceLevel>>.Instance.LevelCompleted (levelExp);
        // Call event
        if (onLevelCompleted != null) {
            // The event fires here, at the end of the coroutine, one second after the game ended.
            onLevelCompleted ();
        }
    }

    #region Public methods
    /// <summary>
    /// Works with game logic when bomb mode ON
    /// </summary>
    private void UpdateBombMode () {
        // Once the bomb has been defused or has exploded, its timer stops advancing.
        if (isBombUsed) {
            return;
        }
        bombTimer += Time.deltaTime;
        // The comparison is strictly greater. With timeToReact 2, the bomb explodes in the first
        // frame that takes bombTimer past 2.
        if (bombTimer > bombModeSettings.timeToReact) {
            BombExplode ();
        }
    }

    /// <summary>
    /// Called when left button on screen was pressed
    /// </summary>
    public void LeftButtonPressed_UI () {

        // Presses outside InGame are ignored, including those during the game-over frame and the
        // delay that follows.
        if (logicState != GameController.LogicStates.InGame) {
            return;
        }

        Buttons pressedButton = Buttons.BUTTON_Left;

        if (gameMode == GameMode.MODE_Normal || gameMode == GameMode.MODE_NormalWithCoin) {
            ButtonPressedInNormalMode (pressedButton);
        } else if (gameMode == GameMode.MODE_Bomb) {
            ButtonPressedInBombMode (pressedButton);
        }
    }
    /// <summary>
    /// Called when right button on screen was pressed
    /// </summary>
    public void RightButtonPressed_UI () {

        if (logicState != GameController.LogicStates.InGame) {
            return;
        }
        Buttons pressedButton = Buttons.BUTTON_Right;
        if (gameMode == GameMode.MODE_Normal || gameMode == GameMode.MODE_NormalWithCoin) {
            ButtonPressedInNormalMode (pressedButton);
        } else if (gameMode == GameMode.MODE_Bomb) {
            ButtonPressedInBombMode (pressedButton);
        }
    }

    /// <summary>
    /// Works with game logic when button pressed in bomb mode
    /// </summary>
    /// <param name="buttonPressed">Button pressed</param>
    private void ButtonPressedInBombMode (Buttons buttonPressed) {
        // The first press only arms the bomb; defusing needs a later press of the other button.
        // Left then Left leaves the bomb ticking, while Left then Right defuses it.
        if (bombButtonKey == Buttons.BUTTON_None) {
            bombButtonKey = buttonPressed;
        } else if (bombButtonKey != buttonPressed) {
            BombDeactivated ();
        }
    }

    /// <summary>
    /// Works with game logic when button presssed in normal mode
    /// </summary>
    /// <param name="buttonPressed">Button pressed</param>
    private void ButtonPressedInNormalMode (Buttons buttonPressed) {
        // A normal round accepts one press. Later presses are dropped until
        // OnAnimationCompleted_Event clears the flag.
        if (blockControls) {
            return;
        }

        blockControls = true;
        bool isNormalWithCoinMode = gameMode == GameMode.MODE_NormalWithCoin;

        // On a wrong side, removeValue is added to the timer and the streak loses two zones. In
        // coin mode the coin is also reported lost.
        if (validAnswerButton != buttonPressed) {
            ManageTime (gameSettings.removeValue);
            ManageBonus (false);
            uiElements.displayCorrectAnswer.SetTrigger ("no");
            sounds.no.Play ();
            if (isNormalWithCoinMode) {
                coinController.CoinLost ();
            }
        } else {
            // ManageBonus runs before ManageScore so that the score uses the multiplier of any
            // zone just reached. For example, a base of 2 plus a new zone bonus of 1 scores 3
            // points.
            ManageBonus (true);
            ManageScore (1 * _currentBonusMultiplyer);
            if (isNormalWithCoinMode) {
                Singleton<ScoreAndCurrencyController>.Instance.AddCurrentCurrency (1);
            }
            // When the Type_1 bonus is active, its value replaces addValue rather than adding to
            // it.
            float timeToAdd = isBonusType_1Activated ? bonusType_1Value : gameSettings.addValue;
            ManageTime (timeToAdd);
            uiElements.displayCorrectAnswer.SetTrigger ("yes");
            sounds.yes.Play ();
            if (isNormalWithCoinMode) {
                coinController.CoinPicked ();
            }
        }
    }

    private float TimeToUILerpTime () {

        // InverseLerp clamps the result to 0..1, so a currentTime below zero or above _startTime
        // maps to the ends.
        float lerpFactor = Mathf.InverseLerp (0, _startTime, currentTime);

        // With _startTime 10 and currentTime 5 the factor is 0.5. With the default bounds this
        // gives 0.134 + 0.5 × 0.732 = 0.5.
        return Mathf.Lerp (minUiTimerClampValue, maxUiTimerClampValue, lerpFactor);
    }

    /// <summary>
    /// Updates the level gradients correspondigly to timer
    /// </summary>
    private void UpdateTimerUIGradients () {
        float timerClamped = TimeToUILerpTime ();
        uiElements.timerGradientLeft.fillAmount = timerClamped;
        uiElements.timerGradientRight.fillAmount = timerClamped;
    }

    /// <summary>
    /// Adds new score to player, and display this score
    /// </summary>
    /// <param name="newScore">New score</param>
    private void ManageScore (int newScore, string secondLine = "") {

        // The increment is added to the shared controller first. The label then shows the level
        // total read back from it, not the increment.
        Singleton<ScoreAndCurrencyController>.Instance.AddScore (newScore);
        uiElements.score.text = Singleton<ScoreAndCurrencyController>.Instance.GetLevelScore ().ToString ();

        // The floating label shows the increment on its first line and secondLine below it. For
        // example, 3 with no second line becomes "3" followed by an empty line.
        string text = string.Format ("{0}\n{1}", newScore, secondLine);
        MovingScoreController.Spawn (text);
    }

    /// <summary>
    /// Change current time correspondignly with timeValue. 
    /// Also called GameOver when time &lt; 0
    /// </summary>
    /// <param name="timeValue">Time value.</param>
    private void ManageTime (float timeValue) {
        if (logicState != GameController.LogicStates.InGame) {
            return;
        }

        currentTime += timeValue;
        // Gains cannot push the timer above the level's starting amount.
        if (currentTime > _startTime) {
            currentTime = _startTime;
        }

        // The check is strictly below zero, so a timer of exactly 0 keeps the level running.
        if (currentTime < 0) {
            GameOver ();
        }

        // The timer fill is redrawn at once, so time jumps from answers show in the same frame.
        UpdateTimerUIGradients ();
    }

    #region Bonus zone
    /// <summary>
    /// Change game mode settings
    /// </summary>
    /// <param name="isValidAnswer">If picked right answer - true, else false</param>
    private void ManageBonus (bool isValidAnswer) {
        if (isValidAnswer) {
            bonusRowCount++;
            // Capping the streak at the last zone's rowCount lets the last bar fill and then stay
            // full.
            if (bonusRowCount > bonusZoneSettings.bonusZones[bonusZoneSettings.bonusZones.Length - 1].rowCount) {
                bonusRowCount = bonusZoneSettings.bonusZones[bonusZoneSettings.bonusZones.Length - 1].rowCount;
            }

            int newZone = 0;
            // The zone equals the number of thresholds reached, checking every zone except the
            // last. With rowCounts 3, 6, 10, streaks 0–2 fall in zone 0, 3–5 in zone 1, and 6 or
            // more in zone 2.
            for (int i = 0; i < bonusZoneSettings.bonusZones.Length - 1; i++) {
                if (bonusZoneSettings.bonusZones[i].rowCount <= bonusRowCount) {
                    newZone++;
                }
            }

            // The level-up sound and trigger play only when the zone index actually changes.
            if (bonusZoneID != newZone) {
                // Zone changed
                sounds.comboLevelUp.Play ();
                bonusZoneSettings.getNewBonusLevel.SetTrigger ("BonusLevelUp");
            }

            bonusZoneID = newZone;

            BonusUpdate ();
        } else {
            // A miss drops two zones, floored at 0, and sets the streak to the threshold where the
            // new zone starts. With rowCounts 3, 6, 10, 15, a miss in zone 3 leaves zone 1 with a
            // streak of 3.
            bonusZoneID -= 2;
            if (bonusZoneID < 0) {
                bonusZoneID = 0;
            }

            if (bonusZoneID == 0) {
                bonusRowCount = 0;
            } else if (bonusZoneID == bonusZoneSettings.bonusZones.Length - 1) {
                bonusRowCount = bonusZoneSettings.bonusZones[bonusZoneSettings.bonusZones.Length - 2].rowCount;
            } else {
                bonusRowCount = bonusZoneSettings.bonusZones[bonusZoneID - 1].rowCount;
            }

            // The trigger name carries the new zone index, for example MultiplierFade_x1. The bar
            // is redrawn later by OnBonusFadeAnimationComplete_Event, not here.
            string animationTrigger = string.Format ("MultiplierFade_x{0}", bonusZoneID);
            bonusZoneSettings.loseBonusAnimator.SetTrigger (animationTrigger);
        }

        // The multiplier is the level base plus the zone bonus. A base of 2 in a zone with
        // bonusMultiplyer 1 shows "x3".
        _currentBonusMultiplyer = _bonusMultiplyerOnStart + bonusZoneSettings.bonusZones[bonusZoneID].bonusMultiplyer;
        uiElements.currentBonusMultiplyer.text = FormatBonusMultiplyer (_currentBonusMultiplyer);
    }

    /// <summary>
    /// Must connect this callback to animation fade bonus left
    /// </summary>
    public void OnBonusFadeAnimationComplete_Event () {
        BonusUpdate ();
    }

    /// <summary>
    /// Updates data in bonus UI element correspondigly with bonus zoneID and rowcount
    /// </summary>
    private void BonusUpdate () {

        BonusZone bonusZone = bonusZoneSettings.bonusZones[0];
        int currCount = 0;
        int totalRowCount = 0;

        // The fill shows progress within the current zone. Zone 0 counts from 0, middle zones
        // count from the previous threshold, and the last zone counts from 0 up to its own
        // rowCount.
        if (bonusZoneID == 0) {
            bonusZone = bonusZoneSettings.bonusZones[0];
            currCount = bonusRowCount;
            totalRowCount = bonusZoneSettings.bonusZones[0].rowCount;
        } else if (bonusZoneID == bonusZoneSettings.bonusZones.Length - 1) {
            bonusZone = bonusZoneSettings.bonusZones[bonusZoneSettings.bonusZones.Length - 1];
            currCount = bonusRowCount;
            totalRowCount = bonusZoneSettings.bonusZones[bonusZoneSettings.bonusZones.Length - 1].rowCount;
        } else {
            bonusZone = bonusZoneSettings.bonusZones[bonusZoneID];
            // For example, with rowCounts 3, 6, 10 and a streak of 4 in zone 1, the ratio is (4 −
            // 3) / (6 − 3) = 1/3 of the way from fillAmountMin to fillAmountMax.
            currCount = bonusRowCount - bonusZoneSettings.bonusZones[bonusZoneID - 1].rowCount;
            totalRowCount = bonusZone.rowCount - bonusZoneSettings.bonusZones[bonusZoneID - 1].rowCount;
        }

        // Mathf.Lerp clamps the ratio to 0..1 before mapping it into the zone's fill range.
        float fillLerp = Mathf.Lerp (bonusZone.fillAmountMin, bonusZone.fillAmountMax, (float) currCount / totalRowCount);
        uiElements.leftBonusMultiplyer.fillAmount = fillLerp;
        uiElements.rightBonusMultiplyer.fillAmount = fillLerp;
    }

    /// <summary>  
    /// Goes to GameOver logic
    /// </summary>
    private void GameOver () {
        // GameOver only sets the state. Update picks it up on the next frame and starts the
        // end-of-level coroutine.
        logicState = GameController.LogicStates.GameOver;
        blockControls = true;
    }
    #endregion

    #endregion

    #region Public methods
    /// <summary>
    /// Activates animation for first start game
    /// </summary>
    public void StartNewLevel () {
        // This is kept separate from PrepareNewLevel, so the timer and input stay idle until it is
        // called.
        logicState = GameController.LogicStates.InGame;
    }
    #endregion

    #region Level management
    /// <summary>
    /// Prepares new level for playing
    /// </summary>
    public void PrepareNewLevel () {

        ///
        /// Reseting UI
        /// 
        Common.ControlGameObjectsGroup (ref uiElements.showWhenGameOver, false);

        ///
        //// Getting categories
        ///
        category1 = Singleton<CategoriesController>.Instance.GetRandomCathegory (string.Empty);
        category2 = Singleton<CategoriesController>.Instance.GetRandomCathegory (category1.name);

        ControlUIButtons (true);

        Vector2 imagePivot = new Vector2 (0.5f, 0.5f);

        // Each button's sprite covers the whole icon texture and uses a centred pivot.
        Rect category1ImageRect = new Rect (0, 0, category1.icon.width, category1.icon.height);
        // Preparing left button
        uiElements.leftButtonImage.sprite = Sprite.Create (category1.icon, category1ImageRect, imagePivot);
        for (int i = 0; i < uiElements.leftCategoryText.Length; i++) {
            // Every label bound to a side receives the same localized category name.
            uiElements.leftCategoryText[i].text = LanguageManager.Instance.GetTextValue (category1.localizedNameID);
        }

        Rect category2ImageRect = new Rect (0, 0, category2.icon.width, category2.icon.height);
        // Preparing right button
        uiElements.rightButtonImage.sprite = Sprite.Create (category2.icon, category2ImageRect, imagePivot);
        for (int i = 0; i < uiElements.rightCategoryText.Length; i++) {
            uiElements.rightCategoryText[i].text = LanguageManager.Instance.GetTextValue (category2.localizedNameID);
        }

        // Loading sprites for categories
        LoadCategoryTexture (category1, ref category1Sprites);
        // SetupNormalGameMode below draws from both arrays, so each category folder needs at least
        // one sprite.
        LoadCategoryTexture (category2, ref category2Sprites);

        // Getting valult manager info
        _startTime = gameSettings.startTime;
        // The Type_2 bonus lengthens the whole timer. For example, startTime 30 plus a bonus of 5
        // gives 35, which is also the cap.
        if (Singleton<BonusesController>.Instance.IsActivated (BonusesController.BonusType.Type_2)) {
            _startTime += Singleton<BonusesController>.Instance.GetBonusValue (BonusesController.BonusType.Type_2);
        }

        // Each level begins with a full timer.
        currentTime = _startTime;

        // Telling statistics controller that level started
        Singleton<ScoreAndCurrencyController>.Instance.LevelStarted (0);
        uiElements.score.text = "0";

        blockControls = false;

        // Setting up bonus
        bonusRowCount = 0;
        // The streak and zone are reset before the empty bar is drawn.
        bonusZoneID = 0;
        BonusUpdate ();

        // Take bonus from experience
        _bonusMultiplyerOnStart = Singleton<ExperienceController<ThisGameExperienceLevel>>.Instance.GetCurrentProgressStep ().bonusMultiplyer;
        if (Singleton<BonusesController>.Instance.IsActivated (BonusesController.BonusType.Type_3)) {
            int addMultiplyer = (int) Singleton<BonusesController>.Instance.GetBonusValue (BonusesController.BonusType.Type_3);
            // A Type_3 bonus replaces a base of 1 but adds to any other base. A bonus of 2 gives
            // x2 from a base of 1, and x4 from a base of 2.
            if (_bonusMultiplyerOnStart == 1) {
                _bonusMultiplyerOnStart = addMultiplyer;
            } else {
                _bonusMultiplyerOnStart += addMultiplyer;
            }

        }
        // The label shows only the base here. _currentBonusMultiplyer is first set by ManageBonus
        // on the first judged answer.
        uiElements.currentBonusMultiplyer.text = FormatBonusMultiplyer (_bonusMultiplyerOnStart);

        isBonusType_1Activated = Singleton<BonusesController>.Instance.IsActivated (BonusesController.BonusType.Type_1);
        // The value is read even when the bonus is inactive, but it is used only while
        // isBonusType_1Activated is true.
        bonusType_1Value = Singleton<BonusesController>.Instance.GetBonusValue (BonusesController.BonusType.Type_1);

        // The first round is always plain normal mode. If the previous level ended in a bomb
        // round, prevGameMode is Bomb at this point, so that bomb object is returned to the pool.
        SetupNormalGameMode (false);

        // Broadcasting event
        if (onLevelStarted != null) {
            onLevelStarted ();
        }

        // The challenge block is shown only when a challenge is selected, and its labels are
        // refreshed only in that case.
        uiElements.challengeModeBlock.SetActive (Singleton<ChallengeController>.Instance.IsChallengeSelected ());
        if (Singleton<ChallengeController>.Instance.IsChallengeSelected ()) {
            ChallengeController.ChallengeDescription challenge = Singleton<ChallengeController>.Instance.GetCurrentSelectedChallenge ();
            ChallengeController.UserDescription from = Singleton<ChallengeController>.Instance.GetUser (challenge.fromID);
            uiElements.creditentials.text = string.Format ("{0} {1}", from.name, from.surname);
            uiElements.avatar.sprite = from.avatar;
            uiElements.target.text = challenge.challengeTarget.ToString ();
        }
    }

    private string FormatBonusMultiplyer (int bonusMultiplyer) {
        // For example, 3 becomes "x3".
        return string.Format ("x{0}", bonusMultiplyer);
    }

    /// <summary>
    /// Controls buttons interactivity
    /// </summary>
    /// <param name="isInteractive">If set to <c>true</c>, buttons IS inteactive.</param>
    private void ControlUIButtons (bool isInteractive) {

        uiElements.leftButton.interactable = isInteractive;
        uiElements.rightButton.interactable = isInteractive;
    }

    private void LoadCategoryTexture (CategoriesController.Category category, ref Sprite[] categoryTextures) {
        // rootPath and the folder name are joined directly, with no separator added between them.
        string fullPath = Singleton<CategoriesController>.Instance.rootPath + category.resourceFolderName;

        categoryTextures = Resources.LoadAll<Sprite> (fullPath);

        // A load that finds nothing is logged, and the array is stored as null rather than as an
        // empty array.
        if (categoryTextures.Length == 0) {
            Debug.LogError (string.Format ("Can't load sprites for category {0}", category.name));
            categoryTextures = null;
            return;
        }
    }

    /// <summary>
    /// Caching some of parameters for gamemode = Normal
    /// Must call once before start using normal mode
    /// </summary>
    private void SetupNormalGameMode (bool isCoinMode) {
        // Recording the previous mode is what lets a bomb left from a bomb round be returned to
        // the pool below.
        SwitchGameMode (isCoinMode ? GameMode.MODE_NormalWithCoin : GameMode.MODE_Normal);

        Sprite sprite = null;

        //
        // ReInit some of variable and UI elements
        //
        if (prevGameMode == GameMode.MODE_Bomb) {
            uiElements.centerImage.gameObject.SetActive (true);
            Singleton<Pool.ObjectsPool>.Instance.Return (bombObject);
        }

        bool isNeedToRandom = true;
        int newRandID = 0;
        bool isFirstCategory = false;
        Buttons newButton = Buttons.BUTTON_None;

        // The draw repeats while it matches the previous picture on both side and index, so one
        // picture never appears twice in a row. A pick on the other side always ends the loop.
        do {
            // Range(0, 50) yields 0 to 49, of which 25 are even, so each side is chosen with equal
            // odds.
            isFirstCategory = UnityEngine.Random.Range (0, 50) % 2 == 0;
            newRandID = isFirstCategory ? UnityEngine.Random.Range (0, category1Sprites.Length) : UnityEngine.Random.Range (0, category2Sprites.Length);
            newButton = isFirstCategory ? Buttons.BUTTON_Left : Buttons.BUTTON_Right;

            isNeedToRandom = validAnswerButton == newButton && newRandID == randID;
        } while (isNeedToRandom);

        randID = newRandID;
        validAnswerButton = newButton;
        sprite = isFirstCategory ? category1Sprites[randID] : category2Sprites[randID];

        // Apply new sprites
        uiElements.centerImage.sprite = sprite;

        if (isCoinMode) {
            // In coin mode a pooled coin object is taken, and its CoinController is kept so the
            // answer can report the coin as picked or lost.
            GameObject coinPoolInstance = Singleton<Pool.ObjectsPool>.Instance.Give (Pool.PoolType.Type_3);
            coinController = coinPoolInstance.GetComponent <CoinController> ();
        }
    }

    /// <summary>
    /// Setups bomb game mode
    /// </summary>
    private void SetupBombGameMode () {
        SwitchGameMode (GameMode.MODE_Bomb);
        // The centre picture is hidden while the pooled bomb object is shown. The timer, used flag
        // and first key are then reset for the new bomb.
        uiElements.centerImage.gameObject.SetActive (false);
        bombObject = Singleton<Pool.ObjectsPool>.Instance.Give (Pool.PoolType.Type_2);
        bombObject.transform.localScale = Vector3.one;
        bombTimer = 0.0f;
        isBombUsed = false;
        bombButtonKey = Buttons.BUTTON_None;
    }
    #endregion

    #region Mode management public methods
    /// <summary>
    /// It must be attached to "AnimationComplete' event on end of animation transition between scores
    /// </summary>
    public void OnAnimationCompleted_Event () {
        // Apart from PrepareNewLevel, this is the only place that re-enables input, and it is the
        // only caller of SelectGameMode, so every round ends through this event.
        blockControls = false;
        SelectGameMode ();
    }

    #endregion

    #region Mode Management local methods
    /// <summary>
    /// Correctly select game mode and setup new settings
    /// </summary>
    private void SelectGameMode () {
        // No new round is dealt once the level has ended or before it has started.
        if (logicState == GameController.LogicStates.GameOver || logicState == GameController.LogicStates.None) {
            return;
        }

        // Comparing Lerp(0, 50, chance) with a uniform draw from 0 to 50 makes the probability
        // roughly equal to chance. For example, chanceToSpawn 0.2 gives 10 > r, about one round in
        // five.
        bool isBombMode = Mathf.Lerp (0, 50, bombModeSettings.chanceToSpawn) > UnityEngine.Random.Range (0.0f, 50.0f);

        // A bomb round is never followed by another bomb; in that case the roll falls through to
        // normal mode.
        if (isBombMode && gameMode != GameMode.MODE_Bomb) {
            SetupBombGameMode ();
        } else {
            bool isCoinMode = Mathf.Lerp (0, 50, gameSettings.chanceToCoinSpawn) > UnityEngine.Random.Range (0.0f, 50.0f);
            // No coins twice in a row
            isCoinMode = isCoinMode && gameMode != GameMode.MODE_NormalWithCoin;
            SetupNormalGameMode (isCoinMode);
        }
    }

    /// <summary>
    /// Called when bomb was DEactivated
    /// </summary>
    private void BombDeactivated () {
        if (isBombUsed) {
            return;
        }
        isBombUsed = true;
        uiElements.displayCorrectAnswer.SetTrigger ("yes");
        sounds.yes.Play ();
        // A defused bomb scores a flat scoreToAdd with no multiplier. ManageBonus then grows the
        // streak as it does for a correct answer.
        ManageScore (bombModeSettings.scoreToAdd);
        ManageTime (bombModeSettings.timeToAdd);
        ManageBonus (true);
    }

    /// <summary>
    /// Called when bomb explode by timer
    /// </summary>
    private void BombExplode () {
        if (isBombUsed) {
            return;
        }
        isBombUsed = true;
        uiElements.displayCorrectAnswer.SetTrigger ("no");
        bombModeSettings.bombActivatedAnimation.SetTrigger ("BombExplode");
        // An explosion counts as a miss, costing two zones, and timeToRemove is added to the timer
        // as given.
        ManageBonus (false);
        sounds.bombExplode.Play ();
        ManageTime (bombModeSettings.timeToRemove);
    }
    #endregion

    #region Utils
    private void SwitchGameMode (GameMode newGameMode) {
        // The previous mode is saved first so that SetupNormalGameMode can clean up after a bomb
        // round.
        prevGameMode = gameMode;
        gameMode = newGameMode;
    }
    #endregion

    /// <summary>
    /// Game configuration settings
    /// </summary>
    [System.Serializable]
    public struct GameSettings {
        /// <summary>
        /// startTime is the full timer. fadeTime is added per second while playing, and addValue or
        /// removeValue is added on a correct or wrong answer.
        /// </summary>
        public float startTime;
        public float fadeTime;
        public float addValue;
        public float removeValue;
        /// <summary>
        /// The chance is rolled per normal round with the same Lerp comparison as bombs, and a coin
        /// round is never followed by another.
        /// </summary>
        [Range (0.0f, 1.0f)] public float chanceToCoinSpawn;
    }

    /// <summary>
    /// UI elements that must be connected to scene
    /// </summary>
    [System.Serializable]
    public struct UiElements {
        public Button leftButton;
        public Image leftButtonImage;
        public Text[] leftCategoryText;

        public Button rightButton;
        public Image rightButtonImage;
        public Text[] rightCategoryText;

        public Image timerGradientLeft;
        public Image timerGradientRight;

        public Image centerImage;

        public Animator displayCorrectAnswer;

        public Text score;
        public GameObject rootForMovingScore;

        public Image leftBonusMultiplyer;
        public Image rightBonusMultiplyer;
        public Text currentBonusMultiplyer;

        public Animator buttonsHint;

        /// <summary>
        /// This group is turned off by PrepareNewLevel and on one second after game over.
        /// </summary>
        public GameObject[] showWhenGameOver;
        public GameObject challengeModeBlock;

        /// <summary>
        /// Challenge data specific
        /// </summary>
        public Text creditentials;
        public Image avatar;
        public Text target;
    }

    /// <summary>
    /// Sounds that must be connected to scene
    /// </summary>
    [System.Serializable]
    public struct Sounds {
        public AudioSource yes;
        public AudioSource no;
        public AudioSource bombExplode;
        public AudioSource comboLevelUp;
    }

    /// <summary>
    /// This is it a button enum, no comments ;)
    /// </summary>
    private enum Buttons {
        /// <summary>
        /// BUTTON_None marks that no choice has been made yet, for example before the first press
        /// of a bomb round.
        /// </summary>
        BUTTON_None = 0,
        BUTTON_Left = 1,
        BUTTON_Right = 2
    }

    private enum GameMode {
        MODE_Normal = 0,
        MODE_NormalWithCoin = 1,
        MODE_Bomb = 2,
        MODE_Coins = 3,
        /// <summary>
        /// Used only as the initial value of prevGameMode.
        /// </summary>
        MODE_None = 4
    }

    [System.Serializable]
    public class BonusZone {
        /// <summary>
        /// rowCount is the cumulative streak a player needs to reach this zone, and the last zone's
        /// value also caps the streak.
        /// </summary>
        [Tooltip ("Rotation for right side, for left side will calculated automatically")]
        public int rowCount;
        /// <summary>
        /// Added to the level's base multiplier while the streak is in this zone.
        /// </summary>
        public int bonusMultiplyer;
        /// <summary>
        /// Bounds of the bar fill while the streak moves through this zone.
        /// </summary>
        [Range (0.0f, 1.0f)] public float fillAmountMin;
        [Range (0.0f, 1.0f)] public float fillAmountMax;
    }

    [System.Serializable]
    public struct BombModeSettings {
        /// <summary>
        /// Seconds a bomb round allows before BombExplode fires.
        /// </summary>
        public float timeToReact;
        public int scoreToAdd;
        public float timeToRemove;
        public float timeToAdd;
        [Range (0.0f, 1.0f)] public float chanceToSpawn;
        public Animator bombActivatedAnimation;
    }

    [System.Serializable]
    public class BonusZoneSettings {
        public Animator loseBonusAnimator;
        public Animator getNewBonusLevel;
        public BonusZone[] bonusZones;
    }
}
