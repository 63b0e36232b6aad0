/*
 * Opens the picture book: Enter removes the top menu and category window, instantiates the book
 * prefab under this object, initialises PictBookManager and starts a coroutine that fades in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class PictbookScene : EL_Singleton<PictbookScene> {
	private GameObject m_pictbookObj;
	private EditCardManager Manager { get{ return EL_Singleton<EditCardManager>.GetInstance();} }

	protected override void Initialize(){}

	public void Enter()
	{
		BootPictBook();
	}

	// 図鑑起動
	private void BootPictBook()
	{
		EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
		Manager.DestoryCategoryWindow();
		m_pictbookObj = (GameObject)Instantiate(Resources.Load("Prefabs/PictBook/PictBookMain"));
		m_pictbookObj.transform.parent = gameObject.transform;
		m_pictbookObj.transform.localPosition = new Vector3(0, 0, 0);
		
		EL_Singleton<PictBookManager>.GetInstance().Init();

		StartCoroutine("pictureBookLoad");
	}

	// 図鑑ロードコルーチン
	private IEnumerator pictureBookLoad()
	{
		// Polls every 0.01 seconds until PictBookManager reports it is running, so the fade-in
		// waits for the book.
		while(!(EL_Singleton<PictBookManager>.GetInstance().isRunning())) {
			yield return new WaitForSeconds(0.01f);
		}

		EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);

	}
}
