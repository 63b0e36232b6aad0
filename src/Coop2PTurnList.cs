/*
 * Drives the member turn strip of a two-player cooperative battle. It builds one item per occupied
 * member slot and shows a ready dialog until play starts. Each turn it announces the selector with
 * a card that flies out of the strip and later returns. Initialize must run first, because it
 * creates the items, the frame and the ready dialog that the other methods use. show() starts the
 * announcement. The label tween's completion calls OnCompleteShow, which waits two seconds and
 * then calls hideTurnList; the card's return tween ends in OnCompleteLabelCardOut, which shows the
 * hidden item again. Other public calls find items by member ID and pass them per-member state:
 * death, revival, HP, skill effects, answer-time ranks and recovery timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Coop2PTurnList : ScrollListItem
{
	/// <summary>
	/// Modes that SetupMode positions the strip for; Portal, Result and Max have no case there, so
	/// the strip keeps its current position.
	/// </summary>
	public enum Mode
	{
		Portal,
		Quest,
		Treasure,
		Battle,
		Result,
		Talk,
		Max
	}

	/// <summary>
	/// One member's answer time for SetFastCorrectRank, which orders entries by time and then by
	/// playerNo.
	/// </summary>
	public class FastCorrectData
	{
		public long memberID;

		public int playerNo;

		public float time;

		public FastCorrectData()
		{
		}
	}

	private const float SELECTOR_BASE_Z = -40f;

	private const float TURN_LIST_ITEM_WIDTH = 70f;

	[SerializeField]
	private GameObject m_main;

	[SerializeField]
	private GameObject m_turnList;

	[SerializeField]
	private GameObject m_turnFrame;

	[SerializeField]
	private GameObject m_turnListDialog;

	[SerializeField]
	private SysFontText m_turnText;

	[SerializeField]
	private GameObject m_myTurnTextImage;

	[SerializeField]
	private GameObject m_turnLabel;

	[SerializeField]
	private GameObject m_turnBG;

	[SerializeField]
	private GameObject m_turnBGMyTurn;

	[SerializeField]
	private exSprite m_turnIcon;

	[SerializeField]
	private GameObject m_labelCardPos;

	[SerializeField]
	private GameObject m_labelCardScale;

	[SerializeField]
	private GameObject m_labelCardRotate;

	private CardIconBase m_CharaIcon;

	[SerializeField]
	private GameObject m_cover;

	[SerializeField]
	private GameObject m_waitDialog;

	[SerializeField]
	private SysFontText m_waitText;

	[SerializeField]
	private GameObject m_waitMemberAnswer;

	[SerializeField]
	private GameObject m_waitResurrection;

	[SerializeField]
	private SysFontText m_waitResurrectionText;

	[SerializeField]
	private GameObject m_recoverTimer;

	[SerializeField]
	private exSprite m_recoverCount;

	private Coop2PWaitForReadyDialog m_waitReady;

	/// <summary>
	/// Items in creation order; the index equals the slot number passed to SetData. Empty member
	/// slots are skipped, so this index can differ from the index in the member data list.
	/// </summary>
	private List<Coop2PTurnListItem> m_turnListItems = new List<Coop2PTurnListItem>();

	private int m_turnListItemSelectorIndex;

	/// <summary>
	/// Rank markers for the top three, created on first need and reused by rank index on later
	/// calls.
	/// </summary>
	private List<RaidFastCorrectRank> m_fastCorrectRankList = new List<RaidFastCorrectRank>();

	/// <summary>
	/// -1 until the local member first receives a rank; SetFastCorrectRank compares against it to
	/// pick the rank-up or rank-down animation.
	/// </summary>
	private int m_myRank = -1;

	private bool m_isMyTurn;

	private bool m_closeWaitReadyDialog;

	private readonly float BASE_MEMBER_ICON_POS_Y = 337f;

	private readonly float MEMBER_ICON_POS_QUEST_Y = -137f;

	private readonly float MEMBER_ICON_POS_BATTLE_Y = 20f;

	/// <summary>
	/// Position of the recovery-count digit sprite for each digit 0–9; UpdateRecoverTimerMyself
	/// clamps the count to 9 so the index stays in range.
	/// </summary>
	private Vector3[] NumberSpriteOffsetPos = new Vector3[10]
	{
		new Vector3(-4f, 3.4f, -10f),
		new Vector3(-14.4f, 3.4f, -10f),
		new Vector3(-4f, 3.4f, -10f),
		new Vector3(-4f, 3.4f, -10f),
		new Vector3(-5.6f, 3.4f, -10f),
		new Vector3(-4f, 3.4f, -10f),
		new Vector3(-4f, 3.4f, -10f),
		new Vector3(-4f, 3.4f, -10f),
		new Vector3(-4f, 3.4f, -10f),
		new Vector3(-4f, 3.4f, -10f)
	};

	private GameObject m_prevSelector;

	/// <summary>
	/// ID of the first occupied member slot; 0 means it has not been set yet.
	/// </summary>
	private long m_firstMemberID;

	private bool m_isClosing;

	/// <summary>
	/// Strip x of the item the announcement card left from, so hideTurnList can fly the card back
	/// to it.
	/// </summary>
	private float m_backLabelCardXPos;

	/// <summary>
	/// Index in m_turnListItems of the current selector, whose item is hidden while the card is
	/// out.
	/// </summary>
	private int m_selectorItemIndex;

	/// <summary>
	/// Becomes true once the post-announcement hide has started; callers read it through
	/// IsHideGenreSelectorLabel.
	/// </summary>
	private bool m_isHideGenreSelectorLabel;

	private void Awake()
	{
		// SetActiveWaitMemberAnswer acts only on a change, so this hides the indicator if the
		// prefab left it active.
		SetActiveWaitMemberAnswer(false);
	}

	public void Initialize()
	{
		m_main.SetActive(false);
		SetupMode(Mode.Quest);
		m_turnListDialog.transform.localPosition = new Vector3(0f, 208f, -300f);
		List<Coop2PMemberData> memberDataList = EL_Singleton<Coop2PManager>.GetInstance().MemberDataList;
		int num = 0;
		int count = memberDataList.Count;
		for (int i = 0; i < count; i++)
		{
			// A member ID of 0 marks an empty slot. It is skipped without advancing num, so items
			// are packed with no gaps.
			if (memberDataList[i].memberID == 0L)
			{
				continue;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Coop2P/Battle/Coop2PTurnListItem")) as GameObject;
			gameObject.transform.parent = m_turnList.transform;
			gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			gameObject.transform.localRotation = Quaternion.identity;
			// Items sit 70 apart starting at -205; the third created item (num 2) lands at x -65.
			float x = -205f + (float)num * 70f;
			gameObject.transform.localPosition = new Vector3(x, BASE_MEMBER_ICON_POS_Y, 0f);
			Coop2PTurnListItem component = gameObject.GetComponent<Coop2PTurnListItem>();
			component.SetData(memberDataList[i], num);
			// The frame starts under the first created item, 5 units lower and 1 unit further back
			// in z.
			if (m_firstMemberID == 0L)
			{
				m_firstMemberID = memberDataList[i].memberID;
				Vector3 localPosition = gameObject.transform.localPosition;
				localPosition.y = BASE_MEMBER_ICON_POS_Y - 5f;
				localPosition.z += 1f;
				m_turnFrame.transform.localPosition = localPosition;
			}
			// Members already logged out when the list is built are shown as dead from the start.
			if (memberDataList[i].syncData.isLogOut)
			{
				component.SetDie();
			}
			m_turnListItems.Add(component);
			num++;
		}
		// The strip stays hidden until the ready dialog closes; CloseWaitReadyDialog and the
		// closing coroutine re-enable it.
		m_turnList.SetActive(false);
		GameObject waitReadyDialog = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Coop2P/Battle/Coop2PWaitReadyDialog"));
		waitReadyDialog.transform.parent = base.transform;
		waitReadyDialog.transform.localPosition = new Vector3(0f, 0f, -40f);
		m_waitReady = waitReadyDialog.GetComponent<Coop2PWaitForReadyDialog>();
		m_waitReady.Initialize();
		m_waitReady.gameObject.SetActive(true);
		m_waitReady.show();
		// Without raid ranking, the frame moves to y 331, gets the smaller frame sprite and a 0.9
		// × 0.95 transform scale. The sprite's own scale is reset to one.
		if (!EL_Singleton<GameManager>.GetInstance().IsEnableRaidRanking())
		{
			Vector3 localPosition2 = m_turnFrame.transform.localPosition;
			m_turnFrame.transform.localPosition = new Vector3(localPosition2.x, 331f, localPosition2.z);
			m_turnFrame.transform.localScale = new Vector3(0.9f, 0.95f, 1f);
			exSprite component2 = m_turnFrame.GetComponent<exSprite>();
			component2.SetSprite(component2.atlas, component2.atlas.GetIndexByName("gd_frame_turn_small"));
			component2.scale = Vector2.one;
		}
	}

	public void SetupMode(Mode mode)
	{
		Vector3 localPosition = m_turnList.transform.localPosition;
		// A device-specific offset is added in every handled mode, e.g. Quest uses -137 plus the
		// offset.
		float coop2PTurnListY = EL_Singleton<PhoneTypeAdjustManager>.GetInstance().GetCoop2PTurnListY();
		switch (mode)
		{
		case Mode.Quest:
			localPosition.y = MEMBER_ICON_POS_QUEST_Y + coop2PTurnListY;
			m_turnList.transform.localPosition = localPosition;
			break;
		case Mode.Treasure:
			localPosition.y = 0f + coop2PTurnListY;
			m_turnList.transform.localPosition = localPosition;
			break;
		case Mode.Battle:
			localPosition.y = MEMBER_ICON_POS_BATTLE_Y + coop2PTurnListY;
			m_turnList.transform.localPosition = localPosition;
			break;
		case Mode.Talk:
			localPosition.y = 0f + coop2PTurnListY;
			m_turnList.transform.localPosition = localPosition;
			break;
		}
	}

	public void SetReady(long memberId)
	{
		m_waitReady.SetReady(memberId);
	}

	public bool isCloseWaitReadyDialog()
	{
		// The ready dialog counts as closed exactly when its object is inactive.
		return !m_waitReady.gameObject.activeSelf;
	}

	public void showWaitReadyDialog()
	{
		m_waitReady.gameObject.SetActive(true);
	}

	public void CloseWaitReadyDialog()
	{
		m_waitReady.gameObject.SetActive(false);
		m_turnList.SetActive(true);
		// Setting this flag makes StartCloseWaitReadyDialogAnimation return without starting the
		// closing coroutine.
		m_closeWaitReadyDialog = true;
	}

	public void StartCloseWaitReadyDialogAnimation(GameObject target, string callToInvoke)
	{
		if (!m_closeWaitReadyDialog)
		{
			StartCoroutine(CheckReadyToCloseWaitReadyDialog(target, callToInvoke));
		}
	}

	/// <summary>
	/// Waits for the dialog's opening animation, pauses one second, starts its move toward the
	/// strip, and waits for that to finish. Only then does it swap the dialog for the strip and
	/// notify target. DontRequireReceiver means a target without callToInvoke raises no error.
	/// </summary>
	private IEnumerator CheckReadyToCloseWaitReadyDialog(GameObject target, string callToInvoke)
	{
		while (m_waitReady.IsOpening())
		{
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		m_waitReady.StartMoveToTurnList();
		while (m_waitReady.IsClosing())
		{
			yield return null;
		}
		m_waitReady.gameObject.SetActive(false);
		m_turnList.SetActive(true);
		target.SendMessage(callToInvoke, SendMessageOptions.DontRequireReceiver);
		m_closeWaitReadyDialog = true;
	}

	private void OnCloseWaitReadyDialog()
	{
		m_waitReady.gameObject.SetActive(false);
		show(m_firstMemberID);
	}

	public void show(long selectorMemberId)
	{
		// Returns while the announcement is already visible, so a repeated call does not restart
		// its tweens.
		if (m_main.activeSelf)
		{
			return;
		}
		m_isHideGenreSelectorLabel = false;
		m_cover.SetActive(true);
		m_waitDialog.SetActive(false);
		m_isMyTurn = false;
		// Stops any cover tween left over from the previous hide, so the reset to (0, 0, -300)
		// below is not overwritten.
		iTween.Stop(m_cover);
		Vector3 position = new Vector3(0f, 0f, -300f);
		m_cover.transform.localPosition = position;
		m_turnListDialog.transform.localScale = Vector3.one;
		List<Coop2PMemberData> memberDataList = EL_Singleton<Coop2PManager>.GetInstance().MemberDataList;
		int count = memberDataList.Count;
		for (int i = 0; i < count; i++)
		{
			// If no member matches, the texts keep their old values, m_isMyTurn stays false and
			// the other-member labels are shown.
			if (memberDataList[i].memberID != selectorMemberId)
			{
				continue;
			}
			m_turnText.Text = memberDataList[i].status.name + GameString.GetString("RAID_BATTLE_TURN");
			m_waitText.Text = memberDataList[i].status.name + GameString.GetString("RAID_BATTLE_WAIT_GENRE_SELECT");
			// Whether this is the local player's turn comes from QuizManager, not from comparing
			// selectorMemberId here.
			m_isMyTurn = EL_Singleton<QuizManager>.GetInstance().CheckSelectorMyself_Coop2P();
			if (m_isMyTurn)
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Greeting);
			}
			int count2 = m_turnListItems.Count;
			for (int j = 0; j < count2; j++)
			{
				if (m_turnListItems[j].GetMemberId() != selectorMemberId)
				{
					continue;
				}
				m_selectorItemIndex = j;
				// The card icon is created on the first announcement and reused for every later
				// one.
				if (m_CharaIcon == null)
				{
					GameObject original = Resources.Load("Prefabs/Card/Common/CardIcon") as GameObject;
					m_CharaIcon = UnityEngine.Object.Instantiate(original).GetComponent<CardIconBase>();
					m_CharaIcon.transform.parent = m_labelCardRotate.transform;
					m_CharaIcon.transform.localPosition = new Vector3(0f, 0f, 0f);
					m_CharaIcon.transform.localScale = Vector3.one;
				}
				SetupInfo setupInfo = new SetupInfo();
				setupInfo.rarity = m_turnListItems[j].GetRarity();
				setupInfo.elem = m_turnListItems[j].GetMainAttr();
				setupInfo.subElem = m_turnListItems[j].GetSubAttr();
				m_CharaIcon.SetupCardIconParam(setupInfo, m_turnListItems[j].GetCharaTexture());
				exAtlas atlas = m_turnIcon.atlas;
				m_turnIcon.SetSprite(atlas, atlas.GetIndexByName(m_turnListItems[j].GetIconName()));
				m_turnIcon.Commit();
				// The card starts over the selector's item at 0.6 scale while that item is hidden.
				// After a 0.2 s delay it moves to (-192, 179), spins 1080 degrees (three full
				// turns) and grows to full size.
				m_backLabelCardXPos = m_turnListItems[j].transform.localPosition.x;
				m_labelCardPos.transform.localPosition = new Vector3(m_backLabelCardXPos, BASE_MEMBER_ICON_POS_Y, -470f);
				m_labelCardScale.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
				m_turnListItems[j].gameObject.SetActive(false);
				m_labelCardPos.SetActive(true);
				iTween.Stop(m_labelCardPos);
				iTween.MoveTo(m_labelCardPos, iTween.Hash("x", -192f, "y", 179f, "islocal", true, "time", 0.2f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
				iTween.Stop(m_labelCardRotate);
				m_labelCardRotate.transform.localRotation = Quaternion.identity;
				iTween.RotateTo(m_labelCardRotate, iTween.Hash("z", 1080, "islocal", true, "time", 0.2f, "delay", 0.2f));
				iTween.Stop(m_labelCardScale);
				iTween.ScaleTo(m_labelCardScale, iTween.Hash("x", 1f, "y", 1f, "islocal", true, "time", 0.2f, "delay", 0.2f));
				// The turn frame slides to the selector's item at once, without the card's delay.
				iTween.MoveTo(m_turnFrame, iTween.Hash("x", m_turnListItems[j].gameObject.transform.localPosition.x, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
				break;
			}
		}
		if (m_isMyTurn)
		{
			m_turnText.gameObject.SetActive(false);
			m_myTurnTextImage.SetActive(true);
			m_turnBG.SetActive(false);
			m_turnBGMyTurn.SetActive(true);
		}
		else
		{
			m_turnText.gameObject.SetActive(true);
			m_myTurnTextImage.SetActive(false);
			m_turnBG.SetActive(true);
			m_turnBGMyTurn.SetActive(false);
		}
		// The label starts off-screen at x 700 and slides to 0; on completion iTween calls
		// OnCompleteShow on this object.
		m_turnLabel.transform.localPosition = new Vector3(700f, 182f, -315f);
		iTween.MoveTo(m_turnLabel, iTween.Hash("x", 0, "islocal", true, "time", 0.2f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteShow", "onCompletetarget", base.gameObject));
		m_main.SetActive(true);
		m_isClosing = false;
	}

	private void OnCompleteShow()
	{
		StartCoroutine("waitToHide");
	}

	/// <summary>
	/// Started by its string name in OnCompleteShow; keeps the announcement up for two seconds
	/// before hiding it.
	/// </summary>
	private IEnumerator waitToHide()
	{
		yield return new WaitForSeconds(2f);
		hideTurnList();
		m_isHideGenreSelectorLabel = true;
	}

	public void ShowWaitDialog(bool isShow)
	{
		if (m_waitDialog.activeSelf != isShow)
		{
			m_waitDialog.SetActive(isShow);
		}
		if (m_cover.activeSelf != isShow)
		{
			m_cover.SetActive(isShow);
		}
	}

	public void ShowWaitResurrection(bool isShow)
	{
		// A true value also turns the main panel on; false only hides the resurrection panel and
		// leaves the main panel as it is.
		if (isShow && !m_main.activeSelf)
		{
			m_main.SetActive(isShow);
		}
		if (m_waitResurrection.activeSelf != isShow)
		{
			m_waitResurrection.SetActive(isShow);
		}
	}

	public void UpdateWaitResurrection(int count)
	{
		m_waitResurrectionText.Text = count.ToString() + " years ago.";
	}

	public void hideTurnList()
	{
		// On the local player's turn the cover drops far out of view at -2000. Otherwise it is
		// pushed to z -100 and drops only to -800, and the wait dialog grows from zero height.
		// OnCompleteCoverMove later puts the cover back at z -40.
		if (m_isMyTurn)
		{
			iTween.MoveTo(m_cover, iTween.Hash("y", -2000f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
		}
		else
		{
			Vector3 localPosition = m_cover.transform.localPosition;
			localPosition.z = -100f;
			m_cover.transform.localPosition = localPosition;
			iTween.MoveTo(m_cover, iTween.Hash("y", -800f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteCoverMove", "oncompletetarget", base.gameObject));
			m_waitDialog.SetActive(true);
			m_waitDialog.transform.localScale = new Vector3(1f, 0f, 1f);
			iTween.ScaleTo(m_waitDialog, iTween.Hash("y", 1f, "islocal", true, "time", 0.2f));
		}
		iTween.ScaleTo(m_turnListDialog, iTween.Hash("y", 0, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
		iTween.MoveTo(m_turnLabel, iTween.Hash("x", -700f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
		// The card returns to its item's x at y 357 (337 + 20) while spinning, and shrinks back to
		// 0.6 after a 0.2 s delay. Its completion calls OnCompleteLabelCardOut to show the item
		// again.
		iTween.MoveTo(m_labelCardPos, iTween.Hash("x", m_backLabelCardXPos, "y", BASE_MEMBER_ICON_POS_Y + MEMBER_ICON_POS_BATTLE_Y, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteLabelCardOut", "oncompletetarget", base.gameObject));
		iTween.RotateTo(m_labelCardRotate, iTween.Hash("z", 1080, "islocal", true, "time", 0.2f));
		iTween.ScaleTo(m_labelCardScale, iTween.Hash("x", 0.6f, "y", 0.6f, "islocal", true, "time", 0.2f, "delay", 0.2f));
	}

	public void OnCompleteCoverMove()
	{
		Vector3 localPosition = m_cover.transform.localPosition;
		localPosition.z = -40f;
		m_cover.transform.localPosition = localPosition;
	}

	private void OnCompleteLabelCardOut()
	{
		// The count check covers an empty item list, where index 0 would be out of range.
		if (m_turnListItems != null && m_turnListItems.Count > m_selectorItemIndex)
		{
			m_turnListItems[m_selectorItemIndex].gameObject.SetActive(true);
			m_labelCardPos.SetActive(false);
		}
	}

	public void close()
	{
		// Hides the card and main panel immediately instead of animating, restoring the selector's
		// item first.
		if (!m_isClosing)
		{
			m_isClosing = true;
			if (m_turnListItems != null && m_turnListItems.Count > m_selectorItemIndex)
			{
				m_turnListItems[m_selectorItemIndex].gameObject.SetActive(true);
				m_labelCardPos.SetActive(false);
				m_main.SetActive(false);
				m_isClosing = false;
			}
		}
	}

	private void OnCompleteClose()
	{
		m_main.SetActive(false);
		m_isClosing = false;
		if (m_turnListItems != null && m_turnListItems.Count > m_selectorItemIndex)
		{
			m_turnListItems[m_selectorItemIndex].gameObject.SetActive(true);
			m_labelCardPos.SetActive(false);
		}
	}

	/// <summary>
	/// Every item whose member ID matches is updated, not just the first.
	/// </summary>
	public void SetDie(long memberID)
	{
		foreach (Coop2PTurnListItem turnListItem in m_turnListItems)
		{
			if (turnListItem.GetMemberId() == memberID)
			{
				turnListItem.SetDie();
			}
		}
	}

	public void SetRevive(long memberID)
	{
		foreach (Coop2PTurnListItem turnListItem in m_turnListItems)
		{
			if (turnListItem.GetMemberId() == memberID)
			{
				turnListItem.Revive();
			}
		}
	}

	public void SetActiveWaitMemberAnswer(bool isActive)
	{
		if (m_waitMemberAnswer.activeSelf != isActive)
		{
			if (isActive)
			{
				// Reset to a fixed position each time it is shown.
				m_waitMemberAnswer.transform.localPosition = new Vector3(-62f, -15f, -100f);
			}
			m_waitMemberAnswer.SetActive(isActive);
		}
	}

	public void UpdateHpGauge(long memberId, float ratio)
	{
		int count = m_turnListItems.Count;
		for (int i = 0; i < count; i++)
		{
			if (m_turnListItems[i].GetMemberId() == memberId)
			{
				m_turnListItems[i].UpdateHpGauge(ratio);
			}
		}
	}

	public void ShowEffectedSkill(long memberId)
	{
		int count = m_turnListItems.Count;
		for (int i = 0; i < count; i++)
		{
			if (m_turnListItems[i].GetMemberId() == memberId)
			{
				m_turnListItems[i].ShowEffectedSkill();
			}
		}
	}

	public void CheckUserDisconnected()
	{
		if (EL_Singleton<Coop2PManager>.GetInstance() == null)
		{
			return;
		}
		foreach (Coop2PTurnListItem turnListItem in m_turnListItems)
		{
			if (turnListItem.IsMe())
			{
			}
		}
	}

	/// <summary>
	/// Sorts the caller's list in place by time, with ties going to the lower playerNo. For times
	/// 1.2 (player 2), 1.2 (player 1) and 0.8 (player 3), the order is player 3, player 1, player
	/// 2. Each matched item gets its time and the frame for its rank index, and the local member's
	/// rank index is kept in num.
	/// </summary>
	public void SetFastCorrectRank(List<FastCorrectData> _list, bool isShowAdd = true, int quizNo = 0)
	{
		_list.Sort(delegate(FastCorrectData x, FastCorrectData y)
		{
			if (x.time < y.time)
			{
				return -1;
			}
			if (x.time > y.time)
			{
				return 1;
			}
			if (x.playerNo < y.playerNo)
			{
				return -1;
			}
			if (x.playerNo > y.playerNo)
			{
				return 1;
			}
			return 0;
		});
		int num = -1;
		for (int i = 0; i < _list.Count; i++)
		{
			foreach (Coop2PTurnListItem turnListItem in m_turnListItems)
			{
				if (turnListItem.GetMemberId() == _list[i].memberID)
				{
					turnListItem.SetTime(_list[i].time, isShowAdd);
					turnListItem.SetFrame(i);
					if (turnListItem.IsMe())
					{
						num = i;
					}
					break;
				}
			}
		}
		// Markers cover at most the top three. A missing marker is created at its item's position
		// offset by (-9, -5). Existing markers tween only their x to their new item.
		for (int j = 0; j < 3 && j < _list.Count; j++)
		{
			Coop2PTurnListItem coop2PTurnListItem = null;
			foreach (Coop2PTurnListItem turnListItem2 in m_turnListItems)
			{
				if (turnListItem2.GetMemberId() == _list[j].memberID)
				{
					coop2PTurnListItem = turnListItem2;
					break;
				}
			}
			if (!(coop2PTurnListItem == null))
			{
				if (j >= m_fastCorrectRankList.Count)
				{
					GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidFastCorrectRank")) as GameObject;
					gameObject.transform.parent = base.transform;
					RaidFastCorrectRank component = gameObject.GetComponent<RaidFastCorrectRank>();
					component.transform.localPosition = coop2PTurnListItem.transform.localPosition + new Vector3(-9f, -5f, 0f);
					component.transform.localScale = Vector3.one;
					component.Initialize(j);
					m_fastCorrectRankList.Add(component);
					continue;
				}
				RaidFastCorrectRank raidFastCorrectRank = m_fastCorrectRankList[j];
				iTween.MoveTo(raidFastCorrectRank.gameObject, iTween.Hash("x", coop2PTurnListItem.transform.localPosition.x - 9f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
			}
		}
		// No rank-change animation runs and m_myRank is left unchanged when there is at most one
		// entry, when the local member is not in the list, or when its rank did not change.
		if (_list.Count <= 1 || num == -1 || num == m_myRank)
		{
			return;
		}
		if (isShowAdd && quizNo > 0)
		{
			RaidRankChangeAnim raidRankChangeAnim = null;
			// A lower index is a better rank, and a first rank (m_myRank -1) counts as a rise;
			// moving from index 2 to 0 plays the rank-up prefab.
			if (num < m_myRank || m_myRank < 0)
			{
				raidRankChangeAnim = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/gd_RankUp")) as GameObject).GetComponent<RaidRankChangeAnim>();
			}
			else
			{
				raidRankChangeAnim = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/gd_RankDown")) as GameObject).GetComponent<RaidRankChangeAnim>();
			}
			raidRankChangeAnim.Initialize(num);
		}
		// The new rank is stored even when the animation is suppressed by isShowAdd being false or
		// quizNo being 0.
		m_myRank = num;
	}

	public bool IsHideGenreSelectorLabel()
	{
		return m_isHideGenreSelectorLabel;
	}

	public void HideTurnList()
	{
		// Removes any running iTween on the strip before starting a new rotation, so the two do
		// not stack.
		iTween component = m_turnList.GetComponent<iTween>();
		if (component != null)
		{
			UnityEngine.Object.Destroy(component);
		}
		iTween.RotateTo(m_turnList, iTween.Hash("y", 1080, "islocal", true, "time", 1f));
	}

	public void ShowTurnList()
	{
		iTween component = m_turnList.GetComponent<iTween>();
		if (component != null)
		{
			UnityEngine.Object.Destroy(component);
		}
		iTween.RotateTo(m_labelCardRotate, iTween.Hash("y", 0, "islocal", true, "time", 1f));
	}

	public Transform GetIcoonItem(int index)
	{
		// Returns null for an index past the end; otherwise returns the item's shout root.
		if (m_turnListItems == null || m_turnListItems.Count <= index)
		{
			return null;
		}
		return m_turnListItems[index].GetShoutRoot();
	}

	public void UpdateResurrectionCount()
	{
		// Refreshes the local player's own timer first, then every item's timer.
		UpdateRecoverTimerMyself();
		foreach (Coop2PTurnListItem turnListItem in m_turnListItems)
		{
			turnListItem.UpdateRecoverTimer();
		}
	}

	private void UpdateRecoverTimerMyself()
	{
		Coop2PMemberData myMemberData = EL_Singleton<Coop2PManager>.GetInstance().GetMyMemberData();
		// With no local data, or while the local member is alive, the timer is hidden.
		if (myMemberData == null || !myMemberData.syncData.isDied)
		{
			if (m_recoverTimer.activeSelf)
			{
				m_recoverTimer.SetActive(false);
			}
			return;
		}
		if (!m_recoverTimer.activeSelf)
		{
			m_recoverTimer.SetActive(true);
		}
		// Counts above 9 show the "q9" sprite; a count of 12 uses digit 9 and its offset.
		int num = myMemberData.status.resurrectionCount;
		if (num > 9)
		{
			num = 9;
		}
		m_recoverCount.SetSprite(m_recoverCount.atlas, m_recoverCount.atlas.GetIndexByName("q" + num));
		m_recoverCount.gameObject.transform.localPosition = NumberSpriteOffsetPos[num];
	}

	public void RecoverTimerSetEnable(bool enabled)
	{
		if (m_recoverTimer.activeSelf != enabled)
		{
			m_recoverTimer.SetActive(enabled);
		}
		foreach (Coop2PTurnListItem turnListItem in m_turnListItems)
		{
			turnListItem.RecoverTimerSetEnable(enabled);
		}
	}

	public void AjustCoverOnResurrect()
	{
		// Fixed cover position used when a member resurrects.
		m_cover.transform.localPosition = new Vector3(0f, -490f, -40f);
	}
}
