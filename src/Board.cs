/*
 * Keeps a height-by-width table of sprite cells that mirrors the playfield, with row 0 at the top.
 * Start fills the color palette and builds every cell transparent. SetBlock recolors one cell by
 * piece type. ClearRow destroys one row's cells, moves the rows above it down by one cellSize, and
 * inserts a new transparent row at index 0, so the table always has height rows. Callers index it
 * as grid[y][x], in the same row order as Game_manager's char grid.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Mathematics;


public class Board: MonoBehaviour
{
    public int width = 10;
    public int height = 20;
    public float cellSize = 32f;
    public GameObject cellPrefab;
    public List<List<GameObject>> grid = new List<List<GameObject>>();

    Color32 transparent = new Color32(0, 0, 0, 0);
    /// <summary>
    /// Indexed by piece type 0 to 6 in SetBlock; it is only filled in Start, so SetBlock cannot run
    /// before Start.
    /// </summary>
    Color[] colors;
    void Start(){
        colors = new Color[]{
            new Color32(126, 202, 254, 255),
            new Color32(254, 216, 0, 255),
            new Color32(254, 106, 0, 255),
            new Color32(126, 146, 254, 255),
            new Color32(181, 254, 0, 255),
            new Color32(254, 0, 0, 255),
            new Color32(254, 109, 247, 255)
        };
        GenerateGrid();
    }
    void GenerateGrid() {
        for (int y = 0; y < height; y++) {
            List<GameObject> rowList = new List<GameObject>();
            for (int x = 0; x < width; x++) {
                // Example with cellSize 32: cell x=0, y=0 lands at ((0-4)*32-16, (9-0)*32+16) =
                // (-144, 304). The offsets 4 and 9 are fixed numbers and are not derived from
                // width or height.
                Vector2 position = new Vector2(x - 4, 9 - y ) * cellSize - new Vector2(16f, - 16f);
                GameObject newCell = Instantiate(cellPrefab, position, Quaternion.identity, transform);
                SpriteRenderer spriteRenderer = newCell.GetComponent<SpriteRenderer>();
                
                if (spriteRenderer != null) {
                    spriteRenderer.color = transparent;
                }

                rowList.Add(newCell);
            }
            grid.Add(rowList);
        }
    }
    public void SetBlock(int y, int x, int type) {
        SpriteRenderer spriteRenderer = grid[y][x].GetComponent<SpriteRenderer>();
        if (spriteRenderer != null) {
            spriteRenderer.color = colors[type];
        }
    }

    public void ClearRow(int rowIndex) {
        // An out-of-range index returns with no change.
        if (rowIndex < 0 || rowIndex >= height) return;
        foreach (GameObject cell in grid[rowIndex]) {
            Destroy(cell);
        }
        grid.RemoveAt(rowIndex);
        // After RemoveAt, indices 0 to rowIndex-1 still hold exactly the rows that were above the
        // removed one, so only those rows move down one cell.
        for (int i = rowIndex - 1; i >= 0; i--) {
            foreach (GameObject cell in grid[i]) {
                cell.transform.position = new Vector2(cell.transform.position.x, cell.transform.position.y - cellSize);
            }
        }
        AddNewRow();
    }
    void AddNewRow()
    {
        List<GameObject> rowList = new List<GameObject>();
        for (int x = 0; x < width; x++)
        {
            // Uses the y term of the top row (9 - 0), which is the slot the shifted rows have just
            // left empty.
            Vector2 position = new Vector2(x - 4, 9) * cellSize - new Vector2(16f, -16f);
            GameObject newCell = Instantiate(cellPrefab, position, Quaternion.identity, transform);
            SpriteRenderer spriteRenderer = newCell.GetComponent<SpriteRenderer>();
                
            if (spriteRenderer != null) spriteRenderer.color = transparent;
            rowList.Add(newCell);
        }
        // Inserting at 0 puts the row count back to height and keeps rows lined up with the
        // logical grid, which also gets a blank row at index 0.
        grid.Insert(0, rowList);
    }
}
