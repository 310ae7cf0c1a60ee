/*
 * Runs one typed command against the live scene. Run splits the line into verb, target and rest,
 * resolves the target with Find, then acts on it: a button press, a method called by reflection, a
 * value write, opening or closing, key input, a wait, a pause or a tree printed by Show. An
 * exception is printed with its line instead of ending the input loop. Frames run until idle only
 * after a command that succeeded.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The user's taps and typing: one typed command a line, then frames run until no request is in
/// flight. Objects are named by their name, or by a path of child indices from a named one
/// ("Content/0/2") to reach the rows that scripts clone at run time.
/// </summary>
public static class Commands
{
    public static void Run(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # do nothing and run no frames.
        if (line.Length == 0 || line.StartsWith("#")) return;
        // The line splits into at most three parts, and the last keeps its spaces: "call Form Save
        // a b" gives method Save and argument "a b".
        var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string verb = parts[0], target = parts.Length > 1 ? parts[1] : null, rest = parts.Length > 2 ? parts[2] : null;
        try
        {
            switch (verb)
            {
                case "click": Find(target).GetComponent<Button>().onClick.Invoke(); break;
                // A call with no method name leaves rest null and throws here; the catch prints it
                // as an error.
                case "call": Call(Find(target), rest.Split(' ', 2)[0], rest.Contains(' ') ? rest.Split(' ', 2)[1] : null); break;
                // The value is everything after the second single space, so "set mobile 98 76"
                // writes "98 76", and "set mobile" writes an empty string.
                case "set": SetValue(Find(target), line.Split(' ', 3).Length > 2 ? line.Split(' ', 3)[2] : ""); break;
                case "open": Find(target).SetActive(true); break;
                case "close": Find(target).SetActive(false); break;
                case "key": EngineHost.PressKey(Key(target)); break;
                case "hold": EngineHost.HoldKey(Key(target)); break;
                case "release": EngineHost.ReleaseKey(Key(target)); break;
                case "wait": EngineHost.Wait(float.Parse(target, CultureInfo.InvariantCulture)); break;
                case "pause": EngineHost.Pause(true); break;
                case "resume": EngineHost.Pause(false); break;
                case "show": EngineHost.Print(Show(target == null ? null : Find(target))); break;
                // Returns before RunUntilIdle, so an unknown verb runs no frames.
                default: EngineHost.Print("[error] unknown command " + verb); return;
            }
        }
        catch (Exception e)
        {
            // Reflection wraps a called method's exception in an outer one, so the inner message
            // is printed when there is one.
            EngineHost.Print("[error] " + line + ": " + (e.InnerException ?? e).Message);
            return;
        }
        EngineHost.RunUntilIdle();
    }

    static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

    /// <summary>An object by its name (the active one first), or by child indices from a named one.</summary>
    public static GameObject Find(string path)
    {
        var steps = path.Split('/');
        // Names must match exactly; among several objects of that name the first active in the
        // hierarchy wins, else the first inactive one.
        var all = EngineHost.AllGameObjects().Where(g => g.name == steps[0]).ToList();
        var go = all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault();
        if (go == null) throw new ArgumentException("no object named " + steps[0]);
        // Each further segment is a child index: "Content/0/2" takes child 0 of Content, then
        // child 2 of that. A non-number or an index out of range throws.
        foreach (var step in steps.Skip(1)) go = go.transform.GetChild(int.Parse(step)).gameObject;
        return go;
    }

    static void Call(GameObject go, string method, string argument)
    {
        foreach (var component in go.GetComponents<MonoBehaviour>())
        {
            // Components are tried in GetComponents order. The first public method with that name
            // and no parameters (when no argument is given) or one parameter is used, whatever its
            // parameter type.
            var m = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (argument == null ? 0 : 1));
            if (m == null) continue;
            object[] args = argument == null ? new object[0]
                : new[] { Convert.ChangeType(argument, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            m.Invoke(component, args);
            return;
        }
        throw new MissingMethodException(go.name, method);
    }

    static void SetValue(GameObject go, string value)
    {
        // The first matching component wins, and input fields are checked before labels. A Toggle
        // takes "true" or "false"; the date picker takes a date such as "2000-01-31".
        if (go.GetComponent<TMP_InputField>() is TMP_InputField tmpInput) tmpInput.text = value;
        else if (go.GetComponent<InputField>() is InputField input) input.text = value;
        else if (go.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = bool.Parse(value);
        else if (go.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (go.GetComponent<Scrollbar>() is Scrollbar bar) bar.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (go.GetComponent<DatePickerControl>() is DatePickerControl picker) picker.fecha = DateTime.Parse(value, CultureInfo.InvariantCulture);
        else if (go.GetComponent<TMP_Text>() is TMP_Text tmp) tmp.text = value;
        else if (go.GetComponent<Text>() is Text text) text.text = value;
        else throw new ArgumentException(go.name + " holds no value to set");
    }

    /// <summary>The active objects under the object (or every active root), indented, with what they show.</summary>
    public static string Show(GameObject top)
    {
        var sb = new StringBuilder();
        var roots = top != null ? new[] { top } : EngineHost.AllGameObjects().Where(g => g.transform.parent == null).ToArray();
        foreach (var root in roots) Show(root, 0, sb);
        return sb.ToString().TrimEnd();
    }

    static void Show(GameObject go, int depth, StringBuilder sb)
    {
        // An inactive object hides its whole subtree, since its children are never visited.
        if (!go.activeSelf) return;
        sb.Append(new string(' ', depth * 2)).Append(go.name);
        // At most one of these four applies: input text in brackets, e.g. "mobile [98765]", else
        // label text in quotes.
        if (go.GetComponent<TMP_InputField>() is TMP_InputField tmpInput) sb.Append(" [").Append(tmpInput.text).Append(']');
        else if (go.GetComponent<InputField>() is InputField input) sb.Append(" [").Append(input.text).Append(']');
        else if (go.GetComponent<TMP_Text>() is TMP_Text tmp) sb.Append(" \"").Append(tmp.text).Append('"');
        else if (go.GetComponent<Text>() is Text text) sb.Append(" \"").Append(text.text).Append('"');
        if (go.GetComponent<Toggle>() is Toggle toggle) sb.Append(toggle.isOn ? " (on)" : " (off)");
        if (go.GetComponent<Slider>() is Slider slider) sb.Append(" value=").Append(slider.value.ToString(CultureInfo.InvariantCulture));
        if (go.GetComponent<Scrollbar>() is Scrollbar bar) sb.Append(" value=").Append(bar.value.ToString(CultureInfo.InvariantCulture));
        if (go.GetComponent<Image>() is Image image && image.sprite != null) sb.Append(" sprite=").Append(image.sprite.name);
        sb.AppendLine();
        foreach (Transform child in go.transform) Show(child.gameObject, depth + 1, sb);
    }
}
