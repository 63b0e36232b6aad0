using UnityEngine;

/// <summary>
/// 討伐エリアのポータルのイベントキャラクターのタップボイス
/// </summary>
public class RaidPortalCharaTapController : CharaTapControllerBase
{
	/// <summary>
	/// Resets the tap count. Voices stay null when the area data or its event info is missing.
	/// </summary>
	public void Init()
	{
		m_tapCount = 0;
		m_voiceDict = null;

		RaidAreaData areaData = EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData;
		if (areaData != null && areaData.eventInfo != null)
		{
			m_voiceDict = areaData.eventInfo.voiceDict;
		}
	}
}
