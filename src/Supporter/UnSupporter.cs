using UnityEngine;
using System.Collections.Generic;

//-------------------------------------------------------------------
// 敵側の援軍(アンサポーター).
// 決まったターン数(battleAction.enemyActionInterval)ごとに
// 敵スキル(battleAction.skillData)を起こす. 今はパネルチェンジのみ.
//-------------------------------------------------------------------
public class UnSupporter : MonoBehaviour
{
	//################################################################
	// parameter.
	//################################################################

	// データ.
	private UnSupporterData m_data;

	//!< 状態.
	private State m_state;

	//!< バンドル.
	private GameObject m_bundleRoot;
	private UnSupporterBundleController m_bundleCtrl;

	//!< 戦闘時アクション.
	private UnSupporterActionBase m_battleAction;

	//!< リソースホルダ.
	private ResourceHolder m_bundleHolder;

	//!< 残りターンを表示するUI.
	private UnSupporterUIBase m_unSupporterUI;

	//################################################################
	// public.
	//################################################################

	public UnSupporterData Data {
		get { return m_data; }
	}

	public int ID {
		get { return m_data == null ? 0 : m_data.id; }
	}

	public UnSupporterType Type {
		get { return m_data == null ? UnSupporterType.Invalid : m_data.unSupporterType; }
	}

	//!< 経過ターン数(行動間隔で一巡する).
	public int CurrentTurn {
		get { return m_data == null ? 0 : m_data.currentTurn; }
		set {
			if ( m_data != null ) {
				m_data.currentTurn = value;
			}
		}
	}

	//!< パネルチェンジを実行済みか(中断復帰で二度実行しないため).
	public bool IsDonePanelChange {
		get { return m_data != null && m_data.isDonePanelChange; }
		set {
			if ( m_data != null ) {
				m_data.isDonePanelChange = value;
			}
		}
	}

	/// <summary>
	/// データをセットアップします.
	/// </summary>
	public void Setup( UnSupporterData data, ResourceHolder bundleHolder, bool isResume )
	{
		if ( data == null ) {
			return;
		}
		m_data = data;
		m_bundleHolder = bundleHolder;
		if ( isResume == false ) {
			m_data.currentTurn = 0;
			m_data.isDonePanelChange = false;
			SetFirstTurnUpdateFlag( true );
		}
		_ChangeState( State.Idle );
	}

	/// <summary>
	/// 次に起こす敵スキル.
	/// </summary>
	public EnemySkillData GetEnemySkillData()
	{
		if ( m_data == null || m_data.battleAction == null ) {
			return null;
		}
		return m_data.battleAction.skillData;
	}

	/// <summary>
	/// 行動間隔(ターン).
	/// </summary>
	public int GetActionInterval()
	{
		if ( m_data == null || m_data.battleAction == null ) {
			return 0;
		}
		return Mathf.Max( 1, m_data.battleAction.enemyActionInterval );
	}

	/// <summary>
	/// アクション発動までの残りターン数を取得する.
	/// 経過ターンが行動間隔の倍数になったターンで 0 になる.
	/// </summary>
	public int GetRemainTurn()
	{
		int interval = GetActionInterval();
		if ( interval <= 0 ) {
			return -1;	// 行動しない.
		}
		int current = CurrentTurn;
		int elapsed = current % interval;
		if ( elapsed == 0 ) {
			return current > 0 ? 0 : interval;
		}
		return interval - elapsed;
	}

	/// <summary>
	/// 残りターンのUIを更新する.
	/// </summary>
	public void UpdateRemainTurnUI()
	{
		UnSupporterUIBase ui = GetUI();
		if ( ui == null ) {
			return;
		}
		ui.SetDisplayTurn( GetRemainTurn() );
		ui.PlayTurnUIScaleUpAnim();
	}

