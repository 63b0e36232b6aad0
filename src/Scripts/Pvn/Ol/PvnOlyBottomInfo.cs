/*
 * Drives the bottom information panel of an event screen: it fills rank, points, reward and team
 * display from a PvnOlyEvData, loads the team logo and character textures by path, and animates
 * the panel in and out with iTween. Initialize must run first, since it records each moving part's
 * resting local transform and builds the button list that every enable or disable pass walks. In
 * and out tweens start parts from offsets and return them to those recorded transforms. m_state,
 * shared by StartIn, StartOut and the medal effects, is Moving while tweens run and is settled by
 * completion callbacks. Tapping the character plays voices and counts taps toward an angry
 * reaction.
 */
using UnityEngine;
using System.Collections.Generic;

public class PvnOlyBottomInfo : MonoBehaviour {
	/// <summary>
	/// Tap weight at which the character switches to the angry voice; each tap adds 1 to 3, so this
	/// takes at least 7 taps.
	/// </summary>
	protected const int GM_TAP_THREASHOLD = 20;

	[SerializeField]
	protected GameObject m_moveRoot;
	[SerializeField]
	protected float m_inSec = 0.5f;

	[SerializeField]
	protected float m_outSec = 0.5f;

	[SerializeField]
	private exSprite	m_rankIcon;
	[SerializeField]
	private exSpriteBorder	m_rankBG;
	[SerializeField]
	protected PvnOlyConsts.TeamNameBorderSetting	m_teamNameBorderSetting;

	[SerializeField]
	protected exSprite	m_rankSuffix;
	[SerializeField]
	protected exSprite	m_rankNoEntry;
	[SerializeField]
	private MeshRenderer	m_teamLogoRenderer;
	[SerializeField]
	protected Renderer	m_charaRenderer;
	[SerializeField]
	protected Renderer	m_charaAlphaRenderer;
	[SerializeField]
	protected GameObject	m_charaAnimRoot;
	[SerializeField]
	protected exSpriteFont	m_order;
	[SerializeField]
	protected GuildEventRankCtrl	m_rankCtrl;
	[SerializeField]
	protected exSpriteFont	m_totalPt;
	[SerializeField]
	protected exSpriteFont	m_nextPt;
	[SerializeField]
	protected exSprite	m_nextRewardIcon;
	[SerializeField]
	protected exSpriteFont	m_nextRewardText;
	[SerializeField]
	protected GameObject	m_nextRewardRoot;
	[SerializeField]
	protected GameObject	m_completeRewardRoot;
	[SerializeField]
	protected SysFontText	m_dateText;
	[SerializeField]
	protected EX2D_Button	m_rankingButton;
	[SerializeField]
	protected EX2D_Button	m_ruleButton;
	[SerializeField]
	protected EX2D_Button	m_missionButton;

	/// <summary>
	/// Kept from SetInfo so tap voices are played for the same team.
	/// </summary>
	protected PvnOlyEvData.TeamInfo	m_teamInfo;
	/// <summary>
	/// Starts at None, the enum default; In and Out are the settled states, while Moving and
	/// MedalGet mark running tweens.
	/// </summary>
	protected State	m_state;
	protected ResizeCamera	m_resizeCamera;
	/// <summary>
	/// Resting local transforms captured once in Initialize; every in animation and both medal
	/// effects return parts to these values.
	/// </summary>
	protected OriginalTrans	m_orgBgTrans;
	protected OriginalTrans	m_orgCharaTrans;
	protected OriginalTrans	m_orgRankingButtonTrans;
	protected OriginalTrans	m_orgRuleButtonTrans;
	protected OriginalTrans	m_orgMissionButtonTrans;
	/// <summary>
	/// Handlers supplied by SetInfo; the press methods do nothing when one is null.
	/// </summary>
	protected System.Action	m_onPressedRankingButton;
	protected System.Action	m_onPressedRuleButton;
	protected System.Action	m_onPressedMissionButton;
	/// <summary>
	/// Child sprites of each button, faded together so the whole button changes alpha as one.
	/// </summary>
	protected exSprite[]	m_rankingButtonSprites;
	protected exSprite[]	m_ruleButtonSprites;
	protected exSprite[]	m_missionButtonSprites;
	protected List<EX2D_Button>	m_buttonList;

