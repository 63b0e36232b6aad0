using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// カードの覚醒スキル一覧ダイアログ（覚醒済みのスキルを点灯して並べる）
/// </summary>
public class CardAwakeDialog : MonoBehaviour {

	private const float DISTANCE_AWAKE_ITEM = 80.0f;

	[SerializeField] private GameObject m_windowObj;
	[SerializeField] private SysFontText m_titleText;
	[SerializeField] private GameObject m_awakeObjRoot;
	[SerializeField] private CardAwakeItem m_awakePrefab;

	private Action m_closeCallBack;
	private Action m_cardCloseCallBack;
	private List<CardAwakeItem> m_awakeList = new List<CardAwakeItem>();

	public void Initalize( Transform parent, Vector3 _position ){
		this.transform.parent = parent;
		this.transform.localPosition = _position;

		m_windowObj.transform.localScale = new Vector3( 1.0f, 0.0f, 1.0f );
	}

	// カードの覚醒スキル（覚醒レベルまで点灯）
	public void Open( SetupInfo info, Action closeCallBack, Action cardCloseCallBack ){
		m_cardCloseCallBack = cardCloseCallBack;
		Open( info.name, info.awakeSkills, info.awakeSkillLevel, closeCallBack );
	}

	// 先頭から onCount 個を点灯して並べる
	public void Open( string title, SkillData[] skills, int onCount, Action closeCallBack ){
		m_closeCallBack = closeCallBack;
		m_titleText.Text = title;

		for( int i = 0; i < skills.Length; ++i ){
			CardAwakeItem item = Instantiate( m_awakePrefab ) as CardAwakeItem;
			item.transform.parent = m_awakeObjRoot.transform;
			item.transform.localPosition = new Vector3( 0, -DISTANCE_AWAKE_ITEM * i, -5.0f );
			item.transform.localScale = Vector3.one;
			item.SetItem( skills[i], i < onCount );
			m_awakeList.Add( item );
		}

		iTween.ScaleTo( m_windowObj, iTween.Hash(
			"y", 1.0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutQuad,
			"time", 0.1f
		));
	}

	private void OnOKButtonPressed(){
		Close();
	}

	// カードごと閉じる
	private void OnCardCloseButtonPressed(){
		Action cardClose = m_cardCloseCallBack;
		m_closeCallBack = null;
		Close();
		if( cardClose != null ){
			cardClose();
		}
	}

	private void Close(){
		iTween.ScaleTo( m_windowObj, iTween.Hash(
			"y", 0.0f,
			"islocal", true,
			"time", 0.2f,
			"oncomplete", "OnCloseComplete",
			"oncompletetarget", gameObject,
			"easetype", iTween.EaseType.easeInOutQuad
		));
	}

	private void OnCloseComplete(){
		if( m_closeCallBack != null ){
			m_closeCallBack();
		}
		GameObject.Destroy( this.gameObject );
	}
}
