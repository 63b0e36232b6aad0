/*
 * Runs scripted NPC actions in a quiz battle in one of two modes, chosen by the first NpcData of
 * the current quest step. In turn mode, entries matching the continue count are scheduled by turn
 * number and fired by NpcSkillRoutine once the action counter reaches their turn. In MYSTICMARE
 * mode, CheckAndStartCurrentAction arms a single entry, ExecuteAction plays it and FinishAction
 * disarms it while restoring enemy flags. Setup must run first, because it binds the list and
 * builds the hidden card that shows every NPC skill. m_CurrentNpcData is shared by the talk,
 * cut-in and skill routines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;

public class NpcManager : EL_Singleton<NpcManager>
{
	/// <summary>
	/// Cast directly from the integer NpcData.dramaType, so 0 selects turn mode and 1 selects
	/// MYSTICMARE.
	/// </summary>
	private enum DramaType
	{
		ULTIMATEMAGIC = 0,
		MYSTICMARE,
	}

	[SerializeField] private Transform m_CutinRoot;
	[SerializeField] private Transform m_CardRoot;

	private DramaType m_dramaType;

	private int  m_NpcIndex;
	private Card m_Card;
	
	private NpcData m_CurrentNpcData = null;

	/// <summary>
	/// Cleared while NpcSkillRoutine or ExecuteAction runs, so callers can poll IsFinish to wait
	/// for them.
	/// </summary>
	private bool m_finish = true;
	public  bool IsFinish { get { return m_finish; } }

	/// <summary>
	/// The largest turn among the scheduled entries. It stays 0 when nothing is scheduled, and
	/// HasNpcAction then reports false.
	/// </summary>
	private int m_maxActionCount = 0;
	public  int MaxActionCount { get { return m_maxActionCount; } set { m_maxActionCount = value; } }

	/// <summary>
	/// The turn counter that NpcData.turn is compared against. StepActionTurn advances it and
	/// FinishAction resets it.
	/// </summary>
	private int m_currentActionCount = 0;
	public  int CurrentActionCount { get { return m_currentActionCount; } set { m_currentActionCount = value; } }

	/// <summary>
	/// Counts fired actions. SetupCurrentNpcData uses it as a lower bound, dropping entries whose
	/// turn is below it.
	/// </summary>
	private int m_finishActionCount = 0;
	public int FinishActionCount { get { return m_finishActionCount; } set { m_finishActionCount = value; } }

	private Texture2D m_CardTexture;

	public bool IsMySticMareMode
	{
		get{ return m_dramaType == DramaType.MYSTICMARE ; }
	}

	// table is container.
	private List<NpcData> m_npcDataList        = new List<NpcData>();
	/// <summary>
	/// The turn-mode subset for the current continue count. Entries are removed from it as they
	/// fire.
	/// </summary>
	private List<NpcData> m_currentNpcDataList = new List<NpcData>();

	// 次のステートはどこか
	private QuizManager.State m_returnState = QuizManager.State.AnswerSkill;

	// マジーアイズチェンジ時に差し替える
	private GameObject m_cutinCharaGameObject = null;
	public GameObject CutinCharaGameObject
	{
		get { return m_cutinCharaGameObject; }
		set { m_cutinCharaGameObject = value; }
	}

	protected override void Initialize()
	{
	}

	#region Member Methods
	public void Setup()
	{
		// The list is the quest step's own list, so the turn shifts made in SetupCurrentNpcData
		// change those same entries.
		m_npcDataList = GameManager.Instance.GetCurrentQuestStepData().npcDataList;

		NpcData ifNpcData = m_npcDataList.FirstOrDefault();

		if (ifNpcData != null)
		{
			// The mode is read only from the first entry. With an empty list the previous mode is
			// kept.
			m_dramaType = (DramaType)ifNpcData.dramaType;
		}

		m_CurrentNpcData = null;
		// This runs after m_dramaType is set, because CreateDummyCard checks IsMySticMareMode.
		CreateDummyCard();
	}

	// isLoop ターンのルーティンが終わったので、次のターンへすすめる
	public void SetupCurrentNpcData(bool isLoop, bool isReset)
	{
		if (IsMySticMareMode) { return; }

			// The maximum is rebuilt from scratch each time. The counters are cleared only on
			// reset, so loop rebuilds keep the progress already made.
			m_maxActionCount = 0;

			if (isReset) {
					m_finishActionCount = 0;
					m_currentActionCount = 0;
			}

		// コンティニュー回数を取得
		int continueCount = 0;
		RevivalEffectData revivalData = GameManager.Instance.GetRevivalEffectData();
		if( null != revivalData )
		{
			continueCount = revivalData.m_playCount;
		}

		m_currentNpcDataList.Clear();

		// Outside boss battles the list stays empty and the maximum stays 0, so no NPC action is
		// reported.
		if (!QuestManager.Instance.IsBossBattle()) {
			return;
		}

		foreach (NpcData npcData in m_npcDataList) {
			// コンティニュー回数が違うものは表示しない
			if (npcData.revivalNum != continueCount)
				continue;

			// Looping pushes each entry's turn forward by its loopTurn on the shared object. For
			// example, turn 3 with loopTurn 4 becomes 7, and a second loop makes it 11.
			if (isLoop)
				npcData.turn += npcData.loopTurn;
						
			// With two actions already fired, an entry at turn 1 is skipped and an entry at turn 2
			// is kept.
			if (m_finishActionCount <= npcData.turn) {
				m_currentNpcDataList.Add(npcData);

				if (npcData.turn > m_maxActionCount) 
					m_maxActionCount = npcData.turn;
			}
		}
	}

	public void ResumeProcess()
	{
		if( IsMySticMareMode )
		{
			// After a resume, this finds the entry still flagged isInAction and reapplies its
			// before-action HP lock.
			if ( !ValideNpcListData() ) { return; }

			for( int i = 0; i < m_npcDataList.Count; i++ )
			{
				NpcData npcData = m_npcDataList[i];

				if( null == npcData ) { continue; }
				
				if( npcData.isInAction )
				{
					m_CurrentNpcData = npcData;

					EnemyManager.Instance.SetHpLockPercent( m_CurrentNpcData.enemyID, m_CurrentNpcData.bfrHpLockPercent );
					break;
				}
			}
		}
		else if( IsEventMode() )
		{
			// 構築だけしているだけで、実行は次のターンからになっている
			SetupCurrentNpcData( false, false );

			// If nothing is scheduled for the current count, the counter moves ahead one turn.
			if( null == GetCurrentNpcAiData() ) {
				m_currentActionCount += 1;
			}
		}
		else {
			SetupCurrentNpcData(false, false);
		
			// When nothing is left to schedule, the list is rebuilt with the loop shift applied.
			if (m_currentNpcDataList.Count <= 0) 
				SetupCurrentNpcData(true, false);
		}
	}

	public bool HasNpcAction()
	{
		return m_maxActionCount > 0;
	}
	public bool HasNpcTurnAction()
	{
		// True only when an entry's turn exactly equals the current count.
		foreach (NpcData npcData in m_currentNpcDataList) {
			if (npcData.turn == m_currentActionCount)
				return true;
		}

		return false;
	}

	public IEnumerator NpcSkillRoutine()
	{
		m_finish = false;

		// No entry at the current count ends the routine at once with m_finish restored.
		if( !SetupCurrentAI() )
		{
			m_finish = true;
			yield break;
		}

		// Waits for any voice still playing, so the NPC's talk does not overlap it.
		while( SoundManager.Instance.IsPlayingVoice )
		{
			yield return 0;
		}

		yield return StartCoroutine(TalkScriptRoutine( NpcData.TalkType.BeforeCutin ));

		yield return new WaitForSeconds(0.5f);

		// カットイン
		yield return StartCoroutine(CutinRoutine());

		// Outside event mode the fired count rises before the skill plays. In event mode it rises
		// only after the entry is removed.
		if( !IsEventMode() ) {
			m_finishActionCount += 1;
		}

		// 必殺スキル表示
		yield return StartCoroutine(SkillRoutine());

		// アクション実行を削除
		m_currentNpcDataList.Remove(m_CurrentNpcData);

		if (IsEventMode()) {
			m_finishActionCount += 1;
		}

		m_finish = true;
	}
	
	/// <summary>
	/// Does nothing in MYSTICMARE mode, where actions are armed by CheckAndStartCurrentAction
	/// instead of by turn.
	/// </summary>
	public void StepActionTurn() {
		// 戦闘演出の場合はスキップ
		if (IsMySticMareMode)
			return;

		m_currentActionCount += 1;

		// For example, with a maximum of 5, the sixth step rebuilds the list with each loopTurn
		// added, so later turns can fire.
		if (m_maxActionCount < m_currentActionCount)
			SetupCurrentNpcData(true, false);

		// セーブ
		PlayersStatus.Instance.SaveAllPlayerStatus(false);
	}

	bool SetupCurrentAI()
	{
		m_CurrentNpcData = GetCurrentNpcAiData();

		return ( m_CurrentNpcData == null ) ? false : true;
	}

	NpcData GetCurrentNpcAiData()
	{
		if (m_currentNpcDataList.Count <= 0) 
			return null;

		foreach (NpcData npcData in m_currentNpcDataList) {
			if (npcData.turn == m_currentActionCount) {
			 	return npcData;
			}
		}

		return null;
	}

	public QuestData.TalkData GetCurrentTalkData(NpcData.TalkType type)
	{
		// Indexed by the TalkType value. This needs m_CurrentNpcData to be set.
		return m_CurrentNpcData.talkDataArray[(int)type];
	}

	public bool IsSkipUserTurn()
	{
		if (IsMySticMareMode) {
			return false;
		}
		
		if (m_CurrentNpcData == null)
			return false;
		
		return m_CurrentNpcData.skipTurn;
	}

	IEnumerator TalkScriptRoutine( NpcData.TalkType type )
	{
		bool isFinish = false;
		bool isExistExAwakeSupporter = false;

		var deckMng = DeckManager.GetInstance();
		QuestData.TalkData talkData = GetCurrentTalkData(type);

		// Without text, the talk step finishes at once and no window opens.
		if (null != talkData && talkData.talkText != null && talkData.talkText.Length > 0)
		{
			TalkStoryManager.CreateAndOpen(this.gameObject, () => { isFinish = true; },
					talkData.talkImg,
					talkData.talkSound, talkData.talkSE,
					talkData.talkText, false, 0);

			// XAS THEMEでExauastionSupporterが出ている時、非表示にする
			if (deckMng != null && deckMng.GetExAwakeSupporter() != null)
			{
				isExistExAwakeSupporter = true;
				deckMng.SetExAwakeSupporterToastSetActive(false);
			}
		}
		else
		{
			isFinish = true;
		}

		// The callback passed to CreateAndOpen sets isFinish, which ends this wait.
		while (isFinish == false)
		{
			yield return 0;
		}

		// The talk entry is cleared so the same talk never plays twice for this entry.
		m_CurrentNpcData.talkDataArray[(int)type] = null;

		// XAS THEMEでExauastionSupporterが出ている時、再度表示を有効にする
		if (isExistExAwakeSupporter)
		{
			deckMng.SetExAwakeSupporterToastSetActive(true);
		}
	}

	IEnumerator CutinRoutine()
	{
		// カットイン
		string cutin_effect_name = Utils.MakeSkillCutinString( m_CurrentNpcData.assetName );
		var temp_dic = BattleSkillManager.GetInstance().SkillHolderList;
		// If the cut-in asset is not loaded, the routine ends without waiting for cutinTime.
		if( temp_dic == null || !temp_dic.ContainsKey( cutin_effect_name ) ) {
			yield break;
		}

		UnityEngine.Object baseObj = temp_dic[ cutin_effect_name ].Resource;
		GameObject obj2 = (GameObject)Instantiate(baseObj);
		obj2.transform.parent = QuizManager.Instance.transform;
		obj2.transform.localPosition = Vector3.zero;

		// カットイン
		if ( !IsMySticMareMode ) {
			CharacterCutin cutin = obj2.AddComponent<CharacterCutin>();
			cutin.Setup(m_CurrentNpcData.cutinIndex);

			// Copies the cut-in card texture onto the hidden card, so the skill dialog shows the
			// same art.
			Texture myCharaTex = obj2.transform.FindChild("CardTex").renderer.material.mainTexture;
			m_Card.CardCharaBigTex.renderer.material.mainTexture = myCharaTex;
		}
		else {
			// Any earlier cut-in character is destroyed before a new one replaces it.
			if ( null != CutinCharaGameObject ) {
				Destroy( CutinCharaGameObject );
				CutinCharaGameObject = null;
			}

			// これを生成する事で演出A側でパーティクルなどを再生してくれるはず。
			obj2.AddComponent<VoteResultEffAudioCtrl>();

			// アビリティマジックの場合は演出Aになる
			GameObject charaObj = obj2.FindChildWithAll("cutin_mareless4_card", true);
			if ( null != charaObj ) {
				// The flat texture is hidden and a copy of the cut-in character is attached under
				// it, scaled 2.3 times and on the MyChara layer.
				m_Card.CardCharaBigTex.renderer.enabled = false;

				CutinCharaGameObject = GameObject.Instantiate( charaObj ) as GameObject;
				CutinCharaGameObject.transform.parent = m_Card.CardCharaBigTex.transform;
				CutinCharaGameObject.transform.localScale = new Vector3( 2.3f, 2.3f, 1.0f );
				CutinCharaGameObject.transform.localPosition = Vector3.zero;
				CutinCharaGameObject.transform.localRotation = Quaternion.identity;
				CutinCharaGameObject.layer = LayerMask.NameToLayer( "MyChara" );
			}
			else {
				CutinCharaGameObject = null;
			}
		}

		if ( DeckManager.IsValid() )
		{
			var exAwakeSpt = DeckManager.I.GetExAwakeSupporter();
			if ( exAwakeSpt != null )
			{
				// XAS THEME : カットイン時に敵カードが前面に表示されるのを防止のため描画順を上げる。
				var overrideRenderQueue = obj2.AddComponent<OverrideRenderQueue>();
				// A render queue of 3006 is applied to the whole cut-in tree only when an ex-awake
				// supporter exists.
				overrideRenderQueue.RenderQueue = 3006;
				overrideRenderQueue.IsRecursive = true;
			}
		}

		// The cut-in object stays on screen for the entry's cutinTime in seconds.
		yield return new WaitForSeconds(m_CurrentNpcData.cutinTime);

		yield break;
	}

	IEnumerator SkillRoutine()
	{
		// カードデータ作成
		m_Card.param = new UserDeckData();
		// The card's stats come from the NPC entry. Health and current HP are fixed at 1, and
		// special-skill turns and usage are zeroed.
		m_Card.param.attack      = (XorInt)m_CurrentNpcData.atk;
		m_Card.param.health      = (XorInt)1;
		m_Card.param.currentHp   = (XorInt)1;
		m_Card.param.rarity = 11;
		m_Card.SetCurrentSPTurn(0);
		m_Card.SetOriginalSSTurnCount(0);
		m_Card.param.specialSkillUsageCount = (XorInt)0;
		m_Card.param.m_initHealth = (XorInt)0;
		m_Card.param.attr = m_CurrentNpcData.attr;
		m_Card.param.SetSubAttribute(m_CurrentNpcData.subAttr);

		// 魔女テーブルの時はカードのスキルを変更する。
		if( IsMySticMareMode )
		{
			// スキルカード作成
			m_Card.isChangeCardTexture = true;
		}

		m_Card.param.spSkillData = m_CurrentNpcData.skillData;

		m_Card.SetupSpecialSkill( true );

		// After the dialog opens, the loop waits while the card stays in the SpecialSkill state.
		QuizManager.Instance.SSDialogOpen(m_Card);
		yield return 0;

		// スペシャルスキル終了まで待機
		while (m_Card.state == Card.State.SpecialSkill)
		{
			yield return  0;
		}

		yield break;
	}

	void CreateDummyCard()
	{                      
		// 二枚目のカード生成は不正呼び出しであった。一枚目は同じゲームオブジェクトを使いまわすべきであった。
		if( m_Card != null ) {
			DestroyDummyCard();
		}

		GameObject obj = (GameObject)Instantiate(Resources.Load( "Prefabs/Battle/CardUI" ));
		obj.name = "Card";
		obj.transform.parent        = m_CardRoot;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale    = Vector3.one;
		obj.transform.localRotation = Quaternion.identity;
		obj.SetActive( true );

		m_Card = obj.GetComponent<Card>();

		// The card body, HP bar and HP background are hidden. Only the big character art is used
		// for the cut-in.
		m_Card.cardObject.SetActive( false );
		m_Card.CardHP.SetActive( false );
		m_Card.CardHPBG.gameObject.SetActive( false );

		if ( IsMySticMareMode ) {
			Utils.DeactivateChildren( m_Card.CardCharaBig, false );
		}
	}

	void DestroyDummyCard()
	{
		if( m_Card != null )
		    Destroy( m_Card.gameObject );
	}

	
	/// <summary>
	/// 行動をローカルファイルから読み込む
	/// </summary>
	void LoadNpcSkillFromLocalData(int id)
	{
		// The ID is padded to two digits, so id 7 loads "JSON/NPC/NPC_Skill_07".
		TextAsset File = (TextAsset)Resources.Load("JSON/NPC/NPC_Skill_" + id.ToString("D2"));

		JSONObject jsonObject = new JSONObject(File.text);

		foreach (JSONObject obj in jsonObject.list) {
			if (obj == null) {
				continue;
			} else {
				SkillData skillData = new SkillData();
				
				skillData.json2Skill(obj);
			}
		}
	}

	void LoadNpcAIFromLocalData(int id)
	{
		TextAsset File = (TextAsset)Resources.Load("JSON/NPC/NPC_AI_" + id.ToString("D2"));
		
		JSONObject jsonObject = new JSONObject(File.text);

		// Replaces the whole list with the entries parsed from the file, skipping null elements.
		m_npcDataList.Clear ();

		foreach (JSONObject obj in jsonObject.list) {
			if (obj == null) {
				continue;
			} else {
				NpcData aiData = new NpcData();
				aiData.json2Data(obj);
				m_npcDataList.Add(aiData);
			}
		}
	}

	/// <summary>
	/// イベント起動モードか判断
	/// </summary>
	/// <returns> </returns>
	public bool IsEventMode()
	{
		// In MYSTICMARE mode, event mode means the armed entry is the last in the list. In turn
		// mode, it means at least one continue has been used.
		if( IsMySticMareMode ) {
			if( null == m_CurrentNpcData || !ValideNpcListData() ) { return false; }

			NpcData endOfNpcData = m_npcDataList.Last();
			if( null == endOfNpcData ) { return false; }

			if( m_CurrentNpcData == endOfNpcData ) {
				return true;
			}
			else {
				return false;
			}
		}
		else {
			// コンティニュー回数を取得
			int continueCount = 0;
			RevivalEffectData revivalData = GameManager.Instance.GetRevivalEffectData();
			if( null != revivalData )
			{
				continueCount = revivalData.m_playCount;
			}

			return (continueCount > 0) ? true : false;
		}
	}

	/// <summary>
	/// 対戦開示でのアクション表示か。
	/// </summary>
	/// <returns></returns>
	public bool IsNeedNpcAction( QuizManager.State currentState )
	{
		// 魔女テーブル

		if( IsMySticMareMode ) {
			// The armed entry fires only when its timing matches the current quiz state.
			if( !IsInAction() ) { return false; }

			NpcData npcData = GetInActionNpcData();
			if( npcData.timing == currentState ) { return true; }

			return false;
		}

		return (HasNpcAction() && HasNpcTurnAction());
	}

	/// <summary>
	/// コンティニュー後にNpcDataをセットする
	/// </summary>
	public void SetNpcDataAfterRevial()
	{               
		// 魔女テーブル
		if( IsMySticMareMode )
		{
			// 進行度はクエストセットアップで確認して変更するので、ここでは行わない
			CheckAndStartCurrentAction();
		}
		else {
			// Rebuilds the turn-mode schedule with both counters reset to 0.
			SetupCurrentNpcData( false, true );
		}
	}

	/// <summary>
	/// npcDataリンクリストを確認して先頭のデータ確認
	/// </summary>
	/// <returns> リストが存在するか確かめる</returns>
	public bool ValideNpcListData()
	{
		if( null == m_npcDataList || m_npcDataList.Count <= 0 ) { return false; }

		return true;
	}

	/// <summary>
	/// Npcのアクションが起動中か調べる。
	/// </summary>
	public bool IsInAction()
	{
		NpcData npcData = GetInActionNpcData();

		return (null == npcData) ? false : true;
	}

	/// <summary>
	/// 次ターンの予告を表示しないといけないか
	/// </summary>
	/// <returns></returns>
	public bool IsHideNextAction()
	{
		if( !IsMySticMareMode ) { return false; }

		return IsInAction();
	}

	/// <summary>
	/// 行動起動内容チェック。
	/// </summary>
	public void CheckAndStartCurrentAction(int enemyID = 0, int skillID = 0)
	{
		// Only MYSTICMARE mode with a non-empty list arms anything.
		if( !IsMySticMareMode || !ValideNpcListData() ) { return; }

		// 特定はないが続けるからアクションからやり直し
		if( skillID != 0 )
		{
			// When a skill ID is given, the entry must match both enemyID and enemySkillID.
			// Without a match, any entry already current is kept.
			if( enemyID == 0 ) { return; }

			for( int i = 0; i < m_npcDataList.Count; i++ )
			{
				NpcData npcData = m_npcDataList[i];

				if( null == npcData ) { continue; }

				// 一致するターゲットを設定。
				if( enemyID == npcData.enemyID &&
					skillID  == npcData.enemySkillID )
				{
					m_CurrentNpcData = npcData;
					break;
				}
			}	
		}
		else {
			// Without a skill ID, the last entry is armed only when its revivalNum equals the
			// current continue count.
			NpcData endOfNpcData = m_npcDataList.Last();
			if( null != endOfNpcData )
			{
				RevivalEffectData revivalData = GameManager.Instance.GetRevivalEffectData();
				if( null != revivalData && endOfNpcData.revivalNum == revivalData.m_playCount )
				{
					//コンティニュー回数の判定と末尾部分のチェックは演出終了に使っているので
					// 末尾部分のチェックは別の場所に移動すると、前提が変わるかもしれないから
					// まだ移動はやめておく
					m_CurrentNpcData = endOfNpcData;
				}
			}
		}

		// 実行前の設定はここの1カ所。
		if( m_CurrentNpcData != null )
		{
			// Clearing every flag first keeps at most one entry marked isInAction, which
			// ResumeProcess relies on.
			ResetActionState();

			m_CurrentNpcData.isInAction = true;

			EnemyManager enemyMng = EnemyManager.GetInstance();
			// While an entry is armed, its enemy is forced to a normal attack and held at the
			// entry's before-action HP lock.
			enemyMng.SetForceNormalAttackFlag( m_CurrentNpcData.enemyID, true );
			enemyMng.SetHpLockPercent( m_CurrentNpcData.enemyID, m_CurrentNpcData.bfrHpLockPercent );
		}
	}

	/// <summary>
	/// アクションが終わった
	/// </summary>
	public void FinishAction()
	{
		bool isForceNormalAttack = false;
		// The force flag stays set after the action only if the entry asks for it. The HP lock
		// moves to the after-action value.
		if ( null != m_CurrentNpcData && m_CurrentNpcData.isForceNormalAttack )
		{
			isForceNormalAttack = true;
		}

		EnemyManager enemyMng = EnemyManager.GetInstance();
		enemyMng.SetForceNormalAttackFlag( m_CurrentNpcData.enemyID, isForceNormalAttack );
		enemyMng.SetHpLockPercent( m_CurrentNpcData.enemyID, m_CurrentNpcData.aftrHpLockPercent );

		// The entry's timing is kept so that GetAndClearRetunState can send the quiz back to that
		// state.
		m_returnState = m_CurrentNpcData.timing;

		m_CurrentNpcData.isInAction = false;
		m_currentActionCount = 0;

		//  メモリ解放
		m_CurrentNpcData = null;

		if ( null != CutinCharaGameObject ) {
			Destroy( CutinCharaGameObject );
			CutinCharaGameObject = null;
		}

		if( m_Card != null ) {
			// The big character art is hidden again after the cut-in copy is destroyed.
			Utils.DeactivateChildren( m_Card.CardCharaBig, false );
		}
	}

	/// <summary>
	/// アクション処理を行っているリストを返す。
	/// リストでは無く単一になっている物
	/// 演出関連に使用しているので、アクションタイミング時以外はnullを渡す。
	/// </summary>
	/// <returns> なければnull</returns>
	public NpcData GetInActionNpcData()
	{
		if (!ValideNpcListData()) { return null; }

		return m_CurrentNpcData;
	}

	public bool GetIsMySticMareMode()
	{
		return IsMySticMareMode;
	}

	public void ExecuteNpcAction()
	{
		if ( null == m_CurrentNpcData ) { return; }

		StartCoroutine( ExecuteAction() );
	}

	public IEnumerator ExecuteAction()
	{
		m_finish = false;

		// The time-scale setting is turned off while the cut-in plays and turned back on
		// afterwards.
		TimeScaleController.I.UpdateSetting(false);

		yield return StartCoroutine(CutinRoutine());

		TimeScaleController.I.UpdateSetting(true);

		// 次のスキルを使うようにVS表記を更新。
		EnemyManager.Instance.SetHpLockPercent( m_CurrentNpcData.enemyID, m_CurrentNpcData.aftrHpLockPercent );

		// 必殺スキル表示
		yield return StartCoroutine(SkillRoutine());

		FinishAction();

		m_finish = true;

		yield break;
	}

	public bool NeedHideAnswerWinow()
	{
		if( !IsMySticMareMode ) { return false; }

		NpcData npcData = GetInActionNpcData();
		if( null == npcData ) { return false; }

		// In MYSTICMARE mode the answer window is hidden only when the armed entry fires at the
		// AnswerSkill timing.
		return (npcData.timing == QuizManager.State.AnswerSkill);
	}

	public QuizManager.State GetAndClearRetunState()
	{
		QuizManager.State returnState = m_returnState;
		// Each stored state is returned once, and later calls get AnswerSkill until FinishAction
		// stores a new one.
		m_returnState = QuizManager.State.AnswerSkill;

		return returnState;
	}

	public void ResetActionState()
	{
		if ( !ValideNpcListData() ) { return; }

		for( int i = 0; i < m_npcDataList.Count; i++ )
		{
			NpcData npcData = m_npcDataList[i];

			if( null == npcData ) { continue; }

			if( npcData.isInAction )
			{
				npcData.isInAction = false;
			}
		}
	}
	#endregion
}
