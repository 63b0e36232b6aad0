/*
 * Displays one deck card and the row of exceed-awake equip slots attached to it, and lets the
 * player tap, swipe or drag that row. An EditDeckExAwakeEquipIconController created on demand
 * holds the slots' current equipped card infos and skill data in parallel per-slot lists, while
 * the EditDeckExAwakeEquipContainer validates, receives and removes equips and refreshes costs and
 * dialogs. A tap opens the detach dialog, a mostly horizontal swipe pages the window, and a drag
 * lifts a ghost of the last equipped item that is unequipped when dropped anywhere but this cell.
 * Several public methods compare the card's saved exceedAwakeSkills with the controller's current
 * slots to produce detach data, material-box consumption, rollback lists and the adjusted cost.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EditDeckExAwakeEquipCell : EditDeckCellBase
{
    /// <summary>
    /// Floating icon shown while a slot is dragged, plus the equipped info it stands for; info
    /// stays null when the dragged slot only has skill data, and that null later selects the dummy
    /// info on removal.
    /// </summary>
    private class GhostData
    {
        public GameObject icon;

        public EditCardInfo info;

        public GhostData()
        {
        }
    }

    [SerializeField]
    private GameObject m_cover;

    /// <summary>
    /// Created lazily by InitNormalCard and destroyed by InitializeAsEmpty; the parameterless
    /// CreateExAwakeEquipIcon reads it without a null check, so it must exist before that is
    /// called.
    /// </summary>
    protected EditCardIconSetSmallWithParamAndAwake m_icon;

    private GhostData m_ghost;

    /// <summary>
    /// Created once on the first CreateExAwakeEquipIcon call and reused afterwards;
    /// EquipExAwakeInfos and EquipExAwakeSkills are indexed by the same slot numbers that the code
    /// below compares against CurrentInfo.exceedAwakeSkills.
    /// </summary>
    private EditDeckExAwakeEquipIconController m_editDeckExAwakeEquipIconController;

    /// <summary>
    /// Assigned by a direct cast in ConvertCacheContainer, so any other container type throws
    /// there.
    /// </summary>
    private EditDeckExAwakeEquipContainer m_editDeckExAwakeEquipContainer;

    /// <summary>
    /// Vertical lift of the ghost above the pointer, applied both when the ghost is placed and on
    /// every drag update.
    /// </summary>
    private readonly float DRAG_UP_ICON_Y = 40f;

    /// <summary>
    /// Depth of the ghost at creation; later moves keep the icon's current z, so this value
    /// persists for the whole drag.
    /// </summary>
    private readonly float DRAG_UP_ICON_Z = -100f;

    /// <summary>
    /// Press-time force drag needs the pointer within 30 units horizontally and more than 30 below
    /// the start; e.g. an offset of (10, -40) passes, (40, -40) does not.
    /// </summary>
    private readonly float FORCE_DRAG_RANGE_X = 30f;

    private readonly float FORCE_DRAG_UNDER_Y = -30f;

    /// <summary>
    /// A release counts as a slide when |dx| exceeds |dy| * 0.7; e.g. dx 20, dy 25 gives 20 &gt;
    /// 17.5, a slide, while dx 15 gives 15 &lt; 17.5, not a slide.
    /// </summary>
    private readonly float SLIDE_Y_RATE = 0.7f;

    /// <summary>
    /// Draws CurrentInfo, not the info argument, together with the slots' non-empty skills, so
    /// every caller gets the cell's current card and equip state.
    /// </summary>
    private void EditCardIconInitialize(EditCardInfo info, CardRefreshContext context)
    {
        m_icon.InitializeByEquipCell(CurrentInfo, context, GetNowExAwakeSkills().ToArray());
    }

    /// <summary>
    /// Disabling the BoxCollider as well as the icon keeps raycasts and presses from hitting a
    /// hidden cell.
    /// </summary>
    public override void SetForceHide(bool forceHide)
    {
        if (m_icon != null)
        {
            m_icon.gameObject.SetActive(!forceHide);
        }
        BoxCollider collider = GetComponent<BoxCollider>();
        if (collider != null)
        {
            collider.enabled = !forceHide;
        }
    }

    protected override void ConvertCacheContainer(EditDeckContainerBase containerBase)
    {
        m_editDeckExAwakeEquipContainer = (EditDeckExAwakeEquipContainer)containerBase;
    }

    /// <summary>
    /// Material-box exceed-awake cards only redraw the existing icon and keep CurrentInfo; any
    /// other info, including null, goes through InitNormalCard.
    /// </summary>
    public override void Initialize(EditCardInfo info, CardRefreshContext context = null)
    {
        m_cover.SetActive(false);
        if (info != null && info.isMaterialBoxCard && info.isExAwakeCard)
        {
            InitMaterialBoxCard(context);
        }
        else
        {
            InitNormalCard(info, context);
        }
    }

    public void Refresh(CardRefreshContext context)
    {
        if (m_icon == null || CurrentInfo == null)
        {
            return;
        }

        EditCardIconInitialize(CurrentInfo, context);
    }

    /// <summary>
    /// Does not change CurrentInfo and does not create an icon, so nothing is drawn if the cell had
    /// no icon yet.
    /// </summary>
    private void InitMaterialBoxCard(CardRefreshContext context)
    {
        DestroyGhost();

        if (m_icon == null || CurrentInfo == null)
        {
            return;
        }

        EditCardIconInitialize(CurrentInfo, context);
    }

    /// <summary>
    /// Null means an empty cell. CurrentInfo is set before drawing because EditCardIconInitialize
    /// and the image callback both read it.
    /// </summary>
    private void InitNormalCard(EditCardInfo info, CardRefreshContext context)
    {
        if (info == null)
        {
            InitializeAsEmpty();
            return;
        }

        SetButtonSoundActive(true);
        CurrentInfo = info;
        DestroyGhost();

        if (m_icon == null)
        {
            m_icon = CreateIconSetSPA(Vector3.zero, 1f);
        }

        // 不足してたらリクエストしてコールバックで再描画
        if (CurrentInfo.smallTex == null)
        {
            // The callback reads CurrentInfo when the image arrives, so a cell re-initialized in
            // the meantime draws its newer card.
            EL_Singleton<EditCardManager>.GetInstance().RequestImageSmall(new EditCardInfo[] { CurrentInfo }, () => 
            {
                EditCardIconInitialize(CurrentInfo, context);
                // Positioning waits for the callback so the icon moves together with its drawn
                // state; the (0, 5, -1) offset puts it slightly above and in front of the cell.
                m_icon.gameObject.transform.position = gameObject.transform.position + new Vector3(0f, 5f, -1f);
            });
        }
        else
        {
            EditCardIconInitialize(CurrentInfo, context);
            m_icon.gameObject.transform.position = gameObject.transform.position + new Vector3(0f, 5f, -1f);
        }

        // Equip icons are built right away, even while the card image is still loading.
        Transform exAwakePanel = m_icon.CardIconWithParam.ExAwakeIconRoot;
        CreateExAwakeEquipIcon(exAwakePanel);
    }

    /// <summary>
    /// Clears card, icon and ghost, and mutes the click sound so an empty slot gives no feedback.
    /// </summary>
    private void InitializeAsEmpty()
    {
        CurrentInfo = null;
        if (m_icon != null)
        {
            Destroy(m_icon.gameObject);
            m_icon = null;
        }
        DestroyGhost();
        SetButtonSoundActive(false);
    }

    /// <summary>
    /// Presses are ignored with no window, during a deck slide or inventory change, or when the
    /// EditCardManager refuses taps.
    /// </summary>
    private bool IsCanPress()
    {
        // キャンセル・保存中
        if(m_window == null || m_window.IsDeckSliding || m_window.IsInventoryChanging || !EL_Singleton<EditCardManager>.GetInstance().isAllowTap())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks run cheapest first: empty cell, active cover, then container validation; only after
    /// all pass is the controller changed.
    /// </summary>
    public override bool TryReceive(EditCardInfo info)
    {
        if (CurrentInfo == null)
        {// 空
            return false;
        }

        if(m_cover.activeSelf)
        {
            return false;
        }

        if (!m_editDeckExAwakeEquipContainer.CanSetTargetExAwakeCard(this, info))
        {
            return false;
        }

        // Index -1 is passed to the controller; a card it returns was pushed out of a slot and is
        // removed from the container without a deck refresh before the new one is received.
        EditCardInfo removedInfo = m_editDeckExAwakeEquipIconController.ChangeExAwakeEquipIconAndGetRemovedCardInfo(info, -1);
        if (removedInfo != null)
        {
            m_editDeckExAwakeEquipContainer.RemoveAwakeWihtoutRefreshDeck(removedInfo);
        }

        // The controller already holds the new icon at this point, whatever OnReceive returns.
        return m_editDeckExAwakeEquipContainer.OnReceive(this, info);
    }

    /// <summary>
    /// Hold time, 0.2, reported to the base class for treating a press as a drag.
    /// </summary>
    protected override float TimeToDrag()
    {
        return 0.2f;
    }

    protected override void OnPressRelease(Vector3 pos)
    {
        if (!IsCanPress())
        {
            return;
        }

        if (CurrentInfo == null)
        {// 空
            return;
        }

        DestroyGhost();

        // ToArray hands the dialog its own array of the current equipped infos.
        EditCardInfo[] equipInfos = m_editDeckExAwakeEquipIconController.EquipExAwakeInfos.ToArray();
        m_editDeckExAwakeEquipContainer.OpenExAwakeDetachDialog(CurrentInfo, equipInfos ,this);
    }

    /// <summary>
    /// Any release outside the cell ends a ghost; only a mostly horizontal movement also re-shows
    /// the icon and pages the window.
    /// </summary>
    protected override void OnPressReleaseOut(Vector3 pos)
    {
        DestroyGhost();

        if(IsInSlideArea(pos))
        {
            if (m_icon != null)
            {
                m_icon.gameObject.SetActive(true);
            }

            // 横スライド
            if(pos.x > m_startPos.x)
            {
                // 右
                m_window.OnButtonLeft();
            }
            else
            {
                // 左
                m_window.OnButtonRight();
            }
        }
    }

    protected override void OnPressing(Vector3 pos)
    {
        // A press that moves clearly downward starts a drag at once instead of waiting for
        // TimeToDrag.
        if(IsInDragArea(pos))
        {
            ForceDrag(pos);
        }
    }

    // ドラッグ中
    protected override void OnDragging(Vector3 pos)
    {
        if (m_ghost != null && m_ghost.icon != null)
        {
            // Keeps the ghost's own z so it stays at the depth it was given in CreateGhost.
            m_ghost.icon.transform.position = new Vector3(pos.x, pos.y + DRAG_UP_ICON_Y, m_ghost.icon.transform.position.z);
        }
    }

    // ドラッグ終了
    protected override void OnDragRelese(Vector3 pos)
    {
        // Pairs with DisableSoftwareReset in CreateGhost; it runs before anything else so every
        // drag end re-enables it.
        EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();

        // ドロップ先のオブジェクトのコンポーネント取得
        GameObject receiver = TryRaycast(pos);

        // Dropping back on this cell restores the icon; any other target, including none, counts
        // as unequipping the ghost's item.
        if (receiver == gameObject)
        {
            if (m_icon != null)
            {
                m_icon.gameObject.SetActive(true);
            }
        }
        else
        {
            // 解除したことにする
            if (m_ghost != null)
            {
                RemoveExAwake(this, m_ghost.info);
            }
        }

        DestroyGhost();
    }

    /// <summary>
    /// 現在装着されている奥義GUIとデータの整合性を持つ形で渡された情報で削除する
    /// 1枚目が削除されると、2枚目が前に詰められるため、ciInfoに2枚目を渡され、
    /// indexに0が渡されることに対し、無理やり1枚目と2枚目の装着GUIとデータを入れ替えて表示を整合がとれるようにする
    /// </summary>
    /// <param name="info">奥義情報(まだ装着されているかもしれない)</param>
    private void RemoveExAwake(EditDeckCellBase cell, EditCardInfo info, int index = -1)
    {
        // Clears the slot in the controller first; with the default index -1 the controller picks
        // the slot itself.
        m_editDeckExAwakeEquipIconController.ChangeExAwakeEquipIconAndGetRemovedCardInfo(null, index);
        EditCardInfo removedInfo = null;
        // Remove always gets a non-null info: the dummy for skill-only slots, else the manager's
        // card for info.cardID, falling back to the given info when the lookup returns null.
        if(info == null)
        {// 手持ちから装着で無いアイコンのものをドラッグ解除しても、info自体はnullになってくる
            removedInfo = GetRemoveExAwakeDummyInfo();
        }
        else
        {
            removedInfo = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfoByID(0L, info.cardID);
            if (removedInfo == null)
            {
                removedInfo = info;
            }
        }

        m_editDeckExAwakeEquipContainer.OnRemove(cell, removedInfo);
    }

    /// <summary>
    /// Reads the slot's info before RemoveExAwake clears it, substituting the dummy when the slot
    /// has skill data but no info.
    /// </summary>
    public void RemoveExAwakeByIndex(int index)
    {
        EditCardInfo info = m_editDeckExAwakeEquipIconController.GetExAwakeInfoByIndex(index);
        if (info == null)
        {// 手持ちから装着で無いアイコンのものをドラッグ解除しても、info自体はnullになってくる
            info = GetRemoveExAwakeDummyInfo();
        }
        RemoveExAwake(this ,info, index);
    }

    /// <summary>
    /// ダミーの構造体変数を返す 解除現場だけで使われるクローンクラスのため、
    /// 他で使用できない
    /// </summary>
    private EditCardInfo GetRemoveExAwakeDummyInfo()
    {
        // A blank card flagged as a material-box card, created only to give OnRemove a non-null
        // info.
        UserCardData data = new UserCardData();
        EditCardInfo info = new EditCardInfo(data);
        info.isMaterialBoxCard = true;
        info.Original.race = 4;
        return info;
    }

    private bool IsInSlideArea(Vector3 pos)
    {
        Vector3 dpos = pos - m_startPos;
        if (Mathf.Abs(dpos.x) > Mathf.Abs(dpos.y) * SLIDE_Y_RATE)
        {
            return true;
        }
        return false;
    }

    private bool IsInDragArea(Vector3 pos)
    {
        Vector3 dpos = pos - m_startPos;
        if ((dpos.y < FORCE_DRAG_UNDER_Y && Mathf.Abs(dpos.x) < FORCE_DRAG_RANGE_X))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Refuses when there is no controller or card, no non-empty equipped skill, or a slot count of
    /// zero or less.
    /// </summary>
    protected override bool OnTryDragStart(Vector3 pos)
    {
        if (m_editDeckExAwakeEquipIconController == null || CurrentInfo == null)
        {// 空
            return false;
        }

        if (m_editDeckExAwakeEquipIconController.GetNotEmptyEquipExAwakeSkills().Count <= 0 || CurrentInfo.exceedAwakeSkillSlotNum <= 0)
        {// 空
            return false;
        }

        // The ghost represents the last equipped slot found by reverse search; when that slot has
        // no info, the card id from its skill data is used to find an image instead.
        EditCardInfo targetInfo = m_editDeckExAwakeEquipIconController.GetReverseSearchFirstHitEquipExAwakeInfo();
        DestroyGhost();

        int cardId = 0;
        if (targetInfo == null)
        {
            cardId = m_editDeckExAwakeEquipIconController.GetReverseSearchFirstHitEquipExAwakeSkillCardId(CurrentInfo);
        }
        // cardId stays 0 whenever targetInfo is found, because it is only needed for the
        // skill-only case.
        CreateGhost(pos, targetInfo, cardId);

        // ダイアログが出てたら潰しちゃう
        m_editDeckExAwakeEquipContainer.ForceDialogClose();

        // Returns true even while the ghost image is still being requested.
        return true;
    }

    // ゴーストを作成してそれを控えておく
    private void CreateGhost(Vector3 pos, EditCardInfo info, int equipExAwakeCardId)
    {
        // The icon object exists immediately; only its content and m_ghost wait for a missing
        // image.
        EditCardIconSet icon = CreateIconSetS(new Vector3(0f, DRAG_UP_ICON_Y, DRAG_UP_ICON_Z), CardCellBase.DRAGGING_ICON_SCALE);
        bool isWaiting = false;
        // 不足してたらリクエストしてコールバックで再描画
        if (info != null && info.smallTex == null)
        {
            EL_Singleton<EditCardManager>.GetInstance().RequestImageSmall(new EditCardInfo[] { info }, () =>
            {
                InitGhost(pos, info, icon);
            });
            isWaiting = true;
        }
        else if (info == null)
        {
            EditCardManager ecMng = EL_Singleton<EditCardManager>.GetInstance();
            EditCardInfo allMatInfo = ecMng.SearchCardInfoFromMaterialBoxAll(equipExAwakeCardId);
            if (allMatInfo != null)
            {
                ecMng.RequestImageSmall(new EditCardInfo[] { allMatInfo }, () =>
                {
                    InitGhost(pos, info, icon, allMatInfo);
                });
                isWaiting = true;
            }
        }

        // Also covers a null info whose material-box lookup fails, giving a ghost with no card
        // drawn on it.
        if (!isWaiting)
        {
            InitGhost(pos, info, icon);
        }

        // ゴースト出しているときは、右上ボタンどころではない
        EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();
    }


    // アイコン GUI 初期化
    // subInfo が使われるときは、info が null である
    private void InitGhost(Vector3 pos, EditCardInfo info, EditCardIconSet icon, EditCardInfo subInfo = null)
    {
        if (icon == null)
        {
            return;
        }

        // subInfo only supplies the picture; m_ghost.info below still stores info, so a subInfo
        // ghost drops as a skill-only removal.
        if (info != null)
        {
            icon.InitializeAsSimple(info);
        }
        else if (subInfo != null)
        {
            icon.InitializeAsSimple(subInfo);
        }

        icon.SetCover(EditCardIconSet.CoverType.CardList_CoverSelecting);

        // Discards any earlier ghost, for example one from a previous drag whose image arrived
        // late.
        DestroyGhost();

        m_ghost = new GhostData();
        m_ghost.icon = icon.gameObject;
        m_ghost.icon.transform.position = new Vector3(pos.x, pos.y + DRAG_UP_ICON_Y, m_ghost.icon.transform.position.z);
        m_ghost.info = info;
    }

    /// <summary>
    /// Does nothing when there is no ghost, so callers invoke it freely before and after every drag
    /// step.
    /// </summary>
    private void DestroyGhost()
    {
        if (m_ghost != null)
        {
            if (m_ghost.icon != null)
            {
                Destroy(m_ghost.icon);
                m_ghost.icon = null;
            }

            m_ghost.info = null;
            m_ghost = null;
        }
    }

    /// <summary>
    /// 装着している奥義情報をともらうメソッド
    /// </summary>
    public List<SkillData> GetNowExAwakeSkills()
    {
        // Before the controller exists an empty list stands in, so EditCardIconInitialize can
        // still draw the card.
        if (m_editDeckExAwakeEquipIconController == null)
        {//空
            return new List<SkillData>();
        }

        return m_editDeckExAwakeEquipIconController.GetNotEmptyEquipExAwakeSkills();
    }

    /// <summary>
    /// 現在装着されている奥義情報を取得する
    /// </summary>
    public List<EditCardInfo> GetNowExAwakeInfos()
    {
        List<EditCardInfo> infos = new List<EditCardInfo>();

        if (m_editDeckExAwakeEquipIconController == null)
        {
            return infos;
        }

        // Returns whatever the controller's EquipExAwakeInfos yields rather than the local empty
        // list.
        return m_editDeckExAwakeEquipIconController.EquipExAwakeInfos;
    }

    /// <summary>
    /// 現在装着されている、片方のみの強化スキルが存在しないInfo情報を取得する
    /// </summary>
    public List<EditCardInfo> GetNotEmptyNowExAwakeInfos()
    {
        List<EditCardInfo> infos = new List<EditCardInfo>();
        if (m_editDeckExAwakeEquipIconController == null)
        {
            return infos;
        }

        return m_editDeckExAwakeEquipIconController.GetNotEmptyEquipExAwakeInfos();
    }

    /// <summary>
    /// 呼ばれるとき
    /// 武器奥義編集のが終わったとき
    /// キャンセルされたとき
    /// データの持つidともに保持する、というのはマテボに存在しない奥義もあるため
    /// </summary>
    public List<EditDeckExAwakeEquipContainer.DetachData> GetDetachData(out List<SkillData> newDetachList)
    {
        // For each slot below both the controller's slot count and the saved skill count, a saved
        // skill that the current slot no longer matches yields a DetachData with its skill id and
        // slot index, and the skill is also added to newDetachList.
        List<EditDeckExAwakeEquipContainer.DetachData> data = new List<EditDeckExAwakeEquipContainer.DetachData>();
        newDetachList = new List<SkillData>();
        SkillData[] awakeSkillDatas = CurrentInfo.exceedAwakeSkills;
        if (awakeSkillDatas == null || awakeSkillDatas.Length <= 0)
        {
            return data;
        }

        // Set once slot 0 is treated as changed; slot 1 then cannot keep its saved skill by plain
        // id match, only by matching what now sits in slot 0, because removing slot 0 shifts slot
        // 1 left.
        bool isEquipedFirstSlotObj = false;
        int equippedAwakeNum = awakeSkillDatas.Length;
        List<EditCardInfo> equipedExAwakeInfos = m_editDeckExAwakeEquipIconController.EquipExAwakeInfos;
        List<SkillData> equipedExAwakeSkills = m_editDeckExAwakeEquipIconController.EquipExAwakeSkills;
        for (int num = equipedExAwakeInfos.Count, i = 0; i < num; i++)
        {
            if (equippedAwakeNum <= i)
            {
                continue;
            }

            if (awakeSkillDatas[i] != null)
            {
                // Slot without a card info: it is kept when its skill data names the same card as
                // the saved skill; a mismatch in slot 0 sets the flag.
                if (equipedExAwakeInfos[i] == null)
                {
                    // 欠けている場合
                    if (equipedExAwakeSkills[i] != null)
                    {
                        if (IsSameExAwakeSkillCard(equipedExAwakeSkills[i], awakeSkillDatas[i]))
                        {
                            // 装着している奥義スキルのカードと前から装着しているスキルが合っているなら強化
                            continue;
                        }
                        else if (i == 0)
                        {
                            // カードが存在しない場合、スキル情報は左に寄るため装備枠が欠けているか判断する
                            isEquipedFirstSlotObj = true;
                        }
                    }
                    // 装着する奥義スキルのカードが無い、右の欄を装着する時、左に装着しているカードと前から装着しているカードが同じ
                    // というバグを救うための措置
                    else if (i == 1 && isEquipedFirstSlotObj != false && IsSameExAwakeSkillCard(equipedExAwakeInfos[0], equipedExAwakeSkills[0], awakeSkillDatas[i]))
                    {
                        continue;
                    }
                }
                else
                {
                    // 前から装着しているカードと今から装着するカードが同じなら強化
                    if (equipedExAwakeInfos[i].cardID == awakeSkillDatas[i].ExAwakeEquipCardId && (i != 1 || !isEquipedFirstSlotObj))
                    {
                        continue;
                    }

                    // 装着する奥義スキルのカードが無い、右の欄を装着する時、左に装着しているカードと前から装着しているカードが同じ
                    // というバグを救うための措置
                    if (i == 1 && isEquipedFirstSlotObj != false && IsSameExAwakeSkillCard(equipedExAwakeInfos[0], equipedExAwakeSkills[0], awakeSkillDatas[i]))
                    {
                        continue;
                    }

                    if (i == 0)
                    {
                        isEquipedFirstSlotObj = true;
                    }
                }

                EditDeckExAwakeEquipContainer.DetachData detachData = new EditDeckExAwakeEquipContainer.DetachData();
                detachData.awakeSkillId = awakeSkillDatas[i].id;
                detachData.awakeSlotIndex = i;
                data.Add(detachData);
                newDetachList.Add(awakeSkillDatas[i]);
            }
        }
        return data;
    }

    /// <summary>
    /// 新しく装着したもので且つ、マテボのスロットを消費するもののにたいし、
    /// cardIdを構造体で返して、外部で計算させる。
    /// </summary>
    public List<EditDeckExAwakeEquipContainer.MaterialBoxData> GetMaterialBoxData(out List<EditCardInfo> newEquipList)
    {
        // For each filled slot that differs from the saved skill at that index, counts one use of
        // its material-box card; repeated card ids share one entry whose count is incremented
        // again, and each counted info goes to newEquipList.
        List<EditDeckExAwakeEquipContainer.MaterialBoxData> infos = new List<EditDeckExAwakeEquipContainer.MaterialBoxData>();
        newEquipList = new List<EditCardInfo>();
        if (m_editDeckExAwakeEquipIconController == null)
        {
            return infos;
        }
        bool isEquipedFirstSlotObj = false;
        List<EditCardInfo> equipedInfo = m_editDeckExAwakeEquipIconController.EquipExAwakeInfos;
        for (int i = 0, num = equipedInfo.Count; i < num; i++)
        {
            if (equipedInfo[i] == null)
            {
                continue;
            }

            // Slots beyond the saved skill count, or a card with no saved skills, are always
            // counted as new.
            SkillData[] awakeSkillDatas = CurrentInfo.exceedAwakeSkills;
            if (awakeSkillDatas != null && i < awakeSkillDatas.Length)
            {
                // 前から装着しているカードと今から装着するカードが同じなら強化
                if (awakeSkillDatas[i].ExAwakeEquipCardId > 0 && awakeSkillDatas[i].ExAwakeEquipCardId == equipedInfo[i].cardID && (i != 1 || !isEquipedFirstSlotObj))
                {
                    continue;
                }
            }

            int j;
            // Mirror of the shift handling in GetDetachData: slot 0's card is not counted as new
            // when it equals the saved card of slot 1, since it only moved left.
            if (i == 0)
            {
                isEquipedFirstSlotObj = true;
                j = i + 1;
                if (j < num && awakeSkillDatas != null && j < awakeSkillDatas.Length)
                {
                    // 装着する奥義スキルのカードが無い、右の欄を装着する時、左に装着しているカードと前から装着しているカードが同じ
                    // というバグを救うための措置
                    if (awakeSkillDatas[j].ExAwakeEquipCardId > 0 && awakeSkillDatas[j].ExAwakeEquipCardId == equipedInfo[i].cardID)
                    {
                        continue;
                    }
                }
            }

            // まず既存のカードとの検証
            bool isAdd = false;
            for (int s = infos.Count, k = 0; k < s; k++)
            {
                if (infos[k].materialBoxCardId == equipedInfo[i].cardID)
                {
                    infos[k].materialBoxCardCount++;
                    isAdd = true;
                    newEquipList.Add(equipedInfo[i]);
                    break;
                }
            }

            // 該当カードが無かったため、データ追加
            if (!isAdd)
            {
                EditDeckExAwakeEquipContainer.MaterialBoxData data = new EditDeckExAwakeEquipContainer.MaterialBoxData();
                data.materialBoxCardId = equipedInfo[i].cardID;
                data.materialBoxCardCount++;
                // The hold count comes from the first info seen for that card id.
                data.materialBoxCardHoldCount = equipedInfo[i].materiaCardHoldCount;
                infos.Add(data);
                newEquipList.Add(equipedInfo[i]);
            }
        }
        return infos;
    }

    /// <summary>
    /// データ保存完了後に行う
    /// 武器奥義編集のが終わったとき
    /// キャンセルされたとき
    /// </summary>
    public List<int> GetAfterEquippedAwakeSkillIdlist()
    {
        // Ids of the non-null current skills in slot order; empty slots are dropped, so later ids
        // move forward.
        List<int> result = new List<int>();

        List<SkillData> equipedExAwakeSkills = m_editDeckExAwakeEquipIconController.EquipExAwakeSkills;
        for (int num = equipedExAwakeSkills.Count, i = 0; i < num; i++)
        {
            if (equipedExAwakeSkills[i] == null)
            {
                continue;
            }
            result.Add(equipedExAwakeSkills[i].id);
        }
        
        return result;
    }

    public void SetActiveCover(bool isActive)
    {
        // Hiding waits one frame inside the coroutine; showing runs synchronously, because
        // StartCoroutine executes up to the first yield immediately.
        StartCoroutine(_SetActiveCover(isActive));
    }

    public IEnumerator _SetActiveCover(bool isActive)
    {
        if (isActive == false)
        {
            yield return null;
        }

        m_cover.SetActive(isActive);
    }

    /// <summary>
    /// パネル位置変更時に呼ばれるメソッド
    /// </summary>
    public void CreateExAwakeEquipIcon()
    {
        Transform exAwakePanel = m_icon.CardIconWithParam.ExAwakeIconRoot;
        CreateExAwakeEquipIcon(exAwakePanel);
    }
    
    /// <summary>
    /// The controller is built once under the first parent given; later calls reuse it and ignore
    /// parent, only restarting the icon coroutine.
    /// </summary>
    public void CreateExAwakeEquipIcon(Transform parent)
    {
        if (m_editDeckExAwakeEquipIconController == null)
        {
            m_editDeckExAwakeEquipIconController = EditDeckExAwakeEquipIconController.CreateEditDeckExAwakeEquipIconController();
            m_editDeckExAwakeEquipIconController.Initialize(parent);
        }
        
        StartCoroutine(WaitInventoryChangeCreateExAwakeEquipIcon());
    }
    
    /// <summary>
    /// Waits at least one frame, then keeps waiting while the manager's box type is not the
    /// material box or the window is changing inventory.
    /// </summary>
    private IEnumerator WaitInventoryChangeCreateExAwakeEquipIcon()
    {
        yield return null;

        EditCardManager editCardMng = EL_Singleton<EditCardManager>.GetInstance();
        while (editCardMng.NowCardBoxType != EditCardInventory.CardBoxType.CardBoxTypeMATERIAL 
            || m_window.IsInventoryChanging)
        {
            yield return null;
        }

        // The controller is shown only for a filled cell, then the container's cost label and
        // state are refreshed to match the new icons.
        bool isDraw = !IsEmpty;
        m_editDeckExAwakeEquipIconController.CreateExAwakeEquipIcon(CurrentInfo);
        m_editDeckExAwakeEquipIconController.gameObject.SetActive(isDraw);
        m_editDeckExAwakeEquipContainer.RefreshCostLabelText(m_editDeckExAwakeEquipContainer.IsOverCostLimit());
        m_editDeckExAwakeEquipContainer.Refresh();
    }

    /// <summary>
    /// False for an empty cell, a missing controller, or when the controller reports its infos
    /// invalid.
    /// </summary>
    private bool ValidEquipExAwakeInfos()
    {
        if (CurrentInfo == null)
        {//　空
            return false;
        }

        if (m_editDeckExAwakeEquipIconController == null || !m_editDeckExAwakeEquipIconController.ValidEquipExAwakeInfos())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 「と」ではなく「を」
    /// 編集画面から離れるときマテボに戻さないといけないカードInfo
    /// つまり、武器奥義編集で武器から奥義をはずしたら
    /// 奥義を装着し直すまではだめな場合がある。
    /// 他にも
    /// ソフトリセットで戻った
    /// ホームへ戻った など
    /// そのようなときに、マテボに奥義をはずした状態の武器カードが戻らないようにする。
    /// </summary>
    public List<EditCardInfo> GetRollBackAddedAwakeCardList()
    {
        // Returns the current equipped infos that match no saved skill, i.e. equips added in this
        // edit; null when the state is not valid.
        if (!ValidEquipExAwakeInfos())
        {// 空
            return null;
        }


        EditCardManager editCardMn = EL_Singleton<EditCardManager>.GetInstance();
        List<EditCardInfo> editCardInfos = new List<EditCardInfo>();
        List<EditCardInfo> equipExAwakeInfos = m_editDeckExAwakeEquipIconController.EquipExAwakeInfos;
        SkillData[] muskill = CurrentInfo.exceedAwakeSkills;

        // With no saved skills every non-null current info counts as added.
        if (muskill == null)
        {
            for (int i = 0; i < equipExAwakeInfos.Count; i++)
            {
                EditCardInfo info = equipExAwakeInfos[i];
                if (info != null)
                {
                    editCardInfos.Add(info);
                }
            }
            return editCardInfos;
        }

        // Holds the saved slot matched by the previous current slot so the next current slot
        // cannot match it again; e.g. saved [A, A] with current [A, A] pairs 0 with 0 and 1 with
        // 1, so nothing is returned.
        int index = -1;

        for (int j = 0; j < equipExAwakeInfos.Count; j++)
        {
            // Current slots beyond the saved count cannot match anything and are added directly
            // when filled.
            if (j >= muskill.Length && equipExAwakeInfos[j] != null)
            {
                editCardInfos.Add(equipExAwakeInfos[j]);
            }
            else
            {
                bool success = false;
                for (int i = 0; i < muskill.Length; i++)
                {
                    if (i == index)
                    {// 退避
                        continue;
                    }
                    if (editCardMn.CheckHasAwake(equipExAwakeInfos[j], muskill[i]))
                    {// 退避開始
                        index = i;
                        success = true; ;
                        break;
                    }
                }
                if (!success && equipExAwakeInfos[j] != null)
                {
                    editCardInfos.Add(equipExAwakeInfos[j]);
                }
            }
        }

        return editCardInfos;
    }

    /// <summary>
    /// 「を」ではなく「と」
    /// 編集画面から離れるときマテボに戻さないといけないスキルデータの持つCardIdたち
    /// つまり、武器奥義編集で武器から奥義をはずしたら
    /// 奥義を装着し直すまではだめな場合がある。
    /// 他にも
    /// ソフトリセットで戻った
    /// ホームへ戻った など
    /// そのようなときに、マテボに奥義をはずした状態の武器カードが戻らないようにする。
    /// </summary>
    public List<EditCardInfo> GetRollBackRemovedAwakeCardList()
    {
        // Reverse of GetRollBackAddedAwakeCardList: saved skills that no current slot matches are
        // turned into card infos through the manager, dropping null lookups; null when invalid or
        // when nothing was saved.
        if (!ValidEquipExAwakeInfos())
        {
            return null;
        }

        EditCardManager editCardMng = EL_Singleton<EditCardManager>.GetInstance();
        List<EditCardInfo> equipExAwakeInfos = m_editDeckExAwakeEquipIconController.EquipExAwakeInfos;
        List<SkillData> equipExAwakeSkills = m_editDeckExAwakeEquipIconController.EquipExAwakeSkills;
        SkillData[] muskill = CurrentInfo.exceedAwakeSkills;
        if (muskill == null || muskill.Length == 0)
        {//　空
            return null;
        }

        // 今まで装着されていた奥義スキル情報の中で、
        // GetRollBackAddedAwakeCardListに無いものをここで防御
        List<SkillData> skillDataList = new List<SkillData>();
        int index = -1;

        for (int i = 0; i < muskill.Length; i++)
        {
            // Saved skills beyond the current slot count have no counterpart and are collected
            // directly.
            if (i >= equipExAwakeInfos.Count && muskill[i] != null)
            {
                skillDataList.Add(muskill[i]);
            }
            else
            {
                bool isHit = false;
                for (int j = 0; j < equipExAwakeInfos.Count; j++)
                {
                    if (j == index)
                    {// 退避
                        continue;
                    }

                    if (editCardMng.CheckHasAwake(equipExAwakeInfos[j], muskill[i]))
                    {// 退避開始
                        index = j;
                        isHit = true;
                        break;
                    }
                    // 削除したあと、再保存する際に、この場所に装着下はずではなく、この場所に装着なのでソートが必要
                    // index で分かれているのでここでやる
                    if (equipExAwakeInfos[j] == null && muskill[i] != null && equipExAwakeSkills != null &&
                        j < equipExAwakeSkills.Count && equipExAwakeSkills[j] != null
                        && IsSameExAwakeSkillCard(equipExAwakeSkills[j], muskill[i]))
                    {// ソート開始
                        index = j;
                        isHit = true;
                    }
                }
                if (!isHit)
                {
                    skillDataList.Add(muskill[i]);
                }
            }
        }

        List<EditCardInfo> editCardInfos = new List<EditCardInfo>();
        if (skillDataList != null && skillDataList.Count > 0)
        {
            for (int i = 0; i < skillDataList.Count; i++)
            {
                EditCardInfo info = editCardMng.GetExAwakeCardInfoBySkillData(skillDataList[i]);
                if (info != null)
                {
                    editCardInfos.Add(info);
                }
            }
        }

        return editCardInfos;
    }

    /// <summary>
    /// CIから呼び出すときとSIから直接呼びだすときで判別条件が異なるため、
    /// オーバーロードしました
    /// </summary>
    private bool IsSameExAwakeSkillCard(SkillData equipedExAwakeSkill, SkillData exceedAwakeSkill)
    {
        // Compares by card name when the saved skill has one, otherwise by equip card id; e.g.
        // empty names and ids 5 and 5 give true, while names differing but ids equal give false.
        if (equipedExAwakeSkill == null || exceedAwakeSkill == null)
        {//空
            return false;
        }

        if (!string.IsNullOrEmpty(exceedAwakeSkill.ExAwakeEquipCardName))
        {
            if (equipedExAwakeSkill.ExAwakeEquipCardName == exceedAwakeSkill.ExAwakeEquipCardName)
            {
                return true;
            }
        }
        else if (equipedExAwakeSkill.ExAwakeEquipCardId == exceedAwakeSkill.ExAwakeEquipCardId)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// CIから呼び出すときとSIから直接呼びだすときで判別条件が異なるため、
    /// オーバーロードしました
    /// equipExAwakeInfo は CIを呼び出すときに、局所的にしかEquipExAwakeInfosが更新されていないので、equipedExAwakeSkill情報がある
    /// </summary>
    private bool IsSameExAwakeSkillCard(EditCardInfo equipExAwakeInfo, SkillData equipedExAwakeSkill, SkillData exceedAwakeSkill)
    {
        // A present card info decides by its cardID alone; only a missing info falls back to
        // comparing the slot's skill data.
        if (exceedAwakeSkill == null)
        {//空
            return false;
        }

        if (equipExAwakeInfo != null)
        {
            return equipExAwakeInfo.cardID == exceedAwakeSkill.ExAwakeEquipCardId;
        }
        else
        {
            return IsSameExAwakeSkillCard(equipedExAwakeSkill, exceedAwakeSkill);
        }
    }

    /// <summary>
    /// GUIのボール配置を左に寄せ、<see cref="m_editDeckExAwakeEquipIconController"/> の infosを再計算する
    /// キャンセル用の処理
    /// </summary>
    public void ExAwakeBallDoLeftJustifiy()
    {
        // Text and submit state are refreshed after the controller re-packs, so they reflect the
        // left-justified slots.
        m_editDeckExAwakeEquipIconController.DoLeftJustifiy();
        m_editDeckExAwakeEquipContainer.SetRequireMoneyText();
        m_editDeckExAwakeEquipContainer.RefreshSubmitButtonAndIsEdit();
    }

    /// <summary>
    /// opendilaogしたときは、装着数が0でもinventoryのは0にしない。
    /// 保存すると、0になる。
    /// 保存そしないで閉じたら、openDialogじの数に戻す
    /// どうしても✔マークを改変してしまうので、使い方に注意
    /// </summary>
    public void ResetInfosSelectCount()
    {
        // キャンセルボタン押下する際に　「奥義スキルデータ→カードIDを参照して、セレクト数を減らし、その後左による順番の並び替え」で動きは終了する。
        // カードIDを参照した場合、各IDで枚数が合わなく、saveしたあとに挙動が異なる
        if (m_editDeckExAwakeEquipIconController != null)
        {
            // No-op before the controller exists.
            m_editDeckExAwakeEquipIconController.ResetInfosSelectCount();
        }
    }

    /// <summary>
    /// 外した奥義の分の追加コストを差し引いたカードコストを返す
    /// </summary>
    public int GetRequireMoneyTotalCardCost(List<SkillData> newDetachList)
    {
        // Starts from the card's full cost and subtracts each detached skill's equip add cost;
        // e.g. cost 30 with two detached skills adding 5 each gives 20. Null entries are skipped.
        int totalCost = CurrentInfo.cost;
        for (int num = newDetachList.Count, i = 0; i < num; i++)
        {
            SkillData data = newDetachList[i];
            if (data != null)
            {
                int uselessCost = AwakeSkillUtils.GetExAwakeEquipAddCost(data);
                totalCost -= uselessCost;
            }
        }
        return totalCost;
    }

    private void SetButtonSoundActive(bool isActive)
    {
        // Only filled cells play a click sound.
        EX2D_Button exButton = GetComponent<EX2D_Button>();
        if(exButton != null)
        {
            exButton.UseClickSound = isActive;
        }
    }

    /// <summary>
    /// 新しく追加したものが存在できないものの場合、nullが帰ってくるので、保存を防止させる
    /// </summary>
    public EditCardInfo GetEditedExceedAwakeSkillEquipCardInfo(EditCardInfo[] infos, int skillCardId)
    {
        // Only entries whose id equals CurrentInfo.id are considered; the first such entry is
        // returned when the controller accepts skillCardId, otherwise the result is null.
        for (int j = infos.Length, i = 0; i < j; i++)
        {
            if (infos[i].id != CurrentInfo.id)
            {
                continue;
            }
            if (m_editDeckExAwakeEquipIconController.CheckEditedExceedAwakeSkillEquipCardInfo(CurrentInfo, skillCardId))
            {
                return infos[i];
            }
        }
        return null;
    }
}
