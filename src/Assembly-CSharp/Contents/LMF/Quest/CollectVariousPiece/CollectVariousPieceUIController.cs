/*
 * Shows a collection quest in which ordinary pieces and up to three colored special pieces are
 * gathered, on top of the base piece-of-wish controller. Initialize(data) finds named scene
 * children and shows each colored piece already held, then passes the count to the int overload of
 * Initialize. SetupPieceObjects builds a child root carrying a VariousPieceEffectController, and
 * the piece display, effect and move calls forward to it. CreatePanelPieceObject records which
 * panels got a special piece, and that record later decides which panel pieces shake.
 * DoCompSpecialPieceAction runs the timed completion sequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollectVariousPieceUIController : CollectPieceOfWishUIController
{
	/// <summary>
	/// The values index the three-element object arrays: BLUE_PIECE 0, PINK_PIECE 1, YELLOW_PIECE
	/// 2. NONE (-1) is what IsExistSpecialPiece treats as no special piece.
	/// </summary>
	public enum SPECIAL_PIECE_TYPE
	{
		NONE = -1,
		BLUE_PIECE,
		PINK_PIECE,
		YELLOW_PIECE,
		MAX
	}

	/// <summary>
	/// Local Y of every instantiated panel piece. It is paired with Z -1 in CreatePanelPieceObject.
	/// </summary>
	private const float PANEL_PIECE_POS_Y = -31f;

	private static readonly string SPECIAL_PIECE_BLUE = "BluePiece";

	private static readonly string SPECIAL_PIECE_PINK = "PinkPiece";

	private static readonly string SPECIAL_PIECE_YELLOW = "YellowPiece";

	private static readonly string PANEL_SPECIAL_PIECE_BLUE = "BluePanelPiece";

	private static readonly string PANEL_SPECIAL_PIECE_PINK = "PinkPanelPiece";

	private static readonly string PANEL_SPECIAL_PIECE_YELLOW = "YellowPanelPiece";

	private static readonly string SPECIAL_PIECE_COMPLETE_EFFECT = "StarTrail";

	private static readonly string SPECIAL_PIECE_GET_BLUE = "StarFitBlue";

	private static readonly string SPECIAL_PIECE_GET_PINK = "StarFitPink";

	private static readonly string SPECIAL_PIECE_GET_YELLOW = "StarFitYellow";

	private static readonly string SPECIAL_PIECE = "SpecialPiece";

	private static readonly string BONUS_COMP = "BonusComp";

	private static readonly string BONUS_DUPLICATION = "BonusDuplication";

	private static readonly string CHARA_MOUTH = "Mouth";

	/// <summary>
	/// Start X returned by GetPanelPieceStartPosX for indexes 0 to 4. Any other index throws
	/// IndexOutOfRangeException.
	/// </summary>
	private static readonly float[] PANEL_PIECE_START_POS_X_ARRAY = new float[5]
	{
		46f,
		21f,
		8.5f,
		1f,
		-4f
	};

	private VariousPieceEffectController m_pieceEffectCtrl;

	private UnityEngine.GameObject[] m_specialPieceObjArray;

	private UnityEngine.GameObject[] m_panelSpecialPieceObjArray;

	private UnityEngine.GameObject m_bluePieceGetEffectObj;

	private UnityEngine.GameObject m_pinkPieceGetEffectObj;

	private UnityEngine.GameObject m_yellowPieceGetEffectObj;

	private UnityEngine.GameObject m_specialPieceCompEffectObj;

	private UnityEngine.GameObject m_compBonusLabelObj;

	private UnityEngine.GameObject m_duplicateBonusLabelObj;

	private UnityEngine.GameObject m_charaMouthAnimObj;

	/// <summary>
	/// One flag per panel index, set to 1 when CreatePanelPieceObject placed a special piece on
	/// that panel and 0 otherwise. Only four slots exist, so panel index 4 or higher is never
	/// recorded.
	/// </summary>
	private int[] m_panelSpecialPieceStatusArray = new int[4];

	public void Initialize(CollectVariousPieceQuestData data)
	{
		UnityEngine.GameObject gameObject = GameObjectExtension.FindChildWithAll(base.gameObject, SPECIAL_PIECE_BLUE, true);
		UnityEngine.GameObject gameObject2 = GameObjectExtension.FindChildWithAll(base.gameObject, SPECIAL_PIECE_PINK, true);
		UnityEngine.GameObject gameObject3 = GameObjectExtension.FindChildWithAll(base.gameObject, SPECIAL_PIECE_YELLOW, true);
		// The order blue, pink, yellow must match SPECIAL_PIECE_TYPE, because
		// GetSpecialPieceObject indexes this array and the panel array by enum value.
		this.m_specialPieceObjArray = new UnityEngine.GameObject[3]
		{
			gameObject,
			gameObject2,
			gameObject3
		};
		UnityEngine.GameObject gameObject4 = GameObjectExtension.FindChildWithAll(base.gameObject, PANEL_SPECIAL_PIECE_BLUE, true);
		UnityEngine.GameObject gameObject5 = GameObjectExtension.FindChildWithAll(base.gameObject, PANEL_SPECIAL_PIECE_PINK, true);
		UnityEngine.GameObject gameObject6 = GameObjectExtension.FindChildWithAll(base.gameObject, PANEL_SPECIAL_PIECE_YELLOW, true);
		this.m_panelSpecialPieceObjArray = new UnityEngine.GameObject[3]
		{
			gameObject4,
			gameObject5,
			gameObject6
		};
		// specialPieceGetStatus uses the same order, and only the value 1 shows a piece. For
		// example, {1,0,1} shows blue and yellow and hides pink. Children that were not found are
		// skipped.
		for (int i = 0; i < this.m_specialPieceObjArray.Length; i++)
		{
			UnityEngine.GameObject gameObject7 = this.m_specialPieceObjArray[i];
			if (!(gameObject7 == null))
			{
				bool active = data.specialPieceGetStatus[i] == 1;
				gameObject7.SetActive(active);
			}
		}
		this.m_bluePieceGetEffectObj = GameObjectExtension.FindChildWithAll(base.gameObject, SPECIAL_PIECE_GET_BLUE, true);
		this.m_pinkPieceGetEffectObj = GameObjectExtension.FindChildWithAll(base.gameObject, SPECIAL_PIECE_GET_PINK, true);
		this.m_yellowPieceGetEffectObj = GameObjectExtension.FindChildWithAll(base.gameObject, SPECIAL_PIECE_GET_YELLOW, true);
		this.m_specialPieceCompEffectObj = GameObjectExtension.FindChildWithAll(base.gameObject, SPECIAL_PIECE_COMPLETE_EFFECT, true);
		this.m_compBonusLabelObj = GameObjectExtension.FindChildWithAll(base.gameObject, BONUS_COMP, true);
		this.m_duplicateBonusLabelObj = GameObjectExtension.FindChildWithAll(base.gameObject, BONUS_DUPLICATION, true);
		this.m_charaMouthAnimObj = GameObjectExtension.FindChildWithAll(base.gameObject, CHARA_MOUTH, true);
		this.Initialize(data.currentCount);
	}

	protected override void SetupPieceObjects()
	{
		// The root is parented under this object and its transform is reset by Utils.InitTransform
		// before the effect controller is attached. If AddComponent yields null, the controller
		// stays null and every forwarding method below does nothing.
		UnityEngine.GameObject gameObject = new UnityEngine.GameObject("PieceRoot");
		gameObject.transform.parent = base.gameObject.transform;
		Utils.InitTransform(gameObject.transform);
		this.m_pieceEffectCtrl = gameObject.AddComponent<VariousPieceEffectController>();
		if (this.m_pieceEffectCtrl != null)
		{
			// The controller receives the ordinary piece template (the base PIECE name) and the
			// SpecialPiece template.
			UnityEngine.GameObject gameObject2 = GameObjectExtension.FindChildWithAll(base.gameObject, CollectPieceOfWishUIController.PIECE, true);
			UnityEngine.GameObject gameObject3 = GameObjectExtension.FindChildWithAll(base.gameObject, SPECIAL_PIECE, true);
			this.m_pieceEffectCtrl.Initialize(gameObject2, gameObject3);
		}
	}

	public override void SetCurrentPieceCount(int currentCount)
	{
		// Clamps to 0..9999 only when the value differs from the stored count, so 12000 is stored
		// as 9999. Nothing on screen changes here; the completion sequence redraws the count
		// through SetCurrentPieceFont.
		if (this.m_currentCount != currentCount)
		{
			currentCount = UnityEngine.Mathf.Clamp(currentCount, 0, 9999);
			this.m_currentCount = currentCount;
		}
	}

	public void DisplayPieceObject(int pieceNum, int specialPieceType)
	{
		if (!(this.m_pieceEffectCtrl == null))
		{
			this.m_pieceEffectCtrl.DisplayPieceObject(pieceNum, specialPieceType);
		}
	}

	public override void PlayPieceEffect(PieceOfWishEffectController.EFFECT_TYPE effectType, int pieceNum)
	{
		if (!(this.m_pieceEffectCtrl == null))
		{
			this.m_pieceEffectCtrl.PlayPieceEffect(effectType, pieceNum);
		}
	}

	/// <summary>
	/// Returns without starting anything, and without passing OnEnd on, unless both the effect
	/// controller and a Renderer on the count font exist.
	/// </summary>
	public void PlayPieceCorrectMoveAnim(int pieceNum, int specialPieceType, bool isHavingCurrentSpecialPiece, Action<int> OnEnd)
	{
		if (!(this.m_pieceEffectCtrl == null) && !(this.m_countFont == null))
		{
			UnityEngine.Renderer component = this.m_countFont.gameObject.GetComponent<UnityEngine.Renderer>();
			if (!(component == null))
			{
				// The flight target is the centre of the count font's world bounds, raised 5 units
				// on Y.
				UnityEngine.Vector3 center = component.bounds.center;
				center.y += 5f;
				bool isSequencePiecePlay = false;
				// If the current special piece is already held, only the ordinary pieces move, and
				// isSequencePiecePlay stays false.
				if (isHavingCurrentSpecialPiece)
				{
					this.m_pieceEffectCtrl.PlayPieceCorrectMoveAnim(center, pieceNum, isSequencePiecePlay, OnEnd);
				}
				else
				{
					// Otherwise the matching held-piece object's position is handed to the special
					// piece animation. With NONE no object is found, so no special flight plays
					// and isSequencePiecePlay stays false.
					UnityEngine.GameObject specialPieceObject = this.GetSpecialPieceObject(specialPieceType, this.m_specialPieceObjArray);
					if (specialPieceObject != null)
					{
						UnityEngine.Vector3 position = specialPieceObject.transform.position;
						this.m_pieceEffectCtrl.PlaySpecialPieceCorrectMoveAnim(position, OnFinishSpecialPieceMoveAnim);
					}
					if (this.IsExistSpecialPiece(specialPieceType))
					{
						isSequencePiecePlay = true;
					}
					this.m_pieceEffectCtrl.PlayPieceCorrectMoveAnim(center, pieceNum, isSequencePiecePlay, OnEnd);
				}
			}
		}
	}

	/// <summary>
	/// Receives the type as an int from the effect controller. The get effect is switched off and
	/// then on, so an effect that is already active is re-enabled rather than left as it is. The
	/// held piece is revealed only when that color's effect object exists.
	/// </summary>
	private void OnFinishSpecialPieceMoveAnim(int specialPieceType)
	{
		UnityEngine.GameObject specialPieceEffectObject = this.GetSpecialPieceEffectObject((SPECIAL_PIECE_TYPE)specialPieceType);
		if (!(specialPieceEffectObject == null))
		{
			specialPieceEffectObject.SetActive(false);
			specialPieceEffectObject.SetActive(true);
			this.UpdateSpecialPieceDisplayStatus(specialPieceType);
		}
	}

	public override void DeactivateUnnecessaryPieceEffect(int pieceNum)
	{
		if (!(this.m_pieceEffectCtrl == null))
		{
			this.m_pieceEffectCtrl.DeactivateUnnecessaryPieceEffect(pieceNum);
		}
	}

	/// <summary>
	/// Builds pieceNum copies under pieceRoot. Index 0 comes from the colored panel template when
	/// the type is valid and that template was found; every other copy comes from m_panelPieceObj.
	/// Each copy is placed at (GetPanelPiecePosX(i, pieceNum), -31, -1) with unit scale, identity
	/// rotation and exSprite scale one.
	/// </summary>
	public void CreatePanelPieceObject(UnityEngine.GameObject pieceRoot, int pieceNum, int panelIndex, int specialPieceType)
	{
		if (!(this.m_panelPieceObj == null))
		{
			List<UnityEngine.GameObject> list = new List<UnityEngine.GameObject>();
			UnityEngine.GameObject gameObject = null;
			bool flag = this.IsExistSpecialPiece(specialPieceType);
			if (flag)
			{
				gameObject = this.GetSpecialPieceObject(specialPieceType, this.m_panelSpecialPieceObjArray);
			}
			// The flag depends on the type alone, so it is set even when the colored template is
			// missing.
			this.UpdatePanelSpecialPieceStatus(panelIndex, flag);
			// 0 selects the first copy for the special template; -1 matches no index. For example,
			// pieceNum 3 with PINK_PIECE makes copy 0 from PinkPanelPiece and copies 1 and 2 from
			// the ordinary template.
			int num = (!(gameObject != null)) ? (-1) : 0;
			for (int i = 0; i < pieceNum; i++)
			{
				UnityEngine.GameObject panelPieceObj = this.m_panelPieceObj;
				if (i == num && gameObject != null)
				{
					panelPieceObj = gameObject;
				}
				UnityEngine.GameObject gameObject2 = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(panelPieceObj);
				gameObject2.transform.parent = pieceRoot.transform;
				float panelPiecePosX = this.GetPanelPiecePosX(i, pieceNum);
				gameObject2.transform.localPosition = new UnityEngine.Vector3(panelPiecePosX, PANEL_PIECE_POS_Y, -1f);
				gameObject2.transform.localScale = UnityEngine.Vector3.one;
				gameObject2.transform.localRotation = UnityEngine.Quaternion.identity;
				gameObject2.SetActive(true);
				exSprite component = gameObject2.GetComponent<exSprite>();
				if (component != null)
				{
					component.scale = UnityEngine.Vector2.one;
				}
				list.Add(gameObject2);
			}
			// Remove before Add replaces an earlier list for the same panel, because Add alone
			// throws on a duplicate key.
			this.m_panelPieceObjDic.Remove(panelIndex);
			this.m_panelPieceObjDic.Add(panelIndex, list);
		}
	}

	private void UpdatePanelSpecialPieceStatus(int panelIndex, bool isExistSpecialPiece)
	{
		// Indexes beyond the four slots are ignored.
		if (this.m_panelSpecialPieceStatusArray != null && this.m_panelSpecialPieceStatusArray.Length > panelIndex)
		{
			int num = (!isExistSpecialPiece) ? 0 : 1;
			this.m_panelSpecialPieceStatusArray[panelIndex] = num;
		}
	}

	/// <summary>
	/// Any value outside 0..2, including NONE and MAX, returns null.
	/// </summary>
	private UnityEngine.GameObject GetSpecialPieceObject(int specialPieceType, UnityEngine.GameObject[] targetPieceObjArray)
	{
		switch ((SPECIAL_PIECE_TYPE)specialPieceType)
		{
		case SPECIAL_PIECE_TYPE.BLUE_PIECE:
			return targetPieceObjArray[0];
		case SPECIAL_PIECE_TYPE.PINK_PIECE:
			return targetPieceObjArray[1];
		case SPECIAL_PIECE_TYPE.YELLOW_PIECE:
			return targetPieceObjArray[2];
		default:
			return null;
		}
	}

	protected override void SetInactivateAllPieceObjects()
	{
		if (!(this.m_pieceEffectCtrl == null))
		{
			this.m_pieceEffectCtrl.SetInactivateAllPieceObjects();
		}
	}

	/// <summary>
	/// Activates the held-piece object only for a valid type.
	/// </summary>
	private void UpdateSpecialPieceDisplayStatus(int specialPieceType)
	{
		if (this.IsExistSpecialPiece(specialPieceType))
		{
			UnityEngine.GameObject specialPieceObject = this.GetSpecialPieceObject(specialPieceType, this.m_specialPieceObjArray);
			if (specialPieceObject != null)
			{
				specialPieceObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Hides all three held-piece objects. The completion sequence calls it just after the bonus
	/// label starts.
	/// </summary>
	private void ResetSpecialPieceDisplayStatus()
	{
		for (int i = 0; i < this.m_specialPieceObjArray.Length; i++)
		{
			UnityEngine.GameObject gameObject = this.m_specialPieceObjArray[i];
			if (!(gameObject == null))
			{
				gameObject.SetActive(false);
			}
		}
	}

	private bool IsExistSpecialPiece(int currentSpecialPieceType)
	{
		return currentSpecialPieceType > -1;
	}

	private UnityEngine.GameObject GetSpecialPieceEffectObject(SPECIAL_PIECE_TYPE effectType)
	{
		switch (effectType)
		{
		case SPECIAL_PIECE_TYPE.BLUE_PIECE:
			return this.m_bluePieceGetEffectObj;
		case SPECIAL_PIECE_TYPE.PINK_PIECE:
			return this.m_pinkPieceGetEffectObj;
		case SPECIAL_PIECE_TYPE.YELLOW_PIECE:
			return this.m_yellowPieceGetEffectObj;
		default:
			return null;
		}
	}

	/// <summary>
	/// Turns off the three get effects and the completion trail before the base reset runs.
	/// </summary>
	public override void ResetObjectSetActive()
	{
		if (this.m_bluePieceGetEffectObj != null)
		{
			this.m_bluePieceGetEffectObj.SetActive(false);
		}
		if (this.m_pinkPieceGetEffectObj != null)
		{
			this.m_pinkPieceGetEffectObj.SetActive(false);
		}
		if (this.m_yellowPieceGetEffectObj != null)
		{
			this.m_yellowPieceGetEffectObj.SetActive(false);
		}
		if (this.m_specialPieceCompEffectObj != null)
		{
			this.m_specialPieceCompEffectObj.SetActive(false);
		}
		base.ResetObjectSetActive();
	}

	public void DoCompSpecialPieceAction()
	{
		this.StartCoroutine(this._DoCompSpecialPieceAction());
	}

	/// <summary>
	/// Timeline from the call: at 0.5s the trail turns on. At 0.8s the bonus label animates. At
	/// 1.0s the held pieces are hidden. At 2.1s the count font is refreshed and scaled. The
	/// coroutine runs on this component, so it stops if the object is disabled.
	/// </summary>
	private System.Collections.IEnumerator _DoCompSpecialPieceAction()
	{
		yield return new UnityEngine.WaitForSeconds(0.5f);
		if (this.m_specialPieceCompEffectObj != null)
		{
			this.m_specialPieceCompEffectObj.SetActive(true);
		}
		yield return new UnityEngine.WaitForSeconds(0.3f);
		this.PlayCompBonusLabelScaleAnim();
		yield return new UnityEngine.WaitForSeconds(0.2f);
		this.ResetSpecialPieceDisplayStatus();
		yield return new UnityEngine.WaitForSeconds(1.1f);
		this.SetCurrentPieceFont();
		this.PlayScaleScoreFontAnim();
		yield break;
	}

	/// <summary>
	/// The label starts at zero scale and grows to 1.3 in 0.2s. A second tween, delayed 0.9s,
	/// shrinks it to zero over 0.2s and then calls OnFinishPlayCompBonusLabelScaleAnim by name on
	/// this object.
	/// </summary>
	private void PlayCompBonusLabelScaleAnim()
	{
		if (!(this.m_compBonusLabelObj == null))
		{
			this.m_compBonusLabelObj.transform.localScale = UnityEngine.Vector3.zero;
			this.m_compBonusLabelObj.SetActive(true);
			iTween.ScaleTo(this.m_compBonusLabelObj, iTween.Hash(new object[]
			{
				"x",
				1.3f,
				"y",
				1.3f,
				"z",
				1.0f,
				"easetype",
				iTween.EaseType.easeOutQuint,
				"time",
				0.2f
			}));
			iTween.ScaleTo(this.m_compBonusLabelObj, iTween.Hash(new object[]
			{
				"x",
				0f,
				"y",
				0f,
				"delay",
				0.9f,
				"easetype",
				iTween.EaseType.easeInQuint,
				"time",
				0.2f,
				"oncomplete",
				"OnFinishPlayCompBonusLabelScaleAnim",
				"oncompletetarget",
				base.gameObject,
				"absolutecomplete",
				true
			}));
		}
	}

	/// <summary>
	/// Restores unit scale and hides the label, so the next play starts from zero after the reset.
	/// The field is not null-checked, but this callback is only scheduled when the label exists.
	/// </summary>
	private void OnFinishPlayCompBonusLabelScaleAnim()
	{
		this.m_compBonusLabelObj.transform.localScale = UnityEngine.Vector3.one;
		this.m_compBonusLabelObj.SetActive(false);
	}

	/// <summary>
	/// Same pattern as the completion label, except the peak scale is 1.2 and Z is left unchanged.
	/// </summary>
	public void PlayDuplicationBonusLabelScaleAnim()
	{
		if (!(this.m_duplicateBonusLabelObj == null))
		{
			this.m_duplicateBonusLabelObj.transform.localScale = UnityEngine.Vector3.zero;
			this.m_duplicateBonusLabelObj.SetActive(true);
			iTween.ScaleTo(this.m_duplicateBonusLabelObj, iTween.Hash(new object[]
			{
				"x",
				1.2f,
				"y",
				1.2f,
				"easetype",
				iTween.EaseType.easeOutQuint,
				"time",
				0.2f
			}));
			iTween.ScaleTo(this.m_duplicateBonusLabelObj, iTween.Hash(new object[]
			{
				"x",
				0f,
				"y",
				0f,
				"delay",
				0.9f,
				"easetype",
				iTween.EaseType.easeInQuint,
				"time",
				0.2f,
				"oncomplete",
				"OnFinishDuplicationBonusLabelScaleAnim",
				"oncompletetarget",
				base.gameObject,
				"absolutecomplete",
				true
			}));
		}
	}

	private void OnFinishDuplicationBonusLabelScaleAnim()
	{
		this.m_duplicateBonusLabelObj.transform.localScale = UnityEngine.Vector3.one;
		this.m_duplicateBonusLabelObj.SetActive(false);
	}

	/// <summary>
	/// Supplies the base class with the start X for an index in PANEL_PIECE_START_POS_X_ARRAY.
	/// </summary>
	protected override float GetPanelPieceStartPosX(int index)
	{
		return PANEL_PIECE_START_POS_X_ARRAY[index];
	}

	/// <summary>
	/// Shows or hides the mouth animation object when it was found.
	/// </summary>
	public void SetCharaMouthAnimObjSetActive(bool isActive)
	{
		if (!(this.m_charaMouthAnimObj == null))
		{
			this.m_charaMouthAnimObj.SetActive(isActive);
		}
	}

	/// <summary>
	/// After the base swing ends, the swung piece's rotation is reset. Then the first object of
	/// each panel flagged with a special piece is shaken.
	/// </summary>
	protected override void OnCompPlayPieceSwingAnim(UnityEngine.GameObject panelPiece)
	{
		panelPiece.transform.localRotation = UnityEngine.Quaternion.identity;
		List<UnityEngine.GameObject> panelSpecialPieceObjectList = this.GetPanelSpecialPieceObjectList();
		if (panelSpecialPieceObjectList != null)
		{
			for (int i = 0; i < panelSpecialPieceObjectList.Count; i++)
			{
				UnityEngine.GameObject targetObj = panelSpecialPieceObjectList[i];
				this.PlayPanelPieceShakeEffect(targetObj);
			}
		}
	}

	/// <summary>
	/// Returns null rather than an empty list when no flagged panel has pieces. Flags are set to 1
	/// only by CreatePanelPieceObject, which adds the dictionary entry for the same index in the
	/// same call.
	/// </summary>
	private List<UnityEngine.GameObject> GetPanelSpecialPieceObjectList()
	{
		System.Collections.Generic.List<UnityEngine.GameObject> list = null;
		int i = 0;
		int num = this.m_panelSpecialPieceStatusArray.Length;
		while (i < num)
		{
			bool flag = this.m_panelSpecialPieceStatusArray[i] == 1;
			if (flag)
			{
				System.Collections.Generic.List<UnityEngine.GameObject> list2 = this.m_panelPieceObjDic[i];
				if (list2 != null && list2.Count > 0)
				{
					if (list == null)
					{
						list = new System.Collections.Generic.List<UnityEngine.GameObject>();
					}
					// Element 0 is taken because CreatePanelPieceObject puts the special piece at
					// index 0.
					UnityEngine.GameObject gameObject = list2[0];
					list.Add(gameObject);
				}
			}
			i++;
		}
		return list;
	}

	/// <summary>
	/// Stops any running tween on the target first. It then starts a looping Z-rotation shake of 6
	/// degrees lasting 1.5s after a 1.5s delay. The completion callback receives the target.
	/// </summary>
	private void PlayPanelPieceShakeEffect(UnityEngine.GameObject targetObj)
	{
		iTween.Stop(targetObj);
		iTween.ShakeRotation(targetObj, iTween.Hash(new object[]
		{
			"z",
			6f,
			"delay",
			(float)1.5,
			"time",
			(float)1.5,
			"loopType",
			"loop",
			"oncomplete",
			"OnFinishPlayPieceWaitShakeEffect",
			"oncompletetarget",
			base.gameObject,
			"oncompleteparams",
			targetObj,
			"absolutecomplete",
			true
		}));
	}

	/// <summary>
	/// Squares the piece's rotation so that the shake leaves no tilt.
	/// </summary>
	private void OnFinishPlayPieceWaitShakeEffect(UnityEngine.GameObject targetObj)
	{
		targetObj.transform.localRotation = UnityEngine.Quaternion.identity;
	}
}
