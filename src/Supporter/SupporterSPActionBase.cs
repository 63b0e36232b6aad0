using System.Collections;
using UnityEngine;

//-------------------------------------------------------------------
// 演出のイベント(SPACTION)で効果を出すサポーターの行動の基底.
// 派生クラスは OnSPAction で効果を出し、効果を出し終えたら
// m_isSPActionEnd を立てる.
//-------------------------------------------------------------------
public class SupporterSPActionBase : SupporterActionBase {

	//!< 演出のイベントで効果を出し終えたか.
	protected bool m_isSPActionEnd = false;

	//!< 演出のイベントを受け取ったか.
	private bool m_isSPActionInvoked = false;


	protected override IEnumerator ActionRoutine(float delay, System.Action onEnd) {

		yield return new WaitForSeconds(delay);

		m_isSPActionEnd = false;
		m_isSPActionInvoked = false;

		if (BundleCtrl != null) {
			// 演出のイベントを受けたことを覚えておく
			BundleCtrl.SetSPActionCallback(InvokeSPAction);
		}

		StartAction();

		if (BundleCtrl != null) {
			bool isWait = true;
			if (IsZeroPosition) {
				BundleCtrl.PlayZeroPosition(()=> { isWait = false; }, IsEnabledSkipButton);
			} else {
				BundleCtrl.Play(
					()=> { isWait = false; },	// 再生終了コールバック
					IsEnabledSkipButton
				);
			}
			while (isWait) { yield return 0; }
		}

		// 演出のイベントが来なかったとき(演出なし・スキップ)はここで効果を出す
		if (!m_isSPActionInvoked) {
			InvokeSPAction(new string[0]);
		}

		// 効果を出し終えるまで待つ
		while (!m_isSPActionEnd) { yield return 0; }

		EndAction();

		if (onEnd != null) { onEnd(); }
	}


	private void InvokeSPAction(string[] commands) {
		if (m_isSPActionInvoked) { return; }
		m_isSPActionInvoked = true;
		OnSPAction(commands);
	}


	//!< 演出開始前の準備.
	protected virtual void StartAction() {}


	//!< 演出終了後の後始末.
	protected virtual void EndAction() {}


	//!< 演出のスキップボタンを出すか.
	protected virtual bool IsEnabledSkipButton { get { return true; } }


	//!< 演出を原点に置いて再生するか.
	protected virtual bool IsZeroPosition { get { return false; } }
}
