/*
 * Controls one falling piece. Start looks up the shared scene objects, places the piece and ends
 * the game if that spot is blocked. Each Update tries hold, then hard drop, then turns, then the
 * repeating left, right and soft drop, then the one-second fall. A piece that can no longer fall
 * locks: its cells go into the manager's char grid and the Board, lines are scored, and the next
 * kind from the bag spawns before this object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tetrimino : MonoBehaviour
{
    public int type;
    public Vector2Int pos;
    public int face = 0;
    public List<List<char>> block_grid;
    Data data;
    Game_manager game_Manager;
    Check check;
    Board board;
    Hold hold;
    Tetrimino_Spawner tetrimino_Spawner;
    float fall_time = 0;
    float[] move_time = new float[7];
    /// <summary>
    /// Set by a successful turn and cleared by any successful move, so Lock asks for a T-spin only
    /// when the T's last change was a turn.
    /// </summary>
    bool rotated = false;

    void Start(){
        data = FindFirstObjectByType<Data>();
        game_Manager = FindFirstObjectByType<Game_manager>();
        check = FindFirstObjectByType<Check>();
        board = FindFirstObjectByType<Board>();
        hold = FindFirstObjectByType<Hold>();
        tetrimino_Spawner = FindFirstObjectByType<Tetrimino_Spawner>();
        block_grid = data.blocks_grid[type]; // Rotate turns a new copy
        // Kinds 0 and 1 start one row higher, at y = -1.
        pos = new Vector2Int(3, type < 2 ? -1 : 0);
        if(!check.check_pos(pos, type, block_grid)){
            game_Manager.lose = true;
            game_Manager.showGameoverUI();
            enabled = false;
        }
    }

    void Update(){
        // Hold is checked before everything else; hold_flag allows one hold until Lock sets it
        // again.
        if(Input.GetKeyDown(data.custom_key[2]) && game_Manager.hold_flag){
            HoldPiece();
            return;
        }
        if(Input.GetKeyDown(data.custom_key[6])){
            while(Move(new Vector2Int(0, 1)));
            Lock();
            return;
        }
        if(Input.GetKeyDown(data.custom_key[0])) Rotate(3);
        if(Input.GetKeyDown(data.custom_key[1])) Rotate(1);
        for(int i = 3; i < 6; i++){ // left, right, soft drop
            move_time[i] -= Time.deltaTime;
            // A fresh press moves at once; a held key repeats each time move_time runs out, after
            // move_delay seconds.
            if(Input.GetKeyDown(data.custom_key[i]) || (Input.GetKey(data.custom_key[i]) && move_time[i] <= 0)){
                Move(new Vector2Int(i == 3 ? -1 : i == 4 ? 1 : 0, i == 5 ? 1 : 0));
                move_time[i] = data.move_delay;
            }
        }
        fall_time += Time.deltaTime;
        if(fall_time >= 1){
            fall_time = 0;
            if(!Move(new Vector2Int(0, 1))) Lock();
        }
    }
    bool Move(Vector2Int offset){
        if(!check.check_pos(pos + offset, type, block_grid)) return false;
        pos += offset;
        // Only a successful step clears rotated, so a hard drop that cannot move even one row
        // keeps a last turn counting, as the Z case of the T-spin test needs.
        rotated = false;
        return true;
    }
    void Rotate(int dir){ // dir 1: right, 3: left
        int n = block_grid.Count;
        List<List<char>> turned = new List<List<char>>();
        for(int y = 0; y < n; y++){
            turned.Add(new List<char>());
            for(int x = 0; x < n; x++){
                // Right turn: new[y][x] = old[n-1-x][y]; left turn: old[x][n-1-y]. New lists are
                // built, so the shared grid from Data stays as it was.
                turned[y].Add(dir == 1 ? block_grid[n-1-x][y] : block_grid[x][n-1-y]);
            }
        }
        // For example, face 1 turning right takes row 2 (1>2), and face 0 turning left takes
        // (0+7)%8 = 7 (0>3).
        int kick = dir == 1 ? face*2 : (face*2+7)%8; // 0>1, 1>0, 1>2, 2>1, 2>3, 3>2, 3>0, 0>3
        // Offsets are tried in order and the first that fits wins. If none fits, the turn is
        // dropped and face is unchanged.
        foreach(Vector2Int offset in (type == 0 ? data.WallKicksI : data.WallKicksOLJSZT)[kick]){
            if(check.check_pos(pos + offset, type, turned)){
                pos += offset;
                block_grid = turned;
                face = (face + dir) % 4;
                rotated = true;
                return;
            }
        }
    }
    void Lock(){
        for(int y = 0; y < block_grid.Count; y++){
            for(int x = 0; x < block_grid.Count; x++){
                if(block_grid[y][x] == '_') continue;
                game_Manager.grid[pos.y+y][pos.x+x] = block_grid[y][x];
                board.SetBlock(pos.y+y, pos.x+x, type);
            }
        }
        // Only a T whose last change was a turn passes the T-spin check's result to scoring; every
        // other lock passes 0.
        game_Manager.CheckAndClearLines(type == 6 && rotated ? check.t_spin_check(pos, face) : 0);
        game_Manager.hold_flag = true;
        SpawnNext();
        Destroy(gameObject);
    }
    void HoldPiece(){
        game_Manager.hold_flag = false;
        int held = hold.type;
        hold.type = type;
        hold.Swap();
        // -1 means nothing was held, so the next kind from the bag comes in; otherwise the held
        // kind respawns fresh.
        if(held == -1) SpawnNext();
        else tetrimino_Spawner.SpawnPrefab(held, new Vector2(0, 0));
        Destroy(gameObject);
    }
    void SpawnNext(){
        // The transform position is always the origin; the copy's own Start sets its grid pos.
        tetrimino_Spawner.SpawnPrefab(game_Manager.bag[0], new Vector2(0, 0));
        game_Manager.bag.RemoveAt(0);
    }
}
