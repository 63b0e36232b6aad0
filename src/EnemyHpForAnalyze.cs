/*
 * Shows an enemy's current and maximum HP with an analyze icon ball next to it, and reports the
 * text height after refreshing the text.
 */
using UnityEngine;

public class EnemyHpForAnalyze : MonoBehaviour {

	[SerializeField]
	private GameObject m_itemRoot = null;
	[SerializeField]
	private SysFontText m_text = null;
	[SerializeField]
	private GameObject m_awakeBallParent = null;

	private CardAwakeBall	m_awakeBall;			// とりあえず、ボールを出して、「分析」アイコンにしておく

	public void SetUpEnemyHp(int currentHp, int hp){
		var str = currentHp + " / " + hp;
		// Shifts the item root left 6 units for each character after the first: "50 / 100" has 8
		// characters, so 42 units.
		m_itemRoot.transform.localPosition = Vector3.left * (6.0f * (str.Length - 1));
		m_text.Text = str;
		// Each call loads and instantiates another ball; m_awakeBall keeps only the latest one.
		Object awake_prefab =  Resources.Load("Prefabs/Card/CardAwakeBall");


		// ボール
		var awake_ball_obj = (GameObject)Object.Instantiate(awake_prefab);
		awake_ball_obj.transform.parent = m_awakeBallParent.transform;
		awake_ball_obj.transform.localPosition = Vector3.zero;
		awake_ball_obj.transform.localScale = Vector3.one;
		// ここでパーツのレイヤーを設定
		foreach (Transform ball_parts_trans in awake_ball_obj.transform) {
			ball_parts_trans.gameObject.layer = m_awakeBallParent.layer;
		}
		m_awakeBall = awake_ball_obj.GetComponent<CardAwakeBall>();
		m_awakeBall.SetBall(SkillData.AwakeType.Analyze, true);					// アイコン画像セット

	}

	public float GetTextHeight(){
		// TextViewを更新して初めてtextHeightが取れる。
		m_text.UpdateText();
		return m_text.TextHeightPixels;
	}
}
