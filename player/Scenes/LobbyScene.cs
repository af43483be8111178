/*
 * Builds the Lobby scene from code: a Canvas holding the LobbyCtl, the network client, the lobby
 * bar, and the registration, profile and dialog pop-ups. Create fills LobbyCtl's fields as it
 * goes. It then passes the canvas, the bar and the controller to each partial Add method, so those
 * parts can reach objects made earlier. Popup and Close are public so that other scene builders
 * make pop-ups and close buttons the same way.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Lobby scene: the lobby bar, the network client, the login and profile pop-ups and the
/// dialog. Each game or panel adds its own objects in a part of its own (the partial methods).
/// Pop-ups start active, as in the scene file: their Start hides them.
/// </summary>
public static partial class LobbyScene
{
    public static void Create()
    {
        var canvas = Build.Go("Canvas").transform;
        Build.Add<WebSocketClient>("Ws", canvas);
        // LobbyCtl lives on the canvas root itself, not on a child.
        var lobby = canvas.gameObject.AddComponent<LobbyCtl>();
        lobby.popUpTargetPos = Build.Go("PopUpTargetPos", canvas).transform;
        lobby.colors = new[] { Color.white, new Color(0.3f, 0.3f, 0.3f) };
        lobby.sounds = Build.Add<AudioSource>("Music", canvas);
        // The clip is only assigned here; nothing in Create starts playback.
        lobby.sounds.clip = Resources.Load<AudioClip>("lobby_music");

        var bar = Build.Go("Lobby", canvas).transform;
        lobby.txtUserName = Build.Text("TxtName", bar);
        lobby.txtUserGold = Build.Text("TxtGold", bar);
        Build.Button("BtnAvatar", bar, lobby, nameof(LobbyCtl.ShowUserInfo));
        lobby.txtUnreadMessage = Build.Text("TxtUnread", bar, "", false);
        lobby.miniGameGroup = Build.Go("MiniGames", bar);
        // BtnTaiXiu gets no listener here; AddTaiXiu later finds it as the first Button of
        // miniGameGroup and wires it.
        var taiXiuButton = Build.Button("BtnTaiXiu", lobby.miniGameGroup.transform);
        // on the bar, which stays active, so that its count runs on while the Tài Xỉu panel hides the mini games
        lobby.taiXiuOnMiniGameGroup = bar.gameObject.AddComponent<TaiXiuOnMiniGameGroup>();
        lobby.taiXiuOnMiniGameGroup.countDownText = Build.Text("CountDown", taiXiuButton.transform);
        lobby.taiXiuOnMiniGameGroup.countDownText2 = Build.Text("CountDown2", bar);
        lobby.bannerGoj = Build.Go("Banner", bar, false);

        // Order matters: AddTaiXiu needs miniGameGroup and its button from above, and Dialog is
        // built after every part.
        lobby.regCtl = Reg(canvas);
        lobby.userInfoCtl = UserInfo(canvas, lobby);
        AddPopups(canvas, bar, lobby);
        AddInbox(canvas, bar, lobby);
        AddPayments(canvas, bar, lobby);
        AddFreeGold(canvas, bar, lobby);
        AddTaiXiu(canvas, bar, lobby);
        AddGoldRush(canvas, bar, lobby);
        AddSlot(canvas, bar, lobby);
        lobby.loadingIcon = Build.Image("LoadingIcon", canvas, "loading", false).gameObject;
        lobby.dialogCtl = Dialog(canvas);
    }

    /// <summary>
    /// A part left without a body makes its call in Create do nothing, as C# does for partial
    /// methods that are never implemented.
    /// </summary>
    static partial void AddPopups(Transform canvas, Transform bar, LobbyCtl lobby);
    static partial void AddInbox(Transform canvas, Transform bar, LobbyCtl lobby);
    static partial void AddPayments(Transform canvas, Transform bar, LobbyCtl lobby);
    static partial void AddFreeGold(Transform canvas, Transform bar, LobbyCtl lobby);
    static partial void AddTaiXiu(Transform canvas, Transform bar, LobbyCtl lobby);
    static partial void AddGoldRush(Transform canvas, Transform bar, LobbyCtl lobby);
    static partial void AddSlot(Transform canvas, Transform bar, LobbyCtl lobby);

    /// <summary>A pop-up object with its controller and the body its Show scales.</summary>
    public static T Popup<T>(string name, Transform canvas, out Transform body) where T : Component
    {
        // The new object carries T, and callers store body in their controller themselves, as
        // Dialog, Reg and UserInfo do.
        var popup = Build.Add<T>(name, canvas);
        body = Build.Go("Body", popup.transform).transform;
        return popup;
    }

    /// <summary>A close button, wired to the object's SetActive(false) as a scene's button is.</summary>
    public static Button Close(Transform parent, GameObject popup)
    {
        // The persistent listener passes false, so a click hides popup; the returned button can
        // take more listeners.
        return Build.Button("BtnClose", parent, popup, nameof(GameObject.SetActive), false);
    }

    internal static DialogCtl Dialog(Transform canvas)
    {
        var dialog = Popup<DialogCtl>("Dialog", canvas, out var body);
        dialog.body = body;
        // No listeners are added to yes or no here.
        var yes = Build.Button("BtnYes", body);
        var no = Build.Button("BtnNo", body);
        dialog.btns = new[] { yes, no };
        // txts is positional: the content text, then the yes label, then the no label.
        dialog.txts = new[] { Build.Text("TxtContent", body), Build.Text("Label", yes.transform), Build.Text("Label", no.transform) };
        return dialog;
    }

    static RegCtl Reg(Transform canvas)
    {
        var reg = Popup<RegCtl>("Reg", canvas, out var body);
        reg.body = body;
        // The fields come in order: user name, password, password again.
        reg.ipfs = new[] { Build.Field("IpfUser", body), Build.Field("IpfPass", body), Build.Field("IpfPass2", body) };
        Build.Button("BtnReg", body, reg, nameof(RegCtl.Reg));
        return reg;
    }

    static UserInfoCtl UserInfo(Transform canvas, LobbyCtl lobby)
    {
        var info = Popup<UserInfoCtl>("UserInfo", canvas, out var body);
        info.body = body;
        Close(body, info.gameObject);
        var profile = Build.Go("Profile", body).transform;
        var picker = Build.Go("Avatars", body).transform;
        var noMobile = Build.Text("TxtNoMobile", body, "Chưa cập nhật số điện thoại");
        var password = Build.Go("Password", body).transform;
        // gojs order: profile, avatar picker, the no-phone text, password form.
        info.gojs = new[] { profile.gameObject, picker.gameObject, noMobile.gameObject, password.gameObject };
        info.txts = new[] { Build.Text("TxtName", profile), Build.Text("TxtId", profile), Build.Text("TxtGold", profile), Build.Text("TxtMobile", profile) };
        info.imgs = new[] { Build.Image("ImgAvatar", profile) };
        // ChangeAva takes a string command: show_change_ava here, m1 to m6 from the picker and
        // close from its back button; ChangePass takes -1, 0 or -2.
        Build.Button("BtnChangeAva", profile, info, nameof(UserInfoCtl.ChangeAva), "show_change_ava");
        Build.Button("BtnChangePass", profile, info, nameof(UserInfoCtl.ChangePass), -1);
        // Each avatar button is named m1 to m6, shows the sprite of the same name and passes that
        // name, so m3 sends "m3".
        for (int i = 1; i <= 6; i++) Build.Button("m" + i, picker, info, nameof(UserInfoCtl.ChangeAva), "m" + i).image.sprite = Build.Sprite("m" + i);
        Build.Button("BtnBack", picker, info, nameof(UserInfoCtl.ChangeAva), "close");
        info.ipfs = new[] { Build.Field("IpfOld", password), Build.Field("IpfNew", password), Build.Field("IpfNew2", password) };
        Build.Button("BtnOk", password, info, nameof(UserInfoCtl.ChangePass), 0);
        Build.Button("BtnBack", password, info, nameof(UserInfoCtl.ChangePass), -2);
        return info;
    }
}
