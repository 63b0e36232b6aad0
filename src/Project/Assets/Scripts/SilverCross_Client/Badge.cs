using UnityEngine;

public class Badge : MonoBehaviour {

	[SerializeField]
	private exSpriteFont text_number;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetNumber( int num , int num_max = int.MaxValue ){
		text_number.text = num <= num_max ? num.ToString() : num_max + "+";
		text_number.Commit();
	}
}
