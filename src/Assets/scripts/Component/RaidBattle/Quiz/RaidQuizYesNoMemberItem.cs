/*
 * Shows one party member's score in a yes/no quiz as a number in a sprite font and animates it
 * whenever that score changes. The latest score is kept in internalParam and the number on screen
 * in viewParam. Initialize must run first: it sets both to 0, loads the up and down effect
 * prefabs, and scales the badge in from zero. After that, UpdateParam handles other members and
 * UpdateOwnParam handles the player. Each non-final change spawns an effect and counts the number
 * toward the new score, while a final answer writes the exact score straight away.
 */
using UnityEngine;
using System.Collections;

public class RaidQuizYesNoMemberItem : MonoBehaviour
{
	[SerializeField]
	private exSpriteFont m_countFont;
	private long m_memberId;
	private int m_viewParam;
	private int m_internalParam;
	private bool m_isOwn;
	private bool m_isLogOut;
	private bool m_isFianlAnsered;
	
	Object m_upEffect;
	Object m_downEffect;
	public long memberId
	{
		get
		{
			return m_memberId;
		}
	}
	public int internalParam
	{
		get
		{
			return m_internalParam;
		}
	}
	
	public bool isOwn
	{
		get
		{
			return m_isOwn;
		}
	}
	
	public bool isLogOut
	{
		get
		{
			return m_isLogOut;
		}
	}
	
	public bool isFianlAnsered
	{
		get
		{
			return m_isFianlAnsered;
		}
	}
	
	public void Initialize(long _memberId, bool _isOwn = false)
	{
		m_memberId = _memberId;
		m_viewParam = 0;
		m_internalParam = 0;
		m_isOwn = _isOwn;
		
		//自身かログインにかかわらず、初期化は0にしておく
		FixViewParam();
		
		transform.localScale = Vector3.zero;
		
		m_upEffect = Resources.Load("Prefabs/Battle/Effect/EF_TimeAttack_CountRankUP");
		m_downEffect = Resources.Load("Prefabs/Battle/Effect/EF_TimeAttack_CountRankDown");
		
		iTween.ScaleTo(gameObject, iTween.Hash("x", 1.0f,"y",1.0f,"z",1.0f,"time", 0.3f, "easetype", iTween.EaseType.easeInQuad));
	}
	
	/// <summary>
	/// On logout the stored score is set to 0 and the member counts as final-answered whatever
	/// param says. The display path is then chosen by _isFinalAnswered first and by isCorrect
	/// second.
	/// </summary>
	public void UpdateParam(int param,bool isCorrect, bool _isFinalAnswered, bool _isLogOut = false)
	{
		if (!_isLogOut)
		{
			m_internalParam = param;
			m_isFianlAnsered = _isFinalAnswered;
		}
		else
		{
			m_internalParam = 0;
			m_isLogOut = true;
			m_isFianlAnsered = true;
		}
		
		if (_isFinalAnswered)
		{
			FixViewParam();
		}
		else if (isCorrect)
		{
			CountUpParam(param);
		}
		else
		{
			CountDownParam(param);
		}
	}
	
	
	/// <summary>
	/// Only the score and the effect change here; isFianlAnsered and isLogOut stay as they were.
	/// </summary>
	public void UpdateOwnParam(int param, bool iscorrect)
	{
		
		if (iscorrect)
		{
			CountUpParam(param);
		}
		else
		{
			CountDownParam(param);
		}
	}
	
	//=====================================================
	private void CountUpParam(int param)
	{
		m_internalParam = param;
		GameObject upMarkObj = Instantiate(m_upEffect) as GameObject;
		Transform t = upMarkObj.transform;
		t.parent = gameObject.transform;
		t.localPosition = Vector3.zero;
		
		StartCoroutine(_PlayCountAnimaion());
	}
	
	private void CountDownParam(int param)
	{
		m_internalParam = param;
		GameObject downMarkObj = Instantiate(m_downEffect) as GameObject;
		Transform t = downMarkObj.transform;
		t.parent = gameObject.transform;
		t.localPosition = Vector3.zero;
		
		StartCoroutine(_PlayCountAnimaion());
	}
	
	private IEnumerator _PlayCountAnimaion()
	{
		// Example: view 3 and score 7 differ by 4, so iTween counts 3→7 over 0.2 s through
		// OnUpdateParam. A difference of 0 or 1 skips the tween, and the number changes only when
		// FixViewParam runs after the wait.
		int offsetValue = Mathf.Abs(m_internalParam - m_viewParam);
		if (offsetValue > 1)
		{
			iTween.ValueTo(gameObject, 
				iTween.Hash("from", m_viewParam, 
					"to", m_internalParam, 
					"time", 0.2f,
					"onupdate", "OnUpdateParam",
					"onupdatetarget", gameObject));
		}
		
		yield return new WaitForSeconds(0.2f);
		
		FixViewParam();
	}
	
	/// <summary>
	/// iTween calls this by name because of the "onupdate" key, once for each interpolated value.
	/// </summary>
	private void OnUpdateParam(int value)
	{
		m_countFont.text = value.ToString();
		m_countFont.Commit();
	}
	
	/// <summary>
	/// Writing the exact score after the 0.2 s wait means the last number shown never comes from
	/// the tween's rounding.
	/// </summary>
	private void FixViewParam()
	{
		m_viewParam = m_internalParam;
		m_countFont.text = m_viewParam.ToString();
		m_countFont.Commit();
	}
	
}
