/*
 * Plays camera effect prefabs as child objects and folds their animated offsets into this object's
 * transform. Play instantiates the prefab, checks the index against its CameraAnimationBase clip
 * count, starts that clip and schedules AutoStop for timed loops. LateUpdate rebuilds the local
 * transform from the listed children each frame, then destroys those whose animation has stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraEffectCtrl : MonoBehaviour {

	[SerializeField]
	private GameObject m_effAnimPrefab;
	private List<GameObject> m_effList = new List<GameObject>();

	/// <summary>
	/// エフェクトプレハブデータを入力
	/// </summary>
	/// <param name="_prefab">エフェクトプレハブ</param>
	public void SetPrefab(GameObject _prefab) {
		if (_prefab != null) {
			m_effAnimPrefab = _prefab;
		}
	}

	/// <summary>
	/// カメラエフェクト再生
	/// </summary>
	/// <param name="_type">適用アニメーションタイプ</param>
	/// <param name="_time">エフェクト再生時間</param>
	public void Play(int _type, float _time = 0.0f) {
		if (m_effAnimPrefab == null) {
			return;
		}

		GameObject _obj = (GameObject)Instantiate(m_effAnimPrefab);
		_obj.transform.parent = transform;
		_obj.transform.localPosition = Vector3.zero;
		_obj.transform.localRotation = Quaternion.identity;
		_obj.transform.localScale = Vector3.zero;
		CameraAnimationBase _component = _obj.GetComponent<CameraAnimationBase>();

		// An index at or above the clip count destroys the new object before it is listed.
		if (_component.GetAnimationCount() <= _type) {	// 範囲外のアニメーション指定
			Destroy(_obj);
			return;
		}

		m_effList.Add(_obj);
		_obj.animation.Play(_component.GetNameByIndex(_type));

		// 再生時間指定かつループ再生ならば自動停止を予約
		if (_time > 0.0f && _obj.animation.clip.wrapMode == WrapMode.Loop) {
			StartCoroutine(AutoStop(_obj, _time));
		}
	}

	/// <summary>
	/// ローカル変数更新
	/// </summary>
	private void LateUpdate() {
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.zero;

		foreach (GameObject _obj in m_effList) {
			transform.localPosition += _obj.transform.localPosition;
			// Child rotations are combined by adding their Euler angles.
			transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles + _obj.transform.localRotation.eulerAngles);
		}

		// アニメーション停止していたら削除
		for (int i = m_effList.Count - 1; i >= 0; i--) {
			GameObject _obj = m_effList[i];
			if (!_obj.animation.isPlaying) {
				m_effList.Remove(_obj);
				Destroy(_obj);
			}
		}
	}

	/// <summary>
	/// 自身を自動で削除
	/// </summary>
	/// <param name="_obj">エフェクト対象データ</param>
	/// <param name="_time">処理停止時間</param>
	private IEnumerator AutoStop(GameObject _obj, float _time) {
		yield return new WaitForSeconds(_time);

		// Skips objects that LateUpdate has already removed.
		if (m_effList.Contains(_obj)) {
			m_effList.Remove(_obj);
			Destroy(_obj);
		}
	}
}
