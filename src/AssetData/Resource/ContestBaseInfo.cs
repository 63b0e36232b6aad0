using System.Collections.Generic;

/// <summary>
/// 賞(ランキング)ごとの情報 (AwardDataContainer の "awardList" の1件)
/// </summary>
public class ContestBaseInfo
{
	public int rankingId;
	public AssetFileData data;
	public bool isSelection;			// 進化祭の選抜か
	public List<string> titleList;

	public ContestBaseInfo(int rankingId, AssetFileData data, bool isSelection, List<string> titleList)
	{
		this.rankingId = rankingId;
		this.data = data;
		this.isSelection = isSelection;
		this.titleList = titleList;
	}
}
