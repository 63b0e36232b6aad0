/*
 * Shows a rank medal: Initialize stores the rank and sets the sprite to gold for 0, silver for 1
 * and bronze for any other value, negatives included.
 */
using UnityEngine;

public class RaidFastCorrectRank : MonoBehaviour
{
	[SerializeField]
	private exSprite m_rankObject;

	private int m_rank = 0;	// 高->低
	

	public void Initialize( int rank )
	{
		m_rank = rank;
		SetupSprite();
	}

	private void SetupSprite()
	{
		string spriteName = string.Empty;
		if( m_rank == 0 )
		{
			spriteName = "gd_icon_gol";
		}
		else if( m_rank == 1 )
		{
			spriteName = "gd_icon_sil";
		}
		else
		{
			spriteName = "gd_icon_brz";
		}
		m_rankObject.SetSprite( m_rankObject.atlas, m_rankObject.atlas.GetIndexByName(spriteName), false );
	}
}
