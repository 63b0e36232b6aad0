using UnityEngine;

public class TreasureValFont : MonoBehaviour {

	// Use this for initialization
	void Start () {
		iTween.MoveTo( gameObject, iTween.Hash(
			"y" , transform.position.y + 1.0f,
			"time" , 0.5f,
			"oncomplete" , "OnComplete",
			"easeType" , iTween.EaseType.easeOutBounce
		));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private void OnComplete(){
		Destroy( this.gameObject );
	}
}
