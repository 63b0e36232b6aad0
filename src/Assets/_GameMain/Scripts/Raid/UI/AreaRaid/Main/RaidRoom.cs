/*
 * Runs the raid room waiting screen: it lays out up to five member rows, tracks who leads, toggles
 * the start, public and team widgets, and shows shout bubbles beside the sender's row. Initialize
 * must come before RoomJoin, since RoomJoin reads the stored room data, creates the shout window
 * and applies the passcode layout. Each OnUpdateMemberList call rebuilds the row list sorted by
 * login time, and that order is the on-screen slot order used by bubble placement, number icons
 * and the per-frame status labels. Stamp images flow through a queue drained one item per frame in
 * Update, gated by two download flags shared with the stamp-list refresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;


public class RaidRoom : MonoBehaviour, RaidAreaUIInterface
{
		/// <summary>
		/// Row layout: slot i sits at local y = MEMBER_BASE_Y - MEMBER_HEIGHT * i, so slots 0 to 4
		/// land at 190, 95, 0, -95 and -190.
		/// </summary>
		private const int MEMBER_BASE_Y = 190;
		private const int MEMBER_HEIGHT = 95;

		/// <summary>
		/// Title font bounds used by SetQuestTitleText; titles shrink one point per character
		/// beyond 15 but never go below MINIMUM_FONT_SIZE.
		/// </summary>
		private const int DEFAULT_FONT_SIZE = 14;
		private const int MINIMUM_FONT_SIZE = 10;

		// WebSocket
		private const int ERROR_FINISHED_EVENT = -100;
		private const int ERROR_NOT_ENTER_TEAM = -14040106;
		private const int ERROR_MAKE_QUIZ = -14040110;

		#region objects
	[SerializeField]
		private GameObject m_MemberListRoot = null;
	[SerializeField]
		private GameObject m_OriginMemberListItem = null;
	[SerializeField]
		private EX2D_Button m_BackButton = null;
	[SerializeField]
		private EX2D_Button m_BattleStartButton = null;
	[SerializeField]
		private SysFontText m_WaitLabel = null;
	[SerializeField]
		private SysFontText m_TitleText = null;
	[SerializeField]
		private SysFontText m_HeaderText = null;
	[SerializeField]
		private RaidShoutCtrl m_ShoutCtrl = null;
	[SerializeField]
		private GameObject m_NormalTeamRoot = null;
	[SerializeField]
		private GameObject m_FriendTeamRoot = null;
	[SerializeField]
		private SysFontText m_NormalTeamText = null;
	[SerializeField]
		private SysFontText m_FriendTeamText = null;
	[SerializeField]
		private GuildEventRankCtrl m_FriendRoomKeyCtrl = null;
	[SerializeField]
		private EX2D_Button m_PublicButton = null;
	[SerializeField]
		private exSpriteFont[] m_WaitTextLavel = null;
	[SerializeField]
		private exSpriteFont[] m_DeckSelectTextLavel = null;
	[SerializeField]
		private exSprite[] m_CellBackgroundList = null;
	[SerializeField]
		private GameObject m_HelpTitle = null;
	[SerializeField]
		private GameObject m_explainNpc = null;
	[SerializeField]
		private exSprite[] m_TagsLabel = null;
	[SerializeField]
		private GameObject[] m_Tags = null;
	[SerializeField]
		private exSpriteBorder[] m_TagsFrameBorder = null;
	[SerializeField]
		private GameObject m_DefaultNpcImg = null;
	[SerializeField]
		private SysFontText m_NpcSerif = null;
	[SerializeField]
		private GameObject m_SpeedModeObj = null;
	/// <summary>
	/// One icon per member slot; UpdateMemberList writes indices 0 to 4 every time, so the
	/// serialized array needs at least five entries.
	/// </summary>
	[SerializeField]
		private exSprite[] m_PlayerNumberIcons = new exSprite[5];

	/// <summary>
	/// Room settings given to Initialize; passCode decides between the normal and the friend-room
	/// layout, and isPublic is rewritten when leadership passes to this player.
	/// </summary>
	private RaidRoomData m_RoomData;
	/// <summary>
	/// Waiting indicator created when a member update is rejected and destroyed on the next
	/// accepted update or in OnDestroy; null means none is showing.
	/// </summary>
	private NowLoadingText m_WaitConnectText;
	#endregion objects

	#region general
	/// <summary>
	/// Shout window created lazily by CreateEmotionPad; UpdateShoutDataQueue stays idle while it is
	/// null.
	/// </summary>
	private RaidEmoCtrl m_RaidShoutWindow=null;
	/// <summary>
	/// One-shot latch so the leadership-change dialog and the timeout request in
	/// UpdateRaidRoomControlUI happen at most once per component.
	/// </summary>
	private bool m_ExperiencedLeader=false;
	/// <summary>
	/// Guard against opening a second member status or public-room dialog; set by
	/// OnRequestMemberStatusDialog and cleared by the close callbacks or when the requested member
	/// has already left.
	/// </summary>
	private bool m_HasRaidMembetStatusView = false;
	/// <summary>
	/// Counts rejected member updates after the waiting indicator appeared; reset to 0 by each
	/// accepted update.
	/// </summary>
	private int m_RequestRoomInfoCount = 0;
	/// <summary>
	/// Set once SetupRoomMode sees a passcode and never cleared here; while true it keeps
	/// OnProfileCloseComplete from sending the player back for lacking MP.
	/// </summary>
	private bool m_IsFromFriendRoom=false;
	#endregion general

	/// <summary>
	/// Current rows in ascending login-time order; an item's index here is its on-screen slot and
	/// the index handed to the shout controller.
	/// </summary>
	private List<RaidMemberListItem> m_RaidMemberListItem = new List<RaidMemberListItem>();

	#region click action
		/// <summary>
		/// Multicast listeners combined and removed by AddListenr and RemoveListenr; the button
		/// handlers invoke them only when non-null.
		/// </summary>
		private System.Action m_OnClickBackButton = null;
		private System.Action m_OnClickBattleStartButton = null;
		private System.Action<int> m_OnClickPublicButton = null;
		private System.Action<RaidRoomInfoData.RoomMemberData> m_OnRequestMemberInfo = null;
	#endregion click action

	#region private members
	/// <summary>
	/// Dot animation clock for the status labels: m_dotsTime accumulates frame time and m_dotsIdx
	/// cycles 0 to 3 to pick zero to three dots.
	/// </summary>
	private float m_dotsTime = 0.0f;

		private int m_dotsIdx = 0;

		/// <summary>
		/// True while a stamp image request is in flight; it blocks both queue processing and the
		/// start of the own-stamp download.
		/// </summary>
		private bool isDownloadingStamp = false;

		/// <summary>
		/// Set once this player's own stamps are cached, or found to be all null; queue processing
		/// and stale-stamp cleanup wait for it.
		/// </summary>
		private bool isDownloadOwnStamp = false;

		/// <summary>
		/// Incoming stamp shouts awaiting display, processed at most one per frame by
		/// UpdateShoutDataQueue.
		/// </summary>
		private Queue<RaidShoutNewQueue.Data> m_newStampQueue = new Queue<RaidShoutNewQueue.Data>();

		/// <summary>
		/// Shout IDs currently referenced by any member; IDs that drop out are released from the
		/// texture cache in UpdateStampNameList.
		/// </summary>
		private HashSet<int> m_currentStampIdList = new HashSet<int>();
	#endregion private members



	/// <summary>
	/// Stores the room data and prepares visuals but leaves input disabled; touch is enabled later
	/// by RoomJoin. The FriendMain prefab is parented here at zero scale, so it exists without
	/// being visible.
	/// </summary>
	public void Initialize (RaidRoomData roomData,Texture2D npcTexture, string npcSerif)
	{
		m_RoomData = roomData;

		GameObject objFriendMainScrollBackground = (GameObject)Instantiate (Resources.Load ("Prefabs/Friend/FriendMain"));
		objFriendMainScrollBackground.transform.parent =  this.transform;
		objFriendMainScrollBackground.transform.localScale = Vector3.zero;

		// Without a texture the default NPC image stays in place; Clamp keeps the texture edges
		// from repeating.
		if (npcTexture != null)
		{
			m_explainNpc.GetComponent<Renderer>().material.mainTexture = npcTexture;
			m_explainNpc.GetComponent<Renderer>().material.mainTexture.wrapMode = TextureWrapMode.Clamp;
			m_explainNpc.gameObject.SetActive(true);
			m_DefaultNpcImg.SetActive(false);
		}

		if (!string.IsNullOrEmpty(npcSerif))
		{
			m_NpcSerif.Text = npcSerif;
		}

		// Reset so the component starts with no stamp download assumed done or pending.
		isDownloadingStamp = false;
		isDownloadOwnStamp = false;
		OnDisableTouch();
	}

	/// <summary>
	/// Adds handlers with +=, so repeated calls stack them; a null argument leaves the existing
	/// handler unchanged.
	/// </summary>
	public void AddListenr(
		Action onClickBackButton = null,
		Action onClickBattleStartButton = null,
		Action<int> onClickPublicButton = null,
		Action<RaidRoomInfoData.RoomMemberData> onRequestMemberInfo = null)
	{
		m_OnClickBackButton += onClickBackButton;
		m_OnClickBattleStartButton += onClickBattleStartButton;
		m_OnClickPublicButton += onClickPublicButton;
		m_OnRequestMemberInfo += onRequestMemberInfo;
	}
	/// <summary>
	/// Removes handlers with -=; the same delegate instances passed to AddListenr must be supplied
	/// for removal to take effect.
	/// </summary>
	public void RemoveListenr(
		Action onClickBackButton = null,
		Action onClickBattleStartButton = null,
		Action<int> onClickPublicButton = null,
		Action<RaidRoomInfoData.RoomMemberData> onRequestMemberInfo = null)
	{
		m_OnClickBackButton -= onClickBackButton;
		m_OnClickBattleStartButton -= onClickBattleStartButton;
		m_OnClickPublicButton -= onClickPublicButton;
		m_OnRequestMemberInfo -= onRequestMemberInfo;
	}

	/// <summary>
	/// ルームに入る
	/// </summary>
	public void RoomJoin()
	{
		// Order matters: the shout window must exist before own stamps can initialize it, and
		// touch is enabled last so the buttons stay locked until the room layout is applied.
		CreateEmotionPad();
		SetupRoomMode(m_RoomData.passCode);
		OnEnableTouch();
	}

		/// <summary>
		///  クエストのタイトルをUIにセットする
	   /// </summary>
	private void SetQuestTitleText ()
		{
				QuestData questData = RaidAreaDataHolder.I.GetSelectQuestData();
				// With no selected quest the previous title and font size are left untouched.
				if (questData == null)
				{
						return;
				}

				string text = questData.title + " " + questData.text;
				// Size = max(min(14, 14 - (length - 15)), 10) over the space-joined title and
				// text: 10 characters keep 14, 17 characters give 12, and 19 or more give 10.
				m_TitleText.Text = text;

				// テキストにあわせて適切な文字サイズにすてくれるように調整
				m_TitleText.FontSize = Mathf.Max (Mathf.Min (DEFAULT_FONT_SIZE, DEFAULT_FONT_SIZE - (text.Length - 15)), MINIMUM_FONT_SIZE);
		}

	/// <summary>
	/// セリフウインドウを生成
	/// </summary>
	void CreateEmotionPad()
	{
		// Idempotent: repeated RoomJoin calls create only one shout window.
		if (m_RaidShoutWindow != null)
			return;

		var prefab = Resources.Load("Prefabs/Battle/RaidBattle/RaidEmoCtrl_New") as GameObject;
		m_RaidShoutWindow = ((GameObject)Instantiate(prefab)).GetComponent<RaidEmoCtrl> ();
		m_RaidShoutWindow.transform.parent = this.transform;
		m_RaidShoutWindow.transform.localScale = Vector3.one;
		// Vertical offset depends on the Android screen type; z = -120 places the window in front
		// of the room layer.
		if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_4_3  ){
			m_RaidShoutWindow.transform.localPosition = new Vector3(0, -3, -120);
		}else if( Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9 ){
			m_RaidShoutWindow.transform.localPosition = new Vector3(0, -27, -120);
		}else{
			m_RaidShoutWindow.transform.localPosition = new Vector3(0, 0, -120);
		}
		var pStatus = PlayersStatus.I;
		// Sending goes through OnSendEmotionStamp; the chosen window type is saved to player
		// status and restored from it when the window is next created.
		m_RaidShoutWindow.Init(
			OnSendEmotionStamp,
			(int type) => {
				pStatus.SaveEmoWindowType(type);
			},
			RaidShoutData.Type.ROOM_SHOUT_TOP,
			(RaidEmoCtrl.WINDOW_TYPE) pStatus.LoadEmoWindowType(),
			180
		);

	}

		/// <summary>
		/// 流れて来たスタンプを表示する
		/// </summary>
		/// <param name="commonData">Common data.</param>
		/// <param name="shoutData">Shout data.</param>
		public void OnRecvEmotionStamp (RaidWebSocket.CommonData commonData, RaidShoutData shoutData) {
				// The bubble position comes from the sender's slot in m_RaidMemberListItem; an
				// unknown sender yields -1, which is passed on as is.
				int shoutType = (int)shoutData.type;

				// 受信したmemberIDから、リスト内のインデックス値（どの位置に居るか）を取得する。（ 例: 0 ~ 4 ）
				int memberIndex = GetRaidMemberListIndex (commonData.fromID);

				// 吹き出しアイテムを生成・再生させる処理
				m_ShoutCtrl.Add (memberIndex, shoutType, new Vector3 (-173, -10, 0), Vector3.down * 94);
		}

	/// <summary>
	/// Only enqueues, because the image may still need downloading; display happens later in
	/// UpdateShoutDataQueue. Nothing is queued while stamp shouts are disabled.
	/// </summary>
	public void OnRecvNewEmotionStamp (RaidWebSocket.CommonData commonData, NewShoutData shoutData)
	{
		// プレイヤーステータスの設定を確認し、ショート絵文字を表示するかどうか判定
		if (!PlayersStatus.I.isEnableStampShout ()) {
			return;
		}

		// パケット情報をキューに格納する
		var data = new RaidShoutNewQueue.Data ();
		data.fromId = commonData.fromID;
		data.shoutType = shoutData.shoutType;
		data.shoutId = shoutData.shoutID;
		m_newStampQueue.Enqueue (data);
	}

	/// <summary>
	/// Webから流れて来るタグ情報のステータス更新
	/// </summary>
	public void OnValidatePublicRoom(RaidWebSocket.CommonData commonData)
	{
		// A public-room change reapplies the layout with the sender's ID as leaderID, which in a
		// passcode-free room also sets up the tags.
		SetupRoomMode(m_RoomData.passCode, commonData.fromID);
	}

	/// <summary>
	/// メンバー情報を最新の情報に更新
	/// </summary>
	/// <param name="raidRoomInfoData"> </param>
        public bool OnUpdateMemberList (RaidRoomInfoData raidRoomInfoData)
        {
			// Returns whether the caller should stop waiting on this room info. An accepted update
			// publishes the member data and refreshes controls and stamps; a rejected one shows
			// the waiting indicator once, then counts retries.
			bool bUpdate = UpdateMemberList(raidRoomInfoData);

			if (bUpdate)
			{
				// Member data follows the sorted row order, so index 0 in the holder's list is the
				// earliest login.
				List<RaidRoomInfoData.RoomMemberData> list = m_RaidMemberListItem.Select (o => {
						return o.GetRoomMemberData ();
				}).ToList ();

				RaidAreaDataHolder.I.SetRoomMemberDataList (list);

				UpdateRaidRoomControlUI ();

				// memberListがアップデート後は0に設定
				m_RequestRoomInfoCount = 0;

				// Stamp IDs are tracked only while stamp shouts are enabled.
				if (PlayersStatus.I.isEnableStampShout ()) {
					UpdateStampNameList ();
				}
			}

			// メンバー情報が更新された場合、「メンバー待ち」「ルーム作成中です」表示を消す
			if ( bUpdate && m_WaitConnectText != null )
			{
					// 「メンバー待ち」「ルーム作成中です」表示を消す処理
					if (m_WaitConnectText != null) {
							Destroy (m_WaitConnectText.gameObject);
							m_WaitConnectText = null;
					}

					return bUpdate;
			}

			// ルーム情報が更新できなかった場合、「メンバー待ち」「ルーム作成中です」表示を出す
			if (!bUpdate && m_WaitConnectText == null)
			{
					// 「メンバー待ち」「ルーム作成中です」表示出す処理
					var prefab = Resources.Load ("Prefabs/System/LoadingText") as GameObject;
					m_WaitConnectText = ((GameObject)GameObject.Instantiate (prefab)).GetComponent<NowLoadingText> ();
					Utils.InitTransform(m_WaitConnectText.transform);
					m_WaitConnectText.gameObject.transform.localPosition = new Vector3(0,-38,-20);
					m_WaitConnectText.SetText (NowLoadingText.WarningType.WAIT_MEMBER_ACTIVE);
					m_WaitConnectText.ShowText (true);

					return bUpdate;
			}

			// メンバー情報を更新した際のメンバーIDがルーム情報のメンバーリストに存在しなかった場合、
			// 指定回数までの間リストを更新しなかった場合、戻り値をtrueにして更新を終了
			if (!bUpdate)
			{
					// Trace from an accepted update (count 0): the first rejection creates the
					// indicator and returns false without counting, the next eleven raise the
					// count to 11, and the thirteenth returns true. The count is not reset on that
					// path, so later rejections also return true until an update is accepted.
					if (m_RequestRoomInfoCount > 10)
					{
							bUpdate = true;
					}
					else
					{
							m_RequestRoomInfoCount++;
					}
			}

			return bUpdate;
	}

		/// <summary>
		/// メンバーのリストを更新する
		/// </summary>
		/// <returns>リスト更新が現在可能かどうか</returns>
		private bool UpdateMemberList(RaidRoomInfoData raidRoomInfoData)
		{
					// MasterがBANやレベルダウンなどした場合、meberListから削除されてしまうのでリストで保持しているメンバーIDをチェックする
					bool isExist = true;
					// Rejects the whole update when any listed member other than this player is
					// not yet in the WebSocket member list; nothing on screen changes in that
					// case.
					for (int iterRecv = 0; iterRecv < raidRoomInfoData.memberList.Count; ++iterRecv){
							var data = raidRoomInfoData.memberList[iterRecv];
							// Entries with memberID 0 and loginTime 0 are empty slots and are
							// skipped in both passes.
							if ( data.memberID == 0 && data.loginTime == 0 ){
								continue;
							}

							bool isMe = RaidAreaDataHolder.I.IsMe(data.userID);
							bool isExistWebSocket = RaidManager.I.IsIncludeWebSocketMemberList(data.memberID);

							if(!isMe && !isExistWebSocket){
											isExist = false;
											break;
							}
					}
					if(!isExist){
							return false;
					}

		

				// Backgrounds return to white on each pass; only slots holding an init-state
				// member are turned red below.
				foreach (var i in m_CellBackgroundList)
				{
						i.color = Color.white;
				}

				List<RaidMemberListItem> tmp = new List<RaidMemberListItem>();

				for(int iterReciv = 0; iterReciv < raidRoomInfoData.memberList.Count; ++iterReciv){
							var data = raidRoomInfoData.memberList[iterReciv];
							if ( data.memberID == 0 && data.loginTime == 0 ){
								continue;
							}

							//既存のメンバの更新がないかチェック
							RaidMemberListItem item = GetRaidMemberListItemFromMemberList(data.memberID);
							if (item == null)
							{
									//新規メンバーがいた場合は追加登録させる
									GameObject obj = (GameObject)Instantiate (m_OriginMemberListItem);
									obj.transform.parent = m_MemberListRoot.transform;
									Utils.InitTransform( obj.transform );
									item = obj.GetComponent<RaidMemberListItem> ();

									// The leader flag is decided before sorting: only a new item
									// created for the first non-empty received entry is marked
									// leader. A position index of -1 forces a move in the layout
									// pass.
									bool isLeader = tmp.Count == 0;
									item.SetData (data,
										isLeader,
										-1,
										OnRequestMemberStatusDialog,
										null
									);
							}

							tmp.Add (item);

						  // Data is refreshed for every row, new or reused, before icon loading
						  // and sorting read it.
						  item.SetMemberData (data);

							// アイコンの読み込みが必要なら読み込む
							bool isNeedIconLoad = item.IsNeedIconLoad (data.cardName) && !data.IsStateInit ();
							if (isNeedIconLoad)
							{
									item.LoadCharaIcon ();
							}
				}

				// Ascending login time sets the slot order; login times 30, 10, 20 end up in slots
				// 2, 0, 1.
				tmp.Sort((a, b) => a.GetRoomMemberData().loginTime.CompareTo(b.GetRoomMemberData().loginTime));

				for (int i = 0; i < tmp.Count; i++)
				{
						RaidMemberListItem item = tmp[i];
						// Rows new to the list, or reused rows whose status changed and that are
						// past the init state, slide in from the right; other moves only tween
						// vertically.
						bool isSmooth = !m_RaidMemberListItem.Contains (item);
						if ( m_RaidMemberListItem.Contains (item) && item.IsChangeMemberStatus () && !item.GetRoomMemberData ().IsStateInit ())
						{
								isSmooth = true;
						}

						// Init-state rows are hidden with index -1 so they move in again once they
						// leave that state, and their slot background is marked red.
						if ( item.GetRoomMemberData ().IsStateInit () )
						{
								if (item.gameObject.activeSelf)
								{
										item.gameObject.SetActive (false);
								}
								item.SetPosIndex (-1);
								m_CellBackgroundList[i].color = Color.red;
						}
						else
						{
								if (!item.gameObject.activeSelf)
								{
										item.gameObject.SetActive (true);
								}

								// Already in the right slot: no tween, so unchanged rows do not
								// jitter on each update.
								if (item.GetPosIndex () == i)
								{
										continue;
								}

										if (isSmooth)
										{
												// Starts at x = 600 on the target row, for example
												// slot 2 at y = 0, then tweens x to 0; any running
												// iTween is stopped first so tweens do not stack.
												item.transform.localPosition = new Vector3 (600, MEMBER_BASE_Y - MEMBER_HEIGHT * i, -10);
												item.SetPosIndex (i);
												iTween tween = item.GetComponent<iTween> ();
												if (tween != null)
												{
														iTween.Stop (item.gameObject);
												}

												iTween.MoveTo (item.gameObject, iTween.Hash ("x", 0, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
												SoundManager.I.PlaySE (SoundManager.SE.ItemGet1, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );
										}
										else
										{
												// Vertical-only move to the new slot's y, for
												// example slot 1 to y = 95, keeping the current x.
												item.SetPosIndex (i);
												iTween tween = item.GetComponent<iTween> ();
												if (tween != null)
												{
														iTween.Stop (item.gameObject);
												}
													iTween.MoveTo (item.gameObject, iTween.Hash ("y", MEMBER_BASE_Y - MEMBER_HEIGHT * i, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
										}
								
				
						}
				}

				// Rows missing from the new list slide left to x = -600 and call OnMoveOutComplete
				// when done; hidden rows get it called at once since they cannot be seen moving.
				for (int i = 0; i < m_RaidMemberListItem.Count; i++)
				{
						RaidMemberListItem item = m_RaidMemberListItem[i];

						bool isRemove = !tmp.Contains (item);

						if (!isRemove)
						{
								continue;
						}

						// 退出時はＵＩをスライドさせて退出する演出
						SoundManager.I.PlaySE (SoundManager.SE.Cancel, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );

						iTween tween = item.GetComponent<iTween> ();
						if ( tween != null )
						{
								iTween.Stop ( item.gameObject );
						}
						if ( item.gameObject.activeSelf )
						{
								iTween.MoveTo ( item.gameObject, iTween.Hash ( "x", -600, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnMoveOutComplete", "oncompletetarget", item.gameObject ) );
						}
						else
						{
								item.OnMoveOutComplete();
						}
				}

				// Number icons are dimmed gray at half alpha for empty or init-state slots and
				// full white otherwise; three active members light icons 0 to 2.
				for (int i = 0; i < 5; i++)
				{
						if (i >= tmp.Count)
						{
								 m_PlayerNumberIcons [i].color = new Color (0.7f, 0.7f, 0.7f, 0.5f);
						}
						else
						{
								if (tmp [i].GetRoomMemberData().IsStateInit())
								{
										 m_PlayerNumberIcons [i].color = new Color (0.7f, 0.7f, 0.7f, 0.5f);
								}
								else
								{
										m_PlayerNumberIcons [i].color = new Color (1,1,1,1);
							  }
			  		 }
				}

				// Swapped in last, because the removal loop above compares the old list against
				// tmp.
				m_RaidMemberListItem = tmp;

				return true;
		}

	/// <summary>
	///  RaidRoomの状態によって変わるUI
	/// </summary>
	private void UpdateRaidRoomControlUI ()
	{
		// Starts from an enabled white button; the branches below gray it out or hide it.
		var img = m_BattleStartButton.GetComponent<exSprite> ();
		img.color = Color.white;
		m_BattleStartButton.ButtonEnable = true;

		bool isRaidSpeedMode = GameManager.I.IsRaidSpeedMode;

		// Leader path: the start button appears once there are at least two members but stays
		// disabled and gray while any member is in the init state; alone, a waiting label replaces
		// it.
		if ( RaidAreaDataHolder.I.IsLeader() )
		{
			// 出撃命令ボタン・メンバー勧誘ボタンを表示
			if ( RaidAreaDataHolder.I.MemberCount >= 2 )
			{
				m_BattleStartButton.gameObject.SetActive ( true );
				m_WaitLabel.transform.parent.gameObject.SetActive ( false );

				RaidMemberListItem[] aryInitPlayer = m_RaidMemberListItem.Where( o => o.GetRoomMemberData().IsStateInit()).ToArray();
				if ( aryInitPlayer.Length != 0 )
				{
						m_BattleStartButton.ButtonEnable = false;
						img.color = Color.gray;
				}
				else
				{
						m_BattleStartButton.ButtonEnable = true;
				}
			}
			else
			{
				m_BattleStartButton.gameObject.SetActive ( false );

				m_WaitLabel.Text = GameString.GetString ( "RAID_TEAM_WAIT_COMING_MEMBER" );
				m_WaitLabel.transform.parent.gameObject.SetActive ( true );
			}

			// Friend rooms center the friend panel at x = 0 when public and shift it to x = 50
			// when private; the public button shows only when public.
			if (!string.IsNullOrEmpty(m_RoomData.passCode))
			{
				m_FriendTeamRoot.SetActive(true);
				Vector3 pos = m_FriendTeamRoot.transform.localPosition;
				pos.x = m_RoomData.isPublic ? 0 : 50;
				m_FriendTeamRoot.transform.localPosition = pos;
				m_PublicButton.gameObject.SetActive(m_RoomData.isPublic);
				m_SpeedModeObj.SetActive(isRaidSpeedMode);
			}

			// 自分がリーダーになったとき
			if (!RaidAreaDataHolder.I.IsRoomMaker && !m_ExperiencedLeader)
			{
				m_ExperiencedLeader = true;
				// The speed-mode message replaces the default only outside rematches, before a
				// room sync is received, when the room allows speed mode but this client is not in
				// it.
				string text = GameString.GetString("RAID_BATTLE_CHANGED_LEADER_TO_ME");
				// 加速モードでリーダーを引き継いだとき倍速モード用のセリフを付け足す
				if ( !RaidAreaDataHolder.I.IsRematch && RaidManager.IsValid() && !RaidManager.I.IsReceivedRoomSync )
				{
					if ( RaidAreaDataHolder.I.IsEnableBattleSpeedMode() && !GameManager.I.IsRaidSpeedMode )
					{
						text = GameString.GetString("RAID_BATTLE_CHANGED_LEADER_SPEED_MODE_ERROR");
					}
				}

				SoundManager.I.PlaySE (SoundManager.SE.ItemGet2, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
				// The dialog prefab is instantiated before DialogManager is configured, and it is
				// set to destroy itself when dismissed.
				var prefab = Resources.Load("Prefabs/System/Dialog");
				Instantiate(prefab);

				DialogManager.I.SetDialogInfo(DialogManager.MODE.ONE_BUTTON, null, text);
				DialogManager.I.SetAutoDestroy(true);

				if (string.IsNullOrEmpty(m_RoomData.passCode))
				{
					m_FriendTeamRoot.SetActive(false);
					m_RoomData.isPublic = false;
					m_PublicButton.gameObject.SetActive(false);

					SetupTag(m_RoomData.tags);
					m_HelpTitle.SetActive(false);
					m_NormalTeamRoot.SetActive(false);
					m_SpeedModeObj.SetActive(false);
				}
				else
				{
					m_FriendTeamRoot.SetActive(true);
					m_RoomData.isPublic = true;
					m_PublicButton.gameObject.SetActive(true);
					Vector3 pos = m_FriendTeamRoot.transform.localPosition;
					pos.x = 0;
					m_FriendTeamRoot.transform.localPosition = pos;
					m_NormalTeamRoot.SetActive(false);
					m_SpeedModeObj.SetActive(isRaidSpeedMode);
				}

			// Names the team after MemberList[0], the first entry in the holder's list.
			if (RaidAreaDataHolder.I.MemberList != null) {
				// 以前のリーダーはね飛ばされたので、前のリーダーの名前を使ってリーダーのチーム風を作ります
				var prvLeader = RaidAreaDataHolder.I.MemberList [0];
				m_NormalTeamText.Text = prvLeader.name + GameString.GetString("RAID_TEAM_TITLE");
			}
		}else{
				// Leader who made the room: on the first pass with a passcode it asks the
				// WebSocket to change the timeout, and the latch keeps it from repeating.
				if (RaidAreaDataHolder.I.IsRoomMaker && !m_ExperiencedLeader)
				{
					m_ExperiencedLeader = true;

					if (!string.IsNullOrEmpty(m_RoomData.passCode))
						{
								// 公開中のリーダーはWebSocket時間変更リクエストを行う
								RaidManager.I.GetWebSocket().SendChangeTimeOut(true);
						}
					}
				}
			}else{
					// 部屋リスト・デッキ編成画面でフレンドの公開ルームから入室した直後の表示は空室と同じにする
					Vector3 pos = m_FriendTeamRoot.transform.localPosition;
					// Non-leader path: the friend panel shifts to x = 50 and the start and public
					// buttons hide, matching an empty room.
					pos.x = 50;
					m_FriendTeamRoot.transform.localPosition = pos;

					m_BattleStartButton.gameObject.SetActive ( false );
					m_PublicButton.gameObject.SetActive (false);

					// MemberList[0] supplies the leader name for the waiting label and the team
					// title, so the holder must have at least one member here.
					RaidRoomInfoData.RoomMemberData leader = RaidAreaDataHolder.I.MemberList [0];
					m_WaitLabel.Text = leader.name + GameString.GetString ( "RAID_TEAM_WAIT" );
					m_WaitLabel.transform.parent.gameObject.SetActive ( true );

					// With a passcode the friend panel and help title show; otherwise the room's
					// tags replace both team panels.
					if (!string.IsNullOrEmpty(m_RoomData.passCode)) {
							m_HelpTitle.SetActive (true);
							// 他の人のルームに入ってるときはチーム名がリーダー名に変更される
							m_NormalTeamText.Text = leader.name + GameString.GetString ( "RAID_TEAM_TITLE" );
							m_NormalTeamRoot.SetActive(false);
							m_FriendTeamRoot.SetActive(true);
							m_SpeedModeObj.SetActive(isRaidSpeedMode);
					} else {
							SetupTag (m_RoomData.tags);
							m_HelpTitle.SetActive (false);
							m_NormalTeamRoot.SetActive (false);
							m_FriendTeamRoot.SetActive (false);
							m_SpeedModeObj.SetActive (false);
					}
			}

		// @tutorial の場合は常に出撃ボタン扱いにしたい
		if ( RaidAreaDataHolder.I.IsTutorial ){
			// Tutorial overrides every branch above by forcing the start button visible.
			m_BattleStartButton.gameObject.SetActive(true);
			m_WaitLabel.transform.parent.gameObject.SetActive ( false );
		}
	}

	/// <summary>
	/// RaidMemberListSet範囲内にRaidMemberListItemがあったら返す
	/// 範囲外ならアウト
	/// </summary>
	/// <param name="memberID"></param>
	/// <returns></returns>
	private RaidMemberListItem GetRaidMemberListItemFromMemberList(long memberID)
	{
		// Linear search by memberID over the current rows; null when the member is not listed.
		foreach (var item in m_RaidMemberListItem)
		{
			if (item.GetMemberId() == memberID)
			{
				return item;
			}
		}
		return null;
	}

	#region Dialog
	/// <summary>
	/// select friend dialog
	/// </summary>
	public void OnCompleteLoadFriendDataComplete (int result,
		long memberId,
		UserData userData,
		UserStatusData userStatusData,
		ArrayList userQuizRecordDataList,
		UserBattleRecordData userBattleRecordData,
		int friendFollowingNum,
		bool isFollowing,
		bool isFollower,
		ArrayList pvnRecordDataList,
		bool messagePossibility,
		bool greetingFlag,
		int bestGenreId,
		UserDeckData leaderCardDetail)
	{

		// 要求をかけたメンバーリストが更新されていた場合を考慮して、
		// RercvWebSocketが取得したmemberIDのメンバーが存在しなければ、Dialogは表示しない
		RaidMemberListItem item = GetRaidMemberListItemFromMemberList(memberId);
		// The member may have left while the profile data was loading; the guard is cleared so
		// another dialog can open.
		if (item == null)
		{
			// 先にルーム情報更新の処理が行われた（メンバーIDを拾えず）場合はここで終了
			m_HasRaidMembetStatusView = false;
			return;
		}

		// フレンド申請チェック
		FriendData friendData = new FriendData();
		// FriendData is assembled for the profile view; the flash icon type is set only when
		// leader card detail is present.
		friendData.userId               = userData.id;
		friendData.level                = userStatusData.level;
		friendData.name                 = userData.name;
		friendData.appealComment        = userData.appealComment;
		friendData.greetingFlag         = greetingFlag;
		friendData.leaderCardImg        = userData.leaderCardImg;
		friendData.leaderCardAttr       = userData.leaderCardAttr;
		friendData.leaderCardSubAttr    = userData.leaderCardSubAttr;
		friendData.leaderCardRarity     = userData.leaderCardRarity;
		if (leaderCardDetail != null) {
			friendData.leaderCardFlashIconType = (int)leaderCardDetail.flashIconType;
		}
		friendData.isFollowing          = isFollowing;
		friendData.isFollower           = isFollower;
		friendData.noReadNum            = 0;
		friendData.banStatus            = userData.status;

		// ダイアログ生成
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Profile"));
		// The profile prefab sits at z = -50 under this screen; GenerateRaidMemberStatus later
		// finds it by its clone name and nests the status window inside it.
		Transform objTransform = obj.transform;
		objTransform.parent         = this.transform;
		objTransform.localPosition  = new Vector3(0, 0, -50);
		objTransform.localScale     = Vector3.one;

		ProfileManager profileManager  = ProfileManager.I;

		profileManager.SetLayoutForRaidRoomWait();

		// Messaging is offered only when the server allows it and the player's FriendMask setting
		// does not block it.
		profileManager.Open( friendData,
			item.GetIconTexture(),
			userData,
			userStatusData,
			userQuizRecordDataList,
			userBattleRecordData,
			friendFollowingNum,
			isFollowing,
			isFollower,
			pvnRecordDataList,
			messagePossibility && !PlayersStatus.I.FriendMask,
			bestGenreId,
			OnProfileCheer,
			OnProfileFollowOn,
			OnProfileFollowOff,
			OnProfileFollowerOff,
			OnProfileCloseComplete,
			leaderCardDetail );

		profileManager.DisableCardDetailFunction ();

		// Touch is disabled after opening; OnProfileCloseComplete enables it again.
		GenerateRaidMemberStatus (item.GetRoomMemberData (), item.GetIconTexture ());

		// メンバーリストボタン無効化
		OnDisableTouch();
	}
	#endregion dialog
	#region 他プレイヤーのステータス表示
	/// <summary>
	/// プレイヤーステータスを作成する
	/// </summary>
	private void GenerateRaidMemberStatus(RaidRoomInfoData.RoomMemberData _data, Texture2D texIcon)
	{
		// プロフィールを閉じる時、アニメーション中だと、生成してもすぐ破壊されてしまうので、
		// 強制クリアする。(該当条件は、倍速モードのウィルス戦(リタイア時))
		if (FaderManager.I.isFade(FaderManager.TYPE.MASKING_MENU) == true)
		{
				FaderManager.I.Clear(FaderManager.TYPE.MASKING_MENU);
		}

		// Compares against the WebSocket's own ID to decide whether deck attributes can be shown
		// right away.
		bool bIsMeById = false;

		// プロフィールウインドウの表示用
		if (_data.memberID == RaidManager.I.GetWebSocket().GetMyID())
		{
			bIsMeById = true;
		}

		// 他メンバーのデッキ情報は要問いあわせになったのでここではまだ出せない
		// 自分自身であればそのまま出すことが可能
		RaidMemberStatus memberStatus = ((GameObject) Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidMemberStatusWindow"))).GetComponent<RaidMemberStatus>();

		// プロフィールウィンドウが表示されている場合は、１つ下のレイヤー(profile)に生成する
		GameObject objProfile = GameObject.Find ("Profile(Clone)");
		// The flag is true when a "Profile(Clone)" object exists; the window then nests under it
		// at (0, 207, 1) with a smaller background and no close button, otherwise under this
		// screen at (0, 0, -100).
		bool isFriendRoom = objProfile != null;
		objProfile = ( objProfile == null ) ? this.gameObject : objProfile;

		memberStatus.transform.parent = objProfile.transform;
		memberStatus.transform.localPosition = ( !isFriendRoom ) ? Vector3.back * 100 : Vector3.forward + Vector3.up * 207;
		memberStatus.transform.localScale = Vector3.one;

		if ( isFriendRoom )
		{
			memberStatus.SetBgSizeSmaller ();
			memberStatus.SetInactiveCloseButton ();
		}
		memberStatus.SetLevelTextPos ( isFriendRoom );

		// Copies display fields from the room member data; deck attributes are filled in after
		// Initialize.
		RaidMemberStatus.InitData member = new RaidMemberStatus.InitData();
		member.level = _data.level;
		member.name = _data.name;
		member.comment = _data.apealComment;
		member.leaderHp = _data.cardHP;
		member.leaderAtk = _data.cardAtk;
		member.iconTex = texIcon;

		member.leaderElem = _data.cardAttr;
		member.leaderSubElem = _data.cardSubAttr;
		member.rarity = _data.cardRarity;
		member.flashIconType = _data.cardFlashIconType;
		member.isMutual = false;


		memberStatus.Initialize ( member, OnMemberStatusClose);

		if (bIsMeById)
		{
			// Own deck: attributes of the selected deck's first five cards, padded with -1, so a
			// three-card deck gives attr0, attr1, attr2, -1, -1.
			UserDeckData[] joinList = GameManager.I.GetUserDeck (RaidAreaDataHolder.I.SelectDeckNo);
			int[] copyDeck = new int[5];

			for (int i = 0; i < copyDeck.Length; i++) {
				if (joinList.Length > i)
				copyDeck [i] = joinList [i].attr;
				else
				copyDeck [i] = -1;
			}

			memberStatus.SetDeckElem (copyDeck);

		} else if (RaidAreaDataHolder.I.IsTutorial && RaidManager.I != null && RaidManager.I.tutorialNaviDeck != null) {

			// Tutorial: the same five-slot padding, using the navigation deck entries cast to
			// UserDeckData.
			int[] copyDeck = new int[5];

			var deck = RaidManager.I.tutorialNaviDeck.ToArray ();

			int cnt = deck.Length;
			for (int i = 0; i < 5; i++) {
				if (cnt > i) {
					var value = (UserDeckData)deck [i];
					copyDeck [i] = value.attr;
				} else
					copyDeck [i] = -1;
			}

			memberStatus.SetDeckElem (copyDeck);
		}
		else if ( _data.isLoadDeckAttr )
		{
			// Other members use attributes already loaded, or the window waits for them by
			// memberID.
			memberStatus.SetDeckElem ( _data.deckAttr );
		}
		else
		{
			memberStatus.WaitDeckElem ( _data.memberID );
		}

	}
	#endregion

		#region スタンプ関連
		/// <summary>
		/// 選択したスタンプを送信・吹き出しを表示させる
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="type">Type.</param>
		private void OnSendShoutStamp(int id, int type)
		{
			// Sends first, then shows the bubble locally at this player's own slot.
			RaidManager.I.GetWebSocket().SendShoutNew(id, type);

			// 送信したmemberIDから、リスト内のインデックス値（どの位置に居るか）を取得する。（ 例: 0 ~ 4 ）
			int memberIndex = GetRaidMemberListIndex(RaidManager.I.GetWebSocket().GetMyID());

			// 吹き出しアイテムを生成・再生させる処理
			AddNewShout(memberIndex, id);
		}
		#endregion

		/// <summary>
		/// 送信したセリフを表示する
		/// </summary>
		/// <param name="type">Type.</param>
		void OnSendEmotionStamp(int type)
		{
			// Sends the emotion type over the WebSocket and shows it locally at the same offset
			// used for received shouts.
			RaidManager.I.GetWebSocket().SendShout((RaidShoutData.Type)type );
			long memberID = RaidManager.I.GetWebSocket().GetMyID();

			// 送信したmemberIDから、リスト内のインデックス値（どの位置に居るか）を取得する。（ 例: 0 ~ 4 ）
			int memberIndex = GetRaidMemberListIndex(memberID);

			// 吹き出しアイテムを生成・再生させる処理
			m_ShoutCtrl.Add (memberIndex, type, new Vector3 (-173, -10, 0), Vector3.down * 94);
		}

		/// <summary>
		/// 引数で受け取ったmemberIDとリスト内のインデックス値（どの位置に居るか）を比較して、返す
		/// </summary>
		int GetRaidMemberListIndex (long _memberID)
		{
			// Slot index of a member in the sorted rows, or -1 when absent.
			for (int i=0; i<m_RaidMemberListItem.Count; ++i) {
				if (m_RaidMemberListItem [i].GetMemberId () == _memberID) {
					return i;
				}
			}

			return -1;
		}

	#region buttons
	private void OnBackButton ()
		{

			if (m_OnClickBackButton != null)
			{
					m_OnClickBackButton();
			}
		}
	private void OnStartButton ()
		{
			// Battle start listeners run only when the confirmation dialog returns 1.
			EL_Singleton<RaidAreaUIController>.I.OpenDialog (DialogManager.MODE.TWO_BUTTON, GameString.GetString ("RAID_BATTLE_START_CONF"), null, (_result) => {
			if (_result == 1)
			{
				if (m_OnClickBattleStartButton != null)
				{
					m_OnClickBattleStartButton();
					}
				}
			});
	}

		private void OnPressedEnableAsPublicRoom ()
		{
				// Ignored while a member status view is open.
				if (m_HasRaidMembetStatusView)
				{
						return;
				}

				var prefab = Resources.Load("Prefabs/Area/Raid/PublicRoomConfirmDialog") as GameObject;

				GameObject containerObj = Instantiate(prefab) as GameObject;

				containerObj.transform.parent = gameObject.transform;
				// z = -100 puts the confirmation dialog in front; its result comes back through
				// OnPublicDialogConfirm.
				containerObj.transform.localPosition = new Vector3( 0.0f, 0.0f, -100.0f );
				PublicRoomConfirmDialog dialog = containerObj.GetComponent<PublicRoomConfirmDialog>();

				dialog.Open(OnPublicDialogConfirm);
		}
		public void OnPublicDialogConfirm (int tag)
		{
			// Forwards the chosen tag to the public-room listeners.
			if (m_OnClickPublicButton != null)
			{
				m_OnClickPublicButton (tag);
			}
		}

		/// <summary>
		/// メンバーステータス
		/// </summary>
		/// <param name="_data"></param>
		/// <param name="texIcon"></param>
		private void OnRequestMemberStatusDialog(RaidRoomInfoData.RoomMemberData _data, Texture2D texIcon)
		{
				// One status view at a time: the flag is set here and cleared by
				// OnMemberStatusClose, by OnProfileCloseComplete, or by
				// OnCompleteLoadFriendDataComplete when the member has gone.
				if (m_HasRaidMembetStatusView)
				{
						return;
				}

				m_HasRaidMembetStatusView = true;

				bool bIsMeById = false;

				// プロフィールウインドウの表示用
				if (_data.memberID == RaidManager.I.GetWebSocket().GetMyID())
				{
						bIsMeById = true;
				}

				// 自分自身であればそのまま出すことが可能
				if (bIsMeById)
				{
						GenerateRaidMemberStatus (_data, texIcon);
				}
				// 他メンバーのデッキ情報は要問いあわせ
				else
				{
					// デッキ情報を要求
					if (m_OnRequestMemberInfo != null)
					{
							// Other members need their details requested through the listener
							// before anything is shown.
							m_OnRequestMemberInfo(_data);
					}
				}
		}

	private void OnProfileCheer(int result, int pointTotal)
	{
	}

	private void OnProfileFollowOn(               						// フォロー
		int result,
		UserStatusData userStatusData,
		FriendTotalNumData friendTotalNumData,
		ArrayList friendFollowStatusDataList )
		{
		}

	private void OnProfileFollowOff(
			int result,
			UserStatusData userStatusData,
			FriendTotalNumData friendTotalNumData)
	{
				DialogManager dialogManager = DialogManager.I;
				if (dialogManager == null)
				{
						return;
				}

				// Unfollowing can leave non-friend play without enough MP; the error dialog
				// force-closes the profile when dismissed.
				if ( !RaidAreaDataHolder.I.IsPlayFriend && !RaidAreaDataHolder.I.HasEnoughMP() )
				{
					EL_Singleton<RaidAreaUIController>.I.OpenDialog (DialogManager.MODE.ONE_BUTTON, GameString.GetString ("RAID_ERROR_NOT_ENTER_TEAM"), null, (_result) => {
						ProfileManager.I.ForceClose ();
					});
				}
		}

	private void OnProfileFollowerOff(
			int result,
			UserStatusData userStatusData,
			FriendTotalNumData friendTotalNumData
		)
		{
		}

	/// <summary>
	///  プロフィールが閉じた後に呼ばれるコールバック
	/// </summary>
	private void OnProfileCloseComplete()
	{
		// 申請後、MPが足りなくなっていたら戻る
		if ( !m_IsFromFriendRoom && string.IsNullOrEmpty(m_RoomData.passCode) && !RaidAreaDataHolder.I.HasEnoughMP() )
		{
			// Back navigation applies only outside friend and passcode rooms.
			OnBackButton();
		}

		// Touch and the status-view guard are restored on every close, after any back navigation.
		OnEnableTouch();

		m_HasRaidMembetStatusView = false;
	}

	/// <summary>
	/// メンバーステータス消したら
	/// </summary>
	private void OnMemberStatusClose()
	{
		if (ProfileManager.I != null)
			{
					// Closing the status window also force-closes any open profile, since the
					// window may be nested inside it.
					ProfileManager.I.ForceClose();
			}

		m_HasRaidMembetStatusView = false;

	}
	#endregion

	#region RaidAreaUIInterface
	public void OnChangeAreaState(Type currentType, Type prevType)
	{
		// Start and public buttons respond only while the current area state is RaidAreaRoom; the
		// back button is left alone.
		if (currentType == typeof(RaidAreaRoom))
		{
			m_BattleStartButton.ButtonEnable = true;
			m_PublicButton.ButtonEnable = true;
		}
		else
		{
			m_BattleStartButton.ButtonEnable = false;
			m_PublicButton.ButtonEnable = false;
		}
	}
	#endregion
	#region TouchAction
	/// <summary>
	/// タッチ有効箇所を全部セット
	/// </summary>
	public void OnEnableTouch()
	{
		m_BackButton.ButtonEnable = true;

		// The start button is re-enabled only when no member is in the init state; otherwise it
		// keeps its current state.
		RaidMemberListItem[] aryInitPlayer = m_RaidMemberListItem.Where( o => o.GetRoomMemberData().IsStateInit()).ToArray();
		if ( aryInitPlayer.Length <= 0 )
		{
				m_BattleStartButton.ButtonEnable = true;
		}

	}

	/// <summary>
	/// タッチ無効箇所を全部セット
	/// </summary>
	public void OnDisableTouch()
	{
		// Called from Initialize and after a profile opens; OnEnableTouch reverses it.
		m_BackButton.ButtonEnable = false;
		m_BattleStartButton.ButtonEnable = false;
	}
	#endregion

		/// <summary>
		/// 順番にスタンプをダウンロードして読み込む処理
		/// </summary>
		private void UpdateShoutDataQueue()
		{
			// Waits until the shout window exists, own stamps are ready and no download is
			// running; each call handles at most one queued shout.
			if (m_RaidShoutWindow == null || isDownloadOwnStamp == false || isDownloadingStamp || m_newStampQueue.Count == 0)
			{
				return;
			}

			// スタンプ表示設定がＯＦＦならここで切り上げ
			if (!PlayersStatus.I.isEnableStampShout ()) {
				return;
			}

			// Dequeued before the checks, so a shout from a departed sender, or one whose sender
			// has no stamp data, is dropped rather than retried.
			var data = m_newStampQueue.Dequeue ();

			// 送り主のステータスを探す
			RaidRoomInfoData.RoomMemberData roomData = null;
			int i = 0;
			for (i = 0; i < m_RaidMemberListItem.Count; i++)
			{
				if (m_RaidMemberListItem[i].GetMemberId() == data.fromId)
				{
					roomData = m_RaidMemberListItem[i].GetRoomMemberData();
					break;
				}
			}

			// 送り主が居なくなってたら中止
			if (roomData == null) {
				return;
			}

			int shoutId = data.shoutId;
			// A cached texture shows at once; otherwise the sender's stamp set is downloaded and
			// the bubble is shown in the completion callback.
			Texture2D texture = GameManager.I.GetShoutTextureByID (shoutId);
			if (texture == null) {
				// null だったらダウンロード処理がまだ始まっていないので始める
				if (roomData.stampData == null || roomData.stampData.Length == 0)
				{
					return;
				}

				List<RaidShoutNewElementData> raidShoutNewElementDataList = roomData.stampData.ToList();

				RequestImageByStampData (raidShoutNewElementDataList, () =>
				{
					AddNewShout (data);
				});
			} else {
				// 画像取得済みで有効なので吹き出しを表示
				AddNewShout (data);
			}
		}

		/// <summary>
		/// 吹き出しを表示する
		/// </summary>
		private void AddNewShout (RaidShoutNewQueue.Data data)
		{
			// roomからmemberIDで最新のインデックス値を取得する(脱退していなけば同じ値）
			int memberIndex = GetRaidMemberListIndex(data.fromId);
			// The sender's slot is looked up again because rows may have moved, or the sender
			// left, during the download.
			if ( memberIndex < 0 )
			{
				return;
			}

			int shoutId = data.shoutId;
			AddNewShout (memberIndex, shoutId);
		}

		/// <summary>
		/// 吹き出しを表示する
		/// </summary>
		private void AddNewShout (int no, int shoutId)
		{
			// 吹き出しアイテムを生成・再生させる処理
			m_ShoutCtrl.AddShoutNewObj (no, (int) NewShoutData.ShoutType.RAID_ROOM , shoutId, new Vector3 (-104, 18, 0), Vector3.down * 94, ShoutNewObj.Anchor.CENTER);
		}

		/// <summary>
		/// ボタンの選択一覧を今表示している味方の選択分に更新する
		/// </summary>
		private void UpdateStampNameList ()
		{
			// Rebuilds the set of shout IDs that members reference, starts the one-time own-stamp
			// download, then releases textures whose IDs no member references anymore.
			HashSet<int> newIdList = new HashSet<int> ();
			List<RaidRoomInfoData.RoomMemberData> memberList = RaidAreaDataHolder.I.MemberList;

			for (int i = 0; i < memberList.Count; ++i) {
				if (memberList [i].stampData == null || memberList [i].stampData.Length == 0) {
					continue;
				}

				// 自分かどうか
				bool isMe = RaidAreaDataHolder.I.IsMe (memberList [i].userID);

				// IDの一覧を抽出
				for (int j = 0; j < memberList [i].stampData.Length; ++j) {
					if (memberList [i].stampData [j] == null) {
						continue;
					}

					int shoutId = memberList [i].stampData [j].shoutID;

					// 画像リストに含まれていないかソートがてらチェック
					if (!m_currentStampIdList.Contains (shoutId)) {
						m_currentStampIdList.Add (shoutId);
					}

					// 今まで表示されて居たスタンプが抜けてないかチェック用
					newIdList.Add (shoutId);
				}

				// 自分のスタンプ画像を取得してスタンプ選択を初期化する
				if (isMe && !isDownloadOwnStamp && !isDownloadingStamp) {
					// Own stamps are fetched once, while nothing else downloads; when every image
					// is already cached the callback runs synchronously, so isDownloadOwnStamp is
					// already true for the cleanup below.
					List<RaidShoutNewElementData> raidShoutNewElementDataList = memberList [i].stampData.ToList ();
					if (raidShoutNewElementDataList.Count > 0) {
						// A list of only null entries has nothing to download, so it counts as
						// done without initializing the stamp controller.
						bool isAllNull = true;
						for (int k = 0; k < raidShoutNewElementDataList.Count; ++k) {
							if (raidShoutNewElementDataList [k] != null) {
								isAllNull = false;
								break;
							}
						}

						if (!isAllNull) {
							RequestImageByStampData (raidShoutNewElementDataList, () => {
								isDownloadOwnStamp = true;
								OnDownloadOwnImage (raidShoutNewElementDataList);
							});
						} else {
							isDownloadOwnStamp = true;
						}
					}
				}
			}

			// Cleanup waits until own stamps are ready, so IDs seen before then stay cached.
			if (!isDownloadOwnStamp) {
				return;
			}

			// 脱退（発言権放棄）等で今もう表示されてない奴のグループを探します
			List<int> removeIdList = new List<int> ();
			// With tracked IDs {1, 2, 3} and members now referencing {2, 3}, texture 1 is released
			// and its bubbles destroyed.
			foreach (int currentId in m_currentStampIdList) {
				if (!newIdList.Contains (currentId)) {
					removeIdList.Add (currentId);
				}
			}

			// 掃除します
			for (int i = 0; i < removeIdList.Count; ++i) {
				int id = removeIdList [i];
				if (m_currentStampIdList.Contains (id)) {
					m_currentStampIdList.Remove (id);
				}
				GameManager.I.ReleaseShoutTextureByID (id);
			}

			// 確保済み吹き出しの掃き清め
			if (m_ShoutCtrl != null) {
				m_ShoutCtrl.DestroyStampObjectsByShoutIds (removeIdList);
			}
		}

		/// <summary>
		/// 自分のステータスを更新する
		/// </summary>
		/// <param name="raidShoutNewElementDataList"></param>
		private void OnDownloadOwnImage (List<RaidShoutNewElementData> raidShoutNewElementDataList )
		{
			// Builds RAID_ROOM local data from this player's stamp list and hands it, with
			// OnSendShoutStamp, to the shout window; a null list passes null local data.
			RaidShoutNewLocalData localData = null;
			if ( raidShoutNewElementDataList != null )
			{
				localData = new RaidShoutNewLocalData ();
				localData.shoutType = (int)NewShoutData.ShoutType.RAID_ROOM;
				localData.shoutElementList = raidShoutNewElementDataList;
			}
			m_RaidShoutWindow.InitializeStampController(OnSendShoutStamp, localData);
		}

		/// <summary>
		/// スタンプ画像をダウンロード
		/// </summary>
		private void RequestImageByStampData(List<RaidShoutNewElementData> stampDataList, Action onComplete)
		{
				// 新しく表示しなきゃならない奴のＩＤを探して記録
				var idList = new List<int> ();
				// Only IDs without a cached texture are requested; idList and dataList grow
				// together so their indices match.
				var dataList = new List<string> ();
				for (int i = 0; i < stampDataList.Count; ++i) {
					var item = stampDataList [i];
					if (item == null) {
						continue;
					}

					var texture = GameManager.I.GetShoutTextureByID(item.shoutID);
					if (texture == null) {
						idList.Add (item.shoutID);
						dataList.Add (item.shoutImg);
					}
				}

	        // Nothing missing: the callback runs synchronously and the download flag is untouched.
	        if (idList.Count == 0) {
	            onComplete ();
	            return;
	        }

        isDownloadingStamp = true;
        NetworkRequestManager.GetInstance().requestImagesByPath(
	            dataList, 
			(result, textureArray) => {
          // The flag is cleared on every response; on failure nothing is cached and onComplete is
          // not called.
          isDownloadingStamp = false;
          if (result < 0 || textureArray == null)
          {
              return;
          }

          for ( int i=0; i<idList.Count; ++i) {
            // Textures are matched to IDs by position, relying on the response keeping the request
            // order.
            GameManager.I.SetShoutTexture(idList[i], textureArray[i]);
          }

          if (onComplete != null) {
            onComplete();
          }
        },
        0, 
        false);
    }

    /// <summary>
    /// UIを表示切り替え
    /// </summary>
    public void SetupRoomMode(string passCode, long leaderID = 0L)
    {
        // No passcode hides both team panels; a nonzero leaderID, as from OnValidatePublicRoom,
        // also shows the tags.
        if (string.IsNullOrEmpty(passCode))
        {
            m_NormalTeamRoot.SetActive(false);
            m_FriendTeamRoot.SetActive(false);

            // 通常ルーム
            // パスコードが無いが、リタイア後の再接続時にリーダーIDが0でないため片方チェック
            if (m_NormalTeamRoot && leaderID > 0L)
            {
                m_NormalTeamRoot.SetActive(false);

                SetupTag(m_RoomData.tags);
                m_HelpTitle.SetActive(false);
            }
        }
        else
        {
            // Friend room: passCode goes through int.Parse, so it must be a decimal number within
            // int range or a FormatException or OverflowException is thrown.
            m_IsFromFriendRoom = true;
            m_NormalTeamRoot.SetActive(false);
            m_FriendTeamRoot.SetActive(true);
            m_FriendTeamText.Text = GameString.GetString("EV_RAID_FRIEND_TITLE");
            m_FriendRoomKeyCtrl.initialize(int.Parse(passCode), GuildEventRankCtrl.Align.ALIGN_CENTER, 0.4f, 5, false);

            Vector3 pos = m_FriendTeamRoot.transform.localPosition;
            pos.x = m_RoomData.isPublic ? 0 : 50;
            m_FriendTeamRoot.transform.localPosition = pos;
            m_PublicButton.gameObject.SetActive(m_RoomData.isPublic);
        }

        // The quest title is refreshed on both paths.
        SetQuestTitleText();
    }


		/// <summary>
		/// 破棄GC落としあり
		/// </summary>
		void OnDestroy()
		{
				// Destroys the waiting indicator and every remaining row object, skipping null
				// rows, then drops the back and start listeners.
				if (m_WaitConnectText != null) {
						Destroy(m_WaitConnectText.gameObject);
						m_WaitConnectText = null;
				}

				if (m_RaidMemberListItem != null)
				{
						foreach (RaidMemberListItem o in m_RaidMemberListItem)
						if (o == null) { }
						else
						{
								Destroy(o.gameObject);
						}

						m_RaidMemberListItem.Clear();
							  }

				m_OnClickBackButton = null;
				m_OnClickBattleStartButton = null;
		}

	#region アップデート
	void Update ()
		{

			// Every 0.5 s the dots advance, with m_dotsIdx 0, 1, 2, 3 showing none, one, two or
			// three dots; the frame that fires resets the clock without adding its delta time.
			if (this.m_dotsTime >= 0.5F)
					{
								this.m_dotsTime = 0;

								var modeIdx = m_dotsIdx % 4;
								var msg = "";
								if (modeIdx == 1)
								{
										msg = ".";
								}
								if (modeIdx == 2)
								{
										msg = "..";
								}
								if (modeIdx == 3)
								{
										msg = "...";
								}

								// Five status slots: empty slots and active members show the
								// application label, and init-state members show the
								// deck-selection label; SetActive is called only on a change.
								for (var i = 0; i < 5; i++)
								{
										//戦闘申請中の時間を表示
										var waitText = m_WaitTextLavel[i];
										var deckSelectText = m_DeckSelectTextLavel[i];

										waitText.text = GameString.GetString ("RAID_TEAM_APPLICATION") + msg;
										deckSelectText.text = "デッキ選択中" + msg;

										if (i >= m_RaidMemberListItem.Count)
										{
												if (waitText.gameObject.activeSelf == false)
												{
														waitText.gameObject.SetActive(true);
														}

												if (deckSelectText.gameObject.activeSelf == true)
												{
														deckSelectText.gameObject.SetActive(false);
												}
				           }
				           else
				           {
				                RaidMemberListItem item = m_RaidMemberListItem[i];
				                if (item.GetRoomMemberData().IsStateInit())
				                {
				                    if (waitText.gameObject.activeSelf == true)
				                    {
				                        waitText.gameObject.SetActive(false);
				                    }

				                    if (deckSelectText.gameObject.activeSelf == false)
				                    {
				                        deckSelectText.gameObject.SetActive(true);
				                    }
				                }
				                else
				                {
				                    if (waitText.gameObject.activeSelf == false)
				                    {
				                        waitText.gameObject.SetActive(true);
				                    }

				                    if (deckSelectText.gameObject.activeSelf == true)
				                    {
				                        deckSelectText.gameObject.SetActive(false);
				                    }
				                }
				            }
				        }

				        m_dotsIdx++;
				        if (m_dotsIdx > 3)
				        {
				            m_dotsIdx = 0;
				        }
				    }
				    else
				    {
				        m_dotsTime += Time.deltaTime;
				    }

        // Runs every frame, independent of the dot timer.
        UpdateShoutDataQueue();
    }
    #endregion
    /// <summary>
    ///  ルームの設定からタグをセットアップする
    /// </summary>
    private void SetupTag(int tags)
    {
        // Fills tag slots in enum order with each bit set in tags, so two set bits fill slots 0
        // and 1; it stops at the slot count and leaves unused slots as they were.
        int index = 0;
        foreach (RaidRoomFilter.TagBit tag in Enum.GetValues(typeof(RaidRoomFilter.TagBit)))
        {
            if ((tag & (RaidRoomFilter.TagBit)tags) != 0)
            {
                m_Tags[index].SetActive(true); // オブジェクトを表示
                SetTagSprite(m_TagsLabel[index], tag); // スプライトを変更
                SetTagFrameBorder(m_TagsFrameBorder[index], tag); //スプライトの枠を変更
                index++;
            }

            // オブジェクトの数以上に行かないように
            if (index >= m_Tags.Length)
            {
                break;
            }
        }
    }

    /// <summary>
    /// タグのスプライトを決める
    /// </summary>
    /// <param name="targetSprite"></param>
    /// <param name="targetBit"></param>
    private void SetTagSprite(exSprite targetSprite, RaidRoomFilter.TagBit targetBit) {
        // Maps each tag bit to its label sprite name.
        var sprite = String.Empty;
        switch (targetBit)
        {
            case RaidRoomFilter.TagBit.EveryBody:
                sprite = "filter_welcome";
                break;
            case RaidRoomFilter.TagBit.Helper:
                sprite = "filter_help";
                break;
            case RaidRoomFilter.TagBit.Loop:
                sprite = "filter_round";
                break;
            case RaidRoomFilter.TagBit.NewComer:
                sprite = "filter_beginner";
                break;
            case RaidRoomFilter.TagBit.ShortTurn:
                sprite = "filter_fastest";
                break;
            case RaidRoomFilter.TagBit.Veteran:
                sprite = "filter_expert";
                break;
            case RaidRoomFilter.TagBit.SpeedMode:
                sprite = "filter_baisoku";
                break;
                    }
        Utils.ReplaceSpriteByName(targetSprite, sprite, false, true);
    }

    /// <summary>
    /// タグのスプライトの枠を決める
    /// </summary>
    /// <param name="targetBorder"></param>
    /// <param name="targetBit"></param>
    private void SetTagFrameBorder(exSpriteBorder targetBorder, RaidRoomFilter.TagBit targetBit)
    {
        var sprite = String.Empty;

        // Speed mode gets its own frame; every other tag shares the default frame.
        switch (targetBit)
        {
            case RaidRoomFilter.TagBit.SpeedMode:
                sprite = "room_list_frame_05";
                break;
            default:
                sprite = "room_list_frame_03";
                break;
        }

        Utils.ReplaceSpriteBorderByName(targetBorder, sprite, true);

    }
}
