/*
 * One slot in the deck-editing grid. It shows its card as a large icon, or as a small icon in
 * small mode, and handles three kinds of input. A tap opens the card view. A mostly horizontal
 * release outside the cell pages the deck. A drag carries a ghost icon that drops onto another
 * cell to move the card, or onto no cell to remove it. During a drag, OnTryDragStart creates the
 * ghost, OnDragging moves it and tells the container each time the hovered cell changes, and
 * OnDragRelese settles the drop. The container also drives a separate overlay icon on each cell,
 * used to preview cards shifting during a drag.
 */
using UnityEngine;


public class EditDeckCell : EditDeckCellBase
{
    /// <summary>
    /// The ghost is drawn 40 units above the pointer and at z -100, so the finger does not cover it
    /// and it stays in front.
    /// </summary>
    private readonly float DRAG_UP_ICON_Y = 40.0f;
    private readonly float DRAG_UP_ICON_Z = -100.0f;
    /// <summary>
    /// Together with FORCE_DRAG_UNDER_Y, this defines a pull-down gesture of more than 30 units
    /// down and less than 30 units sideways that starts a drag before the normal wait.
    /// </summary>
    private readonly float FORCE_DRAG_RANGE_X = 30.0f;
    private readonly float FORCE_DRAG_UNDER_Y = -30.0f;
    /// <summary>
    /// A release counts as a slide when the horizontal movement exceeds 0.7 times the vertical
    /// movement.
    /// </summary>
    private readonly float SLIDE_Y_RATE = 0.7f;
    private readonly float OVERLAY_ICON_Z_ORDER = -5.0f;


    private GameObject m_ghost = null;
    private bool m_forceHide = false;
    /// <summary>
    /// The cell hovered last, so the container is told only when the hovered cell changes and not
    /// on every move.
    /// </summary>
    private EditDeckCell m_beforeMouseOverCell = null;
    private CardIconSetBase m_overlayIcon = null;
    private EditDeckContainer m_editDeckContainer;


    /// <summary>
    /// Besides hiding the icon, it disables the collider so a hidden cell cannot be pressed.
    /// </summary>
    public override void SetForceHide(bool forceHide)
    {
        m_forceHide = forceHide;

        if (dii != null)
        {
            dii.gameObject.SetActive(!forceHide);
        }

        BoxCollider _boxCol = GetComponent<BoxCollider>();
        if (_boxCol != null)
        {
            _boxCol.enabled = !forceHide;
        }
    }


    protected override void ConvertCacheContainer(EditDeckContainerBase containerBase)
    {
        m_editDeckContainer = (EditDeckContainer)containerBase;
    }


    /// <summary>
    /// A null info empties the cell. The large icon is recreated only when the current one is of
    /// the wrong type. Its active state follows m_forceHide, so reinitializing does not reveal a
    /// hidden cell.
    /// </summary>
    public override void Initialize(EditCardInfo info, CardRefreshContext context = null)
    {
        if (info == null)
        {
            InitializeAsEmpty();
            return;
        }

        CurrentInfo = info;


        if (m_window.IsSmallMode)
        {
            ChnageSmallSimpleIcon(context);
        }
        else
        {
            if (IsntMatchCurrentIcon())
            {
                if (dii != null) { GameObject.Destroy(dii.gameObject); dii = null; }
                dii = CreateIconSetL(new Vector3(0, 0, -1), 1.0f);
                dii.transform.parent = this.transform;
                dii.transform.localScale = Vector3.one;
            }
            dii.Initialize(CurrentInfo, context);
            dii.gameObject.SetActive(!m_forceHide);
        }

        DestroyGhost();
        DestroyOverlayIcon();
    }



    private void InitializeAsEmpty()
    {
        CurrentInfo = null;

        if (dii != null)
        {
            GameObject.Destroy(dii.gameObject);
            dii = null;
        }

        DestroyGhost();
        DestroyOverlayIcon();
    }



    protected override float TimeToDrag()
    {
        return 0.2f;
    }


