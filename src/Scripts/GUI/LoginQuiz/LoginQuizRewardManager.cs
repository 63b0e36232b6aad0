using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ログインクイズの報酬一覧 (Prefabs/LoginQuiz/LoginQuizRewardManager, トップメニューから開く).
/// 報酬一覧(loginquiz/rewardlist)を取得し、受け取り済み・未受け取りに分けて報酬ウィンドウに表示します.
/// </summary>
public class LoginQuizRewardManager : EL_Singleton<LoginQuizRewardManager>
{
	// 上から何件の報酬画像を先に読むか
	private const int TOP_REWARD_TEXTURE_NUM = 20;

	[SerializeField] private LoginQuizRewaradWindow m_window = null;

	private Action m_onDestroy = null;
	private int m_correctTotal = 0;
	private List<AbstractRewardWindow.RewardData> m_rewardCompList = new List<AbstractRewardWindow.RewardData>();
	private List<AbstractRewardWindow.RewardData> m_rewardIncompList = new List<AbstractRewardWindow.RewardData>();
	private Texture2D[] m_topRewardTexList = null;

	/// <summary>
	/// 報酬一覧を開きます. 閉じたら onDestroy を呼びます.
	/// </summary>
	public void Show(Action onDestroy)
	{
		m_onDestroy = onDestroy;
		NetworkRequestManager.GetInstance().requestLoginQuizReward(OnLoginQuizRewardComplete);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Utils.DestroyTexture(ref m_topRewardTexList);
		if (m_onDestroy != null)
		{
			m_onDestroy();
			m_onDestroy = null;
		}
	}

	private void OnLoginQuizRewardComplete(int result, int correctTotal, List<LoginQuizRewardData> rewardList)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(2, result, (int _result) => {
				if (_result == 0)
				{
					Destroy(gameObject);
				}
				else
				{
					NetworkRequestManager.GetInstance().requestLoginQuizReward(OnLoginQuizRewardComplete);
				}
			});
			return;
		}

		m_correctTotal = correctTotal;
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
		LoadTopRewardTexture();
	}

	// 未受け取りの報酬カード画像(上から20枚)
	private void LoadTopRewardTexture()
	{
		List<string> pathList = new List<string>();
		for (int i = 0; i < TOP_REWARD_TEXTURE_NUM && i < m_rewardIncompList.Count; ++i)
		{
			if (m_rewardIncompList[i].m_cardData != null)
			{
				pathList.Add(Utils.GetCardIconPath(m_rewardIncompList[i].m_cardData.smallImg));
			}
		}

		if (pathList.Count <= 0)
		{
			OpenWindow();
			return;
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList, (int result, Texture2D[] texList) => {
			m_topRewardTexList = texList;
			OpenWindow();
		}, 0, false);
	}

	private void OpenWindow()
	{
		m_window.initialize(m_correctTotal, m_topRewardTexList, m_rewardCompList, m_rewardIncompList, true);
		m_window.SetOnClose(() => {
			Destroy(gameObject);
		});
	}
}
