/*
 * Singleton that lays out two grids of evidence tiles, one for testimonies (witnesses) and one for
 * evidence, from the area manager's event data. It opens a detail dialog when a tile is pressed.
 * During the UI tutorial every tile except the first witness is locked. A press locks both the
 * tile and this manager until the dialog closes; the close callback releases both locks and may
 * advance the tutorial to the sketch map step. The evidence manager toggles the root's visibility
 * and asks this class for the tutorial finger cursor.
 */
using System.Collections.Generic;
using UnityEngine;

public class KonyEvidenceListUIManager : EL_Singleton<KonyEvidenceListUIManager>
{
	public enum STATE
	{
		UNDEFINED = -1,

		MAX,
	}

	[SerializeField] private GameObject m_rootObj = null;
	[SerializeField] private GameObject m_witnessObjRoot = null;
	[SerializeField] private GameObject m_evidenceObjRoot = null;

	/// <summary>
	/// Tiles fill a grid five columns wide: column = index % LIST_COL, row = index / LIST_COL, each
	/// cell BUTTON_WIDTH by BUTTON_HEIGHT.
	/// </summary>
	public const int LIST_COL = 5;
	public const int LIST_ROW = 2;
	public const float BUTTON_OFFSET_Y = -35;
	public const float BUTTON_WIDTH = 85;
	public const float BUTTON_HEIGHT = 85;
	public const int TUTORIAL_WITNESS_INDEX = 0;

	private STATE m_state = STATE.UNDEFINED;
	private void SetState(STATE _s) {
		m_state = _s;
	}
	public STATE State {
		get {
			return m_state;
		}
	}

	/// <summary>
	/// Manager-wide lock. While a detail dialog is open, presses on any tile are ignored by
	/// OpenDetailTextDialog.
	/// </summary>
	private bool m_buttonTapped = false;
	public void SetLock()
	{
		m_buttonTapped = true;
	}
	public void ResetLock()
	{
		m_buttonTapped = false;
	}
	public bool IsLocked
	{
		get
		{
			return m_buttonTapped;
		}
	}

	private List<KonyEvidenceListTouchableObject> m_witnessList;
	private List<KonyEvidenceListTouchableObject> m_evidenceList;
	private GameObject m_fingerIcon;
	private KonyEventAreaManager konyAreaMgr;

	protected override void Initialize()
	{
		m_witnessList = new List<KonyEvidenceListTouchableObject>();
		m_evidenceList = new List<KonyEvidenceListTouchableObject>();

		// With no area manager both lists stay empty and konyAreaMgr stays null.
		if (!EL_Singleton<AreaManager>.IsValid())
		{
			return;
		}
		konyAreaMgr = EL_Singleton<AreaManager>.GetInstance() as KonyEventAreaManager;

		KonyEventAreaData kad = konyAreaMgr.KonyEvData;

		InitializeWitnessList(kad.testimonyArray);
		InitializeEvidenceList(kad.evidenceArray);
	}

	public void InitializeWitnessList(KonyEventEvidenceData[] dataList)
	{
		Object s = Resources.Load("Prefabs/Area/Event/Kony/KonyEvidenceListTouchableObject");
		for (int ii = 0; ii < dataList.Length; ++ii)
		{
			GameObject go = Instantiate(s) as GameObject;
			Transform transform = go.transform;
			transform.parent = m_witnessObjRoot.transform;
			// Example: ii = 7 gives column 2 and row 1, so x = -170 + 2*85 = 0, y = -35 - 1*85 =
			// -120, and z = -1.
			transform.localPosition = new Vector3(-170 + (ii % LIST_COL) * BUTTON_WIDTH, BUTTON_OFFSET_Y - (ii / LIST_COL) * BUTTON_HEIGHT, -1f);
			transform.localScale = Vector3.one;

			var script = go.GetComponent<KonyEvidenceListTouchableObject>();
			// The tile locked itself in OnButtonPressed. Its own ResetLock is handed to the dialog
			// as onEnd, so it stays locked until the dialog closes. `script` is declared inside
			// the loop, so each callback unlocks its own tile.
			script.Initialize(ii, KonyEvidenceManager.OBJ_TYPE.WITNESS, dataList[ii], delegate (KonyTouchableObjectBase touchableObj) {
				OpenDetailTextDialog(
					touchableObj.MyData,
					delegate(){ script.ResetLock(); }
				);
			});
			m_witnessList.Add(script);

			// In the tutorial only the witness at index 0 stays tappable.
			if (konyAreaMgr.IsUITutorial && ii != TUTORIAL_WITNESS_INDEX)
			{
				script.SetLock();
			}
		}
	}

