/*
 * Lists three outcomes for an asset operation: success, timeout or error.
 */
using UnityEngine;

public enum AssetResultCode
{
	Succeeded,
	TimeOut,
	Error
}
