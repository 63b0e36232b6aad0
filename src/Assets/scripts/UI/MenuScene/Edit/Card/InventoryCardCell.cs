using UnityEngine;

// 手持ちカード一覧(EditCardInventoryPage)の1マス
public class InventoryCardCell : CardCellBase
{
    private EditCardIconSet m_icon;
    private GameObject m_ghost;

    private EditCardInventoryPage m_page;

    private readonly float FORCE_DRAG_UNDER_Y = 30f;		// 上方向にこれだけ動かすとドラッグ開始
    private readonly float SLIDE_LENGTH_X = 40f;			// 横方向にこれだけ動かすとページ送り
    private bool m_isSlid;

    public int Index { get; set; }

    public void Entry(EditCardInventoryPage page)
    {
        m_page = page;
    }

    public void Initialize(EditCardInfo info, bool isRequestTexture)
    {
        if (m_ghost != null)
        {
            Destroy(m_ghost);
            m_ghost = null;
        }

        CurrentInfo = info;
        if (info == null)
        {
            InitializeAsEmpty();
            return;
        }

        if (m_icon == null)
        {
            m_icon = CreateIconSetS(new Vector3(0, 0, -1), 1.0f);
            m_icon.transform.parent = transform;
            m_icon.transform.localScale = Vector3.one;
        }
        m_icon.Initialize(info);
        m_icon.gameObject.SetActive(true);
        RefreshCover();

        // 小画像が届いたら差し替える
        info.EntryRefreshCharaOnUpdateSmallTex(this);
        if (isRequestTexture && info.smallTex == null)
        {
            EL_Singleton<EditCardManager>.GetInstance().RequestImageSmall(new EditCardInfo[] { info }, () => { });
        }
    }

    public void InitializeAsEmpty()
    {
        CurrentInfo = null;
        if (m_icon != null)
        {
            Destroy(m_icon.gameObject);
            m_icon = null;
        }
    }

    public void RefreshChara()
    {
        if (m_icon != null && CurrentInfo != null)
        {
            m_icon.RefreshChara(CurrentInfo.smallTex);
        }
    }

    // 選択中・デッキ編成中のカードに覆いをかける
    private void RefreshCover()
    {
        EditCardManager manager = EL_Singleton<EditCardManager>.GetInstance();
        if (!IsRemainMaterial())
        {
            m_icon.SetCover(EditCardIconSet.CoverType.CardList_CoverSelected);
        }
        else if (manager != null && manager.CurrentCategory == EditCardManager.Category.DECK && CurrentInfo.IsInAnyDeck())
        {
            m_icon.SetCover(EditCardIconSet.CoverType.CardList_CoverDeck);
        }
        else
        {
            m_icon.ClearCover();
        }
    }

    // まだ選べる残りがあるか（素材箱のカードは所持数ぶん選べる）
    private bool IsRemainMaterial()
    {
        if (CurrentInfo.isMaterialBoxCard)
        {
            return CurrentInfo.materiaCardHoldCount - CurrentInfo.selectCount > 0;
        }
        return !CurrentInfo.IsSelected;
    }

    private EditCardManager.CardViewType GetViewType()
    {
        switch (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory)
        {
        case EditCardManager.Category.DECK:		return EditCardManager.CardViewType.DECK;
        case EditCardManager.Category.MIX:		return EditCardManager.CardViewType.MIX;
        case EditCardManager.Category.EVOL:		return EditCardManager.CardViewType.EVOL;
        case EditCardManager.Category.SELL:		return EditCardManager.CardViewType.SELL;
        case EditCardManager.Category.DECOMPO:	return EditCardManager.CardViewType.DECOMPO;
        case EditCardManager.Category.EXCHANGE:	return EditCardManager.CardViewType.EXCHANGE;
        }
        return EditCardManager.CardViewType.LIST;
    }

    protected override void OnPressRelease(Vector3 pos)
    {
        if (CurrentInfo == null || CurrentInfo.isDecompoInfo) return;

        // icon拡大表示
        EL_Singleton<EditCardManager>.GetInstance().RequestStatusViewImageAndShow(CurrentInfo, () => m_page.Refresh(), GetViewType());
    }

    protected override void OnPressStart(Vector3 pos)
    {
        m_isSlid = false;
    }

    protected override void OnPressing(Vector3 pos)
    {
        Vector3 move = pos - m_startPos;
        if (move.y > FORCE_DRAG_UNDER_Y)
        {
            ForceDrag(pos);
        }
        else if (!m_isSlid && Mathf.Abs(move.x) > SLIDE_LENGTH_X)
        {
            m_isSlid = true;
            m_page.Slide(move.x < 0f);
        }
    }

    protected override bool OnTryDragStart(Vector3 pos)
    {
        if (CurrentInfo == null || !IsRemainMaterial()) return false;

        if (m_ghost != null)
        {
            Destroy(m_ghost);
        }
        EditCardIconSet icon = CreateIconSetS(new Vector3(0, 0, -40), DRAGGING_ICON_SCALE);
        icon.InitializeAsSimple(CurrentInfo);
        icon.ShowSwipeGuide(true);
        m_ghost = icon.gameObject;

        EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();
        return true;
    }

    protected override void OnDragging(Vector3 pos)
    {
        if (m_ghost != null)
        {
            m_ghost.transform.position = new Vector3(pos.x, pos.y, m_ghost.transform.position.z);
        }
    }

    protected override void OnDragRelese(Vector3 pos)
    {
        if (m_ghost != null)
        {
            Destroy(m_ghost);
            m_ghost = null;
        }

        EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();

        // 離した先のセルに渡す
        CardCellBase target = TryRaycast<CardCellBase>(pos);
        if (target != null && target != this)
        {
            target.TryReceive(CurrentInfo);
        }
    }
}
