/*
 * Drives the lobby's free-gold pop-up through a Game harness: each test opens it with Open, acts
 * by clicks and typed text, waits for a text or dialog, and checks the lobby's gold text against
 * the server's stored balance. The referral tests send an ID and a code through Refer. The ad
 * tests set the saved ad counters and the server's StorePays flag, then watch the result passed to
 * WebSocketClient.Ws.OnIAPTopupDone.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

/// <summary>Free gold: my referral code, a referrer's code, and the ad rewards.</summary>
public class FreeGoldTests
{
    const string Body = "Lobby/Canvas/FreeGold/Body/";
    const string Gold = "Lobby/Canvas/Lobby/TxtGold";

    /// <summary>The pop-up opened from the lobby bar, once my code has come.</summary>
    static Game Open()
    {
        var game = new Game();
        // The pop-up is opened only after the user has arrived, and the method then waits again
        // because the referral code text is filled in later than the pop-up appears.
        game.Until(() => game.Lobby.me != null);
        game.Do("click Lobby/Canvas/Lobby/BtnFreeGold");
        game.Until(() => game.Text(Body + "TxtMyRefCode") != "");
        return game;
    }

    /// <summary>
    /// Fills both referrer fields before the send click, because the click uses whatever the fields
    /// hold at that moment.
    /// </summary>
    static void Refer(Game game, int id, string code) => game.Do($"type {Body}IpfId {id}", $"type {Body}IpfCode {code}", $"click {Body}BtnSendRefCode");

    /// <summary>
    /// Expected codes come from the server's own record, so the tests never hard-code a code.
    /// </summary>
    static string CodeOf(Game game, string name) => game.Server.RefCodeOf(game.Server.FindUser(name));

    [Fact]
    public void MyCodeShowsAndAReferrersCodeIsRewardedOnce()
    {
        using var game = Open();
        // player1234 is ID 1 here, and player5678 (referred at ID 2 below) is the referrer.
        Assert.Equal("ID: 1\nCODE: " + CodeOf(game, "player1234"), game.Text(Body + "TxtMyRefCode"));
        Assert.Equal("Vui lòng nhập ID và mã chia sẻ của người giới thiệu để nhận ngay 10.000 GOLD", game.Text(Body + "TxtRefCodeDes"));
        Refer(game, 2, CodeOf(game, "player5678"));
        // 93.965 plus the 10.000 reward gives 103.965, shown with a dot as the thousands
        // separator.
        game.Until(() => game.Text(Gold) == "103.965");
        // Sends again with the same fields still filled in; the second send must be refused.
        game.Do($"click {Body}BtnSendRefCode");
        game.Until(() => game.Dialog == "Bạn đã nhận thưởng giới thiệu rồi.");
        // The balance is still 103965, so the refused second send paid nothing.
        Assert.Equal(103965, game.Server.FindUser("player1234").Gold);
    }

    [Fact]
    public void AWrongOrOwnCodeShowsTheServersReason()
    {
        using var game = Open();
        Refer(game, 2, "XXXXXX");
        game.Until(() => game.Dialog == "ID hoặc mã giới thiệu không đúng.");
        // Closes the first refusal so that the second attempt's dialog can be told apart from it.
        game.Do("click Lobby/Canvas/Dialog/Body/BtnYes");
        Refer(game, 1, CodeOf(game, "player1234"));
        game.Until(() => game.Dialog == "Không thể nhập mã của chính mình.");
        // The balance is still the starting 93965, so neither refused code paid anything.
        Assert.Equal(93965, game.Server.FindUser("player1234").Gold);
    }

    [Fact]
    public void AWatchedAdSendsItsClaimTheButtonsRestAWhileAndANewDayStartsTheCountsAgain()
    {
        using var game = Open();
        WarpResponseResultCode? claim = null;
        WebSocketClient.Ws.OnIAPTopupDone += status => claim = status;
        var video = Commands.Find(Body + "BtnVideo").GetComponent<UnityEngine.UI.Button>();
        Harness.Run(3);
        Assert.True(video.interactable);
        Assert.Equal("(10)", game.Text(Body + "BtnBannerFull/TxtCount"));

        // the video's limit was reached on an earlier day
        game.Lobby.localSavedData["ads"]["video_count"].i = 5;
        game.Server.StorePays = true;
        game.Do($"click {Body}BtnBannerFull");
        // The video button stops taking clicks right after the banner is clicked.
        Assert.False(video.interactable);
        game.Until(() => claim == WarpResponseResultCode.SUCCESS);
        // The banner's claim raised 93.965 to 93.975.
        Assert.Equal("93.975", game.Text(Gold));

        // a store that doesn't pay: the video's claim gets no gold
        game.Server.StorePays = false;
        claim = null;
        // Lets time pass before the video click, so that the rest begun by the banner click has
        // ended.
        Harness.Run(2);
        game.Do($"click {Body}BtnVideo");
        game.Until(() => claim != null);
        Assert.Equal(WarpResponseResultCode.FAIL, claim);
        Assert.Equal(93975, game.Server.FindUser("player1234").Gold);
        Assert.Equal("(3)", game.Text(Body + "BtnVideo/TxtCount"));
    }

    /// <summary>The store claims (IAP_TOPUP) sent while act runs.</summary>
    static int Claims(Action act) => System.Text.RegularExpressions.Regex.Matches(Harness.Log(act), "requestType: 80\\|").Count;

    [Fact]
    public void AfterARestartAWatchedVideoSendsNoMoreClaimsThanBefore()
    {
        using var game = Open();
        Harness.Run(3);
        // The count before the restart is the baseline; if the restarted lobby sent more claims
        // per watched video, the later count would be higher.
        int before = Claims(() => game.Do($"click {Body}BtnVideo"));
        Assert.True(before > 0);
        var old = game.Lobby;
        old.ReStartTheGame();
        // The condition needs a new Lobby object and its user, so the old lobby's user cannot
        // satisfy it.
        game.Until(() => !ReferenceEquals(game.Lobby, old) && game.Lobby.me != null, 10);
        game.Do("click Lobby/Canvas/Lobby/BtnFreeGold");
        Harness.Run(3);
        Assert.Equal(before, Claims(() => game.Do($"click {Body}BtnVideo")));
    }

    [Fact]
    public void AnAdPastTheDaysLimitOrClosedEarlyGivesNoClaim()
    {
        using var game = Open();
        WarpResponseResultCode? claim = null;
        WebSocketClient.Ws.OnIAPTopupDone += status => claim = status;
        Harness.Run(3);
        // Marks the reward day as today in the culture's short date form, so the banner count of
        // 10 set next is taken as today's and is not reset for a new day.
        PlayerPrefs.SetString("reward_curr_time", DateTime.Today.ToString("d"));
        game.Lobby.localSavedData["ads"]["banner_count"].i = 10;
        game.Do($"click {Body}BtnBannerFull");
        Assert.Equal("Số lượt xem vượt quá hạn mức trong ngày.", game.Dialog);

        game.Do("click Lobby/Canvas/Dialog/Body/BtnYes");
        // The video ad is closed before its reward, which must bring the "watch to the end"
        // dialog.
        RewardBasedVideoAd.Instance.closeBeforeReward = true;
        game.Do($"click {Body}BtnVideo");
        Assert.Equal("Vui lòng xem hết quảng cáo để nhận thưởng", game.Dialog);
        // No claim may arrive within a run of 1 after the early close.
        Assert.False(Harness.RunUntil(() => claim != null, 1));
    }
}
