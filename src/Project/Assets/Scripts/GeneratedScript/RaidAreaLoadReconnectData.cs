/*
 * Restores a raid after reconnecting, with Update driven by m_Step. It asks the socket for the
 * member count, and once the count arrives it checks the rematch-finished flag and loads the
 * host's sync data. It calls the HTTP API when the room is empty or this client is the leader;
 * otherwise it waits for RaidManager.ReconnectData, falling back to a reconnect request to the
 * host. With the data present it downloads member icons, stores them in RaidManager and moves to
 * RaidAreaResumeBattle. Callbacks bound in Enter and removed in Exit fill m_MemberInfo and
 * m_IsReconnectSuccess, and m_IsDisconnected keeps fatal dialogs to one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 再接続時のデータ取得
/// </summary>
public class RaidAreaLoadReconnectData : AreaState
{
	// ------------------------------------------------------------------------
	// STEP
	enum STEP
	{
		// WebSocketでメンバ数を取得する
		WAIT_MEMBERINFO,

        // レイドを終了したかをチェック
        CHECK_RAID_FINISH,

		// 現ホストからデータを取得する
		LOAD_HOST_DATA,

        // ホストからのデータ受信を待つ
        WAIT_LOAD_HOST_DATA,

		// ホストに接続する
		REQUEST_RECONNECT,

        // ホストからの接続レスポンスを待つ
        WAIT_REQUEST_RECONNECT,

		// メンバーの画像を読みに行く
		LOAD_MEMBER_TEXTURE,

		// メンバーの画像の読み込みを待つ
		WAIT_LOAD_MEMBER_TEXTURE,

		NONE
	}
	/// <summary>
	/// Last member-count reply stored during WAIT_MEMBERINFO; null until the first reply.
	/// </summary>
	RaidMemberFromServerData m_MemberInfo = null;

	STEP m_Step = STEP.NONE;

	System.Type m_NextState;

	/// <summary>
	/// Unscaled seconds spent in the current wait; zeroed on each step change that starts a new
	/// wait.
	/// </summary>
	float m_Timer = 0.0f;

	// 切断済みかどうか.
	bool m_IsDisconnected = false;

	NowLoadingText m_NowLoadingText;

	// メンバーの再チェックが必要かどうか
	bool m_IsNeedRecheckMemberNum = false;

	/// <summary>
	/// True while the load-host API call is pending, so a zero member count from the socket does
	/// not send the client back to room reconnect meanwhile.
	/// </summary>
	bool m_IsApiReconnectDataRequest = false;

	bool m_IsReconnectSuccess = false;

	/// <summary>
	/// Callbacks are bound before the member count is requested, so the reply reaches
	/// OnWSNodeMemberNum. The loading text is instantiated under the UI controller when none
	/// exists, and Exit destroys it.
	/// </summary>
	public override void Enter(RaidAreaManager manager)
	{
		base.Enter(manager);
		BindWebSocket();

		//メンバー数を取得しに行く
		EL_Singleton<RaidManager>.GetInstance().GetWebSocket().RequestNodeMemberNum();
		m_Step = STEP.WAIT_MEMBERINFO;
		
		if (m_NowLoadingText == null)
		{
			UnityEngine.Object prefab = Resources.Load("Prefabs/System/LoadingText", typeof(UnityEngine.Object));
			GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
			m_NowLoadingText = go.GetComponent<NowLoadingText>();
			m_NowLoadingText.transform.SetParent(RaidAreaUIController.I.transform, false);

			Utils.InitTransform(m_NowLoadingText.transform);
		}
		m_NowLoadingText.ShowText(true);
		m_NowLoadingText.SetText(NowLoadingText.WarningType.RECONNECT);
	}

	/// <summary>
	/// WAIT_LOAD_MEMBER_TEXTURE and NONE have no case, so progress then comes only from callbacks
	/// or from a dialog already open.
	/// </summary>
	public override void Update(float deltaTime)
	{
		switch (m_Step)
		{
		// WebSocketでメンバ数を取得する
		case STEP.WAIT_MEMBERINFO:
			UpdateWaitMemberInfo();
			break;
		// レイドを終了したかをチェック
		case STEP.CHECK_RAID_FINISH:
			UpdateCheckRaidFinish();
			break;
		// 現ホストからデータを取得する
		case STEP.LOAD_HOST_DATA:
			UpdateLoadHostData();
			break;
		// ホストからのデータ受信を待つ
		case STEP.WAIT_LOAD_HOST_DATA:
			UpdateWaitLoadHostData();
			break;
		// ホストに接続する
		case STEP.REQUEST_RECONNECT:
			UpdateRequestReconnect();
			break;
		// 新ホストの接続レスポンスを待つ
		case STEP.WAIT_REQUEST_RECONNECT:
			UpdateWaitRequestReconnect();
			break;
		// メンバーの画像の読み込み
		case STEP.LOAD_MEMBER_TEXTURE:
			UpdateLoadMemberTexture();
			break;
		}
	}

	public override System.Type GetNextState()
	{
		if (null != m_NextState)
		{
			return m_NextState;
		}
		return GetType();
	}

	public override void Exit()
	{
		UnbindWebSocket();
		if (m_NowLoadingText != null) {
			UnityEngine.Object.Destroy(m_NowLoadingText.gameObject);
			m_NowLoadingText = null;
		}
	}

	/// <summary>
	/// 次のステートへ
	/// </summary>
	void GoNextState()
	{
		m_Step = STEP.NONE;
		m_NextState = typeof(RaidAreaResumeBattle);
	}

	/// <summary>
	/// 異常状態
	/// </summary>
	void FatalError()
	{
		m_Manager.GameManagerChangeScene(GameManager.SceneState.FATAL);
	}

	void NonRoomFatalError()
	{
		if (m_IsDisconnected)
		{
			return;
		}
		m_IsDisconnected = true;
		
		EL_Singleton<RaidAreaUIController>.I.OpenDialog(
			RaidAreaUIController.DialogType.OK,
			GameString.GetString("EV_RAID_ERROR_NO_MEMBER"),
			null,
			_result => { FatalError(); });
	}

	/// <summary>
	/// m_IsDisconnected is set so a later socket close or empty-room error opens no dialog after
	/// leaving for RaidAreaRoomReconnect.
	/// </summary>
	void BackReconnectRoom()
	{
		m_Step = STEP.NONE;
		m_IsDisconnected = true;
		m_NextState = typeof(RaidAreaRoomReconnect);
	}

	/// <summary>
	/// ウエブソケットのDelegateの設定
	/// </summary>
	private void BindWebSocket()
	{
		// Web Socket のインスタンスを取得
		RaidWebSocket socket = EL_Singleton<RaidManager>.I.GetWebSocket();

		if (null == socket)
		{
			FatalError();
			return;
		}

		// OnNodeMemberNum is assigned, replacing any earlier handler, while the other two events
		// are added to. UnbindWebSocket mirrors this by clearing the first and removing the two
		// handlers.
		socket.OnNodeMemberNum = OnWSNodeMemberNum;
		socket.OnLoginStatusChange += OnWSLoginStatusChange;
		socket.OnRequestReconnectAck += OnWSRequestReconnectAck;

		socket.SetWSClosed(OnWSClose);
	}

	/// <summary>
	/// ウエブソケットのDelegateの解除
	/// </summary>
	private void UnbindWebSocket()
	{
		// Web Socket のインスタンスを取得
		RaidWebSocket socket = EL_Singleton<RaidManager>.I.GetWebSocket();

		if (null == socket)
		{
			FatalError();
			return;
		}

		if (null != socket.OnNodeMemberNum)
		{
			socket.OnNodeMemberNum = null;
		}

		if (null != socket.OnLoginStatusChange)
		{
			socket.OnLoginStatusChange -= OnWSLoginStatusChange;
		}

		if (null != socket.OnRequestReconnectAck)
		{
			socket.OnRequestReconnectAck -= OnWSRequestReconnectAck;
		}

		socket.SetWSClosed(null);
	}

	/// <summary>
	/// WebSocketでメンバ数を取得する
	/// </summary>
	void UpdateWaitMemberInfo()
	{
		//10秒でタイムアウト
		if (m_Timer >= 10.0f)
		{
			// The 10-second check runs before the timer advances. On timeout the steps stop, and
			// OK (1) goes back to room reconnect while anything else goes to FATAL.
			m_Step = STEP.NONE;

			EL_Singleton<RaidAreaUIController>.I.OpenDialog(
				RaidAreaUIController.DialogType.OK_CANCEL,
				GameString.GetString("EV_RAID_NETWORK_ERROR"),
				null,
				_result =>
				{
					if (_result == 1)
					{
						// リトライ選択時はルーム画面に戻る
						this.BackReconnectRoom();
					}
					else
					{
						FatalError();
					}
				});
			
			return;
		}
		
		m_Timer += Time.unscaledDeltaTime;

		if (null == m_MemberInfo)
		{
			return;
		}

		m_Step = STEP.CHECK_RAID_FINISH;
		m_Timer = 0f;
	}

	/// <summary>
	/// レイド終了しているかをチェック
	/// </summary>
	void UpdateCheckRaidFinish()
	{
		// 再戦時の退去メッセージ
		if (GameManager.I.IsRaidFinishedForRematch)
		{
			m_Step = STEP.NONE;
			
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(
				RaidAreaUIController.DialogType.OK,
				GameString.GetString("EV_RAID_ERROR_NO_MEMBER"),
				null,
				_result => { FatalError(); });
			
			return;
		}

		m_Step = STEP.LOAD_HOST_DATA;
	}

	/// <summary>
	/// 現ホストからデータを取得する
	/// </summary>
	void UpdateLoadHostData()
	{
		// A count of 0 or less is asked for once more before it is trusted.
		// m_IsNeedRecheckMemberNum is never cleared, so the second pass goes on. The timer is
		// still 0 here because the steps since WAIT_MEMBERINFO do not advance it.
		if (m_MemberInfo.memberNum <= 0
		    && !m_IsNeedRecheckMemberNum)
		{
			// メンバー数を再度チェック
			m_IsNeedRecheckMemberNum = true;
			EL_Singleton<RaidManager>.GetInstance().GetWebSocket().RequestNodeMemberNum();
			m_Step = STEP.WAIT_MEMBERINFO;
			return;
		}

		// 退室されているかチェック
		if (RaidManager.IsValid())
		{
			RaidWebSocket socket = EL_Singleton<RaidManager>.I.GetWebSocket();

			if (null != socket)
			{
				for (int i = 0; i < m_MemberInfo.memberList.Count; i++)
				{
					// An entry with this client's member ID but another login time, such as lt 100
					// against LoginTime 250, means the ID belongs to a different login, so the
					// reconnect ends in FATAL.
					RaidMemberFromServerData.MemberData memberData = m_MemberInfo.memberList[i];

					// メンバーIDが同じだがログイン時刻が違う場合はログアウトしてしまっているので除外
					if (memberData.memberID == socket.GetMyID() &&
					    memberData.lt != socket.LoginTime)
					{
						m_Step = STEP.NONE;
						
						EL_Singleton<RaidAreaUIController>.I.OpenDialog(
							RaidAreaUIController.DialogType.OK,
							GameString.GetString("NETWORK_ERROR_OK"),
							null,
							_result => { FatalError(); });

						return;
					}
				}
			}
		}

		m_Manager.MemberNumPacketFailCount = 0;

		bool isHost = m_MemberInfo.GetLeaderID() == EL_Singleton<RaidManager>.GetInstance().GetWebSocket().GetMyID();

		// 人数が0ならAPIを投げる
		// ホストならAPIを投げる
		if (m_MemberInfo.memberNum <= 0 ||
		    isHost)
		{
			// Set before the call so OnWSNodeMemberNum ignores zero counts until
			// OnRequestRaidLoadHost clears it. Without this call, WAIT_LOAD_HOST_DATA only waits
			// for RaidManager.ReconnectData to become non-null.
			m_IsApiReconnectDataRequest = true;
			NetworkRequestManager.GetInstance().RequestRaidLoadHost(OnRequestRaidLoadHost);
		}

		m_Step = STEP.WAIT_LOAD_HOST_DATA;
		m_Timer = 0f;

		m_NowLoadingText.SetText(NowLoadingText.WarningType.WAIT_MEMBER);
	}

	/// <summary>
	/// ホストからのデータ受信を待つ
	/// </summary>
	void UpdateWaitLoadHostData()
	{
		// Checked every frame while waiting; when set, the socket is destroyed and the dialog
		// leads to FATAL.
		if (GameManager.IsValid() && GameManager.I.IsRaidFinishedForRematch)
		{
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(
				RaidAreaUIController.DialogType.OK,
				GameString.GetString("EV_RAID_ERROR_NO_MEMBER"),
				null,
				_result => { FatalError(); });
			
			m_IsDisconnected = true;
			m_Manager.DestroyWebSocket();
			m_Step = STEP.NONE;
			return;
		}

		//10秒でタイムアウト
		if (m_Timer >= 10.0f)
		{
			// After 10 s without data the client asks the host directly, and the zeroed timer then
			// measures the 15 s wait for the ack.
			m_Timer = 0f;
			//ホストに接続する
			m_Step = STEP.REQUEST_RECONNECT;
			return;
		}

		m_Timer += Time.unscaledDeltaTime;

		//再接続情報の取得まち
		if (RaidManager.I.ReconnectData != null)
		{
			m_Step = STEP.LOAD_MEMBER_TEXTURE;
		}
	}

	/// <summary>
	/// ホストに接続する
	/// </summary>
	void UpdateRequestReconnect()
	{
		// Web Socket のインスタンスを取得
		RaidWebSocket socket = EL_Singleton<RaidManager>.I.GetWebSocket();
		if (null != socket)
		{
			//ホストに自分のログイン時間の送信
			socket.SendRequestReconnect(socket.LoginTime);
		}

		// Cleared so that an ack left over from an earlier round is not counted.
		m_IsReconnectSuccess = false;

		//ホストからの返事を待つ
		m_Step = STEP.WAIT_REQUEST_RECONNECT;
	}

	/// <summary>
	/// 新ホストの接続レスポンスを待つ
	/// </summary>
	void UpdateWaitRequestReconnect()
	{
		//15秒でタイムアウト
		if (m_Timer >= 15.0f)
		{
			m_Timer = 0f;
			m_Step = STEP.NONE;

			//15秒たって応答が来なかったらルーム再接続へ戻る
			BackReconnectRoom();
			return;
		}

		m_Timer += Time.unscaledDeltaTime;

		// With an ack, the client waits up to 10 s for data again, so the cycle of a 10 s wait, a
		// request and a 15 s ack wait repeats while the host keeps answering.
		if (m_IsReconnectSuccess)
		{
			m_Timer = 0f;
			m_Step = STEP.WAIT_LOAD_HOST_DATA;
		}
	}

	/// <summary>
	/// メンバーの画像の読み込み
	/// </summary>
	void UpdateLoadMemberTexture()
	{
		// Paths follow m_memberList order, which OnCompleteLoadMemberTexture uses to pair textures
		// with member IDs.
		List<string> iconURLList = new List<string>();
		
		foreach (RaidReconnectSyncData.RaidSyncMemberData data in RaidManager.I.ReconnectData.m_memberList)
		{
			iconURLList.Add(Utils.GetCardIconPath(data.leaderImageName));
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(iconURLList, OnCompleteLoadMemberTexture);
		
		m_Step = STEP.WAIT_LOAD_MEMBER_TEXTURE;
	}

	/// <summary>
	/// Only the first close is handled: it stops the steps and opens a timeout dialog leading to
	/// FATAL. BackReconnectRoom and NonRoomFatalError set the same flag, which also suppresses it.
	/// </summary>
	void OnWSClose(int code)
	{
		//すでに閉じているなら何もしない
		if (m_IsDisconnected)
		{
			return;
		}

		m_IsDisconnected = true;
		m_Step = STEP.NONE;

		EL_Singleton<RaidAreaUIController>.I.OpenDialog(
			RaidAreaUIController.DialogType.OK,
			GameString.GetString("NETWORK_ERROR_TIMEOUT_OK"),
			null,
			_result => {
				this.FatalError();
			});
	}
	
	/// <summary>
	/// Replies matter in two steps only. In WAIT_MEMBERINFO they are stored, and in
	/// WAIT_LOAD_HOST_DATA an empty room with no API call pending sends the client back to room
	/// reconnect. Replies in other steps are ignored.
	/// </summary>
	void OnWSNodeMemberNum(RaidWebSocket.CommonData common, RaidMemberFromServerData memberInfo)
	{
		switch (m_Step)
		{
			// WebSocketでメンバ数を取得する
		case STEP.WAIT_MEMBERINFO:
			{
				m_MemberInfo = memberInfo;
			}
			break;		
		//ホストのデータをもらいにいきました
		case STEP.WAIT_LOAD_HOST_DATA:
			if (memberInfo.memberNum <= 0
				&& !m_IsApiReconnectDataRequest)
			{
				BackReconnectRoom();
				return;
			}
			break;
		}
	}

	/// <summary>
	/// Only a logout seen during WAIT_LOAD_HOST_DATA matters; a fresh member count is requested and
	/// its reply is judged by OnWSNodeMemberNum.
	/// </summary>
	void OnWSLoginStatusChange(RaidWebSocket.CommonData commonData, RaidLoginStatusData raidLoginStatusData)
	{
		// ログイン状態が変わったということは、ホストが切れたかもしれないのでメンバー数をリクエストしておく
		if (m_Step != STEP.WAIT_LOAD_HOST_DATA)
		{
			return;
		}

		if (raidLoginStatusData.IsLogin)
		{
			return;
		}
		EL_Singleton<RaidManager>.GetInstance().GetWebSocket().RequestNodeMemberNum();
	}

	/// <summary>
	/// ホストへの要求に対する応答を受信とき
	/// </summary>
	/// <param name="common"></param>
	void OnWSRequestReconnectAck(RaidWebSocket.CommonData common)
	{
		m_IsReconnectSuccess = true;
	}
	
	// ------------------------------------------------------------------------
	// レスポンスAPI
	// ------------------------------------------------------------------------

	/// <summary>
	/// ホストの再接続用データ取得レスポンス
	/// </summary>
	void OnRequestRaidLoadHost(int ret, RaidReconnectSyncData data)
	{
		m_IsApiReconnectDataRequest = false;

		// 0人なら退去
		if (ret == RaidHostLoadAction.ERR_NO_DATA)
		{
			// An empty room cannot be restored, so a single dialog leads to FATAL and the steps
			// stop.
			NonRoomFatalError();
			m_Step = STEP.NONE;
			return;
		}

		// なんらかの問題でエラー
		if (ret < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, ret, (Action<int>)((result) =>
			{
				if (result == 1)
				{
					// A retry calls UpdateLoadHostData directly, which repeats the member checks
					// and, if this client is still host or alone, the API request.
					UpdateLoadHostData();
				}
				else
				{
					FatalError();
				}
			}), 0);
			return;
		}

		// Storing the data is what UpdateWaitLoadHostData polls for to move on. Every member
		// except this client is then marked as logged out.
		EL_Singleton<RaidManager>.GetInstance().ReconnectData = data;

		// 再接続情報にのっとって、それぞれのメンバーのログアウト状態を更新する
		foreach (RaidReconnectSyncData.RaidSyncMemberData memberData in EL_Singleton<RaidManager>.GetInstance().ReconnectData.m_memberList)
		{
			if (memberData.memberID == EL_Singleton<RaidManager>.GetInstance().GetWebSocket().GetMyID())
			{
				memberData.isLogout = false;
			}
			else
			{
				memberData.isLogout = true;
			}
		}
	}

	/// <summary>
	/// メンバーの画像読み込み終わったとき
	/// </summary>
	void OnCompleteLoadMemberTexture(int ret, Texture2D[] texList)
	{
		// A null or empty texture array ends in FATAL.
		if (texList == null || texList.Length <= 0)
		{
			FatalError();
			return;
		}

		// Textures pair with members by index, and textures beyond the member count are dropped,
		// so 4 textures for 3 members give 3 entries. Member IDs must be distinct, since
		// Dictionary.Add throws on a repeated key.
		Dictionary<long, Texture2D> iconList = new Dictionary<long, Texture2D>();
		
		for (int i = 0; i < texList.Length; i ++)
		{
			// データがあれば追加
			if (EL_Singleton<RaidManager>.GetInstance().ReconnectData.m_memberList.Count > i)
			{
				iconList.Add(EL_Singleton<RaidManager>.GetInstance().ReconnectData.m_memberList[i].memberID, texList[i]);
			}
		}

		EL_Singleton<RaidManager>.GetInstance().ReconnectMemberIconList = iconList;
		
		GoNextState();
	}
}
