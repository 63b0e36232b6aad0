/// <summary>
/// Pairs a step number with its result, set by the constructor; it adds no parsing and always
/// validates.
/// </summary>
public class TreasureResultData : AbstractData {
	public int stepNum;
	public int result;

	public TreasureResultData() {}
	public TreasureResultData(int stepNum, int result) {
		this.stepNum = stepNum;
		this.result = result;
	}

	public override bool validateData () {
		// 特にチェックなし
		return true;
	}

}
