/*
 * Adds a way to switch off the face icon effect by passing 0.
 */
using UnityEngine;

[System.Serializable]
public class CardIconOptionAtBattleUI : CardIconOption
{
	public void DeactivateFaceIconEffect(){
		SetFaceIconEffect(0);	
	}
}
