/*
 * Turns a server-supplied record of one opponent's quiz answers into per-turn results, then
 * replays them on screen against the running answer clock. SetData feeds SetupFromData, which
 * splits the result and time strings ('|' between battles, ',' between turns) into
 * m_userAnswerData and the per-battle turn counts. During play, CheckTime records the current
 * battle and turn and calls Move once the recorded time is passed; ShowVoice and CheckClear later
 * read that same battle and turn. A small state machine drives the clear animation: CheckClear
 * sets CLEAR, SetClearEffect arms CLEAR_MOVE, and Update, OnClearMoved and OnClearAway step
 * through CLEAR_MOVING to CLEAR_MOVED. destroyWindow cuts that sequence short and sets CLEARED.
 */
using UnityEngine;
using System.Collections.Generic;

public class PvnPlayer : MonoBehaviour
{
	//-------------------------------------------------------------
	// member class/struct.
	//-------------------------------------------------------------	

	// subscribe data.
	public class PvnPlayerAnswerData
	{
		/// <summary>
		/// Holds a PvnBattleManager.CollectFlag value, either NG or OK, as ParseCollectFlag returns
		/// it.
		/// </summary>
		int m_correctFlag;
		/// <summary>
		/// Time parsed from the server time string; CheckTime compares the live answer time against
		/// it.
		/// </summary>
		float m_answeredTime;

		public PvnPlayerAnswerData(int _correctFlag, float _answeredTime)
		{
			m_correctFlag = _correctFlag;
			m_answeredTime = _answeredTime;
		}

		public int CorrectFlag
		{
			get { return m_correctFlag; }
			set { m_correctFlag = value; }
		}

		public float AnsweredTime
		{
			get { return m_answeredTime; }
			set { m_answeredTime = value; }
		}
	}

	// Server response data temporary .
	public class PvnPlayerUIData
	{
		/// <summary>
		/// Raw server strings, kept unparsed until SetupFromData.
		/// </summary>
		public string name;
		public string quizTime;
		public string quizResult;
		public PvnPlayerUIData()
		{
		}
	}

	/// <summary>
	/// SetClearEffect, OnClearAway and destroyWindow branch on NORMAL against any other mode.
	/// </summary>
	public enum Mode
	{
		NORMAL = 0,		// 通常ガチャン曲芸
		EVENT,			// イベントポータル曲芸

		MAX
	}

	/// <summary>
	/// A clear normally runs CLEAR, CLEAR_MOVE, CLEAR_MOVING, CLEAR_MOVED; destroyWindow turns any
	/// of these into CLEARED.
	/// </summary>
	public enum STATE
	{
		INVALID = -1,
		IDLE = 0,
		CLEAR,
		ANSWERED,
		CLEAR_MOVING,
		CLEAR_MOVE,
		CLEAR_MOVED,
		CLEARED,

		MAX
	}

	//-------------------------------------------------------------
	// public field
	//-------------------------------------------------------------		

	public const int BATTLE_TURN_MAX = 64;

	/// <summary>
	/// GetAnswerTime falls back to this value; SetClearEffect also uses it as the y offset of the
	/// clear name object.
	/// </summary>
	public const float DEFAULT_ANSWERED_TIME = 20.0f;

	public GameObject leaderCard;			// リーダーカード率.
	public exSprite collect;				// 正解率.
	public exSpriteFont level;				// レベル.
	public exSpriteFont rank;
	public GuildEventRankCtrl rankCtrl;
	public SysFontText clearMessage;

	/// <summary>
	/// Created by SetClearEffect and destroyed by OnClearAway or destroyWindow.
	/// </summary>
	private GameObject clearWindow;

	//-------------------------------------------------------------
	// private field
	//-------------------------------------------------------------	

	STATE m_state = STATE.IDLE;
	public STATE State		{ get { return m_state;	} }

	public void SetState(STATE _s)
	{
		m_state = _s;
	}

	/// <summary>
	/// Stays null until a SetData overload runs; SetupFromData and SetClearEffect read it.
	/// </summary>
	PvnPlayerUIData UserData;			// Server data store retained during all battle.
	PvnPlayerUIData m_UserTimeData;		// Server data store retained during sum of time.

	/// <summary>
	/// turn[b] is the number of turns parsed for battle b, capped at BATTLE_TURN_MAX; CheckClear
	/// and AddScore index it by currentBattle.
	/// </summary>
	int[] turn;							// turn in each round.

