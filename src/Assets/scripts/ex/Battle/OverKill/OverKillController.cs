/*
 * Tracks an overkill score for a battle and shows it as a number, a rank picture and floating
 * popups. Initialize takes the starting score from the quest data, builds a rank table keyed by
 * rank id and shows the starting rank without animation. When a listed enemy dies with HP below
 * zero, OnOverKill adds the excess damage to the score and writes it back to the quest data. After
 * one second it spawns an OverKillScoreFont and a sized effect at the enemy's screen position.
 * When that popup finishes, it calls ScoreIncreaseAnim, which counts the shown number up;
 * CompleteScoreUp then clamps the score and works out the rank again.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OverKillController : QuestEventControllerBase
{

	[SerializeField]
	private exSpriteFont	m_scoreFont;

	[SerializeField]
	private Renderer		m_charaRendere;

	[SerializeField]
	private Renderer		m_rankRendere;

	[SerializeField]
	private GameObject		m_rankBaseObject;

	[SerializeField]
	private EX2D_Button		m_rulePageButton;

	/// <summary>
	/// Added after AbstractNetworkAction.HOST in OnPressed; if it is null or empty, Initialize
	/// disables the rule button.
	/// </summary>
	private string			m_rulePageUrl = string.Empty;

	/// <summary>
	/// OverKillScoreFont reads this object's position as the point its trail ball flies to.
	/// </summary>
	public GameObject effectTarget;

	/// <summary>
	/// Display data for one rank: score is the lowest total that reaches this rank.
	/// </summary>
	public class OverKillRankInfo {
		public float	score;
		public string	voiceKey;
		public Texture2D charaTex;
		public Texture2D rankTex;
	}

	//現在のスコア
	private float m_overkillScore;

	/// <summary>
	/// Starts at 0, and UpdateCurrentRank always picks an index of at least 1, so the first call
	/// always counts as a rank change and sets the textures.
	/// </summary>
	private int		m_currentRankIndex;

	//OK撃破スコアデータ
	private OverKillQuestData m_overKillQuestData;

	/// <summary>
	/// Keyed by rank id; UpdateCurrentRank only looks up ids 1 through Count.
	/// </summary>
	private Dictionary<int, OverKillRankInfo> m_rankInfoDict;

	/// <summary>
	/// Enemy ids whose kills add to the score and which get the overkill aura.
	/// </summary>
	private List<int> m_scoreTargetList;

	/// <summary>
	/// Damage thresholds that choose the small, medium or large effect and popup colours.
	/// </summary>
	private int m_effectLevelThrsM;
	private int m_effectLevelThrsL;

	/// <summary>
	/// When isRenume is true, the score carries on from data.CurrentScore; otherwise it starts from
	/// data.InitScore.
	/// </summary>
	public void Initialize(OverKillQuestData data, bool isRenume)
	{
		m_overKillQuestData = data;

		//保持値があれば流用.
		if( isRenume ) {
			m_overkillScore = data.CurrentScore;
		}else {
			m_overkillScore = data.InitScore;
		}

		//各ランク情報を生成.
		m_rankInfoDict = new Dictionary<int, OverKillRankInfo>();
		BattleBundleManager bundleManager = BattleBundleManager.GetInstance ();
		List<OverKillQuestData.OverKillRankInfo> infoList = this.m_overKillQuestData.RankInfoList;
		foreach( OverKillQuestData.OverKillRankInfo info in infoList) {
			OverKillRankInfo newInfo = new OverKillRankInfo();
			newInfo.score = info.gradeScore;
			newInfo.voiceKey = info.voice;
			newInfo.charaTex = bundleManager.GetOverKillCharaTexture (info.id);
			newInfo.rankTex = bundleManager.GetOverKillRankTexture (info.id);

			// Dictionary.Add throws if two rank entries share an id.
			m_rankInfoDict.Add( info.id, newInfo );
		}

		m_scoreTargetList = data.ScoreTargetList;

		m_effectLevelThrsM = data.EffectLevelThrsM;
		m_effectLevelThrsL = data.EffectLevelThrsL;

		m_rulePageUrl = data.RulePageUrl;

		if (m_rulePageUrl == null || m_rulePageUrl == string.Empty) {
			m_rulePageButton.ButtonEnable = false;
		} else {
			m_rulePageButton.ButtonEnable = true;
		}

		// A negative start is raised to 0 before it is written back, so the quest data never keeps
		// a negative start.
		if( m_overkillScore <= 0 ) {
			m_overkillScore = 0;
		}

		this.m_overKillQuestData.CurrentScore = m_overkillScore;
		// fromInit is true, so only the textures change: no scale animation, voice, sound or
		// effect.
		this.UpdateCurrentRank (m_overkillScore, true);

		// "F0" prints no thousands separator, while later updates use "#,0".
		m_scoreFont.text = m_overkillScore.ToString("F0");
	}

	/// <summary>
	/// Keeps the highest id from 1 to Count whose threshold is at or below score, and falls back to
	/// 1. For example, with thresholds {1:0, 2:1000, 3:5000}, a score of 3200 gives 2. Ids that are
	/// missing are skipped.
	/// </summary>
	private void UpdateCurrentRank(float score, bool fromInit = false )
	{
		int index = 1;
		for (int i = 1; i <= m_rankInfoDict.Count; ++i ) {
			OverKillRankInfo info = null;
			if( m_rankInfoDict.TryGetValue(i , out info ) == false ) {
				continue;
			}

			if( info.score <= score ) {
				index = i;
			}
		}

		//ランクが変わった時.
		if( index > 0 && m_currentRankIndex != index ) {
			
			OverKillRankInfo info = m_rankInfoDict[ index ];

			// A null texture leaves the previous rank's picture in place.
			if( info.charaTex != null ) {
				m_charaRendere.material.mainTexture = info.charaTex;
			}
			if( info.rankTex != null ) {
				m_rankRendere.material.mainTexture = info.rankTex;
			}
			

			if( !fromInit ) {

				if( m_currentRankIndex != index ) {
					//ランク文字サイズ変更アニメーション.
					iTween.ScaleTo(m_rankRendere.gameObject, iTween.Hash(
						"x", 0.7f
						, "y", 0.7f
						, "time", 0.2f
						, "easetype", iTween.EaseType.easeInQuad
						, "oncomplete", "OnCompleteScaleToRank"
						, "oncompletetarget", gameObject
					));

					string effectName = string.Empty;

					//ランクが上昇したら音声再生とエフェクト設置.
					SoundManager sm = SoundManager.GetInstance();
					// The voice, sound and effect path are set only when the new index is higher
					// than the old one.
					if (m_currentRankIndex < index) {

						// Any voice already playing is stopped so the rank voice is not drowned
						// out.
						SoundManager.GetInstance().StopVoice( SoundManager.VOICE_PRIORITY.UNKNOWN );
						SoundManager.GetInstance().PlayVoice("voice_" + info.voiceKey, 
						                                     SoundManager.VOICE_GROUP.UI, 
						                                     SoundManager.VOICE_PRIORITY.ENEMY );

						sm.PlaySE (SoundManager.SE.ItemGet2, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
						effectName = "Prefabs/Battle/Effect/EF_TimeAttack_CountRankUP";
					}

					GameObject targetEffect = (GameObject)Instantiate( Resources.Load(effectName) );
					targetEffect.transform.parent = m_rankBaseObject.transform;
					// Puts the effect 100 units toward the camera from the rank base so it draws
					// in front.
					targetEffect.transform.localPosition = Vector3.back * 100f;
				}
			}

			m_currentRankIndex = index;
		}
	}
	
	private void OnCompleteScaleToRank()
	{
		//カンストしないように初めから上限にしない対策.
		iTween.ScaleTo(m_rankRendere.gameObject, iTween.Hash(
			"x", 0.4f
			, "y", 0.4f
			, "time", 0.2f
			, "easetype", iTween.EaseType.easeInQuad
			, "oncomplete", "OnCompleteScaleRank"
			, "oncompletetarget", gameObject
			));
	}

	private void OnCompleteScaleRank()
	{
		iTween.Stop (m_rankRendere.gameObject);
	}
	

	//撃破イベント
	protected override void OnOverKill(EventData data)
	{


		// A kill counts only if the object is an Enemy with param set, its id is in
		// m_scoreTargetList and its HP ended below zero.
		if (data.obj is Enemy) {
	
			Enemy enemy = (Enemy)(data.obj);

			if( enemy.param == null ) {
				return;
			}
	
			if( !m_scoreTargetList.Contains( enemy.param.id) ) {
				return;
			}

			//肉片化は除外.
			if( enemy.param.currentHp >= 0 ) {
				return;
			}

			//減ったHPをスコアに加算.
			float hp = (float)enemy.param.currentHp * -1;
			float fromScore = m_overkillScore;
			m_overkillScore += hp;

			// The stored score updates at once, but the shown number only catches up when the
			// popup animation ends.
			m_overKillQuestData.CurrentScore = m_overkillScore;

			CreateScoreFont(fromScore,
			                hp,
			                enemy.transform.position);
		}
	}

	/// <summary>
	/// data.obj is cast to an ArrayList of EnemyData, and each listed enemy is tagged so it shows
	/// the overkill aura.
	/// </summary>
	protected override void OnFinishSetEnemyData(EventData data)
	{
		if (data == null) {
			return;	
		}
		
		ArrayList tmp = (ArrayList)data.obj;

		foreach(EnemyData ed in tmp) {
			if( m_scoreTargetList.Contains(ed.id) ) {
				ed.extraAuraType = EnemyData.ExtraAuraType.OverKill;
			}
		}
	}
	
	/// <summary>
	/// Same tagging for revived enemies, which arrive as a List&lt;EnemyData&gt;.
	/// </summary>
	protected override void OnFinishSetRevivalEnemyData(EventData data)
	{
		if (data == null) {
			return;	
		}
		
		List<EnemyData> tmp = (List<EnemyData>)data.obj;
		foreach(EnemyData ed in tmp) {
			if( m_scoreTargetList.Contains(ed.id) ) {
				ed.extraAuraType = EnemyData.ExtraAuraType.OverKill;
			}
		}
	}


	private enum SCORE_BAR_ANIMATION_STATE
	{
		NONE	= 0,
		INIT	= 1,
		MOVING	= 2,
		END		= 3,
	}
	

	/// <summary>
	/// Passed to OverKillScoreFont.StartAnim and called when its ball reaches effectTarget. It
	/// counts the label from beforeScore to beforeScore + score, capped at 9,999,999.
	/// </summary>
	private void ScoreIncreaseAnim(float beforeScore, float score)
	{

		float after = beforeScore + score;
		
		if( after > 9999999) {
			after = 9999999;
		}
		
		// Pops the score text to 1.5; CompleteScoreFontScaleUp brings it back to 1.
		iTween.ScaleTo(m_scoreFont.gameObject, iTween.Hash(
			"x", 1.5f
			, "y", 1.5f
			, "time", 0.2f
			, "oncomplete", "CompleteScoreFontScaleUp"
			, "oncompletetarget", gameObject
			, "easetype", iTween.EaseType.easeInQuad
			));
		


		// Runs for 0.5 s on this object: UpdateScoreUp writes each step and CompleteScoreUp sets
		// the final value.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", beforeScore
			, "to", after
			, "time", 0.5f
			, "onupdate", "UpdateScoreUp"
			, "oncomplete", "CompleteScoreUp"
			, "easetype", iTween.EaseType.linear));
	
	}
	
	private void CompleteScoreFontScaleUp()
	{
		iTween.ScaleTo(m_scoreFont.gameObject, iTween.Hash(
			"x", 1.0f
			, "y", 1.0f
			, "time", 0.2f
			, "easetype", iTween.EaseType.easeInQuad
			));
		
	}
	

	private void UpdateScoreUp(float param)
	{

		m_scoreFont.text = param.ToString("#,0");
	}
	
	/// <summary>
	/// Shows m_overkillScore instead of the tween's end value, so the text also includes kills
	/// added while this count was running.
	/// </summary>
	private void CompleteScoreUp()
	{
		if( m_overkillScore <= 0 ) {
			m_overkillScore = 0;
		}else if( m_overkillScore > 9999999 ) {
			m_overkillScore = 9999999;
		}
		
		m_scoreFont.text = m_overkillScore.ToString("#,0");

		this.UpdateCurrentRank( m_overkillScore );

	}

	private void CreateScoreFont(float fromScore, float score, Vector3 pos)
	{
		// A zero amount makes no popup; amounts coming from OnOverKill are above zero.
		if (score == 0) {
			return;	
		}

		StartCoroutine(CreateScoreFontAfterDamageFontDisappear(1f, fromScore, score, pos));
	}

	/// <summary>
	/// Waits delayTime, which is 1 s from CreateScoreFont, before spawning the popup.
	/// </summary>
	private IEnumerator CreateScoreFontAfterDamageFontDisappear(float delayTime, float fromScore, float score, Vector3 pos)
	{
		yield return new WaitForSeconds(delayTime);
		
		GameObject scoreFont = 
			(GameObject)Instantiate(	Resources.Load("Prefabs/Battle/Effect/OverKillScoreFont") );
		scoreFont.transform.parent = gameObject.transform;
		OverKillScoreFont font = scoreFont.GetComponent<OverKillScoreFont>();
		
		GameObject overKillEffect = null;
        // Below M gives S, from M up to L gives M, and L or more gives L. For example, with M=1000
        // and L=5000, 350 gives S, 1000 gives M and 5000 gives L.
        if (score < m_effectLevelThrsM)
        {
            overKillEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/EF_OverKill_Activate_S"));
        }
        else if (score >= m_effectLevelThrsM && score < m_effectLevelThrsL)
        {
            overKillEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/EF_OverKill_Activate_M"));
        }
        else if (score >= m_effectLevelThrsL)
        {
            overKillEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/EF_OverKill_Activate_L"));
        }

		overKillEffect.transform.parent = gameObject.transform;

		

		string scoreText = string.Empty;
		

		scoreFont.transform.position = pos;
		overKillEffect.transform.position = pos;
		
		
		// Turns the enemy's world position into a screen point with the battle camera, or with the
		// external camera if there is one, then into UI camera world space.
		Vector3 tmpPos = GameManager.GetInstance().BattleCamera.WorldToScreenPoint(scoreFont.transform.position);
		
		Camera exCamera = DeckManager.I.ExternalCamera;
		
		if (exCamera != null) {
			tmpPos = exCamera.WorldToScreenPoint( scoreFont.transform.position );
		}
		
		scoreFont.transform.position = GameManager.GetInstance().UICamera.ScreenToWorldPoint(tmpPos);
		overKillEffect.transform.position = GameManager.GetInstance().UICamera.ScreenToWorldPoint(tmpPos);
		
		
		// While a legend camera exists, x is held between -40 and 40.
		if (DeckManager.I.GetLegendCamera() != null) {
			if (scoreFont.transform.position.x >= 40.0f) {
				scoreFont.transform.position = new Vector3(40.0f, scoreFont.transform.position.y, scoreFont.transform.position.z);
				overKillEffect.transform.position = new Vector3(40.0f, overKillEffect.transform.position.y, overKillEffect.transform.position.z);
			}
			else if (scoreFont.transform.position.x <= -40.0f) {
				scoreFont.transform.position = new Vector3(-40.0f, scoreFont.transform.position.y, scoreFont.transform.position.z);
				overKillEffect.transform.position = new Vector3(-40.0f, overKillEffect.transform.position.y, overKillEffect.transform.position.z);
			}
		}

		// "#,0" rounds to a whole number with separators; for example, 12345.6 becomes "+12,346".
		if( score > 0 ) {
			scoreText += "+";
		}

		scoreText += score.ToString("#,0");
		
		font.SetText( scoreText );
		font.StartAnim(ScoreIncreaseAnim, fromScore, score);

	}


	/// <summary>
	/// Works only while QuizManager is in GenreSelect. The Notification prefab is created before
	/// NotificationManager.I is used to open the rule page.
	/// </summary>
	void OnPressed( EX2D_Button button )
	{
		if (QuizManager.I.GetState() != QuizManager.State.GenreSelect) {
			return;
		}
		
		Instantiate ( Resources.Load( "Prefabs/System/Notification" ) );
		NotificationManager.I.Open(AbstractNetworkAction.HOST + m_rulePageUrl 
		                           , GameString.GetString( "PVN_EV_RULE" ), true );
	}
}
