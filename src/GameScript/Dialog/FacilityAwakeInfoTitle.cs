/*
 * Shows either a banner texture or a name text as the facility title, hiding the other one.
 */
using UnityEngine;


public class FacilityAwakeInfoTitle : MonoBehaviour 
{
	[SerializeField] private MeshRenderer 	m_facilityBanner		= null;			/// 設備イメージ画像
	[SerializeField] private SysFontText 	m_facilityName			= null;			/// 設備名テキスト

	/// Function.
	/// <summary>
	/// Banner 画像がある場合はこれを前面に押し出し、そうでなかったら Nameと入力された名前を優先する
	/// </summary>
	/// <param name="banner">Banner.</param>
	/// <param name="facilityName">Name.</param>
	public void Setup( Texture2D banner = null, string facilityName = "" )
	{
		// The banner path runs only when a texture is passed and a renderer is assigned; otherwise
		// the name path runs, even if a texture was given.
		if( banner != null && m_facilityBanner != null )
		{
			Utils.SetRendererMainTexture( m_facilityBanner, banner, false );

			if( m_facilityName != null )
			{
				// 画像表示をするので
				m_facilityName.gameObject.SetActive( false );
			}
		}
		else
		{
			if( m_facilityName != null )
			{
				m_facilityName.Text = facilityName;
				m_facilityName.UpdateText();

				// The banner is hidden only when a name text exists, so with neither object
				// assigned nothing changes.
				if( m_facilityBanner != null )
				{
					m_facilityBanner.gameObject.SetActive( false );
				}
			}
		}
	}
}
