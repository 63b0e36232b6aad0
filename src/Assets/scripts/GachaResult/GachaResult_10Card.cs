/*
 * Shows the result screen of a ten-card gacha draw. initialize picks which "one more" button to
 * show for the executed gacha id, lays out one icon per result card and restores background music,
 * then a warning dialog and a tutorial talk sequence may follow. Tapping an icon locks the screen,
 * requests that card's two images, and opens a card status view once they load; closing the view
 * unlocks it. m_isLock is the state shared by the back, redraw and icon handlers, which all return
 * early while it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GachaResult_10Card : MonoBehaviour
{
	[SerializeField]
	private GameObject m_cardListCtrl;
	[SerializeField]
	private GameObject m_crystalOneMoreObject;
	[SerializeField]
	private GameObject m_eventOneMoreObject;
	[SerializeField]
	private GameObject m_eventPointOneMoreObject;
	[SerializeField]
	private GameObject m_mateOneMoreObject;

	private GameObject m_statusObj;
	private GachaUserCardData m_statusCardData;
	/// <summary>
	/// Set by OnPressedIcon, and cleared either when the image load fails or when the status view
	/// finishes closing.
	/// </summary>
	private bool m_isLock = false;

	private GameObject m_result3D;
	private GameObject m_resultHit;

	private System.Collections.Generic.List<GameObject> m_iconList = new System.Collections.Generic.List<GameObject>();

	/// <summary>
	/// Image paths for the selected card: the middle or extra image first, the big image second.
	/// The texture array returned for them is handed to SetImages in that order, and the list is
	/// cleared after each load, whether it succeeds or fails.
	/// </summary>
	private List<string> m_texturePath = new List<string>(); 


	public void initialize(){

		// One more ボタンの調整
		GachaManager gachaManager = EL_Singleton<GachaManager>.GetInstance();
		Consts.GACHA_ID gachaId = gachaManager.GetExecGachaId();
		// Each case activates exactly one of the four "one more" buttons. A default id that is
		// neither a multi-event nor an event-point ten-shot leaves all four in their scene state.
		switch (gachaId) {
			case Consts.GACHA_ID.CARD_10:
				m_crystalOneMoreObject.SetActive(true);
				m_eventOneMoreObject.SetActive(false);
				m_eventPointOneMoreObject.SetActive(false);
				m_mateOneMoreObject.SetActive(false);
				break;
			case Consts.GACHA_ID.EVENT_10:
				m_crystalOneMoreObject.SetActive(false);
				m_eventOneMoreObject.SetActive(true);
				m_eventPointOneMoreObject.SetActive(false);
				m_mateOneMoreObject.SetActive(false);
				break;
			case Consts.GACHA_ID.FRIEND_10:
				m_crystalOneMoreObject.SetActive(false);
				m_eventOneMoreObject.SetActive(false);
				m_eventPointOneMoreObject.SetActive(false);
				m_mateOneMoreObject.SetActive(true);
				break;
			default:
				if(gachaManager.isMultiEventGacha10Len(gachaId) == true){
					m_crystalOneMoreObject.SetActive(false);
					m_eventOneMoreObject.SetActive(true);
					m_eventPointOneMoreObject.SetActive(false);
					m_mateOneMoreObject.SetActive(false);
				}
				else if(gachaManager.isEventPointGacha10Len(gachaId) == true){
					m_crystalOneMoreObject.SetActive(false);
					m_eventOneMoreObject.SetActive(false);
					m_eventPointOneMoreObject.SetActive(true);
					m_mateOneMoreObject.SetActive(false);
				}
				break;
		}

		ArrayList res_list = EL_Singleton<GachaManager>.GetInstance().GetResultList();

		int idx = 0;

		bool isPresent = false;

		foreach( GachaUserCardData data in res_list )
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaIcon"));
			obj.transform.parent = m_cardListCtrl.transform;
			// The tenth card (idx 9) sits alone above a three-by-three grid formed by the first
			// nine.
			if( idx == 9){
				obj.transform.localPosition = new Vector3(0, 167, 0);
			}else{
				// idx/3 is integer division, so rows step by 90. For example, idx 4 gives (0, -23)
				// and idx 8 gives (90, -113).
				obj.transform.localPosition = new Vector3((idx%3-1)*90f, 67f - idx/3*90f, 0);
			}
			obj.transform.localScale = Vector3.one;

			GachaResultIcon icon = (GachaResultIcon)obj.GetComponent(typeof(GachaResultIcon));
			// The hash code is the key that OnPressedIcon later uses to find this card again. The
			// texture list holds two entries per card, and the icon takes the even one.
			icon.setIconData(
				data.cardData.GetHashCode(),
				EL_Singleton<GachaManager>.GetInstance().getResultTextureList()[idx*2+0],
				(Consts.RARITY)data.cardData.rarity,
				data.cardData.attr,
				data.cardData.GetSubAttribute(),
				data.cardData.race == 1,
				data.cardData.race == 2,
				data.cardData.race == 3,
				data.cardData.race == 4,
				data.cardData.plusStatus,
				data.cardData.manaPlusLimit,
				data.cardData.race == 5
			);
			icon.setDelegate(OnPressedIcon);
			m_iconList.Add(obj);

			if(data.present == true)
			{
				isPresent = true;
			}

			idx++;
		}

		// Runs after the switch so that this flag hides every "one more" button, whatever the
		// switch chose.
		if(EL_Singleton<GachaManager>.GetInstance().GetNoAgainButton()){
			m_crystalOneMoreObject.SetActive(false);
			m_eventOneMoreObject.SetActive(false);
			m_eventPointOneMoreObject.SetActive(false);
			m_mateOneMoreObject.SetActive(false);
		}

		// Main.
		{
			SoundManager.BgmParam bgmParam = EL_Singleton<GachaManager>.I.GetLastPlayBgmParam();
			if(bgmParam != null)
			{
				EL_Singleton<SoundManager>.GetInstance().PlayBgmWithParam (bgmParam);
			}
			else
			{
				EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Main);
			}

			// Called after the music change; isPresent is true if any result card is flagged as a
			// present.
			CheckTutorial(isPresent);
		}
	}

	private void CheckTutorial(bool isPresent)
	{
		bool isTutorial = EL_Singleton<GachaManager>.GetInstance().IsTutorialResult();
		bool isPlayTutorial = EL_Singleton<GameManager>.GetInstance().GetIsTutorialTenShot();

		// A present flag shows an OK dialog first. Closing it calls this method again with false,
		// so the tutorial check still runs afterwards.
		if(isPresent)
		{
			GameObject dialog = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("GACHA_WARNING_CARD_NUM"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) =>
			                                                                     {
				this.CheckTutorial(false);
			});
		}
		else
		{
			if(isTutorial)
			{
				if(isPlayTutorial)
				{
					// Both flags are cleared before the talk story opens, so it cannot be started
					// twice.
					EL_Singleton<GachaManager>.GetInstance().SetTutorialResult(false);
					EL_Singleton<GameManager>.GetInstance().SetOffTutorialTenShot();
					GameObject talkStory = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
					talkStory.transform.parent = this.transform;
					talkStory.transform.localPosition = new Vector3(0, 0, -410);
										
					StartCoroutine(this.WaitBGMDownload());
				}
			}
		}
	}

	private IEnumerator WaitBGMDownload() {
		// Polls once per frame until the full resource download has finished, then requests the
		// tutorial voices and opens the talk story when that request completes.
		while (EL_Singleton<ResourceManager>.GetInstance().IsDownloadingAll) {
			yield return null;
		}
		
		List<string> bgmList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId(), "gacha_result");
		EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(bgmList, SoundManager.VOICE_GROUP.Talk, (result) => {
			EL_Singleton<TalkStoryManager>.GetInstance().Open("gacha_result", this.gameObject);
		});
	}
	
	private void Start (){}
	
	private void Update (){}

	private void OnBackButton()
	{
		// Journal and login-bonus jumps return to the world scene. Otherwise the gacha main scene
		// is reloaded if a menu reload was requested, or the gacha menu is shown.
		if( m_isLock ){ return; }
		if(EL_Singleton<GameManager>.GetInstance().GetIsJumpFromJournalGacha())
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			return;
		}
		
		if(EL_Singleton<GameManager>.GetInstance().GetIsJumpFromLoginBonusGacha())
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			return;
		}
		
		if(EL_Singleton<GachaManager>.GetInstance().GetShouldReloadMenu())
		{
			EL_Singleton<GachaManager>.GetInstance().SetShouldReloadMenu(false);
			EL_Singleton<GameManager>.GetInstance().SetIsFromGachaResult(true);
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
		}
		else
		{
			EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.MENU, false);
		}
	}

	private void OnReGacha(){
		if( m_isLock ){ return; }
		// Repeats the same gacha id and token as the draw that produced this screen.
		EL_Singleton<GachaManager>.GetInstance().Play(EL_Singleton<GachaManager>.GetInstance().GetExecGachaId(), EL_Singleton<GachaManager>.GetInstance().GetExecGachaToken(), false, false, this.OnReGachaComplete);
	}
	private void OnReGachaComplete(int result)
	{
		// A result of zero or below leaves this screen as it is.
		if(result <= 0)
		{
			return;
		}
		
		EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.EVENT, false);
	}


	private void OnPressedIcon(int hashCode){
		if( m_isLock ){ return; }

		// Locked before the lookup; it stays locked until the images fail to load or the status
		// view closes.
		m_isLock = true;

		ArrayList res_list = EL_Singleton<GachaManager>.GetInstance().GetResultList();

		foreach( GachaUserCardData data in res_list )
		{
			// Cards are matched by hash code, and the first match wins.
			if( data.cardData.GetHashCode() == hashCode )
			{
				m_statusCardData = data;

				//1枚目
				string middleImgPath = null;
				// Rarity 9 and above uses the extra image path; lower rarities build a
				// "card/middle" path.
				if( data.cardData.rarity >= 9 )
				{
					m_texturePath.Add(Cards.GetExtraImagePath(data.cardData.middleImg));
				}
				else
				{
					middleImgPath = "card/middle/" + data.cardData.middleImg + ".png";
					m_texturePath.Add(middleImgPath);
				}
				//2枚目
				m_texturePath.Add(Cards.GetBigImagePath((Consts.RARITY)data.cardData.rarity, data.cardData.bigImg));
				
				this.loadStatusTexture();
				break;
			}
		}
	}


	private void loadStatusTexture() {
		NetworkRequestManager.GetInstance().requestImagesByPath(m_texturePath.ToArray(), loadStatusTextureComplete);
	}
	
	private void loadStatusTextureComplete( int result, Texture2D[] texList )
	{
		// On failure the paths are cleared and the lock is released, so another icon can be
		// tapped.
		if( result < 0 )
		{
			m_texturePath.Clear();
			m_isLock = false;
			return;
		}
		
		this.bootStatusView( this.m_statusCardData, texList );
	}
	
	private void bootStatusView(GachaUserCardData data, Texture2D[] texList)
	{
#region
		UserCardData card = data.cardData;
		var setupInfo = new SetupInfo((UserDeckData)card);

		setupInfo.SetExpInfo( card.nowLvExp, card.nextExp );
		setupInfo.SetImages(texList, card.rarity);

		//MaxParameterSet
		if( card.race != 0 && EL_Singleton<PlayersStatus>.GetInstance().getMaterialBoxStatus() == 3 )
		{
			setupInfo.SetMaxParam(card);
		}

		m_statusObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
		m_statusObj.transform.parent = gameObject.transform;
		// The z offset of -400 places the view in front of the icon grid.
		m_statusObj.transform.localPosition = new Vector3(0, 0, -400f);
		m_statusObj.transform.localScale = new Vector3(1f, 1f, 1f);
		m_statusObj.GetComponent<cardStatusView>().Setup(setupInfo, OnCardStatusViewCloseComplete, cardStatusView.TYPE.GACHA_RESULT);
		AtlasBundleManager manager = EL_Singleton<AtlasBundleManager>.GetInstance();
		if( manager != null )
		{
			manager.DestroyAtlasTextureHavingNoReferenceCount();
		}
		
		// Unused atlases and assets are released once the status view has taken the textures, and
		// the path list is reset for the next tap.
		Resources.UnloadUnusedAssets ();
		texList=null;
		m_texturePath.Clear();
#endregion
	}
	
	void OnCardStatusViewCloseComplete(int result)
	{
		// Closing the view removes it and lifts the lock that OnPressedIcon set.
		Destroy(m_statusObj);
		m_isLock = false;
	}

}
