/*
 * Item shop entrance built on AreaSpecial's stage data. Open publishes that data to GameManager
 * and stores the press handler. The handler receives the stage's point store id.
 */
using UnityEngine;

public class AreaItemShop : AreaSpecial
{
	private System.Action<int>	m_OnPressed;
	
	public void Open(System.Action<int> onPressed)
	{
		EL_Singleton<GameManager>.GetInstance().SpecialStageData = m_stageData;
		m_OnPressed = onPressed;
	}

	private void OnSpecialPressed(EX2D_Button button)
	{
		// SE
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);

		if (m_OnPressed != null)
		{
			m_OnPressed (m_stageData.pointStoreId);
		}
	}

	public void InvokeItemShopOpenEffect( System.Action onEnd )
	{
		gameObject.SetActive(true);
		// Loads the pop effect and spawns it as a child, placed 2 units along local negative z.
		GameObject effectObj = (GameObject)Instantiate( Resources.Load( "Prefabs/Quest/StagePopEffect" ) );
		Transform effectTransform = effectObj.transform;
		effectTransform.parent = gameObject.transform;
		effectTransform.localPosition = Vector3.back * 2.0f;
		effectTransform.localScale = Vector3.one;

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidEmo);
		
		// Grows from zero to full scale while rising from 50 units below its resting position,
		// both over 0.4 s. The ease-out-back move overshoots slightly before it settles.
		gameObject.transform.localScale = Vector3.zero;
		// onEnd travels as the completion parameter, so OnEndItemShopOpenEffect receives it once
		// the scale tween ends.
		iTween.ScaleTo(gameObject,
		               iTween.Hash( "scale", Vector3.one, "islocal", true, "time", 0.4f, "easetype", iTween.EaseType.easeOutSine,
		            "oncomplete", "OnEndItemShopOpenEffect",
		            "oncompletetarget", gameObject,
		            "oncompleteparams", onEnd ));
		
		Vector3 shopPos = gameObject.transform.localPosition;
		Vector3 shopPos2 = gameObject.transform.localPosition + new Vector3( 0, -50, 0 );
		gameObject.transform.localPosition = shopPos2;
		iTween.MoveTo( gameObject,
		               iTween.Hash( "position", shopPos, "islocal", true, "delay", 0, "time", 0.4f, "easetype", iTween.EaseType.easeOutBack ) );
	}
	
	private void OnEndItemShopOpenEffect( System.Action onEnd )
	{
		if( onEnd != null )
		{
			onEnd();
		}
	}
}
