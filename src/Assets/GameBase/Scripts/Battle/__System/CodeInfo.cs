
/// <summary>
/// スクリプトファイルから得た命令を格納するクラス
/// </summary>
public class CodeInfo
{
	//==フィールド==
	public OPERATEID operate;	// 命令
	public int flag;	// 分岐用のフラグ
	public int data;	// 命令によって使用する
}
