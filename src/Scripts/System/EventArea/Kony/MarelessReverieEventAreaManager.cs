/*
 * Extends the asset-bundle area manager with a facility button that appears only once its image
 * has downloaded and that leads to the event area expansion scene. SetStageData hides the button,
 * reopens the stored stage when returning from that scene, then starts the download. A failed
 * download offers a retry and otherwise moves to the fatal scene. The stored stage index is set to
 * -1 before leaving for the facility scene, and the downloaded texture is destroyed with the
 * manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MarelessReverieEventAreaManager : AssetBundleAreaManager
{
	[SerializeField] private GameObject m_facilityButtonObject;		//!< 施設ボタンオブジェクト.
	[SerializeField] private MeshRenderer m_facilityButtonRenderer;	//!< 施設ボタンレンダラー.
	
	private Texture2D m_facilityButtonTexture;
	private bool m_isDownloadedTexture;
	
	public override void SetStageData(AreaData area_data, StageData[] stageData, string _catsTalk, Action onEnd)
	{
		base.SetStageData(area_data, stageData, _catsTalk, onEnd);
		
		if (m_facilityButtonObject != null)
		{
			m_facilityButtonObject.SetActive(false);
		}
		
		if (m_AreaData == null || m_AreaData.marelessReverieEventData == null)
		{
			return;
		}
		
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if (gm.GetPrevScene() == GameManager.SceneState.EVENT_AREA_EXPANSION_SCENE
			&& !gm.getIsEvent())
		{
			// 施設エリアから戻ってきた時はスクロールをしない.
			int n = gm.getNowStageIndex();
			// -1 is the value stored by OnPressedFacilityButton, which marks that no stage should
			// be reopened.
			if (n != -1)
			{
				InvokeStage(gm.getNowStageIndex());
			}
		}
		
		RequestDownloadTexture();
	}
	
	private void RequestDownloadTexture()
	{
		if (m_AreaData == null || m_AreaData.marelessReverieEventData == null || string.IsNullOrEmpty(m_AreaData.marelessReverieEventData.facilityButtonImageName))
		{
			return;
		}
		
		m_isDownloadedTexture = false;
		
		// The image name is placed under event/areaEvent with a .png extension.
		string path = string.Format("event/areaEvent/{0}.png", m_AreaData.marelessReverieEventData.facilityButtonImageName);
		List<string> pathes = new List<string> { path };
		NetworkRequestManager.GetInstance().requestImagesByPath(
			pathes
			, (result, texList) =>
			{
				m_isDownloadedTexture = true;
				
				if (result < 0)
				{
					DialogManager dialogManager = EL_Singleton<DialogManager>.I;
					dialogManager.InvokeNetworkErrorDialog(
						2
						, result
						, (ret) =>
						{
							// Result 1 retries the whole request; any other choice sends the game
							// to the FATAL scene.
							if (ret == 1)
							{
								RequestDownloadTexture();
							}
							else
							{
								GameManager gm = EL_Singleton<GameManager>.GetInstance();
								gm.ChangeScene(GameManager.SceneState.FATAL);
							}
						}
						, 0
						);
					return;
				}
				
				if (texList.Length == 0)
				{
					return;
				}
				
				m_facilityButtonTexture = texList[0];
				Utils.SetRendererMainTexture(m_facilityButtonRenderer, m_facilityButtonTexture, true);
				
				ShowFacilityButton();
			}
			, 0
			, false
		);
	}
	
	private void ShowFacilityButton()
	{
		if (m_facilityButtonObject == null)
		{
			return;
		}
		
		// Keeps the button hidden until the request callback has run.
		if (!m_isDownloadedTexture)
		{
			return;
		}
		
		m_facilityButtonObject.SetActive(true);
	}
	
	// 施設ボタンを押したとき.
	private void OnPressedFacilityButton()
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		gm.setNowStageIndex(-1);
		gm.ChangeScene(GameManager.SceneState.EVENT_AREA_EXPANSION_SCENE);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		if (m_facilityButtonTexture != null)
		{
			Utils.DestroyTexture(ref m_facilityButtonTexture);
		}
	}
}