	/// <summary>
	/// Accumulated tap weight and the realtime at which taps are accepted again; both change only
	/// in OnPushGM.
	/// </summary>
	protected int	gmTapCount;
	protected float	nextTapEnableTime;

	/// <summary>
	/// Stays true from the start of a tween sequence or medal effect until its completion callback
	/// sets In or Out.
	/// </summary>
	public bool IsMoving
	{
		get { return m_state == State.Moving || m_state == State.MedalGet; }
	}
	public Vector3 GMCenterWorldPos
	{
		get
		{
			// Falls back to the world origin when no character renderer is assigned.
			return (m_charaRenderer != null) ? m_charaRenderer.gameObject.transform.position : Vector3.zero;
		}
	}

	public void	Initialize()
	{
		// Set is called on the struct fields themselves, so the captured values land in the
		// fields; these snapshots must be taken before any tween moves the parts.
		m_orgBgTrans.Set(m_moveRoot.transform);
		m_orgCharaTrans.Set(m_charaAnimRoot.transform);
		m_orgRankingButtonTrans.Set(m_rankingButton.gameObject.transform);
		m_orgRuleButtonTrans.Set(m_ruleButton.gameObject.transform);
		m_orgMissionButtonTrans.Set(m_missionButton.transform);

		m_rankingButtonSprites = m_rankingButton.gameObject.GetComponentsInChildren<exSprite>();
		m_ruleButtonSprites = m_ruleButton.gameObject.GetComponentsInChildren<exSprite>();
		m_missionButtonSprites = m_missionButton.GetComponentsInChildren<exSprite>();

		m_buttonList = new List<EX2D_Button>();
		// Collects every button under this panel, including the three named ones, so enabling and
		// disabling covers them all; buttons stay disabled until an in sequence finishes or
		// SetInfo enables them.
		EX2D_Button[] buttons = GetComponentsInChildren<EX2D_Button>();
		if(buttons != null)
		{
			m_buttonList.AddRange(buttons);
		}

		SetButtonEnableAll(false);
	}

	public virtual	void SetInfo(PvnOlyEvData evData, bool isDefaultOut, System.Action onPressedRanking, System.Action onPressedRule, System.Action onPressedMission)
	{
		// A null event data leaves everything unchanged, including the stored button callbacks.
		if(evData == null)
		{
			return;
		}

		m_teamInfo = evData.teamInfo;

		if(m_rankCtrl != null)
		{
			// 順位表示
			m_rankCtrl.initialize(evData.rank, GuildEventRankCtrl.Align.ALIGN_RIGHT, 0.4f, -1, false);
		}

		if(m_dateText != null)
		{
			// 開催期間表示
			m_dateText.Text = Utils.MakeDateString(evData.nowTime);
		}

		// 個人情報
		SetPersonalInfo(evData);

		// チーム情報
		SetTeamInfo(m_teamInfo);

		// ロゴ画像非表示
		m_teamLogoRenderer.gameObject.SetActive(false);
		// GM画像非表示
		m_charaRenderer.gameObject.SetActive(false);
		m_charaAlphaRenderer.gameObject.SetActive(false);

		// Order matters: the callback reads the logo texture at index 0 and the character texture
		// at index 1.
		string[]	images = new string[]{
			PvnOlyUtils.GetTeamLogoPath(m_teamInfo.logoImg),
			PvnOlyUtils.GetGMPath(m_teamInfo.gmImg)
		};
		// Both renderers stay hidden until their texture arrives; a negative result leaves them
		// hidden, and a shorter array skips whichever texture is missing.
		NetworkRequestManager.GetInstance().requestImagesByPath(images, delegate(int result, Texture2D[] texList){
			if(result < 0)
			{
				return;
			}
			if(texList.Length > 0)
			{
				m_teamLogoRenderer.gameObject.SetActive(true);
				m_teamLogoRenderer.material.mainTexture = texList[0];
			}
			if(texList.Length > 1)
			{
				m_charaRenderer.gameObject.SetActive(true);
				m_charaRenderer.material.mainTexture = texList[1];
				// The alpha renderer reuses the character texture with an additive shader, so
				// fading it in StartMedalGet brightens the character as a flash.
				m_charaAlphaRenderer.material.mainTexture = texList[1];
				m_charaAlphaRenderer.material.shader = Shader.Find("ex2D/Add");
			}
		});

		// コールバック保存
		m_onPressedRankingButton = onPressedRanking;
		m_onPressedRuleButton = onPressedRule;
		m_onPressedMissionButton = onPressedMission;

		// 出現演出開始
		if(isDefaultOut)
		{
			// Snaps straight to the out state: buttons off, character and buttons transparent,
			// background collapsed; StartIn brings the panel back.
			StartOut(true);
		}
		// ボタンを有効に
		else
		{
			// Without the default out the panel is already shown in place, so only the buttons
			// need enabling.
			SetButtonEnableAll(true);
		}
	}

