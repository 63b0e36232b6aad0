using UnityEngine;

/// <summary>
/// 画面のパーティクルエフェクト(ex2D)をまとめて置く入れ物.
/// 子に置いたエフェクトの表示をまとめて切り替える.
/// </summary>
public class ex2dptContainer : EL_Singleton<ex2dptContainer>
{
	/// <summary>エフェクトの表示/非表示</summary>
	public void SetIsShowEffect(bool isShow)
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(isShow);
		}
	}
}
