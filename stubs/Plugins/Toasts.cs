// Stands in for the UnityNative.Toasts plug-in (Android toasts): a plain stand-in that prints each
// toast as "[toast] <text>" through the engine host.
using UnityEngine;

namespace UnityNative.Toasts.Example
{
    public static class UnityNativeToastsHelper
    {
        public static void ShowShortText(string text) { EngineHost.Print("[toast] " + text); }

        public static void ShowLongToast(string text) { EngineHost.Print("[toast] " + text); }
    }

    // Only held by a field in the scripts; the toasts go through UnityNativeToastsHelper.
    public class ToastFactory : MonoBehaviour { }
}
