/*
 * Fills the raid ranking result panel from the damage ranking data held by GameManager: end date,
 * points gained and total, the player's rank or a ranking-down message, and an overtake count. The
 * banner image is fetched over the network by name and set as the banner's texture. If the fetch
 * fails, an error dialog either sends the game to the FATAL scene or retries the download.
 * OnButtonOK clears the banner texture and fires the caller's callback once. show waits for the
 * flag's start animation to end, then loops the flag animation at reduced speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidSceneRanking : MonoBehaviour {
	[SerializeField]
	private GameObject m_banner;
	[SerializeField]
	private SysFontText m_endTimeText;
	[SerializeField]
	private SysFontText m_restTimeText;
	[SerializeField]
	private exSpriteFont m_getPointText;
	[SerializeField]
	private exSpriteFont m_totalPointText;
	[SerializeField]
	private GuildEventRankCtrl m_ranking;
	[SerializeField]
	private exSpriteFont m_rankingText;
	[SerializeField]
	private exSpriteFont m_overtakeText;
	[SerializeField]
	private GameObject m_plucking;
	[SerializeField]
	private GameObject m_flag;
	[SerializeField]
	private Animation m_flagAnim;

	private System.Action m_onButtonOK = null;

	public void Initialize( System.Action _onButtonOK )
	{
		m_onButtonOK = _onButtonOK;

		var data = EL_Singleton<GameManager>.GetInstance().GetDefDamageRankingData();
		m_endTimeText.Text = data.endDate;
		m_restTimeText.Text = GameString.GetString( "RAID_EV_END" );
		m_getPointText.text = data.getPoint.ToString();
		m_totalPointText.text = data.totalPoint.ToString();

		// Only an orderStatus of 0 shows the numeric rank; any other value shows the
		// PVN_EV_RANKING_DOWN text and hides the overtake element.
		if (data.orderStatus == 0) {
			m_ranking.initialize(data.order, GuildEventRankCtrl.Align.ALIGN_RIGHT,1);
			if(data.upOrder != 0) {
				m_overtakeText.text = data.upOrder+GameString.GetString("PVN_EV_OVERTAKE");
			} else {
				// With no overtake count, the overtake element is hidden.
				m_plucking.SetActive(false);
			}

			var rankPos = m_ranking.transform.localPosition;
			var rankTextPos = m_rankingText.transform.localPosition;
			// Moves the rank digits and their label right as the rank gets longer. Rank 57 uses x
			// 30 and 91, rank 1234 uses 99 and 151, and ranks of 10000 or more keep the prefab
			// positions.
			if (data.order < 100) {
				rankPos.x = 30.0f;
				rankTextPos.x = 91.0f;
				m_ranking.transform.localPosition = rankPos;
				m_rankingText.transform.localPosition = rankTextPos;
			}else if (data.order < 10000) {
				rankPos.x = 99.0f;
				rankTextPos.x = 151.0f;
				m_ranking.transform.localPosition = rankPos;
				m_rankingText.transform.localPosition = rankTextPos;
			}
		} else {
			m_rankingText.text = GameString.GetString( "PVN_EV_RANKING_DOWN" );
			m_rankingText.gameObject.transform.localPosition = Vector3.zero;
			m_plucking.SetActive( false );
		}

		// An empty banner name means there is no banner, so the banner is hidden instead of
		// requested.
		if( data.rankingBannerImg != string.Empty ) {
			loadRankingBannerImage();
		} else {
			m_banner.SetActive(false);
		}
	}

	private void loadRankingBannerImage()
	{
		var data = EL_Singleton<GameManager>.GetInstance().GetDefDamageRankingData();
		NetworkRequestManager.GetInstance().requestImagesByPath( new string[] { "/coopraid/banner/" + data.rankingBannerImg + ".png" } ,
		                                                        new NetworkRequestManager.RecievedAllTextures( loadRankingImgComplete ) ); 
	}

	private void loadRankingImgComplete( int result, Texture2D[] textureArray )
	{
		// A negative result means the request failed. Dialog result 0 moves to the FATAL scene;
		// any other value requests the banner again.
		if (result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, 
			                                                                   (int _result )=>{
				if( _result == 0 ) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				} else {
					loadRankingBannerImage();
				}
			});
			return;
		}
		m_banner.renderer.material.mainTexture = textureArray[0];
	}

	private void OnButtonOK( EX2D_Button btn )
	{
		if (m_onButtonOK != null) {
			// Releases the banner texture before handing control back. Clearing the callback
			// afterwards makes later presses do nothing.
			m_banner.renderer.material.mainTexture = null;

			m_onButtonOK();
			m_onButtonOK = null;
		}
	}

	public void show(){
		StartCoroutine("checkFlagAnimation");
	}

	private IEnumerator checkFlagAnimation(){
		bool isPlayingStart = true;
		while(isPlayingStart){
			// Checks every 0.05 s. Once the start clip has ended, the loop clip plays at 0.75
			// speed and the coroutine ends.
			if(!m_flagAnim.IsPlaying("RaidSceneRanking_hata_start")) {
				isPlayingStart = false;
				m_flagAnim["RaidSceneRanking_hata_roop"].speed = 0.75f;
				m_flagAnim.Play("RaidSceneRanking_hata_roop");
			}else{
				yield return new WaitForSeconds(0.05f);
			}
		}
	}
}
