/*
 * Runs the picture book as a small state machine around one instantiated scene prefab. Init fills
 * the scene table, choosing between two card-list prefabs by a player status flag, boots that
 * scene and starts its preload. Update then waits until the scene reports it has finished loading,
 * fades in, and switches to RUN. changeScene instead makes the next Update fade out, swap the
 * instance and preload again. Init must run before Update reaches a scene state, since bootScene
 * is what sets m_sceneClass.
 */
using UnityEngine;

/*
	図鑑マネージャ
*/
public class PictBookManager :EL_Singleton<PictBookManager>
{
	public enum SCENE
	{
		NONE = 0,
		CARD_LIST,		// カード一覧
        MAX,
	}

    private enum STATE
    {
		IDLE=0,				// 待機
		RUN,
		CHANGE_SCENE,		// Scene遷移中
        CHANGE_SCENE_EXEC,
    };	

	[SerializeField]
	private Object m_cardListPrefab;
	[SerializeField]
	private Object m_newCardListPrefab;

	// メンバ変数
	private Object[] m_sceneTable = null;			// シーン管理テーブル
	private SCENE m_curScene;						// 現在のシーン
	private SCENE m_nextScene;						// 遷移先のシーン
	private GameObject m_sceneObj;					// 現在のシーンオブジェクト
	private IPictBookScene m_sceneClass = null;		// シーン上のClassアクセス用
	private STATE m_state;							// 状態管理

	public event System.Action OnReturn;

	public GameObject Debug_getSceneObj()
	{
		return m_sceneObj;
	}

	public bool isRunning()
	{
		return ( m_state == STATE.RUN );
	}

	protected override void Initialize()
	{
	}

	public void Init()
	{
        m_sceneTable = new Object[(int)SCENE.MAX];
		m_sceneTable[(int)SCENE.NONE] = null;
		if( EL_Singleton<PlayersStatus>.GetInstance().crdCllctn2ApiFlg == false )
		{
			m_sceneTable[(int)SCENE.CARD_LIST] = m_cardListPrefab;
		}else{
			m_sceneTable[(int)SCENE.CARD_LIST] = m_newCardListPrefab;
		}

		// Set before booting so the next Update goes straight to waiting for the load and fading
		// in, skipping the fade-out that a later scene change needs.
		m_state = STATE.CHANGE_SCENE_EXEC;
		bootScene(SCENE.CARD_LIST);
		m_sceneClass.preLoad();
	}

	/*
		シーン変更をリクエスト
		@param		nextScene	遷移先シーン
	*/
	private void changeScene(SCENE nextScene)
	{
		m_state = STATE.CHANGE_SCENE;
		m_nextScene = nextScene;
	}

	/*
		フレームワーク
	*/
	public void Update()
	{
		switch( m_state )
		{
		case STATE.CHANGE_SCENE:
			// Advanced right away so later Update calls do not start the fade-out again while it
			// is still running.
			m_state = STATE.CHANGE_SCENE_EXEC;
			// フェードアウト開始
			FaderManager.GetInstance().FadeOut_Master(
				delegate() {
					bootScene( m_nextScene );
					m_sceneClass.preLoad();
				}
			);
			break;
		case STATE.CHANGE_SCENE_EXEC:
			// Update keeps returning here until the scene reports it has finished loading; only
			// then does the fade-in start.
			if( m_sceneClass.isLoading() == true )
				break;
			// フェードイン開始
			FaderManager.GetInstance().FadeIn_Master(
				delegate() {
					m_sceneClass.onFadeInComplete();
					m_state = STATE.RUN;
				}
			);
			break;
		}
	}

	/*
		シーン起動
		@param		scene変更先
	*/
	private void bootScene(SCENE scene)
	{
		// A scene with no prefab, such as NONE, leaves the current object, script and m_curScene
		// unchanged.
		if( m_sceneTable[(int)scene] == null ) {
			return;
		}

		// The previous scene object is destroyed before its replacement is created, so only one
		// scene sits under this manager.
		Object.Destroy( m_sceneObj );
		m_sceneObj = Object.Instantiate( m_sceneTable[(int)scene] ) as GameObject;
		m_sceneObj.transform.parent = this.gameObject.transform;
		m_sceneObj.transform.localPosition = new Vector3( 0.0f,0.0f,-1.0f );
		m_sceneObj.transform.localScale = new Vector3( 1.0f,1.0f,1.0f );
		// 制御用のスクリプトを取得
		m_sceneClass = m_sceneObj.GetComponent<IPictBookScene>();
		m_sceneClass.initialize();
		m_curScene = scene;
	}

	private void OnBackButton (EX2D_Button button)
	{
		// 戻る処理実行
		if( m_sceneClass.onBackButtonPressed() == false )
			return;
		// The button is disabled only after the scene accepts the back press.
		button.ButtonEnable = false;
		// An OnReturn subscriber takes precedence; the card main scene change happens only when
		// none is attached.
		if( OnReturn != null )
		{
			OnReturn();
			return;
		}
		GameManager.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
	}
};
