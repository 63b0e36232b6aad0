/// <summary>
/// Pairs a rank with a count, both set only through the constructor; validation always succeeds.
/// </summary>
public class PvnRecordData : AbstractData
{
	public int rank;
	public int num;

	public PvnRecordData(int rank, int num) {
		this.rank = rank;
		this.num = num;
	}

	public void printData()
	{
	}

	public override bool validateData()
	{
		return true;
	}
}
