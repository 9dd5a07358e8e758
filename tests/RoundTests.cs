using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static H;

public class RoundTests
{
    [Fact] // 7: one coin per 40 points, counter text, difficulty from the score
    public void CoinsAndDifficulty()
    {
        Play();
        G.ScoreEarned(39); Run("wait 0.1"); Assert.Equal(0, Sm.GetCoins());
        G.ScoreEarned(1); Run("wait 0.1"); Assert.Equal(1, Sm.GetCoins());
        Assert.Contains("Coins=\"1\"", Scr); Assert.Contains("CoinsGhost=\"+1\"", Scr);
        G.ScoreEarned(85); Run("wait 0.1");
        Assert.Equal(3, Sm.GetCoins()); Assert.Equal(3, Pref("coinsAmount")); Assert.Contains("CoinsGhost=\"+2\"", Scr);
        Assert.Equal((125 - 50) / 1950f, Gen.difficulty, 4);
        G.ScoreEarned(2000); Run("wait 0.1"); Assert.Equal(1, Gen.difficulty);
        Assert.Equal(Gen.GetFallSpeed() * 6, Gen.GetFastFallSpeed());
    }

    [Fact] // 8: game over: score, record, best saved and reported, video, gift, interstitial
    public void GameOver()
    {
        Play(); G.ScoreEarned(30); Over();
        var s = Scr;
        Assert.Contains("FinalScore=\"30\"", s); Assert.Contains("Best=\"New record!\"", s);
        Assert.Contains("[WatchVideo]", s); Assert.Contains("[FreeGift] GiftValue=\"+50\"", s);
        Assert.Equal(30, Pref("main_score"));
        Assert.Equal(1, N("ad: interstitial")); Assert.Contains("sound: WinSound", P);
        Run("click Leaderboard"); Assert.Contains("leaderboard YOUR_LEADERBOARD_ID: 30", P);
        Run("click Restart", "wait 0.1", "click Play", "wait 0.6");
        G.ScoreEarned(10); Over();
        Assert.Contains("FinalScore=\"10\" Best=\"Best: 30\"", Scr);
        Assert.Equal(30, Pref("main_score"));
        NoErr();
    }

    [Fact] // 9: revive restores the tower as it stood some pieces earlier and play goes on
    public void Revive()
    {
        Play();
        var towers = new System.Collections.Generic.List<string> { Tower };
        while (!G.IsPaused()) { Drop(); towers.Add(Tower); Run("wait 0.1"); }
        Run("wait 0.5");
        Assert.True(towers.Count > 7, towers.Count + "");
        Run("click Revive", "wait 0.6");
        Assert.Equal(towers[towers.Count - 7], Tower);
        Assert.False(G.IsPaused()); Assert.Contains("[Pause]", Scr);
        int s = Score; Drop(); Assert.True(Score > s);
        NoErr();
    }

    [Fact] // 10: pause, continue, home, and the Back key in each screen; Back twice on the title quits
    public void PauseAndBack()
    {
        Play();
        Run("click Pause", "wait 0.6");
        Assert.True(G.IsPaused()); Assert.Contains("TapToContinue=", Scr); Assert.Contains("sound: ClickSound", P);
        Run("click Continue", "wait 0.6"); Assert.False(G.IsPaused());
        Run("key Escape", "wait 0.6"); Assert.Contains("[Continue]", Scr);
        Run("key Escape", "wait 0.6"); Assert.False(G.IsPaused());
        Over(); Run("key Escape", "wait 0.1"); Assert.Contains("TapToPlay=", Scr);
        Run("click Settings", "wait 0.6", "key Escape", "wait 0.6"); Assert.Contains("TapToPlay=", Scr);
        Run("key Escape", "wait 0.1"); Assert.Contains("PressBack=", Scr);
        Run("wait 2.1"); Assert.DoesNotContain("PressBack=", Scr);
        Run("key Escape", "key Escape"); Assert.True(Host.QuitRequested);
        NoErr();
    }

