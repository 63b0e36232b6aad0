/*
 * Shows an enemy's next action text for analysis, then adds an awake ball effect. The item root is
 * shifted left by 6 units per character, counting at most 15 characters, plus 15: a 5-character
 * text moves it 39 left, and 15 or more characters move it 99. Text taller than the label's height
 * limit is shortened at delimiters and ends with "...". GetTextHeight reports the rendered height.
 */
using UnityEngine;


public class EnemyNextActionForAnalyze : MonoBehaviour
{
    [SerializeField] private GameObject m_itemRoot;
    [SerializeField] private SysFontText m_text = null;
    [SerializeField] private GameObject m_awakeBallParent;

    private CardAwakeBall m_awakeBall;

    public void SetUpEnemyNextAction(string NextActionText)
    {
        // x位置調整
        m_itemRoot.transform.localPosition = Vector3.left * (6f * (Mathf.Min(NextActionText.Length, 15) - 1) + 15f);

        // サイズ調整
        int heightTemp = m_text.MaxHeightPixels;
        // The limit is raised for a moment so GetPreBoundsSize measures the full text height
        // rather than a clipped one; both branches restore the saved limit.
        m_text.MaxHeightPixels = 1024;
        int _width = 0, _height = 0;
        m_text.GetPreBoundsSize(NextActionText, out _width, out _height);
        if (_height > heightTemp)
        {
            string delimiter = GameString.GetString("ENEMY_DETIAL_NEXT_ACTION_MULTI_COMMA");
            string sub = NextActionText;

            // Each pass drops the last delimiter and everything after it, then measures the rest
            // plus "...". The loop stops once that fits or no delimiter remains, so text with no
            // delimiter keeps its full length and still gets "...".
            while (true)
            {
                int pos = sub.LastIndexOf(delimiter);
                if (pos < 0)
                {
                    break;
                }
                sub = sub.Substring(0, pos);
                m_text.GetPreBoundsSize(sub + "...", out _width, out _height);
                if (_height <= heightTemp)
                {
                    break;
                }
            }
            m_text.MaxHeightPixels = heightTemp;
            m_text.Text = sub + "...";
        }
        else
        {
            m_text.MaxHeightPixels = heightTemp;
            m_text.Text = NextActionText;
        }

        //オーラ生成
        Object prefab = Resources.Load("Prefabs/Card/CardAwakeBall");
        GameObject ball = (GameObject)Instantiate(prefab);
        ball.transform.parent = m_awakeBallParent.transform;
        ball.transform.localPosition = Vector3.zero;
        ball.transform.localScale = Vector3.one;
        // Only direct children take the parent's layer; the root and deeper descendants keep their
        // prefab layers.
        foreach (Transform tr in ball.transform)
        {
            tr.gameObject.layer = m_awakeBallParent.layer;
        }
        m_awakeBall = ball.GetComponent<CardAwakeBall>();

        m_awakeBall.SetBall(SkillData.AwakeType.Analyze3, true);
    }

    public float GetTextHeight()
    {
        // The text is refreshed first so the height reflects the current Text value.
        m_text.UpdateText();
        return m_text.TextHeightPixels;
    }
}
