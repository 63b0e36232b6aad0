using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 防衛ライン戦(区間戦)のクエスト中コントローラー.
/// 敵の「前衛へ！」スキルで進行度が上がり、最大になると防衛失敗.
/// 敵のHPは段階ごとにロックされ、ロックに達すると会話を挟んで次の段階のロックへ進む.
/// </summary>
public class DefenseLineBattleController : QuestEventControllerBase
{
	/// <summary>
	/// HPロックに達した時の情報(会話と次のロック).
	/// </summary>
	public class OnLockHpParam
	{
		public int enemyId;
		public int nextLockHpRatio;
		public TalkInfoData talkData;
	}

	private Single3dBattleData m_data;

	// 進行度
	private int m_progressNum;

	// 敵ごとの、次に達するHPロックの番号
	private Dictionary<int, int> m_lockIndexDict = new Dictionary<int, int>();

	// 会話を待っているHPロック
	private Queue<OnLockHpParam> m_lockHpParamQueue = new Queue<OnLockHpParam>();

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize( Single3dBattleData data, bool isResume )
	{
		m_data = data;
		// A new run starts at the minimum. A resume takes the saved point, which is clamped to the
		// bar range and written back.
		int progressNum = isResume ? data.GetCurrentEventPoint() : DefenseLineProgressBar.PROGRESS_NUM_MIN;
		m_progressNum = Mathf.Clamp( progressNum, DefenseLineProgressBar.PROGRESS_NUM_MIN, DefenseLineProgressBar.PROGRESS_NUM_MAX );
		m_data.SetCurrentEventPoint( m_progressNum );
	}

	/// <summary>
	/// 敵に最初のHPロックをかける(中断復帰ではもう下回ったロックは飛ばす).
	/// </summary>
	public void InitEnemyHpLock( Enemy enemy )
	{
		int enemyId = enemy.param.id;
		List<int> ratioList = m_data.GetEnemyHpLockRatioList( enemyId );
		if( !m_data.IsLockEnemyHp( enemyId ) || ratioList == null || ratioList.Count <= 0 )
		{
			return;
		}

		int index = 0;
		// Skips locks that HP is already below. With integer HP, initMaxHp / 100 truncates first:
		// 1050 gives 10 per percent, so a 50 lock compares against 500.
		while( index < ratioList.Count && enemy.param.currentHp < ( enemy.param.initMaxHp / 100 ) * ratioList[ index ] )
		{
			index++;
		}
		m_lockIndexDict[ enemyId ] = index;
		// Once every ratio has been passed, the lock percent is set to 0.
		EL_Singleton<EnemyManager>.I.SetHpLockPercent( enemyId, ( index < ratioList.Count ) ? ratioList[ index ] : 0 );
	}

	/// <summary>
	/// 進行度が最大(防衛失敗)か.
	/// </summary>
	public bool IsMaxProgress()
	{
		return m_progressNum >= DefenseLineProgressBar.PROGRESS_NUM_MAX;
	}

	/// <summary>
	/// 会話を待っているHPロックがあるか.
	/// </summary>
	public bool HasOnLockHpParam()
	{
		return m_lockHpParamQueue.Count > 0;
	}

	/// <summary>
	/// 会話を待っているHPロックを取り出す.
	/// </summary>
	public OnLockHpParam DequeueOnLockHpParam()
	{
		// Throws on an empty queue; check HasOnLockHpParam first.
		return m_lockHpParamQueue.Dequeue();
	}

	// 敵スキル発動 : 前衛へ進むと進行度が上がる.
	protected override void OnUseEnemySkill( EventData data )
	{
		EnemySkillData skillData = data.obj as EnemySkillData;
		if( skillData == null || skillData.type != (int)EnemySkillData.Type.GoForward )
		{
			return;
		}
		m_progressNum = Mathf.Clamp( m_progressNum + skillData.param1, DefenseLineProgressBar.PROGRESS_NUM_MIN, DefenseLineProgressBar.PROGRESS_NUM_MAX );
		m_data.SetCurrentEventPoint( m_progressNum );
	}

	// 一連の戦闘終了.
	protected override void CheckEnemyKillOrder( EventData data )
	{
		CheckEnemyHpLock();
	}

	// スキル発動終了.
	protected override void OnFinishSkill( EventData data )
	{
		CheckEnemyHpLock();
	}

	// HPがロックに達した敵の会話を積む.
	private void CheckEnemyHpLock()
	{
		foreach( Enemy enemy in EL_Singleton<EnemyManager>.I.GetRaidEnemys() )
		{
			int index;
			if( enemy == null || enemy.param == null || !m_lockIndexDict.TryGetValue( enemy.param.id, out index ) )
			{
				continue;
			}
			List<EnemyLayerHpInfoData.EnemyHpLockInfo> lockInfoList = m_data.GetTargetEnemyLayerHpInfoData( enemy.param.id ).enemyHpLockInfoList;
			// Queues only when the active lock matches the expected ratio and HP has stopped
			// there. Advancing the index keeps the two callers from queuing the same lock twice.
			if( index >= lockInfoList.Count || enemy.LockHpPersent != lockInfoList[ index ].hpLockRatio || !enemy.IsStopHpForLockingHp() )
			{
				continue;
			}

			OnLockHpParam param = new OnLockHpParam();
			param.enemyId = enemy.param.id;
			param.talkData = lockInfoList[ index ].talkData;
			index++;
			// 0 after the last lock.
			param.nextLockHpRatio = ( index < lockInfoList.Count ) ? lockInfoList[ index ].hpLockRatio : 0;
			m_lockIndexDict[ enemy.param.id ] = index;
			m_lockHpParamQueue.Enqueue( param );
		}
	}
}
