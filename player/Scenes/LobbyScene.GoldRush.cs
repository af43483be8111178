/*
 * Builds the gold rush panel as a root of its own and puts its opener among the lobby's
 * mini-games. Its seven pop-ups are reached by index through Pop, and the board's four arrays
 * share one spot index. Every button calls GoldRushCtl except the opener, whose two entries switch
 * the mini-game group off and the panel on.
 */
using UnityEngine;

/// <summary>
/// The gold rush panel: its seven pop-ups under Body/Pops (history, help, stake picker, searching,
/// the two players, the board of ten spots, my hidden stakes) and its button among the lobby's
/// mini-games, which hides them and opens the panel.
/// </summary>
public static partial class LobbyScene
{
    static partial void AddGoldRush(Transform canvas, Transform bar, LobbyCtl lobby)
    {
        // The first root, so that at load its OnEnable runs before LobbyCtl wakes: GoldRushCtl
        // subscribes only when there is a lobby, that is when it is opened.
        var rush = Popup<GoldRushCtl>("GoldRush", null, out var body);
        rush.transform.SetAsFirstSibling();
        rush.body = body;
        // The opener is a child of the group it hides: this first entry hides the group and the
        // next one turns the panel on.
        var open = Build.Button("BtnGoldRush", lobby.miniGameGroup.transform, lobby.miniGameGroup, nameof(GameObject.SetActive), false);
        open.onClick.AddPersistentListener(rush.gameObject, nameof(GameObject.SetActive), true);
        Build.Button("BtnClose", body, rush, nameof(GoldRushCtl.Close));
        Build.Button("BtnHelp", body, rush, nameof(GoldRushCtl.ShowHelp));
        Build.Button("BtnHis", body, rush, nameof(GoldRushCtl.ShowHis));
        // FindMatch is shared: -1 here for my hides, then 0 to dig and 1 to hide from the stake
        // picker.
        Build.Button("BtnMyHides", body, rush, nameof(GoldRushCtl.FindMatch), -1);

        var pops = Build.Go("Pops", body).transform;
        var names = new[] { "PopHis", "PopHelp", "PopFind1", "PopFind2", "PopFind3", "PopGamePlay", "PopMyHides" };
        rush.popGojs = System.Array.ConvertAll(names, name => Build.Go(name, pops));
        // Indexes follow names: 2 is the stake picker, 3 the search, 4 the players, 5 the board, 6
        // my hides.
        Transform Pop(int i) => rush.popGojs[i].transform;
        // Only the history, help and my-hides pop-ups get a Close.
        foreach (int i in new[] { 0, 1, 6 }) Close(Pop(i), rush.popGojs[i]);

        // The history row template carries six texts, from id to gold.
        rush.hisEle = Build.Image("Row", Build.Go("Rows", Pop(0)).transform, "row").gameObject;
        foreach (var name in new[] { "TxtId", "TxtTime", "TxtType", "TxtBet", "TxtEnemy", "TxtGold" }) Build.Text(name, rush.hisEle.transform);
        Build.Text("TxtHelp", Pop(1), "Giấu vàng vào tối đa 5 trong 10 ô, hoặc đào vàng người khác giấu cùng mức cược: 5 lượt đào trong 5 phút, "
            + "mỗi ô có vàng được 20% mức cược, mỗi ô trống mất 20%. Người thắng chịu phí 5%.");

        string[] stakes = { "500", "5.000", "50.000" };
        rush.btnBetAct = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Stake buttons pass 0 to 2 to ChangeBet, and btnBetAct[i] is the Act mark inside
            // button i.
            var bet = Build.Button("BtnBet" + i, Pop(2), rush, nameof(GoldRushCtl.ChangeBet), i);
            Build.Text("Label", bet.transform, stakes[i]);
            rush.btnBetAct[i] = Build.Image("Act", bet.transform, "bet_act").gameObject;
        }
        Build.Button("BtnDig", Pop(2), rush, nameof(GoldRushCtl.FindMatch), 0);
        Build.Button("BtnHide", Pop(2), rush, nameof(GoldRushCtl.FindMatch), 1);
        Build.Text("TxtFinding", Pop(3), "Đang tìm đối thủ...");

        rush.playerObjs = new[] { Build.Go("Me", Pop(4)), Build.Go("Enemy", Pop(4)), Build.Image("Vs", Pop(4), "vs").gameObject };
        rush.userName = new[] { Build.Text("TxtName", rush.playerObjs[0].transform), Build.Text("TxtName", rush.playerObjs[1].transform) };

        var board = Pop(5);
        rush.timeCountText = Build.Text("TxtTime", board);
        rush.remainText = Build.Text("TxtRemain", board);
        var spots = Build.Go("Spots", board).transform;
        rush.rushBtns = new UnityEngine.UI.Button[10];
        rush.rushTrueObjs = new GameObject[10];
        rush.rushFailObjs = new GameObject[10];
        rush.rushFinalAnimImage = new UnityEngine.UI.Image[10];
        for (int i = 0; i < 10; i++)
        {
            // Each spot passes i to ChooseThis; its Found, Empty and Gold children start hidden
            // and sit at index i of their arrays.
            var spot = rush.rushBtns[i] = Build.Button("Spot" + i, spots, rush, nameof(GoldRushCtl.ChooseThis), i);
            rush.rushTrueObjs[i] = Build.Image("Found", spot.transform, "found", false).gameObject;
            rush.rushFailObjs[i] = Build.Image("Empty", spot.transform, "empty", false).gameObject;
            rush.rushFinalAnimImage[i] = Build.Image("Gold", spot.transform, null, false);
        }
        // Index 0 is the plain spot sprite and 1 the hidden one.
        rush.rushBtnSprts = Build.Sprites("spot", "spot_hidden");
        rush.rushFinalAnimSprts = Build.Sprites("gold");
        // This BtnHide differs from the stake picker's by its parent, so their paths stay
        // distinct.
        rush.btnHide = Build.Button("BtnHide", board, rush, nameof(GoldRushCtl.Hide)).gameObject;
        rush.rsText = Build.Text("TxtResult", board);
        // The loss text goes to rsGoldText and the win text to rsGoldText2.
        rush.rsGoldText = Build.Text("TxtLoss", board);
        rush.rsGoldText2 = Build.Text("TxtWin", board);

        // My-hides row template: three texts, then a delete button with its label.
        rush.hideHisEle = Build.Image("Row", Build.Go("Rows", Pop(6)).transform, "row").gameObject;
        foreach (var name in new[] { "TxtTime", "TxtBet", "TxtResult" }) Build.Text(name, rush.hideHisEle.transform);
        Build.Text("Label", Build.Button("BtnDelete", rush.hideHisEle.transform).transform, "XÓA");
    }
}
