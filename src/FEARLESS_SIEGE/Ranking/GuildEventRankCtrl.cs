using UnityEngine;
using System.Collections;

// 順位・ポイント・ルーム番号の数字表示（桁数指定と 0 の表示を加えたもの）
public class GuildEventRankCtrl : RaidRankNumberCtr {

	private bool m_isInitialized = false;
	private bool m_isDispZero = true;	// 0 を表示するか（順位は 0 なら出さない）

	public bool IsInitialized
	{
		get { return m_isInitialized; }
	}

	/// <param name="digit">表示する桁数（足りない桁は 0 で埋める）。-1 なら値の桁数</param>
	/// <param name="isDispZero">値が 0 の時に 0 を表示するか</param>
	public void initialize(int val, Align align, float scale, int digit, bool isDispZero)
	{
		m_isDispZero = isDispZero;
		m_isInitialized = true;
		setValue(val, align, scale, digit);
	}

	// ダイアログの上に出す（数字をダイアログのレイヤーに置く）
	public void initializeAsDialog(int val, Align align, float scale)
	{
		initialize(val, align, scale, -1, true);
		foreach(GameObject obj in m_valueList)
		{
			obj.layer = gameObject.layer;
		}
	}

	public void setValue(int val, Align align, float scale, int digit)
	{
		string text = (val == 0 && !m_isDispZero) ? string.Empty : val.ToString();
		if(digit > 0)
		{
			text = text.PadLeft(digit, '0');
		}
		int max = text.Length;

		for(int i=m_valueList.Count-1; i>=max; i--)
		{
			Destroy((GameObject)m_valueList[i]);
			m_valueList.RemoveAt(i);
		}
		for(int i=m_valueList.Count; i<max; i++)
		{
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Guild/GuildEventNumber"));
			obj.transform.parent = this.transform;
			obj.layer = gameObject.layer;
			m_valueList.Add(obj);
		}

		// 下の桁から並べる
		for(int i=0; i<max; i++)
		{
			GameObject obj = (GameObject)m_valueList[i];
			obj.transform.localPosition = new Vector3(getPosition(align, i, max, scale), 0.0f, 0.0f);
			obj.transform.localScale = new Vector3(scale, scale, 1.0f);
			obj.GetComponent<exSpriteAnimation>().SetFrame("GuildEventNumber", text[max - 1 - i] - '0');
		}
	}
}
