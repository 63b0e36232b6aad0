/*
 * Socket data that carries only a settable flag marking a reflection attack as finished.
 */
using UnityEngine;

public class Coop2PReflectionFinishData : Coop2PSocketDataBase
{

	public bool IsFinishReflectionAttack
	{
		get; set;
	}
}
