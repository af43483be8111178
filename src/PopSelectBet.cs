/*
 * A popup that counts three pot values up from zero and returns the player's chosen bet through a
 * callback. For a nonzero choice it also sends a leave-room request before the callback runs, then
 * it hides itself.
 */
using TMPro;
using UnityEngine;

public class PopSelectBet : MonoBehaviour
{
	private System.Action<long> callBack;
	public Transform targetpos;
	public TextMeshProUGUI[] txts;
	
	void Start ()
	{
		txts[0].text = txts[1].text = txts[2].text = string.Empty;
        gameObject.SetActive(false);
    }

	public void Show(long[] values, System.Action<long> callBack)
	{
        // The callback is stored only once, so later Show calls keep the first one.
        if(this.callBack == null)
        {
            if (callBack != null)
            {
                this.callBack = callBack;
            }
        }
		transform.position = targetpos.position;
		gameObject.SetActive (true);
		// values must hold at least three entries, one per text field.
		App.Trace("POT VALUE " + values[0] + "|" + values[1] + "|" + values[2], DebugColor.normal);
		StartCoroutine(App.TweenNum(txts[0],0,values[0],3f,1.2f,0f));
		StartCoroutine(App.TweenNum(txts[1],0,values[1],3f,1.2f,0f));
		StartCoroutine(App.TweenNum(txts[2],0,values[2],3f,1.2f,0f));
	}

	public void SelectBetValue(int value)
	{
        // A nonzero choice sends LEAVE_ROOM with roomId 0, packed with ZenMessagePack.
        if(value != 0)
        {
            int id = 0;
            var room = new RoomRequest { roomId = id };
            var packData = ZenMessagePack.SerializeObject(room);
            WebSocketClient.Ws.Send(WarpRequestTypeCode.LEAVE_ROOM, packData);
        }
		if(callBack != null)
		{
			callBack(value);
		}
		gameObject.SetActive(false);
	}
}
