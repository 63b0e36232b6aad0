/// <summary>
/// 敵の状態の変化(怒り・死亡)をクエストのマップの演出へ伝える.
/// </summary>
public class EnemyStateObserver
{
	public void Update(Enemy enemy, Enemy.State state, bool isResume)
	{
		QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
		if (questManager == null || enemy.param == null)
		{
			return;
		}
		switch (state)
		{
		case Enemy.State.Angry:
			// 怒りのエフェクトはマップに予約しておき、敵の攻撃が終わってから出す
			questManager.ReserveMapAngryEffect(enemy.param.id, isResume, questManager.IsBossBattle());
			if (!isResume && questManager.IsBossBattle())
			{
				questManager.IncrementSmBossAngryCount();
			}
			break;
		case Enemy.State.Dead:
			questManager.IncrementTotalEnemyKillCount();
			if (questManager.HasMapManager)
			{
				questManager.MapManager.DeactivateAngryEffectByEnemyDying(enemy.param.id);
			}
			break;
		}
	}
}
