/*
 * Builds the Game1 scene as two roots: Popups, holding every pop-up and a shared PopupPos, and
 * Canvas, carrying GameOneClt, whose fields are filled with each pop-up's controller and with the
 * header, reel, line and footer widgets built after them. Most pop-ups come from LobbyScene.Popup,
 * which hands back the controller and its body; their buttons call that controller, while the
 * header and footer buttons call GameOneClt. Arrays are filled in index order, so a button's
 * passed index matches its slot in the array it sits in.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The slot game's scene ("Game1"), opened over the lobby. Its pop-ups are a root of their own,
/// before the game's (their Start hides them before the game's Start opens the bet choice); the
/// game: header, reels with their piece prefabs and the 20 result lines, line labels and footer.
/// </summary>
public static class Game1Scene
{
    public static void Create()
    {
        var popups = Build.Go("Popups").transform;
        // One transform serves as every pop-up's targetpos and as the game's targetPopupPos.
        var pos = Build.Go("PopupPos", popups).transform;
        var canvas = Build.Go("Canvas").transform;
        var game = canvas.gameObject.AddComponent<GameOneClt>();
        game.targetPopupPos = pos;

        var bet = game.popBetSelectCtl = LobbyScene.Popup<PopSelectBet>("BetSelect", popups, out var body);
        bet.targetpos = pos;
        // The buttons pass 100, 1000 and 10000 to SelectBetValue, and txts keeps each button's
        // TxtFunds in that order, so txts[0] belongs to Btn100.
        bet.txts = System.Array.ConvertAll(new[] { 100, 1000, 10000 }, value => Build.Text("TxtFunds", Build.Button("Btn" + value, body, bet, nameof(PopSelectBet.SelectBetValue), value).transform));
        // The try button goes to the same handler with 0.
        Build.Button("BtnTry", body, bet, nameof(PopSelectBet.SelectBetValue), 0);

        var lineSelect = game.popLineSelectCtl = LobbyScene.Popup<PopLineSelectCtl>("LineSelect", popups, out body);
        lineSelect.body = body;
        lineSelect.targetpos = pos;
        lineSelect.cls = new[] { new Color32(255, 255, 255, 255), new Color32(90, 90, 90, 255) };
        lineSelect.btns = new Button[20];
        // L1 to L20 pass 0 to 19, so the button named L5 sends 4.
        for (int i = 0; i < 20; i++) lineSelect.btns[i] = Build.Button("L" + (i + 1), body, lineSelect, nameof(PopLineSelectCtl.Select), i);
        // The group choices pass -1 to -4 to the same Select, kept apart from the 0 to 19 line
        // indices.
        foreach (var (name, type) in new[] { ("BtnNone", -1), ("BtnAll", -2), ("BtnOdd", -3), ("BtnEven", -4) })
            Build.Button(name, body, lineSelect, nameof(PopLineSelectCtl.Select), type);
        LobbyScene.Close(body, lineSelect.gameObject);

        // Both history tables use the Table helper below, with 4 and 5 columns.
        game.popHisCtl = Table("His", popups, pos, 4);
        game.popGloryCtl = Table("Glory", popups, pos, 5);
        var help = game.popHelpCtl = LobbyScene.Popup<PopUpSimpleCtl>("Help", popups, out body);
        help.body = body;
        help.targetpos = pos;
        Build.Image("Rules", body, "slot_rules");
        LobbyScene.Close(body, help.gameObject);

        var rush = game.popGoldRushCtl = LobbyScene.Popup<PopGoldRushCtl>("GoldRush", popups, out body);
        rush.body = body;
        rush.targetpos = pos;
        rush.anims = new Animator[9];
        // Each chest button passes 0 to 8 and also carries the Animator stored at that same index
        // of anims.
        for (int i = 0; i < 9; i++) rush.anims[i] = Build.Button("Chest" + i, body, rush, nameof(PopGoldRushCtl.Select), i).gameObject.AddComponent<Animator>();
        // The text array's positions 0 to 3 follow this order: rushed, total, remain, time.
        rush.text = new[] { Build.Text("TxtRushed", body), Build.Text("TxtTotal", body), Build.Text("TxtRemain", body), Build.Text("TxtTime", body) };

        var setting = LobbyScene.Popup<PopSettingCtl>("Setting", popups, out body);
        setting.body = body;
        setting.targetpos = pos;
        // The Select index becomes the argument: BtnMusic passes 0 and BtnFx passes 1 to
        // SoudOnClick, and soundStat holds each button's Off image in that order.
        setting.soundStat = new[] { "BtnMusic", "BtnFx" }.Select((name, type) => Build.Image("Off", Build.Button(name, body, setting, nameof(PopSettingCtl.SoudOnClick), type).transform, "sound_off").gameObject).ToArray();
        Build.Button("BtnFanpage", body, setting, nameof(PopSettingCtl.OpenFanpage));
        Build.Button("BtnReply", body, setting, nameof(PopSettingCtl.OpenReply));
        LobbyScene.Close(body, setting.gameObject);

        // The plain win pop-up is a bare object rather than a Popup controller, holding only its
        // TxtWin.
        game.popNorRs = Build.Go("WinPopup", popups);
        game.rsWinASpinValue = Build.Text("TxtWin", game.popNorRs.transform);
        game.potBreakCtl = Win("PotBreak", popups, pos);
        game.bigWinCtl = Win("BigWin", popups, pos);
        game.bonusCtl = Win("Bonus", popups, pos);
        game.popNoti = LobbyScene.Dialog(popups);

        game.sounds = new[] { Build.Add<AudioSource>("Music", canvas), Build.Add<AudioSource>("Fx", canvas) };
        game.bgClips = Resources.Load<AudioClip>("slot_music");
        // Clips are loaded by name in this order, so soundClips[0] is "click" and soundClips[4] is
        // "pot_break".
        game.soundClips = System.Array.ConvertAll(new[] { "click", "spin", "win", "big_win", "pot_break" }, Resources.Load<AudioClip>);
        // Index 0 is the auto-off sprite and 1 the auto-on one.
        game.sprts = Build.Sprites("auto_off", "auto_on");

        var header = Build.Go("Header", canvas).transform;
        game.txtUserMoney = Build.Text("TxtGold", header);
        game.txtCurrentChestValue = Build.Text("TxtChest", header);
        Build.Button("BtnHome", header, game, nameof(GameOneClt.BackToHome));
        Build.Button("BtnSetting", header, setting, nameof(PopSettingCtl.Show));
        Build.Button("BtnHis", header, game, nameof(GameOneClt.SendUserHistoryRequest));
        Build.Button("BtnGlory", header, game, nameof(GameOneClt.SendGloryHistoryRequest));
        Build.Button("BtnHelp", header, game, nameof(GameOneClt.DoAction), "help");

        var reels = Build.Go("Reels", canvas).transform;
        game.pieceNets = new Transform[5];
        for (int i = 0; i < 5; i++) game.pieceNets[i] = Build.Go("Net" + i, reels).transform;
        game.poolingNet = Build.Go("Pool", reels).transform;
        game.pieceStartPos = Build.Go("StartPos", reels).transform;
        // The holder starts inactive, so the seven piece templates under it are never shown
        // themselves.
        var prefabs = Build.Go("Prefabs", reels, false).transform;
        game.pieceIcons = new PieceIcon[7];
        for (int n = 1; n <= 7; n++)
        {
            // Slot n-1 holds piece n: for n = 3 that is Icon3, named "icon 3", with sprites icon3
            // and icon3_dark.
            var piece = game.pieceIcons[n - 1] = Build.Add<PieceIcon>("Icon" + n, prefabs);
            piece.piece_name = "icon " + n;
            piece.img = piece.gameObject.AddComponent<Image>();
            piece.sprts = Build.Sprites("icon" + n, "icon" + n + "_dark");
        }

        var labels = Build.Go("Lines", canvas).transform;
        game.lineIcons = new LineIcon[20];
        game.connectedRsLines = new GameObject[20];
        for (int i = 0; i < 20; i++)
        {
            // Line1 to Line20 pass 0 to 19 to PreviewConnectedLines, and the LineIcon on the same
            // object reuses the button's Image.
            var label = game.lineIcons[i] = Build.Button("Line" + (i + 1), labels, game, nameof(GameOneClt.PreviewConnectedLines), i).gameObject.AddComponent<LineIcon>();
            label.img = label.GetComponent<Image>();
            label.sprts = Build.Sprites("line_on", "line_off");
            label.img.sprite = label.sprts[0];
            label.cls = new[] { Color.yellow, Color.white };
            label.txt = Build.Text("Txt", label.transform, (i + 1).ToString());
            // The matching result line Rs(i+1) goes under Reels, hidden, with sprite "line" plus
            // its number, so connectedRsLines[i] pairs with lineIcons[i]; HideSmtAfter is given 1
            // as timeToHide.
            game.connectedRsLines[i] = Build.Image("Rs" + (i + 1), reels, "line" + (i + 1), false).gameObject;
            game.connectedRsLines[i].AddComponent<HideSmtAfter>().timeToHide = 1;
        }

        var footer = Build.Go("Footer", canvas).transform;
        game.txtSelectedLinesCount = Build.Text("TxtLines", footer);
        game.txtCurrentBet = Build.Text("TxtBet", footer);
        game.txtTotalBet = Build.Text("TxtTotalBet", footer);
        game.txtTotalWin = Build.Text("TxtWin", footer);
        game.txtReeSpinsNum = Build.Text("TxtFreeSpins", footer);
        // btns holds the bet button then the lines button, both calling DoAction with their own
        // string.
        game.btns = new[] { Build.Button("BtnBet", footer, game, nameof(GameOneClt.DoAction), "betSelect"), Build.Button("BtnLines", footer, game, nameof(GameOneClt.DoAction), "selectLine") };
        // btnSpinFx is the hidden Shine image inside the spin button, not the button itself.
        game.btnSpinFx = Build.Image("Shine", Build.Button("BtnSpin", footer, game, nameof(GameOneClt.StartSendRequestSpin)).transform, "spin_shine", false).transform;
        // btnAutoSpinFx is the auto button's own Image, the one Build.Button assigns as btn.image.
        game.btnAutoSpinFx = Build.Button("BtnAuto", footer, game, nameof(GameOneClt.SetAutoSpin)).image;
    }

    /// <summary>A history table: its row template holds the two stripes, then one text a column.</summary>
    static PopGameTableList Table(string name, Transform popups, Transform pos, int columns)
    {
        var table = LobbyScene.Popup<PopGameTableList>(name, popups, out var body);
        table.body = body;
        table.targetpos = pos;
        table.columnCount = columns;
        // The row template sits under Rows; the two stripes come first, so column i's text is the
        // child at index i + 2.
        table.ele = Build.Go("Row", Build.Go("Rows", body).transform);
        Build.Image("Stripe0", table.ele.transform, "row_light");
        Build.Image("Stripe1", table.ele.transform, "row_dark");
        for (int i = 0; i < columns; i++) Build.Text("Col" + i, table.ele.transform);
        LobbyScene.Close(body, table.gameObject);
        return table;
    }

    static PotBreakBigWinCtl Win(string name, Transform popups, Transform pos)
    {
        // Each win pop-up gets a body with a single TxtWin text for its amount.
        var win = LobbyScene.Popup<PotBreakBigWinCtl>(name, popups, out var body);
        win.body = body;
        win.targetpos = pos;
        win.txt = Build.Text("TxtWin", body);
        LobbyScene.Close(body, win.gameObject);
        return win;
    }
}
