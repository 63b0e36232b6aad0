/*
 * Shows an area's name sprite and replays its title animation from the start.
 */
using UnityEngine;

public class AreaTitleAnimation : MonoBehaviour
{
	[SerializeField]
	private exSprite m_AreaNameSprite;
	[SerializeField]
	private Animation m_Animation;

	public void SetAreaSprite( int id )
	{
		// The id is zero-padded to three digits, so 7 gives "AreaName_007".
		string spriteName = "AreaName_" + string.Format( "{0:D3}", id );
		Utils.ReplaceSpriteByName( m_AreaNameSprite, spriteName );
	}

	public void PlayAnimation()
	{
		m_Animation.Stop();
		m_Animation.Play(); 
	}
}
