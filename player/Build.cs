using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What a scene file holds: named objects under their parents, their components, inspector fields
/// and button wiring. Art is a blank placeholder sprite with the name the code looks for.
/// </summary>
public static class Build
{
    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Go(name, parent, active).AddComponent<T>();
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text = "", bool active = true)
    {
        var txt = Add<TextMeshProUGUI>(name, parent, active);
        txt.text = text;
        return txt;
    }

    public static TMP_InputField Field(string name, Transform parent)
    {
        return Add<TMP_InputField>(name, parent);
    }

    public static Image Image(string name, Transform parent, string sprite = null, bool active = true)
    {
        var img = Add<Image>(name, parent, active);
        if (sprite != null) img.sprite = Sprite(sprite);
        return img;
    }

    /// <summary>A button with its image, wired to target's public method (as the inspector's On Click list).</summary>
    public static Button Button(string name, Transform parent, Object target = null, string method = null, object arg = null, bool active = true)
    {
        var btn = Image(name, parent, null, active).gameObject.AddComponent<Button>();
        btn.image = btn.GetComponent<Image>();
        if (target != null) btn.onClick.AddPersistentListener(target, method, arg);
        return btn;
    }

    public static Sprite Sprite(string name)
    {
        return Resources.Load<Sprite>(name);
    }

    public static Sprite[] Sprites(params string[] names)
    {
        return System.Array.ConvertAll(names, Sprite);
    }
}
