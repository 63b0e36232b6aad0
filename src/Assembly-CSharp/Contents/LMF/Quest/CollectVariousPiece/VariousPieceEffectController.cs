/*
 * Shows, animates and hides the row of collected pieces in the battle UI, with an optional special
 * piece. `DisplayPieceObject` builds the special piece from the special-piece root and places it
 * in slot 0, replacing the first entry of the inherited piece list. Every loop here makes the same
 * slot-0 substitution, so later effects, moves and deactivation reach the special piece instead of
 * the first ordinary piece. `DisplayPieceObject` must run first so that slot 0 and the piece
 * positions are set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VariousPieceEffectController : PieceOfWishEffectController
{
	private const int DISPLAY_SPECIAL_PIECE_NUM = 1;

	/// <summary>
	/// Horizontal spacing between pieces; `GetDisplayPiecePos` uses the same value, 25.
	/// </summary>
	private const int BATTLE_UI_PIECE_X_OFFSET = 25;

	/// <summary>
	/// Local position of the first piece; later pieces change only in x.
	/// </summary>
	private static readonly Vector3 BATTLE_UI_PIECE_INIT_POS = new Vector3(-80f, -41f, -2f);

	private const float SPECIAL_PIECE_MOVE_TIME = 0.8f;

	/// <summary>
	/// Clone of `m_specialPieceRootObj`, destroyed and rebuilt on each `DisplayPieceObject` call.
	/// </summary>
	private UnityEngine.GameObject m_specialPieceObj;

	private UnityEngine.GameObject m_specialPieceRootObj;

	/// <summary>
	/// Stores the special-piece root before the base `Initialize` runs.
	/// </summary>
	public void Initialize(UnityEngine.GameObject pieceOriginObj, UnityEngine.GameObject specialPieceRootObj)
	{
		this.m_specialPieceRootObj = specialPieceRootObj;
		this.Initialize(pieceOriginObj);
	}

	public void DisplayPieceObject(int pieceNum, int specialPieceType)
	{
		// Destroys the previous special piece so repeated calls never leave two special pieces
		// under this controller.
		if (this.m_specialPieceObj != null)
		{
			UnityEngine.Object.Destroy(this.m_specialPieceObj);
		}
		// A type of -1 means there is no special piece, and slot 0 keeps the ordinary piece.
		if (specialPieceType > -1)
		{
			UnityEngine.GameObject gameObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.m_specialPieceRootObj);
			// Parented under this controller so that the local positions from `GetDisplayPiecePos`
			// apply to it.
			gameObject.transform.parent = base.gameObject.transform;
			Utils.InitTransform(gameObject.transform);
			UnityEngine.GameObject specialPanelObject = gameObject;
			// Only the child image for this type is activated; an unknown type activates no image,
			// but the component is still added.
			UnityEngine.GameObject specialPieceImageObject = this.GetSpecialPieceImageObject(specialPanelObject, specialPieceType);
			if (specialPieceImageObject != null)
			{
				specialPieceImageObject.SetActive(true);
			}
			// `VariousSpecialPiece` derives from `PieceOfWish`, so the `GetComponent<PieceOfWish>`
			// calls in the loops find it.
			VariousSpecialPiece variousSpecialPiece = gameObject.AddComponent<VariousSpecialPiece>();
			if (variousSpecialPiece != null)
			{
				variousSpecialPiece.Initialize(specialPieceType);
			}
			this.m_specialPieceObj = gameObject;
		}
		this.StartCoroutine(this._DisplayPieceObject(pieceNum));
	}

	private System.Collections.IEnumerator _DisplayPieceObject(int pieceNum)
	{
		// An empty list ends the coroutine before any piece is shown, even when a special piece
		// exists.
		if (this.m_pieceObjList == null || this.m_pieceObjList.Count == 0)
		{
			yield break;
		}
		yield return new UnityEngine.WaitForSeconds(DISPLAY_PIECE_START_WAIT_TIME);
		int index = 0;
		// `pieceNum` must not exceed the list count, or indexing throws.
		while (index < pieceNum)
		{
			UnityEngine.GameObject pieceObj = this.m_pieceObjList[index];
			if (index == 0 && this.m_specialPieceObj != null)
			{
				pieceObj = this.m_specialPieceObj;
			}
			if (pieceObj != null)
			{
				pieceObj.transform.localPosition = this.GetDisplayPiecePos(index);
				pieceObj.SetActive(true);
				PieceOfWish piece = pieceObj.GetComponent<PieceOfWish>();
				if (piece != null)
				{
					piece.PlayPieceEffect(EFFECT_TYPE.BORN);
					piece.PlayPieceEffect(EFFECT_TYPE.KEEP);
				}
				// Pieces appear one at a time; a null entry is skipped without the delay.
				yield return this.m_displayPieceDelayWait;
			}
			index++;
		}
		// Starts the waiting shake on all shown pieces only after the last one has appeared.
		this.PlayPieceEffect(EFFECT_TYPE.WAIT_SHAKE, pieceNum);
		yield break;
	}

	protected override Vector3 GetDisplayPiecePos(int index)
	{
		Vector3 result = BATTLE_UI_PIECE_INIT_POS;
		// Example: index 2 gives -80 + 25*2 = -30, so the pieces run left to right 25 units apart.
		int num = (int)BATTLE_UI_PIECE_INIT_POS.x + 25 * index;
		result.x = (float)num;
		return result;
	}

	public override void PlayPieceEffect(EFFECT_TYPE effectType, int pieceNum)
	{
		for (int i = 0; i < pieceNum; i++)
		{
			UnityEngine.GameObject gameObject = this.m_pieceObjList[i];
			if (i == 0 && this.m_specialPieceObj != null)
			{
				gameObject = this.m_specialPieceObj;
			}
			if (!(gameObject == null))
			{
				PieceOfWish component = gameObject.GetComponent<PieceOfWish>();
				// Inactive pieces are skipped, so only displayed pieces play the effect.
				if (component != null && gameObject.activeSelf)
				{
					component.PlayPieceEffect(effectType);
				}
			}
		}
	}

	public void PlayPieceCorrectMoveAnim(Vector3 goalPos, int pieceNum, bool isSkipFirstPiece, Action<int> OnEnd)
	{
		this.StartCoroutine(this._PlayPieceCorrectMoveAnim(goalPos, pieceNum, isSkipFirstPiece, OnEnd));
	}

	private System.Collections.IEnumerator _PlayPieceCorrectMoveAnim(Vector3 goalPos, int pieceNum, bool isSkipFirstPiece, Action<int> OnEnd)
	{
		for (int i = 0; i < pieceNum; i++)
		{
			// Lets the caller move slot 0 separately, such as through
			// `PlaySpecialPieceCorrectMoveAnim`.
			if (i == 0 && isSkipFirstPiece != false)
			{
				continue;
			}
			UnityEngine.GameObject pieceObj = this.m_pieceObjList[i];
			if (i == 0 && this.m_specialPieceObj != null)
			{
				pieceObj = this.m_specialPieceObj;
			}
			if (pieceObj == null)
			{
				continue;
			}
			PieceOfWish piece = pieceObj.GetComponent<PieceOfWish>();
			if (piece != null && pieceObj.activeSelf)
			{
				piece.PlayPieceCorrectMoveAnim(goalPos, CORRECT_PIECE_MOVE_TIME);
				yield return this.m_correctPieceMoveDelayWait;
			}
		}
		// This wait comes on top of the per-piece delays already yielded. Example: with 3 pieces
		// it waits `CORRECT_PIECE_MOVE_TIME` + 2 × `CORRECT_PIECE_MOVE_DELAY_TIME`. `OnEnd` then
		// receives `pieceNum`.
		yield return new UnityEngine.WaitForSeconds(CORRECT_PIECE_MOVE_TIME + CORRECT_PIECE_MOVE_DELAY_TIME * (float)(pieceNum - 1));
		if (OnEnd != null)
		{
			OnEnd(pieceNum);
		}
		yield break;
	}

	public void PlaySpecialPieceCorrectMoveAnim(Vector3 goalPos, Action<int> OnEnd)
	{
		// With no special piece, `OnEnd` gets -1 at once. If the component is missing or the
		// object is inactive, `OnEnd` is not called at all.
		if (this.m_specialPieceObj == null)
		{
			if (OnEnd != null)
			{
				OnEnd(-1);
			}
			return;
		}
		UnityEngine.GameObject specialPieceObj = this.m_specialPieceObj;
		VariousSpecialPiece specialPiece = specialPieceObj.GetComponent<VariousSpecialPiece>();
		if (specialPiece != null && specialPieceObj.activeSelf)
		{
			specialPiece.PlayPieceCorrectMoveAnim(goalPos, SPECIAL_PIECE_MOVE_TIME, OnEnd);
		}
	}

	public override void DeactivateUnnecessaryPieceEffect(int pieceNum)
	{
		for (int i = 0; i < pieceNum; i++)
		{
			UnityEngine.GameObject gameObject = this.m_pieceObjList[i];
			if (i == 0 && this.m_specialPieceObj != null)
			{
				gameObject = this.m_specialPieceObj;
			}
			if (!(gameObject == null))
			{
				// Stops any running tween so it does not keep moving the piece while it fades.
				iTween.Stop(gameObject);
				PieceOfWish component = gameObject.GetComponent<PieceOfWish>();
				if (component != null && gameObject.activeSelf)
				{
					UnityEngine.GameObject effectObject = component.GetEffectObject(EFFECT_TYPE.KEEP);
					if (effectObject != null)
					{
						effectObject.SetActive(false);
					}
					component.SetPieceAlpha(0f);
					// Hides the piece now and runs its completion action after
					// `INCORRECT_EFFECT_TIME`.
					base.StartCoroutine(Utils.WaitForSecondsCallback(INCORRECT_EFFECT_TIME, new Action(component.OnCompEffectAction)));
				}
			}
		}
	}

	public override void SetInactivateAllPieceObjects()
	{
		// Deactivates the special piece with its children before the base hides the ordinary
		// pieces.
		if (this.m_specialPieceObj != null)
		{
			VariousSpecialPiece component = this.m_specialPieceObj.GetComponent<VariousSpecialPiece>();
			if (component != null)
			{
				component.SetInactivatePieceObjectIncludeChildren();
			}
		}
		base.SetInactivateAllPieceObjects();
	}

	private UnityEngine.GameObject GetSpecialPieceImageObject(UnityEngine.GameObject specialPanelObject, int specialPieceType)
	{
		// Maps the type to the child image name that `VariousSpecialPiece` uses; any other value
		// yields null.
		switch ((CollectVariousPieceUIController.SPECIAL_PIECE_TYPE)specialPieceType)
		{
		case CollectVariousPieceUIController.SPECIAL_PIECE_TYPE.BLUE_PIECE:
			return GameObjectExtension.FindChildWithAll(specialPanelObject, VariousSpecialPiece.DISPLAY_BLUE_PIECE, true);
		case CollectVariousPieceUIController.SPECIAL_PIECE_TYPE.PINK_PIECE:
			return GameObjectExtension.FindChildWithAll(specialPanelObject, VariousSpecialPiece.DISPLAY_PINK_PIECE, true);
		case CollectVariousPieceUIController.SPECIAL_PIECE_TYPE.YELLOW_PIECE:
			return GameObjectExtension.FindChildWithAll(specialPanelObject, VariousSpecialPiece.DISPLAY_YELLOW_PIECE, true);
		default:
			return null;
		}
	}
}
