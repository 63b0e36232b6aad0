/*
 * After enemy data is set for a battle, gives the CanHaganPanic aura to each generated enemy whose
 * ID is in the first quest supporter's trigger-enemy list. Any missing link in that chain, such as
 * quest data, supporters, battle action, condition, trigger list or enemy list, leaves every enemy
 * unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 闇鍋4 - パニックガチャファイン
/// 敵に禍 - 汝の観測者のパニック状態付与を行う
/// </summary>
public class Hagan4EventController : QuestEventControllerBase
{
	protected override void OnFinishSetEnemyData( EventData data )
	{
		if( data == null )
		{
			return;
		}

		// 選択サポーターが武器切り替えスキルを持っているかどうか
		QuestData currentQuestData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
		if( currentQuestData == null )
		{
			return;
		}
		
		List<SupporterData> supporters = currentQuestData.supporterList;
		if( supporters == null || supporters.Count <= 0 )
		{
			return;
		}
		
		// Only the first supporter in the list is consulted.
		SupporterData supporterData = supporters[0];
		if( supporterData == null || supporterData.battleAction == null || supporterData.battleAction.condition == null )
		{
			return;
		}
		
		int[] triggerEnemyIds = supporterData.battleAction.condition.triggerEnemies;
		if( triggerEnemyIds == null )
		{
			return;
		}
		
// generateされた敵ID
		ArrayList enemyDataList = (ArrayList)data.obj;
		if( enemyDataList == null )
		{
			return;
		}
		
		for( int i=0, listCount = enemyDataList.Count; i<listCount; i++ )
		{
			// Entries that are not EnemyData are skipped.
			EnemyData enemyData = enemyDataList[ i ] as EnemyData;
			if( enemyData == null )
			{
				continue;
			}
			
			// 対象敵かどうか
			if( Array.IndexOf( triggerEnemyIds, enemyData.id ) < 0 )
			{
				continue;
			}

// 禍 - 汝の観測者としてパニック効果付与
			
			enemyData.extraAuraType = EnemyData.ExtraAuraType.CanHaganPanic;
		}
	}
}