	// internal data.
	public List<List<PvnPlayerAnswerData>> m_userAnswerData;

	/// <summary>
	/// CheckTime sets currentBattle and currentTurn. ShowVoice, CheckClear and AddScore read them,
	/// so CheckTime must run first for the current turn.
	/// </summary>
	int currentBattle;
	int currentTurn;
	float currentTotalTime;

	/// <summary>
	/// Seconds left before the clear slide starts; SetClearEffect sets it and Update counts it
	/// down.
	/// </summary>
	float timeSpawn;

	/// Additional event ranking.
	private GameObject m_iconObj = null;
	private GameObject m_clearNameObj = null;		/// Optional.
	private GameObject m_clearIconObj = null;		/// Optional.

	public float TotalTime {
		get { return currentTotalTime; }
		set { currentTotalTime = value; }
	}
	public Vector3 NextPos { get; set; }

	/// <summary>
	/// Mode.
	/// </summary>
	private Mode m_mode = Mode.NORMAL;

	//-------------------------------------------------------------
	// MonoBehaviour.
	//-------------------------------------------------------------
	void Update()
	{
		// Only CLEAR_MOVE does per-frame work; every other state waits for a call or an iTween
		// callback.
		switch(State)
		{
		case PvnPlayer.STATE.CLEAR_MOVE:
			timeSpawn -= Time.deltaTime;
			if(timeSpawn < 0.0f)
			{

				// Slides to x = -100 over 0.5 s, then iTween sends OnClearMoved to this object.
				iTween.MoveTo(gameObject, iTween.Hash(
						  "x", -100
						, "time", 0.5f
						, "easetype", iTween.EaseType.easeInOutQuad
						, "oncomplete", "OnClearMoved"
					));
				// Leaving CLEAR_MOVE stops the tween from being started again on later frames.
				SetState(STATE.CLEAR_MOVING);
			}
			break;

		
		}
	}

	// init
	public void Prepare()
	{
		SetState(STATE.IDLE);
		Utils.DeactivateChildren( collect.gameObject );
	}

	public float GetAnswerTime(int _battleCnt, int _turnCnt)
	{
		// An out-of-range battle or turn gives 20.0, e.g. battle 2 when only battles 0 and 1 were
		// parsed.
		if( m_userAnswerData == null || m_userAnswerData.Count <= _battleCnt || m_userAnswerData[_battleCnt].Count <= _turnCnt )
			return DEFAULT_ANSWERED_TIME;

		return m_userAnswerData[_battleCnt][_turnCnt].AnsweredTime;
	}

	///	date set from external.
	///	心房でテスト実行し、リーダースキル効果も判定する意味でここに書くしか無い？
	public void SetData( PvnMatchUserData _dat )
	{
		// Only this overload copies the name; the event overload leaves name null.
		UserData = new PvnPlayerUIData();
		UserData.name = _dat.name;
		UserData.quizResult = _dat.quizResult;
		UserData.quizTime = _dat.quizTime;
		SetupFromData();
	}

	/// <summary>
	/// Set the data.
	/// </summary>
	/// <param name="_dat">_dat.</param>
	public void SetData(EventPortalMatchUserData _dat)
	{
		UserData = new PvnPlayerUIData();
		UserData.quizResult = _dat.quizResult;
		UserData.quizTime = _dat.quizTime;
		SetupFromData();
	}

	/// <summary>
	/// Sets the mode.
	/// </summary>
	/// <param name="mode">Mode.</param>
	public void SetMode( Mode mode )
	{
		m_mode = mode;
	}

