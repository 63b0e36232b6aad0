/*
 * Opens the join-room deck dialog for the quest selected in RaidAreaDataHolder and writes the
 * player's answer back into that holder. Each dialog is registered with RaidAreaUIController, so
 * the close callbacks fetch or destroy it through the controller instead of keeping their own
 * reference. The dialog can request a reward list, which opens a second registered dialog for the
 * same quest. The area interface methods are empty, so state and touch changes have no effect
 * here.
 */
using UnityEngine;


/// <summary>
/// レイドエリアのデッキ選択.
/// </summary>
public class RaidAreaDeckSelector : MonoBehaviour, RaidAreaUIInterface {

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize()
	{
		var questData = EL_Singleton<RaidAreaDataHolder>.I.GetSelectQuestData();
		OpenDeckSelecor(questData.id);

	}

	/// <summary>
	/// デッキセレクタを開く.
	/// </summary>
	private void OpenDeckSelecor(int questId) {
		var questData = EL_Singleton<RaidAreaDataHolder>.I.GetSelectQuestData();
		
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Area/Raid/RaidAreaJoinRoomDialog"));
		RaidAreaJoinRoomDialog dialog = obj.GetComponent<RaidAreaJoinRoomDialog>();
		dialog.transform.SetParent(EL_Singleton<RaidAreaUIController>.I.transform, false);
		
		string title = string.Empty;
		bool isEnableHurry = false;
		
		var bossGroup = EL_Singleton<RaidAreaDataHolder>.I.GetSelectBossGroup();
		// With no selected boss group the title stays empty.
		if(bossGroup != null) {
			title = bossGroup.title;
		}
		
		//スピードアップのアイテムが選択されているかどうか.
		if(EL_Singleton<RaidAreaDataHolder>.I.IsEnableBattleSpeedMode()
			&& EL_Singleton<RaidAreaDataHolder>.I.IsRoomMaker) {
			isEnableHurry = true;
		}

		//イベントデータが残っていたら書き換える
		string npcSerif = string.Empty;
		// Event data, when present, supplies the NPC line; otherwise an empty string is passed.
		if(EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo != null) {
			var eventInfo = EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo;
			npcSerif = eventInfo.deckSelectorNpcSerif;
		}
		
		dialog.Open(false, isEnableHurry, questData, title, npcSerif, 
		            OnCloseJoinRoomDialog, OnRequestOpenSubmissionDialog);

		// Registration lets OnCloseJoinRoomDialog find this dialog again through GetUI.
		EL_Singleton<RaidAreaUIController>.I.RegisterUI(dialog);
	}
	
	/// <summary>
	/// ダイアログを閉じた時点のコールバックを受け取る.
	/// </summary>
	/// <param name="isPressYES">YESが押された場合はtrue.</param>
	private void OnCloseJoinRoomDialog(bool isPressYES, int questId) {
		RaidAreaJoinRoomDialog joinRoomDialog = EL_Singleton<RaidAreaUIController>.I.GetUI<RaidAreaJoinRoomDialog>();
		// Without a registered dialog nothing is changed in the holder.
		if(joinRoomDialog == null) {
			return;
		}
		
		if (isPressYES) {
			//選択したデッキを取得する
			EL_Singleton<RaidAreaDataHolder>.I.SelectDeckNo = joinRoomDialog.getDeckNo();
		} else {
			// Declining clears the chosen room and resets the enemy id to 0.
			EL_Singleton<RaidAreaDataHolder>.I.SetSelectRoomInfo(null);
			EL_Singleton<RaidAreaDataHolder>.I.SelectEnemyId = 0;
		}
	}
	
	/// <summary>
	/// 報酬一覧を開きます.
	/// </summary>
	private void OnRequestOpenSubmissionDialog(int questId) {
		var questData = EL_Singleton<RaidAreaDataHolder>.I.GetSelectQuestData();
		
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Area/Raid/RaidAreaSubmissionDialog"));
		RaidAreaSubmissionDialog dialog = obj.GetComponent<RaidAreaSubmissionDialog>();
		dialog.transform.SetParent(EL_Singleton<RaidAreaUIController>.I.transform, false);
		// Rewards come from the selected quest's raidSubmissionRecvData, not from the questId
		// argument.
		dialog.Open(questData.raidSubmissionRecvData, OnCloseSubmissionDialog);
		EL_Singleton<RaidAreaUIController>.I.RegisterUI(dialog);
	}
	
	/// <summary>
	/// レイドの提出物ダイアログを閉じる.
	/// </summary>
	private void OnCloseSubmissionDialog() {
		// 削除
		EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidAreaSubmissionDialog>();
	}

	#region interface

	public void OnChangeAreaState(System.Type currentType, System.Type prevType)
	{
	}

	public void OnEnableTouch() {
	}

	public void OnDisableTouch() {
	}

	#endregion
}
