using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static H;
using Object = UnityEngine.Object;

public class MoreTests
{
    [Fact] // 14: the control and border tutorials, each remembered once shown
    public void Tutorials()
    {
        Play(true);
        Until(() => On("TutorialSwipeLeft=")); Assert.True(G.IsPaused());
        Run("swipe right"); Assert.True(On("TutorialSwipeLeft="));
        Run("swipe left", "wait 0.5"); Assert.False(On("TutorialSwipeLeft=")); Assert.False(G.IsPaused()); Assert.Equal(1, Pref("isTutorialSwipeLeftShown"));
        Until(() => On("TutorialSwipeRight=")); Run("swipe right"); Assert.False(On("TutorialSwipeRight=")); Assert.Equal(1, Pref("isTutorialSwipeRightShown"));
        Until(() => On("TutorialTap=")); Run("tap"); Assert.False(On("TutorialTap=")); Assert.Equal(1, Pref("isTutorialTapShown"));
        Drop(); Blk(Enumerable.Range(0, 8).Select(y => (1, y, 1)).ToArray());
        Until(() => On("TutorialBorder="), 30); Assert.True(G.IsPaused());
        Run("wait 3.1"); Assert.False(G.IsPaused()); Assert.True(On("TutorialBorder="));
        Run("wait 3"); Assert.False(On("TutorialBorder=")); Assert.Equal(1, Pref("isTutorialBorderShown"));
        NoErr();
        Title(true, Dir); Run("click Play", "wait 0.6");
        for (int i = 0; i < 3; i++) { Drop(); Assert.DoesNotContain("Tutorial", Scr); }
        Blk(Enumerable.Range(0, 8).Select(y => (1, y, 1)).ToArray()); Run("wait 0.5");
        Assert.DoesNotContain("Tutorial", Scr); Assert.False(G.IsPaused());
    }

    [Fact] // 15: mute is saved and silences; unmute brings sound back
    public void Mute()
    {
        Title(); Run("click Settings", "wait 0.6", "click Mute", "wait 0.1");
        Assert.Equal("muted", ((Button)Get(G, "muteButton")).image.sprite.name);
        Assert.Equal(0, AudioListener.volume); Assert.Equal(1, Pref("isMuted"));
        int n = N("sound: ClickSound"); Run("click CloseSettings"); Assert.Equal(n, N("sound: ClickSound"));
        Title(dir: Dir);
        Assert.Equal(0, AudioListener.volume); Assert.Equal("muted", ((Button)Get(G, "muteButton")).image.sprite.name);
        Run("click Settings", "wait 0.6", "click Mute", "wait 0.1");
        Assert.Equal(1, AudioListener.volume); Assert.Equal("not_muted", ((Button)Get(G, "muteButton")).image.sprite.name);
    }

    [Fact] // 16: texts in the system language's column
    public void Localized()
    {
        var lang = Environment.GetEnvironmentVariable("LANG");
        try
        {
            Environment.SetEnvironmentVariable("LANG", "ru_RU.UTF-8");
            Play(); G.ScoreEarned(5); Over();
            Assert.Contains("Best=\"Новый рекорд!\"", Scr); Assert.Contains("TapToRestart=\"Нажмите, чтобы начать заново\"", Scr);
        }
        finally { Environment.SetEnvironmentVariable("LANG", lang); }
    }

