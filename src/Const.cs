/*
 * Holds process-wide static settings: credentials, device and platform info read when the class
 * initialises, a template for saved player data, DLC download settings and the room the player is
 * in. The egg-break requests pass AES_KEY and AES_IV to App.EncryptString and App.DecryptString.
 * The trailing strings are Vietnamese messages shown to the player.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class Const {

    public static string            api_key         = "YOUR_API_KEY";
    public static string            api_secret      = "YOUR_API_SECRET";
    /// <summary>
    /// Version, model and device id are read once, when the class is first used.
    /// </summary>
    public static string            clientVersion   = Application.version;
    public static int               osType          = 2;
    public static string            platform        = "Android";
    public static string            model           = SystemInfo.deviceModel;
    public static  string            device_uuid     = SystemInfo.deviceUniqueIdentifier;
    public static string            osVersion       = "Unkown";
    public static string            refCode         = string.Empty;
    public static string            hotline         = "!?";
    public static string            providerCode    = "eLimS";
    public static string            fanpageLink     = "https://www.google.com.vn/";

    public static string            gameName        = "SAY2";
    public static string            moneyName       = "GOLD";
    
    public static string            apiToken;
    /// <summary>
    /// The key bytes are the ASCII encoding of the string, one byte per character.
    /// </summary>
    internal static byte[]          AES_KEY         = Encoding.ASCII.GetBytes ("AES_KEY_PLACEHOLDER_0123456789AB");
    /// <summary>
    /// A 16-byte array passed alongside AES_KEY to every encrypt and decrypt call in the egg-break
    /// code.
    /// </summary>
    internal static byte[]          AES_IV          = new byte[16];
    /// <summary>
    /// JSON template of saved player data: credentials, sound toggles, login type, social ids and
    /// ad counters.
    /// </summary>
    public static string            SAVED_DATA_MODEL = "{\"username\":\"\",\"pass\":\"\",\"sound_bg\":true,\"sound_fx\":true,\"login_type\":\"nor\",\"fb_id\":\"faceBookId\",\"fb_token\":\"faceBookToken\",\"ads\":{\"video_count\":0,\"banner_count\":0,\"lats_day\":\"\"}};";
    public static string            DEFAULT_CONFIG  = string.Empty;

    /// <summary>
    /// Shared current-room state that other components can read and replace.
    /// </summary>
    public static JSONObject                currentRoom     = null;
    public static List<RoomSlot>            currentRoomList = null;

    public static bool  loadData    = true;
    public static string loadDataUrl = "https://game.example/slot_dlc_20190403/";
    /// <summary>
    /// iOS and Android use persistentDataPath; every other platform uses dataPath, and "/DLC/" is
    /// appended in both cases.
    /// </summary>
    public static string loadDataPath = (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android? Application.persistentDataPath : Application.dataPath) + "/DLC/";

    /// <summary>
    /// Player-facing Vietnamese text, kept here so dialogs can reuse it.
    /// </summary>
    public static string canNotDoUltilEndMatch = "Không thể thực hiện thao tác khi chưa hết ván chơi.";
    public static string notEnoughMoneyToHide = "Không đủ tiền để giấu.";
    public static string notEnoughMoneyToJoin = "Không đủ tiền để tham gia.";
    public static string hideSuccess = "Giấu thành công.";
    public static string delSuccess = "Xóa thành công.";
    public static string canNotFindOtherPlayer = "Không tìm thấy đối thủ. Vui lòng thử lại sau.";
    public static string errorHappenTryAgain = "Đã xảy ra lỗi. Vui lòng thử lại sau.";
}
