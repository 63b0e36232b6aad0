/*
 * Runs a quest's treasure-box event as a per-frame state machine that TreasureUpdate drives. Each
 * step spawns an appear effect and a box, book or floating (air) model in front of the battle
 * camera, drops it into view, tilts the camera and builds the quiz. On the quiz result it either
 * grants the reward or plays a failure effect, then tilts the camera back. timeSpawn is one
 * countdown shared by the states: each step sets how long the next state waits. Camera tilts run
 * through iTween ValueTo callbacks whose completion hands control back to QuestManager, and
 * SetupManager must run before the first TreasureUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエスト中の宝箱イベントを管理するクラス
/// </summary>
public class TreasureBoxManager : MonoBehaviour
{
	/// <summary>
	/// 宝箱イベントの状態をあらわす列挙型
	/// </summary>
	public enum TreasureState
	{
		/// <summary>
		/// TreasureUpdate moves INIT → EFFECT → FALLDOWN → PRE_QUIZ → QUIZ, then either SUCCESS →
		/// GET or FAILED, and both lead to PRE_END → END; END and any value the switch does not
		/// list do nothing each frame.
		/// </summary>
		TREASURE_INIT = 0,
		TREASURE_EFFECT,
		TREASURE_FALLDOWN,
		TREASURE_QUIZ,
		TREASURE_SUCCESS,
		TREASURE_FAILED,
		TREASURE_CONTINUE,
		TREASURE_PRE_QUIZ,
		TREASURE_GET,
		TREASURE_PRE_END,
		TREASURE_END,
		MAX,
	};
	
	/// <summary>
	/// 宝箱クエストで3Dのでる宝箱の種類を指定する
	/// </summary>
	public enum TREASURE_TYPE
	{
		/// <summary>
		/// _SetEffect switches m_treasureType to AIR for SKY maps or when the map manager asks for
		/// it, and AIR makes the box hang under an extra root object.
		/// </summary>
		UNDEFINED_TREASURE = 0,
		BOX,
		AIR,
		MAX
	}
	
	/// <summary>
	/// 宝箱クエストの状態。
	/// </summary>
	protected TreasureState m_State = TreasureState.TREASURE_INIT;
	/// <summary>
	/// 各状態の待ち時間を記録する。
	/// </summary>
	private float timeSpawn;
	/// <summary>
	/// 宝箱。宝箱クエストで出現するのはこの宝箱だけ。
	/// </summary>
	private GameObject treasureBox;
	/// <summary>
	/// Empty root named "TreasureBoxAir" that is created only for air boxes; while it exists it,
	/// not the box, is the object that gets moved, positioned and measured.
	/// </summary>
	private GameObject treasureAir;
	/// <summary>
	/// アイテムの宝箱。アイテムの宝箱の場合はアイテムも宝箱の子に含める。
	/// </summary>
	private GameObject treasureItem;
	/// <summary>
	/// 宝箱が出現するエフェクト。
	/// </summary>
	private GameObject effect;
	/// <summary>
	/// 回収イベント用の光のすじエフェクト。
	/// </summary>
	private GameObject m_collectEventTrailEffect;
	/// <summary>
	/// カメラを下にする回転角。
	/// </summary>
	private float m_treasureRot = 0;

#region Mgr
#region GameManager
	/// <summary>
	/// This and the next two managers are filled by SetupManager; nothing here checks them for null
	/// afterwards.
	/// </summary>
	protected GameManager gameMan;
#endregion
#region QuestManager
	protected QuestManager questMan;
#endregion
#region SoundManager
	protected SoundManager soundMan;
#endregion
	/// <summary>
	/// Read from GameManager in SetupManager and read again by GetCamPosWithOffset.
	/// </summary>
	protected Camera battleCam;
#endregion
	
	/// <summary>
	/// 宝箱クエスト開始時点のQuestCameraの回転角。
	/// </summary>
	protected Quaternion m_initCameraRotation;
	
	/// <summary>
	/// 宝箱イベントでの宝箱のY軸落下距離
	/// </summary>
	private const float TREASUREBOX_DEFAULT_DROP_DIST = -6f;

	/// <summary>
	/// アッパー用宝箱位置補正座標
	/// </summary>
	private readonly Vector3 SPAWN_POSITION_OFFSET = new Vector3(0f , 1f , 28.60f);
	
	/// <summary>
	/// アッパー用カメラRotation位置
	/// </summary>
	private readonly Vector3 UPPER_CAMERA_EULER = new Vector3(354.4f , 21.3f , 0f);

	/// <summary>
	/// 宝箱位置下限座標Y
	/// </summary>
	private const float TREASUREBOX_FALLING_DOWN_MIN_POS_Y = -4f;
	
	/// <summary>
	/// 宝箱スケールサイズ
	/// </summary>
	private readonly Vector3 TREASUREBOX_NORMAL_SCALE = new Vector3(5f, 5f, 5f);
	private readonly Vector3 TREASUREBOX_LARGE_SCALE = new Vector3(7f, 7f, 7f);

	[SerializeField]
	private bool OnGizmoVisiable;

#region  宝箱開け・宝箱失敗時の演出で使用するカメラ移動用の変数定義
	/// <summary>
	/// Copied from QuestManager in _Initialize only when it has one; while null, every
	/// HasMapManager test picks the plain camera-offset branches.
	/// </summary>
	private QuestMapManager m_mapManager;
	private QuestMapManager MapManager{ get { return m_mapManager; } }
	private bool HasMapManager{ get { return (MapManager != null); } }
#endregion
#region 利用可能マップタイプ
	/// <summary>
	/// Overwritten on every TreasureUpdate call, so the move type in use is always the one passed
	/// in that frame.
	/// </summary>
	protected QuestManager.MoveType m_moveType = QuestManager.MoveType.NORMAL;
	protected QuestManager.MapType m_mapType = QuestManager.MapType.NORMAL;
	protected QuestManager.MapType MapType{ get { return m_mapType; } }
#endregion

	/// <summary>
	/// 宝箱種別
	/// </summary>
	private TREASURE_TYPE m_treasureType = TREASURE_TYPE.BOX;
	private bool IsAirTreasure{ get { return (m_treasureType == TREASURE_TYPE.AIR); } }
#region 宝箱クイズ
	/// <summary>
	/// Quiz component of treasureQuizObject; it stays null when _PreQuiz finds no quiz data, and
	/// _TreasureQuiz then just waits.
	/// </summary>
	protected TresureQuizBase treasureQuiz = null;
	
	protected GameObject treasureQuizObject = null;
	
	/// <summary>
	/// The first entry's type selects the quiz prefab in _PreQuiz.
	/// </summary>
	protected List<QuizData> m_TreasureQuizDataList = null;
	
	protected int m_TreasureQuizType = 0;
#endregion
	
	/// <summary>
	/// True from the start of the return tilt in _TreasureFailed or _GetTreasure until that tween's
	/// completion callback clears it.
	/// </summary>
	protected bool m_isRotatingTreasureCamera = false;
	public bool IsRotatingTreasureCamera{ get { return m_isRotatingTreasureCamera; } }
	
#region 天球宝箱
	private const float SKY_MODEL_TREASURE_FAR_CLIP = 258f;		//宝箱:天球化,演出時のみ宝箱の見切れ防止のため,カメラの遠クリップを大きくする
	/// <summary>
	/// Zero means "no far clip saved"; OnBattleCameraUpdateXRot saves the camera value here once
	/// and OnBattleCameraCompleteXRot restores it.
	/// </summary>
	private float temporarySkyModelTreasureFarClip = 0f;		//宝箱:天球化演出用,カメラの遠クリップ退避変数
#endregion
	
#region エフェクト設定
	private enum FUNCTION_TYPE{
		NONE = -1,
		Linear = 0,
		FakeEaseInOutQuart,
		Spherical,
	};
	/// <summary>
	/// Maps a 0..1 ratio to a point between two positions; MoveTo steps objects with it.
	/// </summary>
	private delegate Vector3 SplineFunction( Vector3 from , Vector3 to , float ratio );
#endregion
	
	/// <summary>
	/// ステートのセット
	/// </summary>
	public void SetNextState(TreasureState _s)
	{
		m_State = _s;
	}
	
	/// <summary>
	/// ステートのウェイトタイム
	/// </summary>
	/// <param name="_waitTime">待ち時間</param>
	protected void SetNextWaitTime(float _waitTime)
	{
		timeSpawn = _waitTime;
	}

	/// <summary>
	/// 現在のステートを取得
	/// </summary>
	public TreasureState State { get { return m_State ;} }
	
#region カメラ回転用変数
	/// <summary>
	/// Locator-mode tilts add their angle here so that the return tween can rotate by its negative;
	/// sumTheta is the progress of the current tween and tweenTime its length, both used by
	/// OnBattleCamRotUpdateOnCameraX_Axis.
	/// </summary>
	private float totalMovedTheta;		//累積カメラ移動角度
	private float tweenTime;			//移動時間
	private float sumTheta;				//移動角度累積値
#endregion
	
	/// <summary>
	/// 3Dクエスト宝箱から出る抽選データ
	/// </summary>
	private TreasureBoxData m_treasureBoxData = null;
	/// <summary>
	/// Entry found in GameManager's list for the current box type; it stays null for the built-in
	/// box and is cleared by DestroyTreasureBox.
	/// </summary>
	private TreasureBoxData TreasureBoxData{ get { return m_treasureBoxData; } }
	
	/// <summary>
	/// 使用している宝箱のABPController
	/// </summary>
	private ABPController m_treasureBoxABP = null;
	/// <summary>
	/// Clip names come from the box's ABP controller when one was attached for an external box, and
	/// otherwise fall back to the fixed names.
	/// </summary>
	private string AnimNameIN{
		get{
			return (m_treasureBoxABP != null)? m_treasureBoxABP.GetString(treasureBox, ABPUtils.TREASURE_BOX.TBX_NAME_ANIM_IN, "IN"): "IN";
		}
	}
	private string AnimNameOUT{
		get{
			return (m_treasureBoxABP != null)? m_treasureBoxABP.GetString(treasureBox, ABPUtils.TREASURE_BOX.TBX_NAME_ANIM_OUT, "OUT"): "OUT";
		}
	}
	private string AnimNameCORRECT{
		get{
			return (m_treasureBoxABP != null)? m_treasureBoxABP.GetString(treasureBox, ABPUtils.TREASURE_BOX.TBX_NAME_ANIM_CORRECT, "CORRECT"): "CORRECT";
		}
	}
	
#region Initialize the Managers
	/// <summary>
	/// マネージャーのセットアップ。
	/// </summary>
	public void SetupManager()
	{
		// Each early return leaves the later managers unset and skips the state reset, so the
		// event must not be updated after a failed setup.
		gameMan = GameManager.GetInstance();
		if(gameMan == null) return;
		questMan = QuestManager.GetInstance();
		if(questMan == null) return;
		soundMan = SoundManager.GetInstance();
		if(soundMan == null) return;

		battleCam = gameMan.BattleCamera;
		
		// Puts the machine back to INIT so the next TreasureUpdate runs _Initialize again.
		SetNextState(TreasureState.TREASURE_INIT);
	}
#endregion
	
	/// <summary>
	/// 宝箱クエストメインループ。
	/// </summary>
	/// <param name="moveType">カメラ位置の補正のため、移動タイプを入力する。</param>
	public void TreasureUpdate(QuestManager.MoveType moveType)
	{
		// Stored before the switch so that every handler below sees this frame's move type.
		m_moveType = moveType;

		switch (m_State)
		{
		case TreasureState.TREASURE_INIT:
			_Initialize();
			
			// The time scale is switched to the battle setting for the whole event and is restored
			// in PRE_END.
			TimeScaleController.I.SetTimeScale(GameManager.SceneState.BATTLE);
			
			SetNextState(TreasureState.TREASURE_EFFECT);
			break;
			
		case TreasureState.TREASURE_EFFECT:
			// Counts down the 0.3 s set by _Initialize before the model spawns.
			timeSpawn -= Time.deltaTime;
			if (timeSpawn < 0.0f)
			{
				_SetEffect();
				SetNextState(TreasureState.TREASURE_FALLDOWN);
			}
			break;
			
		case TreasureState.TREASURE_FALLDOWN:
			// Waits for the drop time set by SetTreasureBoxEffect (0.5 s) or SetTreasureBookEffect
			// (0.68 s).
			timeSpawn -= Time.deltaTime;
			if (timeSpawn < 0f)
			{
				SetNextState(TreasureState.TREASURE_PRE_QUIZ);
			}
			break;
			
		case TreasureState.TREASURE_PRE_QUIZ:
			// Runs once: the camera tilt and quiz creation happen here, and the quiz itself is
			// polled each frame in QUIZ.
			_PreQuiz();
			SetNextState(TreasureState.TREASURE_QUIZ);
			break;
			
		case TreasureState.TREASURE_QUIZ:
			// _TreasureQuiz sets SUCCESS or FAILED once the quiz reports it is finished; until
			// then the state stays QUIZ.
			_TreasureQuiz();
			break;
		case TreasureState.TREASURE_SUCCESS:
			// Waits the 0.5 s opening time set in _TreasureQuiz before granting the reward.
			timeSpawn -= Time.deltaTime;
			if (timeSpawn < 0.0f)
			{
				_TreasureSuccess();
				SetNextState(TreasureState.TREASURE_GET);
			}
			break;
			
		case TreasureState.TREASURE_FAILED:
			// FAILED skips any wait: cleanup and the return tilt start in the same frame.
			_TreasureFailed();
			SetNextState(TreasureState.TREASURE_PRE_END);
			
			break;
			
		case TreasureState.TREASURE_GET:
			// Waits the reveal time chosen in _TreasureSuccess (2, 2.25 or a value from the ABP
			// controller).
			timeSpawn -= Time.deltaTime;
			if (timeSpawn < 0.0f)
			{
				_GetTreasure();
				SetNextState(TreasureState.TREASURE_PRE_END);
			}
			break;
			
		case TreasureState.TREASURE_PRE_END:
			// Restores the time scale that matches the scene GameManager currently reports.
			TimeScaleController.I.SetTimeScale(EL_Singleton<GameManager>.I.GetCurrentScene());
			SetNextState(TreasureState.TREASURE_END);
			break;
			
		case TreasureState.TREASURE_END:
			break;
			
		default:
			break;
		}
	}

#region Treasure Event methods
	/// <summary>
	/// 宝箱イベントの初期化。
	/// </summary>
	protected void _Initialize()
	{
		// Resets all tilt bookkeeping so that angles from an earlier event do not leak into this
		// one.
		m_treasureRot = 0f;
		sumTheta = 0f;
		totalMovedTheta = 0f;
		// Saved local rotation that OnBattleCameraUpdateXRot uses as its base when a map manager
		// exists.
		m_initCameraRotation = battleCam.transform.localRotation;
		
		if(questMan.HasMapManager){
			m_mapManager = questMan.MapManager;
		}
		
		// 宝箱エフェクトの生成と配置。
		effect = Instantiate(Resources.Load("Prefabs/Quest/TresureEffect")) as GameObject;
		
		effect.transform.parent = GameManager.GetInstance().transform;
		
		// With a locator, the effect goes where the box will land: the locator's x and z along the
		// camera axes and its y raised by 6 (y minus the -6 drop), e.g. a locator y of -2 gives 4
		// along camera up.
		if(HasMapManager && MapManager.HasTreasureBoxLocater && MapManager.IsTBFlashEffectLocaterPos)
		{
			Transform camTransform = battleCam.transform;
			Vector3 right   = camTransform.TransformDirection(Vector3.right).normalized;
			Vector3 up		= camTransform.TransformDirection(Vector3.up).normalized;
			Vector3 forward = camTransform.TransformDirection(Vector3.forward).normalized;
			
			Transform t = MapManager.GetTreasureBoxLocaterTransform();
			float diffAxisY = 0f;
			diffAxisY = t.localPosition.y - TREASUREBOX_DEFAULT_DROP_DIST;
			Vector3 locatorAxis;
			if(MapManager.IsTreasureBoxNotUseCameraLocalAxis){
				locatorAxis = t.localPosition;
			}else{
				locatorAxis = right * t.localPosition.x
					+ up * diffAxisY
					+ forward * t.localPosition.z;
			}
			effect.transform.position = camTransform.position + locatorAxis;
			effect.transform.localRotation = camTransform.localRotation;
		}
		else if (m_moveType == QuestManager.MoveType.UPPER || HasMapManager)
		{
			// アッパーならカメラを下に向けて出すと画面に入らないので
			// アッパー用のオフセットを使用した出現位置とカメラの角度に設置する
			Vector3 offset = new Vector3(0.0f, 1.0f, 5.0f);
			Quaternion quaternion = battleCam.transform.localRotation;
			// Rotating (0,1,5) by the camera turns "1 up, 5 ahead" into camera-relative
			// directions.
			offset = quaternion * offset;
			effect.transform.position = battleCam.transform.position + offset;

			effect.transform.localRotation = battleCam.transform.localRotation;
		}
		else
		{
			// Plain case: the offset is along world Z from the camera, not along the camera's
			// view.
			effect.transform.position = GetCamPosWithOffset(0.0f, 5f);
		}
		// The EFFECT state waits this long before spawning the model.
		SetNextWaitTime(0.3f);
		
		// Read last, so it applies from _SetEffect on; _PreQuiz and SetTreasureBoxEffect read it
		// through m_mapType and MapType.
		m_mapType = questMan.getMapType();
	}
	
	/// <summary>
	/// 出現エフェクトの表示。
	/// </summary>
	protected void _SetEffect()
	{
		//宝箱:Y軸落下距離
		float TreasureBoxDropDist = TREASUREBOX_DEFAULT_DROP_DIST;
		
		if(m_mapType == QuestManager.MapType.UNDULATING){
			// カメラの位置が負(マップの下)なら、宝箱は上から出てくるようにする
			if(battleCam.transform.localPosition.y < 0){
				TreasureBoxDropDist /= 2f;
			}
		}
		
		QuestData questData = gameMan.GetCurrentQuestData();
		// The air type is decided here, before either model builder runs, because both read
		// IsAirTreasure.
		if(m_mapType == QuestManager.MapType.SKY
			|| (HasMapManager && MapManager.TreasureType == TREASURE_TYPE.AIR )){
			m_treasureType = TREASURE_TYPE.AIR;
		}
		// 宝箱モデルの生成と配置。
		if (IsBookTreasure())
		{
			SetTreasureBookEffect(questData);
		}
		else
		{
			SetTreasureBoxEffect(questData);
		}
	}
	
	protected void SetTreasureBookEffect(QuestData questData)
	{
		//宝箱:Y軸落下距離
		float TreasureBoxDropDist = TREASUREBOX_DEFAULT_DROP_DIST;
		
		// The book model is loaded from resources and always uses -7 as its fall distance in the
		// plain branch.
		treasureBox = Instantiate(Resources.Load("Prefabs/Quest/ChangeCharaQuiz/Book")) as GameObject;
		Book book = treasureBox.GetComponent<Book>();
		TreasureBoxDropDist = -7f;
		if (book != null) book.SetType(questMan.currentQuestStep.type);
		
		// Non-air books are parented under GameManager; an air book keeps no parent.
		if(!IsAirTreasure) treasureBox.transform.parent = gameMan.transform;
		
		if(m_moveType == QuestManager.MoveType.UPPER || HasMapManager)
		{
			// アッパーならカメラを下に向けて出すと画面に入らないので
			// アッパー用のオフセットを使用した出現位置とカメラの角度に設置する
			Vector3 offset = new Vector3(0.0f, TREASUREBOX_DEFAULT_DROP_DIST, 25.6f);
			Quaternion quaternion = battleCam.transform.localRotation;
			
			if(HasMapManager && MapManager.IsOverWriteTreasureBoxScale && MapManager.HasTreasureBoxLocater)
			{
				Vector3 scale = MapManager.GetTreasureBoxLocaterTransform().localScale;
				treasureBox.transform.localScale = scale;
				
				// Mean of the locator scale over the large scale of 7, e.g. a locator scale of 3.5
				// on every axis gives 0.5; this ratio shrinks particle start sizes.
				float ratio = (scale.x/TREASUREBOX_LARGE_SCALE.x + scale.y/TREASUREBOX_LARGE_SCALE.y + scale.z/TREASUREBOX_LARGE_SCALE.z) / 3f;
				SetParticleSizeRatio((IsAirTreasure==false)? treasureBox: treasureAir, ratio);
				if (0 < ratio && ratio < 0.5f && IsAirTreasure)
				{
					Vector3 vec = Vector3.up * CalcScaledParticlePosY(ratio);
					TreasureBoxAir[] ta = treasureAir.GetComponentsInChildren<TreasureBoxAir>(true);
					foreach(TreasureBoxAir a in ta)
					{
						a.SetEffectObjectsPosition(vec);
					}
				}
			}else{
				treasureBox.transform.localScale = TREASUREBOX_LARGE_SCALE;
			}
			offset = quaternion * offset;
			treasureBox.transform.position = battleCam.transform.position + offset;
			
			treasureBox.transform.localRotation = battleCam.transform.localRotation;
		}
		else
		{
			treasureBox.transform.localScale = TREASUREBOX_NORMAL_SCALE;
			// Plain case: 7 below and 18 ahead of the camera along world axes.
			treasureBox.transform.position = GetCamPosWithOffset(TreasureBoxDropDist, 18f);
		}
		// The default appear sound plays unless the ABP controller reports TBX_FLAG_SE_APPEAR as
		// true for this box.
		if (m_treasureBoxABP == null || ! m_treasureBoxABP.GetBool(treasureBox, ABPUtils.TREASURE_BOX.TBX_FLAG_SE_APPEAR, false) )
			soundMan.PlaySE(SoundManager.SE.Treasure_Appear);

		// Length of the FALLDOWN wait for the book.
		SetNextWaitTime(0.68f);
	}
	
	protected void SetTreasureBoxEffect(QuestData questData)
	{
		float TreasureBoxDropDist = TREASUREBOX_DEFAULT_DROP_DIST;
		
		// Box type of the current step; values from QuestStep.BoxType.Plus up are looked up in
		// external data.
		int dropTBoxType = questMan.GetDropTreasureBoxType();
		Transform cameraTransform = battleCam.transform;
		
		// EXTRAを含めて宝箱のタイプは4以上は外部データからの取得を試みる
		bool hasCreatedTreasureBox = false;
		if ((int)QuestStep.BoxType.Plus <= dropTBoxType)
		{
			// Takes the first entry whose boxType matches; with no list or no match the box falls
			// back to Normal.
			var list = GameManager.I.TreasureBoxDataList;
			if( list != null )
			{
				// cache
				m_treasureBoxData = list.Find( x => dropTBoxType == x.boxType );
			}
			// ないならNORMALよせる
			if( m_treasureBoxData == null )
			{
				dropTBoxType = (int)QuestStep.BoxType.Normal;
			}else
			{
				UnityEngine.Object loadObject = null;
				
				// 入手している以上はないはずはない、ないときはNORMALに引き上げる
				loadObject = BattleBundleManager.I.GetEventUIResource( "tbx_", m_treasureBoxData.assetName );
				// If the resource is missing the data is dropped and the built-in prefab is used
				// below, but dropTBoxType keeps its external value when passed to SetType.
				if( loadObject == null )
				{
					m_treasureBoxData = null;
				}else
				{
					// 実体の生成
					treasureBox = (GameObject)Instantiate( loadObject );
					// The ABP controller is what later supplies clip names, effect names, wait
					// times and sound flags for this box.
					m_treasureBoxABP = treasureBox.AddComponent<ABPController>();
					m_treasureBoxABP.Initialize();
					
					//宝箱の音量設定補正
					VoteResultEffAudioCtrl treasureVolumeCtrl = treasureBox.AddComponent<VoteResultEffAudioCtrl>();
					treasureVolumeCtrl.AdjustVolume();
					
					// テクスチャの設定
					MeshRenderer[] renders = treasureBox.GetComponentsInChildren<MeshRenderer>(true);
					
					Texture2D splitedTexture = BattleBundleManager.I.GetTresureBoxTexture( m_treasureBoxData );
					if( splitedTexture != null )
					{
						for( int i = 0; i < renders.Length; ++i )
						{
							MeshRenderer render = renders[i];
							// Only renderers named Body or Cover get the separate texture; others
							// keep their material.
							if( render.name == "Body" || render.name == "Cover" )
							{
								render.material.mainTexture = splitedTexture;
							}
						}
					}
					
					// Only the first renderer named Shadow is changed; it is hidden for air boxes.
					for( int i = 0; i < renders.Length; ++i )
					{
						MeshRenderer render = renders[i];
						if( render.name == "Shadow" )
						{
							render.gameObject.SetActive( ! IsAirTreasure );
							break;
						}
					}
					
					hasCreatedTreasureBox = true;
				}
			}
		}
		
		// 悩んだけど、ここで生成しておかないと、くんないのか・・・
		TreasureBox _treasureBox = null;
		// The built-in prefab is used for types below Plus and for any external type whose lookup
		// or load failed.
		if( hasCreatedTreasureBox == false )
		{
			treasureBox = Instantiate( Resources.Load("Models/Quest/TreasureBox") ) as GameObject;
			_treasureBox = treasureBox.GetComponent<TreasureBox>();
			if ( _treasureBox != null )
				_treasureBox.SetType(dropTBoxType);
		}
		
		// The air rig is only built when quest data exists; otherwise the box stays unparented
		// here and then goes under GameManager only if it is not an air box.
		if (questData != null && IsAirTreasure)
		{
			GameObject resourceObj = Instantiate(Resources.Load("Models/Quest/treasurebox_air")) as GameObject;
			treasureBox.transform.parent = resourceObj.transform;
			// The rig model is lowered by the drop distance, so the air root later sits at the
			// spawn point with the model hanging below it.
			resourceObj.transform.position += new Vector3(0, TreasureBoxDropDist, 0);
			
			// new GameObject starts at the world origin, which is why SetTreasureBox_Air_Transform
			// can add the target position to it.
			treasureAir = new GameObject("TreasureBoxAir");
			treasureAir.transform.parent = gameMan.transform;
			
			resourceObj.transform.parent = treasureAir.transform;
			
			if(_treasureBox != null) _treasureBox.SetShadow( ! IsAirTreasure );
		}
		if(!IsAirTreasure) treasureBox.transform.parent = gameMan.transform;
		
		Vector3 right   = cameraTransform.TransformDirection(Vector3.right).normalized;
		Vector3 up		= cameraTransform.TransformDirection(Vector3.up).normalized;
		Vector3 forward = cameraTransform.TransformDirection(Vector3.forward).normalized;
		
		// With a locator the box spawns above its final spot so the later fall lands it on the
		// locator.
		if(HasMapManager && MapManager.HasTreasureBoxLocater)
		{   //移動先=MapLocater
			//Y軸差取得
			Transform t = MapManager.GetTreasureBoxLocaterTransform();
			Transform tb_trans = treasureBox.transform;
			
			float diffAxisY = 0f;
			// For the default -6 drop, a locator y of 1 gives 7 along camera up before the fall of
			// 6.
			diffAxisY = t.localPosition.y - TreasureBoxDropDist;
			Vector3 locatorAxis;
			if(MapManager.IsTreasureBoxNotUseCameraLocalAxis){
				// Here the locator's local position is used directly, raised by the drop distance.
				locatorAxis = t.localPosition - (Vector3.up * TreasureBoxDropDist);
			}else{
				locatorAxis = right * t.localPosition.x
					+ up * diffAxisY
					+ forward * t.localPosition.z;
			}
			
			SetTreasureBox_Air_Transform(
				cameraTransform.position+locatorAxis,
				cameraTransform.localRotation
			);
			
			if(MapManager.IsOverWriteTreasureBoxScale){
				tb_trans.localScale = t.localScale;
				
				// Same averaging as the book path: a locator scale of (7,7,7) gives 1 and leaves
				// particle sizes as they are.
				float ratio = (t.localScale.x/TREASUREBOX_LARGE_SCALE.x + t.localScale.y/TREASUREBOX_LARGE_SCALE.y + t.localScale.z/TREASUREBOX_LARGE_SCALE.z) / 3f;
				SetParticleSizeRatio((IsAirTreasure==false)? treasureBox: treasureAir, ratio);
				// Below half size the air effects are also moved up by CalcScaledParticlePosY.
				if (0 < ratio && ratio < 0.5f && IsAirTreasure)
				{
					Vector3 vec = Vector3.up * CalcScaledParticlePosY(ratio);
					TreasureBoxAir[] ta = treasureAir.GetComponentsInChildren<TreasureBoxAir>(true);
					foreach(TreasureBoxAir a in ta)
					{
						a.SetEffectObjectsPosition(vec);
					}
				}
			}else{
				tb_trans.localScale = TREASUREBOX_LARGE_SCALE;
			}
		}
		else if( HasMapManager && MapType == QuestManager.MapType.UNDULATING )
		{   //移動先=TreasureBoxLocater
			// With a drop of -7, y is raised by 3 (i.e. -7 minus -4), so the fall ends 4 below the
			// locator; a locator at y 0 spawns at 3 and lands at -4.
			Transform tb_trans = questMan.GetTreasureBoxTransform();
			Vector3 tb_vec = Vector3.zero;
			TreasureBoxDropDist = -7f;
			
			if(tb_trans != null){
				tb_vec = tb_trans.localPosition;
				tb_vec.y -= (TreasureBoxDropDist - (TREASUREBOX_FALLING_DOWN_MIN_POS_Y));
				SetTreasureBox_Air_Transform(
					tb_vec,
					Quaternion.Euler(Vector3.zero)
				);
			}else{
				// With no locator transform tb_vec is zero, so the box spawns at the camera
				// position with its rotation.
				Quaternion quaternion = cameraTransform.localRotation;
				tb_vec = quaternion * tb_vec;
				SetTreasureBox_Air_Transform(
					cameraTransform.position + tb_vec,
					cameraTransform.localRotation
				);
			}
			
			treasureBox.transform.localScale = TREASUREBOX_LARGE_SCALE;
		}
		else if(m_moveType == QuestManager.MoveType.UPPER || HasMapManager)
		{   //アッパー
			// アッパーならカメラを下に向けて出すと画面に入らないので
			// アッパー用のオフセットを使用した出現位置とカメラの角度に設置する
			Vector3 tb_vec = SPAWN_POSITION_OFFSET;
			// SPAWN_POSITION_OFFSET is turned into camera space, placing the box 28.6 ahead and 1
			// above along the camera's own axes.
			Quaternion quaternion = battleCam.transform.localRotation;
			
			treasureBox.transform.localScale = TREASUREBOX_LARGE_SCALE;
			
			tb_vec = quaternion * tb_vec;
			SetTreasureBox_Air_Transform(
				cameraTransform.position + tb_vec,
				cameraTransform.localRotation
			);
			
			// Upper and map-manager spawns fall 7 instead of 6.
			TreasureBoxDropDist = -7f;
		}
		else
		{   //Normal
			treasureBox.transform.localScale = TREASUREBOX_NORMAL_SCALE;
			// Plain case: 20 ahead of the camera along world Z, applied to the air root when one
			// exists.
			if(treasureAir == null) treasureBox.transform.position = GetCamPosWithOffset(0.0f, 20f);
			else treasureAir.transform.position = GetCamPosWithOffset(0.0f, 20f);
		}

		if (m_treasureBoxABP == null || ! m_treasureBoxABP.GetBool(treasureBox, ABPUtils.TREASURE_BOX.TBX_FLAG_SE_APPEAR, false) )
			soundMan.PlaySE(SoundManager.SE.Treasure_Appear);
		
		// The air root is moved when present so the rig and box fall together.
		GameObject target = (treasureAir != null)? treasureAir: treasureBox;
		
		{   //移動開始
			bool isUseAirLocater = false;
			// A scripted locator fall is used for every non-air box, and for air boxes only when
			// the map manager allows it.
			if(treasureAir==null || (treasureAir!=null && HasMapManager && MapManager.IsUseLocaterWithAirTreasure)){
				isUseAirLocater = true;
			}
			
			if(HasMapManager && MapManager.HasTreasureBoxLocater && isUseAirLocater){
				// Runs after the fall: target faces the camera, then the box is turned 180° on Y
				// so its front faces the camera.
				Action callback = () => {
					if(MapManager.IsTreasureBoxLookAtCam){
						target.transform.LookAt(battleCam.transform.position);
						Vector3 vec = treasureBox.transform.localRotation.eulerAngles;
						vec.y += 180f;
						treasureBox.transform.localRotation = Quaternion.Euler(vec);
					}
				};
				
				// Falls along the camera's up axis over 0.5 s with the eased curve, so a tilted
				// camera sees a straight drop on screen.
				StartCoroutine(
					MoveTo(target.transform.position,
					target.transform.position + (up * TreasureBoxDropDist),
					0.5f, target.transform, FUNCTION_TYPE.FakeEaseInOutQuart, callback)
				);
			}else{
				// Without a locator the fall is a world-Y iTween move of the same distance.
				iTween.MoveBy(target.gameObject, iTween.Hash("y",TreasureBoxDropDist,
					"time", 0.5f,
					"easetype", iTween.EaseType.easeInOutQuart, 
					"absoluteapply", true));
			}
			// Length of the FALLDOWN wait, equal to the fall time.
			SetNextWaitTime(0.5f);
		}
	}
	/// <summary>
	/// Sets the box directly, but moves the air root by pos from where it is, which equals pos only
	/// while the root is still at the origin.
	/// </summary>
	private void SetTreasureBox_Air_Transform(Vector3 pos, Quaternion rot)
	{
		if(treasureAir == null)
		{
			treasureBox.transform.position = pos;
			treasureBox.transform.localRotation = rot;
			
		}else
		{
			treasureAir.transform.position += pos;
			treasureAir.transform.localRotation = rot;
		}
	}
	
	/// <summary>
	/// 宝箱クイズ前の演出。
	/// </summary>
	protected void _PreQuiz()
	{

		if (GameManager.GetInstance().IsCoop2P())
		{
			Coop2PManager.GetInstance().GetCoop2PTurnList().SetupMode(Coop2PTurnList.Mode.Treasure);
		}

		// The quest info UI and navigator are hidden for the quiz and shown again in
		// _TreasureFailed or _GetTreasure.
		Utils.DeactivateChildren(questMan.info, false);
		questMan.HideNavigator();
		questMan.NotifyObserver(new EventData(EventData.Pattern.StartTreasureBox, null));
			
		// Default tilt of 40°, or 34.5° for upper moves or when a map manager exists, applied as
		// an absolute X angle.
		float angleDest = 40;
		
		if (m_moveType == QuestManager.MoveType.UPPER || HasMapManager)
			angleDest = 34.5f;
		
		if(HasMapManager && MapManager.HasTreasureBoxLocater)
		{
			float ratio = 0.7f;
			float _AngleByFov = battleCam.fieldOfView / 2.0f * ratio;
			float _AngleByCalc = GetAngleByCalcDotProduct_Zaxis();
			_AngleByCalc = (!(GetAngleByCalcDotProduct_Yaxis() >= 90f)) ?  _AngleByCalc: -_AngleByCalc;
			// The tilt brings the box to 70% of the half field of view; e.g. FOV 60 gives 21, and
			// a box 10° off the view axis but below the camera (up angle ≥ 90) gives 21 - (-10) =
			// 31.
			angleDest = _AngleByFov - _AngleByCalc;
		}
		
		if(HasMapManager && m_mapType == QuestManager.MapType.UNDULATING)
		{
			//X軸回転角 ＝ タンジェント(宝箱高さ ÷ 宝箱ガス距離); 「宝箱高さ」と「宝箱までのガス距離」
			float angleByDiff_YZ = Mathf.Atan(GetTangentBetweenCamAndTreasureBox()) * Mathf.Rad2Deg;
			float verticalFov = battleCam.fieldOfView;
			angleDest = verticalFov / 2.0f * 0.8f - angleByDiff_YZ;
		}
		
		if(HasMapManager && MapManager.HasTreasureBoxLocater){
			tweenTime = 0.3f;
			sumTheta = 0f;
			// From and to are both angleDest, so each update passes the whole angle, and
			// OnBattleCamRotUpdateOnCameraX_Axis applies it in per-frame slices over tweenTime.
			iTween.ValueTo(this.gameObject,
				iTween.Hash("from", angleDest, "to", angleDest, "time", tweenTime,
					"onupdate", "OnBattleCamRotUpdateOnCameraX_Axis", "absoluteapply", true));
			// Recorded so that the return tilt can undo the sum of all locator tilts.
			totalMovedTheta += angleDest;
		}else{
			// Absolute mode tweens the X angle from the last applied value, which
			// OnBattleCameraUpdateXRot keeps in m_treasureRot.
			iTween.ValueTo(
				this.gameObject,
				iTween.Hash(
					"from", m_treasureRot,
					"to", angleDest,
					"time", .3f,
					"onupdate", "OnBattleCameraUpdateXRot",
					"absoluteapply", true
				)
			);
		}
		
		m_TreasureQuizDataList = questMan.GetTreasureQuiz();
		// Without quiz data no quiz object is made, and _TreasureQuiz keeps waiting for
		// treasureQuiz.
		if(m_TreasureQuizDataList == null || m_TreasureQuizDataList.Count == 0){
			return;
		}
		
		m_TreasureQuizType = m_TreasureQuizDataList[0].type;
		
		//TreasureBookQuiz専用処理
		treasureQuizObject = questMan.GetTreasureQuizObject();
		switch(m_TreasureQuizType)
		{
		// Yes/no and blank-picture quizzes each have their own prefab; the nested switch covers
		// change-chara, slide, and sort for any other type.
		case (int)Quiz.Type.MaruBatu:
			treasureQuizObject = Instantiate( Resources.Load("Prefabs/Quest/YesNoQuiz") ) as GameObject;
			break;
		case (int)Quiz.Type.BlankPicture:
			treasureQuizObject = Instantiate( Resources.Load("Prefabs/Quest/Quiz_BlankPicture/BlankPictureQuiz") ) as GameObject;
			break;
		default:
			switch(m_TreasureQuizType)
			{
			case (int)Quiz.Type.ChangeChara:
				// The change-chara quiz reuses QuestManager's existing object, so it is activated
				// here and later deactivated rather than destroyed.
				treasureQuizObject = questMan.changeCharQuizObject;
				treasureQuizObject.SetActive(true);
				break;
			case (int)Quiz.Type.Slide:
				treasureQuizObject = Instantiate( Resources.Load("Prefabs/Quest/SlideQuiz") ) as GameObject;
				break;
			default:
				treasureQuizObject = Instantiate( Resources.Load("Prefabs/Quest/SortQuiz") ) as GameObject;
				break;
			}
			break;
		}
		
		// Parented under this manager at its origin so the quiz object follows it.
		treasureQuizObject.transform.parent = this.transform;
		treasureQuizObject.transform.localPosition = Vector3.zero;
		
		treasureQuiz = treasureQuizObject.GetComponent<TresureQuizBase>();
		treasureQuiz.Init();
		treasureQuiz.SetQuizData(m_TreasureQuizDataList);
		
		// Registered with QuestManager after Init and SetQuizData, so it is only handed over once
		// it holds its data.
		questMan.SetTreasureQuizObject( treasureQuiz );
	}
	
	/// <summary>
	/// X軸方向からの水平線に対するX軸回転が必要な回転角θを『tanθ = 高さdiffY ÷ ガス距離diffZ』を求める。
	/// </summary>
	private float GetTangentBetweenCamAndTreasureBox()
	{
		float diffZ = 0;	//Z軸diff
		float diffY = 0;	//Y軸diff
		
		Vector3 cameraPos = battleCam.transform.localPosition;
		
		if(treasureAir == null){
			Vector3 boxPos = treasureBox.transform.localPosition;
			diffZ = boxPos.z - cameraPos.z;		//ガス距離diff
			diffY = boxPos.y - cameraPos.y;		//高さdiff
		}else{
			Vector3 boxPos = treasureAir.transform.localPosition;
			diffZ = boxPos.z - cameraPos.z;		//ガス距離diff
			diffY = boxPos.y - cameraPos.y;		//高さdiff
		}
		
		// Local positions are compared; a diffZ of zero gives an infinite ratio, or NaN when diffY
		// is zero too.
		return diffY/diffZ;
	}
	private float GetAngleByCalcDotProduct_Zaxis()
	{
		return GetAngleByCalcDotProduct(Vector3.forward);
	}
	private float GetAngleByCalcDotProduct_Yaxis()
	{
		return GetAngleByCalcDotProduct(Vector3.up);
	}
	private float GetAngleByCalcDotProduct(Vector3 axisVec)
	{
		// Without a box the angle counts as 0°, which leaves the locator tilt as the field-of-view
		// part alone.
		if(treasureBox == null) return 0f;
		
		//角度計算
		Vector3 cpVec = battleCam.transform.TransformDirection(axisVec);
		Vector3 toVec = treasureBox.transform.position - battleCam.transform.position;
		
		//cos = ab / |a|*|b|
		float cos = Vector3.Dot(cpVec, toVec) / (cpVec.magnitude * toVec.magnitude);
		// The cosine is clamped because float rounding can push it just outside [-1, 1], where
		// Acos returns NaN.
		float rad = Mathf.Acos(Mathf.Clamp(cos, -1, 1));
		return rad * Mathf.Rad2Deg;
	}
	/// <summary>
	/// 宝箱クイズで起こるイベント。NextQuestでクイズ成功状態、FailedQuestでクイズ失敗状態を呼ぶ。
	/// </summary>
	protected void _TreasureQuiz()
	{
		// Opening tilt of 20°, or 10° for upper moves or with a map manager, used only in absolute
		// mode.
		float angleDest = 20f;

		// タイムラグ対策　
		// _TreasureQuiz() に入り、まだQuiz用の設定が行われていない場合
		// ATTENTIONイベントが走り、演出が止まってしまう
		// それを防ぐため、ATTENTIONの制限　
		// なお、_TreasureQuizが2フレーム目でも
		// m_TreasureQuiz*　の設定は行われていない
		if( IsBookTreasure() )
		{
			// The loop clip starts only when the model has one and neither the intro (for books)
			// nor the correct clip is playing, so it never cuts those off.
			if( treasureBox != null && treasureBox.animation.GetClip("LOOP") != null && !treasureBox.animation.IsPlaying(AnimNameIN) && !treasureBox.animation.IsPlaying(AnimNameCORRECT))
			{
				treasureBox.animation.Play("LOOP");
			}
		}else
		{
			if( treasureBox != null && treasureBox.animation.GetClip("LOOP") != null && !treasureBox.animation.IsPlaying(AnimNameCORRECT) )
			{
				treasureBox.animation.Play("LOOP");
			}
		}
		
		// Fills in the quiz data if _PreQuiz did not have it, but no quiz object is created here.
		if (m_TreasureQuizDataList == null)
		{
			List<QuizData> data = questMan.GetTreasureQuiz();
			if(data == null || data.Count == 0){
				return;
			}
			m_TreasureQuizDataList = data;
			m_TreasureQuizType = data[0].type;
		}
		
		if (treasureQuiz == null)
		{
			return;
		}
		
		// 宝箱のクイズを解いた
		if (treasureQuiz.state == TresureQuizBase.STATE_FINISH)
		{
			// isCollect marks a correct answer; any other finish leads to FAILED.
			if (treasureQuiz.isCollect)
			{
				SetNextState(TreasureState.TREASURE_SUCCESS);
				
				//TreasureBookQuiz専用処理
				if(m_TreasureQuizType == (int)Quiz.Type.ChangeChara){
					treasureQuizObject.SetActive(false);
				}else{
					Destroy(treasureQuizObject);
				}
				treasureQuizObject = null;
				treasureQuiz = null;
				
				if (m_moveType == QuestManager.MoveType.UPPER || HasMapManager)
					angleDest = 10f;
				
				if(HasMapManager && MapManager.HasTreasureBoxLocater){
					// Locator mode tilts back up by a quarter of the field of view, e.g. -15° for
					// FOV 60, over 0.5 s.
					float _AngleByFov = -battleCam.fieldOfView / 2.0f * 0.5f;
					tweenTime = 0.5f;
					sumTheta = 0f;
					iTween.ValueTo(this.gameObject,
						iTween.Hash("from", _AngleByFov, "to", _AngleByFov, "time", tweenTime,
							"onupdate", "OnBattleCamRotUpdateOnCameraX_Axis", "absoluteapply", true));
					totalMovedTheta += _AngleByFov;
				}else{
					iTween.ValueTo(
						this.gameObject,
						iTween.Hash(
							"from", m_treasureRot,
							"to", angleDest,
							"time", .5f,
							"onupdate", "OnBattleCameraUpdateXRot",
							"absoluteapply", true
						)
					);
				}
				// This is the SUCCESS wait, matching the length of the tilt.
				SetNextWaitTime(0.5f);
				// 宝箱をひらく
				if (treasureBox.animation)
				{
					// The open clip plays only when the model has an Animation component.
					treasureBox.animation.Play(AnimNameOUT);
				}
			}
			// クイズに失敗
			else
			{
				SetNextState(TreasureState.TREASURE_FAILED);
			}
		}
		// 失敗後はまたタッチするなどで進行する
	}
	
	/// <summary>
	/// 宝箱クイズを正答した時の処理。(レディバグ演出)
	/// </summary>
	protected void _TreasureSuccess()
	{
		int type = questMan.currentQuestStep.type;
		int val = questMan.currentQuestStep.val;

		// アイテムの追加。 宝箱 元気取った時はここで個数を足す
		if(type == (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_CARD
			|| type == (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_CRYSTAL
			|| type == (int)QuestStep.ENCOUNT_EVENT_TYPE.EVENT_TREASURE )
		{	//DropItem
			// Card, crystal and event-treasure rewards go to the drop list, while heal and skill
			// boost are applied at once through SetStatusUp.
			DropManager.GetInstance().SetDropItem(type, val);
		}
		else if(type == (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_HEAL
			|| type == (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_SKILL_BOOST){	//エネルギー回復
			// 殲滅戦のアイテムを効果を適用させる処理を追加
			SetStatusUp(type, val);
		}

		// Observers get the step value with the GetTreasureBox event.
		questMan.NotifyObserver(new EventData(EventData.Pattern.GetTreasureBox, val));
		
		// Becomes the GET wait: 2 s normally, 2.25 s for books, or the ABP value for collect
		// events.
		float nextWaitTime = 2f;
		
		if (IsBookTreasure())
		{
			nextWaitTime = 2.25f;
		}
		else if(type == (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_COLLECT_EVENT)
		{
			float startDelay = 0.0f;
			string rootObjName = string.Empty;
			string impactLocatorName = string.Empty;
			string trailObjName = string.Empty;
			string impactObjName = string.Empty;
			if(m_treasureBoxABP != null)
			{
				// Each ABP value falls back to the default passed in, so boxes without these
				// settings keep 2 s, no delay and empty names.
				nextWaitTime = m_treasureBoxABP.GetFloat(treasureBox, ABPUtils.TREASURE_BOX.TBX_NAME_GETITEM_WAIT_TIME, nextWaitTime);
				startDelay = m_treasureBoxABP.GetFloat(treasureBox, ABPUtils.TREASURE_BOX.TBX_NAME_GETITEM_EFFECT_START_TIME, startDelay);
				rootObjName = m_treasureBoxABP.GetString(treasureBox, ABPUtils.TREASURE_BOX.TBX_NAME_GETITEM_EFFECT_ROOT_OBJ, rootObjName);
				impactLocatorName = m_treasureBoxABP.GetString(treasureBox, ABPUtils.TREASURE_BOX.TBX_NAME_GETITEM_EFFECT_START_LOCATOR, impactLocatorName);
				trailObjName = m_treasureBoxABP.GetString(treasureBox, ABPUtils.TREASURE_BOX.TBX_NAME_GETITEM_EFFECT_TRAIL_OBJ, trailObjName);
				impactObjName = m_treasureBoxABP.GetString(treasureBox, ABPUtils.TREASURE_BOX.TBX_NAME_GETITEM_EFFECT_IMPACT_OBJ, impactObjName);
			}
			if( !string.IsNullOrEmpty(rootObjName) )
			{
				// The named child is cloned so the effect can move to the UI while the original
				// stays on the box.
				GameObject effectRootObj = treasureBox.FindChildWithAll(rootObjName);
				if( effectRootObj != null )
				{
					m_collectEventTrailEffect = Instantiate( effectRootObj ) as GameObject;
					m_collectEventTrailEffect.name = rootObjName;// (Clone)がつくけどいいよね..
				}
			}
			
			// The coroutine waits startDelay itself, so this call returns at once and the GET
			// countdown runs alongside it.
			StartCoroutine(StartCollectEventEffect(startDelay,
				m_collectEventTrailEffect,
				impactLocatorName,
				trailObjName,
				impactObjName
			));
		}

		SetNextWaitTime(nextWaitTime);
		
		// The open sound plays unless the ABP controller sets TBX_FLAG_SE_OPEN.
		if (m_treasureBoxABP == null || ! m_treasureBoxABP.GetBool(treasureBox, ABPUtils.TREASURE_BOX.TBX_FLAG_SE_OPEN, false) )
			soundMan.PlaySE(SoundManager.SE.Treasure_Open);
		
		// 成功時ボイス
		if( m_treasureBoxData != null && m_treasureBoxData.successCharacterVoice != null && m_treasureBoxData.successCharacterVoice.Count > 0 )
		{
			// Random.Range with int bounds excludes the upper bound, so idx is always a valid
			// index.
			int idx = UnityEngine.Random.Range( 0, m_treasureBoxData.successCharacterVoice.Count );
			string rad = m_treasureBoxData.successCharacterVoice[idx];
			soundMan.PlayVoice("voice_"+rad, SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.PLAYER );
		}
		
		// Collect events show the trail effect instead of an item model in the box.
		if( type != (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_COLLECT_EVENT )
		{
			treasureItem = Instantiate(Resources.Load("Models/Quest/TreasureItemWithEventItem")) as GameObject;
			treasureItem.transform.parent = treasureBox.transform;
			treasureItem.transform.localPosition = new Vector3(0f, 0.5f, 0f);
			treasureItem.transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
			// The item model is parented to the box, so it is destroyed along with it in
			// DestroyTreasureBox.
			treasureItem.GetComponent<TreasureItem>().SetType(type, val);
			if (IsBookTreasure())
			{
				// 本なら本のアイテム左右の向きを変更
				Quaternion r = Quaternion.Euler(0.0f, 0.0f, 0.0f);
				treasureItem.transform.localRotation = r;
			}
			// アイテムの向きを合わせる。
			if(HasMapManager && MapManager.HasTreasureBoxLocater){
				// With a locator the item is turned to match the camera's world rotation so it
				// faces the view.
				treasureItem.transform.rotation = battleCam.transform.rotation;
			}
		}
	}
	
	/// <summary>
	/// 宝箱クイズを誤答した時の処理。
	/// </summary>
	protected void _TreasureFailed()
	{
		// 失敗時の処理
		if (GameManager.GetInstance().IsCoop2P())
		{
			Coop2PManager.GetInstance().GetCoop2PTurnList().SetupMode(Coop2PTurnList.Mode.Quest);
		}

		Utils.DeactivateChildren(questMan.info, true);
		questMan.ShowNavigator();
		
		questMan.NotifyObserver(new EventData(EventData.Pattern.FinishTreasureBox, null));

		//TreasureBookQuiz専用処理
		if(m_TreasureQuizType == (int)Quiz.Type.ChangeChara){
			treasureQuizObject.SetActive(false);
		}else{
			Destroy(treasureQuizObject);
		}
		treasureQuizObject = null;
		treasureQuiz = null;
		
		// Set before the return tilt starts; OnBattleCameraCompleteXRot or
		// OnBattleCamRotCompleteOnCameraX_Axis clears it.
		m_isRotatingTreasureCamera = true;
		
		// 宝箱開けてしくじったレディバグを、可視化
		if (m_treasureBoxABP == null || ! m_treasureBoxABP.GetBool(treasureBox, ABPUtils.TREASURE_BOX.TBX_FLAG_INCORRECT_DEATH_EFFECT, false) )
		{
			// Placed at the box before DestroyTreasureBox runs, because after that the box
			// reference is gone.
			EffectController ec = EffectManager.GetInstance().CreateLowEffect("Prefabs/Battle/Effect/Death");
			ec.transform.position = treasureBox.transform.position;
			
			if(HasMapManager && MapManager.HasTreasureBoxLocater){
				ec.transform.rotation = treasureBox.transform.rotation;
			}
		}
		if (m_treasureBoxABP == null || ! m_treasureBoxABP.GetBool(treasureBox, ABPUtils.TREASURE_BOX.TBX_FLAG_SE_KILL, false) )
			soundMan.PlaySE(SoundManager.SE.Kill);
		
		// 失敗時ボイス
		if( m_treasureBoxData != null && m_treasureBoxData.failedCharacterVoice != null && m_treasureBoxData.failedCharacterVoice.Count > 0 )
		{
			// The voice is chosen before DestroyTreasureBox clears m_treasureBoxData.
			int idx = UnityEngine.Random.Range( 0, m_treasureBoxData.failedCharacterVoice.Count );
			string rad = m_treasureBoxData.failedCharacterVoice[idx];
			soundMan.PlayVoice("voice_"+rad, SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.PLAYER );
		}
		
		// Destroying here, after all ABP flag checks, matters because DestroyTreasureBox also
		// drops the ABP controller.
		DestroyTreasureBox();
		
		if (HasMapManager && MapManager.HasTreasureBoxLocater )
		{
			// Rotates by minus everything added to totalMovedTheta, returning the camera to where
			// the event began.
			float ang = - totalMovedTheta;
			tweenTime = 0.3f;
			sumTheta = 0f;
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from", ang,
				"to", ang,
				"time", tweenTime,
				"onupdate", "OnBattleCamRotUpdateOnCameraX_Axis",
				"oncomplete", "OnBattleCamRotCompleteOnCameraX_Axis",
				"absoluteapply", true,
				"absolutecomplete", true)
			);
		}else{
			iTween.ValueTo(
				this.gameObject, iTween.Hash(
					"from", m_treasureRot,
					"to", 0.0f,
					"time", .5f,
					"onupdate", "OnBattleCameraUpdateXRot",
					"oncomplete", "OnBattleCameraCompleteXRot",
					"absoluteapply", true,
					"absolutecomplete", true
				)
			);
		}
		
	}
	
	/// <summary>
	/// 宝箱のアイテムをゲットした時の処理。
	/// </summary>
	protected void _GetTreasure()
	{
		// Return tilt is the same as after a failure, but over 0.5 s in locator mode.
		if (HasMapManager && MapManager.HasTreasureBoxLocater )
		{
			float ang = - totalMovedTheta;
			tweenTime = 0.5f;
			sumTheta = 0f;
			iTween.ValueTo(this.gameObject, iTween.Hash(
				"from", ang,
				"to", ang,
				"time", tweenTime,
				"onupdate", "OnBattleCamRotUpdateOnCameraX_Axis",
				"oncomplete", "OnBattleCamRotCompleteOnCameraX_Axis",
				"absoluteapply", true,
				"absolutecomplete", true)
			);
		}else{
			iTween.ValueTo(
				this.gameObject, iTween.Hash(
					"from", m_treasureRot,
					"to", 0.0f,
					"time", .5f,
					"onupdate", "OnBattleCameraUpdateXRot",
					"oncomplete", "OnBattleCameraCompleteXRot",
					"absoluteapply", true,
					"absolutecomplete", true
				)
			);
		}
		if( GameManager.GetInstance().IsCoop2P() )
		{
			Coop2PManager.GetInstance().GetCoop2PTurnList().SetupMode( Coop2PTurnList.Mode.Quest );
		}
		
		Utils.DeactivateChildren(questMan.info, true);
		questMan.ShowNavigator();
		
		questMan.NotifyObserver(new EventData(EventData.Pattern.FinishTreasureBox, null));

		// Cleared by the completion callback of the tilt started above.
		m_isRotatingTreasureCamera = true;
		// 宝箱開けた時のレディバグを可視化する
		if (m_treasureBoxABP == null || ! m_treasureBoxABP.GetBool(treasureBox, ABPUtils.TREASURE_BOX.TBX_FLAG_CORRECT_DEATH_EFFECT, false) )
		{
			EffectController ec = EffectManager.GetInstance().CreateLowEffect("Prefabs/Battle/Effect/Death");
			ec.transform.position = treasureBox.transform.position;
			
			if(HasMapManager && MapManager.HasTreasureBoxLocater)
			{
				ec.transform.rotation = treasureBox.transform.rotation;
			}
		}
		if (m_treasureBoxABP == null || ! m_treasureBoxABP.GetBool(treasureBox, ABPUtils.TREASURE_BOX.TBX_FLAG_SE_KILL, false) )
			soundMan.PlaySE(SoundManager.SE.Kill);
		
		// Last, after every check on the ABP controller and the box position.
		DestroyTreasureBox();
	}
	
	/// <summary>
	/// 宝箱を破棄する（自身以外からの破棄専用
	/// </summary>
	public void DestroyTreasureBox()
	{		
		// Unity's bool test on the object is false for null or already destroyed objects, so
		// repeated calls are harmless.
		if( treasureBox )
		{
			Destroy(treasureBox);
			treasureBox = null;
		}
		
		if (treasureAir)
		{
			Destroy(treasureAir);
			treasureAir = null;
		}
		
		// Clearing these makes the AnimName properties and every ABP check fall back to their
		// defaults for the next box.
		m_treasureBoxData = null;
		m_treasureBoxABP = null;
		if( m_collectEventTrailEffect != null )
		{
			// The trail's tween is finished before the object is destroyed.
			iTween.Complete( m_collectEventTrailEffect );
			Destroy( m_collectEventTrailEffect );
			m_collectEventTrailEffect = null;
		}
	}

	/// <summary>
	/// カメラ位置オフセットの取得。
	/// </summary>
	/// <param name="y_offset">Y軸オフセット。</param>
	/// <param name="z_offset">Z軸オフセット。</param>
	/// <returns>カメラの位置にオフセットを加えたベクトル。</returns>
	protected Vector3 GetCamPosWithOffset(float y_offset, float z_offset)
	{
		// Reads the camera from GameManager again, so the offset is taken from the current battle
		// camera.
		battleCam = gameMan.BattleCamera;

		Vector3 cm = battleCam.transform.position;
		return new Vector3(cm.x, battleCam.transform.position.y + y_offset, battleCam.transform.position.z + z_offset);
	}

	/// <summary>
	/// 今の宝箱は本の宝箱か？
	/// </summary>
	protected bool IsBookTreasure()
	{
		// Reads the type from QuestManager each call, so it follows the current step rather than a
		// stored value.
		int dropTBoxType = questMan.GetDropTreasureBoxType();
		return (dropTBoxType == (int)QuestStep.BoxType.Book);
	}
	
	/// <summary>
	/// 宝箱クエスト内で、カメラの高さを変更する宝箱系演出に必要なカメラX軸回転の処理。
	/// </summary>
	/// <param name="val">回転角。</param>
	private void OnBattleCameraUpdateXRot(float val)
	{
		// Base for the X tilt: the rotation saved at event start with a map manager, the fixed
		// upper angles for upper moves, otherwise no rotation.
		Quaternion qBase;
		if(HasMapManager){
			qBase = m_initCameraRotation;
		}else{
			if(m_moveType == QuestManager.MoveType.UPPER){
				qBase = Quaternion.Euler(UPPER_CAMERA_EULER);
			}else{
				qBase = Quaternion.identity;
			}
		}
		
		Quaternion q = Quaternion.AngleAxis(val, new Vector3(1, 0, 0));
		
		// Stored so that the next absolute tween starts from this angle.
		m_treasureRot = val;
		
		battleCam.transform.rotation = qBase * q;
		
		// On SKY field models the far clip is raised to 258 on the first update and the old value
		// kept for restoring.
		if(gameMan.GetCurrentQuestData().d_modelType == (int)QuestData.FIELD_MODEL.SKY){
			if(temporarySkyModelTreasureFarClip == 0f){
				temporarySkyModelTreasureFarClip = gameMan.BattleCamera.farClipPlane;
				gameMan.BattleCamera.farClipPlane = SKY_MODEL_TREASURE_FAR_CLIP;
			}
		}
	}
	
	/// <summary>
	/// カメラのX軸回転完了え処理。宝箱クエスト状態を次に進めるやつ。
	/// </summary>
	private void OnBattleCameraCompleteXRot()
	{
		// Callback for the absolute-mode return tilt: restores the far clip, then gives control
		// back to the quest.
		m_isRotatingTreasureCamera = false;
		
		if(gameMan.GetCurrentQuestData().d_modelType == (int)QuestData.FIELD_MODEL.SKY){
			if(temporarySkyModelTreasureFarClip != 0f){
				gameMan.BattleCamera.farClipPlane = temporarySkyModelTreasureFarClip;
				temporarySkyModelTreasureFarClip = 0f;
			}
		}
		
		// Puts QuestManager back in its QUEST state and advances progress, ending the event for
		// the quest.
		questMan.SetState(QuestManager.State.QUEST);
		questMan.IncrProgress();
	}
	
	
	private void OnBattleCamRotUpdateOnCameraX_Axis(float theta)
	{
		Transform cameraTransform = battleCam.transform;
		// Rotating around the camera's own position about its right axis tilts it in place.
		Vector3 right = cameraTransform.TransformDirection(Vector3.right).normalized * 100f;
		
		// Each update applies the slice of theta for this frame; e.g. theta 20, tweenTime 0.3 and
		// a 1/60 s frame gives about 1.11° per update.
		float ratio = Time.deltaTime/tweenTime;
		float dirTheta = theta * ratio;
		
		// A step that would take the total past 1.1 × |theta| (22° for theta 20) is skipped, so
		// extra updates cannot overshoot.
		if(Mathf.Abs(sumTheta+dirTheta) > 1.1f * Mathf.Abs(theta)){
			return;
		}
		
		sumTheta += dirTheta;
		cameraTransform.RotateAround(cameraTransform.position, right, dirTheta);
	}
	
	private void OnBattleCamRotCompleteOnCameraX_Axis()
	{
		m_isRotatingTreasureCamera = false;
		
		questMan.SetState(QuestManager.State.QUEST);
		questMan.IncrProgress();
	}

	/// <summary>
	/// Applies heal or skill-boost rewards straight to the deck's live values.
	/// </summary>
	private void SetStatusUp(int stepType, int val)
	{
		ArrayList dataList = GameManager.GetInstance().GetUserDeckDataList();

		if (stepType == (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_SKILL_BOOST)	//SP加算
		{
			foreach(UserDeckData userDeckData in dataList)
			{
				SkillData skill = userDeckData.spSkillData;
				if(skill == null)
				{	//熱魅力でスキルが入っていないキャラでアイテムを流しても0なのでそもそも処理対象から外している
					continue;
				}
				
				if( ! userDeckData.HasValidSpSkillData() )
				{
					continue;
				}
				
				// The limit is the skill's timing, replaced by the advanced skill's timing when
				// present.
				int maxSpTurn = (int)skill.timing;
				
				SkillData advSp = userDeckData.m_advancedSpSkillData;
				if(advSp != null)
				{
					maxSpTurn = (int)advSp.timing;
				}
				
				// Only members below the limit gain; e.g. limit 5, current 3, val 4 gives 7,
				// clamped to 5.
				if((int)userDeckData.currentSPTurn < maxSpTurn)
				{
					userDeckData.currentSPTurn = (XorInt)((int)userDeckData.currentSPTurn + val);
					if((int)userDeckData.currentSPTurn > maxSpTurn)
					{	//Max量までしかステータスが上がらない
						userDeckData.currentSPTurn = (XorInt)maxSpTurn;
					}
				}
			}
		}
		else if(stepType == (int)QuestStep.ENCOUNT_EVENT_TYPE.TREASURE_HEAL)	//HP回復
		{	//全体回復ではコスト補正はなしで回復
			// Counts val once for each living member, whatever amount was actually healed.
			int addHp = 0;	//動的リカバリ計算用の累計値
			
			foreach(UserDeckData userDeckData in dataList)
			{	//全体回復なので戦闘不能以外のキャラにHP回復を流す
				// Members at 0 HP are skipped, so this never revives anyone.
				if((int)userDeckData.currentHp > 0)
				{
					userDeckData.currentHp = (XorInt)((int)userDeckData.currentHp + val);
					if((int)userDeckData.currentHp > (int)userDeckData.health)
					{	//HP最大量以上には回復しないので溢れる分は回復していないこととする
						userDeckData.currentHp = userDeckData.health;
					}
					addHp += val;
				}
			}
			
			//動的リカバリ用累積加算値の更新
			foreach(UserDeckData userDeckData in dataList)
			{
				// Every member, including those at 0 HP, receives the total; e.g. three living
				// members with val 100 add 300 to each.
				userDeckData.recoverAccumulatedValue += addHp;
			}
		}
	}

	/// <summary>
	/// エフェクトスケール
	/// </summary>
	private const float MIN_PARTICLE_SCALE = 0.5f;	//これより小さくなると演出が不自然になるので下限
	private void SetParticleSizeRatio(GameObject _obj, float _ratio)
	{
		if(_obj == null)
		{
			return;
		}
		
		// Ratios below 0.5 are raised to 0.5; the start sizes are multiplied, so calling again
		// compounds the change.
		float ratio = _ratio >= MIN_PARTICLE_SCALE ? _ratio: MIN_PARTICLE_SCALE; 
		
		ParticleSystem[] neededScales = _obj.GetComponentsInChildren<ParticleSystem>(true);
		for(int idx = 0; idx < neededScales.Length; idx++)
		{
			neededScales[idx].startSize = neededScales[idx].startSize * ratio;
		}
	}
	
	/// <summary>
	/// Quadratic in the scale ratio; for 0.3 it gives about 0.59.
	/// </summary>
	private float CalcScaledParticlePosY(float _x)
	{	//x:0.5 => 0.7375, x:1f => 0.91
		return 3.571f * _x * _x + -5.071f * _x + 1.79f;
	}
	
	
#endregion
#region エフェクト処理
	/// <summary>
	/// Spherical and NONE fall to the default branch and get the linear function.
	/// </summary>
	private SplineFunction GetSplineFunction(FUNCTION_TYPE type)
	{
		switch (type)
		{			
		case FUNCTION_TYPE.Linear:
			return new SplineFunction(LinearFunction);
			
		case FUNCTION_TYPE.FakeEaseInOutQuart:
			return new SplineFunction(FakeEaseInOutQuartFunction);
						
		default:
			return new SplineFunction(LinearFunction);
		}
	}
	private Vector3 LinearFunction(Vector3 from, Vector3 to, float ratio)
	{
		return Vector3.Lerp(from, to, Linear(ratio));
	}
	private Vector3 FakeEaseInOutQuartFunction(Vector3 from, Vector3 to, float ratio)
	{
		// The eased ratio never reaches exactly 0 or 1, which is why MoveTo sets the end position
		// after its loop.
		return Vector3.Lerp(from, to, NormalizedFakeEaseInOutQuart(ratio));
	}
	
	
	private IEnumerator MoveTo(Vector3 _from, Vector3 _to,  float time, Transform target, FUNCTION_TYPE type = FUNCTION_TYPE.Linear, Action _callback = null)
	{
		SplineFunction func = GetSplineFunction(type);
		
		float t = 0;
		// Time is added after the yield, so the first frame is set at ratio 0 and the loop ends
		// once t reaches time.
		while (t < time)
		{
			target.position = func(_from, _to, t / time);
			yield return null;
			t += Time.deltaTime;
		}
		// Snaps to the exact target, then runs the callback once.
		target.position = _to;
		
		if(_callback != null){
			_callback();
			_callback = null;
		}
	}
	
	
	/// <summary>
	/// Moves target linearly by _diff from where it was when started, over maxTime, then snaps to
	/// the end and runs the callback.
	/// </summary>
	private IEnumerator MoveBy( Vector3 _diff, float maxTime, Transform target, Action _callback = null)
	{
		Vector3 basePos = target.position;
		for( float t = 0; t < maxTime; t += Time.deltaTime )
		{
			target.position = basePos + ( _diff * t / maxTime);
			yield return null;
		}
		target.position = basePos + _diff;
		
		if(_callback != null){
			_callback();
			_callback = null;
		}
	}

	private IEnumerator StartCollectEventEffect(float delay, GameObject rootObj, string locatorName, string trailName, string impactName )
	{
		// Waits the ABP start delay before reading any objects, so the box may have been destroyed
		// by then.
		yield return new WaitForSeconds(delay);
		
		GameObject target_obj = questMan.GetEventControllerObject(QuestData.AdditionalEventType.CollectTreasureUseSkill);
		
		// If anything needed is missing, the UI is still told to update and the effect is skipped.
		if(	treasureBox == null
			|| target_obj == null
			|| rootObj == null
		)
		{
			questMan.NotifyObserver(new EventData(EventData.Pattern.UpdateControllerUI, null));
			yield break;
		}
		
		// An EffectLocator child, if present, becomes the precise end point of the trail.
		GameObject target_loc_obj = target_obj.FindChildWithAll("EffectLocator");
		if( target_loc_obj != null )
		{
			target_obj = target_loc_obj;
		}
		
		GameObject locObj = null;
		GameObject trailObj = null;
		GameObject impactObj = null;
		
		if(!String.IsNullOrEmpty(locatorName))
			locObj = treasureBox.FindChildWithAll(locatorName);
		
		if(!String.IsNullOrEmpty(trailName))
			trailObj = rootObj.FindChildWithAll(trailName);
		if(!String.IsNullOrEmpty(impactName))
			impactObj = rootObj.FindChildWithAll(impactName);
		
		if( locObj != null )
		{
			// The box locator is taken from world to screen by the battle camera, then into the UI
			// camera's world; the Vector2 cast drops depth, and z is then set to 10 in front of
			// the target.
			Vector2 sc_pos = (Vector2)gameMan.BattleCamera.WorldToScreenPoint(locObj.transform.position);
			Vector3 uiview_pos = gameMan.UICamera.ScreenToWorldPoint((Vector3)sc_pos);
			rootObj.transform.position = new Vector3(uiview_pos.x, uiview_pos.y, target_obj.transform.position.z - 10);
		}
		
		if( trailObj != null )
		{	//演出用の光のすじ
			trailObj.SetActive(true);
		}
		//good演出
		if( impactObj != null )
		{
			// The impact effect stays hidden until the move finishes and
			// OnCompleteCollectEventEffectMove shows it.
			impactObj.SetActive(false);
		}
		rootObj.SetActive(true);

		float move_time = 0.6f;
		
		// Any running tween on the root is stopped so the new move starts clean.
		iTween.Stop(rootObj);
		iTween.MoveTo(rootObj, iTween.Hash("x", target_obj.transform.position.x,
			"y", target_obj.transform.position.y,
			"easetype", iTween.EaseType.linear,
			"time", move_time,
			"oncomplete", "OnCompleteCollectEventEffectMove",
			"oncompletetarget", this.gameObject,
			"oncompleteparams", impactObj,
			"absoluteapply", true,
			"absolutecomplete", true)
		);
	}
	
	/// <summary>
	/// iTween passes impactObj through oncompleteparams; the controller UI is told to update after
	/// the trail arrives.
	/// </summary>
	private void OnCompleteCollectEventEffectMove( GameObject impactObj )
	{
		if( impactObj != null )
		{
			impactObj.SetActive( true );
		}
		questMan.NotifyObserver( new EventData( EventData.Pattern.UpdateControllerUI, null ) );
	}

	/// <summary>
	/// 線形
	/// </summary>
	/// <param name="x">0/1 to 1/1(x/MAX_VALUE)</param>
	/// <returns>y=x</returns>
	private float Linear(float x)
	{
		return x;
	}
	/// <summary>
	/// -6/6 to 6/6 正規化
	/// </summary>
	/// <param name="x">1/6 to 6/6</param>
	/// <returns>ミックス</returns>
	private float NormalizedFakeEaseInOutQuart( float x )
	{
		// Maps 0..1 to -3..3 and uses steepness 2: 0 gives about 0.0025, 0.5 gives 0.5 and 1 gives
		// about 0.9975.
		return FakeEaseInOutQuart(x*6f-3f, 2f);
	}
	private float FakeEaseInOutQuart( float x, float a = 1f )
	{
		// A zero steepness returns 1 at once instead of the flat curve the formula would give.
		if( a == 0f )
		{
			return 1.0f;
		}
		return 1f - 1f/(1f+ Mathf.Exp(a*x));
	}
#endregion

	/// <summary>
	/// Returns the air root when one exists, otherwise the box itself.
	/// </summary>
	public Transform GetTreasureBoxTransform()
	{
		Transform tb_trans = null;
		if(treasureAir == null){
			tb_trans = treasureBox.transform;
		}else{
			tb_trans = treasureAir.transform;
		}
		return tb_trans;
	}
	
	/// <summary>
	/// 宝箱正解時に宝箱のアニメーションを再生する
	/// </summary>
	public void PlayCorrectAnimation()
	{
		// Only acts during QUIZ with a live box; the loop check in _TreasureQuiz then leaves the
		// correct clip playing.
		if (treasureBox == null || m_State != TreasureState.TREASURE_QUIZ) {
			return;
		}
		if (treasureBox.animation != null
			&& treasureBox.animation.GetClip(AnimNameCORRECT) != null) {
			treasureBox.animation.Play(AnimNameCORRECT);
		}
	}
}
