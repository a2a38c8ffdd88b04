/*
 * Controls the game-over panel and its buttons. The panel starts hidden and ShowGameOver reveals
 * it. Restart reloads the "GamePlay" scene, exit quits the application, and Setting toggles the
 * shared Settings pause state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOver : MonoBehaviour
{
    [SerializeField] public GameObject gameOverPanel;
    [SerializeField] private Settings settings;
    void Start(){
        gameOverPanel.SetActive(false);
    }
    public void ShowGameOver(){
        gameOverPanel.SetActive(true);
    }
    public void RestartGame(){
        SceneManager.LoadScene("GamePlay"); 
    }
    public void Setting(){
        // Reads isPaused before flipping it, so the panel hides when settings open and reappears
        // when they close. A timeScale of 0 freezes time-scaled updates while paused.
        gameOverPanel.SetActive(settings.isPaused);
        Debug.Log("gameoverpanel"+settings.isPaused.ToString());
        settings.isPaused = !settings.isPaused;
        settings.settings.SetActive(settings.isPaused);
        Time.timeScale = settings.isPaused?0:1;
    }
    public void ExitGame()
    {
        Application.Quit(); 
        Debug.Log("退出遊戲"); 
    }
}
