using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scrabbleblackwhite scene's parts this project holds: CounterClock with its text and slider,
/// and GameController returning to Portal. The game's own code would call startClock.
/// </summary>
public static class ScrabbleGameScene
{
    public static void Build()
    {
        var root = Ui.Obj("scrabblegame", null, false);
        var clock = Ui.Add<CounterClock>("CounterClock", root);
        Ui.Set(clock, "timeText", Ui.Text("timeText", root, "00:00"));
        Ui.Set(clock, "healthslider", Ui.Add<Slider>("healthslider", root));
        Ui.Set(Ui.Add<GameController>("GameController", root), "sceneName", "Portal");
        root.SetActive(true);
    }
}
