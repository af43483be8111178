using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

/// <summary>
/// The lobby scene's controller: the local data, the logged-in player and their gold, the shared
/// pop-ups, and the start (game config from the HTTP API, then the socket login).
/// </summary>
public class LobbyCtl : MonoBehaviour
{
    const string SAVED_DATA_KEY = "saved_data";
    /// <summary>
    /// Jackpot sizes of the three stakes, for FakePot.
    /// </summary>
    static readonly int[] potBase = { 500000, 5000000, 50000000 };

    public static LobbyCtl Instance { get; private set; }

    [Header("--- POPUP ---")]
    public DialogCtl dialogCtl;
    public FeedBackCtl feedBackCtl;
    public RegCtl regCtl;
    public UserInfoCtl userInfoCtl;
    public AllPotCtl allPotCtl;
    public NotifyAllCtl notifyAllCtl;
    public Transform popUpTargetPos;
    public GameObject loadingIcon;

    [Header("--- LOBBY ---")]
    public TextMeshProUGUI txtUserName;
    public TextMeshProUGUI txtUserGold;
    [Tooltip("unread messages, hidden at 0")]
    public TextMeshProUGUI txtUnreadMessage;
    [Tooltip("the mini-game buttons, hidden while a mini-game is open")]
    public GameObject miniGameGroup;
    public TaiXiuOnMiniGameGroup taiXiuOnMiniGameGroup;
    public GameObject bannerGoj;
    [Tooltip("lobby music")]
    public AudioSource sounds;
    [Tooltip("0: normal | 1: dark, tint while the slot data downloads")]
    public Color[] colors;

    /// <summary>
    /// Null until HttpRequest.GetAPIToken has it.
    /// </summary>
    public JSONObject GameConfig { get; set; }
    public bool IsUnderReview { get; set; }
    public string CurrPlayerPos { get; set; } = "Lobby";

    [HideInInspector] public JSONObject localSavedData;
    [HideInInspector] public UserSortData me;
    [HideInInspector] public AssetBundle[] dataLoaded = new AssetBundle[1];
    [HideInInspector] public bool dataIsLoading;

    public delegate void UserGoldChange(long gold);
    public event UserGoldChange OnUserGoldChange;

    readonly List<int> potValues = new List<int>();

    void Awake()
    {
        Instance = this;
        localSavedData = new JSONObject(PlayerPrefs.GetString(SAVED_DATA_KEY, Const.SAVED_DATA_MODEL));
    }

    public void SaveLocalData()
    {
        PlayerPrefs.SetString(SAVED_DATA_KEY, localSavedData.Print());
        PlayerPrefs.Save();
    }

    void Start()
    {
        if (localSavedData["sound_bg"].b) sounds.Play();
        FakePot();
        StartCoroutine(StartUp());
    }

    /// <summary>
    /// Waits for the game config that HttpRequest.GetAPIToken (started by WebSocketClient) brings,
    /// then logs in with the saved account, or asks for a new one when there is none.
    /// </summary>
    IEnumerator StartUp()
    {
        ShowLoadingIcon(true);
        while (GameConfig == null) yield return null;
        ShowLoadingIcon(false);
        // the banners come from the config
        bannerGoj.SetActive(true);

        if (localSavedData["username"].str.Length == 0) regCtl.Show();
        else Login();
    }

    /// <summary>
    /// Connects if needed and logs in with the account in the local data.
    /// </summary>
    public void Login()
    {
        ShowLoadingIcon(true);
        WebSocketClient.Ws.StartConnect(() =>
        {
            WebSocketClient.Ws.OnLoginDone -= OnLoginDone;
            WebSocketClient.Ws.OnLoginDone += OnLoginDone;
            WebSocketClient.Ws.Send(WarpRequestTypeCode.AUTH, new ZenDictionary
            {
                { "username", localSavedData["username"].str },
                { "password", localSavedData["pass"].str },
                { "client_version", Const.clientVersion },
                { "os_type", Const.osType },
                { "platform", Const.platform },
                { "model", Const.model },
                { "device_uuid", Const.device_uuid },
                { "os_version", Const.osVersion },
                { "provider_code", Const.providerCode },
                { "token", Const.apiToken }
            }.ToStream(), () =>
            {
                ShowLoadingIcon(false);
                dialogCtl.Show("Mất kết nối. Vui lòng khởi động lại trò chơi.", "ĐỒNG Ý", ReStartTheGame);
            });
        });
    }

