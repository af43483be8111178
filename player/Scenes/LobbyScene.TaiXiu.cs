/*
 * Builds the Tài Xỉu panel under the canvas and wires the lobby's Tài Xỉu button to show it and
 * hide the mini-game group. Everything visible sits under Body, whose close button hides the whole
 * panel. Chat and the three pop-ups hang off the panel itself, and each pop-up has its own Body
 * and close button. Buttons reach TaiXiuCtl through persistent listeners that carry an int key, so
 * one method such as OnClickKeyBoard or ShowReport serves many buttons. The local helpers Keypad
 * and Pop build the two number pads and the pop-ups.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Tài Xỉu panel: TaiXiuCtl with its pots, dice and NAN bowl, keypads, history strip, help,
/// player's history, reports and chat; the lobby's Tài Xỉu button opens it and hides the
/// mini-game buttons.
/// </summary>
public static partial class LobbyScene
{
    static partial void AddTaiXiu(Transform canvas, Transform bar, LobbyCtl lobby)
    {
        var tx = Build.Add<TaiXiuCtl>("TaiXiu", canvas);
        // Takes the first Button under miniGameGroup, so it relies on BtnTaiXiu being first there;
        // LobbyScene.Create adds that button before it calls any Add part.
        var open = lobby.miniGameGroup.GetComponentInChildren<Button>().onClick; // BtnTaiXiu
        open.AddPersistentListener(tx.gameObject, nameof(GameObject.SetActive), true);
        open.AddPersistentListener(lobby.miniGameGroup, nameof(GameObject.SetActive), false);
        // The array keeps this order: 0-5 the six dice sprites, 6 and 7 tai and xiu, 8-11 the four
        // NAN sprites.
        tx.sprts = Build.Sprites("dice1", "dice2", "dice3", "dice4", "dice5", "dice6", "tai", "xiu", "nan_on", "nan_on_down", "nan_off", "nan_off_down");

        var body = tx.body = Build.Go("Body", tx.transform).transform;
        tx.statusText = Build.Text("TxtStatus", body);
        tx.txtCurrentMatchId = Build.Text("TxtMatchId", body);
        tx.bigCountDownText = new[] { Build.Text("CountDown", body), Build.Text("CountDownSmall", body) };
        // pot 0 is XỈU (key 991), pot 1 TÀI (key 990); taiXiuImg runs TÀI, XỈU
        tx.myCurrentBet = new TextMeshProUGUI[2];
        tx.txtMyTotalBet = new TextMeshProUGUI[2];
        tx.txtAllBet = new TextMeshProUGUI[2];
        tx.txtUserCount = new TextMeshProUGUI[2];
        tx.taiXiuImg = new GameObject[2];
        string[] pots = { "Xiu", "Tai" };
        // Worked through: i = 0 builds Xiu with key 991 and puts the xiu image at taiXiuImg[1]; i
        // = 1 builds Tai with key 990 and puts its image at taiXiuImg[0].
        for (int i = 0; i < 2; i++)
        {
            var pot = Build.Go(pots[i], body).transform;
            // The bet text is a child of the pot's button, and 991 - i gives each pot its key.
            tx.myCurrentBet[i] = Build.Text("TxtMyBet", Build.Button("BtnBet", pot, tx, nameof(TaiXiuCtl.OnClickKeyBoard), 991 - i).transform);
            tx.txtMyTotalBet[i] = Build.Text("TxtMyTotal", pot);
            tx.txtAllBet[i] = Build.Text("TxtAll", pot);
            tx.txtUserCount[i] = Build.Text("TxtCount", pot);
            tx.taiXiuImg[1 - i] = Build.Image("Img", pot, pots[i].ToLower()).gameObject;
        }

        var plate = Build.Go("Plate", body).transform;
        tx.anim = Build.Add<Animator>("DiceAnim", plate);
        tx.dices = new[] { Build.Image("Dice", plate), Build.Image("Dice", plate), Build.Image("Dice", plate) };
        // the bowl starts above the plate and slides down over the dice
        var bowlStart = Build.Go("BowlStart", plate).transform;
        bowlStart.localPosition = new Vector3(0, 300);
        tx.batFg = Build.Image("Bowl", bowlStart, "bowl").gameObject;
        // DragController starts with dragAllow false, so the bowl stays put until the controller
        // turns it on; each drag then moves the bowl by the pointer's delta.
        tx.dragController = tx.batFg.AddComponent<DragController>();
        tx.batFgTargetPos = Build.Go("BowlTarget", plate).transform;
        tx.batFx = Build.Add<Animator>("BowlFx", plate);
        tx.winMoneyTitleText = Build.Text("TxtWinTitle", body);
        tx.winMoneyText = Build.Text("TxtWin", body);
        tx.loseMoneyText = Build.Text("TxtLose", body);
        tx.hisEle = Build.Image("Bead", Build.Go("History", body).transform);

        tx.btnNan = Build.Button("BtnNan", body, tx, nameof(TaiXiuCtl.Nan));
        tx.btnCancelBet = Build.Button("BtnCancelBet", body, tx, nameof(TaiXiuCtl.CancelBet)).gameObject;
        // Help, history and both report buttons aren't stored, since only their listeners matter;
        // the two report buttons pass 99 and 98, the same keys as the report's own tab buttons.
        Build.Button("BtnHelp", body, tx, nameof(TaiXiuCtl.ShowHelp));
        Build.Button("BtnHis", body, tx, nameof(TaiXiuCtl.ShowUserHistory));
        Build.Button("BtnReport", body, tx, nameof(TaiXiuCtl.ShowReport), 99);
        Build.Button("BtnReport2", body, tx, nameof(TaiXiuCtl.ShowReport), 98);
        Close(body, tx.gameObject);
        // Keypad appends Ok and Close, so KeyBoard gets six keys plus those two: 1000 to 1000000
        // are labelled with their numbers, 95 becomes BtnX2 and 98 BtnOther.
        tx.popKeyBoard = Keypad("KeyBoard", body, tx, 1000, 10000, 100000, 1000000, 95, 98);
        // KeyBoard2 holds the digits 1-9 and 0, then 96 as Btn000 and 97 as BtnBack, then Ok and
        // Close.
        tx.popKeyBoard2 = Keypad("KeyBoard2", body, tx, 1, 2, 3, 4, 5, 6, 7, 8, 9, 0, 96, 97);

        // Chat is a child of the panel, not of Body, while the button that calls ShowChat sits on
        // Body.
        var chat = tx.popChat = Build.Add<ChatCtl>("Chat", tx.transform);
        chat.scr = Build.Add<ScrollRect>("Scroll", chat.transform);
        chat.ele = Build.Text("Line", chat.scr.transform);
        chat.ipf = Build.Field("IpfChat", chat.transform);
        Build.Button("BtnSend", chat.transform, chat, nameof(ChatCtl.SendChat));
        Build.Button("BtnChat", body, chat, nameof(ChatCtl.ShowChat));

        // Pop leaves Help active by default; the rules text goes into its Body.
        tx.popHep = Pop("Help", tx.transform, out tx.popHelpBody);
        Build.Text("TxtRules", tx.popHelpBody, "Đặt cửa TÀI (tổng ba xúc xắc từ 11 đến 18) hoặc XỈU (từ 3 đến 10), mỗi phiên một cửa. Thắng nhận lại gấp đôi tiền đặt. Cửa đặt nhiều hơn được cân bằng và trả lại phần dư.");

        tx.popHis = Pop("UserHistory", tx.transform, out tx.popHisBody);
        // popHisEle holds one row of twelve background images followed by six texts, in the order
        // built here.
        var row = (tx.popHisEle = Build.Go("Row", tx.popHisBody)).transform;
        // rows alternate: even rows keep images 0..5, odd rows 6..11
        for (int i = 0; i < 12; i++) Build.Image("Bg", row, i < 6 ? "row_light" : "row_dark");
        foreach (var name in new[] { "TxtId", "TxtTime", "TxtSide", "TxtBet", "TxtResult", "TxtWin" }) Build.Text(name, row);

        // The last argument builds Report inactive, unlike Help and UserHistory; its tab buttons
        // call ShowReport with 99 for Paths and 98 for Beads.
        tx.popReport = Pop("Report", tx.transform, out tx.popReportBody, false);
        Build.Button("BtnPaths", tx.popReportBody, tx, nameof(TaiXiuCtl.ShowReport), 99);
        Build.Button("BtnBeads", tx.popReportBody, tx, nameof(TaiXiuCtl.ShowReport), 98);
        var paths = (tx.popReport1 = Build.Go("Paths", tx.popReportBody)).transform;
        tx.reportTitleText = Build.Text("TxtTitle", paths);
        // points of dice 1-3, lines of the four series, the series' toggle marks, average points of TÀI and XỈU
        tx.gojs = new GameObject[13];
        // One loop fills gojs. At i = 3 only the line at index 6 and the mark at index 10 are
        // made, because there are three dots. The series buttons pass i + 1, which gives keys 1 to
        // 4.
        for (int i = 0; i < 4; i++)
        {
            if (i < 3) tx.gojs[i] = Build.Image("Dot" + (i + 1), paths, "dot" + (i + 1), false).gameObject;
            // Dots and lines start hidden, and each mark is shown inside its series button.
            tx.gojs[3 + i] = Build.Image("Line" + (i + 1), paths, "line", false).gameObject;
            tx.gojs[7 + i] = Build.Image("Mark", Build.Button("BtnSeries" + (i + 1), paths, tx, nameof(TaiXiuCtl.ShowReport), i + 1).transform, "mark").gameObject;
        }
        tx.gojs[11] = Build.Image("DotTai", paths, "tai", false).gameObject;
        tx.gojs[12] = Build.Image("DotXiu", paths, "xiu", false).gameObject;
        var beads = (tx.popReport2 = Build.Go("Beads", tx.popReportBody)).transform;
        // popReport2UpEle runs XỈU then TÀI, while txtReport2Total puts TÀI before XỈU, first for
        // the sums and then for the beads.
        tx.popReport2UpEle = new[] { Build.Text("SumXiu", beads), Build.Text("SumTai", beads) };
        tx.popReport2DownEle = Build.Image("Bead", beads);
        tx.txtReport2Total = new[] { Build.Text("TxtSumTai", beads), Build.Text("TxtSumXiu", beads), Build.Text("TxtBeadTai", beads), Build.Text("TxtBeadXiu", beads) };

        // each key calls OnClickKeyBoard with its value; OK (999) and close (-99) end the entry
        static GameObject Keypad(string name, Transform parent, TaiXiuCtl tx, params int[] keys)
        {
            var pad = Build.Go(name, parent).transform;
            // Concat places Ok (999) and Close (-99) after the given keys, and every button's name
            // is "Btn" plus its label.
            foreach (int key in System.Linq.Enumerable.Concat(keys, new[] { 999, -99 }))
            {
                // A key without its own label shows its number, so 1000 gives Btn1000 and 0 gives
                // Btn0.
                string label = key switch { 95 => "X2", 96 => "000", 97 => "Back", 98 => "Other", 999 => "Ok", -99 => "Close", _ => key.ToString() };
                Build.Button("Btn" + label, pad, tx, nameof(TaiXiuCtl.OnClickKeyBoard), key);
            }
            return pad.gameObject;
        }

        // Builds the pop-up object, a Body inside it and a close button in that Body that hides
        // the pop-up; body is handed back through out so the caller can fill it.
        static GameObject Pop(string name, Transform parent, out Transform body, bool active = true)
        {
            var pop = Build.Go(name, parent, active);
            body = Build.Go("Body", pop.transform).transform;
            Close(body, pop);
            return pop;
        }
    }
}
