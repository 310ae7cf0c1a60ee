// Stand-in for the Unity engine: UnityEvents, the UI components (UnityEngine.UI), TextMeshPro
// (TMPro), and the namespaces the scripts only import. UI components keep their state only; there
// is no rendering or input routing (the host invokes a Button's onClick itself).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    // Listeners run in order; one that throws is logged (as Unity's event system does) and the
    // rest still run.
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public int listenerCount => calls.Count;

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
                try { call(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public int listenerCount => calls.Count;

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
                try { call(arg0); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's Graphic is abstract, derives from UIBehaviour and draws to a canvas; this stub is a
    /// plain concrete MonoBehaviour that draws nothing.
    /// </summary>
    public class Graphic : MonoBehaviour { }

    public class Text : Graphic
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class ToggleGroup : MonoBehaviour { }

    // Turning a toggle on turns the other toggles of its group off; a change fires onValueChanged.
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool on;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public ToggleGroup group { get; set; }

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                // Unity's ToggleGroup, with allowSwitchOff false by default, keeps one toggle of
                // an active group on; this stub lets any toggle go off and its group has no such
                // setting.
                if (on && group != null)
                    foreach (GameObject go in EngineHost.AllGameObjects())
                        if (go.GetComponent<Toggle>() is Toggle other && other != this && other.group == group) other.isOn = false;
                onValueChanged.Invoke(on);
            }
        }
    }

    public class Slider : Selectable
    {
        float min, max = 1, current;
        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value { get => current; set => current = Mathf.Clamp(value, min, max); }
    }

    public class Scrollbar : Selectable
    {
        float current;
        public float value { get => current; set => current = Mathf.Clamp01(value); }
    }

    public class InputField : Selectable
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
    }
}

namespace UnityEngine.Android { static class Placeholder { } }
namespace UnityEngine.iOS { static class Placeholder { } }
namespace UnityEngine.SocialPlatforms { static class Placeholder { } }
namespace UnityEngine.EventSystems { static class Placeholder { } }
