using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby's own pop-ups and strips: settings and feedback, captcha, update prompt, headline,
/// banners, the install-app list, the jackpot notice, the pots, push notifications and a notice
/// that hides itself.
/// </summary>
public static partial class LobbyScene
{
    static partial void AddPopups(Transform canvas, Transform bar, LobbyCtl lobby)
    {
        var headLine = Build.Add<HeadLineCtl>("HeadLine", bar);
        headLine.txt = Build.Text("Txt", headLine.transform);
        headLine.txtTf = headLine.txt.transform;

        // The first picture shows until the config's banners take turns; clones of the hidden
        // template start hidden.
        var banner = lobby.bannerGoj.AddComponent<BannerController>();
        banner.oriImg = Build.Image("OriImg", banner.transform, "banner_default");
        banner.imgToSpawn = Build.Button("Img", banner.transform, active: false).image;
        banner.sprts = Build.Sprites("banner_default");

        var soon = Build.Text("ComingSoon", bar, "Sắp ra mắt", false);
        soon.gameObject.AddComponent<HideSmtAfter>().timeToHide = 2;
        Build.Button("BtnComingSoon", bar, soon.gameObject, nameof(GameObject.SetActive), true);

        var setting = Popup<SettingCtl>("Setting", canvas, out var body);
        setting.body = body;
        setting.btns = new[] { Build.Button("BtnFx", body, setting, nameof(SettingCtl.ChangeFxSound)), Build.Button("BtnMusic", body, setting, nameof(SettingCtl.ChangeBgSound)) };
        setting.sprts = Build.Sprites("sfx_on", "sfx_off", "music_on", "music_off");
        Build.Button("BtnFanpage", body, setting, nameof(SettingCtl.OpenFanpage));
        Build.Button("BtnFeedback", body, setting, nameof(SettingCtl.ReplyToAdmin));
        Close(body, setting.gameObject);
        Build.Button("BtnSetting", bar, setting, nameof(SettingCtl.Show));

        var feedBack = lobby.feedBackCtl = Popup<FeedBackCtl>("FeedBack", canvas, out body);
        feedBack.body = body;
        feedBack.ipf = Build.Field("IpfContent", body);
        Build.Button("BtnSend", body, feedBack, nameof(FeedBackCtl.SendFeedBacK));
        Close(body, feedBack.gameObject);

        // CapchaCtl.Show takes the action to guard, so only code (or the player's call) opens it.
        var capcha = Popup<CapchaCtl>("Capcha", canvas, out body);
        capcha.body = body;
        capcha.txt = Build.Text("TxtQuestion", body);
        capcha.ipf = Build.Field("IpfAnswer", body);
        Build.Button("BtnOk", body, capcha, nameof(CapchaCtl.Check));
        Close(body, capcha.gameObject);

        var update = Build.Add<UpdateAppCtl>("UpdateApp", canvas);
        update.text = Build.Text("TxtMessage", update.transform);
        Build.Button("BtnDownload", update.transform, update, nameof(UpdateAppCtl.DownLoad));

        var apps = Build.Add<InstallAppCtl>("Apps", canvas, false);
        Close(apps.transform, apps.gameObject);
        apps.ele = Build.Go("Row", Build.Go("List", apps.transform).transform);
        Build.Image("ImgApp", apps.ele.transform);
        Build.Text("TxtTitle", apps.ele.transform);
        Build.Text("TxtDes", apps.ele.transform);
        Build.Text("Label", Build.Button("BtnInstall", apps.ele.transform).transform, "CÀI ĐẶT");
        Open("BtnApps", bar, apps.gameObject, apps, nameof(InstallAppCtl.Show));

        var notify = lobby.notifyAllCtl = Popup<NotifyAllCtl>("NotifyAll", canvas, out body);
        notify.body = body;
        notify.content = Build.Text("TxtContent", body);
        notify.startPos = Build.Go("StartPos", notify.transform).transform;
        notify.startPos.localPosition = new Vector3(0, 400);
        notify.targetPos = Build.Go("TargetPos", notify.transform).transform;
        notify.targetPos.localPosition = new Vector3(0, 300);

        // The pots stay on their object (Start hides only the body); closing hides the object,
        // which brings the banner back, so the pots button turns it on again first.
        var pots = lobby.allPotCtl = Popup<AllPotCtl>("AllPot", canvas, out body);
        pots.body = body;
        string[] stakes = { "100", "1K", "10K" };
        pots.btns = new Button[3];
        pots.tabTexts = new TMPro.TextMeshProUGUI[3];
        for (int i = 0; i < 3; i++)
        {
            pots.btns[i] = Build.Button("Tab" + stakes[i], body, pots, nameof(AllPotCtl.Change), i);
            pots.tabTexts[i] = Build.Text("Label", pots.btns[i].transform, stakes[i]);
        }
        pots.sprts = Build.Sprites("tab_on", "tab_off");
        pots.colors = new[] { Color.white, Color.yellow };
        pots.potTexts = new[] { Build.Text("TxtPot1", body), Build.Text("TxtPot2", body), Build.Text("TxtPot3", body) };
        Close(body, pots.gameObject);
        Open("BtnPot", bar, pots.gameObject, lobby, nameof(LobbyCtl.ShowAllPot));

        Build.Add<PushNotificator>("Push", canvas);
    }

    /// <summary>A lobby button that turns panel on, then calls target's method (two On Click entries).</summary>
    static void Open(string name, Transform bar, GameObject panel, Object target, string method)
    {
        Build.Button(name, bar, panel, nameof(GameObject.SetActive), true).onClick.AddPersistentListener(target, method);
    }
}
