using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Images downloaded from the web (banners, app icons of the game config).
/// </summary>
public static class ImageHelper
{
    /// <summary>
    /// Starts the download on the lobby; the image then shows a sprite named after the URL, or
    /// fallback when the download fails.
    /// </summary>
    public static void GetFromUrl(string url, Image image, Sprite fallback = null)
    {
        LobbyCtl.Instance.StartCoroutine(Load(url, image, fallback));
    }

    static IEnumerator Load(string url, Image image, Sprite fallback)
    {
        WWW www = new WWW(url);
        while (!www.isDone) yield return null;

        if (!string.IsNullOrEmpty(www.error))
        {
            App.Trace("Image " + url + " failed: " + www.error, DebugColor.red);
            if (fallback != null) image.sprite = fallback;
            yield break;
        }
        Texture2D texture = www.texture;
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        sprite.name = url;
        image.sprite = sprite;
    }
}