    void OnLoginDone(WarpResponseResultCode status, RootUserData data, string desc)
    {
        ShowLoadingIcon(false);
        if (status != WarpResponseResultCode.SUCCESS)
        {
            dialogCtl.Show(desc ?? "Đăng nhập thất bại. Mã lỗi (" + status + ")");
            return;
        }
        WebSocketClient.Ws.OnLoginDone -= OnLoginDone;

        WebSocketClient.Ws.sessionId = (int)data.sessionid;
        me = new UserSortData
        {
            id = data.desc.id,
            userName = data.desc.username,
            gold = data.desc.gold,
            mobile = data.desc.mobile ?? string.Empty,
            avatar = data.desc.avatar
        };
        txtUserName.text = data.desc.displayName;
        OnUserGoldChanging(me.gold);
        if (regCtl.gameObject.activeSelf) regCtl.gameObject.SetActive(false);

        WebSocketClient.Ws.OnNotifyAll -= OnNotifyAll;
        WebSocketClient.Ws.OnNotifyAll += OnNotifyAll;
        WebSocketClient.Ws.OnUpdatedMoneyDone -= OnUpdatedMoney;
        WebSocketClient.Ws.OnUpdatedMoneyDone += OnUpdatedMoney;
        WebSocketClient.Ws.OnGetMessagesDone -= OnGetMessage;
        WebSocketClient.Ws.OnGetMessagesDone += OnGetMessage;
        taiXiuOnMiniGameGroup.StartListen();
    }

    void OnNotifyAll(JSONObject data)
    {
        notifyAllCtl.Show(data, 0);
    }

    /// <summary>
    /// Sets the payload's gold after waitFor seconds (a Tài Xỉu result waits for its dice).
    /// </summary>
    void OnUpdatedMoney(JSONObject data, bool isChangeMoneyOnly, float waitFor)
    {
        if (!data.HasField("gold")) return;
        StartCoroutine(SetGoldAfter(data["gold"].i, waitFor));
    }

    IEnumerator SetGoldAfter(long gold, float waitFor)
    {
        if (waitFor > 0) yield return new WaitForSeconds(waitFor);
        OnUserGoldChanging(gold);
    }

    /// <summary>
    /// The player's gold is now gold: kept in me, shown in the lobby and told to OnUserGoldChange.
    /// </summary>
    public void OnUserGoldChanging(long gold)
    {
        me.gold = gold;
        txtUserGold.text = App.FormatMoney(gold);
        if (OnUserGoldChange != null) OnUserGoldChange(gold);
    }

    /// <summary>
    /// Shows how many of the inbox messages are unread (status other than 1).
    /// </summary>
    public void OnGetMessage(JSONObject data)
    {
        int unread = 0;
        for (int i = 0; i < data["messages"].Count; i++)
        {
            if (data["messages"][i]["status"].i != 1) unread++;
        }
        txtUnreadMessage.text = unread.ToString();
        txtUnreadMessage.gameObject.SetActive(unread > 0);
    }

    /// <summary>
    /// Loads the player's card top-ups and adds a clone of rowTemplate to rows for each (texts:
    /// time, card type, serial, pin, amount, status); done runs at the end, also after an error.
    /// </summary>
    public void GetRechargeHis(GameObject rowTemplate, List<GameObject> rows, System.Action done)
    {
        StartCoroutine(_GetRechargeHis(rowTemplate, rows, done));
    }

    IEnumerator _GetRechargeHis(GameObject rowTemplate, List<GameObject> rows, System.Action done)
    {
        var request = new JSONObject();
        request.AddField("api_key", Const.api_key);
        request.AddField("user_id", me.id.ToString());
        request.AddField("page", 1);
        request.AddField("limit", 20);
        var form = new WWWForm();
        form.AddField("data", App.EncryptString(request.ToString(), Const.AES_KEY, Const.AES_IV));

        ShowLoadingIcon(true);
        UnityWebRequest www = UnityWebRequest.Post(WebSocketClient.outSideHttpRequest + "card-charge/history", form);
        yield return www.SendWebRequest();
        ShowLoadingIcon(false);

        if (www.isNetworkError || www.isHttpError)
        {
            App.Trace("Error when load recharge his: " + www.error, DebugColor.red);
            dialogCtl.Show(Const.errorHappenTryAgain);
            done();
            yield break;
        }
        try
        {
            var res = new JSONObject(App.DecryptString(www.downloadHandler.text, Const.AES_KEY, Const.AES_IV));
            if (res["status"].i != 1)
            {
                dialogCtl.Show(Regex.Unescape(res["message"].str));
            }
            else
            {
                for (int i = 0; i < res["data"].Count; i++)
                {
                    JSONObject entry = res["data"][i];
                    GameObject row = Instantiate(rowTemplate, rowTemplate.transform.parent, false);
                    TextMeshProUGUI[] texts = row.GetComponentsInChildren<TextMeshProUGUI>();
                    texts[0].text = entry["datetime"].str;
                    texts[1].text = entry["type"].str;
                    texts[2].text = entry["serial"].str;
                    texts[3].text = entry["pin"].str;
                    texts[4].text = App.FormatMoney(entry["money"].i);
                    texts[5].text = Regex.Unescape(entry["message"].str);
                    rows.Add(row);
                    row.SetActive(true);
                }
            }
        }
        catch (System.Exception e)
        {
            App.Trace("Error when load recharge his: " + e, DebugColor.red);
            dialogCtl.Show(Const.errorHappenTryAgain);
        }
        done();
    }

