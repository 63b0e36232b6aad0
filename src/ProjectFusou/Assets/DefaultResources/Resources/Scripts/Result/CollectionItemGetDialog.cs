using System;
using UnityEngine;

/// <summary>
/// 収集イベントのアイテム獲得ダイアログ. 表示し終えたら知らせ、タップで閉じる.
/// </summary>
public class CollectionItemGetDialog : MonoBehaviour
{
	[SerializeField]
	private SysFontText m_title = null;

	[SerializeField]
	private SysFontText m_message = null;

	[SerializeField]
	private Renderer m_icon = null;

	private Action<int> m_onCloseComplete;
	private Action m_onInitializeCompleted;
	private bool m_isOpened;

	public void SetOnCloseCompleteDelegate(Action<int> onCloseComplete)
	{
		m_onCloseComplete = onCloseComplete;
	}

	public void SetInitializeCompleted(Action onInitializeCompleted)
	{
		m_onInitializeCompleted = onInitializeCompleted;
	}

	public void Initialize(AddResultDialogData data)
	{
		m_title.Text = data.title;
		m_message.Text = data.message;
		if (data.iconTexture != null)
		{
			Utils.SetRendererMainTexture(m_icon, data.iconTexture, false);
		}
		m_isOpened = true;
		if (m_onInitializeCompleted != null)
		{
			m_onInitializeCompleted();
		}
	}

	void Update()
	{
		if (!m_isOpened || !Input.GetMouseButtonDown(0))
		{
			return;
		}
		m_isOpened = false;
		Destroy(gameObject);
		if (m_onCloseComplete != null)
		{
			m_onCloseComplete(DialogManager.RESULT_YES);
		}
	}
}
