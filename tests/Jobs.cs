// What the game does, played through the GamePlay scene as player/ builds it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the scene anew and steps Engine.Frame by hand at 60 frames a second, pressing
/// the default bindings: arrows, Space, Z and X to turn, and C to hold. Engine, Input, Time and
/// PlayerPrefs are static and shared, which is why the tests run one at a time.
/// </summary>
public class Jobs
{
    /// <summary>
    /// Read through GamePlay.current on each use, so after Start these see the newly built scene.
    /// </summary>
    GamePlay game => GamePlay.current;
    Game_manager manager => game.manager;
    Tetrimino piece => game.Piece();

    public Jobs()
    {
        // Each test gets a fresh PlayerPrefs file, so best scores and settings never carry over
        // between tests; assigning path also drops the cached values.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString(), "PlayerPrefs.txt");
        // The settings tests leave timeScale at 0, which would freeze deltaTime in the next test.
        Time.timeScale = 1;
        // The Exit test sets quit.
        Engine.quit = false;
        GamePlay.Register();
    }

    // A new game; first, when given, is the first piece's kind; blocked fills the top row.
    void Start(int first = -1, bool blocked = false)
    {
        SceneManager.LoadScene("GamePlay");
        // After one frame the first piece exists, but because it was made during that frame it has
        // not run Start. Changing its type here therefore decides its grid and spawn row.
        Frames(1);
        if (first >= 0) Engine.scene.Select(g => g.GetComponent<Tetrimino>()).Single(t => t != null).type = first;
        // A full top row makes the piece's spawn check fail, which reaches the Game Over panel at
        // once.
        if (blocked) Fill(0, "xxxxxxxxxx");
        Frames(1);
    }
    static void Frames(int n, params KeyCode[] keys)
    {
        // The same keys every frame count as held, so GetKeyDown is true only in the first frame.
        for (int i = 0; i < n; i++) Engine.Frame(1 / 60f, keys);
    }
    static void Press(KeyCode key)
    {
        // One frame down and one frame up, so the next Press is a new key-down.
        Frames(1, key);
        Frames(1);
    }
    void Fill(int y, string row)
    {
        for (int x = 0; x < 10; x++)
        {
            manager.grid[y][x] = row[x];
            // Kind 0's colour is used only to make the cell visible.
            if (row[x] != '_') game.board.SetBlock(y, x, 0);
        }
    }
    static string[] Rows(IEnumerable<List<char>> rows) => rows.Select(r => string.Concat(r)).ToArray();
    static bool Lit(GameObject cell) => cell.GetComponent<SpriteRenderer>().color.a > 0;

    [Fact]
    public void StartShowsAnEmptyFieldAndTheFirstPieceOfABag()
    {
        Start();
        Assert.DoesNotContain(game.board.grid.SelectMany(r => r), Lit);
        Assert.Equal(new[] { "Score\n0000000", "Level\n0000000", "Lines\n0000000" }, new[] { game.score.text, game.level.text, game.lines.text });
        // The bag holds the six kinds not yet dealt, so together with the current piece they make
        // 0..6.
        Assert.Equal(Enumerable.Range(0, 7), manager.bag.Append(piece.type).OrderBy(t => t));
        Assert.Equal(new Vector2Int(3, piece.type < 2 ? -1 : 0), piece.pos);
    }

    [Fact]
    public void ArrowsMoveAColumnAndRepeatWhileHeld()
    {
        Start(6);
        Press(KeyCode.RightArrow);
        Assert.Equal(4, piece.pos.x);
        Frames(10, KeyCode.LeftArrow); // pressed, then once again after Data.move_delay (0.1 s)
        Assert.Equal(2, piece.pos.x);
    }

    [Fact]
    public void SoftDropMovesARowAndRepeatsWhileHeld()
    {
        Start(6);
        Frames(10, KeyCode.DownArrow);
        // With the default 0.1 s delay, ten frames give the press and one repeat: row 0 to 2.
        Assert.Equal(2, piece.pos.y);
    }

    [Fact]
    public void HardDropLocksAtTheBottom()
    {
        Start(6);
        Press(KeyCode.Space);
        // A T hard-dropped from column 3 rests in rows 18 and 19; the piece now falling is the
        // next one, near the top.
        Assert.Equal(new[] { "____t_____", "___ttt____" }, Rows(manager.grid.Skip(18)));
        Assert.True(piece.pos.y <= 0);
    }