	/// <summary>
	/// ターンを更新する必要があるか.
	/// </summary>
	public bool NeedUpdateCurrentTurn()
	{
		QuestManager qm = QuestManager.GetInstance();
		if ( qm == null || m_data == null ) {
			return false;
		}

		// 敵がいなかったらターンカウントは更新しない.
		EnemyManager em = EnemyManager.GetInstance();
		if ( em == null || em.IsEnemyEmpty() ) {
			return false;
		}

		if ( IsMatchBattleCount() == false ) {
			return true;
		}

		return ( qm.currentBattleTurn == 0 ) && m_data.isFirstTurnUpdate;
	}

	/// <summary>
	/// ターン中最初の戦闘かどうか.
	/// </summary>
	public void SetFirstTurnUpdateFlag( bool flag )
	{
		QuestManager qm = QuestManager.GetInstance();
		if ( qm == null || m_data == null ) {
			return;
		}
		if ( qm.IsFirstBattle() ) {
			return;
		}
		m_data.isFirstTurnUpdate = flag;
	}

	/// <summary>
	/// 戦闘回数を調整する.
	/// </summary>
	public void AdjustButtleTurnCount()
	{
		if ( m_data == null ) {
			return;
		}
		m_data.battleTurnCount = QuestManager.GetInstance().currentBattleTurn;
	}

	/// <summary>
	/// 戦闘時アクションのスタート.
	/// </summary>
	public void StartBattleAction( float delay )
	{
		if ( m_data == null || m_data.hasBattleAction() == false || m_data.battleAction.skillData == null ) {
			FinishBattleAction();
			return;
		}

		// バンドルをインスタンス化する.
		if ( m_bundleHolder != null && m_bundleHolder.Resource != null ) {
			m_bundleRoot = _InstantiateBundle( m_bundleHolder.Resource );
		}

		switch ( m_data.unSupporterType ) {
		case UnSupporterType.EnemySkill:
		default:
			// 敵スキルのパネルチェンジ
			m_battleAction = gameObject.AddComponent<UnSupporterBattleActionPanelChange>();
			break;
		}

		m_battleAction.Setup( m_bundleCtrl );
		_ChangeState( State.Action );
		m_battleAction.Action( delay, () =>
		{
			Destroy( m_battleAction );
			m_battleAction = null;
			if ( m_bundleRoot != null ) {
				Destroy( m_bundleRoot );
				m_bundleRoot = null;
				m_bundleCtrl = null;
			}
			_ChangeState( State.Idle );
			FinishBattleAction();
		}, this );
	}

	//################################################################
	// private functions.
	//################################################################

	private void FinishBattleAction()
	{
		QuizManager qm = QuizManager.GetInstance();
		if ( qm == null ) {
			return;
		}
		if ( qm.GetState() == QuizManager.State.SpecialSkill ) {
			qm.FinishSupporterAction( EL_Singleton<GameManager>.GetInstance().GetEventDungeonPlayType() );
		}
	}

	private UnSupporterUIBase GetUI()
	{
		if ( m_unSupporterUI == null ) {
			m_unSupporterUI = Object.FindObjectOfType<UnSupporterUIBase>();
		}
		return m_unSupporterUI;
	}

	private bool IsMatchBattleCount()
	{
		return ( QuestManager.GetInstance().currentBattleTurn == m_data.battleTurnCount );
	}

	private void _ChangeState( State s )
	{
		m_state = s;
	}

	/// <summary>
	/// バンドルをこのオブジェクトの子供にする.
	/// </summary>
	private GameObject _InstantiateBundle( UnityEngine.Object bundle )
	{
		GameObject bundleObject = (GameObject)Instantiate( bundle );
		Transform t = bundleObject.transform;
		t.parent = gameObject.transform;
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;

		m_bundleCtrl = bundleObject.AddComponent<UnSupporterBundleController>();
		return bundleObject;
	}

	//################################################################
	// enum.
	//################################################################

	public enum UnSupporterType : int
	{
		Invalid = -1,	// 不正.
		None,			// 未定義の状態.
		EnemySkill,		// 決まったターンごとに敵スキルを起こす.
	};

	private enum State
	{
		Idle,
		Action,
	};
}
