/*
 * Builds and tracks the battle deck: the deck cards, a separate escape (saver) card, the leader
 * and speak cards, supporters, and several queues of skill effects that play one at a time.
 * InitCardList must run first, through Init. It creates the card objects from user deck data, and
 * every later accessor, swap and save works on the lists it fills. ApplyPlayerStatus and
 * SaveDeckData move the deck order and the escape card ID to and from PlayersStatus. UpdateEffect
 * is a per-frame state machine keyed on m_effectState: each legend, battle-start, death or
 * rewind-quiz sequence drains its own queue until empty, then returns to None and runs its end
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class DeckManager : EL_Singleton<DeckManager> {

	// カードの数
    public const int DECK_MAX = 5;

	readonly Vector3 COSTOVER_WINDOW_POS = new Vector3(0,5,-150);
	readonly Vector3 COSTOVER_EFFECT_POS = new Vector3(0,39.2f,10);
    
	// デッキカードの初期位置
	static readonly Vector3 DEFAULT_CARD_POSITION = new Vector3(0, 0, -100);
	
	//---------------------------------------------------------
	// Public methods
	//---------------------------------------------------------
	//---------------------------------------------------------
	// アクセサ
	//---------------------------------------------------------
	
	// 状態を取得
	public State GetState()
	{
		return m_state;
	}
	
	// 状態を設定
	void SetState(State state)
	{
		m_state = state;
	}

	// 状態を読み込む
	public void LoadState(State state)
	{
		m_state = state;
	}

    /// <summary>
    /// Parent transform for every card object InitCardList creates, including the saver object.
    /// </summary>
    [SerializeField]
    private GameObject m_deckRoot = null;
    /// <summary>
    /// Parent for supporter objects from AddSupporter; when null, they stay parented to this
    /// manager's own object.
    /// </summary>
    [SerializeField]
    private GameObject m_supporterRoot = null;

    [SerializeField]
    private GameObject m_exAwakeSupporterRoot = null;

	State m_state;

	// デッキカードの初期位置
	static readonly Vector3 DEFAULT_ESCAPE_CARD_POSITION = new Vector3(0, 1000, -100);

	
	// カードのリスト
	List<UserDeckData> m_deckData = new List<UserDeckData>();       // 撤退カード以外の、デッキを構成しているUserDeckDataのリスト
	/// <summary>
	/// Current deck order. It starts in creation order, but ApplyPlayerStatus can reorder it or
	/// swap the escape card into it, so it can differ from m_defaultDeckCards.
	/// </summary>
	List<Card> m_cards = new List<Card>();
	List<Card> m_defaultDeckCards = new List<Card>();   // 撤退カード以外の、デッキを構成しているCardのリスト
	/// <summary>
	/// Separate card object created in InitCardList. ApplyPlayerStatus can exchange it with a deck
	/// card, so it does not always refer to the object named "Saver".
	/// </summary>
	Card m_escapeCard = null;
	Card m_leaderCard = null;
	Card m_saverCard = null;
	Card m_speakCard = null;

	// スキル発動対象となるカードのリスト
	List<Card> m_summonList = new List<Card>();
	List<Supporter> m_supportSummonList = new List<Supporter>();
	List<ExAwakeSupporter> m_exAwakeSupporterSummonList = new List<ExAwakeSupporter>();
	List<Card> m_answerSkillList = new List<Card>(); 
	List<AwakeSkillExecInfo> m_awakeSkillExecList = new List<AwakeSkillExecInfo>();
	List<Card> m_risedCardList = new List<Card>();
	List<Supporter> m_supporterList = new List<Supporter>();
	int m_activeAttr = 0;

    

    //進化スキル残り回数
    float ASkillTime = 0;
    public int ComboNumForAS { get; private set; }
    public int ASVariableComboNum{ get; private set; }
    //覚醒スキル残り回数
    float m_awakeSkillTime = 0;
    ExAwakeSupporter m_exAwakeSupporter = null;

	//---------------------------------------------------------
	// Public methods
	//---------------------------------------------------------
	//---------------------------------------------------------
	// アクセサ
	//---------------------------------------------------------
	// デッキのカードリストを取得
	public List<UserDeckData> GetDeckData()
	{
		return m_deckData;
	}
	
	// カードのリストを取得
	public List<Card> GetCardList()
	{
		return m_cards;
	}
    
    /// <summary>
    /// カードのインデックスを取得する.
    /// </summary>
    /// <returns>The card index.</returns>
    /// <param name="_c">探すカードを指定する.</param>
	public int GetCardIndex(Card _c){
		// Linear search comparing with ==; returns the first matching index, or -1 when the card
		// is not in m_cards.
		int n = -1;
		for(int i = 0; i < m_cards.Count; i++){
			if(m_cards[i] == _c){
				n = i;
				break;
			}
		}
		return n;
	}

	/// <summary>
	/// 指定されたカードのすぐ左隣りのカードと、すぐ右隣りのカードのリストを取得する
	/// カードが両端にある場合は、存在する方だけを返す
	/// </summary>
	public List<Card> GetCardListLeftRight(Card _c) {
		// Example: with five cards, index 0 yields only m_cards[1], index 2 yields m_cards[1] then
		// m_cards[3], and index 4 yields only m_cards[3]. The left neighbour is always added
		// first.
		List<Card> obj = new List<Card>();
		int cardIndex = GetCardIndex(_c);
		if (cardIndex == -1) { // カードが見つからない(ない場合はありえないが、念のため)
			return obj;
		}
		else { // カードが見つかった
			if (cardIndex != 0) { // 最も左でない
				obj.Add(m_cards[cardIndex - 1]);
			}
			if (cardIndex + 1 < m_cards.Count) { // 最も右でない
				obj.Add(m_cards[cardIndex + 1]);
			}
			return obj;
		}
	}

	// Saverを除いたデッキカードのリストを取得
	public List<Card> GetDefaultCardList()
	{
		return m_defaultDeckCards;
	}
    
    /// <summary>
    /// すでに生成されているカードの順番を取得する.
    /// </summary>
    /// <returns>The deck index.</returns>
    /// <param name="_c">探すカードを指定する.</param>
	public int GetDefaultCardIndex(Card _c)
	{
		// Same search as GetCardIndex, but over the order captured at InitCardList, so the result
		// stays fixed after m_cards is reordered.
		int deckIndex = -1;
		for(int i=0; i<m_defaultDeckCards.Count; i++){
			if(m_defaultDeckCards[i] == _c)
			{
				deckIndex = i;
				break;
			}
		}
		return deckIndex;
	}
	
	// 撤退用カードを取得
	public Card GetEscapeCard()
	{
		return m_escapeCard;
	}
	
	public bool HasEscapeCard
	{
		get
		{
			// False both when no escape card exists and when the existing one is dead.
			return m_escapeCard != null && !m_escapeCard.IsDead();
		}
	}
	// 先頭カードを取得
	public Card GetLeaderCard()
	{
		return m_leaderCard;
	}
	
	// サポートカードを取得
	public Card GetSaverCard()
	{
		return m_saverCard;
	}

    public Card GetSpeakCard()
    {
        return m_speakCard;
    }

    /// <summary>
    /// サポーターを取得する.
    /// </summary>
    /// <returns></returns>
    public List<Supporter> GetSupporterList()
    {
        return m_supporterList;
    }

    public ExAwakeSupporter GetExAwakeSupporter()
    {
        return m_exAwakeSupporter;
    }

    /// <summary>
    /// 正解時発動スキル
    /// </summary>
    public List<Card> answerSkillList { get { return m_answerSkillList; } }


	/// <summary>
	/// 外部に渡したメインカメラの取得
	/// </summary>
	UnityEngine.Camera m_externalCamera;
	public UnityEngine.Camera ExternalCamera	{
		get{	return m_externalCamera;	}
	}
	/// <summary>
	/// メインカメラ変更時の処理
	/// </summary>
	public void SetExternalCamera(UnityEngine.Camera cam){
		m_externalCamera = cam;
		// The phone-type FOV offset is added to the camera's current value, so each call on the
		// same camera adds it again.
		m_externalCamera.fieldOfView += PhoneTypeAdjustManager.GetAdjustFov();
	}
	public void ResetExternalCamera(){
		// Goes back to the camera component on this object, without undoing the FOV offset added
		// by SetExternalCamera.
		m_externalCamera = this.camera;
	}
	/// <summary>
	/// 外部に渡したUIカメラの取得
	/// </summary>
	UnityEngine.Camera m_externalUICamera;
	public UnityEngine.Camera ExternalUICamera	{
		get{	return m_externalUICamera;	}
	}
	/// <summary>
	/// UIカメラ変更時の処理
	/// </summary>
	public void SetExternalUICamera(UnityEngine.Camera cam){
		m_externalUICamera = cam;
	}
	public void ResetExternalUICamera(){
		m_externalUICamera = this.camera;
	}

	/// <summary>覚醒スキル(戦闘召喚)HP減少エフェクト表示フラグ.</summary>
	float m_asHpReduceEffectCounter = 0.0f;

	/// <summary>覚醒スキル(ノックバック)HP減少エフェクト表示フラグ.</summary>
	float m_awakeHpReduceEffectCounter = 0.0f;

    #region Special Mode Effect

    #region Param
    private const float CARD_APPEAR_ANIMATION_OFFSETX = 530f;
    private const float FADE_START_DELAY_TIME = 0.0f;
    private const float FADE_IN_FINISH_TIME = 0.2f;
    private const float FADE_KEEP_TIME = 1.0f;
    private const float FADE_OUT_FINISH_TIME = 0.5f;
    private const float LEGENDMODE_EFFECT_START_TIMER = 0.1f;
    private const float LEGENDMODE_CARD_EFFECT_DELAY_TIMER = 0.0f;
    private const float LEGENDMODE_FINISH_WAIT_TIMER = 1.0f;
    private const float LEGEND_FINISH_WAIT_TIMER = 1.5f;
    private const float LEGEND_FINISH_WAIT_TIMER_ADDITIONAL = 0.3f;
    #endregion

    EffectState m_effectState = EffectState.None;
    GameObject m_effectFader = null;
    float m_effectGeneralValue = 0f;
    bool m_isEnableInvokeEffect = false;

    #region Legend
        float m_legendEffectValue = 0f;
        Action m_legendEffectEndAction = null;
        bool m_isNotCallLegendEffectEndAction = false;
        bool m_isNeedAdditionalEffect = false;
        float m_legendEffectAdditionalValue = 0f;
        bool m_isCompleteFadeOut = false;

        List<Card> m_candidateLegendModeCardList = new List<Card>();
        Dictionary<SkillData, Card> m_legendEffectSkillDataDic = new Dictionary<SkillData, Card>();
        List<SkillData> m_legendEffectSkillDataList = new List<SkillData>();
        Dictionary<SkillData, Card> m_legendEffectAdditionalSkillDataDic = new Dictionary<SkillData, Card>();
        List<SkillData> m_legendEffectAdditionalSkillDataList = new List<SkillData>();
        List<Enemy> m_awakeDeathWarrantTargetEnemy = null;//No.463 消えてしまうので一時的にポインタ保持しておく

        public List<SkillData> GetReservedLegendSkillDataList() { return m_legendEffectSkillDataList; }

        GameObject m_legendCamera = null;
        Action m_battleStartAwakeEndAction = null;
        bool m_isFinishedBattleStartAwakeEffect = false;
        Dictionary<SkillData, Card> m_battleStartAwakeSkillDataDic = new Dictionary<SkillData, Card>();

        void CallLegendEffectEndAction()
        {
            // The suppress flag skips exactly one end callback and then clears itself, so the next
            // call runs normally.
            if (m_isNotCallLegendEffectEndAction)
            {
                m_isNotCallLegendEffectEndAction = false;
                return;
            }
            if (m_legendEffectEndAction != null)
            {
                m_legendEffectEndAction();
            }
        }

        public GameObject GetLegendCamera() { return m_legendCamera; }
        public void SetLegendCamera( GameObject obj ) { m_legendCamera = obj; }

        bool m_isCalcRarelyLegendModeAwake = false;
        public bool GetCalcRarelyLegendModeAwakeFlag() { return m_isCalcRarelyLegendModeAwake; }
        public void SetCalcRarelyLegendModeAwakeFlag( bool flag ) { m_isCalcRarelyLegendModeAwake = flag; }
    #endregion

        #region DeathAwake
        private Action m_deathAwakeEndAction = null;
        private bool m_isFinishedDeathAwakeEffect = false;

        /// <summary>死亡時発動効果処理済み。</summary>
        Dictionary<SkillData, long> m_deathAwakeSkillDataDic = new Dictionary<SkillData, long>();
        /// <summary>死亡時発動効果処理済み。プロティ。</summary>
        public Dictionary<SkillData, long> DeathAwakeSkillDataDic
        {
            get { return m_deathAwakeSkillDataDic; }
            set { m_deathAwakeSkillDataDic = value; }
        }
        #endregion

        #region RewindQuizAwake
        private Action m_rewindQuizAwakeEndAction = null;
        private bool m_isFinishedQuizIncorrectAwakeEffect = false;
        #endregion

    #region Reflection
    
    private float m_reflectionTime = 0f;
    private int m_reflectionCount = 0;
	bool m_reflectionTornadoSEFlag = false;
	bool m_reflectionNeedleSEFlag = false;
	bool m_reflectionMagicTornadoSEFlag = false;
	bool m_reflectionMagicCircleSEFlag = false;
    List<Card> m_reflectionCardList = new List<Card>();
	
    public List<Card> GetRelectionCardList() { return m_reflectionCardList; }
	public bool ReflectionTornadoSEFlag {
		get { return m_reflectionTornadoSEFlag; } set { m_reflectionTornadoSEFlag = value; }
	}
	public bool ReflectionNeedleSEFlag {
		get { return m_reflectionNeedleSEFlag; } set { m_reflectionNeedleSEFlag = value; }
	}
	public bool ReflectionMagicTornadoSEFlag {
		get { return m_reflectionMagicTornadoSEFlag; } set { m_reflectionMagicTornadoSEFlag = value; }
	}
	public bool ReflectionMagicCircleSEFlag {
		get { return m_reflectionMagicCircleSEFlag; } set { m_reflectionMagicCircleSEFlag = value; }
	}
	public void ClearSEFlag(){
		m_reflectionTornadoSEFlag = false;
		m_reflectionNeedleSEFlag = false;
		m_reflectionMagicTornadoSEFlag = false;
		m_reflectionMagicCircleSEFlag = false;
	}
    
    #endregion

	#region EnhanceSE
		bool m_useMoraleEnhanceSE = true;
		public void UseMoraleEnhanceSE(){
			m_useMoraleEnhanceSE = false;
		}
	#endregion

    public int ChargeCompleteCount { get; set; }
    #endregion

	GameObject window = null;
	GameObject escapeEffect = null;
	Vector3 escapePosition = new Vector3(0,5,-150);

	//入れ替え演出で使用する、直前にデッキに来たカードのカードID
	long saverArrivedCardID;
	//入れ替え演出で使用する、直前にデッキに来たSaver死亡状態予想
	bool isSaverDeadArrived;

	GameObject mutualFollowBonus = null;
	ES_SSStealState m_esSSStealState;

	// 召喚演出
	float SummonTime = 0f;
	int summonCount = 0;
	float hideMovePrevPosY = 0f;

	// サポーターUIの退避
	private const float SUPPORTER_HIDE_LOCAL_POSITION_X = -500f;
	private const float EX_AWAKE_SUPPORTER_HIDE_LOCAL_POSITION_X = 600f;
	bool m_isHidingSupporterUI = false;
	float m_hideMoveSupporterUIPrevPosX = 0f;
	bool m_isHidingExAwakeSupporter = false;
	float m_hideMoveExAwakeSupporterPrevPosX = 0f;

    /// <summary>
    /// 召喚演出用カウントを、ジョブによって有利不利を分けたい時に使用します.
    /// </summary>
    int m_enemyKillCount;
    
    /// <summary>
    /// 指輪 : Enemyを倒した数を加算します.
    /// </summary>
    public void IncrementEnemyKillCount()
    {
        // Counts up without limit until ClearEnemyKillCount or SetEnemyKillCount resets it.
        m_enemyKillCount++;
    }

    public void ClearEnemyKillCount()
    {
        m_enemyKillCount = 0;
    }

    public int GetEnemyKillCount()
    {
        return this.m_enemyKillCount;
    }
    public void SetEnemyKillCount(int enemyKillCount)
    {
        this.m_enemyKillCount = enemyKillCount;
    }

    float[] offset_y = new float[]{ -35,-55,-230,3.15f,-170,-55,-227,-304,-700,-307,130 };

    /// <summary>
    /// The row is chosen by the number of cards acting at once: row n-1 holds n x-positions spread
    /// around 0, and five rows cover up to five simultaneous summons. The five-card row sits lower,
    /// at y 1740 instead of 1780.
    /// </summary>
    static readonly Vector3[][] CARD_ACTION_POSITIONS = new Vector3[][]{
		new Vector3[]{ new Vector3(0, 1780, -100), },
		new Vector3[]{ new Vector3(-100, 1780, -100), new Vector3(100, 1780, -100) },
		new Vector3[]{ new Vector3(-140, 1780, -100), new Vector3(0, 1780, -100), new Vector3(140, 1780, -100) },
		new Vector3[]{ new Vector3(-165, 1780, -100), new Vector3(-55, 1780, -100), new Vector3(55, 1780, -100), new Vector3(170, 1780, -100) },
		new Vector3[]{ new Vector3(-180, 1740, -100), new Vector3(-90, 1740, -100), new Vector3(0, 1740, -100), new Vector3(90, 1740, -100), new Vector3(180,1740,-100) 
//同時召喚上限５人
	}};

	protected override void Initialize()
	{
	}
		
	public void ResetAction()
	{
		// Each card's raid state is reset first. All iTweens on this object are then forced to
		// completion, so InitCardState does not start from a half-finished tween.
		foreach( Card c in m_cards )	{
			c.RaidResetCard();
		}
		iTween.Complete(gameObject);
		InitCardState();
	}
    
    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="cardDataList">Array of UserData in field.</param>
	public void Init(ArrayList cardDataList) {
		// Depends on InitCardList having created m_escapeCard. The ball line is hidden on every
		// deck card and also on the escape card, which is not in m_cards.
		InitCardList(cardDataList);
		foreach(Card c in m_cards)
			c.ball.line.gameObject.SetActive(false);
		m_escapeCard.ball.line.gameObject.SetActive(false);
	}

	void InitCardList(ArrayList cardDataList)
	{
		// Old objects are destroyed and m_deckData is cleared before rebuilding, so calling this
		// again replaces the deck instead of adding to it.
		DestroyCardList();
		
		m_deckData.Clear();
		
		UnityEngine.Object objCardUI = Resources.Load("Prefabs/Battle/CardUI");
		
		// 指定されたカード情報からカードを作成
		int max = cardDataList.Count;
		for(int i = 0; i < max; ++i)
		{
			UserDeckData valueObject = cardDataList[i] as UserDeckData;
			// Entries that are not UserDeckData are skipped, but names still use i+1. If the
			// second entry is skipped, the cards are named "Card1" and "Card3". m_cards and
			// m_deckData stay parallel.
			if(valueObject != null)
			{
				// カードの作成
				GameObject obj = (GameObject)Instantiate(objCardUI);
				obj.name = "Card" + (i + 1);
				
				obj.transform.parent = m_deckRoot.transform;
				obj.transform.localPosition = DEFAULT_CARD_POSITION;
				obj.transform.localScale = Vector3.one;
				obj.transform.localRotation = Quaternion.identity;
				
				obj.SetActive(true);
				
				Card card = obj.GetComponent<Card>();
				
				card.SetUserDeckData(valueObject);
                
				// リストに作成したカードの情報を追加
				m_cards.Add(card);

                m_deckData.Add(valueObject);
			}
		}

		// サポートの作成
		GameObject objSaver = (GameObject)Instantiate(objCardUI);
		objSaver.name= "Saver";
		objSaver.transform.parent = m_deckRoot.transform;
		objSaver.transform.localPosition = DEFAULT_ESCAPE_CARD_POSITION;
		objSaver.transform.localScale = Vector3.one;
		objSaver.transform.localRotation = Quaternion.identity;

		objSaver.SetActive(true);
		
		Card escapeObj = objSaver.GetComponent<Card>();
		m_escapeCard = escapeObj;

		// Snapshot of the deck before any swap; the escape card is never part of it.
		m_defaultDeckCards.Clear();
		m_defaultDeckCards.AddRange(m_cards);

		// The leader is the first deck card, or null for an empty deck. The saver reference starts
		// equal to the escape card.
		m_leaderCard = m_cards.Count <= 0 ? null : m_cards[0];
		m_saverCard = m_escapeCard;
		int speakCardIndex = EL_Singleton<PlayersStatus>.GetInstance().GetSpeakCardIndex(EL_Singleton<GameManager>.GetInstance().GetMainDeckNo());
		// A saved speak index outside 0..Count-1 falls back to the first card.
		if(speakCardIndex < 0 || speakCardIndex >= m_cards.Count){
			speakCardIndex = 0;
		}
		m_speakCard = m_cards[speakCardIndex];


        // Damage-up parameters are set before InitCardState, so the state reset already sees the
        // cards' final parameters.
        SetCardAllAwakeAndAdvDamageUpParam();

		InitCardState();
	}
	
	void DestroyCardList()
	{
		// Both the deck cards and the escape card object are destroyed. m_defaultDeckCards is
		// refilled later by InitCardList.
		foreach( Card c in m_cards ) {
			Destroy( c.gameObject );
		}
		m_cards.Clear();

		if( m_escapeCard != null ) {
			Destroy( m_escapeCard.gameObject );
			m_escapeCard = null;
		}
	}
    
    /// <summary>
    /// ヘルパーのカードを作る.
    /// </summary>
    /// <param name="_saver">ヘルパーのカードの情報.</param>
	public void SetSaverCard(UserDeckData _saver) {
		// A null argument leaves the escape card and the helper user ID unchanged. Otherwise the
		// helper's user ID is recorded on GameManager, and the object is briefly activated for
		// SetUserDeckData and left inactive afterwards.
		if (_saver == null) {
			return;
		}
		EL_Singleton<GameManager>.GetInstance().currentHelperUserId = EL_Singleton<GameManager>.GetInstance().currentHelpUserStatusData.userId;
		m_escapeCard.gameObject.SetActive(true);
		m_escapeCard.SetUserDeckData(_saver);
		m_escapeCard.gameObject.SetActive(false);
	}
	
	/// <summary>バトル終了時にカードのHPを回復.</summary>
	public void ResetCardHealthAll()
	{
		if(m_cards == null) return;
		
		int n = m_cards.Count;
		for(int i=0; i<n; i++)
		{
            // The HP ratio is sampled before and after the reset, so observers get both values,
            // for example 0.25 then 1.0 for a card restored to full.
            var preRatio = Utils.CalcHpRatioForSpecialSkillWindow(m_cards[i]);
			m_cards[i].ResetCardHealth();
			m_cards[i].param.AdjustHp();
			m_cards[i].UpdateHpGage();
            var postRatio = Utils.CalcHpRatioForSpecialSkillWindow(m_cards[i]);
            m_cards[i].NotifyObserverHPRatioChanged(preRatio, postRatio);
		}
	}
    
    /// <summary>
    /// PlayerStatusの内容をマネージャーに適用する.
    /// </summary>
    public void ApplyPlayerStatus ()
    {
        // カードを一度削除
        foreach (Card c in m_cards) {
            c.gameObject.SetActive(false);
        }

        if (EL_Singleton<PlayersStatus>.GetInstance().deckCardID.Length <= 0) {
             // 前回保存した情報がない
            if (0 <= EL_Singleton<PlayersStatus>.GetInstance().saversIndex && m_escapeCard.param != null) {
                // サポートカードあり：撤退カードとデッキカードを入れ替える
                int index = EL_Singleton<PlayersStatus>.GetInstance().saversIndex;
                // With no saved order but a usable escape card, the deck card at saversIndex and
                // the escape card trade places. The displaced deck card becomes the new escape
                // card.
                Card card = m_cards[index];
                m_cards[index] = m_escapeCard;
                m_escapeCard = card;
            }
            // 保存（dirtyフラグ立てるだけ）
            SaveDeckData ();
        } else {
            // プレイヤーステータスからIDを取り出す

            long[] deckCardId = EL_Singleton<PlayersStatus>.GetInstance().deckCardID;
            long escapeCardId = EL_Singleton<PlayersStatus>.GetInstance().escapeCardID;

            // IDからデッキと撤退カードのリストを取得
            List<Card> listCardAll = GetCardListAll ();
            List<Card> listCard = new List<Card> ();
            foreach (long id in deckCardId) {
                // Each saved ID is looked up in the list GetCardListAll returns. IDs with no match
                // are dropped, which shortens listCard.
                Card tmp = listCardAll.Find (card => card.param.id == id);
                if (tmp != null) {
                    listCard.Add (tmp);
                }
            }
            // The saved order is applied only when every slot was found; otherwise m_cards keeps
            // its current order, and SaveDeckData then overwrites the saved IDs with it. A
            // negative or unmatched escape ID clears the escape card's param.
            if (m_cards.Count == listCard.Count) {
                // カードの枚数が一致したら更新する
                m_cards = listCard;
                if (0 <= escapeCardId) {
                    Card tmp = listCardAll.Find (card => card.param.id == escapeCardId);
                    if (tmp != null) {
                        m_escapeCard = tmp;
                    } else {
                        // 所持していないので撤退カードは無しにする
                        m_escapeCard.param = null;
                    }
                } else {
                    // 撤退カード無し
                    m_escapeCard.param = null;
                }
            }
            // 保存（dirtyフラグ立てるだけ）
            SaveDeckData ();
        }

        // 撤退カードが撤退できるかどうかの判定をカードのgameObjectを非アクティブ前後で行っていて、
        // 撤退カード無し(param == null)時にゲームオブジェクトが間違って非アクティブになっていたらしいので、
        // カードのゲームオブジェクトの非アクティブ化はここで行う
        InitCardObject();
    }
    
    /// <summary>
    /// デッキを保存する.
    /// </summary>
    public void SaveDeckData ()
    {
        // Deck IDs are always overwritten. The escape ID is written only when the escape card has
        // a param, so a cleared escape card leaves the previously stored ID in PlayersStatus.
        EL_Singleton<PlayersStatus>.GetInstance().deckCardID = GetDeckCardID ().ToArray ();
        if (m_escapeCard.param != null) {
            EL_Singleton<PlayersStatus>.GetInstance().escapeCardID = m_escapeCard.param.id;
        }
        EL_Singleton<PlayersStatus>.GetInstance().SaveDeckData ();
    }
    
    /// <summary>
    /// サポーターを追加する.
    /// </summary>
    /// <param name="data">サポーターのデータ.</param>
    /// <param name="holder">サポーターのリソース.</param>
    public void AddSupporter(SupporterData data, ResourceHolder holder, bool isResume = false) {
		// The supporter is parented to this object first and re-parented to m_supporterRoot when
		// that is set. It joins m_supporterList only if the prefab has a Supporter component.
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Supporter"));
		Transform supporterTf = obj.transform;
		supporterTf.parent = gameObject.transform;
		if (m_supporterRoot != null) {
			supporterTf.parent = m_supporterRoot.transform;
		}
		supporterTf.localPosition = Vector3.zero;
		supporterTf.localScale = Vector3.one;
		Supporter supporter = obj.GetComponent<Supporter>();
		if (supporter != null) {
			supporter.Setup(data, holder, isResume);
			m_supporterList.Add(supporter);
		} 
    }

    /// <summary>
    /// サポーターを持っているかどうかの確認.
    /// </summary>
    /// <returns><c>true</c>, if supporter was haved, <c>false</c> otherwise.</returns>
    public bool HasSupporter() {
		// False for both a null list and an empty one.
		if (m_supporterList == null) {
			return false;
		}
		return m_supporterList.Count > 0;
    }

    public int LotterySupporter(QuizData quiz)
    {
        if (m_supporterList == null)
        {
            return 0;
        }

        // Only Panel-type supporters that CanBattleAction for this quiz take part, each weighted
        // by Percentage.
        int totalPercentage = 0;
        List<Supporter> enabledList = new List<Supporter>();
        for (int i = 0; i < m_supporterList.Count; i++)
        {
            if (m_supporterList[i].GetSupporterType() != Supporter.SupporterType.Panel)
            {
                continue;
            }

            if (m_supporterList[i].CanBattleAction(quiz))
            {
                enabledList.Add(m_supporterList[i]);
                totalPercentage += m_supporterList[i].Percentage;
            }
        }

        if (totalPercentage <= 0)
        {
            return 0;
        }
        // The pool is raised to at least 100, and a draw past every weight returns 0. Example:
        // weights 30 and 20 give a pool of 100; draws 0–29 pick the first, 30–49 the second, and
        // 50–99 return 0.
        totalPercentage = Mathf.Max(totalPercentage, 100);
        int randomValue = UnityEngine.Random.Range(0, totalPercentage);
        for(int i = 0; i < enabledList.Count; i++)
        {
            Supporter testSupporter = enabledList[i];
            randomValue -= testSupporter.Percentage;
            if (randomValue < 0)
            {
                return testSupporter.ID;
            }
        }
        return 0;
    }

    /// <summary>
    /// イベントタイプのサポーターを取得する
    /// </summary>
    /// <param name="eventType"></param>
    /// <returns></returns>
    public List<Supporter> GetSupporterListByType(Consts.EVENT_DUNGEON_PLAY_TYPE eventType) {
        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        if (gameManager == null) {
            return null;
        }
        QuestStepData stage = gameManager.GetCurrentQuestStepData();
        if (stage == null) {
            return null;
        }

        if (!HasSupporter()) {
            return null;
        }
        
		List<Supporter> supporterList = new List<Supporter>();
        foreach(Supporter supporter in m_supporterList)
        {
            // The test compares the argument with the stage's play type, not with each supporter.
            // The result therefore holds every supporter when they match and none when they
            // differ.
            if (eventType == stage.eventInfo.eventDungeonPlayType)
            {
                supporterList.Add(supporter);
            }
        }
        return supporterList;
    }

	// サポートUIを表示しているか
	public bool HasSupporterListByType(Consts.EVENT_DUNGEON_PLAY_TYPE eventType) {
		// Null results (no GameManager, stage or supporters) and empty results both count as
		// false.
		var supporterList = GetSupporterListByType( eventType );
		return supporterList!=null && supporterList.Count>0;
	}

	
	/// <summary>表示しているサポートUIを返す。</summary>
	public MonoBehaviour GetSupporterUI()
	{
		// Only the first supporter's UI is ever returned.
		if(m_supporterList.Count>0)
		{
			return m_supporterList[0].GetSupporterUI();
		}
		else
		{
			return null;
		}
	}


	#region Special Mode Effect

    /// <summary>Special Modeのエフェクト演出の終了確認.</summary>
    /// <returns>真偽値</returns>
	public bool IsFinishSpecialModeEffect()
	{
		return (m_effectState == EffectState.None);
	}

	/// <summary>カード移動を更新する処理</summary>
    void UpdateEffect()
    {
        // Runs one step of the active sequence per call. Each sequence waits for a timer or a
        // completion flag before taking the next queued skill, so effects never overlap.
        if (m_effectState == EffectState.None) return;

        switch(m_effectState)
        {
            case EffectState.InvokeLegendMode:
                OnUpdateLegendModeEffect();
                break;
            case EffectState.InvokeLegendBuff:
                // The timer counts down by frame time. A new skill is taken from the queue only
                // when it reaches zero, and an empty queue leads either to the additional-effect
                // stage or to None with the end callback.
                m_legendEffectValue += -Time.deltaTime;
                if (m_legendEffectValue <= 0.0f)
                {
                    if (m_legendEffectSkillDataDic.Count <= 0)
                    {
                        if (m_isNeedAdditionalEffect)
                        {
                            m_isNeedAdditionalEffect = false;
                            m_effectState = EffectState.InvokeLegendBuffAdditionalEffect;
                        }
                        else
                        {
                            m_effectState = EffectState.None;
                            CallLegendEffectEndAction();
                        }
                        OnCompleteKeepHalfFade();
                    }
                    else
                    {
                        // The list gives the order and the dictionary gives the card for each
                        // skill, so both must be changed together. A lookup for a skill that is
                        // missing from the dictionary would throw.
                        SkillData skillData = m_legendEffectSkillDataList[0];
                        m_legendEffectSkillDataList.Remove(skillData);
                        Card card = m_legendEffectSkillDataDic[skillData];
                        m_legendEffectSkillDataDic.Remove(skillData);

                        if (skillData != null && card != null)
                        {
                            // The without-expression path leaves the timer at or below zero, so
                            // the next queued skill is taken on the following frame. The normal
                            // path waits LEGEND_FINISH_WAIT_TIMER (1.5 s).
                            if (skillData.IsLegenModeActiveAwakeWithOutExpression())
                            {
                                SetupAwakeLegendEffectWithOutExpression(skillData, card);
                            }
                            else
                            {
                                SetupAwakeLegendEffect(skillData, card);
                                m_legendEffectValue = LEGEND_FINISH_WAIT_TIMER;
                            }
                        }
                    }
                }
                break;
            case EffectState.InvokeLegendBuffAdditionalEffect:
                // The additional effects do not start counting down until m_isCompleteFadeOut is
                // set. Each one then waits LEGEND_FINISH_WAIT_TIMER_ADDITIONAL (0.3 s).
                if (!m_isCompleteFadeOut)
                {
                    break;
                }

                m_legendEffectAdditionalValue += -Time.deltaTime;
                if (m_legendEffectAdditionalValue <= 0.0f)
                {
                    if (m_legendEffectAdditionalSkillDataDic.Count <= 0)
                    {
                        m_effectState = EffectState.None;
                        CallLegendEffectEndAction();
                    }
                    else
                    {
                        SkillData skillData = m_legendEffectAdditionalSkillDataList[0];
                        m_legendEffectAdditionalSkillDataList.Remove(skillData);
                        Card card = m_legendEffectAdditionalSkillDataDic[skillData];
                        m_legendEffectAdditionalSkillDataDic.Remove(skillData);

                        if (skillData != null && card != null)
                        {
                            SetupAwakeLegendEffectAdditional(skillData, card);
                            m_legendEffectAdditionalValue = LEGEND_FINISH_WAIT_TIMER_ADDITIONAL;
                        }
                    }
                }
                break;
            case EffectState.InvokeBattleStartAwake:
                if (m_isFinishedBattleStartAwakeEffect == false)
                {
                    break;
                }
                // Each effect's callback sets the finished flag, which lets the next frame take
                // another skill. An empty dictionary ends the sequence and calls the end action.
                if (m_battleStartAwakeSkillDataDic.Count <= 0)
                {
                        m_effectState = EffectState.None;
                        if (m_battleStartAwakeEndAction != null)
                        {
                            m_battleStartAwakeEndAction();
                        }
                }
                else
                {
                    SkillData skillData = m_battleStartAwakeSkillDataDic.Keys.First();
                    Card card = m_battleStartAwakeSkillDataDic[skillData];
                    m_battleStartAwakeSkillDataDic.Remove(skillData);

                    if (skillData != null && card != null)
                    {
                        m_isFinishedBattleStartAwakeEffect = false;
                        CreateBattleStartAwakeSkillEffect(skillData, card, () => { m_isFinishedBattleStartAwakeEffect = true; });
                    }
                }
                break;
            case EffectState.InvokeDeathAwake:
                if (m_isFinishedDeathAwakeEffect == false)
                {
                    break;
                }
                // Entries map a skill to a card ID, resolved through GetCardByID. A unique
                // death-awake type also removes every other queued entry of that type, so it plays
                // once.
                var dic = GetInvokeDeathAwake();
                if (dic.Count <= 0)
                {
                    m_effectState = EffectState.None;
                    if (m_deathAwakeEndAction != null)
                    {
                        m_deathAwakeEndAction();
                    }
                }
                else
                {
                    SkillData skillData = dic.Keys.First();
                    Card card = GetCardByID(dic[skillData]);
                    m_deathAwakeSkillDataDic.Remove(skillData);
                    if (IsUniqueDeathAwake(skillData.type))
                    {
                        RemoveAllDeathAwake(skillData.type);
                    }

                    if (skillData != null && card != null)
                    {
                        m_isFinishedDeathAwakeEffect = false;
                        CreateDeathAwakeSkillEffect(skillData, card, () => { m_isFinishedDeathAwakeEffect = true; });
                    }
                }
                break;
            case EffectState.InvokeRewindQuizAwake:
                if (m_isFinishedQuizIncorrectAwakeEffect == false)
                {
                    break;
                }
                // The end action is cleared after running, so it fires once per rewind-quiz
                // sequence.
                m_effectState = EffectState.None;
                if (m_rewindQuizAwakeEndAction != null)
                {
                    m_rewindQuizAwakeEndAction();
                    m_rewindQuizAwakeEndAction = null;
                }
                break;
            default:
                break;
        }
    }

    void OnUpdateLegendModeEffect()
    {
        // Each time the timer expires, every pending candidate card starts its legend effect, then
        // there is a 1.0 s wait. When no candidates remain, HP is reset and the queued buff skills
        // start, or the sequence ends at once if none are queued.
        m_effectGeneralValue += -Time.deltaTime;
        if (m_effectGeneralValue <= 0.0f)
        {
            if (m_candidateLegendModeCardList.Count <= 0)
            {
                ResetCardHealthAll();

                if (m_legendEffectSkillDataDic.Count > 0)
                {
                    m_effectState = EffectState.InvokeLegendBuff;
                    ToMoreFade();

                    // A fresh target list is created each time the buff stage begins, so targets
                    // from an earlier run are not carried over.
                    if ( m_awakeDeathWarrantTargetEnemy != null ){
						m_awakeDeathWarrantTargetEnemy.Clear();
                    }
					m_awakeDeathWarrantTargetEnemy = new List<Enemy>();
                }
                else
                {
                    m_effectState = EffectState.None;
                    CallLegendEffectEndAction();
                    OnCompleteKeepHalfFade();
                    return;
                }
            }
			foreach(Card card in m_candidateLegendModeCardList)
			{
				card.SetupLegendModeEffect();
			}
            m_candidateLegendModeCardList.Clear();
            m_effectGeneralValue = LEGENDMODE_FINISH_WAIT_TIMER;
        }
    }

    public bool IsFinishEffectInvokeLegendMode()
    {
        return m_effectState == EffectState.None;
    }

    public bool IsEnableEffectInvokeLegendMode()
    {
        return m_isEnableInvokeEffect;
    }

    #endregion

    #region ShortcutToPetit

    private bool m_isHiding;
    private Vector3 m_deckPrevPosForHiding;

    #endregion
}
