/*
 * Finds the score-attack UI parts under this object. Parse takes the first direct child named
 * ROOT, then sorts ROOT's direct children by name fragment into a score font, a button and a
 * score-queue locator. The score font is created from a prefab. The accessors return null until
 * Parse has found each part.
 */
using System;
using UnityEngine;

public class ScoreAttackNoRankUIParser : MonoBehaviour
{
	private readonly string UI_ROOT = "ROOT";

	private readonly string UI_SCORE_COUNTER = "UI_SCORE_COUNTER";

	private readonly string UI_BUTTON = "UI_BUTTON";

	private readonly string UI_SCORE_QUEUE_LOCATOR = "UI_SCORE_QUEUE_LOCATOR";

	protected GameObject m_rootObject;

	protected GameObject m_buttonObject;

	protected exSpriteFont m_scoreFont;

	protected Transform m_scoreQueueLocator;

	protected static readonly string EX_SPRITE_FONT_OBJECT = "Prefabs/System/FontObject";

	public GameObject RootObject
	{
		get
		{
			return this.m_rootObject;
		}
	}

	public exSpriteFont ScoreFont
	{
		get
		{
			return this.m_scoreFont;
		}
	}

	public Transform ScoreQueueLocator
	{
		get
		{
			return this.m_scoreQueueLocator;
		}
	}

	public bool Parse()
	{
		foreach (Transform transform in base.transform)
		{
			// Exact name match; the first such child wins.
			if (transform.name == this.UI_ROOT)
			{
				this.m_rootObject = transform.gameObject;
				break;
			}
		}
		return this.ParseChildrenOfRootObject();
	}

	private bool ParseChildrenOfRootObject()
	{
		if (this.RootObject == null)
		{
			return false;
		}
		foreach (Transform transform in this.RootObject.transform)
		{
			// Matching is by substring, tested in this order, so a name containing both the
			// counter and button fragments counts as a counter; with several counters, the font
			// created last is kept.
			if (transform.name.Contains(this.UI_SCORE_COUNTER))
			{
				this.m_scoreFont = ScoreAttackNoRankUIParser.GenerateExSpriteFontObj(transform.gameObject);
			}
			else if (transform.name.Contains(this.UI_BUTTON))
			{
				this.m_buttonObject = transform.gameObject;
			}
			else if (transform.name.Contains(this.UI_SCORE_QUEUE_LOCATOR))
			{
				this.m_scoreQueueLocator = transform;
			}
		}
		// Returns true whenever ROOT exists, even if none of the parts were found.
		return true;
	}

	public static exSpriteFont GenerateExSpriteFontObj(GameObject _parentObj)
	{
		UnityEngine.Object original = Resources.Load(ScoreAttackNoRankUIParser.EX_SPRITE_FONT_OBJECT);
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(original);
		gameObject.transform.parent = _parentObj.transform;
		// The font object is parented, reset to the parent's origin, and then its font scale is
		// set to one.
		Utils.InitTransform(gameObject.transform);
		exSpriteFont component = gameObject.GetComponent<exSpriteFont>();
		component.scale = Vector2.one;
		return component;
	}
}
