/// <summary>
/// インストール元の情報 (登録時に送る)
/// </summary>
public class UserFromAttributeData
{
	public string fromAffiliate = string.Empty;
	public string fromCode = string.Empty;
	public string fromParam = string.Empty;
}
