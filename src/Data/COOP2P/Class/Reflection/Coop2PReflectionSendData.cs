/*
 * Socket data that carries only one settable flag. It has no serialization of its own here.
 */
using UnityEngine;

public class Coop2PReflectionSendData : Coop2PSocketDataBase
{
	// 報酬の反射攻撃が終了したフラグ.
	public bool IsFinishSendReflectionAttack
	{
		get; set;
	}
}
