/*
 * Runs the mission menu. It loads mission data from the server, splits it into claimed and
 * unclaimed entries, downloads reward icons and, when weekly data carries one, a gacha title
 * image, then opens either the plain MissionWindow or the travel journal controller. Control moves
 * through a chain of callbacks: Show, then the mission-list or journal request, then
 * LoadTopRewardTexture, LoadTopRewardTextureComplete and RequestGachaTitleImg, and finally the
 * action saved in m_loadedMissionAction. A network error shows a two-button dialog that either
 * reruns the failed step or calls OnFinish. Reward claims show a result dialog and then reload
 * everything through the same chain.
 */
using System.Collections; 
using System.Collections.Generic;

/*==========================================================================*/
/*! 
    @class   MissionManager
	@date    2013/02/16
	@brief   
*/
/*==========================================================================*/
// インポート元 StageShowBossStateMachine.cs
using UnityEngine;
using System;


/// <summary>
/// Singleton component whose game object is destroyed by OnFinish. Show resets only the per-open
/// flags, so caches such as the journal data and tab data carry over while this object lives.
/// </summary>
public class MissionManager : EL_Singleton<MissionManager>
{
	/// <summary>
	/// Appended to the journal asset name when the first bundle load returned nothing, so the
	/// second attempt requests the "_low" prefab instead.
	/// </summary>
	public const string JOURNAL_BOOK_LOW_SUFFIX = "_low";

	/// <summary>
	/// LOADING from Show until bootMissionDialog or SetUpTravelJournalCtrl finishes, then IDLE. The
	/// journal path stays LOADING until its asset bundle has been handled.
	/// </summary>
	public enum State
    {
        IDLE,
        LOADING,
    }

	/// <summary>
	/// Server status codes cast from the int passed to the single-claim callback. Negative values
	/// are failures and positive values are successes. The bulk claim only checks whether each
	/// status is above zero.
	/// </summary>
	public enum RewardResultStatus {
		FAILED_OVERDUE		= -2, // 達成に必要な条件を満たしていないかミッション受付期間が満了
		FAILED_FULLOFCARDS	= -1, // カードボックスが満了
		UNDEFINED			=  0, // 未定義
		SUCCESS_DIRECTLY	=  1, // 直接報酬を獲得
		SUCCESS_BOX			=  2, // 報酬をボックスに送信
	}

    /// <summary>
    /// Sprite names passed to Utils.ReplaceSpriteByName by SetDestinationButtonTextAndWidth to
    /// label the jump button.
    /// </summary>
    public const string WORD_GO_QUEST = "word_go_quest";
    public const string WORD_GO_WORLD = "word_go_world";
    public const string WORD_GO_MATERIAL = "word_go_material";
    public const string WORD_GO_TOURNAMENT = "word_go_tournament";      // 闘技大会
    public const string WORD_GO_CARD = "word_go_card";
    public const string WORD_GO_RAID_BATTLE = "word_go_battle";
    public const string WORD_GO_GACHA = "word_go_gacha";
    public const string WORD_GO_FRIEND = "word_go_friend";
    public const string WORD_GO_PRESENT = "word_go_present";
    public const string WORD_GO_GOLD_DUNGEON = "word_go_gold_dungeon";

    /// <summary>
    /// Compared with jumpSubSceneType for EVENT_QUEST_AREA. On a match the button uses the material
    /// text at the 6-character width instead of the quest text.
    /// </summary>
    public const int MATERIAL_AREA_QUEST_ID = 10007;

    // ジャンプ先表示テキスト全角5文字以内
    public const int DESTINATION_BUTTON_WIDTH_5_CHARACTERS = 125;
    // ジャンプ先表示テキスト全角6文字以内
    public const int DESTINATION_BUTTON_WIDTH_6_CHARACTERS = 140;
    // ジャンプ先表示テキスト全角7文字以内
    public const int DESTINATION_BUTTON_WIDTH_7_CHARACTERS = 150;
    // ジャンプ先表示テキスト全角8文字以内
    public const int DESTINATION_BUTTON_WIDTH_8_CHARACTERS = 160;

    /// <summary>
    /// Stored by SetOnTapLegendButtonAct and handed to MissionWindow in bootMissionDialog.
    /// </summary>
    public delegate void OnLegendModeTapDelegate(bool _isLegend);

    private State				m_state;
    /// <summary>
    /// Next step of the load chain, such as bootMissionDialog or SetUpTravelJournalCtrl. It runs
    /// once after the textures (and any gacha title) are loaded and is then cleared. Retry paths
    /// pass it back in so the same step still follows.
    /// </summary>
    private System.Action		m_loadedMissionAction;
	/// <summary>
	/// onEnd from Show. OnFinish runs it at most once. SoftwareReset clears it first so that
	/// teardown skips it.
	/// </summary>
	private System.Action		m_destroyAction;
    private GameObject			m_windowObj;
    private MissionWindow		m_window;
    /// <summary>
    /// Set after any claim response that is not a network error, whatever the status. It is reset
    /// only by Show.
    /// </summary>
    private bool				m_hasPushedReceiveButton;
    private bool				m_hasReceivedEventPoint; // イベントポイントを取得したか
    
	/// <summary>
	/// Every MissionRewardData from the latest plain mission-list response. DecompRewardList splits
	/// it into the two lists below.
	/// </summary>
	private List<MissionWindow.MissionRewardData>	m_missionDataList	= new List<MissionWindow.MissionRewardData>();
	private List<MissionWindow.MissionRewardData>	m_missionCompList	= new List<MissionWindow.MissionRewardData>();
	private List<MissionWindow.MissionRewardData>	m_missionIncompList	= new List<MissionWindow.MissionRewardData>();
	
	private OnLegendModeTapDelegate	m_onTapLegendButtonAct;

	/// <summary>
	/// Textures of the current load. On the next completed load they move to
	/// m_topRewardPrevTexList, which the load after that destroys, so at most two sets are alive.
	/// </summary>
	private Texture2D[]				m_topRewardTexList;
	private Texture2D[]				m_topRewardPrevTexList;
	
	// ガチャ確認ダイアログのタイトル画像
	private Texture2D				m_gachaConfirmDialogTitle;

	/// <summary>
	/// Cached once in Initialize. It chooses the journal flow or the plain window for Show,
	/// ShowDialog and LoadTopRewardTexture.
	/// </summary>
	private bool				m_isEnableTravelJournal;
	/// <summary>
	/// 0 requests the full prefab and 1 requests the "_low" prefab. It becomes 1 only after an
	/// empty load result and returns to 0 once a load returns resources.
	/// </summary>
	private int JournalAssetBundleDownloadRetryCount = 0;

	private GameObject					m_journalCtrlObj				= null;
	private TravelJournalController		m_travelJournalCtrl				= null;
	/// <summary>
	/// The first journal response is kept whole. Later responses only overwrite its tab states (see
	/// SetTravelJournalData).
	/// </summary>
	private TravelJournalData			m_travelJournalData				= null;
	private TravelJournalNormalData		m_journalNormalData				= null;
	private TravelJournalEventData		m_journalEventData				= null;
	private TravelJournalWeeklyData		m_journalWeeklyData				= null;

	// チェックが入っているミッションタブ
	private Consts.MISSION_TYPE			m_missionType					= Consts.MISSION_TYPE.NORMAL;

	// トップ報酬表示のためにインゲームミッションコンプ情報を受け取る
	private bool						m_isNeedBookData				= true;

	// 取得した旅のしおりのトップ報酬リスト
	private List<TravelJournalMissionData> m_travelJournalMissionCompList	= new List<TravelJournalMissionData>();
	/// <summary>
	/// Filled by DivideJournalMissionList from the current tab's missions. Reward icons are taken
	/// from the unclaimed list in its order.
	/// </summary>
	private List<TravelJournalMissionData> m_travelJournalMissionIncompList	= new List<TravelJournalMissionData>();