	protected virtual	void SetPersonalInfo(PvnOlyEvData olyInfo)
	{
		PvnOlyEvData.PersonalInfo personalInfo = olyInfo.personalInfo;
		// Without personal info nothing here changes, including the rank suffix and no-entry
		// toggles at the end.
		if(personalInfo == null)
		{
			return;
		}

		if(m_totalPt != null)
		{
			// 本日のP
			m_totalPt.text = personalInfo.dailyPoint.ToString();
		}
		if(m_nextPt != null)
		{
			// 獲得可能報酬までのP
			m_nextPt.text = personalInfo.nextPoint.ToString();
		}

		// 獲得可能報酬報酬
		string iconSpriteName = Utils.GetRewardIconSpriteName(personalInfo.rewardType);
		// An empty sprite name means there is no next reward, which switches from the next reward
		// root to the completed root below.
		bool	isExistRewardIconSprite = string.IsNullOrEmpty(iconSpriteName) == false;
		if(m_nextRewardIcon != null && m_nextRewardText != null)
		{
			if(string.IsNullOrEmpty(iconSpriteName))
			{
				m_nextRewardIcon.gameObject.SetActive(false);
				m_nextRewardText.gameObject.SetActive(false);
			}
			else
			{
				m_nextRewardIcon.gameObject.SetActive(true);
				int idx = m_nextRewardIcon.atlas.GetIndexByName(iconSpriteName);
				m_nextRewardIcon.SetSprite(m_nextRewardIcon.atlas, idx);
				if(!string.IsNullOrEmpty(personalInfo.rewardText))
				{
					// Only the EXP and COSTUP kinds shift the icon, by -0.7 on x and 2.1 on y, and
					// only when reward text is present; the offset is added to the icon's current
					// local position.
					Vector3 _positionOffset = Vector3.zero;
					switch((Consts.REWARD_DISP_TYPE)personalInfo.rewardType)
					{
					case Consts.REWARD_DISP_TYPE.EXP:
						_positionOffset.x = -0.7f;
						_positionOffset.y = 2.1f;
						break;
					case Consts.REWARD_DISP_TYPE.COSTUP:
						_positionOffset.x = -0.7f;
						_positionOffset.y = 2.1f;
						break;
					}
					m_nextRewardIcon.gameObject.transform.localPosition += _positionOffset;
				}
				m_nextRewardText.gameObject.SetActive(true);
				m_nextRewardText.text = personalInfo.rewardText;
			}
		}

		if(m_nextRewardRoot != null)
		{
			m_nextRewardRoot.SetActive(isExistRewardIconSprite);
		}
		if(m_completeRewardRoot != null)
		{
			m_completeRewardRoot.SetActive(!isExistRewardIconSprite);
		}

		// A rank of 0 or less counts as not entered: for example, rank 0 hides the suffix and
		// shows the no-entry sprite.
		bool	isRank = (olyInfo.rank > 0);
		if(m_rankSuffix != null)
		{
			m_rankSuffix.gameObject.SetActive(isRank);
		}
		if(m_rankNoEntry != null)
		{
			m_rankNoEntry.gameObject.SetActive(!isRank);
		}
	}

