using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 1バトル分の敵のデータ (クエストステップの "BattleEnemies")
/// </summary>
public class BattleEnemyData
{
	/// <summary>敵(EnemyData)のリスト</summary>
	public ArrayList enemyDataList = new ArrayList();

	/// <summary>分裂用に取っておく、読んだ時点の敵のコピー</summary>
	public List<EnemyData> enemyBaseList = new List<EnemyData>();

	/// <summary>分裂した敵 (出現位置がキー)</summary>
	public Dictionary<int, EnemyData> divisionEnemyData = new Dictionary<int, EnemyData>();

	/// <summary>分裂した敵を倒した数</summary>
	public int divisionDeathNum;

	/// <summary>
	/// 読んだ時点の敵をコピーして取っておく
	/// </summary>
	public void CreateEnemyBaseDic()
	{
		// Clearing first keeps repeated calls from piling up duplicate entries. Each entry goes
		// through CopyEnemyData rather than being stored by reference.
		enemyBaseList.Clear();
		// foreach casts each ArrayList element to EnemyData, so an element of any other type
		// throws InvalidCastException here.
		foreach (EnemyData enemy in enemyDataList)
		{
			enemyBaseList.Add(EnemyData.CopyEnemyData(enemy));
		}
	}

	public void ReleaseAllTexture()
	{
		foreach (EnemyData enemy in enemyDataList)
		{
			enemy.ReleaseAllTexture();
		}
	}

	public void printData()
	{
		Debug.Log("BattleEnemyData enemy:" + enemyDataList.Count + " division:" + divisionEnemyData.Count);
	}
}
