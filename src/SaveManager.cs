/*
 * Holds the player's persistent progress as a singleton: the mute flag, coin balance, chosen
 * setting, unlocked settings, free-gift counter, ad-removal purchase and tutorial flags. Awake
 * loads each value from PlayerPrefs only if its key exists; otherwise the field keeps its initial
 * value. Each mutator updates the field and writes the matching key at once, so no separate save
 * step is needed. Unlocked settings are a list of indices stored as one comma-separated string.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class SaveManager : BaseGameManager <SaveManager> {

	private bool isMuted;

	private int coinsAmount;

	private int setting;

	/// <summary>
	/// Session counter for the NeedToGiveFreeGift schedule; it starts at 1, so the first session
	/// qualifies for a gift.
	/// </summary>
	private int giftSessionNumber=1;
	/// <summary>
	/// Setting indices that random unlocks skip.
	/// </summary>
	private List<int> premiumSettings = new List<int> (){21,22};
	/// <summary>
	/// Setting 0 starts unlocked; a saved list replaces this default in Awake.
	/// </summary>
	private List<int> settingsUnlocked = new List<int> (){0};
	/// <summary>
	/// Index of the setting unlocked through UnlockFBSetting and skipped by random unlocks.
	/// </summary>
	public const int facebookSkin=1;

	private bool noAds;

	private bool isTutorialSwipeLeftShown;
	private bool isTutorialSwipeRightShown;
	private bool isTutorialTapShown;
	private bool isTutorialBorderShown;

	void Awake(){
		if (PlayerPrefs.HasKey ("isMuted")) {
			isMuted = PlayerPrefs.GetInt("isMuted") == 1 ? true : false;
		}
		if (PlayerPrefs.HasKey ("coinsAmount")) {
			coinsAmount = PlayerPrefs.GetInt("coinsAmount");
		}
		if (PlayerPrefs.HasKey ("setting")) {
			setting = PlayerPrefs.GetInt("setting");
		}
		if (PlayerPrefs.HasKey ("settingsUnlocked")) {
			// Clearing first keeps the default 0 from being added twice, since the saved string
			// holds every unlocked index; for example, "0,5,17" becomes {0, 5, 17}.
			settingsUnlocked.Clear ();
			string[] separated = PlayerPrefs.GetString ("settingsUnlocked").Split(',');
			foreach(string str in separated){
				settingsUnlocked.Add(int.Parse(str));
			}
		}
		if (PlayerPrefs.HasKey ("giftSessionNumber")) {
			giftSessionNumber = PlayerPrefs.GetInt("giftSessionNumber");
		}
		if (PlayerPrefs.HasKey ("noAds")) {
			noAds = PlayerPrefs.GetInt("noAds") == 1 ? true : false;
		}
		if (PlayerPrefs.HasKey ("isTutorialSwipeLeftShown")) {
			isTutorialSwipeLeftShown = PlayerPrefs.GetInt("isTutorialSwipeLeftShown") == 1 ? true : false;
		}
		if (PlayerPrefs.HasKey ("isTutorialSwipeRightShown")) {
			isTutorialSwipeRightShown = PlayerPrefs.GetInt("isTutorialSwipeRightShown") == 1 ? true : false;
		}
		if (PlayerPrefs.HasKey ("isTutorialTapShown")) {
			isTutorialTapShown = PlayerPrefs.GetInt("isTutorialTapShown") == 1 ? true : false;
		}
		if (PlayerPrefs.HasKey ("isTutorialBorderShown")) {
			isTutorialBorderShown = PlayerPrefs.GetInt("isTutorialBorderShown") == 1 ? true : false;
		}
	}

	void Update(){
		// Checked every frame, so audio is silenced while an ad video plays and comes back
		// afterwards unless the player has muted.
		if (AdsManager.GetInstance ().IsVideoPlaying () || isMuted) {
			AudioListener.volume = 0f;
		} else {
			AudioListener.volume = 1f;
		}
	}

	public bool IsMuted(){
		return isMuted;
	}

	public void IsMutedClicked(){
		isMuted = !isMuted;
		PlayerPrefs.SetInt ("isMuted", isMuted ? 1 : 0);
	}

	public int GetCoins(){
		return coinsAmount;
	}

	public void CoinsEarned(int earned){
		if (earned > 0) {
			coinsAmount += earned;
			PlayerPrefs.SetInt ("coinsAmount", coinsAmount);
		}
	}

	public bool CoinsSpent(int spent){
		// Rejects non-positive amounts and anything above the balance, leaving the coins and
		// storage untouched and returning false.
		if (spent > 0 && spent <= coinsAmount) {
			coinsAmount -= spent;
			PlayerPrefs.SetInt ("coinsAmount", coinsAmount);
			return true;
		} else
			return false;
	}

	public int GetSetting(){
		return setting;
	}

	public void SetSetting(int n){
		setting = n;
		PlayerPrefs.SetInt ("setting", setting);
	}

	public bool AreAllSettingsUnlocked(){
		List<int> unlockableSettings = new List<int > ();
		// A setting counts as still unlockable when it is locked, is not the facebookSkin index
		// and is not premium; UnlockRandomSetting uses the same filter.
		for (int i = 0; i < Gameplay.Instance.GetSettingsNumber(); i++) {
			if (!IsSettingUnlocked(i) && i!= facebookSkin && !IsSettingPremium(i)) {
				unlockableSettings.Add (i);
			}
		}
		if (unlockableSettings.Count == 0) {
			return true;
		} else
			return false;
	}

	public bool IsSettingUnlocked(int settingToCheck){
		if (settingsUnlocked.Contains (settingToCheck)) {
			return true;
		} else
			return false;
	}
	
	public bool IsSettingPremium(int settingToCheck){
		foreach (var setting in premiumSettings) {
			if (settingToCheck == setting) {
				return true;
			}
		}
		return false;
		}

	public void UnlockSetting(int premiumSetting){
		if (!settingsUnlocked.Contains (premiumSetting)) {
			settingsUnlocked.Add (premiumSetting);
			// Rebuilds the whole string from the list; for example, {0, 3, 21} is saved as
			// "0,3,21", the format that Awake splits back.
			string settingsString = settingsUnlocked[0].ToString();
			for(int i=1;i<settingsUnlocked.Count;i++){
				settingsString += ","+ settingsUnlocked[i].ToString();
			}
			PlayerPrefs.SetString ("settingsUnlocked", settingsString);
		}
	}

	public int UnlockRandomSetting(){
		List<int> unlockableSettings = new List<int> ();
		
		for (int i = 0; i < Gameplay.Instance.GetSettingsNumber(); i++) {
			if (!IsSettingUnlocked(i) && i!= facebookSkin && !IsSettingPremium(i)) {
				unlockableSettings.Add (i);
			}
		}

		int randomSetting;
		// Setting 17 is handed out first while it is still unlockable; only after that is the pick
		// random.
		if (unlockableSettings.Contains (17)) {
			randomSetting = 17;
		} else {
			randomSetting = unlockableSettings [Random.Range (0, unlockableSettings.Count)];
		}
		settingsUnlocked.Add (randomSetting);

		string settingsString = settingsUnlocked [0].ToString ();
		for (int i = 1; i < settingsUnlocked.Count; i++) {
			settingsString += "," + settingsUnlocked [i].ToString ();
		}
		PlayerPrefs.SetString ("settingsUnlocked", settingsString);

		return randomSetting;
	}

	public void UnlockFBSetting(){
			// Adds index 1 and saves the full list in the same format as UnlockSetting.
			settingsUnlocked.Add (facebookSkin);
			string settingsString = settingsUnlocked[0].ToString();
			for(int i=1;i<settingsUnlocked.Count;i++){
				settingsString += ","+ settingsUnlocked[i].ToString();
			}
			PlayerPrefs.SetString ("settingsUnlocked", settingsString);
	}

	public int NeedToGiveFreeGift(){
		// Returns the coins due this session. When a gift is due the counter does not advance; it
		// moves on only through FreeGiftReceived. Sessions 1 and 3 give 50, 12 gives 40 and 21
		// gives 30. Later sessions where n - 3 is a multiple of 9, such as 30 or 39, give 20.
		if (giftSessionNumber == 1) {
			return 50;
		} else if (giftSessionNumber == 3) {
			return 50;  
		} else if (giftSessionNumber == 12) {
			return 40;
		} else if (giftSessionNumber == 21) {
			return 30;
		} else if ((giftSessionNumber - 3) % 9 == 0) {
			return 20;
		}

		// No gift is due, so the counter advances to the next session and is saved.
		giftSessionNumber++;
		PlayerPrefs.SetInt ("giftSessionNumber", giftSessionNumber);
		return 0;
	}

	public void FreeGiftReceived(){
		giftSessionNumber++;
		PlayerPrefs.SetInt ("giftSessionNumber", giftSessionNumber);
	}

	public void SetTutorialSwipeLeftShown(){
		isTutorialSwipeLeftShown = true;
		PlayerPrefs.SetInt ("isTutorialSwipeLeftShown", 1);
	}

	public void SetTutorialSwipeRightShown(){
		isTutorialSwipeRightShown = true;
		PlayerPrefs.SetInt ("isTutorialSwipeRightShown", 1);
	}

	public void SetTutorialTapShown(){
		isTutorialTapShown = true;
		PlayerPrefs.SetInt ("isTutorialTapShown", 1);
	}

	public void SetTutorialBorderShown(){
		isTutorialBorderShown = true;
		PlayerPrefs.SetInt ("isTutorialBorderShown", 1);
	}


	public bool GetTutorialSwipeLeftShown(){
		return isTutorialSwipeLeftShown;
	}

	public bool GetTutorialSwipeRightShown(){
		return isTutorialSwipeRightShown;
	}

	public bool GetTutorialTapShown(){
		return isTutorialTapShown;
	}

	public bool GetTutorialBorderShown(){
		return isTutorialBorderShown;
	}

	public bool NoAds(){
		return noAds;
	}

	public void NoAdsBought(){
		noAds = true;
		PlayerPrefs.SetInt ("noAds", 1);
	}
}