    [Fact]
    public void TurnsOnItsOwnCopy()
    {
        Start(6);
        Press(KeyCode.X);
        Assert.Equal(1, piece.face);
        Assert.Equal(new[] { "_t_", "_tt", "_t_" }, Rows(piece.block_grid));
        // Data's template still has its first row, because the turn worked on a copy.
        Assert.Equal("_t_", string.Concat(game.data.blocks_grid[6][0]));
        Press(KeyCode.Z);
        Assert.Equal(0, piece.face);
        Assert.Equal(new[] { "_t_", "ttt", "___" }, Rows(piece.block_grid));
    }

    [Fact]
    public void WallsStopAMoveAndTurnsKickOffThem()
    {
        Start(6);
        Press(KeyCode.X);
        for (int i = 0; i < 6; i++) Press(KeyCode.LeftArrow);
        // Turned right, the T's left column is empty, so pos.x can reach -1.
        Assert.Equal(-1, piece.pos.x);
        Press(KeyCode.Z); // 1>0 of Data.WallKicksOLJSZT: (0,0) is in the wall, (1,0) fits
        Assert.Equal((0, new Vector2Int(0, 0)), (piece.face, piece.pos));
        Start(0);
        Press(KeyCode.X); // 0>1 of Data.WallKicksI: only (-2,1) keeps it in the field
        Assert.Equal((1, new Vector2Int(1, 0)), (piece.face, piece.pos));
        Start(0);
        Press(KeyCode.Z); // 0>3: only (2,1)
        Assert.Equal((3, new Vector2Int(5, 0)), (piece.face, piece.pos));
    }

    [Fact]
    public void APieceFallsLocksAndEverySevenHoldAllKinds()
    {
        Start();
        int next = manager.bag[0];
        // Twenty-two seconds at one row a second let the first piece fall, fail one step and lock,
        // while the next piece has only started falling.
        Frames(60 * 22);
        Assert.Equal(4, manager.grid.SelectMany(r => r).Count(c => c != '_'));
        Assert.Equal(4, game.board.grid.SelectMany(r => r).Count(Lit));
        Assert.Equal(next, piece.type);
        Start();
        // Each run of seven hard drops deals every kind once.
        for (int bag = 0; bag < 2; bag++)
        {
            var kinds = new List<int>();
            for (int i = 0; i < 7; i++)
            {
                kinds.Add(piece.type);
                Press(KeyCode.Space);
            }
            Assert.Equal(Enumerable.Range(0, 7), kinds.OrderBy(k => k));
            // Clearing sets only the manager's grid; board cells stay lit, which these checks do
            // not read.
            for (int y = 0; y < 20; y++) Fill(y, "__________");
        }
    }

    [Theory]
    [InlineData("x_________", 100, false)]
    [InlineData("__________", 3600, true)]
    public void AFullRowClearsAndScores(string above, int score, bool perfect)
    {
        Start(0);
        Fill(19, "xxx____xxx");
        Fill(18, above);
        Press(KeyCode.Space);
        Assert.Equal(above, string.Concat(manager.grid[19]));
        Assert.Equal(above.Select(c => c != '_'), game.board.grid[19].Select(Lit));
        Assert.Equal((1, score, "Single", perfect), (manager.lines, manager.score, game.lineClear.text, game.perfectClear.activeSelf));
        Assert.Equal("Lines\n0000001", game.lines.text);
    }

    [Theory]
    [InlineData(KeyCode.X, 1200, "T-Spin\nDouble")]
    [InlineData(KeyCode.Z, 200, "T-Spin\nMini\nSingle")]
    [InlineData(KeyCode.None, 100, "Single")]
    public void ATurnedTScoresATSpin(KeyCode turn, int score, string text)
    {
        Start(6);
        // The T is turned right, so its stem fits the one-wide slot at column 4, and with
        // move_delay 0 the soft drop steps every frame until the T rests with pos.y 17.
        Fill(19, "xxxx_xxxxx");
        Fill(18, "xxx___xxxx");
        game.data.move_delay = 0;
        Press(KeyCode.X);
        Frames(20, KeyCode.DownArrow);
        // The block at row 17, column 5, is placed after the T is in the slot. With it, X (T
        // pointing down, clearing two rows) and Z (back to flat, one row) score as T-spins, while
        // no turn is a plain single.
        Fill(17, "_____x____");
        Press(turn);
        Press(KeyCode.Space);
        Assert.Equal((score, text), (manager.score, game.lineClear.text));
    }

