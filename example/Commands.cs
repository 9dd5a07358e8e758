/*
 * Drives the game from typed commands and prints what the screen shows. Launch resets the host,
 * registers the built scenes and loads the first one. Run then turns each command into pointer,
 * key, click or wait input and advances the host by frames or seconds. Screen walks the active
 * hierarchy and adds the tower view. Tower maps cells into the tower's own 3×3 grid with the same
 * 3.1 unit and 1.8 base height that Block uses when a piece lands, and Footprint draws each layer
 * as three rows.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The start's part of the player: typed commands become input, and the screen is printed as text.
public static class Commands
{
    // Registers the scenes and the Boom prefab and loads Splash, as the engine does at launch.
    public static void Launch(string dataPath, int width = 1080, int height = 1920)
    {
        Host.Reset(dataPath, width, height);
        // Passes the Splash and Main builders and the Boom prefab to the host before the first
        // scene is loaded.
        Scenes.Register();
        Host.LoadFirstScene();
    }

    /// <summary>
    /// Screen midpoint in pixels, for example (540, 960) at 1080×1920; every pointer command starts
    /// from here.
    /// </summary>
    static Vector2 Centre => new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);

    // Runs one command; returns false when the command is not known.
    public static bool Run(string line)
    {
        // RemoveEmptyEntries stops repeated spaces from making empty words; a blank line gives no
        // words and counts as handled, with nothing printed.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        switch (words[0])
        {
            // The press and the release happen on separate steps, so each lands on its own frame.
            case "tap":
                Host.SetPointer(Centre, true);
                Host.Step();
                Host.SetPointer(Centre, false);
                Host.Step();
                return true;
            case "hold":
                Host.SetPointer(Centre, true);
                // Keeps the pointer down for one second of game time, longer than the 0.3
                // tapMinDuration wired on the tower.
                Host.Wait(1f);
                Host.SetPointer(Centre, false);
                Host.Step();
                return true;
            // Only "left" and "right" are accepted; any other word falls through to the
            // unknown-command message.
            case "swipe" when words.Length == 2 && (words[1] == "left" || words[1] == "right"):
                float direction = words[1] == "left" ? -1f : 1f;
                // Starts 150 pixels on the side opposite the direction, so the path is centred on
                // the screen.
                var start = Centre - new Vector2(direction * 150f, 0f);
                // Six pressed frames 60 pixels apart: a right swipe at 1080 wide goes from x 390
                // to 690.
                for (int i = 0; i <= 5; i++)
                {
                    Host.SetPointer(start + new Vector2(direction * 60f * i, 0f), true);
                    Host.Step();
                }
                Host.SetPointer(start + new Vector2(direction * 300f, 0f), false);
                Host.Step();
                return true;
            // The key word must be a KeyCode name, matched with case, such as Space or Escape.
            case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                Host.PressKey(key);
                Host.Step();
                return true;
            case "click" when words.Length == 2:
                var button = Find<Button>(words[1]);
                if (button == null)
                {
                    // A missing button is reported but still counts as a known command.
                    Host.Print("no button: " + words[1]);
                    return true;
                }
                // Sends down, up and click straight to the button, so a click works wherever the
                // button sits and without any pointer position.
                var data = new PointerEventData(null);
                button.OnPointerDown(data);
                button.OnPointerUp(data);
                button.OnPointerClick(data);
                Host.Step();
                return true;
            // Invariant culture, so "0.5" parses the same whatever the machine's locale is.
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                Host.Wait(seconds);
                return true;
        }
        // Reached by an unknown first word or by a known one with the wrong arguments.
        Host.Print("unknown command: " + line.Trim());
        return false;
    }

    // The active component of that type on an object of that name, in hierarchy order.
    public static T Find<T>(string name) where T : Component =>
        Host.Roots().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponentsInChildren<T>()).FirstOrDefault(c => c.gameObject.name == name);

    public static string Screen()
    {
        var line = new StringBuilder("screen:");
        foreach (var root in Host.Roots()) Describe(root, line, false);
        return line + "\n" + Tower();
    }

    /// <summary>
    /// An inactive object skips its whole subtree. Buttons print as [name], non-empty texts as
    /// name="text", and sprites only outside buttons, so button art is not listed a second time.
    /// </summary>
    static void Describe(GameObject g, StringBuilder line, bool inButton)
    {
        if (!g.activeInHierarchy) return;
        var button = g.GetComponent<Button>();
        var text = g.GetComponent<Text>();
        var image = g.GetComponent<Image>();
        if (button != null) line.Append(" [" + g.name + "]");
        if (text != null && !string.IsNullOrEmpty(text.text)) line.Append(" " + g.name + "=\"" + text.text + "\"");
        if (image != null && image.sprite != null && button == null && !inButton) line.Append(" " + g.name + "(" + image.sprite.name + ")");
        // inButton stays true below any button, so images nested under a button are hidden too.
        for (int i = 0; i < g.transform.childCount; i++) Describe(g.transform.GetChild(i).gameObject, line, inButton || button != null);
    }

    // The tower's layers and the falling piece, in the tower's own axes.
    public static string Tower()
    {
        var gameplay = Gameplay.Instance;
        // With no Gameplay or no tower, the falling piece is not reported either.
        if (gameplay == null || gameplay.tower == null) return "tower: none";
        var tower = gameplay.tower.transform;
        var layers = tower.GetComponentsInChildren<Cell>().Select(c => Cell(tower, c)).ToList();
        var line = new StringBuilder("tower:");
        // Top is -1 when there are no cells, so the loop prints no layers.
        int top = layers.Count == 0 ? -1 : layers.Max(c => c.layer);
        // Every layer up to the highest is printed, so an empty layer in between shows as
        // "...|...|...".
        for (int i = 0; i <= top; i++) line.Append(" L" + i + " " + Footprint(layers.Where(c => c.layer == i)));
        line.Append("\nfalling: ");
        // The falling piece is the Block with no parent, because Land parents each landed block to
        // the tower.
        var piece = UnityEngine.Object.FindObjectsOfType<Block>().FirstOrDefault(b => b.transform.parent == null);
        var cells = piece == null ? new Cell[0] : piece.GetComponentsInChildren<Cell>();
        if (cells.Length == 0) return line + "none";
        float low = cells.Min(c => c.transform.position.y);
        // The footprint of the falling piece ignores its layer; y is the world height of its
        // lowest cell.
        return line + Footprint(cells.Select(c => Cell(tower, c))) + " y=" + low.ToString("0.0", CultureInfo.InvariantCulture);
    }

    static (int layer, int row, int column) Cell(Transform tower, Cell cell)
    {
        var p = Quaternion.Inverse(tower.rotation) * (cell.transform.position - tower.position);
        // Example: local (3.1, 8.0, -3.1) gives layer round(6.2/3.1)=2, row 1-round(-1)=2, column
        // round(1)+1=2; +z is the top row and +x is the right column.
        return (Mathf.RoundToInt((p.y - 1.8f) / 3.1f), 1 - Mathf.RoundToInt(p.z / 3.1f), Mathf.RoundToInt(p.x / 3.1f) + 1);
    }

    static string Footprint(System.Collections.Generic.IEnumerable<(int layer, int row, int column)> cells)
    {
        var grid = new[] { "...".ToCharArray(), "...".ToCharArray(), "...".ToCharArray() };
        foreach (var c in cells)
            if (c.row >= 0 && c.row < 3 && c.column >= 0 && c.column < 3) grid[c.row][c.column] = '#';
        // Rows are joined top first, for example "#..|...|..#".
        return string.Join("|", grid.Select(r => new string(r)));
    }
}
