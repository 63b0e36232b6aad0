/*
 * Builds the on-screen controller for a quest's added event type, keeps it for the life of this
 * observer, passes every event notification on to it, and destroys it at teardown. SetUpController
 * picks a setup path by event type, and each successful path stores the controller and its
 * GameObject under the same key in two dictionaries. ChangePosObj, ChangeViewMode,
 * GetControllerObject and IsContainsEventType read those dictionaries. Two more controllers, one
 * for the ex-awake supporter and one for in-battle talk, are held in their own fields and set up
 * by their own methods. UpdateEvent notifies only what has already been registered, so setup has
 * to come before the notifications it should see.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// クエストイベントの監視クラス.
/// クエストのイベントをここで監視
/// </summary>
public class QuestEventObserver : QuestEventMediator
{
    //=========================================================
    // メンバ変数
    //=========================================================

    //-----------------------------------------------------
    /// <summary>
    /// クエストイベントコントローラーの集合
    /// </summary>
	private Dictionary<QuestData.AdditionalEventType, QuestEventControllerBase> m_controllerDict = 
		new Dictionary<QuestData.AdditionalEventType, QuestEventControllerBase>();

	/// <summary>
	/// ゲームオブジェクトの集合
	/// </summary>
	private Dictionary<QuestData.AdditionalEventType, GameObject> m_controllerObjectDict = new
		Dictionary<QuestData.AdditionalEventType, GameObject>();

    //-----------------------------------------------------
    /// <summary>
    /// 助っ人にいるシークレットレアのスキル珠のコントローラー
    /// </summary>
    private QuestEventControllerBase m_exAwakeSupporterController = null;

    //---------------------------------------------------
    /// <summary>
    /// 助っ人にいるシークレットレアのスキル珠を実行するコントローラーのオブジェクト
    /// </summary>
    private GameObject m_exAwakeSupporterControllerObj = null;

    //---------------------------------------------------
    /// <summary>
    /// 戦闘中会話管理コントローラー
    /// </summary>
    private TalkInBattleController m_talkInBattleController = null;

    //=========================================================
    // 定数
    //=========================================================

    //--------------------------------------------------------
    /// <summary>
    /// 死神降臨イベントBattleUI_のポジション
    /// </summary>
    private readonly Vector3 COLLECT_COINS_SCORE_UI_POS				= new Vector3(-110.0f, 350.0f, -110.0f);

    //--------------------------------------------------------
    /// <summary>
    /// 死神降臨イベントBattleUI_のポジション 2P協力用
    /// </summary>
    private readonly Vector3 COLLECT_COINS_SCORE_UI_COOP2P_POS		= new Vector3(-8.0f, 360.0f, -220.0f);

    //--------------------------------------------------------
    /// <summary>
    /// 死神降臨イベントBattleUI_のスケール 2P協力用
    /// </summary>
    private readonly Vector3 COLLECT_COINS_SCORE_UI_COOP2P_SCALE	= new Vector3(0.78f, 0.78f, 1.0f);

	//--------------------------------------------------------
	/// <summary>
	/// エンドレスバトルイベントBattleUI_のポジション
	/// </summary>
	private readonly Vector3 ENDLESS_BATTLE_UI_POS					= new Vector3(-88.0f, 355.0f, -110.0f);

	//--------------------------------------------------------
	/// <summary>
	/// インゲームルールバトルUIのポジション ※1334x750以外
	/// </summary>
	private readonly Vector3 INGAMERULE_BATTLE_UI_POS_TYPE_9_16		= new Vector3(-180.0f, 370.0f, -110.0f);

	//--------------------------------------------------------
	/// <summary>
	/// インゲームルールバトルUIのポジション
	/// </summary>
	private readonly Vector3 INGAMERULE_BATTLE_UI_POS				= new Vector3(-180.0f, 346.0f, -110.0f);

	//--------------------------------------------------------
	/// <summary>
	/// タワーダンジョンバトルUIのポジション ※1334x750以外
	/// </summary>
	private readonly Vector3 TOWERDUNGEON_BATTLE_UI_POS_TYPE_9_16	= new Vector3(-140.0f, 370.0f, -110.0f);

	//--------------------------------------------------------
	/// <summary>
	/// タワーダンジョンバトルUIのポジション
	/// </summary>
	private readonly Vector3 TOWERDUNGEON_BATTLE_UI_POS				= new Vector3(-140.0f, 346.0f, -110.0f);



	//=========================================================
	// メソッド
	//=========================================================

	//------------------------------------------------------------------------
	// Public
	//------------------------------------------------------------------------

	//--------------------------------------------------------
	/// <summary>
	/// クエストイベントコントローラーの初期化
	/// </summary>
    public void SetUpController( QuestData.AdditionalEventType type, bool isResume )
	{
        // Each event type gets one setup path. If a type has no case, or its source data is
        // missing, neither dictionary changes, and IsContainsEventType later reports false for it.
        // Dictionary.Add throws when the key already exists, so each type can be set up only once
        // per observer.
        switch ( type )
        {
            case QuestData.AdditionalEventType.TimeAttack:
                {
                    // Time attack data is required; a null result ends the case with nothing
                    // built.
                    var checkData = GameManager.GetInstance().GetTimeAttackData();
                    if ( checkData == null )
                    {
                        break;
                    }
                    // The prefab comes from Resources and is moved under the GUI manager. Its
                    // local position is x -88 (taken from ENDLESS_BATTLE_UI_POS), y 366 and z
                    // -110, so it shares the endless-battle column but sits 11 units higher.
                    var obj = ( GameObject )Instantiate( Resources.Load( "Prefabs/Quest/TimeAttackController" ) );
                    var controller = obj.GetComponent<TimeAttackController>();
                    obj.transform.parent = GameManager.GetInstance().GuiManager.gameObject.transform;
                    obj.transform.localPosition = new Vector3( ENDLESS_BATTLE_UI_POS.x, 366.0f, ENDLESS_BATTLE_UI_POS.z );
                    // The object is hidden before Initialize runs, and isResume is passed to the
                    // controller unchanged.
                    obj.SetActive( false );
                    controller.Initialize( checkData, isResume );
                    m_controllerDict.Add( type, controller );
                    m_controllerObjectDict.Add( type, obj );
                    break;
                }
            case QuestData.AdditionalEventType.OverKill:
                {
                    // Without overkill quest data nothing is built for this type.
                    var checkData = GameManager.GetInstance().GetOverKillQuestData();
                    if ( checkData == null )
                    {
                        break;
                    }
                    GameObject obj = ( GameObject )Instantiate( Resources.Load( "Prefabs/Quest/OverKillController" ) );
                    var controller = obj.GetComponent<OverKillController>();
                    obj.transform.parent = GameManager.GetInstance().GuiManager.gameObject.transform;
                    var nCam = GameManager.GetInstance().UICamera;
                    // The world position comes from the UI camera's viewport point (0.3, 0.95) at
                    // depth 1, which is 30% across and 95% up the screen. Only the local z is then
                    // forced to -110, the depth most other panels use.
                    obj.transform.position = nCam.ViewportToWorldPoint( new Vector3( 0.3f, 0.95f, 1 ) );
                    var pos = obj.transform.localPosition;
                    pos.z = -110;
                    obj.transform.localPosition = pos;
                    obj.SetActive( false );
                    controller.Initialize( checkData, isResume );
                    m_controllerDict.Add( type, controller );
                    m_controllerObjectDict.Add( type, obj );
                    break;
                }
            case QuestData.AdditionalEventType.ScoreAttack:
                {
                    // Without score attack data nothing is built for this type.
                    var checkData = GameManager.GetInstance().GetScoreAttackQuestData();
                    if ( checkData == null )
                    {
                        break;
                    }
                    var obj = ( GameObject )Instantiate( Resources.Load( "Prefabs/Quest/ScoreAttackController" ) );
                    var controller = obj.GetComponent<ScoreAttackController>();
                    // The controller is a component on obj, so this line and the next set the
                    // parent of the same transform.
                    controller.transform.parent = GameManager.GetInstance().GuiManager.gameObject.transform;
                    obj.transform.parent = GameManager.GetInstance().GuiManager.gameObject.transform;
                    // In two-player coop the panel goes to x -12, y 381 instead of x -72, y 380.
                    // Both cases take z -110 from ENDLESS_BATTLE_UI_POS.
                    if ( GameManager.GetInstance().IsCoop2P() )
                    {
                        obj.transform.localPosition = new Vector3( -12.0f, 381.0f, ENDLESS_BATTLE_UI_POS.z );
                    }
                    else
                    {
                        obj.transform.localPosition = new Vector3( -72.0f, 380.0f, ENDLESS_BATTLE_UI_POS.z );
                    }
                    obj.SetActive( false );
                    controller.Initialize( checkData, isResume );
                    m_controllerDict.Add( type, controller );
                    m_controllerObjectDict.Add( type, obj );
                    break;
                }
            case QuestData.AdditionalEventType.ScoreAttackNoRank:
                {
                    SetupScoreAttackNoRank( type, isResume );
                    break;
                }
            case QuestData.AdditionalEventType.KillReward:
                {
                    // Kill reward is set up only when the current step's event area type is
                    // KILL_REWARD. Otherwise the case ends with nothing registered, even though
                    // this event type was requested.
                    var stepData = GameManager.GetInstance().GetCurrentQuestStepData();
                    if ( stepData != null && stepData.eventInfo != null && stepData.eventInfo.eventAreaType == Consts.EVENT_AREA_TYPE.KILL_REWARD )
                    {
                        var checkData = GameManager.GetInstance().GetKillRewardQuestData();
                        if ( checkData == null )
                        {
                            break;
                        }
                        // The controller receives only the target array, not the whole kill-reward
                        // data.
                        int[] array = checkData.killRewardTargetArray;
                        //KillRewardController追加
                        var obj = ( GameObject ) Instantiate( Resources.Load( "Prefabs/Quest/KillRewardController" ) );
                        var controller = obj.GetComponent<KillRewardController>();
                        // This object stays where Instantiate puts it, with no parent or position
                        // set here; it is only hidden before Initialize.
                        obj.SetActive( false );
                        controller.Initialize( array, isResume );
                        m_controllerDict.Add( type, controller );
                        m_controllerObjectDict.Add( type, obj );
                    }
                    break;
                }
            case QuestData.AdditionalEventType.CollectTreasureUseSkill:
                {
                    // The step's dungeon play type must be COLLECT_TREASURE_USE_SKILL and its
                    // event info must carry ctusData. If the step, the event info or the data is
                    // missing, nothing is registered.
                    var info = GameManager.GetInstance().GetCurrentQuestStepData();
                    if( info != null && info.eventInfo != null &&
                        info.eventInfo.eventDungeonPlayType == Consts.EVENT_DUNGEON_PLAY_TYPE.COLLECT_TREASURE_USE_SKILL )
                    {
                        //QuestStepEventInfoを取得
                        QuestStepEventInfo eventInfo = info.eventInfo;

                        CollectTreasureUseSkillData ctusData = eventInfo.ctusData;

                        //値のチェック
                        if ( eventInfo != null && ctusData != null )
                        {
                            //CollectTreasureUseSkillEventController追加
                            var obj = (GameObject)Instantiate( Resources.Load( "Prefabs/Quest/CollectTreasureUseSkillController" ) );
                            // InitTransform runs after reparenting and before the fixed local
                            // position (-104, 349, -110), so that position is what remains
                            // whatever InitTransform sets.
                            obj.transform.parent = GameManager.GetInstance().GuiManager.gameObject.transform;
							Utils.InitTransform( obj.transform );
							obj.transform.localPosition = new Vector3( -104.0f, 349.0f, -110.0f );
                        
                            //CollectTreasureUseSkillControllerのコンポーネント取得
                            var controller = obj.GetComponent<CollectTreasureUseSkillController>();
                            // This path does not hide the object and does not pass isResume. The
                            // controller gets the data, the battle UI asset name and the item
                            // type.
                            controller.Initialize( ctusData, eventInfo.battleUIAssetName, eventInfo.itemType );

                            m_controllerDict.Add( type, controller );
                            m_controllerObjectDict.Add( type, obj );
                        }
                    }
                }
                break;
			case QuestData.AdditionalEventType.CollectCoinsScore:
				{
					SetupCollectCoinsScore( type, isResume );
					break;
				}
			case QuestData.AdditionalEventType.NewSuzaku:
				{
					QuestStepData stepData = GameManager.GetInstance().GetCurrentQuestStepData();
					// The step's dungeon play type must be SYNCHRO_RATE_PANEL and srdata must be
					// non-null. The prefab must also carry a SynchroPanelController, or nothing is
					// registered.
					if ( stepData != null && stepData.eventInfo != null && stepData.eventInfo.eventDungeonPlayType == Consts.EVENT_DUNGEON_PLAY_TYPE.SYNCHRO_RATE_PANEL )
					{
                        var info = stepData.eventInfo;
                        if( info != null )
                        {
						    var data = info.srdata;
						    if( data != null )
						    {
							    var obj = (GameObject)Instantiate( Resources.Load( "Prefabs/Quest/SynchropanelController" ) );

							    obj.transform.parent = GameManager.GetInstance().GuiManager.gameObject.transform;
							    Utils.InitTransform( obj.transform );
							    // The panel uses the same local position as the collect-treasure
							    // panel, (-104, 349, -110).
							    obj.transform.localPosition = new Vector3( -104.0f, 349.0f, -110.0f );

							    var controller = obj.GetComponent<SynchroPanelController>();
							    if( controller != null )
							    {
								    controller.Initialize( data , info.battleUIAssetName , isResume );
							
								    m_controllerDict.Add( type, controller );
								    m_controllerObjectDict.Add( type, obj );
							    }
						    }
                        }
					}
					break;
				}
			case QuestData.AdditionalEventType.EndlessBattle:
				{
					// Both endless-battle variants read the same EndlessBattleData, and a null
					// result ends setup.
					EndlessBattleData checkData = GameManager.GetInstance().GetEndlessBattleData();
					if ( checkData == null )
					{
						break;
					}

                    BattleBundleManager battleBundleManager = BattleBundleManager.GetInstance();
                    // The UI is first looked up in the battle asset bundles with the "uip_" prefix
                    // and the data's asset name. If that returns nothing, the sample prefab from
                    // Resources is used instead.
                    UnityEngine.Object resource = battleBundleManager.GetEventUIResource( "uip_", checkData.battleUIAssetName );

                    GameObject obj = null;
                    if( resource != null )
                    {
                        // "as GameObject" yields null instead of throwing when the asset is not a
                        // GameObject, and the null check below covers that case.
                        obj = Instantiate( resource ) as GameObject;
                    }
                    else
                    {
                        obj = Instantiate( Resources.Load( "Prefabs/Quest/EndlessBattleControllerSample" ) ) as GameObject;
                    }

                    if (obj != null)
                    {
                        obj.transform.parent = GameManager.GetInstance().GuiManager.gameObject.transform;
						obj.transform.localPosition = ENDLESS_BATTLE_UI_POS;
                        // The audio and controller components are added at runtime rather than
                        // fetched, so the bundle asset and the sample prefab don't need to carry
                        // them.
                        obj.AddComponent<VoteResultEffAudioCtrl>();
                        var controller = obj.AddComponent<EndlessBattleController>();
                        obj.SetActive( false );
                        // The object is hidden before Initialize, as on the time attack path.
                        controller.Initialize( checkData, isResume );
                        m_controllerDict.Add( type, controller );
                        m_controllerObjectDict.Add( type, obj );
                    }
					break;
				}
			case QuestData.AdditionalEventType.Estrella2:
				{
                    SetupCollectPieceOfWishController( type, isResume );
                    break;
                }
			case QuestData.AdditionalEventType.EndlessBattleWithOrb:
				{
					EndlessBattleData checkData = GameManager.GetInstance().GetEndlessBattleData();
					if ( checkData == null )
					{
						break;
					}
					// This variant always takes its prefab from Resources and expects the
					// controller to be on it already. It calls Setup instead of Initialize and
					// does not hide the object.
					GameObject obj = (GameObject)Instantiate( Resources.Load( "Prefabs/Quest/EndlessBattleWithOrbController" ) );
					if( obj != null )
					{
						obj.transform.parent = GameManager.GetInstance().GuiManager.gameObject.transform;
						Utils.InitTransform( obj.transform );
						// The local position is set after InitTransform, so ENDLESS_BATTLE_UI_POS
						// (-88, 355, -110) is the position that remains.
						obj.transform.localPosition = ENDLESS_BATTLE_UI_POS;
						
						var controller = obj.GetComponent<EndlessBattleWithOrbController>();
						if( controller != null )
						{
							controller.Setup( checkData , isResume );
							m_controllerDict.Add( type, controller );
                        	m_controllerObjectDict.Add( type, obj );
						}
                    }
					break;
				}
            case QuestData.AdditionalEventType.TurnStartAction:
                {
                    var stepData = GameManager.GetInstance().GetCurrentQuestStepData();
                    var battleBundleManager = BattleBundleManager.GetInstance();
                    var eventInfo = stepData.eventInfo;
                    // If the bundle has no resource for the step's battle UI asset, nothing is
                    // registered for this type.
                    UnityEngine.Object resource = battleBundleManager.GetEventUIResource( "uip_", eventInfo.battleUIAssetName );
					
                    if( resource != null )
                    {
                        var obj = ( GameObject ) Instantiate( resource );
                        if( obj != null )
                        {
                            // TurnStartActionController is added here and fetched again below with
                            // GetComponent for registration.
                            obj.AddComponent<VoteResultEffAudioCtrl>();
                            obj.AddComponent<TurnStartActionController>();
							// A new UIPRoot object under the GUI manager holds the screen
							// position, from base (-60, 346, -110) passed through GetUIPPosition.
							// The panel is nested under it, and the panel itself is stored, so
							// ChangePosObj later moves it within the root's frame.
							var uipRootObj = new GameObject( "UIPRoot" );
							uipRootObj.transform.parent = GameManager.GetInstance().GuiManager.gameObject.transform;
							uipRootObj.transform.localPosition = PhoneTypeAdjustManager.GetInstance().GetUIPPosition( new Vector3( -60.0f, 346.0f, -110.0f ) );
							obj.transform.parent = uipRootObj.transform;
							Utils.InitTransform( obj.transform );
							Utils.SetUIPPositionByAssetBundleParam( ref obj );
							// The panel is hidden, and it is never given an Initialize call here.
							obj.SetActive( false );
							var controller = obj.GetComponent<TurnStartActionController>();
                            m_controllerDict.Add( type, controller );
                            m_controllerObjectDict.Add( type, obj );
                        }
                    }
                    
                    break;
                }
			case QuestData.AdditionalEventType.IdolCats2:
				{
					// IdolCats2 is driven by IngameRuleData. Without that data, or without its
					// bundle resource, nothing is set up.
					IngameRuleData ruleData = GameManager.GetInstance().GetIngameRuleData();

					if( ruleData == null )
						break;

					var battleBundleManager	= BattleBundleManager.GetInstance();
					var	resource			= battleBundleManager.GetEventUIResource( "uip_", ruleData.assetName );

					if( resource != null )
					{
						var obj = (GameObject)Instantiate( resource );
						if( obj != null )
						{
							// SetUp receives the rule data and the panel object before the panel
							// is moved under its UIPRoot. The panel is not hidden afterwards.
							var controller = obj.AddComponent<IngameRuleController>();
							controller.SetUp ( ruleData, obj );

							var uipRootObj = new GameObject( "UIPRoot" );
							uipRootObj.transform.parent			= GameManager.GetInstance().GuiManager.gameObject.transform;
							// The base position INGAMERULE_BATTLE_UI_POS (-180, 346, -110) goes
							// through GetUIPPosition before it is applied to the root.
							uipRootObj.transform.localPosition	=  PhoneTypeAdjustManager.GetInstance().GetUIPPosition( INGAMERULE_BATTLE_UI_POS );
							obj.transform.parent				= uipRootObj.transform;

							Utils.InitTransform( obj.transform );
							Utils.SetUIPPositionByAssetBundleParam( ref obj );

							m_controllerDict.Add( type, controller );
							m_controllerObjectDict.Add( type, obj );
						}
					}
					break;
				}
			case QuestData.AdditionalEventType.TowerDungeon:
				{
					GameManager gameManager				= GameManager.GetInstance();
					// Floor data must exist before anything is built; the floor is written into it
					// below.
					TowerDungeonFloorData floorData		= gameManager.GetTowerDungeonFloorData();

					if( floorData == null )
					{
						break;
					}

					var battleBundleManager	= BattleBundleManager.GetInstance();
					var resource			= battleBundleManager.GetEventUIResource( "uip_", floorData.assetName );

					if( resource != null )
					{
						var obj = (GameObject)Instantiate( resource );

						if( obj != null )
						{
							var controller = obj.AddComponent<TowerDungeonFloorController>();

                            // 現在のフロアを設定
                            if ( isResume == false )
                            {
                                // On a fresh start the current floor comes from the tower dungeon
                                // data's towerLevel. On resume it comes from the floor data's own
                                // currentFloor.
                                floorData.currentFloor = gameManager.GetTowerDungeonData().towerLevel;
                            }
                            else
                            {
                                floorData.currentFloor = gameManager.GetTowerDungeonFloorData().currentFloor;
                            }
							
							// SetUp reads the floor data after currentFloor has been set, along
							// with the quest's current win count, so the floor assignment must
							// stay ahead of this call.
							controller.SetUp( floorData , QuestManager.GetInstance().GetQuestWinCount() );

							var uipRootObj = new GameObject( "UIPRoot" );
							uipRootObj.transform.parent			= GameManager.GetInstance().GuiManager.gameObject.transform;
							// The root uses TOWERDUNGEON_BATTLE_UI_POS (-140, 346, -110), passed
							// through GetUIPPosition.
							uipRootObj.transform.localPosition	=  PhoneTypeAdjustManager.GetInstance().GetUIPPosition( TOWERDUNGEON_BATTLE_UI_POS );
							obj.transform.parent				= uipRootObj.transform;

							Utils.InitTransform( obj.transform );
							Utils.SetUIPPositionByAssetBundleParam( ref obj );

							m_controllerDict.Add( type, controller );
							m_controllerObjectDict.Add( type, obj );
						}
					}
				}
				break;
                case QuestData.AdditionalEventType.DefenseLineBattle:
                    SetupDefenseLineBattleController( type, isResume );
                    break;
                case QuestData.AdditionalEventType.CPC:
                    {
                        // CPC only creates an empty GameObject named after the controller type and
                        // adds the controller. No data is read, nothing is parented, positioned or
                        // initialized, and isResume goes unused.
                        GameObject gameObj = new GameObject( typeof( CPCEventController ).Name );
                        CPCEventController controller = gameObj.AddComponent<CPCEventController>();
                        m_controllerDict.Add( type, controller );
                        m_controllerObjectDict.Add( type, gameObj );
                    }
                    break;
                case QuestData.AdditionalEventType.CollectVariousPiece:
                    SetupCollectVariousPieceController( type, isResume );
                    break;
                case QuestData.AdditionalEventType.Hagan4:
                    SetupHagan4EventController( type );
                    break;
        }
	}

    //--------------------------------------------------------
    /// <summary>
    /// エクストラスキルを使用するコントローラーの初期化
    /// </summary>
    public void SetupExAwakeSupporterQuestEventController()
    {
        // This controller is stored apart from the per-type dictionaries, so its setup does not
        // depend on the quest's event type. It sits under the GUI manager at (-88, 366, -110) and
        // starts hidden.
        m_exAwakeSupporterControllerObj = new GameObject( "ExAwakeSupporterQuestEventController" );
        m_exAwakeSupporterController = m_exAwakeSupporterControllerObj.AddComponent<ExAwakeSupporterQuestEventController>();
        m_exAwakeSupporterControllerObj.transform.parent = GameManager.GetInstance().GuiManager.gameObject.transform;
        m_exAwakeSupporterControllerObj.transform.localPosition = new Vector3(-88.0f, 366.0f, -110.0f);
        m_exAwakeSupporterControllerObj.SetActive(false);
    }

    //--------------------------------------------------------
    /// <summary>
    /// 戦闘中会話が実行可能なのかチェックをしてコントローラーの初期化
    /// </summary>
    public void SetupTalkInBattleController()
    {
        //戦闘中会話の情報を取得
        TalkInBattleData talkInBattleData = GameManager.GetInstance().GetTalkInBattleData();

        //戦闘中会話があるのかチェック
        if (talkInBattleData != null)
        {
            // Nothing is created when GetTalkInBattleData returns null, and
            // GetTalkInBattleController then keeps returning null.
            GameObject obj = new GameObject("TalkInBattleController");
            obj.transform.parent = GameManager.GetInstance().GuiManager.gameObject.transform;

            //コンポーネント追加
            TalkInBattleController controller = obj.AddComponent<TalkInBattleController>();

            //参照できるように保持
            if (controller != null)
            {
                // The field is set only after Initialize, so UpdateEvent starts forwarding to this
                // controller only once it is initialized.
                controller.Initialize(talkInBattleData);
                m_talkInBattleController = controller;
            }
        }
    }

	public TalkInBattleController GetTalkInBattleController()
	{
		// Returns null until SetupTalkInBattleController has found talk data, and again after
		// OnDestroy.
		return m_talkInBattleController;
	}
 
    //------------------------------------------------------------------------
    // Private
    //------------------------------------------------------------------------
    //------------------------------------------------------------------------
    /// <summary>
    /// 「集めると良いこと〇〇」イベントのセットアップを行う
    /// </summary>
    /// <param name="_type">  </param>
    /// <param name="_isResume"> 中断復帰フラグ </param>
    private void SetupScoreAttackNoRank( QuestData.AdditionalEventType _type, bool _isResume )
    {
        // Hands off to the path that loads its prefab from Resources.
        SetupScoreAttackNoRankWithOutAssetBundle( _type, _isResume );
    }

    private void SetupScoreAttackNoRankWithAssetBundle( QuestData.AdditionalEventType _type, bool _isResume, QuestStepEventInfo _eventInfo )
    {
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// AssetBundleを使わずにスコアアタック(ランクなし)イベントのセットアップを行う
    /// </summary>
    /// <param name="_type">  </param>
    /// <param name="_isResume"> 中断復帰フラグ </param>
    private void SetupScoreAttackNoRankWithOutAssetBundle( QuestData.AdditionalEventType _type, bool _isResume )
    {
        // Score attack data is required; without it nothing is registered.
        var checkData = GameManager.GetInstance().GetScoreAttackQuestData();
        if ( checkData == null )
        {
            return;
        }
        Object prefab = null;
        // A prefab is chosen only when the current area carries sacred-world event data. Otherwise
        // prefab stays null and setup ends, so other areas show no panel for this type.
        AreaData areaData = GameManager.GetInstance().GetCurrentAreaData();
        if( areaData != null && areaData.sacredWorldEventData != null )
        {
            prefab = Resources.Load( "Prefabs/Quest/SacredWorldScoreAttackController" );
        }

        if( prefab == null )
        {
            return;
        }

        var obj = (GameObject)Instantiate( prefab );
        var controller = obj.GetComponent<ScoreAttackNoRankController>();

        // The panel is nested under a new UIPRoot at base (-72, 350, -110), passed through
        // GetUIPPosition. That is the same x as single-player ScoreAttack, but at y 350.
        var uipRootObj = new GameObject( "UIPRoot" );
        uipRootObj.transform.parent         = GameManager.GetInstance().GuiManager.transform;
        uipRootObj.transform.localPosition  = PhoneTypeAdjustManager.GetInstance().GetUIPPosition( new Vector3( -72.0f, 350.0f, -110.0f ) );
        obj.transform.parent                = uipRootObj.transform;

        Utils.InitTransform( obj.transform );
        Utils.SetUIPPositionByAssetBundleParam( ref obj );

        // The panel is hidden before Initialize, as on the ranked score attack path.
        obj.SetActive( false );
        controller.Initialize( checkData, _isResume );
        m_controllerDict.Add( _type, controller );
        m_controllerObjectDict.Add( _type, obj );
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// 「集めると良いコレクター」イベントのセットアップを行う
    /// </summary>
    /// <param name="_type">  </param>
    /// <param name="_isResume"> 中断復帰フラグ </param>
    private void SetupCollectCoinsScore( QuestData.AdditionalEventType _type, bool _isResume )
    {
        // Setup needs the collect-coins data and a loadable prefab, and returns early without
        // either.
        var checkData = GameManager.GetInstance().GetCollectCoinsScoreData();
        if ( checkData == null )
        {
            return;
        }
        Object prefab = null;
        prefab = Resources.Load( "Prefabs/Quest/CollectCoinsScoreController" );

        if( prefab == null )
        {
            return;
        }

        // The loaded prefab only decides whether setup goes ahead. The panel itself is a new empty
        // GameObject with CollectCoinsScoreController added to it.
        var obj = new GameObject( "CollectCoinsScoreController" );
        var controller = obj.AddComponent<CollectCoinsScoreController>();

        Transform parentTransform = GameManager.GetInstance().GuiManager.transform;
        // The controller lives on obj, so this line and the next set the same parent.
        controller.transform.parent = parentTransform;
        obj.transform.parent = parentTransform;

        // In two-player coop the panel sits at (-8, 360, -220) and is scaled to 0.78 on x and y.
        // Otherwise it sits at (-110, 350, -110) at its default scale.
        if( GameManager.GetInstance().IsCoop2P() == true )
        {
            obj.transform.localPosition	= COLLECT_COINS_SCORE_UI_COOP2P_POS;
            obj.transform.localScale	= COLLECT_COINS_SCORE_UI_COOP2P_SCALE;
        }
        else
        {
            obj.transform.localPosition = COLLECT_COINS_SCORE_UI_POS;
        }
        obj.SetActive( false );
        controller.Initialize( checkData, _isResume );
        m_controllerDict.Add( _type, controller );
        m_controllerObjectDict.Add( _type, obj );
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// 願いのカケラ集めイベントを生成する
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="_isResume"></param>
    private void SetupCollectPieceOfWishController( QuestData.AdditionalEventType _type, bool _isResume )
    {
        // Without the wish-piece quest data nothing is built.
        CollectPieceOfWishQuestData questData = GameManager.GetInstance().GetCollectPieceOfWishQuestData();
        if( questData == null )
        {
            return;
        }

        var obj			= new GameObject( "CollectPieceOfWishController" );
        var parent		= GameManager.I.GuiManager.transform;
        obj.transform.parent			= parent;
        // The base position (-40, 346, -110) goes through GetUIPPosition.
        obj.transform.localPosition		= PhoneTypeAdjustManager.GetInstance().GetUIPPosition( new Vector3( -40.0f, 346.0f, -110.0f ) );

        var controller	= obj.AddComponent<CollectPieceOfWishController>();
        if( controller != null )
        {
            // The panel is hidden before Initialize and then registered under the event type.
            obj.SetActive( false );
            controller.Initialize( questData, _isResume );
            m_controllerDict.Add( _type, controller );
            m_controllerObjectDict.Add( _type, obj );
        }
    }
    
    private void SetupDefenseLineBattleController( QuestData.AdditionalEventType _type , bool isResume )
    {
        // Defense line battle reads the single 3D battle data and returns early when it is null.
        Single3dBattleData single3dBattleData = GameManager.I.GetSingle3dBattleData();
        if( single3dBattleData == null )
        {
            return;
        }

        var obj			= new GameObject( typeof( DefenseLineBattleController ).Name );
        var parent		= GameManager.I.GuiManager.transform;
        obj.transform.parent			= parent;
        // Only InitTransform is applied here; no explicit local position is set.
        Utils.InitTransform( obj.transform );

        var controller	= obj.AddComponent<DefenseLineBattleController>();
        if( controller != null )
        {
            obj.SetActive( false );
            controller.Initialize( single3dBattleData, isResume );
            m_controllerDict.Add( _type, controller );
            m_controllerObjectDict.Add( _type, obj );
        }
    }
    
    //------------------------------------------------------------------------
    /// <summary>
    /// 「集めると良い色々儀式」イベントのセットアップを行う
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="_isResume"></param>
    private void SetupCollectVariousPieceController( QuestData.AdditionalEventType _type , bool _isResume )
    {
        // Without the various-piece quest data nothing is built.
        CollectVariousPieceQuestData variousPieceQuestData = GameManager.I.GetCollectVariousPieceQuestData();
        if( variousPieceQuestData == null )
        {
            return;
        }

        var obj = new GameObject( "CollectVariousPieceController" );
        var parent = GameManager.I.GuiManager.transform;
        obj.transform.parent            = parent;
        // The base position (-40, 356, -110) is ten units above the wish-piece panel's base, and
        // it goes through GetUIPPosition.
        obj.transform.localPosition     = PhoneTypeAdjustManager.GetInstance().GetUIPPosition( new Vector3( -40.0f , 356.0f , -110.0f ) );

        var controller                  = obj.AddComponent<CollectVariousPieceQuestController>();
        if( controller != null )
        {
            obj.SetActive( false );
            controller.Initialize( variousPieceQuestData , _isResume );
            m_controllerDict.Add( _type , controller );
            m_controllerObjectDict.Add( _type , obj );
        }
    }
    


    //------------------------------------------------------------------------
    /// <summary>
    /// 「WIN ダメ危機を凌げ」イベントのセットアップを行う
    /// </summary>
    /// <param name="type"></param>
    private void SetupHagan4EventController( QuestData.AdditionalEventType type )
    {
        // This uses the same pattern as CPC: only an empty object and a registered controller,
        // with no data, no resume flag and no parent.
        GameObject gameObj = new GameObject( typeof( Hagan4EventController ).Name );
        Hagan4EventController controller = gameObj.AddComponent<Hagan4EventController>();
        m_controllerDict.Add( type , controller );
        m_controllerObjectDict.Add( type , gameObj );
    }
    
    //------------------------------------------------------------------------
    // Public
    //------------------------------------------------------------------------

    //--------------------------------------------------------
	/// <summary>
	/// 通知処理から各クエストイベントコントローラーへの反映
	/// </summary>
	public override void UpdateEvent ( EventData data )
	{
		//クエストイベントコントローラーの処理実行
		if( m_controllerDict != null && m_controllerDict.Count > 0 )
		{
			// Registered controllers get the notification first, in the Dictionary's enumeration
			// order, which is not a defined order. m_controllerDict must not be added to while
			// this loop runs, or the enumeration throws.
			foreach( KeyValuePair<QuestData.AdditionalEventType, QuestEventControllerBase> pair in m_controllerDict )
			{
				pair.Value.ReceiveNotification( data );
			}
		}

        //シークレットレアのスキル珠を実行するコントローラーの処理実行
        if( m_exAwakeSupporterController != null ) 
        {
            // Next comes the ex-awake supporter controller, once
            // SetupExAwakeSupporterQuestEventController has run.
            m_exAwakeSupporterController.ReceiveNotification( data );
        }

        //戦闘中会話管理コントローラー
        //※戦闘開始前,AddComponent<TalkInBattleController>()されているゲームオブジェクトはまだnullなので,
        //　nullチェック必須.
        if ( m_talkInBattleController != null )
        {
            m_talkInBattleController.ReceiveNotification(data);
        }

        // The base mediator handles the event last, after every controller held here has seen it.
        base.UpdateEvent( data );
	}

    //--------------------------------------------------------
    /// <summary>
    /// クエストイベントを含んでいるのか
    /// </summary>
    public bool IsContainsEventType( QuestData.AdditionalEventType type )
    {
        // Returns true only for types whose setup path actually registered a controller. A type
        // that was requested but whose data was missing returns false.
        return m_controllerDict.ContainsKey( type );
    }

    //--------------------------------------------------------
    /// <summary>
    /// クエストイベントコントローラーの
    /// 座標処理
    /// </summary>
    public void ChangePosObj( QuestData.AdditionalEventType type, UnityEngine.Vector3 pos )
    {
        //クエストイベントコントローラーの処理実行
        if( m_controllerObjectDict != null && m_controllerObjectDict.Count > 0 )
        {
            // An unknown type is ignored. For panels nested under a UIPRoot, the new position is
            // relative to that root.
            GameObject questEventObj = null;

            //指定したイベントコントローラーを取得
            if( m_controllerObjectDict.TryGetValue( type, out questEventObj ) )
            {
                questEventObj.transform.localPosition = pos;
            }
        }
    }

	/// <summary>
	/// クエストイベントコントローラーのビューモード設定処理
	/// </summary>
	public void ChangeViewMode( QuestData.AdditionalEventType type, QuestEventControllerBase.VIEW_MODE mode )
	{
		// クエストイベントコントローラーの処理実行
		if( m_controllerDict != null && m_controllerDict.Count > 0 )
		{
			QuestEventControllerBase questEventController = null;

			// 指定したイベントコントローラーを取得
			if( m_controllerDict.TryGetValue( type, out questEventController ) && questEventController != null )
			{
				// Unknown types and null entries are ignored; only the matching controller changes
				// its view mode.
				questEventController.ChangeViewMode( mode );
			}
		}
	}

	/// <summary>
	/// クエストイベントコントローラーのオブジェクト取得
	/// </summary>
	/// <param name="type">イベント種別.</param>
	public GameObject GetControllerObject( QuestData.AdditionalEventType type )
	{
        //クエストイベントコントローラーの処理実行
        if ( m_controllerObjectDict != null && m_controllerObjectDict.Count > 0 )
        {
            // Returns null for an unknown type or when nothing is registered. For UIPRoot-based
            // panels this is the panel itself, not its root.
            GameObject questEventObj = null;

            //指定したイベントコントローラーを取得
            if ( m_controllerObjectDict.TryGetValue( type, out questEventObj ) )
            {
                return questEventObj;
            }
        }
        return null;
    }

    public GameObject GetExAwakeSupporterControllerObject()
    {
        // Returns null until SetupExAwakeSupporterQuestEventController runs.
        return m_exAwakeSupporterControllerObj;
    }

    public void SetExAwakeSupporterToController( ExAwakeSupporter exAwakeSupporter )
    {
        // The cast relies on this field being set only by
        // SetupExAwakeSupporterQuestEventController, which stores an
        // ExAwakeSupporterQuestEventController. Before that call this method does nothing.
        if( m_exAwakeSupporterController != null )
        {
            ( ( ExAwakeSupporterQuestEventController )m_exAwakeSupporterController ).SetExAwakeSupporter( exAwakeSupporter );
        }
    }

    //--------------------------------------------------------
    /// <summary>
    /// 破棄処理
    /// </summary>
    private void OnDestroy()
    {
        //クエストイベントコントローラーの処理実行
        if ( m_controllerObjectDict != null && m_controllerObjectDict.Count > 0 )
        {
            //指定したイベントコントローラーを削除
            foreach( KeyValuePair<QuestData.AdditionalEventType, GameObject> pair in m_controllerObjectDict )
            {
                // Destroys every GameObject stored under an event type.
                GameObject.Destroy( pair.Value );
            }
        }

        // SafeDestroy takes the object field by reference. The controller field is cleared too, so
        // later notifications have no target.
        Utils.SafeDestroy( ref m_exAwakeSupporterControllerObj );
        m_exAwakeSupporterController = null;

        //戦闘中会話管理コントローラー
        if ( m_talkInBattleController != null )
        {
            // The GameObject is copied into a local for SafeDestroy, so the controller field is
            // cleared separately on the next line.
            GameObject gameObject = m_talkInBattleController.gameObject;
            Utils.SafeDestroy(ref gameObject);
            m_talkInBattleController = null;
        }
    }
}
