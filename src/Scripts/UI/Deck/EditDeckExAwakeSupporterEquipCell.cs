/*
 * Holds one ex-awake supporter card in a deck-editing cell, shows its large icon and awake-equip
 * icon, and lets the user tap it for a description dialog or drag it out. Drops come in through
 * TryReceive and go to the container: supporter cards are passed to SetExAwakeSupporter, and other
 * cards are received into this cell. A cell can also be claimed by an owner cell through
 * ShareSupporterCellOn, which disables its button and adds it to the owner's list; emptying the
 * owner unlinks and empties every listed cell. Three SelectCountKeep snapshots record selectCount
 * values so ApplyKeepSelectCountAll can write them back later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EditDeckExAwakeSupporterEquipCell : EditDeckCellBase
{
  [SerializeField]
  private Transform m_awakeIconRoot;
  [SerializeField]
  private exSprite m_cardNullBody;
  [SerializeField]
  private EX2D_Button m_button;
  [SerializeField]
  private BoxCollider m_buttonCollider;
  private EditDeckExAwakeSupporterEquipContainer m_deckExAwakeSupporterEquipContainer;
  private EditDeckExAwakeEquipIconController m_editDeckExAwakeEquipIconController;
  /// <summary>
  /// Cells this cell has claimed as shared cells. A non-empty list makes IsEquipExAwakeSupporter
  /// true, and only InitializeAsEmpty clears it.
  /// </summary>
  private List<EditDeckExAwakeSupporterEquipCell> m_exAwakeSupporterRelatedShareSupporterCells = new List<EditDeckExAwakeSupporterEquipCell>();
  /// <summary>
  /// Set by ShareSupporterCellOn. TryReceive removes through this owner when this cell is empty but
  /// still in use.
  /// </summary>
  private EditDeckExAwakeSupporterEquipCell m_ShareSupporterOwnerCell;
  private GameObject m_ghost;
  /// <summary>
  /// Becomes true after a non-null Initialize or after ShareSupporterCellOn, and false when the
  /// cell is emptied or unlinked.
  /// </summary>
  private bool m_isUse;
  private Vector3 m_defaultLocalPos = Vector3.zero;
  /// <summary>
  /// nowKeep tracks the info from the latest Initialize, beforeKeep the info it replaced, and
  /// longKeep whatever SetLongKeepInfo was given.
  /// </summary>
  private EditDeckExAwakeSupporterEquipCell.SelectCountKeep m_nowKeep = new EditDeckExAwakeSupporterEquipCell.SelectCountKeep();
  private EditDeckExAwakeSupporterEquipCell.SelectCountKeep m_beforeKeep = new EditDeckExAwakeSupporterEquipCell.SelectCountKeep();
  private EditDeckExAwakeSupporterEquipCell.SelectCountKeep m_longKeep = new EditDeckExAwakeSupporterEquipCell.SelectCountKeep();
  private EditCardInfo m_dummyInfo;
  /// <summary>
  /// Placeholder card with a single awake skill slot. It draws the equip icon while the cell is
  /// empty.
  /// </summary>
  private UserCardData m_dummyData = new UserCardData() { exceedAwakeSkillSlotNum = 1, attack = (XorInt) 0, health = (XorInt) 0, AwakeSkills = new SkillData[1] { new SkillData() { type = 71 } } };
  /// <summary>
  /// A press turns into a forced drag once the pointer moves more than 30 units below its start
  /// point.
  /// </summary>
  private readonly float FORCE_DRAG_UNDER_Y = -30f;

  public bool IsEquipExAwakeSupporter
  {
    get
    {
      return this.m_exAwakeSupporterRelatedShareSupporterCells.Count > 0;
    }
  }

  public float CardNullBodywidth
  {
    get
    {
      return this.m_cardNullBody.width;
    }
  }

  private void Awake()
  {
    this.m_dummyInfo = new EditCardInfo(this.m_dummyData);
  }

  protected override void ConvertCacheContainer(EditDeckContainerBase containerBase)
  {
    this.m_deckExAwakeSupporterEquipContainer = (EditDeckExAwakeSupporterEquipContainer) containerBase;
  }

  public override void Initialize(EditCardInfo info, CardRefreshContext context = null)
  {
    // The cell is unlinked from any owner first. UpdateSelectCountKeep must run before the
    // CurrentInfo reads below, because it is what assigns CurrentInfo.
    this.ShareSupporterCellOff();
    this.UpdateSelectCountKeep(info);
    if (info == null)
    {
      this.InitializeAsEmpty();
    }
    else
    {
      this.SetButtonSoundActive(true);
      // The large icon is created once and then reused on later calls.
      if (this.IsntMatchCurrentIcon())
      {
        this.dii = this.CreateIconSetL(new Vector3(0.0f, 0.0f, -1f), 1f);
        this.dii.transform.parent = this.transform;
      }
      // Large icon sets use InitializeHideStatus. Any other icon type gets the general Initialize
      // with the context.
      if (this.dii is EditCardIconSetLarge)
      {
        EditCardIconSetLarge cii = (EditCardIconSetLarge) this.dii;
        cii.InitializeHideStatus(this.CurrentInfo);
        cii.SetCharaIconLocalScale(Vector3.one);
      }
      else
        this.dii.Initialize(this.CurrentInfo, context);
      this.dii.transform.localScale = Vector3.one;
      // Removes any ghost left over from a drag that never finished.
      this.DestroyGhost();
      this.CreateExAwakeEquipIcon(this.CurrentInfo);
      this.m_isUse = true;
    }
  }

  private void InitializeAsEmpty()
  {
    if ((UnityEngine.Object) this.dii != (UnityEngine.Object) null)
    {
      UnityEngine.Object.Destroy((UnityEngine.Object) this.dii.gameObject);
      this.dii = null;
    }
    this.DestroyGhost();
    this.CreateExAwakeEquipIcon(this.m_dummyInfo);
    // Each claimed cell is unlinked and emptied. HideAndCleanUp runs once per claimed cell, so it
    // does not run at all when the list is empty.
    int count = this.m_exAwakeSupporterRelatedShareSupporterCells.Count;
    for (int index = 0; index < count; ++index)
    {
      this.m_exAwakeSupporterRelatedShareSupporterCells[index].ShareSupporterCellOff();
      this.m_exAwakeSupporterRelatedShareSupporterCells[index].Initialize((EditCardInfo) null, (CardRefreshContext) null);
      this.m_deckExAwakeSupporterEquipContainer.HideAndCleanUp();
    }
    this.m_exAwakeSupporterRelatedShareSupporterCells.Clear();
    this.m_isUse = false;
    this.SetButtonSoundActive(false);
  }

  private bool IsntMatchCurrentIcon()
  {
    if ((UnityEngine.Object) this.dii == (UnityEngine.Object) null)
      return true;
    else
      return false;
  }

  private void DestroyGhost()
  {
    if (!((UnityEngine.Object) this.m_ghost != (UnityEngine.Object) null))
      return;
    UnityEngine.Object.Destroy((UnityEngine.Object) this.m_ghost);
    this.m_ghost = (GameObject) null;
  }

  private void SetExAwakeSupporterCellPos()
  {
    Vector3 localPosition1 = this.transform.localPosition;
    // The cell moves 55 to the right of its stored default x, while the null body and icon root
    // get local x -55. With an unscaled cell, those two stay where they sat at the default
    // position.
    localPosition1.x = this.m_defaultLocalPos.x + 55f;
    this.transform.localPosition = localPosition1;
    Vector3 localPosition2 = this.m_cardNullBody.transform.localPosition;
    localPosition2.x = -55f;
    this.m_cardNullBody.transform.localPosition = localPosition2;
    Vector3 localPosition3 = this.m_awakeIconRoot.transform.localPosition;
    localPosition3.x = -55f;
    this.m_awakeIconRoot.transform.localPosition = localPosition3;
  }

  private void SetDefaultLocalPos()
  {
    // Undoes SetExAwakeSupporterCellPos by returning the cell to its default and the body and icon
    // root to x 0.
    this.transform.localPosition = this.m_defaultLocalPos;
    Vector3 localPosition1 = this.m_cardNullBody.transform.localPosition;
    localPosition1.x = 0.0f;
    this.m_cardNullBody.transform.localPosition = localPosition1;
    Vector3 localPosition2 = this.m_awakeIconRoot.transform.localPosition;
    localPosition2.x = 0.0f;
    this.m_awakeIconRoot.transform.localPosition = localPosition2;
  }

  public override bool TryReceive(EditCardInfo info)
  {
    // Drops are refused while the container is loading assets.
    if (this.m_deckExAwakeSupporterEquipContainer.IsAssetLoad)
      return false;
    // IsSwitchModel is set before the removal below, so OnRemoveImpl sees the incoming card's
    // supporter state.
    this.m_deckExAwakeSupporterEquipContainer.IsSwitchModel = info.HasExAwakeSupporter();
    // A filled cell removes its own card. An empty cell that is in use was claimed by an owner, so
    // the removal goes through that owner.
    if (!this.IsEmpty)
      this.m_deckExAwakeSupporterEquipContainer.OnRemoveImpl(this, (CardRefreshContext) null);
    else if (this.m_isUse)
      this.m_deckExAwakeSupporterEquipContainer.OnRemoveImpl(this.m_ShareSupporterOwnerCell, (CardRefreshContext) null);
    // Supporter cards are handed to the container whole and count as accepted without calling
    // OnReceive.
    if (info.HasExAwakeSupporter())
    {
      this.m_deckExAwakeSupporterEquipContainer.SetExAwakeSupporter(info);
      return true;
    }
    this.ChangeExAwakeEquipIcon(info);
    return this.m_deckExAwakeSupporterEquipContainer.OnReceive((EditDeckCellBase) this, info);
  }

  protected override void OnPressing(Vector3 pos)
  {
    if (!this.IsInDragArea(pos))
      return;
    this.ForceDrag(pos);
  }

  private bool IsInDragArea(Vector3 pos)
  {
    // For example, a press starting at y 100 and now at y 60 gives a delta of -40, which is below
    // -30, so it drags. At y 80 the delta is -20, so it does not.
    if ((double) (pos - this.m_startPos).y >= (double) this.FORCE_DRAG_UNDER_Y)
      return false;
    else
      return true;
  }

  protected override void OnPressRelease(Vector3 pos)
  {
    if (this.IsEmpty)
      return;
    this.DestroyGhost();
    // Releasing a tap on a filled cell opens the direct description dialog for its card.
    this.m_window.ShowDirectExAwakeDescriptionDialog(this.CurrentInfo, (System.Action) null, true);
  }

  protected override void OnDragRelese(Vector3 pos)
  {
    if ((UnityEngine.Object) this.m_ghost != (UnityEngine.Object) null)
    {
      UnityEngine.Object.Destroy((UnityEngine.Object) this.m_ghost);
      this.m_ghost = (GameObject) null;
    }
    // Turns back on the software reset that OnTryDragStart turned off.
    EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();
    // Dropping back onto this cell shows the hidden icon again. Dropping anywhere else removes the
    // card with IsSwitchModel cleared.
    if (this.TryRaycast(pos) == this.gameObject)
    {
      if (!((UnityEngine.Object) this.dii != (UnityEngine.Object) null))
        return;
      this.dii.gameObject.SetActive(true);
    }
    else
    {
      this.m_deckExAwakeSupporterEquipContainer.IsSwitchModel = false;
      this.m_deckExAwakeSupporterEquipContainer.OnRemove((EditDeckCellBase) this, (EditCardInfo) null);
    }
  }

  protected override bool OnTryDragStart(Vector3 pos)
  {
    if (this.IsEmpty)
      return false;
    // Dragging is blocked while the card manager does not allow taps.
    if (!EL_Singleton<EditCardManager>.GetInstance().isAllowTap())
      return false;
    this.m_window.CloseDirectExAwakeDescriptionDialog();
    EditCardIconSetLarge editCardIconSetLarge = this.CreateIconSetL(new Vector3(0.0f, 0.0f, -40f), CardCellBase.DRAGGING_ICON_SCALE);
    editCardIconSetLarge.InitializeHideStatus(this.CurrentInfo);
    editCardIconSetLarge.transform.localScale = Vector3.one;
    editCardIconSetLarge.ShowSwipeGuide(true);
    this.m_ghost = editCardIconSetLarge.gameObject;
    // The in-cell icon stays hidden during the drag, and only a drop back onto this cell shows it
    // again.
    if ((UnityEngine.Object) this.dii != (UnityEngine.Object) null)
      this.dii.gameObject.SetActive(false);
    EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();
    return true;
  }

  public void ShareSupporterCellOn(EditDeckExAwakeSupporterEquipCell exAwakeSupporterCell)
  {
    this.m_isUse = true;
    this.m_ShareSupporterOwnerCell = exAwakeSupporterCell;
    this.m_ShareSupporterOwnerCell.AddExAwakeSupporterRelatedBlackCoverCells(this);
    // Disabling both the button and its collider keeps a claimed cell from being pressed or
    // dragged.
    this.m_button.ButtonEnable = false;
    this.m_buttonCollider.enabled = false;
  }

  public void ShareSupporterCellOff()
  {
    this.m_isUse = false;
    // This does not remove the cell from the owner's list; that list is cleared only when the
    // owner is emptied.
    this.m_ShareSupporterOwnerCell = (EditDeckExAwakeSupporterEquipCell) null;
    this.m_button.ButtonEnable = true;
    this.m_buttonCollider.enabled = true;
  }

  public void AddExAwakeSupporterRelatedBlackCoverCells(EditDeckExAwakeSupporterEquipCell cell)
  {
    this.m_exAwakeSupporterRelatedShareSupporterCells.Add(cell);
  }

  public void SetdefaultLocalPos(Vector3 pos)
  {
    // This is the base position that the two layout methods offset from or restore to.
    this.m_defaultLocalPos = pos;
  }

  private void SetButtonSoundActive(bool isActive)
  {
    // Click sound is toggled only when an EX2D_Button sits on this same object; otherwise nothing
    // changes.
    EX2D_Button component = this.GetComponent<EX2D_Button>();
    if (!((UnityEngine.Object) component != (UnityEngine.Object) null))
      return;
    component.UseClickSound = isActive;
  }

  public void ReplaceCurrentInfo()
  {
    // Rebinds the current info and all three snapshots to the manager's instance with the same
    // card ID. A null info, or one with no match, is kept as it was.
    this.CurrentInfo = this.SearchCardInfo(this.CurrentInfo);
    this.m_nowKeep.info = this.SearchCardInfo(this.m_nowKeep.info);
    this.m_beforeKeep.info = this.SearchCardInfo(this.m_beforeKeep.info);
    this.m_longKeep.info = this.SearchCardInfo(this.m_longKeep.info);
  }

  private EditCardInfo SearchCardInfo(EditCardInfo info)
  {
    if (info != null)
    {
      long index = 0;
      EditCardInfo cardInfoById = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfoByID(index, info.cardID);
      if (cardInfoById != null)
        return cardInfoById;
    }
    return info;
  }

  private void UpdateSelectCountKeep(EditCardInfo info)
  {
    // Example: the cell holds A with selectCount 2 and Initialize receives B with 1. Then
    // beforeKeep becomes A,2 and nowKeep becomes B,1, and if longKeep holds B its count becomes 1.
    // With null info, the previous card A is the one compared.
    this.m_beforeKeep.info = this.CurrentInfo;
    if (this.m_beforeKeep.info != null)
      this.m_beforeKeep.selectCount = this.m_beforeKeep.info.selectCount;
    this.CurrentInfo = info;
    this.m_nowKeep.info = info;
    if (this.m_nowKeep.info != null)
      this.m_nowKeep.selectCount = this.m_nowKeep.info.selectCount;
    EditCardInfo updateTarget = info ?? this.m_beforeKeep.info;
    if (updateTarget != null && this.m_longKeep.info != null && this.m_longKeep.info.cardID == updateTarget.cardID)
      this.m_longKeep.selectCount = updateTarget.selectCount;
  }

  public void SetLongKeepInfo(EditCardInfo info)
  {
    this.m_longKeep.info = info;
    // The count is reset to 0 first, so a null info leaves the snapshot at 0.
    this.m_longKeep.selectCount = 0;
    if (info == null)
      return;
    this.m_longKeep.selectCount = info.selectCount;
  }

  public void ApplyKeepSelectCountAll()
  {
    // If two snapshots share one info, the later write wins, so longKeep has the final say.
    this.ApplyKeepSelectCount(ref this.m_nowKeep);
    this.ApplyKeepSelectCount(ref this.m_beforeKeep);
    this.ApplyKeepSelectCount(ref this.m_longKeep);
  }

  private void ApplyKeepSelectCount(ref EditDeckExAwakeSupporterEquipCell.SelectCountKeep keep)
  {
    // A snapshot with no info is skipped.
    if (keep == null || keep.info == null)
      return;
    keep.info.selectCount = keep.selectCount;
  }

  public void CreateExAwakeEquipIcon(EditCardInfo info)
  {
    // The controller is created lazily, once, under m_awakeIconRoot.
    if ((UnityEngine.Object) this.m_editDeckExAwakeEquipIconController == (UnityEngine.Object) null)
    {
      this.m_editDeckExAwakeEquipIconController = EditDeckExAwakeEquipIconController.CreateEditDeckExAwakeEquipIconController();
      this.m_editDeckExAwakeEquipIconController.Initialize(this.m_awakeIconRoot);
    }
    this.m_editDeckExAwakeEquipIconController.CreateExAwakeEquipIconForExSupporter(info);
    this.m_editDeckExAwakeEquipIconController.gameObject.SetActive(true);
  }

  public void ChangeExAwakeEquipIcon(EditCardInfo info)
  {
    // Needs CreateExAwakeEquipIcon to have run first, since the controller is only created there.
    // The returned card info is not used.
    this.m_editDeckExAwakeEquipIconController.ChangeExAwakeEquipIconAndGetRemovedCardInfo(info, -1);
  }

  private class SelectCountKeep
  {
    public EditCardInfo info;
    public int selectCount;
  }
}
