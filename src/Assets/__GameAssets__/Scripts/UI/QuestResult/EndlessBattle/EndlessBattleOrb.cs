/*
 * Lays out a small orb badge. Setup sets the "+N" text, an optional shader on the orb sprite and
 * digit-dependent positions for the orb and its count. SetPosition places the whole badge and, for
 * the top slot of an extension enemy, flips the background and moves the parts.
 */
using UnityEngine;

public class EndlessBattleOrb : MonoBehaviour {

	private const int ORB_COUNT_MAX = 99;
	private const int ONE_DIGIT_MAX = 9;

	[SerializeField] private exSpriteBorder m_Bg = null;
	[SerializeField] private GameObject m_PartsRoot = null;
	[SerializeField] private GameObject m_OrbSprite = null;
	[SerializeField] private exSprite m_OrbExSprite = null;
	[SerializeField] private GameObject m_OrbCount = null;
	[SerializeField] private exSpriteFont m_OrbCountFont = null;

	private readonly Vector3 ONE_DIGIT_ORB_POS = new Vector3(-17f, 4f, -0.1f);
	private readonly Vector3 ONE_DIGIT_COUNT_POS = new Vector3(27f, -5f, -0.1f);
	private readonly Vector3 TWO_DIGIT_ORB_POS = new Vector3(-25f, 4f, -0.1f);
	private readonly Vector3 TWO_DIGIT_COUNT_POS = new Vector3(34f, -5f, -0.1f);
	private readonly Vector3 EXTENSION_PARTS_POS = new Vector3(0f, -7f, -0.1f);
	private readonly Vector3 NORMAL_BOT_POS = new Vector3(31f, -25f, -0.1f);
	private readonly Vector3 EXTENSION_BOT_POS = new Vector3(31f, -34f, -0.1f);
	private readonly Vector3 EXTENSION_TOP_POS = new Vector3(31f, 8.5f, -0.1f);
	
	public void Setup(int orbsCount, Shader hpShader)
	{
		if(hpShader != null)
		{
			m_OrbExSprite.gameObject.renderer.material.shader = hpShader;
		}

		// The text is capped at +99, but the layout tests the uncapped count: 150 shows "+99" with
		// the two-digit positions, while 9 uses the one-digit positions.
		int count = Mathf.Min(orbsCount, ORB_COUNT_MAX);
		m_OrbCountFont.text = string.Format("+{0}", count);

		var orbPos = ONE_DIGIT_ORB_POS;
		var countPos = ONE_DIGIT_COUNT_POS;

		if(orbsCount > ONE_DIGIT_MAX)
		{
			orbPos = TWO_DIGIT_ORB_POS;
			countPos = TWO_DIGIT_COUNT_POS;
		}

		m_OrbSprite.transform.localPosition = orbPos;
		m_OrbCount.transform.localPosition = countPos;
	}

	/// <summary>
	/// Normal enemies and the lower slot of an extension enemy only move the badge; the top slot
	/// also flips the background vertically and shifts the parts root.
	/// </summary>
	public void SetPosition(bool isExtensionEnemy, bool isTop)
	{
		var botPos = NORMAL_BOT_POS;

		if(isExtensionEnemy)
		{
			if(isTop)
			{
				m_Bg.scale = new Vector2(1f, -1f);
				m_PartsRoot.transform.localPosition = EXTENSION_PARTS_POS;
				botPos = EXTENSION_TOP_POS;
			}
			else
			{
				botPos = EXTENSION_BOT_POS;
			}
		}

		this.transform.localPosition = botPos;
	}
}
