using System;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// STATIC CLASS
/// Extends the functionality of buttons to accept generic parameters
/// </summary>
public static class ButtonExtension
{
    /// <summary>
    /// Adds the passed in method (seen as an event) to the on click of the button
    /// </summary>
    public static void AddEventListener<T>(this UnityEngine.UI.Button button, T param, Action<T> OnClick)
    {
        // The closure captures param, so each click passes the value given at registration.
        button.onClick.AddListener(delegate () {
            OnClick(param);
        });
    }

    /// <summary>
    /// Registers a listener exactly as AddEventListener does.
    /// </summary>
    public static void BannerListener<T>(this UnityEngine.UI.Button button, T param, Action<T> OnClick)
    {
        button.onClick.AddListener(delegate () {
            OnClick(param);
        });
    }


}
