/*
 * Shows the team headquarters screen of the die event. Setup picks the player's team out of the HQ
 * data and requests its leader and banner images. Only when both images arrive does it build the
 * info panel, texture the banner, fade in and enter MAIN. Back, ranking and a confirmed team move
 * all fade out, pass an EndResult to the callback given to Setup, and destroy the scene object.
 * The downloaded textures live until OnDestroy releases them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 決戦イベントの本部シーン
/// </summary>
public class DieEventHQScene : EL_Singleton<DieEventHQScene>
{
	/// <summary>
	/// シーンの終了結果
	/// </summary>
	public enum EndResult
	{
		BACK = 0,		// 戻る（本部選択へ）
		RANKING,		// ランキングシーンへ
		MOVE,			// 移動確定（本部選択へ）
	}

	/// <summary>
	/// 内部ステート
	/// </summary>
	public enum State
	{
		NONE = 0,
		WAIT_DOWNLOAD,
		MAIN,
		END,
	}

	[SerializeField]
	private Renderer m_bannerRenderer;

	[SerializeField]
	private GameObject m_infoRoot;
	[SerializeField]
	private GameObject m_areaInfoRoot;

	[SerializeField]
	private GameObject m_moveDialogRoot;

	[SerializeField]
	private EX2D_Button m_moveButton;


	private State m_state;

	private DieEventHQData m_hqData;
	private DieEventTeamData  m_teamData;
	private System.Action<EndResult> m_onEnd;

	private Texture2D m_leaderTex;
	private Texture2D m_bannerTex;


	protected override void Initialize()
	{
		GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
		gameMgr.InvokeTopMenu(true);
		gameMgr.InvokeBottomMenu(BottomMenuManager.ID.QUEST, false);
	}

	public void Setup(
		DieEventHQData hqData,
		System.Action<EndResult> onEnd)
	{
		m_hqData = hqData;

		// Returning here, or at the missing-team check below, leaves m_onEnd unset and the state
		// at NONE, so a later exit fades out without calling back.
		if(m_hqData == null)
			return;

		if(m_moveButton != null)
		{
			m_moveButton.gameObject.SetActive(m_hqData.isShowMoveButton);
		}

		// The first team whose id equals hqData.teamId wins, and later duplicates are ignored.
		for(int i=0; i<m_hqData.teamList.Length; i++)
		{
			if(m_hqData.teamId == m_hqData.teamList[i].id)
			{
				m_teamData = m_hqData.teamList[i];
				break;
			}
		}
		if(m_teamData == null)
			return;

		// Slot 0 holds the leader image and slot 1 the banner, and the download callback reads the
		// textures back in that same order.
		string[] requestPath = new string[2];
		requestPath[0] = DieEventUtils.GetLeaderImagePath(m_teamData.leaderImg);
		requestPath[1] = DieEventUtils.GetBannerPath(m_teamData.bannerImg);
		NetworkRequestManager.GetInstance().requestImagesByPath(requestPath,
			delegate(int result, Texture2D[] textures)
			{
				// A negative result means the download failed, so the game jumps to the FATAL
				// scene without storing any texture or fading in.
				if(result < 0)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					return;
				}
				m_leaderTex = textures[0];
				m_bannerTex = textures[1];
				OnSuccessDownload();
			}, 0);

		m_onEnd = onEnd;

		m_state = State.WAIT_DOWNLOAD;
	}

	void Update()
	{
		switch(m_state)
		{
		case State.NONE:
			break;

		case State.WAIT_DOWNLOAD:
			break;

		case State.MAIN:
			break;

		case State.END:
			break;
		}
	}

	void OnDestroy()
	{
		Utils.DestroyTexture(ref m_leaderTex);
		Utils.DestroyTexture(ref m_bannerTex);
	}

	void OnSuccessDownload()
	{
		// 基地情報作成
		if(m_infoRoot != null)
		{
			// The panel is parented under m_infoRoot and reset to zero position and unit scale, so
			// it sits exactly where the root is placed.
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Die/DieEventHQInfo"));

			Transform t = obj.transform;
			t.parent = m_infoRoot.transform;
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;

			DieEventHQInfo hqInfo = obj.GetComponent<DieEventHQInfo>();
			if(hqInfo != null)
			{
				hqInfo.Initialize();
				hqInfo.SetInfo(m_hqData, m_leaderTex, true);
				hqInfo.StartIn(false);
			}
		}

		// バナー作成
		if(m_bannerRenderer != null)
		{
			m_bannerRenderer.material.mainTexture = m_bannerTex;
		}

		// The fade-in waits for the images, so the screen stays dark until the scene has content.
		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);

		// MAIN is the only state in which OnPressedRule opens the rule notice.
		m_state = State.MAIN;
	}


	void OnPressedBack()
	{
		_End(EndResult.BACK);
	}

	void OnPressedRanking()
	{
		_End(EndResult.RANKING);
	}

	void OnPressedMove()
	{
		_CreateMoveDialog();
	}

	void OnPressedRule(){

		if(m_state != State.MAIN){
			return;
		}

		GameObject obj = Instantiate(Resources.Load("Prefabs/System/Notification")) as GameObject;
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/news/show/",GameString.GetString("PVN_EV_RULE"));
	}


	/// <summary>
	/// チーム移動ダイアログ作成
	/// </summary>
	void _CreateMoveDialog()
	{
		if(m_moveDialogRoot == null)
			return;
		if(m_hqData == null || m_hqData.teamList == null)
			return;

		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Die/DieEventMoveDialog"));

		Transform t = obj.transform;
		t.parent = m_moveDialogRoot.transform;
		t.localPosition = Vector3.zero;

		DieEventMoveDialog moveDialog = obj.GetComponent<DieEventMoveDialog>();
		if(moveDialog == null)
			return;

		// The dialog receives a new list copied from the team array, so changes it makes to that
		// list do not touch m_hqData.teamList.
		moveDialog.Setup(
			new List<DieEventTeamData>(m_hqData.teamList),
			true,
			1,
			m_hqData.teamId,
			null,
			delegate(DieEventMoveDialog.EndResult endResult)
			{
				switch(endResult)
				{
				// A confirmed move ends this scene with BACK, and the dialog's own BACK just
				// closes the dialog.
				case DieEventMoveDialog.EndResult.MOVE:
					_End(EndResult.BACK);
					break;

				case DieEventMoveDialog.EndResult.BACK:
					break;
				}
			});
	}


	/// <summary>
	/// 終了
	/// </summary>
	/// <param name="result">終了結果</param>
	void _End(EndResult result)
	{
		// Setting END first stops the rule button from opening a notice while the fade-out runs.
		m_state = State.END;

		EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(
			delegate()
			{
				// The callback runs before Destroy, while this scene's objects still exist.
				if(m_onEnd != null)
					m_onEnd(result);
				Destroy(gameObject);
			});
	}
}
