using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//-------------------------------------------------------------------
// 援護キャラのスキルのアクションを順に実行する.
//  - 演出中のダメージ発生キー: 先頭のダメージアクションまでを実行
//  - 多段ヒットキー: 残りのダメージアクションを間隔をあけて実行
//  - 演出の終了後: 残りのアクションを順に実行(actionWaitSec ずつ待つ)
//-------------------------------------------------------------------
public class ExAwakeSupporterSkillActionProcessor : MonoBehaviour
{
	private Queue<ExAwakeSupporterSkillActionBase> m_actionQueue = new Queue<ExAwakeSupporterSkillActionBase>();
	private List<Action> m_postActionList = new List<Action>();

	//!< 多段ヒットの実行中か.
	private bool m_isProcessingMultiDamage = false;

	public bool IsEmpty {
		get { return m_actionQueue.Count == 0; }
	}

	public void Setup()
	{
		StopAllCoroutines();
		m_actionQueue.Clear();
		m_postActionList.Clear();
		m_isProcessingMultiDamage = false;
	}

	public void EnqueueSkillAction(List<ExAwakeSupporterSkillActionBase> actions)
	{
		if (actions == null) {
			return;
		}
		for (int i = 0; i < actions.Count; i++) {
			if (actions[i] != null) {
				m_actionQueue.Enqueue(actions[i]);
			}
		}
	}

	public void EnqueuePostSkillAction(List<Action> actions)
	{
		if (actions == null) {
			return;
		}
		m_postActionList.AddRange(actions);
	}

	/// <summary>
	/// 演出のダメージ発生キー: 先頭のダメージアクションまで(その前の非ダメージアクションも)実行する.
	/// </summary>
	public void ProcessTopDamageSkillActionFromEventKey()
	{
		if (m_isProcessingMultiDamage) {
			return;
		}
		var param = new ExAwakeSupporterSkillActionSetupParam(false, true);
		while (m_actionQueue.Count > 0) {
			var action = m_actionQueue.Dequeue();
			action.Invoke(param);
			if (action.isDamageAction) {
				break;
			}
		}
	}

	/// <summary>
	/// 演出の多段ヒットキー: 残りのダメージアクションを間隔をあけて実行する.
	/// </summary>
	/// <param name="damageOccurSpanTime">ヒットの表示が消えてから次が出るまでの時間</param>
	/// <param name="damageEffectTime">ヒットの表示時間</param>
	public void ProcessMultiDamageSkillAction(float damageOccurSpanTime, float damageEffectTime)
	{
		if (m_isProcessingMultiDamage) {
			return;
		}
		StartCoroutine(_ProcessMultiDamage(damageOccurSpanTime, damageEffectTime));
	}

	private IEnumerator _ProcessMultiDamage(float spanTime, float effectTime)
	{
		m_isProcessingMultiDamage = true;
		var param = new ExAwakeSupporterSkillActionSetupParam(false, true);
		while (m_actionQueue.Count > 0) {
			var action = m_actionQueue.Peek();
			if (!action.isDamageAction) {
				// ダメージでないもの(後始末)は演出の終了後に回す
				break;
			}
			m_actionQueue.Dequeue();
			action.Invoke(param);
			float wait = Mathf.Max(0f, spanTime) + Mathf.Max(0f, effectTime);
			if (wait > 0f && m_actionQueue.Count > 0) {
				yield return new WaitForSeconds(wait);
			}
		}
		m_isProcessingMultiDamage = false;
	}

	/// <summary>
	/// 残りのアクションを順に実行し, 終わったら onComplete を呼ぶ.
	/// </summary>
	public void ProcessSkillActionQueue(Action onComplete)
	{
		StartCoroutine(_ProcessSkillActionQueue(onComplete));
	}

	private IEnumerator _ProcessSkillActionQueue(Action onComplete)
	{
		// 多段ヒット中はそれを待つ
		while (m_isProcessingMultiDamage) {
			yield return null;
		}

		var param = new ExAwakeSupporterSkillActionSetupParam(false, false);
		while (m_actionQueue.Count > 0) {
			var action = m_actionQueue.Dequeue();
			action.Invoke(param);
			if (action.actionWaitSec > 0f) {
				yield return new WaitForSeconds(action.actionWaitSec);
			}
		}

		if (onComplete != null) {
			onComplete();
		}
	}

	/// <summary>
	/// 演出の後始末を実行する.
	/// </summary>
	public void ProcessPostSkillActionQueue()
	{
		var list = new List<Action>(m_postActionList);
		m_postActionList.Clear();
		for (int i = 0; i < list.Count; i++) {
			if (list[i] != null) {
				list[i]();
			}
		}
	}
}
