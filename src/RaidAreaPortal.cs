/*
 * Sets up the raid area top screen in Setup by choosing one of three layouts from the event info
 * in RaidAreaDataHolder. These are a no-event image with tips, a special-event parts prefab, or
 * the standard event panel with points, reward and images. Info blocks are placed at fixed heights
 * above the bottom edge of the UI camera view. Buttons gathered in m_ButtonList are switched on
 * and off together by StartAnimation and StopAnimation. A ticker image loops through slide-in,
 * hold, fade-out and reset via chained iTween callbacks, and the stamp edit button opens an editor
 * behind a fade.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// レイドエリアのトップ画面制御クラス.
/// </summary>
public class RaidAreaPortal : MonoBehaviour
{
	/// <summary>アネモネ（期間非開催用）.</summary>
	[SerializeField]	private GameObject m_Anemone = null;
	/// <summary>開催予定なし用イメージ.</summary>
	[SerializeField]	private GameObject m_AnemoneImg = null;
	/// <summary>開催予定なし用テキスト枠.</summary>
	[SerializeField]	private GameObject m_AnemoneTextFrame = null;
	/// <summary>開催予定なし用テキスト.</summary>
	[SerializeField]	private SysFontText m_AnemoneText = null;
	/// <summary>アネモネ（期間開催用）.</summary>
	[SerializeField]	private GameObject m_EventParts = null;
	/// <summary>残り時間表記エリア.</summary>
	[SerializeField]	private GameObject m_LastTimeArea = null;
	/// <summary>残り時間.</summary>
	[SerializeField]	private exSpriteFont m_LastTime = null ;
	/// <summary>現在の自分の貢献度ポイント親.</summary>
	[SerializeField]	private GameObject m_PointInfo = null;
	/// <summary>合計ポイント.</summary>
	[SerializeField]	private exSpriteFont m_TotalPoint = null;
	/// <summary>次の特典までのポイント.</summary>
	[SerializeField]	private exSpriteFont m_nextPoint = null;
	/// <summary>報酬付き.</summary>
	[SerializeField]	private GameObject m_rewardGO = null;
	/// <summary>報酬画像.</summary>
	[SerializeField]	private exSprite m_rewardImg = null;
	/// <summary>報酬テキスト.</summary>
	[SerializeField]	private exSpriteFont m_rewardText = null;
	/// <summary>一番下のゲームルールボタン.</summary>
	[SerializeField]	private GameObject m_RuleBUtton = null;
	/// <summary>イベントの後ろ画像.</summary>
	[SerializeField]	private Renderer m_BannerImage = null;
	/// <summary>イベントの説明の帯の画像.</summary>
	[SerializeField]	private Renderer m_TickerImage = null;
	/// <summary>背景左側で手前にいるキャラの画像.</summary>
	[SerializeField]	private Renderer m_CharacterImage = null;
	/// <summary>戻るボタン.</summary>
	[SerializeField]	private GameObject m_BackButton = null;
	/// <summary>報酬テキスト文言.</summary>
	[SerializeField]	private GameObject m_nextPointLabel = null;
	/// <summary>コンプリートの文字.</summary>
	[SerializeField]	private GameObject m_CompleteImg = null;
	/// <summary>キャラ画像の基準位置オブジェクト.</summary>
	[SerializeField]	private Transform m_CharaImagePivot = null;

	/// <summary>ルールボタン調整用のポジションY.</summary>
	public const float RULE_BUTTON_ADJUST_POS_Y = 116f;
	/// <summary>ポイント表示形態調整用のポジションY.</summary>
	public const float POINT_INFO_ADJUST_POS_Y = 128f;
	/// <summary>クエストの残りの時限表示Yポジション調整.</summary>
	public const float LAST_TIME_ADJUST_POS_Y = 185f;

	/// <summary>帯のアニメーションに必要な初期値.</summary>
	private const float TICKER_ENTER_POS_X = 600f;
	/// <summary>帯のアニメーションに必要な開始地点.</summary>
	private const float TICKER_TARGET_POS_X = 30f;
	/// <summary>帯のアニメーションに必要な終了地点.</summary>
	private const float TICKER_EXIT_POS_X = -500f;

	/// <summary>特殊事情のイベント地点調整用ポジションY.</summary>
	private const float LZ_POINT_ADJUST_POS_Y = 179f;

	/// <summary>LZ情報ボタン調整用ポジションY.</summary>
	private const float LZ_INFO_BUTTON_ADJUST_POS_Y = 115f;

	/// <summary>LZ帯のアニメーションに必要な初期値.</summary>
	private const float LZ_TICKER_ENTER_POS_X = 400;
	/// <summary>LZ帯のアニメーションに必要な開始地点.</summary>
	private const float LZ_TICKER_TARGET_POS_X = 50;

	/// <summary>ボタン一覧.</summary>
	private List<EX2D_Button> m_ButtonList = new List<EX2D_Button>();
	/// <summary>現在ティッカーアニメーションが実行中かどうか.</summary>
	private bool m_IsTickerAnimationRunning = false;

	/// <summary>ティッカーの開始Xポジション.</summary>
	private float m_TicketEnterPosX = TICKER_ENTER_POS_X;
	/// <summary>ティッカーの到達Xポジション.</summary>
	private float m_TicketTargetPosX = TICKER_TARGET_POS_X;

    /// <summary>ボイスがかかるキャラタッチエリアコントローラ.</summary>
    [SerializeField] private RaidPortalCharaTapController m_TapVoiceCtrl;

	/// <summary>
	/// 初期化上
	/// </summary>
	public void Setup()
	{
		// The back button is registered first. The rule button, special-event info buttons and
		// stamp button are added later in Setup, so StopAnimation and StartAnimation toggle them
		// all together.
		AddButtonToList(m_BackButton);
		
		Camera UICamera = EL_Singleton<GameManager>.GetInstance().UICamera;

		// World point of the UI camera's bottom-right viewport corner. Its y is the base for every
		// AdjustInfo offset, and the point also anchors the character pivot.
		Vector3 bottomRightPosition = UICamera.ViewportToWorldPoint( new Vector3(1,0,0));

		RaidAreaDataHolder raidAreaData = EL_Singleton<RaidAreaDataHolder>.GetInstance();

		RaidAreaData.EventInfo eventData = EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo;


		// A null event info selects the no-event layout, a nonzero spEventType selects the special
		// parts, and anything else selects the standard event panel.
		if ( eventData == null )
		{
			//イベントがない場合はアネモネを出す

			m_EventParts.SetActive (false);

			m_Anemone.SetActive (true);

			m_AnemoneImg.transform.position = UICamera.ViewportToWorldPoint( new Vector3(1,0,0));

			// Zeroing local z after placing by world point keeps the image on this object's plane.
			Vector3 AnemoneImgLocalPosition = m_AnemoneImg.transform.localPosition;
			AnemoneImgLocalPosition.z = 0;
			m_AnemoneImg.transform.localPosition = AnemoneImgLocalPosition;

			//Tips文言を出しておく
			m_AnemoneText.Text = raidAreaData.GetTipsString();

			// The text frame is placed 300 left of and 135 above the image only when the tips text
			// is non-empty; otherwise it is hidden.
			if( !string.IsNullOrEmpty(m_AnemoneText.Text))
			{
				//文言がある場合はテキスト枠を配置する
				m_AnemoneTextFrame.transform.localPosition = new Vector3(AnemoneImgLocalPosition.x - 300, AnemoneImgLocalPosition.y + 135,-1);
			}
			else
			{
				m_AnemoneTextFrame.SetActive (false);
			}
        }
        else if (eventData.spEventType != 0)
        {
            // Only the two listed types build UI. Any other nonzero value leaves this branch with
            // nothing added.
            switch ((RaidAreaData.EventInfo.SP_EVENT_TYPE)eventData.spEventType)
            {
                case RaidAreaData.EventInfo.SP_EVENT_TYPE.LZ:
                    GenSpecialEventUI(bottomRightPosition.y);
                    break;
                case RaidAreaData.EventInfo.SP_EVENT_TYPE.HKT:
                    GenSpecialEventUIWithoutTicker(bottomRightPosition.y);
                    break;
            }

        }
        else
        {
            m_Anemone.SetActive(false);

            m_EventParts.SetActive(true);

            //イベントの残り時間入れる
            m_LastTime.text = eventData.limitMsg;
            m_LastTime.Commit();

            //現在の自分のポイント
            m_TotalPoint.text = eventData.currentPoint.ToString();
            m_TotalPoint.Commit();

            //次のご褒美まで
            m_nextPoint.text = (eventData.totalScore.nextPoint - eventData.currentPoint).ToString();
            // Points still needed for the next reward: nextPoint 1000 with currentPoint 750 shows
            // 250.
            m_nextPoint.Commit();

            // Stays true when no reward icon name is found for the reward type, which swaps the
            // reward display for the complete image.
            bool isCompleted = true;
            //次に獲得できる報酬の説明文
            string iconSpriteName = Utils.GetRewardIconSpriteName(eventData.totalScore.rewardType);
            if (!string.IsNullOrEmpty(iconSpriteName))
            {
                isCompleted = false;

                m_rewardImg.SetSprite(m_rewardImg.atlas, m_rewardImg.atlas.GetIndexByName(iconSpriteName));
                m_rewardText.text = eventData.totalScore.rewardText;
                m_rewardText.Commit();
            }

            if( isCompleted )
            {
                m_rewardGO.SetActive(false);
                m_nextPointLabel.SetActive(false);
                m_CompleteImg.SetActive(true);
            }

            //背景イメージ
            m_BannerImage.material.mainTexture = raidAreaData.GetBannerImg();
            m_BannerImage.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
            // adjustScale sizes each quad to its texture at 100 pixels per unit.
            adjustScale(m_BannerImage);

            //説明のテロップ枠
            m_TickerImage.material.mainTexture = raidAreaData.GetTickerImg();
            m_TickerImage.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
            adjustScale(m_TickerImage);

            //背景左側の手前キャラ
            m_CharacterImage.material.mainTexture = raidAreaData.GetCharaImg();
            m_CharacterImage.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
            adjustScale(m_CharacterImage);

            m_CharaImagePivot.position = bottomRightPosition;

            Vector3 pivotTemp = m_CharaImagePivot.localPosition;
            pivotTemp.z = 0;
            m_CharaImagePivot.localPosition = pivotTemp;

            // Shifts the character left by half its texture width and up by half its height, so a
            // 256x512 texture moves by -128 and +256. The division is on integers, so odd sizes
            // round down.
            Vector3 tempVec = m_CharacterImage.transform.localPosition;
            tempVec.x = tempVec.x - m_CharacterImage.material.mainTexture.width / 2;
            tempVec.y = tempVec.y + m_CharacterImage.material.mainTexture.height / 2;
            tempVec.z = 0;
            m_CharacterImage.transform.localPosition = tempVec;

            if (m_TapVoiceCtrl != null)
            {
                m_TapVoiceCtrl.Init();
            }

            //残り時間
            AdjustInfo(m_LastTimeArea, bottomRightPosition.y, LAST_TIME_ADJUST_POS_Y);

            //現在の自身のポイント
            AdjustInfo(m_PointInfo.gameObject, bottomRightPosition.y, POINT_INFO_ADJUST_POS_Y);

            // Starts the ticker loop for the standard layout only. The special layout with a
            // ticker starts its loop in GenSpecialEventUI.
            PreparationTickerAnimation();
        }

        //下のゲームルールボタン
        AdjustInfo(m_RuleBUtton, bottomRightPosition.y, RULE_BUTTON_ADJUST_POS_Y);

        // The rule button is positioned and registered in every layout.
        AddButtonToList(m_RuleBUtton);

        // The stamp edit button is created only when isEnableStampShout returns true.
        if (EL_Singleton<PlayersStatus>.GetInstance().isEnableStampShout())
        {
            GenerateStampEditButton();
        }
    }

	/// <summary>指定イメージに合わせてスケールを調節する.</summary>
	/// <param name="target">対象レンダラー.</param>
	private void adjustScale(Renderer target)
	{
		float width = target.material.mainTexture.width/100f;
		float height = target.material.mainTexture.height/100f;

		// A 512x256 texture gives a scale of (5.12, 2.56, -10).
		target.transform.localScale = new Vector3(width, height, -10);
	}

	/// <summary>
	/// ボタンリストに引数のボタンを追加する
	/// </summary>
	/// <param name="buttonGO">Button game object.</param>
	private void AddButtonToList(GameObject buttonGO)
	{
		// Null objects and objects without an EX2D_Button are skipped, so the list holds only
		// buttons.
		if( buttonGO == null )
		{
			return;
		}
		EX2D_Button button = buttonGO.GetComponent<EX2D_Button>();
		if( button != null )
		{
			m_ButtonList.Add(button);
		}
	}

	/// <summary>
	/// 参照オブジェクトのポジションを調整する
	/// </summary>
	/// <param name="targetGO">Target game object.</param>
	/// <param name="basePosY">Base position y.</param>
	/// <param name="adjustY">Adjust y.</param>
	private void AdjustInfo(GameObject targetGO, float basePosY, float adjustY)
	{
		// Only world y changes: it becomes the screen bottom y plus the offset. For example,
		// LAST_TIME_ADJUST_POS_Y places the time area 185 units above the bottom edge.
		Vector3 temp = targetGO.transform.position;
		temp.y = basePosY + adjustY;
		targetGO.transform.position = temp;
	}

	/// <summary>
	/// アニメーションの前に位置と値を代入しておく
	/// </summary>
	private void PreparationTickerAnimation()
	{
		if( m_TickerImage == null )
		{
			return;
		}
		// Resets alpha to opaque and moves the ticker back to its enter x before each slide-in.
		// ExitAnimation calls this method again on completion, so the cycle repeats.
		m_TickerImage.material.color = Color.white;
		Vector3 tmpVec = m_TickerImage.transform.localPosition;
		tmpVec.x = m_TicketEnterPosX;
		m_TickerImage.transform.localPosition = tmpVec;
		EnterAnimation();
	}

	/// <summary>
	/// アニメーション開始の時に呼ばれる
	/// </summary>
	private void EnterAnimation()
	{
		if( m_TickerImage == null )
		{
			return;
		}
		// Slides to the target x plus half the texture width, so a 400-wide texture with target 30
		// ends at x 230. The move waits 1 s and takes 0.8 s, then iTween calls ExitAnimation by
		// name.
		iTween.MoveTo(m_TickerImage.gameObject,
		              iTween.Hash
		              (
		               "x",m_TicketTargetPosX + m_TickerImage.material.mainTexture.width/2,
		               "isLocal",true,
			           "time",0.8,
			           "delay",1.0f,
			           "easetype",iTween.EaseType.easeOutCubic,
			           "oncomplete","ExitAnimation",
			           "oncompletetarget",gameObject
		));
		// Set when the loop starts and cleared only by StopAnimation, so StartAnimation does not
		// start a second loop.
		m_IsTickerAnimationRunning = true;
	}

	/// <summary>
	/// アニメーション中の時にアルファ値を変更して行く
	/// </summary>
	/// <param name="value">Value.</param>
	private void OnUpdateTickerAlpha(float value)
	{
		// Receives each value from the fade tween in ExitAnimation and applies it as the ticker's
		// alpha.
		m_TickerImage.material.color = new Color(1,1,1,value);
	}

	/// <summary>
	/// フェードアウトする時に呼ばれる
	/// </summary>
	private void ExitAnimation()
	{
        if (m_TickerImage == null)
        {
            return;
        }
        // Holds the ticker for 5 s, fades it out over 0.8 s, then calls PreparationTickerAnimation
        // to restart the cycle.
        iTween.ValueTo(
            gameObject,
            iTween.Hash(
            "from", 1.0f,
            "to", 0.0f,
            "time", 0.8,
            "delay", 5.0f,
            "easetype", iTween.EaseType.easeOutCubic,
            "onupdate", "OnUpdateTickerAlpha",
            "oncomplete", "PreparationTickerAnimation",
            "oncompletetarget", gameObject
            ));
    }


    /// <summary>
    /// 戻るボタンを押した時
    /// </summary>
    private void OnBackButton()
	{
		// Ignored while a network request is in progress.
		if ( NetworkRequestManager.GetInstance().isConnecting() )
		{
			return;
		}
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
	}

	/// <summary>
	/// ルールを押した時.
	/// </summary>
	private void OnRuleButton()
	{
		// The notification prefab is instantiated before NotificationManager is used. The page
		// opened is the host joined with the rule path from the raid area data.
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));

		EL_Singleton<NotificationManager>.GetInstance().Open( AbstractNetworkAction.HOST + EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.ruleUrl,GameString.GetString("COOP2P_ROOM_RULE_TITLE"),true);
	}

	/// <summary>
	/// タッチイベントを止めたりアニメーションをとめたりする
	/// </summary>
	public void StopAnimation()
	{
		// Disables every registered button. It then stops tweens on the ticker object and parks it
		// fully opaque at the same on-screen x that EnterAnimation targets.
		if( m_ButtonList != null )
		{
			if( m_ButtonList.Count > 0 )
			{
				for( int i = 0; i < m_ButtonList.Count ; ++i)
				{
					m_ButtonList[i].ButtonEnable = false;
				}

			}
		}
		if( m_TickerImage.gameObject == null )
		{
			return;
		}
		iTween.Stop(m_TickerImage.gameObject);
		m_IsTickerAnimationRunning = false;
		m_TickerImage.material.color = Color.white;
		Vector3 tmpVec = m_TickerImage.transform.localPosition;
		tmpVec.x = m_TicketTargetPosX + m_TickerImage.material.mainTexture.width/2;
		m_TickerImage.transform.localPosition = tmpVec;
	}

	/// <summary>
	/// タッチ操作とイベントアニメーション再開
	/// </summary>
	public void StartAnimation()
	{
		// Re-enables every registered button, and restarts the ticker loop only if StopAnimation
		// marked it as not running.
		if( m_ButtonList != null )
		{
			if( m_ButtonList.Count > 0 )
			{
				for( int i = 0; i < m_ButtonList.Count ; ++i)
				{
					m_ButtonList[i].ButtonEnable = true;
				}
				
			}
		}
		if( m_IsTickerAnimationRunning )
		{
			return;
		}
		PreparationTickerAnimation();
	}
	
	/// <summary>
	/// 特殊事情型のレイドイベントのUIを生成表示
	/// </summary>
	/// <param name="baseY">Base y.</param>
	public void GenSpecialEventUI( float baseY )
	{
		m_Anemone.SetActive(false);
		// The special parts are parented under this object at local z -1. Their info button is
		// raised 231 above the screen bottom and registered, and their time area and point info
		// are placed at fixed offsets like the standard ones.
		GameObject instance = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Area/Raid/EventPortalParts/Lz/LzPortalParts"));
		Transform transform = instance.transform;
		transform.parent = gameObject.transform;
		transform.localPosition = new Vector3( 0, 0, -1 );
		transform.localScale = Vector3.one;

		LzPortalParts lzParts = instance.GetComponent<LzPortalParts>();

		lzParts.Setup();

		GameObject go = lzParts.GetInfoButton();

		if( go != null )
		{
			AdjustInfo( go, baseY, 231);
			AddButtonToList( go );
		}

		GameObject go_lt = lzParts.GetLastTimeArea();

		if( go_lt != null )
		{
			AdjustInfo( go_lt, baseY, LZ_POINT_ADJUST_POS_Y);
		}
		
		GameObject go_pi = lzParts.GetPointInfo();

		if( go_pi != null )
		{
			AdjustInfo( go_pi.gameObject, baseY, POINT_INFO_ADJUST_POS_Y);
		}

		// The parts' ticker replaces m_TickerImage, so the loop, StopAnimation and StartAnimation
		// all act on it. The enter and target x are set to 400 and 50 before the loop starts.
		m_TickerImage = lzParts.GetTickerImage();
		SetTicketAnimationPosX( LZ_TICKER_ENTER_POS_X, LZ_TICKER_TARGET_POS_X );
		PreparationTickerAnimation();
	}

    /// <summary>
    /// ティッカーがないタイプの特殊事情
    /// </summary>
    /// <param name="baseY">Base y.</param>
    public void GenSpecialEventUIWithoutTicker(float baseY)
    {
        m_Anemone.SetActive(false);
        GameObject instance = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Area/Raid/EventPortalParts/HKT/HKTPortalParts"));
        Transform transform = instance.transform;
        transform.parent = gameObject.transform;
        transform.localPosition = new Vector3(0, 0, -1);
        transform.localScale = Vector3.one;



        HKTPortalParts hktParts = instance.GetComponent<HKTPortalParts>();

        hktParts.Setup(baseY);

        GameObject go = hktParts.GetInfoButton();

        if (go != null)
        {
            AddButtonToList(go);
        }

        // This layout also hands over its ticker image but starts no loop here. StartAnimation can
        // start one later, because the running flag is still false.
        m_TickerImage = hktParts.GetTickerImage();
    }

	/// <summary>
	/// ティッカーの表示位置調整用Xポジションを制御
	/// </summary>
	/// <param name="enterPosX">Enter position x.</param>
	/// <param name="targetPosX">Target position x.</param>
	public void SetTicketAnimationPosX( float enterPosX, float targetPosX )
	{
		// Sets the x values read by PreparationTickerAnimation, EnterAnimation and StopAnimation.
		// It must be called before the loop starts for the first slide to use them.
		m_TicketEnterPosX = enterPosX;
		m_TicketTargetPosX = targetPosX;
	}

	/// <summary> スタンプ加工ボタンの作成.</summary>
	private void GenerateStampEditButton()
	{
		// Placed at local (-170, 140, -20) under this object and registered so it is toggled with
		// the other buttons.
		GameObject instance = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/StampEditing/StampEditButton"));
		Transform transform = instance.transform;
		transform.parent = gameObject.transform;
		transform.localPosition = new Vector3(-170, 140, -20);
		
		StampEditButton stampEditButton = instance.GetComponent<StampEditButton>();
		if( stampEditButton != null )
		{
			stampEditButton.SetOnPressedAction(OnPressedStampEditButton);
		}
		
		AddButtonToList(instance);
	}

	/// <summary> スタンプ加工ボタンをタップされたときのコールバック.</summary>
	private void OnPressedStampEditButton()
	{
		// Fades out the masking menu first, then builds the stamp editor under the GUI controller
		// at local z -430. Closing the editor fades the menu back in.
		EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu(() => {
			GameObject instance = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/StampEditing/StampEditingManager"));
			instance.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().gameObject.transform;
			instance.transform.localPosition = new Vector3(0, 0, -430);

			EL_Singleton<StampEditingManager>.I.Open(() => {
				EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(null);
			});
		});
	}
}