	///	post-data parse.
	void SetupFromData()
	{
		// An empty result, or one that starts with '|', leaves m_userAnswerData and turn as they
		// were before, which may still be null.
		if (UserData.quizResult == string.Empty || UserData.quizResult[0] == '|')
		{
			// file , no data エラー回避。
			return;
		}

		string[] answers = UserData.quizResult.Split('|');
		// The time string must have at least as many battle segments as the result string, and at
		// least as many entries per battle; otherwise the indexing below throws.
		string[] times   = UserData.quizTime.Split('|');
		int datcnt = answers.Length;

		m_userAnswerData = new List<List<PvnPlayerAnswerData>>();
		turn = new int[datcnt];
		// The total covers every parsed battle. For results "a,b,c|d,e" with times
		// "3.2,4.0,1.5|2.0,6.1" it is 16.8.
		currentTotalTime = 0;

		for( int b = 0; b < datcnt; b++ )
		{
			string[] pvnanswers = answers[b].Split( ',' );
			string[] pvntimes	= times[b].Split( ',' );
			// Turns past 64 are dropped from both the flags and the times.
			int turncnt			= Mathf.Min( pvnanswers.Length, BATTLE_TURN_MAX );
			turn[b]				= turncnt;
			m_userAnswerData.Add( new List<PvnPlayerAnswerData>() );

			for( int i = 0; i < turncnt; i++ )
			{
				// The last turn of each battle always counts as OK. Earlier turns keep their value
				// only if it parses to NG or OK.
				int ans = ParseCollectFlag( pvnanswers[i], (i == turncnt - 1) );
				float answertime = ParseAnsweredTime( pvntimes[i] );
				
				currentTotalTime += answertime;

				m_userAnswerData[b].Add( new PvnPlayerAnswerData(ans, answertime) );
			}
		}
		Utils.DeactivateChildren(collect.gameObject);
	}

	/// <summary>
	/// Anything that is not a parsable NG or OK value becomes NG.
	/// </summary>
	int ParseCollectFlag ( string _str, bool isLastTurn )
	{
		if( isLastTurn ) {
			return (int)PvnBattleManager.CollectFlag.OK;
		}

		int ret = 0;
		if( int.TryParse( _str, out ret ) ) {
			if( ret == (int)PvnBattleManager.CollectFlag.NG ||
				ret == (int)PvnBattleManager.CollectFlag.OK ) {
				return ret;
			}
		}

		return (int)PvnBattleManager.CollectFlag.NG;
	}

	float ParseAnsweredTime ( string _str )
	{
		float ret = 0.0f;
		// An unparsable time counts as 0, so it adds nothing to the total and CheckTime passes it
		// at once.
		if( float.TryParse( _str, out ret ) ) {
			return ret;
		}

		return 0.0f;
	}

	public void SetTexture(Texture2D _tex)
	{
		leaderCard.renderer.material.mainTexture = _tex;
	}

	/// <summary>
	/// Sets the texture object.
	/// </summary>
	/// <param name="icon">Icon.</param>
	public void SetTextureObject( GameObject icon, GameObject name, GameObject face )
	{
		// Player面非表示
		leaderCard.renderer.enabled = false;
		// The icon replaces the hidden card face at 0.8 scale. The name and face objects stay
		// hidden until SetClearEffect shows them in non-NORMAL mode. OnClearAway and destroyWindow
		// call this again to put them back.
		m_iconObj = icon;
		if( m_iconObj != null )
		{
			m_iconObj.transform.parent = leaderCard.transform;
			m_iconObj.transform.localPosition = Vector3.zero;
			m_iconObj.transform.localScale = new Vector3( 0.8f, 0.8f, 1.0f );
			m_iconObj.SetActive( true );
		}

		m_clearNameObj = name;
		if( m_clearNameObj != null )
		{
			m_clearNameObj.transform.parent = transform;
			Utils.InitTransform( m_clearNameObj.transform );
			m_clearNameObj.SetActive( false );
		}

		m_clearIconObj = face;
		if( m_clearIconObj != null )
		{
			m_clearIconObj.transform.parent = leaderCard.transform;
			Utils.InitTransform( m_clearIconObj.transform );
			m_clearIconObj.SetActive( false );
		}
	}

	/// <summary>
	/// Checks the timeout.
	/// </summary>
	/// <param name="_answerTime">_answer time.</param>
	public void CheckTime (int _battleCnt, float _answerTime, int _turn)
	{
		// Only an IDLE player can answer, so Move fires at most once until the state is reset.
		if(State != STATE.IDLE) {
			return;
		}

		// These are stored before the bounds check, so ShowVoice still knows the turn and shows
		// "batu" when there is no record for it.
		currentTurn = _turn;
		currentBattle = _battleCnt;
		if( m_userAnswerData == null ||
			m_userAnswerData.Count <= _battleCnt ||
			m_userAnswerData[_battleCnt].Count <= _turn )
		{
			return;
		}

		// The comparison is strict. With a recorded 4.0, an elapsed 4.0 waits and 4.1 answers.
		if(_answerTime > m_userAnswerData[_battleCnt][_turn].AnsweredTime) {
			Move();
		}
	}

