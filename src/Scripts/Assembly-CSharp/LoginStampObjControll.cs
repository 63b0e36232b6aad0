/*
 * MonoBehaviour whose Start and Update hooks contain no code.
 */
using UnityEngine;

public class LoginStampObjControll : MonoBehaviour
{
	
	void Start ()
	{
	}

	void Update ()
	{
	}
}
