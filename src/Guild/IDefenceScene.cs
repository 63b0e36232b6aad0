using System;
using UnityEngine;

/// <summary>
/// ステージシーン基底クラス.
/// </summary>
public abstract class IDefenceScene : MonoBehaviour
{
	/// <summary>
	/// 通信完了コールバック
	/// </summary>
	protected Action m_networkCallBack;

	/// <summary>
	/// シーン初期化.
	/// </summary>
	public abstract void Initialize();

	/// <summary>
	/// シーン終了.
	/// </summary>
	public virtual void FinalizeScene()
	{
	}

	/// <summary>
	/// シーンのフェードイン完了
	/// </summary>
	public virtual void OnFadeInCompleted()
	{
	}

	/// <summary>
	/// 通信待ち。サーバーから受信完了時に act のコールバックが呼ばれる
	/// </summary>
	/// <param name="act">コールバック.</param>
	public virtual void LoadNetworkData(Action act)
	{
		if (act != null) {
			act();
		}
	}
}
