/*
 * Builds the normal travel-journal mission screen. Initialize refreshes the completed and
 * incomplete mission lists from the MissionManager singleton, creates the NormalMissionWindow
 * prefab under this object on first use, and passes it the top reward icons and both lists.
 * OnPressedGetTogetherButton picks achieved missions from the incomplete list, up to the journal's
 * multi-receive limit, and hands them to m_onGetRewardTogether. If nothing can be collected, it
 * shows an OK dialog instead. Initialize must run first so that the lists are filled.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 旅の館通常ミッション
/// </summary>
public class NormalMissionController : TravelJournalMissionBase {

//-----------------------------------------------------------
// パブリック関数
//-----------------------------------------------------------
    override public void Initialize() {
        base.Initialize();

		MissionManager mmgr = EL_Singleton<MissionManager>.GetInstance();
		Texture2D[] iconTexList = mmgr.GetTopRewardTexList();
		SetOnGetRewardTogether(OnGetRewardTogether);

		SetMissinCompList();
		SetMissinIncompList();

        // The window prefab is created only once, and later Initialize calls reuse it.
        if (m_normalWindowObj == null) {
            GameObject menu = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Mission/NormalMissionWindow"));
            if (menu != null) {
                menu.transform.parent = gameObject.transform;
                menu.transform.localPosition = Vector3.zero;
                menu.transform.localScale = Vector3.one;
                m_normalWindowObj = menu;
            }
        }
        if (m_normalWindow == null) {
            m_normalWindow = m_normalWindowObj.GetComponent<NormalMissionWindow>();
        }

		// The identity lambda upcasts each JournalMissionData to RewardData and builds a new list
		// for the window.
		List<AbstractRewardWindow.RewardData> compData = m_missionCompList.ConvertAll<AbstractRewardWindow.RewardData>(inData => inData);
		List<AbstractRewardWindow.RewardData> incompData = m_missionIncompList.ConvertAll<AbstractRewardWindow.RewardData>(inData => inData);
		m_normalWindow.Initialize(iconTexList, compData, incompData);
    }

	private void SetMissinCompList() {
		// The list is cleared first, so a null result from the manager leaves it empty rather than
		// stale.
		m_missionCompList.Clear();

		MissionManager mmgr = EL_Singleton<MissionManager>.GetInstance();
		List<TravelJournalMissionData> data	 = mmgr.GetTravelJournalMissionCompList();
		if (data == null) {
			return;
		}

		for (int i=0; i < data.Count; i++) {
			m_missionCompList.Add(new JournalMissionData(data[i]));
		}
	}

	private void SetMissinIncompList() {
		m_missionIncompList.Clear();

		MissionManager mmgr = EL_Singleton<MissionManager>.GetInstance();
		List<TravelJournalMissionData> data = mmgr.GetTravelJournalMissionIncompList();
		if (data == null) {
			return;
		}

		for (int i=0; i < data.Count; i++) {
			m_missionIncompList.Add(new JournalMissionData(data[i]));
		}
	}

	/// <summary>
	/// 一括受け取りボタン
	/// </summary>
	public void OnPressedGetTogetherButton()
	{
		TravelJournalData data = EL_Singleton<MissionManager>.GetInstance().GetTravelJournalData();
		int limitCount = data.getRewardMultiMax;
		int i = 0;
		int skipNum = 0;
		List<JournalMissionData> getReawardMissionList = new List<JournalMissionData>();
		JournalMissionData skipMissionData = null;

		// 未達成枠へアクセス
		for( int j = 0 ; j <  m_missionIncompList.Count ; j++ ){
			JournalMissionData mission = m_missionIncompList[j];

			// 達成済み && 達成数上限以内であるならば通る
			if( mission.m_isAchieve && ( i < limitCount ) ){
				// 特殊フラグが真ならば数え上げない
				if( mission.rewardAcceptImp ){
					skipNum++;
					skipMissionData = mission;
				}
				else{
					i++;
					getReawardMissionList.Add( mission );
					// 達成数を越えていないかチェック
					if( i >= limitCount ) break;
				}
			}
		}

		// 受け取れるミッションなし
		if( getReawardMissionList == null || getReawardMissionList.Count <= 0 ){
			string text = string.Empty;
			// スキップＭｉｓｓｉｏｎが１つ存在し、それがポップアップさせたいものである
			if( skipNum==1 && skipMissionData != null ){
				text = skipMissionData.rewardAcceptImpText;
			}
			// 通常通りのフレーバーテキストが出力されます
			else{
				text = GameString.GetString( "REWARD_NOT_FOUND" );
			}
			// The dialog prefab is instantiated first, then configured through DialogManager and
			// set to destroy itself when closed.
			Instantiate( Resources.Load("Prefabs/System/Dialog") );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.TYPE_OK, null, text ); 	// ok/false
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
		}else{
			if ( m_onGetRewardTogether != null )
			{
			   m_onGetRewardTogether(getReawardMissionList);
			   // The handler is cleared after one call, so further presses do nothing until it is
			   // set again.
			   m_onGetRewardTogether = null;
			}
		}
	}

	
	/// <summary>
	/// プライベートパラメータ
	/// </summary>
	private readonly List<TravelJournalMissionBase.JournalMissionData> m_missionCompList = new List<TravelJournalMissionBase.JournalMissionData>();		// 旅の館ミッション完了リスト
	private readonly List<TravelJournalMissionBase.JournalMissionData> m_missionIncompList = new List<TravelJournalMissionBase.JournalMissionData>();		// 旅の館ミッション未完了リスト
	private GameObject m_normalWindowObj = null;
	private NormalMissionWindow m_normalWindow = null;

}
