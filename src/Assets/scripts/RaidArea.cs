/*
 * Builds and drives the scrollable raid area screen: it finds its child objects once in Awake,
 * then Initialize sets the horizontal swipe limits from the background and camera, creates one
 * icon per boss group plus a room-join icon and an optional mission icon, and shifts the view to
 * its first position. The icons and the swipe target are all children of the objects found in
 * Awake, so Awake must run before any other method. Area-state changes turn touch on or off for
 * the swipe, every listed icon and the portal animation together. Quest icon taps write the chosen
 * boss or room mode into the shared RaidAreaDataHolder, and the tutorial and bundle effects run as
 * prefabs created under this object.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// レイドエリア.
/// </summary>
public class RaidArea : MonoBehaviour, RaidAreaUIInterface {

	/* 広場(住民表示)とは異なる変数 */
	private GameObject m_BGObject;
	private GameObject m_AnimRoot;
	private GameObject m_IconRoot;
	private GameObject m_OriginalIcon;

	private List<RaidAreaIcon> m_IconList = new List<RaidAreaIcon>();	//レイドエリアアイコンリスト
	private RaidAreaPortal m_RaidAreaPortal;							//ポータル

	/// <summary>
	/// 起動時処理.
	/// </summary>
	private void Awake()
	{
		//子オブジェクトを取得
		m_BGObject     = this.gameObject.FindChildWithAll("BG", true);
		m_AnimRoot     = this.gameObject.FindChildWithAll("ANIM_ROOT", true);
		m_IconRoot     = this.gameObject.FindChildWithAll("ICON_ROOT", true);
		m_OriginalIcon = this.gameObject.FindChildWithAll("Icon", true);

		// The Icon child is only a template: CreateIcon clones it and activates each clone, so the
		// template itself stays hidden.
		m_OriginalIcon.SetActive(false);

		//雲の処理を追加
		GameObject cloudObj = this.gameObject.FindChildWithAll("AreaCloud", true);
		cloudObj.AddComponent<RaidAreaCloud>();
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize()
	{
		//スワイプの初期化
		SetSwipeInfo();
		//アイコン設定
		SetupQuestIcon               (EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData);

		//初期表示位置の調整
		AdjustFirstViewPosition();
	}

	/// <summary>
	/// レイドエリア初期化.
	/// </summary>
	public void SetupRaidArea() {
		//ポータルの設定
		SetupRaidAreaPortal();
	}

	/// <summary>
	/// チュートリアル開始.
	/// </summary>
	public void StartTutorial(System.Action onTutorialCompleted) {
		//チュートリアル実行
		RunTutorial(onTutorialCompleted, m_AnimRoot);
	}

	/// <summary>
	/// チュートリアル.
	/// </summary>
	private void RunTutorial(System.Action onTutorialCompleted, GameObject animRoot) {
		//タッチ無効化
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, m_AnimRoot);
		//トップメニューを消す
		EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
		//ボトムメニューを消す
		EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();

	    //チュートリアル用のメッセージの表示
	    //（表示用のトリガを作成）
		Object  register_cloudeff_prefab = Resources.Load("Prefabs/Area/Raid/RaidAreaTutorial");
	    GameObject register_cloudeff_obj = (GameObject)Instantiate(register_cloudeff_prefab);
		register_cloudeff_obj.transform.SetParent(this.gameObject.transform, false);
	    //ソワニの会話が終了して、登録案内の雲エフェクトを表示してトリガが動いたら完了
		RaidAreaTutorial raid_logo = register_cloudeff_obj.GetComponent<RaidAreaTutorial>();
		raid_logo.Setup(onTutorialCompleted, animRoot);
	}

	/// <summary>
	/// バンドルエフェクト開始.
	/// </summary>
	public void StartBundleEffect(RaidAreaManager.BundleEffectQueue queue, System.Action onComp) {
		//タッチ無効化
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, m_AnimRoot);
		//トップメニューを消す
		EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
		//ボトムメニューを消す
		EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();
		
		// バンドルエフェクト開始処理
		Object perfab = Resources.Load("Prefabs/Area/Raid/RaidAreaBundleEffectController");
		GameObject obj = (GameObject)Instantiate(perfab);
		obj.transform.SetParent(this.gameObject.transform, false);
		RaidAreaBundleEffectController ctrl = obj.GetComponent<RaidAreaBundleEffectController>();
		ctrl.Setup(queue, onComp);
	}

	/// <summary>
	/// レイドエリアポータルの設定.
	/// </summary>
	private void SetupRaidAreaPortal() {
		//タッチ可能化
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, m_AnimRoot);
		//present widthの書き換え
		SetSwipeInfo();
		
		//トップメニューを可視化
		EL_Singleton<GameManager>.GetInstance().InvokeTopMenu(true);
		//ボトムメニューを可視化
		EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.RAID, true);

		// 無ければ作る
		if(m_RaidAreaPortal == null) {
			Object perfab = Resources.Load("Prefabs/Area/Raid/RaidAreaPortal");
			GameObject obj = (GameObject)Instantiate(perfab);
			obj.transform.SetParent(this.gameObject.transform, false);
			
			m_RaidAreaPortal = obj.GetComponent<RaidAreaPortal>();
			if(m_RaidAreaPortal != null) {
				m_RaidAreaPortal.Setup();
			}
		}
	}

	/// <summary>
	/// スワイプ情報.
	/// </summary>
	private void SetSwipeInfo()
	{
		Vector3 pos_max = Vector3.zero;
		Vector3 pos_min = Vector3.zero;
		
		//背景の座標とサイズより
		MeshRenderer bg_render = m_BGObject.GetComponent<MeshRenderer>();
		Bounds bounds = bg_render.bounds;
		
		//現在のカメラの表示
		Vector3 leftTop;
		Vector3 rightBottom;
		GetViewportRect(out leftTop, out rightBottom);
		
		//背景のワールド座標の左と右
		float right = m_AnimRoot.transform.position.x + bounds.extents.x;
		float left  = m_AnimRoot.transform.position.x - bounds.extents.x;
		
		//カメラの左、右計算
		float maxX = right - rightBottom.x;
		float minX = left  - leftTop.x;
		
		//大きさに調整
		pos_max = new Vector3(maxX - m_AnimRoot.transform.position.x, 0f, 0f);
		pos_min = new Vector3(minX - m_AnimRoot.transform.position.x, 0f, 0f);
		
		//先ほどのやつ埋め込み
		EX2D_SwipeController.SwipeInfo sinfo = new EX2D_SwipeController.SwipeInfo();
		sinfo.target         = m_AnimRoot;
		sinfo.pos_max        = pos_max;
		// Soft and hard limits get the same values, and only the X axis is swiped.
		sinfo.pos_max_limit  = pos_max;
		sinfo.pos_min        = pos_min;
		sinfo.pos_min_limit  = pos_min;
		sinfo.type           = EX2D_SwipeController.SwipeInfo.TYPE.X;
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(sinfo);
	}

	/// <summary>
	/// カメラの表示範囲を取る.
	/// </summary>
	private void GetViewportRect(out Vector3 leftTop, out Vector3 rightBottom)
	{
		Camera camera = EL_Singleton<GameManager>.GetInstance().UICamera;
		
		// Viewport (0,1) is the top-left corner and (1,0) the bottom-right, both taken at the near
		// clip plane of the UI camera.
		Vector3 left_top_pos = new Vector3(0f, 1f, camera.nearClipPlane);
		leftTop = camera.ViewportToWorldPoint(left_top_pos);
		
		Vector3 right_bottom_pos = new Vector3(1f, 0f, camera.nearClipPlane);
		rightBottom = camera.ViewportToWorldPoint(right_bottom_pos);
	}

	/// <summary>
	/// クエストアイコンセットアップ.
	/// </summary>
	private void SetupQuestIcon(RaidAreaData areaData)
	{
		// アイコンを作成（ボスアイコン）
		m_IconList.Clear();
		foreach(var bossGroup in areaData.bossGroupList) {
			Texture2D tex = EL_Singleton<RaidAreaDataHolder>.I.GetAreaIcon(bossGroup.iconName);
			RaidAreaIcon icon = this.CreateIcon(RaidAreaIcon.CATEGORY.NORMAL, bossGroup.iconX, bossGroup.iconY, bossGroup.id, tex);
			m_IconList.Add(icon);
		}

		// アイコン（部屋を作る部屋に入る用のアイコン）
		{
			Texture2D tex = EL_Singleton<RaidAreaDataHolder>.I.GetAreaIcon(areaData.homeIconName);
			// The room-join icon carries boss id 0, since OnClickQuestIcon reads BossId only for
			// NORMAL icons.
			RaidAreaIcon icon = this.CreateIcon(RaidAreaIcon.CATEGORY.JOIN_ROOM, areaData.homeIconX, areaData.homeIconY, 0, tex);
			m_IconList.Add(icon);
		}

		// ミッションアイコンの作成
		if(	(int)(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId()) >= (int)Consts.TUTORIAL_ID.COMPLETE
		&&  EL_Singleton<PlayersStatus>.GetInstance().IsEnableMission() 
		&&  areaData.hasMissionData ) {
			// The mission icon is never put in m_IconList, so OnEnableTouch and OnDisableTouch do
			// not touch it.
			GameObject o = (GameObject)Instantiate(Resources.Load("Prefabs/Mission/MissionIcon"));
			Transform trans = o.transform;
			trans.SetParent(m_IconRoot.transform, false);
			
			// アイコンの調整ミッション
			trans.localPosition = new Vector3(areaData.missionX, areaData.missionY, 0);
			trans.localScale = Vector3.one;

			//拡張チェック
			MissionIcon missionIcon = o.GetComponent<MissionIcon>();
			if(missionIcon != null) {
				missionIcon.UpdateAppealState();
				missionIcon.SetAreaFlag(false);
				missionIcon.SetOnPressed(OnPressedMissionIcon);
			}
		}
	}

	/// <summary>
	/// エリアの表示スクリーン座標の調整.
	/// </summary>
	private void AdjustFirstViewPosition() {
		Vector3 pos = m_AnimRoot.transform.position;
		// イベントがあるか
		if(EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo != null) {
			pos.x += EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo.firstViewPosX;
		}else {
			pos.x += EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.firstViewPosX;
		}
		m_AnimRoot.transform.position = pos;
	}

	/// <summary>
	/// アイコンを作成します.
	/// </summary>
	/// <param name="tex">テクスチャ.</param>
	private RaidAreaIcon CreateIcon(RaidAreaIcon.CATEGORY category, float x, float y, int bossId, Texture2D tex)
	{
		// アイコンの追加
		GameObject obj = (GameObject)GameObject.Instantiate(m_OriginalIcon);
		obj.transform.SetParent(m_IconRoot.transform, false);
		obj.transform.localPosition = new Vector3(x, y, 0);
		obj.SetActive(true);

		//拡張をしていく
		var icon = obj.AddComponent<RaidAreaIcon>();
		icon.Initialize(category, bossId, tex, OnClickQuestIcon);
		return icon;
	}

	/// <summary>
	/// Touch is enabled only when the new state is RaidAreaStart; every other state type disables
	/// it.
	/// </summary>
	public void OnChangeAreaState(System.Type currentType, System.Type prevType)
	{
		if(currentType == typeof(RaidAreaStart)) {
			OnEnableTouch();
		}else {
			OnDisableTouch();
		}
	}

	public void OnEnableTouch() {
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, m_AnimRoot);
		foreach(var icon in m_IconList) {
			icon.EnableTouch();
		}

		if(m_RaidAreaPortal != null) {
			// Portal animation follows touch: started here, stopped in OnDisableTouch.
			m_RaidAreaPortal.StartAnimation();
		}
	}

	public void OnDisableTouch() {
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, m_AnimRoot);
		foreach(var icon in m_IconList) {
			icon.DisableTouch();
		}

		if(m_RaidAreaPortal != null) {
			m_RaidAreaPortal.StopAnimation();
		}
	}

	/// <summary>
	/// クエストアイコンタッチイベント.
	/// </summary>
	private void OnClickQuestIcon(RaidAreaIcon icon)
	{
		// Categories other than NORMAL and JOIN_ROOM are ignored.
		switch(icon.Category) {
		case RaidAreaIcon.CATEGORY.NORMAL:
			EL_Singleton<RaidAreaDataHolder>.I.SelectBossId	= icon.BossId;
			break;
		case RaidAreaIcon.CATEGORY.JOIN_ROOM:
			// ルーム参加
			EL_Singleton<RaidAreaDataHolder>.I.IsRoomMaker = false;
			break;
		}
	}
	
    /// <summary>
    /// ミッションアイコンのタップ時のコールバック
    /// </summary>
	private void OnPressedMissionIcon() {

		// Missions are re-checked at tap time, because the icon was created from an earlier check.
		if( EL_Singleton<PlayersStatus>.GetInstance().IsEnableMission()  ) {

			//マスク表示処理開始
			EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu( delegate(){
				//フェードアウト完了後にメニューに行く
				GameObject o = Instantiate(Resources.Load("Prefabs/Mission/MissionManager")) as GameObject;
				// The mission manager is put under the GUI controller at z -450, and closing it
				// fades the masking menu back in.
				o.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().gameObject.transform;
				o.transform.localPosition = new Vector3(0, 0, -450);
				EL_Singleton<MissionManager>.GetInstance().Show(delegate{
						//閉じる
					EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu( null );
				}
				, TravelJournalData.MissionEntryScene.RAID_BATTLE);
			});

        }
	}

	private void OnDestroy() {
		// ポータルは削除しておく
		if(m_RaidAreaPortal != null) {
			// The reference is cleared so the null checks in the touch handlers and
			// SetupRaidAreaPortal see no portal afterwards.
			Destroy(m_RaidAreaPortal);
			m_RaidAreaPortal = null;
		}
	}
}
