/*
 * Plays the world-map unlock sequence. Start builds one locked area object per context under BG
 * and spawns a separate event camera. It then runs either the gold-dungeon sequence or
 * event_data_list from index 0. Each event zooms and pans the camera onto an area, plays a state
 * animation with an OK dialog, and chains to the next event through iTween and dialog callbacks.
 * After the last step the camera zooms back out and the complete delegate receives
 * current_area_index. SetEventDataList, SetObjectAreaContext and the gold-dungeon setters must run
 * before Start, because Start reads those fields only once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class WorldEvent : MonoBehaviour
{
	/// <summary>
	/// One step of the sequence. state picks the new-area branch or the cleared-area branch.
	/// area_index selects both the AreaData entry and the built area object. area_id is used only
	/// for the new-area dialog text.
	/// </summary>
	public class EventData
	{
		public Consts.PROGRESS state;  
		public int area_index;
		public int area_id;
	}

	private const string CLOUD_NAME = "AreaCloud";
	[SerializeField] private GameObject BG;
	[SerializeField] private GameObject worldMap;

	/// <summary>
	/// Area objects kept in context-list order. StartEvent and the callbacks index this list with
	/// EventData.area_index, so that index has to be below the context count.
	/// </summary>
	private List<GameObject> obj_world_area = new List<GameObject>();

	private GameObject event_camera;
	/// <summary>
	/// Holds EventData items. When the gold-dungeon flag is off it needs at least one entry, since
	/// Start begins at index 0.
	/// </summary>
	private ArrayList event_data_list;
	private int current_event_index;
	private int current_area_index;
	/// <summary>
	/// Orthographic size captured when the camera is created. Zoom-in targets zoom_default *
	/// camera_zoom_rate, e.g. 5 * 0.5 = 2.5, and zoom-out returns to this value. zoom_param tracks
	/// the current size, so each tween starts from where the last one stopped.
	/// </summary>
	private float zoom_default;
	private float zoom_param;
	public float camera_zoom_rate = 0.5f;
	public float camera_zoom_in_time = 2.0f;
	public float camera_zoom_out_time = 1.0f;
	public float camera_move_time = 1.0f;
	public float camera_move_delay = 0.5f;

	public delegate void OnCompleteDelegate(int area_index);
	private OnCompleteDelegate onCompleteDelegate;

	public void SetEventDataList(ArrayList list)
	{
		event_data_list = list;
	}

	// ゴールドダンジョン開放演出用
	private bool isGoldDungeon;
	public bool IsGoldDungeon
	{
		get { return isGoldDungeon; }
		set { isGoldDungeon = value; }
	}
	/// <summary>
	/// When IsGoldDungeon is set, Start builds an extra gold-dungeon area from this data and the
	/// icon and runs only that sequence. The data's x and y also give the camera pan target.
	/// </summary>
	private DataRequestAction.GoldDungeonAreaData goldDungeonData;
	public DataRequestAction.GoldDungeonAreaData GoldDungeonData
	{
		set { goldDungeonData = value; }
	}
	private Texture2D goldDungeonIcon;
	public Texture2D GoldDungeonIcon
	{
		set { goldDungeonIcon = value; }
	}

	private List<WorldManager.WorldObjectAreaContext> m_objectAreaContextList = null;
	/// <summary>
	/// ワールドオブジェクトコンテキストリストのセット
	/// </summary>
	public void SetObjectAreaContext(List<WorldManager.WorldObjectAreaContext> _contextList)
	{
		m_objectAreaContextList = _contextList;
	}

	void	Start()
	{
        // BGM再生
        GameManager manager = EL_Singleton<GameManager>.GetInstance();
        manager.PlayWorldBgm();

		// ワールドオブジェクトの作成
		if( m_objectAreaContextList == null || m_objectAreaContextList.Count <= 0 )
		{
			// With no contexts, no area objects or camera are made and no event or completion
			// callback runs.
			return;
		}

		int contextCount = m_objectAreaContextList.Count;
		for( int i=0; i<contextCount; ++i )
		{
			// ワールドのエリアオブジェクトを生成
			WorldManager.WorldObjectAreaContext context = m_objectAreaContextList[ i ];
			GameObject areaObject;
			
			// A context without a loaded resource falls back to the default WorldArea prefab. A
			// supplied prefab gets WorldAreaController added instead.
			if( context.resHolder == null || context.resHolder.Resource == null )
			{
				areaObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/World/WorldArea"));
			}
			else
			{
				areaObject = (GameObject)GameObject.Instantiate( context.resHolder.Resource );
				areaObject.AddComponent<WorldAreaController>();	// 吹き出し表示制御クラス
			}
			
			areaObject.transform.parent = BG.transform;
			IWorldArea worldArea = areaObject.GetComponent<IWorldArea>();
			// Every area starts locked on layer 15. The index i passed to Setup matches the
			// object's position in obj_world_area.
			worldArea.Setup(i, context.data, null);
			worldArea.SetLayer(15);
			worldArea.UpdateParts(Consts.PROGRESS.LOCKED);
			obj_world_area.Add(areaObject);
		}

		// The event camera is a separate instance, and OnDestroy destroys it.
		event_camera = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/World/WorldEventCamera"));
		zoom_default = event_camera.GetComponent<Camera>().orthographicSize;
		zoom_param = zoom_default;

		// Gold-dungeon mode never reads event_data_list.
		if (isGoldDungeon)
		{
			var goldDungeonAreaResource = Resources.Load("Prefabs/World/WorldGoldDungeonArea");
			var goldDungeonArea = (GameObject)GameObject.Instantiate(goldDungeonAreaResource);
			goldDungeonArea.transform.parent = BG.transform;
			var goldDungeonAreaController = goldDungeonArea.GetComponent<WorldGoldDungeonArea>();
			goldDungeonAreaController.Initialize(goldDungeonData, goldDungeonIcon);
			goldDungeonAreaController.SetLayer(15);

			StartGoldDungeonEvent();
		}
		else
		{
			StartEvent(0);
		}
	}

	void OnDestroy()
	{
		Object.Destroy(event_camera);
	}

	void Update()
	{}

	public void SetCompleteDelegate(OnCompleteDelegate handle)
	{
		onCompleteDelegate = handle;
	}
	
	//その場で背景を変更
	public void SetWorldMapTexture(Texture2D tex)
	{
		if (worldMap == null)
		{
			return;
		}

		// The placeholder map is shown again even when it has no renderer or material; in that
		// case the texture is not applied.
		worldMap.SetActive(true);
		if (worldMap.GetComponent<Renderer>() == null
		 || worldMap.GetComponent<Renderer>().material == null)
		{
			return;
		}
		
		worldMap.GetComponent<Renderer>().material.mainTexture = tex;
	}

	/// <summary>
	/// ワールド背景オブジェクトのセット
	/// </summary>
	public void SetWorldMapContext( WorldManager.WorldObjectBGContext _context )
	{
		if( worldMap == null || _context == null || _context.resHolder == null )
		{
			return;
		}
		
		// The placeholder is hidden, and the loaded background takes its local position under BG.
		worldMap.SetActive(false);
		GameObject worldMapGO = (GameObject)GameObject.Instantiate( _context.resHolder.Resource );
		worldMapGO.transform.parent = BG.transform;
		worldMapGO.transform.localPosition = worldMap.transform.localPosition;

		// ワールドオブジェクトのレイヤーを変更する
		Transform[] _childrenArray = worldMapGO.GetComponentsInChildren<Transform>(true);
		// Passing true to GetComponentsInChildren includes the root and inactive descendants.
		// Every object in the background ends up on layer 15, and any child named AreaCloud gets
		// RaidAreaCloud.
		int childrenCount = _childrenArray.Length;
		for( int i=0; i<childrenCount; ++i )
		{
			Transform _childObject = _childrenArray[ i ];
			_childObject.gameObject.layer = 15;
			
			// 雲用処理
			if( _childObject.name == CLOUD_NAME )
			{
				_childObject.gameObject.AddComponent<RaidAreaCloud>();	// 雲の再生制御クラス
			}
		}
	}
	
	private	void StartEvent(int event_index)
	{
		current_event_index = event_index;
		// The cast assumes the list holds only EventData. area_index indexes both the GameManager
		// area list and obj_world_area.
		EventData event_data = (EventData)event_data_list[current_event_index];

		ArrayList area_ary = GameManager.GetInstance().GetAreaDataList();
		AreaData area = (AreaData)area_ary[event_data.area_index];

		current_area_index = event_data.area_index;

		// The target area stays shown as locked during the zoom; its state change starts in the
		// zoom-in callback.
		obj_world_area[event_data.area_index].GetComponent<IWorldArea>().UpdateParts(Consts.PROGRESS.LOCKED);

		// Zoom and pan share camera_zoom_in_time. iTween calls OnEventCameraZoomUpdate every frame
		// and OnEventCameraZoomInComptete at the end, both by name on this object, so renaming
		// either one breaks the chain. The pan target is the UI camera's local position offset by
		// the area's x and y.
		iTween.ValueTo(gameObject, iTween.Hash("from", zoom_param, "to", zoom_default * camera_zoom_rate, "time", camera_zoom_in_time, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnEventCameraZoomUpdate", "oncomplete", "OnEventCameraZoomInComptete"));
		iTween.MoveTo(event_camera.gameObject, iTween.Hash("x", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.x + area.x, "y", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.y + area.y, "islocal", true, "time", camera_zoom_in_time, "easetype", iTween.EaseType.easeOutQuad));

		SoundManager.GetInstance().PlaySE(SoundManager.SE.ZoomIn, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
	}

	/// <summary>
	/// Per-frame callback shared by all three zoom tweens in this class.
	/// </summary>
	void OnEventCameraZoomUpdate(float param)
	{
		zoom_param = param;
		event_camera.GetComponent<Camera>().orthographicSize = zoom_param;
	}

	void OnEventCameraZoomInComptete()
	{
		EventData event_data = (EventData)event_data_list[current_event_index];

		// NEW plays the area's reveal animation first and then shows the dialog. Any other state
		// shows the dialog first and then plays the JUST_CLEARD animation. Both paths end in
		// OnEvantComplete.
		if(event_data.state == Consts.PROGRESS.NEW)
		{
			obj_world_area[event_data.area_index].GetComponent<IWorldArea>().ChangeStateAnimationStart(Consts.PROGRESS.NEW, OnEvantNewAreaAnimationComplete);

			SoundManager.GetInstance().PlaySE(SoundManager.SE.NewArea, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		}
		else
		{
			Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			// Area text keys come from the zero-padded index; for example, area_index 3 gives
			// AREA_03_0.
			string area_name = GameString.GetString(string.Format("AREA_{0,0:D2}_0", event_data.area_index));
			string message = string.Format(GameString.GetString("WORLD_EVENT_CLEAR"), area_name);
			string title = GameString.GetString("WORLD_EVENT_TITLE");
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, message);
			// The dialog is created from the prefab above and then configured through the
			// DialogManager singleton. Its close callback continues the sequence.
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnEvantOldAreaDialogCloseComplete);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		}
	}

	void OnEvantOldAreaDialogCloseComplete(int result)
	{
		EventData event_data = (EventData)event_data_list[current_event_index];
		obj_world_area[event_data.area_index].GetComponent<IWorldArea>().ChangeStateAnimationStart(Consts.PROGRESS.JUST_CLEARD, OnEvantComplete);
	}

	void OnEvantNewAreaAnimationComplete()
	{
		EventData event_data = (EventData)event_data_list[current_event_index];
		
		Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		
		// The message names the area before this one; for example, area_id 5 looks up AREA_04_0.
		string prev_area_name = GameString.GetString(string.Format("AREA_{0,0:D2}_0", event_data.area_id - 1));
		string message = string.Format(GameString.GetString("WORLD_EVENT_NEW"),prev_area_name);
		string title = GameString.GetString("WORLD_EVENT_TITLE");
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, message);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result)=>{
			OnEvantComplete();
		});
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
	}

	void OnEvantComplete()
	{
		// Advances one EventData at a time. After the last entry, for example index 2 of 3
		// entries, the exit zoom starts instead.
		if(current_event_index + 1 < event_data_list.Count)
		{
			StartEvent(current_event_index + 1);
		}
		else
		{
			StartExit();
		}
	}

	private	void StartExit()
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", zoom_param, "to", zoom_default, "time", camera_zoom_out_time, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnEventCameraZoomUpdate", "oncomplete", "OnExitComptete"));
		// The camera returns to the position WorldMenu gives for the last event's area.
		Vector3 area_pos = WorldMenu.GetWorldEventPosition(current_area_index);
		iTween.MoveTo(event_camera.gameObject, iTween.Hash("x", area_pos.x, "y", area_pos.y, "islocal", true, "time", camera_zoom_out_time, "easetype", iTween.EaseType.easeOutQuad));
	}
	
	void	OnExitComptete()
	{
		if(onCompleteDelegate != null){ onCompleteDelegate(current_area_index); }
	}


	#region gold dungeon exec

	private void StartGoldDungeonEvent()
	{
		// Same zoom as StartEvent, but the pan target comes from goldDungeonData, and completion
		// goes to the gold-dungeon dialog.
		iTween.ValueTo(gameObject, iTween.Hash("from", zoom_param, "to", zoom_default * camera_zoom_rate, "time", camera_zoom_in_time, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnEventCameraZoomUpdate", "oncomplete", "OnGoldDungeonEventCameraZoomInComptete"));
		iTween.MoveTo(event_camera.gameObject, iTween.Hash("x", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.x + goldDungeonData.x, "y", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.y + goldDungeonData.y, "islocal", true, "time", camera_zoom_in_time, "easetype", iTween.EaseType.easeOutQuad));

		SoundManager.GetInstance().PlaySE(SoundManager.SE.ZoomIn, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
	}

	private void OnGoldDungeonEventCameraZoomInComptete()
	{
		Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		var message = GameString.GetString("AREA_GOLD_DUNGEON");
		var title = GameString.GetString("WORLD_EVENT_TITLE");
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, message);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => { StartGoldDungeonExit(); });
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
	}

	private void StartGoldDungeonExit()
	{
		var currentAreaIndex = 0;
		ArrayList areaList = EL_Singleton<GameManager>.GetInstance().GetAreaDataList();
		// Finds the last index before the first area whose state is 0. For example, states 2,1,0,0
		// give 1. If the list is null or the first area already has state 0, the index stays 0.
		if (areaList != null)
		{
			// 現在のエリアは、最大まで開いてるエリアだと仮定する
			for (int i = 0; i < areaList.Count; i++)
			{
				AreaData area = (AreaData)areaList[i];
				if (area.state == 0)
				{
					break;
				}
				currentAreaIndex = i;
			}
		}

		// The zoom-out reuses OnExitComptete, so the complete delegate fires at the end of this
		// path too.
		iTween.ValueTo(gameObject, iTween.Hash("from", zoom_param, "to", zoom_default, "time", camera_zoom_out_time, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnEventCameraZoomUpdate", "oncomplete", "OnExitComptete"));
		var worldEventPosition = WorldMenu.GetWorldEventPosition(currentAreaIndex);
		iTween.MoveTo(event_camera.gameObject, iTween.Hash("x", worldEventPosition.x, "y", worldEventPosition.y, "islocal", true, "time", camera_zoom_out_time, "easetype", iTween.EaseType.easeOutQuad));
	}
	#endregion
}
