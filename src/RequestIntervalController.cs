/*
 * Greys out and disables a button for a fixed time after it is used, then restores it. Setup finds
 * the button and collider on this object and records each child sprite's colour, since those
 * sprites are recoloured directly. RequestInterval turns both components off, paints the recorded
 * sprites gray and starts a timed callback that undoes all three. The timer's enumerator is kept
 * so that disabling the component stops it and enabling it again resumes that same enumerator
 * instead of starting a new wait. RequestIntervalAutoDestroy runs Setup and RequestInterval
 * together, then removes this component once the interval ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RequestIntervalController : MonoBehaviour {

	private EX2D_Button m_button;
	private BoxCollider m_collider;
	private float m_intervalTime;
	private bool m_autoDestroy;
	//一部のスプライトはコンポーネントをコントロールできないので個別に色を上書きする
	Dictionary<exSprite, Color> m_spriteDict = new Dictionary<exSprite, Color>();

	//コルーチン中断した際に呼び込まれない問題の回避処置
	private IEnumerator m_backupCoroutineMethod;

	//設定
	public void Setup(float _intervalTime) {
		m_button = gameObject.GetComponent<EX2D_Button>();
		m_collider = gameObject.GetComponent<BoxCollider>();
		// An early return leaves m_intervalTime unchanged, so on a fresh component RequestInterval
		// stays a no-op. Example: Setup(0) or no EX2D_Button on the object.
		if(m_button == null || _intervalTime <= 0) {
			return;
		}

		// Each original colour is stored so ChangeSpriteColor(true) can restore it exactly after
		// it has been overwritten with gray.
		exSprite[] sprites = m_button.GetComponentsInChildren<exSprite>();
		if(sprites != null) {
			foreach(exSprite sprite in sprites) {
				Color color = sprite.color;
				m_spriteDict.Add(sprite, color);
			}
		}
		
		m_intervalTime = _intervalTime;
	}

	//リクエスト処理
	//同時に設定とする
	public void RequestIntervalAutoDestroy(float _intervalTime) {
		Setup (_intervalTime);
		m_autoDestroy = true;
		RequestInterval ();

	}

	//リクエスト処理
	public void RequestInterval() {
		if(m_button == null || m_intervalTime <= 0) {
			return;
		}
		m_button.enabled = false;
		m_collider.enabled = false;
		ChangeSpriteColor (false);
		// Example: with Setup(2f), the button, collider and sprite colours come back about two
		// seconds after this call.
		m_backupCoroutineMethod = Utils.WaitForSecondsCallback (m_intervalTime, () => {
			m_button.enabled = true;
			m_collider.enabled = true;
			ChangeSpriteColor(true);
			if(m_autoDestroy) {
				// Only this component is destroyed, not the GameObject, so the button itself stays
				// in the scene.
				GameObject.Destroy(this);
			}
		});
		StartCoroutine(m_backupCoroutineMethod);
	}

	//画像色を変える
	private void ChangeSpriteColor(bool enable) {
		if(m_spriteDict == null) {
			return;
		}
		foreach(KeyValuePair<exSprite,Color> _dict in m_spriteDict) {
			if(enable) {
				_dict.Key.color = _dict.Value;
			} else {
				_dict.Key.color = Color.gray;
			}
		}
	}

	//Resultシーンへ移動する際のフリーズ対策用
	void OnDisable() {
		if (m_backupCoroutineMethod != null) {
			StopCoroutine (m_backupCoroutineMethod);
		}
	}

	//フィールドへ再入した際の再始動
	void OnEnable() {
		if (m_backupCoroutineMethod != null) {
			StartCoroutine(m_backupCoroutineMethod);
		}
	}
}
