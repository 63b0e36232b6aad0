// ダウンロードするアセットバンドルのファイル情報.
public class AssetFileData
{
	protected string m_FileName = string.Empty;
	protected int m_VersionId = 0;

	public AssetFileData()
	{
	}

	public AssetFileData(string _name, int _id)
	{
		m_FileName = _name;
		m_VersionId = _id;
	}

	public string FileName
	{
		get { return m_FileName; }
	}

	public int VersionId
	{
		get { return m_VersionId; }
	}

	// 同じファイルは一度だけダウンロードする ( HashSet で重複を除く ).
	public override bool Equals(object obj)
	{
		AssetFileData other = obj as AssetFileData;
		if (other == null)
		{
			return false;
		}
		return m_FileName == other.m_FileName && m_VersionId == other.m_VersionId;
	}

	public override int GetHashCode()
	{
		return (m_FileName == null ? 0 : m_FileName.GetHashCode()) ^ m_VersionId;
	}
}
