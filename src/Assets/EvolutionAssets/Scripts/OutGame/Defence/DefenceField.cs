/*
 * Holds the land and sky route lists and the enemy attack points. Routes are handed out by clamped
 * index, and every route's path is regenerated on each Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class DefenceField : MonoBehaviour
{

	[SerializeField] List<DefencePath> m_landPathData = null;
	[SerializeField] List<DefencePath> m_skyPathData = null;
	[SerializeField] List<GameObject> m_attackPoint = null;

	public enum PathType
	{
		LAND,	// 地上
		SKY,	// 空中
		MAX,
	}

	// ルートの取得
	public DefencePath getPathData(PathType type, int num)
	{
		if (type == PathType.LAND)
		{
			if (num >= m_landPathData.Count)
			{
				// Out-of-range indices clamp: too large gives the last route and negative gives
				// the first. Any type other than LAND reads the sky list.
				return m_landPathData[m_landPathData.Count - 1];
			}
			else if (num < 0)
			{
				return m_landPathData[0];
			}
			else
			{
				return m_landPathData[num];
			}
		}
		else
		{
			if (num >= m_skyPathData.Count)
			{
				return m_skyPathData[m_skyPathData.Count - 1];
			}
			else if (num < 0)
			{
				return m_skyPathData[0];
			}
			else
			{
				return m_skyPathData[num];
			}
		}
	}

	// 敵の攻撃先を取得
	public Vector3 GetAttackPoint(int no)
	{
		if (no >= m_attackPoint.Count || no < 0)
		{
			// Out-of-range numbers give Vector3.zero rather than throwing.
			return Vector3.zero;
		}

		return m_attackPoint[no].transform.position;
	}


	// モデルのルートを作成
	public void Initialize()
	{
		foreach (DefencePath path in m_landPathData)
		{
			path.GenerateRoutePath();
		}
		foreach (DefencePath path in m_skyPathData)
		{
			path.GenerateRoutePath();
		}
	}


	void Start()
	{

	}

	void Update()
	{
		Initialize();
	}
}
