/*
 * Runs the portal scene. Initialize sets up the character texture, the room-info load flag and the
 * background music. LoadNetworkData stores the caller's callback and finishes the load at once
 * with result 0, which invokes that callback. A negative result would instead open a yes/no error
 * dialog that either retries or moves to the fatal scene. The back, main and ranking handlers
 * share m_isBlock, so only the first of these presses changes scene.
 */
using UnityEngine;
using System;
/// <summary>
/// ポータルシーン.
/// </summary>
public class DefencePortal : IDefenceScene
{
	[SerializeField]
    private GameObject m_chara;			//キャラクター

	/// <summary>
	/// Set by the first handled button press and cleared only in Initialize, so later presses are
	/// ignored until the scene is initialized again.
	/// </summary>
	private bool m_isBlock;				//画面遷移のブロック処理

	/// <summary>
	/// 初期化.
	/// </summary>
	public override void Initialize()
	{
		m_isBlock=false;
		Texture2D tex = (Texture2D)Resources.Load("Textures/NPC/wiz256_wink");
        m_chara.renderer.material.mainTexture = tex;

        // ロード時にルーム情報が必要
        EL_Singleton<GameManager>.GetInstance().IsLoadRoomInfo = true;

		// BGM開始
		EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.DungeonOutdoor, 0f, null);
	}

	/// <summary>
	/// フェードインが終わったときの処理.
	/// </summary>
	public override void OnFadeInCompleted() {}

	// ロードネットワーク
	public override void LoadNetworkData(Action act)
	{
		m_networkCallBack = act;

		RequestLoadData();
	}

	/// <summary>
	/// 通信開始.
	/// </summary>
	private void RequestLoadData()
    {
		// No request is sent here; result 0 counts as success, so the stored callback runs
		// synchronously.
		LoadDataComplete(0);
    }
    /// <summary>
    /// ロード完了.
    /// </summary>
    private void LoadDataComplete(int result)
    {
        if (0 > result)
        {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (_result) => 
			{
					if (_result == DialogManager.RESULT_YES)
					{
						RequestLoadData();
					}
					else
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					}
			}, 0);
            return;
        }
		if (m_networkCallBack != null)
		{
			m_networkCallBack();
			// Cleared after the call so the callback fires at most once per load.
			m_networkCallBack=null;
		}
    }

	/// <summary>
	/// 戻るボタン押下.
	/// </summary>
	/// <param name="button"></param>
	private void OnPressedBack(EX2D_Button button)
	{
		if (m_isBlock) { return;}
		m_isBlock=true;
		EL_Singleton<DefenceManager>.GetInstance().ExitDefenceScene();
	}

	/// <summary>
	/// メイン画面へのボタン押下.
	/// </summary>
	/// <param name="btn"></param>
	private void OnPressedMain(EX2D_Button btn)
	{
		if (m_isBlock) { return;}
		m_isBlock=true;
		EL_Singleton<DefenceManager>.GetInstance().ChangeScene(DefenceManager.Scene.MAIN);
	}

	/// <summary>
	/// ルールボタン押下.
	/// </summary>
	/// <param name="btn"></param>
	private void OnPressedRules(EX2D_Button btn)
	{
		if (m_isBlock) { return; }
	}

	/// <summary>
	/// ランキングへのボタン押下.
	/// </summary>
	/// <param name="btn"></param>
	private void OnPressedRanking(EX2D_Button btn)
	{
		if (m_isBlock) { return; }
		m_isBlock=true;
		EL_Singleton<DefenceManager>.GetInstance().ChangeScene(DefenceManager.Scene.RANKING);
	}
}