    /// <summary>
    /// Tapping a filled cell opens the card view; when that view finishes, the deck container, the
    /// inventory and the submit button are refreshed.
    /// </summary>
    protected override void OnPressRelease(Vector3 pos)
    {
        if (CurrentInfo == null) { return; }

        DestroyGhost();
        DestroyOverlayIcon();

        EditCardManager.I.RequestStatusViewImageAndShow(CurrentInfo, () => { RefreshByDeckCell(); }, EditCardManager.CardViewType.DECK);
    }


    protected override void OnPressReleaseOut(Vector3 pos)
    {
        DestroyGhost();
        DestroyOverlayIcon();

        // Moving right (a larger x than the start) calls OnButtonLeft, and moving left calls
        // OnButtonRight.
        if (IsInSlideArea(pos))
        {
            if (dii != null) { dii.gameObject.SetActive(true); }

            if (pos.x > m_startPos.x)
            {
                m_window.OnButtonLeft();
            }
            else
            {
                m_window.OnButtonRight();
            }
        }
    }
    
    /// <summary>
    /// A downward pull starts a drag, for example a movement of (10, -40) from the start.
    /// </summary>
    protected override void OnPressing(Vector3 pos)
    {
        if (IsInDragArea(pos))
        {
            ForceDrag(pos);
        }        
    }

    protected override void OnDragging(Vector3 pos)
    {
        if (m_ghost != null)
        {
            m_ghost.transform.position = new Vector3(pos.x, pos.y + DRAG_UP_ICON_Y, m_ghost.transform.position.z);

            EditDeckCell _hitDeckCell = TryRaycast<EditDeckCell>(pos);
            
            // Over no cell, overlay previews are cleared and icons restored, while this cell's own
            // icon stays hidden because its card is being carried.
            if (_hitDeckCell == null)
            {
                m_beforeMouseOverCell = null;
                m_editDeckContainer.DeactivateOverlayIconInCells();
                m_window.ActivateCellsIcon(true);

                if (dii != null) { dii.gameObject.SetActive(false); }
            }
            else if (_hitDeckCell != m_beforeMouseOverCell)
            {
                m_editDeckContainer.OnDragOverCell(this, _hitDeckCell, m_beforeMouseOverCell);
                m_beforeMouseOverCell = _hitDeckCell;
            }
        }
    }


    protected override void OnDragRelese(Vector3 pos)
    {
        // Re-enables the software reset that CreateGhost disabled for the duration of the drag.
        EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();

        DestroyGhost();
        DestroyOverlayIcon();

        m_beforeMouseOverCell = null;

        // There are three outcomes: dropped back on this cell, which restores everything; dropped
        // on another cell, which moves the card there; or dropped on no cell, which removes the
        // card from the deck.
        EditDeckCell _hitDeckCell = TryRaycast<EditDeckCell>(pos);
        
        if (_hitDeckCell == this)
        {
            // 自分に戻ってきた時の処理
            m_editDeckContainer.DeactivateOverlayIconInCells();
            m_window.ActivateCellsIcon(true);

            if (dii != null) { dii.gameObject.SetActive(true); }

            if (EL_Singleton<EditDeckScene>.IsValid())
            {
                EL_Singleton<EditDeckScene>.GetInstance().SetActiveRecommendDeckButton(true);
            }
        }
        else if (_hitDeckCell != null)
        {
            // Deckの移動処理
            m_editDeckContainer.InsertCellToOther(this, _hitDeckCell);
        }
        else
        {
            // リリース先が見つからない場合はデッキから外す
            m_window.ActivateCellsIcon(true);
            m_editDeckContainer.DeactivateOverlayIconInCells();
            m_editDeckContainer.OnRemove(this, null);
        }
    }


    private bool IsInSlideArea(Vector3 pos)
    {
        // For example, a movement of (50, 60) is a slide because 50 > 42, while (40, 60) is not.
        Vector3 _diff = pos - m_startPos;
        return Mathf.Abs(_diff.x) > Mathf.Abs(_diff.y) * SLIDE_Y_RATE;
    }