	private	void SetTeamInfo(PvnOlyEvData.TeamInfo teamInfo)
	{
		// Any order of 3 or lower gets a ranking icon and a bordered name; for example, order 2
		// selects the sprite named icn_ranking_2 and the matching border.
		if(teamInfo.order <= 3)
		{
			if(m_rankIcon != null)
			{
				string	spriteName = "icn_ranking_" + teamInfo.order;
				int idx = m_rankIcon.atlas.GetIndexByName(spriteName);
				m_rankIcon.SetSprite(m_rankIcon.atlas, idx);
				m_rankIcon.Commit();
			}

			PvnOlyUtils.SetupTeamNameBorder(ref m_rankBG, m_teamNameBorderSetting, teamInfo.order);
		}
		else
		{
			m_rankIcon.gameObject.SetActive(false);
			m_rankBG.gameObject.SetActive(false);
		}
	}

	void	OnDestroy()
	{
	}

	/// <summary>
	/// Walks m_buttonList, so Initialize must have run first.
	/// </summary>
	protected void SetButtonEnableAll(bool isEnable)
	{
		for(int i = 0; i < m_buttonList.Count; ++i)
		{
			m_buttonList[i].ButtonEnable = isEnable;
		}
	}
	/// <summary>
	/// Forwards to the handler stored by SetInfo and does nothing when none was given.
	/// </summary>
	protected void OnPressedRankingButton(EX2D_Button button)
	{
		if(m_onPressedRankingButton != null)
		{
			m_onPressedRankingButton();
		}
	}
	protected void OnPressedRuleButton(EX2D_Button button)
	{
		if(m_onPressedRuleButton != null)
		{
			m_onPressedRuleButton();
		}
	}
	protected void OnPressedMissionButton(EX2D_Button button)
	{
		if(m_onPressedMissionButton != null)
		{
			m_onPressedMissionButton();
		}
	}