	public void InitializeEvidenceList(KonyEventEvidenceData[] dataList)
	{
		Object s = Resources.Load("Prefabs/Area/Event/Kony/KonyEvidenceListTouchableObject");
		for (int ii = 0; ii < dataList.Length; ++ii)
		{
			GameObject go = Instantiate(s) as GameObject;
			Transform transform = go.transform;
			transform.parent = m_evidenceObjRoot.transform;
			transform.localPosition = new Vector3(-170 + (ii % LIST_COL) * BUTTON_WIDTH, BUTTON_OFFSET_Y - (ii / LIST_COL) * BUTTON_HEIGHT, -1f);
			transform.localScale = Vector3.one;

			var script = go.GetComponent<KonyEvidenceListTouchableObject>();
			script.Initialize(ii, KonyEvidenceManager.OBJ_TYPE.EVIDENCE, dataList[ii], delegate (KonyTouchableObjectBase touchableObj) {
				OpenDetailTextDialog(
					touchableObj.MyData,
					delegate(){ script.ResetLock(); }
				);
			});
			m_evidenceList.Add(script);

			// During the tutorial every evidence tile is locked.
			if (konyAreaMgr.IsUITutorial)
			{
				script.SetLock();
			}
		}
	}

	private void OpenDetailTextDialog(KonyEventEvidenceData _data, System.Action onEnd)
	{
		if (!EL_Singleton<DialogManager>.IsValid())
		{
			return;
		}
		DialogManager dm = EL_Singleton<DialogManager>.GetInstance();
		if (IsLocked)
		{
			return;
		}
		SetLock();

		// Collected items show detailText; uncollected ones show howToGetText in a plain OK
		// dialog.
		string text = _data.isCollect ? _data.detailText : _data.howToGetText;
		
		GameObject go;
		if (_data.isCollect)
		{
			// 収集物は、テクスチャ情報取得済のはず。。
			go = Instantiate(Resources.Load("Prefabs/Area/Event/Kony/KonyEvidenceDetailDialog")) as GameObject;

			Texture2D tex = null;
			string charIconPath = Utils.GetCardIconPath(_data.smallImg);
			// The detail dialog is filled only once the icon texture is in the cache, either now
			// or in the download callback.
			if (konyAreaMgr.GetTextureFromCache(charIconPath, ref tex))
			{
				go.GetComponent<KonyEvidenceDetailDialog>().SetDialogInfo(_data);
			}
			else
			{
				// ない場合はCache画像をDlで取得
				List<string> cacheList = new List<string>(1);
				cacheList.Add(charIconPath);
				System.Action dlCompleteCB = delegate ()
				{
					if (konyAreaMgr.GetTextureFromCache(charIconPath, ref tex))
					{
						go.GetComponent<KonyEvidenceDetailDialog>().SetDialogInfo(_data);
					}
				};
				konyAreaMgr.ImageDownloadRequest(cacheList, dlCompleteCB);
			}
		}
		else
		{
			go = Instantiate(Resources.Load("Prefabs/System/Dialog")) as GameObject;
			dm.SetDialogInfo(DialogManager.TYPE_OK, null, text);
		}

		// Auto-destroy and the close callback are set on the DialogManager singleton in both
		// branches.
		dm.SetAutoDestroy(true);
		dm.SetOnCloseCompleteDelegate(
			delegate(int _result)
			{
				// The manager lock is released only when onEnd is given; both callers in this
				// class pass one.
				if (onEnd != null)
				{
					onEnd();
					ResetLock();
				}

				// The first dialog closed in the tutorial moves the state to SWITCH_TO_SKETCHMAP.
				// It plays that step's talk, then points at the sketch map tab. The state check
				// keeps later closes from repeating this.
				if (konyAreaMgr.IsUITutorial && konyAreaMgr.TutorialState != KonyEventAreaManager.TUTORIAL_STATE.SWITCH_TO_SKETCHMAP)
				{
					konyAreaMgr.SetTutorialState(KonyEventAreaManager.TUTORIAL_STATE.SWITCH_TO_SKETCHMAP);
					EL_Singleton<KonyEvidenceManager>.I.GenerateTalkManager
					(delegate() {
						EL_Singleton<KonyEvidenceManager>.I.SetCursorOnSketchMapTab();
					}
					);
				}
			});

		// The tutorial finger is removed as soon as a dialog is opened.
		DestroyFingerIcon();
	}

	public void SetInvisible()
	{
		m_rootObj.SetActive(false);
	}

	public void SetVisible()
	{
		m_rootObj.SetActive(true);
	}

	/// <summary>
	/// The finger goes on the first witness tile, the one left unlocked in the tutorial. Nothing
	/// happens if there are no witnesses.
	/// </summary>
	public void SetCursorOnEvidence()
	{
		if (m_witnessList != null && 0 < m_witnessList.Count && m_witnessList[0] != null)
		{
			m_fingerIcon = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
			Transform transform = m_fingerIcon.transform;
			transform.parent = m_witnessList[0].transform;
			transform.localPosition = new Vector3(0f, 0f, -10);
			transform.localScale = Vector3.one;
			transform.localRotation = Quaternion.identity;
		}
	}

	public void DestroyFingerIcon()
	{
		if (m_fingerIcon != null)
		{
			Destroy(m_fingerIcon);
			m_fingerIcon = null;
		}
	}
}
