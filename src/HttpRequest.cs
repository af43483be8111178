using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game service's HTTP API at WebSocketClient.httpRequest. As with the other HTTP calls, the
/// request JSON travels AES-encrypted in the form field "data" and the reply is AES-encrypted JSON;
/// status 1 means success, otherwise "message" says why.
/// </summary>
public class HttpRequest
{
    public static HttpRequest Instance { get; } = new HttpRequest();

    /// <summary>
    /// Coroutine: gets the API token, which comes with the game config and the review flag. The
    /// lobby waits for the config before it logs in.
    /// </summary>
    public IEnumerator GetAPIToken()
    {
        var request = new JSONObject();
        request.AddField("api_key", Const.api_key);
        request.AddField("api_secret", Const.api_secret);
        request.AddField("client_version", Const.clientVersion);
        request.AddField("os_type", Const.osType);
        request.AddField("platform", Const.platform);
        request.AddField("device_uuid", Const.device_uuid);
        request.AddField("provider_code", Const.providerCode);

        UnityWebRequest www = UnityWebRequest.Post(WebSocketClient.httpRequest + "api-token", Form(request));
        yield return www.SendWebRequest();

        JSONObject reply = Reply(www);
        if (reply == null || reply["status"].i != 1)
        {
            LobbyCtl.Instance.dialogCtl.Show(reply == null ? "Không thể kết nối máy chủ. Vui lòng khởi động lại trò chơi." : Regex.Unescape(reply["message"].str), "ĐỒNG Ý", () =>
            {
                LobbyCtl.Instance.ReStartTheGame();
            });
            yield break;
        }
        Const.apiToken = reply["token"].str;
        LobbyCtl.Instance.IsUnderReview = reply["under_review"].b;
        LobbyCtl.Instance.GameConfig = reply["config"];
    }

    /// <summary>
    /// Coroutine: creates the account; on success saves it as the local account and logs in with
    /// it. An empty refCode sends Const.refCode.
    /// </summary>
    public IEnumerator Register(string userName, string pass, string refCode)
    {
        var request = new JSONObject();
        request.AddField("api_key", Const.api_key);
        request.AddField("token", Const.apiToken);
        request.AddField("username", userName);
        request.AddField("password", pass);
        request.AddField("ref_code", refCode.Length > 0 ? refCode : Const.refCode);
        request.AddField("device_uuid", Const.device_uuid);
        request.AddField("os_type", Const.osType);
        request.AddField("platform", Const.platform);
        request.AddField("provider_code", Const.providerCode);

        LobbyCtl.Instance.ShowLoadingIcon(true);
        UnityWebRequest www = UnityWebRequest.Post(WebSocketClient.httpRequest + "register", Form(request));
        yield return www.SendWebRequest();
        LobbyCtl.Instance.ShowLoadingIcon(false);

        JSONObject reply = Reply(www);
        if (reply == null)
        {
            LobbyCtl.Instance.dialogCtl.Show(Const.errorHappenTryAgain);
            yield break;
        }
        if (reply["status"].i != 1)
        {
            LobbyCtl.Instance.dialogCtl.Show(Regex.Unescape(reply["message"].str));
            yield break;
        }
        LobbyCtl.Instance.localSavedData["username"].str = userName;
        LobbyCtl.Instance.localSavedData["pass"].str = pass;
        LobbyCtl.Instance.SaveLocalData();
        LobbyCtl.Instance.Login();
    }

    static WWWForm Form(JSONObject request)
    {
        var form = new WWWForm();
        form.AddField("data", App.EncryptString(request.ToString(), Const.AES_KEY, Const.AES_IV));
        return form;
    }

    /// <summary>
    /// The decrypted reply, or null after a network error or an unreadable reply.
    /// </summary>
    static JSONObject Reply(UnityWebRequest www)
    {
        if (www.isNetworkError || www.isHttpError)
        {
            App.Trace("HTTP request failed: " + www.error, DebugColor.red);
            return null;
        }
        try
        {
            var reply = new JSONObject(App.DecryptString(www.downloadHandler.text, Const.AES_KEY, Const.AES_IV));
            App.Trace("HTTP reply " + reply, DebugColor.yellow);
            return reply.type == JSONObject.Type.OBJECT ? reply : null;
        }
        catch (System.Exception e)
        {
            App.Trace("HTTP reply unreadable: " + e.Message, DebugColor.red);
            return null;
        }
    }
}
