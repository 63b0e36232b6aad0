using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ブラー(残像)演出の指定: 追う locator と時間.
/// </summary>
public class BlurEffectData
{
	//!< 追う対象.
	public Transform target;
	//!< 残像1枚の間隔(秒).
	public float revision;
	//!< 1: 向きに合わせて位置をずらす.
	public int useDirPosition;
	//!< 向きを求めるのに使うフレーム数.
	public int requireDirectionFrame;
	//!< 対象が止まってから消えるまでのフレーム数.
	public int autoDeleteStopFrame;
	//!< 自動で消えるまでのフレーム数.
	public int autoDeleteFrame;

	public BlurEffectData(Transform target, float revision, int useDirPosition, int requireDirectionFrame, int autoDeleteStopFrame, int autoDeleteFrame)
	{
		this.target = target;
		this.revision = revision;
		this.useDirPosition = useDirPosition;
		this.requireDirectionFrame = requireDirectionFrame;
		this.autoDeleteStopFrame = autoDeleteStopFrame;
		this.autoDeleteFrame = autoDeleteFrame;
	}
}

/// <summary>
/// ブラー(残像)演出: 対象の通った位置を残像として覚え, 時間で消える.
/// </summary>
public class QuizBlurEffect : MonoBehaviour
{
	private BlurEffectData m_data = null;
	private readonly List<Vector3> m_trail = new List<Vector3>();
	private int m_frame = 0;
	private int m_stopFrame = 0;
	private float m_elapsed = 0f;
	private Vector3 m_lastPos;

	//!< 残像の位置(新しい順).
	public IList<Vector3> Trail {
		get { return m_trail; }
	}

	public void StartEffect(BlurEffectData data)
	{
		m_data = data;
		m_frame = 0;
		m_stopFrame = 0;
		m_elapsed = 0f;
		m_trail.Clear();
		if (data != null && data.target != null) {
			m_lastPos = data.target.position;
			transform.position = m_lastPos;
		}
	}

	private void Update()
	{
		if (m_data == null || m_data.target == null) {
			Destroy(gameObject);
			return;
		}
		m_frame++;
		m_elapsed += Time.deltaTime;

		Vector3 pos = m_data.target.position;
		if (pos == m_lastPos) {
			m_stopFrame++;
		} else {
			m_stopFrame = 0;
		}

		float interval = Mathf.Max(0.001f, m_data.revision);
		if (m_elapsed >= interval) {
			m_elapsed = 0f;
			m_trail.Insert(0, pos);
			int keep = Mathf.Max(1, m_data.requireDirectionFrame);
			if (m_trail.Count > keep) {
				m_trail.RemoveAt(m_trail.Count - 1);
			}
		}
		transform.position = pos;
		m_lastPos = pos;

		bool stopTimeout = m_data.autoDeleteStopFrame > 0 && m_stopFrame >= m_data.autoDeleteStopFrame;
		bool lifeTimeout = m_data.autoDeleteFrame > 0 && m_frame >= m_data.autoDeleteFrame;
		if (stopTimeout || lifeTimeout) {
			Destroy(gameObject);
		}
	}
}
