/*
 * Swaps the background and label sprites of a quest button. Each sprite name is a prefix plus the
 * chosen enum value, so RED gives btn_bg_red and RETRY gives btn_retry. A sprite whose reference
 * is unassigned is left alone.
 */
using UnityEngine;

public class QuestRetryButton : MonoBehaviour 
{
	// 背景種類
	public enum BG_TYPE
	{
		BLUE,
		RED,
	}
	
	// 文字種類
	public enum TEXT_TYPE
	{
		RETIRE,
		RETRY,
	}
	
	// バック背景、フォアテキスト
	[SerializeField] private exSprite m_baseSprite;
	[SerializeField] private exSprite m_textSprite;

	// リプレイス用接頭辞
	private const string PREFIX_BUTTON_BG_NAME = "btn_bg_";
	private const string PREFIX_BUTTON_TEXT_NAME = "btn_";

	// ボタン情報設定
	public void SetupButtonInfo(BG_TYPE bgType, TEXT_TYPE textType)
	{
		// 背景から
		if(m_baseSprite != null)
		{
			// An enum value not handled by the switch leaves the name empty, and the replace below
			// is skipped.
			string resourceName = string.Empty;
			switch(bgType)
			{
			case BG_TYPE.RED:
				resourceName = "red";
				break;
			case BG_TYPE.BLUE:
				resourceName = "blue";
				break;
			}
			// リプレイス
			if (! string.IsNullOrEmpty(resourceName))
			{
				Utils.ReplaceSpriteByName(m_baseSprite, (PREFIX_BUTTON_BG_NAME + resourceName), false, true);
			}
		}
		
		// テキスト
		if(m_textSprite != null)
		{
			string resourceName = string.Empty;
			switch(textType)
			{
			case TEXT_TYPE.RETIRE:
				resourceName = "retire";
				break;
			case TEXT_TYPE.RETRY:
				resourceName = "retry";
				break;
			}
			// リプレイス
			if (! string.IsNullOrEmpty(resourceName))
			{
				Utils.ReplaceSpriteByName(m_textSprite, (PREFIX_BUTTON_TEXT_NAME + resourceName), false, true);
			}
		}
	}
}