    public void ShowLoadingIcon(bool show)
    {
        loadingIcon.SetActive(show);
    }

    /// <summary>
    /// Shows the mini-game buttons again when a mini-game closes.
    /// </summary>
    public void SetMiniGroupBtnActive()
    {
        miniGameGroup.SetActive(true);
    }

    public void ReStartTheGame()
    {
        WebSocketClient.Ws.CloseSocket();
        SceneManager.LoadScene("Loading", LoadSceneMode.Single);
    }

    /// <summary>
    /// Nine made-up jackpots, 3 games × 3 stakes (index game * 3 + stake): the first call draws
    /// them, each later call grows them a little.
    /// </summary>
    public void FakePot()
    {
        if (potValues.Count == 0)
        {
            for (int i = 0; i < 9; i++) potValues.Add(potBase[i % 3] + Random.Range(0, potBase[i % 3] / 2));
            return;
        }
        for (int i = 0; i < 9; i++) potValues[i] += Random.Range(0, potBase[i % 3] / 100);
    }

    /// <summary>
    /// Lobby button: the player's profile.
    /// </summary>
    public void ShowUserInfo()
    {
        userInfoCtl.Show(me);
    }

    /// <summary>
    /// Lobby button: the jackpots of all games.
    /// </summary>
    public void ShowAllPot()
    {
        FakePot();
        allPotCtl.Show(potValues);
    }

    [Header("--- SLOT ---")]
    [Tooltip("the slot data's download: 0: progress bar (its parent shows meanwhile) | 1: the slot button, tinted meanwhile")]
    public UnityEngine.UI.Image[] slotLoadImgs;
    [Tooltip("the slot data's download: 0: percent | 1: time")]
    public TextMeshProUGUI[] slotLoadTxts;

    /// <summary>
    /// Lobby button: the slot game. Asks for its rooms, joins the first, fetches its data when
    /// Const.loadData (once: the file is cached), then opens the "Game1" scene over the lobby.
    /// </summary>
    public void OpenSlot()
    {
        if (CurrPlayerPos == "Lobby") StartCoroutine(_OpenSlot());
    }

    IEnumerator _OpenSlot()
    {
        CurrPlayerPos = "Game1";
        ShowLoadingIcon(true);
        Const.currentRoom = null;
        bool failed = false;
        WebSocketClient.GetRoomsDelegate onRooms = (status, rooms) =>
        {
            Const.currentRoomList = rooms;
            failed = status != WarpResponseResultCode.SUCCESS;
            if (!failed) SocketRequest.JoinRoom(1, 100);
        };
        WebSocketClient.JoinRoomDoneDelegate onJoin = (status, room) =>
        {
            failed = status != WarpResponseResultCode.SUCCESS;
            if (!failed) Const.currentRoom = room;
        };
        WebSocketClient.Ws.OnGetRoomsDone += onRooms;
        WebSocketClient.Ws.OnJoinRoomDone += onJoin;
        WebSocketClient.Ws.Send(WarpRequestTypeCode.GET_ROOMS, null, () => failed = true);
        while (Const.currentRoom == null && !failed) yield return null;
        WebSocketClient.Ws.OnGetRoomsDone -= onRooms;
        WebSocketClient.Ws.OnJoinRoomDone -= onJoin;
        ShowLoadingIcon(false);
        if (!failed && Const.loadData)
        {
            yield return LoadingCtl.LoadAssetBundle("game1", slotLoadImgs[0], slotLoadImgs[1], slotLoadTxts[0], slotLoadTxts[1]);
            dataLoaded[0] = AssetBundle.LoadFromFile(Const.loadDataPath + "game1.dlc");
            failed = dataLoaded[0] == null;
        }
        if (failed)
        {
            CurrPlayerPos = "Lobby";
            dialogCtl.Show(Const.errorHappenTryAgain);
            yield break;
        }
        yield return SceneManager.LoadSceneAsync("Game1", LoadSceneMode.Additive);
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("Game1"));
        sounds.Stop();
    }
}
