/*
 * Loads the Gousei_3DUI prefab from Resources when On3DGUI runs and keeps it in last_gui; Start
 * and Update do nothing.
 */
using UnityEngine;

public class CardsMovEventControll : MonoBehaviour
{
    /****************************************
       エフェクト管理（関数 or パラメータ）
    *****************************************/

	private GameObject last_gui;    //------演出
	void Start()                    //------演出
	{                               //------演出
	}                               //------演出

	void Update()                   //------演出
	{                               //------演出
	}                               //------演出

	//--------演出
	private void On3DGUI()
	{
		last_gui = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/Gousei_3DUI"));
		// Parenting makes the effect move with this object and be destroyed along with it.
		last_gui.transform.parent = base.gameObject.transform;
	}
}
