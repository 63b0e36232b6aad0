using UnityEngine;

public class GachaList_Event10 : MonoBehaviour
{
	//***************************************************************************
	// inspector
	//***************************************************************************
	[SerializeField]
	GameObject m_button;	// ボタン



	// Use this for initialization
	void Start ()
	{
	// ここでチュートリアルかどうかを判断して、
		// ボタンを押せなくする。
		bool isTutorial = EL_Singleton<GachaManager>.GetInstance().IsTutorial();
		if (isTutorial) {
			m_button.GetComponent<exSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1);
			m_button.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
