using UnityEngine;

public class Cmd_Event : Command {
	// 会話を開いたオブジェクトに送るメソッド名
	public string method_name = string.Empty;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_Event(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		string method = method_name.Trim();
		if (!owner.DebugEventCommandSkip && owner.Owner != null && method.Length > 0) {
			// the handler takes the talk and goes on with it (Next) when its part is done
			owner.Owner.SendMessage(method, owner, SendMessageOptions.DontRequireReceiver);
		} else {
			owner.Next();
		}
	}
}
