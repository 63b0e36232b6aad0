/*
 * Shows a swipeable carousel of skills using two display slots: a main slot centred at x 0 and a
 * sub slot parked 600 units to the side. Setup stores the skill list, finds the index of the
 * selected skill id and fills the main slot. A swipe steps that index left or right with
 * wraparound, fills the sub slot with the target skill and slides both slots 600 units. The
 * isMoving flag rejects further swipes until a coroutine commits the new index half a second
 * later. Each slot's button is wired by name to this object's OnSkillSelectd, which records the
 * chosen id, highlights the matching slot and reports the id through the delegate given to Setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HorizontalSkillList : MonoBehaviour {
	
	[SerializeField]
	private LCLItemSKillShort m_MainSkill;  // initialized in inspector
	[SerializeField]
	private LCLItemSKillShort m_SubSkill;  // initialized in inspector
	public delegate void OnSkillChangedDelegate (int currentSkillIdx);
	/// <summary>
	/// Compared against skillId values, while CurrentSkillNo is the list index of the skill shown
	/// in the main slot.
	/// </summary>
	private int CurrentSkillId;
	/// <summary>
	/// Stays -1 until Setup finds an entry whose skillId matches.
	/// </summary>
	private int CurrentSkillNo  = -1;
	private List<EVELCLItemSkillData> CurrentSkillDatas  = new List<EVELCLItemSkillData>();
	private EVELCLItemData.EVEColorType CurrentEVEType  = EVELCLItemData.EVEColorType.EveColorTypeYellow;
	/// <summary>
	/// Set at the start of a slide and cleared only by the coroutine's callback.
	/// </summary>
	private bool isMoving;
	private OnSkillChangedDelegate m_OnSkillChangedDelegate;

	enum Direction {
		ToLeft,
		ToRight
	}
	
	/// <summary>
	/// The list is stored, not copied. The loop keeps the last matching index, so ids [5, 8, 5]
	/// with currentSkillId 5 give CurrentSkillNo 2.
	/// </summary>
	public void Setup (List<EVELCLItemSkillData> EVELCLItemSkillData, int currentSkillId, OnSkillChangedDelegate onSkillChangedDelegate, EVELCLItemData.EVEColorType type) {
		
		m_OnSkillChangedDelegate = onSkillChangedDelegate;
		CurrentSkillDatas = EVELCLItemSkillData;
		this.CurrentSkillId = currentSkillId;

		// set current skill
		for (int i = 0; i < CurrentSkillDatas.Count; i++) {
			if(CurrentSkillDatas[i].skillId == CurrentSkillId) {
				CurrentSkillNo = i;
			}
		}

		// Must be set before SetMainSkill, because SetSKill passes CurrentEVEType to the slot.
		CurrentEVEType = type;
		SetMainSkill(CurrentSkillNo);
		m_MainSkill.transform.localPosition = Vector3.zero;
		m_SubSkill.transform.localPosition = new Vector3(600, 0, 0);

	}

	public void OnSwipe(TouchCollision.MoveParam param)
	{
		// A rightward drag (positive x) shows the previous skill and a leftward drag shows the
		// next one. Zero movement does nothing.
		if (param.totalMove.x > 0)
		{
			OnLHit ();
		}
		else if (param.totalMove.x < 0)
		{
			OnRHit ();
		}
	}
	
	public void OnTouch(TouchCollision.TouchParam param)
	{
		// Casts a ray along +Z from the touch point up to 1000 units and fires every hit button
		// named "EditBtn". Other hits are ignored.
		Ray ray = new Ray (param.pos, Vector3.forward); 
		RaycastHit[] hits = Physics.RaycastAll (ray, 1000);
		
		foreach (RaycastHit hit in hits)
		{
			GameObject hitObj = hit.collider.gameObject;
			if (hitObj != null)
			{
				EX2D_Button btn = hitObj.GetComponent<EX2D_Button>();
				if (btn != null && btn.name == "EditBtn")
				{
					btn.InvokeCallBack();
				}
			}
		}
	}

	private void OnLHit()
	{
		if (isMoving)
						 return;
		isMoving = true;
		int totalNum = CurrentSkillDatas.Count;
		int nextSkillNo = this.CurrentSkillNo - 1;
		// Wraps below zero to the last entry: index 0 of 4 skills becomes 3.
		nextSkillNo = nextSkillNo >= 0 ? nextSkillNo : totalNum - 1;
		// The index is committed and the lock released only after the coroutine's wait.
		ChangeSKill (CurrentSkillNo, nextSkillNo, Direction.ToRight, delegate() {
			CurrentSkillNo = nextSkillNo;
			isMoving = false;
		});
	}
	
	private void OnRHit()
	{
		if (isMoving)
			return;
		isMoving = true;
		int totalNum = CurrentSkillDatas.Count;
		// Wraps past the end: index 3 of 4 skills becomes 0.
		int nextSkillNo = (CurrentSkillNo + 1) % totalNum;
		ChangeSKill (CurrentSkillNo, nextSkillNo, Direction.ToLeft, delegate() {
			CurrentSkillNo = nextSkillNo;
			isMoving = false;
		});

	}

	private void ChangeSKill(int fromNo, int toNo, Direction direction, System.Action callback)
	{
		StartCoroutine (
			_ChangeSKill(fromNo, toNo, direction, callback)
		);
	}
		
	private IEnumerator _ChangeSKill(int fromNo, int toNo, Direction direction, System.Action callback)
	{
		// Both slots are refilled and snapped to fixed start positions before tweening. After a
		// slide the sub slot sits centred showing the current skill, and the next change resets
		// this by refilling the main slot with fromNo at x 0.
		SetMainSkill (fromNo);
		SetSubSkill (toNo);
		
		// ToLeft moves main 0 to -600 and sub 600 to 0. ToRight moves main 0 to 600 and sub -600
		// to 0, each over 0.2 seconds.
		if (direction == Direction.ToLeft) {
			m_MainSkill.transform.localPosition = Vector3.zero;
			iTween.MoveTo(m_MainSkill.gameObject, iTween.Hash(
				"x", -600f,
				"time", 0.2f,
				"easetype",iTween.EaseType.linear
				)); 

			m_SubSkill.transform.localPosition = new Vector3(600, 0, 0);
			iTween.MoveTo(m_SubSkill.gameObject, iTween.Hash(
				"x", 0f,
				"time", 0.2f,
				"easetype",iTween.EaseType.linear
				)); 
		}
		else {
			m_MainSkill.transform.localPosition = Vector3.zero;
			iTween.MoveTo(m_MainSkill.gameObject, iTween.Hash(
				"x", 600f,
				"time", 0.2f,
				"easetype",iTween.EaseType.linear
				)); 

			m_SubSkill.transform.localPosition = new Vector3(-600, 0, 0);
			iTween.MoveTo(m_SubSkill.gameObject, iTween.Hash(
				"x", 0f,
				"time", 0.2f,
				"easetype",iTween.EaseType.linear
				)); 
		}
	
		// Waits 0.5 seconds, longer than the 0.2 second tweens, before the callback unlocks
		// swiping.
		yield return new WaitForSeconds (0.5f);
		callback();
	}
	
	private void SetMainSkill(int skillNo) {
		SetSKill (skillNo, m_MainSkill);
	}
	
	private void SetSubSkill(int skillNo) {
		SetSKill (skillNo, m_SubSkill);
	}
	
	/// <summary>
	/// Fills the slot, gives its button the skill id and this object as callback target, and
	/// highlights it when its id equals CurrentSkillId.
	/// </summary>
	private void SetSKill(int skillNo, LCLItemSKillShort skill) {
		skill.Setup (CurrentSkillDatas[skillNo], CurrentEVEType);
		skill.SetIndexAndCallback (CurrentSkillDatas [skillNo].skillId, gameObject);
		skill.SetHasBeenSelected(CurrentSkillId == CurrentSkillDatas [skillNo].skillId);
	}
	
	private void OnSkillSelectd(EX2D_Button button)
	{
		// ButtonID carries the skill id assigned in SetSKill. Re-selecting the current id returns
		// without notifying.
		int skillIdx = button.ButtonID;
		if (CurrentSkillId == skillIdx)
						return;

		CurrentSkillId = skillIdx;

		// Only the slot holding the new id is set selected. The other slot's highlight is not
		// cleared here.
		if(m_SubSkill.GetSkillId() == CurrentSkillId) {
			m_SubSkill.SetHasBeenSelected(true);
		}
		else if(m_MainSkill.GetSkillId() == CurrentSkillId) {
			m_MainSkill.SetHasBeenSelected(true);
		}

		// The delegate is optional.
		if(m_OnSkillChangedDelegate != null) {
			m_OnSkillChangedDelegate(CurrentSkillId);
		}

	}

}
