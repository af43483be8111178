using UnityEngine;
using UnityEngine.UI;

/// <summary>The first scene: the loading bar that brings in the Lobby.</summary>
public static class LoadingScene
{
    public static void Create()
    {
        var canvas = Build.Go("Canvas").transform;
        canvas.gameObject.AddComponent<LoginCtl>();
        var loading = Build.Add<LoadingCtl>("Loading", canvas);
        loading.slider = Build.Add<Slider>("Slider", loading.transform);
        loading.txtTime = Build.Text("TxtTime", loading.transform);
        loading.LoadToSceneWithName = "Lobby";
    }
}
