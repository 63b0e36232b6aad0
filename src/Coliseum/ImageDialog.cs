using UnityEngine;

/// <summary>
/// 画像1枚を見せるダイアログ (Prefabs/System/Dialog/ImageDialog). OKで閉じる.
/// </summary>
public class ImageDialog : DialogBase
{
	[SerializeField] private Renderer m_image = null;
	[SerializeField] private EX2D_Button m_okButton = null;

	private bool m_buttonTapped = false;

	///<summary>
	/// 表示する画像をセットします
	///</summary>
	public void Init(Texture2D _tex)
	{
		m_image.material.mainTexture = _tex;
		m_image.gameObject.SetActive(_tex != null);
		m_buttonTapped = false;
	}

	///<summary>
	/// OKボタンが押された時のイベント処理
	///</summary>
	private void OnOKButtonPressed()
	{
		if (m_buttonTapped)
		{
			return;
		}
		m_buttonTapped = true;
		m_okButton.ButtonEnable = false;
		Close(1);
	}
}
