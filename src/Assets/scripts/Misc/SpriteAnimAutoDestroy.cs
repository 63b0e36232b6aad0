/*
 * Destroys its GameObject on the first frame the sprite animation's default clip is no longer
 * playing, checking every frame after Start.
 */
using UnityEngine;

public class SpriteAnimAutoDestroy : MonoBehaviour
{
	private exSpriteAnimation m_spriteAnim;
	private string m_spriteAnimName;

	private void Start()
	{
		m_spriteAnim = GetComponent<exSpriteAnimation>();
		m_spriteAnimName = m_spriteAnim.defaultAnimation.name;
	}

	private void Update()
	{
		if (!m_spriteAnim.IsPlaying(m_spriteAnimName))
		{
			Destroy(gameObject);
		}
	}
}
