using UnityEngine;
using System.Collections;

/// <summary>
/// アンサースキルのラベル(カードの上に出る): 何番目かで出る時間をずらす.
/// </summary>
public class ASLabelAnimation : MonoBehaviour
{
	private const float DELAY_PER_INDEX = 0.1f;
	private const float POP_TIME = 0.15f;

	private int m_index = 0;

	public int Index {
		get { return m_index; }
	}

	public void Initialize(int index)
	{
		m_index = index;
		StopAllCoroutines();
		StartCoroutine(_Appear(index * DELAY_PER_INDEX));
	}

	private IEnumerator _Appear(float delay)
	{
		Vector3 target = transform.localScale;
		transform.localScale = Vector3.zero;
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		float t = 0f;
		while (t < POP_TIME) {
			t += Time.deltaTime;
			transform.localScale = Vector3.Lerp(Vector3.zero, target, Mathf.Clamp01(t / POP_TIME));
			yield return null;
		}
		transform.localScale = target;
	}
}

/// <summary>
/// 属性の小アイコンつきのラベル: 子 "attr_0".."attr_4" を属性ビットで出し分ける.
/// </summary>
public class ASLabelAnimationWithAttributeIcon : ASLabelAnimation
{
	private const string ATTR_ICON_PREFIX = "attr_";
	private const int ATTR_NUM = 5;

	public void SetSmallAttrIconFromBit(int attrBit)
	{
		for (int i = 0; i < ATTR_NUM; i++) {
			GameObject icon = GameObjectExtension.FindChildWithAll(gameObject, ATTR_ICON_PREFIX + i, true);
			if (icon != null) {
				icon.SetActive((attrBit & (1 << i)) != 0);
			}
		}
	}
}
