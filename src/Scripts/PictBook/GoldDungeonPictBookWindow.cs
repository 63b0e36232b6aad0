using System.Collections;
using UnityEngine;

/// <summary>
/// ゴールドダンジョンの商品の図鑑ウィンドウ（集めたカード数とカード一覧）
/// </summary>
public class GoldDungeonPictBookWindow : MonoBehaviour
{
	/// <summary>表示する図鑑の内容</summary>
	public class Description
	{
		public GoldDungeonProductInfo.ProductCompleteCard cardList;
		public Texture topBanner;
	}

	[SerializeField]
	private exSpriteFont m_currentCountFont;	// 集めた数
	[SerializeField]
	private exSpriteFont m_allCountFont;		// 全体の数
	[SerializeField]
	private exSpriteFont m_returnFont;			// 戻るボタンの文字
	[SerializeField]
	private MeshRenderer m_topBannerRenderer;

	protected Description m_description;
	protected GoldDungeonPictBookCardList m_pictBookCardList;

	protected exSpriteFont GetCurrentCountFont()
	{
		return m_currentCountFont;
	}

	protected exSpriteFont GetAllCountFont()
	{
		return m_allCountFont;
	}

	protected exSpriteFont GetReturnFont()
	{
		return m_returnFont;
	}

	protected MeshRenderer GetTopBannerRenderer()
	{
		return m_topBannerRenderer;
	}

	public virtual IEnumerator Open(float time = 0f)
	{
		gameObject.SetActive(true);
		yield break;
	}

	protected virtual void OnPressed(EX2D_Button button)
	{
	}
}
