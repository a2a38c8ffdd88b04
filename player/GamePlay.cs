// The GamePlay scene built in code, as the editor's scene holds it, and drawn as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds every object of the scene in its constructor and then serves the text player and the
/// tests. Click presses a button of the shown panel, Piece finds the falling piece, and Draw lays
/// the board beside the hold, the HUD and the shown panel.
/// </summary>
public class GamePlay
{
    /// <summary>
    /// A screen counts as shown while its GameObject is active. texts are its labels, and buttons
    /// are its clickable entries in the order that F1, F2, ... reach them.
    /// </summary>
    public class Panel
    {
        public GameObject panel;
        public List<TMP_Text> texts = new List<TMP_Text>();
        public List<Button> buttons = new List<Button>();
    }

    /// <summary>
    /// The factory in Register sets this on each load, so it points at the newest build; Program
    /// and the tests reach the game only through it.
    /// </summary>
    public static GamePlay current;
    public Data data;
    public Board board;
    public Game_manager manager;
    public Hold hold;
    public Settings settings;
    public GameOver gameOver;
    /// <summary>
    /// Kept so Draw can read the HUD labels that Game_manager writes to.
    /// </summary>
    public TMP_Text score, level, lines, lineClear, b2b, combo;
    public GameObject perfectClear;
    public List<Panel> panels = new List<Panel>();

    /// <summary>
    /// Stores a factory instead of building now: SceneManager.LoadScene clears Engine.scene and
    /// then calls it, so each load makes all objects afresh.
    /// </summary>
    public static void Register() => SceneManager.scenes["GamePlay"] = () => current = new GamePlay();

    GamePlay()
    {
        // Data comes first because the prefab loop below adds to data.prefabs.
        data = Add<Data>("Data");
        GameObject cell = Add<SpriteRenderer>("Cell").gameObject;
        // Taken out of Engine.scene, so the template cell never runs or is found, yet Board can
        // still copy it as cellPrefab.
        Engine.scene.Remove(cell);
        for (int i = 0; i < 7; i++)
        {
            // Prefab i gets type i, so data.prefabs[i] is the prefab of kind i; for example, i = 6
            // gives "Tetrimino T" with type 6. Removing each prefab from the scene means only
            // spawned copies run Start and Update.
            Tetrimino prefab = Add<Tetrimino>("Tetrimino " + "IOLJSZT"[i]);
            prefab.type = i;
            data.prefabs.Add(prefab.gameObject);
            Engine.scene.Remove(prefab.gameObject);
        }
        board = Add<Board>("Board");
        board.cellPrefab = cell;
        Add<Check>("Check");
        Tetrimino_Spawner spawner = Add<Tetrimino_Spawner>("Tetrimino_Spawner");
        // The target fields are private, so they are filled by reflection through Set.
        Set(spawner, "data", data);
        hold = Add<Hold>("Hold");
        Set(hold, "Clone_Folder", hold.transform);
        settings = Add<Settings>("Settings");
        gameOver = Add<GameOver>("GameOver");

        Panel over = AddPanel("Game Over");
        gameOver.gameOverPanel = over.panel;
        Set(gameOver, "settings", settings);
        // These two labels belong to the Game Over panel but are handed to the manager below,
        // which writes the final and best score into them.
        TMP_Text overScore = Text(over.texts, "Score"), overBest = Text(over.texts, "Best Score");
        // Button order sets the F key: Restart is F1 (Click(0)), Setting is F2 and Exit is F3.
        AddButton(over, "Restart", gameOver.RestartGame);
        AddButton(over, "Setting", gameOver.Setting);
        AddButton(over, "Exit", gameOver.ExitGame);

        Panel keys = AddPanel("Settings");
        settings.settings = keys.panel;
        Set(settings, "data", data);
        // The seven key buttons come first, so Click(0) to Click(6) pick binding i; each lambda
        // captures its own i from Select. AddButton returns each button's label, which Settings
        // rewrites every Update. Move Delay - and + follow as indexes 7 and 8, and Back is 9.
        Set(settings, "key_Text", Enumerable.Range(0, 7).Select(i => AddButton(keys, "", () => settings.SelectKey(i))).ToList());
        Set(settings, "move_delay_Text", Text(keys.texts, "Move Delay"));
        AddButton(keys, "Move Delay -", () => settings.ChangeMoveDelay(-0.05f));
        AddButton(keys, "Move Delay +", () => settings.ChangeMoveDelay(0.05f));
        // Back reuses GameOver.Setting, the same handler that opened this panel from Game Over.
        AddButton(keys, "Back", gameOver.Setting);

        // HUD labels belong to no panel; this list only collects them.
        var hud = new List<TMP_Text>();
        perfectClear = Text(hud, "Perfect Clear").gameObject;
        // Starts hidden; Draw lists it only while it is active.
        perfectClear.SetActive(false);
        manager = Add<Game_manager>("Game_manager");
        Set(manager, "Tetrimino_Spawner", spawner);
        Set(manager, "gameOver", gameOver);
        Set(manager, "score_Text", score = Text(hud, "Score"));
        Set(manager, "level_Text", level = Text(hud, "Level"));
        Set(manager, "lines_Text", lines = Text(hud, "Lines"));
        // Two labels for the clear text; lineClear keeps the first, and only that one is drawn and
        // tested.
        Set(manager, "line_clear_Text", new List<TMP_Text> { (lineClear = Text(hud, "")), Text(hud, "") });
        Set(manager, "B2B_Text", b2b = Text(hud, ""));
        Set(manager, "Combo_Text", combo = Text(hud, ""));
        Set(manager, "gameOver_ScoreText", overScore);
        Set(manager, "gameOver_BestScoreText", overBest);
        Set(manager, "PC_Text", perfectClear);

        KeyBindingManager binding = Add<KeyBindingManager>("KeyBindingManager");
        Set(binding, "settings", settings);
        Set(binding, "data", data);
    }

