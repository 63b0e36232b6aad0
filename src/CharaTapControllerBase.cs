using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラクターをタップするとボイスを鳴らす（何度もタップすると怒る）
/// </summary>
public class CharaTapControllerBase : MonoBehaviour
{
	public enum VoiceType
	{
		NORMAL,		// 通常のセリフ
		ANGRY,		// 何度もタップされた時のセリフ
	}

	// ボイスのアセット名とバージョン
	public class VoiceAsset
	{
		public List<string> keyList = new List<string>();
		public int assetVersion;
	}

	protected const int ANGRY_TAP_COUNT = 10;	// 怒るまでのタップ数

	[SerializeField]
	protected GameObject m_chara;				// タップされるキャラクター

	protected Dictionary<VoiceType, VoiceAsset> m_voiceDict;
	protected int m_tapCount;

	/// <summary>
	/// キャラクターがタップされた
	/// </summary>
	public void OnTapChara(EX2D_Button button)
	{
		SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
		// Taps while any voice is playing are ignored outright and do not count toward the angry
		// threshold.
		if (soundMgr == null || soundMgr.IsPlayingVoice || m_voiceDict == null)
		{
			return;
		}

		m_tapCount++;
		// The counter resets on the angry tap, so taps 1–9 play normal lines, tap 10 plays an
		// angry one, and taps 11–19 are normal again.
		VoiceType type = (m_tapCount >= ANGRY_TAP_COUNT) ? VoiceType.ANGRY : VoiceType.NORMAL;
		if (type == VoiceType.ANGRY)
		{
			m_tapCount = 0;
		}

		VoiceAsset asset;
		// A missing type or empty key list skips both the voice and the bounce, but the tap has
		// already been counted.
		if (!m_voiceDict.TryGetValue(type, out asset) || asset.keyList.Count <= 0)
		{
			return;
		}

		string key = asset.keyList[Random.Range(0, asset.keyList.Count)];
		soundMgr.StopVoice(SoundManager.VOICE_PRIORITY.PLAYER);
		soundMgr.PlayVoice(SoundManager.MakeVoiceString(key), SoundManager.VOICE_GROUP.CharaTapVoice, SoundManager.VOICE_PRIORITY.PLAYER);

		if (m_chara != null)
		{
			Vector3 scale = m_chara.transform.localScale;
			// Stopping first keeps an earlier bounce from overlapping this one; the shrink tween
			// is delayed 0.1s so it starts when the 0.1s grow ends.
			iTween.Stop(m_chara);
			iTween.ScaleTo(m_chara, iTween.Hash("scale", scale * 1.05f, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.easeOutCirc));
			iTween.ScaleTo(m_chara, iTween.Hash("scale", scale, "islocal", true, "time", 0.1f, "delay", 0.1f, "easetype", iTween.EaseType.easeInCirc));
		}
	}
}

/// <summary>
/// キャラクタータップのボイス
/// </summary>
public static class CharaTapVoiceUtils
{
	// サーバーのボイス情報のキー
	public static class VOICE_KEYS
	{
		public const string NORMAL = "normal";		// normal01 〜 normal03
		public const string ANGRY = "angry";
	}

	/// <summary>
	/// タップ時のボイスをダウンロードする
	/// </summary>
	public static void StartDownloadVoice(Dictionary<CharaTapControllerBase.VoiceType, CharaTapControllerBase.VoiceAsset> voiceDict, System.Action<int> onComplete)
	{
		List<AssetFileData> voiceList = new List<AssetFileData>();
		// Every key of every voice type is requested, each with its own type's asset version;
		// onComplete goes straight to the download request.
		foreach (CharaTapControllerBase.VoiceAsset asset in voiceDict.Values)
		{
			foreach (string key in asset.keyList)
			{
				voiceList.Add(new AssetFileData(key, asset.assetVersion));
			}
		}
		EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(voiceList, SoundManager.VOICE_GROUP.CharaTapVoice, onComplete);
	}

	public static void ReleaseVoice()
	{
		// Release only runs while the SoundManager singleton is valid.
		if (EL_Singleton<SoundManager>.IsValid())
		{
			EL_Singleton<SoundManager>.GetInstance().ReleaseVoiceHolderByGroup(SoundManager.VOICE_GROUP.CharaTapVoice);
		}
	}
}
