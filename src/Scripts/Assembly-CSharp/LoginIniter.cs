/*
 * MonoBehaviour whose Start and Update methods do nothing.
 */
using UnityEngine;

public class LoginIniter : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
