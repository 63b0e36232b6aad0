using UnityEngine;

/// <summary>
/// エリアマネージャ、救世主クエスト用.
/// </summary>
public class SacredWorldEventAreaManager : AssetBundleAreaManager
{
	/// <summary>
	/// 難易度の切り替えをエリアに反映する（救世主クエストの難易度はエリアの種類ごとに覚える）.
	/// </summary>
	/// <param name="newMode">切り替えた難易度.</param>
	public void ReflectSwichModeToAreaIconsInSacredWorldEvent( DifficultyMode newMode )
	{
		EL_Singleton<PlayersStatus>.GetInstance().SetUserAreaDifficultyMode( newMode, Consts.EVENT_AREA_TYPE.SACRED_WORLD );

		SwitchDifficultyMode( newMode );
		ReflectSwichModeToAreaIcons( newMode );
	}
}
