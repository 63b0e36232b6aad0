/*
 * Plays a supporter's panel-change action as a chain of coroutines. ActionRoutine waits the given
 * delay and plays the bundle animation if one is set. It then runs the panel-change skill and
 * waits for that skill's callback before a final one-second pause and onEnd. The skill routine
 * drives QuizManager through a fixed timeline of camera shake, genre panels, effects, attribute
 * change and cleanup, with WaitForSeconds gaps between the steps. unSupporter.IsDonePanelChange is
 * the state shared with other code: it is set true once the attributes have changed and reset to
 * false when ActionRoutine finishes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// サポーターのパネルチェンジ演出.
/// </summary>
public class UnSupporterBattleActionPanelChange : UnSupporterActionBase
{
	/*---------------------------------------------------------*/
	#region 定数

	// 敵側に出すパネルチェンジ開始エフェクト名.
	private const string EFFECT_PANEL_CHANGE_START_NAME = "EF_PanelChange_Start_vv5mk6o9tm";

	// パネル上に出すパネルチェンジエフェクト名.
	private const string EFFECT_PANEL_CHANGE_NAME = "EF_PanelChange_mbadlrdzoe";

	#endregion

	#region UnSupporterActionBase

	/// <summary>
	/// 演出のメイン処理.
	/// </summary>
	/// <param name="delay">開始までの待ち時間</param>
	/// <param name="onEnd">コールバック関数</param>
	/// <param name="unSupporter">対象のサポーター</param>
	protected override IEnumerator ActionRoutine( float delay, System.Action onEnd, UnSupporter unSupporter )
	{
		yield return new WaitForSeconds( delay );

		//----------------------
		// バンドル演出の再生
		if ( BundleCtrl != null )
		{
			// Polls a flag that the Play callback clears, one frame at a time, so the skill starts
			// only after the bundle animation reports its end; if the callback never fires, the
			// routine never moves on.
			bool isWait = true;
			BundleCtrl.Play( () =>
				{
					isWait = false;
				});

			while ( isWait ) yield return 0;
		}

		//----------------------
		// パネルチェンジスキルの実行
		Enemy.SkillArgs args = new Enemy.SkillArgs();
		// The skill data may be null; _SetupPanelChangeSkill then calls back at once, so the
		// routine goes straight to the final pause.
		args.skillData = unSupporter.GetEnemySkillData();
		{
			bool isWait = true;
			SetupPanelChangeSkill( args, unSupporter, () =>
				{
					isWait = false;
				});

			while ( isWait ) yield return 0;
		}

		yield return new WaitForSeconds( 1.0f );

		//----------------------
		// おしまい
		unSupporter.IsDonePanelChange = false;
		// IsDonePanelChange is cleared just before onEnd, so it reads true only between the genre
		// sphere rotation and this point.
		if ( onEnd != null ) onEnd();
	}

	#endregion

	#region public

	/// <summary>
	/// パネルチェンジスキルの開始処理.
	/// </summary>
	public void SetupPanelChangeSkill( Enemy.SkillArgs args, UnSupporter unSupporter, System.Action onEnd )
	{
		StopCoroutine( "_SetupPanelChangeSkill" );
		// The timeline runs as a coroutine on this component, and onEnd is the only way the caller
		// learns that it finished.
		StartCoroutine( _SetupPanelChangeSkill( args, unSupporter, onEnd ) );
	}

	#endregion

	#region private

	/// <summary>
	/// パネルチェンジスキルのメイン処理.
	/// </summary>
	private IEnumerator _SetupPanelChangeSkill( Enemy.SkillArgs args, UnSupporter unSupporter, System.Action onEnd )
	{
		EnemySkillData skill = args.skillData;
		if ( skill == null )
		{
			// Each exit path calls onEnd, because ActionRoutine spins until it does.
			if ( onEnd != null ) onEnd();
			yield break;
		}

		// 属性の決定
		int attr = skill.MakeAttributeFlag();
		if ( skill.paramType == 1 )
		{
			// paramType 1 replaces the flag from MakeAttributeFlag with -1, which is passed on
			// unchanged to ChangeQuizAttrEnemySkill.
			attr = -1;
		}
		int number = skill.targetNum;

		QuizManager quizMgr = EL_Singleton<QuizManager>.GetInstance();
		// In the PreemptiveAttack state the whole timeline is skipped, with no camera or panel
		// changes, but onEnd still runs.
		if ( quizMgr.GetState() == QuizManager.State.PreemptiveAttack )
		{
			if ( onEnd != null ) onEnd();
			yield break;
		}

		//----------------------
		// カメラの準備
		CameraController btlCameraCtr = quizMgr.GetBattleCameraController();
		// The camera is enabled for shake only here and restored in the cleanup block, so the two
		// must stay paired.
		btlCameraCtr.SetEnable( true );
		btlCameraCtr.SetShakeOnly();

		quizMgr.HideAnswerdQuestionAndDeckAndPanel();
		EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().InvokeChainFadeEffect();

		// The waits from here are 0.2, 1.2, 0.2, 1.0, 1.5 and 0.5 s, 4.6 s in total before
		// cleanup, and ActionRoutine adds 1.0 s after that.
		yield return new WaitForSeconds( 0.2f );

		//----------------------
		// パネルチェンジ演出
		InvokePanelChangeEffectOnEnemy();
		quizMgr.ActiveGenrePanelForEnemySkillPanelChange();
		quizMgr.ShowWindowForEnemySkillPanelChange();

		yield return new WaitForSeconds( 1.2f );

		InvokePanelChangeEffectOnPanel( quizMgr.GetGenrePanelObjects() );

		yield return new WaitForSeconds( 0.2f );

		bool isUnSupporter = true;
		// Special panels are prepared with the unsupporter flag before the attributes change;
		// number is the skill's targetNum, and the three -1 arguments are passed as given.
		quizMgr.PrepareSpecialPanelForEnemySkill( skill, isUnSupporter );
		quizMgr.ChangeQuizAttrEnemySkill( attr, number, -1, -1, -1 );

		yield return new WaitForSeconds( 1.0f );

		// The flag turns true only after the attribute change and the one-second wait.
		unSupporter.IsDonePanelChange = true;
		quizMgr.PlayRotationGenreSphereForEnemyPanelChange();

		yield return new WaitForSeconds( 1.5f );

		quizMgr.HideWindowForEnemySkillPanelChange();

		yield return new WaitForSeconds( 0.5f );

		//----------------------
		// 後片付け
		quizMgr.DeactiveGenrePanelForEnemySkillPanelChange();
		quizMgr.SetNotBoostAttr();

		btlCameraCtr.SetEnable( false );
		btlCameraCtr.ResetShakeOnly();

		if ( onEnd != null ) onEnd();
	}

	/// <summary>
	/// 敵側にパネルチェンジのエフェクトを出す.
	/// </summary>
	private void InvokePanelChangeEffectOnEnemy()
	{
		BattleSkillManager skillMng = EL_Singleton<BattleSkillManager>.GetInstance();
		if ( skillMng == null ) return;

		// If the manager or the effect resource is missing, nothing is shown and the timeline
		// still continues.
		GameObject effect = skillMng.SearchESResourceAndInstantiate( EFFECT_PANEL_CHANGE_START_NAME );
		if ( effect == null ) return;

		EventNotify notify = effect.GetComponentInChildren<EventNotify>();
		if ( notify != null )
		{
			notify.AttachNotifyObject( this.gameObject, false );
		}
	}

	/// <summary>
	/// 各パネル上にパネルチェンジのエフェクトを出す.
	/// </summary>
	/// <param name="panelObjs">パネルのオブジェクト</param>
	private void InvokePanelChangeEffectOnPanel( GameObject[] panelObjs )
	{
		BattleSkillManager skillMng = EL_Singleton<BattleSkillManager>.GetInstance();
		if ( skillMng == null ) return;

		if ( panelObjs == null || panelObjs.Length == 0 ) return;

		for ( int i = 0; i < panelObjs.Length; i++ )
		{
			// One effect instance is made per panel; a failed instantiation skips only that panel.
			GameObject effect = skillMng.SearchESResourceAndInstantiate( EFFECT_PANEL_CHANGE_NAME );
			if ( effect == null ) continue;

			effect.transform.parent = panelObjs[ i ].transform;
			// Each effect is parented to its panel, placed at the panel's local origin 50 units
			// back on z at unit scale, so it follows the panel's transform.
			effect.transform.localPosition = new Vector3( 0.0f, 0.0f, -50.0f );
			effect.transform.localScale = Vector3.one;

			EventNotify notify = effect.GetComponentInChildren<EventNotify>();
			if ( notify != null )
			{
				notify.AttachNotifyObject( this.gameObject, false );
			}
		}
	}

	#endregion
}
