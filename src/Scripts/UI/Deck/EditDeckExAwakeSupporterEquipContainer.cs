using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// デッキに装備する役職スキル(エクシードコンバージョン)の枠
/// </summary>
public class EditDeckExAwakeSupporterEquipContainer : EditDeckContainerBase
{
  /// <summary>サーバーから受け取るデッキごとの装備</summary>
  public class RecieveData
  {
    public int deckNum;
    public int[] exAwakeSupporterCardId;
  }

  /// <summary>初回に開くチュートリアル</summary>
  public class TutorialInfo
  {
    public string tutorialURL;
    public string tutorialTitle;
  }

  /// <summary>更新で送る装備</summary>
  public class RequestData
  {
    public List<int> equipCardIdList = new List<int>();
  }

  private bool m_isConnecting;
  /// <summary>
  /// Kept so that a network retry resends the same payload, or null for a plain fetch.
  /// </summary>
  private RequestData m_requestData;
  private Action<EditDeckContainerBase> m_onCompleteInitialize;
  private Action m_onCompleteSubmit;
  // 役職スキル持ちカードが使っている枠 (枠 -> 持ち主の枠)
  private Dictionary<EditDeckExAwakeSupporterEquipCell, EditDeckExAwakeSupporterEquipCell> m_shareCells = new Dictionary<EditDeckExAwakeSupporterEquipCell, EditDeckExAwakeSupporterEquipCell>();

  public bool IsAssetLoad { get { return m_isConnecting; } }
  public bool IsSwitchModel { get; set; }

  private IEnumerable<EditDeckExAwakeSupporterEquipCell> SupporterCells
  {
    get { return m_cells.OfType<EditDeckExAwakeSupporterEquipCell>(); }
  }

  public override void Initialize(int deckNo, EditDeckWindow window, Action<EditDeckContainerBase> onComplete, List<EditCardInfo> cellInfos = null)
  {
    No = deckNo;
    m_editDeckWindowScript = window;
    m_onCompleteInitialize = onComplete;
    m_isEdit = false;
    foreach (EditDeckExAwakeSupporterEquipCell cell in SupporterCells)
    {
      cell.SetdefaultLocalPos(cell.transform.localPosition);
    }
    // A null request only fetches the current equipment.
    Request(null);
  }

  private void Request(RequestData requestData)
  {
    m_isConnecting = true;
    m_requestData = requestData;
    NetworkRequestManager.GetInstance().RequestEditDeckExAwakeSupporterEquip(requestData, OnCompleteRequest);
  }

  private void OnCompleteRequest(int result, int resultu, RecieveData[] recieveDatas, TutorialInfo tutorialInfo)
  {
    m_isConnecting = false;
    if (result < 0)
    {
      EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog((int)DialogManager.NetworErrorDialogType.RETRY, result, (int _result) =>
      {
        if (_result == (int)DialogManager.NetworkErrorResult.QUIT)
        {
          EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
        }
        else
        {
          // Retry repeats the last request; choosing quit goes to the fatal scene instead.
          Request(m_requestData);
        }
      }, resultu);
      return;
    }

    SetCells(recieveDatas);
    m_isLoad = true;
    // Reset after SetCells, because placing a supporter goes through OnEdit, which marks the
    // container edited.
    m_isEdit = false;
    m_editDeckWindowScript.RefreshInventoryAndSubmitBtn();
    EL_Singleton<EditCardTutorialManager>.GetInstance().ExAwakeSupporterEquipTutorial(tutorialInfo);

    if (m_onCompleteInitialize != null)
    {
      // Each callback is cleared before it is invoked, so it fires once even if it starts another
      // request.
      Action<EditDeckContainerBase> onComplete = m_onCompleteInitialize;
      m_onCompleteInitialize = null;
      onComplete(this);
    }
    if (m_onCompleteSubmit != null)
    {
      Action onCompleteSubmit = m_onCompleteSubmit;
      m_onCompleteSubmit = null;
      onCompleteSubmit();
    }
  }

  // このデッキの装備を枠に並べる
  private void SetCells(RecieveData[] recieveDatas)
  {
    // deckNum is one-based while No is zero-based, e.g. No 0 matches deckNum 1. A missing entry
    // leaves the container empty.
    RecieveData data = (recieveDatas == null) ? null : recieveDatas.FirstOrDefault(d => d.deckNum == No + 1);
    int[] cardIds = (data == null || data.exAwakeSupporterCardId == null) ? new int[0] : data.exAwakeSupporterCardId;

    // Cells and the share map are cleared first so that placement rebuilds from scratch.
    m_shareCells.Clear();
    foreach (EditDeckExAwakeSupporterEquipCell cell in SupporterCells)
    {
      RemoveMaterialCard(cell);
      cell.Initialize(null, null);
    }
    EditCardManager manager = EL_Singleton<EditCardManager>.GetInstance();
    foreach (int cardId in cardIds)
    {
      EditCardInfo info = manager.SearchCardInfoByID(0, cardId);
      if (info == null)
      {
        continue;
      }
      if (info.HasExAwakeSupporter())
      {
        SetExAwakeSupporter(info);
      }
      else
      {
        EditDeckExAwakeSupporterEquipCell cell = FindEmptyCell();
        if (cell == null)
        {
          // Once no free cell remains, the rest of the ids are dropped.
          break;
        }
        Equip(cell, info);
      }
    }
    foreach (EditDeckExAwakeSupporterEquipCell cell in SupporterCells)
    {
      // Snapshot of the received placement, taken only after every id has been placed.
      cell.SetLongKeepInfo(cell.CurrentInfo);
    }
  }

