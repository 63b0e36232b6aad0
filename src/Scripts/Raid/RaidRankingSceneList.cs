/*
 * Controls one sliding panel of a ranking screen. setData fills a ranked row with name, level,
 * rank title, formatted score, rank sprites and leader icon; setPlayerData fills the player's own
 * summary. appear and disappear move the object horizontally with iTween and call the stored
 * delegate when the move ends. The direction flag given to disappear also decides where
 * disappearComplete parks the panel for its next entry. Pressing the background passes on the user
 * ID registered by setPressedDelegate.
 */
using UnityEngine;

//---------------------------------------------------------------
// ランキングのスクロールリストのメンバー情報の制御
//---------------------------------------------------------------
public class RaidRankingSceneList : MonoBehaviour
{
	private const float APPEAR_TIME = 0.5f;						//画像が出てくるまでのアニメーション時間
	private const float DISAPPEAR_TIME = 0.5f;					//画像が消えるまでのアニメーション時間
	private const float APPEAR_POS_X = 0.0f;						//出現後のX座標位置
	private const float APPEAR_POS_X_IPHONE5 = 15.0f;			// 出現後のX座標位置(iPhone5)
	private const float DISAPPEAR_POS_X = -800.0f;				//廃棄後のX座標位置
	/// <summary>
	/// Off-screen right position, used as a target and a parking spot.
	/// </summary>
	public const float BASE_POS_X = 800.0f;						// 継続中のX座標位置

	[SerializeField] private exSprite m_rankIcon;
	[SerializeField] private GameObject m_leaderIcon;
	[SerializeField] private exSprite m_leaderIconFrame;
	[SerializeField] private exSprite m_rankTopFrame;
	[SerializeField] private GameObject m_playerFrame;
	[SerializeField] private exSpriteBorder m_otherFrame;
	[SerializeField] private GameObject m_leaderIconSSEffect;

	[SerializeField] private SysFontText m_name;
	[SerializeField] private SysFontText m_level;
	[SerializeField] private SysFontText m_rankName;
	[SerializeField] private SysFontText m_score;

	[SerializeField] private exSpriteFont m_rank;
	[SerializeField] private GameObject m_myRankChallenge;
	[SerializeField] private GameObject m_myRankNone;
	[SerializeField] private GuildEventRankCtrl m_myRankCtrl;
	[SerializeField] private SysFontText m_myScore;

	//デリゲート
	public delegate void OnAppearCompleteDelegate();
	private OnAppearCompleteDelegate m_onAppearComplete;
	public delegate void OnDisappearCompleteDelegate();
	private OnDisappearCompleteDelegate m_onDisappearComplete;
	public delegate void OnPressedDelegate( int userId );
	private OnPressedDelegate m_onPressedDelegate;

	private int m_userId;
	/// <summary>
	/// Set by disappear and read by disappearComplete to choose where to park the panel.
	/// </summary>
	private bool m_lr;

	//ランキングタイトルのスプライト名
	private static string[] m_rankIconName = new string[]
	{
		"tournament_ranking1",
		"tournament_ranking2",
		"tournament_ranking3",
	};

