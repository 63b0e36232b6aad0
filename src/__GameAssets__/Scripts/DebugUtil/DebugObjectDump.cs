/*
 * Short-lived component that uploads one string and then destroys its GameObject. Init stores the
 * callbacks. If no upload has started and PauseUpdate was not called, the object closes itself
 * after one second. An upload starts at most once; when it completes, the object closes, and
 * m_onSuccess gets the returned id only for a non-negative result.
 */
using System;
using UnityEngine;

public class DebugObjectDump : MonoBehaviour
{
	public void Init(Action<int> _onSuccess, Action _onClose)
	{
		m_onSuccess = _onSuccess;
		m_onClose = _onClose;
	}

	public void PauseUpdate()
	{
		m_isPause = true;
	}

	public void RequestUploadData(string str)
	{
		if (m_isUpload == false)
		{
			m_isUpload = true;
			NetworkRequestManager.GetInstance().RequestUploadData(OnUploadDataComplete, str);
		}
	}

	private void OnUploadDataComplete(int _ret, int _id)
	{
		if (_ret < 0)
		{
		}
		else
		{
			m_onSuccess(_id);
		}

		Close();
	}

	bool m_isPause;
	bool m_isUpload;
	float m_autoDestroyTime = 1f;

	void Update()
	{
		if (!m_isUpload && !m_isPause)
		{
			m_autoDestroyTime -= Time.deltaTime;
			if (m_autoDestroyTime <= 0f)
			{
				Close();
			}
		}
	}

	/// <summary>
	/// m_onClose is cleared after its call, so it runs at most once.
	/// </summary>
	void Close()
	{
		if (m_onClose != null)
		{
			m_onClose();
			m_onClose = null;
		}
		UnityEngine.Object.Destroy(gameObject);
	}

	Action<int>	m_onSuccess;
	Action		m_onClose;
}
