/*
 * Fills an area's info panel with either the player's rank or a fixed label saying the player has
 * not entered, chosen by personal.order. SetInfo shows one panel base with its text and hides the
 * other.
 */
using UnityEngine;

public class PvnOlyAreaInfo : MonoBehaviour {
	/// <summary>
	/// エントリー済みベース.
	/// </summary>
	[SerializeField]
	private exSpriteBorder alreadyEntryBase;
	/// <summary>
	/// エントリー済みベーステキスト.
	/// </summary>
	[SerializeField]
	private SysFontText alreadyEntryText;
	/// <summary>
	/// 未エントリーベース.
	/// </summary>
	[SerializeField]
	private exSpriteBorder noEntryBase;
	/// <summary>
	/// 未エントリーベーステキスト.
	/// </summary>
	[SerializeField]
	private SysFontText noEntryText;

	/// <summary>
	/// 情報をセット.
	/// </summary>
	public void SetInfo(PvnOlyEvAreaData data) {
		// An order above zero means the player has a rank in this area; zero or less shows the
		// not-entered panel.
		if (data.personal.order > 0) {
			//	自分のエリア
			//	順位あり
			this.SetInfoAlreadyEntry(data);
			this.noEntryBase.gameObject.SetActive(false);
		}
        else {
			//	敵エリア
			//	順位なし
			this.SetInfoNoEntry(data);
			this.alreadyEntryBase.gameObject.SetActive(false);
		}
	}

	private void SetInfoAlreadyEntry(PvnOlyEvAreaData data) {
		if (this.alreadyEntryBase != null) {
			this.alreadyEntryBase.gameObject.SetActive(true);
		}
		if (this.alreadyEntryText != null) {
			this.alreadyEntryText.gameObject.SetActive(true);

			string resultText = string.Empty;
			// If the PVN_ORDER template is missing, the text stays empty instead of showing the
			// bare number.
			string template = GameString.GetString("PVN_ORDER");
			if (template != null) {
				resultText = string.Format(template, data.personal.order);
			}

			this.alreadyEntryText.Text = resultText;
		}
	}

	private void SetInfoNoEntry(PvnOlyEvAreaData data) {
		if (this.noEntryBase != null) {
			this.noEntryBase.gameObject.SetActive(true);
		}
		if (this.noEntryText != null) {
			this.noEntryText.gameObject.SetActive(true);

			string resultText = "未参加";
			
			this.noEntryText.Text = resultText;
		}
	}
}
