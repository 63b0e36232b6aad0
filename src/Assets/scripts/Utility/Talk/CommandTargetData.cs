/// <summary>
/// コマンドの対象 ( 立ち位置とレイヤー ).
/// </summary>
public class CommandTargetData
{
	public TalkTarget.TARGET target;
	public TalkTarget.Layer layer;

	public CommandTargetData(TalkTarget.TARGET _target, TalkTarget.Layer _layer)
	{
		this.target = _target;
		this.layer = _layer;
	}
}
