using UnityEngine;

/// <summary>The lobby's slot button, with the download progress of the game's data over it.</summary>
public static partial class LobbyScene
{
    static partial void AddSlot(Transform canvas, Transform bar, LobbyCtl lobby)
    {
        var slot = Build.Button("BtnSlot", bar, lobby, nameof(LobbyCtl.OpenSlot));
        var loading = Build.Go("Loading", slot.transform, false).transform;
        lobby.slotLoadImgs = new[] { Build.Image("Bar", loading, "load_bar"), slot.image };
        lobby.slotLoadTxts = new[] { Build.Text("TxtPercent", loading), Build.Text("TxtTime", loading) };
    }
}
