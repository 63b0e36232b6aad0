/*
 * Runs a small flow of screens, each instantiated from a serialized prefab as a child of this
 * object at local origin. Open stores the caller's callback and starts on either the quiz input or
 * the menu, depending on Native.GetPurchaseType(). Each screen reports back through its own
 * callback, which either switches to another screen or calls Close. Close reports one result to
 * the caller and destroys this object.
 */
using UnityEngine;

public class AdvancedManager : MonoBehaviour {
	public enum RESULT {
		BACK,
		COMPLETE,
	};

	public enum SCENE {
		MENU,
		INPUT_QUIZ,
		INPUT_GOOGLE,
		EXIT,
	};

	[SerializeField]
	private Object m_PrefabMenu = null;
	[SerializeField]
	private Object m_PrefabInput = null;
	[SerializeField]
	private Object m_PrefabInputGoogle = null;

	private GameObject m_SceneObject = null;

	private System.Action<RESULT> m_OnCompleteHandle = null;
	
	public void Open (System.Action<RESULT> onCompleteHandle) {
		m_OnCompleteHandle = onCompleteHandle;

		// A purchase type of 1 skips the menu and goes straight to the quiz input.
		if(Native.GetPurchaseType() == 1)
		{
			ChangeScene(SCENE.INPUT_QUIZ);
		}
		else
		{
			ChangeScene(SCENE.MENU);
		}
	}
	
	public void ChangeScene (SCENE scene) {
		// The previous screen is removed before the next is created, so m_SceneObject tracks at
		// most one screen.
		Destroy(m_SceneObject);
		m_SceneObject = null;
		
		switch (scene) {
		case SCENE.MENU:
		default:
			m_SceneObject = Instantiate(m_PrefabMenu) as GameObject;
			m_SceneObject.transform.parent = this.transform;
			m_SceneObject.transform.localPosition = Vector3.zero;
			
			// Quiz and google choices open the matching input screen; any other result closes the
			// flow as BACK.
			m_SceneObject.GetComponent<AdvancedMenu>().Open( (AdvancedMenu.RESULT result) => {
				switch (result) {
				case AdvancedMenu.RESULT.QUIZ:
					ChangeScene(SCENE.INPUT_QUIZ);
					break;
				case AdvancedMenu.RESULT.GOOGLE:
					ChangeScene(SCENE.INPUT_GOOGLE);
					break;
				default:
					Close(RESULT.BACK);
					break;
				}
			});
			break;
		case SCENE.INPUT_QUIZ:
			m_SceneObject = Instantiate(m_PrefabInput) as GameObject;
			m_SceneObject.transform.parent = this.transform;
			m_SceneObject.transform.localPosition = Vector3.zero;
			
			m_SceneObject.GetComponent<AdvancedInputQuiz>().Open( (AdvancedInputQuiz.RESULT result) => {
				switch (result) {
				case AdvancedInputQuiz.RESULT.COMPLETE:
					Close(RESULT.COMPLETE);
					break;
				default:
					// With purchase type 1 the menu was never shown, so backing out of the quiz
					// closes the flow instead of returning to it.
					if(Native.GetPurchaseType() == 1)
					{
						Close(RESULT.BACK);	
					}
					else
					{
						ChangeScene(SCENE.MENU);
					}
					break;
				}
			});
			break;
		case SCENE.INPUT_GOOGLE:
			m_SceneObject = Instantiate(m_PrefabInputGoogle) as GameObject;
			m_SceneObject.transform.parent = this.transform;
			m_SceneObject.transform.localPosition = Vector3.zero;
			
			m_SceneObject.GetComponent<AdvancedInputGoogle>().Open( (AdvancedInputGoogle.RESULT result) => {
				switch (result) {
				case AdvancedInputGoogle.RESULT.COMPLETE:
					Close(RESULT.COMPLETE);
					break;
				default:
					ChangeScene(SCENE.MENU);
					break;
				}
			});
			break;
		}
	}
	
	public void Close (RESULT result) {
		ChangeScene(SCENE.EXIT);
		
		if (m_OnCompleteHandle != null) {
			m_OnCompleteHandle(result);
			// Cleared after use so that a repeated Close does not report a second time.
			m_OnCompleteHandle = null;
		}
		
		Destroy(this.gameObject);
	}
}
