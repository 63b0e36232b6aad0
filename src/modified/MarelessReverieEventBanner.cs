/*
 * Backs an event banner whose button opens a scrollable awakening-info dialog, and adds a skill
 * list to each character object when the banner wakes. Pressing the info button creates the dialog
 * once and downloads each character's name texture once, keeping them in a dictionary keyed by
 * path. It then builds one region per character and opens the dialog. The show delegate is called
 * with true when a flow starts and false when it ends or fails, so SetAwakeListShowDelegate must
 * be called before any press. If a download fails, the player can retry or is sent to the fatal
 * scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class MarelessReverieEventBanner : EventTopBannerBase {
	/// <summary>
	/// Invoked with no null check in every flow, so it must be set before a button is pressed.
	/// </summary>
	private System.Action<bool> m_awakeListShowDelegate;
	/// <summary>
	/// Null until the first successful download; once it holds entries, later presses skip the
	/// download.
	/// </summary>
	private Dictionary<string, Texture2D> m_charaNameTextureDictionary;
	private AwakeScrollDialog m_awakeInfoDialog;
	/// <summary>
	/// Button handlers ignore presses while this is true, so a new request never starts during one
	/// in flight.
	/// </summary>
	protected bool IsConnecting {
		get {
			return NetworkRequestManager.GetInstance() != null && NetworkRequestManager.GetInstance().isConnecting();
		}
	}

	public void SetAwakeListShowDelegate(System.Action<bool> awakeListShowDelegate) {
		m_awakeListShowDelegate = awakeListShowDelegate;
	}

	//データの取得
	private List<AwakeGrowUpSceneCharacterData> GetCharacterDataList() {
		MarelessReverieFacilityData facilityData = EL_Singleton<GameManager>.GetInstance().GetMarelessReverieEventData();
		return facilityData == null ? null : facilityData.characterDataList;
	}
	
	//リクエストパス一覧を作成
	private List<string> CreateRequestTexturePathList(List<AwakeGrowUpSceneCharacterData> characterDataList) {
		// A null list passes through as null, which DownloadTextures treats as a failure.
		if (characterDataList == null) {
			return null;
		}
		List<string> pathList = new List<string>();
		for (int i = 0; i < characterDataList.Count; ++i) {
			AwakeGrowUpSceneCharacterData characterData = characterDataList[i];
			if (characterData == null || string.IsNullOrEmpty(characterData.nameImagePath)) {
				continue;
			}
			string texturePath = CreateFullCharaNameTexturePath(characterData.nameImagePath);
			// Characters sharing a name image are requested once; for example, three characters
			// with the same image give one path.
			if (pathList.Contains(texturePath)) {
				continue;
			}
			pathList.Add(texturePath);
		}
		return pathList;
	}

	//フルパスを作成
	private string CreateFullCharaNameTexturePath(string imageName) {
		return "/event/timeAttack/" + imageName + ".png";
	}
	
	//スキル情報を作成
	private List<AwakeScrollDialog.RegionData.SkillInfo> CreateSkillInfoList(AwakeGrowUpSceneCharacterData characterData) {
		List<AwakeScrollDialog.RegionData.SkillInfo> skillInfoList = new List<AwakeScrollDialog.RegionData.SkillInfo>();
		for (int i = 0, count = characterData.growthList.Count; i < count; ++i) {
			AwakeGrowUpSceneCharacterData.GrowthData growthData = characterData.growthList[i];
			AwakeScrollDialog.RegionData.SkillInfo skillInfo = new AwakeScrollDialog.RegionData.SkillInfo();
			skillInfo.skillData = growthData.growUpNodeData;
			skillInfo.isOn = growthData.status == AwakeGrowUpSceneCharacterData.GrowthData.ON_STATUS;
			skillInfoList.Add(skillInfo);
		}
		return skillInfoList;
	}
	
	//覚醒情報のデータを作成
	private List<AwakeScrollDialog.RegionData> CreateAwakeInfoRegionDataList(List<AwakeGrowUpSceneCharacterData> characterDataList) {
		List<AwakeScrollDialog.RegionData> regionDataList = new List<AwakeScrollDialog.RegionData>();
		
		// Loaded once and shared by every region.
		GameObject titlePrefab = Resources.Load<GameObject>("Prefabs/Event/MarelessReverie/MarelessReverie_AwakeScrollDialogRegionTitle");
		for (int i = 0, count = characterDataList.Count; i < count; ++i) {
			AwakeGrowUpSceneCharacterData characterData = characterDataList[i];
			AwakeScrollDialog.RegionData regionData = new AwakeScrollDialog.RegionData();
			//タイトル
			regionData.title = characterData.openRequireTitle;
			//スキル情報を作成
			regionData.skillInfoList = CreateSkillInfoList(characterData);
			//カスタムタイトルのプレハブ
			regionData.titlePrefab = titlePrefab;
			//取得したテクスチャのリストで設定
			if (m_charaNameTextureDictionary != null) {
				// The key must match the path built for the request; when no texture is found,
				// TryGetValue leaves titleTexture null.
				m_charaNameTextureDictionary.TryGetValue(CreateFullCharaNameTexturePath(characterData.nameImagePath), out regionData.titleTexture);
			}
			regionDataList.Add(regionData);
		}
		return regionDataList;
	}
	
	//覚醒情報ダイアログの表示
	private void OpenAwakeInfoDialog() {
		// The dialog is only created in OnPressedAwakeInfoButton; if it is missing, the flow ends
		// by reporting false.
		if (m_awakeInfoDialog == null) {
			//失敗した場合は閉じる
			m_awakeListShowDelegate(false);
			return;
		}
		
		List<AwakeGrowUpSceneCharacterData> characterDataList = GetCharacterDataList();
		if (characterDataList == null) {
			// The event data disappeared after the press, so the dialog is destroyed and the next
			// press creates a fresh one.
			Destroy(m_awakeInfoDialog.gameObject);
			m_awakeInfoDialog = null;
			//失敗した場合は閉じる
			m_awakeListShowDelegate(false);
			return;
		}
		
		List<AwakeScrollDialog.RegionData> regionDataList = CreateAwakeInfoRegionDataList(characterDataList);
		// Closing the dialog ends the flow by reporting false.
		m_awakeInfoDialog.Open(regionDataList, () => {
			m_awakeListShowDelegate(false);
		});
	}
	
	//覚醒情報のダイアログ用テクスチャのダウンロード
	private void DownloadTextures(List<AwakeGrowUpSceneCharacterData> characterDataList) {
		List<string> requestPathList = CreateRequestTexturePathList(characterDataList);
		if (requestPathList == null) {
			//失敗した場合は閉じる
			m_awakeListShowDelegate(false);
			return;
		}
		// An empty list means no character had a name image, so the dialog opens without any
		// network request.
		if (requestPathList.Count <= 0) {
			//要求がない場合はダイアログ表示へ
			OpenAwakeInfoDialog();
			return;
		}
		// The textures come back matched to paths by index, which is why the path list is handed
		// on to the completion handler.
		NetworkRequestManager.GetInstance().requestImagesByPath(requestPathList, (int result, Texture2D[] textureArray) => {
			OnCompleteDownloadLogoImage(result, textureArray, requestPathList);
		}, 0, false);
	}
	
	private void OnCompleteDownloadLogoImage(int result, Texture2D[] textureArray, List<string> requestPathList) {
		// A negative result means the download failed.
		if (result < 0) {
			//失敗したら再度ダウンロードするかダイアログを表示する
			ShowRetryDownloadTextureDialog(result);
			return;
		}
		
		// Any earlier cache is replaced, and paths and textures are paired by index up to the
		// shorter length; with three paths and two textures, the third path is left out and its
		// region gets no title texture.
		m_charaNameTextureDictionary = new Dictionary<string, Texture2D>();
		for (int i = 0; i < textureArray.Length && i < requestPathList.Count; ++i) {
			string path = requestPathList[i];
			Texture2D texture = textureArray[i];
			m_charaNameTextureDictionary[path] = texture;
		}
		//成功したらダイアログ表示へ
		OpenAwakeInfoDialog();
	}
	
	private void ShowRetryDownloadTextureDialog(int result) {
		// The delegate reports false first, so a retry can report true again. A return of 1
		// restarts from the button handler, which downloads again because the cache is still null;
		// any other return moves to the fatal scene.
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NetworkErrorDialogType.Connect, result, (int ret) => {
			//メッセージを閉じる
			m_awakeListShowDelegate(false);
			if (ret == 1) {
				//ここまで巻き戻って再度ダウンロード処理
				OnPressedAwakeInfoButton();
			} else {
				//テクスチャが取得できないのでエラー画面へ
				GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
				gameManager.ChangeScene(GameManager.SceneState.FATAL);
			}
		}, 0);
	}
	
	/// <summary>
	/// Reduces the growth list to one entry per skill type, in order of each type's first
	/// appearance, and keeps the entry with the smallest id. For example, type 5 with id 12 and
	/// then type 5 with id 8 keeps id 8. An inactive entry adds a null so positions still line up
	/// with types.
	/// </summary>
	private List<AwakeSkillListComponent.Data> GetAwakeSkillComponentDataList(AwakeGrowUpSceneCharacterData characterData) {
		List<AwakeGrowUpSceneCharacterData.GrowthData> reducedGrowthDataList = new List<AwakeGrowUpSceneCharacterData.GrowthData>();
		Dictionary<int, int> indexDictionaryBySkillId = new Dictionary<int, int>();
		for (int i = 0, count = characterData.growthList.Count; i < count; ++i) {
			AwakeGrowUpSceneCharacterData.GrowthData growthData = characterData.growthList[i];
			SkillData skillData = growthData.growUpNodeData;
			int index = 0;
			if (indexDictionaryBySkillId.TryGetValue(skillData.type, out index)) {
				AwakeGrowUpSceneCharacterData.GrowthData currentData = reducedGrowthDataList[index];
				if (currentData.id > growthData.id) {
					reducedGrowthDataList[index] = growthData;
				}
			} else {
				indexDictionaryBySkillId.Add(skillData.type, reducedGrowthDataList.Count);
				reducedGrowthDataList.Add(growthData);
			}
		}
		int reducedCount = reducedGrowthDataList.Count;
		List<AwakeSkillListComponent.Data> dataList = new List<AwakeSkillListComponent.Data>(reducedCount);
		for (int i = 0; i < reducedCount; ++i) {
			bool isActive = reducedGrowthDataList[i].status == AwakeGrowUpSceneCharacterData.GrowthData.ON_STATUS;
			if (!isActive) {
				dataList.Add(null);
				continue;
			}
			AwakeSkillListComponent.Data data = new AwakeSkillListComponent.Data();
			data.skillData = reducedGrowthDataList[i].growUpNodeData;
			data.isActive = isActive;
			dataList.Add(data);
		}
		return dataList;
	}

	//- イベント -

	/// <summary>覚醒情報ボタンを押下</summary>
	private void OnPressedAwakeInfoButton() {
		// Presses during a network request are ignored without calling the delegate.
		if (IsConnecting) {
			return;
		}
		
		List<AwakeGrowUpSceneCharacterData> characterDataList = GetCharacterDataList();
		// Without event data the press does nothing and the delegate is never called.
		if (characterDataList == null) {
			return;
		}
		// The dialog is created once and reused. It is placed on the Dialog layer under the
		// banner's parent, with its local z reset to 0.
		if (m_awakeInfoDialog == null) {
			m_awakeInfoDialog = ((GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Event/Reloaded2/AwakeScrollDialog"))).GetComponent<AwakeScrollDialog>();
			Utils.SetLayerChildren(m_awakeInfoDialog.gameObject, "Dialog");
			m_awakeInfoDialog.transform.parent = this.transform.parent;
			Vector3 localPosition = m_awakeInfoDialog.transform.localPosition;
			localPosition.z = 0;
			m_awakeInfoDialog.transform.localPosition = localPosition;
		}
		m_awakeListShowDelegate(true);
		// Downloads only when there is no cache or the cache is empty.
		if (m_charaNameTextureDictionary == null || m_charaNameTextureDictionary.Count <= 0) {
			DownloadTextures(characterDataList);
		} else {
			OpenAwakeInfoDialog();
		}
	}
	
	/// <summary>イベント拡張シーンへ遷移ボタンを押下</summary>
	private void OnPressedEventExpansionSceneButton() {
		if (IsConnecting) {
			return;
		}

		// Reports true before the scene change; nothing here reports false.
		m_awakeListShowDelegate(true);
		
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		gameManager.ChangeScene(GameManager.SceneState.EVENT_AREA_EXPANSION_SCENE);
	}

	private void Awake() {
		List<AwakeGrowUpSceneCharacterData> characterDataList = GetCharacterDataList();
		// With null or empty data no skill list components are added.
		if (characterDataList == null || characterDataList.Count == 0) {
			return;
		}
		
		//覚醒情報のポップアップ用人物のスキル情報一覧コンポーネントを初期化
		for (int i = 0, count = characterDataList.Count; i < count; ++i) {
			AwakeGrowUpSceneCharacterData characterData = characterDataList[i];
			int id = characterData.id;
			// Finds the child by id, so id 3 gives "CHARACTER_3"; characters with no matching
			// child are skipped.
			GameObject characterObject = gameObject.FindChildWithAll("CHARACTER_" + id, true);
			if (characterObject == null) {
				continue;
			}
			AwakeSkillListComponent awakeSkillListComponent = characterObject.AddComponent<AwakeSkillListComponent>();
			awakeSkillListComponent.Initialize(GetAwakeSkillComponentDataList(characterData));
		}
	}
}