    private bool IsInDragArea(Vector3 pos)
    {
        Vector3 _diff = pos - m_startPos;
        if (_diff.y < FORCE_DRAG_UNDER_Y && Mathf.Abs(_diff.x) < FORCE_DRAG_RANGE_X)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Refuses to drag an empty cell, or while a card view is open or the deck is sliding;
    /// returning false leaves the base class in its press handling.
    /// </summary>
    protected override bool OnTryDragStart(Vector3 pos)
    {

        if (CurrentInfo == null) { return false; }

        if (EditCardManager.I.IsViewing) { return false; }

        if (m_window.IsDeckSliding) { return false; }

        DestroyGhost();
        DestroyOverlayIcon();

        CreateGhost(pos);

        if (dii != null) { dii.gameObject.SetActive(false); }

        // レコメンドボタンを消す
        if (EL_Singleton<EditDeckScene>.IsValid())
        {
            EL_Singleton<EditDeckScene>.GetInstance().SetActiveRecommendDeckButton(false);
        }

        return true;
    }


    /// <summary>
    /// Whether the card is accepted is decided entirely by the container.
    /// </summary>
    public override bool TryReceive(EditCardInfo info)
    {
        return m_editDeckContainer.OnReceive(this, info);
    }


    public void SetOverlayIconActive(bool b)
    {
        if (m_overlayIcon == null) { return; }

        m_overlayIcon.gameObject.SetActive(b);
    }


    /// <summary>
    /// Snaps the overlay to positionFrom on x and then slides it to positionTo over 0.1 seconds.
    /// </summary>
    public void SlideMoveOverlayIcon(float positionFrom, float positionTo)
    {
        if (m_overlayIcon == null) { return; }

        // 初期位置
        Vector3 _currentPos = m_overlayIcon.transform.position;
        _currentPos.x = positionFrom;
        m_overlayIcon.transform.position = _currentPos;

        // カード出現SE
        EditCardManager.I.PlaySound(EditCardManager.SE.CARD_SET);

        // 移動アニメーション
        iTween.MoveTo(m_overlayIcon.gameObject, iTween.Hash("x", positionTo, "time", 0.1f, "easetype", iTween.EaseType.easeInOutQuart));
    }


    /// <summary>
    /// Stops the slide tween and snaps to the end position, so an interrupted slide still ends in
    /// place.
    /// </summary>
    public void StopSlideMoveOverlayIcon(float positionTo)
    {
        if (m_overlayIcon == null) { return; }


        // 停止
        iTween.Stop(m_overlayIcon.gameObject, false);

        // 完了位置
        Vector3 _currentPos = m_overlayIcon.transform.position;
        _currentPos.x = positionTo;
        m_overlayIcon.transform.position = _currentPos;
    }


    /// <summary>
    /// The icon type is chosen by the window mode only when the overlay is first created; an
    /// existing overlay is reused with new info.
    /// </summary>
    public void InitOverlayIcon(EditCardInfo info, CardRefreshContext context)
    {
        if (info == null)
        {
            DestroyOverlayIcon();
            return;
        }

        if (m_overlayIcon == null)
        {
            if (m_window.IsSmallMode)
            {
                m_overlayIcon = CreateIconSetSP(new Vector3(0, 0, OVERLAY_ICON_Z_ORDER), 1.0f);
            }
            else
            {
                m_overlayIcon = CreateIconSetL(new Vector3(0, 0, OVERLAY_ICON_Z_ORDER), 1.0f);
            }
        }

        SetOverlayIconActive(true);
        m_overlayIcon.Initialize(info, context);
    }


    /// <summary>
    /// When the small texture is missing, the blank icon is stored as the ghost at once so
    /// DestroyGhost can still remove it, and it is filled in after loading. That callback returns
    /// if the icon was already destroyed and removes the icon if the cell was emptied meanwhile. It
    /// places the icon at the position from drag start, and the next OnDragging moves it to the
    /// pointer.
    /// </summary>
    private void CreateGhost(Vector3 pos)
    {
        EditCardIconSet icon = CreateIconSetS(new Vector3(0.0f, DRAG_UP_ICON_Y, DRAG_UP_ICON_Z), DRAGGING_ICON_SCALE);
        if (CurrentInfo.smallTex == null)
        {
            m_ghost = icon.gameObject;
            EditCardManager.I.RequestImageSmall(new[] { CurrentInfo }, () =>
            {
                if (icon == null) { return; }

                if (CurrentInfo == null)
                {
                    Destroy(icon.gameObject);
                    return;
                }

                icon.InitializeAsSimple(CurrentInfo);
                icon.SetCover(EditCardIconSet.CoverType.CardList_CoverSelecting);
                m_ghost = icon.gameObject;

                m_ghost.transform.position = new Vector3(pos.x, pos.y + DRAG_UP_ICON_Y, m_ghost.transform.position.z);
            }
            );
        }
        else
        {

            icon.InitializeAsSimple(CurrentInfo);
            icon.SetCover(EditCardIconSet.CoverType.CardList_CoverSelecting);
            m_ghost = icon.gameObject;

            m_ghost.transform.position = new Vector3(pos.x, pos.y + DRAG_UP_ICON_Y, m_ghost.transform.position.z);
        }

        EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();
    }


    private void DestroyGhost()
    {
        if (m_ghost != null)
        {
            GameObject.Destroy(m_ghost);
            m_ghost = null;
        }
    }


    private void DestroyOverlayIcon()
    {
        if (m_overlayIcon != null)
        {
            GameObject.Destroy(m_overlayIcon.gameObject);
            m_overlayIcon = null;
        }
    }


    /// <summary>
    /// アイコンを小サイズのアイコンに変更する
    /// </summary>
    /// <param name="context"></param>
    public void ChnageSmallSimpleIcon(CardRefreshContext context = null)
    {
        // IsEmpty comes from the base class. An empty cell keeps whatever icon it had.
        if (IsEmpty) { return; }

        DestroyGhost();
        DestroyOverlayIcon();

        if (IsntMatchCurrentIcon())
        {
            if (dii != null) { GameObject.Destroy(dii.gameObject); dii = null; }
            // The creation offset is overwritten below, where the icon is placed at the cell's
            // position with z - 1.
            dii = CreateIconSetSP(new Vector3(0, DRAG_UP_ICON_Y, DRAG_UP_ICON_Z), 1.0f);
        }

        if (CurrentInfo.smallTex == null)
        {
            EditCardManager.I.RequestImageSmall(new[] { CurrentInfo }, () =>
            {
                // The cell may have been emptied while the texture loaded; in that case the icon
                // is removed instead of being initialized with null.
                if (CurrentInfo == null) { if (dii != null) { GameObject.Destroy(dii.gameObject); dii = null; } return; }

                dii.Initialize(CurrentInfo, context);
                dii.gameObject.transform.position = this.gameObject.transform.position + new Vector3(0, 0, -1);
            });
        }
        else
        {
            dii.Initialize(CurrentInfo, context);
            dii.gameObject.transform.position = this.gameObject.transform.position + new Vector3(0, 0, -1);
        }
    }


    /// <summary>
    /// Returns true when there is no icon or when its type does not match the current mode (small
    /// with parameters in small mode, large otherwise).
    /// </summary>
    private bool IsntMatchCurrentIcon()
    {
        if (dii == null) { return true; }

        if (m_window.IsSmallMode)
        {
            if (dii is EditCardIconSetSmallWithParam) { return false; }
        }
        else
        {
            if (dii is EditCardIconSetLarge) { return false; }
        }

        return true;
    }


    private void RefreshByDeckCell()
    {
        m_editDeckContainer.RefreshContainer();
        m_window.RefreshInventoryAndSubmitBtn();
    }
}
