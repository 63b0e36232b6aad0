using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リザルトのルーレットチャンス. ルーレットのアセットを読み、回して当たり(winIndex)で止める.
/// </summary>
public class RouletteController : MonoBehaviour
{
	private const float ROLL_TIME = 3.0f;	// 回している時間
	private const string ROULETTE_ASSET_PREFIX = "roulette_";

	public class Param
	{
		public string bundleName;
		public int bundleVer;
		public int winIndex;
		public List<PresentData> viewList;
		public List<PresentData> rewardList;
		public string rewardBgName;
	}

	private Param m_param;
	private GameObject m_rouletteObj;
	private bool m_isEnd;

	public bool IsEnd
	{
		get { return m_isEnd; }
	}

	//!< ルーレットを読む. 読めたら onLoaded(true).
	public void Setup(Param param, Action<bool> onLoaded)
	{
		m_param = param;
		m_isEnd = false;
		List<LoadCommand> commands = new List<LoadCommand>();
		string resourceName = ROULETTE_ASSET_PREFIX + param.bundleName;
		commands.Add(new LoadCommand(resourceName, param.bundleVer));
		EL_Singleton<ResourceManager>.GetInstance().Load(commands, delegate(Dictionary<string, ResourceHolder> loadedResourceList)
		{
			if (!ResourceManager.IsValidAssetBundle(loadedResourceList, resourceName))
			{
				onLoaded(false);
				return;
			}
			m_rouletteObj = (GameObject)Instantiate(loadedResourceList[resourceName].Resource);
			m_rouletteObj.transform.parent = transform;
			m_rouletteObj.SetActive(false);
			onLoaded(true);
		});
	}

	//!< ルーレットを回す. 回せないときは false.
	public bool Exec()
	{
		if (m_rouletteObj == null || m_param.viewList == null || m_param.winIndex < 0 || m_param.winIndex >= m_param.viewList.Count)
		{
			return false;
		}
		m_rouletteObj.SetActive(true);
		StartCoroutine(Roll());
		return true;
	}

	private IEnumerator Roll()
	{
		Transform wheel = m_rouletteObj.transform;
		float anglePerItem = 360f / m_param.viewList.Count;
		float endAngle = 360f * 3f + anglePerItem * m_param.winIndex;
		float time = 0f;
		while (time < ROLL_TIME)
		{
			time += Time.deltaTime;
			float rate = Mathf.Clamp01(time / ROLL_TIME);
			wheel.localRotation = Quaternion.Euler(0f, 0f, -endAngle * (1f - (1f - rate) * (1f - rate)));
			yield return null;
		}
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
		m_isEnd = true;
	}

	void OnDestroy()
	{
		if (m_rouletteObj != null)
		{
			Destroy(m_rouletteObj);
		}
	}
}
