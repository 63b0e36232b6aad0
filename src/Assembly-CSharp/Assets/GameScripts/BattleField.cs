/*
 * Builds and manages the 3D battle stage as a singleton. SetupModel picks one of three builders
 * from the game mode. Defender and single 3D battles build raid fields through a RaidMapManager
 * component. Other modes use a map prepared by QuestManager when it has a map manager, or
 * otherwise a prefab loaded from Resources by model type, with the quest's textures applied.
 * SetupModel then adds a weather effect chosen by the quest's weather and quest state. fieldModel
 * holds the result, and ShowBattleField, HideBattleField, ChangeRaidBattleField and the dark
 * effect all act on whatever it currently holds, so SetupModel must run before them.
 */
using System;
using UnityEngine;


public class BattleField : EL_Singleton<BattleField>
{
	/// <summary>
	/// The stage object currently in use; each builder replaces it, and so does
	/// ChangeRaidBattleField.
	/// </summary>
	private GameObject fieldModel;
	private GameObject fieldBg;
	/// <summary>
	/// Copy of the quest's b_modelType, set by the Resources and raid builders; the asset-bundle
	/// builder leaves it unchanged.
	/// </summary>
	private int modelType;
	/// <summary>
	/// Only one weather effect is tracked at a time; OnDestroy removes it.
	/// </summary>
	private GameObject m_weatherEffect;
	private GameObject m_windmillblade;
	private RaidMapManager m_RaidMapManager;

	public RaidMapManager RaidMapManager
	{
		get
		{
			return this.m_RaidMapManager;
		}
	}

	/// <summary>
	/// Reads through m_RaidMapManager, which exists only after InitializeForDefender has run.
	/// </summary>
	public RaidBattleField CurrentRaidMap
	{
		get
		{
			return this.m_RaidMapManager.CurrentBattleField;
		}
	}

	protected override void Initialize()
	{
	}

	public void SetupModel(QuestData _data)
	{
		QuestManager instance = EL_Singleton<QuestManager>.GetInstance();
		GameManager instance2 = EL_Singleton<GameManager>.GetInstance();
		// Defender and single 3D battles always use the raid map manager; tournament and other
		// modes make the same choice below, where the map manager's presence decides between
		// QuestManager's prepared map and a Resources prefab.
		if (instance2.IsDefender() || instance2.IsSingle3dBattle())
		{
			this.InitializeForDefender(_data);
		}
		else if (instance2.IsTournament())
		{
			if (instance.HasMapManager)
			{
				this.InitializeFromAssetBundle(_data);
			}
			else
			{
				this.InitializeFromResources(_data);
			}
		}
		else if (instance.HasMapManager)
		{
			this.InitializeFromAssetBundle(_data);
		}
		else
		{
			this.InitializeFromResources(_data);
		}
		// Runs after every builder, so it relies on one of them having set fieldModel.
		Utils.SetLayerChildren(this.fieldModel, "Field");

		switch (_data.b_Weather)
		{
			// Dark weather adds its effect here only when the quest state is 5; in state 17 the
			// check below can still add it.
			case QuestData.Weather.Dark:
				if (instance.state == 5)
				{
					this.CreateDarkEffect();
				}
				break;

			case QuestData.Weather.Fireworks:
				this.CreateFireworks();
				break;
		}
		// A quest in state 17 gets the dark effect unless an effect already exists, including
		// fireworks or one left from an earlier call, since m_weatherEffect is only cleared in
		// OnDestroy.
		if (this.m_weatherEffect == null && EL_Singleton<QuestManager>.GetInstance().state == 17)
		{
			this.CreateDarkEffect();
		}
	}

	private void InitializeFromAssetBundle(QuestData _data)
	{
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		QuestManager instance2 = EL_Singleton<QuestManager>.GetInstance();
		// Without either manager nothing is built and fieldModel keeps its previous value.
		if (instance == null || instance2 == null)
		{
			return;
		}
		// Tournaments pass the current step so QuestManager prepares the map for that step; other
		// modes take its default map.
		if (instance.IsTournament())
		{
			this.fieldModel = instance2.PrepareBattleMap(instance2.currentStep);
		}
		else
		{
			this.fieldModel = instance2.PrepareBattleMap();
		}
	}

