/*
 * Runs the client screen for a three-dice betting minigame where each round's result is the side
 * "sum above 10" (TÀI) or "sum at most 10" (XỈU). OnEnable resets the UI, subscribes to
 * WebSocketClient events and sends MINI_Sub. Server replies and room notifications flow through
 * OnMinigameResponse and OnMiniRoomChanged into EnterState, which drives countdowns, the dice
 * reveal and win/lose display. Bets are typed through OnClickKeyBoard into numCurrentBet and sent
 * by AddBet, with totals updated only when the server answers. historyData, newest first, feeds
 * the history strip and both report popups. OnDisable stops coroutines, destroys every spawned
 * element and unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TaiXiuCtl : MonoBehaviour
{
    /// <summary>
    /// Three die images; ShowDices gives each the sprite sprts[face - 1].
    /// </summary>
    public Image[] dices;
    [Header("--- POP ---")]
    public GameObject popHep;
    public GameObject popHis;
    public GameObject popKeyBoard;
    public GameObject popKeyBoard2;
    public GameObject popReport;
	public GameObject popReport1;
    public GameObject popReport2;
    public ChatCtl popChat;

    [Header("--- RESOURCES ---")]
    public Sprite[] sprts;

    [Header("--- TEXT ---")]
	public TextMeshProUGUI[] bigCountDownText;
	public TextMeshProUGUI statusText;
	public TextMeshProUGUI winMoneyText;
    public TextMeshProUGUI winMoneyTitleText;
	public TextMeshProUGUI loseMoneyText;
	public TextMeshProUGUI reportTitleText;
	/// <summary>
	/// Per-side text of the amount being typed, indexed by numCurrentBetSide.
	/// </summary>
	public TextMeshProUGUI[] myCurrentBet;
    /// <summary>
    /// Player's total per pot, index 0 XỈU and 1 TÀI. The exact text "0" means no bet on that side,
    /// and OnClickKeyBoard relies on it to stop a second side being chosen.
    /// </summary>
    public TextMeshProUGUI[] txtMyTotalBet;
    /// <summary>
    /// Per-pot totals of everyone's bets, fed from the room's minBet and maxBet fields.
    /// </summary>
    public TextMeshProUGUI[] txtAllBet;
    public TextMeshProUGUI[] txtUserCount;
    public TextMeshProUGUI txtCurrentMatchId;
    public TextMeshProUGUI[] txtReport2Total;

    [Header("--- OTHERS ---")]
    public GameObject[] gojs;
    public GameObject[] taiXiuImg;
    public Animator anim;
    /// <summary>
    /// Template cloned by SetHistory for each history dot.
    /// </summary>
    public Image hisEle;
    /// <summary>
    /// Template row cloned by OnUserHistory.
    /// </summary>
    public GameObject popHisEle;
    /// <summary>
    /// Bead templates for the upper report 2 grid: index 0 for a sum at most 10, index 1 for a sum
    /// above 10.
    /// </summary>
    public TextMeshProUGUI[] popReport2UpEle;
    public Image popReport2DownEle;

    /// <summary>
    /// Cover over the dice shown only in Nan mode; ShowRs slides it to batFgTargetPos and then
    /// allows dragging, and HideBowl hides it.
    /// </summary>
    public GameObject batFg;
    public Transform batFgTargetPos;
    public DragController dragController;
    public Button btnNan;
    public GameObject btnCancelBet;
    
    public Transform body;
	public Transform popHisBody;
	public Transform popHelpBody;
    public Transform popReportBody;


    public Animator batFx;
    /// <summary>
    /// Only Cuoc accepts bets and Nan toggles; CanCua versus EndCanCua lets a repeated room state 1
    /// be told apart.
    /// </summary>
    TAIXIU_STATE currentState;
    int counDownTime;

    /// <summary>
    /// numCurrentBetSide is -1 while no side is chosen, otherwise the pot index (1 from the TÀI
    /// button, 0 from XỈU).
    /// </summary>
    int numCurrentBetSide = -1, payBackState, serverState;
    /// <summary>
    /// Amount on the keypad; the keypad refuses any step that would reach 9999999999.
    /// </summary>
    long numCurrentBet;


    /// <summary>
    /// threadHideBowl is kept so OnDisable can stop a pending bowl reveal.
    /// </summary>
    IEnumerator threadXiuBet, threadHideBowl;
    /// <summary>
    /// Keyed by report row 0-3, where 3 is the sum row.
    /// </summary>
    Dictionary<int, List<GameObject>> spawnedGoj = new Dictionary<int, List<GameObject>>(); // de quan ly report 1
    Dictionary<int, List<GameObject>> spawnedLines = new Dictionary<int, List<GameObject>>();  // de quan ly report 1
    List<GameObject> spawnedHisEles = new List<GameObject>(); // quan lý lịch sử thẻ tròn
    List<GameObject> spawnedPopupHisEles = new List<GameObject>(); // quan lý cái popup lịch sử
    List<GameObject> spawnedReport2Eles = new List<GameObject>(); // de quan ly report 2
    /// <summary>
    /// Each entry is {face1, face2, face3, matchId}, newest at index 0; ShowRs trims it to 100
    /// entries.
    /// </summary>
    List<int[]> historyData = new List<int[]>();

    Transform popTargetPos;
    bool isNan;


    /// <summary>
    /// Last value shown per pot, used as the start of the next number tween.
    /// </summary>
    long[] currentAllBet = new long[2];
    long[] currentUserCount = new long[2];
    /// <summary>
    /// One running tween per text; each is stopped before a new one starts so two coroutines never
    /// write the same label.
    /// </summary>
    IEnumerator[] threadAllBet = new IEnumerator[2];
    IEnumerator[] threadUserCount = new IEnumerator[2];
    IEnumerator[] threadCountDown = new IEnumerator[2];
    long myTotalBet;


	/// <summary>
	/// Unity calls OnEnable before Start, so deactivating here hides the screen right after its
	/// first enable and runs OnDisable.
	/// </summary>
	void Start()
	{
        gameObject.SetActive(false);

		// Popups are placed at the lobby's target position each time they open.
		popTargetPos = LobbyCtl.Instance.popUpTargetPos;

        gameObject.SetActive(false);
        popHep.SetActive(false);
        popHis.SetActive(false);
        popHisEle.SetActive(false);
        popReport2DownEle.gameObject.SetActive(false);
        popReport2UpEle[0].gameObject.SetActive(false);
		popReport2UpEle[1].gameObject.SetActive(false);

		bigCountDownText[0].gameObject.SetActive(false);
        bigCountDownText[1].gameObject.SetActive(false);
        batFg.SetActive(false);

        // Dice stay hidden until ShowDices reveals them.
        for (int i = 0;i<3;i++){
			dices[i].gameObject.SetActive(false);
		}

		// move to target at start
		popHep.transform.position = popTargetPos.position;
		popHis.transform.position = popTargetPos.position;
    }

    private void OnEnable()
    {
		// Resets per-session state: Nan off with its off sprites, drag locked, keypad closed,
		// win/lose texts hidden.
		batFx.speed = 0.5f;
		isNan = false;
		btnNan.spriteState = new SpriteState { pressedSprite = sprts[11] };
		btnNan.image.sprite = sprts[10];
        dragController.dragAllow = false;
        statusText.text = "PHIÊN MỚI SẮP BĂT ĐẦU";
		SetNewMatch();
        // Cleared after SetNewMatch; the REQ_GET_ROOM reply to the subscription below refills it.
        historyData.Clear();
		winMoneyText.gameObject.SetActive(false);
        winMoneyTitleText.gameObject.SetActive(false);
        loseMoneyText.gameObject.SetActive(false);
        hisEle.gameObject.SetActive(false);
        btnCancelBet.SetActive(false);

        OnClickKeyBoard(-99);
        popChat.gameObject.SetActive(true);

        // Events are subscribed and the room subscribed only while the lobby exists.
        if (LobbyCtl.Instance != null)
        {
            AddListener();
            SocketRequest.MINI_Sub(LobbyId.MINI_TAIXIU);   
        }
    }

    void OnDisable()
    {
        // Stops pending coroutines, destroys all spawned elements, unsubscribes and hands control
        // back to the lobby's minigame buttons.
        if (threadHideBowl != null) StopCoroutine(threadHideBowl);

        if (threadCountDown[0] != null) StopCoroutine(threadCountDown[0]);
        if (threadCountDown[1] != null) StopCoroutine(threadCountDown[1]);

        for (int i = 0; i < spawnedGoj.Count; i++)
        {
            for (int j = 0; j < spawnedGoj[i].Count; j++)
            {
                Destroy(spawnedGoj[i][j]);
            }
            spawnedGoj[i].Clear();
        }

        for (int i = 0; i < spawnedHisEles.Count; i++)
        {
            Destroy(spawnedHisEles[i]);
        }
        spawnedHisEles.Clear();

        for (int i = 0; i < spawnedLines.Count; i++)
        {
            for (int j = 0; j < spawnedLines[i].Count; j++)
            {
                Destroy(spawnedLines[i][j]);
            }
            spawnedLines[i].Clear();
        }
        spawnedLines.Clear();

		for (int i = 0; i < spawnedPopupHisEles.Count; i++)
		{
			Destroy(spawnedPopupHisEles[i]);
		}
		spawnedPopupHisEles.Clear();

		for (int i = 0; i < spawnedReport2Eles.Count; i++)
		{
			Destroy(spawnedReport2Eles[i]);
		}
		spawnedReport2Eles.Clear();


        RemoveListener();

		LobbyCtl.Instance.SetMiniGroupBtnActive();
    }

   


    /// <summary>
    /// Must mirror RemoveListener so re-enabling never attaches a handler twice.
    /// </summary>
    void AddListener()
    {
        
        WebSocketClient.Ws.OnMinigameResponse += OnMinigameResponse;
        WebSocketClient.Ws.OnMiniRoomChanged += OnMiniRoomChanged;
        WebSocketClient.Ws.OnUserHistory += OnUserHistory;
    }

	/// <summary>
	/// Dispatches on data["type"]; several reply types are received but ignored.
	/// </summary>
	private void OnMinigameResponse(JSONObject data, int status)
    {
        App.Trace("Mini game Response" + data, DebugColor.y);

      

        switch (data["type"].i)
        {
            case (int)SendType.REQ_GET_ROOM:
                // Room state 0 maps to betting, 1 to balancing and 2 to waiting.
                switch (data["room"]["state"].i)
                {
                    case 0: EnterState(TAIXIU_STATE.Cuoc, data); break;
                    case 1: EnterState(TAIXIU_STATE.CanCua, data); break;
                    case 2: EnterState(TAIXIU_STATE.Cho, data); break;
                }

                // Each item is inserted at the front, so the server's last history item ends at
                // index 0, the newest-first order ShowRs keeps.
                for (int i = 0; i < data["history"].Count; i++)
				{
                    historyData.Insert(0, new int[] {(int)data["history"][i]["faces"][0].i, (int)data["history"][i]["faces"][1].i, (int)data["history"][i]["faces"][2].i, (int)data["history"][i]["matchId"].i});
				}

                SetHistory(historyData);

				txtAllBet[0].text = App.FormatMoney(data["room"]["minBet"].i);
				txtAllBet[1].text = App.FormatMoney(data["room"]["maxBet"].i);

				txtUserCount[0].text = App.FormatMoney(data["room"]["minCount"].i);
				txtUserCount[1].text = App.FormatMoney(data["room"]["maxCount"].i);

                // A match id of 0 shows as "---".
                txtCurrentMatchId.text = data["match_id"].i == 0 ? "---" : "#" + data["match_id"].i;

                // Only one side's own total is restored, betMin checked first, since the keypad
                // allows one side per round.
                if(data["betMin"].i > 0) txtMyTotalBet[0].text = App.FormatMoney(data["betMin"].i);
                else if (data["betMax"].i > 0) txtMyTotalBet[1].text = App.FormatMoney(data["betMax"].i);
                
                break;

			case (int)SendType.RES_PUBLIC_TABLES: break;
            case (int)SendType.RES_CHAT: break;


			// data["pot"] selects the side; the player's total comes from the server, and the pot
			// total tweens from its last value, e.g. 5000 to a totalPot of 8000.
			case (int)SendType.RES_BET:
                txtMyTotalBet[(int)data["pot"].i].text = App.FormatMoney(data["total"].i);
                myTotalBet = data["total"].i;

				if (threadAllBet[(int)data["pot"].i] != null) StopCoroutine(threadAllBet[(int)data["pot"].i]);

                var value1 = currentAllBet[data["pot"].i];
				currentAllBet[data["pot"].i] = data["totalPot"].i;
				threadAllBet[data["pot"].i] = App.TweenNum(txtAllBet[data["pot"].i], value1, currentAllBet[data["pot"].i]);
                StartCoroutine(threadAllBet[data["pot"].i]);

                // The lobby gold is lowered locally by the accepted bet.
                LobbyCtl.Instance.OnUserGoldChanging(LobbyCtl.Instance.me.gold - data["bet"].i);
				break;

            case (int)SendType.REQ_CLEAR:
				App.Trace("CLEAR BET " + data, DebugColor.normal);
                // The refund in chipChange is added back, and the "0" texts free both sides again.
                LobbyCtl.Instance.OnUserGoldChanging(LobbyCtl.Instance.me.gold + data["chipChange"].i);
                txtMyTotalBet[0].text = txtMyTotalBet[1].text = 0.ToString();
                break;

			case (int)SendType.RES_SET_BET: break;
			case (int)SendType.REQ_CHAT:
                break;
		}
    }




	/// <summary>
	/// Handles room broadcasts: state changes, live pot updates, round end, results and refunds.
	/// </summary>
	void OnMiniRoomChanged(JSONObject data, WarpNotifyTypeCode notifyType)
	{
		App.Trace("On Room Change " + data, DebugColor.normal);
		switch (data["type"].i)
		{
			case (int)RoomNotifyType.ROOM_CHANGE:

				// The first state-1 change enters CanCua; a second one while still in CanCua
				// enters EndCanCua with the final pot totals.
				if (data["room"]["state"].i == 1)
				{
					if (currentState == TAIXIU_STATE.CanCua)
					{
						EnterState(TAIXIU_STATE.EndCanCua, data);
					}
					else {
						EnterState(TAIXIU_STATE.CanCua, data);
					}
				}
                else
                {
					// Any other state carries live pot and player counts, each tweened from its
					// previous value.
					App.Trace("TX ĐẶT CỬA" + data, DebugColor.normal);

					// user đặt cửa
					if (threadAllBet[0] != null) StopCoroutine(threadAllBet[0]);
                    
					var value1 = currentAllBet[0];
					currentAllBet[0] = data["room"]["minBet"].i;
					threadAllBet[0] = App.TweenNum(txtAllBet[0], value1, currentAllBet[0]);
					StartCoroutine(threadAllBet[0]);

					if (threadAllBet[1] != null) StopCoroutine(threadAllBet[1]);

					var value2 = currentAllBet[1];
					currentAllBet[1] = data["room"]["maxBet"].i;
					threadAllBet[1] = App.TweenNum(txtAllBet[1], value2, currentAllBet[1]);
					StartCoroutine(threadAllBet[1]);

					if (threadUserCount[0] != null) StopCoroutine(threadUserCount[0]);

					var value3 = currentUserCount[0];
					currentUserCount[0] = data["room"]["minCount"].i;
					threadUserCount[0] = App.TweenNum(txtUserCount[0], value3, currentUserCount[0]);
					StartCoroutine(threadUserCount[0]);

					if (threadUserCount[1] != null) StopCoroutine(threadUserCount[1]);

					var value4 = currentUserCount[1];
					currentUserCount[1] = data["room"]["maxCount"].i;
					threadUserCount[1] = App.TweenNum(txtUserCount[1], value4, currentUserCount[1]);
					StartCoroutine(threadUserCount[1]);
				}
				break;
			// A finished round starts a new betting phase.
			case (int)RoomNotifyType.ROOM_END:
				EnterState(TAIXIU_STATE.Cuoc, data);
				break;
			case (int)RoomNotifyType.NOTIFY_RESULT:
				EnterState(TAIXIU_STATE.ShowKqua, data);
				break;

            case (int)RoomNotifyType.ROOM_MATCH_END:
                // Deactivating the screen runs OnDisable.
                gameObject.SetActive(false); 
                break;

            // Shows the refunded part of the player's bet and lowers myTotalBet, floored at 0:
            // 10000 with payback 3000 leaves 7000, and payback 12000 leaves 0.
            case (int)RoomNotifyType.NOTIFY_REFUND_RESULT:
                winMoneyText.gameObject.SetActive(true);
                winMoneyTitleText.text = "Trả tiền cân cửa";
                winMoneyTitleText.gameObject.SetActive(true);
                StartCoroutine(App.TweenNum(winMoneyText, 0, data["payback"].i, 3f, 1.5f));

                // trừ tiền đặt
                if (myTotalBet > data["payback"].i) myTotalBet -= data["payback"].i;
                else myTotalBet = 0;
				txtMyTotalBet[(int)data["pot"].i].text = App.FormatMoney(myTotalBet);

				break;
		}
	}







	/// <summary>
	/// Detaches the three handlers attached by AddListener.
	/// </summary>
	void RemoveListener()
	{
		WebSocketClient.Ws.OnMinigameResponse -= OnMinigameResponse;
		WebSocketClient.Ws.OnMiniRoomChanged -= OnMiniRoomChanged;
        WebSocketClient.Ws.OnUserHistory -= OnUserHistory;
	}

	#region Buttons

    /// HELP
    public void ShowHelp()
    {
        // at start
		popHep.transform.position = popTargetPos.position;

		// Opening pop: the body starts at 0.95 scale and eases to 1 over 0.125 s with an
		// overshoot.
		popHelpBody.localScale = 0.95f * Vector2.one;
        popHep.SetActive(true);
        popHelpBody.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);
    }

    /// NAN
    public void Nan()
    {
        if (currentState != TAIXIU_STATE.Cuoc) return;

        isNan = !isNan;

        // Off uses sprites 10/11 and on uses 8/9.
        if (!isNan)
		{
            btnNan.spriteState = new SpriteState { pressedSprite = sprts[11] };
            btnNan.image.sprite = sprts[10];
        } else {

			btnNan.spriteState = new SpriteState { pressedSprite = sprts[9] };
			btnNan.image.sprite = sprts[8];
        }
    }

    /// KEYBOARD
    public void OnClickKeyBoard(int type)
    {
        switch (type){
            case 990:
                // Opening is refused while a keypad is open or outside betting.
                if (popKeyBoard.activeSelf || popKeyBoard2.activeSelf || currentState != TAIXIU_STATE.Cuoc) return;

                // A non-"0" total on the other pot means the player already chose that side this
                // round.
                if (txtMyTotalBet[0].text != "0")
                {
                    LobbyCtl.Instance.dialogCtl.Show("Bạn vừa đặt XỈU. Không thể đặt 2 cửa cùng 1 phiên");
                    return;
                }

                // The side is fixed only once, by whichever button opened the keypad first.
                if (numCurrentBetSide == -1) numCurrentBetSide = 1;

                popKeyBoard.SetActive(true);
                break;
            case 991:
                if (popKeyBoard.activeSelf || popKeyBoard2.activeSelf || currentState != TAIXIU_STATE.Cuoc)  return;

                if (txtMyTotalBet[1].text != "0")
                {
                    LobbyCtl.Instance.dialogCtl.Show("Bạn vừa đặt TÀI. Không thể đặt 2 cửa cùng 1 phiên");
                    return;
                }

                if (numCurrentBetSide == -1) numCurrentBetSide = 0;

                popKeyBoard.SetActive(true);
                break;
            case -99:
                popKeyBoard.SetActive(false);
                popKeyBoard2.SetActive(false);
                myCurrentBet[0].text = "ĐẶT CỬA";
                myCurrentBet[1].text = "ĐẶT CỬA";
                numCurrentBet = 0;
                numCurrentBetSide = -1;
                break;
                
            // The keypad closes and resets even when AddBet rejects the amount.
            case 999:
                AddBet();
                OnClickKeyBoard(-99);
                break;

            case 98:
                popKeyBoard.SetActive(false);
                popKeyBoard2.SetActive(true);
                break;
                
            case 97:
                // Integer division drops the last digit: 1234 becomes 123.
                if (numCurrentBet > 9) numCurrentBet = numCurrentBet / 10;
                else numCurrentBet = 0;
                
                // These editing codes index by numCurrentBetSide, so they expect the keypad to
                // have been opened through 990 or 991.
                myCurrentBet[numCurrentBetSide].text = App.FormatMoney(numCurrentBet); 
                break;

            case 96:
                if (numCurrentBet * 1000 >= 9999999999) return;
                numCurrentBet = numCurrentBet * 1000;
                myCurrentBet[numCurrentBetSide].text = App.FormatMoney(numCurrentBet);
                break;
            case 95:
                if (numCurrentBet * 2 >= 9999999999) return;
                numCurrentBet = numCurrentBet * 2;
                myCurrentBet[numCurrentBetSide].text = App.FormatMoney(numCurrentBet);
                break;

            default:
                // A leading zero is ignored.
                if (numCurrentBet == 0 && type == 0) return;

                if (type < 10)
                {
                    if (numCurrentBet * 10 >= 9999999999) return;
                    numCurrentBet = numCurrentBet * 10 + type;
                }
                else
                {
                    if (numCurrentBet + type >= 9999999999) return;
                    numCurrentBet += type;
                }

                myCurrentBet[numCurrentBetSide].text = App.FormatMoney(numCurrentBet);
                break;
        }
    }

    #endregion

    #region GAME LOGIC

	/// <summary>
	/// Each state sets currentState, the status text and a countdown; other methods branch on
	/// currentState.
	/// </summary>
	void EnterState(TAIXIU_STATE state, JSONObject data)
    {
        switch (state){
            
            // New round: clears the side, hides the bowl, redraws the history strip and clears
            // last round's dice and totals.
            case TAIXIU_STATE.Cuoc: // == 0
                txtCurrentMatchId.text = "#" + data["match_id"].i;
                numCurrentBetSide = -1;

				batFg.SetActive(false);

				

				SetHistory(historyData);

				currentState = TAIXIU_STATE.Cuoc;
				statusText.text = "THỜI GIAN ĐẶT CỬA";

				SetNewMatch();

				if (threadCountDown[0] != null) StopCoroutine(threadCountDown[0]);
				// isStartCuoc turns on the last-10-seconds effects in _CountDown.
				CountDown((int)data["room"]["timeCountDown"].i, 0, true);

                break; // cho user dat cua


            case TAIXIU_STATE.CanCua:

					batFx.speed = 0.5f;
				currentState = TAIXIU_STATE.CanCua;
                // Closing the keypad ends bet input for the round.
                OnClickKeyBoard(-99);

				statusText.text = "THỜI GIAN CÂN CỬA";

				CountDown((int)data["room"]["timeCountDown"].i, 0);

                break; // server thuc hien can cua, ket qua dice


            case TAIXIU_STATE.EndCanCua:

				currentState = TAIXIU_STATE.EndCanCua;

				// Final pot totals after balancing.
				txtAllBet[0].text = App.FormatMoney(data["room"]["minBet"].i);
				txtAllBet[1].text = App.FormatMoney(data["room"]["maxBet"].i);
                break;

            case TAIXIU_STATE.Nan: break;

            case TAIXIU_STATE.ShowKqua:

				// The bowl returns to its origin and shows only in Nan mode.
				batFg.transform.localPosition = Vector3.zero;
				batFg.SetActive(isNan);

				currentState = TAIXIU_STATE.ShowKqua;

				// Results use the second countdown slot.
				CountDown((int)data["room"]["timeCountDown"].i, 1);

				// Built in the same {faces..., matchId} layout as historyData entries.
				List<int> data1 = new List<int>();
				data1.Add((int)data["vi"]["faces"][0].i);
				data1.Add((int)data["vi"]["faces"][1].i);
				data1.Add((int)data["vi"]["faces"][2].i);
				data1.Add((int)data["vi"]["matchId"].i);
				ShowRs(data1);
                // Win or loss appears 7 s later in Nan mode, otherwise 2 s, after the bowl reveal.
                StartCoroutine(ShowWinLoseMoney(data, isNan ? 7 : 2));
                break;

            case TAIXIU_STATE.Cho:
				statusText.text = "PHIÊN MỚI SẮP BẮT ĐẦU";
				currentState = TAIXIU_STATE.Cho;
				if (threadCountDown[0] != null) StopCoroutine(threadCountDown[0]);
				CountDown((int)data["room"]["timeCountDown"].i);
                break; // server dang cua, user ko the bet
        }
    }
         
    /// <summary>
    /// Records the result, plays the dice animation and schedules the dice and bowl reveals.
    /// </summary>
    void ShowRs(List<int> data)
    {
        historyData.Insert(0, data.ToArray());
        // At 100 entries the oldest, at the end, is dropped.
        if (historyData.Count > 100) historyData.RemoveAt(historyData.Count - 1);

        statusText.text = "THỜI GIAN HIỂN THỊ KẾT QUẢ";

        anim.gameObject.SetActive(true);
        anim.Play("DiceAnimation");

        StartCoroutine(ShowDices(data));

        if (isNan)
        {
            // In Nan mode the bowl slides to its target over 0.5 s, then dragging is allowed.
            DOTween.To(() => batFg.transform.position, x => batFg.transform.position = x, batFgTargetPos.position, 0.5f).SetEase(Ease.Linear).OnComplete(() => {
                dragController.dragAllow = true;
			});
        }



        // Side index 0 is TÀI (sum above 10) and 1 is XỈU, the same order as taiXiuImg (the pots run
        // XỈU first). Faces 4, 5, 3 give 12, so side 0. The bowl waits 7 s in NAN mode so the player
        // can drag it, otherwise 1 s.
        threadHideBowl = HideBowl(isNan ? 7f : 1f, data[0] + data[1] + data[2] > 10 ? 0 : 1, data[0] + data[1] + data[2]);
        StartCoroutine(threadHideBowl);
	}


    /// <summary>
    /// Dice appear 1.2 s into the animation; a face f uses sprts[f - 1].
    /// </summary>
    IEnumerator ShowDices(List<int> data) {

        yield return new WaitForSeconds(1.2f);

		for (int i = 0; i < 3; i++)
		{
			dices[i].gameObject.SetActive(true);
		}

		dices[0].sprite = sprts[data[0] - 1];
		dices[1].sprite = sprts[data[1] - 1];
		dices[2].sprite = sprts[data[2] - 1];
    }

	/// <summary>
	/// A positive chipChange tweens the win amount, a negative one shows the loss as an absolute
	/// value, and zero shows neither.
	/// </summary>
	IEnumerator ShowWinLoseMoney(JSONObject data, int waitFor = 0)
    {
        yield return new WaitForSeconds(waitFor);

		if (data["chipChange"].i > 0)
		{
			winMoneyTitleText.text = "THẮNG";
			winMoneyTitleText.gameObject.SetActive(true);
			winMoneyText.gameObject.SetActive(true);

            StartCoroutine(App.TweenNum(winMoneyText, 0, data["chipChange"].i, 3f, 1.5f));
		}
		else if (data["chipChange"].i < 0)
		{
			loseMoneyText.text = "THUA, -" + App.FormatMoney(Mathf.Abs((float)data["chipChange"].i));
			loseMoneyText.gameObject.SetActive(true);
		}

		// The balance is set to the server's absolute chip value, not adjusted by chipChange.
		LobbyCtl.Instance.OnUserGoldChanging(data["chip"].i);
    }



	/// <summary>
	/// One countdown per slot; restarting a slot stops its previous coroutine.
	/// </summary>
	void CountDown(int time, int isSmall = 0, bool isStartCuoc = false)
	{
		if (threadCountDown[isSmall] != null) StopCoroutine(threadCountDown[isSmall]);
		threadCountDown[isSmall] = _CountDown(time, 0, isSmall, isStartCuoc);
		StartCoroutine(threadCountDown[isSmall]);
	}

    /// <summary>
    /// Shows value once per second down to 1, then hides; a value of 0 or less hides at once.
    /// </summary>
    IEnumerator _CountDown(int value, float waitFor = 0, int isSmall = 0, bool isStartCuoc = false)
    {
        if (waitFor > 0f) yield return new WaitForSeconds(waitFor);

        bigCountDownText[isSmall].text = string.Empty;
        bigCountDownText[isSmall].gameObject.SetActive(true);

        while(value > 0)
        {
			// In the last 10 betting seconds: below 6 the effect runs at speed 2 with an OutBack
			// pop, below 5 the text starts at scale 2. For 7: speed 1, scale 1.3, linear; for 5:
			// speed 2, scale 1.3, OutBack; for 4: speed 2, scale 2, OutBack.
			if (isStartCuoc && value < 10 && isSmall == 0)
			{
                
                if (value < 6) batFx.speed = 2;
                else batFx.speed = 1;

				bigCountDownText[isSmall].transform.localScale = ((value < 5 ? 2 : 1.3f)) * Vector2.one;

				bigCountDownText[isSmall].transform.DOScale(1, 0.5f).SetEase(value < 6 ? Ease.OutBack : Ease.Linear);
			}

            bigCountDownText[isSmall].text = value.ToString();
            yield return new WaitForSeconds(1f);
            value--;
        }

		bigCountDownText[isSmall].gameObject.SetActive(false);
    }




	/// <summary>
	/// Redraws report 1 as line charts of the last 21 results.
	/// </summary>
	void DrawPaths(List<int[]> data)
	{
        for (int i = 0; i < spawnedGoj.Count; i++)
        {
            for (int j = 0; j < spawnedGoj[i].Count; j++)
            {
                Destroy(spawnedGoj[i][j]);
            }
            spawnedGoj[i].Clear();
        }
        spawnedGoj.Clear();

        for (int i = 0; i < spawnedLines.Count; i++)
		{
			for (int j = 0; j < spawnedLines[i].Count; j++)
			{
                Destroy(spawnedLines[i][j]);
			}
			spawnedLines[i].Clear();
		}
		spawnedLines.Clear();


        // Takes up to 21 newest entries reversed so the oldest is leftmost; with 5 entries,
        // data[4] lands first and data[0] last.
        List<int[]> _data = new List<int[]>();
        for (int i = 0; i < 21; i++)
        {
            if (20 - i < data.Count)  _data.Add(data[20 - i]);
        }


        // Rows 0-2 share one origin, and row 3 charts the sum with its own origin.
        for (int i = 0;i < 3;i++){
            _DrawPaths(_data, i, 52.5f, -7.4f, 48, 41);
        }

		//up
		_DrawPaths(_data, 3, 51.5f, 239.2f, 48, 41, true);
	}

    /// <summary>
    /// Point i sits at x0 + x * i, y0 + index * y, where index is face - 1 or sum / 3 - 1. Face 4
    /// at i = 2 lands at (148.5, 115.6); in the sum row a sum of 12 gives index 3 and y = 362.2.
    /// </summary>
    void _DrawPaths(List<int[]> data, int j, float x0, float y0, float x, float y, bool isUp = false)
    {

		Vector2 lastPos = Vector2.zero,
                currentPos = Vector2.zero;

		for (int i = 0; i < data.Count; i++)
		{

            float index = isUp ? 1f * (data[i][0] + data[i][1] + data[i][2]) /3 : data[i][j];

            index--;

            GameObject goj;


            if (!isUp)
            {
                goj = Instantiate(gojs[j], gojs[j].transform.parent, false);
            }
            else
            {
                // (index + 1) * 3 is the dice sum: up to 10 (XỈU) uses gojs[12], others gojs[11].
                if ((index + 1)  * 3 <= 10) goj = Instantiate(gojs[12], gojs[12].transform.parent, false);
                else goj = Instantiate(gojs[11], gojs[11].transform.parent, false);
            }


            currentPos = new Vector2(x0 + x * i, y0 +  index * y);
			goj.GetComponent<RectTransform>().anchoredPosition = currentPos;


			// Adding key j when Count < j + 1 works because rows are drawn in order 0 to 3.
			if (spawnedGoj.Count < j + 1)
			{
				spawnedGoj.Add(j, new List<GameObject>());
			}
			spawnedGoj[j].Add(goj);

            goj.SetActive(true);

			// Each line from the previous point is sent behind the points, offset by 8, stretched
			// by distance / 3 and turned toward the current point.
			if (i > 0)
			{
				GameObject lineEle = Instantiate(gojs[3 + j], gojs[3 + j].transform.parent, false);

				RectTransform rectt = lineEle.GetComponent<RectTransform>();
				rectt.SetAsFirstSibling();
				rectt.anchoredPosition = new Vector2(lastPos.x + 8, lastPos.y + 8);
				rectt.localScale = new Vector2(Vector2.Distance(lastPos, currentPos) / 3, 1);
				rectt.right = currentPos - lastPos;

				lineEle.gameObject.SetActive(true);

				if (spawnedLines.Count < j + 1)
				{
					spawnedLines.Add(j, new List<GameObject>());
				}
				spawnedLines[j].Add(lineEle);
			}



			lastPos = currentPos;

			if (i > 21) {
                break;
            }
		}
    }

    /// <summary>
    /// Fills 5-row columns top to bottom, oldest first: entry 7 lands in column 1, row 2 at (57.7,
    /// 96).
    /// </summary>
    void DrawReport2Down(List<int[]> data)
    {
        


        int x = 0, y = -1, tai = 0, xiu = 0;
		for (int i = 0; i < data.Count; i++)
		{
			y++;

			if (y == 5)
			{
				y = 0;
				x++;
			}
			Image numEle = Instantiate(popReport2DownEle, popReport2DownEle.transform.transform.parent, false);

			if ((data[i][0] + data[i][1] + data[i][2] ) > 10)
			{
                numEle.sprite = sprts[6];
                tai++;
			}
			else
			{
				numEle.sprite = sprts[7];
                xiu++;
			}
			numEle.GetComponent<RectTransform>().anchoredPosition = new Vector2(10 + 47.7f * x, 177 - 40.5f * y);
			numEle.gameObject.SetActive(true);

			spawnedReport2Eles.Add(numEle.gameObject);

            // Drawing stops once an element lands in column 20.
            if (x > 19) break;
		}


        txtReport2Total[2].text = "TÀI: " + tai;
        txtReport2Total[3].text = "XỈU: " + xiu;

        
	}

    /// <summary>
    /// Groups results into runs: a new column starts on a side change or after 5 in one column. For
    /// sums 12, 14, 8, the first two fill column 0 and 8 starts column 1.
    /// </summary>
    void DrawReport2Up(List<int[]> data)
	{
		// wasteCol columns overflow the 20 visible ones; when positive, the first wasteCol columns
		// are made but left hidden and the rest shift left, so a last column of 23 gives wasteCol
		// 4 and column 4 is drawn first.
		int wasteCol = _DrawReport2Up(data);
        App.Trace("- wasteCol  " + wasteCol, DebugColor.yellow);
		int x = 0, y = -1, tai = 0, xiu = 0;
        // Reads data[0] unchecked; ShowReport returns on empty history before calling this.
        bool wasTai = data[0][0] +  data[0][1] + data[0][2] > 10;

        for (int i = 0; i < data.Count; i++) {
            var a = data[i][0] + data[i][1] + data[i][2];

			if (y == 4) { y = -1; x++; }

            if (wasTai != (a > 10)) {
                if (y != -1) {
                    x++;
                    y = -1;
                }

                wasTai = !wasTai;
			}

			y++;
            var index = a > 10 ? 1 : 0;

            TextMeshProUGUI numEle = Instantiate(popReport2UpEle[index], popReport2UpEle[index].transform.transform.parent, false);

			numEle.text = a.ToString();
             
			if (wasteCol > 0)
                 {
            if (x - wasteCol > -1)
                    {
				numEle.GetComponent<RectTransform>().anchoredPosition = new Vector2(10 + 47.7f * (x - wasteCol), 481.4f - 40.5f * y);

                     if (a > 10) tai++;
                     else xiu++;

                     numEle.gameObject.SetActive(true);    
                    }
                 }
             else
             {
                 numEle.GetComponent<RectTransform>().anchoredPosition = new Vector2(10 + 47.7f * x, 481.4f - 40.5f * y);
                 numEle.gameObject.SetActive(true);

                 if (a > 10) tai++;
                 else xiu++;
             }
			// Hidden elements are tracked too, so the next ShowReport destroys them.
			spawnedReport2Eles.Add(numEle.gameObject);
		}

        txtReport2Total[0].text = "TÀI: " + tai;
        txtReport2Total[1].text = "XỈU: " + xiu;
	}

    /// <summary>
    /// Repeats DrawReport2Up's column rules without drawing and returns the last column index minus
    /// 19; the two must stay in step.
    /// </summary>
    int _DrawReport2Up(List<int[]> data)
    {
		int x = 0, y = -1;
		bool wasTai = data[0][0] + data[0][1] + data[0][2] > 10;
 
		for (int i = 0; i < data.Count; i++)
		{
			var a = data[i][0] + data[i][1] + data[i][2];

			if (y == 4) { y = -1; x++; }

			if (wasTai != (a > 10))
            {
				
				if (y != -1)
				{
					x++;
					y = -1;
				}

				wasTai = !wasTai;
			}

			y++;
		}
        
        return x - 19;
    }

    /// <summary>
    /// 99 opens the line-chart report, 98 the bead report, and other values toggle a chart row.
    /// </summary>
    public void ShowReport(int type)
    {
        switch (type)
        {
            case 99:
                if (historyData.Count == 0) return;
                // Title shows the newest match id, its side and its three faces.
                reportTitleText.text = "<color=yellow>#" + historyData[0][3] + "</color> " + (historyData[0][0] + historyData[0][1] + historyData[0][2] > 10 ? "TÀI " : "XỈU ") + historyData[0][0] + '-' + historyData[0][1] + "-" + historyData[0][2];

                DrawPaths(historyData);

				popReport1.SetActive(true);
                popReport2.SetActive(false);

				popReport.transform.position = popTargetPos.position;

				popReportBody.localScale = 0.95f * Vector2.one;
				popReport.SetActive(true);
				popReportBody.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);

                break;


            case 98:
                // Old beads are destroyed before the empty check so a stale grid never remains.
                for (int i = 0; i < spawnedReport2Eles.Count; i++)
                {
                    Destroy(spawnedReport2Eles[i]);
                }
                spawnedReport2Eles.Clear();


                if (historyData.Count == 0) return;

                // Reversed copy so the grids run oldest first.
                List<int[]> _data = new List<int[]>();
                for (int i = 0; i < historyData.Count; i++)
                {
                    _data.Add(historyData[historyData.Count - 1 - i]);
                }


                DrawReport2Up(_data);
                DrawReport2Down(_data);

				popReport1.SetActive(false);
                popReport2.SetActive(true);

                popReport.transform.position = popTargetPos.position;

				popReportBody.localScale = 0.95f * Vector2.one;
				popReport.SetActive(true);
				popReportBody.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);

                break;
            default:
                // Types 1-4 map to rows 0-3; the toggle indicator's new state drives every point
                // and line of that row. All rows chart the same results, so row 0's count fits
                // each row, provided DrawPaths has run.
                type--;
                gojs[7 + type].SetActive(!gojs[7 + type].activeSelf);

                for (int i = 0, l = spawnedGoj[0].Count; i < l; i++)
                {
                    spawnedGoj[type][i].SetActive(gojs[7 + type].activeSelf); 
                }

                for (int i = 0; spawnedLines.ContainsKey(type) && i < spawnedLines[type].Count; i++)
                {
                    spawnedLines[type][i].SetActive(gojs[7 + type].activeSelf);
                }

                break;
        }
    }

    /// <summary>
    /// Rebuilds the history strip from newest-first data; the newest dot is enlarged to 1.3 and
    /// bobs 10 units on an endless loop.
    /// </summary>
    void SetHistory(List<int[]> data)
    {
        for (int i = 0; i < spawnedHisEles.Count; i++)
        {
            Destroy(spawnedHisEles[i]);
        }
        spawnedHisEles.Clear();

		for (int i = 0; i < data.Count; i++)
		{
            Image numEle = Instantiate(hisEle, hisEle.transform.transform.parent, false);

			numEle.sprite = data[i][0] + data[i][1] + data[i][2] > 10 ? sprts[6] : sprts[7];

            if (i == 0)
            {
                numEle.transform.localScale = 1.3f * Vector2.one;
                numEle.transform.DOLocalMoveY(10, 0.25f).SetLoops(-1, LoopType.Yoyo); 
            }

			numEle.gameObject.SetActive(true);
			spawnedHisEles.Add(numEle.gameObject);

            // Breaking after index 15 shows at most 16 dots.
            if (i > 14) break;
		}
    }

    /// <summary>
    /// Rejects amounts below 200, e.g. 150, or above the local gold; totals change only when the
    /// RES_BET reply arrives.
    /// </summary>
    public void AddBet()
    {
        if (numCurrentBet < 200){
            LobbyCtl.Instance.dialogCtl.Show("Số tiền đặt tối thiểu là 200 GOLD.");
            return;
        }

        if (LobbyCtl.Instance.me.gold < numCurrentBet){
            LobbyCtl.Instance.dialogCtl.Show("Không thể đặt lớn hơn số dư tài khoản.");
            return;
        }

        var request = new TaixiuRequest()
        {
            type = (int)SendType.REQ_BET,
            bet = numCurrentBet,
            pot = numCurrentBetSide
        };

        SocketRequest.TaiXiuRequest(request);
    }



	/// <summary>
	/// Zeroing the texts restores the "0" marker, and zeroing the stored values makes the next pot
	/// tween start from 0.
	/// </summary>
	void SetNewMatch()
	{
		txtMyTotalBet[0].text = txtMyTotalBet[1].text = 0.ToString();

		txtAllBet[0].text = txtAllBet[1].text = 0.ToString();
        currentUserCount[0] = currentUserCount[1] =
		currentAllBet[0] = currentAllBet[1] = 0;

		txtUserCount[1].text = txtUserCount[0].text = 0.ToString();

		bigCountDownText[1].text = bigCountDownText[0].text = string.Empty;

		anim.gameObject.SetActive(false);
		for (int i = 0; i < 3; i++)
		{
			dices[i].gameObject.SetActive(false);
		}

        numCurrentBet = 0;
	}


    /// <summary>
    /// Rows arrive through OnUserHistory; the callback here only opens a dialog.
    /// </summary>
    public void ShowUserHistory()
    {
        SocketRequest.GetMinigameHistory(96, () => {
			LobbyCtl.Instance.dialogCtl.Show("Đã xảy ra lỗi khi load lịch sử TÀI XỈU.\nVui lòng thử lại sau.");
        });
    }

    /// <summary>
    /// Rebuilds the history popup: child texts 0-5 get id, time, side, amount, result and winnings.
    /// </summary>
    void OnUserHistory(JSONObject data)
    {
		for (int i = 0; i < spawnedPopupHisEles.Count; i++)
		{
			Destroy(spawnedPopupHisEles[i]);
		}
		spawnedPopupHisEles.Clear();


		for (int i = 0; i < data["history"].Count; i++)
		{
            GameObject goj = Instantiate(popHisEle, popHisEle.transform.parent, false);

            TextMeshProUGUI[] txts = goj.GetComponentsInChildren<TextMeshProUGUI>(true);

            txts[0].text = "#" + data["history"][i]["id"].i;
            txts[1].text = Regex.Unescape(data["history"][i]["time"].str);
            // The side is whichever pot got the larger bet, betMax being TÀI.
            txts[2].text = data["history"][i]["betMax"].i > data["history"][i]["betMin"].i ? "TÀI" : "XỈU";
            txts[3].text = App.FormatMoney(data["history"][i]["betMax"].i > data["history"][i]["betMin"].i ? data["history"][i]["betMax"].i : data["history"][i]["betMin"].i);
            txts[4].text = data["history"][i]["result"].str;
            txts[5].text = App.FormatMoney(data["history"][i]["win"].i);

            Image[] ims = goj.GetComponentsInChildren<Image>(true);

            // Even rows hide images 6-11 and odd rows 0-5, alternating two six-image sets.
            for (int x = 0; x < 6; x++)
            {
                ims[i % 2 == 0 ? x + 6 : x].gameObject.SetActive(false);
            }

            goj.SetActive(true);

			spawnedPopupHisEles.Add(goj);
		}

		popHis.transform.position = popTargetPos.position;
		popHisBody.localScale = 0.95f * Vector2.one;
		popHis.SetActive(true);
		popHisBody.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Pulses the winning side's image with 40 half-loops of 0.075 s (3 s), locks dragging, hides
    /// the bowl and after 1 s shows the result, e.g. m = 12 gives "KẾT QUẢ: TÀI 12".
    /// </summary>
    IEnumerator HideBowl(float waitFor, int side, int m)
    {
        yield return new WaitForSeconds(waitFor);

        // show anim
        taiXiuImg[side].transform.DOScale(1.2f, 0.075f).SetLoops(40, LoopType.Yoyo).OnComplete(() => {
            taiXiuImg[side].transform.localScale = Vector3.one;
        });

        dragController.dragAllow = false;

        batFg.SetActive(false);

        yield return new WaitForSeconds(1.0f);

        statusText.text = "KẾT QUẢ: " + (m > 10 ? "TÀI " + m : "XỈU " + m);
    }

    /// <summary>
    /// Asks the server to clear the player's bets; gold and totals change in the REQ_CLEAR reply.
    /// </summary>
    public void CancelBet()
    {   
        var request = new TaixiuRequest()
        {
            type = (int)SendType.REQ_CLEAR
        };

        SocketRequest.TaiXiuRequest(request);
    }

	#endregion
}
