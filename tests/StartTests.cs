/*
 * End-to-end tests of start-up: the loading scene, login with a saved or explicit account,
 * registration checks, profile changes and losing the session. Each test builds a Game against its
 * test server. Game(null) starts without a saved account, and the folder argument reuses an
 * earlier run's persistent data to check what survives a restart. LogInElsewhere sends a raw login
 * for the same account over TCP to trigger the kicked-out path.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The start: loading, log in, register, profile, and losing the session.</summary>
public class StartTests
{
    const string Reg = "Lobby/Canvas/Reg/Body/";
    const string Info = "Lobby/Canvas/UserInfo/Body/";

    [Fact]
    public void LoadingBringsInTheLobbyAndNotesANarrowScreen()
    {
        // The width is set before the game starts so the loading scene sees it. It is put back to
        // 1920 inside the lambda so later tests start from that width.
        string log = Harness.Log(() =>
        {
            Screen.width = 1440;
            using var game = new Game();
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            // The loading slider ends at 100 once the lobby scene is active.
            Assert.Equal(100, Commands.Find("Loading/Canvas/Loading/Slider").GetComponent<UnityEngine.UI.Slider>().value);
            Screen.width = 1920;
        });
        Assert.Contains("Tỉ lệ màn hình < 16 : 9", log);
    }

    [Fact]
    public void ASavedAccountLogsInAndAWrongPasswordShowsTheServersMessage()
    {
        using (var game = new Game())
        {
            // The default game logs in the saved account player1234, with id 1 and 93.965 gold.
            game.Until(() => game.Text("Lobby/Canvas/Lobby/TxtGold") == "93.965");
            Assert.Equal("player1234", game.Text("Lobby/Canvas/Lobby/TxtName"));
            Assert.Equal(1, game.Lobby.me.id);
        }
        using (var game = new Game("player1234", "654321"))
        {
            // A wrong password shows the server's text and leaves Lobby.me null.
            game.Until(() => game.Dialog != null);
            Assert.Equal("Tài khoản hoặc mật khẩu không đúng.", game.Dialog);
            Assert.Null(game.Lobby.me);
        }
    }

    [Fact]
    public void RegisterChecksTheFieldsThenSavesTheAccountAndLogsIn()
    {
        // With no saved account the registration panel opens.
        using var game = new Game(null);
        game.Until(() => game.Shown("Lobby/Canvas/Reg"));
        // "abc" is under 6 characters, so the length check fires first and at once.
        game.Do($"type {Reg}IpfUser abc", $"type {Reg}IpfPass 123456", $"type {Reg}IpfPass2 123456", $"click {Reg}BtnReg");
        Assert.Equal("Tài khoản và mật khẩu phải dài từ 6 ký tự trở lên.", game.Dialog);
        game.Do($"type {Reg}IpfUser newplayer", $"type {Reg}IpfPass2 1234567", $"click {Reg}BtnReg");
        Assert.Equal("Mật khẩu không trùng khớp.", game.Dialog);
        // An existing name passes the client checks, and the server's refusal is waited for.
        game.Do($"type {Reg}IpfUser player5678", $"type {Reg}IpfPass2 123456", $"click {Reg}BtnReg");
        game.Until(() => game.Dialog == "Tài khoản đã tồn tại.");

        // After success the panel closes and the new name is saved to PlayerPrefs and created on
        // the server.
        game.Do("click Lobby/Canvas/Dialog/Body/BtnYes", $"type {Reg}IpfUser newplayer", $"click {Reg}BtnReg");
        game.Until(() => game.Lobby.me != null);
        Assert.Equal("newplayer", game.Text("Lobby/Canvas/Lobby/TxtName"));
        Assert.False(game.Shown("Lobby/Canvas/Reg"));
        Assert.Equal("newplayer", new JSONObject(PlayerPrefs.GetString("saved_data"))["username"].str);
        Assert.NotNull(game.Server.FindUser("newplayer"));
    }

    [Fact]
    public void ProfileShowsMeAndChangesTheAvatarAndThePasswordWhichOutliveARestart()
    {
        string folder;
        using (var game = new Game())
        {
            game.Until(() => game.Lobby.me != null);
            game.Do("click Lobby/Canvas/Lobby/BtnAvatar");
            Assert.Equal("ID: 1", game.Text(Info + "Profile/TxtId"));
            Assert.Equal("93.965", game.Text(Info + "Profile/TxtGold"));
            Assert.True(game.Shown(Info + "TxtNoMobile"));

            game.Do($"click {Info}Profile/BtnChangeAva", $"click {Info}Avatars/m5");
            game.Until(() => game.Shown(Info + "Profile"));
            Assert.Equal("m5", Commands.Find(Info + "Profile/ImgAvatar").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal("m5", game.Server.FindUser("player1234").Avatar);

            // "123" fails the 6-20 length check before the other fields are looked at.
            game.Do($"click {Info}Profile/BtnChangePass", $"type {Info}Password/IpfOld 123", $"click {Info}Password/BtnOk");
            Assert.Equal("Mật khẩu phải dài từ 6 - 20 ký tự", game.Dialog);
            game.Do($"type {Info}Password/IpfOld 000000", $"type {Info}Password/IpfNew 222222", $"type {Info}Password/IpfNew2 333333", $"click {Info}Password/BtnOk");
            Assert.Equal("Mật khẩu không khớp", game.Dialog);
            game.Do($"type {Info}Password/IpfNew2 222222", $"click {Info}Password/BtnOk");
            // A wrong old password is refused by the server, and the new-password field is
            // cleared.
            game.Until(() => game.Dialog == "Mật khẩu sai. Vui lòng thử lại");
            Assert.Equal("", Commands.Find(Info + "Password/IpfNew").GetComponent<TMPro.TMP_InputField>().text);
            game.Do($"type {Info}Password/IpfOld 123456", $"type {Info}Password/IpfNew 222222", $"type {Info}Password/IpfNew2 222222", $"click {Info}Password/BtnOk");
            game.Until(() => game.Dialog == "Đổi mật khẩu thành công.");
            Assert.Equal("222222", game.Server.FindUser("player1234").Password);
            // The persistent folder is kept so the second game starts from the same saved data.
            folder = Application.persistentDataPath;
        }
        using (var game = new Game(null, folder: folder))
        {
            game.Until(() => game.Lobby.me != null);
            // A restart from the saved folder logs in with the new password and still shows avatar
            // m5.
            Assert.Equal("m5", game.Lobby.me.avatar);
            Assert.Equal("93.965", game.Text("Lobby/Canvas/Lobby/TxtGold"));
        }
    }

    /// <summary>An AUTH frame from another device.</summary>
    static void LogInElsewhere(int port)
    {
        // Writes a fixed header, then the payload length's four bytes in the reverse of
        // BitConverter's order, then the payload.
        using var client = new TcpClient(Settings.Host, port);
        var payload = new ZenDictionary { { "username", "player1234" }, { "password", "123456" } }.ToStream().ToArray();
        var frame = new byte[] { 0, (byte)WarpRequestTypeCode.AUTH, 0, 0, 0, 0, 0, 0, 0, 0, 0, 3 }.Concat(BitConverter.GetBytes(payload.Length).Reverse()).Concat(payload).ToArray();
        client.GetStream().Write(frame);
        // Reading 9 reply bytes before the connection closes makes sure the server handled the
        // login.
        client.GetStream().ReadExactly(new byte[9]);
    }

    [Fact]
    public void ALostSessionAsksForARestart()
    {
        using (var game = new Game())
        {
            game.Until(() => game.Lobby.me != null);
            // A second login to the same account kicks this client. Its dialog's Yes reconnects
            // and logs in again with no dialog left.
            LogInElsewhere(game.Server.TcpPort);
            game.Until(() => game.Dialog != null);
            Assert.StartsWith("Tài khoản được đăng nhập từ thiết bị khác.", game.Dialog);
            game.Do("click Lobby/Canvas/Dialog/Body/BtnYes");
            game.Until(() => game.Lobby != null && game.Lobby.me != null);
            Assert.Null(game.Dialog);
        }
        using (var game = new Game())
        {
            game.Until(() => game.Lobby.me != null);
            // The server is stopped and the socket closed before Login, so the attempt fails with
            // the lost-connection dialog. Its Yes leaves for the Loading scene or drops the lobby.
            game.Server.Dispose();
            WebSocketClient.Ws.CloseSocket();
            game.Lobby.Login();
            game.Until(() => game.Dialog != null);
            Assert.Equal("Mất kết nối. Vui lòng khởi động lại trò chơi.", game.Dialog);
            game.Do("click Lobby/Canvas/Dialog/Body/BtnYes");
            game.Until(() => SceneManager.GetActiveScene().name == "Loading" || game.Lobby == null);
        }
    }
}
