/*
 * Drives a special piece in one of three colors. It records its type and fades only the sprite of
 * the child chosen by that type. It flies to a goal with iTween and, on arrival, reports its type
 * through the stored callback before deactivating itself and its children.
 */
using System;
using UnityEngine;

public class VariousSpecialPiece : PieceOfWish
{
	public enum PIECE_STATE
	{
		NOT_HAVING_PIECE,
		GET_PIECE
	}

	public static readonly string DISPLAY_BLUE_PIECE = "DisplayBluePiece";

	public static readonly string DISPLAY_PINK_PIECE = "DisplayPinkPiece";

	public static readonly string DISPLAY_YELLOW_PIECE = "DisplayYellowPiece";

	private Action<int> m_movePieceCompDelegate;

	/// <summary>
	/// Remains -1 until `Initialize`; values 0, 1 and 2 select the blue, pink and yellow children.
	/// </summary>
	private int m_specialPieceType = -1;

	public void Initialize(int specialPieceType)
	{
		this.m_specialPieceType = specialPieceType;
		this.Initialize();
	}

	public void PlayPieceCorrectMoveAnim(Vector3 goalPos, float moveTime, Action<int> OnEnd)
	{
		this.m_movePieceCompDelegate = OnEnd;
		// Stops any earlier tween so the new move does not compete with it.
		iTween.Stop(base.gameObject);
		// iTween calls `FinishPieceCorrectMoveAnim` by name on this object when the ease-in-back
		// move to `goalPos` ends.
		iTween.MoveTo(base.gameObject, iTween.Hash(new object[]
		{
			"position",
			goalPos,
			"time",
			moveTime,
			"oncomplete",
			"FinishPieceCorrectMoveAnim",
			"oncompletetarget",
			base.gameObject,
			"oncompleteparams",
			base.gameObject,
			"easeType",
			"easeInBack"
		}));
	}

	private void FinishPieceCorrectMoveAnim()
	{
		if (this.m_movePieceCompDelegate != null)
		{
			// Passes the piece type to the callback, unlike the controller's -1 for a missing
			// piece.
			this.m_movePieceCompDelegate(this.m_specialPieceType);
		}
		this.SetInactivatePieceObjectIncludeChildren();
	}

	public override void SetPieceAlpha(float alpha)
	{
		exSprite currentSpecialPieceSprite = this.GetCurrentSpecialPieceSprite();
		if (currentSpecialPieceSprite != null)
		{
			Color color = currentSpecialPieceSprite.color;
			currentSpecialPieceSprite.color = new Color(color.r, color.g, color.b, alpha);
		}
	}

	private exSprite GetCurrentSpecialPieceSprite()
	{
		UnityEngine.GameObject gameObject = null;
		switch (this.m_specialPieceType)
		{
		case 0:
			// The named child must exist, since `.gameObject` on a null result throws.
			gameObject = base.transform.FindChild(DISPLAY_BLUE_PIECE).gameObject;
			break;
		case 1:
			gameObject = base.transform.FindChild(DISPLAY_PINK_PIECE).gameObject;
			break;
		case 2:
			gameObject = base.transform.FindChild(DISPLAY_YELLOW_PIECE).gameObject;
			break;
		}
		return (!(gameObject == null)) ? gameObject.GetComponent<exSprite>() : null;
	}
}
