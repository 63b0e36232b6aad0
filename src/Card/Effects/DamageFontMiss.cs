using UnityEngine;
using System.Collections;

/// <summary>
/// 回避したときの「MISS」(Prefabs/Battle/Effect/DamageFontMiss).
/// </summary>
public class DamageFontMiss : MonoBehaviour
{
	private const float LIFE_TIME = 1.0f;
	private const float RISE = 10.0f;

	//!< 回避の表示を動かし, 終わったら消える.
	public void RunEvasionAnimation()
	{
		exSpriteFont font = GetComponent<exSpriteFont>();
		if (font != null && string.IsNullOrEmpty(font.text)) {
			font.text = "MISS";
		}
		StopAllCoroutines();
		StartCoroutine(_Animate());
	}

	private IEnumerator _Animate()
	{
		Vector3 start = transform.localPosition;
		float t = 0f;
		while (t < LIFE_TIME) {
			t += Time.deltaTime;
			transform.localPosition = start + new Vector3(0f, RISE * Mathf.Clamp01(t / LIFE_TIME), 0f);
			yield return null;
		}
		Destroy(gameObject);
	}
}
