using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 開放条件(証拠の収集)で止められたステージのダイアログ.
/// 条件の証拠を並べ、全部集まっていれば解除演出の後にステージへ進む(SetOnUnlocked).
/// </summary>
public class KonyEventLockedQuestDialog : DialogBase
{
	//!< 解除演出の時間.
	private const float UNLOCK_EFFECT_TIME = 1.5f;

	[SerializeField] private SysFontText m_conditionText = null;
	[SerializeField] private GameObject m_okButton = null;

	private StageData m_stageData = null;
	private Action m_onClose = null;
	private Action m_onUnlocked = null;
	private bool m_buttonTapped = false;

	//!< 解除演出のリソース(無ければ演出なし).
	public UnityEngine.Object unlockEffectRes = null;

	public void Initialize(StageData _stageData, Action _onClose)
	{
		m_stageData = _stageData;
		m_onClose = _onClose;

		string text = string.Empty;
		KonyEventEvidenceData[] conditions = ConditionArray;
		for (int i = 0; i < conditions.Length; i++)
		{
			text += (conditions[i].isCollect ? "◯ " : "× ") + conditions[i].cardTitle + "\n";
		}
		m_conditionText.Text = text;
	}

	private KonyEventEvidenceData[] ConditionArray
	{
		get
		{
			KonyEventEvidenceData[] conditions = m_stageData.konyEventStageData.conditionArray;
			return conditions ?? new KonyEventEvidenceData[0];
		}
	}

	//!< 条件の証拠が全部集まっているか.
	public bool IsCollectedAllItems()
	{
		foreach (KonyEventEvidenceData data in ConditionArray)
		{
			if (!data.isCollect)
			{
				return false;
			}
		}
		return true;
	}

	//!< 集まっていた時に, 閉じた後に呼ぶ(閉じるだけの代わりに).
	public void SetOnUnlocked(Action _onUnlocked)
	{
		m_onUnlocked = _onUnlocked;
	}

	///<summary>
	/// OKボタンが押された時のイベント処理
	///</summary>
	private void OnOKButtonPressed()
	{
		if (m_buttonTapped)
		{
			return;
		}
		m_buttonTapped = true;
		m_okButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		if (m_onUnlocked != null)
		{
			StartCoroutine(PlayUnlock());
			return;
		}
		SetOnCloseCompleteDelegate((int _result) =>
		{
			if (m_onClose != null)
			{
				m_onClose();
			}
		});
		Close(1);
	}

	private IEnumerator PlayUnlock()
	{
		if (unlockEffectRes != null)
		{
			GameObject effect = (GameObject)Instantiate(unlockEffectRes);
			effect.transform.parent = transform.parent;
			effect.transform.localPosition = transform.localPosition + Vector3.back * 10f;
			yield return new WaitForSeconds(UNLOCK_EFFECT_TIME);
			Destroy(effect);
		}
		Action onUnlocked = m_onUnlocked;
		SetOnCloseCompleteDelegate((int _result) =>
		{
			onUnlocked();
		});
		Close(1);
	}
}
