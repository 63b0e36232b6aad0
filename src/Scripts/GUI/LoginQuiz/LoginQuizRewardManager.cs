using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ログインクイズの正解数報酬の一覧 (Prefabs/LoginQuiz/LoginQuizRewardManager). トップメニューから開きます.
/// 報酬の一覧を取得して、もらった報酬ともらっていない報酬に分けて LoginQuizRewaradWindow に出します.
/// </summary>
public class LoginQuizRewardManager : EL_Singleton<LoginQuizRewardManager>
{
	/// <summary>報酬の一覧を出すウィンドウ.</summary>
	[SerializeField] private LoginQuizRewaradWindow m_window = null;

	/// <summary>閉じた(破棄された)時の処理.</summary>
	private System.Action m_onDestroy = null;

	private int m_correctCount = 0;
	private List<AbstractRewardWindow.RewardData> m_rewardCompList = new List<AbstractRewardWindow.RewardData>();
	private List<AbstractRewardWindow.RewardData> m_rewardIncompList = new List<AbstractRewardWindow.RewardData>();

	/// <summary>
	/// 報酬の一覧を取得して開く.
	/// </summary>
	public void Show(System.Action onDestroy)
	{
		m_onDestroy = onDestroy;
		NetworkRequestManager.GetInstance().requestLoginQuizReward(OnLoadRewardComplete);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (m_onDestroy != null)
		{
			m_onDestroy();
			m_onDestroy = null;
		}
	}

	/// <summary>
	/// 報酬の一覧の取得完了.
	/// </summary>
	private void OnLoadRewardComplete(int result, int correctCount, List<LoginQuizRewardData> rewardList)
	{
		if (result < 0)
		{
			NetworkError(result, () => { Show(m_onDestroy); });
			return;
		}

		m_correctCount = correctCount;
		m_rewardCompList.Clear();
		m_rewardIncompList.Clear();
		foreach (LoginQuizRewardData reward in rewardList)
		{
			AbstractRewardWindow.RewardData data = new AbstractRewardWindow.RewardData();
			data.m_cardData = reward.cardData;
			data.m_isAchieve = reward.isGetReward;
			data.m_rewardNum = reward.correctCount;
			data.m_rewardMainText = reward.mainText;
			data.m_rewardSubText = string.Empty;
			data.m_type = reward.getRewardType();
			if (data.m_isAchieve)
			{
				m_rewardCompList.Add(data);
			}
			else
			{
				m_rewardIncompList.Add(data);
			}
		}

		LoadRewardTexture();
	}

	/// <summary>
	/// まだもらっていない報酬のカード画像(最初のページ分)の取得.
	/// </summary>
	private void LoadRewardTexture()
	{
		List<string> pathList = new List<string>();
		for (int i = 0; i < LoginQuizRewaradWindow.LIST_NUM && i < m_rewardIncompList.Count; ++i)
		{
			if (m_rewardIncompList[i].m_cardData != null)
			{
				pathList.Add(Utils.GetCardIconPath(m_rewardIncompList[i].m_cardData.smallImg));
			}
		}

		if (pathList.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestImagesByPath(pathList.ToArray(), OnLoadRewardTextureComplete, 0, false);
		}
		else
		{
			OnLoadRewardTextureComplete(0, null);
		}
	}

	private void OnLoadRewardTextureComplete(int result, Texture2D[] texList)
	{
		if (result < 0)
		{
			NetworkError(result, LoadRewardTexture);
			return;
		}

		m_window.initialize(m_correctCount, texList, m_rewardCompList, m_rewardIncompList, true);
		m_window.SetOnClose(() =>
		{
			Destroy(gameObject);
		});
	}

	/// <summary>
	/// 通信エラー. リトライ(YES)/致命的エラー(NO)
	/// </summary>
	private void NetworkError(int result, System.Action retry)
	{
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (btnResult) =>
		{
			if (btnResult == DialogManager.RESULT_NO)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			}
			else
			{
				retry();
			}
		});
	}
}
