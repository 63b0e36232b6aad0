using MsgPack;

/// <summary>
/// 累計獲得ページの閲覧ログのLS保存用
/// </summary>
public class LSAwardViewLogData
{
	public AwardViewLogData data;
}

/// <summary>
/// 累計獲得ページの閲覧ログのLS保存
/// </summary>
public class LSAwardViewLogDataManager
{
	/// <summary>
	/// 今の閲覧ログを保存用の文字列にする
	/// </summary>
	public static string MakeSaveString()
	{
		LSAwardViewLogData ls = new LSAwardViewLogData();
		ls.data = EL_Singleton<AwardResourceDataManager>.I.PageViewLogData;

		ObjectPacker packer = new ObjectPacker();
		return packer.PackAndStringizing(ls);
	}

	/// <summary>
	/// 保存した文字列から閲覧ログを戻す
	/// </summary>
	public static LSAwardViewLogData Parse(string str)
	{
		LSAwardViewLogData ls = null;
		if (!string.IsNullOrEmpty(str))
		{
			ObjectPacker packer = new ObjectPacker();
			ls = packer.Unpack<LSAwardViewLogData>(packer.GetBytes(str));
		}
		if (ls == null)
		{
			ls = new LSAwardViewLogData();
		}
		if (ls.data == null)
		{
			ls.data = new AwardViewLogData();
		}
		return ls;
	}
}
