//---------------------------------------
// こにイベントのエリア保存用 (LSKonyEventDataManager)
//---------------------------------------
public class LSKonyEventAreaData
{
	public int eventAreaType;
	public string unlockAssetName;
	public int unlockAssetVer;
	public string loadingAsset;
	public int loadingAssetVer;
	public LSKonyEventEvidenceData[] testimonyArray;
	public LSKonyEventEvidenceData[] evidenceArray;
}

public class LSKonyEventEvidenceData
{
	public int cardId;
	public string cardTitle;
	public string detailText;
	public string howToGetText;
	public bool isCollect;
	public string cardName;
	public string smallImg;
	public int mainAttr;
	public int subAttr;
	public int rarity;
}
