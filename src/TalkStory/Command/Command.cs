/// <summary>
/// 会話スクリプトのコマンド 1 行分.
/// TalkStoryManager が順に Play し、コマンドは終わったら owner.Next() を呼ぶ.
/// </summary>
public abstract class Command {
	// コマンドを実行する会話
	protected TalkStoryManager owner;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Command(TalkStoryManager _owner) {
		this.owner = _owner;
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public abstract void Play();

	/// <summary>
	/// タップされた時、次のコマンドへ進めてよいか.
	/// </summary>
	public virtual bool Skip() {
		return true;
	}
}
