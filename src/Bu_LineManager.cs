/*
 * Staggers child effects: on enable it gathers every Bu_IntervalControl beneath it, inactive ones
 * included, hides them all and resets a timer. Each frame it then activates those whose _delayTime
 * has elapsed.
 */
using UnityEngine;

/// <summary>
/// 作ったパーティクルのON，OFF間隔を管理する
/// </summary>
public class Bu_LineManager : MonoBehaviour
{
	/// <summary>
	/// 各パーティクル
	/// </summary>
	public Bu_IntervalControl[] effectParts;

	float time;

	void OnEnable()
	{
		effectParts = gameObject.GetComponentsInChildren<Bu_IntervalControl> (true);
		if (effectParts != null) {
			foreach (Bu_IntervalControl particle in effectParts) {
				particle.gameObject.SetActive(false);
			}
		}
		time = 0;
	}

	void Update()
	{
		if (effectParts != null) {
			foreach (Bu_IntervalControl particle in effectParts) {
				if(particle._delayTime <= time && ! particle.gameObject.activeSelf)
				{
					particle.gameObject.SetActive (true);
				}
			}
		}
		// The timer advances after the check, so a delay of 0 activates on the first frame after
		// enabling.
		time += Time.deltaTime;
	}
}
