/*
 * Runs the gacha screens. It swaps the menu, draw-animation and result prefabs under its own
 * object, confirms and sends draw requests, and keeps the returned cards and their downloaded
 * textures for the result screens to read. A single state field serializes the work: Play,
 * PlayFromJournalOrLoginBonus, PurchaseProsess, ChangeScene and the preview methods only start
 * from NONE, and OnPlayComplete returns to NONE and fires the caller's one-shot completion
 * delegate. Scene changes are recorded in state and next_scene, and Update carries them out on a
 * later frame through ChangeScene_Impl. A draw runs from Play to a confirmation dialog, then
 * PlayExec, the server reply in OnGachaExeComplete, the image download, and finally
 * OnImagesByPathComplete and OnPlayComplete; journal, login-bonus and paid grab-bag draws join the
 * same chain at the request step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaManager : EL_Singleton<GachaManager>
{
	/// <summary>
	/// Target read by ChangeScene_Impl. NONE has no case of its own and falls into the menu branch
	/// through the default label.
	/// </summary>
	public enum SCENE
	{
		NONE,
		MENU,
		EVENT,
		RESULT,
		JOURNAL,
		LOGINBONUS
	}

	/// <summary>
	/// Only NONE accepts new work. PLAY covers a draw from request to completion, the two
	/// CHANGE_SCENE values cover a fade-out and the pending swap, and the two GACHA_FROM values
	/// defer a journal or login-bonus draw to the next Update.
	/// </summary>
	public enum STATE
	{
		NONE,
		PLAY,
		CHANGE_SCENE_FADE_OUT,
		CHANGE_SCENE_EXEC,
		GACHA_PREVIEW_STATUS,
		GACHA_FROM_JOURNAL,
		GACHA_FROM_LOGINBONUS
	}

	/// <summary>
	/// Offset inside each card's pair of result textures. MAX equals the pair size of 2, which
	/// GetResultTexture uses as its stride.
	/// </summary>
	public enum IMG_KIND
	{
		MIDDLE,
		BIG,
		MAX
	}

	/// <summary>
	/// Receives 1 only after results and textures are ready, and 0 for cancels, refusals and
	/// handled errors.
	/// </summary>
	public delegate void OnPlayCompleteDelegate(int result);

	/// <summary>
	/// The literals -1, -3 and -4 tested in OnGachaExeComplete carry the same values as these
	/// constants.
	/// </summary>
	private const int ERROR_NO_COST = -1;

	private const int ERROR_NO_EVENT = -3;

	private const int ERROR_NO_UPADATED = -4;

	/// <summary>
	/// Same values as the literals 2000 and 300 that place the new gacha menu in ChangeScene_Impl.
	/// </summary>
	private const float DEFAULT_GACHA_CONTIAINER_POS_Y = 2000f;

	private const float GACHA_CONTIAINER_POS_Y_ADJUST = 300f;

	/// <summary>
	/// Local position of the background, 100 along z, while scene prefabs sit at Vector3.back.
	/// </summary>
	private static readonly Vector3 m_bgPos = new Vector3(0f, 0f, 100f);

	/// <summary>
	/// Written by ChangeScene, its fade callback and the FromJournal/FromLoginBonus setters, and
	/// read by ChangeScene_Impl when Update runs it.
	/// </summary>
	private GachaManager.SCENE next_scene;

	/// <summary>
	/// The single live screen prefab. Every scene branch destroys it before it instantiates the
	/// next one.
	/// </summary>
	private GameObject scene_obj;

	[SerializeField]
	private GameObject obj_collider;

	/// <summary>
	/// Background made only while the field is null. The EVENT scene destroys it, and MENU or
	/// RESULT create it again.
	/// </summary>
	private GameObject obj_BG;

	private GachaManager.STATE state;

	/// <summary>
	/// One-shot callback: OnPlayComplete invokes it once and then clears it.
	/// </summary>
	private GachaManager.OnPlayCompleteDelegate onPlayCompleteDelegate;

	/// <summary>
	/// Id of the draw in progress or the last one run. The EVENT and RESULT scenes choose their
	/// prefabs from it after the draw has finished.
	/// </summary>
	private Consts.GACHA_ID exec_gacha_id = Consts.GACHA_ID.FRIEND;

	/// <summary>
	/// Carries over between draws. The journal, login-bonus and grab-bag paths overwrite it only
	/// when they are given a non-empty token.
	/// </summary>
	private string m_execGachaToken = string.Empty;

	/// <summary>
	/// Sent with every journal or login-bonus request, and replaced only by a non-empty value.
	/// </summary>
	public string m_journalDate = string.Empty;

	/// <summary>
	/// Only the LOGINBONUS scene sets it, but journal requests send it as well, with whatever value
	/// it last held.
	/// </summary>
	private int m_loginBonusId = -1;

	/// <summary>
	/// Hash of DateTime.Now formatted as a string. It is recomputed for each draw and sent with the
	/// request.
	/// </summary>
	private int m_execGachaKey;

	/// <summary>
	/// Positive server result of the last successful draw, returned by GetResultNum.
	/// </summary>
	private int result_num;

	/// <summary>
	/// GachaUserCardData entries from the server. For ten-draws, changeLastCard reorders them
	/// before any images are requested.
	/// </summary>
	private ArrayList result_list;

	/// <summary>
	/// Two textures per card, in the order built in OnGachaExeComplete.
	/// </summary>
	private Texture2D[] result_texture;

	/// <summary>
	/// The previous generation of textures. It stays alive until the next download rotates it out
	/// and destroys it.
	/// </summary>
	private Texture2D[] m_oldResultTexture;

	/// <summary>
	/// isTutorial is set on each Play and changes the confirmation text and the requested id.
	/// isTutorialResult starts with the same value, and SetTutorialResult can change it on its own.
	/// </summary>
	private bool isTutorial;

	private bool isTutorialResult;

	public TravelJournalWeeklyGachaData travelJournalWeeklyGachaData;

	public WorldStampLoginBonusData.LoginBonusGachaInfo m_loginBonusGachaData;

	/// <summary>
	/// Server flags taken from the last successful draw and exposed through the getters and setters
	/// below.
	/// </summary>
	private bool shouldReloadMenu;

	private bool noAgainButton;

	/// <summary>
	/// Prices shown in the confirmation dialogs and sent by PlayExec. The defaults are replaced by
	/// the Set…Cost methods or by nextGachaCost from the server.
	/// </summary>
	private int m_gachaNormalMate = 200;

	private int m_gacha10LenNormalMate = 2000;

	private int m_gachaRareCrystal = 5;

	private int m_gacha10LenCrystal = 50;

	private int m_gachaEventCrystal = 5;

	private int m_gachaEvent10LenCrystal = 50;

	private SoundManager.BgmParam m_lastPlayBgmParam;

	/// <summary>
	/// Created on the first grab-bag purchase and kept for later ones; PrepareDestroy destroys its
	/// object.
	/// </summary>
	private PurchaseManager m_PurchaseManager;

	/// <summary>
	/// Grab-bag gacha being bought or drawn, read by OnPurchasedComplete and PlayPurchaseGacha.
	/// </summary>
	private GachaData m_PurchaseGachaData;

	/// <summary>
	/// True only while idle, so it is also false while the preview status is open.
	/// </summary>
	public bool canPressButton
	{
		get
		{
			return this.state == GachaManager.STATE.NONE;
		}
	}

	public Consts.GACHA_ID GetExecGachaId()
	{
		return this.exec_gacha_id;
	}

	public string GetExecGachaToken()
	{
		return this.m_execGachaToken;
	}

	public int GetResultNum()
	{
		return this.result_num;
	}

	public ArrayList GetResultList()
	{
		return this.result_list;
	}

	public Texture2D GetResultTexture(int index, GachaManager.IMG_KIND kind)
	{
		// Example: card 3 with BIG reads slot 3*2+1=7. For ten-draws each pair holds the small
		// image and then the middle one, so MIDDLE and BIG return those instead.
		int num = index * 2 + (int)kind;
		return this.result_texture[num];
	}

	public Texture2D[] getResultTextureList()
	{
		// Hands out the live array, so callers see any later rotation or nulling only if they read
		// the field again.
		return this.result_texture;
	}

	public bool GetShouldReloadMenu()
	{
		return this.shouldReloadMenu;
	}

	public void SetShouldReloadMenu(bool param)
	{
		this.shouldReloadMenu = param;
	}

	public bool GetNoAgainButton()
	{
		return this.noAgainButton;
	}

	public void SetNoAgainButton(bool param)
	{
		this.noAgainButton = param;
	}

	public void SetLastPlayBgmParam(SoundManager.BgmParam param)
	{
		this.m_lastPlayBgmParam = param;
	}

	public SoundManager.BgmParam GetLastPlayBgmParam()
	{
		return this.m_lastPlayBgmParam;
	}

	public void ClearLastPlayBgmParam()
	{
		this.m_lastPlayBgmParam = null;
	}

	public void SetMateGachaCost(int cost)
	{
		this.m_gachaNormalMate = cost;
	}

	public void Set10LenMateGachaCost(int cost)
	{
		this.m_gacha10LenNormalMate = cost;
	}

	public void SetRareGachaCost(int cost)
	{
		this.m_gachaRareCrystal = cost;
	}

	public void Set10LenGachaCost(int cost)
	{
		this.m_gacha10LenCrystal = cost;
	}

	public void SetEventGachaCost(int cost)
	{
		this.m_gachaEventCrystal = cost;
	}

	public void SetEvent10LenGachaCost(int cost)
	{
		this.m_gachaEvent10LenCrystal = cost;
	}

	/// <summary>
	/// Left empty; the manager's setup happens in Init.
	/// </summary>
	protected override void Initialize()
	{
	}

	public void Init()
	{
		this.GotoDefaultScene();
	}

	private void GotoDefaultScene()
	{
		// Both pending payloads are fetched first. When both exist the journal draw wins, and the
		// login bonus value is not stored here.
		TravelJournalWeeklyGachaData andClearTravelJournalWeeklyGachaData = EL_Singleton<GameManager>.GetInstance().getAndClearTravelJournalWeeklyGachaData();
		WorldStampLoginBonusData.LoginBonusGachaInfo andClearloginBonusGachaData = EL_Singleton<GameManager>.GetInstance().GetAndClearloginBonusGachaData();
		if (andClearTravelJournalWeeklyGachaData == null && andClearloginBonusGachaData == null)
		{
			// Immediate change, so Update performs the swap on the next frame without a fade.
			this.ChangeScene(GachaManager.SCENE.MENU, true);
			// Main BGM starts here only when getIsNewGacha returns 0.
			if (EL_Singleton<PlayersStatus>.GetInstance().getIsNewGacha() == 0)
			{
				EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Main, 0f, null, 0, false);
			}
		}
		else
		{
			if (andClearTravelJournalWeeklyGachaData != null)
			{
				this.travelJournalWeeklyGachaData = andClearTravelJournalWeeklyGachaData;
				// Only sets state. Update then runs ChangeScene_Impl, whose JOURNAL case starts
				// the draw.
				this.ChangeSceneFromJournal();
			}
			else if (andClearloginBonusGachaData != null)
			{
				this.m_loginBonusGachaData = andClearloginBonusGachaData;
				this.ChangeSceneFromLoginBonus();
			}
			// Both pending-draw paths start the main BGM whatever getIsNewGacha returns.
			EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Main, 0f, null, 0, false);
		}
		this.obj_collider.SetActive(false);
	}

	public void PrepareDestroy()
	{
		// Releases both texture generations and the purchase manager's object.
		if (this.result_texture != null)
		{
			Utils.DestroyTexture(ref this.result_texture);
			this.result_texture = null;
		}
		if (this.m_oldResultTexture != null)
		{
			Utils.DestroyTexture(ref this.m_oldResultTexture);
			this.m_oldResultTexture = null;
		}
		if (this.m_PurchaseManager != null)
		{
			UnityEngine.Object.Destroy(this.m_PurchaseManager.gameObject);
		}
	}

	public void Update()
	{
		// Only the EXEC and GACHA_FROM states do anything here. FADE_OUT waits until the fader
		// callback in ChangeScene switches to EXEC.
		switch (this.state)
		{
		case GachaManager.STATE.CHANGE_SCENE_EXEC:
			// Reset to NONE before the swap. The fade-in is then started only when isFade reports
			// the master fader as faded, which a change requested as immediate may not be.
			this.state = GachaManager.STATE.NONE;
			this.ChangeScene_Impl();
			if (EL_Singleton<FaderManager>.GetInstance().isFade(FaderManager.TYPE.MASTER))
			{
				EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
			}
			break;
		case GachaManager.STATE.GACHA_FROM_JOURNAL:
		case GachaManager.STATE.GACHA_FROM_LOGINBONUS:
			// Reset first, because the JOURNAL and LOGINBONUS cases call
			// PlayFromJournalOrLoginBonus, which returns early unless state is NONE.
			this.state = GachaManager.STATE.NONE;
			this.ChangeScene_Impl();
			break;
		}
	}

	/// <summary>
	/// Unlike Play, a busy state makes this return silently without calling any delegate. No
	/// confirmation dialog is shown before the request.
	/// </summary>
	public void PlayFromJournalOrLoginBonus(Consts.GACHA_ID id, string token, string data, GachaManager.OnPlayCompleteDelegate handler)
	{
		if (this.state != GachaManager.STATE.NONE)
		{
			return;
		}
		this.state = GachaManager.STATE.PLAY;
		this.obj_collider.SetActive(true);
		this.exec_gacha_id = id;
		// Empty arguments keep the previous date and token rather than clearing them.
		if (!string.IsNullOrEmpty(data))
		{
			this.m_journalDate = data;
		}
		if (!string.IsNullOrEmpty(token))
		{
			this.m_execGachaToken = token;
		}
		this.onPlayCompleteDelegate = handler;
		this.PlayExecFromJournalOrLoginBonus();
	}

	public void Play(Consts.GACHA_ID id, string token, bool _isFree, bool _isTutorial, GachaManager.OnPlayCompleteDelegate handler)
	{
		// The new handler is not stored. OnPlayComplete(0) resets state to NONE and runs whatever
		// delegate is still pending.
		if (this.state != GachaManager.STATE.NONE)
		{
			this.OnPlayComplete(0);
			return;
		}
		this.state = GachaManager.STATE.PLAY;
		this.obj_collider.SetActive(true);
		this.exec_gacha_id = id;
		this.m_execGachaToken = token;
		this.isTutorial = _isTutorial;
		this.isTutorialResult = _isTutorial;
		this.onPlayCompleteDelegate = handler;
		PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
		// FRIEND needs one free card slot and FRIEND_10 needs ten. For example, 95 of 100 cards
		// with FRIEND_10 gives 105 > 100, so the error dialog is shown instead of a request.
		if ((id == Consts.GACHA_ID.FRIEND && instance.UserNowCard + 1 > instance.UserMaxCard) || (id == Consts.GACHA_ID.FRIEND_10 && instance.UserNowCard + 10 > instance.UserMaxCard))
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			string message = string.Empty;
			if (id == Consts.GACHA_ID.FRIEND)
			{
				message = GameString.GetString("GACHA_ERROR_CARD_NUM");
			}
			else
			{
				message = GameString.GetString("GACHA_ERROR_CARD_NUM_10");
			}
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, message);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
			{
				// Confirming moves to the card screen without calling OnPlayComplete, so state is
				// left at PLAY.
				if (result == 1)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
				}
				else
				{
					this.OnPlayComplete(0);
				}
			});
		}
		else
		{
			// The key is computed before the confirmation dialog, so it reflects the time of the
			// Play call.
			this.m_execGachaKey = DateTime.Now.ToString().GetHashCode();
			string title;
			// Title chosen by id group. Event-point gachas get an empty title here, which is
			// replaced from the event data further down.
			if (this.exec_gacha_id == Consts.GACHA_ID.CRYSTAL || this.exec_gacha_id == Consts.GACHA_ID.CARD_10)
			{
				title = GameString.GetString("GACHA_CRYSTAL");
			}
			else if (this.exec_gacha_id == Consts.GACHA_ID.EVENT || this.exec_gacha_id == Consts.GACHA_ID.EVENT_10)
			{
				title = GameString.GetString("GACHA_EVENT");
			}
			else if (this.CheckMultiEventGacha(this.exec_gacha_id))
			{
				title = GameString.GetString("GACHA_EVENT");
			}
			else if (this.CheckEventPointGacha(this.exec_gacha_id))
			{
				title = string.Empty;
			}
			else
			{
				title = GameString.GetString("GACHA_FP");
			}
			string message;
			// Messages hold the price and the current balance formatted with #,0, so a balance of
			// 12345 reads 12,345.
			if (this.exec_gacha_id == Consts.GACHA_ID.CRYSTAL)
			{
				if (this.isTutorial)
				{
					message = GameString.GetString("GACHA_CONF_TUTORIAL");
				}
				else
				{
					message = string.Format(GameString.GetString("GACHA_CONF_CRYSTAL"), this.m_gachaRareCrystal, EL_Singleton<PlayersStatus>.GetInstance().Crystal.ToString("#,0"));
				}
			}
			else if (this.exec_gacha_id == Consts.GACHA_ID.CARD_10)
			{
				// The tutorial text for ten-draws also needs GetIsTutorialTenShot to be true;
				// otherwise the normal crystal message is used.
				if (this.isTutorial && EL_Singleton<GameManager>.GetInstance().GetIsTutorialTenShot())
				{
					message = GameString.GetString("GACHA_CONF_TUTORIAL");
				}
				else
				{
					message = string.Format(GameString.GetString("GACHA_CONF_CRYSTAL"), this.m_gacha10LenCrystal, EL_Singleton<PlayersStatus>.GetInstance().Crystal.ToString("#,0"));
				}
			}
			else if (this.exec_gacha_id == Consts.GACHA_ID.EVENT)
			{
				message = string.Format(GameString.GetString("GACHA_CONF_CRYSTAL"), this.m_gachaEventCrystal, EL_Singleton<PlayersStatus>.GetInstance().Crystal.ToString("#,0"));
			}
			else if (this.exec_gacha_id == Consts.GACHA_ID.EVENT_10)
			{
				message = string.Format(GameString.GetString("GACHA_CONF_CRYSTAL"), this.m_gachaEvent10LenCrystal, EL_Singleton<PlayersStatus>.GetInstance().Crystal.ToString("#,0"));
			}
			else if (this.exec_gacha_id == Consts.GACHA_ID.FRIEND_10)
			{
				message = string.Format(GameString.GetString("GACHA_CONF_FP"), this.m_gacha10LenNormalMate, EL_Singleton<PlayersStatus>.GetInstance().FriendPoint.ToString("#,0"));
			}
			else if (this.CheckMultiEventGacha(this.exec_gacha_id))
			{
				GachaData gachaData = this.SearchGachaData(this.exec_gacha_id);
				if (gachaData.isSingle || gachaData.is10Len)
				{
					int num = gachaData.costCrystal;
					// A positive costCrystalIgnoreDiscount, which OnGachaExeComplete stores from
					// nextGachaCost, is written into the shared GachaData's costCrystal, so
					// PlayExec later sends it too. For example, costCrystal 25 with a stored 50
					// makes both 50.
					if (gachaData.costCrystalIgnoreDiscount > 0)
					{
						num = gachaData.costCrystalIgnoreDiscount;
						gachaData.costCrystal = gachaData.costCrystalIgnoreDiscount;
					}
					// A free ten-shot entry whose token matches the one passed in overrides the
					// shown price with its own costCrystal. PlayExec applies the same check.
					if (gachaData.gachaFree10ShotData != null && gachaData.gachaFree10ShotData.token == token)
					{
						num = gachaData.gachaFree10ShotData.costCrystal;
					}
					message = string.Format(GameString.GetString("GACHA_CONF_CRYSTAL"), num, EL_Singleton<PlayersStatus>.GetInstance().Crystal.ToString("#,0"));
				}
				else if (_isFree)
				{
					message = GameString.GetString("GACHA_CONF_FREE");
				}
				else
				{
					message = string.Format(GameString.GetString("GACHA_CONF_FP"), this.m_gachaNormalMate, EL_Singleton<PlayersStatus>.GetInstance().FriendPoint.ToString("#,0"));
				}
			}
			else if (this.CheckEventPointGacha(this.exec_gacha_id))
			{
				GameManager instance2 = EL_Singleton<GameManager>.GetInstance();
				GachaData gachaData2 = this.SearchGachaData(this.exec_gacha_id);
				GachaEventDisplayData gachaEventDisplayData = instance2.SearchMultiEventGachaDisplayData(gachaData2.evGachaMultiInfoId);
				// A missing display entry, event data or user status ends the method here with no
				// dialog and no OnPlayComplete call.
				if (gachaEventDisplayData == null)
				{
					return;
				}
				if (gachaEventDisplayData.data == null)
				{
					return;
				}
				GachaEventData data = gachaEventDisplayData.data;
				GachaUserStatus gachaUserStatusData = instance2.SearchGachaUserStatusData(gachaData2.evGachaMultiInfoId);
				if (gachaUserStatusData == null)
				{
					return;
				}
				title = data.evGachaTitle;
				// Placeholders receive the point title, the price, the unit and the user's current
				// points, in that order.
				message = string.Format(GameString.GetString("GACHA_CONF_EVENT_POINT"), new object[]
				{
					data.ownPtTitle,
					gachaData2.costEventPoint,
					data.ptUnit,
					gachaUserStatusData.point
				});
			}
			else if (_isFree)
			{
				message = GameString.GetString("GACHA_CONF_FREE");
			}
			else
			{
				message = string.Format(GameString.GetString("GACHA_CONF_FP"), this.m_gachaNormalMate, EL_Singleton<PlayersStatus>.GetInstance().FriendPoint.ToString("#,0"));
			}
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, title, message);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			// A close result of 1 confirms and sends the request. Any other value cancels through
			// OnPlayComplete(0).
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
			{
				if (_result == 1)
				{
					this.PlayExec();
				}
				else
				{
					this.OnPlayComplete(0);
				}
			});
		}
	}

	private void PlayExecFromJournalOrLoginBonus()
	{
		PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
		// Repeats the card-capacity check from Play, because this path skips Play and its
		// confirmation dialog.
		if ((this.exec_gacha_id == Consts.GACHA_ID.FRIEND && instance.UserNowCard + 1 > instance.UserMaxCard) || (this.exec_gacha_id == Consts.GACHA_ID.FRIEND_10 && instance.UserNowCard + 10 > instance.UserMaxCard))
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			string message = string.Empty;
			if (this.exec_gacha_id == Consts.GACHA_ID.FRIEND)
			{
				message = GameString.GetString("GACHA_ERROR_CARD_NUM");
			}
			else
			{
				message = GameString.GetString("GACHA_ERROR_CARD_NUM_10");
			}
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, message);
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
			{
				if (result == 1)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
				}
				else
				{
					this.OnPlayComplete(0);
				}
			});
			return;
		}
		// Both the journal date and the login bonus id are sent, whichever source started the
		// draw. The pending payloads are cleared right after sending, before the reply arrives.
		NetworkRequestManager.GetInstance().requestGachaFromJournalOrLoginBonusExe((int)this.exec_gacha_id, this.m_journalDate, this.m_loginBonusId, this.m_execGachaToken, new NetworkRequestManager.GachaExeDelegate(this.OnGachaExeComplete));
		this.travelJournalWeeklyGachaData = null;
		this.m_loginBonusGachaData = null;
	}

	private void PlayExec()
	{
		// Ids not matched below, including single FRIEND, keep a sent cost of 0.
		int consumeCost = 0;
		if (this.exec_gacha_id == Consts.GACHA_ID.CRYSTAL)
		{
			consumeCost = this.m_gachaRareCrystal;
		}
		else if (this.exec_gacha_id == Consts.GACHA_ID.CARD_10)
		{
			consumeCost = this.m_gacha10LenCrystal;
		}
		else if (this.exec_gacha_id == Consts.GACHA_ID.EVENT)
		{
			consumeCost = this.m_gachaEventCrystal;
		}
		else if (this.exec_gacha_id == Consts.GACHA_ID.EVENT_10)
		{
			consumeCost = this.m_gachaEvent10LenCrystal;
		}
		else if (this.exec_gacha_id == Consts.GACHA_ID.FRIEND_10)
		{
			consumeCost = this.m_gacha10LenNormalMate;
		}
		else if (this.CheckMultiEventGacha(this.exec_gacha_id))
		{
			GachaData gachaData = this.SearchGachaData(this.exec_gacha_id);
			consumeCost = gachaData.costCrystal;
			if (gachaData.gachaFree10ShotData != null && gachaData.gachaFree10ShotData.token == this.m_execGachaToken)
			{
				consumeCost = gachaData.gachaFree10ShotData.costCrystal;
			}
		}
		else if (this.CheckEventPointGacha(this.exec_gacha_id))
		{
			GachaData gachaData2 = this.SearchGachaData(this.exec_gacha_id);
			consumeCost = gachaData2.costEventPoint;
		}
		// Tutorial draws are always requested as FRIEND, while exec_gacha_id keeps the chosen id
		// for the scenes and the result handling.
		Consts.GACHA_ID id = (!this.isTutorial) ? this.exec_gacha_id : Consts.GACHA_ID.FRIEND;
		// During the tutorial ten-shot the sent cost is fixed at 50 for any id, overriding the
		// value chosen above.
		if (EL_Singleton<GameManager>.GetInstance().GetIsTutorialTenShot())
		{
			consumeCost = 50;
		}
		NetworkRequestManager.GetInstance().requestGachaExe((int)id, this.m_execGachaToken, this.m_execGachaKey, consumeCost, new NetworkRequestManager.GachaExeDelegate(this.OnGachaExeComplete));
	}

	private void OnGachaExeComplete(int result, ArrayList gachaResultList, UserStatusData userStatusData, int nextGachaCost, bool shouldReloadMenu, ArrayList gachaUserStatusList, bool noAgainButton)
	{
		// The -3 and -4 results show a notice and then reload the gacha main scene, without
		// calling OnPlayComplete.
		if (result == -3)
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("GACHA_ERROR_EVENT_DATE"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
			});
		}
		else if (result == -4)
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("GACHA_ERROR_GACHA_UPDATED"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
			});
		}
		else if (result == -1 && (EL_Singleton<GachaManager>.GetInstance().exec_gacha_id == Consts.GACHA_ID.CRYSTAL || EL_Singleton<GachaManager>.GetInstance().exec_gacha_id == Consts.GACHA_ID.CARD_10 || EL_Singleton<GachaManager>.GetInstance().exec_gacha_id == Consts.GACHA_ID.EVENT || EL_Singleton<GachaManager>.GetInstance().exec_gacha_id == Consts.GACHA_ID.EVENT_10 || this.CheckMultiEventGacha(EL_Singleton<GachaManager>.GetInstance().exec_gacha_id)))
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(2, null, GameString.GetString("GACHA_ERROR_CRYSTAL"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(new Action<int>(this.OnShopDialogComplete));
		}
		else if (result == -1 && (EL_Singleton<GachaManager>.GetInstance().exec_gacha_id == Consts.GACHA_ID.FRIEND || EL_Singleton<GachaManager>.GetInstance().exec_gacha_id == Consts.GACHA_ID.FRIEND_10))
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("GACHA_ERROR_MATE"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
			{
				this.OnPlayComplete(0);
			});
		}
		else if (result == -1 && this.CheckEventPointGacha(this.exec_gacha_id))
		{
			// For event-point ids the notice names the point type. If the display data is missing,
			// a network error dialog leads to the FATAL scene instead.
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			GachaEventDisplayData gachaEventDisplayData = EL_Singleton<GameManager>.GetInstance().SearchGachaEventDisplayDataByID((int)this.exec_gacha_id);
			if (gachaEventDisplayData != null && gachaEventDisplayData.data != null)
			{
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, string.Format(GameString.GetString("GACHA_ERROR_EVENT_POINT"), gachaEventDisplayData.data.ownPtTitle));
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
				{
					this.OnPlayComplete(0);
				});
			}
			else
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, delegate(int _result)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}, 0);
			}
		}
		else if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(1, result, delegate(int _result)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			}, 0);
		}
		else
		{
			// A positive nextGachaCost replaces the cached price for the same id, so the next
			// confirmation and PlayExec use it. Multi-event ids store it in
			// costCrystalIgnoreDiscount, which Play copies into costCrystal.
			if (nextGachaCost > 0)
			{
				if (this.exec_gacha_id == Consts.GACHA_ID.CRYSTAL)
				{
					this.m_gachaRareCrystal = nextGachaCost;
				}
				else if (this.exec_gacha_id == Consts.GACHA_ID.CARD_10)
				{
					this.m_gacha10LenCrystal = nextGachaCost;
				}
				else if (this.exec_gacha_id == Consts.GACHA_ID.EVENT)
				{
					this.m_gachaEventCrystal = nextGachaCost;
				}
				else if (this.exec_gacha_id == Consts.GACHA_ID.EVENT_10)
				{
					this.m_gachaEvent10LenCrystal = nextGachaCost;
				}
				else if (this.CheckMultiEventGacha(this.exec_gacha_id))
				{
					GachaData gachaData = this.SearchGachaData(this.exec_gacha_id);
					gachaData.costCrystalIgnoreDiscount = nextGachaCost;
				}
			}
			this.shouldReloadMenu = shouldReloadMenu;
			this.noAgainButton = noAgainButton;
			// FRIEND draws clear the free-draw flag. Ten-draws move their top card to the end
			// before textures are requested, so the image order follows the reordered list.
			if (this.exec_gacha_id == Consts.GACHA_ID.FRIEND)
			{
				EL_Singleton<GameManager>.GetInstance().SetGachaFree(false);
			}
			else if (this.exec_gacha_id == Consts.GACHA_ID.CARD_10 || this.exec_gacha_id == Consts.GACHA_ID.EVENT_10 || this.isMultiEventGacha10Len(this.exec_gacha_id) || this.isEventPointGacha10Len(this.exec_gacha_id))
			{
				this.changeLastCard(gachaResultList);
			}
			this.result_num = result;
			this.result_list = gachaResultList;
			// Player status is applied before the images download, so balances update even if the
			// result screen has not appeared yet.
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			if (gachaUserStatusList != null && gachaUserStatusList.Count > 0)
			{
				EL_Singleton<GameManager>.GetInstance().SetGachaUserStatusList(gachaUserStatusList);
			}
			// Two paths per card: ten-draws fetch the small then the middle image, other draws the
			// middle then the big one. For example, 10 cards need 20 paths, and card 4's second
			// image sits at index 9.
			string[] array = new string[this.result_list.Count * 2];
			for (int i = 0; i < this.result_list.Count; i++)
			{
				GachaUserCardData gachaUserCardData = (GachaUserCardData)this.result_list[i];
				if (this.exec_gacha_id == Consts.GACHA_ID.CARD_10 || this.exec_gacha_id == Consts.GACHA_ID.EVENT_10 || this.exec_gacha_id == Consts.GACHA_ID.FRIEND_10 || this.isMultiEventGacha10Len(this.exec_gacha_id) || this.isEventPointGacha10Len(this.exec_gacha_id))
				{
					array[i * 2] = Cards.GetImagePath(gachaUserCardData.cardData.smallImg);
					array[i * 2 + 1] = Cards.GetImagePath(gachaUserCardData.cardData.middleImg);
				}
				else
				{
					array[i * 2] = Cards.GetImagePath(gachaUserCardData.cardData.middleImg);
					array[i * 2 + 1] = Cards.GetImagePath(gachaUserCardData.cardData.bigImg);
				}
			}
			NetworkRequestManager.GetInstance().requestImagesByPath(array, new NetworkRequestManager.RecievedAllTextures(this.OnImagesByPathComplete), 0, false);
		}
	}

	private void OnImagesByPathComplete(int result, Texture2D[] textureArray)
	{
		// Rotates generations: the oldest array is destroyed, the set shown until now becomes old,
		// and the new set becomes current, so the previous textures survive one more draw.
		Utils.DestroyTexture(ref this.m_oldResultTexture);
		this.m_oldResultTexture = this.result_texture;
		this.result_texture = textureArray;
		// The only place that completes a draw with 1.
		this.OnPlayComplete(1);
	}

	private void OnShopDialogComplete(int result)
	{
		// Result 1 opens the shop. Either way the draw is then completed with 0.
		if (result == 1)
		{
			Utils.OpenShop(new Vector3(0f, 0f, -450f), null, null);
		}
		this.OnPlayComplete(0);
	}

	private void OnPlayComplete(int result)
	{
		// State returns to NONE before the delegate runs, so a handler can start a scene change,
		// as OnPlayFromJournalOrLoginBonusComplete does. The delegate is cleared afterwards.
		this.state = GachaManager.STATE.NONE;
		this.obj_collider.SetActive(false);
		if (this.onPlayCompleteDelegate != null)
		{
			this.onPlayCompleteDelegate(result);
			this.onPlayCompleteDelegate = null;
		}
	}

	/// <summary>
	/// Sets state directly, bypassing ChangeScene's NONE guard. Update acts on it the next frame.
	/// </summary>
	public void ChangeSceneFromJournal()
	{
		this.state = GachaManager.STATE.GACHA_FROM_JOURNAL;
		this.next_scene = GachaManager.SCENE.JOURNAL;
	}

	public void ChangeSceneFromLoginBonus()
	{
		this.state = GachaManager.STATE.GACHA_FROM_LOGINBONUS;
		this.next_scene = GachaManager.SCENE.LOGINBONUS;
	}

	public void ChangeScene(GachaManager.SCENE scene, bool is_immediate = false)
	{
		// Ignored unless idle. Without is_immediate the fade-out runs first, and its callback arms
		// CHANGE_SCENE_EXEC and records the captured scene only when the fade ends.
		if (this.state != GachaManager.STATE.NONE)
		{
			return;
		}
		if (is_immediate)
		{
			this.state = GachaManager.STATE.CHANGE_SCENE_EXEC;
			this.next_scene = scene;
		}
		else
		{
			this.state = GachaManager.STATE.CHANGE_SCENE_FADE_OUT;
			EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(delegate
			{
				this.state = GachaManager.STATE.CHANGE_SCENE_EXEC;
				this.next_scene = scene;
			});
		}
	}

	private void ChangeScene_Impl()
	{
		// Each branch destroys the current scene_obj before creating the next. The MENU branch
		// also handles NONE and unlisted values through the default label.
		switch (this.next_scene)
		{
		case GachaManager.SCENE.MENU:
		default:
		{
			EL_Singleton<GameManager>.GetInstance().InvokeTopMenu(true);
			EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.GACHA, false);
			UnityEngine.Object.Destroy(this.scene_obj);
			// A value of 1 selects the new tabbed menu; any other value selects the older
			// GachaMenu prefab.
			if (EL_Singleton<PlayersStatus>.GetInstance().getIsNewGacha() == 1)
			{
				this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GachaMenuNew/GachaMenuNew")) as GameObject);
				this.scene_obj.transform.parent = base.gameObject.transform;
				// Placed at the top menu's world Y minus 300, or at 2000 when no TopMenuManager
				// exists. For example, a top menu at 1500 puts the menu at 1200.
				float num = 2000f;
				if (EL_Singleton<TopMenuManager>.GetInstance() != null)
				{
					num = EL_Singleton<TopMenuManager>.GetInstance().GetTopMenuWorldPosY() - 300f;
				}
				this.scene_obj.transform.position = new Vector3(0f, num, -1f);
				GameManager instance = EL_Singleton<GameManager>.GetInstance();
				// Tab precedence: start from the stored current tab, and when returning from
				// results use the tab from before the draw unless it is NONE. Invalid tabs fall
				// back to EVENT, and EVENT without an event gacha becomes CRYSTAL, which is saved
				// back.
				GachaMenuNew.GACHATAB currentGachaTab = instance.GetCurrentGachaTab();
				if (instance.GetIsFromGachaResult())
				{
					GachaMenuNew.GACHATAB preExeGachaTab = instance.GetPreExeGachaTab();
					if (preExeGachaTab != GachaMenuNew.GACHATAB.NONE)
					{
						currentGachaTab = preExeGachaTab;
					}
				}
				// Return info is cleared on every pass, so a later menu entry starts again from
				// the current tab.
				instance.ClearGachaResultBackInfo();
				if (!this.IsValidGachaTab(currentGachaTab))
				{
					currentGachaTab = GachaMenuNew.GACHATAB.EVENT;
				}
				if (currentGachaTab == GachaMenuNew.GACHATAB.EVENT && !EL_Singleton<GameManager>.GetInstance().HasEventGacha())
				{
					currentGachaTab = GachaMenuNew.GACHATAB.CRYSTAL;
					EL_Singleton<GameManager>.GetInstance().SetCurrentGachaTab(currentGachaTab);
				}
				this.scene_obj.GetComponent<GachaMenuNew>().init(currentGachaTab);
				// The key is uip_ followed by the asset name from GachaNewData. A missing name,
				// dictionary or key falls back to the CardBack prefab.
				if (this.obj_BG == null)
				{
					GachaNewData gachaNewData = EL_Singleton<GameManager>.GetInstance().GetGachaNewData();
					Dictionary<string, ResourceHolder> newGachaBgAsset = EL_Singleton<GameManager>.GetInstance().GetNewGachaBgAsset();
					if (gachaNewData != null && !string.IsNullOrEmpty(gachaNewData.gachaBGAssetName) && newGachaBgAsset != null)
					{
						string key = "uip_" + gachaNewData.gachaBGAssetName;
						if (newGachaBgAsset.ContainsKey(key))
						{
							ResourceHolder resourceHolder = newGachaBgAsset[key];
							this.obj_BG = (UnityEngine.Object.Instantiate(resourceHolder.Resource) as GameObject);
						}
						else
						{
							this.obj_BG = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/CardBack")) as GameObject);
						}
					}
					else
					{
						this.obj_BG = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/CardBack")) as GameObject);
					}
					this.obj_BG.transform.parent = base.gameObject.transform;
					this.obj_BG.transform.transform.localPosition = GachaManager.m_bgPos;
					this.obj_BG.transform.transform.localScale = Vector3.one;
				}
			}
			else
			{
				this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaMenu")) as GameObject);
				this.scene_obj.transform.parent = base.gameObject.transform;
				this.scene_obj.transform.localPosition = Vector3.back;
				this.scene_obj.transform.localScale = Vector3.one;
				if (this.obj_BG == null)
				{
					this.obj_BG = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/CardBack")) as GameObject);
					this.obj_BG.transform.parent = base.gameObject.transform;
					this.obj_BG.transform.transform.localPosition = GachaManager.m_bgPos;
					this.obj_BG.transform.transform.localScale = Vector3.one;
				}
			}
			break;
		}
		case GachaManager.SCENE.EVENT:
		{
			// The draw animation runs with fill-in-blank off, the background destroyed and both
			// menus removed. The RESULT branch restores all of these.
			EL_Singleton<PhoneTypeAdjustManager>.GetInstance().SetFillInBlankActive(false);
			UnityEngine.Object.Destroy(this.scene_obj);
			Consts.GACHA_ID execGachaId = this.GetExecGachaId();
			if (execGachaId == Consts.GACHA_ID.CRYSTAL)
			{
				this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaEventCrystal")) as GameObject);
				this.scene_obj.transform.parent = base.gameObject.transform;
				this.scene_obj.transform.localPosition = Vector3.back;
			}
			else if (execGachaId == Consts.GACHA_ID.CARD_10)
			{
				this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaEvent_10Len")) as GameObject);
				this.scene_obj.transform.parent = base.gameObject.transform;
				// Ten-draw prefabs sit 1000 units to the left of the single-draw position.
				this.scene_obj.transform.localPosition = Vector3.back + new Vector3(-1000f, 0f, 0f);
			}
			else if (execGachaId == Consts.GACHA_ID.EVENT)
			{
				this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaEventCrystal")) as GameObject);
				this.scene_obj.transform.parent = base.gameObject.transform;
				this.scene_obj.transform.localPosition = Vector3.back;
			}
			else if (execGachaId == Consts.GACHA_ID.EVENT_10)
			{
				this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaEvent_10Len")) as GameObject);
				this.scene_obj.transform.parent = base.gameObject.transform;
				this.scene_obj.transform.localPosition = Vector3.back + new Vector3(-1000f, 0f, 0f);
			}
			else if (execGachaId == Consts.GACHA_ID.FRIEND_10)
			{
				this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaEvent_Mate10Len")) as GameObject);
				this.scene_obj.transform.parent = base.gameObject.transform;
				this.scene_obj.transform.localPosition = Vector3.back;
			}
			else if (this.CheckMultiEventGacha(execGachaId))
			{
				// Multi-event draws reuse the crystal prefabs, chosen by the GachaData's isSingle
				// and is10Len flags.
				this.MakeGachaEventSceneObj(execGachaId);
			}
			else if (this.CheckEventPointGacha(execGachaId))
			{
				this.MakeGachaEventPointSceneObj(execGachaId);
			}
			else
			{
				this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaEvent")) as GameObject);
				this.scene_obj.transform.parent = base.gameObject.transform;
				this.scene_obj.transform.localPosition = Vector3.back;
			}
			this.scene_obj.transform.localScale = Vector3.one;
			UnityEngine.Object.Destroy(this.obj_BG);
			EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
			EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();
			break;
		}
		case GachaManager.SCENE.RESULT:
		{
			// The result view is only created after OnPlayComplete(1), so result_list and
			// result_texture already hold this draw's data.
			EL_Singleton<PhoneTypeAdjustManager>.GetInstance().SetFillInBlankActive(true);
			UnityEngine.Object.Destroy(this.scene_obj);
			Consts.GACHA_ID execGachaId2 = this.GetExecGachaId();
			if (execGachaId2 != Consts.GACHA_ID.CARD_10 && execGachaId2 != Consts.GACHA_ID.EVENT_10 && execGachaId2 != Consts.GACHA_ID.FRIEND_10 && !this.isMultiEventGacha10Len(execGachaId2) && !this.isEventPointGacha10Len(execGachaId2))
			{
				this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaResult")) as GameObject);
			}
			else
			{
				this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaResult_10Card")) as GameObject);
				(this.scene_obj.GetComponent(typeof(GachaResult_10Card)) as GachaResult_10Card).initialize();
				// After initialize has run, the second slot of every card is set to null in the
				// shared array, so later reads of that slot return null.
				for (int i = 0; i < this.result_list.Count; i++)
				{
					this.result_texture[i * 2 + 1] = null;
				}
			}
			this.scene_obj.transform.parent = base.gameObject.transform;
			this.scene_obj.transform.localPosition = Vector3.back;
			this.scene_obj.transform.localScale = Vector3.one;
			if (this.obj_BG == null)
			{
				this.obj_BG = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/CardBack")) as GameObject);
				this.obj_BG.transform.parent = base.gameObject.transform;
				this.obj_BG.transform.transform.localPosition = GachaManager.m_bgPos;
				this.obj_BG.transform.transform.localScale = Vector3.one;
			}
			EL_Singleton<GameManager>.GetInstance().InvokeTopMenu(true);
			EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.GACHA, false);
			break;
		}
		case GachaManager.SCENE.JOURNAL:
			if (this.travelJournalWeeklyGachaData != null)
			{
				Consts.GACHA_ID id = (Consts.GACHA_ID)this.travelJournalWeeklyGachaData.gachaId;
				string timeId = this.travelJournalWeeklyGachaData.timeId;
				string token = this.travelJournalWeeklyGachaData.token;
				this.PlayFromJournalOrLoginBonus(id, token, timeId, new GachaManager.OnPlayCompleteDelegate(this.OnPlayFromJournalOrLoginBonusComplete));
			}
			break;
		case GachaManager.SCENE.LOGINBONUS:
			if (this.m_loginBonusGachaData != null)
			{
				Consts.GACHA_ID id2 = (Consts.GACHA_ID)this.m_loginBonusGachaData.gachaId;
				this.m_loginBonusId = this.m_loginBonusGachaData.loginBonusId;
				string token2 = this.m_loginBonusGachaData.token;
				this.PlayFromJournalOrLoginBonus(id2, token2, string.Empty, new GachaManager.OnPlayCompleteDelegate(this.OnPlayFromJournalOrLoginBonusComplete));
			}
			break;
		}
		// After every swap, atlas textures without references are released and
		// Resources.UnloadUnusedAssets is called.
		AtlasBundleManager instance2 = EL_Singleton<AtlasBundleManager>.GetInstance();
		if (instance2 != null)
		{
			instance2.DestroyAtlasTextureHavingNoReferenceCount();
		}
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Pending payloads are cleared again. Success goes straight to the EVENT animation, and a
	/// cancel or failure reloads the gacha main scene; ChangeScene passes its guard because
	/// OnPlayComplete has already reset state.
	/// </summary>
	private void OnPlayFromJournalOrLoginBonusComplete(int result)
	{
		this.travelJournalWeeklyGachaData = null;
		this.m_loginBonusGachaData = null;
		if (result > 0)
		{
			this.ChangeScene(GachaManager.SCENE.EVENT, true);
		}
		else
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
		}
	}

	/// <summary>
	/// Single multi-event draws use the crystal prefab, and ten-draws use the 10Len prefab with the
	/// same offset as CARD_10.
	/// </summary>
	private void MakeGachaEventSceneObj(Consts.GACHA_ID execGachaId)
	{
		GachaData gachaData = this.SearchGachaData(execGachaId);
		if (gachaData.isSingle)
		{
			this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaEventCrystal")) as GameObject);
			this.scene_obj.transform.parent = base.gameObject.transform;
			this.scene_obj.transform.localPosition = Vector3.back;
		}
		else if (gachaData.is10Len)
		{
			this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaEvent_10Len")) as GameObject);
			this.scene_obj.transform.parent = base.gameObject.transform;
			this.scene_obj.transform.localPosition = Vector3.back + new Vector3(-1000f, 0f, 0f);
		}
	}

	/// <summary>
	/// Event-point draws reuse the friend-point prefabs: GachaEvent for single draws and
	/// GachaEvent_Mate10Len for ten-draws.
	/// </summary>
	private void MakeGachaEventPointSceneObj(Consts.GACHA_ID execGachaId)
	{
		GachaData gachaData = this.SearchGachaData(execGachaId);
		if (gachaData.isSingle)
		{
			this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaEvent")) as GameObject);
			this.scene_obj.transform.parent = base.gameObject.transform;
			this.scene_obj.transform.localPosition = Vector3.back;
		}
		else if (gachaData.is10Len)
		{
			this.scene_obj = (UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Gacha/GachaEvent_Mate10Len")) as GameObject);
			this.scene_obj.transform.parent = base.gameObject.transform;
			this.scene_obj.transform.localPosition = Vector3.back;
		}
	}

	/// <summary>
	/// Moves the last card with the highest rarity of at least 5 to the end of the list. Because
	/// ties use &gt;=, later cards win: rarities 3,5,4,6,6,2 pick index 4 and become 3,5,4,6,2,6.
	/// If no card reaches 5, index 0 stays chosen and is swapped with the last card.
	/// </summary>
	private void changeLastCard(ArrayList list)
	{
		int num = list.Count - 1;
		int num2 = 0;
		int num3 = 5;
		for (int i = 0; i <= num; i++)
		{
			GachaUserCardData gachaUserCardData = (GachaUserCardData)list[i];
			if (gachaUserCardData.cardData.rarity >= num3)
			{
				num2 = i;
				num3 = gachaUserCardData.cardData.rarity;
			}
		}
		if (num2 != num)
		{
			object obj = list[num2];
			list[num2] = list[num];
			list[num] = obj;
		}
	}

	public void OnOpenGachaPreviewStatus()
	{
		if (this.state != GachaManager.STATE.NONE)
		{
			return;
		}
		// Swipe input is disabled for as long as the preview is open, and
		// OnCloseGachaPreviewStatus turns it back on.
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, base.gameObject);
		this.state = GachaManager.STATE.GACHA_PREVIEW_STATUS;
	}

	public void OnCloseGachaPreviewStatus()
	{
		if (this.state != GachaManager.STATE.GACHA_PREVIEW_STATUS)
		{
			return;
		}
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, base.gameObject);
		this.state = GachaManager.STATE.NONE;
	}

	public bool IsTutorial()
	{
		// Based on player tutorial progress, independent of the isTutorial field that Play sets.
		Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		int tutorialIdSub = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub();
		return tutorialId == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR && tutorialIdSub > 0;
	}

	public bool IsTutorialResult()
	{
		return this.isTutorialResult;
	}

	public void SetTutorialResult(bool _isTutorialResult)
	{
		this.isTutorialResult = _isTutorialResult;
	}

	public bool CheckMultiEventGacha(Consts.GACHA_ID targetId)
	{
		int targetId2 = (int)targetId;
		return this.CheckMultiEventGacha(targetId2);
	}

	public bool CheckMultiEventGacha(int targetId)
	{
		// Ids from 100 to 199 or from 1000 to 1999 inclusive count as multi-event gachas.
		if ((100 <= targetId && targetId <= 199) || (1000 <= targetId && targetId <= 1999))
		{
			return true;
		}
		return false;
	}

	public bool CheckEventPointGacha(Consts.GACHA_ID targetId)
	{
		int num = (int)targetId;
		// Ids from 200 to 299 inclusive count as event-point gachas.
		if (num >= 200 && num <= 299)
		{
			return true;
		}
		return false;
	}

	private GachaData SearchGachaData(Consts.GACHA_ID targetId)
	{
		return EL_Singleton<GameManager>.GetInstance().SearchGachaDataByID((int)targetId);
	}

	public bool isMultiEventGacha10Len(Consts.GACHA_ID targetId)
	{
		// Requires the id to be in the multi-event range and its GachaData to have is10Len set.
		if (this.CheckMultiEventGacha(targetId))
		{
			GachaData gachaData = this.SearchGachaData(targetId);
			if (gachaData.is10Len)
			{
				return true;
			}
		}
		return false;
	}

	public bool isEventPointGacha10Len(Consts.GACHA_ID targetId)
	{
		if (this.CheckEventPointGacha(targetId))
		{
			GachaData gachaData = this.SearchGachaData(targetId);
			if (gachaData.is10Len)
			{
				return true;
			}
		}
		return false;
	}

	private bool IsValidGachaTab(GachaMenuNew.GACHATAB tab)
	{
		// Relies on enum order: any value after NONE up to and including EVENT counts as valid.
		return tab > GachaMenuNew.GACHATAB.NONE && tab <= GachaMenuNew.GACHATAB.EVENT;
	}

	public void PurchaseProsess(GachaData data, GachaManager.OnPlayCompleteDelegate handler)
	{
		// The handler is stored before the busy check, so even refusals here report 0 to this
		// caller, unlike in Play.
		this.onPlayCompleteDelegate = handler;
		if (this.state != GachaManager.STATE.NONE)
		{
			this.OnPlayComplete(0);
		}
		else if (data == null || !data.IsExistGrabBagGachaData())
		{
			this.OnPlayComplete(0);
		}
		else
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/GrabBagGachaDialog")) as GameObject;
			if (gameObject != null)
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet3, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
				gameObject.transform.parent = base.transform;
				GrabBagGachaDialog component = gameObject.GetComponent<GrabBagGachaDialog>();
				if (component != null)
				{
					string title = GameString.GetString("GRAB_BAG_GACHA_TITLE");
					string body = GameString.GetString("GRAB_BAG_GACHA_BODY");
					// An already bought bag gets a one-button dialog that starts the draw on any
					// close result. Otherwise a two-button dialog offers the purchase.
					if (data.grabBagGachaData.IsPurchased())
					{
						component.SetupGrabGachaDialog(title, body, 1);
						component.SetPurchasedUI();
						component.SetOnCloseCompleteDelegate(delegate(int result)
						{
							this.m_PurchaseGachaData = data;
							this.state = GachaManager.STATE.PLAY;
							this.obj_collider.SetActive(true);
							this.PlayPurchaseGacha();
						});
					}
					else
					{
						component.SetupGrabGachaDialog(title, body, 2);
						component.SetOnCloseCompleteDelegate(delegate(int result)
						{
							if (result == 1)
							{
								// The purchase manager is created once, parented to this object,
								// and routes its outcome to OnPurchasedComplete.
								if (this.m_PurchaseManager == null)
								{
									GameObject gameObject2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Shop/PurchaseManager")) as GameObject;
									this.m_PurchaseManager = gameObject2.GetComponent<PurchaseManager>();
									this.m_PurchaseManager.Setup(base.gameObject.transform, new Action<PurchaseManager.PURCHASE_STATE, string>(this.OnPurchasedComplete));
								}
								// A purchase still in progress cancels this request instead of
								// starting a second one.
								if (this.m_PurchaseManager.IsInProcess())
								{
									this.OnPlayComplete(0);
									return;
								}
								this.m_PurchaseGachaData = data;
								this.state = GachaManager.STATE.PLAY;
								this.obj_collider.SetActive(true);
								// State stays PLAY while the store purchase runs, until
								// OnPurchasedComplete draws or cancels.
								this.m_PurchaseManager.Purchase(data.grabBagGachaData.purchaseItemData, true);
							}
							else
							{
								this.OnPlayComplete(0);
							}
						});
					}
					// The event logo is applied only when display data and its dialog texture both
					// exist.
					GachaEventDisplayData gachaEventDisplayData = EL_Singleton<GameManager>.GetInstance().SearchMultiEventGachaDisplayData(data.evGachaMultiInfoId);
					if (gachaEventDisplayData != null && gachaEventDisplayData.grabBagDialogTexture != null)
					{
						component.SetLogoTexture(gachaEventDisplayData.grabBagDialogTexture);
					}
					component.Open();
				}
				else
				{
					// Without the dialog component the request is cancelled and the spawned object
					// destroyed.
					this.OnPlayComplete(0);
					UnityEngine.Object.Destroy(gameObject);
				}
			}
			else
			{
				this.OnPlayComplete(0);
			}
		}
	}

	private void OnPurchasedComplete(PurchaseManager.PURCHASE_STATE state, string itemID)
	{
		if (state == PurchaseManager.PURCHASE_STATE.SUCCESS)
		{
			// A success counts only if a grab-bag is still pending and the reported item id
			// matches its product id with the bundle identifier and dot removed, so <bundle>.pack1
			// becomes pack1. Every other outcome cancels through OnPlayComplete(0).
			if (this.m_PurchaseGachaData == null || !this.m_PurchaseGachaData.IsExistGrabBagGachaData())
			{
				this.ExePurchaseCancel();
			}
			else
			{
				GrabBagGachaData grabBagGachaData = this.m_PurchaseGachaData.grabBagGachaData;
				string text = grabBagGachaData.purchaseItemData.productId;
				text = text.Replace(Property.BundleIdentifier + ".", string.Empty);
				if (!string.IsNullOrEmpty(itemID) && text == itemID)
				{
					// Shows a fixed message, and the draw starts once the dialog is closed.
					Utils.ShowSimpleOkDialog("購入完了しました", delegate
					{
						this.PlayPurchaseGacha();
					});
				}
				else
				{
					this.ExePurchaseCancel();
				}
			}
		}
		else
		{
			this.ExePurchaseCancel();
		}
	}

	private void PlayPurchaseGacha()
	{
		// Takes the id from the purchased GachaData and recomputes the key, as Play does for
		// normal draws.
		this.exec_gacha_id = (Consts.GACHA_ID)this.m_PurchaseGachaData.id;
		GrabBagGachaData grabBagGachaData = this.m_PurchaseGachaData.grabBagGachaData;
		this.m_execGachaKey = DateTime.Now.ToString().GetHashCode();
		// An empty bag token keeps the previous m_execGachaToken for the request.
		if (!string.IsNullOrEmpty(this.m_PurchaseGachaData.grabBagGachaData.token))
		{
			this.m_execGachaToken = grabBagGachaData.token;
		}
		// The price sent is the bag's own costCrystal. The reply goes through OnGachaExeComplete
		// like any other draw.
		NetworkRequestManager.GetInstance().requestGachaExe((int)this.exec_gacha_id, this.m_execGachaToken, this.m_execGachaKey, grabBagGachaData.costCrystal, new NetworkRequestManager.GachaExeDelegate(this.OnGachaExeComplete));
	}

	private void ExePurchaseCancel()
	{
		this.OnPlayComplete(0);
	}
}