	private void InitializeFromResources(QuestData _data)
	{
		this.modelType = _data.b_modelType;

		string str = "Models/Battle/";
		// Each model type appends its prefab name to the Models/Battle/ folder; some types share a
		// prefab, such as the two Orlandi bridge types.
		switch (((QuestData.FIELD_MODEL)this.modelType))
		{
			case QuestData.FIELD_MODEL.DUNGEON:
				str = str + "BTL00_danjon";
				break;

			case QuestData.FIELD_MODEL.HIGHWAY:
				str = str + "BTL01_kaidou_roof";
				break;

			case QuestData.FIELD_MODEL.GRASS:
				str = str + "BTL05_sougen_roof";
				break;

			case QuestData.FIELD_MODEL.DESERT:
				str = str + "BTL02_sabaku_roof";
				break;

			case QuestData.FIELD_MODEL.NIGHT_DESERT:
				str = str + "BTL02_sabaku_N_roof";
				break;

			case QuestData.FIELD_MODEL.FOREST:
				str = str + "BTL03_sinrin_roof";
				break;

			case QuestData.FIELD_MODEL.ICE:
				str = str + "BTL04_hyouga";
				break;

			case QuestData.FIELD_MODEL.WATERSIDE:
				str = str + "BTL06_waterside_roof";
				break;

			case QuestData.FIELD_MODEL.RAID_BATTLE:
				str = str + "DF_BTL01_GrassCastle";
				break;

			case QuestData.FIELD_MODEL.STAIR:
				str = str + "BTL07_tower_roof";
				break;

			case QuestData.FIELD_MODEL.NIGHT_STAIR:
				str = str + "BTL07_tower_N_roof";
				break;

			case QuestData.FIELD_MODEL.RUINS:
				str = str + "BTL08_iseki_roof";
				break;

			case QuestData.FIELD_MODEL.CITY:
				str = str + "BTL09_sigai_roof";
				break;

			case QuestData.FIELD_MODEL.FOREST_XMAS:
				str = str + "BTL03_sinrin_Xmas_roof";
				break;

			case QuestData.FIELD_MODEL.SANGOKU:
				str = str + "BTL10_sangoku_roof";
				break;

			case QuestData.FIELD_MODEL.WORLD_ZERO:
				str = str + "BTL11_Zero";
				break;

			case QuestData.FIELD_MODEL.TOWER_THUNDER:
				str = str + "BTL07_02_DG_tower";
				break;

			case QuestData.FIELD_MODEL.SHRINE:
				str = str + "BTL08_02_shougatu_roof";
				break;

			case QuestData.FIELD_MODEL.TOWER_THUNDER_ROOF:
				str = str + "BTL07_02_DG_tower_roof";
				break;

			case QuestData.FIELD_MODEL.BASEBALL_DOME:
				str = str + "BTL12_baseball";
				break;

			case QuestData.FIELD_MODEL.BASEBALL_DOME_NIGHT:
				str = str + "BTL12_baseball_N";
				break;

			case QuestData.FIELD_MODEL.STREET:
				str = str + "BTL13_rorentio_sigai_D";
				break;

			case QuestData.FIELD_MODEL.STREET_FLAMES:
				str = str + "BTL13_02_rorentio_sigai_D";
				break;

			case QuestData.FIELD_MODEL.FOREST_RUINS:
				str = str + "BTL14_forest_iseki_D";
				break;

			case QuestData.FIELD_MODEL.CHURCH:
				str = str + "BTL15_church";
				break;

			case QuestData.FIELD_MODEL.CHURCH_FLAMES:
				str = str + "BTL15_02_church";
				break;

			case QuestData.FIELD_MODEL.SOCCER:
				str = str + "BTL16_soccer";
				break;

			case QuestData.FIELD_MODEL.BEACH:
				str = str + "BTL17_beach";
				break;

			case QuestData.FIELD_MODEL.RYOKAN:
				str = str + "BTL18_ryokan";
				break;

			case QuestData.FIELD_MODEL.SK_CITY:
				str = str + "BTL19_sk_sigai";
				break;

			case QuestData.FIELD_MODEL.SK_SHINRIN:
				str = str + "BTL20_SK_shinrin";
				break;

			case QuestData.FIELD_MODEL.SK_CITY_02:
				str = str + "BTL19_02_sk_sigai";
				break;

			case QuestData.FIELD_MODEL.HILL:
				str = str + "BTL25_Hill";
				break;

			case QuestData.FIELD_MODEL.ORLANDI_BRIDGE:
			case QuestData.FIELD_MODEL.ORLANDI_BRIDGE_02:
				str = str + "BTL26_OrlandiBridge";
				break;

			case QuestData.FIELD_MODEL.ORLANDI_STAIR:
				str = str + "BTL27_WindmillRoof";
				break;

			case QuestData.FIELD_MODEL.ORLANDI_ALTAR:
				str = str + "BTL28_OrlandiAltar";
				break;

			case QuestData.FIELD_MODEL.ORLANDI_ALTAR_COLLAPSE:
				str = str + "BTL28_OrlandiAltar_N";
				break;

			case QuestData.FIELD_MODEL.HILL_COLLAPSE:
				str = str + "BTL25_Hill_N2";
				break;

			case QuestData.FIELD_MODEL.SNOW_RUINS:
				str = str + "BTL21_SnowIseki";
				break;

			case QuestData.FIELD_MODEL.UNDERSEA_RUINS:
				str = str + "BTL22_SeaIseki";
				break;

			case QuestData.FIELD_MODEL.SKY:
				str = str + "BTL23_SkyIsland";
				break;

			case QuestData.FIELD_MODEL.SKY_CLOUD:
				str = str + "BTL24_SkyCloud";
				break;

			case QuestData.FIELD_MODEL.RALTETRO:
				str = str + "BTL31_Glico";
				break;

			case QuestData.FIELD_MODEL.ACE:
				str = str + "BTL32_Library";
				break;

			case QuestData.FIELD_MODEL.UNDER_CITY:
				str = str + "BTL29_UnderCity";
				break;

			case QuestData.FIELD_MODEL.OVER_CITY:
				str = str + "BTL30_OverCity";
				break;

			case QuestData.FIELD_MODEL.PHAM_DAY:
				str = str + "BTL34_PhamTree_D";
				break;

			case QuestData.FIELD_MODEL.PHAM_NIGHT:
				str = str + "BTL34_PhamTree_N";
				break;

			case QuestData.FIELD_MODEL.PHAM_FLOWER:
				str = str + "BTL33_Pham";
				break;

			case QuestData.FIELD_MODEL.PHAM_FOREST:
				str=str+"BTL03_sinrin_roof";
				break;

			case QuestData.FIELD_MODEL.RAID_WCAT_RUIN:
				str=str+"DF001_WBRuin";
				break;

			case QuestData.FIELD_MODEL.RAID_WCAT_PLAIN:
				str=str+"DF002_WBPlain";
				break;

			// These two types return before anything is loaded, leaving fieldModel and all
			// textures untouched.
			case QuestData.FIELD_MODEL.WCAT_RUIN:
				return;

			case QuestData.FIELD_MODEL.WCAT_PLAIN:
				return;

			case QuestData.FIELD_MODEL.DF_HYOUGA:
				str=str+"DF003_Hyouga";
				break;

			case QuestData.FIELD_MODEL.DF_SABAKU:
				str=str+"DF004_Sabaku";
				break;
		}
		this.fieldModel = null;
		if (this.fieldModel == null)
		{
			this.fieldModel = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(str));	//フィールド
		}
		// The model becomes a child of this singleton, so it follows this object's transform.
		this.fieldModel.transform.parent = base.transform;

