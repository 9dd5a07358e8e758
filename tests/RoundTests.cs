/*
 * These checks cover round flow and its rewards: coins and difficulty from the score, game over,
 * revive, the Back key, the shop, unlocks and gifts. Each fact starts a run through GameDriver,
 * raises the score directly or drops pieces, then checks saved values through SaveManager and
 * PlayerPrefs, the screen text and private fields. The shop facts move the planet index by
 * reflection to reach the ends of the list quickly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameDriver;

public class RoundTests
{
    [Fact] // 7: one coin per 40 points, counter text, difficulty from the score
    public void CoinsAndDifficulty()
    {
        StartRound();
        // At 39 points no coin is given; the 40th point brings the first.
        Game.ScoreEarned(39);
        Run("wait 0.1");
        Assert.Equal(0, Saves.GetCoins());
        Game.ScoreEarned(1);
        Run("wait 0.1");
        Assert.Equal(1, Saves.GetCoins());
        Assert.Contains("Coins=\"1\"", ScreenText);
        Assert.Contains("CoinsGhost=\"+1\"", ScreenText);
        // At 125 points coins total 3, since 125 / 40 rounds down to 3, so the ghost shows +2.
        Game.ScoreEarned(85);
        Run("wait 0.1");
        Assert.Equal(3, Saves.GetCoins());
        Assert.Equal(3, SavedInt("coinsAmount"));
        Assert.Contains("CoinsGhost=\"+2\"", ScreenText);
        // Difficulty grows from 50 points over 1950: at 125 it is 75 / 1950, about 0.0385.
        Assert.Equal((125 - 50) / 1950f, Generator.difficulty, 4);
        // At 2125 points difficulty stops at 1, where the fast fall is six times the normal speed.
        Game.ScoreEarned(2000);
        Run("wait 0.1");
        Assert.Equal(1, Generator.difficulty);
        Assert.Equal(Generator.GetFallSpeed() * 6, Generator.GetFastFallSpeed());
    }

    [Fact] // 8: game over: score, record, best saved and reported, video, gift, interstitial
    public void GameOver()
    {
        StartRound();
        Game.ScoreEarned(30);
        EndRound();
        var screen = ScreenText;
        Assert.Contains("FinalScore=\"30\"", screen);
        // A first score of 30 is a new record, so the record label shows and 30 is saved and
        // posted.
        Assert.Contains("Best=\"New record!\"", screen);
        Assert.Contains("[WatchVideo]", screen);
        Assert.Contains("[FreeGift] GiftValue=\"+50\"", screen);
        Assert.Equal(30, SavedInt("main_score"));
        Assert.Equal(1, CountPrinted("ad: interstitial"));
        Assert.Contains("sound: WinSound", Printed);
        Run("click Leaderboard");
        Assert.Contains("leaderboard YOUR_LEADERBOARD_ID: 30", Printed);
        // A lower second score keeps the saved best at 30 and shows it as "Best: 30".
        Run("click Restart", "wait 0.1", "click Play", "wait 0.6");
        Game.ScoreEarned(10);
        EndRound();
        Assert.Contains("FinalScore=\"10\" Best=\"Best: 30\"", ScreenText);
        Assert.Equal(30, SavedInt("main_score"));
        AssertNoErrors();
    }

    [Fact] // 9: revive restores the tower as it stood some pieces earlier and play goes on; with no snapshot the board stays
    public void Revive()
    {
        StartRound();
        var towers = new List<string> { Tower };
        // Pieces drop until game over pauses the game, and the tower is recorded after each drop.
        while (!Game.IsPaused())
        {
            Drop();
            towers.Add(Tower);
            Run("wait 0.1");
        }
        Run("wait 0.5");
        Assert.True(towers.Count > 7, towers.Count + "");
        Run("click Revive", "wait 0.6");
        // Revive must bring back the seventh-last recorded tower. With 10 records that is
        // towers[3], the tower six drops before the last one.
        Assert.Equal(towers[towers.Count - 7], Tower);
        Assert.False(Game.IsPaused());
        Assert.Contains("[Pause]", ScreenText);
        int scoreBefore = Score;
        Drop();
        Assert.True(Score > scoreBefore);
        AssertNoErrors();
        EndRound();
        // With the snapshot store emptied, Revive may throw, which Record.Exception absorbs; the
        // board must stay as it was.
        SaveUtil.Instance.Fakeplato.Clear();
        string towerAtGameOver = Tower;
        Record.Exception(() => Game.Revive());
        Assert.Equal(towerAtGameOver, Tower);
    }

    [Fact] // 10: pause, continue, home, and the Back key in each screen; Back twice on the title quits
    public void PauseAndBack()
    {
        StartRound();
        Run("click Pause", "wait 0.6");
        Assert.True(Game.IsPaused());
        Assert.Contains("TapToContinue=", ScreenText);
        Assert.Contains("sound: ClickSound", Printed);
        Run("click Continue", "wait 0.6");
        Assert.False(Game.IsPaused());
        // In play, Escape pauses and a second Escape continues.
        Run("key Escape", "wait 0.6");
        Assert.Contains("[Continue]", ScreenText);
        Run("key Escape", "wait 0.6");
        Assert.False(Game.IsPaused());
        EndRound();
        // At game over Escape returns to the title; in settings it closes the panel.
        Run("key Escape", "wait 0.1");
        Assert.Contains("TapToPlay=", ScreenText);
        Run("click Settings", "wait 0.6", "key Escape", "wait 0.6");
        Assert.Contains("TapToPlay=", ScreenText);
        // The first Escape on the title shows the press-back prompt, which goes after about 2 s;
        // two Escapes in a row quit.
        Run("key Escape", "wait 0.1");
        Assert.Contains("PressBack=", ScreenText);
        Run("wait 2.1");
        Assert.DoesNotContain("PressBack=", ScreenText);
        Run("key Escape", "key Escape");
        Assert.True(Host.QuitRequested);
        AssertNoErrors();
    }

    [Fact] // 11: shop browsing within the ends, queued; the panels; select saves and returns
    public void Shop()
    {
        StartAtTitle();
        // Setting 3 is unlocked now so that Select can save it later.
        Saves.UnlockSetting(3);
        Run("click Shop", "wait 0.6");
        var screen = ScreenText;
        Assert.Contains("[Next]", screen);
        Assert.DoesNotContain("[Previous]", screen);
        Assert.DoesNotContain("[Select]", screen);
        Assert.Contains("SwipeTutorial(hand)", screen);
        // Left at planet 0 stays at 0 and plays no shop swipe sound.
        Run("key LeftArrow", "wait 0.6");
        Assert.Equal(0, Planet);
        Assert.Contains("[Select]", ScreenText);
        Assert.DoesNotContain("ShopSwipeSound", Printed);
        Run("click Next", "wait 0.6");
        Assert.Equal(1, Planet);
        Assert.Contains("[UnlockFB]", ScreenText);
        Assert.Contains("[Previous]", ScreenText);
        Run("swipe left", "wait 0.6");
        Assert.Equal(2, Planet);
        Assert.Contains("Locked=\"Locked\"", ScreenText);
        Assert.DoesNotContain("[Select]", ScreenText);
        SetField(Game, "settingNumber", 19);
        // Starting from 19, the four queued presses stop at the last planet, 22; the fourth press
        // is dropped.
        Run("key RightArrow", "key RightArrow", "key RightArrow", "key RightArrow", "wait 2");
        Assert.Equal(22, Planet);
        screen = ScreenText;
        Assert.DoesNotContain("[Next]", screen);
        Assert.Contains("[UnlockPremium] PremiumPrice=\"0/300\"", screen);
        // The right swipe and Previous each step back one, from 22 to 20.
        Run("swipe right", "wait 0.6", "click Previous", "wait 0.6");
        Assert.Equal(20, Planet);
        SetField(Game, "settingNumber", 4);
        Run("click Previous", "wait 0.6");
        Assert.Equal(3, Planet);
        Run("click Select", "wait 0.6");
        Assert.Equal(3, SavedInt("setting"));
        Assert.Contains("TapToPlay=", ScreenText);
        StartAtTitle(dataFolder: DataFolder);
        // The relaunch must place the saved planet's clone as the tower's last child.
        Assert.Equal("Planet3(Clone)", Game.tower.transform.GetChild(Game.tower.transform.childCount - 1).gameObject.name);
        AssertNoErrors();
    }

    [Fact] // 12: random unlock for 100 (17 first, never 1/21/22), premium for 300, Facebook page
    public void Unlocking()
    {
        StartAtTitle();
        Saves.CoinsEarned(100);
        Run("click Shop", "wait 0.6");
        Assert.Contains("[BuySkin] SkinPrice=\"100\"", ScreenText);
        // The first random buy costs the full 100 coins and lands on 17, which is both selected
        // and saved.
        Run("click BuySkin", "wait 0.6");
        Assert.Equal(17, Planet);
        Assert.Equal(17, SavedInt("setting"));
        Assert.True(Saves.IsSettingUnlocked(17));
        Assert.Equal(0, Saves.GetCoins());
        Assert.Contains("sound: Boom(Clone)", Printed);
        Assert.Contains("[BuySkin] SkinPrice=\"0/100\"", ScreenText);
        Saves.CoinsEarned(5000);
        Run("wait 0.1");
        // Eighteen more buys at 100 each spend 1800, leaving 3200, and never land on 1, 21 or 22.
        for (int i = 0; i < 18; i++)
        {
            Run("click BuySkin", "wait 0.6");
            Assert.DoesNotContain(Planet, new[] { 1, 21, 22 });
        }
        // AreAllSettingsUnlocked is true here although 1, 21 and 22 are still locked.
        Assert.True(Saves.AreAllSettingsUnlocked());
        Assert.DoesNotContain("[BuySkin]", ScreenText);
        Assert.Equal(5000 - 1800, Saves.GetCoins());
        SetField(Game, "settingNumber", 20);
        Run("key RightArrow", "wait 0.6");
        // The premium unlock of 21 costs 300, taking 3200 down to 2900, and returns to the title.
        Run("click UnlockPremium", "wait 0.6");
        Assert.True(Saves.IsSettingUnlocked(21));
        Assert.Equal(2900, Saves.GetCoins());
        Assert.Contains("TapToPlay=", ScreenText);
        Run("click Shop", "wait 0.6");
        SetField(Game, "settingNumber", 2);
        Run("key LeftArrow", "wait 0.6");
        // The Facebook unlock opens the page and the app launch intent, but grants planet 1 only
        // after about a second.
        Run("click UnlockFB");
        Assert.Contains(Printed, line => line.StartsWith("open url: https://www.facebook.com/"));
        Assert.Contains("android: getPackageManager.getLaunchIntentForPackage(com.facebook.katana)", Printed);
        Assert.False(Saves.IsSettingUnlocked(1));
        Run("wait 1");
        Assert.True(Saves.IsSettingUnlocked(1));
        Assert.Contains("[Select]", ScreenText);
        AssertNoErrors();
    }

    [Fact] // 13: free gift schedule and claim; the video's +20 after 3 s
    public void Rewards()
    {
        StartRound();
        EndRound();
        Run("click FreeGift");
        Assert.Contains("Reward=\"+50\"", ScreenText);
        Assert.Contains("sound: RewardSound", Printed);
        Run("wait 0.6");
        Assert.Equal(50, Saves.GetCoins());
        // Claiming the gift adds 50 coins and sets the saved gift session to 2.
        Assert.Equal(2, SavedInt("giftSessionNumber"));
        Assert.DoesNotContain("Reward=", ScreenText);
        Run("click WatchVideo", "wait 0.5");
        Assert.Contains("ad: video", Printed);
        // Sound is off while the video plays and comes back once its +20 is granted, about 3 s
        // later.
        Assert.Equal(0, AudioListener.volume);
        Run("wait 2.5");
        Assert.Contains("Reward=\"+20\"", ScreenText);
        Assert.DoesNotContain("[WatchVideo]", ScreenText);
        Run("wait 0.6");
        Assert.Equal(70, Saves.GetCoins());
        Assert.Equal(1, AudioListener.volume);
        var gifts = new Dictionary<int, int>();
        for (int session = 2; session <= 40; session++)
        {
            int gift = Saves.NeedToGiveFreeGift();
            if (gift > 0)
            {
                // Asking twice gives the same gift, so only FreeGiftReceived uses it up.
                Assert.Equal(gift, Saves.NeedToGiveFreeGift());
                gifts[session] = gift;
                Saves.FreeGiftReceived();
            }
        }
        // Gifts come every nine iterations, falling by 10 from 50 to 20 and then staying at 20.
        Assert.Equal(new[] { (3, 50), (12, 40), (21, 30), (30, 20), (39, 20) }, gifts.Select(pair => (pair.Key, pair.Value)));
        AssertNoErrors();
    }
}
