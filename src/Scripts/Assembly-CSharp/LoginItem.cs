/*
 * A spinning login-bonus item. On its first Update it spawns a LoginPT effect as a child and
 * starts an iTween rotation that restarts itself when it completes. On any collision it leaves a
 * LoginPT2 effect behind and destroys itself.
 */
using System;
using UnityEngine;

public class LoginItem : MonoBehaviour
{
	private bool IsRotationStart = false;

	private GameObject InitPT = null;

	private GameObject InitPT2 = null;

	private void Start()
	{
	}

	private void Update()
	{
		if (!IsRotationStart)
		{
			IsRotationStart = true;
			InitPT = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/LoginBonus/LoginPT"));
			InitPT.transform.parent = base.gameObject.transform;
			InitPT.transform.position = base.gameObject.transform.position;
			ItemRotation();
		}
	}

	private void ItemRotation()
	{
		// The oncomplete callback calls this method again on the same object, so each run lasts 3
		// seconds and repeats without end.
		iTween.RotateTo(base.gameObject, iTween.Hash("y", -900f, "time", 3f, "easeType", iTween.EaseType.linear, "oncomplete", "ItemRotation", "oncompletetarget", base.gameObject));
	}

	private void OnCollisionEnter(Collision collision)
	{
		// LoginPT2 is not parented to the item, so the Destroy below does not remove it.
		InitPT2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/LoginBonus/LoginPT2"));
		InitPT2.transform.position = base.gameObject.transform.position;
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
