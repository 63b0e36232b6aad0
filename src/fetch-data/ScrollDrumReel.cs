/*
 * Shows a vertical drum-style picker that scrolls a looping list of choices through a small, fixed
 * pool of item slots, and runs the chosen entry's action when the player confirms. One of the
 * InitializeBy methods builds the RollItem list from game data and appends a reset entry unless
 * the area manager is in UI tutorial mode. It then lays out the slots, fills them and scales the
 * panel open. Each frame, Update decays the swipe motion held by SwipeCtrl, moves every slot by
 * it, and snaps the slots back to their rest spacing once motion stops. When a different slot
 * reaches the center band, the top or bottom slot is recycled. Taps above or below the center step
 * the drum by one item, and the OK and close buttons lock input, scale the panel shut, and then
 * run the selection and back callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class KonyScrollDrumReel : ScrollListManagerBase
{

    #region definition class

    /// <summary>
    /// Turns touch-driven movement into a per-frame motion vector that the drum reads each frame
    /// and that fades out over the following frames after the finger stops.
    /// </summary>
    [Serializable]
    protected class SwipeCtrl
    {
        private enum State
        {
            IDLE,
            PRESS,
            MOVE,
        }

        State m_state = State.IDLE;

        Vector3 m_pressPos;
        Vector3 m_movePos;
        /// <summary>
        /// Motion to apply this frame, in the same units as the touch move data; the drum only uses
        /// its y component.
        /// </summary>
        Vector3 m_acc;

        System.Action<Vector3> m_touched;

        /// <summary>
        /// Per-axis limits for the motion vector: OnMove clamps each axis to plus or minus MAX_ACC,
        /// and Update zeroes any axis whose size falls below MIN_ACC.
        /// </summary>
        [SerializeField]
        private float MAX_ACC = 20f;
        [SerializeField]
        private float MIN_ACC = 1f;

        /// <summary>
        /// OnMove compares this against a squared magnitude, so it allows a total drag of about
        /// 1.41 units before clamping applies.
        /// </summary>
        private readonly float TOUCH_LENGTH = 2f;
        /// <summary>
        /// Amount removed from each nonzero axis on every Update; the drum's Awake sets it to 0.5.
        /// </summary>
        private float m_moveWeight = 1f;

        /// <summary>
        /// UpdateDrum checks this and waits to snap slots into place until the finger is lifted
        /// (state IDLE).
        /// </summary>
        public bool IsTouching()
        {
            return m_state == State.PRESS || m_state == State.MOVE;
        }

        public Vector3 GetAcc()
        {
            return m_acc;
        }

        public void ResetAcc()
        {
            m_acc = Vector3.zero;
        }

        public void SetTouchedAction(System.Action<Vector3> onTouched)
        {
            m_touched = onTouched;
        }


        public void SetMoveWeight(float _weight)
        {
            m_moveWeight = _weight;
        }

        void OnPressed(Vector3 pos)
        {
            m_state = State.PRESS;
            m_pressPos = pos;
            m_movePos = m_pressPos;
            m_acc = Vector3.zero;
        }

        void OnMoved(Vector3 pos)
        {
            if (m_state == State.PRESS || m_state == State.MOVE)
            {
                if (m_state == State.PRESS)
                {
                    if (Vector2.Distance((Vector2)m_pressPos, (Vector2)pos) <= TOUCH_LENGTH)
                    {
                        return;
                    }
                    m_state = State.MOVE;
                }
                m_acc = pos - m_movePos;
                m_movePos = pos;
                if (m_acc.x > MAX_ACC)
                {
                    m_acc = new Vector3(MAX_ACC, m_acc.y, m_acc.z);
                }
                else if (m_acc.x < -MAX_ACC)
                {
                    m_acc = new Vector3(-MAX_ACC, m_acc.y, m_acc.z);
                }

                if (m_acc.y > MAX_ACC)
                {
                    m_acc = new Vector3(m_acc.x, MAX_ACC, m_acc.z);
                }
                else if (m_acc.y < -MAX_ACC)
                {
                    m_acc = new Vector3(m_acc.x, -MAX_ACC, m_acc.z);
                }


                if (m_acc.z > MAX_ACC)
                {
                    m_acc = new Vector3(m_acc.x, m_acc.y, MAX_ACC);
                }
                else if (m_acc.z < -MAX_ACC)
                {
                    m_acc = new Vector3(m_acc.x, m_acc.y, -MAX_ACC);
                }

            }
        }

        /// <summary>
        /// Takes the latest per-frame drag as the new motion and marks the gesture as moving, so
        /// IsTouching holds until release.
        /// </summary>
        public void OnMove(TouchCollision.MoveParam param)
        {
            m_state = State.MOVE;
            m_acc = param.curMove;
            // A tiny total drag leaves the raw motion unclamped and returns early.
            if (((Vector2)param.totalMove).sqrMagnitude <= TOUCH_LENGTH)
            {
                return;
            }

            // Clamping each axis on its own keeps a fast flick within MAX_ACC on every axis.
            m_acc.x = Mathf.Clamp(m_acc.x, -MAX_ACC, MAX_ACC);
            m_acc.y = Mathf.Clamp(m_acc.y, -MAX_ACC, MAX_ACC);
            m_acc.z = Mathf.Clamp(m_acc.z, -MAX_ACC, MAX_ACC);
        }

        void OnReleased(Vector3 pos)
        {
            if (m_state == State.PRESS)
            {
                if (m_touched != null)
                {
                    m_touched(m_pressPos);
                }
            }
        }

        /// <summary>
        /// A release while still in PRESS counts as a tap and reports the press position; any
        /// active state then returns to IDLE so the drum can start snapping.
        /// </summary>
        public void OnReleased(TouchCollision.TouchParam param)
        {
            if (m_state == State.PRESS)
            {
                if (m_touched != null)
                {
                    m_touched(m_pressPos);
                }
            }
            if (m_state == State.PRESS || m_state == State.MOVE)
            {
                m_state = State.IDLE;
            }
        }
        /// <summary>
        /// Moves each nonzero axis toward zero by m_moveWeight. Example with weight 0.5 and y = 3:
        /// 2.5, 2.0, 1.5, 1.0, then 0.5, which the MIN_ACC check below zeroes.
        /// </summary>
        public void Update()
        {
            if (m_acc.x != 0f)
            {
                m_acc.x = m_acc.x + m_moveWeight * (m_acc.x > 0f ? -1f : 1f);
            }

            if (m_acc.y != 0f)
            {
                m_acc.y = m_acc.y + m_moveWeight * (m_acc.y > 0f ? -1f : 1f);
            }

            if (m_acc.z != 0f)
            {
                m_acc.z = m_acc.z + m_moveWeight * (m_acc.z > 0f ? -1f : 1f);
            }

            // A decay step can overshoot past zero, for example 0.3 becoming -0.2; this band check
            // zeroes such leftovers.
            if (m_acc.x < MIN_ACC && m_acc.x > -MIN_ACC)
            {
                m_acc = new Vector3(0f, m_acc.y, m_acc.z);
            }
            if (m_acc.y < MIN_ACC && m_acc.y > -MIN_ACC)
            {
                m_acc = new Vector3(m_acc.x, 0, m_acc.z);
            }
            if (m_acc.z < MIN_ACC && m_acc.z > -MIN_ACC)
            {
                m_acc = new Vector3(m_acc.x, m_acc.y, 0f);
            }

        }
    }

    /// <summary>
    /// One selectable entry: the label and icon shown in a slot, plus the action run when it is
    /// confirmed.
    /// </summary>
    public class RollItem
    {
        public int id;
        public string text;
        public Texture2D icon;
        public string iconPath;
        public System.Action callback;

        static System.Action ccs;

        /// <summary>
        /// The default callback is a no-op, so invoking it on an unfilled entry does nothing.
        /// </summary>
        public RollItem()
        {
            id = -1;
            text = string.Empty;
            icon = null;
            iconPath = string.Empty;
            callback = () => { };
        }

        public RollItem(int _id, string _text, Texture2D _icon, string _path, System.Action _callback)
        {
            id = _id;
            text = _text;
            icon = _icon;
            iconPath = _path;
            callback = _callback;
        }
    }

    #endregion

    /// <summary>
    /// Tolerance used both for "motion has stopped" and for "slot is already at its rest height".
    /// </summary>
    private const float REEL_MOVE_THRESHOULD = 0.1f;
    /// <summary>
    /// Rest-layout row of the head slot, counted from the top; UpdateDrum places the head slot
    /// MID_INDEX rows above the base position.
    /// </summary>
    private const int MID_INDEX = 2;

    /// <summary>
    /// Pool of visual slots that is reused while scrolling; it can be smaller than the item list.
    /// </summary>
    [SerializeField]
	private KonySketchMapScrollItem[] m_scrollItems;
	[SerializeField]
	private GameObject m_rootObj;
	[SerializeField]
	private exSprite m_bgFrame;
	[SerializeField]
	private exSprite m_upperShadow;
	[SerializeField]
	private exSprite m_lowerShadow;
	[SerializeField]
	private BoxCollider m_boxCollider;
    [SerializeField]
    private SysFontText m_reelMessage;

    protected SwipeCtrl m_swipeCtrl;

    /// <summary>
    /// Text color for the reset entry, which is the last element of m_itemArray outside UI tutorial
    /// mode.
    /// </summary>
    public static readonly Color RESET_TEXT_COLOR = new Color(52f / 255f, 83f / 255f, 207f / 255f, 255f / 255f);

    /// <summary>
    /// Vertical distance between neighboring slots; it also sets the width of the center band and
    /// the tilt bands.
    /// </summary>
    private readonly float DRUM_SIZE_Y = 65f;

    /// <summary>
    /// Snap speed in units per frame. RETURN_MOVE_SPEED is used right after a tap step, and
    /// DEFAULT_MOVE_SPEED is restored once a slot reaches its rest height.
    /// </summary>
    private readonly float DEFAULT_MOVE_SPEED = 4f;
    private readonly float RETURN_MOVE_SPEED = 16f;

    /// <summary>
    /// Logical entries shown on the drum; slot contents wrap around this array by modulo.
    /// </summary>
    RollItem[] m_itemArray;

    float m_speedScale = 1f;

    /// <summary>
    /// Because 20 is well under DRUM_SIZE_Y, a slot cannot jump past the 65-unit center band in one
    /// frame, so the center moves by at most one slot per frame.
    /// </summary>
    float m_speedLimit = 20f;

    /// <summary>
    /// Starts at 1 and only changes after a tap step or a snap overshoot.
    /// </summary>
    float m_moveSpeed = 1f;

    /// <summary>
    /// Position of the center slot after InitParams, which is the local origin.
    /// </summary>
    Vector3 m_baseDrumPos = Vector3.zero;

    /// <summary>
    /// m_centerIndex is the slot index currently in the center band, and m_currentCenterIndex is
    /// the m_itemArray index that slot shows. The second value survives InitParams, so a reopened
    /// drum starts at the last centered item unless OK reset it.
    /// </summary>
    int m_centerIndex = -1;
    int m_currentCenterIndex;

    /// <summary>
    /// Slot indices of the topmost and bottommost slots; they rotate through the pool as slots are
    /// recycled.
    /// </summary>
    int m_scrollHeadIndex = -1;
    int m_scrollTailIndex = -1;

    /// <summary>
    /// For each slot, the m_itemArray index it currently displays.
    /// </summary>
    int[] m_currentItemIndex;

    /// <summary>
    /// m_buttonTapped is the input lock for the OK and close buttons, and m_isInitialized gates
    /// Update until InitDrum has filled the slots.
    /// </summary>
    bool m_buttonTapped;
    bool m_isInitialized;

	private Action _backButtonCallback;

    KonyEventAreaManager konyAreaMgr;

    #region ロック
    /// <summary>
    /// Set while a close animation is running so that repeated presses are ignored until its
    /// callback clears the lock.
    /// </summary>
    public void SetLock()
    {
        m_buttonTapped = true;
    }

    public void ResetLock()
    {
        m_buttonTapped = false;
    }

    public bool IsLocked
    {
        get
        {
            return m_buttonTapped;
        }
    }
    #endregion

    /// <summary>
    /// Called after either button has closed the panel.
    /// </summary>
    public void SetBackButtonCallback(Action _a)
    {
        _backButtonCallback = _a;
    }

	/// <summary>
	/// Lays out the slots, captures the center position as the drum's base, and creates the swipe
	/// controller. The panel is then hidden until an InitializeBy call opens it.
	/// </summary>
	void Awake()
	{
        InitParams();

        m_baseDrumPos = m_scrollItems[m_centerIndex].transform.localPosition;

        m_swipeCtrl = new SwipeCtrl();
        m_swipeCtrl.SetMoveWeight(0.5f);

		DisableMe();
	}

    /// <summary>
    /// Resets the slot layout to rest spacing around the middle slot. Example with 5 slots: the
    /// center is 2, and slots 0 to 4 sit at y = 130, 65, 0, -65 and -130, with head 0 and tail 4.
    /// </summary>
    void InitParams()
    {
        m_isInitialized = false;
        m_buttonTapped = false;
        m_centerIndex = (m_scrollItems.Length - 1) / 2;
        m_scrollHeadIndex = 0;
        m_scrollTailIndex = m_scrollItems.Length - 1;
        m_currentItemIndex = new int[m_scrollItems.Length];

        for (int i = 0; i < m_scrollItems.Length; i++)
        {
            m_scrollItems[i].transform.localPosition = (m_centerIndex - i) * DRUM_SIZE_Y * Vector3.up;
            m_scrollItems[i].gameObject.SetActive(true);
        }
    }

	/// <summary>
	/// Sizes the touch collider to the rectangle between the two anchors, sets up the scroll bar,
	/// hides the panel, and registers the touch handlers below by name.
	/// </summary>
	void Start () 
	{
		base.Initialize();
		base.Setup();
		
		//--------------------------------
		// タッチコリジョンの設定
		//--------------------------------
		Vector3 lb = scrollViewLeftBottomAnchor.transform.localPosition;
		Vector3 rt = scrollViewRightTopAnchor.transform.localPosition;
		// The center is the midpoint of the anchors and the size is their extent, with a thin
		// depth of 0.2.
		m_boxCollider.center = new Vector3((rt.x + lb.x) / 2f, (rt.y + lb.y) / 2f, 0);
		m_boxCollider.size = new Vector3(rt.x - lb.x, rt.y - lb.y, 0.2f);

        m_scrollBarRoot.Initialize(m_boxCollider.size.y * 0.9f, -1f);

		DisableMe();

        // タッチするイベントを追加
        m_touchCollision.Initialize(gameObject, "OnTouch", "OnSwipe", "OnRelease", 16f);
    }

    /// <summary>
    /// Builds entries from evidence data and opens the drum. If no valid area manager exists, the
    /// method returns and nothing changes.
    /// </summary>
    public void InitializeByEvidenceList(KonyEventEvidenceData[] _ary, KonyTouchableObjectBase touchableObj)
    {
        if (!AreaManager.IsValid()) return;
        konyAreaMgr = AreaManager.I as KonyEventAreaManager;

        // The extra element holds the reset entry, which is left out in UI tutorial mode.
        m_itemArray = new RollItem[konyAreaMgr.IsUITutorial ? _ary.Length : (_ary.Length + 1)];
        for (int i = 0; i < _ary.Length; i++)
        {
            var item = new RollItem();
            var arrayItem = _ary[i];
            item.id = arrayItem.cardId;
            item.text = arrayItem.cardName;
            item.iconPath = Utils.GetCardIconPath(arrayItem.smallImg);
            if (string.IsNullOrEmpty(arrayItem.smallImg) || string.IsNullOrEmpty(item.iconPath))
            {
                item.icon = null;
            }
            else
            {
                // On a cache miss, the icon download is requested and its callback fills item.icon
                // from the cache once the download is done.
                if (!konyAreaMgr.GetTextureFromCache(item.iconPath, ref item.icon))
                {
                    List<string> requestCache = new List<string>();
                    requestCache.Add(item.iconPath);
                    Action callback = () =>
                    {
                        konyAreaMgr.GetTextureFromCache(item.iconPath, ref item.icon);
                    };
                    konyAreaMgr.ImageDownloadRequest(requestCache, callback);
                }
            }

            // The closure captures this iteration's item and data, so it reads item.icon when it
            // runs and picks up an icon that loaded later.
            item.callback = () =>
            {
                touchableObj.SetData(arrayItem);

                touchableObj.SetTexture(item.icon);

                if (KonySketchMapUIManager.IsValid())
                {
                    KonySketchMapUIManager.I.ResetDuplicatedObject(touchableObj);
                }
            };
            m_itemArray[i] = item;
        }

        // The reset entry gets id -1 and restores the target object's default state.
        if (!konyAreaMgr.IsUITutorial)
        {
            var item = new RollItem();
            item.id = -1;
            item.text = GameString.GetString("AREA_EV_UI_REEL_RESET");
            item.icon = null;
            item.callback = () =>
            {
                touchableObj.ResetDefault();
            };
            m_itemArray[_ary.Length] = item;
        }

        // Order matters here: InitParams resets positions, head and tail, and allocates
        // m_currentItemIndex, and InitDrum then needs both that array and m_itemArray in place.
        Setup();
        InitParams();
        InitDrum();
        // Input is enabled only after the 0.5 second open animation has finished.
        OpenList(0.5f, () =>
        {
            EnableMe();
        });

        m_reelMessage.Text = GameString.GetString("AREA_EV_UI_MEMBER_QUESTION");
    }

    /// <summary>
    /// Same flow as InitializeByEvidenceList, but for corner objects. Entries carry no icon path,
    /// and confirming applies corner data to the target.
    /// </summary>
    public void InitializeByCornerObjList(KonyCornerObjectData[] _ary, KonyTouchableObjectBase touchableObj)
    {
        if (!AreaManager.IsValid()) return;
        konyAreaMgr = AreaManager.I as KonyEventAreaManager;

        m_itemArray = new RollItem[konyAreaMgr.IsUITutorial ? _ary.Length : (_ary.Length + 1)];
        for (int i = 0; i < _ary.Length; i++)
        {
            RollItem item = new RollItem();
            KonyCornerObjectData arrayItem = _ary[i];
            item.id = arrayItem.id;
            item.text = arrayItem.name;
            item.iconPath = String.Empty;
            item.callback = () =>
            {
                (touchableObj as KonySketchMapTouchableObject).SetCornerData(arrayItem);

                (touchableObj as KonySketchMapTouchableObject).SetCornerObject();

                if (KonySketchMapUIManager.IsValid())
                {
                    KonySketchMapUIManager.I.ResetDuplicatedObject(touchableObj);
                }
            };
            m_itemArray[i] = item;
        }

        if (!konyAreaMgr.IsUITutorial)
        {
            var item = new RollItem();
            item.id = -1;
            item.text = GameString.GetString("AREA_EV_UI_REEL_RESET");
            item.icon = null;
            item.callback = () =>
            {
                touchableObj.ResetDefault();
            };
            m_itemArray[_ary.Length] = item;
        }

        Setup();
        InitParams();
        InitDrum();
        OpenList(0.5f, () =>
        {
            EnableMe();
        });

        m_reelMessage.Text = GameString.GetString("AREA_EV_UI_CORNER_QUESTION");
    }

    /// <summary>
    /// Same flow again for table objects. Confirming applies table data and changes the target's
    /// sprite color.
    /// </summary>
    public void InitializeByTableObjList(KonyTableObjectData[] _ary, KonyTouchableObjectBase touchableObj)
    {
        if (!AreaManager.IsValid()) return;
        konyAreaMgr = AreaManager.I as KonyEventAreaManager;

        m_itemArray = new RollItem[konyAreaMgr.IsUITutorial ? _ary.Length : (_ary.Length + 1)];
        for (int i = 0; i < _ary.Length; i++)
        {
            KonyTableObjectData arrayObj = _ary[i];
            RollItem item = new RollItem();
            item.id = arrayObj.id;
            item.text = arrayObj.name;
            // iconPath keeps the empty string set by the RollItem constructor.
            item.icon = null;
            item.callback = () =>
            {
                (touchableObj as KonySketchMapTouchableObject).SetTableData(arrayObj);

                (touchableObj as KonySketchMapTouchableObject).ChangeSpriteColor();
            };
            m_itemArray[i] = item;
        }

        if (!konyAreaMgr.IsUITutorial)
        {
            var item = new RollItem();
            item.id = -1;
            item.text = GameString.GetString("AREA_EV_UI_REEL_RESET");
            item.icon = null;
            item.callback = () =>
            {
                touchableObj.ResetDefault();
            };
            m_itemArray[_ary.Length] = item;
        }

        Setup();
        InitParams();
        InitDrum();
        OpenList(0.5f, () =>
        {
            EnableMe();
        });

        m_reelMessage.Text = GameString.GetString("AREA_EV_UI_COLOR_QUESTION");
    }

	public override void SetupListItemData<T>(T _dataList)
    {

    }

	/// <summary>
	/// Does nothing until InitDrum has run. The swipe motion decays before the drum reads it.
	/// </summary>
	void Update () 
	{
        if (!m_isInitialized) return;

        m_swipeCtrl.Update();
        UpdateDrum();
	}

    /// <summary>
    /// Fills each slot with the entry at its offset from the centered item. Example with 5 slots,
    /// center 2, current item 0 and 4 items: slots 0 to 4 show items 2, 3, 0, 1 and 2.
    /// </summary>
    void InitDrum()
    {
        // Adding twice the item count keeps the modulo input non-negative when a slot lies above
        // the center. With an empty item array, the modulo throws.
        int itemNum = m_itemArray.Length * 2;
        for (int i = 0; i < m_scrollItems.Length; i++)
        {
            var arrayIndex = (i - m_centerIndex + m_currentCenterIndex + itemNum) % m_itemArray.Length;

            // The last entry is the reset entry only outside tutorial mode, so only then does it
            // get the reset color.
            if (!konyAreaMgr.IsUITutorial && arrayIndex == m_itemArray.Length - 1)
            {
                m_scrollItems[i].SetTextColor(RESET_TEXT_COLOR);
            }
            else
            {
                m_scrollItems[i].SetTextColor(Color.black);
            }
            m_scrollItems[i].Initialize(m_itemArray[arrayIndex].iconPath, m_itemArray[arrayIndex].text);
            m_currentItemIndex[i] = arrayIndex;
        }

        m_currentCenterIndex = m_currentItemIndex[m_centerIndex];

        m_isInitialized = true;
    }

    /// <summary>
    /// Finds the slot in the center band and updates the selection. Neighboring slots are tilted,
    /// and slots farther out are hidden; slots beyond 2.5 rows are left unchanged.
    /// </summary>
    void UpdateTransformDrum(bool isForceCentering = false)
    {
        for (int i = 0; i < m_scrollItems.Length; i++)
        {
            Transform itemTransform = m_scrollItems[i].transform;

            // The center band is strictly within half a row of the base, so at most one slot is
            // inside it at a time.
            if (m_baseDrumPos.y - (DRUM_SIZE_Y * 0.5f) < itemTransform.localPosition.y &&
                itemTransform.localPosition.y < m_baseDrumPos.y + (DRUM_SIZE_Y * 0.5f))
            {
                itemTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);

                if (m_centerIndex != i)
                {
                    // A new center just below the old one (including the wrap from the last slot
                    // to slot 0) means the content moved up, so the top slot is recycled to the
                    // bottom. The mirror case recycles the bottom slot to the top.
                    if (m_centerIndex - i == -1
                        || m_centerIndex - (i + m_scrollItems.Length) == -1)
                    {
                        UpdateHEAD();
                    }
                    else if (m_centerIndex - i == 1
                        || m_centerIndex + m_scrollItems.Length - i == 1)
                    {
                        UpdateTAIL();
                    }

                    m_centerIndex = i;

                    m_currentCenterIndex = m_currentItemIndex[m_centerIndex];

                    // A select sound plays each time the centered slot changes.
                    SoundManager.GetInstance().PlaySE(SoundManager.SE.Select);
                }
            }
            else if (m_baseDrumPos.y - (DRUM_SIZE_Y * 1.5f) < itemTransform.localPosition.y &&
                    itemTransform.localPosition.y < m_baseDrumPos.y + (DRUM_SIZE_Y * 1.5f))
            {
                m_scrollItems[i].gameObject.SetActive(true);

                if (itemTransform.localPosition.y > m_baseDrumPos.y)
                {
                    // Tilt grows with distance past the center band. Example: a slot 65 above the
                    // base gets ratio (65 - 32.5) / 65 = 0.5, which is a 45 degree tilt.
                    float ratio = (itemTransform.localPosition.y - (m_baseDrumPos.y + (DRUM_SIZE_Y * 0.5f))) / DRUM_SIZE_Y;

                    itemTransform.localRotation = Quaternion.Euler(ratio * 90, 0f, 0f);
                }
                else
                {
                    float ratio = (m_baseDrumPos.y - (DRUM_SIZE_Y * 0.5f) - itemTransform.localPosition.y) / DRUM_SIZE_Y;

                    itemTransform.localRotation = Quaternion.Euler(ratio * -90, 0f, 0f);
                }

            }
            else if (m_baseDrumPos.y - (DRUM_SIZE_Y * 2.5f) < itemTransform.localPosition.y &&
                    itemTransform.localPosition.y < m_baseDrumPos.y + (DRUM_SIZE_Y * 2.5f))
            {
                // Slots between 1.5 and 2.5 rows away are hidden.
                m_scrollItems[i].gameObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Moves the head slot to one row below the tail and gives it the entry after the tail's.
    /// Example with head 0, tail 4 showing item 2 of 4: slot 0 shows item 3, the tail becomes 0 and
    /// the head becomes 1.
    /// </summary>
    void UpdateHEAD()
    {
        var newHEADIndex = (m_scrollHeadIndex + 1) % m_scrollItems.Length;

        var nextTAILItemIndex = (m_currentItemIndex[m_scrollTailIndex] + 1) % m_itemArray.Length;

        m_scrollItems[m_scrollHeadIndex].transform.localPosition = m_scrollItems[m_scrollTailIndex].transform.localPosition + Vector3.down * DRUM_SIZE_Y;

        m_scrollItems[m_scrollHeadIndex].Initialize(m_itemArray[nextTAILItemIndex].iconPath, m_itemArray[nextTAILItemIndex].text);
        m_scrollItems[m_scrollHeadIndex].SetTextColor((konyAreaMgr.IsUITutorial || nextTAILItemIndex != (m_itemArray.Length - 1)) ? Color.black : RESET_TEXT_COLOR);

        m_currentItemIndex[m_scrollHeadIndex] = nextTAILItemIndex;

        m_scrollTailIndex = m_scrollHeadIndex;
        m_scrollHeadIndex = newHEADIndex;
    }

    /// <summary>
    /// The mirror of UpdateHEAD: the tail slot moves one row above the head and shows the entry
    /// before the head's, wrapping to the last entry from index 0.
    /// </summary>
    void UpdateTAIL()
    {
        var newTAILIndex = (m_scrollTailIndex - 1 + m_scrollItems.Length) % m_scrollItems.Length;

        var nextHEADItemIndex = (m_currentItemIndex[m_scrollHeadIndex] - 1 + m_itemArray.Length) % m_itemArray.Length;

        m_scrollItems[m_scrollTailIndex].transform.localPosition = m_scrollItems[m_scrollHeadIndex].transform.localPosition + Vector3.up * DRUM_SIZE_Y;

        m_scrollItems[m_scrollTailIndex].Initialize(m_itemArray[nextHEADItemIndex].iconPath, m_itemArray[nextHEADItemIndex].text);
        m_scrollItems[m_scrollTailIndex].SetTextColor((konyAreaMgr.IsUITutorial || nextHEADItemIndex != (m_itemArray.Length - 1)) ? Color.black : RESET_TEXT_COLOR);

        m_currentItemIndex[m_scrollTailIndex] = nextHEADItemIndex;

        m_scrollHeadIndex = m_scrollTailIndex;
        m_scrollTailIndex = newTAILIndex;
    }


    /// <summary>
    /// Applies the swipe motion to every slot, then runs the center and recycle check.
    /// </summary>
    void UpdateDrum()
    {
        Vector3 acc = m_swipeCtrl.GetAcc();

        acc.y *= m_speedScale;

        acc.y = Mathf.Clamp(acc.y, -m_speedLimit, m_speedLimit);

        // Snapping only runs once motion has stopped and the finger is up.
        if (-REEL_MOVE_THRESHOULD <= acc.y && acc.y <= REEL_MOVE_THRESHOULD && !m_swipeCtrl.IsTouching())
        {
            for (int i = 0; i < m_scrollItems.Length; i++)
            {
                // Row of this slot counted from the head. Example: with head 1 and 5 slots, slot 1
                // rests at base + 130 and slot 0 rests at base - 130.
                int resetIndex = (i + m_scrollItems.Length - m_scrollHeadIndex) % m_scrollItems.Length;

                float resetY = m_baseDrumPos.y + ((MID_INDEX - resetIndex) * DRUM_SIZE_Y);

                Transform itemTransform = m_scrollItems[i].transform;

                if (itemTransform.localPosition.y < resetY - REEL_MOVE_THRESHOULD)
                {
                    // Each frame the slot moves by m_moveSpeed toward its rest height; an
                    // overshoot is clamped to that height and the speed falls back to the default.
                    itemTransform.localPosition += Vector3.up * m_moveSpeed;

                    if (itemTransform.localPosition.y > resetY)
                    {
                        itemTransform.localPosition = new Vector3(itemTransform.localPosition.x, resetY, itemTransform.localPosition.z);

                        m_moveSpeed = DEFAULT_MOVE_SPEED;
                    }
                }
                else if (resetY + REEL_MOVE_THRESHOULD < itemTransform.localPosition.y)
                {
                    itemTransform.localPosition += Vector3.down * m_moveSpeed;

                    if (itemTransform.localPosition.y < resetY)
                    {
                        itemTransform.localPosition = new Vector3(itemTransform.localPosition.x, resetY, itemTransform.localPosition.z);

                        m_moveSpeed = DEFAULT_MOVE_SPEED;
                    }
                }
            }
        }

        // This runs even after snapping; at that point the motion is in the stop tolerance and
        // usually zero.
        for (int i = 0; i < m_scrollItems.Length; i++)
        {
            m_scrollItems[i].transform.localPosition += Vector3.up * acc.y;
        }

        UpdateTransformDrum();
    }

	/// <summary>
	/// Shows the panel and scales it from zero height to full height, then runs the callback
	/// through onScaleMoveComplete.
	/// </summary>
	public override void OpenList(float time, System.Action _callback)
	{
		EnableMe();

		transform.localScale = new Vector3(1f, 0f, 1f);
		iTween.ScaleTo(gameObject, iTween.Hash("y", 1f, "time", time, "islocal", true,
			"oncomplete", "onScaleMoveComplete", "oncompleteparams", _callback, "oncompletetarget", gameObject));
	}

	/// <summary>
	/// iTween completion target; a null action is skipped.
	/// </summary>
	private void onScaleMoveComplete(System.Action _act)
	{
		if (_act != null)
		{
			_act();
		}
	}

	/// <summary>
	/// Scales the panel to zero height; hiding is left to the callback.
	/// </summary>
	public override void CloseList(float time, System.Action _callback)
	{
		iTween.ScaleTo(gameObject, iTween.Hash("y", 0f, "time", time, "islocal", true,
			"oncomplete", "onScaleMoveComplete", "oncompleteparams", _callback, "oncompletetarget", gameObject));
	}

	private void EnableMe()
	{
		SetMyObjActive(true);
	}

	private void DisableMe()
	{
        SetMyObjActive(false);
	}

	/// <summary>
	/// Toggles both the visuals and the touch collider's object, so a hidden drum receives no
	/// touches.
	/// </summary>
	private void SetMyObjActive(bool _flag)
	{
		m_rootObj.SetActive(_flag);
		m_touchCollision.gameObject.SetActive(_flag);
	}

	/// <summary>
	/// Closes without applying a selection.
	/// </summary>
	private void OnPressedCloseButton()
	{
		// ボタンの**連打**で使用するのでロックをかける
		if (IsLocked)
		{
			return;
		}

        KonyEventAreaManager konyAreaMgr = AreaManager.I as KonyEventAreaManager;
        // Closing is blocked in UI tutorial mode, and the lock is not taken in that case.
        if (konyAreaMgr.IsUITutorial)
        {
            return;
        }

		SetLock();
		Action callback = () =>
		{
			DisableMe();
			ResetLock();

	        if (_backButtonCallback != null)
	        {
	        	_backButtonCallback();
	        }
		};
		CloseList(0.5f, callback);
	}

	/// <summary>
	/// Closes the panel and, once the animation ends, runs the centered entry's callback before the
	/// back callback.
	/// </summary>
	private void OnPressedOKButton()
	{
		// ボタンの**連打**で使用するのでロックをかける
		if (IsLocked)
		{
			return;
		}
		SetLock();
		Action callback = () =>
		{
			// The bounds check covers the -1 state and an item list that has become shorter.
			if (0 <= m_currentCenterIndex && m_currentCenterIndex < m_itemArray.Length)
			{
				m_itemArray[m_currentCenterIndex].callback();
			}

			DisableMe();
			ResetLock();

	        if (_backButtonCallback != null)
	        {
	        	_backButtonCallback();
	        }

            // Resetting the index here makes the next opened drum start at the first entry.
            m_currentCenterIndex = 0;
		};
		CloseList(0.5f, callback);
	}

	/// <summary>
	/// A tap at least 57 units above or below the drum's world position steps every slot by one
	/// row, which moves the neighboring slot into the center band. It also speeds up the following
	/// snap.
	/// </summary>
	protected override void OnTouch(TouchCollision.TouchParam param)
	{
        if (!m_pressEnable)
        {
            return;
        }

        if (param.pos.y >= transform.position.y + (DRUM_SIZE_Y - 8))
        {
            for (int i = 0; i < m_scrollItems.Length; i++)
            {
                m_scrollItems[i].transform.localPosition += Vector3.up * DRUM_SIZE_Y;
            }

            SetNumber();

            m_moveSpeed = RETURN_MOVE_SPEED;
        }
        else if (param.pos.y <= transform.position.y - (DRUM_SIZE_Y - 8))
        {
            for (int i = 0; i < m_scrollItems.Length; i++)
            {
                m_scrollItems[i].transform.localPosition += Vector3.down * DRUM_SIZE_Y;
            }

            SetNumber();

            m_moveSpeed = RETURN_MOVE_SPEED;
        }
	}

    /// <summary>
    /// Clears the swipe motion so the step is not carried further, then recomputes the center and
    /// recycles slots right away.
    /// </summary>
    public void SetNumber()
    {
        m_swipeCtrl.ResetAcc();

        UpdateTransformDrum();
    }

	/// <summary>
	/// Forwards drag deltas to the swipe controller, which UpdateDrum reads on the next frame.
	/// </summary>
	protected override void OnSwipe(TouchCollision.MoveParam param)
	{
        m_swipeCtrl.OnMove(param);
	}

	/// <summary>
	/// Releasing lets UpdateDrum start snapping once the motion has decayed.
	/// </summary>
	private void OnRelease(TouchCollision.TouchParam param)
	{
        m_swipeCtrl.OnReleased(param);
	}
}
