/*
 * Builds and runs a scrolling panel that explains event quest rewards. SetUp creates button, card,
 * drop and alert objects from prefabs under a swipe parent, stacks them vertically and records
 * swipe limits. ListOpen then scales the panel open, and when that finishes the tabs, difficulty
 * switch and swipe control are enabled. Touches are turned into viewport points and raycast
 * through the scroll camera to find EX2D_Button ids: negative ids show the enlarged card, and
 * other ids load that entry's card data, lay the objects out again and widen the swipe range.
 * requestButtonFlag and isCardClose keep card switches from overlapping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;

public class QuestRewardExplain : MonoBehaviour
{
	/// <summary>
	/// Horizontal offset that moves swipe_parent_root off screen while its children are built;
	/// SetUp adds it and later subtracts it in the card callback, which also adds 50 to y.
	/// </summary>
	const float EVACUAT_POS_X = 20000;

	/// <summary>
	/// Base y of the button block; RejustPosition works the card's position down from it.
	/// </summary>
	const float CARD_BASE_Y = 218;				//オブジェクトの座標の基礎
	const float CARD_SPACE_Y = -364;			//オブジェクトの座標の間隔
	/// <summary>
	/// Gap added below the card before the drop object is placed.
	/// </summary>
	const float BORDER_HEIGHT = 5;				//次のオブジェクトの座標までの間隔
	const float QUEST_REWARD_BUTTON_TOP = 309.5f;		//ボタンの先頭の座標の基礎まで
	const float QUEST_REWARD_BUTTON_HEIGHT = 64;		//ボタンの1当たりのの座標の基礎の間隔
	/// <summary>
	/// Extra space added below the drop object, on top of its text height, before the alert is
	/// placed.
	/// </summary>
	const float QUEST_REWARD_DROP_HEIGHT = 71;			//ボタンの1当たりのの座標の基礎の間隔

	public const float DEFAULT_THRESHOLD = 16.0f;		//スワイプ検出に使用するしきい値のデフォルト値

	/// <summary>
	/// Set true before each card switch; when both the close callback and RewardOpenComp fire, the
	/// first only clears it and the second calls Create.
	/// </summary>
	private bool isCardClose = true;					//クイック入力対策

	/// <summary>
	/// Set in OnCompSwipeOpen; OnButtonPressed_Close ignores presses until the open animation has
	/// finished.
	/// </summary>
	bool boolOnCompSwipeOpenFlag = false;				//スワイプ用の変数

	[SerializeField]
	private Camera m_scrollListCamera;					//スワイプカメラ

	/// <summary>
	/// Invoked by OnButtonPressed_Close as soon as the close tweens start, without waiting for
	/// them, and by closeWait after its delay.
	/// </summary>
	private System.Action OnCloseComp;					//クローズ完了した時の親階層への通知

	[SerializeField]
	private GameObject swipe_parent;					//スワイプするオブジェクトの親

	[SerializeField]
	private GameObject swipe_parent_root;				//スワイプする前段の親

	[SerializeField]
	private GameObject window_left_tab;					//左タブ

	[SerializeField]
	private GameObject window_rught_tab;				//右タブ

	[SerializeField]
	private TouchCollision m_touchCollision;			//タッチ判定

	/// <summary>
	/// Cleared while OnTouch handles a touch so that a second touch arriving mid-handling returns
	/// early.
	/// </summary>
	private bool m_pressEnable = true;					//タッチ判定のフラグ
	
	/// <summary>
	/// Card entries per difficulty; a button id is the index into the current mode's list.
	/// </summary>
	private Dictionary<DifficultyMode, ArrayList> m_CardStatusDict = new Dictionary<DifficultyMode, ArrayList>();

	private QuestRewardExplainButton m_questRewardExplainButton;	//ボタンクラス

	private GameObject m_questRewardExplainCardObj;					//カードオブジェクト

	private QuestRewardExplainCard m_questRewardExplainCard;		//カードクラス

	private GameObject m_questRewardExplainDropObj;					//ドロップ情報オブジェクト

	private QuestRewardExplainDrop m_questRewardExplainDrop;		//ドロップ情報クラス

	private GameObject m_questRewardExplainAlertObj;				//注意書きオブジェクト

	/// <summary>
	/// Set when a button id is accepted and cleared in Open after the new card is built; while set,
	/// further buttons and closing are ignored.
	/// </summary>
	bool requestButtonFlag = false;										//リクエスト中かの判定

	[SerializeField]
	private GameObject window_obj;										//枠線オブジェクト

	[SerializeField]
	private SoundManager.SE ClickSoundIndex;		//ボタン押下時の効果音

	private QuestListManager m_QuestListManager;

	/// <summary>
	/// Current difficulty; SetUp chooses it, with Normal as the fallback, and SwitchDifficultyMode
	/// changes it.
	/// </summary>
	private DifficultyMode m_RewardPageMode;

	[SerializeField]
	private GameObject m_BannerImage;

	/// <summary>
	/// Swipe bounds built in SetUp and updated in Open; they reach the swipe controller only in
	/// OnCompSwipeOpen.
	/// </summary>
	private EX2D_SwipeController.SwipeInfo swipeinfo;

	/// <summary>
	/// QuestListManagerを取得する
	/// </summary>
	public QuestListManager QuestListManager
	{
		get
		{
			return m_QuestListManager;
		}
	}

	/// <summary>
	/// リストを閉じるボタンが押された
	/// </summary>
	private void OnButtonPressed_Close()
	{		
		// Closing is refused before opening completes and while a card switch is still running.
		if (!boolOnCompSwipeOpenFlag || requestButtonFlag)
		{
			return;
		}

		// Also refused while the enlarged card view is showing.
		if (m_questRewardExplainCardObj != null && m_questRewardExplainCard.IsCardView())
		{
			return;
		}

		//スワイプを戻す
		isCloseMove = true;

		//タブ非表示
		window_left_tab.SetActive(false);
		window_rught_tab.SetActive(false);

		//スワイプオブジェクトを戻す
		iTween.ScaleTo(swipe_parent_root, iTween.Hash("y", 0.0f, "time", 0.4f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompSwipeClose", "oncompletetarget", this.gameObject));

		//スワイプカメラを戻す
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0.05f, "to", -0.05f, "time", 0.1, "onupdate", "UpdateSqipeCamera", "easetype", iTween.EaseType.easeInOutQuad, "onupdatetarget", this.gameObject));

		//枠線を戻す
		iTween.ScaleTo(window_obj, iTween.Hash("y", 0.0f, "time", 0.4f, "easetype", iTween.EaseType.easeInOutQuad));

		// The parent is notified now, while the scale tweens are still running.
		OnCloseComp();
	}

	/// <summary>
	/// スワイプ用カメラの位置を更新
	/// </summary>
	/// <param name="y"></param>
	private void UpdateSqipeCamera(float y)
	{
		// Only the viewport y changes, so the camera slides vertically as the tween value runs
		// from 0.05 to -0.05.
		m_scrollListCamera.rect = new Rect(m_scrollListCamera.rect.x, y, m_scrollListCamera.rect.width, m_scrollListCamera.rect.height);
	}

	/// <summary>
	/// スワイプ用オブジェクトを戻した終了した
	/// </summary>
	private void OnCompSwipeClose()
	{
		// Lets OnButton show the enlarged card again.
		isCloseMove = false;
	}

	/// <summary>
	/// True from the start of closing until the scale tween completes; OnButton will not open the
	/// enlarged card meanwhile.
	/// </summary>
	bool isCloseMove = false;				//クローズ中か


	//競合対策
	private IEnumerator closeWait()
	{
		// Waits 0.1 seconds before notifying the parent.
		yield return new WaitForSeconds(0.1f);

		// 親の解除処理を呼ぶ
		OnCloseComp();
	}
	
	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="_OnCloseComp">
	/// </param>
	public void SetUp(TopBannerEventData topBannerEventData, System.Action _OnCloseComp, GameObject bannerImage, System.Action _OnSetUpComp, QuestListManager questListManager)
	{
		// Store instance
		m_QuestListManager = questListManager;

		// With false and no menu created yet, this call does nothing.
		SetSwitchModeButtonActive(false);

		//枠線のスケールを0にしておく
		window_obj.transform.localScale = new Vector3(window_obj.transform.localScale.x, 0.0f, window_obj.transform.localScale.z);
		
		QuestRewardExplain questRewardExplain = this;

		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();

		// タイトルバナーを反映
		if(m_BannerImage != null)
		{
			// The passed banner's texture takes priority; the game manager's event banner is used
			// otherwise, and nothing changes if m_BannerImage is unset.
			if (bannerImage != null)
			{
				m_BannerImage.renderer.material.mainTexture = bannerImage.transform.renderer.material.mainTexture;
			}
			else if (gameManager != null)
			{
				m_BannerImage.renderer.material.mainTexture = gameManager.eventQuestTopBanner;
			}
		}

		m_CardStatusDict = topBannerEventData.getCardStatusDict();
		// The Normal fallback must exist in the dictionary, because the lookup below throws
		// KeyNotFoundException for a missing key.
		m_RewardPageMode = gameManager.GetCurrentDifficultyMode();
		//情報のない難易度の場合は普通をデフォルト値にする
		if (!m_CardStatusDict.ContainsKey(m_RewardPageMode))
		{
			m_RewardPageMode = DifficultyMode.Normal;
		}

		SwitchTextureColorByMode(m_RewardPageMode);

		//初期状態のカード情報 通常クエスト
		ArrayList currentPartsStatus = m_CardStatusDict[m_RewardPageMode];

		//タッチ判定を用意
		m_touchCollision.Initialize(this.gameObject, "OnTouch", "OnSwipe", DEFAULT_THRESHOLD);
		m_touchCollision.transform.localPosition = new Vector3(5, 185, 1);
		m_touchCollision.transform.localScale = new Vector3(1, 1.5f, 1);

		//クローズ時のコールバック
		OnCloseComp = _OnCloseComp;		

		//スワイプ用オブジェクトを画面外へ
		this.swipe_parent_root.transform.localPosition += new Vector3(EVACUAT_POS_X, 0, 0);
		
		//ボタンを生成
		GameObject questRewardExplainButton = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Quest/QuestRewardExplainButton"));
		questRewardExplainButton.transform.parent = swipe_parent.transform;
		questRewardExplainButton.transform.localPosition = new Vector3(0, CARD_BASE_Y, -1);

		m_questRewardExplainButton = questRewardExplainButton.GetComponent<QuestRewardExplainButton>();
		// The list must hold at least one entry, since element 0 becomes the initial card.
		m_questRewardExplainButton.Open(currentPartsStatus, topBannerEventData.buttonLayoutType);


		//カード関連生成 初期状態は常時生成リストの0番目
		TopBannerEventData.TopBannerCardData ExplainCardData = currentPartsStatus[0] as TopBannerEventData.TopBannerCardData;

		GameObject questRewardExplainCard = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Quest/QuestRewardExplainCard"));
		questRewardExplainCard.transform.parent = swipe_parent.transform;

		m_questRewardExplainCard = questRewardExplainCard.GetComponent<QuestRewardExplainCard>();
		// Everything after the card has finished opening runs in this callback: drop and alert
		// creation, layout and swipe bounds. Until it runs, m_questRewardExplainCardObj stays
		// null, so OnButton and closing treat the card as absent.
		m_questRewardExplainCard.Open(questRewardExplain, ExplainCardData, () => {
			m_questRewardExplainCardObj = questRewardExplainCard;

			//スクロールオブジェクト生成
			
			m_questRewardExplainDropObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Quest/QuestRewardExplainDrop"));
			m_questRewardExplainDropObj.transform.parent = swipe_parent.transform;

			m_questRewardExplainDrop = m_questRewardExplainDropObj.GetComponent<QuestRewardExplainDrop>();
			m_questRewardExplainDrop.Open(topBannerEventData.rewardDrop);


			m_questRewardExplainAlertObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Quest/QuestRewardExplainAlert"));
			m_questRewardExplainAlertObj.transform.parent = swipe_parent.transform;

			QuestRewardExplainAlert QuestRewardExplainAlert = m_questRewardExplainAlertObj.GetComponent<QuestRewardExplainAlert>();
			QuestRewardExplainAlert.Open(topBannerEventData.rewardAlert);



			// Needs the card, drop and alert all created, because it reads sizes from each.
			RejustPosition();

			//配置したスワイプ用オブジェクトを画面内に戻す
			this.swipe_parent_root.transform.localPosition += new Vector3(-EVACUAT_POS_X, 50, 0);


			//スワイプ情報を作成
			EX2D_SwipeController.SwipeInfo info = new EX2D_SwipeController.SwipeInfo();
			info.target = swipe_parent;
			info.type = EX2D_SwipeController.SwipeInfo.TYPE.Y;
			info.pos_min = new Vector2(0, -1820);
			// The lower swipe bound moves by the alert's depth; for example, an alert at y -900
			// gives pos_max.y = 900 + (-1820) = -920.
			info.pos_max = new Vector2(0, -m_questRewardExplainAlertObj.transform.localPosition.y + info.pos_min.y);
			info.pos_min_limit = new Vector2(-2000, -1820);
			swipeinfo = info;

			//スワイプ用オブジェクトは一応スケール0にしておく
			swipe_parent_root.transform.localScale = new Vector3(swipe_parent_root.transform.localScale.x, 0.0f, swipe_parent_root.transform.localScale.z);
			// The panel is invisible at scale 0 until ListOpen scales it to 1.
			_OnSetUpComp();
		}, true);

	}

	/// <summary>
	/// オブジェクトの配置調整をする
	/// </summary>
	private float RejustPosition()
	{
		// Places the card below the buttons; with a space index of 2, the result is 218 - (64 * 2
		// + 309.5) = -219.5.
		float parentButtonpos = CARD_BASE_Y - ((QUEST_REWARD_BUTTON_HEIGHT * m_questRewardExplainButton.GetButtonSpaceIndex()) + QUEST_REWARD_BUTTON_TOP);
		
		Vector3 objectpos = new Vector3(0, parentButtonpos, -1);
		m_questRewardExplainCardObj.transform.localPosition = objectpos;
		// Each object goes below the previous one, by that object's reported height plus a fixed
		// gap.
		objectpos.y -= (m_questRewardExplainCard.GetNextObjectPosY() + BORDER_HEIGHT);
		m_questRewardExplainDropObj.transform.localPosition = objectpos;
		objectpos.y -= (m_questRewardExplainDrop.GetTextScaleY() + QUEST_REWARD_DROP_HEIGHT);
		m_questRewardExplainAlertObj.transform.localPosition = objectpos;

		// The alert's y is the bottom of the content, which Open uses as the swipe limit.
		return objectpos.y;
	}


	/// <summary>
	/// リストを開いた時
	/// </summary>

	public void ListOpen()
	{
		m_scrollListCamera.orthographicSize = 255;

		// How much the UI camera's orthographic size exceeds 400; at 500 this is 100, which raises
		// the rect's y by 0.11 and cuts its height by 0.16.
		float bannerScale = EL_Singleton<GameManager>.GetInstance().UICamera.orthographicSize - 400.0f;
		
		//カメラの位置を調整する
		
		m_scrollListCamera.rect = new Rect(m_scrollListCamera.rect.x, m_scrollListCamera.rect.y + (bannerScale * 0.0011f), m_scrollListCamera.rect.width, m_scrollListCamera.rect.height - (bannerScale * 0.0016f));
		
		//スワイプオブジェクトの親のオブジェクトを開く
		iTween.ScaleTo(swipe_parent_root, iTween.Hash("y", 1.0f, "time", 0.4f, "easetype", iTween.EaseType.easeOutCubic, "oncomplete", "OnCompSwipeOpen", "oncompletetarget", this.gameObject));

		//枠線を開く
		iTween.ScaleTo(window_obj, iTween.Hash("y", 1.0f, "time", 0.4f, "easetype", iTween.EaseType.easeOutCubic));
	}

	/// <summary>
	/// オープン終了した時
	/// </summary>
	private void OnCompSwipeOpen()
	{
		//タブ表示
		window_left_tab.SetActive(true);
		window_rught_tab.SetActive(true);

		// From here on, closing is allowed.
		boolOnCompSwipeOpenFlag = true;

		SetSwitchModeButtonActive(true);

		//スワイプを検出できるように
		EL_Singleton<EX2D_SwipeController>.GetInstance().ResetEnable();
		// The controller is reset first, then given the bounds computed after layout.
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(swipeinfo);
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, swipe_parent);
	}


	private void OnTouch(TouchCollision.TouchParam param)
	{
		//連打対策
		if (!m_pressEnable)
		{
			return;
		}
		m_pressEnable = false;

		Vector3 pos = param.pos;
		Vector3 hitCollPos = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f);
		hitCollPos.y = 1911.0f;

		// The lower-left corner, pushed a further 80 units down; endPos is the upper-right corner.
		Vector3 beginPos = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f) - new Vector3(param.hitColl.width / 2, param.hitColl.height / 2, 0) + new Vector3(0, -80, 0);
		Vector3 endPos = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f) + new Vector3(param.hitColl.width / 2, param.hitColl.height / 2, 0);

		#region Androidタブレット対策
		// On wide Android screens the area is widened by 50 units on each side, which changes the
		// x scaling below.
		if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.WIDE)
		{
			beginPos += Vector3.left * 50;
			endPos += Vector3.right * 50;
		}
		#endregion Androidタブレット対策

		Vector2 size = new Vector2(endPos.x - beginPos.x, endPos.y - beginPos.y);

		// The offset from the centre is divided by the half-size to give -1..1, then shifted to
		// 0..1; a touch exactly at the centre's x becomes 0.5.
		Vector2 vec = new Vector2((float)((pos.x - hitCollPos.x) / (size.x / 2.0f)), (float)((pos.y - hitCollPos.y) / (size.y / 2.0f)));
		vec = (vec + new Vector2(1.0f, 1.0f)) / 2.0f;

		pos.x = vec.x;
		pos.y = vec.y;
		// Places the viewport point at the camera's z minus its near clip distance.
		pos.z = (this.m_scrollListCamera.transform.position.z - this.m_scrollListCamera.nearClipPlane);
		
		Ray ray = this.m_scrollListCamera.ViewportPointToRay(pos);
		RaycastHit hit;
		EX2D_Button button;
		// The ray reaches 1000 units; only a collider carrying EX2D_Button plays the click sound
		// and dispatches its id.
		if (Physics.Raycast(ray, out hit, 1000.0f))
		{
			button = hit.collider.GetComponent<EX2D_Button>();
			if (button != null)
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE(ClickSoundIndex);
				OnButton(button.ButtonID);
			}
		}
		m_pressEnable = true;
	}


	/// <summary>
	/// ダミーボタンを押した時
	/// </summary>
	/// <param name="id"></param>
	public void OnButton(int id)
	{
		//カード
		if (id <= -1)
		{
			if (m_questRewardExplainCardObj != null && !isCloseMove)
			{
				// The swipe content is hidden while the enlarged card shows, and the callback
				// restores it.
				this.swipe_parent.SetActive(false);
				m_questRewardExplainCard.CreateCardShow(() => {
					this.swipe_parent.SetActive(true);
					m_questRewardExplainCard.CardViewDeleteComp();
					m_questRewardExplainCard.CardView(false);
				});

			}
		}
		//ボタン
		else if (0 <= id)
		{
			// Ignores a press while the previous switch has not reached Open.
			if (requestButtonFlag)
			{
				return;
			}
			
			requestButtonFlag = true;
			
			m_questRewardExplainButton.OnButton(id);
			
			isCardClose = true;
			
			//クラスにセットした差分データを基に情報を取得しクラスにデータのみのセットを行う
			SetExplain(id);
			//切り替えが始まるのでとりあえず非表示にする
			m_questRewardExplainDropObj.SetActive(false);
			m_questRewardExplainAlertObj.SetActive(false);
			//カードが切り替わるタイミングに合わせてボタンを押した時の処理を行う
			if (m_questRewardExplainCardObj != null)
			{
				// The close callback takes part in the two-way isCardClose handshake with
				// RewardOpenComp.
				m_questRewardExplainCard.Close(() =>
				{
					//クローズが最初は動いていないので対策用
					if (!isCardClose)
					{
						//Createが始まるので操作を不可能にしておく
						m_questRewardExplainCard.Create(() =>
						{
							Open();
						});
					}
					isCardClose = false;
				});
			}
		}
	}

	/// <summary>
	/// Completion of the card data load in SetExplain; it runs the same handshake as the close
	/// callback.
	/// </summary>
	private void RewardOpenComp()
	{
		//クローズが最初は動いていないので対策用
		if (!isCardClose)
		{
			//Createが始まるので操作を不可能にしておく
			m_questRewardExplainCard.Create(() =>
			{
				Open();
			});
		}
		isCardClose = false;
	}
	
	/// <summary>
	/// 開けた時の処理
	/// </summary>
	private void Open()
	{
		m_questRewardExplainDropObj.SetActive(true);
		m_questRewardExplainAlertObj.SetActive(true);

		// Laid out again because the new card's height may differ.
		float bottom = RejustPosition();

		//新しいオブジェクトの位置が確定したのでスワイプのフィールドを変更
		EX2D_SwipeController.SwipeInfo info = new EX2D_SwipeController.SwipeInfo();
		info = swipeinfo;
		// Same formula as in SetUp, recomputed with the new bottom.
		info.pos_max = new Vector2(0, -bottom + swipeinfo.pos_min.y);
		swipeinfo = info;

		// Accepts button presses and closing again.
		requestButtonFlag = false;
	}

	/// <summary>
	/// ID番目の情報を取得する
	/// </summary>
	/// <param name="id"></param>
	private void SetExplain(int id)
	{
		// The id must be within the current mode's list; otherwise the ArrayList indexer throws
		// ArgumentOutOfRangeException.
		TopBannerEventData.TopBannerCardData currentPartsStatus = m_CardStatusDict[m_RewardPageMode][id] as TopBannerEventData.TopBannerCardData;		//ID番目のデータを取得する

		//差分データを渡すのはクラス内で行う
		m_questRewardExplainCard.Open(this, currentPartsStatus, () => {
			RewardOpenComp();
		}, false);
	}


	// 難易度切り替え
	private void SwitchDifficultyMode(DifficultyMode newMode)
	{
		// 難易度別に表示情報を切り替え
		ArrayList currentPartsStatus = m_CardStatusDict[newMode];

		m_RewardPageMode = newMode;
		// Keeps the previous layout type so the rebuilt button list looks the same.
		int reservePreviousButtonLayoutType = m_questRewardExplainButton.GetButtonLayoutType();
		m_questRewardExplainButton.ClearAll();
		m_questRewardExplainButton.Open(currentPartsStatus, reservePreviousButtonLayoutType);

		// Selects the first entry of the new difficulty through the normal button path.
		OnButton(0);


		SwitchTextureColorByMode(newMode);

		// Lays out at once using the card's current height; Open lays out again after the new card
		// is created.
		RejustPosition();
	}
	

	public void SetSwitchModeButtonActive(bool active)
	{
		// The menu is created lazily on the first activation.
		if(active && m_QuestListMenu == null)
		{
			CreateQuestListMenu();
		}
		
		if(m_QuestListMenu != null)
		{
			if(active)
			{
				// URLイベント専用の難易度ボタンのUX指定
				m_QuestListMenu.SetupSwitchModeButton(m_RewardPageMode, m_CardStatusDict.Keys.ToArray(), null, SwitchDifficultyMode, SwitchModeButton.Direction.UP);
			}
			
			// The switch button is shown only when more than one difficulty has data.
			m_QuestListMenu.SetActiveSwitchModeButton(active && m_CardStatusDict.Count > 1);
		}
	}
	
	private QuestListMenu m_QuestListMenu = null;
	
	private void CreateQuestListMenu()
	{
		GameObject _questListMenu = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Quest/QuestListMenu"));
		m_QuestListMenu = _questListMenu.GetComponent<QuestListMenu>();
		
		// Parented to the frame, so it scales open and closed with window_obj.
		m_QuestListMenu.transform.parent = window_obj.transform;
		m_QuestListMenu.transform.localPosition = new Vector3(0, -590, -150);
		m_QuestListMenu.transform.localScale = new Vector3(1.04f, 1.04f, 1.0f);
	}

	/// <summary>
	/// 難易度変更時の枠装飾の色変更
	/// </summary>
	/// <param name="mode"></param>
	private void SwitchTextureColorByMode(DifficultyMode mode)
	{
		// Returns quietly if any of the three objects, or their sprite components below, is
		// missing.
		if (window_obj == null || window_left_tab == null || window_rught_tab == null)
		{
			return;
		}

		exSpriteBorder windowSpriteBorder = window_obj.GetComponent<exSpriteBorder>();
		exSprite	windowLeftTabSprite = window_left_tab.GetComponent<exSprite>();
		exSprite	windowRightTabSprite = window_rught_tab.GetComponent<exSprite>();

		if (windowSpriteBorder == null || windowLeftTabSprite == null || windowRightTabSprite == null)
		{
			return;
		}

		// Mode's integer value indexes the shared colour table; frame and both tabs get the same
		// colour.
		Color colorParam = DifficultyOption.QUEST_LIST_BG_TEX_COLOR[(int)mode];
		windowSpriteBorder.color = colorParam;
		windowLeftTabSprite.color = colorParam;
		windowRightTabSprite.color = colorParam;
		// Commit applies the colour change to each sprite.
		windowSpriteBorder.Commit();
		windowLeftTabSprite.Commit();
		windowRightTabSprite.Commit();
	}
}