	public void UpdateCurrentBattle( int _battleCnt )
	{
		currentBattle = _battleCnt;
	}

	///　渡されたトータルタイムから所定の位置へ移動　-> 回答アニメ
	public void Move()
	{
		// The HIGH_QUIZ ex mode hands this player to EventPvnBattleManager; every other mode uses
		// PvnBattleManager.
		switch(EL_Singleton<GameManager>.GetInstance().GetPvnExMode())
		{
		default:
			EL_Singleton<PvnBattleManager>.GetInstance().AttachAnswer( this );
			break;
		case GameManager.PVN_EX_MODE.HIGH_QUIZ:
			EL_Singleton<EventPvnBattleManager>.GetInstance().AttachAnswer(this);
			break;
		}
		SetState(STATE.ANSWERED);
	}

	void OnAnswerMoved()
	{
		ShowVoice();
	}

	/// <summary>
	/// Shows the voice.
	/// </summary>
	public void ShowVoice ()
	{
		Utils.DeactivateChildren( collect.gameObject, true );		// 回答SPを有効に。

		string str = string.Empty;
		// A battle or turn with no record shows as incorrect.
		if( m_userAnswerData.Count	<= currentBattle ||
			m_userAnswerData[currentBattle].Count <= currentTurn )
			str = "batu";		// 不正解にしておく。
		else
			str = m_userAnswerData[currentBattle][currentTurn].CorrectFlag == (int)PvnBattleManager.CollectFlag.OK ? "maru" : "batu";

		Utils.ReplaceSpriteByName( collect, str );
		// Flattening y to 0 and tweening it back to 1 over 0.1 s makes the mark flip into view.
		collect.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
		iTween.ScaleTo( collect.gameObject, iTween.Hash(
			  "y"			, 1f
			, "time"		, 0.1f
			, "easetype"	, iTween.EaseType.easeInOutQuad
			)
		);
	}

	public bool CheckClear(int _turn)
	{
		bool ret = false;
		// ターンカウントが最大に達した。
		if( State != STATE.CLEARED &&
			(_turn + 1) >= turn[currentBattle] ) {
			SetState(STATE.CLEAR);
			ret = true;
		}
		return ret;
	}

	public void AddScore(int _index)
	{
		PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
		if(status == null) {
			return;
		}
		
		//-----------
		// Battlecnt * Turn 分を加算する . 
		//				 心房では回数と言う概念がないのでBattle_level 扱いで ...
		for( int i = 0; i < turn[currentBattle]; ++i )
		{
			// Each turn of the current battle adds a count of 1 with that turn's time for the
			// given index.
			status.AddPvnData(_index, 1, m_userAnswerData[currentBattle][i].AnsweredTime);
		}
	}

	public void SetClearEffect(Vector3 winPos, float delay)
	{
		Utils.DeactivateChildren( collect.gameObject );
		iTween.Stop(gameObject);

		leaderCard.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		// Starts off to the right at x = 600, 10 units nearer than winPos on z, so that Update's
		// slide moves it into view.
		transform.position = new Vector3(600.0f, winPos.y, winPos.z - 10.0f );

		clearWindow = (GameObject)Instantiate( Resources.Load( @"Prefabs/Battle/Effect/AlphaWindow" ) );
		clearWindow.transform.parent = transform;
		clearWindow.transform.position = new Vector3(780.0f, winPos.y, winPos.z - 10.0f ) ;

		/// 心房は特例で処理する。
		if( m_mode == Mode.NORMAL ) {
			// NORMAL mode formats the name from SetData into the BATTLE_KACHINUKE string.
			clearWindow.GetComponentInChildren<SysFontText>().Text = string.Format( GameString.GetString("BATTLE_KACHINUKE"), UserData.name );
		}
		else {
			// Other modes swap the icon for the face object and move the name object into the
			// clear window.
			if( m_clearIconObj != null ) {
				m_clearIconObj.gameObject.SetActive( true );
				if( m_iconObj != null ) {
					m_iconObj.SetActive( false );
				}
			}
			if( m_clearNameObj != null ) {
				m_clearNameObj.transform.parent = clearWindow.transform;
				m_clearNameObj.transform.localPosition = new Vector3( -90.0f, DEFAULT_ANSWERED_TIME, -5.0f );
				m_clearNameObj.transform.localScale = Vector3.one;
				m_clearNameObj.SetActive( true );
			}
			var sft = clearWindow.GetComponentInChildren<SysFontText>();
			sft.Text = GameString.GetString("EVENT_PORTAL_BATTLE_CLEAR");
			sft.gameObject.transform.localPosition = new Vector3( -20.0f, 0.0f, -10.0f );
		}

		// Update starts the slide once this delay has run out.
		timeSpawn = delay;
		SetState(STATE.CLEAR_MOVE);
	}

