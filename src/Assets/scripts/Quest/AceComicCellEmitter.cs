using UnityEngine;

/// <summary>
/// 図書館フィールドのコマを出すエフェクト
/// </summary>
public class AceComicCellEmitter : MonoBehaviour
{
	private const float EMIT_INTERVAL = 2f;

	private int m_modelIndex;
	private int m_emitNo;
	private float m_timer;

	/// <summary>
	/// modelIndex 番目のフィールドモデルの emitNo 番目のコマ（番号ぶん出るのを遅らせる）
	/// </summary>
	public void Initialize(int modelIndex, int emitNo)
	{
		m_modelIndex = modelIndex;
		m_emitNo = emitNo;
		m_timer = EMIT_INTERVAL * m_emitNo;
	}

	void Update()
	{
		m_timer -= Time.deltaTime;
		if (m_timer > 0f) {
			return;
		}
		m_timer = EMIT_INTERVAL * QuestManager.ACE_COLLABO_MODEL_MAX;
		foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>(true)) {
			particle.Play();
		}
	}
}
