/*
 * Runs the raid room waiting screen. On entry it builds the shout window and registers WebSocket
 * handlers. It then polls the server for room info and redraws an animated member list from
 * RaidManager's member data. Polling through UpdateMember, OnRequestRaidGetRoomInfo and
 * CheckUpdateMember repeats every second until each listed member other than the player is in the
 * WebSocket member list, or it gives up after CHECK_UPDATE_MEMBER_TIMEOUT seconds;
 * m_isUpdateRoomMemberList is the flag other coroutines wait on. The leader's start button locks
 * the room, refreshes the list once more, broadcasts room-ready and waits for every other member's
 * ready reply before starting the battle. Other members apply the room-ready list as a final,
 * locked update and reply. The class also opens member status and profile windows and lets a
 * friend-team leader make the room public.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidRoomManager : EL_Singleton<RaidRoomManager>
{
	private const int MEMBER_BASE_Y			= 190;	// メンバーリストの一番上の座標
	/// <summary>
	/// Row n sits at local y MEMBER_BASE_Y - MEMBER_HEIGHT * n, so rows 0, 1 and 2 land at 190, 95
	/// and 0.
	/// </summary>
	private const int MEMBER_HEIGHT			= 95;	// メンバーリストの要素の高さ
	private const int DEFAULT_FONT_SIZE		= 14;	// フレンド申請テキストの初期フォントサイズ
	private const int MINIMUM_FONT_SIZE		= 10;	// フレンド申請テキストの最小フォントサイズ
	/// <summary>
	/// Compared against the timestamp UpdateMember stores. CheckUpdateMember never refreshes that
	/// stamp, so the 15 seconds cover every retry of one polling cycle, not each single request.
	/// </summary>
	private const float CHECK_UPDATE_MEMBER_TIMEOUT = 15.0f;	// メンバー状況更新検証のタイムアウト時間
	/// <summary>
	/// Compared with the result code of the room lock request in OnRequestRaidLockRoom.
	/// </summary>
	private const int ERROR_FINISHED_EVENT = -100;	// イベント終了
	private const int ERROR_NOT_ENTER_TEAM = -14040106;	// チームに参加できない
	private const int ERROR_MAKE_QUIZ = -14040110;	// クイズセットアップ失敗

	/// <summary>
	/// Update rewrites every label in this array twice a second with the animated dots.
	/// </summary>
	[SerializeField] private exSpriteFont[] m_receptionLabels = new exSpriteFont[4];	// 「参加申請中」テキスト
	[SerializeField] private GameObject memberList;				// メンバーリスト
	[SerializeField] private GameObject memberListItem;			// メンバー情報オブジェクト
	/// <summary>
	/// UpdateRoomMemberList lights the first N frames, where N is the number of drawn members, and
	/// greys out the rest.
	/// </summary>
	[SerializeField] private exSprite[] m_playerNumbers = new exSprite[5];	// 「プレイヤー1〜5」テキスト
	[SerializeField] private GameObject startButton;			// 「BATTLE START」ボタン
	[SerializeField] private SysFontText m_waitLabel;			// 「MEMBER　は　準備中…」
	[SerializeField] private GameObject m_waitLabelBase;		// 「MEMBER　は　準備中…」のフレームが入ったオブジェクト

	[SerializeField] private EX2D_Button m_backButton;			// 戻るボタン

	[SerializeField] private SysFontText m_explainText;			// ガイド内容
	[SerializeField] private SysFontText m_TitleText;
	[SerializeField] private GameObject m_explainNpc;			// ガイドNPC
	[SerializeField] private EX2D_Button m_publicButton;		// 公開ボタン

	[SerializeField] private GameObject m_normalTeamRoot;		// 募集チームの見出しテキスト
	[SerializeField] private SysFontText m_teamText;			// チーム名
	[SerializeField] private GameObject m_friendTeamRoot;		// フレンドチームの見出し・鍵のオブジェクト
	[SerializeField] private SysFontText m_friendTeamText;		// フレンドチームの見出しテキスト
	[SerializeField] private GuildEventRankCtrl m_friendTeamKey;	// フレンドチームの鍵オブジェクト

	/// <summary>
	/// Kept in display order, so an index here is the player number that GetPlayerNoFromMemberID
	/// returns. Each list update replaces it with a newly built list.
	/// </summary>
	private List<RaidMemberListItem> m_memberListObject = new List<RaidMemberListItem>();	// メンバーリスト内に表示してあるオブジェクトリスト
	/// <summary>
	/// Holds the member list of the last successful poll, in server order. WaitMemberReady sends it
	/// as the room-ready payload.
	/// </summary>
	private List<RaidRoomInfoData.RoomMemberData> m_roomMemberList = new List<RaidRoomInfoData.RoomMemberData>();	// メンバーリスト

	private RaidRoomData raidRoomData;			// 入室時にセットした部屋データ
	/// <summary>
	/// Set by SetupRoomMode. While true, UpdateRoomMemberList rewrites the team title from the
	/// leader's name.
	/// </summary>
	private bool m_isNormalTeam = true;			// チームが募集かフレンドか
	/// <summary>
	/// Holds the leader state of the previous list update, so the timeout change in
	/// UpdateRoomMemberList is sent only when the player first becomes leader.
	/// </summary>
	private bool isLeader = false;				// リーダーならTRUE
	[SerializeField] private RaidShoutCtrl m_raidShoutCtrl;	// シャウトコントローラ

	private RaidEmoCtrl m_raidShoutWindow;		// シャウトウィンドウ
	private bool m_isInitialized = false;		// 初期化が完了したかどうか
	private int m_dotsIdx = 0;					// 「参加申請中」テキストの「...」表示のためのインデックス
	private float m_dotsTime = 0.0f;			// 「参加申請中」テキストの「...」表示のための時間管理
	/// <summary>
	/// Only ever set to true, so the leader-change dialog appears at most once for the lifetime of
	/// this manager.
	/// </summary>
	private bool isAllReadyShowLeaderDialog = false;	// リーダー交代を通知するダイアログが表示されているかどうか

	/// <summary>
	/// True while a polling cycle runs, from UpdateMember or CheckUpdateMember until a reply is
	/// drawn or the cycle is abandoned. RoomMemberReady and WaitRecvMemberList spin on it.
	/// </summary>
	private bool m_isUpdateRoomMemberList = false;		// メンバーデータを更新中かどうか
	/// <summary>
	/// Set by the final room-ready update. After that, every later UpdateRoomMemberList call
	/// returns at once.
	/// </summary>
	private bool m_lockUpdateRoomMemberList = false;	// メンバーデータの更新をロックする
	/// <summary>
	/// Written by the OnRoomReady handler and read by RoomMemberReady once polling has ended.
	/// </summary>
	private RaidRoomInfoData m_recvMemberData;			// 受信したメンバーデータ
	private float m_checkUpdateMemberTime = 0.0f;		// メンバーデータ更新を開始した時間
	/// <summary>
	/// Created once when a poll finds members not yet connected. It is destroyed when a poll
	/// succeeds or the player gives up from the error dialog.
	/// </summary>
	private NowLoadingText m_loadingObj;				// 「準備中メンバーを取得しています」ロード
	private GameObject m_friendObject;					// フレンド通信

	/// <summary>
	/// Filled by OnMemberStatus with the tapped member's user ID and icon. loadFriendData and
	/// loadFriendDataComplete read them back.
	/// </summary>
	private int m_CurrentSelectedMemberId = -1;
	private Texture2D m_CurrentSelectedMemberIcon = null;
	/// <summary>
	/// Opens the member status window. loadFriendDataComplete calls it only after the profile
	/// exists, so the window can attach to the profile.
	/// </summary>
	private System.Action m_CallBack_FinishProfileInstantiate = null;

	protected override void Initialize()
	{
		// Pulses the wait label between its colour and half-transparent white every two seconds,
		// ping-pong, indefinitely.
		iTween.ColorTo(m_waitLabel.gameObject, iTween.Hash("color", new Color(1.0f, 1.0f, 1.0f, 0.5f), "time", 2.0f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInQuad));

		// プレイヤー番号フレームの色を変える
		for(int i = 0, max = m_playerNumbers.Length; i < max; i++) {
			// Every frame starts grey because no members have been drawn yet; UpdateRoomMemberList
			// uses the same grey for empty slots.
			m_playerNumbers[i].color = new Color(0.7f, 0.7f, 0.7f, 0.5f);
			m_playerNumbers[i].transform.FindChild("PlayerIconArrow").GetComponent<exSprite>().color = m_playerNumbers[i].color;
		}

		m_dotsTime = 0.0f;
		m_dotsIdx = 0;
		// Update does nothing until this flag is set, so the dots animation starts only after
		// Initialize.
		m_isInitialized = true;

		// The guard keeps a repeated Initialize from spawning a second copy. The copy is parented
		// here and scaled to zero, so nothing of it is visible.
		if (m_friendObject == null) {
			m_friendObject = (GameObject)Instantiate(Resources.Load("Prefabs/Friend/FriendMain"));
			m_friendObject.transform.parent = transform;
			m_friendObject.transform.localScale = Vector3.zero;
		}
	}

	private void Update()
	{
		if(!m_isInitialized) {
			return;
		}

		// 「参加申請中…」表示
		if(m_dotsTime >= 0.5f) {
			m_dotsTime = 0.0f;
			string dots = string.Empty;
			// The index cycles 0, 1, 2, 3 and then wraps to 0, giving "", ".", ".." and "..."
			// after the localized text.
			int dotsIdx = m_dotsIdx % 4;
			if(dotsIdx == 1) {
				dots = ".";
			}
			if(dotsIdx == 2) {
				dots = "..";
			}
			if(dotsIdx == 3) {
				dots = "...";
			}
			for(int i = 0, max = m_receptionLabels.Length; i < max; i++) {
				m_receptionLabels[i].text = GameString.GetString("RAID_TEAM_APPLICATION") + dots;
			}
			m_dotsIdx++;
			if(m_dotsIdx > 3) {
				m_dotsIdx = 0;
			}
		}
		else {
			m_dotsTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// Sets the guide text, and puts the NPC image on the guide object's material as its main
	/// texture.
	/// </summary>
	public void SetExplainNpc(string explainText, Texture2D explainNpc)
	{
		m_explainText.Text = explainText;
		m_explainNpc.renderer.material.mainTexture = explainNpc;
	}

	// 入室初期化
	public void RoomJoinInitialize()
	{
		// An existing shout window means entry setup has already run. Returning here avoids
		// duplicate handlers and a second heartbeat coroutine.
		if(m_raidShoutWindow != null) {
			return;
		}

		#region シャウトウィンドウ生成
		m_raidShoutWindow = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidEmoCtrl_New"))).GetComponent<RaidEmoCtrl>();
		m_raidShoutWindow.transform.parent = this.transform;
		m_raidShoutWindow.transform.localScale = Vector3.one;
		m_raidShoutWindow.transform.localPosition = new Vector3(0.0f, 0.0f, -120.0f);
		// The callback runs with the chosen shout type. Before the battle starts, it sends the
		// shout and also adds it to the player's own row. The row comes from
		// GetPlayerNoFromMemberID, which gives -1 when the player has no drawn row.
		m_raidShoutWindow.Init((int _type) => {
			if(!EL_Singleton<RaidSceneManager>.GetInstance().IsStartBattle()) {
				EL_Singleton<RaidManager>.GetInstance().GetWebSocket().SendShout((RaidShoutData.Type)_type);
				m_raidShoutCtrl.Add(GetPlayerNoFromMemberID(EL_Singleton<RaidManager>.GetInstance().GetWebSocket().GetMyID()), _type, new Vector3(-173.0f, -10.0f, 0.0f), Vector3.down*94.0f);
			}
		}, RaidShoutData.Type.ROOM_SHOUT_TOP, 180.0f);
		#endregion

		// WebSocket受信登録
		RaidWebSocket raidWS = EL_Singleton<RaidManager>.GetInstance().GetWebSocket();
		#region 受信：リアクション
		// Shows other members' shouts at the sender's row, found by the sender's ID. Shouts
		// arriving after the battle has started are ignored.
		raidWS.OnShout = (RaidWebSocket.CommonData commonData, RaidShoutData shoutData) => {
			if(!EL_Singleton<RaidSceneManager>.GetInstance().IsStartBattle()) {
				m_raidShoutCtrl.Add(GetPlayerNoFromMemberID(commonData.fromID), (int)shoutData.type, new Vector3(-173.0f, -10.0f, 0.0f), Vector3.down*94.0f);
			}
		};
		#endregion
		#region 受信：戦闘準備完了通知
		// Handles the leader's room-ready broadcast. It disables the back button so the member
		// cannot leave, keeps the payload, and lets RoomMemberReady apply it once any running poll
		// has ended.
		raidWS.OnRoomReady = (RaidWebSocket.CommonData commonData, RaidRoomInfoData _info) => {
			m_backButton.ButtonEnable = false;
			m_recvMemberData = _info;
			StartCoroutine("RoomMemberReady");
		};
		#endregion
		#region 受信：フォロー申請に成功
		// Runs when another client reports that the room went public. It clears the passcode
		// locally and on the socket, then redraws the heading as a recruiting team titled with the
		// sender's name.
		raidWS.OnValidatePublicRoom = (RaidWebSocket.CommonData commonData) => {
			// 部屋を公開
			raidRoomData.passCode = string.Empty;
			raidWS.SetPassCode(string.Empty);
			
			SetupRoomMode(raidRoomData.passCode, commonData.fromID);
		};
		#endregion

		// 通信開始前のUI表示設定
		SetupRoomMode(raidRoomData.passCode);

		// Starts the endless five-second status heartbeat. The guard above keeps it from being
		// started twice.
		StartCoroutine("WaitConnectInit");
	}

	/// <summary>
	///	参加モード切り替え表示
	///	</summary>
	private void SetupRoomMode(string passCode, long leaderID = 0L)
	{
		// チーム情報の表示切替
		if(string.IsNullOrEmpty(passCode)) {
			// パスコードがセットされていない場合は募集チームを表示
			m_normalTeamRoot.SetActive(true);
			m_friendTeamRoot.SetActive(false);
			// An empty or null passcode means a recruiting team; any passcode shows the
			// friend-team key display instead.
			m_isNormalTeam = true;

			// 募集チームの見出しを変更
			if(m_isNormalTeam && leaderID > 0) {
				// Only the public-room paths pass a leader ID, so only they rewrite the title
				// here; otherwise UpdateRoomMemberList sets it from the first drawn member.
				string leaderName = EL_Singleton<RaidManager>.GetInstance().GetMemberName(leaderID);
				m_teamText.Text = leaderName + GameString.GetString("RAID_TEAM_TITLE");	// チーム名
			}
		}
		else {
			// パスコードがセットされている場合はフレンドチームを表示
			m_normalTeamRoot.SetActive(false);
			m_friendTeamRoot.SetActive(true);
			m_isNormalTeam = false;

			// フレンドチームの鍵情報を表示する
			m_friendTeamText.Text = GameString.GetString("EV_RAID_FRIEND_TITLE");	// フレンドチーム
			// The passcode must parse as an int, because int.Parse throws on non-numeric text.
			m_friendTeamKey.initialize(int.Parse(passCode), GuildEventRankCtrl.Align.ALIGN_CENTER, 0.4f, 5, false);

			// 公開可能フラグに合わせて見出しテキストの位置とフレンドチームの公開ボタンの表示/非表示を切り替える
			Vector3 pos = m_friendTeamRoot.transform.localPosition;
			// A room that may go public centres the heading at x 0 and shows the public button.
			// Otherwise the heading shifts to x 50 and the button is hidden.
			pos.x = raidRoomData.isPublic ? 0.0f : 50.0f;
			m_friendTeamRoot.transform.localPosition = pos;
			m_publicButton.gameObject.SetActive(raidRoomData.isPublic);
		}
	}

	// 接続中は定期的にユーザー状態を送信する
	private IEnumerator WaitConnectInit()
	{
		// Every five seconds, sends the user status while RaidManager exists and its socket
		// reports a connection. The loop ends only when the coroutine is stopped or the object
		// goes away.
		while(true) {
			yield return new WaitForSeconds(5.0f);

			if(EL_Singleton<RaidManager>.GetInstance() != null && EL_Singleton<RaidManager>.GetInstance().GetWebSocket().IsConnect()) {
				EL_Singleton<RaidManager>.GetInstance().SendUserStatusInfo();
			}
		}
	}

	// 受信したメンバー情報で最終更新して準備完了を通知する
	private IEnumerator RoomMemberReady()
	{
		// 情報が更新されるまで待つ
		while(m_isUpdateRoomMemberList) {
			// Waits until any running poll cycle has ended, whether it drew a list or failed, so
			// the room-ready list is applied after it.
			yield return new WaitForEndOfFrame();
		}

		// Passing true locks the list, so no later poll reply can change the roster after
		// room-ready. The ready reply is then sent.
		UpdateRoomMemberList(m_recvMemberData.memberList, true);
		EL_Singleton<RaidManager>.GetInstance().GetWebSocket().SendMemberReady();
	}

	public void UpdateMember()
	{
		m_isUpdateRoomMemberList = true;

		// Marks the start of the cycle; CheckUpdateMember measures the timeout from this moment.
		m_checkUpdateMemberTime = Time.realtimeSinceStartup;

		if(raidRoomData != null) {
			if(!EL_Singleton<RaidSceneManager>.GetInstance().IsStartBattle()) {
				// The global loading overlay stays open across the one-second retries while
				// members are still connecting.
				EL_Singleton<GameManager>.GetInstance().SetLoading(true);

				NetworkRequestManager.GetInstance().RequestRaidGetRoomInfo(OnRequestRaidGetRoomInfo, raidRoomData.roomID, raidRoomData.dbID);
			}
		}
	}

	/// <summary>
	/// Retries the room-info request one second later. If UpdateMember ran at t = 100 s, retries go
	/// out around 101, 102 and so on. The first check after 115 s abandons the cycle: it closes the
	/// socket and loading, plays the cancel sound and shows a timeout dialog, and its close handler
	/// leaves the room.
	/// </summary>
	public IEnumerator CheckUpdateMember()
	{
		m_isUpdateRoomMemberList = true;

		yield return new WaitForSeconds(1.0f);

		if(raidRoomData != null) {
			if(!EL_Singleton<RaidSceneManager>.GetInstance().IsStartBattle()) {
				if(Time.realtimeSinceStartup - m_checkUpdateMemberTime > CHECK_UPDATE_MEMBER_TIMEOUT) {
					m_isUpdateRoomMemberList = false;

					// WebSocketを解除する
					EL_Singleton<RaidSceneManager>.GetInstance().CloseWebSocket();

					// ローディングを閉じる
					EL_Singleton<GameManager>.GetInstance().SetLoading(false);

					// キャンセル音を鳴らす
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);

					// The dialog prefab is instantiated first and then configured through the
					// DialogManager singleton.
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("NETWORK_ERROR_TIMEOUT_OK"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
						// 戻るボタン処理
						OnBackButton();
					});
				}
				else {
					NetworkRequestManager.GetInstance().RequestRaidGetRoomInfo(OnRequestRaidGetRoomInfo, raidRoomData.roomID, raidRoomData.dbID);
				}
			}
		}
	}

	private void OnRequestRaidGetRoomInfo(int result, RaidRoomInfoData raidRoomInfoData)
	{
		// A reply that arrives after the room scene has been left is dropped; the cycle is ended
		// and the overlay closed.
		if(EL_Singleton<RaidSceneManager>.GetInstance().GetCurrentScene() != RaidSceneManager.SCENE.ROOM) {
			m_isUpdateRoomMemberList = false;
			EL_Singleton<GameManager>.GetInstance().SetLoading(false);
			return;
		}

		#region エラー処理
		if (result < 0) {
			// ローディングを閉じる
			EL_Singleton<GameManager>.GetInstance().SetLoading(false);

			// In the error dialog, result 1 resends the same request and keeps the cycle running.
			// Any other choice ends the cycle, removes the waiting text and leaves the room.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (int _result) => {
				if(_result == 1) {
					// リトライ
					NetworkRequestManager.GetInstance().RequestRaidGetRoomInfo(OnRequestRaidGetRoomInfo, raidRoomData.roomID, raidRoomData.dbID);
				}
				else {
					m_isUpdateRoomMemberList = false;

					if(m_loadingObj != null) {
						Destroy(m_loadingObj.gameObject);
						m_loadingObj = null;
					}

					// ローディングを閉じる
					EL_Singleton<GameManager>.GetInstance().SetLoading(false);

					// 戻るボタン処理
					OnBackButton();
				}
			});
			return;
		}
		#endregion

		// 受信したデータを保存
		m_roomMemberList.Clear();
		foreach(var roomData in raidRoomInfoData.memberList) {
			m_roomMemberList.Add(roomData);
		}

		// ロード完了もしくはアクティブ待ち（チュートリアルの場合は必要なし）
		if(!EL_Singleton<RaidSceneManager>.GetInstance().IsPlayingTutorial()) {
			// Outside the tutorial, each entry is checked. Take three members: the player, A who
			// is on the WebSocket list, and B who is not. B stops this reply and schedules a
			// retry, so the list is drawn only once everyone is connected.
			List<RaidRoomInfoData.RoomMemberData> templist = raidRoomInfoData.memberList;
			for(int i = 0, max = templist.Count; i < max; i++) {
				// memberIdが0と言う事はメンテで壊れてしまったMember情報なので、スルー
				if((templist[i].memberID == 0L) && (templist[i].loginTime == 0)) {
					continue;
				}

				// RoomDataの memberData.userID が自分
				bool isMyData = EL_Singleton<RaidSceneManager>.GetInstance().IsMe(templist[i].userID);
				// WSに接続していない場合
				bool isNotWsConnect = !EL_Singleton<RaidManager>.GetInstance().IsIncludeWebSocketMemberList(templist[i].memberID);

				if(!isMyData && isNotWsConnect) {
					// 準備完了していないメンバーがいるため、次のチェックを予約して終了する
					if(m_loadingObj == null) {
						// 「準備中プレイヤーを確認中」を表示
						m_loadingObj = ((GameObject)Instantiate(Resources.Load("Prefabs/System/LoadingText"))).GetComponent<NowLoadingText>();
						m_loadingObj.gameObject.transform.parent = this.gameObject.transform;
						m_loadingObj.gameObject.transform.localPosition = new Vector3(0.0f, -38.0f, -20.0f);	// フッターボタンの上に表示されるような位置に調整
						m_loadingObj.gameObject.transform.localScale = Vector3.one;
						// テキスト
						m_loadingObj.SetText(NowLoadingText.WarningType.WAIT_MEMBER_ACTIVE);
						m_loadingObj.ShowText(true);
					}

					// Returns with the flag still set and the overlay open; CheckUpdateMember
					// decides whether to poll again or time out.
					StartCoroutine("CheckUpdateMember");
					return;
				}
			}
		}
		else {
			// チュートリアルの場合はナビ情報を受信データから格納しておく
			EL_Singleton<RaidManager>.GetInstance().tutorialNaviDeck = raidRoomInfoData.tutorialNaviDeck;
		}

		// ローディングを終了する
		if(m_loadingObj != null) {
			Destroy(m_loadingObj.gameObject);
			m_loadingObj = null;
		}
		// ローディングを閉じる
		EL_Singleton<GameManager>.GetInstance().SetLoading(false);

		// Cleared before drawing, which releases the coroutines spinning on this flag.
		m_isUpdateRoomMemberList = false;

		// メンバーリスト更新
		UpdateRoomMemberList(raidRoomInfoData.memberList);
	}

	/// <summary>
	/// Rebuilds the rows from RaidManager.MemberDataList, read after the sorted list is handed to
	/// RaidSceneManager. The first drawn member becomes leader. Rows that already exist are matched
	/// by member ID and slide to their new y. New rows enter from x 600. Rows whose member is gone
	/// slide out to x -600.
	/// </summary>
	private void UpdateRoomMemberList(List<RaidRoomInfoData.RoomMemberData> templist, bool isLastUpdate=false)
	{
		// Once the final room-ready update has locked the list, every later call is ignored.
		if(m_lockUpdateRoomMemberList) {
			return;
		}
		if(isLastUpdate == true) {
			m_lockUpdateRoomMemberList = true;
		}
		
		// ログイン時刻でソートしておく
		templist.Sort((x, y) => (x.loginTime < y.loginTime) ? -1 : ((x.loginTime > y.loginTime) ? 1 : 0));

		EL_Singleton<RaidSceneManager>.GetInstance().setMemberDataList(templist);

		// リストロード時にメンバーリスト初期化
		List<RaidMemberListItem> temp = new List<RaidMemberListItem>();

		// The rows are built from this list, not directly from templist.
		List<RaidManager.RaidMemberCtrlData> datalist = EL_Singleton<RaidManager>.GetInstance().MemberDataList;

		// 先頭のメンバーがリーダー
		string leaderName = string.Empty;

		// max is the number of old rows, used later by the removal pass. mypos is the next free
		// slot and counts only members that get a row.
		int max = m_memberListObject.Count;
		int mypos = 0;
		int leaderID = 0;
			
		for(int i = 0; i < datalist.Count; i++) {
			// Entries with member ID 0 get no row and take no slot.
			if(datalist[i].memberID == 0) {
				continue;
			}
			bool isExist = false;
			for(int j = 0; j < max; j++) {
				if(datalist[i].memberID == m_memberListObject[j].GetMemberId()) {
					// A row is animated only when its slot changed. Moving to slot 1, for example,
					// tweens to y 190 - 95 = 95 in 0.2 s.
					if(m_memberListObject[j].GetPosIndex() != mypos) {					
						m_memberListObject[j].SetPosIndex(mypos);
						iTween.MoveTo(m_memberListObject[j].gameObject,iTween.Hash(
							"y",	MEMBER_BASE_Y - MEMBER_HEIGHT * mypos,
							"time",	0.2f,
							"islocal",	true,
							"easetype",	iTween.EaseType.easeInOutQuad
							));
					}

					// Whoever fills slot 0 is treated as leader, whether their row is reused or
					// newly created.
					if(mypos == 0) {
						leaderID = datalist[i].userID;
						leaderName = datalist[i].name;
					}
					temp.Add(m_memberListObject[j]);

					mypos++;
					isExist = true;
					break;
				}
			}
			if(isExist == false) {

				GameObject list = (GameObject)Instantiate(memberListItem);
				list.transform.parent = memberList.transform;
				// A new row starts off to the right at its slot's y and slides to x 0 in 0.2 s,
				// playing a sound for each arrival.
				list.transform.localPosition = new Vector3(600.0f,MEMBER_BASE_Y - MEMBER_HEIGHT * mypos,-10.0f);
				list.transform.localScale = Vector3.one;
				list.transform.localRotation = Quaternion.identity;
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet1);
				iTween.MoveTo(list,iTween.Hash(
					"x",	0,
					"time",	0.2f,
					"islocal",	true,
					"easetype",	iTween.EaseType.easeInOutQuad
					));
				bool leader = mypos == 0;
				RaidMemberListItem item = list.GetComponent<RaidMemberListItem>();
				// Passing OnMemberStatus to the row is how member status windows are reached from
				// the list.
				item.SetData(datalist[i], leader, mypos, OnMemberStatus, null);
				temp.Add(item);
				if(leader == true) {
					leaderID = datalist[i].userID;
					leaderName = datalist[i].name;
				}
				mypos++;
			}
		}

		// With three drawn members, frames 0 to 2 turn opaque white and frames 3 and 4 stay grey.
		for(int i = 0, temp_max = m_playerNumbers.Length; i < temp_max; i++) {
			if(i < mypos) {
				m_playerNumbers[i].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
			else {
				m_playerNumbers[i].color = new Color(0.7f, 0.7f, 0.7f, 0.5f);
			}
			m_playerNumbers[i].transform.FindChild("PlayerIconArrow").GetComponent<exSprite>().color = m_playerNumbers[i].color;
		}

		// 募集チームの場合はリーダー名をセット
		if(m_isNormalTeam) {
			// Friend teams keep the key display, so only recruiting teams get the leader-name
			// title.
			m_teamText.Text = leaderName + GameString.GetString("RAID_TEAM_TITLE");
		}

		// 準備中メンバー案内
		m_waitLabel.Text = leaderName + GameString.GetString("RAID_TEAM_WAIT");

		// 以前のリストにいて最新のリストにいないメンバーは退場させる
		for(int checkbeforelistID = 0; checkbeforelistID < max; checkbeforelistID++) {
			bool isMatch = false;
			foreach(RaidManager.RaidMemberCtrlData mdata in datalist) {
				if(m_memberListObject[checkbeforelistID].GetMemberId() == mdata.memberID) {
					isMatch = true;
					break;
				}
			}

			// このリストは削除 
			if(isMatch == false) {
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);

				iTween.MoveTo(m_memberListObject[checkbeforelistID].gameObject,iTween.Hash(
					"x",	-600,
					"time",	0.2f,
					"islocal",	true,
					"easetype",	iTween.EaseType.easeInOutQuad,
					"oncomplete",	"OnMoveOutComplete",
					"oncompletetarget",	m_memberListObject[checkbeforelistID].gameObject
					));
			}
		}

		//データセットにから一時保存したデータに乗せ換える
		m_memberListObject.Clear();
		// From here on, the list index of a row equals its slot, and shouts use that index.
		m_memberListObject = temp;

		// リーダーが自分の場合
		if(EL_Singleton<RaidSceneManager>.GetInstance().IsMe(leaderID)) 
        {
			// The leader gets the start button only when at least two rows are drawn; otherwise
			// the wait frame asks for more members.
			if(m_memberListObject.Count >= 2) {
				startButton.SetActive(true);
				m_waitLabelBase.gameObject.SetActive(false);
			}
			else {
				startButton.SetActive(false);
				m_waitLabel.Text = GameString.GetString("RAID_TEAM_WAIT_COMING_MEMBER");
				m_waitLabelBase.gameObject.SetActive(true);
			}

			// 公開可能タイムアウト検証
			if(!string.IsNullOrEmpty(raidRoomData.passCode)) {
				// 公開可能フラグに合わせて見出しテキストの位置とフレンドチームの公開ボタンの表示/非表示を切り替える
				bool isResetEnable = raidRoomData.isPublic;
				// While the room still has a passcode, the layout is reapplied from isPublic, as
				// in SetupRoomMode.
				Vector3 pos = m_friendTeamRoot.transform.localPosition;
				pos.x = isResetEnable ? 0.0f : 50.0f;
				m_friendTeamRoot.transform.localPosition = pos;
				m_publicButton.gameObject.SetActive(isResetEnable);
			}

			// リーダーが変わった、他のメンバーが抜けたなどの通知ダイアログ
			if(EL_Singleton<RaidSceneManager>.GetInstance().isMadeRoomMyself == false) {	// 部屋が立った時点でリーダーがいない＝自分がリーダー
				if(isAllReadyShowLeaderDialog == false) {
					isAllReadyShowLeaderDialog = true;

					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2);

					// 「リーダーが変わったため、リーダーで無くなった場合はダイアログを表示する」仕様
					Instantiate(Resources.Load("Prefabs/System/Dialog"));
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("RAID_BATTLE_CHANGED_LEADER_TO_ME"));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				}
			}

			// リーダーが自分であれば公開可能状態になる
			if(EL_Singleton<RaidSceneManager>.GetInstance().isMadeRoomMyself && !isLeader && !string.IsNullOrEmpty(raidRoomData.passCode)) {
				// isLeader still holds the previous update's value, so this goes out only on the
				// update where the player first becomes leader of a room they made that still has
				// a passcode. StartRaidBattle sends the matching false.
				EL_Singleton<RaidManager>.GetInstance().GetWebSocket().SendChangeTimeOut(true);
			}
			isLeader = true;
		}
		else 
        {
			// Non-leaders always get the shifted heading, no start or public button, and the wait
			// frame.
			Vector3 pos = m_friendTeamRoot.transform.localPosition;
			pos.x = 50.0f;
			m_friendTeamRoot.transform.localPosition = pos;

			startButton.SetActive(false);
			m_publicButton.gameObject.SetActive(false);
			m_waitLabelBase.gameObject.SetActive(true);
			isLeader = false;
		}

		// In the tutorial the start button is shown whatever the leader state or member count.
		if(EL_Singleton<RaidSceneManager>.GetInstance().IsPlayingTutorial()) {
			startButton.SetActive(true);
			m_waitLabelBase.gameObject.SetActive(false);
		}
    }


	/// <summary>
	/// Returns the display slot of the member by linear search over the drawn rows, or -1 when no
	/// row has that ID.
	/// </summary>
	private int GetPlayerNoFromMemberID(long _memberID)
	{
		for(int i = 0; i < m_memberListObject.Count; i++) {
			if(m_memberListObject[i].GetMemberId() == _memberID) {
				return i;
			}
		}
		return -1;
	}

	/// ロビーシーンに戻る
	private void OnBackButton()
	{
		// Closes the loading overlay and the socket. It then returns to deck select when playing
		// with a friend, and to the room list otherwise.
		EL_Singleton<GameManager>.GetInstance().SetLoading(false);

		RaidSceneManager raidSceneManager = EL_Singleton<RaidSceneManager>.GetInstance();

		raidSceneManager.CloseWebSocket();

		if(raidSceneManager.PlayWithFriend()) {
			raidSceneManager.BackToDeckSelect();
		} else {
			raidSceneManager.ChangeScene(RaidSceneManager.SCENE.ROOM_LIST, false);
		}
	}

	/// <summary>
	/// Must be called before RoomJoinInitialize, which reads the passcode from this data.
	/// </summary>
	public void setRaidRoomData(RaidRoomData data)
	{
		raidRoomData = data;
	}

	/// <summary>
	/// Both buttons are disabled before the dialog opens, so repeated presses cannot stack
	/// requests. Confirming with result 1 locks the room for the selected quest; any other choice
	/// re-enables them.
	/// </summary>
	private void OnStartButton()
	{
		// リクエスト中にボタンが押せないようにする
		m_backButton.ButtonEnable = false;
		startButton.GetComponent<EX2D_Button>().ButtonEnable = false;

		// 「部屋をロックする」のに対してワンクリック確認をとる
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, GameString.GetString("RAID_BATTLE_START_CONF"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int _result) => {
			if(_result == 1) {
				// 部屋をロック
				int questId = EL_Singleton<RaidSceneManager>.GetInstance().GetSelectedQuestData().id;
				NetworkRequestManager.GetInstance().RequestRaidLockRoom(questId, OnRequestRaidLockRoom);
			}
			else {
				// ボタンを押せる状態に戻す
				m_backButton.ButtonEnable = true;
				startButton.GetComponent<EX2D_Button>().ButtonEnable = true;
			}
		});
	}

	/// <summary>
	/// Result 1 means locked and leads on to the member refresh. The event-over code sends the
	/// player to the world scene. Anything else shows a network error dialog whose branches are
	/// below.
	/// </summary>
	private void OnRequestRaidLockRoom(int result, RaidLockRoomData data)
	{
		// ロック完了
		if(result == 1) {
			// メンバー情報のアップデートが完了するまで待つ
			StartCoroutine("WaitRecvMemberList");
		}
		else if(result == ERROR_FINISHED_EVENT) {	// イベント終了
			ShowErrorDialog(GameString.GetString("RAID_ERROR_EVENT_FINISHED"), 1, (_result) => {
				EL_Singleton<RaidSceneManager>.GetInstance().CloseWebSocket();
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			});
		}
		else {
			// その他は通信エラー表示
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (int ret) => {
				if(ret == 1) {
					// Retry resends the lock with the current quest ID and the same callback.
					NetworkRequestManager.GetInstance().RequestRaidLockRoom(EL_Singleton<RaidSceneManager>.GetInstance().GetSelectedQuestData().id, OnRequestRaidLockRoom);
				}
				// 承認メンバーに入っていない場合は退出する
				else if(result == ERROR_NOT_ENTER_TEAM || EL_Singleton<RaidSceneManager>.GetInstance().IsPlayingTutorial()) {
					EL_Singleton<RaidSceneManager>.GetInstance().CloseWebSocket();
					EL_Singleton<RaidSceneManager>.GetInstance().ChangeScene(RaidSceneManager.SCENE.ROOM_LIST, false);
				}
				// ロック解除
				else {
					m_backButton.ButtonEnable = true;
					startButton.GetComponent<EX2D_Button>().ButtonEnable = true;
				}
			});
		}
	}

	private IEnumerator WaitRecvMemberList()
	{
		// Starts a poll unless one is already running, then waits for it. Because polling waits
		// for every member's connection, the battle cannot start until all are connected or
		// polling is abandoned.
		if(!m_isUpdateRoomMemberList) {
			UpdateMember();
		}

		// 情報が更新されるまで待つ
		while(m_isUpdateRoomMemberList) {
			yield return new WaitForEndOfFrame();
		}

		StartCoroutine("WaitMemberReady");
	}

	// メンバーの準備ができているかチェックをして戦闘ロードに行く
	private IEnumerator WaitMemberReady()
	{
		//ローカルのメンバーリストをすべてチェックする
		if(!EL_Singleton<RaidSceneManager>.GetInstance().IsPlayingTutorial()) {
			// Tracks a ready flag for each member ID, all false at first. The IDs must be
			// distinct, because Dictionary.Add throws on a repeated key.
			Dictionary<long, bool> readyMemberList = new Dictionary<long, bool>(); // (memberID, ready)
			foreach(var _data in EL_Singleton<RaidManager>.GetInstance().MemberDataList) {
				readyMemberList.Add(_data.memberID, false);
			}

			if(EL_Singleton<RaidManager>.GetInstance().GetWebSocket() == null) {
				// ブレイク
				yield break;
			}

			// ルーム参加者からの準備完了通知を受信する待機状態にする
			EL_Singleton<RaidManager>.GetInstance().GetWebSocket().OnMemberReady = (RaidWebSocket.CommonData _common) => {
				// 受信したメンバーが含まれていれば登録する
				if(readyMemberList.ContainsKey(_common.fromID)) {
					readyMemberList[_common.fromID] = true;
				}
			};

			// サーバーへメンバー情報を転送する
			RaidRoomInfoData _info = new RaidRoomInfoData();
			_info.memberList = m_roomMemberList;
			// Other clients receive this in their OnRoomReady handler, and each answers with
			// SendMemberReady.
			EL_Singleton<RaidManager>.GetInstance().GetWebSocket().SendRoomReady(_info);

			// Checked once per frame. With members A, B and the player, a reply from B alone keeps
			// waiting, because the player's own entry is skipped but A's is still false. The loop
			// exits silently if the socket goes away.
			while(true) {
				bool isReady = true;

				foreach(var _ready in readyMemberList) {
					// ブレイク
					if(EL_Singleton<RaidManager>.GetInstance().GetWebSocket() == null) {
						yield break;
					}
					// 自分は含まれない
					if(_ready.Key == EL_Singleton<RaidManager>.GetInstance().GetWebSocket().GetMyID()) {
						continue;
					}

					if(!_ready.Value) {
						isReady = false;
						break;
					}
				}

				if(isReady) {
					break;
				}

				yield return new WaitForEndOfFrame();
			}
		}

		// 戦闘初期化ロード開始
		StartRaidBattle();
	}

	// レイド戦闘シーンのロード開始
	private void StartRaidBattle()
	{
		// クイズリストを送る
		EL_Singleton<RaidManager>.GetInstance().SendQuizSelectList();

		// Order here: quiz list first, then the disconnect hook is unlinked, then the timeout flag
		// is reset for passcode rooms, and finally the battle starts.
		EL_Singleton<RaidManager>.GetInstance().UnlinkDisconnectEvent();
		// チャレンジルームでのリーダーの退出なら、戦闘開始と入れ替えでTimeout状態を解除する
		if(!string.IsNullOrEmpty(raidRoomData.passCode)) {
			EL_Singleton<RaidManager>.GetInstance().GetWebSocket().SendChangeTimeOut(false);	// 公開不可能に切り替え
		}
		// 戦闘開始
		EL_Singleton<RaidSceneManager>.GetInstance().startRaidBattle();
	}

	///
	/// ダイアログ表示
	///
	private void ShowErrorDialog(string message, int buttonType, System.Action<int> handle)
	{
		// キャンセル音を鳴らす
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);

		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(buttonType, null, message);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(handle);
	}

	/// <summary>
	/// Re-enables the start and back buttons; the button-disabling paths in this class rely on a
	/// later call like this or on their own re-enable branches.
	/// </summary>
	public void SetEnableStartButton()
	{
		// 各種ボタンが無反応にならないようにする
		startButton.GetComponent<EX2D_Button>().ButtonEnable = true;
		m_backButton.ButtonEnable = true;
	}

	/// <summary>
	/// Hides the back button and the application labels; Update keeps rewriting those labels' text
	/// while they are hidden.
	/// </summary>
	public void SetupTutorialMode()
	{
		m_backButton.gameObject.SetActive(false);
		for(int i = 0, max = m_receptionLabels.Length; i < max; i++) {
			m_receptionLabels[i].gameObject.SetActive(false);
		}
	}

	// メンバステータスを開く
	private void OnMemberStatus(RaidRoomInfoData.RoomMemberData _data, Texture2D texIcon)
	{
		bool isMe = false;
		if(_data.memberID == EL_Singleton<RaidManager>.GetInstance().GetWebSocket().GetMyID()) {
			isMe = true;
		}

		// Stores the tapped member's user ID, which loadFriendData sends to the friend detail
		// request.
		m_CurrentSelectedMemberId = _data.userID;
		m_CurrentSelectedMemberIcon = texIcon;

		m_CallBack_FinishProfileInstantiate = () => {
			GenerateRaidMemberStatus(_data, texIcon);
		};

		// The player's own row and tutorial rows open the status window directly; any other
		// member's profile is fetched first, and the window opens after it.
		if(isMe) {
			m_CallBack_FinishProfileInstantiate();	// 自分の場合はサーバー通信なし
		}
		else if(EL_Singleton<RaidSceneManager>.GetInstance().IsPlayingTutorial()) {
			m_CallBack_FinishProfileInstantiate();	// チュートリアルの場合はサーバー通信なし
		}
		else {
			loadFriendData();
		}
	}

	private void GenerateRaidMemberStatus(RaidRoomInfoData.RoomMemberData _data, Texture2D texIcon)
	{
		bool isMe = false;
		if(_data.memberID == EL_Singleton<RaidManager>.GetInstance().GetWebSocket().GetMyID()) {
			isMe = true;
		}

		RaidMemberStatus raidMemberStatus = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidMemberStatusWindow"))).GetComponent<RaidMemberStatus>();
		// Finds the profile that loadFriendDataComplete instantiates, because Unity names a prefab
		// instance with the suffix "(Clone)". Without one, the window is parented to this object
		// at its origin.
		GameObject _profileObject = GameObject.Find("Profile(Clone)");
		bool hasProfile = _profileObject != null;
		_profileObject = _profileObject ?? this.gameObject;
		raidMemberStatus.gameObject.transform.parent = _profileObject.transform;
		// Inside a profile, the window sits at y 207, z 490 with a smaller background and no close
		// button.
		raidMemberStatus.gameObject.transform.localPosition = hasProfile ? (Vector3.forward * 490.0f + Vector3.up * 207.0f) : Vector3.zero;	// プロフィール画面を開いた状態で出現させる
		raidMemberStatus.gameObject.transform.localScale = Vector3.one;

		// プロフィール画面が開いている場合の対応
		if(hasProfile) {
			raidMemberStatus.SetBgSizeSmaller();
			raidMemberStatus.SetInactiveCloseButton();
		}
		raidMemberStatus.SetLevelTextPos(hasProfile);

		RaidMemberStatus.InitData initData = new RaidMemberStatus.InitData();
		initData.level = _data.level;
		initData.name = _data.name;
		initData.comment = _data.apealComment;
		initData.leaderHp = _data.cardHP;
		initData.leaderAtk = _data.cardAtk;
		initData.iconTex = texIcon;
		initData.leaderElem	= _data.cardAttr;
		initData.leaderSubElem = _data.cardSubAttr;
		initData.rarity = _data.cardRarity;
		initData.isMutual = false;
		raidMemberStatus.Initialize(initData);

		if(isMe) {
			// 自分のデッキデータを正とする
			UserDeckData[] decks = EL_Singleton<GameManager>.GetInstance().GetUserDeck(EL_Singleton<RaidSceneManager>.GetInstance().GetDeckNo());
			// Always five slots: a deck of three cards yields its three attributes followed by -1,
			// -1.
			int[] deckAttr = new int[5];
			for(int i = 0; i < deckAttr.Length; i++) {
				deckAttr[i] = decks.Length > i ? decks[i].attr : -1;
			}
			raidMemberStatus.SetDeckElem(deckAttr);
		}
		else if(EL_Singleton<RaidSceneManager>.GetInstance().IsPlayingTutorial() && EL_Singleton<RaidManager>.GetInstance() != null && EL_Singleton<RaidManager>.GetInstance().tutorialNaviDeck != null)
		{
			// サーバから受信したデータを正とする
			int[] deckAttr = new int[5];
			// Tutorial navi entries are cast to UserDeckData and padded to five slots with -1, as
			// for the player's own deck.
			var navis = EL_Singleton<RaidManager>.GetInstance().tutorialNaviDeck.ToArray();
			int max = navis.Length;
			for(int i = 0; i < 5; i++) {
				if(max > i) {
					UserDeckData deck = (UserDeckData)navis[i];
					deckAttr[i] = deck.attr;
				}
				else {
					deckAttr[i] = -1;
				}
			}
			raidMemberStatus.SetDeckElem(deckAttr);
		}
		else {
			// サーバで受信するデータを使い、データが無ければwaitでwebsocketを使い受け取る
			if(_data.isLoadDeckAttr) {
				raidMemberStatus.SetDeckElem(_data.deckAttr);
			}
			else {
				raidMemberStatus.WaitDeckElem(_data.memberID);
			}
		}
	}

	#region ProfileManager

	public void SetBackButtonEnable(bool enable)
	{
		m_backButton.ButtonEnable = enable;
	}

	/// <summary>
	/// プレイヤープロフィール反映処理
	/// </summary>
	private void loadFriendData()
	{
		// The reply goes to loadFriendDataComplete, and the error dialog there can call this again
		// with the same stored ID.
		NetworkRequestManager.GetInstance().requestFriendDetail(m_CurrentSelectedMemberId, loadFriendDataComplete);
	}

	/// <summary>
	/// プレイヤープロフィール反映処理(コールバック)
	/// </summary>
	private void loadFriendDataComplete(int result,
								UserData userData, 
								UserStatusData userStatusData, 
								System.Collections.ArrayList userQuizRecordDataList, 
								UserBattleRecordData userBattleRecordData, 
								int friendFollowingNum, 
								bool isFollowing, 
								bool isFollower, 
								System.Collections.ArrayList pvnRecordDataList, 
								bool messagePossibility, 
								bool greetingFlag,
								int bestGenreId,
								UserDeckData leaderCardDetail
								)
	{
		// 例外処理
		if (0 > result)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (int _result) => {
				// Any non-zero dialog result retries. Zero abandons the request without opening
				// the profile or the status window.
				if(_result != 0) {
					loadFriendData();
				}
			});
			return;
		}

		FriendData friendData = new FriendData();
		friendData.userId = userData.id;
		friendData.level = userStatusData.level;
		friendData.name = userData.name;
		friendData.appealComment = userData.appealComment;
		friendData.greetingFlag = greetingFlag;
		friendData.leaderCardImg = userData.leaderCardImg;
		friendData.leaderCardAttr = userData.leaderCardAttr;
		friendData.leaderCardSubAttr = userData.leaderCardSubAttr;
		friendData.leaderCardRarity = userData.leaderCardRarity;
		friendData.isFollowing = isFollowing;
		friendData.isFollower = isFollower;
		friendData.noReadNum = 0;
		friendData.banStatus = userData.status;

		//
		// プロフィール呼び出し成功
		//

		// プロフィールオブジェクトインスタンス化
		GameObject profileObject = (GameObject)Instantiate(Resources.Load("Prefabs/System/Profile"));

		// プロフィールをUIに表示
		Transform profileTransform = profileObject.transform;
		profileTransform.parent = this.transform;
		// The profile is parented to this room and placed at z -510.
		profileTransform.localPosition = Vector3.forward * -510.0f;
		profileTransform.localScale = Vector3.one;

        ProfileManager profileManager = EL_Singleton<ProfileManager>.GetInstance();
		profileManager.SetLayoutForRaidRoomWait();
		profileManager.Open(friendData, 
						m_CurrentSelectedMemberIcon,
						userData, 
						userStatusData, 
						userQuizRecordDataList, 
						userBattleRecordData, 
						friendFollowingNum, 
						isFollowing, 
						isFollower, 
						pvnRecordDataList, 
						(messagePossibility==true) && !EL_Singleton<PlayersStatus>.GetInstance().FriendMask,
						bestGenreId,
                        OnCheer, 
                        OnFollowOn, 
                        OnFollowOff,
                        OnCloseComplete,
						leaderCardDetail
						);
		profileManager.DisableCardDetailFunction();

		// Runs after Open, so GenerateRaidMemberStatus finds the profile and nests the status
		// window inside it.
		m_CallBack_FinishProfileInstantiate();
	}
	
	/// <summary>
	/// 応援リクエスト結果のコールバック
	/// </summary>
	private void OnCheer(int result, int pointTotal)
	{
	}
	
	/// <summary>
	/// フレンド申請リクエスト結果のコールバック
	/// </summary>
	private void OnFollowOn(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, System.Collections.ArrayList friendFollowStatusDataList)
	{
	}
	
	/// <summary>
	/// フレンド申請解除リクエスト結果のコールバック
	/// </summary>
	private void OnFollowOff(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
	{
		RaidSceneManager raidSceneManager = EL_Singleton<RaidSceneManager>.GetInstance();
		DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();
		// Does nothing unless both the scene manager and the dialog manager exist.
		if(raidSceneManager == null || dialogManager == null) {
			return;
		}

		// スタミナ不足でフレンド解除された場合はチーム離脱扱い
		if(userStatusData.actionMax < raidSceneManager.GetSelectedQuestData().requiredAction
		|| userStatusData.action < raidSceneManager.GetSelectedQuestData().requiredAction) {
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			dialogManager.SetDialogInfo(1, null, GameString.GetString("RAID_ERROR_NOT_ENTER_TEAM"));
			dialogManager.SetAutoDestroy(true);
			dialogManager.SetOnCloseCompleteDelegate((int _result) => {
				ProfileManager prof = EL_Singleton<ProfileManager>.GetInstance();
				prof.ForceClose();
				// The profile is force-closed first. Leaving waits for the ProfileManager
				// singleton to disappear.
				StartCoroutine(OnBackAfterProfManagerDestroyed());
			});
		}
	}

	private IEnumerator OnBackAfterProfManagerDestroyed()
	{
		// Checks once per frame until ProfileManager no longer returns an instance, then leaves
		// the room.
		while(EL_Singleton<ProfileManager>.GetInstance() != null) {
			yield return null;
		}

		OnBackButton();
	}

	/// <summary>
	/// プロフィールを閉じたタイミングのコールバック
	/// </summary>
	private void OnCloseComplete()
	{
	}
	#endregion ////

	#region 公開可能ボタン
	/// <summary>
	/// Disables all three buttons while the confirm dialog and its request are pending. Result 1
	/// asks the server to make the room public; any other choice re-enables the buttons.
	/// </summary>
	private void OnPressedEnableAsPublicRoom(EX2D_Button button)
	{
		// リクエスト中にボタンが押せないようにする
		m_backButton.ButtonEnable = false;
		startButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		m_publicButton.ButtonEnable = false;

		// 部屋の公開に対して確認をとる
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
		manager.SetDialogInfo(2, GameString.GetString("RAID_PUBLIC_CONFIRM_HEADER"), GameString.GetString("RAID_PUBLIC_CONFIRM_BODY"));
		manager.SetAutoDestroy(true);
		manager.SetOnCloseCompleteDelegate((int _result) => {
			if(_result == 1) {
				NetworkRequestManager _nr = NetworkRequestManager.GetInstance();
				int questId = EL_Singleton<RaidSceneManager>.GetInstance().GetSelectedQuestData().id;
				_nr.requestRaidValidatePublicRoom(questId, OnCompleteValidatePublicRoom);
			}
			else {
				// ボタンを押せる状態に戻す
				m_backButton.ButtonEnable = true;
				startButton.GetComponent<EX2D_Button>().ButtonEnable = true;
				m_publicButton.ButtonEnable = true;
			}
		});
	}

	/// <summary>
	/// 公開可能になったかどうかの確認
	///		publicState:	0 ダメ, 1 OK
	/// </summary>
	private void OnCompleteValidatePublicRoom(int result, int publicState)
	{
		// リザルトの問題か、承認メンバー不足の場合はエラー表示して終了するのみ
		if(result < 0 || publicState != 1) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (int ret) => {
				if(ret == 1) {
					NetworkRequestManager _nr = NetworkRequestManager.GetInstance();
					int questId = EL_Singleton<RaidSceneManager>.GetInstance().GetSelectedQuestData().id;
					_nr.requestRaidValidatePublicRoom(questId, OnCompleteValidatePublicRoom);
				}
				else {
					m_backButton.ButtonEnable = true;
					startButton.GetComponent<EX2D_Button>().ButtonEnable = true;
					m_publicButton.ButtonEnable = true;
				}
			});
		}
		else {
			// 公開に成功した場合はWebSocketで公開したことをブロードキャストで送る
			RaidManager manager = EL_Singleton<RaidManager>.GetInstance();
			RaidWebSocket raidWS = manager.GetWebSocket();
			raidRoomData.passCode = string.Empty;
			// Redraws locally as a recruiting team titled with the player's own name. It then
			// broadcasts, so the other clients do the same through their OnValidatePublicRoom
			// handler.
			SetupRoomMode(raidRoomData.passCode, raidWS.GetMyID());
			raidWS.SendValidatePublicRoom();
			raidWS.SetPassCode(string.Empty);

			m_backButton.ButtonEnable = true;
			startButton.GetComponent<EX2D_Button>().ButtonEnable = true;
			m_publicButton.ButtonEnable = true;
		}
	}
	#endregion ////

	public void SetQuestTitleText()
	{
		QuestData quest = EL_Singleton<RaidSceneManager>.GetInstance().GetSelectedQuestData();
		if(quest == null) {
			return;
		}

		string title = quest.title + " " + quest.text;
		m_TitleText.Text = title;

		// Shrinks one point per character beyond 15, kept within 10 to 14. A 17-character title
		// gives 12, a 10-character one stays at 14, and a 25-character one bottoms out at 10.
		m_TitleText.FontSize = Mathf.Max(Mathf.Min(DEFAULT_FONT_SIZE, DEFAULT_FONT_SIZE - (title.Length-15)),MINIMUM_FONT_SIZE);
	}

	private void OnGUI()
	{
	}
}
