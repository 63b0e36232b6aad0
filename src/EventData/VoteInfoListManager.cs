/*
 * Builds a scrolling grid of vote entries from vote event data, three to a row, under a swipe
 * root. It opens and closes the list with iTween scale tweens. Touches are mapped into a dedicated
 * list camera's viewport and raycast against the entries. Setup destroys the previous entries and
 * collapses the list. SetVoteInfoData then spawns the new entries and creates the swipe
 * controller, and Update advances that controller each frame and mirrors its position on the
 * scroll bar. Awake must record the root position before Initialize runs, and Initialize needs a
 * scene object named UICameraDialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VoteInfoListManager : MonoBehaviour {
    /// <summary>
    /// Entries per grid row; SetVoteInfoData uses it for both the number of rows and the number of
    /// items in each row.
    /// </summary>
    private const int m_maxColumn = 3;

    [SerializeField]
    protected GameObject m_questListRoot;

    [SerializeField]
    protected ScrollBarCtrl m_scrollBarRoot;

    [SerializeField]
    protected GameObject m_swipeRoot;

    [SerializeField]
    protected Camera m_questListCamera;

    protected ResizeCamera m_ResizeCamera;

    /// <summary>
    /// Added to the position recorded in Awake, so repeated Initialize calls land on the same spot
    /// instead of drifting.
    /// </summary>
    protected static readonly float BASE_POS_Y = 223.75f;

    /// <summary>
    /// Column x positions are LIST_BASE_X + column * LIST_ITEM_WIDTH, giving -164, -10 and 144 for
    /// the three columns.
    /// </summary>
    protected static readonly float LIST_BASE_X = -164f;
    protected static readonly float LIST_ITEM_WIDTH = 154f;

    /// <summary>
    /// Rows start at this y and step down by LIST_ITEM_HEIGHT, or by LIST_ITEM_HEIGHT_KONY when
    /// contestId is 2.
    /// </summary>
    protected static readonly float LIST_BASE_Y = -15f;
    protected static readonly float LIST_ITEM_HEIGHT = 205f;

    private static readonly float LIST_ITEM_HEIGHT_KONY = 180.0f;

    /// <summary>
    /// Created by SetupSwipeRange; while it is null, Update and OnSwipe do nothing.
    /// </summary>
    protected QuestListCtrl m_swipeListCtrl = null;
    /// <summary>
    /// While true, OnSwipe ignores drags; Setup and SetEnableScroll clear it.
    /// </summary>
    protected bool m_swipeBlock = false;
    /// <summary>
    /// While false, OnTouch sends hits to a GuildEventQuestList background handler instead of
    /// pressing vote or character buttons.
    /// </summary>
    protected bool m_pressEnable = false;

    /// <summary>
    /// Spawned entries in creation order, so index i matches entryInfoList[i] of the last
    /// SetVoteInfoData call.
    /// </summary>
    protected List<GameObject> m_questObjList = new List<GameObject>();
    private List<GameObject> m_storyList = new List<GameObject>();

    private GameObject m_submissionButton = null;

    private bool m_isExistSubmission = false;
    public bool isExistSubmission { get { return m_isExistSubmission; } }

    /// <summary>
    /// Follows the grid order; an entry without a VoteEntryItem component contributes a null.
    /// </summary>
    public List<VoteEntryItem> GetVoteEntryItemList() {
        List<VoteEntryItem> voteEntryItemList = new List<VoteEntryItem>();
        for (int i = 0; i < m_questObjList.Count; i++) {
            voteEntryItemList.Add(m_questObjList[i].GetComponent<VoteEntryItem>());
        }

        return voteEntryItemList;
    }

    void Awake() {
        m_orgQuestListRootPos = m_questListRoot.transform.localPosition;
    }

    public virtual void Initialize() {
        // ゲームデータ・フレームではカメラが追加されている。
        // 解像度が4:3以下であればスクロールしないと全部見えないようにする。
        m_questListRoot.transform.localPosition = m_orgQuestListRootPos + new Vector3(0, BASE_POS_Y, 0) ;

        m_scrollBarRoot.Initialize(new Vector3(0, 0, -1), new Vector3(0, -580f, -1));

        // num_y is how far the UI camera's size exceeds 400. The list camera's viewport is raised
        // by num_y/1200 and shortened by num_y/750, so a size of 460 (num_y 60) moves y up by 0.05
        // and cuts height by 0.08.
        float num_y = GameManager.GetInstance().UICamera.orthographicSize - 400; // 下ウインドウ分
        m_questListCamera.orthographicSize = 305;
        m_questListCamera.rect = new Rect(m_questListCamera.rect.x, m_questListCamera.rect.y + (num_y * 0.0008333333f), m_questListCamera.rect.width, m_questListCamera.rect.height - (num_y * 0.0013333334f));

        // GameObject.Find returns null when no such object exists, and calling GetComponent on it
        // then throws.
        m_ResizeCamera = GameObject.Find("UICameraDialog").GetComponent<ResizeCamera>();
    }

    /// <summary>
    /// 複数回呼び出す用
    /// </summary>
    public void Setup() {
        // Scrolling and presses are re-enabled on every rebuild.
        m_swipeBlock = false;
        m_pressEnable = true;

        if (m_questObjList != null) {
            foreach (var item in m_questObjList) {
                UnityEngine.Object.Destroy(item);
            }
            m_questObjList.Clear();
        }

        if (m_storyList != null) {
            foreach (var item in m_storyList) {
                UnityEngine.Object.Destroy(item);
            }
            m_storyList.Clear();
        }

        // A y scale of 0 collapses the list and scroll bar until OpenList tweens them back to 1.
        m_questListRoot.transform.localScale = new Vector3(1, 0, 1);
        m_scrollBarRoot.transform.localScale = new Vector3(1, 0, 1);

        // スクロールの位置をゼロへ
        m_swipeRoot.transform.localPosition = new Vector3(m_swipeRoot.transform.localPosition.x, 0, m_swipeRoot.transform.localPosition.z);

    }

    private Vector3 m_orgQuestListRootPos;

    // Update is called once per frame
    protected void Update () {
        // The scroll bar knob is refreshed every frame from the root's position, even while the
        // controller is idle.
        if (m_swipeListCtrl != null) {
            m_swipeListCtrl.Update();
            m_scrollBarRoot.SetKnob(m_swipeListCtrl.GetSwipeRange());
        }
    }

    /// <summary>
    /// RestoreDisplayMainInfo acts only while both this flag and isExistSubmission are true.
    /// </summary>
    private bool isDisplayingSubmissionCondition = false;

    /// <summary>
    /// 引数の値をもとにクエストリストを生成して表示する
    /// </summary>
    /// <param name="list"></param>
    public void SetVoteInfoData(VoteEvData.VoteInfo list,int contestId)
    {
        isDisplayingSubmissionCondition = false;
        m_isExistSubmission = false;


        float height = LIST_BASE_Y;
        int index = 0;


        // The row count is the ceiling of count / 3: 7 entries give (6/3)+1 = 3 rows holding 3, 3
        // and 1 items. With 0 entries, (-1)/3 truncates to 0, so one empty row still runs and
        // height still drops by one row.
        for (int y = 0, count = list.entryInfoList.Count; y <= ((count - 1) / m_maxColumn); y++)
        {
            float width = LIST_BASE_X;

            // Items in this row are the smaller of the entries remaining and 3.
            int local_count = ((count - index < m_maxColumn) ? (count - index) : m_maxColumn);

            for (int x = 0; x < local_count; x++)
            {
                GameObject item = null;
                // プレファブの読み込み
                UnityEngine.Object prefabVoteEntryItem;
                // contestId 2 selects the Kony prefab, the shorter row height and, at the end, a
                // hidden scroll bar.
                if (contestId == 2)
                {
                    prefabVoteEntryItem = UnityEngine.Resources.Load("Prefabs/Event/Kony/KonyEventVoteEntryItem");
                }
                else
                {
                    prefabVoteEntryItem = UnityEngine.Resources.Load("Prefabs/Event/Vote/VoteEntryItem");
                }
                item = UnityEngine.Object.Instantiate(prefabVoteEntryItem) as GameObject;
                Transform trn = item.transform;
                // Parenting every entry to the swipe root lets one position change scroll them all
                // together.
                trn.parent = m_swipeRoot.transform;
                trn.localPosition = new Vector3(width, height, -1f);
                trn.localScale = Vector3.one;
                var voteEntryitem = item.GetComponent<VoteEntryItem>();
                if (voteEntryitem != null) {
                    // The ranking record is found by matching this entry's id against
                    // rankingInfoList.
                    voteEntryitem.Initialize(VoteUtils.SearchRankingInfoById(list.entryInfoList[index].id, list.rankingInfoList), list.entryInfoList[index], list);
                    var voteEvData = GameManager.GetInstance().VoteEvData;
                    // For contest status 2 or 3, the entry matching voteCharaId gets a stamp child
                    // and every entry's vote button is switched off. A positive ansCharaId is also
                    // passed to the alternate button.
                    if (voteEvData.contestStatus == 3 || voteEvData.contestStatus == 2)
                    {
                        if(voteEntryitem.IsVoted(voteEvData.voteCharaId))
                        {
                            GameObject voteTargetStampObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Event/Kony/KonyEventVoteTarget")) as GameObject;
                            voteTargetStampObject.transform.parent = item.transform;
                            voteTargetStampObject.transform.localPosition = VoteConsts.TARGET_STAMP_POS;
                            voteTargetStampObject.transform.localScale = VoteConsts.TARGET_STAMP_SCALE;

                        }
                        voteEntryitem.SwitchActivateVoteButton(false);
                        if(voteEvData.ansCharaId > 0)
                        {
                            voteEntryitem.ActiveAltVoteButton(voteEvData.ansCharaId);
                        }
                    }
                }

                // The entry is added even without a VoteEntryItem, keeping list indices aligned
                // with entry indices.
                m_questObjList.Add(item);

                width += LIST_ITEM_WIDTH;
                index++;
            }

            height -= (contestId == 2) ? LIST_ITEM_HEIGHT_KONY : LIST_ITEM_HEIGHT;
        }

        // After the loop, height is LIST_BASE_Y minus every row's height. With 3 rows of 205 it is
        // -630, so 680 is passed; the extra 50 is the footer.
        SetupSwipeRange(Mathf.Abs(height - 50)); // フッター分

        // Runs after SetupSwipeRange, overriding its scroll-bar visibility for contestId 2.
        if(contestId == 2)
        {
            m_scrollBarRoot.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Tweens the y scale of the list and the scroll bar back to 1 over time seconds; CloseList
    /// tweens both to 0.
    /// </summary>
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

    /// <summary>
    /// Slides every entry except index to local x 0 over a fixed 0.3 seconds; time is not used.
    /// Only the last entry's tween requests OnShowListComplete, so if index is the last entry no
    /// completion call is made.
    /// </summary>
    public void ShowList(float time, int index = -1)
    {
        for (int i = 0; i < m_questObjList.Count; i++)
        {
            // ドロップされたクエスト枠が画面外に行かないようにしています。
            if (i == index) continue;

            iTween.MoveTo(
                m_questObjList[i],
                iTween.Hash(
                    "x", 0.0f,
                    "islocal", true,
                    "time", 0.3f,
                    "easetype", iTween.EaseType.easeInOutQuad,
                    "oncomplete", i != m_questObjList.Count - 1 ? "dummy" : "OnShowListComplete",
                    "oncompletetarget", gameObject
                )
            );
        }

    }

    private void OnShowListComplete()
    {
        if (m_submissionButton != null)
        {
            m_submissionButton.SetActive(isExistSubmission);
        }
    }

    /// <summary>
    /// The entry at index slides 500 left and then calls SelectQuestComplete on this object; every
    /// other entry slides 500 right.
    /// </summary>
    private void HideList(float time, int index)
    {
        for (int i = 0; i < m_questObjList.Count; i++)
        {
            if (i == index)
            {
                iTween.MoveAdd(
                    m_questObjList[i],
                    iTween.Hash(
                        "x", -500f,
                        "islocal", true,
                        "time", 0.3f,
                        "easetype", iTween.EaseType.easeInOutQuad,
                        "oncomplete", "SelectQuestComplete",
                        "oncompletetarget", gameObject
                    )
                );
            }
            else
            {
                iTween.MoveAdd(
                    m_questObjList[i],
                    iTween.Hash(
                        "x", 500f,
                        "islocal", true,
                        "time", 0.3f,
                        "easetype", iTween.EaseType.easeInOutQuad
                    )
                );

            }
        }
    }

    public void SetAllButton(bool isEnable)
    {
        m_pressEnable = isEnable;
    }

    public void SetEnableScroll()
    {
        m_swipeBlock = false;
    }

    /// <summary>
    /// min becomes rangeHeight - 630, so 680 gives 50. The controller's parameters are (min, max),
    /// so 0 becomes its lower bound and this value its upper bound. A result of 0 or less pins the
    /// root at 0.
    /// </summary>
    protected void SetupSwipeRange(float rangeHeight = 0.0f)
    {
        float max = 0.0f;
        float min = rangeHeight + LIST_BASE_Y - 3 * LIST_ITEM_HEIGHT;
        m_swipeListCtrl = new QuestListCtrl(m_swipeRoot, max, min);

        // The scroll bar is shown only when there is room to scroll, meaning the upper bound is
        // above 0.
        m_scrollBarRoot.gameObject.SetActive(min > 0);
    }

    /// <summary>
    /// Maps the touch into the hit collider's rectangle, rescales it to a 0–1 viewport point of the
    /// list camera, and raycasts from there to reach the entries.
    /// </summary>
    protected virtual void OnTouch(TouchCollision.TouchParam param)
    {
        // Viewport矩形化
        Vector3 touchViewPos = param.pos;

        if (m_ResizeCamera != null)
        {
            // The collider width is replaced by twice the world x of the right letterbox, so the
            // mapped area tracks the screen width.
            param.hitColl.width = m_ResizeCamera.LetterBoxR.transform.position.x * 2f;
        }

        Vector3 conllPos = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0);
        Vector3 conllMin = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0) - new Vector3(param.hitColl.width / 2f, param.hitColl.height / 2f, 0);
        Vector3 conllMax = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0) + new Vector3(param.hitColl.width / 2f, param.hitColl.height / 2f, 0);

        Vector2 collSize = new Vector2(conllMax.x - conllMin.x, conllMax.y - conllMin.y);

        // A touch at the collider's centre gives (0,0) here and (0.5,0.5) after the next step; a
        // touch at its right edge gives x 1 and then 1.
        Vector2 resultViewPoint = new Vector2((touchViewPos.x - conllPos.x) / (collSize.x / 2f), (touchViewPos.y - conllPos.y) / (collSize.y / 2f));

        resultViewPoint = (resultViewPoint + new Vector2(1f, 1f)) / 2f;

        touchViewPos.x = resultViewPoint.x;
        touchViewPos.y = resultViewPoint.y;

        // The ray is built from x and y; z is set from the camera's z minus its near clip
        // distance.
        touchViewPos.z = m_questListCamera.transform.position.z - m_questListCamera.nearClipPlane;

        Ray ray = m_questListCamera.ViewportPointToRay(touchViewPos);
        RaycastHit hit;

        // With presses disabled, a hit goes to the GuildEventQuestList on the hit collider's
        // parent, and the method returns before any vote button can be pressed.
        if (m_pressEnable == false)
        {
            if (Physics.Raycast(ray, out hit, 1000))
            {
                GuildEventQuestList questParam = hit.collider.gameObject.transform.parent.gameObject.GetComponent<GuildEventQuestList>();

                if (questParam != null) {
                    questParam.OnPressedBgEx(null);
                }
            }
            return;
        }

        // The collider name picks the action. "ButtonVote" presses its button and plays the Decide
        // sound even if it has no EX2D_Button; "CharaCollider" presses silently.
        if (Physics.Raycast(ray, out hit, 1000))
        {
            if (hit.collider.name == "ButtonVote")
            {
                // 投票ボタンが押されました。
                EX2D_Button button = hit.collider.GetComponent<EX2D_Button>();

                if (button != null)
                {
                    button.OnPressed(hit.point);
                }

                SoundManager.GetInstance().PlaySE(SoundManager.SE.Decide);
            }
            else if (hit.collider.name == "CharaCollider")
            {
                // キャラボタンが押されました
                EX2D_Button button = hit.collider.GetComponent<EX2D_Button>();

                if (button != null)
                {
                    button.OnPressed(hit.point);
                }
            }
        }
    }

    /// <summary>
    /// The drag's vertical movement sets speed and direction, then the controller starts coasting.
    /// </summary>
    private void OnSwipe(TouchCollision.MoveParam param)
    {
        if (m_swipeListCtrl != null && m_swipeBlock == false)
        {
            m_swipeListCtrl.speed = param.curMove.y;
            m_swipeListCtrl.state = QuestListCtrl.State.SWIPE;
        }
    }

    /// <summary>
    /// Asks each entry with a GuildEventQuestList to show its main info again, then clears the flag
    /// so repeated calls do nothing.
    /// </summary>
    public void RestoreDisplayMainInfo()
    {
        if (isExistSubmission && isDisplayingSubmissionCondition)
        {
            foreach(GameObject obj in m_questObjList)
            {
                GuildEventQuestList GEQuest = obj.GetComponent<GuildEventQuestList>();
                if(GEQuest != null)
                {
                    GEQuest.RequestDisplayMainInfo();
                }
            }
            isDisplayingSubmissionCondition = false;
        }
    }

    //====================================================================
    protected class QuestListCtrl
    {
        public enum State
        {
            IDLE,
            SWIPE,
            MAX,
        }

        /// <summary>
        /// The nested controller moves the swipe root with decaying speed inside fixed y bounds;
        /// Update does work only in the SWIPE state.
        /// </summary>
        State m_state = QuestListCtrl.State.IDLE;
        GameObject m_swipeRoot = null;

        float m_swipeMin = 0.0f;
        float m_swipeMax = 0.0f;

        float m_swipeMove = 0.0f;

        public QuestListCtrl(GameObject swipeRoot, float min, float max)
        {
            m_swipeMin = min;
            m_swipeMax = max;
            m_swipeRoot = swipeRoot;
        }

        public State state
        {
            get { return m_state; }
            set { m_state = value; }
        }

        float m_speed = 0.0f;
        float m_dist = 0.0f;
        /// <summary>
        /// Speed drops by this amount each frame while swiping.
        /// </summary>
        float m_brake = 1.0f;
        public float speed
        {
            get { return m_speed; }
            set
            {
                // Magnitude and sign are stored apart: setting -12 gives m_speed 12 and m_dist -1.
                m_speed = Mathf.Abs(value);
                m_dist = (value < 0) ? -1 : 1;
            }
        }

        public void Update()
        {
            switch (m_state)
            {
                case State.IDLE:
                    break;
                case State.SWIPE:
                    UpdateSwipe();
                    break;
            }
        }

        public float GetSwipeRange()
        {
            // Equal bounds return 0 rather than dividing by zero. With bounds 0 and 50 and the
            // root at y 25, the result is 0.5.
            if (m_swipeMax == m_swipeMin)
            {
                return 0;
            }

            return m_swipeRoot.transform.localPosition.y / (m_swipeMax - m_swipeMin);
        }

        // スワイプ
        private void UpdateSwipe()
        {
            if (m_swipeRoot != null)
            {
                Vector3 pos = m_swipeRoot.transform.localPosition;

                // The step is taken before braking: a speed of 3 moves 3, 2, 1 and then 0, and
                // that zero step switches back to IDLE.
                m_swipeMove = m_speed;
                m_speed -= m_brake;

                float posY = pos.y + m_swipeMove * m_dist;
                // The position is clamped into [m_swipeMin, m_swipeMax] every frame.
                posY = Mathf.Max(m_swipeMin, Mathf.Min(posY, m_swipeMax));

                m_swipeRoot.transform.localPosition = new Vector3(pos.x, posY, pos.z);

                if (m_swipeMove < 0.001f)
                {
                    m_swipeMove = 0.0f;
                    m_state = State.IDLE;
                }
            }
        }
    }
    //====================================================================
}
