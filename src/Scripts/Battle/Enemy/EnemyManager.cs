using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// バトル中の敵全体の管理
//-------------------------------------------------------------------
public partial class EnemyManager : EL_Singleton<EnemyManager>
{
	//!< 1バトルに出る敵の最大数.
	public const int ENEMY_MAX = 5;

	public enum TreasureState
	{
		None,
		Apper,
		ApperedIdle,
		Open,
		Finish,
	}

	//!< 敵の配置(敵の数-1, 敵の番号).
	public Vector3[][] ENEMY_POS = new Vector3[][] {
		new Vector3[] { new Vector3(0f, 0f, 0f) },
		new Vector3[] { new Vector3(-1.5f, 0f, 0f), new Vector3(1.5f, 0f, 0f) },
		new Vector3[] { new Vector3(-2.5f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(2.5f, 0f, 0f) },
		new Vector3[] { new Vector3(-3.3f, 0f, 0f), new Vector3(-1.1f, 0f, 0f), new Vector3(1.1f, 0f, 0f), new Vector3(3.3f, 0f, 0f) },
		new Vector3[] { new Vector3(-4.0f, 0f, 0f), new Vector3(-2.0f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(2.0f, 0f, 0f), new Vector3(4.0f, 0f, 0f) },
	};

	public Enemy[] enemys = new Enemy[0];
	public Shader m_ShaderBg;
	public Shader m_ShaderTurn;
	public Shader m_ShaderTurnBg;
	public GameObject m_cardAttackEffectExt;

	public int estimateAllBarrierValue;
	public int AllBarrierValue;
	public int ResurrectionCount;
	public bool IsEnabledResurrectionCount;
	public bool IsActiveTimeBom;
	public bool isDropped;
	public int treasureDroppedEnemyIndex = -1;
	public TreasureState treasureState = TreasureState.None;

	private int m_enemyNum;
	private int m_randomSeed;
	private Enemy m_provocationEnemy;
	private bool m_isNeedChangeDisplayTargetPosition;

	public int EnemyNum
	{
		get { return m_enemyNum; }
	}

	//!< バトル開始前の初期化.
	public void Init()
	{
		estimateAllBarrierValue = 0;
		AllBarrierValue = 0;
		ResurrectionCount = 0;
		IsActiveTimeBom = false;
		isDropped = false;
		treasureDroppedEnemyIndex = -1;
		treasureState = TreasureState.None;
		m_provocationEnemy = null;
		m_randomSeed = UnityEngine.Random.Range(0, int.MaxValue);
	}

	//!< 出現する敵の数を設定する(足りない敵はプレハブから作る).
	public void SetEnemyNum(int num)
	{
		m_enemyNum = Mathf.Clamp(num, 0, ENEMY_MAX);
		if (enemys.Length < m_enemyNum)
		{
			Enemy[] list = new Enemy[m_enemyNum];
			for (int i = 0; i < m_enemyNum; i++)
			{
				if (i < enemys.Length && enemys[i] != null)
				{
					list[i] = enemys[i];
					continue;
				}
				GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Enemy"));
				obj.transform.parent = this.transform;
				list[i] = obj.GetComponent<Enemy>();
			}
			enemys = list;
		}
		for (int i = 0; i < enemys.Length; i++)
		{
			enemys[i].gameObject.SetActive(i < m_enemyNum);
		}
	}

	//!< クエストステップの敵データから敵を用意する(データは InitEnemyDataList で渡す).
	public ArrayList SetupEnemyList(ArrayList enemyDataList, bool isResume)
	{
		ArrayList ret = new ArrayList();
		if (enemyDataList != null)
		{
			foreach (EnemyData data in enemyDataList)
			{
				if (ret.Count >= ENEMY_MAX)
				{
					break;
				}
				ret.Add(data);
			}
		}
		SetEnemyNum(ret.Count);
		SetupEnemyPosition(false);
		return ret;
	}

	//!< 敵にパラメーターを渡す.
	public void InitEnemyDataList(bool isResume, ArrayList enemyDataList)
	{
		for (int i = 0; i < m_enemyNum && i < enemyDataList.Count; i++)
		{
			Enemy enemy = enemys[i];
			enemy.SetEnemyData((EnemyData)enemyDataList[i], isResume);
			enemy.SetOrbPosition(i);
			enemy.Init(default(Vector3));
		}
	}

	public void SetupEnemyPosition(bool isMove)
	{
		if (m_enemyNum <= 0)
		{
			return;
		}
		Vector3[] posList = ENEMY_POS[m_enemyNum - 1];
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].SetupPosition(posList[i], !isMove);
		}
	}

	//!< 5体表示用の配置か.
	public bool IsExtensionEnemy()
	{
		return m_enemyNum >= ENEMY_MAX;
	}

	public Enemy[] GetAllEnemy()
	{
		Enemy[] ret = new Enemy[m_enemyNum];
		Array.Copy(enemys, ret, m_enemyNum);
		return ret;
	}

	public Enemy GetEnemy(int index)
	{
		if (index < 0 || index >= m_enemyNum)
		{
			return null;
		}
		return enemys[index];
	}

