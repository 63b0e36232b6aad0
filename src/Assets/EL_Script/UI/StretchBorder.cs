/*
 * Each frame, sizes an exSpriteBorder to the text object's x scale plus an offset. The border
 * never gets narrower than its width at Start, and Commit runs only when that target width
 * changes.
 */
using UnityEngine;

public class StretchBorder : MonoBehaviour {

    [SerializeField]
    private exSpriteBorder m_Border = null;
    private float m_BorderWidthDefault = 0;
    private float m_LastWidth = 0;
	[SerializeField]
	private SysFontText m_Text = null;
	[SerializeField]
	private float m_BorderWidthOffset = 20.0f;

	void Start () 
	{
		// Captured once and used as the lower bound for every later width.
		m_BorderWidthDefault = m_Border.width;

		m_LastWidth = m_Border.width;
	}

	void Update () 
	{
		Vector3 scale = m_Text.gameObject.transform.localScale;
		float textSize = scale.x;

        textSize += m_BorderWidthOffset;
        if (Mathf.Abs((m_LastWidth - textSize)) < float.Epsilon) {
            return;
        }

        m_LastWidth = textSize;
        m_Border.width = Mathf.Max(textSize, m_BorderWidthDefault);
        m_Border.Commit();
	}
}
