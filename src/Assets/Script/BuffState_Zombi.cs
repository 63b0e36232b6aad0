/*
 * Ends a zombie attack buff by marking it spent, with zero turns and not endless, while leaving it
 * in the owner's buff list. It then hides the target enemy's dead-recover icon unless another
 * living card still holds the same buff type on that enemy.
 */
using UnityEngine;

//==============================
// ゾンビ攻撃　ステート
//==============================
public class BuffState_Zombi : BuffStateBase
{
	//==============================
	// public/protected メンバ変数
	//==============================

	//==============================
	// private メンバ変数
	//==============================

	//==============================
	// public/protected メソッド
	//==============================
	// コンストラクタ
	public BuffState_Zombi( Card ownerCard, Card.Buff ownerBuff )
		: base( ownerCard, ownerBuff )
	{
	}

	// ステート終了
	public override void CleanUp()
	{
		if ( m_ownerCard == null ) {
			return;
		}
		m_ownerBuff.turn = 0;
		m_ownerBuff.isEndless = false;

		CleanUpByAllClearTargetBuff();
	}
}
