/*
 * Shows a sub-mission conditions window that scales open, waits for OK and scales shut before
 * calling back. Open registers it as an extension dialog, fills the labels and disables swiping;
 * Close starts the shrink, whose iTween completion calls OnCompleteCloseWindow by name to
 * unregister, destroy, restore swiping and run the callback.
 */
using UnityEngine;
using System.Collections;

public class RaidAreaSubmissionDialog : MonoBehaviour, RaidAreaUIInterface
{
	public delegate void OnCompleted();
	
	[SerializeField] private SysFontText[]	m_conditionTextList;
	[SerializeField] private GameObject		m_window;
	
	private OnCompleted m_OnCompleted;

	public void Open(
		RaidSubmissionReceiveData raidSmRecvData,
		OnCompleted onCompleted )
	{
		if( EL_Singleton<DialogManager>.GetInstance() != null )
		{
			EL_Singleton<DialogManager>.GetInstance().AddExtensionDialog(this.gameObject);
		}
		
		m_OnCompleted = onCompleted;
		
		transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().transform;
		transform.localPosition = new Vector3(0, 0, -500);
		
		// Every label is hidden first so only as many show as there are conditions; label i shows
		// condition i, so the array needs at least as many labels as conditions.
		foreach(SysFontText textObj in m_conditionTextList)
		{
			textObj.gameObject.SetActive(false);
		}
		RaidSubmissionCondition[] conditionList = raidSmRecvData.ConditionList;
		
		if( conditionList != null && conditionList.Length > 0)
		{
			// 存在する分だけ更新
			int cnt = conditionList.Length;
			for(int i = 0; i < cnt; ++i)
			{
				RaidSubmissionCondition submissionCondition = conditionList[i];
				string str = submissionCondition.Text;
				SysFontText textObj = m_conditionTextList[i];
				// Each line gets a bullet prefix with every "@@" removed.
				textObj.Text = "・" + str.Replace("@@", string.Empty);
				textObj.gameObject.SetActive(true);
			}
		}
		
		GameObject winObj = m_window;
		if ( winObj != null )
		{
			// The window starts flattened to zero height and grows to full height over 0.3
			// seconds.
			m_window.transform.localScale = new Vector3(1, 0, 1);
			
			Hashtable hash = iTween.Hash(
				"y", 1.0f,
				"islocal", true,
				"easetype", iTween.EaseType.easeInOutQuad,
				"time", 0.3f);
			iTween.ScaleTo(winObj, hash);
		}
		
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable (false, gameObject);
	}

	private void Close()
	{
		GameObject winObj = m_window;
		if ( winObj != null )
		{
			Hashtable hash = iTween.Hash(
				"scale", Vector3.zero,
				"islocal", true,
				"time", 0.2f,
				"oncomplete", "OnCompleteCloseWindow",
				"oncompletetarget", gameObject);
			iTween.ScaleTo(winObj, hash);
		}
	}

	private void OnCompleteCloseWindow()
	{
		if( EL_Singleton<DialogManager>.GetInstance() != null )
		{
			EL_Singleton<DialogManager>.GetInstance().RemoveExtensionDialog(this.gameObject);
		}
		// Unity destroys the object at the end of the frame, so the lines below still run.
		Destroy(gameObject);
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable (true, gameObject);
		
		if( m_OnCompleted != null )
		{
			m_OnCompleted();
		}
	}

	private void OnClickButtonOK( EX2D_Button button )
	{
		Close();
	}

	public void OnChangeAreaState(System.Type currentType, System.Type prevType)
	{
		// NOP
	}
	public void OnEnableTouch(){
	}
	
	public void OnDisableTouch(){
	}
}
