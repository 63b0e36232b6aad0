/*
 * Drives an animated panel that shows the player's team banner, total score, rank and next reward
 * for a die event, and opens a move dialog or a rule page. Initialize must run first to cache
 * transforms and place the parts off screen. SetInfo then finds the player's team, requests its
 * banner image and enters WAIT_DOWNLOAD; a successful download enters SetUp. In SetUp, Update
 * fills the personal info, and StartIn slides the root in before ShowHQInfo opens the frame and
 * enters Main. The back button sets END, so that when the close tween completes it runs the end
 * callback and destroys the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DieEventHQDialog : MonoBehaviour
{
	public enum State
	{
		None,
		In,
		Moving,
		WAIT_DOWNLOAD,
		SetUp,
		Main,
		Out,
		END,
	};

    private const int GM_TAP_THREASHOLD = 20;

	[SerializeField] private GameObject m_moveRoot;
	private Transform m_moveRootTrans;
	
	[SerializeField] private GameObject m_mainBGRoot;
	private Transform m_mainBGRootTrans;

	[SerializeField] private GameObject m_topBG;
	private Transform m_topBGTrans;
	
	[SerializeField] private GameObject m_buttomBG;
	private Transform m_buttomBGTrans;
	
	[SerializeField] private float m_inSec = 0.2f;
	[SerializeField] private float m_openSec = 0.3f;
	[SerializeField] private float m_outSec = 0.5f;

	[SerializeField] private exSpriteFont m_totalPt;
	[SerializeField] private GuildEventRankCtrl m_rankCtrl;
	[SerializeField] private exSpriteFont m_nextPt;
	[SerializeField] private exSprite m_nextRewardIcon;
	[SerializeField] private exSpriteFont m_nextRewardText;
	[SerializeField] private GameObject m_nextRewardRoot;
	[SerializeField] private GameObject m_completeRewardRoot;

	[SerializeField] private Renderer m_bannerRenderer;

	private DieEventTeamData m_teamData = null;
	private DieEventAreaData m_dieData = null;

	private State m_state = State.None;

	private System.Action m_onEnd = null;

	private Texture2D m_bannerTex = null;

	private List<EX2D_Button> m_buttonList = null;

	/// <summary>
	/// True only while the move dialog is open; OnPressedMove sets Moving, and a BACK result from
	/// that dialog returns to Main.
	/// </summary>
	public bool IsMoving	{ get { return m_state == State.Moving; } }

	public void Initialize(System.Action onEnd)
	{
		m_onEnd = onEnd;

		m_moveRootTrans		= m_moveRoot.transform;

		m_mainBGRootTrans	= m_mainBGRoot.transform;

		m_topBGTrans		= m_topBG.transform;

		m_buttomBGTrans		= m_buttomBG.transform;

		// Starts off screen at x 1000; StartIn tweens x to 0.
		m_moveRootTrans.localPosition	= new Vector3(1000f,295f,-500f);

		m_mainBGRootTrans.localPosition = new Vector3(0f,-50f,0f);
		// Zero vertical scale keeps the main background collapsed until ShowHQInfo scales it to 1.
		m_mainBGRootTrans.localScale = new Vector3(1f,0f,1f);

		m_topBGTrans.localPosition	= new Vector3(0f,-34.8f,-20f);

		m_buttomBGTrans.localPosition	= new Vector3(0f,348f,-20f);

		m_buttonList = new List<EX2D_Button>();

		// EX2D_Buttonを取得
		EX2D_Button[] tmpButtonList = GetComponentsInChildren<EX2D_Button>();
		if(tmpButtonList != null){
			m_buttonList.AddRange(tmpButtonList);
		}
	}

	public void SetInfo(DieEventAreaData dieData)
	{
		m_dieData = dieData;

		if(m_dieData == null){
			return;
		}

		// Cleared before the search so that a team from an earlier call cannot linger.
		m_teamData = null;

		DieEventTeamData[] teamList = dieData.teamList;
		// Picks the entry whose id equals the player's teamId; with no match the method returns
		// before any request, and the state is left unchanged.
		for(int i = 0;i < teamList.Length;i++){
			if(dieData.teamId == teamList[i].id){
				m_teamData = teamList[i];
				break;
			}
		}

		if(m_teamData == null){
			return;
		}

		// Frees the banner from any earlier call before a new one is assigned.
		ReleaseBannerTexture();

		string[] imgFiles = new string[]{
			DieEventUtils.GetBannerPath(m_teamData.bannerImg)
		};

		NetworkRequestManager.GetInstance().requestImagesByPath(imgFiles,
		delegate(int result, Texture2D[] textures){
			// A negative result switches the game to the FATAL scene, and the banner is never set.
			if (result < 0)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				return;
			}
			m_bannerTex = textures[0];
            OnSuccessDownload();
        });

		m_state = State.WAIT_DOWNLOAD;
	}

	/// <summary>
	/// Fills the score and next-point texts and the reward display, then calls StartIn. An empty
	/// sprite name for the reward type counts as all rewards cleared: the icon and text are hidden,
	/// and the complete root is shown instead of the next-reward root.
	/// </summary>
	private void SetPersonalInfo(DieEventHQData.PersonalInfo info)
	{
		if(info == null){
			return;
		}

		if(m_totalPt != null){
			m_totalPt.text = info.totalScore.ToString();
		}

		if(m_nextPt != null){
			m_nextPt.text = info.nextPoint.ToString();
		}

		string spriteName = Utils.GetRewardIconSpriteName(info.rewardType);
		bool isRewardCleared = string.IsNullOrEmpty(spriteName);

		if(m_nextRewardIcon != null && m_nextRewardText != null){
			if(string.IsNullOrEmpty(spriteName)){
				m_nextRewardIcon.gameObject.SetActive(false);
				m_nextRewardText.gameObject.SetActive(false);
			}
			else{
				m_nextRewardIcon.gameObject.SetActive(true);
				int spriteIndex = m_nextRewardIcon.atlas.GetIndexByName(spriteName);
				m_nextRewardIcon.SetSprite(m_nextRewardIcon.atlas, spriteIndex);
				if(string.IsNullOrEmpty(info.rewardText) == false){
					Vector3 textOffset = Vector3.zero;
					// EXP and COSTUP icons are shifted by (-0.7, 2.1); every other type gets a
					// zero offset.
					switch((Consts.REWARD_DISP_TYPE)info.rewardType){
					case Consts.REWARD_DISP_TYPE.EXP:
					case Consts.REWARD_DISP_TYPE.COSTUP:
						textOffset.x = -0.7f;
						textOffset.y = 2.1f;
						break;
					}
					m_nextRewardIcon.gameObject.transform.localPosition += textOffset;
				}
				m_nextRewardText.gameObject.SetActive(true);
				m_nextRewardText.text = info.rewardText;
			}
		}

		if(m_nextRewardRoot != null){
			m_nextRewardRoot.SetActive(!isRewardCleared);
		}
		
		if(m_completeRewardRoot != null){
			m_completeRewardRoot.SetActive(isRewardCleared);
		}

		StartIn();
	}

	private void OnDestroy()
	{
	}

	private void Update()
	{
		switch(m_state){
		case State.In:
			break;
		case State.WAIT_DOWNLOAD:
			break;
		case State.Moving:
			break;
		case State.SetUp:
			// When personal info is present, SetPersonalInfo calls StartIn, which leaves SetUp, so
			// this setup runs in only one frame.
			if(m_dieData.baseInfo != null){
				SetPersonalInfo(m_dieData.baseInfo.personalInfo);

				if(m_rankCtrl != null && m_dieData.baseInfo.personalInfo != null){
					m_rankCtrl.initializeAsDialog((int)m_dieData.baseInfo.personalInfo.totalScore,GuildEventRankCtrl.Align.ALIGN_RIGHT,0.4f);
				}
			}
			break;
		case State.Main:
			break;
		case State.None:
			break;
		case State.Out:
			HideHQDialog();
			break;
		}
	}
	
	private void OnSuccessDownload()
	{
		if(m_bannerRenderer != null)
		{
			m_bannerRenderer.material.mainTexture = m_bannerTex;
		}

		m_state = State.SetUp;
	}

	/// <summary>
	/// END must be set before hiding, so that OnCompleteHideHQDialog takes the destroy branch;
	/// FadeIn raises the dark mask over m_outSec.
	/// </summary>
	private void OnPressedBack(EX2D_Button button)
	{
        m_state = State.END;

		HideHQDialog();

		FadeIn(m_outSec);
	}

	/// <summary>
	/// Reverses ShowHQInfo: the bottom frame moves to y 345, and the main background moves to y
	/// -34.8 while its vertical scale shrinks to 0. OnCompleteHideHQDialog then runs.
	/// </summary>
	private void HideHQDialog()
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OpenPaper);
		iTween.MoveTo(m_buttomBG,iTween.Hash("y",345f,"islocal",true,"time",m_openSec,"easetype",iTween.EaseType.easeOutCubic));

		iTween.MoveTo(m_mainBGRoot,iTween.Hash("y",-34.8f,"islocal",true,"time",m_openSec,"easetype",iTween.EaseType.easeOutCubic));

		iTween.ScaleTo(m_mainBGRoot,iTween.Hash("y",0f,"isLocal",true,"time",m_openSec,"easetype",iTween.EaseType.easeOutCubic,"oncomplete","OnCompleteHideHQDialog","oncompletetarget",gameObject));
	}

	private void OnCompleteHideHQDialog()
	{
        // In END the panel is finished; in any other state the pieces are only deactivated so that
        // ShowHQInfo can show them again.
        if (m_state == State.END)
        {
            if (m_onEnd != null)
            {
                m_onEnd();
            }

            Destroy(gameObject);
            // Unity defers Destroy to the end of the frame, so the texture is still released here.
            ReleaseBannerTexture();
        }
        else 
        {
            m_buttomBG.SetActive(false);
            m_topBG.SetActive(false);
            m_mainBGRoot.SetActive(false);
        }
	}

	private void ReleaseBannerTexture()
	{
		if(m_bannerTex == null){
			return;
		}
		Utils.DestroyTexture(ref m_bannerTex);
	}

	/// <summary>
	/// The move dialog is created before hiding, and the state becomes Moving rather than END, so
	/// the hide completion only deactivates the frame.
	/// </summary>
	private void OnPressedMove()
	{
		if(m_state != State.Main){
			return;
		}
		
		CreateMoveDialog();		

		HideHQDialog();

		m_state = State.Moving;
	}

	private void OnPressedRule()
	{
		if(m_state != State.Main){
			return;
		}

		if(m_dieData == null || m_dieData.baseInfo == null){
			return;
		}

		// The Notification prefab is instantiated before the NotificationManager singleton is
		// used; the page address is HOST followed by ruleUrl.
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_dieData.baseInfo.ruleUrl,GameString.GetString("PVN_EV_RULE"));
	}

	private void CreateMoveDialog()
	{
		if(gameObject == null){
			return;
		}

		if(m_dieData == null || m_dieData.teamList == null){
			return;
		}

		// The dialog becomes a child of this object at z -500, in front of the panel.
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Die/DieEventMoveDialog"));
		Transform goTrans = go.transform;
		goTrans.parent = gameObject.transform;
		goTrans.localPosition = Vector3.back * 500f;

		DieEventMoveDialog dialog = go.GetComponent<DieEventMoveDialog>();
		if(dialog == null){
			return;
		}

		// Receives a copy of teamList. A BACK result reopens the frame and returns to Main; MOVE
		// does nothing here.
		dialog.Setup(new List<DieEventTeamData>(m_dieData.teamList),false,m_dieData.state,m_dieData.teamId,m_dieData.baseInfo.ruleUrl2,delegate(DieEventMoveDialog.EndResult endResult){
			switch(endResult){
			case DieEventMoveDialog.EndResult.MOVE:
			{
				break;
			}
			case DieEventMoveDialog.EndResult.BACK:
			{
				ShowHQInfo();
				m_state = State.Main;
				break;
			}
			}
		});
	}

	/// <summary>
	/// The mask clears over m_openSec while the root slides to x 0 over m_inSec; when the slide
	/// ends, ShowHQInfo runs.
	/// </summary>
	private void StartIn()
	{
		m_state = State.In;
		FadeOut(m_openSec);

		iTween.MoveTo(m_moveRoot,iTween.Hash("x",0f,"islocal",true,"time",m_inSec,"easetype",iTween.EaseType.easeOutCubic,"oncompletetarget",gameObject,"oncomplete","ShowHQInfo"));
	}

	private void ShowHQInfo()
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OpenPaper);

		m_buttomBG.SetActive(true);
		m_topBG.SetActive(true);
		m_mainBGRoot.SetActive(true);

		// Resets y to -50 so each opening starts from the same point even after HideHQDialog moved
		// it.
		m_mainBGRootTrans.localPosition = new Vector3(0f,-50f,0f);
						 
		//枠を下に落とす
		iTween.MoveTo(m_buttomBG,iTween.Hash("y",-63.1f,"islocal",true,"time",m_openSec,"easetype",iTween.EaseType.easeOutCubic));
		iTween.MoveTo(m_mainBGRoot,iTween.Hash("y",-222f,"islocal",true,"time",m_openSec,"easetype",iTween.EaseType.easeOutCubic));
		iTween.ScaleTo(m_mainBGRoot,iTween.Hash("y",1f,"isLocal",true,"time",m_openSec,"easetype",iTween.EaseType.easeOutCubic));

		// Main is set at once, before the opening tweens finish, so the buttons respond during the
		// animation.
		m_state = State.Main;
	}

	private void SetSpriteAlpha(exSprite spr,float val)
	{
		if(spr == null){
			return;
		}

		// Keeps the RGB channels and replaces only the alpha.
		spr.color = new Color(spr.color.r,spr.color.g,spr.color.b,val);
	}

	// マスキング表示開始
	private void FadeIn(float time)
	{
		// 暗いマスキング表示
		EL_Singleton<FaderManager>.GetInstance().FadeIn( FaderManager.TYPE.MASKING_MENU, time, new Color( 0.0f, 0.0f, 0.0f, 0.75f ) );
	}

	// マスキング解除
	private void FadeOut( float time)
	{
		//暗いマスキング解除
		EL_Singleton<FaderManager>.GetInstance().FadeOut( FaderManager.TYPE.MASKING_MENU, time, new Color( 0.0f, 0.0f, 0.0f, 0.75f ) );
	}

}
