using UnityEngine;

public class GachaList_banner : MonoBehaviour
{
	//***************************************************************************
	// inspector
	//***************************************************************************
	[SerializeField]
	GameObject obj_img;			// イメージ

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Setup( Texture2D _texture ){
		obj_img.renderer.material.mainTexture = _texture;
	}
}
