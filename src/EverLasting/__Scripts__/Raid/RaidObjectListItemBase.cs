/*
 * Base for raid list rows that shows at most one rarity effect on the face icon: the legend effect
 * for L, the SS effect for SS and SS_PLUS, and neither otherwise.
 */
using UnityEngine;

public class RaidObjectListItemBase : ScrollListItem
{
	#region Serialize

	[SerializeField]
	protected exSprite	m_ssIconEffect;
	[SerializeField]
	protected exSprite m_LegendIconEffect;

	#endregion

	#region Private Method

	/// <summary>
	/// Both effect sprites must be assigned, because every case sets both of them.
	/// </summary>
	protected void SetFaceIconEffect( int rarity )
	{
		switch( rarity )
		{
			case ( int )Consts.RARITY.L:
				{
					m_LegendIconEffect.gameObject.SetActive( true );
					m_ssIconEffect.gameObject.SetActive( false );
					break;
				}
			case ( int )Consts.RARITY.SS:
			case ( int )Consts.RARITY.SS_PLUS:
				{
					m_LegendIconEffect.gameObject.SetActive( false );
					m_ssIconEffect.gameObject.SetActive( true );
					break;
				}
			default:
				{
					m_ssIconEffect.gameObject.SetActive( false );
					m_LegendIconEffect.gameObject.SetActive( false );
					break;
				}
		}
	}

	#endregion
}