	//ランキング背景のスプライト名
	private static string[] m_rankFrameName = new string[]
	{
		"rankingFrame1",
		"rankingFrame2",
		"rankingFrame3",
	};
	
	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}

	public void setPressedDelegate( int userId, OnPressedDelegate _delegate )
	{
		m_userId = userId;
		// The delegate receives the stored ID, not anything from the button.
		m_onPressedDelegate = _delegate;
	}

	public void setData( string name, int level, string rankName, string score, int rank, Texture2D icon, int iconAttr, int iconRarity, bool isPlayer )
	{
		m_name.Text = name;
		m_level.Text = GameString.GetString("SYS_LV") + level.ToString();
		m_rankName.Text = rankName;
		// The localized pattern receives the score string already formatted by the caller.
		m_score.Text = string.Format( GameString.GetString("RAID_PORTAL_DAMAGE_POINT_UNION"), score );

		if( isPlayer )
		{
			m_playerFrame.SetActive( true );
			m_otherFrame.enabled = false;
		}
		else
		{
			m_playerFrame.SetActive( false );
			m_otherFrame.enabled = true;
		}
		
		//ランクを表示
		if( rank > 3 )
		{
			// Ranks above 3 use the generic sprite with the number drawn as text and no top frame.
			m_rankTopFrame.enabled = false;
			m_rankIcon.SetSprite(m_rankIcon.atlas, m_rankIcon.atlas.GetIndexByName("tournament_rankingOther"));
			m_rank.text = rank.ToString();
		}
		else
		{
			// Ranks 1 to 3 index both arrays with rank - 1, e.g. rank 2 picks tournament_ranking2
			// and rankingFrame2; rank must be at least 1 here.
			m_rankIcon.SetSprite(m_rankIcon.atlas, m_rankIcon.atlas.GetIndexByName(m_rankIconName[rank - 1]));
			m_rankTopFrame.enabled = true;
			m_rankTopFrame.SetSprite(m_rankTopFrame.atlas, m_rankTopFrame.atlas.GetIndexByName(m_rankFrameName[rank - 1]));
			m_rank.text = string.Empty;
		}

		// A null icon keeps whatever texture, frame and effect the panel already showed.
		if( icon != null )
		{
			m_leaderIcon.GetComponent<Renderer>().material.mainTexture = icon;
			m_leaderIconFrame.SetSprite( m_leaderIconFrame.atlas, m_leaderIconFrame.atlas.GetIndexByName( getIconFrameString( iconAttr, iconRarity ) ) );
			// The extra effect appears for rarity 9 and above.
			m_leaderIconSSEffect.SetActive( ( iconRarity >= 9 ) );
		}
	}


	public void setPlayerData( string name, int level, string score, Texture2D icon, int iconAttr, int iconRarity )
	{
		m_name.Text = name;
		m_level.Text = GameString.GetString("SYS_LV") + level.ToString();
		// Written raw, unlike setData, which puts the score through a localized pattern.
		m_myScore.Text = score;

		if( icon != null )
		{
			m_leaderIcon.GetComponent<Renderer>().material.mainTexture = icon;
			m_leaderIconFrame.SetSprite( m_leaderIconFrame.atlas, m_leaderIconFrame.atlas.GetIndexByName( getIconFrameString( iconAttr, iconRarity ) ) );
			m_leaderIconSSEffect.SetActive( ( iconRarity >= 9 ) );
		}
	}

	private void OnPressedBG( EX2D_Button button )
	{
		if( m_onPressedDelegate != null )
		{
			m_onPressedDelegate( m_userId );
		}
	}


	private string getIconFrameString( int iconAttr, int iconRarity )
	{
		return Utils.GetFrameName(iconAttr, iconRarity);
	}

	/// <summary>
	/// 左右から画像の出現アニメーションを開始する
	/// </summary>
	/// <param name="_delegate">アニメーション再生が終わった時に呼び出すデリゲート関数</param>
	public void appear( OnAppearCompleteDelegate _delegate )
	{
		m_onAppearComplete = _delegate;

		// The slide-in target depends on screen type; appearComplete is found by name on this
		// object when the tween ends.
		iTween.MoveTo(gameObject, iTween.Hash("x",GetAppearPosX(),"islocal",true, "time",APPEAR_TIME,"oncomplete","appearComplete","oncompletetarget",gameObject));
	}

	/// <summary>
	/// 左右に画像の消える時のアニメーションを開始する
	/// </summary>
	/// <param name="_delegate">アニメーションが終わった時に呼び出すデリゲート関数</param>
	public void disappear( OnDisappearCompleteDelegate _delegate, bool lr )
	{
		m_lr = lr;
		m_onDisappearComplete = _delegate;
		// lr true slides out to -800 (left), false slides out to +800 (right).
		iTween.MoveTo(gameObject, iTween.Hash("x",!lr ? BASE_POS_X : DISAPPEAR_POS_X,"islocal",true, "time",DISAPPEAR_TIME,"oncomplete","disappearComplete","oncompletetarget",gameObject));
	}

	//出現後の処理
	private void appearComplete()
	{
		if( m_onAppearComplete != null )
		{
			m_onAppearComplete();
		}
	}

	//消えた後の処理
	private void disappearComplete()
	{
		// Jumps to the opposite side after leaving: exit left parks at +800, exit right parks at
		// -800, so the next appear slides in from there.
		gameObject.transform.localPosition = new Vector3(!m_lr ? DISAPPEAR_POS_X : BASE_POS_X,gameObject.transform.localPosition.y,gameObject.transform.localPosition.z);
		
		if( m_onDisappearComplete != null )
		{
			m_onDisappearComplete();
		}
	}

	/// <summary>
	/// 出現座標取得
	/// </summary>
	/// <returns></returns>
	private float GetAppearPosX()
	{
		/// 9:16デバイス
		if( Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9 )
		{
			// Returns 15 for the 16:9 screen type and 0 otherwise.
			return APPEAR_POS_X_IPHONE5;
		}

		/// デフォルト
		return APPEAR_POS_X;
	}

}
