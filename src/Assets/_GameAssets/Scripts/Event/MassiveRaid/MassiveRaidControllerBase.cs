using System;
using UnityEngine;

/// <summary>
/// 大規模レイドのページ送りの一覧画面の基底
/// </summary>
public abstract class MassiveRaidControllerBase : MonoBehaviour
{
	protected const int PAGE_ITEM_MAX = 10;		// 1ページの件数

	[SerializeField]
	protected GameObject m_root;
	[SerializeField]
	protected GameObject m_listRoot;
	[SerializeField]
	protected GameObject m_inputBlock;			// 通信中の入力ブロック

	protected int m_startIndex = 0;
	protected int m_targetCount = 0;
	protected int m_currentPage = 1;
	protected Action m_closeCallBack;

	private PagingController m_pagingController;

	public abstract void Initialize(string id, Action closeCallback);

	protected abstract void RefreshPage();
	protected abstract void CreateContainer();
	protected abstract void UpdateContainer();
	protected abstract void ReleaseResourceFromChangePage();
	protected abstract int GetDataListNum();
	protected abstract int GetContainerListNum();

	protected virtual void Reset()
	{
		m_startIndex = 0;
		m_targetCount = 0;
		m_currentPage = 1;
	}

	protected void SetStartIndex()
	{
		m_startIndex = (m_currentPage - 1) * PAGE_ITEM_MAX;
	}

	protected void SetTargetCount()
	{
		m_targetCount = Mathf.Clamp(GetDataListNum() - m_startIndex, 0, PAGE_ITEM_MAX);
	}

	protected void SetInputBlock(bool isBlock)
	{
		if (m_inputBlock != null)
		{
			m_inputBlock.SetActive(isBlock);
		}
		if (m_pagingController != null)
		{
			m_pagingController.SetButtonEnable(!isBlock);
		}
	}

	protected void CreatePagingController()
	{
		if (m_pagingController == null)
		{
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Common/PagingController"));
			obj.transform.parent = m_root.transform;
			obj.transform.localScale = Vector3.one;
			m_pagingController = obj.GetComponent<PagingController>();
			m_pagingController.SetButtonCallbackInOne(OnChangePage);
		}
		m_pagingController.Setup(1, (GetDataListNum() + PAGE_ITEM_MAX - 1) / PAGE_ITEM_MAX);
		m_pagingController.RefreshInfo(m_currentPage);
	}

	private void OnChangePage(int page)
	{
		ReleaseResourceFromChangePage();
		m_currentPage = page;
		SetStartIndex();
		SetTargetCount();
		SetInputBlock(true);
		GetComponent<MassiveRaidDataManagerBase>().DownloadTexture(OnIconTextureDownloadFinished, m_startIndex, m_targetCount);
	}

	/// <summary>ページのアイコン画像がそろったら一覧を作る</summary>
	protected void OnIconTextureDownloadFinished(MassiveRaidDataManagerBase.DOWNLOAD_RESULT result)
	{
		if (result == MassiveRaidDataManagerBase.DOWNLOAD_RESULT.FAILED)
		{
			Close();
			return;
		}
		if (GetContainerListNum() <= 0)
		{
			CreateContainer();
		}
		else
		{
			UpdateContainer();
		}
		SetInputBlock(false);
		gameObject.SetActive(true);
	}

	protected void Close()
	{
		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().RemoveExtensionDialog(gameObject);
		}
		Reset();
		if (m_closeCallBack != null)
		{
			m_closeCallBack();
			m_closeCallBack = null;
		}
		Destroy(gameObject);
	}

	private void OnPressedClose(EX2D_Button button)
	{
		Close();
	}
}
