/*
 * Shows an integer as a row of digit sprites, using one GuildEventNumber prefab instance per
 * digit, each parented under this object. The list holds digits least significant first, so index
 * 0 is the ones digit, and getPosition turns an index, the digit count, the alignment and the
 * scale into an x offset. initialize builds a row from nothing, setValue grows or shrinks the
 * existing row to the new digit count and resets every frame, and ReplacePos lays out the existing
 * digits again.
 */
using UnityEngine;
using System.Collections;

public class RaidRankNumberCtr : MonoBehaviour {

	protected ArrayList m_valueList = new ArrayList();
	public enum Align
	{
		ALIGN_RIGHT = 0,
		ALIGN_CENTER,
		ALIGN_LEFT,
	}

	// Use this for initialization
	void Start () {
	
	}

	public void initialize(int val, Align align = Align.ALIGN_RIGHT, float scale = 1.0f)
	{
		// A negative value produces no digits at all.
		int max = val>=0 ? val.ToString().Length : 0;
		for(int i=0; i<max; i++)
		{
			// Example: 305 sets frame 5 at index 0, frame 0 at index 1 and frame 3 at index 2.
			int num = val % 10;
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Guild/GuildEventNumber"));
			obj.GetComponent<exSpriteAnimation>().SetFrame("GuildEventNumber", num);
			obj.transform.parent = this.transform;
			obj.transform.localPosition = new Vector3(getPosition(align, i, max, scale), 0.0f, 0.0f);
			obj.transform.localScale = new Vector3(scale, scale, 1.0f);
			m_valueList.Add(obj);
			val /= 10;
		}
	}
	
	public void setValue(int val, Align align = Align.ALIGN_RIGHT, float scale = 1.0f)
	{
		int max = val.ToString().Length;
		// New digits are placed using the new digit count, while existing digits keep their old x
		// positions; ReplacePos realigns the whole row.
		if(m_valueList.Count < max)
		{
			for(int i=m_valueList.Count; i<max; i++)
			{
				GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Guild/GuildEventNumber"));
				obj.transform.parent = this.transform;
				obj.transform.localPosition = new Vector3(getPosition(align, i, max, scale), 0.0f, 0.0f);
				obj.transform.localScale = new Vector3(scale, scale, 1.0f);
				m_valueList.Add(obj);
			}
		}
		else if(m_valueList.Count > max)
		{
			// Surplus high-order digits are destroyed from the end, and then their list entries
			// are removed.
			for(int i=m_valueList.Count-1; i>=max; i--)
			{
				GameObject obj = (GameObject)m_valueList[i];
				Destroy(obj);
			}
			m_valueList.RemoveRange(max, m_valueList.Count-max);
		}
		
		for(int i=0; i<max; i++)
		{
			int num = val % 10;
			GameObject obj = (GameObject)m_valueList[i];
			obj.GetComponent<exSpriteAnimation>().SetFrame("GuildEventNumber", num);
			val /= 10;
		}
	}

	public void ReplacePos(RaidRankNumberCtr.Align align, float scale)
	{
		for(int i=0; i<m_valueList.Count; i++)
		{
			GameObject obj = (GameObject)m_valueList[i];
			obj.transform.localPosition = new Vector3( getPosition(align, i, m_valueList.Count, scale), 0.0f, 0.0f );
		}
	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Digits are 80 units apart, times the scale. With ALIGN_CENTER, 3 digits and scale 1, indices
	/// 0, 1 and 2 sit at x 80, 0 and -80, so the row is centred on 0. With ALIGN_RIGHT, index 0
	/// sits at 0 and higher digits go left. With ALIGN_LEFT, higher indices go to positive x.
	/// </summary>
	protected float getPosition( Align align, int pos, int digit, float scale )
	{
		float result = 0.0f;
		switch( align )
		{
		case Align.ALIGN_RIGHT:
			result = -80.0f * pos * scale;
			break;
		case Align.ALIGN_CENTER:
			result = -80.0f * pos * scale + (digit - 1) * 40 * scale; 
			break;
		case Align.ALIGN_LEFT:
			result = 80.0f * pos * scale;
			break;
		}
		return result;
	}

}
