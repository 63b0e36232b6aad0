/*
 * Shows each answer object only when its matching answer string is non-empty, hiding the rest.
 */
using UnityEngine;

public class JudgeGroupGhostUI : MonoBehaviour {

    public GameObject[] m_answerObjAry;
	/// <summary>
	/// ゴーストの自分が持ってる回答が空でないものはアクティブにして、ほかは隠す
	/// </summary>
	/// <param name="ans">回答配列</param>
	public void CheckActive(string[] ans)
	{
		for (int i = 0; i < m_answerObjAry.Length; i++) {
            // Object i reads ans[i + 1], skipping ans[0]; with three answers, objects 0 and 1
            // check ans[1] and ans[2], and the rest hide.
            if (ans.Length <= ( i + 1 ))
            {
                m_answerObjAry[i].SetActive(false);
            }
            else
            {
                m_answerObjAry[i].SetActive(!string.IsNullOrEmpty(ans[i + 1]));
            }
		}
	}

}
