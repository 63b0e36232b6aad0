using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 会話の準備 ( 画像・音のダウンロード、会話オブジェクトの生成 ) とスクリプト解析の共通処理.
/// </summary>
public class TalkStoryUtil
{
	// 会話のプレハブ
	private const string TALK_PREFAB_PATH = "Prefabs/TalkStory/TalkStory";
	// 会話画像の置き場所
	private const string TALK_IMAGE_DIR = "talkstory/";
	private const string PNG = ".png";
	// 画像名・音名の区切り
	private const char LIST_SEPARATOR = '|';
	// コマンドの対象を複数指定する時の区切り
	private const char TARGET_SEPARATOR = '|';

	/// <summary>
	/// 会話で使う画像 ( "名前|名前|..." ) をダウンロードし、GameManager に渡す.
	/// </summary>
	public static void DownloadImages(string images, System.Action<Texture2D[]> onEnd)
	{
		// Empty input still calls onEnd, with an empty array, and leaves GameManager's prologue
		// textures as they are.
		if (string.IsNullOrEmpty(images))
		{
			onEnd(new Texture2D[0]);
			return;
		}

		string[] names = images.Split(LIST_SEPARATOR);
		string[] pathArray = new string[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			pathArray[i] = TALK_IMAGE_DIR + names[i] + PNG;
		}

		NetworkRequestManager.GetInstance().requestImagesByPath(pathArray, delegate(int result, Texture2D[] textureArray)
		{
			// A null array, or one whose count differs from the paths, counts as failure. The
			// dialog's only button reruns the whole download with the same arguments, so onEnd
			// runs only after a full set arrives.
			if (textureArray == null || textureArray.Length != pathArray.Length)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate(int _result)
				{
					DownloadImages(images, onEnd);
				});
				return;
			}

			// GameManager gets the textures before onEnd runs.
			EL_Singleton<GameManager>.GetInstance().SetCurrentPrologueTexture(textureArray);
			onEnd(textureArray);
		});
	}

	/// <summary>
	/// 会話で使うボイスと SE ( "名前|名前|..." ) をダウンロードする.
	/// </summary>
	public static void DownloadSounds(string sounds, string ses, System.Action onEnd)
	{
		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		// The SE download starts only inside the voice callback. onEnd runs whatever either result
		// code says.
		soundManager.RequestDownloadVOICE(SplitList(sounds), SoundManager.VOICE_GROUP.Talk, delegate(int result)
		{
			soundManager.RequestDownloadSE(SplitList(ses), SoundManager.SE_GROUP.Talk, delegate(int result_se)
			{
				onEnd();
			}, false);
		}, false);
	}

	/// <summary>
	/// 会話オブジェクトを owner の下に生成する.
	/// </summary>
	public static GameObject GenTalkObject(GameObject owner)
	{
		GameObject talkObj = (GameObject)Object.Instantiate(Resources.Load(TALK_PREFAB_PATH));
		talkObj.transform.parent = owner.transform;
		talkObj.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
		return talkObj;
	}

	/// <summary>
	/// 生成済みの会話オブジェクトで会話を始める. 閉じたら onEnd.
	/// </summary>
	public static void StartTalk(GameObject owner, string script, System.Action onEnd, bool needFadeOut = true, int scriptId = 0)
	{
		EL_Singleton<EX2D_SwipeController>.GetInstance().ResetEnable();

		EL_Singleton<TalkStoryManager>.GetInstance().Open(string.Empty, owner, delegate()
		{
			if (onEnd != null)
			{
				onEnd();
			}
		}, needFadeOut, script, false, scriptId);
	}

	/// <summary>
	/// コマンドの引数を取得する ( 無ければ空文字 ).
	/// </summary>
	public static string GetParamString(string[] items, int index)
	{
		// A null array or an out-of-range index, negative included, gives "" instead of throwing.
		if (items == null || index < 0 || index >= items.Length)
		{
			return string.Empty;
		}
		return items[index];
	}

	/// <summary>
	/// "L|C_FRONT|..." をコマンドの対象に変換する.
	/// </summary>
	public static CommandTargetData[] ParseTargetDatas(string str)
	{
		List<CommandTargetData> list = new List<CommandTargetData>();
		if (string.IsNullOrEmpty(str))
		{
			return list.ToArray();
		}

		// Unknown entries that parse to NONE are dropped and duplicates are kept. "L|bad|L" gives
		// two targets.
		foreach (string item in str.Split(TARGET_SEPARATOR))
		{
			TalkTarget.TARGET target = TalkTarget.ParseTarget(item);
			if (target == TalkTarget.TARGET.NONE)
			{
				continue;
			}
			list.Add(new CommandTargetData(target, TalkTarget.ParseLayer(item)));
		}
		return list.ToArray();
	}

	/// <summary>
	/// Returns null, not an empty list, for null or empty input, and that null goes straight to the
	/// download requests.
	/// </summary>
	private static List<string> SplitList(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return null;
		}
		return new List<string>(str.Split(LIST_SEPARATOR));
	}
}
