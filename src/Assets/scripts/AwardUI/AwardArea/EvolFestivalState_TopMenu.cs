/*
 * Award state that shows the EvolFestival top menu when entered. It first makes sure the shared
 * background exists, then reuses the registered top-menu controller or creates, registers and
 * initializes a new one under the UI root. The fade-in is requested only when the controller is
 * first created. GetNextState passes control to AwardManager's top state.
 */
using UnityEngine;

public class EvolFestivalState_TopMenu : AwardAreaState
{
	EvolFestivalTopMenuWindowController m_ctrl;

	// ステート準備
	public override void Enter( AwardManager _manager )
	{
		base.Enter( _manager );
		Initialize();
	}


	// 初期化
	void Initialize()
	{
		RequestTopMenuAction();
	}


	// トップメニュー画面へ
	void RequestTopMenuAction()
	{
		AwardUIManager uim = EL_Singleton<AwardUIManager>.GetInstance();
		uim.GenerateBGAsset();

		// ウィンドウはUIManagerで管理してやりくりしていく
		if ( uim.HasController( typeof( EvolFestivalTopMenuWindowController ) ) )
		{
			m_ctrl = uim.GetController<EvolFestivalTopMenuWindowController>();
			m_ctrl.Initialize();
		}
		else
		{
			GameObject obj = new GameObject();
			obj.name = "EvolFestivalTopMenuWindowController";
			Transform tra = obj.transform;
			tra.parent = EL_Singleton<AwardUIManager>.I.UiRootObj.transform;
			Utils.InitTransform( tra );

			m_ctrl = obj.AddComponent<EvolFestivalTopMenuWindowController>();
			uim.RegisterWindowController( m_ctrl );
			m_ctrl.Initialize();
			
			EL_Singleton<FaderManager>.I.FadeIn_Master( null );
		}
	}

	// 次のステートを返す
	public override System.Type GetNextState()
	{
		return EL_Singleton<AwardManager>.I.GetTopState();
	}
}
