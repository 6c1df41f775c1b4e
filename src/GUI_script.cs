/*
 * Runs the gameplay scene's UI, score, sound and ad logic, and exposes itself through the static
 * `ins` so c_jump can add stars, play clips and open the end screen. Pausing shows the popup, sets
 * Time.timeScale to 0 and blocks c_jump input; unpausing reverses all three. When a run ends,
 * endScreen asks for an ad, writes the score and shows the end panel. Interstitials pick at random
 * between Unity Ads and Chartboost. Rewarded videos try Unity Ads first, then Chartboost, and log
 * an Analytics event on each branch.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;
using AppAdvisory.SharingSystem;

public class GUI_script : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake; c_jump reads it during trigger callbacks, so this object must be awake
    /// before the player collides with anything.
    /// </summary>
    public static GUI_script ins;

    //PAUSE BUTTON
    public bool clear_all;
    public GameObject popup_panel;
    public Button pause_button, mainMenu_button, play_button, restart_button;

    //ENDSCREEN
    public GameObject endScreen_panel;
    public Button es_mainMenuButton, es_restartButton;
    public Text es_score, es_highScoreText;

    //SCORE UI
    public Text star_text;
    /// <summary>
    /// Stars collected in this run; Start resets it to 0, and c_jump.dieFunc compares it with the
    /// saved high score.
    /// </summary>
    public int current_stars;

    //SOUND
    public AudioSource source;
    public AudioClip s_star, s_life, s_die, s_jump;

    void Awake()
    {
        ins = this;
        // Hides the pause popup before the first frame, so it only appears through pauseFunction.
        popup_panel.gameObject.SetActive(false);
    }

    void Start()
    {
        if (clear_all)
        {    
            PlayerPrefs.DeleteAll();
        }
        current_stars = 0;
        // Requests a GameOver interstitial when the scene starts, so showCharboostAd can later
        // find one already cached.
        ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.GameOver);
    }

    public void starIncrement()
    {
        current_stars = current_stars + 1;
        // The text is rebuilt from the counter each time; after three stars it reads "score : 3".
        star_text.text = "score : " + current_stars;
    }

    public void endScreen()
    {
        // The ad request comes first, and the panel is shown whether or not an ad was available.
        ShowAd();
        es_score.text = "score : " + current_stars;
        endScreen_panel.gameObject.SetActive(true);  
    }

    /// <summary>
    /// Screenshot callback that unsubscribes itself, so one capture opens the share button once;
    /// c_jump.grab subscribes its own copy of this method.
    /// </summary>
    public void test(Texture2D tex)
    {
        VSSHARE.OnScreenshotTaken -= test;
        VSSHARE.DOOpenScreenshotButton();
        Debug.Log("taken");

    }

    public void closeScreenShot()
    {
        VSSHARE.DOCloseShareWindow();
    }

    public void shareScreenShot()
    {
        VSSHARE.DOOnclickedOnIconScreenshot();
    }


    public void ShowAd()
    {
        // The int overload excludes 4, giving 0..3: a 2 (one chance in four) goes to Chartboost,
        // and the other three go to Unity Ads, which shows nothing if it is not ready.
        int ran_no = Random.Range(0, 4);
        if (ran_no != 2)
        {
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }
        }
        else if(ran_no == 2)
        {
            showCharboostAd();
        }
    }

    public void showCharboostAd()
    {
        if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.GameOver))
        {
            
            ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.GameOver);
        }
        else
        {
            // On a miss it requests a cache and checks again at once, showing only if
            // hasInterstitial now reports an ad.
            ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.GameOver);
            if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.GameOver))
            {
                ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.GameOver);
            }
        }
    }

    /// <summary>
    /// Falls back from the Unity Ads "rewardedVideo" placement to a Chartboost rewarded video; if
    /// neither is available, it only requests a Chartboost cache so a later press can succeed.
    /// </summary>
    public void ShowRewardedAd()
    {
        Analytics.CustomEvent("pressed_rewarded");
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Analytics.CustomEvent("unity_ad_shown");
            // The result callback covers only the Unity Ads path; Chartboost completion arrives
            // through didCompleteRewardedVideo.
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            Analytics.CustomEvent("failed_to_load_u_rw_ad");
            if (ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.GameOver))
            {

                ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.GameOver);
                Analytics.CustomEvent("cb_ad_shown");
            }
            else
            {
                Analytics.CustomEvent("failed_to_load_cb_rw_ad");
                ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.GameOver);
            }
        }
    }

    /// <summary>
    /// Only a finished view logs an Analytics event; skipped and failed views are only logged to
    /// the console.
    /// </summary>
    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Analytics.CustomEvent("saw_full_rewarded");
                Debug.Log("The ad was successfully shown.");
                break;

            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;

            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    /// <summary>
    /// Paired with the removal in OnDisable, so a disabled object is not left registered on the
    /// static Chartboost event.
    /// </summary>
    void OnEnable() {
        // Listen to the didCompleteRewardedVideo event using the delegate.
        ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
    }

    void OnDisable() {
        // Remove event handler
        ChartboostSDK.Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
    }

    void didCompleteRewardedVideo(ChartboostSDK.CBLocation location, int reward) {
        
    }


    //BUTTON FUNCTIONS
    public void playFunction()
    {
        // Time.timeScale carries across scene loads, so it is set back to 1 after pauseFunction or
        // mainMenuFunction left it at 0.
        Time.timeScale = 1f;
        Application.LoadLevel("gameplay");
    }

    public void restartFunction()
    {
        Time.timeScale = 1f;
        Analytics.CustomEvent("restarted_game");
        Application.LoadLevel("gameplay");
    }

    public void mainMenuFunction()
    {
        // The scale stays 0 after this load; playFunction and restartFunction restore it to 1
        // before loading gameplay.
        Time.timeScale = 0;
        Application.LoadLevel("mainMenu");
    }

    public void pauseFunction()
    {
        // Requires c_jump.ins to be set; UnpauseFunction sets the same flag back.
        c_jump.ins.can_click = false;
        popup_panel.gameObject.SetActive(true);
        Time.timeScale = 0f;
    }

    public void UnpauseFunction()
    {
        c_jump.ins.can_click = true;
        popup_panel.gameObject.SetActive(false);
        Time.timeScale = 1f;
    }
}
