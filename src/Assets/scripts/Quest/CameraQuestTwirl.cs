using UnityEngine;

/// <summary>
/// クエストフィールドのカメラにかける渦の歪み
/// </summary>
public class CameraQuestTwirl
{
	private const float ROTATE_SPEED = 30f;		// 1秒あたりの回転角度

	private Camera m_camera;
	private PostEffectVortexEffect m_effect;
	private float m_resetTime;
	private float m_resetRestTime;
	private float m_resetStartAngle;

	/// <summary>
	/// camera に歪みをかける
	/// </summary>
	public void createTwirl(Camera camera)
	{
		m_camera = camera;
		if (m_camera == null || !EL_Singleton<PostEffectController>.IsValid()) {
			return;
		}
		var postEffectController = EL_Singleton<PostEffectController>.I;
		if (!postEffectController.IsRegister(m_camera)) {
			postEffectController.Register(m_camera);
		}
		m_effect = new PostEffectVortexEffect();
		m_effect.angle = 0f;
		postEffectController.AddPostEffect(m_effect);
	}

	public void setCenter(Vector2 center)
	{
		if (m_effect != null) {
			m_effect.center = center;
		}
	}

	/// <summary>
	/// 歪みを回す。角度を戻している間は 0 へ近づける
	/// </summary>
	public void UpdateQuestTwirl()
	{
		if (m_effect == null) {
			return;
		}
		if (m_resetRestTime > 0f) {
			m_resetRestTime -= Time.deltaTime;
			m_effect.angle = Mathf.Lerp(0f, m_resetStartAngle, Mathf.Max(m_resetRestTime, 0f) / m_resetTime);
			return;
		}
		m_effect.angle = (m_effect.angle + ROTATE_SPEED * Time.deltaTime) % 360f;
	}

	/// <summary>
	/// time 秒かけて角度を 0 に戻す
	/// </summary>
	public void RequestResetAngle(float time)
	{
		if (m_effect == null) {
			return;
		}
		m_resetTime = time;
		m_resetRestTime = time;
		m_resetStartAngle = m_effect.angle;
	}

	public void cleanTwirl()
	{
		if (m_effect != null && EL_Singleton<PostEffectController>.IsValid()) {
			EL_Singleton<PostEffectController>.I.RemovePostEffect(m_effect);
		}
		m_effect = null;
		m_camera = null;
	}
}
