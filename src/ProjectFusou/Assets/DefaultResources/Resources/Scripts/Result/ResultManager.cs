/*
 * Runs the quest result screen as a state machine kept in state. Setup calls fill the reward,
 * experience, submission and event fields; Update then leaves STATE_INIT once the master fade
 * ends. From there, iTween oncomplete callbacks (named by string) chain the steps: money,
 * experience with level-ups, level-up dialogs, event points, reward cards, roulette or added
 * message, reinforcement, and finally the OK button. A background tap finishes the running step by
 * calling that step's completion handler. OK runs Exit, which walks present and follow dialogs,
 * and OnQuestResultClosed then opens extra result prefabs or changes scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Every step transition goes through ChangeState. It swaps which of button_bg and button_ok
/// accepts input, so code that writes state directly (as the submission effect step in Update does)
/// skips that button toggle.
/// </summary>
public class ResultManager : EL_Singleton<ResultManager> {
	/// <summary>
	/// Callback type for ShowDialog. It runs once, when the queued OK dialog has closed.
	/// </summary>
	public delegate void OnShowDialogComplete();

	/// <summary>
	/// Half the spacing used by SwitchButton when there are only two buttons: OK goes to x = -75
	/// and retry to x = +75.
	/// </summary>
	private const float BUTTON_X_POS = 75f;

	/// <summary>
	/// Values stored in state. Update does per-frame work only for INIT, the two submission effect
	/// states and the two roulette states. Most of the other values only pick which branch
	/// OnBGPressed takes when the background is tapped.
	/// </summary>
	public const int STATE_INIT = 0;
	public const int STATE_MOVE_MONEY = 1;
	public const int STATE_COUNT_MONEY = 2;
	public const int STATE_MOVE_EXP = 3;
	public const int STATE_COUNT_EXP = 4;
	public const int STATE_MOVE_CARD = 5;
	public const int STATE_COUNT_CARD = 6;
	public const int STATE_MOVE_OK = 7;
	public const int STATE_IDLE = 8;								// idle
	public const int STATE_TUTORIAL = 9;							// tutorial
	public const int STATE_FOLLOW_DIALOG = 10;						// フォローユーザー登録
	public const int STATE_EXIT = 11;								// 終了処理中
	public const int STATE_LEVEL_UP = 12;							// レベルアップ文字表示中
	public const int STATE_DIALOG = 13;							// 各種ダイアログ表示中
	public const int STATE_RAID_RANKING = 14;							// レイドバトル順位ランキング
    public const int STATE_SUBMISSION_EFFECT_TOP = 15;             // サプミクリアを報酬後に始めて行うときのやつ
    public const int STATE_SUBMISSION_EFFECT_DISPLAY = 16;         // アイコン表示中
    public const int STATE_SUBMISSION_REWARD_DIALOG = 17;          // サプミ報酬獲得ダイアログ
    public const int STATE_MOVE_EV_DUNGEON_POINT = 18;             // ポイント演出へ遷移中
    public const int STATE_COUNT_EV_DUNGEON_POINT = 19;            // ポイント演出中
    public const int STATE_ROULETTE_CHANCE_LOADED = 20;        // ルーレットバンドル読み込み完了
    public const int STATE_ROULETTE_CHANCE_MAIN = 21;          // ルーレットチャンス実行中
    public const int STATE_REINFORCEMENT_DIALOG = 22;          // 救援ダイアログ表示中
    public const int STATE_REINFORCEMENT_WAIT = 23;            // 救援通信中
    public const int STATE_SPECIFIC_MESSAGE_DIALOG = 24;       // 固有メッセージダイアログ表示中

	/// <summary>
	/// Per-card stagger. Card i starts its animation after i * 0.2, and the waiting timer lasts
	/// card.Length * 0.2. With 7 cards the last one starts at 1.2 and OnCardCountComplete fires at
	/// 1.4.
	/// </summary>
	private const float CARD_RAG = 0.2f;

	/// <summary>
	/// The first row of reward cards sits this far below Line's local y. Each later row drops
	/// another 60.
	/// </summary>
	public const float REWARD_CARD_DISPLAY_OFFSETY = 50f;

	[SerializeField]
	private GameObject Line;
	[SerializeField]
	private GameObject Money;
	[SerializeField]
	private GameObject Exp;
	[SerializeField]
	private GameObject Card;
	[SerializeField]
	SysFontText questTitle;
	[SerializeField]
	SysFontText stageTitle;

	/// <summary>
	/// Reward payload from SetRewardData. It is replaced by an empty RewardData with an empty card
	/// list when null, so later reads of data.exp, data.money and data.cardDataList do not meet a
	/// null object.
	/// </summary>
	RewardData data;
	RewardCard[] card;
	/// <summary>
	/// One LevelData per level gained in this quest. level_count indexes into it, and its entries
	/// supply each next experience threshold.
	/// </summary>
	ArrayList levelUpList;
	[SerializeField]
	exSpriteFont exp;
	[SerializeField]
	exSpriteBorder expBar;
	[SerializeField]
	exSpriteFont expNext_Head;
	[SerializeField]
	exSpriteFont expNext;
	[SerializeField]
	GameObject bg;
	[SerializeField]
	exSpriteFont money;
	[SerializeField]
	GameObject m_bannerImage;
	// レイドサプミ達成表示
	[SerializeField]
	SubMissionClearIcon[] submissionClearIconList;
	/// <summary>
	/// Seconds spent in STATE_SUBMISSION_EFFECT_DISPLAY. Update moves on once it reaches 0.6.
	/// </summary>
	private float displayTime;
	//--- ギルドイベントポイント
	[SerializeField]
	GameObject 		m_eventPointObject;				//!< 獲得予定点数ルートオブジェクト
	[SerializeField]
	MeshRenderer 	m_eventIconRenderer;			//!< アイコンレンダラー
	[SerializeField]
	SysFontText 	m_textAddPoint;					//!< 付加点情報
	[SerializeField]
	SysFontText 	m_textAddPoint2;				//!< 加算点情報
	[SerializeField]
	SysFontText 	m_textOwnPointTitle;			//!< 所有点トータルタイトル
	[SerializeField]
	SysFontText 	m_textTotalPoint;				//!< トータル合計点数
	/// <summary>
	/// Amount added by this quest. The add-point counter runs from 0 up to this value.
	/// </summary>
	private int 	m_eventPointAchieved;			//!< 加算後の点数値
	/// <summary>
	/// Points owned before the quest. The total label shows this value plus the running count,
	/// capped at before + achieved.
	/// </summary>
	private int 	m_eventPointBefore;				//!< 加算前の点数値
	bool 			m_isExistEventPointMsg;			//!< 特定の文言を表示するかどうか
	bool 			m_isExistEventDungeonPoint;		//!< ギルドポイント演出が存在するか
	/// <summary>
	/// Suffix appended after the running number on m_textAddPoint2, both at setup (after "0") and
	/// on every count update.
	/// </summary>
	private string 	m_tempAddPoint2 = string.Empty;	//!< ...獲得点のみの文字列一時保存用

	private string m_unitName = string.Empty;		//!< 単位
	private string m_eventPointMsg = string.Empty;	//!< 特定の文言
	private string m_eventPictBookMsg = string.Empty;	//!< 図鑑特典メッセージ

	/// <summary>
	/// Cards listed by the picture-book present dialogs, five per dialog. It stays null when
	/// SetEventDungeonPictBookData got no list.
	/// </summary>
	List<EventPictBookResultData.EventPictBookCardResultData> m_eventPictBookCard = null;	//!< 貰えるキャラ表示用
	bool m_isExistEventPictBookResult;				//!< 図鑑リワード演出が存在するか

	/// <summary>
	/// Deck entries passed to SetTresureCards. cardObj holds one instantiated model per entry, at
	/// the same index.
	/// </summary>
	UserDeckData[] cards;
	GameObject[] cardObj;
	/// <summary>
	/// The level-up effect currently shown. LevelUp destroys the previous one before creating the
	/// next, and Exit destroys the last.
	/// </summary>
	GameObject levelUp;
	/// <summary>
	/// Experience fields. exp_old is the player's experience before the quest and is never changed
	/// after SetRewardData. exp_min and exp_max bound the level being filled. exp_add is the total
	/// gained. exp_tmp is the gained amount shown so far. exp_now = exp_old + exp_tmp.
	/// </summary>
	int exp_old;
	int exp_now;
	int exp_add;
	int exp_min;
	int exp_max;
	int exp_tmp;
	
	/// <summary>
	/// Set when Last_MaxExp is zero or below. The experience panel then shows the gain with a full
	/// bar and skips counting.
	/// </summary>
	bool m_IsMaxLevel;
	/// <summary>
	/// True when stamina was below maximum at Init. ShowLevelUpDialog adds the stamina-charge
	/// dialog only when this is set and at least one level was gained.
	/// </summary>
	bool m_isRecoveredStamina;

	bool _isExistClearPresent;		//!< クリアプレゼントの有無
	/// <summary>
	/// Stays -1 until SetRewardData copies data.clearNum. It is formatted into the clear present
	/// dialog text.
	/// </summary>
	int _clearNumForPresent = -1;	//!< クリアプレゼントの為の前回クリア数

	/// <summary>
	/// Money gained. The money counter runs from 0 to this value.
	/// </summary>
	int money_add;

	public int state;
	/// <summary>
	/// Number of levelUpList entries already used by LevelUp. UpdateExpParam stops triggering
	/// level-ups once it reaches levelUpList.Count.
	/// </summary>
	int level_count;

	/// <summary>
	/// Full width of the experience bar, taken in Initialize before any change. The bar width is
	/// this value times the filled fraction.
	/// </summary>
	float expGaugeWidthX;

	/// <summary>
	/// PvnResultFinal instance made in Exit. OnGuildEventResultOpen destroys it before building the
	/// guild event result.
	/// </summary>
	GameObject pvnResult;
	GameObject guildEvResult;
	GameObject m_defResult;

	// 表示オブジェクト
	[SerializeField]
	EX2D_Button button_bg;
	[SerializeField]
	EX2D_Button button_ok;
	[SerializeField]
	EX2D_Button button_retry;
	[SerializeField]
	EX2D_Button button_deckPost;
	[SerializeField]
	GameObject button_root;

	[SerializeField]
	RaidResultRanking m_raidRanking;

    // 各種クリア情報
    [SerializeField]
    GameObject button_clearInfo;
    /// <summary>
    /// Clear info dialog opened by OnClearInfoPressed. forceCloseClearInfoDialog uses it, and Init
    /// resets it to null.
    /// </summary>
    ResultClearInfo m_resultClearInfo;

	/// <summary>
	/// Defence point panel. Init builds it only for defenders that are not normal defenders;
	/// OnCompleteRankingClose shows it.
	/// </summary>
	RaidPointResult m_pointResult;

	/// <summary>
	/// サプミ演出情報
	/// </summary>
	private bool isExistSubmission                      = false;		// サプミ達成判定ボタン表示用
	/// <summary>
	/// Set by SetSubmissionResult when any submission counts as finished. It decides whether the
	/// submission reward dialog appears before the money step.
	/// </summary>
	private bool isAchieveSubmissionPrize               = false;		// サプミ達成判定報酬表示用

	/// <summary>
	/// Extra result objects (gallery and collection results) that DestroyExResultObject removes
	/// together.
	/// </summary>
	List<GameObject> m_exResultObjects = new List<GameObject>();
	private QuestData m_retryQuestData;
	/// <summary>
	/// Flags set by the shown* callbacks. Each one keeps OnQuestResultClosed from opening the same
	/// extra result again, so every return moves one step down its priority chain.
	/// </summary>
	private bool m_isShownScoreDialog;
	private bool m_isShownEventResult;
	private bool m_isShownPieceCollectResult;
	private bool m_isShownCollectionResult;
	// ルーレット拡張リザルト（上より低い優先度）
	private RouletteController m_rouletteCtrl;

	/// <summary>
	/// クリアデッキ投稿用ダイアログ表示座標
	/// </summary>
	private readonly Vector3 CLEARDECK_POST_DIALOG_POSITION = new Vector3(0, -79, -70);

	/// <summary>
	/// Returns -1 if SetRewardData has not run yet.
	/// </summary>
	public int GetClearNumForPresent() {
		return _clearNumForPresent;
	}

	/// <summary>
	/// Runs before any SetRewardData call changes expBar.width, so the stored width is the full
	/// gauge.
	/// </summary>
	protected override void Initialize(){
		expGaugeWidthX = this.expBar.width;
	}
	
	/// <summary>
	/// Resets to STATE_INIT and sends any quiz cheat count. For defenders it prepares the ranking
	/// and point panels. It also disables the retry and clear info buttons where they do not apply
	/// and lays out the bottom buttons.
	/// </summary>
	public void Init(){
		ChangeState(STATE_INIT);
		// The count is posted as the number followed by m_quizCheatStr, then both are cleared so a
		// later Init does not send it again.
		if(EL_Singleton<GameManager>.GetInstance().m_quizCheatCount > 0){
			EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.CHEAT_USER, EL_Singleton<GameManager>.GetInstance().m_quizCheatCount.ToString() + EL_Singleton<GameManager>.GetInstance().m_quizCheatStr);
			EL_Singleton<GameManager>.GetInstance().m_quizCheatCount = 0;
			EL_Singleton<GameManager>.GetInstance().m_quizCheatStr = string.Empty;
		}

        GameManager gmr = GameManager.I;
        // 防衛
        if( gmr.IsDefender() ) {
            if( m_raidRanking != null ) {
                m_raidRanking.Initialize();
                m_raidRanking.gameObject.SetActive( true );
                // The main result background stays hidden while the ranking is up.
                // OnPressSceneRankingOK turns it back on.
                bg.SetActive( false );
            }
            // 通常はポイント表示を生成しない
            if( gmr.IsNormalDefender() == false ) {
                // 防衛ポイント表示
                GameObject dfpref = (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/RaidBattle/DF_resultPt" ) );
                if( dfpref != null ) {
                    dfpref.transform.parent = this.transform;
                    Utils.InitTransform( dfpref.transform );
                    m_pointResult = dfpref.GetComponent<RaidPointResult>();
                    if( m_pointResult != null ) {
                        // The point panel calls OnPressSceneRankingOK when done, which restores bg
                        // and starts the money step.
                        m_pointResult.Initialize(OnPressSceneRankingOK, gmr.GetDefDamageRankingData());
                    }
                    // Kept hidden until OnCompleteRankingClose shows it after the ranking closes.
                    dfpref.SetActive(false);
                }
                else {
                    m_pointResult = null;
                }
            }
        }
        // リトライ状態であればここでリトライが可能
        QuestRetryData questRetryData = gmr.GetCurrentQuestRetryData();
		// Retry stays false unless retry data exists and both its canAgain flag and the limit
		// check pass.
		bool canRetry = false;
		var overWriteLimitType = gmr.GetOverWriteLimitType();
		if(questRetryData != null){
			canRetry = questRetryData.canAgain
			 && questRetryData.CanAgainLimitType(1, overWriteLimitType);
		}
		// 乱入のみボタン無効(ここで無効にしておくと、シーン遷移中にenableになるのを防げる)
		if(EL_Singleton<GameManager>.GetInstance().IsCoop2P()){
			
			// In resume mode the 2P result UI is not rebuilt here. Retry is turned off for 2P
			// either way.
			if(!EL_Singleton<Coop2PManager>.GetInstance().IsResumeMode){
			
				// ボス情報取得
				EL_Singleton<Coop2PManager>.GetInstance().GetCoop2PUI().SetEmotionMode(Coop2PShoutData.Type.RESULT_SHOUT_TOP);
				EL_Singleton<Coop2PManager>.GetInstance().InitializeCoop2PResultUI();
				EL_Singleton<Coop2PManager>.GetInstance().GetCoop2PTurnList().gameObject.SetActive(false);
			}
			
			// 基本オフにする。
			canRetry = false;
		}
		
		// The retry button is grayed out if any one of these holds: tournament, retryStatus other
		// than 1, a stage clear talk text present, or no retry allowed above.
		if(EL_Singleton<GameManager>.GetInstance().IsTournament()
		|| EL_Singleton<PlayersStatus>.GetInstance().retryStatus != 1
		|| !string.IsNullOrEmpty(EL_Singleton<GameManager>.GetInstance().GetStageClearTalkText())
		|| !canRetry){
			// リトライ状態じゃなければボタンを無効化する
			if(this.button_retry != null){
				Utils.SetButtonEnableWithGrayScale(this.button_retry);
			}
		}

        // 防衛の場合はクリアインフォボタン不要
        bool isProhibited = gmr.IsDefender() || gmr.IsNormalPvn();
        if( isProhibited ) {
            if( button_clearInfo != null ) {
                button_clearInfo.gameObject.SetActive( false );
            }
        }
        m_resultClearInfo = null;
               
        // Captured now, before any later change to stamina, for the level-up charge dialog.
        if(EL_Singleton<PlayersStatus>.GetInstance().StaminaView < EL_Singleton<PlayersStatus>.GetInstance().MaxStamina){
            m_isRecoveredStamina = true;
        }

        // 後付けされた前提のボタンなので、SerializeFieldを弄ったらUnityエディタ上でダメージ食らう。ぐぬぬ。
        SwitchButton();
	}

    /// <summary>
    /// Places the bottom buttons from OK's original y and z. With deck posting, OK sits at -128,
    /// retry at 0 and post at 128. Without it, OK sits at -75, retry at 75, and the post button is
    /// hidden.
    /// </summary>
    private void SwitchButton() {
        var canPost = CanPostClearDeck();
        var originBtnOkPos = button_ok.transform.localPosition;
        
        // ボタン３つ分内に配置
        if(canPost) {
            float y = originBtnOkPos.y;
            float z = originBtnOkPos.z;

            // リトライ
            this.button_retry.transform.localPosition = new Vector3(0, y, z);
            // OK
            this.button_ok.transform.localPosition = new Vector3(-128, y, z);
            // 投稿
            this.button_deckPost.transform.localPosition = new Vector3(128, y, z);
        } else {
            // 非表示でない => リトライを使える状態の時にはリトライの付随位置をセットする
            if( this.button_retry != null ) {
                // リトライ
                this.button_retry.transform.localPosition = new Vector3(BUTTON_X_POS, originBtnOkPos.y, originBtnOkPos.z);
                // OK
                this.button_ok.transform.localPosition = new Vector3(-BUTTON_X_POS, originBtnOkPos.y, originBtnOkPos.z);
                // 投稿
                if(this.button_deckPost != null) {
                    this.button_deckPost.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// クリアデッキ投稿可能かどうかの判定（システムで）
    /// </summary>
    /// <returns></returns>
    private bool CanPostClearDeck() {
        // Returns true only when every check below passes. The first failing check returns false.
        GameManager gmr = GameManager.I;
        PlayersStatus ps = PlayersStatus.I;

        if(gmr == null || ps == null) {
            return false;
        }
        // 特殊なクエストでは投稿できない
        if( gmr.IsDefender() || gmr.IsNormalPvn() || gmr.IsTournament() || gmr.IsCoop2P() ) {
            return false;
        }

        // コンティニューして投稿不可
        if(gmr.cacheContinueCnt > 0) {
            return false;
        }

        // resultデータなかったら投稿も隠す
        AdditionalResultUesrStatusData adData = gmr.GetAdditionalResultUesrStatusData();
        // A missing post button is treated like missing data, so SwitchButton never lays out three
        // buttons without one.
        if( adData == null || button_deckPost == null) {
            return false;
        }

        // 機能のオフはここで判定
        if(ps.clearDeckStatus != 1 || adData.clearDeckPostStatus != 1) {
            return false;
        }

        return true;
    }

	/// <summary>
	/// Stores the reward and level-up list, substituting empty ones for null, and sets the
	/// experience counters from the player's last values. It creates one RewardCard per card entry
	/// and parks each sliding panel at x = 550 so the move steps can slide them in to x = 0.
	/// </summary>
	public void SetRewardData(RewardData _reward, RewardAdData _adData, ArrayList _list){
		data = _reward;
		levelUpList = _list;
		
		if(data == null){
			data = new RewardData();
			data.cardDataList = new ArrayList();
		}
		
		if(levelUpList == null){
			levelUpList = new ArrayList();
		}
		
		PlayersStatus p = EL_Singleton<PlayersStatus>.GetInstance();
		
		level_count = 0;
		exp_old = p.Last_Exp;
		exp_now = exp_old;
		exp_min = p.Last_NowLevelStartExp;
		exp_max = p.Last_MaxExp;
		exp_add = data.exp;
		exp_tmp = 0;
		// Draws the starting bar. For exp_min 100, exp_max 200, exp_old 150: exp_tmp = 0, exp_now
		// = 150, and the bar is 50 / 100 of full width.
		UpdateExpParam(0);
		money_add = data.money;
		money.text = 0.ToString(); money.Commit();
		GameManager m = EL_Singleton<GameManager>.GetInstance();
		
		Vector3 pos = Line.transform.localPosition;
		float y = pos.y - REWARD_CARD_DISPLAY_OFFSETY;
		UnityEngine.Object prefabCard = Resources.Load("Prefabs/Result/RewardCard");
		Texture2D[] texs = m.GetResultCardTextures();
		
		// Array length follows the card list. The loop stops at the first null CardData, leaving
		// that slot and later ones unset.
		card = new RewardCard[data.cardDataList.Count];
		for(int i = 0;i < card.Length;i++){
			// An exception while building one card is caught, and the loop goes on with the next
			// index.
			try{
				CardData cardData = (CardData)data.cardDataList[i];
				if(cardData == null){
					break;
				}
				// Five cards per row, 75 apart starting at x = -150, rows 60 apart. Card 7 sits in
				// column 2 of row 1: x = 0, y = row y - 60.
				Vector3 cardPos = new Vector3(-150 + (i % 5) * 75, y - (i / 5) * 60, -10);
				card[i] = ((GameObject)Instantiate(prefabCard)).GetComponent<RewardCard>();
				card[i].IsTreasure = (bool)data.treasureList[i];
				// Each card's small texture comes from the result texture array at the same index.
				cardData.smallTexture = texs[i];
				card[i].SetCardData(cardData);
				card[i].transform.parent = bg.transform;
				card[i].transform.localPosition = cardPos;
			}catch(System.Exception){
			}
		}
		
		// Off-screen start position. MoneyMove, OnMoneyCountComplete, RequestMoveCardTitle and
		// StartMoveOK slide these to x = 0.
		Money.transform.localPosition = new Vector3(550, Money.transform.localPosition.y, Money.transform.localPosition.z);
		Exp.transform.localPosition = new Vector3(550, Exp.transform.localPosition.y, Exp.transform.localPosition.z);
		this.Card.transform.localPosition = new Vector3(550, this.Card.transform.localPosition.y, this.Card.transform.localPosition.z);
		button_root.transform.localPosition = new Vector3(550, button_root.transform.localPosition.y, button_root.transform.localPosition.z);
		// Only an active clear info button is parked. OnMoneyCountComplete slides it back under
		// the same condition.
		if( this.button_clearInfo != null
		 && this.button_clearInfo.activeSelf) {
			button_clearInfo.transform.localPosition = new Vector3(550, button_clearInfo.transform.localPosition.y,button_clearInfo.transform.localPosition.z);
		}

		//--- 獲得予定点割り当て
		if( m_eventPointObject != null ) {
			Vector3 ep = m_eventPointObject.transform.localPosition;
			ep.x = 550;
			m_eventPointObject.transform.localPosition = ep;
		}
		
		// At max level the counters are overwritten right after UpdateExpParam: the label shows
		// the full gain, the next-level text shows the max message, and the bar is full.
		m_IsMaxLevel = exp_max <= 0;
		if(m_IsMaxLevel){
			exp.text = exp_add.ToString();
			exp.Commit();
			this.expNext_Head.gameObject.SetActive(false);
			this.expNext.text = GameString.GetString("RESULT_MAX_LEVEL");
			this.expNext.Commit();
			this.expBar.width = this.expGaugeWidthX;
			this.expBar.Commit();
		}
		
		_isExistClearPresent = data.isExistClearPresent;
		_clearNumForPresent = data.clearNum;
		
		// The banner shows but stays untouchable until OnOKMoveComplete enables it. Its texture
		// comes from GameManager's ad image, not from _adData.
		if(_adData != null){
			m_bannerImage.SetActive(true);
			m_bannerImage.GetComponent<EX2D_Button>().ButtonEnable = false;
			m_bannerImage.renderer.material.mainTexture = m.GetResultAdImage().m_bannerImg;
		}else{
			m_bannerImage.SetActive(false);
		}
	}

	/// <summary>
	/// 通常サプミ実行結果をセット
	/// </summary>
	/// <param name="questData">クエスト情報</param>
	/// <param name="smRecvData">通常サブミのステータス</param>
	public void SetSubmissionResult(QuestData questData, SubmissionReceiveData smRecvData) {
		// Does nothing when the quest has no submissions. Otherwise it starts one icon per
		// submission.
		isExistSubmission = questData.isExistSubMission;
		if( !isExistSubmission ) {
			return;
		}
		SubMissionData[] subDatas = questData.subMissionDataList;
		int count = 0;

		for(int i = 0, max = subDatas.Length; i < max; i++ ) {
			SubMissionData subData = subDatas[i];
			// A submission counts as finished when its received status differs from the quest
			// data's clearFlag.
			bool isFin = ( smRecvData.GetStatusByIndex( i ) != subData.clearFlag );

            // Icons are matched to submissions by index, so the list needs at least as many icons
            // as subMissionDataList has entries.
            SubMissionClearIcon sub = submissionClearIconList[i];
			// count is the number of finished submissions before this one. Finished icons receive
			// 0, 1, 2 in order.
			sub.Initialize( subData, isFin, i, count );
			if( isFin ) {
				isAchieveSubmissionPrize = true;
				count++;
			}
		}
	}

	/// <summary>
	/// Fills the event point panel with starting values and sets m_isExistEventDungeonPoint. That
	/// flag makes OnShowLevelUpDialogComplete slide this panel in before the cards.
	/// </summary>
	public void SetEventDungeonPointData( EvDungeonPointData evDungeonData ) {
		m_eventPointBefore    = evDungeonData.beforePoint;
		m_eventPointAchieved  = evDungeonData.achievedPoint;
		m_tempAddPoint2       = evDungeonData.addPointText2;							// 文字列一時保存
		(this.m_textAddPoint2).Text = "0" + evDungeonData.addPointText2;				// 文字列初期化
		(this.m_textAddPoint).Text = evDungeonData.addPointText;						// 文字列初期化（何も足す事はない）
		(this.m_textTotalPoint).Text = evDungeonData.beforePoint.ToString() + evDungeonData.pointUnitName;	// 文字列初期化
		m_unitName               = evDungeonData.pointUnitName;							// キープ
		string posstr = GameString.GetString( "POSSESSION" );							// 所有交換ポイント数
		(this.m_textOwnPointTitle).Text = posstr + evDungeonData.ownPointTitle;
		// The icon texture is replaced only when one is supplied.
		if( evDungeonData.texturePointImage != null ) {
			this.m_eventIconRenderer.material.mainTexture = evDungeonData.texturePointImage;
		}
		// OnOKPressed shows this message before Exit only when the flag is set and the text is not
		// empty.
		this.m_isExistEventPointMsg = evDungeonData.usePointDialog;						// 特定の文言を使用するかどうか
		this.m_eventPointMsg        = evDungeonData.pointDialogText;					// 特定の文言
		m_isExistEventDungeonPoint = true;
	}

	/// <summary>
	/// A null card list clears the flag, so Exit skips the picture-book dialogs. Otherwise the list
	/// is copied with the dialog header.
	/// </summary>
	public void SetEventDungeonPictBookData( EventPictBookResultData evPictBookData ) {
		if( evPictBookData.collectingCardList == null ) {
			m_isExistEventPictBookResult = false;
			return;
		}
		m_eventPictBookMsg = evPictBookData.dialogMsg;
		m_eventPictBookCard = new List<EventPictBookResultData.EventPictBookCardResultData>();
		m_eventPictBookCard.AddRange(evPictBookData.collectingCardList);
		m_isExistEventPictBookResult = true;
	}

	/// <summary>
	/// Makes one model per deck entry, five per row: x starts at -100 and steps by 30, rows move up
	/// by 30. An exception on one entry is caught and the loop continues.
	/// </summary>
	public void SetTresureCards(UserDeckData[] _cards){
		cards = _cards;
		
		cardObj = new GameObject[cards.Length];
		for(int i = 0;i < cardObj.Length;i++){
			try{
				cardObj[i] = (GameObject)Instantiate(Resources.Load("Prefabs/Models/ita"));
				cardObj[i].transform.parent = this.transform;
				cardObj[i].transform.localPosition = new Vector3(-100 + (i % 5) * 30, -100 + (i / 5) * 30, -10);
				cardObj[i].transform.localScale = new Vector3(1, 1, 1);
				cardObj[i].renderer.material.mainTexture = cards[i].smallTexture;
			}catch(System.Exception){
			}
		}
	}

	/// <summary>
	/// A null stage title shows as empty text.
	/// </summary>
	public void SetResultInfo(string _qTitle, string _sTitle){
		questTitle.Text = _qTitle;
		
		if(_sTitle == null){
			stageTitle.Text = string.Empty;
		}else{
			stageTitle.Text = _sTitle;
		}
	}
	
	/// <summary>
	/// Per-frame work exists only for the start of the sequence, the submission effect wait and the
	/// roulette hand-off. The other steps run from iTween callbacks and dialog delegates.
	/// </summary>
	void Update(){
		switch(state){
		case STATE_INIT:
			// Nothing starts until the master fade has finished.
			if(!EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)){
				if(EL_Singleton<GameManager>.GetInstance().IsDefender()){
					RankingMove();
					break;
				}
				if(EL_Singleton<GameManager>.GetInstance().IsCoop2P()){
					// While the 2P result dialog is not closed, ShowResultDialog is called on
					// every frame. The sequence begins only once it reports closed.
					if(!EL_Singleton<Coop2PManager>.GetInstance().IsResultDialogClosed()){
						EL_Singleton<Coop2PManager>.GetInstance().ShowResultDialog();
					}else{
						if(this.isExistSubmission){
							this.RequestSubmissionEffect();
						}else{
							MoneyMove();
						}
					}
				}else{
					if(this.isExistSubmission){
						this.RequestSubmissionEffect();
					}else{
						MoneyMove();
					}
				}
			}
			break;
        case STATE_SUBMISSION_EFFECT_TOP: {
            // Waits until every clear icon reports finished. With an empty icon list it moves on
            // at once.
            bool allisOk = true;
            foreach( var sub in submissionClearIconList ) {
                if( ! sub.isFinished ) {
                    allisOk = false;
                }
            }
            if( allisOk ) {
                displayTime = 0;
                // Assigned directly, so ChangeState's button toggle is not run for this state.
                state = STATE_SUBMISSION_EFFECT_DISPLAY;
            }
            break;
        }
        case STATE_SUBMISSION_EFFECT_DISPLAY: {
            var dTime = Time.deltaTime;
            displayTime += dTime;
            if( displayTime >= 0.6f ) {
                // ChangeState comes first so this branch runs only once. The dialog's close
                // callback then starts the money step.
                if( isAchieveSubmissionPrize ) {
                    ChangeState( STATE_SUBMISSION_REWARD_DIALOG );
			        string msg = GameString.GetString( "SUBMISSION_REWARD_CONFIRM_RESULT" );
                    StartCoroutine( ShowDialog( msg, OnCompleteSubmissionPrizeClose ) );
                    PlayRewardParticle();
			        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2);
                }
                else {
                    // With no prize the money step starts right away, and it changes state, so
                    // this branch does not repeat.
                    OnCompleteSubmissionPrizeClose();
                }
            }
            break;
        }
		case STATE_MOVE_MONEY:
			break;
		case STATE_COUNT_MONEY:
			break;
		case STATE_MOVE_EXP:
			break;
		case STATE_COUNT_EXP:
			break;
		case STATE_MOVE_CARD:
			break;
		case STATE_COUNT_CARD:
			break;
		case STATE_MOVE_OK:
			break;
		case STATE_IDLE:
			break;
		case STATE_TUTORIAL:
			break;
		case STATE_FOLLOW_DIALOG:
			break;
		case STATE_EXIT:
			break;
		case STATE_LEVEL_UP:
			break;
		case STATE_DIALOG:
			break;
        case STATE_ROULETTE_CHANCE_LOADED:
            // If Exec reports false, the roulette is skipped and the sequence goes on to the added
            // message check.
            if( m_rouletteCtrl.Exec() ) {
                ChangeState( STATE_ROULETTE_CHANCE_MAIN );
            }
            else {
                CheckExistDialogBeforeQuestFinish();
            }
            break;
        case STATE_ROULETTE_CHANCE_MAIN:
            if( m_rouletteCtrl.IsEnd ) {
                FaderManager fader = EL_Singleton<FaderManager>.GetInstance();
                // Once the roulette ends, the mask fades in. Only after that is the controller
                // removed and the sequence continued.
                fader.FadeIn(FaderManager.TYPE.MASKING_MENU, 0.3f, Color.black, () => {
                    Destroy( m_rouletteCtrl );
                    CheckExistDialogBeforeQuestFinish();
                });
            }
            break;
        case STATE_REINFORCEMENT_DIALOG:
            break;
        case STATE_REINFORCEMENT_WAIT:
            break;
        case STATE_SPECIFIC_MESSAGE_DIALOG:
            break;
		}
	}

	/// <summary>
	/// Clears the mission, submission status and submission JSON held by GameManager when this
	/// screen is destroyed.
	/// </summary>
	void OnDestroy() {
		GameManager gmr = EL_Singleton<GameManager>.GetInstance();
		if( gmr == null ) {
			return;
		}
		if( gmr.missionStatusJson != null ) {
			gmr.missionStatusJson = null;
		}
		if( gmr.subMissionStatusJson != null ) {
			gmr.subMissionStatusJson = null;
		}
		if( gmr.subMissionJson != null ) {
			gmr.subMissionJson = null;
		}
	}

	void OnCompleteSubmissionPrizeClose() {
		// サプミリザルト完了時、お金のカウントへ遷移
		MoneyMove();
	}
	/// <summary>
	/// Ranking input arrives through the button handlers below. Each one ends in
	/// OnCompleteRankingClose.
	/// </summary>
	void RankingMove(){
		ChangeState(STATE_RAID_RANKING);
	}
	/// <summary>
	/// All three ranking buttons pass the quest title and the same close callback to the ranking
	/// panel.
	/// </summary>
	void OnRankingOKPressed(EX2D_Button button){
		m_raidRanking.OnPressedOK( questTitle.Text, OnCompleteRankingClose );
	}
	void OnPressedRematchRequest(EX2D_Button button){
		m_raidRanking.OnPressedRematchRequest( questTitle.Text, OnCompleteRankingClose );
	}
	void OnPressedRematchAgree(EX2D_Button button){
		m_raidRanking.OnPressedRematchAgree( questTitle.Text, OnCompleteRankingClose );
	}
	/// <summary>
	/// Normal defenders go straight back to the main result. Others see the defence point panel
	/// first, and its callback later does the same.
	/// </summary>
	void OnCompleteRankingClose(){
        // 通常防衛でなければ防衛ポイント表示
        m_raidRanking.CloseRankingShout();
        m_raidRanking.gameObject.SetActive(false);
        if( GameManager.I.IsNormalDefender()) {
            OnPressSceneRankingOK();
        }
        else {
            m_pointResult.gameObject.SetActive( true );
            m_pointResult.show();
        }
	}

	/// <summary>
	/// The point panel exists only for non-normal defenders, so only they destroy it here.
	/// </summary>
	void OnPressSceneRankingOK() {
        GameManager gmr = GameManager.I;
        if( gmr.IsNormalDefender() == false ) {
            m_pointResult.gameObject.SetActive(false);
            m_pointResult.Destroy();
        }
        
        bg.SetActive(true);
		MoneyMove();
	}
	

	/// <summary>
	/// First step of the main sequence: slide the money panel in over 0.5, then start counting.
	/// </summary>
	void MoneyMove(){
		ChangeState(STATE_MOVE_MONEY);
		iTween.MoveTo(this.Money.gameObject, iTween.Hash(
			"x", 0,
			"time", 0.5f,
			"oncomplete", "OnMoneyMoveComplete",
			"oncompletetarget", this.gameObject
		));
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move);
	}
	void OnMoneyMoveComplete(){
		ChangeState(STATE_COUNT_MONEY);
		// Counting lasts money_add * 0.003, capped at 5. 1000 money takes 3; 2000 would take 6 and
		// is capped to 5.
		iTween.ValueTo(this.Money.gameObject, iTween.Hash(
			"from", 0,
			"to", money_add,
			"time", Mathf.Min(money_add * 0.003f, 5),
			"onupdate", "OnMoneyCountUpdate",
			"onupdatetarget", this.gameObject,
			"oncomplete", "OnMoneyCountComplete",
			"oncompletetarget", this.gameObject
		));
	}
	/// <summary>
	/// iTween passes a float; it is truncated to an int for the label.
	/// </summary>
	void OnMoneyCountUpdate(float _val){
		money.text = (int)_val + string.Empty; money.Commit();
	}
	/// <summary>
	/// Slides in the experience panel, with the clear info button alongside it when active.
	/// </summary>
	void OnMoneyCountComplete(){
		ChangeState(STATE_MOVE_EXP);
		//経験値を表示させるようにする
		if(this.button_clearInfo != null
		  && this.button_clearInfo.activeSelf) {
			iTween.MoveTo(this.button_clearInfo, iTween.Hash(
				"x", 0,
				"time", 0.5f
			));
		}
		iTween.MoveTo(this.Exp.gameObject, iTween.Hash(
			"x", 0,
			"time", 0.5f,
			"oncomplete", "OnExpMoveComplete",
			"oncompletetarget", this.gameObject
		));
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move);
	}
	/// <summary>
	/// At max level the counting step is skipped and the level-up dialogs follow at once.
	/// </summary>
	void OnExpMoveComplete(){
		if(m_IsMaxLevel){
			OnExpComplete();
		}else{
			ResumeExpCount();	
		}
	}
	
	/// <summary>
	/// Counts from exp_tmp, so after a level-up the counter continues where it stopped. Each run
	/// lasts exp_add * 0.01, capped at 5; 300 experience takes 3.
	/// </summary>
	void ResumeExpCount(){
		ChangeState(STATE_COUNT_EXP);
		iTween.ValueTo(this.Exp.gameObject, iTween.Hash(
			"from", exp_tmp,
			"to", exp_add,
			"time", Mathf.Min(exp_add * 0.01f, 5),
			"onupdate", "OnExpUpdate",
			"onupdatetarget", this.gameObject,
			"oncomplete", "OnExpComplete",
			"oncompletetarget", this.gameObject
		));
	}
	
	/// <summary>
	/// iTween passes a float; it goes straight to UpdateExpParam.
	/// </summary>
	void OnExpUpdate(float _val){
		UpdateExpParam(_val);
	}
	
	/// <summary>
	/// Returns true when this update reached the current threshold and started a level-up.
	/// OnBGPressed uses that to decide whether counting is finished.
	/// </summary>
	bool UpdateExpParam(float _val){
		// The shown gain is capped at the current threshold. With exp_old 150, exp_max 200 and a
		// value of 80, exp_tmp becomes 50 and exp_now 200. After a level-up raises exp_max to 350,
		// the same 80 gives exp_now 230.
		exp_tmp = Mathf.Min((int)_val, exp_max - exp_old);
		exp_now = exp_old + exp_tmp;
		bool isLvUp = false;
		if(exp_now >= exp_max){
			// With no unused levelUpList entries left, reaching exp_max does not start another
			// level-up.
			if(level_count < levelUpList.Count){
				isLvUp = true;
				level_count++;
				LevelUp();
			}
		}
		exp.text = exp_tmp.ToString(); exp.Commit();
		expNext.text = (exp_max - exp_now).ToString(); expNext.Commit();
		float dif = exp_now - exp_min;
		// Max(1) keeps the division defined when both bounds are equal. With exp_min 100, exp_max
		// 200 and exp_now 150, the bar is half width.
		float small = Mathf.Max(1, exp_max - exp_min);
		expBar.width = this.expGaugeWidthX * dif / small; expBar.Commit();
		return isLvUp;
	}
	
	/// <summary>
	/// Counting is complete, so the level-up bonus dialogs come next.
	/// </summary>
	void OnExpComplete(){
		ShowLevelUpDialog();
	}
	
	/// <summary>
	/// Stops the experience count, shows a new level-up effect and jingle, then waits 2 before
	/// OnLevelUpComplete resumes counting.
	/// </summary>
	void LevelUp(){
		ChangeState(STATE_LEVEL_UP);
		iTween.Stop(this.Exp.gameObject);
		Destroy(levelUp);
		levelUp = (GameObject)Instantiate(Resources.Load("Prefabs/Result/LevelUp"));
		levelUp.transform.parent = this.transform;
		levelUp.transform.localPosition = new Vector3(0, 0, -100);
		levelUp.animation.Play();
		EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.LevelUp,false);
		
		// A ValueTo on this object serves as a 2-second timer. Its update is a no-op name, and the
		// completion goes to this object.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"time", 2,
			"onupdate", "dummy",
			"oncomplete", "OnLevelUpComplete"
		));
	}
	
	/// <summary>
	/// The next level starts where the last one ended. Its threshold is the next list entry, or the
	/// player's current MaxExp after the last entry. With two levels gained, the first call reads
	/// levelUpList[1] and the second reads MaxExp.
	/// </summary>
	void OnLevelUpComplete(){
		exp_min = exp_max;
		exp_max = (level_count >= levelUpList.Count) ? EL_Singleton<PlayersStatus>.GetInstance().MaxExp : ((LevelData)levelUpList[level_count]).exp;
		ResumeExpCount();
	}
	
	/// <summary>
	/// Sums the stamina, deck cost and follow bonuses over all levels gained and queues one dialog
	/// for each bonus above zero.
	/// </summary>
	void ShowLevelUpDialog(){
		ChangeState(STATE_DIALOG);

		int addBaseAction = 0;
		int addRoomTotalCost = 0;
		int addFollow = 0;
		for(int i = 0;i < levelUpList.Count;i++){
			LevelData data = (LevelData)levelUpList[i];
			addBaseAction += data.addBaseAction;
			addRoomTotalCost += data.addDeckCostMax;
			addFollow += data.addFollowMax;
		}
		if(addBaseAction > 0){
			string str = String.Format(GameString.GetString("RESULT_LVUP_STAMINA"), addBaseAction);
			StartCoroutine( this.ShowDialog(str, null) );
		}
		if(addRoomTotalCost > 0){
			string str = String.Format(GameString.GetString("RESULT_LVUP_DECK_COST"), addRoomTotalCost);
			StartCoroutine( this.ShowDialog(str, null) );
		}
		if(addFollow > 0){
			string str = String.Format(GameString.GetString("RESULT_LVUP_FOLLOW"), addFollow);
			StartCoroutine( this.ShowDialog(str, null) );
		}
	
		// Only this charge dialog carries the completion callback. Without it the sequence
		// continues right away, and the queued bonus dialogs still open one after another.
		if(levelUpList.Count > 0 && m_isRecoveredStamina){
			StartCoroutine( this.ShowDialog(GameString.GetString("RESULT_LVUP_CHARGE"), OnShowLevelUpDialogComplete) );
		}else{
			OnShowLevelUpDialogComplete();
		}
	}

	/// <summary>
	/// Waits until no dialog is open, then opens an OK dialog with the message and waits for it to
	/// close. This lets several calls queue up in the order they were started.
	/// </summary>
	private IEnumerator ShowDialog(string iMessage, OnShowDialogComplete oncomplete = null) {
		bool onClicked = false;

        //--- ここね（恒久的にコレをかましとく必要あるっぽ）
        while( true ) {
            // Polls once per yield. WaitForSeconds(0) lets other code run before the next check.
            if( EL_Singleton<DialogManager>.GetInstance().GetDialog() == null ) {
                break;
            }
            yield return new WaitForSeconds( 0.0f );
        }

		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, iMessage);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		// oncomplete is cleared after use so it runs at most once.
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result) => {
			onClicked = true;
			if(oncomplete != null){
				oncomplete();
				oncomplete = null;
			}
		});
		
		while(true){
			if(onClicked){
				break;
			}
			yield return new WaitForSeconds(0.0f);
		}
		yield return 0;
	}

	/// <summary>
	/// Goes to the event point panel when event data was set, otherwise straight to the reward
	/// cards.
	/// </summary>
	private void OnShowLevelUpDialogComplete() {
		if(m_isExistEventDungeonPoint) {
			ChangeState(STATE_MOVE_EV_DUNGEON_POINT);
			iTween.MoveTo(this.m_eventPointObject, iTween.Hash(
				"x", 0,
				"time", 0.5f,
				"oncomplete", "OnMoveEventDungeonPointComplete",
				"oncompletetarget", this.gameObject
			));
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move);
		}
		else {
			RequestMoveCardTitle();
		}
	}

	private void OnMoveEventDungeonPointComplete() {
		ChangeState(STATE_COUNT_EV_DUNGEON_POINT);
		// Counting lasts achieved * 0.01, capped at 5. For 30 points that is 0.3.
		iTween.ValueTo(this.m_eventPointObject, iTween.Hash(
			"from", 0,
			"to", m_eventPointAchieved,
			"time", Mathf.Min(m_eventPointAchieved * 0.01f, 5),
			"onupdate", "OnEventDungeonPointUpdate",
			"onupdatetarget", this.gameObject,
			"oncomplete", "OnEventDungeonPointComplete",
			"oncompletetarget", this.gameObject
		));
	}

	private void OnEventDungeonPointUpdate(float _val) {
		UpdateEventDungeonPointParam(_val);
	}

	/// <summary>
	/// With before 120 and achieved 30: a value of 10 shows "10" plus the suffix and a total of
	/// 130; at the end, 30 shows 150. The total is capped at before + achieved.
	/// </summary>
	private void UpdateEventDungeonPointParam(float _val) {
		int val = (int)_val;					// カウント値を0になるように戻す為に(val + pb)を val に変更
		int val2 = m_eventPointBefore + val;	// カウント値(val)をトータルポイント用にキープする
		int val3 = m_eventPointBefore  + m_eventPointAchieved;
		if( val2 > val3 ) {
			val2 = val3;
		}

		(this.m_textAddPoint2).Text = val.ToString() + m_tempAddPoint2;
		(this.m_textTotalPoint).Text = val2.ToString() + m_unitName;
	}

	private void OnEventDungeonPointComplete() {
		RequestMoveCardTitle();
	}

	/// <summary>
	/// Slides the card panel in. On completion the cards start their staggered animations.
	/// </summary>
	void RequestMoveCardTitle() {
		ChangeState(STATE_MOVE_CARD);
		iTween.MoveTo(this.Card.gameObject, iTween.Hash(
			"x", 0,
			"time", 0.5f,
			"oncomplete", "OnCardMoveComplete",
			"oncompletetarget", this.gameObject
		));
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move);
	}
	
	
	
	/// <summary>
	/// Each card starts i * CARD_RAG later. The timer below lasts until the last one has started.
	/// </summary>
	void OnCardMoveComplete(){
		
		ChangeState(STATE_COUNT_CARD);
		for(int i = 0;i < card.Length;i++){
			card[i].SetAnim(i * CARD_RAG);
		}
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"time", this.card.Length * CARD_RAG,
			"onupdate", "dummy",
			"oncomplete", "OnCardCountComplete"
		));
	}
	
	/// <summary>
	/// A roulette event adds a controller and waits for its bundle. On success the screen fades out
	/// and Update takes over in STATE_ROULETTE_CHANCE_LOADED; on failure the sequence continues.
	/// Without a roulette it goes straight to the added message check.
	/// </summary>
	void OnCardCountComplete(){
		// ルーレット演出拡張リザルト
		ActScoreQuestData actData = EL_Singleton<GameManager>.GetInstance().GetActScoreQuestData();
		if( actData != null
		 && actData.IsRouletteEvent() ) {
            // A second call while a controller exists does nothing, so a timer completion and a
            // background tap cannot set up two roulettes.
            if( m_rouletteCtrl != null ) {
                return;
            }
            m_rouletteCtrl = this.gameObject.AddComponent<RouletteController>();
            RouletteController.Param param = new RouletteController.Param() {
                bundleName = actData.rouletteBundleName,
                bundleVer = actData.rouletteBundleVer,
                winIndex = actData.rouletteWinIndex,
                viewList = actData.rouletteViewItemList,
                rewardList = actData.rouletteRewardItemList,
                rewardBgName = actData.rouletteRewardBgName,
            };
            m_rouletteCtrl.Setup(param, (bool isSuccess) => {
                if(isSuccess) {
				    FaderManager fader = EL_Singleton<FaderManager>.GetInstance();
				    fader.FadeOut(FaderManager.TYPE.MASKING_MENU, 0.4f, Color.black,
				    	()=> {
                            ChangeState(STATE_ROULETTE_CHANCE_LOADED);
                        }
                    );
                }
                else {
                    CheckExistDialogBeforeQuestFinish();
                }
            });
            return;
        }
		CheckExistDialogBeforeQuestFinish();
	}

	/// <summary>
	/// Final slide: the button row moves in, then the screen becomes idle.
	/// </summary>
	void StartMoveOK(){
		iTween.MoveTo(this.button_root, iTween.Hash(
			"x", 0,
			"time", 0.5f,
			"oncomplete", "OnOKMoveComplete",
			"oncompletetarget", this.gameObject
		));
	}

	/// <summary>
	/// The banner becomes touchable only when ad data exists. The idle state enables OK and
	/// disables the background skip.
	/// </summary>
	void OnOKMoveComplete(){
		if(EL_Singleton<GameManager>.GetInstance().GetResultAdData() != null){
			m_bannerImage.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
		ChangeState(STATE_IDLE);
	}

	/// <summary>
	/// Finishes the current animation at once by stopping its tween, snapping or filling the final
	/// value and calling the same completion handler iTween would call. States not listed here
	/// ignore background taps.
	/// </summary>
	void OnBGPressed(EX2D_Button button){
		Vector3 pos;
		switch(state){
		case STATE_MOVE_MONEY:
			iTween.Stop(this.Money.gameObject);
			pos = this.Money.gameObject.transform.localPosition;
			pos.x = 0;
			this.Money.gameObject.transform.localPosition = pos;
			OnMoneyMoveComplete();
			break;
		case STATE_COUNT_MONEY:
			iTween.Stop(this.Money.gameObject);
			// Sets the money label to the final amount before moving on.
			OnMoneyCountUpdate(money_add);
			OnMoneyCountComplete();
			break;
		case STATE_MOVE_EXP:
			iTween.Stop(this.Exp.gameObject);
			pos = this.Exp.gameObject.transform.localPosition;
			pos.x = 0;
			this.Exp.gameObject.transform.localPosition = pos;
			OnExpMoveComplete();
			break;
		case STATE_COUNT_EXP:
			// Fills to the full gain. If that reaches a threshold, LevelUp runs and counting
			// resumes after its timer, so each level gained takes another tap or wait. Otherwise
			// counting ends here.
			if(!UpdateExpParam(exp_add)){
				iTween.Stop(this.Exp.gameObject);
				OnExpComplete();
			}
			break;
		case STATE_MOVE_CARD:
			iTween.Stop(this.Card.gameObject);
			pos = this.Card.gameObject.transform.localPosition;
			pos.x = 0;
			this.Card.gameObject.transform.localPosition = pos;
			OnCardMoveComplete();
			break;
		case STATE_MOVE_EV_DUNGEON_POINT:
			iTween.Stop(this.m_eventPointObject);
			pos = this.m_eventPointObject.transform.localPosition;
			pos.x = 0;
			this.m_eventPointObject.transform.localPosition = pos;
			OnMoveEventDungeonPointComplete();
			break;
		case STATE_COUNT_EV_DUNGEON_POINT:
			iTween.Stop(this.m_eventPointObject);
			// Sets the final count and total before moving on to the cards.
			OnEventDungeonPointUpdate(m_eventPointAchieved);
			OnEventDungeonPointComplete();
			break;
		case STATE_COUNT_CARD:
			// Puts every card in its finished pose and stops the stagger timer on this object.
			for(int i = 0;i < card.Length;i++){
				card[i].SetFix();
			}
			iTween.Stop(this.gameObject);
			OnCardCountComplete();
			break;
		case STATE_MOVE_OK:
			iTween.Stop(this.button_root);
			pos = this.button_root.transform.localPosition;
			pos.x = 0;
			this.button_root.transform.localPosition = pos;
			OnOKMoveComplete();
			break;
		}
	}

	/// <summary>
	/// When an event message is set, it is shown first with particles and a jingle, and Exit runs
	/// after it closes.
	/// </summary>
	void OnOKPressed(EX2D_Button button){
		if(m_isExistEventPointMsg && !string.IsNullOrEmpty(m_eventPointMsg)){
			Utils.ShowSimpleOkDialog(m_eventPointMsg, () => {
				Exit();
			});
			PlayRewardParticle();
			EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.GuildRankUp, false);
		}else{
			Exit();
		}
	}

	void OnPressQuestStatusButton(EX2D_Button button){
		if(EL_Singleton<GameManager>.GetInstance() == null){
			return;
		}
		MakeQuestStatusText();
	}

	/// <summary>
	/// The retry dialog sits under this object, in front at z = -70.
	/// </summary>
	void OnPressQuestChallengeAgain(EX2D_Button button){
		GameObject retryObj = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetryDialog"));
		RetryDialog retryDialog = retryObj.GetComponent<RetryDialog>();
		retryObj.transform.parent = this.gameObject.transform;
		retryObj.transform.localPosition = new Vector3(0, 0, -70);
		retryDialog.Request();
	}

	/// <summary>
	/// Opens the deck post dialog with the tag info from the additional result data, or 0 when
	/// there is none.
	/// </summary>
	void OnPressClearDeckPost(EX2D_Button button){
		GameObject postObj = (GameObject)Instantiate(Resources.Load("Prefabs/ClearDeck/ClearDeckPostDialog"));
		postObj.transform.parent = this.gameObject.transform;
		postObj.transform.localPosition = CLEARDECK_POST_DIALOG_POSITION;
		ClearDeckPostDialog postDialog = postObj.GetComponent<ClearDeckPostDialog>();
		int tagInfo = 0;
		AdditionalResultUesrStatusData adData = GameManager.I.GetAdditionalResultUesrStatusData();
		if(adData != null){
			tagInfo = adData.clearDeckTagInfo;
		}
		postDialog.Initialize(tagInfo, OnClearDeckPostDialogCloseComplete);
	}

	/// <summary>
	/// A cancel leaves the post button usable. Success or failure grays it out.
	/// </summary>
	void OnClearDeckPostDialogCloseComplete(ClearDeckPostDialog.RESULT_TYPE resultType){
		switch(resultType){
		case ClearDeckPostDialog.RESULT_TYPE.CANCEL:
			break;
		case ClearDeckPostDialog.RESULT_TYPE.FAILD:
		case ClearDeckPostDialog.RESULT_TYPE.SUCCESS:
			// 投稿済みはボタンを無効化する
			Utils.SetButtonEnableWithGrayScale(this.button_deckPost);
			break;
		}
	}

	/// <summary>
	/// Leaves the result screen. The quest mode decides the next step: PvN final results, or the
	/// chain of clear present, picture-book cards, helper follow prompt, then OnQuestResultClosed.
	/// Each dialog's close handler continues that same chain in the same order.
	/// </summary>
	void Exit(){
		ChangeState(STATE_EXIT);
		if(levelUp != null){
			Destroy(levelUp);
			levelUp = null;
		}
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		switch(gm.GetQuestMode()){
		case GameManager.QUEST_MODE.DISTINGUISHED_PVN:
			bg.SetActive(false);
			OnPvnFinalResultClosed();
			break;
		case GameManager.QUEST_MODE.PVN:
			// The HIGH_QUIZ PvN mode uses the normal chain but skips the picture-book dialogs.
			if(gm.GetPvnExMode() == GameManager.PVN_EX_MODE.HIGH_QUIZ){
				if(_isExistClearPresent){
					SetupClearPresentDialog();
				}else if(IsFollowQuestion()){
					AddFollowUserRequest();
				}else{
					OnQuestResultClosed();
				}
			}else{
				bg.SetActive(false);
				pvnResult = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/PvnResultFinal"));
				pvnResult.transform.parent = this.transform;
				pvnResult.transform.localPosition = Vector3.zero;
				QuestManager qm = EL_Singleton<QuestManager>.GetInstance();
				// PvnResultFinal calls OnPvnFinalResultClosed when done.
				pvnResult.GetComponent<PvnResultFinal>().Open(gm.GetPvnUserResultData(), gm.GetPvnData(), gm.GetPvnUserResultData().pvnData,
					EL_Singleton<PlayersStatus>.GetInstance().GuildRankPoint, qm.m_questResult, qm.m_loseType, OnPvnFinalResultClosed);
			}
			break;
		default:
			if(_isExistClearPresent){
				SetupClearPresentDialog();
			}else if(m_isExistEventPictBookResult){
				SetupPictBookPresentDialog();
			}else if(IsFollowQuestion()){
				AddFollowUserRequest();
			}else{
				OnQuestResultClosed();
			}
			break;
		}
	}

	/// <summary>
	/// Opens the quest status dialog and fills its rows. The dialog manager gets an OK type with
	/// empty title and text.
	/// </summary>
	void MakeQuestStatusText(){
		GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/System/ResultQuestStatusDialog"));
		ResultQuestStatusDialog dlg = dialogObj.GetComponent<ResultQuestStatusDialog>();
		SetQuestCurrentStates(dlg);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, string.Empty, string.Empty);
	}

	/// <summary>
	/// Fills rows 0 to 4 with localized titles. Row 4 gets a title only.
	/// </summary>
	void SetQuestCurrentStates(ResultQuestStatusDialog dlg){
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		string unitQues = GameString.GetString("QUEST_STATUS_UNIT_QUES_NUM");
		dlg.SetCurrentStateTitle(0, GameString.GetString("QUEST_STATUS_ANSWER_NUM"));
		// Reads as the correct count, the unit, then the total label and answered count in
		// brackets. 8 correct of 10 gives 8 + unit + "(" + total label + 10 + unit + ")".
		dlg.SetCurrentStateValue(0, gm.questStatusCorrectNum + unitQues + "(" + GameString.GetString("QUEST_STATUS_UNIT_TOTAL") + gm.questStatusAnswerNum + unitQues + ")");
		dlg.SetCurrentStateTitle(1, GameString.GetString("QUEST_STATUS_SEQ_ANSWER"));
		dlg.SetCurrentStateValue(1, gm.questStatusSEQAnswer.ToString() + unitQues);
		dlg.SetCurrentStateTitle(2, GameString.GetString("QUEST_STATUS_AVG_ANSWER_TIME"));
		// Average answer time is shown with two decimals.
		dlg.SetCurrentStateValue(2, gm.questStatusAvgAnswerTime.ToString("f2") + GameString.GetString("QUEST_STATUS_UNIT_SEC"));
		dlg.SetCurrentStateTitle(3, GameString.GetString("QUEST_STATUS_EXCELLENT_NUM"));
		dlg.SetCurrentStateValue(3, gm.questStatusExcelentNum + GameString.GetString("QUEST_STATUS_UNIT_TURN"));
		dlg.SetCurrentStateTitle(4, GameString.GetString("QUEST_STATUS_CLEAR_COUNT"));
	}

	/// <summary>
	/// True only when saversIndex is not -1 and isSaverFollow is 0.
	/// </summary>
	bool IsFollowQuestion(){
		PlayersStatus ps = EL_Singleton<PlayersStatus>.GetInstance();
		return ps.saversIndex != -1 && ps.isSaverFollow == 0;
	}

	/// <summary>
	/// Shows the clear present message with the stored clear count. On close it continues with the
	/// picture-book, follow or close steps, in that order.
	/// </summary>
	void SetupClearPresentDialog(){
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dlgMgr = EL_Singleton<DialogManager>.GetInstance();
		dlgMgr.SetDialogInfo(DialogManager.TYPE_OK, questTitle.Text, String.Format(GameString.GetString("QUEST_CLEAR_PRESENT"), _clearNumForPresent));
		dlgMgr.SetAutoDestroy(true);
		dlgMgr.SetOnCloseCompleteDelegate((int result) => {
			if(m_isExistEventPictBookResult){
				SetupPictBookPresentDialog();
			}else if(IsFollowQuestion()){
				AddFollowUserRequest();
			}else{
				OnQuestResultClosed();
			}
		});
		PlayRewardParticle();
		EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.GuildRankUp, false);
	}

	/// <summary>
	/// Picks the dialog by type. Event rewards use a dedicated dialog, VALENTINE uses the
	/// collection item dialog (particles on its initialize completion, no jingle), and everything
	/// else uses the plain OK dialog. The dialog manager's close callback leads to
	/// CheckReinforcement.
	/// </summary>
	void SetupAddMessageDialog(AddResultDialogData data){
		DialogManager dlgMgr = EL_Singleton<DialogManager>.GetInstance();
		bool playJingle = true;
		bool playParticle = true;
		switch(data.type){
		case AddResultDialogData.DialogType.GET_EVENT_REWARD:
			GameObject rewardObj = Instantiate(Resources.Load("Prefabs/System/AddResultMessageDialog")) as GameObject;
			rewardObj.GetComponent<AddResultMessageDialog>().SetDialogInfo(data.title, data.message, data.subMessage, data.iconTexture);
			break;
		case AddResultDialogData.DialogType.VALENTINE:
			playJingle = false;
			playParticle = false;
			GameObject collectionObj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Collection/CollectionItemGetDialog"));
			if(collectionObj != null){
				CollectionItemGetDialog collectionDialog = collectionObj.GetComponent<CollectionItemGetDialog>();
				// The collection dialog has its own close callback, which goes to
				// OnQuestResultClosed.
				collectionDialog.SetOnCloseCompleteDelegate(OnCollectionGetDialogClosed);
				collectionDialog.SetInitializeCompleted(() => {
					PlayRewardParticle();
				});
				collectionDialog.Initialize(data);
			}
			break;
		case AddResultDialogData.DialogType.NORMAL:
		default:
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			dlgMgr.SetDialogInfo(DialogManager.TYPE_OK, data.title, data.message);
			break;
		}
		dlgMgr.SetAutoDestroy(true);
		dlgMgr.SetOnCloseCompleteDelegate((int result) => {
			CheckReinforcement();
		});
		if(playParticle){
			PlayRewardParticle();
		}
		if(playJingle){
			EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.GuildRankUp, false);
		}
	}

	/// <summary>
	/// Asks whether to follow the helper. A helper userId of 0 skips the prompt.
	/// </summary>
	void AddFollowUserRequest(){
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if(gm.currentHelper.userId == 0){
			OnQuestResultClosed();
			return;
		}
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dlgMgr = EL_Singleton<DialogManager>.GetInstance();
		dlgMgr.SetDialogInfo(DialogManager.TYPE_YESNO, string.Empty, String.Format(GameString.GetString("HELPER_FOLLOW"), gm.currentHelpUserStatusData.name));
		dlgMgr.SetAutoDestroy(true);
		dlgMgr.SetOnCloseCompleteDelegate((int result) => {
			// 1 is the yes answer; any other answer goes to OnQuestResultClosed.
			if(result == 1){
				RequestAddFollowHelper();
			}else{
				OnQuestResultClosed();
			}
		});
	}

	/// <summary>
	/// Sends a follow request for the single current helper.
	/// </summary>
	void RequestAddFollowHelper(){
		ArrayList userIds = new ArrayList(1);
		userIds.Add(EL_Singleton<GameManager>.GetInstance().currentHelper.userId);
		NetworkRequestManager.GetInstance().requestAddFollowUser(userIds, AddFollowUserSuccessDelegte, AddFollowUserErrorDelegate);
	}

	/// <summary>
	/// Errors reuse the success handler with no data, so its status switch chooses the message.
	/// </summary>
	void AddFollowUserErrorDelegate(int status){
		AddFollowUserSuccessDelegte(status, null, null, null);
	}

	void AddFollowUserSuccessDelegte(int status, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList){
		if(userStatusData != null){
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
		}
		if(friendTotalNumData != null){
			EL_Singleton<GameManager>.GetInstance().SetFriendTotalNumData(friendTotalNumData);
		}

		string message;
		// The listed negative codes get fixed messages. Other negative codes are treated as
		// network errors and get a retry prompt. Zero or above counts as success.
		switch(status){
		case -1:
			message = GameString.GetString("FRIEND_FOLLOW_ERROR_NUM");
			break;
		case -2:
		case -7:
			message = GameString.GetString("FRIEND_FOLLOW_ERROR_OVER");
			break;
		case -101:
			message = GameString.GetString("FRIEND_BAN");
			break;
		case -3:
		case -4:
			message = GameString.GetString("FRIEND_FOLLOW_ERROR");
			break;
		case -6:
			message = GameString.GetString("FRIEND_FOLLOW_ERROR_RESTRICT");
			break;
		default:
			if(status < 0){
				// 通信エラーはリトライ確認
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, status, (int _result) => {
					// 0 gives up and moves on; any other answer sends the request again.
					if(_result == 0){
						OnQuestResultClosed();
					}else{
						RequestAddFollowHelper();
					}
				}, 0);
				return;
			}
			message = String.Format(GameString.GetString("FRIEND_FOLLOW_SUCCESS"), EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusData.name);
			break;
		}

		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dlgMgr = EL_Singleton<DialogManager>.GetInstance();
		dlgMgr.SetDialogInfo(DialogManager.TYPE_OK, null, message);
		dlgMgr.SetAutoDestroy(true);
		dlgMgr.SetOnCloseCompleteDelegate((int _result) => {
			OnQuestResultClosed();
		});
		// The success sound plays only for non-negative status.
		if(status >= 0){
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Good);
		}
	}

	void SetupPictBookPresentDialog(){
		OpenPictBookPresentDialog(0);
	}

	/// <summary>
	/// Shows the picture-book cards five per dialog, recursing on close. With 12 cards the dialogs
	/// show 0–4, 5–9 and 10–11; since 10 + 5 &gt;= 12, the last close continues with follow or
	/// close. A null or used-up list skips straight there.
	/// </summary>
	void OpenPictBookPresentDialog(int index){
		if(m_eventPictBookCard == null || m_eventPictBookCard.Count <= index){
			if(IsFollowQuestion()){
				AddFollowUserRequest();
			}else{
				OnQuestResultClosed();
			}
			return;
		}
		Instantiate(Resources.Load("Prefabs/System/Dialog/DialogBasic"));
		StringBuilder sb = new StringBuilder();
		sb.Append(m_eventPictBookMsg + "\n");
		// 1ダイアログにつき5件まで表示
		int end = Mathf.Min(index + 5, m_eventPictBookCard.Count);
		for(int i = index; i < end; i++){
			sb.Append(Utils.GetCardNameWithRarityFormat(m_eventPictBookCard[i].cardRarity, m_eventPictBookCard[i].cardName));
			// No newline after the last name in a dialog.
			if(i != end - 1){
				sb.Append("\n");
			}
		}
		DialogManager dlgMgr = EL_Singleton<DialogManager>.GetInstance();
		dlgMgr.SetDialogInfo(DialogManager.TYPE_OK, questTitle.Text, sb.ToString(), true);
		dlgMgr.SetAutoDestroy(true);
		dlgMgr.SetOnCloseCompleteDelegate((int result) => {
			if(index + 5 >= m_eventPictBookCard.Count){
				if(IsFollowQuestion()){
					AddFollowUserRequest();
				}else{
					OnQuestResultClosed();
				}
			}else{
				OpenPictBookPresentDialog(index + 5);
			}
		});
		PlayRewardParticle();
		EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.GuildRankUp, false);
	}

	void OnCollectionGetDialogClosed(int result){
		OnQuestResultClosed();
	}

	/// <summary>
	/// Replaces the PvN final result with the guild event result and fades the master fader in.
	/// </summary>
	void OnGuildEventResultOpen(){
		Destroy(pvnResult);
		pvnResult = null;
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(OnGuildEventResultStart);
		guildEvResult = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventResult"));
		guildEvResult.transform.parent = this.transform;
		guildEvResult.transform.localPosition = new Vector3(0, 0, -1);
		guildEvResult.GetComponent<GuildEventResult>().Initialize();
	}

	void OnGuildEventResultStart(){
	}

	/// <summary>
	/// With PvN result data the screen fades out into the guild event result; otherwise it returns
	/// to the guild main scene.
	/// </summary>
	void OnPvnFinalResultClosed(){
		if(EL_Singleton<GameManager>.GetInstance().GetPvnResultData() != null){
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(OnGuildEventResultOpen);
		}else{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
		}
	}

	/// <summary>
	/// Extra result screens call these when done. Each sets its flag and reruns
	/// OnQuestResultClosed, which moves on to the next pending result.
	/// </summary>
	public void shownEventResult(){
		m_isShownEventResult = true;
		OnQuestResultClosed();
	}

	public void shownScoreDialog(){
		m_isShownScoreDialog = true;
		OnQuestResultClosed();
	}

	public void shownPieceCollectResult(){
		m_isShownPieceCollectResult = true;
		OnQuestResultClosed();
	}

	public void showItemCollectResult(){
		m_isShownCollectionResult = true;
		OnQuestResultClosed();
	}

	/// <summary>
	/// Chooses what follows the main result. Defenders go back to raid or quest flow. Then, in
	/// priority order: ad data, new collection items, gallery data, score event results, EVE
	/// results, and finally the scene change. Each later branch is skipped once its shown flag is
	/// set.
	/// </summary>
	void OnQuestResultClosed(){
		GameManager gmr = EL_Singleton<GameManager>.GetInstance();
		// 防衛
		if(gmr.IsDefender()){
			gmr.IsChangeResult = true;
			// Without rematch data, and when the raid was entered from the quest list, the stage
			// id and that flag are reset before the normal scene change. Otherwise it returns to
			// the raid battle scene.
			if(!gmr.HasRematchRoomData && gmr.GetFromQuestListToRaidFlag()){
				EL_Singleton<PlayersStatus>.GetInstance().SetStageId(998);
				gmr.SetFromQuestListToRaidData(false, 0);
				ChangeScene();
			}else{
				gmr.ChangeScene(GameManager.SceneState.RAID_BATTLE);
			}
			// Works are released for both defender paths before leaving.
			EL_Singleton<WorkManager>.GetInstance().ReleaseAllWorks();
			return;
		}

			// 通常拡張リザルト（上より低い優先度）
			if(GameManager.I.GetResultAdData() != null && GameManager.I.GetResultAdData().subData != null){
				// Ad data with a clear count of 1 shows the ad dialog, which changes scene when
				// closed. Other counts change scene at once.
				if(GameManager.I.GetResultAdData().clearNum == 1){
					OnAdDialog(true);
				}else{
					ChangeScene();
				}
			} else if( GameManager.I.GetCollectionData() != null && GameManager.I.GetCollectionData().GetNewItemData() != null && !m_isShownCollectionResult ) {
				FaderManager.OnFaderCompleteDelegate call = delegate() {
					OnGetItemCollectResultOpen ();
				};
				EL_Singleton<FaderManager>.I.FadeOut_Master( call );
			}else if( GameManager.I.GetGalleryData() != null && !m_isShownPieceCollectResult ) {
				FaderManager.OnFaderCompleteDelegate call = delegate() {
					OnGetPieceCollectResultOpen();
				};
				EL_Singleton<FaderManager>.I.FadeOut_Master( call );
			}else if(GameManager.I.GetActScoreQuestData() != null && !m_isShownScoreDialog){
				FaderManager.OnFaderCompleteDelegate call = null;
				// resultEventType picks the result prefab. Types 18 and 25 open the same screen.
				// Type 3 leaves call null, so the scene changes with no extra screen. Any value
				// not listed opens the default ranking result.
				switch( GameManager.I.GetActScoreQuestData().resultEventType ) {
					case 1:
						call = delegate() {
							OnTimeAttackResultOpen();
						};
					break;
					case 2:
						call = delegate() {
							OnHighQuizResultOpen();
						};
					break;
					case 3:
						// nothing
					break;
					case 4:
						call = delegate() {
							OnTurnRewardResultOpen();
						};
						break;
					case 6:
						call = delegate() {
							OnPointRewardResultOpen();
						};
						break;
					case 7:
						call = delegate() {
							OnNewScoreResultOpen();
						};
						break;
					case 8:
						call = delegate() {
							OnNewScoreResultNoRankOpen();
						};
						break;
					case 9:
						call = delegate() {
							OnScoreAndTurnResultOpen();
						};
						break;

					case 11:
						call = delegate() {
							OnEdoTraditionCoinAndTurnOpen();
						};
						break;
					case 12:
						call = delegate() {
							OnScoreAndTurnCoinResultOpen();
						};
						break;
					case 13:
						call = delegate() {
							OnRankEventResultNewOpen();
						};
						break;
					case 15:
						call = delegate() {
							OnTurnAndAverageNoRankOpen();
						};
						break;
					case 16:
						call = delegate() {
							OnEndlessBattleEventResultOpen();
						};
						break;
					case 17:
						call = delegate() {
							OnScoreAndTurnPieceCollectResultOpen();
						};
						break;
				case 18:
					call = delegate() {
						OnCollectPieceQuestEventResultOpen();
					};
					break;
				case 25:
					call = delegate() {
						OnCollectPieceQuestEventResultOpen();
					};
					break;
					case 19:
						call = delegate() {
							OnEndlessBattleWithOrbEventResultOpen();
						};
						break;
				case 21:
						call = delegate() {
							OnIdolCats2ResultOpen();
						};
						break;
				case 22:
					call = delegate() {
						OnTowerDungeonOpen();
					};
					break;
					case 23:
						call = delegate() {
							OnRewardGaugeScoreLine3EventResultOpen();
						};
						break;
					case 26:
						call = delegate() {
							OnRewardGaugeScoreLine2EventResultOpen();
						};
						break;
					default:
						call = delegate() {
							OnScoreResultOpen();
						};
					break;
				}
				if(call != null) {
					EL_Singleton<FaderManager>.I.FadeOut_Master( call );
				}else{
					ChangeScene();
				}
			} else if(GameManager.I.GetEVEEventResultData() != null && !m_isShownEventResult){
				FaderManager.OnFaderCompleteDelegate call = delegate() {
                    OnEVEResultOpen();
                };
				EL_Singleton<FaderManager>.I.FadeOut_Master( call );
			} else {
				ChangeScene();
			}
	}

	/// <summary>
	/// Unlike the other event results, this one is parented to the GUI manager, at z = -110.
	/// </summary>
	void OnEVEResultOpen()
	{
		DestroyMainResultObject();

		GameObject evEventResultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/EVE/EVEEventResult"));
		evEventResultObj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		evEventResultObj.transform.localPosition = new Vector3(0, 0, -110f);

		EVEEventResult evEventResultObjBase = evEventResultObj.GetComponent<EVEEventResult>();
		evEventResultObjBase.SetupInfo(OnEVEResultCompleted);
	}

	void OnEVEResultCompleted()
	{
		ChangeScene();
	}

	/// <summary>
	/// Event result openers share one pattern: remove the main result objects, instantiate a prefab
	/// under this object at the origin, and pass this manager to its setup.
	/// </summary>
	void OnScoreResultOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/RankEventResult"));
		resultObj.transform.parent = this.gameObject.transform;
		resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		RankEventResult resultObjBase = resultObj.GetComponent<RankEventResult>();
		resultObjBase.SetupInfo( this );
	}
	
	void OnNewScoreResultOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/ScoreEventResult"));
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			ScoreEventResult resultObjBase = resultObj.GetComponent<ScoreEventResult>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo(this);
			}
		}
	}
		
	void OnNewScoreResultNoRankOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/ScoreEventResultNoRank"));
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			ScoreEventResultNoRank resultObjBase = resultObj.GetComponent<ScoreEventResultNoRank>();
			if(resultObjBase != null) {
				// This screen is initialized with null instead of this manager.
				resultObjBase.Initialize(null);
			}
		}
	}
	void OnScoreAndTurnResultOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/PointAndTurnEventResult"));
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			PointAndTurnEventResult resultObjBase = resultObj.GetComponent<PointAndTurnEventResult>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo(this);
			}
		}
	}

	void OnEdoTraditionCoinAndTurnOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/EdoTraditionalCoinAndTurnEventResult"));
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			EdoTraditionalCoinAndTurnEventResult resultObjBase = resultObj.GetComponent<EdoTraditionalCoinAndTurnEventResult>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo(this);
			}
		}
	}
	void OnRankEventResultNewOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/RankEventResultNew"));
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			RankEventResultNew resultObjBase = resultObj.GetComponent<RankEventResultNew>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo(this);
			}
		}
	}
	void OnTurnAndAverageNoRankOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/TurnAndAverageTimeNoRankResult"));
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			TurnAndAverageTimeNoRankResult resultObjBase = resultObj.GetComponent<TurnAndAverageTimeNoRankResult>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo(this);
			}
		}
	}
	void OnEndlessBattleEventResultOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/EndlessBattleEventResult"));
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			EndlessBattleEventResult resultObjBase = resultObj.GetComponent<EndlessBattleEventResult>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo(this);
			}
		}
	}
	void OnEndlessBattleWithOrbEventResultOpen()
	{
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/EndlessBattleWithOrbEventResult"));
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			EndlessBattleWithOrbEventResult resultObjBase = resultObj.GetComponent<EndlessBattleWithOrbEventResult>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo(this);
			}
		}
	}
	void OnIdolCats2ResultOpen()
	{
		DestroyMainResultObject();

		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/IdolCats2Result"));
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			IdolCats2Result resultObjBase = resultObj.GetComponent<IdolCats2Result>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo(this);
			}
		}
	}
	void OnTowerDungeonOpen()
	{
		DestroyMainResultObject();

		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/TowerDungeonResult"));
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			TowerDungeonResult resultObjBase = resultObj.GetComponent<TowerDungeonResult>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo(this);
			}
		}
	}
	
	void OnTimeAttackResultOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/TimeAttackEventResult"));
		resultObj.transform.parent = this.gameObject.transform;
		resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		TimeAttackEventResult resultObjBase = resultObj.GetComponent<TimeAttackEventResult>();
		resultObjBase.SetupInfo( this );
	}
	
	void OnTurnRewardResultOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/TurnRewardEventResult"));
		resultObj.transform.parent = this.gameObject.transform;
		resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		TurnRewardEventResult resultObjBase = resultObj.GetComponent<TurnRewardEventResult>();
		resultObjBase.SetupInfo( this );
	}
	
	void OnHighQuizResultOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/HeighQuizEventResult"));
		resultObj.transform.parent = this.gameObject.transform;
		resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		HeighQuizEventResult resultObjBase = resultObj.GetComponent<HeighQuizEventResult>();
		resultObjBase.SetupInfo( this );
	}
	
	void OnPointRewardResultOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/PointRewardEventResult"));
		resultObj.transform.parent = this.gameObject.transform;
		resultObj.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		PointRewardEventResult resultObjBase = resultObj.GetComponent<PointRewardEventResult>();
		resultObjBase.SetupInfo( this );
	}
	
	void OnScoreAndTurnCoinResultOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate( Resources.Load("Prefabs/Result/ScoreAndTurnCoinEventResult") );
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = Vector3.zero;
			
			ScoreAndTurnCoinEventResult resultObjBase = resultObj.GetComponent<ScoreAndTurnCoinEventResult>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo( this );
			}
		}
	}
	
	void OnScoreAndTurnPieceCollectResultOpen() {
		DestroyMainResultObject();
		// Also removes earlier extra result objects, such as the gallery or collection result.
		DestroyExResultObject();
		
		GameObject resultObj = (GameObject)Instantiate( Resources.Load("Prefabs/Result/ScoreAndTurnPieceCollectEventResult") );
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = Vector3.zero;
			
			ScoreAndTurnPieceCollectEventResult resultObjBase = resultObj.GetComponent<ScoreAndTurnPieceCollectEventResult>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo( this );
			}
		}
	}
	
	/// <summary>
	/// The key visual window is placed under the gallery result's windowRoot. Both objects go into
	/// m_exResultObjects even if one failed to load; DestroyExResultObject skips nulls.
	/// </summary>
	void OnGetPieceCollectResultOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate( Resources.Load("Prefabs/Result/GalleryResult") );
		GameObject galleryObj = (GameObject)Instantiate( Resources.Load("Prefabs/Gallery/GalleryKeyVisualWindow") );
		if(resultObj != null && galleryObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = Vector3.zero;
			GalleryResult resultObjBase = resultObj.GetComponent<GalleryResult>();
			if(resultObjBase != null) {
				galleryObj.transform.parent = resultObjBase.windowRoot;
				galleryObj.transform.localPosition = Vector3.zero;
				resultObjBase.SetGalleryKeyVisualWindow( galleryObj.GetComponent<GalleryKeyVisualWindow>() );
				resultObjBase.SetupInfo( this );
			}
		}
		m_exResultObjects.Add( resultObj );
		m_exResultObjects.Add( galleryObj );
	}

	void OnGetItemCollectResultOpen() {
		DestroyMainResultObject();

		GameObject resultObj = (GameObject)Instantiate( Resources.Load("Prefabs/Result/CollectionResult") );
		if(resultObj != null) {
			CollectionResult resultObjBase = resultObj.GetComponent<CollectionResult>();

			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = UnityEngine.Vector3.zero;
			resultObjBase.SetupInfo( this );
		}
		m_exResultObjects.Add( resultObj );
	}

	void OnCollectPieceQuestEventResultOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate( Resources.Load("Prefabs/Result/CollectPieceOfWishEventResult") );
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			Utils.InitTransform( resultObj.transform );
			CollectPieceOfWishEventResult resultObjBase = resultObj.GetComponent<CollectPieceOfWishEventResult>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo( this );
			}
		}
	}

	private void OnRewardGaugeScoreLine3EventResultOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate( Resources.Load("Prefabs/Result/RewardGaugeScoreLine3EventResult") );
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			resultObj.transform.localPosition = Vector3.zero;
			RewardGaugeScoreLine3EventResult resultObjBase = resultObj.GetComponent<RewardGaugeScoreLine3EventResult>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo( this );
			}
		}
	}

	private void OnRewardGaugeScoreLine2EventResultOpen() {
		DestroyMainResultObject();
		
		GameObject resultObj = (GameObject)Instantiate( Resources.Load("Prefabs/Result/RewardGaugeScoreLine2EventResult") );
		if(resultObj != null) {
			resultObj.transform.parent = this.gameObject.transform;
			Utils.InitTransform( resultObj.transform );
			RewardGaugeScoreLine2EventResult resultObjBase = resultObj.GetComponent<RewardGaugeScoreLine2EventResult>();
			if(resultObjBase != null) {
				resultObjBase.SetupInfo( this );
			}
		}
	}

	/// <summary>
	/// Removes the background, banner and background button, and resets the quest condition clear
	/// state to 0.
	/// </summary>
	void DestroyMainResultObject() {
		if(this.bg != null) Destroy(bg);
		if(this.m_bannerImage != null) Destroy(m_bannerImage);
		if(this.button_bg != null) Destroy(button_bg.gameObject);
		EL_Singleton<PlayersStatus>.GetInstance().SetQuestConditionClearState(0);
	}

	/// <summary>
	/// Destroys every tracked extra result object that still exists, then empties the list.
	/// </summary>
	void DestroyExResultObject() {
		if( m_exResultObjects == null ) {
			return;
		}
		for( int i = 0; i < m_exResultObjects.Count; i++ ) {
			if( m_exResultObjects[i] == null ) {
				continue;
			}
			Destroy(m_exResultObjects[i]);
		}
		
		m_exResultObjects.Clear();
	}
	
	/// <summary>
	/// From OnQuestResultClosed isSceneChange is true, so closing the ad changes scene. From the
	/// banner it is false and the result screen stays. Either close re-enables the banner.
	/// </summary>
	void OnAdDialog(bool isSceneChange){
		GameObject adObj = (GameObject)Instantiate(Resources.Load("Prefabs/Result/ResultAdDialog"));
		adObj.transform.parent = this.transform;
		adObj.transform.localPosition = new Vector3(0, 0, -300);
		ResultAdDialog adObjBase = adObj.GetComponent<ResultAdDialog>();
		adObjBase.Initialize(EL_Singleton<GameManager>.GetInstance().GetResultAdImage().m_dialogImg, 
			EL_Singleton<GameManager>.GetInstance().GetResultAdImage().m_buttonImg,
			EL_Singleton<GameManager>.GetInstance().GetResultAdImage().m_closeImg,
			EL_Singleton<GameManager>.GetInstance().GetResultAdData().marketStr,
			EL_Singleton<GameManager>.GetInstance().GetResultAdData().isSendGA,
			EL_Singleton<GameManager>.GetInstance().GetResultAdData().ID,
			delegate() {
				m_bannerImage.GetComponent<EX2D_Button>().ButtonEnable = true; 
				if(isSceneChange){
					ChangeScene();
				}
				
			});
	}
	
	/// <summary>
	/// Tournament high-quiz goes to the event portal, and a tower dungeon origin returns there.
	/// Missing area data, or a zero area or world id, goes to the world scene after resetting event
	/// dungeon and deck flags. Otherwise the area scene opens.
	/// </summary>
	void ChangeScene(){
        GameManager gmr = GameManager.I;
        if( gmr == null ) return;

        if( gmr.IsTournament() ) {
            var qData = EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
            if(qData == GameManager.PVN_EX_MODE.HIGH_QUIZ) {
                gmr.ChangeScene( GameManager.SceneState.EVENT_PORTAL );
                return;
            }
        }
        if(gmr.GetPrevQuestScene() == GameManager.SceneState.TOWER_DUNGEON) {
            gmr.ChangeScene(GameManager.SceneState.TOWER_DUNGEON);
        } else {
            var areaData = gmr.GetCurrentAreaData();
            if(areaData == null || areaData.id == 0 || areaData.worldId == 0) {
                gmr.reOpenEventDungeonIndex = -1;
                gmr.setIsFromeDeckScene( false );
                gmr.ChangeScene( GameManager.SceneState.WORLD );
            }
            else {
                ChangeAreaScene();
            }
        }
	}
	
	void ChangeAreaScene(){
		EL_Singleton<GameManager>.GetInstance().ChangeAreaScene(true);
	}
	
	void ChangeWorldScene(){
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
	}
	
	/// <summary>
	/// The banner is disabled while its ad dialog is open; the dialog's close callback enables it
	/// again.
	/// </summary>
	void OnTouchBanner(){
		
		m_bannerImage.GetComponent<EX2D_Button>().ButtonEnable = false;
		OnAdDialog(false);
	}
	
	/// <summary>
	/// Only STATE_IDLE enables the OK button. Every other state enables the background button so
	/// taps can skip animations.
	/// </summary>
	void ChangeState(int _state){
		state = _state;
		switch(state){
		case STATE_IDLE:
			this.button_bg.ButtonEnable = false;
			this.button_ok.ButtonEnable = true;
			break;
		default:
			this.button_bg.ButtonEnable = true;
			this.button_ok.ButtonEnable = false;
			break;
		}
	}

    void RequestSubmissionEffect() {
        ChangeState( STATE_SUBMISSION_EFFECT_TOP );
    }

    /// <summary>
    /// Spawns the reward particle at a fixed world position.
    /// </summary>
    private void PlayRewardParticle() {
        GameObject myPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));
        Vector3 generatePos = new Vector3(0, 2000, -580);
        myPrefab.transform.position = generatePos;
    }
    
    /// <summary>
    /// Opens only when the screen is idle.
    /// </summary>
    void OnClearInfoPressed(EX2D_Button button) {
        if(state != STATE_IDLE)
            return;
        
        GameObject bg = (GameObject)Instantiate(Resources.Load("Prefabs/Result/ResultClearInfo"));
        m_resultClearInfo = bg.GetComponent<ResultClearInfo>();
    }
    
    public void forceCloseClearInfoDialog() {
    	if (m_resultClearInfo == null) return;
    	m_resultClearInfo.forceClose();
    }
    
    /// <summary>
    /// On a negative result, asks whether to retry. Yes sends the request again and waits; no
    /// slides in the OK button. On success it shows a completion message, then slides in the OK
    /// button.
    /// </summary>
    private void ReinforcementRequestDelegte(int result) {
        // エラーの場合はリトライ
        if(result < 0){
            Utils.ShowYesNoDialog(GameString.GetString("NETWORK_ERROR_YESNO"),
                (int dialogResult) => {
            if(dialogResult == 1) {
                NetworkRequestManager.GetInstance().requestMassiveRaidReinforcement(QuestStepAction.stepId, ReinforcementRequestDelegte);
                ChangeState(STATE_REINFORCEMENT_WAIT);
            }
            else {
                ChangeState(STATE_MOVE_OK);
                StartMoveOK();
            }
            });
        }
        // 成功時
        else {
            Utils.ShowSimpleOkDialog(GameString.GetString("EVENT_MASSIVERAID_COMPLETE_HELP"),
                                                          () => {
                ChangeState(STATE_MOVE_OK);
                StartMoveOK();
            });
        }
    }
    
   /// <summary>
   /// 救援要請が必要かチェック
   /// </summary>
   void CheckReinforcement() {
       // Asks at most once: the flag is cleared before the prompt, so later calls go straight to
       // the OK button.
       var data = GameManager.I.GetAdditionalResultUesrStatusData();
       if (data != null && data.reinforcementRequestFlag){
           data.reinforcementRequestFlag = false;
           Utils.ShowYesNoDialog(GameString.GetString("EVENT_MASSIVERAID_REQUEST_HELP"),
               (int result) => {
            switch(result) {
            case 1:
                NetworkRequestManager.GetInstance().requestMassiveRaidReinforcement(QuestStepAction.stepId, ReinforcementRequestDelegte);
                ChangeState(STATE_REINFORCEMENT_WAIT);
                break;
            default:
                ChangeState(STATE_MOVE_OK);
                StartMoveOK();
                break;
            }
            });
            // Set right after opening the prompt. The answer callback later moves to the wait
            // state or the OK slide.
            ChangeState(STATE_REINFORCEMENT_DIALOG);
       }
       else {
           ChangeState(STATE_MOVE_OK);
           StartMoveOK();
       }
   }

    /// <summary>
    /// When an added result message exists, it opens after a 0.5 delay and its close leads to
    /// CheckReinforcement. Otherwise reinforcement is checked at once.
    /// </summary>
    private void CheckExistDialogBeforeQuestFinish() {
        if(IsExistAddDialogMessage()) {
            ChangeState(STATE_SPECIFIC_MESSAGE_DIALOG);
            var data = GameManager.I.GetAddResultDialogData();

            StartCoroutine( Utils.WaitForSecondsCallback(0.5f, ()=> {
            	SetupAddMessageDialog(data);
            }));
        }
        else {
            CheckReinforcement();
        }
    }

    /// <summary>
    /// False when there is no added dialog data. Otherwise the data decides whether there is a
    /// message to show.
    /// </summary>
    private bool IsExistAddDialogMessage() {
        AddResultDialogData addData = EL_Singleton<GameManager>.GetInstance().GetAddResultDialogData();
        if(addData == null) {
            return false;
        }
        return addData.IsExistAddDialogMessage();
    }
}
