/*
 * Plays a reveal sequence for a single target object. Start builds the world areas, all locked,
 * under BG, creates the event camera, and then zooms and pans onto the object passed to
 * Initialize. After the zoom the target is scaled and a dialog is shown. When the dialog closes, a
 * coroutine switches the target's WorldEventIcon sprite and the camera zooms back to the UI camera
 * position. Missing contexts or a missing target skip straight to OnExitComplete, which also ends
 * the full sequence and calls the delegate from Initialize. Initialize and SetObjectAreaContext
 * have to run before Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldEventNoArea : MonoBehaviour
{
	private const string CLOUD_NAME = "AreaCloud";

	[SerializeField] private GameObject	BG;
	[SerializeField] private GameObject	worldMap;

	private GameObject	event_camera;

	private float	zoom_default;
	private float	zoom_param;
	public float	camera_zoom_rate = 0.5f;
	public float	camera_zoom_in_time = 2.0f;
	public float	camera_zoom_out_time = 1.0f;
	public float	camera_move_time = 1.0f;
	public float	camera_move_delay = 0.5f;

	/// <summary>
	/// Set by Initialize and called from OnExitComplete.
	/// </summary>
	private System.Action	m_onCompleteDelegate = null;
	/// <summary>
	/// The object the camera zooms onto. Its local position is used as an offset from the UI
	/// camera, and ShowEventIcon expects it to carry a WorldEventIcon.
	/// </summary>
	private GameObject		m_targetObj = null;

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
			// Without contexts the sequence is skipped and completion is reported at once, before
			// any camera exists.
			OnExitComplete();
			return;
		}

		int contextCount = m_objectAreaContextList.Count;
		for( int i=0; i<contextCount; ++i )
		{
			// ワールドのエリアオブジェクトを生成
			WorldManager.WorldObjectAreaContext context = m_objectAreaContextList[ i ];
			GameObject areaObject;

			// A missing resource falls back to the default WorldArea prefab; a supplied prefab
			// gets WorldAreaController added.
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
			worldArea.Setup(i, context.data, null);
			worldArea.SetLayer(15);
			// These area objects are not stored; they stay locked on layer 15 behind the target.
			worldArea.UpdateParts(Consts.PROGRESS.LOCKED);
		}

		event_camera = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/World/WorldEventCamera"));
		// Both zoom levels derive from the camera prefab's orthographic size.
		zoom_default = event_camera.GetComponent<Camera>().orthographicSize;
		zoom_param = zoom_default;

		StartEvent();
	}

	void	OnDestroy()
	{
		Object.Destroy(event_camera);
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Initialize( GameObject _target, System.Action _complete )
	{
		m_targetObj = _target;
		m_onCompleteDelegate = _complete;
	}
	
	//その場で背景を変更
	public void SetWorldMapTexture(Texture2D tex)
	{
		if (worldMap == null)
		{
			return;
		}

		// The placeholder is shown again even if no renderer or material exists to take the
		// texture.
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

		// Swaps the placeholder for the loaded background at the same spot. All descendants,
		// inactive ones included, go to layer 15, and children named AreaCloud get RaidAreaCloud.
		worldMap.SetActive(false);
		GameObject worldMapGO = (GameObject)GameObject.Instantiate( _context.resHolder.Resource );
		worldMapGO.transform.parent = BG.transform;
		worldMapGO.transform.localPosition = worldMap.transform.localPosition;

		// ワールドオブジェクトのレイヤーを変更する
		Transform[] _childrenArray = worldMapGO.GetComponentsInChildren<Transform>(true);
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

	private	void StartEvent()
	{
		if( m_targetObj == null )
		{
			// 対象が空だったら終了
			OnExitComplete();
			return;
		}

		// Only the target and its direct children move to layer 15; deeper descendants keep their
		// layer.
		m_targetObj.layer = 15;
		for( int i=0; i<m_targetObj.transform.childCount; ++i )
		{
			m_targetObj.transform.GetChild(i).gameObject.layer = 15;
		}
		m_targetObj.transform.localScale = Vector3.one;

		// iTween calls OnZoomUpdate and OnZoomInComptete by name on this object. The pan goes to
		// the UI camera position plus the target's local position.
		iTween.ValueTo(gameObject, iTween.Hash("from", zoom_param, "to", zoom_default * camera_zoom_rate, "time", camera_zoom_in_time, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnZoomUpdate", "oncomplete", "OnZoomInComptete"));
		iTween.MoveTo(event_camera.gameObject, iTween.Hash("x", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.x + m_targetObj.transform.localPosition.x, "y", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.y + m_targetObj.transform.localPosition.y, "islocal", true, "time", camera_zoom_in_time, "easetype", iTween.EaseType.easeOutQuad));

		SoundManager.GetInstance().PlaySE(SoundManager.SE.ZoomIn, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
	}

	void OnZoomUpdate(float param)
	{
		zoom_param = param;
		event_camera.GetComponent<Camera>().orthographicSize = zoom_param;
	}

	void OnZoomInComptete()
	{
		// The scale tween runs on the target, but oncompletetarget sends OnAppearComplete back to
		// this object.
		iTween.ScaleTo(m_targetObj, iTween.Hash("scale", Vector3.one, "time", 0.5f
			, "easetype", iTween.EaseType.easeOutBack, "oncomplete", "OnAppearComplete", "oncompletetarget", gameObject));

		// SE再生
		SoundManager.GetInstance().PlaySE(SoundManager.SE.NewArea, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
	}

	/// <summary>
	/// 登場演出完了
	/// </summary>
	private void OnAppearComplete()
	{
		// ダイアログ作成
		Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		string message = GameString.GetString("WORLD_EVENT_RAID_OPEN");
		string title = GameString.GetString("WORLD_EVENT_RAID_TITLE");
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, message);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) => {
			// The coroutine is started by its name string, so ShowEventIcon must keep that name.
			StartCoroutine( "ShowEventIcon" );
		});
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
	}

	/// <summary>
	/// イベントアイコンを表示させる
	/// </summary>
	private	IEnumerator ShowEventIcon()
	{
		// Waits 0.2 s before and after the sprite switch, so the exit zoom starts about 0.4 s
		// after the dialog closes.
		yield return new WaitForSeconds( 0.2f );
		m_targetObj.GetComponent<WorldEventIcon>().SetOpenSprite();

		yield return new WaitForSeconds( 0.2f );

		StartExit();
	}

	/// <summary>
	/// 終了開始
	/// </summary>
	private	void StartExit()
	{
		// Unlike the zoom-in, the camera returns to the UI camera's own local position with no
		// target offset.
		iTween.ValueTo(gameObject, iTween.Hash("from", zoom_param, "to", zoom_default, "time", camera_zoom_out_time, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnZoomUpdate", "oncomplete", "OnExitComplete"));
		iTween.MoveTo(event_camera.gameObject, iTween.Hash("x", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.x, "y", EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition.y, "islocal", true, "time", camera_zoom_out_time, "easetype", iTween.EaseType.easeOutQuad));
	}

	/// <summary>
	/// 終了
	/// </summary>
	private	void OnExitComplete()
	{
		if( m_onCompleteDelegate != null )
		{
			m_onCompleteDelegate();
		}
	}
}
