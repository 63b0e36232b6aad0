/*
 * Builds the vote event top screen from the game's vote event data through a chain of callbacks.
 * SetupAsync shows the text at once. It then downloads the title and MC images, the left and then
 * the right ranking face icons, and each entry's detail images one entry at a time. After that it
 * builds the entry views and fetches voices. A failed download step opens a retry-or-quit dialog:
 * retry reruns that same step, and quit moves to the fatal scene. The ranking panel also expands
 * and collapses through tweens guarded by two busy flags.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 投票開催中ボタン押下時トップ画面
/// </summary>
public class VotePortal : MonoBehaviour 
{
	/// <summary>
	/// Selects which ranking column a face icon download fills: left uses m_rankListL with the
	/// first vote info, right uses m_rankListR with the second.
	/// </summary>
	public const int TARGET_LEFT = 0;
	public const int TARGET_RIGHT = 1;

	public const int DISPLAY_MIN = 3;	//!< 最低保障表示のキャラ上位数
	public const int DISPLAY_MAX = 11;

	/// <summary>
	/// Ranking background heights tweened between when the panel is closed (320) and open (670).
	/// </summary>
	private const int MAX_BG_HEIGHT = 670;
	private const int MIN_BG_HEIGHT = 320;

	/// <summary>
	/// Local y of the more button when the panel is open (-400) and closed (-80); tweened in step
	/// with the background height.
	/// </summary>
	private const int MAX_BUTTON_Y = -400;
	private const int MIN_BUTTON_Y = -80;
	private const int MORE_RANKING_AMOUNT = 8;

	/// <summary>
	/// Set while the open tween runs so a repeated press is ignored; cleared in OnCompleteExpandBG.
	/// </summary>
	private bool m_isExpanding = false;
	/// <summary>
	/// Set while the close tween runs so a repeated press is ignored; cleared in
	/// OnCompleteReduceBG.
	/// </summary>
	private bool m_isReducing = false;

	[SerializeField] private exSpriteBorder[] m_rankingBackGround;
	[SerializeField] private GameObject m_goVoteButton;
	[SerializeField] private exSpriteFont m_ticketCount;	//!< 投票券所持数

	[SerializeField] private GameObject m_moreButton;		//!< さらに表示ボタン
	[SerializeField] private GameObject m_openButton;		//!< ランキングを開くボタン
	[SerializeField] private GameObject m_closeButton;		//!< 閉じるボタン
	/// <summary>
	/// Extra ranking rows shown only while expanded, and only those whose item has been filled.
	/// </summary>
	[SerializeField] private GameObject[] m_moreRankingInfo;

	//--------------------------------------------
	// MC関連
	//--------------------------------------------
	[SerializeField] private exSprite	m_bannerImg;		//!< MCバナー
	[SerializeField] private exSprite	m_mcImg;			//!< MC画像
	[SerializeField] private SysFontText	m_mcText;			//!< MCコメント
	

	// ランキングタイトル切り替え.
	[SerializeField] private exSprite	m_rankingTitle_L;
	[SerializeField] private exSprite	m_rankingTitle_R;

	[SerializeField] private UnityEngine.GameObject	m_bgRoot;
	[SerializeField] private UnityEngine.GameObject m_arrowLeft;
	[SerializeField] private UnityEngine.GameObject m_arrowRight;

	/// <summary>
	/// Font size used when the MC comment is short, and the upper end of the shrink range in
	/// AdjustMcTextSize.
	/// </summary>
	private int	m_originalFontSize = 16;							//!< MCテキストのフォントサイズ記憶用

	//------------- ランキング関連 -------------------
	[SerializeField] private VoteRankingItem[] m_rankListL;
	[SerializeField] private VoteRankingItem[] m_rankListR;

	/// <summary>
	/// Position in m_entryInfoList of the entry whose detail images are being fetched; the chain
	/// ends when it reaches the list count.
	/// </summary>
	private int m_currentLoadEntryImageIndex = 0;	//!< エントリー詳細(立ち絵、背景、台詞)の読込中のindex

	/// <summary>
	/// Stored by SetupAsync and called only once the voice downloads report back.
	/// </summary>
	private System.Action m_onEndDownload;
	private VoteEvData m_voteEvData;

	/// <summary>
	/// Entries of all vote infos flattened in order, first vote info first; their detail textures
	/// are filled by the download chain and destroyed in OnDestroy.
	/// </summary>
	private List<VoteEvData.EntryInfo> m_entryInfoList = new List<VoteEvData.EntryInfo>();

	[SerializeField] private VoteEntryInfoSelector m_entryInfoSelector = null;
	[SerializeField] private GameObject m_schoolBadge_L;
	[SerializeField] private GameObject m_schoolBadge_R;
	
	/// <summary>
	/// Returns at once, without calling onEndSetup, when there is no vote event data; otherwise the
	/// callback runs only at the end of the whole download chain that RequestDownloadImage starts.
	/// </summary>
	public void SetupAsync(System.Action onEndSetup)
	{
		var voteEvData = GameManager.GetInstance().VoteEvData;
		if (voteEvData == null) { return; }
		// BGM再生
		SoundManager.GetInstance().PlayBgm((SoundManager.BGM)voteEvData.contestInfo.bgmId, 0.0f);

		m_onEndDownload = onEndSetup;

		// Cached so the download callbacks and their retries read the same data instance.
		m_voteEvData = voteEvData;

		// テキスト情報はDLなしで表示
		m_mcText.Text = voteEvData.contestInfo.mcComment;
		// Text is set before sizing because AdjustMcTextSize measures the current text length.
		AdjustMcTextSize();
		m_ticketCount.text = voteEvData.eventPoint.ToString();

		RequestDownloadImage();
	}

	void SetupEntryImg()
	{
		VoteEvData voteEvData = GameManager.GetInstance().VoteEvData;
		if (voteEvData == null) { return; } 

		List<string> pathList = new List<string>();
		foreach (VoteEvData.VoteInfo voteInfo in voteEvData.voteInfoList) {
			foreach (VoteEvData.EntryInfo info in voteInfo.entryInfoList) {
				pathList.Add(VoteUtils.GetNameImgPath(info.nameImg));
				pathList.Add(VoteUtils.GetEntryImgPath(info.entryImg));
				pathList.Add(VoteUtils.GetEntryImgPath(info.faceIcon));
				pathList.Add(VoteUtils.GetMainImgPath(info.mainImg));
				pathList.Add(VoteUtils.GetMainImgPath(info.mainBgImg));
				pathList.Add(VoteUtils.GetMainImgPath(info.mainCmImg));
				pathList.Add(VoteUtils.GetVoteImgPath(info.voteImg));
			}
		}

		NetworkRequestManager.GetInstance().requestImagesByPath(pathList.ToArray(), delegate(int result, Texture2D[] texList) {
			if (result < 0) { return; }
			if (texList.Length > 0) {

			}
			return;
		});
	}

	//---------------------------------------------
	// 画像取得 
	//---------------------------------------------

	void RequestDownloadImage()
	{
		VoteEvData voteEvData = m_voteEvData;

		var pathList = new List<string>();
		
		// 1. テキスト画像取得
		pathList.Add(VoteUtils.GetImgPath(voteEvData.contestInfo.titleImg));
		pathList.Add(VoteUtils.GetImgPath(voteEvData.contestInfo.mcImg));
		
		// One title path per vote info follows the two contest paths, so the third and fourth
		// textures become the left and right ranking titles.
		foreach (var voteInfo in voteEvData.voteInfoList) {
			pathList.Add(VoteUtils.GetImgPath(voteInfo.titleImg));
		}

		NetworkRequestManager.GetInstance().requestImagesByPath(pathList.ToArray(), delegate(int result, Texture2D[] texList) {
			// リトライ処理
			if (result < 0 || texList == null || texList.Length <= 0) {
				DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.NetworkErrorType.RETRY_OR_QUIT, result,
																	 delegate(int ret) {
					if (ret == DialogManager.RESULT_YES) {	// 再挑戦
						RequestDownloadImage();
					} else {
						// エラー発生以降の処理は不明なので、ゲームは終了
						GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
				});
				return;
			}

			// 2. MC周囲の画像反映
			m_bannerImg.renderer.material.mainTexture		= texList[0];
			m_mcImg.renderer.material.mainTexture			= texList[1];

			m_rankingTitle_L.renderer.material.mainTexture  = texList[2];
			m_rankingTitle_R.renderer.material.mainTexture  = texList[3];
			
			// NEXT
			RequestDownloadFaceIconImages(m_voteEvData.voteInfoList[0], TARGET_LEFT);
		});
	}

	/// <summary>
	/// Downloads face icons for one vote info's ranking and fills the column chosen by targetType.
	/// A left call chains into the right one, and the right one starts the entry detail downloads.
	/// </summary>
	private void RequestDownloadFaceIconImages(VoteEvData.VoteInfo voteInfo, int targetType)
	{
		string[] pathList = MakeCharaFaceImagePathList(voteInfo);
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList, delegate(int result, Texture2D[] texList) {
			// リトライ処理
			if (result < 0 || texList == null || texList.Length <= 0) {
				DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.NetworkErrorType.RETRY_OR_QUIT, result,
				                                                     delegate(int ret) {
					if (ret == DialogManager.RESULT_YES) {	// 再挑戦
						// Retry reuses the captured vote info and target, so the same column is
						// fetched again.
						RequestDownloadFaceIconImages(voteInfo, targetType);
					} else {
						// エラー発生以降の処理は不明なので、ゲームは終了
						GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
				});
				return;
			}

			if (targetType == TARGET_LEFT) {
				PrepareRankingItemList(m_rankListL, voteInfo, texList);
				RequestDownloadFaceIconImages(m_voteEvData.voteInfoList[1], TARGET_RIGHT);
			}else {
				PrepareRankingItemList(m_rankListR, voteInfo, texList);

				// Reset before the per-entry chain so a repeated run starts from the first entry
				// and does not append entries twice.
				m_currentLoadEntryImageIndex = 0;
				m_entryInfoList.Clear();
				foreach(var info in m_voteEvData.voteInfoList) {
					foreach(var entryInfo in info.entryInfoList) {
						m_entryInfoList.Add(entryInfo);
					}
				}

				RequestDownloadEntryDetailImages();
			}
		});
	}

	/// <summary>
	/// Fetches the main, background and comment images for one entry per call. It calls itself from
	/// the download callback after advancing the index, so the requests run strictly one after
	/// another. With an empty entry list it completes at once.
	/// </summary>
	private void RequestDownloadEntryDetailImages()
	{
		if (m_currentLoadEntryImageIndex == m_entryInfoList.Count)
		{
			OnCompleteDownloadEntryDetailImages();
			return;
		}

		var nowEntryInfo = m_entryInfoList[ m_currentLoadEntryImageIndex ];

		var pathList = new List<string>();

		// 3. エントリー詳細(立ち絵、背景、台詞)取得・設定
		pathList.Add(VoteUtils.GetMainImgPath(nowEntryInfo.mainImg));
		pathList.Add(VoteUtils.GetMainImgPath(nowEntryInfo.mainBgImg));
		pathList.Add(VoteUtils.GetMainImgPath(nowEntryInfo.mainCmImg));

		NetworkRequestManager.GetInstance().requestImagesByPath(pathList.ToArray(), delegate(int result, Texture2D[] texList) {
			// リトライ処理
			if (result < 0 || texList == null || texList.Length <= 0) {
				DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.NetworkErrorType.RETRY_OR_QUIT, result,
				                                                     delegate(int ret) {
					if (ret == DialogManager.RESULT_YES) {	// 再挑戦
						RequestDownloadEntryDetailImages();
					} else {
						// エラー発生以降の処理は不明なので、ゲームは終了
						GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
				});
				return;
			}
			
			if(texList.Length > 0) {
				int i = 0;

				// Three textures are read by position, in the same order as the paths added above.
				nowEntryInfo.texMainChara	= texList[i++];		// メイン画像
				nowEntryInfo.texMainBg		= texList[i++];		// 背景画像
				nowEntryInfo.texMainComment	= texList[i++];		// 台詞画像
			}

			// 次へ
			m_currentLoadEntryImageIndex++;

			RequestDownloadEntryDetailImages();

		});


	}

	/// <summary>
	/// Creates one VoteEntryInfo view per flattened entry under the selector's holder and hands the
	/// list to the selector before voice downloads start.
	/// </summary>
	private void OnCompleteDownloadEntryDetailImages()
	{
		List<VoteEntryInfo> infoList = new List<VoteEntryInfo>();
		// インフォを一つにまとめる
		int i = 0;

		UnityEngine.Object prefab = Resources.Load("Prefabs/Event/Vote/VoteEntryInfo");

		foreach (var entryInfo in m_entryInfoList) {
			GameObject go = (GameObject)Instantiate(prefab);
			
			// Entries are laid out in a row 600 units apart, so the third entry sits at x 1200;
			// each also gets z 10.
			Vector3 v = Vector3.right * 600.0f * i;

			v.z += 10.0f;

			go.transform.parent = m_entryInfoSelector.MainHolderTrans;
			go.transform.localPosition = v;

			VoteEntryInfo info = go.GetComponent<VoteEntryInfo>();

			info.SetupInfo(entryInfo);

			infoList.Add(info);

			i++;
		}

		// 各オブジェクトを初期化
		m_entryInfoSelector.Initialize(infoList);
		
		StartDownloadVoice();
	}

	//---------------------------------------------
	// SE
	//---------------------------------------------

	/// <summary>
	/// ボイスの取得を開始する
	/// </summary>
	public void StartDownloadVoice()
	{
		VoteEvData voteEvData = GameManager.GetInstance().VoteEvData;

		var entryDataList = new List<VoteEvData.EntryInfo>();

		for (int i = 0; i < voteEvData.voteInfoList.Count; ++i) {
			for (int j = 0; j < voteEvData.voteInfoList[i].entryInfoList.Count; ++j) {
				entryDataList.Add(voteEvData.voteInfoList[i].entryInfoList[j]);
			}
		}

		// Voices are requested for every entry of every vote info, using the same three keys.
		var voiceKeyList = new List<string>();
		voiceKeyList.Add(VoteConsts.VOICE_KEYS.TAP_01);
		voiceKeyList.Add(VoteConsts.VOICE_KEYS.ANGRY);
		voiceKeyList.Add(VoteConsts.VOICE_KEYS.VOTED);

		// The callback does not look at status; it always runs the stored setup callback and the
		// intro animations.
		VoteUtils.StartDownloadVoice(entryDataList, voiceKeyList, (status) => {
			if (m_onEndDownload != null) {
				m_onEndDownload();
			}

			float delay = 0.0f;

			// The first three rows of each column open vertically from scale 0, staggered with
			// delays of 0.2, 0.4 and 0.6 seconds, each lasting 0.2. After the loop, delay is 0.6,
			// which starts the button fade and the entry animation.
			for(int i=0; i<3; ++i) {
				VoteRankingItem targetItem = m_rankListL[i];

				targetItem.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);

				iTween.ScaleTo(targetItem.gameObject, iTween.Hash("y",1.0f, "delay",(i*.2f) + 0.2f, "time",.2f));

				targetItem = m_rankListR[i];

				targetItem.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
				
				iTween.ScaleTo(targetItem.gameObject, iTween.Hash("y",1.0f, "delay",(i*.2f)+ 0.2f, "time",.2f));

				delay += .2f;
			}
			
			// ボタンも出す
			SetButtonAlpha(0.0f);
			// Alpha is set to 0 first so the button and count stay hidden until the delayed fade
			// begins.
			StartButtonFadeIn(0.2f, delay);

			// ボタンアニメーション
			m_goVoteButton.transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);
			iTween.ScaleTo(m_goVoteButton.gameObject, iTween.Hash("scale",Vector3.one, "delay",delay, "time",.2f));

			// エントリーアニメーション
			m_entryInfoSelector.RequestEntryAnimation(delay);

			// 初期値セットなどのため、起動時のみ呼び出し
			m_entryInfoSelector.PlayFirstViewVoice();
		});
	}
	
	//---------------------------------------------
	// ボタン 演出 
	//---------------------------------------------
	private void StartButtonFadeIn(float time, float delay = 0.0f)
	{
		// A zero or negative time hides the button instead of fading it in.
		if (time <= 0.0f) {
			SetButtonAlpha(0.0f);
			return;
		}

		// Tweens from 0 to 1 and passes each value to SetButtonAlpha by method name, so that
		// method's name must stay as it is.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.0f, "to", 1.0f,
										"time", time,
										"delay", delay,
										"onupdate", "SetButtonAlpha",
										"onupdatetarget", this.gameObject,
										"easetype", iTween.EaseType.easeOutCubic
									   ));

	}

	/// <summary>
	/// Changes only alpha and keeps each color's RGB; it applies to the vote button sprite if
	/// present and to both gradient colors of the count font.
	/// </summary>
	void SetButtonAlpha(float val)
	{
		exSprite sprite = m_goVoteButton.GetComponent<exSprite>();
		if (sprite != null) {
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, val);
		}

		Color cTop = m_ticketCount.topColor;
		cTop.a = val;
		m_ticketCount.topColor = cTop;

		Color cBot = m_ticketCount.botColor;
		cBot.a = val;
		m_ticketCount.botColor = cBot;
	}

	//---------------------------------------------
	// ランキング 初期化 
	//---------------------------------------------
	void PrepareRankingItemList(VoteRankingItem[] rankItemList, VoteEvData.VoteInfo voteInfo, Texture2D[] textureList)
	{
		// Fills rows by index: row i gets texture i and ranking entry i, stopping at the shorter
		// of the texture list and the row array. A ranking entry whose chara id matches no entry
		// leaves its row unfilled.
		int rankItemListLength = rankItemList.Length;
		int rankingInfoLength  = textureList.Length;

		for (int i = 0; i < rankingInfoLength && i < rankItemListLength; ++i ) {
			
			VoteEvData.RankingInfo rankingInfo = voteInfo.rankingInfoList[i];
			VoteEvData.EntryInfo entryInfo = SearchEntryInfo(voteInfo, rankingInfo.charaId);
			if (entryInfo != null) {
				rankItemList[i].SetupInfo(textureList[i], entryInfo.shortName, rankingInfo.totalVoteCount, rankingInfo.rank);
			}
		}
	}
	
	//---------------------------------------------
	// リソースパス生成 
	//---------------------------------------------
	string[] MakeCharaFaceImagePathList(VoteEvData.VoteInfo voteInfo)
	{
		// Builds face icon paths in ranking order, skipping any ranking entry with no matching
		// entry or with an empty icon name.
		List<VoteEvData.RankingInfo> voteList = voteInfo.rankingInfoList;
		int voteListLength = voteList.Count;

		List<string> pathList = new List<string>();
		
		for(int i=0; i < voteListLength; ++i) {
			string imageName = SearchFaceIconImageName(voteInfo, voteList[i].charaId);
			if (!string.IsNullOrEmpty(imageName)) {
				pathList.Add(VoteUtils.GetEntryImgPath(imageName));
			}
		}

		return pathList.ToArray();
	}

	//---------------------------------------------
	// 選択走査 
	//---------------------------------------------
	//----------------------------------
	// キャラクターの顔画像名を検索する 
	//----------------------------------
	string SearchFaceIconImageName(VoteEvData.VoteInfo voteInfo, int charaId)
	{
		// Returns null when no entry has that id.
		VoteEvData.EntryInfo entryInfo = this.SearchEntryInfo(voteInfo, charaId);

		if (entryInfo != null) {
			return entryInfo.faceIcon;
		}

		return null;
	}

	//-------------------------------
	// エントリー一覧を走査する 
	//-------------------------------
	VoteEvData.EntryInfo SearchEntryInfo(VoteEvData.VoteInfo voteInfo, int charaId)
	{
		// Linear search returning the first entry whose id matches, or null.
		foreach(var entryInfo in voteInfo.entryInfoList) {
			if(entryInfo.id == charaId) {
				return entryInfo;
			}
		}

		return null;
	}

	/// <summary>
	/// Destroys the detail textures loaded by RequestDownloadEntryDetailImages; null entries are
	/// skipped.
	/// </summary>
	void OnDestroy()
	{
		// テクスチャ解放
		foreach(var entryInfo in m_entryInfoList) {
			if (entryInfo != null) {
				Utils.DestroyTexture(ref entryInfo.texMainChara);
				Utils.DestroyTexture(ref entryInfo.texMainBg);
				Utils.DestroyTexture(ref entryInfo.texMainComment);
			}
		}
	}	// OnDestroy()

	/**
	 * システムボタン
	 */
	private void OnPressedRule(EX2D_Button button)
	{
		// The notification prefab is created first; the manager then opens the host prefix joined
		// with the contest's reward and rule path, under the rule title.
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		NotificationManager notifiManager = NotificationManager.GetInstance();
		notifiManager.Open(AbstractNetworkAction.HOST + GameManager.GetInstance().VoteEvData.contestInfo.rewardAndRuleUrl, GameString.GetString("PVN_EV_RULE"), true);
	}	// OnPressedRule()

	//---------------------------------------------
	// ランキンググループ初期化 
	//---------------------------------------------
	void ShowMoreRankingInfo()
	{
		// Only rows whose VoteRankingItem was filled by SetupInfo are shown; rows without the
		// component or without data stay hidden.
		foreach (var obj in m_moreRankingInfo) {
			VoteRankingItem item = obj.GetComponent<VoteRankingItem>();

			if (item != null && item.HasInfo) {
				obj.SetActive(true);
			}else {
				obj.SetActive(false);
			}
		}

	}
	
	void HideMoreRankingInfo()
	{
		foreach(var obj in m_moreRankingInfo) {
			obj.SetActive(false);
		}
	}

	//---------------------------------------------
	// ランキング さらに表示 
	//---------------------------------------------
	void OnPressedMore()
	{
		// A press during the open tween is ignored.
		if (m_isExpanding) { return; }
		
		// 背景を広げる : 320 → 670
		iTween.ValueTo(base.gameObject, iTween.Hash("time", .2f, "from", MIN_BG_HEIGHT, "to", MAX_BG_HEIGHT, "onupdate", "OnChangeBGHeight",
													"oncomplete", "OnCompleteExpandBG", "easetype", iTween.EaseType.linear
		                                           ));

		// モアボタンを下げる : -80 → -400
		iTween.ValueTo(base.gameObject, iTween.Hash("time", .2f, "from", MIN_BUTTON_Y, "to", MAX_BUTTON_Y, "onupdate", "OnFollowPosition",
  													"easetype", iTween.EaseType.linear
  													  ));
		// ボタンを入れ替える
		m_openButton.SetActive(false);
		m_closeButton.SetActive(true);

		// OnCompleteExpandBG clears this when the background tween ends, then reveals the extra
		// rows and the right badge.
		m_isExpanding = true;
	}

	/// <summary>
	/// Called by name from the button tween with each y value; only y changes, and x and z are
	/// kept.
	/// </summary>
	public void OnFollowPosition(int y)
	{
		m_moreButton.transform.localPosition = new Vector3(m_moreButton.transform.localPosition.x,
														   y,
														   m_moreButton.transform.localPosition.z
														   );
	}

	/**
	 * 背景の高さを変更
	 */
	public void OnChangeBGHeight(int height)
	{
		// Every background border gets the same height on each tween step.
		foreach(exSpriteBorder background in m_rankingBackGround) {
			background.height = height;
		}
	}

	public void OnCompleteExpandBG()
	{
		ShowMoreRankingInfo();
		m_schoolBadge_R.SetActive(true);
		m_isExpanding = false;
	}

	public void OnCompleteReduceBG()
	{
		m_isReducing = false;
	}

	void OnPressedClose()
	{
		// A press during the close tween is ignored.
		if (m_isReducing) { return; }

		// 広げた時のアニメーションの逆
		iTween.ValueTo(base.gameObject, iTween.Hash("time", .2f, "from", MAX_BG_HEIGHT, "to", MIN_BG_HEIGHT, "onupdate", "OnChangeBGHeight",
			                                        "oncomplete", "OnCompleteReduceBG", "easetype", iTween.EaseType.linear
		                                           ));
		
		// モアボタンを上げる : -400 → -80
		iTween.ValueTo(base.gameObject, iTween.Hash("time", .2f, "from", MAX_BUTTON_Y, "to", MIN_BUTTON_Y, "onupdate", "OnFollowPosition",
			                                        "easetype", iTween.EaseType.linear
		                                           ));
		// Unlike opening, the extra rows and the right badge hide at once instead of after the
		// tween.
		HideMoreRankingInfo();
		m_schoolBadge_R.SetActive(false);

		m_openButton.SetActive(true);
		m_closeButton.SetActive(false);

		m_isReducing = true;
	}

	//----------------------------------------------------
	// 「投票する」ボタン
	//----------------------------------------------------

	private void OnGotoVoteButton(EX2D_Button button)
	{
		VoteManager.GetInstance().ChangeScene(VoteManager.SCENE.ENTRY_LIST);
	}

	//---------------------------------------------
	// 戻る 
	//---------------------------------------------

	/** 戻るボタン */
	private void OnBackButton(EX2D_Button button)
	{
		// With no current area data, back goes to the world scene; otherwise that area becomes the
		// next area and the event quest area scene loads.
		AreaData prevArea = GameManager.GetInstance().GetCurrentAreaData();
		if (System.Object.ReferenceEquals(prevArea, null)) {
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			return;
		} else {
			GameManager.GetInstance().SetNextAreaData(prevArea);
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.EVENT_QUEST_AREA);
		}
	}	// OnBackButton()

	private void AdjustMcTextSize()
	{
		if (m_mcText == null) { return; }

		const int limit  = 20;	// 縮小開始文字数
		const int range = 12;	// 縮小開始～限界までの文字数の差
		
		// Length is capped at 32, so longer comments get the same size as a 32-character one.
		int charCount = Mathf.Min(m_mcText.Text.Length, 32);

		// この場合、縮小処理は行わない
		if (charCount <= limit) {
			m_mcText.FontSize = m_originalFontSize;
			m_mcText.UpdateText();
			return;
		}

		// With the default size 16, a 26-character comment gives charCount 27, pow (27 - 20) / 12
		// ≈ 0.58, and size 10 + (int)(6 × 0.42) = 12. At the 32-character cap, pow is 13 / 12, the
		// product truncates to 0, and the size is 10.
		charCount += 1;
		float pow = (charCount - limit) / (float)range;
		m_mcText.FontSize = 10 + (int)((m_originalFontSize - 10) * (1.0f - pow));
		m_mcText.UpdateText();
	}
}
