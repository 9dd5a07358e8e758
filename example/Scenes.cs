/*
 * Each scene builder is registered with the host as a delegate, while the Boom prefab is made at
 * registration. Field and Wire set serialized fields by reflection, and throw when a name is
 * missing. Small helpers make objects, labels, buttons, cubes and prefabs with placeholder sprites
 * and materials. BuildMain makes the gameplay objects, tower, generator, colour themes, canvas
 * screens, screenshot rig and scenery. It wires Gameplay near the end because that component
 * refers to objects from nearly every section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// Builds the Splash and Main scenes in code from the game's own classes, with every serialized
// field wired as a Unity scene would be. Art is blank placeholders.
public static class Scenes
{
    public static void Register()
    {
        // The builders are passed, not called here; only the Boom prefab is built at once.
        Host.RegisterScene("Splash", BuildSplash);
        Host.RegisterScene("Main", BuildMain);
        Host.RegisterPrefab("Boom", BoomPrefab());
    }

    // A field (public or private, instance or static) of the type or its bases, by name.
    public static FieldInfo Field(Type type, string name)
    {
        // Walks up through the base types with DeclaredOnly at each level, because a plain lookup
        // does not return private fields declared on a base class.
        for (var t = type; t != null; t = t.BaseType)
        {
            var field = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (field != null) return field;
        }
        // A renamed or misspelled field stops the scene build here instead of leaving the field
        // unset.
        throw new MissingFieldException(type.Name, name);
    }

    // Sets serialized fields by name, as the scene file would.
    public static T Wire<T>(T component, params object[] namesAndValues) where T : Component
    {
        // Arguments alternate name and value, so their count must be even; each value must be
        // assignable to its field or SetValue throws.
        for (int i = 0; i < namesAndValues.Length; i += 2)
            Field(component.GetType(), (string)namesAndValues[i]).SetValue(component, namesAndValues[i + 1]);
        return component;
    }

    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        // worldPositionStays false keeps the new object's local values relative to its parent.
        g.transform.SetParent(parent, false);
        // Objects made inactive leave their whole subtree hidden until game code activates them.
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component => Obj(name, parent, active).AddComponent<T>();

    static Sprite Art(string name) => new Sprite(name);

    static Material Mat(string name) => new Material { name = name };

    /// <summary>
    /// An optional key adds a LocalizedText; the text starts empty by default, and Commands.Screen
    /// does not print empty text.
    /// </summary>
    static Text Label(string name, Transform parent, string text = "", string key = null)
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        if (key != null) Wire(label.gameObject.AddComponent<LocalizedText>(), "key", key);
        return label;
    }

    /// <summary>
    /// T lets a Button subclass such as DoubleButton take the place of Button; the image sprite is
    /// named after the button in lower case.
    /// </summary>
    static Button Press<T>(string name, Transform parent, Action onClick, bool active = true) where T : Button
    {
        var g = Obj(name, parent, active);
        g.AddComponent<Image>().sprite = Art(name.ToLowerInvariant());
        var button = g.AddComponent<T>();
        // The listener calls the given action on every click, so the click command reaches the
        // Gameplay method.
        button.onClick.AddListener(() => onClick());
        return button;
    }

    static Button Press(string name, Transform parent, Action onClick, bool active = true) => Press<Button>(name, parent, onClick, active);

    /// <summary>
    /// Adds a renderer and a collider but no mesh filter.
    /// </summary>
    static GameObject Cube(string name, Transform parent, Material material)
    {
        var g = Obj(name, parent);
        g.AddComponent<MeshRenderer>().sharedMaterial = material;
        g.AddComponent<BoxCollider>();
        return g;
    }

    static GameObject Prefab(string name, Action<GameObject> fill)
    {
        var prefab = Host.NewPrefab(name);
        fill(prefab);
        return prefab;
    }

    /// <summary>
    /// Boom finds this particle system and audio source through GetComponentInChildren and plays
    /// them one frame after it is enabled.
    /// </summary>
    static GameObject BoomPrefab() => Prefab("Boom", g =>
    {
        g.AddComponent<ParticleSystem>();
        g.AddComponent<AudioSource>();
        g.AddComponent<Boom>();
    });

    static void BuildSplash()
    {
        var canvas = Add<Canvas>("Canvas");
        var splash = Add<Image>("Splash", canvas.transform);
        splash.sprite = Art("splash");
        // Seven sizes, each wired to an EmptyStart field named "splash_" plus the size, such as
        // "splash_750_1334"; a size without its field makes Field throw.
        var sizes = new[] { "750_1334", "1536_2048", "640_1136", "320_480", "640_960", "1080_1920", "768_1024" };
        var start = Add<EmptyStart>("EmptyStart");
        Wire(start, "splashScreen", splash);
        foreach (var size in sizes) Wire(start, "splash_" + size, Art("splash_" + size));
    }

    static void BuildMain()
    {
        var gameplay = Add<Gameplay>("Gameplay");
        var saveUtil = Add<SaveUtil>("SaveUtil");
        // Each call makes a new AudioSource object under Gameplay, so every sound named in a Wire
        // call is a separate source.
        Func<string, AudioSource> sound = name => Add<AudioSource>(name, gameplay.transform);

        // Camera holder with its camera; the camera is moved by MainBlock once play starts.
        var holder = Obj("CameraHolder");
        var holderAnimator = holder.AddComponent<Animator>();
        var cameraEvents = Wire(holder.AddComponent<CameraHolderEvents>(), "animator", holderAnimator);
        var camera = Add<Camera>("Camera", holder.transform);
        // The camera sits 58 up and 60 back from its holder.
        camera.transform.localPosition = new Vector3(0f, 58f, -60f);
        camera.orthographicSize = 21f;

        // Tower: MainBlock with its border tiles over the columns at the height of layer 10.
        var blockPrefab = Prefab("Block", g => g.AddComponent<Block>());
        var particles = Obj("ComboParticles");
        particles.AddComponent<ParticleSystem>();
        particles.AddComponent<MeshRenderer>();
        var psColors = particles.AddComponent<PSColorSwitcher>();
        // Three materials for the combo particle colour switcher.
        psColors.materials = new List<Material> { Mat("combo1"), Mat("combo2"), Mat("combo3") };
        var generator = Add<TetrisGenerator>("Generator");
        var tower = Add<MainBlock>("Tower");
        // The swipe values match those wired on the shop's SwipeSetting below; Blocks and
        // BlocksToRemove start as empty lists.
        Wire(tower, "camera", camera.gameObject, "block", blockPrefab, "ps", psColors, "generator", generator,
            "swipeSpeed", 1000f, "tapMaxLength", 50f, "tapMinDuration", 0.3f,
            "downSound", sound("DownSound"), "swipeSound", sound("SwipeSound"), "goodSound", sound("GoodSound"),
            "goodGoodSound", sound("GoodGoodSound"), "goodGoodGoodSound", sound("GoodGoodGoodSound"),
            "goodG4", sound("GoodG4"), "goodG5", sound("GoodG5"), "goodG6", sound("GoodG6"),
            "Blocks", new List<Block>(), "BlocksToRemove", new List<Block>());
        var border = Obj("Border", tower.transform);
        var tileMaterial = Mat("border");
        for (int i = 0; i < 9; i++)
            Cube("Tile" + i, border.transform, tileMaterial).transform.localPosition = new Vector3((i % 3 - 1) * 3.1f, 32.8f, (1 - i / 3) * 3.1f);
        border.AddComponent<FloorVizualization>();

        // Five cube materials, shared by the cell prefab, the generator and RandomColors.
        var cubeMaterials = Enumerable.Range(0, 5).Select(i => Mat("cube" + i)).ToList();
        var cellPrefab = Prefab("Cell", g =>
        {
            g.AddComponent<Cell>();
            g.AddComponent<BoxCollider>();
            // New cells start with the first cube material.
            g.AddComponent<MeshRenderer>().sharedMaterial = cubeMaterials[0];
        });
        // The generator gets its own copy of the list, while RandomColors below gets the original
        // list object; both hold the same materials.
        Wire(generator, "cell", cellPrefab, "materials", new List<Material>(cubeMaterials), "tower", tower);
        var trigger = Add<TutorialTrigger>("TutorialTrigger");
        // Height 23.5, which is 1.8 + 7 × 3.1, the height of layer 7 in the tower's spacing.
        trigger.transform.position = new Vector3(0f, 1.8f + 3.1f * 7f, 0f);

        var colors = Add<RandomColors>("RandomColors");
        // Each themed material starts with three colour properties set to white and _Transparency
        // set to 1.
        Func<string, Material> themed = name =>
        {
            var m = Mat(name);
            m.SetColor("_ColorMain", Color.white);
            m.SetColor("_MidColor", Color.white);
            m.SetColor("_SpecColor", Color.white);
            m.SetFloat("_Transparency", 1f);
            return m;
        };
        Wire(colors, "CellPrefab", cellPrefab, "BackGroundMat", themed("background"), "TextGrad", themed("text"),
            "mainColor", new List<Color> { new Color(0.9f, 0.5f, 0.3f), new Color(0.3f, 0.6f, 0.9f), new Color(0.5f, 0.8f, 0.4f) },
            "fogColor", new List<Color> { new Color(0.8f, 0.4f, 0.3f), new Color(0.2f, 0.5f, 0.8f), new Color(0.4f, 0.7f, 0.3f) },
            "PlatoColorOrig", themed("plato"), "PlatoColorSetting", themed("platoSetting"),
            "ParticlesMaterialOriginal", themed("particles"), "ParticlesMaterialSetting", themed("particlesSetting"),
            "ParticlesMaterialDestructOriginal", themed("destruct"), "ParticlesMaterialDestructSetting", themed("destructSetting"),
            "cubeMaterials", cubeMaterials);

        // Wired to Gameplay as PSBoom.
        var gameOverParticles = Add<ParticleSystem>("GameOverParticles");

        // Screens on the canvas.
        var canvas = Add<Canvas>("Canvas");
        // Wired only at the end of the screens, once every screen object exists.
        var ui = canvas.gameObject.AddComponent<UIAnimationEvents>();
        var c = canvas.transform;
        // Every screen starts inactive apart from CoinsBar, so only the coin count is listed until
        // the UI activates a screen.
        var intro = Obj("Intro", c, false);
        Add<Image>("Logo", intro.transform).sprite = Art("logo");

        var coinsBar = Obj("CoinsBar", c);
        var coins = Label("Coins", coinsBar.transform, "0");
        var coinsGhostText = Label("CoinsGhost", coinsBar.transform);
        var coinsGhost = coinsGhostText.gameObject.AddComponent<Animator>();

        var title = Obj("Title", c, false);
        var tapToPlay = Label("TapToPlay", title.transform, key: "TAP_TO_PLAY").gameObject;
        // Play is the only button built as a DoubleButton.
        Press<DoubleButton>("Play", title.transform, () => gameplay.PlayTapped());
        // The Shop button's Animator, not the button, is kept for Gameplay's shopButton field.
        var shopButton = Press("Shop", title.transform, () => gameplay.ShopClicked()).gameObject.AddComponent<Animator>();
        Press("Settings", title.transform, () => gameplay.ToSettings());
        Press("Leaderboard", title.transform, () => gameplay.ShowGCMenu());

        var inGame = Obj("InGame", c, false);
        var score = Label("Score", inGame.transform);
        Press("Pause", inGame.transform, () => gameplay.Pause());

        var pause = Obj("PauseScreen", c, false);
        var tapToContinue = Label("TapToContinue", pause.transform, key: "TAP_TO_CONTINUE").gameObject;
        Press("Continue", pause.transform, () => gameplay.UnPause());
        // Home and Leaderboard exist on two screens each; the click command takes the first active
        // match, which is the one on the screen that is showing.
        Press("Home", pause.transform, () => gameplay.RestartWithIntro());

        var gameOver = Obj("GameOver", c, false);
        var tapToRestart = Label("TapToRestart", gameOver.transform, key: "TAP_TO_RESTART").gameObject;
        var finalScore = Label("FinalScore", gameOver.transform);
        var best = Label("Best", gameOver.transform);
        Press("Restart", gameOver.transform, () => gameplay.Restart());
        Press("Home", gameOver.transform, () => gameplay.RestartWithIntro());
        Press("Share", gameOver.transform, () => gameplay.ShareScreenshot());
        Press("Leaderboard", gameOver.transform, () => gameplay.ShowGCMenu());
        // WatchVideo and FreeGift begin hidden.
        var watchVideo = Press("WatchVideo", gameOver.transform, () => gameplay.ShowVideo(), false).gameObject;
        var freeGift = Press("FreeGift", gameOver.transform, () => gameplay.FreeGiftClicked(), false).gameObject;
        Label("GiftValue", freeGift.transform);
        // Revive also runs the UI's FromPause after Gameplay.Revive.
        Press("Revive", gameOver.transform, () => { gameplay.Revive(); ui.FromPause(); });

        var shop = Obj("Shop", c, false);
        var swipeSetting = Obj("SwipeSetting", shop.transform);
        // The same swipe values as the tower.
        Wire(swipeSetting.AddComponent<SwipeSetting>(), "swipeSpeed", 1000f, "tapMaxLength", 50f, "tapMinDuration", 0.3f);
        var next = Press("Next", swipeSetting.transform, () => gameplay.SwipeSetting(true)).gameObject;
        var previous = Press("Previous", swipeSetting.transform, () => gameplay.SwipeSetting(false)).gameObject;
        var lockedSign = Label("Locked", swipeSetting.transform, key: "LOCKED").gameObject;
        var select = Press("Select", swipeSetting.transform, () => gameplay.SettingTapped()).gameObject;
        Label("TapToSelect", select.transform, key: "TAP_TO_SELECT");
        // Both unlock buttons begin hidden; the premium one keeps an Animator and a price label.
        var unlockFB = Press("UnlockFB", swipeSetting.transform, () => gameplay.UnlockFBSkin(), false).gameObject;
        var unlockPremium = Press("UnlockPremium", swipeSetting.transform, () => gameplay.UnlockPremiumSetting(), false).gameObject;
        var premiumAnimator = unlockPremium.AddComponent<Animator>();
        Label("PremiumPrice", unlockPremium.transform);
        var buySkin = Press("BuySkin", shop.transform, () => gameplay.UnlockRandomSetting()).gameObject;
        var greenRedPlanet = buySkin.AddComponent<Animator>();
        Label("SkinPrice", buySkin.transform);
        // The hand tutorial is an inactive Animator directly under the canvas.
        var swipeTutorial = Add<Animator>("SwipeTutorial", c, false);
        swipeTutorial.gameObject.AddComponent<Image>().sprite = Art("hand");

        var reward = Obj("RewardScreen", c, false);
        var rewardText = Label("Reward", reward.transform);

        var settings = Obj("SettingsScreen", c, false);
        var mute = Press("Mute", settings.transform, () => gameplay.UpdateIsMuted(true));
        Press("Rate", settings.transform, () => gameplay.LikeOnAppstore());
        var noAds = Press("NoAds", settings.transform, () => gameplay.BuyNoAds());
        var restore = Press("Restore", settings.transform, () => gameplay.RestorePurchases()).gameObject;
        Press("TestAds", settings.transform, () => gameplay.TestAds());
        Press("CloseSettings", settings.transform, () => gameplay.FromSettings());

        var tutorialLeft = Label("TutorialSwipeLeft", c, key: "SWIPE_LEFT").gameObject;
        var tutorialRight = Label("TutorialSwipeRight", c, key: "SWIPE_RIGHT").gameObject;
        var tutorialTap = Label("TutorialTap", c, key: "TAP_TO_DROP").gameObject;
        var tutorialBorder = Label("TutorialBorder", c, key: "BORDER").gameObject;
        var pressBack = Label("PressBack", c, key: "PRESS_BACK").gameObject.AddComponent<PressBack>();
        // All five hints are made active under the canvas and then hidden together.
        foreach (var g in new[] { tutorialLeft, tutorialRight, tutorialTap, tutorialBorder, pressBack.gameObject }) g.SetActive(false);

        // What a shared screenshot shows: the final score and best on their own canvas.
        var shotCanvas = Add<Canvas>("ScreenshotCanvas", null, false);
        var finalShot = Label("FinalScoreShot", shotCanvas.transform);
        var bestShot = Label("BestShot", shotCanvas.transform);
        // 1080×1920 with a 24-bit depth buffer; ShareCamera renders into it.
        var shareTexture = new RenderTexture(1080, 1920, 24);
        var shareCamera = Add<Camera>("ShareCamera", null, false);
        shareCamera.targetTexture = shareTexture;
        // NativeShare receives the share texture as screenShotMaker and the share camera as
        // captureScreen.
        var nativeShare = Wire(Add<NativeShare>("NativeShare"), "screenShotMaker", shareTexture, "captureScreen", shareCamera);
        // ScreenShotMaker gets the main camera and canvas plus two textures of 1242×2208 and
        // 2048×2732.
        Wire(Add<ScreenShotMaker>("ScreenShotMaker"), "camera", camera, "canvas", canvas,
            "iPhonePlus", new RenderTexture(1242, 2208, 24), "iPadPro", new RenderTexture(2048, 2732, 24));

        Wire(ui, "animator", canvas.gameObject.AddComponent<Animator>(), "intro", intro, "title", title, "inGame", inGame,
            "pause", pause, "gameOver", gameOver, "shop", shop, "reward", reward, "settings", settings, "buySkin", buySkin);

        // Twenty-three planet prefabs, Planet0 to Planet22, become Gameplay's settings list.
        var planets = Enumerable.Range(0, 23).Select(i => Prefab("Planet" + i, g => g.AddComponent<MeshRenderer>().sharedMaterial = Mat("planet" + i))).ToList();
        // Placed last because it refers to objects from every section above; its sound calls add
        // five more AudioSources under Gameplay.
        Wire(gameplay, "tutorialSwipeLeft", tutorialLeft, "PSBoom", gameOverParticles, "tutorialSwipeRight", tutorialRight,
            "tutorialTap", tutorialTap, "tutorialBorder", tutorialBorder, "tutorialTrigger", trigger, "saveUtil", saveUtil,
            "tower", tower, "generator", generator, "cameraHolderEvents", cameraEvents, "ui", ui, "ambient", sound("Ambient"),
            "muted", Art("muted"), "notMuted", Art("not_muted"), "muteButton", mute, "settings", planets,
            "scoreInGameText", score, "coinsText", coins, "scoreFinalText", finalScore, "scoreBestText", best,
            "scoreFinalTextForScreenshot", finalShot, "scoreBestTextForScreenshot", bestShot, "swipeTutorial", swipeTutorial,
            "watchVideo", watchVideo, "buySkin", buySkin, "greenRedPlanet", greenRedPlanet, "lockedSign", lockedSign,
            "tapToSelect", select, "freeGift", freeGift, "swipeSound", sound("ShopSwipeSound"), "clickSound", sound("ClickSound"),
            "coinsGhost", coinsGhost, "coinsTextGhost", coinsGhostText, "nativeShare", nativeShare,
            "unlockSettingFB", unlockFB, "unlockPremiumSkin", unlockPremium, "unlockPremiumSkinAnimator", premiumAnimator,
            "noAdsButton", noAds, "rewardSound", sound("RewardSound"), "rewardText", rewardText, "winSound", sound("WinSound"),
            "nextPlanet", next, "previousPlanet", previous, "swipeSetting", swipeSetting, "tapToPlay", tapToPlay,
            "tapToContinue", tapToContinue, "tapToRestart", tapToRestart, "pressBack", pressBack,
            "restoreButton", restore, "shopButton", shopButton);

        // Scenery around the planet.
        Wire(Add<Gear>("Gear"), "velocity", 1f);
        // A unit quad in the XZ plane from (0,0,0) to (1,0,1), made of two triangles.
        var waterMesh = new Mesh
        {
            vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1) },
            uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
            triangles = new[] { 0, 2, 1, 1, 2, 3 },
        };
        var water = Obj("FacedWater");
        water.AddComponent<MeshFilter>().sharedMesh = waterMesh;
        water.AddComponent<MeshRenderer>().sharedMaterial = Mat("water");
        Wire(water.AddComponent<FacedWater>(), "AmplitudeX", 0.3f, "AmplitudeY", 0.2f, "speedX", 1f, "speedY", 1.3f, "scaleX", 2f, "scaleY", 2f);
        var oceanCell = Prefab("OceanCell", g => g.AddComponent<MeshRenderer>().sharedMaterial = Mat("ocean"));
        // A 4×4 grid of ocean cells, raised 12 by OffsetVertical.
        Wire(Add<OceanPlane>("OceanPlane"), "prefab", oceanCell, "SizeX", 4, "SizeY", 4, "SpeedX", 1f, "SpeedY", 0.8f,
            "ScaleX", 3f, "ScaleY", 3f, "OffsetVertical", 12f);
        var cloud = Add<MoveAround>("Cloud");
        // The cloud starts at (0, 30, 20) and moves with radius 20.
        cloud.transform.position = new Vector3(0f, 30f, 20f);
        Wire(cloud, "speed", 0.2f, "radius", 20f, "rotationAngle", 0f);
        var debris = Prefab("Debris", g =>
        {
            g.AddComponent<MeshRenderer>().sharedMaterial = Mat("debris");
            g.AddComponent<Rigidbody>();
        });
        // Debris prefabs carry a Rigidbody; the generator sits at (20, 5, 0).
        var cubes = Add<GenerateCubes>("GenerateCubes");
        cubes.transform.position = new Vector3(20f, 5f, 0f);
        Wire(cubes, "prefab", debris);
        var moon = Prefab("Moon", g => g.AddComponent<MeshRenderer>().sharedMaterial = Mat("moon"));
        Wire(Add<InstantiateAdditionalItem>("AdditionalItem"), "prefab", moon);
    }
}
