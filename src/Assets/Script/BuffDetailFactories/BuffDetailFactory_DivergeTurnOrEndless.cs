/*
 * Chooses which text and value set a turn-limited buff uses, then hands the same Data to
 * BuffDetailFactory_SimpleMultiValue to draw it. An enemy-dead-recover buff takes index 0 or 1,
 * depending on whether its enemy can be found; an endless buff takes 2, and any other buff takes
 * 3. The buff type's lists therefore need at least four entries.
 */
using UnityEngine;

public class BuffDetailFactory_DivergeTurnOrEndless : BuffDetailFactoryBase
{

	public BuffDetailFactory_DivergeTurnOrEndless ( Data data ) : base ( data ) { }

	/// <summary>
	/// ターンバフかエンドレスバフかで分岐
	/// create関数終了で描画数更新
	/// </summary>
	public override int CreateBuffIconAndText() {

		if ( m_data == null || m_data.buff == null || m_data.owner == null) {
			return m_data.count;
		}

		Card.Buff buff = m_data.buff;
		// The dead-recover check comes first, so it takes priority over isEndless.
		if ( buff.isEnemyDeadRecover ) {
			if ( HasDeadRecoverEnemy( buff ) ) {
				m_data.textAndValueDataIndex = 0;
			}
			else {
				m_data.textAndValueDataIndex = 1;
			}
		}
		else if ( buff.isEndless ) {
			m_data.textAndValueDataIndex = 2;
		}
		else {
			m_data.textAndValueDataIndex = 3;
		}

		// The chosen index is written into the shared Data object, so it stays set after this call
		// returns.
		var simpleValueFactory = new BuffDetailFactory_SimpleMultiValue( m_data );
		return simpleValueFactory.CreateBuffIconAndText();
	}


	/// <summary>
	/// True only when EnemyManager is valid and the enemy at enemyDeadRecoverIndex has a non-empty
	/// param name.
	/// </summary>
	private bool HasDeadRecoverEnemy( Card.Buff buff ) {
		string enemyName = null;
		if ( EL_Singleton< EnemyManager >.IsValid() ) {
			var enemy = EL_Singleton< EnemyManager >.GetInstance().GetEnemy(buff.enemyDeadRecoverIndex);
			if ( enemy != null && enemy.param != null ) {
				enemyName = enemy.param.name;
			}
		}
		return !string.IsNullOrEmpty( enemyName );
	}
}
