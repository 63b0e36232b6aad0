using System.Collections.Generic;

/// <summary>
/// ビギナーズミッションの情報 (beginnerMission の "BeginnerMission")
/// </summary>
public class BeginnerMissionData : AbstractData
{
	private string m_headerImageName = string.Empty;
	private string m_detailHeaderImageName = string.Empty;
	private string m_pageFooterImageName = string.Empty;
	private string m_panelBgImageName = string.Empty;
	private string m_stampImageName = string.Empty;
	private string m_compRewardTitleImgName = string.Empty;
	private string m_stampAssetName = string.Empty;
	private int m_stampAssetVer;
	private string m_completeAssetName = string.Empty;
	private int m_completeAssetVer;
	private int m_currentPage;
	private int m_maxPage;
	private bool m_isCompAllMission;

	public override void json2Data(JSONObject jsonObject)
	{
		m_headerImageName = getJsonStrField(jsonObject, "headerImg");
		m_detailHeaderImageName = getJsonStrField(jsonObject, "detailHeaderImg");
		m_pageFooterImageName = getJsonStrField(jsonObject, "pageFooterImg");
		m_panelBgImageName = getJsonStrField(jsonObject, "panelBgImg");
		m_stampImageName = getJsonStrField(jsonObject, "stampImg");
		m_compRewardTitleImgName = getJsonStrField(jsonObject, "compRewardTitleImg");
		m_stampAssetName = getJsonStrField(jsonObject, "stampAstName");
		m_stampAssetVer = getJsonIntField(jsonObject, "stampAstVer", 0);
		m_completeAssetName = getJsonStrField(jsonObject, "compAstName");
		m_completeAssetVer = getJsonIntField(jsonObject, "compAstVer", 0);
		m_currentPage = getJsonIntField(jsonObject, "currentPage", 1);
		m_maxPage = getJsonIntField(jsonObject, "maxPage", 1);
		m_isCompAllMission = getJsonBoolField(jsonObject, "isCompAll", false);
	}

	public string GetHeaderImageName() { return m_headerImageName; }
	public string GetDetailHeaderImageName() { return m_detailHeaderImageName; }
	public string GetPageFooterImageName() { return m_pageFooterImageName; }
	public string GetPanelBgImageName() { return m_panelBgImageName; }
	public string GetStampImageName() { return m_stampImageName; }
	public string GetCompRewardTitleImgName() { return m_compRewardTitleImgName; }
	public string GetStampAssetName() { return m_stampAssetName; }
	public int GetStampAssetVer() { return m_stampAssetVer; }
	public string GetCompleteAssetName() { return m_completeAssetName; }
	public int GetCompleteAssetVer() { return m_completeAssetVer; }
	public int GetCurrentPage() { return m_currentPage; }
	public int GetMaxPage() { return m_maxPage; }
	public bool GetIsCompAllMission() { return m_isCompAllMission; }

	/// <summary>
	/// ダウンロードする画像の名前
	/// </summary>
	public List<string> GetBeginnerMissionImageNameList()
	{
		return new List<string>() {
			m_headerImageName,
			m_detailHeaderImageName,
			m_pageFooterImageName,
			m_panelBgImageName,
			m_stampImageName,
			m_compRewardTitleImgName,
		};
	}

	public override bool validateData()
	{
		return true;
	}
}
