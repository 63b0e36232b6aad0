/// <summary>
/// ダイアログの表示データの種類.
/// </summary>
public class DialogData
{
	/// <summary>ダイアログの形 (DialogManager.TYPE_*と同じ値)</summary>
	public enum STYLE
	{
		/// <summary>OKのみ</summary>
		OK_ONLY	= DialogManager.TYPE_OK,
		/// <summary>リトライのみ</summary>
		RETRY	= DialogManager.TYPE_OK,
	}
}

/// <summary>
/// ダイアログの表示パラメータ.
/// </summary>
public class DialogParam
{
	/// <summary>ダイアログのレイアウト (DialogManager.TYPE_*と同じ値)</summary>
	public enum LAYOUT
	{
		/// <summary>メッセージとOKのみ</summary>
		MESSAGE_ONLY	= DialogManager.TYPE_OK,
	}
}

/// <summary>
/// ダイアログの共通定義.
/// </summary>
public abstract class AbstractDialog
{
	/// <summary>ボタンの構成 (DialogManager.TYPE_*と同じ値)</summary>
	public enum ButtonType
	{
		/// <summary>YES(OK)のみ</summary>
		Yes		= DialogManager.TYPE_OK,
		/// <summary>YESとNO</summary>
		YesNo	= DialogManager.TYPE_YESNO,
	}
}
