using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Scrabble game's controller. GameOver hands the player back to the portal, which reopens the
/// Scrabble dashboard when it finds this hand-back less than 10 seconds old (LoginForm.Start).
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController data;
    [SerializeField] string sceneName;

    void Awake()
    {
        data = this;
    }

    public void GameOver()
    {
        PlayerPrefs.SetString("redirectmarketgame", "scrabble");
        PlayerPrefs.SetString("redirectmarketgamedatetime", DateTime.Now.ToString("o"));
        SceneManager.LoadScene(sceneName);
    }
}
