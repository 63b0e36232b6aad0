using UnityEngine;
using System;

/// <summary>
/// 2人協力：部屋を作る／部屋に入る(パスコード入力)／ひとりで遊ぶ の選択ダイアログ
/// </summary>
public class Coop2P_SelectMakeJoinDialog : MonoBehaviour
{
	[SerializeField]
	private GameObject m_window;

	private Action m_onMake;
	private Action m_onJoin;
	private Action m_onSingle;
	private Action m_onClose;

	private Calculator m_calculator;

	public void Initialize(Transform parent, Action onMake, Action onJoin, Action onSingle, Action onClose)
	{
		transform.parent = parent;
		transform.localScale = Vector3.one;

		m_onMake = onMake;
		m_onJoin = onJoin;
		m_onSingle = onSingle;
		m_onClose = onClose;

		m_window.transform.localScale = new Vector3(1f, 0f, 1f);
		iTween.ScaleTo(m_window, iTween.Hash("y", 1f, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
	}

	/// <summary>
	/// ダイアログを閉じて onClosed
	/// </summary>
	public void CloseWindow(Action onClosed)
	{
		if (m_calculator != null)
		{
			m_calculator.Close();
			m_calculator = null;
		}
		iTween.ScaleTo(m_window, iTween.Hash("y", 0f, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad,
		                                     "oncomplete", "OnCompleteClose", "oncompletetarget", gameObject, "oncompleteparams", onClosed));
	}

	private void OnCompleteClose(Action onClosed)
	{
		if (onClosed != null)
		{
			onClosed();
		}
	}

	/// <summary>
	/// 部屋に入るためのパスコード入力
	/// </summary>
	public void ShowCalculator()
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/System/Calculator"));
		obj.transform.parent = transform;
		obj.transform.localPosition = new Vector3(0f, 0f, -20f);
		obj.transform.localScale = Vector3.one;
		m_calculator = obj.GetComponent<Calculator>();
		m_calculator.Initialize(OnCalculatorClose, OnCalculatorComplete);
	}

	private void OnCalculatorClose()
	{
		m_calculator = null;
	}

	private void OnCalculatorComplete(string passCode)
	{
		int pass = 0;
		if (!int.TryParse(passCode, out pass))
		{
			return;
		}
		m_calculator.Close();
		m_calculator = null;

		// 入力したパスコードの部屋に入る(結果は Coop2PManager.OnJoinRoom / OnFailedJoinRoom)
		Coop2PManager coop2PManager = EL_Singleton<Coop2PManager>.GetInstance();
		coop2PManager.PassCode = pass;
		coop2PManager.StartCoroutine(coop2PManager.JoinRoomRoutine());
	}

	private void OnPressedMake(EX2D_Button button)
	{
		if (m_onMake != null) m_onMake();
	}

	private void OnPressedJoin(EX2D_Button button)
	{
		if (m_onJoin != null) m_onJoin();
	}

	private void OnPressedSingle(EX2D_Button button)
	{
		if (m_onSingle != null) m_onSingle();
	}

	private void OnPressedClose(EX2D_Button button)
	{
		CloseWindow(m_onClose);
	}
}
