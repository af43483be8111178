/*
 * Runs the card top-up screen. On first enable it fetches the card-type config over HTTP, then
 * reorders and shows the matching tabs in the TabGroupCtl and stores each type's config under its
 * code. A socket request meanwhile fills the exchange-rate labels and the amount dropdown. DoTopUp
 * checks the serial and PIN lengths against the current tab's config and requires a chosen amount,
 * then posts a charge request and shows the server's message. Request bodies are JSON encrypted
 * with App.EncryptString and sent in a "data" form field, and responses are decrypted with
 * App.DecryptString.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class TopUpCardCtl : MonoBehaviour
{
    public GameObject popRechargeHis;
    public TabGroupCtl tabGroupCtl;
    public TextMeshProUGUI rateEle;
    public GameObject hisEle;
    public DropDownCustom dropdown;
    public TMP_InputField seriIpf;
    public TMP_InputField pinIpf;

    /// <summary>
    /// Set when the config request starts, so later enables skip both the config fetch and the rate
    /// request even if that first request failed.
    /// </summary>
    private bool isLoaded;
    /// <summary>
    /// Blocks overlapping history requests until GetRechargeHis invokes its completion callback.
    /// </summary>
    private bool rechargeIsLoading;
    /// <summary>
    /// Maps the server's code string to that card type's config object; DoTopUp reads min_pin,
    /// max_pin, min_serial and max_serial from the entry for the current tab.
    /// </summary>
    private Dictionary<string, JSONObject> configData = new Dictionary<string, JSONObject>();
    private List<GameObject> spawnedObjs = new List<GameObject>();

    private void OnEnable()
    {
        hisEle.SetActive(false);
        // Without the lobby or the socket client, the screen subscribes to nothing and requests
        // nothing.
        if (LobbyCtl.Instance == null || WebSocketClient.Ws == null)
        {
            return;
        }
        rateEle.gameObject.SetActive(false);
        popRechargeHis.SetActive(false);
        // The handler is added on each enable and removed in OnDisable, so it is attached once
        // while the screen is active.
        WebSocketClient.Ws.OnGetKoinExchangeDone += OnGetKoinExchangeDone;
        if (!isLoaded)
        {
            StartCoroutine(GetConfig());
            SocketRequest.GetKoinExchange();
        }
    }

    private void OnDisable()
    {
        if (WebSocketClient.Ws != null)
        {
            WebSocketClient.Ws.OnGetKoinExchangeDone -= OnGetKoinExchangeDone;
        }
    }

    private IEnumerator GetConfig()
    {
        isLoaded = true;
        WWWForm form = new WWWForm();
        JSONObject data_rq = new JSONObject();
        data_rq.AddField("api_key", "YOUR_API_KEY");
        App.Trace(data_rq.ToString(), DebugColor.normal);
        form.AddField("data", App.EncryptString(data_rq.ToString(), Const.AES_KEY, Const.AES_IV));
        string mUrl = WebSocketClient.outSideHttpRequest + "card-type-config";
        LobbyCtl.Instance.ShowLoadingIcon(true);
        using UnityWebRequest www = UnityWebRequest.Post(mUrl, form);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            App.Trace("Error while get recharge config " + www.error, DebugColor.red);
            LobbyCtl.Instance.ShowLoadingIcon(false);
            LobbyCtl.Instance.dialogCtl.Show("Đã xảy ra lỗi, vui lòng thử lại sau");
        }
        else
        {
            try
            {
            JSONObject result = new JSONObject(App.DecryptString(www.downloadHandler.text, Const.AES_KEY, Const.AES_IV));
            App.Trace("load topup config " + result.ToString(), DebugColor.yellow);

                // All tabs are hidden first, and only those named by the config are shown again,
                // in the config's order.
                for (int a = 0; a < tabGroupCtl.tabEleCtls.Count; a++){
                    tabGroupCtl.tabEleCtls[a].gameObject.SetActive(false);
                }
                // The first config entry becomes the start tab; an empty value list throws here
                // and ends in the catch.
                tabGroupCtl.startTab = result["value"][0]["code"].str;
                for (int a = 0; a < result["value"].Count; a++){
                    // Dictionary.Add throws on a duplicate code, which also lands in the catch.
                    configData.Add(result["value"][a]["code"].str, result["value"][a]);
                    // Tab names were stored upper-cased, so the code must match that form exactly.
                    // If it is not found, IndexOf returns -1, the indexer throws and the catch
                    // shows an error dialog.
                    int idx = tabGroupCtl.tabEleStringLs.IndexOf(result["value"][a]["code"].str);
                    tabGroupCtl.tabEleCtls[idx].transform.SetSiblingIndex(a);
                    tabGroupCtl.tabEleCtls[idx].gameObject.SetActive(true);
                }
                // Selecting the start tab here sets currentTabName to a config code, which DoTopUp
                // uses as its configData key.
                tabGroupCtl.ChangeTab(tabGroupCtl.startTab);            }
            catch(System.Exception e)
            {
                App.Trace("ERROR when load topup card config" + e.ToString(), DebugColor.red);
                LobbyCtl.Instance.dialogCtl.Show("Đã xảy ra lỗi, vui lòng thử lại sau");
            }
            // Hides the loading icon after both a successful parse and a parse failure.
            LobbyCtl.Instance.loadingIcon.SetActive(false);
        }
    }

    private void OnGetKoinExchangeDone(WarpResponseResultCode status, JSONObject data)
    {
        if (status == WarpResponseResultCode.SUCCESS)
        {
            App.Trace("Get topup reate " + data.ToString(), DebugColor.normal);
            for (int a = 0; a < data["value"].Count; a++)
            {
                // Only entries of type "card" produce a rate label and a dropdown amount; for
                // example, an entry with money 10000 adds one cloned label and the formatted 10000
                // to the dropdown.
                if (data["value"][a]["type"].str == "card")
                {
                    // Clones the inactive template under its own parent, while the template itself
                    // stays hidden.
                    TextMeshProUGUI rate = Instantiate(rateEle, rateEle.transform.parent, false);
                    rate.text = App.FormatMoney(data["value"][a]["money"].i) + "VNĐ = "
                        + App.FormatMoney(data["value"][a]["gold"].i) + " " + Const.moneyName;
                    dropdown.Add(App.FormatMoney(data["value"][a]["money"].i));
                    rate.gameObject.SetActive(true);
                }
            }
        }
    }

    public void ShowRechargeHis()
    {
        if (rechargeIsLoading)
        {
            return;
        }
        hisEle.SetActive(false);
        // Rows from the previous history load are destroyed before the list is handed to
        // GetRechargeHis again.
        for (int a = 0; a < spawnedObjs.Count; a++) {
            Destroy(spawnedObjs[a]);
        }
        spawnedObjs.Clear();
        rechargeIsLoading = true;
        LobbyCtl.Instance.GetRechargeHis(hisEle, spawnedObjs, () => {
            rechargeIsLoading = false;
        });
    }

    public void DoTopUp(){
        if (seriIpf.text.Length == 0 || pinIpf.text.Length == 0){
            LobbyCtl.Instance.dialogCtl.Show("Vui lòng nhập đầy đủ seri, mã thẻ.");
            return;
        }
        // Both limits are inclusive; for example, with min_pin 12 and max_pin 15, a 13-character
        // PIN passes.
        if (pinIpf.text.Length < configData[tabGroupCtl.currentTabName]["min_pin"].i || pinIpf.text.Length > configData[tabGroupCtl.currentTabName]["max_pin"].i){
            LobbyCtl.Instance.dialogCtl.Show("Mã thẻ sai định dạng.");
            return;
        }
        if (seriIpf.text.Length < configData[tabGroupCtl.currentTabName]["min_serial"].i || seriIpf.text.Length > configData[tabGroupCtl.currentTabName]["max_serial"].i){
            LobbyCtl.Instance.dialogCtl.Show("Seri sai định dạng.");
            return;
        }
        // A dropdown value of "none" means no amount was chosen.
        if (dropdown.Value == "none"){
            LobbyCtl.Instance.dialogCtl.Show("Vui lòng chọn mệnh giá thẻ.");
            return;
        }
        StartCoroutine(_TopUp());
    }

    private IEnumerator _TopUp(){
        WWWForm form = new WWWForm();
        JSONObject data_rq = new JSONObject();
        data_rq.AddField("api_key", "YOUR_API_KEY");
        data_rq.AddField("user_id", LobbyCtl.Instance.me.id.ToString());
        data_rq.AddField("serial", seriIpf.text);
        data_rq.AddField("pin", pinIpf.text);
        // The card type sent is the current tab name, the same key used for the config lookup in
        // DoTopUp.
        data_rq.AddField("type", tabGroupCtl.currentTabName);
        // Strips '.' characters from the selected amount text before sending it.
        data_rq.AddField("money", dropdown.Value.Replace(".", string.Empty));
        data_rq.AddField("provider_code", Const.providerCode);
        data_rq.AddField("platform", Const.platform);
        form.AddField("data", App.EncryptString(data_rq.ToString(), Const.AES_KEY, Const.AES_IV));
        string mUrl = WebSocketClient.outSideHttpRequest + "card-charge";
        LobbyCtl.Instance.ShowLoadingIcon(true);
        using UnityWebRequest www = UnityWebRequest.Post(mUrl, form);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            App.Trace(www.error);
            LobbyCtl.Instance.ShowLoadingIcon(false);
            LobbyCtl.Instance.dialogCtl.Show("Đã xảy ra lỗi. Vui lòng thử lại sau!");
        }
        else
        {
            LobbyCtl.Instance.ShowLoadingIcon(false);
            try
            {
                JSONObject result = new JSONObject(App.DecryptString(www.downloadHandler.text, Const.AES_KEY, Const.AES_IV));
                LobbyCtl.Instance.dialogCtl.Show(Regex.Unescape(result["message"].str));
            }
            catch (System.Exception e)
            {
                App.Trace("Error when topup " + e.ToString(), DebugColor.red);
                LobbyCtl.Instance.dialogCtl.Show("Đã xảy ra lỗi. Vui lòng thử lại sau!");
            }
        }
    }
}
