/*
 * Builds the free gold pop-up on the lobby canvas, wires its fields and buttons to FreeGoldCtl,
 * and puts its opener on the lobby bar.
 */
using UnityEngine;

public static partial class LobbyScene
{
    /// <summary>The free gold pop-up (my referral code, the referrer's fields, the two ads) and its lobby button.</summary>
    static partial void AddFreeGold(Transform canvas, Transform bar, LobbyCtl lobby)
    {
        var freeGold = Popup<FreeGoldCtl>("FreeGold", canvas, out var body);
        freeGold.body = body;
        Close(body, freeGold.gameObject);
        freeGold.myRefCodeText = Build.Text("TxtMyRefCode", body);
        freeGold.refCodeDes = Build.Text("TxtRefCodeDes", body);
        freeGold.idIpf = Build.Field("IpfId", body);
        freeGold.codeIpf = Build.Field("IpfCode", body);
        Build.Button("BtnSendRefCode", body, freeGold, nameof(FreeGoldCtl.SendRefCode));
        // Both ad buttons call DoAction and differ only by the string they pass.
        var video = Build.Button("BtnVideo", body, freeGold, nameof(FreeGoldCtl.DoAction), "show_video");
        var banner = Build.Button("BtnBannerFull", body, freeGold, nameof(FreeGoldCtl.DoAction), "show_banner_full");
        freeGold.btns = new[] { video, banner };
        // btns and adsCountText both keep the video button first and the banner second; each count
        // text is a child of its own button.
        freeGold.adsCountText = new[] { Build.Text("TxtCount", video.transform), Build.Text("TxtCount", banner.transform) };
        Build.Button("BtnFreeGold", bar, freeGold, nameof(FreeGoldCtl.Show));
    }
}
