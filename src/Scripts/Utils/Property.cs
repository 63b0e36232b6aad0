/// <summary>
/// アプリのビルド設定.
/// </summary>
public static class Property
{
	/// <summary>
	/// リリースビルドか. リリースビルドの購入は端末の課金を通します.
	/// </summary>
	public static readonly bool release = true;

	/// <summary>
	/// アプリのバンドルID (課金アイテムのIDはこれに続けた名前).
	/// </summary>
	public static readonly string BundleIdentifier = "jp.brarovik.quizwiz";
}
