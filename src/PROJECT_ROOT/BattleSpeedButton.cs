/*
 * Shows the current battle time-scale as a row of arrow sprites on a button and animates them in a
 * repeating flash sequence. Reset lays out the arrows for the current TimeScaleController speed,
 * and Update then steps the flash through the shown arrows on a timer. OnChangeSpeed advances the
 * controller to its next speed, rebuilds the arrows and then calls onClick. m_currentIndex and
 * m_timer are shared by Reset and Update.
 */
using UnityEngine;
using System;

/// <summary>
/// 戦闘中倍速切り替えボタンが持つクラス
/// </summary>
[RequireComponent(typeof(EX2D_Button))]
public class BattleSpeedButton : MonoBehaviour {

	#region 内部定義
	[Serializable]
	private class Arrow {
		public exSprite sprite;
		public exSprite baseSprite;
	}

	private enum ImageState {
		Flash, HalfColor, Default
	}
	#endregion

	[SerializeField] private UIGrid m_grid;
	/// <summary>
	/// Needs at least as many entries as the largest integer speed ID plus one, because Reset and
	/// Update index it by speed.
	/// </summary>
	[SerializeField] private Arrow[] m_arrows = new Arrow[3];

	#region プロパティ
	// ボタン入力の有効、無効
	public bool IsEnabledButton {
		get {
			if(m_button != null) {
				return m_button.ButtonEnable;
			}
			return false;
		}
		set {
			if(m_button != null) {
				m_button.ButtonEnable = value;
			}
		}
	}
	#endregion

	private EX2D_Button m_button;
	/// <summary>
	/// Seconds since the last flash step, counted in unscaled time so the blink rate does not
	/// change with the time scale.
	/// </summary>
	private float m_timer;
	/// <summary>
	/// Index of the arrow that is flashing now. It is 0 after each Reset.
	/// </summary>
	private int m_currentIndex;

	/// <summary>
	/// タップ時に呼ばれるデリゲート
	/// </summary>
	public Action onClick;
	
	#region 定数
	private static readonly Color DEFAULT_COLOR = Color.white;
	private static readonly Color ACTIVE_COLOR = new Color32(0, 255, 0, 150);
	private static readonly Color MIDDLE_COLOR = Color.white;
	/// <summary>
	/// Seconds per flash step, indexed by the integer speed ID.
	/// </summary>
	private static readonly float[] TIMER_INTERVAL_TBL = new float[]{
		1.0f, 0.9f, 0.4f
	};
	#endregion
	
	#region Unity標準関数
	/// <summary>
	/// 初期化.
	/// </summary>
	private void Awake() {
		m_button = GetComponent<EX2D_Button>();
	}

	private void OnEnable() {
		// When the time scale can't be changed in this battle state, the button hides itself and
		// skips Reset.
		if( !TimeScaleController.CanChangeTimeScaleBattleState() ) {
			gameObject.SetActive( false );
			return;
		}
		Reset();
	}

	private void Start() {
		// Moves the grid out from under the button to the button's parent, keeping it in the
		// hierarchy.
		if(m_grid.transform.parent == this.transform) {
			m_grid.transform.parent = this.transform.parent;
		}
	}

	private void OnChangeSpeed() {
		// The sound effect is stopped only when leaving the x1 speed, before the controller is
		// advanced.
		if(TimeScaleController.I.CurrentSpeedID == TimeScaleController.SpeedID.x1Speed) {
			SoundManager.I.StopSE(OneShotSE.SE_TYPE.FROM_RAID_EVENTKEY);
		}
		TimeScaleController.I.UpdateSettingNext();
		Reset();
		if(onClick != null) {
			onClick();
		}
	}

	/// <summary>
	/// リセット
	/// </summary>
	public void Reset() {
		m_timer = 0f;
		m_currentIndex = 0;
		for(int i = 0; i < m_arrows.Length; ++i) {
			// Arrows up to the speed's integer value are shown. For example, at speed value 1,
			// arrows 0 and 1 show and arrow 2 is hidden.
			bool isVisible = i <= (int)TimeScaleController.I.CurrentSpeedID;
			var arrow = m_arrows[i];
			arrow.sprite.enabled = isVisible;
			arrow.sprite.gameObject.SetActive(isVisible);
			if(isVisible) {
				if(i == 0 && TimeScaleController.I.CurrentSpeedID != TimeScaleController.SpeedID.x1Speed) {
					//1倍速に戻したときに1つだけ光らないように
					SetupArrow(arrow, ImageState.Flash);
				} else if(TimeScaleController.I.CurrentSpeedID == TimeScaleController.SpeedID.MaxSpeed && i == 2) {
					SetupArrow(arrow, ImageState.HalfColor);
				} else {
					SetupArrow(arrow, ImageState.Default);
				}
			}
		}

		m_grid.Reposition();
	}

	private void SetupArrow(Arrow arrow, ImageState imageState) {
		switch(imageState) {
			case ImageState.Flash:
				arrow.sprite.color = ACTIVE_COLOR;
				break;
			case ImageState.HalfColor:
				arrow.sprite.color = MIDDLE_COLOR;
				break;
			case ImageState.Default:
				arrow.sprite.color = DEFAULT_COLOR;
				break;
			default:
				break;
		}
		// Commit is called on both sprites after each colour change.
		arrow.sprite.Commit();
		arrow.baseSprite.Commit();
	}

	private void Update() {
		m_timer += Time.unscaledDeltaTime;
		// Only MaxSpeed and MiddleSpeed animate. Any other speed just resets the timer.
		if(m_timer >= TIMER_INTERVAL_TBL[(int)TimeScaleController.I.CurrentSpeedID]) {
			m_timer = 0f;
			if(TimeScaleController.I.CurrentSpeedID == TimeScaleController.SpeedID.MaxSpeed) {
				//アクティブな矢印を中間色にする
				{
					var arrow = m_arrows[m_currentIndex];
					SetupArrow(arrow, ImageState.HalfColor);
				}
				//倍速は0始まりなので1つ足す
				int maxIndex = (int)TimeScaleController.I.CurrentSpeedID + 1;
				//1つ増やす
				//index = 0:x1　1:x2　2:x4　max
				m_currentIndex = (m_currentIndex + 1) % maxIndex;
				//新しい矢印をアクティブにする
				{
					var arrow = m_arrows[m_currentIndex];
					SetupArrow(arrow, ImageState.Flash);
				}
				//待機矢印
				{
					// With three arrows, flashing arrow 2 wraps to 0, so the waiting arrow is 1.
					int waitIndex = (m_currentIndex + 1) % maxIndex;
					var arrow = m_arrows[waitIndex];
					SetupArrow(arrow, ImageState.Default);
				}
			} else if(TimeScaleController.I.CurrentSpeedID == TimeScaleController.SpeedID.MiddleSpeed) {
				//アクティブから任意の矢印を通常状態にする
				{
					var arrow = m_arrows[m_currentIndex];
					SetupArrow(arrow, ImageState.Default);
				}
				//倍速は0始まりなので1つ足す
				int maxIndex = (int)TimeScaleController.I.CurrentSpeedID + 1;
				//1つ増やす
				//index = 0:x1　1:x2　2:x4
				m_currentIndex = (m_currentIndex + 1) % maxIndex;
				//新しい矢印をアクティブにする
				{
					var arrow = m_arrows[m_currentIndex];
					SetupArrow(arrow, ImageState.Flash);
				}
			}
		}
	}
	#endregion
}
