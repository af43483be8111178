/*
 * Runs a free-gold popup with two paths: watching ads for a reward and exchanging referral codes.
 * Show subscribes to the referral-code reply event, fetches the player's code if none is
 * displayed, locks the ad buttons for three seconds and sets up the ad SDK once. DoAction checks a
 * daily quota that CheckAdsCountPerDay counts up in LobbyCtl.Instance.localSavedData before an ad
 * is shown, and counts back down if the ad had not loaded. Closing an ad reloads the next one and
 * sends SocketRequest.IapTopup to credit the player; for video this happens only after the
 * rewarded callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using DG.Tweening;

public class FreeGoldCtl : MonoBehaviour
{
	public Transform body;

	public TextMeshProUGUI myRefCodeText;
	public TextMeshProUGUI refCodeDes;
	public TextMeshProUGUI[] adsCountText;
	public TMP_InputField idIpf;
	public TMP_InputField codeIpf;
	public Button[] btns;

	/// <summary>
	/// Guards InItAdsSetUp so that ad IDs are chosen and video handlers attached only once per
	/// panel instance.
	/// </summary>
	bool adsIsSet;

	//ADS
	[HideInInspector]
	public string ADS_APP_ID { get; set; } 
	[HideInInspector]
	public string ADS_BANNER_FULL_ID { get; set; } 
	[HideInInspector]
	public string ADS_VIDEO_ID { get; set; }

	string[] APP_ID =
	{
		"YOUR_ADMOB_APP_ID_1",
		"YOUR_ADMOB_APP_ID_2"
	};
	string[] BANNER_ID =
	{
		"YOUR_ADMOB_INTERSTITIAL_ID_1",
		"YOUR_ADMOB_INTERSTITIAL_ID_2"
	};
	string[] VIDEO_ID =
	{
		"YOUR_ADMOB_REWARDED_ID_1",
		"YOUR_ADMOB_REWARDED_ID_2",
	};

	public RewardBasedVideoAd AdsVideo { get; set; } //Video
	public InterstitialAd AdsBannerFull { get; set; }
	string osType = "Android";

	/// <summary>
	/// Set by the rewarded callback and cleared when a video opens, so the close handler pays out
	/// only for a video watched through to its reward.
	/// </summary>
	bool isRewarded;

	void Start()
	{
		// These initial IDs are replaced by one of the configured pairs when InItAdsSetUp first
		// runs.
		ADS_APP_ID = "ca-app-pub-3940256099942544~3347511713";
		ADS_BANNER_FULL_ID = "ca-app-pub-3940256099942544/1033173712";
		ADS_VIDEO_ID = "ca-app-pub-3940256099942544/5224354917";

		this.gameObject.SetActive(false);
	}


	void OnDisable()
	{
		// Pairs with the subscription in Show, so a hidden panel stops receiving referral replies.
		WebSocketClient.Ws.OnUpdateRefCodeDone -= OnUpdateRefCode;
	}

	void OnDestroy()
	{
		// The video ad is shared and outlives this panel, so a restarted lobby's panel is not served twice.
		if (AdsVideo == null) return;
		AdsVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
		AdsVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
		AdsVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
		AdsVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
		AdsVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
		AdsVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
		AdsVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
	}

	public void Show()
	{
		WebSocketClient.Ws.OnUpdateRefCodeDone += OnUpdateRefCode;

		// The code is requested only while the text is still empty. Once a reply fills it, later
		// opens reuse it.
		if (myRefCodeText.text.Length == 0)
		{
			GetRefCode();
		}

		SetAdsBtn(false);
		// Invoke calls the method by name, so renaming _SetAdsBtn breaks this without any error.
		// The buttons re-enable after 3 seconds.
		Invoke("_SetAdsBtn", 3);

		InItAdsSetUp();
		SetAdsCount();

		this.transform.position = LobbyCtl.Instance.popUpTargetPos.position;
		this.gameObject.SetActive(true);


		//Animation
		body.localScale = 0.95f * Vector2.one;
		body.DOScale(Vector3.one, 0.125f).SetEase(Ease.OutBack);
	}

	/// <summary>
	/// Shows the remaining views as the configured daily limit minus the saved count. For example,
	/// a limit of 5 with video_count 2 shows (3).
	/// </summary>
	void SetAdsCount()
	{
		adsCountText[0].text = "(" + (LobbyCtl.Instance.GameConfig["custom_ads_id"]["video_count_per_day"].i - LobbyCtl.Instance.localSavedData["ads"]["video_count"].i) + ")";
		adsCountText[1].text = "(" + (LobbyCtl.Instance.GameConfig["custom_ads_id"]["interstitial_count_per_day"].i - LobbyCtl.Instance.localSavedData["ads"]["banner_count"].i) + ")";
	}

	void SetAdsBtn(bool isActive = true)
	{
		btns[1].interactable = isActive;
		btns[0].interactable = isActive;
	}

	/// <summary>
	/// Parameterless form for Invoke, which cannot pass the isActive argument.
	/// </summary>
	void _SetAdsBtn()
	{
		btns[1].interactable = true;
		btns[0].interactable = true;
	}

	void InItAdsSetUp()
	{
		if (adsIsSet) return;
		adsIsSet = true;
		// Random.Range with int bounds excludes the upper bound, so rnd is 0 or 1 and picks the
		// same index from all three ID arrays.
		int rnd = Random.Range(0, 2);
		if (rnd == 0)
		{
			ADS_APP_ID = APP_ID[0];
			ADS_VIDEO_ID = VIDEO_ID[0];
			ADS_BANNER_FULL_ID = BANNER_ID[0];
		}
		else
		{
			ADS_APP_ID = APP_ID[1];
			ADS_VIDEO_ID = VIDEO_ID[1];
			ADS_BANNER_FULL_ID = BANNER_ID[1];
		}
		MobileAds.Initialize(ADS_APP_ID);

		AdsVideo = RewardBasedVideoAd.Instance; //Video
		// Handlers attached here are detached in OnDestroy.
		AdsVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
		AdsVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
		AdsVideo.OnAdOpening += HandleRewardBasedVideoOpened;
		AdsVideo.OnAdStarted += HandleRewardBasedVideoStarted;
		AdsVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
		AdsVideo.OnAdClosed += HandleRewardBasedVideoClosed;
		AdsVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

		RequestRewardBasedVideo();

		RequestInterstitial();
	}

	private void RequestRewardBasedVideo()
	{

		// A load that throws shows a dialog. Load failures reported later only reach
		// HandleRewardBasedVideoFailedToLoad, which just traces them.
		try
		{
			AdsVideo.LoadAd(CreateAdRequest(), ADS_VIDEO_ID);
		}
		catch
		{
			LobbyCtl.Instance.dialogCtl.Show("THÔNG BÁO", "Chưa thể load quảng cáo vào lúc này. Vui lòng thử lại sau");
		}
	}


	#region RewardBasedVideoAd callback handlers

	public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
	{
		App.Trace("HandleRewardBasedVideoLoaded event received");
	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		App.Trace("HandleRewardBasedVideoFailedToLoad event received with message: "
						 + args.Message);
	}

	/// <summary>
	/// Runs one second after DoAction found no loaded video. It refunds the view
	/// CheckAdsCountPerDay already counted (never going below 0), then re-enables the buttons and
	/// refreshes the remaining count.
	/// </summary>
	void _HandleRewardBasedVideoFailedToLoad()
	{
		LobbyCtl.Instance.dialogCtl.Show("Không thể load video lúc này, Vui lòng thử lại sau!", "ĐỒNG Ý");
		int curr_vid_count = (int)LobbyCtl.Instance.localSavedData["ads"]["video_count"].i;
		if (curr_vid_count > 0)
		{
			LobbyCtl.Instance.localSavedData["ads"]["video_count"].i = curr_vid_count - 1;
			LobbyCtl.Instance.SaveLocalData();
		}

		SetAdsBtn(true);
		SetAdsCount();
	}

	public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
	{
		App.Trace("HandleRewardBasedVideoOpened event received");
		isRewarded = false;
	}

	public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
	{
		App.Trace("HandleRewardBasedVideoStarted event received");
	}

	public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
	{
		App.Trace("HandleRewardBasedVideoClosed event received");


		// Locks the buttons, starts loading the next video right away and unlocks them after 3
		// seconds.
		SetAdsBtn(false);
		RequestRewardBasedVideo();
		Invoke("_SetAdsBtn", 3);

		// isRewarded is true only if the rewarded event arrived after the last open. Otherwise the
		// player is told to watch to the end.
		if (isRewarded)
		{
			SocketRequest.IapTopup("com.game.bai.syvelio.ads_video_50", Const.providerCode + "_" + osType + "_video", "06/11/2015", "gamebai.syrirel.online.phom.tienlen.miennam.mienphi", "gamebai.syrirel.online.phom.tienlen.miennam.mienphi.100k", "11111111", "apple","yo");
		}
		else
		{
			LobbyCtl.Instance.dialogCtl.Show("Vui lòng xem hết quảng cáo để nhận thưởng", "ĐỒNG Ý");
		}


	}

	public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
	{
		string type = args.Type;
		double amount = args.Amount;
		App.Trace("HandleRewardBasedVideoRewarded event received for "
						+ amount.ToString() + " " + type);
		isRewarded = true;
	}


	public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
	{
		App.Trace("HandleRewardBasedVideoLeftApplication event received");

	}
	#endregion

	void RequestInterstitial()
	{
		// The previous interstitial is destroyed before a fresh one is built, since an
		// interstitial object shows only once. Its handlers go with it.
		if (AdsBannerFull != null)
		{
			AdsBannerFull.Destroy();
		}

		// Create an interstitial.
		AdsBannerFull = new InterstitialAd(ADS_BANNER_FULL_ID);

		// Register for ad events.
		AdsBannerFull.OnAdLoaded += HandleInterstitialLoaded;
		AdsBannerFull.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		AdsBannerFull.OnAdOpening += HandleInterstitialOpened;
		AdsBannerFull.OnAdClosed += HandleInterstitialClosed;
		AdsBannerFull.OnAdLeavingApplication += HandleInterstitialLeftApplication;

		// Load an interstitial ad.
		try
		{
			AdsBannerFull.LoadAd(CreateAdRequest());
		}
		catch
		{
			LobbyCtl.Instance.dialogCtl.Show("Không thể load quảng cáo lúc này, Vui lòng thử lại sau!", "ĐỒNG Ý");
		}
	}

	#region Interstitial callback handlers

	public void HandleInterstitialLoaded(object sender, System.EventArgs args)
	{
		App.Trace("HandleInterstitialLoaded event received");
	}

	/// <summary>
	/// Interstitial counterpart of _HandleRewardBasedVideoFailedToLoad, refunding banner_count
	/// instead.
	/// </summary>
	void _HandleInterstitialFailedToLoad()
	{
		LobbyCtl.Instance.dialogCtl.Show("Không thể load quảng cáo lúc này, Vui lòng thử lại sau!", "ĐỒNG Ý");
		int curr_ban_count = (int)LobbyCtl.Instance.localSavedData["ads"]["banner_count"].i;
		if (curr_ban_count > 0)
		{
			LobbyCtl.Instance.localSavedData["ads"]["banner_count"].i = curr_ban_count - 1;
			LobbyCtl.Instance.SaveLocalData();
		}

		SetAdsBtn(true);
		SetAdsCount();
	}

	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		App.Trace("HandleInterstitialFailedToLoad event received with message: "
						+ args.Message);
	}

	public void HandleInterstitialOpened(object sender, System.EventArgs args)
	{
		App.Trace("HandleInterstitialOpened event received");
	}

	public void HandleInterstitialClosed(object sender, System.EventArgs args)
	{
		App.Trace("HandleInterstitialClosed event received");

		SetAdsBtn(false);
		RequestInterstitial();
		Invoke("_SetAdsBtn", 2);


		// Unlike the video path, every closed interstitial is credited, with no check that it was
		// watched to completion.
		SocketRequest.IapTopup("com.game.bai.syvelio.ads_banner_10", Const.providerCode + "_" + osType + "_banner", "06/11/2015", "gamebai.syrirel.online.phom.tienlen.miennam.mienphi", "gamebai.syrirel.online.phom.tienlen.miennam.mienphi.100k", "11111111", "apple", "yo");
	}

	public void HandleInterstitialLeftApplication(object sender, System.EventArgs args)
	{
		App.Trace("HandleInterstitialLeftApplication event received");
	}
	#endregion

	private AdRequest CreateAdRequest()
	{
		return new AdRequest.Builder().Build();
	}

	public void GetRefCode()
	{
		// Sends -1, -1 and an empty code. The reply arrives through OnUpdateRefCodeDone and is
		// handled in OnUpdateRefCode.
		SocketRequest.UpdateRefCode(-1, -1, string.Empty);
	}

	public void SendRefCode()
	{
		// If the ID field is not an integer, TryParse leaves refUserId at 0 and the request is
		// still sent.
		int.TryParse(idIpf.text, out int refUserId);
		SocketRequest.UpdateRefCode(refUserId, 0, codeIpf.text);
	}

	private void OnUpdateRefCode(WarpResponseResultCode status, JSONObject data)
	{
		// On success with a ref_code field, this shows the player's ID, the first six characters
		// of the code and the reward amount. A failure that carries data shows its desc, and null
		// data is ignored.
		if (status == WarpResponseResultCode.SUCCESS && data != null)
		{
			App.Trace("UPDATE Refcode success");

			if (data.HasField("ref_code"))
			{
				myRefCodeText.text = "ID: " + LobbyCtl.Instance.me.id + "\nCODE: " + data["ref_code"].str.Substring(0, 6);
				refCodeDes.text = "Vui lòng nhập ID và mã chia sẻ của người giới thiệu để nhận ngay " + App.FormatMoney(data["value"].i) + " " + Const.moneyName;
			}
		}
		else if (data != null)
		{
			LobbyCtl.Instance.dialogCtl.Show(data["desc"].str, "ĐỒNG Ý");
		}
	}

	/// <summary>
	/// Handles show_video and show_banner_full. Any other type does nothing.
	/// </summary>
	public void DoAction(string type)
	{
		switch (type)
		{
			case "show_video":

				// The quota check also counts this view, so the count is taken before knowing
				// whether an ad is ready.
				if (!CheckAdsCountPerDay("video"))
				{
					LobbyCtl.Instance.dialogCtl.Show("Số lượt xem vượt quá hạn mức trong ngày.", "ĐỒNG Ý");
					return;
				}
				if (AdsVideo.IsLoaded())
				{
					SetAdsCount();
					AdsVideo.Show();
				}
				else
				{
					// When no video is loaded, the refund runs one second later while a new load
					// starts now.
					Invoke("_HandleRewardBasedVideoFailedToLoad",1);
					RequestRewardBasedVideo();
				}
				break;
			case "show_banner_full":

				if (!CheckAdsCountPerDay("banner"))
				{
					LobbyCtl.Instance.dialogCtl.Show("Số lượt xem vượt quá hạn mức trong ngày.", "ĐỒNG Ý");
					return;
				}
				if (AdsBannerFull.IsLoaded())
				{
					SetAdsCount();
					AdsBannerFull.Show();
				}
				else
				{
					Invoke("_HandleInterstitialFailedToLoad", 1);
					RequestInterstitial();
				}
				break;
		}
	}

	/// <summary>
	/// Returns whether another view of this type is allowed today and, if so, records it.
	/// </summary>
	public bool CheckAdsCountPerDay(string type)
	{
		// Days are compared as culture short-date strings. Any change from the saved string,
		// including the empty first-run value, counts as a new day.
		string curr_date = System.DateTime.Today.ToString("d");
		string saved_date = PlayerPrefs.GetString("reward_curr_time", string.Empty);

		// A new day resets both counts to 1, counting this view as the first of either type, and
		// allows it without checking the limit.
		if (saved_date != curr_date) //New day
		{
			PlayerPrefs.SetString("reward_curr_time", curr_date);
			LobbyCtl.Instance.localSavedData["ads"]["banner_count"].i = 1;
			LobbyCtl.Instance.localSavedData["ads"]["video_count"].i = 1;
			LobbyCtl.Instance.SaveLocalData();
			PlayerPrefs.Save();

			return true;
		}
		else
		{
			App.Trace(LobbyCtl.Instance.localSavedData["ads"].ToString(), DebugColor.yellow);



			if (saved_date == curr_date)
			{
				if (type == "banner")
				{
					int curr_ban_count = (int)LobbyCtl.Instance.localSavedData["ads"]["banner_count"].i;

					// A view is allowed while the count is below the daily limit. With a limit of
					// 3, counts 0, 1 and 2 pass and become 1, 2 and 3, while a count of 3 is
					// refused.
					if (curr_ban_count < LobbyCtl.Instance.GameConfig["custom_ads_id"]["interstitial_count_per_day"].i)
					{
						curr_ban_count++;

						LobbyCtl.Instance.localSavedData["ads"]["banner_count"].i = curr_ban_count;
						LobbyCtl.Instance.SaveLocalData();

						SetAdsCount();

						return true;
					}
				}

				if (type == "video")
				{
					int curr_video_count = (int)LobbyCtl.Instance.localSavedData["ads"]["video_count"].i;

					if (curr_video_count < LobbyCtl.Instance.GameConfig["custom_ads_id"]["video_count_per_day"].i)
					{
						curr_video_count++;

						LobbyCtl.Instance.localSavedData["ads"]["video_count"].i = curr_video_count;
						LobbyCtl.Instance.SaveLocalData();

						SetAdsCount();

						return true;
					}
				}
			}
		}

		// Reached when the limit has been hit, or when type is neither banner nor video.
		return false;
	}
}
