/*
 * Sets up Google Play Games as the Social platform on Awake and keeps the best score locally under
 * "main_score". In the editor, authentication and leaderboard reports are skipped, but the local
 * best is still updated.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class ScoreManager : BaseGameManager<ScoreManager> {

	void Awake() {
		SocialAuthenticate ();
	}

	public void SocialAuthenticate() {
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder ()
			.Build ();

		PlayGamesPlatform.InitializeInstance(config);
		// recommended for debugging:
		PlayGamesPlatform.DebugLogEnabled = true;
		// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();

		if (Application.isEditor) { return; }

		// Authenticates only when not already signed in; AuthCallback just logs the result.
		if (!Social.localUser.authenticated)
			Social.localUser.Authenticate (AuthCallback);
	}
		
	public void ShowGCMenu() {
		Social.ShowLeaderboardUI ();
	}

	public void ScoreGot(int score) {
		
		if (score > GetScore ()) {
			PlayerPrefs.SetInt ("main_score", score);
		}

		if (Application.isEditor)	return;

		// Every score is reported, not only new bests.
		Social.ReportScore (score,
			"YOUR_LEADERBOARD_ID",
			PostCallback );
	}

	public int GetScore(){
		
		if (PlayerPrefs.HasKey ("main_score")) {
			return PlayerPrefs.GetInt ("main_score");
		} else
			return 0;
	}

	void AuthCallback(bool success)
	{
		Debug.Log("Authentication finished: " + success);
	}

	public void PostCallback(bool success)
	{
		Debug.Log("Post finished: " + success);
	}
}
