/*
 * Builds and tears down the game's screens. Each screen is a prefab loaded from Resources,
 * parented under GuiManager and usually started by its singleton manager's Init, and each Destroy
 * method destroys the stored GameObject and nulls its field so the next Invoke creates a fresh
 * one. The top and bottom menus are shared: InvokeTopMenu and InvokeBottomMenu create them once
 * and reuse them, while quest, vote, soft-reset and fatal paths destroy them. The two area screens
 * pick a message from catMessageData by catMessageIndex and advance the index only after the stage
 * data is set. Gold dungeon loading chains an area request, an asset download and a BGM download,
 * each retried through error dialogs, before CurrentState becomes CHANGE_SCENE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// シーン遷移・設定値・システム等の情報を保持するマネージャ.
/// シーン間で常に保持しているため本シーンに配置せず共通シーンに常駐しています.
/// </summary>
public partial class GameManager : EL_Singleton<GameManager>
{
	/// <summary>
	/// エリア画面を呼び出します.
	/// </summary>
	public void InvokeArea()
	{
		// Without area data there is nothing to build, so the scene switches to FATAL before
		// currentScene, the modes or the player's area id are touched.
		if (currentAreaData == null) {
			ChangeScene(SceneState.FATAL);
			return;
		}

		currentScene = SceneState.AREA;
		// Entering an area returns the quest, extra and PvN modes to their defaults, so a mode
		// chosen for an earlier quest does not carry into the next one.
		SetQuestMode( QUEST_MODE.NORMAL );
		SetQuestExMode( QUEST_EX_MODE.NONE );
		SetPvnExMode ( PVN_EX_MODE.NONE );
		EL_Singleton<PlayersStatus>.GetInstance().SetAreaId(currentAreaData.id);

		// Only non-event areas update the world ids. Entering an event area keeps currentWorldId,
		// nextWorldId and the player's world id from the last normal area.
		if( false == currentAreaData.IsEventArea()) {
			currentWorldId = currentAreaData.worldId;
			nextWorldId = currentAreaData.worldId;
			EL_Singleton<PlayersStatus>.GetInstance().SetWorldId(currentWorldId);
		}

		// A loaded area background holder selects the asset-bundle area prefab. Without one, the
		// built-in Area prefab is used.
		if( m_resourceHolderAreaBG != null ) {
			area = (GameObject)Instantiate( Resources.Load( "Prefabs/Area/AssetBundleArea" ));
		} else {
		area = (GameObject)Instantiate(Resources.Load("Prefabs/Area/Area"));
		}
		// Parenting under GuiManager and resetting local position, scale and rotation places the
		// screen at the GUI root, whatever transform the prefab was saved with.
		area.transform.parent = GuiManager.transform;
		area.transform.localPosition = Vector3.zero;
		area.transform.localScale = Vector3.one;
		area.transform.localRotation = Quaternion.identity;

		InvokeTopMenu(true);
		
		InvokeBottomMenu (BottomMenuManager.ID.QUEST, false);

		// 有効な文字列数調査
		int valid_num = 0;
		// Counting stops at the first null or empty string, so valid_num is the length of the
		// leading run of non-empty messages. For example, {"a", "b", "", "c"} gives 2, and "c" is
		// never shown.
		foreach (string str in catMessageData [0].msg) {
			if (str == null || str.Length <= 0) {
				break;
			}

			++valid_num;
		}

		// インデックスが有効文字列を越えていたらループしているかチェックしない
		if (catMessageIndex >= valid_num) {
			// With valid_num 2 and catMessageIndex 2, the index wraps to 0. When valid_num is 0
			// the index also becomes 0, and msg[0] is read.
			catMessageIndex = 0;
		}
		// Stage data is set only after AreaManager.Init completes. The index advances and the
		// master fade-in starts only after SetStageData completes, so the index moves once per
		// shown area and the screen stays faded until the area is ready.
		EL_Singleton<AreaManager>.GetInstance ().Init(currentAreaData, delegate() {
			// The message expression sits inside the callback, so it reads catMessageIndex as it
			// stands when Init calls back, not when InvokeArea was called.
			EL_Singleton<AreaManager>.GetInstance().SetStageData(currentAreaData, stageDataList, catMessageData[0].msg[catMessageIndex], delegate() {
				catMessageIndex++;
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
			});
		});
	}

	/// <summary>
	/// エリア（イベント用）画面を呼び出します.
	/// </summary>
	public void InvokeEventQuestArea()
	{
		// Missing area data sends the game to FATAL before any state changes.
		if( null == currentAreaData ) {
			ChangeScene(SceneState.FATAL);
			return;
		}

		currentScene = SceneState.EVENT_QUEST_AREA;
		SetQuestMode( QUEST_MODE.NORMAL );
		SetQuestExMode ( QUEST_EX_MODE.NONE );
		SetPvnExMode ( PVN_EX_MODE.NONE );
		EL_Singleton<PlayersStatus>.GetInstance().SetAreaId(currentAreaData.id);

		// eventAreaType is cast to the event area enum. Each listed type loads its own event
		// prefab, and any other value falls back to the same asset-bundle or built-in choice
		// InvokeArea makes. World ids are not updated on this path.
		switch((Consts.EVENT_AREA_TYPE)currentAreaData.eventAreaType ) {
		case Consts.EVENT_AREA_TYPE.DIE:
			area = (GameObject)Instantiate( Resources.Load("Prefabs/Area/Event/DieEventArea"));
			break;
		case Consts.EVENT_AREA_TYPE.KONY:
			area = (GameObject)Instantiate( Resources.Load("Prefabs/Area/Event/Kony/KonyEventArea"));
			break;
		case Consts.EVENT_AREA_TYPE.EVE:
			area = (GameObject)Instantiate( Resources.Load("Prefabs/Area/Event/EVE/EVEEventArea"));
			break;
		case Consts.EVENT_AREA_TYPE.SACRED_WORLD:
			area = (GameObject)Instantiate( Resources.Load("Prefabs/Area/Event/SacredWorld/SacredWorldEventArea"));
			break;
		case Consts.EVENT_AREA_TYPE.UHG:
			area = (GameObject)Instantiate( Resources.Load("Prefabs/Area/Event/UHG/UHGEventArea"));
			break;
		case Consts.EVENT_AREA_TYPE.ESTERELLA:
			area = (GameObject)Instantiate( Resources.Load("Prefabs/Area/Event/Esterella/EsterellaEventArea"));
			break;
		case Consts.EVENT_AREA_TYPE.MARELESS_REVERIE:
			area = (GameObject)Instantiate( Resources.Load("Prefabs/Area/Event/MarelessReverie/MarelessReverieEventArea"));
			break;
		default:
			if( m_resourceHolderAreaBG != null ) {
				area = (GameObject)Instantiate( Resources.Load( "Prefabs/Area/AssetBundleArea" ));
			} else {
			area = (GameObject)Instantiate(Resources.Load("Prefabs/Area/Area"));
			}
			break;
		}

		area.transform.parent = GuiManager.transform;
		area.transform.localPosition = Vector3.zero;
		area.transform.localScale = Vector3.one;
		area.transform.localRotation = Quaternion.identity;

		InvokeTopMenu( true );
		InvokeBottomMenu ( BottomMenuManager.ID.QUEST, false );

		// The message lookup runs only when catMessageData has a first entry with a non-empty msg
		// array. Otherwise catMessage stays empty and the index is not wrapped, though the
		// completion callback below still increments it.
		string catMessage = string.Empty;
		if( catMessageData != null && catMessageData.Length > 0 &&
			catMessageData[ 0 ].msg != null && catMessageData[ 0 ].msg.Length > 0)
		{
			// 有効な文字列数調査
			int valid_num = 0;
			foreach (string str in catMessageData [0].msg) {
				if (str == null || str.Length <= 0) {
					break;
				}

				++valid_num;
			}

			// インデックスが有効文字列を越えていたらループしているかチェックしない
			if (catMessageIndex >= valid_num) {
				catMessageIndex = 0;
			}

			// The message is captured here, before Init starts, so SetStageData receives this
			// string even if catMessageIndex changes while Init runs.
			catMessage = catMessageData[ 0 ].msg[ catMessageIndex ];
		}

		EL_Singleton<AreaManager>.GetInstance ().Init(currentAreaData, delegate() {
			EL_Singleton<AreaManager>.GetInstance().SetStageData(currentAreaData, stageDataList, catMessage, delegate() {
				catMessageIndex++;
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
			});
		});
	}

	/// <summary>
	/// クエスト画面を呼び出します.
	/// </summary>
	/// <param name="is_resume">しているかどうか.</param>
	/// <param name="is_play_bgm">BGMを再生するか.</param>
	public void InvokeQuest(bool is_resume, bool is_play_bgm = true)
	{
		currentScene = SceneState.QUEST;
		RenderSettings.ambientLight = Color.gray;
		
		quest = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/Quest"));


		quest.transform.parent = GuiManager.transform;
		quest.transform.localPosition = Vector3.zero;
		
		// An NPC manager is created only when step data exists and lists at least one NPC.
		if( currentQuestStepData != null && currentQuestStepData.npcDataList.Count > 0 )
		{
			m_NpcManageObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/NPC/NPCManager"));
			m_NpcManageObj.transform.parent = GuiManager.transform;
			m_NpcManageObj.transform.localPosition = Vector3.zero;
		}
		EL_Singleton<GameManager>.GetInstance().DeleteHelpers();

		// The camera attachment controller is added at most once. DestroyQuest destroys it and
		// nulls the field, so the next quest adds a new one.
		if( ( BattleCamera != null ) && ( m_battleCamAttachObjCtrl == null ) )
		{
			m_battleCamAttachObjCtrl = BattleCamera.gameObject.AddComponent< CameraAttachObjectController >( );
		}

		QuestManager quest_manager = EL_Singleton<QuestManager>.GetInstance();
		// Init runs before SetQuestData, and SetQuestData receives the field model holder before
		// it is disposed and nulled just below. Moving the dispose above this call would pass null
		// instead.
		quest_manager.Init(is_resume, is_play_bgm);
		
		quest_manager.SetQuestData(is_resume, m_resourceHolderFieldModel);

		// 背景モデルは一元管理しているので、破棄を行います
		if( m_resourceHolderFieldModel != null )
		{
			m_resourceHolderFieldModel.Dispose();
			m_resourceHolderFieldModel = null;
		}

		// The battle camera is registered for post effects only when the controller exists and the
		// field camera is disabled.
		if(BattleCamera != null && EL_Singleton<PostEffectController>.IsValid() == true && this.FieldCamera.enabled == false) {
			EL_Singleton<PostEffectController>.I.Register(BattleCamera);
		}
		// The quest screen runs without the shared menus, so both are destroyed. They are rebuilt
		// by the next screen that invokes them.
		currentHelperUserId = 0;
		DestroyTopMenu();
		DestroyBottomMenu();
	}

	/// <summary>
	/// デッキ編集を呼び出します.
	/// </summary>
	public void InvokeCardMain()
	{
		cardMain = (GameObject)Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardManager"));
		cardMain.transform.parent = GuiManager.transform;
		cardMain.transform.localPosition = new Vector3(0, 0, 0);
		// The card screen shows the bottom menu with CARD selected and leaves the top menu as it
		// was.
		InvokeBottomMenu (BottomMenuManager.ID.CARD, false);
	}

	/// <summary>
	/// デッキ編集を呼び出します.
	/// </summary>
	public void InvokeCardDeck()
	{
		// The card editing screen is built first, then opened on the DECK category.
		InvokeCardMain();
		EL_Singleton<EditCardManager>.GetInstance().Open(EditCardManager.Category.DECK, true);
	}

	/// <summary>
	/// ショップマネージャを呼び出します.
	/// </summary>
	public void InvokeShopMain()
	{
		// Only a warehouseStatus of exactly 1 loads ShopMainLv100. Any other value, including 0 or
		// 2, loads ShopMain.
		if (EL_Singleton<PlayersStatus>.GetInstance().warehouseStatus != 1) {
			// ショップは未完成の状態
			shopMain = (GameObject)Instantiate (Resources.Load ("Prefabs/Shop/ShopMain"));
		} else {
			// ショップはLv.MAXの状態
			shopMain = (GameObject)Instantiate (Resources.Load ("Prefabs/Shop/ShopMainLv100"));
		}
		shopMain.transform.parent = GuiManager.transform;
		shopMain.transform.localPosition = new Vector3(0, 0, 0);
		// ShopMain is initialised before the menus are shown, and the menu calls come after its
		// Init.
		EL_Singleton<ShopMain>.GetInstance().Init();

		InvokeBottomMenu (BottomMenuManager.ID.SHOP, false);
		
		InvokeTopMenu(true);
	}

	/// <summary>
	/// ガチャマネージャを呼び出します.
	/// </summary>
	public void InvokeGachaMain()
	{
		// No menu call is made here, so the top and bottom menus stay as the previous screen left
		// them.
		gachaMain = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaMain"));
		gachaMain.transform.parent = GuiManager.transform;
		gachaMain.transform.localPosition = new Vector3(0, 0, 0);
		EL_Singleton<GachaManager>.GetInstance().Init();
	}
	
	/// <summary>
	/// フレンドマネージャを呼び出します.
	/// </summary>
	public void InvokeFriendMain()
	{
		friendMain = (GameObject)Instantiate(Resources.Load("Prefabs/Friend/FriendMain"));
		friendMain.transform.parent = GuiManager.transform;
		friendMain.transform.localPosition = new Vector3(0, 0, 0);
		// Only the top menu is invoked. The bottom menu keeps its previous state.
		EL_Singleton<FriendManager>.GetInstance().Init();
		
		InvokeTopMenu(true);
	}

	/// <summary>
	/// 戦闘リザルトを呼び出します.
	/// </summary>
	public void InvokeResult()
	{
		// 防衛ラウンドリザルトを呼び出します.
		if(IsDefender()){
			// The prefab is chosen in priority order: defender first, then submission results when
			// the quest has a sub mission and receive data exists, then the plain result. Event
			// dungeon point data switches either non-defender branch to its event variant.
			resultMain = (GameObject)Instantiate( Resources.Load("Prefabs/Result/ResultMainDefender") );
		}else if( currentQuestData.isExistSubMission && (m_submissionRecvData != null) ) {
			string resource_path = "Prefabs/Result/ResultMainWithSubmission";
			if( m_evDungeonPointData != null ) {
				// イベントダンジョン用
				resource_path = "Prefabs/Result/EventResultMainWithSubmission";
			}
			resultMain = (GameObject)Instantiate( Resources.Load(resource_path) );
		}else{
			string resource_path = "Prefabs/Result/ResultMain";
			if( m_evDungeonPointData != null ) {
				// イベントダンジョン用
				resource_path = "Prefabs/Result/EventResultMain";
			}
			resultMain = (GameObject)Instantiate( Resources.Load(resource_path) );
		}
	
		resultMain.transform.parent = GuiManager.transform;
		resultMain.transform.localPosition = new Vector3(0, 0, 0);

		ResultManager result_manager = EL_Singleton<ResultManager>.GetInstance();
		result_manager.Init();
		result_manager.SetResultInfo(currentQuestData.title, currentQuestData.stageTitle);
		// Title and reward data are always set. Submission, event dungeon point and picture book
		// data are each passed only when non-null.
		result_manager.SetRewardData(questReward, m_rewardAdData, questLevelUp);
		
		if( null != m_submissionRecvData ) {
			// This runs whenever receive data exists, even when the defender or plain prefab was
			// chosen above, for example when isExistSubMission is false.
			result_manager.SetSubmissionResult(currentQuestData, m_submissionRecvData);
		}
		if( null != m_evDungeonPointData ) {
			result_manager.SetEventDungeonPointData( m_evDungeonPointData );
		}

		if ( null != m_eventPictBookResultData ) {
			result_manager.SetEventDungeonPictBookData( m_eventPictBookResultData );
		}
	}

	/// <summary>
	/// ギルドを開きます.
	/// </summary>
	public void InvokeGuildMain()
	{
		guildMain = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildMain"));
		guildMain.transform.parent = GuiManager.transform;
		guildMain.transform.localPosition = new Vector3(0, 0, 0);
		InvokeBottomMenu (BottomMenuManager.ID.TOURNAMENT, false);
		InvokeTopMenu(true);
		// Modes are reset only for a tournament that is not being resumed, so a resumed tournament
		// keeps its modes.
		if (!IsResumeGame() && IsTournament()) {
			SetQuestMode( QUEST_MODE.NORMAL );
			SetQuestExMode( QUEST_EX_MODE.NONE );
			SetPvnExMode ( PVN_EX_MODE.NONE );
		}
		EL_Singleton<GuildManager>.GetInstance().Init();
	}

	/// <summary>
	/// プレゼントを開きます.
	/// </summary>
	public void InvokePresentMain()
	{
		presentMain = (GameObject)Instantiate(Resources.Load("Prefabs/Present/PresentMain"));
		presentMain.transform.parent = GuiManager.transform;
		presentMain.transform.localPosition = new Vector3(0, 0, 0);
		EL_Singleton<PresentManager>.GetInstance().Init();
		// NONE is passed so the present screen shows the bottom menu with no tab selected.
		InvokeBottomMenu ( BottomMenuManager.ID.NONE, false );
		InvokeTopMenu(true);
	}

	/// <summary>
	/// シリアルコードを開きます.
	/// </summary>
	public void InvokeSerialCode()
	{
		serialCode = (GameObject)Instantiate(Resources.Load("Prefabs/SerialCode/SerialCodeMenu"));
		serialCode.transform.parent = GuiManager.transform;
		serialCode.transform.localPosition = new Vector3(0, 0, 0);
		// The serial code screen has no manager Init. It only builds the prefab and shows both
		// menus.
		InvokeBottomMenu ( BottomMenuManager.ID.NONE, false );
		InvokeTopMenu(true);
	}

	/// <summary>
	/// タイトルを呼び出します.
	/// </summary>
	public void InvokeTitleMain()
	{
		titleMain = (GameObject)Instantiate(Resources.Load("Prefabs/Title/TitleMain"));
		titleMain.transform.parent = GuiManager.transform;
		titleMain.transform.localPosition = new Vector3(0, 0, 0);
		EL_Singleton<TitleManager>.GetInstance().Init();

		// Each buff manager is cleared only when its singleton returns an instance. The enemy buff
		// data in PlayersStatus is cleared together with the enemy buffs.
		if( EL_Singleton<DeckManager>.GetInstance() != null )
		{
			EL_Singleton<DeckManager>.GetInstance().DestroyBuffAll();
		}
		
		if( EL_Singleton<EnemyManager>.GetInstance() != null )
		{
			EL_Singleton<EnemyManager>.GetInstance().DestroyBuffAll();
			EL_Singleton<PlayersStatus>.GetInstance().ClearEnemyBuffData();
		}
		
		if( EL_Singleton<FieldBuffManager>.GetInstance() != null )
		{
			EL_Singleton<FieldBuffManager>.GetInstance().DestroyBuffAll( false, false );
		}

		// プライズボックスへの遷移フラグを取得します.
		GetIsJumpFromPrizeBox();
		// The re-open index is set to -1 on every return to the title.
		reOpenEventDungeonIndex = -1;
		// トーククエストアイコンをタップ時のフラグをリセットする
		EL_Singleton<PlayersStatus>.GetInstance().isLastOpenTalkQuest = false;
	}

	/// <summary>
	/// Builds the prologue screen under the GUI root without touching menus, scene state or any
	/// manager.
	/// </summary>
	public void InvokePrologue()
	{
		prologue = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Tutorial/PrologueMain"));
		prologue.transform.parent = GuiManager.transform;
		prologue.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// ソフトリセットを行います.
	/// </summary>
	public void InvokeSoftWareReset()
	{
		// The flag stays true through the one-second wait in InvokeSoftWareResetImpl and is
		// cleared just before the scene changes to TITLE_MAIN.
		m_isSoftwareReset = true;

		DestroyTopMenu();
		DestroyBottomMenu();

		if (IsDefender()) {
			// ソフトリセットされた時はラウンド終了を送信出来ない状態なのでディフェンダーの場合は待機処理を止める
			StopCoroutine( "RaidWaitConnect" );
			// The raid loading object is removed here only for a defender. InvokeFatal removes it
			// for any player.
			if( null != m_raidLoadingObj ) {
				GameObject.Destroy( m_raidLoadingObj.gameObject );
				m_raidLoadingObj = null;
			}
		}

		if (IsCoop2P()) {
			ClearCoop2PMode();
		}

		// Pending works are released before the modes and resume flag are reset, and the menus
		// were already destroyed above.
		EL_Singleton<WorkManager>.GetInstance().ReleaseAllWorks();

		// ソフトリセット時にクエストのパターンをリセットします.
		// リセットを行っているのは、内部的な処理との兼ね合いでリセットのタイミングがずれるため.
		SetQuestMode(QUEST_MODE.NORMAL);
		SetQuestExMode(QUEST_EX_MODE.NONE);
		SetPvnExMode(PVN_EX_MODE.NONE);

		// ソフトリセットが実行される時点で、前プレイヤーのデータが残っているとまずいので、
		// 狩員かどうかのフラグを落とします
		SetResumeGame(false);

		// The loading flag is cleared here so a load interrupted by the reset does not leave it
		// set when the title starts.
		m_isLoading = false;

		// BGM volume and mute are restored only when SoundManager exists.
		if( EL_Singleton<SoundManager>.IsValid() == true )
		{
			EL_Singleton<SoundManager>.GetInstance().ResetCurrentBGMVolume();
			EL_Singleton<SoundManager>.GetInstance().SetUnMuteBGM();
		}

		// ソフトリセット演出処理を発動します.
		// この演出はソフトリセット完了後に自然に解除されるような挙動を取ります.
		StartCoroutine( InvokeSoftWareResetImpl() );
	}

	/// <summary>
	/// ソフトリセットの演出用処理.
	/// </summary>
	/// <returns></returns>
	IEnumerator InvokeSoftWareResetImpl()
	{
		// 処理の待機
		yield return new WaitForSeconds(1);

		m_isSoftwareReset = false;
		// The UI camera is re-enabled before the scene change to the title, after the one-second
		// wait.
		this.UICamera.enabled = true;
		ChangeScene( SceneState.TITLE_MAIN );
	}

	/// <summary>
	/// タイトル画面に戻ります.
	/// </summary>
	public void InvokeFatal()
	{
		DestroyTopMenu();
		DestroyBottomMenu();

		// The shop dialog is found by its exact clone name among GuiManager's direct children. A
		// differently named or deeper dialog is not removed.
		Transform shop_dialog = EL_Singleton<GameManager>.GetInstance().GuiManager.transform.FindChild("ShopDialog(Clone)");
		
		if (null != shop_dialog) {
			GameObject go = shop_dialog.gameObject;
			if( null != go ) {
				UnityEngine.Object.Destroy( go );
			}
		}
		// Unlike the soft reset, the raid loading object is removed here whatever the player's
		// role.
		if( null != m_raidLoadingObj ) {
			GameObject.Destroy( m_raidLoadingObj.gameObject );
			m_raidLoadingObj = null;
		}
		EL_Singleton<WorkManager>.GetInstance().ReleaseAllWorks();

		SetQuestMode(QUEST_MODE.NORMAL);
		SetQuestExMode(QUEST_EX_MODE.NONE);
		SetPvnExMode(PVN_EX_MODE.NONE);

		SetResumeGame(false);
		
		// The dialog prefab is instantiated without keeping a reference. Its text and behaviour
		// are then set through the DialogManager singleton.
		Instantiate(Resources.Load("Prefabs/System/Dialog"));

		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("FATAL_ERROR"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		// The scene changes to TITLE_MAIN only after the dialog closes, whatever result value it
		// reports, and the UI camera is re-enabled then.
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((int result)=> {
			ChangeScene( SceneState.TITLE_MAIN );
			this.UICamera.enabled = true;
		});
	}

	/// <summary>
	/// トップメニューを呼び出します.
	/// </summary>
	public void InvokeTopMenu( bool isNormalFrame = true )
	{
		// The top menu is created once. Later calls keep the instance and only switch its frame
		// type, so Init runs only on creation.
		if(topMenu == null)
		{
			topMenu = (GameObject)Instantiate(Resources.Load("Prefabs/TopMenu/TopMenu"));
			topMenu.transform.parent = GuiManager.transform;
			topMenu.transform.localPosition = Vector3.zero;
			topMenu.transform.localScale = Vector3.one;
			topMenu.transform.localRotation = Quaternion.identity;
			EL_Singleton<TopMenuManager>.GetInstance().Init( isNormalFrame );
		}
		else
		{
			EL_Singleton<TopMenuManager>.GetInstance().ChangeMenuType( isNormalFrame );
		}
	}

	/// <summary>
	/// ボトムメニューを呼び出します.
	/// </summary>
	public void InvokeBottomMenu( BottomMenuManager.ID id, bool isFrameEnable = false )
	{
		// The bottom menu is created once, but Init(id) runs on every call, so each call reselects
		// the tab even when the menu already exists.
		if(bottomMenu == null)
		{
			bottomMenu = (GameObject)Instantiate(Resources.Load("Prefabs/BottomMenu/BottomMenu"));
			bottomMenu.transform.parent = GuiManager.transform;
			bottomMenu.transform.localPosition = Vector3.zero;
			bottomMenu.transform.localScale = Vector3.one;
			bottomMenu.transform.localRotation = Quaternion.identity;
		}
		EL_Singleton<BottomMenuManager>.GetInstance().Init(id);
	}

	/// <summary>
	/// 投票画面の呼び出す.
	/// </summary>
	public void InvokeEventVoteMain()
	{
		m_voteMain = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Vote/VoteMain"));
		m_voteMain.transform.parent = GuiManager.transform;
		m_voteMain.transform.localPosition = Vector3.zero;
		// Both menus are removed for the vote screen.
		EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
		EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();
	}

	/// <summary>
	/// タイトルを削除します.
	/// </summary>
	public void DestroyTitleMain()
	{
		Destroy(titleMain);
		titleMain = null;
	}

	/// <summary>
	/// ゴールドダンジョン画面を呼び出します
	/// </summary>
	public void InvokeGoldDungeon()
	{
		// The gold dungeon object is stored in m_goldDungeon only after the menus are set up.
		GameObject gold_dungeon = (GameObject)Instantiate(Resources.Load("Prefabs/GoldDungeon/GoldDungeonManager"));
		gold_dungeon.transform.parent = GuiManager.transform;
		gold_dungeon.transform.localPosition = new Vector3(0, 0, 0);

		InvokeTopMenu();
		InvokeBottomMenu(BottomMenuManager.ID.QUEST, false);

		m_goldDungeon = gold_dungeon;
	}

	/// <summary>
	/// プライズボックスを呼び出します.
	/// </summary>
	public void InvokePrizeBox()
	{
		prizeBoxMain = (GameObject)Instantiate(Resources.Load("Prefabs/Event/PrizeBox/PrizeBoxMain"));
		prizeBoxMain.transform.parent = GuiManager.transform;
		prizeBoxMain.transform.localPosition = new Vector3(0, 0, 0);
		EL_Singleton<PrizeBoxManager>.GetInstance().Init();
	}

	/// <summary>
	/// ゴールドダンジョンのエリアのDLを開始します
	/// </summary>
	void OnGoldDungeonAreaRequestComplete(int result) {
		// A negative result is a failure. NO on the retry dialog goes to FATAL, and any other
		// answer sends a new area action with this method as its handler, so retries repeat until
		// success or NO. A zero or positive result starts the asset download.
		if( result < 0 ) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int retryResult) {
				if( retryResult == DialogManager.RESULT_NO ) {
					ChangeScene(SceneState.FATAL);
				} else {
					GoldDungeonAreaAction action = new GoldDungeonAreaAction();
					action.OnComplete += OnGoldDungeonAreaRequestComplete;
					action.Connect();
				}
			}, 0);
		} else {
			DownloadGoldDungeonAssets();
		}
	}

	/// <summary>
	/// ゴールドダンジョンで使うアセットのDLを開始します
	/// </summary>
	void DownloadGoldDungeonAssets() {
		GoldDungeonGroupList groupList = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonGroupList();

		List<LoadCommand> commandList = new List<LoadCommand>();
		// Background and opening animation keys get the "gdb_" prefix and group icons get "gdi_".
		// For example, bg "x" gives "gdb_x". The opening animation is added only when its name is
		// non-empty, and icons only when a group list exists.
		string cachePath = "gdb_" + groupList.gldD.bg;
		commandList.Add( new LoadCommand( cachePath, groupList.gldD.bgv, string.Empty ) );

		if( string.IsNullOrEmpty( groupList.gldD.opAnmAst ) == false ) {
			string opCachePath = "gdb_" + groupList.gldD.opAnmAst;
			commandList.Add( new LoadCommand( opCachePath, groupList.gldD.opAnmAstV, string.Empty ) );
		}

		if( groupList.gldGr != null ) {
			foreach(GoldDungeonGroupList.Group group in groupList.gldGr) {
				string key = "gdi_" + group.ic;
				commandList.Add( new LoadCommand(key, group.av, string.Empty) );
			}
		}

		// An empty result dictionary counts as failure. Closing the dialog restarts the whole
		// download with a newly built command list. Otherwise the holders are stored before the
		// BGM step begins.
		EL_Singleton<ResourceManager>.GetInstance().Load( commandList, delegate(Dictionary<string, ResourceHolder> res) {
			if( res.Count <= 0 ) {
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, -20000, delegate(int result){
					DownloadGoldDungeonAssets () ;
				}, 0);
			} else {
				m_goldDungeonAssets = res;
				DownloadGoldDungeonBGM();
			}
		}, null, null);
	}

	/// <summary>
	/// ゴールドダンジョンで使うBGMのDLを開始します
	/// </summary>
	void DownloadGoldDungeonBGM() {
		List<SoundManager.BGM> bgmIds = new List<SoundManager.BGM>();

		GoldDungeonGroupList list = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonGroupList();
		// At most one BGM is requested. When the list or its gldD is null, no download runs and
		// the state moves straight to CHANGE_SCENE.
		if(null != list && null != list.gldD){
			bgmIds.Add((SoundManager.BGM)list.gldD.bgm);
		}

		if( bgmIds.Count > 0 ) {
			// A failed BGM download retries only the BGM step. The assets already stored in
			// m_goldDungeonAssets are kept.
			EL_Singleton<SoundManager>.GetInstance().RequestDownloadBGM(bgmIds, delegate(int result) {
				if(result < 0) {
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate(int _result) {
						DownloadGoldDungeonBGM();
					}, 0);
				} else {
					CurrentState = State.CHANGE_SCENE;
				}
			});
		} else {
			CurrentState = State.CHANGE_SCENE;
		}
	}

	/// <summary>
	/// 戦闘画面を削除します.
	/// </summary>
	public void DestroyBattle()
	{
		if( EL_Singleton<QuizManager>.GetInstance() != null )
		{
			// The quiz manager's single raid battle data is released only when that singleton
			// returns an instance.
			EL_Singleton<QuizManager>.GetInstance().ReleaseSingleRaidBattleData();
		}
		Destroy(m_battleField);
		m_battleField = null;
		Destroy(_battleUI);
		_battleUI = null;

		// 背景天候エフェクトを復活させます.
		if(currentQuestData.d_Weather == QuestData.Weather.Fireworks 
		   || currentQuestData.d_Weather == QuestData.Weather.Ghost
		   || currentQuestData.d_Weather == QuestData.Weather.Bubble) {
			// The weather effect is re-enabled only for Fireworks, Ghost or Bubble. Other weather
			// types are left as they are.
			EL_Singleton<QuestManager>.GetInstance().SetActiveWeatherEffect(true);
		}

		// レイドコンテンツで利用していたバトル用の素材を強制破棄します
		ReleaseRaidAssetAllForBattle(false);

		// ディフェンダーの場合は抜け時に消しておく
		if (IsDefender()) {
			// Shout textures are released here only for a defender.
			ReleaseShoutTexture();
			ReleaseEventShoutThumbnailTexture();
		}

		if( null != BattleCamera ) {
			// The blur component is removed from the battle camera so it does not stay attached
			// into the next screen.
			RaidQuizEffectBlur blur = BattleCamera.GetComponent<RaidQuizEffectBlur>();
			if( null != blur ) {
				Destroy( blur );
			}
		}

		if (null != m_singleRaidPanelAsset) {
			// The panel asset is disposed and nulled, so a second call skips this block.
			m_singleRaidPanelAsset.Dispose();
			m_singleRaidPanelAsset = null;
		}
	}

	/// <summary>
	/// ワールドを削除します.
	/// </summary>
	public void DestroyWorld()
	{
		Destroy(world);
		world = null;
	}

	/// <summary>
	/// トップメニューの表示を切り替えます.
	/// </summary>
	/// <param name='active'>
	/// Display information. 有効にするか.
	/// </param>
	public void ActiveTopMenu(bool active)
	{
		if(topMenu == null) return;
		
		topMenu.SetActive(active);
		// When the menu is hidden while its list is scaling, EX2D_GUIController is enabled.
		// Showing the menu never changes that controller.
		if (!active && EL_Singleton<TopMenu>.IsValid() && EL_Singleton<TopMenu>.I.IsScalingList)
		{
			EL_Singleton<EX2D_GUIController>.I.enable = true;
		}
	}

	/// <summary>
	/// トップメニューを削除します.
	/// </summary>
	public void DestroyTopMenu()
	{
		Destroy(topMenu);
		topMenu = null;
	}

	/// <summary>
	/// ボトムメニューの表示を切り替えます.
	/// </summary>
	/// <param name='active'>
	/// Display information. 有効にするか.
	/// </param>
	public void ActiveBottomMenu(bool active)
	{
		if(bottomMenu == null) return;
		bottomMenu.SetActive(active);
	}
	
	/// <summary>
	/// ボトムメニューを削除します.
	/// </summary>
	public void DestroyBottomMenu()
	{
		Destroy(bottomMenu);
		bottomMenu = null;
	}

	/// <summary>
	/// エリアを削除します.
	/// </summary>
	public void DestroyArea()
	{
		Destroy(area);
		area = null;

		// Textures and the background holder are kept when the next scene is another area screen.
		// An area-to-area move therefore keeps m_resourceHolderAreaBG, and InvokeArea again picks
		// the AssetBundleArea prefab.
		if( nextScene != SceneState.AREA &&
			nextScene != SceneState.EVENT_QUEST_AREA )
		{
			Utils.DestroyTexture( ref currentStageNpcTexture );

			// エリア背景の破棄
			if( m_resourceHolderAreaBG != null )
			{
				m_resourceHolderAreaBG.Dispose();
				m_resourceHolderAreaBG = null;
			}
		}
	}

	/// <summary>
	/// クエストを削除します.
	/// </summary>
	public void DestroyQuest(bool _isRetryQuest = false)
	{
		Destroy(quest);
		quest = null;
		// The texture lists are replaced with fresh ten-element arrays rather than nulled.
		// DestroyQuestOnRaid nulls them instead.
		currentQuestData.bTexture2dList = new Texture2D[10];
		currentQuestData.dTexture2dList = new Texture2D[10];
		
		if(userDeckDataList != null)
		{
			// The textures of every deck in the list are released. The list itself is kept.
			for(int i = 0, length = userDeckDataList.Count; i < length; i++)
			{
				((UserDeckData)userDeckDataList[i]).ReleaseAllTexture();
			}
		}

		if( currentHelper != null )
		{
			currentHelper.ReleaseAllTexture();
		}

		if( m_resHolderDictNavigator != null )
		{
			// Every non-null navigator holder is disposed, then the dictionary is cleared and
			// dropped, so the next quest starts without one.
			foreach( KeyValuePair< string, ResourceHolder > kvp in m_resHolderDictNavigator )
			{
				if( kvp.Value != null )
				{
					kvp.Value.Dispose();
				}
			}

			m_resHolderDictNavigator.Clear();
			m_resHolderDictNavigator = null;
		}

		EL_Singleton<SoundManager>.GetInstance().ReleaseJingleHolderList();

		// カメラのアタッチオブジェクトの制御を削除します
		if( m_battleCamAttachObjCtrl != null )
		{
			Destroy( m_battleCamAttachObjCtrl );
			m_battleCamAttachObjCtrl = null;
		}

		// カメラを削除します
		if( EL_Singleton<PostEffectController>.IsValid() == true )
		{
			// Post-effect cameras are destroyed for both the battle and field cameras only when
			// the controller exists.
			EL_Singleton<PostEffectController>.I.DestroyPostEffectCamera( BattleCamera );
			EL_Singleton<PostEffectController>.I.DestroyPostEffectCamera( FieldCamera );
		}
		
		// クイズの結果を受け取る変数を初期化します
		if( false == _isRetryQuest )
		{
			// On a retry, the quiz, raid, single raid and endless data are kept. Only a non-retry
			// exit clears them and the first-time skip flag.
			m_QuizOverrideInfoList = null;
			m_QuizOverrideOption = null;
			
			// レイド用の変数も初期化
			m_wholeSingleQteList = null;
			m_massiveRaidData	 = null;
			
			// シングルレイド関連の初期化
			m_singleQuestPercentageAttackBase = 0;
			m_repopEnemyData = null;
			
			// エンドレスモード関連の初期化
			m_endlessBattleData = null;
			
			if( EL_Singleton<PlayersStatus>.IsValid() )
			{
				EL_Singleton<PlayersStatus>.I.IsFirstTimeSkipMode = false;
			}
		}
	}

	void ReleaseTreasureList()
	{
		if( null != m_treasureBoxList ) {
			m_treasureBoxList = null;
		}
	}

	/// <summary>
	/// Only the quest object and texture lists are cleared here. Deck, helper, navigator, jingle,
	/// camera and per-quest data are not touched, unlike DestroyQuest.
	/// </summary>
	public void DestroyQuestOnRaid() {
		Destroy(quest);
		quest = null;
		currentQuestData.bTexture2dList = null;
		currentQuestData.dTexture2dList = null;
	}
	
	/// <summary>
	/// カードメインを削除します.
	/// </summary>
	public void DestroyCardMain()
	{
		Destroy(cardMain);
		cardMain = null;
	}

	/// <summary>
	/// ショップメインを削除します.
	/// </summary>
	public void DestroyShopMain()
	{
		Destroy(shopMain);
		shopMain = null;
	}
}
