using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// 複数行テキストを1文字ずつ表示する SysFont.
/// テキストを文字とタグ ( &lt;...&gt; ) のトークンに分け、タグは文字数に数えず途中で切らない.
/// </summary>
public class TokenizedSysFont_MultiLine : MonoBehaviour
{
    private const char TAG_START = '<';
    private const char TAG_END = '>';

    [SerializeField]
    private SysFontText m_sysFontText = null;

    private List<string> m_tokens = new List<string>();
    private int m_textLength = 0;
    private int m_viewLength = 0;

    /// <summary>表示する文字数 ( タグを除く )</summary>
    public int TextLength
    {
        get { return m_textLength; }
    }

    /// <summary>
    /// テキストを設定する ( 表示文字数は 0 に戻る ).
    /// </summary>
    public void SetText(string text)
    {
        m_tokens.Clear();
        m_textLength = 0;

        int index = 0;
        while (index < text.Length)
        {
            int tagEnd = (text[index] == TAG_START) ? text.IndexOf(TAG_END, index) : -1;
            if (tagEnd >= 0)
            {
                m_tokens.Add(text.Substring(index, tagEnd - index + 1));
                index = tagEnd + 1;
            }
            else
            {
                m_tokens.Add(text.Substring(index, 1));
                ++m_textLength;
                ++index;
            }
        }

        SetViewLength(0);
    }

    public int GetViewLength()
    {
        return m_viewLength;
    }

    /// <summary>
    /// 先頭から length 文字を表示する.
    /// </summary>
    public void SetViewLength(int length)
    {
        m_viewLength = Mathf.Clamp(length, 0, m_textLength);

        StringBuilder sb = new StringBuilder();
        int count = 0;
        foreach (string token in m_tokens)
        {
            bool isTag = token.Length > 1;
            if (!isTag)
            {
                if (count >= m_viewLength)
                {
                    continue;
                }
                ++count;
            }
            sb.Append(token);
        }
        m_sysFontText.Text = sb.ToString();
    }
}
