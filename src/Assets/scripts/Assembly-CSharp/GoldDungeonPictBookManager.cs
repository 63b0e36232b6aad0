/*
 * Loads the gold dungeon picture book prefab under this singleton, initializes the shared picture
 * book manager, then makes its return event switch back to the gold dungeon scene.
 */
using System;
using UnityEngine;

public class GoldDungeonPictBookManager : EL_Singleton<GoldDungeonPictBookManager>
{
	protected override void Initialize()
	{
		CreatePictBook();
	}

	public void CreatePictBook()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GoldDungeon/GoldDungeonPictBookMain"));
		// Parenting to this object and zeroing the local position places the book at this object's
		// origin.
		gameObject.transform.parent = base.gameObject.transform;
		gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		// Init runs before the handler is attached.
		EL_Singleton<PictBookManager>.GetInstance().Init();
		EL_Singleton<PictBookManager>.GetInstance().OnReturn += delegate()
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GOLD_DUNGEON);
		};
	}

	private static Action ecl;
}
