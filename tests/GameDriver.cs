/*
 * Drives the game for the tests by sending text commands through Commands, stepping frames through
 * Host and reading private state by reflection. Start resets global state shared between runs:
 * console echo, store ownership, the Random seed and the static intro flag. It then launches into
 * a data folder. StartAtTitle and StartRound build on Start by waiting out the splash and the
 * camera move. Because all of this state is static, the assembly attribute turns off parallel test
 * runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through the start's commands, as a player would, and reads what it shows.
static class GameDriver
{
    /// <summary>
    /// Set by every Start; passing it back to Start relaunches over the same saves, which is how
    /// tests check what persisted.
    /// </summary>
    public static string DataFolder;

    public static void Start(int width = 1080, int height = 1920, bool withTutorials = false, string dataFolder = null)
    {
        Host.Echo = false;
        AppStore.Store.ClearOwnedForTest();
        // A fixed seed makes the run repeatable from launch to launch.
        UnityEngine.Random.InitState(1);
        // Resetting the static flag makes each launch play the intro as a first load would, which
        // RoundStart checks.
        SetField(typeof(Gameplay), "showIntro", true);
        // Without a given folder each launch gets a fresh, uniquely named folder, so saves from
        // earlier runs never leak in.
        DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "tg" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataFolder);
        Commands.Launch(DataFolder, width, height);
        // Unless tutorials are wanted, all four are marked seen, so pieces fall without tutorial
        // pauses.
        if (!withTutorials)
        {
            var saves = Saves;
            saves.SetTutorialSwipeLeftShown();
            saves.SetTutorialSwipeRightShown();
            saves.SetTutorialTapShown();
            saves.SetTutorialBorderShown();
        }
    }

    public static void StartAtTitle(bool withTutorials = false, string dataFolder = null)
    {
        Start(withTutorials: withTutorials, dataFolder: dataFolder);
        // Three seconds cover the 1.5 s splash and the intro logo, which RoundStart sees gone by
        // then.
        Run("wait 3");
    }

    public static void StartRound(bool withTutorials = false)
    {
        StartAtTitle(withTutorials);
        // RoundStart shows the game still paused at 0.4 s and running by 0.6 s, once the camera
        // arrives.
        Run("click Play", "wait 0.6");
    }

    public static void Run(params string[] commands)
    {
        // Each command must report success; the command text is the failure message.
        foreach (var command in commands) Assert.True(Commands.Run(command), command);
    }

    public static string ScreenText => Commands.Screen();
    public static bool ScreenShows(string text) => ScreenText.Contains(text);
    public static List<string> Printed => Host.Printed;
    public static int CountPrinted(string line) => Printed.Count(printed => printed == line);
    public static void AssertNoErrors() => Assert.DoesNotContain(Printed, line => line.StartsWith("error:"));
    public static Gameplay Game => Gameplay.Instance;
    public static SaveManager Saves => SaveManager.GetInstance();
    public static TetrisGenerator Generator => UnityEngine.Object.FindObjectOfType<TetrisGenerator>();
    static FieldInfo Field(Type type, string name) => Scenes.Field(type, name);
    /// <summary>
    /// Passing a Type reads a static field, with a null instance; any other owner reads that
    /// object's instance field.
    /// </summary>
    public static object GetField(object owner, string name) => Field(owner as Type ?? owner.GetType(), name).GetValue(owner is Type ? null : owner);
    public static void SetField(object owner, string name, object value) => Field(owner as Type ?? owner.GetType(), name).SetValue(owner is Type ? null : owner, value);
    public static int Score => (int)GetField(Game, "score");
    public static int Planet => (int)GetField(Game, "settingNumber");
    /// <summary>
    /// Rounding before the modulo folds near-full turns back to zero, for example 359.7 rounds to
    /// 360 and gives 0.
    /// </summary>
    public static float TowerAngle => Mathf.Round(Game.tower.transform.eulerAngles.y) % 360;
    /// <summary>
    /// The falling piece is the Block that has cells but no parent; settled blocks hang under the
    /// tower.
    /// </summary>
    public static Block FallingPiece => UnityEngine.Object.FindObjectsOfType<Block>().FirstOrDefault(block => block.transform.parent == null && block.GetComponentsInChildren<Cell>().Length > 0);
    public static string Tower => Commands.Tower().Split('\n')[0];
    public static int SavedInt(string key) => PlayerPrefs.GetInt(key);

    public static void StepUntil(Func<bool> condition, int maxFrames = 1200)
    {
        // The final assert fails the test if the condition is still false after maxFrames steps.
        for (int i = 0; i < maxFrames && !condition(); i++) Host.Step();
        Assert.True(condition());
    }

    public static Block NextPiece()
    {
        StepUntil(() => FallingPiece != null);
        return FallingPiece;
    }

    // Drops the next piece fast and waits for it to land; returns its cell count.
    public static int Drop()
    {
        var piece = NextPiece();
        int cellCount = piece.GetComponentsInChildren<Cell>().Length;
        Run("key DownArrow");
        // Landing shows up as the piece gaining a parent; the !piece check also ends the wait if
        // the piece is gone.
        StepUntil(() => !piece || piece.transform.parent != null);
        return cellCount;
    }

    // A settled block in the tower with cells at (column x, layer y, column z), x and z in -1..1.
    public static Block AddBlock(params (int x, int y, int z)[] cells)
    {
        var tower = Game.tower;
        var blockObject = new GameObject("Block");
        blockObject.transform.SetParent(tower.transform, false);
        var block = blockObject.AddComponent<Block>();
        block.mainBlock = tower;
        block.isKinematic = true;
        block.ScoreEarned = true;
        block.isActivated = true;
        foreach (var cell in cells)
        {
            // Cells sit on a 3.1 grid above a 1.8 base; for example, (1, 2, -1) goes to (3.1, 8.0,
            // -3.1), the height LandsOnStack expects for layer 2.
            UnityEngine.Object.Instantiate(Generator.cell, blockObject.transform).transform.localPosition = new Vector3(cell.x * 3.1f, 1.8f + 3.1f * cell.y, cell.z * 3.1f);
        }
        // The cell list is rebuilt, the block is registered in the tower, and checkfield is
        // raised. LayerClears relies on this for hand-built layers to be scored on the next
        // update.
        block.RefreshCells();
        tower.Blocks.Add(block);
        tower.checkfield = true;
        return block;
    }

    // The cells of layer y, less those at the given indices (0 to 8, by rows from z = 3.1).
    public static (int, int, int)[] LayerCells(int layer, params int[] skipped) =>
        Enumerable.Range(0, 9).Where(index => !skipped.Contains(index)).Select(index => (index % 3 - 1, layer, 1 - index / 3)).ToArray();

    // Game over through a column that reaches layer 10.
    public static void EndRound()
    {
        // Eleven cells stacked in the corner column x = 1, z = -1, covering layers 0 to 10.
        AddBlock(Enumerable.Range(0, 11).Select(layer => (1, layer, -1)).ToArray());
        Run("wait 0.6");
        Assert.True(ScreenShows("[Restart]"));
    }
}
