/*
 * Shows one card icon in a decomposition window, passes cards dropped on it to the window, and
 * opens a card status view when tapped. It can also animate a temporary copy of its icon toward
 * another transform. Entry must run first, because TryReceive and OnPressRelease both use the
 * stored window.
 */
using UnityEngine;

public class DecompoEquipCardCell : CardCellBase
{
    /// <summary>
    /// IsInDragArea tests this against the downward move from m_startPos: a start y of 100 and a
    /// pointer at 60 gives -40, which is below -30, so the result is true.
    /// </summary>
    readonly float FORCE_DRAG_UNDER_Y = -30.0f;	//フリックではなくドラッグで開くポジション

    public int Index { get; set; }

	DecompoCardWindow m_window;
	EditCardIconSet  m_icon;
	GameObject m_ghost;
	System.Action m_onFinishTranslateIcon;
	GameObject m_transObj;

	void CreateGhost()
	{
	}
	
	public void Entry(DecompoCardWindow window)
	{
		m_window = window;
	}
	
	public void Refresh()
	{
		if (m_ghost != null)
		{
			Destroy(m_ghost);
			m_ghost = null;
		}
		if (CurrentInfo == null)
		{
			InitializeAsEmpty();
		}
		else
		{
			Initialize(CurrentInfo);
		}
	}

	public void Initialize(EditCardInfo info, bool isRandom=false)
	{
		CurrentInfo = info;

		// The icon is built once and reused. InitializeAsEmpty destroys it, so the next Initialize
		// builds a new one.
		if (m_icon == null)
		{
			m_icon = CreateIconSetS(new Vector3(0, 0, -1), 1.0f);
			m_icon.transform.parent = base.transform;
			m_icon.transform.localScale = Vector3.one;
		}

		// Random cards show only the character, and their button is disabled so they cannot be
		// tapped.
		if(isRandom)
		{
			m_icon.InitializeAsCharaOnry(CurrentInfo);
		}
		else
		{
			m_icon.InitializeAsSimple(CurrentInfo);
		}
		m_icon.gameObject.SetActive(true);
		SetActivateButton(!isRandom);
	}

	public void InitializeAsEmpty()
	{
		CurrentInfo = null;

		if (m_icon != null)
		{
			Destroy(m_icon.gameObject);
			m_icon = null;
		}
	}

	public override bool TryReceive(EditCardInfo info)
	{
		return m_window.OnReceive(info);
	}

	protected override void OnPressRelease(Vector3 pos)
	{
		if(this.CurrentInfo == null)
		{
			return;
		}

		EL_Singleton<EditCardManager>.GetInstance().RequestNotHaveCardStatusViewImageAndShow(this.CurrentInfo, m_window.Refresh, EditCardManager.CardViewType.DECOMPO);
	}

	protected override void OnPressing(Vector3 pos)
	{
	}
	
	protected override void OnDragRelese(Vector3 pos)
	{
	}
	
	/// <summary>
	/// Returning false turns down every drag start.
	/// </summary>
	protected override bool OnTryDragStart(Vector3 pos)
	{
		return false;
	}

    private bool IsInDragArea(Vector3 pos)
    {
        if ((pos - m_startPos).y < FORCE_DRAG_UNDER_Y)
        {
            return true;
        }
        return false;
    }

	public void StopTranslation()
	{
        OnFinishTranslate();
	}

	/// <summary>
	/// Stores the info but removes the icon, so the cell looks empty while IconTranslate builds its
	/// moving copy from this info.
	/// </summary>
	public void SetReceivableIconTrans(EditCardInfo info)
	{
		CurrentInfo = info;
		if (m_icon != null)
		{
            Destroy(m_icon.gameObject);
			m_icon = null;
		}
	}
	public void IconTranslate(Transform to, System.Action onFinish)
	{
		m_onFinishTranslateIcon = onFinish;
        // Each cell gets its own depth: Index 0 sits at -200 and Index 2 at -190.
        EditCardIconSet iconset = CreateIconSetS(new Vector3(0, 0, -200+Index*5), 1.0f);
		iconset.InitializeAsSimple(CurrentInfo);
		iconset.transform.parent = base.transform;
		m_transObj = iconset.gameObject;

		// iTween finds the completion method by its name on this gameObject, so renaming
		// OnFinishTranslate would stop the callback.
		iTween.MoveTo(m_transObj, iTween.Hash(
			"x",to.position.x,
			"y",to.position.y,
			"time", TRANSLATE_ANIMATION_TIME,
			"oncomplete","OnFinishTranslate",
			"oncompletetarget",gameObject
		));
	}

    private void OnFinishTranslate()
    {
        if (m_transObj != null)
        {
            Destroy(m_transObj);
        }
        if (m_onFinishTranslateIcon != null)
        {
            m_onFinishTranslateIcon();
        }
    }

	// ボタン操作可能設定
	public void SetActivateButton(bool isActive)
	{
		EX2D_Button button = base.GetComponent<EX2D_Button>();
		if (button != null)
		{
			button.ButtonEnable = isActive;
		}
	}
}
