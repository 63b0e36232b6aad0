using UnityEngine;
using System;

public class Cmd_Talk : Command {
	// 文字送りの速さ ( 文字 / 秒 ) の既定値
	private const float DEFAULT_TEXT_SPEED = 20.0f;

	// 話者
	private TalkTarget.TARGET target = TalkTarget.TARGET.NONE;

	// 台詞
	private string text = string.Empty;

	// 表示中の吹き出し
	private SpeakWindow window;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="_owner">オーナー.</param>
	public Cmd_Talk(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	/// <summary>
	/// パラメータ解析.
	/// TALK,[話者],[台詞] ( 台詞中の "\n" は改行 )
	/// </summary>
	/// <param name="items">Items.</param>
	public void ParseParameter(String[] items) {
		int index = 1;

		// 話者
		this.target = TalkTarget.ParseTarget(TalkStoryUtil.GetParamString(items, index));
		index++;

		// 台詞 ( 残りの引数は台詞中の "," )
		string message = (index < items.Length) ? string.Join(",", items, index, items.Length - index) : string.Empty;
		this.text = message.TrimEnd('\r').Replace("\\n", "\n");
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override void Play() {
		// 前の吹き出しは履歴へ
		if (owner.CurrentWindow != null) {
			owner.SetTalkHistory();
		}

		// 吹き出しを作る
		GameObject template = owner.Window;
		GameObject windowObj = (GameObject)UnityEngine.Object.Instantiate(template);
		Transform tf = windowObj.transform;
		tf.parent = template.transform.parent;
		tf.localPosition = template.transform.localPosition;
		tf.localScale = template.transform.localScale;
		template.SetActive(false);
		windowObj.SetActive(true);

		this.window = windowObj.GetComponent<SpeakWindow>();
		owner.CurrentWindow = windowObj;
		owner.CurrentWindowComponent = this.window;

		// 名前
		string name = owner.NameController.GetName(this.target);
		owner.TextMessageChara = name;
		this.window.Initialize(name, owner.NameController.nameFlag, this.text);

		// フォーカスと吹き出しの鼻
		owner.Focus(owner.forceFocusFlag ? owner.forceFocusTarget : this.target);
		owner.SetNozzle(this.target);
		owner.oldTalkTarget = this.target;

		// 直前のボイスをこの吹き出しに持たせる
		owner.SetSoundPath();
		owner.ResetSoundPath();

		// 文字送り
		owner.TextMessage = this.text;
		int length = this.window.IsTokenizedMode ? this.window.TokenizedFont.TextLength : this.text.Length;
		float speed = (owner.text_speed > 0.0f) ? owner.text_speed : DEFAULT_TEXT_SPEED;
		iTween.ValueTo(windowObj, iTween.Hash(
			"from", 0.0f,
			"to", (float)length,
			"time", length / speed,
			"easetype", iTween.EaseType.linear,
			"onupdate", "OnSecondTextUpdate",
			"onupdatetarget", owner.gameObject,
			"oncomplete", "OnSecondTextComplete",
			"oncompletetarget", owner.gameObject,
			"oncompleteparams", windowObj
		));
	}

	/// <summary>
	/// タップ時 : 文字送り中なら全文を表示して止まり、表示済みなら次へ.
	/// </summary>
	public override bool Skip() {
		if (this.window == null || IsCompleteText()) {
			return true;
		}

		iTween.Stop(this.window.gameObject);
		if (this.window.IsTokenizedMode) {
			this.window.TokenizedFont.SetViewLength(this.window.TokenizedFont.TextLength);
		} else {
			this.window.SetText(this.text);
		}
		this.window.SetSpeakObject(true);
		owner.OnSecondTextSkip();
		return false;
	}

	private bool IsCompleteText() {
		if (this.window.IsTokenizedMode) {
			return this.window.TokenizedFont.GetViewLength() >= this.window.TokenizedFont.TextLength;
		}
		return this.window.GetText().Text.Length >= this.text.Length;
	}
}
