using UnityEngine;

public class GachaList_Icon : MonoBehaviour
{
	//***************************************************************************
	// inspector
	//***************************************************************************
	[SerializeField]
	GameObject m_icon;	// ボタンアイコン



	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}


	/**
	 * アイコンをセット.
	 */
	public void SetIconTexture( Texture2D tex ) {
		// ボタン
		m_icon.renderer.material.mainTexture = tex;
	}
}
