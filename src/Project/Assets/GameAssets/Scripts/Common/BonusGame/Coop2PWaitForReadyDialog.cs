/*
 * Runs the pre-battle "waiting for ready" dialog for cooperative play. Initialize creates one
 * ready item per member with a nonzero ID, parked off to the right. show waits three seconds and
 * then animates the title, text and background into place. When the background finishes growing,
 * the items slide in and the player-number icons appear. StartMoveToTurnList slides the dialog
 * away and plays each item's move animation. IsOpening and IsClosing let the caller poll the two
 * transitions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Coop2PWaitForReadyDialog : MonoBehaviour
{
	[SerializeField]
	private GameObject m_cover;
	[SerializeField]
	private GameObject m_titleBG;
	[SerializeField]
	private GameObject m_text;
	[SerializeField]
	private exSpriteBorder m_bg;
	[SerializeField]
	private GameObject m_numbers;
	[SerializeField]
	private GameObject m_dialog;

	private bool m_isClosing;

	private List<Coop2PWaitReadyItem> m_waitList = new List<Coop2PWaitReadyItem>();

	/// <summary>
	/// Starts true and is cleared only when the first item finishes sliding in.
	/// </summary>
	private bool m_isOpening = true;
	public void Initialize()
	{
		m_isOpening = true;

		List<Coop2PMemberData> memberDataList = Coop2PManager.GetInstance().MemberDataList;

		// Counts only the members that were kept, so a skipped zero ID leaves no gap in positions
		// or icon slots.
		int turnNo = 0;
		for (int i = 0, max = memberDataList.Count; i < max; ++i)
		{
			if (memberDataList[i].memberID == 0)
			{
				continue;
			}
			GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Coop2P/Battle/Coop2PWaitReadyItem"));
			go.transform.parent = transform;
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;

			// Rows stack 109 units apart; for example, turnNo 2 gives y = 23 - 218 = -195.
			float posY = 23f - 109 * turnNo;
			go.transform.localPosition = new Vector3(700f, posY, -260f);
			
			Coop2PWaitReadyItem item = go.GetComponent<Coop2PWaitReadyItem>();
			item.SetData(memberDataList[i], turnNo);
			Transform iconTransform = m_numbers.transform.FindChild("Icon" + turnNo);
			if (iconTransform != null)
			{
				// Makes the number icon and its arrow fully opaque for each slot that has a
				// member.
				iconTransform.GetComponent<exSprite>().color = new Color( 1f, 1f,1f, 1f);
				iconTransform.FindChild("IconArrow").GetComponent<exSprite>().color = new Color( 1f, 1f,1f, 1f);
			}
			m_waitList.Add(item);
			turnNo++;
		}

		// Hidden here and shown again in OnCompleteBGHeight, after the background has grown.
		m_numbers.SetActive(false);

		m_cover.renderer.material.color = new Color(0f,0f,0f,0.85f);
	}

	public void show()
	{
		StartCoroutine( "OpenDialog" );
	}

	private IEnumerator OpenDialog()
	{
		yield return new WaitForSeconds(3.0f);

		iTween.MoveTo(m_titleBG,
		              iTween.Hash(
			"y", 178f,
			"time", 0.2f,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutQuad
			));

		iTween.MoveTo(m_text,
		              iTween.Hash(
			"y", 115f,
			"time", 0.2f,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutQuad
			));

		// The tween calls OnUpdateBGHeight with each value between the current height and 367,
		// then calls OnCompleteBGHeight on this object.
		iTween.ValueTo (gameObject,
		                iTween.Hash ("from", m_bg.height,
		                "to", 367,
			"time", 0.2f,
			"easetype", iTween.EaseType.easeOutQuad,
			"onupdate", "OnUpdateBGHeight",
			"oncomplete", "OnCompleteBGHeight",
			"oncompletetarget", gameObject
			));
	}

	private void OnUpdateBGHeight(float value)
	{
		m_bg.height = value;
		m_bg.Commit ();
	}

	private void OnCompleteBGHeight()
	{
		for (int i = 0, max = m_waitList.Count; i < max; ++i)
		{
			if (i == 0)
			{
				// Only the first item's tween reports completion; all item tweens share the same
				// 0.2 second duration.
				iTween.MoveTo(m_waitList[i].gameObject,
				              iTween.Hash(
					"x", 0,
					"time", 0.2f,
					"easetype", iTween.EaseType.easeOutQuad,
					"oncomplete", "OnCompleteMemberSlideIn",
					"oncompletetarget", gameObject
					));
			}
			else
			{
				iTween.MoveTo(m_waitList[i].gameObject,
				              iTween.Hash(
					"x", 0,
					"time", 0.2f,
					"easetype", iTween.EaseType.easeOutQuad
					));
			}
		}
		m_numbers.SetActive(true);
	}

	private void OnCompleteMemberSlideIn()
	{
		m_isOpening = false;
	}

	public bool IsOpening()
	{
		return m_isOpening;
	}

	public void SetReady( long memberId )
	{
		for (int i = 0, max = m_waitList.Count; i < max; ++i)
		{
			// Stops at the first item with a matching ID.
			if( m_waitList[i].GetMemberId() == memberId )
			{
				m_waitList[i].SetReady();
				break;
			}
		}
	}

	public void StartMoveToTurnList()
	{
		m_isClosing = true;

		iTween.MoveTo(m_dialog,
		              iTween.Hash(
			"x", -600.0f,
			"time", 0.3f,
			"easetype", iTween.EaseType.easeOutQuad
			));

		for (int i = 0, max = m_waitList.Count; i < max; ++i)
		{
			m_waitList[i].hideArrow();
			// The clip name is based on turn order, so turnNo 0 plays "MoveToTurnList1".
			m_waitList[i].GetComponent<Animation>().Play("MoveToTurnList" + (m_waitList[i].GetTurnNo() + 1));
		}

		StartCoroutine("CheckCompleteMoveToTurnList");
	}

	IEnumerator CheckCompleteMoveToTurnList()
	{
		bool isComplete = false;
		while (isComplete == false)
		{
			// Yields before checking, so the first check happens one frame after the clips are
			// started.
			yield return null;

			isComplete = true;

			for (int i = 0, max = m_waitList.Count; i < max; ++i)
			{
				// One item still playing its clip is enough to keep polling for another frame.
				if (m_waitList[i].GetComponent<Animation>().IsPlaying("MoveToTurnList" + (m_waitList[i].GetTurnNo() + 1)))
				{
					isComplete = false;
					break;
				}
			}
		}

		m_isClosing = false;
	}

	public bool IsClosing()
	{
		return m_isClosing;
	}
}
