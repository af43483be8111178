/*
 * Plays the gold-rush mini-game through a Game harness, often as two accounts on one server. As
 * swaps the lobby's saved username and logs in again, so one account can hide a stake and the
 * other can dig it. Hide, Match and Dig chain clicks on the stake, hide and spot buttons, and each
 * waits for the dialog or counter that ends its step. Row reads one cell of a cloned list row.
 * Gold is checked both as the lobby's dotted text and as the server's balance; these figures give
 * stakes of 500, 5.000 and 50.000 for BtnBet0 to BtnBet2.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The gold rush: stakes, hiding, digging another player's stake, my hidden stakes, the history.</summary>
public class GoldRushTests
{
    const string G = "Lobby/GoldRush/Body/", P = G + "Pops/", Board = P + "PopGamePlay", Spots = Board + "/Spots/";
    const string Yes = "click Lobby/Canvas/Dialog/Body/BtnYes", Gold = "Lobby/Canvas/Lobby/TxtGold";

    /// <summary>Logs the lobby in as another saved account, on the same server.</summary>
    static void As(Game game, string user)
    {
        // Only the saved name is changed before Login, so the same Game and its server serve both
        // accounts.
        game.Lobby.localSavedData["username"].str = user;
        game.Lobby.Login();
        game.Until(() => game.Lobby.me.userName == user);
    }

    static void Open(Game game)
    {
        game.Until(() => game.Lobby.me != null);
        game.Do("click Lobby/Canvas/Lobby/MiniGames/BtnGoldRush");
        game.Until(() => game.Shown(P + "PopFind1"));
    }

    static void Hide(Game game, int stake, params int[] spots)
    {
        // Picks the stake first, because the hide board takes the stake that is chosen when it
        // opens.
        game.Do($"click {P}PopFind1/BtnBet{stake}", $"click {P}PopFind1/BtnHide");
        foreach (int spot in spots) game.Do($"click {Spots}Spot{spot}");
        game.Do($"click {Board}/BtnHide");
        // Closes the success dialog so that the next step's dialog check starts clean.
        game.Until(() => game.Dialog == Const.hideSuccess);
        game.Do(Yes);
    }

    /// <summary>player5678 hides at the stake, then player1234 digs it until the board opens.</summary>
    static Game Match(int stake, params int[] spots)
    {
        var game = new Game("player5678");
        Open(game);
        Hide(game, stake, spots);
        As(game, "player1234");
        // Digs at the same stake the hider used, so the two players are matched against each
        // other.
        game.Do($"click {P}PopFind1/BtnBet{stake}", $"click {P}PopFind1/BtnDig");
        game.Until(() => game.Shown(Board));
        return game;
    }

    static void Dig(Game game, int spot, string remain)
    {
        game.Do($"click {Spots}Spot{spot}");
        // Each dig waits until the remaining-digs counter reaches the given value, so the next
        // click falls on a settled board.
        game.Until(() => game.Text(Board + "/TxtRemain") == remain);
    }

    /// <summary>
    /// Row(Clone)[n] picks the n-th cloned row. In PopHis the tests expect the latest entry at row
    /// 0; in PopMyHides the older stake is at row 0.
    /// </summary>
    static string Row(Game game, string pop, string text, int row = 0) => game.Text($"{P}{pop}/Rows/Row(Clone)[{row}]/{text}");

    [Fact]
    public void OpenChangeTheStakeShowHelpAndClose()
    {
        using var game = new Game();
        Open(game);
        Assert.False(game.Shown("Lobby/Canvas/Lobby/MiniGames"));
        // BtnBet0 is the stake chosen when the game opens.
        Assert.True(game.Shown(P + "PopFind1/BtnBet0/Act"));
        game.Do($"click {P}PopFind1/BtnBet2", $"click {G}BtnHelp");
        Assert.True(game.Shown(P + "PopFind1/BtnBet2/Act"));
        Assert.False(game.Shown(P + "PopFind1/BtnBet0/Act"));
        Assert.True(game.Shown(P + "PopHelp"));

        game.Do($"click {G}BtnClose");
        Assert.True(game.Shown("Lobby/Canvas/Lobby/MiniGames/BtnGoldRush"));
        game.Until(() => !game.Shown("Lobby/GoldRush"));
    }

    [Fact]
    public void ADigWithNobodyHiddenIsCalledOffAfterASecondAndAHalf()
    {
        using var game = new Game();
        Open(game);
        game.Do($"click {P}PopFind1/BtnDig");
        game.Until(() => game.Shown(P + "PopFind2"));
        // 1.4 plus 0.2 makes 1.6, which crosses the one-and-a-half-second limit; the dialog must
        // be absent before that point and present after it.
        Harness.Run(1.4f);
        Assert.Null(game.Dialog);
        Harness.Run(0.2f);
        Assert.Equal(Const.canNotFindOtherPlayer, game.Dialog);
        Assert.True(game.Shown(P + "PopFind1"));
        Assert.Equal("93.965", game.Text(Gold));
    }

    [Fact]
    public void ADigFindsTheHiderPlaysFiveDigsAndSettlesBothPlayers()
    {
        using var game = Match(1, 0, 2, 4);
        Assert.Equal("player1234", game.Text(P + "PopFind3/Me/TxtName"));
        Assert.Equal("player5678", game.Text(P + "PopFind3/Enemy/TxtName"));
        // The 5.000 stake is taken when the dig starts: 93965 minus 5000 gives 88965.
        Assert.Equal("88.965", game.Text(Gold));
        Assert.Equal("05:00", game.Text(Board + "/TxtTime"));
        Assert.Equal("5", game.Text(Board + "/TxtRemain"));
        game.Do($"click {P}PopFind1/BtnBet2", $"click {G}BtnClose");
        // Neither changing the stake nor closing is allowed during a match, and the board stays
        // shown.
        Assert.Equal(Const.canNotDoUltilEndMatch, game.Dialog);
        Assert.True(game.Shown(Board));

        // Spots 0, 2 and 4 hold gold. The first dig checks that Found appears before Gold, and the
        // second checks that an empty spot's button stops taking clicks.
        game.Do(Yes, $"click {Spots}Spot0");
        game.Until(() => game.Shown(Spots + "Spot0/Found"));
        game.Until(() => game.Shown(Spots + "Spot0/Gold"));
        Assert.Equal("4", game.Text(Board + "/TxtRemain"));
        game.Do($"click {Spots}Spot1");
        game.Until(() => game.Shown(Spots + "Spot1/Empty"));
        game.Until(() => !Commands.Find(Spots + "Spot1").GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.False(game.Shown(Spots + "Spot1/Gold"));
        Dig(game, 2, "2");
        Dig(game, 3, "1");
        Dig(game, 4, "0");
        game.Until(() => game.Shown(Board + "/TxtResult"));
        Assert.Equal("BẠN ĐÃ ĐÀO ĐƯỢC 3/5", game.Text(Board + "/TxtResult"));
        Assert.Equal("950", game.Text(Spots + "TxtWin"));
        game.Until(() => game.Shown(P + "PopFind1"));
        // 88965 plus the 5000 stake returned and the 950 win gives 94915.
        Assert.Equal("94.915", game.Text(Gold));
        // The history rows below give −5.000 for hiding and −1.000 for being dug; the digger's 950
        // is that 1000 less 5 percent.
        Assert.Equal(49000, game.Server.FindUser("player5678").Gold);

        game.Do($"click {G}BtnHis");
        game.Until(() => game.Shown(P + "PopHis"));
        Assert.Equal(new[] { "ĐÀO", "5.000", "player5678", "950" }, new[] { "TxtType", "TxtBet", "TxtEnemy", "TxtGold" }.Select(t => Row(game, "PopHis", t)));

        As(game, "player5678");
        game.Do($"click {G}BtnHis");
        game.Until(() => Row(game, "PopHis", "TxtType") == "BỊ ĐÀO");
        Assert.Equal(new[] { "player1234", "-1.000", "GIẤU", "-5.000" }, new[] { Row(game, "PopHis", "TxtEnemy"), Row(game, "PopHis", "TxtGold"), Row(game, "PopHis", "TxtType", 1), Row(game, "PopHis", "TxtGold", 1) });
    }

    [Fact]
    public void TheCountdownsEndDigsTheRestAsMissesTheHiderWinsLessTheFeeAndCannotDeleteTheDugStake()
    {
        using var game = Match(0, 9);
        // 300 matches the 05:00 countdown, so every dig left is taken as a miss.
        Harness.Run(300);
        game.Until(() => game.Shown(Board + "/TxtResult"));
        Assert.Equal("BẠN ĐÃ ĐÀO ĐƯỢC 0/5", game.Text(Board + "/TxtResult"));
        Assert.Equal("-500", game.Text(Board + "/TxtLoss"));
        // The digger loses the 500 stake: 93965 minus 500 gives 93465.
        game.Until(() => game.Text(Gold) == "93.465");
        // The hider's 500 win is paid as 475, which is 500 less 5 percent, the same cut as 950 out
        // of 1000.
        Assert.Equal(50475, game.Server.FindUser("player5678").Gold);

        As(game, "player5678");
        game.Do($"click {G}BtnMyHides");
        game.Until(() => game.Shown(P + "PopMyHides"));
        Assert.Equal("Bị đào 0/5", Row(game, "PopMyHides", "TxtResult"));
        game.Do($"click {P}PopMyHides/Rows/Row(Clone)/BtnDelete");
        // Deleting a stake that has already been dug must fail and leave the balance unchanged.
        game.Until(() => game.Dialog != null);
        Assert.Equal(Const.errorHappenTryAgain, game.Dialog);
        Assert.Equal(50475, game.Server.FindUser("player5678").Gold);
    }

    [Fact]
    public void AMatchAfterALostOneRunsOnItsOwnCountdownAndShowsOnlyItsWin()
    {
        using var game = new Game("player5678");
        Open(game);
        Hide(game, 0, 9);
        // Two stakes are hidden at stake 0: spot 9 only, which yields 0 of 5, and spots 0 to 4,
        // which yields 5 of 5. The tests expect the older one to be dug first.
        Hide(game, 0, 0, 1, 2, 3, 4);
        As(game, "player1234");
        for (int match = 0; match < 2; match++)
        {
            // the lost match's countdown would run out in the next match's intro
            if (match == 1) Harness.Run(297);
            game.Do($"click {P}PopFind1/BtnDig");
            game.Until(() => game.Shown(Board));
            // After dig n the counter must show 4 − n, for example 2 after the third dig.
            for (int spot = 0; spot < 5; spot++) Dig(game, spot, (4 - spot).ToString());
            game.Until(() => game.Shown(Board + "/TxtResult"));
            Assert.Equal($"BẠN ĐÃ ĐÀO ĐƯỢC {5 * match}/5", game.Text(Board + "/TxtResult"));
            // TxtLoss is shown only in the lost first match.
            Assert.Equal(match == 0, game.Shown(Board + "/TxtLoss"));
            game.Until(() => game.Shown(P + "PopFind1"));
        }
        // One lost 500 stake and one 475 win, applied to the starting 93965.
        Assert.Equal(93965 - 500 + 475, game.Server.FindUser("player1234").Gold);
    }

    [Fact]
    public void HidingPicksUpToFiveSpotsAndGoldShortRefusals()
    {
        using var game = new Game();
        Open(game);
        game.Do($"click {P}PopFind1/BtnBet2", $"click {P}PopFind1/BtnHide");
        // Six spots are clicked but only five are taken; the sixth keeps the unpicked "spot"
        // sprite.
        for (int i = 0; i < 6; i++) game.Do($"click {Spots}Spot{i}");
        Assert.Equal("5", game.Text(Board + "/TxtRemain"));
        Assert.Equal("spot", Commands.Find(Spots + "Spot5").GetComponent<UnityEngine.UI.Image>().sprite.name);
        // Clicking a picked spot again drops it, which brings the counter back to 4 and restores
        // the "spot" sprite.
        game.Do($"click {Spots}Spot0");
        Assert.Equal("4", game.Text(Board + "/TxtRemain"));
        Assert.Equal("spot", Commands.Find(Spots + "Spot0").GetComponent<UnityEngine.UI.Image>().sprite.name);
        game.Do($"click {Board}/BtnHide");
        game.Until(() => game.Dialog == Const.hideSuccess);
        // The 50.000 stake was taken: 93965 minus 50000 gives 43965.
        Assert.Equal("43.965", game.Text(Gold));
        Assert.True(game.Shown(P + "PopFind1"));

        game.Do(Yes, $"click {P}PopFind1/BtnDig");
        game.Until(() => game.Dialog == Const.notEnoughMoneyToJoin);
        // Both refusals come from a balance below the 50.000 stake. The hide refusal is checked
        // right after the click, with no wait.
        game.Do(Yes, $"click {P}PopFind1/BtnHide", $"click {Board}/BtnHide");
        Assert.Equal(Const.notEnoughMoneyToHide, game.Dialog);
        Assert.Equal(43965, game.Server.FindUser("player1234").Gold);
    }

    [Fact]
    public void MyHiddenStakesListsThemAndADeleteGivesTheStakeBack()
    {
        using var game = new Game();
        Open(game);
        Hide(game, 0, 0);
        // Stakes of 500 and 5.000 take the balance down to 88465.
        Hide(game, 1, 3);
        game.Do($"click {G}BtnMyHides");
        game.Until(() => game.Shown(P + "PopMyHides"));
        Assert.Equal("Đang giấu", Row(game, "PopMyHides", "TxtResult"));
        Assert.Equal("5.000", Row(game, "PopMyHides", "TxtBet", 1));
        Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d$", Row(game, "PopMyHides", "TxtTime", 1));

        game.Do($"click {P}PopMyHides/Rows/Row(Clone)[1]/BtnDelete");
        game.Until(() => game.Dialog == Const.delSuccess);
        // Deleting the 5.000 stake returns it: 88465 plus 5000 gives 93465, and the 500 stake
        // stays hidden.
        Assert.Equal("93.465", game.Text(Gold));
        game.Until(() => Commands.Find(P + "PopMyHides/Rows").transform.childCount == 2);
        Assert.Equal("500", Row(game, "PopMyHides", "TxtBet"));
        game.Do($"click {G}BtnHis");
        game.Until(() => game.Shown(P + "PopHis"));
        // The history lists the delete (+5.000) above the hide it undid (−5.000).
        Assert.Equal(new[] { "HỦY GIẤU", "5.000", "GIẤU", "-5.000" }, new[] { Row(game, "PopHis", "TxtType"), Row(game, "PopHis", "TxtGold"), Row(game, "PopHis", "TxtType", 1), Row(game, "PopHis", "TxtGold", 1) });
    }
}
