/*
 * Builds the quest field scene from a QuestData record and supplies the weather-effect and
 * quiz-battle (Pvn) step helpers of the quest manager. InitializeMapFromResources stores the
 * battle and boss BGM, then chooses a field prefab path and the map and move types by model type.
 * It then instantiates the field, textures it from dTexture2dList, adds the background and
 * middle-ground objects, and lays out the field copies. The Create* weather methods each load one
 * prefab into the shared weatherEffect field and parent it to the battle camera. updatePvn
 * advances one quiz battle per step, using the shared state and currentStep fields.
 */
using System.Linq;

using UnityEngine;

/// <summary>
/// クエストマネージャ.
/// </summary>
public partial class QuestManager : EL_Singleton<QuestManager> {


	//------------------------------------------------------------------------------
	//		シーンの初期化関連
	//------------------------------------------------------------------------------
	/// <summary>
	/// Initializes the map from resources.
	/// </summary>
	/// <param name="questData">Quest data.</param>
	private void InitializeMapFromResources(QuestData questData) {
		// Every field case below appends a prefab name to this folder prefix before the
		// Resources.Load call further down.
		string path = "Models/Quest/";

		// BGM をここで登録している
		m_battleBGM = (SoundManager.BGM)questData.btlBgmId;
		if (questData.HasBattleIntroBGM) {
			m_battleIntroBGM = (SoundManager.BGM)questData.IntroBattleBgmId;
			m_battleIntroBGMLength = questData.IntroBattleBgmLength;
		}
		m_bossBGM = (SoundManager.BGM)questData.bossBgmId;
		if (questData.HasBossIntroBGM) {
			m_bossIntroBGM = (SoundManager.BGM)questData.IntroBossBgmId;
			m_bossIntroBGMLength = questData.IntroBossBgmLength;
		}

		QuestData.FIELD_MODEL modelType = (QuestData.FIELD_MODEL)questData.d_modelType;
		// Besides the prefab path, several cases set m_moveType, m_mapType and m_isCameraWalk. The
		// layout branches after the switch read these values, so the switch must run first.
		switch(modelType) {
		case QuestData.FIELD_MODEL.DUNGEON:        // ダンジョン１      
			path += "FLD00_danjon";
			// Fog is switched off here, but its colour and distances are still set, so turning fog
			// on later uses these values. fogBk is given the same off value.
			RenderSettings.fogColor = new Color (0f, 0f, 0f, 1f);
			RenderSettings.fog = fogBk = false;
			RenderSettings.fogStartDistance = 180f;
			RenderSettings.fogEndDistance = 200f;
			// The dungeon field keeps the weather effect only when the quest weather is Sparks;
			// any other weather is switched off.
			if (questData.d_Weather != QuestData.Weather.Sparks){
				m_isWeatherEffect = false;
			}
			break;
		case QuestData.FIELD_MODEL.HIGHWAY:        // 高速道路
			path += "FLD01_kaidou";
			break;
		case QuestData.FIELD_MODEL.GRASS:        // 草原
			path += "FLD05_sougen";
			break;
		case QuestData.FIELD_MODEL.DESERT:        // 砂漠
			path += "FLD02_sabaku";
			break;
		case QuestData.FIELD_MODEL.NIGHT_DESERT:
			path += "FLD02_sabaku_N";
			break;
		case QuestData.FIELD_MODEL.FOREST:		// 森林
			path += "FLD03_sinrin";
			break;
		case QuestData.FIELD_MODEL.ICE:		// 氷河
			path += "FLD04_hyouga";
			RenderSettings.fogColor = new Color (1f, 1f, 1f, 1f);
			RenderSettings.fog = fogBk = false;
			RenderSettings.fogStartDistance = 180f;
			RenderSettings.fogEndDistance = 200f;
			break;
		case QuestData.FIELD_MODEL.WATERSIDE:		// 水辺
			path += "FLD06_waterside";
			break;
		case QuestData.FIELD_MODEL.RAID_BATTLE:		// ドッグファイト
			// Returns before anything is loaded, so this field type gets no field model,
			// background or screen adjustment from this method. The same holds for the two WCAT
			// cases below.
			return;
		case QuestData.FIELD_MODEL.STAIR:     // 螺旋階段
			path += "FLD07_stairs";
			m_isCameraWalk = false;
			m_moveType = MoveType.UPPER;
			m_mapType = MapType.UPSTAIR;
			break;
		case QuestData.FIELD_MODEL.NIGHT_STAIR:
			path += "FLD07_stairs_N";
			m_isWeatherEffect = false;
			m_isCameraWalk = false;
			m_moveType = MoveType.UPPER;
			m_mapType = MapType.UPSTAIR;
			break;
		case QuestData.FIELD_MODEL.RUINS:        // 遺跡
			path += "FLD08_iseki";
			break;
		case QuestData.FIELD_MODEL.CITY:		// 街
			path += "FLD09_sigai";
			break;
		case QuestData.FIELD_MODEL.FOREST_XMAS:		// 森林(Xmas)
			path += "FLD03_sinrin_Xmas";
			break;
		case QuestData.FIELD_MODEL.SANGOKU:		// 三国時代
			path += "FLD10_sangoku";
			break;
		case QuestData.FIELD_MODEL.WORLD_ZERO:		// 始まりの別世界
			path += "FLD11_Zero";
			m_isCameraWalk = false;
			break;
		case QuestData.FIELD_MODEL.TOWER_THUNDER: 		// 雷雨塔
			m_isCameraWalk = false;
			m_moveType = MoveType.UPPER;
			m_mapType = MapType.UPSTAIR;
			path += "FLD07_02_DG_stairs";
			break;
		case QuestData.FIELD_MODEL.SHRINE:		// 正月神社
			path += "FLD08_02_shougatu";
			break;
		case QuestData.FIELD_MODEL.BASEBALL_PASSAGE:		// 野球通路
			path += "FLD12_baseball";
			break;
		case QuestData.FIELD_MODEL.STREET:      // 炎の街並み
			path += "FLD13_rorentio_sigai_D";
			break;
		case QuestData.FIELD_MODEL.STREET_FLAMES:     // パレードの街並み
			path += "FLD13_02_rorentio_sigai_D";
			break;
		case QuestData.FIELD_MODEL.FOREST_RUINS:	//炎の森
			path += "FLD14_forest_iseki_D";
			break;
		case QuestData.FIELD_MODEL.CHURCH:			// 教会
			path += "FLD15_church";
			break;
		case QuestData.FIELD_MODEL.CHURCH_FLAMES:	// まんじゅう教会
			path += "FLD15_02_church";
			break;
		case QuestData.FIELD_MODEL.SOCCER:			// サッカーフィールド
			path += "FLD16_soccer";
			break;
		case QuestData.FIELD_MODEL.BEACH:			// ビーチ
			path += "FLD17_beach";
			m_mapType = MapType.LONG;
			break;
		case QuestData.FIELD_MODEL.RYOKAN:			// 旅館
			path += "FLD18_ryokan";
			break;
		case QuestData.FIELD_MODEL.SK_CITY:			// スケ_街
			path += "FLD19_sk_sigai";
			m_moveType = MoveType.RUN;
			m_mapType = MapType.LONG;
			break;
		case QuestData.FIELD_MODEL.SK_SHINRIN:			// スケ_森林
			path += "FLD20_SK_shinrin";
			m_moveType = MoveType.JOG;
			m_mapType = MapType.LONG;
			break;
		case QuestData.FIELD_MODEL.SK_CITY_02:			// スケ_街2
			path += "FLD19_02_sk_sigai";
			m_moveType = MoveType.RUN;
			m_mapType = MapType.LONG;
			break;
		case QuestData.FIELD_MODEL.HILL:				// 丘
			path += "FLD25_Hill";
			m_moveType = MoveType.ROLLING;
			m_mapType = MapType.ROLLING;
			break;
		// Both bridge variants share one prefab and map type. Only the middle-ground prefab picked
		// later for model types 34 and 39 tells them apart.
		case QuestData.FIELD_MODEL.ORLANDI_BRIDGE:
		case QuestData.FIELD_MODEL.ORLANDI_BRIDGE_02:
			path += "FLD26_OrlandiBridgeLoop";
			m_mapType = MapType.ORLANDI_BRIDGE;
			break;
		case QuestData.FIELD_MODEL.ORLANDI_STAIR:
			path += "FLD27_WindmillRoof";
			m_isCameraWalk = false;
			m_moveType = MoveType.UPPER;
			m_mapType = MapType.UPSTAIR;
			break;
		case QuestData.FIELD_MODEL.ORLANDI_ALTAR:
			path += "FLD28_OrlandiAltar";
			m_mapType = MapType.LONG;
			break;
		case QuestData.FIELD_MODEL.ORLANDI_ALTAR_COLLAPSE:
			path += "FLD28_OrlandiAltar_N";
			m_mapType = MapType.LONG;
			break;
		case QuestData.FIELD_MODEL.HILL_COLLAPSE:		// 丘(風車崩壊)
			path += "FLD25_Hill_N2";
			m_moveType = MoveType.ROLLING;
			m_mapType = MapType.ROLLING;
			break;
		case QuestData.FIELD_MODEL.SNOW_RUINS:		// 雪原遺跡
			path += "FLD21_SnowIseki";
			m_mapType = MapType.LONG;
			break;
		case QuestData.FIELD_MODEL.UNDERSEA_RUINS:		// 海底遺跡
			path += "FLD22_SeaIseki";
			m_mapType = MapType.LONG;
			break;
		case QuestData.FIELD_MODEL.SKY:				// 空中庭園
			path += "FLD23_SkyIslandGuide";
			m_mapType = MapType.SKY;
			m_moveType = MoveType.RUN;
			break;
		case QuestData.FIELD_MODEL.SKY_CLOUD:		// 空中庭園(上段の空)
			path += "FLD24_SkyCloud";
			m_mapType = MapType.SKY;
			break;
		case QuestData.FIELD_MODEL.RALTETRO:		// グリコ
			path += "FLD31_Glico";
			m_mapType = MapType.LONG;
			break;
		case QuestData.FIELD_MODEL.ACE:		// 図書館
			path += "FLD32_Library";
			m_mapType = MapType.LONG;
			break;
		case QuestData.FIELD_MODEL.UNDER_CITY:	// 下層エリア
			path += "FLD29_UnderCity";
			m_mapType = MapType.LONG;
			break;
		case QuestData.FIELD_MODEL.OVER_CITY: // 上層エリア
			path += "FLD30_OverCity";
			m_mapType = MapType.LONG;
			break;
		case QuestData.FIELD_MODEL.PHAM_DAY:		// 大公の足跡(昼)
			path += "FLD34_PhamTree_D";
			m_isCameraWalk = false;
			m_moveType = MoveType.UPPER;
			m_mapType = MapType.UPSTAIR;
			break;
		case QuestData.FIELD_MODEL.PHAM_NIGHT:		// 大公の足跡(夜)
			path += "FLD34_PhamTree_N";
			m_isCameraWalk = false;
			m_moveType = MoveType.UPPER;
			m_mapType = MapType.UPSTAIR;
			break;
		case QuestData.FIELD_MODEL.PHAM_FLOWER:		// 花畑
			path += "FLD33_Pham";
			break;
		case QuestData.FIELD_MODEL.PHAM_FOREST:		// 森林(不吉)
			path += "FLD03_sinrin";
			break;
		case QuestData.FIELD_MODEL.WCAT_RUIN:		// Ｗキャット
			return;
		case QuestData.FIELD_MODEL.WCAT_PLAIN:		// Ｗキャット
			return;
		default:
			break;
		}
		// Only model type 45 gets a new four-slot array. Every other type keeps the existing
		// m_fieldModel array, and its length decides how many field copies the layout loops make.
		if (questData.d_modelType == 45) {
			m_fieldModel = new GameObject[4];		// THLF城南_黄昏
		} 
		// Slot 0 holds the first instance. The later layout loops clone this already-textured
		// object, so the copies get its materials too.
		m_fieldModel[0] = (GameObject)Instantiate(Resources.Load(path));
		m_fieldModel[0].transform.parent = GameManager.GetInstance().transform;
		m_fieldModel[0].transform.position = Vector3.zero;

		////テクスチャ貼る
		if (m_fieldModel [0].renderer != null) {
			// For these model types, texture i of dTexture2dList goes onto material i of the root
			// renderer, so the list must hold at least as many entries as there are materials.
			// Null entries leave that material unchanged. Other types match textures to child
			// objects through SetModelChildTexture.
			if (questData.d_modelType < 42 || questData.d_modelType == 51) {
				for (int i = 0; i < m_fieldModel [0].renderer.materials.Length; i ++) {
					if (questData.dTexture2dList [i] != null) {
						m_fieldModel [0].renderer.materials [i].mainTexture = questData.dTexture2dList [i];
						m_fieldModel [0].renderer.materials [i].mainTexture.anisoLevel = 3;
					}//end if
				}//end for texture count loop
			} else {
				GameManager.SetModelChildTexture(m_fieldModel[0].transform ,questData.dTexture2dList, questData.dTexNum);
			}//end if else
		}//end if
		
		//背景
		if (questData.d_modelType != 0 && questData.d_modelType != 9 && questData.d_modelType != 48 && questData.d_modelType != 49 &&
			questData.d_modelType != 10 && questData.d_modelType != STATE_EVENT_BOSS_CONNECT2 && questData.d_modelType != 42 && questData.d_modelType != 43 
			&& questData.d_modelType != 35) {
			m_fieldBg = (GameObject)Instantiate(Resources.Load("Models/Quest/FLD_haikei"));
			m_fieldBg.transform.parent = GameManager.GetInstance().transform;
			// For types below 45, the background texture sits right after the field textures. For
			// example, with three field materials, entries 0 to 2 are field textures and entry 3
			// is the background. Higher types find it by name suffix instead.
			if (questData.d_modelType < 45) {
				m_fieldBg.renderer.material.mainTexture = questData.dTexture2dList [m_fieldModel [0].renderer.materials.Length];
			} else {
				AttachBgTextureByPostfix(m_fieldBg.renderer, questData.dTexture2dList);
			}//end if
		}//end if
		
		if (questData.d_modelType == 43) {
			// Type 43 is scaled by WALK_TIME_RATE and textured again per child, on top of the
			// texturing done above.
			m_fieldModel[0].transform.localScale = new Vector3(WALK_TIME_RATE, WALK_TIME_RATE, WALK_TIME_RATE);
			GameManager.SetModelChildTexture(m_fieldModel[0].transform ,questData.dTexture2dList, questData.dTexNum);
		}
		// These are the vertically stacked fields. The camera is switched to the upper view, and
		// the field is laid out in layers of STAIR_HEIGHT with a background and a middle ground
		// placed above it.
		if (questData.d_modelType == 9 || 
		    questData.d_modelType == 48 || questData.d_modelType == 49 ||
		    questData.d_modelType == 10 || questData.d_modelType == STATE_EVENT_BOSS_CONNECT2 
		    || questData.d_modelType == 35) {
			
			SetUpperCamera ();
			
			// The first copy sits one step below the origin, and the copies made in the loop
			// further down continue upward. With three slots, the Y positions are -STAIR_HEIGHT, 0
			// and STAIR_HEIGHT.
			m_fieldModel [0].transform.position = new Vector3 (0f , - STAIR_HEIGHT, 0f);
			m_fieldBg = (GameObject)Instantiate (Resources.Load ("Models/Quest/FLD_haikei"));
			m_fieldBg.transform.parent = GameManager.GetInstance().transform;
			m_fieldBg.transform.localPosition = new Vector3 (0f, 60f, 135f);
			
			if (questData.d_modelType < 45) {
				m_fieldBg.renderer.material.mainTexture = questData.dTexture2dList [m_fieldModel [0].renderer.materials.Length];
			} else {
				AttachBgTextureByPostfix(m_fieldBg.renderer, questData.dTexture2dList);
			}//end if
			
			if (questData.d_modelType == STATE_EVENT_BOSS_CONNECT2) {
				m_middleGround = (GameObject)Instantiate(Resources.Load("Models/Quest/FLD07_02_DG_stairs_bg"));
			} else if (questData.d_modelType == 48 || questData.d_modelType == 49) {
				m_middleGround = (GameObject)Instantiate(Resources.Load("Models/Quest/FLD34_PhamTreeMiddle"));
			} else {
				m_middleGround = (GameObject)Instantiate(Resources.Load("Models/Quest/FLD07_stairs_bg"));
			}//end if else
			m_middleGround.transform.parent = GameManager.GetInstance().transform;
			m_middleGround.transform.localPosition = new Vector3(0f, 22.8f, 0f);
			if (questData.d_modelType < 45) {
				// The middle-ground texture follows the background texture in the list, at field
				// material count + 1. With three field materials, it is entry 4.
				m_middleGround.renderer.material.mainTexture = questData.dTexture2dList [m_fieldModel [0].renderer.materials.Length + 1] as Texture;
			} else if (questData.d_modelType == 48 || questData.d_modelType == 49) {
				GameManager.SetModelChildTexture(m_middleGround.transform, questData.dTexture2dList, questData.dTexNum);
			} else {
				AttachBgTextureByPostfix(m_middleGround.renderer, questData.dTexture2dList);
			}//end if

			// Slot i is placed at STAIR_HEIGHT * (i - 1), which leaves exactly one layer below the
			// origin, held by slot 0.
			for (int i = 1; i < m_fieldModel.Length; i++) {
				m_fieldModel[i] = (GameObject)Instantiate((Object)m_fieldModel[0]);
				m_fieldModel[i].transform.parent = GameManager.GetInstance().transform;
				m_fieldModel[i].transform.position = new Vector3 (0f, STAIR_HEIGHT * (i - 1), 0f);
			}//end for
		} else if (questData.d_modelType == 33 || questData.d_modelType == 38) {	// ダイナモ回転床
			// フィールド初期位置調整
			m_fieldModel[0].transform.localPosition = new Vector3(0f, -255f, 0f);
			
			Transform camera = GameManager.GetInstance().transform;
			// The loop body runs once, for i = 1. The background panel is moved and scaled inside
			// it, so the panel changes only when that copy is made.
			for (int i = 1; i < 2; i++) {
				m_fieldModel[i] = (GameObject)Instantiate((Object)m_fieldModel[0]);
				m_fieldModel[i].transform.parent = camera;
				m_fieldModel[i].transform.localPosition = new Vector3(0f, -255f, 0f); 
				m_fieldModel[i].transform.localRotation = Quaternion.Euler(60f * i, 0f, 0f);
				
				// 背景パネル調整
				m_fieldBg.transform.localPosition = new Vector3(0f, 26f, 208f);
				m_fieldBg.transform.localScale = new Vector3(1.7f, 2.2f, 1.7f);
			}
		} else {			// それ以外
			// Flat fields repeat along Z. Long, bridge and sky maps space the copies by
			// MODEL_OFFSETZ_LONG; all others use 60 units, so slot 2 sits at Z = 120.
			for (int i = 1; i < m_fieldModel.Length; i++) {
				m_fieldModel[i] = (GameObject)Instantiate((Object)m_fieldModel[0]);
				m_fieldModel[i].transform.parent = GameManager.GetInstance().transform;
				if (m_mapType == MapType.LONG || m_mapType == MapType.ORLANDI_BRIDGE || m_mapType == MapType.SKY) {
					m_fieldModel[i].transform.position = new Vector3(0f, 0f, MODEL_OFFSETZ_LONG * i);
				} else {
					m_fieldModel[i].transform.position = new Vector3(0f, 0f, 60f * i);
				}//end if else
			}//end for
		}//end if else
		
		if (questData.d_modelType == 42 || questData.d_modelType == 43) {
			m_fieldBg = (GameObject)Instantiate (Resources.Load ("Models/Quest/FLD_haikei"));
			m_fieldBg.transform.parent = GameManager.GetInstance().transform;
			// Types 42 and 43 take their background from the last texture entry, dTexNum - 1,
			// rather than from an offset after the materials.
			m_fieldBg.renderer.material.mainTexture = questData.dTexture2dList [questData.dTexNum - 1];
			m_fieldBg.transform.localPosition = new Vector3 (0f, -9f, 210f);
		}//end if
		
		if (questData.d_modelType == 42) {
			// Type 42 also gets a separate middle-ground prefab. It is textured per child only
			// when its root has a renderer.
			m_middleGround = (GameObject)Instantiate (Resources.Load ("Models/Quest/FLD23_SkyIslandObj"));
			m_middleGround.transform.parent = GameManager.GetInstance().transform;
			if (m_middleGround.renderer != null) {
				GameManager.SetModelChildTexture (m_middleGround.transform, questData.dTexture2dList, questData.dTexNum);
			}//end if
		}//end if
		
		// Type 34 uses the moving-blade bridge background and type 39 the stopped-blade one. The
		// layout is the same after that.
		if (questData.d_modelType == 34 || questData.d_modelType == 39) {		// ダイナモ回転床
			if (questData.d_modelType == 34) {
				m_middleGround = (GameObject)Instantiate(Resources.Load("Models/Quest/FLD26_OrlandiBridgeBg"));
			}
			else {
				m_middleGround = (GameObject)Instantiate(Resources.Load("Models/Quest/FLD26_OrlandiBridgeBg_StopWindmillBlade"));
			}
			m_middleGround.transform.parent = GameManager.GetInstance().transform;
			m_middleGround.transform.localPosition = new Vector3(0f, 0f, -155f);
			m_middleGround.transform.localScale = new Vector3(WALK_TIME_RATE, WALK_TIME_RATE, WALK_TIME_RATE);
			// 0 ～ フィールドマテリアル数は、フィールド用のテクスチャ
			// フィールドマテリアル数 ～ 中景マテリアル数＋フィールドマテリアル数は、中景用のテクスチャ
			// 中景マテリアル数＋フィールドマテリアル数以降は、背景用のテクスチャ
			int fieldMaterialsNum = m_fieldModel[0].renderer.materials.Length;
			int middleGroundMaterialsNum = 0;
			int dTexture2dListLength = questData.dTexture2dList.Length;
			Transform middle = m_middleGround.transform.FindChild("FLD26_OrlandiBridgeBack");
			if (middle != null) {
				Material[] materials = middle.renderer.materials;
				middleGroundMaterialsNum = middle.renderer.materials.Length; 
				for (int i = 0; i < middleGroundMaterialsNum; i++) {
					for (int j = 0; j < dTexture2dListLength; j++) {
						if (questData.dTexture2dList[j] != null) {
							// Only the part of the texture name before its first dot is compared.
							// The match uses a contains test on the material name, because
							// instanced material names carry extra text after the base name.
							string texturePath = questData.dTexture2dList[j].name.Split('.')[0];						// テクスチャの名前を"."で区切り、左の部分のみ取得
							// latteで入力されたテクスチャの名前と、マテリアルの名前を比較し、同じ名前であればテクスチャを置き換える
							if (materials[i].name.IndexOf(texturePath) >= 0) {
								materials[i].mainTexture = questData.dTexture2dList[j];
								// The first matching texture wins, and later entries with a
								// similar name are ignored for this material.
								break;
							}
						}
					}
				}
			}
			Transform windmill = m_middleGround.transform.FindChild("FLD26_OrlandiBridgeWindmillblade");
			if (windmill != null) {
				// The blade child has one material, so it gets the first texture whose name part
				// appears in that material's name.
				Material material = windmill.renderer.material;
				for (int j = 0; j < dTexture2dListLength; j++) {
					if (questData.dTexture2dList[j] != null) {
						string texturePath = questData.dTexture2dList[j].name.Split('.')[0];							// テクスチャの名前を"."で区切り、左の部分のみ取得
						// latteで入力されたテクスチャの名前と、マテリアルの名前を比較し、同じ名前であればテクスチャを置き換える
						if (material.name.IndexOf(texturePath) >= 0) {
							material.mainTexture = questData.dTexture2dList[j];
							break;
						}
					}
				}
			}
			
			// Example: with two field materials and three middle-ground materials, the background
			// takes entry 5.
			m_fieldBg.renderer.material.mainTexture = questData.dTexture2dList[fieldMaterialsNum + middleGroundMaterialsNum];
		}
		
		//ポスリオン
		if (questData.d_modelType == 45) {
			// Adds an emitter to up to two effect points on each field copy, passing the copy
			// index and a counter. Trace: copy 0 gets 1 and 2; copy 1 gets 3 and 4, after which
			// the counter reaches 5 and resets to 1; copy 2 gets 1 and 2. The counter therefore
			// passes values 1 to 4, and resets only after a copy pushes it to 4 or more.
			int flag = 1;
			int listLength = m_fieldModel.Length;
			for (int i = 0; i < listLength; i ++) {
				GameObject obj = m_fieldModel [i];
				// Slots never filled by the layout loops are skipped.
				if (obj == null) {
					continue;
				}//end if
				Transform tr = obj.transform.FindChild ("effect_point_01");
				if (tr != null) {
					AceComicCellEmitter effPoint = tr.gameObject.AddComponent<AceComicCellEmitter> ();
					effPoint.Initialize (i, flag++);
				}//end if
				
				tr = obj.transform.FindChild ("effect_point_02");
				if (tr != null) {
					AceComicCellEmitter effPoint = tr.gameObject.AddComponent<AceComicCellEmitter> ();
					effPoint.Initialize (i, flag++);
				}//end if
				
				if (flag >= 4) {
					flag = 1;
				}//end if
			}//end for
		}//end if
		// The 4:3 and 16:9 screen types both get the enlarged and raised background.
		if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_4_3 || Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9) {
			AdjustIphoneAndWideAndroidTablet(questData);
		}//end if
		
