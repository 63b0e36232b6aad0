/*
 * Builds a vertical list of prefab instances under a swipe-controlled parent and sets the swipe
 * range to fit them. It can also slide every item sideways in a staggered animation and then call
 * back. Initialize must run before CreateList, because it stores the prefab and the swipe base
 * position that the range is measured from. During a slide, swiping is off and further MoveList
 * calls are ignored until MoveListComplete resets the state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DefenceListCtrl : MonoBehaviour
{
	[SerializeField] private GameObject m_swipeCtrl = null;

	private List<GameObject> m_objList = new List<GameObject>();
	private State m_state = State.IDLE;
	private float m_moveTarget = 0;
	private Action m_action = null;
	private GameObject m_listPrefab = null;
	private Vector3 m_swipeBasePos;

	private enum State
	{
		IDLE,	// 待機中
		MOVE,	// 移動中
		MAX
	}

	// 生成されているオブジェクト一覧を返す
	public List<GameObject> GetObjList()
	{
		return m_objList;
	}
	

	// 初期化
	public void Initialize(GameObject prefab)
	{
		m_state = State.IDLE;
		m_listPrefab = prefab;

		m_swipeBasePos = m_swipeCtrl.transform.localPosition;
	}


	// リストのオブジェクトを生成する
	public void CreateList(int num, float offset = 120f, float swipeOffset = 50f, int swipeStartCount = 4)
	{
		Vector3 pos = Vector3.zero;
		for (int i = 0; i < num; i++)
		{
			GameObject window = (GameObject)GameObject.Instantiate(m_listPrefab);
			window.transform.parent = m_swipeCtrl.transform;
			window.transform.localPosition = pos;
			// Each item sits offset units below the previous one. Items are appended, so calling
			// CreateList without a reset adds to the existing ones.
			pos -= new Vector3(0, offset, 0);

			m_objList.Add(window);
		}

		// With 6 items, offset 120, swipeOffset 50 and a start count of 4, the range is 50 + 2 *
		// 120 = 290. Four or fewer items give no scrolling.
		setSwipeHeight(num <= swipeStartCount ? 0 : swipeOffset + (num - swipeStartCount) * offset);

		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
	}


	// リスト再設定
	public void ResetListObject(int num, float offset = 120f, float swipeOffset = 50f, int swipeStartCount = 4)
	{
		// 消す
		foreach(GameObject obj in m_objList)
		{
			Destroy(obj);
		}
		m_objList.Clear();

		CreateList(num, offset, swipeOffset, swipeStartCount);
	}


	// リストのオブジェクトを破棄する
	private void DestroyList()
	{
		foreach (GameObject obj in m_objList)
		{
			Destroy(obj);
		}
		m_objList.Clear();
	}


	// スワイプ位置をリセットする
	public void ResetSwipePosition()
	{
		m_swipeCtrl.transform.localPosition = m_swipeBasePos;
	}


	// スワイプの高さを設定
	private void setSwipeHeight(float height)
	{
		EX2D_SwipeController.SwipeInfo info = new EX2D_SwipeController.SwipeInfo();
		info.target = m_swipeCtrl;
		info.pos_min = new Vector2(0, m_swipeBasePos.y);
		// The maximum never falls below the base position, so a negative height still leaves a
		// zero range.
		info.pos_max = new Vector2(0, Mathf.Max(m_swipeBasePos.y, m_swipeBasePos.y + height));
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(info);
	}


	// リストのオブジェクトを移動させる
	public void MoveList(float startX, float endX, Action _act, float timer = 0.2f)
	{
		if (m_state == State.MOVE)
		{
			return;
		}

		m_state = State.MOVE;

		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);

		// 停止させて移動開始
		m_moveTarget = endX;
		m_action = _act;

		// スタート地点までずらす
		foreach (GameObject obj in m_objList)
		{
			Vector3 pos = obj.transform.localPosition;
			// Every item snaps to startX first so the slide begins from the same x.
			obj.transform.localPosition = new Vector3(startX, pos.y, pos.z);
		}

		StartCoroutine("MoveListObject", timer);
	}


	// 各オブジェクトを移動させる
	private IEnumerator MoveListObject(float timer)
	{
		// An empty list finishes at once, so the state and swiping are still restored.
		if (m_objList.Count <= 0)
		{
			MoveListComplete();
			yield break;
		}

		Hashtable moveHash = iTween.Hash(
			new object[]{
				"x", m_moveTarget,
				"islocal", true,
				"time", 0.5f
			}
		);
		for (int i = 0; i < m_objList.Count; ++i)
		{
			// Only the last item carries the completion callback. Each move lasts a fixed 0.5
			// seconds and items start timer seconds apart, so the last item finishes last.
			if (i == m_objList.Count - 1)
			{
				iTween.MoveTo(m_objList[i], iTween.Hash(
					"x", m_moveTarget,
					"islocal", true,
					"time", 0.5f,
					"oncomplete", "MoveListComplete",
					"oncompletetarget", gameObject
				));
			}
			else
			{
				iTween.MoveTo(m_objList[i], moveHash);
				yield return new WaitForSeconds(timer);
			}
		}
	}


	// リストのオブジェクトの移動が終了した
	private void MoveListComplete()
	{
		m_state = State.IDLE;

		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);

		if (m_action != null)
		{
			m_action();
		}
	}
}
