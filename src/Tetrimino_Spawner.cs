/*
 * Copies Data's prefab of the given kind into the scene at pos.
 */
using UnityEngine;

public class Tetrimino_Spawner : MonoBehaviour
{
    [SerializeField] private Data data;

    public void SpawnPrefab(int type, Vector2 pos){
        Instantiate(data.prefabs[type], pos, Quaternion.identity);
    }
}
