/*
 * Drives a vote-event screen: SetupAsync reads the vote data from the GameManager, fills the
 * commentator text and event point count, builds a scrollable ranking list, and then
 * MakeImgRequest downloads the point icon, tab and commentator images by path. Downloaded textures
 * go into a path-keyed cache that SetTextures reads back and OnDestroy destroys. When the download
 * succeeds, the state becomes FIRST_EFFECT, which hides the UI and starts the effect manager, or
 * NORMAL, which may open an accept dialog. The setup callback runs when the image path ends, and
 * not at all if the vote data is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VoteEntryList : MonoBehaviour
{
	[SerializeField]
	private GameObject m_itemRoot;

	[SerializeField]
	private GameObject m_title;

	[SerializeField]
	private MeshRenderer m_msTabRenderer;

	[SerializeField]
	private MeshRenderer m_mrTabRenderer;

	[SerializeField]
	private exSprite m_rankingTab_L;

	[SerializeField]
	private exSprite m_rankingTab_R;

	[SerializeField]
	private exSprite m_ticketImg;

	[SerializeField]
	private exSpriteFont m_ticketCount;

	[SerializeField]
	private exSpriteFont m_ticketCountSuffix;

	[SerializeField]
	private exSprite m_commentator;

	[SerializeField]
	private SysFontText m_mcText;

	[SerializeField]
	private GameObject m_mcRoot;

	[SerializeField]
	private GameObject m_buttonBack;

	[SerializeField]
	private GameObject m_ruleButton;

	[SerializeField]
	private GameObject m_window;

	[SerializeField]
	private KonyEventVoteEffectManager m_voteEffectManager;

	/// <summary>
	/// Vote data taken from the GameManager in SetupAsync; the back button, list and texture
	/// methods read it, so SetupAsync must run first.
	/// </summary>
	private VoteEvData m_voteEvData;

	/// <summary>
	/// The list entry whose rankingId is not 1.
	/// </summary>
	private VoteEvData.VoteInfo m_mrVoteInfo;

	/// <summary>
	/// The entry whose rankingId is 1; it is the list shown first when present.
	/// </summary>
	private VoteEvData.VoteInfo m_msVoteInfo;

	private TouchCollision m_touchCollision;

	private VoteInfoListManager m_voteInfoListManager;

	private KonyEventVoteInfoListManager m_konyEvVoteInfoListMgr;

	/// <summary>
	/// Chosen in SetupAsync by contest id; OnBackButton calls it without a null check.
	/// </summary>
	private Action<EX2D_Button> CallBack_PressedBackButton;

	private Action CallBack_OnEndDownload;

	private UnityEngine.Object m_bundleRes;

	/// <summary>
	/// Keyed by the image path from VoteUtils, so the download step and SetTextures must build keys
	/// with the same helper.
	/// </summary>
	private Dictionary<string, Texture2D> m_textureCache = new Dictionary<string, Texture2D>();

	private VoteEntryList.STATE m_state;

	public KonyEventVoteInfoListManager konyEvVoteInfoListMgr
	{
		get
		{
			return this.m_konyEvVoteInfoListMgr;
		}
	}

	public GameObject VoteResultObj { get; private set; }

	public GameObject VoteResultEffect { get; private set; }

	public UnityEngine.Object BundleRes
	{
		get
		{
			return this.m_bundleRes;
		}
		set
		{
			this.m_bundleRes = value;
		}
	}

	/// <summary>
	/// Uses Dictionary.Add, so an existing key throws; the download path writes through the indexer
	/// and overwrites instead.
	/// </summary>
	public void SetTexCache(string key, Texture2D tex)
	{
		this.m_textureCache.Add(key, tex);
	}

	public Texture2D GetTexFromCache(string key)
	{
		if (!this.m_textureCache.ContainsKey(key))
		{
			return null;
		}
		return this.m_textureCache[key];
	}

	/// <summary>
	/// True only when the key exists and its texture is not null.
	/// </summary>
	public bool IsContainCacheDir(string key)
	{
		bool flag = false;
		bool flag2 = false;
		if (this.m_textureCache.ContainsKey(key))
		{
			flag = true;
			if (this.m_textureCache[key] != null)
			{
				flag2 = true;
			}
		}
		return flag && flag2;
	}

	public void SetupAsync(Action onEndSetUp)
	{
		// With no vote data this returns before storing onEndSetUp, so that callback never fires.
		this.m_voteEvData = EL_Singleton<GameManager>.GetInstance().VoteEvData;
		if (this.m_voteEvData == null)
		{
			return;
		}
		this.CallBack_OnEndDownload = onEndSetUp;
		// Contest id 2 also plays the contest's own BGM and uses the back handler that leaves to
		// an area or world scene.
		if (this.m_voteEvData.contestInfo.id == 2)
		{
			this.CallBack_PressedBackButton = new Action<EX2D_Button>(this.OnBackButtonNotExistPortal);
			EL_Singleton<SoundManager>.GetInstance().PlayBgm((SoundManager.BGM)this.m_voteEvData.contestInfo.bgmId, 0f, null, 0, false);
		}
		else
		{
			this.CallBack_PressedBackButton = new Action<EX2D_Button>(this.OnBackButtonExistPortal);
		}
		if (this.m_ticketCountSuffix != null)
		{
			this.m_ticketCountSuffix.text = this.m_voteEvData.eventPointUnit;
		}
		if (this.m_mcText != null && !string.IsNullOrEmpty(this.m_voteEvData.contestInfo.mcComment))
		{
			this.m_mcText.Text = Utils.ReplaceReturnCodeToLocal(this.m_voteEvData.contestInfo.mcComment);
			this.AdjustMcTextSize();
		}
		this.UpdateCurrentEvPoint();
		// rankingId 1 goes to the ms slot and every other id to the mr slot, so a later entry of
		// the same kind overwrites an earlier one. Each pass rebuilds the list with the ms entry
		// if one is set, else the mr entry, and marks the ms tab as selected.
		using (List<VoteEvData.VoteInfo>.Enumerator enumerator = this.m_voteEvData.voteInfoList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				VoteEvData.VoteInfo current = enumerator.Current;
				if (current.rankingId == 1)
				{
					this.m_msVoteInfo = current;
				}
				else
				{
					this.m_mrVoteInfo = current;
				}
				VoteEvData.VoteInfo voteInfo = (this.m_msVoteInfo == null) ? this.m_mrVoteInfo : this.m_msVoteInfo;
				this.SetRankingList(voteInfo);
				if (this.m_msTabRenderer != null)
				{
					this.m_msTabRenderer.material.color = Color.white;
				}
				if (this.m_mrTabRenderer != null)
				{
					this.m_mrTabRenderer.material.color = Color.gray;
				}
			}
		}
		this.MakeImgRequest();
		if (this.m_title != null)
		{
			// Moves the title by screen type: 3 units down on the fit_u43 type, 28 up on 16:9,
			// unchanged otherwise.
			if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_fit_u43)
			{
				this.m_title.transform.Translate(Vector3.up * -3f);
			}
			else if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9)
			{
				this.m_title.transform.Translate(Vector3.up * 28f);
			}
		}
	}

	/// <summary>
	/// Collects the image paths to download; with none, the end callback runs right away and the
	/// state stays NONE.
	/// </summary>
	private void MakeImgRequest()
	{
		VoteEvData voteEvData = null;
		if (this.m_voteEvData != null)
		{
			voteEvData = this.m_voteEvData;
		}
		else
		{
			voteEvData = EL_Singleton<GameManager>.GetInstance().VoteEvData;
		}
		if (voteEvData == null)
		{
			return;
		}
		List<string> list = new List<string>();
		if (!string.IsNullOrEmpty(voteEvData.eventPointIconImg))
		{
			list.Add(VoteUtils.GetTicketImgPath(voteEvData.eventPointIconImg));
		}
		using (List<VoteEvData.VoteInfo>.Enumerator enumerator = voteEvData.voteInfoList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				VoteEvData.VoteInfo current = enumerator.Current;
				if (!string.IsNullOrEmpty(current.titleBtnImg))
				{
					list.Add(VoteUtils.GetImgPath(current.titleBtnImg));
				}
			}
		}
		if (this.m_commentator != null && !string.IsNullOrEmpty(voteEvData.contestInfo.mcImg))
		{
			list.Add(VoteUtils.GetImgPath(voteEvData.contestInfo.mcImg));
		}
		if (list.Count <= 0)
		{
			if (this.CallBack_OnEndDownload != null)
			{
				this.CallBack_OnEndDownload();
			}
			return;
		}
		// The response arrays line up by index with the requested paths. A negative result or a
		// count mismatch still runs the end callback, but no texture is cached and the state is
		// not changed.
		NetworkRequestManager.GetInstance().requestImagesByPath(list.ToArray(), delegate(int result, Texture2D[] texList)
		{
			if (result < 0)
			{
				if (this.CallBack_OnEndDownload != null)
				{
					this.CallBack_OnEndDownload();
				}
				return;
			}
			if (list.Count != texList.Length)
			{
				if (this.CallBack_OnEndDownload != null)
				{
					this.CallBack_OnEndDownload();
				}
				return;
			}
			for (int i = 0; i < list.Count; i++)
			{
				this.m_textureCache[list[i]] = texList[i];
			}
			this.SetTextures();
			if (this.m_voteEvData.firstViewFlg)
			{
				this.ChangeState(VoteEntryList.STATE.FIRST_EFFECT);
				if (this.m_voteEffectManager != null)
				{
					this.m_voteEffectManager.Setup();
				}
			}
			else
			{
				this.ChangeState(VoteEntryList.STATE.NORMAL);
				this.SetAcceptItemDialog();
			}
			// The first-view effect runs with the whole screen hidden; the effect manager is
			// expected to show it again.
			if (this.m_state == VoteEntryList.STATE.FIRST_EFFECT)
			{
				this.SetAllObjectsActive(false);
				this.m_voteEffectManager.StartFirstAction();
			}
			if (this.CallBack_OnEndDownload != null)
			{
				this.CallBack_OnEndDownload();
			}
		}, 1, false);
	}

	/// <summary>
	/// Applies each cached texture only when the source name is non-empty and its path was cached;
	/// the tab and commentator sprites are activated only then.
	/// </summary>
	private void SetTextures()
	{
		if (this.m_ticketImg != null)
		{
			string eventPointIconImg = this.m_voteEvData.eventPointIconImg;
			string imgPath = VoteUtils.GetTicketImgPath(eventPointIconImg);
			if (!string.IsNullOrEmpty(eventPointIconImg) && this.m_textureCache.ContainsKey(imgPath))
			{
				this.m_ticketImg.GetComponent<Renderer>().material.mainTexture = this.m_textureCache[imgPath];
			}
		}
		if (this.m_rankingTab_L != null)
		{
			// Expects at least one vote entry when the left tab is assigned.
			string titleBtnImg = this.m_voteEvData.voteInfoList[0].titleBtnImg;
			string imgPath2 = VoteUtils.GetImgPath(titleBtnImg);
			if (!string.IsNullOrEmpty(titleBtnImg) && this.m_textureCache.ContainsKey(imgPath2))
			{
				this.m_rankingTab_L.GetComponent<Renderer>().material.mainTexture = this.m_textureCache[imgPath2];
				this.m_rankingTab_L.gameObject.SetActive(true);
			}
		}
		if (this.m_voteEvData.voteInfoList.Count > 1 && this.m_rankingTab_R != null)
		{
			string titleBtnImg2 = this.m_voteEvData.voteInfoList[1].titleBtnImg;
			string imgPath3 = VoteUtils.GetImgPath(titleBtnImg2);
			if (!string.IsNullOrEmpty(titleBtnImg2) && this.m_textureCache.ContainsKey(imgPath3))
			{
				this.m_rankingTab_R.GetComponent<Renderer>().material.mainTexture = this.m_textureCache[imgPath3];
				this.m_rankingTab_R.gameObject.SetActive(true);
			}
		}
		if (this.m_commentator != null)
		{
			string mcImg = this.m_voteEvData.contestInfo.mcImg;
			string imgPath4 = VoteUtils.GetImgPath(mcImg);
			if (!string.IsNullOrEmpty(mcImg) && this.m_textureCache.ContainsKey(imgPath4))
			{
				this.m_commentator.GetComponent<Renderer>().material.mainTexture = this.m_textureCache[imgPath4];
				this.m_commentator.gameObject.SetActive(true);
				// The commentator text's parent is shown together with the commentator sprite.
				this.m_mcText.transform.parent.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Sizes the font from the first line's length, capped at 32: 20 or fewer characters give 16.
	/// Longer lines add one, then use 10 + (int)(6 × (1 − (n − 20) / 12)). For 26 characters: 27 →
	/// 7/12 ≈ 0.583 → 6 × 0.417 ≈ 2.5 → 2 → size 12. At the cap: 33 → about −0.5 → 0 → size 10.
	/// </summary>
	private void AdjustMcTextSize()
	{
		if (this.m_mcText == null)
		{
			return;
		}
		int num = this.m_mcText.Text.IndexOf("\n");
		if (num < 0)
		{
			num = this.m_mcText.Text.Length;
		}
		num = Mathf.Min(num, 32);
		if (num <= 20)
		{
			this.m_mcText.FontSize = 16;
			this.m_mcText.UpdateText();
			return;
		}
		num++;
		float num2 = (float)(num - 20) / 12f;
		this.m_mcText.FontSize = 10 + (int)(6f * (1f - num2));
		this.m_mcText.UpdateText();
	}

	private void ChangeState(VoteEntryList.STATE state)
	{
		this.m_state = state;
	}

	/// <summary>
	/// The touch collision and each list manager are created once and reused. Later calls only run
	/// Setup and load the new entry before reopening the list.
	/// </summary>
	private void SetRankingList(VoteEvData.VoteInfo vInfo)
	{
		if (this.m_touchCollision == null)
		{
			this.m_touchCollision = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/Vote/VoteCollisionList"))).GetComponent<TouchCollision>();
			this.m_touchCollision.transform.parent = this.m_itemRoot.transform;
			this.m_touchCollision.transform.localPosition = new Vector3(0f, 0f, -1f);
		}
		// Contest id 2 uses the other list manager, placed 80 units lower and fed scroll events
		// instead of swipes.
		if (this.m_voteEvData.contestInfo.id == 2)
		{
			if (this.m_konyEvVoteInfoListMgr == null)
			{
				this.m_konyEvVoteInfoListMgr = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/Kony/KonyEventVoteInfoListManager"))).GetComponent<KonyEventVoteInfoListManager>();
				this.m_konyEvVoteInfoListMgr.transform.SetParent(this.m_touchCollision.transform, false);
				this.m_konyEvVoteInfoListMgr.transform.localPosition = new Vector3(0f, -80f, 0f);
				this.m_konyEvVoteInfoListMgr.Initialize();
			}
			this.m_konyEvVoteInfoListMgr.Setup();
			this.m_konyEvVoteInfoListMgr.SetVoteInfoData(vInfo, this.m_voteEvData.contestInfo.id);
			this.m_konyEvVoteInfoListMgr.OpenList(0.3f);
			this.m_touchCollision.Initialize(this.m_konyEvVoteInfoListMgr.gameObject, "OnTouch", "OnScroll", 16f);
		}
		else
		{
			if (this.m_voteInfoListManager == null)
			{
				this.m_voteInfoListManager = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/Vote/VoteInfoListManager"))).GetComponent<VoteInfoListManager>();
				this.m_voteInfoListManager.transform.SetParent(this.m_touchCollision.transform, false);
				this.m_voteInfoListManager.Initialize();
			}
			this.m_voteInfoListManager.Setup();
			this.m_voteInfoListManager.SetVoteInfoData(vInfo, this.m_voteEvData.contestInfo.id);
			this.m_voteInfoListManager.OpenList(0.3f);
			this.m_touchCollision.Initialize(this.m_voteInfoListManager.gameObject, "OnTouch", "OnSwipe", 16f);
		}
	}

	private void OnDestroy()
	{
		// The cache owns its textures, including any given through SetTexCache, and destroys them
		// with this component.
		if (this.m_textureCache != null && this.m_textureCache.Count > 0)
		{
			List<Texture2D> list = new List<Texture2D>(this.m_textureCache.Values);
			Utils.DestroyTexture(ref list);
			this.m_textureCache.Clear();
		}
	}

	public void ShowVoteEntryList()
	{
	}

	private void OnPressedMsTab(EX2D_Button btn)
	{
		this.SetRankingList(this.m_msVoteInfo);
		this.m_msTabRenderer.material.color = Color.white;
		this.m_mrTabRenderer.material.color = Color.gray;
	}

	private void OnPressedMrTab(EX2D_Button btn)
	{
		this.SetRankingList(this.m_mrVoteInfo);
		this.m_msTabRenderer.material.color = Color.gray;
		this.m_mrTabRenderer.material.color = Color.white;
	}

	/// <summary>
	/// Forwards to the handler SetupAsync picked.
	/// </summary>
	private void OnBackButton(EX2D_Button button)
	{
		this.CallBack_PressedBackButton(button);
	}

	private void OnBackButtonExistPortal(EX2D_Button button)
	{
		EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(delegate
		{
			EL_Singleton<VoteManager>.GetInstance().GetLatestContestInfo();
		});
	}

	private void OnBackButtonNotExistPortal(EX2D_Button button)
	{
		// With no current area the game returns to the world scene; otherwise it re-enters the
		// current event quest area.
		if (this.m_voteEvData.contestInfo.id == 2)
		{
			AreaData currentAreaData = EL_Singleton<GameManager>.GetInstance().GetCurrentAreaData();
			if (currentAreaData == null)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
				return;
			}
			EL_Singleton<GameManager>.GetInstance().SetNextAreaData(currentAreaData);
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.EVENT_QUEST_AREA);
		}
	}

	private void OnPressedRule(EX2D_Button button)
	{
		// The notification prefab is instantiated before the manager is used to open the rule
		// page, whose address is HOST plus the contest's relative URL.
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + EL_Singleton<GameManager>.GetInstance().VoteEvData.contestInfo.rewardAndRuleUrl, GameString.GetString("PVN_EV_RULE"), true);
	}

	/// <summary>
	/// Reads the point count from the GameManager's current vote data rather than the cached field,
	/// so later calls show updated values.
	/// </summary>
	public void UpdateCurrentEvPoint()
	{
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		if (instance == null)
		{
			return;
		}
		if (this.m_ticketCount != null)
		{
			this.m_ticketCount.text = instance.VoteEvData.eventPoint.ToString();
		}
	}

	/// <summary>
	/// Only the title is null-checked; the other roots must be assigned before this is called.
	/// </summary>
	public void SetAllObjectsActive(bool isActive)
	{
		this.m_itemRoot.SetActive(isActive);
		if (this.m_title != null)
		{
			this.m_title.SetActive(isActive);
		}
		this.m_mcRoot.SetActive(isActive);
		this.m_buttonBack.SetActive(isActive);
		this.m_ruleButton.SetActive(isActive);
		this.m_window.SetActive(isActive);
	}

	public void SetAcceptItemDialog()
	{
		// Only contest status 2 opens the accept dialog, parented here at local z −100.
		if (this.m_voteEvData.contestStatus == 2)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/Vote/VoteDialog")) as GameObject;
			VoteDialog component = gameObject.GetComponent<VoteDialog>();
			Transform transform = gameObject.transform;
			transform.parent = base.gameObject.transform;
			transform.localPosition = Vector3.back * 100f;
			component.InitializeAcceptDialog(this.m_voteEvData, null);
		}
	}

	/// <summary>
	/// NONE holds until a successful image download picks NORMAL or FIRST_EFFECT.
	/// </summary>
	public enum STATE
	{
		NONE,
		NORMAL,
		FIRST_EFFECT
	}
}
