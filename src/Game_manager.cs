/*
 * Owns the logical playfield as a height-by-width char grid, with '_' for empty and row 0 at the
 * top. It also holds the seven-piece bag and the score, lines, level, combo and back-to-back
 * counters. Start resets the counters, fills the bag, spawns the piece at bag[0] and removes it
 * from the bag. Update refills an empty bag and redraws the labels. CheckAndClearLines runs after
 * a piece settles: it removes full rows from this grid and from Board's sprites together, then
 * scores with Data.scoreTable and updates the clear, combo and B2B labels.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TMPro;

public class Game_manager : MonoBehaviour
{
    [SerializeField] private Data data;
    [SerializeField] public List<int> bag = new List<int>();
    public bool hold_flag = true;
    public bool lose = false;

    [SerializeField] public int level;
    [SerializeField] public int lines;
    [SerializeField] public int score;
    
    [SerializeField] private Board board;
    [SerializeField] private Tetrimino_Spawner Tetrimino_Spawner;
    [SerializeField] private GameOver gameOver;

    [SerializeField] private TMP_Text score_Text;
    [SerializeField] private TMP_Text lines_Text;
    [SerializeField] private TMP_Text level_Text;
    [SerializeField] private List<TMP_Text> line_clear_Text;
    [SerializeField] private TMP_Text B2B_Text;
    [SerializeField] private TMP_Text Combo_Text;
    [SerializeField] private TMP_Text gameOver_ScoreText;
    [SerializeField] private TMP_Text gameOver_BestScoreText;
    [SerializeField] private GameObject PC_Text;
    [SerializeField] private int B2B_Count;
    [SerializeField] private int combo;
    

    public int width;
    public int height;
    public List<List<char>> grid;
    
    private Dictionary<int, string> line_dict;
    void Start()
    {
        level = 0;
        lines = 0;
        score = 0;
        B2B_Count = 0;
        combo = 0;
        bag.Clear();
        // random_bag returns 0 to 6 in shuffled order, so each type appears once per bag.
        bag = random_bag();

        board = FindFirstObjectByType<Board>();
        data = FindFirstObjectByType<Data>();
        width = data.w;
        height = data.h;
        score_Text.text = "";
        line_clear_Text[0].text = "";
        line_clear_Text[1].text = "";
        B2B_Text.text = "";
        Combo_Text.text = "";
        lines_Text.text = "";
        level_Text.text = "";
        Tetrimino_Spawner.SpawnPrefab(bag[0] ,new Vector2(0,0));
        grid = new List<List<char>>();
        for(int i = 0; i<height;i++){
            grid.Add(new List<char>());
            for(int j = 0; j<width;j++){
                grid[i].Add('_');
            }
        }
        line_dict = new Dictionary<int, string>
        {
            { 0, "" },
            { 1, "Single" },
            { 2, "Double" },
            { 3, "Triple" },
            { 4, "Tetris" }
        };

        // Drops the type just spawned so that bag[0] is the next piece.
        bag.RemoveAt(0);
        

    }

    void Update()
    {
        // An emptied bag is refilled on the next frame.
        if(bag.Count == 0) bag = random_bag();
        score_Text.text = "Score\n" + score.ToString().PadLeft(7, '0');
        level_Text.text = "Level\n" + level.ToString().PadLeft(7, '0');
        lines_Text.text = "Lines\n" + lines.ToString().PadLeft(7, '0');
        
    }
    public void CheckAndClearLines(int tspin)
    {   int cleared = 0;
        // Scans from the bottom up. Removing a full row and inserting a blank one at index 0 moves
        // every row above down by one into index y, and y++ cancels the loop's y-- so that same
        // index is checked again. Example: rows 18 and 19 full, so row 19 clears, the old row 18
        // becomes row 19 and clears as well, giving cleared = 2.
        for (int y = height - 1; y >= 0; y--)
        {
            if (IsRowFull(y))
            {
                cleared++;
                grid.RemoveAt(y);  
                List<char> newRow = new List<char>();
                for (int x = 0; x < width; x++) newRow.Add('_');
                grid.Insert(0, newRow);  
                // Mirrors the same remove-and-insert on Board's sprite table so both tables stay
                // row-aligned.
                board.ClearRow(y);
                y++;
            }
            
                
        }
        lines += cleared;
        // Integer division: 25 lines gives level 2.
        level = lines/10;
        score += data.scoreTable[cleared + 5*tspin];
        // combo counts consecutive calls that cleared at least one line; a call with no clear
        // resets it.
        if(cleared > 0) combo++;
        else combo = 0;
        Debug.Log("score:"+data.scoreTable[cleared + 5*tspin].ToString());
        Debug.Log("cleared:"+cleared.ToString());

        // The perfect clear is judged from the bottom row alone: if every cell of row height-1 is
        // '_', the bonus at scoreTable[15] is added.
        bool perfect_clear = true;
        for(int i = 0; i < width; i++){
            if(grid[height - 1][i]!='_')  perfect_clear = false;
        }
        if(perfect_clear){
            score+=data.scoreTable[15];
            Debug.Log("perfect clear");
            PC_Text.SetActive(true);
        }else PC_Text.SetActive(false);

        string text ="";
        // T-spin clears and four-line clears raise B2B_Count, other clears reset it, and calls
        // with no clear leave it unchanged.
        if((tspin > 0 && cleared >0) || cleared == 4){
            B2B_Count++;
        }else if(cleared > 0 && tspin==0){
            B2B_Count = 0;
        }
        // tspin 1 shows "T-Spin"; tspin 2 adds "Mini" as well.
        if(tspin > 0) text+="T-Spin\n";
        if(tspin > 1) text+="Mini\n";
        text += line_dict[cleared];
        line_clear_Text[0].text = text;
        line_clear_Text[1].text = text;
        // Shown as count minus 1, so the second qualifying clear in a row reads "B2B x1".
        B2B_Text.text = B2B_Count > 1 ? "B2B x" + (B2B_Count-1).ToString() : "";
        // The third clearing call in a row shows "2 Combo".
        Combo_Text.text = (cleared > 0 && combo > 1) ? (combo-1).ToString() + " Combo" : "";
    }
    bool IsRowFull(int row)
    {
        for (int x = 0; x < width; x++)
        {
            if (grid[row][x] == '_') return false;
        }
        return true;
    }
    public List<int> random_bag(){
        return Enumerable.Range(0, 7).OrderBy(x => Random.value).ToList();
    }
    public void showGameoverUI(){
        // The best score is kept in PlayerPrefs and written only when the current score beats it.
        int BestScore = PlayerPrefs.GetInt("BestScore", 0);
        if (score > BestScore)
        {
            BestScore = score;
            PlayerPrefs.SetInt("BestScore", BestScore);
            PlayerPrefs.Save();
        }
        gameOver_BestScoreText.text = "Best Score :\n " + BestScore.ToString().PadLeft(7, '0');
        gameOver_ScoreText.text = "Score :\n " + score.ToString().PadLeft(7, '0');
        gameOver.ShowGameOver();
    }
}
