using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine.Analytics;

public class GPGDemo : MonoBehaviour {

	public static GPGDemo gpgdemo_ins;
	public string leaderboard;

	void Awake () {
		gpgdemo_ins = this;
		// Must run before Authenticate so Social calls go to Play Games.
		PlayGamesPlatform.Activate (); // Create client
		PlayGamesPlatform.DebugLogEnabled = true; // to check in debug log
		LogIn ();
	}

	public void LogIn() {
		Social.localUser.Authenticate((bool success) =>
		{
		});
	}

	// Show Leaderboard UI On Click Event
	public void OnShowLeaderBoard()
	{
		PlayGamesPlatform.Instance.ShowLeaderboardUI (leaderboard);
	}

	// Score Adding to Leaderboard
	// UnityAnalytics Event to show how much tries take place
	public void OnAddScoreToLeaderBorad()
	{
		// Logged before the sign-in check, so it counts every attempt, signed in or not.
		Analytics.CustomEvent("request_to_add_score", new Dictionary<string, object>
			{
				{ "RequestedHighScore", PlayerPrefs.GetInt("highScore") }
			});
		if (Social.localUser.authenticated)
			Social.ReportScore(PlayerPrefs.GetInt("highScore"),leaderboard, (bool success) => {
					// handle success or failure
					if(success)
					{
						Analytics.CustomEvent("score_added_successfully");
						OnShowLeaderBoard();
					}
				else
				{
					// On failure only sign-in is re-run; the score is not resent.
					LogIn();
				}
				});
	}
}
