/*
 * Keeps the battle's field-wide buffs in one list: chain stun, chain guard and its awake form,
 * chain enhance, burst attack and the two field attacks. SetupBuff replaces any earlier buff of
 * the same type and gives most types a looping effect object, and the chain types also get
 * blinking turn text. UpdateBuffTurn lowers turns at turn start or turn end, depending on the
 * type, and removes buffs whose turn and count have both run out, playing their end effects. The
 * Play methods start coroutines that deal damage or grant attack boosts after timed waits, and
 * they set QuizManager.IsProcessingBuff to false when the work ends. The field attack random seed
 * and the buff list can be exported and restored for raid and two-player reconnects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Reached through EL_Singleton. Initialize sets up the two blink helpers, and OnDestroy tears down
/// every buff and running effect.
/// </summary>
public class FieldBuffManager : EL_Singleton<FieldBuffManager>
{
	//プライベート変数
	private List<FieldBuff> m_fieldBuffList = new List<FieldBuff>();
	/// <summary>
	/// Objects spawned by a running burst attack. DestroyProcessEffects removes them together, both
	/// before damage is dealt and from OnDestroy.
	/// </summary>
	private List<GameObject> m_processEffectList = new List<GameObject>();

	//定数
	private readonly Color	BUFF_TURN_COLOR = new Color( 1.0f, 0.32f, 0.29f, 0.7f );	//チェイン妨害を使える回数
	private readonly Color	BUFF_REMAIN_COLOR = new Color( 1.0f, 0.80f, 0.49f, 0.7f );	//「ターン残り」テキスト色
	private readonly Color	BUFF_TURN_OUTLINE_COLOR = new Color( 0.210f, 0, 0, 0.7f );	//アウトラインカラー
	private readonly Color	BUFF_TURN_DEFAULT_COLOR = new Color( 1.0f, 1.0f, 1.0f, 0.7f );	//ターンフォント(defaultカラー)
	private readonly Color	BUFF_TURN_ENHANCE_COLOR = new Color( 1.0f, 0.65f, 0.44f, 0.7f );//チェインエンジェルターンフォント
	private readonly Color	BUFF_REMAIN_ENHANCE_COLOR = new Color( 1.0f, 1.0f, 1.0f, 0.7f );//「残り」フォントカラー

	/// <summary>
	/// The DEFAULT positions are used by CreateTurnFont, and the CENTER pair by CreateCountFont for
	/// the awake chain guard popup. All of them are local offsets under the parent effect.
	/// </summary>
	private readonly Vector3 BUFF_TURN_PREVIOUS_FONT_DEFAULT_POS = new Vector3( 4.3f, -32f, -100 );		//ターンのフォント(左)
	private readonly Vector3 BUFF_TURN_PREVIOUS_FONT_CENTER_POS = new Vector3( -9.0f, -32f, -100 );		//ターンのフォント(左)センター買2Fのみ
	private readonly Vector3 BUFF_TURN_NUMBER_FONT_DEFAULT_POS = new Vector3( 6.5f, -32.3f, -100 );		//ターン数のフォント
	private readonly Vector3 BUFF_TURN_NUMBER_FONT_CENTER_POS = new Vector3( 3.7f, -32.3f, -100 );			//ターンのフォント(右)センター買2Fのみ


	private readonly Vector2 BUFF_TURN_PREVIOUS_FONT_DEFAULT_SCALE = new Vector2( 0.3f, 0.3f );	//「ターン残り」
	private readonly Vector2 BUFF_TURN_NUMBER_FONT_DEFAULT_SCALE = new Vector2( 0.7f, 0.7f );	//チェイン数
	/// <summary>
	/// Number scale used only by the awake chain guard count popup in CreateCountFont.
	/// </summary>
	private readonly Vector2 BUFF_TURN_NUMBER_FONT_AWAKE_CHAIN_PROTECTION_SCALE = new Vector2( 0.6f, 0.6f ); //チェインガード覚醒時のチェイン数スケール

	/// <summary>
	/// Added to the chain emit position for the ChainEnhance and BurstAttack effects.
	/// CreateTurnFont subtracts it from the ChainEnhance font positions, which moves the text back
	/// by the same amount.
	/// </summary>
	private static readonly Vector3 BUFF_CHAIN_ENHANCE_OFFSET_POS = new Vector3( -2f, 2.5f, 0f );		//チェインエンジェル・バースト系フィールドバフのオフセットポジション
	/// <summary>
	/// Resources path of the prefab that every label and number font is instantiated from. Font
	/// setup is skipped when the instance has no exSpriteFont.
	/// </summary>
	private static readonly string ICON_TURN_TEXT_FONT		= "Prefabs/Battle/Effect/IconTurnTextFont";

	//パブリック変数
	public List<FieldBuff> FieldBuffList{ get{ return m_fieldBuffList; } }

	//プライベート変数
	private MultiExSpriteBlink m_turnFontTextBlink;
	/// <summary>
	/// Two blink groups, one for label fonts and one for number fonts. DestroyBuff removes a buff's
	/// pair, and DestroyBuffAll clears both groups.
	/// </summary>
	private MultiExSpriteBlink m_turnFontNumBlink;

	private bool m_isHiding = false;			// バフ一覧を非表示中かどうか
	/// <summary>
	/// Snapshot of each effect's activeSelf taken by HideBuffAll, indexed by list position and read
	/// back by UnhideBuffAll.
	/// </summary>
	private bool[] m_isActiveFieldBuffPrev;		// バフ一覧を非表示にする前のバフ表示状態

	/// <summary>
	/// Blink period and alpha offset passed to every MultiExSpriteBlink.Add call in CreateTurnFont.
	/// </summary>
	private readonly float TURN_FONT_BLINK_TIME = 0.8f;
	private readonly float BLINK_ALPHA_OFFSET = 10.0f;
	/// <summary>
	/// Seconds that AddDamageFLDAttackOnDeck waits before it damages the deck cards.
	/// </summary>
	private readonly float FLDATTACK_ONDECK_WAIT_BEFORE_DAMAGE = 0.5f;

	//乱数生成用
	private int m_fieldAttackRandomSeed = 0;

	/// <summary>
	/// Both blink components sit on one child GameObject of this manager, so they are destroyed
	/// with it. Each component tracks its own set of fonts.
	/// </summary>
	protected override void Initialize()
	{
		GameObject go = new GameObject( "MultiExSpriteBlink" );
		go.transform.parent = transform;
		m_turnFontTextBlink = go.AddComponent<MultiExSpriteBlink>();
		m_turnFontNumBlink = go.AddComponent<MultiExSpriteBlink>();
	}

	/// <summary>
	/// attention!! this function call by out of battle scene
	/// </summary>
	private void OnDestroy()
	{
		// Passing false twice keeps no field attack data and does not rebuild the awake chain
		// guard. DestroyBuffAll still returns early if the GameManager instance is gone.
		DestroyBuffAll( false, false );
		DestroyProcessEffects();
	}

	#region Backup to InheritantFieldBuff

	/// <summary>
	/// バフの設定
	/// </summary>
	/// <param name="buff"></param>
	public void SetupBuff( FieldBuff buff )
	{
		//effect以外すべてチェックしている
		if( buff == null 			) return;
		// A buff is rejected when its type is 0 or when its turn or count is negative. A zero turn
		// or a zero count passes.
		if( buff.type == 0 			) return;
		if( buff.turn < 0 			) return;
		if( buff.count < 0 			) return;

		// Removing any buff of the same type first keeps at most one entry per type for buffs
		// added here. The first-match lookups elsewhere in this class rely on that.
		DestroyBuff( (FieldBuff.BuffType)buff.type );

		m_fieldBuffList.Add( buff );
		// Called after Add, because CheckAndSetBuffEffect creates nothing unless the type is
		// already in the list.
		CheckAndSetBuffEffect( buff );
	}

	/// <summary>
	/// バフの破棄
	/// </summary>
	/// <param name="type"></param>
	public void DestroyBuff( FieldBuff.BuffType type )
	{
		// Destroys the effect of the first buff of this type, which also takes the fonts
		// CreateTurnFont parented to it. It then drops that buff's fonts from both blink groups
		// and removes the buff. No end effect is played here; callers that want one call
		// CheckDestroyBuffEffect themselves.
		int i;
		FieldBuff cur;
		for( i=0; i < m_fieldBuffList.Count; i++ ){
			cur = m_fieldBuffList[i];
			if( cur.type == (int)type ){
				Destroy( cur.effect );
				cur.effect = null;
				m_turnFontTextBlink.Remove(cur.turnFontText);
				m_turnFontNumBlink.Remove(cur.turnFontNum);
				// Removing inside the for loop works only because the loop breaks straight
				// afterwards.
				m_fieldBuffList.Remove( cur );
				break;
			}
		}
	}

	/// <summary>
	/// バフ効果の表示設定
	/// </summary>
	/// <param name="type">バフの種類</param>
	/// <param name="isActive">バフの表示設定</param>
	public void SetActiveBuff( FieldBuff.BuffType type, bool isActive )
	{
		// Only the first buff of the given type is changed. Its effect is used without a null
		// check, so pass only types that have an effect object; AwakeChainProtection never gets
		// one.
		int i;
		for( i = 0; i < m_fieldBuffList.Count; i++ ){
			FieldBuff cur = m_fieldBuffList[ i ];
			if(cur == null){
				continue;
			}
			if( cur.type == (int)type ){
				cur.effect.SetActive( isActive );
				break;
			}
		}
	}


	//場に発動中のエフェクトを全破棄
	private void DestroyProcessEffects()
	{
		// Destroys every object collected by AddDamageBurstAttack and empties the list, so the
		// next burst starts from an empty list.
		int i;
		for( i = 0; i < m_processEffectList.Count; i++ ){
			Destroy( m_processEffectList[ i ] );
		}
		m_processEffectList.Clear();
	}

	/// <summary>
	/// すべてのバフの破棄
	/// </summary>
	public void DestroyBuffAll( bool ignoreFLDAttack = false, bool resetAwakeChainProtection = false )
	{
		// Without a GameManager nothing is torn down, not even the blink groups.
		GameManager gmgr = EL_Singleton<GameManager>.GetInstance();
		if( gmgr == null ){ return; }


		// With an empty list, the only job left is the awake chain guard reset, so the method
		// returns unless that reset was requested.
		if(m_fieldBuffList.Count <= 0 && !resetAwakeChainProtection){ return; }

		m_turnFontTextBlink.Clear();
		m_turnFontNumBlink.Clear();

		// Holds the FLDAttackOnEnemy buff that may be added again after the list is cleared. It
		// starts as a fresh FieldBuff, and when no field attack was found, SetupBuff's own checks
		// decide what happens to it.
		FieldBuff buff = new FieldBuff();
		int i;
		for( i=0; i < m_fieldBuffList.Count; i++ ){
			var fBuff = m_fieldBuffList[i];
			// In defender and 3D single battles the field attack buff object is remembered. Its
			// effect is still destroyed and nulled below, which lets CheckAndSetBuffEffect build a
			// new effect when the buff is added back.
			if( gmgr.IsDefender() || gmgr.IsSingle3dBattle() ){
				// 防衛戦、3Dバトルのエフェクトは保存しておく
				if(fBuff.type == (int)FieldBuff.BuffType.FLDAttackOnEnemy) {
					buff = fBuff;	// でもデータだけ保存
				}
			}

			if( fBuff.effect != null ){
			    Destroy(fBuff.effect);
			}
			fBuff.effect = null;

			// Runs each type's exit handling with playEffect false. For ChainStun this resets the
			// combo counter colour without spawning an end effect.
			CheckDestroyBuffEffect( (FieldBuff.BuffType)fBuff.type );
		}

		m_fieldBuffList.Clear();

		// The remembered buff is added back only when ignoreFLDAttack is true; otherwise it is
		// dropped with the rest.
		if(ignoreFLDAttack && buff != null){	// クエストが始まる前ならバフ効果設定
			SetupBuff(buff);
		}

		// 覚醒チェインガードをリセットして設定する
		if( resetAwakeChainProtection ){
			// Rebuilds the awake chain guard from the current deck after the list has been
			// emptied.
			InitAwakeChainProtection();
		}
	}

	/// <summary>
	/// すべてのエフェクトを表示状況を変更する
	/// </summary>
	/// <returns></returns>
	public void SetActiveBuffAll( bool isActive )
	{
		// Changes only existing effect objects. Fonts made by CreateTurnFont follow because they
		// are children of those effects.
		foreach( var fBuff in m_fieldBuffList ){
			if( fBuff.effect != null ){
				fBuff.effect.SetActive( isActive );
			}
		}
	}

	#endregion

	/// <summary>
	/// バフ一覧の表示・非表示
	/// 非表示にした場合、表示中のエフェクトを一時的に非表示にします。
	/// 演出でバフ一覧を隠したいときに使います
	/// </summary>
	/// <param name="isHide">非表示の場合 true / 表示する場合 false</param>
	public void SetHideBuffAll( bool isHide )
	{
		// HideBuffAll and UnhideBuffAll each ignore repeated calls through m_isHiding. Two hides
		// followed by one unhide therefore restore the state recorded by the first hide.
		if( isHide ) HideBuffAll();
		else         UnhideBuffAll();
	}

	/// <summary>
	/// 表示中のバフ一覧を非表示にします
	/// </summary>
	private void HideBuffAll()
	{
		if (m_isHiding) return;
		if (m_fieldBuffList == null) return;

		// A new snapshot sized to the list. Slots for null buffs, or for buffs with no effect,
		// stay false.
		m_isActiveFieldBuffPrev = new bool[m_fieldBuffList.Count];
		for (int i = 0; i < m_isActiveFieldBuffPrev.Length && i < m_fieldBuffList.Count; i++ )
		{
			if (m_fieldBuffList[i] == null || m_fieldBuffList[i].effect == null) continue;

			// The state is recorded before deactivation, so buffs that were already hidden stay
			// hidden after unhide.
			m_isActiveFieldBuffPrev[i] = m_fieldBuffList[i].effect.activeSelf;
			m_fieldBuffList[i].effect.SetActive(false);
		}
		m_isHiding = true;
	}

	/// <summary>
	/// 非表示にしていたバフ一覧を元に戻します。
	/// </summary>
	private void UnhideBuffAll()
	{
		if (!m_isHiding) return;

		if (m_fieldBuffList == null)
		{
			m_isHiding = false;
			return;
		}

		// States are restored by list position, and only for indices that exist in both the
		// snapshot and the current list. Buffs added while hidden keep whatever state they have.
		for (int i = 0; i < m_isActiveFieldBuffPrev.Length && i < m_fieldBuffList.Count; i++)
		{
			if (m_fieldBuffList[i] == null || m_fieldBuffList[i].effect == null) continue;

			m_fieldBuffList[i].effect.SetActive( m_isActiveFieldBuffPrev[i] );
		}
		m_isHiding = false;
	}

	/// <summary>
	/// ターン初めの実行の処理
	/// </summary>
	/// <returns></returns>
	public void FirstUpdate()
	{
		// Clears the one-shot turn-start skip flag on every non-endless buff without changing turn
		// counts. A TurnStart update made afterwards then lowers those buffs normally.
		if( m_fieldBuffList == null || m_fieldBuffList.Count < 1 ){
			return;
		}
		int i;
		for( i = 0; i < m_fieldBuffList.Count; i++ ){
			FieldBuff cur = m_fieldBuffList[ i ];

			//エンドレスつけるものに影響をおよぼすものは以下に書いてください
			if(cur.isEndless){
				continue;
			}
			if( cur.IsTurnStartSkipFlagAtOnce ){ //ターンスタートスヒッチフラグ付与中なら
				cur.IsTurnStartSkipFlagAtOnce = false;		//フラグを消す
			}
		}
	}

	/// <summary>
	/// ターンはじめのバフターン数の更新
	/// </summary>
	public void FirstUpdateByTurn()
	{
		// Advances only the buffs whose GetBuffTurnCountType is TurnStart.
		UpdateBuffTurn( Card.BuffTurnCount.TurnStart );
	}

	/// <summary>
	/// バフターン数の更新
	/// </summary>
	/// <param name="countType">カウント対象(スキルの発動タイミングや、味方ターン開始、敵ターン終了による)</param>
	public void UpdateBuffTurn( Card.BuffTurnCount countType )
	{
		// Works in two passes: the first lowers turn on each matching buff, and the second removes
		// expired buffs or refreshes their number text. Example: a ChainStun with turn 2 is
		// skipped by TurnStart calls. The first TurnEnd call makes it 1 and the font shows 1; the
		// next makes it 0 and removes it with its end effect.
		if( m_fieldBuffList.Count <= 0 ){ return; }

		foreach(var cur in m_fieldBuffList){
			//エンドレスつけるものに影響をおよぼすものは以下に書いてください
			if(cur.isEndless){
				// Endless buffs such as the burst attack never count down here and are never
				// removed by the second pass.
				continue;
			}

			// A buff with IsTurnStartSkipFlagAtOnce loses exactly one TurnStart decrement: the
			// flag is cleared and the buff is left alone this time. TurnEnd calls leave the flag
			// set.
			if( cur.IsTurnStartSkipFlagAtOnce && countType == Card.BuffTurnCount.TurnStart ){ //ターンスタートスヒッチフラグ付与中なら
				cur.IsTurnStartSkipFlagAtOnce = false;		//フラグを消す
				continue;
			}

			if( GetBuffTurnCountType((FieldBuff.BuffType)cur.type) != countType ){ continue; }

			// Buffs that spend a count instead of turns skip the decrement while count is above
			// zero, so the awake chain guard's turn is left unchanged until its count is used up.
			if(IsUseCount((FieldBuff.BuffType)cur.type, cur.count)){
				continue;
			}

			cur.turn--;
		}
		//バフ減少でif文抜けた後でここ入る
		if( m_fieldBuffList.Count > 0 ){
			// Walks backwards because DestroyBuff removes entries from this list; walking forward
			// would skip the element after each removal.
			for( int i = m_fieldBuffList.Count - 1; i >= 0; i-- ){
				FieldBuff cur = m_fieldBuffList[ i ];
				// Turn and count must both be used up. Example: an awake chain guard with count 2
				// stays even with turn 0, while a chain guard with turn 0 and count 0 is removed.
				if( cur.turn <= 0 &&
					cur.count <= 0  //バーストアタック実行によるセットバフ削除はここも対象になるからつける
					&& !cur.isEndless){
					// Plays the expiry handling with playEffect true, then removes the buff.
					CheckDestroyBuffEffect( (FieldBuff.BuffType)cur.type, true );
					DestroyBuff( (FieldBuff.BuffType)cur.type );
				}
				//あと残り●ターンテキスト更新処理をいれる
				else if( GetBuffTurnCountType((FieldBuff.BuffType)cur.type) == countType && cur.count <= 0 ){
					// The number font is updated only for buffs counted at this timing that do not
					// use a count. CountDownBuffFontText does nothing if the text is unchanged or
					// the buff has no fonts.
					CountDownBuffFontText(cur);
				}
			}
		}
	}

	/// <summary>
	/// ターンを進めるタイミングを得る
	/// </summary>
	/// <param name="type"></param>
	private Card.BuffTurnCount GetBuffTurnCountType( FieldBuff.BuffType type )
	{
		// ChainStun and FLDAttackOnDeck count down at turn end. Every other type, including
		// unlisted ones, counts down at turn start.
		Card.BuffTurnCount cntType =  Card.BuffTurnCount.TurnStart;
		switch( type ){
			case FieldBuff.BuffType.ChainStun:
			case FieldBuff.BuffType.FLDAttackOnDeck:	//敵に攻撃入る系はターン終了でターンを進める(ターン終了時に消滅するので、ターン開始だと壁と攻撃のタイミングがずれて見えるから)
				cntType = Card.BuffTurnCount.TurnEnd;
			break;
		}

		return cntType;
	}

	/// <summary>
	/// バフの効果をセットする(違うバフを状態異常にできないためのチェックも含む)
	/// </summary>
	/// <param name="buff">設定するバフ</param>
	private void CheckAndSetBuffEffect( FieldBuff buff )
	{
		//リストなければ設定する意味ないので返す
		if (!IsExistsFieldBuff((FieldBuff.BuffType)buff.type)) {
			// SetupBuff adds the buff before calling this, so buffs arriving through it always
			// pass the check.
			return;
		}
		//エフェクトがすでに設定されていたら返す
		if (buff.effect != null ) {
			// An existing effect is kept, so a buff object that already has one is not given a
			// second.
			return;
		}
		//スキルマネージャなければ設定する意味ないので返す
		BattleSkillManager instance = EL_Singleton<BattleSkillManager>.GetInstance();
		if( instance == null) {
			return;
		}
		// QuizManager may be missing, in which case the effects stay where they were instantiated.
		QuizManager qm = EL_Singleton<QuizManager>.GetInstance();

		// AwakeChainProtection has no case here, so it stays in the list without an effect object
		// or turn fonts.
		switch( (FieldBuff.BuffType)buff.type ){
		case FieldBuff.BuffType.ChainStun:	//ChainStun
			// The loop effect is placed at the chain effect emit position, and CreateTurnFont then
			// parents the fonts to it.
			buff.effect = instance.SearchESResourceAndInstantiate( "EF_ChainStun_Loop_pndouro2wk" );	// チェイン妨害のエフェクト(外敵スキル用)
			if(buff.effect!=null && qm != null){
				buff.effect.transform.position = qm.GetChainEffectEmitPosition();
			}
			//残りターンとターン数のテキスト生成
			CreateTurnFont(buff);
			// ChainStun also greys out the combo counter. CheckDestroyBuffEffect restores the
			// default colour when the stun is removed.
			EL_Singleton<QuizManager>.GetInstance().RequestComboCounterGrayOut();
			break;
		case FieldBuff.BuffType.ChainProtection:	//ChainProtection
			buff.effect = instance.SearchSSResourceAndInstantiate( "EF_ChainProtection_Loop_3r9nfv31s7" );	// チェインガードのループエフェクト(スキル用)
			if(buff.effect!=null && qm != null){
				buff.effect.transform.position = qm.GetChainEffectEmitPosition();
			}
			//残りターンとターン数のテキスト生成
			CreateTurnFont(buff);
			break;
		case FieldBuff.BuffType.ChainEnhance:
			// ChainEnhance and BurstAttack both ask for an object named Loop; the only difference
			// is the bundle loaded into the freshly cleared list just before.
			instance.ClearBundleResourceList();
			instance.MakeBundleResourceList("EF_CH_ChainEnhance_jub57utloj", false);
			buff.effect = instance.SearchAndInstantiate( "Loop" );	// チェインエンジェルのループエフェクト
			if( buff.effect!=null && qm != null ){
				buff.effect.transform.position = qm.GetChainEffectEmitPosition() + BUFF_CHAIN_ENHANCE_OFFSET_POS;
			}
			//残りターンとターン数のテキスト生成
			CreateTurnFont(buff);
			break;

		case FieldBuff.BuffType.BurstAttack:	// バーストアタック
			instance.ClearBundleResourceList();
			instance.MakeBundleResourceList( "EF_CH_BurstAttack_Chain_msg582nq5p", false );
			buff.effect = instance.SearchAndInstantiate( "Loop" );
			if( buff.effect!=null && qm != null ){
				// 再出現時にパーティクルが流れるので、一度非アクティブにしたのち再度アクティブにする
				buff.effect.SetActive( true );
				// Burst attack uses the same offset as chain enhance but gets no turn fonts.
				buff.effect.transform.position = qm.GetChainEffectEmitPosition() + BUFF_CHAIN_ENHANCE_OFFSET_POS;
			}
			break;

		case FieldBuff.BuffType.FLDAttackOnEnemy:	// フィールド攻撃
			instance.ClearBundleResourceList();
			// The bundle comes from GetFLDAttackBuffEffect and the object name suffix from
			// GetAttributeSuffix. For attr 2 that gives the Thunder bundle and
			// EF_CH_FLDAttack_3D_EnemyAll_Loop_Thunder.
			instance.MakeBundleResourceList( GetFLDAttackBuffEffect(buff.attr), false );
			string attrSuffix = GetAttributeSuffix(buff.attr);
			buff.effect = instance.SearchAndInstantiate( "EF_CH_FLDAttack_3D_EnemyAll_Loop" + attrSuffix );
			if( buff.effect != null ){
				buff.effect.SetActive( true );
			}
			break;

		// デッキカードの上にでる
		case FieldBuff.BuffType.FLDAttackOnDeck:	// フィールド攻撃
			string attrSuffix1 = GetAttributeSuffix( buff.attr );
			// FLDAttackOnDeck loads its prefab from Resources instead of the skill manager
			// bundles, using the same attribute suffix.
			buff.effect = (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/Effect/enemy/EF_EN_FLDAttack_2D_FaceAll_Loop" + attrSuffix1 ) );
			if( buff.effect != null ){
				buff.effect.SetActive( true );

				// デッキ（スロット含む）の子にして、表示優先度を調整
				if( EL_Singleton<DeckManager>.GetInstance() != null ){
					// Parented under the deck so it follows the deck's transform. The local z of
					// -1 and the unit scale are applied only when a DeckManager exists.
					buff.effect.transform.parent = EL_Singleton<DeckManager>.GetInstance().transform;
					buff.effect.transform.localPosition = new Vector3( 0, 0, -1 );	// 一番手前にならないように(UIが隠れてしまう)
					buff.effect.transform.localScale = Vector3.one;
				}
			}
		break;
		}
	}

	/// <summary>
	/// バフの種類によって効果を破棄するかを調べて破棄する
	/// </summary>
	/// <param name="type">バフの種類</param>
	/// <param name="playEffect">効果を再生するかどうか</param>
	private void CheckDestroyBuffEffect( FieldBuff.BuffType type, bool playEffect = false )
	{
		// Handles a buff type leaving the field. playEffect decides whether an end effect is
		// spawned, while the ChainStun colour reset happens either way. Types without a case need
		// no exit handling here.
		switch( type ){
			case FieldBuff.BuffType.ChainStun:
				//チェインストップが期限切れになったとき
				if(playEffect) {
					PlayDestroyChainStunEffect( );
				}

				QuizManager chainQM = EL_Singleton<QuizManager>.GetInstance();
				if( chainQM != null ){
					chainQM.RequestComboCounterDefaultColor();
				}
			break;

			case FieldBuff.BuffType.ChainProtection:
				if(playEffect){
					QuizManager protectQM = EL_Singleton<QuizManager>.GetInstance();
					// The end effect comes from the skill resources through PlaySpSkillEffect. It
					// is moved to the chain emit position when both the effect and QuizManager
					// exist.
					var effect =PlaySpSkillEffect( "EF_ChainProtection_End_tjmweqvitp" );
					if(effect != null && protectQM != null){
						effect.transform.position = protectQM.GetChainEffectEmitPosition() ;
					}
				}
			break;

			case FieldBuff.BuffType.ChainEnhance:

				if( playEffect ){
					QuizManager qm = EL_Singleton<QuizManager>.GetInstance();
					// The ChainEnhance bundle is loaded again so that the Out object found belongs
					// to chain enhance.
					BattleSkillManager cbm = EL_Singleton<BattleSkillManager>.GetInstance();
					cbm.ClearBundleResourceList();
					cbm.MakeBundleResourceList("EF_CH_ChainEnhance_jub57utloj", false);
					var effect = cbm.SearchAndInstantiate("Out");
					if( effect != null && qm != null && cbm != null ){
						effect.transform.position = qm.GetChainEffectEmitPosition();
					}
				}
				break;
		}
	}

	/// <summary>
	/// フィールドに設定されているバフの存在チェック
	/// </summary>
	/// <param name="type">バフの種類</param>
	public bool IsExistsFieldBuff( FieldBuff.BuffType type )
	{
		// Scans the whole list and reports whether any buff has the given type.
		bool isExists = false;
		foreach(var cur in m_fieldBuffList){
			if( cur.type == (int)type ){
				isExists = true;
			}
		}
		return isExists;
	}

	//既存のバフの情報を取得する
	public FieldBuff GetFieldBuff( FieldBuff.BuffType type )
	{
		// Returns the first buff of the type, or null when there is none.
		foreach(var cur in m_fieldBuffList){
			if( cur.type == (int)type ){
				return cur;
			}
		}
		return null;
	}

	/// <summary>
	/// このバフ種の、ターンでなくてカウントを減少させるか
	/// </summary>
	public bool IsUseCount( FieldBuff.BuffType type, int buffCount = 0 )
	{
		// Only AwakeChainProtection spends a count instead of turns, and only while its count is
		// above zero. Example: count 3 gives true, so UpdateBuffTurn leaves its turn alone; count
		// 0 gives false.
		switch (type)
		{
		case FieldBuff.BuffType.AwakeChainProtection:
			if( 0 >= buffCount ){
				//カウントがマイナスになったなら、減らさず、ターンを進める処理を通る
				return false;
			}
			return true;
		}
		//覚醒チェインガードのみtrue,他はすべてfalse
		return false;
	}

	/// <summary>
	/// 敵のスキルエフェクトを再生
	/// </summary>
	public void PlayEnemySkillEffect( string assetName )
	{
		// Spawns an enemy skill asset already held by the skill manager, looked up by the key from
		// Utils.MakeEnemySkillString. An unknown key, a missing manager or a missing holder list
		// does nothing. The instance is neither returned nor positioned.
		var csm = EL_Singleton<BattleSkillManager>.GetInstance();
		if( csm == null ){ return; }

		var holderList = csm.SkillHolderList;
		if(holderList == null){ return; }

		string key = Utils.MakeEnemySkillString(assetName); // make key

		if( !holderList.ContainsKey(key) ){ return; }

		UnityEngine.Object resAsset = holderList[key].Resource;
		Instantiate( resAsset );
	}

	//ローカルで置いてあるエフェクトを再生する
	public GameObject PlaySpSkillEffect( string assetName )
	{
		// Returns the instantiated skill effect, or null when the skill manager is missing, so
		// callers must position it themselves.
		var csm = EL_Singleton<BattleSkillManager>.GetInstance();
		if( csm == null ){ return null;}

		var eventEffect = csm.SearchSSResourceAndInstantiate( assetName );	// フィールドに置かれたエフェクト(スキル用)
		return eventEffect;
	}


	//--以下2Fチェイン関連処理-->
	/// <summary>
	/// モードに合わせて2Fチェインスキル効果に座標を設定する
	/// </summary>
	public void SetFieldBuffPosForChain( FieldBuff.BuffType type , float orthoSize, Vector3 chainIconPos)
	{
		// Only the three chain types that carry fonts can be moved this way; any other type
		// returns at once.
		if(type != FieldBuff.BuffType.ChainProtection
		   && type != FieldBuff.BuffType.ChainStun
		   && type != FieldBuff.BuffType.ChainEnhance){
			return;
		}

		if( IsExistsFieldBuff(type) ){
			FieldBuff targetBuff = null;
			foreach( var buff in m_fieldBuffList ){
				if(buff.type == (int)type){
					targetBuff = buff;
					break;
				}
			}
			if(targetBuff == null || targetBuff.effect == null){
				return;
			}
			Transform effectTransform = targetBuff.effect.transform;
			// The position is converted through Utils.GetSameOriginalPosition with the
			// orthographic size, and the scale is multiplied by that size. A second call
			// multiplies again; ResetFieldBuffPosForChain sets the scale back to one.
			var baseScreenPos = Utils.GetSameOriginalPosition(effectTransform.position, orthoSize);
			//2Fスタンのときだけ、チェインパネルのz座標にあわせる
			if(type == FieldBuff.BuffType.ChainStun){
				// Only ChainStun takes the chain icon's z.
				baseScreenPos.z = chainIconPos.z;
			}
			effectTransform.position = baseScreenPos;
			effectTransform.localScale *= orthoSize;

		}
	}

	/// <summary>
	/// 2Fチェインスキル効果の座標をデフォルトに戻す
	/// </summary>
	public void ResetFieldBuffPosForChain( FieldBuff.BuffType type , Vector3 origPos)
	{
		if(type != FieldBuff.BuffType.ChainProtection
		   && type != FieldBuff.BuffType.ChainStun
		   && type != FieldBuff.BuffType.ChainEnhance){
			return;
		}
		// Fixed amount added to origPos.y before the UI anchor is applied; x comes from origPos
		// unchanged.
		var langYPos = 2000;

		if( IsExistsFieldBuff(type) ){
			FieldBuff targetBuff = null;
			foreach( var buff in m_fieldBuffList ){
				if(buff.type == (int)type){
					targetBuff = buff;
					break;
				}
			}
			if(targetBuff == null || targetBuff.effect == null){
				return;
			}
			Transform effectTransform = targetBuff.effect.transform;
			float posX = origPos.x;
			float posY = origPos.y + langYPos;
			// z keeps the effect's current value, except for ChainStun, which is set to -300.
			float posZ = effectTransform.position.z;
			if(type == FieldBuff.BuffType.ChainStun){
				posZ = -300f;
			}

			// The result is offset by the battle UI anchor, so origPos is relative to that anchor.
			Vector3 anchorPos = EL_Singleton<PhoneTypeAdjustManager>.GetInstance().GetBattleUiAnchorPos();
			effectTransform.position  = new Vector3(posX, posY, posZ) + anchorPos;
			effectTransform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// 2Fチェインエフェクトのlayerを変更する
	/// </summary>
	public void SetFieldBuffLayerForChain( FieldBuff.BuffType type , string layerName )
	{
		if(type != FieldBuff.BuffType.ChainProtection
		   && type != FieldBuff.BuffType.ChainStun
		   && type != FieldBuff.BuffType.ChainEnhance){
			return;
		}

		if( IsExistsFieldBuff(type) ){
			FieldBuff targetBuff = null;
			foreach( var buff in m_fieldBuffList ){
				if(buff.type == (int)type){
					targetBuff = buff;
					break;
				}
			}
			if(targetBuff == null || targetBuff.effect == null){
				return;
			}
			// Sets the layer on the effect and all its children, after the same first-match search
			// the other chain helpers use.
			Utils.SetLayerChildren(targetBuff.effect, layerName);
		}
	}

	/// <summary>
	/// 2Fチェインスキル効果の座標を設定する
	/// </summary>
	/// <param name="type"></param>
	/// <param name="pos"></param>
	public void SetFieldBuffPositionForChain( FieldBuff.BuffType type , Vector3 pos )
	{
		if(type != FieldBuff.BuffType.ChainProtection
		   && type != FieldBuff.BuffType.ChainStun
		   && type != FieldBuff.BuffType.ChainEnhance){
			return;
		}

		if( IsExistsFieldBuff(type) ){
			FieldBuff targetBuff = null;
			foreach( var buff in m_fieldBuffList ){
				if(buff.type == (int)type){
					targetBuff = buff;
					break;
				}
			}
			if(targetBuff == null || targetBuff.effect == null){
				return;
			}
			// Sets the world position directly, without the anchor or scale handling of the
			// methods above.
			targetBuff.effect.transform.position = pos;
		}
	}
	//<--以上2Fチェイン関連処理--

	/// <summary>
	///	外敵スキルでフィールドにバフセットしたい時
	/// </summary>
	public void SetFieldBuffChainStun( EnemySkillData skillData )
	{
		// An existing chain guard of either kind blocks the stun entirely: the guard effect plays
		// and no ChainStun buff is created.
		bool hasProtection = IsExistsFieldBuff( FieldBuff.BuffType.ChainProtection );
		bool hasAwakeProtection = IsExistsFieldBuff( FieldBuff.BuffType.AwakeChainProtection );
		if( hasProtection || hasAwakeProtection ){
			// チェインプロテクトが有効な場合は、受け流しエフェクトを表示して無効化する
			QuizManager chainQM = EL_Singleton<QuizManager>.GetInstance();
			var effect =PlaySpSkillEffect( "EF_ChainProtection_Guard_iwn355sgif" );
			if(effect != null && chainQM != null){
				effect.transform.position = chainQM.GetChainEffectEmitPosition() ;
			}
			// 覚醒チェインガードの場合、回数を減らす
			if( hasAwakeProtection ){
				// Only the awake guard spends a use. ReduceAwakeChainProtectionCount also does
				// nothing while a normal chain guard is present, so with both active the normal
				// guard absorbs the stun at no cost.
				ReduceAwakeChainProtectionCount(effect);
			}
			return;
		}

		FieldBuff buff 	= new FieldBuff();

		buff.type 		= (int)FieldBuff.BuffType.ChainStun;
		buff.attr 		= -1;
		// The stun length comes from param1, and SetupBuff rejects it if negative.
		buff.turn 		= skillData.param1;

		SetupBuff( buff );
	}

	//スタンが切れるときのエフェクトを出す処理
	private void PlayDestroyChainStunEffect()
	{
		// Spawns the stun end effect at the chain emit position. Without a skill manager or a
		// QuizManager it does nothing.
		BattleSkillManager csm = EL_Singleton<BattleSkillManager>.GetInstance();
		if( csm == null ){ return; }

		QuizManager qm = EL_Singleton<QuizManager>.GetInstance();
		if( qm == null ){ return; }

		//フィールドに置かれたエフェクト(スキル用)
		GameObject eventEffect = csm.SearchESResourceAndInstantiate( "EF_ChainStun_End_v2jsi91b2i" );

		if( eventEffect == null ){ return; }

		eventEffect.transform.position = qm.GetChainEffectEmitPosition();
	}

	/// <summary>
	/// チェインプロテクションを設定する
	/// </summary>
	public void SetChainProtectionOnField( int turn, bool isTurnStartSkipFlagAtOnce = false ){

		// A stun already on the field is removed first, with its end effect and combo colour
		// reset, before the guard is set.
		if( IsExistsFieldBuff( FieldBuff.BuffType.ChainStun ) ){//スタンを解除して上書きするのでスタン解除エフェクトそだす
			DestroyBuff( FieldBuff.BuffType.ChainStun );
			CheckDestroyBuffEffect( FieldBuff.BuffType.ChainStun, true );
		}
		FieldBuff buff 	= new FieldBuff();

		buff.type 		= (int)FieldBuff.BuffType.ChainProtection;
		buff.attr 		= -1;
		buff.turn 		= turn;
		// When true, the guard skips its first TurnStart decrement in UpdateBuffTurn.
		buff.IsTurnStartSkipFlagAtOnce = isTurnStartSkipFlagAtOnce;

		SetupBuff( buff );
	}

	/// <summary>
	/// 覚醒チェインプロテクションセット
	/// </summary>
	/// <param name="awakeCount"></param>
	public void SetAwakeChainProtectionOnField( int awakeCount )
	{
		// チェイン妨害が入っている場合はいったん解除
		if( IsExistsFieldBuff( FieldBuff.BuffType.ChainStun ) ){
			DestroyBuff( FieldBuff.BuffType.ChainStun );
			CheckDestroyBuffEffect( FieldBuff.BuffType.ChainStun, true );
		}

		FieldBuff buff 	= new FieldBuff();

		buff.type 		= (int)FieldBuff.BuffType.AwakeChainProtection;
		buff.attr 		= -1;
		// Only count is set. IsUseCount then stops UpdateBuffTurn from lowering turn until the
		// count is spent.
		buff.count		= awakeCount;

		SetupBuff( buff );
	}

	/// <summary>
	/// チェインエンジェル効果をセットする
	/// </summary>
	public void SetChainEnhanceOnField( int damageValue, int chainValue, int turn, int valueType, int attr )
	{
		// An existing chain enhance is replaced and its Out effect is played.
		if( IsExistsFieldBuff( FieldBuff.BuffType.ChainEnhance ) ){
			DestroyBuff( FieldBuff.BuffType.ChainEnhance );
			CheckDestroyBuffEffect( FieldBuff.BuffType.ChainEnhance, true );
		}
		FieldBuff buff 	= new FieldBuff();

		buff.type 		= (int)FieldBuff.BuffType.ChainEnhance;
		buff.value1 	= damageValue;
		buff.value2 	= chainValue;
		buff.turn 		= turn;
		buff.valueType	= valueType;
		buff.attr		= attr;

		// The boost is requested before the buff is added. If the combo is too short, no boost
		// runs and RequestEffectUseChain sets IsProcessingBuff to false.
		if( RequestEffectUseChain(buff.value2, buff) ){
			// With isSkipTurnCount false, this first boost does not mark cards to skip their
			// attack boost turn count.
			StartCoroutine(AddAttackBoost(buff, 1, false));
		}
		SetupBuff( buff );
	}

	/// <summary>
	/// チェインエンジェルの演出実行
	/// </summary>
	public void PlayChainEnhanceEffect()
	{
		// Runs chain enhance again for an existing buff, this time with isSkipTurnCount true. With
		// no buff, the busy flag is cleared and nothing else happens.
		QuizManager qm = EL_Singleton<QuizManager>.GetInstance();
		FieldBuff buff = GetFieldBuff( FieldBuff.BuffType.ChainEnhance );
		if( buff == null ){
			qm.IsProcessingBuff = false;
			return;
		}
		if( RequestEffectUseChain(buff.value2, buff) ){
			StartCoroutine( AddAttackBoost( buff, 1, true ) );
		}
	}

	/// <summary>
	/// チェイン効果実行を予約して、効果持ちカードが存在していればtrueを
	/// 持っていなければfalseを返す
	/// </summary>
	/// <returns>The effect use chain.</returns>
	/// <param name="numUseChain">使用するチェイン数</param>
	/// <param name="buff">対象のバフ</param>
	private bool RequestEffectUseChain(int numUseChain, FieldBuff buff)
	{
		// value2 is the chain cost, and the request goes ahead only when the current combo is at
		// least that high.
		QuizManager qm = EL_Singleton<QuizManager>.GetInstance();
		bool isCanCombo = (EL_Singleton<QuestManager>.GetInstance().comboNum >= numUseChain);
		if( !isCanCombo ){
			qm.IsProcessingBuff = false;
			return false;
		}
		List<Card> cards = EL_Singleton<DeckManager>.GetInstance().GetCardList();
		List<Card> setCards = new List<Card>();
		for( int i = 0; i < cards.Count; i++ ){
			Card card = cards[ i ];
			if( (int)card.param.currentHp <= 0 ){ continue; }
			// Here attr is a bitmask, and a card passes when bit BasisAttr is set. Example:
			// BasisAttr 2 gives 4; buff.attr 5 (binary 101) & 4 = 4 includes the card, while attr
			// 3 & 4 = 0 excludes it.
			if( (int)Mathf.Pow(2, card.param.BasisAttr) != (buff.attr & (int)Mathf.Pow(2, card.param.BasisAttr)) ){ continue; }
			setCards.Add( card );
		}
		// Returns true even when no card matched, in which case an empty array is passed.
		qm.RequestEffectUseChain(numUseChain, setCards.ToArray());
		return true;
    }

    /// <summary>
    /// チェインエンジェルの攻撃力Up実行処理
    /// </summary>
    /// <param name="buff"></param>
    /// <param name="turn"></param>
    /// <returns></returns>
	private IEnumerator AddAttackBoost(FieldBuff buff, int turn, bool isSkipTurnCount = false)
	{
		//2FチェインスキルのためAtk追加
		yield return new WaitForSeconds(0.6f);

		// Runs 0.6 s after start. SetupSpecialAttackBoost receives buff.attr, value1, valueType,
		// buff.attr again and the turn argument, which both callers here set to 1.
		DeckManager deckMgr =  EL_Singleton<DeckManager>.GetInstance();
		deckMgr.SetupSpecialAttackBoost( buff.attr, buff.value1, buff.valueType, buff.attr, turn, false);

		//追加で攻撃アップを即座に+1するかチェック
		if(isSkipTurnCount){
			//スキルバフ設置者付与カードへ
			List<Card> cards = EL_Singleton<DeckManager>.GetInstance().GetCardList();
			// Uses the same bitmask filter as RequestEffectUseChain, applied only to living cards.
			for( int i = 0; i < cards.Count; i++ ){
				Card card = cards[ i ];
				if( (int)card.param.currentHp <= 0 ){ continue; }
				if( (int)Mathf.Pow(2, card.param.BasisAttr) != (buff.attr & (int)Mathf.Pow(2, card.param.BasisAttr)) ){ continue; }
				card.SetSkipTurnCountBuffType(Card.BuffType.AttackBoost);
			}
		}

		// フィールドバフが終了し再開できるまで待機
		StartCoroutine(Utils.WaitForSecondsCallback(0.65f, () => {
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
		}));
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// バーストアタック効果をセットする
	/// </summary>
	public void SetBurstAttackFieldBuff( int baseAtk, int baseDamage, int maxDamage, int maxChain, int curveExp, int buffPercentage, int buffValue, int valueType, int attr )
	{
		// Replacing a burst attack does not call CheckDestroyBuffEffect, so no end effect plays.
		if( IsExistsFieldBuff( FieldBuff.BuffType.BurstAttack ) ){
			DestroyBuff( FieldBuff.BuffType.BurstAttack );
		}
		FieldBuff buff 	= new FieldBuff();

		buff.type 		= (int)FieldBuff.BuffType.BurstAttack;
		// The damage inputs are passed whole to Card.SpecialSkill_BurstAttack.CalcDamageValue.
		// value4 also serves as the chain cap, and value7 as the extra buff value given to
		// FieldDamage.
		buff.value1 	= baseAtk;
		buff.value2 	= baseDamage;
		buff.value3 	= maxDamage;
		buff.value4 	= maxChain;
		buff.value5 	= curveExp;
		buff.value6 	= buffPercentage;
		buff.value7 	= buffValue;
		// turn 1 together with isEndless true means UpdateBuffTurn never counts this buff down or
		// expires it.
		buff.turn 		= 1;
		buff.isEndless	= true;
		buff.valueType	= valueType;
		buff.attr		= attr;

		SetupBuff( buff );
	}

	/// <summary>
	/// バーストアタックの演出実行
	/// </summary>
	public void PlayBurstAttackEffect()
	{
		// Each guard below ends the step by setting IsProcessingBuff to false, so a missing buff,
		// manager or living enemy does not start the coroutine.
		FieldBuff buff = GetFieldBuff( FieldBuff.BuffType.BurstAttack );
		if( buff == null ){
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
			return;
		}

		// 敵のダメージを設定(リカバリー不能になる敵がいた場合に黒画面になるのを防ぐため演出の前に計算しておく)
		EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();
		if( em == null ){
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
			return;
		}
		Enemy[] enemyList =  em.GetAllEnemy();
		if( 0 >= enemyList.Length ){
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
			return;
		}
		// Enemies with currentHp above zero count as living; with none, nothing more happens.
		var validEnemyCount = 0;
		foreach (var enemy in enemyList) {
			if(enemy.param.currentHp > 0){
				validEnemyCount += 1;
			}
		}
		if(validEnemyCount == 0){
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
			return;
		}
		StartCoroutine(AddDamageBurstAttack(buff));
	}

	/// <summary>
	/// バーストアタック演出の実行
	/// </summary>
	/// <param name="buff"></param>
	/// <returns></returns>
	private IEnumerator AddDamageBurstAttack(FieldBuff buff)
	{
		// If EnemyManager is gone, the coroutine stops without changing IsProcessingBuff.
		EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();
		if( em == null ){
			yield break;
		}

		// 演出に使用するチェイン数を取得する
		int num = EL_Singleton<QuestManager>.GetInstance().comboNum;

		// 追加ダメージのみに使用するバフ値を保持しておく
		int buffValue = buff.value7;

		// 数値と演出に使用するチェイン数を計算
		bool isMax = (num >= buff.value4);
		// The chains used are capped at value4. Example: combo 12 with value4 10 gives isMax true
		// and num 10; combo 7 gives isMax false and num 7.
		num = Mathf.Min( num, buff.value4 );
		int damageValue = Card.SpecialSkill_BurstAttack.CalcDamageValue( buff, num );
		if( num > 0 ){
			// The combo is reset only when at least one chain was used.
			EL_Singleton<QuestManager>.I.ResetComboNum(true);
		}

		// バーストアタックの破棄
		if( IsExistsFieldBuff( FieldBuff.BuffType.BurstAttack ) ){
			// The buff leaves the list before the effects play, but the local reference still
			// holds its values for the damage step.
			DestroyBuff( FieldBuff.BuffType.BurstAttack );
		}

		BattleSkillManager bsm = EL_Singleton<BattleSkillManager>.GetInstance();
		GameObject chainEffect = null;
		GameObject commonEffect = null;
		GameObject atkEffect = null;
		if( bsm != null ){
			bsm.ClearBundleResourceList();
			string assetName = Card.SpecialSkill_BurstAttack.GetAssetBundleName( buff.attr );
			// Loads three bundles: the chain-side set, the common set and the attribute set named
			// by GetAssetBundleName.
			bsm.MakeBundleResourceList( "EF_CH_BurstAttack_Chain_msg582nq5p", false );
			bsm.MakeBundleResourceList( "EF_CH_BurstAttack_dby9ben2ur", false );
			bsm.MakeBundleResourceList( assetName, false );

			// チェイン上のエフェクトの生成
			chainEffect = bsm.SearchAndInstantiate( "Out" );
			if( chainEffect != null && EL_Singleton<QuizManager>.IsValid() ){
				chainEffect.SetActive( true );
				chainEffect.transform.position = EL_Singleton<QuizManager>.GetInstance().GetChainEffectEmitPosition() + BUFF_CHAIN_ENHANCE_OFFSET_POS;
				// Each spawned effect is registered in m_processEffectList so that it is removed
				// before damage.
				m_processEffectList.Add(chainEffect);
			}

			// 共通エフェクトの生成
			commonEffect = bsm.SearchAndInstantiate( "Act" );
			if( commonEffect != null ){
				// 最大チェイン数を超えている場合はMax、そうでない場合はMinを表示する
				string deactivateName = (isMax == true) ? "Min" : "Max";
				// When isMax is true the Min child is hidden so Max shows; otherwise Max is
				// hidden. A missing child is ignored.
				Transform trans = commonEffect.transform.FindChild( deactivateName );
				if( trans != null ){
					trans.gameObject.SetActive( false );
				}
				m_processEffectList.Add(commonEffect);
			}

			// 属性ごとのエフェクトの生成
			if( !string.IsNullOrEmpty(assetName)){
				// With no attribute bundle name there is no attack effect, and the wait below
				// stays at 1.65 s.
				atkEffect = bsm.SearchAndInstantiate( "Atk" );
			}
			// In defender battles the party cards are hidden for the attack effect and shown again
			// once it finishes.
			if( EL_Singleton<GameManager>.GetInstance().IsDefender() ){
				EL_Singleton<QuizManager>.I.HideMemberAll();	// カード非表示（敵の画像をコアキャラが隠さないように）
			}
		}

		// タップ待ち
		{
			//	タップして演出待ち
			float delay = 1.65f;
			if(atkEffect != null){
			    m_processEffectList.Add(atkEffect);
				// エフェクト終了まで待機
				Animator	animator	= atkEffect.GetComponent<Animator>();
				if(animator != null){
					// Update(0) puts the animator into its first state so that state's length can
					// be read; that length replaces the 1.65 s default.
					animator.Update(0);
					delay = animator.GetCurrentAnimatorStateInfo(0).length;
				}

				// The battle camera is switched off. The attack effect's own camera, if it has
				// one, is registered with the deck and the post effects.
				EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.SetActive( false );

				// エフェクト用カメラの対応
				Camera	exCamera	= atkEffect.GetComponentInChildren<Camera>();
				if( exCamera != null ){
					EL_Singleton<DeckManager>.I.SetExternalCamera( exCamera );
					EL_Singleton<PostEffectController>.I.Register( exCamera );
					Utils.DisableCullingMaskForSpecialSkillLayer(exCamera);
				}

				// イベントノティファイの接続をしないとバトルシーンを高速解放時に固まる
				EventNotify[] notifyList = atkEffect.GetComponentsInChildren<EventNotify>();
				if( notifyList != null ){
					for( int i = 0; i < notifyList.Length; ++i ){
						if( notifyList[i] == null ){
							continue;
						}
						// Event notifiers anywhere in the attack effect are attached to this
						// manager's GameObject, so their notifications are sent here.
						notifyList[i].AttachNotifyObject( this.gameObject, false );
					}
				}
			}
			yield return new WaitForSeconds(delay);

			if(atkEffect != null){
				// Undoes the camera switch and shows the battle field again.
				EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.SetActive( true );
				EL_Singleton<DeckManager>.I.ResetExternalCamera();
				if( EL_Singleton<BattleField>.IsValid() ){
					EL_Singleton<BattleField>.I.ShowBattleField();
				}
				if( EL_Singleton<GameManager>.GetInstance().IsDefender() ){
					EL_Singleton<QuizManager>.I.ShowMemberAll();	// カード表示
				}
			}

			//場に発動中のエフェクトを全破棄してから敵にダメージ
			DestroyProcessEffects();
		}

		// 敵にダメージ
		Enemy[] targetList = em.GetAllEnemy();

		// Raid and two-player damage reports are collected separately, and each list is handed to
		// QuizManager after the loop.
		List<RaidDamageInfo> damageList = new List<RaidDamageInfo>();
		List<Coop2PAttackData> coopDamageList = new List<Coop2PAttackData>();
		foreach( Enemy target in targetList ){
			// Dead enemies are skipped here; AddDamageFLDAttack damages every enemy.
			if( target.IsDead() ) continue;

			// Each enemy gets its own factor between 0.9 and 1.1 from UnityEngine.Random; no seed
			// is set here.
			float random = UnityEngine.Random.Range( 0.9f, 1.1f );

			// damageValue comes from the capped chain count and buffValue from value7. The two
			// zero arguments fill the slots that the field attack fills with value3 and value4.
			Enemy.Damage damage = target.FieldDamage( buff.attr, damageValue, buffValue, random, 0, 0, SkillData.Type.BurstAttack );
			if( EL_Singleton<GameManager>.GetInstance().IsDefender() ) {
				var dmgInfo = new RaidDamageInfo();
				dmgInfo.type = (int)RaidDamageInfo.Type.SpecialSkill;
				dmgInfo.attr = damage.attr;
				dmgInfo.damage = damage.val;
				dmgInfo.partsID = target.PartsID;
				dmgInfo.enemyID = target.RaidEnemyCtrl.enemyIndex;
				damageList.Add(dmgInfo);
			}
			if(EL_Singleton<GameManager>.GetInstance().IsCoop2P()) {
				var dmgInfo = Coop2PAttackData.CreateAttackDataFromDamage(damage,
					Coop2PAttackData.Type.SpecialSkill,
					EL_Singleton<EnemyManager>.GetInstance().FindEnemyIndex(target),
					0, target.param.id);
				coopDamageList.Add(dmgInfo);
			}
		}
		if( EL_Singleton<GameManager>.GetInstance().IsDefender() ) {
			EL_Singleton<QuizManager>.GetInstance().OnFinishBurstAttack(damageList);
		}
		if( EL_Singleton<GameManager>.GetInstance().IsCoop2P() ) {
			EL_Singleton<QuizManager>.GetInstance().OnFinishCoop2PBurstAttack(coopDamageList);
		}

		// IsProcessingBuff is set to false 1 s after damage.
		yield return new WaitForSeconds(1f);

		EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;

		yield return new WaitForEndOfFrame();
	}

	// 覚醒チェインガードをリセットして、ターンスタート前に設定する
	public void InitAwakeChainProtection()
	{
		// チェインガード回数を設定
		DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
		// Sums param over every valid awake ChainProtection skill on the full card list. Example:
		// one card with 1 and another with 2 gives 3, so a buff with count 3 is set; a sum of 0
		// sets nothing.
		List<Card> cardList = deckMgr.GetCardListAll();
		int validAwakeChainProtectionCount = 0;
		foreach( Card card in cardList ){
			// 有効な覚醒スキルを取得して計算する
			SkillData [] skillDataList = Utils.GetValidAwakeSkills(card.param);
			foreach( SkillData skillData in skillDataList ){
				if(skillData.type == (int)SkillData.AwakeType.ChainProtection ){
					validAwakeChainProtectionCount += skillData.param;
				}
			}
		}
		if(validAwakeChainProtectionCount > 0){
			SetAwakeChainProtectionOnField(validAwakeChainProtectionCount);
		}
	}

	/// <summary>
	/// チェインガードが発動したタイミングで呼び出して
	/// 覚醒チェインガードが有効になっていれば回数を減らす処理
	/// </summary>
	/// <param name="effectChainGuard"></param>
	public void ReduceAwakeChainProtectionCount(GameObject effectChainGuard)
	{
		// チェインガードフィールドバフが存在している場合は残り回数を減らさない
		bool isExistNormalChainGuard = IsExistsFieldBuff( FieldBuff.BuffType.ChainProtection );
		// While a normal chain guard is present, no awake use is spent.
		if( isExistNormalChainGuard ){ return; }

		// 覚醒チェインガード
		foreach(var fBuff in FieldBuffList){
			FieldBuff.BuffType bType = (FieldBuff.BuffType)fBuff.type;
			// Only a buff with count above zero is spent. The loop breaks after removal because
			// DestroyBuff changes FieldBuffList while foreach is walking it.
			if( bType == FieldBuff.BuffType.AwakeChainProtection && 0 < fBuff.count ){
				fBuff.count--;

				if( effectChainGuard != null ){
					// The count is shown on the guard effect after the decrement. Example: count 2
					// becomes 1 and the popup shows 1.
					CreateCountFont( fBuff, effectChainGuard );
				}
				QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
				// Sets isRemainAwakeChainProtection on the current quest data every time a use is
				// spent.
				questData.isRemainAwakeChainProtection = true;

				if( fBuff.count <= 0 ){
					DestroyBuff( FieldBuff.BuffType.AwakeChainProtection );
					break;
				}
			}
		}
	}

	/// <summary>
	/// FLDAttackの効果をセットする
	/// </summary>
	public void SetFLDAttackEffectOnField( int damageValue, int value, int attr, int turn, int damageUpRate=0, int damageUpValue=0, int postActionType=0, int postActionValue=0, long userCardID=-1)
	{
		// A field attack already on the field is replaced without any end effect.
		if( IsExistsFieldBuff( FieldBuff.BuffType.FLDAttackOnEnemy ) ){
			DestroyBuff( FieldBuff.BuffType.FLDAttackOnEnemy );
		}
		FieldBuff buff 	= new FieldBuff();

		buff.type 		= (int)FieldBuff.BuffType.FLDAttackOnEnemy;
		buff.attr		= attr;
		// value1 is the damage and value2 the second FieldDamage input. value3 and value4 are the
		// damage-up inputs, value5 and value6 the post-action type and amount, and userCardID
		// locates the source card for the post action.
		buff.value1 	= damageValue;
		buff.value2 	= value;
		buff.turn 		= turn;
		buff.value3 	= damageUpRate;
		buff.value4 	= damageUpValue;
		buff.value5 	= postActionType;
		buff.value6 	= postActionValue;
		buff.userCardID	= userCardID;

		SetupBuff( buff );
	}

	/// <summary>
	/// FLDAttack(カード被り)の効果をセットする
	/// </summary>
	public void SetFLDAttackOnDeckField( int damageValue, int valueType, int attr, int turn ,int enemyId)
	{
		if( IsExistsFieldBuff( FieldBuff.BuffType.FLDAttackOnDeck ) ){
			DestroyBuff( FieldBuff.BuffType.FLDAttackOnDeck );
		}
		FieldBuff buff 	= new FieldBuff();

		buff.type 		= (int)FieldBuff.BuffType.FLDAttackOnDeck;
		buff.valueType	= valueType;
		buff.attr		= attr;
		buff.value1 	= damageValue;
		buff.turn 		= turn;
		// value2 holds the enemy id, which AddDamageFLDAttackOnDeck passes as attackEnemyId.
		buff.value2		= enemyId;

		SetupBuff( buff );
	}

	/// <summary>
	/// FLDAttackの演出実行
	/// </summary>
	public void PlayFLDAttackEffect()
	{
		// Each guard in this method ends the step by setting IsProcessingBuff to false before
		// returning.
		BattleSkillManager	bsm		= EL_Singleton<BattleSkillManager>.GetInstance();
		if(bsm==null){
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
			return;
		}
		FieldBuff 			buff	= GetFieldBuff( FieldBuff.BuffType.FLDAttackOnEnemy );
		if( buff == null ){
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
			return;
		}
		EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();
		if( em == null ){
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
			return;
		}
		Enemy[] enemyList =  em.GetAllEnemy();
		if( 0 >= enemyList.Length ){
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
			return;
		}

		var validEnemyCount = 0;
		foreach (var enemy in enemyList) {
			if(enemy.param.currentHp > 0){
				validEnemyCount += 1;
			}
		}

		if(validEnemyCount <= 0){
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
			return;
		}
		bsm.ClearBundleResourceList();
		// The attribute bundle is loaded before both Out objects are looked up. For an attr
		// outside 0 to 4 the bundle name is empty, while the suffix falls back to _Fire.
		bsm.MakeBundleResourceList( GetFLDAttackBuffEffect(buff.attr), false );
		string attrSuffix = GetAttributeSuffix(buff.attr);

		// 演出開始
		{
			//	基本演出
			var		effect	= bsm.SearchAndInstantiate( "EF_CH_FLDAttack_3D_EnemyAll_Out" + attrSuffix );
			if(effect != null){
				effect.SetActive(true);
			}
		}
		{
			//	カメラ演出
			var effect = bsm.SearchAndInstantiate("EF_CH_FLDAttack_3D_Cam_Out" + attrSuffix);
			if( effect != null ){
				// The camera effect's notifications go to BattleSkillManager, not to this manager.
				AttachNotifyObject( effect );
				effect.SetActive( true );
			}

			// Damage is dealt by the coroutine; the FLDAttackOnEnemy buff itself stays in the
			// list.
			StartCoroutine( AddDamageFLDAttack( buff ) );
		}
	}

	//<-- 演出中の振動を見やすくするために、ファンクション抜粋-->
	private IEnumerator AddDamageFLDAttack(FieldBuff buff){

		//2F演出で(フラッシュと振動)敵のダメージと揺れを変えるために振動開始タイミングにあわせなくてはいけない。
		yield return new WaitForSeconds(0.65f);

		// Runs 0.65 s after the effects are spawned.
		EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();
		if( enemyMgr == null ){ yield break; }
		Enemy[] targetList = enemyMgr.GetAllEnemy();

		var deadCount = 0; //攻撃前に死んでいた敵
		for (int i = 0; i < targetList.Length; i++) {
			var target = targetList [i];
			// In defender and two-player battles the seed is set before each enemy from the shared
			// counter, so any client starting from the same seed, for example one restored by
			// OnRaidReconnect, draws the same factors. Example: seed 5 with three enemies uses 5,
			// 6 and 7 and leaves 8.
			if (EL_Singleton<GameManager>.I.IsDefender () || EL_Singleton<GameManager>.I.IsCoop2P()) {
				UnityEngine.Random.seed = this.m_fieldAttackRandomSeed++;
			}

			// Enemies dead before the attack are counted, and FieldDamage is still called on every
			// enemy in the list.
			if(target.IsDead()){
				deadCount++;
			}

			var random = UnityEngine.Random.Range( 0.9f, 1.1f );
			
			target.FieldDamage( buff.attr, buff.value1, buff.value2, random, buff.value3, buff.value4, SkillData.Type.FLDAttack );
		}
		// The post-action inputs and the source card are read now and used in the callback 0.65 s
		// later.
		var postActionType = buff.value5;
		var postActionValue = buff.value6;
		var deckManager = EL_Singleton<DeckManager>.GetInstance();
		var sourceCard = deckManager.SearchByUserCardID(buff.userCardID);
		StartCoroutine(Utils.WaitForSecondsCallback(0.65f, () =>{
			// No post action, a non-positive amount or a source card not found in the deck ends
			// the step at once.
			if ((int)Card.PostActionType.None == postActionType || postActionValue <= 0 || sourceCard == null) {
				EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
				return; //追加効果終了
			} 

			var aliveEnemyCount = 0;
			for (int i = 0; i < targetList.Length; i++) {
				var target = targetList [i];
				// Counts the enemies that are dead after the attack.
				if (target.IsDead()) {
					aliveEnemyCount++;
				}
			}

			// (攻撃で倒した敵の数) = (攻撃後に死んでいる敵の数) - (攻撃前に死んでいた敵の数)
			int num = aliveEnemyCount - deadCount;
			// num is the number of enemies killed by this attack. Example: four enemies, one dead
			// before and three after, gives 2; with an amount of 100, HpRecoverPartyValue passes
			// 200 to RecoverParty.
			if (num <= 0) {
				EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
				return; //追加効果終了
			} 

			DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
			//追加効果
			var type = (Card.PostActionType)postActionType;
			// Post-action types without a case keep a delay of 0, so the flag is set to false on
			// the next wait callback.
			float delay = 0;//カード効果発動終了を待つまでの時間
			switch(type){
			case Card.PostActionType.HpRecoverPartyValue:
				deckMgr.RecoverParty(2, postActionValue * num, 31, true);
				delay = 0.65f;
				break;
			case Card.PostActionType.HpRecoverPartyPercentage:
				deckMgr.RecoverParty(1, postActionValue * num, 31, true);
				delay = 0.65f;
				break;
			case Card.PostActionType.AddChain:
				QuizManager qm = EL_Singleton<QuizManager>.GetInstance();
				// The added chain amount also scales with the number of kills.
				qm.RequestEffectAddChain(postActionValue * num, null);
				delay = 1.2f;
				break;
			}
			// IsProcessingBuff is set to false after the delay chosen for the post action.
			StartCoroutine(Utils.WaitForSecondsCallback(delay, () =>{
				EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
			}));
		}));
		yield return new WaitForEndOfFrame();
	}
	//<-- 演出中の振動を見やすくするために、ファンクション抜粋-->

	/// <summary>
	/// FLDAttackOnDeckの演出実行
	/// </summary>
	public void PlayFLDAttackEffectOnDeck()
	{
		// Each guard in this method ends the step by setting IsProcessingBuff to false before
		// returning.
		BattleSkillManager	bsm		= EL_Singleton<BattleSkillManager>.GetInstance();
		if(bsm==null){
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
			return;
		}
		FieldBuff buff	= GetFieldBuff( FieldBuff.BuffType.FLDAttackOnDeck );
		if( buff == null ){
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
			return;
		}
		EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();
		if( em == null ){
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
			return;
		}

		string attrSuffix = GetAttributeSuffix( buff.attr );
		if( EL_Singleton<DeckManager>.IsValid() ){
			// The damage prefab is loaded from Resources with the attribute suffix and set up on
			// the deck only when a DeckManager exists. The damage coroutine starts either way.
			bsm.SetupEffectOnDeck(  (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/Effect/enemy/EF_EN_FLDAttack_2D_FaceAll_Damage" + attrSuffix ) ), EL_Singleton<DeckManager>.GetInstance());
		}

		StartCoroutine( AddDamageFLDAttackOnDeck( buff ) );
	}

	/// <summary>
	/// Damages the party 0.5 s after the on-deck effect and sets IsProcessingBuff to false 0.65 s
	/// after that. The FLDAttackOnDeck buff stays in the list.
	/// </summary>
	private IEnumerator AddDamageFLDAttackOnDeck( FieldBuff buff )
	{
		yield return new WaitForSeconds(FLDATTACK_ONDECK_WAIT_BEFORE_DAMAGE);

		DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
		if( deckMgr == null ){ yield break; }

		// Iterates over an array copy of the card list, skipping null and dead cards.
		Card[] cardList = deckMgr.GetCardList().ToArray();
		for(int i = 0; i < cardList.Length; i++){
			if(cardList[i]==null){
				continue;
			}
			// 既に死亡していれば何もしない
			if( cardList[ i ].IsDead() ) continue;

			var random = 1f;
			// A valueType of 1 enables the 0.9 to 1.1 random factor; any other value uses exactly
			// 1.
			if(buff.valueType == 1){
				random = UnityEngine.Random.Range( 0.9f, 1.1f );
			}
			// Utils.CalculatePlayerDamage combines value1 with the buff's attribute and the card's
			// attribute.
			int damage = Utils.CalculatePlayerDamage( buff.value1, 1, 0.0f, 0, buff.attr, cardList[i].GetAttr(), random ) ;

			Card.AddDamageParam _param = new Card.AddDamageParam();

			_param.attackerAttr = buff.attr 	;
			_param.attackDamage = damage 		;
			_param.isFixed      = false 		;	// 倍率が掛からないならtrueに
			_param.isSkill      = false 		;
			_param.showDamageFont = true		;
			_param.attackerEnemy = null			;
			_param.isCameraShake= true 			;
			_param.attackEnemyId = buff.value2	;

			// Each card takes non-fixed, non-skill damage with a damage font and camera shake,
			// tagged with the enemy id from value2.
			cardList[ i ].AddDamage( _param );
		}
		StartCoroutine(Utils.WaitForSecondsCallback(0.65f, () => {
			EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
		}));
		yield return new WaitForEndOfFrame();
	}

	//以下UI表示を行うメソッド

	/// <summary>
	/// バフに応じた残りターンとn回発動できるとして現れるフォント表示を生成
	/// </summary>
	/// <param name="buff"></param>
	private void CreateTurnFont(FieldBuff buff,bool isStun = true)
	{
		// With no effect to parent to, no fonts are made; this also covers an effect that failed
		// to load.
		if (buff == null || buff.effect == null)
		{
			return;
		}


		//各フォントカラーを設定する基準
		Color previousColor = BUFF_TURN_DEFAULT_COLOR;
		Color numberColor = BUFF_TURN_DEFAULT_COLOR;

		//設定するパネルの位置や文字の大きさは
		Vector3 previousPos = BUFF_TURN_PREVIOUS_FONT_DEFAULT_POS;
		Vector3 numberPos = BUFF_TURN_NUMBER_FONT_DEFAULT_POS;

		Vector2 previousScale = BUFF_TURN_PREVIOUS_FONT_DEFAULT_SCALE;
		// The defaults apply to ChainProtection and to any type without a case; ChainStun and
		// ChainEnhance swap in other colours.
		Vector2 numberScale = BUFF_TURN_NUMBER_FONT_DEFAULT_SCALE;

		//バフタイプで色違う場合はここで差し替える
		switch( (FieldBuff.BuffType)buff.type ){
		case FieldBuff.BuffType.ChainStun:
			previousColor = BUFF_REMAIN_COLOR;
			numberColor = BUFF_TURN_COLOR;
			break;
		case FieldBuff.BuffType.ChainProtection:
			previousColor = BUFF_TURN_DEFAULT_COLOR;
			numberColor = BUFF_TURN_DEFAULT_COLOR;
			break;
		case FieldBuff.BuffType.ChainEnhance:
			previousColor = BUFF_REMAIN_ENHANCE_COLOR;
			numberColor = BUFF_TURN_ENHANCE_COLOR;
			//座標修正	
			previousPos = previousPos - BUFF_CHAIN_ENHANCE_OFFSET_POS;
			// The ChainEnhance effect is shifted by the offset, so its fonts are moved back by the
			// same amount in local space.
			numberPos = numberPos - BUFF_CHAIN_ENHANCE_OFFSET_POS;
			break;
		}
		UnityEngine.Object original = Resources.Load( ICON_TURN_TEXT_FONT );
		GameObject turnTextObj = (GameObject)Instantiate( original );
		// Two instances of one prefab are made, a label and a number. Each is parented to the
		// effect, so it hides, moves and is destroyed along with it.
		buff.turnFontText = turnTextObj.GetComponent<exSpriteFont>();

		if( buff.turnFontText != null ){
			buff.turnFontText.transform.parent = buff.effect.transform;
			buff.turnFontText.transform.localPosition = previousPos;
			buff.turnFontText.scale = previousScale;
			buff.turnFontText.botColor = previousColor;
			buff.turnFontText.outlineWidth = 2f;
			buff.turnFontText.outlineColor = BUFF_TURN_OUTLINE_COLOR;
			buff.turnFontText.anchor = exPlane.Anchor.MID_CENTER;

			//--文字列設定-->
			switch( (FieldBuff.BuffType)buff.type ){
				case FieldBuff.BuffType.ChainStun:
					buff.turnFontText.text = GameString.GetString("BUFF_TURN_REMAIN_WITH_CHAINSTUN");
					break;
				case FieldBuff.BuffType.ChainProtection:
					buff.turnFontText.text = GameString.GetString("BUFF_TURN_REMAIN_WITH_CHAINPROTECTION");
					break;
				case FieldBuff.BuffType.ChainEnhance:
					buff.turnFontText.text = GameString.GetString("BUFF_TURN_REMAIN_WITH_CHAINENHANCE");
					break;
			}//<--文字列設定--

			// Commit applies the settings before the scale is set to zero for the grow-in tween.
			buff.turnFontText.Commit();
			buff.turnFontText.transform.localScale = new Vector3(0.0f ,0.0f,1f);//大きさ0から拡大表示させる(今回はCommitの後、エフェクト生成と同時に演出を飛ばさないため)
		}

		GameObject turnNumberObj = (GameObject)Instantiate( original );
		buff.turnFontNum = turnNumberObj.GetComponent<exSpriteFont>();

		if( buff.turnFontNum != null ){
			buff.turnFontNum.transform.parent = buff.effect.transform;
			buff.turnFontNum.anchor = exPlane.Anchor.MID_RIGHT;
			buff.turnFontNum.transform.localPosition = numberPos;
			buff.turnFontNum.scale = numberScale;
			buff.turnFontNum.botColor = numberColor;
			buff.turnFontNum.outlineWidth = 2f;
			buff.turnFontNum.outlineColor = BUFF_TURN_OUTLINE_COLOR;
			// The number shows the buff's current turn, and CountDownBuffFontText changes it
			// later.
			buff.turnFontNum.text = buff.turn.ToString();
			buff.turnFontNum.Commit();
			buff.turnFontNum.transform.localScale = new Vector3(0.0f ,0.0f,1f);//大きさ0から拡大表示させる(今回はCommitの後、エフェクト生成と同時に演出を飛ばさないため)
		}
		// Both fonts join the blink groups, and DestroyBuff removes them again.
		m_turnFontTextBlink.Add(buff.turnFontText, TURN_FONT_BLINK_TIME ,BLINK_ALPHA_OFFSET );
		m_turnFontNumBlink.Add(buff.turnFontNum, TURN_FONT_BLINK_TIME ,BLINK_ALPHA_OFFSET );

		// If the text blink is already playing, the grow-in takes 0 s and the fonts appear at full
		// size; otherwise they grow over 0.5 s.
		float time = m_turnFontTextBlink.isPlaying ? 0.0f : 0.5f;
		iTween.ScaleTo( buff.turnFontText.gameObject,
					   iTween.Hash(
						   "x", 1, "y", 1,
						   "time", time,
						   "easetype", iTween.EaseType.easeOutQuad	
					   ) );

		iTween.ScaleTo( buff.turnFontNum.gameObject,
					   iTween.Hash(
						   "x", 1, "y", 1,
						   "time", time,
						   "easetype", iTween.EaseType.easeOutQuad
					   ) );


	}

	/// <summary>
	/// ガードチェイン演出用の残りm回表示と、n回伸びた後ターンフォント
	/// バフ一覧から削除して消す
	/// </summary>
	/// <param name="buff"></param>
	/// <param name="effectChainGuard">親となるエフェクト</param>
	public void CreateCountFont( FieldBuff buff, GameObject effectChainGuard )
	{
		// Shows a short popup of the awake guard's remaining count on the guard effect. The popup
		// fonts replace the references held in turnFontText and turnFontNum.
		if( effectChainGuard == null )
		{
			return;
		}
		//以下ガードチェイン用フォント表示処理 -->

		m_turnFontTextBlink.SetActive(false);
		// Both blink groups are paused during the popup, and OnCompleteTurnCount turns them back
		// on.
		m_turnFontNumBlink.SetActive(false);

		//各フォントカラーを設定する基準
		Color previousColor = BUFF_TURN_DEFAULT_COLOR;
		Color numberColor = BUFF_TURN_DEFAULT_COLOR;

		//設定するパネルの位置や文字の大きさは
		Vector3 previousPos = BUFF_TURN_PREVIOUS_FONT_CENTER_POS;
		// Uses the centre positions and the smaller number scale meant for this popup.
		Vector3 numberPos = BUFF_TURN_NUMBER_FONT_CENTER_POS;

		Vector2 previousScale = BUFF_TURN_PREVIOUS_FONT_DEFAULT_SCALE;
		Vector2 numberScale = BUFF_TURN_NUMBER_FONT_AWAKE_CHAIN_PROTECTION_SCALE;

		//表示用Exスプライトテキスト生成
		UnityEngine.Object original = Resources.Load( ICON_TURN_TEXT_FONT );
		GameObject turnTextObj = (GameObject)Instantiate( original );
		buff.turnFontText = turnTextObj.GetComponent<exSpriteFont>();

		if( buff.turnFontText != null ){
			buff.turnFontText.transform.parent = effectChainGuard.transform;
			buff.turnFontText.transform.localPosition = previousPos;
			buff.turnFontText.scale = previousScale;
			buff.turnFontText.botColor = previousColor;
			buff.turnFontText.outlineWidth = 2f;
			buff.turnFontText.outlineColor = BUFF_TURN_OUTLINE_COLOR;

			//--文字列設定-->
			buff.turnFontText.text = GameString.GetString("BUFF_TURN_REMAIN");//残り・・・
			//<--以上文字列設定--

			buff.turnFontText.Commit();
			buff.turnFontText.transform.localScale = new Vector3(0.0f ,0.0f,1f);//大きさ0から拡大表示させる(今回はCommitの後、エフェクト生成と同時に演出を飛ばさないため)
		}

		GameObject turnNumberObj = (GameObject)Instantiate( original );
		buff.turnFontNum = turnNumberObj.GetComponent<exSpriteFont>();

		if( buff.turnFontNum != null ){
			buff.turnFontNum.transform.parent = effectChainGuard.transform;
			buff.turnFontNum.anchor = exPlane.Anchor.MID_RIGHT;
			buff.turnFontNum.transform.localPosition = numberPos;
			buff.turnFontNum.scale = numberScale;
			buff.turnFontNum.botColor = numberColor;
			buff.turnFontNum.outlineWidth = 2f;
			buff.turnFontNum.outlineColor = BUFF_TURN_OUTLINE_COLOR;
			// Shows count, not turn.
			buff.turnFontNum.text = buff.count.ToString();
			buff.turnFontNum.Commit();
			buff.turnFontNum.transform.localScale = new Vector3(0.0f ,0.0f,1f);//大きさ0から拡大表示させる(今回はCommitの後、エフェクト生成と同時に演出を飛ばさないため)
		}
		//<--以上ガードチェイン用フォント表示処理--

		float scaleFadeintime = 0.5f;
		// Timeline: the fonts grow to full size over 0.5 s and hold; from 1.6 s they shrink to
		// zero over 0.4 s, ending at 2.0 s.
		float fadeOutTime = 0.4f;
		float waitOutTime = 1.6f;
		iTween.ScaleTo( buff.turnFontText.gameObject,
		               iTween.Hash(
		               	"x", 1, "y", 1,
		               	"time", scaleFadeintime,
		               	"easetype", iTween.EaseType.easeOutQuad
		               ) );
		
		iTween.ScaleTo( buff.turnFontNum.gameObject,
		               iTween.Hash(
		               	"x", 1, "y", 1,
		               	"time", scaleFadeintime,
		               	"easetype", iTween.EaseType.easeOutQuad
		               ) );

		iTween.ScaleTo( buff.turnFontText.gameObject,
		               iTween.Hash(
		               	"x", 0, "y", 0,
		               	"time", fadeOutTime,
		               	"delay", waitOutTime,
		               	"easetype", iTween.EaseType.easeInQuad
		               ) );

		// Only the number's shrink tween has a completion callback, so blinking resumes once, when
		// the popup ends.
		iTween.ScaleTo( buff.turnFontNum.gameObject,
		               iTween.Hash(
		               	"x", 0, "y", 0,
		               	"time", fadeOutTime,
		               	"delay", waitOutTime,
		               	"easetype", iTween.EaseType.easeInQuad,
		               	"oncomplete", "OnCompleteTurnCount",
		               	"oncompletetarget", gameObject
		               ) );
	}
	/// <summary>
	/// 消えるタイミングで指定するブリンク処理
	/// </summary>
	private void OnCompleteTurnCount()
	{
		// Resumes both blink groups that CreateCountFont paused.
		m_turnFontTextBlink.SetActive(true);
		m_turnFontNumBlink.SetActive(true);
	}

	/// <summary>
	/// ターン経過で変数は変わるので表示も変更する
	/// </summary>
	/// <param name="buff"></param>
	private void CountDownBuffFontText( FieldBuff buff ){
		// Does nothing for a buff that lacks either font, such as one whose fonts were never
		// created.
		if( null == buff || buff.turnFontNum == null || buff.turnFontText == null)
		{
			return;
		}
		// Compares the text on screen with the new turn so the pop animation runs only on a real
		// change. Example: text 3 with turn 2 updates to 2 and pops; text 2 with turn 2 returns.
		string previousStr = buff.turnFontNum.text;
		var currentCnt = buff.turn;
		string currentStr = currentCnt.ToString();

		//1つ前の秒数表示と同じであれば、拡大縮小アニメーションは中止
		if( string.Compare(previousStr, currentStr) == 0 ){
			return;
		}

		buff.turnFontNum.text = currentStr;
		// Next, the number scales to 2 over 0.2 s, and OnCompCount, which receives the buff
		// through oncompleteparams, scales it back.
		buff.turnFontNum.Commit();
		//なだらかに大きくなって、戻る感じ
		iTween.ScaleTo( buff.turnFontNum.gameObject,
					   iTween.Hash(
						   "x", 2, "y", 2,	
						   "time", 0.2f,
						   "islocal", true,
						   "easetype", iTween.EaseType.easeOutQuad,
						   "oncomplete", "OnCompCount",
						   "oncompletetarget", gameObject,
					       "oncompleteparams", buff
					   ) );
	}					
	
	/// <summary>
	/// 残りターン数変更演出終了時の処理部
	/// </summary>
	/// <param name="buff"></param>
	private void OnCompCount( FieldBuff buff )
	{
		// Second half of the pop, returning the number to scale 1 over 0.4 s.
		iTween.ScaleTo( buff.turnFontNum.gameObject,
					   iTween.Hash(
						   "x", 1, "y", 1,	
						   "time", 0.4f,
						   "islocal", true,
						   "easetype", iTween.EaseType.easeInQuad
					   ) );
		
	}

	//<--以上UI表示を行うメソッド


	private string GetFLDAttackBuffEffect( int targetAttr )
	{
		// Maps attr 0 to 4 to a field attack bundle name; any other value returns an empty name.
		string effectName = string.Empty;
		if( targetAttr == 0 ){
			effectName = "EF_CH_FLDAttack_Fire_g8kmhj7i9l";
		}
		else if( targetAttr == 1 ){
			effectName = "EF_CH_FLDAttack_Water_7kzvrp04ug";
		}
		else if( targetAttr == 2 ){
			effectName = "EF_CH_FLDAttack_Thunder_1tbtuudacm";
		}
		else if( targetAttr == 3 ){
			effectName = "EF_CH_FLDAttack_Dark_7ylk6rxomw";
		}
		else if( targetAttr == 4 ){
			effectName = "EF_CH_FLDAttack_Light_lmpccriz7p";
		}
		return effectName;
	}

	/// <summary>
	/// Uses the same 0 to 4 mapping for a name suffix, but out-of-range values fall back to _Fire,
	/// so prefab names always get a suffix.
	/// </summary>
	private string GetAttributeSuffix( int targetAttr )
	{
		string attrSuffix = string.Empty;

		switch(targetAttr){
		case 0:
			attrSuffix = "_Fire";
			break;
		case 1:
			attrSuffix = "_Water";
			break;
		case 2:
			attrSuffix = "_Thunder";
			break;
		case 3:
			attrSuffix = "_Dark";
			break;
		case 4:
			attrSuffix = "_Light";
			break;
		default:
			attrSuffix = "_Fire";
			break;
		}

		return attrSuffix;
	}

	// イベント通知先をスキルマネージャに設定する
	private void AttachNotifyObject( GameObject obj )
	{
		// Attaches only the notifiers on the object itself, not on its children, to the
		// BattleSkillManager object.
		if( obj == null ){ return; }
		EventNotify[] notifyArray = obj.GetComponents<EventNotify>();
		if( notifyArray == null ){ return; }
		for( int i = 0, iMax = notifyArray.Length; i < iMax; ++i ){
			EventNotify notify = notifyArray[ i ];
			if( notify != null ){
				notify.AttachNotifyObject( EL_Singleton<BattleSkillManager>.GetInstance().gameObject, false );
			}
		}
	}


	//! フィールドアタックのダメージ計算で使う乱数生成のシードを取得・設定する.
	public int FieldAttackRandomSeed {
		// Exposes the seed that AddDamageFLDAttack advances, so callers can read it or set it.
		get { return this.m_fieldAttackRandomSeed; }
		set { this.m_fieldAttackRandomSeed = value; }
	}

	#region Raid Reconnect Processing

	/// <summary>
	/// フィールドバフ状態をレイドのリコネクトデータでセットしなおす.
	/// </summary>
	/// <param name="syncFieldBuffData">リコネクトデータのフィールドバフ部分.</param>
	public void OnRaidReconnect(RaidReconnectSyncData.RaidSyncFieldBuffData syncFieldBuffData )
	{
		// Null data changes nothing.
		if (null == syncFieldBuffData) {
			return;
		}

		// 破棄
		if (IsExistsFieldBuff (FieldBuff.BuffType.FLDAttackOnEnemy)) {
			// The current field attack is dropped first; other buffs in the list are kept.
			DestroyBuff (FieldBuff.BuffType.FLDAttackOnEnemy);
		}

		// 情報復元
		this.m_fieldAttackRandomSeed = syncFieldBuffData.attackRandomSeed;
		// The seed is restored before buffs are re-created. Only FLDAttackOnEnemy entries are
		// restored, and if there are several, each replaces the one before, leaving the last.
		List<FieldBuff> buffList = syncFieldBuffData.fieldBuffList;
		if ((null != buffList) && (buffList.Count > 0)) {
			foreach (var buff in buffList) {
				FieldBuff.BuffType buffType = (FieldBuff.BuffType)buff.type;
				if (buffType == FieldBuff.BuffType.FLDAttackOnEnemy) {
					this.SetFLDAttackEffectOnField(buff.value1, buff.value2, buff.attr, buff.turn, buff.value3, buff.value4, buff.value5, buff.value6, buff.userCardID);
				}
			}
		}
	}

	/// <summary>
	/// フィールドバフの情報をレイドのリコネクトデータを作成する.
	/// </summary>
	/// <returns>リコネクトデータ.</returns>
	public RaidReconnectSyncData.RaidSyncFieldBuffData MakeSyncData()
	{
		// Exports the seed and every buff except the burst attack.
		RaidReconnectSyncData.RaidSyncFieldBuffData syncFieldBuffData = new RaidReconnectSyncData.RaidSyncFieldBuffData();
		syncFieldBuffData.attackRandomSeed = this.m_fieldAttackRandomSeed;

		List<FieldBuff> buffList = new List<FieldBuff> ();
		for ( int i = 0; i < this.m_fieldBuffList.Count; ++i ) {
			FieldBuff buff = this.m_fieldBuffList [i];
			if (buff.type == (int)FieldBuff.BuffType.BurstAttack) {	// バーストアタックはリコネクト復帰時に消してよい(演出DLでうまく表示が出せないので)
				continue;
			}
			buffList.Add (buff);
		}
		syncFieldBuffData.fieldBuffList = buffList;

		return syncFieldBuffData;
	}

	#endregion

	/// <summary>
	/// 協力プレイのリコネクトデータを作成する
	/// </summary>
	public Coop2PReconnectSyncData.Coop2PSyncFieldBuffData MakeCoop2PSyncData()
	{
		// Same as MakeSyncData, but without the burst attack exclusion.
		var syncFieldBuffData = new Coop2PReconnectSyncData.Coop2PSyncFieldBuffData();
		syncFieldBuffData.attackRandomSeed = this.m_fieldAttackRandomSeed;

		List<FieldBuff> buffList = new List<FieldBuff> ();
		foreach (var buff in m_fieldBuffList) {
			buffList.Add (buff);
		}
		syncFieldBuffData.fieldBuffList = buffList;

		return syncFieldBuffData;
	}

	/// <summary>
	/// 演出から送られてくるイベント文字列を処理する
	/// </summary>
	/// <param name="value">スクリプト文字列</param>
	private void OnRecvValueString( string value )
	{
		// Commands are separated by '|' and chosen by prefix; unknown commands are ignored.
		if( string.IsNullOrEmpty( value ) ){ return; }
		
		string[] array = value.Split( '|' );
		
		foreach( string scriptText in array ){
			if( scriptText.IndexOf( "BGCOLOR" ) == 0 ){ // 背景色のイベント
				EventFuncBgColor( scriptText );
			}
			else if( scriptText.IndexOf( "HIDEFIELD" ) == 0 ){ // 戦闘フィールドを非表示にする演出
				EventFuncHideBattleField( scriptText );
			}
		}
	}

	// 戦闘フィールドを非表示にする演出
	private void EventFuncHideBattleField( string scriptText )
	{
		// Does nothing when no BattleField instance is valid.
		if( !EL_Singleton<BattleField>.IsValid() ){ return; }

		EL_Singleton<BattleField>.I.HideBattleField();
	}

	// 背景色演出
	private void EventFuncBgColor( string scriptText )
	{
		// Needs at least seven '-' separated parts: the name, three times and three colour
		// channels. Times are divided by 30 and channels by 255. Example: BGCOLOR-15-30-15-255-0-0
		// fades to red in 0.5 s, holds for 1 s and fades back in 0.5 s. float.Parse throws on a
		// part that is not a number.
		string[] array = scriptText.Split( '-' );
		if( array.Length < 7 ){ return; }

		float timeIn		= float.Parse( array[ 1 ] ) / 30f ;
		float timeWait		= float.Parse( array[ 2 ] ) / 30f ;
		float timeOut		= float.Parse( array[ 3 ] ) / 30f ;
		Color color			= Color.black;
		color.r				= float.Parse( array[ 4 ] ) / 255f;
		color.g				= float.Parse( array[ 5 ] ) / 255f;
		color.b				= float.Parse( array[ 6 ] ) / 255f;

		// 現在のカラーに変更
		GameManager gm = EL_Singleton<GameManager>.GetInstance();

		// 入る演出
		Hashtable args = iTween.Hash( "from", gm.defaultMulBGColor, "to", color, "time", timeIn, "onupdate", "OnUpdateSendMulBGColor", "absoluteapply", true );
		// Tweens from the default multiply colour to the target colour, and OnUpdateSendMulBGColor
		// receives each value.
		iTween.ValueTo( gameObject, args );

		// 出る演出
		args = iTween.Hash( "from", color, "to", gm.defaultMulBGColor, "delay", (timeWait+timeIn), "time", timeOut, "onupdate", "OnUpdateSendMulBGColor", "absoluteapply", true );
		// The return tween waits timeIn plus timeWait, 1.5 s in the example, before fading back to
		// the default.
		iTween.ValueTo( gameObject, args );
	}

	// バトルシーンにカラーを設定する
	private void OnUpdateSendMulBGColor( Color col )
	{
		// バトルシーンに設定
		GameManager gm		= EL_Singleton<GameManager>.GetInstance();
		// Writes the tweened colour to GameManager.mulBGColor on every tween update.
		gm.mulBGColor		= col;
	}
}
