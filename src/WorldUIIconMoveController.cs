using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ワールドの移動系アイコンの移動制御 (Prefabs/World/WorldUIIconMoveController).
/// 登録されたアイコンを、登録時の位置を中心に揃って上下にふわふわ動かします.
/// </summary>
public class WorldUIIconMoveController : MonoBehaviour
{
	// 上下の振れ幅
	[SerializeField] private float m_amplitude = 4.0f;
	// 1往復の時間(秒)
	[SerializeField] private float m_cycleTime = 2.0f;

	/// <summary>
	/// Maps each target to the position it had when registered, and offsets are always applied to
	/// that base, so positions never drift.
	/// </summary>
	private Dictionary<Transform, Vector3> m_targets = new Dictionary<Transform, Vector3>();
	private float m_time = 0.0f;

	/// <summary>
	/// アイコンを登録します. 登録済み・nullの時は false.
	/// </summary>
	public bool RegisterTarget(Transform target)
	{
		if (target == null || m_targets.ContainsKey(target)) {
			return false;
		}
		m_targets.Add(target, target.localPosition);
		return true;
	}

	/// <summary>
	/// アイコンの登録を解除し、登録時の位置に戻します. 未登録の時は false.
	/// </summary>
	public bool UnregisterTarget(Transform target)
	{
		Vector3 basePos;
		if (target == null || !m_targets.TryGetValue(target, out basePos)) {
			return false;
		}
		m_targets.Remove(target);
		target.localPosition = basePos;
		return true;
	}

	void Update()
	{
		m_time += Time.deltaTime;
		// With a cycle of 2 s and an amplitude of 4, the offset is +4 at t = 0.5, 0 at t = 1.0 and
		// -4 at t = 1.5; all targets share one phase, and m_cycleTime must not be 0.
		float offset = Mathf.Sin(m_time * Mathf.PI * 2.0f / m_cycleTime) * m_amplitude;

		List<Transform> removed = null;
		foreach (KeyValuePair<Transform, Vector3> pair in m_targets) {
			// A destroyed Transform compares equal to null, and removal is deferred because the
			// dictionary cannot change during the foreach.
			if (pair.Key == null) {
				if (removed == null) {
					removed = new List<Transform>();
				}
				removed.Add(pair.Key);
				continue;
			}
			pair.Key.localPosition = pair.Value + new Vector3(0.0f, offset, 0.0f);
		}
		if (removed != null) {
			foreach (Transform t in removed) {
				m_targets.Remove(t);
			}
		}
	}
}
