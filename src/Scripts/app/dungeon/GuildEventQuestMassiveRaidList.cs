using UnityEngine;

/// <summary>
/// イベントクエスト一覧の大規模レイドのルーム(ボス)
/// </summary>
public class GuildEventQuestMassiveRaidList : MonoBehaviour {

	[SerializeField]
	SysFontText text_name;
	[SerializeField]
	SysFontText text_level;
	[SerializeField]
	SysFontText text_limit;
	[SerializeField]
	exSprite m_hpGauge;
	[SerializeField]
	GameObject m_inRoomIcon;
	[SerializeField]
	GameObject m_myRoomIcon;

	private int m_roomIndex;
	private int m_questIndex;
	private GuildEventQuestMassiveRaidList.OnCloseCompleteDelegate onCloseCompleteDelegate;

	public delegate void OnCloseCompleteDelegate(int roomIndex, int questIndex);

	//表示等初期化処理
	public void Initialize(int roomIndex, int questIndex, QuestData questData, MassiveRaidEventInfoData.MassiveRaidRoomListData roomData, GuildEventQuestMassiveRaidList.OnCloseCompleteDelegate handle, GuildEventQuest guildEventQuestOwner)
	{
		m_roomIndex = roomIndex;
		m_questIndex = questIndex;
		onCloseCompleteDelegate = handle;

		text_name.Text = questData.title;
		text_level.Text = roomData.lv.ToString();
		text_limit.Text = roomData.limitTimeInfo;

		// ボスの残りHP
		float ratio = (roomData.maxHp > 0) ? (float)roomData.currentHp / roomData.maxHp : 0f;
		m_hpGauge.scale = new Vector2(ratio, 1f);

		m_inRoomIcon.SetActive(roomData.isInRoom());
		m_myRoomIcon.SetActive(roomData.isMyRoom());
	}

	public void OnPressedBG(EX2D_Button button)
	{
		if(onCloseCompleteDelegate != null) {
			onCloseCompleteDelegate(m_roomIndex, m_questIndex);
		}
	}
}
