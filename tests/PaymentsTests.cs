/*
 * End-to-end tests of the lobby's gift code, card top-up, gold-for-card exchange and egg break
 * screens, driven through a running Game and its test server by UI path commands. Each test logs
 * in through Open, and OpenCard also waits for the card tab's server data. The tests then click
 * and type, and check dialogs, texts and gold. The account starts at 93.965 gold, and each
 * expected balance is that figure plus or minus the amounts involved. CutHttp points later HTTP
 * calls at a port nothing answers, to test the error paths.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Payments: gift code, card top-up, gold for a card, the egg break.</summary>
public class PaymentsTests
{
    /// <summary>
    /// Path prefixes for the screens under test. Yes is a whole command that dismisses the lobby
    /// dialog, and it comes before any action that should raise a fresh dialog.
    /// </summary>
    const string R = "Lobby/Canvas/Recharge/Body/", Card = R + "CARD/", Ex = "Lobby/Canvas/Exchange/Body/", Egg = "Lobby/Canvas/EggBreak/", Yes = "click Lobby/Canvas/Dialog/Body/BtnYes";

    /// <summary>The shown clones under path (rows, tiles, rates).</summary>
    static int Clones(string path)
    {
        // Counts only active children whose names end in "(Clone)", the suffix Unity gives
        // instantiated copies, so the inactive template and fixed children are left out.
        var t = Commands.Find(path).transform;
        return Enumerable.Range(0, t.childCount).Count(i => t.GetChild(i).gameObject.activeSelf && t.GetChild(i).name.EndsWith("(Clone)"));
    }

    /// <summary>The HTTP API can't be reached from now on.</summary>
    static void CutHttp() => WebSocketClient.outSideHttpRequest = "http://" + Settings.Host + ":1/";

    /// <summary>
    /// The text of the egg's Animator; the tests only look for substrings such as "EggBreak" or
    /// "state: Nor" in it.
    /// </summary>
    static string State(string egg) => Commands.Find(Egg + egg).GetComponent<Animator>().ToString();

    /// <summary>
    /// Starts a game, waits for the login to fill Lobby.me, then clicks the given lobby button;
    /// null skips the click so a test can change config first.
    /// </summary>
    static Game Open(string button)
    {
        var game = new Game();
        game.Until(() => game.Lobby.me != null);
        if (button != null) game.Do("click Lobby/Canvas/Lobby/" + button);
        return game;
    }

    /// <summary>
    /// Starting from 93.965, the first redemption adds 10.000 for 103.965. Reusing the code, or
    /// sending an unknown one, returns the server's text as the dialog.
    /// </summary>
    [Fact]
    public void AGiftCodeGivesItsGoldOnceAndAnUnknownCodeShowsTheServersText()
    {
        using var game = Open("BtnRecharge");
        Assert.True(game.Shown(R + "GIFTCODE"));
        Assert.False(game.Shown(R + "CARD"));
        game.Do($"click {R}GIFTCODE/BtnSend");
        // RunUntil returns false when no dialog appears within half a second, so an empty code
        // sends nothing.
        Assert.False(Harness.RunUntil(() => game.Dialog != null, 0.5));
        game.Do($"type {R}GIFTCODE/IpfCode TANTHU", $"click {R}GIFTCODE/BtnSend");
        game.Until(() => game.Dialog == "Nhập giftcode thành công. Tài khoản được cộng 10.000 GOLD.");
        game.Until(() => game.Text("Lobby/Canvas/Lobby/TxtGold") == "103.965");
        // Sending the same code again gives the server's "already used by" text, which ends with a
        // time, hence StartsWith.
        game.Do(Yes, $"click {R}GIFTCODE/BtnSend");
        game.Until(() => game.Dialog != null);
        Assert.StartsWith("Giftcode đã được sử dụng bởi <b>player1234</b> lúc ", game.Dialog);
        game.Do(Yes, $"type {R}GIFTCODE/IpfCode NOPE", $"click {R}GIFTCODE/BtnSend");
        game.Until(() => game.Dialog == "Giftcode không tồn tại.");
    }

    /// <summary>
    /// The tabs follow custom_recharge.list_to_show in order, and the panel of the first listed tab
    /// is the one opened.
    /// </summary>
    [Fact]
    public void RechargeShowsOnlyTheConfiguredTabsInTheirOrderTheFirstOpen()
    {
        using var game = Open(null);
        // The config is set before the first click, which is why Open is given null.
        game.Lobby.GameConfig = new JSONObject("{\"custom_recharge\":{\"list_to_show\":[\"CARD\",\"GIFTCODE\"]}}");
        game.Do("click Lobby/Canvas/Lobby/BtnRecharge");
        Assert.Equal("CARD", Commands.Find(R + "Tabs").transform.GetChild(0).name);
        Assert.True(game.Shown(R + "CARD") && game.Shown(R + "Tabs/GIFTCODE"));
        Assert.False(game.Shown(R + "GIFTCODE"));
        game.Until(() => game.Shown(Card + "Tabs/VINAPHONE/On"));
        // After closing, the config is reduced to GIFTCODE and the panel is reopened; the CARD tab
        // then disappears and GIFTCODE becomes the opened panel.
        game.Lobby.GameConfig = new JSONObject("{\"custom_recharge\":{\"list_to_show\":[\"GIFTCODE\"]}}");
        game.Do($"click {R}BtnClose", "click Lobby/Canvas/Lobby/BtnRecharge");
        Assert.False(game.Shown(R + "Tabs/CARD"));
        Assert.True(game.Shown(R + "GIFTCODE"));
    }

    /// <summary>
    /// Opens the card tab and waits until the server's four rates are built and VINAPHONE is
    /// selected, shown by its On child.
    /// </summary>
    static Game OpenCard()
    {
        var game = Open("BtnRecharge");
        game.Do($"click {R}Tabs/CARD");
        // Both conditions are needed because the rates and the default tab selection arrive
        // separately.
        game.Until(() => Clones(Card + "Rates") == 4 && game.Shown(Card + "Tabs/VINAPHONE/On"));
        return game;
    }

    [Fact]
    public void CardTopUpTakesTheServersCardTypesAndRatesAndShowsTheChargeAndItsHistory()
    {
        using var game = OpenCard();
        var tabs = Commands.Find(Card + "Tabs").transform;
        // The card types and their order come from the server; VIETNAMOBILE exists as a tab but
        // stays hidden.
        Assert.Equal("VINAPHONE VIETTEL MOBIFONE", string.Join(" ", Enumerable.Range(0, 3).Select(i => tabs.GetChild(i).name)));
        Assert.False(game.Shown(Card + "Tabs/VIETNAMOBILE"));
        Assert.Equal("20.000VNĐ = 20.000 GOLD", game.Text(Card + "Rates/Rate(Clone)[1]"));
        Assert.Equal(4, Clones(Card + "DropDown/List"));

        // An 11-digit serial and a 13-digit pin pass Viettel's format, and dropdown item [1] is
        // the 20.000 amount. The server refuses cards until AcceptCards is set.
        game.Do($"click {Card}Tabs/VIETTEL", $"type {Card}IpfSerial 12345678901", $"type {Card}IpfPin 1234567890123",
            $"click {Card}DropDown/BtnOpen", $"click {Card}DropDown/List/Item(Clone)[1]", $"click {Card}BtnTopUp");
        game.Until(() => game.Dialog == "Thẻ không được chấp nhận.");
        // A refused charge leaves the chosen amount selected, so the later retry needs no new
        // choice.
        Assert.Equal("20.000", game.Text(Card + "DropDown/TxtValue"));
        // the history is asked once until it comes back
        Commands.Run($"click {Card}BtnHis");
        Commands.Run($"click {Card}BtnHis");
        game.Until(() => Clones(Card + "His") == 1);
        // One second with no second row shows that the double click did not add a duplicate
        // request.
        Assert.False(Harness.RunUntil(() => Clones(Card + "His") > 1, 1));
        Assert.Equal("VIETTEL", game.Text(Card + "His/Row(Clone)/Txt[1]"));

        // Once the server accepts cards the same fields succeed: 93.965 + 20.000 = 113.965.
        game.Server.AcceptCards = true;
        game.Do(Yes, $"click {Card}His/BtnClose", $"click {Card}BtnTopUp");
        game.Until(() => game.Dialog == "Nạp thẻ thành công. Tài khoản được cộng 20.000 GOLD.");
        game.Until(() => game.Text("Lobby/Canvas/Lobby/TxtGold") == "113.965");
        game.Do($"click {Card}BtnHis");
        game.Until(() => Clones(Card + "His") == 2);
        // The newest charge is row [0], and its Txt[5] holds the server's result message.
        Assert.Equal("Nạp thẻ thành công. Tài khoản được cộng 20.000 GOLD.", game.Text(Card + "His/Row(Clone)[0]/Txt[5]"));

        // With HTTP unreachable, the top-up shows the generic error, and the loading icon must not
        // be left on.
        CutHttp();
        game.Do(Yes, $"click {Card}His/BtnClose", $"click {Card}BtnTopUp");
        game.Until(() => game.Dialog == "Đã xảy ra lỗi. Vui lòng thử lại sau!");
        Assert.False(game.Lobby.loadingIcon.activeSelf);
    }

    /// <summary>
    /// When the card tab's config request fails, a different generic error text appears and the
    /// loading icon is turned off.
    /// </summary>
    [Fact]
    public void ACardConfigThatCannotBeLoadedHidesTheLoadingIconAndSaysSo()
    {
        using var game = Open("BtnRecharge");
        CutHttp();
        game.Do($"click {R}Tabs/CARD");
        game.Until(() => game.Dialog == "Đã xảy ra lỗi, vui lòng thử lại sau");
        Assert.False(game.Lobby.loadingIcon.activeSelf);
    }

    /// <summary>
    /// Checks run in order: empty fields, pin length, serial length, then amount. Each dialog
    /// appears at once, with no server round trip.
    /// </summary>
    [Fact]
    public void TopUpRefusesMissingOrMisSizedFieldsAndNoAmountAlsoAfterThePanelReopens()
    {
        using var game = OpenCard();
        game.Do($"click {Card}Tabs/VIETTEL", $"click {Card}BtnTopUp");
        Assert.Equal("Vui lòng nhập đầy đủ seri, mã thẻ.", game.Dialog);
        // VIETTEL: serial 11-14, pin 13-15
        game.Do($"type {Card}IpfSerial 12345678901", $"type {Card}IpfPin 123456789012", $"click {Card}BtnTopUp");
        // The 12-digit pin is under Viettel's 13.
        Assert.Equal("Mã thẻ sai định dạng.", game.Dialog);
        game.Do($"type {Card}IpfSerial 123456789012345", $"type {Card}IpfPin 123456789012345", $"click {Card}BtnTopUp");
        // The 15-digit pin now passes, so the 15-digit serial, over 14, is the one reported.
        Assert.Equal("Seri sai định dạng.", game.Dialog);
        game.Do($"type {Card}IpfSerial 12345678901", $"click {Card}BtnTopUp");
        Assert.Equal("Vui lòng chọn mệnh giá thẻ.", game.Dialog);
        // Switching tabs away and back still leaves no amount chosen, so the same message repeats.
        game.Do(Yes, $"click {R}Tabs/GIFTCODE", $"click {R}Tabs/CARD", $"click {Card}Tabs/VIETTEL", $"click {Card}BtnTopUp");
        Assert.Equal("Vui lòng chọn mệnh giá thẻ.", game.Dialog);
    }

    /// <summary>
    /// Twelve tiles come from the server. Tile [9] costs 24.000 for a 20.000 VNĐ card, and tile [0]
    /// is a 10.000 VNĐ Viettel card for 12.000.
    /// </summary>
    [Fact]
    public void ExchangeLoadsItsTilesOnceAndTradesGoldForACardAsTheServerAllows()
    {
        using var game = Open("BtnExchange");
        game.Until(() => Clones(Ex + "Tiles") == 12);
        Assert.Equal("VINAPHONE", Commands.Find(Ex + "Tiles/Telco(Clone)[9]/Img").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal("24.000 GOLD", game.Text(Ex + "Tiles/Telco(Clone)[9]/TxtCost"));
        Assert.Equal("20.000 VNĐ", game.Text(Ex + "Tiles/Telco(Clone)[9]/TxtValue"));
        game.Do($"click {Ex}BtnClose", "click Lobby/Canvas/Lobby/BtnExchange");
        // A reopen builds no further tiles, so the tiles load only once.
        Assert.False(Harness.RunUntil(() => Clones(Ex + "Tiles") > 12, 1));

        game.Do($"click {Ex}Tiles/Telco(Clone)[3]");
        // Tile [3] costs 120.000, more than the 93.965 held, and the dialog names that cost.
        game.Until(() => game.Dialog == "Bạn không đủ 120.000 GOLD để đổi thẻ.");
        game.Do(Yes, $"click {Ex}Tiles/Telco(Clone)[0]");
        game.Until(() => game.Dialog != null);
        Assert.StartsWith("Đổi thẻ thành công!\nThẻ Viettel 10.000 VNĐ\nSeri: ", game.Dialog);
        // 93.965 − 12.000 = 81.965.
        game.Until(() => game.Text("Lobby/Canvas/Lobby/TxtGold") == "81.965");
        // With no stock the same tile gets the server's out-of-stock text.
        game.Server.CardsInStock = 0;
        game.Do(Yes, $"click {Ex}Tiles/Telco(Clone)[0]");
        game.Until(() => game.Dialog == "Thẻ tạm hết. Vui lòng thử lại sau");

        game.Do(Yes, $"click {Ex}BtnHis");
        // Personal history lists only the successful exchange. Its Txt[2] is checked for length
        // alone, since its value varies.
        game.Until(() => Clones(Ex + "His") == 1);
        Assert.Equal("Viettel", game.Text(Ex + "His/Row(Clone)/Txt[3]"));
        Assert.Equal(13, game.Text(Ex + "His/Row(Clone)/Txt[2]").Length);
        game.Do($"click {Ex}His/BtnClose", $"click {Ex}BtnHisAll");
        game.Until(() => Clones(Ex + "HisAll") == 2);
        Assert.Equal("player1234 player5678", game.Text(Ex + "HisAll/Row(Clone)[0]/Txt[1]") + " " + game.Text(Ex + "HisAll/Row(Clone)[1]/Txt[1]"));
        CutHttp();
        game.Do($"click {Ex}HisAll/BtnClose", $"click {Ex}BtnHis");
        game.Until(() => game.Dialog == "Đã xảy ra lỗi. Vui lòng thử lại sau");
        Assert.False(game.Lobby.loadingIcon.activeSelf);
    }

    /// <summary>
    /// A pick over the gold held is refused at once. A valid pick breaks the egg, charges 12.000
    /// (93.965 → 81.965) and shows the card after the animation. Another egg clicked meanwhile gets
    /// a wait message, and the first egg resets after ten seconds.
    /// </summary>
    [Fact]
    public void EggBreakChecksTheGoldAndTheWaitThenBreaksForACardAndResets()
    {
        using var game = Open("BtnEggBreak");
        game.Until(() => Clones(Egg + "Values") == 4);
        Assert.True(game.Shown(Egg + "Telcos/Telco(Clone)[0]/Img") && game.Shown(Egg + "Values/Value(Clone)[0]/Img"));
        // Only the first telco's Img is shown before any choice.
        Assert.False(game.Shown(Egg + "Telcos/Telco(Clone)[1]/Img"));
        game.Do($"click {Egg}Values/Value(Clone)[3]", $"click {Egg}Egg[1]");
        // Value [3] costs 120.000; the dialog is checked without waiting, so this check is made in
        // the client.
        Assert.Equal("Bạn không đủ 120.000 GOLD để mở.", game.Dialog);
        game.Do(Yes, $"click {Egg}Telcos/Telco(Clone)[2]", $"click {Egg}Values/Value(Clone)[0]", $"click {Egg}Egg[1]");
        game.Until(() => State("Egg[1]").Contains("EggBreak"));
        game.Until(() => game.Text("Lobby/Canvas/Lobby/TxtGold") == "81.965");
        // 2.6 s lets the break animation finish before the card and the dialog are checked.
        Harness.Run(2.6f);
        Assert.True(game.Shown(Egg + "Egg[1]/Card"));
        Assert.StartsWith("Đổi thẻ thành công!\nThẻ Vinaphone 10.000 VNĐ", game.Dialog);
        game.Do(Yes, $"click {Egg}Egg[2]");
        Assert.StartsWith("Vui lòng chờ ", game.Dialog);
        Harness.Run(10);
        Assert.Contains("state: Nor", State("Egg[1]"));
        Assert.False(game.Shown(Egg + "Egg[1]/Card"));
    }

    /// <summary>
    /// Out of stock, the egg still breaks and shows 12.000 as money with no dialog. In the second
    /// game the server's gold is set to 0 while the client still shows 93.965, so only the server
    /// refuses, and the egg stays in its normal state.
    /// </summary>
    [Fact]
    public void EggBreakShowsTheChangeWhenOutOfCardsAndTheServersRefusal()
    {
        using (var game = Open("BtnEggBreak"))
        {
            game.Server.CardsInStock = 0;
            game.Until(() => Clones(Egg + "Values") == 4);
            game.Do($"click {Egg}Egg[0]");
            game.Until(() => State("Egg[0]").Contains("EggBreak"));
            Harness.Run(2.6f);
            Assert.Equal("12.000", game.Text(Egg + "Egg[0]/TxtMoney"));
            Assert.True(game.Shown(Egg + "Egg[0]/TxtMoney"));
            Assert.Null(game.Dialog);
        }
        using (var game = Open("BtnEggBreak"))
        {
            game.Server.FindUser("player1234").Gold = 0;
            game.Until(() => Clones(Egg + "Values") == 4);
            game.Do($"click {Egg}Egg[0]");
            game.Until(() => game.Dialog == "Bạn không đủ 12.000 GOLD để đổi thẻ.");
            Assert.Contains("state: Nor", State("Egg[0]"));
        }
    }
}
