/*
 * Shows the held piece. Swap destroys the previous preview and creates the prefab for type at a
 * fixed point under Clone_Folder, with its Tetrimino component disabled. type starts at -1 and
 * must be set to a valid prefab index before Swap is called.
 */
using Unity.Mathematics;
using UnityEngine;

public class Hold : MonoBehaviour
{
    [SerializeField] private GameObject cell;
    [SerializeField] private Transform Clone_Folder;
    [SerializeField] private Data data;
    public int type;

    void Start()
    {   
        data = FindFirstObjectByType<Data>();
        type = -1;
    }

    public void Swap(){
        Destroy(cell);
        int x = -240;
        int y = 224;
        // Type 1 is drawn at y 224; every other type is drawn 16 units lower, at 208.
        int min = type==1 ? 0 : 1;
        Vector3Int pos = new Vector3Int(x,y-min*16);
        cell = Instantiate(data.prefabs[type] , pos, quaternion.identity , Clone_Folder);
        cell.GetComponent<Tetrimino>().enabled = false;

    }
}