	public int FindEnemyIndex(Enemy enemy)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (enemys[i] == enemy)
			{
				return i;
			}
		}
		return -1;
	}

	public int GetAliveEnemyNum()
	{
		int num = 0;
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				num++;
			}
		}
		return num;
	}

	//!< 倒した敵の数(isWithEscape: 逃走した敵も数える).
	public int GetDeathNum(bool isWithEscape)
	{
		int num = 0;
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				continue;
			}
			if (!isWithEscape && enemys[i].IsEscaped())
			{
				continue;
			}
			num++;
		}
		return num;
	}

	public List<Enemy> GetDeathEnemy()
	{
		List<Enemy> ret = new List<Enemy>();
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (enemys[i].IsDead())
			{
				ret.Add(enemys[i]);
			}
		}
		return ret;
	}

	//!< 敵が全滅したか.
	public bool IsDead()
	{
		return GetAliveEnemyNum() == 0;
	}

	//!< 復活する敵を除いて全滅したか.
	public bool IsDeadWithoutRevival()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead() || enemys[i].GetRevivalEnemyId() > 0)
			{
				return false;
			}
		}
		return true;
	}

	public bool IsAllDeadWithoutRevialEnemy()
	{
		return IsDeadWithoutRevival();
	}

	//!< バトル終了(敵全滅).
	public bool IsFinish()
	{
		return m_enemyNum > 0 && IsDeadWithoutRevival();
	}

	public Enemy GetRandomEnemy()
	{
		if (m_enemyNum <= 0)
		{
			return null;
		}
		return enemys[UnityEngine.Random.Range(0, m_enemyNum)];
	}

	public Enemy GetRandomAliveEnemy()
	{
		List<Enemy> alive = new List<Enemy>();
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				alive.Add(enemys[i]);
			}
		}
		if (alive.Count == 0)
		{
			return null;
		}
		return alive[UnityEngine.Random.Range(0, alive.Count)];
	}

	public int GetRandomSeed()
	{
		return m_randomSeed;
	}

	public void SetRandomSeed(int seed)
	{
		m_randomSeed = seed;
	}

	//!< 全ての敵が待機中か行動不能か.
	public bool IsIdleOrDisableAll()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsIdleOrDisable())
			{
				return false;
			}
		}
		return true;
	}

	public bool IsAttacking()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (enemys[i].IsAttackAction() && !enemys[i].IsDeadOrDisable())
			{
				return true;
			}
		}
		return false;
	}

	public bool IsFinishEnemyDamage()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDamageEnd())
			{
				return false;
			}
		}
		return true;
	}

	public bool IsCountering()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (enemys[i].IsCountering())
			{
				return true;
			}
		}
		return false;
	}

	public bool HasCounter()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead() && enemys[i].HasCounter())
			{
				return true;
			}
		}
		return false;
	}

	public bool IsDeathAfterAttacking()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (enemys[i].IsDeathAfterAttacking())
			{
				return true;
			}
		}
		return false;
	}

	public bool IsFinishAngryEffect()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsFinishAngryEffect())
			{
				return false;
			}
		}
		return true;
	}

	public bool CheckAngryModeTiming(bool canShowInfo = false)
	{
		bool ret = false;
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead() && enemys[i].CheckAngryModeTiming(canShowInfo))
			{
				ret = true;
			}
		}
		return ret;
	}

	public bool CheckAngryModeTimingWithIndex(int index)
	{
		Enemy enemy = GetEnemy(index);
		return enemy != null && !enemy.IsDead() && enemy.CheckAngryModeTiming();
	}

	public bool ExistsEnemyHasBuff(Enemy.BuffType type)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead() && enemys[i].GetBuff(type) != null)
			{
				return true;
			}
		}
		return false;
	}

	//!< 挑発中の敵.
	public Enemy GetProvocationEnemy()
	{
		if (m_provocationEnemy != null && m_provocationEnemy.IsDead())
		{
			m_provocationEnemy = null;
		}
		return m_provocationEnemy;
	}

	public void SetProvocationEnemy(Enemy enemy)
	{
		m_provocationEnemy = enemy;
	}

	public bool IsExistProvocationEnemy()
	{
		return GetProvocationEnemy() != null;
	}

	public bool GetIsNeedChangeDisplayTargetPosition()
	{
		return m_isNeedChangeDisplayTargetPosition;
	}

	public void SetIsNeedChangeDisplayTargetPosition(bool isNeed)
	{
		m_isNeedChangeDisplayTargetPosition = isNeed;
	}

	public void IncrementResurrectionCount()
	{
		ResurrectionCount++;
	}

	//-----------------------------------------------------------
	// 全ての敵への一斉処理.
	//-----------------------------------------------------------
	public void SetTurnStartHP()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].SetTurnStartHP();
		}
	}

	public void ClearTurnUsedSkill()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].ClearTurnUsedSkill();
		}
	}

	public void AddTurnUsedSkill(int skillType)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].AddTurnUsedSkill(skillType);
		}
	}

	public void SetupTurn()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				enemys[i].SetupTurn();
			}
		}
	}

	public void FirstUpdateByTurn()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				enemys[i].FirstUpdateByTurn();
			}
		}
	}

	public void UpdateByProcessBuff()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				enemys[i].UpdateByProcessBuff();
			}
		}
	}

	public void ApplyBuffParam(bool isResume)
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].ApplyBuffParam(isResume);
		}
	}

	public void PoisonDamage()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				enemys[i].PoisonDamage();
			}
		}
	}

	public void PrepareCounterParam()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].PrepareCounterParam();
		}
	}

	public void DoCounter()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				enemys[i].DoCounter();
			}
		}
	}

	public void ResetContractDamage()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].ResetContractDamage();
		}
	}

	public void DeleteTargetEffect()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].DeleteTargetEffect();
		}
	}

	public void DestroyBuffAll()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].DestroyBuffs();
		}
	}

	public void SetupAngryMode()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (!enemys[i].IsDead())
			{
				enemys[i].SetupAngryMode();
			}
		}
	}

	public void UpdateStunStateAfterSyncEnemy()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			enemys[i].UpdateStunStateAfterSyncEnemy();
		}
	}

	public void ForceChangeToSubAttrCard()
	{
		for (int i = 0; i < m_enemyNum; i++)
		{
			if (enemys[i].IsAngryMode())
			{
				enemys[i].SetSubAttrCardImage();
			}
		}
	}
}
