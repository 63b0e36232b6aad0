/*
 * Makes the object pulse endlessly between m_SizeUpRatio and m_SizeDownRatio times the scale it
 * had at Start, using iTween scale tweens. Each tween's completion starts the other phase, so
 * SizeUp and SizeDown chain one after another. Each completion can first send a message to a
 * chosen object. StopAnim halts the tween by the name both phases share.
 */
using UnityEngine;

public class ToggleSize : MonoBehaviour
{
	private Vector3  m_OriginalSize;

	[SerializeField]
	private GameObject m_SizeUpCallbackClass = null;
	[SerializeField]
	private GameObject m_SizeDownCallbackClass = null;

	[SerializeField]
	private string m_SizeUpCallbackMethod = null;
	[SerializeField]
	private string m_SizeDownCallbackMethod = null;

	[SerializeField]
	private float m_SizeUpRatio = 1.1f;
	[SerializeField]
	private float m_SizeDownRatio = 0.9f;
	[SerializeField]
	private float m_SizeUpTime = 0.5f;
	[SerializeField]
	private float m_SizeDownTime = 0.5f;
	/// <summary>
	/// The ease type is stored by name, so it can be set as text in the Inspector.
	/// </summary>
	[SerializeField]
	private string m_SizeUpEaseType = iTween.EaseType.linear.ToString();
	[SerializeField]
	private string m_SizeDownEaseType = iTween.EaseType.linear.ToString();

	void Start ()
	{
		m_OriginalSize = transform.localScale;
		SizeUp();
	}

	void SizeUp ()
	{
		// Targets are based on the scale captured in Start, so repeated cycles do not drift; the
		// defaults go from 1.1 to 0.9 of that scale, half a second each way.
		iTween.ScaleTo( gameObject, iTween.Hash(
				"name",     "ToggleSize",
				"scale",      m_OriginalSize * m_SizeUpRatio,
				"time",     m_SizeUpTime,
				"easetype", m_SizeUpEaseType,
				"oncomplete", "SizeUpComplete",
				"oncompletetarget", gameObject
		));
	}

	void SizeDown ()
	{
		iTween.ScaleTo( gameObject, iTween.Hash(
				"name",     "ToggleSize",
				"scale",    m_OriginalSize * m_SizeDownRatio,
				"time",     m_SizeDownTime,
				"easetype", m_SizeDownEaseType,
				"oncomplete", "SizeDownComplete",
				"oncompletetarget", gameObject
		));
	}

	void SizeUpComplete()
	{
		// A message is sent only when both a target object and a non-empty method name are set;
		// this component is passed as the argument, and a missing receiver is ignored.
		if ( (m_SizeUpCallbackClass != null && m_SizeUpCallbackMethod != null) && m_SizeUpCallbackMethod != string.Empty )
		{
			m_SizeUpCallbackClass.SendMessage( m_SizeUpCallbackMethod, this, SendMessageOptions.DontRequireReceiver );
		}

		SizeDown();
	}

	void SizeDownComplete()
	{
		if ( (m_SizeDownCallbackClass != null && m_SizeDownCallbackMethod != null) && m_SizeDownCallbackMethod != string.Empty )
		{
			m_SizeDownCallbackClass.SendMessage( m_SizeDownCallbackMethod, this, SendMessageOptions.DontRequireReceiver );
		}

		SizeUp();
	}

	public void StopAnim()
	{
		iTween.StopByName(gameObject, "ToggleSize");
	}
}
