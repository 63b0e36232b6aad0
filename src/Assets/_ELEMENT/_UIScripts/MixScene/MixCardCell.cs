/*
 * A card slot in a mix window that shows a small or large icon for the EditCardInfo it holds,
 * creating that icon lazily and destroying it when the slot empties. Tapping opens the card's
 * status view, and dragging far enough down spawns a ghost icon while the window is told the card
 * was taken or dropped. Entry must run before any input or Initialize, because m_window is used by
 * tap and drag, and m_size otherwise defaults to SMALL. IconTranslate flies a temporary icon to a
 * target and reports back through a stored callback.
 */
using UnityEngine;
using System;

public class MixCardCell : CardCellBase {
    public enum Size {
        SMALL,
        LARGE,
    }

    private GameObject m_iconObj;
    private GameObject m_ghost;

    private MixCardWindow m_window;
    private Size m_size;
    private int m_index;
    private Action m_onFinishTranslateIcon;
    private GameObject m_transObj;

    /// <summary>
    /// Dragging counts as forced once the pointer has moved more than 30 units down from the press
    /// start; see IsInDragArea.
    /// </summary>
    private readonly float FORCE_DRAG_UNDER_Y = (float)-30.0;

    public void Entry(MixCardWindow window, Size size, int index)
    {
        m_window = window;
        m_size = size;
        m_index = index;
    }

    public void Refresh()
    {
        if (CurrentInfo == null)
        {
            InitializeAsEmpty();
        }
        else
        {
            Initialize(CurrentInfo);
        }
    }

    public void Initialize( EditCardInfo info) {

        // CurrentInfo is set first, so a null info goes through InitializeAsEmpty and also clears
        // the stored card.
        CurrentInfo = info;
        if (CurrentInfo == null)
        {
            InitializeAsEmpty();
            return;
        }

        if( m_size == Size.SMALL) {
            // The icon is built once and reused on later calls. Its scale is reset after
            // reparenting so the parent's scale does not alter it.
            if( m_iconObj == null) {
                EditCardIconSet iconSet = CreateIconSetS(new Vector3(0, 0, -1), 1);
                iconSet.transform.parent = this.transform;
                iconSet.transform.localScale = Vector3.one;
                m_iconObj = iconSet.gameObject;
            }
            EditCardIconSet icon = m_iconObj.GetComponent<EditCardIconSet>();
            icon.InitializeAsSimple(CurrentInfo);
        } else if( m_size == Size.LARGE) {
            if( m_iconObj == null) {
                EditCardIconSetLarge iconSet = CreateIconSetL(new Vector3(0, 0, -1), 1);
                iconSet.transform.parent = this.transform;
                iconSet.transform.localScale = Vector3.one;
                m_iconObj = iconSet.gameObject;
            }
            EditCardIconSetLarge icon = m_iconObj.GetComponent<EditCardIconSetLarge>();

            icon.Initialize(CurrentInfo, null);
        }

        m_iconObj.SetActive(true);
    }

    public void InitializeAsEmpty() {
        CurrentInfo = null;
        if (m_iconObj != null)
        {
            Destroy(m_iconObj);
            m_iconObj = null;
        }
    }

    protected override void OnPressRelease(Vector3 pos) {
        if (CurrentInfo == null)
        {
            return;
        }

        if (!EL_Singleton<EditCardManager>.GetInstance().isAllowTap())
        {
            return;
        }

        EL_Singleton<EditCardManager>.GetInstance().RequestStatusViewImageAndShow(CurrentInfo, m_window.Refresh, EditCardManager.CardViewType.MIX);
    }

    protected override void OnPressing( Vector3 pos ) {
        if( IsInDragArea( pos ) )
        {
            ForceDrag( pos );
        }
    }

