/*
 * Dialog that shows one texture on an icon object and closes with OK. The icon stays hidden from
 * Awake until SetDialogInfo assigns a texture and opens the dialog.
 */
using UnityEngine;

public class KonyImageDialog : DialogBase
{
	[SerializeField] private GameObject m_itemIcon = null;
	[SerializeField] private GameObject m_okButton = null;

	private bool m_buttonTapped = false;
	public void SetLock()
	{
		m_buttonTapped = true;
	}
	public void ResetLock()
	{
		m_buttonTapped = false;
	}
	public bool IsLocked
	{
		get
		{
			return m_buttonTapped;
		}
	}

	private void Awake()
	{
		base.Initialize();
		m_itemIcon.SetActive(false);
	}

	///<summary>
	/// ダイアログ情報をセットします
	///</summary>
	public void SetDialogInfo(Texture2D _icon)
	{
		SetTexture(_icon);
		Open();
	}

	///<summary>
	/// テクスチャをセットします
	///</summary>
	private void SetTexture(Texture2D _tex)
	{
		m_itemIcon.renderer.material.mainTexture = _tex;
		m_itemIcon.SetActive(true);
	}

	///<summary>
	/// OKボタンが押された時のイベント処理
	///</summary>
	private void OnOKButtonPressed()
	{
		if (IsLocked)
		{
			return;
		}
		SetLock();
		// Locking and disabling the button make sure a repeated tap cannot call Close(1) twice.
		m_okButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		Close(1);
	}
}
