/*
 * Shows a character card's detail window and, when the card allows it, lets the player pick a
 * replacement image from the server. Initialize runs the InitializeDelay coroutine once, which
 * fills the texts and stacks each non-empty section downward using the running cursor m_posY. In
 * the change view, requests are chained: reserve card list, small images, icon grid, voice
 * download, then open. Tapping an icon loads its large image and opens a sub-dialog whose
 * selection updates m_confirmCardID. Close sends that choice to the server only when it differs
 * from m_defaultSelectedCardID, then scales the window shut and calls the close delegate.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Class containing detail information of chara assigned to exSpriteBorder.
/// </summary>
public class cardStatusView_Detail : MonoBehaviour
{
	/// <summary>
	/// Called from OnCloseComplete once the close tween has finished and the object has been
	/// deactivated.
	/// </summary>
	public delegate void OnCloseWindowDelegate();

	/// <summary>
	/// Offset added to the chosen icon's local position to place the selection marker over it.
	/// </summary>
	private readonly Vector3 SELECTED_ICON_ADJUST = new Vector3(12.0f,22.0f, -2.0f);
	/// <summary>
	/// Layout values are in local units and grow downward as negative y; both blank heights are
	/// negative so adding them moves the cursor down.
	/// </summary>
	const float START_POSITION = -8.0f;
	const float TOP_BLANK_HEIGHT = -19.0f;
	const float BOTTOM_BLANK_HEIGHT = -35.0f;
	const float ICON_HEIGHT = 90.0f;
    const float ICON_HON_SPACE = 95.0f;
    /// <summary>
    /// Kept as float so dividing the card count by it is a float division, which Math.Ceiling needs
    /// to round a partial row up.
    /// </summary>
    const float ICON_HON_COUNT = 3.0f;
    /// <summary>
    /// Side length of the square BoxCollider added to each icon for touch input.
    /// </summary>
    const float ICON_TOUCH_SIZE = 80.0f;
	
	[SerializeField]
	exSpriteBorder m_detailDialog = null;
	[SerializeField]
	GameObject	m_haveIdLabel = null;
	[SerializeField]
	GameObject	m_noHaveIdLabel = null;
	[SerializeField]
	SysFontText	m_collectionId = null;
	[SerializeField]
	GameObject	m_charaBackground = null;
	[SerializeField]
	SysFontText	m_charaText = null;
	[SerializeField]
	GameObject	m_cvBackground = null;
	[SerializeField]
	SysFontText	m_cvText = null;
	[SerializeField]
	GameObject	m_eventBackground = null;
	[SerializeField]
	SysFontText	m_eventText = null;
	[SerializeField]
	GameObject	m_descriptionBackground = null;
	[SerializeField]
	SysFontText	m_descriptionText = null;

	[SerializeField]
	GameObject m_ReplaceImgBackground = null;
	[SerializeField]
	GameObject m_ReplaceImgRoot = null;
	[SerializeField]
	GameObject m_SelectedIcon = null;
    [SerializeField]
    EX2D_Button m_backButton = null;
	
	[SerializeField]
	GameObject m_window = null;
	
	/// <summary>
	/// Set on the first Initialize, so later calls only reopen the window already laid out instead
	/// of rebuilding it.
	/// </summary>
	bool m_isAlreadyInit = false;
	
	/// <summary>
	/// Running vertical layout cursor. It is never reset, so a second full layout pass would start
	/// lower.
	/// </summary>
	float m_posY;
	
	ReserveCardData[]	m_ReplaceAbleCardData;
	/// <summary>
	/// Card id the server reports as currently set; compared with m_confirmCardID on Close to
	/// decide whether a save request is needed.
	/// </summary>
	int 				m_defaultSelectedCardID = -1;
	ReserveCardData 	m_currentReserveCardData = null;
	long 				m_originUserCardID = -1;
	
	List<CardIconBase>		m_cardIconBaseList = new List<CardIconBase>();
	List<CardIconAppend>	m_cardIconAppendList = new List<CardIconAppend>();
	
	/// <summary>
	/// Index into m_ReplaceAbleCardData of the highlighted icon, first the server default, later
	/// the last tapped icon.
	/// </summary>
	int 				m_currentIdx 	= 0;
	bool 				m_IsShowChangeView = false;
    SetupInfo			originSetupInfo;
	/// <summary>
	/// Paths for the small-image request; cleared only after a successful load so a retry resends
	/// the same list.
	/// </summary>
	List<string>		m_imagePathList = new List<string>();

    /// <summary>
    /// Card id the player currently has selected in the grid.
    /// </summary>
    int m_confirmCardID = -1;

	OnCloseWindowDelegate	m_onCloseDelegate;

    /// <summary>
    /// Set while a tapped icon's large image is loading or its sub-dialog is open; blocks further
    /// taps until Open or RefreshSelectedInfo clears it.
    /// </summary>
    bool m_isOpeningDetailDialog = false;



	/// <summary>
	/// Initializes the window.
	/// _onCloseDelegate will be called when window is closed
	/// </summary>
	public void Initialize (
		SetupInfo card,
		OnCloseWindowDelegate _onCloseDelegate
	) {
        // A repeat call skips storing the new card and delegate, so the window keeps showing the
        // first card's data.
        if (m_isAlreadyInit) {
            Open();
            return;
        }
        originSetupInfo 	= card;
		m_onCloseDelegate	= _onCloseDelegate;
        m_isAlreadyInit 	= true;
        StartCoroutine(InitializeDelay(card));
    }
	
	public IEnumerator InitializeDelay(SetupInfo card) {
		//クリア
		Vector3 localPosition = Vector3.zero;

		// Cursor starts 8 units below its current value. With no sections and no change view, the
		// dialog height is 0 * 1.06 + 180 = 180.
		m_posY += START_POSITION;

		// collectionIdID を割り当て.
		if (card.m_collectionId != -1) {
			m_haveIdLabel.SetActive(true);
			m_noHaveIdLabel.SetActive(false);
			var idNumTextBuidler = new StringBuilder ();
		    string idNumText = card.m_collectionId.ToString();
		    char[] chars = idNumText.ToCharArray ();
		    // Turns each ASCII digit into its full-width form by offsetting from U+FF10
		    // (full-width zero), so 42 becomes "４２".
		    foreach (char ch in chars) {
				idNumTextBuidler.Append ((char)(0xFF10 + (ch - '0')));
		    }
			m_collectionId.Text	= idNumTextBuidler.ToString();
		} else {
			m_haveIdLabel.SetActive(false);
			m_noHaveIdLabel.SetActive(true);
		}

		if ( !string.IsNullOrEmpty( card.name ) )
		{
			m_charaText.Text	= card.name;
		}
		else
		{
			m_charaText.Text	= String.Empty;
		}
		
		if ( !string.IsNullOrEmpty( card.m_characterVoiceName ) )
		{
			StringBuilder cvText = new StringBuilder();
			string charaVoiceName = Utils.IgnoreNewLineSymbol(card.m_characterVoiceName);
			
			// Voice names separated by '|' are put one per line; the trailing newline from the
			// loop is then removed, so "A|B" becomes "A\nB".
			string[] voices = charaVoiceName.Split('|');
			
			foreach( string voice in voices )
			{
				cvText.Append( voice );
				cvText.Append("\n");
			}
			
			// The branch only runs for a non-empty name, so the builder holds at least one "\n"
			// and removing one character is always in range.
			cvText.Remove( cvText.Length - 1, 1 );
			
			m_cvText.Text		= cvText.ToString();
			
		}
		else 
		{
			m_cvText.Text		= String.Empty;
		}
			
		if ( !string.IsNullOrEmpty( card.m_firstAppearEventName ) )
		{
			m_eventText.Text	= card.m_firstAppearEventName;
		}
		else
		{
			m_eventText.Text	= String.Empty;
		}
		
		if ( !string.IsNullOrEmpty( card.m_description ) )
		{
			// "@@" in the description text marks a line break.
			m_descriptionText.Text = card.m_description.Replace("@@", "\n");
		}
		else
		{
			m_descriptionText.Text = String.Empty;
		}
		
		// 非アクティブだとサイズとれないためここで待つ.
		yield return (null);

		// Each section sets the background at the cursor, moves down 19, sets the text there, then
		// moves down by the text's y scale (used as its height) plus 35. From -8 with a scale of
		// 40: background at -8, text at -27, next cursor -102.
		if ( !string.IsNullOrEmpty( card.m_characterVoiceName ) )
		{
			localPosition 					= m_cvBackground.transform.localPosition;
			localPosition.y 				= m_posY;
			m_cvBackground.transform.localPosition	= localPosition;
            m_cvBackground.SetActive(true);
            m_posY 							+= TOP_BLANK_HEIGHT;
			
			localPosition 					= m_cvText.transform.localPosition;
			localPosition.y 				= m_posY;
			m_cvText.transform.localPosition	= localPosition;

			// テキストの分だけ下に下げる.
			m_posY 							-= m_cvText.gameObject.transform.localScale.y;
			m_posY 							+= BOTTOM_BLANK_HEIGHT;
		}
		else
		{
			m_cvBackground.SetActive(false);
		}
		
		if ( !string.IsNullOrEmpty( card.m_firstAppearEventName ) )
		{
			localPosition 					= m_eventBackground.transform.localPosition;
			localPosition.y 				= m_posY;
			m_eventBackground.transform.localPosition	= localPosition;
            m_eventBackground.SetActive(true);
            m_posY 							+= TOP_BLANK_HEIGHT;
			
			localPosition 					= m_eventText.transform.localPosition;
			localPosition.y 				= m_posY;
			m_eventText.transform.localPosition	= localPosition;
			
			// テキストの分だけ下に下げる.
			m_posY 							-= m_eventText.gameObject.transform.localScale.y;
			m_posY 							+= BOTTOM_BLANK_HEIGHT;
		}
		else
		{
			m_eventBackground.SetActive(false);
		}
		
		if ( !string.IsNullOrEmpty( card.m_description ) )
		{
			localPosition 					= m_descriptionBackground.transform.localPosition;
			localPosition.y 				= m_posY;
			m_descriptionBackground.transform.localPosition	= localPosition;
            m_descriptionBackground.SetActive(true);
            m_posY 							+= TOP_BLANK_HEIGHT;
			
			localPosition 					= m_descriptionText.transform.localPosition;
			localPosition.y 				= m_posY;
			m_descriptionText.transform.localPosition	= localPosition;
			
			// テキストの分だけ下に下げる.
			m_posY 							-= m_descriptionText.gameObject.transform.localScale.y;
			m_posY 							+= BOTTOM_BLANK_HEIGHT;
		}
		else
		{
			m_descriptionBackground.SetActive(false);
		}
		
		// The change view defers Open until the server data, images and voices arrive. The plain
		// view sizes the dialog now; a cursor at -102 gives (−8+102)*1.06+180 ≈ 279.6.
		if (card.IsShowChangeView){
			m_IsShowChangeView = true;
			SetupReplaceImgInfo(card.m_userDeckData.id);
		}else{
			m_ReplaceImgBackground.SetActive(false);
			m_SelectedIcon.SetActive(false);
            m_detailDialog.height = ((START_POSITION - m_posY)*1.06f + 180);
            Open();
        }
	}
	

	
	public void SetupReplaceImgInfo(long userCardID){
		m_originUserCardID = userCardID;
        // The response goes to OnCompletedGetImgInfo, which on failure offers a retry with the
        // same id or a jump to the fatal scene.
        NetworkRequestManager.GetInstance().requestReserveCardList(m_originUserCardID, OnCompletedGetImgInfo);
	}

    public void OnCompletedGetImgInfo(int result, ArrayList reserveCardListDelegate)
    {
        if (result < 0)
        {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TYPE_YESNO,
				result,
				(int _result) => {
					if (_result == DialogManager.RESULT_NO) {
						closeWindow();
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					} else {
						NetworkRequestManager.GetInstance().requestReserveCardList(m_originUserCardID, OnCompletedGetImgInfo);
					}
				}
			);
            return;
        }

		// Element 0 of the response is the currently set card id and element 1 the list of
		// replaceable ReserveCardData. The confirmed and default ids start equal, so an unchanged
		// Close skips the save request.
		m_confirmCardID 	= m_defaultSelectedCardID = (int)reserveCardListDelegate[0];
		ArrayList ReplaceAbleCardDataArray = (ArrayList)reserveCardListDelegate[1];
		int cardDataLength = ReplaceAbleCardDataArray.Count;
		m_ReplaceAbleCardData = new ReserveCardData[cardDataLength];
		for (int i=0;i < cardDataLength;i++) {
			m_ReplaceAbleCardData[i] = (ReserveCardData)ReplaceAbleCardDataArray[ i ];
			// Preselects the grid entry matching the server's current card. If none matches,
			// m_currentIdx keeps its previous value.
			if (m_defaultSelectedCardID == m_ReplaceAbleCardData[i].cardID) {
				m_currentIdx = i;
			}
			m_imagePathList.Add(Cards.GetImagePath(m_ReplaceAbleCardData[i].reserveCardDataSmallImg));
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(m_imagePathList, OnCompleteGetImgTexture);
	}
    
	public void OnCompleteGetImgTexture(int result, Texture2D[] textures) {
		// Success here needs a result of at least 1 and one or more textures. The retry reuses
		// m_imagePathList, which is cleared only below.
		if( result < 1 || textures.Length <= 0 )
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TYPE_YESNO,
				result,
				(int _result) => {
					if (_result == DialogManager.RESULT_NO) {
						closeWindow();
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					} else {
						NetworkRequestManager.GetInstance().requestImagesByPath(m_imagePathList, OnCompleteGetImgTexture);
					}
				}
			);
			return;
		}

		m_imagePathList.Clear();
		
		// The grid background takes the description background's x and z but the current cursor's
		// y.
		Vector3 localPosition	= m_descriptionBackground.transform.localPosition;
		localPosition.y 		= m_posY;
		m_ReplaceImgBackground.transform.localPosition = localPosition;
		m_ReplaceImgBackground.SetActive(true);
		m_SelectedIcon.SetActive(true);
		// For example 7 cards / 3 = 2.33, rounded up to 3 rows.
		int lineCount = (int)Math.Ceiling((double)(m_ReplaceAbleCardData.Length/ICON_HON_COUNT));
		float YAdjust = 45.0f;
		m_posY 					+= TOP_BLANK_HEIGHT;
		m_posY 					-= YAdjust;
		localPosition 			= m_ReplaceImgRoot.transform.localPosition;
		localPosition.y 		= m_posY;
		m_ReplaceImgRoot.transform.localPosition = localPosition;

		var cardVoiceManager = EL_Singleton<CardVoiceManager>.GetInstance();
		// Clears previously registered reserve voices so only this card list's voices are added
		// and downloaded below.
		cardVoiceManager.ReleaseReserveCardVoiceAll();

		for (int i=0;i < m_ReplaceAbleCardData.Length;i++) {
			
			CardIconBase icon = ((GameObject)Instantiate( Resources.Load("Prefabs/Card/Common/CardIcon")) ).GetComponent<CardIconBase>();
			icon.transform.parent = m_ReplaceImgRoot.transform;
			// Three columns at x = -95, 0, 95 from i % 3; the row comes from integer division i /
			// 3. Card 4 sits at (0, -90).
			icon.transform.localPosition = new Vector3(-ICON_HON_SPACE+ICON_HON_SPACE*(i%ICON_HON_COUNT),-ICON_HEIGHT * ( i / 3 ), -1.0f);
			icon.transform.localScale = Vector3.one;

			icon.SetLayer(m_ReplaceImgRoot.gameObject.layer);

            if (originSetupInfo != null)
            {
                SetupInfo info = new SetupInfo();
                info.elem = this.originSetupInfo.elem;
                info.subElem = this.originSetupInfo.subElem;
                info.rarity = this.originSetupInfo.rarity;

                // textures[i] is paired with card i, relying on the textures returning in the same
                // order as the requested paths.
                icon.SetupCardIconParam(info, textures[i]);
                
                // The overlay is parented to the icon and shows the rarity icon using the copied
                // rarity and element.
                CardIconAppend append = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
				append.SetLayer(m_ReplaceImgRoot.gameObject.layer);
                Transform xform = append.transform;
                xform.parent = icon.transform;
                xform.localPosition = new Vector3(0, 0, -1);
                xform.localScale = Vector3.one;
                CardIconAppend.OptionParam op = new CardIconAppend.OptionParam();
                op.isRarityIconEnabled = true;
                append.SetupOption(op, info.rarity, info.elem);
                
                m_cardIconAppendList.Add(append);
            }
            else
            {
                icon.SetOnlyIcon();
                icon.RefreshChara(textures[i]);
            }

			m_cardIconBaseList.Add(icon);

			if(m_ReplaceAbleCardData[i].IsHaveVoice()) {
				cardVoiceManager.AddCard(m_ReplaceAbleCardData[i]);
			}
		    
            BoxCollider bc 	            = icon.gameObject.AddComponent<BoxCollider>();
            bc.size 			        = new Vector3(ICON_TOUCH_SIZE,ICON_TOUCH_SIZE,1);
            // The button calls OnIconTaped by name on this object, passing its ButtonID, which is
            // the card's index.
            EX2D_Button auto 	        = icon.gameObject.AddComponent<EX2D_Button>();
            auto.ButtonID 		        = i;
            auto.MethodToInvoke 		= "OnIconTaped";
            auto.CallBackClass 			= this.gameObject;
            auto.UseClickSound			= true;
			icon.ForceDeactivateFrameEffect();
			icon.ForceDeactivetAttEffect();
		}
		// Net drop is rows*90 - 45 + 35; for 3 rows that is 260 units below the root, plus the 19
		// + 45 already applied above it.
		m_posY -= ((lineCount) * ICON_HEIGHT - YAdjust - BOTTOM_BLANK_HEIGHT);
        m_detailDialog.height = (START_POSITION - m_posY)*1.06f + 180;
		Vector3 windowPos = m_window.transform.localPosition;
		// Raises the window by half the grid height, 135 for 3 rows, so the taller dialog stays
		// centred.
		if (windowPos.y !=  lineCount * ICON_HEIGHT / 2) {
			m_window.transform.localPosition = new Vector3(windowPos.x ,lineCount * ICON_HEIGHT / 2,windowPos.z);

		}

		// Only when the voice download completes is the default icon highlighted and the window
		// opened.
		cardVoiceManager.DownloadReserveCardVoice(OnCompleteDownloadVoice);
	}

	private void OnCompleteDownloadVoice(){
		RefreshSelectedInfo(m_currentIdx);
		Open();
	}
	
	/// <summary>
	/// Wraps a CardData in a ReserveCardData filled in by creatyDummyData.
	/// </summary>
	private ReserveCardData CreateDummyReserveCardDataDeckData(CardData cardData){
		ReserveCardData reserveData = new ReserveCardData();
		reserveData.creatyDummyData(cardData);
		return reserveData;
	}
		
    void OnIconTaped(EX2D_Button btn){
        // Stops double taps from starting several large-image loads and sub-dialogs.
        if (m_isOpeningDetailDialog) {
            return;
        }
        m_isOpeningDetailDialog     = true;
        m_currentIdx = btn.ButtonID;
        m_currentReserveCardData = m_ReplaceAbleCardData[m_currentIdx];
        
        List<string> imgPathList = new List<string>();
		imgPathList.Add(Cards.GetImagePath(m_currentReserveCardData.reserveCardDataBigImg));
        NetworkRequestManager.GetInstance().requestImagesByPath(imgPathList, OnCompleteRequestEquipCardLargeImg);
	}

    private void OnCompleteRequestEquipCardLargeImg(int result, Texture2D[] textures) 
    {
        if (result < 1 || textures.Length <= 0)
        {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TYPE_YESNO,
				result,
				(int _result) => {
					if (_result == DialogManager.RESULT_NO) {
						closeWindow();
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					} else {
						List<string> imgPathList = new List<string>();
						imgPathList.Add(Cards.GetImagePath(m_currentReserveCardData.reserveCardDataBigImg));
						NetworkRequestManager.GetInstance().requestImagesByPath(imgPathList, OnCompleteRequestEquipCardLargeImg);
					}
				}
			);
            return;
        }
        // The large texture is stored on the chosen ReserveCardData so the sub-dialog can display
        // it.
        m_currentReserveCardData.bigTexture = textures[0];
        OpenDetailDialog();
    }
    
    private void OpenDetailDialog(){
        GameObject dialogObj = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/ReplaceCardTextureInBattleDetailDialog")));
        // The sub-dialog receives Open as its close callback, which reopens this window and clears
        // the tap guard, and OnSelected as its select callback.
        dialogObj.GetComponent<ReplaceCardTextureInBattleDetailDialog>().Initialize(m_currentReserveCardData,Open,OnSelected);
    }
    
	void OnSelected(){
		// Highlights the icon last tapped, making its card the one Close will save.
		RefreshSelectedInfo(m_currentIdx);
	}
    
	void OnCompleteRequestSetReserveCard(int result){

        if( result < 0 )
        {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TYPE_YESNO,
				result,
				(int _result) => {
					if (_result == DialogManager.RESULT_NO) {
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					} else {
						// A failed save can be retried with the same deck id and chosen card;
						// choosing No moves to the fatal scene without closing the window.
						NetworkRequestManager.GetInstance().RequestSetReserveCard(originSetupInfo.m_userDeckData.id, m_confirmCardID, OnCompleteRequestSetReserveCard);
					}
				}
			);
            return;
        }

        // Recording the saved id as the default means a later Close sends no second request.
        m_defaultSelectedCardID = m_confirmCardID;
		closeWindow();
	}
	
	private void Open()
	{
        m_isOpeningDetailDialog = false;
		// Only the y scale is animated; closeWindow tweens it back to 0. Swipe is disabled and the
		// back button registered while the window is open.
		iTween.ScaleTo(m_window, iTween.Hash( "y", 1f, "islocal", true, "easetype" , iTween.EaseType.easeInOutQuad, "time", 0.3f));
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false,this.gameObject);
        EL_Singleton<EX2D_GUIController>.I.PushBackButton(m_backButton);
	}
	
	public void Close()
	{
		// Saves only in the change view and only when the selection differs from the server's
		// value; the window closes after the save succeeds.
		if (m_IsShowChangeView && m_confirmCardID != m_defaultSelectedCardID) {
			NetworkRequestManager.GetInstance().RequestSetReserveCard(originSetupInfo.m_userDeckData.id, m_confirmCardID, OnCompleteRequestSetReserveCard);
		}else{
			closeWindow();	
		}
		
	}

	private void closeWindow()
	{
		// iTween calls OnCloseComplete by name on this object once the 0.2 second shrink ends.
		iTween.ScaleTo(
            m_window, 
            iTween.Hash(
                    "y", 0f,
                    "islocal", true,
                    "time", 0.2f,
                    "oncomplete", "OnCloseComplete",
                    "oncompletetarget", this.gameObject
            )
        );
        EL_Singleton<EX2D_GUIController>.I.RemoveBackButton(m_backButton);
	}
	
	private void OnCloseComplete()
	{
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true,this.gameObject);
        // The object is deactivated before the delegate runs, and the window stays laid out for a
        // later Initialize to reopen.
        this.gameObject.SetActive( false );
		
		if ( m_onCloseDelegate != null )
		{
			m_onCloseDelegate();
		}
	}

	

	
	private void RefreshSelectedInfo(int idx){
        m_isOpeningDetailDialog = false;
        // Returns only when idx is out of range for both lists. The loop runs over the icon list
        // alone, so out-of-range entries are never touched.
        if (m_cardIconBaseList.Count <= idx && m_cardIconAppendList.Count <= idx)
            return;
		
        for (int i=0;i < m_cardIconBaseList.Count;i++) {
            if (i == idx) {
                // The highlighted icon's card becomes the pending choice; all other icons are
                // tinted gray.
                m_confirmCardID = m_ReplaceAbleCardData[ i ].cardID;
                m_cardIconBaseList[i].SetCharaColor(Color.white);
                m_SelectedIcon.transform.localPosition = m_cardIconBaseList[i].gameObject.transform.localPosition + SELECTED_ICON_ADJUST;
            }else{
                m_cardIconBaseList[i].SetCharaColor(Color.gray);
            }
        }
	}

}
