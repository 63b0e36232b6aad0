/*
 * Builds the battle map for a raid quiz battle and swaps its fields. Initialize loads a map asset
 * from GameManager's battle-map resource holder, or from Resources when there is no holder, and
 * instantiates it under this object. It then reads config flags through an added ABPController. A
 * map that has a RaidBattleMapSet contributes its first field prefab; otherwise the whole map
 * becomes the single field. SetUpRaidMapModelByModelData textures that field, attaches a
 * RaidBattleField and pushes the camera offset, and ChangeBattleField reruns it for another index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RaidMapManager : MonoBehaviour
{
	/// <summary>
	/// Stays null when the loaded map has no RaidBattleMapSet, which makes IsValidIndex false,
	/// ChangeBattleField a no-op and both offset getters return zero.
	/// </summary>
	private RaidBattleMapSet m_FieldData = null;
	private int				 m_CurrentIndex = 0;
	private RaidBattleField  m_CurrentBattleField = null;

	private ABPController m_abpController = null;
    private readonly Vector3 TREASUREBOX_DEFAULT_SCALE = new Vector3( 2.0f, 2.0f, 2.0f );
    private const float MIN_PARTICLE_SCALE = 0.5f;

	/// <summary>
	/// Filled once in GetAssetBundleParam and read through GetFlagFromFlagList.
	/// </summary>
	private Dictionary<string, bool> m_assetBundleParamFlagList = new Dictionary<string, bool>();

	private TreasureBoxManager.TREASURE_TYPE		m_treasureType = TreasureBoxManager.TREASURE_TYPE.BOX;

	public int CurrentIndex
	{
		// Index of current BattleField.
		get{
			return m_CurrentIndex;
		}
	}
	
	public RaidBattleField CurrentBattleField
	{
		// Current instantited BattleField gameObject.
		get{
			return m_CurrentBattleField;
		}
	}

	private ABPController ABPCtrl
	{
		get{
			return m_abpController;
		}
	}

	/// <summary>
	/// A null, empty or missing key reads as false, so an unset config never turns a feature on.
	/// </summary>
	private bool GetFlagFromFlagList(string _key)
	{
		if(string.IsNullOrEmpty(_key)){ return false; }

		bool returnFlag = false;
		m_assetBundleParamFlagList.TryGetValue(_key, out returnFlag);

		return returnFlag;
	}

	
	public bool IsOverWriteTreasureBoxScale
	{
		get{
			return GetFlagFromFlagList(ABPUtils.ABMAP_CONFIG_TREASUREBOX_OVERWRITE_SCALE);
		}
	}
	
	public TreasureBoxManager.TREASURE_TYPE TreasureType
	{
		get{
			return m_treasureType;
		}
	}

	
	public void Initialize( QuestData _data )
	{
		UnityEngine.Object obj = null;
		if( obj == null )
		{
			GameManager gm = EL_Singleton<GameManager>.GetInstance();
			ResourceHolder resourceHolder = gm.ResourceHolderBattleMap;
			if( resourceHolder != null )
			{
				obj = resourceHolder.Resource;
			}
			else
			{
				obj = Resources.Load( "Models/Battle/DF_BTL01_GrassCastle" );
			}
		}

		if( obj == null )
		{
			return;	
		}

		GameObject map_Obj = UnityEngine.Object.Instantiate( obj ) as GameObject;
		if( map_Obj == null )
		{
			return;
		}

        //set relative parent;
        map_Obj.transform.SetParent(transform, false);

		//set data from config parameter
		GetAssetBundleParam(map_Obj);

		// map(field) setup
		m_FieldData = map_Obj.GetComponent<RaidBattleMapSet>();
		// Without a map set, the instantiated root itself becomes the field, with zero field and
		// camera offsets.
		if( m_FieldData == null )
		{
			SetUpRaidMapModelByModelData( map_Obj, _data.bTexture2dList, _data.bTexNum, _data.b_modelType, Vector3.zero, Vector3.zero );
			return;
		}

		if( !m_FieldData.IsValid() ){ return; }

		// Initialization always starts from the first field in the set; the prefab is instantiated
		// unparented and later reparented by the setup method.
		m_CurrentIndex = 0;
		UnityEngine.Object prefab = m_FieldData.BattleFields[ m_CurrentIndex ];
        GameObject field_Obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
		if( field_Obj == null ){ return; }

		Vector3 field_Offset = m_FieldData.FieldOffset[ m_CurrentIndex ];
		Vector3 cam_Offset = m_FieldData.CameraOffset[ m_CurrentIndex ];

		SetUpRaidMapModelByModelData( field_Obj, _data.bTexture2dList, _data.bTexNum, _data.b_modelType, field_Offset, cam_Offset );
	}

	/// <summary>
	/// assetBundle parameter setting
	/// </summary>
	/// <param name="rootobj"></param>
	private void GetAssetBundleParam(GameObject rootobj)
	{
		// Dictionary.Add throws when the key is already present, so this runs once per manager, as
		// Initialize does.
		m_abpController = gameObject.AddComponent<ABPController>();
		ABPCtrl.Initialize();

		//treasurebox
		m_assetBundleParamFlagList.Add( ABPUtils.ABMAP_CONFIG_TREASUREBOX_OVERWRITE_SCALE,
		                               ABPCtrl.GetBool( rootobj, ABPUtils.ABMAP_CONFIG_TREASUREBOX_OVERWRITE_SCALE, false ) );
		// When the key is absent the default 1 is cast to the treasure type enum.
		m_treasureType = (TreasureBoxManager.TREASURE_TYPE)ABPCtrl.GetInt( rootobj, ABPUtils.ABMAP_CONFIG_TREASUREBOX_TYPE, 1 );

	}

	private void SetUpRaidMapModelByModelData( GameObject fieldModel, Texture2D[] textureList, int numTex, int targetModelType, Vector3 offsetPosition, Vector3 cameraOffset )
	{
		if( textureList != null )
		{		
			// Lower model types texture only the root Renderer's materials, by index.
			if( targetModelType >= 45 )
			{		// 旧マップとの互換処理
				GameManager.SetModelChildTexture( fieldModel.transform, textureList, numTex );
			}
			else	
			{
                Renderer render = fieldModel.GetComponent<Renderer>();
                if( render != null && render.materials != null )
                {
                    // Only as many materials as all three counts allow get a texture: with 4
                    // materials, 3 textures and numTex 2, the first 2 are set. A null texture is
                    // skipped, but the indices stay aligned.
                    int size = Mathf.Min( render.materials.Length, textureList.Length, numTex );
					for( int i = 0; i < size; ++i )
					{
						if( textureList[i] == null ){ continue; }
						render.materials[i].mainTexture = textureList[i];
						render.materials[i].mainTexture.anisoLevel = 3;
					}
				}
			}
		}

        Vector3 transOffset = Vector3.zero;
        // Reads the current quest from GameManager rather than a passed argument, so
        // ChangeBattleField and Initialize share this rule.
        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        // Quests with raidEffectVersion up to 201 get the field lowered by 0.94 units through
        // transOffset.
        if (questData != null && questData.raidEffectVersion <= 201)
        {
            transOffset.y = -0.94f;
        }

        //setUp
        m_CurrentBattleField = fieldModel.AddComponent<RaidBattleField>();
        m_CurrentBattleField.Initialize(transform,transOffset, offsetPosition);
        m_CurrentBattleField.transform.SetParent(transform, false);

		if( EL_Singleton<QuizManager>.IsValid() )
		{
			CameraController camera = EL_Singleton<QuizManager>.I.GetRaidCameraController();
			camera.SetFixedOffset( cameraOffset );
		}
	}


	// ----------------------------------------

	public bool IsValidIndex( int index )
	{
		// False for single-model maps, since they never fill m_FieldData.
		if( m_FieldData == null ){ return false; }
		if( m_FieldData.BattleFields.Length <= index ){ return false; }
		return true;
	}

	/// <summary>
	/// Change BattleField index at Quiz 
	/// </summary>
	/// <param name="index"></param>
	public void ChangeBattleField( int index )
	{
		// マップ仕様と切り替えIndexの確認
		if( m_FieldData == null ){ return; }
		if( index < 0 ){ return; }
		// Asking for the index already shown does nothing, so the field is not rebuilt.
		if( m_CurrentIndex == index ){ return; }
		
		// クエストgwデータの取得
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if( gm == null ){ return; }
		QuestData questData = gm.GetCurrentQuestData();
		if( questData == null ){ return; }
		
		// 現在のBattleFieldの破棄
		GameObject.Destroy( m_CurrentBattleField.gameObject );
		
		m_CurrentIndex = index;
		UnityEngine.Object prefab = m_FieldData.BattleFields[ m_CurrentIndex ];
		GameObject baseBattleFieldObj = UnityEngine.Object.Instantiate( prefab ) as GameObject;
		if( baseBattleFieldObj == null ){ return; }

		Vector3 fieldOffset  = m_FieldData.FieldOffset[ m_CurrentIndex ];
		Vector3 cameraOffset = m_FieldData.CameraOffset[ m_CurrentIndex ];

		// Field毎のデータに変更
		SetUpRaidMapModelByModelData( baseBattleFieldObj
		                             , questData.bTexture2dList
		                             , questData.bTexNum
		                             , questData.b_modelType
		                             , fieldOffset
		                             , cameraOffset );

		// カラー情報の更新
		if( EL_Singleton<QuizManager>.IsValid() )
		{
			// Runs after the new field exists, so raid members and enemies take their colours and
			// transforms from it.
			EL_Singleton<QuizManager>.I.SetRaidMemberColor();
			EL_Singleton<QuizManager>.I.SetRaidMemberRootTransform();
		}
		if( EL_Singleton<EnemyManager>.IsValid() )
		{
			foreach( Enemy enemy in EL_Singleton<EnemyManager>.I.GetRaidEnemys() )
			{
		    	enemy.RaidEnemyCtrl.ReSetupTransform();
			}
		}
	}

	/// <summary>
	/// get current map model offset position
	/// </summary>
	/// <returns></returns>
	public Vector3 GetCurrentMapOffset()
	{
		if( m_FieldData == null ){ return Vector3.zero; }
		return m_FieldData.FieldOffset[ CurrentIndex ];
	}

	/// <summary>
	/// get current map model camera offset
	/// </summary>
	/// <returns></returns>
	public Vector3 GetCurrentCameraOffset()
	{
		if( m_FieldData == null ){ return Vector3.zero; }
		return m_FieldData.CameraOffset[ CurrentIndex ];
	}


	/// <summary>
	/// for Raid Treasure Box Adjust
	/// </summary>
	public void AdjustRaidTreasureBoxScale(Transform parent, GameObject target, GameObject airobj)
	{
		Transform tagT = target.transform;

		// With the overwrite flag, the box copies its parent's scale. modifyRatio is the mean
		// per-axis ratio to the default scale of 2: a parent of (1,1,1) gives 0.5, and
		// (0.6,0.6,0.6) gives 0.3.
		if(IsOverWriteTreasureBoxScale){
			bool isAir = TreasureType == TreasureBoxManager.TREASURE_TYPE.AIR;
			// An air type with no air object is treated as a box, so particle scaling then applies
			// to target.
			if(isAir && airobj == null){ isAir = false; }	//air type but treasurebox is null -> turned off air.

			tagT.localScale = parent.localScale;
			float modifyRatio = 
				(parent.localScale.x / TREASUREBOX_DEFAULT_SCALE.x +
				 parent.localScale.y / TREASUREBOX_DEFAULT_SCALE.y +
				 parent.localScale.z / TREASUREBOX_DEFAULT_SCALE.z) / 3.0f;

            //decrement Particle Scale
            SetParticleSizeRatio(isAir ? airobj : target, modifyRatio);

            //上下運動
            if (0 < modifyRatio && modifyRatio < MIN_PARTICLE_SCALE)
            {
                if (isAir)
                {
                    Vector3 effectoffsetpos = Vector3.up * CalcScaledParticlePosY(modifyRatio);
                    foreach(TreasureBoxAir tba in airobj.GetComponentsInChildren<TreasureBoxAir>(true))
                    {
                        tba.SetEffectObjectsPosition(effectoffsetpos);
                    }
                }
            }

		}else{
			// Without the flag the box ignores its parent and uses the fixed default scale.
			tagT.localScale = TREASUREBOX_DEFAULT_SCALE;
		}
	}

    /// <summary>
    /// decrement particle scale
    /// </summary>
    /// <param name="_obj"></param>
    /// <param name="_ratio"></param>
    private void SetParticleSizeRatio(GameObject _obj, float _ratio)
    {
        if (_obj == null) { return; }

        // The ratio is clamped to at least 0.5, so particles shrink at most by half: ratio 0.3
        // still scales by 0.5.
        float ratio = _ratio < MIN_PARTICLE_SCALE ? MIN_PARTICLE_SCALE : _ratio;
        ParticleSystem[] pss = _obj.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < pss.Length; i++)
        {
            // Multiplies the current start size, so calling this twice on the same object shrinks
            // its particles twice.
            pss[i].startSize = pss[i].startSize * ratio;
        }
    }

    /// <summary>
    /// particle pos Y quadratic curve expression
    /// </summary>
    /// <param name="_x"></param>
    /// <returns></returns>
    private float CalcScaledParticlePosY(float _x)
    {
        // Quadratic in the scale ratio. At 0.3 it gives 0.321 − 1.521 + 1.79 ≈ 0.59.
        return 3.571f * _x * _x + -5.071f * _x + 1.79f;
    }
}
