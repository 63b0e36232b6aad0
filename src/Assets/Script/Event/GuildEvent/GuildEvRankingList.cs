/*
 * Fills one row of a ranking list with a member's name, level, rank title, score, placement and
 * card icon. It can also fill the player's own summary row, and it slides the row in and out
 * horizontally. Ranks 1 to 3 get a dedicated medal icon and top frame, while higher ranks get a
 * generic icon and a numeric label. The card icon is created from a prefab on first use and reused
 * by later calls. The slide tweens call back into this object by method name when they finish, and
 * those handlers then run the caller's delegate. A press on the background reports the user id
 * stored by setPressedDelegate.
 */
using UnityEngine;

public class GuildEvRankingList : MonoBehaviour
{
	//--------------------static---------------------------
	private const float APPEAR_TIME = 0.5f;
	private const float DISAPPEAR_TIME = 0.5f;
	private const float APPEAR_POS_X = 0.0f;
	private const float APPEAR_POS_X_IPHONE5 = 15.0f;
	/// <summary>
	/// The off-screen positions are mirrored (-800 and +800), so a row that leaves on one side ends
	/// up parked on the other.
	/// </summary>
	private const float DISAPPEAR_POS_X = -800f;
	public const float BASE_POS_X = 800f;
	
	//--------------------Instance---------------------------
	[SerializeField]exSprite m_rankIcon = null;
	[SerializeField] GameObject m_LeaderIconBase = null;
	CardIconBase m_CharaIcon = null;

	
	[SerializeField]exSprite m_rankTopFrame = null;
	[SerializeField]exSpriteBorder m_playerFrame = null;
	[SerializeField]exSpriteBorder m_otherFrame = null;
	[SerializeField]SysFontText m_name = null;
	[SerializeField]SysFontText m_level = null;
	[SerializeField]SysFontText m_rankName = null;
	[SerializeField]SysFontText m_score = null;
	[SerializeField]exSpriteFont m_rank = null;
	
	[SerializeField] GameObject m_myRankChallenge = null;
	[SerializeField] GameObject m_myRankNone = null;
	[SerializeField] GuildEventRankCtrl m_myRankCtrl = null;
	[SerializeField] exSpriteFont m_myScore = null;
	
	/// <summary>
	/// Set by setPressedDelegate and passed unchanged to the pressed delegate.
	/// </summary>
	private int m_userId;
	/// <summary>
	/// Remembers the exit direction so disappearComplete knows where to park the row once the tween
	/// ends.
	/// </summary>
	private bool m_lr;
	/// <summary>
	/// Indexed by rank-1, so entry 0 belongs to rank 1; both arrays cover ranks 1 to 3 only.
	/// </summary>
	static private string[] m_rankIconName = new string[3]{"tournament_ranking1","tournament_ranking2","tournament_ranking3"};
	static private string[] m_rankFrameName = new string[3]{"rankingFrame1","rankingFrame2","rankingFrame3"};
	private OnPressedDelegate m_onPressedDelegate = null;
	private OnAppearCompleteDelegate m_onAppearComplete = null;
	private OnDisappearCompleteDelegate m_onDisappearComplete = null;

	public delegate void OnPressedDelegate(int userId);
	public delegate void OnAppearCompleteDelegate();
	public delegate void OnDisappearCompleteDelegate();

	public void setPressedDelegate(int userId, OnPressedDelegate _delegate)
	{
		m_userId = userId;
		m_onPressedDelegate = _delegate;
	}

	public void setData(string name, int level, string rankName, int score, int rank, Texture2D iconTexture, int iconAttr, int iconSubAttr, int iconRarity, bool isPlayer)
	{
		m_name.Text = name;
		m_level.Text = GameString.GetString("SYS_LV") + level.ToString();
		m_rankName.Text = rankName;
		m_score.Text = string.Format(GameString.GetString("SYS_RANK_POINT_UNION"), score);
		
		//プレイヤーフレームかどうか
		if(isPlayer){
			m_playerFrame.enabled = true;
			m_otherFrame.enabled = false;
		}else{
			m_playerFrame.enabled = false;
			m_otherFrame.enabled = true;
		}
		//枠切り替え
		if(rank > 3){
			m_rankTopFrame.enabled = false;
			m_rankIcon.SetSprite(m_rankIcon.atlas, m_rankIcon.atlas.GetIndexByName("tournament_rankingOther"), false);
			m_rank.text = rank.ToString();
		}else{
			m_rankIcon.SetSprite(m_rankIcon.atlas, m_rankIcon.atlas.GetIndexByName(m_rankIconName[rank-1]), false);
			m_rankTopFrame.enabled = true;
			m_rankTopFrame.SetSprite(m_rankTopFrame.atlas, m_rankTopFrame.atlas.GetIndexByName(m_rankFrameName[rank-1]), false);
			m_rank.text = "";
		}

		// The icon is created only on the first call and is placed at the origin of
		// m_LeaderIconBase; later calls just reapply the element, sub-element and rarity with the
		// new texture.
		if(m_CharaIcon == null)
		{
			GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/Card/Common/CardIcon") );
			m_CharaIcon = obj.GetComponent<CardIconBase>();
			m_CharaIcon.transform.parent = m_LeaderIconBase.transform;
			m_CharaIcon.transform.localPosition = Vector3.zero;
		}

		SetupInfo setupInfo = new SetupInfo();
		setupInfo.elem = iconAttr;
		setupInfo.subElem = iconSubAttr;
		setupInfo.rarity = iconRarity;
		m_CharaIcon.SetupCardIconParam(setupInfo, iconTexture);
	}
	
