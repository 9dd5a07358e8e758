using System.Linq;
using UnityEngine;
using Xunit;
using static H;

public class PlayTests
{
    [Fact] // 1: splash by height, managers once, quality, Main after 1.5 s
    public void Launch()
    {
        Start(750, 1334);
        Assert.Contains("Splash(splash_750_1334)", Scr);
        var q = P.Where(l => l.StartsWith("quality:")).ToList();
        Assert.Equal(SystemInfo.systemMemorySize >= 4000 ? new[] { "quality: 0", "quality: 1" } : new[] { "quality: 0" }, q);
        Run("wait 1.45");
        Assert.Null(Object.FindObjectOfType<Gameplay>());
        Run("wait 0.1");
        Assert.NotNull(Object.FindObjectOfType<Gameplay>());
        foreach (var m in new[] { "AdsManager", "ScoreManager", "SaveManager" })
            Assert.Single(Host.Roots(), g => g.name == m);
        NoErr();
        Start(800, 1000);
        Assert.Contains("Splash(splash)", Scr);
    }

    [Fact] // 2: intro on first load, title, Play starts the round when the camera arrives; Home plays the intro, Restart not
    public void RoundStart()
    {
        Start(); Run("wait 2");
        Assert.Contains("Logo(logo)", Scr);
        Run("wait 1");
        Assert.DoesNotContain("Logo", Scr); Assert.Contains("TapToPlay=", Scr); Assert.Contains("sound: Ambient", P);
        Run("click Play", "wait 0.4");
        Assert.True(G.IsPaused());
        Run("wait 0.2");
        Assert.False(G.IsPaused()); Assert.Contains("[Pause]", Scr);
        Run("click Pause", "wait 0.6", "click Home", "wait 0.3");
        Assert.Contains("Logo(logo)", Scr);
        Run("wait 1", "click Play", "wait 0.6");
        Over(); Run("click Restart", "wait 0.1");
        Assert.DoesNotContain("Logo", Scr); Assert.Contains("TapToPlay=", Scr);
        NoErr();
    }

    [Fact] // 3: pieces fall, land with a sound and score their cells
    public void PiecesLand()
    {
        Play();
        var b = NextPiece(); float y = b.transform.position.y;
        Run("wait 0.5");
        Assert.True(b.transform.position.y < y - 4);
        int sum = 0;
        for (int i = 0; i < 3; i++) { sum += Drop(); Assert.Equal(sum, Score); }
        Assert.Equal(3, N("sound: DownSound"));
        Assert.StartsWith("tower: L0 ", Tower);
        NoErr();
    }

    [Fact] // 4: swipes and arrow keys turn the tower a quarter each, queued
    public void Turn()
    {
        Play();
        Run("swipe left", "wait 0.5"); Assert.Equal(90, Yaw);
        Run("swipe right", "wait 0.5"); Assert.Equal(0, Yaw);
        Run("key RightArrow", "key RightArrow", "wait 1"); Assert.Equal(180, Yaw);
        Run("key LeftArrow", "wait 0.5"); Assert.Equal(90, Yaw);
        Assert.Equal(5, N("sound: SwipeSound"));
        NoErr();
    }

    [Fact] // 5: tap, hold and Down key make the falling piece fast
    public void FastDrop()
    {
        Play();
        NextPiece(); Run("tap");
        Assert.Equal(Gen.GetFastFallSpeed(), Falling.velocity);
        Drop();
        var b = NextPiece(); Assert.Equal(Gen.GetFallSpeed(), b.velocity);
        Run("hold"); Assert.True(b.transform.parent != null);
        NextPiece(); Run("key DownArrow");
        Assert.Equal(Gen.GetFastFallSpeed(), Falling.velocity);
        NoErr();
    }

    [Fact] // 6: a full layer clears: +9, sound, particles, split block, blocks above fall
    public void LayerClears()
    {
        Title();
        Blk(Layer(0, 0, 4)); Blk((-1, 0, 1), (-1, 1, 1), (-1, 2, 1)); Blk(Layer(1, 0)); Blk((1, 3, -1));
        Run("click Play", "wait 0.6");
        Assert.Equal(9, Score);
        Assert.Contains("sound: GoodSound", P);
        var ps = Object.FindObjectOfType<PSColorSwitcher>().GetComponent<ParticleSystem>();
        Assert.True(ps.isPlaying); Assert.Equal(800, ps.emission.rate);
        Run("wait 1");
        Assert.Equal("tower: L0 ###|#.#|### L1 #..|...|..#", Tower);
        Assert.Equal(9, Score);
        NoErr();
    }

    [Fact] // rule: a piece lands on the settled cell under it, on the grid, all its cells in one layer
    public void LandsOnStack()
    {
        Title(); Blk(Layer(0, 4)); Blk(Layer(1, 4)); Run("click Play", "wait 0.6");
        var b = NextPiece(); Drop();
        Assert.Contains(b.GetComponentsInChildren<Cell>(), c => c.transform.localPosition.magnitude > 1);
        Assert.All(b.GetComponentsInChildren<Cell>(), c => Assert.Equal(8f, c.transform.position.y, 3));
        Assert.True(b.isKinematic); Assert.Equal(0, b.velocity); Assert.Equal(8, b.gameObject.layer);
    }
}
