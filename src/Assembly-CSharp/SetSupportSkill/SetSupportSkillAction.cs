/// <summary>
/// Sets a support skill for an event dungeon and forwards only the result code to
/// NetworkRequestManager. EVENT_DUNGEON_ID and SUPPORT_SKILL_ID are the post keys.
/// </summary>
public class SetSupportSkillAction : AbstractNetworkAction
{
	public SetSupportSkillAction()
	{
	}

	// Request時、Post向けには、Dungeon_idと、Skill_idを入れて送る
	public static string EVENT_DUNGEON_ID = "evid";
	public static string SUPPORT_SKILL_ID = "setSkillId";
	
	public void Request2Server()
	{
		this.url = HOST + "/dungeon/set-support-skill";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		// Both branches below make the same call, so every result code is passed on unchanged.
		int resultu = (int) jsonObject.GetField(RESULTDATA).n;

		//失敗はresultへ
		if (resultu < 0)
		{
			NetworkRequestManager.GetInstance().ReceiveSetSupportSkill(resultu);
			return;
		}

		NetworkRequestManager.GetInstance().ReceiveSetSupportSkill(resultu);
		return;
	}
}
