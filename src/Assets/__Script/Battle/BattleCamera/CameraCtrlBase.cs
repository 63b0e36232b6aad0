/*
 * Moves a camera GameObject through a list of keyframes (position, rotation or look-at target, and
 * field of view) with one iTween ValueTo that sweeps a float from 0 to the keyframe count. Play
 * starts a CtrlData at once when idle and otherwise queues it in m_curPlayList, while
 * StackAnimData gathers items that PlayStackedAnim later releases together. iTween calls
 * OnCameraStart, OnCameraUpdate and OnCameraComplete by name. OnCameraComplete snaps to the last
 * keyframe, fires onComplete, then plays the next queued item or returns to Idle. The CtrlBit
 * flags in param choose world or local space, absolute or offset values, target-based rotation and
 * fov.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraCtrlBase : MonoBehaviour {

	public enum EaseType {
		Linear,
		Easing,
		Immediate,
		Max,
	}

	public class CtrlData {
		/// <summary>
		/// Flags are OR-ed into param and each is tested on its own; for example Target | isFov
		/// makes the camera look at each keyframe's target and also blend the field of view.
		/// </summary>
		public enum CtrlBit {
			None			= 0,
			Target			= 1 << 0,
			isGlobal		= 1 << 1,
			isOffset		= 1 << 2,
			isRotOffset		= 1 << 3,
			isFov			= 1 << 4,
		}

		public class CtrlDataTag {
			public Vector3 pos = Vector3.zero;
			public Vector3 rot = Vector3.zero;
			/// <summary>
			/// Read only when the Target bit is set; otherwise rot drives the rotation.
			/// </summary>
			public Vector3 target = Vector3.zero;
			public float fov;
		}

		public int param;			//!< 使用パラメータ(CtrlBitのBitHashを指定）
		public int prio;			//!< 再生優先度（検出用）
		public float time;			//!< カメラ移動デフォルト時間
		public float delay;			//!< カメラ移動ディレイ
		public EaseType easeType;	///< 再生時のイージングタイプ
		public List<CtrlDataTag> dataList = new List<CtrlDataTag>();	//!< 再生情報
		public System.Action<int> onComplete;							//!< カメラ再生完了時に処理をフックしたい場合に使用。引数は再生中の次カメラがあるかどうか
		public System.Action onUpdate;									//!< カメラ再生中に処理をフックしたい場合に使用。
	}

	//--------------------
	//
	// 制御クラス
	//
	//--------------------
	private enum State {
		Idle,
		Play,
		Max,
	}

	/// <summary>
	/// Set to Play by PlayData and back to Idle only when OnCameraComplete finds the queue empty.
	/// </summary>
	private State m_state;
	private CtrlData m_playData;
	/// <summary>
	/// First-in first-out: items are always taken from index 0.
	/// </summary>
	private List<CtrlData> m_curPlayList = new List<CtrlData>();

	/// <summary>
	/// Captured by PlayData from the transform, in world or local space to match isGlobal; it is
	/// the start point for the first keyframe and the origin for offset modes.
	/// </summary>
	private Vector3 m_basePos;
	private Vector3 m_baseRot;
	/// <summary>
	/// Refreshed only when the isFov bit is set.
	/// </summary>
	private float m_baseFov;

	private List<CtrlData> m_stackAnimList = new List<CtrlData>();

	/// <summary>
	/// カメラコントローラのリセット
	/// </summary>
	public void Reset() {
		// Stopping the tween here means no further iTween callbacks run for the animation that was
		// playing.
		iTween.Stop(this.gameObject);
		m_state = State.Idle;
		m_curPlayList.Clear();
		m_stackAnimList.Clear();
	}

	/// <summary>
	/// 再生リクエスト
	/// </summary>
	/// <param name="_data">カメラアニメーションデータ</param>
	/// <param name="_type">イージングタイプ</param>
	/// <param name="_isOverwrite">上書き指定</param>
	public void Play(
		CtrlData _data
		, EaseType _type = EaseType.Easing
		, bool _isOverwrite = false
	) {
		if (_data == null || _data.dataList == null || _data.dataList.Count <= 0) {
			return;
		}

		// Only Immediate is written into the data; a Linear or Easing argument leaves the stored
		// easeType unchanged.
		if (_type == EaseType.Immediate) {
			_data.easeType = EaseType.Immediate;
		}

		// The queue is discarded and the new data starts even in the middle of a playing
		// animation.
		if (_isOverwrite) {				// 上書き指定ならすぐ変更！
			iTween.Stop(this.gameObject);
			m_curPlayList.Clear();
			PlayData(_data);
		} else {
			if (m_state == State.Idle) {
				PlayData(_data);
			} else {
				m_curPlayList.Add(_data);
			}
		}
	}

	/// <summary>
	/// カメラアニメーションデータを事前にスタックしておく
	/// </summary>
	/// <param name="_data">カメラアニメーションデータ</param>
	public void StackAnimData(CtrlData _data) {
		if (_data == null || _data.dataList == null || _data.dataList.Count <= 0) {
			return;
		}

		m_stackAnimList.Add(_data);
	}
	/// <summary>
	/// スタックされていたカメラアニメーションデータを再生する
	/// </summary>
	/// <param name="_type">イージングタイプ</param>
	/// <param name="isOverwrite">上書き指定</param>
	public void PlayStackedAnim(
		EaseType _type = EaseType.Easing
		, bool isOverwrite = false
	) {
		if (m_stackAnimList.Count <= 0) {
			return;
		}

		// [0]を今すぐ再生するデータとして保存
		CtrlData _data = m_stackAnimList[0];

		if (isOverwrite) {				// 上書き指定なら予約を破棄して停止
			iTween.Stop(this.gameObject);
			m_curPlayList.Clear();
			m_state = State.Idle;
		}
		// The order matters: when idle, items [1] onward are queued before [0] starts, because an
		// Immediate item with one keyframe completes synchronously and must find the rest already
		// queued. With A, B, C stacked while idle, B and C are queued, then A plays.
		bool _isIdle = (m_state == State.Idle);
		if (!_isIdle) {
			Play(_data, _type);
		}

		// [1]以降を予約領域にスタック
		for (int i=1; i < m_stackAnimList.Count; i++) {
			m_curPlayList.Add(m_stackAnimList[i]);
		}

		if (_isIdle) {
			Play(_data, _type);
		}
		
		m_stackAnimList.Clear();
	}

	/// <summary>
	/// カメラの動作を即時完了する
	/// </summary>
	public void AnimComplete() {
		// Jumping the tween to its end runs OnCameraComplete, which then starts the next queued
		// item.
		iTween.Complete(this.gameObject);
	}

	/// <summary>
	/// 再生データ展開
	/// </summary>
	/// <param name="_data">The _data.</param>
	private void PlayData(
		CtrlData _data
	) {
		if (_data == null || _data.dataList == null || _data.dataList.Count <= 0) {
			return;
		}
		
		m_state = State.Play;
		m_playData = _data;

		// イージングタイプの展開
		iTween.EaseType easeType2 = iTween.EaseType.linear;
		// Linear and Immediate both use linear easing; only Easing uses easeInOutQuart.
		if ( m_playData.easeType == EaseType.Easing ) {
			easeType2 = iTween.EaseType.easeInOutQuart;
		}
		// 即時指定なら先頭データの位置から開始
		if ( m_playData.easeType == EaseType.Immediate ) {
			// With a single keyframe there is nothing to tween, so the camera jumps straight to
			// it.
			if (_data.dataList.Count <= 1) {
				OnCameraComplete();
				return;
			}
			// カメラ位置の設定
			CtrlData.CtrlDataTag _data2 = _data.dataList[0];
			// 位置
			UpdatePosition( _data2.pos );
			// 回転
			if( (m_playData.param & (int)CtrlData.CtrlBit.Target) != 0 ) {
				this.gameObject.transform.LookAt( _data2.target );
			}
			else {
				UpdateRotation( _data2.rot );
			}

			// カメラの初期位置を削除
			_data.dataList.Remove(_data.dataList[0]);
		}

		// パラメータ展開
		if ((m_playData.param & (int)CtrlData.CtrlBit.isGlobal) != 0) {
			m_basePos = this.gameObject.transform.position;
			m_baseRot = this.gameObject.transform.eulerAngles;
		} else {
			m_basePos = this.gameObject.transform.localPosition;
			m_baseRot = this.gameObject.transform.localEulerAngles;
		}
		if ((m_playData.param & (int)CtrlData.CtrlBit.isFov) != 0) {
			m_baseFov = GetComponent<Camera>().fieldOfView;
		}

		// カメラ再生
		iTween.ValueTo(
			this.gameObject
			, iTween.Hash(
				"from", 0
				, "to", 1.0f * (_data.dataList.Count)
				, "time", _data.time
				, "delay", _data.delay
				, "easetype", easeType2
				, "onstart", "OnCameraStart"
				, "onstarttarget", this.gameObject
				, "onupdate", "OnCameraUpdate"
				, "onupdatetarget", this.gameObject
				, "oncomplete", "OnCameraComplete"
				, "oncompletetarget", this.gameObject
			)
		);
	}

	/// <summary>
	/// カメラ再生開始
	/// </summary>
	private void OnCameraStart() {
		// 回転角の最短経路補正
		if ((m_playData.param & ((int)CtrlData.CtrlBit.Target | (int)CtrlData.CtrlBit.isRotOffset)) == 0) {
			// Each keyframe angle is shifted by 360 so that it lies within 180 of the previous
			// angle. For example, base y 350 and key y 10 give a difference of 340, so the key
			// becomes 370 and the turn is 20 degrees instead of 340. The stored keyframes are
			// changed.
			Vector3 _base = m_baseRot;
			foreach (CtrlData.CtrlDataTag _data in m_playData.dataList) {
				Vector3 _diff = _base - _data.rot;
				// x
				if (_diff.x > 180.0f) {
					_data.rot.x += 360.0f;
				}
				else if (_diff.x < -180.0f) {
					_data.rot.x -= 360.0f;
				}
				// y
				if (_diff.y > 180.0f) {
					_data.rot.y += 360.0f;
				}
				else if (_diff.y < -180.0f) {
					_data.rot.y -= 360.0f;
				}
				// z
				if (_diff.z > 180.0f) {
					_data.rot.z += 360.0f;
				}
				else if (_diff.z < -180.0f) {
					_data.rot.z -= 360.0f;
				}

				_base = _data.rot;
			}
		}
	}

	/// <summary>
	/// カメラ再生中
	/// </summary>
	/// <param name="value">Value.</param>
	private void OnCameraUpdate(float value) {
		Vector3 _pos, _rot = Vector3.zero;
		// A single keyframe always takes this branch, even once the value reaches 1.
		if ( m_playData.dataList.Count == 1 || value < 1.0f ) { 
			CtrlData.CtrlDataTag _data = m_playData.dataList[0];

			// 位置
			if ((m_playData.param & (int)CtrlData.CtrlBit.isOffset) != 0) {
				// In offset mode the value scales up from zero, and UpdatePosition adds m_basePos.
				_pos = _data.pos * value;
			} else {
				_pos = m_basePos + (_data.pos - m_basePos) * value;
			}
			// 角度
			if ((m_playData.param & (int)CtrlData.CtrlBit.Target) != 0) {
				this.gameObject.transform.LookAt(_data.target);
			} else if ((m_playData.param & (int)CtrlData.CtrlBit.isRotOffset) != 0) {
				_rot = _data.rot * value;
			} else {
				_rot = m_baseRot + (_data.rot - m_baseRot) * value;
			}
			// fov
			if ((m_playData.param & (int)CtrlData.CtrlBit.isFov) != 0) {
				GetComponent<Camera>().fieldOfView = m_baseFov + (_data.fov - m_baseFov) * value;
			}
		} else {
			// 遷移番目取得
			int num = (int)Mathf.Floor(value) - 1;
			float ratio = value - (num + 1);

			// カメラ位置更新
			if (num >= m_playData.dataList.Count - 1) {
				CtrlData.CtrlDataTag _data = m_playData.dataList[m_playData.dataList.Count - 1];
				// 位置
				_pos = _data.pos;
				// 角度
				if ((m_playData.param & (int)CtrlData.CtrlBit.Target) != 0) {
					gameObject.transform.LookAt(_data.target);
				} else {
					_rot = _data.rot;
				}
				// fov
				if ((m_playData.param & (int)CtrlData.CtrlBit.isFov) != 0) {
					GetComponent<Camera>().fieldOfView = _data.fov;
				}
			} else {
				CtrlData.CtrlDataTag _data1 = m_playData.dataList[num];
				CtrlData.CtrlDataTag _data2 = m_playData.dataList[num + 1];
				// 位置
				_pos = _data1.pos + (_data2.pos - _data1.pos) * ratio;
				// 角度
				if ((m_playData.param & (int)CtrlData.CtrlBit.Target) != 0) {
					gameObject.transform.LookAt(_data1.target + (_data2.target - _data1.target) * ratio);
				} else {
					_rot = _data1.rot + (_data2.rot - _data1.rot) * ratio;
				}
				// fov
				if ((m_playData.param & (int)CtrlData.CtrlBit.isFov) != 0) {
					GetComponent<Camera>().fieldOfView = _data1.fov + (_data2.fov - _data1.fov) * ratio;
				}
			}
		}

		// 位置の更新
		UpdatePosition( _pos );

		// 回転の更新
		if ((m_playData.param & (int)CtrlData.CtrlBit.Target) == 0) {
			UpdateRotation(_rot);
		}

		// 更新後のコールバック
		if (m_playData.onUpdate != null) {
			m_playData.onUpdate();
		}
	}

	/// <summary>
	/// カメラ再生終了
	/// </summary>
	private void OnCameraComplete() {
		// カメラ位置の設定
		CtrlData.CtrlDataTag _data = m_playData.dataList[m_playData.dataList.Count - 1];
		// 位置
		UpdatePosition(_data.pos);
		// 回転
		if ((m_playData.param & (int)CtrlData.CtrlBit.Target) != 0) {
			gameObject.transform.LookAt(_data.target);
		} else {
			UpdateRotation(_data.rot);
		}
		// fov
		if ((m_playData.param & (int)CtrlData.CtrlBit.isFov) != 0) {
			GetComponent<Camera>().fieldOfView = _data.fov;
		}

		// 完了時の処理があれば呼び出し
		if (m_playData.onComplete != null) {
			// The argument is the number of items still queued, counted before the next one is
			// taken.
			m_playData.onComplete(m_curPlayList.Count);
		}

		// 再生中のカメラがあるかどうか
		if (m_curPlayList.Count > 0) {
			// 再生開始
			CtrlData _data2 = m_curPlayList[0];
			m_curPlayList.Remove(m_curPlayList[0]);

			// State stays Play while the queue chains into the next item.
			PlayData(_data2);
		} else {
			m_state = State.Idle;
		}
	}

	/// <summary>
	/// カメラ位置更新
	/// </summary>
	/// <param name="_pos">位置</param>
	private void UpdatePosition(Vector3 _pos) {
		// With isOffset, the position is added to m_basePos, captured in the same space as this
		// branch.
		if ((m_playData.param & (int)CtrlData.CtrlBit.isGlobal) != 0) {
			if ((m_playData.param & (int)CtrlData.CtrlBit.isOffset) != 0) {
				this.gameObject.transform.position = m_basePos + _pos;
			} else {
				this.gameObject.transform.position = _pos;
			}
		} else {
			if ((m_playData.param & (int)CtrlData.CtrlBit.isOffset) != 0) {
				this.gameObject.transform.localPosition = m_basePos + _pos;
			} else {
				this.gameObject.transform.localPosition = _pos;
			}
		}
	}
	
	/// <summary>
	/// カメラ回転更新
	/// </summary>
	/// <param name="_rot">回転</param>
	private void UpdateRotation(Vector3 _rot) {
		if ((m_playData.param & (int)CtrlData.CtrlBit.isGlobal) != 0) {
			if ((m_playData.param & (int)CtrlData.CtrlBit.isRotOffset) != 0) {
				// Euler angles are summed before conversion, so the offset is applied per axis and
				// not as a composed rotation.
				this.gameObject.transform.rotation = Quaternion.Euler(m_baseRot + _rot);
			} else {
				this.gameObject.transform.rotation = Quaternion.Euler(_rot);
			}
		} else {
			if ((m_playData.param & (int)CtrlData.CtrlBit.isRotOffset) != 0) {
				this.gameObject.transform.localRotation = Quaternion.Euler(m_baseRot + _rot);
			} else {
				this.gameObject.transform.localRotation = Quaternion.Euler(_rot);
			}
		}
	}
}
