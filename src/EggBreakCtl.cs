/*
 * Runs an egg-breaking minigame. Enabling it clears earlier buttons and resets the eggs, then
 * fetches an encrypted config. The config builds radio-style provider and card-value buttons that
 * set currentTelco and currentValue. Break checks gold and a 15-second cooldown, then posts the
 * encrypted choice. The decrypted status decides which egg animation and dialog follow. A NewTurn
 * coroutine resets all eggs ten seconds after each answer.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using Object = UnityEngine.Object;
using UnityEngine.Networking;

public class EggBreakCtl : MonoBehaviour {
    public Animator []  anim;
    public TextMeshProUGUI [] moneyTexts;
    public GameObject [] eggBreakCard;
    public TelcoCtl telColEle;
    public TelcoCtl valueEle;
    public Sprite []    telcoSprts;

    /// <summary>
    /// Option components, kept so a click can switch off the highlight on every sibling.
    /// </summary>
    System.Collections.Generic.List<TelcoCtl> telcoList = new System.Collections.Generic.List<TelcoCtl>();
    System.Collections.Generic.List<TelcoCtl> valueList = new System.Collections.Generic.List<TelcoCtl>();
    /// <summary>
    /// The pending reset coroutine, kept so a new answer or a disable can stop it.
    /// </summary>
    IEnumerator             waitForNewTurnThread;

    /// <summary>
    /// Set by the value and provider button handlers; Break sends whatever is selected.
    /// </summary>
    long                    currentValue;
    string                  currentTelco = string.Empty;
    /// <summary>
    /// Every cloned button, destroyed on the next enable so reopening does not duplicate options.
    /// </summary>
    System.Collections.Generic.List<GameObject> spawnedGojs = new System.Collections.Generic.List<GameObject>();

    /// <summary>
    /// Whole seconds of the last accepted Break. It starts at 0, so the first attempt always passes
    /// the cooldown.
    /// </summary>
    long time;

    void OnEnable () {
        if (LobbyCtl.Instance == null)
            return;
        for (int i = 0; i < spawnedGojs.Count; i++)
        {
            Destroy(spawnedGojs[i]);
        }
        spawnedGojs.Clear();
        
        telcoList.Clear();
        valueList.Clear();
        for (int i = 0; i < anim.Length; i++)
        {
            anim[i].Play("Nor");
            moneyTexts[i].gameObject.SetActive(false);
            eggBreakCard[i].SetActive(false);
        }
        
        telColEle.gameObject.SetActive(false);
        valueEle.gameObject.SetActive(false);
        StartCoroutine (_GetConfig ());
    }
    private void OnDisable () {
        if (waitForNewTurnThread != null) {
            StopCoroutine (waitForNewTurnThread);
        }
    }

    public void Break (int type) {
        // The gold check runs before the cooldown check, so failing it does not start the
        // cooldown.
        if (currentValue > LobbyCtl.Instance.me.gold) {
            LobbyCtl.Instance.dialogCtl.Show ("Bạn không đủ " + App.FormatMoney (currentValue) + " " + Const.moneyName + " để mở.", "ĐỒNG Ý");
            return;
        }
        System.DateTime time = System.DateTime.Now;
        // Ticks divided by TicksPerSecond give whole seconds.
        long currentTime = time.Ticks / System.TimeSpan.TicksPerSecond;
        // If the last attempt was at 100 and now is 106, the dialog asks the player to wait 15 -
        // 106 + 100 = 9 seconds.
        if (currentTime - this.time < 15) {
            LobbyCtl.Instance.dialogCtl.Show ("Vui lòng chờ " + (15 - currentTime + this.time) + " giây nữa để tới lượt mở tiếp theo.", "ĐỒNG Ý");
            return;
        }
        // The timestamp is stored before the request finishes, so failed requests still start the
        // cooldown.
        this.time = currentTime;
        StartCoroutine (ExchangeOnServer (currentValue, currentTelco, type));
    }

    /// <summary>
    /// The request carries the api key, user id, gold and provider. eggId stays local and only
    /// picks the egg to animate.
    /// </summary>
    IEnumerator ExchangeOnServer (long gold, string provider, int eggId) {
        WWWForm form = new WWWForm ();
        var data_rq = new JSONObject ();
        data_rq.AddField ("api_key", "YOUR_API_KEY");
        data_rq.AddField ("user_id", LobbyCtl.Instance.me.id);
        data_rq.AddField ("gold", gold);
        data_rq.AddField ("provider", provider);

        // The whole JSON is encrypted and sent as one "data" form field.
        form.AddField ("data", App.EncryptString (data_rq.ToString (), Const.AES_KEY, Const.AES_IV));
        using UnityWebRequest www = UnityWebRequest.Post (WebSocketClient.outSideHttpRequest + "dap-trung", form);
        yield return www.SendWebRequest ();
        // A network or HTTP error shows a generic dialog and leaves the eggs unchanged.
        if (www.isNetworkError || www.isHttpError) {
            App.Trace ("Error when exchange on server " + www.error, DebugColor.red);
            LobbyCtl.Instance.dialogCtl.Show ("Đã xảy ra lỗi. Vui lòng thử lại sau", "ĐỒNG Ý");
            yield break;
        }

        try {
            // The body is decrypted before parsing; a decrypt or parse failure goes to the catch
            // below.
            JSONObject data = new JSONObject (App.DecryptString (www.downloadHandler.text, Const.AES_KEY, Const.AES_IV), -2, false, false);

            App.Trace ("OPEN EGG DATA = " + data, DebugColor.y);
            // A status below 1 shows the server message. A status of 1 breaks the egg and shows
            // the card with that message. Any higher status breaks the egg and shows the "change"
            // amount. Both break effects wait 2 seconds.
            if (data["status"].i < 1)
            {
                LobbyCtl.Instance.dialogCtl.Show (Regex.Unescape (data["message"].str), "ĐỒNG Ý");
            }
            else if (data["status"].i == 1) {
                anim[eggId].Play ("EggBreak");
                StartCoroutine (EggBreakFx (eggId, 2, Regex.Unescape (data["message"].str)));
            }
            else {
                anim[eggId].Play ("EggBreak");
                StartCoroutine (EggBreakFailFx (eggId, 2, int.Parse (data["change"].str)));
            }

            // Any earlier reset is stopped, so the eggs reset 10 seconds after the latest answer.
            if (waitForNewTurnThread != null) {
                StopCoroutine (waitForNewTurnThread);
            }
            waitForNewTurnThread = NewTurn (10);
            StartCoroutine (waitForNewTurnThread);
        } catch (System.Exception error) {
            Debug.LogError ("[Error] when exchange " + error);
            LobbyCtl.Instance.dialogCtl.Show ("Đã xảy ra lỗi. Vui lòng thử lại sau", "ĐỒNG Ý");
        }
    }

    /// <summary>
    /// Returns every egg to its idle state and hides its texts and cards.
    /// </summary>
    IEnumerator NewTurn (int waitFor) {
        yield return new WaitForSeconds (waitFor);
        for (int i = 0; i < anim.Length; i++) {
            anim[i].Play ("Nor");
            moneyTexts[i].gameObject.SetActive (false);
            eggBreakCard[i].SetActive (false);
        }
    }

    IEnumerator EggBreakFx (int eggId, float waitFor, string mess) {
        yield return new WaitForSeconds (waitFor);
        // The card grows from half size with an overshoot, and the dialog opens only after the
        // tween ends.
        eggBreakCard[eggId].transform.localScale = 0.5f * Vector2.one;
        eggBreakCard[eggId].gameObject.SetActive (true);

        eggBreakCard[eggId].transform.DOScale (1, 0.5f).SetEase (Ease.OutBack).OnComplete (() => {
            LobbyCtl.Instance.dialogCtl.Show (mess, "ĐỒNG Ý");
        });
    }

    IEnumerator EggBreakFailFx (int eggId, float waitFor, long value) {
        yield return new WaitForSeconds (waitFor);
        // Shows the returned amount above the broken egg, growing from three quarters of its size.
        moneyTexts[eggId].text = App.FormatMoney (value);
        moneyTexts[eggId].transform.localScale = 0.75f * Vector2.one;
        moneyTexts[eggId].gameObject.SetActive (true);

        moneyTexts[eggId].transform.DOScale (1, 0.5f).SetEase (Ease.OutBack);
    }

    /// <summary>
    /// Shows the loading icon, posts an encrypted request with only the api key, and builds the
    /// option buttons from the "provider" and "card" arrays. The icon is hidden on both the error
    /// path and the success path.
    /// </summary>
    IEnumerator _GetConfig () {
        LobbyCtl.Instance.loadingIcon.SetActive(true);
        WWWForm form = new WWWForm ();
        var data_rq = new JSONObject ();
        data_rq.AddField ("api_key", "YOUR_API_KEY");
        form.AddField ("data", App.EncryptString (data_rq.ToString (), Const.AES_KEY, Const.AES_IV));
        using UnityWebRequest www = UnityWebRequest.Post (WebSocketClient.outSideHttpRequest + "dap-trung/get-config", form);
        yield return www.SendWebRequest ();
        if (www.isNetworkError || www.isHttpError) {
            LobbyCtl.Instance.loadingIcon.SetActive(false);
            yield break;
        }
        JSONObject data = new JSONObject (App.DecryptString (www.downloadHandler.text, Const.AES_KEY, Const.AES_IV), -2, false, false);
        App.Trace (data.ToString (), DebugColor.yellow);
        try {
            // A provider failure stops only this loop; the card loop still runs.
            for (int i = 0; i < data["provider"].Count; i++) {
                var goj = Instantiate (telColEle, telColEle.transform.parent, false);
                goj.Code = data["provider"][i]["code"].str;
                telcoList.Add (goj);

                Button b = goj.gameObject.GetComponent<Button>();
                for (int j = 0; j < telcoSprts.Length; j++)
                {
                    // A case-insensitive substring match, so code "ab" takes the first sprite
                    // whose name contains "AB".
                    if(telcoSprts[j].name.ToUpper().Contains(goj.Code.ToUpper()))
                    {
                        b.image.sprite = telcoSprts[j];
                        break;
                    }
                }

                // Radio behaviour: hide every provider highlight, then show this one and remember
                // its code.
                b.onClick.AddListener (() => {
                    for (int k = 0; k < telcoList.Count; k++) {
                        telcoList[k].img.gameObject.SetActive (false);
                    }
                    goj.img.gameObject.SetActive (true);
                    currentTelco = goj.Code;
                });
                spawnedGojs.Add(goj.gameObject);
                goj.gameObject.SetActive(true);
            }
        } catch (System.Exception error) {
            App.Trace ("Error when Instantiate exchange config : " + error, DebugColor.normal);
        }
        // Preselects the first provider so currentTelco is never left empty when providers exist.
        if (telcoList.Count > 0) telcoList[0].gameObject.GetComponent<Button> ().onClick.Invoke ();

        try {
            for (int i = 0; i < data["card"].Count; i++) {
                var goj = Instantiate (valueEle, valueEle.transform.parent, false);
                // Gold arrives as a string and is parsed to long; a bad value ends the loop
                // through the catch.
                goj.Cost = long.Parse (data["card"][i]["gold"].str);
                valueList.Add (goj);
                goj.valueText.text = App.FormatMoney (goj.Cost);
                goj.img.gameObject.SetActive (false);
                goj.gameObject.GetComponent<Button> ().onClick.AddListener (() => {
                    for (int k = 0; k < valueList.Count; k++) {
                        valueList[k].img.gameObject.SetActive (false);
                    }
                    goj.img.gameObject.SetActive (true);
                    currentValue = goj.Cost;
                });
                spawnedGojs.Add(goj.gameObject);
                goj.gameObject.SetActive(true);
            }

            // Preselects the first card value, which sets currentValue.
            valueList[0].gameObject.GetComponent<Button> ().onClick.Invoke ();
        } catch (System.Exception error) {
            Debug.LogError ("Error when Instantiate exchange config : " + error);
        }

        LobbyCtl.Instance.loadingIcon.SetActive(false);
    }

}
