using UnityEngine;

/// <summary>
/// カードステータス画面の部品の基底（タッチの有効／無効）
/// </summary>
public class CardStatusViewUIContollerBase : MonoBehaviour
{
	protected const float PARAM_TEXT_TOGGLE_TIME = 2.0f;	// 数値表示を切り替える間隔

	public void EnableTouch()
	{
		SetTouch(true);
	}

	public void DisableTouch()
	{
		SetTouch(false);
	}

	/// <summary>
	/// Children that are inactive at call time are skipped and keep their current state.
	/// </summary>
	private void SetTouch(bool isEnable)
	{
		foreach (EX2D_Button button in GetComponentsInChildren<EX2D_Button>())
		{
			button.ButtonEnable = isEnable;
		}
		foreach (BoxCollider boxCollider in GetComponentsInChildren<BoxCollider>())
		{
			boxCollider.enabled = isEnable;
		}
	}
}
