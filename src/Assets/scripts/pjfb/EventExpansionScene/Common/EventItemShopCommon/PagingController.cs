using System;
using UnityEngine;

/// <summary>
/// ページ送り（前後のボタンと「現在／最大」の表示）
/// </summary>
public class PagingController : MonoBehaviour
{
    [SerializeField]
    EX2D_Button m_PrevButton;

    [SerializeField]
    EX2D_Button m_NextButton;

    [SerializeField]
    SysFontText m_PageText;

    int m_Min = 1;
    int m_Max = 1;
    int m_Current = 1;
    Action<int> m_OnChangePage;

    public void SetButtonCallbackInOne(Action<int> onChangePage)
    {
        m_OnChangePage = onChangePage;
    }

    public void Setup(int min, int max)
    {
        m_Min = min;
        m_Max = Mathf.Max(min, max);
        RefreshInfo(Mathf.Clamp(m_Current, m_Min, m_Max));
    }

    public void RefreshInfo(int current)
    {
        m_Current = current;
        m_PageText.Text = string.Format("{0}/{1}", m_Current, m_Max);
        m_PrevButton.gameObject.SetActive(m_Current > m_Min);
        m_NextButton.gameObject.SetActive(m_Current < m_Max);
    }

    public void SetButtonEnable(bool isEnable)
    {
        m_PrevButton.ButtonEnable = isEnable;
        m_NextButton.ButtonEnable = isEnable;
    }

    void OnPressedPrev(EX2D_Button button)
    {
        ChangePage(m_Current - 1);
    }

    void OnPressedNext(EX2D_Button button)
    {
        ChangePage(m_Current + 1);
    }

    void ChangePage(int page)
    {
        if (page < m_Min || page > m_Max)
        {
            return;
        }
        RefreshInfo(page);
        if (m_OnChangePage != null)
        {
            m_OnChangePage(page);
        }
    }
}