    [Fact] // 11: shop browsing within the ends, queued; the panels; select saves and returns
    public void Shop()
    {
        Title(); Sm.UnlockSetting(3);
        Run("click Shop", "wait 0.6");
        var s = Scr;
        Assert.Contains("[Next]", s); Assert.DoesNotContain("[Previous]", s); Assert.DoesNotContain("[Select]", s); Assert.Contains("SwipeTutorial(hand)", s);
        Run("key LeftArrow", "wait 0.6"); Assert.Equal(0, Planet); Assert.Contains("[Select]", Scr); Assert.DoesNotContain("ShopSwipeSound", P);
        Run("click Next", "wait 0.6");
        Assert.Equal(1, Planet); Assert.Contains("[UnlockFB]", Scr); Assert.Contains("[Previous]", Scr);
        Run("swipe left", "wait 0.6"); Assert.Equal(2, Planet); Assert.Contains("Locked=\"Locked\"", Scr); Assert.DoesNotContain("[Select]", Scr);
        Set(G, "settingNumber", 19);
        Run("key RightArrow", "key RightArrow", "key RightArrow", "key RightArrow", "wait 2");
        Assert.Equal(22, Planet);
        s = Scr; Assert.DoesNotContain("[Next]", s); Assert.Contains("[UnlockPremium] PremiumPrice=\"0/300\"", s);
        Run("swipe right", "wait 0.6", "click Previous", "wait 0.6"); Assert.Equal(20, Planet);
        Set(G, "settingNumber", 4); Run("click Previous", "wait 0.6"); Assert.Equal(3, Planet);
        Run("click Select", "wait 0.6");
        Assert.Equal(3, Pref("setting")); Assert.Contains("TapToPlay=", Scr);
        Title(dir: Dir);
        Assert.Equal("Planet3(Clone)", G.tower.transform.GetChild(G.tower.transform.childCount - 1).gameObject.name);
        NoErr();
    }

    [Fact] // 12: random unlock for 100 (17 first, never 1/21/22), premium for 300, Facebook page
    public void Unlocking()
    {
        Title(); Sm.CoinsEarned(100);
        Run("click Shop", "wait 0.6");
        Assert.Contains("[BuySkin] SkinPrice=\"100\"", Scr);
        Run("click BuySkin", "wait 0.6");
        Assert.Equal(17, Planet); Assert.Equal(17, Pref("setting")); Assert.True(Sm.IsSettingUnlocked(17)); Assert.Equal(0, Sm.GetCoins());
        Assert.Contains("sound: Boom(Clone)", P);
        Assert.Contains("[BuySkin] SkinPrice=\"0/100\"", Scr);
        Sm.CoinsEarned(5000); Run("wait 0.1");
        for (int i = 0; i < 18; i++) { Run("click BuySkin", "wait 0.6"); Assert.DoesNotContain(Planet, new[] { 1, 21, 22 }); }
        Assert.True(Sm.AreAllSettingsUnlocked()); Assert.DoesNotContain("[BuySkin]", Scr);
        Assert.Equal(5000 - 1800, Sm.GetCoins());
        Set(G, "settingNumber", 20); Run("key RightArrow", "wait 0.6");
        Run("click UnlockPremium", "wait 0.6");
        Assert.True(Sm.IsSettingUnlocked(21)); Assert.Equal(2900, Sm.GetCoins()); Assert.Contains("TapToPlay=", Scr);
        Run("click Shop", "wait 0.6"); Set(G, "settingNumber", 2); Run("key LeftArrow", "wait 0.6");
        Run("click UnlockFB");
        Assert.Contains(P, l => l.StartsWith("open url: https://www.facebook.com/"));
        Assert.Contains("android: getPackageManager.getLaunchIntentForPackage(com.facebook.katana)", P);
        Assert.False(Sm.IsSettingUnlocked(1));
        Run("wait 1"); Assert.True(Sm.IsSettingUnlocked(1)); Assert.Contains("[Select]", Scr);
        NoErr();
    }

    [Fact] // 13: free gift schedule and claim; the video's +20 after 3 s
    public void Rewards()
    {
        Play(); Over();
        Run("click FreeGift"); Assert.Contains("Reward=\"+50\"", Scr); Assert.Contains("sound: RewardSound", P);
        Run("wait 0.6"); Assert.Equal(50, Sm.GetCoins()); Assert.Equal(2, Pref("giftSessionNumber")); Assert.DoesNotContain("Reward=", Scr);
        Run("click WatchVideo", "wait 0.5");
        Assert.Contains("ad: video", P); Assert.Equal(0, AudioListener.volume);
        Run("wait 2.5"); Assert.Contains("Reward=\"+20\"", Scr); Assert.DoesNotContain("[WatchVideo]", Scr);
        Run("wait 0.6"); Assert.Equal(70, Sm.GetCoins()); Assert.Equal(1, AudioListener.volume);
        var gifts = new System.Collections.Generic.Dictionary<int, int>();
        for (int s = 2; s <= 40; s++) { int g = Sm.NeedToGiveFreeGift(); if (g > 0) { Assert.Equal(g, Sm.NeedToGiveFreeGift()); gifts[s] = g; Sm.FreeGiftReceived(); } }
        Assert.Equal(new[] { (3, 50), (12, 40), (21, 30), (30, 20), (39, 20) }, gifts.Select(p => (p.Key, p.Value)));
        NoErr();
    }
}
