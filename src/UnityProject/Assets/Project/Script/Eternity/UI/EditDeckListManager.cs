/*
 * Builds a vertical, swipe-scrollable list of deck name items and routes touches on it to the
 * right item button. SetDeckNameData starts a coroutine that waits for any pending small-image
 * request. It then reads each deck's card infos and cost status, requests small images for each
 * deck's first card, and in the callback stacks one item prefab per deck and sizes the scroll
 * range. Update drives the nested QuestListCtrl's inertial scrolling each frame and mirrors its
 * position on the scroll bar knob. Awake must run before Initialize, and Setup clears old items
 * and collapses the list so OpenList can tween it open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EditDeckListManager : MonoBehaviour
{
	/// <summary>
	/// Its local position is captured in Awake so Initialize can reapply the BASE_POS_Y offset from
	/// the same base each time, instead of adding it repeatedly.
	/// </summary>
	[SerializeField] protected GameObject m_questListRoot = null;
	[SerializeField] protected ScrollBarCtrl m_scrollBarRoot = null;
	[SerializeField] protected GameObject m_swipeRoot = null;
	[SerializeField] protected Camera m_questListCamera = null;
	
	protected ResizeCamera m_ResizeCamera;

	protected QuestListCtrl m_swipeListCtrl = null;
	protected static readonly float BASE_POS_Y = 223.75f;
	protected static readonly float LIST_BASE_X = -164.0f;
	protected static readonly float LIST_BASE_Y = -15.0f;
	public static readonly float LIST_ITEM_HEIGHT = 120.0f;
	public static readonly int VISIBLE_ITEM_MAX_NUM = 5;
	private float m_swipeMin = 0.0f;
	private float m_swipeMax = 0.0f;
	/// <summary>
	/// Blocks OnSwipe and ForcedScroll while true; the code here only ever resets it to false.
	/// </summary>
	protected bool m_swipeBlock = false;
	/// <summary>
	/// When false, OnTouch forwards hits to a GuildEventQuestList instead of the deck buttons.
	/// </summary>
	protected bool m_pressEnable = false;

	protected List<GameObject> m_deckNameObjList = new List<GameObject>();
	private GameObject m_submissionButton = null;
	private bool m_isExistSubmission = false;
	private Vector3 m_orgQuestListRootPos;

	private const int m_maxColumn = 3;

	public bool isExistSubmission { get { return m_isExistSubmission; } }

	//==================================================================================================================================
	// unity functions.
	//==================================================================================================================================

	private void Awake()
	{
		this.m_orgQuestListRootPos = this.m_questListRoot.transform.localPosition;
	}

	//==================================================================================================================================
	// initializer.
	//==================================================================================================================================

	public virtual void Initialize()
	{
		m_questListRoot.transform.localPosition = m_orgQuestListRootPos + new Vector3(0.0f, BASE_POS_Y, 0.0f);
		m_scrollBarRoot.Initialize(new Vector3(0.0f, 0.0f, -1.0f), new Vector3(0.0f, -650.0f, -1.0f));

		// Widens or narrows the list camera's viewport by how far the UI camera's size differs
		// from 400. For example, a size of 450 gives a_diff 50, raising rect.y by about 0.042 and
		// shrinking rect.height by about 0.067.
		float a_diff = EL_Singleton<GameManager>.GetInstance().UICamera.orthographicSize - 400.0f;

		m_questListCamera.orthographicSize = 350.0f;
		m_questListCamera.rect = new Rect(m_questListCamera.rect.x, m_questListCamera.rect.y + a_diff * 1e-3f / 1.2f,
												 m_questListCamera.rect.width, m_questListCamera.rect.height - a_diff * 1e-3f / 0.75f);

		// Looked up by name on every Initialize; OnTouch reads its right letterbox to set the hit
		// width.
		m_ResizeCamera = GameObject.Find("UICameraDialog").GetComponent<ResizeCamera>();
	}

	//==================================================================================================================================
	// setup functions.
	//==================================================================================================================================

	public void Setup()
	{
		m_swipeBlock = false;
		m_pressEnable = true;

		// Destroys items from a previous SetDeckNameData before a new list is built, so repeated
		// setups don't stack duplicates.
		if (m_deckNameObjList != null)
		{
			foreach (var a_obj in m_deckNameObjList)
			{
				GameObject.Destroy(a_obj);
			}
			m_deckNameObjList.Clear();
		}

		// Y scale 0 hides the list and scroll bar until OpenList tweens them back to 1.
		m_questListRoot.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		m_scrollBarRoot.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		// Y 0 equals the swipe minimum, so the list returns to its top.
		m_swipeRoot.transform.localPosition = new Vector3(m_swipeRoot.transform.localPosition.x, 0.0f, m_swipeRoot.transform.localPosition.z);
	}

	//==================================================================================================================================
	// update functions.
	//==================================================================================================================================

	protected void Update()
	{
		if (m_swipeListCtrl != null)
		{
			m_swipeListCtrl.Update();
			// The knob receives the scroll position as a fraction of the swipe range (see
			// GetSwipeRange).
			m_scrollBarRoot.SetKnob(m_swipeListCtrl.GetSwipeRange());
		}
	}

	//==================================================================================================================================
	// list functions.
	//==================================================================================================================================
	public void SetDeckNameData(int deckMax, EditDeckWindow editDeckWindow, EditDeckContainer currentDeckContainer)
    {
        // Cleared here; no shown code sets it true, so OnShowListComplete would hide the
        // submission button.
        this.m_isExistSubmission = false;
		StartCoroutine(TryRequestImageSmall(deckMax, editDeckWindow, currentDeckContainer));
	}

	private IEnumerator TryRequestImageSmall(int deckMax, EditDeckWindow editDeckWindow, EditDeckContainer currentDeckContainer)
	{
		EditCardManager editMgr = EL_Singleton<EditCardManager>.GetInstance();
		// Polls every 0.1 seconds until no small-image request is running, so this request does
		// not overlap an earlier one.
		while (editMgr.GetIsRequestSmallImage())
		{
			yield return new WaitForSeconds(0.1f);
		}

		float currentPosY = LIST_BASE_Y;
		EditCardInfo[] leaderCardInfos = new EditCardInfo[deckMax];
		bool[] costOverInfos = new bool[deckMax];
		for (int i = 0; i < deckMax; i++)
		{
			EditCardInfo[] editCardInfos = null;
			// The deck being edited is read from the open container so unsaved changes count
			// toward cost and the first card; other decks come from the manager.
			if (i == currentDeckContainer.No)
			{
				editCardInfos = currentDeckContainer.GetInfos();
			}
			else
			{
				editCardInfos = EL_Singleton<EditCardManager>.GetInstance().SearchDeckCardInfos(i, true);
			}
			costOverInfos[i] = CheckUserDeckCostOver(editCardInfos);
			// Each deck's first card info is the one sent to RequestImageSmall and later shown on
			// its item.
			leaderCardInfos[i] = editCardInfos[0];
		}

		// When the material box is active, the exchange is made before the request and made again
		// in its callback, so the two calls pair up around the image load.
		bool isNeedExchange = editMgr.NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL;
		if (isNeedExchange)
		{
			editMgr.ExchangeCardAndMaterialBoxCard();
		}
		editMgr.RequestImageSmall(leaderCardInfos, () =>
		{
			if (isNeedExchange)
			{
				editMgr.ExchangeCardAndMaterialBoxCard();
			}
			// Items are created only after the images arrive. currentPosY is captured by the
			// lambda, so items sit at y -15, -135, -255 and so on, 120 apart.
			for (int i = 0; i < deckMax; i++)
			{
                GameObject newObj = null;
				newObj = (GameObject)Instantiate(Resources.Load("Prefabs/EditCard/Deck/EditDeckNameItem"));
				Transform tf = newObj.transform;
				tf.parent = m_swipeRoot.transform;
				tf.localPosition = new Vector3(0.0f, currentPosY, -1.0f);
				tf.localScale = Vector3.one;
				EditDeckNameItem item = newObj.GetComponent<EditDeckNameItem>();
				if (item != null)
				{
					item.Initialize(i, editDeckWindow, leaderCardInfos[i], costOverInfos[i]);
				}
				m_deckNameObjList.Add(newObj);
				currentPosY -= LIST_ITEM_HEIGHT;
			}

			// After the loop currentPosY is LIST_BASE_Y minus deckMax times 120; with 10 decks
			// that is -1215, passed as 1215.
			SetupSwipeRange(Mathf.Abs(currentPosY));

		});
	}

	public void OpenList(float time)
	{
		iTween.ScaleTo(m_questListRoot, iTween.Hash("y", 1.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.ScaleTo(m_scrollBarRoot.gameObject, iTween.Hash("y", 1.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
	}

	public void CloseList(float time)
	{
		iTween.ScaleTo(m_questListRoot, iTween.Hash("y", 0.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
		iTween.ScaleTo(m_scrollBarRoot.gameObject, iTween.Hash("y", 0.0f, "time", time, "easetype", iTween.EaseType.easeInOutQuad));
	}

	public void ShowList()
	{
		for (int i = 0; i < m_deckNameObjList.Count; i++)
		{
			m_deckNameObjList[i].SetActive(true);
		}
	}

	/// <summary>
	/// Applies the submission flag to the button if one is set; nothing shown assigns the button.
	/// </summary>
	private void OnShowListComplete()
	{
		if (m_submissionButton != null)
		{
			m_submissionButton.SetActive(this.isExistSubmission);
		}
	}

	private void HideList()
	{
		for (int i = 0; i < m_deckNameObjList.Count; i++)
		{
			m_deckNameObjList[i].SetActive(false);
		}
	}

	public void SetEnableScroll()
	{
		m_swipeBlock = false;
	}

	//==================================================================================================================================
	// protected functions.
	//==================================================================================================================================
	protected void SetupSwipeRange(float rangeHeight = 0.0f)
	{
	    m_swipeMin = 0.0f;
		// Subtracts five and a half item heights, which leaves room for the visible rows. With 10
		// decks, 1215 - 15 - 660 = 540 is scrollable. With 5 decks, 615 - 15 - 660 = -60, so the
		// bar hides and clamping keeps the list at 0.
		m_swipeMax = rangeHeight + LIST_BASE_Y - 5.5f * LIST_ITEM_HEIGHT;
		m_swipeListCtrl = new QuestListCtrl(m_swipeRoot, m_swipeMin, m_swipeMax);
		m_scrollBarRoot.gameObject.SetActive(m_swipeMax > 0.0f);
	}

	protected virtual void OnTouch(TouchCollision.TouchParam param)
	{
		Vector3 tapPos = param.pos;

		// Stretches the hit rectangle to twice the right letterbox's x position, so it spans the
		// letterboxed screen width.
		if (m_ResizeCamera != null) param.hitColl.width = m_ResizeCamera.LetterBoxR.transform.position.x * 2.0f;

		Vector3 tapWorldPos = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f);
		Vector3 tapWorldMin = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f) - new Vector3(param.hitColl.width / 2.0f, param.hitColl.height / 2.0f, 0.0f);
		Vector3 tapWorldMax = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f) + new Vector3(param.hitColl.width / 2.0f, param.hitColl.height / 2.0f, 0.0f);
		Vector2 tapWorldDiff = new Vector2(tapWorldMax.x - tapWorldMin.x, tapWorldMax.y - tapWorldMin.y);
		// Maps the tap to -1..1 relative to the collider's centre, then to 0..1 viewport space. A
		// tap at the centre gives 0.5, and one at the right edge gives 1.
		Vector2 touchViewPos = new Vector2((tapPos.x - tapWorldPos.x) / (tapWorldDiff.x / 2.0f), (tapPos.y - tapWorldPos.y) / (tapWorldDiff.y / 2.0f));
		touchViewPos = (touchViewPos + new Vector2(1.0f, 1.0f)) / 2.0f;
		tapPos.x = touchViewPos.x;
		tapPos.y = touchViewPos.y;
		tapPos.z = m_questListCamera.transform.position.z - m_questListCamera.nearClipPlane;
		UnityEngine.Ray ray = m_questListCamera.ViewportPointToRay(tapPos);

		if (m_pressEnable == false)
		{
			RaycastHit hit;

			if (Physics.Raycast(ray, out hit, 1000.0f))
			{
				// Assumes the hit collider has a parent; the GuildEventQuestList is looked up
				// there.
				GuildEventQuestList guildEventQuestList = hit.collider.gameObject.transform.parent.gameObject.GetComponent<GuildEventQuestList>();
				if (guildEventQuestList != null)
					guildEventQuestList.OnPressedBgEx(null);
			}

			return;
		}

		RaycastHit hitInfo;
		EX2D_Button butt;

		if (Physics.Raycast(ray, out hitInfo, 1000.0f))
		{
			// Deck name taps invoke the button callback and play the decide sound; edit and jump
			// buttons get OnPressed with the hit point first and no sound.
			if (hitInfo.collider.name == "DeckName")
			{
				butt = hitInfo.collider.GetComponent<EX2D_Button>();

				if (butt != null)
					butt.InvokeCallBack();

				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide, -1, false, false);
			}
			else if (hitInfo.collider.name == "EditButton" || hitInfo.collider.name == "JumpButton")
			{
				butt = hitInfo.collider.GetComponent<EX2D_Button>();

				if (butt != null)
				{
					butt.OnPressed(hitInfo.point);
					butt.InvokeCallBack();
				}
			}
		}

		return;
	}

	private void OnSwipe(TouchCollision.MoveParam param)
	{
		if (m_swipeListCtrl != null && m_swipeBlock == false)
		{
			// The setter splits the drag's y movement into a positive speed and a direction sign;
			// UpdateSwipe then decays it frame by frame.
			m_swipeListCtrl.speed = param.curMove.y;
			m_swipeListCtrl.state = QuestListCtrl.State.SWIPE;
		}
	}

	/// <summary>
	/// 強制的にスクロールさせる
	/// </summary>
	/// <param name="y">Y値</param>
	public void ForcedScroll(float y)
	{
		if (m_swipeListCtrl != null && m_swipeBlock == false)
		{
			// Tweens to the target y over 1.1 seconds without clamping to the swipe range.
			m_swipeListCtrl.SetPosition(y);
		}
	}

	private bool CheckUserDeckCostOver(EditCardInfo[] editCardInfos)
	{
		if (editCardInfos == null)
		{
			return false;
		}
		
		int userDeckCost = 0;
		for (int i = 0, max = editCardInfos.Length; i < max; i++)
		{
			// Entries that are null or have no Original add nothing to the total.
			if (editCardInfos[i] != null && editCardInfos[i].Original != null)
			{
                userDeckCost += editCardInfos[i].cost;
			}
		}

		// The deck counts as over cost only when a player status exists and the summed cost
		// exceeds UserCostMax; a null array also returns false.
		if (PlayersStatus.I != null && userDeckCost > PlayersStatus.I.UserCostMax)
		{
			return true;
		}
		return false;
	}

	//==================================================================================================================================
	// subclasses.
	//==================================================================================================================================

	protected class QuestListCtrl
	{
		public enum State
		{
			IDLE = 0,
			SWIPE,
			MAX
		}

		private State m_state = State.IDLE;
		public State state { get { return m_state; } set { m_state = value; } }

		private GameObject m_swipeRoot = null;
		private float m_swipeMin = 0.0f;
		private float m_swipeMax = 0.0f;
		private float m_swipeMove = 0.0f;
		private float m_speed = 0.0f;
		/// <summary>
		/// Stores the magnitude and keeps the sign in m_dist. Zero counts as positive, so the
		/// direction becomes 1.
		/// </summary>
		public float speed { get { return m_speed; } set { m_speed = Mathf.Abs(value); m_dist = (value < 0.0f) ? -1.0f : 1.0f; } }
		private float m_dist = 0.0f;
		private float m_brake = 1.0f;

		public QuestListCtrl(GameObject swipeRoot, float min, float max)
		{
			m_swipeMin = min;
			m_swipeMax = max;
			m_swipeRoot = swipeRoot;
		}

		public void Update()
		{
			switch (m_state)
			{
				case State.IDLE: break;
				case State.SWIPE: UpdateSwipe(); break;
			}
		}

		/// <summary>
		/// With min 0 this is the local y divided by the range, so 0 at the top and 1 at the
		/// bottom. Equal bounds return 0 to avoid dividing by zero.
		/// </summary>
		public float GetSwipeRange()
		{
			if (m_swipeMax == m_swipeMin)
				return 0.0f;
			return m_swipeRoot.transform.localPosition.y / (m_swipeMax - m_swipeMin);
		}

		private void UpdateSwipe()
		{
			if (m_swipeRoot != null)
			{
				Vector3 swipePos = m_swipeRoot.transform.localPosition;
				// Each frame moves by the current speed, then lowers it by m_brake. A speed of 5
				// moves 5, 4, 3, 2 and 1, and the next frame's zero move drops to IDLE.
				m_swipeMove = m_speed;
				m_speed -= m_brake;
				float posY = swipePos.y + m_swipeMove * m_dist;
				// Clamps into [m_swipeMin, m_swipeMax]. If max is below min, as with few decks,
				// the result is always min.
				posY = Mathf.Max(m_swipeMin, Mathf.Min(posY, m_swipeMax));
				m_swipeRoot.transform.localPosition = new Vector3(swipePos.x, posY, swipePos.z);
				if (m_swipeMove < 0.001f)
				{
					m_swipeMove = 0.0f;
					m_state = State.IDLE;
				}
			}
		}

		public void SetPosition(float y)
		{
			iTween.MoveTo(m_swipeRoot.gameObject, iTween.Hash("y", y, "time", 1.1f, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));
		}
	}
}
