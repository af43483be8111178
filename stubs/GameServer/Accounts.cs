// The game server's stand-in (part accounts): the users, the API token, register, login, avatar and password.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    public static partial class WarpRequestTypeCode
    {
        public const int AUTH = 1, UPDATE_AVATAR = 6, SEND_KEEP_ALIVE = 30, CHANGE_PASS = 46;
    }

    public static partial class WarpNotifyTypeCode
    {
        public const int UPDATE_MONEY = 8, NOTIFY_SESSION_EXPIRED = 47;
    }

    public sealed class User
    {
        public int Id;
        public string Name, Password, DisplayName, Avatar, Mobile;
        public long Gold;
    }

    readonly Dictionary<string, User> users = new Dictionary<string, User>();
    readonly HashSet<string> tokens = new HashSet<string>();
    readonly Random random = new Random();
    static readonly JsonSerializerOptions accountsJson = new JsonSerializerOptions { IncludeFields = true };

    void RegisterAccounts()
    {
        if (accountsFile != null && File.Exists(accountsFile))
            foreach (var user in JsonSerializer.Deserialize<User[]>(File.ReadAllText(accountsFile), accountsJson)) users[user.Name] = user;
        else
        {
            AddUser("player1234", "123456", 93965, "m3");
            AddUser("player5678", "123456", StartingGold, DefaultAvatar);
        }
        posts["api/api-token"] = ApiToken;
        posts["api/register"] = Register;
        On(WarpRequestTypeCode.AUTH, Auth, anonymous: true);
        On(WarpRequestTypeCode.SEND_KEEP_ALIVE, (session, request) => Reply.Ok(), anonymous: true);
        On(WarpRequestTypeCode.UPDATE_AVATAR, UpdateAvatar);
        On(WarpRequestTypeCode.CHANGE_PASS, ChangePass);
    }

    /// <summary>Writes the accounts to the accounts file, when the server has one.</summary>
    void SaveAccounts()
    {
        if (accountsFile != null) File.WriteAllText(accountsFile, JsonSerializer.Serialize(users.Values, accountsJson));
    }

    /// <summary>The user's gold changes by gold, and the user's client hears the new amount (UPDATE_MONEY).</summary>
    public void AddGold(User user, long gold)
    {
        user.Gold += gold;
        Notify(user, WarpNotifyTypeCode.UPDATE_MONEY, new Dictionary<string, object> { ["gold"] = user.Gold });
    }

    /// <summary>The account of that user name, or null.</summary>
    public User FindUser(string name)
    {
        lock (Gate) return users.TryGetValue(name, out var user) ? user : null;
    }

    void AddUser(string name, string password, long gold, string avatar)
    {
        users[name] = new User { Id = users.Count + 1, Name = name, Password = password, DisplayName = name, Gold = gold, Avatar = avatar, Mobile = "" };
    }

    JsonObject ApiToken(JsonObject request)
    {
        if (Str(request, "api_key") != ApiKey || Str(request, "api_secret") != ApiSecret)
            return Status(0, "Khóa API không hợp lệ.");
        string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        tokens.Add(token);
        JsonObject reply = Status(1, "");
        reply["token"] = token;
        reply["under_review"] = UnderReview;
        reply["config"] = Config.DeepClone();
        return reply;
    }

    JsonObject Register(JsonObject request)
    {
        if (Str(request, "api_key") != ApiKey || !tokens.Contains(Str(request, "token")))
            return Status(0, "Phiên làm việc đã hết hạn. Vui lòng khởi động lại trò chơi.");
        string name = Str(request, "username");
        if (users.ContainsKey(name))
            return Status(0, "Tài khoản đã tồn tại.");
        AddUser(name, Str(request, "password"), StartingGold, DefaultAvatar);
        return Status(1, "");
    }

    /// <summary>
    /// Logs the connection in; the user's older connection gets NOTIFY_SESSION_EXPIRED and is
    /// logged out. The reply's desc carries the user's fields that the client reads (UserData).
    /// </summary>
    Reply Auth(Session session, JsonObject request)
    {
        User user = FindUser(Str(request, "username"));
        if (user == null || user.Password != Str(request, "password"))
            return Reply.Fail(new Dictionary<string, object> { ["desc"] = "Tài khoản hoặc mật khẩu không đúng." });
        foreach (var older in sessions.Where(s => s.User == user && s != session))
        {
            older.Notify(WarpNotifyTypeCode.NOTIFY_SESSION_EXPIRED);
            older.User = null;
        }
        session.User = user;
        session.Id = (uint)random.NextInt64(1, uint.MaxValue);
        var desc = new Dictionary<string, object>
        {
            ["id"] = user.Id, ["username"] = user.Name, ["displayName"] = user.DisplayName, ["gold"] = user.Gold,
            ["mobile"] = user.Mobile, ["avatar"] = user.Avatar,
        };
        return Reply.Ok(new Dictionary<string, object> { ["sessionid"] = session.Id, ["desc"] = desc });
    }

    Reply UpdateAvatar(Session session, JsonObject request)
    {
        session.User.Avatar = Str(request, "avatar");
        return Reply.Ok();
    }

    Reply ChangePass(Session session, JsonObject request)
    {
        if (Str(request, "old_pass") != session.User.Password) return Reply.Fail();
        session.User.Password = Str(request, "new_pass");
        return Reply.Ok();
    }
}
