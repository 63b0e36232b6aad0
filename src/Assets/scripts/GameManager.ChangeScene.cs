/*
 * Tears down the screen objects and per-scene resources held by the GameManager singleton, and
 * starts scene transitions. Each Destroy method destroys its screen GameObject and nulls the
 * field. Several of them keep textures or assets when nextScene is the same screen, so re-entering
 * it can reuse them. They read nextScene, which ChangeScene and ResumeScene set. ChangeScene
 * records the next and previous scenes, switches to the network-request state and starts a master
 * fade-out unless one is already running.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using System;
using System.Security.Cryptography;
using SimpleJSON;

public partial class GameManager : EL_Singleton<GameManager>
{
	#region DESTROY
	public void DestroyGachaMain()
	{
		// The gacha manager may not exist, so it is only asked to prepare for destruction when an
		// instance is found.
		var mgr = EL_Singleton<GachaManager>.GetInstance();
		if ( mgr != null )
		{
			mgr.PrepareDestroy();
		}
		UnityEngine.Object.Destroy(gachaMain);
		gachaMain = null;
		{
			// Textures survive when the transition goes back into GACHA_MAIN, so reloading the
			// same screen keeps them.
			if (nextScene != SceneState.GACHA_MAIN)
			{
				Utils.DestroyTexture(ref gachaCardDataTexture);
				Utils.DestroyTexture(ref gachaBannerDataTexture);
				Utils.DestroyTexture(ref gachaDiscountIconTexture);
				Utils.DestroyTexture(ref gachaCardIconTexture);
				// Each display entry releases its own textures before the list is cleared. The
				// index is reset to 0 so the next visit starts from the first event gacha.
				if (m_multiEventGachaDisplayDataList != null && m_multiEventGachaDisplayDataList.Count > 0)
				{
					foreach (GachaEventDisplayData displayData in m_multiEventGachaDisplayDataList)
					{
						// テクスチャ破棄
						displayData.ReleaseTexture();
					}
					m_multiEventGachaDisplayDataList.Clear();
				}
				m_multiEventGachaDisplayDataList = null;
				m_multiEventGachaIndex = 0;
				// 新ガシャ
				if (EL_Singleton<PlayersStatus>.GetInstance().getIsNewGacha() == 1)
				{
					// These assets are only disposed when the player status reports the new gacha
					// mode as 1.
					if (m_GachaBGAsset != null)
					{
						// リソース破棄
						foreach (var item in m_GachaBGAsset.Values)
						{
							item.Dispose();
						}
					}

					if (m_GachaFree10ShotButtonAsset != null)
					{
						foreach (var item in m_GachaFree10ShotButtonAsset.Values)
						{
							item.Dispose();
						}
					}


					Utils.DestroyTexture(ref m_NewGachaCrystalDiscountIconTexture);
					Utils.DestroyTexture(ref m_NewGachaCrystalCardTexture);
					Utils.DestroyTexture(ref m_NewGachaCrystalCharaTexture);
					Utils.DestroyTexture(ref m_NewGachaCrystalCharaTexture);

					m_GachaNewData = null;
				}
			}
		}
	}

	public void DestroyFriendMain()
	{
		UnityEngine.Object.Destroy(friendMain);
		friendMain = null;
	}

	public void DestroyResult()
	{
		UnityEngine.Object.Destroy(resultMain);
		resultCardTextures = null;
		questReward = null;
		m_rewardAdData = null;
		m_rewardAdImages = null;
		m_submissionRecvData = null;
		// Each optional result payload is released before its reference is dropped, so it does not
		// outlive the result screen.
		if (m_evDungeonPointData != null)
		{
			m_evDungeonPointData.Release();
			m_evDungeonPointData = null;
		}
		if (m_actScoreQuestData != null)
		{
			m_actScoreQuestData.Release();
			m_actScoreQuestData = null;
		}
		if (m_eveEventResultData != null)
		{
			m_eveEventResultData.Release();
			m_eveEventResultData = null;
		}
		if (m_eventPictBookResultData != null)
		{
			m_eventPictBookResultData.Release();
			m_eventPictBookResultData = null;
		}
		if (m_galleryData != null)
		{
			m_galleryData = null;
		}
		if (m_idolCats2Data != null)
		{
			m_idolCats2Data.Release();
			m_idolCats2Data = null;
		}
		if (m_addResultDialogData != null)
		{
			m_addResultDialogData.Release();
			m_addResultDialogData = null;
		}
		resultMain = null;
	}

	public void DestroyGuildMain()
	{
		UnityEngine.Object.Destroy( guildMain );
		guildMain = null;

		// The mission manager is reset after leaving the guild screen, guarded because its
		// instance may be absent.
		if (EL_Singleton<MissionManager>.GetInstance() != null)
			EL_Singleton<MissionManager>.I.SoftwareReset ();
	}

	// プレゼント受け取り
	public void DestroyPresentMain()
	{
		UnityEngine.Object.Destroy(presentMain);
		presentMain = null;
		// The present texture is kept when the next scene is the present screen again.
		if (nextScene != SceneState.PRESENT_MAIN)
		{
			Utils.DestroyTexture(ref presentTexture);
		}
	}

	public void DestroySerialCode()
	{
		UnityEngine.Object.Destroy(serialCode);
		serialCode = null;
	}

	public void DestroyPrologue()
	{
		UnityEngine.Object.Destroy(prologue);
		prologue = null;
		if (nextScene != SceneState.PROLOGUE)
		{
			Utils.DestroyTexture(ref tutorialChoosingCardTexture);
		}
	}

	public void DestroyVoteMain()
	{
		UnityEngine.Object.Destroy(m_voteMain);
		m_voteMain = null;
	}

	public void DestroyVoteResult()
	{
		UnityEngine.Object.Destroy(m_voteResult);
		m_voteResult = null;
	}

	public void DestroyGoldDungeon()
	{
		m_goldDungeonGroupList = null;
		m_GoldDungeonGroupInfo = null;
		m_GoldDungeonProductInfo = null;
		m_goldDungeonBuyProduct = null;
		m_goldDungeonAcceptReward = null;

		if ( m_goldDungeonAssets != null )
		{
			// Entries in the asset dictionary may be null and are skipped. The whole dictionary is
			// dropped afterwards.
			foreach( ResourceHolder asset in m_goldDungeonAssets.Values )
			{
				if( asset != null )
				{
					asset.Dispose();
				}
			}
			m_goldDungeonAssets = null;
		}
		UnityEngine.Object.Destroy(m_goldDungeon);
		m_goldDungeon = null;
	}

	public void DestroyEventPortal()
	{
		UnityEngine.Object.Destroy(m_eventPortal);
		m_eventPortal = null;
	}

	public void DestroyTowerDungeon()
	{
		UnityEngine.Object.Destroy(m_towerDungeon);
		m_towerDungeon = null;
	}

	public void DestroyPrizeBox()
	{
		// The prize box manager is prepared for destruction before its screen object is destroyed,
		// matching the gacha teardown order.
		var mgr = EL_Singleton<PrizeBoxManager>.GetInstance();
		if ( mgr != null )
		{
			mgr.PrepareDestroy();
		}

		// 新ガシャのリソース破棄
		if (nextScene != SceneState.PRIZE_BOX && m_GachaBGAsset != null)
		{
			// リソース破棄
			foreach (var item in m_GachaBGAsset.Values)
			{
				// The gacha background assets are disposed here as well, unless the transition
				// returns to PRIZE_BOX.
				item.Dispose();
			}
		}

		UnityEngine.Object.Destroy(prizeBoxMain);
		prizeBoxMain = null;
	}
	#endregion // DESTROY
	
	#region シーン遷移

	/// <summary>
	/// 次のシーンをセットし遷移する
	/// </summary>
	/// <param name="next">次のシーンステート</param>
	public void ChangeScene( SceneState next )
	{
		// A session start is sent only when the native purchase type is 0.
		if( Native.GetPurchaseType() == 0 ) {
			FoxPlugin.sendStartSession();
		}

		// The friend follow request goes out for every target except TITLE_MAIN, FATAL and
		// PROLOGUE.
		switch( next )
		{
			case SceneState.TITLE_MAIN:
			case SceneState.FATAL:
				break;

			default:
				if( next != SceneState.PROLOGUE )
				{
					SendFriendMutualFollowRequest();
				}
				break;
		}

		// A FATAL transition clears raid rematch state and all download-in-progress flags, then
		// releases raid and panel assets so nothing stale remains.
		if( next == SceneState.FATAL ) {
			m_raidRematchRoomData			= null;
			m_isRematchHost					= false;
			m_resourceHolderFieldModel		= null;
			m_isDownloadingMapResource		= false;
			m_isDownloadingNavigatorResource= false;
			m_isDownloadingRaidResource		= false;
			m_isDownloadingQuizOverrideInfoPanelData = false;
			m_isDownloadingSpotPictureQuizImage = false;
			ReleaseRaidAssetAllForBattle(false);

			// 配信テクスチャの破棄
			if (IsDefender())
			{
				ReleaseShoutTexture();
				ReleaseEventShoutThumbnailTexture();
			}

			// 一本勝負参加パネルのアセット破棄
			if( m_singleRaidPanelAsset != null ) {
				m_singleRaidPanelAsset.Dispose();
				m_singleRaidPanelAsset = null;
			}
		}

		// イベント確定BTL（赤深殿or大怪獣）なら「クエストシーン」ではなく「エリアシーン」を経由して敵詳細を開く
		if( next == SceneState.AREA && null != nextAreaData && nextAreaData.IsEventArea()) {
			// For example, a request for AREA with an event area queued becomes EVENT_QUEST_AREA
			// before anything is recorded.
			next = SceneState.EVENT_QUEST_AREA;
		}

		if(IS_CHANGE_DECK) {
			IS_CHANGE_DECK = false;
		}

		// nextScene is set before the screen teardown that reads it, and prevScene captures the
		// scene being left.
		nextScene = next;
		prevScene = currentScene;

		// Leaving a quest-type scene remembers it in questButtonScene for GetQuestButtonScene.
		switch( currentScene ) {
		case SceneState.WORLD:
		case SceneState.AREA:
		case SceneState.EVENT_QUEST_AREA:
		case SceneState.TOWER_DUNGEON:
		case SceneState.RAID_BATTLE:
		case SceneState.GOLD_DUNGEON:
		case SceneState.EVENT_PORTAL:
			questButtonScene = currentScene;
			break;
		}

		// エリアから救世主クエストを押した場合のみ救世主クエスト用の設定に切り替える
		if( nextScene == SceneState.EVENT_QUEST_AREA &&
		    currentScene != SceneState.EVENT_QUEST_AREA &&
		    null != nextAreaData ) {
			// Difficulty is only switched when entering the event quest area from a different
			// scene. SACRED_WORLD uses the stored per-area difficulty, and other types fall back
			// to the user difficulty.
			var eventAreaType = (Consts.EVENT_AREA_TYPE)nextAreaData.eventAreaType;
			switch(eventAreaType)
			{
				case Consts.EVENT_AREA_TYPE.SACRED_WORLD:
				{
					var difficulty = EL_Singleton<PlayersStatus>.I.GetUserAreaDifficultyMode(eventAreaType);
					EL_Singleton<GameManager>.I.SetUserDifficultyMode(difficulty);
					EL_Singleton<GameManager>.I.SetCurrentDifficultyMode(difficulty);
					break;
				}
				default:
					SetCurrentDifficultyMode(GetUserDifficultyMode());
					break;
			}
		}

		// The state machine moves to the network request step, which drives the rest of the
		// transition.
		CurrentState = State.NETWORKREQUEST;
		this.SetNetworkRequest();

		if( !EL_Singleton<FaderManager>.GetInstance().isFade( FaderManager.TYPE.MASTER ) )
		{
			FaderManager fader = EL_Singleton<FaderManager>.GetInstance();
			// The completion delegate is created once and cached in dzj. After each fade it
			// re-enables the GUI controller.
			if( dzj == null )
			{
				dzj = new FaderManager.OnFaderCompleteDelegate(
					()=>{
						EL_Singleton<EX2D_GUIController>.I.enable = true
					;});
			}
			fader.FadeOut_Master( dzj );
		}

	}

	//ChangeSceneのラッパー関数
	public void ChangeAreaScene(bool isEventCheck = true)
	{
		// Later checks override earlier ones, so a previous TOWER_DUNGEON wins over EVENT_PORTAL,
		// which wins over GOLD_DUNGEON, which wins over an event area.
		var checkScene = SceneState.AREA;
		if(isEventCheck && currentAreaData != null && currentAreaData.IsEventArea())
		{
			checkScene = SceneState.EVENT_QUEST_AREA;
		}

		if( m_prevQuestScene == SceneState.GOLD_DUNGEON )
		{
			checkScene = SceneState.GOLD_DUNGEON;
		}

		if (m_prevQuestScene == SceneState.EVENT_PORTAL)
		{
			checkScene = SceneState.EVENT_PORTAL;
		}

		if (m_prevQuestScene == SceneState.TOWER_DUNGEON)
		{
			checkScene = SceneState.TOWER_DUNGEON;
		}

		// Only a gold dungeon with a pending clear talk plays the epilogue first. The scene change
		// then runs from its callback instead of immediately.
		if( checkScene == SceneState.GOLD_DUNGEON &&
			HasStageClearTalk() == true )
		{
			SetClearStoryEpilogue( () =>
			{
				ChangeScene( checkScene );
			});
		}
		else
		{
			ChangeScene( checkScene );
		}
	}

	/// <summary>
	/// クエスト選択ボタンを押した際の遷移先のシーンを取得する
	/// </summary>
	/// <returns>遷移先シーンステート</returns>
	public SceneState GetQuestButtonScene()
	{
		int transition = EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_QUEST_BUTTON_TRANSITION();

		// When the config value is 1, the remembered quest scene is returned unless the player is
		// already in it. Any other case returns WORLD.
		if(	transition == 1 &&
			currentScene != questButtonScene )
		{
			return questButtonScene;
		}
		
		return SceneState.WORLD;
	}

	public void ResumeScene(GameManager.SceneState _next)
	{
		// Resuming skips ChangeScene's side effects. It only sets the target, enters the resume
		// preload state and requests the BGM download.
		nextScene		= _next;
		CurrentState	= State.PRELOAD_FOR_RESUME;

		RequestDownloadBGM();
	}
	#endregion // シーン遷移

}
