/*
 * In the tutorial, attaches a pointing finger to the crystal button and hides the button text.
 * Outside the tutorial, the text stays visible and no finger is added.
 */
using UnityEngine;

public class GachaList_crystal : MonoBehaviour {
	//***************************************************************************
	// inspector
	//***************************************************************************
	[SerializeField]
	GameObject		obj_button;	// ボタン

	[SerializeField]
	GameObject		obj_button_text;	// ボタンテキスト


	// Use this for initialization
	void Start () {
		// ここでチュートリアルかどうかを判断して、
		// ボタンを押せなくする。
		bool isTutorial = EL_Singleton<GachaManager>.GetInstance().IsTutorial();
		if (isTutorial) {
			// The finger is parented to the button at z -100 in local space, in front of it.
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
			obj.transform.parent = obj_button.transform;
			obj.transform.localPosition = new Vector3(0f, 0f, -100f);
			obj.GetComponent<Finger>().Setup(Finger.TYPE.UP, true);
		}

		// The text is shown only outside the tutorial. It is skipped if not assigned.
		if (obj_button_text != null) {
			obj_button_text.SetActive(isTutorial == false);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
