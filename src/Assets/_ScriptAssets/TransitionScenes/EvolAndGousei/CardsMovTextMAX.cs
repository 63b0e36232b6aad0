/*
 * Plays a sound effect and spawns the PT_G1 prefab once, when the component starts; the IsOpen
 * flag makes any later call to Open do nothing.
 */
using UnityEngine;

public class CardsMovTextMAX : MonoBehaviour
{
    /****************************************
       エフェクト管理（関数 or パラメータ）
    *****************************************/
	private GameObject PT1_obj;
	bool    IsOpen;

	void Start()                    //------演出
	{                               //------演出
		Open();
	}                               //------演出

	void Update()                   //------演出
	{                               //------演出
	}                               //------演出

	//--------------演出
	private void Open()
	{
		if(IsOpen == false){
			IsOpen = true;
			//------SE再生(mix_MAX) 
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_W, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);	//------SE再生(mix_MAX) 
			// The prefab is placed at this object's world position and parented to it, so it
			// follows this object afterwards.
			PT1_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Hoshi/PT_G1"));	//--------演出
			PT1_obj.transform.parent   = base.gameObject.transform;	//--------演出
			PT1_obj.transform.position = base.gameObject.transform.position;	//--------演出
		}

	}
}
