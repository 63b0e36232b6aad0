/*
 * Fetches an evolution hint for one card. It hands the hint and that card's id to a success
 * delegate, or hands the negative result code to an error delegate; each delegate is cleared after
 * its single call.
 */
using System.Collections;

public class CardEvolveHintAction : AbstractNetworkAction
{
	public delegate void CardEvolveHintDelegate(int targetCardId, string evolveHint);
	public delegate void CardEvolveHintErrorDelegate(int state);

	public CardEvolveHintAction.CardEvolveHintDelegate      cardEvolveHintDelegate;
	public CardEvolveHintAction.CardEvolveHintErrorDelegate cardEvolveHintErrorDelegate;

	private int targetCardId;

	public CardEvolveHintAction ()
	{
	}
	
	public void request2Server (int targetCardId)
	{
		url = AbstractNetworkAction.HOST + "/card/get-evolve-hint";
		// Kept so doAction can report which card the hint belongs to.
		this.targetCardId = targetCardId;

		var paramList = new ArrayList ();
		paramList.Add (new PostData ("cardId", targetCardId + string.Empty));
		preparePostData (paramList, null);

		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		// The status becomes 2 before the result is checked, so it is set on success and failure
		// alike.
		NetworkRequestManager.requestCardEvolveHintStatus = 2;

		int			resultData = (int)jsonObject.GetField(RESULTDATA).n;
		if (resultData < 0) {
			if (cardEvolveHintErrorDelegate != null) {
				cardEvolveHintErrorDelegate (resultData);
				cardEvolveHintErrorDelegate = null;
			}
			return;
		}//end if

		// @@ marks a line break: "A@@B" becomes "A", a newline, then "B".
		string		evolveHint = AbstractData.convertJSONUnicode2UTF8 (jsonObject.GetString ("viewStr", string.Empty)).Replace("@@", "\n");

		if (cardEvolveHintDelegate != null) {
			cardEvolveHintDelegate (targetCardId, evolveHint);
			cardEvolveHintDelegate = null;
		}
	}
}