    [Fact]
    public void HoldSwapsOnceUntilTheNextLock()
    {
        Start();
        int first = piece.type;
        List<int> bag = manager.bag.ToList();
        Press(KeyCode.C);
        Assert.Equal((first, bag[0]), (game.hold.type, piece.type));
        // A second hold before a lock changes nothing.
        Press(KeyCode.C);
        Assert.Equal((first, bag[0]), (game.hold.type, piece.type));
        Press(KeyCode.Space);
        Assert.Equal(bag[1], piece.type);
        // After a lock, holding brings the held kind back and holds the new one.
        Press(KeyCode.C);
        Assert.Equal((bag[1], first), (game.hold.type, piece.type));
    }

    [Fact]
    public void ABlockedSpawnEndsTheGameAndKeepsTheBestScore()
    {
        Start();
        manager.score = 700;
        // Hard drops stack pieces until one cannot spawn; the score set beforehand becomes the
        // best score.
        for (int i = 0; i < 60 && !manager.lose; i++) Press(KeyCode.Space);
        Assert.True(manager.lose);
        Assert.Null(game.Piece());
        Assert.Equal(game.gameOver.gameOverPanel, game.Active().panel);
        Assert.Equal(new[] { "Score :\n 0000700", "Best Score :\n 0000700" }, game.Active().texts.Select(t => t.text));
        // Reassigning the same path drops the cached values, so the next game reads the best score
        // back from the saved file.
        PlayerPrefs.path = PlayerPrefs.path;
        Start(blocked: true);
        Assert.Equal("Best Score :\n 0000700", game.Active().texts[1].text);
    }

    [Fact]
    public void RestartStartsANewGame()
    {
        Start(blocked: true);
        game.Click(0);
        // Two frames: the first piece is made while the new objects start, and it starts only in
        // the frame after.
        Frames(2);
        Assert.False(manager.lose);
        Assert.Null(game.Active());
        Assert.NotNull(game.Piece());
    }

    [Fact]
    public void SettingsBindAKeyThatTheNextGameObeys()
    {
        Start(blocked: true);
        game.Click(1);
        Assert.Equal((0f, game.settings.settings), (Time.timeScale, game.Active().panel));
        // Before a binding is chosen, a key press binds nothing.
        Press(KeyCode.A); // no action chosen yet
        Assert.Equal(KeyCode.Z, game.data.custom_key[0]);
        // F4 picks binding 3, Left.
        game.Click(3);
        Frames(1);
        Assert.StartsWith("> Left : LeftArrow", game.Active().buttons[3].GetComponent<TMP_Text>().text);
        // Escape does not change the binding; the next key, A, does.
        Press(KeyCode.Escape);
        Assert.Equal(KeyCode.LeftArrow, game.data.custom_key[3]);
        Press(KeyCode.A);
        Assert.Equal("Left : A", game.Active().buttons[3].GetComponent<TMP_Text>().text);
        // Index 9 is Back.
        game.Click(9);
        Assert.Equal((1f, game.gameOver.gameOverPanel), (Time.timeScale, game.Active().panel));
        game.Click(0);
        Frames(2);
        Press(KeyCode.A);
        // In the new game, A moves the piece left, from column 3 to 2.
        Assert.Equal(2, piece.pos.x);
    }

    [Fact]
    public void MoveDelayIsSavedForTheNextGame()
    {
        Start(blocked: true);
        game.Click(1);
        // Index 8 is Move Delay +, so 0.1 + 0.05 gives 0.15, saved and read again by the next
        // game.
        game.Click(8);
        game.Click(9);
        game.Click(0);
        Frames(2);
        Assert.Equal(0.15f, game.data.move_delay, 3);
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        Start(blocked: true);
        // F3 is Exit.
        game.Click(2);
        Assert.True(Engine.quit);
    }
}
