/*
 * Nested special-skill classes of Card that stage battle special moves: a charge-and-delay skill,
 * a copy action, a damage-accumulation attack, a death-warrant attack, and the pre-calculation
 * step of a deck-attribute attack. Each class overrides hooks of its base skill class, such as
 * SetupAction, Action, Update, Initialize, PreCalculate or the accumulation callbacks. The
 * charge-and-delay skill applies its game effects at the start of a coroutine, then times camera,
 * sound and background changes with waits. The death warrant instead queues timed SpCommand
 * entries into m_commandList. The copy action records the player's last special skill, plays a
 * timed intro and then calls SetupSpecialSkill on its own card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// カードクラス
/// </summary>
public partial class Card : Character
{
	// =========================================
	// クラス定義
	// =========================================

	/// <summary>
	/// 必殺技、チャージ＆ディレイ
	/// </summary>
	private partial class SpecialSkill_ChargeAndDelay : SpecialSkill_Base
	{
		/// <summary>
		/// チャージ＆ディレイ用のセットアップ
		/// </summary>
		protected void SetupDelay()
		{
			// Targets are captured here, when the camera move starts, and OnActionDelay later
			// reads this same _targetList.
			_targetList = CreateEnemyStatusTargetList();
			float time = 1.25f;
			iTween.EaseType easetype = iTween.EaseType.easeInOutExpo;
			EnemyManager enemyMgr = EL_Singleton< EnemyManager >.I;
			// Default camera pose; when the enemy layout is the extension layout, the camera uses
			// a farther position instead.
			Vector3 pos = new Vector3( 5.3f, 2.0f, -7.46f );
			if( enemyMgr.IsExtensionEnemy() ) {
				pos = new Vector3( 8.41f, 1.95f, -12.41f );
			}
			// Move and rotate share the same 1.25 s duration and ease, so the camera reaches its
			// position and its angle together.
			iTween.MoveTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("position", pos, "time", time, "easetype", easetype));
			iTween.RotateTo(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("rotation", new Vector3(359.5f, 327.9f, 0f), "time", time, "easetype", easetype));
		}

		/// <summary>
		/// Actionのセットアップ
		/// </summary>
		protected override void SetupAction()
		{
			// SetupDelay both captures the targets and starts the 1.25 s camera tween, so the 2 s
			// counter below leaves some slack after the tween ends.
			SetupDelay();
			_counter = 2f;// カメラが寄るまで時間を稼ぐ
		}

		/// <summary>
		/// 実行処理
		/// </summary>
		protected override bool Action()
		{	
			// m_isAlreadyAction makes this a one-shot action. The first call hands control to the
			// card's OnYieldActionInCard and sets the counter to 4.66. Every later call returns
			// true immediately. Both paths return true.
			if(m_isAlreadyAction)
			{
				// 実行終了処理
				return true;
			}
			this._card.OnYieldActionInCard();
			_counter = 4.66f;
			m_isAlreadyAction = true;
			return true;
		}

		/// <summary>
		/// 別枠ディレイ処理
		/// </summary>
		public override IEnumerator OnYieldAction()
		{
			// The delay and charge are applied before any visual is created, so game state changes
			// at once. The yield then lets one frame pass before the effects are built.
			OnActionDelay();
			OnActionCharge();
			yield return null;

			// カメラエフェクト
			GameObject obj = (GameObject)Object.Instantiate(m_CacheCameraEffects[0]);
			Transform battleCameraTransform = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform;
			obj.transform.parent = battleCameraTransform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.rotation = battleCameraTransform.rotation;
			obj.SetActive(false);
			yield return null;

			// The remaining cached effects go under that root with worldPositionStays false, so
			// they keep their prefab-local offsets relative to the camera. Only one is
			// instantiated per frame.
			for(int cnt=1; cnt < m_CacheCameraEffects.Length; ++cnt)
			{
				GameObject work = (GameObject)Object.Instantiate(m_CacheCameraEffects[cnt]);
				work.transform.SetParent(obj.transform, false);
				yield return null;
			}
			// SE
			if(EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Raid_146) == false)
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Raid_146 );
			}
			// 背景色変更
			BGColorTweener tweener = EL_Singleton<BGColorTweener>.GetInstance();
			// If the tweener is null, both background color steps are skipped but every wait still
			// runs, so the timing is unchanged.
			if( tweener != null )
			{
				tweener.TweenMulBGColorFromDefault( new Color( 0f, 0f, 0f ), DEFAULT_RETURN_WAIT_TIME, 0f );
			}
			// The wait matches the darkening tween's duration, so the camera effect turns on once
			// the background is black.
			yield return new WaitForSeconds(DEFAULT_RETURN_WAIT_TIME);

			// カメラエフェクトを有効化
			obj.SetActive(true);
			// 決まった絵を消す
			EL_Singleton<BattleField>.GetInstance().HideBattleField();
			// The battlefield stays hidden for 2.3 s before the energy sound, then for another
			// 2.06 s before it is shown again.
			yield return new WaitForSeconds( 2.3f );

			// 砲台
			if(EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Gacha10Len_Energy) == false)
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha10Len_Energy);
			}
			yield return new WaitForSeconds(2.06f);

			// 戻す
			EL_Singleton<BattleField>.GetInstance().ShowBattleField();
			// 背景色戻し
			if( tweener != null )
			{
				// The restore tween uses the same duration as the darkening tween.
				tweener.TweenMulBGColorToDefault( new Color( 1f, 1f, 1f ), DEFAULT_RETURN_WAIT_TIME, 0f );
			}
			
			yield return new WaitForSeconds(0.2f);
			// After the first frames, the coroutine runs for DEFAULT_RETURN_WAIT_TIME + 2.3 + 2.06
			// + 0.2 seconds before DeckManager.SetupLegendMode, which is its final step.
			EL_Singleton<DeckManager>.I.SetupLegendMode();
			// END。
		}

		/// <summary>
		/// ディレイ処理
		/// </summary>
		protected void OnActionDelay()
		{
			// baseCnt picks both the chain rotation and the energy prefab index, and addCnt is the
			// step per target. One enemy: baseCnt 1, rotation -40*(1-1)=0°, energy index 1. Two
			// enemies: baseCnt 0 then 2, rotations 40° and -40°, indices 0 and 2. Three enemies:
			// 0, 1, 2, rotations 40°, 0°, -40°.
			int enemyCount = _targetList.Count;
			int baseCnt = 0;
			int addCnt = 0;
			if(enemyCount == 1)
			{
				baseCnt = 1;
				addCnt = 0;
			}
			else
			if(enemyCount == 2)
			{
				baseCnt = 0;
				addCnt = 2;
			}
			else
			{
				baseCnt = 0;
				addCnt = 1;
			}

			foreach(Enemy target in _targetList)
			{
				// TempValue carries SSParam into SetSlowly. It is reset to 0 only when the delay
				// lands, so an already-slowed target keeps SSParam in TempValue.
				target.TempValue = SSParam;
				// 効果発生
				GameObject chainObj = (GameObject)Object.Instantiate(m_CacheChainEffect);
				chainObj.transform.parent = target.transform;
				chainObj.transform.localPosition = new Vector3( 0f, 0f, -0.4f );
				chainObj.transform.localRotation = Quaternion.Euler( new Vector3( 0f, -40f * (baseCnt - 1 ), 0f ) );

				// エナジー
				GameObject eObj = (GameObject)Object.Instantiate( m_CacheEnergyEffects[baseCnt] );
				eObj.transform.parent = target.transform;
				eObj.transform.localPosition = new Vector3( 0f, 0f, -0.4f );

				// 効果が入った
				if( !target.IsAbnormalStatus( Enemy.Status.Slowly ) )
				{
					// ディレイエフェクト
					GameObject dObj = (GameObject)Object.Instantiate( m_CacheDelayEffect );
					// This block runs only for targets not already Slowly: delay effect, slowdown,
					// shake and counter check. Targets that are already slowed still get the chain
					// and energy effects created above.
					dObj.transform.parent = target.transform;
					dObj.transform.localPosition = new Vector3( 0f, 0f, -0.4f );
					GameManager gameMgr = EL_Singleton< GameManager >.I;
					if( gameMgr.IsDefender() || gameMgr.IsSingle3dBattle() ) {
						// In defender or single 3D battles, the child found by this name path is
						// turned off inside the delay effect.
						dObj.transform.FindChild( "EF_DelayHaste_3D_DelayLight" ).gameObject.SetActive( false );
					}
					target.SetSlowly( target.TempValue );
					// The attack turn sprite is refreshed right after SetSlowly so the displayed
					// turn reflects the new slowdown.
					target.RefreshAttackTurnSpr();
					target.TempValue = 0;
					iTween.ShakePosition( target.gameObject, iTween.Hash( "x", 0.25f, "time", 0.5f ) );

					// ディレイスキル発動時カウンター
					target.CheckSkillCounter( _card, SkillData.Type.Slowly );
				}
				// The step advances for every target, slowed or not, so rotation and prefab index
				// depend only on the target's position in the list.
				baseCnt += addCnt;
			}
		}

		/// <summary>
		/// チャージ処理
		/// </summary>
		protected void OnActionCharge()
		{
			// The attribute bit and the SSParam2 turn count go to DeckManager for the deck-wide
			// charge. SSParam3 == 1 additionally charges this card itself.
			int attrBit = MakeAttributeBit();
			int ssTurn = SSParam2;
			bool isIconReset = SSParam3 == 1;
			DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
			deckMgr.SetupSpecialChargeAndDelay( _card, ssTurn, attrBit );
			
			// The isSkillCharged check means AddSSTurn and the skill effect run at most once. A
			// card that is already charged is left as it is.
			if( isIconReset && _card.param.isSkillCharged == false )
			{
				_card.AddSSTurn( ssTurn );
				_card.SetSpecialSkillEffect();
				_card.param.isSkillCharged = true;
			}
		}
	}
	/// <summary>
	/// 必殺技、コピーアクション
	/// </summary>
	private class SpecialSkill_CopyAction : SpecialSkill_Base
	{
		/// <summary>処理の流れを表すenum</summary>
		private enum UpdateState
		{
			/// <summary>
			/// Update moves Effect → Skill → End. End has no case in the switch, so Update does
			/// nothing once it is reached.
			/// </summary>
			Effect,	// 演出制御段階
			Skill,	// カードの技を発動させる
			End,	// 技発動を終えた
		};

		/// <summary>
		/// FINISH_TIME seeds m_finishTimer. The SE start times are compared against
		/// m_sePlayCounter, counted from the first Effect update.
		/// </summary>
		public const float FINISH_TIME = 2.3f;					// 演出終了時間
		public const float INVOKE_SE_START_TIME = 0.0f;			// コピー炸裂SEを再生開始する時間
		public const float SCREEN_SE_START_TIME = 0.5f;			// カード画面SEを再生開始する時間
		public const float CARD_PUT_SE_START_TIME = 1.35f;		// カードが突き刺さる前に鳴らす再生開始する時間
		public const string EFFECT_CARD_OBJECT_NAME = "chara_card_Screen";									// カードテクスチャを貼り付けるエフェクト内Mesh名
		public const string EFFECT_PREFAB_ROOT_PATH = "Prefabs/Battle/Effect/";								// Effectプレハブパスに必要なルート
		public const string EFFECT_PREFAB_PLAYER_PATH = EFFECT_PREFAB_ROOT_PATH + "EffectCopyActPlayer";	// プレイヤー側表現Effectプレハブパス
		public const string EFFECT_PREFAB_TARGET_PATH = EFFECT_PREFAB_ROOT_PATH + "EffectCopyActTarget";	// ターゲット側表現Effectプレハブパス
		public const string EFFECT_PREFAB_SCREEN_PATH = EFFECT_PREFAB_ROOT_PATH + "EffectCopyActScreen";	// 画面表現Effectプレハブパス

		private float m_finishTimer;										// 演出終了時間を計算するだけのタイマー
		private float m_sePlayCounter;										// 音再生タイミングに必要なタイマー
		private UpdateState m_state;										// 処理の流れを表すステータス変数
		private bool m_isPlayedInvokeSE;									// コピー炸裂SEを再生済みか
		private bool m_isPlayedScreenSE;									// カード画面SEを再生済みか
		private bool m_isPlayedCardPutSE;									// カードが突き刺さるSEを再生済みか

		//=========================================================================
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SpecialSkill_CopyAction( Card card, bool isSkip = false )
			: base( card )
		{
		    // 使うマネージャのインスタンス取得
			PlayersStatus ps = EL_Singleton<PlayersStatus>.GetInstance();
			DeckManager dm = EL_Singleton<DeckManager>.GetInstance();
			QuestManager qm = EL_Singleton<QuestManager>.GetInstance();
			// The last executed special skill comes from PlayersStatus. Its user card id locates
			// the copied card, and the id, skill type, battle round and current turn are saved on
			// this card's param before any effect is built.
			Card targetCard = dm.SearchByUserCardID( ps.GetLastExecSpSkillUserCardID() );
			card.param.SaveCopyActionInfo( ps.GetLastExecSpSkillID(), ps.GetLastExecSpSkillUserCardID(), ps.GetLastExecSpSkillType(), qm.GetBattleRound(), qm.currentBattleTurn );
			// With isSkip, no effect objects are created and the state jumps to Skill below, so
			// the next Update calls SetupSpecialSkill without the intro.
			if( !isSkip )
			{
				CreateEffect( targetCard );
			}
			// The switch reads this card's own spSkillData type, not the copied card's. Types not
			// listed get no extra preparation.
			SkillData skillData = card.param.spSkillData;
			SkillData.Type cardSkillType = (SkillData.Type)skillData.type;

			// コピースキル技毎の引数をセットする
			switch( cardSkillType )
			{
				case SkillData.Type.GrowAttack:	// グロアタ
					PrepareCopyGrowAttack( targetCard.param );
					break;
				case SkillData.Type.QuizAttack:	// デキタ
				case SkillData.Type.QuizMeteor:	// デキタメテオ
					PrepareCopyQuizAttack();
					break;
				case SkillData.Type.TwoAttrMeteor:	// DBメテオ
				case SkillData.Type.SplitAttack:	// スプリットチャレンジ
				case SkillData.Type.UnifiedAttack:	// ユーチャレンジ
					PrepareCopyTwoAttrMeteor( skillData );
					break;
			}
			m_finishTimer = FINISH_TIME;
			if( isSkip )
			{
				this.m_state = UpdateState.Skill;
			}
		}



		/// <summary>
		/// 演出をロードし生成する。
		/// </summary>
		private void CreateEffect( Card targetCard )
		{
			// 画面用演出の作製
			{
				Texture2D cardTexture = targetCard.param.bigTexture;
				// The screen effect is loaded from Resources and parented to the GUI controller.
				// It is placed 150 units along Vector3.back in that local space.
				GameObject effObj = (GameObject)Object.Instantiate( Resources.Load( EFFECT_PREFAB_SCREEN_PATH ) );
				Transform effTransform = effObj.transform;
				effTransform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().transform;
				effTransform.localPosition = Vector3.back * 150f;

				// カードを演出に貼り付ける
				Transform objCardTransform = effObj.transform.FindChild( EFFECT_CARD_OBJECT_NAME );
				// Both the child mesh and a renderer with at least one material are required. If
				// either is missing, the screen effect simply shows no card picture.
				if( objCardTransform != null )
				{
					GameObject objCard = objCardTransform.gameObject;
					Renderer objCardRenderer = objCard.GetComponent<Renderer>();
					if( objCardRenderer != null && objCardRenderer.materials != null && objCardRenderer.materials.Length > 0 )
					{
						objCardRenderer.materials[ 0 ].SetTexture( "_MainTex", cardTexture );
					}
				}
			}
			// プレイヤー側の演出を作製
			{
				GameObject effObj = (GameObject)Object.Instantiate( Resources.Load( EFFECT_PREFAB_PLAYER_PATH ) );
				Transform effTransform = effObj.transform;
				// The player-side effect sits on this card's body and the target-side effect on
				// the copied card's body, both at local origin.
				effTransform.parent = this._card.CardBody.transform;
				effTransform.localPosition = Vector3.zero;
			}
			// ターゲット側の演出を作製
			{
				GameObject effObj = (GameObject)Object.Instantiate( Resources.Load( EFFECT_PREFAB_TARGET_PATH ) );
				Transform effTransform = effObj.transform;
				effTransform.parent = targetCard.CardBody.transform;
				effTransform.localPosition = Vector3.zero;
			}
		}

		/// <summary>
		/// ダメージメテオに引数を渡す。
		/// </summary>
		private void PrepareCopyTwoAttrMeteor( SkillData copySkill )
		{
			// If this card has no sub attribute but has a manual target, that target is reused as
			// the sub target. Otherwise manualSubTarget is left untouched. All three Prepare
			// methods apply this same rule.
			if( !_card.HasSubAttr() && _card.manualTarget != null )
			{
				_card.manualSubTarget = _card.manualTarget;
			}
		}

		/// <summary>
		/// グロアタに引数を渡す。
		/// </summary>
		private void PrepareCopyGrowAttack( UserDeckData deckData )
		{
			if( !_card.HasSubAttr() && _card.manualTarget != null )
			{
				_card.manualSubTarget = _card.manualTarget;
			}
			// The grow count is taken from the copied card's deck data, so the copy continues from
			// that card's count.
			_card.param.growAttackCount = deckData.growAttackCount;
		}

		/// <summary>
		/// クイズ系スキルに引数を渡す。
		/// </summary>
		private void PrepareCopyQuizAttack()
		{
			if( !_card.HasSubAttr() && _card.manualTarget != null )
			{
				_card.manualSubTarget = _card.manualTarget;
			}
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		public override void Update()
		{
			switch( m_state )
			{
				// 演出を制御する。
				case UpdateState.Effect:
				{
					// The SoundManager instance is fetched on every Effect-stage frame, and the
					// three one-shot flags below keep each sound to a single play.
					SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
					// SEタイマー更新
					m_sePlayCounter += Time.deltaTime;
					// SEの開始判定
					if( 0.0f < m_sePlayCounter && m_isPlayedInvokeSE == false )
					{
						// Because the test is 0 < counter, this sound plays on the first Effect
						// update with a positive deltaTime. A single long frame that crosses
						// several thresholds plays all of those sounds in the same frame.
						sm.PlaySE( SoundManager.SE.SpecialSkill );
						m_isPlayedInvokeSE = true;
					}
					if( SCREEN_SE_START_TIME < m_sePlayCounter && m_isPlayedScreenSE == false )
					{
						sm.PlaySE( SoundManager.SE.Evolution, 5 );
						m_isPlayedScreenSE = true;
					}
					if( CARD_PUT_SE_START_TIME < m_sePlayCounter && m_isPlayedCardPutSE == false )
					{
						sm.PlaySE( SoundManager.SE.Power );
						m_isPlayedCardPutSE = true;
					}
					// 残り時間更新
					m_finishTimer -= Time.deltaTime;
					// While the 2.3 s timer is above zero the state stays Effect. Once it reaches
					// zero or below, the state becomes Skill, but SetupSpecialSkill only runs on
					// the following Update because of the break.
					if( 0 < m_finishTimer )
					{
						break;
					}
					// 次の段階へ移行する。
					m_state = UpdateState.Skill;
				}
				break;
				// 発動させる。
				case UpdateState.Skill:
					bool lastIsSSCharacter = false;
					// false is passed as lastIsSSCharacter. Moving to End right after ensures
					// SetupSpecialSkill is called only once.
					_card.SetupSpecialSkill( lastIsSSCharacter );
					m_state = UpdateState.End;
					break;
			}
		}

		/// <summary>
		/// Action
		/// </summary>
		protected override void SetupAction()
		{
			// 何もしない。
		}

		/// <summary>
		/// Action実行
		/// </summary>
		protected override bool Action()
		{
			// This class has no Action work: SetupAction is empty and the return value is always
			// false. All progress happens in Update.
			return false;
		}

		/// <summary>
		/// コピーアクション演出実行中かを返す。
		/// </summary>
		protected override bool IsRuningCopyActionPreEffect
		{
			// This property is constant for this class and does not depend on m_state.
			get { return true; }
		}
	}
	/// <summary>
	/// 必殺技、ダメージ蓄積アタック
	/// </summary>
	public class SpecialSkill_DamageAccumulationAttack : SpecialSkill_AccumulationAttack
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SpecialSkill_DamageAccumulationAttack( Card card )
			: base( card )
		{ }

		/// <summary>
		/// エフェクトリソースのリストを作成
		/// </summary>
		protected override void MakeEffectResourceList()
		{
			// Without a battle skill manager, the resource list is left unchanged.
			if( m_battleSkillManager == null ) {
				return;
			}
			m_battleSkillManager.ClearBundleResourceList();
			// The list is cleared first so only this attack's bundle is listed.
			m_battleSkillManager.MakeBundleResourceList( "EF_DamageAccumulationAttack_l081o0ho", false );
		}

		/// <summary>
		/// 蓄積値を取得
		/// </summary>
		protected override int GetAccumulatedValue()
		{
			// The accumulated value is read from the card, which owns the counter.
			return _card.GetDamageAccumulatedValue();
		}

		/// <summary>
		/// コマンドアクション終了時
		/// </summary>
		protected override void OnFinishCommandAction()
		{
			// The card's accumulation effect is destroyed when the command action ends.
			_card.DestroyDamageAccumulatedEffect();
		}

		/// <summary>
		/// ダメージ加算終了時
		/// </summary>
		protected override void OnFinishCommandAddDamage()
		{
			// The stored value is reset only after the damage has been added, not at the end of
			// the action.
			_card.ResetDamageAccumulatedValue();
		}
	}
	/// <summary>
	/// デスワラント
	/// </summary>
	private class SpecialSkill_DeathWarrant : SpecialSkill_EffectiveAttack
	{
		/// <summary>攻撃開始時間</summary>
		private const float INVOKE_TIME_DW_EFFECT_ENEMY_ALL = 0.0f;// 割れるまでのエフェクト
		/// <summary>
		/// The hit effect starts at 3.6 + 0.25 = 3.85 s, the camera returns at 4.8 + 1.0 = 5.8 s,
		/// and the post action runs at 5.8 + 1.2 = 7.0 s.
		/// </summary>
		private const float INVOKE_TIME_DW_EFFECT_ENEMY = 3.6f + 0.25f;// 割れるまでのエフェクト
		private const float INVOKE_CAMERA_CHANGE = 4.8f + 1.0f;
		private const float INVOKE_TIME_DW_POSTACTION = INVOKE_CAMERA_CHANGE + 1.2f;

		/// <summary>キャラカードピースを新規作成するかどうかのフラグ</summary>
		private bool m_isEnableCreateCharaAllInOffset = true;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SpecialSkill_DeathWarrant( Card card )
			: base( card )
		{ }

		/// <summary>
		/// キャラカードピースを新規作成するかどうかのフラグ設定
		/// </summary>
		/// 置き土産などの処理により、キャラカードピースの新規作成を行わないようにする
		public void SetEnableCreateCharaAllInOffset( bool isActive )
		{
			// The flag is read when the character command runs, not when it is queued. Changing it
			// after Initialize but before INVOKE_TIME_APPEAR_CHARA still suppresses the card
			// piece.
			m_isEnableCreateCharaAllInOffset = isActive;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		protected override void Initialize( Card card )
		{
			BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
			SkillData skillData = card.param.spSkillData;
			string resName = string.Empty;
			resName = "EF_DeathWarrant_zqa5yalkgh";
			battleSkillMgr.ClearBundleResourceList();
			// The list is cleared before this bundle is added, so only the death-warrant resources
			// are listed.
			battleSkillMgr.MakeBundleResourceList( resName, false );
			List<Enemy> targetList = CreateEnemyStatusTargetList();

			SpCommand cmd = new SpCommand();

			// エフェクト生成前に、状態異常を入れる
			int targetNum = targetList.Count;
			// The buff roll is made once per target and queued at time 0, before any effect is
			// shown. A target is skipped in defender or single 3D battles, when SSParam2 ≤ 0, or
			// when its featureType is 1 or more.
			for( int targetCount = 0; targetCount < targetNum; targetCount++ ) {
				cmd = new SpCommand();
				cmd.invokeTime = INVOKE_TIME_DW_EFFECT_ENEMY_ALL;
				GameManager gameMgr = EL_Singleton< GameManager >.I;
				if( gameMgr.IsDefender() || gameMgr.IsSingle3dBattle() ) {
					continue;
				}
				if( SSParam2 <= 0 ) {
					continue;
				}
				Enemy target = targetList[ targetCount ];
				// 通常技は抵抗できる
				if( 1 <= target.param.featureType ) {
					continue;
				}
				// Random.Range on ints excludes the upper bound, so rand is 1..100. The check
				// passes with SSParam2 percent chance: with 30, values 1..30 succeed, and 100 or
				// more always succeeds. The outcome is decided at Initialize time.
				int rand = UnityEngine.Random.Range( 1, 100 + 1 );
				if( rand <= SSParam2 ) {
					// target is declared inside the loop, so each closure captures its own enemy.
					// The buff icon is hidden here and shown again by the hit command at 3.85 s.
					cmd.funcAction = new SpSkillDelegateAction( () =>
					{
						// デスワラント発動。
						target.SetupBuff( Enemy.BuffType.DeathWarrant, 0, skillData.paramType,
							skillData.MakeAttributeBit(), SSParam );
						target.CheckSkillCounter( _card, SkillData.Type.DeathWarrant );
						target.SetActiveBuffIcon( false );
					} );
					m_commandList.Add( cmd );
				}
			}

			// 敵全体エフェクト表示前に行いたいこと
			// ターゲットのEnemyを可視から不可視へ
			cmd = new SpCommand();
			cmd.invokeTime = INVOKE_TIME_DW_EFFECT_ENEMY_ALL;
			// In defender or single 3D battles, the enemy UI flag is turned off and the ortho size
			// is changed. The battle UI is escaped in every mode. The command at 7.0 s reverses
			// these steps.
			cmd.funcAction = new SpSkillDelegateAction( () =>
			{
				GameManager gameMgr = EL_Singleton< GameManager >.I;
				if( gameMgr.IsDefender() || gameMgr.IsSingle3dBattle() ) {
					EL_Singleton< QuizManager >.GetInstance().SetEnemyUIActivateFlag( false );
					m_ssRareOrtho = DEFENDER_CAMERA_OUTHO_SIZE;
				}
				EscapeBattleUI();
			} );
			m_commandList.Add( cmd );

			// 敵全体エフェクト表示
			cmd = new SpCommand();
			cmd.invokeTime = INVOKE_TIME_DW_EFFECT_ENEMY_ALL;
			// camObj is shared by the spawn closure and the camera-change closure at 5.8 s. If the
			// spawn fails it stays null, and the later closure only turns the battle camera back
			// on.
			GameObject camObj = null;
			cmd.funcAction = new SpSkillDelegateAction( () =>
			{
				camObj = battleSkillMgr.SearchAndInstantiate( "EF_DeathWarrant_3D_Cam_In" );
				if( camObj != null ) {
					camObj.SetActive( true );
					string instAnimName = "EF_DeathWarrant_3D_Cam_In";
					// The "_PS" animation variant is used when the quiz manager's backup state is
					// Quiz.
					if( EL_Singleton< QuizManager >.GetInstance().GetBackupState() == QuizManager.State.Quiz ) {
						instAnimName = "EF_DeathWarrant_3D_Cam_In_PS";
					}
					camObj.GetComponent<Animation>().Play( instAnimName );
					AttachNotifyObject( camObj );
					// The battle camera is turned off while the effect camera runs. The effect's
					// own camera, if found, is registered for post effects and has its culling
					// mask adjusted.
					EL_Singleton< GameManager >.GetInstance().BattleCamera.gameObject.SetActive( false );
					Camera cam = camObj.GetComponentInChildren<Camera>();
					if( cam != null ) {
						EL_Singleton< PostEffectController >.I.Register( cam );
						Utils.DisableCullingMaskForSpecialSkillLayer( cam );
					}
				}
			} );
			m_commandList.Add( cmd );

			// キャラカードピースをインゲームに入れる
			// 敵表示
			cmd = new SpCommand();
			cmd.invokeTime = INVOKE_TIME_APPEAR_CHARA;
			cmd.funcAction = new SpSkillDelegateAction( () =>
			{
					// 置き土産キャラカードが呼ばれない時は、返す。
					if( m_isEnableCreateCharaAllInOffset == false ) {
						return;
					}
					// When the flag is false, nothing is instantiated at all, not even the empty
					// effect object.
					GameObject charaObj = battleSkillMgr.SearchAndInstantiate( "EF_DeathWarrant_3D_CharaALL_In" );
					if( charaObj != null ) {
						charaObj.SetActive( true );
						AttachNotifyObject( charaObj );
						GameObject bigTexObj = charaObj.transform.FindChild( "EF_DeathWarrant_3D_CharaALL_In_Offset/Chara/chara_card" ).gameObject;
						if( bigTexObj == null ) {
							return;
						}
						Renderer bigTexRenderer = bigTexObj.GetComponent<Renderer>();
						if( bigTexRenderer == null || bigTexRenderer.materials == null || bigTexRenderer.materials.Length <= 0 ) {
							return;
						}
						// If the card has no big texture, the card renderer is disabled rather
						// than showing the material's existing texture.
						if( card.param.bigTexture != null ) {
							bigTexRenderer.materials[ 0 ].SetTexture( "_MainTex", card.param.bigTexture );
						} else {
							bigTexRenderer.enabled = false;
						}
					}
			} );
			m_commandList.Add( cmd );

			// オーラエフェクト
			cmd = new SpCommand();
			cmd.invokeTime = 0.0f;
			cmd.funcAction = new SpSkillDelegateAction( () =>
			{
				GameObject auraObj = battleSkillMgr.SearchAndInstantiate( "EF_DeathWarrant_3D_EnemyALL_In" );
				if( auraObj != null ) {
					auraObj.SetActive( true );
					AttachNotifyObject( auraObj );
				}
			} );
			m_commandList.Add( cmd );

			// 敵ヒットエフェクト
			int targetLength = targetList.Count;
			for( int targetCount = 0; targetCount < targetLength; targetCount++ ) {
				Enemy target = targetList[ targetCount ];
				// pos is captured during Initialize, so the hit effect appears where the enemy
				// stood when the skill was set up.
				Vector3 pos = target.transform.position;

				cmd = new SpCommand();
				cmd.invokeTime = INVOKE_TIME_DW_EFFECT_ENEMY;
				cmd.funcAction = new SpSkillDelegateAction( () =>
				{
					GameObject effObj = battleSkillMgr.SearchAndInstantiate( "EF_DeathWarrant_3D_Enemy_In" );
					if( effObj != null ) {
						effObj.transform.position = pos;
						effObj.SetActive( true );
					}
					target.SetActiveBuffIcon( true );
				} );
				m_commandList.Add( cmd );
			}

			cmd = new SpCommand();
			// At 5.8 s the effect camera is turned off and the battle camera is turned back on.
			cmd.invokeTime = INVOKE_CAMERA_CHANGE;
			cmd.funcAction = new SpSkillDelegateAction( () =>
			{
				if( camObj != null ) {
					camObj.SetActive( false );
				}
				EL_Singleton< GameManager >.GetInstance().BattleCamera.gameObject.SetActive( true );
			} );
			m_commandList.Add( cmd );

			// 敵全体エフェクト表示終了時に行いたいこと
			// ターゲットのEnemyを不可視から可視へ
			cmd = new SpCommand();
			// At 7.0 s the UI and battlefield are restored, mirroring the escape step queued at
			// time 0.
			cmd.invokeTime = INVOKE_TIME_DW_POSTACTION;
			cmd.funcAction = new SpSkillDelegateAction( () =>
			{
				GameManager gameMgr = EL_Singleton< GameManager >.I;
				if( gameMgr.IsDefender() || gameMgr.IsSingle3dBattle() ) {
					EL_Singleton< QuizManager >.GetInstance().SetEnemyUIActivateFlag( true );
				}
				ReturnBattleUI();
				EL_Singleton<BattleField>.GetInstance().ShowBattleField();
			} );
			m_commandList.Add( cmd );
		}
	}
	/// <summary>
	/// 必殺技、DECK属性アタック
	/// </summary>
	private partial class SpecialSkill_DeckAttrAttack : SpecialSKill_CmdBase
	{
		/// <summary>
		/// Timeline of the attack in seconds: damage pre-action at 0, card move at 0.26, attribute
		/// and charge effects at 1.26, charge end at 3.08, attack effect at 4.58.
		/// </summary>
		public const float INVOKE_TIME_PREACTION			= 0.00f;	// ダメージ計算前
		public const float INVOKE_TIME_MOVECARD				= 0.26f;	// カードの移動
		public const float INVOKE_TIME_ATTR_EFF				= 1.26f;	// アイコン演出、チャージ演出の開始
		public const float INVOLE_TIME_FINISH_CHARGE		= 3.08f;	// チャージ終了
		public const float INVOKE_TIME_ATTACK_EFF			= 4.58f;	// 開始後の頃合い。演出・敵攻撃

		public const float CARD_MOVE_TIME					= 0.6f;		// カード移動時間
		public const float CARD_MOVE_DELAY					= 0.1f;		// カード移動ディレイ
		public const float ATTR_CHARGE_DELAY				= 1.0f;		// 属性エフェクトチャージディレイ時間
		public const float ATTR_CHARGE_TIME					= 3.0f;		// 属性エフェクトスケール変化時間
		public const float ATTR_MAX_SCALE					= 4.8f;		// 属性エフェクトオリジナルスケール
		/// <summary>
		/// The start scale is one tenth of the original scale: 0.48 versus 4.8.
		/// </summary>
		public const float ATTR_MIN_SCALE					= 0.48f;	// 属性エフェクト開始時スケール
		
		public const float ENDACTION_DELAY					= 0.1f;		// エンドアクション前に置くディレイ時間
		public const float DAMAGE_DLAY						= 0.5f;		// ダメージ処理に置くディレイ時間
		public const int NUM_BONUS_ATTRIBUTE				= 5;		// ボーナス属性の数

		// エフェクト:カメラのアニメーションの名前リスト
		private System.Collections.ObjectModel.ReadOnlyCollection<string> CAMERA_ANIM_NAMELIST	= System.Array.AsReadOnly( new string[] { "DAA_In_cam"	//デッキ属性アタック開始時カメラ
																															, "DAA_ATK1_cam"//デッキ属性アタック演出基本アタックカメラ
																															, "DAA_ATK2_cam"//デッキ属性アタック演出ボーナスアタックカメラ
																															} );

		// エフェクト:属性表示のロケーターのIDリスト
		private int[] LOCATOR_NUM_LIST_01							= new int[] { 1 };
		/// <summary>
		/// Locator list N holds N ids, up to NUM_BONUS_ATTRIBUTE (5), and every list starts with
		/// locator 1.
		/// </summary>
		private int[] LOCATOR_NUM_LIST_02							= new int[] { 1, 7 };
		private int[] LOCATOR_NUM_LIST_03							= new int[] { 1, 3, 4 };
		private int[] LOCATOR_NUM_LIST_04							= new int[] { 1, 6, 7, 8 };
		private int[] LOCATOR_NUM_LIST_05							= new int[] { 1, 2, 3, 4, 5 };

		// エフェクト:記述用定数
		private static readonly string EF_SS_DECKATTRATTACK_CAMERA_ROOT		= "DeckAttrAttack_cam";// カメラのルートオブジェクト名
		private static readonly string EF_SS_DECKATTRATTACK_LOC_PREFIX		= "Locator";// ロケーター表示のプレフィクス部分
		private static readonly string EF_SS_DECKATTRATTACK_BG				= "Mesh";// 背景の名前

		// エフェクト:演出に用いる属性の文字列
		private static readonly string EF_SS_DECKATTRATTACK_ATTR_PREFIX		= "Attr";// アイコン名、属性部分に入ります
		private static readonly string EF_SS_DECKATTRATTACK_ATTR_FIRE		= "_Fire";// 属性名：火
		private static readonly string EF_SS_DECKATTRATTACK_ATTR_WATER		= "_Water";// 属性名：水
		private static readonly string EF_SS_DECKATTRATTACK_ATTR_THUNDER	= "_Thunder";// 属性名：雷

		// エフェクト:チャージ演出
		private static readonly string EF_SS_DECKATTRATTACK_CHARGE			= "Charge";// チャージ演出のオブジェクト名
		private static readonly string EF_SS_DECKATTRATTACK_CHARGE_FULL		= "Charge_Full";// 属性が完全一致していた場合表示される演出

		// エフェクト:攻撃の演出
		private static readonly string EF_SS_DECKATTRATTACK_ATK				= "ATK1";// 属性通常クリティカルのオブジェクト名
		private static readonly string EF_SS_DECKATTRATTACK_ATK_BONUS		= "ATK2";// 属性完全一致演出のオブジェクト名
		private static readonly string EF_SS_DECKATTRATTACK_ATK_ANIM		= "DAA_ATK";//属性カメラ演出のためのアニメーション名
		private static readonly string EF_SS_DECKATTRATTACK_CHARA_PATH		= "DAA_ATK/chara_card";// キャラAnimをつけるパス
		private static readonly string EF_SS_DECKATTRATTACK_ATTR_OUT		= "IconOut";// 終了時のアイコンアニメ

		// エフェクト:カード演出
		private static readonly string EF_SS_DECKATTRATTACK_CARD_EFFECT_NAME	= "CardEffectRoot";// カードオブジェクトくくりに用いる名前


		private GameObject					m_rootAttrEffectObject;	// 属性アタックエフェクトルートオビジェクト
		private GameObject					m_camRootObj;			// カメラアニメ用のルートオブジェクト
		private GameObject					m_chargeObj;			// チャージ
		private GameObject					m_bgRoot;				// BG
		private GameObject					m_effectRoot;			// 属性アタック用のEffectルート
		private List<ParticleSystem>		m_attrEffectList	= new List<ParticleSystem>();// 属性適用済みの拡大縮小する演出のリスト

		private int							m_mainAttr			= -1;	// 主属性
		private List<Card>					m_cardList			= new List<Card>();	// デッキ情報
		private List<Enemy>					m_targetList		= new List<Enemy>();// ターゲット

		private List<UnityEngine.Transform> m_cachedCardLocator;// カード位置キャッシュ用
		private List<Vector3>				m_originCardPosition = new List<Vector3>();//カード開始位置

		private bool						m_isDamaged			= false;// ダメージ処理が発生したらtrueにする。

		private int							m_damageParam;			// 予め求めておいた与ダメ計算
		private int							m_minDamageParam;		// 予め求めておいた通常時の計算
		private int							m_maxDamageParam;		// 予め求めておいた完全一致時の計算
		private bool						m_isFullMatch		= false;//フル一致しているか

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SpecialSkill_DeckAttrAttack( Card card )
			: base( card )
		{	}

		/// <summary>
		/// 実際にバトル処理前に演算し終えたいものはここで演算しきる
		/// </summary>
		protected override void PreCalculate( Card card )
		{
			// The main attribute, full-match flag and damage parameters are computed here, and
			// m_isDamaged is cleared for a new run.
			m_mainAttr = card.param.attr;
			m_isFullMatch = IsFullMatchAttr();
			SetupDamageParam();
			m_isDamaged	= false;

			BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
			SkillData skillData = _card.param.spSkillData;

			// Attack用のターゲットをリストアップしておく。
			bool isAttackTargetAll = ( skillData.target == (int)SkillData.Target.All );
			GameManager gameMgr = EL_Singleton< GameManager >.I;
			if( gameMgr.IsDefender() || gameMgr.IsSingle3dBattle() ) {
				EL_Singleton< QuizManager >.I.SetEnemyUIActivateFlag( false );
			}

			//インゲームに居るキャラクターたちをマークしておく
			m_cardList = EL_Singleton<DeckManager>.I.GetCardList();
			// For a Target.All skill, every non-null, living enemy is added. Otherwise only the
			// card's final target is added. Entries are appended to m_targetList.
			if( isAttackTargetAll ) {
				Enemy[] enemies = EL_Singleton<EnemyManager>.I.GetAllEnemy();
				for( int enemyCount = 0; enemyCount < enemies.Length; ++enemyCount ) {
					if( enemies[ enemyCount ] != null && !enemies[ enemyCount ].IsDead() ) {
						m_targetList.Add( enemies[ enemyCount ] );
					}
				}
			} else {
				m_targetList.Add( _card.GetFinalTarget() );
			}

			// The attribute-specific bundle name comes from the main attribute. If it is empty,
			// only the common bundle is listed.
			string resName		= GetAssetBundleName( m_mainAttr );

			battleSkillMgr.ClearBundleResourceList();
			if( !string.IsNullOrEmpty( "EF_DeckAttrAttack_tcnazj2q" ) ) {
				battleSkillMgr.MakeBundleResourceList( "EF_DeckAttrAttack_tcnazj2q", false );
			}
			if( !string.IsNullOrEmpty( resName ) ) {
				battleSkillMgr.MakeBundleResourceList( resName, false );
			}

			// The root objects are looked up after both bundles are listed. m_rootAttrEffectObject
			// follows resName, so it depends on the main attribute.
			m_rootEffectObject		= battleSkillMgr.SearchBundleEffectObject( "EF_DeckAttrAttack_tcnazj2q" );
			m_rootAttrEffectObject	= battleSkillMgr.SearchBundleEffectObject( resName );
			// A fresh, empty root named CardEffectRoot is created at the world origin to group the
			// card effects.
			m_effectRoot			= new GameObject( EF_SS_DECKATTRATTACK_CARD_EFFECT_NAME );
			m_effectRoot.transform.position = Vector3.zero;
			// エフェクトのサウンドがAudioListenerから再生位置が離れているためADXLE2が止まるの対策
			if( m_rootEffectObject != null && m_rootAttrEffectObject != null ) {
				VoteResultEffAudioCtrl effAudio = m_rootEffectObject.GetComponent<VoteResultEffAudioCtrl>();
				if( effAudio == null ) {
					effAudio = m_rootEffectObject.AddComponent<VoteResultEffAudioCtrl>();
					effAudio.AdjustVolume();
				}
				VoteResultEffAudioCtrl attrEffAudio = m_rootAttrEffectObject.GetComponent<VoteResultEffAudioCtrl>();
				if( attrEffAudio == null ) {
					attrEffAudio = m_rootAttrEffectObject.AddComponent<VoteResultEffAudioCtrl>();
					attrEffAudio.AdjustVolume();
				}
			}
		}
	}
}
