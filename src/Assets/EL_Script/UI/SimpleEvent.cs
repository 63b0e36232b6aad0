/*
 * Exposes Unity's Start, Update and OnDestroy as C# events. onUpdateOnce fires on the next Update
 * and is then cleared.
 */
using UnityEngine;
using System;

public class SimpleEvent : MonoBehaviour 
{
	public event Action onStart;
	public event Action onUpdateOnce;
	public event Action onUpdate;
	public event Action onDestroy;

	void Start()
	{
		if( onStart != null )
		{
			onStart();
		}
	}

	void Update()
	{
		if( onUpdateOnce != null )
		{
			onUpdateOnce();
			onUpdateOnce = null;
		}

		if( onUpdate != null )
		{
			onUpdate();
		}
	}

	void OnDestroy()
	{
		if( onDestroy != null )
		{
			onDestroy();
		}
	}
}