	protected virtual void OnPushGM(EX2D_Button button)
	{
		// The scale is reset before the tap check, even for an ignored tap, so an interrupted
		// bounce never leaves the character enlarged.
		m_charaAnimRoot.transform.localScale = m_orgCharaTrans.scale;

		// 連打防止（無視）
		if(nextTapEnableTime > Time.realtimeSinceStartup)
		{
			return;
		}

		// Stops the running bounce so a new pair of scale tweens starts from the rest scale.
		iTween.Stop(m_charaAnimRoot);

		string[]	groupNumbers = new string[] {
			PvnOlyConsts.VOICE_KEYS.TAP_01,
			PvnOlyConsts.VOICE_KEYS.TAP_02,
			PvnOlyConsts.VOICE_KEYS.TAP_03,
		};
		// Picks one of the three tap voices; the index also sets the weight, so TAP_01 adds 1,
		// TAP_02 adds 2 and TAP_03 adds 3.
		int		groupNumberIndex = Random.Range(0, groupNumbers.Length);

		// タップ回数に応じてボイスを変更する
		gmTapCount += 1 + groupNumberIndex;
		// For example, a count of 18 plus a TAP_02 pick reaches 20, so the angry voice plays
		// instead, taps are blocked for 2 seconds and the count resets to 0.
		bool	isAngry = (gmTapCount >= GM_TAP_THREASHOLD);
		string	voiceKey = isAngry ? PvnOlyConsts.VOICE_KEYS.ANGRY : groupNumbers[groupNumberIndex];

		// タップボイス再生
		EL_Singleton<SoundManager>.GetInstance().StopVoice(SoundManager.VOICE_PRIORITY.UNKNOWN);
		PvnOlyUtils.PlayGuildMasterVoice(m_teamInfo, voiceKey);

		// 怒り発言の場合はアニメーションを挟んで、次のタップまでの時間を長くする
		if(isAngry)
		{
			// Realtime is used, so the 2 second block holds even when the time scale changes.
			nextTapEnableTime = Time.realtimeSinceStartup + 2f;
		}
		else
		{
			// タップアニメーション
			iTween.ScaleTo(m_charaAnimRoot, iTween.Hash("scale", m_orgCharaTrans.scale + (m_orgCharaTrans.scale*0.05f), "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.easeOutCirc));
			iTween.ScaleTo(m_charaAnimRoot, iTween.Hash("scale", m_orgCharaTrans.scale, "islocal", true, "time", 0.1f, "delay", 0.1f, "easetype", iTween.EaseType.easeInCirc));
		}

		// タップカウントリセット
		if(gmTapCount >= GM_TAP_THREASHOLD)
		{
			gmTapCount = 0;
		}
	}

	// 演出開始
	public void	StartIn(bool isImmediate = false)
	{
		// The immediate path snaps every part into place and calls OnEndIn itself, because the
		// zero-time button branch attaches no completion callback.
		if(isImmediate)
		{
			StartBgIn(0, 0);
			StartCharaIn(0, 0);
			StartButtonInAnim(m_missionButton, m_missionButtonSprites, m_orgMissionButtonTrans, "SetMissionButtonAlpha", 0f, 0);
			StartButtonInAnim(m_rankingButton, m_rankingButtonSprites, m_orgRankingButtonTrans, "SetRankingButtonAlpha", 0f, 0);
			StartButtonInAnim(m_ruleButton, m_ruleButtonSprites, m_orgRuleButtonTrans, "SetRuleButtonAlpha", 0f, 0, true);

			OnEndIn();
		}
		else
		{
			// Skipped when already In; a call during Moving restarts the sequence from the offset
			// positions.
			if(m_state != State.In)
			{
				// With m_inSec 0.5: the background runs 0 to 0.15 s and the character 0.15 to 0.35
				// s. The mission, ranking and rule buttons each run 0.15 s, starting at 0.25, 0.35
				// and 0.45 s. Only the rule button's tween, ending at 0.6 s, calls OnEndIn.
				StartBgIn(m_inSec*0.3f, 0);
				StartCharaIn(m_inSec*0.4f, m_inSec*0.3f);
				StartButtonInAnim(m_missionButton, m_missionButtonSprites, m_orgMissionButtonTrans, "SetMissionButtonAlpha", m_inSec * 0.3f, m_inSec * 0.5f);
				StartButtonInAnim(m_rankingButton, m_rankingButtonSprites, m_orgRankingButtonTrans, "SetRankingButtonAlpha", m_inSec * 0.3f, m_inSec * 0.7f);
				StartButtonInAnim(m_ruleButton, m_ruleButtonSprites, m_orgRuleButtonTrans, "SetRuleButtonAlpha", m_inSec * 0.3f, m_inSec * 0.9f, true);

				m_state = State.Moving;
			}
		}
	}
	protected void	OnEndIn()
	{
		SetButtonEnableAll(true);
		m_state = State.In;
	}
	/// <summary>
	/// Moves and scales the background back to its recorded rest transform; unlike the other
	/// helpers it always goes through iTween, even with zero time.
	/// </summary>
	protected void	StartBgIn(float sec, float delay = 0)
	{
		iTween.MoveTo(m_moveRoot, iTween.Hash("position", m_orgBgTrans.pos, "islocal", true, "time", sec, "delay", delay, "easetype", iTween.EaseType.easeOutCubic));
		iTween.ScaleTo(m_moveRoot, iTween.Hash("scale", m_orgBgTrans.scale, "isLocal", true, "time", sec, "delay", delay, "easetype", iTween.EaseType.easeOutCubic));
	}
	protected void	StartCharaIn(float sec, float delay = 0)
	{
		if(sec <= 0f)
		{
			m_charaAnimRoot.gameObject.transform.localPosition = m_orgCharaTrans.pos;
			m_charaAnimRoot.gameObject.transform.localScale = m_orgCharaTrans.scale;
			SetCharaAlpha(1f);
		}
		else
		{
			// Starts 32 units left of rest and slides right while fading from transparent to
			// opaque.
			m_charaAnimRoot.gameObject.transform.localPosition = new Vector3(m_orgCharaTrans.pos.x - 32f, m_orgCharaTrans.pos.y, m_orgCharaTrans.pos.z);
			iTween.MoveTo(m_charaAnimRoot, iTween.Hash("x", m_orgCharaTrans.pos.x, "islocal", true, "time", sec, "delay", delay, "easetype", iTween.EaseType.easeOutCubic));
			
			SetCharaAlpha(0f);
			// iTween calls SetCharaAlpha by name on this object on each update, so renaming that
			// method breaks the fade.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", sec, "delay", delay, "onupdate", "SetCharaAlpha", "onupdatetarget", gameObject, "easetype", iTween.EaseType.easeOutCubic));
		}
	}
	/// <summary>
	/// Buttons start 24 units right of rest and slide left while their sprites fade in.
	/// _updateMethod names the alpha setter that iTween invokes, and withCallback attaches OnEndIn
	/// to the move tween's completion.
	/// </summary>
	protected	void	StartButtonInAnim(EX2D_Button target, exSprite[] targetSprites, OriginalTrans targetOrgTrans, string _updateMethod, float sec, float delay = 0, bool withCallback = false)
	{
		if(sec <= 0f)
		{
			target.transform.localPosition = targetOrgTrans.pos;
			target.transform.localScale = targetOrgTrans.scale;
			SetSpritesAlpha(targetSprites, 1f);
		}
		else
		{
			target.transform.localPosition = new Vector3(targetOrgTrans.pos.x + 24f, targetOrgTrans.pos.y, targetOrgTrans.pos.z);
			if(withCallback)
			{
				iTween.MoveTo(target.gameObject, iTween.Hash("x", targetOrgTrans.pos.x, "islocal", true, "time", sec, "delay", delay, "oncomplete", "OnEndIn", "oncompletetarget", gameObject, "easetype", iTween.EaseType.easeOutCubic));
			}
			else
			{
				iTween.MoveTo(target.gameObject, iTween.Hash("x", targetOrgTrans.pos.x, "islocal", true, "time", sec, "delay", delay, "easetype", iTween.EaseType.easeOutCubic));
			}
			
			SetSpritesAlpha(targetSprites, 0f);
			iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", sec, "delay", delay, "onupdate", _updateMethod, "onupdatetarget", gameObject, "easetype", iTween.EaseType.easeOutCubic));
		}
	}

	// 演出終了
	public void	StartOut(bool isImmediate = false)
	{
		// Buttons are disabled before any animation so nothing can be pressed while the panel
		// leaves.
		SetButtonEnableAll(false);

		if(isImmediate)
		{
			StartCharaOut(0, 0);
			StartButtonOutAnim(m_rankingButtonSprites, "SetRankingButtonAlpha", 0f, 0);
			StartButtonOutAnim(m_ruleButtonSprites, "SetRuleButtonAlpha", 0f, 0);
			StartButtonOutAnim(m_missionButtonSprites, "SetMissionButtonAlpha", 0f, 0);
			StartBgOut(0, 0);

			OnEndOut();
		}
		else
		{
			// With m_outSec 0.5 the character and buttons fade over 0.2 s from the start, and the
			// background collapses from 0.15 to 0.35 s. The background tween's completion calls
			// OnEndOut, so the state stays Moving until then.
			if(m_state != State.Out)
			{
				StartCharaOut(m_outSec*0.4f, 0);
				StartButtonOutAnim(m_missionButtonSprites, "SetMissionButtonAlpha", m_outSec * 0.4f, 0);
				StartButtonOutAnim(m_rankingButtonSprites, "SetRankingButtonAlpha", m_outSec * 0.4f, 0);
				StartButtonOutAnim(m_ruleButtonSprites, "SetRuleButtonAlpha", m_outSec * 0.4f, 0);
				StartBgOut(m_outSec*0.4f, m_outSec*0.3f);

				m_state = State.Moving;
			}
		}
	}

	protected	void	OnEndOut()
	{
		m_state = State.Out;
	}
	protected	void	StartBgOut(float sec, float delay = 0.0f)
	{
		// Collapses only the vertical scale to 0 and leaves position unchanged; StartBgIn restores
		// both.
		Vector3	scale = new Vector3(1f, 0f, 1f);

		if(sec <= 0f)
		{
			m_moveRoot.transform.localScale = scale;
		}
		else
		{
			iTween.ScaleTo(m_moveRoot, iTween.Hash("scale", scale, "isLocal", true, "time", sec, "delay", delay, "easetype", iTween.EaseType.linear, "oncomplete", "OnEndOut", "oncompletetarget", gameObject));
		}
	}
	protected	void	StartCharaOut(float sec, float delay = 0f)
	{
		if(sec <= 0f)
		{
			SetCharaAlpha(0f);
		}
		else
		{
			iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", sec, "delay", delay, "onupdate", "SetCharaAlpha", "onupdatetarget", gameObject, "easetype", iTween.EaseType.easeOutCubic));
		}
	}
	protected	void	StartButtonOutAnim(exSprite[] targetSprites, string _updateMethod, float sec, float delay = 0)
	{
		if(sec <= 0f)
		{
			SetSpritesAlpha(targetSprites, 0f);
		}
		else
		{
			iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", sec, "delay", delay, "onupdate", _updateMethod, "onupdatetarget", gameObject, "easetype", iTween.EaseType.easeOutCubic));
		}
	}

	protected	void	SetCharaAlpha(float val)
	{
		// Renderer.material gives this renderer its own material instance, so only this character
		// fades; only the alpha component is replaced.
		Material mat = m_charaRenderer.material;
		if(mat != null)
		{
			mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, val);
		}
	}

	protected	void	SetCharaBrightAlpha(float val)
	{
		// Fades the additive overlay through its exSprite; SetSpriteAlpha ignores a missing
		// component.
		exSprite	spr = m_charaAlphaRenderer.gameObject.GetComponent<exSprite>();
		SetSpriteAlpha(spr, val);
	}

	protected	void	SetRankingButtonAlpha(float val)
	{
		for(int i = 0; i < m_rankingButtonSprites.Length; ++i)
		{
			SetSpriteAlpha(m_rankingButtonSprites[i], val);
		}
	}
	protected	void	SetRuleButtonAlpha(float val)
	{
		for(int i = 0; i < m_ruleButtonSprites.Length; ++i)
		{
			SetSpriteAlpha(m_ruleButtonSprites[i], val);
		}
	}
	protected	void	SetMissionButtonAlpha(float val)
	{
		SetSpritesAlpha(m_missionButtonSprites, val);
	}

	/// <summary>
	/// A null array is skipped; the snap paths and the mission setter go through here.
	/// </summary>
	protected	void	SetSpritesAlpha(exSprite[] _spriteArray, float _ratio)
	{
		if(_spriteArray == null)
		{
			return;
		}
		for(int i = 0; i < _spriteArray.Length; ++i)
		{
			SetSpriteAlpha(_spriteArray[i], _ratio);
		}
	}

	protected	void	SetSpriteAlpha(exSprite spr, float val)
	{
		if(spr == null)
		{
			return;
		}
		// Keeps the RGB channels and replaces only alpha.
		spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, val);
	}

