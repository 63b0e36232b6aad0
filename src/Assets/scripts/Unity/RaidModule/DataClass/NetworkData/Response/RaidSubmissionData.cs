/// <summary>
/// Reads six integer battle statistics from a server response: the maximum total damage, the alive
/// character count, the enemy state change count, the special skill uses, the total correct answers
/// and the character death count. Each uses the public key constant declared for it and defaults to
/// zero. base.Deserialize is not called.
/// </summary>
public class RaidSubmissionData : ReceiveDataBase
{
	public const string RAID_TOTAL_DAMATE_MAX = "stdm";
	public const string RAID_NUM_ALIVE_CHAR = "snac";
	public const string RAID_NUM_ENEMY_CHANGE_STATE = "snec";
	public const string RAID_NUM_USED_SPSKILL = "snus";
	public const string RAID_TOTAL_CORRECT_ALL = "sca";
	public const string RAID_CHAR_DEAD_COUNT = "scdc";

	public int totalDamageMax;
	public int numAliveChar;
	public int numEnemyChangeState;
	public int numUsedSpSkill;
	public int totalCorrectAll;
	public int charDeadCount;
	
	public RaidSubmissionData()
	{
	}
	
	public override void Deserialize( JSONObject jsonObj )
	{
		totalDamageMax	= jsonObj.GetInt( RAID_TOTAL_DAMATE_MAX, 0 );
		numAliveChar	= jsonObj.GetInt( RAID_NUM_ALIVE_CHAR, 0 );
		numEnemyChangeState = jsonObj.GetInt( RAID_NUM_ENEMY_CHANGE_STATE, 0 );
		numUsedSpSkill = jsonObj.GetInt( RAID_NUM_USED_SPSKILL, 0 );
		totalCorrectAll = jsonObj.GetInt( RAID_TOTAL_CORRECT_ALL, 0 );
		charDeadCount = jsonObj.GetInt( RAID_CHAR_DEAD_COUNT, 0 );
	}
}