    private bool IsInDragArea( Vector3 pos )
    {
        // For example, a start at y 100 and a current y of 65 gives -35, which forces the drag,
        // while 70 gives exactly -30, which does not.
        if ((pos - m_startPos).y < FORCE_DRAG_UNDER_Y)
        {
            return true;
        }
        return false;

    }

    protected override void OnDragRelese( Vector3 pos ) {
        if( m_ghost != null ) {
            Destroy(m_ghost);
            m_ghost = null;
        }

        // This re-enables what OnTryDragStart disabled, so the two stay paired across every drag.
        EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();

        GameObject hitObj = TryRaycast(pos);

        // A null hit also takes the success branch, so the window removes the card.
        if( hitObj == this.gameObject) {
            //ドラッグ受取キャンセル
            if( m_iconObj != null) {
                m_iconObj.SetActive(true);
            }
        } else {
            //ドラッグ成功
            m_window.OnRemove(this);
        }
    }


    /// <summary>
    /// Returning false refuses the drag when the slot is empty or taps are not allowed.
    /// </summary>
    protected override bool OnTryDragStart( Vector3 pos ) {
        if (CurrentInfo == null)
        {
            return false;
        }

        if (!EL_Singleton<EditCardManager>.GetInstance().isAllowTap())
        {
            return false;
        }

        m_window.OnDrag(this);

        // The ghost is a separate copy. The slot's own icon is only hidden, so a cancelled drag
        // can show it again.
        if (m_size == Size.SMALL)
        {
            EditCardIconSet iconSet = CreateIconSetS(new Vector3(0, 0, -40), DRAGGING_ICON_SCALE);
            iconSet.InitializeAsSimple(CurrentInfo);
            iconSet.ShowSwipeGuide(true);
            m_ghost = iconSet.gameObject;
        }
        else if (m_size == Size.LARGE)
        {
            EditCardIconSetLarge iconSet = CreateIconSetL(new Vector3(0, 0, -40), DRAGGING_ICON_SCALE);
            iconSet.InitializeHideStatus(CurrentInfo);
            iconSet.ShowSwipeGuide(true);
            m_ghost = iconSet.gameObject;
        }

        //ドラッグしてる間は自分のアイコンを消す
        if (m_iconObj != null)
        {
            m_iconObj.SetActive(false);
        }

        EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();

        return true;
    }

    public override bool TryReceive( EditCardInfo info) {
        return m_window.OnReceive(this, info);
    }

    public void StopTranslation()
    {
        OnFinishTranslate();
    }

    public void SetReceivableIconTrans( EditCardInfo info) {

        // Only the data is stored and the old icon is dropped. A new icon appears after a later
        // Refresh or Initialize.
        CurrentInfo = info;
        if( m_iconObj != null) {
            Destroy(m_iconObj.gameObject);
            m_iconObj = null;
        }
    }

    public void IconTranslate(Transform to, Action onFinish, float zIndex) {

         m_onFinishTranslateIcon = onFinish;
        // The z offset grows by 5 per slot index, so with zIndex -10 the icon for index 3 sits at
        // z 5.
        EditCardIconSet iconSet = CreateIconSetS(new Vector3(0, 0, zIndex + m_index * 5), 1);
        iconSet.InitializeAsSimple(CurrentInfo);
        iconSet.transform.parent = this.transform;
        m_transObj = iconSet.gameObject;

        // iTween calls OnFinishTranslate by its name on this GameObject, so renaming that method
        // breaks the completion callback.
        iTween.MoveTo(m_transObj, iTween.Hash("x", to.position.x, "y", to.position.y, "time", TRANSLATE_ANIMATION_TIME, "oncomplete", "OnFinishTranslate", "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// This runs both when the tween completes and through StopTranslation.
    /// </summary>
    private void OnFinishTranslate() {

        if( m_transObj != null ) {
            Destroy(m_transObj);
        }

        if( m_onFinishTranslateIcon != null ) {
            m_onFinishTranslateIcon.Invoke();
        }
    }
}
