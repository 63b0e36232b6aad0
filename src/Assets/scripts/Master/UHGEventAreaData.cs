/// <summary>
/// Reads the "mapIcn" string into facilityMapButtonImage only when present, otherwise keeping its
/// current value; validation always succeeds.
/// </summary>
public class UHGEventAreaData : AbstractData {
	public string facilityMapButtonImage = string.Empty;	// アイコン画像

	public UHGEventAreaData() {}

	/**
	 * パース
	 */
	public override void json2Data(JSONObject jsonObj) {
		if (jsonObj.HasField ("mapIcn")) {
			this.facilityMapButtonImage = jsonObj.GetString ("mapIcn", string.Empty);
		}
	}

	/**
	 * チェック
	 */
	public override bool validateData() {
		return true;
	}
}
