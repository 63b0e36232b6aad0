using UnityEngine;
using System.Collections;

/// <summary>
/// ガチャ演出の上に出すUI（カード名のウィンドウ、レアリティ、タッチの案内）
/// </summary>
public class GachaEventUI : MonoBehaviour
{
	public float window_delay_time = 1.0f;		// カード名ウィンドウを出すまでの時間
	public float rarity_delay_time = 1.5f;		// レアリティを出すまでの時間

	[SerializeField] private GameObject m_window;		// カード名ウィンドウ
	[SerializeField] private SysFontText m_cardName;
	[SerializeField] private GachaEventRankUI m_rankUI;	// レアリティ
	[SerializeField] private GameObject m_touchObj;		// 「タッチしてください」

	public void OpenWindow(string cardName)
	{
		m_cardName.Text = cardName;
		StartCoroutine(ShowDelay(window_delay_time, () => m_window.SetActive(true)));
	}

	public void OpenRarity(Consts.RARITY rarity)
	{
		StartCoroutine(ShowDelay(rarity_delay_time, () => m_rankUI.OpenRarity(rarity)));
	}

	public void ResetRarity()
	{
		m_rankUI.gameObject.SetActive(false);
	}

	// タッチの案内を消す
	public void CloseTouch()
	{
		m_touchObj.SetActive(false);
	}

	private IEnumerator ShowDelay(float delay, System.Action show)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		show();
	}
}
