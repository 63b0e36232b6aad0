/*
 * Shows a scrolling list of the user's decks, with one row per deck showing its leader card, drawn
 * through its own list camera. On the first showDeckList call it builds leader info and cost-over
 * flags for each deck from GameManager and requests small textures for leaders that are not cached
 * yet. When those textures arrive, OnFinishRequestImageSmallTexture creates the rows, sets the
 * swipe range and scrolls to the requested deck. Later calls reuse those rows and only reopen the
 * list. OnTouch and OnSwipe feed input into the nested QuestListCtrl, which Update advances every
 * frame. CloseList shrinks the list, and the tween's completion runs a pending deck-change
 * callback and then the hide callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// デッキリストの表示用クラス
/// </summary>
public class DeckListManager : MonoBehaviour
{
    /// <summary>
    /// デッキリスト表示時に呼び出す関数の型
    /// </summary>
    public delegate void ShowDeckList();

    /// <summary>
    /// デッキリスト非表示時に呼び出す関数の型
    /// </summary>
    public delegate void HideDeckList();

    // 最大デッキ数
    public const int MAX_DECK_NUM = 20;
    // リストの基準Y座標
    private const float LIST_BASE_Y = -15.0f;
    // デッキ表示の各高さ
    private const float LIST_ITEM_HEIGHT = 120.0f;

	/// <summary>
	/// リストの各アイテム
	/// </summary>
	public GameObject m_deckList;

    // フレーム
    public GameObject m_frame;
    // スクロール
    public GameObject m_sliderCollision;
    // スワイプ
    public GameObject m_swipeRoot;
    // スクロールバー
    public ScrollBarCtrl m_scrollBarRoot;
    // スクロールバーカメラ
    public Camera m_listCamera;

    /// <summary>
    /// Leader infos for which a small texture must still be loaded: duplicates by card ID are
    /// removed, and cards the texture manager already holds are dropped. The request's file name
    /// array is built in this order, so a per-texture callback index points into this array.
    /// </summary>
    EditCardInfo[] m_smallImageInfoBuff;

    /// <summary>
    /// 各初期化情報
    /// </summary>
    EditCardInfo[] leaderInfos = new EditCardInfo[MAX_DECK_NUM];
    /// <summary>
    /// Indexed like leaderInfos. Both arrays are replaced together in showDeckList, so they keep
    /// the same length.
    /// </summary>
    bool[] costOverInfos = new bool[MAX_DECK_NUM];

    /// <summary>
    /// Rows created once, indexed by deck number; an entry stays null if the prefab has no
    /// DeckListItem.
    /// </summary>
    DeckListItem[] m_ItemList;

    /// <summary>
    /// Deck index that the list scrolls toward when it opens; each showDeckList call sets it.
    /// </summary>
    private int m_deckNo = 0;

    /// <summary>
    /// Stays true until the first row build finishes. After that, showDeckList skips reloading, so
    /// leader and cost data stay as they were on the first open.
    /// </summary>
    private bool m_isFirstflg = true;

    /// <summary>
    /// Pushed to the GUI controller as the back-key target while the list is open, and removed on
    /// close.
    /// </summary>
    private EX2D_Button m_close_button = null;

    /// <summary>
    /// Only read when rows are built, so it must be set before the first open to have any effect.
    /// </summary>
    bool m_isSingleButton = false;

	// 選択表示用の関数
	private ShowDeckList showDeckListDelegate = null;

	// 非表示時に呼ぶ関数
	private HideDeckList hideDeckListDelegate = null;

    // デッキ付け替え用の関数
    private OnClickDeckChangeBtn onClickDeckChangeDelegate = null;

	public delegate void OnClickDeckChangeBtn(EX2D_Button btn);

    //「編成完了に行く」ボタンで呼ぶ関数用の関数
    private OnClickDeckJumpBtn m_onClickDeckJumpDelegate = null;

    public delegate void OnClickDeckJumpBtn(EX2D_Button btn);

	public void setShowDeckListDelegate(ShowDeckList delegateFunc)
	{
		showDeckListDelegate = delegateFunc;
	}

    public void setIsSingleButton(bool flag)
    {
        m_isSingleButton = flag;
    }

    /// <summary>
    /// デッキリスト非表示時の関数をセット
    /// </summary>
	public void setHideDeckListDelegate(HideDeckList delegateFunc)
	{
		hideDeckListDelegate = delegateFunc;
	}

    /// <summary>
    /// デッキ付け替え用の関数をセット
    /// </summary>
	public void setOnClickDeckChangeBtn(OnClickDeckChangeBtn delegateFunc)
	{
		onClickDeckChangeDelegate = delegateFunc;
	}

    /// <summary>
    /// 「編成完了に行く」ボタンで呼ぶ関数用の関数をセット
    /// </summary>
	public void SetOnClickDeckJumpeBtn(OnClickDeckJumpBtn delegateFunc)
	{
		m_onClickDeckJumpDelegate = delegateFunc;
	}

    /// <summary>
    /// Widens the list camera's viewport by as much as the UI camera's orthographic size exceeds
    /// 400. For example, a UI size of 460 gives 60, so the rect's y grows by 0.05 and its height
    /// shrinks by 0.08; at a UI size of 400 the rect is unchanged.
    /// </summary>
    private void Awake()
    {
        float resizeUpperSize = GameManager.I.UICamera.orthographicSize - 400.0f; // orthographicSize が大きくなった分と同じだけ大きくしたい
        m_listCamera.orthographicSize = 350.0f;
        m_listCamera.rect = new Rect(m_listCamera.rect.x, m_listCamera.rect.y + resizeUpperSize * (1.0f / 1200.0f), m_listCamera.rect.width, m_listCamera.rect.height - resizeUpperSize * (1.0f / 750.0f));

        m_ResizeCamera = GameObject.Find("UICameraDialog").GetComponent<ResizeCamera>();
        m_close_button = m_deckList.transform.FindChild("BackButton").GetComponent<EX2D_Button>();
    }

    /// <summary>
    /// The scroller exists only after the rows are built. Each frame it advances the inertial
    /// scroll, then the knob is set to the resulting fraction of the swipe range.
    /// </summary>
    protected void Update()
    {
        if (m_swipeListCtrl != null)
        {
            m_swipeListCtrl.Update();
            m_scrollBarRoot.SetKnob(m_swipeListCtrl.GetSwipeRange());
        }
    }

    public void onClickBackBtn(EX2D_Button btn)
    {
        NonDisplayDeckList();
    }

    /// <summary>
    /// デッキリストを閉じる
    /// </summary>
    public void NonDisplayDeckList()
    {
        this.CloseList();
    }

    /// <summary>
    /// デッキリスト表示
    /// </summary>
    public void showDeckList(int deckNo = 0)
    {
        // Both guards return before the sound plays and before any state changes.
        if (!PlayersStatus.GetInstance().getIsAllowDeckJump())
        {
            return;
        }

        Consts.TUTORIAL_ID tutorialId = PlayersStatus.GetInstance().GetTutorialId();
        if (tutorialId <= Consts.TUTORIAL_ID.CARD_DECK)
        {
            return;
        }

        SoundManager.I.PlaySE(SoundManager.SE.Decide);
        // Stored before the branch so that both the first-load path and the reopen path scroll to
        // this deck.
        this.m_deckNo = deckNo;

        //初回のみ取得してあとは保持
        if (m_isFirstflg)
        {
            GameManager gameManager = GameManager.I;
            //デッキMAX値で読込
            int maxDeckNum = gameManager.GetMaxDeckNum();

            //maxDeckNumで正規化
            if(0 < maxDeckNum)
            {
                // If GetMaxDeckNum is zero or negative, the arrays keep their default length of
                // MAX_DECK_NUM.
                leaderInfos = new EditCardInfo[maxDeckNum];
                costOverInfos = new bool[maxDeckNum];
            }

            for (int i = 0; i < leaderInfos.Length; ++i)
            {
                UserDeckData[] userDeckData = gameManager.GetUserDeck(i);
                if(i<costOverInfos.Length)
                {
                    costOverInfos[i] = this.CheckUserDeckCostOver(userDeckData);
                }
                // The first card of a deck is treated as its leader. A null or empty deck gets a
                // blank UserCardData, so its row still has an info object.
                UserDeckData leader = (userDeckData != null && userDeckData.Length > 0) ? userDeckData[0] : null;

                UserCardData userCardData = new UserCardData();
                if (leader != null)
                {
                    userCardData.setDataWithUserDeckData(leader);
                }
                EditCardInfo info = new EditCardInfo(userCardData);

                leaderInfos[i] = info;
            }
            m_smallImageInfoBuff = HavingImageFilter(leaderInfos, EditCardTextureManager.Size.SMALL);

            if(showDeckListDelegate != null)
            {
                showDeckListDelegate();
            }

            m_deckList.SetActive(true);

            // Parallel to m_smallImageInfoBuff, so a texture's index maps back to the info it was
            // requested for.
            string[] fileNames = new string[m_smallImageInfoBuff.Length];
            for (int i = 0; i < fileNames.Length; ++i)
            {
                fileNames[i] = Cards.GetImagePath(m_smallImageInfoBuff[i].imageNameSmall);
            }
            if (fileNames.Length > 0)
            {
                // Cancels any earlier successive image request so its callbacks do not mix with
                // this one.
                NetworkRequestManager.GetInstance().cancelCurrentlyImageByPathSuccessively();

                NetworkRequestManager.GetInstance().requestImagesByPathSuccessively(fileNames, OnFinishRequestImageSmallTexture, OnCompleteSingleSmallTexture);
            }
            else
            {
                // When every leader texture is already cached, the finish handler is called
                // directly with status 0 so the rows are still built.
                OnFinishRequestImageSmallTexture(0, new Texture2D[0]);
            }
        }
        else
        {
            // Reopening does not re-read deck data or textures; it only shows the existing rows
            // and scrolls.
            if(showDeckListDelegate != null)
            {
                showDeckListDelegate();
            }

            m_deckList.SetActive(true);
            this.OpenList();

            fixScrollPosition(m_deckNo);
        }
    }

    /// <summary>
    /// Because the request list is deduplicated by card ID, one texture can belong to several decks
    /// with the same leader. Every leaderInfos entry with that card ID therefore gets the texture,
    /// but only if the texture's name without its extension equals that entry's small image name.
    /// </summary>
    void OnCompleteSingleSmallTexture(int index, Texture2D tex)
    {
        // 取得が終わったものから詰めていく
        foreach (EditCardInfo _info in leaderInfos.Where(_info => m_smallImageInfoBuff[index].cardID == _info.cardID))
        {
            string fileName = System.IO.Path.GetFileNameWithoutExtension(tex.name);
            if (fileName == _info.imageNameSmall)
            {
                _info.smallTex = tex; // キャッシュで書き換えると取得したテクスチャに影響および、リソースを解放してしまうので注意
            }
        }
    }

    /// <summary>
    /// 小項目画像取得完了
    /// </summary>
    void OnFinishRequestImageSmallTexture(int status, Texture2D[] textures)
    {
        // Clearing the first-load flag here makes later opens take the reuse branch in
        // showDeckList.
        OpenList();

        m_isFirstflg = false;

        m_scrollBarRoot.Initialize(new Vector3(0.0f, 0.0f, -1.0f), new Vector3(0.0f, -650.0f, -1.0f));

        m_swipeBlock = false;
        m_pressEnable = true;

		// Row i is placed at y = -15 - 120*i. After n rows, initY is -15 - 120*n; for 20 decks
		// that is -2415.
		float initY = LIST_BASE_Y;
		m_ItemList = new DeckListItem[leaderInfos.Length];
		for (int i = 0; i < leaderInfos.Length; ++i)
        {
            GameObject go = null;
            go = (GameObject)Instantiate(Resources.Load("Prefabs/EditCard/Deck/DeckListItem"));
            Transform tr = go.transform;
            tr.parent = m_swipeRoot.transform;
            tr.localPosition = new Vector3(0, initY, -1);
            tr.localScale = Vector3.one;
            DeckListItem container = go.GetComponent<DeckListItem>();
            if(container != null)
            {
				if (m_isSingleButton)
                {
                    container.SetIsSingleButton();
                }
                container.Initialize(i, leaderInfos[i], this, (i < costOverInfos.Length && costOverInfos[i]));
                m_ItemList[i] = container;
            }
			initY -= LIST_ITEM_HEIGHT;
		}

		// The swipe range is the absolute value of the final initY, which is 15 + 120*n for n
		// rows.
		SetupSwipeRange(Mathf.Abs (initY));
        fixScrollPosition(m_deckNo);

    }

    /// <summary>
    /// m_swipeMax works out to 120*n - 660 for n rows; for 20 decks it is 2415 - 15 - 660 = 1740.
    /// With five or fewer decks it is zero or negative, so the scroll bar is hidden. A new
    /// QuestListCtrl replaces any previous one.
    /// </summary>
    protected void SetupSwipeRange(float rangeHeight = 0.0f)
    {
        m_swipeMin = 0;
        m_swipeMax = rangeHeight + LIST_BASE_Y - 660.0f;
        m_swipeListCtrl = new QuestListCtrl(m_swipeRoot, m_swipeMin, m_swipeMax);

        bool enableScroll = (m_swipeMax > 0.0f);
        m_scrollBarRoot.gameObject.SetActive(enableScroll);
    }



    /// <summary>
    /// Creates the texture manager as a child of this object when none exists yet, because the
    /// Where clause calls it for every card. Distinct keeps the first info for each card ID.
    /// </summary>
    EditCardInfo[] HavingImageFilter(EditCardInfo[] infos, EditCardTextureManager.Size size)
    {
        if (EditCardTextureManager.I == null)
        {
            GameObject go = new GameObject("EditCardTextureManager");
            go.AddComponent<EditCardTextureManager>();
            go.transform.parent = this.transform;
        }
        return infos.Distinct(new CompareSameCardID()).Where(i => !EditCardTextureManager.I.Have(i.cardID, size)).ToArray();
    }

    // デッキIDから、位置を再計算する
    private void fixScrollPosition(int deckNo)
    {
        // Decks whose index is below EditDeckListManager.VISIBLE_ITEM_MAX_NUM leave the list at
        // the top (0). Otherwise each deck past that count adds one row height plus 40; for
        // example, 2 past it gives 2*120 + 40 = 280.
        int hideitem = deckNo - EditDeckListManager.VISIBLE_ITEM_MAX_NUM;
        float targetY = (hideitem * LIST_ITEM_HEIGHT) + 40.0f;
        targetY = (hideitem < 0) ? 0 : targetY;
        // Does nothing before the rows exist or while swiping is blocked.
        ForcedScroll(targetY);
    }

    /// <summary>
    /// デッキの付け替え
    /// </summary>
    /// <param name="btn"></param>
    public void DeckChange(EX2D_Button btn)
    {
        // The button is stored and the change delegate runs only after the close animation ends,
        // in finishClosedList. If no delegate is set, the list stays open.
        if (this.onClickDeckChangeDelegate != null)
        {
            this.m_ChangeDeckBtn = btn;
            this.CloseList();
        }
    }

    /// <summary>
    /// デッキ編成に遷移
    /// </summary>
    /// <param name="btn"></param>
    public void GotoDeckScene(EX2D_Button btn)
    {
        // The scene changes to the deck screen whether or not a jump delegate is set.
        if (m_onClickDeckJumpDelegate != null)
        {
            m_onClickDeckJumpDelegate(btn);
        }
        GameManager.I.ChangeScene(GameManager.SceneState.CARD_DECK);
    }

    /// <summary>
    /// Converts a touch on the collision area into list-camera viewport coordinates. The offset
    /// from the area's center is divided by half its size, giving -1 to 1, and then mapped to 0 to
    /// 1. For example, a touch on the right edge gives x = 1 and a touch at the center gives 0.5. A
    /// ray from that point presses and fires only buttons named ChangeDeckButton or JumpButton.
    /// </summary>
    public void OnTouch(TouchCollision.TouchParam param)
    {
        Vector3 pos = param.pos;

        Vector3 start_pos = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f);
        Vector3 min = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f) - new Vector3(param.hitColl.width / 2.0f, param.hitColl.height / 2.0f, 0.0f);
        Vector3 max = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f) + new Vector3(param.hitColl.width / 2.0f, param.hitColl.height / 2.0f, 0.0f);

        Vector2 size = new Vector2(max.x - min.x, max.y - min.y);

        Vector2 pos_per = new Vector2((pos.x - start_pos.x) / (size.x / 2.0f), (pos.y - start_pos.y) / (size.y / 2.0f));
        pos_per = (pos_per + new Vector2(1.0f, 1.0f)) / 2.0f;

        pos.x = pos_per.x;
        pos.y = pos_per.y;

        Ray ray = m_listCamera.ViewportPointToRay(pos);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1000.0f))
        {
            if (hit.collider.name == "ChangeDeckButton" || hit.collider.name == "JumpButton")
            {
                EX2D_Button btn = hit.collider.GetComponent<EX2D_Button>();
                if (btn != null)
                {
                    btn.OnPressed(hit.point);
                    btn.InvokeCallBack();
                }
            }
        }
    }

    public void OnSwipe(TouchCollision.MoveParam param)
    {
		// Only the vertical movement is used: its magnitude becomes the speed and its sign becomes
		// the direction.
		if (m_swipeListCtrl != null && !m_swipeBlock)
		{
			m_swipeListCtrl.speed = param.curMove.y;
			m_swipeListCtrl.state = QuestListCtrl.State.SWIPE;
		}
    }

    // スクロールなしで強制的に切り替える場合
    public void ForcedScroll(float y)
    {
        if (m_swipeListCtrl != null && !m_swipeBlock)
        {
            m_swipeListCtrl.SetPosition(y);
        }
    }

    /// <summary>
    /// リスト表示
    /// </summary>
    public void OpenList()
    {
        // CloseList shrinks m_deckList to zero height, so it is restored first. The rows and the
        // scroll bar then grow from zero height to full over 0.3 seconds.
        m_deckList.transform.localScale = Vector3.one;

        Vector3 scale = new Vector3(1, 0, 1);
        m_swipeRoot.transform.localScale = scale;
        m_scrollBarRoot.transform.localScale = scale;
        EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton(m_close_button);
        iTween.ScaleTo(m_swipeRoot, iTween.Hash("y", 1.0f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
        iTween.ScaleTo(m_scrollBarRoot.gameObject, iTween.Hash("y", 1.0f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
    }

    /// <summary>
    /// リスト非表示
    /// </summary>
    public void CloseList()
    {
        // Backキー無効化
        EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton(m_close_button);
        // iTween calls finishClosedList by name on this object when the 0.3-second shrink ends, so
        // that method name must stay as it is.
        iTween.ScaleTo(m_deckList, iTween.Hash("y", 0.0f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "finishClosedList", "oncompletetarget", this.gameObject));
        iTween.ScaleTo(m_scrollBarRoot.gameObject, iTween.Hash("y", 0.0f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad));
    }

    /// <summary>
    /// デッキリストが閉じた時の処理
    /// </summary>
    public void finishClosedList()
    {
        // The pending change button is used once and then cleared, so a later plain close does not
        // repeat the change.
        if (this.m_ChangeDeckBtn != null)
        {
            onClickDeckChangeDelegate(this.m_ChangeDeckBtn);
            this.m_ChangeDeckBtn = null;
        }
        if (hideDeckListDelegate != null)
        {
            hideDeckListDelegate();
        }
        this.m_deckList.SetActive(false);
    }

    /// <summary>
    /// UserDeckDataのコストオーバーしているかをチェックする
    /// falseなら使える
    /// </summary>
    /// <param name="userDeckData"></param>
    /// <returns>コストオーバーの場合にtrue</returns>
    private bool CheckUserDeckCostOver(UserDeckData[] userDeckData)
    {
        //カードがない場合は、コストオーバーではないと判断
        if (userDeckData == null)
        {
            return false;
        }
        int totalCost = 0;
        for (int i = 0, cnt = userDeckData.Length; i < cnt; ++i)
        {
            totalCost += userDeckData[i].cost;
        }
        if (PlayersStatus.I != null && totalCost > PlayersStatus.I.UserCostMax)
        {
            return true;
        }
        return false;
    }



    /// <summary>
    /// Inertial scroller for the row root. Setting speed stores its magnitude and direction. While
    /// in SWIPE, each update moves the root by the speed, clamped to the minimum and maximum, and
    /// lowers the speed by the brake. For example, a speed of 5 moves 5, 4, 3, 2, 1 and then 0, for
    /// 15 units in total, and the move of 0 switches the state back to IDLE.
    /// </summary>
    protected class QuestListCtrl
    {
        public enum State
        {
            IDLE = 0,// なにもしてない
            SWIPE,// 押されたまま
            MAX
        }

        public State state
        {
            set
            {
                m_state = value;
            }
            get
            {
                return m_state;
            }
        }

        public float speed
        {
            set
            {
                m_speed = Mathf.Abs(value);
                m_dist = (value < 0.0f) ? -1 : 1;
            }
            get
            {
                return m_speed;
            }
        }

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
                case State.IDLE:
                    break;

                case State.SWIPE:
                    UpdateSwipe();
                    break;
            }
        }

        /// <summary>
        /// Position as a fraction of the range; with a minimum of 0 this runs from 0 at the top to
        /// 1 at the bottom. It returns 0 when the range is empty, which avoids dividing by zero.
        /// </summary>
        public float GetSwipeRange()
        {
            if (m_swipeMax == m_swipeMin)
            {
                return 0.0f;
            }
            return m_swipeRoot.transform.localPosition.y / (m_swipeMax - m_swipeMin);
        }

        /// <summary>
        /// スワイプ中
        /// </summary>
        private void UpdateSwipe()
        {
            if (m_swipeRoot != null)
            {
                Vector3 localpos = m_swipeRoot.transform.localPosition;

                m_swipeMove = m_speed;
                m_speed -= m_brake;

                float newy = localpos.y + m_swipeMove * m_dist;
                newy = Mathf.Max(m_swipeMin, Mathf.Min(newy, m_swipeMax));

                m_swipeRoot.transform.localPosition = new Vector3(localpos.x, newy, localpos.z);

                if (m_swipeMove < 0.001f)
                {
                    m_swipeMove = 0.0f;
                    m_state = State.IDLE;
                }
            }
        }

        /// <summary>
        /// Tweens the local y over 1.1 seconds without touching the swipe state or the clamp
        /// limits.
        /// </summary>
        public void SetPosition(float y)
        {
            iTween.MoveTo(m_swipeRoot.gameObject, iTween.Hash("y", y, "time", 1.1f, "islocal", true, "easetype", iTween.EaseType.easeOutCubic));
        }

        private GameObject m_swipeRoot;

        private float m_swipeMin;
        private float m_swipeMax;
        private float m_swipeMove;
        private float m_speed = 0.0f;
        private float m_dist = 0.0f;

        private State m_state = State.IDLE;

        /// <summary>
        /// Speed lost per update; a larger value stops the scroll sooner.
        /// </summary>
        private float m_brake = 1.0f; // 止まりやすさ
    }

    private float m_swipeMin;
    private float m_swipeMax;

    /// <summary>
    /// When true, OnSwipe and ForcedScroll are ignored; it is cleared when the rows are built.
    /// </summary>
    protected bool m_swipeBlock = false;
    protected bool m_pressEnable = false;

    protected QuestListCtrl m_swipeListCtrl = null;

    protected ResizeCamera m_ResizeCamera;

    private EX2D_Button m_ChangeDeckBtn = null;

    /// <summary>
    /// Treats infos as equal when their card IDs match, so Distinct keeps one texture request per
    /// card.
    /// </summary>
    private class CompareSameCardID : IEqualityComparer<EditCardInfo>
    {
        public bool Equals(EditCardInfo x, EditCardInfo y)
        {
            return x.cardID == y.cardID;
        }

        public int GetHashCode(EditCardInfo info)
        {
            return info.cardID.GetHashCode();
        }
    }
}
