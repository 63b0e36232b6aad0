using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ゲームマネージャ 戦闘.
/// クエストのバトルが使う敵データ・報酬と、結果画面への切り替え.
/// </summary>
public partial class GameManager : EL_Singleton<GameManager>
{
	/// <summary>
	/// 次のバトルの敵データを設定します.
	/// </summary>
	public void SetCurrentEnemyDataList( ArrayList enemyDataList )
	{
		currentEnemyDataList = enemyDataList;
	}

	/// <summary>
	/// 共闘の追加報酬(ドロップ)のカード.
	/// </summary>
	public List<CardData> GetRaidAdditionalRewardCardList()
	{
		return m_raidAdditionalRewardCardList;
	}

	/// <summary>
	/// クエストの結果画面へ切り替えます.
	/// 戦闘ログは結果画面の通信(SetNetworkRequest)で送り、結果を受け取ってから切り替わります.
	/// </summary>
	public void RequestQuestResult()
	{
		ChangeScene( SceneState.RESULT );
	}
}
