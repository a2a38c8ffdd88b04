/*
 * Tests pieces against Game_manager's char grid, using Data's w and h as bounds; both objects are
 * found in Start. check_pos lays a piece's shape grid over the board at an offset and fails if any
 * filled shape cell is off the board or on an occupied square. t_spin_check looks at the four
 * corners of a 3x3 box at pos and returns 0, 1 or 2, which Game_manager uses as the tspin value
 * when scoring.
 */
using System.Collections.Generic;
using UnityEngine;

public class Check : MonoBehaviour
{
    Data data;
    Game_manager game_Manager;
    /// <summary>
    /// Corners in (x, y) order, going clockwise from the top-left; face picks two neighbouring
    /// entries as the front pair.
    /// </summary>
    List<Vector2Int> corners = new List<Vector2Int>{
        new Vector2Int(0,0),
        new Vector2Int(2,0),
        new Vector2Int(2,2),
        new Vector2Int(0,2)
    };
    
    void Start(){
        game_Manager = FindFirstObjectByType<Game_manager>();
        data = FindFirstObjectByType<Data>();
    }

    public bool check_pos(Vector2Int pos, int type, List<List<char>> block_grid){
        for(int y = 0; y < block_grid.Count; y++){
            for(int x = 0; x < block_grid[y].Count; x++){
                // Empty '_' cells of the shape are skipped, so they may lie outside the board.
                if(block_grid[y][x] == '_') continue;
                if(!in_grid(y+pos.y, x+pos.x)) return false;
                if(game_Manager.grid[y+pos.y][x+pos.x] != '_') return false;
            }
        }
        return true;
    }
    bool in_grid(int y, int x){
        return x >= 0 && x < data.w && y >= 0 && y < data.h; 
    }
    void PrintGrid(List<List<char>> grid) {
        int N = grid.Count;
        Debug.Log("N:"+N.ToString());
        
        string gridString = "Current block grid:\n";
        for (int y = 0; y < N; y++) {
            for (int x = 0; x < N; x++) {
                gridString += grid[y][x] + " ";
            }
            gridString += "\n";
        }
        Debug.Log(gridString);
    }
    public int t_spin_check(Vector2Int pos, int face){

        int corner_count = 0;
        int front_corner_count = 0;

        // y and x take only the values 0 and 2, which gives the four corners of the 3x3 box. A
        // corner off the board counts as filled.
        for(int y = 0; y < 4; y+=2){
            for(int x = 0; x < 4; x+=2){
                if(in_grid(y + pos.y, x + pos.x)){
                    if(game_Manager.grid[pos.y + y][pos.x + x] != '_') corner_count++;
                }else corner_count++;
            }
        }

        for(int i = 0; i < 2; i++){
            // Checks corners face%4 and (face+1)%4; for example, face 0 gives (0,0) and (2,0), the
            // top pair. Unlike the loop above, a front corner off the board does not count.
            if(in_grid(pos.y+corners[(face+i)%4].y, pos.x + corners[(face+i)%4].x)){
            if(game_Manager.grid[pos.y+corners[(face+i)%4].y][pos.x + corners[(face+i)%4].x] != '_') front_corner_count++;
            }
        }
        Debug.Log("corner:"+corner_count.ToString());
        Debug.Log("front corner:"+front_corner_count.ToString());
        
        // Fewer than three filled corners returns 0. Otherwise it returns 1 when both front
        // corners are filled and 2 when they are not; for example, 3 corners with 1 front corner
        // gives 2.
        return corner_count < 3 ? 0 : 1 + (front_corner_count > 1 ? 0 :1);
    }
}
