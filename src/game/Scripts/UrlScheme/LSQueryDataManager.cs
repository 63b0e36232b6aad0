using System.Collections.Generic;
using MsgPack;

/// <summary>
/// URLスキームのクエリのLS保存用.
/// </summary>
public class LSQueryData
{
	public List<string> urlList;
}

/// <summary>
/// URLスキームのクエリのLS保存. 元のURL文字列だけを保存し、読み込み時に解析しなおします.
/// </summary>
public class LSQueryDataManager
{
	/// <summary>
	/// クエリのリストを保存用の文字列にする
	/// </summary>
	public static string MakeSaveString(List<QueryDataBase> list)
	{
		LSQueryData ls = new LSQueryData();
		ls.urlList = new List<string>();
		if (list != null)
		{
			foreach (QueryDataBase data in list)
			{
				if (data != null && !string.IsNullOrEmpty(data.GetRawUrlString()))
				{
					ls.urlList.Add(data.GetRawUrlString());
				}
			}
		}

		ObjectPacker packer = new ObjectPacker();
		return packer.PackAndStringizing(ls);
	}

	/// <summary>
	/// 保存した文字列からURL文字列のリストを戻す
	/// </summary>
	public static List<string> Parse(string str)
	{
		LSQueryData ls = null;
		if (!string.IsNullOrEmpty(str))
		{
			ObjectPacker packer = new ObjectPacker();
			ls = packer.Unpack<LSQueryData>(packer.GetBytes(str));
		}
		if (ls == null || ls.urlList == null)
		{
			return new List<string>();
		}
		return ls.urlList;
	}
}
