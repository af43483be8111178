/*
 * End-to-end tests of the slot game scene "Game1", reached from the lobby. Enter loads the scene
 * from cached data, Bet picks a stake and waits for the room rejoin, and Spin sets the server's
 * next grid, spins and waits for the reels. The grid constants are rows of icon digits that Grid
 * turns into the server's icon names. Balances start at 93.965, and a spin costs the stake times
 * the active lines, 20 by default. Wait times such as 3.1 and 5.1 seconds cover the UI's count-up
 * and reel animations.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The slot game: entered from the lobby, bets, spins, lines, the bonus round, histories, sound, back home.</summary>
public class SlotTests
{
    /// <summary>
    /// NoWin, Bonus, Line1 and Jackpot each hold 15 digits, three rows of five.
    /// </summary>
    const string Pop = "Game1/Popups/", Ui = "Game1/Canvas/";
    // Grids of icon numbers, row by row: nothing pays; four "icon 7" (bonus); line 1 pays "3 icon 4"; line 1 is five "icon 1" (jackpot).
    const string NoWin = "12345 34567 56712", Bonus = "12377 34517 56127", Line1 = "44422 12356 35621", Jackpot = "11111 23456 34567";

    /// <summary>Enters the game with the lobby's slot button (its data cached in this test's folder) and lets the bet pop-up count up.</summary>
    static Game Enter(Game game = null)
    {
        // An existing game can be passed in so a test can change saved data first or re-enter
        // after going home.
        game ??= new Game();
        Const.loadDataPath = Application.persistentDataPath + "/DLC/";
        game.Until(() => game.Lobby.me != null);
        game.Do("click Lobby/Canvas/Lobby/BtnSlot");
        game.Until(() => SceneManager.GetActiveScene().name == "Game1");
        // Gives the bet pop-up's fund figures time to finish counting up before they are read.
        Harness.Run(3.1f);
        return game;
    }

    /// <summary>Picks a stake in the bet pop-up (0: practice) and waits for the room's rejoin.</summary>
    static void Bet(Game game, int value)
    {
        // The room is recorded first so a real stake can wait for currentRoom to change; practice
        // (0) does not rejoin, so it only waits.
        var room = Const.currentRoom;
        game.Do($"click {Ui}Footer/BtnBet", $"click {Pop}BetSelect/Body/Btn" + (value == 0 ? "Try" : value.ToString()));
        if (value > 0) game.Until(() => Const.currentRoom != room);
        Harness.Run(3.1f);
    }

    /// <summary>Spins once the next grid is set (null: a random one) and lets the reels stop.</summary>
    static void Spin(Game game, string grid)
    {
        game.Server.NextSlotGrid = Grid(grid);
        game.Do($"click {Ui}Footer/BtnSpin");
        // The bet button turning non-interactable marks the spin as started; 5.1 s then lets all
        // reels stop.
        game.Until(() => !Commands.Find(Ui + "Footer/BtnBet").GetComponent<Button>().interactable);
        Harness.Run(5.1f);
    }

    /// <summary>
    /// Keeps only the digits, so "12345 34567 56712" becomes 15 names "icon 1" … "icon 2" row by
    /// row; null stays null, which leaves the grid to the server.
    /// </summary>
    static string[] Grid(string rows) => rows?.Where(char.IsDigit).Select(n => "icon " + n).ToArray();

    /// <summary>
    /// The sprite names of the three visible cells of reel column Net{column}.
    /// </summary>
    static string[] Net(int column) => Enumerable.Range(0, 3).Select(i => Commands.Find(Ui + "Reels/Net" + column).transform.GetChild(i).GetComponent<Image>().sprite.name).ToArray();

    /// <summary>
    /// The server's balance for the test account, read independently of what the client displays.
    /// </summary>
    static long Gold(Game game) => game.Server.FindUser("player1234").Gold;

    /// <summary>
    /// Bet funds show 5000 × stake, so 100 gives 500.000. The downloaded data is kept in
    /// dataLoaded[0] and cached as game1.dlc, and lobby music stops in the game.
    /// </summary>
    [Fact]
    public void TheSlotButtonJoinsTheFirstRoomFetchesTheDataOnceAndHomeUnloadsIt()
    {
        using var game = Enter();
        Assert.Equal("93.965", game.Text(Ui + "Header/TxtGold"));
        Assert.Equal("500.000", game.Text(Ui + "Header/TxtChest"));
        Assert.Equal("0", game.Text(Ui + "Footer/TxtFreeSpins"));
        Assert.Equal("20", game.Text(Ui + "Footer/TxtLines"));
        Assert.Equal(new[] { "500.000", "5.000.000", "50.000.000" }, new[] { 100, 1000, 10000 }.Select(bet => game.Text($"{Pop}BetSelect/Body/Btn{bet}/TxtFunds")));
        Assert.True(game.Lobby.dataLoaded[0] != null && File.Exists(Const.loadDataPath + "game1.dlc"));
        Assert.False(game.Lobby.sounds.isPlaying);

        // Going home unloads the scene, drops the loaded data, restarts lobby music and sets the
        // position back to Lobby.
        game.Do($"click {Ui}Header/BtnHome");
        game.Until(() => !SceneManager.GetSceneByName("Game1").isLoaded);
        Assert.True(game.Lobby.dataLoaded[0] == null);
        Assert.True(game.Lobby.sounds.isPlaying);
        Assert.Equal("Lobby", game.Lobby.CurrPlayerPos);

        // the cached file needs no download; without it a failed one keeps the player in the lobby
        Const.loadDataUrl = "http://" + Settings.Host + ":1/";
        Enter(game).Do($"click {Ui}Header/BtnHome");
        game.Until(() => !SceneManager.GetSceneByName("Game1").isLoaded);
        File.Delete(Const.loadDataPath + "game1.dlc");
        game.Do("click Lobby/Canvas/Lobby/BtnSlot");
        game.Until(() => game.Dialog != null);
        Assert.Equal(Const.errorHappenTryAgain, game.Dialog);
        Assert.Equal("Lobby", game.Lobby.CurrPlayerPos);
    }

    [Fact]
    public void AStakeRejoinsItsRoomAndPracticeSpinsACannedWinWithoutGold()
    {
        using var game = Enter();
        Bet(game, 1000);
        Assert.Equal("5.000.000", game.Text(Ui + "Header/TxtChest"));
        // 1.000 × 20 lines = 20.000.
        Assert.Equal("20.000", game.Text(Ui + "Footer/TxtTotalBet"));

        // lines cleared at a stake: practice plays all 20
        game.Do($"click {Ui}Footer/BtnLines", $"click {Pop}LineSelect/Body/BtnNone");
        Bet(game, 0);
        Assert.Equal("CHƠI THỬ", game.Text(Ui + "Footer/TxtBet"));
        Spin(game, null);
        // With a random grid at least one line still lights, showing a practice win that changes
        // neither the display nor the server's gold.
        Assert.Contains(Enumerable.Range(1, 20), line => game.Shown(Ui + "Reels/Rs" + line));
        Harness.Run(3);
        Assert.NotEqual("0", game.Text(Ui + "Footer/TxtWin"));
        Assert.Equal("93.965", game.Text(Ui + "Header/TxtGold"));
        Assert.Equal(93965, Gold(game));

        game.Do($"click {Ui}Footer/BtnLines");
        // The lines button is refused in practice mode with a dialog.
        Assert.Equal("Không thể dùng tính năng này khi chơi thử.", game.Dialog);
    }

    /// <summary>
    /// Line1's top row starts 4 4 4, which pays "3 icon 4".
    /// </summary>
    [Fact]
    public void ARealSpinStopsOnTheServersGridLightsItsWinAndTheGoldFollows()
    {
        using var game = Enter();
        Bet(game, 100);
        game.Server.NextSlotGrid = Grid(Line1);
        game.Do($"click {Ui}Footer/BtnSpin");
        // The 2.000 stake (100 × 20) leaves the displayed gold before the reels stop.
        game.Until(() => game.Text(Ui + "Header/TxtGold") == "91.965");
        // Home is clicked mid-spin; the scene still being loaded after the reels stop shows the
        // click had no effect.
        game.Do($"click {Ui}Header/BtnHome");
        Harness.Run(5.1f);
        Assert.True(SceneManager.GetSceneByName("Game1").isLoaded);
        // Column 0 reads 4, 1, 3 down the rows; only the winning icon4 stays lit.
        Assert.Equal(new[] { "icon1_dark", "icon3_dark", "icon4" }, Net(0).OrderBy(n => n));
        // Exactly the three winning cells are lit across all five columns.
        Assert.Equal(3, Enumerable.Range(0, 5).Sum(column => Net(column).Count(name => !name.EndsWith("_dark"))));
        Assert.True(game.Shown(Ui + "Reels/Rs1") && game.Shown(Pop + "WinPopup"));
        Harness.Run(3);
        Assert.Equal("400", game.Text(Ui + "Footer/TxtWin"));
        // 91.965 + 400 = 92.365, matching in the game header, the lobby and the server.
        Assert.Equal("92.365", game.Text(Ui + "Header/TxtGold"));
        Assert.Equal("92.365", game.Text("Lobby/Canvas/Lobby/TxtGold"));
        Assert.Equal(92365, Gold(game));
    }

    /// <summary>
    /// 10.000 × 20 = 200.000 exceeds 93.965, so the client refuses before sending; the dialog is
    /// checked without waiting.
    /// </summary>
    [Fact]
    public void AStakeAboveTheGoldIsRefusedByTheGameAndByTheServer()
    {
        using var game = Enter();
        Bet(game, 10000);
        game.Do($"click {Ui}Footer/BtnSpin");
        Assert.Equal("Không đủ tiền cược", game.Text(Pop + "Dialog/Body/TxtContent"));
        Assert.Equal(93965, Gold(game));

        game.Do($"click {Pop}Dialog/Body/BtnYes");
        Bet(game, 100);
        // The server's gold drops to 1.000 while the client still thinks 93.965, so only the
        // server refuses the 2.000 spin, and the balance stays unchanged.
        game.Server.FindUser("player1234").Gold = 1000;
        game.Do($"click {Ui}Footer/BtnSpin");
        game.Until(() => game.Shown(Pop + "Dialog"));
        Assert.Equal("Không đủ tiền cược", game.Text(Pop + "Dialog/Body/TxtContent"));
        Assert.Equal(1000, Gold(game));
    }

    [Fact]
    public void LineTogglesSetTheCountAndTheStakeAndNoLineMeansNoSpinAndNoLeaving()
    {
        using var game = Enter();
        Bet(game, 100);
        game.Do($"click {Ui}Footer/BtnLines");
        foreach (var (button, lines, total) in new[] { ("BtnNone", "0", "0"), ("BtnOdd", "10", "1.000"), ("L2", "11", "1.100"), ("L1", "10", "1.000"), ("BtnAll", "20", "2.000"), ("BtnEven", "10", "1.000") })
        {
            game.Do($"click {Pop}LineSelect/Body/{button}");
            Assert.Equal(lines, game.Text(Ui + "Footer/TxtLines"));
            Assert.Equal(total, game.Text(Ui + "Footer/TxtTotalBet"));
        }
        Assert.Equal("line_off", Commands.Find(Ui + "Lines/Line1").GetComponent<Image>().sprite.name);

        // Ten lines at 100 cost 1.000: 93.965 → 92.965.
        Spin(game, NoWin);
        Harness.Run(1);
        Assert.Equal(93965 - 1000, Gold(game));
        Assert.Equal("92.965", game.Text("Lobby/Canvas/Lobby/TxtGold"));

        // With no line selected, neither the spin nor the home click takes effect, and no gold is
        // taken.
        game.Do($"click {Pop}LineSelect/Body/BtnNone", $"click {Ui}Footer/BtnSpin", $"click {Ui}Header/BtnHome");
        Harness.Run(1);
        Assert.True(Commands.Find(Ui + "Footer/BtnBet").GetComponent<Button>().interactable);
        Assert.True(SceneManager.GetSceneByName("Game1").isLoaded);
        Assert.Equal(93965 - 1000, Gold(game));
    }

    [Fact]
    public void AutoSpinRepeatsUntilABonusWhosePicksAndTimeOutArePaidThroughTheBonusPopup()
    {
        using var game = Enter();
        Bet(game, 100);
        game.Server.NextSlotGrid = Grid(NoWin);
        game.Do($"click {Ui}Footer/BtnAuto");
        // The first auto spin on NoWin brings the gold to 91.965. Only after that is the Bonus
        // grid set, so the next spin is the bonus one.
        game.Until(() => Gold(game) == 91965);
        game.Server.NextSlotGrid = Grid(Bonus);
        // Reaching the bonus stops auto spin, with four picks for the four "icon 7"; 89.965 shows
        // that exactly one more spin was charged.
        game.Until(() => game.Shown(Pop + "GoldRush"), 20);
        Assert.Equal("auto_off", Commands.Find(Ui + "Footer/BtnAuto").GetComponent<Image>().sprite.name);
        Assert.Equal(89965, Gold(game));
        Assert.Equal("4", game.Text(Pop + "GoldRush/Body/TxtRemain"));

        game.Do($"click {Pop}GoldRush/Body/Chest2");
        game.Until(() => game.Text(Pop + "GoldRush/Body/TxtRemain") == "3");
        // After 60 s the timer reads 01:00, and the single pick has already been paid to the
        // server.
        Harness.Run(60);
        Assert.Equal("01:00", game.Text(Pop + "GoldRush/Body/TxtTime"));
        Assert.True(Gold(game) > 89965);
        // Running past the timer closes GoldRush without more picks. The Bonus pop-up then shows
        // the bonus gained over 89.965, with the same figure in the lobby.
        Harness.Run(61);
        game.Until(() => !game.Shown(Pop + "GoldRush"));
        Assert.True(game.Shown(Pop + "Bonus"));
        Harness.Run(3.1f);
        Assert.Equal(App.FormatMoney(Gold(game) - 89965), game.Text(Pop + "Bonus/Body/TxtWin"));
        Assert.Equal(App.FormatMoney(Gold(game)), game.Text("Lobby/Canvas/Lobby/TxtGold"));
    }

    [Fact]
    public void AJackpotBreaksThePotAndHistoriesListTheRoundsAndTheGlory()
    {
        using var game = Enter();
        Bet(game, 100);
        Spin(game, Jackpot);
        Assert.True(game.Shown(Pop + "PotBreak"));
        Assert.Equal("500.000", game.Text(Ui + "Header/TxtChest"));
        Harness.Run(3.1f);
        Assert.Equal("510.200", game.Text(Pop + "PotBreak/Body/TxtWin"));

        const string Row = "Body/Rows/Row(Clone)/";
        game.Do($"click {Ui}Header/BtnHis");
        game.Until(() => game.Shown(Pop + "His"));
        // The round history shows round #1, stake 100 and win 510.200 in columns 0, 2 and 3.
        Assert.Equal(new[] { "#1", "100", "510.200" }, new[] { 0, 2, 3 }.Select(i => game.Text($"{Pop}His/{Row}Col{i}")));
        game.Do($"click {Ui}Header/BtnGlory");
        game.Until(() => game.Shown(Pop + "Glory"));
        // The glory list names the player, stake, win and the pot-break label.
        Assert.Equal(new[] { "player1234", "100", "510.200", "Nổ hũ" }, new[] { 1, 2, 3, 4 }.Select(i => game.Text($"{Pop}Glory/{Row}Col{i}")));
        game.Do($"click {Ui}Header/BtnHelp");
        Assert.True(game.Shown(Pop + "Help"));
    }

    [Fact]
    public void AJackpotNoticeRaisesTheChestButNeverLowersIt()
    {
        using var game = Enter();
        var user = game.Server.FindUser("player1234");
        // Two jackpot notices arrive, one below and one above the current 500.000.
        game.Server.Notify(user, GameServer.WarpNotifyTypeCode.ACTIONS_IN_LOBBY, new() { ["jackpot"] = 400000 });
        game.Server.Notify(user, GameServer.WarpNotifyTypeCode.ACTIONS_IN_LOBBY, new() { ["jackpot"] = 600000 });
        long lowest = long.MaxValue;
        game.Until(() =>
        {
            // Every displayed chest value is tracked while waiting, with the dots removed, so any
            // dip below 500.000 would be caught.
            lowest = System.Math.Min(lowest, long.Parse(game.Text(Ui + "Header/TxtChest").Replace(".", "")));
            return game.Text(Ui + "Header/TxtChest") == "600.000";
        });
        Assert.Equal(500000, lowest);
    }

    [Fact]
    public void SettingsFollowTheSavedSoundsAndOpenTheFanpage()
    {
        using var game = new Game();
        game.Until(() => game.Lobby.me != null);
        // Music is turned off in saved data before entering, so the game reads it at start.
        game.Lobby.localSavedData["sound_bg"].b = false;
        Enter(game);
        var music = Commands.Find(Ui + "Music").GetComponent<AudioSource>();
        Assert.False(music.isPlaying);

        game.Do($"click {Ui}Header/BtnSetting");
        Assert.True(game.Shown(Pop + "Setting/Body/BtnMusic/Off") && !game.Shown(Pop + "Setting/Body/BtnFx/Off"));
        // Both toggles flip: music starts and effects go off. PlayerPrefs "saved_data" records
        // sound_bg true and sound_fx false.
        game.Do($"click {Pop}Setting/Body/BtnMusic", $"click {Pop}Setting/Body/BtnFx");
        Assert.True(music.isPlaying);
        var saved = new JSONObject(PlayerPrefs.GetString("saved_data"));
        Assert.True(saved["sound_bg"].b && !saved["sound_fx"].b);

        // Harness.Log captures the log, where opening the fanpage writes "OpenURL: " and the link;
        // the setting pop-up then closes.
        Assert.Contains("OpenURL: " + Const.fanpageLink, Harness.Log(() => game.Do($"click {Pop}Setting/Body/BtnFanpage")));
        Assert.False(game.Shown(Pop + "Setting"));
    }
}
