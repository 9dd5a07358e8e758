using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class H
{
    public static string Dir;
    public static void Start(int w = 1080, int h = 1920, bool tut = false, string dir = null)
    {
        Host.Echo = false; AppStore.Store.ClearOwnedForTest(); UnityEngine.Random.InitState(1);
        Set(typeof(Gameplay), "showIntro", true);
        Dir = dir ?? Path.Combine(Path.GetTempPath(), "tg" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Dir);
        Commands.Launch(Dir, w, h);
        if (!tut) { var s = Sm; s.SetTutorialSwipeLeftShown(); s.SetTutorialSwipeRightShown(); s.SetTutorialTapShown(); s.SetTutorialBorderShown(); }
    }
    public static void Title(bool tut = false, string dir = null) { Start(tut: tut, dir: dir); Run("wait 3"); }
    public static void Play(bool tut = false) { Title(tut); Run("click Play", "wait 0.6"); }
    public static void Run(params string[] c) { foreach (var x in c) Assert.True(Commands.Run(x), x); }
    public static string Scr => Commands.Screen();
    public static bool On(string s) => Scr.Contains(s);
    public static List<string> P => Host.Printed;
    public static int N(string line) => P.Count(l => l == line);
    public static void NoErr() => Assert.DoesNotContain(P, l => l.StartsWith("error:"));
    public static Gameplay G => Gameplay.Instance;
    public static SaveManager Sm => SaveManager.GetInstance();
    public static TetrisGenerator Gen => UnityEngine.Object.FindObjectOfType<TetrisGenerator>();
    static FieldInfo F(Type t, string n) => Scenes.Field(t, n);
    public static object Get(object o, string n) => F(o as Type ?? o.GetType(), n).GetValue(o is Type ? null : o);
    public static void Set(object o, string n, object v) => F(o as Type ?? o.GetType(), n).SetValue(o is Type ? null : o, v);
    public static int Score => (int)Get(G, "score");
    public static int Planet => (int)Get(G, "settingNumber");
    public static float Yaw => Mathf.Round(G.tower.transform.eulerAngles.y) % 360;
    public static Block Falling => UnityEngine.Object.FindObjectsOfType<Block>().FirstOrDefault(b => b.transform.parent == null && b.GetComponentsInChildren<Cell>().Length > 0);
    public static string Tower => Commands.Tower().Split('\n')[0];
    public static int Pref(string k) => PlayerPrefs.GetInt(k);
    public static void Until(Func<bool> c, int max = 1200) { for (int i = 0; i < max && !c(); i++) Host.Step(); Assert.True(c()); }
    public static Block NextPiece() { Until(() => Falling != null); return Falling; }
    // Drops the next piece fast and waits for it to land; returns its cell count.
    public static int Drop()
    {
        var b = NextPiece(); int n = b.GetComponentsInChildren<Cell>().Length;
        Run("key DownArrow"); Until(() => !b || b.transform.parent != null); return n;
    }
    // A settled block in the tower with cells at (column x, layer y, column z), x and z in -1..1.
    public static Block Blk(params (int x, int y, int z)[] cells)
    {
        var t = G.tower; var g = new GameObject("Block"); g.transform.SetParent(t.transform, false);
        var b = g.AddComponent<Block>(); b.mainBlock = t; b.isKinematic = true; b.ScoreEarned = b.isActivated = true;
        foreach (var c in cells) UnityEngine.Object.Instantiate(Gen.cell, g.transform).transform.localPosition = new Vector3(c.x * 3.1f, 1.8f + 3.1f * c.y, c.z * 3.1f);
        b.RefreshCells(); t.Blocks.Add(b); t.checkfield = true; return b;
    }
    public static (int, int, int)[] Layer(int y, params int[] skip) =>
        Enumerable.Range(0, 9).Where(i => !skip.Contains(i)).Select(i => (i % 3 - 1, y, 1 - i / 3)).ToArray();
    // Game over through a column that reaches layer 10.
    public static void Over() { Blk(Enumerable.Range(0, 11).Select(y => (1, y, -1)).ToArray()); Run("wait 0.6"); Assert.True(On("[Restart]")); }
}
