// Stand-in for Unity's assets and media components Sprite, AudioClip, AudioSource, Animator, AssetBundle and Resources (engine not available here): blank placeholders that keep names and state.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>A blank placeholder with a name.</summary>
    public sealed class Sprite : Object
    {
        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    /// <summary>No pixels: only the size of the image it was made from.</summary>
    public sealed class Texture2D : Object
    {
        internal Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }

    /// <summary>A blank placeholder with a name.</summary>
    public sealed class AudioClip : Object
    {
        AudioClip() { }
    }

    /// <summary>No sound: a played source stays playing until Stop.</summary>
    public class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = isActiveAndEnabled && clip != null;
        public void Stop() => isPlaying = false;
    }

    /// <summary>No animation: keeps the last state played and trigger set, shown by ToString.</summary>
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
        string state, trigger;

        [field: SerializeField] public float speed { get; set; } = 1;

        public static int StringToHash(string name)
        {
            int hash = name.GetHashCode();
            hashNames[hash] = name;
            return hash;
        }

        public void Play(string stateName) => state = stateName;
        public void SetTrigger(string name) => trigger = name;
        public void SetTrigger(int id) => trigger = hashNames.TryGetValue(id, out var name) ? name : id.ToString();

        public override string ToString() => $"{base.ToString()} state: {state}, trigger: {trigger}";
    }

    public sealed class AssetBundle : Object
    {
        /// <summary>A bundle named after the file, with no assets in it; null (and an error) when the file is missing.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (File.Exists(path)) return new AssetBundle { name = Path.GetFileName(path) };
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        /// <summary>The bundle object is destroyed (compares == null afterwards).</summary>
        public void Unload(bool unloadAllLoadedObjects) => m_Destroyed = true;
    }

    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();

        /// <summary>A Sprite or AudioClip is a blank placeholder named after the path's last part (the same one per path); anything else is not found.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(Sprite) && typeof(T) != typeof(AudioClip))
                return null;
            if (!loaded.TryGetValue((typeof(T), path), out var asset))
            {
                asset = (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = Path.GetFileName(path);
                loaded[(typeof(T), path)] = asset;
            }
            return (T)asset;
        }
    }
}
