/*
 * Sets a facility logo on a dedicated title object, then opens the base awake dialog with an empty
 * title string, and afterwards lowers that title object by 12 units in local Y.
 */
using UnityEngine;


public class FacilityAreaAwakeDialog : CardAwakeDialog 
{
	[SerializeField] private FacilityAwakeInfoTitle m_facilityTitleBG = null;	/// 設備解放のみ 専用のタイトル

	/// <summary>
	/// 覚醒ダイアログを開く
	/// </summary>
	/// <param name="facilityLogoImage"></param>
	/// <param name="awakeSkills"></param>
	/// <param name="awakeSkillLevel"></param>
	/// <param name="closeCallback"></param>
	public void Open( Texture2D facilityLogoImage, SkillData[] awakeSkills, int awakeSkillLevel, System.Action closeCallback )
	{
		// The title is set up before the base Open call and moved after it; both steps are skipped
		// when no title object is assigned.
		if( m_facilityTitleBG != null )
		{
			m_facilityTitleBG.Setup( facilityLogoImage );
		}

		Open( string.Empty, awakeSkills, awakeSkillLevel, closeCallback );

		// title位置を修正している
		if( m_facilityTitleBG != null )
		{
			Vector3		localPos	= m_facilityTitleBG.transform.localPosition;
			localPos.y -= 12.0f;
			m_facilityTitleBG.transform.localPosition = localPos;
		}
	}
}
