using System;
using UnityEngine;
using UnityEngine.UI;

// Use this script as an extension method for any Button for taking both `Action` and `Action<T>` events.
public static class ButtonAvatar
{
    // Example Usage: myButton.AddAvtarListener<int>(myInt, (paramInt) => { ClickedOnButton(paramInt); });
    public static void AddAvtarListener<T>(this Button button, T param, Action<T> OnClick)
    {
        // Captures param by value at registration, so each button reports its own value and not a
        // shared loop variable.
        button.onClick.AddListener(() => OnClick(param));
    }
}
