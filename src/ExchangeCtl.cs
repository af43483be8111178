/*
 * Builds an exchange popup that turns gold into cards and lists exchange history, all through
 * encrypted HTTP posts. Each request puts a JSON body (api_key plus any user fields) through
 * App.EncryptString with Const.AES_KEY and AES_IV, sends it as the form field data, and decrypts
 * the reply the same way. Show loads the card catalogue once, cloning ele for every provider and
 * card pair, and clicking a row runs ExchangeOnServer. ShowHis and ShowAllUserHis clear the
 * history rows held in spawnedObjs before cloning a template per entry, and OnDisable clears them
 * too, while catalogue rows stay for the panel's life.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using DG.Tweening;
using System.Text.RegularExpressions;

public class ExchangeCtl : MonoBehaviour
{
	public TelcoCtl ele;
	public GameObject hisEle;
	public GameObject hisEleAll;
	[Header("===== Others")]
	public Transform body;

	bool isLoaded;

	/// <summary>
	/// Holds only history rows cloned by _LoadHis. Catalogue rows from _GetConfig are not added
	/// here, so destroying these never touches the catalogue.
	/// </summary>
	List<GameObject> spawnedObjs = new List<GameObject>();

	void Start()
	{
		// The template is hidden so that only its clones appear in the list.
		ele.gameObject.SetActive(false);
		this.gameObject.SetActive(false);
	}

	public void Show()
	{
		this.transform.position = LobbyCtl.Instance.popUpTargetPos.position;
		this.gameObject.SetActive(true);
		// isLoaded is set inside _GetConfig, so the catalogue is requested once per panel and kept
		// across hides.
		if (!isLoaded) StartCoroutine(_GetConfig());

		//Animation
		body.localScale = 0.95f * Vector2.one;
		body.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);
	}

	void OnDisable()
	{
		for (int i = 0; i < spawnedObjs.Count; i++)
		{
			Destroy(spawnedObjs[i]);
		}
		spawnedObjs.Clear();
	}

	IEnumerator _GetConfig()
	{
		// This is set before the request starts, so a second Show during the request does not
		// start another catalogue load.
		isLoaded = true;


		WWWForm form = new WWWForm();

		JSONObject data_rq = new JSONObject();
		data_rq.AddField("api_key", "YOUR_API_KEY");

		form.AddField("data", App.EncryptString(data_rq.ToString(), Const.AES_KEY, Const.AES_IV));

		using UnityWebRequest www = UnityWebRequest.Post(WebSocketClient.outSideHttpRequest + "dap-trung/get-config", form);

		yield return www.SendWebRequest();

		// On a network or HTTP error the coroutine stops without showing a message.
		if (www.isNetworkError || www.isHttpError)
		{
			yield break;
		}

		var res = new JSONObject(App.DecryptString(www.downloadHandler.text, Const.AES_KEY, Const.AES_IV));
		App.Trace(res.ToString(), DebugColor.yellow);
		// Rows are the cross product of providers and card denominations. For example, 2 providers
		// and 3 cards give 6 rows, each with the card's gold cost and money value and the
		// provider's name and code.
		for (var j = 0; j < res["provider"].Count; j++)
		{
			for (var i = 0; i < res["card"].Count; i++)
			{
				// A missing field, or a gold or money string that long.Parse rejects, throws here
				// and skips only that row.
				try
				{
					var ctl = Instantiate(ele, ele.transform.parent, false);
					ctl.Cost = long.Parse(res["card"][i]["gold"].str);
					ctl.Value = long.Parse(res["card"][i]["money"].str);
					ctl.Name = res["provider"][j]["name"].str;
					ctl.Code = res["provider"][j]["code"].str;
					ctl.FillData(() =>
					{
						// The lambda captures ctl, so each row's button exchanges its own cost and
						// provider code.
						StartCoroutine(ExchangeOnServer(ctl.Cost, ctl.Code));
					});
					ctl.gameObject.SetActive(true);
				}
				catch (System.Exception ex)
				{
					App.Trace("Error when Instantiate exchange config : " + ex.ToString());
				}
			}
		}
	}

	/// <summary>
	/// Asks the server to exchange gold for a card from the given provider and reports the outcome
	/// in a dialog. No balance is changed locally.
	/// </summary>
	IEnumerator ExchangeOnServer(long gold, string provider)
	{
		WWWForm form = new WWWForm();

		JSONObject data_rq = new JSONObject();
		data_rq.AddField("api_key", "YOUR_API_KEY");
		data_rq.AddField("user_id", LobbyCtl.Instance.me.id);
		data_rq.AddField("gold", gold);
		data_rq.AddField("provider", provider);

		form.AddField("data", App.EncryptString(data_rq.ToString(), Const.AES_KEY, Const.AES_IV));

		using UnityWebRequest www = UnityWebRequest.Post(WebSocketClient.outSideHttpRequest + "dap-trung", form);

		yield return www.SendWebRequest();

		if (www.isNetworkError || www.isHttpError)
		{
			App.Trace("Error when exchange on server " + www.error, DebugColor.red);
			LobbyCtl.Instance.dialogCtl.Show("Đã xảy ra lỗi. Vui lòng thử lại sau", "ĐỒNG Ý");
			yield break;
		}
		try
		{
			var res = new JSONObject(App.DecryptString(www.downloadHandler.text, Const.AES_KEY, Const.AES_IV));
			App.Trace("OPEN EGG DATA = " + res.ToString(), DebugColor.y);
			if (res["status"].i > 1)
			{
				LobbyCtl.Instance.dialogCtl.Show("Thẻ tạm hết. Vui lòng thử lại sau", "ĐỒNG Ý");
			}
			else
			{
				LobbyCtl.Instance.dialogCtl.Show(Regex.Unescape(res["message"].str), "ĐỒNG Ý");
			}
		}
		catch (System.Exception ex)
		{
			App.Trace("Error when exchange " + ex.ToString());
		}
	}

	public void ShowHis()
	{
		// Hides the template so only clones show, then drops the previous rows so that switching
		// between personal and all-user history does not pile them up.
		hisEle.SetActive(false);
		for (int i = 0; i < spawnedObjs.Count; i++)
		{
			Destroy(spawnedObjs[i]);
		}
		spawnedObjs.Clear();
		StartCoroutine(_LoadHis(hisEle));
	}

	/// <summary>
	/// Fetches the first page of up to 20 history entries, filtered to the current user when
	/// isMeOnly is true, and clones eleToInstantiate beside the template for each entry.
	/// </summary>
	IEnumerator _LoadHis(GameObject eleToInstantiate, bool isMeOnly = true)
	{
		WWWForm form = new WWWForm();

		JSONObject data_rq = new JSONObject();
		data_rq.AddField("api_key", "YOUR_API_KEY");
		if (isMeOnly) data_rq.AddField("user_id", LobbyCtl.Instance.me.id);
		data_rq.AddField("page", 1);
		data_rq.AddField("limit", 20);

		form.AddField("data", App.EncryptString(data_rq.ToString(), Const.AES_KEY, Const.AES_IV));

		LobbyCtl.Instance.ShowLoadingIcon(true);
		using UnityWebRequest www = UnityWebRequest.Post(WebSocketClient.outSideHttpRequest + "dap-trung/history", form);
		yield return www.SendWebRequest();

		if (www.isNetworkError || www.isHttpError)
		{
			App.Trace("Error when load exchange his: " + www.error, DebugColor.red);
			LobbyCtl.Instance.ShowLoadingIcon(false);
			LobbyCtl.Instance.dialogCtl.Show("Đã xảy ra lỗi. Vui lòng thử lại sau", "ĐỒNG Ý");
		}
		else
		{
			LobbyCtl.Instance.ShowLoadingIcon(false);
			try
			{
				var res = new JSONObject(App.DecryptString(www.downloadHandler.text, Const.AES_KEY, Const.AES_IV));
				App.Trace("Exchange his status = " + res["status"].i, DebugColor.yellow);
				// Any status other than 1 is shown as the server's message, and no rows are built.
				if (res["status"].i != 1)
				{
					LobbyCtl.Instance.dialogCtl.Show(Regex.Unescape(res["message"].str), "ĐỒNG Ý");
				}
				else
				{
					for (int i = 0; i < res["data"].Count; i++)
					{
						var obj = Instantiate(eleToInstantiate, eleToInstantiate.transform.parent, false);
						// Texts and images are addressed by their order in the template hierarchy,
						// so reordering the template's children changes which field lands where.
						var text = obj.GetComponentsInChildren<TextMeshProUGUI>();
						var images = obj.GetComponentsInChildren<Image>();

						if (isMeOnly)
						{
							text[0].text = res["data"][i]["datetime"].str;
							text[1].text = res["data"][i]["serial"].str;
							text[2].text = res["data"][i]["pin"].str;
							text[3].text = res["data"][i]["net"].str;
							text[4].text = Regex.Unescape(res["data"][i]["money"].str);
							// Each personal row carries two sets of five images. Even rows hide
							// indices 5 to 9 and odd rows hide 0 to 4, so i = 0 keeps 0-4 and i =
							// 1 keeps 5-9, alternating the row styling.
							for (int j = 0; j < 5; j++)
							{
								images[(i % 2 == 0 ? j + 5 : j)].gameObject.SetActive(false);
							}
						}
						else
						{
							// All-user rows use two sets of four images, alternated the same way:
							// even rows hide 4 to 7 and odd rows hide 0 to 3.
							for (int j = 0; j < 4; j++)
							{
								images[(i % 2 == 0 ? j + 4 : j)].gameObject.SetActive(false);
							}
							text[0].text = res["data"][i]["datetime"].str;
							text[1].text = Regex.Unescape(res["data"][i]["user_name"].str);
							text[2].text = res["data"][i]["net"].str;
							text[3].text = Regex.Unescape(res["data"][i]["money"].str);
						}


						// The row is tracked so that the next history load, or OnDisable, destroys
						// it.
						spawnedObjs.Add(obj);

						obj.SetActive(true);
					}

				}
			}
			catch (System.Exception ex)
			{
				App.Trace("Error when Instantiate exchange his: " + ex.ToString(), DebugColor.red);
				LobbyCtl.Instance.dialogCtl.Show("Đã xảy ra lỗi. Vui lòng thử lại sau", "ĐỒNG Ý");
			}
		}
	}

	/// <summary>
	/// Works like ShowHis but for every user's history, using the hisEleAll template and sending no
	/// user_id filter.
	/// </summary>
	public void ShowAllUserHis()
	{
		hisEleAll.SetActive(false);
		for (int i = 0; i < spawnedObjs.Count; i++)
		{
			Destroy(spawnedObjs[i]);
		}
		spawnedObjs.Clear();
		StartCoroutine(_LoadHis(hisEleAll, false));
	}
}
