/*
 * Sets the serialized camera's depth from an integer passed by callers.
 */
using UnityEngine;

/// <summary>
/// カメラの深度を設定する（EX2D.smartでは値の設定ができないため）
/// </summary>
public class GalacticBackGround : MonoBehaviour {

	//! カメラ深度を設定するカメラ
	[SerializeField]
	private Camera camera;

	public void SetCameraDepth( int i ) {
		camera.depth = (float)i;
	}
	
}
