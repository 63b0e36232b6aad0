/*
 * Sets the shared material's texture offset from the time since the component was last enabled, so
 * each re-enable restarts the scroll from zero.
 */
using UnityEngine;

public class MaterialUVScrollResetActive : MonoBehaviour
{
	[SerializeField]
	private float speedY = 1.0f;
	[SerializeField]
	private float speedX = 1.0f;

	private float m_updateTime = 0.0f;

	private void OnEnable()
	{
		m_updateTime = 0.0f;
	}

	// Update is called once per frame
	void Update()
	{
		m_updateTime += Time.deltaTime;

		Vector2 pos = Vector2.zero;

		// The offset comes from total time rather than being added to the old value; for example,
		// speedX 0.5 after 3 s gives Repeat(1.5, 1) = 0.5.
		pos.x = Mathf.Repeat(speedX * m_updateTime, 1.0f);
		pos.y = Mathf.Repeat(speedY * m_updateTime, 1.0f);

		renderer.sharedMaterial.mainTextureOffset = pos;
	}
}
