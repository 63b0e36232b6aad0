/*
 * Manages a steal buff on one card. While the card is alive, the constructor attaches a looping
 * effect under the card body. Cleanup removes that effect, possibly hides the enemy's dead-recover
 * icon, and optionally removes the buff. Outside the game-over and menu states it then calls
 * AddSSTurn and SetSpecialSkillEffect if the target enemy is already dead. A living owner then
 * plays the drop effect and arms DeckManager.SSStealState, while a dead owner has its skill charge
 * cleared.
 */
using System.Collections.Generic;
using UnityEngine;

//==============================
// 盗賊　ステート
//==============================
public class BuffState_SSSteal : BuffStateBase
{
	//==============================
	// public/protected メンバ変数
	//==============================

	//==============================
	// private メンバ変数
	//==============================
	private Transform	m_loopEffect					= null;

	//==============================
	// public/protected メソッド
	//==============================
	// コンストラクタ
	public BuffState_SSSteal( Card ownerCard, Card.Buff ownerBuff ) : base( ownerCard, ownerBuff )
	{
		// やられていたらエフェクトは生成しない
		if ( ownerCard.IsDead() ) { return; }

		BattleSkillManager battleSkillMgr = EL_Singleton< BattleSkillManager >.I;

		battleSkillMgr.ClearBundleResourceList();

		battleSkillMgr.MakeESBundleResourceList( "EF_steal_joj74p6v" );

		GameObject go								= battleSkillMgr.SearchAndInstantiate( "Disappear" );
		if ( go != null ) {
			m_loopEffect							= go.transform;
			// Passing false to SetParent keeps local values, and a zero localPosition places the
			// effect at the CardBody origin.
			m_loopEffect.SetParent( ownerCard.CardBody.transform, false );
			m_loopEffect.localPosition				= Vector3.zero;
		}

	}

	public override void CleanUp()
	{
		CleanUp( isDestroyBuff:true );
	}

	/// <summary>
	/// Removes the effect but leaves the buff in m_ownerCard.buffs.
	/// </summary>
	public void CleanUpNotDestroyBuff()
	{
		CleanUp( isDestroyBuff:false );
	}

	// ステート終了
	private void CleanUp( bool isDestroyBuff )
	{
		if( m_ownerCard == null ) {
			return;
		}

		// エフェクトを壊す
		if ( m_loopEffect != null ) {
			GameObject.Destroy( m_loopEffect.gameObject );
			m_loopEffect							= null;
		}
		// Runs before the buff is removed, because the base lookup reads the buff from the owner
		// card.
		CleanUpByAllClearTargetBuff();
		int recoverIdx = m_ownerBuff.enemyDeadRecoverIndex;
		if ( isDestroyBuff ) {
			m_ownerCard.buffs.Remove( m_ownerBuff );
		}

		QuizManager.State state	= EL_Singleton<QuizManager>.I.GetState();

		if ( state != QuizManager.State.GameOverWait &&
				state != QuizManager.State.GameOver &&
				state != QuizManager.State.Menu ) {

			// 対象の敵が倒れていれば即発動可能に
			if( 0 <= recoverIdx ) {
				// recoverIdx is used directly as an index into enemys, so any non-negative value
				// must be a valid enemy slot.
				Enemy enemy	= EL_Singleton<EnemyManager>.I.enemys[ recoverIdx ];
				if ( enemy.IsDead() ) {
					m_ownerCard.AddSSTurn( 99, true );
					m_ownerCard.SetSpecialSkillEffect();
				}	
			}
			
			if ( !m_ownerCard.IsDead() ) {
				// The escape card gets no drop effect and does not change SSStealState.
				if( EL_Singleton< DeckManager >.I.GetEscapeCard() != m_ownerCard ) {
					// 生きていたら演出だけ
					m_ownerCard.CreateSSStealDropEffect( recoverIdx );
					// SSStealState moves only from Idle to Ready; any other state is left
					// unchanged.
					if( EL_Singleton< DeckManager >.I.SSStealState == DeckManager.ES_SSStealState.Idle ){
						EL_Singleton<DeckManager>.I.SSStealState				= DeckManager.ES_SSStealState.Ready;
					}
				}
			}
			else {
				// やられていたらスキルのチャージを解除する
				m_ownerCard.param.isSkillCharged = false;
			}
		}
	}
}
