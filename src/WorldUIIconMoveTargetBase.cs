using UnityEngine;

/// <summary>
/// ワールドの移動系アイコン(ふわふわ動くアイコン)の基底.
/// RegisterObject で WorldManager の移動制御に登録し、破棄時に UnregisterObject で解除します.
/// </summary>
public abstract class WorldUIIconMoveTargetBase : MonoBehaviour
{
	protected abstract void RegisterObject();

	protected abstract void UnregisterObject();

	/// <summary>
	/// A subclass that overrides OnDestroy must call base, or the icon stays registered.
	/// </summary>
	protected virtual void OnDestroy()
	{
		UnregisterObject();
	}
}
