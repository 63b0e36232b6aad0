/*
 * Area state between room setup and battle. Once the manager's preload ends, it downloads icon
 * textures for the non-NPC room members and hands them to GameManager. It then requests raid step
 * data for the user and the selected deck. A successful response is copied into PlayersStatus,
 * GameManager and the selected QuestData, and m_NextState is set to RaidAreaBattleStart. The
 * manager polls GetNextState, which returns this type until a callback sets m_NextState; a failed
 * preload, icon download or step request ends in a dialog that cancels the room, changes scene or
 * retries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RaidAreaLoadBattleData : AreaState
{
	// ------------------------------------------------------------------------

	#region エラー番号定数

	// アクション力不足
	private const int ERROR_SHORTAGE_ACTION = -1;

	// クリスタル魔法値不足
	private const int ERROR_SHORTAGE_CRYSTAL = -1;

	// デッキコスト超過
	private const int ERROR_DECK_COST_OVER = -2;

	// 防衛側無効な敵ID
	private const int ERROR_DEFENDER_INVALID_ENEMY = -121203;

	// イベント終了
	private const int ERROR_FINISHED_EVENT = -100;

	// ルームが存在していない
	private const int ERROR_NOT_EXIST_ROOM = -14040102;

	// チームにはいった後に実行した
	private const int ERROR_NOT_ENTER_TEAM = -14040106;

	#endregion
	// ------------------------------------------------------------------------
	// クエスト(バトル)スタート
	private Type m_NextState;

	// APIのリクエストを行ったかどうか
	private bool m_RequestedLoadData = false;

	public RaidAreaLoadBattleData()
	{
	}

	public override void Enter(RaidAreaManager manager)
	{
		base.Enter(manager);
		EL_Singleton<RaidManager>.I.UnlinkDisconnectEvent();

		// ルーム有効化
		if (EL_Singleton<RaidAreaDataHolder>.I.IsLeader() &&
		    !string.IsNullOrEmpty(EL_Singleton<RaidAreaDataHolder>.I.RoomData.passCode))
		{
			// Sent only when the local user leads the room and the room has a non-empty pass code.
			EL_Singleton<RaidManager>.GetInstance().GetWebSocket().SendChangeTimeOut(false);
		}
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Good, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		EL_Singleton<RaidManager>.GetInstance().GetWebSocket().ResetPassedTime();
		EL_Singleton<RaidManager>.GetInstance().GetWebSocket().ResetTimeoutSec();

		// The close and heartbeat-loss callbacks become empty lambdas, so a socket drop while this
		// state waits on HTTP requests triggers nothing through them.
		EL_Singleton<RaidManager>.GetInstance().GetWebSocket().SetWSClosed(_code => { });
		EL_Singleton<RaidManager>.GetInstance().GetWebSocket().HeartbeatDisconnected = () => { };
	}

	/// <summary>
	/// Polled every frame. It waits while the manager preloads, then acts once: it either opens the
	/// preload-failure dialog or starts the icon request. m_RequestedLoadData is never cleared
	/// here, so later frames return at once while the callbacks finish the work.
	/// </summary>
	public override void Update(float deltaTime)
	{
		// すでにAPIを送信もしくは受信している場合は何もしない
		if (m_RequestedLoadData)
		{
			return;
		}

		// 先読みを行っている場合は抜ける
		if (m_Manager.IsPreloading)
		{
			return;
		}

		if (!m_Manager.IsPreloadSuccess)
		{
			// Set before the dialog opens so the following frames do not open it again.
			m_RequestedLoadData = true;
			m_Manager.DestroyWebSocket();
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(
				RaidAreaUIController.DialogType.OK,
				GameString.GetString("NETWORK_ERROR_OK"),
				null,
				_result => { CancelRoom(); });
			return;
		}

		// 防衛メンバーのアイコン取得
		LoadDefenceMemberIcon();

		m_RequestedLoadData = true;
	}

	/// <summary>
	/// Returning this state's own type tells the manager to stay; only BattleStart and CancelRoom
	/// set m_NextState.
	/// </summary>
	public override System.Type GetNextState()
	{
		if (m_NextState != null)
		{
			return m_NextState;
		}
		return GetType();
	}

	private void BattleStart()
	{
		m_NextState = typeof(RaidAreaBattleStart);
	}

	/// <summary>
	/// Destroys the socket and the RaidRoom UI and resets the selection to deck -1 and enemy 0. The
	/// move to RaidAreaStart happens on the next GetNextState poll.
	/// </summary>
	private void CancelRoom()
	{
		m_Manager.DestroyWebSocket();
		EL_Singleton<RaidAreaUIController>.I.DestroyUI<RaidRoom>();
		EL_Singleton<RaidAreaDataHolder>.I.SelectDeckNo = -1;
		EL_Singleton<RaidAreaDataHolder>.I.SelectEnemyId = 0;
		m_NextState = typeof(RaidAreaStart);
	}

	/// <summary>
	/// Collects icon paths for members whose memberID is not 0 (NPCs), in MemberList order. The
	/// callback walks MemberList again with the same skip, so for members [NPC, A, NPC, B] the
	/// request is [A, B], and texList[0] pairs with A and texList[1] with B. MemberList has to stay
	/// unchanged until the callback runs.
	/// </summary>
	private void LoadDefenceMemberIcon()
	{
		List<string> iconURLList = new List<string>();

		foreach (RaidRoomInfoData.RoomMemberData roomMemberData in EL_Singleton<RaidAreaDataHolder>.I.MemberList)
		{
			// NPCの場合はスルー
			if (roomMemberData.memberID == 0)
			{
				continue;
			}

			iconURLList.Add(Utils.GetCardIconPath(roomMemberData.cardName));
		}

		// アイコン画像取得リクエスト
		NetworkRequestManager.GetInstance().requestImagesByPath(iconURLList, OnLoadDefenceMemberIconComplete);
	}

	/// <summary>
	/// On failure, a yes/no network dialog retries the whole icon request on 1 and otherwise
	/// switches to the FATAL scene. On success the icons are stored and the step request is
	/// chained, so battle data is only fetched after the icons arrive.
	/// </summary>
	private void OnLoadDefenceMemberIconComplete(int result, Texture2D[] texList)
	{
		if (result < 0)
		{
			// エラー画面を開く.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (Action<int>)delegate(int ret)
			{
				if (ret == 1)
				{
					// リトライ選択時はアイコンの再取得を行う.
					LoadDefenceMemberIcon();
				}
				else
				{
					m_Manager.GameManagerChangeScene(GameManager.SceneState.FATAL);
				}
			});
		}
		else
		{
			// アイコンデータリストを作成
			List<CommonIconData> commonIconList = new List<CommonIconData>();

			int i = 0;
			foreach (RaidRoomInfoData.RoomMemberData roomMemberData in EL_Singleton<RaidAreaDataHolder>.I.MemberList)
			{
				// NPCの場合はスルー
				if (roomMemberData.memberID == 0)
				{
					continue;
				}

				CommonIconData data = new CommonIconData();
				data.cardID = roomMemberData.cardId;
				data.attr = roomMemberData.cardAttr;
				data.image = texList[i];

				commonIconList.Add(data);

				i++;
			}

			// 防衛メンバーアイコン情報を設定.
			EL_Singleton<GameManager>.GetInstance().SetDefenceIconList(commonIconList);

			// ゲームサーバーから戦闘情報取得.
			int userId = EL_Singleton<RaidAreaDataHolder>.GetInstance().UserStatusData.userId;
			int deckNo = EL_Singleton<RaidAreaDataHolder>.GetInstance().SelectDeckNo;
			// OnRaidStep receives the result; its retry branch issues this same request again.
			NetworkRequestManager.GetInstance().RequestRaidStepData(userId, deckNo, OnRaidStep);
		}
	}

	/// <summary>
	/// The specific error codes are checked first, then any other negative code or a null
	/// resultData is treated as a network error. Only the last branch, with a non-negative code and
	/// data present, fills the game state and starts the battle.
	/// </summary>
	private void OnRaidStep(int resultu, QuestStepResultData resultData)
	{

		if (resultu == ERROR_SHORTAGE_ACTION)
		{
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(
				RaidAreaUIController.DialogType.OK,
				string.Format(GameString.GetString("STAGE_ERROR_MP_MAX")),
				null,
				result => { CancelRoom(); });
		}
		else if (resultu == ERROR_DECK_COST_OVER)
		{
			// OK (1) closes the socket and opens the CARD_MAIN scene to rework the deck; the other
			// choice cancels the room.
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(
				RaidAreaUIController.DialogType.OK_CANCEL,
				GameString.GetString("STAGE_ERROR_DECK_COST"),
				null,
				result =>
				{
					if (result == 1)
					{
						m_Manager.DestroyWebSocket();
						m_Manager.GameManagerChangeScene(GameManager.SceneState.CARD_MAIN);
					}
					else
					{
						CancelRoom();
					}
				});
		}
		else if (resultu == ERROR_DEFENDER_INVALID_ENEMY)
		{
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(
				RaidAreaUIController.DialogType.OK,
				"Invalid Enemy.",
				null,
				result => { CancelRoom(); });
		}
		else if (resultu == ERROR_FINISHED_EVENT)
		{
			// 終了通知
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(
				RaidAreaUIController.DialogType.OK,
				GameString.GetString("RAID_ERROR_EVENT_FINISHED"),
				null,
				_result =>
				{
					// The room is not reopened here: the socket is closed and the user returns to
					// the world scene.
					m_Manager.DestroyWebSocket();
					m_Manager.GameManagerChangeScene(GameManager.SceneState.WORLD);
				});
		}
		else if (resultu == ERROR_NOT_EXIST_ROOM)
		{
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(
				RaidAreaUIController.DialogType.OK,
				GameString.GetString("RAID_ERROR_NOT_ENTER_TEAM"),
				null,
				result => { CancelRoom(); });
		}
		else if (resultu == ERROR_NOT_ENTER_TEAM)
		{
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(
				RaidAreaUIController.DialogType.OK,
				GameString.GetString("RAID_ERROR_TEAM_NOT_EXIST_IN_GETSTEP_API"),
				null,
				result => { CancelRoom(); });
		}
		else if (resultu < 0 || null == resultData)
		{
			// エラー画面を開く.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, resultu, (Action<int>)((ret) =>
			{
				// 0 gives up: a tutorial raid returns to the world scene and a normal one cancels
				// the room. Any other choice re-sends the step request with the current user id
				// and deck.
				if (ret == 0)
				{
					if (EL_Singleton<RaidAreaDataHolder>.I.IsTutorial)
					{
						m_Manager.DestroyWebSocket();
						m_Manager.GameManagerChangeScene(GameManager.SceneState.WORLD);
					}
					else
					{
						CancelRoom();
					}
				}
				else
				{
					// ゲームサーバーから戦闘情報取得.
					int userId = EL_Singleton<RaidAreaDataHolder>.GetInstance().UserStatusData.userId;
					int deckNo = EL_Singleton<RaidAreaDataHolder>.GetInstance().SelectDeckNo;
					NetworkRequestManager.GetInstance().RequestRaidStepData(userId, deckNo, OnRaidStep);
				}
			}), 0);
		}
		else
		{
			PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
			// SetupLastExpData runs after this, so its snapshot comes from the status just
			// received.
			playersStatus.SetUserStatusData(resultData.userStatusData, true);
			playersStatus.SetupLastExpData();      // 戦闘開始時点の経験値を保存.
			playersStatus.saversIndex = -1;
			playersStatus.quizLog.Clear();
			playersStatus.ResetPvnMySaveData();
			playersStatus.ResetContinueToken();
			playersStatus.OnStartQuest();

			GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
			gameManager.ResetQuestIntermediateData();
			// 保持データ
			gameManager.SetMainDeckNo(EL_Singleton<RaidAreaDataHolder>.I.SelectDeckNo);
			gameManager.CostOverDeckStatusDownType = resultData.costOverDeckStatusDownType;
			gameManager.SetCurrentQuestStepData(resultData.questStepData);
			gameManager.SetSpecialPanelData(resultData.spPanelData);
			gameManager.SetNewQuizPanelData(resultData.nQPanelData);
			gameManager.SetDifficultyPanelData(resultData.dPanelData);
			gameManager.SetQuizGenrePanelData(resultData.gPanelData);
			gameManager.SetCharSpecialPanelDataList(resultData.charSpPanelDataList);
			gameManager.SetEnemySpPanelDataList(resultData.enemySpPanelDataList);
			gameManager.SetCharSpSupportDataList(resultData.spSupportDataList);
			gameManager.SetRevivalEffectData(resultData.revivalEffectData);
			gameManager.SetRevivalEnemyData(resultData.revivalEnemyData);
			gameManager.SetRepopEnemyData(resultData.repopEnemyData);
			gameManager.SetCurrentMultiAnswerQuizDataList(resultData.multiAnswerQuizDataList);
			gameManager.SetEndlessBattleData(resultData.endlessBattleData);
			gameManager.SetCollectPieceOfWishQuestData(resultData.collectPieceOfWishQuestData);
			gameManager.SetCollectVariousPieceQuestData(resultData.collectVariousPieceQuestData);
			gameManager.SetExGenrePanelData(resultData.exGenrePaneldata);
			gameManager.SetCardIdGroupData(resultData.cardIdGroupData);
			// All helper fields are cleared, so the battle starts without a helper.
			gameManager.currentHelper = null;
			gameManager.currentHelperJSONObject = null;
			gameManager.currentHelpUserStatusData = null;
			gameManager.currentHelpUserStatusJSONObject = null;
			// ヘルプ処理は一旦抜きで
			if (EL_Singleton<PlayersStatus>.GetInstance().currentStageId == 10)
			{
				gameManager.currentHelper = null;
			}
			
			gameManager.SetUserDeckDataList(resultData.userDeckDataList);
			gameManager.SetCurrentQuizDataList(resultData.quizDataList);

			// 参戦ボーナス
			gameManager.SetRaidAdditionalRewardCardList(resultData.raidAdditionalRewardCardList);
			gameManager.SetCoopQuizDataList(resultData.coopQuizDataList);
			gameManager.SetCoopMultiQuizDataList(resultData.coopMultiQuizDataList);
			gameManager.SetCoopYesNoQuizDataList(resultData.coopYesNoQuizDataList);
			gameManager.SetCoopBrainQuizDataList(resultData.coopBrainQuizDataList);
			gameManager.SetCoopSpotPictureQuizDataList(resultData.coopSpotPictureQuizDataList);
			gameManager.SetCurrentSSQuizInfosList(resultData.ssQuizInfosList);
			gameManager.SetLinkingPanelFinalAttackRatioList(resultData.singleRaidAttackFinalRatio);
			gameManager.SetSingleRaidPercentageAttackBase(resultData.singleRaidPercentageAttackBase);

			// 専用カットイン演出
			gameManager.SetCutInEffectData(resultData.cutInEffectData);
			gameManager.SetUserExAwakeInfo(resultData.userExAwakeInfo);

			// 3Dバトル用データ
			gameManager.SetSingle3dBattleData(resultData.single3dBattleData);

			// バトル中トーク用データ
			gameManager.SetTalkInBattleData(resultData.talkInBattleData);

			gameManager.IsPlayAfterBossStartTalk = true;

			playersStatus.isSaverFollow = 0;
			playersStatus.isSaverFollower = 0;
			
			// The selected quest is changed in place: supporters are converted from the step data
			// and its text becomes stageTitle before it is set as the current quest.
			QuestData questData = EL_Singleton<RaidAreaDataHolder>.I.GetSelectQuestData();
			
			// 協力者データのコンバート
			questData.ConvertSupporterListFromQuestStepData(resultData.questStepData);
			
			// 選択中クエストデータ割り当て.
			
			questData.stageTitle = questData.text;
			
			gameManager.SetCurrentQuestData(questData);
			
			gameManager.defenderTotalDamageNum = 0;
			
			// レイド情報設定.
			gameManager.m_RaidStepData = resultData.raidData;
			
			// 初期化
			EL_Singleton<PlayersStatus>.GetInstance().SetDefenderTutorialStatus(-1);
			
			// Only sets m_NextState; the switch to RaidAreaBattleStart happens when the manager
			// next calls GetNextState.
			BattleStart();
		}
	}
}
