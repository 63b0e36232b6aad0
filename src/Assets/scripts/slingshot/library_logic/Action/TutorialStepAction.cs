/// <summary>
/// Records a finished tutorial step through /user/updatetutorial and forwards the primary result
/// unchanged to recieveStoreFinishedTutorialStep. POSTDATA_FINISHEDSTEP names the t key for the
/// step.
/// </summary>
public class TutorialStepAction : AbstractNetworkAction
{
	public const string POSTDATA_FINISHEDSTEP = "t";
	
	public TutorialStepAction()
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/user/updatetutorial";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
		networkRequestManager.recieveStoreFinishedTutorialStep(result);
	}
}
