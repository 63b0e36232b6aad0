/// <summary>
/// アワードUIのキー定義 (ウィンドウ毎のボタンID).
/// 値は AwardUIManager.BUTTON_ID と同じ.
/// </summary>
public static class AwardKey
{
	/// <summary>
	/// イベント投票ウィンドウ
	/// </summary>
	public static class EventVoteWindow
	{
		public static class Button
		{
			public enum ID
			{
				BackButton          = (int)AwardUIManager.BUTTON_ID.BACKBUTTON,
				PreViewEventButton  = (int)AwardUIManager.BUTTON_ID.LEFT_ARROW,
				NextViewEventButton = (int)AwardUIManager.BUTTON_ID.RIGHT_ARROW,
				CurrentBannerButton = (int)AwardUIManager.BUTTON_ID.STATUS,
			}
		}
	}

	/// <summary>
	/// 投票ダイアログ
	/// </summary>
	public static class VoteWindow
	{
		public static class SubButton
		{
			public enum ID
			{
				VoteButton            = (int)AwardUIManager.BUTTON_ID.VOTE,
				VoteSliderPlusButton  = (int)AwardUIManager.BUTTON_ID.PLUS,
				VoteSliderMinusButton = (int)AwardUIManager.BUTTON_ID.MINUS,
				VoteSliderIconButton  = (int)AwardUIManager.BUTTON_ID.SLIDER,
			}
		}
	}
}