	public void setPlayerData(int level, string rankName, int score, int rank, Texture2D iconTexture, int iconAttr, int iconSubAttr, int iconRarity )
	{
		// Rank 0 and -1 hide the numeric rank and show a text message instead; any other value is
		// drawn right-aligned by m_myRankCtrl.
		if(rank == 0)
		{
			// 未挑戦
			m_myRankChallenge.SetActive(false);
			m_myRankNone.SetActive(true);
			m_myRankNone.GetComponent<SysFontText>().Text = GameString.GetString("PVN_EV_NOT_CHALLENGE");
		}
		else if(rank == -1)
		{
			// 圏外
			m_myRankChallenge.SetActive(false);
			m_myRankNone.SetActive(true);
			m_myRankNone.GetComponent<SysFontText>().Text = GameString.GetString("PVN_EV_RANKING_DOWN");
		}
		else
		{
			// ランク値
			m_myRankChallenge.SetActive(true);
			m_myRankNone.SetActive(false);
			m_myRankCtrl.setValue(rank, GuildEventRankCtrl.Align.ALIGN_RIGHT, 1.0f);
		}

		m_myScore.text = score.ToString();

		// Same lazy creation as in setData, so either method may be called first.
		if(m_CharaIcon == null)
		{
			GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/Card/Common/CardIcon") );
			m_CharaIcon = obj.GetComponent<CardIconBase>();
			m_CharaIcon.transform.parent = m_LeaderIconBase.transform;
			m_CharaIcon.transform.localPosition = Vector3.zero;
		}

		SetupInfo setupInfo = new SetupInfo();
		setupInfo.elem = iconAttr;
		setupInfo.subElem = iconSubAttr;
		setupInfo.rarity = iconRarity;
		m_CharaIcon.SetupCardIconParam(setupInfo, iconTexture);

	}
		
	/// <summary>
	/// Does nothing until setPressedDelegate has supplied a delegate.
	/// </summary>
	private void OnPressedBG(EX2D_Button button)
	{
		if(m_onPressedDelegate != null)
		{
			m_onPressedDelegate(m_userId);
		}
	}

	public void appear(OnAppearCompleteDelegate _delegate)
	{
		m_onAppearComplete = _delegate;
		// iTween calls appearComplete by name on this GameObject after APPEAR_TIME seconds.
		iTween.MoveTo(this.gameObject, iTween.Hash(
				"x", GetAppearPosX(),
				"islocal", true,
				"time", APPEAR_TIME,
				"oncomplete", "appearComplete",
				"oncompletetarget", this.gameObject));
	}

	public void disappear(OnDisappearCompleteDelegate _delegate, bool lr)
	{
		m_lr = lr;
		m_onDisappearComplete = _delegate;
		// With lr false the row exits toward +800, and with lr true toward -800.
		iTween.MoveTo(this.gameObject, iTween.Hash(
				"x", !lr ? BASE_POS_X : DISAPPEAR_POS_X,
				"islocal", true,
				"time", DISAPPEAR_TIME,
				"oncomplete", "disappearComplete",
				"oncompletetarget", this.gameObject));
	}

	private void appearComplete()
	{
		if(m_onAppearComplete != null)
		{
			m_onAppearComplete();
		}
	}

	private void disappearComplete()
	{
		// The row is snapped to the opposite edge: after leaving toward +800 it is parked at -800,
		// and vice versa, so the next appear slides in from the side it did not leave by.
		this.gameObject.transform.localPosition = new Vector3(!m_lr ? DISAPPEAR_POS_X : BASE_POS_X, this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z);
		
		if(m_onDisappearComplete != null)
		{
			m_onDisappearComplete();
		}
	}

	private float GetAppearPosX()
	{
		// Only the 16:9 Android screen type gets the 15 offset; every other type returns 0.
		if(Utils.getAndroidScreenType() != Utils.AndroidScreenType.AndroidScreenType_16_9)
		{
			return APPEAR_POS_X;
		}
		return APPEAR_POS_X_IPHONE5;
	}

}
