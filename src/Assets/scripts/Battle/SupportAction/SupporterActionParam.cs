/// <summary>
/// Holds a support action's targets and skill; Clear nulls only the references, not value or attr.
/// </summary>
public class SupporterActionParam {
	
	public Card[] 		targetCardList;
	public Enemy[]		targetEnemyList;
	public SkillData	skillData;
	public int			value;
	public int			attr;


	public SupporterActionParam() {
		Clear();
	}
	
	
	public void Clear() {
		targetCardList	= null;
		targetEnemyList	= null;
		skillData		= null;
	}
}
