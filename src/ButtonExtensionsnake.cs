/*
 * Attaches a click listener to a UI Button that calls the given handler with one fixed argument;
 * both methods register the same kind of listener.
 */
using System;
using UnityEngine.Events;
using UnityEngine.UI;

public static class ButtonExtensionsnake
{
    public static void AddEventListenersnake<T>(this Button button, T param, Action<T> OnClick)
    {
        button.onClick.AddListener(() =>
        {
            OnClick(param);
        });
    }

    public static void BannerListenersnake<T>(this Button button, T param, Action<T> OnClick)
    {
        button.onClick.AddListener(() =>
        {
            OnClick(param);
        });
    }
}
