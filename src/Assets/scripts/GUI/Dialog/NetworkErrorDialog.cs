/// <summary>
/// 通信エラーのダイアログ (DialogManager.InvokeNetworkErrorDialog で出す) の種類. 値は DialogManager.TYPE_*.
/// </summary>
public class NetworkErrorDialog
{
	/// <summary>
	/// RETRY has no layout of its own; it reuses YES/NO.
	/// </summary>
	public enum Type
	{
		/// <summary>OKで閉じる</summary>
		DEFAULT	= DialogManager.TYPE_OK,
		/// <summary>リトライ(YES)/閉じる(NO)</summary>
		RETRY	= DialogManager.TYPE_YESNO,
	}
}
