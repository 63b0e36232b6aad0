/*
 * Keeps the on-screen defence enemies in step with the enemy list held by DefenceManager.
 * updateEnemies creates a character for each new server entry, refreshes HP on known ones and
 * releases those the server no longer lists. Each enemy holds one route number from a sky or land
 * RouteSelect pool, and both removal paths push that number back so later enemies can reuse it.
 * Initialize must run first, since it fills the pools and sets the parent for new characters.
 * Update is meant to be called every frame and sweeps out expired enemies every three seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class DefenceEnemyManager
{
	/// <summary>
	/// Route numbers 0 to 4 per path type; with all five in use, popRoute returns -1 for the next
	/// enemy of that type.
	/// </summary>
	private static readonly int ENEMY_ROUTE_SKY_MAX = 5;
	private static readonly int ENEMY_ROUTE_LAND_MAX = 5;
	private static readonly float UPDATE_TIME = 3f;

	private RouteSelect m_routeSelectSky = new RouteSelect();
	private RouteSelect m_routeSelectLand = new RouteSelect();
	/// <summary>
	/// Local mirror of the server enemies, re-sorted by end time after any add or release so list
	/// order matches window depth.
	/// </summary>
	private List<LocalEnemyData> m_enemyCtrlList = new List<LocalEnemyData>();

	private DefenceField m_fieldObj;
	private GameObject m_charaRootObj;
	private System.Func<GameObject, Vector3, GameObject> m_enemyTouchAction;

	private float m_updateTime = 0f;

	public bool IsEnemyEmpty()
	{
		return (m_enemyCtrlList.Count == 0);
	}

	public List<GameObject> GetEnemyObjList()
	{
		List<GameObject> list = new List<GameObject>();
		foreach (LocalEnemyData d in m_enemyCtrlList)
		{
			list.Add(d.m_obj.gameObject);
		}
		return list;
	}


	// 管理オブジェクト初期化
	public void Initialize(DefenceField _fieldObj, GameObject charaRootObj, System.Func<GameObject, Vector3, GameObject> touchAction)
	{
		m_fieldObj = _fieldObj;
		m_charaRootObj = charaRootObj;
		m_enemyTouchAction = touchAction;

		m_routeSelectSky.Initialize(ENEMY_ROUTE_SKY_MAX);
		m_routeSelectLand.Initialize(ENEMY_ROUTE_LAND_MAX);
	}


	public void Update()
	{
		m_updateTime += Time.deltaTime;
		if (m_updateTime >= UPDATE_TIME)
		{
			// Subtracting keeps the overshoot, e.g. 3.02 leaves 0.02, so sweeps stay about three
			// seconds apart.
			m_updateTime -= UPDATE_TIME;
			UpdateEnemyTime();
		}
	}


	// 敵の終了時間更新（消去）
	private void UpdateEnemyTime()
	{
		// Expired entries are gathered first because removing from m_enemyCtrlList while iterating
		// it would throw.
		List<LocalEnemyData> list = new List<LocalEnemyData>();
		foreach (LocalEnemyData d in m_enemyCtrlList)
		{
			// CompareTo below zero means the end time is earlier than the current time.
			if (d.endTime.CompareTo(DefenceManager.GetInstance().GetNowTime()) < 0)
			{
				list.Add(d);
			}
		}
		foreach (LocalEnemyData d in list)
		{
			((d.m_routeType == DefenceField.PathType.SKY) ? m_routeSelectSky : m_routeSelectLand).pushRoute(d.m_routeNo);
			m_enemyCtrlList.Remove(d);
		}
	}


	// 敵の一覧更新
	public void updateEnemies()
	{
		List<DefenceEnemyData> serverList = DefenceManager.GetInstance().GetEnemyList();
		List<LocalEnemyData> pickList = new List<LocalEnemyData>();
		bool isRefreshDepth = false;

		// 更新
		foreach (DefenceEnemyData serverEnemy in serverList)
		{
			// サーバーのデータをローカルに置き換え
			bool isNewEnemy = true;

			// 表示時間が過ぎた敵がいた場合
			if (GetRestMin(serverEnemy.endTime) < 0)
			{
				// Entries already past their end time are neither created nor updated here.
				continue;
			}

			// すでにいるかチェック
			foreach (LocalEnemyData localEnemy in m_enemyCtrlList)
			{
				// すでにいる
				if (localEnemy.m_enemyID == serverEnemy.enemyID && localEnemy.m_roomID == serverEnemy.roomID)
				{
					// An entry counts as known only when both enemy ID and room ID match.
					isNewEnemy = false;

					// 情報だけ更新
					localEnemy.m_nowHP = serverEnemy.hp;
					localEnemy.m_maxHP = serverEnemy.maxHp;

					break;
				}
			}

			// いない
			if (isNewEnemy)
			{
				// A new enemy changes the ordering, so depths are recomputed at the end.
				isRefreshDepth = true;

				// 新規敵制御
				LocalEnemyData newEnemy = new LocalEnemyData();

				// ルートを設定
				newEnemy.m_obj = (DefenceCharaCtrl)CreateEnemy().GetComponent(typeof(DefenceCharaCtrl));
				newEnemy.m_enemyID = serverEnemy.enemyID;
				newEnemy.m_roomID = serverEnemy.roomID;
				newEnemy.m_symbol = serverEnemy.moveType;
				// Only the SKY move type uses sky routes; every other type goes to the land pool.
				newEnemy.m_routeType = (serverEnemy.moveType == DefenceEnemyData.SymbolType.SKY) ? DefenceField.PathType.SKY : DefenceField.PathType.LAND;
				RouteSelect routeSelect = (newEnemy.m_routeType == DefenceField.PathType.SKY) ? m_routeSelectSky : m_routeSelectLand;
				if (serverEnemy.isSceneOver)
				{
					// The route saved on the server entry is reclaimed so the enemy keeps its
					// path; popRoute(no) leaves the pools alone if that number is not free.
					newEnemy.m_routeNo = serverEnemy.savedRouteNo;
					routeSelect.popRoute(newEnemy.m_routeNo);
				}
				else
				{
					newEnemy.m_routeNo = routeSelect.popRoute();
					// Writing the chosen route back to the server entry is what lets the branch
					// above restore it later; it may be -1 when the pool is empty.
					serverEnemy.savedRouteNo = newEnemy.m_routeNo;
				}

				// 残り時間の設定
				newEnemy.startTime = serverEnemy.startTime;
				newEnemy.endTime = serverEnemy.endTime;

				// HPの設定
				newEnemy.m_nowHP = serverEnemy.hp;
				newEnemy.m_maxHP = serverEnemy.maxHp;

				// 総合時間の設定
				newEnemy.totalMin = (newEnemy.endTime - newEnemy.startTime).TotalMinutes;

				// 敵制御を初期化
				newEnemy.m_obj.Initialize(
					newEnemy.m_enemyID,
					newEnemy.m_roomID,
					newEnemy.m_nowHP,
					newEnemy.m_maxHP,
					newEnemy.m_symbol,
					serverEnemy.difficultType,
					newEnemy.m_routeType,
					newEnemy.m_routeNo,
					newEnemy.startTime,
					newEnemy.endTime,
					m_fieldObj,
					serverEnemy.isSceneOver,
					m_enemyTouchAction
				);

				// リストに追加
				m_enemyCtrlList.Add(newEnemy);
			}
		}


		// いなくなった敵を探す
		foreach (LocalEnemyData localEnemy in m_enemyCtrlList)
		{
			// Assumed gone until a matching entry is found in the server list.
			bool isDeleteEnemy = true;

			// すでにいるかチェック
			foreach (DefenceEnemyData serverEnemy in serverList)
			{
				// すでにいる
				if (localEnemy.m_enemyID == serverEnemy.enemyID && localEnemy.m_roomID == DefenceManager.GetInstance().GetRoomInfo().roomID)
				{
					isDeleteEnemy = false;

					break;
				}
			}

			// ここにきたら、ローカルにいてサーバーにいない敵
			if (isDeleteEnemy)
			{
				isRefreshDepth = true;

				// ルートを開放して始末
				((localEnemy.m_routeType == DefenceField.PathType.SKY) ? m_routeSelectSky : m_routeSelectLand).pushRoute(localEnemy.m_routeNo);
				// The route is freed right away, but list removal waits for pickList because this
				// loop is still iterating m_enemyCtrlList.
				localEnemy.m_obj.RequestDie();

				pickList.Add(localEnemy);
			}
			else
			{
				// 通常の情報更新
				localEnemy.m_obj.UpdateEnemyInfo(localEnemy.m_nowHP, localEnemy.m_maxHP, GetRestMin(localEnemy.endTime));
			}
		}

		// 消す
		foreach (LocalEnemyData localEnemy in pickList)
		{
			m_enemyCtrlList.Remove(localEnemy);
		}

		// 深度の再ソート
		if (isRefreshDepth)
		{
			// Skipped when only HP changed, since the order by end time is unaffected.
			SortEnemyWindowDepth();
		}
	}


	// 敵のソートと深度設定
	private void SortEnemyWindowDepth()
	{
		// Ascending by end time, so the enemy ending soonest comes first and gets depth 0.
		m_enemyCtrlList.Sort((LocalEnemyData x, LocalEnemyData y) =>
		{
			double res = (x.endTime - y.endTime).TotalSeconds;
			if (res < 0)
				return -1;
			else if (res > 0)
				return 1;
			return 0;
		});

		float depth = 0f;
		foreach (LocalEnemyData localEnemy in m_enemyCtrlList)
		{
			localEnemy.m_obj.SetWindowDepth(depth);
			// Depths step by 4: three enemies get 0, 4 and 8.
			depth += 4f;
		}
	}


	// 敵の生成
	private GameObject CreateEnemy()
	{
		// The prefab is loaded from Resources on each call and parented under the character root
		// set in Initialize.
		GameObject obj = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceChara"));
		obj.transform.parent = m_charaRootObj.transform;
		return obj;
	}


	// 残り時間を取得(分)
	private double GetRestMin(System.DateTime endTime)
	{
		System.DateTime nowTime = DefenceManager.GetInstance().GetNowTime();
		// Negative once the end time has passed; 90 seconds left gives 1.5.
		return (endTime - nowTime).TotalMinutes;
	}


	// クラス

	class RouteSelect
	{
		/// <summary>
		/// A route number moves between these two lists; pushRoute keeps it from appearing twice in
		/// the unused list.
		/// </summary>
		private List<int> m_usedRoute = new List<int>();
		private List<int> m_unusedRoute = new List<int>();

		public void Initialize(int maxNum)
		{
			for (int i = 0; i < maxNum; ++i)
			{
				m_unusedRoute.Add(i);
			}
		}

		// 使っていないのからランダムで取る
		public int popRoute()
		{
			if (m_unusedRoute.Count == 0)
			{
				return -1;
			}

			// Random.Range with ints excludes the upper bound, so index falls in 0 to Count-1.
			int index = Random.Range(0, m_unusedRoute.Count);
			int res = m_unusedRoute[index];

			m_usedRoute.Add(res);
			m_unusedRoute.RemoveAt(index);

			return res;
		}

		// 指定した番号を取る
		public void popRoute(int no)
		{
			// If the number is not among the unused ones, nothing is marked as used.
			if (m_unusedRoute.Count == 0)
			{
				return;
			}

			for (int i = 0; i < m_unusedRoute.Count; ++i)
			{
				if (m_unusedRoute[i] == no)
				{
					m_usedRoute.Add(no);
					m_unusedRoute.RemoveAt(i);
					break;
				}
			}
		}

		// 使われているのを戻す
		public void pushRoute(int no)
		{
			int index = 0;
			// 当該番号を探す
			for (; index < m_usedRoute.Count; ++index)
			{
				if (m_usedRoute[index] == no)
				{
					m_usedRoute.RemoveAt(index);
					break;
				}
			}

			// 念のためダブりチェック
			for (index = 0; index < m_unusedRoute.Count; ++index)
			{
				if (m_unusedRoute[index] == no)
				{
					return;
				}
			}

			// Reached only when the number was not already free, so pushing the same number twice
			// leaves one copy.
			m_unusedRoute.Add(no);
		}
	}

	class LocalEnemyData
	{
		public DefenceCharaCtrl m_obj = null;

		public int m_enemyID;
		public long m_roomID;
		public int m_nowHP = 0;
		public int m_maxHP = 0;
		public DefenceEnemyData.SymbolType m_symbol;

		public DefenceField.PathType m_routeType;
		public int m_routeNo;

		public System.DateTime startTime;
		public System.DateTime endTime;
		/// <summary>
		/// Total display span in minutes from start to end time.
		/// </summary>
		public double totalMin;
	}
}
