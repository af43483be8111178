/*
 * Run takes one text line, splits off the first word as the command and passes the rest to the
 * matching action, which mostly finds an object with Find and drives one of its components
 * directly rather than through pointer raycasts. Find walks a slash path from a loaded scene's
 * roots down through children, using Pick to resolve "Name[n]". Call uses reflection to reach a
 * component's method by name. Any exception is caught in Run and printed to Out as a "!" line, so
 * a bad command never stops the caller's loop.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The player's input: one command a line, on the objects of the loaded scenes, found by their
/// path "Scene/Root/Child" ("Name[1]" is the second sibling of that name). "wait" and "quit" are
/// the caller's (it owns the clock).
/// </summary>
public static class Commands
{
    /// <summary>
    /// Every message Run writes (help, errors, the show dump, callback notes) goes here, so a
    /// caller that redirects the console must set it first, as Program does before Console.SetOut.
    /// </summary>
    public static TextWriter Out = Console.Out;

    public const string Help = "click <path> | call <path> <Component>.<Method> [arg] | type <path> <text> | press | release | enter <path> | exit <path> | drag <path> <dx> <dy> | push <text> | scene <name> | show | wait <seconds> | quit";

    public static void Run(string line)
    {
        // Splitting at most once keeps spaces in the rest: "type Lobby/Canvas/Ipf hello world"
        // gives "type" and "Lobby/Canvas/Ipf hello world". A blank line trims to "", which the
        // empty case ignores.
        var words = line.Trim().Split(' ', 2);
        var rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        try
        {
            switch (words[0])
            {
                case "": break;
                // A path whose object has no Button throws when the handler is called on null, and
                // the catch below reports it.
                case "click": Find(rest).GetComponent<Button>().OnPointerClick(new PointerEventData()); break;
                case "call": Call(rest); break;
                case "type": Split(rest, out var path, out var text); Find(path).GetComponent<TMP_InputField>().text = text; break;
                case "press": Input.SetMouseButton(0, true); break;
                case "release": Input.SetMouseButton(0, false); break;
                case "enter": Find(rest).GetComponent<IPointerEnterHandler>().OnPointerEnter(new PointerEventData()); break;
                case "exit": Find(rest).GetComponent<IPointerExitHandler>().OnPointerExit(new PointerEventData()); break;
                case "drag": Drag(rest); break;
                case "push": OneSignal.Deliver(rest); break;
                case "scene": SceneManager.LoadScene(rest); break;
                case "show": Out.Write(ScreenText.Dump()); break;
                default: Out.WriteLine("? " + Help); break;
            }
        }
        catch (Exception e)
        {
            // Method.Invoke in Call wraps a handler's exception, so it is unwrapped to print the
            // handler's own message.
            Out.WriteLine("! " + (e is TargetInvocationException ? e.InnerException : e).Message);
        }
    }

    /// <summary>A scene object by path, active or not.</summary>
    public static GameObject Find(string path)
    {
        // "Lobby/Canvas/Body" means scene Lobby, root Canvas, child Body; a path with no slash
        // throws at names[1], and Run reports it.
        var names = path.Split('/');
        var scene = SceneManager.GetSceneByName(names[0]);
        if (!scene.isLoaded) throw new ArgumentException("no scene " + names[0]);
        var found = Pick(scene.GetRootGameObjects(), names[1]);
        for (int i = 2; i < names.Length; i++)
        {
            var t = found.transform;
            // Children are taken by index, so inactive ones are included and hidden pop-ups stay
            // reachable.
            found = Pick(Enumerable.Range(0, t.childCount).Select(c => t.GetChild(c).gameObject).ToArray(), names[i]);
        }
        return found;
    }

    static GameObject Pick(GameObject[] siblings, string name)
    {
        // The bracket must follow at least one character: "Txt[1]" gives open 3, parses "1" and
        // looks for the second "Txt"; "[1]" alone stays a literal name.
        int index = 0, open = name.LastIndexOf('[');
        if (open > 0 && name.EndsWith("]"))
        {
            index = int.Parse(name.Substring(open + 1, name.Length - open - 2));
            name = name.Substring(0, open);
        }
        // Only siblings with exactly that name are counted, in child order; an index past them
        // gives null and so "no object".
        return siblings.Where(g => g.name == name).ElementAtOrDefault(index) ?? throw new ArgumentException("no object " + name);
    }

    static void Split(string rest, out string path, out string text)
    {
        var parts = rest.Split(' ', 2);
        path = parts[0];
        text = parts.Length > 1 ? parts[1] : string.Empty;
    }

    /// <summary>A component's public handler with one argument, as a button wired to it would pass it.</summary>
    static void Call(string rest)
    {
        Split(rest, out var path, out var call);
        Split(call, out var member, out var arg);
        var dot = member.IndexOf('.');
        var component = Find(path).GetComponents<Component>().First(c => c.GetType().Name == member.Substring(0, dot));
        // The first public method, inherited ones included, with that name and at most one
        // parameter is taken, so which overload wins follows the order GetMethods returns.
        var method = component.GetType().GetMethods().First(m => m.Name == member.Substring(dot + 1) && m.GetParameters().Length <= 1);
        var parameters = method.GetParameters();
        // A method with no parameters gets no arguments, and any arg on the line is ignored.
        object[] args = parameters.Length == 0 ? null : new[] { Parse(arg, parameters[0].ParameterType, member) };
        method.Invoke(component, args);
    }

    static object Parse(string arg, Type type, string member)
    {
        if (type == typeof(string)) return arg;
        // An Action parameter receives a callback that reports itself, e.g. "CapchaCtl.Show:
        // callback ran", so the guarded action shows up on screen.
        if (type == typeof(Action)) return (Action)(() => Out.WriteLine(member + ": callback ran"));
        // Other types convert with invariant culture, so "1.5" reads as 1.5 for a float and "3"
        // becomes 3 for an int.
        return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    static void Drag(string rest)
    {
        // Expects "path dx dy": "Lobby/Canvas/Map 10 -5" sends a delta of (10, -5); missing
        // numbers throw and are reported by Run.
        var parts = rest.Split(' ');
        var delta = new Vector2(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
        Find(parts[0]).GetComponent<IDragHandler>().OnDrag(new PointerEventData { delta = delta });
    }
}
