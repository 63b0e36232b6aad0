using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// レイドのリザルト：獲得した武勲章(MVPメダル)と、その報酬の表示
/// </summary>
public class RaidResultRankingMVP : MonoBehaviour
{
	private const float MEDAL_SPACE = 90.0f;		// メダルの並びの間隔
	private const float MEDAL_INTERVAL = 0.5f;		// メダルを1つずつ出す間隔(秒)

	[SerializeField]
	private GameObject m_medalRoot;
	[SerializeField]
	private SysFontText[] m_medalNameList = new SysFontText[0];
	[SerializeField]
	private exSprite[] m_rewardIconList = new exSprite[0];
	[SerializeField]
	private EX2D_Button m_okButton;

	private Action m_onComplete;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="mvpList">獲得したメダル</param>
	/// <param name="iconList">メダルごとの報酬(mvpListと同じ並び)</param>
	/// <param name="onComplete">閉じた時</param>
	public void Initialize( List<DefenceDamageRankingData.RewardBit> mvpList, List<DefenceDamageRankingData.MedalRewardIconData> iconList, Action onComplete )
	{
		m_onComplete = onComplete;
		m_okButton.ButtonEnable = false;
		StartCoroutine( ShowMedals( mvpList, iconList ) );
	}

	private IEnumerator ShowMedals( List<DefenceDamageRankingData.RewardBit> mvpList, List<DefenceDamageRankingData.MedalRewardIconData> iconList )
	{
		DefenceDamageRankingData rankingData = EL_Singleton<GameManager>.GetInstance().GetDefDamageRankingData();
		float startX = -MEDAL_SPACE * ( mvpList.Count - 1 ) * 0.5f;

		for( int i = 0; i < mvpList.Count; i++ )
		{
			GameObject obj = (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/RaidBattle/eff_get_mvpicon2" ) );
			obj.transform.parent = m_medalRoot.transform;
			obj.transform.localPosition = new Vector3( startX + MEDAL_SPACE * i, 0.0f, 0.0f );
			obj.transform.localScale = Vector3.one;
			obj.GetComponent<RaidResultRankingBadge>().Initialize( mvpList[i], i );

			string medalName = null;
			if( i < m_medalNameList.Length && rankingData != null && rankingData.iconResData.mvpNameDic.TryGetValue( 1UL << (int)mvpList[i], out medalName ) )
			{
				m_medalNameList[i].Text = medalName;
			}
			if( i < m_rewardIconList.Length && i < iconList.Count )
			{
				string spriteName = Utils.GetRewardIconSpriteName( (int)iconList[i].rewardType );
				m_rewardIconList[i].gameObject.SetActive( !string.IsNullOrEmpty( spriteName ) );
				if( !string.IsNullOrEmpty( spriteName ) )
				{
					Utils.ReplaceSpriteByName( m_rewardIconList[i], spriteName );
				}
			}

			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.ItemGet2 );
			yield return new WaitForSeconds( MEDAL_INTERVAL );
		}

		m_okButton.ButtonEnable = true;
	}

	private void OnPressedOK( EX2D_Button button )
	{
		if( m_onComplete != null )
		{
			m_onComplete();
			m_onComplete = null;
		}
		Destroy( gameObject );
	}
}
