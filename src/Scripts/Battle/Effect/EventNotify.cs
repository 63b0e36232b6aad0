using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エフェクトのアニメーションイベント(EventFunc*)を、登録したオブジェクトへ転送する.
/// </summary>
public class EventNotify : MonoBehaviour
{
	private List<GameObject> m_notifyObjects = new List<GameObject>();

	//!< 転送先を登録する. isAdd が false なら置き換える.
	public void AttachNotifyObject(GameObject obj, bool isAdd = false)
	{
		if (!isAdd)
		{
			m_notifyObjects.Clear();
		}
		if (obj != null && !m_notifyObjects.Contains(obj))
		{
			m_notifyObjects.Add(obj);
		}
	}

	//!< アニメーションイベント: 登録したオブジェクトの関数 functionName を呼ぶ.
	public void Notify(string functionName)
	{
		foreach (GameObject obj in m_notifyObjects)
		{
			if (obj != null)
			{
				obj.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
