/*
 * Holds settings shared by other components: piece prefabs, shape grids, wall kick offset tables,
 * the score table, the board size and the key bindings. Start loads the move delay and key list
 * from PlayerPrefs, and saves the default keys on the first run. It then builds seven shape grids
 * indexed by type: types 0 and 1 are 4x4, types 2 to 6 are 3x3, and each piece's cells hold its
 * lowercase letter with '_' everywhere else. Code that reads blocks_grid or custom_key must run
 * after this Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Data : MonoBehaviour
{
    [SerializeField] public List<GameObject> prefabs = new List<GameObject>();
    /// <summary>
    /// Indexed as blocks_grid[type][row][column], with rows going downward, the same way check_pos
    /// reads it.
    /// </summary>
    public List<List<List<char>>> blocks_grid = new List<List<List<char>>>();
    
    /// <summary>
    /// Eight rows of five (x, y) offsets. Each row begins with (0,0), so the unshifted position is
    /// the first one tried. Shifts reach up to 2 cells on either axis.
    /// </summary>
    public List<List<Vector2Int>> WallKicksI = new List<List<Vector2Int>>{
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(-2,0), new Vector2Int(1,0), new Vector2Int(-2,1), new Vector2Int(1,-2) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(2,0), new Vector2Int(-1,0), new Vector2Int(2,-1), new Vector2Int(-1,2) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(-1,0), new Vector2Int(2,0), new Vector2Int(-1,-2), new Vector2Int(2,1) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(1,0), new Vector2Int(-2,0), new Vector2Int(1,2), new Vector2Int(-2,-1) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(2,0), new Vector2Int(-1,0), new Vector2Int(2,-1), new Vector2Int(-1,2) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(-2,0), new Vector2Int(1,0), new Vector2Int(-2,1), new Vector2Int(1,-2) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(1,0), new Vector2Int(-2,0), new Vector2Int(1,2), new Vector2Int(-2,-1) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(-1,0), new Vector2Int(2,0), new Vector2Int(-1,-2), new Vector2Int(2,1) }
    };
    /// <summary>
    /// Laid out like WallKicksI: eight rows of five offsets, each starting at (0,0), with x shifts
    /// of at most 1 and y shifts of up to 2.
    /// </summary>
    public List<List<Vector2Int>> WallKicksOLJSZT = new List<List<Vector2Int>>{
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(-1,0), new Vector2Int(-1,-1), new Vector2Int(0,2), new Vector2Int(-1,2) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(1,0), new Vector2Int(1,1), new Vector2Int(0,-2), new Vector2Int(1,-2) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(1,0), new Vector2Int(1,1), new Vector2Int(0,-2), new Vector2Int(1,-2) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(-1,0), new Vector2Int(-1,-1), new Vector2Int(0,2), new Vector2Int(-1,2) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(1,0), new Vector2Int(1,-1), new Vector2Int(0,2), new Vector2Int(1,2) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(-1,0), new Vector2Int(-1,1), new Vector2Int(0,-2), new Vector2Int(-1,-2) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(-1,0), new Vector2Int(-1,1), new Vector2Int(0,-2), new Vector2Int(-1,-2) },
        new List<Vector2Int>{ new Vector2Int(0,0), new Vector2Int(1,0), new Vector2Int(1,-1), new Vector2Int(0,2), new Vector2Int(1,2) }
    };
    /// <summary>
    /// Game_manager indexes this as cleared + 5*tspin. Entries 0 to 4 are plain clears, 5 to 9 are
    /// tspin 1, 10 to 14 are tspin 2, and 15 is the perfect-clear bonus. Example: a tspin-1 double
    /// gives index 7, which is 1200; a tspin-2 single gives 11, which is 200.
    /// </summary>
    public int[] scoreTable = new int[]{ 0, 100, 300, 500, 800, 400, 800, 1200, 1600, 2600, 100, 200, 400, 800, 1600, 3500 };
    /// <summary>
    /// Board size in cells, read by Check for bounds and by Game_manager for its grid.
    /// </summary>
    public int w = 10;
    public int h = 20;
    public float move_delay;
    /// <summary>
    /// Default order is Z, X, C, LeftArrow, RightArrow, DownArrow, Space; KeyBindingManager
    /// overwrites entries by Settings.index.
    /// </summary>
    public List<KeyCode> custom_key;
    void Start() {
        // Falls back to 0.1 when no value has been saved.
        move_delay = PlayerPrefs.HasKey("move_delay") ? PlayerPrefs.GetFloat("move_delay") : 0.1f;
        custom_key = new List<KeyCode>{ KeyCode.Z, KeyCode.X, KeyCode.C, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.Space };
        // On the first run the defaults are stored as comma-joined enum names, the same format the
        // else branch parses.
        if(!PlayerPrefs.HasKey("custom_key")){
            string keyString = string.Join(",", custom_key);
            PlayerPrefs.SetString("custom_key", keyString);
            PlayerPrefs.Save();
        }else{
            string savedKeys = PlayerPrefs.GetString("custom_key");
            string[] savedKeyArray = savedKeys.Split(',');
            // The defaults are dropped before parsing. Any token that TryParse rejects is skipped,
            // so the list can end up shorter than seven entries.
            custom_key.Clear(); 
            foreach (string key in savedKeyArray) {
                KeyCode keyCode;
                if (System.Enum.TryParse(key, out keyCode)) {
                    custom_key.Add(keyCode);
                }
            }

        }

        for(int i = 0; i<2;i++){ //init 0 1 grid 4*4
            blocks_grid.Add(new List<List<char>>());
            for(int j = 0; j<4;j++){
                blocks_grid[i].Add(new List<char>());
                for(int k = 0; k<4;k++){
                    blocks_grid[i][j].Add('_');
                }
            }
        }
        for(int i = 2; i<7;i++){ //init 2~6 grid 3*3
            blocks_grid.Add(new List<List<char>>());
            for(int j = 0; j<3;j++){
                blocks_grid[i].Add(new List<char>());
                for(int k = 0; k<3;k++){
                    blocks_grid[i][j].Add('_');
                }
            }
        }

        for(int i = 0; i < 4; i++){ // I
            blocks_grid[0][1][i] = 'i';
        }
        // O fills the centre 2x2 of the 4x4 grid, rows and columns 1 to 2.
        for(int i = 1; i < 3; i++){ // O
            for(int j = 1; j < 3; j++){
                blocks_grid[1][i][j] = 'o';
            }
        }
        // Each 3x3 piece uses only rows 0 and 1 and leaves row 2 empty; for example, T is the
        // top-middle cell plus the whole middle row.
        blocks_grid[2][0][2] = 'l';// L
        blocks_grid[2][1][0] = 'l';
        blocks_grid[2][1][1] = 'l';
        blocks_grid[2][1][2] = 'l';

        blocks_grid[3][0][0] = 'j';// J
        blocks_grid[3][1][0] = 'j';
        blocks_grid[3][1][1] = 'j';
        blocks_grid[3][1][2] = 'j';

        blocks_grid[4][0][1] = 's';// S
        blocks_grid[4][0][2] = 's';
        blocks_grid[4][1][0] = 's';
        blocks_grid[4][1][1] = 's';

        blocks_grid[5][0][0] = 'z';// Z
        blocks_grid[5][0][1] = 'z';
        blocks_grid[5][1][1] = 'z';
        blocks_grid[5][1][2] = 'z';

        blocks_grid[6][0][1] = 't';// T
        blocks_grid[6][1][0] = 't';
        blocks_grid[6][1][1] = 't';
        blocks_grid[6][1][2] = 't';
    }
}
