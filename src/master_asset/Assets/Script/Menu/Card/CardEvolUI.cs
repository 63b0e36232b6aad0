/*
 * Shows a text window that opens by growing its width from zero over scale_time seconds.
 */
using UnityEngine;

public class CardEvolUI : MonoBehaviour {

	[SerializeField] GameObject obj_window;
	[SerializeField] SysFontText text_window;

	public float scale_time = 0.25f;
	
	/// <summary>
	/// Start calls Utils.DeactivateChildren with false, and Open calls it with true.
	/// </summary>
	void Start() {
		Utils.DeactivateChildren(gameObject , false);
	}

	// 有効化
	public void Open(string text){

		Utils.DeactivateChildren(gameObject , true);
		text_window.Text = text;

		// The width starts at 0 so that the tween has room to grow it to 1.
		obj_window.transform.localScale = new Vector3(0.0f,1.0f,1.0f);
		iTween.ScaleTo(obj_window, iTween.Hash("x", 1, "islocal", true,
		                                       "time", scale_time ,
		                                       "easetime", iTween.EaseType.linear ,
		                                       "oncomplete", "OnWindowOpenComplete", "oncompletetarget", gameObject));
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnWindowOpenComplete(){
	}
}
