/*
 * Runs one round of the stacking game and the menus around it. Start restores saved coins, the
 * planet setting and tutorial flags. Update raises difficulty, detects the end of the round and
 * keeps the shop, tutorial and coin widgets in step with SaveManager every frame, while the public
 * methods are entry points for UI and animation callbacks. The isPaused flag is shared by play,
 * tutorials and menus: tutorial steps set it, and GameOver sets it so the end of a round runs
 * once. Planet swipes go through settingNumber and a small queue, so swipes made during a camera
 * animation play afterwards in order.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Collections;

public class Gameplay : BaseSceneManager<Gameplay> {

    /// <summary>
    /// Starts true, so nothing counts as play until Play clears it; Update shows the menu overlays
    /// only while it is set.
    /// </summary>
    private bool isPaused = true;
    /// <summary>
    /// Static, so it survives scene reloads. It is true only for the first load and after
    /// RestartWithIntro; Start reads it once and then clears it.
    /// </summary>
    private static bool showIntro = true;
    private int score = 0;
    /// <summary>
    /// Number of coins already granted for this round's score, so ScoreEarned pays only the
    /// difference.
    /// </summary>
    private int scoreAwarded = 0;

    /// <summary>
    /// Cached result of coins &gt;= skinPrice. Update replays the green or red planet animation
    /// only when this value changes, not on every frame.
    /// </summary>
    private bool enoughForSkin = false;

    private bool tutorialNeedToSwipeLeft = true;
    private bool tutorialNeedToSwipeRight = true;
    private bool tutorialNeedToTap = true;
    private bool tutorialNeedToExplainBorder = true;
    /// <summary>
    /// Gift amount chosen in GameOver and kept until GiftReward pays it.
    /// </summary>
    private int giftValue = 0;

    /// <summary>
    /// Set by ToSettings and cleared by FromSettings, which lets Escape close the settings panel.
    /// </summary>
    private bool inSettings = false;

    [SerializeField]
    private GameObject tutorialSwipeLeft;

    [SerializeField]
    private ParticleSystem PSBoom;

    [SerializeField]
    private GameObject tutorialSwipeRight;

    [SerializeField]
    private GameObject tutorialTap;

    [SerializeField]
    private GameObject tutorialBorder;

    [SerializeField]
    private TutorialTrigger tutorialTrigger;

    private const int skinPrice = 100;
    private const int premiumSkinPrice = 300;
    private const int videoReward = 20;

    private GameObject setting;
    private int settingNumber;
    [SerializeField]
    private SaveUtil saveUtil;

    [SerializeField]
    public MainBlock tower;

    [SerializeField]
    private TetrisGenerator generator;

    [SerializeField]
    private CameraHolderEvents cameraHolderEvents;

    [SerializeField]
    private UIAnimationEvents ui;

    [SerializeField]
    private AudioSource ambient;

    [SerializeField]
    private Sprite muted;

    [SerializeField]
    private Sprite notMuted;

    [SerializeField]
    private Button muteButton;

    [SerializeField]
    private List<GameObject> settings;

    [SerializeField]
    private Text scoreInGameText;

    [SerializeField]
    private Text coinsText;

    [SerializeField]
    private Text scoreFinalText;

    [SerializeField]
    private Text scoreBestText;

    [SerializeField]
    private Text scoreFinalTextForScreenshot;

    [SerializeField]
    private Text scoreBestTextForScreenshot;

    [SerializeField]
    private Animator swipeTutorial;

    [SerializeField]
    private GameObject watchVideo;

    [SerializeField]
    private GameObject buySkin;

    [SerializeField]
    private Animator greenRedPlanet;

    [SerializeField]
    private GameObject lockedSign;

    [SerializeField]
    private GameObject tapToSelect;

    [SerializeField]
    private GameObject freeGift;

    [SerializeField]
    private AudioSource swipeSound;

    [SerializeField]
    private AudioSource clickSound;

    [SerializeField]
    private Animator coinsGhost;

    [SerializeField]
    private Text coinsTextGhost;

    [SerializeField]
    private NativeShare nativeShare;

    [SerializeField]
    private GameObject unlockSettingFB;

    [SerializeField]
    private GameObject unlockPremiumSkin;

    [SerializeField]
    private Animator unlockPremiumSkinAnimator;

    /// <summary>
    /// Static, so one instance is shared across scene reloads. Start creates it when the reference
    /// is null, and for a Unity object that also covers a destroyed one.
    /// </summary>
    [SerializeField]
    static private Boom boom;

    [SerializeField]
    private Button noAdsButton;

    [SerializeField]
    private AudioSource rewardSound;

    [SerializeField]
    private Text rewardText;

    [SerializeField]
    private AudioSource winSound;

    [SerializeField]
    private GameObject nextPlanet;

    [SerializeField]
    private GameObject previousPlanet;

    [SerializeField]
    private GameObject swipeSetting;

    [SerializeField]
    private GameObject tapToPlay;

    [SerializeField]
    private GameObject tapToContinue;

    [SerializeField]
    private GameObject tapToRestart;

    [SerializeField]
    private PressBack pressBack;

    [SerializeField]
    private GameObject restoreButton;

    [SerializeField]
    private Animator shopButton;

    // Use this for initialization
    void Start() {
        enoughForSkin = SaveManager.GetInstance().GetCoins() >= skinPrice;

        if (enoughForSkin) {
            greenRedPlanet.Play("Base Layer.PlanetGreen", 0, 0f);
        }
        else {
            greenRedPlanet.Play("Base Layer.PlanetRed", 0, 0f);
        }

        settingNumber = SaveManager.GetInstance().GetSetting();
        // The saved index must be within the settings list. It picks the planet prefab, which is
        // spawned as a child of the tower.
        setting = Instantiate(settings[settingNumber], this.tower.transform);
        Application.targetFrameRate = 60;
        // Both the camera and the UI start at their intro state only on the first load or after
        // RestartWithIntro; otherwise they skip it.
        cameraHolderEvents.ZeroToStart(!showIntro);
        ui.ZeroToStart(!showIntro);
        showIntro = false;

        UpdateIsMuted();
        coinsText.text = SaveManager.GetInstance().GetCoins().ToString();
        tutorialNeedToSwipeLeft = !SaveManager.GetInstance().GetTutorialSwipeLeftShown();
        tutorialNeedToSwipeRight = !SaveManager.GetInstance().GetTutorialSwipeRightShown();
        tutorialNeedToTap = !SaveManager.GetInstance().GetTutorialTapShown();
        tutorialNeedToExplainBorder = !SaveManager.GetInstance().GetTutorialBorderShown();

        if (boom == null) {
            // Loads the Boom prefab from Resources once and keeps it hidden until Boom() shows it.
            boom = (Instantiate(Resources.Load("Boom")) as GameObject).GetComponent<Boom>();
            boom.gameObject.SetActive(false);
        }

        restoreButton.SetActive(false);

        // The shop button plays its highlight until ShopClicked stores this key.
        if (!PlayerPrefs.HasKey("planets_1_3")) {
            shopButton.Play("Base Layer.NewPlanets", 0, 0f);
        }
    }

    // Update is called once per frame
    void Update() {
        // Difficulty rises linearly from 0 at score 50 to 1 at score 2000. For example, score 1025
        // gives (1025 - 50) / 1950 = 0.5, and any score below 50 is clamped to 0.
        generator.difficulty = Mathf.Clamp01((score - 50f) / 1950f);

        // The in-game score is hidden while paused or while the border tutorial text is up.
        if (IsPaused() || tutorialBorder.activeInHierarchy) {
            scoreInGameText.gameObject.SetActive(false);
        }
        else {
            scoreInGameText.gameObject.SetActive(true);
            scoreInGameText.text = score.ToString();
        }

        AnimateCoinsChanges(SaveManager.GetInstance().GetCoins());

        // Ends the round once the tower's stack level exceeds 9. The paused check matters:
        // GameOver sets the pause, so this block runs once per round rather than on every later
        // frame.
        if (9 - tower.currentStackLevel < 0 && !IsPaused()) {
            PSBoom.Play();
            scoreFinalText.text = score.ToString();
            scoreFinalTextForScreenshot.text = score.ToString();
            // This comparison happens before GameOver reports the score, so the stored best is
            // still the previous record.
            if (score > ScoreManager.GetInstance().GetScore()) {
                scoreBestText.text = LocalizationManager.GetInstance().GetString("NEW_RECORD");
                scoreBestTextForScreenshot.text = LocalizationManager.GetInstance().GetString("NEW_RECORD");
            }
            else {
                scoreBestText.text = LocalizationManager.GetInstance().GetString("BEST_TEXT") + " " + ScoreManager.GetInstance().GetScore().ToString();
                scoreBestTextForScreenshot.text = LocalizationManager.GetInstance().GetString("BEST_TEXT") + " " + ScoreManager.GetInstance().GetScore().ToString();
            }
            winSound.Play();
            GameOver();
        }

        // While paused, the current planet's overlay follows one of four states: unlocked (tap to
        // select), the Facebook skin (unlock button), premium (buy button) or locked. Prompts stay
        // hidden while the camera is moving between planets.
        if (IsPaused()) {
            if (SaveManager.GetInstance().IsSettingUnlocked(settingNumber)) {
                unlockSettingFB.SetActive(false);
                lockedSign.SetActive(false);
                tapToSelect.SetActive(!cameraHolderEvents.IsChangingSetting() && !swipeTutorial.gameObject.activeInHierarchy);
                unlockPremiumSkin.SetActive(false);
            }
            else if (settingNumber == SaveManager.facebookSkin) {
                unlockSettingFB.SetActive(!cameraHolderEvents.IsChangingSetting());
                lockedSign.SetActive(false);
                tapToSelect.SetActive(false);
                unlockPremiumSkin.SetActive(false);
            }
            else if (SaveManager.GetInstance().IsSettingPremium(settingNumber)) {
                unlockSettingFB.SetActive(false);
                lockedSign.SetActive(false);
                tapToSelect.SetActive(false);
                // open unlock
                if (!cameraHolderEvents.IsChangingSetting()) {
                    // Price, colour and whether the button can be pressed are set only when the
                    // panel first appears, so they reflect the coin count at that moment.
                    if (!unlockPremiumSkin.activeInHierarchy) {
                        unlockPremiumSkin.SetActive(true);
                        if (SaveManager.GetInstance().GetCoins() >= premiumSkinPrice) {
                            unlockPremiumSkinAnimator.GetComponent<Animator>().Play("Base Layer.PlanetGreen", 0, 0f);
                            unlockPremiumSkin.GetComponent<Button>().interactable = true;
                            unlockPremiumSkin.GetComponentInChildren<Text>().text = premiumSkinPrice.ToString();
                        }
                        else {
                            unlockPremiumSkinAnimator.GetComponent<Animator>().Play("Base Layer.PlanetRed", 0, 0f);
                            unlockPremiumSkin.GetComponent<Button>().interactable = false;
                            unlockPremiumSkin.GetComponentInChildren<Text>().text = SaveManager.GetInstance().GetCoins().ToString() + "/" + premiumSkinPrice.ToString();
                        }
                    }
                }
                else {
                    unlockPremiumSkin.SetActive(false);
                }
            }
            else {
                unlockSettingFB.SetActive(false);
                lockedSign.SetActive(!cameraHolderEvents.IsChangingSetting());
                tapToSelect.SetActive(false);
                unlockPremiumSkin.SetActive(false);
            }
        }

        // The arrows show only directions that exist. With five planets, index 0 shows only next,
        // index 4 shows only previous, and any index in between shows both.
        if (swipeSetting.activeInHierarchy && !cameraHolderEvents.IsChangingSetting()) {
            if (settingNumber == 0) {
                nextPlanet.SetActive(true);
                previousPlanet.SetActive(false);
            }
            else if (settingNumber == GetSettingsNumber() - 1) {
                nextPlanet.SetActive(false);
                previousPlanet.SetActive(true);
            }
            else {
                nextPlanet.SetActive(true);
                previousPlanet.SetActive(true);
            }
        }
        else {
            nextPlanet.SetActive(false);
            previousPlanet.SetActive(false);
        }

        if (SaveManager.GetInstance().AreAllSettingsUnlocked()) {
            buySkin.SetActive(false);
        }

        // Turns green once coins reach the price, and red again once they are spent below it.
        if (!enoughForSkin && SaveManager.GetInstance().GetCoins() >= skinPrice) {
            greenRedPlanet.Play("Base Layer.PlanetGreen", 0, 0f);
            enoughForSkin = true;
        }
        else if (enoughForSkin && SaveManager.GetInstance().GetCoins() < skinPrice) {
            greenRedPlanet.Play("Base Layer.PlanetRed", 0, 0f);
            enoughForSkin = false;
        }

        // Below the price, the button is disabled and shows progress; for example, 37 coins
        // display as 37/100.
        if (enoughForSkin) {
            buySkin.GetComponent<Button>().interactable = true;
            buySkin.GetComponentInChildren<Text>().text = skinPrice.ToString();
        }
        else {
            buySkin.GetComponent<Button>().interactable = false;
            buySkin.GetComponentInChildren<Text>().text = SaveManager.GetInstance().GetCoins().ToString() + "/" + skinPrice.ToString();
        }

        this.noAdsButton.interactable = !SaveManager.GetInstance().NoAds();

        // Escape is handled in priority order: pause during play, then the back prompt, continue,
        // restart, and finally closing settings. It is ignored while the back prompt is already
        // showing.
        if (Input.GetKeyDown(KeyCode.Escape) && !pressBack.gameObject.activeInHierarchy) {
            if (!IsPaused()) {
                Pause();
            }
            else if (tapToPlay.activeInHierarchy) {
                pressBack.gameObject.SetActive(true);
            }
            else if (tapToContinue.activeInHierarchy) {
                UnPause();
            }
            else if (tapToRestart.activeInHierarchy) {
                Restart();
            }
            else if (inSettings) {
                FromSettings();
            }
        }
    }

    public bool IsPaused() {
        return this.isPaused;
    }

    /// <summary>
    /// Only starts the camera and UI transitions and does not clear the pause; Play does that.
    /// </summary>
    public void PlayTapped() {
        cameraHolderEvents.StartToPlay();
        ui.StartToPlay();
    }

    public void Play() {
        SetPaused(false);
        cameraHolderEvents.SetCameraControlToManual(true);
    }

    public void Restart() {
        Scene scene = SceneManager.GetActiveScene();
        SceneManager.LoadScene(scene.buildIndex, LoadSceneMode.Single);
    }

    public void RestartWithIntro() {
        Scene scene = SceneManager.GetActiveScene();
        SceneManager.LoadScene(scene.buildIndex, LoadSceneMode.Single);
        // Set after LoadScene because Unity finishes the load on a later frame, so the new scene's
        // Start still sees true.
        showIntro = true;
    }

    public void Pause() {
        SetPaused(true);
        ui.ToPause();
        clickSound.Play();
    }

    /// <summary>
    /// Only starts the UI transition; the paused flag is not cleared here.
    /// </summary>
    public void UnPause() {
        ui.FromPause();
    }

    /// <summary>
    /// Restores the saved game state through saveUtil, then resumes play the same way Play does.
    /// </summary>
    public void Revive() {
        this.saveUtil.LoadGame();
        Play();
    }

    /// <summary>
    /// Pauses first so Update's game-over check cannot fire again, then records the score and shows
    /// the optional video and gift offers.
    /// </summary>
    void GameOver() {
        SetPaused(true);
        ScoreManager.GetInstance().ScoreGot(score);
        ui.GameOver();
        if (AdsManager.GetInstance().NeedToShowVideo())
        {
            watchVideo.SetActive(true);
        }
        // A positive value means a gift is due. It is stored so that GiftReward can pay it.
        var gift = SaveManager.GetInstance().NeedToGiveFreeGift();
        if (gift > 0) {
            freeGift.SetActive(true);
            freeGift.GetComponentInChildren<Text>().text = "+" + gift;
            giftValue = gift;
        }
        AdsManager.GetInstance().ShowInterstitial();
        tutorialBorder.SetActive(false);
    }

    public void ShowGCMenu() {
        ScoreManager.GetInstance().ShowGCMenu();
        clickSound.Play();
    }

    public void TestAds() {
        AdsManager.GetInstance().TestAds();
    }

    public void StartAmbient() {
        ambient.Play();
    }

    public void UpdateIsMuted(bool clicked = false) {
        if (clicked) {
            clickSound.Play();
            SaveManager.GetInstance().IsMutedClicked();
        }
        if (SaveManager.GetInstance().IsMuted()) {
            muteButton.image.sprite = muted;
        } else {
            muteButton.image.sprite = notMuted;
        }
    }

    public void ScoreEarned(int earned) {
        score += earned;
        // Pays one coin per full 40 points of total score. For example, score 95 gives (95 - 15) /
        // 40 = 2; if one coin was already granted, only one more is paid. Because totals are
        // compared, points earned in many small steps still add up.
        int coinsToGive = (score - score % 40) / 40;
        if (coinsToGive > scoreAwarded) {
            SaveManager.GetInstance().CoinsEarned(coinsToGive - scoreAwarded);
            scoreAwarded = coinsToGive;
        }
    }

    public void ShopClicked() {
        ui.ToShop();
        cameraHolderEvents.ToShop();
        clickSound.Play();
        PlayerPrefs.SetInt("planets_1_3", 1);
        shopButton.Play("Base Layer.Empty", 0, 0f);
    }

    private List<int> swipeSettingStack = new List<int>();

    /// <summary>
    /// Left moves to the next planet (+1) and right to the previous one (-1). With no animation
    /// running, the index changes at once and an animation starts. Otherwise the swipe is queued,
    /// at most two deep, and only if the index after all queued swipes stays in range.
    /// </summary>
    public void SwipeSetting(bool left) {
        int settingsDirection = left ? 1 : -1;

        if (swipeSettingStack.Count == 0 && !cameraHolderEvents.IsChangingSetting()) {
            if (
                settingNumber + settingsDirection >= 0
                && settingNumber + settingsDirection < settings.Count
            ) {
                settingNumber += settingsDirection;
                if (left) {
                    cameraHolderEvents.SettingSwipeLeft();
                    swipeSound.Play();
                }
                else {
                    cameraHolderEvents.SettingSwipeRight();
                    swipeSound.Play();
                }
            }
        }
        else {
            // settingNumber already includes the running swipe, so the queued sum is added to it.
            // Example with five planets at index 3: a queued left gives 4 and is accepted, while a
            // second left would give 5 and is rejected.
            int stackTotalDirection = settingsDirection;
            foreach (int swipeDirection in swipeSettingStack) {
                stackTotalDirection += swipeDirection;
            }
            if (
                settingNumber + stackTotalDirection >= 0
                && settingNumber + stackTotalDirection < settings.Count
                && swipeSettingStack.Count < 2
            ) {
                swipeSettingStack.Add(settingsDirection);
            }
        }
        swipeTutorial.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only an unlocked planet can be chosen. Choosing one drops pending swipes and saves the
    /// choice.
    /// </summary>
    public void SettingTapped() {
        if (
            !cameraHolderEvents.IsChangingSetting()
            && SaveManager.GetInstance().IsSettingUnlocked(settingNumber)
        ) {
            swipeSettingStack.Clear();
            ui.FromShop();
            cameraHolderEvents.FromShop();
            SaveManager.GetInstance().SetSetting(settingNumber);
            swipeTutorial.gameObject.SetActive(false);
        }
    }

    public void SwipeSettingMiddle(bool left) {
        // Replaces the planet model with the one at the already updated settingNumber; the left
        // argument is not used.
        Destroy(setting);
        setting = Instantiate(settings[settingNumber], this.tower.transform);
    }

    /// <summary>
    /// Each call takes the oldest queued swipe, applies it to settingNumber and starts its
    /// animation, so queued swipes play one after another.
    /// </summary>
    public void SwipeSettingFinished(bool left) {
        if (swipeSettingStack.Count > 0) {
            int swipeDirection = swipeSettingStack[0];
            swipeSettingStack.RemoveAt(0);
            settingNumber += swipeDirection;
            if (swipeDirection == 1) {
                cameraHolderEvents.SettingSwipeLeft();
                swipeSound.Play();
            }
            else {
                cameraHolderEvents.SettingSwipeRight();
                swipeSound.Play();
            }
        }
    }

    public void ShopEntered() {
        // for tutorial animations
        if (settingNumber == 0) {
            swipeTutorial.gameObject.SetActive(true);
            swipeTutorial.Play("Base Layer.SwipeLeft", 0, 0f);
        }
    }

    void SetPaused(bool paused) {
        this.isPaused = paused;
    }

    public int GetSettingsNumber() {
        return settings.Count;
    }

    public void ShowVideo() {
        AdsManager.GetInstance().ShowVideo();
    }

    public void VideoShown(bool success) {
        // Only shows the reward; the coins themselves are granted by VideoReward.
        if (success) {
            rewardText.text = "+" + videoReward;
            rewardSound.Play();
            ui.VideoPrize();
        }
        watchVideo.SetActive(false);
    }

    public void VideoReward() {
        SaveManager.GetInstance().CoinsEarned(videoReward);
    }

    public void UnlockRandomSetting() {
        // A random planet is unlocked, and the unlock UI plays, only if the spend succeeds.
        if (SaveManager.GetInstance().CoinsSpent(skinPrice)) {
            // The returned index becomes both the planet being viewed and the saved setting.
            settingNumber = SaveManager.GetInstance().UnlockRandomSetting();
            SaveManager.GetInstance().SetSetting(settingNumber);
            ui.SettingUnlocked();
        }
        clickSound.Play();
    }

    /// <summary>
    /// Unlocks the planet being viewed if the coins can be spent; the shop closes whether or not
    /// the purchase succeeded.
    /// </summary>
    public void UnlockPremiumSetting() {
        if (SaveManager.GetInstance().CoinsSpent(premiumSkinPrice)) {
            SaveManager.GetInstance().UnlockSetting(settingNumber);
        }
        ui.FromShop();
        clickSound.Play();
    }

    /// <summary>
    /// Shows the gift amount and starts the prize animation; GiftReward pays the coins separately.
    /// </summary>
    public void FreeGiftClicked() {
        freeGift.SetActive(false);
        rewardText.text = "+" + giftValue;
        rewardSound.Play();
        ui.GiftPrize();
    }

    public void GiftReward() {
        SaveManager.GetInstance().CoinsEarned(giftValue);
        SaveManager.GetInstance().FreeGiftReceived();
    }

    /// <summary>
    /// The coins label doubles as the last shown value, so it must hold an integer; Start sets it
    /// before the first Update. The ghost plays only on an increase: going from 12 to 13 plays the
    /// plus-one clip, and from 12 to 15 plays the general clip with +3.
    /// </summary>
    void AnimateCoinsChanges(int toValue) {
        if (toValue > int.Parse(coinsText.text)) {
            if (toValue - int.Parse(coinsText.text) == 1) {
                coinsGhost.Play("Base Layer.CoinsPlusOne", 0, 0f);
            }
            else {
                coinsGhost.Play("Base Layer.CoinsChanged", 0, 0f);
            }
            coinsTextGhost.text = (toValue > int.Parse(coinsText.text) ? "+" : "-") + Mathf.Abs(toValue - int.Parse(coinsText.text));
        }
        coinsText.text = toValue.ToString();
    }

    /// <summary>
    /// Shows only the first pending tutorial, in the order swipe left, swipe right, tap, and pauses
    /// play. The trigger is disabled even when no tutorial is pending, until EnableTutorialTrigger
    /// turns it back on.
    /// </summary>
    public void TutorialTrigger() {
        if (tutorialNeedToSwipeLeft) {
            tutorialSwipeLeft.gameObject.SetActive(true);
            SetPaused(true);
            swipeTutorial.gameObject.SetActive(true);
            swipeTutorial.Play("Base Layer.SwipeLeft", 0, 0f);
        }
        else if (tutorialNeedToSwipeRight) {
            tutorialSwipeRight.gameObject.SetActive(true);
            SetPaused(true);
            swipeTutorial.gameObject.SetActive(true);
            swipeTutorial.Play("Base Layer.SwipeRight", 0, 0f);
        }
        else if (tutorialNeedToTap) {
            tutorialTap.gameObject.SetActive(true);
            SetPaused(true);
            swipeTutorial.gameObject.SetActive(true);
            swipeTutorial.Play("Base Layer.Tap", 0, 0f);
        }
        tutorialTrigger.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing unless this tutorial is showing. Otherwise it hides the tutorial, resumes play
    /// and saves it as shown; the swipe-right and tap handlers follow the same pattern.
    /// </summary>
    public void TutorialSwipeLeft() {
        if (tutorialSwipeLeft.activeInHierarchy) {
            tutorialSwipeLeft.SetActive(false);
            SetPaused(false);
            tutorialNeedToSwipeLeft = false;
            SaveManager.GetInstance().SetTutorialSwipeLeftShown();
            swipeTutorial.gameObject.SetActive(false);
        }
    }

    public void TutorialSwipeRight() {
        if (tutorialSwipeRight.activeInHierarchy) {
            tutorialSwipeRight.SetActive(false);
            SetPaused(false);
            tutorialNeedToSwipeRight = false;
            SaveManager.GetInstance().SetTutorialSwipeRightShown();
            swipeTutorial.gameObject.SetActive(false);
        }
    }

    public void TutorialTap() {
        if (tutorialTap.activeInHierarchy) {
            tutorialTap.SetActive(false);
            SetPaused(false);
            tutorialNeedToTap = false;
            SaveManager.GetInstance().SetTutorialTapShown();
            swipeTutorial.gameObject.SetActive(false);
        }
    }

    public void EnableTutorialTrigger() {
        tutorialTrigger.gameObject.SetActive(true);
    }

    public void BorderShown() {
        // The flag is cleared at once, so a second call does nothing in this scene; the saved flag
        // is set only when the coroutine finishes.
        if (tutorialNeedToExplainBorder) {
            tutorialNeedToExplainBorder = false;
            tutorialBorder.SetActive(true);
            SetPaused(true);
            StartCoroutine(ShowBorderText6Sec());
        }
    }

    /// <summary>
    /// The game stays paused for 3 seconds, then the text stays up for 3 more seconds while play
    /// resumes. The tutorial is saved as shown only at the end.
    /// </summary>
    IEnumerator ShowBorderText6Sec() {
        yield return new WaitForSeconds(3f);
        SetPaused(false);
        yield return new WaitForSeconds(3f);
        tutorialBorder.SetActive(false);
        SaveManager.GetInstance().SetTutorialBorderShown();
    }

    public bool IsShowingBorderTutorial() {
        return tutorialBorder.activeInHierarchy;
    }

    public bool IsShowingControlsTutorialSwipe() {
        return tutorialSwipeLeft.activeInHierarchy || tutorialSwipeRight.activeInHierarchy;
    }

    public bool IsShowingControlsTutorialTap() {
        return tutorialTap.activeInHierarchy;
    }

    public void ShareScreenshot() {
        clickSound.Play();
        string text = LocalizationManager.GetInstance().GetString("SHARE_TEXT");
        // Puts the current score into the score placeholder and a fixed name into the second
        // placeholder before sharing.
        text = text.Replace("#Score", score.ToString());
        text = text.Replace("#CUBIS", "KUBIK");
        nativeShare.ShareScreenshotWithText(text);
    }

    public void UnlockFBSkin() {
        clickSound.Play();
        // Starts the delayed unlock before opening the page, which opens in the Facebook app when
        // it is installed and in the browser otherwise.
        StartCoroutine(UnlockIn1Sec());
        if (IsFBAppInstalled()) {
            Application.OpenURL("fb://page/503287153144438");
        }
        else {
            Application.OpenURL("https://www.facebook.com/telbetorgames");
        }
    }

    IEnumerator UnlockIn1Sec() {
        yield return new WaitForSeconds(1f);
        SaveManager.GetInstance().UnlockFBSetting();
    }

    public void LikeOnAppstore() {
        clickSound.Play();
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.telbetor.kubik");
    }

    public void BuyNoAds() {
        clickSound.Play();
        AdsManager.GetInstance().BuyNoAds();
    }

    public void Boom() {
        buySkin.gameObject.SetActive(false);
        boom.gameObject.SetActive(true);
    }

    public void RestorePurchases() {
        clickSound.Play();
        AdsManager.GetInstance().RestorePurchases();
    }

    public void ToSettings() {
        clickSound.Play();
        ui.ToSettings();
        inSettings = true;
    }

    public void FromSettings() {
        clickSound.Play();
        ui.FromSettings();
        inSettings = false;
    }

    private bool IsFBAppInstalled() {
        return IsAppInstalledAndroid("com.facebook.katana");
    }

    /// <summary>
    /// Asks the Android package manager for the app's launch intent. A null result, or an exception
    /// (which is logged), counts as not installed.
    /// </summary>
    public bool IsAppInstalledAndroid(string bundleID) {

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");

        AndroidJavaObject launchIntent = null;
        try {
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
        } catch (Exception ex) {
            Debug.Log("exception" + ex.Message);
        }

        if (launchIntent == null)
            return false;
        return true;
    }

    void MinimizeApp() {
        // Sends the activity to the background on a device; the editor has no Android activity, so
        // the call is skipped there.
        if (!Application.isEditor) {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call<bool>("moveTaskToBack", true);
        }
    }
}
