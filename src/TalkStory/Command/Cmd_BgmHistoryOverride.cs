/// <summary>
/// Sets the owner's BGM history index to a fixed value, then advances.
/// </summary>
public class Cmd_BgmHistoryOverride : Command {
	public int bgmIndex;
	public Cmd_BgmHistoryOverride(TalkStoryManager _owner) : base(_owner) {
	}
	public override void Play() {
		owner.bgmHistoryIndex = bgmIndex;
		owner.Next();
	}
}
