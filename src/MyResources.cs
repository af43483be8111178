using UnityEngine;

/// <summary>
/// Images shipped in the game's Resources folders.
/// </summary>
public static class MyResources
{
    public static Sprite GetImg(string name)
    {
        return Resources.Load<Sprite>(name);
    }
}
