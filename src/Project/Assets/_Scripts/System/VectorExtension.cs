/*
 * Adds a Vector3 extension that returns the vector with y set to zero.
 */
using UnityEngine;

public static class VectorExtension
{
	/// <summary>
	/// XZ座標のキャストを返す
	/// </summary>
	public static Vector3 XZ( this Vector3 v )
	{
		var rtn = v;
		// Vector3 is a struct, so this changes only the copy.
		rtn.y = 0;
		return rtn;
	}
}
