/*
 * Builds and animates a reward explanation window for one banner card entry. Open first downloads
 * the boss card's middle image when there is a boss card. CreateWindow then downloads small images
 * for the reward and treasure cards. After that it either hands control back through the open
 * callback, when createFlag is false, or builds at once with Create. Downloads fill pending
 * textures, and Create swaps them into the current ones, builds line prefabs, sizes the
 * backgrounds and tweens the window open. Close tweens it shut. CreateCardShow loads the boss
 * card's big image and shows a status view while the menus are hidden. While a boss card is shown,
 * a named-coroutine loop keeps replaying a sweep animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestRewardExplainCard : MonoBehaviour
{
	/// <summary>
	/// Duration in seconds of every open and close tween.
	/// </summary>
	public const float WINDOW_SPEED = 0.15f;


	/// <summary>
	/// Local position of the first line. Each later line sits 70 lower, and each space block a line
	/// reports adds another 50.
	/// </summary>
	public const float ICON_BASE_X = 38.1f;
	public const float ICON_BASE_Y = 171.2f;
	
	private exSpriteBorder m_BlueBg;
	
	[SerializeField]
	private SysFontText questTitle;
	
	[SerializeField]
	private GameObject cardButton;
	
	[SerializeField]
	private GameObject bossCard;
	
	[SerializeField]
	private GameObject rootBG;
	[SerializeField]
	private GameObject BlueBG;
	[SerializeField]
	private GameObject BlueBgLine_Buttom;	
	[SerializeField]
	private GameObject obj_card;	
	
	/// <summary>
	/// Height of the blue background from the last Create. The next Create adds it back to the red
	/// bottom lines before subtracting the new height, so the offsets don't pile up.
	/// </summary>
	private float returnPosY = 0;
	/// <summary>
	/// Current textures are shown and freed on replacement or destroy. The next textures are filled
	/// by downloads and moved into the current slot by Create.
	/// </summary>
	private Texture2D[] m_createTextureArray = null;
	private Texture2D[] m_nextTextureArray = null;
	/// <summary>
	/// When false, CreateWindow calls the open callback instead of Create, and Create starts
	/// lineRoot at y 0 instead of -228.
	/// </summary>
	private bool        m_createFlag = false;

	[SerializeField]
	private GameObject RedBG;	
	[SerializeField]
	private GameObject RedBgLine_ButtomRight;	
	[SerializeField]
	private GameObject RedBgLine_ButtomLeft;	
	[SerializeField]
	private GameObject RedBgLine_ButtomCenter;	
	[SerializeField]
	private GameObject m_exAnimObj;

	[SerializeField]
	private GameObject lineRoot;

	[SerializeField]
	private GameObject obj_rewardTopTitle;

	[SerializeField]
	private SysFontText m_dropExplainText;



	private System.Action m_OnCompClose = null;

	private bool isCardView = false;


	private System.Action m_CompOpen = null;
	private System.Action m_cardShowCloseCimp = null;


	private TopBannerEventData.TopBannerCardData m_topBannerCardData = null;

	private Texture2D m_middleTexture = null;
	private Texture2D m_nextMiddleTexture = null;

	private QuestRewardExplain m_owner = null;
	
	/// <summary>
	/// Stops any running sweep loop by name before starting one, so repeated calls don't stack
	/// loops.
	/// </summary>
	private void CardReplaceDelay()
	{
		StopCoroutine("waitCardLightAnim");
		StartCoroutine("waitCardLightAnim" , CARD_ANIM_WAIT_TIME );
	}

	public void CardView( bool active )
	{
		isCardView = active;
	}

	public bool IsCardView()
	{
		return isCardView;
	}

	const float CARD_ANIM_WAIT_TIME = 0.5f;

	/// <summary>
	/// One pass of the loop: it waits 0.2 s, plays "sweep_ani" and polls every 0.2 s until it ends,
	/// then waits time. OnCardReplaceDelayComplete and inactiveSpec wait another 0.5 s and call
	/// CardReplaceDelay, so the cycle repeats until stopped.
	/// </summary>
	private IEnumerator waitCardLightAnim ( float time )
	{
		yield return new WaitForSeconds(0.2f);  // カード表示のアニメーション

		m_exAnimObj.GetComponent<exSpriteAnimation>().Play("sweep_ani");// 特殊演出

		while(m_exAnimObj.GetComponent<exSpriteAnimation>().IsPlaying("sweep_ani") == true)
		{
			yield return new WaitForSeconds(0.2f);
		}

		yield return new WaitForSeconds(time);  // 特殊演出残し
		
		OnCardReplaceDelayComplete();
	}


	private void OnCardReplaceDelayComplete()
	{
		StartCoroutine("inactiveSpec" , CARD_ANIM_WAIT_TIME );
	}

	private IEnumerator inactiveSpec( float time )
	{
		yield return new WaitForSeconds( time );
		CardReplaceDelay();
	}

	public float GetNextObjectPosY()
	{
		return returnPosY;
	}

	/// <summary>
	/// A result of 0 or less is treated as a failed download, and the same middle image is
	/// requested again, repeating until a positive result arrives. On success the image becomes the
	/// pending middle texture and the small images are fetched next.
	/// </summary>
	private void ImgComlete( int result, Texture2D[] textureArray , TopBannerEventData.TopBannerCardData topBannerCardData )
	{
		if( result <= 0 )
		{
			//リトライ
			NetworkRequestManager.GetInstance().requestImagesByPath( new string[]{ Cards.GetImagePath( topBannerCardData.bossCardData.middleImg ) } , new NetworkRequestManager.RecievedAllTextures(
				( int _result ,Texture2D[] _textureArray ) => 
				{ 
				ImgComlete( _result  , _textureArray , topBannerCardData); 		//イメージ画像が返ってきた時のコールバック
				} ) ,0 , false );
		}
		else
		{
			m_nextMiddleTexture = textureArray[0];
			CreateWindow( topBannerCardData );
		}
	}

	public void CardViewDeleteComp()
	{
		CardReplaceDelay();
	}

	/// <summary>
	/// Paths are gathered in order: reward cards for each rewardText index that has a cardList
	/// entry, then treasure cards. Create hands the lines this array along with a running count of
	/// images already used.
	/// </summary>
	private void CreateWindow( TopBannerEventData.TopBannerCardData topBannerCardData )
	{
		m_topBannerCardData = topBannerCardData;

		List<string> loadPath = new List<string>();

		for( int i = 0 ; i < topBannerCardData.rewardText.Count ; i++ )
		{
			//カードデータがあったら
			if( topBannerCardData.cardList.ContainsKey( i ) == false )
			{
				continue;
			}

			//カードデータ
			foreach( CardData tempCard in topBannerCardData.cardList[i] )
			{
				string path = Cards.GetImagePath(  tempCard.smallImg );
				loadPath.Add( path );
			}
		}

		foreach( CardData tempCard in topBannerCardData.treasureList )
		{
			string path = Cards.GetImagePath(  tempCard.smallImg );
			loadPath.Add( path );
		}

		// 　イメージ画像を取得
		NetworkRequestManager.GetInstance().requestImagesByPath( loadPath.ToArray() , new NetworkRequestManager.RecievedAllTextures(
			( int result ,Texture2D[] textureArray ) =>
			{
				// The result code is not checked here; the array is stored as pending either way.
				m_nextTextureArray = textureArray;
				if( false == m_createFlag )
				{
					m_CompOpen();
					return;					
				}
				Create();
		}) ,0 , false );
	}

	private void OnDestroy()
	{
		Utils.DestroyTexture( ref m_createTextureArray );
		Utils.DestroyTexture( ref m_middleTexture );
	}

	public void Create( System.Action comp = null )
	{
		if( null != comp )
		{
			m_CompOpen = comp;
		}

		// Clears lines from an earlier Create so that a rebuild doesn't add to them.
		foreach( Transform tempChild in lineRoot.transform )
		{
			Destroy( tempChild.gameObject );
		}

		var topBannerCardData = m_topBannerCardData;		//ローカル変数群に入れてローカル参照をさせる( 参照を遅くさせないための処置 ) 

		//ボスカードの設定
		if( topBannerCardData.bossCardData != null )
		{
			// Frees the shown middle texture and swaps the downloaded one in.
			Utils.DestroyTexture( ref m_middleTexture );
			m_middleTexture = m_nextMiddleTexture;
			m_nextMiddleTexture = null;

			bossCard.renderer.material.mainTexture = m_middleTexture;
			CardReplaceDelay();
			obj_card.SetActive(true);

			if( false == string.IsNullOrEmpty( topBannerCardData.dropExplain ) )
			{				
				m_dropExplainText.gameObject.SetActive( true );
				// "@@" in the drop explanation is turned into a line break.
				m_dropExplainText.Text = topBannerCardData.dropExplain.Replace("@@","\n");
			}
			else
			{
				m_dropExplainText.gameObject.SetActive( false );
			}
		}
		else
		{
			obj_card.SetActive(false);
		}

		// Same swap for the small card images: the old array is freed and the pending one becomes
		// current.
		Utils.DestroyTexture( ref m_createTextureArray );
		m_createTextureArray = m_nextTextureArray;
		m_nextTextureArray = null;
		Texture2D[] textureArray = m_createTextureArray;
		if( null == topBannerCardData )
		{
			CompOpen();
			return;
		}

		float iconPosX = ICON_BASE_X;

		// Without a boss card, the lines and rootBG are shifted 70 to the right.
		if(topBannerCardData.bossCardData == null)
		{
			iconPosX += 70f;
			rootBG.transform.localPosition = new Vector3(70f,228f,rootBG.transform.localPosition.z);
		}
		else
		{
			rootBG.transform.localPosition = new Vector3(0f,228f,rootBG.transform.localPosition.z);
		}

		questTitle.Text = topBannerCardData.questTitle;
		// lineRoot leaves rootBG while lines are added, then returns at the end with its scale
		// reset to one. rootBG's y scale can be 0 at this point, because Open sets it so when
		// createFlag is true.
		lineRoot.transform.parent = this.transform.parent.transform;
		lineRoot.transform.localScale = Vector3.one;
		// The red background is reset to its base size here, then grown by the final height
		// further down.
		RedBG.transform.localScale = new Vector3(237f,40f,1);
		RedBG.transform.localPosition = new Vector3(-23,70.7f,0);
		RedBgLine_ButtomRight.transform.localPosition += new Vector3(0,returnPosY,0);
		RedBgLine_ButtomLeft.transform.localPosition += new Vector3(0,returnPosY,0);
		RedBgLine_ButtomCenter.transform.localPosition += new Vector3(0,returnPosY,0);

		int  lineCount = 0;
		int  spaceCount = 0;
		int  reWardTextCount = 0;
		
		Vector3 pos = Vector3.zero;
		int cardNum = 0;

		//メインスプレッド生成
		for(int i = 0 ; i < topBannerCardData.rewardText.Count ; i++)
		{
        		GameObject line = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/QuestRewardExplainLine"));
        		line.transform.parent = this.transform;
        		
        		// Example: with lineCount 2 and spaceCount 1, posY = 171.2 - 140 - 50 = -18.8.
        		float posY = ICON_BASE_Y - 70f * lineCount - 50 * spaceCount;
        		line.transform.localPosition = new Vector3(iconPosX,posY, -15f);
       
        		var explainLine = line.GetComponent<QuestRewardExplainLine>();
        		explainLine.Open(
        			topBannerCardData,
        			pos,
        			lineCount,
        			textureArray,
        			cardNum
        		);

			// Running totals: space blocks push later lines down, and cardNum tells the next line
			// where its images start in textureArray.
			spaceCount += explainLine.getSpaceBlockSpace();
			cardNum += explainLine.getCardIconImgNum();


			// Each line is placed under this object first, then moved under lineRoot.
			line.transform.parent = lineRoot.transform;
			
        		lineCount++;
		}

		//トレジャーの生成
		if( topBannerCardData.treasureFlag )
		{
			GameObject line = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/QuestRewardExplainLineTreasure"));
			line.transform.parent = this.transform;
			
			float posY = ICON_BASE_Y - 70f * lineCount - 50 * spaceCount;
			line.transform.localPosition = new Vector3(iconPosX,posY, -15f);

			var explainLine = line.GetComponent<QuestRewardExplainLineTreasure>();
			explainLine.Open(
				topBannerCardData,
				textureArray,
				cardNum
				);

			spaceCount += explainLine.getSpaceBlockSpace();
			cardNum += explainLine.getCardIconImgNum();

			line.transform.parent = lineRoot.transform;
			lineCount++;
		}	

		lineRoot.transform.parent = rootBG.transform;
		lineRoot.transform.localScale = new Vector3( 1.0f , 1.0f , 1.0f );
		
		if( false == m_createFlag )
		{
			lineRoot.transform.localPosition = new Vector3(lineRoot.transform.localPosition.x,0,lineRoot.transform.localPosition.z);
		}
		else
		{
			lineRoot.transform.localPosition = new Vector3( lineRoot.transform.localPosition.x, -228f , lineRoot.transform.localPosition.z );
		}
		
		var BlueBgLine = BlueBgLine_Buttom;
		
		// Example: 3 lines and 1 space block give 210 + 50 = 260. With a boss card, a height of
		// 220 or less is raised to exactly 220.
		float blueBGHeight = lineCount * 70f + spaceCount * 50;
		
		if(topBannerCardData.bossCardData != null && blueBGHeight <= 220)
		{
			blueBGHeight = 220;
		}
		
		var adjustBlueBg = BlueBG.GetComponent<exSpriteBorder>();
		
		m_BlueBg = adjustBlueBg;
		
		// Tweens the blue border height from 10 to 10 + height + 65 through UpdateBgBlue, which
		// commits each frame's value; Close runs it back to 10.
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from", 10f,
			"to", 10f + blueBGHeight + 65,
			"time",WINDOW_SPEED,
			"onupdate","UpdateBgBlue",
			"easetype",iTween.EaseType.easeInOutQuad,
			"onupdatetarget",this.gameObject
			));
		
		iTween.MoveTo(
			BlueBgLine.gameObject,
			iTween.Hash("y",-blueBGHeight,
			            "islocal",true,
			            "time",WINDOW_SPEED,
			            "easetype",iTween.EaseType.easeInOutQuad
			            ));
		
		// The red background grows by the height and moves down by half of it, so a centred quad
		// keeps its top edge. Its texture tiles at one repeat per 112 units: 40 + 260 = 300 gives
		// 2.68.
		RedBG.transform.localScale += new Vector3(0,blueBGHeight,0);
		RedBG.transform.localPosition -= new Vector3(0, blueBGHeight/2f ,0);
		RedBG.gameObject.renderer.material.mainTextureScale = new Vector2(1, RedBG.transform.localScale.y/112);
		
		RedBgLine_ButtomRight.transform.localPosition -= new Vector3(0,blueBGHeight,0);
		RedBgLine_ButtomLeft.transform.localPosition -= new Vector3(0,blueBGHeight,0);
		RedBgLine_ButtomCenter.transform.localPosition -= new Vector3(0,blueBGHeight,0);
		returnPosY = blueBGHeight;
		
		// Opens rootBG to full y scale, then calls CompOpen when done.
		iTween.ScaleTo(
			rootBG,
			iTween.Hash("y",1,
			            "islocal",true,
			            "time",WINDOW_SPEED,
			            "easetype",iTween.EaseType.easeInOutQuad,
			            "onupdate","UpdateRootBGOpen",
			            "onupdatetarget",this.gameObject,
			            "oncomplete","CompOpen",
			            "oncompletetarget",this.gameObject
			            ));
	}

	/// <summary>
	/// Holds the y scale at 0 while the tween is at 0.1 or below.
	/// </summary>
	private void UpdateRootBGOpen()
	{
		var scale = rootBG.transform.localScale;
		if( 0.1 >= scale.y  )
		{
			rootBG.transform.localScale = new Vector3(rootBG.transform.localScale.x,0f,rootBG.transform.localScale.z);
		}
	}
	
	/// <summary>
	/// Once the closing scale reaches 0.04 or below, the tween is stopped and rootBG is set to zero
	/// height at y 228.
	/// </summary>
	private void UpdateRootBGClose()
	{
		var scale = rootBG.transform.localScale;
		if( 0.04 >= scale.y )
		{
			iTween.Stop(rootBG,"scale");
			rootBG.transform.localScale = new Vector3(rootBG.transform.localScale.x,0,rootBG.transform.localScale.z);
			rootBG.transform.localPosition = new Vector3(rootBG.transform.localPosition.x,228,rootBG.transform.localPosition.z);
		}

	}
	
	private void UpdateBgBlue( float scale )
	{
		m_BlueBg.height = scale;
		m_BlueBg.Commit();
	}

	/// <summary>
	/// Invokes the stored open callback without a null check, so m_CompOpen must be set by this
	/// point.
	/// </summary>
	private void CompOpen()
	{
		m_CompOpen();
	}
	
	/// <summary>
	/// Starts four tweens together: rootBG shrinks and moves down 10, the bottom line returns to y
	/// 65, and the blue height returns to 10. OnCloserootBG resets rootBG to y 228, and the stored
	/// callback runs when the bottom line tween completes.
	/// </summary>
	public void Close( System.Action _OnCompClose )
	{
		m_OnCompClose = _OnCompClose;
		
		iTween.ScaleTo(rootBG,
		               iTween.Hash("y" , 0,
		                           "time" , WINDOW_SPEED,
		                           "onupdate","UpdateRootBGClose",
		                           "onupdatetarget",this.gameObject,
		                           "easetype",iTween.EaseType.easeInOutQuad
		                           ));
		
		
		iTween.MoveAdd(rootBG , iTween.Hash("y",-10,
		                                    "time",WINDOW_SPEED,
		                                    "easetype",iTween.EaseType.easeInOutQuad,
		                                    "oncomplete","OnCloserootBG",
		                                    "oncompletetarget",this.gameObject
		                                    ));

		iTween.MoveTo(BlueBgLine_Buttom .gameObject,
		              iTween.Hash("y",65,
		                          "islocal",true,
		                          "time",WINDOW_SPEED,
		                          "easetype",iTween.EaseType.easeInOutQuad,
		                          "oncomplete","OnClose",
		                          "oncompletetarget",this.gameObject
		                          ));

		
		iTween.ValueTo(this.gameObject, iTween.Hash(
			"from" , m_BlueBg.height,
			"to" , 10,
			"time" , WINDOW_SPEED,
			"onupdate" , "UpdateBgBlue",
			"easetype" , iTween.EaseType.easeInOutQuad,
			"onupdatetarget" , gameObject
			));

	}

	private void OnCloserootBG()
	{
		rootBG.transform.localPosition = new Vector3(rootBG.transform.localPosition.x,228f,rootBG.transform.localPosition.z);
	}
	
	private void OnClose()
	{
		if( null != m_OnCompClose )
		{

			m_OnCompClose();
		}
	}
	
	/// <summary>
	/// Indices into the big-image array; only BIG and BIG_HIGH are read here.
	/// </summary>
	enum CardImage
	{
		BIG ,
		BIG_HIGH,
		BIG_EX01,
		BIG_EX02,
		BIG_EX03,

		MAX,
	}

	/// <summary>
	/// With createFlag, rootBG starts at zero y scale so that Create's scale tween opens it.
	/// Without it, rootBG is set to y 228. When there is a boss card, its middle image is
	/// downloaded before CreateWindow runs.
	/// </summary>
	public void Open( QuestRewardExplain owner , TopBannerEventData.TopBannerCardData topBannerCardData , System.Action _CompOpen , bool createFlag )
	{
		m_owner = owner;

		m_CompOpen = _CompOpen;
		m_createFlag = createFlag;

		//始まりの状態は0
		if( createFlag )
		{
			rootBG.transform.localScale = new Vector3(rootBG.transform.localScale.x,0f,rootBG.transform.localScale.z);
		}
		else
		{
			rootBG.transform.localPosition = new Vector3(rootBG.transform.localPosition.x,228f,rootBG.transform.localPosition.z);
		}

		List<string> loadPath = new List<string>();

		if( null != topBannerCardData.bossCardData )
		{
			loadPath.Add( Cards.GetImagePath(  topBannerCardData.bossCardData.middleImg ) );
		}
		else if( createFlag == true)
		{
			obj_card.SetActive( false );
		}
		if( loadPath.Count > 0 )
		{
			// 　イメージ画像を取得
			NetworkRequestManager.GetInstance().requestImagesByPath( loadPath.ToArray() , new NetworkRequestManager.RecievedAllTextures(
				( int result ,Texture2D[] textureArray ) => 
				{ 
					ImgComlete( result , textureArray, topBannerCardData );
				} ), 0, false );
		}
		else
		{
			CreateWindow( topBannerCardData );
		}
	}

	/// <summary>
	/// Does nothing without a boss card. A failed big-image request is retried once, and the
	/// retry's result goes straight to CompCardShow.
	/// </summary>
	public void CreateCardShow( System.Action Close )
	{
		if( null == m_topBannerCardData.bossCardData )
		{
			return;
		}

		CardData boss = m_topBannerCardData.bossCardData;

		m_cardShowCloseCimp = Close;

		List<string> pathes = new List<string>();
		pathes.Add( Cards.GetBigImagePath( (Consts.RARITY)boss.rarity , boss.bigImg ) );

		NetworkRequestManager.GetInstance().requestImagesByPath( pathes.ToArray() , new NetworkRequestManager.RecievedAllTextures(
			( int result ,Texture2D[] bigImages ) => 
		{
			if( result <= 0 )
			{
				NetworkRequestManager.GetInstance().requestImagesByPath( pathes.ToArray() , 
					new NetworkRequestManager.RecievedAllTextures( CompCardShow ) , 0 , false );
			}
			else
			{
				CompCardShow( result , bigImages );
			}
		} ) , 0 , false );
	}

	/// <summary>
	/// Shows or hides the top and bottom menus and the world manager's object, or the area
	/// manager's object when there is no world manager.
	/// </summary>
	private void ActiveOff( bool flag )
	{
		GameManager gmInstance = EL_Singleton<GameManager>.GetInstance();
		gmInstance.ActiveBottomMenu( flag );
		gmInstance.ActiveTopMenu(flag);

		if (EL_Singleton <WorldManager>.GetInstance() != null)
			EL_Singleton <WorldManager>.GetInstance().gameObject.SetActive(flag);
		else if (EL_Singleton <AreaManager>.GetInstance() != null)
			EL_Singleton <AreaManager>.GetInstance().gameObject.SetActive(flag);
	}

	/// <summary>
	/// The first big image fills both the big and the high slot. The high-definition check runs
	/// only for rarity 11 or above, and uses the second image when the array has more than one.
	/// </summary>
	private void CompCardShow( int result , Texture2D[] bigImages )
	{
		CardData boss = m_topBannerCardData.bossCardData;
		CardView( true );
		ActiveOff( false );
		SetupInfo setupInfo = new SetupInfo( boss );
		setupInfo.SetMaxParam(boss);
		setupInfo.SetMiddleCardImage( m_middleTexture );
		setupInfo.SetBigCardImage( bigImages[( int )CardImage.BIG] );
		setupInfo.SetBigHighCardImage( bigImages[( int )CardImage.BIG] );
		
		if( (null != bigImages) && (11 <= boss.rarity) )
		{
			if(bigImages.Length == 1)
			{
				setupInfo.CheckHighDefMode( bigImages[( int )CardImage.BIG] , null );
			}
			else
			{
				setupInfo.CheckHighDefMode( bigImages[( int )CardImage.BIG] , bigImages[( int )CardImage.BIG_HIGH] );
			}
		}
		else
		{
			setupInfo.bigImageHigh = null;
		}

		GameObject cardStatusWindow = (GameObject) Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
		cardStatusWindow.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().transform;
		cardStatusWindow.transform.localPosition = new Vector3(0,0,-460);
		cardStatusWindow.transform.localScale = Vector3.one;
		var cardStatusViewObj = cardStatusWindow.GetComponent<cardStatusView>();
		// When the status view closes, the menus come back, the big textures and the window are
		// destroyed, and the close callback runs if one was given.
		cardStatusViewObj.Setup(setupInfo, 
			( int statusResult ) =>
		{
			ActiveOff( true );

			for( int i = 0 ; i < bigImages.Length ; i++ )
			{
				Utils.DestroyTexture( ref bigImages[i] );
			}

			Destroy(cardStatusWindow);
			
			if( null != m_cardShowCloseCimp )
			{
				m_cardShowCloseCimp();
			}
		}, cardStatusView.TYPE.EVENTREWARD , null , false , false );

		// Links the view's legend event to the guild event quest owner when the owner chain has
		// one.
		if( null != m_owner && null != m_owner.QuestListManager )
		{
			var guildEventQuest = m_owner.QuestListManager.GuildEventQuestOwner;

			if ( null != guildEventQuest )
			{
				cardStatusViewObj.OnLegendActive += guildEventQuest.OnLegend;
			}
		}

	}
}
