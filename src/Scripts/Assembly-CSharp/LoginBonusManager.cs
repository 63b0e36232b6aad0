/*
 * Runs the login-bonus stamp sequence as a phase machine that Update polls every frame. Initialize
 * must be called first with the stamp day, the present and item lists, and a completion callback,
 * and it passes the day on to each animation controller. Most phases advance only when PhaseChange
 * is called from outside. INIT moves to FLASH_ON by itself. STAMP_IN spawns the item prefabs and
 * moves to END after one second. END fires the callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginBonusManager : EL_Singleton<LoginBonusManager>
{
	public delegate void OnLoginBonusComplete();

	[SerializeField]
	private List<LoginAnimationController> m_loginAnimationCtrl = null;

	private ArrayList m_presentDataList = null;

	private ArrayList m_itemListDataList = null;

	/// <summary>
	/// 1-based day of today's stamp; SetItem uses m_stampDay - 1 as the index into the item list.
	/// </summary>
	private int m_stampDay = 0;

	public const int PHASE_INIT = 0;

	public const int PHASE_FLASH_ON = 1;

	public const int PHASE_ITA_IN = 2;

	public const int PHASE_STAMP_IN = 3;

	public const int PHASE_END_WAIT = 98;

	public const int PHASE_END = 99;

	/// <summary>
	/// Current phase, one of the PHASE_ constants, checked by LoginPhaseController on each frame.
	/// </summary>
	private int LOGIN_ANIM_PHASE = 0;

	[SerializeField]
	private List<GameObject> item_point = null;

	private OnLoginBonusComplete m_onLoginBonusComplete;

	private StampPresentData m_todayStampItemData;
	public StampPresentData TodayStampItemData
	{
		get
		{
			return m_todayStampItemData;
		}
	}

	public void Initialize(int stampOrder, ArrayList presentList, ArrayList itemListData, OnLoginBonusComplete _handle)
	{
		m_stampDay = stampOrder;
		m_presentDataList = presentList;
		m_itemListDataList = itemListData;
		m_onLoginBonusComplete = _handle;
		for (int i = 0; i < m_loginAnimationCtrl.Count; i++)
		{
			m_loginAnimationCtrl[i].Initialize(stampOrder);
		}
	}

	protected override void Initialize()
	{
	}

	private void Start()
	{
		LoginStart();
	}

	private void LoginStart()
	{
		LOGIN_ANIM_PHASE = PHASE_INIT;
	}

	private void Update()
	{
		LoginPhaseController();
	}

	public void PhaseChange(int in_phase)
	{
		LOGIN_ANIM_PHASE = in_phase;
	}

	/// <summary>
	/// One flag per phase, so each phase's entry work runs only on the first frame that phase is
	/// seen; nothing resets them, so entering a phase a second time does nothing.
	/// </summary>
	private bool IsInit = false;

	private bool IsFlashOn = false;

	private bool IsItaIn = false;

	private bool IsStampIn = false;

	private bool IsEndWait = false;

	private bool IsEnd = false;


	private void LoginPhaseController()
	{
		if (LOGIN_ANIM_PHASE == PHASE_INIT)
		{
			if (!IsInit)
			{
				IsInit = true;
				LOGIN_ANIM_PHASE = PHASE_FLASH_ON;
			}
		}
		else if (LOGIN_ANIM_PHASE == PHASE_FLASH_ON)
		{
			if (!IsFlashOn)
			{
				IsFlashOn = true;
			}
		}
		else if (LOGIN_ANIM_PHASE == PHASE_ITA_IN)
		{
			if (!IsItaIn)
			{
				IsItaIn = true;
			}
		}
		else if (LOGIN_ANIM_PHASE == PHASE_STAMP_IN)
		{
			if (!IsStampIn)
			{
				IsStampIn = true;
				SetItem();
				// After waiting one second, stampWait switches to PHASE_END directly, without
				// passing through PHASE_END_WAIT.
				StartCoroutine("stampWait",1f);
			}
		}
		else if (LOGIN_ANIM_PHASE == PHASE_END_WAIT)
		{
			if (!IsEndWait)
			{
				IsEndWait = true;
			}
		}
		else if (LOGIN_ANIM_PHASE == PHASE_END)
		{
			if (!IsEnd)
			{
				IsEnd = true;
				// The callback may be null if Initialize was given none; the phase still ends.
				if (m_onLoginBonusComplete != null)
				{
					m_onLoginBonusComplete();
				}
			}
		}
	}

	/// <summary>
	/// Ignored until PHASE_END_WAIT has been entered; after that it jumps to PHASE_END, and the
	/// callback fires on the next Update.
	/// </summary>
	private void OnButtonPressEndHit(EX2D_Button button)
	{
		if (IsEndWait)
		{
			LOGIN_ANIM_PHASE = PHASE_END;
		}
	}

	private IEnumerator stampWait(float time)
	{
		yield return new WaitForSeconds(time);
		PhaseChange(PHASE_END);
	}

	ArrayList stampList;

	GameObject[] LoginItems;

	private void SetItem()
	{
		// Nine slots, filled by the same index as the item list and item_point.
		LoginItems = new GameObject[9];
		ArrayList presents = m_presentDataList;
		for (int j = 0; j < presents.Count; j++)
		{
			StampPresentData presentData = (StampPresentData)presents[j];
		}
		ArrayList itemListDatas = m_itemListDataList;
		for (int i = 0; i < itemListDatas.Count; i++)
		{
			StampItemListData itemListData = (StampItemListData)itemListDatas[i];
			stampList = itemListData.getStampPresentDataArrayList();
			// Only the first present in each day's list is read.
			for (int k = 0; k < 1; k++)
			{
				StampPresentData stampData = (StampPresentData)stampList[k];
				if (i == m_stampDay - 1)
				{
					m_todayStampItemData = stampData;
				}
				// Icon choice: crystal wins over money, and money wins over friend points. For
				// example, crystal 5 and money 100 give num 1. With none of them set, num stays 0
				// and falls through to LoginItem_3.
				int num = 0;
				if (stampData.friendPoint > 0)
				{
					num = 3;
				}
				if (stampData.money > 0)
				{
					num = 2;
				}
				if (stampData.crystal > 0)
				{
					num = 1;
				}
				// Past days get no item. With m_stampDay 3, prefabs are made for index 2 onward,
				// and index 2 is also the entry kept as today's data.
				if (i >= m_stampDay - 1)
				{
					string path = num == 1 ? "Prefabs/LoginBonus/LoginItem_1" : (num == 2 ? "Prefabs/LoginBonus/LoginItem_2" : "Prefabs/LoginBonus/LoginItem_3");
					LoginItems[i] = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));
					// Parents the item to its anchor and then copies the anchor's world position,
					// so the item sits exactly on the anchor.
					LoginItems[i].transform.parent = item_point[i].transform;
					LoginItems[i].transform.position = item_point[i].transform.position;
				}
			}
		}
	}
}
