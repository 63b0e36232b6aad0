using System;
using UnityEngine;

/// <summary>
/// スライドバーで個数を選ぶダイアログの基底（決定／キャンセルで閉じて結果と個数を返す）
/// </summary>
public class CountSelectDialogWithSlideBarBase : MonoBehaviour
{
    public enum Result
    {
        DECIDED,
        CANCELED,
    }

    [SerializeField]
    protected CustomSlideBar m_SlideBar;

    [SerializeField]
    protected SysFontText m_CurrentValue;

    [SerializeField]
    protected SysFontText m_MaxValue;

    Action<Result, int> m_OnClose;

    protected void Initialize(int current, int min, int max, Action<Result, int> onClose)
    {
        m_OnClose = onClose;
        m_MaxValue.Text = max.ToString();
        m_SlideBar.SetUpdateValueCallback(UpdateCurrentValue);
        m_SlideBar.Instantiate(current, min, max);
    }

    protected virtual void UpdateCurrentValue(float currentValue)
    {
        m_CurrentValue.Text = ((int)currentValue).ToString();
    }

    void OnPressedDecide(EX2D_Button button)
    {
        Close(Result.DECIDED);
    }

    void OnPressedCancel(EX2D_Button button)
    {
        Close(Result.CANCELED);
    }

    void Close(Result result)
    {
        if (m_OnClose != null)
        {
            m_OnClose(result, (int)m_SlideBar.GetValue());
        }
        Destroy(gameObject);
    }
}
