/*
 * Keeps a fear buff's follow-on stun buffs in step with the owner card's HP. Each UpdateBuffState
 * call recomputes HP as a percentage and adds or removes each stun buff against its threshold. It
 * then counts the stun buffs present and swaps the fear effect when that count has changed since
 * the last call. CleanUp ends the fear buff and the first buff of each stun type by zeroing their
 * turns and clearing endlessness.
 */
using UnityEngine;
using System.Collections.Generic;

//==============================
// 怯え　ステート
//==============================
public class BuffState_Fear : BuffStateBase
{
	//==============================
	// public/protected メンバ変数
	//==============================

	//==============================
	// private メンバ変数
	//==============================
	private float m_hpRatio = 0.0f;
	/// <summary>
	/// The two stun types this state adds and removes. They are also what counts as an added buff
	/// for the effect choice, and what CleanUp ends.
	/// </summary>
	private Card.BuffType[] m_deleteBuffTypes		= { Card.BuffType.FearAnswerSkillStun,			Card.BuffType.FearSkillStun };

	/// <summary>
	/// Starts at 0, so no effect is rebuilt until at least one stun buff appears.
	/// </summary>
	private int m_beforeFearAdditionalBuffCount	= 0;

	/// <summary>
	/// Indexed by the stun-buff count: 0 uses effect path 0, 1 uses path 2, and 2 uses path 3.
	/// </summary>
	private string[][] m_effectPathList	=
	{
		new string[] { BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[(int)Card.BuffType.Fear].buffEffectAssetPath[0] },
		new string[] { BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[(int)Card.BuffType.Fear].buffEffectAssetPath[2] },
		new string[] { BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[(int)Card.BuffType.Fear].buffEffectAssetPath[3] },
	};
	//==============================
	// public/protected メソッド
	//==============================
	public BuffState_Fear( Card ownerCard, Card.Buff ownerBuff )
		:base( ownerCard, ownerBuff )
	{
	}

	public override void UpdateBuffState()
	{
		if ( m_ownerCard == null || m_ownerBuff == null || m_ownerCard.GetMaxHP() <= 0 ) {
			return;
		}
		// For example, HP 30 of 120 gives 25.0, and a threshold of 30 then adds that stun buff,
		// since 25 <= 30.
		m_hpRatio = (float)m_ownerCard.GetHP() / (float)m_ownerCard.GetMaxHP() * 100.0f;

		UpdateSkillState( m_ownerBuff.value, Card.BuffType.FearAnswerSkillStun );
		UpdateSkillState( m_ownerBuff.value2, Card.BuffType.FearSkillStun );
		ChangeFearEffect();
	}

	public override void CleanUp()
	{
		if ( m_ownerCard == null ) {
			return;
		}
		List< Card.Buff > buffs = m_ownerCard.buffs;
		if ( buffs == null ) { return; }
		m_ownerBuff.turn = 0;
		m_ownerBuff.isEndless = false;
		for ( int i = 0, listCount = m_deleteBuffTypes.Length; i < listCount; i++ ) {
			SetBuffEnd( buffs, m_deleteBuffTypes[ i ] );
		}
		CleanUpByAllClearTargetBuff();

	}

	//==============================
	// private メソッド
	//==============================
	private void UpdateSkillState( float limit,
									Card.BuffType stunType,
									string[] effectPath = null )
	{
		// A threshold of zero or less turns the check off entirely, so the stun buff is neither
		// added nor removed.
		if ( limit <= 0 ) {
			return;
		}
		bool isStun = (m_hpRatio <= limit);
		if ( isStun ) {
			Card.Buff buff = m_ownerCard.GetBuff( stunType );
			// Added only when absent, so repeated updates below the threshold never stack copies.
			if ( buff == null ) {
				m_ownerCard.SetupBuff( stunType, 0, 0, 0, -1, 0,
										true, -1, true, false, 0, -1L, false, false, false );
			}
		}
		else {
			m_ownerCard.DestroyBuff( stunType, true );
		}
	}

	private void SetBuffEnd( List< Card.Buff > buffs, Card.BuffType type )
	{
		for ( int i = 0, listCount = buffs.Count; i < listCount; i++ ) {
			if ( buffs[ i ].type == type ) {
				buffs[ i ].turn = 0;
				buffs[ i ].isEndless = false;
				// Only the first buff of the type is ended.
				return;
			}
		}
	}

	private void ChangeFearEffect()
	{
		// nullチェック
		if ( m_ownerCard == null ) {
			return;
		}

		// バフリストnullチェック
		List< Card.Buff > buffs = m_ownerCard.buffs;
		if ( buffs == null ) {
			return;
		}

		// Fearバフ（オーナーバフ）情報取得
		Card.Buff fearBuff = m_ownerCard.GetBuff( Card.BuffType.Fear );

		// Fearバフの付加バフ数を取得
		int fearAdditionalBuffCount = GetFearAdditionalBuffCount( buffs );

		// 前回ループでの数と変化した場合
		if ( m_beforeFearAdditionalBuffCount != fearAdditionalBuffCount ) {

			// エフェクトも更新
			fearBuff.CreateEffect( Card.Buff.InitType.SearchESResource, m_ownerCard.CardBody, m_ownerCard.BUFF_EFFECT_POS_VECTOR3,
									Quaternion.identity, Vector3.one, m_ownerCard.gameObject,
									m_ownerCard, m_effectPathList[ fearAdditionalBuffCount ] );
			m_beforeFearAdditionalBuffCount = fearAdditionalBuffCount;
		}
	}

	private int GetFearAdditionalBuffCount( List< Card.Buff > buffs )
	{
		// 付加バフ数
		int fearAdditionalBuffCount = 0;
		for ( int i = 0, buffCount = buffs.Count; i < buffCount; i++ ) {
			if ( IsFearAdditionalBuff( buffs[ i ] ) ) {
				fearAdditionalBuffCount++;
			}
		}

		// 制限する
		return ( fearAdditionalBuffCount <= m_effectPathList.Length ) ? fearAdditionalBuffCount : m_effectPathList.Length;
	}

	private bool IsFearAdditionalBuff( Card.Buff buff )
	{
		for ( int i = 0, deleyTypeCount = m_deleteBuffTypes.Length; i < deleyTypeCount; i++ ) {
			if ( buff.type == m_deleteBuffTypes[ i ] ) {
				// 付加バフ
				return true;
			}
		}
		return false;
	}
}
