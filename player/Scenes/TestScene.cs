using UnityEngine;

/// <summary>The scene holding the captured-frame decoder (Test).</summary>
public static class TestScene
{
    public static void Create()
    {
        Build.Go("Test").AddComponent<Test>();
    }
}
