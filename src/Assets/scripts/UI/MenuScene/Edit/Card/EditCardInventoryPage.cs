using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// 手持ちカード一覧の1ページ
public class EditCardInventoryPage : MonoBehaviour
{
    public const int CELL_MAX = 15;			// 1ページのカード数
    private const int COLUMN_MAX = 5;		// 1行のカード数
    private readonly Vector2 CELL_PADDING = new Vector2(104f, -116f);
    private readonly Vector3 CELL_ORIGIN = new Vector3(-208f, 116f, 0f);

    private List<InventoryCardCell> m_cells = new List<InventoryCardCell>();
    private System.Action<bool> m_onSlide;
    private int m_pageNum;

    public void Initialize(int pageNum)
    {
        m_pageNum = pageNum;
        if (m_cells.Count == 0)
        {
            m_cells.AddRange(GetComponentsInChildren<InventoryCardCell>(true));
            for (int i = 0; i < m_cells.Count; i++)
            {
                m_cells[i].Index = i;
                m_cells[i].Entry(this);
            }
            // プレハブにセルが無ければ並べて作る
            for (int i = m_cells.Count; i < CELL_MAX; i++)
            {
                GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/EditCard/Common/InventoryCardCell"));
                obj.transform.parent = transform;
                obj.transform.localPosition = CELL_ORIGIN + new Vector3(CELL_PADDING.x * (i % COLUMN_MAX), CELL_PADDING.y * (i / COLUMN_MAX), 0f);
                obj.transform.localScale = Vector3.one;
                InventoryCardCell cell = obj.GetComponent<InventoryCardCell>();
                cell.Index = i;
                cell.Entry(this);
                m_cells.Add(cell);
            }
        }
        Refresh();
    }

    public void SetOnSlide(System.Action<bool> onSlide)
    {
        m_onSlide = onSlide;
    }

    public void Slide(bool forward)
    {
        if (m_onSlide != null)
        {
            m_onSlide(forward);
        }
    }

    public void Refresh()
    {
        EditCardManager manager = EL_Singleton<EditCardManager>.GetInstance();
        for (int i = 0; i < m_cells.Count; i++)
        {
            m_cells[i].Initialize(manager.GetCardInfoFiltered(m_pageNum * CELL_MAX + i), false);
        }
    }

    public void LockDragCards(bool enable)
    {
        foreach (InventoryCardCell cell in m_cells)
        {
            cell.LockDrag(enable);
        }
    }

    public InventoryCardCell FindCell(long id)
    {
        return m_cells.FirstOrDefault(c => c.CurrentInfo != null && c.CurrentInfo.id == id);
    }

    public InventoryCardCell FindCellByCardID(int cardID)
    {
        return m_cells.FirstOrDefault(c => c.CurrentInfo != null && c.CurrentInfo.cardID == cardID);
    }

    public int[] GetAllCardID()
    {
        return m_cells.Where(c => c.CurrentInfo != null).Select(c => c.CurrentInfo.cardID).ToArray();
    }
}
