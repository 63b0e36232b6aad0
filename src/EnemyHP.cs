/*
 * Holds only a public reference to a parent Transform.
 */
using UnityEngine;

public class EnemyHP : MonoBehaviour {

	// 親
	public Transform parent;
}
