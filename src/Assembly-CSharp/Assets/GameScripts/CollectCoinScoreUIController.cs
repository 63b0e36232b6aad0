/*
 * Shows a floating green "+score" label under a given parent. The label punch-scales for one
 * second and destroys itself after 1.5 seconds. Only one label is kept at a time, because both a
 * new score and Initialize destroy the previous label first.
 */
using System;
using UnityEngine;


public class CollectCoinScoreUIController : MonoBehaviour
{
	private const float ADD_SCORE_ANIM_TIME = 1f;
	private const float ADD_SCORE_DISPLAY_TIME = 1.5f;
	private static readonly Color ADD_SCORE_COLOR = new Color(0.52f, 0.98f, 0.41f);
	private static readonly Color ADD_SCORE_FRAME_COLOR = new Color(0.17f, 0.2f, 0.05f);
	private const float FONT_HEIGHT = 30f;
	private GameObject m_addScoreFontObj;
	protected static readonly string EX_SPRITE_FONT_OBJECT = "Prefabs/System/FontObject";

	public void Initialize(Transform _fontParent)
	{
		if (this.m_addScoreFontObj != null)
		{
			UnityEngine.Object.Destroy(this.m_addScoreFontObj);
		}
	}

	public void CreateAddNewScoreFont(int _score, Transform _fontParent)
	{
		// A zero score creates no label and leaves any existing one in place.
		if (_score == 0)
		{
			return;
		}
		// Removes the previous label so that rapid scores don't stack labels on top of each other.
		if (this.m_addScoreFontObj != null)
		{
			UnityEngine.Object.Destroy(this.m_addScoreFontObj);
		}
		UnityEngine.Object original = Resources.Load(EX_SPRITE_FONT_OBJECT);
		this.m_addScoreFontObj = (GameObject)UnityEngine.Object.Instantiate(original);
		this.m_addScoreFontObj.transform.parent = _fontParent;
		Utils.InitTransform(this.m_addScoreFontObj.transform);
		exSpriteFont exSpriteFont = this.m_addScoreFontObj.GetComponent<exSpriteFont>();
		exSpriteFont.text = "+" + _score.ToString();
		this.SetAddScoreFontColor(exSpriteFont);
		exSpriteFont.Commit();
		iTween.PunchScale(this.m_addScoreFontObj, iTween.Hash(new object[]{"x", 1.3f, "y", 1.3f, "time", 1f}));
		// The 1.5-second delay outlasts the 1-second punch, so the animation finishes before
		// removal. A newer score can destroy the label earlier.
		UnityEngine.Object.Destroy(this.m_addScoreFontObj, 1.5f);
	}

	private void SetAddScoreFontColor(exSpriteFont font)
	{
		font.topColor = ADD_SCORE_COLOR;
		font.botColor = ADD_SCORE_COLOR;
		font.useOutline = true;
		font.outlineColor = ADD_SCORE_FRAME_COLOR;
	}
}
