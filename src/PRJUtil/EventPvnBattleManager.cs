/*
 * Runs the on-screen side of a quiz battle against several rival players. It loads shared event UI
 * objects once, builds one PvnPlayer per rival (plus a self icon in time-attack mode) and steps
 * through an int state machine that Update polls each frame. Callers advance it with SetState:
 * STATE_NUMBER shows the battle-number effect, and STATE_QUIZ orders the rivals by answer time.
 * When CheckClearPlayer finds cleared rivals it opens a window, and iTween completion callbacks
 * carry state on to STATE_CELAR_WINDW_CLOSED, which IsClearWindwClosed reports. answerQue and
 * clearQue hold indices into pvnPlayer, with -1 marking empty slots, and GetEventPvnScoreList
 * ranks every match user from the PlayersStatus totals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventPvnBattleManager : EL_Singleton<EventPvnBattleManager>
{
	public enum ExecMode
	{
		NORMAL,
		TIME_ATTACK
	}

	/// <summary>
	/// Base resource path; SetBattleNumMessage appends a digit from 1 to 5 to it.
	/// </summary>
	private const string PATH_EFFECT_PREFAB_BATTLE_START_NUM_BASE = "Prefabs/Battle/PVNBattleNumber";

	/// <summary>
	/// Values stored in state; Update does per-frame work only for STATE_QUIZ and
	/// STATE_SHOW_CLEAR_PLAYER, and SetState runs setup only for STATE_NUMBER and STATE_QUIZ.
	/// </summary>
	public const int STATE_INIT = 0;
	public const int STATE_QUIZ = 1;
	public const int STATE_GENRE = 2;
	public const int STATE_IDLE = 3;
	public const int STATE_NUMBER = 4;
	public const int STATE_OPEN_WINDOW = 5;
	public const int STATE_SHOW_CLEAR_PLAYER = 6;
	public const int STATE_CLOSE_WINDOW = 7;
	public const int STATE_CELAR_WINDW_CLOSED = 8;

	public int state;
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

	[SerializeField]
	private GameObject instanceChachRoot;

	/// <summary>
	/// Local x spacing between time-attack icons, also used to work out how many icons fit between
	/// locatorL and locatorR.
	/// </summary>
	private const float TA_ICON_OFFSET = 55f;
	private const float TA_RANK_CHANGE_SEC = 0.5f;

	/// <summary>
	/// SetEventPlayerData sets this to NORMAL; every TIME_ATTACK branch depends on it.
	/// </summary>
	private EventPvnBattleManager.ExecMode execMode;

	public GameObject bg;
	/// <summary>
	/// Battle-number effect instance; Update destroys it once its animation stops playing.
	/// </summary>
	private GameObject BattleNumber;
	public SysFontText message;

	private PvnPlayer[] pvnPlayer;
	private PvnPlayer pvnPlayerSelf;
	/// <summary>
	/// Self plus all rivals, sorted by ascending TotalTime by UpdatePlayerPositionForTA, so an
	/// entry's index is its rank minus one.
	/// </summary>
	private List<PvnPlayer> timeSortedPvnPlayerList;
	private int playerNum;
	private int battleCnt;
	private int turn;
	/// <summary>
	/// The local player's accumulated time before the current question; SetCollect adds each answer
	/// time to it.
	/// </summary>
	private float baseTime;
	/// <summary>
	/// Recomputed in UpdatePlayerPositionForTA over the rivals only, starting from 2000 for the
	/// minimum and 0 for the maximum.
	/// </summary>
	private float m_allMinTime;
	private float m_allMaxTime;
	private Vector3 m_orgRaceRootPos;

	private bool isAlreadyAnswered;
	/// <summary>
	/// One slot per rival, holding pvnPlayer indices ordered by answer time, with cleared rivals
	/// set to -1 and moved to the end by InitQuiz.
	/// </summary>
	private int[] answerQue;
	/// <summary>
	/// Built by CheckClearPlayer with indices of cleared rivals packed at the front and -1 after
	/// them; null until that first call.
	/// </summary>
	private int[] clearQue;

	/// <summary>
	/// Next local x for AttachAnswer; SetStartPosition leaves it at -200 and each answer advances
	/// it by 60.
	/// </summary>
	private float posX;
	private string mesStr;

	/// <summary>
	/// Shared event UI instances created once by LoadInstanceChach and kept inactive under
	/// instanceChachRoot.
	/// </summary>
	private GameObject m_commonInstChach = null;
	private GameObject m_questInstChach = null;
	private GameObject m_bgInstChach = null;
	private GameObject m_resultInstChach = null;

	/// <summary>
	/// Character-set instances keyed by asset name, so match users sharing an asset share one
	/// instance.
	/// </summary>
	private Dictionary<string, GameObject> m_charaSetDictionary = new Dictionary<string, GameObject>();

	private GameObject window;
	public const float SUPER_SKILL_FINISH = 0.0f;

	public GameObject GetCommonObj()
	{
		return m_commonInstChach;
	}

	public GameObject GetQuestObj()
	{
		return m_questInstChach;
	}

	public GameObject GetBgObj()
	{
		return m_bgInstChach;
	}

	public GameObject GetResultObj()
	{
		return m_resultInstChach;
	}

	public GameObject GetCharaSet(string name)
	{
		// Returns null both for names never loaded and for names whose resource load returned
		// nothing, since those are never added.
		if (!m_charaSetDictionary.ContainsKey(name))
		{
			return null;
		}

		return m_charaSetDictionary[name];
	}

	protected override void Initialize()
	{
		// 何もしない
	}

	private void OnDestroy()
	{
		// Only the dictionary references are dropped; the instances remain children of
		// instanceChachRoot.
		m_charaSetDictionary.Clear();
	}

	private void LoadInstanceChach(EventPortalPvnData evPvnData)
	{
		UnityEngine.Object loadObj;
		// Each slot is loaded only while it is null, so repeated calls reuse existing instances
		// and a slot whose load failed is tried again on the next call.
		if (m_commonInstChach == null)
		{
			loadObj = EL_Singleton<BattleBundleManager>.GetInstance().GetEventUIResource("epc_", evPvnData.commonAssetName);
			if (loadObj != null)
			{
				m_commonInstChach = InstantiateChachObject(loadObj);
			}
		}

		if (m_questInstChach == null)
		{
			loadObj = EL_Singleton<BattleBundleManager>.GetInstance().GetEventUIResource("epc_", evPvnData.questAssetName);
			if (loadObj != null)
			{
				m_questInstChach = InstantiateChachObject(loadObj);
			}
		}

		if (m_bgInstChach == null)
		{
			loadObj = EL_Singleton<BattleBundleManager>.GetInstance().GetEventUIResource("epc_", evPvnData.bgAssetName);
			if (loadObj != null)
			{
				m_bgInstChach = InstantiateChachObject(loadObj);
			}
		}

		if (m_resultInstChach == null)
		{
			loadObj = EL_Singleton<BattleBundleManager>.GetInstance().GetEventUIResource("epc_", evPvnData.resultAssetName);
			if (loadObj != null)
			{
				m_resultInstChach = InstantiateChachObject(loadObj);
			}
		}

		List<EventPortalMatchUserData> matchDataList = evPvnData.matchDataList;
		foreach (EventPortalMatchUserData userData in matchDataList)
		{
			// A duplicate asset name across users is loaded once; later users reuse the first
			// instance.
			if (!m_charaSetDictionary.ContainsKey(userData.assetName))
			{
				loadObj = EL_Singleton<BattleBundleManager>.GetInstance().GetEventUIResource("epc_", userData.assetName);
				if (loadObj != null)
				{
					GameObject charaObj = InstantiateChachObject(loadObj);
					m_charaSetDictionary.Add(userData.assetName, charaObj);
				}
			}
		}
	}

	/// <summary>
	/// 共通表示物は（UI系)最初だけ作成する台座を作る意味
	/// 必要ならば終了後に削除しても良い
	/// </summary>
	private GameObject InstantiateChachObject(UnityEngine.Object obj)
	{
		// Instances are parked inactive at the origin of instanceChachRoot; SetupPvnPlayerParts
		// clones their children rather than using them directly.
		GameObject chachObj = GameObject.Instantiate(obj) as GameObject;
		chachObj.transform.parent = instanceChachRoot.transform;
		chachObj.transform.localPosition = Vector3.zero;
		chachObj.SetActive(false);
		return chachObj;
	}

	public void Init()
	{
		state = STATE_INIT;

		//初期位置保存的です
		m_orgRaceRootPos = raceRoot.localPosition;

		if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9) {
			// On 16:9 screens the background is shifted 30 units along its own up axis.
			bg.transform.Translate(Vector3.up * 30f);
		}

		// 攻撃力5000以上の場合サーバーに通知
		if (EL_Singleton<PlayersStatus>.GetInstance().isTournamentEvent) {
			// A deck card is counted only when its attack is at least 5000 and either its max
			// health or its current health is also at least 5000.
			ArrayList myDeks = EL_Singleton<GameManager>.GetInstance().GetUserDeckDataList();
			int BadCardCount = 0;
			foreach(UserDeckData data in myDeks) {
				if (data.attack >= 5000) {
					if (data.maxHealth >= 5000 || data.health >= 5000) {
						BadCardCount++;
					}
				}
			}

			// カードが不正だったので送信
			if (BadCardCount > 0) {
				// The payload is the flagged count followed by the ids of every deck card, flagged
				// or not; for example, 2 flagged cards in a deck with ids 10, 11 and 12 gives
				// "2,10,11,12".
				string sendString = string.Empty;
				sendString += BadCardCount;
				foreach(UserDeckData data in myDeks) {
					sendString = sendString + "," + data.cardId;
				}

				// サーバに送信
				EL_Singleton<AsyncManager>.GetInstance().PostSubData(AsyncManager.PostType.CHEAT_USER, sendString);
			}
		}
	}

	public void SetEventPlayerData(EventPortalPvnData evPvnData, bool is_resume)
	{
		// イベントデータから画像をロードしてインスタンスを再利用できるようにしておく
		LoadInstanceChach(evPvnData);

		List<EventPortalMatchUserData> enemyDataList = new List<EventPortalMatchUserData>();
		EventPortalMatchUserData selfData = null;
		List<EventPortalMatchUserData> matchDataList = evPvnData.matchDataList;
		foreach (EventPortalMatchUserData userData in matchDataList)
		{
			// A non-negative userId marks the local player, and negative ids mark rivals; if
			// several are non-negative, the last one wins.
			if (userData.userId >= 0)
			{
				selfData = userData;
			}
			else
			{
				enemyDataList.Add(userData);
			}
		}

		// playerNum counts rivals only, and pvnPlayer and answerQue are sized to it.
		playerNum = enemyDataList.Count;
		pvnPlayer = new PvnPlayer[playerNum];
		answerQue = new int[playerNum];

		timeSortedPvnPlayerList = new List<PvnPlayer>();

		Consts.PVN_EV_RULE rule = (Consts.PVN_EV_RULE)EL_Singleton<PlayersStatus>.GetInstance().pvnRule;

		// PlayersStatus is initialised with the rival count before the rule is read again for a
		// resumed battle.
		EL_Singleton<PlayersStatus>.GetInstance().InitPvnData(playerNum, rule, is_resume);
		if (is_resume)
		{
			rule = (Consts.PVN_EV_RULE)EL_Singleton<PlayersStatus>.GetInstance().pvnRule;
		}

		// With NORMAL, timeAttackRoot is hidden and the rivals are parented under bg instead of
		// raceRoot.
		execMode = ExecMode.NORMAL;
		timeAttackRoot.SetActive(execMode == ExecMode.TIME_ATTACK);

		Transform parent = null;
		switch (execMode)
		{
			case ExecMode.NORMAL: parent = bg.transform; break;
			case ExecMode.TIME_ATTACK:
				{
					parent = raceRoot;
					baseTime = EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTime;
					SetCurrentTimeText(this.baseTime);
					SetBestTimeText(EL_Singleton<PlayersStatus>.GetInstance().pvnMyBestTime);
					SetDiffFromTopText(0f);
					pvnPlayerSelf = (GameObject.Instantiate(Resources.Load("Prefabs/Battle/PvnPlayer")) as GameObject).GetComponent<PvnPlayer>();
					pvnPlayerSelf.transform.parent = raceRoot;
					pvnPlayerSelf.transform.localPosition = new Vector3(500.0f, 0f, -20.0f);
					if (selfData != null)
					{
						pvnPlayerSelf.SetMode(PvnPlayer.Mode.EVENT);
						SetupPvnPlayerParts(pvnPlayerSelf, selfData);
					}
					pvnPlayerSelf.TotalTime = EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTime;
					timeSortedPvnPlayerList.Add(pvnPlayerSelf);
					break;
				}
		}

		// In NORMAL the rivals start at x 500, the same starting x that SetStartPosition uses
		// later.
		Vector3 locatorR = new Vector3(execMode == ExecMode.NORMAL ? 500.0f : 0f, 0f, -10f);

		for (int i = 0; i < playerNum; ++i)
		{
			pvnPlayer[i] = (GameObject.Instantiate(Resources.Load("Prefabs/Battle/PvnPlayer")) as GameObject).GetComponent<PvnPlayer>();
			pvnPlayer[i].transform.parent = parent;
			pvnPlayer[i].transform.localPosition = locatorR;
			pvnPlayer[i].SetData(enemyDataList[i]);
			pvnPlayer[i].SetMode(PvnPlayer.Mode.EVENT);
			SetupPvnPlayerParts(pvnPlayer[i], enemyDataList[i]);
		}
		if (execMode == ExecMode.TIME_ATTACK)
		{
			timeSortedPvnPlayerList.AddRange(pvnPlayer);
			// Time-attack setup: totals are computed for the current battle and quiz, the icons
			// are placed by rank, and the strip is scrolled to the local player.
			UpdatePlayersTime(EL_Singleton<PlayersStatus>.GetInstance().pvnBattleCnt, EL_Singleton<PlayersStatus>.GetInstance().GetQuizNum());
			UpdatePlayerPositionForTA(useSpAnim: true);
			SetTimeAttackFocusPos(() => { });
		}

		exSprite fadeSprite = bg.GetComponent<exSprite>();
		// Tints the background sprite to half-transparent black.
		fadeSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
		fadeSprite.Commit();
	}

	/// <summary>
	/// Sorts everyone by total time and gives each player NextPos = locatorL + index × 55, so index
	/// 3 sits 165 units right of locatorL. Other players slide there over 0.5 s. The local player
	/// either makes a three-step hop (drop 8.25 and scale ×1.2, then OnEndPlayerPosDown, then
	/// OnEndPlayerPosMove) when useSpAnim is set, or moves directly; isIgnoreSelf skips its tween.
	/// </summary>
	private void UpdatePlayerPositionForTA(bool useSpAnim = true, bool isIgnoreSelf = false)
	{
		if (execMode != ExecMode.TIME_ATTACK) { return; }

		m_allMinTime = 2000.0f;
		m_allMaxTime = 0.0f;
		for (int i = 0; i < playerNum; i++)
		{
			m_allMinTime = Mathf.Min(m_allMinTime, pvnPlayer[i].TotalTime);
			m_allMaxTime = Mathf.Max(m_allMaxTime, pvnPlayer[i].TotalTime);
		}

		// Ascending by TotalTime, with ties comparing equal; List.Sort is not stable, so tied
		// players may swap slots.
		timeSortedPvnPlayerList.Sort((x, y) => (x.TotalTime > y.TotalTime) ? (1) : (x.TotalTime < y.TotalTime) ? (-1) : (0));

		int selfIndex = timeSortedPvnPlayerList.IndexOf(pvnPlayerSelf);
		for (int i = 0; i < timeSortedPvnPlayerList.Count; i++)
		{
			PvnPlayer pvnPlayer = timeSortedPvnPlayerList[i];
			Vector3 nextPos = locatorL.localPosition;
			nextPos.x += i * TA_ICON_OFFSET;
			pvnPlayer.NextPos = nextPos;
			bool isUpdateSelf = (i == selfIndex);
			if (isUpdateSelf)
			{
				if (isIgnoreSelf)
				{
					continue;
				}
				if (useSpAnim)
				{
					Vector3 scale = pvnPlayer.gameObject.transform.localScale;
					Vector3 up_value = new Vector3(0f, -8.25f, 0f);
					iTween.MoveTo(pvnPlayer.gameObject, iTween.Hash("position", pvnPlayer.transform.localPosition + up_value, "time", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnEndPlayerPosDown", "oncompletetarget", base.gameObject, "oncompleteparams", pvnPlayer));
					iTween.ScaleTo(pvnPlayer.gameObject, iTween.Hash("scale", new Vector3(scale.x * 1.2f, scale.y * 1.2f, scale.z), "time", 0.1f, "islocal", true, "easetype", iTween.EaseType.linear));
				}
				else
				{
					iTween.MoveTo(pvnPlayer.gameObject, iTween.Hash("position", pvnPlayer.NextPos, "time", TA_RANK_CHANGE_SEC, "islocal", true, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnEndUpdatePlayerPosition", "oncompletetarget", base.gameObject));
				}
			}
			else
			{
				iTween.MoveTo(pvnPlayer.gameObject, iTween.Hash("position", pvnPlayer.NextPos, "time", TA_RANK_CHANGE_SEC, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
			}
		}
	}

	/// <summary>
	/// Second hop step: after 0.1 s the local player moves to its new slot, still lowered by 8.25,
	/// then chains to OnEndPlayerPosMove.
	/// </summary>
	private void OnEndPlayerPosDown(PvnPlayer p)
	{
		Vector3 up_value = new Vector3(0f, -8.25f, 0f);
		iTween.MoveTo(p.gameObject, iTween.Hash("position", p.NextPos + up_value, "time", TA_RANK_CHANGE_SEC, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnEndPlayerPosMove", "oncompletetarget", base.gameObject, "oncompleteparams", p));
	}

	/// <summary>
	/// Final hop step: rises to NextPos and scales back to Vector3.one over 0.25 s. The rank label
	/// is updated at the start of this step, not after it.
	/// </summary>
	private void OnEndPlayerPosMove(PvnPlayer p)
	{
		iTween.MoveTo(p.gameObject, iTween.Hash("position", p.NextPos, "time", 0.25f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
		iTween.ScaleTo(p.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.25f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.linear));
		OnEndUpdatePlayerPosition();
	}

	private void OnEndUpdatePlayerPosition()
	{
		// Rank is one-based, so list index 0 is shown as rank 1.
		int selfRank = timeSortedPvnPlayerList.IndexOf(pvnPlayerSelf);
		pvnPlayerSelf.SetRank(selfRank + 1);
	}

	public void PrepareNextQuiz()
	{
		// Every rival is reset to IDLE, including ones already cleared.
		for (int i = 0; i < playerNum; ++i)
		{
			pvnPlayer[i].SetState(PvnPlayer.STATE.IDLE);
		}
	}

	// Update is called once per frame
	private void Update()
	{
		// Only the quiz and clear-display states do per-frame work; the other states wait for
		// callbacks or SetState.
		switch (state)
		{
			case STATE_INIT:
				// 何もしない
				break;
			case STATE_NUMBER:
				// 何もしない
				break;

			case STATE_QUIZ:
				float answerTime = EL_Singleton<QuizManager>.GetInstance().GetQuizAnswerTime();
				int turnNum = EL_Singleton<QuizManager>.GetInstance().QuizNum;
				// Walks the live rivals in answer-time order and passes each one the elapsed
				// answer time every frame; -1 slots are cleared rivals.
				for (int i = 0; i < playerNum; ++i)
				{
					if(answerQue[i] == -1)
						continue;
					pvnPlayer[answerQue[i]].CheckTime(battleCnt, answerTime, turnNum);
				}
				// In time-attack mode the running clock shows baseTime plus elapsed time until
				// SetCollect marks the question answered.
				if(isAlreadyAnswered == false && execMode == ExecMode.TIME_ATTACK)
				{
					SetCurrentTimeText(baseTime + answerTime);
				}
				break;

			case STATE_GENRE:
				// 何もしない
				break;

			case STATE_IDLE:
				// 何もしない
				break;

			case STATE_OPEN_WINDOW:
				// 何もしない
				break;

			case STATE_SHOW_CLEAR_PLAYER:
				// finishAnim ends true only if every non -1 entry is CLEAR_MOVED; the first entry
				// that is not breaks out with false, and if all entries are -1 it stays false.
				bool finishAnim = false;
				for (int i = 0; i < playerNum; ++i)
				{
					if(clearQue[i] == -1)
						continue;
					if (pvnPlayer[clearQue[i]].State == PvnPlayer.STATE.CLEAR_MOVED)
					{
						finishAnim = true;
					}
					else
					{
						finishAnim = false;
						break;
					}
				}

				if(finishAnim)
				{
					for (int i = 0; i < playerNum; ++i)
					{
						if(clearQue[i] == -1)
							continue;
						if(pvnPlayer[clearQue[i]].State == PvnPlayer.STATE.CLEAR_MOVED)
						{
							pvnPlayer[clearQue[i]].SetState(PvnPlayer.STATE.CLEARED);
						}
					}
					// state changes before the close tween starts, so this branch does not restart
					// it on the next frame; OnWindowClosed runs when the y scale reaches 0.
					state = STATE_CLOSE_WINDOW;
					iTween.ScaleTo(window.gameObject, iTween.Hash("y", 0, "time", 0.3f, "oncomplete", "OnWindowClosed", "oncompletetarget", base.gameObject, "easetype", iTween.EaseType.linear));
				}
				break;

			case STATE_CLOSE_WINDOW:
				// 何もしない
				break;
		}

		//開戦表記が消去　
		if (BattleNumber != null && !BattleNumber.animation.isPlaying)
		{
			Destroy(BattleNumber);
			BattleNumber = null;
		}
	}

	/// <summary>
	/// Closes with OnWindowDestroy, which leaves state unchanged, unlike OnWindowClosed, and also
	/// tells each rival to destroy its own window.
	/// </summary>
	public void CloseClearWindow()
	{
		if (window != null)
		{
			iTween.ScaleTo(window.gameObject, iTween.Hash("y", 0, "time", 0.3f, "oncomplete", "OnWindowDestroy", "oncompletetarget", base.gameObject));
			for (int i = 0; i < playerNum; ++i)
			{
				pvnPlayer[i].destroyWindow();
			}
		}
	}

	public void OnWindowDestroy()
	{
		if (window != null)
		{
			GameObject.Destroy(window);
			window = null;
		}
	}

	public void SetState(int _s)
	{
		// state is stored before the setup call, so InitQuiz and SetBattleNumMessage run with the
		// new state already set.
		state = _s;

		switch (state)
		{
			case STATE_NUMBER:
				SetBattleNumMessage();
				break;

			case STATE_QUIZ:
				InitQuiz();
				break;
		}
	}

	public void InitQuiz()
	{
		// battleCnt and turn are cached here and used by the sort below and by Update's CheckTime
		// calls.
		battleCnt = EL_Singleton<PlayersStatus>.GetInstance().pvnBattleCnt;
		turn = EL_Singleton<QuizManager>.GetInstance().QuizNum;

		// Rebuilds answerQue as 0..n-1, sets cleared rivals to -1 and prepares the rest.
		for (int i = 0; i < answerQue.Length; ++i)
		{
			answerQue[i] = i;
			PvnPlayer player = pvnPlayer[answerQue[i]];
			if (player.State == PvnPlayer.STATE.CLEARED)
			{
				// すでに倒した人の解答は残さない
				answerQue[i] = -1;
			}
			else
			{
				player.Prepare();
			}
		}

		// ソート
		for (int i = 0; i < answerQue.Length - 1; ++i)
		{
			for (int j = i + 1; j < answerQue.Length; ++j)
			{
				if(answerQue[i] == -1)
				{
					int tmp = answerQue[j];
					answerQue[j] = answerQue[i];
					answerQue[i] = tmp;
					continue;
				}
				if (answerQue[j] == -1)
					continue;

				PvnPlayer player0 = pvnPlayer[answerQue[i]];
				PvnPlayer player1 = pvnPlayer[answerQue[j]];
				if (player0.GetAnswerTime(battleCnt, turn) > player1.GetAnswerTime(battleCnt, turn))
				{
					int tmp = answerQue[j];
					answerQue[j] = answerQue[i];
					answerQue[i] = tmp;
				}
			}
		}

		if(execMode == ExecMode.TIME_ATTACK)
		{
			UpdatePlayersTime(battleCnt, turn);
		}

		// Resetting isAlreadyAnswered restarts the time-attack clock display in Update.
		isAlreadyAnswered = false;
		SetStartPosition();
	}

	/// <summary>
	/// Every rival, cleared or not, recalculates its TotalTime up to the given battle and turn.
	/// </summary>
	private void UpdatePlayersTime(int battleCount, int turnCount)
	{
		for (int i = 0; i < pvnPlayer.Length; i++)
		{
			pvnPlayer[i].CalculateTotalTime(battleCount, turnCount);
		}
	}

	public void AttachAnswer(PvnPlayer _player)
	{
		if(execMode == ExecMode.NORMAL)
		{
			// In NORMAL successive answerers land at x -200, -140, -80 and so on; with no
			// oncompletetarget, iTween sends OnAnswerMoved to the moved player's own object.
			iTween.MoveTo(_player.gameObject, iTween.Hash("x", posX, "isLocal", true, "time", 0.5f, "oncomplete", "OnAnswerMoved"));
			posX += 60.0f;
		}
		else if(execMode == ExecMode.TIME_ATTACK)
		{
			// TAンなんもしない
		}
	}

	public void SetCollect(bool _collect, float time)
	{
		isAlreadyAnswered = true;
		if(execMode == ExecMode.TIME_ATTACK)
		{
			// The answer time is rounded to two decimals through its "F2" text, so 3.456 becomes
			// 3.46 and the stored total matches the displayed text.
			float answerTime = EL_Singleton<QuizManager>.GetInstance().GetQuizAnswerTime();
			if (float.TryParse(answerTime.ToString("F2"), out answerTime)) ;
			this.baseTime += answerTime;
			SetCurrentTimeText(this.baseTime);
			this.pvnPlayerSelf.TotalTime = this.baseTime;
			UpdatePlayerPositionForTA(true);
			SetTimeAttackFocusPos(() => { });
		}

		MoveInAnswerAll();
	}

	/// <summary>
	/// Only rivals still IDLE are moved; rivals in any other state are left alone.
	/// </summary>
	public void MoveInAnswerAll()
	{
		if (execMode == ExecMode.TIME_ATTACK) return;
		for (int i = 0; i < answerQue.Length; ++i)
		{
			if(answerQue[i] == -1)
				continue;
			PvnPlayer player = pvnPlayer[answerQue[i]];
			if (player.State == PvnPlayer.STATE.IDLE)
			{
				player.Move();
			}
		}
	}

	/// <summary>
	/// The live count sets both distance and duration: with 3 live rivals each slides 100 + 180 =
	/// 280 units left over 0.6 s.
	/// </summary>
	public void MoveAllAway()
	{
		if (execMode == ExecMode.TIME_ATTACK) return;
		int count = 0;
		for (int i = 0; i < answerQue.Length; ++i)
		{
			if(answerQue[i] == -1) continue;
			++count;
		}

		for (int i = 0; i < answerQue.Length; ++i)
		{
			if(answerQue[i] == -1) continue;
			iTween.MoveTo(pvnPlayer[answerQue[i]].gameObject, iTween.Hash("x", pvnPlayer[answerQue[i]].transform.localPosition.x - 100.0f - count * 60, "islocal", true, "time", count * 0.2f, "easetype", iTween.EaseType.linear));
		}
	}

	public void FinishQuiz()
	{
		if (execMode == ExecMode.TIME_ATTACK)
		{
			// In time-attack mode, recomputes totals with a fixed turn count of 63, re-ranks the
			// icons and refocuses the strip.
			UpdatePlayersTime(battleCnt, 63);
			UpdatePlayerPositionForTA(true);
			SetTimeAttackFocusPos(() => { });
		}
	}

	public bool CheckClearPlayer()
	{
		if (execMode == ExecMode.TIME_ATTACK)
		{
			// TAのクリアは別評価で無い
			return false;
		}

		// Cleared rival indices are packed from the front in pvnPlayer order; for example, rivals
		// 1 and 3 of 4 give [1,3,-1,-1].
		clearQue = new int[playerNum];
		int i;
		for(i = 0; i < playerNum; ++i)
		{
			clearQue[i] = -1;
		}

		int clearCount = 0;
		for(i = 0; i < playerNum; ++i)
		{
			if(pvnPlayer[i].CheckClear(EL_Singleton<QuizManager>.GetInstance().QuizNum))
			{
				clearQue[clearCount] = i;
				++clearCount;
			}
		}

		// At least one cleared rival opens the window and returns true.
		if (clearQue[0] != -1)
		{
			SetClearMessage();
			return true;
		}
		return false;
	}


	private void SetClearMessage()
	{
		// The window starts with a y scale of 0 (x scale 2 on 16:9 screens) and grows to 1 over
		// 0.3 s, then calls OnWindowOpened.
		window = GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/FlactalWindow")) as GameObject;
		window.transform.parent = base.transform;
		window.transform.localPosition = new Vector3(0f, 150.0f, -100f);
		window.transform.localScale = new Vector3(1f, 0f, 1f);
		if(Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9) {
			window.transform.localScale = new Vector3(2f, 0f, 1f);
		}
		iTween.ScaleTo(window.gameObject, iTween.Hash("y", 1f, "time", 0.3f, "oncomplete", "OnWindowOpened", "oncompletetarget", base.gameObject, "easetype", iTween.EaseType.linear));

		for (int i = 0; i < playerNum; ++i )
		{
			if(clearQue[i] == -1)
				break;
		}

		// OPEN_WINDOW is set right after the tween starts, not when it completes.
		state = STATE_OPEN_WINDOW;
	}

	private void OnWindowOpened()
	{
		// Each cleared rival gets the window's world position and an offset of 0, 2, 4 and so on,
		// in clearQue order up to the first -1.
		float offset = 0f;
		// Moving to SHOW_CLEAR_PLAYER makes Update start polling for CLEAR_MOVED.
		state = STATE_SHOW_CLEAR_PLAYER;
		for (int i = 0; i < playerNum; ++i )
		{
			if(clearQue[i] == -1) break;
			pvnPlayer[clearQue[i]].SetClearEffect(window.transform.position, offset);
			offset += 2f;
		}
	}

	private void OnWindowClosed()
	{
		GameObject.Destroy(window);
		window = null;
		// IsClearWindwClosed returns true from here until state is changed again.
		state = STATE_CELAR_WINDW_CLOSED;
	}

	/// <summary>
	/// Immediate teardown with no animation and no state change; clearing clearQue leaves later
	/// SHOW_CLEAR_PLAYER polls with no entries.
	/// </summary>
	public void DestroyFlactalWindow()
	{
		if(window != null)
		{
			Destroy(window);
			window = null;
		}

		if(clearQue != null)
		{
			for (int i = 0; i < playerNum; ++i )
			{
				clearQue[i] = -1;
			}
		}
	}

	private void SetBattleNumMessage()
	{
		battleCnt = EL_Singleton<PlayersStatus>.GetInstance().pvnBattleCnt;
		int maxBattleNum = EL_Singleton<PlayersStatus>.GetInstance().pvnMaxBattleCnt;
		int i;
		for(i = 0; i < playerNum; ++i)
		{
			pvnPlayer[i].UpdateCurrentBattle(battleCnt);
		}

		if(BattleNumber != null)
		{
			Destroy(BattleNumber);
			BattleNumber = null;
		}

		// The digit is battleCnt + 1 clamped to 1..5, so battleCnt 0 loads "PVNBattleNumber1" and
		// battleCnt 7 loads "PVNBattleNumber5".
		string resourePath = PATH_EFFECT_PREFAB_BATTLE_START_NUM_BASE + Mathf.Clamp(battleCnt + 1, 1, 5).ToString();
		if(battleCnt + 1 == maxBattleNum)
		{
			// The last battle of the series always uses the 5 variant, whatever its number.
			resourePath = "Prefabs/Battle/PVNBattleNumber5";
		}
		BattleNumber = UnityEngine.Object.Instantiate(Resources.Load(resourePath)) as GameObject;
		BattleNumber.transform.parent = base.gameObject.transform;
		BattleNumber.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
	}

	/// <summary>
	/// Moves the battle number to local x -600 after a one-second delay and names itself as the
	/// completion callback, so once started it keeps rescheduling.
	/// </summary>
	private void OnNumberMoved()
	{
		iTween.MoveTo(BattleNumber.gameObject, iTween.Hash("x", -600, "time", 1.0f, "islocal", true, "easetype", iTween.EaseType.linear, "oncomplete", "OnNumberMoved", "delay", 1.0f, "oncompletetarget", base.gameObject));
	}

	public bool IsClearWindwClosed()
	{
		if(state == STATE_CELAR_WINDW_CLOSED)
		{
			return true;
		}
		return false;
	}

	public void AddRivalsScore()
	{
		for(int i = 0; i < playerNum; ++i)
		{
			// Each rival receives its own index in pvnPlayer.
			pvnPlayer[i].AddScore(i);
		}

	}

	public void SetAnsweredAll()
	{
		for (int i = 0; i < playerNum; ++i )
		{
			if(answerQue[i] == -1)
				continue;
			pvnPlayer[answerQue[i]].SetState(PvnPlayer.STATE.ANSWERED);
		}
	}

	/// <summary>
	/// Places the live rivals in answer order at x 500, 550, 600 and so on, stops their running
	/// tweens, then sets posX to -200 as AttachAnswer's first landing slot.
	/// </summary>
	public void SetStartPosition()
	{
		if (execMode == ExecMode.TIME_ATTACK) return;
		posX = 500.0f;
		for (int i = 0; i < answerQue.Length; ++i)
		{
			if(answerQue[i] == -1)
				continue;
			pvnPlayer[answerQue[i]].transform.localPosition = new Vector3(posX, 0f, -10.0f);

			// 状態遷移
			pvnPlayer[answerQue[i]].SetState(PvnPlayer.STATE.IDLE);

			// モーション停止
			iTween.Stop(pvnPlayer[answerQue[i]].gameObject);

			posX += 50.0f;
		}

		posX = -200f;
	}

	private void SetCurrentTimeText(float time)
	{
		// Capped at 999.99 and shown with two decimals, so 1234.5 displays as "999.99".
		time = Mathf.Min(time, 999.99f);
		this.currentTime.text = time.ToString("F2");
		this.currentTime.Commit();
	}
	private void SetBestTimeText(float time)
	{
		// A negative best time means none is recorded and shows a dashed placeholder.
		if(time < 0f)
		{
			this.bestTime.text = "---.--";
			return;
		}
		time = Mathf.Min(time, 999.99f);
		this.bestTime.text = time.ToString("F2");
		this.bestTime.Commit();
	}
	private void SetDiffFromTopText(float time)
	{
		// Clamped to the 0..999.99 range before display.
		time = Mathf.Max(time, 0f);
		time = Mathf.Min(time, 999.99f);
		this.diffFromTop.text = time.ToString("F2");
		this.diffFromTop.Commit();
	}
	private void SetTimeAttackFocusPos(Action onEnd)
	{
		if (this.raceRootSelf == null || this.raceRoot == null)
		{
			return;
		}
		// A null callback returns before any move, so callers pass an empty lambda to get the
		// scroll.
		if (onEnd == null)
		{
			return;
		}

		// Example: locatorL x 0 and locatorR x 220 give maxWidth 220 and maxCount 5. Self index 6
		// gives -330 + 110 = -220, and with 10 entries the clamp range is -275..0, so the result
		// stays -220.
		float maxWidth = this.locatorR.localPosition.x - this.locatorL.localPosition.x;
		int maxCount = Mathf.FloorToInt(maxWidth / TA_ICON_OFFSET) + 1;

		int selfRank = this.timeSortedPvnPlayerList.IndexOf(pvnPlayerSelf);
		Vector3 nextPos = this.m_orgRaceRootPos + new Vector3(-selfRank * TA_ICON_OFFSET, 0f, 0f);
		nextPos.x += maxWidth / 2f;
		nextPos.x = Mathf.Clamp(nextPos.x, -(this.timeSortedPvnPlayerList.Count - maxCount) * TA_ICON_OFFSET, 0f);
		// The callback travels through oncompleteparams to OnEndTimeAttackFocusPos.
		iTween.MoveTo(this.raceRoot.gameObject, iTween.Hash("position", nextPos, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.linear, "oncomplete", "OnEndTimeAttackFocusPos", "oncompletetarget", base.gameObject, "oncompleteparams", onEnd));
	}

	private void OnEndTimeAttackFocusPos(Action onEnd)
	{
		if (onEnd != null)
		{
			onEnd();
		}
	}

	/// <summary>
	/// Clones the "Icon" and "Stand" children of the cached character set and the school-name
	/// sprite chosen by a two-digit cmId (7 gives "name07"). A missing data entry, character set or
	/// common object returns before SetTextureObject; a missing single child passes null for that
	/// part.
	/// </summary>
	private void SetupPvnPlayerParts(PvnPlayer pvnPlayer, EventPortalMatchUserData data)
	{
		if (data == null)
		{
			return;
		}
		GameObject characterObject = null;
		GameObject standObject = null;
		GameObject schoolObject = null;

		GameObject instChachCharaSet = GetCharaSet(data.assetName);

		if (instChachCharaSet == null)
		{
			return;
		}

		Transform charaObject = instChachCharaSet.transform.FindChild("Icon");
		Transform umaObject = instChachCharaSet.transform.FindChild("Stand");

		GameObject instChachCommon = GetCommonObj();
		if (instChachCommon == null)
		{
			return;
		}

		Transform schoolNameTexture = instChachCommon.transform.FindChild("SchoolName_Rnadscape/name" + data.cmId.ToString("D2"));

		if (charaObject != null)
		{
			characterObject = GameObject.Instantiate(charaObject.gameObject) as GameObject;
		}
		if (umaObject != null)
		{
			standObject = GameObject.Instantiate(umaObject.gameObject) as GameObject;
		}
		if (schoolNameTexture != null)
		{
			schoolObject = GameObject.Instantiate(schoolNameTexture.gameObject) as GameObject;
			exSprite sprite = schoolObject.GetComponent<exSprite>();
			// The cloned school-name sprite is re-anchored to its middle-left edge.
			sprite.anchor = exPlane.Anchor.MidLeft;
			sprite.Commit();
		}

		pvnPlayer.SetTextureObject(characterObject, schoolObject, standObject);
	}

	public bool IsOneOnOneBattle()
	{
		EventPortalPvnData eppd = EL_Singleton<GameManager>.GetInstance().GetEventPortalPvnData();
		// The count includes the local player, so 2 means a single rival.
		return (eppd.matchDataList.Count == 2);
	}

	/// <summary>
	/// Finds the local entry's one-based rank in the sorted score list, treating it as last if
	/// absent. Returns true when rank ≤ boaderRank, and also when event data is null or the list is
	/// empty; for example, 5 entries with self at index 2 gives rank 3, which passes a boaderRank
	/// of 3.
	/// </summary>
	public bool IsOverBoader()
	{
		EventPortalPvnData eppd = EL_Singleton<GameManager>.GetInstance().GetEventPortalPvnData();
		if (eppd == null)
		{
			return true;
		}
		List<PvnScore> list = GetEventPvnScoreList();
		if (list.Count == 0)
		{
			return true;
		}
		int now_rank = list.Count;
		for(int i=0;i<list.Count;++i)
		{
			if (list[i].id == PvnScore.my_id)
			{
				now_rank = i + 1;
				break;
			}
		}

		return (now_rank <= eppd.boaderRank);
	}

	public List<EventPvnBattleManager.PvnScore> GetEventPvnScoreList()
	{
		List<EventPvnBattleManager.PvnScore> list = new List<EventPvnBattleManager.PvnScore>();
		EventPortalPvnData eppd = EL_Singleton<GameManager>.GetInstance().GetEventPortalPvnData();
		List<EventPortalMatchUserData> matchDataList = eppd.matchDataList;
		// The local player's totals come from the pvnMy fields, and the rivals' totals come from
		// pvnTotalTurn and pvnTotalTime by rival order.
		int use_turn = EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTurn;
		float use_time = EL_Singleton<PlayersStatus>.GetInstance().pvnMyTotalTime;
		int[] turn_list = EL_Singleton<PlayersStatus>.GetInstance().pvnTotalTurn;
		float[] time_list = EL_Singleton<PlayersStatus>.GetInstance().pvnTotalTime;
		int ii = 0;
		foreach (EventPortalMatchUserData data in matchDataList)
		{
			if (data.userId >= 0)
			{
				// Sets the static my_id that both comparers use to break full ties.
				PvnScore.my_id = data.id;
				PvnScore p = new PvnScore(data.id, use_turn, use_time);
				list.Add(p);
			}
			else
			{
				// ii advances only for rivals, so the PlayersStatus arrays must follow the order
				// of rivals in matchDataList.
				PvnScore pp = new PvnScore(data.id, turn_list[ii], time_list[ii]);
				list.Add(pp);
				ii++;
			}
		}


		list.Sort(new PvnScore.Sort());
		return list;
	}

	public class PvnScore
	{
		public int id;
		public int turn;
		public float time;
		public int rank_now;
		public int rank_last;
		/// <summary>
		/// Static, so it is shared by every PvnScore and holds the last value GetEventPvnScoreList
		/// assigned.
		/// </summary>
		public static int my_id = 0;

		public PvnScore(int _id, int _turn, float _time)
		{
			id = _id;
			turn = _turn;
			time = _time;
		}

		public class Sort : IComparer<PvnScore>
		{
			/// <summary>
			/// ターン数、制限時間、本人の順で比較
			/// </summary>
			public int Compare(PvnScore x, PvnScore y)
			{
				// Orders by fewer turns, then less time, then the local player, then lower id; for
				// example, turn 5 with 28 s comes before turn 5 with 30 s. The x == y test
				// compares references.
				if (x == y)
				{
					return 0;
				}
				else if (x.turn != y.turn)
				{
					return x.turn - y.turn;
				}
				else if (x.time != y.time)
				{
					return (x.time < y.time) ? (-1) : (1);
				}
				else if (x.id == PvnScore.my_id)
				{
					return -1;
				}
				else if (y.id == PvnScore.my_id)
				{
					return 1;
				}
				else
				{
					return x.id - y.id;
				}
			}
		}

		public class SortByTime : IComparer<PvnScore>
		{
			/// <summary>
			/// 制限時間、ターン数、本人の順で比較
			/// </summary>
			public int Compare(PvnScore x, PvnScore y)
			{
				// Same tie-breaking as Sort, but time is compared before turns.
				if (x == y)
				{
					return 0;
				}
				else if (x.time != y.time)
				{
					return (x.time < y.time) ? (-1) : (1);
				}
				else if (x.turn != y.turn)
				{
					return x.turn - y.turn;
				}
				else if (x.id == PvnScore.my_id)
				{
					return -1;
				}
				else if (y.id == PvnScore.my_id)
				{
					return 1;
				}
				else
				{
					return x.id - y.id;
				}
			}
		}
	}


}
