/*
 * Feedback popup that opens with a short scale bounce, sends non-empty text as an OTHER feedback
 * request, and closes when the server's result arrives.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class FeedBackCtl : MonoBehaviour
{
	public Transform body;
	public TMP_InputField ipf;

	void Start()
	{
		gameObject.SetActive(false);
	}

	public void Show()
	{
		// Paired with the removal in OnDisable, which also runs when the response handler
		// deactivates the popup.
		WebSocketClient.Ws.OnFeedbackDone += OnFeedbackDone;
		ipf.text = string.Empty;
		transform.position = LobbyCtl.Instance.popUpTargetPos.position;
		gameObject.SetActive(true);
		body.localScale = 0.95f * Vector2.one;
		body.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);
	}

	public void SendFeedBacK()
	{
		// Empty input sends nothing and keeps the popup open.
		if (ipf.text.Length == 0)
			return;
		SocketRequest.Feedback(FeedbackType.OTHER, ipf.text);
	}

	void OnFeedbackDone(WarpResponseResultCode status)
	{
		// Closes on any status; only SUCCESS shows the thank-you dialog.
		gameObject.SetActive(false);
		if (status == WarpResponseResultCode.SUCCESS)
		{
			LobbyCtl.Instance.dialogCtl.Show("Cảm ơn bạn đã gửi góp ý. Chúng tôi sẽ xem xét và phản hồi sớm nhất!", "ĐỒNG Ý", null);
		}
	}
	void OnDisable()
	{
		WebSocketClient.Ws.OnFeedbackDone -= OnFeedbackDone;
	}
}
