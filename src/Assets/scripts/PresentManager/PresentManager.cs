/*
 * Runs the present screen as a singleton. Initialize shows either the normal or the "new" top
 * frame, depending on the player's new-present-box flag. Init asks for the MENU scene and plays
 * the last area BGM. The scene change itself happens in the next Update. Update destroys the
 * current scene object and creates the PresentMenu prefab under this object.
 */
using UnityEngine;

public class PresentManager : EL_Singleton<PresentManager>
{	
	//-------------------------------------------------------
	// 定数・COMMON
	//-------------------------------------------------------
	public enum STATE
	{
		MAIN,
	}

	public enum SCENE
	{
		NONE = 0,
		MENU,
	}

	private STATE	state;
	private SCENE	next_scene;
	private GameObject	scene_object;
	
	
	//-------------------------------------------------------
	// セレクター SERIAL
	//-------------------------------------------------------

	[SerializeField]
	private GameObject	m_frameTop;	
	
	[SerializeField]
	private GameObject	m_frameBottom;	

	[SerializeField]
	private GameObject	m_newFrameTop;	
	
    //-------------------------------------------------------
	
	protected override void Initialize()
	{
		// Exactly one of the two top frames is left active.
		if (EL_Singleton<PlayersStatus>.GetInstance().IsNewPresentBox)
		{
			m_frameTop.SetActive(false);
			m_newFrameTop.SetActive(true);
		}
		else
		{
			m_frameTop.SetActive(true);
			m_newFrameTop.SetActive(false);
		}
	}

	public void Init()
	{		
		ChangeScene(SCENE.MENU);
		
		GameManager.GetInstance().PlayLastAreaBgm();
	}
	

	void Update()
	{		
		switch (next_scene) {
		default:
			break;

		case SCENE.MENU:
			// next_scene is cleared before loading, so each request builds the menu only once.
			next_scene = SCENE.NONE;
			Destroy(scene_object);
			scene_object = (GameObject)Instantiate(Resources.Load("Prefabs/Present/PresentMenu"));
			scene_object.gameObject.transform.parent		= this.gameObject.transform;
			scene_object.transform.localPosition			= Vector3.zero;
			break;
		}
	}
	

	public	void	ChangeScene(SCENE scene)
	{
		// Only records the request. Update carries it out later.
		next_scene = scene;
	}
}
