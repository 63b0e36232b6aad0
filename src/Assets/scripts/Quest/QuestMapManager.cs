/*
 * Finds the named field, battle, PVN and config objects inside a loaded quest map and switches the
 * scene between a field presentation and a battle presentation. Attach must run first: it
 * snapshots the battle camera, applies the quest textures, then resolves config children,
 * asset-bundle parameters, the field map, the battle map, the PVN objects and the post effects, in
 * that order, and caches the GameObjects that later calls toggle. RequestFieldMode and
 * RequestBattleMode flip root activity, effect groups and scene-camera settings, then set the
 * function that LateUpdate dispatches on. While the field runs, its animations share one
 * elapsed-time counter plus a per-animation offset, so they stay in step across mode switches.
 * Destroy restores the scene cameras and unregisters the camera-attached objects before destroying
 * the map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMapManager : CustomBehaviour
{
	public bool OnGizmoVisible = false;
	/// <summary>
	/// Base distance factor for UpdateScrollObjects: an object with speed factor 0.5 at time 2 sits
	/// 20 * 2 * 0.5 = 20 units toward local -Z from its base position.
	/// </summary>
	private const float SCROLL_BASIC_SPEED = 20f;

	// Battle
	private const string BATTLE_CAM_ANIM_NAME = "BattleCamAnim";
	private const string BATTLE_CAM_BOSS_ANIM_NAME = "BattleCamBossAnim";

	// field
	public const string FLD_OBJECT_NAME_ROOT = "FLD_ROOT";
	public const string FLD_OBJECT_NAME_CAMERA = "FLD_CAMERA";
	public const string FLD_OBJECT_NAME_CAM_ATTACH_OBJ = "FLD_CAM_ATTACH_OBJ";
	public const string FLD_OBJECT_NAME_ROOT_MODEL_EFFECT = "FLD_MODEL_AND_EFFECT";
	public const string FLD_OBJECT_NAME_BG = "FLD_BG";
	public const string FLD_OBJECT_NAME_ROOT_EFFECT = "FLD_EFFECT";
	public const string FLD_OBJECT_NAME_EFFECT_DEFAULT = "DEFAULT";
	public const string FLD_OBJECT_NAME_EFFECT_ON_LOOP = "ON_LOOP";
	public const string FLD_OBJECT_NAME_EFFECT_ON_ENCOUNT = "ON_ENCOUNT";
	public const string FLD_OBJECT_NAME_EFFECT_ON_SCROLL = "ON_SCROLL";
	public const string FLD_OBJECT_NAME_EFFECT_ON_TALK = "ON_TALK";
	public const string FLD_OBJECT_NAME_ROOT_STEP_EFFECT = "FLD_STEP_EFFECT";
	public const string FLD_OBJECT_NAME_OTHER_OBJECT = "FLD_OBJECT";
	public const string FLD_OBJECT_NAME_TIME_ATTACK = "TIME_ATTACK";
	public const string FLD_OBJECT_NAME_FLD_ROAD_00 = "FLD_ROAD_00";
	public const string FLD_OBJECT_NAME_FLD_EMPTY = "FLD_Empty";
	public const string FLD_OBJECT_NAME_POST_EFFECT_PARAM_ROOT = "FLD_POST_EFFECT_PARAM_ROOT";

	// Locater
	public const string FLD_OBJECT_NAME_LOCATER_ROOT = "FLD_LOCATER";
	/// <summary>
	/// Both locaters are looked up only under FLD_LOCATER; when that node is missing, both cached
	/// locaters are set to null.
	/// </summary>
	public const string FLD_OBJECT_NAME_LOCATER_TREASUREBOX = "LOCATER_TREASUREBOX";
	public const string FLD_OBJECT_NAME_LOCATER_BOSS = "LOCATER_BOSS";

	// field animation
	public const string FLD_LOCATER_ANIM_TIME_OFFSET_PREFIX = "OFFSET";
	public const string FLD_SCROLL_OBJECT_PREFIX = "SCROLL";

	// field talking effect
	public const string FLD_TALK_EFFECT_ACTIVE_PREFIX = "_ON";
	public const string FLD_TALK_EFFECT_INACTIVE_PREFIX = "_OFF";

	// battle
	public const string BTL_OBJECT_NAME_ROOT = "BTL_ROOT";
	public const string BTL_OBJECT_NAME_BG = "BTL_BG";
	public const string BTL_OBJECT_NAME_CAMERA = "BTL_CAMERA";
	public const string BTL_OBJECT_NAME_CAM_ATTACH_OBJ = "BTL_CAM_ATTACH_OBJ";
	public const string BTL_OBJECT_NAME_ROOT_MODEL_EFFECT = "BTL_MODEL_AND_EFFECT";
	public const string BTL_OBJECT_NAME_ROOT_SCENE_EFFECT = "BTL_SCENE_EFFECT";
	public const string BTL_OBJECT_NAME_EFFECT_BOSS = "BOSS";
	public const string BTL_OBJECT_NAME_EFFECT_NO_BOSS = "NOBOSS";
	public const string BTL_OBJECT_NAME_EFFECT_BOSS_ANGRY = "BOSS_ON_ANGRY";
	public const string BTL_OBJECT_NAME_EFFECT_DEFAULT = "DEFAULT";
	public const string BTL_OBJECT_NAME_EFFECT_BATTLE_IN = "IN";
	public const string BTL_OBJECT_NAME_EFFECT_BATTLE_LOOP = "LOOP";
	public const string BTL_OBJECT_NAME_EFFECT_BATTLE_OUT = "OUT";
	public const string BTL_OBJECT_NAME_EFFECT_BATTLE_ANGRY = "ON_ANGRY";
	public const string BTL_OBJECT_NAME_TIME_ATTACK = "TIME_ATTACK";
	public const string BTL_OBJECT_NAME_BTL_MODEL_00 = "BTL_MODEL_00";
	public const string BTL_OBJECT_NAME_BTL_EMPTY = "BTL_Empty";
	public const string BTL_OBJECT_NAME_POST_EFFECT_PARAM_ROOT = "BTL_POST_EFFECT_PARAM_ROOT";

	// musou
	public const string BTL_OBJECT_NAME_ROOT_MUSOU_LOCATOR = "PVN_MUSOU_LOCATOR";
	public const string BTL_OBJECT_NAME_ROOT_MUSOU_ENEMY_POS_LOCATOR = "ENEMY_POSITION_ROOT";
	public const string BTL_OBJECT_NAME_ROOT_MUSOU_EFFECT_POS_LOCATOR = "EFFECT_POSITION_ROOT";
	public const string BTL_MUSOU_ENEMY_LOCATOR_PREFIX = "Locator";
	public const string BTL_MUSOU_EFFECT_OBJ_NAME_L = "L";
	public const string BTL_MUSOU_EFFECT_OBJ_NAME_C = "C";
	public const string BTL_MUSOU_EFFECT_OBJ_NAME_R = "R";
	public const string BTL_MUSOU_EFFECT_OBJ_NAME_ENCOUNT = "ENCOUNT";

	//	Angry効果の接頭辞
	public const string EFF_PREFIX_ONESHOT = "ONESHOT";
	public const string EFF_PREFIX_LOOP = "LOOP";

	// PVN
	public const string PVN_OBJECT_ROOT = "PVN_ROOT";
	public const string PVN_OBJECT_BTL_MAP_ROOT = "PVN_BTLMAP_ROOT";
	public const string PVN_OBJECT_NAME_CAMERA = "PVN_CAMERA";
	public const string PVN_OBJECT_NAME_BTL_00 = "BTL_00";

	// config
	public const string CONFIG_OBJECT_NAME_ROOT = "CONFIG_ROOT";
	public const string WITH_MAPTYPE = "MAPTYPE";
	public const string WITH_NORMAL = "_NORMAL";
	public const string WITH_UPSTAIR = "_UPSTAIR";
	public const string WITH_LONG = "_LONG";
	public const string WITH_ROLLING = "_ROLLING";
	public const string WITH_ORLANDI_BRIDGE = "_ORLANDI_BRIDGE";
	public const string WITH_SKY = "_SKY";
	public const string WITH_UNDULATING = "_UNDULATING";
	public const string WITH_GATE_COLLIDER = "WITH_GATECOLLIDER";
	public const string TREASUREBOX_ROUTE = "TREASUREBOX_ROUTE";
	public const string FLD_ANIM_WRAPMODE = "FLD_ANIM_WRAPMODE";
	public const string FLD_EFFECT_TWIRL = "FLD_EFFECT_TWIRL";
	public const string FLD_EFFECT_NOISE = "FLD_EFFECT_NOISE";

	// effect track
	public const string FLD_ANIM_ON_ENCOUNT = "ENCOUNT";
	public const string FLD_ANIM_ON_LOOP = "ON_LOOP";

	// battle animation
	public const string BTL_ANIM_MOVE_IN = "MoveIn";
	public const string BTL_ANIM_MOVING = "MoveLoop";
	public const string BTL_ANIM_MOVE_OUT = "MoveOut";

	// misc
	private MapRenderSetting m_renderSetting;
	/// <summary>
	/// The scene's shared cameras that the map drives. Their clip planes and FOV are overwritten
	/// from the map cameras on every mode switch and put back in Destroy from m_cameraParam.
	/// </summary>
	private UnityEngine.Camera m_orgBattleCamera = null;
	private UnityEngine.Camera m_orgFieldCamera = null;
	private CameraAttachObjectController m_attachObjCtrl = null;
	/// <summary>
	/// Snapshot of the battle camera taken in Attach; Destroy applies it to both scene cameras, so
	/// the field camera also receives the battle camera's values.
	/// </summary>
	private QuestMapManager.CameraParameter m_cameraParam = new QuestMapManager.CameraParameter();
	/// <summary>
	/// Hidden while a battle runs and shown again in field mode.
	/// </summary>
	private GameObject m_ConfigObjectRoot;

	// config
	private QuestManager.MapType m_Maptype = QuestManager.MapType.NORMAL;
	/// <summary>
	/// Found under CONFIG_ROOT; its Animation is paused, resumed and time-aligned together with the
	/// field animations.
	/// </summary>
	private GameObject m_TreasureBox_DropManageObject;
	private Animation m_TreasureBox_DropAnimation;

	// BattleMap
	private GameObject m_battleObjectRoot;
	/// <summary>
	/// Settings source for the scene cameras. It is disabled when its settings are copied, and
	/// GetPvnObject replaces it with the PVN camera when one exists.
	/// </summary>
	private Camera m_BattleCamera;
	private Animation m_BattleCamAnimation;
	private Action m_onCompleteBattleInCamAnim;
	private GameObject m_BattleModelEffectRoot;
	private GameObject m_BattleSceneEffectRoot;
	private GameObject m_BattleInEffectRoot;
	private GameObject m_BattleLoopEffectRoot;
	private GameObject m_BattleOutEffectRoot;
	private GameObject m_BattleAngryEffectRoot;
	private GameObject m_BattleTimeAttackRoot;
	private GameObject m_BattleTimeAttackSafe;
	private GameObject m_BattleTimeAttackPinch;
	/// <summary>
	/// Every Animation under the battle root, inactive ones included; PlayAnimation searches their
	/// states by substring.
	/// </summary>
	private Animation[] m_BattleAnimationList;
	/// <summary>
	/// Cleared on entering battle and set by PlayAnimationAfterFinishPrevAnim once the previous
	/// clip ends; WaitAndPlayBattleLoopEffect polls it before it switches to the LOOP effects.
	/// </summary>
	private bool m_Is_BTL_LoopEffectReady;
	private GameObject m_BattleBossEffectRoot;
	private GameObject m_BattleNoBossEffectRoot;
	private GameObject m_BattleBossAngryEffectRoot;
	private GameObject m_battlePostEffectParamRoot;

	// FieldMap
	private GameObject m_fieldObjectRoot;
	private GameObject m_fieldObjectBG;
	private Camera m_fieldCamera;
	private GameObject m_fieldModelEffectRoot;
	private GameObject m_fieldPostEffectParamRoot;
	private GameObject m_TreasureBoxLocater;
	private GameObject m_BossLocater;
	private GameObject m_FieldSceneEffectRoot;
	private GameObject m_FieldLoopEffectRoot;
	private GameObject m_FieldEncountEffectRoot;
	private GameObject m_FieldScrollEffectRoot;
	private GameObject m_FieldTalkEffectRoot;
	private GameObject m_FieldProgressEffectRoot;
	private GameObject m_FieldTimeAttackRoot;
	private GameObject m_FieldTimeAttackSafe;
	private GameObject m_FieldTimeAttackPinch;
	/// <summary>
	/// Parallel to m_FieldScrollObjectsBasePosition: index i is one scroll object and its local
	/// position at load time.
	/// </summary>
	private Transform[] m_FieldScrollObjects;
	private Vector3[] m_FieldScrollObjectsBasePosition;
	private Collider[] m_ColliderList;
	/// <summary>
	/// Speeds are added only for names with at least three '_' parts, so this array can be shorter
	/// than the object array; UpdateScrollObjects moves nothing when the lengths differ.
	/// </summary>
	private float[] m_FieldSpeedList;
	private Collider m_GateCollider;
	private Animation[] m_fieldAnimationList;
	/// <summary>
	/// Time offset per field animation, added to the shared elapsed time by SetAllAnimationTime.
	/// </summary>
	private Dictionary<Animation, float> m_AnimOffsetList = new Dictionary<Animation, float>();
	/// <summary>
	/// Shared field-animation clock, seeded from PlayersStatus in GetFieldMap and advanced by
	/// AnimationProcess.
	/// </summary>
	private float m_AnimElapsedTime = 0;
	private WrapMode m_FLD_AnimWrapMode = WrapMode.Loop;
	/// <summary>
	/// Speed that is restored on resume by CheckAnimSpeed and that scales the elapsed-time
	/// accumulation.
	/// </summary>
	private float m_CurrentAnimSpeed = 1f;
	/// <summary>
	/// Phase, in radians, of the camera bob used when no camera animation drives the field camera.
	/// </summary>
	private float m_walkTimeNow = 0;
	/// <summary>
	/// True once the field camera or the PVN camera carries an Animation; it selects how the field
	/// clock and the battle camera are updated.
	/// </summary>
	private bool m_isAttachingCameraAnimation = false;
	private Animation m_FieldCameraAnim = null;

	// PVN
	private GameObject m_PvnObjectRoot;
	private GameObject[] m_PvnBattleMap;

	// talk effect
	private GameObject[] m_effectActiveListOnTalkPlaying;
	private GameObject[] m_effectActiveListOnTalkStop;
	/// <summary>
	/// Asset-bundle flags keyed by their ABPUtils config key, filled by GetAssetBundleParam and
	/// read through GetFlagFromFlagList.
	/// </summary>
	private Dictionary<string, bool> m_assetBundleParamFlagList = new Dictionary<string, bool>();
	private TreasureBoxManager.TREASURE_TYPE m_treasureType = TreasureBoxManager.TREASURE_TYPE.BOX;
	private TreasureBoxManager.TREASURE_TYPE m_btlTreasureType = TreasureBoxManager.TREASURE_TYPE.BOX;
	private CPCMapObject m_cpcMapObject;
	private ABPController m_abpController;
	private int m_bossEffectVer; // 特殊なエフェクトがあるかどうか
	private PointDistortionEffect m_pointDistEffect;
	/// <summary>
	/// Passed to PointDistortionEffect.StartEffect each time a mode starts the distortion.
	/// </summary>
	private float m_mapPointDistGradientTime;
	private SpotLightMapEffect m_spotLightMapEffect;

	/// <summary>
	/// Positions in a '_'-split offset name such as "OFFSET_1.5"; MAX is the exact part count that
	/// is required.
	/// </summary>
	private enum LOCATER_ANIM_OFFSET_INDEX
	{
		KEY = 0,
		TIME = 1,
		MAX = 2
	}
	/// <summary>
	/// Positions in an angry-effect name "Prefix_KeepAlive_TargetId"; names with fewer than MAX
	/// parts are rejected, and extra parts are ignored.
	/// </summary>
	private enum ANGRY_EFF_INDEX
	{
		KEY = 0,
		KEEP_ALIVE = 1,
		TARGET = 2,
		MAX = 3
	}
	/// <summary>
	/// IN, LOOP and OUT select battle effect groups, LOOP_FIELD and ON_ENCOUNT select field effect
	/// groups, and NONE only hides.
	/// </summary>
	private enum EffectTiming
	{
		NONE = 0,
		IN = 1,
		LOOP = 2,
		OUT = 3,
		LOOP_FIELD = 4,
		ON_ENCOUNT = 5
	}
	/// <summary>
	/// Passed to RequestFunction as an int and read back through GameFunction in LateUpdate to
	/// choose the per-frame routine.
	/// </summary>
	public enum Function
	{
		NONE = 0,
		BATTLE = 1,
		FIELD = 2
	}

	public bool HasBattleCamera
	{
		get { return (m_BattleCamera != null); }
	}

	/// <summary>
	/// Checked by StartBattleInCameraAnimation before it starts the coroutine.
	/// </summary>
	public bool HasBattleCamAnim
	{
		get { return (m_BattleCamAnimation != null && m_BattleCamAnimation.clip != null); }
	}

	public Transform GetFieldCameraObjectTrans()
	{
		return (m_fieldCamera != (Camera)null) ? m_fieldCamera.transform : null;
	}

	public GameObject GetRootObject_Model_Effect()
	{
		return m_fieldModelEffectRoot;
	}

	public bool HasBossLocater
	{
		get { return (m_BossLocater != (GameObject)null);}
	}

	public bool HasTreasureBoxLocater
	{
		get { return (m_TreasureBoxLocater != (GameObject)null); }
	}

	public float GetAnimElapsedTime
	{
		get { return m_AnimElapsedTime; }
	}

	/// <summary>
	/// The setter needs m_battleObjectRoot already resolved. It shifts every material under the
	/// battle root to its shader's queue minus 50 when value is non-null, or back to the shader
	/// queue when null (shader queue 3000 gives 2950), then parents the object under the battle
	/// root while keeping its local transform.
	/// </summary>
	public CPCMapObject CPCMapObj
	{
		get { return m_cpcMapObject; }
		set
		{
			MeshRenderer[] mrList = m_battleObjectRoot.GetComponentsInChildren<MeshRenderer>(true);
			ParticleSystem[] psList = m_battleObjectRoot.GetComponentsInChildren<ParticleSystem>(true);

			int renderQueueOffset = (value != null) ? -50 : 0;

			Material material;
			for (int i = 0, iMax = mrList.Length; i < iMax; i++)
			{
				// Renderer.materials hands back per-renderer material instances, so the queue
				// change affects only these renderers.
				Material[] materials = mrList[i].materials;
				for (int j = 0, jMax = materials.Length; j < jMax; j++)
				{
					material = materials[j];
					material.renderQueue = material.shader.renderQueue + renderQueueOffset;
				}
			}
			// パーティクルシステム
			for (int i = 0, iMax = psList.Length; i < iMax; i++)
			{
				Material[] materials = psList[i].renderer.materials;
				for (int j = 0, jMax = materials.Length; j < jMax; j++)
				{
					material = materials[j];
					material.renderQueue = material.shader.renderQueue + renderQueueOffset;
				}
			}

			m_cpcMapObject = value;
			if (m_battleObjectRoot != null && m_cpcMapObject != null)
			{
				m_cpcMapObject.CachedTransform.SetParent(m_battleObjectRoot.transform, false);
			}
		}
	}

	private ABPController ABPCtrl { get { return m_abpController; } }

	/// <summary>
	/// Returns false for a null or empty key and for a key that was never stored.
	/// </summary>
	private bool GetFlagFromFlagList(string _key)
	{
		if (string.IsNullOrEmpty(_key))
		{
			return false;
		}
		bool flag = false;
		m_assetBundleParamFlagList.TryGetValue(_key, out flag);
		return flag;
	}

	// =============================================
	/** 宝箱の大きさを書き換える設定が入っている */
	public bool IsOverWriteTreasureBoxScale
	{
		get { return GetFlagFromFlagList(ABPUtils.ABMAP_CONFIG_TREASUREBOX_OVERWRITE_SCALE); }
	}

	/** 宝箱演出をエフェクトの元の位置に出す */
	public bool IsTBFlashEffectLocaterPos
	{
		get { return GetFlagFromFlagList(ABPUtils.ABMAP_CONFIG_TREASUREBOX_FLASH_EFFECT_POS); }
	}

	/** ボス表示の大きさを書き換える設定が入っている */
	public bool IsOverWriteBossScale
	{
		get { return GetFlagFromFlagList(ABPUtils.ABMAP_CONFIG_BOSS_OVERWRITE_SCALE); }
	}

	/** GATEコライダを作成する設定が入っている */
	public bool IsGenerateGateCollider
	{
		get { return GetFlagFromFlagList(ABPUtils.ABMAP_CONFIG_WITH_GATE_COLLIDER); }
	}

	/** マップ上のドロップ箱を作成する時に、カメラを基準に平行移動しない設定 */
	public bool IsTreasureBoxNotUseCameraLocalAxis
	{
		get { return GetFlagFromFlagList(ABPUtils.ABMAP_CONFIG_TREASUREBOX_NOT_USE_CAMERA_LOCAL_AXIS); }
	}

	/** 空中宝箱の時にもロケータを使う設定 */
	public bool IsUseLocaterWithAirTreasure
	{
		get { return GetFlagFromFlagList(ABPUtils.ABMAP_CONFIG_TREASUREBOX_FORCE_USE_LOCATER); }
	}

	/** 宝箱がカメラを見るかどうか */
	public bool IsTreasureBoxLookAtCam
	{
		get { return GetFlagFromFlagList(ABPUtils.ABMAP_CONFIG_TREASUREBOX_LOOK_CAM); }
	}

	/** 宝箱の種類 */
	public TreasureBoxManager.TREASURE_TYPE TreasureType
	{
		get { return m_treasureType; }
	}

	/** バトル上の宝箱の種類 */
	public TreasureBoxManager.TREASURE_TYPE BTLTreasureType
	{
		get { return m_btlTreasureType; }
	}

	/** ボスエフェクトのバージョン */
	public int BossEffectVer
	{
		get { return m_bossEffectVer; }
	}

	// misc ========================================
	public class CameraParameter
	{
		private float m_nearClipPlane = 0.3f;
		private float m_farClipPlane = 300.0f;
		private Color m_backgroundColor = Color.black;
		private float m_fieldOfView = 45.0f;

		public CameraParameter()
		{
		}

		/// <summary>
		/// A null camera leaves the stored values unchanged.
		/// </summary>
		public void Extract(Camera targetCamera)
		{
			if (targetCamera == null)
			{
				return;
			}

			m_nearClipPlane = targetCamera.nearClipPlane;
			m_farClipPlane = targetCamera.farClipPlane;
			m_backgroundColor = targetCamera.backgroundColor;
			m_fieldOfView = targetCamera.fieldOfView;
		}

		public void Apply(Camera targetCamera)
		{
			if (targetCamera == null)
			{
				return;
			}

			targetCamera.nearClipPlane = m_nearClipPlane;
			targetCamera.farClipPlane = m_farClipPlane;
			targetCamera.backgroundColor = m_backgroundColor;
			targetCamera.fieldOfView = m_fieldOfView;
		}
	}

	/// <summary>
	/// Order matters: config runs before the asset-bundle read so that the bundle's map type can
	/// override it and a second gate collider is avoided; the bundle read runs before the field map
	/// because the clip index and offsets use ABPCtrl; both maps must exist before
	/// GetPostEffectSetting reads their components.
	/// </summary>
	public void Attach(QuestData questData,
					   Camera originBattleCamera = null,
					   Camera originFieldCamera = null,
					   CameraAttachObjectController attachObjCtrl = null)
	{
		// MEMO : カメラを何度も移し替える必要はないが、Attachのタイミングがまちまちなので、少し面倒でも上書きしている.

		m_orgBattleCamera = (originBattleCamera != null) ? originBattleCamera : EL_Singleton<GameManager>.I.BattleCamera;
		m_orgFieldCamera =  (originFieldCamera != null)  ? originFieldCamera : EL_Singleton<GameManager>.I.FieldCamera;
		m_attachObjCtrl =   (attachObjCtrl != null) ? attachObjCtrl : EL_Singleton<GameManager>.I.BattleCamAttachObjCtrl;

		if (m_cameraParam != null)
		{
			m_cameraParam.Extract(m_orgBattleCamera);
		}

		// Null entries are dropped; the d-list textures come first, then the b-list textures, and
		// nothing is applied when both lists are empty.
		List<Texture2D> texter2DList = new List<Texture2D>();
		foreach (Texture2D tex2D in questData.dTexture2dList)
		{
			if (tex2D != null)
			{
				texter2DList.Add(tex2D);
			}
		}
		foreach (Texture2D tex2D in questData.bTexture2dList)
		{
			if (tex2D != null)
			{
				texter2DList.Add(tex2D);
			}
		}
		if (texter2DList != null && texter2DList.Count > 0)
		{
			GameManager.SetModelChildTexture(transform, texter2DList.ToArray(), texter2DList.Count);
		}

		GetConfigFromObject();
		GetAssetBundleParam();
		GetFieldMap();
		GetBattleMap();
		GetPvnObject();
		GetPostEffectSetting();

		// Needs FLD_ROOT to have been found. Fog colour, enable and distances come from the map's
		// MapRenderSetting, and the component is kept for RequestFieldMode.
		MapRenderSetting render_setting = m_fieldObjectRoot.GetComponent<MapRenderSetting>();
		if (render_setting != (MapRenderSetting)null)
		{
			RenderSettings.fogColor = render_setting.FogColor;
			RenderSettings.fog = render_setting.IsEnableFog;
			RenderSettings.fogStartDistance = render_setting.FogStartDistance;
			RenderSettings.fogEndDistance = render_setting.FogEndDistance;
		}
		m_renderSetting = render_setting;

		QuestData.FIELD_MODEL fieldModel = (QuestData.FIELD_MODEL)questData.d_modelType;
		switch (fieldModel)
		{
			case QuestData.FIELD_MODEL.PHAM_DAY:
			case QuestData.FIELD_MODEL.PHAM_NIGHT:
			case QuestData.FIELD_MODEL.PHAM_FLOWER:
			case QuestData.FIELD_MODEL.PHAM_FOREST:
			case QuestData.FIELD_MODEL.WCAT_RUIN:
			case QuestData.FIELD_MODEL.WCAT_PLAIN:
				break;
		}

		// Children of the map cameras are registered with the attach controller under their
		// constant names, so the camera setup methods can show one set and hide the other.
		if (m_attachObjCtrl != null)
		{
			if (m_fieldCamera != (Camera)null)
			{
				Transform fieldAttachObj = m_fieldCamera.transform.FindChild(QuestMapManager.FLD_OBJECT_NAME_CAM_ATTACH_OBJ);
				if (fieldAttachObj != (Transform)null)
				{
					m_attachObjCtrl.Attach(QuestMapManager.FLD_OBJECT_NAME_CAM_ATTACH_OBJ, fieldAttachObj.gameObject);
				}
			}
			if (m_BattleCamera != (Camera)null)
			{
				Transform battleAttachObj = m_BattleCamera.transform.FindChild(QuestMapManager.BTL_OBJECT_NAME_CAM_ATTACH_OBJ);
				if (battleAttachObj != (Transform)null)
				{
					m_attachObjCtrl.Attach(QuestMapManager.BTL_OBJECT_NAME_CAM_ATTACH_OBJ, battleAttachObj.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Puts the battle-camera snapshot on both scene cameras, unregisters both attach objects, then
	/// destroys the whole map GameObject.
	/// </summary>
	public void Destroy() // MonoBehaviour.Destory と被りを避ける
	{
		if (m_cameraParam != null)
		{
			m_cameraParam.Apply(m_orgBattleCamera);
			m_cameraParam.Apply(m_orgFieldCamera);
		}

		if (m_attachObjCtrl != null)
		{
			m_attachObjCtrl.Remove(QuestMapManager.BTL_OBJECT_NAME_CAM_ATTACH_OBJ);
			m_attachObjCtrl.Remove(QuestMapManager.FLD_OBJECT_NAME_CAM_ATTACH_OBJ);
		}

		Destroy(gameObject);
	}

	protected void GetFieldMap()
	{
		// マップオブジェクト
		m_fieldObjectRoot = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_ROOT, null);
		if (m_fieldObjectRoot == null)
		{
			// 何かマップがないとまずいことになる.
			return;
		}

		// Each animation can pick a different clip through its asset-bundle index; index 0, or a
		// clip equal to the current one, keeps the default.
		m_fieldAnimationList = m_fieldObjectRoot.GetComponentsInChildren<Animation>(true);
		if (m_fieldAnimationList != null && ABPCtrl != null)
		{
			for (int i = 0; i < m_fieldAnimationList.Length; i++)
			{
				// アニメーションが複数あるときのカスタマイズを読み取って、変更する.
				Animation anim = m_fieldAnimationList[i];
				int idx = ABPCtrl.GetInt(anim.gameObject, ABPUtils.ABMAP_CONFIG_LOCATER_ANIM_INDEX, 0);
				if (idx == 0)
				{
					continue;
				}
				AnimationClip clip = GetAnimClipByIndex(anim, idx);
				if (clip == null || clip == anim.clip)
				{
					continue;
				}

				anim.gameObject.SetActive(false);
				anim.clip = clip;
				anim.gameObject.SetActive(true);
			}
		}

		// The map camera is disabled and serves only as a source of settings; its FOV gets the
		// phone-type adjustment before anything copies it.
		GameObject camObject = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_CAMERA, m_fieldObjectRoot);
		if (camObject != null)
		{
			// カメラ自体は無効にしておく.
			Camera camera = camObject.GetComponent<Camera>();
			if (camera != null)
			{
				camera.enabled = false;
			}
			m_fieldCamera = camera;
			if (m_fieldCamera != null)
			{
				m_fieldCamera.fieldOfView += PhoneTypeAdjustManager.GetAdjustFov();
			}

			m_FieldCameraAnim = camObject.GetComponent<Animation>();
			if (m_FieldCameraAnim != null)
			{
				m_isAttachingCameraAnimation = true;
			}
		}

		// フィールド演出用アニメーションのロケータ.
		GameObject treasurePosObj = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_LOCATER_ROOT, m_fieldObjectRoot);
		if (treasurePosObj != null)
		{
			m_BossLocater = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_LOCATER_BOSS, treasurePosObj);
			m_TreasureBoxLocater = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_LOCATER_TREASUREBOX, treasurePosObj);
		}
		else
		{
			m_BossLocater = null;
			m_TreasureBoxLocater = null;
		}

		// Needs the camera and locaters resolved above, and m_FLD_AnimWrapMode already read by
		// GetConfigFromObject.
		CheckAnimationWrapMode(m_FLD_AnimWrapMode);
		// Offsets come from object names and may be overridden by bundle values; the shared clock
		// is then taken from PlayersStatus so that field animations continue from the earlier
		// time.
		ParseFieldAnimationTimeOffset();
		if (EL_Singleton<PlayersStatus>.GetInstance() != (PlayersStatus)null)
		{
			m_AnimElapsedTime = EL_Singleton<PlayersStatus>.GetInstance().GetFieldAnimElapsedTime();
		}

		m_fieldModelEffectRoot = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_ROOT_MODEL_EFFECT, m_fieldObjectRoot);

		GameObject root = (m_fieldModelEffectRoot != null) ? m_fieldModelEffectRoot : m_fieldObjectRoot;
		m_fieldObjectBG = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_BG, root);

		// 特定の画面タイプでは背景を拡大して上にずらす.
		if (m_fieldObjectBG != null && (int)Utils.getAndroidScreenType() == 0)
		{
			// Sets an absolute scale of 2 and adds 12 to the local height only on screen type 0.
			m_fieldObjectBG.transform.localScale = Vector3.one * 2f;
			m_fieldObjectBG.transform.localPosition += Vector3.up * 12f;
		}

		if (m_fieldModelEffectRoot != null)
		{
			// FLD_EFFECT
			m_FieldSceneEffectRoot = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_ROOT_EFFECT, m_fieldModelEffectRoot);
			if (m_FieldSceneEffectRoot != null)
			{
				m_FieldLoopEffectRoot = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_EFFECT_ON_LOOP, m_FieldSceneEffectRoot);
				m_FieldEncountEffectRoot = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_EFFECT_ON_ENCOUNT, m_FieldSceneEffectRoot);
				m_FieldScrollEffectRoot = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_EFFECT_ON_SCROLL, m_FieldSceneEffectRoot);
				m_FieldTalkEffectRoot = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_EFFECT_ON_TALK, m_FieldSceneEffectRoot);

				GetScrollObjects();
				GetChildrenTalkEffect();
			}

			// TIME_ATTACK is searched under FLD_EFFECT; when found, it starts in the SAFE state
			// with PINCH hidden.
			m_FieldProgressEffectRoot = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_ROOT_STEP_EFFECT, m_fieldModelEffectRoot);
			m_FieldTimeAttackRoot = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_TIME_ATTACK, m_FieldSceneEffectRoot);
			if (m_FieldTimeAttackRoot != null)
			{
				ChangeTimeAttackEffectOnField(false);
			}
		}

		m_fieldPostEffectParamRoot = SearchGameObject(QuestMapManager.FLD_OBJECT_NAME_POST_EFFECT_PARAM_ROOT, m_fieldObjectRoot);
	}

	/// <summary>
	/// Also rerun by RequestBattleModeAtPvn after it swaps m_battleObjectRoot. References inside
	/// the if blocks keep their previous values when the new map lacks those objects, while the
	/// animation list and the post-effect root are always replaced.
	/// </summary>
	protected void GetBattleMap()
	{
		if (m_battleObjectRoot == null)
		{
			m_battleObjectRoot = SearchGameObject(QuestMapManager.BTL_OBJECT_NAME_ROOT, null);
		}
		if (m_battleObjectRoot == null)
		{
			// バトルマップがないと流石に不味い.
			return;
		}

		GameObject camObject = SearchGameObject(QuestMapManager.BTL_OBJECT_NAME_CAMERA, m_battleObjectRoot);
		if (camObject != null)
		{
			Camera camera = camObject.GetComponent<Camera>();
			m_BattleCamera = camera;
			// Adjusts the FOV of the battle camera that was just cached, through references.
			EL_Singleton<PhoneTypeAdjustManager>.GetInstance().AdjustBattleCameraFov(ref m_BattleCamera, ref camera);

			m_BattleCamAnimation = camObject.GetComponent<Animation>();
		}

		m_BattleAnimationList = m_battleObjectRoot.GetComponentsInChildren<Animation>(true);

		m_BattleModelEffectRoot = SearchGameObject(QuestMapManager.BTL_OBJECT_NAME_ROOT_MODEL_EFFECT, m_battleObjectRoot);
		if (m_BattleModelEffectRoot != null)
		{
			// effect
			m_BattleSceneEffectRoot = SearchGameObject(QuestMapManager.BTL_OBJECT_NAME_ROOT_SCENE_EFFECT, m_BattleModelEffectRoot);
			if (m_BattleSceneEffectRoot != null)
			{
				m_BattleInEffectRoot = SearchGameObject(QuestMapManager.BTL_OBJECT_NAME_EFFECT_BATTLE_IN, m_BattleSceneEffectRoot);
				m_BattleLoopEffectRoot = SearchGameObject(QuestMapManager.BTL_OBJECT_NAME_EFFECT_BATTLE_LOOP, m_BattleSceneEffectRoot);
				m_BattleOutEffectRoot = SearchGameObject(QuestMapManager.BTL_OBJECT_NAME_EFFECT_BATTLE_OUT, m_BattleSceneEffectRoot);
				m_BattleAngryEffectRoot = SearchGameObject(QuestMapManager.BTL_OBJECT_NAME_EFFECT_BATTLE_ANGRY, m_BattleSceneEffectRoot);
				m_BattleTimeAttackRoot = SearchGameObject(QuestMapManager.BTL_OBJECT_NAME_TIME_ATTACK, m_BattleSceneEffectRoot);
				if (m_BattleTimeAttackRoot != null)
				{
					ChangeTimeAttackEffectOnBattle(false);
				}
				m_BattleBossEffectRoot = SearchGameObject(QuestMapManager.BTL_OBJECT_NAME_EFFECT_BOSS, m_BattleSceneEffectRoot);
				m_BattleNoBossEffectRoot = SearchGameObject(QuestMapManager.BTL_OBJECT_NAME_EFFECT_NO_BOSS, m_BattleSceneEffectRoot);
				m_BattleBossAngryEffectRoot = SearchGameObject(QuestMapManager.BTL_OBJECT_NAME_EFFECT_BOSS_ANGRY, m_BattleSceneEffectRoot);
			}
		}

		m_battlePostEffectParamRoot = SearchGameObject(QuestMapManager.BTL_OBJECT_NAME_POST_EFFECT_PARAM_ROOT, m_battleObjectRoot);
	}

	/// <summary>
	/// Resets the map type to NORMAL first; when several matching children exist, the last MAPTYPE
	/// or FLD_ANIM_WRAPMODE child wins, and each gate-collider child instantiates another collider,
	/// with m_GateCollider keeping the last one.
	/// </summary>
	protected void GetConfigFromObject()
	{
		m_Maptype = QuestManager.MapType.NORMAL;

		m_ConfigObjectRoot = SearchGameObject(QuestMapManager.CONFIG_OBJECT_NAME_ROOT, null);
		if (m_ConfigObjectRoot == null)
		{
			return;
		}

		m_TreasureBox_DropManageObject = SearchGameObject(QuestMapManager.TREASUREBOX_ROUTE, m_ConfigObjectRoot);
		if (m_TreasureBox_DropManageObject	!= null)
		{
			m_TreasureBox_DropAnimation = m_TreasureBox_DropManageObject.GetComponent<Animation>();
		}

		Transform parent = m_ConfigObjectRoot.transform;
		if (parent.childCount < 1)
		{
			return;
		}
		foreach (Transform child in parent)
		{
			if (child.name.Contains(WITH_MAPTYPE))
			{
				m_Maptype = GetMapType(child.name);
			}

			if (child.name.Contains(WITH_GATE_COLLIDER))
			{
				// 出現演出用にターン演出の前にコライダを作成
				GameObject GO = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/Gate_Collider"));
				GO.transform.parent = this.transform;
				m_GateCollider = GO.GetComponent<Collider>();
			}

			if (child.name.Contains(FLD_ANIM_WRAPMODE))
			{
				m_FLD_AnimWrapMode = GetWrapMode(child.name);
			}

			if (child.name.Contains(FLD_EFFECT_NOISE))
			{
				EL_Singleton<QuestManager>.GetInstance().SetupFieldNoiseEffect();
			}

			if (child.name.Contains(FLD_EFFECT_TWIRL))
			{
				EL_Singleton<QuestManager>.GetInstance().SetupFieldTwirlEffect();
			}
		}
	}

	/// <summary>
	/// Exact match on the whole child name: "MAPTYPE_SKY" gives SKY, while "MAPTYPE_SKY_2" or
	/// "MAPTYPE_NORMAL" gives NORMAL.
	/// </summary>
	protected QuestManager.MapType GetMapType(string name)
	{
		switch (name)
		{
			case "MAPTYPE_UPSTAIR":			return QuestManager.MapType.UPSTAIR;
			case "MAPTYPE_LONG":			return QuestManager.MapType.LONG;
			case "MAPTYPE_ROLLING":			return QuestManager.MapType.ROLLING;
			case "MAPTYPE_ORLANDI_BRIDGE":	return QuestManager.MapType.ORLANDI_BRIDGE;
			case "MAPTYPE_SKY":				return QuestManager.MapType.SKY;
			case "MAPTYPE_UNDULATING":		return QuestManager.MapType.UNDULATING;
		}
		return QuestManager.MapType.NORMAL;
	}

	/// <summary>
	/// Exact match on the whole name; unknown names give Loop. Unity's WrapMode.Once has the same
	/// value as WrapMode.Clamp, so ONCE and CLAMP behave alike.
	/// </summary>
	private WrapMode GetWrapMode(string str)
	{
		switch(str)
		{
		case "FLD_ANIM_WRAPMODE_ONCE":			return WrapMode.Once;
		case "FLD_ANIM_WRAPMODE_LOOP":			return WrapMode.Loop;
		case "FLD_ANIM_WRAPMODE_PINGPONG":		return WrapMode.PingPong;
		case "FLD_ANIM_WRAPMODE_CLAMPFOREVER":	return WrapMode.ClampForever;
		case "FLD_ANIM_WRAPMODE_CLAMP":			return WrapMode.Once;
		}
		return WrapMode.Loop;
	}

	public QuestManager.MapType GetMapTypeFromObjectName()
	{
		return m_Maptype;
	}

	/// <summary>
	/// Hides the looping field effects and shows the ON_ENCOUNT group.
	/// </summary>
	public void PlayEffectOnEncount()
	{
		SetFieldEffect(EffectTiming.ON_ENCOUNT);
	}

	/// <summary>
	/// Plays every battle state whose name contains "MoveOut" and switches to the OUT effect group.
	/// </summary>
	public void PlayBattleOutAnimation()
	{
		// アニメーション関連
		PlayAnimation(BTL_ANIM_MOVE_OUT);
		SetBattleEffect(EffectTiming.OUT);
	}

	// フィールドオブジェクトの検索
	public void SearchAndSetObject(int progress)
	{
		// The progress number becomes a three-digit name, so 7 looks up "007" under
		// FLD_STEP_EFFECT. The object found is reparented to the field camera, keeping its world
		// pose, and every Animation under it restarts.
		GameObject obj = SearchObject(progress);
		if (obj == null)
		{
			return;
		}

		obj.transform.parent = m_fieldCamera.transform;
		// エフェクトの再生処理
		SearchAndPlayAnims(obj);
	}

	protected GameObject SearchObject(int progress)
	{
		string progressObjeactname = string.Format("{0:D3}", progress);
		if (m_FieldProgressEffectRoot == (GameObject)null)
		{
			return null;
		}
		return SearchGameObject(progressObjeactname, m_FieldProgressEffectRoot);
	}

	/// <summary>
	/// PINCH and SAFE are looked up lazily and cached; the requested one is shown and the other
	/// hidden, and a missing object is simply skipped.
	/// </summary>
	public void ChangeTimeAttackEffectOnField(bool isPinch)
	{
		if (m_FieldTimeAttackPinch == null)
		{
			m_FieldTimeAttackPinch = SearchTimeAttackObject(true);
		}
		if (m_FieldTimeAttackSafe == null)
		{
			m_FieldTimeAttackSafe = SearchTimeAttackObject(false);
		}

		GameObject resultObj = null;
		if (isPinch)
		{
			resultObj = m_FieldTimeAttackPinch;
			if (m_FieldTimeAttackSafe != null)
			{
				m_FieldTimeAttackSafe.SetActive(false);
			}
		}
		else
		{
			resultObj = m_FieldTimeAttackSafe;
			if (m_FieldTimeAttackPinch != null)
			{
				m_FieldTimeAttackPinch.SetActive(false);
			}
		}
		if (resultObj != null)
		{
			resultObj.SetActive(true);
		}
	}

	protected GameObject SearchTimeAttackObject(bool isPintch)
	{
		string objecntName = isPintch ? "PINCH" : "SAFE";
		if (m_FieldTimeAttackRoot == (GameObject)null)
		{
			return null;
		}
		return SearchGameObject(objecntName, m_FieldTimeAttackRoot);
	}

	/// <summary>
	/// Depth-first over the whole subtree; Stop followed by Play restarts each default clip from
	/// its beginning.
	/// </summary>
	protected void SearchAndPlayAnims(GameObject obj)
	{
		Animation animation = obj.GetComponent<Animation>();
		if (animation != null)
		{
			animation.Stop();
			animation.Play();
		}

		if(obj.transform.childCount > 0)
		{
			foreach (Transform child in obj.transform)
			{
				SearchAndPlayAnims(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Runs after GetBattleMap, so a PVN camera replaces the battle camera. Every PVN battle map
	/// starts inactive until RequestBattleModeAtPvn picks one; the camera's Animation sets the
	/// attaching flag but not m_FieldCameraAnim.
	/// </summary>
	private void GetPvnObject()
	{
		m_PvnObjectRoot = SearchGameObject(QuestMapManager.PVN_OBJECT_ROOT, null);
		if (m_PvnObjectRoot == null)
		{
			return;
		}

		GameObject btlMapRoot = SearchGameObject(QuestMapManager.PVN_OBJECT_BTL_MAP_ROOT, m_PvnObjectRoot);
		if (btlMapRoot != null)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (Transform child in btlMapRoot.transform)
			{
				list.Add(child.gameObject);
				child.gameObject.SetActive(false);
			}
			m_PvnBattleMap = list.ToArray();
			list.Clear();
		}

		GameObject camObject = SearchGameObject(QuestMapManager.PVN_OBJECT_NAME_CAMERA, m_PvnObjectRoot);
		if (camObject != null)
		{
			Camera camera = camObject.GetComponent<Camera>();
			if (camera != null)
			{
				camera.enabled = false;
			}
			m_BattleCamera = camera;
			EL_Singleton<PhoneTypeAdjustManager>.GetInstance().AdjustBattleCameraFov(ref m_BattleCamera, ref camera);

			Animation animation = camObject.GetComponent<Animation>();
			if (animation != null)
			{
				m_isAttachingCameraAnimation = true;
			}
		}
	}

	/// <summary>
	/// Adds a new ABPController to this object and caches the bundle flags, each defaulting to
	/// false. The treasure types default to 1 and the boss version to 0; a nonzero bundle map type
	/// overrides the config, so config SKY with bundle value 0 stays SKY.
	/// </summary>
	private void GetAssetBundleParam()
	{
		m_abpController = this.gameObject.AddComponent<ABPController>();
		ABPCtrl.Initialize();

		// 宝箱の大きさを上書き
		m_assetBundleParamFlagList.Clear();
		m_assetBundleParamFlagList.Add(ABPUtils.ABMAP_CONFIG_TREASUREBOX_OVERWRITE_SCALE,
		                               ABPCtrl.GetBool(this.gameObject, ABPUtils.ABMAP_CONFIG_TREASUREBOX_OVERWRITE_SCALE, false));

		// ボス表示の大きさを上書き
		m_assetBundleParamFlagList.Add(ABPUtils.ABMAP_CONFIG_BOSS_OVERWRITE_SCALE,
		                               ABPCtrl.GetBool(this.gameObject, ABPUtils.ABMAP_CONFIG_BOSS_OVERWRITE_SCALE, false));

		// GATEコライダの作成
		m_assetBundleParamFlagList.Add(ABPUtils.ABMAP_CONFIG_WITH_GATE_COLLIDER,
		                               ABPCtrl.GetBool(this.gameObject, ABPUtils.ABMAP_CONFIG_WITH_GATE_COLLIDER, false));

		// ドロップ箱作成座標
		m_assetBundleParamFlagList.Add(ABPUtils.ABMAP_CONFIG_TREASUREBOX_FLASH_EFFECT_POS,
		                               ABPCtrl.GetBool(this.gameObject, ABPUtils.ABMAP_CONFIG_TREASUREBOX_FLASH_EFFECT_POS, false));

		// ドロップ箱を空中表示する場合のカメラ基準老
		m_assetBundleParamFlagList.Add(ABPUtils.ABMAP_CONFIG_TREASUREBOX_NOT_USE_CAMERA_LOCAL_AXIS,
		                               ABPCtrl.GetBool(this.gameObject, ABPUtils.ABMAP_CONFIG_TREASUREBOX_NOT_USE_CAMERA_LOCAL_AXIS, false));

		// 空中宝箱の時にもロケータを使う
		m_assetBundleParamFlagList.Add(ABPUtils.ABMAP_CONFIG_TREASUREBOX_FORCE_USE_LOCATER,
		                               ABPCtrl.GetBool(this.gameObject, ABPUtils.ABMAP_CONFIG_TREASUREBOX_FORCE_USE_LOCATER, false));

		// ドロップがある場合にカメラを見るかどうか
		m_assetBundleParamFlagList.Add(ABPUtils.ABMAP_CONFIG_TREASUREBOX_LOOK_CAM,
		                               ABPCtrl.GetBool(this.gameObject, ABPUtils.ABMAP_CONFIG_TREASUREBOX_LOOK_CAM, false));

		m_treasureType = (TreasureBoxManager.TREASURE_TYPE)ABPCtrl.GetInt(this.gameObject, ABPUtils.ABMAP_CONFIG_TREASUREBOX_TYPE, 1);
		m_btlTreasureType = (TreasureBoxManager.TREASURE_TYPE)ABPCtrl.GetInt(this.gameObject, ABPUtils.ABMAP_CONFIG_BTL_TREASUREBOX_TYPE, 1);
		m_bossEffectVer = ABPCtrl.GetInt(this.gameObject, ABPUtils.ABMAP_CONFIG_RESOURCE_BOSS_VER, 0);

		// Creates the gate collider only when the config pass did not already create one.
		if (IsGenerateGateCollider)
		{
			if (m_GateCollider == null)
			{
				// 出現演出用にターン演出の前にコライダを作成
				GameObject GO = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/Gate_Collider"));
				GO.transform.parent = this.transform;
				m_GateCollider = GO.GetComponent<Collider>();
			}
		}

		// マップタイプ
		int maptype = ABPCtrl.GetInt(this.gameObject, ABPUtils.ABMAP_CONFIG_MAPTYPE, 0);
		if (maptype != (int)m_Maptype && maptype != 0)
		{
			// 再度チェックしておく.
			m_Maptype = (QuestManager.MapType)maptype;
		}

		// 赤黒ポイント歪曲のグラデーションかかり時間
		m_mapPointDistGradientTime = ABPCtrl.GetFloat(this.gameObject, ABPUtils.ABMAP_CONFIG_POINT_DIST_GRADIENT_TIME, 0.0f);
	}

	/// <summary>
	/// Skipped on low quality. PostEffectSetting components on this object, the field root and the
	/// battle root are read, and missing ones are skipped. Each PointDistortion entry registers the
	/// field camera, raises QuestManager's flag and creates its own effect object from a material
	/// copy, with m_pointDistEffect keeping the last one; SpotLightMap entries only register and
	/// flag.
	/// </summary>
	private void GetPostEffectSetting()
	{
		bool isLow = RaidQualitySetting.IsLowQuality(RaidQualitySetting.Default, false);
		if (isLow)
		{
			// ローでPostEffect飛ばす
			return;
		}

		List<PostEffectSetting> list = new List<PostEffectSetting>();
		list.Add(this.GetComponent<PostEffectSetting>());
		list.Add(m_fieldObjectRoot.GetComponent<PostEffectSetting>());
		list.Add(m_battleObjectRoot.GetComponent<PostEffectSetting>());

		QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
		for (int num = 0; num < list.Count; ++num)
		{
			PostEffectSetting setting = list[num];
			if (setting == null) continue;

			for (int i = 0; i < setting.Datas.Length; i++)
			{
				switch (setting.Datas[i].type)
				{
				case PostEffectController.TYPE.PointDistortion:
					if (m_orgFieldCamera != (Camera)null && EL_Singleton<PostEffectController>.IsValid())
					{
						EL_Singleton<PostEffectController>.I.Register(m_orgFieldCamera);
					}
					if (questManager != null)
					{
						questManager.SetDistortionFlag(true);
					}

					PostEffectSetting.Data data = setting.Datas[i];

					Material distortMaterial = null;
					distortMaterial = (Material)Instantiate(data.material);
					// The mask vector is written only when the copied material's shader exposes
					// _Mask.
					if (distortMaterial.HasProperty("_Mask"))
					{
						Vector4 mask = PostEffectController.GetMaterialMaskVector(data.maskType);
						distortMaterial.SetVector("_Mask", mask);
					}

					GameObject effectObj = new GameObject("PointDistortionEffect");
					effectObj.transform.parent = this.gameObject.transform;
					m_pointDistEffect = effectObj.AddComponent<PointDistortionEffect>();
					m_pointDistEffect.material = distortMaterial;
					break;
				case PostEffectController.TYPE.SpotLightMap:
					if (m_orgFieldCamera != (Camera)null && EL_Singleton<PostEffectController>.IsValid())
					{
						EL_Singleton<PostEffectController>.I.Register(m_orgFieldCamera);
					}
					if (questManager != null)
					{
						EL_Singleton<QuestManager>.GetInstance().SetSpotLightMapFlag(true);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Removes the previous spotlight component first, so at most one exists; a null root or low
	/// quality leaves none. Only the first SpotLightMap entry on the root is started.
	/// </summary>
	private void StartSpotLightMapEffect(GameObject rootObj, GameObject paramRootObj)
	{
		if (m_spotLightMapEffect != null)
		{
			DestroyImmediate(m_spotLightMapEffect);
		}

		if (rootObj == null)
		{
			return;
		}

		bool isLow = RaidQualitySetting.IsLowQuality(RaidQualitySetting.Default, false);
		if (isLow)
		{
			// ローでPostEffect飛ばす
			return;
		}

		PostEffectSetting setting = rootObj.GetComponent<PostEffectSetting>();
		if (setting != (PostEffectSetting)null)
		{
			for (int i = 0; i < setting.Datas.Length; ++i)
			{
				PostEffectSetting.Data data = setting.Datas[i];
				switch (data.type)
				{
				case PostEffectController.TYPE.SpotLightMap:
					Material distortMaterial = null;
					distortMaterial = (Material)Instantiate(data.material);
					m_spotLightMapEffect = rootObj.AddComponent<SpotLightMapEffect>();
					m_spotLightMapEffect.StartEffect(distortMaterial, paramRootObj);
					return; // enable one setting.
				}
			}
		}
	}

	/// <summary>
	/// Hides the battle root and its camera attach object; without a battle root nothing changes.
	/// </summary>
	public void DeactivateBattleMap()
	{
		if (m_battleObjectRoot == null)
		{
			return;
		}
		m_battleObjectRoot.SetActive(false);

		if (m_attachObjCtrl != null)
		{
			m_attachObjCtrl.SetObjectActive(QuestMapManager.BTL_OBJECT_NAME_CAM_ATTACH_OBJ, false);
		}
	}

	public void DeactivateFieldMap()
	{
		if (m_fieldObjectRoot == null)
		{
			return;
		}
		m_fieldObjectRoot.SetActive(false);

		if (m_attachObjCtrl != null)
		{
			m_attachObjCtrl.SetObjectActive(QuestMapManager.FLD_OBJECT_NAME_CAM_ATTACH_OBJ, false);
		}
	}

	/// <summary>
	/// Collects ON_SCROLL children whose names contain "SCROLL". "SCROLL_2_X" adds speed 2, but
	/// "SCROLL_2" has only two parts, so the object is listed with no speed and the length check in
	/// UpdateScrollObjects then blocks all scrolling.
	/// </summary>
	private void GetScrollObjects()
	{
		if (m_FieldScrollEffectRoot == (GameObject)null)
		{
			return;
		}

		List<Transform> list = new List<Transform>();
		List<float> speed = new List<float>();
		List<Vector3> pos = new List<Vector3>();
		foreach (Transform child in m_FieldScrollEffectRoot.transform)
		{
			if (child.name.Contains(QuestMapManager.FLD_SCROLL_OBJECT_PREFIX))
			{
				string[] s = child.name.Split('_');
				if (s.Length > 2)
				{
					speed.Add(System.Convert.ToSingle(s[1]));
				}
				list.Add(child);
				pos.Add(child.localPosition);
			}
		}

		if (list.Count < 1)
		{
			return;
		}
		m_FieldScrollObjects = list.ToArray();
		list.Clear();
		m_FieldScrollObjectsBasePosition = pos.ToArray();
		pos.Clear();
		m_FieldSpeedList = speed.ToArray();
		speed.Clear();

		// Only active colliders are collected, because GetComponentsInChildren skips inactive
		// objects by default; RequestFieldMode re-enables them.
		m_ColliderList = m_FieldScrollEffectRoot.GetComponentsInChildren<Collider>();
	}

	/// <summary>
	/// time is absolute, not a delta: each call places an object at its base position plus the
	/// offset, so calling twice with the same time gives the same position.
	/// </summary>
	public void UpdateScrollObjects(float time)
	{
		if (m_FieldScrollObjects == null || m_FieldScrollObjects.Length < 1 ||
		    m_FieldSpeedList == null || m_FieldSpeedList.Length < 1 ||
		    m_FieldScrollObjects.Length != m_FieldSpeedList.Length ||
		    m_FieldScrollObjects.Length != m_FieldScrollObjectsBasePosition.Length)
		{
			return;
		}

		for (int i = 0; i < m_FieldScrollObjects.Length; i++)
		{
			Vector3 v = Vector3.back * SCROLL_BASIC_SPEED * time * m_FieldSpeedList[i];
			m_FieldScrollObjects[i].localPosition = m_FieldScrollObjectsBasePosition[i] + v;
		}
	}

	/// <summary>
	/// Returns null and changes nothing unless both roots exist. The loop-ready flag is cleared
	/// before the setup queues MoveLoop; field effects, the config root and the gate collider are
	/// turned off, then post effects start on the battle root and LateUpdate switches to battle
	/// mode.
	/// </summary>
	public GameObject RequestBattleMode()
	{
		if (m_battleObjectRoot == null || m_fieldObjectRoot == null)
		{
			return null;
		}

		m_Is_BTL_LoopEffectReady = false;
		m_battleObjectRoot.SetActive(true);
		m_fieldObjectRoot.SetActive(false);
		if (m_ConfigObjectRoot != null)
		{
			m_ConfigObjectRoot.SetActive(false);
		}

		if (m_GateCollider != null)
		{
			m_GateCollider.enabled = false;
		}

		SetFieldEffect(EffectTiming.NONE);

		StartPointDistEffect();
		StartSpotLightMapEffect(m_battleObjectRoot, m_battlePostEffectParamRoot);

		RequestFunction((int)QuestMapManager.Function.BATTLE);

		LSCPCMapObjectManager.Load();

		return m_battleObjectRoot;
	}

	/// <summary>
	/// Picks "BTL" plus two digits (3 gives "BTL03"), falling back to "BTL00", and deactivates
	/// every PVN map on the way. Needs PVN_BTLMAP_ROOT found; when neither name exists, the
	/// previous battle root stays. Unlike RequestBattleMode, it leaves the config root, gate
	/// collider and field effects as they are.
	/// </summary>
	public GameObject RequestBattleModeAtPvn(int battleNum)
	{
		if (m_battleObjectRoot == null || m_fieldObjectRoot == null || m_PvnObjectRoot == null)
		{
			return null;
		}

		bool haveBtlMap = false;
		string battleMapName = "BTL" + string.Format("{0:D2}", battleNum);
		foreach (GameObject obj in m_PvnBattleMap)
		{
			obj.SetActive(false);
			if (obj.name == battleMapName)
			{
				haveBtlMap = true;
				m_battleObjectRoot = obj;
				GetBattleMap();
			}
		}
		if (!haveBtlMap)
		{
			battleMapName = "BTL00";
			foreach (GameObject obj in m_PvnBattleMap)
			{
				if (obj.name == battleMapName)
				{
					m_battleObjectRoot = obj;
					GetBattleMap();
				}
			}
		}

		m_Is_BTL_LoopEffectReady = false;
		m_battleObjectRoot.SetActive(true);
		m_fieldObjectRoot.SetActive(false);

		StartPointDistEffect();
		StartSpotLightMapEffect(m_battleObjectRoot, m_battlePostEffectParamRoot);

		RequestFunction((int)QuestMapManager.Function.BATTLE);

		return m_battleObjectRoot;
	}

	/// <summary>
	/// Shows the field and its loop effects, re-enables scroll and gate colliders, restores fog,
	/// copies the field camera's settings and pose to the scene cameras with the near plane capped
	/// at 1, realigns every field animation to the shared clock, then restarts post effects and
	/// selects field mode.
	/// </summary>
	public void RequestFieldMode()
	{
		if (m_battleObjectRoot == null || m_fieldObjectRoot == null)
		{
			return;
		}

		m_battleObjectRoot.SetActive(false);
		m_fieldObjectRoot.SetActive(true);
		SetFieldEffect(EffectTiming.LOOP_FIELD);
		if (m_ConfigObjectRoot != null)
		{
			m_ConfigObjectRoot.SetActive(true);
		}

		// Collider on
		if (m_ColliderList != null)
		{
			foreach(Collider cd in m_ColliderList)
			{
				cd.enabled = true;
			}
		}

		if (m_GateCollider != null)
		{
			m_GateCollider.enabled = true;
		}

		RenderSettings.fog = m_renderSetting != null && m_renderSetting.IsEnableFog;

		ApplyFieldCamera(true, false, m_orgBattleCamera, m_orgFieldCamera);
		SetAllAnimationTime();

		StartPointDistEffect();
		StartSpotLightMapEffect(m_fieldObjectRoot, m_fieldPostEffectParamRoot);

		RequestFunction((int)QuestMapManager.Function.FIELD);
	}

	/// <summary>
	/// Each call builds a new post effect from the shared material and adds it to
	/// PostEffectController, then restarts the gradient.
	/// </summary>
	private void StartPointDistEffect()
	{
		bool isLow = RaidQualitySetting.IsLowQuality(RaidQualitySetting.Default, false);
		if (m_pointDistEffect != null && !isLow)
		{
			PostEffectBase effect = PostEffectController.CreateEffect(PostEffectController.TYPE.PointDistortion, m_pointDistEffect.material);
			effect.Enabled = true;
			EL_Singleton<PostEffectController>.I.AddPostEffect(effect);

			m_pointDistEffect.StartEffect(m_mapPointDistGradientTime);
		}
	}

	private void LateUpdate()
	{
		QuestMapManager.Function mode = (QuestMapManager.Function)GameFunction;
		switch (mode)
		{
			case Function.BATTLE:		Func_BattleMode();	break;
			case Function.FIELD:		Func_FieldMode();	break;
		}
	}

	/// <summary>
	/// State 1 runs once: it copies battle-camera settings without its pose, plays MoveIn and the
	/// IN effects, starts the wait for LOOP and queues MoveLoop, then ForwardState; state 2 does
	/// nothing. LOOP effects appear only when MoveLoop is queued behind a clip still playing,
	/// because only that coroutine sets the ready flag.
	/// </summary>
	private void Func_BattleMode()
	{
		switch (GameState)
		{
		case 1: // setup
			{
				SetBattleCamera(false, true);

				PlayAnimation(BTL_ANIM_MOVE_IN);
				SetBattleEffect(EffectTiming.IN);

				StartCoroutine(WaitAndPlayBattleLoopEffect());

				PlayAnimation(BTL_ANIM_MOVING, true);
				ForwardState();
			}
			break;
		case 2: // main
			{
			}
			break;
		}
	}

	/// <summary>
	/// Runs every frame while the state is 1. Animations advance only while quest progress is below
	/// 100 and QuestManager is in the FIELD state; otherwise they are paused and the scene camera
	/// is left alone.
	/// </summary>
	private void Func_FieldMode()
	{
		switch (GameState)
		{
			case 1: // setup
				{
					bool canUpdateAnimation = false;
					QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
					if (questManager != null && questManager.progress < 100)
					{
						if (questManager.state == (int)QuestManager.State.FIELD)
						{
							canUpdateAnimation = true;
						}
					}

					ResetAngryEffect();
					AnimationProcess(canUpdateAnimation);
					Camera fieldCamera = m_fieldCamera;
					if (fieldCamera != (Camera)null)
					{
						if (canUpdateAnimation)
						{
							Camera battleCamera = m_orgBattleCamera;
							Transform battleCamTrans = battleCamera.transform;

							// With a camera animation, the scene battle camera follows the
							// animated field camera's local pose; the rotation is left alone while
							// a treasure sequence rotates the camera.
							if (this.IsAttachingCameraAnimation)
							{
								Transform fieldCamTrans = fieldCamera.transform;
								battleCamTrans.localPosition = fieldCamTrans.localPosition;
								if (questManager == null || !questManager.IsRotatingTreasureCamera())
								{
									// 宝箱演出でカメラを回転させていない場合のみ、回転も合わせる.
									battleCamTrans.localRotation = fieldCamTrans.localRotation;
								}
							}
							else
							{
								// The phase grows by 10 per second; past 360 it becomes 360 minus
								// the value, e.g. 360.1 gives -0.1. Each frame adds 0.06 *
								// sin(phase) to the current world height.
								m_walkTimeNow += Time.deltaTime * 10f;
								if (m_walkTimeNow >= 360f)
								{
									m_walkTimeNow = 360f - m_walkTimeNow;
								}
								battleCamTrans.position = battleCamTrans.position + (Vector3.up * (0.06f * Mathf.Sin(m_walkTimeNow)));
							}
						}
					}

					if (EL_Singleton<QuestManager>.IsValid())
					{
						EL_Singleton<QuestManager>.GetInstance().SetFieldModelLayer();
					}
				}
				break;
		}
	}

	/// <summary>
	/// Matches states by substring. Without setQueue, or when the Animation is idle, the state is
	/// played at once; otherwise a coroutine waits for the current clip to finish.
	/// </summary>
	private void PlayAnimation(string clipName, bool setQueue = false)
	{
		if (m_BattleAnimationList == null || m_BattleAnimationList.Length <= 0)
		{
			return;
		}
		foreach (Animation anim in m_BattleAnimationList)
		{
			if (anim == null)
			{
				continue;
			}
			foreach (AnimationState animState in anim)
			{
				if (!animState.name.Contains(clipName))
				{
					continue;
				}
				if (!setQueue || !anim.isPlaying)
				{
					anim.Stop();
					anim.Play(animState.name);
					continue;
				}

				StartCoroutine(PlayAnimationAfterFinishPrevAnim(anim, animState.name));
			}
		}
	}

	/// <summary>
	/// Polls once per frame; the ready flag is set before the queued state starts playing.
	/// </summary>
	private IEnumerator PlayAnimationAfterFinishPrevAnim(Animation anim, string animName)
	{
		while (anim.isPlaying)
		{
			yield return null;
		}
		m_Is_BTL_LoopEffectReady = true;
		anim.Play(animName);
	}

	private IEnumerator WaitAndPlayBattleLoopEffect()
	{
		while (!m_Is_BTL_LoopEffectReady)
		{
			yield return null;
		}
		SetBattleEffect(EffectTiming.LOOP);
		yield break;
	}

	/// <summary>
	/// During BOSS_BATTLE the BOSS group is shown and NOBOSS hidden, and in any other state the
	/// reverse; each group is activated only when it is inactive.
	/// </summary>
	private void CheckBossEffect()
	{
		if (EL_Singleton<QuestManager>.GetInstance().state == (int)QuestManager.State.BOSS_BATTLE)
		{
			if (m_BattleBossEffectRoot != null && !m_BattleBossEffectRoot.activeSelf)
			{
				m_BattleBossEffectRoot.SetActive(true);
			}
			if (m_BattleNoBossEffectRoot != null)
			{
				m_BattleNoBossEffectRoot.SetActive(false);
			}
		}
		else
		{
			if (m_BattleBossEffectRoot != null)
			{
				m_BattleBossEffectRoot.SetActive(false);
			}
			if (m_BattleNoBossEffectRoot != null && !m_BattleNoBossEffectRoot.activeSelf)
			{
				m_BattleNoBossEffectRoot.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The boss check runs first, even when IN, LOOP or OUT is missing; all three groups must exist
	/// for the timing switch, and any other timing leaves all three hidden.
	/// </summary>
	private void SetBattleEffect(EffectTiming timing = EffectTiming.NONE)
	{
		CheckBossEffect();
		if (m_BattleInEffectRoot == null || m_BattleLoopEffectRoot == null || m_BattleOutEffectRoot == null)
		{
			return;
		}

		m_BattleInEffectRoot.SetActive(false);
		m_BattleLoopEffectRoot.SetActive(false);
		m_BattleOutEffectRoot.SetActive(false);

		switch (timing)
		{
		case EffectTiming.IN:
			m_BattleInEffectRoot.SetActive(true);
			break;

		case EffectTiming.LOOP:
			m_BattleLoopEffectRoot.SetActive(true);
			break;

		case EffectTiming.OUT:
			m_BattleOutEffectRoot.SetActive(true);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Needs both ON_LOOP and ON_ENCOUNT; NONE or a battle timing hides both. Scroll and talk
	/// groups are not touched.
	/// </summary>
	private void SetFieldEffect(EffectTiming timing = EffectTiming.NONE)
	{
		if (m_FieldLoopEffectRoot == null || m_FieldEncountEffectRoot == null)
		{
			return;
		}

		m_FieldLoopEffectRoot.SetActive(false);
		m_FieldEncountEffectRoot.SetActive(false);

		switch (timing)
		{
		case EffectTiming.LOOP_FIELD:
			m_FieldLoopEffectRoot.SetActive(true);
			break;

		case EffectTiming.ON_ENCOUNT:
			m_FieldEncountEffectRoot.SetActive(true);
			break;
		}
	}

	/// <summary>
	/// Rebuilds both talk lists from ON_TALK and ends by applying the not-playing state.
	/// </summary>
	private void GetChildrenTalkEffect()
	{
		m_effectActiveListOnTalkPlaying = null;
		m_effectActiveListOnTalkStop    = null;

		if (m_FieldTalkEffectRoot == (GameObject)null)
		{
			return;
		}

		List<GameObject> List_active   = new List<GameObject>();
		List<GameObject> List_inactive = new List<GameObject>();

		foreach (Transform child in m_FieldTalkEffectRoot.transform)
		{
			String objName = child.name;
			if (objName.Contains(FLD_TALK_EFFECT_ACTIVE_PREFIX))
			{
				List_active.Add(child.gameObject);
			}
			else if (objName.Contains(FLD_TALK_EFFECT_INACTIVE_PREFIX))
			{
				List_inactive.Add(child.gameObject);
			}
		}
		if (0 < List_active.Count)
		{
			m_effectActiveListOnTalkPlaying = List_active.ToArray();
		}
		if (0 < List_inactive.Count)
		{
			m_effectActiveListOnTalkStop = List_inactive.ToArray();
		}

		NotifyMePlayingTalk(false);
	}

	/// <summary>
	/// Playing shows the "_ON" objects and hides the "_OFF" ones; false does the reverse.
	/// </summary>
	public void NotifyMePlayingTalk(bool _isPlaying)
	{
		if(m_effectActiveListOnTalkPlaying!=null)
		{
			for (int i=0; i<m_effectActiveListOnTalkPlaying.Length ; i++)
			{
				m_effectActiveListOnTalkPlaying[i].SetActive(_isPlaying);
			}
		}
		if(m_effectActiveListOnTalkStop!=null)
		{
			for (int i=0; i<m_effectActiveListOnTalkStop.Length ; i++)
			{
				m_effectActiveListOnTalkStop[i].SetActive(!_isPlaying);
			}
		}
	}

	/// <summary>バトル開始前に任意でカメラアニメーションを再生する関数. 再生後に _onCompAnim が呼ばれる. </summary>
	public void StartBattleInCameraAnimation(Action _onCompAnim)
	{
		// Without a battle-camera clip, the method returns after storing the callback and starts
		// no coroutine.
		m_onCompleteBattleInCamAnim = _onCompAnim;
        if (!HasBattleCamAnim)
        {
			return;
		}
		
		StartCoroutine(PlayBattleInCameraAnim());
	}

	/// <summary>
	/// Chooses the boss or normal state by quest state and plays it only when the camera is idle.
	/// While it plays, a tap jumps to the end and tells DeckManager and EnemyManager to finish
	/// their entry. The callback runs once and is cleared; a missing state skips straight to the
	/// callback.
	/// </summary>
	private IEnumerator PlayBattleInCameraAnim()
	{
		Animation anim = m_BattleCamAnimation;
		AnimationState animState;
		if (EL_Singleton<QuestManager>.GetInstance().state == (int)QuestManager.State.BOSS_BATTLE)
		{
			animState = anim[BATTLE_CAM_BOSS_ANIM_NAME];
		}
		else
		{
			animState = anim[BATTLE_CAM_ANIM_NAME];
		}

		if (animState != (AnimationState)null && anim != (Animation)null && !anim.isPlaying)
		{
			anim.Stop();
			anim.Play(animState.name);
		}

		while (animState != (AnimationState)null && anim != (Animation)null && anim.isPlaying)
		{
			yield return null;
			if (Input.GetMouseButtonDown(0))
			{
				// タップでスキップ
				animState.time = animState.length;
				EL_Singleton<DeckManager>.GetInstance().ApearComplete();
				EL_Singleton<EnemyManager>.GetInstance().CompleteEnemyEntry();
				break;
			}
		}
		if (m_onCompleteBattleInCamAnim != null)
		{
			m_onCompleteBattleInCamAnim();
			m_onCompleteBattleInCamAnim = null;
		}

		yield break;
	}

	/// <summary>
	/// Pauses or resumes each field animation's default state. With a camera animation, the clock
	/// becomes camera state time minus the camera offset (5.0 - 1.5 = 3.5); otherwise it grows by
	/// deltaTime times speed (0.016 * 2 = 0.032 per frame). The drop animation must have a clip.
	/// </summary>
	private void AnimationProcess(bool canUpdate)
	{
		Animation[] anims = m_fieldAnimationList;
		if (anims == null)
		{
			return;
		}

		foreach (Animation anim in anims)
		{
			if (anim == (Animation)null)
			{
				continue;
			}
			if (anim.clip == (AnimationClip)null)
			{
				continue;
			}
			AnimationState animState = anim[anim.clip.name];
			if (animState == (AnimationState)null)
			{
				continue;
			}

			CheckAnimSpeed(animState, canUpdate);
		}

		if (canUpdate)
		{
			if (m_isAttachingCameraAnimation && m_FieldCameraAnim != (Animation)null && m_FieldCameraAnim.clip != (AnimationClip)null)
			{
				AnimationState animState = m_FieldCameraAnim[m_FieldCameraAnim.clip.name];
				float timeOffset = ParseTimeOffsetFromObjectName(m_fieldCamera.gameObject);
				if (ABPCtrl != null)
				{
					// タイムオフセットが設定されていれば上書きする.
					timeOffset = ABPCtrl.GetFloat(m_fieldCamera.gameObject, ABPUtils.ABMAP_CONFIG_ANIM_OFFSET, timeOffset);
				}
				m_AnimElapsedTime = animState.time - timeOffset;
			}
			else
			{
				m_AnimElapsedTime += Time.deltaTime * m_CurrentAnimSpeed;
			}
		}

		if (m_TreasureBox_DropAnimation != (Animation)null)
		{
			AnimationState animState = m_TreasureBox_DropAnimation[m_TreasureBox_DropAnimation.clip.name];
			if (animState != (AnimationState)null)
			{
				CheckAnimSpeed(animState, canUpdate);
			}
		}
	}

	/// <summary>
	/// Pausing sets speed 0; resuming restores m_CurrentAnimSpeed only when the speed is not
	/// positive, so a speed that is already positive is kept.
	/// </summary>
	private void CheckAnimSpeed(AnimationState animState, bool canUpdate)
	{
		if (canUpdate)
		{
			// アニメーションの時間を更新
			if (animState.speed <= 0f)
			{
				animState.speed = m_CurrentAnimSpeed;
			}
		}
		else
		{
			if (animState.speed > 0f)
			{
				animState.speed = 0f;
			}
		}
	}

	/// <summary>
	/// Each state time becomes its offset plus the shared clock, e.g. offset 1.5 with clock 10
	/// gives 11.5; the drop animation gets the clock without any offset.
	/// </summary>
	private void SetAllAnimationTime()
	{
		float elapsedTime = GetAnimElapsedTime;
		foreach (KeyValuePair<Animation,float> anim in m_AnimOffsetList)
		{
			if (anim.Key.clip == null)
			{
				continue;
			}
			AnimationState animState = anim.Key[anim.Key.clip.name];
			if (animState == (AnimationState)null)
			{
				continue;
			}
			animState.time = anim.Value + elapsedTime;
		}

		if (m_TreasureBox_DropAnimation != null && m_TreasureBox_DropAnimation.clip != null)
		{
			AnimationState animState = m_TreasureBox_DropAnimation[m_TreasureBox_DropAnimation.clip.name];
			animState.time = elapsedTime;
		}
	}

	/// <summary>
	/// Without a map battle camera, the field camera's values are used instead. Far plane and FOV
	/// are copied to both scene cameras, and the near plane is capped at 0.3 in battle mode or 1
	/// otherwise (0.5 gives 0.3, 0.1 stays 0.1); both scene cameras must be non-null.
	/// </summary>
	private void SetBattleCamera(bool isAttachTransform, bool isBattleMode)
	{
		Camera battleCamera = m_BattleCamera;
		if (battleCamera == null)
		{
			ApplyFieldCamera(isAttachTransform, isBattleMode, m_orgBattleCamera, m_orgFieldCamera);
			return;
		}

		Camera orgBattle = m_orgBattleCamera;//ユニット用カメラ
		Camera orgField  = m_orgFieldCamera;//背景カメラ
		float zoom;
		Transform orgTrans;
		Transform targetTrans;
		{
			orgField.farClipPlane = orgBattle.farClipPlane = battleCamera.farClipPlane;
			orgField.fieldOfView  = orgBattle.fieldOfView  = battleCamera.fieldOfView;
			if (isBattleMode)
			{
				zoom = 0.3f;
			}
			else
			{
				zoom = 1.0f;
			}
			float near = battleCamera.nearClipPlane;
			if (near >= zoom)
			{
				near = zoom;
			}
			orgField.nearClipPlane = orgBattle.nearClipPlane = near;
		}
		
		if (isAttachTransform)
		{
			orgTrans = orgBattle.transform;
			targetTrans = battleCamera.transform;
			orgTrans.localPosition = targetTrans.localPosition;
			orgTrans.localRotation = targetTrans.localRotation;
		}

		// The map camera only supplies values; the battle attach object is shown and the field one
		// hidden.
		battleCamera.enabled = false;

		if (m_attachObjCtrl != null)
		{
			m_attachObjCtrl.SetObjectActive(QuestMapManager.BTL_OBJECT_NAME_CAM_ATTACH_OBJ, true);
			m_attachObjCtrl.SetObjectActive(QuestMapManager.FLD_OBJECT_NAME_CAM_ATTACH_OBJ, false);
		}
	}

	/// <summary>
	/// Same copy and near-plane cap as SetBattleCamera, but taken from the field camera; without
	/// one, only the attach objects are toggled, with the field object shown and the battle object
	/// hidden.
	/// </summary>
	private void ApplyFieldCamera(bool isAttachTransform, bool isBattleMode, Camera battleCamera , Camera fieldCamera)
	{
		Camera camera = m_fieldCamera;
		if (camera != (Camera)null)
		{
			Camera orgBattle = battleCamera;
			Camera orgField  = fieldCamera;
			float zoom;

			orgField.farClipPlane = orgBattle.farClipPlane = camera.farClipPlane;
			orgField.fieldOfView  = orgBattle.fieldOfView  = camera.fieldOfView;
			if (isBattleMode)
			{
				zoom = 0.3f;
			}
			else
			{
				zoom = 1f;
			}
			float near = camera.nearClipPlane;
			if (near >= zoom)
			{
				near = zoom;
			}
			orgField.nearClipPlane = orgBattle.nearClipPlane = near;
			if (isAttachTransform)
			{
				Transform orgTrans    = orgBattle.transform;
				Transform targetTrans = camera.transform;
				orgTrans.localPosition = targetTrans.localPosition;
				orgTrans.localRotation = targetTrans.localRotation;
			}
		}

		if (m_attachObjCtrl != null)
		{
			m_attachObjCtrl.SetObjectActive(BTL_OBJECT_NAME_CAM_ATTACH_OBJ, false);
			m_attachObjCtrl.SetObjectActive(FLD_OBJECT_NAME_CAM_ATTACH_OBJ, true);
		}
	}

	public bool IsAttachingCameraAnimation
	{
		get { return m_isAttachingCameraAnimation; }
	}

	// locator access
	public Transform GetTreasureBoxTransform()
	{
		if (m_TreasureBox_DropManageObject == (GameObject)null)
		{
			return null;
		}
		return m_TreasureBox_DropManageObject.transform;
	}

	public Transform GetBossLocaterTransform()
	{
		if (m_BossLocater == (GameObject)null)
		{
			return null;
		}
		return m_BossLocater.transform;
	}

	public Transform GetTreasureBoxLocaterTransform()
	{
		if (m_TreasureBoxLocater == (GameObject)null)
		{
			return null;
		}
		return m_TreasureBoxLocater.transform;
	}

	/// <summary>
	/// The name offset is used as the default for the bundle value, so a bundle setting wins
	/// whenever it exists.
	/// </summary>
	private void ParseFieldAnimationTimeOffset()
	{
		m_AnimOffsetList.Clear();
		float timeOffset = 0f;

		// ロケータアニメーションのオフセットを取得しておく.
		for (int i = 0; i < m_fieldAnimationList.Length; i++)
		{
			timeOffset = ParseTimeOffsetFromObjectName(m_fieldAnimationList[i].gameObject);
			if (ABPCtrl != null)
			{
				timeOffset = ABPCtrl.GetFloat(m_fieldAnimationList[i].gameObject, ABPUtils.ABMAP_CONFIG_ANIM_OFFSET, timeOffset);
			}
			m_AnimOffsetList.Add(m_fieldAnimationList[i], timeOffset);
		}
	}

	/// <summary>
	/// Only the first child containing "OFFSET" counts, and it must split into exactly two parts:
	/// "OFFSET_2.5" gives 2.5, while "OFFSET_2_5" gives 0. A failed parse also yields 0, because
	/// TryParse writes 0 on failure.
	/// </summary>
	private float ParseTimeOffsetFromObjectName(GameObject obj)
	{
		float timeOffset = 0f;
		const char DELIMITER = '_';

		// ロケータアニメーションのオフセットを取得しておく.
		foreach (Transform child in obj.transform)
		{
			string childName = child.name;
			if (childName.Contains(QuestMapManager.FLD_LOCATER_ANIM_TIME_OFFSET_PREFIX))
			{
				string[] s = child.name.Split(DELIMITER);
				if (s.Length != (int)LOCATER_ANIM_OFFSET_INDEX.MAX)
				{
					// 表記ミス.
					break;
				}
				if (!float.TryParse(s[(int)LOCATER_ANIM_OFFSET_INDEX.TIME], out timeOffset))
				{
					return timeOffset;
				}
				break;
			}
		}
		return timeOffset;
	}

	/// <summary>
	/// Applies the configured wrap mode to the default state of the field camera animation (when
	/// attached), the boss locater and the treasure locater.
	/// </summary>
	private void CheckAnimationWrapMode(WrapMode mode)
	{
		Animation anim;
		AnimationState animState;
		if (m_isAttachingCameraAnimation)
		{
			anim = m_fieldCamera.GetComponent<Animation>();
			if (anim != (Animation)null && anim.clip != (AnimationClip)null)
			{
				animState = anim[anim.clip.name];
				animState.wrapMode = (animState.wrapMode == mode) ? animState.wrapMode : mode;
			}
		}

		if (m_BossLocater != (GameObject)null)
		{
			anim = m_BossLocater.GetComponent<Animation>();
			if (anim != (Animation)null && anim.clip != (AnimationClip)null)
			{
				animState = anim[anim.clip.name];
				animState.wrapMode = (animState.wrapMode == mode) ? animState.wrapMode : mode;
			}
		}

		if (m_TreasureBoxLocater != (GameObject)null)
		{
			anim = m_TreasureBoxLocater.GetComponent<Animation>();
			if (anim != (Animation)null && anim.clip != (AnimationClip)null)
			{
				animState = anim[anim.clip.name];
				animState.wrapMode = (animState.wrapMode == mode) ? animState.wrapMode : mode;
			}
		}
	}

	/// <summary>
	/// Needs the field animation list. It sets every field default state to the new speed, even
	/// paused ones; AnimationProcess pauses them again on a later frame when updating is not
	/// allowed.
	/// </summary>
	public void SetAnimScale(float _scale)
	{
		AnimationState animState = null;

		m_CurrentAnimSpeed = _scale;
		foreach (Animation anim in m_fieldAnimationList)
		{
			if (anim.clip == null)
			{
				continue;
			}

			animState = anim[anim.clip.name];
			if (animState != (AnimationState)null)
			{
				animState.speed = m_CurrentAnimSpeed;
			}
		}
	}

	/// <summary>
	/// The battle version of the PINCH/SAFE toggle. Lookups are cached, so after a PVN root swap
	/// the objects found under the earlier root stay cached.
	/// </summary>
	public void ChangeTimeAttackEffectOnBattle(bool isPinch)
	{
		if (m_BattleTimeAttackRoot == null)
		{
			return;
		}

		if (m_BattleTimeAttackPinch == null)
		{
			m_BattleTimeAttackPinch = SearchGameObject("PINCH", m_BattleTimeAttackRoot);
		}
		if (m_BattleTimeAttackSafe == null)
		{
			m_BattleTimeAttackSafe = SearchGameObject("SAFE", m_BattleTimeAttackRoot);
		}

		GameObject resultObj = null;
		if (isPinch)
		{
			resultObj = m_BattleTimeAttackPinch;
			if (m_BattleTimeAttackSafe != null)
			{
				m_BattleTimeAttackSafe.SetActive(false);
			}
		}
		else
		{
			resultObj = m_BattleTimeAttackSafe;
			if (m_BattleTimeAttackPinch != null)
			{
				m_BattleTimeAttackPinch.SetActive(false);
			}
		}
		if (resultObj != null)
		{
			resultObj.SetActive(true);
		}
	}

	/// <summary>
	/// Only shows BOSS_ON_ANGRY; ResetAngryEffect does not hide it.
	/// </summary>
	public void CheckBossAngryBattleFieldEffect()
	{
		if (m_BattleBossAngryEffectRoot != null)
		{
			m_BattleBossAngryEffectRoot.SetActive(true);
		}
	}

	/// <summary>
	/// Looks only at inactive ON_ANGRY children. "ONESHOT_OFF_12" parses to key ONESHOT, not kept
	/// alive, target 12; target 0 matches any id, and a resume skips ONESHOT entries. Matching
	/// children are activated and their animations played.
	/// </summary>
	public void CheckAngryEffect(int id, bool isResume)
	{
		if (m_BattleAngryEffectRoot == null)
		{
			return;
		}

		AngryEffectParam p = new AngryEffectParam();
		foreach (Transform child in m_BattleAngryEffectRoot.transform)
		{
			GameObject effectObj = child.gameObject;
			if (effectObj.activeSelf)
			{
				// Activeなら処理をスキップ.
				continue;
			}
			if (!this.TryParseAngryEffectName(child.name, ref p))
			{
				continue;
			}
			if (p.targetId != 0 && p.targetId != id)
			{
				continue;
			}
			if (p.key == EFF_PREFIX_ONESHOT && isResume == true)
			{
				continue;
			}

			effectObj.SetActive(true);
			Utils.AnimationPlayAll(effectObj);
		}
	}

	/// <summary>敵の死亡時に対象のAngryエフェクトを停止する.</summary>
	public void DeactivateAngryEffectByEnemyDying(int id)
	{
		if (m_BattleAngryEffectRoot == null)
		{
			return;
		}
		AngryEffectParam p = new AngryEffectParam();

		foreach (Transform child in m_BattleAngryEffectRoot.transform)
		{
			if (!child.gameObject.activeSelf)
			{
				// Activeな要素以外は操作しない.
				continue;
			}
			if (!this.TryParseAngryEffectName(child.name, ref p))
			{
				continue;
			}
			if (p.isKeepAlive)
			{
				// OneShotのみ操作する.
				continue;
			}

			if (p.targetId == id)
			{
				Utils.AnimationPlayAll(child.gameObject, /*play:*/false);
				child.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>エフェクト名の書式を解析.(Prefix_IsKeepAlive_TargetUniqID)</summary>
	private bool TryParseAngryEffectName(string str, ref AngryEffectParam param)
	{
		if (param == null)
		{
			return false;
		}
		string[] s = str.Split('_');
		if (s.Length < (int)ANGRY_EFF_INDEX.MAX)
		{
			return false;
		}

		param.key = s[(int)ANGRY_EFF_INDEX.KEY];
		param.isKeepAlive = (s[(int)ANGRY_EFF_INDEX.KEEP_ALIVE] == "ON");
		param.targetId = -1;
		if (!int.TryParse(s[(int)ANGRY_EFF_INDEX.TARGET], out param.targetId))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Parsed form of one angry-effect child name; targetId 0 means any enemy.
	/// </summary>
	private class AngryEffectParam
	{
		public string key = string.Empty;
		public bool isKeepAlive;
		public int targetId = -1;
	}

	/// <summary>
	/// Called on every field setup frame: it stops the animations under each ON_ANGRY child and
	/// hides it.
	/// </summary>
	private void ResetAngryEffect()
	{
		if (m_BattleAngryEffectRoot == null)
		{
			return;
		}
		foreach (Transform child in m_BattleAngryEffectRoot.transform)
		{
			Utils.AnimationPlayAll(child.gameObject, /*playState:*/false);
			child.gameObject.SetActive(false);
		}
	}

	public void SetupFieldLayer()
	{
		Utils.SetLayerChildren(m_fieldObjectRoot, "Field");
		Utils.SetLayerChildren(m_battleObjectRoot, "Field");
	}

	/// <summary>
	/// Walks states in enumeration order, counting from zero; an index at or beyond the clip count
	/// returns the default clip, so with 3 clips index 2 gives the third state and index 3 the
	/// default.
	/// </summary>
	protected AnimationClip GetAnimClipByIndex(Animation _anim, int _index)
	{
		if (_anim == (Animation)null)
		{
			return null;
		}

		int clipCount = _anim.GetClipCount(); // Index1-Nのはず
		if (clipCount <= _index)
		{
			// ない場合はデフォルトのclip
			return _anim.clip;
		}
		int i = 0;
		foreach (AnimationState animState in _anim)
		{
			if (i == _index)
			{
				return animState.clip;
			}
			i++;
		}
		return _anim.clip;
	}

	// ================================================================================
	//  レンダーテクスチャ

	public void SetupRenderTexture()
	{
		if (!Utils.IsSupportRenderTexture())
		{
			foreach (Camera camera in GetRenderTextureCameras())
			{
				camera.targetTexture = (RenderTexture)null;
				camera.gameObject.SetActive(false);
			}
			foreach (GameObject obj in GetRenderTextureGameObjects())
			{
				obj.SetActive(false);
			}
		}
		else
		{
			foreach (Camera camera in GetRenderTextureCameras())
			{
				camera.targetTexture.format = Utils.GetRenderTexFormatARGB();
			}
		}
	}

	/// <summary>
	/// Includes inactive renderers and adds each renderer's object at most once, on the first
	/// material whose main texture is a RenderTexture.
	/// </summary>
	private List<GameObject> GetRenderTextureGameObjects()
	{
		List<GameObject> retList = new List<GameObject>();
		
		Renderer[] renders = this.gameObject.GetComponentsInChildren<Renderer>(includeInactive: true);
		foreach (Renderer render in renders)
		{
			Material[] materials = render.materials;
			if (materials != null && materials.Length > 0)
			{
				for (int i = 0; i < materials.Length; i++)
				{
					Texture texture = materials[i].mainTexture;
					if (texture is RenderTexture)
					{
						retList.Add(render.gameObject);
						break;
					}
				}
			}
		}
		
		return retList;
	}

	/// <summary>
	/// Includes inactive cameras; only those with a target texture are returned.
	/// </summary>
	private List<Camera> GetRenderTextureCameras()
	{
		List<Camera> retList = new List<Camera>();
		
		Camera[] cameras = this.gameObject.GetComponentsInChildren<Camera>(true);
		foreach (Camera camera in cameras)
		{
			if (camera.targetTexture != (RenderTexture)null)
			{
				retList.Add(camera);
			}
		}
		
		return retList;
	}
}
