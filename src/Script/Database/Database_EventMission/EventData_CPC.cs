// MissionCPCEvent
public class EventData_CPC : AbstractData
{
	public string iconImgName;
	public string buttonOnImgName;
	public string buttonOffImgName;
	public string cameraAssetName;
	public string cutInCommonAssetName;
	public string magicCircleAssetName;
	public string cardPositionAssetName;
	public string selectEffectAssetName;
	public string onDialogAssetName;
	/// <summary>
	/// Read from "astVer", with 0 passed as the fallback.
	/// </summary>
	public int assetVersion;

	public override void json2Data( JSONObject jsonObj )
	{
		// Each JSON key differs from its field name (for example, magicCircleAssetName comes from
		// "magicSquareAstName"), so renaming a field leaves the parsed format unchanged.
		// string.Empty is passed as the fallback.
		this.iconImgName = jsonObj.GetString( "uiAstIconImg", string.Empty );
		this.buttonOnImgName = jsonObj.GetString( "uiAstOnBtnImg", string.Empty );
		this.buttonOffImgName = jsonObj.GetString( "uiAstOffBtnImg", string.Empty );
		this.cameraAssetName = jsonObj.GetString( "cameraAstName", string.Empty );
		this.cutInCommonAssetName = jsonObj.GetString( "cutInCommonAstName", string.Empty );
		this.magicCircleAssetName = jsonObj.GetString( "magicSquareAstName", string.Empty );
		this.cardPositionAssetName = jsonObj.GetString( "posAstName", string.Empty );
		this.selectEffectAssetName = jsonObj.GetString( "selectEffAstName", string.Empty );
		this.onDialogAssetName = jsonObj.GetString( "onDialogAstName", string.Empty );
		this.assetVersion = jsonObj.GetInt( "astVer", 0 );
	}

	public override bool validateData()
	{
		// Accepts every parsed record; no field is checked.
		return true;
	}
}
