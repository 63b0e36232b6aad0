using UnityEngine;

public static class TransformExtension
{
	/// <summary>
	/// Transformを初期化する (Utils.InitTransform)
	/// </summary>
	public static void InitTransform( this Transform trans )
	{
		Utils.InitTransform( trans );
	}
}
