/*
 * Moves each configured effect object to one shared local position; a missing or empty array does
 * nothing.
 */
using UnityEngine;

public class TreasureBoxAir : MonoBehaviour {
	[SerializeField]
	private GameObject[] m_effectObjs;

	public void SetEffectObjectsPosition(Vector3 pos){
		if (m_effectObjs == null || m_effectObjs.Length < 1) {
			return;	//設定無し
		}
		
		for (int i = 0; i < m_effectObjs.Length; ++i) {
			m_effectObjs[i].transform.localPosition = pos;
		}
	}
}
