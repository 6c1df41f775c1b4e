// Stand-ins for the outside packages the scripts use: Google Play Games, Chartboost, DOTween, the
// sharing asset (VSSHARE) and the PlayerPrefsX helper. Only the members that the scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;

// Google Play Games: activating it lets Social's sign-in succeed; the board UI prints what it holds.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public static void Activate() => Social.activated = true;

        public void ShowLeaderboardUI(string board) =>
            Console.WriteLine("leaderboard: " + board + (Social.boards.TryGetValue(board, out long s) ? " holds " + s : " holds no score"));
    }
}

// Chartboost: caching makes an ad available at once; showing prints it and uses it up.
namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation GameOver = new CBLocation("GameOver");
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public override string ToString() => name;
    }

    public static class Chartboost
    {
        static readonly HashSet<string> cached = new HashSet<string>();
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        public static void cacheInterstitial(CBLocation location) => cached.Add("interstitial " + location);
        public static bool hasInterstitial(CBLocation location) => cached.Contains("interstitial " + location);
        public static void showInterstitial(CBLocation location) => Show("interstitial " + location);
        public static void cacheRewardedVideo(CBLocation location) => cached.Add("rewarded video " + location);
        public static bool hasRewardedVideo(CBLocation location) => cached.Contains("rewarded video " + location);

        public static void showRewardedVideo(CBLocation location)
        {
            if (Show("rewarded video " + location)) didCompleteRewardedVideo?.Invoke(location, 1);
        }

        static bool Show(string ad)
        {
            if (!cached.Remove(ad)) return false;
            Console.WriteLine("ad: chartboost " + ad);
            return true;
        }
    }
}

// DOTween: a working replacement for DOMove, stepped by Engine.Frame on scaled time.
namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tweener
    {
        readonly Transform target;
        readonly Vector3 from, to;
        readonly float duration;
        float elapsed;
        TweenCallback onComplete;

        internal Tweener(Transform target, Vector3 to, float duration)
        {
            this.target = target;
            from = target.position;
            this.to = to;
            this.duration = duration;
        }

        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }

        internal void Step(float seconds)
        {
            elapsed += seconds;
            float k = elapsed >= duration - 1e-4f ? 1 : elapsed / duration;
            target.position = new Vector3(from.x + (to.x - from.x) * k, from.y + (to.y - from.y) * k, from.z + (to.z - from.z) * k);
            if (k < 1) return;
            Engine.tweens.Remove(this);
            onComplete?.Invoke();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var t = new Tweener(target, endValue, duration);
            Engine.tweens.Add(t);
            return t;
        }
    }
}

// The sharing asset: there is no renderer, so a screenshot is a blank texture of the screen's size.
namespace AppAdvisory.SharingSystem
{
    public static class VSSHARE
    {
        static Texture2D last;
        public static event Action<Texture2D> OnScreenshotTaken;

        public static void DOTakeScreenShot()
        {
            last = new Texture2D(Screen.width, Screen.height);
            Console.WriteLine("share: screenshot taken, " + last.width + "x" + last.height);
            OnScreenshotTaken?.Invoke(last);
        }

        public static void DOOpenScreenshotButton() => Console.WriteLine("share: share button shown");
        public static void DOCloseShareWindow() => Console.WriteLine("share: share window closed");

        public static void DOOnclickedOnIconScreenshot() => Console.WriteLine(last == null ? "share: no screenshot to share"
            : "share: share sheet opened with the " + last.width + "x" + last.height + " screenshot");
    }
}

// Replacement for the PlayerPrefsX helper script: a bool is stored as the int 1.
public static class PlayerPrefsX
{
    public static bool GetBool(string name) => PlayerPrefs.GetInt(name) == 1;
}