		if (m_fieldBg != null && questData.d_modelType == 42) {
			// This runs after the screen adjustment, so type 42 always ends with this scale,
			// including on adjusted screens.
			m_fieldBg.transform.localScale = new Vector3(2.3f, 4.6f, 0f);
		}//end if
		
		// フィールドスキップ設定
		if (questData.fieldSkipFlag) {
			// With field skip set, every object is still built but then hidden. That keeps the
			// later code, which references them, working.
			SetActive_FieldModel(false);
		}//end if
	}//end function

	/// <summary>
	/// Adjusts the iphone and wide android tablet.
	/// </summary>
	/// <param name="questData">Quest data.</param>
	private void AdjustIphoneAndWideAndroidTablet(QuestData questData) {
		// 背景テクスチャの調整
		if (m_fieldBg != null) {
			// The background is doubled in size. It is then raised 12 units unless the map is a
			// rolling one.
			m_fieldBg.transform.localScale = Vector3.one * 2f;
			if (m_mapType != MapType.ROLLING) {
				m_fieldBg.transform.localPosition += Vector3.up * 12f;
			}//end if
			// For type 43, the 12-unit lift is cancelled out, giving a net move of zero. On a
			// rolling map, nothing was lifted, so this step would lower the background by 12.
			if (questData.d_modelType == 43) {
				m_fieldBg.transform.localPosition += Vector3.down * 12f;
			}//end if
		}//end if
		return;
	}//end function
	
	/// <summary>
	/// Attachs the bg texture by postfix.
	/// </summary>
	/// <param name="bgRenderer">Background renderer.</param>
	/// <param name="textureList">Texture list.</param>
	private void AttachBgTextureByPostfix(Renderer bgRenderer, Texture2D[] textureList) {
		// A missing renderer is ignored, which lets callers pass a background object's renderer
		// without checking it first.
		if (bgRenderer == null) {
			return;
		}//end if
		
		// Null texture entries are skipped. Only the first texture whose name contains the suffix
		// is used. If none match, the material keeps its current texture.
		foreach (Texture2D texture2d in textureList) {
			if (texture2d == null) {
				continue;
			}//end if
			// 今は画像のファイル名に "_bg" がついているもの以外は背景に入れない
			if (texture2d.name.Contains(POSTFIX_BG_IMAGE_NAME)) {
				bgRenderer.material.mainTexture = texture2d;
				break;			// とりあえず、背景に入る画像は１枚しか無い想定なので、入れて抜ける
			}//end if
		}//end foreach
	}//end function
	
	/// <summary>
	/// Creates the sun light.
	/// </summary>
	private void CreateSunLight() {
		// The effect is parented to the battle camera so it stays in view. Like every Create*
		// method, it replaces the object held in weatherEffect.
		weatherEffect = (GameObject)Instantiate (Resources.Load ("Models/Quest/Sunlight"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
		weatherEffect.transform.localPosition = new Vector3 (0f, 2.5f, 5f);
	}
	/// <summary>
	/// Creates the rain.
	/// </summary>
	private void CreateRain(){
		weatherEffect = (GameObject)Instantiate (Resources.Load ("Prefabs/Weather/Rain"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}
	/// <summary>
	/// Creates the thunder.
	/// </summary>
	private void CreateThunder(){
		weatherEffect = (GameObject)Instantiate (Resources.Load ("Prefabs/Weather/Thunder"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
		// The chained assignment sets both the default and the current background colours.
		// Presumably this is so that code which later restores the defaults gets back the darker
		// thunder tint and not the original colours.
		GameManager.GetInstance().defaultAddBGColor = 
			GameManager.GetInstance().addBGColor = Color.black;
		GameManager.GetInstance().defaultMulBGColor = 
			GameManager.GetInstance().mulBGColor = Color.gray;
	}
	/// <summary>
	/// Creates the snow.
	/// </summary>
	private void CreateSnow(){
		weatherEffect = (GameObject)Instantiate (Resources.Load ("Prefabs/Weather/Snow")); 
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}
	/// <summary>
	/// Creates the sand storm.
	/// </summary>
	private void CreateSandStorm(){
		weatherEffect = (GameObject)Instantiate (Resources.Load ("Prefabs/Weather/SandStorm")); 
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}
	/// <summary>
	/// Creates the snow small.
	/// </summary>
	private void CreateSnowSmall(){
		weatherEffect = (GameObject)Instantiate (Resources.Load ("Prefabs/Weather/SnowSmall")); 
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}
	/// <summary>
	/// Creates the snow storm.
	/// </summary>
	private void CreateSnowStorm(){
		weatherEffect = (GameObject)Instantiate (Resources.Load ("Prefabs/Weather/SnowStorm"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
		// Like thunder, the snowstorm sets matching default and current background add/multiply
		// colours, so a reset keeps the storm tint.
		GameManager.GetInstance().defaultAddBGColor = 
			GameManager.GetInstance().addBGColor = new Color (0.08235294F, 0.08235294F, 0.08235294F, 1F);
		GameManager.GetInstance().defaultMulBGColor = 
			GameManager.GetInstance().mulBGColor = new Color (0.5294118F, 0.5294118F, 0.5294118F, 1F);
	}
	/// <summary>
	/// Creates the sparks.
	/// </summary>
	private void CreateSparks(){
		weatherEffect = (GameObject)Instantiate (Resources.Load ("Prefabs/Weather/Sparks")); 
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}
	
	/// <summary>
	/// Creates the zero world.
	/// </summary>
	private void CreateZeroWorld(){
		weatherEffect = (GameObject)Instantiate (Resources.Load ("Prefabs/Weather/WorldZero"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}
	/// <summary>
	/// Creates the wind.
	/// </summary>
	private void CreateWind(){
		weatherEffect = (GameObject)Instantiate (Resources.Load ("Prefabs/Weather/WindGround"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}
	private void CreateFireworks(){
		weatherEffect = (GameObject)Instantiate (Resources.Load ("Prefabs/Weather/FireworksField"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}
	private void CreateGhost(){
		weatherEffect = (GameObject)Instantiate (Resources.Load ("Prefabs/Weather/GhostSpirit"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}
	private void CreateBubble(){
		weatherEffect = (GameObject)Instantiate (Resources.Load ("Prefabs/Weather/SeaBubble"));
		weatherEffect.transform.parent = GameManager.GetInstance().BattleCamera.gameObject.transform;
	}
	
	/// <summary>
	/// Updates the pvn.
	/// </summary>
	private void updatePvn() {
		// The step list is read again on every call, and state selects which part of one quiz
		// battle runs.
		QuestStepData questStep = GameManager.GetInstance().GetCurrentQuestStepData();
		
		switch (state) {
		case 0:		// バトル開始
			// An out-of-range currentStep makes state 0 do nothing, so no battle starts once all
			// steps are used up.
			if (0 <= currentStep && currentStep < questStep.questStepList.Count) {
				battleNum = currentStep; 
				PlayersStatus.GetInstance().SetPvnBattleCnt(currentStep);
				PlayersStatus.GetInstance().SetPvnMaxBattleCnt(questStep.questStepList.Count);
				GameManager.PVN_EX_MODE pvnExMode = GameManager.GetInstance().GetPvnExMode();
				// The high-quiz mode prepares its question through the event manager. Other modes
				// use PvnBattleManager only when that instance is valid.
				switch(pvnExMode) {
				case GameManager.PVN_EX_MODE.HIGH_QUIZ:
					EventPvnBattleManager.GetInstance().PrepareNextQuiz();
					break;
				default:
					if (PvnBattleManager.IsValid()) {
						PvnBattleManager.GetInstance().PrepareNextQuiz();
					}//end if
					break;
				}//end switch
				
				// The step data is stored before the enemy list is patched and SetBattle runs,
				// because both of those work from the current step.
				currentQuestStep = (QuestStep)questStep.questStepList[currentStep];
				
				// モンスター情報の補填(Attack強化前が入ってるので、上書きする)
				AttachEnemyDataList(currentQuestStep.battleEnemyData.enemyDataList);
				
				// BGMを再生
				PlayBGM_PVN();
				
				SetBattle();
			}//end if
			break;
		case 2:		// the battle is over: the rivals' answers of this battle counted, then the interim or final result
			if (PvnBattleManager.IsValid()) {
				PvnBattleManager.GetInstance().AddRivalsScore();
			}//end if
			if (EventPvnBattleManager.IsValid()) {
				EventPvnBattleManager.GetInstance().AddRivalsScore();
			}//end if
			// The step counter is advanced before the result is set up. The next state 0 then
			// starts the following battle, or the result flow detects the end.
			currentStep++;
			SetupPvnResult();
			break;
		case 3:
			break;
		case 10:	//バトル終了
			break;
		case 12:	//リザルト画面へ
			// The state is moved to 10 through the result request before the Pvn object is
			// destroyed. The reference is cleared so later code sees that it is gone.
			RequestResultWithChangeState(10);
			Destroy(pvn);
			pvn = null;
			break;
		case 21:	//ボス戦前の演出
			break;
		case 22:	//ボス戦前のボスBGM
			break;
		}//end switch
	}//end function

	/// <summary>
	/// Determines whether this instance is talk the specified type.
	/// </summary>
	/// <returns>true：存在した / false：存在しなかった.</returns>
	/// <param name="type">種類</param>
	private bool IsPvnTalk(QuestData.TalkType type) {
		// Reads the quest that is current at the time of the call. The result is true only when
		// talk data of the given type exists and is not empty.
		QuestData questData = GameManager.GetInstance().GetCurrentQuestData();
		QuestData.TalkData talkData = questData.GetTalkData(type);
		return !QuestData.TalkData.IsNullOrEmpty(talkData);
	}//end function
}//end class
