using UnityEngine;

/// <summary>
/// 収集済みの証拠(カード)の詳細ダイアログ.
/// </summary>
public class KonyEvidenceDetailDialog : DialogBase
{
	[SerializeField] private GameObject m_cardIcon = null;
	[SerializeField] private SysFontText m_titleText = null;
	[SerializeField] private SysFontText m_nameText = null;
	[SerializeField] private SysFontText m_detailText = null;
	[SerializeField] private GameObject m_okButton = null;

	private bool m_buttonTapped = false;

	///<summary>
	/// ダイアログ情報をセットして開きます(アイコンはエリアのキャッシュから)
	///</summary>
	public void SetDialogInfo(KonyEventEvidenceData _data)
	{
		m_titleText.Text = _data.cardTitle;
		m_nameText.Text = _data.cardName;
		m_detailText.Text = _data.detailText;

		Texture2D tex = null;
		KonyEventAreaManager konyAreaMgr = EL_Singleton<AreaManager>.GetInstance() as KonyEventAreaManager;
		if (konyAreaMgr != null && konyAreaMgr.GetTextureFromCache(Utils.GetCardIconPath(_data.smallImg), ref tex))
		{
			m_cardIcon.renderer.material.mainTexture = tex;
		}
		m_cardIcon.SetActive(tex != null);
		Open();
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
		m_okButton.GetComponent<EX2D_Button>().ButtonEnable = false;
		Close(1);
	}
}
