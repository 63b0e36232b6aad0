using UnityEngine;

/// <summary>
/// レイドのポイントリザルト：報酬を獲得した時のバナー
/// </summary>
public class RaidRewardGetBanner : MonoBehaviour
{
	[SerializeField]
	private Renderer m_banner;			// バナー画像
	[SerializeField]
	private SysFontText m_rewardText;	// 報酬名
	[SerializeField]
	private exSprite m_rewardIcon;		// 報酬の種類のアイコン

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize( DefenceDamageRankingData.RewardData rewardData, Texture2D bannerTexture )
	{
		if( bannerTexture != null )
		{
			m_banner.material.mainTexture = bannerTexture;
		}
		m_rewardText.Text = rewardData.rewardText;

		string spriteName = Utils.GetRewardIconSpriteName( rewardData.rewardType );
		m_rewardIcon.gameObject.SetActive( !string.IsNullOrEmpty( spriteName ) );
		if( !string.IsNullOrEmpty( spriteName ) )
		{
			Utils.ReplaceSpriteByName( m_rewardIcon, spriteName );
		}
	}

	/// <summary>
	/// 破棄前の後始末(テクスチャはリザルト側のもの)
	/// </summary>
	public void Destroy()
	{
		m_banner.material.mainTexture = null;
	}
}