	// 遷移ボタンが押されたかどうか
	private bool				m_isJumpButtonPressed			= false;

	// タブ切り替え時のネットワークを発行するかどうか
	private bool				m_isNeedNormalTabNetworkRequest	= false;
	/// <summary>
	/// Set together after a successful claim and cleared per tab when that tab's request is issued.
	/// WEEKLY has no flag, so IsNeedNetWorkRequestTab never forces it.
	/// </summary>
	private bool				m_isNeedEventTabNetworkRequest	= false;

	/// <summary>
	/// Rebuilt by RegisterTopRewardAndBannerImagePath as file names with ".png". Unlike the
	/// download paths, these lists are not capped at 20.
	/// </summary>
	private List<string>		m_bannerImageStrList			= new List<string>();
	private List<string>		m_cardIconImageStrList			= new List<string>();
    /// <summary>
    /// 現在の状態を取得
    /// </summary>
    public State CurrentState
    {
        get { return m_state; }
    }

	/// <summary>
	/// イベントポイント取得フラグ取得
	/// </summary>
	public bool HasReceivedEventPoint
	{
		get { return m_hasReceivedEventPoint; }
	}

	/*========================================================================*/
	/*! 
		@brief	マップ上の次レベルへのリンクを表すボタンが押されたときのアクション登録
	*/
	/*========================================================================*/
    /// <summary>
    /// マップ上の次レベルへのリンクを表すボタンが押されたときのアクション登録
    /// </summary>
	public void SetOnTapLegendButtonAct(OnLegendModeTapDelegate _act) { m_onTapLegendButtonAct = _act; }
	public OnLegendModeTapDelegate GetOnTapLegendButtonAct() { return m_onTapLegendButtonAct; }

	// トップ報酬テクスチャ取得
	public Texture2D[] GetTopRewardTexList(){ return m_topRewardTexList; }

	// ガチャ確認ダイアログのタイトル画像取得
	public Texture2D GetGachaConfirmDialogTitle(){ return m_gachaConfirmDialogTitle; }

	public bool GetIsEnableTravelJournal() { return m_isEnableTravelJournal; }
	public TravelJournalData GetTravelJournalData() { return m_travelJournalData; }

	public List<TravelJournalMissionData> GetTravelJournalMissionCompList() { return m_travelJournalMissionCompList; }
	public List<TravelJournalMissionData> GetTravelJournalMissionIncompList() { return m_travelJournalMissionIncompList; }

	public List<string> GetBannerImageStrList() { return m_bannerImageStrList; }
	public List<string> GetCardIconImageStrList() { return m_cardIconImageStrList; }

	public TravelJournalNormalData GetTravelJournalNormalData() { return m_journalNormalData; }
	public TravelJournalEventData GetTravelJournalEventData() { return m_journalEventData; }

	public TravelJournalWeeklyData GetTravelJournalWeeklyData() { return m_journalWeeklyData; }

	public Consts.MISSION_TYPE GetMissionType() { return m_missionType; }
	public void SetMissionType(Consts.MISSION_TYPE type) { m_missionType = type; }

	/// <summary>
	/// True while the journal controller asks for a tab-state update. Otherwise it reports
	/// m_isNeedBookData, which Show sets true and the first successful journal asset setup sets
	/// false.
	/// </summary>
	public bool GetIsNeedBookData() 
	{
		if (GetIsNeedUpdateTabState()) return true;

		return m_isNeedBookData; 
	}

	public bool GetIsJumpButtonPressed() { return m_isJumpButtonPressed; }
 	public void SetIsJumpButtonPressed(bool isPressed) { m_isJumpButtonPressed = isPressed; }

    // 初期化処理
    protected override void Initialize()
    {
		// たびしおり機能が有効か
		m_isEnableTravelJournal = PlayersStatus.GetInstance().GetIsEnableTravelJournal();
	}
    
    /*========================================================================*/
    /*!
        @brief      メニュー表示
        @param      onEnd   閉じたときのアクション
    */
	/*========================================================================*/
	public void Show(System.Action onEnd, TravelJournalData.MissionEntryScene entryScene, int currentAreaId = -1)
	{
		// Per-open state is reset here, and only here. Caches like the journal data, tab data and
		// textures remain from earlier opens.
		m_state						= State.LOADING;
		m_destroyAction				= onEnd;
		m_hasPushedReceiveButton	= false;
		m_hasReceivedEventPoint		= false;
		m_isJumpButtonPressed		= false;

		// 発生させる場合もあるのでtrueに初期化
		m_isNeedBookData = true;

		// 有効な場合は、ジャーナルの情報を取ってくる
		if (m_isEnableTravelJournal)
		{
			// Journal flow. ischangeTab is false, so a request is always issued, and
			// SetUpTravelJournalCtrl runs once the textures are ready.
			StartLoadTravelJournalData(false, SetUpTravelJournalCtrl, entryScene, currentAreaId);
		}
        else
        {
		    StartLoadMissionData(bootMissionDialog);
        }
	}
	
	/*========================================================================*/
	/*! 
		@brief	ミッション情報取得開始
	*/
	/*========================================================================*/
	private void StartLoadMissionData(System.Action onLoaded)
	{
		// Kept so the retry in LoadMissionDataComplete can restart with the same final step.
		m_loadedMissionAction = onLoaded;

		// データリクエスト発行中は画面の操作を無効にしておく
		if(m_window != null)
		{
			m_window.SetInputBlock(true);
		}

		// LoadMissionDataComplete continues the chain and releases the input block set above.
		NetworkRequestManager.GetInstance().requestMissionList(LoadMissionDataComplete);
	}
	
	/*========================================================================*/
	/*! 
		@brief	ミッション情報取得完了時
	*/
	/*========================================================================*/
	private void LoadMissionDataComplete(int result, List<MissionData> missionList)
	{
		// データリクエスト発行中は画面の操作を無効にしていたので、受信完了したら有効に戻す
		if(m_window != null)
		{
			m_window.SetInputBlock(false);
		}

		// On a negative result nothing is stored. Yes reruns the whole load with the saved action,
		// and any other answer closes the menu through OnFinish.
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.FORM.TWO_BUTTON,
				result,
				(_result) => {
					if (_result == DialogManager.RETURN_YES)
					{
						StartLoadMissionData(m_loadedMissionAction);
					}
					else
					{
						OnFinish ();
					}
				});

