using UnityEngine;

/// <summary>
/// 戦闘中の倍速 ( Time.timeScale ) を管理するクラス
/// </summary>
public class TimeScaleController : EL_Singleton<TimeScaleController> {

	#region 内部定義
	// 倍速の種類 ( 0:x1　1:x2　2:x4 )
	public enum SpeedID {
		x1Speed,
		MiddleSpeed,
		MaxSpeed,
	}
	#endregion

	#region 定数
	// SpeedID 毎の倍率
	private static readonly float[] SPEED_TBL = new float[]{
		1.0f, 2.0f, 4.0f
	};
	#endregion

	private SpeedID m_currentSpeedID = SpeedID.x1Speed;
	private int m_changeCount;
	// 演出中などで倍速を止めているときは false
	private bool m_isEnableSetting = true;

	#region プロパティ
	public SpeedID CurrentSpeedID {
		get { return m_currentSpeedID; }
	}

	// クエスト中に倍速を切り替えた回数
	public int ChangeCount {
		get { return m_changeCount; }
	}
	#endregion

	protected override void Initialize() {
	}

	/// <summary>
	/// 倍速を変更できるバトルか
	/// </summary>
	public static bool CanChangeTimeScaleBattleState() {
		if(!EL_Singleton<GameManager>.IsValid()) {
			return false;
		}
		GameManager gameMan = EL_Singleton<GameManager>.I;
		// 他のプレイヤーと進行を合わせるバトルでは倍速にしない
		if(gameMan.IsCoop2P() || gameMan.GetCurrentScene() == GameManager.SceneState.RAID_BATTLE) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// 倍速の有効、無効を切り替えて反映する
	/// </summary>
	public void UpdateSetting(bool isEnable) {
		m_isEnableSetting = isEnable;
		Apply();
	}

	/// <summary>
	/// 次の倍速にする ( 最大の次は等倍 )
	/// </summary>
	public void UpdateSettingNext() {
		m_currentSpeedID = (SpeedID)(((int)m_currentSpeedID + 1) % SPEED_TBL.Length);
		++m_changeCount;
		Apply();
	}

	public void ClearChangeCount() {
		m_changeCount = 0;
	}

	/// <summary>
	/// 選んでいる倍率
	/// </summary>
	public float GetCurrentBattleSpeed() {
		return SPEED_TBL[(int)m_currentSpeedID];
	}

	/// <summary>
	/// フィールド移動の速さの割合 ( 等倍:0 ～ 最大:1 )
	/// </summary>
	public float GetRoadSpeedRate() {
		return (float)m_currentSpeedID / (float)SpeedID.MaxSpeed;
	}

	/// <summary>
	/// シーンに合わせた時間の速さにする ( 倍速はバトル中だけ )
	/// </summary>
	public void SetTimeScale(GameManager.SceneState scene) {
		if(scene == GameManager.SceneState.BATTLE && m_isEnableSetting && CanChangeTimeScaleBattleState()) {
			Time.timeScale = GetCurrentBattleSpeed();
		} else {
			Time.timeScale = 1.0f;
		}
	}

	private void Apply() {
		if(!EL_Singleton<GameManager>.IsValid()) {
			Time.timeScale = 1.0f;
			return;
		}
		SetTimeScale(EL_Singleton<GameManager>.I.GetCurrentScene());
	}
}