  private EditDeckExAwakeSupporterEquipCell FindEmptyCell()
  {
    return SupporterCells.FirstOrDefault(c => c.IsEmpty && !m_shareCells.ContainsKey(c));
  }

  private void Equip(EditDeckExAwakeSupporterEquipCell cell, EditCardInfo info)
  {
    // Material box cards count how many times they are selected, which Rollback restores.
    if (info.isMaterialBoxCard)
    {
      info.selectCount++;
    }
    info.IsSelected = true;
    cell.Initialize(info, null);
  }

  /// <summary>
  /// 役職スキル持ちのカードは覚醒スキルの数だけ枠を使う
  /// </summary>
  public void SetExAwakeSupporter(EditCardInfo info)
  {
    EditDeckExAwakeSupporterEquipCell owner = FindEmptyCell();
    if (owner == null)
    {
      return;
    }
    Equip(owner, info);

    // The owner takes one cell and each further awake skill takes one more, e.g. 3 awake skills
    // use the owner plus 2 shared cells. Null uses only the owner.
    int shareNum = (info.awakeSkills == null) ? 0 : info.awakeSkills.Length - 1;
    for (int i = 0; i < shareNum; i++)
    {
      EditDeckExAwakeSupporterEquipCell cell = FindEmptyCell();
      if (cell == null)
      {
        // When the container is full, the supporter gets fewer shared cells.
        break;
      }
      cell.ShareSupporterCellOn(owner);
      m_shareCells[cell] = owner;
    }
    OnEdit(EditCardManager.SE.CARD_SET);
  }

  public override bool OnReceive(EditDeckCellBase cell, EditCardInfo info)
  {
    // Drops are refused while the deck is sliding.
    if (m_editDeckWindowScript.IsDeckSliding)
    {
      return false;
    }
    Equip((EditDeckExAwakeSupporterEquipCell)cell, info);
    OnEdit(EditCardManager.SE.CARD_SET);
    return true;
  }

  public override void OnRemove(EditDeckCellBase cell, EditCardInfo info = null)
  {
    if (m_editDeckWindowScript.IsDeckSliding)
    {
      return;
    }
    OnRemoveImpl((EditDeckExAwakeSupporterEquipCell)cell, null);
    OnEdit(EditCardManager.SE.CARD_REMOVE);
  }

  public void OnRemoveImpl(EditDeckExAwakeSupporterEquipCell cell, CardRefreshContext context)
  {
    if (cell == null || cell.IsEmpty)
    {
      return;
    }
    EditCardInfo info = cell.CurrentInfo;
    RemoveMaterialCard(info);
    cell.Initialize(null, context);
    m_editDeckWindowScript.InitializeSearchInventoryCell(info);
  }

  /// <summary>
  /// 持ち主が外れた役職スキルの枠を片付ける
  /// </summary>
  public void HideAndCleanUp()
  {
    // Shared cells whose owner is now empty are freed for reuse. Collecting them into a list first
    // avoids changing the dictionary while enumerating it.
    List<EditDeckExAwakeSupporterEquipCell> orphans = m_shareCells.Where(p => p.Value.IsEmpty).Select(p => p.Key).ToList();
    foreach (EditDeckExAwakeSupporterEquipCell cell in orphans)
    {
      m_shareCells.Remove(cell);
    }
    IsSwitchModel = false;
  }

  private void OnEdit(EditCardManager.SE se)
  {
    m_isEdit = true;
    m_editDeckWindowScript.RefreshInventoryAndSubmitBtn();
    EditCardManager.GetInstance().PlaySound(se);
  }

  public override bool IsEdit()
  {
    return m_isEdit;
  }

  public override bool HasLeader()
  {
    return true;
  }

  public override bool IsConnecting()
  {
    return m_isConnecting;
  }

  public override void OnSubmit()
  {
    // Nothing is sent when nothing changed.
    if (!IsEdit())
    {
      return;
    }
    RequestData requestData = new RequestData();
    foreach (EditDeckExAwakeSupporterEquipCell cell in SupporterCells)
    {
      if (!cell.IsEmpty)
      {
        requestData.equipCardIdList.Add(cell.CurrentInfo.cardID);
      }
    }
    Request(requestData);
  }

  public override void OnBack()
  {
    if (IsEdit())
    {
      // The exit runs from OnCompleteRequest after the server accepts the submit.
      m_onCompleteSubmit = m_editDeckWindowScript.SceneExitAction;
      OnSubmit();
    }
    else
    {
      m_editDeckWindowScript.SceneExitAction();
    }
  }

  public override void CanSubmitCheckOnSubmit(Action onCloseComplete)
  {
    if (IsEdit())
    {
      m_onCompleteSubmit = onCloseComplete;
      OnSubmit();
    }
    else if (onCloseComplete != null)
    {
      onCloseComplete();
    }
  }

  public override List<int> GetNoReleaseCardIdList()
  {
    return SupporterCells.Where(c => !c.IsEmpty).Select(c => c.CurrentInfo.cardID).ToList();
  }

  public override EditCardInfo[] GetSelectdMaterialBoxCardsInfo()
  {
    return SupporterCells.Where(c => !c.IsEmpty && c.CurrentInfo.isMaterialBoxCard).Select(c => c.CurrentInfo).ToArray();
  }

  public override void Rollback(Action<EditDeckContainerBase> onComplete = null)
  {
    foreach (EditDeckExAwakeSupporterEquipCell cell in SupporterCells)
    {
      // Select counts are restored before the fresh fetch rebuilds the cells.
      cell.ApplyKeepSelectCountAll();
    }
    m_isEdit = false;
    m_onCompleteInitialize = onComplete;
    Request(null);
  }
}
