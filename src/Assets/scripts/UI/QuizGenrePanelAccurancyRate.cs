/*
 * Shows a genre's answer ratio on its genre panel, with an analyze icon and a pop-up effect. Awake
 * creates the awake-ball prefab under m_awakeBallParent and sets its direct children to that
 * parent's layer. SetText formats the label, collapses the item root to zero height and shows the
 * analyze icon; PlayAnswerRatioAnimation then scales the root back to full height over 0.5 s.
 * CreateAnalyzeEffect spawns an effect under this object, and OnTargetEffectComplete destroys it.
 */
using UnityEngine;
using System;

/// <summary>
/// ジャンルパネルの正解率表示
/// </summary>
public class QuizGenrePanelAccurancyRate : MonoBehaviour
{
	[SerializeField]
	exSpriteFont m_spriteFont = null;					// 問題ジャンル パネルフォント
	[SerializeField]
	GameObject m_itemRoot = null;						// 問題ジャンルのパネル親
	GameObject m_targetEffect = null;					// 演出のエフェクト

	[SerializeField]
	GameObject m_awakeBallParent = null;				// 追加玉の親

	/// <summary>
	/// 演出アイコン類
	/// </summary>
	private CardAwakeBall m_awakeBall;


	/// <summary>
	/// 初期化　カード演出玉に使う
	/// </summary>
	void Awake()
	{
		UnityEngine.Object prefab = Resources.Load("Prefabs/Card/CardAwakeBall");
		GameObject awake = (GameObject)Instantiate(prefab);
		awake.transform.parent = m_awakeBallParent.transform;
		awake.transform.localPosition = Vector3.zero;
		awake.transform.localScale = Vector3.one;
		// Iterating a Transform visits only direct children, so deeper descendants keep the
		// prefab's layer.
		foreach (Transform t in awake.transform)
		{
			t.gameObject.layer = m_awakeBallParent.layer;
		}

		m_awakeBall = awake.GetComponent<CardAwakeBall>(); 
	}

	/// <summary>
	///表示するジャンルテキストをセットします
	/// </summary>
	public void SetText(string text)
	{
		m_spriteFont.text = string.Format(GameString.GetString("GENRE_ANSWER_RATIO"), text);

		// A y scale of 0 hides the ratio until PlayAnswerRatioAnimation scales it to 1.
		m_itemRoot.gameObject.transform.localScale = new Vector3(1, 0, 1);	// 演出OFFで初期化
		SetupAnalyzeIcon();													// 種別アイコン
	}

	/// <summary>
	///略式種別アイコンを表示
	/// </summary>
	public void SetupAnalyzeIcon()
	{
		// 解析アイコン
		if (m_awakeBall != null)
		{
			m_awakeBall.SetBall(SkillData.AwakeType.Analyze, true);
		}
	}

	/// <summary>
	/// 解析演出
	/// </summary>
	public void CreateAnalyzeEffect()
	{
		m_targetEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_analyze_genreanswer_ratio"));
		Transform effectTransform = m_targetEffect.transform;
		effectTransform.parent = this.transform;
		// Vector3.back places the effect one unit toward negative z in this object's local space.
		effectTransform.localPosition = Vector3.back;
	}

	/// <summary>
	///正解率がパネルに現れる演出をする
	/// </summary>
	public void PlayAnswerRatioAnimation()
	{
		iTween.ScaleTo(m_itemRoot.gameObject, iTween.Hash
				(
					"y", 1,			// 演出ONに
					"time", 0.5F,
					"islocal", true
				));
	}

	/// <summary>
	/// 解析エフェクト削除
	/// </summary>
	void OnTargetEffectComplete()
	{
		if (m_targetEffect != null)
		{
			UnityEngine.Object.Destroy(m_targetEffect);
			// Clearing the field makes a repeated call skip the destroy.
			m_targetEffect = null;
		}	
	}
}
