using UnityEngine;

/// <summary>
/// イベントクエスト一覧の会話のみのクエスト
/// </summary>
public class GuildEventQuestTalkScriptList : MonoBehaviour {

	[SerializeField]
	SysFontText text_name;
	[SerializeField]
	GameObject m_NewState;

	private int index;
	private GuildEventQuestTalkScriptList.OnCloseCompleteDelegate onCloseCompleteDelegate;

	public delegate void OnCloseCompleteDelegate(int result);

	//表示等初期化処理
	public void Open(int _index, QuestData _quest_data, GuildEventQuestTalkScriptList.OnCloseCompleteDelegate handle, bool isNew)
	{
		index = _index;
		onCloseCompleteDelegate = handle;

		text_name.Text = _quest_data.title;
		m_NewState.SetActive(isNew);
	}

	public void OnPressedBG(EX2D_Button button)
	{
		if(onCloseCompleteDelegate != null) {
			onCloseCompleteDelegate(index);
		}
	}
}
