using UnityEngine;

/// <summary>
/// ディフェンスのオプション画面（シャウト表示の ON/OFF）
/// </summary>
public class DefenceOption : MonoBehaviour {
	public static readonly string SAVE_NAME_SHOUT = "DefenceOptionShout";	// シャウト表示のセーブ名

	[SerializeField] private GameObject m_shoutOnObj;		// シャウト ON の表示
	[SerializeField] private GameObject m_shoutOffObj;		// シャウト OFF の表示

	private bool m_isShout;

	public void Initialize()
	{
		m_isShout = EL_Singleton<DefenceManager>.GetInstance().GetOptionData().isShout;
		UpdateShoutDisp();
	}

	private void UpdateShoutDisp()
	{
		m_shoutOnObj.SetActive( m_isShout );
		m_shoutOffObj.SetActive( !m_isShout );
	}
}