    // As Unity's loader fills a private [SerializeField] field.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    /// <summary>
    /// Each new GameObject adds itself to Engine.scene, so anything not removed afterwards takes
    /// part in every frame.
    /// </summary>
    static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();
    /// <summary>
    /// The name and the text are the same string.
    /// </summary>
    static TMP_Text Text(List<TMP_Text> list, string text)
    {
        TMP_Text label = Add<TMP_Text>(text);
        label.text = text;
        list.Add(label);
        return label;
    }
    /// <summary>
    /// Registration order decides which panel Active returns: Game Over is checked before Settings.
    /// </summary>
    Panel AddPanel(string name)
    {
        var panel = new Panel { panel = new GameObject(name) };
        panels.Add(panel);
        return panel;
    }
    static TMP_Text AddButton(Panel panel, string label, Action click)
    {
        // The label goes into a throwaway list, so button labels never count as panel texts; Draw
        // reads them through the Button's GameObject instead.
        TMP_Text text = Text(new List<TMP_Text>(), label);
        Button button = text.gameObject.AddComponent<Button>();
        button.onClick.AddListener(click);
        panel.buttons.Add(button);
        return text;
    }

    /// <summary>
    /// Null when no panel is shown, which is the case during play.
    /// </summary>
    public Panel Active() => panels.FirstOrDefault(p => p.panel.activeSelf);

    // F1, F2, ... : the active panel's buttons in order.
    public void Click(int i)
    {
        Panel panel = Active();
        // An index past the button count, or no shown panel, does nothing.
        if (panel != null && i < panel.buttons.Count) panel.buttons[i].onClick.Invoke();
    }

    /// <summary>
    /// Prefabs are out of the scene, and a spawned copy has no block_grid until its Start runs. A
    /// piece that failed to spawn disables itself, so none of these count as the falling piece.
    /// </summary>
    public Tetrimino Piece() =>
        Engine.scene.Select(g => g.GetComponent<Tetrimino>()).FirstOrDefault(t => t != null && t.enabled && t.block_grid != null);

    /// <summary>
    /// Out-of-range cells read as empty '_', so a piece grid can be laid over the board at any
    /// offset, including a negative pos.y.
    /// </summary>
    static char At(List<List<char>> grid, int y, int x) =>
        y >= 0 && y < grid.Count && x >= 0 && x < grid[y].Count ? grid[y][x] : '_';

    public string Draw()
    {
        Tetrimino piece = Piece();
        var field = new List<string> { "+----------+" };
        for (int y = 0; y < board.grid.Count; y++)
        {
            string row = "|";
            for (int x = 0; x < board.grid[y].Count; x++)
            {
                // Board cell (y, x) maps to piece cell (y - pos.y, x - pos.x). For example, a T at
                // pos (3, 0) covers x = 4 of row 0 and x = 3..5 of row 1. A filled piece cell wins
                // over the board.
                char falling = piece == null ? '_' : At(piece.block_grid, y - piece.pos.y, x - piece.pos.x);
                Color c = board.grid[y][x].GetComponent<SpriteRenderer>().color;
                // A locked cell with alpha 0 is empty and shows as '.'. Any other cell is a '#'
                // coloured by a 24-bit ANSI code; for example, colour (1, 0, 0) gives
                // ESC[38;2;255;0;0m#ESC[0m.
                row += falling != '_' ? char.ToUpper(falling).ToString()
                    : c.a == 0 ? "." : $"\x1b[38;2;{(int)(c.r * 255)};{(int)(c.g * 255)};{(int)(c.b * 255)}m#\x1b[0m";
            }
            field.Add(row + "|");
        }
        // The bottom border reuses the top line.
        field.Add(field[0]);

        var side = new List<string> { "Hold" };
        for (int y = 0; y < 4; y++)
            side.Add(new string(Enumerable.Range(0, 4).Select(x => hold.type < 0 ? ' ' : char.ToUpper(At(data.blocks_grid[hold.type], y, x))).ToArray()).Replace('_', ' '));
        // Multi-line labels such as "Score\n0000000" take one side row per line.
        foreach (TMP_Text text in new[] { score, level, lines, lineClear, b2b, combo }) side.AddRange(text.text.Split('\n'));
        if (perfectClear.activeSelf) side.Add("Perfect Clear");
        Panel panel = Active();
        if (panel != null)
        {
            side.Add("== " + panel.panel.name + " ==");
            foreach (TMP_Text text in panel.texts) side.AddRange(text.text.Split('\n'));
            for (int i = 0; i < panel.buttons.Count; i++) side.Add("F" + (i + 1) + " [" + panel.buttons[i].GetComponent<TMP_Text>().text + "]");
        }
        // Where the field is shorter, 12 spaces stand in for its row, the width of the border, so
        // the side text keeps its column.
        int n = Math.Max(field.Count, side.Count);
        return string.Join("\n", Enumerable.Range(0, n).Select(i =>
            (i < field.Count ? field[i] : new string(' ', 12)) + "   " + (i < side.Count ? side[i] : "")));
    }
}
