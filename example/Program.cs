using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Unity player's part: registers the scenes, loads Boot (whose Startup loads Portal) and
/// runs the player loop, taking one typed command a line until the input ends or the app quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Boot");
        EngineHost.RunUntilIdle();
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null) Commands.Run(line);
    }
}
