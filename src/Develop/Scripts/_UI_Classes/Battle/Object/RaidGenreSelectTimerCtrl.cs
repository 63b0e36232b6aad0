/*
 * Draws a countdown with two digit sprites and floors negative input to 0. For 23.7 it shows 2 and
 * 3; below 10 it hides the tens sprite and shifts the ones sprite over.
 */
using UnityEngine;

public class RaidGenreSelectTimerCtrl : MonoBehaviour
{
	[SerializeField]
	private exSprite m_timer_1;
	[SerializeField]
	private exSprite m_timer_10;


	public void UpdateTimer( float time )
	{
		if( time < 0 )
		{
			time = 0;
		}

		int num1 = (int)time % 10;
		int num10 = (int)( time / 10 );

		m_timer_1.SetSprite(m_timer_1.atlas, m_timer_1.atlas.GetIndexByName("q" + num1),false);
	
		if( num10 > 0 )
		{
			m_timer_10.SetSprite(m_timer_10.atlas, m_timer_10.atlas.GetIndexByName("q" + num10),false);
		}
		else
		{
			m_timer_1.gameObject.transform.localPosition = new Vector3(2.0f,0,0);
			m_timer_10.gameObject.SetActive(false);
		}
	}
}