		GameManager instance = EL_Singleton<GameManager>.I;
		if (instance.IsDefender() || instance.IsSingle3dBattle())
		{
			this.fieldModel.transform.localPosition = new Vector3(0f, -0.94f, 0f);
			this.fieldModel.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}
		GameObject obj2 = null;
		GameObject obj3 = null;
		// Model type 8 adds two door prefabs beside the field; they take the first texture in the
		// loop below.
		if (this.modelType == 8)
		{
			obj2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Models/Battle/DF_BTL01_GrassCastle_Door_l"));
			obj2.transform.parent = base.transform;
			obj3 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Models/Battle/DF_BTL01_GrassCastle_Door_r"));
			obj3.transform.parent = base.transform;
		}
		else if (this.modelType == 0x22 || this.modelType == 0x27)
		{
			// Types 0x22 and 0x27 add a windmill blade at a fixed offset and double scale. 0x22
			// spins it about z to 180 degrees every 4 seconds in a linear loop, while 0x27 leaves
			// it still at 48 degrees.
			this.m_windmillblade = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Models/Quest/FLD26_OrlandiBridgeWindmillblade"));
			this.m_windmillblade.transform.parent = base.transform;
			this.m_windmillblade.transform.localPosition = new Vector3(10.4f, 11.1f, 23.6f);
			this.m_windmillblade.transform.localScale = new Vector3(2f, 2f, 2f);
			if (this.modelType == 0x22)
			{
				this.m_windmillblade.transform.localRotation = Quaternion.Euler(356.8f, 13.1f, 0f);
				iTween.RotateTo(this.m_windmillblade, iTween.Hash(new object[]{"z", 180f, "time", 4f, "loopType", iTween.LoopType.loop, "easeType", iTween.EaseType.linear}));
			}
			else
			{
				this.m_windmillblade.transform.localRotation = Quaternion.Euler(356.8f, 13.1f, 48f);
			}
		}
		// Type 0x2b gets child textures whether or not the root has a renderer; if it has one,
		// being below 0x2d and not 0x2a it also goes through the per-material loop.
		if (this.modelType == 0x2b)
		{
			GameManager.SetModelChildTexture(this.fieldModel.transform, _data.bTexture2dList, _data.bTexNum);
		}
		// Texturing by material index needs a renderer on the root; without one only the 0x2b call
		// above applies.
		if (this.fieldModel.renderer != null)
		{
			if (this.modelType == 0x2a)
			{
				GameManager.SetModelChildTexture(this.fieldModel.transform, _data.bTexture2dList, _data.bTexNum);
			}
			// Type 0x2a and types 0x2d and above texture their children instead; every other type
			// copies texture i onto material i.
			if (this.modelType >= 0x2d)
			{
				GameManager.SetModelChildTexture(this.fieldModel.transform, _data.bTexture2dList, _data.bTexNum);
			}
			else if (this.modelType != 0x2a)
			{
				// Loops over the material count, so bTexture2dList needs at least that many
				// entries; a null entry leaves that material's texture as it was.
				for (int i = 0; i < this.fieldModel.renderer.materials.Length; i++)
				{
					if (_data.bTexture2dList[i] != null)
					{
						this.fieldModel.renderer.materials[i].mainTexture = _data.bTexture2dList[i];
						// Each texture assigned here gets anisotropic filtering level 3.
						this.fieldModel.renderer.materials[i].mainTexture.anisoLevel = 3;
					}
					// Texture 0 is also given to the doors created for type 8.
					if (i == 0)
					{
						if (obj2 != null)
						{
							obj2.renderer.material.mainTexture = _data.bTexture2dList[i];
						}
						if (obj3 != null)
						{
							obj3.renderer.material.mainTexture = _data.bTexture2dList[i];
						}
					}
					if (this.modelType == 0x22 || this.modelType == 0x27)
					{
						// For the windmill types, texture 2 goes to the blade.
						if (this.m_windmillblade != null && i == 2)
						{
							this.m_windmillblade.renderer.material.mainTexture = _data.bTexture2dList[i];
						}
					}
					// Type 0x23 gives texture 0 to the wing found under BTL27_attach; if either
					// child is missing, this step is skipped.
					if (this.modelType == 0x23 && i == 0)
					{
						Transform transform2 = this.fieldModel.transform.FindChild("BTL27_attach");
						if (transform2 != null)
						{
							Transform transform3 = transform2.FindChild("BTL27_WindmillRoof_wing");
							if (transform3 != null)
							{
								transform3.renderer.material.mainTexture = _data.bTexture2dList[i];
							}
						}
					}
				}
			}
		}
	}

	private void InitializeForDefender(QuestData _data)
	{
		this.modelType = _data.b_modelType;
		// The RaidMapManager component is added once and reused; Initialize runs on every call.
		if (this.m_RaidMapManager == null)
		{
			this.m_RaidMapManager = base.gameObject.AddComponent<RaidMapManager>();
		}
		this.m_RaidMapManager.Initialize(_data);
		// If the manager has no current field, fieldModel keeps its previous value.
		if (this.m_RaidMapManager.CurrentBattleField != null)
		{
			this.fieldModel = this.m_RaidMapManager.CurrentBattleField.gameObject;
		}
	}

	/// <summary>
	/// Does nothing before the raid manager exists. Otherwise the new current field becomes
	/// fieldModel, so show and hide act on it, while an existing dark effect stays under the old
	/// field.
	/// </summary>
	public void ChangeRaidBattleField(int index)
	{
		if (this.m_RaidMapManager == null)
		{
			return;
		}
		this.m_RaidMapManager.ChangeBattleField(index);
		this.fieldModel = this.m_RaidMapManager.CurrentBattleField.gameObject;
	}

	public void AdjustRaidTreasureBoxScale(Transform parent, GameObject target, GameObject airObj)
	{
		// Null arguments or a missing raid manager make this a no-op.
		if (parent == null || target == null)
		{
			return;
		}
		if (this.m_RaidMapManager == null)
		{
			return;
		}
		this.m_RaidMapManager.AdjustRaidTreasureBoxScale(parent, target, airObj);
	}

	public TreasureBoxManager.TREASURE_TYPE GetRaidTreasureBoxType()
	{
		if (this.m_RaidMapManager == null)
		{
			// Without raid fields the plain box type is returned.
			return TreasureBoxManager.TREASURE_TYPE.BOX;
		}
		return this.m_RaidMapManager.TreasureType;
	}

	private void CreateDarkEffect()
	{
		this.m_weatherEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Weather/DarkBattle"));
		// Parenting to the field model makes the dark effect show and hide with the field;
		// fieldModel must already be set.
		this.m_weatherEffect.transform.parent = this.fieldModel.transform;
		this.m_weatherEffect.transform.localPosition = new Vector3(0f, 0.2f, 6.3f);
	}

	private void CreateFireworks()
	{
		this.m_weatherEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Weather/FireworksBattle"));
		// Fireworks hang on this singleton with a reset transform, so HideBattleField does not
		// hide them.
		this.m_weatherEffect.transform.parent = base.transform;
		Utils.InitTransform(this.m_weatherEffect.transform);
	}

	private void OnDestroy()
	{
		// Destroys the weather effect and the windmill blade and clears both references.
		if (this.m_weatherEffect != null)
		{
			UnityEngine.Object.Destroy(this.m_weatherEffect);
			this.m_weatherEffect = null;
		}
		if (this.m_windmillblade != null)
		{
			UnityEngine.Object.Destroy(this.m_windmillblade);
			this.m_windmillblade = null;
		}
	}

	public void ShowBattleField()
	{
		// Activates fieldModel only if it is set; QuestManager's background and middle ground are
		// shown when present.
		if (this.fieldModel != null)
		{
			this.fieldModel.SetActive(true);
		}
		QuestManager instance = EL_Singleton<QuestManager>.GetInstance();
		GameObject fieldBg = instance.GetFieldBg();
		GameObject middleGround = instance.GetMiddleGround();
		if (fieldBg != null)
		{
			fieldBg.SetActive(true);
		}
		if (middleGround != null)
		{
			middleGround.SetActive(true);
		}
	}

	public void HideBattleField()
	{
		// Unlike ShowBattleField, this expects fieldModel to be set.
		this.fieldModel.SetActive(false);
		QuestManager instance = EL_Singleton<QuestManager>.GetInstance();
		GameObject fieldBg = instance.GetFieldBg();
		GameObject middleGround = instance.GetMiddleGround();
		if (fieldBg != null)
		{
			fieldBg.SetActive(false);
		}
		if (middleGround != null)
		{
			middleGround.SetActive(false);
		}
	}

	public Animation[] GetRaidMapAnimationList()
	{
		// Returns null when no raid field is current; otherwise returns the active Animation
		// components in that field and its children.
		if (this.CurrentRaidMap == null)
		{
			return null;
		}
		return this.CurrentRaidMap.GetComponentsInChildren<Animation>();
	}
}
