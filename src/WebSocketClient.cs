/*
 * Keeps a TCP connection to the game server, wraps each outgoing request in a 16-byte binary
 * header followed by a MessagePack payload, and turns incoming bytes into response and notify
 * frames that it raises as C# events. Start polls ReceiveData every 0.03 s, but nothing is read
 * until ConnectSocket's success callback sets isConnected. Incoming bytes pile up in currentData
 * across polls, so a frame split over several reads is handled only once all its bytes have
 * arrived. Send can start a timeout coroutine per code, and OnResponse cancels it through
 * StopTimeOut when the matching reply arrives. The static Ws property gives other code a shared
 * handle to this component.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Connecting, reply parsing and timeouts all run as coroutines on this component, so they stop if
/// its GameObject is deactivated or destroyed.
/// </summary>
public class WebSocketClient : MonoBehaviour {
	public TCPSocket client_socket;
	/// <summary>
	/// ConnectSocket reads these statics on each call, so changing them affects only the next
	/// connect, not an open socket.
	/// </summary>
	public static string warp_host = "psrv.game.example";
	public static int warp_port = 8788;
	const string prod_server = "psrv.game.example";
	const int prod_port = 8788;
	const string httpRequestServer = "http://game-service.example/api/";
	public static string httpRequest = "http://game-service.example/api/";
	public static string outSideHttpRequest = "https://api.game.example/";
	/// <summary>
	/// Wait in seconds used when a Send overload gets the default timeOutDuration of -1.
	/// </summary>
	const float recieveTimeOut = 5f;
	/// <summary>
	/// Holds running timeout coroutines keyed by the ToString of a code. Send sends nothing while a
	/// timeout for the same key is still running.
	/// </summary>
	TimeOutHelper timeOutHelper = new TimeOutHelper ();
	int mSessionID;
	/// <summary>
	/// Written into the header of every outgoing request. It is cast to int there, so only the low
	/// 32 bits are sent.
	/// </summary>
	public int sessionId {
		get {
			return mSessionID;
		}
		set {
			mSessionID = value;
		}
	}

	/// <summary>
	/// Assigned in Awake, so the most recent instance to wake is the one everyone reaches through
	/// Ws.
	/// </summary>
	public static WebSocketClient Ws {
		get;
		private set;
	}

	/// <summary>
	/// Set only by the connect success callback and cleared by CloseSocket. It gates both polling
	/// and StartConnect.
	/// </summary>
	bool isConnected;
	/// <summary>
	/// Kept so CloseSocket can stop a connect attempt that is still running.
	/// </summary>
	IEnumerator connectCoroutine;

	private void Awake () {
		Ws = this;
	}
	private void Start () {
		// Polls about 33 times a second after a one-second delay. The method is found by its
		// string name, so renaming ReceiveData would silently stop all receiving.
		InvokeRepeating ("ReceiveData", 1.0f, 0.03f);

		StartCoroutine (HttpRequest.Instance.GetAPIToken ());
	}
	/// <summary>
	/// When already connected the callback runs at once. Otherwise it runs only after a successful
	/// connect, and on failure the restart dialog appears instead.
	/// </summary>
	public void StartConnect (Action callback) {
		if (!isConnected) {
			ConnectSocket (callback);
			return;
		}
		callback ();
	}

	private void ConnectSocket (Action callback) {
		// Each connect builds a fresh TCPSocket from the current static host and port.
		client_socket = new TCPSocket (warp_host, warp_port);

		// The first lambda runs on a successful connect, the second on failure; failure leaves
		// isConnected false.
		connectCoroutine = client_socket.Connect (() => {
			App.Trace ("CONNECTED", DebugColor.normal);
			isConnected = true;
			if (callback != null) callback.Invoke ();
		}, () => {
			LobbyCtl.Instance.dialogCtl.Show ("Mất kết nối. Vui lòng khởi động lại trò chơi.", "ĐỒNG Ý", () => {
				LobbyCtl.Instance.ReStartTheGame ();
			});
		});
		StartCoroutine (connectCoroutine);
	}

	/// <summary>
	/// Each step checks for null first, so this can run even when no socket or connect coroutine
	/// exists.
	/// </summary>
	public void CloseSocket () {
		if (connectCoroutine != null) {
			StopCoroutine (connectCoroutine);
			connectCoroutine = null;
		}
		if (client_socket != null) client_socket.Close ();
		isConnected = false;
		App.Trace ("Socket Closed.", DebugColor.normal);
	}

	#region SEND - RECEIVE DATA
	/// <summary>
	/// Example: Send(code, data, onTimeout) with the default -1 waits 5 s; if no StopTimeOut for
	/// code arrives first, the entry is removed and onTimeout runs. With no actionTimeOut, no
	/// timeout is registered.
	/// </summary>
	public void Send (object requestTypeCode, MemoryStream data, Action actionTimeOut = null, float timeOutDuration = -1) {
		// A request whose code still has a running timeout is dropped, not queued, so a resend
		// before the reply or the timeout sends nothing.
		if (timeOutHelper.IsWorking (requestTypeCode.ToString ()))
			return;
		if (actionTimeOut != null) {
			var type = requestTypeCode;
			var temp = CreateTimeOut (timeOutDuration == -1 ? recieveTimeOut : timeOutDuration, () => {
				// The entry is removed before the caller's action runs, so a retry sent from
				// inside actionTimeOut is not blocked by the IsWorking guard.
				StopTimeOut (type);
				actionTimeOut.Invoke ();
			});
			timeOutHelper.Start (requestTypeCode.ToString (), StartCoroutine (temp));
		}
		SendRequest ((int) requestTypeCode, data);
	}
	/// <summary>
	/// The timeout here is keyed by notifyTypeCode, not by the request code. Only a StopTimeOut
	/// with the notify code cancels it, and the duplicate guard also checks the notify code.
	/// </summary>
	public void Send (object requestTypeCode, object notifyTypeCode, MemoryStream data, Action onTimeOutAction, float timeOutDuration = -1) {
		if (timeOutHelper.IsWorking (notifyTypeCode.ToString ())) return;
		if (onTimeOutAction != null) {
			var temp = CreateTimeOut (timeOutDuration == -1 ? recieveTimeOut : timeOutDuration, () => {
				StopTimeOut (notifyTypeCode);
				onTimeOutAction.Invoke ();
			});
			timeOutHelper.Start (notifyTypeCode.ToString (), StartCoroutine (temp));
		}
		SendRequest ((int) requestTypeCode, data);
	}

	/// <summary>
	/// Every request goes out with call type 0, request id 0 and reserved byte 0.
	/// </summary>
	private void SendRequest (int requestTypeCode, MemoryStream stream) {
		int requestId = 0;
		int reservedByte = 0;

		if (stream != null) {
			SendRequest (0, requestTypeCode, requestId, sessionId, reservedByte, WarpContentTypeCode.MESSAGE_PACK, stream);
			return;
		}
		// A null body is replaced by a one-entry MessagePack map, so the payload length sent is
		// never zero.
		SendRequest (0, requestTypeCode, requestId, sessionId, reservedByte, WarpContentTypeCode.MESSAGE_PACK, new ZenDictionary { { "z", 10 } }.ToStream ());
	}
	/// <summary>
	/// Frame layout: call type (1), request type (1), session id (4), request id (4), reserved (1),
	/// payload type (1), payload length (4), then the payload. Example: a 20-byte payload gives a
	/// 16 + 20 = 36 byte frame.
	/// </summary>
	private void SendRequest (int calltype, int requestType, int requestId, long sessionId, int reserved, WarpContentTypeCode payloadType, MemoryStream stream) {
		try {
			BinaryWriter w = new BinaryWriter (new MemoryStream ());
			byte[] bytes = stream.ToArray ();
			w.Write ((byte) calltype);
			w.Write ((byte) requestType);
			// BitConverter writes in host byte order. Reversing yields big-endian on little-endian
			// hosts, matching how ResponseData reverses the incoming length.
			w.Write (BitConverter.GetBytes ((int) sessionId).Reverse ().ToArray ());
			w.Write (BitConverter.GetBytes (requestId).Reverse ().ToArray ());
			w.Write ((byte) reserved);
			w.Write ((byte) payloadType);
			w.Write (BitConverter.GetBytes (bytes.Length).Reverse ().ToArray ());
			// At this point only the header has been written, so the first logged number is 16.
			App.Trace ("-- " + (w.BaseStream as MemoryStream).ToArray ().Length + "|" + bytes.Length, DebugColor.normal);
			w.Write (bytes);
			byte[] dataSend = (w.BaseStream as MemoryStream).ToArray ();

			// Builds a bracketed list of the payload byte values, used only for the trace below.
			string msg_debug = "[";
			for (int i = 0; i < bytes.Length; i++) {
				if (i != bytes.Length - 1)
					msg_debug += bytes[i] + ", ";
				else
					msg_debug += bytes[i] + "]";
			}
			App.Trace ("calltype: " + calltype + "requestType: " + requestType + "|sessionId: " + sessionId + "|requestId: " + requestId + "|reserved: " + reserved, DebugColor.normal);
			App.Trace ("BYTES LENGTH = " + msg_debug.Length + "|DATA = " + msg_debug, DebugColor.normal);

			// The second argument runs if the socket send fails, showing the restart dialog.
			client_socket.Send (dataSend, () => {
				LobbyCtl.Instance.dialogCtl.Show ("Mất kết nối. Vui lòng khởi động lại trò chơi.", "ĐỒNG Ý", () => {
					LobbyCtl.Instance.ReStartTheGame ();
				});
			});

		} catch (Exception e) {
			// Errors are logged and swallowed. A timeout started by Send keeps running and will
			// still fire.
			App.Trace ("Socket write failed with Exception:  " + e.Message, DebugColor.normal);
		}
	}

	private void ReceiveData () {
		if (!isConnected) return;
		// Recv may return null or empty data; ResponseData then still retries any bytes already
		// buffered.
		byte[] recv = client_socket.Recv ();
		ResponseData (recv);
	}

	/// <summary>
	/// Unparsed received bytes, carried over between polls until a whole frame is present.
	/// </summary>
	byte[] currentData = null;
	/// <summary>
	/// Bytes consumed from the current snapshot during one parsing pass; it is reset to 0 after
	/// currentData is trimmed.
	/// </summary>
	int readedCount = 0;
	/// <summary>
	/// Reader over the snapshot; it exists only for the length of one ResponseData call.
	/// </summary>
	BinaryReader reader;
	/// <summary>
	/// Appends new bytes to currentData and parses them right away, so complete frames are
	/// dispatched in the same poll in which they arrive.
	/// </summary>
	public void ResponseData (byte[] data) {
		try {
			if (data != null && data.Length > 0) {
				if (currentData == null)
					currentData = data;
				else
					currentData = currentData.Concat (data).ToArray ();
			}

			// With nothing buffered there is nothing to parse, and the finally block still resets
			// the reader.
			if (currentData == null || currentData.Length <= 0) return;
			if (reader == null) {
				// The reader works on a copy, because the parser replaces currentData with a
				// trimmed array while it runs.
				var bytes = new byte[currentData.Length];
				Array.Copy (currentData, bytes, currentData.Length);
				reader = new BinaryReader (new MemoryStream (bytes));
				// StartCoroutine runs the parser synchronously until its first yield, and the
				// parser yields only at its end. Every complete frame, including nested ones, is
				// therefore dispatched before the finally block closes the reader.
				StartCoroutine (ResponseData (reader));
			}

		} catch (Exception e) {
			App.Trace ("ResponseData(byte[] data) throw: " + e.Message, DebugColor.normal);
		} finally {
			// Always clearing the reader means the next poll reparses from the start of the
			// trimmed currentData, including a partly read frame.
			if (reader != null) reader.Close ();
			reader = null;
		}
	}

	/// <summary>
	/// Response header: call type, request type, result code, reserved, payload type, 4-byte
	/// big-endian length (9 bytes). A notify header has no result code (8 bytes).
	/// </summary>
	IEnumerator ResponseData (BinaryReader reader) {
		byte calltype = reader.ReadByte ();
		if (calltype == 0x01) {
			byte requestType = reader.ReadByte ();
			// The result code is one byte, so it only ranges 0 to 255.
			int resultCode = reader.ReadByte ();
			byte reserved = reader.ReadByte ();
			byte payloadType = reader.ReadByte ();
			byte[] payLoad_length = reader.ReadBytes (4).Reverse ().ToArray ();
			int payLCount = BitConverter.ToInt32 (payLoad_length, 0);
			int totalLength = (int) reader.BaseStream.Length;
			// Example: a 30-byte buffer holding a response with a 12-byte payload gives 12 + 9 =
			// 21 <= 30, so it is dispatched and readedCount becomes 21. If only 15 bytes had
			// arrived, nothing is consumed and the frame is retried on a later poll.
			if (payLCount + 9 <= totalLength - readedCount) {
				byte[] data = reader.ReadBytes (payLCount);
				OnResponse ((WarpRequestTypeCode) requestType, resultCode, data);
				readedCount += (payLCount + 9);
				// More than 9 bytes left means another frame may follow, so parsing continues on
				// the same reader. The nested call trims currentData and resets readedCount itself
				// before returning.
				if (totalLength - readedCount > 9) {
					StartCoroutine (ResponseData (reader));
				}
			}
		} else if (calltype == 0x02) // notify
		{
			// Same scheme as a response but with an 8-byte header, hence the 8 in the checks
			// below.
			byte notifyTypeCode = reader.ReadByte ();
			byte reserved = reader.ReadByte ();
			byte payloadType = reader.ReadByte ();
			byte[] payLoad_length = reader.ReadBytes (4).Reverse ().ToArray ();
			int payLCount = BitConverter.ToInt32 (payLoad_length, 0);
			int totalLength = (int) reader.BaseStream.Length;
			if (payLCount + 8 <= totalLength - readedCount) {
				byte[] data = reader.ReadBytes (payLCount);
				OnNotify ((WarpNotifyTypeCode) notifyTypeCode, data);
				readedCount += (payLCount + 8);
				if (totalLength - readedCount > 8) {
					StartCoroutine (ResponseData (reader));
				}
			}
		} else {
			// An unknown call type leaves no way to find frame boundaries, so the whole buffer is
			// dropped.
			currentData = null;
			readedCount = 0;
		}
		// Removes only the fully parsed frames and keeps a partial tail for the next poll. After a
		// nested pass readedCount is already 0, so bytes are never skipped twice.
		if (readedCount > 0 && currentData != null && currentData.Length > 0) {
			currentData = currentData.Skip (readedCount).ToArray ();
			readedCount = 0;
		}
		yield return 0;
	}

	/// <summary>
	/// The first switch handles account and utility requests, an if-block handles minigame codes,
	/// and a second switch handles lobby and room codes. One frame can reach any of the three.
	/// </summary>
	void OnResponse (WarpRequestTypeCode requestType, int resultCode, byte[] payLoad) {
		App.Trace ("***ONRESPONES*** [" + (int) requestType + "]|" + ZenMessagePack.DeserializeObject (payLoad).ToString (), DebugColor.normal);
		try {
			// Each case cancels the timeout that Send keyed under the same request type, then
			// raises its event if anyone subscribed.
			switch (requestType) {
				case WarpRequestTypeCode.SEND_KEEP_ALIVE:
					App.Trace ("PING - PONG", DebugColor.normal);
					break;
				case WarpRequestTypeCode.AUTH: //login
					{
						StopTimeOut (requestType);
						// Only FAIL gets the error model with desc. Every other result code, not
						// just success, is deserialized as RootUserData.
						if (resultCode == (int) WarpResponseResultCode.FAIL) {
							if (OnLoginDone != null) OnLoginDone (
								(WarpResponseResultCode) resultCode,
								null,
								ZenMessagePack.DeserializeObject<RootUserDataError> (payLoad, WarpContentTypeCode.MESSAGE_PACK).desc
							);

						} else {
							if (OnLoginDone != null) OnLoginDone ((WarpResponseResultCode) resultCode, ZenMessagePack.DeserializeObject<RootUserData> (payLoad, WarpContentTypeCode.MESSAGE_PACK), null);
						}
						break;
					}
				case WarpRequestTypeCode.SIGNOUT:
					{
						StopTimeOut (requestType);
						if (OnLogoutDone != null) OnLogoutDone ((WarpResponseResultCode) resultCode);
						break;
					}
				case WarpRequestTypeCode.UPDATE_AVATAR:
					{
						StopTimeOut (requestType);
						if (OnUpdateAvatarDone != null) OnUpdateAvatarDone ((WarpResponseResultCode) resultCode);
						break;
					}
				case WarpRequestTypeCode.GET_USER_INFO:
					{
						StopTimeOut (requestType);

						if (OnGetUserInfoDone != null) OnGetUserInfoDone ((WarpResponseResultCode) resultCode, ZenMessagePack.DeserializeObject<RootUserInfo> (payLoad, WarpContentTypeCode.MESSAGE_PACK));
						break;
					}
				case WarpRequestTypeCode.CHANGE_PASS:
					{
						StopTimeOut (requestType);
						if (OnChangePasswordDone != null) OnChangePasswordDone ((WarpResponseResultCode) resultCode);
						break;
					}
				case WarpRequestTypeCode.GIFT_CODE:
					{
						StopTimeOut (requestType);
						if (OnGiftCodeDone != null) OnGiftCodeDone ((WarpResponseResultCode) resultCode, ZenMessagePack.DeserializeObject (payLoad));
						break;
					}
				case WarpRequestTypeCode.IAP_TOPUP:
					{
						StopTimeOut (requestType);
						if (OnIAPTopupDone != null) OnIAPTopupDone ((WarpResponseResultCode) resultCode);
						break;
					}
				case WarpRequestTypeCode.DEALER_CONFIG:
					{
						StopTimeOut (requestType);
						if (OnGetDealerConfigDone != null) OnGetDealerConfigDone ((WarpResponseResultCode) resultCode, ZenMessagePack.DeserializeObject (payLoad));
						break;
					}
				case WarpRequestTypeCode.REF_CODE:
					{
						StopTimeOut (requestType);
						if (OnUpdateRefCodeDone != null) OnUpdateRefCodeDone ((WarpResponseResultCode) resultCode, ZenMessagePack.DeserializeObject (payLoad));
						break;
					}
				case WarpRequestTypeCode.TRANSFER_GOLD:
					{
						StopTimeOut (requestType);
						if (OnTransferGoldDone != null) OnTransferGoldDone ((WarpResponseResultCode) resultCode, ZenMessagePack.DeserializeObject (payLoad));
						break;
					}
				case WarpRequestTypeCode.FEEDBACK:
					{
						StopTimeOut (requestType);
						if (OnFeedbackDone != null) OnFeedbackDone ((WarpResponseResultCode) resultCode);
						break;
					}
				case WarpRequestTypeCode.DELETE_MESSAGES:
					{
						StopTimeOut (requestType);
						if (OnDeleteMessagesDone != null) OnDeleteMessagesDone ((WarpResponseResultCode) resultCode, ZenMessagePack.DeserializeObject (payLoad));
						break;
					}
				case WarpRequestTypeCode.GET_SYSTEM_MESSAGE:
					{
						StopTimeOut (requestType);
						// The whole payload is deserialized even when nobody listens, so only the
						// messages list reaches subscribers.
						RootMessage data = ZenMessagePack.DeserializeObject<RootMessage> (payLoad, WarpContentTypeCode.MESSAGE_PACK);
						if (OnGetSystemMessagesDone != null) OnGetSystemMessagesDone ((WarpResponseResultCode) resultCode, data.messages);
						break;
					}
				case WarpRequestTypeCode.GET_MESSAGES:
					{
						StopTimeOut (requestType);
						var data = ZenMessagePack.DeserializeObject (payLoad);
						if (OnGetMessagesDone != null) OnGetMessagesDone (data);
						break;
					}
				case WarpRequestTypeCode.GET_KOIN_EXCHANGE:
					{
						StopTimeOut (requestType);
						if (OnGetKoinExchangeDone != null) OnGetKoinExchangeDone ((WarpResponseResultCode) resultCode, ZenMessagePack.DeserializeObject (payLoad));
						break;

					}
				#region Minigame
				// Minigame and lobby codes land here and are handled by the blocks below.
				default:
					break;
			}
			// ReSharper disable once MergeSequentialSwitches

			if (requestType == WarpRequestTypeCode.HASH_GAME ||
				requestType == WarpRequestTypeCode.CAOTHAP ||
				requestType == WarpRequestTypeCode.SLOT_VQMM ||
				requestType == WarpRequestTypeCode.TAI_XIU ||
				requestType == WarpRequestTypeCode.SLOT_THANTAI ||
				requestType == WarpRequestTypeCode.SLOT_33
			) {
				// Two timeouts are cleared: one keyed by the request type, and one keyed by the
				// minigame type named inside the payload.
				StopTimeOut (requestType);
				if (resultCode == (int) WarpResponseResultCode.SUCCESS) {
					Mini_RootData data = ZenMessagePack.DeserializeObject<Mini_RootData> (payLoad, WarpContentTypeCode.MESSAGE_PACK);
					JSONObject jsonObject_data = ZenMessagePack.DeserializeObject (payLoad);
					// StopTimeOut keys by ToString, so casting the payload's type to MINIGAME
					// makes the key that enum's member name. That name has to match what the
					// caller passed to Send.
					StopTimeOut ((MINIGAME) (data.@type));

					if (OnMinigameResponse != null)
						OnMinigameResponse (jsonObject_data, resultCode);

					// History events fire in addition to OnMinigameResponse, and only when the
					// payload has a history field and the matching event has subscribers.
					if (data != null && data.history != null) {
						if (data.@type == (int) GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY && OnJackpotHistory != null) {
							StopTimeOut (GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY);
							OnJackpotHistory (jsonObject_data);
						} else if (data.@type == (int) GameRequestTypesCode_SLOT.GET_USER_HISTORY && OnUserHistory != null) {
							StopTimeOut (GameRequestTypesCode_SLOT.GET_USER_HISTORY);

							OnUserHistory (jsonObject_data);
						}
					}
				} else if (resultCode == (int) WarpResponseResultCode.ERR_REQUEST_NOT_ALLOW) {
					BaseData baseData = ZenMessagePack.DeserializeObject<BaseData> (payLoad, WarpContentTypeCode.MESSAGE_PACK);
					JSONObject jsonObject_data = ZenMessagePack.DeserializeObject (payLoad);
					StopTimeOut ((MINIGAME) (baseData.@type));

					if (OnMinigameResponse != null)
						OnMinigameResponse (jsonObject_data, resultCode);
				} else if (resultCode == (int) WarpRequestResultCode.FAILED) {
					// No typed payload is read here; the timeout key is built from the
					// GET_JACKPOT_STATUS value cast to MINIGAME.
					Mini_RootData data = new Mini_RootData () {
						@type = (int) GameRequestTypesCode_SLOT.GET_JACKPOT_STATUS
					};

					JSONObject jsonObject_data = ZenMessagePack.DeserializeObject (payLoad);
					StopTimeOut ((MINIGAME) (data.@type));

					if (OnMinigameResponse != null)
						OnMinigameResponse (jsonObject_data, resultCode);
				}
			}
			// Lobby and room replies; every case except UPDATE_PEERS cancels the timeout for its
			// own request type.
			switch (requestType) {
				case WarpRequestTypeCode.SUBSCRIBE_GAME:
					{
						StopTimeOut (requestType);
						if (OnSubGameDone != null) OnSubGameDone ((WarpResponseResultCode) resultCode);
						break;
					}
				case WarpRequestTypeCode.SUBSCRIBE_LOBBY:
					{
						StopTimeOut (requestType);
						RootRoom data = ZenMessagePack.DeserializeObject<RootRoom> (payLoad, WarpContentTypeCode.MESSAGE_PACK);
						if (OnSubLobbyDone != null) OnSubLobbyDone ((WarpResponseResultCode) resultCode, data);
						break;
					}
				case WarpRequestTypeCode.JOIN_LOBBY:
					{
						StopTimeOut (requestType);
						if (OnJoinLobbyDone != null) OnJoinLobbyDone ((WarpResponseResultCode) resultCode);
						break;
					}
				case WarpRequestTypeCode.GET_ROOMS:
					{
						StopTimeOut (requestType);

						RootRoomSlot data = ZenMessagePack.DeserializeObject<RootRoomSlot> (payLoad, WarpContentTypeCode.MESSAGE_PACK);
						if (OnGetRoomsDone != null) OnGetRoomsDone ((WarpResponseResultCode) resultCode, data.rooms);
						break;
					}

				case WarpRequestTypeCode.JOIN_ROOM:
					{
						StopTimeOut (requestType);
						JSONObject data = ZenMessagePack.DeserializeObject (payLoad);
						if (OnJoinRoomDone != null) OnJoinRoomDone ((WarpResponseResultCode) resultCode, data);
						break;
					}

				// No timeout is keyed by UPDATE_PEERS itself. The payload's type field chooses
				// which slot timeout to cancel and which event to raise.
				case WarpRequestTypeCode.UPDATE_PEERS:
					{
						if (resultCode == (int) WarpResponseResultCode.SUCCESS) {
							JSONObject data = ZenMessagePack.DeserializeObject (payLoad);
							if (data == null) {
								App.Trace ("OnResponse: slot data is null", DebugColor.red);
							} else {
								// The numeric field is read as a float and cast to int before
								// comparing it with the enum value.
								if ((int) data["type"].n == (int) GameRequestTypesCode_SLOT.START_MATCH) {
									StopTimeOut (GameRequestTypesCode_SLOT.START_MATCH);

									App.Trace ("------------GameRequestTypesCode_SLOT.START_MATCH---------------", DebugColor.normal);

									if (OnSlotStart != null)
										OnSlotStart (data);
								} else if ((int) data["type"].n == (int) GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY) {
									StopTimeOut (GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY);

									if (OnJackpotHistory != null) OnJackpotHistory (data);
								} else if ((int) data["type"].n == (int) GameRequestTypesCode_SLOT.GET_USER_HISTORY) {
									StopTimeOut (GameRequestTypesCode_SLOT.GET_USER_HISTORY);
									if (OnUserHistory != null) OnUserHistory (data);
								}
							}
						} else if (resultCode == (int) WarpResponseResultCode.ERR_REQUEST_NOT_ALLOW
									|| resultCode == (int) WarpResponseResultCode.ERR_REQUEST_PERMISSION_ALLOW) {
							// Both permission error codes are handled alike, but only a
							// START_MATCH type raises OnSlotStartFailed.
							BaseData data = ZenMessagePack.DeserializeObject<BaseData> (payLoad, WarpContentTypeCode.MESSAGE_PACK);
							if (data.type == (int) GameRequestTypesCode_SLOT.START_MATCH) {
								StopTimeOut (GameRequestTypesCode_SLOT.START_MATCH);
								if (OnSlotStartFailed != null)
									OnSlotStartFailed ();
							}
						}
						break;
					}

				case WarpRequestTypeCode.LEAVE_ROOM:
					{
						StopTimeOut (requestType);
						// The room field is always null; subscribers get the local user's id and
						// the server's result code.
						if (OnLeaveRoom != null) OnLeaveRoom (new Room () { userId = LobbyCtl.Instance.me.id, room = null }, resultCode);
						break;
					}
					#endregion
			}
		} catch (Exception e) {
			// An exception from a handler or subscriber is logged, and any dispatch later in this
			// method is skipped for that frame.
			UnityEngine.Debug.LogError ("WarpClient: OnResponse: " + e.Message + " " + e.StackTrace);


		}
	}

	#region LoginRegion
	/// <summary>
	/// Raised for AUTH: on FAIL data is null and desc holds the server's message; otherwise desc is
	/// null.
	/// </summary>
	public delegate void LoginDelegate (WarpResponseResultCode status, RootUserData data, string desc);
	public event LoginDelegate OnLoginDone;

	public delegate void SignOutDelegate (WarpResponseResultCode status);
	public event SignOutDelegate OnLogoutDone;

	public delegate void GetUserInfoDelegate (WarpResponseResultCode status, RootUserInfo data);
	public event GetUserInfoDelegate OnGetUserInfoDone;

	public delegate void UpdateAvatarDelegate (WarpResponseResultCode status);
	public event UpdateAvatarDelegate OnUpdateAvatarDone;

	public delegate void ChangePasswordDelegate (WarpResponseResultCode status);
	public event ChangePasswordDelegate OnChangePasswordDone;

	public delegate void DeleteMessageDelegate (WarpResponseResultCode status, JSONObject data);
	public event DeleteMessageDelegate OnDeleteMessagesDone;

	public delegate void FeedbackDelegate (WarpResponseResultCode status);
	public event FeedbackDelegate OnFeedbackDone;

	public delegate void ActionsInLobbyDelegate (JSONObject data);
	public event ActionsInLobbyDelegate OnActionsInLobbyDone;

	public delegate void GetSystemMessagesDelegate (WarpResponseResultCode status, List<Message> data);
	public event GetSystemMessagesDelegate OnGetSystemMessagesDone;

	public delegate void GetMessagesDelegate (JSONObject data);
	public event GetMessagesDelegate OnGetMessagesDone;

	public delegate void GetKoinExchangeDelegate (WarpResponseResultCode status, JSONObject data);
	public event GetKoinExchangeDelegate OnGetKoinExchangeDone;
	#endregion

	#region MinigameRegion
	/// <summary>
	/// The int carries the raw result code, so subscribers compare it against the result code enums
	/// themselves.
	/// </summary>
	public delegate void MinigameResponseDelegate (JSONObject data, int status); //status: result code
	public event MinigameResponseDelegate OnMinigameResponse;

	public delegate void MiniRoomChangedDelegate (JSONObject data, WarpNotifyTypeCode notifyType);
	public event MiniRoomChangedDelegate OnMiniRoomChanged;

	/// <summary>
	/// The UPDATE_MONEY notify uses the defaults. The TAI_XIU notify passes true, with 6 when the
	/// payload type is 3 and 0 otherwise.
	/// </summary>
	public delegate void UpdatedMoneyDelegate (JSONObject data, bool isChangeMoneyOnley = false, float waitFor = 0);
	public event UpdatedMoneyDelegate OnUpdatedMoneyDone;
	#endregion
	#region Warp LobbyRegion
	public delegate void JoinLobbyDelegate (WarpResponseResultCode status);
	public event JoinLobbyDelegate OnJoinLobbyDone;

	public delegate void SubscribeLobbyDelegate (WarpResponseResultCode status, RootRoom data);
	public event SubscribeLobbyDelegate OnSubLobbyDone;

	public delegate void JoinRoomDoneDelegate (WarpResponseResultCode status, JSONObject data);
	public event JoinRoomDoneDelegate OnJoinRoomDone;

	public delegate void GetRoomsDelegate (WarpResponseResultCode status, List<RoomSlot> data);
	public event GetRoomsDelegate OnGetRoomsDone;

	public delegate void RoomStateChangedDelegate (JSONObject data);
	public event RoomStateChangedDelegate OnRoomStateChanged;

	public delegate void IAPTopupDelegate (WarpResponseResultCode status);
	public event IAPTopupDelegate OnIAPTopupDone;

	public delegate void SubGameDelegate (WarpResponseResultCode status);
	public event SubGameDelegate OnSubGameDone;

	#endregion

	#region SlotRegion
	public delegate void SlotStartMatchDelegate (JSONObject data);
	public event SlotStartMatchDelegate OnSlotStart;

	/// <summary>
	/// Raised only when UPDATE_PEERS returns a permission error for a START_MATCH payload.
	/// </summary>
	public delegate void SlotStartFailed ();
	public event SlotStartFailed OnSlotStartFailed;

	public delegate void TransferGoldDelegate (WarpResponseResultCode status, JSONObject data);
	public event TransferGoldDelegate OnTransferGoldDone;

	public delegate void GiftCodeDelegate (WarpResponseResultCode status, JSONObject data);
	public event GiftCodeDelegate OnGiftCodeDone;

	public delegate void DealerConfigDelegate (WarpResponseResultCode status, JSONObject data);
	public event DealerConfigDelegate OnGetDealerConfigDone;

	public delegate void UpdateRefCodeDelegate (WarpResponseResultCode status, JSONObject data);
	public event UpdateRefCodeDelegate OnUpdateRefCodeDone;

	public delegate void JackpotHistoryDelegate (JSONObject data);
	public event JackpotHistoryDelegate OnJackpotHistory;

	public delegate void UserHistoryDelegate (JSONObject data);
	public event UserHistoryDelegate OnUserHistory;
	#endregion
	public delegate void LeaveRoomDelegate (Room room, int resultCode);
	public event LeaveRoomDelegate OnLeaveRoom;
	public delegate void WorldChatDelegate (JSONObject data);
	public event WorldChatDelegate OnWorldChat;

	public delegate void NotifyAll (JSONObject data);
	public event NotifyAll OnNotifyAll;

	/// <summary>
	/// Routes server-pushed frames to events by notify code. This method never calls StopTimeOut.
	/// </summary>
	private void OnNotify (WarpNotifyTypeCode notifyType, byte[] payLoad) {
		App.Trace ("***ONNOTIFY*** CODE = " + (int) notifyType + "|data = " + ZenMessagePack.DeserializeObject (payLoad).ToString (), DebugColor.normal);

		// Shows a dialog whose button restarts the game; nothing else is raised for this code.
		if (notifyType == WarpNotifyTypeCode.NOTIFY_SESSION_EXPIRED) {
			LobbyCtl.Instance.dialogCtl.Show ("Tài khoản được đăng nhập từ thiết bị khác. Vui lòng đăng nhập lại để tiép tục.", "ĐỒNG Ý", () => {
				LobbyCtl.Instance.ReStartTheGame ();
			});
		} else if (notifyType == WarpNotifyTypeCode.WORLD_CHAT_NOTIFICATION) {
			if (OnWorldChat != null) {
				JSONObject data = ZenMessagePack.DeserializeObject (payLoad);
				OnWorldChat (data);
			}
		} else if (notifyType == WarpNotifyTypeCode.NOTIFY_ALL) {
			if (OnNotifyAll != null) {
				JSONObject data = ZenMessagePack.DeserializeObject (payLoad);
				OnNotifyAll (data);
			}
		} else if (notifyType == WarpNotifyTypeCode.NOTIFY_MINI_ROOM_CHANGED || notifyType == WarpNotifyTypeCode.TAI_XIU || notifyType == WarpNotifyTypeCode.NOTIFY_CAOTHAP_END_MATCH) {
			if (OnMiniRoomChanged != null) {
				JSONObject data = ZenMessagePack.DeserializeObject (payLoad);
				OnMiniRoomChanged (data, notifyType);
			}
			// Raised after OnMiniRoomChanged. It needs both global and total fields in the
			// payload, which is deserialized a second time.
			if (notifyType == WarpNotifyTypeCode.TAI_XIU) {
				JSONObject data = ZenMessagePack.DeserializeObject (payLoad);
				if (data.HasField ("global") && data.HasField ("total") && OnUpdatedMoneyDone != null) {
					// Example: a payload type of 3 passes 6f as waitFor, any other type passes 0.
					OnUpdatedMoneyDone (data, true, data["type"].i == 3 ? 6f : 0);
				}
			}
		} else if (notifyType == WarpNotifyTypeCode.UPDATE_MONEY) {
			if (OnUpdatedMoneyDone != null) {

				JSONObject data = ZenMessagePack.DeserializeObject (payLoad);
				OnUpdatedMoneyDone (data);
			}
		} else if (notifyType == WarpNotifyTypeCode.ACTIONS_IN_LOBBY) {
			if (OnRoomStateChanged != null) OnRoomStateChanged (ZenMessagePack.DeserializeObject (payLoad));
		}
	}
	/// <summary>
	/// Waits the given seconds on the game clock, then runs the callback. Stopping the coroutine
	/// before then cancels it.
	/// </summary>
	IEnumerator CreateTimeOut (float timeOutDuration, Action onTimeOut) {
		yield return new WaitForSeconds (timeOutDuration);
		onTimeOut.Invoke ();
	}
	/// <summary>
	/// Concatenating with an empty string gives the same key as Send's ToString: an enum's member
	/// name, or its number if the value has no name. With no entry under the key it does nothing.
	/// </summary>
	private void StopTimeOut (object requestType) {
		Coroutine temp;
		if (timeOutHelper.TryGetValue (requestType + string.Empty, out temp)) {
			StopCoroutine (temp);
			timeOutHelper.Remove (requestType + string.Empty);
		}
	}
	/// <summary>
	/// Closes the socket and stops any connect in progress when the application exits.
	/// </summary>
	void OnApplicationQuit () {
		CloseSocket ();
	}

	#endregion
}
