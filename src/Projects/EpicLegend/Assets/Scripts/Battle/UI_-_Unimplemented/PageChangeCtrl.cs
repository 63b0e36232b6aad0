/*
 * Builds a multi-digit number picker from one NumberCtrlDrum per decimal place, each holding the
 * digits 0 to 9, so a drum's index equals its digit. Drum i holds the 10^i place, and both
 * GetNumber and SetToMaximum rely on that order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PageChangeCtrl : MonoBehaviour 
{
	public void SetToMaximum()
	{
		if (m_max == 0 || m_numDrumList.Count == 0)
		{
			return;
		}

		m_number = m_max;
		string maxStr = m_max.ToString();

		// Digits are applied only when max has exactly as many decimal places as there are drums;
		// otherwise m_number changes but the drums stay as they are.
		if (maxStr.Length != m_numDrumList.Count)
		{
			return;
		}

		for (int i = 0; i < m_numDrumList.Count; i++)
		{
			// Drum i takes the i-th digit from the right: max 250 with three drums sets 0, 5 and
			// 2.
			m_numDrumList[i].SetNumber(int.Parse(maxStr[maxStr.Length - (1 + i)].ToString()));
		}
	}

	public int GetNumber()
	{
		m_number = 0;
		int tmp = 1;
		// Recombines digits by place value: drum values 7, 4 and 0 give 7 + 40 + 0 = 47.
		for(int i = 0;i < m_numDrumList.Count;i++)
		{
			m_number += m_numDrumList[i].GetNumber() * tmp;
			tmp *= 10;
		}
		return m_number;
	}
	#region 初期化処理
	public void Initialize( int cur, int min, int max, int _figure )
	{
		m_number = cur;
		m_numList = new int[_figure];
		m_max = max;
		int numTmp = m_number;
		int digitCount = 0;

		for( int i = 0; i < _figure; i++ )
		{
			// cur 47 with three places gives 7, 4 and 0 in turn.
			int kuraiTmp = numTmp % 10;

			NumberCtrlDrum temp = (Instantiate(Resources.Load("Prefabs/System/NumberCtrlDrum")) as GameObject).GetComponent<NumberCtrlDrum>();
			temp.transform.parent = transform;
			// Centres the row with the ones drum at the right: with three places the drums sit at
			// x 60, 0 and -60.
			temp.transform.localPosition = new Vector3(30 * (_figure - 1) + -60 * i, 0, -1);
			temp.transform.localScale = Vector3.one;

			NumberCtrlDrum.InitData initData = new NumberCtrlDrum.InitData();
			initData.drumList.Add(0);
			initData.drumList.Add(1);
			initData.drumList.Add(2);
			initData.drumList.Add(3);
			initData.drumList.Add(4);
			initData.drumList.Add(5);
			initData.drumList.Add(6);
			initData.drumList.Add(7);
			initData.drumList.Add(8);
			initData.drumList.Add(9);
			initData.curNum = kuraiTmp;
			temp.Initialize(initData);

			m_numDrumList.Add( temp );
			m_numList[i] = kuraiTmp;
			numTmp /= 10;
			digitCount += 1;
		}
	}
	#endregion


	private int m_number;
	private int[] m_numList;
	private int m_max;
	private List<NumberCtrlDrum> m_numDrumList = new List<NumberCtrlDrum>();

}
