/*
 * Turns an ordered list of node objects into a path and returns positions along it for a
 * normalized time from 0 to 1. GenerateRoutePath caches one weighted length per node pair and
 * their total. The time-based lookups walk those lengths through GetBetweenPath to find a segment
 * index and a fraction within it. Paths with three or more nodes follow a Catmull-Rom style cubic
 * Hermite curve, and shorter ones use straight lines. When m_isDrawLine is set, Update samples the
 * curve into a LineRenderer.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefencePath : MonoBehaviour
{
	[SerializeField]
	private bool			m_isDrawLine;
	[SerializeField] 
	private List<DefencePathNode>	m_pathList;
	/// <summary>
	/// Holds one entry per adjacent node pair, and m_pathTotalLength is their sum; both stay empty
	/// or zero until GenerateRoutePath runs.
	/// </summary>
	private List<float>		m_pathLength	= new List<float>();
	private float			m_pathTotalLength;
	private LineRenderer	m_pathLine;
	/// <summary>
	/// Makes the line build once while drawing stays on, so later node moves are not redrawn until
	/// drawing is toggled off and on.
	/// </summary>
	private bool			m_isLineCreate;
		
	private void Start()
	{
		m_pathLine        = gameObject.AddComponent<LineRenderer>();
		// Vertices are node localPositions, so local space lines up when the nodes are children of
		// this object.
		m_pathLine.useWorldSpace = false;
		m_isLineCreate = false;
	}

	private void Update()
	{
		if(m_isDrawLine)
		{
			if(!m_isLineCreate)
			{
				m_pathLine.enabled = true;
				// The 20 samples at 0.05 steps cover times 0.0 to 0.95.
				m_pathLine.SetVertexCount(20);
				for(int no=0; no<20; no++)
				{
					Vector3 pos = GetPathTarget(0.05f * no);
					m_pathLine.SetPosition(no, pos);
				}
				m_isLineCreate = true;
			}
		}
		else
		{
			m_pathLine.enabled = false;
			m_isLineCreate = false;
		}
	}

	//
	//	経路のノードタイプの取得
	public DefencePathNode.Type getNodeType(float time)
	{
		int pathNo;
		float div;
		
		GetBetweenPath(time, out pathNo, out div);
		
		// Reads the node at the start of the segment the time falls in; for time 1.0 the index can
		// be the last node.
		return getNodeType(pathNo);
	}
	
	public float getNodeParam(float time)
	{
		int pathNo;
		float div;
		
		GetBetweenPath(time, out pathNo, out div);
		
		return getNodeParam(pathNo);
	}
	
	public DefencePathNode.Type getNodeType(int pathNo)
	{
		return m_pathList[pathNo].GetNodeType();
	}
	
	public float getNodeParam(int pathNo)
	{
		return m_pathList[pathNo].getParam();
	}

	//
	//	経路の作成
	public void GenerateRoutePath()
	{
		m_pathTotalLength = 0.0f;
		m_pathLength.Clear();
		for(int no=0; no<m_pathList.Count-1; ++no)
		{
			Vector3 from		= m_pathList[no].gameObject.transform.localPosition;
			Vector3 to			= m_pathList[no+1].gameObject.transform.localPosition;
			float 	diffLength	= Vector3.Distance(from, to);
			// A SPEED node scales its outgoing segment, e.g. 10 units with param 2 counts as 20,
			// so that segment takes a larger share of the time.
			if(m_pathList[no].GetNodeType() == DefencePathNode.Type.SPEED)
			{
				diffLength	*= m_pathList[no].getParam();
			}
			m_pathLength.Add(diffLength);
			m_pathTotalLength += diffLength;
		}
	}
	
	//
	//	経路上の座標を見つける.
	//	timeは0.0～1.0までの値
	public Vector3 GetPathTarget(float time)
	{
		// With fewer than 3 nodes there are no neighbours for tangents, so straight interpolation
		// is used.
		if(m_pathList.Count < 3)
		{
			return GetLinearPath(time);
		}
		int pathNo;
		float div;

		GetBetweenPath(time, out pathNo, out div);

		return GetCatmullRomPath(pathNo, div);
	}
	//	経路上の座標を見つける.
	//	pathNoの区間間の比率になっている
	public Vector3 GetPathTarget(int no, float time)
	{
		// Here the fraction is the raw curve parameter of segment no, not weighted by length.
		return GetCatmullRomPath(no, time);
	}
	//
	//	座標取得の取得.
	public int GetPathCount()
	{
		return m_pathList.Count;
	}

	private void GetBetweenPath(float time, out int pathNo, out float div)
	{
		// Example: lengths [4, 6] and time 0.7 give length 7, which passes the first segment and
		// leaves 3, so pathNo is 1 and div is 0.5.
		time = Mathf.Min(1.0f, Mathf.Max(0.0f, time));
		float length = time * m_pathTotalLength;
		int no=0;
		foreach(var workLength in m_pathLength)
		{
			if(length <= workLength)
			{
				div = length / workLength;
				pathNo = no;
				return;
			}
			length -= workLength;
			++no;
		}
		// Reached when no segment absorbs the remaining length, such as an empty list, and it
		// points at the node after the last segment.
		div = 1.0f;
		pathNo = m_pathLength.Count;
	}

	//	線形で座標を取得する.
	private Vector3 GetLinearPath(float time)
	{
		// 戻り値
		Vector3		result	= Vector3.zero;
		
		{
			// 区分け比率
			float div;
			// 比率から区分された座標を取得する.
			int pathNo;
			GetBetweenPath(time, out pathNo, out div);

			// Past the last segment there is no next node, so the end node is returned as is.
			if(pathNo < m_pathLength.Count)
			{
				Vector3 from	= m_pathList[pathNo].gameObject.transform.localPosition;
				Vector3 to	= m_pathList[pathNo+1].gameObject.transform.localPosition;
				result = from + (to - from) * div;
			}
			else
			{
				result = m_pathList[pathNo].gameObject.transform.localPosition;
			}
		}
		return result;
	}
	
	//	catmullRom曲線を使って補間された座標.
	private Vector3 GetCatmullRomPath(int pathNo, float time)
	{
		// 計算に使う時間
		float 	t	= time;
		// パスの開始番号
		int		p	= pathNo;

		// 終了地点
		if( p + 1 >= m_pathList.Count)
		{
			// Indexes at or after the last node clamp to that node's position.
			return m_pathList[m_pathList.Count-1].gameObject.transform.localPosition;
		}

		// あたりの点から係数を貰ってくる
		Vector3	v1;	// 開始地点から係数算出点を出す
		// Each tangent is half the span between neighbouring nodes; at the first node the
		// segment's own chord is used instead.
		if(p <= 0)
		{
			v1	= (m_pathList[p+1].gameObject.transform.localPosition - m_pathList[p].gameObject.transform.localPosition) / 2.0f;
		}
		else
		{
			v1	= (m_pathList[p+1].gameObject.transform.localPosition - m_pathList[p-1].gameObject.transform.localPosition) / 2.0f;
		}

		Vector3	v2;	// 終了地点から係数算出点を出す
		// At the final segment there is no node after p+1, so the segment chord is used again.
		if(p+2 >= m_pathList.Count)
		{
			v2	= (m_pathList[p+1].gameObject.transform.localPosition - m_pathList[p].gameObject.transform.localPosition) / 2.0f;;
		}
		else
		{
			v2	= (m_pathList[p+2].gameObject.transform.localPosition - m_pathList[p].gameObject.transform.localPosition) / 2.0f;;
		}
		// 曲線から求める
		return GetFergusonCoons(t, m_pathList[p].gameObject.transform.localPosition, m_pathList[p+1].gameObject.transform.localPosition, v1, v2);
	}
	
	//
	//	point1 :	開始地点
	//	point2 : 	開始地点から見た終了地点
	//	vec1 :		開始地点からみたベクトル
	//	vec2 :		終了地点から見たベクトル
	private	Vector3 GetFergusonCoons(float t, Vector3 p1, Vector3 p2, Vector3 v1, Vector3 v2)
	{
		// t^3成分
		Vector3		ans1	= (2.0f*p1 - 2.0f*p2 + v1 + v2) * Mathf.Pow(t, 3);
		// t^2成分
		Vector3		ans2	= (-3.0f*p1 + 3.0f*p2 - 2.0f*v1 - v2) * Mathf.Pow(t, 2);
		// t^1成分
		Vector3		ans3	= v1 * t;
		// t^0成分
		Vector3		ans4	= p1;
		// 答えの
		return ans1+ans2+ans3+ans4;
	}
	
	//
	//	point1 :	開始地点
	//	point2 : 	開始地点から見た終了地点
	//	vec1 :		開始地点からみたベクトル
	//	vec2 :		終了地点から見たベクトル
	//	任意の点から接線ベクトルを算出する
	private	Vector3 GetFergusonCoonsSlope(float t, Vector3 p1, Vector3 p2, Vector3 v1, Vector3 v2)
	{
		// t^3成分
		Vector3		ans1	= (2.0f*p1 - 2.0f*p2 + v1 + v2) * 3 * Mathf.Pow(t, 2);
		// t^2成分
		Vector3		ans2	= (-3.0f*p1 + 3.0f*p2 - 2.0f*v1 - v2) * 2 * t;
		// t^1成分
		Vector3		ans3	= v1;
		// 答えの
		return ans1+ans2+ans3;
	}
}
