/*
 * Turns this object each frame to face the GameManager battle camera's position, skipping frames
 * where no camera is set.
 */
using UnityEngine;

public class BattleBillBoard : MonoBehaviour
{
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		if (EL_Singleton<GameManager>.GetInstance().BattleCamera != null)
		{
			this.transform.LookAt(EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.position);
		}
	}
}