	/// <summary>
	/// Flashes the additive overlay: alpha rises over 0.2 s, and a second tween starting at 0.1 s
	/// takes it back to 0 by 0.3 s and calls OnEndMedalGet. The overlay stays active at alpha 0
	/// afterwards.
	/// </summary>
	public	void	StartMedalGet()
	{
		if(m_charaRenderer == null)
		{
			return;
		}

		m_charaAnimRoot.transform.localScale = m_orgCharaTrans.scale;

		SetCharaBrightAlpha(0f);
		m_charaAlphaRenderer.gameObject.SetActive(true);
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.2f, "delay", 0f, "onupdate", "SetCharaBrightAlpha", "onupdatetarget", gameObject, "easetype", iTween.EaseType.easeOutSine));
		iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.2f, "delay", 0.1f, "onupdate", "SetCharaBrightAlpha", "onupdatetarget", gameObject, "oncomplete", "OnEndMedalGet", "oncompletetarget", gameObject, "easetype", iTween.EaseType.easeInSine));
		m_state = State.MedalGet;
	}

	public	void	StartMedalGet_Scale()
	{
		if(m_charaRenderer == null)
		{
			return;
		}

		m_charaAnimRoot.transform.localScale = m_orgCharaTrans.scale;

		// Snaps the panel fully in first, which enables the buttons and sets In before the state
		// becomes MedalGet.
		StartIn(true);

		Vector3	scale = m_orgCharaTrans.scale;
		float	s = 0.25f;				// 拡大1
		float	reA = 0.3f;				// 拡大2
		float	reR = 0.15f;			// 縮小
		float	startA = 0f;			// 1の開始オフセット
		float	startR = 0.12f;			// 縮小の開始オフセット

		// Timeline: the first tween stretches to 1.4 by 1.3 over 0 to 0.25 s, and the second
		// narrows x back over 0.12 to 0.42 s. The last starts at startB, 0.42 s, restores the rest
		// scale by 0.57 s and calls OnEndMedalGet.
		float	startB = startR + reA;	// 2の開始オフセット

		iTween.Stop(m_charaAnimRoot);
		iTween.ScaleTo(m_charaAnimRoot, iTween.Hash("scale", new Vector3(scale.x*1.4f, scale.y*1.3f, scale.z), "isLocal", true, "time", s, "delay", startA, "easetype", iTween.EaseType.easeOutCirc));
		iTween.ScaleTo(m_charaAnimRoot, iTween.Hash("scale", new Vector3(scale.x, scale.y*1.3f, scale.z), "isLocal", true, "time", reA, "delay", startR, "easetype", iTween.EaseType.easeOutCirc));
		iTween.ScaleTo(m_charaAnimRoot, iTween.Hash("scale", new Vector3(scale.x, scale.y, scale.z), "isLocal", true, "time", reR, "delay", startB, "easetype", iTween.EaseType.easeInCirc, "oncomplete", "OnEndMedalGet", "oncompletetarget", gameObject));
		m_state = State.MedalGet;
	}

	/// <summary>
	/// Both medal effects end here; returning to In clears IsMoving.
	/// </summary>
	public	void	OnEndMedalGet()
	{
		m_state = State.In;
	}

	public	enum State
	{
		None,
		In,
		Moving,
		Out,
		MedalGet
	}

	/// <summary>
	/// Snapshot of a transform's local position and scale, read by the animations as the rest pose.
	/// </summary>
	protected	struct	OriginalTrans
	{
		public Vector3	pos;
		public Vector3	scale;

		public void	Set(Transform trans)
		{
			pos = trans.localPosition;
			scale = trans.localScale;
		}
	}

}
