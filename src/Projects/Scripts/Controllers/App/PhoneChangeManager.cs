/*
 * Parent flow for account transfer that keeps one child screen at a time in m_SceneObject and
 * moves between screens from the children's completion callbacks. It starts at the menu. The
 * menu's QUIZ and GOOGLE results open the quiz input or a Google input screen, and any other menu
 * result closes the flow with BACK. Each input screen closes the flow with COMPLETE on success and
 * returns to the menu otherwise. Close reports to the handle given to Open once, then destroys
 * itself.
 */
using UnityEngine;
using System;

// ===============================================================================
/*!
	@file	PhoneChangeManager.cs
	@brief	PhoneChangeManager
	@attention	SceneManagerからResultを受け取るためにActionを渡している
*/
// ===============================================================================
public class PhoneChangeManager : MonoBehaviour {
	/** 処理結果 */
	public enum RESULT {
		BACK,								//!< やめる
		COMPLETE,							//!< 完了
	}

	/** シーン状態 */
	public enum SCENE {
		MENU = 0,							//!< メニュー
		INPUT,								//!< 手動設定
		INPUT_GOOGLE,						//!< Google認証
		EXIT,								//!< 終了
	}

	// ===============================================================================

	// シーンオブジェクト
	[SerializeField] UnityEngine.Object	m_PrefabMenu;				//!< メニュー画面
	[SerializeField] UnityEngine.Object	m_PrefabInput;				//!< クイズ認証（入力）
	[SerializeField] UnityEngine.Object	m_PrefabInputGoogle;		//!< Google認証（入力）
	[SerializeField] UnityEngine.Object	m_PrefabInputGoogle_iOS;	//!< Google認証（入力）/ iOSバージョン

	// 各シーンのオブジェクト
	private GameObject					m_SceneObject = null;

	// 完了ハンドル
	private Action<RESULT>				m_OnCompleteHandle = null;

	// ==============================================
	/*!
		初期化
		
		@param	onCompleteHandle	コールバックハンドル
	*/
	// ==============================================
	public void Open( Action<RESULT> onCompleteHandle ) {
		m_OnCompleteHandle = onCompleteHandle;

		ChangeScene( SCENE.MENU );
	}

	// ==============================================
	/*!
		シーン状態の変更
		
		@param	scene	シーン状態
	*/
	// ==============================================
	public void ChangeScene( SCENE scene ) {
		// 前のシーンのオブジェクトを削除
		Destroy( m_SceneObject );
		// Every call tears down the previous screen before building the next, so m_SceneObject
		// never refers to two screens. For EXIT no case matches and it stays null.
		m_SceneObject = null;

		switch( scene ) {
			case SCENE.MENU:
				m_SceneObject = Instantiate( m_PrefabMenu ) as GameObject;
				m_SceneObject.transform.parent        = transform;
				m_SceneObject.transform.localPosition = Vector3.zero;

				m_SceneObject.GetComponent< PhoneChangeMenu >().Open(
					// コールバックハンドル
					delegate( PhoneChangeMenu.RESULT result ) {
						// Runs from inside PhoneChangeMenu.Close, which destroys the menu after
						// this returns; by then the next scene has already been built.
						switch( result ) {
							case PhoneChangeMenu.RESULT.QUIZ:
								// クイズ設定へ
								ChangeScene( SCENE.INPUT );
							break;

							case PhoneChangeMenu.RESULT.GOOGLE:
								// Google設定へ
								ChangeScene( SCENE.INPUT_GOOGLE );
							break;

							default:
								Close( RESULT.BACK );
							break;
						}
					}
				);
			break;

			case SCENE.INPUT:
				m_SceneObject = Instantiate( m_PrefabInput ) as GameObject;
				m_SceneObject.transform.parent        = transform;
				m_SceneObject.transform.localPosition = Vector3.zero;

				m_SceneObject.GetComponent< PhoneChangeInputQuiz >().Open(
					// コールバックハンドル
					delegate( PhoneChangeInputQuiz.RESULT result ) {
						switch( result ) {
							case PhoneChangeInputQuiz.RESULT.COMPLETE:
								// 終了
								Close( RESULT.COMPLETE );
							break;

							default:
								ChangeScene( SCENE.MENU );
							break;
						}
					}
				);
			break;

			case SCENE.INPUT_GOOGLE:
			// The check runs only when Native.GetPurchaseType() returns 1. Otherwise the flag
			// stays false and the platform test alone decides.
			bool amazonDevice = false;	// Amazon 端末かどうかをチェック
			if( Native.GetPurchaseType() == 1 ) {
				try {
					var build = new AndroidJavaClass( "android.os.Build" );
		            // Reads the static android.os.Build.MANUFACTURER string through the Java
		            // bridge.
		            var manufacturer = build.GetStatic<string>( "MANUFACTURER" );   
		            // The match is exact for these two spellings, so "AMAZON", for example, counts
		            // as not Amazon.
		            if( manufacturer == "Amazon" || manufacturer == "amazon" ) {
		            	amazonDevice = true;
		            }
		            else {
		            	amazonDevice = false;
		            }
		        }
				catch( Exception ) {
			    	// If the Java lookup throws, the device is treated as Amazon, which sends it
			    	// to the other prefab below.
			    	amazonDevice = true;
		        }
			}

			// プラットフォームによってオブジェクト振り分け
			if( Application.platform == RuntimePlatform.Android && !amazonDevice ) {	// Android
				m_SceneObject = Instantiate( m_PrefabInputGoogle ) as GameObject;
				m_SceneObject.transform.parent        = transform;
				m_SceneObject.transform.localPosition = Vector3.zero;

				m_SceneObject.GetComponent< PhoneChangeInputGoogle >().Open(
					// コールバックハンドル
					delegate( PhoneChangeInputGoogle.RESULT result ) {
						switch( result ) {
							case PhoneChangeInputGoogle.RESULT.COMPLETE:
								// 終了
								Close( RESULT.COMPLETE );
							break;

							default:
								ChangeScene( SCENE.MENU );
							break;
						}
					}
				);
			}
			else {
				m_SceneObject = Instantiate( m_PrefabInputGoogle_iOS ) as GameObject;
				m_SceneObject.transform.parent        = transform;
				m_SceneObject.transform.localPosition = Vector3.zero;

				m_SceneObject.GetComponent< PhoneChangeInputGoogle_iOS >().Open(
					// コールバックハンドル
					delegate( PhoneChangeInputGoogle_iOS.RESULT result ) {
						switch( result ) {
							case PhoneChangeInputGoogle_iOS.RESULT.COMPLETE:
								// 終了
								Close( RESULT.COMPLETE );
							break;

							default:
								ChangeScene( SCENE.MENU );
							break;
						}
					}
				);
			}
			break;
		}
		
	}

	// ==============================================
	/*!
		クローズ
		
		@param	result	処理結果
	*/
	// ==============================================
	public void Close( RESULT result ) {
		// Destroys the current child screen and builds none before reporting the result.
		ChangeScene( SCENE.EXIT );

		if( m_OnCompleteHandle != null ) {
			m_OnCompleteHandle( result );
			// Cleared so the result reaches the handle at most once.
			m_OnCompleteHandle = null;
		}

		Destroy( gameObject );
	}
}
