/*
 * Works the lobby's pop-up controllers by clicking paths under Lobby/Canvas and stepping frames,
 * then reads sprite names, texts, PlayerPrefs and the logged OpenURL lines. Restart reloads the
 * game through the lobby's own ReStartTheGame and waits for a new LobbyCtl that has a logged-in
 * player. That lets tests check what outlives a restart, such as the sound choices, and what is
 * read again from the server's config, such as banners and review mode. Timed behaviour is
 * measured with Harness.Run in frames of 0.02 s, so every duration here is game time rather than
 * wall time.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The lobby's pop-ups: settings, feedback, captcha, update prompt, headline, banners, apps, jackpot notice, pots, push, the self-hiding notice and the dialog.</summary>
public class LobbyPopupsTests
{
    const string C = "Lobby/Canvas/";
    /// <summary>
    /// The headline text shown before any FillData and under review: two notices joined by four
    /// tabs, the same separator FillData uses.
    /// </summary>
    const string Defaults = "Chào mừng bạn đến với SAY2\t\t\t\tChơi game quá 180 phút một ngày sẽ có hại cho sức khỏe.";

    static T Get<T>(string path) => Commands.Find(C + path).GetComponent<T>();

    /// <summary>
    /// Gives null when the image has no sprite.
    /// </summary>
    static string Sprite(string path) => Get<Image>(path).sprite?.name;

    static void Restart(Game game)
    {
        var old = game.Lobby;
        old.ReStartTheGame();
        // Comparing with the old instance keeps the wait from passing at once on the lobby that is
        // still loaded and already has a player; ten seconds allows for the full reload and login.
        game.Until(() => !ReferenceEquals(game.Lobby, old) && game.Lobby.me != null, 10);
    }

    [Fact]
    public void FeedbackFromTheSettingsGoesOutOnlyWithAText()
    {
        using var game = new Game();
        // The send click comes with the content field still empty.
        game.Do($"click {C}Lobby/BtnSetting", $"click {C}Setting/Body/BtnFeedback", $"click {C}FeedBack/Body/BtnSend");
        Assert.False(game.Shown(C + "Setting"));
        // RunUntil returns false after half a second without feedback reaching the server, so an
        // empty send stays local and the panel stays open.
        Assert.False(Harness.RunUntil(() => game.Server.Feedback.Count > 0, 0.5));
        Assert.True(game.Shown(C + "FeedBack"));

        game.Do($"type {C}FeedBack/Body/IpfContent Game hay lắm", $"click {C}FeedBack/Body/BtnSend");
        game.Until(() => game.Dialog != null);
        Assert.StartsWith("Cảm ơn bạn đã gửi góp ý.", game.Dialog);
        Assert.False(game.Shown(C + "FeedBack"));
        // The server records one (user, text) pair for the accepted send.
        Assert.Equal(("player1234", "Game hay lắm"), game.Server.Feedback.Single());
    }

    [Fact]
    public void SettingsFlipAndKeepTheSoundsAndOpenTheFanpageWhenThereIsOne()
    {
        using var game = new Game();
        game.Do($"click {C}Lobby/BtnSetting", $"click {C}Setting/Body/BtnFx", $"click {C}Setting/Body/BtnMusic");
        // One click on each button turns both off.
        Assert.Equal(("sfx_off", "music_off"), (Sprite("Setting/Body/BtnFx"), Sprite("Setting/Body/BtnMusic")));
        Assert.False(game.Lobby.sounds.isPlaying);

        Restart(game);
        // After the restart the music is still off, so the choice was kept across the reload.
        Assert.False(game.Lobby.sounds.isPlaying);
        game.Do($"click {C}Lobby/BtnSetting");
        Assert.Equal(("sfx_off", "music_off"), (Sprite("Setting/Body/BtnFx"), Sprite("Setting/Body/BtnMusic")));
        game.Do($"click {C}Setting/Body/BtnMusic");
        Assert.True(game.Lobby.sounds.isPlaying);
        Assert.Equal("music_on", Sprite("Setting/Body/BtnMusic"));
        // Turning the music back on is also written into saved_data as sound_bg.
        Assert.True(new JSONObject(PlayerPrefs.GetString("saved_data"))["sound_bg"].b);

        Assert.Contains("OpenURL: " + game.Server.HttpBase + "ext/fanpage", Harness.Log(() => game.Do($"click {C}Setting/Body/BtnFanpage")));
        game.Lobby.GameConfig["fanpage"].str = "";
        // With an empty fanpage entry in the config, the button opens nothing.
        Assert.DoesNotContain("OpenURL", Harness.Log(() => game.Do($"click {C}Setting/Body/BtnFanpage")));
    }

    [Fact]
    public void CaptchaRunsTheActionOnlyForTheSumInWords()
    {
        using var game = new Game();
        // words[i] is the answer for a sum of i; since each operand is a single digit, the sums
        // run from 0 to 10.
        string[] words = { "khong", "mot", "hai", "ba", "bon", "nam", "sau", "bay", "tam", "chin", "muoi" };
        int ran = 0;
        Get<CapchaCtl>("Capcha").Show(() => ran++);
        var answer = Get<TMP_InputField>("Capcha/Body/IpfAnswer");
        game.Do($"type {C}Capcha/Body/IpfAnswer sai", $"click {C}Capcha/Body/BtnOk");
        // A wrong answer does not run the action and clears the field.
        Assert.Equal((0, ""), (ran, answer.text));
        Assert.True(game.Shown(C + "Capcha"));

        var question = game.Text(C + "Capcha/Body/TxtQuestion");
        Assert.Matches(@"^\d \+ \d = \?$", question);
        // The question reads like "3 + 4 = ?", so characters 0 and 4 are the digits; there the
        // answer is words[7], sent in upper case with two trailing spaces to show those are
        // accepted.
        answer.text = words[question[0] - '0' + question[4] - '0'].ToUpper() + "  ";
        game.Do($"click {C}Capcha/Body/BtnOk");
        Assert.Equal(1, ran);
        Assert.False(game.Shown(C + "Capcha"));
    }

    [Fact]
    public void UpdatePromptShowsTheConfigsMessageAndOpensItsLink()
    {
        using var game = new Game();
        // The call command runs UpdateAppCtl.Show on that object.
        game.Do($"call {C}UpdateApp UpdateAppCtl.Show");
        Assert.Equal("Đã có phiên bản mới. Vui lòng cập nhật để tiếp tục chơi.", game.Text(C + "UpdateApp/TxtMessage"));
        Assert.Contains("OpenURL: " + game.Server.HttpBase + "ext/update", Harness.Log(() => game.Do($"click {C}UpdateApp/BtnDownload")));
    }

    [Fact]
    public void HeadlineScrollsTheNoticesInALoopAndTakesNewOnes()
    {
        using var game = new Game();
        Assert.Equal(Defaults, game.Text(C + "Lobby/HeadLine/Txt"));
        var txt = Commands.Find(C + "Lobby/HeadLine/Txt").transform;
        // half is the expected shift after 5 s: the text runs from +x to -x in 20 s with x = 845 +
        // preferredWidth / 2, so a quarter of the way is x / 2.
        float start = txt.localPosition.x, half = (845 + txt.GetComponent<TextMeshProUGUI>().preferredWidth / 2) / 2;
        Harness.Run(5);
        float later = txt.localPosition.x;
        // 20 s from +x to -x: a quarter of the way (x / 2) in 5 s
        Assert.InRange(start - later, half - 5, half + 5);
        Harness.Run(20);
        // 20 more seconds bring the text back to where it was at 5 s, so the scroll repeats every
        // 20 s.
        Assert.InRange(txt.localPosition.x, later - 5, later + 5);

        Get<HeadLineCtl>("Lobby/HeadLine").FillData(new List<string> { "Nạp thẻ x2", "Sự kiện mới" });
        // FillData swaps in the new notices, joined by four tabs.
        Assert.Equal("Nạp thẻ x2\t\t\t\tSự kiện mới", game.Text(C + "Lobby/HeadLine/Txt"));
    }

    /// <summary>
    /// Every image under the banner, inactive ones included, except those named Img; the first is
    /// the default banner and the others carry the config's pictures, each named by its URL once
    /// loaded.
    /// </summary>
    static Image[] Banners() => Commands.Find(C + "Lobby/Banner").GetComponentsInChildren<Image>(true).Where(i => i.name != "Img").ToArray();

    static string BannerShown() => string.Join(" ", Banners().Where(i => i.gameObject.activeSelf).Select(i => i.sprite.name));

    [Fact]
    public void BannersShowTheConfigsPicturesInTurnAndOpenTheirLinks()
    {
        using var game = new Game();
        string img = game.Server.HttpBase + "img/";
        // Skipping the default, this waits until every configured picture has been downloaded.
        game.Until(() => Banners().Skip(1).All(i => i.sprite != null));
        Assert.Equal(new[] { "banner_default", img + "banner1.png", img + "banner2.png" }, Banners().Select(i => i.sprite.name));
        Assert.Equal("banner_default", BannerShown());
        Harness.Run(5);
        // Each 5 s the next banner shows, and after the last one the default returns.
        Assert.Equal(img + "banner1.png", BannerShown());
        Harness.Run(5);
        Assert.Equal(img + "banner2.png", BannerShown());
        // Clicking the second banner clone opens that entry's link.
        Assert.Contains("OpenURL: " + game.Server.HttpBase + "ext/event2", Harness.Log(() => game.Do($"click {C}Lobby/Banner/Img(Clone)[1]")));
        Harness.Run(5);
        Assert.Equal("banner_default", BannerShown());

        // The config is changed on the server before the restart because the lobby reads it again
        // then; a picture that cannot be loaded leaves that banner on the default sprite.
        game.Server.Config["custom_event_banner"][1]["img_link"] = game.Server.HttpBase + "none.png";
        Restart(game);
        game.Until(() => Banners().Skip(1).All(i => i.sprite != null));
        Assert.Equal("banner_default", Banners()[2].sprite.name);
    }

    [Fact]
    public void UnderReviewNoBannersAndOnlyTheDefaultNotices()
    {
        using var game = new Game();
        game.Server.UnderReview = true;
        Restart(game);
        Assert.True(game.Lobby.bannerGoj.activeSelf);
        // In review mode the banner object stays active but holds only the default image.
        Assert.Single(Banners());
        Get<HeadLineCtl>("Lobby/HeadLine").FillData(new List<string> { "Nạp thẻ x2" });
        // Under review FillData leaves the default notices in place.
        Assert.Equal(Defaults, game.Text(C + "Lobby/HeadLine/Txt"));
    }

    [Fact]
    public void AppsListTheEnabledAppsUntilThePanelCloses()
    {
        using var game = new Game();
        const string row = C + "Apps/List/Row(Clone)[1]/";
        game.Do($"click {C}Lobby/BtnApps");
        Assert.Equal(("ỨNG DỤNG 2", "Cài đặt để nhận thưởng."), (game.Text(row + "TxtTitle"), game.Text(row + "TxtDes")));
        // The template row stays hidden; only its clones are shown.
        Assert.False(game.Shown(C + "Apps/List/Row"));
        game.Until(() => Sprite("Apps/List/Row(Clone)[1]/ImgApp") == game.Server.HttpBase + "img/app2.png");
        Assert.Contains("OpenURL: " + game.Server.HttpBase + "ext/app2", Harness.Log(() => game.Do($"click {row}BtnInstall")));

        var list = Commands.Find(C + "Apps/List").transform;
        game.Do($"click {C}Apps/BtnClose");
        // Closing removes the clones, leaving the template as the only child.
        Assert.Equal(1, list.childCount);
        game.Lobby.GameConfig["custom_install_app"]["enable"].b = false;
        game.Do($"click {C}Lobby/BtnApps");
        Assert.True(game.Shown(C + "Apps"));
        // With the config's enable flag off, the panel still opens but no rows are added.
        Assert.Equal(1, list.childCount);
    }

    [Fact]
    public void AJackpotNoticeSlidesInForEveryoneAndBackAfterFiveSeconds()
    {
        using var game = new Game();
        // The server announces another player's jackpot, which every logged-in player gets.
        game.Server.NotifyJackpot(game.Server.FindUser("player5678"), "Slot", 12345678);
        game.Until(() => game.Shown(C + "NotifyAll"));
        // The amount is written with dots between thousands: 12345678 becomes 12.345.678.
        Assert.Equal("Chúc mừng tài khoản <color=yellow>player5678</color> nổ hũ game <color=yellow>Slot</color> trị giá <color=yellow>12.345.678</color> GOLD", game.Text(C + "NotifyAll/Body/TxtContent"));
        var notify = Get<NotifyAllCtl>("NotifyAll");
        Harness.Run(1);
        // One second after it shows, the body has reached the target position; about five seconds
        // later it is back at the start.
        Assert.Equal(notify.targetPos.position.y, notify.body.position.y);
        Harness.Run(4.5f);
        Assert.Equal(notify.startPos.position.y, notify.body.position.y);
    }

    [Fact]
    public void PotsCountUpTheThreeGamesOfATabWhileTheBannerHides()
    {
        using var game = new Game();
        // Reads the three pot texts, dropping the dot separators before parsing.
        long[] Pots() => new[] { 1, 2, 3 }.Select(i => long.Parse(game.Text(C + "AllPot/Body/TxtPot" + i).Replace(".", ""))).ToArray();
        game.Do($"click {C}Lobby/BtnPot");
        Assert.False(game.Lobby.bannerGoj.activeSelf);
        Harness.Run(1);
        var counting = Pots();
        Harness.Run(2.5f);
        var small = Pots();
        // Every pot grows between 1 s and 3.5 s, so the values count up rather than jump.
        Assert.All(counting.Zip(small), p => Assert.True(p.First < p.Second));
        Assert.All(small, v => Assert.InRange(v, 500000, 760000));

        game.Do($"click {C}AllPot/Body/Tab10K");
        Harness.Run(3.5f);
        // Pots on Tab10K land in a range a hundred times the first tab's range.
        Assert.All(Pots(), v => Assert.InRange(v, 50000000, 76000000));
        Assert.Equal(("tab_off", "tab_on"), (Sprite("AllPot/Body/Tab100"), Sprite("AllPot/Body/Tab10K")));

        game.Do($"click {C}AllPot/Body/BtnClose");
        Assert.True(game.Lobby.bannerGoj.activeSelf);
        game.Do($"click {C}Lobby/BtnPot");
        Harness.Run(3.5f);
        Assert.True(game.Shown(C + "AllPot/Body"));
        // After reopening, no pot shows less than it did in the first tab.
        Assert.All(Pots().Zip(small), p => Assert.True(p.First >= p.Second));
    }

    [Fact]
    public void TheComingSoonNoticeHidesTwoSecondsAfterEachShow()
    {
        using var game = new Game();
        const string soon = C + "Lobby/ComingSoon";
        game.Do($"click {C}Lobby/BtnComingSoon");
        Harness.Run(1.5f);
        // The notice is hidden by hand 1.5 s after the first show and shown again, so the first
        // show's 2 s would run out half a second into the second show.
        Commands.Find(soon).SetActive(false);
        game.Do($"click {C}Lobby/BtnComingSoon");
        Harness.Run(1);
        // Still shown at 1 s means the earlier countdown did not hide it; the hide follows 2 s
        // after the latest show.
        Assert.True(game.Shown(soon));
        Harness.Run(1.1f);
        Assert.False(game.Shown(soon));
    }

    [Fact]
    public void APushOpensTheDialogWhoseButtonsCloseItOrRunTheirCallbacks()
    {
        using var game = new Game();
        const string yes = "click " + C + "Dialog/Body/BtnYes", no = "click " + C + "Dialog/Body/BtnNo";
        // The push command delivers a message that opens the dialog with only a Yes button.
        game.Do("push Sự kiện mới đã bắt đầu!");
        Assert.Equal("Sự kiện mới đã bắt đầu!", game.Dialog);
        Assert.False(game.Shown(C + "Dialog/Body/BtnNo"));
        game.Do(yes);
        Assert.Null(game.Dialog);

        var dialog = game.Lobby.dialogCtl;
        string ran = "";
        dialog.Show("a", "OK", () => ran += "y");
        game.Do(yes);
        // A Yes button given a callback runs it, and the dialog still shows "a".
        Assert.Equal(("y", "a"), (ran, game.Dialog));
        dialog.Show("b", "CÓ", () => ran += "Y", "KHÔNG");
        game.Do(no);
        // A No button without a callback closes the dialog and runs nothing.
        Assert.Equal(("y", null), (ran, game.Dialog));
        dialog.Show("c", "CÓ", () => ran += "Y", "KHÔNG", () => ran += "N");
        game.Do(no);
        // A No button given a callback runs it and leaves the dialog open; the Yes click that
        // follows runs its own callback and closes it.
        Assert.Equal(("yN", "c"), (ran, game.Dialog));
        game.Do(yes);
        Assert.Equal(("yNY", null), (ran, game.Dialog));
    }
}
