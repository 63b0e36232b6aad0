/// <summary>
/// Holds three sub-mission statuses and a completed stage ID, all zero at construction;
/// GetStatusByIndex maps index 0 and 1 to the first two statuses and every other index, negatives
/// included, to the third.
/// </summary>
public class SubmissionReceiveData : AbstractData
{
	public int sm1Status;
	public int sm2Status;
	public int sm3Status;

	public int compStageId;

	public SubmissionReceiveData ()
	{
		sm1Status = 0;
		sm2Status = 0;
		sm3Status = 0;
		compStageId = 0;

    }

	public override bool validateData( )
	{ return true; }

	public int GetStatusByIndex( int index )
	{
		if      ( index == 0 )	{ return sm1Status; }
		else if ( index == 1 )	{ return sm2Status; }
		else					{ return sm3Status; }
	}

} // SubmissionReceiveData
