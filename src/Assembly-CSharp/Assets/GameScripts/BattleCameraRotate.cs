/*
 * Each frame, copies the battle camera's full rotation onto this object, keeping them aligned.
 */
using UnityEngine;


public class BattleCameraRotate : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		gameObject.transform.rotation = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.rotation;
	}
}
