/*
 * Writes a text snapshot of every loaded scene: a header per scene, then one line for each active
 * object that has something to show, giving its path and its shown parts. Dump loops over the
 * scenes, and Walk recurses depth-first through the root objects and their children, calling Show
 * on each component.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The screen as text: per loaded scene, every active object that shows something (a text, an
/// input field, a button, a picture, a slider, an animation, music) with its path.
/// </summary>
public static class ScreenText
{
    public static string Dump()
    {
        var sb = new StringBuilder();
        var active = SceneManager.GetActiveScene().name;
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            var scene = SceneManager.GetSceneAt(i);
            sb.AppendLine("== " + scene.name + (scene.name == active ? " (active)" : string.Empty));
            Walk(scene.GetRootGameObjects(), scene.name, sb);
        }
        return sb.ToString();
    }

    static void Walk(IList<GameObject> siblings, string parentPath, StringBuilder sb)
    {
        foreach (var go in siblings)
        {
            // An inactive object is skipped along with its whole subtree.
            if (!go.activeSelf) continue;
            var same = siblings.Where(g => g.name == go.name).ToList();
            // Siblings that share a name get their index among them, so three Dice under Plate
            // print as Plate/Dice[0] to Dice[2]; a unique name gets no brackets.
            var path = parentPath + "/" + go.name + (same.Count > 1 ? "[" + same.IndexOf(go) + "]" : string.Empty);
            var shown = string.Join(" ", go.GetComponents<Component>().Select(Show).Where(s => s != null));
            // Objects with nothing to show print no line, but their children are still walked.
            if (shown.Length > 0) sb.AppendLine(path + "  " + shown);
            var t = go.transform;
            Walk(Enumerable.Range(0, t.childCount).Select(c => t.GetChild(c).gameObject).ToList(), path, sb);
        }
    }

    static string Show(Component c)
    {
        switch (c)
        {
            case TextMeshProUGUI t: return t.text.Length == 0 ? null : "\"" + t.text.Replace("\n", "\\n") + "\"";
            case TMP_InputField f: return "[input \"" + f.text + "\"]";
            case Button b: return b.interactable ? "[button]" : "[button, off]";
            // Images without a sprite are skipped, and a partial fill adds two decimals, as in
            // <load_bar 0.40>.
            case Image img: return img.sprite == null ? null : "<" + img.sprite.name + (img.fillAmount < 1 ? " " + img.fillAmount.ToString("0.00") : string.Empty) + ">";
            case Slider s: return "[slider " + s.value + "]";
            case Animator a: return "[" + a.ToString().Substring(a.ToString().IndexOf("state:")) + "]";
            case AudioSource a: return a.isPlaying ? "[playing " + a.clip.name + "]" : null;
            default: return null;
        }
    }
}
