/*
 * Shows a localized waiting message on the loading screen. SetText uses the WarningType's numeric
 * value as an index into WarningText and looks that key up through GameString; ShowText toggles
 * the root object holding the text.
 */
using UnityEngine;
using System;

public class NowLoadingText : MonoBehaviour
{                
	[SerializeField] private GameObject m_rootObj = null;
	[SerializeField] private exSpriteFont m_loadingText = null;

	/// <summary>
	/// Order must match WarningType: index 0 is WAIT_MEMBER and 4 is COOP2P_WAIT_CONTINUE.
	/// </summary>
	private readonly static string[] WarningText = new string[]
	{			
		"EV_RAID_WAIT_MEMBER" ,
		"EV_RAID_RECONNECT" ,
		"EV_RAID_WAIT_MEMBER_ACTIVE" ,
        "COOP2P_QUEST_WAITING_MEMBER" ,
        "COOP2P_QUEST_WAITING_CONTINUE" ,
	};

    public enum WarningType
    {
		WAIT_MEMBER,
		RECONNECT,
		WAIT_MEMBER_ACTIVE,
        COOP2P_WAIT_MEMBER,
        COOP2P_WAIT_CONTINUE,

        /// <summary>
        /// MAX (5) is a count with no entry in WarningText, not a value for SetText.
        /// </summary>
        MAX,
    }

	/// <summary>
	/// 初期化
	/// </summary>
	// Use this for initialization
	void Start()
	{

	}

	/// <summary>
	/// テキスト設定
	///  - WarningTextを参考
	/// </summary>
	/// <param name="_type">Type.</param>
	public void SetText(NowLoadingText.WarningType _type)
	{
		m_loadingText.text = GameString.GetString (WarningText[(int)_type]);
	}

	/// <summary>
	/// テキストの表示設定
	/// </summary>
	/// <param name="isShow">テキスト表示の設定.</param>
	public void ShowText( bool isShow )
	{
		m_rootObj.SetActive (isShow);
	}
}
