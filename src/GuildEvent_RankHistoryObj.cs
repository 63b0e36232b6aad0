/*
 * Displays one history row: banner, rank, score and event period, plus, for entries with olyInfo,
 * a team layout with a logo and team and personal medal counts. The list screen calls setData to
 * fill the row and setPosLR to shift it sideways.
 */
using System;
using UnityEngine;

public class GuildEventRankHistoryObj : MonoBehaviour {
	/// <summary>
	/// Gold, silver and bronze counts under one root that setEnableMedalView toggles.
	/// </summary>
	[Serializable]
	class MedalView {
		public GameObject root;
		public exSpriteFont goldNum;
		public exSpriteFont silverNum;
		public exSpriteFont bronzeNum;
	}

	[SerializeField]
	private	exSpriteBorder	m_bg;
	[SerializeField]
	private GameObject		m_banner;
	[SerializeField]
	private Renderer        m_teamLogo;
	[SerializeField]
	private GuildEventRankCtrl	m_rank;
	[SerializeField]
	private exSpriteFont	m_score;
	[SerializeField]
	private SysFontText		m_period;
	[SerializeField]
	private exSprite		m_tagTeam;
	[SerializeField]
	private MedalView		m_teamMedal;
	[SerializeField]
	private MedalView		m_myMedal;
	[SerializeField]
	private GameObject		m_normalRoot;
	[SerializeField]
	private GameObject		m_teamRoot;
	[SerializeField]
	private exSpriteFont	m_medalPt;

	/// <summary>
	/// Set by setData so that Start does not hide medal views that setData already switched on when
	/// setData runs before Start.
	/// </summary>
	private bool			m_isSetData = false;


	// Use this for initialization
	void Start () {
		if (!this.m_isSetData) {
			this.setEnableMedalView(false);
		}
	}

	/// <summary>
	/// The same point value feeds both m_score and m_medalPt; the normal or team layout is chosen
	/// by whether olyInfo is present.
	/// </summary>
	public void setData(
		Texture2D banner,
		PvnEventHistoryData data,
		Texture2D teamBanner = null)
	{
		this.m_banner.renderer.material.mainTexture = banner;
		this.m_rank.setValue(
			data.rank,
			GuildEventRankCtrl.Align.ALIGN_RIGHT,
			1.0f,
			-1
		);
		this.m_score.text = data.point.ToString();
		this.m_medalPt.text = data.point.ToString();
		this.m_period.Text = data.pvnEventDate;

		PvnEventHistoryData.EvOInfo evoInfo = data.olyInfo;
		this.m_isSetData = true;
		this.setEnableMedalView(evoInfo != null);
		if (this.m_normalRoot != null) {
			this.m_normalRoot.SetActive(evoInfo == null);
		}
		if (this.m_teamRoot != null) {
			this.m_teamRoot.SetActive(evoInfo != null);
		}

		if (this.m_teamLogo != null) {
			// The logo is shown only when a texture was passed.
			this.m_teamLogo.gameObject.SetActive(teamBanner != null);
			this.m_teamLogo.material.mainTexture = teamBanner;
		}

		if (evoInfo != null) {
			this.setEnableMedalView(true);
			// Counts are read as gold, silver and bronze at indices 0 to 2; shorter arrays leave
			// the previous text in place.
			if (evoInfo.teamMedals.Length >= 3) {
				this.m_teamMedal.goldNum.text = evoInfo.teamMedals[0].ToString();
				this.m_teamMedal.silverNum.text = evoInfo.teamMedals[1].ToString();
				this.m_teamMedal.bronzeNum.text = evoInfo.teamMedals[2].ToString();
			}
			if (evoInfo.personalMedals.Length >= 3) {
				this.m_myMedal.goldNum.text = evoInfo.personalMedals[0].ToString();
				this.m_myMedal.silverNum.text = evoInfo.personalMedals[1].ToString();
				this.m_myMedal.bronzeNum.text = evoInfo.personalMedals[2].ToString();
			}
		}

		// Team rows use a taller background, 130 instead of 100.
		m_bg.height = (evoInfo != null)? 130: 100;
		m_bg.Commit();
	}
	
	/// <summary>
	/// Moves relative to the current x, by +1000 for true and -1000 for false, so repeated calls
	/// add up.
	/// </summary>
	public void setPosLR( bool isRight )
	{
		int posNo = Convert.ToInt32( isRight )*2-1;
		this.gameObject.transform.localPosition = new Vector3( this.gameObject.transform.localPosition.x + posNo*1000,this.gameObject.transform.localPosition.y,this.gameObject.transform.localPosition.z );
	}
	
	private void setEnableMedalView( bool isEnable )
	{
		if (this.m_teamMedal != null && this.m_teamMedal.root != null) {
			this.m_teamMedal.root.SetActive( isEnable );
		}
		if (this.m_myMedal != null && this.m_myMedal.root != null) {
			this.m_myMedal.root.SetActive( isEnable );
		}
	}

}
