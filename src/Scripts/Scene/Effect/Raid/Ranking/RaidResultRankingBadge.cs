using UnityEngine;
using System.Collections;

/// <summary>
/// レイドのリザルトに表示する武勲章(MVPメダル)
/// </summary>
public class RaidResultRankingBadge : MonoBehaviour
{
	private const float APPEAR_INTERVAL = 0.1f;	// 並び順ごとの登場のずれ(秒)

	[SerializeField]
	private Renderer m_icon;	// メダルの絵
	[SerializeField]
	private GameObject m_light;	// 後光
	[SerializeField]
	private GameObject m_star;	// きらめき

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="rewardBit">メダルの種類</param>
	/// <param name="index">並び順</param>
	public void Initialize( DefenceDamageRankingData.RewardBit rewardBit, int index )
	{
		// メダルの絵はサーバーから受け取ったもの(報酬ビットがキー)
		DefenceDamageRankingData rankingData = EL_Singleton<GameManager>.GetInstance().GetDefDamageRankingData();
		Texture2D tex = null;
		if( rankingData != null && rankingData.iconResData.mvpTextureDic.TryGetValue( 1UL << (int)rewardBit, out tex ) )
		{
			m_icon.material.mainTexture = tex;
		}

		Animation anim = GetComponentInChildren<Animation>();
		if( anim != null )
		{
			StartCoroutine( PlayAppear( anim, index * APPEAR_INTERVAL ) );
		}
	}

	private IEnumerator PlayAppear( Animation anim, float delay )
	{
		anim.Stop();
		yield return new WaitForSeconds( delay );
		anim.Play();
	}

	public void DisableLight()
	{
		m_light.SetActive( false );
	}

	public void DisableStar()
	{
		m_star.SetActive( false );
	}
}
