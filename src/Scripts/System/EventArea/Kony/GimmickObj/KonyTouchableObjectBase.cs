/*
 * Base for a tappable evidence object: Initialize wraps the id, object type and evidence data in a
 * KonyTouchableObjectData record, stores the press callback and hides the texture. SetTexture
 * later shows a texture, and a lock flag can be set or cleared from outside. Subclasses supply the
 * button handler and the reset behaviour.
 */
using UnityEngine;
using System;

public abstract class KonyTouchableObjectBase : MonoBehaviour {
	public class KonyTouchableObjectData{
		public int m_myId;
		public KonyEvidenceManager.OBJ_TYPE m_objType;
		public KonyEventEvidenceData m_objData;
		public KonyTouchableObjectData(){
			m_myId = -1;
			m_objType = KonyEvidenceManager.OBJ_TYPE.UNDEFINED;
			m_objData = new KonyEventEvidenceData();
		}
		public KonyTouchableObjectData( int _id, KonyEvidenceManager.OBJ_TYPE _type, KonyEventEvidenceData _dat ){
			m_myId = _id;
			m_objType = _type;
			m_objData = _dat;
		}
	}
	[SerializeField] protected EX2D_Button m_button;
	[SerializeField] protected GameObject m_texture;
	protected KonyTouchableObjectData m_dataObj;
	/// <summary>
	/// Lock flag read through IsLocked; it changes only through SetLock and ResetLock here.
	/// </summary>
	protected bool m_buttonTapped;
	protected Action<KonyTouchableObjectBase> m_OnPressedCallback;
	
	// properties.
	public int ID{ get{ return m_dataObj.m_myId; } }
	public KonyEvidenceManager.OBJ_TYPE TYPE{ get{ return m_dataObj.m_objType; } }
	public KonyEventEvidenceData MyData{ get{ return m_dataObj.m_objData; } }
	public void SetData( KonyEventEvidenceData _dat ){ m_dataObj.m_objData = _dat; }
	public void SetLock(){ m_buttonTapped = true; }
	public void ResetLock(){ m_buttonTapped = false; }
	public bool IsLocked{ get{ return m_buttonTapped; } }
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="_id">Identifier.</param>
	public virtual void Initialize( int _id, KonyEvidenceManager.OBJ_TYPE _type, KonyEventEvidenceData _data, Action<KonyTouchableObjectBase> _pressedCallback ){
		m_dataObj = new KonyTouchableObjectData( _id, _type, _data );
		m_OnPressedCallback = _pressedCallback;
		// The texture stays hidden until SetTexture receives a non-null texture.
		m_texture.gameObject.SetActive( false );
	}
	
	/// <summary>
	/// テクスチャを貼る
	/// </summary>
	/// <param name="_tex">Tex.</param>
	public virtual void SetTexture( Texture2D _tex ){
		// A null texture leaves the current texture and its visibility unchanged.
		if( _tex == null ) { return; }
		m_texture.renderer.material.mainTexture = _tex;
		m_texture.gameObject.SetActive( true );
	}
	
	/// <summary>
	/// ボタンを無効にする
	/// </summary>
	public void DisableButton(){ m_button.ButtonEnable = false; }
	
	// Button's callback.
	protected abstract void OnButtonPressed();
	public abstract void ResetDefault();
}
