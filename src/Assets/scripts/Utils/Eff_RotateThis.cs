using UnityEngine;

/// <summary>
/// エフェクトのオブジェクトを回転させ続ける
/// </summary>
public class Eff_RotateThis : MonoBehaviour
{
	/// <summary>
	/// 1秒あたりの回転量（度）
	/// </summary>
	public Vector3 rotateSpeed = Vector3.zero;

	/// <summary>
	/// 時間スケールを無視して回転するか
	/// </summary>
	public bool isUnscaledTime = false;

	void Update ()
	{
		transform.Rotate( rotateSpeed * ( isUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime ) );
	}
}