	void OnClearMoved()
	{
		// Holds for 1 s, slides to x = -1000, then calls OnClearAway.
		iTween.MoveTo(gameObject, iTween.Hash(
				  "x"				, - 1000
				, "time"			, 0.5f
				, "delay"			, 1.0f
				, "easetype"		, iTween.EaseType.easeInOutQuad
				, "oncomplete"		, "OnClearAway"
			));
	}

	void OnClearAway()
	{
		if( m_mode != Mode.NORMAL )
		{
			// Re-running SetTextureObject puts the name and face back under this player and hides
			// them again.
			SetTextureObject( m_iconObj, m_clearNameObj, m_clearIconObj );
		}
		leaderCard.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);

		Destroy(clearWindow);
		clearWindow = null;

		// CLEARED is left to destroyWindow.
		SetState(STATE.CLEAR_MOVED);
	}

	public void destroyWindow()
	{
		// Runs only while a clear window exists, i.e. mid-animation; it snaps the player to local
		// x = 800 and restores the card scale.
		if(clearWindow != null)
		{
			if( m_mode != Mode.NORMAL )
			{
				SetTextureObject( m_iconObj, m_clearNameObj, m_clearIconObj );
			}

			Destroy(clearWindow);
			clearWindow = null;

			iTween.Stop(gameObject);
			transform.localPosition = new Vector3(800.0f, 0.0f, 0.0f);
			leaderCard.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
		}

		// Any clear-phase state becomes CLEARED, so CheckClear will not fire again; IDLE and
		// ANSWERED stay as they are.
		switch(State)
		{
		case STATE.CLEAR:
		case STATE.CLEAR_MOVING:
		case STATE.CLEAR_MOVE:
		case STATE.CLEAR_MOVED:
			SetState(STATE.CLEARED);
			break;
		}
	}

	//-------------------------------------------------------------
	// pvn result ranking update.
	//-------------------------------------------------------------
	/// <summary>
	/// Calculates the total time.
	/// </summary>
	/// <returns>The total time.</returns>
	/// <param name="battle">Battle.</param>
	/// <param name="turn">Turn.</param>
	public float CalculateTotalTime(int battle, int turn)
	{
		// Overwrites the parse-time total. It sums every turn of the battles before `battle` plus
		// turns 0 to `turn` of `battle`; with the data above, battle 1 and turn 0 give 10.7.
		currentTotalTime = 0;
		for( int i = 0; i < battle + 1; i ++ )
		{
			int cnt = i == battle ? turn + 1 : this.m_userAnswerData[i].Count;
			for( int j = 0; j < cnt; j++ )
			{
				currentTotalTime += m_userAnswerData[i][j].AnsweredTime;
			}
		}
		return currentTotalTime;
	}

	/// <summary>
	/// Sets the rank text.
	/// </summary>
	/// <param name="text">Text.</param>
	public void SetRankText( string text )
	{
		// A missing rank label makes this a no-op.
		if( rank == null ) {
			return;
		}

		rank.gameObject.SetActive(true);
		rank.text = text;
		rank.Commit();
	}

	/// <summary>
	/// Sets the rank.
	/// </summary>
	public void SetRank(int rankNum)
	{
		// Ranks of zero or below are ignored. The control is initialized once, then each call
		// updates its value.
		if(rankCtrl == null || rankNum <= 0)
		{
			return;
		}

		rankCtrl.gameObject.SetActive(true);

		if( !rankCtrl.IsInitialized ) {
			rankCtrl.initialize(rankNum, GuildEventRankCtrl.Align.ALIGN_CENTER, 0.3f, -1, false);
		}
		rankCtrl.setValue(rankNum, GuildEventRankCtrl.Align.ALIGN_CENTER, 0.3f, -1);
	}
}
