/*
 * These checks cover menus, persistence, platform output and scoring. Each fact launches a run
 * through GameDriver, issues player commands, and checks the screen text, the lines printed
 * through Host, saved PlayerPrefs values and private fields read by reflection. Several facts
 * relaunch with the same DataFolder to prove that a choice was saved. Others reset global state,
 * such as the environment, the localization file or a static counter, before launching.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static GameDriver;
using Object = UnityEngine.Object;

public class MoreTests
{
    [Fact] // 14: the control and border tutorials, each remembered once shown
    public void Tutorials()
    {
        // Passing true leaves every tutorial unseen, so the swipe-left one appears and pauses
        // play.
        StartRound(true);
        StepUntil(() => ScreenShows("TutorialSwipeLeft="));
        Assert.True(Game.IsPaused());
        // Only the gesture a tutorial asks for dismisses it; a right swipe leaves the swipe-left
        // prompt up.
        Run("swipe right");
        Assert.True(ScreenShows("TutorialSwipeLeft="));
        Run("swipe left", "wait 0.5");
        Assert.False(ScreenShows("TutorialSwipeLeft="));
        Assert.False(Game.IsPaused());
        Assert.Equal(1, SavedInt("isTutorialSwipeLeftShown"));
        StepUntil(() => ScreenShows("TutorialSwipeRight="));
        Run("swipe right");
        Assert.False(ScreenShows("TutorialSwipeRight="));
        Assert.Equal(1, SavedInt("isTutorialSwipeRightShown"));
        StepUntil(() => ScreenShows("TutorialTap="));
        Run("tap");
        Assert.False(ScreenShows("TutorialTap="));
        Assert.Equal(1, SavedInt("isTutorialTapShown"));
        Drop();
        // A column at x = 1, z = 1 through layers 0 to 7 brings up the border tutorial within 30
        // frames.
        AddBlock(Enumerable.Range(0, 8).Select(layer => (1, layer, 1)).ToArray());
        StepUntil(() => ScreenShows("TutorialBorder="), 30);
        Assert.True(Game.IsPaused());
        // The border tutorial pauses for about 3 s, then play resumes while the prompt stays up
        // about 3 s more.
        Run("wait 3.1");
        Assert.False(Game.IsPaused());
        Assert.True(ScreenShows("TutorialBorder="));
        Run("wait 3");
        Assert.False(ScreenShows("TutorialBorder="));
        Assert.Equal(1, SavedInt("isTutorialBorderShown"));
        AssertNoErrors();
        // Relaunching over the same saves with tutorials allowed shows none, because each was
        // stored as seen.
        StartAtTitle(true, DataFolder);
        Run("click Play", "wait 0.6");
        for (int i = 0; i < 3; i++)
        {
            Drop();
            Assert.DoesNotContain("Tutorial", ScreenText);
        }
        AddBlock(Enumerable.Range(0, 8).Select(layer => (1, layer, 1)).ToArray());
        Run("wait 0.5");
        Assert.DoesNotContain("Tutorial", ScreenText);
        Assert.False(Game.IsPaused());
        // A fresh folder with both swipe tutorials marked seen makes the tap tutorial come first;
        // a hold also dismisses it.
        Start(withTutorials: true);
        Saves.SetTutorialSwipeLeftShown();
        Saves.SetTutorialSwipeRightShown();
        Run("wait 3", "click Play", "wait 0.6");
        StepUntil(() => ScreenShows("TutorialTap="));
        Run("hold");
        Assert.False(ScreenShows("TutorialTap="));
        Assert.Equal(1, SavedInt("isTutorialTapShown"));
    }

    [Fact] // 15: mute is saved and silences; unmute brings sound back
    public void Mute()
    {
        StartAtTitle();
        Run("click Settings", "wait 0.6", "click Mute", "wait 0.1");
        Assert.Equal("muted", ((Button)GetField(Game, "muteButton")).image.sprite.name);
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(1, SavedInt("isMuted"));
        // Clicks made while muted print no sound line, so the count must stay the same.
        int clickSounds = CountPrinted("sound: ClickSound");
        Run("click CloseSettings");
        Assert.Equal(clickSounds, CountPrinted("sound: ClickSound"));
        // Relaunching over the same folder must restore both the zero volume and the muted icon.
        StartAtTitle(dataFolder: DataFolder);
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal("muted", ((Button)GetField(Game, "muteButton")).image.sprite.name);
        Run("click Settings", "wait 0.6", "click Mute", "wait 0.1");
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal("not_muted", ((Button)GetField(Game, "muteButton")).image.sprite.name);
    }

    [Fact] // 16: texts in the system language's column, also from a table that ends in blank lines
    public void Localized()
    {
        // Both LANG and the table are process-wide and shared with other tests, so they are
        // restored in finally even if an assert fails.
        var language = Environment.GetEnvironmentVariable("LANG");
        var table = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.csv");
        var text = File.ReadAllText(table);
        try
        {
            Environment.SetEnvironmentVariable("LANG", "ru_RU.UTF-8");
            // Two blank CRLF lines are appended so the table ends in empty rows. The ru_RU locale
            // selects the Russian column.
            File.WriteAllText(table, text + "\r\n\r\n");
            StartRound();
            Game.ScoreEarned(5);
            EndRound();
            Assert.Contains("Best=\"Новый рекорд!\"", ScreenText);
            Assert.Contains("TapToRestart=\"Нажмите, чтобы начать заново\"", ScreenText);
            AssertNoErrors();
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANG", language);
            File.WriteAllText(table, text);
        }
    }

    [Fact] // 17: share writes a PNG and sends it with the score's text
    public void Share()
    {
        StartRound();
        Game.ScoreEarned(12);
        EndRound();
        Run("click Share");
        var screenshotFile = Path.Combine(DataFolder, "tower_screenshot.png");
        // The first four bytes must be the standard PNG signature.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(screenshotFile).Take(4));
        // The Android share calls appear as printed "android:" lines; the text carries the score
        // of 12.
        Assert.Contains(Printed, line => line.StartsWith("android: android.content.Intent.putExtra(EXTRA_TEXT, I built a tower of 12 in "));
        Assert.Contains("android: android.net.Uri.parse(file://" + screenshotFile + ")", Printed);
        Assert.Contains("android: currentActivity.startActivity(createChooser)", Printed);
        AssertNoErrors();
    }

    [Fact] // 18, 19: sign-in, report, show; rate page
    public void LeaderboardAndRate()
    {
        StartAtTitle();
        // StartAtTitle signs in, and the platform here always reports success.
        Assert.Contains("log: Authentication finished: True", Printed);
        Run("click Leaderboard");
        // Before any score is posted, the only leaderboard output is the empty-board line.
        Assert.Equal(new[] { "leaderboard: no scores yet" }, Printed.Where(line => line.StartsWith("leaderboard")));
        Run("click Settings", "wait 0.6", "click Rate");
        Assert.Contains(Printed, line => line.StartsWith("open url: https://play.google.com/store/apps/details?id="));
        Run("click CloseSettings", "wait 0.6", "click Play", "wait 0.6");
        Game.ScoreEarned(7);
        EndRound();
        // Game over posts the score of 7, and showing the board then lists 7 under that id.
        Assert.Contains("log: Post finished: True", Printed);
        Run("click Leaderboard");
        Assert.Contains("leaderboard YOUR_LEADERBOARD_ID: 7", Printed);
    }

    [Fact] // 20: no ads: unpaid keeps ads; owned removes the interstitial and disables the button
    public void NoAds()
    {
        StartAtTitle();
        Run("click Settings", "wait 0.6", "click NoAds");
        Game.RestorePurchases();
        // Two lines are expected, one after the click and one after the restore, and neither
        // grants no-ads.
        Assert.Equal(2, CountPrinted("store: no_ads not paid"));
        Assert.False(Saves.NoAds());
        Assert.True(FindButton("NoAds").interactable);
        Run("click CloseSettings", "wait 0.6", "click Play", "wait 0.6");
        EndRound();
        Assert.Equal(1, CountPrinted("ad: interstitial"));
        StartAtTitle();
        // Each Start clears store ownership, so the product is marked owned after launch and
        // before the click.
        AppStore.Store.MarkOwnedForTest(AdsManager.noAdsProductId);
        Run("click Settings", "wait 0.6", "click NoAds", "wait 0.1");
        Assert.Contains("store: no_ads paid", Printed);
        Assert.True(Saves.NoAds());
        Assert.Equal(1, SavedInt("noAds"));
        Assert.False(FindButton("NoAds").interactable);
        Run("click CloseSettings", "wait 0.6", "click Play", "wait 0.6");
        EndRound();
        // The count is back to 0, which shows the printed log starts over with each launch and
        // that no interstitial ran.
        Assert.Equal(0, CountPrinted("ad: interstitial"));
        StartAtTitle();
        AppStore.Store.MarkOwnedForTest("no_ads");
        // With the product owned, a restore alone sets the saved flag, without any click.
        Game.RestorePurchases();
        Assert.True(Saves.NoAds());
    }

    static Button FindButton(string name) => Commands.Find<Button>(name);

    [Fact] // 21: settings opens and closes
    public void Settings()
    {
        StartAtTitle();
        Run("click Settings", "wait 0.6");
        // The settings panel lists these buttons in this order and hides the title's Play button.
        Assert.Contains("[Mute] [Rate] [NoAds] [TestAds] [CloseSettings]", ScreenText);
        Assert.DoesNotContain("[Play]", ScreenText);
        // The test-ads button shows a test interstitial straight away.
        Run("click TestAds");
        Assert.Contains("ad: test interstitial", Printed);
        Run("click CloseSettings", "wait 0.6");
        Assert.Contains("[Play]", ScreenText);
        Assert.DoesNotContain("[Mute]", ScreenText);
        AssertNoErrors();
    }

    [Fact] // 22: C writes the store screenshots, numbered on
    public void StoreShots()
    {
        StartAtTitle();
        for (int number = 1; number <= 2; number++)
        {
            // Each C press writes one file per size, numbered by the saved counter.
            Run("key C", "wait 0.1");
            foreach (var (name, width) in new[] { ("iPhonePlus", 1242), ("iPadPro", 2048) })
            {
                var bytes = File.ReadAllBytes(Path.Combine(DataFolder, name + "_" + number + ".png"));
                // Bytes 16 to 19 of a PNG hold the image width, big-endian. For example, 1242 is
                // 0x000004DA, stored as 0, 0, 4, 218.
                Assert.Equal(width, (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19]);
            }
            Assert.Equal(number, SavedInt("ScreenShotNumber"));
        }
        AssertNoErrors();
    }

    [Fact] // 23: colour theme: one pick for background, fog and text; setting materials; generator's cell and materials
    public void Colors()
    {
        // Start alone waits only 1.5 s, for the main scene; the theme is checked after a further
        // 0.6 s.
        Start();
        Run("wait 1.5");
        var randomColors = Object.FindObjectOfType<RandomColors>();
        ((Material)GetField(randomColors, "PlatoColorSetting")).SetColor("_ColorMain", new Color(1, 0, 0));
        // The plate colour is set to red and the generator's cell and materials are cleared first.
        // The asserts then show that the theme copied the plate colour and handed its prefab and
        // materials to the generator.
        Generator.cell = null;
        Generator.materials = new List<Material>();
        Run("wait 0.6");
        var mainColors = (List<Color>)GetField(randomColors, "mainColor");
        // The text gradient's mid colour locates the pick in mainColor; the same index must then
        // choose the background and fog colours.
        int pick = mainColors.IndexOf(((Material)GetField(randomColors, "TextGrad")).GetColor("_MidColor"));
        Assert.True(pick >= 0);
        Assert.Equal(mainColors[pick], ((Material)GetField(randomColors, "BackGroundMat")).GetColor("_ColorMain"));
        Assert.Equal(((List<Color>)GetField(randomColors, "fogColor"))[pick], RenderSettings.fogColor);
        Assert.Equal(new Color(1, 0, 0), ((Material)GetField(randomColors, "PlatoColorOrig")).GetColor("_ColorMain"));
        Assert.Same(GetField(randomColors, "CellPrefab"), Generator.cell);
        Assert.Equal((List<Material>)GetField(randomColors, "cubeMaterials"), Generator.materials);
    }

    [Fact] // 24: scenery moves (the water keeps every triangle), cubes spawn and get cleaned, no errors
    public void Scenery()
    {
        StartRound();
        var cloud = Object.FindObjectOfType<MoveAround>().gameObject;
        // The ocean tiles are found by their clone name; sixteen are expected.
        var ocean = Object.FindObjectsOfType<MeshRenderer>().Where(renderer => renderer.gameObject.name == "OceanCell(Clone)").ToList();
        var cubes = Object.FindObjectOfType<GenerateCubes>().transform;
        Vector3 cloudStart = cloud.transform.position;
        Vector3 oceanStart = ocean[5].transform.position;
        Run("swipe left", "wait 0.5");
        // The gear turns with the tower, a quarter turn to 90 degrees after a left swipe.
        Assert.Equal(90, Mathf.Round(Object.FindObjectOfType<Gear>().transform.eulerAngles.y));
        Run("wait 12");
        Assert.Equal(16, ocean.Count);
        Assert.NotEqual(oceanStart, ocean[5].transform.position);
        Assert.NotEqual(cloudStart, cloud.transform.position);
        var waterMesh = Object.FindObjectOfType<FacedWater>().GetComponent<MeshFilter>().mesh;
        Assert.Contains(waterMesh.vertices, vertex => Mathf.Abs(vertex.y) > 0.01f);
        // Indices 0 to 5 in order mean two triangles, each with vertices of its own, kept while
        // the vertices move.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, waterMesh.triangles);
        Assert.True(Mathf.Abs(waterMesh.vertices[5].y) > 0.01f);
        // Spawned cubes are cleaned up, so after 12 s between 1 and 5 remain under the spawner.
        Assert.InRange(cubes.childCount, 1, 5);
        var item = Object.FindObjectOfType<InstantiateAdditionalItem>();
        Assert.NotNull(Host.Roots().FirstOrDefault(root => root.name == "Moon(Clone)"));
        // Destroying the additional-item object must also remove the Moon clone it made.
        Object.Destroy(item.gameObject);
        Run("wait 0.1");
        Assert.Null(Host.Roots().FirstOrDefault(root => root.name == "Moon(Clone)"));
        AssertNoErrors();
    }

    [Fact] // 25: DoubleButton tints on pointer down, white on up, not when not interactable
    public void DoubleButtonTint()
    {
        StartAtTitle();
        var button = Commands.Find<DoubleButton>("Play");
        // The pointer data can be empty here, as the button takes no event system from it.
        var pointer = new PointerEventData();
        button.OnPointerDown(pointer);
        Assert.Equal(button.colors.pressedColor, button.image.color);
        button.OnPointerUp(pointer);
        Assert.Equal(Color.white, button.image.color);
        // Once the button is not interactable, pointer down leaves the image white.
        button.interactable = false;
        button.OnPointerDown(pointer);
        Assert.Equal(Color.white, button.image.color);
    }

    [Fact] // 26: the promo request runs once per run
    public void Promo()
    {
        // showCount is static and survives earlier launches in the same process, so it is zeroed
        // before Start.
        SetField(typeof(TelbetorPromo), "showCount", 0);
        Start();
        TelbetorPromo.RequestTelbetorPromo();
        TelbetorPromo.RequestTelbetorPromo();
        // Of the two requests in one run, only one may reach the Android showPromotion call.
        Assert.Single(Printed, line => line.StartsWith("android: ") && line.EndsWith(".showPromotion()"));
    }

    [Fact] // rule: two full layers clear in a row as a combo, and the combo carries over to the next piece
    public void Combo()
    {
        StartAtTitle();
        // Two full layers plus a lone centre cell on layer 2; pressing Play lets the tower scan
        // them.
        AddBlock(LayerCells(0));
        AddBlock(LayerCells(1));
        AddBlock((0, 2, 0));
        Run("click Play", "wait 0.6");
        var particles = Object.FindObjectOfType<PSColorSwitcher>();
        Run("wait 1");
        // 18 is 9 for each of the two cleared layers; the second clear in a row plays the next
        // combo sound.
        Assert.Equal(18, Score);
        Assert.Equal(new[] { "sound: GoodSound", "sound: GoodGoodSound" }, Printed.Where(line => line.StartsWith("sound: Good")));
        // The combo emits 1600 particles a second, against the 800 that LayerClears shows for a
        // single clear.
        Assert.Equal(1600, particles.GetComponent<ParticleSystem>().emission.rate);
        Assert.StartsWith("combo2", particles.GetComponent<Renderer>().sharedMaterial.name);
        // After both clears the lone cell has fallen to layer 0, in the centre.
        Assert.Equal("tower: L0 ...|.#.|...", Tower);
        NextPiece();
        // Layer 0 is filled around the existing centre cell; it clears for 9 more, 27 in all, and
        // the combo sound advances a third step.
        AddBlock(LayerCells(0, 4));
        Run("wait 0.1");
        Assert.Equal(27, Score);
        Assert.Equal("sound: GoodGoodGoodSound", Printed.Last(line => line.StartsWith("sound: Good")));
    }
}
