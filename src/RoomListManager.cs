using System;
using UnityEngine;

/// <summary>
/// 参加できるルームの一覧（見つからない時の表示とタッチの切り替えを含む）
/// </summary>
public class RoomListManager : MonoBehaviour
{
	public RoomList roomList;

	[SerializeField]
	private GameObject m_notFoundText;

	private Action m_onDisableTouch;
	private Action m_onEnableTouch;

	/// <param name="onDisableTouch">カードステータスを開く時（他のタッチを止める）</param>
	/// <param name="onEnableTouch">カードステータスを閉じた時</param>
	public void Initialize(Action onDisableTouch, Action onEnableTouch)
	{
		// Must run before Open, which uses these callbacks.
		m_onDisableTouch = onDisableTouch;
		m_onEnableTouch = onEnableTouch;
		roomList.Initialize();
		SetActiveNotFoundText(false);
	}

	public void Open(RaidRoomListData data, RoomList.OnHelperPressedDelegate onSelectRoom, Action onOpenCardStatusView, Action onClosedCardStatusView)
	{
		roomList.Setup();
		// The touch lock from Initialize runs before the caller's own handler, both on open and on
		// close. A null handler is skipped.
		roomList.SetCardStatusViewDelegate(
			() => {
				if (m_onDisableTouch != null) m_onDisableTouch();
				if (onOpenCardStatusView != null) onOpenCardStatusView();
			},
			() => {
				if (m_onEnableTouch != null) m_onEnableTouch();
				if (onClosedCardStatusView != null) onClosedCardStatusView();
			});
		roomList.SetHelperListData(data, onSelectRoom);
		roomList.OpenList(0.2f);

		// The count comes from the holder's valid-room filter, not from the raw data.
		SetActiveNotFoundText(EL_Singleton<RaidAreaDataHolder>.I.GetValidRoomListInfo(data).Count <= 0);
	}

	public void SetActiveRoomList(bool isActive)
	{
		roomList.gameObject.SetActive(isActive);
	}

	public void SetActiveNotFoundText(bool isActive)
	{
		m_notFoundText.SetActive(isActive);
	}

	// サブミッションの表示に切り替える
	public void ChangeView(bool isShowSubMission)
	{
		roomList.ChangeView(isShowSubMission);
	}
}
