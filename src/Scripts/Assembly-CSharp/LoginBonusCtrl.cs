/*
 * Shows the login bonus sequence and reports to a caller-supplied handler when it ends. initialize
 * asks the server for stamp data; a network error opens a dialog that retries the same request, a
 * zero stamp order closes at once, and any other reply stores the data and builds the presentation
 * in bootLoginBonus. The board's slide-in tween then calls updateLoginBonus, which hands the stamp
 * data to LoginBonusManager and waits for its completion callback before enabling the screen
 * button. Pressing it shows a dialog; when that closes, the spawned objects are destroyed, any
 * follow-up notification pages are shown one at a time, and close reports whether a bonus was
 * shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LoginBonusCtrl : MonoBehaviour
{
	[SerializeField]
	private EX2D_Button m_screenButton = null;

	private GameObject m_loginBonusShadow = null;

	private GameObject m_loginCamera = null;

	private GameObject m_loginBonusObj = null;

	private GameObject m_loginCamera2D = null;

	private GameObject m_loginBonusUI = null;

	private GameObject m_loginLightObj = null;

	private GameObject m_loginBonusMainObj = null;

	private int m_stampOrder = 0;

	private ArrayList m_stampPresentDataList = null;

	private ArrayList m_stampItemListDataList = null;

	private int m_stampGoAround = 0;

	private List<string> m_afterStampUrlList = null;

	private bool m_isItemPresent = false;

	private bool m_isWorld = false;

	private OnLoginBonusExit m_loginBonusExit = null;

	public void initialize(bool isWorld, OnLoginBonusExit _handle)
	{
		// The handler is stored before the request so that every later path, including the
		// immediate close on a zero stamp order, can report through close.
		m_loginBonusExit = _handle;
		// Kept off until the manager reports completion, so the closing dialog cannot be opened
		// while the bonus is still playing.
		m_screenButton.ButtonEnable = false;
		requestLoginStamp(isWorld);
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void close()
	{
		// The handler runs before this object is destroyed and receives m_isItemPresent: true only
		// if a non-zero stamp order arrived.
		if (m_loginBonusExit != null)
		{
			m_loginBonusExit(m_isItemPresent);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public delegate void OnLoginBonusExit(bool isBonus);

	private void requestLoginStamp(bool isWorld)
	{
		m_isWorld = isWorld;
		NetworkRequestManager.GetInstance().requestStampGet(isWorld, onStampGetComplete);
	}

	private void onStampGetComplete(int result, int stampOrder, int stampDay, ArrayList stampPresentDataList, ArrayList stampItemListDataList, int stampGoAround, List<string> afterStampUrlList)
	{
		bool flag = false;
		// Any negative result other than -3 is an error; -3 and non-negative results fall through
		// to the stamp order check.
		if (result < 0 && result != -3)
		{
			flag = true;
		}
		if (flag)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate
			{
				// The retry reuses the stored world flag, so it repeats the original request for
				// as long as errors keep coming.
				requestLoginStamp(m_isWorld);
			});
		}
		else if (stampOrder != 0)
		{
			m_stampOrder = stampOrder;
			m_stampPresentDataList = stampPresentDataList;
			m_stampItemListDataList = stampItemListDataList;
			m_stampGoAround = stampGoAround;
			m_afterStampUrlList = afterStampUrlList;
			m_isItemPresent = true;
			StartCoroutine("bootLoginBonus");
		}
		else
		{
			// A stamp order of 0 means nothing is shown; the handler receives false.
			m_isItemPresent = false;
			close();
		}
	}

	private void bootLoginBonus()
	{
		m_loginBonusShadow = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/LoginBonus/Shadow"));
		m_loginBonusShadow.transform.parent = base.gameObject.transform;
		// The shadow keeps this object's x and y and sits 50 units lower on z.
		m_loginBonusShadow.transform.position = new Vector3(base.gameObject.transform.position.x, base.gameObject.transform.position.y, base.gameObject.transform.position.z - 50f);
		m_loginCamera = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/LoginBonus/LoginCamera"));
		m_loginCamera.transform.parent = base.transform;
		m_loginCamera.transform.position = new Vector3(m_loginCamera.transform.position.x - 500f, m_loginCamera.transform.position.y - 500f, m_loginCamera.transform.position.z);
		m_loginBonusObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/LoginBonus/Ita"));
		m_loginBonusObj.transform.parent = base.transform;
		// Every spawned piece is shifted by -500 on x and y. The board starts 5 units to the right
		// of its final spot, which is position2 below, i.e. prefab x - 500.
		m_loginBonusObj.transform.position = new Vector3(m_loginBonusObj.transform.position.x + 5f - 500f, m_loginBonusObj.transform.position.y - 500f, m_loginBonusObj.transform.position.z);
		Vector3 position = m_loginBonusObj.transform.position;
		Vector3 position2 = new Vector3(position.x - 5f, m_loginBonusObj.transform.position.y, m_loginBonusObj.transform.position.z);
		m_loginCamera2D = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/LoginBonus/LoginCamera2D"));
		m_loginCamera2D.transform.parent = base.transform;
		// The 2D camera and the UI are placed with local positions and an extra -600 on y.
		m_loginCamera2D.transform.localPosition = new Vector3(m_loginCamera2D.transform.localPosition.x - 500f, m_loginCamera2D.transform.localPosition.y - 600f - 500f, m_loginCamera2D.transform.localPosition.z);
		m_loginBonusUI = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/LoginBonus/LoginBonusUI"));
		m_loginBonusUI.transform.parent = base.transform;
		m_loginBonusUI.transform.localPosition = new Vector3(m_loginBonusUI.transform.localPosition.x - 500f, m_loginBonusUI.transform.localPosition.y - 600f - 500f, m_loginBonusUI.transform.localPosition.z);
		m_loginBonusUI.GetComponent<LoginBonusUI>().Open(m_stampGoAround);
		// The board slides the 5 units in 0.5 s; oncomplete calls updateLoginBonus on this object,
		// so the manager is created only after the slide ends.
		Hashtable args = iTween.Hash("position", position2, "time", 0.5f, "easeType", iTween.EaseType.easeOutCirc, "oncomplete", "updateLoginBonus", "oncompletetarget", base.gameObject);
		iTween.MoveTo(m_loginBonusObj, args);
	}

	private void updateLoginBonus()
	{
		m_loginLightObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/LoginBonus/lightita"));
		m_loginLightObj.transform.parent = base.transform;
		m_loginLightObj.transform.position = new Vector3(m_loginLightObj.transform.position.x - 500f, m_loginLightObj.transform.position.y - 500f, m_loginLightObj.transform.position.z);
		m_loginBonusMainObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/LoginBonus/LoginManager"));
		m_loginBonusMainObj.transform.parent = base.transform;
		m_loginBonusMainObj.transform.position = new Vector3(m_loginBonusMainObj.transform.position.x - 500f, m_loginBonusMainObj.transform.position.y - 500f, m_loginBonusMainObj.transform.position.z);
		m_loginBonusMainObj.GetComponent<LoginBonusManager>().Initialize(m_stampOrder, m_stampPresentDataList, m_stampItemListDataList, onLoginBonusCompelete);
		// The sliding board is removed once the light and manager are in place.
		UnityEngine.Object.Destroy(m_loginBonusObj);
	}

	private void onLoginBonusCompelete()
	{
		// This completion callback is the only place the screen button is enabled.
		m_screenButton.ButtonEnable = true;
	}

	private void OnButtonPress(EX2D_Button button)
	{
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("LOGINBONUS_TITLE"), GameString.GetString("LOGINBONUS_BODY"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate
		{
			UnityEngine.Object.Destroy(m_loginBonusShadow);
			UnityEngine.Object.Destroy(m_loginCamera);
			UnityEngine.Object.Destroy(m_loginCamera2D);
			UnityEngine.Object.Destroy(m_loginBonusUI);
			UnityEngine.Object.Destroy(m_loginLightObj);
			UnityEngine.Object.Destroy(m_loginBonusMainObj);
			// A null or empty URL list skips the notifications and closes right away.
			if (m_afterStampUrlList != null && m_afterStampUrlList.Count > 0)
			{
				StartCoroutine(closeWithNotificationRoutine());
			}
			else
			{
				close();
			}
		});
	}

	private IEnumerator closeWithNotificationRoutine()
	{
		// Disabled again so the button cannot start a second close while the pages are showing.
		m_screenButton.ButtonEnable = false;
		yield return 0;
		// The count is read once, after the one-frame wait; null or empty entries are skipped.
		int doCount = m_afterStampUrlList.Count;
		for (int i = 0; i < doCount; i++)
		{
			string url = m_afterStampUrlList[i];
			if (string.IsNullOrEmpty(url))
			{
				continue;
			}
			// Each page gets a fresh flag captured by the delegate below. The loop polls it every
			// frame, so the pages open strictly one after another.
			bool flag = true;
			GameObject original = (GameObject)Resources.Load("Prefabs/System/Notification");
			UnityEngine.Object.Instantiate(original);
			// Notificationを閉じたタイミング
			EL_Singleton<NotificationManager>.GetInstance().SetCloseCompleteDelegate(delegate
			{
				flag = false;
			});
			// Each entry is a path appended to AbstractNetworkAction.HOST.
			EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + url, GameString.GetString("NOTIFY_NEWS"));
			while (flag)
			{
				yield return 0;
			}
			// One more frame passes before the next page opens or close runs.
			yield return 0;
		}
		close();
	}
}
