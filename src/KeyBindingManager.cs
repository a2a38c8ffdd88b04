/*
 * While Settings is paused and waiting for a key, each frame it scans every KeyCode for one
 * pressed this frame. It stores the first key other than Escape into data.custom_key at
 * settings.index, saves the comma-joined list to PlayerPrefs in the format Data reads, and clears
 * waitingForKey.
 */
using UnityEngine;

public class KeyBindingManager : MonoBehaviour
{
    [SerializeField] private Settings settings;
    [SerializeField] private Data data;

    void Update()
    {
        if (settings.isPaused && settings.waitingForKey) {
            foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode))){
                if (Input.GetKeyDown(key)) {
                    // Escape is passed over and the scan goes on, so Escape can never be bound.
                    if(key == KeyCode.Escape){
                        Debug.Log("Esc為系統保留按鍵");
                        continue;
                    }
                    // settings.index must be within custom_key's count. Only this slot changes and
                    // the other slots are not compared, so one key may end up in two slots.
                    data.custom_key[settings.index]=key;
                    string keyString = string.Join(",", data.custom_key);
                    Debug.Log("1238123789213");
                    Debug.Log("按下的鍵：" + key.ToString());
                    PlayerPrefs.SetString("custom_key", keyString);
                    PlayerPrefs.Save();
                    settings.waitingForKey = false;
                    // Stops at the first key taken, so only one key is bound per frame.
                    break;
                }
            }
        }

    }
}
