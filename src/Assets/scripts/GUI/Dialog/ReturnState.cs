/// <summary>
/// ダイアログを閉じた時の結果 (DialogManager.RESULT_*と同じ値).
/// </summary>
public enum ReturnState
{
	NONE	= -1,
	NO		= DialogManager.RESULT_NO,
	YES		= DialogManager.RESULT_YES,
	OK		= DialogManager.RESULT_YES,
	ESCAPE	= DialogManager.RESULT_ESCAPE,
}

/// <summary>
/// はい/いいえの選択結果.
/// </summary>
public enum DialogSelect
{
	No		= DialogManager.RESULT_NO,
	Yes		= DialogManager.RESULT_YES,
}

/// <summary>
/// ダイアログの状態 (DialogBase.STATE_*と同じ値).
/// </summary>
public enum DialogState
{
	/// <summary>開く前</summary>
	Waiting	= DialogBase.STATE_INIT,
	/// <summary>開き終わった</summary>
	Opened	= DialogBase.STATE_WAIT,
}