			return;
		}

		// The list is rebuilt from scratch, so missions no longer in the response disappear.
		m_missionDataList.Clear();

		for(int i = 0; i < missionList.Count; i ++)
		{
			m_missionDataList.Add(new MissionWindow.MissionRewardData(missionList[i]));
		}

		// 完了済みと未完了で必要ならリストを分ける
		DecompRewardList();

		// トップ報酬を取得
		LoadTopRewardTexture();
	}

	/*========================================================================*/
	/*! 
		@brief	完了済みと未完了リストをそれぞれ用意
	*/
	/*========================================================================*/
	private void DecompRewardList()
	{
		// Both lists are cleared first, and each entry lands in exactly one of them: m_isGetReward
		// true goes to the completed list, everything else to the incomplete list. The incomplete
		// list keeps the response order.
		m_missionCompList.Clear();
		m_missionIncompList.Clear();

		foreach(MissionWindow.MissionRewardData data in m_missionDataList)
		{
			if(data.m_isGetReward == true)
			{
				m_missionCompList.Add(data);
			}
			else
			{
				m_missionIncompList.Add(data);
			}
		}
		
	}

	/*========================================================================*/
	/*! 
		@brief	たかーいブックの報酬画像を読む
	*/
	/*========================================================================*/
	private void LoadTopRewardTexture()
	{
		// 20個分読み込む(たかーいブックとかで20個以上の報酬を個別に読むケースは殆どない)
		List<string> texturePathList = new List<string>();

		// The journal flow picks paths by the current tab. The plain flow takes at most the first
		// 20 unclaimed missions.
		if (m_isEnableTravelJournal)
		{
			// 旅のしおりから取得
			texturePathList = RegisterImagePath ();

		} else {
			for (int i = 0; i < 20; i++)
			{
				if (m_missionIncompList.Count <= i)
				{
					// 報酬が無くなったら抜ける
					break;
				}

				// 再報酬をバイナリファイルから取得
				MissionWindow.MissionRewardData topRewardData = m_missionIncompList[i];

				// Each mission adds at most one path, with card before reward image before stamp.
				// A mission with none adds nothing, so 20 missions with one imageless entry give
				// 19 paths and the texture indices no longer match the list indices.
				if(topRewardData.m_cardData != null)
				{
					// カード
					string path = Utils.GetCardIconPath(topRewardData.m_cardData.smallImg);
					texturePathList.Add(path);
				}
				else if(topRewardData.HasImage())
				{
					// 画像
					string tmp = Utils.GetMissionRewardIconPath(topRewardData.m_rewardImage);
					texturePathList.Add(tmp);
				}
				else if( topRewardData.HasShoutImage() )
				{
					// スタンプ
					string path = Utils.GetStampShoutImagePath(topRewardData.shoutImage);
					texturePathList.Add(path);
				}
			}
		}


		// 古いテキスチャのアドレスがあれば解放
		ReleaseOldTexture();

		// 保存してるテクスチャのアドレスでダウンロードしてダメなら古い方を切り替え
		if(texturePathList.Count > 0)
		{
			// Textures arrive in path order at LoadTopRewardTextureComplete.
			NetworkRequestManager.GetInstance().requestImagesByPath(texturePathList, LoadTopRewardTextureComplete, 0, false);
		}
		else
		{
			// With no paths, the chain continues synchronously with a null array, so
			// m_topRewardTexList becomes null.
			LoadTopRewardTextureComplete(0, null);
		}
	}
	
	
	/*========================================================================*/
	/*! 
		@brief	たかーいブック報酬画像を読む&ガチャのタイトル画像を読む
	*/
	/*========================================================================*/
	private void LoadTopRewardTextureComplete(int result, Texture2D[] texList)
	{
		// Releases the journal window block set in StartLoadTravelJournalData or
		// StartRequestGetReward. It does nothing before the controller exists.
		SetJournalWindowInputBlock(false);

		// Yes rebuilds the path list and downloads again. Other answers close the menu.
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.FORM.TWO_BUTTON,
				result,
				(int dlgResult) => {
					if (dlgResult == DialogManager.RETURN_YES)
					{
						LoadTopRewardTexture();
					}
					else
					{
						OnFinish ();
					}
				});

			return;
		}
		// Trace: the first load leaves prev null and current A. The second gives prev A and
		// current B. The third destroys A in ReleaseOldTexture, then gives prev B and current C. A
		// null current set leaves prev unchanged.
		if(m_topRewardTexList != null)
		{
			m_topRewardPrevTexList = m_topRewardTexList;
		}
		m_topRewardTexList = texList;
		RequestGachaTitleImg();
	}

	private void RequestGachaTitleImg()
	{
		// m_journalWeeklyData is never cleared, so once weekly data has been loaded the title is
		// fetched on every texture load, whichever tab is current.
		if (m_journalWeeklyData != null &&
			m_journalWeeklyData.gachaData != null &&
			!string.IsNullOrEmpty (m_journalWeeklyData.gachaData.titleImg)) 
		{
			List<string> texturePathList = new List<string>();
			// Built as "gacha/button/" + titleImg + ".png". Only the first returned texture is
			// used.
			texturePathList.Add("gacha/button/" + m_journalWeeklyData.gachaData.titleImg + ".png");

			NetworkRequestManager.GetInstance().requestImagesByPath(
				texturePathList, 
				onFinishDownloadGachaTitleTexture, 0, false);

		} else {
			
			// Cleared right after the call so that a later completion in this chain cannot run the
			// step twice.
			if( m_loadedMissionAction != null ) {
				m_loadedMissionAction();
				m_loadedMissionAction = null;
			}

		}

	}

	private void onFinishDownloadGachaTitleTexture(int result, Texture2D[] texList)
	{
		if (result < 0)
		{
			// Yes retries only the title download. The reward textures are already stored.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.FORM.TWO_BUTTON,
				result,
				(int dlgResult) => {
					if (dlgResult == DialogManager.RETURN_YES)
					{
						RequestGachaTitleImg();
					}
					else
					{
						OnFinish ();
					}
				});
			return;
		}

		// The stored title is replaced only when at least one texture came back. A null or empty
		// array keeps the previous one.
		if (texList != null) {
			if (texList.Length > 0) {

				// 古い画像を破棄
				if( m_gachaConfirmDialogTitle != null ) {
					Utils.DestroyTexture( ref m_gachaConfirmDialogTitle );
				}

				m_gachaConfirmDialogTitle = texList[0];
			}
		}

		// The chain ends here when a title download was made.
		if( m_loadedMissionAction != null ) {
			m_loadedMissionAction();
			m_loadedMissionAction = null;
		}
	}

	/*========================================================================*/
	/*! 
		@brief	古い画像の解放
	*/
	/*========================================================================*/
	private void ReleaseOldTexture()
	{

		// Does nothing unless a previous set exists. After destroying it, the atlas manager drops
		// atlases with no references and Unity unloads unused assets.
		if( m_topRewardPrevTexList != null )
		{
			// 待避している古いテクスチャ達を破棄
			Utils.DestroyTexture( ref m_topRewardPrevTexList );

			AtlasBundleManager atlasBundleManager = EL_Singleton<AtlasBundleManager>.GetInstance();
			if( atlasBundleManager != null) { // nullい場合がある
				atlasBundleManager.DestroyAtlasTextureHavingNoReferenceCount();
			}

			Resources.UnloadUnusedAssets (); // メモリの解放
		}
	}

	/*========================================================================*/
	/*! 
		@brief	ミッションダイアログの起動
	*/
	/*========================================================================*/
	private void bootMissionDialog()
	{
		// isCreate is true only when the MissionWindow component is first fetched. The prefab is
		// instantiated once per manager and reused on each reload after a claim.
		bool isCreate = false;

		// ウィンドウを用意
		if(m_windowObj == null)
		{
			GameObject		windowObj	= (GameObject)Instantiate(Resources.Load("Prefabs/Mission/MissionWindow"));
			windowObj.transform.parent		= gameObject.transform;
			windowObj.transform.localPosition	= Vector3.zero;
			windowObj.transform.localScale		= Vector3.one;
			m_windowObj						= windowObj;
		}

		// ウィンドウスクリプトを取得
		if(m_window == null)
		{
			MissionWindow	tmpWindow		= m_windowObj.GetComponent<MissionWindow>();
			m_window						= tmpWindow;
			isCreate						= true;
		}

		// ウィンドウを初期化してアクティブにする
		m_window.initialize(m_topRewardTexList, m_missionCompList, m_missionIncompList, isCreate);
		m_window.SetOnClose(OnFinish);
		m_window.SetOnGetReward(OnGetReward);
		m_window.SetInputBlock(false);
		m_window.SetTapLegendButtonAct(m_onTapLegendButtonAct);

		m_state = State.IDLE;

	}
	
	/*========================================================================*/
	/*! 
		@brief	ミッションダイアログの終了
	*/
	/*========================================================================*/
	public void OnFinish()
	{
		// The end callback runs first and is cleared so it can fire only once. Then every texture
		// set this manager holds is destroyed, pending path downloads are cancelled, and the whole
		// object is destroyed.
		if( m_destroyAction != null )
		{
			m_destroyAction();
			m_destroyAction = null;
		}

		// 破棄時にテクスチャの破棄
		if (m_topRewardTexList != null) {
			Utils.DestroyTexture( ref m_topRewardTexList );
		}

		// 待避している古いテクスチャ達を破棄
		ReleaseOldTexture();
		
		if (m_gachaConfirmDialogTitle != null) {
			Utils.DestroyTexture( ref m_gachaConfirmDialogTitle );
		}

		// ネットの通信が終わっているはずなので念のため。
		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();

		Destroy( gameObject );
	}
	
	/*========================================================================*/
	/*! 
		@brief	報酬受け取りボタンが押されたか
	*/
	/*========================================================================*/
	public bool HasPushedRewardButton()
	{
		return m_hasPushedReceiveButton;
	}

	/*========================================================================*/
	/*! 
		@brief	ソフトウェアリセット..
	*/
	/*========================================================================*/
	public void SoftwareReset()
	{
		// これ以上動かないようにメニューの入力をブロック
		if (m_window != null) {
			m_window.SetInputBlock (true);
		}
		// Blocks both windows so nothing can be tapped during teardown. Clearing m_destroyAction
		// makes OnFinish skip the onEnd callback.
		SetJournalWindowInputBlock (true);

		// 破棄アクションは消しておいて中断する
		if( m_destroyAction != null )
		{
			m_destroyAction = null;
		}
		OnFinish();
	}

	/*========================================================================*/
	/*! 
		@brief	報酬受け取りイベント
	*/
	/*========================================================================*/
	private void OnGetReward(MissionWindow.MissionRewardData reward)
	{
		// Called by MissionWindow with the tapped entry. Only its id and type are used.
		StartRequestGetReward(reward.m_missionID, reward.m_type);
	}
	
	/*========================================================================*/
	/*! 
		@brief	ミッション報酬を受け取る
	*/
	/*========================================================================*/
	public void StartRequestGetReward(int missionID, Consts.PRESENT_TYPE _presentType)
	{
		// データリクエスト発行中は画面の操作を無効にしておく
		if(m_window != null)
		{
			m_window.SetInputBlock(true);
		}
		SetJournalWindowInputBlock (true);
		// Both windows stay blocked until the response arrives. The callback then unblocks them
		// before checking the result.
		NetworkRequestManager.GetInstance().requestMissionGetReward(missionID,
			(int result, int resultStatus, bool isNeedTabNetworkRequest) => {
				// データリクエスト発行中は画面の操作を無効にしておく
				if(m_window != null)
				{
					m_window.SetInputBlock(false);
				}

				SetJournalWindowInputBlock (false);
				// A network error skips the status dialog and flags. Yes repeats the same claim
				// with the same id and type.
				if (result < 0)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.FORM.TWO_BUTTON,
						result,
						(_result) => {
							if (_result == DialogManager.RETURN_YES)
							{
								StartRequestGetReward(missionID, _presentType);
							}
							else
							{
								OnFinish ();
							}
						});

					return;
				}

				string header		= null;
				string iMessage		= string.Empty;
				bool useRewardEffect = false;
				// Failures keep a null header. Any code outside the enum, including 0, shows the
				// expired message.
				switch( ((RewardResultStatus)resultStatus) )
				{
					case RewardResultStatus.FAILED_OVERDUE:
						iMessage = GameString.GetString("MISSION_GET_FAILED_EXPIRE");
						break;

					case RewardResultStatus.FAILED_FULLOFCARDS:
						iMessage = GameString.GetString("MISSION_GET_FAILED_FULL_CARDS");
						break;
						
					case RewardResultStatus.SUCCESS_DIRECTLY:
						header		= GameString.GetString("MISSION_CLEAR_DIALOG_TITLE");
						iMessage	= GameString.GetString("MISSION_CLEAR_DIALOG_MESSAGE_DIRECT");
						useRewardEffect = true;
						break;

					case RewardResultStatus.SUCCESS_BOX:
						header		= GameString.GetString("MISSION_CLEAR_DIALOG_TITLE");
						iMessage	= GameString.GetString("MISSION_CLEAR_DIALOG_MESSAGE");
						useRewardEffect = true;
						break;
					
					default:
						iMessage = GameString.GetString("MISSION_GET_FAILED_EXPIRE");
						break;
				}
							
				// Only a successful claim for which the server sets the flag marks the normal and
				// event tabs for refetch. It also tells the controller to refresh tab state before
				// the dialog shows.
				if(isNeedTabNetworkRequest)
				{
					if (useRewardEffect)
					{
						SetIsNeedTabNetworkRequest(true, Consts.MISSION_TYPE.NONE);

						// 成功ダイアログを出す前に現在のメニュー画面に反映しておく
						if(m_travelJournalCtrl != null)
						{
							m_travelJournalCtrl.SetIsNeedUpdateTabState(true);
						}
					}
				}

				// The coroutine shows the result and then reloads all mission data.
				StartCoroutine (ShowDialog(header, iMessage, useRewardEffect));

				// The event-point flag needs both an EVENT_POINT reward type and a successful
				// status.
				if(_presentType == Consts.PRESENT_TYPE.EVENT_POINT)
				{
					if (useRewardEffect)
					{
						m_hasReceivedEventPoint = true;
					}
				}

				m_hasPushedReceiveButton		= true;

			});
	}

	/// <summary>
	/// Polls once per frame until no dialog is open. It then plays the effect for successes, opens
	/// a one-button auto-destroying dialog and polls until it closes. After that it reloads through
	/// the same flow as Show, but with the default entry scene and area id.
	/// </summary>
	private IEnumerator ShowDialog(string header, string iMessage, bool useRewardEffect)
	{
		bool onClicked = false;
		while (true)
		{
			if (DialogManager.GetInstance().GetDialog() == null)
				break;

			yield return 0;
		}

		if (useRewardEffect)
		{
			// SEと演出を行う
			SoundManager.GetInstance().PlaySE(SoundManager.SE.GreetingAll);
			GameObject.Instantiate(Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));
		}
		
		// 報酬取得のお知らせ
		GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager.GetInstance().SetDialogInfo(DialogManager.FORM.ONE_BUTTON, header, iMessage);
		DialogManager.GetInstance().SetAutoDestroy(true);
		DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) =>
			{
				onClicked = true;
			});

		while (true)
		{
			if (onClicked) break;

			yield return 0;
		}
		
		if (m_isEnableTravelJournal)
		{
			StartLoadTravelJournalData(false, SetUpTravelJournalCtrl);
		}
		else
		{
			StartLoadMissionData(bootMissionDialog);
		}
		
		yield return 0;
	}

	/// <summary>
	/// The saved action runs at the end of whichever path continues below. The journal window is
	/// blocked until LoadTopRewardTextureComplete releases it.
	/// </summary>
	public void StartLoadTravelJournalData(bool ischangeTab, System.Action onLoaded, TravelJournalData.MissionEntryScene entryScene = TravelJournalData.MissionEntryScene.NONE, int currentAreaId = -1)
	{
		m_loadedMissionAction = onLoaded;
		SetJournalWindowInputBlock (true);

		// A tab flagged stale by a claim clears its flag and always requests fresh data, even when
		// switching tabs.
		if (IsNeedNetWorkRequestTab(m_missionType)) 
		{
			SetIsNeedTabNetworkRequest(false, m_missionType);

			NetworkRequestManager.GetInstance().RequestTravelJournalDataList(m_missionType, entryScene, currentAreaId);

		}
		else 
		{
			// 通常フローの場合はタブの切り替えはキャッシュを利用
			if (ischangeTab && IsUseCache() == true) 
			{
				return;
			}

			NetworkRequestManager.GetInstance().RequestTravelJournalDataList(m_missionType, entryScene, currentAreaId);
		}
	}

	/// <summary>
	/// Returns false without base journal data. NORMAL and WEEKLY re-split their cached missions
	/// because the split lists hold only one tab at a time. EVENT needs no split, since its image
	/// paths are read straight from the event data.
	/// </summary>
	private bool IsUseCache()
	{
		if (m_travelJournalData == null) { return false; }

		bool isUseCache = false;
		switch(m_missionType)
		{
		case Consts.MISSION_TYPE.NORMAL:
			if (m_journalNormalData != null)
			{
				isUseCache = true;

				// トップ報酬取得
				List<TravelJournalMissionData> missionList = m_journalNormalData.GetNormalMissionData();
				DivideJournalMissionList(missionList);
			}
			break;
		case Consts.MISSION_TYPE.EVENT:
			if (m_journalEventData != null)
			{
				isUseCache = true;
			}
			break;
		case Consts.MISSION_TYPE.WEEKLY:
			if (m_journalWeeklyData != null)
			{
				isUseCache = true;

				// トップ報酬取得
				List<TravelJournalMissionData> missionList = m_journalWeeklyData.GetWeeklyMissionData();
				DivideJournalMissionList(missionList);
			}
			break;
		}

		// テクスチャ取得通りスルー
		if (isUseCache)
		{
			// A side effect that callers depend on: when true, the texture chain has already
			// started, so the caller must not start another.
			LoadTopRewardTexture();
		}

		return isUseCache;
	}

	/// <summary>
	/// Continues the chain for the normal tab. The tab type is set before the image paths are
	/// chosen, so RegisterImagePath follows the response rather than the tab the user picked.
	/// </summary>
	public void LoadTravelJournalNormalDataComplete(int result, TravelJournalData journalData, TravelJournalNormalData NormalData)
	{
		if (result < 0)
		{
			LoadDataFailureProcess(result);
		}
		else
		{
			// タブ取得
			m_missionType = Consts.MISSION_TYPE.NORMAL;
			
			// 各タブで受けるデータが異なるのでタブ情報のみ更新
			SetTravelJournalData(journalData);

			m_journalNormalData = NormalData;

			// トップ報酬取得
			List<TravelJournalMissionData> missionList = m_journalNormalData.GetNormalMissionData();
			DivideJournalMissionList (missionList);

			// トップ報酬テクスチャ取得
			LoadTopRewardTexture ();
		}
	}

	/// <summary>
	/// The split lists are not touched, so they keep the previous tab's missions. The event paths
	/// come from m_journalEventData instead.
	/// </summary>
	public void LoadTravelJournalEventDataComplete(int result, TravelJournalData journalData, TravelJournalEventData eventData)
	{
		if (result < 0)
		{
			LoadDataFailureProcess(result);
		}
		else
		{
			// タブ取得
			m_missionType = Consts.MISSION_TYPE.EVENT;
			// 各タブで受けるデータが異なるのでタブ情報のみ更新
			SetTravelJournalData(journalData);

			m_journalEventData = eventData;

			// トップ報酬テクスチャ取得
			LoadTopRewardTexture ();
		}
	}

	/// <summary>
	/// Same as the normal tab, with WEEKLY paths capped at 12 missions.
	/// </summary>
	public void LoadTravelJournalWeeklyDataComplete(int result, TravelJournalData journalData, TravelJournalWeeklyData weeklyData)
	{
		if (result < 0)
		{
			LoadDataFailureProcess(result);
		}
		else
		{
			// タブ取得
			m_missionType = Consts.MISSION_TYPE.WEEKLY;
			// 各タブで受けるデータが異なるのでタブ情報のみ更新
			SetTravelJournalData(journalData);

			m_journalWeeklyData = weeklyData;

			// 週制ミッション完了確認
			List<TravelJournalMissionData> missionList = m_journalWeeklyData.GetWeeklyMissionData();
			DivideJournalMissionList (missionList);

			// トップ報酬テクスチャ取得
			LoadTopRewardTexture ();
		}
	}

	// ロード失敗時の処理
	public void LoadDataFailureProcess(int result)
	{
		// Yes retries with ischangeTab false and the default entry scene and area. It always
		// issues a request for the current tab and keeps the saved final step.
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.FORM.TWO_BUTTON,
			result,
			(_result) => {
				if (_result == DialogManager.RETURN_YES)
				{
					StartLoadTravelJournalData(false, m_loadedMissionAction);
				}
				else
				{
					OnFinish ();
				}
			});
	}

	/// <summary>
	/// The first call creates the controller under this object and initializes it only after the
	/// asset bundle is attached. A failed bundle closes the menu. Later calls re-initialize at once
	/// and reuse the attached bundle.
	/// </summary>
	private void SetUpTravelJournalCtrl()
	{
		if (m_journalCtrlObj == null)
		{
			// 生成はここで
			m_journalCtrlObj = new GameObject("TravelJournalController");
			m_journalCtrlObj.transform.parent = gameObject.transform;
			m_journalCtrlObj.transform.localPosition = Vector3.zero;
			m_journalCtrlObj.transform.localScale = Vector3.one;

			m_travelJournalCtrl = m_journalCtrlObj.AddComponent<TravelJournalController>();

			// スキン用データ取得と遷移先ミッションリスト作成完了時にMissionWindowのInitializeを呼び出す
			DownloadTravelJournalAssetBundle((bool isSuccess) =>
				{
					if (!isSuccess)
					{
						OnFinish();
						return;
					}

					// Cleared only on the first successful setup. GetIsNeedBookData then depends
					// on the controller's tab-update flag.
					m_isNeedBookData = false;

					m_travelJournalCtrl.Initialize(m_missionType);
					m_state = State.IDLE;
				});
		}
		else
		{
			m_travelJournalCtrl.Initialize(m_missionType);
			m_state = State.IDLE;
		}
	}

	// 遷移先と完了済み報酬でミッションリストを分ける
	private void DivideJournalMissionList(List<TravelJournalMissionData> missionList)
	{
		// Clearing first means a null or empty list leaves both lists empty.
		m_travelJournalMissionCompList.Clear ();
		m_travelJournalMissionIncompList.Clear ();

		if ((missionList == null) || (missionList.Count <= 0))
		{
			return;
		}

		for (int i = 0; i < missionList.Count; i++)
		{
			TravelJournalMissionData missionData = missionList [i];
			if (missionData.IsGotReward ())
			{
				m_travelJournalMissionCompList.Add (missionData);
			} 
			else
			{
				m_travelJournalMissionIncompList.Add (missionData);
			}
		}
	}

	/// <summary>
	/// NORMAL uses up to 20 unclaimed missions, EVENT walks all event items under a 20-image cap,
	/// and WEEKLY (and any other type) uses up to 12 unclaimed missions with an icon each.
	/// </summary>
	private List<string> RegisterImagePath()
	{
		List<string> texturePathList = new List<string>();
		switch (m_missionType)
		{
		case Consts.MISSION_TYPE.NORMAL:
			texturePathList = RegisterTopRewardImagePath (20);
			break;
		case Consts.MISSION_TYPE.EVENT:
			texturePathList = RegisterTopRewardAndBannerImagePath ();
			break;
		case Consts.MISSION_TYPE.WEEKLY:
			texturePathList = RegisterTopRewardAndIconImagePath (12);
			break;
		default:
			texturePathList = RegisterTopRewardAndIconImagePath (12);
			break;
		}

		return texturePathList;
	}

	/// <summary>
	/// Same selection as the plain flow: at most one path per mission, with card before image
	/// before stamp.
	/// </summary>
	private List<string> RegisterTopRewardImagePath(int listNum)
	{
		List<string> texturePathList = new List<string>();
		if (m_travelJournalMissionIncompList == null)
		{
			return texturePathList;
		}

		for (int i = 0; i < listNum; i++)
		{
			if (i >= m_travelJournalMissionIncompList.Count)
			{
				// 報酬が無くなったら抜ける
				break;
			}
			
			// 再報酬をバイナリファイルから取得
			TravelJournalMissionData topRewardData = m_travelJournalMissionIncompList[i];
			
			if (topRewardData.rewardCardData != null)
			{
				// カード
				string path = Utils.GetCardIconPath(topRewardData.rewardCardData.smallImg);
				texturePathList.Add(path);
			}
			else if (topRewardData.HasImage())
			{
				// 画像（アイコン画像）
				string tmp = Utils.GetMissionRewardIconPath(topRewardData.rewardImage);
				texturePathList.Add(tmp);
			}
			else if (topRewardData.HasShoutImage())
			{
				// スタンプ
				string path = Utils.GetStampShoutImagePath(topRewardData.shoutImage);
				texturePathList.Add(path);
			}
		}

		return texturePathList;
	}

	// 配列の順番注意！
	private List<string> RegisterTopRewardAndBannerImagePath()
	{
		// Order matters: for each event item its banner path comes first, then one path per
		// mission reward. imageCount counts every item and mission slot, even ones that add no
		// path. Example with three items of seven missions each: the third item's banner is
		// checked at count 16, its first three missions at 17 to 19, and its last four are
		// skipped.
		List<string> texturePathList = new List<string>();
		if (m_journalEventData == null)
		{
			return texturePathList;
		}

		List<EventMissionItemData> eventMissionDataList = m_journalEventData.GetEventMissionItemData ();
		if (eventMissionDataList == null)
		{
			return texturePathList;
		}

		// Rebuilt on each call. Names are added even past the 20-download cap, so these lists can
		// be longer than the downloaded set.
		if (m_bannerImageStrList != null)
		{
			m_bannerImageStrList.Clear ();
		}

		if (m_cardIconImageStrList != null)
		{
			m_cardIconImageStrList.Clear ();
		}

		int imageCount = 0;
		for (int i = 0; i < eventMissionDataList.Count; i++)
		{
			EventMissionItemData eventMissionData = eventMissionDataList [i];

			string bannerImageTitle = eventMissionData.eventBannerImage;
			if(!string.IsNullOrEmpty(bannerImageTitle))
			{
				// UI/event/banner/バナー画像
				string bannerImagePath = PathManager.GetInstance ().GetImagePath (bannerImageTitle, PathManager.ImageHeader.EVENT_BIGBANNER);
				if(imageCount < 20)
				{
					texturePathList.Add (bannerImagePath);
				}
				
				// EventMissionItemLayoutで使用するので保持しておく
				m_bannerImageStrList.Add(bannerImageTitle + ".png");
			}

			imageCount++;

			List <TravelJournalMissionData> missionData = eventMissionData.GetEventMissionData();
			for (int j = 0; j < missionData.Count; j++)
			{
				TravelJournalMissionData topRewardData = missionData [j];
				// A card with an empty smallImg adds nothing and does not fall through to the
				// image or stamp branches.
				if (topRewardData.rewardCardData != null)
				{
					string cardIconImageTitle = topRewardData.rewardCardData.smallImg;
					if(!string.IsNullOrEmpty(cardIconImageTitle))
					{
						// UI/card/file_name
						string cardIconImagePath = Utils.GetCardIconPath(cardIconImageTitle);
						if(imageCount < 20)
						{
							texturePathList.Add(cardIconImagePath);
						}
						
						// MissionItemLayoutで使用するので保持しておく
						m_cardIconImageStrList.Add(cardIconImageTitle + ".png");
					}
				}
				else if (topRewardData.HasImage())
				{
					string rewardImageTitle = topRewardData.rewardImage;
					if(!string.IsNullOrEmpty(rewardImageTitle))
					{
						// UI/get_icon/get_file_name
						string tmp = Utils.GetMissionRewardIconPath(rewardImageTitle);
						if(imageCount < 20)
						{
							texturePathList.Add(tmp);
						}

						// MissionItemLayoutで使用するので保持しておく
						m_cardIconImageStrList.Add(rewardImageTitle + ".png");
					}
				}
				else if (topRewardData.HasShoutImage())
				{
					// UI/stamp/shout_file_name
					string path = Utils.GetStampShoutImagePath(topRewardData.shoutImage);
					if(imageCount < 20)
					{
						texturePathList.Add(path);
					}

					// MissionItemLayoutで使用するので保持しておく
					m_cardIconImageStrList.Add(topRewardData.shoutImage + ".png");
				}

				imageCount++;
			}
		}

		return texturePathList;
	}

	// Header - Body
	private List<string> RegisterTopRewardAndIconImagePath(int listNum)
	{
		// Each mission can add two paths, the weekly icon and then its reward, so 12 missions can
		// give up to 24 textures.
		List<string> texturePathList = new List<string>();
		if (m_travelJournalMissionIncompList == null)
		{
			return texturePathList;
		}

		for (int i = 0; i < listNum; i++)
		{
			if (i >= m_travelJournalMissionIncompList.Count)
			{
				// 報酬が無くなったら抜ける
				break;
			}

			// 再報酬をバイナリファイルから取得
			TravelJournalMissionData topRewardData = m_travelJournalMissionIncompList[i];
			if (topRewardData == null)
			{
				continue;
			}

			// Missions reach the unclaimed list only when IsGotReward is false, so an icon path is
			// requested for each of them whatever weeklyIconImage holds.
			if (!string.IsNullOrEmpty (topRewardData.weeklyIconImage)
			   || !topRewardData.IsGotReward ())
			{
				// アイコン画像
				string weeklyIconImageTitle = PathManager.GetInstance ().GetImagePath (topRewardData.weeklyIconImage, PathManager.ImageHeader.WEEKLY_MISSION_ICON);
				texturePathList.Add (weeklyIconImageTitle);
			}
			
			if (topRewardData.rewardCardData != null)
			{
				// カード
				string path = Utils.GetCardIconPath(topRewardData.rewardCardData.smallImg);
				texturePathList.Add(path);
			}
			else if (topRewardData.HasImage())
			{
				// 画像（アイコン画像）
				string tmp = Utils.GetMissionRewardIconPath(topRewardData.rewardImage);
				texturePathList.Add(tmp);
			}
			else if (topRewardData.HasShoutImage())
			{
				// スタンプ
				string path = Utils.GetStampShoutImagePath(topRewardData.shoutImage);
				texturePathList.Add(path);
			}
		}

		return texturePathList;
	}

	// ミッションウィンドウの入力ブロック設定
	private void SetJournalWindowInputBlock(bool active)
	{
		// Does nothing until the controller and its window exist, so it is harmless during the
		// first load.
		if(m_travelJournalCtrl == null)
		{
			return;
		}

		TravelJournalWindow window = m_travelJournalCtrl.GetTravelJournalWindow ();
		if (window != null)
		{
			window.SetInputBlock (active);
		}
	}

	// 旅して世界を知ろうミッション専用のモデルデータに変更
	private void DownloadTravelJournalAssetBundle(System.Action<bool> onCompleted)
	{
		// Fails at once when there is no journal data or asset name. The caller then closes the
		// menu.
		if(m_travelJournalData == null)
		{
			if (onCompleted != null)
			{
				onCompleted (false);
			}
			return;
		}

		if(string.IsNullOrEmpty (m_travelJournalData.assetName))
		{
			if (onCompleted != null)
			{
				onCompleted (false);
			}
			return;
		}

		var loadList = new List<LoadCommand>();
		
		// The prefab name is "uip_" plus the asset name. After one empty load, "_low" is added.
		string prefabName = "uip_" + m_travelJournalData.assetName;
		if (JournalAssetBundleDownloadRetryCount > 0)
		{
			// Retryする場合は低容量の方をDownload
			prefabName = "uip_" + m_travelJournalData.assetName + JOURNAL_BOOK_LOW_SUFFIX;
		}
		loadList.Add(new LoadCommand(
			prefabName,
			m_travelJournalData.assetVer));
		
		// The loaded holders are disposed only after the prefab has been instantiated inside the
		// completion handler. Then the caller is told the outcome.
		ResourceManager.GetInstance().Load(loadList, (loadedResourceDictionary) =>
		                                   {
			OnDownloadTravelJournalAssetBundleCompleted(loadedResourceDictionary, (bool success) =>
			                                            {
				if (loadedResourceDictionary != null)
				{
					// ResourceManagerが保持しているResourceを解放させる
					foreach (ResourceHolder holder in loadedResourceDictionary.Values)
					{
						holder.Dispose();
					}
					loadedResourceDictionary = null;
				}

				// ダウンロード完了通知
				onCompleted(success);
			});
		});
	}
	
	// 旅して世界を知ろうミッション専用のモデルデータに変更が完了
	private void OnDownloadTravelJournalAssetBundleCompleted(Dictionary<string, ResourceHolder> loadedResourceList, System.Action<bool> onCompleted)
	{
		// An empty result triggers one retry with the low variant. A second empty result reports
		// failure, so at most two loads are made.
		if( loadedResourceList == null || loadedResourceList.Count <= 0 )
		{
			if (JournalAssetBundleDownloadRetryCount > 0)
			{
				// 失敗
				if (onCompleted != null)
				{
					onCompleted(false);
				}
			} 
			else
			{
				// Retry
				JournalAssetBundleDownloadRetryCount++;
				DownloadTravelJournalAssetBundle(onCompleted);
			}
			return;
		}
		
		// 成功
		string prefabName = "uip_" + m_travelJournalData.assetName;
		if (JournalAssetBundleDownloadRetryCount > 0)
		{
			// Retryする場合は低容量の方をDownload
			prefabName = "uip_" + m_travelJournalData.assetName + JOURNAL_BOOK_LOW_SUFFIX;
		}
		// Reset so the next setup starts with the full variant again.
		JournalAssetBundleDownloadRetryCount = 0;
		
		if( !loadedResourceList.ContainsKey(prefabName) )
		{
			// 失敗
			if (onCompleted != null)
			{
				onCompleted(false);
			}
			return;
		}
		
		ResourceHolder holder = loadedResourceList[prefabName];
		// The instance is parented under the controller object and registered with the controller,
		// which Initialize later uses.
		GameObject journalAssetObj = Instantiate(holder.Resource) as GameObject;
		if( journalAssetObj == null )
		{
			// 失敗
			if (onCompleted != null)
			{
				onCompleted(false);
			}
			return;
		}

		// An audio component is added and its volume adjusted right away.
		VoteResultEffAudioCtrl SECtrl = journalAssetObj.AddComponent<VoteResultEffAudioCtrl>();
		if (SECtrl != null)
		{
			SECtrl.AdjustVolume();
		}
		
		m_travelJournalCtrl.SetJournalAssetbundle(journalAssetObj);
		journalAssetObj.transform.parent = m_journalCtrlObj.transform;
		journalAssetObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		journalAssetObj.transform.localScale = Vector3.one;
		
		// 成功
		if (onCompleted != null)
		{
			onCompleted(true);
		}
	}
	
	// カードステータス画面を開く時に呼び出される
	public void ChangeObjSetActiveForCardStatusView(bool flag)
	{
		// Shows or hides the three tab objects, the journal window, the bundle's "Book" child and
		// the current tab's mission window. Without a controller it does nothing.
		if (m_travelJournalCtrl == null)
		{
			return;
		}

		if (m_travelJournalCtrl != null)
		{
			TravelJournalWindow window = m_travelJournalCtrl.GetTravelJournalWindow();
			if (window != null)
			{
				// ウィンドウは最初から非表示なので消してやらない
				// フォーカスタブ表示を非表示にすればミッションは良しとする
				if(window.GetNormalTabObj() != null)
				{
					window.GetNormalTabObj().SetActive(flag);
				}
				
				if(window.GetEventTabObj() != null)
				{
					window.GetEventTabObj().SetActive(flag);
				}

				if(window.GetWeeklyTabObj() != null)
				{
					window.GetWeeklyTabObj().SetActive(flag);
				}

				window.gameObject.SetActive(flag);
			}
			
			GameObject basebook = m_travelJournalCtrl.GetJournalAssetbundle();
			if (basebook != null)
			{
				GameObject book = basebook.FindChildWithAll("Book");
				if(book != null)
				{
					book.SetActive(flag);
				}
			}
		}

		switch(m_missionType)
		{
		case Consts.MISSION_TYPE.NORMAL:
			
			// Dialogの出現のSEを消させないようにするため、MissionWindowを消させない
			GameObject normalMissionObj = m_travelJournalCtrl.GetNormalMissionObj();
			// The path assumes the prefab was instantiated under its default "(Clone)" name.
			// Another name would make FindChild return null.
			GameObject normalMissionWindow = normalMissionObj.transform.FindChild("NormalMissionWindow(Clone)/Window").gameObject;
			normalMissionWindow.gameObject.SetActive(flag);
			break;

		case Consts.MISSION_TYPE.EVENT:
			
			// Dialogの出現のSEを消させないようにするため、MissionWindowを消させない
			GameObject eventMissionObj = m_travelJournalCtrl.GetEventMissionObj();
			GameObject eventMissionWindow = eventMissionObj.transform.FindChild("EventMissionWindow(Clone)/Window").gameObject;
			eventMissionWindow.gameObject.SetActive(flag);
			break;

		case Consts.MISSION_TYPE.WEEKLY:
			
			// Dialogの出現のSEを消させないようにするため、MissionWindowを消させない
			GameObject weeklyMissionObj = m_travelJournalCtrl.GetWeeklyMissionObj();
			GameObject weeklyMissionWindow = weeklyMissionObj.transform.FindChild("WeeklyMissionWindow(Clone)/Window").gameObject;
			weeklyMissionWindow.gameObject.SetActive(flag);
			break;
		}
	}

	public void StartRequestGetRewardTogether(List<TravelJournalMissionBase.JournalMissionData> missionIDs)
	{
		// データリクエスト発行中は画面の操作を無効にしておく
		if(m_window != null)
		{
			m_window.SetInputBlock(true);
		}

		SetJournalWindowInputBlock (true);

		// Both windows stay blocked until the bulk response arrives.
		NetworkRequestManager.GetInstance().requestMissionGetRewardTogether(missionIDs,
			(int result, List<int> resultStatusList) => {
				// データリクエスト発行中は画面の操作を無効にしておく
				if(m_window != null)
				{
					m_window.SetInputBlock(false);
				}
				
				SetJournalWindowInputBlock (false);
				// Yes repeats the same bulk request with the same list. Other answers close the
				// menu.
				if (result < 0)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.FORM.TWO_BUTTON,
						result,
						(_result) => {
							if (_result == DialogManager.RETURN_YES)
							{
								StartRequestGetRewardTogether(missionIDs);
							}
							else
							{
								OnFinish ();
							}
						});
					
					return;
				}

				string header		= null;
				string iMessage		= string.Empty;
				bool useRewardEffect = false;

				// messageは指定の仕方が分かれた
				if (resultStatusList == null || resultStatusList.Count <= 0)
				{
					// レスポンス内容なし
					iMessage = GameString.GetString("REWARD_NOT_FOUND");
				}

				// Any status above zero counts as received. For statuses [1, 2, -1] the count is
				// 2, which differs from 3, so REWARD_ERROR_MULTI is formatted with 2. For [1, 2]
				// REWARD_GET is formatted with 2.
				int getRewardCount = 0;
				for (int i = 0; resultStatusList != null && i < resultStatusList.Count; i++)
				{
					if (resultStatusList[i]  > 0)
					{
						getRewardCount++;
					}
				}

				// 全部失敗
				if (getRewardCount == 0)
				{
					iMessage = GameString.GetString("REWARD_ERROR_ALL");
				} 
				else if(getRewardCount > 0)
				{
					useRewardEffect = true;
					
					if( getRewardCount != resultStatusList.Count )
					{
						// 一部失敗
						iMessage = string.Format(GameString.GetString("REWARD_ERROR_MULTI"), getRewardCount);
					}
					else
					{
						// 全部成功
						iMessage = string.Format(GameString.GetString("REWARD_GET"), getRewardCount);
					}
				}
				
				// The header stays null, and no tab-refetch flags are set here, unlike the single
				// claim.
				StartCoroutine(ShowDialog(header, iMessage, useRewardEffect));
				
				// Looks at the requested mission types, not at each result. The flag is set when
				// any requested mission is EVENT_POINT and at least one claim succeeded.
				bool isReceivedEventPoint = CheckReceivedTargetPresent(missionIDs, Consts.PRESENT_TYPE.EVENT_POINT);
				if(isReceivedEventPoint)
				{
					if (useRewardEffect)
					{
						m_hasReceivedEventPoint = true;
					}
				}
				m_hasPushedReceiveButton		= true;
				
			});
	}

	// 報酬対象イベントがあるかどうか
	private bool CheckReceivedTargetPresent(List<TravelJournalMissionBase.JournalMissionData> missions, Consts.PRESENT_TYPE presentType)
	{
		// Null entries are skipped, and the first match returns true.
		foreach(TravelJournalMissionBase.JournalMissionData missionData in missions)
		{
			if(missionData == null)
			{
				continue;
			}

			if(missionData.m_type == presentType)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// true marks both the normal and event tabs, whatever type is given. false clears only the
	/// named tab, and WEEKLY or NONE change nothing.
	/// </summary>
	private void SetIsNeedTabNetworkRequest(bool flag, Consts.MISSION_TYPE missionType = Consts.MISSION_TYPE.NONE)
	{
		if (flag)
		{
			m_isNeedNormalTabNetworkRequest = true;
			m_isNeedEventTabNetworkRequest = true;
		} 
		else
		{
			switch(missionType)
			{
			case Consts.MISSION_TYPE.NORMAL:
				m_isNeedNormalTabNetworkRequest = false;
				break;
			case Consts.MISSION_TYPE.EVENT:
				m_isNeedEventTabNetworkRequest = false;
				break;
			}
		}
	}

	/// <summary>
	/// Only NORMAL and EVENT can be flagged stale. Every other type reports false.
	/// </summary>
	private bool IsNeedNetWorkRequestTab(Consts.MISSION_TYPE missionType)
	{
		switch(missionType)
		{
		case Consts.MISSION_TYPE.NORMAL:
			return m_isNeedNormalTabNetworkRequest;
		case Consts.MISSION_TYPE.EVENT:
			return m_isNeedEventTabNetworkRequest;
		default:
			return false;
		}
	}

	private bool GetIsNeedUpdateTabState()
	{
		if (m_travelJournalCtrl == null) { return false; }

		return m_travelJournalCtrl.GetIsNeedUpdateTabState(); 
	}

	/// <summary>
	/// The first response is kept whole. Later responses only copy the three tab states, and only
	/// while the controller asks for an update; otherwise the new journal data is dropped.
	/// </summary>
	private void SetTravelJournalData(TravelJournalData journalData)
	{
		if (m_travelJournalData == null)
		{
			m_travelJournalData = journalData;
		}
		else if (GetIsNeedUpdateTabState())
		{
			UpdateTabStateData (journalData);
		}
	}

	private void UpdateTabStateData(TravelJournalData journalData)
	{
		m_travelJournalData.normalTabState = journalData.normalTabState;
		m_travelJournalData.eventTabState = journalData.eventTabState;
		m_travelJournalData.weeklyTabState = journalData.weeklyTabState;
	}

	// 遷移先(jumpScreen)のタイプにより遷移ボタンのテキスト(textImage)と幅(widgethWidth)を変更する
	public enum JumpSceneType
	{
		/// <summary>
		/// Values follow declaration order from 0 and are matched against the int jumpScene.
		/// </summary>
		NONE,			// 一致するジャンプ先がない場合
		WORLD,
		AREA,
		EVENT_QUEST_AREA,
		EVENT_LIST,
		GUILD_MAIN,
		RAID_BATTLE,
		CARD_MAIN,
		GACHA_MAIN,
		FRIEND_MAIN,
		GOLD_DUNGEON,
		PRESENT_MAIN,
	}
	
	/// <summary>
	/// Each jump type picks a label sprite and a background width. NONE and any int outside the
	/// enum fall to the world label at the 5-character width.
	/// </summary>
	public void SetDestinationButtonTextAndWidth(int jumpScene, int jumpSubSceneType, ref GameObject destinationButton, ref exSprite textImage)
	{
		JumpSceneType jumpSceneType = (JumpSceneType)jumpScene;
		
		// The width goes on the exSpriteBorder of the passed button.
		exSpriteBorder back = destinationButton.GetComponent<exSpriteBorder>();
		
		switch(jumpSceneType)
		{
		case JumpSceneType.WORLD:
			Utils.ReplaceSpriteByName(textImage, WORD_GO_WORLD);
			back.width = MissionManager.DESTINATION_BUTTON_WIDTH_5_CHARACTERS;
			break;
		case JumpSceneType.AREA:
			Utils.ReplaceSpriteByName(textImage, WORD_GO_QUEST);
			back.width = MissionManager.DESTINATION_BUTTON_WIDTH_5_CHARACTERS;
			break;
		case JumpSceneType.EVENT_QUEST_AREA:
			if( jumpSubSceneType == MissionManager.MATERIAL_AREA_QUEST_ID )
			{
				Utils.ReplaceSpriteByName(textImage, WORD_GO_MATERIAL);
				back.width = MissionManager.DESTINATION_BUTTON_WIDTH_6_CHARACTERS;
			}
			else
			{
				Utils.ReplaceSpriteByName(textImage, WORD_GO_QUEST);
				back.width = MissionManager.DESTINATION_BUTTON_WIDTH_5_CHARACTERS;
			}
			break;
		case JumpSceneType.EVENT_LIST:
			Utils.ReplaceSpriteByName(textImage, WORD_GO_QUEST);
			back.width = MissionManager.DESTINATION_BUTTON_WIDTH_5_CHARACTERS;
			break;
		case JumpSceneType.GUILD_MAIN:
			Utils.ReplaceSpriteByName(textImage, WORD_GO_TOURNAMENT);
			back.width = MissionManager.DESTINATION_BUTTON_WIDTH_7_CHARACTERS;
			break;
		case JumpSceneType.RAID_BATTLE:
			Utils.ReplaceSpriteByName(textImage, WORD_GO_RAID_BATTLE);
			back.width = MissionManager.DESTINATION_BUTTON_WIDTH_6_CHARACTERS;
			break;
		case JumpSceneType.CARD_MAIN:
			Utils.ReplaceSpriteByName(textImage, WORD_GO_CARD);
			back.width = MissionManager.DESTINATION_BUTTON_WIDTH_6_CHARACTERS;
			break;
		case JumpSceneType.GACHA_MAIN:
			Utils.ReplaceSpriteByName(textImage, WORD_GO_GACHA);
			back.width = MissionManager.DESTINATION_BUTTON_WIDTH_6_CHARACTERS;
			break;
		case JumpSceneType.FRIEND_MAIN:
			Utils.ReplaceSpriteByName(textImage, WORD_GO_FRIEND);
			back.width = MissionManager.DESTINATION_BUTTON_WIDTH_7_CHARACTERS;
			break;
		case JumpSceneType.PRESENT_MAIN:
			Utils.ReplaceSpriteByName(textImage, WORD_GO_PRESENT);
			back.width = MissionManager.DESTINATION_BUTTON_WIDTH_8_CHARACTERS;
			break;
		case JumpSceneType.GOLD_DUNGEON:
			Utils.ReplaceSpriteByName(textImage, WORD_GO_GOLD_DUNGEON);
			back.width = MissionManager.DESTINATION_BUTTON_WIDTH_6_CHARACTERS;
			break;
		default:
			Utils.ReplaceSpriteByName(textImage, WORD_GO_WORLD);
			back.width = MissionManager.DESTINATION_BUTTON_WIDTH_5_CHARACTERS;
			break;
		}
	}
}
