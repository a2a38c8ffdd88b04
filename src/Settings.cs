/*
 * Drives the key-binding and move-delay panel. Start hides the panel, and each Update rewrites the
 * seven key labels and the delay label from Data, marking the chosen binding with "> " while
 * waitingForKey is set. SelectKey only records which binding to change, since nothing here reads
 * input or clears the flag. ChangeMoveDelay clamps the delay at zero and saves it to PlayerPrefs
 * at once.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Settings : MonoBehaviour
{
    [SerializeField] public GameObject settings;
    [SerializeField] private Data data;
    [SerializeField] private List<TMP_Text> key_Text;
    [SerializeField] private TMP_Text move_delay_Text;
    public bool isPaused = false;
    public int index = 0;
    public bool waitingForKey = false;
    string[] key_names = { "Rotate Left", "Rotate Right", "Hold", "Left", "Right", "Soft Drop", "Hard Drop" };

    void Start(){
        settings.SetActive(false);
    }
    void Update(){
        for(int i = 0; i < key_Text.Count; i++){
            key_Text[i].text = (waitingForKey && i == index ? "> " : "") + key_names[i] + " : " + data.custom_key[i].ToString();
        }
        move_delay_Text.text = "Move Delay : " + data.move_delay.ToString("0.00");
    }
    public void SelectKey(int i){
        index = i;
        waitingForKey = true;
    }
    public void ChangeMoveDelay(float delta){
        data.move_delay = System.Math.Max(0f, data.move_delay + delta);
        PlayerPrefs.SetFloat("move_delay", data.move_delay);
        PlayerPrefs.Save();
    }
}
