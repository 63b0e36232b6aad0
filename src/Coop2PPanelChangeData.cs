/// <summary>
/// Panel change request: an algorithm type plus four attributes, each -1 until set.
/// </summary>
public class Coop2PPanelChangeData : Coop2PSocketDataBase
{
	public enum Type
	{
		Default,
		AttrShuffle
	}

	// algo
	public Type type = Type.Default;
	// values
	public int attr1 = -1;
	public int attr2 = -1;
	public int attr3 = -1;
	public int attr4 = -1;
}
