/*
 * Plays a supporter presentation bundle and then destroys itself, so each instance plays once.
 * Awake takes the first child Animator, attaches an inactive AnimationBundleController to it, and
 * picks an effect template from its children. Play clears the skip flag and starts a coroutine.
 * The coroutine plays a sound effect and runs the animation until it reports its end or Skip sets
 * the shared flag. Camera moves, fades, the skip button and effect cloning run only when
 * IsChangeCameraPosForAnim is true. Finally the coroutine calls onEnd and destroys the object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// サポーター演出Bundleのコントローラ.
/// </summary>
public class UnSupporterBundleController : MonoBehaviour
{
	/*---------------------------------------------------------*/
	#region 定数
	
	// 演出移動演出の時間.
	private const float TRANSITION_CAM_SEC = 0.8f;
	
	// 演出移動の黒幕演出の時間.
	private const float TRANSITION_FADE_SEC = 0.7f;

	// UICameraだけ移動させるときの調整座標Y.
	private const float UI_CAMERA_TMP_ADJUST_GLOBAL_POS_Y = 300.0f;
	
	// UICameraを動かす時の値.
	private const float UI_CAMERA_TMP_GLOBAL_POS_X = 2000.0f;
	
	// UICameraを動かすときの値.
	private const float UI_CAMERA_TMP_GLOBAL_POS_Y = 2000.0f;
	
	// アニメーションのルートGameObjectの名前.
	private const string ANIMATOR_ROOT_OBJECT_NAME = "ANIMATOR_ROOT";
	
	// エフェクトのルートGameObjectの名前.
	private const string EFFECT_ROOT_OBJECT_NAME = "EFFECT_ROOT";
	
	// カメラエフェクトのルートGameObjectの名前.
	private const string CAMERA_EFFECT_ROOT_OBJECT_NAME = "CAMERA_EFFECT_ROOT";
	
	#endregion
	

	/*---------------------------------------------------------*/
	#region private変数
	
	private Animator m_animator;
	/// <summary>
	/// Added in Awake and kept inactive until the coroutine starts the animation, then destroyed at
	/// the end of that coroutine.
	/// </summary>
	private AnimationBundleController m_animBundleCtrl;

	/// <summary>
	/// Template object found in Awake; the coroutine places a clone of it in the scene when the
	/// presentation ends, and the template itself is not shown there.
	/// </summary>
	private GameObject m_effectObject = null;
	private GameObject m_camEffectObject = null;

	/// <summary>
	/// Reset by Play and set by Skip; the animation wait loop checks it once per frame.
	/// </summary>
	private bool m_isSkipInput = false;
	private GameObject m_skipUI = null;
	
	/// <summary>
	/// Clones made in the end phase; they are activated only after the cameras are restored.
	/// </summary>
	private GameObject effectInstance  = null;
	private GameObject camEffectInstance = null;
	
	#endregion


	#region MonoBehaviour
	
	/// <summary>
	/// 起動時に行う処理
	/// </summary>
	private void Awake()
	{
		//--------------------------------------------------
		// アニメーション用の変数を初期化.
		Animator[] anims = this.GetComponentsInChildren<Animator>(true);
		// Passing true also searches inactive children; only the first Animator found is used, and
		// its object is deactivated so nothing plays before Play.
		if (anims != null && anims.Length > 0)
		{
			m_animator = anims[0];
			
			m_animBundleCtrl = m_animator.gameObject.AddComponent< AnimationBundleController >();
			m_animBundleCtrl.gameObject.SetActive( false );
		}
		
		//--------------------------------------------------
		// シーンに依存して、カメラの位置を変更する.
		if ( IsChangeCameraPosForAnim() )
		{
			// グローバル座標で変更。エディタ上でワールド座標にて配置すると親のトランスフォームの座標が反映されず、結果的にカメラi位置がずれてしまうため。
			this.gameObject.transform.position = new Vector3( UI_CAMERA_TMP_GLOBAL_POS_X , 0.0f, 0.0f );
			
			// This runs after the world X is set to 2000: if local Y is below -2000, it adds 300,
			// so for example a local Y of -2100 becomes -1800.
			if ( this.gameObject.transform.localPosition.y < -2000 )
			{
				Vector3 localPos = this.gameObject.transform.localPosition;
				this.gameObject.transform.localPosition = new Vector3( localPos.x, localPos.y + UI_CAMERA_TMP_ADJUST_GLOBAL_POS_Y, localPos.z );
			}
		}
		
		//--------------------------------------------------		
		// エフェクトのパレントオブジェクトを探す
		Transform[] effectRoots = this.GetComponentsInChildren<Transform>(true);
		foreach ( Transform obj in effectRoots )
		{
			// Takes the first Transform whose name equals ANIMATOR_ROOT_OBJECT_NAME, and the break
			// below stops the search there.
			if ( m_effectObject == null && obj.name == ANIMATOR_ROOT_OBJECT_NAME )
			{
				m_effectObject = obj.gameObject;
				
				VoteResultEffAudioCtrl m_voteResultEffAudioCtrl = m_effectObject.AddComponent< VoteResultEffAudioCtrl >();
				m_voteResultEffAudioCtrl.AsBattleVoice = true;

			}
			
			if ( m_effectObject != null ) break;
		}
	}
	#endregion
	
	#region public
	
	/// <summary>
	/// バンドル演出の開始処理.
	/// </summary>
	public void Play( System.Action onEnd )
	{
		// Clears a skip left over from an earlier call before the coroutine first reads the flag.
		m_isSkipInput = false;
		
		StartCoroutine( _PlayRoutine( onEnd ) );
	}

	/// <summary>
	/// Only sets the flag; the coroutine sees it in its next check of the animation wait loop, and
	/// a skip made earlier ends that wait at once.
	/// </summary>
	public void Skip()
	{
		m_isSkipInput = true;
	}
	
	/// <summary>
	/// バンドル演出のメイン処理.
	/// </summary>
	/// <param name="onEnd">コールバック関数</param>
	private IEnumerator _PlayRoutine( System.Action onEnd )
	{
		//----------------------
		// 準備
		bool isWait = true;
		// The UI camera position and battle camera rotation are saved here, before any move, so
		// the end phase can restore them.
		GameManager gameMng = EL_Singleton<GameManager>.GetInstance();
		Vector3  uiCamOrgPos = gameMng.UICamera.transform.position;
		Quaternion battleCamOrgRot = gameMng.BattleCamera.gameObject.transform.localRotation;
		
		// Plays on every call, whatever the camera branch returns.
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill, -1,
			false, false, false, OneShotSE.SE_TYPE.NORMAL);
		
		if ( IsChangeCameraPosForAnim() )
		{
			//----------------------
			// フェードアウト
			isWait = true;
			// The fade callback clears isWait; the loop below waits frame by frame for it while
			// the 0.8 s iTween rotation runs alongside the 0.7 s fade.
			EL_Singleton<FaderManager>.GetInstance().FadeOut( FaderManager.TYPE.MASTER, TRANSITION_FADE_SEC, Color.white, () =>
				{
					isWait = false;
				});

			//----------------------
			// カメラの回転処理
			iTween.RotateBy( gameMng.BattleCamera.gameObject, iTween.Hash(
				"x"		, -0.125f,
				"islocal"	, true,
				"time"	, TRANSITION_CAM_SEC,
				"easetype", iTween.EaseType.easeOutQuart
				));
			
			//----------------------
			// 特定のフェードアウトが終了するまで待つ
			while ( isWait ) yield return 0;
			
			//----------------------
			// 黒幕が掛かったら不要なカメラを退避させる
			gameMng.BattleCamera.gameObject.SetActive( false );
			// The cameras are turned off only after the fade fully covers the screen, so the
			// switch cannot be seen.
			gameMng.UICameraDialog.gameObject.SetActive( false );
						
			// UICameraを退避させる
			gameMng.UICamera.transform.position = new Vector3( UI_CAMERA_TMP_GLOBAL_POS_X, UI_CAMERA_TMP_GLOBAL_POS_Y, uiCamOrgPos.z );

			//----------------------
			// スキップ用UIの表示
			_CreateSkipUI( gameMng.UICamera );
		}
		
		//----------------------
		// 演出実行
		if ( m_animBundleCtrl != null )
		{
			// The object is activated first so the animation can run; its end callback clears
			// isWait.
			m_animBundleCtrl.gameObject.SetActive( true );

			isWait = true;
			
			m_animBundleCtrl.Play( () =>
				{
					isWait = false;
				});
			
			// Leaves when the end callback fires or Skip was called; on a skip the animation is
			// not stopped here, and its object is destroyed later.
			while ( isWait && !m_isSkipInput )
			{
				yield return 0;
			}
		}
		
		//--------------------------------------------------
		// 演出終了処理.
		if ( IsChangeCameraPosForAnim() )
		{
			isWait = true;
			// A second 0.5 s fade-out covers the screen while the effect clones are made.
			EL_Singleton<FaderManager>.GetInstance().FadeOut_MasterWithSec( 0.5f, () =>
			{
				isWait = false;
			});
			while ( isWait ) yield return 0;

			// エフェクトの複製
			if ( m_effectObject != null )
			{
				// The clone goes under the BattleField singleton when one exists, otherwise under
				// this object, and its local position is zeroed to the parent's origin.
				effectInstance = (GameObject)Instantiate( m_effectObject );
				
				if ( EL_Singleton<BattleField>.GetInstance() != null )
				{
					effectInstance.transform.parent = EL_Singleton< BattleField >.GetInstance().gameObject.transform;
				}
				else
				{
					effectInstance.transform.parent = this.transform;
				}
				
				effectInstance.transform.localPosition = Vector3.zero;
			}
			if ( m_camEffectObject != null )
			{
				// The camera effect clone follows the battle camera when one exists, otherwise
				// this object.
				camEffectInstance = (GameObject)Instantiate( m_camEffectObject );
				
				if ( EL_Singleton< GameManager >.GetInstance().BattleCamera != null )
				{
					camEffectInstance.transform.parent = EL_Singleton< GameManager >.GetInstance().BattleCamera.gameObject.transform;
				}
				else 
				{
					camEffectInstance.transform.parent = this.transform;
				}
				
				camEffectInstance.transform.localPosition = Vector3.zero;
			}
		}
		
		//--------------------------------------------------
		// 削除
		Destroy( m_animBundleCtrl.gameObject ); // アニメーションコントローラ
		// Does nothing if no skip button was created.
		_DestroySkipUI();	// スキップ用のUI
		
		if ( IsChangeCameraPosForAnim() )
    	{
    		// 各カメラの有効化
			gameMng.BattleCamera.gameObject.SetActive(true);
			// The cameras are re-enabled before the fade-in so the scene is ready when the fade
			// lifts.
			gameMng.UICameraDialog.gameObject.SetActive(true);
			
			// UICameraを元に戻す
			gameMng.UICamera.transform.localPosition = uiCamOrgPos;
			
			// エフェクトの有効化
			if ( effectInstance != null )
			{
				effectInstance.SetActive( true );
			}
			if ( camEffectInstance != null )
			{
				camEffectInstance.SetActive( true );
			}
			
			//----------------------
			// フェードイン
			isWait = true;
			// The fade-in and the rotation back to the saved angles run together; only the fade
			// callback is waited on.
			EL_Singleton<FaderManager>.GetInstance().FadeIn( FaderManager.TYPE.MASTER, TRANSITION_FADE_SEC, Color.white, () =>
			{
				isWait = false;
			});
			
			//----------------------
			// カメラの回転処理
			iTween.RotateTo( gameMng.BattleCamera.gameObject, iTween.Hash(
				"rotation"	, battleCamOrgRot.eulerAngles,
				"islocal"	, true,
				"time"		, TRANSITION_CAM_SEC,
				"easetype"	, iTween.EaseType.easeOutQuart
				));
			
			while ( isWait ) yield return 0;
		}
		
		//----------------------
		// おしまい
		if ( onEnd != null ) onEnd();
		// Destroying this object also removes its children, including any clone parented to it.
		Destroy( this.gameObject );
	}
	
	#endregion
	
	#region private
	
	//--------------------------------------------------
	// スキップ用UIの処理
	
	/// <summary>
	/// ボタンオブジェクトの表示
	/// </summary>
	/// <param name="targetCamera"></param>
	private void _CreateSkipUI( Camera targetCamera )
	{
		//----------------------
		// ローカルポジションの調整
		Vector3 localPos = new Vector3( 180.0f, 376.0f, 100.0f );
		
		//----------------------
		// GameObjectの作成
		m_skipUI = (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/Supporter/SkipButton" ) );
		
		//----------------------
		// ポジションの調整
		Transform trans = m_skipUI.transform;
		// The button's world position is the camera position plus (180, 376, 100); a camera at
		// (2000, 2000, z) puts it at (2180, 2376, z+100).
		Transform camTrans = targetCamera.transform;
		
		trans.parent = this.gameObject.transform;
		trans.position = camTrans.position + localPos;
		
		//----------------------
		// ボタンの処理を設定
		EX2D_Button button = m_skipUI.GetComponent< EX2D_Button >();
		if ( button != null )
		{
			// The button gets this GameObject and a method name as a string, and that string must
			// match _OnPressedSkipUI.
			button.CallBackClass = this.gameObject;
			button.MethodToInvoke = "_OnPressedSkipUI";
		}
	}
	
	/// <summary>
	/// ボタンオブジェクトの破棄
	/// </summary>
	private void _DestroySkipUI()
	{
		if ( m_skipUI != null )
		{
			// The field is cleared after Destroy so a second call does nothing.
			Destroy( m_skipUI );
			m_skipUI = null;
		}
	}
	
	/// <summary>
	/// ボタンが押下された時の処理
	/// </summary>
	/// <param name="button"></param>
	private void _OnPressedSkipUI( EX2D_Button button )
	{		
		Skip();
	}
	
	//--------------------------------------------------
	// シーンの差異についての判定処理
	
	// サポーター演出を置き換えやカメラ移動をしてよいかどうか.
	private bool IsChangeCameraPosForAnim()
	{
		// 各種の基幹Managerを参照
		GameManager gameMng = EL_Singleton<GameManager>.GetInstance();
		
		// Returns false when there is no GameManager.
		if ( gameMng == null ) return false;
		
		// クエストの情報を参照
		QuestStepData nowStepQuestData = gameMng.GetCurrentQuestStepData();
		// Returns false when there is no current quest step.
		if ( nowStepQuestData == null ) return false;
		
		//----------------------
		Consts.EVENT_DUNGEON_PLAY_TYPE evPlayType = nowStepQuestData.eventInfo.eventDungeonPlayType;
		
		// The AI case returns false, and so does the fall-through, so the method returns false on
		// every path.
		switch( evPlayType )
		{
		case Consts.EVENT_DUNGEON_PLAY_TYPE.AI:
			{
				return false;
			}
		}
		
		//----------------------
		return false;
	}
	
	#endregion
}
