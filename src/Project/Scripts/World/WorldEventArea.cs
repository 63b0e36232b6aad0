/*
 * Places a world-map event marker at a given local position, enables its collider, button and
 * name, and stores a press callback. It then shows either the supplied texture on the frame or the
 * default icon sprite. On a press it shows a version dialog and stops if the player's version flag
 * is set; otherwise it runs the callback once.
 */
using UnityEngine;

/// <summary>
/// ワールド用スプライト
/// </summary>
public class WorldEventArea : MonoBehaviour
{
	[SerializeField] private GameObject	m_collision;
	[SerializeField] private GameObject	m_icon;
	[SerializeField] private GameObject m_nameObj;
	[SerializeField] private GameObject	m_eventFrame;

	private System.Action	m_onPressedButton = null;

	/// <summary>
	/// 初期設定
	/// </summary>
	public void Initialize( Vector3 pos, Texture2D evTex, System.Action onPressedAction )
	{
		m_collision.GetComponent<EX2D_Button>().enabled = true;
		m_collision.GetComponent<BoxCollider>().enabled = true;
		m_nameObj.SetActive( true );

		m_onPressedButton = onPressedAction;
		gameObject.transform.localPosition = pos;

		exSprite sprite = m_icon.GetComponent<exSprite>();
		// The sprite is set in both cases, but the icon is only made visible when no texture is
		// supplied.
		sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName( "raid_on_02" ), false );

		if( evTex != null )	// 画像が用意されている場合
		{
            m_eventFrame.SetActive( true );
			m_eventFrame.GetComponent<Renderer>().material.mainTexture = evTex;
        }
		else
		{
        	m_icon.SetActive( true );
       	}
	}

	/// <summary>
	/// ボタンが押された
	/// </summary>
	private void OnPressedButton( EX2D_Button button )
	{
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance( );
		if( playerStatus.isInvalidDefenceVersion ){
			Utils.ShowInvalidVersionDialog( GameString.GetString( "RAID_ICON_ERROR_VERSION" ),null );
			return;
		}

		if( m_onPressedButton != null )
		{
			m_onPressedButton();
			// Clearing makes the callback one-shot, so later presses do nothing until Initialize
			// runs again.
			m_onPressedButton = null;
		}
	}
}
