/*
 * Gathers the outcome of a sub-mission quest for reporting: counts, comma-separated card and
 * sub-mission lists, per-card status and HP strings, event scores, and JSON views of SP skill and
 * extra-quiz combo data. The constructor calls Reset, which returns most fields to defaults;
 * MakeResultData then reads the QuestManager, GameManager and PlayersStatus singletons, so it must
 * run while they still hold the finished quest's state. MakeResultData appends SP skill counts and
 * replaces the extra-quiz lists only when the source is non-empty, so Reset is needed between two
 * uses of one instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
//サブミッションリザルトデータクラス
public class SubmissionResultData : AbstractData
{
	/// <summary>
	/// サブミッションカードの状態.
	/// </summary>
	public enum CARD_STATUS
	{
		/// <summary>
		/// Written into the card status list as its integer value, so NORMAL through DEAD report as
		/// 0 to 3, and reordering the members changes the reported values.
		/// </summary>
		NORMAL = 0,
		SP1_CHARGED,
		SP2_CHARGED,
		DEAD,
	}

	/// <summary>
	/// SPスキルカウント情報.
	/// </summary>
	public class SpSkillCount {
		/// <summary>
		/// One skill ID and the number of times it was invoked, copied from the skill count
		/// dictionary in MakeResultData.
		/// </summary>
		public int skillId;
		public int count;

       public SpSkillCount() { }
    }



	public	int		numAnswer;			/// 解答数
	public	int		numMultipleStick;	/// 同時解答早押し数
	public	int		numCorrect;			/// 正解数
	public	int		numCard;			/// カード枚数
	public	int		numDead;			/// 戦闘不能数
	public	int		numContinue;		/// コンティニュー数
	public	int		numClearTurn;		/// クリアターン数
	public	int		numChain;			/// 奥義回数

	public string	colorList;				/// カード属性リスト
	public string	breedList;				/// カード種族リスト
	public string	cardIdList;				/// カードIDリスト
	public string	cardCostList;			/// カードコストリスト
	public string	smIdList;				/// サブミッションIDリスト

	private float					m_sumAnswerTime				= 0;
	private int						m_numExcellent				= 0;
	private QuestManager.KillType	m_killType					= QuestManager.KillType.Normal;
	private int						m_gutsCount					= 0;
	private int						m_bossAngryCount			= 0;
	private string					m_cardStatusList			= string.Empty;
	private string					m_bossKillOrder				= string.Empty;
	private string					m_cardHpRatioList			= string.Empty;
	private float					m_timeAttackScore			= 0;
	private float					m_overKillScore				= 0;
	private int						m_scoreAttackScore			= 0;
	private int						m_collecttreasureUseSkillCurrentParam = 0;
	private int						m_collecttreasureUseSkillUseParam = 0;

	// SP スキル関係.
	private int						m_spSkillTotalCount = 0;
	/// <summary>
	/// Created once and only cleared by Reset, never replaced, so entries pile up across
	/// MakeResultData calls made without a Reset.
	/// </summary>
	private List<SpSkillCount>		m_spSkillCountList = new List<SpSkillCount>();
	/// <summary>
	/// The three extra-quiz lists stay null until MakeResultData copies a non-empty source list;
	/// null means no data for that list.
	/// </summary>
	private List<int>				m_exQuizComboCountList;
	private List<int>				m_exQuizJunreList;
	private List<int>				m_exQuizSubJunreList;
	/// <summary>
	/// Pairs the three extra-quiz lists by index: entry j takes the genre, sub-genre and combo
	/// count at j. For example, combos [3,5], genres [1,2] and sub-genres [10,20] give two entries
	/// {g:1,s:10,c:3} and {g:2,s:20,c:5}. Returns null when the combo or sub-genre list is null,
	/// and the genre and sub-genre lists must hold at least as many items as the combo list.
	/// </summary>
	public JSONObject GetExQuizComboCountAndJunreList() {
		if (m_exQuizComboCountList == null || m_exQuizSubJunreList == null) {
			return null;
		}
		JSONObject jsonObject = new JSONObject( JSONObject.Type.ARRAY );

		for( int j = 0, max = m_exQuizComboCountList.Count; j < max; j++ ) {
			JSONObject jsonObject01 = new JSONObject( JSONObject.Type.ARRAY );

			jsonObject01.AddField( "g", m_exQuizJunreList[j] );
			jsonObject01.AddField( "s", m_exQuizSubJunreList[j] );
			jsonObject01.AddField( "c", m_exQuizComboCountList[j] );

			jsonObject.Add( jsonObject01 );
		}
		return jsonObject;
	}

	// エスケープ敵ID配列
	private string					m_escapedEnemyIdList = string.Empty;
	private int						m_CountUpDarkCount = 0;
	private int						m_CountUpLightCount = 0;
	private int						m_totalDamage = 0;
	private int						m_killCount = 0;

	private string					m_clientScoreCSVStr = string.Empty;

	public SubmissionResultData(){
		Reset();
	}

	public float GetSumAnswerTime() {
		return m_sumAnswerTime;
	}
	public int GetCountExcellent() {
		return m_numExcellent;
	}
	public QuestManager.KillType GetKillType() {
		return m_killType;
	}
	public int GetGutsCount() {
		return m_gutsCount;
	}
	public int GetBossAngryCount() {
		return m_bossAngryCount;
	}
	public string GetCardStatusList() {
		return m_cardStatusList;
	}
	public string GetBossKillOrder() {
		return m_bossKillOrder;
	}
	public string GetCardHpRatioList() {
		return m_cardHpRatioList;
	}
	public float GetTimeAttackScore() {
		return m_timeAttackScore;
	}
	public float GetOverKillScore() {
		return m_overKillScore;
	}
	public int GetScoreAttackScore() {
		return m_scoreAttackScore;
	}
	public int GetCollecttreasureUseSkillCurrentParam() {
		return m_collecttreasureUseSkillCurrentParam;
	}
	public int GetCollecttreasureUseSkillUseParam() {
		return m_collecttreasureUseSkillUseParam;
	}
	public int GetSpSkillTotalCount
	{
		get{ return m_spSkillTotalCount; }
	}
	/// <summary>
	/// SPスキル使用数リストを取得する.
	/// </summary>
	/// <returns>The sp skill count list.</returns>
	public JSONObject GetSpSkillCountList() {
		// Builds an object keyed by the skill ID as text, with the invocation count as value;
		// skill 101 used three times gives {"101":3}, and with no entries the object is empty.
		JSONObject json = new JSONObject( JSONObject.Type.OBJECT );
		for( int i = 0; i < m_spSkillCountList.Count; i++ ) {
			SpSkillCount spSkillCount = m_spSkillCountList[i];
			json.AddField( spSkillCount.skillId.ToString(), spSkillCount.count );
		}
		return json;
	}

	/// <summary>
	/// Returns the combo counts as a plain JSON array in order, or null when no combo data was
	/// recorded.
	/// </summary>
	public JSONObject GetExQuizComboCountList() {
		if( m_exQuizComboCountList == null ) { return null; }
		JSONObject jsonObject = JSONObject.arr;

		for( int j = 0; j < m_exQuizComboCountList.Count; j++ )
		{
			jsonObject.AddField( m_exQuizComboCountList[j] );
		}
		return jsonObject;
	}

	public string GetEscapedEnemyIdList() {
		return m_escapedEnemyIdList;
	}

	public int GetCountUpDarkCount() {
		return m_CountUpDarkCount;
	}

	public int GetCountUpLightCount() {
		return m_CountUpLightCount;
	}

	public int GetTotalDamage() {
		return m_totalDamage;
	}

	public int GetKillCount() {
		return m_killCount;
	}

	public string GetClientScoreCSV() {
		return m_clientScoreCSVStr;
	}



	/**
	 * 検査.
	 */
	public override bool validateData() {
		return true;
	}

	public void Reset()
	{
		numAnswer = 0;
		numMultipleStick = 0;
		numCorrect = 0;
		numCard = 0;
		numDead = 0;
		numContinue = 0;
		numClearTurn = 0;
		numChain = 0;

		colorList = string.Empty;
		breedList = string.Empty;
		cardIdList = string.Empty;
		cardCostList = string.Empty;
		smIdList = string.Empty;

		m_sumAnswerTime			= 0;
		m_numExcellent			= 0;
		m_killType				= QuestManager.KillType.Normal;
		m_gutsCount				= 0;
		m_bossAngryCount		= 0;
		m_cardStatusList		= string.Empty;
		m_bossKillOrder			= string.Empty;
		m_cardHpRatioList		= string.Empty;
		m_timeAttackScore		= 0;
		m_overKillScore			= 0;
		m_scoreAttackScore		= 0;
		m_spSkillTotalCount		= 0;
		m_spSkillCountList.Clear();
		m_exQuizComboCountList	= null;
		m_exQuizJunreList		= null;
		m_exQuizSubJunreList	= null;
		m_escapedEnemyIdList	= string.Empty;
		m_CountUpDarkCount		= 0;
		m_CountUpLightCount		= 0;
		m_totalDamage			= 0;
		m_killCount				= 0;
		m_clientScoreCSVStr = string.Empty;
	}

	// サブミッション特有のデータ作り.
	public void MakeResultData( QuestData questData )
	{
		colorList = string.Empty;

		QuestManager	questMng = QuestManager.GetInstance();
		GameManager		gcm = GameManager.GetInstance();


		// デッキ.
		UserDeckData[] deckArray = gcm.GetUserDeck( gcm.GetMainDeckNo() );
		// Null deck slots are skipped and leave null array entries, which string.Join writes as
		// empty text, so positions stay aligned: attributes 1, empty, 3 become "1,,3".
		int numDeckCards = deckArray.Length;
		string[] attrArray		= new string[ numDeckCards ];
		string[] breedArray		= new string[ numDeckCards ];
		string[] cardIdArray	= new string[ numDeckCards ];
		string[] costArray		= new string[ numDeckCards ];
		for(int i = 0; i < numDeckCards; i++){
			UserDeckData userDeckData = deckArray[i];
			if(userDeckData == null) { continue; }
			attrArray[i]		= userDeckData.attr.ToString();
			breedArray[i]		= userDeckData.breedNum.ToString();
			cardIdArray[i]		= userDeckData.cardId.ToString();
			costArray[i]		= userDeckData.cost.ToString();
		}

		// サブミッションIDリスト.
		var smIdStringArray = new List<string>();
		// Sub-mission IDs are joined in list order, such as "11,12,13"; a null list gives an empty
		// string.
		if( questData.subMissionDataList != null )
		{
			foreach( var sm in questData.subMissionDataList ) {
				smIdStringArray.Add( sm.smId.ToString() );
			}
		}
		smIdList		= string.Join( ",", smIdStringArray.ToArray() );


		colorList = string.Join( ",", attrArray );
		breedList = string.Join( ",", breedArray );
		cardIdList = string.Join( ",", cardIdArray );
		cardCostList = string.Join( ",", costArray );

		//---------------------------------------------------------------------
		{
			// numCard and the card status loop below use this list, which is a different source
			// from the main-deck array read above.
			ArrayList userDeckDataList = gcm.GetUserDeckDataList();

			numAnswer			= questMng.totalAnswerCnt;
			numMultipleStick	= questMng.totalMultipleStick;
			numCorrect			= questMng.totalCorrectCnt;
			numCard				= userDeckDataList.Count;
			numDead				= questMng.totalDeadCnt;
			numContinue			= questMng.continueCnt;
			numClearTurn		= questMng.totalClearTurn;
			numChain			= questMng.smComboNumMax;

			m_sumAnswerTime			= questMng.GetSmSumAnswerTime();
			m_numExcellent			= questMng.GetSmTotalExcellentCnt();
			m_killType				= questMng.GetSmKillType();
			m_gutsCount				= questMng.GetSmGutsCount();
			m_bossAngryCount		= questMng.GetSmBossAngryCount();
			m_bossKillOrder			= questMng.GetSmKillOrderStr();
			// The total and the per-skill counts both come from SubMissionParams; the per-skill
			// entries are added to whatever the list already holds.
			m_spSkillTotalCount     = questMng.SubMissionParams.GetTotalSkillInvokeCount();
			{	// SPスキル使用数.
				var skillIdCountDict = questMng.SubMissionParams.GeSkillIdCountDict();
				foreach( KeyValuePair<int,int> skillIdCount in skillIdCountDict ) {
					var spSkillCount = new SpSkillCount();
					spSkillCount.skillId = skillIdCount.Key;
					spSkillCount.count = skillIdCount.Value;
					m_spSkillCountList.Add( spSkillCount );
				}
			}
			// Each list is copied, not referenced, so later changes to QuestManager's lists leave
			// this result alone; an empty source leaves the field as it was, which is null after
			// Reset.
			if( questMng.ExQuizComboCountList.Count > 0 )
			{
				m_exQuizComboCountList = new List<int>(questMng.ExQuizComboCountList);
			}

			if( questMng.ExQuizJunreList.Count > 0) {
				m_exQuizJunreList = new List<int>(questMng.ExQuizJunreList);
			}

			if( questMng.ExQuizSubJunreList.Count > 0 )
			{
				m_exQuizSubJunreList = new List<int>(questMng.ExQuizSubJunreList);
			}

			m_CountUpDarkCount = questMng.CountUpDarkCount;
			m_CountUpLightCount = questMng.CountUpLightCount;
			m_totalDamage = questMng.SubMissionParams.GetTotalDamage();
			m_escapedEnemyIdList = questMng.GetEscapedEnemyIdListString();
			m_killCount = questMng.GetTotalEnemyKillCount();
			// 時間スコアアタック特有のスコア.
			if( gcm != null ) {
				var timeAttackData = gcm.GetTimeAttackData();
				if( timeAttackData != null ) {
					m_timeAttackScore = timeAttackData.currentScore;
					// Capped at 5999.99 with no lower bound: a current score of 6100.5 is reported
					// as 5999.99.
					if( m_timeAttackScore > 5999.99f ) {
						m_timeAttackScore = 5999.99f;
					}
				}
				// オーバーキルで倒した点数
				var overKillData = gcm.GetOverKillQuestData();
				if( overKillData != null) {
					m_overKillScore = overKillData.CurrentScore;
					if( m_overKillScore > 9999999f ) {
						m_overKillScore = 9999999f;
					}
				}
				// スコアアタックのスコア.
				// (isRankingがfalseだとしても、サーバに結果は送信する)
				if( questMng.IsEventType( QuestData.AdditionalEventType.ScoreAttack ) 
				 || questMng.IsEventType( QuestData.AdditionalEventType.ScoreAttackNoRank )) {
					// The score is clamped into [scoreMin, scoreMax], with min applied after max;
					// with max 100 and min 0, a score of 120 becomes 100 and a score of -5 becomes
					// 0.
					var scoreAttackData = gcm.GetScoreAttackQuestData();
					if( scoreAttackData != null ) {
						m_scoreAttackScore = scoreAttackData.currentScore;
						if( m_scoreAttackScore > scoreAttackData.scoreMax ) {
							m_scoreAttackScore = scoreAttackData.scoreMax;
						}
						if( m_scoreAttackScore < scoreAttackData.scoreMin ) {
							m_scoreAttackScore = scoreAttackData.scoreMin;
						}
					}
				}

				// クエスト中に使用した回収秘宝発動スキルの回収アップとスキル回数.
				QuestStepData questStepData = gcm.GetCurrentQuestStepData();
				if( questStepData != null && questStepData.eventInfo != null ) {
					var ctusData = questStepData.eventInfo.ctusData;
					if( ctusData != null ) {
						m_collecttreasureUseSkillCurrentParam = ctusData.currentParam;
						m_collecttreasureUseSkillUseParam = ctusData.useParam;
					}
				}

				// コイン収集スコア.
				if (questMng.IsEventType( QuestData.AdditionalEventType.CollectCoinsScore ) ) {
					// This block and the Estrella2, TowerDungeon and piece blocks below also write
					// m_scoreAttackScore, so when more than one event type matches, the last block
					// to run wins.
					var data = gcm.GetCollectCoinsScoreData();
					if( data != null) {
						m_scoreAttackScore = data.CurrentScore;
						if( m_scoreAttackScore > 9999999 ) {
							m_scoreAttackScore = 9999999;
						}
					}
				}
				// エンドレスバトルの撃破数.
				if (questMng.IsEventType( QuestData.AdditionalEventType.EndlessBattle )
				|| questMng.IsEventType( QuestData.AdditionalEventType.EndlessBattleWithOrb )) {
					// Replaces the kill count taken from GetTotalEnemyKillCount above whenever
					// endless battle data exists.
					var data = gcm.GetEndlessBattleData();
					if( data != null) {
						m_killCount = data.killCount;
					}
				}
				// エストレラ2の収集数をスコアに記録する.
				if (questMng.IsEventType( QuestData.AdditionalEventType.Estrella2 ) ) {
					var data = gcm.GetCollectPieceOfWishQuestData();
					if( data != null) {
						m_scoreAttackScore = data.currentCount;
						if( m_scoreAttackScore > 999 ) {
							m_scoreAttackScore = 999;
						}
					}
				}
				// タワーダンジョンは勝利数をスコアに記録する
				if (questMng.IsEventType( QuestData.AdditionalEventType.TowerDungeon ) ) {
					// The win count is stored with no cap.
					int count = questMng.GetQuestWinCount();
					m_scoreAttackScore = count;
				}
				// クエスト種別：CollectCardWithClientScoreの結果をサーバに送信する。
				if( questData.additionalEventType == 24 ) {
					// サポーター使用数をCSV文字列で取得する。
					m_clientScoreCSVStr = PlayersStatus.I.GetSupporterUseCountCSV();
				}
				// 桜カウンター.
				if (questMng.IsEventType( QuestData.AdditionalEventType.CollectVariousPiece ) ) {
					// Both values here overwrite earlier ones: the count is capped at 9999 by
					// Mathf.Min, and the CSV replaces the supporter CSV set just above when both
					// conditions hold.
					var data = gcm.GetCollectVariousPieceQuestData();
					if( data != null) {
						m_scoreAttackScore = Mathf.Min( data.currentCount, 9999 );
						m_clientScoreCSVStr = data.GetSpecialPieceGetStatusStrCSV();
					}
				}

			}

			// カードの状態リストを生成する
			{

				// The slot at saversIndex is filled from gcm.currentHelper instead of the deck
				// list; null slots stay null and appear as empty text in the joined strings.
				int			saverIndex		= PlayersStatus.GetInstance().saversIndex;
				var cardStatusStringArray = new string[userDeckDataList.Count];
				var cardHpRatioStringArray = new string[ userDeckDataList.Count ];
				for( int i = 0; i < userDeckDataList.Count; i++ ) {
					UserDeckData userDeckData = (UserDeckData) userDeckDataList[i];
					if( i == saverIndex ) { userDeckData = gcm.currentHelper; }
					if( userDeckData == null ) { continue; }

					// Status priority is dead, then SP2, then SP1, so a card with both skills
					// active reports SP2_CHARGED (2).
					CARD_STATUS cardStatus = CARD_STATUS.NORMAL;
					if( userDeckData.IsDead() ) {
						cardStatus = CARD_STATUS.DEAD;
					} else if( userDeckData.IsAdsSkillActive() ) {
						cardStatus = CARD_STATUS.SP2_CHARGED;
					} else if( userDeckData.IsSSkillActive() ) {
						cardStatus = CARD_STATUS.SP1_CHARGED;
					}
					cardStatusStringArray[i] = ( (int) cardStatus ).ToString();
					// Both HP values are cast to int before a float division, and the result is
					// rounded up to three decimals: 1 of 3 HP gives 0.3333, Ceil(333.33) = 334, so
					// the text is "0.334".
					float cardHpRatio = (int)userDeckData.currentHp / (float)(int)userDeckData.health;
					cardHpRatio = Mathf.Ceil(cardHpRatio * 1000)/1000;
					cardHpRatioStringArray[i] = cardHpRatio.ToString("0.000");
				}

				m_cardStatusList = string.Join( ",", cardStatusStringArray );
				m_cardHpRatioList = string.Join( ",", cardHpRatioStringArray );
			}
		}
	}
}
