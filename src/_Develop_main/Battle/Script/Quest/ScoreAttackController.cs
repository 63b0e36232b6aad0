/*
 * Keeps the running score of a score-attack quest and drives its on-screen widget: a zero-padded
 * score readout, a rank icon with character art, and a two-layer progress bar. Quest event
 * overrides turn quiz answers, enemy kills, card skills and deaths, kill-order bonuses,
 * score-stealing enemy skills and score-down panels into signed amounts for CreateScoreAct.
 * CreateScoreAct spawns a floating score prefab and adds the amount to the saved score in the
 * quest data right away. The displayed score catches up later through AddScoreAct, which clamps
 * it, tweens the readout and, after a short delay, animates the bar one rank step at a time
 * through iTween completion callbacks. The event handlers read the quest data and rank table that
 * Initialize sets up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScoreAttackController : QuestEventControllerBase, IScoreAttackController
{
	/// <summary>
	/// Width of the red progress bar when a rank step is complete; CalcScoreBar also uses it as the
	/// length of one whole rank when timing moves across several ranks.
	/// </summary>
	private const float SCOREBAR_MAX_SCALE_X = 12.2f;
	/// <summary>
	/// Full width of the gray base bar, which UpdateScoreBar scales by progress inside the current
	/// rank only and sets without animation.
	/// </summary>
	private const float BASE_SCOREBAR_MAX_SCALE_X = 6.1f;
	private const float SCOREBAR_SCALE_Y = 0.73f;
	private const float GAUGE_ANIMATION_TIME = 0.5f;
	private const float QUIZ_SCOREFONT_POSX = -133.0f;
	private const float QUIZ_SCOREFONT_POSY = 1743.0f;
	private const float QUIZ_SCOREFONT_POSZ = -30.0f;
	private const float BONUS_SCOREFONT_POSX = 39.4f;
	private const float BONUS_SCOREFONT_POSY = 2245.0f;
	private const float BONUS_SCOREFONT_POSZ = 0.0f;
	private const float ENEMYSKILL_SCOREFONT_POSX = 35.0f;
	private const float ENEMYSKILL_SCOREFONT_POSY = -20.0f;
	private const float ENEMYSKILL_SCOREFONT_POSZ = -120.0f;
	private const float PANEL_SCOREFONT_POSX = 0.0f;
	private const float PANEL_SCOREFONT_POSY = 1778f;
	private const float PANEL_SCOREFONT_POSZ = -30f;
	// Co2P
	private const float COOP2P_CONTROLLER_SCALEX = 0.8f;
	private const float COOP2P_CONTROLLER_SCALEY = 0.8f;

	private const float COOP2P_CHARA_ICON_SCALEX = 0.7f;
	private const float COOP2P_CHARA_ICON_SCALEY = 0.7f;
	private const float COOP2P_CHARA_ICON_POSX = -74.0f;

	private const float COOP2P_RANK_ICON_POSX = 162.0f;

	private const float COOP2P_BORDER_SCALEX = 0.7f;	// これ連動しないけどなぜだかいいよ
	private const float COOP2P_BORDER_SCALEY = 0.9f;	// これ連動しないけどなぜだかいいよ

	private const float COOP2P_SCOREOBJ_OFFSX = 26.5f;	// これ連動しないけどなぜだかいいよ
	private const float COOP2P_SCOREOBJ_OFFSY = -5.0f;	// これ連動しないけどなぜだかいいよ
	private const float COOP2P_SCOREOBJ_SCALEX = 0.9f;	// これ連動しないけどなぜだかいいよ
	private const float COOP2P_SCOREOBJ_SCALEY = 0.9f;	// これ連動しないけどなぜだかいいよ

	private const float COOP2P_SCOREFONT_POSX = 97.0f;
	private const float COOP2P_SCOREFONT_POSY = -6.5f;
	private const float COOP2P_SCOREFONT_SCALEX = 0.9f;
	private const float COOP2P_SCOREFONT_SCALEY = 0.9f;

	private const float COOP2P_RULEICON_POSX = 65.0f;
	private const float COOP2P_RULEICON_POSY = -45.0f;
	

	/// <summary>
	/// Display data for one rank, built in Initialize from the quest's rank list: the threshold
	/// score, the voice keys played on entering the rank upward or downward, and the textures shown
	/// for it.
	/// </summary>
	public class ScoreAttackRankInfo
	{
		public int score;
		public string voiceUpKey;
		public string voiceDownKey;
		public Texture2D charaUpTex;
		public Texture2D charaDownTex;
		public Texture2D rankTex;
	}
	private enum SCORE_TYPE
	{
        QUIZ,
		ENEMY,
		DECK,
        BONUS,                  //文字の表示位置の違いのみ
        ON_CONTROLLER,
		ENEMY_SKILL,            //文字の表示位置が違う
		PANEL,
	}

	/// <summary>
	/// Holds the score computed in OnUseSkill until OnFinishSkill pays it out and resets it to 0.
	/// </summary>
	private int tmpScore;	// 一時スコアメモリ

	private ScoreAttackQuestData m_saQuestData;

	[SerializeField]
	private exSpriteFont m_scoreFont;
	[SerializeField]
	private Renderer m_charaRendere;
	[SerializeField]
	private Renderer m_rankRendere;
	[SerializeField]
	private GameObject m_rankBaseObject;
	[SerializeField]
	private exSprite m_baseBgSprite;
	[SerializeField]
	private exSpriteBorder m_barBaseBorder;
	private string m_rulePageUrl = string.Empty;
	private string m_rulePageTitle = string.Empty;
	[SerializeField]
	private EX2D_Button m_rulePageButton;

	[SerializeField]
	private exSprite m_deco;

	[SerializeField]
	private exSprite m_scoreBar;
	[SerializeField]
	private exSprite m_scoreBarBase;
	public GameObject effectTarget;

	private object m_scoreUpEffect;
	private object m_scoreDownEffect;

	/// <summary>
	/// Displayed score, clamped by SetScore to the quest's min and max borders; it lags behind
	/// m_saQuestData.currentScore until the floating score animation calls back into AddScoreAct.
	/// </summary>
	private int m_score;
	/// <summary>
	/// Rank table keyed by rank id; every lookup only tries keys 1 through Count, so ids must run
	/// consecutively from 1 to be reachable.
	/// </summary>
	private Dictionary<int, ScoreAttackRankInfo> m_rankInfoDict;
	/// <summary>
	/// Rank currently shown; 0 means no rank yet, which GetMinScore maps to the minimum border.
	/// </summary>
	private int m_currentRankIndex = 0;

	/// <summary>
	/// Rank steps still to animate on the red bar, positive for ranks gained and negative for ranks
	/// lost, taken one at a time by CompleteScoreBarScale.
	/// </summary>
	private int m_rankUpNum = 0;
    /// <summary>
    /// Red bar width to end on inside the target rank, set by UpdateScoreBar and read by
    /// CalcScoreBar.
    /// </summary>
    private float m_endScoreBarScale = 0.0f;

	

	public GameObject EffectTarget
	{
		get{ return effectTarget;}
	}

    //-----------------------------------------------------------
    // Private method
    //-----------------------------------------------------------
    
	private void SetAlreadyBonusFlag(bool flag)
	{
		m_saQuestData.isAlreadyGetBonus = flag;
	}
	/// <summary>
	/// Returns false while no quest data is set.
	/// </summary>
	private bool GetAlreadyBonusFlag()
	{
		if(m_saQuestData == null) return false;
		return m_saQuestData.isAlreadyGetBonus;
	}

	//初期のスコアの設定などいろいろ
	public void Initialize(ScoreAttackQuestData data, bool isRenume)
	{
		// Coop 2P layout is applied first; it only moves and scales child objects and does not
		// need the quest data. A resumed quest (isRenume) restores the saved current score instead
		// of the initial one. The rank table is rebuilt on each call, and Dictionary.Add throws if
		// the list holds a duplicate id. Rank, readout and bar are then set without animation.
		if(EL_Singleton<GameManager>.GetInstance().IsCoop2P())
		{
			UpdateUIForCoop2P();
		}

		m_saQuestData = data;
		if(isRenume)
		{
			SetScore(m_saQuestData.currentScore);
		}
		else
		{
			SetScore(m_saQuestData.GetInitScore());
		}
		m_rankInfoDict = new Dictionary<int, ScoreAttackRankInfo>();
		BattleBundleManager bbm = EL_Singleton<BattleBundleManager>.GetInstance();
		foreach(ScoreAttackQuestData.ScoreAttackRankInfo rankData in m_saQuestData.rankInfoList)
		{
			ScoreAttackRankInfo rankInfo = new ScoreAttackRankInfo();
			rankInfo.score = rankData.gradeScore;
			rankInfo.voiceUpKey = rankData.voiceUp;
			rankInfo.voiceDownKey = rankData.voiceDown;
			rankInfo.charaUpTex = bbm.GetScoreAttackUpCharaTexture(rankData.id);
			rankInfo.charaDownTex = bbm.GetScoreAttackDownCharaTexture(rankData.id);
			rankInfo.rankTex = bbm.GetScoreAttackRankTexture(rankData.id);

			m_rankInfoDict.Add(rankData.id, rankInfo);
		}
		m_rulePageUrl = data.rulePageUrl;
		m_rulePageTitle = data.rulePageTitle;
		if(string.IsNullOrEmpty(m_rulePageUrl))
		{
			m_rulePageButton.gameObject.SetActive(false);
		}
		else
		{
			m_rulePageButton.gameObject.SetActive(true);
		}

		SetScoreFont(m_score);
		UpdateCurrentRank(GetRank(m_score), true, false);
		UpdateScoreBar(m_score, true);
	}

	private void SetScoreFont(int score)
	{
		// Pads to at least five digits, e.g. 42 shows as 00042; AddScoreAct parses this text back
		// to get its tween's starting value.
		m_scoreFont.text = string.Format("{0:D5}", score);
		m_scoreFont.Commit();
	}

	// ランクの判定
	private int GetRank(int score)
	{
		// Returns the last rank id whose threshold is at or below the score, or 0 if none. With
		// thresholds {1:100, 2:300}, a score of 250 gives 1 and 300 gives 2; the loop does not
		// stop early, so with thresholds rising by id it finds the highest rank reached.
		int res = 0;
		for(int i = 1; i <= m_rankInfoDict.Count; i++)
		{
			ScoreAttackRankInfo rankInfo = null;
			if(m_rankInfoDict.TryGetValue(i, out rankInfo))
			{
				if(rankInfo.score <= score)
				{
					res = i;
				}
			}
		}
		return res;
	}

	// 指定ランクの最小スコア取得
	private int GetMinScore(int rank)
	{
		// Gives the threshold of the given rank; rank 0 or any id outside 1..Count falls back to
		// the quest's minimum border.
		int res = -1;
		for(int i = 1; i <= m_rankInfoDict.Count; i++)
		{
			ScoreAttackRankInfo rankInfo = null;
			if(rank == i && m_rankInfoDict.TryGetValue(i, out rankInfo))
			{
				res = rankInfo.score;
				break;
			}
		}

		// 存在しない場合はスコアの最小値取得
		if(res == -1)
		{
			res = GetScoreMinBorder();
		}
        
		return res;
	}

	// 指定ランクの最大スコア取得
	private int GetMaxScore(int rank)
	{
		// A rank ends one below the next rank's threshold, e.g. 299 for rank 1 when rank 2 starts
		// at 300, and rank 0 ends one below rank 1's threshold; the highest rank uses the quest's
		// maximum border.
		int res = -1;
		for(int i = 1; i <= m_rankInfoDict.Count; i++)
		{
			ScoreAttackRankInfo rankInfo = null;
			if((rank+1) == i && m_rankInfoDict.TryGetValue(i, out rankInfo))
			{
				res = rankInfo.score -1;
				break;
			}
		}

		// 存在しない場合はスコアの最大値取得
		if(res == -1)
		{
			res = GetScoreMaxBorder();
		}
        
		return res;
	}

	// 次のランクが存在するかの判定
	private bool ExistNextRank(int rank)
	{
		bool res = false;
		for(int i = 1; i <= m_rankInfoDict.Count; i++)
		{
			ScoreAttackRankInfo rankInfo = null;
			if((rank+1) == i && m_rankInfoDict.TryGetValue(i, out rankInfo))
			{
				res = true;
				break;
			}
		}
		return res;
	}

	// 現状が最高ランクかの判定
	private bool IsHighestRank(int rank)
	{
		// A rank with no entry at rank+1 counts as highest, including rank 0 when the table is
		// empty.
		return !ExistNextRank(rank);
	}

	// 最小のスコア
	private int GetScoreMinBorder()
	{
		// Borders come from GameManager's score-attack quest data, not from m_saQuestData, and
		// fall back to 0 when that is null; SetScore, AddSaveScore and UpdateScoreBar all read
		// them.
		int res = 0;
		ScoreAttackQuestData questData = EL_Singleton<GameManager>.GetInstance().GetScoreAttackQuestData();
		if(questData != null)
		{
			res = questData.scoreMin;
		}
        
		return res;
	}

	// 最大のスコア
	private int GetScoreMaxBorder()
    {
		int res = 0;
		ScoreAttackQuestData questData = EL_Singleton<GameManager>.GetInstance().GetScoreAttackQuestData();
		if(questData != null)
	    {
			res = questData.scoreMax;
	    }
	    
	    return res;
	}

	private void UpdateCurrentRank(int rank, bool fromInit, bool playVoice)
	{
		// Does nothing before Initialize builds the table, for rank 0, for an unknown rank, or
		// when the rank is already shown, so repeated calls for the same rank have no effect.
		if(m_rankInfoDict == null)
		{
			return;
		}
		if(rank > 0 && m_rankInfoDict.ContainsKey(rank) && m_currentRankIndex != rank)
		{
			bool isUp = true;
			ScoreAttackRankInfo nowRankInfo = m_rankInfoDict[rank];

			// ランクアイコンだけ更新
			if(nowRankInfo.rankTex != null)
			{
				m_rankBaseObject.SetActive(true);
				m_rankRendere.material.mainTexture = nowRankInfo.rankTex;
			}
			else
			{
				m_rankBaseObject.SetActive(false);
			}

			// Animation, sound and effect are skipped on initialization and while the icon is
			// hidden. The icon shrinks to 0.7 and then 0.3 through OnCompleteScaleToRank and
			// OnCompleteScaleRank, which iTween finds by name on this object, so renaming them
			// breaks the chain.
			if(!fromInit && m_rankBaseObject.activeSelf && m_currentRankIndex != rank)
			{
			iTween.ScaleTo(m_rankRendere.gameObject, iTween.Hash("x", 0.7f, "y", 0.7f, "time", 0.2f,
																"easetype", iTween.EaseType.easeInQuad,
																"oncomplete", "OnCompleteScaleToRank",
																"oncompletetarget", this.gameObject));

			// 演出
			string effectPath = string.Empty;
			var soundMgr = EL_Singleton<SoundManager>.GetInstance();
			// Direction compares the new rank with the old one before m_currentRankIndex is
			// overwritten at the end; an upward voice needs both playVoice and a key, and any
			// playing voice is stopped first.
			if(m_currentRankIndex < rank)
			{	
				   //音声再生はする
				if(playVoice == true && !string.IsNullOrEmpty(nowRankInfo.voiceUpKey))
				{
					EL_Singleton<SoundManager>.GetInstance().StopVoice(SoundManager.VOICE_PRIORITY.UNKNOWN);
					EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + nowRankInfo.voiceUpKey, 
						SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.ENEMY);
				}

				soundMgr.PlaySE(SoundManager.SE.ItemGet2,-1,false,false,false,OneShotSE.SE_TYPE.NORMAL);
				effectPath = "Prefabs/Battle/Effect/EF_TimeAttack_CountRankUP";
			}
			else if(rank < m_currentRankIndex)
			{
				if(!string.IsNullOrEmpty(nowRankInfo.voiceDownKey))
				{
					if(playVoice == true)
					{
						EL_Singleton<SoundManager>.GetInstance().StopVoice(SoundManager.VOICE_PRIORITY.UNKNOWN);
						EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + nowRankInfo.voiceDownKey, 
							SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.ENEMY);
					}
				}
				soundMgr.PlaySE(SoundManager.SE.RaidQuizSlow,-1,false,false,false,OneShotSE.SE_TYPE.NORMAL);
				effectPath = "Prefabs/Battle/Effect/EF_TimeAttack_CountRankDown";
				isUp = false;
			}
			// エフェクトあればオブジェクト作成
			if(effectPath != string.Empty)
			{
				// The rank-up or rank-down effect is parented to the rank icon and moved 100 units
				// along -z.
				GameObject obj = (GameObject)Instantiate(Resources.Load(effectPath));
				obj.transform.parent = m_rankBaseObject.transform;
				obj.transform.localPosition = Vector3.back * 100.0f;
			}
			}
			
			// キャラ絵取得
			Texture2D t = null;
			// On initialization rank 1's up texture is shown whatever rank was reached; otherwise
			// the new rank's up or down texture is used, and a missing texture leaves the previous
			// art in place.
			if(fromInit)
			{
				ScoreAttackRankInfo info = m_rankInfoDict[1];
				if(info.charaUpTex != null)
				{
					t = info.charaUpTex;
				}
			}
			else if(isUp)
			{
				if(nowRankInfo.charaUpTex != null)
				{
					t = nowRankInfo.charaUpTex;
				}
			}
			else
			{
				if(nowRankInfo.charaDownTex != null)
				{
					t = nowRankInfo.charaDownTex;
				}
			}
            	
			if(t != null)
			{
				m_charaRendere.material.mainTexture = t;
			}

			m_currentRankIndex = rank;
		}		
	}

	private void OnCompleteScaleToRank()
	{
		iTween.ScaleTo(m_rankRendere.gameObject, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.2f,
                                                            "easetype", iTween.EaseType.easeInQuad,
                                                            "oncomplete", "OnCompleteScaleRank",
                                                            "oncompletetarget", this.gameObject));

	}

	// ランクアイコンのアニメーション終了時
	private void OnCompleteScaleRank()
	{
		// Last link of the icon tween chain; stops any iTween still running on the icon.
		iTween.Stop(m_rankRendere.gameObject);
	}

    protected override void OnGenreEntry(EventData data)
    {
        // Each genre entry clears the flag, so the kill-order bonus can be paid again.
        SetAlreadyBonusFlag(false);
    }
    
    //-----------------------------------------------------------
    // Quest event action
    //-----------------------------------------------------------
	protected override void OnSelectGenrePanelMoved(EventData data)
	{
		// データがQuizDataじゃなかったら処理をしない
		if(!(data.obj is QuizData)) return;

		// A ScoreDown special panel subtracts its ratio value; if the panel has no value the
		// amount is 0 and CreateScoreAct spawns nothing.
		QuizData quizData = (QuizData)data.obj;
		if(quizData.spPanelTypes.Contains((int)SPPANELTYPE.ScoreDown))
		{
			int ratioValue = 0;
			quizData.spPanelRatioValueDic.TryGetValue((int)SPPANELTYPE.ScoreDown, out ratioValue);
			int panelValue = -ratioValue;
			CreateScoreAct(panelValue, SCORE_TYPE.PANEL, Vector3.zero);
		}
	}

	protected override void OnFinishAnswer(EventData data)
	{
		if(data.obj is QuizData)
		{
			int score = 0;
			QuizData quizData = (QuizData)data.obj;
			// A correct answer scores by answer ratio, plus the excellent bonus when flagged; a
			// wrong answer uses the incorrect-answer score.
			if(quizData.isCollect)
			{
				score = m_saQuestData.GetQuizDifficultScore(quizData.answerRatio);
				if(quizData.isExcellent)
				{
					score += m_saQuestData.GetExcellentScore();
				}
			}
			else
			{
				score = m_saQuestData.GetInCorrectScore();
			}

			CreateScoreAct(score, SCORE_TYPE.QUIZ, Vector3.zero);
		}
	}
    
    protected override void OnUseSkill(EventData data)
    {
        Card card = (Card)data.obj;
        Card.SpSkillParam spParam = card.GetSpSkillParamByCondition();
        int triggerTime = spParam.chargeTurn;
        bool isCompleted = card.param.isChargeComplete;
        
        // A charge skill whose charge is complete adds nothing here and leaves tmpScore unchanged;
        // other skills score by their timing.
        if(triggerTime > 0 && isCompleted != false)
        {      
          return;
        }
        
        tmpScore = m_saQuestData.GetSkillTurnScore((int)card.param.spSkillData.timing);
    }
    protected override void OnFinishSkill(EventData data)
    {
        Card card = (Card)data.obj;
        // Skill and card-death scores float up from 50 units above the card.
        AddScoreByCard(tmpScore, card.transform.position + Vector3.up * 50);
        tmpScore = 0;
    }

	protected override void OnUseEnemySkill(EventData data)
	{
		if(data.obj is EnemySkillData)
		{
			EnemySkillData skillData = (EnemySkillData)data.obj;
			if(skillData.type == (int)EnemySkillData.Type.TimeAttackSnatchScore)
			{
				// A score-snatching enemy skill subtracts param1 and is applied at once rather
				// than after a floating animation.
				CreateScoreAct(-skillData.param1, SCORE_TYPE.ENEMY_SKILL, Vector3.zero);
			}
		}
	}

	protected override void OnKillEnemy(EventData data)
	{
		if(data.obj is Enemy)
		{
			Enemy enemy = (Enemy)data.obj;
			if(enemy.param == null) return;

			// Kill score is looked up by the enemy's param id and floats from the enemy's world
			// position, which CreateScoreAct converts to UI space.
			int score = m_saQuestData.GetEnemyKillScore(enemy.param.id);
			CreateScoreAct(score, SCORE_TYPE.ENEMY, enemy.transform.position);
		}
	}
    
    protected override void OnDeadCard(EventData data)
    {
        if (data.obj is Card)
        {
            int score = m_saQuestData.GetDeadCardScore();
            AddScoreByCard(score, ((Card)data.obj).transform.position + Vector3.up * 50);
        }
    }

	protected override void CheckEnemyKillOrder(EventData data)
	{
		// The kill-order bonus is paid at most once until the flag is reset at genre entry; a zero
		// bonus leaves the flag clear so a later check can still pay.
		if(GetAlreadyBonusFlag()) return;
		
		if(data.obj is SmKillOrderContainer)
		{
			int killCount = GetKillCountCurrentTurn();
			int score = m_saQuestData.GetKillOrderScore(killCount);
			CreateScoreAct(score, SCORE_TYPE.BONUS, Vector3.zero);
			if(score != 0)
			{
				SetAlreadyBonusFlag(true);
			}
		}
	}
	
	protected override void OnFinishBattle(EventData data)
	{
		// Same bonus check as CheckEnemyKillOrder, run at battle end; whichever pays first sets
		// the flag and blocks the other.
		if(GetAlreadyBonusFlag()) return;
		if(data.obj is SmKillOrderContainer)
		{
			int killCount = GetKillCountCurrentTurn();
			int score = m_saQuestData.GetKillOrderScore(killCount);
			CreateScoreAct(score, SCORE_TYPE.BONUS, Vector3.zero);
			if(score != 0)
			{
				SetAlreadyBonusFlag(true);
			}
		}
	}


	private int GetKillCountCurrentTurn()
	{
		int killCount = 0;
		QuestManager qm = EL_Singleton<QuestManager>.GetInstance();
		if(qm.KillOrderContainer != null)
		{
			// The battle round becomes a zero-based index, while the quiz view turn index is
			// shifted up by one; -1 is passed when no QuizManager exists. Without a kill-order
			// container the count is 0.
			int battleIndex = qm.GetBattleRound() - 1;
			int turnIndex = (EL_Singleton<QuizManager>.IsValid()) ? EL_Singleton<QuizManager>.GetInstance().GetViewTurnIndex() + 1 : -1;
			killCount = qm.KillOrderContainer.GetKillNumBattleIndex(battleIndex, turnIndex);
		}
		return killCount;
	}


	//-----------------------------------------------------------
	// Draw bar
	//-----------------------------------------------------------
	
	private void UpdateScoreBar(int score, bool isInit)
	{
        // Sets the gray base bar at once from progress inside the current rank, computes the red
        // bar's end width inside the rank the score has reached, and stores the rank gap in
        // m_rankUpNum for CalcScoreBar. Example with thresholds {1:100, 2:300}, a minimum border
        // of 0 and current rank 1: a score of 250 gives local 150 over range 199, ratio 0.754,
        // base width 4.6 and red end 9.2.
        int scoreLock = GetScoreMinBorder();

		int minScore = GetMinScore(m_currentRankIndex);
		int localScore = score - minScore;

		int maxScore = GetMaxScore(m_currentRankIndex) - minScore;
			

		if(localScore < scoreLock)
		{
			localScore = scoreLock;
		}
		// A zero or negative range is raised to 1 so the ratio never divides by zero.
		if(maxScore <= 0)
		{
			maxScore = 1;
		}

		// Gray Rank
		int nextRank = GetRank(score);
		// Once any rank is held, a score under rank 1's threshold still targets rank 1, so the bar
		// does not step back to rank 0.
		if(nextRank < 1 && m_currentRankIndex >= 1)
		{
			nextRank = 1;
		}
		m_rankUpNum = nextRank - m_currentRankIndex;
		float ratio = ((float)localScore/(float)maxScore);
		if(ratio > 1.0f)
		{
			ratio = 1.0f;
		}
		else if(ratio < 0.0f)
		{
			ratio = 0.0f;
		}
		float baseScoreBarScaleX = ratio * BASE_SCOREBAR_MAX_SCALE_X;
		Vector3 scaleBase = new Vector3(baseScoreBarScaleX, SCOREBAR_SCALE_Y, 1.0f);
		m_scoreBarBase.gameObject.transform.localScale = scaleBase;


		// Red Progress

		minScore = GetMinScore(nextRank);
		localScore = score - minScore;
		maxScore = GetMaxScore(nextRank) - minScore;
		
		if(localScore < scoreLock)
		{
			localScore = scoreLock;
		}
		if(maxScore <= 0)
		{
			maxScore = 1;
		}
		ratio = (float)localScore/(float)maxScore;
		if(ratio > 1.0f)
		{
			ratio = 1.0f;
		}
		else if(ratio < 0.0f)
		{
			ratio = 0.0f;
		}
		m_endScoreBarScale = ratio * SCOREBAR_MAX_SCALE_X;

		// At the highest rank with no loss, the red bar is shown full and no step is left pending.
		if(m_rankUpNum >= 0 && IsHighestRank(m_currentRankIndex))
		{
			m_rankUpNum = 0;
			m_endScoreBarScale = SCOREBAR_MAX_SCALE_X;
		}

		// During initialization the red bar jumps straight to its end width and no step animation
		// is queued.
		if(isInit)
		{
			m_rankUpNum = 0;

			Vector3 scale = new Vector3(m_endScoreBarScale, SCOREBAR_SCALE_Y, 1.0f);
			m_scoreBar.gameObject.transform.localScale = scale;
		}
	}

	private void SetScore(int score)
	{
        // Clamps to the quest's borders, e.g. with borders 0..99999 a result of -20 becomes 0.
        m_score = score;

		int scoreMin = GetScoreMinBorder();
		int scoreMax = GetScoreMaxBorder();
		if(m_score <= scoreMin)
		{
			m_score = scoreMin;
		}
		else if(m_score > scoreMax)
		{
			m_score = scoreMax;
		}

	}

	private void AddSaveScore(int score)
	{
		// 保存用にも足しておく
		m_saQuestData.currentScore += score;
		// The saved score gets the same clamp as m_score, but it is updated as soon as a score act
		// is created, before the floating animation finishes.
		int scoreMin = GetScoreMinBorder();
		int scoreMax = GetScoreMaxBorder();
		if(m_saQuestData.currentScore <= scoreMin)
		{
			m_saQuestData.currentScore = scoreMin;
		}
		else if(m_saQuestData.currentScore > scoreMax)
		{
			m_saQuestData.currentScore = scoreMax;
		}
	}

	private void AddScoreAct(int score, bool playDownSe = true)
	{
		// Runs when the floating score reaches the readout, or at once for enemy skills. The
		// damage sound plays for a loss unless playDownSe is false.
		SetScore(m_score + score);
		UpdateScoreBar(m_score, false);
		if(playDownSe != false && score < 0)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Damage,-1,false,false,false,OneShotSE.SE_TYPE.NORMAL);
		}

		int before = 0;
		int after = m_score;
		// The readout tweens from the number it currently shows, parsed back from the zero-padded
		// text, to the clamped score, while the font pops to 1.5 and back through
		// CompleteScoreFontScaleUp.
		int.TryParse(m_scoreFont.text, out before);
		iTween.ScaleTo(m_scoreFont.gameObject, iTween.Hash("x", 1.5f, "y", 1.5f, "time", 0.2f, 
															"oncomplete", "CompleteScoreFontScaleUp", 
															"oncompletetarget", this.gameObject,
															"easetype", iTween.EaseType.easeInQuad));
		iTween.ValueTo(this.gameObject, iTween.Hash("from", before, "to", after, "time", 0.5f,
													"onupdate", "UpdateScoreUp", "easetype", iTween.EaseType.linear));

		StartCoroutine(DelayRunScoreBarAnimation());
	}

	private void AddScoreByCard(int score, Vector3 pos)
	{
		CreateScoreAct(score, SCORE_TYPE.DECK, pos);
	}
	

	private void CreateScoreAct(int score, SCORE_TYPE type, Vector3 pos)
	{
		// Zero amounts spawn nothing and leave the saved score untouched.
		if(score == 0) return;

		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/ScoreAttackScoreFont"));
		obj.transform.parent = this.gameObject.transform;
		ScoreAttackScoreFont scoreAttackScoreFont = obj.GetComponent<ScoreAttackScoreFont>();

		string typeSign = string.Empty;
		bool isBonus = false;
		bool IsChangeScoreFont = true;
		bool isRunAnim = true;
		// Each type sets where the floating number appears: QUIZ, BONUS and PANEL use fixed world
		// positions, DECK sits 100 units along -z from the given position, and ON_CONTROLLER is
		// placed 50 units along -z from this object.
		switch(type)
		{
			case SCORE_TYPE.QUIZ:
				obj.transform.position = new Vector3(QUIZ_SCOREFONT_POSX, QUIZ_SCOREFONT_POSY, QUIZ_SCOREFONT_POSZ);
				break;
			case SCORE_TYPE.ENEMY:
				obj.transform.position = pos;
				
				// Enemy positions are projected to the screen with the battle camera, or with the
				// deck's external camera when one exists, and then back into the UI camera's world
				// space.
				Vector3 screenPosition = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint(obj.transform.position);
				Camera externalCamera = EL_Singleton<DeckManager>.I.ExternalCamera;
				if(externalCamera != null)
				{
					screenPosition = externalCamera.WorldToScreenPoint(obj.transform.position);
				}
				obj.transform.position = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(screenPosition);

				//超電源搭乗時の位置修正
				if(EL_Singleton<DeckManager>.I.GetLegendCamera() != null)
				{
					// While a legend camera is active, x is clamped to the range -40..40.
					if(obj.transform.position.x >= 40)
					{
						obj.transform.position = new Vector3(40.0f, obj.transform.position.y, obj.transform.position.z);
					}
					else if(obj.transform.position.x <= -40)
					{
						obj.transform.position = new Vector3(-40.0f, obj.transform.position.y, obj.transform.position.z);
					}
				}
				break;
			case SCORE_TYPE.DECK:
				obj.transform.position = pos + Vector3.back * 100.0f;
				break;
			case SCORE_TYPE.BONUS:
				obj.transform.position = new Vector3(BONUS_SCOREFONT_POSX, BONUS_SCOREFONT_POSY, BONUS_SCOREFONT_POSZ);
				CreateBonusObject(obj);
				isBonus = true;
				break;
			case SCORE_TYPE.ON_CONTROLLER:
				obj.transform.position = this.gameObject.transform.position + Vector3.back * 50.0f;
				break;
			case SCORE_TYPE.ENEMY_SKILL:
				obj.transform.localPosition = new Vector3(ENEMYSKILL_SCOREFONT_POSX, ENEMYSKILL_SCOREFONT_POSY, ENEMYSKILL_SCOREFONT_POSZ);
				// Enemy skill snatches apply the score immediately without the damage sound and
				// skip the ball animation, so AddScoreAct is not called a second time.
				scoreAttackScoreFont.StartEnemySkillSnatchAnim();
				AddScoreAct(score, false);
				IsChangeScoreFont = false;
				isRunAnim = false;
				break;
			case SCORE_TYPE.PANEL:
				obj.transform.position = new Vector3(PANEL_SCOREFONT_POSX, PANEL_SCOREFONT_POSY, PANEL_SCOREFONT_POSZ);
				break;
        default: break;
		}
		// Positive amounts get an explicit plus sign, e.g. 150 becomes +150; negatives keep the
		// minus from ToString.
		if(score > 0)
		{
			typeSign += "+";
		}
		typeSign += score.ToString();

		scoreAttackScoreFont.SetText(typeSign, (score > 0), score, IsChangeScoreFont, isBonus);

		if(isRunAnim != false)
		{
			// AddScoreAct is handed over as the callback that applies the amount to the displayed
			// score.
			scoreAttackScoreFont.StartAnimWithBall(AddScoreAct, (score > 0), score, isBonus);
		}
		AddSaveScore(score);
	}

	private IEnumerator DelayRunScoreBarAnimation()
	{
		// The 0.3 s wait makes the bar start moving after the readout has begun counting.
		yield return new WaitForSeconds(0.3f);
		CalcScoreBar();
	}

	private void CreateBonusObject(GameObject parent)
	{
        // The bonus effect is attached to the floating number and shrinks to nothing over 0.3 s
        // after a 1 s delay.
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/EF_TimeAttack_CountUP_Bonus"));
        obj.transform.parent = parent.transform;
        obj.transform.localPosition = new Vector3(-28, ENEMYSKILL_SCOREFONT_POSX, 0.0f);
        obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	iTween.ScaleTo(obj, iTween.Hash("x", 0.0f, "y", 0.0f, "time", 0.3f,
								"delay", 1.0f,
                                "easetype", iTween.EaseType.linear));
	}

	private void CalcScoreBar()
	{
		// Tweens the red bar to the edge of the current rank when ranks are gained or lost,
		// otherwise to m_endScoreBarScale, scaling the 0.5 s time by this leg's share of the whole
		// distance. Example gaining two ranks from width 6.1 with end width 3.05: gap 6.1, diff
		// 12.2 + 6.1 + 3.05 = 21.35, time about 0.14 s.
		float x = m_endScoreBarScale;
		float time = 0.5f;
		float gap = m_endScoreBarScale - m_scoreBar.transform.localScale.x;
		float diff = m_endScoreBarScale - m_scoreBar.transform.localScale.x;
		if(m_rankUpNum > 0)
		{
			x = SCOREBAR_MAX_SCALE_X;
			gap = SCOREBAR_MAX_SCALE_X - m_scoreBar.transform.localScale.x;
			diff = SCOREBAR_MAX_SCALE_X * (float)(m_rankUpNum-1) + gap + m_endScoreBarScale;
		}
		else if(m_rankUpNum < 0)
		{
			// When ranks are lost the bar targets 0, or full width while the current rank is the
			// highest; e.g. losing one rank from width 4 toward end width 9 gives diff 4 + 12.2 -
			// 9 = 7.2 and time about 0.28 s.
			if(IsHighestRank(m_currentRankIndex))
			{
				x = SCOREBAR_MAX_SCALE_X;
			}
			else
			{
				x = 0.0f;
			}
			gap = m_scoreBar.transform.localScale.x;
			diff = -SCOREBAR_MAX_SCALE_X * (float)(m_rankUpNum+1) + gap + SCOREBAR_MAX_SCALE_X - m_endScoreBarScale;
		}
		// A zero total distance is replaced by one full bar so the division stays defined, and a
		// negative time falls back to 0.5 s.
		if(diff == 0.0f)
		{
			diff = SCOREBAR_MAX_SCALE_X;
		}
		time *= gap / diff;

		if(time < 0.0f)
		{
			time = 0.5f;
		}

		// CompleteScoreBarScale is called by name when this tween ends and continues the step
		// sequence.
		iTween.ScaleTo(m_scoreBar.gameObject, iTween.Hash("x", x, "time", time, 
													"oncomplete", "CompleteScoreBarScale", 
													"oncompletetarget", this.gameObject,
													"easetype", iTween.EaseType.easeInQuad));
	
	}

	//-----------------------------------------------------------
	// etc...
	//-----------------------------------------------------------
	
	
	private void OnPressed(EX2D_Button button)
	{
		// The rule page opens only in the genre-select state; its address is the network HOST
		// followed by the stored relative URL.
		if(EL_Singleton<QuizManager>.GetInstance().GetState() != QuizManager.State.GenreSelect) {
		  return;				// 未進行防止用
		}
		
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_rulePageUrl, m_rulePageTitle, true);
	}

	//-----------------------------------------------------------
	// iTween completeAction
	//-----------------------------------------------------------
	
	private void CompleteScoreBarScale()
	{
		// Steps the rank once per finished bar tween: a gain moves up one rank and restarts the
		// bar from 0, or full at the top; a loss moves down one rank and refills the bar.
		// UpdateScoreBar then recomputes the remaining steps and CalcScoreBar starts the next
		// tween, until m_rankUpNum is 0 and this returns early.
		Vector3 scale;
		Vector3 baseScale = m_scoreBar.transform.localScale;
		if(m_rankUpNum > 0)
		{
		      UpdateCurrentRank(m_currentRankIndex+1, false, true); 
			if(IsHighestRank(m_currentRankIndex))
			{
				scale = new Vector3(SCOREBAR_MAX_SCALE_X, baseScale.y, baseScale.z);
			}
			else
			{
				scale = new Vector3(0.0f, baseScale.y, baseScale.z);
	    	    }
			
		}
		else if(m_rankUpNum < 0)
		{
			UpdateCurrentRank(m_currentRankIndex-1, false, true);
			scale = new Vector3(SCOREBAR_MAX_SCALE_X, baseScale.y, baseScale.z);
		}
		else
		{
			return;
		}

		m_scoreBar.transform.localScale = scale;

		UpdateScoreBar(m_score, false);
		CalcScoreBar();
	}

	private void CompleteScoreFontScaleUp()
	{
		// Returns the readout to normal size after the 1.5 pop started in AddScoreAct.
		iTween.ScaleTo(m_scoreFont.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad));
	}

	private void UpdateScoreUp(int param)
	{
		// Receives each intermediate value of AddScoreAct's ValueTo through its onupdate name.
		SetScoreFont(param);
	}

	//-----------------------------------------------------------
	// Update UI for Co-op2P
	//-----------------------------------------------------------

	private void UpdateUIForCoop2P()
	{
		// 全体の調整
		this.transform.localScale = new Vector3(COOP2P_CONTROLLER_SCALEX, COOP2P_CONTROLLER_SCALEY, this.transform.localScale.z);
		
		// Called from Initialize in coop 2P: the whole controller is scaled to 0.8, and child
		// parts are moved or resized only when assigned. The rank icon and character art are
		// adjusted only when the border exists, and the decoration is hidden.
		if(m_barBaseBorder != null)
		{
			// 円状の枠
			m_barBaseBorder.transform.localScale = new Vector3(COOP2P_BORDER_SCALEX, COOP2P_BORDER_SCALEY, m_barBaseBorder.transform.localScale.z);
			// ランクのオブジェクト
			if(m_rankBaseObject != null)
			{
				m_rankBaseObject.transform.localPosition = new Vector3(COOP2P_RANK_ICON_POSX, m_rankBaseObject.transform.localPosition.y, m_rankBaseObject.transform.localPosition.z);
			}
			// キャラ絵
			if(m_charaRendere != null)
			{
				m_charaRendere.transform.localScale = new Vector3(COOP2P_CHARA_ICON_SCALEX, COOP2P_CHARA_ICON_SCALEY, m_charaRendere.transform.localScale.z);
				m_charaRendere.transform.localPosition = new Vector3(COOP2P_CHARA_ICON_POSX, m_charaRendere.transform.localPosition.y, m_charaRendere.transform.localPosition.z);
			}
		}
		// InGameでは表示ついてない
		if(m_baseBgSprite != null)
		{
			m_baseBgSprite.scale = new Vector3(COOP2P_SCOREOBJ_SCALEX, COOP2P_SCOREOBJ_SCALEY);
			m_baseBgSprite.offset = new Vector3(COOP2P_SCOREOBJ_OFFSX, COOP2P_SCOREOBJ_OFFSY);
		}
		if(m_scoreFont != null)
		{
			m_scoreFont.transform.localPosition = new Vector3(COOP2P_SCOREFONT_POSX, COOP2P_SCOREFONT_POSY, m_scoreFont.transform.localPosition.z);
			m_scoreFont.transform.localScale = new Vector3(COOP2P_SCOREFONT_SCALEX, COOP2P_SCOREFONT_SCALEY, m_scoreFont.transform.localScale.z);
		}
		if(m_rulePageButton != null)
		{
			m_rulePageButton.transform.localPosition = new Vector3(COOP2P_RULEICON_POSX, COOP2P_RULEICON_POSY, m_rulePageButton.transform.localPosition.z);
		}
		if(m_deco != null)
		{
			m_deco.gameObject.SetActive(false);
		}
	}
};
