/*
 * Casts the server's integer status to the enum. A missing key or 0 gives Invalid and fails
 * validateData. Only Unanswered is executable; Unanswered or Answered counts as held.
 */
using UnityEngine;

public class WizQuizStatus : AbstractData
{
	public Status status;

	public override void json2Data(JSONObject jsonObject)
	{
		// Any integer is cast, so a value outside 0 to 2 passes validateData but makes
		// IsExecutable and IsHold false.
		this.status = (Status)getJsonIntField(jsonObject, "status", 0);
	}

	public override bool validateData()
	{
		return this.status != Status.Invalid;
	}

	public bool IsExecutable()
	{
		return this.status == Status.Unanswered;
	}

	public bool IsHold()
	{
		return this.status == Status.Unanswered || this.status == Status.Answered;
	}

	public enum Status {
		/// <summary>無効</summary>
		Invalid = 0,
		/// <summary>未解答</summary>
		Unanswered,
		/// <summary>解答済み</summary>
		Answered,
	}
}
