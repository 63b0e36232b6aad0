/// <summary>
/// AIスクリプトのドキュメントlファイルから得た情報を共通用クラスで受け取る
/// </summary>
public class AIScriptCommon
{
	public const int GLOBAL_VARIABLE_MAX = 16;	// 共通変数の数
	public const int SCRIPT_VERSION = 2;	// スクリプトのバージョン
}
