/*
 * Drives the Tài Xỉu mini-game through the Game harness. Each test opens the panel from the lobby,
 * clicks paths under it, and reads texts, sprites and cloned rows back while changing the test
 * server's phase lengths and the stored user's gold. Open waits past the placeholder status so the
 * room's state is loaded before any assert. Phases and Rounds shorten or stretch the betting,
 * balancing and waiting times to force a phase or a number of finished rounds. Bet1000, Clones and
 * Gold hold the bet, child-listing and balance-formatting steps that the facts repeat.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Tài Xỉu: the panel, the keypad, bets, the round's result, NAN, reports, history, chat and the lobby's countdown.</summary>
public class TaiXiuTests
{
    /// <summary>
    /// Both paths end in a slash, so callers append child names directly; TX points below Body,
    /// where most controls live.
    /// </summary>
    const string Panel = "Lobby/Canvas/TaiXiu/", TX = Panel + "Body/";

    /// <summary>
    /// Takes an existing game to reopen the panel after BtnClose, or makes a new one, and returns
    /// it so tests can hold it with using.
    /// </summary>
    static Game Open(Game game = null)
    {
        game ??= new Game();
        // lets the lobby's own subscription (sent at login) be answered first
        Harness.RunUntil(() => false, 0.2);
        game.Do("click Lobby/Canvas/Lobby/MiniGames/BtnTaiXiu");
        // OnEnable writes this (sic) until the room's reply comes
        game.Until(() => game.Text(TX + "TxtStatus") != "PHIÊN MỚI SẮP BĂT ĐẦU");
        return game;
    }

    /// <summary>Clicks the panel's buttons, paths below Body.</summary>
    static void Click(Game game, params string[] paths) => game.Do(paths.Select(p => "click " + TX + p).ToArray());

    /// <summary>Bets 1.000 on pot ("Xiu" or "Tai") with the chip keypad and waits for the pot's totals.</summary>
    static void Bet1000(Game game, string pot)
    {
        // BtnBet opens the chip keypad, Btn1000 sets the amount and BtnOk sends it.
        Click(game, pot + "/BtnBet", "KeyBoard/Btn1000", "KeyBoard/BtnOk");
        // Waiting on both the pot's total and its bettor count means the server's reply has
        // arrived, not just the local keypad state.
        game.Until(() => game.Text(TX + pot + "/TxtAll") == "1.000" && game.Text(TX + pot + "/TxtCount") == "1");
    }

    /// <summary>
    /// Sets the server's three phase lengths in seconds; the tests pass 0 to move past a phase and
    /// 60 to hold one.
    /// </summary>
    static void Phases(Game game, double bet, double balance, double wait)
    {
        game.Server.TaiXiuBetSeconds = bet;
        game.Server.TaiXiuBalanceSeconds = balance;
        game.Server.TaiXiuWaitSeconds = wait;
    }

    /// <summary>Fast rounds while the panel is open until match rounds + 1 bets, then that round's betting stays.</summary>
    static void Rounds(Game game, int rounds)
    {
        Phases(game, 0.02, 0.02, 0.02);
        // The match id reads "#n", so Substring(1) drops the hash; with rounds 18 the loop stops
        // once the id passes 18, leaving at least 18 finished rounds.
        game.Until(() => int.Parse(game.Text(TX + "TxtMatchId").Substring(1)) > rounds);
        // A 60 s betting phase freezes the next round in betting, and the half-second run lets the
        // last result and history arrive.
        game.Server.TaiXiuBetSeconds = 60;
        Harness.RunUntil(() => false, 0.5);
    }

    /// <summary>
    /// Returns only active children whose names end in (Clone), that is, instantiated rows, dots or
    /// beads, and skips inactive templates.
    /// </summary>
    static GameObject[] Clones(string path) => Enumerable.Range(0, Commands.Find(path).transform.childCount)
        .Select(Commands.Find(path).transform.GetChild).Select(t => t.gameObject).Where(g => g.name.EndsWith("(Clone)") && g.activeSelf).ToArray();

    /// <summary>
    /// Formats the server-side balance with the app's money format, so it compares directly with UI
    /// texts such as 92.965.
    /// </summary>
    static string Gold(Game game) => App.FormatMoney(game.Server.FindUser("player1234").Gold);

    [Fact]
    public void OpenShowsTheRoundAndHelpAndCloseBringsBackTheLobbyButtonsWithTheRoundsCount()
    {
        using var game = Open();
        Assert.False(game.Shown("Lobby/Canvas/Lobby/MiniGames"));
        Assert.Equal("#1", game.Text(TX + "TxtMatchId"));
        Assert.Equal("THỜI GIAN ĐẶT CỬA", game.Text(TX + "TxtStatus"));
        // The countdown text is parsed, so any value from 15 to 20 seconds passes.
        Assert.InRange(int.Parse(game.Text(TX + "CountDown")), 15, 20);
        Click(game, "BtnHelp");
        Assert.True(game.Shown(Panel + "Help/Body/TxtRules"));
        // balancing (4 s) starts while the panel is open
        Phases(game, 0, 4, 60);
        game.Until(() => game.Lobby.taiXiuOnMiniGameGroup.countDownText.color == Color.yellow);
        // After 2.1 s of the 4 s balancing, about 2 s remain, so the lobby badge reads 02 once the
        // panel closes.
        Harness.Run(2.1f);
        Click(game, "BtnClose");
        Assert.False(game.Shown("Lobby/Canvas/TaiXiu"));
        Assert.True(game.Shown("Lobby/Canvas/Lobby/MiniGames"));
        Assert.True(game.Shown("Lobby/Canvas/Lobby/MiniGames/BtnTaiXiu/CountDown"));
        Assert.Equal("02", game.Text("Lobby/Canvas/Lobby/MiniGames/BtnTaiXiu/CountDown"));
    }

    [Fact]
    public void TheHistoryStripShowsTheLast16NewestFirstAlsoAfterReopening()
    {
        using var game = Open();
        Rounds(game, 18);
        // Each history clone's sprite name is its side, with tai marking TÀI.
        string[] Strip() => Clones(TX + "History").Select(g => g.GetComponent<Image>().sprite.name).ToArray();
        var live = Strip();
        Assert.Equal(16, live.Length);
        // The first, newest entry is drawn enlarged to 1.3 in x.
        Assert.Equal(1.3f, Clones(TX + "History")[0].transform.localScale.x);
        Click(game, "BtnReport");
        // Splitting the title on '#' and '<' leaves the newest round's id at index 2.
        int newest = int.Parse(game.Text(Panel + "Report/Body/Paths/TxtTitle").Split('#', '<')[2]);
        // The newest result is the round just before the one now betting.
        Assert.Equal(int.Parse(game.Text(TX + "TxtMatchId").Substring(1)) - 1, newest);
        // The text after the closing colour tag starts with the side name, which must match the
        // strip's first sprite.
        Assert.StartsWith(live[0] == "tai" ? "TÀI" : "XỈU", game.Text(Panel + "Report/Body/Paths/TxtTitle").Split("</color> ")[1]);

        Click(game, "BtnClose");
        Open(game);
        // After reopening, the strip is rebuilt from the room's reply, so the test waits for 16
        // entries before comparing their order.
        game.Until(() => Strip().Length == 16);
        Assert.Equal(live, Strip());
    }

    [Fact]
    public void TheKeypadBuildsTheAmountAndChecksItBeforeBetting()
    {
        using var game = Open();
        // Chips add up and X2 doubles: 1.000 + 10.000 = 11.000, then 22.000.
        Click(game, "Tai/BtnBet", "KeyBoard/Btn1000", "KeyBoard/Btn10000", "KeyBoard/BtnX2");
        Assert.Equal("22.000", game.Text(TX + "Tai/BtnBet/TxtMyBet"));
        // BtnOther swaps the chip keypad for the digit keypad, whose keys append digits: 22.000
        // then 5 gives 220.005.
        Click(game, "KeyBoard/BtnOther", "KeyBoard2/Btn5");
        Assert.False(game.Shown(TX + "KeyBoard"));
        Assert.Equal("220.005", game.Text(TX + "Tai/BtnBet/TxtMyBet"));
        // Back removes the 5, and two 000 keys give 22.000.000, above the 93.965 balance.
        Click(game, "KeyBoard2/BtnBack", "KeyBoard2/Btn000", "KeyBoard2/Btn000");
        Assert.Equal("22.000.000", game.Text(TX + "Tai/BtnBet/TxtMyBet"));
        Click(game, "KeyBoard2/BtnOk");
        Assert.Equal("Không thể đặt lớn hơn số dư tài khoản.", game.Dialog);
        // A refused amount resets the button label and closes the keypad.
        Assert.Equal("ĐẶT CỬA", game.Text(TX + "Tai/BtnBet/TxtMyBet"));
        Assert.False(game.Shown(TX + "KeyBoard2"));

        // Digits 0, 1, 9, 9 give 199, one below the 200 minimum, so nothing is staked and the
        // balance stays 93.965.
        Click(game, "Xiu/BtnBet", "KeyBoard/BtnOther", "KeyBoard2/Btn0", "KeyBoard2/Btn1", "KeyBoard2/Btn9", "KeyBoard2/Btn9", "KeyBoard2/BtnOk");
        Assert.Equal("Số tiền đặt tối thiểu là 200 GOLD.", game.Dialog);
        Assert.Equal("0", game.Text(TX + "Xiu/TxtMyTotal"));
        Assert.Equal(93965, game.Server.FindUser("player1234").Gold);

        // a stake past the int range reaches the server whole
        game.Server.AddGold(game.Server.FindUser("player1234"), 3000000000);
        game.Until(() => game.Lobby.me.gold == 3000093965);
        Click(game, "Tai/BtnBet", "KeyBoard/BtnOther", "KeyBoard2/Btn3", "KeyBoard2/Btn000", "KeyBoard2/Btn000", "KeyBoard2/Btn000", "KeyBoard2/BtnOk");
        game.Until(() => game.Text(TX + "Tai/TxtMyTotal") == "3.000.000.000");
        Assert.Equal(93965, game.Server.FindUser("player1234").Gold);
    }

    [Fact]
    public void ABetMovesTheGoldAndTheTotalsOnlyOnePotAndCancelRefundsIt()
    {
        using var game = Open();
        Bet1000(game, "Xiu");
        Assert.Equal("1.000", game.Text(TX + "Xiu/TxtMyTotal"));
        // 93.965 minus the 1.000 stake, shown the same in the lobby header and on the server.
        Assert.Equal("92.965", game.Text("Lobby/Canvas/Lobby/TxtGold"));
        Assert.Equal("92.965", Gold(game));
        // Only one pot per round: the other pot answers with a dialog instead of the keypad.
        Click(game, "Tai/BtnBet");
        Assert.Equal("Bạn vừa đặt XỈU. Không thể đặt 2 cửa cùng 1 phiên", game.Dialog);
        Assert.False(game.Shown(TX + "KeyBoard"));

        // reopened, the room's totals come back on their pots: index 0 is XỈU
        Click(game, "BtnClose");
        Open(game);
        Assert.Equal(new[] { "1.000", "1.000", "1", "0", "0" }, new[] { "Xiu/TxtMyTotal", "Xiu/TxtAll", "Xiu/TxtCount", "Tai/TxtAll", "Tai/TxtCount" }.Select(p => game.Text(TX + p)));

        // CancelBet is called directly on the controller, and the lobby gold returning to 93.965
        // marks the refund.
        game.Do("call Lobby/Canvas/TaiXiu TaiXiuCtl.CancelBet");
        game.Until(() => game.Text("Lobby/Canvas/Lobby/TxtGold") == "93.965");
        Assert.Equal(new[] { "0", "0", "93.965" }, new[] { game.Text(TX + "Xiu/TxtMyTotal"), game.Text(TX + "Tai/TxtMyTotal"), Gold(game) });
    }

    [Fact]
    public void TheResultShowsTheDiceTheSideAndTheWinUnderTheNanBowl()
    {
        using var game = Open();
        // NAN is switched on before the bet; its sprite then reads nan_on.
        Click(game, "BtnNan");
        Bet1000(game, "Tai");
        Assert.Equal("nan_on", Commands.Find(TX + "BtnNan").GetComponent<Image>().sprite.name);
        // Ends betting and gives 0.5 s of balancing before the result.
        Phases(game, 0, 0.5, 60);
        game.Until(() => game.Text(TX + "TxtStatus") == "THỜI GIAN CÂN CỬA");
        // During balancing BtnBet opens no keypad and BtnNan no longer toggles, since the sprite
        // stays nan_on.
        Click(game, "Tai/BtnBet", "BtnNan");
        Assert.False(game.Shown(TX + "KeyBoard"));
        Assert.Equal("nan_on", Commands.Find(TX + "BtnNan").GetComponent<Image>().sprite.name);

        var bowl = Commands.Find(TX + "Plate/BowlStart/Bowl");
        // With NAN on, the bowl covers the dice at BowlTarget and becomes draggable; the drag then
        // moves it by exactly the given offset.
        game.Until(() => bowl.GetComponent<DragController>().dragAllow);
        Assert.True(bowl.activeInHierarchy);
        Assert.Equal(Commands.Find(TX + "Plate/BowlTarget").transform.position, bowl.transform.position);
        game.Do($"drag {TX}Plate/BowlStart/Bowl 30 -20");
        Assert.Equal(new Vector3(30, -20), bowl.transform.position - Commands.Find(TX + "Plate/BowlTarget").transform.position);

        // Allows up to 10 s for the result, after which the bowl is hidden.
        game.Until(() => game.Text(TX + "TxtStatus").StartsWith("KẾT QUẢ"), 10);
        Assert.False(bowl.activeSelf);
        // Each die sprite name holds its face as the fifth character; faces 4, 5 and 3 sum to 12,
        // above 10, so the result is TÀI.
        int sum = Enumerable.Range(0, 3).Sum(i => Commands.Find(TX + $"Plate/Dice[{i}]").GetComponent<Image>().sprite.name[4] - '0');
        Assert.Equal("KẾT QUẢ: " + (sum > 10 ? "TÀI " : "XỈU ") + sum, game.Text(TX + "TxtStatus"));
        game.Until(() => sum > 10 ? game.Text(TX + "TxtWin") == "1.000" : game.Shown(TX + "TxtLose"));
        Assert.Equal(sum > 10 ? "THẮNG" : "THUA, -1.000", game.Text(TX + (sum > 10 ? "TxtWinTitle" : "TxtLose")));
        // A win returns the stake plus 1.000: 93.965 − 1.000 + 2.000 = 94.965; a loss leaves
        // 92.965.
        Assert.Equal(sum > 10 ? "94.965" : "92.965", Gold(game));
        Assert.Equal(Gold(game), game.Text("Lobby/Canvas/Lobby/TxtGold"));

        // the player's history pop-up lists the round
        Click(game, "BtnHis");
        game.Until(() => game.Shown(Panel + "UserHistory"));
        var row = Commands.Find(Panel + "UserHistory/Body/Row(Clone)").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).ToArray();
        // Columns 0, 2, 3 and 5 hold the round id, the chosen side, the stake and the net result,
        // while column 4 begins with the dice's side.
        Assert.Equal(new[] { "#1", "TÀI", "1.000", sum > 10 ? "1.000" : "-1.000" }, new[] { row[0], row[2], row[3], row[5] });
        Assert.StartsWith(sum > 10 ? "TÀI " : "XỈU ", row[4]);
    }

    [Fact]
    public void ThePotsExcessPastTheHouseCoverIsRefunded()
    {
        using var game = Open();
        // The house covers only 400 of the TÀI pot's 1.000, so balancing refunds the rest.
        game.Server.TaiXiuHouseCover = 400;
        Bet1000(game, "Tai");
        Phases(game, 0, 60, 60);
        // 1.000 − 400 = 600 comes back and 400 stays staked, so the gold is 92.965 + 600 = 93.565.
        game.Until(() => game.Text(TX + "TxtWin") == "600" && game.Text(TX + "Tai/TxtAll") == "400");
        Assert.Equal("Trả tiền cân cửa", game.Text(TX + "TxtWinTitle"));
        Assert.Equal("400", game.Text(TX + "Tai/TxtMyTotal"));
        Assert.Equal("93.565", Gold(game));
    }

    [Fact]
    public void ReportsDrawNothingWithoutHistoryThenThePathsAndTheBeads()
    {
        using var game = Open();
        // With no finished round, neither report button opens the report.
        Click(game, "BtnReport", "BtnReport2");
        Assert.False(game.Shown(Panel + "Report"));

        Rounds(game, 3);
        // Finished rounds are one fewer than the current id.
        int results = int.Parse(game.Text(TX + "TxtMatchId").Substring(1)) - 1;
        const string Paths = Panel + "Report/Body/Paths", Beads = Panel + "Report/Body/Beads";
        Click(game, "BtnReport");
        Assert.True(game.Shown(Paths));
        // The path chart has one dot per result, one line between each pair of neighbours, and one
        // side dot per result.
        Assert.Equal(results, Clones(Paths).Count(g => g.name == "Dot1(Clone)"));
        Assert.Equal(results - 1, Clones(Paths).Count(g => g.name == "Line1(Clone)"));
        Assert.Equal(results, Clones(Paths).Count(g => g.name == "DotTai(Clone)" || g.name == "DotXiu(Clone)"));
        // BtnSeries1 hides the first series' dots, lines and its Mark.
        game.Do($"click {Paths}/BtnSeries1");
        Assert.Equal(0, Clones(Paths).Count(g => g.name == "Dot1(Clone)" || g.name == "Line1(Clone)"));
        Assert.False(game.Shown(Paths + "/BtnSeries1/Mark"));

        game.Do($"click {Panel}Report/Body/BtnBeads");
        Assert.False(game.Shown(Paths));
        // The TÀI count is taken from the history strip's tai sprites, and XỈU is the rest of the
        // results.
        int tai = Clones(TX + "History").Count(g => g.GetComponent<Image>().sprite.name == "tai");
        Assert.Equal("TÀI: " + tai, game.Text(Beads + "/TxtBeadTai"));
        Assert.Equal("XỈU: " + (results - tai), game.Text(Beads + "/TxtBeadXiu"));
        Assert.Equal(results, Clones(Beads).Count(g => g.name == "Bead(Clone)"));
        Assert.Equal(tai, Clones(Beads).Count(g => g.name == "SumTai(Clone)"));
    }

    [Fact]
    public void ChatShowsMyLineAndOthersAndSendsNothingEmpty()
    {
        using var game = Open();
        const string Chat = Panel + "Chat/";
        Click(game, "BtnChat");
        // Sending an empty input adds no line.
        game.Do($"click {Chat}BtnSend");
        Assert.Empty(Clones(Chat + "Scroll"));
        game.Do($"type {Chat}IpfChat xin chào", $"click {Chat}BtnSend");
        // The player's own line gets a yellow name prefix, and sending clears the input.
        Assert.Equal("<color=yellow>player1234: </color>xin chào", game.Text(Chat + "Scroll/Line(Clone)"));
        Assert.Equal("", Commands.Find(Chat + "IpfChat").GetComponent<TMP_InputField>().text);

        game.Server.NotifyAll(53, new() { ["user"] = new System.Collections.Generic.Dictionary<string, object> { ["displayName"] = "An" }, ["message"] = "hi" }); // WORLD_CHAT_NOTIFICATION
        // Other players' lines arrive from the server, named by user.displayName.
        game.Until(() => Clones(Chat + "Scroll").Length == 2);
        // Others' names carry a leading space inside the colour tag, unlike the player's own line.
        Assert.Equal("<color=yellow> An: </color>hi", game.Text(Chat + "Scroll/Line(Clone)[1]"));
    }

    [Fact]
    public void TheLobbyButtonCountsTheRoundInTheStatesColours()
    {
        // Without opening the panel, the lobby button follows the room by itself.
        using var game = new Game();
        var text = game.Lobby.taiXiuOnMiniGameGroup.countDownText;
        Phases(game, 0, 4, 60);
        // Yellow marks balancing; after balancing is set to 0, red shows while the 60 s wait runs,
        // and white marks betting.
        game.Until(() => text.gameObject.activeSelf && text.color == Color.yellow);
        Assert.Equal("04", text.text);
        game.Server.TaiXiuBalanceSeconds = 0;
        game.Until(() => text.color == Color.red);
        Phases(game, 12, 0, 0);
        game.Until(() => text.color == Color.white);
        Assert.Equal("12", text.text);
        // After 3.1 s the count falls from 12 to 09, and the text is scaled above 1.
        Harness.Run(3.1f);
        Assert.Equal("09", text.text);
        Assert.True(text.transform.localScale.x > 1);
        // Nine more seconds pass the 12 s of betting, and both countdown texts end up hidden.
        Harness.Run(9);
        Assert.False(text.gameObject.activeSelf);
        Assert.False(game.Lobby.taiXiuOnMiniGameGroup.countDownText2.gameObject.activeSelf);
    }
}
