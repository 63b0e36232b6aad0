using UnityEngine;

/// <summary>
/// 一度だけ再生するエフェクト. destroy_time 秒後に自身を破棄する
/// </summary>
public class OneShotEffect : MonoBehaviour
{
	// 破棄までの時間 ( 秒 )
	public float destroy_time = 1.0f;

	private float m_timer = 0.0f;

	void Update ()
	{
		m_timer += Time.deltaTime;
		if(m_timer >= destroy_time)
		{
			Destroy(gameObject);
		}
	}
}
