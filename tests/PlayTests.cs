using System.Linq;
using UnityEngine;
using Xunit;
using static GameDriver;

public class PlayTests
{
    [Fact] // 1: splash by height, managers once, quality, Main after 1.5 s
    public void Launch()
    {
        Start(750, 1334);
        Assert.Contains("Splash(splash_750_1334)", ScreenText);
        var qualityLines = Printed.Where(line => line.StartsWith("quality:")).ToList();
        Assert.Equal(SystemInfo.systemMemorySize >= 4000 ? new[] { "quality: 0", "quality: 1" } : new[] { "quality: 0" }, qualityLines);
        Run("wait 1.45");
        Assert.Null(Object.FindObjectOfType<Gameplay>());
        Run("wait 0.1");
        Assert.NotNull(Object.FindObjectOfType<Gameplay>());
        foreach (var manager in new[] { "AdsManager", "ScoreManager", "SaveManager" })
        {
            Assert.Single(Host.Roots(), root => root.name == manager);
        }
        AssertNoErrors();
        Start(800, 1000);
        Assert.Contains("Splash(splash)", ScreenText);
    }

    [Fact] // 2: intro on first load, title, Play starts the round when the camera arrives; Home plays the intro, Restart not
    public void RoundStart()
    {
        Start();
        Run("wait 2");
        Assert.Contains("Logo(logo)", ScreenText);
        Run("wait 1");
        Assert.DoesNotContain("Logo", ScreenText);
        Assert.Contains("TapToPlay=", ScreenText);
        Assert.Contains("sound: Ambient", Printed);
        Run("click Play", "wait 0.4");
        Assert.True(Game.IsPaused());
        Run("wait 0.2");
        Assert.False(Game.IsPaused());
        Assert.Contains("[Pause]", ScreenText);
        Run("click Pause", "wait 0.6", "click Home", "wait 0.3");
        Assert.Contains("Logo(logo)", ScreenText);
        Run("wait 1", "click Play", "wait 0.6");
        EndRound();
        Run("click Restart", "wait 0.1");
        Assert.DoesNotContain("Logo", ScreenText);
        Assert.Contains("TapToPlay=", ScreenText);
        AssertNoErrors();
    }

    [Fact] // 3: pieces fall, land with a sound and score their cells
    public void PiecesLand()
    {
        StartRound();
        var piece = NextPiece();
        float startHeight = piece.transform.position.y;
        Run("wait 0.5");
        Assert.True(piece.transform.position.y < startHeight - 4);
        int cellSum = 0;
        for (int i = 0; i < 3; i++)
        {
            cellSum += Drop();
            Assert.Equal(cellSum, Score);
        }
        Assert.Equal(3, CountPrinted("sound: DownSound"));
        Assert.StartsWith("tower: L0 ", Tower);
        AssertNoErrors();
    }

    [Fact] // 4: swipes and arrow keys turn the tower a quarter each, queued
    public void Turn()
    {
        StartRound();
        Run("swipe left", "wait 0.5");
        Assert.Equal(90, TowerAngle);
        Run("swipe right", "wait 0.5");
        Assert.Equal(0, TowerAngle);
        Run("key RightArrow", "key RightArrow", "wait 1");
        Assert.Equal(180, TowerAngle);
        Run("key LeftArrow", "wait 0.5");
        Assert.Equal(90, TowerAngle);
        Assert.Equal(5, CountPrinted("sound: SwipeSound"));
        AssertNoErrors();
    }

    [Fact] // 5: tap, hold and Down key make the falling piece fast
    public void FastDrop()
    {
        StartRound();
        NextPiece();
        Run("tap");
        Assert.Equal(Generator.GetFastFallSpeed(), FallingPiece.velocity);
        Drop();
        var piece = NextPiece();
        Assert.Equal(Generator.GetFallSpeed(), piece.velocity);
        Run("hold");
        Assert.True(piece.transform.parent != null);
        NextPiece();
        Run("key DownArrow");
        Assert.Equal(Generator.GetFastFallSpeed(), FallingPiece.velocity);
        AssertNoErrors();
    }

    [Fact] // 6: a full layer clears: +9, sound, particles, split block, blocks above fall; the scan drops a cell below ground or in a taken slot
    public void LayerClears()
    {
        StartAtTitle();
        AddBlock(LayerCells(0, 0, 4));
        AddBlock((-1, 0, 1), (-1, 1, 1), (-1, 2, 1));
        AddBlock(LayerCells(1, 0));
        AddBlock((1, 3, -1));
        Run("click Play", "wait 0.6");
        Assert.Equal(9, Score);
        Assert.Contains("sound: GoodSound", Printed);
        var particles = Object.FindObjectOfType<PSColorSwitcher>().GetComponent<ParticleSystem>();
        Assert.True(particles.isPlaying);
        Assert.Equal(800, particles.emission.rate);
        Run("wait 1");
        Assert.Equal("tower: L0 ###|#.#|### L1 #..|...|..#", Tower);
        Assert.Equal(9, Score);
        AssertNoErrors();
        StartAtTitle();
        AddBlock((0, 0, 0), (0, -1, 0));
        AddBlock((0, 0, 0));
        Run("click Play", "wait 0.6");
        Assert.Equal("tower: L0 ...|.#.|...", Tower);
        AssertNoErrors();
    }

    [Fact] // rule: a piece lands on the settled cell under it, on the grid, all its cells in one layer
    public void LandsOnStack()
    {
        StartAtTitle();
        AddBlock(LayerCells(0, 4));
        AddBlock(LayerCells(1, 4));
        Run("click Play", "wait 0.6");
        var piece = NextPiece();
        Drop();
        Assert.Contains(piece.GetComponentsInChildren<Cell>(), cell => cell.transform.localPosition.magnitude > 1);
        Assert.All(piece.GetComponentsInChildren<Cell>(), cell => Assert.Equal(8f, cell.transform.position.y, 3));
        Assert.True(piece.isKinematic);
        Assert.Equal(0, piece.velocity);
        Assert.Equal(8, piece.gameObject.layer);
    }
}
