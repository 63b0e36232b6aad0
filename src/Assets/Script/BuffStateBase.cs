/*
 * Base class for per-buff state objects tied to one card and one of its buffs. Subclasses override
 * UpdateBuffState and CleanUp, which are both no-ops here. CleanUpByAllClearTargetBuff hides an
 * enemy's dead-recover buff icon only when no other living card still holds an active buff of the
 * same type aimed at that enemy.
 */
using UnityEngine;

public class BuffStateBase
{
	//==============================
	// public/protected メンバ変数
	//==============================

	// オーナーカード
	protected Card m_ownerCard								= null;
	// 自身を所有しているバフ情報
	protected Card.Buff m_ownerBuff							= null;

	//==============================
	// public/protected メソッド
	//==============================
	// コンストラクタ
	public BuffStateBase( Card ownerCard, Card.Buff ownerBuff )
	{
		m_ownerCard						= ownerCard;
		m_ownerBuff						= ownerBuff;
	}

	public virtual void UpdateBuffState() { }
	public virtual void CleanUp() { }

	#region 対象バフ全解除処理
	public void CleanUpByAllClearTargetBuff()
	{
		var cardList = EL_Singleton< DeckManager >.I.GetCardListAll();
		for ( int i = 0, cardCount = cardList.Count; i < cardCount; i++ ) {
			var card = cardList[ i ];
			if ( card == null || card.buffs == null || card == m_ownerCard || card.IsDead() ) { continue; }
			var buff = cardList[ i ].GetBuff( m_ownerBuff.type );
			// Active means endless or with turns left; a single match keeps the enemy's icon
			// shown.
			if ( buff != null && ( buff.isEndless || !buff.isEndless && buff.turn > 0 ) 
				&& buff.enemyDeadRecoverIndex == m_ownerBuff.enemyDeadRecoverIndex ) {
					return;
			}
		}
		DestroyTargetEnemyLoopEffect( m_ownerBuff.type );
	}

	protected void DestroyTargetEnemyLoopEffect( Card.BuffType buffType )
	{
		// The buff is read from the owner card again, so this must run while the buff is still on
		// that card. A negative or out-of-range enemyDeadRecoverIndex does nothing.
		var buff = m_ownerCard.GetBuff( buffType );
		if ( 0 <= buff.enemyDeadRecoverIndex &&
		    buff.enemyDeadRecoverIndex < EL_Singleton< EnemyManager >.I.enemys.Length ) {
			Enemy targetEnemy				= EL_Singleton< EnemyManager >.I.enemys[ buff.enemyDeadRecoverIndex ];
			if( targetEnemy != null ) {
				targetEnemy.SetActiveDeadRecoverBuffIcon(false);
			}
		}
	}
	#endregion
}
