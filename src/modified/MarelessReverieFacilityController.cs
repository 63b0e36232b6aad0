/*
 * Handles the facility's input and orchestrates the grow-up flow: button, status check, confirm
 * dialog, grow-up request, facility data refresh, model update, animation, result dialog and, when
 * the facility is completed, the completion effect. While a dialog, request or board swap is in
 * progress, every button is disabled, and the callbacks re-enable them. Shop notifications keep
 * the model's point and store id current. On a failed network request an error dialog is shown. A
 * result of 0 moves to the fatal scene, and any other result retries the same request. SetInfo
 * must be called before Initialize.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
public class MarelessReverieFacilityController : MonoBehaviour, IEventItemShopIdObserver, IEventItemShopPointObserver {
	protected MarelessReverieFacilityViewer m_viewer;
	protected MarelessReverieFacilityModel m_facilityModel;

	private static readonly string EVENT_ITEM_SHOP_PREFAB_PATH = "Prefabs/Event/Common/EventItemShop";
	private static readonly Vector3 EVENT_ITEM_SHOP_LOCAL_POS = new Vector3(0, 0, -500);

	public void SetInfo(MarelessReverieFacilityModel facilityModel, MarelessReverieFacilityViewer viewer) {
		m_facilityModel = facilityModel;
		m_viewer = viewer;
	}

	/// <summary>
	/// Registers the button handlers first, then draws the view and the current character's board,
	/// then plays an enter voice.
	/// </summary>
	public void Initialize() {
		m_viewer.SetOnPushedCharacterChangeButton(OnPushedCharacterChangeButton);
		m_viewer.SetOnPushedGrowUpButton(OnPushedGrowUpButton);
		UpdateViewer();
		
		GrowUpCharacterBoardData boardData = m_facilityModel.GetBoardData(m_facilityModel.GetCurrentCharacterId());
		m_viewer.UpdateBoard(boardData);
		
		PlayRandomVoice();
	}
	
	private void UpdateViewer() {
		m_viewer.UpdateView();
	}
	
	/// <summary>現在のポイントを通知を受信</summary>
	public void OnChangeEventItemShopPoint(int currentPoint) {
		// The stored point is what OnPushedGrowUpButton compares against requiredPoint.
		m_facilityModel.SetCurrentPoint(currentPoint);
		
		m_viewer.SetScore(currentPoint);
	}
	
	/// <summary>通知を受信</summary>
	public void OnChangeEventItemShopId(int shopId) {
		m_facilityModel.SetStoreId(shopId);
	}

	private void PlayRandomVoice() {
		string[] voiceList = m_facilityModel.GetEnterVoiceList();
		if (voiceList == null || voiceList.Length == 0) {
			return;
		}
		// The integer overload of Range excludes the maximum, so a list of 3 yields an index from
		// 0 to 2. An empty entry plays nothing.
		int index = UnityEngine.Random.Range(0, voiceList.Length);
		string voiceName = voiceList[index];
		if (string.IsNullOrEmpty(voiceName)) {
			return;
		}
		EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + voiceName, SoundManager.VOICE_PRIORITY.PLAYER, null);
	}

	private void OnPushedGrowUpButton(int growupId) {
		int characterId = m_facilityModel.GetCurrentCharacterId();
		AwakeGrowUpSceneCharacterData.GrowthData growthData = m_facilityModel.GetGrowthData(characterId, growupId);
		// An unlocked growth with enough points opens the confirm dialog, and one with too few
		// points opens the lack-point message. For example, 80 points against 100 required shows
		// that message. Locked and in-use growths show the growth's own message. Any other status
		// opens no dialog and leaves the buttons as they are.
		switch (growthData.status) {
		//解放可能
		case AwakeGrowUpSceneCharacterData.GrowthData.UNLOCKED_STATUS:
			if (m_facilityModel.GetCurrentPoint() < growthData.requiredPoint) {
				OpenAwakeInfoAndOkDialog(growthData, m_facilityModel.GetLackPointMessage(), m_facilityModel.GetConfirmDialogTitle());
			} else {
				OpenGrowUpAvatarConfirmDialog(characterId, growthData, growthData.confirmDialogMessage, m_facilityModel.GetConfirmDialogTitle());
			}
			break;
		//できない
		case AwakeGrowUpSceneCharacterData.GrowthData.LOCKED_STATUS:
		//使用中
		case AwakeGrowUpSceneCharacterData.GrowthData.ON_STATUS:
			OpenAwakeInfoAndOkDialog(growthData, growthData.confirmDialogMessage, m_facilityModel.GetConfirmDialogTitle());
			break;
		}
	}

	/// <summary>覚醒情報の成長止まり用ダイアログへ</summary>
	private void OpenAwakeInfoAndOkDialog(AwakeGrowUpSceneCharacterData.GrowthData growthData, string text, string title) {
		//覚醒情報の成長止まり用ダイアログを開く
		GrowUpAvatarSceneViewer.ShowAwakeInfoDialog(growthData.growUpNodeData, text, title, (int result) => {
			// Buttons come back whatever the dialog result.
			m_viewer.SetEnableAllButtons(true);
		}, true, 1);
		//全てのボタンを押せないように
		m_viewer.SetEnableAllButtons(false);
	}

	private void OpenGrowUpAvatarConfirmDialog(int characterId, AwakeGrowUpSceneCharacterData.GrowthData growthData, string message, string title) {
		if (growthData == null) {
			return;
		}
		// The area id is captured when the dialog opens, so the request uses that area even if it
		// changes before confirmation.
		AreaData areaData = EL_Singleton<GameManager>.GetInstance().GetCurrentAreaData();
		int areaId = areaData.id;
		
		// Except on cancel, buttons stay disabled through the request and the animation.
		// ShowResultDialog re-enables them, or ShowGrowUpAnimation does when there is no result.
		GrowUpAvatarSceneViewer.ShowAwakeInfoDialog(growthData.growUpNodeData, message, title, (int result) => {
			if (result == 1) {
				//OKだったら成長
				InvokeGrowUp(areaId, characterId, growthData);
			} else {
				//OKじゃなかったら押せるように
				m_viewer.SetEnableAllButtons(true);
			}
		}, true, 2);
		//全てのボタンを押せないように
		m_viewer.SetEnableAllButtons(false);
	}

	/// <summary>成長を呼び出す</summary>
	private void InvokeGrowUp(int areaId, int characterId, AwakeGrowUpSceneCharacterData.GrowthData growthData) {
		// A negative result means failure. A retry re-sends the same area, character and growth,
		// so the chain can repeat until it succeeds or the player chooses the fatal exit, and
		// resultData is read only on success.
		NetworkRequestManager.GetInstance().requestGrowUpCharacter(areaId, characterId, growthData.id, delegate(int result, GrowUpCharacterResultData resultData) {
			//通信失敗
			if (result < 0) {
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NetworkErrorDialogType.Connect, result, (int _result) => {
					if (_result == 0) {
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					} else {
						//リトライ
						InvokeGrowUp(areaId, characterId, growthData);
					}
				}, 0);
				return;
			}
			
			OnCompleteGrowUp(areaId, resultData);
		});
	}

	/// <summary>成長完了</summary>
	private void OnCompleteGrowUp(int areaId, GrowUpCharacterResultData resultData) {
		// The grow-up result is held until the facility data is re-fetched, so the model holds the
		// post-growth state before anything is animated.
		RequestFacilityData(areaId, () => {
			OnCompleteFacilityDataRequest(resultData);
		});
	}

	/// <summary>施設データをリクエスト</summary>
	private void RequestFacilityData(int areaId, System.Action onComplete) {
		// onComplete is passed on to each retry, so the grow-up chain resumes after a later
		// success.
		NetworkRequestManager.GetInstance().RequestEventAreaExpansionSceneData(areaId, delegate(int result) {
			//通信失敗
			if (result < 0) {
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NetworkErrorDialogType.Connect, result, (_result) => {
					if (_result == 0) {
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
					} else {
						//リトライ
						RequestFacilityData(areaId, onComplete);
					}
				}, 0);
				return;
			}
			onComplete();
		});
	}

	private void OnCompleteFacilityDataRequest(GrowUpCharacterResultData resultData) {
		//施設データを更新
		m_facilityModel.UpdateFacilityData();
		
		ShowGrowUpAnimation(resultData);
	}

	/// <summary>成長アニメーションを開始</summary>
	private void ShowGrowUpAnimation(GrowUpCharacterResultData growUpResultData) {
		// This board is used only on the no-result path. ShowResultDialog fetches its own after
		// the animation.
		GrowUpCharacterBoardData boardData = m_facilityModel.GetBoardData(m_facilityModel.GetCurrentCharacterId());
		
		if (growUpResultData == null) {
			//なぜかデータがない
			UpdateViewer();
			m_viewer.UpdateBoard(boardData);
			
			m_viewer.SetEnableAllButtons(true);
			return;
		}
		
		//成長アニメーション再生後にダイアログを出現させる
		m_viewer.PlayGrowUpAnimation(growUpResultData.growthData.id, () => {
			ShowResultDialog(growUpResultData);
		});
	}

	/// <summary>結果ダイアログの表示</summary>
	private void ShowResultDialog(GrowUpCharacterResultData data) {
		GrowUpCharacterBoardData boardData = m_facilityModel.GetBoardData(m_facilityModel.GetCurrentCharacterId());
		
		// The view is refreshed only after the animation, so the old state stays visible while it
		// plays.
		UpdateViewer();
		m_viewer.UpdateBoard(boardData);
		//結果ダイアログが閉じられたときか、完成演出が終わった時にまたボタンが押せるようになる
		m_viewer.SetEnableAllButtons(true);
		
		//共通SE
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		//成長ボイス
		if (!string.IsNullOrEmpty(data.growthData.voice)) {
			EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + data.growthData.voice, SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.PLAYER, null);
		}
		
		GrowUpAvatarSceneViewer.ShowAwakeInfoDialog(data.growthData.growUpNodeData, data.dialogText, data.dialogTitle, (int res) => {
			//成長を終えたので
			m_viewer.SetEnableAllButtons(true);
			//完成した場合は
			if (data.isComplete > 0) {
				//完成演出を再生する
				PlayComplete();
			}
		}, true, 1);
	}

	/// <summary>完成演出</summary>
	private void PlayComplete() {
		int seId = m_facilityModel.GetCompleteSeId();
		int subSeId = m_facilityModel.GetCompleteSubSeId();
		int jingleId = m_facilityModel.GetCompleteJingleId();
		// A non-negative SE id plays that sound effect with the sub id. Otherwise the jingle is
		// played, so an seId of -1 falls through to the jingle.
		if (seId >= 0) {
			EL_Singleton<SoundManager>.GetInstance().PlaySE((SoundManager.SE)seId, subSeId, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		} else {
			EL_Singleton<SoundManager>.GetInstance().PlayJingle((SoundManager.JINGLE)jingleId, false);
		}
		
		AwakeGrowUpSceneCharacterData characterData = m_facilityModel.GetCharacterData(m_facilityModel.GetCurrentCharacterId());
		EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + characterData.completeVoice, SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.PLAYER, null);
		
		m_viewer.PlayCompleteEffect();
	}

	private void OnPushedCharacterChangeButton(int characterId) {
		// Tapping the current character does nothing. An inactive character shows its
		// open-requirement text and keeps the current selection.
		if (characterId == m_facilityModel.GetCurrentCharacterId()) {
			return;
		}
		//人物変更ボタン対象人物が登場していなければ、開放条件を表示するように
		AwakeGrowUpSceneCharacterData characterData = m_facilityModel.GetCharacterData(characterId);
		if (!characterData.isActive) {
			string message = characterData.openRequireText;
			Utils.ShowSimpleOkDialog(message, () => { });
			return;
		}
		// The old id is kept because the board swap and weapon change animate from it to the new
		// one. The model is switched before UpdateViewer, so the view draws the new character.
		int baseCharacterId = m_facilityModel.GetCurrentCharacterId();
		m_facilityModel.SetCurrentCharacterId(characterId);
		
		UpdateViewer();
		
		GrowUpCharacterBoardData boardData = m_facilityModel.GetBoardData(characterId);
		m_viewer.SetMemoTexture(m_facilityModel.GetMemoTexture(characterId));

		//ボードのスワップと武器の変更に時間がかかるので待たせる
		List<Coroutine> swapBoardCoroutineList = new List<Coroutine>();
		swapBoardCoroutineList.Add(m_viewer.SwapBoard(boardData, baseCharacterId, characterId));
		swapBoardCoroutineList.Add(m_viewer.ChangeWeapon(baseCharacterId, characterId));
		
		StartCoroutine(WaitFinishSwapBoard(swapBoardCoroutineList));
	}
	
	private IEnumerator WaitFinishSwapBoard(List<Coroutine> swapBoardCoroutineList) {
		//ボードの生成と武器の変更の完了を待つ
		//この間ボタンを押されないように
		m_viewer.SetEnableAllButtons(false);
		// Both coroutines are already running, so yielding on them one after another resumes only
		// once both have finished. Only then are the buttons enabled again.
		int count = swapBoardCoroutineList.Count;
		for (int i = 0; i < count; i++) {
			Coroutine coroutine = swapBoardCoroutineList[i];
			yield return coroutine;
		}
		m_viewer.SetEnableAllButtons(true);
	}

	private void OnPressedMemoButton() {
	}

	private void OnPressedShopButton() {
		int storeId = m_facilityModel.GetStoreId();
		EventItemShopController itemShop = CreateEventItemShop(EVENT_ITEM_SHOP_PREFAB_PATH, transform.parent, EVENT_ITEM_SHOP_LOCAL_POS);
		
		// The setup callback hides the shadow and redraws the view. Registering this object as an
		// observer routes the shop's point and id changes into the model.
		itemShop.Setup(storeId, (EventShopData data) => {
			itemShop.ShadowAnimation(false);
			
			UpdateViewer();
		});
		// 交換ボタンの方に担当させちゃう
		itemShop.RegisterPointObserver(this);
		itemShop.RegisterShopIdObserver(this);

		itemShop.ShadowAnimation(true);
	}

	/// <summary>
	/// Loads the prefab from Resources and returns null when it is absent. The scale is reset to
	/// one after reparenting.
	/// </summary>
	private static EventItemShopController CreateEventItemShop(string prefabPath, Transform parent, Vector3 localPos) {
		GameObject prefab = Resources.Load<GameObject>(prefabPath);
		if (prefab == null) {
			return null;
		}
		GameObject instObj = (GameObject)Instantiate(prefab);
		Transform t = instObj.transform;
		t.parent = parent;
		t.localPosition = localPos;
		t.localScale = Vector3.one;
		
		return instObj.GetComponent<EventItemShopController>();
	}

	//ルール表示ダイアログへ
	private void OnPressedRuleButton() {
		//web表示
		string ruleUrl = m_facilityModel.GetRuleURL();
		string title = m_facilityModel.GetRuleTitle();
		// The full address is the network host followed by the rule path from the model.
		Utils.ShowWebView(AbstractNetworkAction.HOST + ruleUrl, title, null);
	}
}
