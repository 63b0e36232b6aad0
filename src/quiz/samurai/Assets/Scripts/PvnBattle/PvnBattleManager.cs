/*
 * Drives the rival-player side of a quiz battle, switching among a normal race, a time attack and
 * a third rule read from the player status. SetPlayerData builds one PvnPlayer per rival, plus a
 * self marker in time attack only. Outside code then steps the state through SetStateByOutSide,
 * whose QUIZ branch reorders rivals by answer time. SetCollect, FinishQuiz and the clear checks
 * run between questions. Update polls the quiz timer and the clear-effect progress. Many steps
 * continue through iTween completion callbacks, which call methods on this object by their string
 * names, so renaming those methods silently breaks the flow.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PvnBattleManager : EL_Singleton<PvnBattleManager>
{
	public enum STATE
	{
		INVALID = -1,
		INIT	= 0,
		QUIZ,
		GENRE,
		IDLE,
		NUMBER,
		OPEN_WINDOW,
		SHOW_CLEAR_PLAYER,
		CLOSE_WINDOW,
		CLEAR_WINDOW_CLOSED,
		SHOW_CLEAR_BORDER,
		MAX,
	};
	
	public enum ExecMode
	{
		NORMAL,
		TIME_ATTACK,
		MUSOU,
	};

	// 相手の回答の正誤(ログの値)
	public enum CollectFlag
	{
		NG = 0,
		OK = 1,
	};
	
	public  const   float   SUPER_SKILL_FINISH = 0;

	private const string PATH_EFFECT_PREFAB_BATTLE_START_NUM_BASE = "Prefabs/Battle/PVNBattleNumber";
	private const float TA_ICON_OFFSET = 55f;
	private const float TA_RANK_CHANGE_SEC = 0.5f;

	private STATE   m_state   = STATE.INVALID;
	public STATE  State
	{
		get
		{
			return m_state;
		}
	}
	
	private void SetState( STATE _s )
	{
		m_state = _s;
	}
	
	/// <summary>
	/// Only NUMBER and QUIZ trigger setup work here; any other state is stored without side
	/// effects. QUIZ relies on answerQue and pvnPlayer, so SetPlayerData must have run first.
	/// </summary>
	public void SetStateByOutSide( STATE _s ){
		SetState(_s);
		switch (State){

		case STATE.NUMBER:
			SetBattleNumMessage();
			break;
		case STATE.QUIZ:
			InitQuiz();
			break;
		}
	}
	
	[SerializeField]
	private GameObject timeAttackRoot;
	[SerializeField]
	private Transform raceRoot;
	[SerializeField]
	private Transform raceRootSelf;
	[SerializeField]
	private Transform locatorL;
	[SerializeField]
	private Transform locatorR;
	[SerializeField]
	private exSpriteFont currentTime;
	[SerializeField]
	private exSpriteFont bestTime;
	[SerializeField]
	private exSpriteFont diffFromTop;

	private ExecMode execMode;

	public GameObject bg;
	private GameObject BattleNumber;
	public SysFontText message;
	private PvnPlayer[] pvnPlayer;
	private PvnPlayer pvnPlayerSelf;
	private List<PvnPlayer> timeSortedPvnPlayerList;
	private int playerNum;
	private int battleCnt;
	private int turn;
	private float baseTime;
	
	private float m_allMinTime;
	private float m_allMaxTime;
	private Vector3 m_orgRaceRootPos;

	/// <summary>
	/// Rival indices for the current question, sorted by answer time, with -1 for rivals that have
	/// already cleared; -1 entries are gathered at the end.
	/// </summary>
	private int[] answerQue;
	/// <summary>
	/// Indices of rivals that cleared on this question, packed from slot 0 and padded with -1.
	/// </summary>
	private int[] clearQue;
	/// <summary>
	/// Next x target for a rival's answer move in normal mode. SetStartPosition leaves it at -200,
	/// and each AttachAnswer call advances it by 60.
	/// </summary>
	private float posX;
	private string mesStr;

	/// <summary>
	/// Set once everyone has answered, which stops the running time text in Update_State_Quiz;
	/// InitQuiz clears it for the next question.
	/// </summary>
	private bool m_isAlreadyAnswered = false;
	private bool IsAlreadyAnswered { get { return m_isAlreadyAnswered; } }
	private void SetFinishAnswerFlag() { m_isAlreadyAnswered = true; }
	private void ResetFinishAnswerFlag() { m_isAlreadyAnswered = false; }

	private GameObject window;
	
	void OnDestroy()
	{
	}
	
	protected override void Initialize()
	{
	}
	
	/// <summary>
	/// Must run before SetPlayerData, because SetTimeAttackFocusPos offsets raceRoot from the
	/// position saved here.
	/// </summary>
	public void Init()
	{
		SetState(STATE.INIT);
		m_orgRaceRootPos = raceRoot.localPosition;
		if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9) {
			this.bg.transform.Translate (Vector3.up * 30f, Space.World);
		}
		//大会の時はスペシャルスキル使うとチートとみなし
		if(EL_Singleton<PlayersStatus>.GetInstance().isTournamentEvent == true)
		{
			ArrayList deckDataList = EL_Singleton<GameManager>.GetInstance().GetUserDeckDataList();
			int myCnt = 0;
			foreach(UserDeckData data in deckDataList) 
			{
				if(data.attack >= 5000)
				{
					if(data.maxHealth >= 5000 || data.health >= 5000)
					{
						myCnt++;
					}
				}
			}        
			if(0 < myCnt)
			{
				string str = string.Empty;
				str += myCnt.ToString();
				foreach(UserDeckData data in deckDataList) 
				{
					str += ',' + data.cardId.ToString();
				}
				EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.CHEAT_USER, str);
			}
		}
	}

	/// <summary>
	/// The resume flag makes InitPvnData restore saved data, so the rule is read again afterwards
	/// to pick up the restored value. The rule chooses execMode; MUSOU shows the time panel but
	/// otherwise follows the default branch.
	/// </summary>
	public void SetPlayerData(ArrayList _player, Texture2D[] pvnTexArray, bool is_resume)
	{
		playerNum = _player.Count;
		pvnPlayer = new PvnPlayer[playerNum];
		answerQue = new int[playerNum];
		timeSortedPvnPlayerList = new List<PvnPlayer>();

		Consts.PVN_EV_RULE mode = (Consts.PVN_EV_RULE)EL_Singleton<PlayersStatus>.GetInstance().pvnRule;
		EL_Singleton<PlayersStatus>.GetInstance().InitPvnData(playerNum, mode, is_resume);
		if (is_resume)
		{
			mode = (Consts.PVN_EV_RULE)EL_Singleton<PlayersStatus>.GetInstance().pvnRule;
		}

		this.execMode = ((mode == Consts.PVN_EV_RULE.TIME_ATTACK)? ExecMode.TIME_ATTACK :
		                 (mode == Consts.PVN_EV_RULE.MUSOU)? ExecMode.MUSOU : ExecMode.NORMAL);

		timeAttackRoot.SetActive( (this.execMode == ExecMode.TIME_ATTACK) || (this.execMode == ExecMode.MUSOU) );
		
		Transform targetTransform = null;
		switch(this.execMode) {
		case ExecMode.TIME_ATTACK:
			targetTransform = raceRoot;
			
			baseTime = EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTime;

			this.SetCurrentTimeText(baseTime);
			this.SetBestTimeText(EL_Singleton<PlayersStatus>.GetInstance().pvnMyBestTime);
			this.SetDiffFromTopText(0);
			// 自分用プレイヤー
			{
				pvnPlayerSelf = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/PvnPlayer"))).GetComponent<PvnPlayer>();
				pvnPlayerSelf.transform.parent = raceRoot;
				pvnPlayerSelf.transform.localPosition = new Vector3(500,0,-20);
				pvnPlayerSelf.SetTexture(EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().smallTexture);
				
				pvnPlayerSelf.TotalTime = EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTime;
				timeSortedPvnPlayerList.Add(pvnPlayerSelf);
			}
			break;
		case ExecMode.NORMAL:
		default:
			targetTransform = bg.transform;
			break;
		}
		// Normal mode parks rivals off to the right at x 500 under bg; time attack parks them at x
		// 0 under raceRoot until the ranking layout moves them.
		Vector3 i_initPos = new Vector3(this.execMode == ExecMode.NORMAL? 500:0, 0, -10);
		for (int i = 0; i < playerNum; i++) {
			pvnPlayer[i] = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/PvnPlayer"))).GetComponent<PvnPlayer>();
			pvnPlayer[i].transform.parent = targetTransform;
			pvnPlayer[i].transform.localPosition = i_initPos;
			pvnPlayer[i].SetData((PvnMatchUserData)_player[i]);
			pvnPlayer[i].SetTexture(pvnTexArray[i]);
		}

		// The sorted list holds the self marker plus every rival, so its count is playerNum + 1.
		// Totals are computed before the first layout so the opening ranking is correct.
		if (this.execMode == ExecMode.TIME_ATTACK)
		{
			timeSortedPvnPlayerList.AddRange(pvnPlayer);
			this.UpdatePlayersTime(EL_Singleton<PlayersStatus>.GetInstance().pvnBattleCnt,
			                       EL_Singleton<PlayersStatus>.GetInstance().GetQuizNum());
			this.UpdatePlayerPositionForTA(true);
			// SetTimeAttackFocusPos returns without moving when the callback is null, so an empty
			// lambda is passed to get only the camera-like slide.
			this.SetTimeAttackFocusPos(()=>{}); // Focus演出のみ
		}

		exSprite exSprite = bg.GetComponent<exSprite>();
		exSprite.color = new UnityEngine.Color(0,0,0,0.5f);
		exSprite.Commit();
	}

	/// <summary>
	/// Sorts self and rivals by total time, fastest first. Each one is placed 55 units right of
	/// locatorL per rank, so rank 3 (index 2) goes to locatorL.x + 110. Rivals slide straight
	/// there. With useSpAnim the self marker instead dips 8.25 down and grows by 1.2x, and the
	/// chain continues in OnEndPlayerPosDown.
	/// </summary>
	private void UpdatePlayerPositionForTA(bool useSpAnim = true, bool isIgnoreSelf = false)
	{
		if (this.execMode != ExecMode.TIME_ATTACK)
		{
			return;
		}
		
		// The minimum starts at 2000 and the maximum at 0, so the first rival's time replaces
		// both.
		this.m_allMinTime = 2000;
		this.m_allMaxTime = 0;
		for (int i = 0; i < this.playerNum; i++)
		{
			this.m_allMinTime = Mathf.Min(this.m_allMinTime, this.pvnPlayer[i].TotalTime);
			this.m_allMaxTime = Mathf.Max(this.m_allMaxTime, this.pvnPlayer[i].TotalTime);
		}
		
		timeSortedPvnPlayerList.Sort(delegate(PvnPlayer x, PvnPlayer y)
		{
			return (x.TotalTime)>(y.TotalTime)?1:(x.TotalTime)<(y.TotalTime)?-1:0;
		});

		// IndexOf is a reference lookup, so the self marker's rank follows its TotalTime, which
		// SetCollect updates.
		int selfOrder = this.timeSortedPvnPlayerList.IndexOf(this.pvnPlayerSelf);
		
		for (int i = 0; i < this.timeSortedPvnPlayerList.Count; i++)
		{
			PvnPlayer player = this.timeSortedPvnPlayerList[i];
			Vector3 nextPos = this.locatorL.localPosition;
			nextPos.x += i * TA_ICON_OFFSET;
			player.NextPos = nextPos;

			bool isSelf = (i == selfOrder);
			if (isSelf)
			{
				if (isIgnoreSelf)
				{
					continue;
				}
				if (useSpAnim)
				{

					Vector3 tmpVec = player.gameObject.transform.localScale;
					Vector3 moveUp = new Vector3(0f,-8.25f,0f);
					iTween.MoveTo(player.gameObject, iTween.Hash("position", (player.transform.localPosition + moveUp), "time", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnEndPlayerPosDown", "oncompletetarget", this.gameObject, "oncompleteparams", player));
					iTween.ScaleTo(player.gameObject, iTween.Hash("scale", new Vector3((tmpVec.x * 1.2f), (tmpVec.y * 1.2f), tmpVec.z), "time", 0.1f, "islocal", true, "easetype", iTween.EaseType.linear));
				}
				else
				{
					iTween.MoveTo(player.gameObject, iTween.Hash("position", player.NextPos, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnEndUpdatePlayerPosition", "oncompletetarget", this.gameObject));
				}
			}
			else
			{
				iTween.MoveTo(player.gameObject, iTween.Hash("position", player.NextPos, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
			}
		}
	}

	/// <summary>
	/// Second step of the self-marker chain: it slides to its new slot while staying 8.25 below it,
	/// then OnEndPlayerPosMove raises it into place, resets the scale to one and publishes the
	/// rank.
	/// </summary>
	private void OnEndPlayerPosDown(PvnPlayer p) {
		Vector3 bounceDown = new Vector3(0f, -8.25f, 0f);
		iTween.MoveTo(p.gameObject, iTween.Hash("position", (p.NextPos + bounceDown), "time", 0.5f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnEndPlayerPosMove", "oncompletetarget", this.gameObject, "oncompleteparams", p));
	}
	private void OnEndPlayerPosMove(PvnPlayer p) {
		iTween.MoveTo(p.gameObject, iTween.Hash("position", p.NextPos, "time", 0.25f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
		iTween.ScaleTo(p.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.25f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.linear));
		this.OnEndUpdatePlayerPosition();
	}

	/// <summary>
	/// The rank shown is one-based: the fastest entry in the sorted list gets 1.
	/// </summary>
	private void OnEndUpdatePlayerPosition() {
		int selfOrder = this.timeSortedPvnPlayerList.IndexOf(this.pvnPlayerSelf);
		pvnPlayerSelf.SetRank(selfOrder + 1);
	}

	public void PrepareNextQuiz()
	{
		for(int i = 0; i < playerNum; i++) {
			pvnPlayer[i].SetState(PvnPlayer.STATE.IDLE);
		}
	}
	
	/// <summary>
	/// Besides the state dispatch, this destroys the battle-number effect once its animation stops
	/// playing, so SetBattleNumMessage does not need a timer.
	/// </summary>
	void Update()
	{
		switch (State)
		{
		case STATE.INIT:
			break;
		case STATE.NUMBER:
			break;
		case STATE.QUIZ:
			Update_State_Quiz();
			break;
		case STATE.GENRE:
			break;
		case STATE.IDLE:
			break;
		case STATE.OPEN_WINDOW:
			break;
		case STATE.SHOW_CLEAR_PLAYER:
			Update_State_ShowClearPlayer();
			break;
		case STATE.CLOSE_WINDOW:
			break;
		}

		if( BattleNumber != null && !BattleNumber.animation.isPlaying ) {
			Destroy(BattleNumber);
			BattleNumber = null;
		}
	}

	/// <summary>
	/// Runs every frame during a question. Each active rival, in answer order, checks its recorded
	/// answer time against the elapsed quiz time. This keeps running after SetCollect; only the
	/// time-attack clock text stops then.
	/// </summary>
	void Update_State_Quiz()
	{
		float answerTime = EL_Singleton<QuizManager>.GetInstance().GetQuizAnswerTime();
		int quizTurn = EL_Singleton<QuizManager>.GetInstance().QuizNum;		

		// チェック
		for (int i = 0; i < playerNum; i++)
		{
			if (this.answerQue[i] == -1) { continue; }
			pvnPlayer[this.answerQue[i]].CheckTime(this.battleCnt, answerTime, quizTurn);
		}

		if (this.IsAlreadyAnswered)
		{
			return;
		}

		if (this.execMode == ExecMode.TIME_ATTACK)
		{
			SetCurrentTimeText(baseTime + answerTime);
		}
	}

	/// <summary>
	/// Waits until every packed entry in clearQue has reached CLEAR_MOVED. If clearQue holds only
	/// -1, the flag stays false and the window is never closed from here. Once all have moved, each
	/// is marked CLEARED and the window shrinks to zero height; OnWindowClosed finishes the step.
	/// </summary>
	void Update_State_ShowClearPlayer() {
		bool clearEffectFinish = false;
		// すべてのクリアしたプレイヤーが移動完了してたら抜ける
		for( int i = 0; i < playerNum; i++ ) {
			if( clearQue[i] == -1 ) {
				continue;
			}
			if( pvnPlayer[clearQue[i]].State == PvnPlayer.STATE.CLEAR_MOVED ) {
				clearEffectFinish = true;
			}
			else {
				clearEffectFinish = false;
				break;
			}
		}

		if( clearEffectFinish == false ) {
			return;
		}

		// クリアしたプレイヤーの状態をクリアにしておく
		for( int i = 0; i < playerNum; i++ ) {
			if( clearQue[i] == -1 ) {
				continue;
			}
			if( pvnPlayer[clearQue[i]].State == PvnPlayer.STATE.CLEAR_MOVED ) {
				pvnPlayer[clearQue[i]].SetState(PvnPlayer.STATE.CLEARED);
			}
		}

		// クリアウィンドウをしまう演出開始
		SetState(STATE.CLOSE_WINDOW);
		iTween.ScaleTo( window.gameObject, iTween.Hash("y", 0, "time", 0.3f, "oncomplete", "OnWindowClosed", "oncompletetarget", this.gameObject, "easetype", "linear" ) );
	}

	/// <summary>
	/// Unlike Update_State_ShowClearPlayer, this path destroys the window through OnWindowDestroy
	/// and leaves the state unchanged, so IsClearWindwClosed will not turn true from it.
	/// </summary>
	public void CloseClearWindow() {
		if( window != null ) {
			iTween.ScaleTo( window.gameObject, iTween.Hash("y", 0, "time", 0.3f, "oncomplete", "OnWindowDestroy", "oncompletetarget", this.gameObject) );
			for( int i = 0; i < playerNum; i++ ) {
				pvnPlayer[i].destroyWindow();
			}
		}
	}

	public void OnWindowDestroy() {
		if( window != null ) {
			Destroy(window);
			window = null;
		}
	}

	/// <summary>
	/// Rebuilds answerQue for the new question. Rivals already CLEARED get -1 and skip Prepare. The
	/// rest are sorted by answer time for this battle and turn.
	/// </summary>
	public void InitQuiz()
	{
		battleCnt = EL_Singleton<PlayersStatus>.GetInstance().pvnBattleCnt;
		turn = EL_Singleton<QuizManager>.GetInstance().QuizNum;


		
		for(int i = 0; i < answerQue.Length; i++) {
			answerQue[i] = i;

			PvnPlayer player = pvnPlayer[answerQue[i]];
			// クリアしてれば答えを指定外の数字に
			if( player.State == PvnPlayer.STATE.CLEARED ) {
				answerQue[i] = -1;
				// クリア情報はプレイヤー情報から取ってくれるのでここではいじらなくてOK
			}
			else {
				player.Prepare();
			}
			
		}

		// 回答順にソート
		for(int i = 0; i < answerQue.Length - 1; i++) {
			for(int k = i + 1; k < answerQue.Length; k++) {

				if (answerQue[i] == -1) {
					int tmp = answerQue[k];
					answerQue[k] = answerQue[i];
					answerQue[i] = tmp ;
					continue;
				} else if (answerQue[k] == -1) {
					continue;
				}
				
				PvnPlayer i_player = pvnPlayer[answerQue[i]];
				PvnPlayer k_player = pvnPlayer[answerQue[k]];
				if (i_player.GetAnswerTime(this.battleCnt, this.turn) > k_player.GetAnswerTime(this.battleCnt, this.turn))
				{
					int tmp = answerQue[k];
					answerQue[k] = answerQue[i];
					answerQue[i] = tmp ;
				}
			}  
		}

		if (this.execMode == ExecMode.TIME_ATTACK)
		{
			this.UpdatePlayersTime(this.battleCnt, this.turn);
		}

		ResetFinishAnswerFlag();
		SetStartPosition();
	}

	private void UpdatePlayersTime(int battleCount, int turnCount)
	{
		for (int i = 0; i < pvnPlayer.Length; ++i)
		{
			pvnPlayer[i].CalculateTotalTime(battleCount, turnCount);
		}
	}

	/// <summary>
	/// In normal mode, each answering rival slides to the next slot in the answer row: -200, then
	/// -140, -80, and so on. With no oncompletetarget, iTween sends OnAnswerMoved to the rival's
	/// own object. Time attack leaves positions to SetCollect.
	/// </summary>
	public void AttachAnswer( PvnPlayer _player )
	{
		if (this.execMode == ExecMode.NORMAL)
		{
			iTween.MoveTo( _player.gameObject, iTween.Hash(
				"x", posX, "isLocal", true, "time", 0.5f, "oncomplete", "OnAnswerMoved" ) );
			posX += 60;       
		}
		else if (this.execMode == ExecMode.TIME_ATTACK)
		{
			// PosUpdateは遅れて起こす
		}
	}

	/// <summary>
	/// 全員回答終了
	/// </summary>
	public void SetCollect( bool _collect , float time)
	{
		SetFinishAnswerFlag();

		if (this.execMode == ExecMode.TIME_ATTACK)
		{
			float diff = EL_Singleton<QuizManager>.GetInstance().GetQuizAnswerTime();
			if (float.TryParse(diff.ToString("F2"), out diff))
			{
			}

			this.baseTime += diff;

			this.SetCurrentTimeText(this.baseTime);
			this.pvnPlayerSelf.TotalTime = this.baseTime;
			this.UpdatePlayerPositionForTA();
			this.SetTimeAttackFocusPos(()=>{ return; } );
		}

		this.MoveInAnswerAll();
	}

	/// <summary>
	/// プレイヤーの回答移動
	/// </summary>
	public void MoveInAnswerAll()
	{
		if (this.execMode != ExecMode.NORMAL) return;

		for(int i = 0; i < answerQue.Length; i++) {
			if( answerQue[i] == -1 ) {
				continue;
			}
			PvnPlayer player = pvnPlayer[answerQue[i]];
			if( player.State == PvnPlayer.STATE.IDLE ) {
				// 回答者を移動
				player.Move();
			}
		}
	}

	/// <summary>
	/// プレイヤーの回答表示をしまう
	/// </summary>
	public void MoveAllAway()
	{
		if (this.execMode == ExecMode.TIME_ATTACK) return;
		
		int cnt = 0;
		for (int i = 0; i < answerQue.Length; i++) {
			if( answerQue[i] == -1 ) {
				continue;
			}
			cnt++;
		}

		for (int i = 0; i < answerQue.Length; i++)
		{
			if( answerQue[i] == -1 ) {
				continue;
			}
			iTween.MoveTo( pvnPlayer[answerQue[i]].gameObject, iTween.Hash(
				"x", pvnPlayer[answerQue[i]].transform.localPosition.x - 100 - cnt * 60, "islocal", true, "time", 0.2f * cnt, "easetype", "linear" ) );

		}
	}
	
	//クイズTurnが終了した
	public void FinishQuiz()
	{
		if (this.execMode == ExecMode.TIME_ATTACK)
		{
			this.UpdatePlayersTime(this.battleCnt, 63);
			this.UpdatePlayerPositionForTA();
			this.SetTimeAttackFocusPos(()=>{ return; } );
		}
	}

	/// <summary>
	/// Normal mode only. Clearing rivals are packed from the front of clearQue: if rivals 1 and 3
	/// of four clear, it holds [1,3,-1,-1]. Slot 0 therefore shows whether anyone cleared.
	/// </summary>
	public bool CheckClearPlayer() {
		if( execMode != ExecMode.NORMAL )
			return false;

		clearQue = new int[playerNum];
		for( int i = 0; i < playerNum; i++ ) {
			clearQue[i] = -1;
		}

		int cnt = 0;
		for(int i = 0; i < playerNum; i++) {
			if(pvnPlayer[i].CheckClear(EL_Singleton<QuizManager>.GetInstance().QuizNum)) {
				clearQue[cnt] = i;
				cnt++;
			}
		}

		if(clearQue[0] != -1) {
			SetClearMessage();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Opens the clear window at zero height and grows it to full height in 0.3 s; on 16:9 Android
	/// screens the width is doubled. OnWindowOpened starts the per-player effects when the tween
	/// ends.
	/// </summary>
	private void SetClearMessage() {
		// クリアプレイヤーの名前を表示するウィンドウを表示
		window = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/FlactalWindow"))) as GameObject;
		window.transform.parent = base.transform;
		window.transform.localPosition = new Vector3(0,150,-100);
		window.transform.localScale = new Vector3(1,0,1);
		if (Utils.getAndroidScreenType () == Utils.AndroidScreenType.AndroidScreenType_16_9) {
			window.transform.localScale = new Vector3(2,0,1);
		}
		iTween.ScaleTo (window.gameObject, iTween.Hash ("y", 1f, "time", 0.3f, "oncomplete", "OnWindowOpened", "oncompletetarget", this.gameObject, "easetype", "linear"));

		for( int i = 0; i < playerNum; i++ ) {
			if (clearQue[i] == -1) {
				break;
			}
		}

		SetState(STATE.OPEN_WINDOW);
	}

	/// <summary>
	/// Clear effects are staggered by 2 s: the first cleared rival starts at once, the second after
	/// 2 s, and so on. Each effect uses the window's world position.
	/// </summary>
	private void OnWindowOpened() {

		float delay = 0f;
		SetState(STATE.SHOW_CLEAR_PLAYER);
		for( int i = 0; i < playerNum; i++ ) {
			if (clearQue[i] == -1) {
				break;
			}
			pvnPlayer[clearQue[i]].SetClearEffect(window.transform.position, delay);
			delay += 2f;
		}
	}

	/// <summary>
	/// The CLEAR_WINDOW_CLOSED state set here is what IsClearWindwClosed reports to outside code.
	/// </summary>
	private void OnWindowClosed() {
		Destroy(window);
		window = null;

		SetState(STATE.CLEAR_WINDOW_CLOSED);
	}

	/// <summary>
	/// Resetting clearQue to -1 means any later ShowClearPlayer pass finds no pending rivals.
	/// </summary>
	public  void    DestroyFlactalWindow(){
		if( window != null ) {
			Destroy(window);
			window = null;
		}
		if( clearQue != null ) {
			for(int i = 0; i < playerNum; i++) {
				clearQue[i] = -1;
			}
		}
	}

	/// <summary>
	/// Picks the effect prefab by battle number, clamped to 1..5, so battleCnt 2 loads
	/// PVNBattleNumber3. When the next battle is the last one, the fifth prefab is used instead.
	/// Any effect still on screen is destroyed first.
	/// </summary>
	private void SetBattleNumMessage() {
		battleCnt = EL_Singleton<PlayersStatus>.GetInstance().pvnBattleCnt;
		int maxCnt = EL_Singleton<PlayersStatus>.GetInstance().pvnMaxBattleCnt;

		// 対戦数更新
		for(int i = 0; i < playerNum; i++ ) {
			pvnPlayer[i].UpdateCurrentBattle(battleCnt);
		}

		if (BattleNumber != null)
		{
			Destroy(BattleNumber);
			BattleNumber = null;
		}

		// 数字エフェクト表示
		string effectName = PATH_EFFECT_PREFAB_BATTLE_START_NUM_BASE + Mathf.Clamp(battleCnt + 1, 1, 5);
		if (battleCnt + 1 == maxCnt)
		{
			effectName = "Prefabs/Battle/PVNBattleNumber5";
		}

		BattleNumber = Instantiate((GameObject)Resources.Load(effectName)) as GameObject;
		BattleNumber.transform.parent = base.gameObject.transform;
		BattleNumber.transform.localPosition = new Vector3(0,0,-200);
	}

	private void OnNumberMoved() {
		iTween.MoveTo( BattleNumber.gameObject, iTween.Hash( "x", -600, "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.linear, "oncomplete", "OnNumberMoved", "delay", 1.0f, "oncompletetarget", this.gameObject ) );
	}

	public bool IsClearWindwClosed() {
		if( State == STATE.CLEAR_WINDOW_CLOSED)
			return true;
		return false;
	}

	/// <summary>
	/// Each rival receives its own array index as the argument.
	/// </summary>
	public void AddRivalsScore() {
		for(int i = 0; i < playerNum; i++) {
			pvnPlayer[i].AddScore(i);
		}
	}

	public void SetAnsweredAll() {
		for(int i = 0; i < playerNum; i++) {
			if (answerQue[i] == -1) {
				continue;
			}
			pvnPlayer[answerQue[i]].SetState(PvnPlayer.STATE.ANSWERED);
		}
	}

	/// <summary>
	/// Normal and the third mode only. Active rivals are lined up from x 500 in steps of 50, their
	/// tweens are stopped and they are reset to IDLE. posX is then set to -200 as the first answer
	/// slot for AttachAnswer.
	/// </summary>
	public void SetStartPosition() {
		if (this.execMode == ExecMode.TIME_ATTACK) return;
		
		posX = 500;
		for( int i = 0; i < answerQue.Length; i++ ) {
			if( answerQue[i] == -1 ) {
				continue;
			}
			pvnPlayer[answerQue[i]].transform.localPosition = new Vector3(posX, 0, -10);
			pvnPlayer[answerQue[i]].SetState(PvnPlayer.STATE.IDLE);
			iTween.Stop( pvnPlayer[answerQue[i]].gameObject );
			posX += 50;
		}
		posX = -200;
	}

	/// <summary>
	/// Shows at most 999.99 with two decimals.
	/// </summary>
	void SetCurrentTimeText(float time)
	{
		time = Mathf.Min(time, 999.99f);
		this.currentTime.text = time.ToString("F2");
		this.currentTime.Commit();
	}

	void SetBestTimeText(float time)
	{
		// A negative best time shows dashes, and the method returns before Commit.
		if (time < 0)
		{
			this.bestTime.text = "---.--";
			return;
		}

		time = Mathf.Min(time, 999.99f);
		this.bestTime.text = time.ToString("F2");
		this.bestTime.Commit();
	}

	/// <summary>
	/// Clamped into 0..999.99 before formatting.
	/// </summary>
	void SetDiffFromTopText(float time)
	{
		time = Mathf.Max(time, 0);
		time = Mathf.Min(time, 999.99f);
		this.diffFromTop.text = time.ToString("F2");
		this.diffFromTop.Commit();
	}

	/// <summary>
	/// 現在選んで表示している
	/// </summary>
	void SetTimeAttackFocusPos(Action onEnd)
	{
		if (raceRootSelf == null || raceRoot == null) return;
		if (onEnd == null) return;

		// 表示エリアl-r
		Vector3 locatorLPos = this.locatorL.localPosition;
		Vector3 locatorRPos = this.locatorR.localPosition;
		float width = locatorRPos.x - locatorLPos.x;

		// 表示数
		int dispNum = Mathf.FloorToInt(width / TA_ICON_OFFSET) + 1;

		// ソート済みの表示上場所
		int selfOrder = this.timeSortedPvnPlayerList.IndexOf(this.pvnPlayerSelf);

		Vector3 nextPos = m_orgRaceRootPos + new Vector3(-selfOrder * TA_ICON_OFFSET, 0, 0);
		nextPos.x += width/2f;
		
		nextPos.x = Mathf.Clamp(
			nextPos.x,
			-(this.timeSortedPvnPlayerList.Count - dispNum)* TA_ICON_OFFSET,
			0);

		iTween.MoveTo(raceRoot.gameObject, iTween.Hash("position", nextPos, "islocal", true, "time", TA_RANK_CHANGE_SEC, "easetype", iTween.EaseType.linear, "oncomplete", "OnEndTimeAttackFocusPos", "oncompletetarget", this.gameObject, "oncompleteparams", onEnd));
	}

	private void OnEndTimeAttackFocusPos(Action onEnd)
	{
		if (onEnd != null) onEnd();
	}
}
