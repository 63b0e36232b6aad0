using UnityEngine;

/// <summary>
/// アセットバンドル演出のアニメーションイベント ( SE、ボイス、背景色など ) を受け取る
/// </summary>
public class AnimationBundleEventListener : AEVListenerBase
{
	void Awake()
	{
		m_Audios = GetComponentsInChildren<AudioSource>(true);
	}
}