    [Fact] // 17: share writes a PNG and sends it with the score's text
    public void Share()
    {
        Play(); G.ScoreEarned(12); Over(); Run("click Share");
        var f = Path.Combine(Dir, "tower_screenshot.png");
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(f).Take(4));
        Assert.Contains(P, l => l.StartsWith("android: android.content.Intent.putExtra(EXTRA_TEXT, I built a tower of 12 in "));
        Assert.Contains("android: android.net.Uri.parse(file://" + f + ")", P);
        Assert.Contains("android: currentActivity.startActivity(createChooser)", P);
        NoErr();
    }

    [Fact] // 18, 19: sign-in, report, show; rate page
    public void LeaderboardAndRate()
    {
        Title(); Assert.Contains("log: Authentication finished: True", P);
        Run("click Leaderboard"); Assert.Equal(new[] { "leaderboard: no scores yet" }, P.Where(l => l.StartsWith("leaderboard")));
        Run("click Settings", "wait 0.6", "click Rate");
        Assert.Contains(P, l => l.StartsWith("open url: https://play.google.com/store/apps/details?id="));
        Run("click CloseSettings", "wait 0.6", "click Play", "wait 0.6"); G.ScoreEarned(7); Over();
        Assert.Contains("log: Post finished: True", P);
        Run("click Leaderboard"); Assert.Contains("leaderboard YOUR_LEADERBOARD_ID: 7", P);
    }

    [Fact] // 20: no ads: unpaid keeps ads; owned removes the interstitial and disables the button
    public void NoAds()
    {
        Title(); Run("click Settings", "wait 0.6", "click NoAds"); G.RestorePurchases();
        Assert.Equal(2, N("store: no_ads not paid")); Assert.False(Sm.NoAds()); Assert.True(Find("NoAds").interactable);
        Run("click CloseSettings", "wait 0.6", "click Play", "wait 0.6"); Over(); Assert.Equal(1, N("ad: interstitial"));
        Title(); AppStore.Store.MarkOwnedForTest(AdsManager.noAdsProductId);
        Run("click Settings", "wait 0.6", "click NoAds", "wait 0.1");
        Assert.Contains("store: no_ads paid", P); Assert.True(Sm.NoAds()); Assert.Equal(1, Pref("noAds")); Assert.False(Find("NoAds").interactable);
        Run("click CloseSettings", "wait 0.6", "click Play", "wait 0.6"); Over(); Assert.Equal(0, N("ad: interstitial"));
        Title(); AppStore.Store.MarkOwnedForTest("no_ads"); G.RestorePurchases(); Assert.True(Sm.NoAds());
    }
    static Button Find(string n) => Commands.Find<Button>(n);

    [Fact] // 21: settings opens and closes
    public void Settings()
    {
        Title(); Run("click Settings", "wait 0.6");
        Assert.Contains("[Mute] [Rate] [NoAds] [TestAds] [CloseSettings]", Scr); Assert.DoesNotContain("[Play]", Scr);
        Run("click TestAds"); Assert.Contains("ad: test interstitial", P);
        Run("click CloseSettings", "wait 0.6"); Assert.Contains("[Play]", Scr); Assert.DoesNotContain("[Mute]", Scr);
        NoErr();
    }

    [Fact] // 22: C writes the store screenshots, numbered on
    public void StoreShots()
    {
        Title();
        for (int n = 1; n <= 2; n++)
        {
            Run("key C", "wait 0.1");
            foreach (var (name, w) in new[] { ("iPhonePlus", 1242), ("iPadPro", 2048) })
            {
                var b = File.ReadAllBytes(Path.Combine(Dir, name + "_" + n + ".png"));
                Assert.Equal(w, (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19]);
            }
            Assert.Equal(n, Pref("ScreenShotNumber"));
        }
        NoErr();
    }

    [Fact] // 23: colour theme: one pick for background, fog and text; setting materials; generator's cell and materials
    public void Colors()
    {
        Start(); Run("wait 1.5");
        var rc = Object.FindObjectOfType<RandomColors>();
        ((Material)Get(rc, "PlatoColorSetting")).SetColor("_ColorMain", new Color(1, 0, 0));
        Gen.cell = null; Gen.materials = new System.Collections.Generic.List<Material>();
        Run("wait 0.6");
        var main = (System.Collections.Generic.List<Color>)Get(rc, "mainColor");
        int i = main.IndexOf(((Material)Get(rc, "TextGrad")).GetColor("_MidColor"));
        Assert.True(i >= 0);
        Assert.Equal(main[i], ((Material)Get(rc, "BackGroundMat")).GetColor("_ColorMain"));
        Assert.Equal(((System.Collections.Generic.List<Color>)Get(rc, "fogColor"))[i], RenderSettings.fogColor);
        Assert.Equal(new Color(1, 0, 0), ((Material)Get(rc, "PlatoColorOrig")).GetColor("_ColorMain"));
        Assert.Same(Get(rc, "CellPrefab"), Gen.cell);
        Assert.Equal((System.Collections.Generic.List<Material>)Get(rc, "cubeMaterials"), Gen.materials);
    }

    [Fact] // 24: scenery moves, cubes spawn and get cleaned, no errors
    public void Scenery()
    {
        Play();
        var cloud = Object.FindObjectOfType<MoveAround>().gameObject;
        var ocean = Object.FindObjectsOfType<MeshRenderer>().Where(r => r.gameObject.name == "OceanCell(Clone)").ToList();
        var cubes = Object.FindObjectOfType<GenerateCubes>().transform;
        Vector3 c0 = cloud.transform.position, o0 = ocean[5].transform.position;
        Run("swipe left", "wait 0.5");
        Assert.Equal(90, Mathf.Round(Object.FindObjectOfType<Gear>().transform.eulerAngles.y));
        Run("wait 12");
        Assert.Equal(16, ocean.Count); Assert.NotEqual(o0, ocean[5].transform.position); Assert.NotEqual(c0, cloud.transform.position);
        Assert.Contains(Object.FindObjectOfType<FacedWater>().GetComponent<MeshFilter>().mesh.vertices, v => Mathf.Abs(v.y) > 0.01f);
        Assert.InRange(cubes.childCount, 1, 5);
        var item = Object.FindObjectOfType<InstantiateAdditionalItem>();
        Assert.NotNull(Host.Roots().FirstOrDefault(g => g.name == "Moon(Clone)"));
        Object.Destroy(item.gameObject); Run("wait 0.1");
        Assert.Null(Host.Roots().FirstOrDefault(g => g.name == "Moon(Clone)"));
        NoErr();
    }

    [Fact] // 25: DoubleButton tints on pointer down, white on up, not when not interactable
    public void DoubleButtonTint()
    {
        Title(); var b = Commands.Find<DoubleButton>("Play"); var d = new PointerEventData();
        b.OnPointerDown(d); Assert.Equal(b.colors.pressedColor, b.image.color);
        b.OnPointerUp(d); Assert.Equal(Color.white, b.image.color);
        b.interactable = false; b.OnPointerDown(d); Assert.Equal(Color.white, b.image.color);
    }

    [Fact] // 26: the promo request runs once per run
    public void Promo()
    {
        Set(typeof(TelbetorPromo), "showCount", 0); Start();
        TelbetorPromo.RequestTelbetorPromo(); TelbetorPromo.RequestTelbetorPromo();
        Assert.Single(P, l => l.StartsWith("android: ") && l.EndsWith(".showPromotion()"));
    }

    [Fact] // rule: two full layers clear in a row as a combo
    public void Combo()
    {
        Title(); Blk(Layer(0)); Blk(Layer(1)); Blk((0, 2, 0));
        Run("click Play", "wait 0.6");
        var ps = Object.FindObjectOfType<PSColorSwitcher>();
        Run("wait 1");
        Assert.Equal(18, Score);
        Assert.Equal(new[] { "sound: GoodSound", "sound: GoodGoodSound" }, P.Where(l => l.StartsWith("sound: Good")));
        Assert.Equal(1600, ps.GetComponent<ParticleSystem>().emission.rate);
        Assert.StartsWith("combo2", ps.GetComponent<Renderer>().sharedMaterial.name);
        Assert.Equal("tower: L0 ...|.#.|...", Tower);
    }
}
