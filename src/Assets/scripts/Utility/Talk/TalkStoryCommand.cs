/*
 * Implements the talk-story script commands. Each class derives from Command and gets its
 * TalkStoryManager owner through the constructor. Commands that take arguments read them from a
 * split script line in ParseParameter, starting at index 1. Play then acts on the owner's left,
 * center and right TalkTarget slots, chosen by bit flags, so one command can address several slots
 * and, through ParseTargetDatas, several target/layer pairs. Instant commands call owner.Next
 * before returning. The animated ones count the characters they start and call Next from a shared
 * completion callback when that count reaches zero, or at once when there is nothing to wait for.
 * Cmd_Quake runs a timer across repeated Play calls, and the window and entrance commands never
 * call Next themselves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 登場人物の表示する画像を変更するコマンド.
/// </summary>
public class Cmd_Img : Command
{
	/// <summary>
	/// Bit flags for the slots that get the image; Play tests the L, C and R bits separately, so
	/// one command can update several slots.
	/// </summary>
	private TalkTarget.TARGET target;
	private TalkTarget.Layer layer;
	private string file_name = string.Empty;
	/// <summary>
	/// Set from ParseParameter's isRemote argument. It chooses between a GameManager prologue
	/// texture looked up by remote_image_index and a Resources load by file_name.
	/// </summary>
	bool is_remote_image;
	/// <summary>
	/// Holds the prologue texture index when the image is remote. Play also passes it to
	/// SetCharacterTransform and uses it as the key into the owner's scale dictionary, whether or
	/// not the image is remote.
	/// </summary>
	int remote_image_index;
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_Img(TalkStoryManager _owner) : base(_owner) {
	}
	
	/// <summary>
	/// コマンドのパラメータを解析し初期化する.
	/// </summary>
	public bool ParseParameter(string[] items, bool isRemote = false)
	{
		this.is_remote_image = isRemote;
		// Target and layer are both parsed from the argument at index 1. idx only advances after
		// both, so the image name or index is read from index 2.
		int idx = 1;
		
		// 変更対象のフラグを解析
		this.target = TalkTarget.ParseTarget(TalkStoryUtil.GetParamString(items, idx));
	
		this.layer = TalkTarget.ParseLayer(TalkStoryUtil.GetParamString(items, idx));
		idx++;
	
		// 変更する画像の名前
		bool parsed = true;
		// Only the remote form can fail. A non-integer index makes int.TryParse return false, and
		// ParseParameter returns that result; the failed parse leaves remote_image_index at 0. The
		// local form always returns true.
		if(isRemote)
		{
			parsed = int.TryParse(TalkStoryUtil.GetParamString(items, idx), out remote_image_index);
		}
		else
		{
			file_name = TalkStoryUtil.GetParamString(items, idx);
		}
		return parsed;
	}
	
	/// <summary>
	/// コマンドの実行.
	/// </summary>
	public override void Play()
	{
		// The texture stays null when GameManager has no prologue texture for the index. That null
		// is still passed to SetTexture for every flagged slot.
		Texture texture = null;
		if(is_remote_image)
		{
			if(EL_Singleton<GameManager>.GetInstance().HasCurrentPrologueTexture(remote_image_index))
			{
				texture = EL_Singleton<GameManager>.GetInstance().GetCurrentPrologueTexture(remote_image_index);
			}
		}
		else
		{
			// 新しい画像
			texture = (Texture)Resources.Load( "Textures/NPCStory/" + this.file_name);
		}
		
		// 左
		if ((this.target & TalkTarget.TARGET.L) != 0) {
			owner.TargetLeft.SetTexture( texture,this.layer);
			// When owner.dl_image_count is above zero, the layer's transform in this slot is also
			// set from the index and the remote flag.
			if(owner.dl_image_count > 0)
			{
				owner.TargetLeft.SetCharacterTransform(this.layer,remote_image_index,is_remote_image);
			}
			// A scale stored for the index in owner.dl_image_index_scale_dic is applied directly
			// to the layer. The ContainsKey check guards the dictionary indexer, which throws
			// KeyNotFoundException on a missing key.
			if(owner.dl_image_index_scale_dic.ContainsKey(remote_image_index))
			{
				Vector3 scale = owner.dl_image_index_scale_dic[remote_image_index];
				owner.TargetLeft.SetScaleDirect(this.layer,scale);	
			}
		}

		// 中央
		if ((this.target & TalkTarget.TARGET.C) != 0) {
			// The center slot goes through the same three steps as the left: texture, then
			// optional transform, then optional scale.
			owner.TargetCenter.SetTexture( texture, this.layer);
			if(owner.dl_image_count > 0)
			{
				owner.TargetCenter.SetCharacterTransform(this.layer,remote_image_index,is_remote_image);
			}
			if(owner.dl_image_index_scale_dic.ContainsKey(remote_image_index))
			{
				Vector3 scale = owner.dl_image_index_scale_dic[remote_image_index];
				owner.TargetCenter.SetScaleDirect(this.layer,scale);	
			}
		}

		// 右
		if ((this.target & TalkTarget.TARGET.R) != 0) {
			// The right slot repeats the same sequence; all flagged slots are updated within this
			// single Play call.
			owner.TargetRight.SetTexture( texture,this.layer);
			if(owner.dl_image_count > 0)
			{
				owner.TargetRight.SetCharacterTransform(this.layer,remote_image_index,is_remote_image);
			}
			if(owner.dl_image_index_scale_dic.ContainsKey(remote_image_index))
			{
				Vector3 scale = owner.dl_image_index_scale_dic[remote_image_index];
				owner.TargetRight.SetScaleDirect(this.layer,scale);	
			}
		}
		
		// 次のコマンドへ.
		owner.Next();
	}
}

/// <summary>
/// 登場人物の表示する画像を変更するコマンド.(チュートリアル用)
/// </summary>
public class Cmd_Img_Tutorial : Command
{
	/// <summary>
	/// Same target/layer pair as Cmd_Img, but the image comes from the tutorial dictionary, keyed
	/// by file_name.
	/// </summary>
	private TalkTarget.TARGET target;
	private TalkTarget.Layer layer;
	private string file_name = string.Empty;
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_Img_Tutorial(TalkStoryManager _owner) : base(_owner) {
	}
		
	/// <summary>
	/// 対象となる画像名の返し.
	/// </summary>
	/// <value>The name of the file.</value>
	public string FileName {
		// Read-only access to the dictionary key parsed from argument index 2.
		get { 
			return file_name;
		}
	}
	
	/// <summary>
	/// コマンドのパラメータを解析し初期化する.
	/// </summary>
	public void ParseParameter(string[] items)
	{
		int idx = 1;

		// 変更対象のフラグを解析
		this.target = TalkTarget.ParseTarget(TalkStoryUtil.GetParamString(items, idx));
	
		// As in Cmd_Img, target and layer both come from index 1, and the file name comes from
		// index 2.
		this.layer = TalkTarget.ParseLayer(TalkStoryUtil.GetParamString(items, idx));
		idx++;
	
		// 変更する画像の名前
		{
			this.file_name = TalkStoryUtil.GetParamString(items, idx);
		}
	}
	
	/// <summary>
	/// コマンドの実行.
	/// </summary>
	public override void Play()
	{		
		// The dictionary is read from the TalkStoryManager singleton, not from owner. When it is
		// null, no slot is changed and the script simply advances.
		Dictionary<string,Texture2D> img_data = EL_Singleton<TalkStoryManager>.GetInstance().TutorialImageDict;		
		if(img_data == null)
		{
			owner.Next();
			return;
		}

		// 左
		if ((this.target & TalkTarget.TARGET.L) != 0) {
			// If file_name is not in the dictionary, a fixed NPCStory texture loaded from
			// Resources is used instead. Only this fallback branch checks the slot for null, so
			// the found-key branch expects TargetLeft to exist.
			if(img_data.ContainsKey(this.file_name))
			{
				owner.TargetLeft.SetTexture(img_data[this.file_name] as Texture,this.layer);
			}
			else
			{
				if(owner.TargetLeft != null)
				{
					owner.TargetLeft.SetTexture((Texture)Resources.Load("Textures/NPCStory/wiz_normal02_main_l"), this.layer);
				}
			}
		}

		// 中央
		if ((this.target & TalkTarget.TARGET.C) != 0) {
			// The center slot gets the same lookup and the same fixed fallback texture.
			if(img_data.ContainsKey(this.file_name))
			{
				owner.TargetCenter.SetTexture(img_data[this.file_name] as Texture, this.layer);
			}
			else
			{
				if(owner.TargetCenter != null)
				{
					owner.TargetCenter.SetTexture((Texture)Resources.Load("Textures/NPCStory/wiz_normal02_main_l"), this.layer);
				}
			}
		}

		// 右
		if ((this.target & TalkTarget.TARGET.R) != 0) {
			// The right slot gets the same lookup and the same fixed fallback texture.
			if(img_data.ContainsKey(this.file_name))
			{
				owner.TargetRight.SetTexture(img_data[this.file_name] as Texture,this.layer);
			}
			else
			{
				if(owner.TargetRight != null)
				{
					owner.TargetRight.SetTexture((Texture)Resources.Load("Textures/NPCStory/wiz_normal02_main_l"), this.layer);
				}
			}
		}
		
		
		// 次のコマンドへ.
		owner.Next();
	}
}


/// <summary>
/// キャラクターの名前を設定するコマンド.
/// </summary>
public class Cmd_Name : Command
{
	private TalkTarget.TARGET target;
	private string name = string.Empty;
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_Name(TalkStoryManager _owner) : base(_owner) {
	}
	
	/// <summary>
	/// コマンドのパラメータを解析し初期化する.
	/// </summary>
	public void ParseParameter(string[] items)
	{
		// items is indexed directly here rather than through GetParamString. A line with fewer
		// than three elements therefore throws IndexOutOfRangeException.
		int idx = 1;
		
		// 変更対象のキャラクター
		this.target = TalkTarget.ParseTarget(items[idx]);
		idx++;
		
		// 変更する名前(台詞)
		this.name = items[idx];
		idx++;
	}

	/// <summary>
	/// コマンドの実行.
	/// </summary>
	public override void Play()
	{
		// The flag set and the name text go to NameController unchanged, and the command advances
		// in the same call.
		owner.NameController.SetName(this.target, this.name);
		
		// 次のコマンドへ.
		owner.Next();
	}
}

/// <summary>
/// キャラクターの名前欄のON/OFFを切り替えるコマンド.
/// </summary>
public class Cmd_NameDisplay : Command
{
	/// <summary>
	/// Nothing in this class sets this flag. Play copies its value, false by default, to
	/// NameController.nameFlag.
	/// </summary>
	public bool flag = false;
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_NameDisplay(TalkStoryManager _owner) : base(_owner) {
	}
	
	/// <summary>
	/// コマンドの実行.
	/// </summary>
	public override void Play()
	{
		owner.NameController.nameFlag = this.flag;
		
		// 次のコマンドへ.
		owner.Next();
	}
}

/// <summary>
/// シーン全体を震えさせるコマンド.
/// </summary>
public class Cmd_Quake : Command
{
	// 継続時間.
	public float duration = 5.0f;

	// 継続時間（残り）.
	private float restTime = 5.0f;

	// ブレ幅.
	public float rangeX = 5.0f;
	public float rangeY = 5.0f;
	
	// 初次更新判定
	private bool is_initialized = false;
	public string name = string.Empty;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_Quake(TalkStoryManager _owner) : base(_owner) {
	}

	/// <summary>
	/// コマンドの実行.
	/// </summary>
	public override void Play()
	{
		// 初回実行時の処理.
		if (!this.is_initialized) {
			// The first call copies duration into restTime and raises owner.PlayRepeateDly. Next
			// is only called once restTime runs out, so the shake moves forward only as long as
			// Play keeps being called.
			this.restTime = this.duration;
			owner.PlayRepeateDly = true;
			this.is_initialized = true;
		}

		// ブレ幅を加算して次の処理に回す.
		if (this.restTime <= 0.0f) {
			// ブレ幅をリセット.
			owner.PlayRepeateDly = false;
			// When time is up, owner.AdjustAll goes back to the origin before the script advances,
			// so later commands see it unshaken. A null AdjustAll only skips the move.
			if (owner.AdjustAll != null) {
				owner.AdjustAll.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
			}
			
			owner.Next();
		}
		else {
			// ブレ幅計算.
			float x = (UnityEngine.Random.value * rangeX * 2.0f) - rangeX ;
			// Each offset is uniform in [-range, +range). For example, with rangeX 5 and
			// Random.value 0.3, x = 0.3 * 10 - 5 = -2. Each call picks a new random offset;
			// offsets do not add up.
			float y = (UnityEngine.Random.value * rangeY * 2.0f) - rangeY ;

			// ブレ幅加算.
			if (owner.AdjustAll != null) {
				owner.AdjustAll.transform.localPosition = new Vector3 (x, y, 0.0f);
			}
			
			// restTime drops by the frame time on each call. With duration 5 at 60 frames per
			// second, about 300 calls pass before the reset branch runs.
			this.restTime -= Time.deltaTime;
		}
	}
}

/// <summary>
/// キャラクター画像を揺らすコマンド.
/// </summary>
public class Cmd_QuakeImage : Command
{
    // パラメタ : 対象となるキャラクター
    private CommandTargetData[] targetDataArray;

    // パラメタ : 継続時間.
    private float duration = 5.0f;

    // パラメタ : 揺れ幅.
    private float rangeX = 5.0f;
    private float rangeY = 5.0f;
	
	/// <summary>
	/// 待ち
	/// </summary>
	private Queue<TalkCharacter> targetQueue = new Queue<TalkCharacter>();
	/// <summary>
	/// Count of characters whose quake has started but not yet reported back. Play resets it, and
	/// OnCompleted decrements it.
	/// </summary>
	private int duringCount = 0;
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_QuakeImage(TalkStoryManager _owner) : base(_owner) {
	}
	
	/// <summary>
	/// コマンドのパラメータを解析し初期化する.
	/// </summary>
	public void ParseParameter(string[] items)
	{
		int idx = 1;
		
	    // 変更対象のキャラクター(複数指定あり)
		string targetListStr = TalkStoryUtil.GetParamString(items, idx);
		// ParseTargetDatas turns one argument into several target/layer pairs, which Play walks in
		// order.
		targetDataArray = TalkStoryUtil.ParseTargetDatas(targetListStr);
		idx++;
		
	    // 経過時間
		float.TryParse(TalkStoryUtil.GetParamString(items, idx), out duration);
		idx++;
		
	    // 移動幅
		float.TryParse(TalkStoryUtil.GetParamString(items, idx), out rangeX);
		idx++;
		// A failed float.TryParse writes 0. A missing or bad duration therefore becomes 0, which
		// Play treats as a shake with no end; missing ranges also become 0.
		float.TryParse(TalkStoryUtil.GetParamString(items, idx), out rangeY);
		idx++;
	}
	
    /// <summary>
    /// コマンドの実行.
    /// </summary>
    public override void Play()
    {
		// 完了通知用
		System.Action waitAction = null;
		// A duration of zero or less means the command does not wait: duration becomes
		// float.MaxValue and the command advances right after starting the shakes.
		if (duration > 0.0f)
		{
			waitAction = OnCompleted;
		}
		else
		{
			// 強制的にセットする
			duration = float.MaxValue;
		}
	
		// キューの登録数
		duringCount = 0;
        // キャラクターをキューから取り出しキャラクター毎に処理する
        if(targetDataArray != null && targetDataArray.Length > 0)
        {
            int targetMax = targetDataArray.Length;
            // Every matching character is queued and counted before any quake starts. duringCount
            // therefore already holds the full total when the first completion callback can
            // arrive, even if one fires immediately.
            for (int i=0; i<targetMax; i++)
            {
                TalkTarget.TARGET target = targetDataArray[i].target;
                TalkTarget.Layer layer = targetDataArray[i].layer;

                // 左
                if ((target & TalkTarget.TARGET.L) != 0
                    && owner.TargetLeft != null)
                {
                    // GetCharaObjects returns one layer's objects in the slot. Objects without a
                    // TalkCharacter are neither queued nor counted.
                    GameObject[] objs = owner.TargetLeft.GetCharaObjects(layer);
                    foreach(GameObject o in objs)
                    {
                        TalkCharacter next = o.GetComponent<TalkCharacter>();
                        if(next != null)
                        {
							targetQueue.Enqueue(next);
							duringCount++;
                        }
                    }
                }

                // 中央
                if ((target & TalkTarget.TARGET.C) != 0
                    && owner.TargetCenter != null)
                {
                    GameObject[] objs = owner.TargetCenter.GetCharaObjects(layer);
                    foreach(GameObject o in objs)
                    {
                        TalkCharacter next = o.GetComponent<TalkCharacter>();
                        if(next != null)
                        {
							targetQueue.Enqueue(next);
							duringCount++;
                        }
                    }
                }

                // 右
                if ((target & TalkTarget.TARGET.R) != 0
                    && owner.TargetRight != null)
                {
                    GameObject[] objs = owner.TargetRight.GetCharaObjects(layer);
                    foreach(GameObject o in objs)
                    {
                        TalkCharacter next = o.GetComponent<TalkCharacter>();
                        if(next != null)
                        {
							targetQueue.Enqueue(next);
							duringCount++;
                        }
                    }
                }
			}
        }
		
		// With no characters found, nothing will ever call back, so the command has to advance by
		// itself below.
		if(duringCount == 0) waitAction = null;
		// キューが空になるまで実行する
		while(targetQueue.Count > 0)
		{
			TalkCharacter target = targetQueue.Dequeue();
			// Each character gets OnCompleted as its callback. For example, two characters on the
			// left and one on the right give duringCount 3, and the third completion calls Next.
			target.Quake(duration, rangeX, rangeY, OnCompleted) ;
		}
		
		// コマンド終了待ちがない場合(待ち時間 0s)
		if(waitAction == null)
			owner.Next();
	}
	
		/// <summary>
		/// すべての移動コマンドが終了すると実行
		/// </summary>
		private void OnCompleted()
		{
			// コマンドの終了をカウントして、０になったら次のコマンドへ
			this.duringCount--;
			// Using <= rather than == means the command still advances if the count has already
			// dropped below zero.
			if(duringCount <= 0)
			{
				owner.Next();
			}
		}
}


/// <summary>
/// キャラクターの揺れを停止するコマンド.
/// </summary>
public class Cmd_StopQuakeImage : Command
{
    // パラメタ : 対象となるキャラクター
    private CommandTargetData[] targetDataArray;
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_StopQuakeImage(TalkStoryManager _owner) : base(_owner) {
	}
	
	/// <summary>
	/// コマンドのパラメータを解析し初期化する.
	/// </summary>
	public void ParseParameter(string[] items)
	{
		int idx = 1;
		
	    // 変更対象のキャラクター(複数指定あり)
		string targetListStr = TalkStoryUtil.GetParamString(items, idx);
		// Only the target list is read; the stop needs no timing arguments.
		targetDataArray = TalkStoryUtil.ParseTargetDatas(targetListStr);
		idx++;
	}
	
    /// <summary>
    /// コマンドの実行.
    /// </summary>
    public override void Play()
    {
        // キャラクターをキューから取り出しキャラクター毎に処理する
        if(targetDataArray != null && targetDataArray.Length > 0)
        {
            int targetMax = targetDataArray.Length;
            for (int i=0; i<targetMax; i++)
            {
                TalkTarget.TARGET target = targetDataArray[i].target;
                TalkTarget.Layer layer = targetDataArray[i].layer;
				
	            // 左
	            if ((target & TalkTarget.TARGET.L) != 0
	                && owner.TargetLeft != null)
	            {
	                GameObject[] objs = owner.TargetLeft.GetCharaObjects(layer);
	                foreach(GameObject o in objs)
	                {
	                    TalkCharacter target_char = o.GetComponent<TalkCharacter>();
	                    if(target_char != null)
	                    {
	                        // StopQuake is called on each matching character and nothing is
	                        // awaited, so Next runs straight after the loop.
	                        target_char.StopQuake();
	                    }
	                }
	            }

	            // 中央
	            if ((target & TalkTarget.TARGET.C) != 0
	                && owner.TargetCenter != null)
	            {
	                GameObject[] objs = owner.TargetCenter.GetCharaObjects(layer);
	                foreach(GameObject o in objs)
	                {
	                    TalkCharacter target_char = o.GetComponent<TalkCharacter>();
	                    if(target_char != null)
	                    {
	                        target_char.StopQuake();
	                    }
	                }
	            }

	            // 右
	            if ((target & TalkTarget.TARGET.R) != 0
	                && owner.TargetRight != null)
	            {
	                GameObject[] objs = owner.TargetRight.GetCharaObjects(layer);
	                foreach(GameObject o in objs)
	                {
	                    TalkCharacter target_char = o.GetComponent<TalkCharacter>();
	                    if(target_char != null)
	                    {
	                        target_char.StopQuake();
	                    }
	                }
	            }
			}
        }
		
		// 次のコマンドへ.
		owner.Next();
	}
}

/// <summary>
/// キャラクターのアルファを変更するするコマンド.
/// </summary>
public class Cmd_SetTargetAlpha : Command
{
    // パラメタ : 対象キャラクター
    private CommandTargetData[] targetDataArray;
    // パラメタ : 経過時間 
    private float fadeTime;
    // パラメタ : 終了アルファ値
    private float targetAlpha;
	// パラメタ : 戻り値を待つか
	private bool isWait = true;

	// オブジェクトを待つ
	private Queue<TalkCharacter> targetQueue = new Queue<TalkCharacter>();
	
	// キューの登録数
	private int duringCount = 0;
	/// <summary>
	/// Wait-argument text that turns waiting off. An empty argument, or any other text, keeps
	/// isWait true.
	/// </summary>
	private const string NONE = "NONE";
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_SetTargetAlpha(TalkStoryManager _owner) : base(_owner) {
	}
	
	/// <summary>
	/// コマンドのパラメータを解析し初期化する.
	/// </summary>
	public void ParseParameter(string[] items)
	{
		int idx = 1;
		
	    // 変更対象のキャラクター(複数指定あり)
	    string targetListStr = TalkStoryUtil.GetParamString(items, idx);
		// Targets come from index 1, fade time from index 2, end alpha from index 3, and the wait
		// flag from index 4.
		this.targetDataArray = TalkStoryUtil.ParseTargetDatas(targetListStr);
		idx++;

	    // フェード時間
		if (!float.TryParse(items[idx], out fadeTime)) {
			// Fade time and alpha index items directly, so a line shorter than four elements
			// throws here. Text that cannot be parsed gives a fade time of 0.
			fadeTime = 0.0f;
		}
		idx++;

	    // 終了アルファ値
		if (!float.TryParse(items[idx], out targetAlpha)) {
			// Text that cannot be parsed gives an end alpha of 1, fully opaque.
			targetAlpha = 1.0f;
		}
		idx++;

		
		// 戻り値
		string wait = TalkStoryUtil.GetParamString(items, idx).Trim();
		// After trimming, only the exact text NONE turns waiting off; a blank argument leaves the
		// default true.
		if (wait.Length > 0) {
			this.isWait = wait != NONE;
		}
	}
	
    /// <summary>
    /// コマンドの実行.
    /// </summary>
    public override void Play()
    {		
		// キューの登録数
		duringCount = 0;

		// 待ち設定あり
		System.Action waitAction = null;
		
		if(targetDataArray != null && targetDataArray.Length > 0)
		{
			// With waiting off, AlphaFade gets a null callback and the command advances right
			// after starting the fades.
			if (this.isWait)
			{
				waitAction = OnCompleted;
			}
			
	        // キャラクターをキューから取り出しキャラクター毎に処理する
	        int targetMax = targetDataArray.Length;

	        for (int i=0; i<targetMax; i++)
	        {
	            TalkTarget.TARGET target = targetDataArray[i].target;
				TalkTarget.Layer layer = targetDataArray[i].layer;
				
	            // 左
	            if ((target & TalkTarget.TARGET.L) != 0
	                && owner.TargetLeft != null)
	            {
	                // Layer objects without a TalkCharacter are skipped, so they add nothing to
	                // the count the callback waits on.
	                GameObject[] objs = owner.TargetLeft.GetCharaObjects(layer);
	                foreach(GameObject o in objs)
	                {
	                    TalkCharacter target_char = o.GetComponent<TalkCharacter>();
	                    if(target_char != null)
	                    {
							targetQueue.Enqueue(target_char);
							duringCount++;
	                    }
	                }
	            }

	            // 中央
	            if ((target & TalkTarget.TARGET.C) != 0
	                && owner.TargetCenter != null)
	            {
	                GameObject[] objs = owner.TargetCenter.GetCharaObjects(layer);
	                foreach(GameObject o in objs)
	                {
	                    TalkCharacter target_char = o.GetComponent<TalkCharacter>();
	                    if(target_char != null)
	                    {
							targetQueue.Enqueue(target_char);
							duringCount++;
	                    }
	                }
	            }

	            // 右
	            if ((target & TalkTarget.TARGET.R) != 0
	                && owner.TargetRight != null)
	            {
	                GameObject[] objs = owner.TargetRight.GetCharaObjects(layer);
	                foreach(GameObject o in objs)
	                {
	                    TalkCharacter target_char = o.GetComponent<TalkCharacter>();
	                    if(target_char != null)
	                    {
							targetQueue.Enqueue(target_char);
							duringCount++;
	                    }
	                }
	            }
			}
		}
        
		// When nothing was queued, there is no callback to wait for, so the command advances
		// directly.
		if(duringCount == 0) waitAction = null;
		// キューにある処理を実行
        while(targetQueue.Count > 0)
        {
			TalkCharacter target = targetQueue.Dequeue();
			// Every character receives the same callback. With isWait set and three characters,
			// Next runs when the third fade finishes.
			target.AlphaFade(fadeTime, targetAlpha, waitAction);
		}

		if(waitAction == null)
			owner.Next();
	}
	
		/// <summary>
		/// すべての移動コマンドが終了すると実行
		/// </summary>
		private void OnCompleted()
		{
			// コマンドの終了をカウントして、０になったら次のコマンドへ
			this.duringCount--;
			if(duringCount <= 0)
			{
				owner.Next();
			}
		}
}

/// <summary>
/// キャラクター画像を移動させるコマンド.
/// </summary>
public class Cmd_MoveImage : Command
{
    // パラメタ : 対象となるキャラクター
    private CommandTargetData[] targetDataArray;

    // パラメタ : 移動時間.
    private float duration = 5.0f;

    // パラメタ : 移動量.
	private float deltaX = 0;
	/// <summary>
	/// Offsets passed as they are to TalkCharacter.Move; they stay 0 when not given.
	/// </summary>
	private float deltaY = 0;

	// パラメタ: 移動の種類
	private const string EASETYPE_LINNER = "LINNER";
	private const string EASETYPE_IN = "EASEIN";
	private const string EASETYPE_OUT = "EASEOUT";
	private const string EASETYPE_INOUT = "EASEINOUT";
	/// <summary>
	/// The three eased names map to iTween cubic curves. LINNER has no case, so it and any unknown
	/// name keep the linear default.
	/// </summary>
	private iTween.EaseType easeType = iTween.EaseType.linear;

	// 完了後にコマンドを動かすかどうか
	private bool isWait = false;
	/// <summary>
	/// Any wait text other than exactly NONE, including an empty one, sets isWait true.
	/// </summary>
	private const string NONE = "NONE";
	
	// 移動対象を積むキュー
	private Queue<TalkCharacter> targetQueue = new Queue<TalkCharacter>();
	
	// キューの登録数
	private int duringCount = 0;

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public Cmd_MoveImage(TalkStoryManager _owner) : base(_owner)
    {
	}

    /// <summary>
    /// コマンドのパラメータを解析し初期化する.
    /// </summary>
    public void ParseParameter(string[] items)
    {
		int idx = 1;
		
    	// 変更対象のキャラクター(複数指定あり)
		string targetListStr = TalkStoryUtil.GetParamString(items, idx);
		// Argument order: targets at 1, duration at 2, offsets at 3 and 4, ease at 5, wait flag at
		// 6.
		targetDataArray = TalkStoryUtil.ParseTargetDatas(targetListStr);
		idx++;
		
    	// 移動経過時間
		float.TryParse(TalkStoryUtil.GetParamString(items, idx), out duration);
		idx++;
		
    	// 移動方向
		float.TryParse(TalkStoryUtil.GetParamString(items, idx), out deltaX);
		idx++;
		// Each failed float.TryParse writes 0, so a missing duration or offset becomes 0.
		float.TryParse(TalkStoryUtil.GetParamString(items, idx), out deltaY);
		idx++;
		
		// 移動方法
		string easeTypeTmp = (TalkStoryUtil.GetParamString(items, idx)).Trim();
		// A blank ease argument leaves easeType unchanged; the switch only changes it for the
		// three eased names.
		if (easeTypeTmp.Length > 0) {
			switch (easeTypeTmp) {
			case EASETYPE_IN:{
					this.easeType = iTween.EaseType.easeInCubic; 
					break;
				}
			case EASETYPE_OUT:{
					this.easeType = iTween.EaseType.easeOutCubic;
					break;
				}
			case EASETYPE_INOUT:{
					this.easeType = iTween.EaseType.easeInOutCubic;
					break;
				}
			}
		}
		// idx advances even when no ease was given, so the wait argument is always read from index
		// 6.
		idx++;
		
		// 戻り値
		string wait = (TalkStoryUtil.GetParamString(items, idx)).Trim();
		this.isWait = !wait.Equals(NONE);
    }
	
    /// <summary>
    /// コマンドの実行.
    /// </summary>
    public override void Play()
    {
		// キューの登録数
		duringCount = 0;
		// 終了時に実行する処理
		System.Action onCompleted = null;
		// Without waiting, Move gets a null callback and the command advances right after starting
		// the moves.
		if(isWait) {
			onCompleted = OnCompleted;
		}
		

        if(targetDataArray != null && targetDataArray.Length > 0)
        {
	
	        // キャラクターをキューから取り出しキャラクター毎に処理する
	        int targetMax = targetDataArray.Length;

	        for (int i=0; i<targetMax; i++)
	        {
	            TalkTarget.TARGET target = targetDataArray[i].target;
				TalkTarget.Layer layer = targetDataArray[i].layer;
				
	            // 左
	            if ((target & TalkTarget.TARGET.L) != 0
	                && owner.TargetLeft != null)
	            {
	                GameObject[] objs = owner.TargetLeft.GetCharaObjects(layer);
	                foreach(GameObject o in objs)
	                {
	                    TalkCharacter target_char = o.GetComponent<TalkCharacter>();
	                    if(target_char != null)
	                    {
							targetQueue.Enqueue(target_char);
							duringCount++;
	                    }
	                }
	            }

	            // 中央
	            if ((target & TalkTarget.TARGET.C) != 0
	                && owner.TargetCenter != null)
	            {
	                GameObject[] objs = owner.TargetCenter.GetCharaObjects(layer);
	                foreach(GameObject o in objs)
	                {
	                    TalkCharacter target_char = o.GetComponent<TalkCharacter>();
	                    if(target_char != null)
	                    {
							targetQueue.Enqueue(target_char);
							duringCount++;
	                    }
	                }
	            }

	            // 右
	            if ((target & TalkTarget.TARGET.R) != 0
	                && owner.TargetRight != null)
	            {
	                GameObject[] objs = owner.TargetRight.GetCharaObjects(layer);
	                foreach(GameObject o in objs)
	                {
	                    TalkCharacter target_char = o.GetComponent<TalkCharacter>();
	                    if(target_char != null)
	                    {
							targetQueue.Enqueue(target_char);
							duringCount++;
	                    }
	                }
	            }
			}
		}
		// With no characters queued, the callback is dropped so the command advances at once
		// rather than waiting forever.
		if(duringCount == 0) onCompleted = null;
		// キューの処理を実行
		while(targetQueue.Count > 0)
		{
			TalkCharacter target_char = targetQueue.Dequeue();
			
			// Every character receives the same onCompleted. OnCompleted calls Next once
			// duringCount, the number of characters started, has counted down to zero.
			target_char.Move(duration, deltaX, deltaY, this.easeType, onCompleted);
		}
		
		// 完了待ちがない場合は次のコマンドへ
		if (onCompleted == null) {
			owner.Next();
		}
	}
	
	/// <summary>
	/// すべての移動コマンドが終了すると実行
	/// </summary>
	private void OnCompleted()
	{
		// コマンドの終了をカウントして、０になったら次のコマンドへ
		this.duringCount--;
		if(duringCount <= 0)
		{
			owner.Next();
		}
	}
}


/// <summary>
/// キャラクター画像を往復させるコマンド.
/// </summary>
public class Cmd_PingPong : Command
{

    // パラメタ : 対象となるキャラクター
    private CommandTargetData[] targetDataArray;

    // パラメタ : 移動時間.
    private float duration = 5.0f;

    // パラメタ : 移動量.
    private float rangeX = 5.0f;
    private float rangeY = 5.0f;

    // 移動用スピード.
    private float speed = 0.5f;
	
	/// <summary>
	/// 待ち
	/// </summary>
	private Queue<TargetCmd> targetQueue = new Queue<TargetCmd>();
	private int duringCount = 0;
	
	/// <summary>
	/// Pairs a character with the absolute turn point it swings toward; Play fixes that point when
	/// it queues the character.
	/// </summary>
	private struct TargetCmd
	{
		public float x;
		public float y;
		public TalkCharacter target;
		
		public TargetCmd(TalkCharacter target, float x, float y)
		{
			this.x = x;
			this.y = y;
			this.target = target;
		}
	}
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_PingPong(TalkStoryManager _owner) : base(_owner) {
	}
	
	/// <summary>
	/// コマンドのパラメータを解析し初期化する.
	/// </summary>
	public void ParseParameter(string[] items)
	{
		// Targets at 1, duration at 2, ranges at 3 and 4, speed at 5.
		int idx = 1;
		
	    // 変更対象のキャラクター(複数指定あり)
		string targetListStr = TalkStoryUtil.GetParamString(items, idx);
		targetDataArray = TalkStoryUtil.ParseTargetDatas(targetListStr);
		idx++;
		
	    // 移動経過時間
		float.TryParse(TalkStoryUtil.GetParamString(items, idx), out duration);
		idx++;
		
	    // 移動方向
		float.TryParse(TalkStoryUtil.GetParamString(items, idx), out rangeX);
		idx++;
		// Each failed TryParse writes 0, so a missing speed replaces the 0.5 default with 0, and
		// missing ranges put the turn point at the current position.
		float.TryParse(TalkStoryUtil.GetParamString(items, idx), out rangeY);
		idx++;

	    // 移動スピード
		float.TryParse(TalkStoryUtil.GetParamString(items, idx), out speed);
		idx++;
	}
	
    /// <summary>
    /// コマンドの実行.
    /// </summary>
    public override void Play()
    {
		// 完了通知用
		System.Action waitAction = null;
		// Zero or negative duration means the swing has no end. The command then passes a null
		// callback and advances at once.
		if (duration > 0.0f)
		{
			waitAction = OnCompleted;
		}
		else
		{
			// 強制的にセットする
			duration = float.MaxValue;
		}
	
		// キューの登録数
		duringCount = 0;
		
        // キャラクターをキューから取り出しキャラクター毎に処理する
        if(targetDataArray != null && targetDataArray.Length > 0)
        {
            int targetMax = targetDataArray.Length;
            for (int i=0; i<targetMax; i++)
            {
                TalkTarget.TARGET target = targetDataArray[i].target;
	            TalkTarget.Layer layer = targetDataArray[i].layer;

                // 左
                if ((target & TalkTarget.TARGET.L) != 0
                    && owner.TargetLeft != null)
                {
                    GameObject[] objs = owner.TargetLeft.GetCharaObjects(layer);
                    foreach(GameObject o in objs)
                    {
						// The turn point is the object's current local position plus the range. At
						// x 100 with rangeX 20, the character swings toward 120. It is computed
						// before the TalkCharacter check, and objects without one are then
						// skipped.
						float x = o.transform.localPosition.x + rangeX;
						float y = o.transform.localPosition.y + rangeY;
					
	                    TalkCharacter next = o.GetComponent<TalkCharacter>();
	                    if(next != null)
	                    {
							TargetCmd tcmd = new TargetCmd(next, x, y);
							targetQueue.Enqueue(tcmd) ;
							duringCount ++;
	                    }
                    }
                }
				
                // 中央
                if ((target & TalkTarget.TARGET.C) != 0
                    && owner.TargetCenter != null)
                {
                    GameObject[] objs = owner.TargetCenter.GetCharaObjects(layer);
                    foreach(GameObject o in objs)
                    {
						float x = o.transform.localPosition.x + rangeX;
						float y = o.transform.localPosition.y + rangeY;
					
	                    TalkCharacter next = o.GetComponent<TalkCharacter>();
	                    if(next != null)
	                    {
							TargetCmd tcmd = new TargetCmd(next, x, y);
							targetQueue.Enqueue(tcmd) ;
							duringCount ++;
	                    }
                    }
                }
				
                // 右
                if ((target & TalkTarget.TARGET.R) != 0
                    && owner.TargetRight != null)
                {
                    GameObject[] objs = owner.TargetRight.GetCharaObjects(layer);
                    foreach(GameObject o in objs)
                    {
						float x = o.transform.localPosition.x + rangeX;
						float y = o.transform.localPosition.y + rangeY;
					
	                    TalkCharacter next = o.GetComponent<TalkCharacter>();
	                    if(next != null)
	                    {
							TargetCmd tcmd = new TargetCmd(next, x, y);
							targetQueue.Enqueue(tcmd) ;
							duringCount ++;
	                    }
                    }
                }
            }
        }
		
		// With no characters found, no callback can arrive, so the command advances directly.
		if(duringCount == 0) waitAction = null;
		// キューが空になるまで実行する
		while(targetQueue.Count > 0)
		{
			TargetCmd tcmd = targetQueue.Dequeue();
			// PingPong receives waitAction, which is null for an endless swing, so only swings
			// with a set duration report back through OnCompleted.
			tcmd.target.PingPong(duration, tcmd.x, tcmd.y, speed, waitAction) ;
		}
		// コマンド終了待ちがない場合(待ち時間 0s)
		if(waitAction == null)
			owner.Next();
	}
	
		/// <summary>
		/// すべての移動コマンドが終了すると実行
		/// </summary>
		private void OnCompleted()
		{
			// コマンドの終了をカウントして、０になったら次のコマンドへ
			this.duringCount--;
			// Next is called when the last started swing reports back; <= also covers a count that
			// has gone below zero.
			if(duringCount <= 0)
			{
				owner.Next();
			}
		}
}


/// <summary>
/// キャラクター画像の往復を停止するコマンド.
/// </summary>
public class Cmd_StopPingPong : Command
{
    // パラメタ : 対象となるキャラクター
    private CommandTargetData[] targetDataArray;
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_StopPingPong(TalkStoryManager _owner) : base(_owner) {
	}
	
	/// <summary>
	/// コマンドのパラメータを解析し初期化する.
	/// </summary>
	public void ParseParameter(string[] items)
	{
		int idx = 1;
		
	    // 変更対象のキャラクター(複数指定あり)
		string targetListStr = TalkStoryUtil.GetParamString(items, idx);
		// Only the target list is read; the stop takes no timing arguments.
		targetDataArray = TalkStoryUtil.ParseTargetDatas(targetListStr);
		idx++;
	}
	
    /// <summary>
    /// コマンドの実行.
    /// </summary>
    public override void Play()
    {
        // キャラクターをキューから取り出しキャラクター毎に処理する
        if(targetDataArray != null && targetDataArray.Length > 0)
        {
            int targetMax = targetDataArray.Length;
            for (int i=0; i<targetMax; i++)
            {
                TalkTarget.TARGET target = targetDataArray[i].target;
	            TalkTarget.Layer layer = targetDataArray[i].layer;

	            // 左
	            if ((target & TalkTarget.TARGET.L) != 0
	                && owner.TargetLeft != null)
	            {
	                GameObject[] objs = owner.TargetLeft.GetCharaObjects(layer);
	                foreach(GameObject o in objs)
	                {
	                    TalkCharacter target_char = o.GetComponent<TalkCharacter>();
	                    if(target_char != null)
	                    {
	                        // StopPingPong is called on every matching character without waiting,
	                        // then Next runs after the loop.
	                        target_char.StopPingPong();
	                    }
	                }
	            }

	            // 中央
	            if ((target & TalkTarget.TARGET.C) != 0
	                && owner.TargetCenter != null)
	            {
	                GameObject[] objs = owner.TargetCenter.GetCharaObjects(layer);
	                foreach(GameObject o in objs)
	                {
	                    TalkCharacter target_char = o.GetComponent<TalkCharacter>();
	                    if(target_char != null)
	                    {
	                        target_char.StopPingPong();
	                    }
	                }
	            }

	            // 右
	            if ((target & TalkTarget.TARGET.R) != 0
	                && owner.TargetRight != null)
	            {
	                GameObject[] objs = owner.TargetRight.GetCharaObjects(layer);
	                foreach(GameObject o in objs)
	                {
	                    TalkCharacter target_char = o.GetComponent<TalkCharacter>();
	                    if(target_char != null)
	                    {
	                        target_char.StopPingPong();
	                    }
	                }
	            }
			}
        }
		
		// 次のコマンドへ.
		owner.Next();
	}
}



/// <summary>
/// ウィンドウを開くコマンド.
/// </summary>
public class Cmd_Open : Command
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_Open(TalkStoryManager _owner) : base(_owner) {
	}
	
	/// <summary>
	/// コマンドの実行.
	/// </summary>
	public override void Play()
	{
		// Play only asks the owner to open the window and does not call owner.Next itself.
		owner.OpenWindow();
	}
}

/// <summary>
/// ウィンドウを閉じるコマンド.
/// </summary>
public class Cmd_Close : Command
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_Close(TalkStoryManager _owner) : base(_owner) {
	}
	
	/// <summary>
	/// コマンドの実行.
	/// </summary>
	public override void Play()
	{
		// Play only asks the owner to close the window and does not call owner.Next itself.
		owner.CloseWindow();
	}
}

/// <summary>
/// キャラクターの登場アニメーションを再生するコマンド.
/// </summary>
public class Cmd_In : Command
{
	// パラメタ : 対象となるキャラクター
    private CommandTargetData[] targetDataArray;
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Cmd_In(TalkStoryManager _owner) : base(_owner) {
	}
	
	/// <summary>
	/// コマンドのパラメータを解析し初期化する.
	/// </summary>
	public void ParseParameter(string[] items)
	{
		int idx = 1;
		
	    // 変更対象のキャラクター(複数指定あり)
		string targetListStr = TalkStoryUtil.GetParamString(items, idx);
		// Only the target list at index 1 is read.
		targetDataArray = TalkStoryUtil.ParseTargetDatas(targetListStr);
		
	}

	/// <summary>
	/// コマンドの実行.
	/// </summary>
	public override void Play()
	{
		// With no targets, Play returns without starting anything and without calling Next.
		if (targetDataArray == null || targetDataArray.Length <= 0) {
			return;
		}
		int candidateMax = targetDataArray.Length;
		for(int i=0; i<candidateMax; i++)
		{
			TalkTarget.TARGET target = targetDataArray[i].target;
			TalkTarget.Layer layer = targetDataArray[i].layer;
			
			// FocusColor is called with false for each entry's flags before its entrance plays.
			owner.FocusColor(target, false);
			
			// 左
			if ((target & TalkTarget.TARGET.L) != 0)
			{
				DoIn(owner.TargetLeft, layer);
			}
			
			// 中央
			if ((target & TalkTarget.TARGET.C) != 0)
			{
				DoIn(owner.TargetCenter, layer);
			}
			
			// 右
			if ((target & TalkTarget.TARGET.R) != 0)
			{
				DoIn(owner.TargetRight, layer);
			}
		}
	}
	
	/// <summary>
	/// Plays every tween with id "in" on one layer of one slot, counting each in owner.ActionCount,
	/// and marks the slot as displaying in when at least one tween started.
	/// </summary>
	private void DoIn(TalkTarget talkTarget, TalkTarget.Layer layer)
	{
		// Objects come from GetObjects rather than GetCharaObjects, and every SimpleITween
		// component on each object is gathered.
		GameObject[] objs = talkTarget.GetObjects(layer);
		var aniClips = new List<SimpleITween>();
		for(int j=0; j<objs.Length; j++)
		{
			SimpleITween[] next = objs[j].GetComponents<SimpleITween>();
			aniClips.AddRange(next);
		}
		// ActionCount goes up once per started clip. Comparing it with this saved value shows
		// whether any clip started.
		int bkup = owner.ActionCount;
		foreach(var ani in aniClips)
		{
			// Only tweens whose id is exactly "in" are played; all others are left untouched.
			if(ani.id == "in")
			{
				ani.Play();
				owner.ActionCount++;
			}
		}
		if(bkup != owner.ActionCount)
		{
			// The slot is only marked DISPLAYIN when at least one clip started; otherwise its
			// status stays as it was.
			talkTarget.SetCharaStatus(TalkCharaStatus.DISPLAYSTATUS.DISPLAYIN);
		}
	}
}
