/// <summary>
/// レベルアップ表示用のデータ
/// </summary>
public class LevelUpInfoData:AbstractData{

	public int 	lv;
	public int 	exp;

	public int 	hp;
	public int 	attack;

	public LevelUpInfoData(){

	}

	/// <summary>
	/// Reads the four integers by key through the base helper; nothing is cleared first, so each
	/// call overwrites all four fields.
	/// </summary>
	public override void json2Data (JSONObject jsonObject)
	{
		lv 			= getJsonIntField(jsonObject,"lv");
		exp 		= getJsonIntField(jsonObject,"exp");
		hp 			= getJsonIntField(jsonObject,"hp");
		attack 		= getJsonIntField(jsonObject,"attack");

	}
	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		// Accepts any state.
		return true;
	}

	public void printData(){
	}
}
