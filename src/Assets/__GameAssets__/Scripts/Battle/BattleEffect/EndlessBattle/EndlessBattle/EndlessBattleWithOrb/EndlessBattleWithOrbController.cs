/*
 * Orb-collecting variant of the event controller. Each counted kill raises the kill count and adds
 * the enemy's orb value, and each finished answer removes one orb. The counts live directly in the
 * EndlessBattleData given to Setup, which must run before any handler. Changes are forwarded to a
 * UI controller built from an event UI resource. The base class's time and answer handlers are
 * overridden to do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class EndlessBattleWithOrbController : EndlessBattleController {
	private const int DECREAS_ORB_COUNT = 1;
	private EndlessBattleWithOrbUIController m_UIcontroller;

	private GameObject m_uiObject;

	private EndlessBattleData m_EBData;

	public EndlessBattleData EBData {
		get {
			return m_EBData;
		}
	}
	
	/// <summary>
	/// Reads and writes EBData directly, so it fails with a null reference before Setup.
	/// </summary>
	public int currentOrbs
	{
		get
		{
			return this.EBData.currentOrbs;
		}
		set
		{
			this.EBData.currentOrbs = value;
		}
	}

	public int currentKillCount
	{
		get
		{
			return this.EBData.killCount;
		}
		set
		{
			this.EBData.killCount = value;
		}

	}

	/// <summary>
	/// Starts from the saved kill count on resume, otherwise from zero. If the UI resource is not
	/// found, no UI controller is created, and later updates skip the UI.
	/// </summary>
	public void Setup(EndlessBattleData data, bool isResume) {
		m_EBData = data;
		this.currentKillCount = isResume ? this.EBData.killCount : 0;

		if (this.currentKillCount <= 0) {
			this.currentKillCount = 0;
		}
		this.m_preKillCount = this.currentKillCount;

		BattleBundleManager battleManager = EL_Singleton<BattleBundleManager>.GetInstance();

		// クエスト専用リソースからUIをロード
		UnityEngine.Object res = battleManager.GetEventUIResource("uip_", m_EBData.battleUIAssetName);
		if(res != null)
		{
			m_uiObject = Instantiate(res) as GameObject;
			m_uiObject.transform.parent = gameObject.transform;
			Utils.InitTransform(m_uiObject.transform);

			gameObject.AddComponent<VoteResultEffAudioCtrl>();
			m_UIcontroller = m_uiObject.AddComponent<EndlessBattleWithOrbUIController>();
			this.m_UIcontroller.Initialize(this.currentKillCount, this.currentOrbs, isResume);
		}
	}

	public void UpdatePreKillCount()
	{
		this.m_preKillCount = this.currentKillCount;
	}

	/// <summary>
	/// Same search as the base class, but against the kill count in EBData: the last list entry
	/// above the previous count and up to the current one, or 0.
	/// </summary>
	public int GetCutinEffectByCurrentKillCount()
	{
		int killCount = 0;
		EndlessBattleData data = GameManager.I.GetEndlessBattleData();
		if ( data != null )
		{
			List<int> cutinList = data.cutinTimingList;
			if( cutinList != null && cutinList.Count > 0 )
			{
				for( int i = 0 ; i < cutinList.Count ; ++i )
				{
					int good_killCount = cutinList[ i ];
					if ( this.m_preKillCount < good_killCount && good_killCount <= this.currentKillCount )
					{
						killCount = good_killCount;
					}
				}
			}
		}
		return killCount;
	}

	public bool IsShowCutinEffect()
	{
		return (this.GetCutinEffectByCurrentKillCount() > 0);
	}

	//============================================================
	public void AddOrb(Enemy targetEnemy)
	{
		// Every counted kill raises the kill count. Orbs are added only for a positive orb value,
		// and only then is the enemy's orb UI transform passed to the UI as a target.
		this.currentKillCount += 1;
		if (this.currentKillCount <= 0 )
		{
			this.currentKillCount = 0;
		}

		int orbCount = targetEnemy.param.endlessBattleOrb;

		Transform targetPos = null;
		if (orbCount > 0)
		{
			//オーブにカウントをプラス
			this.currentOrbs += orbCount;
			targetPos = targetEnemy.GetOrbUITransform();
		}

		// キル数増加
		if( this.EBData != null ) this.EBData.IncrementLoopKillCount();
		
		//ゲームUIを更新
		if (this.m_UIcontroller != null)
		{
			this.m_UIcontroller.AddKillCountAndOrb(this.currentKillCount, this.currentOrbs, targetPos);
		}
	}

	//============================================================
	public void DecreaseOrb()
	{
		// Removes one orb per call and never goes below zero.
		if (this.currentOrbs <= 0)
		{
			return;
		}

		this.currentOrbs = Mathf.Max(this.currentOrbs - DECREAS_ORB_COUNT, 0);

		//ゲームUIを更新
		if (this.m_UIcontroller != null)
		{
			this.m_UIcontroller.DecreaseOrb(this.currentOrbs);
		}
	}

	/// <summary>
	/// A finished answer with a null or QuizData payload costs one orb.
	/// </summary>
	protected override void OnFinishAnswer( EventData data )
	{
		if ( data.obj == null )
		{
			this.DecreaseOrb();
		}

		if ( data.obj is QuizData ) 
		{
			this.DecreaseOrb();
		}
	}

	protected override void OnUpdateQuizTime( EventData data )
	{
		//なし
	}
	
	protected override void OnAnswered( EventData data )
	{
		//なし
	}

	//スコア+オーブ処理
	protected override void OnKillEnemy( EventData data )
	{
		if( data.obj is Enemy )
		{
			Enemy enemy = (Enemy)data.obj;

			if( enemy.param == null ) return;			

			this.AddOrb(enemy);
		}
	}
	
	/// <summary>
	/// Empty, so Unity calls this Update instead of the base class's one, and the timer bar and
	/// caution checks there do not run.
	/// </summary>
	private void Update(){
	}
}
