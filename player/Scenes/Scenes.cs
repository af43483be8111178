using UnityEngine.SceneManagement;

/// <summary>The build settings' scene list: each scene's builder stands in for its scene file.</summary>
public static class Scenes
{
    public static void Register()
    {
        SceneManager.RegisterBuilder("Loading", LoadingScene.Create);
        SceneManager.RegisterBuilder("Lobby", LobbyScene.Create);
        SceneManager.RegisterBuilder("Test", TestScene.Create);
        SceneManager.RegisterBuilder("MiniGame1", MiniGame1Scene.Create);
        SceneManager.RegisterBuilder("Game1", Game1Scene.Create);
    }
}
