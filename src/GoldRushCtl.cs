/*
 * Runs a two-mode coin minigame panel in which the player either digs, opening slots against
 * another player's hidden set, or hides, picking up to five slots and staking them. Actions go out
 * as SocketRequest calls, and results come back through WebSocketClient events into
 * OnMinigameResponse, which dispatches on the response's type field. Animated outcomes then play
 * in coroutines. currState blocks stake changes and closing during a dig match, and isOpening
 * blocks new dig requests while a result animates. The history list and the hidden-set list share
 * spawnedObjs, so showing either one destroys the other's rows. Listeners are added in OnEnable
 * and removed only when a USER_QUIT response arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GoldRushCtl : MonoBehaviour
{
    /// <summary>
    /// Popups addressed by index throughout; index 6 holds the list of the player's own hidden
    /// sets, shown by OnHideHistory.
    /// </summary>
    [Header("=== POP ===")]
    [Tooltip("0: popHis|1: popHelp|2: popFind1|3: popFind2|4: popFind3|5: popGamePlay")]
    public GameObject[] popGojs;

    /// <summary>
    /// Stake highlights, one per betList entry and in the same order; ChangeBet keeps exactly one
    /// of them active.
    /// </summary>
    [Tooltip("0: 100|1: 1k| 2: P10k")]
    public GameObject[] btnBetAct;

    [Header("=== TEXT ===")]
    public TextMeshProUGUI rsText;
    public TextMeshProUGUI rsGoldText;    
    public TextMeshProUGUI rsGoldText2;
    public TextMeshProUGUI remainText;
    public TextMeshProUGUI timeCountText;
    public TextMeshProUGUI[] userName;

    [Header("=== OTHER ===")]
    public GameObject hisEle;
    public GameObject hideHisEle;
    [Tooltip("show 2 players when match found")]
    public GameObject[] playerObjs;
    public GameObject[] rushTrueObjs;
    public GameObject[] rushFailObjs;

    public Button[] rushBtns;
    public Image[] rushFinalAnimImage;
    public Sprite[] rushFinalAnimSprts;
    public Sprite[] rushBtnSprts;
    public GameObject btnHide;
    public Transform body;

    /// <summary>
    /// Set to playing only by _FindMatch, and back to end by CancelFindMatch, SetForNewMatch and
    /// OnEnable.
    /// </summary>
    private GoldRushState currState = GoldRushState.end;
    private GoldRushPlayType playType = GoldRushPlayType.rush;
    /// <summary>
    /// Index into betList and btnBetAct, used for the request stake, the per-hit reward and the
    /// end-of-match payout.
    /// </summary>
    private int currentBetIndex;
    /// <summary>
    /// Taken from the server's remain_rush on each RUSH_ONE reply; zero triggers the end-of-match
    /// summary in _ChooseThis.
    /// </summary>
    private int remainRushAmount;
    private int timeRemainAmount;
    /// <summary>
    /// Hits in the current dig match, counted locally in _ChooseThis and reset to zero by
    /// PrepareForNewmatch in dig mode.
    /// </summary>
    private int totalTrueRushAmount;
    /// <summary>
    /// Rows cloned from hisEle or hideHisEle; both history views destroy and rebuild this list, so
    /// only one view's rows exist at a time.
    /// </summary>
    private List<GameObject> spawnedObjs = new List<GameObject>();
    /// <summary>
    /// Stakes per tier; for example, index 1 stakes 5000, and each hit shows 0.2 × 5000 = 1000.
    /// </summary>
    private int[] betList = new int[] { 500, 5000, 50000 };
    /// <summary>
    /// 1-based slot numbers chosen in hide mode, capped at five by ChooseThis and sent as-is by
    /// Hide.
    /// </summary>
    private List<int> hideList = new List<int>();

    /// <summary>
    /// True while _ChooseThis animates a result, so ChooseThis sends no further dig request until
    /// it finishes.
    /// </summary>
    private bool isOpening;
    /// <summary>
    /// Handle for the running TimeCountDown, kept so a restart or match end can stop that same
    /// coroutine.
    /// </summary>
    IEnumerator countDounwThread;
    IEnumerator rsGoldText2Thread;

    #region UNITY_FUNC
    /// <summary>
    /// Hides every popup, both history row templates and the panel itself at startup, then centres
    /// both result texts.
    /// </summary>
    private void Start() {
        // without find match
        for (int i = 0; i < popGojs.Length; i++) {
            popGojs[i].SetActive(false);
        }
        hisEle.SetActive(false);
        hideHisEle.SetActive(false);
        this.gameObject.SetActive(false);

        rsGoldText.transform.localPosition = rsGoldText2.transform.localPosition = Vector2.zero;
    }
    
    /// <summary>
    /// Resets the view whenever the panel is shown, opens the stake picker and subscribes to game
    /// messages; without a lobby instance it stops after the reset.
    /// </summary>
    private void OnEnable() {
        // with find match
        rsGoldText.gameObject.SetActive(false);
        rsGoldText2.gameObject.SetActive(false);

        for (int i = 0; i < popGojs.Length; i++) {
            popGojs[i].SetActive(false);
        }

        hisEle.SetActive(false);
        currState = GoldRushState.end;
        // Runs after currState is set to end, so the playing check in ChangeBet cannot block this
        // reset to the first stake.
        ChangeBet(0);
        
        if(LobbyCtl.Instance == null) {
            return;
        }

        // Moves the popup container two levels up, so that every popup sitting under it lands at
        // the lobby's popup anchor.
        popGojs[2].transform.parent.parent.position = LobbyCtl.Instance.popUpTargetPos.position;
        popGojs[2].SetActive(true);

        AddListener();
        SocketRequest.MINI_Sub(LobbyId.MINI_GOLDRUSH, 0, 1, null);
    }
    #endregion UNITY_FUNC

    #region VIEW_FUNC
    public void ShowHelp() {
        popGojs[1].transform.position = LobbyCtl.Instance.popUpTargetPos.position;
        popGojs[1].SetActive(true);
    }

    /// <summary>
    /// Only sends the request; the rows are built in OnUserHistory when the reply arrives.
    /// </summary>
    public void ShowHis() {
        SocketRequest.GetMinigameHistory(111, () => {            
        });
    }

    /// <summary>
    /// Ignored with a warning dialog during a dig match, since the stake feeds the payout computed
    /// at its end.
    /// </summary>
    public void ChangeBet(int type) {
        if(currState == GoldRushState.playing) {
            LobbyCtl.Instance.dialogCtl.Show(Const.canNotDoUltilEndMatch, "ĐỒNG Ý", null);
            return;
        }
        for (int i = 0; i < btnBetAct.Length; i++) {
            btnBetAct[i].SetActive(false);
        }
        btnBetAct[type].SetActive(true);
        currentBetIndex = type;
    }
    #endregion VIEW_FUNC

    #region ACTION_FUNC
    /// <summary>
    /// Type 0 asks the server for a dig opponent, type -1 asks for the player's own hidden sets,
    /// and any other value opens the hide board locally without a request.
    /// </summary>
    public void FindMatch(int type) {        
        // Clears the end markers left on up to ten slots by earlier hits.
        for (int i = 0; i < 10; i++) {
            rushFinalAnimImage[i].gameObject.SetActive(false);
        }

        if (type == 0) {            
            playType = GoldRushPlayType.rush;
            FindOneMatch();

            return;
        }

        if(type == -1) {
            FindOneMatch(true);
            return;
        } 

        // Hide mode goes straight to the board: no opponent intro plays, and
        // PrepareForNewmatch(true) starts no countdown.
        playType = GoldRushPlayType.hide;
        hideList.Clear();

        // Show gameplay
        popGojs[2].SetActive(false);
        popGojs[3].SetActive(false);
        popGojs[4].SetActive(false);

        playerObjs[1].SetActive(false);
        playerObjs[2].SetActive(false);

        popGojs[5].transform.position = LobbyCtl.Instance.popUpTargetPos.position;
        PrepareForNewmatch(true);
        popGojs[5].SetActive(true);        
    }

    /// <summary>
    /// Plays the match-found intro after a matchmaking reply with a result: three seconds on the
    /// searching popup, then about 1.75 seconds of player and slot animations, then the dig board.
    /// </summary>
    IEnumerator _FindMatch(string userNameFound) {
        currState = GoldRushState.playing;

        yield return new WaitForSeconds(3);

        // hide find match 2 and 3
        popGojs[3].SetActive(false);
        playerObjs[1].SetActive(false);
        playerObjs[2].SetActive(false);
        
        // show gameplay if player is found
        popGojs[4].SetActive(true);        
        playerObjs[0].transform.localScale = 0.95f * Vector2.one;
        playerObjs[1].transform.localScale = 0.95f * Vector2.one;
        playerObjs[2].transform.localScale = 5f * Vector2.one;
        // The player's own name is cut to 15 characters with no ellipsis, while the opponent's
        // name below gets "..." appended.
        userName[0].text = LobbyCtl.Instance.me.userName.Length > 15 ? LobbyCtl.Instance.me.userName.Substring(0, 15) : LobbyCtl.Instance.me.userName;

        playerObjs[0].transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(.5f);

        userName[1].text = userNameFound.Length > 15 ? userNameFound.Substring(0, 15) + "..." : userNameFound;
        playerObjs[1].SetActive(true);
        playerObjs[1].transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(.25f);

        playerObjs[2].SetActive(true);
        playerObjs[2].transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(1f);

        // hide 3 bet slot
        popGojs[4].SetActive(false);

        // show playboard        
        popGojs[5].transform.position = LobbyCtl.Instance.popUpTargetPos.position;
        PrepareForNewmatch();
        popGojs[5].SetActive(true);        
    }

    /// <summary>
    /// Called by name through Invoke when matchmaking returns an empty result; it returns to the
    /// stake picker and shows a no-opponent dialog.
    /// </summary>
    void CancelFindMatch() {        
        currState = GoldRushState.end;
        popGojs[3].SetActive(false);
        popGojs[2].SetActive(true);
        LobbyCtl.Instance.dialogCtl.Show(Const.canNotFindOtherPlayer, "ĐỒNG Ý", null);        
    }

    /// <summary>
    /// Closes every popup and returns to the stake picker; a dig's countdown ends with its match.
    /// </summary>
    void SetForNewMatch() {
        currState = GoldRushState.end;
        if (countDounwThread != null) {
            StopCoroutine(countDounwThread);
        }
        for (int i = 0; i < popGojs.Length; i++) {
            popGojs[i].SetActive(false);
        }
        popGojs[2].SetActive(true);
    }

    /// <summary>
    /// Resets the slots, their sprites and the result texts. Only the dig board (isHide false) also
    /// sets five digs, zeroes the hit count, hides the hide button and restarts a five-minute
    /// countdown.
    /// </summary>
    void PrepareForNewmatch(bool isHide = false) {
        // Hide true & false icon 
        for (int i = 0; i < rushTrueObjs.Length; i++) {
            rushTrueObjs[i].SetActive(false);
        }
        for (int i = 0; i < rushFailObjs.Length; i++) {
            rushFailObjs[i].SetActive(false);
        }

        // Reset buttons
        for (int i = 0; i < rushBtns.Length; i++) {
            rushBtns[i].interactable = true;
        }

        // Set all egg to nomal
        for (int i = 0; i < rushBtns.Length; i++) {
            rushBtns[i].image.sprite = rushBtnSprts[0];
        }

        //Hide reward text
        rsText.gameObject.SetActive(false);
        rsGoldText.gameObject.SetActive(false);
        rsGoldText2.gameObject.SetActive(false);

        // Reset remain rush
        btnHide.SetActive(true);
        // btnHide was just shown, so hide mode keeps it visible and dig mode turns it off again.
        if (!isHide) {
            remainRushAmount = 5;
            totalTrueRushAmount = 0;
            remainText.text = "5";
            btnHide.SetActive(false);
            // Vo thoi gian            
            timeRemainAmount = 5 * 60;
            // Stops any running countdown first, so two timers never decrement timeRemainAmount at
            // once.
            if (countDounwThread != null) {
                StopCoroutine(countDounwThread);
            }
            countDounwThread = TimeCountDown();
            StartCoroutine(countDounwThread);
        }        
    }

    /// <summary>
    /// Slot index type is sent or stored as type + 1. In dig mode it sends a one-slot dig request.
    /// In hide mode it toggles the slot in hideList, and a sixth pick is ignored.
    /// </summary>
    public void ChooseThis(int type) {
        if (playType == GoldRushPlayType.rush) {            
            if (isOpening) {
                return;
            }

            SocketRequest.GoldRush_RushOne(111, () => {
                App.Trace("Time out on FindOneMatch", DebugColor.normal);
            }, type + 1);
        }else {
            // The sprite swap marks picked slots, and remainText shows how many are picked, for
            // example 3 after three picks.
            if (hideList.Contains(type + 1)) {
                hideList.Remove(type + 1);
                rushBtns[type].image.sprite = rushBtnSprts[0];
            } else if(hideList.Count < 5){                
                hideList.Add(type + 1);
                rushBtns[type].image.sprite = rushBtnSprts[1];
            }
            remainText.text = hideList.Count.ToString();

        }
    }

    /// <summary>
    /// Animates one dig result and, when no digs remain, the match summary. type is a 0-based slot
    /// index for a hit, slot index + 10 for a miss, or negative for a result with no slot. The gold
    /// from the reply is applied only after all waits.
    /// </summary>
    IEnumerator _ChooseThis(int type, long totalGold) {        
        // Reparents the floating reward text to the slot buttons' parent, so copying a button's
        // localPosition places the text over that slot.
        rsGoldText2.transform.parent = rushBtns[0].transform.parent;
        
        isOpening = true;
        App.Trace("CHOOSE " + type, DebugColor.normal);
        // Hien fail truoc khi mat luot
        if (type > 9) {
            // Miss: slot index is type - 10, for example 13 marks slot 3. The slot is disabled
            // after the 1.5-second marker.
            rushFailObjs[type - 10].SetActive(true);

            yield return new WaitForSeconds(1.5f);

            rushFailObjs[type - 10].SetActive(false);
            rushBtns[type - 10].interactable = false;
        } 
        //Hien true truoc khi mat luot
        else if(type > -1) {
            // Hit: counted locally before the marker shows, and the slot is then disabled and
            // given the end-of-match sprite.
            totalTrueRushAmount++;
            rushTrueObjs[type].SetActive(true);

            yield return new WaitForSeconds(1.5f);

            rushTrueObjs[type].SetActive(false);
            rushBtns[type].interactable = false;
            // set winner egg
            rushFinalAnimImage[type].sprite = rushFinalAnimSprts[0];
            rushFinalAnimImage[type].gameObject.SetActive(true);
        }
        remainText.text = remainRushAmount.ToString();
        // Only hits and misses move the reward text; for a negative type it stays where it was.
        if (type < 10 && type > -1) {
            App.Trace("TYPE " + type, DebugColor.red);
            rsGoldText2.transform.localPosition = rushBtns[type].transform.localPosition;
            // Per-hit display is one fifth of the stake, for example 500 × 0.2 = 100 on the lowest
            // tier.
            rsGoldText2.text = App.FormatMoney((int)(betList[currentBetIndex] * 0.2f));
            rsGoldText2.gameObject.SetActive(true);
        }   
        
        // The summary waits a further second so that the last slot's animation can finish first.
        if(remainRushAmount == 0) {
            // Show reward
            yield return new WaitForSeconds(1);
            rsGoldText2.transform.localPosition = Vector2.zero;

            rsText.text = "BẠN ĐÃ ĐÀO ĐƯỢC " + totalTrueRushAmount + "/5";
            rsText.gameObject.SetActive(true);
            
            // Payout is (2 × hits − 5) × 0.2 × stake. With stake 500: 3 hits give +100, shown as
            // 95 after the 0.95 factor, and 1 hit gives −300.
            float goldChangeAtEnd = (2 * totalTrueRushAmount - 5f) * 0.2f;
            goldChangeAtEnd = goldChangeAtEnd * betList[currentBetIndex];
            App.Trace("GOLD CHANGE AT END = " + goldChangeAtEnd, DebugColor.normal);
            if(goldChangeAtEnd < 0) {
                rsGoldText.text = "-" + App.FormatMoney(Math.Abs((int)goldChangeAtEnd));
                rsGoldText.gameObject.SetActive(true);
            } else {
                // Only positive results are reduced by the fee factor; losses are shown in full on
                // rsGoldText.
                goldChangeAtEnd *= 0.95f;// sau phi
                rsGoldText2.text = App.FormatMoney((int)goldChangeAtEnd);
                rsGoldText2.gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(4);                                    
            // After four seconds of summary, returns to the stake picker, then resets the board
            // without restarting the countdown.
            SetForNewMatch();
            PrepareForNewmatch(true);
        }
        // Applies the server's gold figure after the animation, so the balance changes only once
        // the outcome has been shown.
        LobbyCtl.Instance.OnUserGoldChanging(totalGold);
        isOpening = false;
    }

    /// <summary>
    /// Counts down timeRemainAmount once per second, showing minutes and seconds (125 shows 2 and
    /// 5). At zero it sends a dig request with -1 instead of a slot number.
    /// </summary>
    IEnumerator TimeCountDown() {
        while(timeRemainAmount > 0) {
            timeCountText.text = App.FormatNumberWithZero(timeRemainAmount / 60) + ":" + App.FormatNumberWithZero(timeRemainAmount % 60);
            yield return new WaitForSeconds(1);
            timeRemainAmount--;
        }
        SocketRequest.GoldRush_RushOne(111, () => {
            App.Trace("Time out on FindOneMatch", DebugColor.normal);
        }, -1);
    }
    #endregion ACTION_FUNC

    #region NPP_FUNC
    /// <summary>
    /// Each call adds handlers again; RemoveListener, called on USER_QUIT, is what detaches them.
    /// </summary>
    void AddListener() {
        WebSocketClient.Ws.OnMinigameResponse += OnMinigameResponse;
        WebSocketClient.Ws.OnMiniRoomChanged += OnMiniRoomChanged;
        WebSocketClient.Ws.OnUserHistory += OnUserHistory;
    }

    void RemoveListener() {
        WebSocketClient.Ws.OnMinigameResponse -= OnMinigameResponse;
        WebSocketClient.Ws.OnMiniRoomChanged -= OnMiniRoomChanged;
        WebSocketClient.Ws.OnUserHistory -= OnUserHistory;
    }

    /// <summary>
    /// Handles every game reply. A null body or a nonzero status stops here, and status 24 first
    /// shows a not-enough-money dialog.
    /// </summary>
    private void OnMinigameResponse(JSONObject data, int status) {
        App.Trace("[GOLDRUSH OnMinigameResponse] " + data + "|" + status, DebugColor.y);
        if (data == null || status != 0) {            
            if (status == 24) {
                LobbyCtl.Instance.dialogCtl.Show(Const.notEnoughMoneyToJoin, "ĐỒNG Ý", null);
            }
            return;
        }

        // The type field selects the branch; a type matching no case is ignored.
        long responseType = data["type"].i;

        switch (responseType) {
            case (long)GoldRushResponseType.FIND_MATCH:
                // The same response type also carries the hidden-set list requested by
                // FindOneMatch(true), told apart by the hide_list field.
                if (data.HasField("hide_list")) {
                    App.Trace("HIDE LIST FOUND", DebugColor.yellow);
                    OnHideHistory(data);
                    return;
                }                    
                // hide find match 1
                popGojs[2].SetActive(false);
                // show find match 2
                popGojs[3].SetActive(true);

                // An empty result means no opponent: the searching popup stays up for 1.5 seconds
                // before CancelFindMatch runs.
                if(data.HasField("result") && data["result"].Count == 0) {
                    Invoke("CancelFindMatch", 1.5f);
                } else {
                    LobbyCtl.Instance.OnUserGoldChanging(data["curent_user_gold"].i);
                    StartCoroutine(_FindMatch(data["owner"].str));
                }                    
                break;
            case (long)GoldRushResponseType.RUSH_ONE:
                // Remaining digs are stored before _ChooseThis starts, because its summary check
                // reads this field.
                remainRushAmount = (int)data["remain_rush"].i;
                if(data["chesId"].i < 0) {
                    StartCoroutine(_ChooseThis((int)data["chesId"].i, data["curent_user_gold"].i));
                } else {
                    // Server slot ids are 1-based. A hit with id 4 becomes 3, and a miss adds 10,
                    // giving 13.
                    StartCoroutine(_ChooseThis((int)data["chesId"].i - 1 + (data["rushOneIsTrue"].b ? 0 : 10), data["curent_user_gold"].i));
                }                    
                break;
            case (long)GoldRushResponseType.USER_QUIT:
                // Stop thread and destroy spawn on history
                if (countDounwThread != null) {
                    StopCoroutine(countDounwThread);
                }

                // Detaches the handlers, destroys the list rows and hides the panel, so the next
                // OnEnable starts from a clean state.
                RemoveListener();
                for (int i = 0; i < spawnedObjs.Count; i++) {
                    Destroy(spawnedObjs[i]);
                }
                spawnedObjs.Clear();

                this.gameObject.SetActive(false);                    
                break;
            case (long)GoldRushResponseType.HIDE:
                // Nhay thang vao menu
                App.Trace("ĐÉO HIỂU", DebugColor.normal);
                // A successful hide goes back to the stake picker and resets the board with no
                // countdown, then applies the new gold.
                SetForNewMatch();
                PrepareForNewmatch(true);
                LobbyCtl.Instance.OnUserGoldChanging(data["curent_user_gold"].i);
                LobbyCtl.Instance.dialogCtl.Show(Const.hideSuccess, "ĐỒNG Ý", null);
                break;
            case (long)GoldRushResponseType.DELETE:
                App.Trace("Delete match " + data, DebugColor.normal);
                // The des field is compared in upper case, so any casing of "success" counts as a
                // successful delete.
                if (data["des"].str.ToUpper() == "SUCCESS") {
                    LobbyCtl.Instance.dialogCtl.Show(Const.delSuccess, "ĐỒNG Ý", null);
                    LobbyCtl.Instance.OnUserGoldChanging(data["chips"].i);
                } else {
                    LobbyCtl.Instance.dialogCtl.Show(Const.errorHappenTryAgain, "ĐỒNG Ý", null);
                }
                // Re-requests the hidden-set list, so the popup refreshes whether or not the
                // delete succeeded.
                FindMatch(-1);
                break;
        }
    }

    private void OnMiniRoomChanged(JSONObject data, WarpNotifyTypeCode notifyType) {
        App.Trace("[OnMiniRoomChanged] " + data, DebugColor.y);
    }

    /// <summary>
    /// Rebuilds the history popup from the reply: one cloned row per entry, filling the clone's
    /// text fields in child order.
    /// </summary>
    void OnUserHistory(JSONObject data) {
        App.Trace("[OnUserHistory]" + data, DebugColor.y);
        // Destroy old spawned and clear list
        for (int i = 0; i < spawnedObjs.Count; i++) {
            Destroy(spawnedObjs[i]);
        }
        spawnedObjs.Clear();

        for (int i = 0; i < data["history"].Count; ++i) {
            GameObject newIns = Instantiate(hisEle, hisEle.transform.parent, false);

            TextMeshProUGUI[] texts = newIns.GetComponentsInChildren<TextMeshProUGUI>(true);
            texts[0].text = "#" + data["history"][i]["id"].i;

            texts[1].text = App.FormatStringWihtSlash(data["history"][i]["time"].str);

            string goldRushType = string.Empty;
            long code = data["history"][i]["code"].i;
            // Codes 0 to 3 map to the row's action label; any other code leaves the label empty.
            switch (code) {
                case 0:
                    goldRushType = "ĐÀO";
                    break;
                case 1:
                    goldRushType = "GIẤU";
                    break;
                case 2:
                    goldRushType = "BỊ ĐÀO";
                    break;
                case 3:
                    goldRushType = "HỦY GIẤU";
                    break;
            }
            texts[2].text = goldRushType;

            texts[3].text = App.FormatMoney(data["history"][i]["bet"].i);
            texts[4].text = data["history"][i]["enemy"].str;
            texts[5].text = App.FormatMoney(data["history"][i]["gold"].i);
            
            // Hides the background on odd rows, so rows alternate shaded and plain.
            newIns.GetComponent<Image>().enabled = i % 2 == 1 ? false : true;
            newIns.SetActive(true);
            spawnedObjs.Add(newIns);
        }

        popGojs[0].transform.position = LobbyCtl.Instance.popUpTargetPos.position;
        popGojs[0].SetActive(true);
    }

    /// <summary>
    /// Rebuilds the list of the player's hidden sets, each row with a delete button. Index 6 is
    /// repositioned and shown only if it is not already open, so a refresh after a delete leaves it
    /// where it is.
    /// </summary>
    void OnHideHistory(JSONObject data) {
        // Destroy old spawned and clear list
        for (int i = 0; i < spawnedObjs.Count; i++) {
            Destroy(spawnedObjs[i]);
        }
        spawnedObjs.Clear();

        for (int i = 0; i < data["hide_list"].Count; ++i) {
            GameObject newIns = Instantiate(hideHisEle, hideHisEle.transform.parent, false);

            TextMeshProUGUI[] texts = newIns.GetComponentsInChildren<TextMeshProUGUI>(true);
            // The server's date is parsed with Vietnamese culture rules and then rewritten in a
            // fixed day/month/year format.
            DateTime timeBuh = DateTime.Parse(data["hide_list"][i]["dateTime"].str, new System.Globalization.CultureInfo("vi-VN"));
            texts[0].text = timeBuh.ToString("dd/MM/yyyy HH:mm:ss");            
            texts[1].text = App.FormatMoney(data["hide_list"][i]["bet"].i);           
            texts[2].text = data["hide_list"][i]["result"].str;
                        
            // Declared inside the loop, so each row's delete handler captures its own match id and
            // stake.
            int matchId = (int)data["hide_list"][i]["id"].i;
            int bet = (int)data["hide_list"][i]["bet"].i;
            newIns.GetComponent<Image>().enabled = i % 2 == 1 ? false : true;
            Button delBtn = newIns.GetComponentInChildren<Button>(true);
            // The click only sends the delete request; its reply arrives as a DELETE response,
            // which refreshes this list.
            delBtn.onClick.AddListener(() => {
                SocketRequest.GoldRush_DeleteOne(111, () => {
                    App.Trace("Time out on delete a macth", DebugColor.normal);
                }, bet, matchId);
            });

            newIns.SetActive(true);
            spawnedObjs.Add(newIns);
        }

        if (!popGojs[6].activeSelf) {            
            popGojs[6].transform.position = LobbyCtl.Instance.popUpTargetPos.position;
            popGojs[6].SetActive(true);
        }
    }

    /// <summary>
    /// Sends a start-match request for this game's lobby id with a false flag, and only logs a
    /// trace on timeout.
    /// </summary>
    void Rush() {
        SocketRequest.GoldRush_StartMatch(LobbyId.MINI_GOLDRUSH, () => {
            App.Trace("Time out on start Gold Rush", DebugColor.normal);
        }, false);
    }

    /// <summary>
    /// Sends either the chosen stake, to find a dig opponent, or the negated user id, which brings
    /// back this player's hidden-set list.
    /// </summary>
    void FindOneMatch(bool isHideList = false) {
        SocketRequest.GoldRush_FindOneMatch(111, () => {
            App.Trace("Time out on FindOneMatch", DebugColor.normal);
        }, isHideList? -1 * LobbyCtl.Instance.me.id : betList[currentBetIndex]);        
    }
    
    /// <summary>
    /// Checks the stake against the player's current gold before sending the picked slots with that
    /// stake.
    /// </summary>
    public void Hide() {
        if (betList[currentBetIndex] > LobbyCtl.Instance.me.gold) {
            LobbyCtl.Instance.dialogCtl.Show(Const.notEnoughMoneyToHide, "ĐỒNG Ý", null);
            return;
        }
        SocketRequest.GoldRush_Hide(111, () => {
            App.Trace("Time out on FindOneMatch", DebugColor.normal);
        }, hideList, betList[currentBetIndex]);
    }

    /// <summary>
    /// Refused during a dig match. Otherwise it unsubscribes from the game and restores the lobby's
    /// mini-game buttons, while the panel itself is hidden only when a USER_QUIT response arrives.
    /// </summary>
    public void Close() {
        if(currState == GoldRushState.playing) {
            LobbyCtl.Instance.dialogCtl.Show(Const.canNotDoUltilEndMatch, "ĐỒNG Ý", null);
            return;
        }

        SocketRequest.MINI_UnSub(LobbyId.MINI_GOLDRUSH, () => {
            App.Trace("MINI_UnSub is timeout!", DebugColor.normal);
        });
        LobbyCtl.Instance.SetMiniGroupBtnActive();
    }
    #endregion NPP_FUNC
}
