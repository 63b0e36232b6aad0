/*
 * Each frame, copies the battle camera's pitch and yaw onto this object but forces roll to zero,
 * so it turns with the camera without tilting sideways.
 */
using UnityEngine;


public class BattleCameraRotateXY : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		Vector3 eulerAngles = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation.eulerAngles;
		gameObject.transform.rotation = Quaternion.Euler(eulerAngles.x, eulerAngles.y, 0f);
	}
}
