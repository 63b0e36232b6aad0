/*
 * Sets up kill rewards for a quest event: once enemy data is set, enemies whose id is in the
 * target list get the kill-reward aura, and every killed enemy's id is queued with the quiz
 * manager.
 */
using System;
using System.Collections;

public class KillRewardController : QuestEventControllerBase
{
	private int[] m_targetEnemies;

	public KillRewardController()
	{
	}

	public void Initialize(int[] targetEnemies, bool isResume)
	{
		this.m_targetEnemies = targetEnemies;
	}

	protected override void OnKillEnemy(EventData data)
	{
		if (data.obj is Enemy)
		{
			Enemy enemy = (Enemy)data.obj;
			if (enemy.param == null)
			{
				return;
			}

			// Every killed enemy that has parameters is queued, not only targets.
			EL_Singleton<QuizManager>.GetInstance().EnqueueKillEnemy(enemy.param.id);
		}
	}

	protected override void OnFinishSetEnemyData(EventData data)
	{
		if (data == null || this.m_targetEnemies == null)
		{
			return;
		}

		ArrayList arrayList = (ArrayList)data.obj;
		foreach (EnemyData enemyData in arrayList)
		{
			if (Array.IndexOf<int>(this.m_targetEnemies, enemyData.id) >= 0)
			{
				enemyData.extraAuraType = EnemyData.ExtraAuraType.KillReward;
			}
		}
	}
}
